/*
 * Fetches mall orders from the StoreDelivery, ThirdPartyDelivery and HomeDelivery endpoints of
 * YahooMallAPI, turns each JSON order into an Order with OrderItem lines, and saves them through
 * DownLoadTradeDetailNew; it also confirms shipment of stored orders back to the API. Each fetch
 * sends a TransferDate window and skips codes that CheckOrderSubCodeDownload rejects. It merges
 * orders that share receiver mobile and name (and, in the store and third-party fetches, address)
 * into one Order whose item list and totalCash grow, while each item keeps its own order code.
 * downloadorder runs YahooDeleteMissOrder first, then fetches and saves store-pickup orders before
 * third-party ones. A parse exception sends a mail and keeps the orders gathered so far.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;
using UnionMallBll;
using Newtonsoft.Json.Linq;
using System.Net;
using Tiger.EShop.BusinessLogic;

namespace UnionMallSync.YahooMall
{
    public partial class YahooMallOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Progress text that DownLoadTradeDetailNew sets just before each Log call; as an instance
        /// field it holds the message for the last order started or finished on this object.
        /// </summary>
        string processMsg = "";
        #region ISyncOrder 成员

        public void Cancel()
        {
            throw new NotImplementedException();
        }

        public void Cancel(string orderid)
        {
            throw new NotImplementedException();
        }

        public void ClearSendGood()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delegates to SendGoods; its boolean result and the text it writes into errMsg are not
        /// read here, so a failure shows up only in SendGoods' own log entries and, when the
        /// confirmation call fails, its mail.
        /// </summary>
        public void Completed(string OrderID)
        {
            string errMsg = string.Empty;//错误信息
            SendGoods(OrderID, ref errMsg);
        }

        /// <summary>
        /// Entry point for ISyncOrder downloads; downloadorder sets the order of the steps.
        /// </summary>
        public void Download()
        {
            downloadorder();
        }

        public void GotAPayment(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void Refund()
        {
            throw new NotImplementedException();
        }

        public void SaveOrder()
        {
            throw new NotImplementedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region 获取信息

        OrderController myController;
        /// <summary>
        /// Creates the OrderController on first access and reuses it for every later
        /// DownLoadTradeDetailNew save on this instance.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }
        #endregion
        /// <summary>
        /// 事业状态为完成的订单，非取消订单
        /// </summary>
        public void  downloadCompleteOrder()
        {
            // Orders are collected in this local list and saved only after the whole response has
            // been parsed, whereas the Get...Orders methods return their list to a caller that
            // saves it.
            List<Order> orderlist = new List<Order>();
            // Every local IP address is appended with a '|' separator so that the host check below
            // can search a single string.
            System.Net.IPHostEntry addr = Dns.GetHostEntry(Dns.GetHostName());
            string iptemp = "";
            for (int i = 0; i < addr.AddressList.Count(); i++)
            {
                iptemp += addr.AddressList[i] + "|";
            }
            bool isTest = false;
            // isTest is true only when the text is found at an index above 0 in the joined string;
            // in that case every date in the request is moved eight hours later with AddHours(8).
            if (iptemp.IndexOf("10.13.0.8") > 0)
                isTest = true;
            string url = "StoreDelivery/GetShippingOrders";
            // The window starts at now minus 55 days and ends at now minus 50 days and 5 minutes,
            // in local time, formatted as yyyy-MM-ddTHH:mm:ss with a literal T; for example, a run
            // at 12:00 ends the window at 11:55, fifty days earlier.
            string json = "{\"TransferDateStart\":\"" + (isTest ? DateTime.Now.AddDays(-55).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddDays(-55).ToString("yyyy-MM-ddTHH:mm:ss")) + "\",\"TransferDateEnd\":\"" + (isTest ? DateTime.Now.AddDays(-50).AddMinutes(-5).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddDays(-50).AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ss")) + "\"}";
            // The reply is parsed without an emptiness check. An empty or malformed reply makes
            // JObject.Parse throw inside the try, which sends the error mail and leaves orderlist
            // empty.
            string jsondata = YahooMallAPI.Instance.API(url, json);
            try
            {
                JObject jo = JObject.Parse(jsondata);
                // Without an Orders key nothing is parsed, and the save loop below has nothing to
                // do.
                if (jo["Orders"] != null)
                {
                    // An Orders value that is not an array makes this cast throw, and control goes
                    // to the catch.
                    JArray jarr = (JArray)jo["Orders"];
                    foreach (var item in jarr)
                    {
                        string deal_code = item["OrderInfo"]["OrderCode"].ToString();
                        string dealCodetemp = deal_code;
                        // A false result means the code is not to be downloaded, so the order is
                        // skipped before any other field is read.
                        bool bl = UMOrderBLL.Instance.CheckOrderSubCodeDownload(YahooMallSetting.Order_MALL_ID, dealCodetemp);
                        if (!bl) //检查是否下载过了
                            continue;
                        // Phone, Name and storeAddress form the merge key. A missing Mobile gives
                        // an empty Phone, and because the loop below requires a non-empty stored
                        // receive_mobile, orders without a mobile are never merged.
                        string Phone = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString();
                        string Name = item["ReceiverInfo"]["Name"].ToString();
                        // Store Id and Name are joined without a separator, so Id 123 and Name ABC
                        // give 123ABC; the same string later becomes receive_addr.
                        string storeAddress = item["StoreInfo"]["Id"].ToString() + item["StoreInfo"]["Name"].ToString();
                        #region 查询是否为同一个订单
                        Order orderttemp = null;
                        for (int i = 0; i < orderlist.Count; i++)
                        {
                            // Mobile and name must match exactly, while the address is compared
                            // ignoring case. The stored mobile and name were trimmed but Phone and
                            // Name here are not, so values with surrounding spaces do not match.
                            // The first matching order wins.
                            if (!string.IsNullOrEmpty(orderlist[i].receive_mobile) && orderlist[i].receive_mobile == Phone && !string.IsNullOrEmpty(orderlist[i].receive_name) && orderlist[i].receive_name == Name && orderlist[i].receive_addr.ToUpper() == storeAddress.ToUpper())
                            {
                                orderttemp = orderlist[i];
                                break;
                            }
                        }
                        #endregion

                        if (orderttemp == null)
                        {
                            Order order = new Order();

                            order.buyer_uin = item["ReceiverInfo"]["Mobile"] == null ? "buyer@shop.example" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.buyer_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            // Single quotes in the buyer name become spaces, so a'b becomes a b.
                            order.buyer_name = order.buyer_name.Replace("'", " ");
                            order.Remark = "";
                            order.Remark = order.Remark.Replace("'", " ");
                            // Status P makes DownLoadTradeDetailNew set its flag to 1, so no WAITP
                            // property is written for this order.
                            order.MallOrderStatus = "P";
                            order.deal_code = deal_code;
                            string trandate = item["OrderInfo"]["TransferDate"].ToString();
                            // DateTime.Parse reads TransferDate with the current culture and
                            // throws if the value is missing or not a date, which ends the whole
                            // loop through the catch. The parsed value is rendered again as
                            // yyyy-MM-dd HH:mm:ss and used for both create_time and pay_time.
                            DateTime dt = DateTime.Parse(trandate);
                            trandate = dt.ToString("yyyy-MM-dd HH:mm:ss");
                            string paytime = trandate;
                            if (string.IsNullOrEmpty(paytime.Trim())) paytime = "1980-01-01 00:00:00";
                            order.create_time = trandate;
                            order.pay_time = paytime;
                            // The payment description, province and city are fixed values for
                            // store-pickup orders; the city is not derived from the store text
                            // here.
                            order.dealPayTypeDesc = "ATM轉帳";
                            storeAddress = item["StoreInfo"]["Id"].ToString() + item["StoreInfo"]["Name"].ToString();
                            order.province = "臺灣";
                            order.city = "台北市";
                            order.district = "";
                            order.receive_addr = storeAddress;
                            order.receive_postcode = "";
                            order.receive_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.receive_mobile = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.receive_tel = "";
                            // A non-empty StoreInfo.Type stored in CATCH marks a store-pickup
                            // order. DownLoadTradeDetailNew then saves the CATCH and SFROM
                            // properties, and comfireOrderDelivery and SendGoods check CATCH to
                            // choose StoreDelivery/ConfirmOrders. An empty or missing Type leaves
                            // the order on the third-party path.
                            order.CATCH = item["StoreInfo"]["Type"] == null ? "" : item["StoreInfo"]["Type"].ToString().Trim();
                            order.invoice_info = "不需要开具发票";
                            // Freight is zero in this method, so totalCash is the sum of the item
                            // lines only.
                            order.freight = 0;

                            List<OrderItem> itemList = new List<OrderItem>();
                            decimal pricetemp = 0;
                            // Products is parsed again from its JSON text into a separate JArray.
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                // The sent price is divided by 0.87 through double and rounded to
                                // a whole number with Math.Round's default to-even rounding; for
                                // example, 87 gives 100, and 100 gives 114.94, which rounds to
                                // 115. Of the parsers here, only this one and GetStoreWaitOrders
                                // apply this step.
                                price = Math.Round(System.Convert.ToDecimal(System.Convert.ToDouble(price) / 0.87), 0);
                                // Qty must parse as an integer. A missing or non-numeric value
                                // throws, and the remaining orders are then not parsed.
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                // A 12-character SupplierNo is converted with ChangeBarcodeSkun,
                                // an empty one is looked up by product Id with GetSkunBySite, and
                                // any other value is kept. The second length check then converts a
                                // 12-character lookup result, and also a first conversion that
                                // still has 12 characters.
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                // The line total is the rounded price times Qty; for example, 115
                                // × 2 adds 230 to pricetemp.
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                // Each item carries the code of the JSON order it came from, so
                                // after merging, some items can hold codes that differ from the
                                // order's deal_code. DownLoadTradeDetailNew checks and records
                                // each of those codes.
                                it.itemOrderId = deal_code;//商品
                                itemList.Add(it);
                            }

                            order.item_list = itemList;
                            order.totalCash = pricetemp;
                            // An appended order becomes a merge candidate for later entries in the
                            // same response.
                            orderlist.Add(order);
                        }
                        else
                        {
                            // totalCash is recomputed from the existing items plus the new ones
                            // rather than added to the old total; for example, existing items 2 ×
                            // 115 plus a new 1 × 100 give 330.
                            decimal pricetemp = 0;
                            foreach (OrderItem itemitem in orderttemp.item_list)
                            {
                                pricetemp += itemitem.item_RetailPrice * itemitem.item_Count;
                            }
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                price = Math.Round(System.Convert.ToDecimal(System.Convert.ToDouble(price) / 0.87), 0);
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = deal_code;//商品
                                // New items join the existing order's list. The merged order keeps
                                // the dates, receiver and CATCH of the first code.
                                orderttemp.item_list.Add(it);
                            }
                            orderttemp.totalCash = pricetemp;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Recipients come from GetEmailRole for this mall, and the mail carries the full
                // exception text. Orders already in orderlist are kept.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall拉单错误信息",
                                             "StoreDelivery 超取业务有订单拉单出错.\n" + error.ToString());
            }
            // This loop runs after the try/catch, so orders parsed before a failure are still
            // saved. Each DownLoadTradeDetailNew call catches its own errors, so one failed save
            // does not stop the rest.
            foreach (var item in orderlist)
            {
                DownLoadTradeDetailNew(item);
            }

        }

       
    /// <summary>
    /// Reruns the pending-order download to recover the codes that the YahooGetMissorder procedure
    /// returns for orderID. Results go into resultlist and statlist, which grow in parallel with
    /// the code and its status at the same index. Store-pickup orders and then third-party orders
    /// are fetched and saved one by one. As soon as a saved order's deal_code is in the procedure's
    /// list, every code in that list is reported as recovered and the method returns, leaving the
    /// remaining fetched orders unsaved in this call.
    /// </summary>
    public void downloadMissingOrder(string orderID,ref List<string> resultlist,ref List<string> statlist)
        { 
            // orderID is placed in the procedure call text: null becomes empty, and each single
            // quote is doubled, so a'b becomes a''b.
            string sql = "YahooGetMissorder '"+ (orderID ?? "").Replace("'", "''") + "'";
            DataSet ds = Tiger.Common.DBClient.GetDBData(sql, UMTools.tiger13eshopconn);
            // A reply with no result set at all is reported as an unknown state for orderID.
            if (ds.Tables.Count == 0)
            {
                resultlist.Add(orderID);
                statlist.Add("未知状况,请联系程序员处理");
            }
            else
            {
                DataTable dt = ds.Tables[0];
                List<string> lstOrder = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    // The codes to recover come from the ogcref column, trimmed.
                    lstOrder.Add(dr["ogcref"].ToString().Trim());
                }
                List<Order> orderlist1 = GetStoreWaitOrders();
                Log("超取订单共:" + orderlist1.Count.ToString());
                foreach (var item in orderlist1)
                {
                    System.Diagnostics.Debug.WriteLine(item.deal_code);
                    DownLoadTradeDetailNew(item);
                    // The match is checked after the save, so the matching order has itself been
                    // saved when the method returns.
                    if (lstOrder.Contains(item.deal_code))
                    {
                        // Every code from the procedure is reported, not only the one that
                        // matched.
                        foreach (var itemorderid in lstOrder)
                        {
                            statlist.Add("漏单拉取成功");
                            resultlist.Add(itemorderid);
                        }
                        return;
                    }
                }

                List<Order> orderlist2 = GetTPDWaitOrders();
                Log("直配订单共:" + orderlist2.Count.ToString());
                foreach (var item in orderlist2)
                {
                    System.Diagnostics.Debug.WriteLine(item.deal_code);
                    DownLoadTradeDetailNew(item);
                    if (lstOrder.Contains(item.deal_code))
                    {
                        foreach (var itemorderid in lstOrder)
                        {
                            statlist.Add("漏单拉取成功");
                            resultlist.Add(itemorderid);
                        }
                        return;
                    }
                }
                // Failure is added only when nothing has been reported, so a resultlist that the
                // caller passed in non-empty suppresses it.
                if(resultlist.Count == 0)
                {
                    resultlist.Add(orderID);
                    statlist.Add("漏单拉取失败，请联系程序员处理");
                }

            }

        }

    /// <summary>
    /// Runs the YahooDeleteMissOrder procedure with no arguments; downloadorder calls it before
    /// every download.
    /// </summary>
    public void dealWithErrorOrder()
        {
            string sql = "YahooDeleteMissOrder";
            Tiger.Common.DBClient.NonQuery(sql, UMTools.tiger13eshopconn);
        }
        /// <summary>
        /// 下载超取和直配订单
        /// </summary>
        public void downloadorder()
        {
            // The cleanup procedure runs before any fetch. Store-pickup orders are fetched and
            // saved before third-party ones, and each list is fetched just before it is saved.
            // GetExWaitOrders, GetShippingOrders and downloadCompleteOrder are not part of this
            // run.
            dealWithErrorOrder();
            Log("开始下载超取订单");
            List<Order> orderlist1 = GetStoreWaitOrders();
            Log("超取订单共:" + orderlist1.Count.ToString());
            foreach (var item in orderlist1)
            {
                System.Diagnostics.Debug.WriteLine(item.deal_code);
                DownLoadTradeDetailNew(item);
            }
            Log("结束下载超取订单");
            Log("开始下载直配订单");
            List<Order> orderlist2 = GetTPDWaitOrders();
            Log("直配订单共:" + orderlist2.Count.ToString());
            foreach (var item in orderlist2)
            {
                System.Diagnostics.Debug.WriteLine(item.deal_code);
                DownLoadTradeDetailNew(item);
            }
            Log("结束下载直配订单");
        }

        /// <summary>
        /// 直配
        /// </summary>
        public List<Order> GetTPDWaitOrders()
        {
            // Builds third-party delivery orders from the last three days; the caller saves the
            // returned list.
            List<Order> orderlist = new List<Order>();
            System.Net.IPHostEntry addr = Dns.GetHostEntry(Dns.GetHostName());
            string iptemp = "";
            for (int i = 0; i < addr.AddressList.Count(); i++)
            {
                iptemp += addr.AddressList[i] + "|";
            }
            bool isTest = false;
            if (iptemp.IndexOf("10.13.0.8") > 0)
                isTest = true;
            string url = "ThirdPartyDelivery/GetPreparingOrders";
            // The window runs from now minus 3 days to now minus 5 minutes, shifted eight hours
            // when isTest is true.
            string json = "{\"TransferDateStart\":\"" + (isTest ? DateTime.Now.AddDays(-3).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddDays(-3).ToString("yyyy-MM-ddTHH:mm:ss")) + "\",\"TransferDateEnd\":\"" + (isTest ? DateTime.Now.AddMinutes(-5).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ss")) + "\"}";
            string jsondata = YahooMallAPI.Instance.API(url, json);
            // An empty reply returns an empty list without sending any mail.
            if (string.IsNullOrEmpty(jsondata)) return orderlist;
            try
            {
                JObject jo = JObject.Parse(jsondata);
                if (jo["Orders"] != null)
                {
                    JArray jarr = (JArray)jo["Orders"];
                    foreach (var item in jarr)
                    {
                        string deal_code = item["OrderInfo"]["OrderCode"].ToString();
                        string dealCodetemp = deal_code;
                        bool bl = UMOrderBLL.Instance.CheckOrderSubCodeDownload(YahooMallSetting.Order_MALL_ID, dealCodetemp);
                        if (!bl) //检查是否下载过了
                            continue;
                        string Phone = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString();
                        string Name = item["ReceiverInfo"]["Name"].ToString();
                        // The trimmed receiver address is the third part of the merge key and is
                        // compared ignoring case.
                        string adr = item["ReceiverInfo"]["Address"].ToString().Trim();
                        #region 查询是否为同一个订单
                        Order orderttemp = null;
                        for (int i = 0; i < orderlist.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(orderlist[i].receive_mobile) && orderlist[i].receive_mobile == Phone && !string.IsNullOrEmpty(orderlist[i].receive_name) && orderlist[i].receive_name == Name && orderlist[i].receive_addr.ToUpper() == adr.ToUpper())
                            {
                                orderttemp = orderlist[i];
                                break;
                            }
                        }
                        #endregion

                        if (orderttemp == null)
                        {
                            Order order = new Order();
                            order.buyer_uin = item["ReceiverInfo"]["Mobile"] == null ? "buyer@shop.example" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.buyer_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.buyer_name = order.buyer_name.Replace("'", " ");
                            order.Remark = "";
                            order.Remark = order.Remark.Replace("'", " ");
                            order.MallOrderStatus = "P";
                            order.deal_code = deal_code;
                            string trandate = item["OrderInfo"]["TransferDate"].ToString();
                            DateTime dt = DateTime.Parse(trandate);
                            trandate = dt.ToString("yyyy-MM-dd HH:mm:ss");
                            string paytime = trandate;
                            if (string.IsNullOrEmpty(paytime.Trim())) paytime = "1980-01-01 00:00:00";
                            order.create_time = trandate;
                            order.pay_time = paytime;
                            order.dealPayTypeDesc = "ATM轉帳";
                            order.province = "臺灣";
                            #region 地址分析
                            // The city comes from a bracketed code at the start of the address.
                            // When the first five characters contain both '(' and ')', characters
                            // 1 to 3 are parsed as an integer and looked up with
                            // SearchYahooCityName; for example, (123)xyz gives 123. A failed
                            // lookup or missing brackets gives XXX. An address under five
                            // characters, or a shorter code such as (12)x, makes the parse throw,
                            // which ends the loop through the catch.
                            string areaStr = item["ReceiverInfo"]["Address"].ToString().Trim();
                            if (areaStr.Substring(0, 5).Contains("(") && areaStr.Substring(0, 5).Contains(")"))
                            {
                                int jishu = int.Parse(areaStr.Substring(1, 3));
                                string jcity = UMOrderBLL.Instance.SearchYahooCityName(jishu);
                                if (!string.IsNullOrEmpty(jcity))
                                    order.city = jcity;
                                else
                                    order.city = "XXX";
                            }
                            else
                                order.city = "XXX";

                            #endregion

                            order.district = "";
                            order.receive_addr = adr;
                            order.receive_postcode = "";
                            order.receive_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.receive_mobile = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            // Unlike store-pickup orders, these keep the landline Phone, and CATCH
                            // stays empty, so later confirmation takes the third-party path.
                            order.receive_tel = item["ReceiverInfo"]["Phone"] == null ? "" : item["ReceiverInfo"]["Phone"].ToString().Trim();
                            order.CATCH = "";
                            order.invoice_info = "不需要开具发票";
                            order.freight = 0;

                            List<OrderItem> itemList = new List<OrderItem>();
                            decimal pricetemp = 0;
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                // Prices are kept as sent, without the 0.87 division applied to
                                // store-pickup orders, so 100 stays 100.
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                // dealCodetemp equals deal_code, so items carry their own order
                                // code as they do in the other parsers.
                                it.itemOrderId = dealCodetemp;//商品
                                itemList.Add(it);
                            }

                            order.item_list = itemList;
                            order.totalCash = pricetemp;
                            orderlist.Add(order);
                        }
                        else
                        {
                            // The merged total is recomputed over all items, as in the
                            // store-pickup parsers.
                            decimal pricetemp = 0;
                            foreach (OrderItem itemitem in orderttemp.item_list)
                            {
                                pricetemp += itemitem.item_RetailPrice * itemitem.item_Count;
                            }
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = dealCodetemp;//商品
                                orderttemp.item_list.Add(it);
                            }
                            orderttemp.totalCash = pricetemp;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Orders parsed before the failure are still returned to the caller.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall拉单错误信息",
                                             "ThirdPartyDelivery 三方物流业务有订单拉单出错.\n" + error.ToString());
            }
            return orderlist;

        }

        /// <summary>
        /// 到府
        /// </summary>
        /// <returns></returns>
        public List<Order> GetExWaitOrders()
        {
            // Builds home-delivery orders whose transfer date is within the last five days.
            List<Order> orderlist = new List<Order>();
            System.Net.IPHostEntry addr = Dns.GetHostEntry(Dns.GetHostName());
            string iptemp = "";
            for (int i = 0; i < addr.AddressList.Count(); i++)
            {
                iptemp += addr.AddressList[i] + "|";
            }
            bool isTest = false;
            if (iptemp.IndexOf("10.13.0.8") > 0)
                isTest = true;
            string url = "HomeDelivery/GetPreparingOrders";
            // The window runs from now minus 5 days to now, with no 5-minute margin at the end,
            // shifted eight hours when isTest is true.
            string json = "{\"TransferDateStart\":\"" + (isTest ? DateTime.Now.AddDays(-5).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddDays(-5).ToString("yyyy-MM-ddTHH:mm:ss")) + "\",\"TransferDateEnd\":\"" + (isTest ? DateTime.Now.AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")) + "\"}";
            string jsondata = YahooMallAPI.Instance.API(url, json);
            if (string.IsNullOrEmpty(jsondata)) return orderlist;
            try
            {
                JObject jo = JObject.Parse(jsondata);
                if (jo["Orders"] != null)
                {
                    JArray jarr = (JArray)jo["Orders"];
                    // Any returned order triggers a notification mail, sent before parsing starts,
                    // saying that the download code needs checking; the orders are still parsed
                    // and returned.
                    if (jarr.Count > 0)
                    {
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall拉单错误信息",
                                             "HomeDelivery 直配业务有订单,需要检查拉单程序");
                    }
                    foreach (var item in jarr)
                    {
                        string deal_code = item["OrderInfo"]["OrderCode"].ToString();
                        string dealCodetemp = deal_code;
                        bool bl = UMOrderBLL.Instance.CheckOrderSubCodeDownload(YahooMallSetting.Order_MALL_ID, dealCodetemp);
                        if (!bl) //检查是否下载过了
                            continue;
                        string Phone = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString();
                        string Name = item["ReceiverInfo"]["Name"].ToString();
                        #region 查询是否为同一个订单
                        Order orderttemp = null;
                        for (int i = 0; i < orderlist.Count; i++)
                        {
                            // Merging here uses mobile and name only, so different addresses for
                            // the same receiver end up in one order.
                            if (!string.IsNullOrEmpty(orderlist[i].receive_mobile) && orderlist[i].receive_mobile == Phone && !string.IsNullOrEmpty(orderlist[i].receive_name) && orderlist[i].receive_name == Name)
                            {
                                orderttemp = orderlist[i];
                                break;
                            }
                        }
                        #endregion

                        if (orderttemp == null)
                        {
                            Order order = new Order();

                            order.buyer_uin = item["ReceiverInfo"]["Mobile"] == null ? "buyer@shop.example" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.buyer_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.buyer_name = order.buyer_name.Replace("'", " ");
                            order.Remark = "";
                            order.Remark = order.Remark.Replace("'", " ");
                            order.MallOrderStatus = "P";
                            order.deal_code = deal_code;
                            string trandate = item["OrderInfo"]["TransferDate"].ToString();
                            DateTime dt = DateTime.Parse(trandate);
                            trandate = dt.ToString("yyyy-MM-dd HH:mm:ss");
                            string paytime = trandate;
                            if (string.IsNullOrEmpty(paytime.Trim())) paytime = "1980-01-01 00:00:00";
                            order.create_time = trandate;
                            order.pay_time = paytime;
                            order.dealPayTypeDesc = "ATM轉帳";
                            string storeAddress = item["Receiver"]["Address"].ToString().Trim();
                            order.province = "臺灣";
                            // The city is a fixed value rather than derived from the address.
                            order.city = "台北市";
                            order.district = "";
                            order.receive_addr = storeAddress;
                            order.receive_postcode = "";
                            order.receive_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.receive_mobile = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.receive_tel = item["ReceiverInfo"]["Phone"] == null ? "" : item["ReceiverInfo"]["Phone"].ToString().Trim();
                            order.CATCH = "";
                            order.invoice_info = "不需要开具发票";
                            order.freight = 0;

                            List<OrderItem> itemList = new List<OrderItem>();
                            decimal pricetemp = 0;
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                // Prices are used as sent, with no division step.
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = deal_code;//商品
                                itemList.Add(it);
                            }

                            order.item_list = itemList;
                            order.totalCash = pricetemp;
                            orderlist.Add(order);
                        }
                        else
                        {
                            decimal pricetemp = 0;
                            foreach (OrderItem itemitem in orderttemp.item_list)
                            {
                                pricetemp += itemitem.item_RetailPrice * itemitem.item_Count;
                            }
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = deal_code;//商品
                                orderttemp.item_list.Add(it);
                            }
                            orderttemp.totalCash = pricetemp;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall拉单错误信息",
                                             "HomeDelivery 直配业务有订单拉单出错.\n" + error.ToString());
            }
            return orderlist;
        }

        /// <summary>
        /// 下载做好发货准备的订单
        /// </summary>
        /// <returns></returns>
        public List<Order> GetShippingOrders()
        {
            // Builds store-delivery orders in shipping state whose transfer date lies between 10
            // days ago and 7 days and 5 minutes ago.
            List<Order> orderlist = new List<Order>();
            System.Net.IPHostEntry addr = Dns.GetHostEntry(Dns.GetHostName());
            string iptemp = "";
            for (int i = 0; i < addr.AddressList.Count(); i++)
            {
                iptemp += addr.AddressList[i] + "|";
            }
            bool isTest = false;
            if (iptemp.IndexOf("10.13.0.8") > 0)
                isTest = true;
            string url = "StoreDelivery/GetShippingOrders";
            // With isTest true, both ends of the window move eight hours later, as in the other
            // fetches.
            string json = "{\"TransferDateStart\":\"" + (isTest ? DateTime.Now.AddDays(-10).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddDays(-10).ToString("yyyy-MM-ddTHH:mm:ss")) + "\",\"TransferDateEnd\":\"" + (isTest ? DateTime.Now.AddDays(-7).AddMinutes(-5).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddDays(-7).AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ss")) + "\"}";
            string jsondata = YahooMallAPI.Instance.API(url, json);
            if (string.IsNullOrEmpty(jsondata)) return orderlist;
            try
            {
                JObject jo = JObject.Parse(jsondata);
                if (jo["Orders"] != null)
                {
                    JArray jarr = (JArray)jo["Orders"];
                    foreach (var item in jarr)
                    {
                        string deal_code = item["OrderInfo"]["OrderCode"].ToString();
                        string dealCodetemp = deal_code;
                        bool bl = UMOrderBLL.Instance.CheckOrderSubCodeDownload(YahooMallSetting.Order_MALL_ID, dealCodetemp);
                        if (!bl) //检查是否下载过了
                            continue;
                        string Phone = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString();
                        string Name = item["ReceiverInfo"]["Name"].ToString();
                        #region 查询是否为同一个订单
                        Order orderttemp = null;
                        for (int i = 0; i < orderlist.Count; i++)
                        {
                            // Merging uses mobile and name only; the store text is not part of the
                            // key here.
                            if (!string.IsNullOrEmpty(orderlist[i].receive_mobile) && orderlist[i].receive_mobile == Phone && !string.IsNullOrEmpty(orderlist[i].receive_name) && orderlist[i].receive_name == Name)
                            {
                                orderttemp = orderlist[i];
                                break;
                            }
                        }
                        #endregion

                        if (orderttemp == null)
                        {
                            Order order = new Order();

                            order.buyer_uin = item["ReceiverInfo"]["Mobile"] == null ? "buyer@shop.example" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.buyer_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.buyer_name = order.buyer_name.Replace("'", " ");
                            order.Remark = "";
                            order.Remark = order.Remark.Replace("'", " ");
                            order.MallOrderStatus = "P";
                            order.deal_code = deal_code;
                            string trandate = item["OrderInfo"]["TransferDate"].ToString();
                            DateTime dt = DateTime.Parse(trandate);
                            trandate = dt.ToString("yyyy-MM-dd HH:mm:ss");
                            string paytime = trandate;
                            if (string.IsNullOrEmpty(paytime.Trim())) paytime = "1980-01-01 00:00:00";
                            order.create_time = trandate;
                            order.pay_time = paytime;
                            order.dealPayTypeDesc = "ATM轉帳";
                            order.province = "臺灣";

                            #region 地址分析
                            // Store Id and Name form both receive_addr and the text the city is
                            // read from, by the same bracket rule as in GetTPDWaitOrders.
                            string areaStr = item["StoreInfo"]["Id"].ToString() + item["StoreInfo"]["Name"].ToString();
                            if (areaStr.Substring(0, 5).Contains("(") && areaStr.Substring(0, 5).Contains(")"))
                            {
                                int jishu = int.Parse(areaStr.Substring(1, 3));
                                string jcity = UMOrderBLL.Instance.SearchYahooCityName(jishu);
                                if (!string.IsNullOrEmpty(jcity))
                                    order.city = jcity;
                                else
                                    order.city = "XXX";
                            }
                            else
                                order.city = "XXX";

                            #endregion

                            order.district = "";
                            order.receive_addr = areaStr;
                            order.receive_postcode = "";
                            order.receive_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.receive_mobile = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.receive_tel = item["ReceiverInfo"]["Phone"] == null ? "" : item["ReceiverInfo"]["Phone"].ToString().Trim();
                            order.CATCH = "";
                            order.invoice_info = "不需要开具发票";
                            order.freight = 0;

                            List<OrderItem> itemList = new List<OrderItem>();
                            decimal pricetemp = 0;
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                // Prices are used without the 0.87 division.
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = deal_code;//商品
                                itemList.Add(it);
                            }

                            order.item_list = itemList;
                            order.totalCash = pricetemp;
                            orderlist.Add(order);
                        }
                        else
                        {
                            decimal pricetemp = 0;
                            foreach (OrderItem itemitem in orderttemp.item_list)
                            {
                                pricetemp += itemitem.item_RetailPrice * itemitem.item_Count;
                            }
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = deal_code;//商品
                                orderttemp.item_list.Add(it);
                            }
                            orderttemp.totalCash = pricetemp;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall拉单错误信息",
                                             "ThirdPartyDelivery 三方物流业务有订单拉单出错.\n" + error.ToString());
            }
            return orderlist;
        }

        /// <summary>
        /// 获取超取订单
        /// </summary>
        /// <returns></returns>
        public List<Order> GetStoreWaitOrders()
        {
            // Fetches store-pickup orders still being prepared, from three days ago up to five
            // minutes ago; downloadorder and downloadMissingOrder save the returned list.
            List<Order> orderlist = new List<Order>();
            System.Net.IPHostEntry addr = Dns.GetHostEntry(Dns.GetHostName());
            string iptemp = "";
            for (int i = 0; i < addr.AddressList.Count(); i++)
            {
                iptemp += addr.AddressList[i] + "|";
            }
            bool isTest = false;
            if (iptemp.IndexOf("10.13.0.8") > 0)
                isTest = true;
            string url = "StoreDelivery/GetPreparingOrders";
            // This is the same window as in GetTPDWaitOrders, so both fetches cover the same
            // period.
            string json = "{\"TransferDateStart\":\"" + (isTest ? DateTime.Now.AddDays(-3).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddDays(-3).ToString("yyyy-MM-ddTHH:mm:ss")) + "\",\"TransferDateEnd\":\"" + (isTest ? DateTime.Now.AddMinutes(-5).AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ss")) + "\"}";
            string jsondata = YahooMallAPI.Instance.API(url, json);
            if (string.IsNullOrEmpty(jsondata)) return orderlist;
            try
            {
                JObject jo = JObject.Parse(jsondata);
                if (jo["Orders"] != null)
                {
                    JArray jarr = (JArray)jo["Orders"];
                    foreach (var item in jarr)
                    {
                        string deal_code = item["OrderInfo"]["OrderCode"].ToString();
                        string dealCodetemp = deal_code;
                        bool bl = UMOrderBLL.Instance.CheckOrderSubCodeDownload(YahooMallSetting.Order_MALL_ID, dealCodetemp);
                        if (!bl) //检查是否下载过了
                            continue;
                        string Phone = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString();
                        string Name = item["ReceiverInfo"]["Name"].ToString();
                        // The store text is the third part of the merge key, as in
                        // downloadCompleteOrder.
                        string storeAddress = item["StoreInfo"]["Id"].ToString() + item["StoreInfo"]["Name"].ToString();
                        #region 查询是否为同一个订单
                        Order orderttemp = null;
                        for (int i = 0; i < orderlist.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(orderlist[i].receive_mobile) && orderlist[i].receive_mobile == Phone && !string.IsNullOrEmpty(orderlist[i].receive_name) && orderlist[i].receive_name == Name && orderlist[i].receive_addr.ToUpper() == storeAddress.ToUpper())
                            {
                                orderttemp = orderlist[i];
                                break;
                            }
                        }
                        #endregion

                        if (orderttemp == null)
                        {
                            Order order = new Order();

                            order.buyer_uin = item["ReceiverInfo"]["Mobile"] == null ? "buyer@shop.example" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.buyer_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.buyer_name = order.buyer_name.Replace("'", " ");
                            order.Remark = "";
                            order.Remark = order.Remark.Replace("'", " ");
                            order.MallOrderStatus = "P";
                            order.deal_code = deal_code;
                            string trandate = item["OrderInfo"]["TransferDate"].ToString();
                            DateTime dt = DateTime.Parse(trandate);
                            trandate = dt.ToString("yyyy-MM-dd HH:mm:ss");
                            string paytime = trandate;
                            if (string.IsNullOrEmpty(paytime.Trim())) paytime = "1980-01-01 00:00:00";
                            order.create_time = trandate;
                            order.pay_time = paytime;
                            order.dealPayTypeDesc = "ATM轉帳";
                            storeAddress = item["StoreInfo"]["Id"].ToString() + item["StoreInfo"]["Name"].ToString();
                            order.province = "臺灣";
                            order.city = "台北市";
                            order.district = "";
                            order.receive_addr = storeAddress;
                            order.receive_postcode = "";
                            order.receive_name = item["ReceiverInfo"]["Name"] == null ? "" : item["ReceiverInfo"]["Name"].ToString().Trim();
                            order.receive_mobile = item["ReceiverInfo"]["Mobile"] == null ? "" : item["ReceiverInfo"]["Mobile"].ToString().Trim();
                            order.receive_tel = "";
                            // CATCH is taken from StoreInfo.Type, as in downloadCompleteOrder,
                            // which later routes confirmation to StoreDelivery.
                            order.CATCH = item["StoreInfo"]["Type"] == null ? "" : item["StoreInfo"]["Type"].ToString().Trim();
                            order.invoice_info = "不需要开具发票";
                            order.freight = 0;

                            List<OrderItem> itemList = new List<OrderItem>();
                            decimal pricetemp = 0;
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                // The same 0.87 division and to-even rounding as in
                                // downloadCompleteOrder; for example, 174 gives 200.
                                price = Math.Round(System.Convert.ToDecimal(System.Convert.ToDouble(price) / 0.87), 0);
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID); 
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = deal_code;//商品
                                itemList.Add(it);
                            }

                            order.item_list = itemList;
                            order.totalCash = pricetemp;
                            orderlist.Add(order);
                        }
                        else
                        {
                            decimal pricetemp = 0;
                            foreach (OrderItem itemitem in orderttemp.item_list)
                            {
                                pricetemp += itemitem.item_RetailPrice * itemitem.item_Count;
                            }
                            JArray jss = JArray.Parse(item["Products"].ToString());
                            foreach (var itemgoods in jss)
                            {
                                decimal price = decimal.Parse(itemgoods["ProductPrice"].ToString());
                                price = Math.Round(System.Convert.ToDecimal(System.Convert.ToDouble(price) / 0.87), 0);
                                int cnt = int.Parse(itemgoods["Qty"].ToString());
                                string YahooMallSKU = itemgoods["SupplierNo"].ToString().Trim();
                                string pid = itemgoods["Id"].ToString().Trim();
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                else if (string.IsNullOrEmpty(YahooMallSKU))
                                    YahooMallSKU = UMOrderBLL.Instance.GetSkunBySite(pid, YahooMallSetting.UNION_MALL_ID);
                                if (YahooMallSKU.Length == 12)
                                {
                                    YahooMallSKU = Tools.Instance.ChangeBarcodeSkun(YahooMallSKU);
                                }
                                pricetemp += price * cnt;

                                OrderItem it = new OrderItem();
                                it.skun = YahooMallSKU;
                                it.item_RetailPrice = price;
                                it.item_Count = cnt;
                                it.itemOrderId = deal_code;//商品
                                orderttemp.item_list.Add(it);
                            }
                            orderttemp.totalCash = pricetemp;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // The raw reply text is appended to the mail after the exception text.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall拉单错误信息",
                                             "StoreDelivery 超取业务有订单拉单出错.\n" + error.ToString()+ "json:"+jsondata);
            }
            return orderlist;
        }

        public void GetShippers()
        {
            string url = "HomeDelivery/GetAvailableShippers";
            string json = "";
            string Jsondata = YahooMallAPI.Instance.API(url, json);
        }

        /// <summary>
        /// Confirms shipment of a stored order with the mall API and returns true only when
        /// ResponseCode is 00000; errMsg explains any false result. Order properties from
        /// getTradeID give the mall code (CREFE), the sub-order codes (SUBOR) and, through any
        /// CATCH row, the store-pickup flag. Store-pickup orders go to StoreDelivery/ConfirmOrders,
        /// and others go to ThirdPartyDelivery/ConfirmOrders with DeliveryType 1. Unlike SendGoods,
        /// it saves nothing from a successful reply.
        /// </summary>
        public bool comfireOrderDelivery(string orderid, out string errMsg)
        {
            errMsg = string.Empty;
            bool isCATCH = false;
            string YAHOO_ORDER = string.Empty;
            DataTable dt_orderinfo = UMOrderBLL.Instance.getTradeID(orderid);
            // Property rows are filtered with DataTable.Select on the property column, and the
            // value is read from porpValue.
            DataRow[] dr_YAHOORSNO = dt_orderinfo.Select("property = 'CREFE'");
            YAHOO_ORDER = dr_YAHOORSNO[0]["porpValue"].ToString();
            DataRow[] dr_CATCH = dt_orderinfo.Select("property = 'CATCH'");
            // Any CATCH row, whatever its value, selects the store-pickup path.
            if (dr_CATCH.Count() > 0)
                isCATCH = true;
            // An empty mall code fails before any API call is made.
            if (YAHOO_ORDER == "")
            {
                errMsg = "错误的YahooMall订单，没有商城订单号";
                return false;
            }
            else
            {
                #region 获取子单号
                // SUBOR rows, when present, replace the mall code in the payload with one entry
                // per sub-order code.
                DataRow[] dr_suborderno = dt_orderinfo.Select("property = 'SUBOR'");
                #endregion
                if (isCATCH) //超取
                {
                    #region 獲取出貨確認API
                    //integer	包裹編號當貨物切分時成多商品多包裹狀態時,每個包裹之辨識編號 OrderCode, PackageNo
                    int package_code = 1;
                    string url = "StoreDelivery/ConfirmOrders";
                    // Doubled braces are literal braces in string.Format, so each entry renders as
                    // {"OrderCode":"X","PackageNo":1}.
                    string format_json = "{{\"OrderCode\":\"{0}\",\"PackageNo\":{1}}}";
                    string parent_json = "[{0}]";
                    // Without SUBOR rows the array holds only the mall code, with PackageNo 1.
                    // With rows A and B it becomes
                    // [{"OrderCode":"A","PackageNo":1},{"OrderCode":"B","PackageNo":2}], numbering
                    // packages from 1 in row order.
                    if (dr_suborderno.Count() == 0)
                    {
                        string child_json = string.Format(format_json, YAHOO_ORDER, package_code.ToString());
                        parent_json = string.Format(parent_json, child_json);
                    }
                    else
                    {
                        StringBuilder child_json = new StringBuilder();
                        foreach (DataRow dr in dr_suborderno)
                        {
                            string child_json_temp = string.Format(format_json, dr["porpValue"].ToString(), package_code.ToString());
                            child_json.Append(child_json_temp + ",");
                            package_code++;
                        }
                        // The last character, the trailing comma, is cut before the entries are
                        // wrapped in brackets.
                        parent_json = string.Format(parent_json, child_json.ToString().Substring(0, child_json.ToString().Length - 1));
                    }
                    #endregion
                    string Jsondata = YahooMallAPI.Instance.API(url, parent_json);
                    // Only an empty string counts as no reply; any other text is parsed as a JSON
                    // object.
                    if (Jsondata == "")
                    {
                        errMsg = "出货确认API返回信息为空";
                        return false;
                    }
                    else
                    {
                        // Text that is not a JSON object makes JObject.Parse throw, and that
                        // exception leaves this method.
                        JObject jo = JObject.Parse(Jsondata);
                        string jsonCode = string.Empty;
                        try
                        {
                            // A missing ResponseCode is swallowed here, which leaves jsonCode
                            // empty and so leads to the failure branch.
                            jsonCode = jo["ResponseCode"].ToString().Trim();
                        }
                        catch { }
                        if (jsonCode == "00000")
                        {
                            errMsg = "";
                            return true;
                        }
                        else
                        {
                            // Only the first failed entry's message is reported, even when several
                            // orders failed.
                            JArray jArr = (JArray)jo["FailedOrders"];
                            string FailedMessage = jArr[0]["FailedMessage"].ToString();
                            errMsg = "出货确认API返回错误信息：" + FailedMessage;
                            return false;
                        }
                    }
                }
                else //直配
                {
                    #region 獲取出貨確認API
                    //integer	包裹編號當貨物切分時成多商品多包裹狀態時,每個包裹之辨識編號 OrderCode, PackageNo
                    int package_code = 1;
                    string url = "ThirdPartyDelivery/ConfirmOrders";
                    // Third-party entries add DeliveryType, which is sent as 1 for every entry.
                    string format_json = "{{\"OrderCode\":\"{0}\",\"PackageNo\":{1},\"DeliveryType\":{2}}}";
                    string parent_json = "[{0}]";
                    if (dr_suborderno.Count() == 0)
                    {
                        string child_json = string.Format(format_json, YAHOO_ORDER, package_code.ToString(), "1");
                        parent_json = string.Format(parent_json, child_json);
                    }
                    else
                    {
                        StringBuilder child_json = new StringBuilder();
                        foreach (DataRow dr in dr_suborderno)
                        {
                            string child_json_temp = string.Format(format_json, dr["porpValue"].ToString(), package_code.ToString(), "1");
                            child_json.Append(child_json_temp + ",");
                            package_code++;
                        }
                        parent_json = string.Format(parent_json, child_json.ToString().Substring(0, child_json.ToString().Length - 1));
                    }
                    #endregion
                    string Jsondata = YahooMallAPI.Instance.API(url, parent_json);
                    if (Jsondata == "")
                    {
                        errMsg = "出货确认API返回信息为空";
                        return false;
                    }
                    else
                    {
                        JObject jo = JObject.Parse(Jsondata);
                        string jsonCode = string.Empty;
                        try
                        {
                            jsonCode = jo["ResponseCode"].ToString().Trim();
                        }
                        catch { }
                        // Uses the same success rule as the store-pickup path.
                        if (jsonCode == "00000")
                        {
                            errMsg = "";
                            return true;
                        }
                        else
                        {
                            JArray jArr = (JArray)jo["FailedOrders"];
                            string FailedMessage = jArr[0]["FailedMessage"].ToString();
                            errMsg = "出货确认API返回错误信息：" + FailedMessage;
                            return false;
                        }
                    }
                }
            }
        }
    }
}
