/*
 * Pulls unshipped marketplace orders from two storefront APIs into the local order store, confirms
 * shipments back to the matching storefront, runs cancellation on orders the marketplace lists in
 * status "2", and imports return orders from spreadsheet files. Download drives the pull:
 * GetOrderList pages order codes, then SaveOrderDetail or SaveOrderDetailTELDATIX fetch each order
 * through GetOrderDetail and save it under a newly generated ID unless one exists, and CanclOrders
 * runs last. Completed and ReCompleted ship through sendGood, which reads the SFROM property
 * written at pull time to pick the API again. DownLoadReturnOrder reads one spreadsheet, groups
 * its rows into negative-quantity orders of at most 200 lines, and SaveOrder stores them with sale
 * transactions. All paths share one lazily built OrderController.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.EShop.BusinessLogic;
using static Tiger.EShop.Entity.OrderDS;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using System.Data;
using System.Data.OleDb;
using System.Linq.Expressions;
using System.IO;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#endregion

namespace UnionMallSync.OKBUYSOP
{
    /// <summary>
    /// Syncs marketplace orders for two storefronts. Calls without the TELDATIX flag go to
    /// OKBUYSOPApi.Instance, calls with it go to OKBUYSOPApi.InstanceTELDATIX. A TELDATIX order is told apart
    /// later by its SFROM order property.
    /// </summary>
    public class OKBUYSOPOrder : Handler,ISyncOrder 
    {
        /// <summary>
        /// Created on first use by MyController. sendGood reads this field directly, which works
        /// because its first statement goes through MyController.
        /// </summary>
        private OrderController myController;
        /// <summary>
        /// Start time of a return import. DownLoadReturnOrder sets it, and SaveOrder reads it for
        /// the elapsed time and the start time in its summary mail, so it must be set before
        /// SaveOrder runs.
        /// </summary>
        DateTime processTime;
        /// <summary>
        /// 拉单
        /// </summary>
        public void Download()
        {
            #region 拉新的订单列表

            // The main storefront is pulled first, then TELDATIX, then the cancel scan. The cancel scan
            // only acts on orders that already have a generated ID, so orders saved in this same
            // run are covered too.
            var allNewOrderList = GetOrderList();

            // The count is of distinct order codes, because GetOrderList drops any code already
            // seen on an earlier page.
            Log("等待拉单数量:" + allNewOrderList.Count.ToString());

            for (int i = 0; i < allNewOrderList.Count; i++)
            {
                // SaveOrderDetail catches and logs its own exceptions, so one failing order does
                // not stop the loop over the remaining codes.
                SaveOrderDetail(allNewOrderList[i]);
            }

            #endregion
            Log("拉单完成");

            // Passing true sends the same undelivered-order list request to the TELDATIX instance
            // instead of the main one.
            var allNewOrderListbsx = GetOrderList(true);

            Log("BSX等待拉单数量:" + allNewOrderListbsx.Count.ToString());

            for (int i = 0; i < allNewOrderListbsx.Count; i++)
            {
                // Unlike the main loop, this variant also writes the SFROM tag that sendGood later
                // depends on to choose the API.
                SaveOrderDetailTELDATIX(allNewOrderListbsx[i]);
            }
            Log("BSX拉单完成");

            Log("开始扫描已经取消订单");
            // CanclOrders queries both storefronts itself, and its exceptions are not caught here.
            // A bad reply there ends Download, but only after both pulls have already been saved.
            CanclOrders();
            Log("结束扫描已经取消订单");
        }

        /// <summary>
        /// Does no work. The controller is created on first access through MyController.
        /// </summary>
        public OKBUYSOPOrder()
        {

        }

        /// <summary>
        /// Expects the generated local order ID, the same key that SFROM is saved under. sendGood
        /// maps it back to the marketplace order code.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("OKBUYSOP发货程序开始:" + OrderID);
            sendGood(OrderID);
            Log("OKBUYSOP发货程序结束:" + OrderID);
        }

        /// <summary>
        /// 取可以接收的订单
        /// </summary>
        /// <returns></returns>
        public List<string> GetOrderList( bool isbsx=false)
        {
            // Codes are collected in first-seen order, without repeats.
            List<string> neworderid = new List<string>();
            IDictionary<string, object> piclist = new Dictionary<string, object>();
            // Page 1 is requested here only to read PageCount. The loop below fetches page 1 again
            // along with every other page.
            piclist.Add("Page", 1);
            string path = "/supplier/api/undeliveredorder";
            string result = "";
            if (!isbsx)
                result = OKBUYSOPApi.Instance.postData(path,  piclist);
            else
                result = OKBUYSOPApi.InstanceTELDATIX.postData(path, piclist);


            // This parse is outside the try block, so a first reply that is not JSON throws to the
            // caller instead of yielding an empty list.
            JObject joresult = JObject.Parse(result);
            string stest = joresult.ToString();

            try
            {
                // Failure is detected by the text ErrorCode appearing anywhere in the reply, not
                // by a status field. An error reply returns an empty list.
                if (!stest.Contains("ErrorCode"))
                {

                    // Example: a PageCount of 3 makes the loop request Page 1, 2 and 3 in turn. A
                    // PageCount of 0 skips the loop, and nothing is returned.
                    int pagecount = int.Parse(Tools.Instance.Analysis(joresult["PageCount"].ToString()));

                    for (int i = 0; i < pagecount; i++)
                    {
                        piclist = new Dictionary<string, object>();
                        piclist.Add("Page", i+1);
                        if (!isbsx)
                            result = OKBUYSOPApi.Instance.postData(path, piclist);
                        else
                            result = OKBUYSOPApi.InstanceTELDATIX.postData(path, piclist);
                        joresult = JObject.Parse(result);
                        stest = joresult.ToString();

                        // A page without an OrderList stops the paging. Codes gathered from
                        // earlier pages are kept.
                        JArray jao = (JArray)joresult["OrderList"];
                        if (jao == null)
                        {
                            break;

                        }

                        for (int j = 0; j < jao.Count; j++)
                        {
                            string sid = Tools.Instance.Analysis(jao[j]["OrderCode"].ToString());
                            // Contains is a linear search. It guards against a code that was
                            // already collected from an earlier page.
                            if (!neworderid.Contains(sid))
                            {
                                neworderid.Add(sid);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // Any exception inside the try, such as a missing PageCount or a non-numeric value, is
            // swallowed, and the codes gathered so far are returned.
            return neworderid;
        }

        /// <summary>
        /// Fills the passed Order in place from the detail API. On success it sets the buyer,
        /// receiver, totals and item_list. On a refusal it sets only genOrderError and returns
        /// early. Callers test genOrderError and item_list to tell the outcomes apart. The reply
        /// may hold several entries, but only entries whose OrderCode equals deal_code are used.
        /// </summary>
        public void GetOrderDetail(ref Order order,bool isbsx=false)
        {
            string result = "";
            IDictionary<string, object> piclist = new Dictionary<string, object>();
            // deal_code must be set before the call, because it is both the request key and the
            // filter applied to the reply.
            piclist.Add("OrderCode", order.deal_code);
            string path = "/supplier/api/getOdrDetailInfo";
            if (!isbsx)
                result = OKBUYSOPApi.Instance.postData(path, piclist);
            else
                result = OKBUYSOPApi.InstanceTELDATIX.postData(path, piclist);
            // No ErrorCode check is made here. A reply without OrderList makes the parse below
            // throw.
            JObject joresult = JObject.Parse(result);
            string stest = joresult.ToString();

            // Throws if the reply has no OrderList. sendGood calls this outside its try block.
            JArray ja = JArray.Parse(joresult["OrderList"].ToString());
            // An empty list means the marketplace returned no such order. Both save paths then
            // mail the message as an error.
            if (ja.Count == 0)
            {
                order.genOrderError = "没有该订单的信息";
                return;
            }

            for (int i = 0; i < ja.Count; i++)
            {
                JObject jo = (JObject)ja[i];
                // Entries for other codes are ignored. If none match, the order ends with no error
                // and no items, and SaveOrderDetail logs that case as an API failure.
                if (Tools.Instance.Analysis(jo["OrderCode"].ToString()) == order.deal_code)
                {
                    // An IsPaid value of "0" stops the method before any field is filled, so an
                    // unpaid order is never saved.
                    if (Tools.Instance.Analysis(jo["IsPaid"].ToString()) == "0")
                    {
                        order.genOrderError = "该订单还没有支付";
                        return;
                    }
                    order.buyer_name = Tools.Instance.Analysis(jo["AddressName"].ToString());
                    string sph = Tools.Instance.Analysis(jo["PhoneNumber"].ToString());
                    // A phone value that already contains @ is used as the buyer ID as it is.
                    // Otherwise a fixed mail-style suffix is appended to make one.
                    if (sph.Contains("@"))
                    order.buyer_uin = sph;
                    else
                    order.buyer_uin = Tools.Instance.Analysis(jo["PhoneNumber"].ToString()) + "@shop.example";
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.create_time = Tools.Instance.Analysis(jo["OrderDate"].ToString());
                    order.pay_time = Tools.Instance.Analysis(jo["PayDT"].ToString());

                    // The cast gives null when InvoiceInfo is absent. A value that is present but
                    // is not an object would throw instead.
                    JObject joinvoice = (JObject)jo["InvoiceInfo"];
                    if (joinvoice!=null)
                    {                       
                        order.invo_title = Tools.Instance.Analysis(joinvoice["marks"].ToString());
                        // invoice_info is set only when marks is non-empty. sendGood reads it to
                        // choose InvoiceStatus 2 over 1.
                        if (!string.IsNullOrEmpty( order.invo_title))
                        {
                            order.invoice_info = "发票抬头:" + order.invo_title + " 明细";
                        }
                    }
                    else
                    {
                        order.invo_title = "";
                    }            
                    order.receive_mobile = Tools.Instance.Analysis(jo["PhoneNumber"].ToString().Trim());
                    order.receive_name = Tools.Instance.Analysis(jo["AddressName"].ToString().Trim());
                    order.receive_tel = "";
                    order.receive_postcode = Tools.Instance.Analysis(jo["ZipCode"].ToString().Trim());
                    var baseaddress = Tools.Instance.Analysis(jo["Address"].ToString().Trim());
                    order.receive_addr = baseaddress;
                    order.city = Tools.Instance.Analysis(jo["AddressCity"].ToString().Trim());
                    order.province = Tools.Instance.Analysis(jo["AddressProvince"].ToString().Trim());
                    order.district = Tools.Instance.Analysis(jo["AddressArea"].ToString().Trim());
                    if (order.district == null)
                        order.district = "";
                    order.freight = decimal.Zero;
                    // totalCash is TotalAmount minus AddPr, so 300 and 20 give 280. A non-numeric
                    // value in either field throws to the caller.
                    order.totalCash = decimal.Parse(Tools.Instance.Analysis(jo["TotalAmount"].ToString().Trim())) - decimal.Parse(Tools.Instance.Analysis(jo["AddPr"].ToString().Trim()));
                    JArray jt = (JArray)jo["Products"];
                    // Product lines are merged by SKU here before they become order items, so each
                    // SKU appears once in item_list.
                    List<tempitem> templist = new List<tempitem>();

                    for (int j=0;j<jt.Count;j++)
                    {
                        var skunid= "";
                        string productbarcode = "";
                        // A missing BarCode makes ToString throw on null. The catch then leaves
                        // both the SKU and the barcode empty, and all such lines merge under the
                        // empty key.
                        try
                        {
                             skunid = Tools.Instance.Analysis(jt[j]["BarCode"].ToString().Trim());
                             productbarcode = Tools.Instance.Analysis(jt[j]["BarCode"].ToString().Trim());
                        }
                        catch
                        {
                            skunid = "";
                        }

                        // Only 12-character barcodes are converted with ChangeBarcodeSkun. A
                        // barcode of any other length is used unchanged as the SKU, and the
                        // barcode field keeps the raw value either way.
                        if (skunid.Length == 12)
                        {
                            skunid = Tools.Instance.ChangeBarcodeSkun(skunid);
                        }
                        // Number and TruePrice are parsed outside the try, so a missing or
                        // non-numeric value throws out of GetOrderDetail.
                        int qty = int.Parse(Tools.Instance.Analysis(jt[j]["Number"].ToString().Trim()));
                        decimal price = decimal.Parse(Tools.Instance.Analysis(jt[j]["TruePrice"].ToString().Trim()));
                        bool isex = false;
                        for (int t = 0; t < templist.Count; t++)
                        {
                            // The first line with a given SKU keeps its barcode. Later lines with
                            // the same SKU only add their quantity and price.
                            if (templist[t].skun == skunid)
                            {
                                templist[t].qty += qty;
                                templist[t].total += price;
                                isex = true;
                                break;
                            }
                        }
                        if (!isex)
                        {
                            tempitem temp = new tempitem();
                            temp.skun = skunid;
                            temp.barcode = productbarcode;
                            temp.qty = qty;
                            temp.total = price;
                            templist.Add(temp);
                        }


                       
                       
                    }
                    // The unit price is the summed TruePrice divided by the summed Number. Two
                    // lines with TruePrice 100 and 80 and Number 1 each give qty 2 and price 90. A
                    // summed Number of 0 throws a divide-by-zero.
                    for (int j = 0; j < templist.Count; j++)
                    {
                        order.item_list.Add(new OrderItem(templist[j].skun, decimal.Zero, templist[j].total/templist[j].qty, templist[j].qty, templist[j].barcode, templist[j].barcode));
                    }
              
                }

            }
        }


        /// <summary>
        /// Per-SKU accumulator that GetOrderDetail uses only while merging product lines. total
        /// holds summed prices and qty holds summed counts.
        /// </summary>
        private class tempitem
        {
            public string skun = "";
            public string barcode = "";
            public decimal total = decimal.Zero;
            public int qty = 0;
        }

        /// <summary>
        /// 订单控制
        /// </summary>
        public OrderController MyController
        {
            get
            {
                // Created on first access and then reused for the life of this object. No locking
                // is done here.
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        /// <summary>
        /// 订单拉单
        /// </summary>
        public void SaveOrderDetail(string code)
        {
            // A fresh Order is made for each code. Only deal_code is set before GetOrderDetail
            // fills in the rest.
            Order order = new Order();
            order.deal_code = code;
            // Runs inside the try block, so an exception while fetching detail is logged here
            // and does not reach Download.
            try
            {
                GetOrderDetail(ref order);
                // There are three outcomes. An error message is mailed to the recipients from
                // GetEmailRole. No error with items leads to a save or a skip. No error with no
                // items is logged as an API failure.
                if (!string.IsNullOrEmpty(order.genOrderError))
                {
                    #region 出错发送邮件
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + OKBUYSOPSetting.UNION_MALL_ID + "拉单出错:" + order.genOrderError);
                    sb.AppendLine("</br>");
                    sb.AppendLine(OKBUYSOPSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                    sb.AppendLine("</br>");
                    sb.AppendLine("订单详细:" + order.Remark);
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "C"), OKBUYSOPSetting.UNION_MALL_ID + "拉单出错", sb.ToString());
                    #endregion
                }
                else if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // The lookup of a generated ID, keyed by mall ID and marketplace code, means
                    // an order seen again on a later run is not saved a second time.
                    var genedOrderId = OrderManager.Instance.GetGenedOrderID(OKBUYSOPSetting.UNION_MALL_ID, order.deal_code);
                    if (string.IsNullOrEmpty(genedOrderId))
                    {
                        genedOrderId = OrderManager.Instance.GenNewUnionMallOrderID();
                        Log(OKBUYSOPSetting.UNION_MALL_ID + "拉单开始:" + genedOrderId + ":" + order.deal_code);
                        MyController.SaveOrder(order, genedOrderId, OKBUYSOPSetting.UNION_MALL_ID);

                        // The CODPM property is written only for a non-zero CodPrice.
                        if (order.CodPrice != decimal.Zero)
                        {
                            OrderManager.Instance.SaveOrderPropertye(genedOrderId, "CODPM", order.CodPrice.ToString());
                        }

                        Log(OKBUYSOPSetting.UNION_MALL_ID + "拉单完成:" + genedOrderId + ":" + order.deal_code);
                    }
                    else
                    {
                        // Already-saved codes go into the shared static SucceedOrderList.
                        // SaveOrder also checks that list before saving returns.
                        OrderController.SucceedOrderList.Add(order.deal_code);
                    }
                }
                else
                {
                    // Reached when no error was set but no items were built, for example when no
                    // detail entry matched the code.
                    Log(OKBUYSOPSetting.UNION_MALL_ID + "调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the order stays unsaved. It is tried again on a
                // later run while it remains in the undelivered list.
                Log(ex.Message, "F");
            }

        }

        /// <summary>
        /// Same as SaveOrderDetail, but for the TELDATIX storefront. It also tags the order with SFROM
        /// so that shipping later goes to the TELDATIX API.
        /// </summary>
        public void SaveOrderDetailTELDATIX(string code)
        {
            // Same flow as SaveOrderDetail. Only the API instance, the mail wording and the SFROM
            // tag differ.
            Order order = new Order();
            order.deal_code = code;
            try
            {
                // Passing true sends the detail request to the TELDATIX instance.
                GetOrderDetail(ref order,true);
                if (!string.IsNullOrEmpty(order.genOrderError))
                {
                    #region 出错发送邮件
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + OKBUYSOPSetting.UNION_MALL_ID + "BSX拉单出错:" + order.genOrderError);
                    sb.AppendLine("</br>");
                    sb.AppendLine(OKBUYSOPSetting.UNION_MALL_ID + "BSX订单号:" + order.deal_code);
                    sb.AppendLine("</br>");
                    sb.AppendLine("订单详细:" + order.Remark);
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "C"), OKBUYSOPSetting.UNION_MALL_ID + "拉单出错", sb.ToString());
                    #endregion
                }
                else if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    var genedOrderId = OrderManager.Instance.GetGenedOrderID(OKBUYSOPSetting.UNION_MALL_ID, order.deal_code);
                    if (string.IsNullOrEmpty(genedOrderId))
                    {
                        genedOrderId = OrderManager.Instance.GenNewUnionMallOrderID();
                        Log(OKBUYSOPSetting.UNION_MALL_ID + "拉单开始:" + genedOrderId + ":" + order.deal_code);
                        MyController.SaveOrder(order, genedOrderId, OKBUYSOPSetting.UNION_MALL_ID);

                        if (order.CodPrice != decimal.Zero)
                        {
                            OrderManager.Instance.SaveOrderPropertye(genedOrderId, "CODPM", order.CodPrice.ToString());
                        }
                        // sendGood chooses the TELDATIX API only when SFROM is non-empty. Without this
                        // tag the shipment would be confirmed against the main storefront.
                        OrderManager.Instance.SaveOrderPropertye(genedOrderId, "SFROM", "OKBUYSOPBSX");

                        Log(OKBUYSOPSetting.UNION_MALL_ID + "拉单完成:" + genedOrderId + ":" + order.deal_code);
                    }
                    else
                    {
                        OrderController.SucceedOrderList.Add(order.deal_code);
                        // Orders that already exist are tagged again, so ones saved before tagging
                        // existed also ship through the TELDATIX API.
                        OrderManager.Instance.SaveOrderPropertye(genedOrderId, "SFROM", "OKBUYSOPBSX");

                    }
                }
                else
                {
                    Log(OKBUYSOPSetting.UNION_MALL_ID + "调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here, including any thrown by the SFROM write. The order
                // is attempted again on the next run.
                Log(ex.Message, "F");
            }

        }

        #region 发货用


        /// <summary>
        /// txnt is a generated local order ID. The method maps it to the marketplace code and reads
        /// the express number and carrier. It then fetches the order's detail again to rebuild the
        /// item quantities and posts the confirmation to the storefront chosen by SFROM. Only a
        /// missing carrier returns early; other failures throw to the caller.
        /// </summary>
        public void sendGood(string txnt)
        {

            string id = MyController.GetUnionMallOrderID(txnt);
            // Uses the field directly, because MyController on the line above has already created
            // it.
            string ExID = myController.GetExpressNo(txnt);
            string ExCode = "";
            try
            {
                // An exception here is taken to mean there is no carrier for this express number.
                // The method logs it and stops without calling the API.
                ExCode = myController.GetShipCodeVELRETRA(txnt,ExID);
            }
            catch
            {
                Log("没有快递公司信息", "F");
                return;
            }
            // Read with the local ID, which is the key SaveOrderDetailTELDATIX writes the tag
            // under.
            string sfrom = UMOrderBLL.Instance.GetOrderProperty(txnt, "SFROM");
            Order order = new Order();
            // deal_code must be the marketplace code, because GetOrderDetail both sends it and
            // matches it against the reply.
            order.deal_code = id;
            // An empty SFROM means the main storefront; any value selects TELDATIX. The same test picks
            // the API for the confirmation below.
            if(string.IsNullOrEmpty(sfrom))
            GetOrderDetail(ref order);
            else
            GetOrderDetail(ref order,true);

            IDictionary<string, object> piclist = new Dictionary<string, object>();
            piclist.Add("OrderCode", id);

            IDictionary<string, object> piclist2 = new Dictionary<string, object>();
            // The BarCode map goes from item code to count. Dictionary.Add throws if two items
            // share a code.
            for (int i = 0; i < order.item_list.Count; i++)
            {
                piclist2.Add(order.item_list[i].item_code, order.item_list[i].item_Count);
            }
            piclist.Add("BarCode", piclist2);
            piclist.Add("DeliveryCorpName", ExCode);
            piclist.Add("DeliverySheetCode", ExID);
            // The value is 2 when GetOrderDetail built invoice text from a non-empty marks value,
            // and 1 otherwise.
            piclist.Add("InvoiceStatus", string.IsNullOrEmpty(order.invoice_info)?1:2);

            string path = "/supplier/api/confirmdelivery";
            string result = "";
            if(string.IsNullOrEmpty(sfrom))
            result = OKBUYSOPApi.Instance.postData(path,  piclist);
            else
            result = OKBUYSOPApi.InstanceTELDATIX.postData(path, piclist);

            // Unlike the list calls, this reply has no ErrorCode check. A reply without Result
            // throws on the next line.
            JObject joresult = JObject.Parse(result);
            string stest = joresult.ToString();

            // Only the exact value 1, after trimming, counts as success. Any other reply is mailed
            // raw, with both IDs and the user and machine names, and logged with "R".
            if (joresult["Result"].ToString().Trim() == "1")
            {
                Log("标记发货成功");
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>OKBUYSOP 运行SendGood方法时出错:");
                sb.AppendLine("</br>");
                sb.AppendLine("出错信息:" + stest);
                sb.AppendLine("</br>");
                sb.AppendLine("详细参数: ");
                sb.AppendLine("</br>");
                sb.AppendLine("商城订单编号= " + id);
                sb.AppendLine("</br>");
                sb.AppendLine("其他参数: " + txnt);
                sb.AppendLine("</br>");
                sb.AppendLine("操作人:" + System.Environment.UserName);
                sb.AppendLine("</br>");
                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "C"), "OKBUYSOP 运行SendGood方法时出错", sb.ToString());
                Log(stest, "R");
            }


        }
        /// <summary>
        /// 已发货状态
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="addtime"></param>
        /// <returns></returns>
        public List<string> GetDoneOrderList(string stat="2",int addtime=-7,bool isbsx=false)
        {
            // Pages through orders in status stat created between addtime days ago and now. With
            // the defaults, that is status "2" over the last 7 days. It uses the same paging and
            // ErrorCode test as GetOrderList but has no try block, so parse or field errors throw
            // to the caller.
            List<string> neworderid = new List<string>();
            Dictionary<string, object> datelist = new Dictionary<string, object>();
            // Times are local and use 24-hour HH. A call at 10:00 with addtime -7 starts the
            // window seven days earlier at 10:00.
            datelist.Add("Start", DateTime.Now.AddDays(addtime).ToString("yyyy-MM-dd HH:mm:ss"));
            datelist.Add("End", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")); ;
            ArrayList al = new ArrayList();
            al.Add(stat);
            IDictionary<string, object> piclist = new Dictionary<string, object>();
            piclist.Add("OrderStatus", stat);
            piclist.Add("OrderDate", datelist);
            piclist.Add("Page",1);
            string path = "/supplier/api/getDiffCatsOdrLists";
            string result = "";
            if (!isbsx)
                result = OKBUYSOPApi.Instance.postData(path, piclist);
            else
                result = OKBUYSOPApi.InstanceTELDATIX.postData(path, piclist);
            JObject joresult = JObject.Parse(result);
            string stest = joresult.ToString();

            // An error reply returns an empty list, and the cancel scan then does nothing for that
            // storefront.
            if (!stest.Contains("ErrorCode"))
            {

                int pagecount = int.Parse(Tools.Instance.Analysis(joresult["PageCount"].ToString()));

                // Page 1 is fetched twice, as in GetOrderList.
                for (int i = 0; i < pagecount; i++)
                {
                    // Every page request repeats the status and reuses the same date dictionary,
                    // so all pages share one fixed window.
                    piclist = new Dictionary<string, object>();
                    piclist.Add("OrderStatus", stat);
                    piclist.Add("OrderDate", datelist);
                    piclist.Add("Page", i + 1);
                    if (!isbsx)
                        result = OKBUYSOPApi.Instance.postData(path, piclist);
                    else
                        result = OKBUYSOPApi.InstanceTELDATIX.postData(path, piclist);
                    joresult = JObject.Parse(result);
                    stest = joresult.ToString();

                    JArray jao = (JArray)joresult["OrderList"];
                    if (jao == null)
                    {
                        break;

                    }

                    for (int j = 0; j < jao.Count; j++)
                    {
                        string sid = Tools.Instance.Analysis(jao[j]["OrderCode"].ToString());
                        if (!neworderid.Contains(sid))
                        {
                            neworderid.Add(sid);
                        }
                    }
                }

            }
            return neworderid;
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        private void CanclOrders()
        {
            // The two storefronts' lists are concatenated without de-duplication, so a code
            // present in both lists is handled twice.
            List<string> neworderid = GetDoneOrderList("2",-7,false);
            neworderid.AddRange(GetDoneOrderList("2", -7, true));
            for (int i = 0; i < neworderid.Count; i++)
            {
                // Codes that were never pulled locally have no generated ID and are skipped.
                string id = OrderManager.Instance.GetGenedOrderID(OKBUYSOPSetting.UNION_MALL_ID, neworderid[i]);
                if (!string.IsNullOrEmpty(id))
                {
                    // OrderCancel runs on every scan for every listed order, before the CANCL
                    // check. Only the CANCL stamp and the mail are one-time.
                    string isstc = UMOrderBLL.Instance.OrderCancel(id);
                    string canl = UMOrderBLL.Instance.GetOrderProperty(id, "CANCL");
                    // CANCL records that the notice was handled. Once it is written, later scans
                    // within the 7-day window send no further mail for that order.
                    if (string.IsNullOrEmpty(canl))
                    {
                        OrderManager.Instance.SaveOrderPropertye(id, "CANCL", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        // Mail goes out only when OrderCancel returned Y. Its text asks the
                        // recipients to recall the shipment.
                        if (isstc == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>" + OKBUYSOPSetting.UNION_MALL_ID + "订单取消:" + id);
                            sb.AppendLine("</br>");
                            sb.AppendLine(OKBUYSOPSetting.UNION_MALL_ID + "订单号:" + neworderid[i]);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单已发货，请马上撤件");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "C"), OKBUYSOPSetting.UNION_MALL_ID + "订单取消", sb.ToString());
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 补充发货
        /// </summary>
        /// <param name="stat"></param>
        public void ReCompleted(string stat = "")
        {
            Log("扫描未发货订单开始");
            // These are the same undelivered lists the pull uses, so orders the marketplace still
            // shows as unshipped are confirmed again.
            List<string> neworderid = GetOrderList();
            neworderid.AddRange(GetOrderList(true));

            for (int i = 0; i < neworderid.Count; i++)
            {
                // Orders that have not been pulled yet have no generated ID and are skipped.
                string id = OrderManager.Instance.GetGenedOrderID(OKBUYSOPSetting.UNION_MALL_ID, neworderid[i]);

                if (!string.IsNullOrEmpty(id))
                {
                    OrderHeaderDataTable dt1 = OrderManager.Instance.GetDTOrderHeader(id);
                    if (dt1.Count > 0)
                    {
                        // Only headers with Status Y, compared without regard to case, are
                        // confirmed. Other statuses wait for a later scan.
                        if (dt1[0].Status.ToUpper() == "Y")
                        {
                            // Passes the generated ID, which is what sendGood expects. Exceptions
                            // from sendGood are not caught here, so one failing confirmation ends
                            // the scan.
                            Completed(id);
                            Log(id);
                        }
                    }                   
                }
            }
            Log("扫描未发货订单结束");
        }

        #region 退货单


        public void DownLoadReturnOrder()
        {
            // The import folder is read from the settings.
            var location = OKBUYSOPSetting.UNION_MALL_PATH;
            // Must be set before SaveOrder runs, because SaveOrder reports this value as the start
            // time.
            processTime = DateTime.Now;
            // At most one spreadsheet is read per call, because GetOrderListReturn stops after the
            // first file it processes.
            List<Order> neworderlist = GetOrderListReturn(location);
            Log("OKBUYSOP退货拉单开始:订单数量总计:" + (neworderlist != null ? neworderlist.Count.ToString() : "0"));
            if (neworderlist != null)
                SaveOrder(neworderlist);
        }

        /// <summary>
        /// Scans location for the first file not yet marked done and reads it into a DataSet. It
        /// builds orders from that data, then renames the file with the done prefix so later runs
        /// skip it.
        /// </summary>
        public List<Order> GetOrderListReturn(string location)
        {
            List<Order> orderlist = new List<Order>();
            string[] dir = Directory.GetFileSystemEntries(location);
            foreach (string file in dir)
            {
                // The done prefix on the file name is the only record of which files have been
                // imported.
                if (Path.GetFileName(file).StartsWith("(已完成)"))
                {
                    continue;
                }

                // The dot is searched for in the full path, not just the file name.
                int pos = file.IndexOf(".");
                if (pos > 0)
                {
                    string nowxls = file;

                    // Directories returned by GetFileSystemEntries fail File.Exists and are
                    // skipped.
                    if (File.Exists(nowxls))
                    {
                        string POid = "";
                        System.IO.FileInfo fi = new System.IO.FileInfo(file);
                        // The PO is the file name up to its first dot, so "R2301.xlsx" gives
                        // "R2301". It prefixes every deal code built from this file.
                        POid = fi.Name.Substring(0, fi.Name.IndexOf("."));
                        #region
                        Log("OKBUYSOP退货拉单读取表格开始:");
                        // ConvertDT returns null when filling a sheet fails. GenOrder then throws,
                        // the exception leaves this method, and the file keeps its name and is
                        // retried on the next run.
                        DataSet ds = ConvertDT(nowxls);//Excel转DataTable
                        Log("OKBUYSOP退货拉单读取表格结束:");
                        Log("OKBUYSOP退货读取订单列表开始:");
                        // orderlist is replaced rather than appended to. With the break below,
                        // only the first usable file contributes orders.
                        orderlist = GenOrder(ds, POid);
                        Log("OKBUYSOP退货读取订单列表结束:");
                        #endregion
                        #region 取消订单
                        bool iscanc = true;
                        #endregion
                        if (iscanc)
                        {
                            // The file is renamed only after GenOrder returns. The done prefix
                            // goes in front of the original name, in the same folder.
                            File.Move(file, (Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file)));
                            Log("OKBUYSOP退货拉单移动EXCEL完成");
                            break;
                        }

                    }

                }
            }
            Log("OKBUYSOP退货拉单返回订单组");
            return orderlist;
        }

        /// <summary>  
        /// excel中的数据转换为DataTable  
        /// </summary>  
        /// <param name="filePath">Excel路径</param>  
        /// <returns></returns>  
        DataSet ConvertDT(string filePath)
        {
            // Returns an empty DataSet when the file does not exist, null when a sheet fails to
            // load, and otherwise one DataTable per sheet in schema order.
            DataSet dt = new DataSet(); //constring是Excel的连接字符串  
            if (File.Exists(filePath))
            {
                // ACE OLE DB settings: HDR=Yes takes the first row as column names, which
                // GenOrder's lookups by column name rely on, and IMEX=1 reads mixed-type columns
                // as text.
                string constring = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1';";

                OleDbConnection conn = null;
                conn = new OleDbConnection(constring);
                // Opened outside the try, so a failure to open the file throws straight to the
                // caller.
                conn.Open();
                DataSet sheetsName = new DataSet();
                List<string> lT = new List<string>();

                DataTable schemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                foreach (DataRow dr in schemaTable.Rows)
                {
                    string s1 = dr["Table_Name"].ToString();
                    // Names that contain $ but do not end with it are skipped, leaving the names
                    // that end in $. dr[2] is the same TABLE_NAME column that is read by name.
                    if ((dr["Table_Name"].ToString().Contains('$')) && (!dr[2].ToString().EndsWith("$")))
                        continue;
                    string tablename = dr["Table_Name"].ToString();
                    lT.Add(tablename);
                }
                try
                {
                    //获取Excel的架构，循环SheetName  
                    for (int i = 0; i < lT.Count; i++)
                    {
                        // Add(string) creates an empty table named after the sheet. Index i
                        // matches lT[i] because tables are added in the same order.
                        sheetsName.Tables.Add(lT[i]);

                        string tablename = lT[i];

                        string strExcel = "select * from" + " [" + tablename + "]";
                        OleDbDataAdapter adapter = new OleDbDataAdapter(strExcel, conn);
                        DataTable ds = sheetsName.Tables[i];
                        adapter.Fill(ds);
                    }

                    dt = sheetsName;
                }
                catch (Exception)
                {
                    // Any fill error discards every sheet and returns null. The finally block
                    // still closes the connection.
                    return null;


                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }

            }
            return dt;
        }
        /// <summary>
        /// 取退货单列表
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private List<Order> GenOrder(DataSet ds,string po)
        {
            // Works in two passes. The first sums the rows of the first sheet per SKU. The second
            // splits the SKUs into orders of at most 200 items. Each spreadsheet row counts as one
            // returned unit, so all quantities are negative.
            List<Order> orderlist = new List<Order>();
            // Columns added by name default to string, so values are parsed back from text on each
            // update.
            DataTable sepdt = new DataTable();
            sepdt.Columns.Add("skun");
            sepdt.Columns.Add("total");
            sepdt.Columns.Add("qty");
            foreach (DataRow tdr in ds.Tables[0].Rows)
            {
                string orderbarcode = "";
                string skunid = "";
                
                decimal itemprice;
                itemprice = decimal.Zero;
                // Each row stands for one unit with quantity -1. No quantity column is read from
                // the sheet.
                int saleqty = -1;

                orderbarcode =tdr["订单号"].ToString().Trim();
                // The SKU is the 货号 value followed by the size code from ChangeSizeID, so a size
                // of M appends 02.
                skunid = tdr["货号"].ToString().Trim() + ChangeSizeID(tdr["标准尺码"].ToString().Trim());              
                // The price comes from the stored procedure unionmall_Getreturnprice, called with
                // the order number and the SKU, and single quotes are doubled inside both text
                // literals. A null or empty result makes the parse throw.
                itemprice =decimal.Parse( Tiger.Common.DBClient.GetScalar("unionmall_Getreturnprice '" + orderbarcode.Replace("'", "''") + "','" + skunid.Replace("'", "''") + "'", Tools.tiger13eshopconn).ToString());
                // Quotes are doubled here too, because Select parses the filter as an expression.
                var drow = sepdt.Select("skun='" + skunid.Replace("'", "''") + "'");
                if (drow.Length != 0)
                {
                    // Two rows for the same SKU priced 50 and 60 give a total of 110 and a qty of
                    // -2.
                    drow[0]["total"] = decimal.Parse(drow[0]["total"].ToString()) + itemprice; 
                    drow[0]["qty"] = Int32.Parse(drow[0]["qty"].ToString()) + saleqty;
                }
                else
                {
                    DataRow dr = sepdt.NewRow();
                    dr["skun"] = skunid;
                    dr["total"] = itemprice;
                    dr["qty"] = saleqty;
                    sepdt.Rows.Add(dr);

                }
            }


            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seqn = 0;
            DateTime nowdatetime =DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            for (int i = 0; i < sepdt.Rows.Count; i++)
            {
                // Checked before each add, so every order holds at most 200 items. For example,
                // 450 SKUs give orders numbered 1, 2 and 3 holding 200, 200 and 50 items.
                if (order.item_list.Count >= 200)
                {
                    seqn++;
                    // The three-argument overload fills the fixed header fields, sets deal_code to
                    // the PO, a space and seqn, and totals the items.
                    order = GetOrderDetail(order, seqn, po);
                    orderlist.Add(order);
                    order = new Order();
                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }

                DataRow tdr = sepdt.Rows[i];
                string skunid = tdr["skun"].ToString();
                decimal itemprice =decimal.Parse( tdr["total"].ToString());
                int saleqty = int.Parse(tdr["qty"].ToString());
                // Dividing by the absolute quantity gives a positive unit price, so 110 over -2
                // gives 55. The quantity is never zero, because every row subtracts 1.
                itemprice = itemprice / (decimal)Math.Abs(saleqty);
                #region 款号为空或者长度不正确
                // A missing SKU, or one whose length is not 15, sets an error on the whole current
                // batch, and SaveOrder then skips that batch. The item is still added, and the
                // error is cleared only when the next batch starts.
                if (string.IsNullOrEmpty(skunid) || skunid.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    #region 错误发送邮件 没有款号

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>OKBUYSOP退货 运行拉单时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错码:" + skunid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "C"), "OKBUYSOP退货 运行拉单时出错", sb.ToString());

                    #endregion
                }
                #endregion
                OrderItem item = GetOrderItem(skunid, saleqty, itemprice);
                order.item_list.Add(item);
            }
            // The last batch is finished even if the loop never ran. With no rows it has no items
            // and is dropped by the check below.
            seqn++;
            order = GetOrderDetail(order, seqn, po);
            if (order.item_list.Count > 0)
                orderlist.Add(order);
            
            return orderlist;

        }

        /// <summary>
        /// 取订单明细
        /// </summary>
        /// <param name="skun"></param>
        /// <param name="qty"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        private OrderItem GetOrderItem(string skun, int qty, decimal price)
        {
            // Only the code, count and price come from the arguments; the other fields are empty
            // or zero. The price is rounded to 4 places, so 100/3 becomes 33.3333.
            OrderItem item = new OrderItem();

            item.item_AdjustPrice = decimal.Zero;
            item.promotionID = string.Empty;
            item.item_code = skun;
            item.item_Count = qty;
            item.item_DetailLink = string.Empty;
            item.item_name = string.Empty;
            item.item_RetailPrice = decimal.Round( price,4);
            item.skun = item.item_code;
            return item;
        }
        /// <summary>
        /// 取尺寸ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string ChangeSizeID(string id)
        {
            // Maps a size label to the SKU suffix. S through XXL become 01 to 05 and F becomes 99.
            // The labels 1 to 5 are zero-padded, 24 to 40 and 99 pass through unchanged, and 100
            // to 170 keep their first two digits, so 120 gives 12.
            string newid = "";
            // Matching ignores case, but the default branch returns the input as given, not
            // upper-cased. An unlisted label that is not two characters long changes the SKU
            // length and trips the 15-character check in GenOrder.
            switch (id.ToUpper())
            {
                case "S":
                    newid = "01";
                    break;
                case "M":
                    newid = "02";
                    break;
                case "L":
                    newid = "03";
                    break;
                case "XL":
                    newid = "04";
                    break;
                case "XXL":
                    newid = "05";
                    break;
                case "F":
                    newid = "99";
                    break;
                case "1":
                    newid = "01";
                    break;
                case "2":
                    newid = "02";
                    break;
                case "3":
                    newid = "03";
                    break;
                case "4":
                    newid = "04";
                    break;
                case "5":
                    newid = "05";
                    break;
                case "24":
                    newid = "24";
                    break;
                case "25":
                    newid = "25";
                    break;
                case "26":
                    newid = "26";
                    break;
                case "27":
                    newid = "27";
                    break;
                case "28":
                    newid = "28";
                    break;
                case "29":
                    newid = "29";
                    break;
                case "30":
                    newid = "30";
                    break;
                case "31":
                    newid = "31";
                    break;
                case "32":
                    newid = "32";
                    break;
                case "33":
                    newid = "33";
                    break;
                case "34":
                    newid = "34";
                    break;
                case "35":
                    newid = "35";
                    break;
                case "36":
                    newid = "36";
                    break;
                case "37":
                    newid = "37";
                    break;
                case "38":
                    newid = "38";
                    break;
                case "39":
                    newid = "39";
                    break;
                case "40":
                    newid = "40";
                    break;
                case "99":
                    newid = "99";
                    break;
                case "100":
                    newid = "10";
                    break;
                case "110":
                    newid = "11";
                    break;
                case "120":
                    newid = "12";
                    break;
                case "130":
                    newid = "13";
                    break;
                case "140":
                    newid = "14";
                    break;
                case "150":
                    newid = "15";
                    break;
                case "160":
                    newid = "16";
                    break;
                case "170":
                    newid = "17";
                    break;
                default:
                    newid = id;
                    break;


            }
            return newid;
        }


        /// <summary>
        /// Fills a return order's header with fixed buyer, receiver, shop and payment values and
        /// the current time. Only deal_code and the total depend on the input, so the second batch
        /// of PO "R2301" gets the deal code "R2301 2".
        /// </summary>
        private Order GetOrderDetail(Order order, int seqn, string PO)
        {
            string id = string.Empty;
            id = PO + " " + seqn.ToString();

            order.deal_code = id;
            order.shop = "CID20";
            order.crid = "999";
            order.employee = "operator01";

            order.buyer_name = "OKBUYSOP@shop.example";
            order.buyer_uin = "OKBUYSOP@shop.example";
            order.buyerRemark = string.Empty;

            order.city ="广州";
            // create_time is the current time. SaveOrder later passes it to checkDate, and its
            // date part to GenCrctdr.
            order.create_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            order.cuponfee = decimal.Zero;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = decimal.Zero;
            order.pay_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "OKBUYSOP@shop.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "OKBUYSOP@shop.example";
            order.totalCash = decimal.Zero;
            // The total is the sum of price times count. Counts are negative, so a price of 55
            // with a count of -2 adds -110, and the total comes out negative.
            foreach (var myitem in order.item_list)
            {
                order.totalCash += myitem.item_RetailPrice * myitem.item_Count;
            }
            return order;
        }


        /// <summary>
        /// Saves each return order that has no error, has items and has a non-zero total, provided
        /// checkDate accepts its create_time and the order was not saved before. Each saved order
        /// also gets a sale transaction and a GenCrctdr call for its date, shop and register. The
        /// saved totals are summed for a closing mail.
        /// </summary>
        private void SaveOrder(List<Order> orders)
        {
            string strMessage = string.Empty;

            // Clears the order cache before any of the lookups below.
            OrderManager.Instance.RemoveAllOrderCache();
            decimal sumtotal;
            sumtotal = decimal.Zero;
            Log("OKBUYSOP退货拉单程序开始:");
            foreach (var order in orders)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    #region sales
                    // A zero total, such as when every item is priced 0, skips the order without
                    // any message.
                    if (order.totalCash != decimal.Zero)
                    {
                        if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                        {
                            // SucceedOrderList is static and shared with the marketplace pull, so
                            // a code already recorded in this process is skipped without a lookup.
                            if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                            {
                                string id = OrderManager.Instance.GetGenedOrderID(OKBUYSOPSetting.UNION_MALL_ID, order.deal_code);
                                // An existing generated ID means the batch was imported before.
                                // Its code is then added to SucceedOrderList instead of being
                                // saved again.
                                if (string.IsNullOrEmpty(id))
                                {

                                    id = OrderManager.Instance.GenNewUnionMallOrderID();
                                    Log("OKBUYSOP退货拉单开始:" + id + ":" + order.deal_code);
                                    MyController.SaveOrder(order, id, OKBUYSOPSetting.UNION_MALL_ID);
                                    Log("OKBUYSOP退货拉单完成:" + id + ":" + order.deal_code);

                                    Log("OKBUYSOP退货拉销售开始:" + id + ":" + order.deal_code);
                                    MyController.SaveSaleTransection(order, id);
                                    // GenCrctdr receives the date part of create_time along with
                                    // the order's shop and register values.
                                    SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Parse(order.create_time).Date, order.shop, order.crid);
                                    Log("OKBUYSOP退货拉销售完成:" + id + ":" + order.deal_code);
                                    // Return totals are negative, so sumtotal is normally below
                                    // zero. The closing mail is sent for any non-zero sum.
                                    sumtotal += order.totalCash;
                                }
                                else
                                {
                                    OrderController.SucceedOrderList.Add(order.deal_code);
                                }


                            }
                        }
                        else
                        {
                            Log("OKBUYSOP退货拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                            strMessage += string.Format("OKBUYSOP退货拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                        }
                    }

                    #endregion
                }

                else
                {

                    // An error set in GenOrder, such as a SKU of the wrong length, is reported
                    // here together with the batch's deal code.
                    if (!string.IsNullOrEmpty(order.genOrderError))
                    {
                        Log("OKBUYSOP退货拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        strMessage += string.Format("OKBUYSOP退货拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                    else if (order.item_list.Count == 0)
                    {
                        // Reached for an order that has no error and no items.
                        Log("OKBUYSOP退货拉单信息：对比后没有销售记录 " + order.deal_code + ":" + order.genOrderError, "F");
                        strMessage += string.Format("OKBUYSOP退货拉单信息：对比后没有销售记录：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                }


                if (!string.IsNullOrEmpty(strMessage))
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "C"), "OKBUYSOP退货拉单错误信息", strMessage);
                }


            }

            // orders[0] is safe here, because a non-zero sum requires at least one saved order.
            // The elapsed time is measured from processTime.
            if (sumtotal != decimal.Zero)
            {
                TimeSpan sp = DateTime.Now - processTime;

                #region 邮件部分


                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>OKBUYSOP退货拉单完成:");
                sb.AppendLine("</br>");
                sb.AppendLine("日期:" + orders[0].create_time);
                sb.AppendLine("</br>");
                sb.AppendLine("总销售数：" + sumtotal.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine("拉单总数：" + orders.Count.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine(" 耗时:" + sp.Minutes.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine(" 开始时间：" + processTime.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine(" 结束时间：" + DateTime.Now.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine("操作人:" + System.Environment.UserName);
                sb.AppendLine("</br>");
                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(OKBUYSOPSetting.UNION_MALL_ID, "C"), "OKBUYSOP退货拉单完成", sb.ToString());
                #endregion
            }
            Log("OKBUYSOP退货拉单程序结束:");
        }

        #endregion

    }
}
