/*
 * Imports AliExpress orders into the local order system and reports shipments back to AliExpress,
 * along one of two paths chosen on each call by the USINGJUSHUITAN app setting. With the setting
 * at "Y", orders come from the JST_AliexpressAPI query endpoints. Each one is merged with a
 * per-order detail call and saved by JstSaveOrderDetail, cancellations go through
 * HandleCancelOrder, and shipping goes through JstCompletedOrder. Otherwise GetOrderList pages the
 * AliExpress order list, GetOrderDetail builds an Order for each entry, SaveOrderDetail stores it,
 * and sendGood marks it shipped. Both save paths skip orders already mapped to a local ID, scale
 * amounts by 0.92 and reconcile item prices with the order total before saving. Most failures are
 * logged and mailed rather than thrown, and the only state the methods share is the lazily created
 * OrderController and the errRsp field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using Tiger.EShop.Entity.OrderDSTableAdapters;
using System.Runtime.Serialization.Json;


using UnionMallBll;
using UnionMallEntity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnionMallSync;


using System.Security.Cryptography;


namespace UnionMallSync.AliExpress
{
    /// <summary>
    /// Handles importing and shipment reporting for the one store identified by
    /// AliExpressSetting.UNION_MALL_ID. SaveOrder, Cancel(), Refund, ClearSendGood, GotAPayment and
    /// VerifyOrder throw NotSupportedException, so callers must not route those operations here.
    /// </summary>
    public class AliExpressOrder : Handler, ISyncOrder
    {

        #region 方法

        //查询等待发货订单
        public void Download()
        {
            
            // The setting is read on every call and compared case-sensitively with "Y"; any other
            // value, including "y", takes the direct AliExpress path. The key must exist: the
            // indexer returns null for a missing key, and ToString then throws before either path
            // runs.
            string needJst = System.Configuration.ConfigurationManager.AppSettings["USINGJUSHUITAN"].ToString();
            if (needJst == "Y")
            {
                // Imports run first, then cancellations are applied; HandleCancelOrder acts only
                // on orders that already have a local ID.
                JstDownloadOrder();//拉单
                JstDownloadCancelOrder();//标记为已关闭的订单
            }
            else
            {
                //待发货的全部    
                List<orderhead> orderheads = GetOrderList();
                // The count covers every order of the requested status across all pages, including
                // ones already imported. SaveOrderDetail drops those through its own mapping
                // check, so re-running Download does not duplicate orders.
                Log("共订单:" + orderheads.Count.ToString());
                for (int i = 0; i < orderheads.Count; i++)
                {
                    SaveOrderDetail(orderheads[i]);
                }
                //部分发货的订单
                orderheads = GetOrderList("SELLER_PART_SEND_GOODS");
                Log("共订单:" + orderheads.Count.ToString());
                for (int i = 0; i < orderheads.Count; i++)
                {
                    SaveOrderDetail(orderheads[i]);
                }
            }
            



        }

        /// <summary>
        /// Saving is not offered on its own; it happens inside SaveOrderDetail and
        /// JstSaveOrderDetail during Download.
        /// </summary>
        public void SaveOrder()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// OrderID here is the local order ID, not the AliExpress one; both branches map it back
        /// through MyController before calling the remote API. Both return early without an
        /// exception when no tracking number is stored yet, so the caller can simply call again
        /// later.
        /// </summary>
        public void Completed(string OrderID)
        {
            
            string needJst = System.Configuration.ConfigurationManager.AppSettings["USINGJUSHUITAN"].ToString();
            if (needJst == "Y")
            {
                JstCompletedOrder(OrderID);//发货 
            }
            else
            {
                sendGood(OrderID);
            }          
            
            
        }

        public void Cancel()
        {
            throw new NotSupportedException();
        }

        public void Cancel(string orderid)
        {
           
        }

        public void Refund()
        {
            throw new NotSupportedException();
        }

        public void ClearSendGood()
        {
            throw new NotSupportedException();
        }

        public void GotAPayment(string OrderID)
        {
            throw new NotSupportedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Walks the orders AliExpress still reports as waiting to ship and re-sends the shipment
        /// for each one whose local header Status is Y in any letter case. Orders with no local ID,
        /// no header row or another status are skipped. Only the waiting-to-ship status is queried,
        /// so partly shipped orders are never re-sent here.
        /// </summary>
        public void ReCompleted(string order)
        {
            Log("重发订单开始");
            List<orderhead> orderheads = GetOrderList();
            Log("共:" + orderheads.Count.ToString());
            foreach (orderhead orderhead in orderheads)
            {
                // An empty result means the order was never imported, so there is nothing to mark
                // as shipped.
                string deal_code = OrderManager.Instance.GetGenedOrderID(AliExpressSetting.UNION_MALL_ID, orderhead.orderid);
                if (string.IsNullOrEmpty(deal_code)) continue;
                OrderDS.OrderHeaderDataTable dtOrder = OrderManager.Instance.GetDTOrderHeader(deal_code);
                if (dtOrder.Count > 0 && dtOrder[0].Status.ToUpper() == "Y")
                {
                    // Completed expects the local ID, so deal_code is passed instead of the
                    // AliExpress order ID. The current USINGJUSHUITAN setting decides which API
                    // receives the shipment.
                    Completed(deal_code);
                    Log("订单:" + deal_code);
                }
            }
            Log("重发订单结束");
        }

        /// <summary>
        /// 保存订单，转档
        /// </summary>
        /// <param name="oh"></param>
        public void SaveOrderDetail(orderhead oh)
        {
            // This is the first duplicate check: an AliExpress order already mapped to a local ID
            // returns at once, before any detail request is made.
            string deal_code = OrderManager.Instance.GetGenedOrderID(AliExpressSetting.UNION_MALL_ID,oh.orderid);
            if (!string.IsNullOrEmpty(deal_code)) return;
            string amountRemark = string.Empty;
            Order or=new Order();
            // GetOrderDetail returns null after an API error, an amount mismatch or a parse
            // failure, each already logged or mailed inside it, so this method just stops. The
            // product list from the listing lets GetOrderDetail tell warehouse-shipped gift lines
            // from seller-shipped ones.
            or = GetOrderDetail(oh.orderid, out amountRemark, oh.JSONProductList);
            if (or==null) return;
            // A non-empty genOrderError stops the save. One mail then carries the error, the
            // AliExpress order ID and the buyer messages held in Remark to the addresses
            // GetEmailRole returns for roles F, T and C.
            if (!string.IsNullOrEmpty(or.genOrderError))
            {
                StringBuilder sbErrorMsg = new StringBuilder();
                sbErrorMsg.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "拉单出错:" + or.genOrderError);
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine(AliExpressSetting.UNION_MALL_ID + "订单号:" + or.deal_code);
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine("订单详细:" + or.Remark);
                sbErrorMsg.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), AliExpressSetting.UNION_MALL_ID + "拉单出错", sbErrorMsg.ToString());
            }
            else
            {
                try
                {
                    // An order whose lines were all warehouse-shipped gifts arrives with an empty
                    // item_list. It only reaches the logging in the else branch, so no local order
                    // is created for it.
                    if (string.IsNullOrEmpty(or.genOrderError) && or.item_list.Count > 0)
                    {
                        // Re-checks the mapping with the ID stored on the Order just before a new
                        // local ID is generated, so an order saved since the first check is not
                        // saved twice.
                        deal_code = OrderManager.Instance.GetGenedOrderID(AliExpressSetting.UNION_MALL_ID, or.deal_code);
                        if (string.IsNullOrEmpty(deal_code))
                        {
                            /************保存订单***************/
                            deal_code = OrderManager.Instance.GenNewUnionMallOrderID("GB");
                            
                            // This is logged before saving, so a failure inside SaveOrder can be
                            // matched to the generated local ID in the log.
                            Log(AliExpressSetting.UNION_MALL_ID + "拉单开始:" + deal_code + ":" + or.deal_code);
                            // SaveOrder writes the Order under the new local ID. Any exception
                            // from it, or from the property calls below, lands in the catch, which
                            // mails the AliExpress order ID and the exception text.
                            MyController.SaveOrder(or, deal_code, AliExpressSetting.UNION_MALL_ID);
                            // GetOrderList sets type to EMS when any product uses a logistics type
                            // other than CAINIAO_STANDARD. The SLEST property therefore stores OVE
                            // for such orders and WYW for all others.
                            if (oh.type == "EMS")
                                OrderManager.Instance.SaveOrderPropertye(deal_code, "SLEST", "OVE");
                            else
                                OrderManager.Instance.SaveOrderPropertye(deal_code, "SLEST", "WYW");
                            // GetOrderDetail writes one of two gift remarks into buyerRemark, and
                            // both contain 赠品订单, so this test catches either kind. Gift orders get
                            // an HBACK property holding the current time plus a notice mail; the
                            // two inner branches only choose the opening line of that mail.
                            if(or.buyerRemark.Contains("赠品订单")){
                                OrderManager.Instance.SaveOrderPropertye(deal_code, "HBACK", System.DateTime.Now.ToString());

                                StringBuilder sbGiftMail = new StringBuilder();

                                if (or.buyerRemark.Contains("速卖通尖货赠品订单"))
                                {
                                    sbGiftMail.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "尖货赠品订单，请检查");                              
                                    sbGiftMail.AppendLine("</br>");
                                }
                                else if (or.buyerRemark.Contains("速卖通普通赠品订单"))
                                {
                                    // In the no-SKU case, the mail asks staff to replace the fixed
                                    // placeholder SKU that GetOrderDetail put on the line with the
                                    // real gift SKU, by hand.
                                    sbGiftMail.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "普通赠品订单，没有赠品sku号，请将订单中的010779010011402改为正确的赠品SKU");
                                    sbGiftMail.AppendLine("</br>");
                                }


                                // The mail body names both the AliExpress order ID and the newly
                                // generated local ID, so staff can find the saved order.
                                sbGiftMail.AppendLine(AliExpressSetting.UNION_MALL_ID + "订单号:" + or.deal_code);
                                sbGiftMail.AppendLine("</br>");
                                sbGiftMail.AppendLine(AliExpressSetting.UNION_MALL_ID + "GIO订单号:" + deal_code);
                                sbGiftMail.AppendLine("</span>");
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), AliExpressSetting.UNION_MALL_ID+"赠品拉单", sbGiftMail.ToString());
                            }
                            // amountRemark is non-empty only when GetOrderDetail shifted an item
                            // price to make the lines match the order total. Storing it in the
                            // process log lets the adjustment be traced.
                            if (amountRemark.Length > 0)
                            {
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", deal_code, amountRemark, "-1", "N");
                            }
                            // The full JSON response of the detail call is kept in the process log
                            // alongside the saved order.
                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", deal_code, or.orderResponse, "-1", "N");
                            Log(AliExpressSetting.UNION_MALL_ID + "拉单完成:" + deal_code + ":" + or.deal_code);
                        }
                    }
                    else
                    {
                        // Because genOrderError is already known to be empty, this branch is
                        // reached only for an order with no saved item lines, such as one made up
                        // entirely of warehouse-shipped gift lines.
                        if (or.buyerRemark.Contains("赠品订单"))
                        {
                            Log(AliExpressSetting.UNION_MALL_ID + "赠品订单：" + or.deal_code + ":" + or.genOrderError, "");

                        }
                        else
                        {
                            Log(AliExpressSetting.UNION_MALL_ID + "调用API失败错误信息：" + or.deal_code + ":" + or.genOrderError, "F");
                        }
                    }
                }
                catch (Exception err)
                {
                    // An exception while saving is reported by mail and not rethrown, so Download
                    // moves on to the next order.
                    StringBuilder sbErrorMsg = new StringBuilder();
                    sbErrorMsg.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "拉单出错:生成订单出错");
                    sbErrorMsg.AppendLine("</br>");
                    sbErrorMsg.AppendLine(AliExpressSetting.UNION_MALL_ID + "订单号:" + or.deal_code);
                    sbErrorMsg.AppendLine("</br>");
                    sbErrorMsg.AppendLine("详细:" + err.ToString());
                    sbErrorMsg.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), AliExpressSetting.UNION_MALL_ID + "拉单出错", sbErrorMsg.ToString());
                }
            }
        }

        //按状态分页获取订单列表
        private List<orderhead> GetOrderList(string stat = "WAIT_SELLER_SEND_GOODS")
        {
            // Builds an orderhead for every order in the requested status. A first request for
            // page 1 only reads totalItem; then each page from 1 to pageCount is fetched, so page
            // 1 is requested twice.
            List<orderhead> orderheads = new List<orderhead>();
            IDictionary<string, string> apiparams = new Dictionary<string, string>();
            // The page size of 50 must stay equal to the 50 used in the pageCount arithmetic and
            // in the loop below, or pages would be skipped or requested past the end.
            apiparams.Add("page", "1");
            apiparams.Add("pageSize", "50");
            apiparams.Add("orderStatus", stat);
            string apiInfo = "param2/1/aliexpress.open/api.findOrderListQuery/";
            string result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
            // API errors are detected by both substrings appearing in the raw text. When the first
            // request fails, the response is mailed and an empty list returned, so Download and
            // ReCompleted see zero orders rather than an exception.
            if (result.Contains("error_code") && result.Contains("error_message"))
            {
                Log(result, "F");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), "Aliexpress拉单出错", result);
                return orderheads;
            }
            try
            {
                JObject countobj = JObject.Parse(result);
                // totalItem comes from the first response only and fixes how many pages are
                // fetched below.
                int totalItem = int.Parse(Tools.Instance.Analysis(countobj["totalItem"].ToString()));
                // This is ceiling division. totalItem 120 gives 120 / 50 = 2 with remainder 20, so
                // 3 pages; 100 gives exactly 2; 0 gives no pages and an empty list.
                int pageCount = totalItem % 50 > 0 ? totalItem / 50 + 1 : totalItem / 50;
                for (int page = 1; page <= pageCount; page++)
                {
                    apiparams = new Dictionary<string, string>();
                    apiparams.Add("page", page.ToString());
                    apiparams.Add("pageSize", "50");
                    apiparams.Add("orderStatus", stat);
                    result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
                    // A failed page is logged and mailed but does not stop the loop, so the result
                    // holds the other pages' orders and lacks this page's.
                    if (result.Contains("error_code") && result.Contains("error_message"))
                    {
                        Log(result, "F");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), "Aliexpress拉单出错", result);
                    }
                    else
                    {
                        JObject pageobj = JObject.Parse(result);
                        JArray orderList = (JArray)pageobj["orderList"];
                        for (int i = 0; i < orderList.Count; i++)
                        {
                            string orderStatus = Tools.Instance.Analysis(orderList[i]["orderStatus"].ToString());
                            // Entries in another status are skipped even if the API returns them.
                            // This keeps the waiting-to-ship and partly-shipped queries from
                            // overlapping.
                            if (orderStatus != stat) continue;
                            string orderId = Tools.Instance.Analysis(orderList[i]["orderId"].ToString());
                            // The default here is WYW, not the EMS default of the orderhead field.
                            // The first product whose logisticsType, compared without regard to
                            // case, is not CAINIAO_STANDARD makes the whole order EMS. For
                            // example, one CAINIAO_STANDARD product plus one of another type gives
                            // EMS, while all CAINIAO_STANDARD gives WYW.
                            string type = "WYW";
                            JArray productList = (JArray)orderList[i]["productList"];
                            for (int j = 0; j < productList.Count; j++)
                            {
                                string logisticsType = Tools.Instance.Analysis(productList[j]["logisticsType"].ToString());
                                if (logisticsType.ToUpper() != "CAINIAO_STANDARD")
                                {
                                    type = "EMS";
                                    break;
                                }
                            }
                            // The raw productList travels with the order so GetOrderDetail can
                            // match each child order to its sendGoodsOperator.
                            orderheads.Add(new orderhead(orderId, type, productList));
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Log(err.ToString(), "F");
            }
            return orderheads;
        }

        /// <summary>
        /// 获取订单详情
        /// </summary>
        public Order GetOrderDetail(string code, out string amountRemark, JArray listProductList = null)
        {
            // An out parameter must be assigned on every path, including the early null returns,
            // so amountRemark starts empty. It stays empty unless the reconciliation adjusts an
            // item price.
            amountRemark = "";
            Order or = new Order();
            // deal_code holds the AliExpress order ID on the returned Order; SaveOrderDetail uses
            // it for its second mapping check and in its mails.
            or.deal_code = code;
            IDictionary<string, string> apiparams = new Dictionary<string, string>();
            apiparams.Add("orderId", code);
            string apiInfo = "param2/1/aliexpress.open/api.findOrderById/";
            string result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
            // When the response says the request needs user authorization, the token is refreshed
            // once and the call repeated once. A second failure falls through to the error check
            // below.
            if (result.Contains("Request need user authorized"))
            {
                AliExpressAPI.Instance.refreshNewToken(true);
                result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
            }
            // Errors are logged but not mailed here, and the null return tells the caller there is
            // no order to use.
            if (result.Contains("error_code") && result.Contains("error_message"))
            {
                Log(result, "F");
                return null;
            }
            or.orderResponse = result;
            // fRate is 0.92 and ffRate 0.08, both built from decimals so they are exact. Every
            // money amount taken into the Order below is multiplied by fRate, and the two rates
            // add up to 1, which the dDiscount calculation relies on.
            decimal fRate = new decimal(92) / new decimal(100);
            decimal ffRate = new decimal(8) / new decimal(100);
            try
            {
                JObject orderobj = JObject.Parse(result);
                JObject address = (JObject)orderobj["receiptAddress"];
                or.province = Tools.Instance.Analysis(address["country"].ToString());
                or.city = Tools.Instance.Analysis(address["city"].ToString());
                // receive_addr is detailAddress followed by city, province and country, each after
                // one space. When address2 exists and differs from detailAddress, it is put in
                // front. For example, detailAddress "5 Main St", address2 "Flat 2", city "Lyon",
                // province "Rhone" and country "FR" give "Flat 2 5 Main St Lyon Rhone FR".
                string areaTail = " " + Tools.Instance.Analysis(address["city"].ToString()) + " " + Tools.Instance.Analysis(address["province"].ToString()) + " " + Tools.Instance.Analysis(address["country"].ToString());
                string receiverArea = Tools.Instance.Analysis(address["detailAddress"].ToString()) + areaTail;
                string address2 = (string)address["address2"];
                if (address2 != null && address["address2"].ToString() != address["detailAddress"].ToString())
                {
                    receiverArea = Tools.Instance.Analysis(address["address2"].ToString()) + " " + receiverArea;
                }

                // Both times are the moment of import in local time, not times reported by the
                // marketplace.
                or.create_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                or.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // The payment description is the fixed text PayPal for every order read through
                // this method.
                or.dealPayTypeDesc = "PayPal";
                or.receive_addr = receiverArea;
                // Optional fields are read one at a time, each inside its own try. A missing key
                // makes the indexer return null, ToString then throws, and the catch falls back to
                // an empty string without affecting the other fields.
                try
                {
                    or.receive_name = Tools.Instance.Analysis(address["contactPerson"].ToString());
                }
                catch
                {
                    or.receive_name = "";
                }
                try
                {
                    or.receive_postcode = Tools.Instance.Analysis(address["zip"].ToString());
                    // Postcodes longer than 10 characters are cut to their first 10.
                    if (or.receive_postcode.Length > 10)
                        or.receive_postcode = or.receive_postcode.Substring(0, 10);
                }
                catch
                {
                    or.receive_postcode = "";
                }
                try
                {
                    or.receive_mobile = Tools.Instance.Analysis(address["mobileNo"].ToString());
                }
                catch
                {
                    or.receive_mobile = "";
                }
                string phoneCountry = "";
                string phoneArea = "";
                string phoneNumber = "";
                try
                {
                    phoneCountry = Tools.Instance.Analysis(address["phoneCountry"].ToString());
                }
                catch
                {
                }
                try
                {
                    phoneArea = Tools.Instance.Analysis(address["phoneArea"].ToString());
                }
                catch
                {
                }
                try
                {
                    phoneNumber = Tools.Instance.Analysis(address["phoneNumber"].ToString());
                }
                catch
                {
                }
                // The landline is joined as country-area-number with hyphens even when parts are
                // missing, so a buyer with no landline gets "--".
                or.receive_tel = phoneCountry + "-" + phoneArea + "-" + phoneNumber;

                // All buyer messages are concatenated in order, with no separator, into Remark; a
                // missing orderMsgList leaves Remark empty.
                JArray msgList = (JArray)orderobj["orderMsgList"];
                string remark = "";
                if (msgList != null)
                {
                    for (int i = 0; i < msgList.Count; i++)
                    {
                        remark += msgList[i]["content"].ToString();
                    }
                }
                or.Remark = remark;
                // A joined landline longer than 20 characters is replaced in receive_tel by the
                // mobile number.
                if (or.receive_tel.Length > 20)
                {
                    remark = remark + "|顾客联系电话：" + or.receive_tel;
                    or.receive_tel = or.receive_mobile;
                }

                //买家
                JObject buyerInfo = (JObject)orderobj["buyerInfo"];
                try
                {
                    or.buyer_uin = Tools.Instance.Analysis(buyerInfo["email"].ToString());
                }
                catch
                {
                    or.buyer_uin = "";
                }
                // When the buyer has no email, an address is built from loginId and a fixed mail
                // domain. If loginId is also missing, this read throws into the outer catch and
                // the order is dropped.
                if (string.IsNullOrEmpty(or.buyer_uin))
                {
                    or.buyer_uin = Tools.Instance.Analysis(buyerInfo["loginId"].ToString()) + "@selbevo.com";
                }
                or.buyer_name = Tools.Instance.Analysis(address["contactPerson"].ToString());

                JObject orderAmount = (JObject)orderobj["orderAmount"];
                // orderAmount is given in cents: cent 12345 gives 123.45, times 0.92 is 113.574,
                // rounded to 4 places. The reconciliation further down starts from this value.
                or.totalCash = Math.Round(decimal.Parse(Tools.Instance.Analysis(orderAmount["cent"].ToString())) / new decimal(100) * fRate, 4);
                JObject logisticsAmount = (JObject)orderobj["logisticsAmount"];
                try
                {
                    // Freight follows the same cents-times-0.92 rule; a missing logisticsAmount
                    // leaves freight at whatever default Order gives it.
                    or.freight = Math.Round(decimal.Parse(Tools.Instance.Analysis(logisticsAmount["cent"].ToString())) / new decimal(100) * fRate, 4);
                }
                catch
                {
                }

                JArray childOrderList = (JArray)orderobj["childOrderList"];
                decimal dTotalDetail = 0;
                decimal dOrigDetail = 0;
                decimal dGiftDetail = 0;
                JObject productobj = new JObject();
                string sendGoodsOperator = string.Empty;
                // Each child order is one item line, and three sums are kept. dTotalDetail holds
                // the adjusted totals of saved lines, and dOrigDetail their unadjusted
                // initOrderAmt values. dGiftDetail holds the adjusted totals of warehouse-shipped
                // gift lines, which stay out of item_list.
                for (int i = 0; i < childOrderList.Count; i++)
                {
                    productobj = new JObject();
                    // Without a product list, as when sendGood re-reads an order, every child
                    // counts as seller-shipped and no line is treated as a warehouse gift.
                    if (listProductList == null)
                    {
                        sendGoodsOperator = "SELLER_SEND_GOODS";
                    }
                    else
                    {
                        // The product with the matching childId is found by string comparison, and
                        // if several match, the last one wins. If none matches, productobj stays
                        // empty, so reading sendGoodsOperator throws into the outer catch, which
                        // mails the error and returns null.
                        foreach (JToken product in listProductList)
                        {
                            if (product["childId"].ToString() == childOrderList[i]["id"].ToString())
                            {
                                productobj = (JObject)product;
                            }
                        }
                        sendGoodsOperator = productobj["sendGoodsOperator"].ToString();
                    }

                    string skuCode = "";
                    try
                    {
                        skuCode = Tools.Instance.Analysis(childOrderList[i]["skuCode"].ToString());
                    }
                    catch
                    {
                    }

                    int count = int.Parse(Tools.Instance.Analysis(childOrderList[i]["productCount"].ToString()));
                    JObject productPrice = (JObject)childOrderList[i]["productPrice"];
                    // itemPrice is the unit price: productPrice cents / 100 × 0.92, rounded to 4
                    // places. For example, cent 2500 gives 23.0000.
                    decimal itemPrice = Math.Round(decimal.Parse(Tools.Instance.Analysis(productPrice["cent"].ToString())) / new decimal(100) * fRate, 4);

                    //仓库发货的为尖货赠品
                    if (sendGoodsOperator == "WAREHOUSE_SEND_GOODS")
                    {
                        or.buyerRemark = "速卖通尖货赠品订单";
                        dGiftDetail = dGiftDetail + itemPrice * count;
                        continue;
                    }
                    // A seller-shipped line without skuCode is kept under a fixed placeholder SKU,
                    // and the order is flagged so SaveOrderDetail sends the mail asking staff to
                    // replace that SKU.
                    if (skuCode == "" && sendGoodsOperator == "SELLER_SEND_GOODS")
                    {
                        or.buyerRemark = "速卖通普通赠品订单";
                        skuCode = "010779010011402";
                    }

                    // The SKU code fills three of the OrderItem argument positions, alongside the
                    // unit price and count; later steps adjust item_RetailPrice on these entries.
                    or.item_list.Add(new OrderItem(skuCode, 0, itemPrice, count, skuCode, skuCode));
                    dTotalDetail = dTotalDetail + itemPrice * count;
                    JObject childOrder = (JObject)childOrderList[i];
                    // initOrderAmt is the child's amount before platform discounts, in cents and
                    // not multiplied by fRate. dOrigDetail minus the paid amount gives the
                    // discount that the second reconciliation case spreads over the lines.
                    decimal initAmount = Convert.ToDecimal(childOrder["initOrderAmt"]["cent"].ToString()) / new decimal(100);
                    dOrigDetail = dOrigDetail + initAmount;
                }

                // dPayAmount is the paid amount without the 0.92 factor, read from the same cents
                // field as totalCash.
                decimal dPayAmount = decimal.Parse(Tools.Instance.Analysis(orderAmount["cent"].ToString())) / new decimal(100);
                // dDiscount is the 0.08 share of the paid amount. For example, totalCash 113.574 /
                // 0.92 = 123.45, and × 0.08 = 9.876. It is stored as cuponfee_nocalc.
                decimal dDiscount = Math.Round(or.totalCash / fRate * ffRate, 4);//点
                // Gift lines are removed from the total in unadjusted money and the rate is
                // applied again. For example, totalCash 113.574 and dGiftDetail 9.2 give 123.45 −
                // 10 = 113.45, then × 0.92 = 104.374. With no gifts the value comes back
                // unchanged.
                or.totalCash = Math.Round(or.totalCash / fRate, 4) - Math.Round(dGiftDetail / fRate, 4);
                or.totalCash = Math.Round(or.totalCash * fRate, 4);
                // When gift lines were removed, dTotalDetail is set to totalCash, so the mismatch
                // checks below are passed over and the remaining item prices are saved as they
                // are.
                if (dGiftDetail > 0)
                {
                    dTotalDetail = or.totalCash;
                    or.cuponfee = dTotalDetail - or.totalCash - or.freight;
                }
                // The saved line totals must equal totalCash exactly, but rounding each unit price
                // to 4 places can leave a small gap. There are three outcomes: a residual fix, a
                // spread platform discount followed by a residual fix, or rejection of the order.
                if (dTotalDetail != or.totalCash)
                {
                    // Totals equal to 3 decimal places differ by less than a thousandth, so the
                    // difference is added to the first item's price. For example, totalCash 27.6
                    // with lines summing to 27.6003 puts −0.0003 on the first item, and
                    // amountRemark records both totals.
                    if (Math.Round(dTotalDetail, 3) == Math.Round(or.totalCash, 3))
                    {
                        decimal dATotalDetail = or.totalCash - dTotalDetail;
                        or.item_list[0].item_RetailPrice = or.item_list[0].item_RetailPrice + dATotalDetail;
                        dTotalDetail = dTotalDetail + dATotalDetail;
                        amountRemark = "Aliexpress订单扣点金额调整:订单减扣点后金额:" + or.totalCash + ",分件扣点总金额:" + dTotalDetail + ".";
                    }
                    else if (Math.Round((dOrigDetail - dPayAmount) * fRate + or.totalCash, 3) == Math.Round(dTotalDetail, 3))
                    {
                        //平台优惠按件分摊
                        decimal dAdjust = (dOrigDetail - dPayAmount) * fRate;
                        // The discount is split evenly over the lines, then over the units in each
                        // line. For example, dAdjust 9.2 over 2 lines takes 4.6 off each line
                        // total, so a line with count 2 loses 2.3 per unit, and dTotalDetail drops
                        // by 4.6 per line.
                        foreach (OrderItem item in or.item_list)
                        {
                            item.item_RetailPrice = item.item_RetailPrice - dAdjust / or.item_list.Count / item.item_Count;
                            dTotalDetail = dTotalDetail - dAdjust / or.item_list.Count;
                        }
                        // After spreading, any remaining sub-thousandth gap goes on the first item
                        // as in the first case; a larger gap still rejects the order.
                        if (Math.Round(dTotalDetail, 3) == Math.Round(or.totalCash, 3))
                        {
                            decimal dATotalDetail = or.totalCash - dTotalDetail;
                            or.item_list[0].item_RetailPrice = or.item_list[0].item_RetailPrice + dATotalDetail;
                            dTotalDetail = dTotalDetail + dATotalDetail;
                            amountRemark = "Aliexpress订单扣点金额调整:订单减扣点后金额:" + or.totalCash + ",分件扣点总金额:" + dTotalDetail + ".";
                        }
                        else
                        {
                            // A rejected order is mailed with both totals and null is returned.
                            // SaveOrderDetail then saves nothing, and because the order stays
                            // unmapped, the next Download tries it again.
                            SendOrderDetailErrorMail(code, "订单金额不对", "详细参数: 拉单金额:" + or.totalCash.ToString() + ",订单计算金额:" + dTotalDetail);
                            return null;
                        }
                    }
                    else
                    {
                        SendOrderDetailErrorMail(code, "订单金额不对", "详细参数: 拉单金额:" + or.totalCash.ToString() + ",订单计算金额:" + dTotalDetail);
                        return null;
                    }
                }
                if (dGiftDetail == 0)
                    or.cuponfee = dTotalDetail - or.totalCash - or.freight;
                // cuponfee_nocalc holds the 0.08 share computed before gift removal and
                // reconciliation.
                or.cuponfee_nocalc = dDiscount;
                try
                {
                    // Only the first logistics entry is kept; sendGood reads express_Code and
                    // express_Number from here as the old values when it modifies a shipment.
                    // Missing or unreadable data leaves both empty instead of failing the order.
                    JArray logisticList = (JArray)orderobj["logisticInfoList"];
                    if (logisticList != null && logisticList.Count > 0)
                    {
                        JObject logistic = (JObject)logisticList[0];
                        or.express_Code = Tools.Instance.Analysis(logistic["logisticsTypeCode"].ToString());
                        or.express_Number = Tools.Instance.Analysis(logistic["logisticsNo"].ToString());
                    }
                    else
                    {
                        or.express_Code = "";
                        or.express_Number = "";
                    }
                }
                catch (Exception)
                {
                    or.express_Code = "";
                    or.express_Number = "";
                }
            }
            catch (Exception err)
            {
                or = null;
                SendOrderDetailErrorMail(code, err.ToString(), "详细参数: ");
            }
            return or;
        }

        /// <summary>
        /// Sends the detail-stage error mail to the F, T and C roles, each part followed by a
        /// &lt;/br&gt;. It carries the message, the parameter text, the order ID, and the current
        /// user and machine names.
        /// </summary>
        private void SendOrderDetailErrorMail(string code, string errMsg, string paramMsg)
        {
            StringBuilder sbErrorMsg = new StringBuilder();
            sbErrorMsg.AppendLine("<span>ALIEXPRESS 拉单出错:");
            sbErrorMsg.AppendLine("</br>");
            sbErrorMsg.AppendLine("出错信息:" + errMsg);
            sbErrorMsg.AppendLine("</br>");
            sbErrorMsg.AppendLine(paramMsg);
            sbErrorMsg.AppendLine("</br>");
            sbErrorMsg.AppendLine("商城订单编号= " + code);
            sbErrorMsg.AppendLine("</br>");
            sbErrorMsg.AppendLine("操作人:" + System.Environment.UserName);
            sbErrorMsg.AppendLine("</br>");
            sbErrorMsg.AppendLine("操作机号:" + System.Environment.MachineName);
            sbErrorMsg.AppendLine("</br>");
            sbErrorMsg.AppendLine("</span>");
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), "ALIEXPRESS 拉单出错", sbErrorMsg.ToString());
        }

        public string getOrderExpressPDF(string expressID, string internationalLogisticsID)
        {
            string result = string.Empty;
            return result;
        }

        //获取订单国际物流信息
        public string getOrderInternationalLogisticsId(string orderid)
        {
            // Returns the raw response text of the online logistics info call with
            // queryExpressOrder set to true. Nothing is checked or parsed, so callers must inspect
            // the JSON themselves.
            string result = string.Empty;
            IDictionary<string, string> apiparams = new Dictionary<string, string>();
            apiparams.Add("orderId", orderid);
            apiparams.Add("queryExpressOrder", "true");
            string apiInfo = "param2/1/aliexpress.open/api.getOnlineLogisticsInfo/";
            result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
            return result;
        }

        //获取订单可用物流服务
        public string getOrderLogisticsServiceList(string orderid)
        {
            // Follows the same pattern for the logistics services available to the order: the raw
            // response is returned unparsed.
            string result = string.Empty;
            IDictionary<string, string> apiparams = new Dictionary<string, string>();
            apiparams.Add("orderId", orderid);
            string apiInfo = "param2/1/aliexpress.open/api.getOnlineLogisticsServiceListByOrderId/";
            result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
            return result;
        }

        //获取云打印面单数据
        public string getOrderCloudPrintDate(string expressno)
        {
            // warehouseOrderQueryDTOs is sent as JSON array text holding one object with the given
            // internationalLogisticsId, and printDetail is set to true.
            IDictionary<string, string> apiparams = new Dictionary<string, string>();
            apiparams.Add("printDetail", "true");
            JArray queryList = new JArray();
            JObject queryobj = new JObject();
            queryobj.Add("internationalLogisticsId", expressno);
            queryList.Add(queryobj);
            apiparams.Add("warehouseOrderQueryDTOs", queryList.ToString());
            string apiInfo = "param2/1/aliexpress.open/alibaba.ae.logistics.getPdfsByCloudPrint/";
            string result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
            // These reads throw when the response lacks aeopCloudPrintDataResponseList or its
            // first entry has no cloudPrintDataList items. Otherwise the full response text is
            // returned.
            JArray responseList = (JArray)JObject.Parse(result)["aeopCloudPrintDataResponseList"];
            JArray printDataList = (JArray)responseList[0]["cloudPrintDataList"];
            string printData = printDataList[0]["printData"].ToString();
            return result;
        }
        #endregion
        /// <summary>
        /// Created on first access through MyController and reused for the life of this instance.
        /// Code that reads the field directly must run after some MyController access.
        /// </summary>
        private OrderController myController;
        public OrderController MyController
        {
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }
        #region

        //标解发货提交
        public void sendGood(string txnt)
        {
            // txnt is the local order ID. The mapped ID becomes outRef for the shipment call, and
            // is also the ID re-read when an existing shipment has to be modified.
            string order = MyController.GetUnionMallOrderID(txnt);
            // This reads the field directly, which is non-null only because the MyController
            // access on the line above created it, so keep that access first.
            string num = myController.GetExpressNo(txnt);
            // Without a tracking number nothing is sent and the method returns quietly, so a later
            // Completed call can try again.
            if (string.IsNullOrEmpty(num))
            {
                Log("没有快递号码,稍后重试", "F");
                return;
            }
            string shipCode = "";
            try
            {
                // Any exception while looking up the shipping service ends the attempt with a log
                // entry, instead of sending a shipment without a service name.
                shipCode = myController.GetShipCodeAliExpress(txnt, num, false);
            }
            catch
            {
                Log("没有快递公司信息", "R");
                return;
            }
            //按整单发货
            Dictionary<string, string> apiparams = new Dictionary<string, string>();
            // sendType all ships the whole order at once, using the shipping service name and the
            // tracking number from the local order.
            apiparams.Add("outRef", order);
            apiparams.Add("serviceName", shipCode);//物流服务详细名称
            apiparams.Add("logisticsNo", num);//物流跟踪号
            apiparams.Add("sendType", "all");
            string apiInfo = "param2/1/aliexpress.open/api.sellerShipment/";
            string result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
            
            // Error code 15-2001 is handled by switching to a modify-shipment call. Any other
            // error code skips this block and ends in the failure mail below, unless its text
            // happens to contain success:true.
            if (result.Contains("error_code"))
            {
                JObject countobj = JObject.Parse(result);
                if (Tools.Instance.Analysis(countobj["error_code"].ToString()) == "15-2001")
                {
                    //修改订单
                    string error;
                    // The order is re-read without a product list only to get the service and
                    // tracking number currently on record. Every child counts as seller-shipped
                    // there, which does not affect those two fields.
                    var oldorder = GetOrderDetail(order, out error,null);//获取原有订单
                    apiparams.Clear();
                    apiparams.Add("outRef", order);
                    apiparams.Add("oldServiceName", oldorder.express_Code);//用原来的物流服务,因为API修改订单发货只能修改物流号。
                    apiparams.Add("oldLogisticsNo", oldorder.express_Number);
                    apiparams.Add("newServiceName", shipCode);//物流服务详细名称
                    apiparams.Add("newLogisticsNo", num);//物流跟踪号
                    apiparams.Add("sendType", "all");
                    apiInfo = "param2/1/aliexpress.open/api.sellerModifiedShipment/";
                    result = AliExpressAPI.Instance.apiclick(apiInfo, apiparams);
                    countobj = JObject.Parse(result);
                    if (result.Contains("error_code"))
                    {
                        // Code 15-1002 ends with a notice mail telling staff to change the
                        // shipment in the seller backend, while other modify errors send an error
                        // mail and are logged. Both return, so neither reaches the success check.
                        if (Tools.Instance.Analysis(countobj["error_code"].ToString()) == "15-1002")
                        {
                            StringBuilder sbErrorMsgsend = new StringBuilder();
                            sbErrorMsgsend.AppendLine("<span>ALIEXPRESS 运行SendGood方法时出现提示:");
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("提示信息:" + result);
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("详细参数: ");
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("商城订单编号= " + order);
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("其他参数: " + txnt + "|" + num);
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("操作人:" + System.Environment.UserName);
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("操作机号:" + System.Environment.MachineName);
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("</span>");
                            sbErrorMsgsend.AppendLine("</br>");
                            sbErrorMsgsend.AppendLine("如要修改发货快递信息，请在速卖通后台修改");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), "ALIEXPRESS 运行SendGood方法时出现提示", sbErrorMsgsend.ToString());
                            return;
                        }
                        else
                        {
                            StringBuilder sbErrorMsgresult = new StringBuilder();
                            sbErrorMsgresult.AppendLine("<span>ALIEXPRESS 运行SendGood方法时出错:");
                            sbErrorMsgresult.AppendLine("</br>");
                            sbErrorMsgresult.AppendLine("出错信息:" + result);
                            sbErrorMsgresult.AppendLine("</br>");
                            sbErrorMsgresult.AppendLine("详细参数: ");
                            sbErrorMsgresult.AppendLine("</br>");
                            sbErrorMsgresult.AppendLine("商城订单编号= " + order);
                            sbErrorMsgresult.AppendLine("</br>");
                            sbErrorMsgresult.AppendLine("其他参数: " + txnt + "|" + num);
                            sbErrorMsgresult.AppendLine("</br>");
                            sbErrorMsgresult.AppendLine("操作人:" + System.Environment.UserName);
                            sbErrorMsgresult.AppendLine("</br>");
                            sbErrorMsgresult.AppendLine("操作机号:" + System.Environment.MachineName);
                            sbErrorMsgresult.AppendLine("</br>");
                            sbErrorMsgresult.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), "ALIEXPRESS 运行SendGood方法时出错", sbErrorMsgresult.ToString());
                            Log(result, "F");
                            return;
                        }
                    }
                }
            }

            // Success is read from the text: it is lowercased, spaces and double quotes are
            // removed, then success:true is searched for. For example, {"success": true} becomes
            // {success:true} and matches. A successful modify call also ends here.
            if (result.ToLower().Replace(" ", "").Replace("\"", "").Contains("success:true")) 
            {
                // The process log takes characters 3 and 4 of txnt and its first three characters
                // as its first two arguments, so txnt must be at least five characters long. For
                // example, an ID starting ABCDE gives DE and ABC.
                Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(txnt.Substring(3, 2), txnt.Substring(0, 3), txnt, "自动发货完成" + num, "系统拉单", "Y");
                Log("标记发货成功");
            }
            else
            {
                // No success text counts as failure. The response, order ID, local ID and shipping
                // service are mailed, and the response is logged.
                StringBuilder sbErrorMsgsend = new StringBuilder();
                sbErrorMsgsend.AppendLine("<span>ALIEXPRESS 运行SendGood方法时出错:");
                sbErrorMsgsend.AppendLine("</br>");
                sbErrorMsgsend.AppendLine("出错信息:" + result);
                sbErrorMsgsend.AppendLine("</br>");
                sbErrorMsgsend.AppendLine("详细参数: ");
                sbErrorMsgsend.AppendLine("</br>");
                sbErrorMsgsend.AppendLine("商城订单编号= " + order);
                sbErrorMsgsend.AppendLine("</br>");
                sbErrorMsgsend.AppendLine("其他参数: " + txnt + "|" + shipCode);
                sbErrorMsgsend.AppendLine("</br>");
                sbErrorMsgsend.AppendLine("操作人:" + System.Environment.UserName);
                sbErrorMsgsend.AppendLine("</br>");
                sbErrorMsgsend.AppendLine("操作机号:" + System.Environment.MachineName);
                sbErrorMsgsend.AppendLine("</br>");
                sbErrorMsgsend.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"), "ALIEXPRESS 运行SendGood方法时出错", sbErrorMsgsend.ToString());

                Log(result, "R");
            }
        }

        /// <summary>
        /// Posts a logisticscompany.query request for page_index 3 through the JST client and
        /// discards the response.
        /// </summary>
        public void testFunc()
        {

            string apiName = "logisticscompany.query";

            IDictionary<string, string> apiParams = new Dictionary<string, string>();
            apiParams.Add("page_index", "3");
            string requrl = JST_AliexpressAPI.Instance.CreatePostUrl(apiName);
            string responeseStr = JST_AliexpressAPI.Instance.post(requrl, apiParams,false);

        }

        /// <summary>
        /// Imports orders through the JST client in four passes: the first page of WaitConfirm, its
        /// further pages while has_next is true, then the same two steps for status Question. Each
        /// list entry is enriched by a per-order detail call and handed to JstSaveOrderDetail,
        /// which filters by marketplace status and skips orders already imported.
        /// </summary>
        public void JstDownloadOrder()
        {
            //获取订单数据
            string apiName = "jst.orders.query";
            // SortedDictionary keeps the query parameters in key order for CreateQMGetUrl.
            SortedDictionary<string, string> apiParams = new SortedDictionary<string, string>();

            apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
            apiParams.Add("status", "WaitConfirm");
            // The modified-time window is recomputed as dates only on each request, from five days
            // before today to tomorrow. A run on day D therefore covers D−5 through D+1, so each
            // order in that window is seen again on every run.
            apiParams.Add("modified_begin", DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd"));
            apiParams.Add("modified_end", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));

            string requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
            string responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
            //反序列化
            JObject jsonobj = JObject.Parse(responeseStr);
            JObject responseObject = (JObject)jsonobj["response"];

            // has_next drives the paging loop. The casts throw if response, has_next or orders is
            // missing, and nothing in this method catches that, so one malformed page ends the
            // whole import.
            bool hasNext = (bool)responseObject["has_next"];
            bool issuccess = (bool)responseObject["issuccess"];
            JArray orderlist = (JArray)responseObject["orders"];
            for (int i = 0; i < orderlist.Count; i++)
            {
                JObject orderobj = (JObject)orderlist[i];
                //批量获取订单详情
                string apiName2 = "orders.single.query";
                IDictionary<string, string> apiParams2 = new Dictionary<string, string>();

                apiParams2.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                // so_ids is sent as a bracketed list holding one ID, for example [123].
                apiParams2.Add("so_ids", "[" + orderlist[i]["so_id"].ToString() + "]");

                string requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                string responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                int times = 0;
                // On the first page, the detail call is repeated up to five more times (six calls
                // at most) while the text contains 已关闭 or has no receiver_country. After that, the
                // last response is used as it is.
                while ((responeseStr2.Contains("已关闭") || !responeseStr2.Contains("receiver_country")) && times < 5)
                {
                    requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                    responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                    times = times + 1;
                }
                try
                {
                    // Country, zip and the detail's items, stored under the name subItemInfo, are
                    // copied into the list entry. If the detail cannot be parsed, or the entry
                    // already has one of these names so JObject.Add throws, the catch leaves those
                    // fields out and the order is still saved.
                    JObject orderobj2 = (JObject)((JArray)JObject.Parse(responeseStr2)["orders"])[0];

                    orderobj.Add("receiver_country", orderobj2["receiver_country"]);
                    orderobj.Add("receiver_zip", orderobj2["receiver_zip"]);
                    orderobj.Add("subItemInfo", orderobj2["items"]);

                }
                catch
                {
                }

                // orderobj is non-null here, so JstSaveOrderDetail uses it directly and does not
                // fetch the order again.
                JstSaveOrderDetail(orderobj,orderlist[i]["so_id"].ToString());

            }
            // Page numbering continues at 2 because the first request above omitted page_index.
            int pagenum = 2;
            while (hasNext)
            {
                apiParams = new SortedDictionary<string, string>();

                apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                apiParams.Add("status", "WaitConfirm");
                apiParams.Add("page_index",pagenum.ToString());
                apiParams.Add("modified_begin", DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd"));
                apiParams.Add("modified_end", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));

                requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
                responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
                //反序列化
                jsonobj = JObject.Parse(responeseStr);
                responseObject = (JObject)jsonobj["response"];

                hasNext = (bool)responseObject["has_next"];
                issuccess = (bool)responseObject["issuccess"];
                orderlist = (JArray)responseObject["orders"];
                for (int i = 0; i < orderlist.Count; i++)
                {
                    JObject orderobj = (JObject)orderlist[i];
                    //批量获取订单详情
                    string apiName2 = "orders.single.query";
                    IDictionary<string, string> apiParams2 = new Dictionary<string, string>();

                    apiParams2.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                    apiParams2.Add("so_ids", "[" + orderlist[i]["so_id"].ToString() + "]");

                    string requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                    string responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                    int times = 0;
                    // On later pages, and in both Question passes, the retry condition checks only
                    // for 已关闭, not for a missing receiver_country.
                    while (responeseStr2.Contains("已关闭") && times < 5)
                    {
                        requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                        responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                        times = times + 1;

                    }
                    try
                    {
                        JObject orderobj2 = (JObject)((JArray)JObject.Parse(responeseStr2)["orders"])[0];

                        orderobj.Add("receiver_country", orderobj2["receiver_country"]);
                        orderobj.Add("receiver_zip", orderobj2["receiver_zip"]);
                        orderobj.Add("subItemInfo", orderobj2["items"]);

                    }
                    catch
                    {
                    }
                    

                    JstSaveOrderDetail(orderobj,orderlist[i]["so_id"].ToString());

                }
                pagenum = pagenum + 1;
            }

            //获取问题订单数据
            apiParams = new SortedDictionary<string, string>();
            apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
            // Question-status orders are imported the same way as WaitConfirm ones.
            // JstSaveOrderDetail still accepts only the marketplace statuses
            // WAIT_SELLER_SEND_GOODS and SELLER_PART_SEND_GOODS.
            apiParams.Add("status", "Question");
            apiParams.Add("modified_begin", DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd"));
            apiParams.Add("modified_end", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));

            requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
            responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
            //反序列化
            jsonobj = JObject.Parse(responeseStr);
            responseObject = (JObject)jsonobj["response"];

            hasNext = (bool)responseObject["has_next"];
            issuccess = (bool)responseObject["issuccess"];
            orderlist = (JArray)responseObject["orders"];
            for (int i = 0; i < orderlist.Count; i++)
            {
                JObject orderobj = (JObject)orderlist[i];
                //批量获取订单详情
                string apiName2 = "orders.single.query";
                IDictionary<string, string> apiParams2 = new Dictionary<string, string>();

                apiParams2.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                apiParams2.Add("so_ids", "[" + orderlist[i]["so_id"].ToString() + "]");

                string requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                string responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                int times = 0;
                while (responeseStr2.Contains("已关闭") && times < 5)
                {
                    requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                    responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                    times = times + 1;
                    
                }
                try
                {
                    JObject orderobj2 = (JObject)((JArray)JObject.Parse(responeseStr2)["orders"])[0];

                    orderobj.Add("receiver_country", orderobj2["receiver_country"]);
                    orderobj.Add("receiver_zip", orderobj2["receiver_zip"]);
                    orderobj.Add("subItemInfo", orderobj2["items"]);

                }
                catch
                {
                }

                JstSaveOrderDetail(orderobj, orderlist[i]["so_id"].ToString());

            }
                // pagenum is reset, and hasNext now comes from the first Question page, so this
                // loop pages only the Question results.
                pagenum = 2;
                while(hasNext){
                    apiParams = new SortedDictionary<string, string>();
                    apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                    apiParams.Add("status", "Question");
                    apiParams.Add("page_index", pagenum.ToString());
                    apiParams.Add("modified_begin", DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd"));
                    apiParams.Add("modified_end", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
                    requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
                    responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
                    //反序列化
                    jsonobj = JObject.Parse(responeseStr);
                    responseObject = (JObject)jsonobj["response"];

                    hasNext = (bool)responseObject["has_next"];
                    issuccess = (bool)responseObject["issuccess"];
                    orderlist = (JArray)responseObject["orders"];
                    for (int i = 0; i < orderlist.Count; i++)
                    {
                        JObject orderobj = (JObject)orderlist[i];
                        //批量获取订单详情
                        string apiName2 = "orders.single.query";
                        IDictionary<string, string> apiParams2 = new Dictionary<string, string>();

                        apiParams2.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                        apiParams2.Add("so_ids", "[" + orderlist[i]["so_id"].ToString() + "]");

                        string requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                        string responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                        int times = 0;
                        while (responeseStr2.Contains("已关闭") && times < 5)
                        {
                            requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                            responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                            times = times + 1;
                            
                        }
                        try
                        {
                            JObject orderobj2 = (JObject)((JArray)JObject.Parse(responeseStr2)["orders"])[0];

                            orderobj.Add("receiver_country", orderobj2["receiver_country"]);
                            orderobj.Add("receiver_zip", orderobj2["receiver_zip"]);
                            orderobj.Add("subItemInfo", orderobj2["items"]);

                        }
                        catch
                        {
                        }
                        JstSaveOrderDetail(orderobj, orderlist[i]["so_id"].ToString());

                    }
                    pagenum = pagenum + 1;
                }
            
        }

        //同步通天晓关闭的订单
        public void JstDownloadCancelOrder()
        {
            //获取订单数据
            string apiName = "jst.orders.query";
            // Finds orders with status Cancelled in the JST data and passes each so_id to
            // HandleCancelOrder, paging with page_index from 2 while has_next is true. Orders
            // never imported are ignored inside HandleCancelOrder.
            SortedDictionary<string, string> apiParams = new SortedDictionary<string, string>();

            apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
            apiParams.Add("status", "Cancelled");
            // The window is dates only, from seven days back to today, so an order cancelled more
            // than seven days before a run is not revisited.
            apiParams.Add("modified_begin", DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd"));
            apiParams.Add("modified_end", DateTime.Now.ToString("yyyy-MM-dd"));

            string requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
            string responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
            //反序列化
            JObject jsonobj = JObject.Parse(responeseStr);
            JObject responseObject = (JObject)jsonobj["response"];

            bool hasNext = (bool)responseObject["has_next"];
            bool issuccess = (bool)responseObject["issuccess"];
            JArray orderlist = (JArray)responseObject["orders"];
            for (int i = 0; i < orderlist.Count; i++)
            {
                HandleCancelOrder(orderlist[i]["so_id"].ToString());

            }
            int pagenum = 2;
            while (hasNext)
            {
                apiParams = new SortedDictionary<string, string>();

                apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                apiParams.Add("status", "Cancelled");
                apiParams.Add("page_index", pagenum.ToString());
                apiParams.Add("modified_begin", DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd"));
                apiParams.Add("modified_end", DateTime.Now.ToString("yyyy-MM-dd"));

                requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
                responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
                //反序列化
                jsonobj = JObject.Parse(responeseStr);
                responseObject = (JObject)jsonobj["response"];

                hasNext = (bool)responseObject["has_next"];
                issuccess = (bool)responseObject["issuccess"];
                orderlist = (JArray)responseObject["orders"];
                for (int i = 0; i < orderlist.Count; i++)
                {
                    HandleCancelOrder(orderlist[i]["so_id"].ToString());

                }
                pagenum = pagenum + 1;
            }

            

        }

        //同步源订单信息
        public void JstDownloadSourceOrder()
        {
            //获取订单数据
            string apiName = "jst.orders.source.query";
            // Queries the source-order endpoint for one fixed so_ids literal within the usual
            // window from five days back, then parses the response without using it.
            SortedDictionary<string, string> apiParams = new SortedDictionary<string, string>();

            apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
            apiParams.Add("so_ids", "700660797801365");
            apiParams.Add("modified_begin", DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd"));
            apiParams.Add("modified_end", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));

            string requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
            string responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);

            //反序列化
            JObject jsonobj = JObject.Parse(responeseStr);
        }

        //获取快递面单
        public void JstPrintExpress()
        {
            // Posts stock.upload.plate with fixed shop_id and qty literals and true as the third
            // post argument; the response is discarded.
            string apiName = "stock.upload.plate";   //为品对应的快递渠道生成运单号
            IDictionary<string, string> apiParams = new Dictionary<string, string>();
            apiParams.Add("shop_id", "10110059");
            apiParams.Add("qty", "82");
            string requrl = JST_AliexpressAPI.Instance.CreatePostUrl(apiName);
            string responeseStr = JST_AliexpressAPI.Instance.post(requrl, apiParams,true);
        }

        //标记发货
        public void JstCompletedOrder(string orderID)
        {
            // orderID is the local order ID; it is mapped to the ID sent as so_id.
            string order = MyController.GetUnionMallOrderID(orderID);
            string num = myController.GetExpressNo(orderID);
            string shipCode = string.Empty;
            string error = string.Empty;
            // As in sendGood, a missing tracking number ends the call with a log entry so a later
            // call can retry.
            if (string.IsNullOrEmpty(num))
            {
                Log("没有快递号码,稍后重试", "F");
                return;
            }
            try
            {
                shipCode = myController.GetShipCodeAliExpress(orderID, order, false);
            }
            catch
            {
                Log("没有快递公司信息", "R");
                return;
            }

            // The shipment is posted with a fixed shop_id, a fixed carrier name and lc_id WYW. It
            // also carries the tracking number as l_id, the looked-up service name, an empty
            // sub_ids list and is_over_logistics true.
            string apiName = "orders.sent.plate";
            IDictionary<string, string> apiParams = new Dictionary<string, string>();
            apiParams.Add("shop_id", "10110059");
            apiParams.Add("so_id", order);
            apiParams.Add("lc_name", "速卖通无忧物流");
            apiParams.Add("l_id", num);
            apiParams.Add("lc_id", "WYW");
            apiParams.Add("service_name", shipCode);
            apiParams.Add("sub_ids", "[]");
            apiParams.Add("is_cod", "false");
            apiParams.Add("is_over_logistics", "true");
            string requrl = JST_AliexpressAPI.Instance.CreatePostUrl(apiName);
            string responeseStr = JST_AliexpressAPI.Instance.post(requrl, apiParams,true);

            JObject jsonobj = JObject.Parse(responeseStr);
            // The result sits at datas[0].data.aliexpress_logistics_sellershipmentfortop_response.
            // Any missing level throws out of this method, which has no catch.
            JObject responseObject = (JObject)((JArray)jsonobj["datas"])[0]["data"]["aliexpress_logistics_sellershipmentfortop_response"];
            string isSucess = responseObject["result_success"].ToString();
            string errormsg = string.Empty;
            // result_success is compared as text. Json.NET renders a boolean false as False, so
            // only that value counts as failure and anything else is logged as success.
            if (isSucess == "False")
            {
                errormsg = responseObject["result_error_desc"].ToString();
                Log("自动发货失败，订单："+orderID+"，信息："+errormsg,"F");
            }
            else
            {
                Log("自动发货成功，订单：" + orderID, "");
            }
             
        }
        //保存订单
        public void JstSaveOrderDetail(JObject orderJson,string orderID="")
        {
            // When there is no JSON object but there is an ID, the order is fetched here: first
            // the list query by so_ids, then the detail call, then the same field merge as in
            // JstDownloadOrder.
            if (orderJson == null && !string.IsNullOrEmpty(orderID))
            {
                //获取订单数据
                string apiName = "jst.orders.query";
                SortedDictionary<string, string> apiParams = new SortedDictionary<string, string>();

                apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                apiParams.Add("so_ids", orderID);

                string requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
                string responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
                // This retry has no limit: it repeats the list query until the response no longer
                // contains 已关闭.
                while (responeseStr.Contains("已关闭"))
                {
                    requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
                    responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);

                }

                //批量获取订单详情
                string apiName2 = "orders.single.query";
                IDictionary<string, string> apiParams2 = new Dictionary<string, string>();

                apiParams2.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                apiParams2.Add("so_ids", "["+orderID+"]");

                string requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                string responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                int times = 0;
                // The detail call gets at most five retries, six calls in all, while the text
                // contains 已关闭 or lacks receiver_country.
                while ((responeseStr2.Contains("已关闭")||!responeseStr2.Contains("receiver_country"))&&times<5)
                {
                    requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                    responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2,false);
                    times = times + 1;
                }

                //反序列化
                JObject jsonobj = JObject.Parse(responeseStr);
                JObject responseObject = (JObject)jsonobj["response"];

                bool hasNext = (bool)responseObject["has_next"];
                bool issuccess = (bool)responseObject["issuccess"];
                JArray orderlist = (JArray)responseObject["orders"];
                // An ID the list query does not return ends the method with nothing saved or
                // mailed.
                if (orderlist.Count == 0)
                {
                    return;
                }
                orderJson = (JObject)orderlist[0];
                try
                {
                    JObject orderobj2 = (JObject)((JArray)JObject.Parse(responeseStr2)["orders"])[0];

                    orderJson.Add("receiver_country", orderobj2["receiver_country"]);
                    orderJson.Add("receiver_zip", orderobj2["receiver_zip"]);
                    orderJson.Add("subItemInfo", orderobj2["items"]);

                }
                catch
                {
                }

            }
            // Orders already mapped to a local ID are skipped. Callers must pass the so_id even
            // when they pass orderJson, because the ID given here is what gets looked up and
            // stored as deal_code.
            string deal_code = OrderManager.Instance.GetGenedOrderID(AliExpressSetting.UNION_MALL_ID, orderID);
            if (!string.IsNullOrEmpty(deal_code)) return;
            string amountRemark = string.Empty;
            Order or = new Order();
            or.deal_code = orderID;
            or.orderResponse = orderJson.ToString();
            string orderStatus = Tools.Instance.Analysis(orderJson["shop_status"].ToString());
            // Only orders whose marketplace status is WAIT_SELLER_SEND_GOODS or
            // SELLER_PART_SEND_GOODS, in any letter case, go further; all others return silently.
            if (orderStatus.ToUpper() != "WAIT_SELLER_SEND_GOODS" && orderStatus.ToUpper() != "SELLER_PART_SEND_GOODS") return ;
           
            try
            {
                or.province = Tools.Instance.Analysis(orderJson["receiver_state"].ToString());//收货人省
                or.city = Tools.Instance.Analysis(orderJson["receiver_city"].ToString());//收货人城市
                string receiverArea = Tools.Instance.Analysis(orderJson["receiver_address"].ToString());//地址
                or.receive_postcode = "";//邮编
                string recieverCurry=string.Empty;
                try
                {
                    recieverCurry = Tools.Instance.Analysis(orderJson["receiver_country"].ToString());//收货人国家
                    or.receive_postcode = Tools.Instance.Analysis(orderJson["receiver_zip"].ToString());//收货人邮编
                    // A zip is cut at its first hyphen, and one still longer than 8 characters is
                    // blanked. For example, 12345-6789 becomes 12345, while 123456789 becomes
                    // empty.
                    if (or.receive_postcode.Contains("-"))
                        or.receive_postcode = or.receive_postcode.Substring(0, or.receive_postcode.IndexOf("-"));
                    if (or.receive_postcode.Length > 8)
                        or.receive_postcode = "";
                }
                catch (Exception emsg)
                { 
                
                }
                // The address is receiver_address, city and province followed by a trailing space,
                // with the country put in front when known. For example, country US, address 1 Elm
                // St, city Austin and province TX give "US 1 Elm St Austin TX " with a trailing
                // space.
                receiverArea = receiverArea + " " + or.city + " " + or.province + " ";
                if (recieverCurry.Length > 0)
                {
                    receiverArea = recieverCurry + " " + receiverArea;
                }

                //买家      
                or.create_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                or.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");//付款时间
                or.dealPayTypeDesc = "PayPal";
                or.receive_addr = receiverArea;
                try
                {
                    or.receive_name = Tools.Instance.Analysis(orderJson["receiver_name"].ToString());//同or.buyer_name
                }
                catch
                {
                    or.receive_name = "";
                }
                try
                {
                    or.receive_mobile = Tools.Instance.Analysis(orderJson["receiver_mobile"].ToString());//手机号码
                }
                catch
                {
                    or.receive_mobile = "";
                }

                try
                {
                    or.receive_tel = Tools.Instance.Analysis(orderJson["receiver_phone"].ToString());//电话
                }
                catch
                {
                    or.receive_tel = "";
                }
                // A phone longer than 20 characters is moved into amountRemark, which is saved to
                // the process log, and receive_tel takes the mobile number.
                if (or.receive_tel.Length > 20)
                {
                    amountRemark = amountRemark + "|顾客联系电话：" + or.receive_tel;
                    or.receive_tel = or.receive_mobile;
                }
                
                // buyer_uin is always built from shop_buyer_id plus a fixed mail domain.
                or.buyer_uin = Tools.Instance.Analysis(orderJson["shop_buyer_id"].ToString())+"@selbevo.com";//买家ID
                or.buyer_name = Tools.Instance.Analysis(orderJson["receiver_name"].ToString());//买家名

                JArray itemlist = (JArray)orderJson["items"];
                JArray subItemlist=(JArray)orderJson["subItemInfo"];

                //detailProd list
                decimal dTotalDetail = 0;
                decimal dOrigDetail = 0;
                decimal dGiftDetail = 0;
                decimal dGiftAmountDetail = 0;
                decimal fRate = new decimal(92) / new decimal(100);
                decimal ffRate=new decimal(8) / new decimal(100);
                JObject itemorderobj = new JObject();
                bool IsJianHuo=false;
                // Amounts here come as plain currency values, not cents. pay_amount is the paid
                // total and free_amount a reduction; when free_amount equals freight, the freight
                // is treated as waived and both become 0.
                decimal iriginalTotalMoney = decimal.Parse(Tools.Instance.Analysis(orderJson["pay_amount"].ToString()));
                decimal freeAmount = decimal.Parse(Tools.Instance.Analysis(orderJson["free_amount"].ToString()));
                or.freight = decimal.Parse(Tools.Instance.Analysis(orderJson["freight"].ToString()));
                if (freeAmount == or.freight)
                {
                    or.freight = 0;
                    freeAmount = 0;
                }
                // The remaining freight is scaled by 0.92 like every other amount, so 10 becomes
                // 9.2.
                or.freight = Math.Round(or.freight * fRate, 4);
                for (int i = 0; i < itemlist.Count; i++)
                {
                    itemorderobj = new JObject();

                    string skuid="";
                    decimal money = decimal.Parse(Tools.Instance.Analysis(itemlist[i]["amount"].ToString()));
                    decimal price = decimal.Parse(Tools.Instance.Analysis(itemlist[i]["price"].ToString()));
                    int qty = int.Parse(Tools.Instance.Analysis(itemlist[i]["qty"].ToString()));
                    try
                    {
                        skuid = Tools.Instance.Analysis(itemlist[i]["sku_id"].ToString());
                        try
                        {
                            // The line's sku_id is looked up in the detail items, and the first
                            // item with the same sku_id decides. A send_warehouse text containing
                            // 1 marks the line as a warehouse-shipped gift.
                            for (int j = 0; j < subItemlist.Count; j++)
                            {
                                IsJianHuo = false;
                                string subproductID = ((JObject)subItemlist[j])["sku_id"].ToString().Trim();
                                if (subproductID != skuid)
                                    continue;
                                string sendorder=((JObject)subItemlist[j])["send_warehouse"].ToString().Trim();
                                if (sendorder.Contains("1"))
                                {
                                    IsJianHuo = true;
                                }
                                else if (sendorder.Contains("0") || sendorder.Contains("null"))
                                {

                                }

                                break;

                            }
                        }
                        catch (Exception exc)
                        { 
                        }

                        // Gift lines stay out of item_list. dGiftDetail gets amount × 0.92, and
                        // dGiftAmountDetail gets the raw amount, which later comes off totalCash.
                        if (IsJianHuo)
                        {
                            or.buyerRemark = "速卖通尖货赠品订单";
                            int iittemcount = qty;
                            decimal itemprice = Math.Round(money * fRate, 4);
                            dGiftDetail = dGiftDetail + itemprice;
                            dGiftAmountDetail = dGiftAmountDetail + money;
                            continue;
                        }

                    }
                    catch
                    {
                    }
                    
                    // A line with no sku_id and a price of exactly 0.01 is kept under the fixed
                    // placeholder SKU and flags the order as an ordinary gift order.
                    if (string.IsNullOrEmpty(skuid) && !IsJianHuo && price == new decimal(0.01))
                    {
                        or.buyerRemark = "速卖通普通赠品订单";
                        skuid = "010779010011402";
                        
                    }
                    // The unit price is price × 0.92 rounded to 4 places, then scaled by
                    // pay_amount / (pay_amount + free_amount) to spread the reduction. For
                    // example, price 50, pay 90 and free 10 give 46 × 0.9 = 41.4; the scaled value
                    // is not rounded again.
                    decimal dPrice = Math.Round(price * fRate, 4);
                    dPrice = dPrice * iriginalTotalMoney/ (iriginalTotalMoney+freeAmount);
                    
                    or.item_list.Add(new OrderItem(skuid, 0, dPrice, qty, skuid, skuid));
                    dTotalDetail = dTotalDetail + dPrice * qty;
                    dOrigDetail = dOrigDetail + money;
                    
                }


                decimal dTotDetail=Math.Round(decimal.Parse(Tools.Instance.Analysis(orderJson["pay_amount"].ToString())) * fRate, 4);
                decimal dDiscount = 0;
                // dDiscount is 0.08 of pay_amount; for example, 90 gives 7.2.
                dDiscount = Math.Round(iriginalTotalMoney * ffRate, 4);//点
                // totalCash removes the gift lines' share of pay_amount before scaling. For
                // example, pay 90, free 10 and a gift amount of 10 give 90 − 10 × 0.9 = 81, then ×
                // 0.92 = 74.52.
                or.totalCash = Math.Round((iriginalTotalMoney - dGiftAmountDetail*(iriginalTotalMoney/(iriginalTotalMoney+freeAmount))) * fRate, 4);//计算式会近位偏下,所以会少几分..    
                if (dGiftDetail > 0)
                {
                    or.cuponfee = dTotalDetail - or.totalCash - or.freight;
                }
                if (dGiftDetail == 0)
                    or.cuponfee = dTotalDetail - or.totalCash - or.freight;
                or.express_Code = "";
                or.express_Number = "";
                // Reconciliation tries these cases in order. First, lines plus freight may equal
                // totalCash exactly. Next, they may match at 3 or 4 places, with the residual put
                // on the first item. Next, lines alone may match at 3 or 4 places, with the
                // residual handled the same way. Otherwise the order is rejected. For example,
                // lines of 41.4 and freight of 9.2 against a total of 50.6 take the first case
                // unchanged.
                if (dTotalDetail != or.totalCash)
                {
                    if (dTotalDetail + or.freight == or.totalCash)
                    {
                       
                        or.Remark = "Aliexpress订单总金额:" + or.totalCash + ",运费:" + or.freight + "。";
                        or.cuponfee = dTotalDetail - or.totalCash+or.freight;
                        
                    }
                    else if (Math.Round(dTotalDetail + or.freight, 3) == Math.Round(or.totalCash, 3))
                    {
                        // The residual between totalCash and lines plus freight, less than a
                        // thousandth, goes onto the first item's price so the sums match exactly.
                        decimal dATotalDetail = or.totalCash - dTotalDetail - or.freight;
                        or.item_list[0].item_RetailPrice = or.item_list[0].item_RetailPrice + dATotalDetail;
                        dTotalDetail = dTotalDetail + dATotalDetail;
                        
                        or.Remark = "Aliexpress订单总金额:" + or.totalCash + ",运费:" + or.freight + "。";
                        or.cuponfee = dTotalDetail - or.totalCash+or.freight;

                    }
                    else if (Math.Round(dTotalDetail + or.freight, 4) == Math.Round(or.totalCash, 4))
                    {
                        decimal dATotalDetail = or.totalCash - dTotalDetail - or.freight;
                        or.item_list[0].item_RetailPrice = or.item_list[0].item_RetailPrice + dATotalDetail;
                        dTotalDetail = dTotalDetail + dATotalDetail;
                        
                        or.Remark = "Aliexpress订单总金额:" + or.totalCash + ",运费:" + or.freight + "。";
                        or.cuponfee = dTotalDetail - or.totalCash+or.freight;

                    }
                    else if (Math.Round(dTotalDetail, 3) == Math.Round(or.totalCash, 3))
                    {
                        decimal dATotalDetail = or.totalCash - dTotalDetail;
                        or.item_list[0].item_RetailPrice = or.item_list[0].item_RetailPrice + dATotalDetail;
                        dTotalDetail = dTotalDetail + dATotalDetail;
                        
                        or.Remark = "Aliexpress订单扣点金额调整:订单减扣点后金额:" + or.totalCash + ",分件扣点总金额:" + dTotalDetail + ".";
                    }
                    else if (Math.Round(dTotalDetail, 4) == Math.Round(or.totalCash, 4))
                    {
                        decimal dATotalDetail = or.totalCash - dTotalDetail;
                        or.item_list[0].item_RetailPrice = or.item_list[0].item_RetailPrice + dATotalDetail;
                        dTotalDetail = dTotalDetail + dATotalDetail;
                        
                        or.Remark = "Aliexpress订单扣点金额调整:订单减扣点后金额:" + or.totalCash + ",分件扣点总金额:" + dTotalDetail + ".";
                    }
                    else
                    {
                        // A mismatch sets or to null so nothing is saved, and error code 002 is
                        // mailed with both totals through the shared errRsp. The order stays
                        // unmapped and is retried on the next run.
                        errRsp = new Response();
                        errRsp.ErrMsg = String.Format("出错信息:订单金额不对" + "详细参数: 拉单金额:{0},订单计算金额:{1}",or.totalCash.ToString(),dTotalDetail);
                        errRsp.ErrCode = "002";
                        errRsp.Parameter = "JstSaveOrderDetail|order:" + orderID;
                        errRsp.IsError = true;
                        errRsp.MailTitle = AliExpressSetting.UNION_MALL_ID + "  拉单出错 ";
                        or = null;
                        Tools.Instance.ErrSendMail(errRsp, AliExpressSetting.UNION_MALL_ID);
                        
                    }
                }

            }
            catch (Exception err)
            {
                // Any exception while reading the order is mailed as code 001, and the order is
                // discarded.
                errRsp = new Response();
                errRsp.ErrMsg = err.ToString();
                errRsp.ErrCode = "001";
                errRsp.Parameter = "JstSaveOrderDetail|order:" + orderID;
                errRsp.IsError = true;
                errRsp.MailTitle = AliExpressSetting.UNION_MALL_ID + "  拉单出错 ";
                or = null;
                Tools.Instance.ErrSendMail(errRsp, AliExpressSetting.UNION_MALL_ID);
            }
			// Saving follows the same steps as SaveOrderDetail, with two differences: errors go
			// out through Tools.Instance.ErrSendMail with codes 003 and 004, and SLEST is always
			// WYW.
			if(or!=null)
            {
                if (!string.IsNullOrEmpty(or.genOrderError))
                {
                    errRsp = new Response();
                    errRsp.ErrMsg = AliExpressSetting.UNION_MALL_ID + "拉单出错:" + or.genOrderError + "订单详细:" + or.Remark;
                    errRsp.ErrCode = "003";
                    errRsp.Parameter = "JstSaveOrderDetail|order:" + orderID;
                    errRsp.IsError = true;
                    errRsp.MailTitle = AliExpressSetting.UNION_MALL_ID + "  拉单出错 ";
                    Tools.Instance.ErrSendMail(errRsp, AliExpressSetting.UNION_MALL_ID);
                }
                else
                {
                    try
                    {
                        if (string.IsNullOrEmpty(or.genOrderError) && or.item_list.Count > 0)
                        {
                            // Re-checks the mapping with the stored ID just before a new local ID
                            // is generated.
                            deal_code = OrderManager.Instance.GetGenedOrderID(AliExpressSetting.UNION_MALL_ID, or.deal_code);
                            if (string.IsNullOrEmpty(deal_code))
                            {
                                /************保存订单***************/
                                deal_code = OrderManager.Instance.GenNewUnionMallOrderID("GB");

                                Log(AliExpressSetting.UNION_MALL_ID + "拉单开始:" + deal_code + ":" + or.deal_code);
                                MyController.SaveOrder(or, deal_code, AliExpressSetting.UNION_MALL_ID);
                                OrderManager.Instance.SaveOrderPropertye(deal_code, "SLEST", "WYW");
                                // Besides HBACK, gift orders also get GGOOD set to Y, and their
                                // notice mail goes out with IsError false and code 000.
                                if (or.buyerRemark.Contains("赠品订单"))
                                {
                                    OrderManager.Instance.SaveOrderPropertye(deal_code, "HBACK", System.DateTime.Now.ToString());
                                    OrderManager.Instance.SaveOrderPropertye(deal_code, "GGOOD", "Y");

                                    StringBuilder sbGiftMail = new StringBuilder();

                                    if (or.buyerRemark.Contains("速卖通尖货赠品订单"))
                                    {
                                        sbGiftMail.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "尖货赠品订单，请检查");
                                        sbGiftMail.AppendLine("</br>");
                                    }
                                    else if (or.buyerRemark.Contains("速卖通普通赠品订单"))
                                    {
                                        sbGiftMail.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "普通赠品订单，没有赠品sku号，请将订单中的010779010011402改为正确的赠品SKU");
                                        sbGiftMail.AppendLine("</br>");
                                    }


                                    sbGiftMail.AppendLine(AliExpressSetting.UNION_MALL_ID + "订单号:" + or.deal_code);
                                    sbGiftMail.AppendLine("</br>");
                                    sbGiftMail.AppendLine(AliExpressSetting.UNION_MALL_ID + "GIO订单号:" + deal_code);
                                    sbGiftMail.AppendLine("</span>");
                                    errRsp = new Response();
                                    errRsp.ErrMsg = sbGiftMail.ToString();
                                    errRsp.ErrCode = "000";
                                    errRsp.Parameter = "JstSaveOrderDetail|order:" + orderID;
                                    errRsp.IsError = false;
                                    errRsp.MailTitle = AliExpressSetting.UNION_MALL_ID + "  赠品拉单 ";
                                    Tools.Instance.ErrSendMail(errRsp, AliExpressSetting.UNION_MALL_ID);

                                }
                                if (amountRemark.Length > 0)
                                {
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", deal_code, amountRemark, "-1", "N");
                                }
                                // The merged JSON order, including the fields copied from the
                                // detail call, is stored in the process log.
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", deal_code, or.orderResponse, "-1", "N");
                                Log(AliExpressSetting.UNION_MALL_ID + "拉单完成:" + deal_code + ":" + or.deal_code);
                            }
                        }
                        else
                        {
                            // This branch is reached only when no item lines were kept, for
                            // example an order made only of warehouse-shipped gift lines; the
                            // order is logged and not saved.
                            if (or.buyerRemark.Contains("赠品订单"))
                            {
                                Log(AliExpressSetting.UNION_MALL_ID + "赠品订单：" + or.deal_code + ":" + or.genOrderError, "");

                            }
                            else
                            {
                                Log(AliExpressSetting.UNION_MALL_ID + "调用API失败错误信息：" + or.deal_code + ":" + or.genOrderError, "F");
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // A save failure is mailed as code 004 and not rethrown, so the download
                        // loop moves on.
                        StringBuilder sbErrorMsg = new StringBuilder();
                        sbErrorMsg.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "拉单出错:生成订单出错");
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine(AliExpressSetting.UNION_MALL_ID + "订单号:" + or.deal_code);
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("详细:" + err.ToString());
                        sbErrorMsg.AppendLine("</span>");
                        errRsp = new Response();
                        errRsp.ErrMsg = sbErrorMsg.ToString();
                        errRsp.ErrCode = "004";
                        errRsp.Parameter = "JstSaveOrderDetail|order:" + orderID;
                        errRsp.IsError = true;
                        errRsp.MailTitle = AliExpressSetting.UNION_MALL_ID + "  赠品拉单 ";
                        Tools.Instance.ErrSendMail(errRsp, AliExpressSetting.UNION_MALL_ID);
                    }
                }
            }
        }

        //保存地址
        public void JstSaveOrderDetailAddress(JObject orderJson, string orderID,string receiveGuid)
        {
            // For each mfcity row whose mcmakt equals the country, and whose mcname equals cnedes
            // on a mfcoun row with that country code, the template inserts one mfloca row. That
            // row holds the GUID text, the city row's mccity, the postcode, the address as a
            // Unicode literal and a NEWID() value. If no city row matches, nothing is inserted.
            string insertreceive = "insert mfloca select '{0}',mccity,'{2}',N'{3}',NEWID() from mfcity where mcmakt = '{1}' and exists(select cnedes from mfcoun where cncoun = mcmakt and cnedes = mcname)";
            // When only the ID is given, the order is fetched with the same unlimited list retry
            // and bounded detail retry as in JstSaveOrderDetail.
            if (orderJson == null && !string.IsNullOrEmpty(orderID))
            {
                //获取订单数据
                string apiName = "jst.orders.query";
                SortedDictionary<string, string> apiParams = new SortedDictionary<string, string>();

                apiParams.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                apiParams.Add("so_ids", orderID);

                string requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
                string responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);
                while (responeseStr.Contains("已关闭"))
                {
                    requrl = JST_AliexpressAPI.Instance.CreateQMGetUrl(apiName, apiParams);
                    responeseStr = JST_AliexpressAPI.Instance.DoGet(requrl);

                }

                //批量获取订单详情
                string apiName2 = "orders.single.query";
                IDictionary<string, string> apiParams2 = new Dictionary<string, string>();

                apiParams2.Add("shop_id", JST_AliexpressAPI.Instance.shopID);
                apiParams2.Add("so_ids", "[" + orderID + "]");

                string requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                string responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2, false);
                int times = 0;
                while ((responeseStr2.Contains("已关闭") || !responeseStr2.Contains("receiver_country")) && times < 5)
                {
                    requrl2 = JST_AliexpressAPI.Instance.CreatePostUrl(apiName2);
                    responeseStr2 = JST_AliexpressAPI.Instance.post(requrl2, apiParams2, false);
                    times = times + 1;
                }

                //反序列化
                JObject jsonobj = JObject.Parse(responeseStr);
                JObject responseObject = (JObject)jsonobj["response"];

                bool hasNext = (bool)responseObject["has_next"];
                bool issuccess = (bool)responseObject["issuccess"];
                JArray orderlist = (JArray)responseObject["orders"];
                if (orderlist.Count == 0)
                {
                    return;
                }
                orderJson = (JObject)orderlist[0];
                try
                {
                    JObject orderobj2 = (JObject)((JArray)JObject.Parse(responeseStr2)["orders"])[0];

                    orderJson.Add("receiver_country", orderobj2["receiver_country"]);
                    orderJson.Add("receiver_zip", orderobj2["receiver_zip"]);
                    orderJson.Add("subItemInfo", orderobj2["items"]);

                }
                catch
                {
                }

            }
            Order or = new Order();
            try
            {
                or.province = Tools.Instance.Analysis(orderJson["receiver_state"].ToString());//收货人省
                or.city = Tools.Instance.Analysis(orderJson["receiver_city"].ToString());//收货人城市
                string receiverArea = Tools.Instance.Analysis(orderJson["receiver_address"].ToString());//地址
                or.receive_postcode = "";//邮编
                string recieverCurry = string.Empty;
                try
                {
                    recieverCurry = Tools.Instance.Analysis(orderJson["receiver_country"].ToString());//收货人国家
                    or.receive_postcode = Tools.Instance.Analysis(orderJson["receiver_zip"].ToString());//收货人邮编
                    if (or.receive_postcode.Contains("-"))
                        or.receive_postcode = or.receive_postcode.Substring(0, or.receive_postcode.IndexOf("-"));
                    if (or.receive_postcode.Length > 8)
                        or.receive_postcode = "";
                }
                catch (Exception emsg)
                {

                }
                receiverArea = receiverArea + " " + or.city + " " + or.province + " ";
                if (recieverCurry.Length > 0)
                {
                    receiverArea = recieverCurry + " " + receiverArea;
                }

                //买家      
                or.create_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                or.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");//付款时间
                or.dealPayTypeDesc = "PayPal";
                or.receive_addr = receiverArea;
                // Every value passes through SqlText, which doubles single quotes before the value
                // is placed inside the quoted literals of the template.
                string sql =string.Format(insertreceive,SqlText(receiveGuid),SqlText(recieverCurry),SqlText(or.receive_postcode),SqlText(or.receive_addr));
                try
                {
                       // Database errors are swallowed, as is any exception while building the
                       // address, so callers get no sign of failure.
                       Tiger.Common.DBClient.NonQuery(sql, Tools.tiger13eshopconn);
                }
                catch
                {
                }

            }
            catch (Exception err)
            {
                
            }
			
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null stays null, and string.Format then writes it as an empty
        /// string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        //处理订单取消
        public void HandleCancelOrder(string orderID)
        {
            // Only orders already imported can be cancelled; unknown IDs return at once.
            string deal_code = OrderManager.Instance.GetGenedOrderID(AliExpressSetting.UNION_MALL_ID, orderID);
            if (string.IsNullOrEmpty(deal_code)) return;

            //根据Selbevo订单号检查是否有订单取消属性
            DataTable esordidt = UMOrderBLL.Instance.AliExpressEsordi(deal_code);

            string OMAIL = string.Empty;
            bool isMKCancel = true;
            // A CANCL property means the cancellation was handled on an earlier run. The cancelled
            // query covers seven days, so the same order comes back on later runs, and this check
            // stops repeat mails.
            foreach (DataRow dr in esordidt.Rows)
            {
                string vl = (string)dr["oiprop"];
                if (vl == "CANCL")
                {
                    isMKCancel = false;
                }

            }
            // Status Y leaves the local order as it is: a process log entry is written, and the
            // first time only, staff are mailed to record a return. Orders in P or T are cancelled
            // locally, and any other status is left alone.
            string dealStatus = UMOrderBLL.Instance.GetOrderStatus(deal_code).ToUpper();
            if (dealStatus == "Y")
            {//已检货
                Log("订单已被取消,备注" + OMAIL);
                try
                {
                    // deal_code must be at least five characters long for these Substring calls. A
                    // failure here, or in the mail or property write, is swallowed by the catch.
                    OrderManager.Instance.SaveDTProcessLog_system(deal_code.Substring(3, 2), deal_code.Substring(0, 3), deal_code, "该订单被取消", "系统拉单", "Y", -1);
                    if (isMKCancel)
                    {
                        //发Mail至订单部
                        string umid = "AliExpress_" + deal_code.Substring(3, 2);
                        StringBuilder sbmsg = new StringBuilder();
                        sbmsg.AppendLine("<span>" + umid + "订单号:" + deal_code);
                        sbmsg.AppendLine("</br>");
                        sbmsg.AppendLine("AliExpress订单号:" + OMAIL);
                        sbmsg.AppendLine("</br>");
                        sbmsg.AppendLine("订单被取消了，请录入退货");
                        sbmsg.AppendLine("</br>");
                        sbmsg.AppendLine("</span>");

                        // The cancel mail uses the mail roles of the AliExpress_CancelOrder key,
                        // has no CC, and goes through ErrSendMail, which ignores send failures, so
                        // the CANCL property is still written.
                        string umidcancel = "AliExpress_CancelOrder";
                        ErrSendMail(Tools.Instance.GetEmailRole(umidcancel, "F"), Tools.Instance.GetEmailRole(umidcancel, "T"), "", umid + "订单被取消", sbmsg.ToString());
                        OrderManager.Instance.SaveOrderPropertye(deal_code, "CANCL", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                }
                catch (Exception err)
                {
                }
            }
            else if (dealStatus == "P" || dealStatus == "T")
            {
                // Here the local status is updated, CANCL and HBACK are stamped with the current
                // time, and the process log notes the cancellation. These calls are not wrapped in
                // a try, so an error propagates up and stops JstDownloadCancelOrder.
                UMOrderBLL.Instance.CancelOrderStatusUpdate(deal_code);
                OrderManager.Instance.SaveOrderPropertye(deal_code, "CANCL", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                OrderManager.Instance.SaveOrderPropertye(deal_code, "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                OrderManager.Instance.SaveDTProcessLog_system(deal_code.Substring(3, 2), deal_code.Substring(0, 3), deal_code, "该订单被取消", "系统拉单", "Y", -1);
            }
           
        }
        /// <summary>
        /// Sends one mail and drops any exception, so mail trouble never interrupts the caller.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// This Response is shared only by JstSaveOrderDetail; each error path assigns a new
        /// instance before passing it to Tools.Instance.ErrSendMail.
        /// </summary>
        private Response errRsp = new Response();

        /// <summary>
        /// Carries one order from GetOrderList to SaveOrderDetail: the AliExpress order ID, the
        /// shipping type EMS or WYW, and the raw productList. The constructor sets every field, so
        /// the EMS default on type is always overwritten.
        /// </summary>
        public class orderhead
        {
            public JArray JSONProductList;
            public string orderid = "";
            public string type = "EMS";

            public orderhead(string order, string ttype, JArray productList)
            {
                orderid = order;
                type = ttype;
                JSONProductList = productList;
            }
        }

    }
    
}
