/*
 * Pulls orders from a mall's merchant API, saves new ones through OrderController, and pushes
 * shipping, cancellation and status checks back to the mall. API calls go through
 * YouLeAPI.ConvertEncryptUrl with a Hashtable of parameters, and the reply is JSON whose
 * "returnCode" must be "0000" to count as success. Download drives GetUleOrder and then
 * importOrder, which skips deal codes already in the shared OrderController.SucceedOrderList.
 * VerifyOrder works differently: it logs into the seller web pages through a SimpleProxy session
 * held in _px and scrapes status from the order detail HTML. Login must succeed before
 * GetOrderDetail is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnionMallBll;
using Tiger.Web;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using System.Collections;
namespace UnionMallSync.YouLe
{
    /// <summary>
    /// Implements ISyncOrder for one mall. Several interface members have empty bodies, so calling
    /// them has no effect.
    /// </summary>
    public class YouLeOrder : Handler,ISyncOrder
    {



        /// <summary>
        /// Created lazily by MyController and reused for every later call on this instance.
        /// </summary>
        private OrderController myController;
        public void SaveOrder()
        {
        }
        public void Download()
        {
            // Fetches orders and saves the ones not yet imported; see importOrder.
            this.importOrder();
        }

        public void Completed(string OrderID)
        {
            // Reports shipment of the given local order to the mall through the controller.
            this.SendGoods(OrderID);
        }

        public void Cancel()
        {
            
        }

        public void Cancel(string OrderID)
        {
            // Maps the local order ID to the mall order number before sending the cancel request.
            CancelOrder(OrderID);
        }

        public void Refund()
        {
            // Reads the mall's refund list through GetReturnOrder.
            returnOrder();
        }

        public void ClearSendGood()
        {
        }

        public void GotAPayment(string OrderID)
        {
        }

        public void VerifyOrder(string OrderID)
        {
            // Expects the "vendorcode_mallID" form that GetOrderStat splits apart.
            GetOrderStat(OrderID);
        }

        public OrderController MyController
        {
            get 
            {
                // Lazy creation keeps a single controller per YouLeOrder instance, so all calls
                // share it.
                if (this.myController == null)
                    this.myController = new OrderController();

                return this.myController;
            }
        }
        //获取购物下单
        private List<Order> GetUleOrder(string orderStatus)
        {
            // Queries the trades API for one order status and maps each trade to an Order with
            // OrderItems. An empty startTime and endTime are sent with every request. The method
            // returns null only when the first request fails, and importOrder turns that null into
            // an empty list. Parse errors in amounts or quantities throw out of this method.
            Hashtable ht = new Hashtable();
            List<Order> orderList = new List<Order>();
            ht.Add("startTime", "");
            ht.Add("endTime", "");
            ht.Add("orderStatus", orderStatus);
            // This first request only reads tradeTotal to size the paging loop. Page 1 is fetched
            // again inside the loop.
            ht.Add("pageNo", "1");
            ht.Add("pageSize", "200");
            ht.Add("format", "2");
            string methodPath = "merchant/orderTradesGet.do?";
            string str_data = YouLeAPI.ConvertEncryptUrl(methodPath, ht);

            JObject o = JObject.Parse(str_data);
            if (Tools.Instance.Analysis(o["returnCode"].ToString()) == "0000")
            {
                JObject o1 = (JObject)o["getTradeOrders"];
                int total = int.Parse(Tools.Instance.Analysis(o1["tradeTotal"].ToString()));
                // The page size is 200. For example, tradeTotal 450 gives 450/200 = 2, plus 1 = 3
                // pages (1, 2, 3). Integer division rounds down, so the +1 covers the remainder.
                int pageCount = total / 200 + 1;
                for (int i = 1; i <= pageCount; i++)
                {
                    // The Hashtable is rebuilt rather than updated because Add throws on a key
                    // that already exists. pageNo is added as an int here but as a string in the
                    // first request.
                    ht.Clear();
                    ht.Add("startTime", "");
                    ht.Add("endTime", "");
                    ht.Add("orderStatus", orderStatus);
                    ht.Add("pageNo", i);
                    ht.Add("pageSize", "200");
                    ht.Add("format", "2");
                    str_data = YouLeAPI.ConvertEncryptUrl(methodPath, ht);
                    JObject o2 = JObject.Parse(str_data);
                    // A page whose returnCode is not "0000" is skipped without logging, and its
                    // orders are simply missing from the result.
                    if (Tools.Instance.Analysis(o2["returnCode"].ToString()) == "0000")
                    {

                        JObject joChild = (JObject)o2["getTradeOrders"];
                        JArray jarray_trade = (JArray)joChild["trade"];

                        for (int j = 0; j < jarray_trade.Count; j++)
                        {
                            Order od = new Order();
                            od.deal_code = Tools.Instance.Analysis(jarray_trade[j]["orderNumber"].ToString());
                            od.create_time = Tools.Instance.Analysis(jarray_trade[j]["orderCreateTime"].ToString());
                            od.pay_time = Tools.Instance.Analysis(jarray_trade[j]["orderPayTime"].ToString());
                            string saleType = Tools.Instance.Analysis(jarray_trade[j]["saleType"].ToString());
                            // saleType "1" marks a return or exchange trade. It gets a different
                            // fixed shipping notice in buyerRemark and ReturnOrder = true, which
                            // keeps it out of the returned list at the end of the loop.
                            if (saleType.Trim() == "1")
                            {
                                od.ReturnOrder = true;
                                od.buyerRemark = "邮乐中国退换货订单，只准用EMS发货,出货时需要贴邮乐的贴纸 及 不能放示例品牌的送货单  ----" + Tools.Instance.Analysis(jarray_trade[j]["orderRemark"].ToString());
                            }
                            else
                            {
                                od.buyerRemark = "邮乐中国订单，只准用EMS发货,出货时需要贴邮乐的贴纸 及 不能放示例品牌的送货单  ----" + Tools.Instance.Analysis(jarray_trade[j]["orderRemark"].ToString());
                            }
                            od.receive_name = Tools.Instance.Analysis(jarray_trade[j]["receiverName"].ToString());
                            if (jarray_trade[j]["receiverPhone"] != null)
                            {
                                // A receiverPhone equal to the placeholder text is cleared, so
                                // only real numbers reach receive_tel. A missing key also yields
                                // an empty string.
                                if (Tools.Instance.Analysis(jarray_trade[j]["receiverPhone"].ToString()) != "电话号码")
                                {
                                    od.receive_tel = Tools.Instance.Analysis(jarray_trade[j]["receiverPhone"].ToString());
                                }
                                else
                                {
                                    od.receive_tel =string.Empty ;
                                }
                            }
                            else
                            {
                                od.receive_tel = string.Empty ;
                            }
                            if (jarray_trade[j]["receiverMobile"] != null)
                            {
                                od.receive_mobile = Tools.Instance.Analysis(jarray_trade[j]["receiverMobile"].ToString());
                            }
                            else
                            {
                                od.receive_mobile = string.Empty;
                            }
                            od.province = Tools.Instance.Analysis(jarray_trade[j]["receiverProvince"].ToString());
                            od.city = Tools.Instance.Analysis(jarray_trade[j]["receiverCity"].ToString());
                            string area = Tools.Instance.Analysis(jarray_trade[j]["area"].ToString()); //区
                            // The district is prepended to the street address because Order has no
                            // separate district field. The city and province fields are filled
                            // separately.
                            od.receive_addr = area + Tools.Instance.Analysis(jarray_trade[j]["receiverAddress"].ToString());
                            od.receive_postcode = Tools.Instance.Analysis(jarray_trade[j]["receiverPostcode"].ToString());
                            // An empty deliveryFee becomes 0. Any other non-numeric value makes
                            // decimal.Parse throw.
                            od.freight = decimal.Parse(Tools.Instance.Analysis(jarray_trade[j]["deliveryFee"].ToString()) == string.Empty ? "0" : Tools.Instance.Analysis(jarray_trade[j]["deliveryFee"].ToString()));                          
                            od.totalCash = decimal.Parse(Tools.Instance.Analysis(jarray_trade[j]["orderAmount"].ToString()));
                            od.uid = Tools.Instance.Analysis(jarray_trade[j]["buyerOnlyid"].ToString());
                            // buyer_uin is built from the buyer's uid with a fixed mail-domain
                            // suffix.
                            od.buyer_uin = od.uid + "@ule.com";
                            // Every imported order gets the same payment description, whatever the
                            // trade says.
                            od.dealPayTypeDesc = "工商银行银行转账";

                            JArray jarray_item = (JArray)jarray_trade[j]["itemInfo"];
                            List<OrderItem> subordersItemLists = new List<OrderItem>();

                            for (int k = 0; k < jarray_item.Count; k++)
                            {
                                OrderItem item = new OrderItem();
                                item.skun = Tools.Instance.Analysis(jarray_item[k]["itemSKU"].ToString());
                                item.item_RetailPrice = decimal.Parse(Tools.Instance.Analysis(jarray_item[k]["itemPrice"].ToString()));
                                item.item_Count = int.Parse(Tools.Instance.Analysis(jarray_item[k]["itemQty"].ToString()));
                                item.item_name = Tools.Instance.Analysis(jarray_item[k]["itemName"].ToString());
                                subordersItemLists.Add(item);
                            }
                            od.item_list = subordersItemLists;
                            // Return trades are built in full but dropped here, so importOrder
                            // only sees normal sales.
                            if (!od.ReturnOrder)
                                orderList.Add(od);
                        }
                    }
                }
            }
            else
            {
                orderList = null;
            }
            return orderList;

        }



        private void importOrder()
        {
            string ErrMesssage = string.Empty;
            // Clears the order cache before pulling, so the ID lookups below go to OrderManager
            // fresh.
            OrderManager.Instance.RemoveAllOrderCache();
            this.Log("YOULE拉单程序开始:");
            // Status "4" selects orders waiting for the seller to ship.
            List<Order> lstOrders = GetUleOrder("4"); //4 等待卖家发货
            if (lstOrders == null)
                lstOrders = new List<Order>();
            Log("YOULE订单（等待卖家发货）数量:" + lstOrders.Count);
            foreach (Order trade in lstOrders)
            {
                // SucceedOrderList is static on OrderController, so deal codes recorded here also
                // hold for other instances and later runs in the same process.
                if (!OrderController.SucceedOrderList.Contains(trade.deal_code))
                {
                    // Orders with no items, or with genOrderError set, go to the error branch
                    // instead of being saved.
                    if (string.IsNullOrEmpty(trade.genOrderError) && trade.item_list.Count > 0)
                    {
                        // Looks up an existing local ID under the "ULECHINA" key. If one exists,
                        // the order was saved before, and the deal code is only marked as done.
                        string ID = OrderManager.Instance.GetGenedOrderID("ULECHINA", trade.deal_code);
                        if (string.IsNullOrEmpty(ID))
                        {
                            ID = OrderManager.Instance.GenNewUnionMallOrderID();
                            Log("YOULE拉单开始:" + ID + ":" + trade.deal_code);
                            // Saves under a freshly generated union-mall ID with the source tag
                            // "YOULE". A repeat pull then finds this ID through GetGenedOrderID
                            // and does not save a duplicate.
                            this.MyController.SaveOrder(trade, ID, "YOULE");
                            Log("YOULE拉单完成:" + ID + ":" + trade.deal_code);
                        }
                        else
                        {
                            OrderController.SucceedOrderList.Add(trade.deal_code);
                        }
                    }
                    else
                    {
                        Log("YOULE调用API失败错误信息：" + trade.deal_code + ":" + trade.genOrderError, "F");
                        // ErrMesssage accumulates across the loop, so each alert mail in one run
                        // also repeats the errors of earlier trades.
                        ErrMesssage += string.Format("YOULE调用API失败错误信息：{0}:{1}<br>", trade.deal_code, trade.genOrderError);
                        // Alert mail is sent only when the SendEmailStat app setting is exactly
                        // "Y". The sender, recipient and CC addresses come from the role settings
                        // F, T and C for this mall ID.
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>邮乐 运行importOrder方法拉单时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + ErrMesssage);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("交易订单号: " + trade.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("eshopOrderID= " + trade.eshopOrderID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单（等待卖家发货）数量： " + trade.item_list.Count);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单总价： " + trade.totalCash);
                            sb.AppendLine("</br>");
                            sb.AppendLine("UID= " + trade.uid);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人:" + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "C"), "邮乐 运行importOrder方法拉单时出错", sb.ToString());
                        }
                    }
                }
            }
            this.Log("YOULE拉单程序结束:");
        }

        private void SendGoods(string OrderID)
        {

            this.Log("YOULE发货程序开始:" + OrderID);
            bool Result = false;
            string ErrMesssage = string.Empty;
            // SendGood fills ErrMesssage through the ref parameter when it returns false.
            Result = this.MyController.SendGood(OrderID, ref ErrMesssage);
            if (Result)
            {
                Log("YouLeOrder Completed(" + OrderID + ")执行成功!");
            }
            else
            {
                // A message saying the order was already shipped or shipped twice is logged with
                // level "F" and sends no mail. Every other failure is logged with "R" and can
                // trigger an alert mail.
                if (ErrMesssage.Contains("重复发货") || ErrMesssage.Contains("已经发货"))
                {
                    Log("YouLe发货出错(" + OrderID + ") 错误信息：" + ErrMesssage, "F");
                }
                else
                {
                    Log("YouLe发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + ErrMesssage, "R");

                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>邮乐 运行SendGoods方法进行发货时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("YouLe发货出错并尝试重新发货   出错信息:" + ErrMesssage);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("交易订单号: " + OrderID);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "C"), "邮乐 运行SendGoods方法进行发货时出错", sb.ToString());
                    }
                }
            }
            this.Log("YouLe发货程序结束:" + OrderID);
        }

        private void returnOrder()
        {
            // The returned list stays in a local and is not passed on from this method.
            List<UleOrder> lstOrders = GetReturnOrder();
        }

        private List<UleOrder> GetReturnOrder()
        {
            // Same paging scheme as GetUleOrder, but against the refunds API. The total comes from
            // "total_results", and the records are under "returnOrder". The method returns null
            // when the first request fails.
            Hashtable ht = new Hashtable();
            List<UleOrder> orderList = new List<UleOrder>();
            ht.Add("startTime", "");
            ht.Add("endTime", "");
            ht.Add("pageNo", "1");
            ht.Add("pageSize", "200");
            ht.Add("format", "2");
            string methodPath = "merchant/orderRefundsGet.do?";
            string str_data = YouLeAPI.ConvertEncryptUrl(methodPath, ht);
            JObject o = JObject.Parse(str_data);
            if (Tools.Instance.Analysis(o["returnCode"].ToString()) == "0000")
            {
                JObject o1 = (JObject)o["getReturnOrders"];
                int total = int.Parse(Tools.Instance.Analysis(o1["total_results"].ToString()));
                // For example, total 0 gives 0/200 + 1 = 1, so page 1 is still requested once.
                int pageCount = total / 200 + 1;
                for (int i = 1; i <= pageCount; i++)
                {
                    ht.Clear();
                    ht.Add("startTime", "");
                    ht.Add("endTime", "");
                    ht.Add("pageNo", i);
                    ht.Add("pageSize", "200");
                    ht.Add("format", "2");
                    str_data = YouLeAPI.ConvertEncryptUrl(methodPath, ht);
                    JObject o2 = JObject.Parse(str_data);
                    if (Tools.Instance.Analysis(o2["returnCode"].ToString()) == "0000")
                    {

                        JObject joChild = (JObject)o2["getReturnOrders"];
                        JArray jarray_trade = (JArray)joChild["returnOrder"];

                        for (int j = 0; j < jarray_trade.Count; j++)
                        {
                            // Only the six refund fields below are filled. The rest of UleOrder
                            // keeps its default values.
                            UleOrder od = new UleOrder();
                            od.orderNumber = Tools.Instance.Analysis(jarray_trade[j]["orderNumber"].ToString());
                            od.approvedDate = Tools.Instance.Analysis(jarray_trade[j]["approvedDate"].ToString());
                            od.approvedCode = Tools.Instance.Analysis(jarray_trade[j]["approvedCode"].ToString());
                            od.reasonCode = Tools.Instance.Analysis(jarray_trade[j]["reasonCode"].ToString());
                            od.requestCode = Tools.Instance.Analysis(jarray_trade[j]["requestCode"].ToString());
                            od.returnremark = Tools.Instance.Analysis(jarray_trade[j]["remark"].ToString());
                            orderList.Add(od);
                        }
                    }
                }
            }
            else
            {
                orderList = null;
            }
            return orderList;

        }

        #region 抓取订单信息
        /// <summary>
        /// Shared session for the scraping methods. Login sets it, and GetOrderStat resets it to
        /// null after a failed login so the next call tries again.
        /// </summary>
        private SimpleProxy _px;
        #region 登录
        public bool Login()
        {
            // Each call starts a new proxy session, which replaces any earlier one.
            _px = new SimpleProxy();
            string url = "http://merchant2.ule.tom.com//seller/validateLogin.do";
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("userEmail", System.Configuration.ConfigurationManager.AppSettings["YouLeOrderUser"]);
            param.Add("passwd", System.Configuration.ConfigurationManager.AppSettings["YouLeOrderPassword"]);
            try
            {
                HttpWebResponse response = _px.Init(url, param, Encoding.UTF8);
                if (response == null)
                {
                    return false;
                }
                string TT = response.ResponseUri.ToString();
                // Success is judged only by a session id in the final response URI after the login
                // post. The body is not checked.
                if (TT.Contains("jsessionid"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions during login are logged with level "F" and reported as false instead
                // of being thrown.
                Log(e.Message, "F");
                return false;
            }
        }
        #endregion

        #region 查询未抓到得状态订单
        /// <summary>
        /// Expects the HTML with line breaks removed. Groups 1 and 2 are the two status spans,
        /// which GetOrderStat joins into one status. Group 3 is the text after the sign-time label.
        /// </summary>
        private Regex detailPattern = new Regex("<span class=\"cdr\">(.*?)</span ><span.*?>(.*?)</span>.*?<td.*?>签收时间：</td><td.*?>(.*?)</td>");
        private string orderInf = "http://merchant2.ule.tom.com/checkout/checkout/sellerOrderInfo.do?orderid={0}";
        private void GetOrderStat(string orderstring)
        {
            // Logs in only when no session is held. An existing _px is assumed to still be valid
            // and is not checked again.
            bool flag = false;
            if (_px == null)
            {
                flag = Login();
                if (!flag)
                    _px = null;
            }
            else
                flag = true;
            // orderstring must be at least 16 characters, or Substring throws. For example,
            // "ABCDEFGHIJKLMNOP_123" gives vendorcode "ABCDEFGHIJKLMNOP" and mallID "123".
            string vendorcode = orderstring.Substring(0, 16);
            string mallID = orderstring.Replace(vendorcode + "_", "");
            if (flag)
            {
                string orderDetail = GetOrderDetail(mallID, orderInf);
                Match m = detailPattern.Match(orderDetail);
                // When the page does not match the pattern, nothing is saved and the stored status
                // stays as it was.
                if (m.Success)
                {
                    string Status = m.Groups[1].Value + m.Groups[2].Value;
                    string SignTime = m.Groups[3].Value;
                    // Stores the joined status and sign time against vendor code, mall ID and mall
                    // order number, with an empty final argument.
                    UMOrderBLL.Instance.SaveMallOrderStatus(vendorcode, YouLeSetting.UNION_MALL_ID, mallID, Status, SignTime, "");
                }
            }
        }
        private string GetOrderDetail(string mallID, string url)
        {
            // Places mallID into the {0} slot of the orderInf template.
            url = string.Format(url, mallID);
            // Needs a logged-in _px. GetOrderStat only calls this after a successful Login or
            // while a session is held.
            HttpWebResponse response = _px.GetResource(url);
            Stream stream = response.GetResponseStream();
            TextReader reader = new StreamReader(stream);
            StringBuilder sb = new StringBuilder();
            string line = null;
            do
            {
                line = reader.ReadLine();
                // Lines are trimmed and joined with no separator, so detailPattern can match tags
                // that were on separate lines. Spaces at the line joins are lost.
                if (line != null)
                    sb.Append(line.Trim());
            } while (line != null);
            stream.Close();
            return sb.ToString();
        }
        #endregion
        #endregion
        private void CancelOrder(string OrderID)
        {
            // An empty or null mapping means there is no mall order number, and no request is
            // sent.
            string CancelOrder = MyController.GetUnionMallOrderID(OrderID);
            if (!string.IsNullOrEmpty(CancelOrder))
            {
                Hashtable ht = new Hashtable();
                ht.Add("orderNumber", CancelOrder);
                // The cancel reason is sent as a single space rather than empty.
                ht.Add("cancelReason", " ");
                string methodPath = "merchant/orderTradeCancel.do?";
                string str_data = YouLeAPI.ConvertEncryptUrl(methodPath, ht);
                JObject o = JObject.Parse(str_data);
                if (Tools.Instance.Analysis(o["returnCode"].ToString()) != "0000")
                {
                    // On failure, the raw API response is logged with level "F" and nothing is
                    // thrown.
                    Log(str_data, "F");
                }
            }
        }
    }


    /// <summary>
    /// Field set matching the mall's order JSON. In this file, only GetReturnOrder fills it, and
    /// only its refund fields.
    /// </summary>
    public class UleOrder
    {
        public string orderNumber;
        public string orderCreateTime;
        public string orderPayTime;
        public string orderRemark;
        public string orderStatus;
        public decimal orderAmount;
        public string buyerOnlyid;
        public string receiverName;
        public string receiverPhone;
        public string receiverMobile;
        public string receiverProvince;
        public string receiverCity;
        public string receiverAddress;
        public string receiverPostcode;
        public string receiverRemark;
        public string merchantAddress;
        public string deliveryTime;
        public string deliveryFee;
        public string packageCode;
        public string approvedDate;
        public string approvedCode;
        public string reasonCode;
        public string requestCode;
        public string returnremark;
        public List<UleOrderItem> itemSKUList;
    }

    /// <summary>
    /// Item record for UleOrder.itemSKUList. Price, quantity and weight are kept as strings here,
    /// unlike OrderItem.
    /// </summary>
    public class UleOrderItem
    {
        public string itemSKU;
        public string itemName;
        public string itemPrice;
        public string itemQty;
        public string itemWeight;
        public string itemAttributes;
    }


}
