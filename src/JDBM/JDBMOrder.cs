/*
 * Pulls orders that are waiting for stock-out from the marketplace's JSON API and turns each one
 * into an Order with its items, prices, address and invoice title. New orders are saved under
 * freshly generated internal IDs through OrderController and OrderManager. The class also checks
 * the remote state before sending a shipment, retries shipments for orders still waiting, records
 * finish times and stores after-sale return items. Every remote call follows one pattern: build a
 * JSON parameter string, get a link from GetUrlApi2, let invokeApi fill outputJson by ref, then
 * test for "error_response" before parsing. Download runs importOrder, which lists deal codes and
 * then calls DownLoadOrderDetail and DownloadNewOrderII for each new order; Completed depends on
 * CheckOrderStat, and ReCompleted calls Completed. Failures are reported through Log lines and
 * HTML mail whose sender and recipients come from Tools.Instance.GetEmailRole.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Tiger.Common;
using Tiger.EShop.Entity;
using Newtonsoft.Json;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
namespace UnionMallSync.JDBM
{
    /// <summary>
    /// 京东BM订单处理
    /// </summary>
    public class JDBMOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// 拉单正则判断
        /// </summary>
        private Regex repairJava = new Regex("返修号(.*?)#.*?#原订单号:(.*)");

        /// <summary>
        /// 拉单正则判断
        /// </summary>
        private Regex repairJava1 = new Regex("售后返修换新服务单号(.*?)#.*?#原订单号:(.*)");

        /// <summary>
        /// 拉单正则判断
        /// </summary>
        private Regex repairJava3 = new Regex("服务单号：(.*?)#.*?#原订单号:(.*)");

        /// <summary>
        /// SKUI正则判断
        /// </summary>
        private Regex skunPattern = new Regex(@"Selbevo/.+?(\d{8})|norverex.+?(\d{8})");

        #region 外部方法
        /// <summary>
        /// Backing field for MyController. It stays null until the property is first read, and that
        /// same instance is reused for every later SendGood, SaveOrder and GetEshopOrder call on
        /// this object.
        /// </summary>
        private OrderController myController;

        /// <summary>
        /// 开始拉单
        /// </summary>
        public void Download()
        {
            // Runs the whole import pipeline (list, skip known deal codes, fetch detail, save)
            // through importOrder.
            DownLoadOrder(); //拉单
        }

        /// <summary>
        /// 完成订单
        /// </summary>
        /// <param name="OrderID">商城订单编号</param>
        public void Completed(string OrderID)
        {
            this.Log("JDBM发货程序开始:" + OrderID);
            // Returns false when the remote order is no longer awaiting stock-out, is LOCKED,
            // cannot be found under an empty or "GIO" reference, or carries an ORCOD property. In
            // any of those cases SendGood is not called and only the "already out" line is logged.
            if (CheckOrderStat(OrderID))
            {
                bool isSucceed = false;
                string message = string.Empty;
                // SendGood reports success as its return value and puts the failure text into
                // message by ref, which the branch below inspects.
                isSucceed = this.MyController.SendGood(OrderID, ref message);
                if (isSucceed)
                {
                    this.Log("JDBMOrder Completed(" + OrderID + ")执行成功!");
                }
                else
                {
                    // A failure whose text says the goods already left or were already shipped is
                    // logged at the default level. Every other failure is logged with the "R"
                    // flag, so it is kept apart from shipments that need no further action.
                    if (message.Contains("已经出库") || message.Contains("已经发货"))
                    {
                        this.Log("JDBM发货出错(" + OrderID + ") 错误信息：" + message);
                    }
                    else
                    {
                        this.Log("JDBM发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + message, "R");
                    }
                }
            }
            else
            {
                this.Log("JDBM发货状态:" + OrderID + "已经出库");
            }
            this.Log("JDBM发货程序结束:" + OrderID);
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="orderid">商城订单编号</param>
        public void Cancel(string orderid)
        {
        }

        /// <summary>
        /// 重发
        /// </summary>
        public void ReCompleted(string or)
        {
            this.Log("重发订单开始");
            // The remote list is the source of work here: only orders the marketplace still
            // reports as WAIT_SELLER_STOCK_OUT are considered, and only their deal_code is filled
            // in by this search.
            List<Order> orders = DownLoadSearchOrdersII_DEALCODE("WAIT_SELLER_STOCK_OUT");
            foreach (var order in orders)
            {
                // An empty result means the deal code was never imported, so there is nothing
                // internal to ship and the order is skipped.
                string orderID = OrderManager.Instance.GetGenedOrderID(JDBMSetting.UNION_MALL_ID_Fater, order.deal_code);
                if (!string.IsNullOrEmpty(orderID))
                {
                    OrderDS.OrderHeaderDataTable dtOrder = OrderManager.Instance.GetDTOrderHeader(orderID);
                    // Only orders whose internal header status is "Y" (case-insensitive) are
                    // retried. A deal code with no header row is passed over silently.
                    if (dtOrder.Count > 0 && dtOrder[0].Status.ToUpper() == "Y")
                    {
                        // Orders flagged ORCOD = "Y" never reach Completed from this loop. They go
                        // to the mail branch or are skipped by the continue below.
                        String ispaid = UMOrderBLL.Instance.GetOrderProperty(orderID, "ORCOD");  //如果是货到付款 并且已经发货
                        if (ispaid.Trim().ToUpper() == "Y")
                        {
                            //如果是货到付款 
                            string hasArranged = UMOrderBLL.Instance.GetOrderProperty(orderID, "ESEND");  //如果是货到付款 并且已经发货
                            // ESEND acts as a once-only marker. The first run that finds it empty
                            // sends the warning mail and stamps the property, and later runs see a
                            // value and send nothing.
                            if (String.IsNullOrEmpty(hasArranged))
                            {
                                #region 货到付款订单
                                StringBuilder sbEmail = new StringBuilder();
                                sbEmail.AppendLine("<span>" + "JDBM货到付款订单未标记发货");
                                sbEmail.AppendLine("</br>");
                                sbEmail.AppendLine("JDBM出错信息:" + "货到付款订单未标记发货");
                                sbEmail.AppendLine("</br>");
                                sbEmail.AppendLine("订单号: " + orderID);
                                sbEmail.AppendLine("</br>");
                                sbEmail.AppendLine("JDBM商城订单编号 " + order.deal_code);
                                sbEmail.AppendLine("</br>");
                                sbEmail.AppendLine("快递号 " + dtOrder[0].ExpressNo);
                                sbEmail.AppendLine("</br>");

                                // The timestamp is saved before the mail is sent, so an exception
                                // thrown by SendMail still leaves the order marked and it will not
                                // be mailed again.
                                OrderManager.Instance.SaveOrderPropertye(orderID, "ESEND", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "C") + "delivery@shop.example;", "货到付款订单未标记发货", sbEmail.ToString());
                                #endregion
                            }
                            // Skips the shipment attempt for cash-on-delivery orders whether or
                            // not the mail was sent this time.
                            continue;
                        }
                        Debug.WriteLine("当前进度:" + order.deal_code);
                        try
                        {
                            // Each order is wrapped in its own try block, so an exception from
                            // CheckOrderStat or SendGood is logged with the "F" flag and the loop
                            // moves on to the next deal code.
                            Completed(orderID);
                        }
                        catch (Exception ex)
                        {
                            this.Log(orderID + "  :" + ex.ToString(), "F");
                        }

                    }

                }
            }

            this.Log("重发订单结束");
        }

        /// <summary>
        /// 退货退款
        /// </summary>
        public void Refund()
        {
            // After-sale handling is limited to copying return items into the database through
            // GetReturnOrder.
            GetReturnOrder();
        }

        /// <summary>
        /// 审单
        /// </summary>
        /// <param name="OrderID"></param>
        public void VerifyOrder(string OrderID)
        {
            return;
        }

        /// <summary>
        /// 订单备注
        /// </summary>
        /// <param name="OrderID"></param>
        public void Remark(string OrderID)
        {

        }

        /// <summary>
        /// 订单同步完成时间 报表用
        /// </summary>
        public void DownloadEndTime()
        {
            // Requests orders in state FINISHED_L whose dates fall inside the fixed window passed
            // here; the end_time of each result has already been normalised by the search method.
            List<Order> orders = DownLoadSearchOrdersII_DEALCODE("FINISHED_L", "2014-02-01 00:00:00", "2014-03-01 00:00:00");
            for (int i = 0; i < orders.Count; i++)
            {
                Order order = (Order)orders[i];
                if (!string.IsNullOrEmpty(order.end_time))
                {
                    // Two placeholder values mean the marketplace has no real finish time. They
                    // are replaced by a moment just after the window start, so every saved JDEND
                    // value is a real date.
                    if (order.end_time == "0001-01-01 00:00:00" || order.end_time == "1970-01-01 00:00:00")
                    {
                        order.end_time = "2014-02-01 00:00:01";
                    }
                    else
                    {
                    }
                    // One deal code may map to several internal orders, and each non-empty
                    // internal ID receives the same JDEND value.
                    List<string> orderids = this.MyController.GetEshopOrder(order.deal_code, JDBMSetting.UNION_MALL_ID_Fater);
                    if (orderids.Count > 1) { }
                    foreach (var item in orderids)
                    {
                        if (!string.IsNullOrEmpty(item))
                            OrderManager.Instance.SaveOrderPropertye(item, "JDEND", order.end_time);
                    }
                }
            }
            Order order1 = (Order)orders[0];
        }

        /// <summary>
        /// 内部订单访问器
        /// </summary>
        public OrderController MyController
        {
            // Lazily creates the controller on first access; afterwards the cached field is
            // returned unchanged.
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        /// <summary>
        /// 同步订单
        /// 1.Gets a list of orders with the order state of WAIT_SELLER_STOCK_OUT
        /// 2.Gets order details according to the order id
        /// 2.Checks if the order already exists and need to do in the system
        /// 3.Gen order id and save order to eshop system
        /// </summary>
        private void DownLoadOrder()
        {
            importOrder();//import all new orders into ECShop
        }

        public bool CheckOrderStat(string orderid)
        {
            // The result starts as true and each check below can only turn it false. No later step
            // sets it back to true, so the checks are cumulative.
            this.Log("JDBM开始检测是否已发货:" + orderid);
            bool isNeedSend = true;
            string jdOrderId = string.Empty;
            // The marketplace order ID is read from the internal order's "CREFE" property. When
            // there is no such row, jdOrderId stays empty, and the lookup below then goes out with
            // an empty order_id.
            OrderDS.OrderPropertyRow drOPro = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
            if (drOPro != null) { jdOrderId = drOPro.Value.Trim(); }

            #region 京东接口获取

            string method = "360buy.order.get";
            string jsonParam = "{\"order_id\":\"" + jdOrderId + "\"}";
            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

            #region 获取信息
            if (!outputJson.Contains("error_response"))
            {
                // Parsing happens only when the raw text has no "error_response". A code other
                // than "0" inside order_get_response leaves isNeedSend untouched, so the order
                // still counts as needing shipment.
                JObject dataParm = (JObject)JObject.Parse(outputJson)["order_get_response"];
                if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
                {

                    JObject orderInfo = (JObject)dataParm["order"]["orderInfo"];

                    // Any state other than WAIT_SELLER_STOCK_OUT or LOCKED counts as already
                    // handled; for example "FINISHED_L" returns false without sending mail.
                    if (Tools.Instance.Analysis(orderInfo["order_state"].ToString()) != "WAIT_SELLER_STOCK_OUT"
                        && Tools.Instance.Analysis(orderInfo["order_state"].ToString()) != "LOCKED")
                    {
                        this.Log("JDBM已经执行过发货:" + orderid);
                        isNeedSend = false;
                    }
                    // A LOCKED order is not shipped, and a warning mail carrying the remote ID,
                    // the internal ID, the OS user and the machine name goes to the role-based
                    // recipients plus fixed extra addresses.
                    if (Tools.Instance.Analysis(orderInfo["order_state"].ToString()) == "LOCKED")
                    {
                        isNeedSend = false;

                        StringBuilder sbEmaillocked = new StringBuilder();
                        sbEmaillocked.AppendLine("<span>" + "京东JDBM发货出现锁定单,已经发货:");
                        sbEmaillocked.AppendLine("</br>");
                        sbEmaillocked.AppendLine("出错信息:警告,货物已经发货,但是京东BM后台订单为锁定单!发货同事必需馬上跟進抽起货物! 避免公司損失及跟進后回覆京東同事");
                        sbEmaillocked.AppendLine("</br>");
                        sbEmaillocked.AppendLine("详细参数: ");
                        sbEmaillocked.AppendLine("</br>");
                        sbEmaillocked.AppendLine("商城订单编号= " + jdOrderId);
                        sbEmaillocked.AppendLine("</br>");
                        sbEmaillocked.AppendLine("其他参数: " + orderid);
                        sbEmaillocked.AppendLine("</br>");
                        sbEmaillocked.AppendLine("操作人:" + Environment.UserName);
                        sbEmaillocked.AppendLine("</br>");
                        sbEmaillocked.AppendLine("操作机号:" + Environment.MachineName);
                        sbEmaillocked.AppendLine("</br>");
                        sbEmaillocked.AppendLine("</span>");

                        // The subject line holds the internal order ID so the warehouse can find
                        // the parcel; the body repeats both IDs.
                        string sub = "警告! 發貨同事馬上抽起以下京東訂單" + orderid + "包裹,  货物已经发货,但是京东SOP后台订单为锁定单!";
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "C") + "delivery@shop.example;service@shop.example;", sub, sbEmaillocked.ToString());
                    }
                }

            }
            else
            {
                //查询不到
                if (jdOrderId.Contains("GIO") || orderid.Contains("RGIO") || String.IsNullOrEmpty(jdOrderId))
                {
                    // After a failed lookup, shipment is suppressed only when there is no remote
                    // ID, the remote ID contains "GIO", or the internal ID contains "RGIO". Any
                    // other failed lookup still returns true.
                    isNeedSend = false;
                }

            }
            #endregion
            #endregion

            // Any non-empty ORCOD value, not only "Y", blocks the shipment. This check runs last,
            // so it also overrides a true result from the remote state check.
            var _iscod = UMOrderBLL.Instance.GetOrderProperty(orderid, "ORCOD");
            if (!String.IsNullOrEmpty(_iscod))
            {
                this.Log("货到付款单不执行发货:" + _iscod);
                isNeedSend = false;
            }

            return isNeedSend;

        }

        /// <summary>
        /// Imports all new orders
        /// 1.Clears all order cache
        /// 2.Gets a list of new orders
        /// 3.For each of the order, checks if JDBM orderid already exists in the system(if not empty)
        /// 4.Gens new order id and saves order id and JDBM orderid
        /// </summary>
        private void importOrder()
        {
            string jdCode = string.Empty;
            // The order cache is cleared once per run, before any of the existence lookups in the
            // loop below.
            OrderManager.Instance.RemoveAllOrderCache();
            Log("JDBM拉单程序开始:");

            // Only deal codes come back from the list call. Detail is fetched one order at a time
            // below, so orders already known internally cost no detail request.
            List<string> iOrders = DownLoadOrdersList();

            Log("JDBM订单（等待卖家发货）数量:" + iOrders.Count);
            foreach (string currentOrder in iOrders)
            {
                try
                {
                    //check if order already exists in system
                    string orderid = OrderManager.Instance.GetGenedOrderID(JDBMSetting.UNION_MALL_ID_Fater, currentOrder);
                    // Deal codes that already map to an internal order are skipped before any
                    // detail request is made.
                    if (!string.IsNullOrEmpty(orderid))
                    {
                        continue;

                    }

                    //download order details
                    Order order = DownLoadOrderDetail(currentOrder);

                    //if extract order detail into order object contain no error
                    if (order.genOrderError.Contains("SKUERROR"))
                    {
                        // A SKU failure means at least one item could not be mapped to a SKUN, or
                        // an exchange price was missing. The order is not saved; the mail shows
                        // the error without its "SKUERROR" marker, plus the HTML item detail kept
                        // in Remark.
                        this.Log("JDBM下载订单 SKU出错 订单号:" + order.deal_code, "F");


                        StringBuilder sbEmail = new StringBuilder();
                        sbEmail.AppendLine("<span>" + "JDBM拉单出错:" + order.genOrderError.Replace("SKUERROR", ""));
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("京东订单号:" + order.deal_code);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("订单详细:" + order.Remark);
                        sbEmail.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID_Fater, "C"), "JDBM拉单出错", sbEmail.ToString());
                        continue;
                    }
                    else if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {

                        //check if order id already exist using JDBM order id
                        string orderIdInternal = OrderManager.Instance.GetGenedOrderID(JDBMSetting.UNION_MALL_ID_Fater, order.deal_code);
                        // A second existence check uses the deal_code returned in the detail
                        // response rather than the listed code. Only if this is also empty is a
                        // new internal ID generated.
                        if (string.IsNullOrEmpty(orderIdInternal))
                        {
                            string gededNewId = OrderManager.Instance.GenNewUnionMallOrderID();

                            Log("JDBM拉单开始:" + gededNewId + ":" + order.deal_code);
                            Debug.Print(gededNewId);
                            // The order is saved under the new ID with UNION_MALL_ID. SFROM is
                            // then written separately, so an exception from SaveOrder leaves no
                            // SFROM behind.
                            this.MyController.SaveOrder(order, gededNewId, JDBMSetting.UNION_MALL_ID);

                            OrderManager.Instance.SaveOrderPropertye(gededNewId, "SFROM", JDBMSetting.UNION_MALL_ID);

                            // Cash-on-delivery orders get ORCOD = "Y" and a process-log entry that
                            // tells staff which printer to use. Both Completed and ReCompleted
                            // later rely on ORCOD to keep these orders out of automatic shipment.
                            if (order.IsCod)
                            {
                                OrderManager.Instance.SaveOrderPropertye(gededNewId, "ORCOD", "Y");
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", gededNewId, "京东BM货到付款订单,请使用专用打印机", "系统拉单", "Y");
                            }
                            Log("JDBM拉单完成:" + gededNewId + ":" + order.deal_code);
                        }
                        else
                        {
                            // For an order that already exists, ORCOD and SFROM are only filled in
                            // when they are missing, so values already set on the internal order
                            // are never overwritten here.
                            if (order.IsCod)
                            {
                                String _iscod = UMOrderBLL.Instance.GetOrderProperty(orderIdInternal, "ORCOD");
                                if (String.IsNullOrEmpty(_iscod))
                                {
                                    OrderManager.Instance.SaveOrderPropertye(orderIdInternal, "ORCOD", "Y");
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderIdInternal, "京东BM货到付款订单,请使用专用打印机", "系统拉单", "Y");
                                }
                            }
                            var ordr = UMOrderBLL.Instance.GetOrderProperty(orderIdInternal, "SFROM");
                            if (string.IsNullOrEmpty(ordr))
                            {
                                OrderManager.Instance.SaveOrderPropertye(orderIdInternal, "SFROM", JDBMSetting.UNION_MALL_ID);
                            }

                        }
                    }
                    else
                    {
                        // Reached for non-SKU errors, such as the "订单可能被锁定" text set by
                        // DownLoadOrderDetail, and also for an error-free order with an empty item
                        // list, in which case the logged message ends with nothing after the
                        // colon.
                        Log("JDBM调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    }

                    // Runs after every branch above, including the error branches. The empty-ORCOD
                    // check keeps it from writing the mark or the process-log entry a second time
                    // for an order that was just saved or updated.
                    if (order.IsCod)
                    {
                        string gededNewId = OrderManager.Instance.GetGenedOrderID(JDBMSetting.UNION_MALL_ID_Fater, order.deal_code);
                        String _iscod = UMOrderBLL.Instance.GetOrderProperty(gededNewId, "ORCOD");
                        if (String.IsNullOrEmpty(_iscod))
                        {
                            OrderManager.Instance.SaveOrderPropertye(gededNewId, "ORCOD", "Y");
                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", gededNewId, "京东BM货到付款订单,请使用专用打印机", "系统拉单", "Y");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, for example from JSON parsing or decimal.Parse inside the
                    // detail download, is logged with the "F" flag and only that deal code is
                    // abandoned.
                    Log(ex.Message, "F");
                    continue;
                }
            }
            Log("JDBM拉单程序结束:");
        }

        /// <summary>
        /// 搜索订单
        /// Gets order details according to the order id
        /// </summary>
        /// <returns></returns>
        public List<Order> DownLoadSearchOrdersII()
        {
            // Builds full Order objects for every order awaiting stock-out. Each listed order
            // costs two more calls: print data for the ship area, then DownloadNewOrderII for
            // details.
            List<Order> res = new List<Order>();
            string method = JDBMSetting.Mothed.OrderList.Name;
            string optionals = "vender_id,order_id,pay_type,order_start_time";
            string orderState = "WAIT_SELLER_STOCK_OUT";
            string pageCount = "1";
            string pageSize = "100";
            // Empty start_date and end_date send no date window, so the state filter alone selects
            // the orders.
            String jsonParam = "{\"end_date\":\"\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

            int iTotal = 1;

            #region 获取信息
            if (!outputJson.Contains("error_response"))
            {
                JObject dataParm = (JObject)JObject.Parse(outputJson)["order_search_response"];
                if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
                {

                    JObject order_search = (JObject)dataParm["order_search"];
                    if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                    {
                        // The page count is order_total / 100 + 1 with integer division. For
                        // example 250 gives 3 pages and 200 also gives 3, the last of which comes
                        // back empty or null and is handled in the page loop.
                        iTotal = int.Parse(Tools.Instance.Analysis(order_search["order_total"].ToString())) / 100 + 1;
                        JArray order_info_list = (JArray)order_search["order_info_list"];
                        for (int j = 0; j < order_info_list.Count; j++)
                        {

                            Order order = new Order();
                            string dealCode = Tools.Instance.Analysis((string)order_info_list[j]["order_id"]);//订单号
                            string pay_type = Tools.Instance.Analysis((string)order_info_list[j]["pay_type"]);
                            string create_time = Tools.Instance.Analysis((string)order_info_list[j]["order_start_time"]);
                            // method and jsonParam are reused for the print-data call. The page
                            // loop below resets method to the list call before each request, so
                            // this reuse does not leak into later list requests.
                            method = "360buy.order.print.data.get";
                            jsonParam = "{\"order_id\":\"" + dealCode + "\"}";
                            strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
                            jdbmapi.invokeApi(strapiLink, ref outputJson, true);
                            if (!outputJson.Contains("error_response"))
                            {
                                dataParm = (JObject)JObject.Parse(outputJson)["order_printdata_response"]["order_printdata"];
                                // The ship area is cky2_name with the "LBP-" prefix and any double
                                // quotes removed.
                                string shipArea = dataParm["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");

                                order.deal_code = dealCode;
                                order.create_time = create_time;
                                // pay_time and buyerRemark are placeholders at this point.
                                // DownloadNewOrderII overwrites both whenever the detail response
                                // has code "0" and a non-empty orderInfo.
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = pay_type;
                                order.shiparea = shipArea;
                                order = DownloadNewOrderII(order);
                                res.Add(order);
                            }
                            else
                            {
                                // Orders whose print data fails are left out of the result, and
                                // the error's zh_desc is mailed through SendMail.
                                SendMail(outputJson);
                            }
                        }
                    }
                }
            }

            #endregion

            // Page 1 was handled above, so this loop requests pages 2 through iTotal with the same
            // filter.
            if (iTotal > 1)
            {
                for (int i = 2; i <= iTotal; i++)
                {
                    method = JDBMSetting.Mothed.OrderList.Name;
                    pageCount = i.ToString();
                    jsonParam = "{\"end_date\":\"\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
                    jdbmapi.invokeApi(strapiLink, ref outputJson, true);
                    #region 获取信息
                    if (!outputJson.Contains("error_response"))
                    {
                        JObject dataParm = (JObject)JObject.Parse(outputJson)["order_search_response"];
                        // Stops the page loop as soon as a page response has no
                        // order_search_response, which the shown code treats as having passed the
                        // last page.
                        if (dataParm == null)
                        {
                            //当第二页开始获取数据超过了最大的页数将会获取一个NULL对象，需要直接跳出循
                            break;
                        }
                        if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
                        {
                            JObject order_search = (JObject)dataParm["order_search"];
                            if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                            {
                                JArray order_info_list = (JArray)order_search["order_info_list"];
                                for (int j = 0; j < order_info_list.Count; j++)
                                {

                                    Order order = new Order();
                                    string dealCode = Tools.Instance.Analysis((string)order_info_list[j]["order_id"]);//订单号
                                    string pay_type = Tools.Instance.Analysis((string)order_info_list[j]["pay_type"]);

                                    string create_time = Tools.Instance.Analysis((string)order_info_list[j]["order_start_time"]);

                                    method = "360buy.order.print.data.get";
                                    jsonParam = "{\"order_id\":\"" + dealCode + "\"}";
                                    strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
                                    jdbmapi.invokeApi(strapiLink, ref outputJson, true);
                                    if (!outputJson.Contains("error_response"))
                                    {
                                        dataParm = (JObject)JObject.Parse(outputJson)["order_printdata_response"]["order_printdata"];
                                        string shipArea = dataParm["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");

                                        order.deal_code = dealCode;
                                        order.create_time = create_time;
                                        order.pay_time = System.DateTime.Now.ToString();
                                        order.buyerRemark = pay_type;
                                        order.shiparea = shipArea;
                                        order = DownloadNewOrderII(order);
                                        res.Add(order);
                                    }
                                    else
                                    {
                                        SendMail(outputJson);
                                    }

                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            return res;
        }

        /// <summary>
        /// 搜索订单
        /// Gets order ids and end times according to the order state
        /// </summary>
        /// <returns></returns>
        public List<Order> DownLoadSearchOrdersII_DEALCODE(string stat = "WAIT_SELLER_STOCK_OUT", string starttime = "", string enddate = "")
        {
            // Returns light Order objects that carry only deal_code and end_time. No detail or
            // print-data calls are made, which keeps this cheap for ReCompleted and
            // DownloadEndTime.
            List<Order> res = new List<Order>();
            string method = JDBMSetting.Mothed.OrderList.Name;
            string optionals = "vender_id,order_id,pay_type,order_start_time,order_end_time,order_state,order_state_remark";

            string orderState = stat;
            string pageCount = "1";
            string pageSize = "100";
            string jsonParam = "";
            // For the default state no date window is sent. Any other state sends the supplied
            // starttime and enddate strings as-is, and an empty string there means an empty window
            // value.
            if (stat == "WAIT_SELLER_STOCK_OUT")
                jsonParam = "{\"end_date\":\"\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            else
                jsonParam = "{\"start_date\":\"" + starttime + "\",\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\"}";

            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

            int iTotal = 1;

            #region 获取信息
            if (!outputJson.Contains("error_response"))
            {
                JObject dataParm = (JObject)JObject.Parse(outputJson)["order_search_response"];
                if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
                {
                    JObject order_search = (JObject)dataParm["order_search"];
                    if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                    {
                        // Same page arithmetic as the other list calls: order_total / 100 + 1, so
                        // 99 orders give 1 page and 100 give 2.
                        iTotal = int.Parse(Tools.Instance.Analysis(order_search["order_total"].ToString())) / 100 + 1;
                        JArray order_info_list = (JArray)order_search["order_info_list"];
                        for (int j = 0; j < order_info_list.Count; j++)
                        {

                            Order order = new Order();
                            string dealCode = Tools.Instance.Analysis((string)order_info_list[j]["order_id"]);//订单号
                            string pay_type = Tools.Instance.Analysis((string)order_info_list[j]["pay_type"]);
                            string create_time = Tools.Instance.Analysis((string)order_info_list[j]["order_start_time"]);
                            string end_time = Tools.Instance.Analysis((string)order_info_list[j]["order_end_time"]);
                            // Rebuilds the time as the first ten characters, a space, and whatever
                            // remains once those ten characters are removed. This puts a space
                            // between the date and the time part of the value.
                            end_time = SystemFunction.Left(end_time, 10) + " " + end_time.Replace(SystemFunction.Left(end_time, 10), "");
                            order.end_time = end_time.ToString();
                            order.deal_code = dealCode;
                            res.Add(order);
                        }
                    }
                }

            }
            else
            {
                // A failed first page is mailed, but iTotal stays 1, so no further pages are
                // requested and an empty list is returned.
                SendMail(outputJson);
            }

            #endregion

            if (iTotal > 1)
            {
                for (int i = 2; i <= iTotal; i++)
                {
                    method = JDBMSetting.Mothed.OrderList.Name;
                    pageCount = i.ToString();
                    if (stat == "WAIT_SELLER_STOCK_OUT")
                        jsonParam = "{\"end_date\":\"\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    else
                        jsonParam = "{\"start_date\":\"" + starttime + "\",\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\"}";

                    strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
                    jdbmapi.invokeApi(strapiLink, ref outputJson, true);
                    #region 获取信息
                    if (!outputJson.Contains("error_response"))
                    {
                        JObject dataParm = (JObject)JObject.Parse(outputJson)["order_search_response"];
                        // Stops the page loop as soon as a page comes back without
                        // order_search_response.
                        if (dataParm == null)
                        {
                            //当第二页开始获取数据超过了最大的页数将会获取一个NULL对象，需要直接跳出循
                            break;
                        }
                        if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
                        {
                            JObject order_search = (JObject)dataParm["order_search"];
                            if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                            {
                                JArray order_info_list = (JArray)order_search["order_info_list"];
                                for (int j = 0; j < order_info_list.Count; j++)
                                {

                                    Order order = new Order();
                                    string dealCode = Tools.Instance.Analysis((string)order_info_list[j]["order_id"]);//订单号
                                    string pay_type = Tools.Instance.Analysis((string)order_info_list[j]["pay_type"]);

                                    string create_time = Tools.Instance.Analysis((string)order_info_list[j]["order_start_time"]);
                                    string end_time = Tools.Instance.Analysis((string)order_info_list[j]["order_end_time"]);
                                    end_time = SystemFunction.Left(end_time, 10) + " " + end_time.Replace(SystemFunction.Left(end_time, 10), "");
                                    order.end_time = end_time.ToString();
                                    order.deal_code = dealCode;

                                    res.Add(order);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failure on a later page is mailed and the loop carries on with the
                        // next page, so the result may be missing only that page's orders.
                        SendMail(outputJson);
                    }

                    #endregion
                }
            }
            return res;
        }

        /// <summary>
        /// 取退货订单
        /// </summary>
        /// <returns></returns>
        public void GetReturnOrder()
        {
            // The connection string for the return-follow stored procedure comes from
            // Tools.tiger13eshopconn.
            string oraString = Tools.tiger13eshopconn;
            string method = "360buy.after.search";
            string optionals = "return_item_list";

            string pageCount = "1";
            // Return searches use pages of 10, unlike the order list calls, which use 100; the
            // page arithmetic below divides by the same 10.
            string pageSize = "10";
            String jsonParam = "{\"select_fields\":\"" + optionals + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\"}";
            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

            int iTotal = 0;

            #region 获取信息
            if (!outputJson.Contains("error_response"))
            {
                JObject dataParm = (JObject)JObject.Parse(outputJson)["after_search_response"]["after"];
                // total_num 25 gives 25 / 10 + 1 = 3, so pages 1 to 3 are fetched. Page 1 is
                // requested again inside the loop, because the first call only reads the total.
                iTotal = int.Parse(Tools.Instance.Analysis(dataParm["total_num"].ToString())) / 10 + 1;
                for (int i = 0; i < iTotal; i++)
                {
                    pageCount = (i + 1).ToString();
                    jsonParam = "{\"select_fields\":\"" + optionals + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\"}";
                    strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
                    // outputJson is reset before each page, so a failed call cannot leave the
                    // previous page's text to be parsed again.
                    outputJson = String.Empty;
                    jdbmapi.invokeApi(strapiLink, ref outputJson, true);
                    if (!outputJson.Contains("error_response"))
                    {
                        dataParm = (JObject)JObject.Parse(outputJson)["after_search_response"]["after"];
                        JArray return_infos = (JArray)dataParm["return_infos"];
                        for (int j = 0; j < return_infos.Count; j++)
                        {
                            // return_item_list is turned back into text and parsed again as its
                            // own JArray before its items are read.
                            JArray return_item_list = JArray.Parse(return_infos[j]["return_item_list"].ToString());
                            for (int k = 0; k < return_item_list.Count; k++)
                            {
                                string order_id = Tools.Instance.Analysis((string)return_item_list[k]["order_id"]);
                                string attachment_code = Tools.Instance.Analysis((string)return_item_list[k]["attachment_code"]);
                                // Each returned item's order_id and attachment_code go to
                                // es_office_order_InsertJDExchangeFollow. Single quotes are
                                // doubled and null values become empty strings before they are
                                // placed in the command text.
                                DBClient.GetDBData("es_office_order_InsertJDExchangeFollow '" + (order_id ?? "").Replace("'", "''") + "','" + (attachment_code ?? "").Replace("'", "''") + "'", oraString);
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 根据订单编号，获取详细信息返回Order
        /// </summary>
        /// <param name="iorder"></param>
        /// <returns></returns>
        public Order DownloadNewOrderII(Order iorder)
        {
            // The caller's instance is filled in place and returned, so the caller's deal_code,
            // shiparea and any earlier fields persist unless they are overwritten below.
            Order order = iorder;
            string method = JDBMSetting.Mothed.Order.Name;
            string orderState = "WAIT_SELLER_STOCK_OUT";
            string optionals = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,pin,return_order,payment_confirm_time";
            // The detail request asks for the WAIT_SELLER_STOCK_OUT state together with a long
            // field list, which includes consignee, items, coupons and payment_confirm_time.
            String jsonParam = "{\"optional_fields\":\"" + optionals + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + orderState + "\"}";
            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

            #region 获取信息
            // The text is parsed without first checking for "error_response". When
            // order_get_response is missing, the following dataParm["code"] access throws, and
            // that reaches the caller.
            JObject dataParm = (JObject)JObject.Parse(outputJson)["order_get_response"];
            if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
            {

                JObject dataParm2 = (JObject)dataParm["order"];
                if (Tools.Instance.Analysis(dataParm2["orderInfo"].ToString()) != string.Empty)
                {
                    JObject orderInfo = (JObject)dataParm2["orderInfo"];
                    JObject consignee_info = (JObject)orderInfo["consignee_info"];
                    JArray item_info_list = (JArray)orderInfo["item_info_list"];
                    JArray coupon_detail_list = (JArray)orderInfo["coupon_detail_list"];

                    StringBuilder sbDetail = new StringBuilder();
                    string vender_idInside = (string)orderInfo["vender_id"];
                    string deal_code = (string)orderInfo["order_id"];
                    string dealStatus = (string)orderInfo["order_state"];
                    string dealPayType = (string)orderInfo["pay_type"];
                    string bDeliveryType = (string)orderInfo["delivery_type"];   //配送类型
                    // All amounts are parsed with decimal.Parse, so a missing or non-numeric field
                    // throws and aborts the whole order.
                    decimal totalCash = decimal.Parse((string)orderInfo["order_total_price"]);//商品总额
                    decimal order_payment = decimal.Parse((string)orderInfo["order_payment"]);//订单支付金额
                    decimal order_seller_price = decimal.Parse((string)orderInfo["order_seller_price"]);//订单金额 实际要支付的金额
                    decimal freight = decimal.Parse((string)orderInfo["freight_price"]);//订单运费
                    decimal seller_discount = decimal.Parse((string)orderInfo["seller_discount"]);//商家优惠金额
                    string MallOrderStatus = (string)orderInfo["order_state_remark"];//商城订单状态备注
                    string invoice_info = (string)orderInfo["invoice_info"];//是否开发票
                    string invo_titleInside = "";
                    // Finds the first ';'-separated part that contains the title label and takes
                    // the text after its first ':'. For "类型:普通;发票抬头:个人" the title becomes "个人"; a
                    // part with no colon instead keeps its text with the label removed.
                    if (invoice_info.Contains("发票抬头"))
                    {
                        var _invs = invoice_info.Split(';');
                        for (int i = 0; i < _invs.Length; i++)
                        {
                            if (_invs[i].Contains("发票抬头"))
                            {
                                var _inv = _invs[i].Split(':');
                                if (_inv.Length > 1)
                                {
                                    invo_titleInside = _inv[1];
                                    break;
                                }
                                invo_titleInside = _invs[i].Replace("发票抬头", "");
                                break;
                            }
                        }
                    }
                    string buyerRemarkInside = (string)orderInfo["order_remark"];//备注
                    string create_time = (string)orderInfo["order_start_time"];//订单生成时间
                    string end_time = (string)orderInfo["order_end_time"];//订单完成时间
                    create_time = SystemFunction.Left(create_time, 10) + " " + create_time.Replace(SystemFunction.Left(create_time, 10), "");
                    string pay_time = (string)orderInfo["payment_confirm_time"];//订单支付时间时间
                    pay_time = SystemFunction.Left(pay_time, 10) + " " + pay_time.Replace(SystemFunction.Left(pay_time, 10), "");
                    string province = (string)consignee_info["province"];//收货地址

                    string province_i = string.Empty;
                    string city_i = string.Empty;
                    // For the four listed municipalities the province and city fields are used
                    // directly. Elsewhere everything shifts one level down, so the city is stored
                    // as province and the county as city.
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        province_i = (string)consignee_info["province"];//收货地址
                        city_i = (string)consignee_info["city"];//收货地址
                    }
                    else
                    {
                        province_i = (string)consignee_info["city"];//收货地址
                        city_i = (string)consignee_info["county"];//收货地址
                    }
                    Trace.WriteLine("JDctiy:" + city_i);
                    string fullname = (string)consignee_info["fullname"];//收货地址fullname
                    string telephone = (string)consignee_info["telephone"];//收货地址telephone
                    string mobile = (string)consignee_info["mobile"];//收货地址mobile
                    string full_address = (string)consignee_info["full_address"];//收货地址full_address

                    #region 截取京东回复的改单标记，此订单为修改订单
                    bool isRepair = false;
                    // The three repair patterns are tried in order and the first match wins. Group
                    // 1 becomes rtnID and group 2 becomes rtnOLDID, both with colons removed.
                    Match firstMatch = repairJava.Match(buyerRemarkInside, 0);
                    if (firstMatch.Success)
                    {
                        isRepair = true;
                        order.rtnID = firstMatch.Groups[1].Value.Replace(":", "");
                        //订单退换货原订单号上限10位
                        order.rtnOLDID = firstMatch.Groups[2].Value.Replace(":", "");
                        // For example, a remark of "返修号:55#x#原订单号:123456789012" yields rtnID "55"
                        // and rtnOLDID "1234567890", cut to its first ten characters.
                        if (order.rtnOLDID.Length > 10)
                            order.rtnOLDID = order.rtnOLDID.Substring(0, 10);
                    }

                    if (!isRepair)
                    {
                        firstMatch = repairJava1.Match(buyerRemarkInside, 0);
                        if (firstMatch.Success)
                        {
                            isRepair = true;
                            order.rtnID = firstMatch.Groups[1].Value.Replace(":", "");
                            //订单退换货原订单号上限10位
                            order.rtnOLDID = firstMatch.Groups[2].Value.Replace(":", "");
                            if (order.rtnOLDID.Length > 10)
                                order.rtnOLDID = order.rtnOLDID.Substring(0, 10);
                        }
                    }

                    if (!isRepair)
                    {
                        firstMatch = repairJava3.Match(buyerRemarkInside, 0);
                        if (firstMatch.Success)
                        {
                            isRepair = true;
                            order.rtnID = firstMatch.Groups[1].Value.Replace(":", "");
                            //订单退换货原订单号上限10位
                            order.rtnOLDID = firstMatch.Groups[2].Value.Replace(":", "");
                            if (order.rtnOLDID.Length > 10)
                                order.rtnOLDID = order.rtnOLDID.Substring(0, 10);
                        }
                    }

                    DataTable dtOldOrder = new DataTable();
                    if (isRepair)
                    {
                        // Only fetched for repair orders, using the shortened original order
                        // number.
                        dtOldOrder = UMOrderBLL.Instance.GetOriginalOrderDetail(order.rtnOLDID);
                    }

                    #endregion

                    #region 优惠券
                    List<JDBMSetting.coupon> couponList = new List<JDBMSetting.coupon>();
                    for (int i = 0; i < coupon_detail_list.Count; i++)
                    {
                        // Coupon entries without an order_id are ignored; each remaining one
                        // starts unused.
                        if (string.IsNullOrEmpty(Tools.Instance.Analysis((string)coupon_detail_list[i]["order_id"])))
                            continue;
                        couponList.Add(new JDBMSetting.coupon(
                            Tools.Instance.Analysis((string)coupon_detail_list[i]["order_id"]),
                            Tools.Instance.Analysis((string)coupon_detail_list[i]["sku_id"]),
                            Tools.Instance.Analysis((string)coupon_detail_list[i]["coupon_type"]),
                            decimal.Parse(Tools.Instance.Analysis((string)coupon_detail_list[i]["coupon_price"]))));
                    }

                    #endregion

                    decimal actuallyCashInside = 0;
                    decimal cuponfeeInside = 0;

                    for (int i = 0; i < item_info_list.Count; i++)
                    {
                        string itemId = Tools.Instance.Analysis((string)item_info_list[i]["sku_id"]);
                        string warehouse_code = Tools.Instance.Analysis((string)item_info_list[i]["ware_id"]);//京东仓库编码
                        decimal price = decimal.Parse(Tools.Instance.Analysis((string)item_info_list[i]["jd_price"]));
                        string name = Tools.Instance.Analysis((string)item_info_list[i]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)item_info_list[i]["product_no"]);//商品货号  服装为品牌款号  其他类型取京东统一商品编码
                        int point = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["gift_point"]));//赠送该商品积分
                        string skun = Tools.Instance.Analysis((string)item_info_list[i]["outer_sku_id"]);//副sku
                        if (string.IsNullOrEmpty(skun))
                        {
                            skun = GetSkun(name, itemId);
                        }
                        int itemCount = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["item_total"]));
                        //解析优惠券
                        decimal feeThis = 0;//单品优惠总额

                        decimal fee = 0;
                        // Each item line claims at most one coupon: the first unused coupon whose
                        // SkuID equals this item's sku_id. Marking it used stops a second line
                        // with the same SKU from taking the same coupon again.
                        for (int j = 0; j < couponList.Count; j++)
                        {
                            if (couponList[j].IsUsed)
                                continue;
                            if (couponList[j].SkuID == itemId)
                            {
                                fee = couponList[j].Price;
                                //订单优惠不能拆开一个订单中不同商品的优惠券
                                couponList[j].IsUsed = true;
                                break;
                            }
                        }
                        // The full coupon amount is added to cuponfeeInside before it is spread
                        // across units. It is added even for lines that are later skipped because
                        // of a SKU error.
                        cuponfeeInside += fee;
                        // The coupon is spread per unit. For example, a price of 100, a coupon of
                        // 30 and a count of 3 give a fee of 10, an item price of 90 and 270 added
                        // to actuallyCashInside.
                        fee = fee / itemCount;
                        if (string.IsNullOrEmpty(skun))
                        {
                            // The error is set but the loop continues, so other items may still be
                            // added. importOrder still rejects the whole order because the text
                            // contains "SKUERROR"; a later failing line overwrites the message of
                            // an earlier one.
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID" + itemId + ",在商品对应表中无法辨别到SKUN";
                            continue;
                        }

                        if (isRepair)
                        {
                            bool orIsNOExist = false;
                            // Exchange orders take their price from GetExchangePrice, keyed by the
                            // original order, deal code, SKUN and quantity, instead of from
                            // jd_price less coupon.
                            decimal priceEx = UMOrderBLL.Instance.GetExchangePrice(order.rtnOLDID, order.deal_code, skun, itemCount, ref orIsNOExist);
                            // A zero price is accepted only when orIsNOExist comes back true. A
                            // zero price without it sets an error that also contains "SKUERROR",
                            // so importOrder treats it like a SKU failure.
                            if (priceEx == 0 && !orIsNOExist)
                            {
                                //如果价格是0 并且没有找到记录
                                order.genOrderError = "退换货订单,SKUERROR 辨别不到京东商品ID价格" + itemId + ",ID " + "</br>原订单号:" + order.rtnOLDID;
                                continue;
                            }
                            else
                            {
                                order.item_list.Add(new OrderItem(skun, point, priceEx, itemCount, name, warehouse_code));
                                actuallyCashInside += (decimal)itemCount * priceEx;
                            }
                        }
                        else
                        {
                            // Normal orders store the per-unit price after coupon, and the running
                            // total adds count × that price.
                            order.item_list.Add(new OrderItem(skun, point, price - fee, itemCount, name, warehouse_code));
                            actuallyCashInside += (decimal)itemCount * (price - fee);
                        }
                        sbDetail.AppendLine("</br> 商品名称 " + name + "</br> 商品价格 " + price + "</br> 优惠金额 " + fee + "</br> 商品数量 " + itemCount);
                    }

                    // The HTML detail, meaning the item lines plus this summary, ends up in
                    // order.Remark and is what importOrder mails when a SKU error occurs.
                    sbDetail.AppendLine("</br> 商品总金额： " + totalCash + "</br> 运费：" + freight + "</br> 优惠：" + cuponfeeInside + "</br> 订单支付金额：" + actuallyCashInside);
                    sbDetail.AppendLine("</br> 收货地址：" + full_address);
                    sbDetail.AppendLine("</br> 电话：" + telephone);
                    sbDetail.AppendLine("</br> 手机：" + mobile);
                    sbDetail.AppendLine("</br> 发票：" + invoice_info);

                    order.deal_code = deal_code;
                    order.create_time = create_time;
                    order.pay_time = pay_time;
                    // buyerRemark is rebuilt from the marketplace remark and the pay type,
                    // replacing any placeholder set by the caller.
                    order.buyerRemark = "京东订单备注: " + buyerRemarkInside + " 支付方式：" + dealPayType;
                    order.MallOrderStatus = MallOrderStatus;
                    order.invoice_info = invoice_info;
                    order.invo_title = invo_titleInside;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        // buyer_uin is built from the mobile number when there is one; otherwise a
                        // fixed shared value is used.
                        order.buyer_uin = mobile + "@buyer.example";
                    }
                    else
                    {
                        order.buyer_uin = "jdbuyer@shop.example";
                    }

                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    // Freight is always stored as 0, and district repeats the city value; the
                    // postcode is a fixed string.
                    order.freight = 0;
                    order.city = city_i;
                    order.district = city_i;
                    order.province = province_i;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = sbDetail.ToString();

                    // Exchange orders, those with a non-empty rtnID, take the sum computed from
                    // exchange prices as their total. Other orders use order_seller_price and put
                    // the remaining discount into cuponfee.
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = actuallyCashInside;
                    }
                    else
                    {
                        // For example, a goods total of 500, a seller price of 420 and coupons of
                        // 30 give cuponfee = 500 − 420 − 30 = 50 and totalCash = 420.
                        order.cuponfee = totalCash - order_seller_price - cuponfeeInside;
                        order.totalCash = order_seller_price;// 实际支付
                    }

                    // Any pay type containing "货到付款" marks the order as cash on delivery. Its pay
                    // time becomes the current local time, because no payment confirmation exists
                    // yet.
                    if (dealPayType.Contains("货到付款"))
                    {
                        order.IsCod = true;
                        order.dealPayTypeDesc = "货到付款";
                        order.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }

                    if (order.pay_time == "0001-01-01 00:00:00")
                    {
                    }
                }
            }

            #endregion
            return order;
        }

        /// <summary>
        /// 根据订单编号，获取详细信息返回Order
        /// </summary>
        /// <param name="iorder"></param>
        /// <returns></returns>
        public Order DownloadNewOrderII_stat(Order iorder)
        {
            // A lighter detail call that sends an empty order_state and copies only the remote
            // state and its remark into order_stat and order_stat_mark.
            Order order = iorder;
            string method = JDBMSetting.Mothed.Order.Name;
            string orderState = "";
            string optionals = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            String jsonParam = "{\"optional_fields\":\"" + optionals + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + orderState + "\"}";
            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

            #region 获取信息
            // As in DownloadNewOrderII, no "error_response" check is made before the response is
            // navigated.
            JObject dataParm = (JObject)JObject.Parse(outputJson)["order_get_response"];
            if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
            {

                JObject dataParm2 = (JObject)dataParm["order"];
                if (Tools.Instance.Analysis(dataParm2["orderInfo"].ToString()) != string.Empty)
                {
                    JObject orderInfo = (JObject)dataParm2["orderInfo"];
                    StringBuilder sbDetail = new StringBuilder();
                    string vender_idInside = (string)orderInfo["vender_id"];
                    string deal_code = (string)orderInfo["order_id"];

                    string dealStatus = (string)orderInfo["order_state"];
                    string MallOrderStatus = (string)orderInfo["order_state_remark"];//商城订单状态备注
                    string create_time = (string)orderInfo["order_start_time"];//订单生成时间
                    create_time = SystemFunction.Left(create_time, 10) + " " + create_time.Replace(SystemFunction.Left(create_time, 10), "");

                    order.order_stat = dealStatus;
                    order.order_stat_mark = MallOrderStatus;
                }

            }

            #endregion
            return order;
        }

        /// <summary>
        /// 下载订单表
        /// </summary>
        /// <returns></returns>
        public List<string> DownLoadOrdersList()
        {
            // Returns only the deal codes of orders awaiting stock-out, in page order. importOrder
            // uses this list to decide which orders need a detail download.
            List<string> res = new List<string>();
            string method = JDBMSetting.Mothed.OrderList.Name;
            string optionals = "vender_id,order_id,pay_type,order_start_time";
            string orderState = "WAIT_SELLER_STOCK_OUT";
            string pageCount = "1";
            string pageSize = "100";
            String jsonParam = "{\"end_date\":\"\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";

            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

            int iTotal = 1;

            #region 获取信息
            if (!outputJson.Contains("error_response"))
            {
                JObject dataParm = (JObject)JObject.Parse(outputJson)["order_search_response"];
                if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
                {

                    JObject order_search = (JObject)dataParm["order_search"];
                    if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                    {
                        iTotal = int.Parse(Tools.Instance.Analysis(order_search["order_total"].ToString())) / 100 + 1;
                        JArray order_info_list = (JArray)order_search["order_info_list"];
                        for (int j = 0; j < order_info_list.Count; j++)
                        {
                            string dealCode = Tools.Instance.Analysis((string)order_info_list[j]["order_id"]);//订单号
                            res.Add(dealCode);
                        }
                    }
                }
            }
            else
            {
                // A failed first page is mailed and leaves iTotal at 1, so an empty list is
                // returned.
                SendMail(outputJson);
            }

            #endregion

            if (iTotal > 1)
            {
                for (int i = 2; i <= iTotal; i++)
                {
                    method = JDBMSetting.Mothed.OrderList.Name;
                    pageCount = i.ToString();
                    jsonParam = "{\"end_date\":\"\",\"optional_fields\":\"" + optionals + "\",\"order_state\":\"" + orderState + "\",\"page\":\"" + pageCount + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";

                    strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
                    jdbmapi.invokeApi(strapiLink, ref outputJson, true);
                    #region 获取信息
                    if (!outputJson.Contains("error_response"))
                    {
                        JObject dataParm = (JObject)JObject.Parse(outputJson)["order_search_response"];
                        // Stops the page loop as soon as a page comes back without
                        // order_search_response.
                        if (dataParm == null)
                        {
                            //当第二页开始获取数据超过了最大的页数将会获取一个NULL对象，需要直接跳出循
                            break;
                        }
                        if (Tools.Instance.Analysis(dataParm["code"].ToString()) == "0")
                        {
                            JObject order_search = (JObject)dataParm["order_search"];
                            if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                            {
                                // Unlike the other list methods, iTotal is recomputed from each
                                // page's order_total, so the loop bound follows the latest total
                                // reported during paging.
                                iTotal = int.Parse(Tools.Instance.Analysis(order_search["order_total"].ToString())) / 100 + 1;
                                JArray order_info_list = (JArray)order_search["order_info_list"];
                                for (int j = 0; j < order_info_list.Count; j++)
                                {
                                    string dealCode = Tools.Instance.Analysis((string)order_info_list[j]["order_id"]);//订单号
                                    res.Add(dealCode);
                                }
                            }
                        }
                    }
                    else
                    {
                        SendMail(outputJson);
                    }
                    #endregion
                }
            }
            return res;
        }

        //根据订单号获取订单详细
        public Order DownLoadOrderDetail(string dealcode)
        {
            // Print data is fetched first for the ship area. Only when that succeeds is the full
            // detail downloaded into the same Order.
            Order order = new Order();
            string deal_code = dealcode;
            order.deal_code = dealcode;
            string outputJson = "";
            JDBMAPI jdbmapi = new JDBMAPI();

            string method = "360buy.order.print.data.get";
            string jsonParam = "{\"order_id\":\"" + deal_code + "\"}";
            string strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);
            if (!outputJson.Contains("error_response"))
            {
                JObject dataParm = (JObject)JObject.Parse(outputJson)["order_printdata_response"]["order_printdata"];
                string shipArea = dataParm["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");
                order.shiparea = shipArea;
                order = DownloadNewOrderII(order);
            }
            else
            {
                SendMail(outputJson);
                // A print-data failure leaves the order with no items and this error text.
                // importOrder then logs it as an API failure rather than mailing it as a SKU
                // failure.
                order.genOrderError = "订单可能被锁定";
            }



            return order;
        }
        #endregion

        #region 内部方法

        /// <summary>
        /// 发送错误邮件
        /// </summary>
        /// <param name="outputJson"></param>
        private void SendMail(string outputJson)
        {
            // Expects the text to contain an error_response object with a zh_desc field; every
            // caller invokes this only after finding "error_response" in the output.
            JObject errorParm = (JObject)JObject.Parse(outputJson)["error_response"];
            this.Log("JDBM下载订单出错:" + Tools.Instance.Analysis(errorParm["zh_desc"].ToString()), "F");

            StringBuilder sbEmail = new StringBuilder();
            sbEmail.AppendLine("<span>" + "JDBM下载订单出错:" + Tools.Instance.Analysis(errorParm["zh_desc"].ToString()));
            sbEmail.AppendLine("</span>");

            // Mail roles here are looked up with UNION_MALL_ID, whereas the other mails in this
            // class use UNION_MALL_ID_Fater.
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID, "C"), "JDBM拉单出错", sbEmail.ToString());
        }

        /// <summary>
        /// 取SKUN 如果没有就会添加
        /// </summary>
        /// <param name="itemName">商品名称</param>
        /// <param name="itemID">商城商品ID</param>
        /// <returns>商品SKUN</returns>
        private string GetSkun(string itemName, string itemID)
        {
            string styleID = string.Empty;
            string colorID = string.Empty;

            string nobodycolor = "99";
            string skun = string.Empty;
            // The first lookup uses UNION_MALL_ID. Only when it finds nothing does the code build
            // a style ID from the item name, register it, and look up again with
            // UNION_MALL_ID_Fater.
            skun = UMOrderBLL.Instance.GetSkunBySite(itemID, JDBMSetting.UNION_MALL_ID);
            if (string.IsNullOrEmpty(skun))
            {
                Match firstMatch = skunPattern.Match(itemName);
                if (firstMatch.Success)
                {
                    //京东商品名称取得的货号
                    styleID = firstMatch.Groups[1].Value == "" ? firstMatch.Groups[2].Value : firstMatch.Groups[1].Value;
                    if (!string.IsNullOrEmpty(styleID))
                    {
                        styleID = styleID + "001";
                    }
                }
                JDBMProduct iProduct = new JDBMProduct();

                // saveJDIDByStyle runs even when no pattern matched and styleID is still empty.
                // The second lookup's result is returned either way, and an empty result makes the
                // caller report a SKU error.
                iProduct.saveJDIDByStyle(styleID);

                skun = UMOrderBLL.Instance.GetSkunBySite(itemID, JDBMSetting.UNION_MALL_ID_Fater);
            }
            return skun;
        }

        /// <summary>
        /// 获取配送物流信息
        /// </summary>
        public void JDGENExpress()
        {

            // Calls the logistics lookup with an empty parameter string; the response text stays
            // in the local outputJson.
            string method = "360buy.delivery.logistics.get";
            string jsonParam = "";
            JDBMAPI jdbmapi = new JDBMAPI();
            var strapiLink = jdbmapi.GetUrlApi2(method, jsonParam);
            string outputJson = String.Empty;
            jdbmapi.invokeApi(strapiLink, ref outputJson, true);

        }

        #endregion

    }
}
