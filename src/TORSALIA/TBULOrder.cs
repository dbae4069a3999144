/*
 * Synchronizes orders between one Taobao-based union mall (the TBUL code) and the store's order
 * database. Trade lists and trade details come through the shared TaobaoClient sync client and the
 * Top API, are mapped into store Order objects by GetOrderTaobao, and are saved through
 * OrderController; the newer queue path reports results back with SaveProcessOrder. Download
 * drives the main cycle: SaveOrder handles the id list from UMOrderBLL, DownLoadTradeIDNew drains
 * the process-order queue for two statuses, and flagged trades are pulled during the first ten
 * minutes of each hour. Other entry points resend shipments, close orders and record refund states
 * through stored procedures. The public counters and processMsg are shared progress state that
 * several methods overwrite as they run.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using UnionMallBll;
using UnionMallSync.tmallsync;
namespace UnionMallSync.TORSALIA
{
    /// <summary>
    /// Besides the configuration and service singletons it calls, an instance holds the progress
    /// fields below and one lazily created OrderController, and that controller is reused by every
    /// save, ship and close call the instance makes.
    /// </summary>
    public class TBULOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Total of the current batch, set from the id-list size in SaveOrder and from TotalResults
        /// on the first page in GetOrderListTaobao; whichever ran last wins.
        /// </summary>
        public int orderCount = 0;

        /// <summary>
        /// Progress counter that this class only ever increments: once per trade id in SaveOrder
        /// and by the first page's trade count in GetOrderListTaobao. Repeated runs on the same
        /// instance keep adding to it.
        /// </summary>
        public int orderNow = 0;

        /// <summary>
        /// Sentinel value 99 means "use the SaveOrderSort app setting"; any other value replaces
        /// that setting in SaveOrder, e.g. 2 makes SaveOrder request sort 2 whatever the config
        /// says.
        /// </summary>
        public int defaultsort = 99;

        /// <summary>
        /// Latest progress or error text. Each assignment replaces the previous text, so it only
        /// ever shows the most recent step.
        /// </summary>
        public string processMsg = string.Empty;

        private int refundcount = 0;

        /// <summary>
        /// Backing field for MyController; stays null until the first access.
        /// </summary>
        private OrderController myController;

        /// <summary>
        /// Runs one pull cycle in a fixed order: the id-list download first, then the
        /// paid-awaiting-shipment queue, then the queue for the EMPTY status, and finally the
        /// hourly flagged-trade pass. Each step handles its own errors, so a failure in one step
        /// does not skip the next.
        /// </summary>
        public void Download()
        {
            string msg = string.Empty;

            SaveOrder();

            System.Diagnostics.Debug.Write("完成一次下载B单");

            // Drains the process-order queue for trades awaiting shipment; the call returns only
            // once the queue hands back an empty list.
            this.DownLoadTradeIDNew(Trade_Status.WAIT_SELLER_SEND_GOODS);

            // EMPTY is the default status of DownLoadTradeIDNew and is passed through unchanged to
            // GetProcessOrders.
            this.DownLoadTradeIDNew(Trade_Status.EMPTY);

            // 异常订单只拉过去1天
            if (System.DateTime.Now.Minute >= 0 && System.DateTime.Now.Minute < 10)
            {
                // The minute test limits this pass to runs that start in minutes 0 to 9 of an
                // hour, e.g. a run at 14:07 pulls flagged trades and one at 14:12 does not, which
                // keeps the 24-hour look-back from running on every cycle.
                DownLoadErrorOrder();

                System.Diagnostics.Debug.Write("完成一次拉异常订单");
            }

            if (!string.IsNullOrEmpty(msg)) Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL拉单错误信息", msg);
        }

        /// <summary>
        /// Ships one store order through OrderController.SendGood unless the order carries either
        /// return/exchange property, and logs the outcome with a tag that depends on the error
        /// text.
        /// </summary>
        public void Completed(string OrderID)
        {
            this.Log("TBUL发货程序开始:" + OrderID);

            bool bResult = false;

            string errMsg = string.Empty;

            string retsku = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");

            string roadr = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");

            // A non-empty RETUN or RORDR property marks the order as a return or exchange order,
            // and no shipment is attempted; the log then shows both values run together.
            if (!string.IsNullOrEmpty(retsku) || !string.IsNullOrEmpty(roadr))
            {
                this.Log("退换货单不执行发货:" + retsku + roadr);
            }
            else
            {
                // SendGood returns success as a bool and passes its error text back through errMsg
                // by reference, so errMsg stays empty on success.
                bResult = this.MyController.SendGood(OrderID, ref errMsg);

                if (bResult)
                {
                    this.Log("TBULOrder Completed(" + OrderID + ")执行成功!");
                }
                else
                {
                    // Errors whose text contains "重复发货" or "已经发货" (the goods were already shipped)
                    // are logged with tag "F". Every other failure is logged with tag "R", and its
                    // message says a resend will be attempted.
                    if (errMsg.Contains("重复发货") || errMsg.Contains("已经发货"))
                    {
                        this.Log("TBUL发货出错(" + OrderID + ") 错误信息：" + errMsg, "F");
                    }
                    else
                    {
                        this.Log("TBUL发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + errMsg, "R");
                    }
                }

                this.Log("TBUL发货程序结束:" + OrderID);
            }
        }

        /// <summary>
        /// Finds store orders in status B that have a CFROM property equal to TBUL, reads each
        /// one's CREFE property as the Taobao trade id, and closes the store order only when that
        /// trade has status TRADE_CLOSED_BY_TAOBAO.
        /// </summary>
        public void Cancel()
        {
            string connectionStr = Tools.tiger13eshopconn;
            // The join returns one row per CREFE property row of a matching order, pairing the
            // store order id (ohtxnt) with the Taobao trade id (oivalu). The nolock hints let the
            // read run without waiting on locks held by other writers.
            var ds = Tiger.Common.DBClient.GetDBData("select ohtxnt,oivalu from esordh(nolock),esordi(nolock) where ohstat='B' and ohtxnt=oitxnt and oiprop='CREFE' and exists(select * from esordi(nolock) where ohtxnt=oitxnt and oiprop='CFROM' and oivalu='TBUL')", connectionStr).Tables[0];
            if (ds != null || ds.Rows.Count > 0)
            {
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    // The store id is trimmed and upper-cased before it is logged and embedded
                    // into the close procedure call.
                    string eOrderID = ds.Rows[i]["ohtxnt"].ToString().Trim().ToUpper();
                    this.Log("TBUL取消官网订单程序开始:" + eOrderID);
                    string tbOrderID = string.Empty;

                    tbOrderID = ds.Rows[i]["oivalu"].ToString().Trim();

                    if (!string.IsNullOrEmpty(tbOrderID))
                    {
                        // 取订单详情
                        try
                        {
                            // A detail response flagged IsError is skipped without logging, and
                            // the loop moves on to the next row.
                            GetOrderDetailResponse response = TaobaoClient.Instance.SyncClient.GetOrderDetail(tbOrderID, TBULSetting.UNION_MALL_NAME);
                            if (response.IsError)
                            {
                                continue;
                            }

                            // The raw result text is parsed a second time as a TradeGetResponse.
                            // API-level errors found in it are logged with tag "F" and the row is
                            // skipped.
                            Top.Api.Response.TradeGetResponse responseString = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeGetResponse>(response.Result);
                            if (responseString.IsError)
                            {
                                this.Log(responseString.SubErrMsg, "F");
                                continue;
                            }

                            string status = responseString.Trade.Status.ToString().ToUpper();
                            this.Log("TBUL取消订单程序:订单状态:" + status);
                            // No other trade status changes anything; for example, a trade in
                            // WAIT_BUYER_PAY leaves its store order in status B.
                            if (status == "TRADE_CLOSED_BY_TAOBAO")
                            {
                                // SqlText doubles any single quote in the id before it is placed
                                // inside the quoted procedure argument.
                                Tiger.Common.DBClient.NonQuery("unionmall_order_taobao_closeEOorder '" + SqlText(eOrderID) + "'", connectionStr);
                                this.Log("TBUL关闭订单成功！订单:" + eOrderID);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are caught per row, so one failing trade is logged and
                            // the remaining rows are still processed.
                            this.Log(ex.ToString(), "F");
                            continue;
                        }
                    }
                }

                this.Log("TBUL取消官网订单程序结束!");
            }
        }

        /// <summary>
        /// Closes a single store order by id; all the work happens in CancelOrder.
        /// </summary>
        public void Cancel(string orderid)
        {
            CancelOrder(orderid);
        }

        public void Refund()
        {
        }

        /// <summary>
        /// Resends the shipment for every trade still awaiting shipment on Taobao whose store order
        /// is already marked Y and has an express number. This covers orders that shipped in the
        /// store but not on the marketplace. The bool returned by SendGood is not checked here.
        /// </summary>
        public void ClearSendGood()
        {
            // Clears the server-side order cache first, so the header reads below see current
            // store data rather than cached rows.
            OrderManager.Instance.RemoveAllOrderCache();

            // The window starts at 1980-01-01 and ends at today's date; GetTradeListTaoBaoByStatus
            // moves the end one day later, so trades created today are included.
            List<string> idlist = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), System.DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);

            foreach (string tid in idlist)
            {
                string eOrderID = OrderManager.Instance.GetGenedOrderID("TBUL", tid);

                if (!string.IsNullOrEmpty(eOrderID))
                {
                    // The mapping lookup uses the literal mall code "TBUL"; trades with no mapped
                    // store id are skipped.
                    OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(eOrderID);

                    if (dt.Count > 0)
                    {
                        // The express number must be longer than five characters after trimming,
                        // e.g. "ABC123" (6 characters) qualifies and "12345" does not.
                        if (dt[0].Status == "Y" && dt[0].ExpressNo.Trim().Length > 5)
                        {
                            string message = string.Empty;

                            this.MyController.SendGood(eOrderID, ref message);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 执行订单结果的通知
        /// </summary>
        /// <param name="stat"></param>
        public void ReCompleted(string stat)
        {
            // 每次选择刷新后就清空服务器中的缓存订单数据，不影响本地COPY的订单数据及之前的读取
            OrderManager.Instance.RemoveAllOrderCache();

            // Applies the same selection and resend rule as ClearSendGood, but wraps each trade in
            // its own try block. A failure is therefore logged with the trade id and its index,
            // and the scan carries on with the next trade.
            List<string> idlist = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);
            this.Log("开始扫描订单,共:" + idlist.Count.ToString());

            for (int i = 0; i < idlist.Count; i++)
            {
                try
                {
                    // The logged index is zero-based, so the first trade appears as 第0个.
                    this.Log("第" + i.ToString() + "个," + idlist[i]);
                    string eOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("TBUL", idlist[i]);

                    if (!string.IsNullOrEmpty(eOrderID))
                    {
                        OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(eOrderID);

                        if (dt.Count > 0)
                        {
                            if (dt[0].Status == "Y" && dt[0].ExpressNo.Trim().Length > 5)
                            {
                                string message = string.Empty;

                                MyController.SendGood(eOrderID, ref message);
                            }
                        }
                    }
                }
                catch
                {
                    this.Log(idlist[i] + "出错" + i.ToString(), "F");
                }
            }

            this.Log("扫描结束");
        }

        /// <summary>
        /// Lists trades awaiting shipment that were last modified more than an hour ago and have no
        /// mapped store order. Each one is pushed back to the sync client's process queue with
        /// SaveProcessOrder, an empty store id and status "W", so a later DownLoadTradeIDNew run
        /// can pick it up again.
        /// </summary>
        public void redownload(string type)
        {
            OrderManager.Instance.RemoveAllOrderCache();

            // A delay of 60 minutes excludes recently touched trades; a trade last modified at
            // 10:30 is only picked up by runs after 11:30.
            List<string> idlist = GetTradeListTaoBaoByStatusDelay(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS, 60);
            this.Log("开始扫描订单,共:" + idlist.Count.ToString());

            for (int i = 0; i < idlist.Count; i++)
            {
                try
                {
                    this.Log("第" + i.ToString() + "个," + idlist[i]);
                    string eOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBULSetting.UNION_MALL_ID, idlist[i]);
                    if (string.IsNullOrEmpty(eOrderID))
                    {
                        System.Diagnostics.Debug.Write("\n" + idlist[i]);
                        // long.Parse throws on a non-numeric trade id; the catch below then logs
                        // the id with tag "F".
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(idlist[i]), string.Empty, "W", TBULSetting.UNION_MALL_NAME);
                    }
                }
                catch
                {
                    this.Log(idlist[i] + "出错" + i.ToString(), "F");
                }
            }
        }

        /// <summary>
        /// 根据订单状态取订单号列表
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoByStatusDelay(DateTime fromDate, DateTime toDate, Trade_Status status, int delaymin)
        {
            // Pages through GetTrades 1000 trades at a time, starting at page 0, until a page
            // comes back empty. It keeps each distinct trade id whose JDPModified time plus
            // delaymin minutes lies before now. Any exception stops the paging, sends a mail and
            // returns the ids gathered up to that point.
            List<string> idlist = new List<string>();
            // Adds one day so that a date-only end includes the whole of that day, e.g. today at
            // 00:00 becomes tomorrow at 00:00.
            toDate = toDate.AddDays(1);
            try
            {
                int pno = 0;
                while (true)
                {
                    Trade_FullinfosGetResponse response = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pno, 1000, TBULSetting.UNION_MALL_NAME);
                    for (int i = 0; i < response.Orders.Length; i++)
                    {
                        // DateTime.Parse throws on an unreadable JDPModified value; the catch then
                        // ends the paging for all remaining pages, not just this trade.
                        DateTime datetime = DateTime.Parse(response.Orders[i].JDPModified);
                        // The duplicate check is a linear List.Contains over string ids, so its
                        // cost grows with the number of ids already collected.
                        if (!idlist.Contains(response.Orders[i].Tid.ToString()) && DateTime.Now > datetime.AddMinutes(delaymin)) idlist.Add(response.Orders[i].Tid.ToString());
                    }

                    // The empty-page test comes after the loop over the page, so only an empty
                    // page ends the paging; any page that holds trades moves pno forward, even
                    // when none of them passed the time filter.
                    if (response.Orders.Length == 0)
                    {
                        break;
                    }

                    pno++;
                }
            }
            catch (Exception ex)
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL提取订单列表出错 " + Tools.Instance.AppName(), ex.Message);
            }

            return idlist;
        }

        /// <summary>
        /// The payment notification of ISyncOrder is not supported for this mall, and callers
        /// receive a NotSupportedException.
        /// </summary>
        public void GotAPayment(string OrderID)
        {
            throw new NotSupportedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates the controller on first access and hands back the same instance for every later
        /// call on this object.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (this.myController == null) this.myController = new OrderController();
                return this.myController;
            }
        }

        /// <summary>
        /// Downloads every trade id that UMOrderBLL returns for this mall and sort mode by calling
        /// DownLoadTradeDetail once per id, and updates orderCount, orderNow and processMsg along
        /// the way.
        /// </summary>
        public void SaveOrder()
        {
            string message = string.Empty;
            // The setting is read before anything else. If it is missing, ToString on the null
            // value throws; if it is not a number, int.Parse throws. In both cases no order is
            // fetched.
            int sort = int.Parse(ConfigurationManager.AppSettings["SaveOrderSort"].ToString());
            // Any defaultsort other than the sentinel 99 overrides the configured sort.
            if (defaultsort != 99)
            {
                sort = this.defaultsort;
            }

            this.processMsg = "已选择拉数方式" + this.defaultsort;
            List<string> newOrderIDs = UMOrderBLL.Instance.GetTradeList(TBULSetting.UNION_MALL_ID, sort);
            // orderCount is replaced rather than added to, but orderNow is not reset, so across
            // repeated runs orderNow can exceed orderCount.
            this.orderCount = newOrderIDs.Count;

            this.processMsg = "TBUL订单（等待卖家发货）数量:" + newOrderIDs.Count;

            this.Log(this.processMsg);

            foreach (string tradeID in newOrderIDs)
            {
                // Counts attempts, including trades whose download throws.
                this.orderNow++;

                try
                {
                    // Exceptions are swallowed so that one trade cannot stop the batch. Most
                    // failure paths inside the detail download already mail or log on their own.
                    this.DownLoadTradeDetail(tradeID);
                }
                catch
                {
                }
            }

            Thread.Sleep(10);

            this.processMsg = "TBUL订单（生成订单完成）";

            this.Log(this.processMsg);
        }

        /// <summary>
        /// Takes one of two paths depending on whether the trade already has a store order id. An
        /// unmapped trade is fetched, saved under a newly generated id and recorded in the mapping.
        /// A mapped order in store status B whose trade is now paid is confirmed by matching the
        /// paid total against the two stored amounts. The type argument only matters for new orders
        /// whose trade is not awaiting shipment.
        /// </summary>
        public void DownLoadTradeDetail(string tradeid, int type = 0)
        {
            // 先检查是否已经下载过，已经下载过的只更新可以更新的部分
            string eShopOrderID = OrderManager.Instance.GetGenedOrderID(TBULSetting.UNION_MALL_ID, tradeid);

            // Unmapped path: the details are fetched and saved as a new store order.
            if (string.IsNullOrEmpty(eShopOrderID))
            {
                // 读取订单详情
                Order order = this.GetOrderTaobao(tradeid);
                System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);
                // Details are rejected when GetOrderTaobao returned null (it already mailed about
                // the error response), when genOrderError is set, or when no items were mapped.
                if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // A paid trade awaiting shipment forces type 1; any other status keeps the
                    // caller's type, which defaults to 0.
                    if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        type = 1;
                    }

                    // The mapping is checked again using the deal_code parsed from the details,
                    // and a new store id is generated only while this lookup is still empty.
                    string genOrderID = OrderManager.Instance.GetGenedOrderID(TBULSetting.UNION_MALL_ID, order.deal_code);

                    if (string.IsNullOrEmpty(genOrderID))
                    {
                        try
                        {
                            genOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                            this.processMsg = "TBUL拉单开始:" + genOrderID + ":" + order.deal_code;
                            this.Log(this.processMsg);

                            // Type 0 orders (not yet awaiting shipment) get the WAITP property set
                            // to Y before the order itself is saved.
                            if (type == 0)
                            {
                                OrderManager.Instance.SaveOrderPropertye(genOrderID, "WAITP", "Y");
                            }

                            this.MyController.SaveOrder(order, genOrderID, "TBUL");

                            // The mapping flags follow the type: type 1 stores "Y" and 1, type 0
                            // stores "D" and 2.
                            UMOrderBLL.Instance.SaveTradeIDToEshopID(TBULSetting.UNION_MALL_ID, order.deal_code, genOrderID, type == 1 ? "Y" : "D", type == 1 ? 1 : 2);

                            this.processMsg = "TBUL拉单完成:" + genOrderID + ":" + order.deal_code;
                            this.Log(this.processMsg);
                            System.Diagnostics.Debug.Write("完成一次拉单:" + genOrderID);
                        }
                        catch (Exception ex)
                        {
                            // On any failure during the save, the error is mailed and the trade id
                            // is recorded as failed through SaveTradeIDFail. The generated store
                            // id is not reused later.
                            this.processMsg = "TBUL拉单错误信息 " + tradeid + " " + ex.Message;
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL拉单错误信息", tradeid + " " + ex.Message);
                            UMOrderBLL.Instance.SaveTradeIDFail(TBULSetting.UNION_MALL_ID, tradeid);
                        }
                    }
                }
                else
                {
                    // A null order was already mailed about inside GetOrderTaobao, so only
                    // non-null rejections are logged here, together with genOrderError.
                    if (order != null)
                    {
                        this.Log("TBUL调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    }
                }
            }
            else
            {
                // 已经下载过的只更新可以更新的部分，目前只做下载未生成的部分
                string status = UMOrderBLL.Instance.GetOrderStatus(eShopOrderID);
                string minute = System.DateTime.Now.Minute.ToString();

                // 如果已经支付，则改变官网订单状态
                if (status.ToUpper() == "B")
                {
                    // Mapped path: when the store order is in status B, the details are fetched
                    // again so the current marketplace status and paid total can be compared.
                    Order order = this.GetOrderTaobao(tradeid);
                    if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        // Exact decimal equality picks the amount kind. For example, a totalCash
                        // of 199.00 that equals GetOrderAmount(id, 1) confirms with kind 1; one
                        // that equals kind 2 confirms with kind 2. If neither matches, a "总金额不对"
                        // mail is sent and the order stays in status B.
                        if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(eShopOrderID, 1))
                        {
                            this.MyController.AfterGenOrderByTB(eShopOrderID, order.pay_time, 1);
                        }
                        else if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(eShopOrderID, 2))
                        {
                            this.MyController.AfterGenOrderByTB(eShopOrderID, order.pay_time, 2);
                        }
                        else
                        {
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL拉单错误信息", tradeid + " " + eShopOrderID + " 总金额不对");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps one trade's full detail into a store Order. It returns null only when the detail
        /// response carries an ErrMsg, after mailing and calling SaveTradeIDFail. If an exception
        /// stops the mapping, it is logged and mailed, and the partly filled Order is still
        /// returned, so callers rely on fields such as item_list and MallOrderStatus to reject it.
        /// </summary>
        public Order GetOrderTaobao(string dealCode)
        {
            Order order = new Order();
            try
            {
                // The detail is requested by trade id and shop name; ErrMsg, not IsError, decides
                // the early return here.
                GetOrderDetailResponse response = TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TBULSetting.UNION_MALL_NAME);
                if (!string.IsNullOrEmpty(response.ErrMsg))
                {
                    this.processMsg = "提取订单出错 " + dealCode + " " + response.ErrMsg;
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL提取订单出错", dealCode + " " + response.ErrMsg);
                    UMOrderBLL.Instance.SaveTradeIDFail(TBULSetting.UNION_MALL_ID, dealCode);
                    return null;
                }

                string resp = response.Result;
                // Quoted "true" and "false" values are turned into bare JSON booleans before
                // ParseResponse. This also changes any other field whose whole value is exactly
                // one of those words.
                resp = resp.Replace("\"true\"", "true");
                resp = resp.Replace("\"false\"", "false");
                Top.Api.Response.TradeFullinfoGetResponse responseString = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeFullinfoGetResponse>(resp);
                Top.Api.Domain.Trade res = new Top.Api.Domain.Trade();
                res = responseString.Trade;
                // Null text fields become empty strings so later Trim and concatenation calls do
                // not fail.
                order.buyer_uin = res.BuyerEmail == null ? string.Empty : res.BuyerEmail;
                order.buyer_name = res.BuyerNick == null ? string.Empty : res.BuyerNick;
                // Buyer and seller notes are joined with no separator; any null part adds nothing
                // to the result.
                order.buyerRemark = res.BuyerMessage + res.BuyerMemo + res.TradeMemo + res.SellerMemo + res.SellerMemo;
                order.city = res.ReceiverCity == null ? string.Empty : res.ReceiverCity;
                order.shiparea = res.ReceiverCity == null ? string.Empty : res.ReceiverCity;
                order.create_time = res.Created == null ? string.Empty : res.Created;
                order.deal_code = res.Tid.ToString();
                order.alyPayID = string.IsNullOrEmpty(res.BuyerAlipayNo) ? string.Empty : res.BuyerAlipayNo;
                order.dealPayTypeDesc = string.IsNullOrEmpty(res.BuyerAlipayNo) ? string.Empty : "支付宝";
                order.district = res.ReceiverDistrict == null ? string.Empty : res.ReceiverDistrict;
                // Freight is the COD fee plus the post fee, converted through Convert.ToInt32,
                // which rounds half to even. For example, 0.00 + 12.50 gives 12 and 0.00 + 13.50
                // gives 14. A null post fee gives 0.
                order.freight = (decimal)(res.PostFee == null ? 0 : System.Convert.ToInt32(decimal.Parse(res.CodFee) + decimal.Parse(res.PostFee)));
                // A missing pay time becomes "1980-01-01", which AfterGenOrderByTB receives as the
                // payment time.
                order.pay_time = res.PayTime == null ? "1980-01-01" : res.PayTime;
                order.province = res.ReceiverState == null ? string.Empty : res.ReceiverState;
                order.receive_addr = res.ReceiverAddress == null ? string.Empty : res.ReceiverAddress;
                // The address is prefixed with city and district, separated by spaces: city "A",
                // district "B" and address "C 1" become "A B C 1". Empty parts leave double
                // spaces.
                order.receive_addr = order.city + " " + order.district + " " + order.receive_addr;
                order.receive_mobile = res.ReceiverMobile == null ? string.Empty : res.ReceiverMobile;
                order.ErrorMsg = res.MarkDesc == null ? string.Empty : res.MarkDesc;

                // When the buyer email is blank, buyer_uin is built from the trimmed receiver
                // mobile plus a fixed suffix, so every saved order has a buyer identifier.
                if (string.IsNullOrEmpty(order.buyer_uin.Trim()))
                {
                    order.buyer_uin = order.receive_mobile.Trim() + "@shop-buyer.example";
                }

                order.receive_name = res.ReceiverName == null ? string.Empty : res.ReceiverName;
                order.receive_postcode = res.ReceiverZip == null ? string.Empty : res.ReceiverZip;
                // Spaces are removed from the phone number and the result is cut to 18 characters;
                // a 20-character number keeps only its first 18 characters.
                if (res.ReceiverPhone == null)
                {
                    order.receive_tel = string.Empty;
                }
                else if (res.ReceiverPhone.Replace(" ", "").Length > 18)
                {
                    order.receive_tel = res.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                }
                else
                {
                    order.receive_tel = res.ReceiverPhone.Replace(" ", "");
                }

                // The paid total is Payment; for trades of type "step" the StepPaidFee value
                // replaces it. decimal.Parse throws if either value is missing.
                order.totalCash = decimal.Parse(res.Payment);
                if (responseString.Trade.Type == "step")
                {
                    order.totalCash = decimal.Parse(res.StepPaidFee);
                }

                List<OrderItem> orilist = new List<OrderItem>();
                Decimal total_money = new decimal();
                Decimal total_money_nocalc = new decimal();

                // Sub-orders are merged by SKU key, which is OuterSkuId or, when that is null,
                // OuterIid. Two lines with the same key become one OrderItem.
                foreach (Top.Api.Domain.Order ord in res.Orders)
                {
                    int icount = 0;
                    decimal DivideOrderFee = new decimal();

                    icount = int.Parse(ord.Num.ToString());
                    // DivideOrderFee, the line's share after discounts, falls back to the line
                    // Payment when absent.
                    DivideOrderFee = decimal.Parse(ord.DivideOrderFee == null ? ord.Payment : ord.DivideOrderFee);

                    bool bFind = false;

                    // 检查是否已经有了该SKU，如果有则更新其数量
                    foreach (OrderItem itm in orilist)
                    {
                        string itmNo = "";

                        // The key depends only on the current sub-order, so it is the same on
                        // every pass of this inner loop.
                        if (ord.OuterSkuId == null)
                        {
                            itmNo = ord.OuterIid;
                        }
                        else
                        {
                            itmNo = ord.OuterSkuId;
                        }

                        if (itm.skun == itmNo)
                        {
                            bFind = true;

                            decimal price = new decimal();
                            int iTemID = System.Convert.ToInt32(ord.Num);

                            // Closed lines are priced from TotalFee; other lines are priced from
                            // the divided fee. In both cases the value is divided by the quantity
                            // to give a unit price.
                            if (ord.Status == "TRADE_CLOSED")
                            {
                                price = (decimal.Parse(ord.TotalFee)) / iTemID;
                            }
                            else
                            {
                                price = DivideOrderFee / iTemID;
                            }

                            // With an equal unit price, only the quantity grows. Otherwise the
                            // price becomes a weighted average: 2 units at 50 plus a line of 1
                            // unit with DivideOrderFee 40 gives (100 + 40) / 3 ≈ 46.67 for 3
                            // units.
                            if (itm.item_RetailPrice == price)
                            {
                                itm.item_Count += iTemID;
                            }
                            else
                            {
                                // 平均价格
                                itm.item_RetailPrice = (itm.item_RetailPrice * itm.item_Count + DivideOrderFee) / (itm.item_Count + iTemID);

                                itm.item_Count += iTemID;
                            }

                            // total_money adds up the divided fees and total_money_nocalc adds up
                            // the raw Payment values; each one feeds its own coupon figure below.
                            total_money += DivideOrderFee;
                            total_money_nocalc += decimal.Parse(ord.Payment);

                            break;
                        }
                    }

                    // A new key adds an item with a zero adjust price, the listing id, picture
                    // path and title, and the unit price computed the same way as above.
                    if (!bFind)
                    {
                        OrderItem itm = new OrderItem();
                        itm.item_Count = System.Convert.ToInt32(ord.Num);
                        itm.item_AdjustPrice = new decimal(0);

                        itm.item_code = ord.Iid;
                        itm.item_DetailLink = ord.PicPath;
                        itm.item_name = ord.Title;

                        if (ord.Status == "TRADE_CLOSED")
                        {
                            itm.item_RetailPrice = (decimal.Parse(ord.TotalFee)) / itm.item_Count;
                        }
                        else
                        {
                            itm.item_RetailPrice = DivideOrderFee / itm.item_Count;
                        }

                        // For a new item this adds unit price times count, which equals TotalFee
                        // for closed lines and DivideOrderFee otherwise, apart from decimal
                        // division rounding.
                        total_money = total_money + (itm.item_RetailPrice * itm.item_Count);
                        total_money_nocalc += decimal.Parse(ord.Payment);

                        if (ord.OuterSkuId == null)
                        {
                            itm.skun = ord.OuterIid;
                        }
                        else
                        {
                            itm.skun = ord.OuterSkuId;
                        }

                        orilist.Add(itm);
                    }
                }

                // The coupon amount is goods plus freight minus the amount paid: goods 300,
                // freight 10 and paid 280 give 30.
                order.cuponfee = total_money + order.freight - order.totalCash;
                // The same figure computed from the raw line Payment values instead of the divided
                // fees.
                order.cuponfee_nocalc = total_money_nocalc + order.freight - order.totalCash;

                order.item_list = orilist;

                if (order.city == null)
                {
                    order.city = order.district;
                }

                // A blank city takes the district value. receive_addr was built earlier, so the
                // address text does not change.
                if (string.IsNullOrEmpty(order.city.Trim()))
                {
                    order.city = order.district;
                }

                // Assigned last, so when an exception stops the mapping early this field keeps the
                // value a new Order starts with, and the status checks in the callers do not
                // match.
                order.MallOrderStatus = res.Status == null ? string.Empty : res.Status;
            }
            catch (Exception ex)
            {
                // The exception path logs, mails and marks the trade as failed, then falls through
                // and returns the partly filled order.
                this.Log("提取订单出错:" + ex.Message);
                this.processMsg = "提取订单出错 " + dealCode + " " + ex.Message;
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL提取订单出错", dealCode + " " + ex.Message);
                UMOrderBLL.Instance.SaveTradeIDFail(TBULSetting.UNION_MALL_ID, dealCode);
            }

            return order;
        }

        /// <summary>
        /// 按状态分批取待处理订单队列并逐个下载详情，
        /// 每批处理完后重新拉一次订单列表，队列为空时结束.
        /// </summary>
        /// <param name="orderStat"></param>
        public void DownLoadTradeIDNew(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            // Each batch takes up to 100 ids from the process queue. A trade whose detail download
            // throws is handed back with an empty store id and status, and a mail goes out only if
            // that hand-back itself fails. Because GetTradeListTaoBaoNew returns an empty list
            // after an exception, a failed list call also ends the loop.
            string status = orderStat.ToString();
            this.Log("TBUL拉订单头开始:下载状态:" + status);
            List<string> idlist = GetTradeListTaoBaoNew(orderStat, 100);

            this.Log("队列一共:" + idlist.Count.ToString());
            while (idlist.Count > 0)
            {
                for (int i = 0; i < idlist.Count; i++)
                {
                    string tid = idlist[i];

                    try
                    {
                        this.DownLoadTradeDetailNew(tid);
                    }
                    catch
                    {
                        // An exception inside this catch, such as long.Parse failing on a
                        // non-numeric id, is not caught here and ends the whole run.
                        GetSaveResponse response = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tid), string.Empty, string.Empty, TBULSetting.UNION_MALL_NAME);
                        if (response.IsError)
                        {
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL拉单错误信息", tid + "确认已拉单出错," + response.ErrMsg);
                        }
                    }
                }

                // The queue is read again after each batch; trades that were not handed back with
                // a result can come back in the next batch.
                idlist = GetTradeListTaoBaoNew(orderStat, 100);
                this.Log("队列一共:" + idlist.Count.ToString());
            }

            this.Log("TBUL拉订单头结束:");
        }

        /// <summary>
        /// 根据订单状态取订单号列表
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoNew(Trade_Status status, int total)
        {
            // Makes a single GetProcessOrders call with page -1 and page size total, and keeps
            // each distinct trade id. An exception mails the error and returns whatever was
            // collected, usually an empty list.
            List<string> idlist = new List<string>();

            try
            {
                GetProcessOrdersResponse[] response = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, -1, TBULSetting.UNION_MALL_NAME);
                for (int i = 0; i < response.Length; i++)
                {
                    if (!idlist.Contains(response[i].Tid.ToString())) idlist.Add(response[i].Tid.ToString());
                }
            }
            catch (Exception ex)
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL提取订单列表出错", ex.Message);
            }

            return idlist;
        }

        /// <summary>
        /// Queue version of DownLoadTradeDetail: every path here reports its outcome to the sync
        /// client through SaveProcessOrder, passing the store id and status on success and empty
        /// values or "F" on failure, so the queue can drop or retry the trade.
        /// </summary>
        public void DownLoadTradeDetailNew(string tradeid)
        {
            // 读取订单详情
            Order order = this.GetOrderTaobao(tradeid);
            System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);
            // Failed or empty details skip straight to the else branch at the end, which reports
            // status "F".
            if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                // type is 1 for a paid trade awaiting shipment and 0 otherwise; there is no caller
                // override here.
                int type = 0;

                if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                {
                    type = 1;
                }

                string genOrderID = OrderManager.Instance.GetGenedOrderID(TBULSetting.UNION_MALL_ID, order.deal_code);

                if (string.IsNullOrEmpty(genOrderID))
                {
                    try
                    {
                        genOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                        this.processMsg = "TBUL拉单开始:" + genOrderID + ":" + order.deal_code;
                        this.Log(this.processMsg);

                        if (type == 0)
                        {
                            OrderManager.Instance.SaveOrderPropertye(genOrderID, "WAITP", "Y");
                        }

                        this.MyController.SaveOrder(order, genOrderID, "TBUL");

                        // The mapping flags match DownLoadTradeDetail: type 1 stores "Y" and 1,
                        // type 0 stores "D" and 2.
                        UMOrderBLL.Instance.SaveTradeIDToEshopID(TBULSetting.UNION_MALL_ID, order.deal_code, genOrderID, type == 1 ? "Y" : "D", type == 1 ? 1 : 2);

                        this.processMsg = "TBUL拉单完成:" + genOrderID + ":" + order.deal_code;
                        this.Log(this.processMsg);
                        // After the save, the store status is read. If CheckEshopOrderDownloadStat
                        // returns true, the store id and that status are reported; otherwise empty
                        // values are reported so the trade is offered again.
                        System.Diagnostics.Debug.Write("完成一次拉单:" + genOrderID);

                        // 调用阿里过接口告知本次拉单是否成功..
                        string genstat = UMOrderBLL.Instance.GetOrderStatus(genOrderID);

                        // 淘宝拉单，订单返回值回调.

                        if (UMOrderBLL.Instance.CheckEshopOrderDownloadStat(genOrderID)) TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), genOrderID, genstat, TBULSetting.UNION_MALL_NAME); else TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), string.Empty, string.Empty, TBULSetting.UNION_MALL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // 添加异常，返回失败状态，通知接口，让下载器继续拉该单
                        GetSaveResponse response = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), string.Empty, string.Empty, TBULSetting.UNION_MALL_NAME);

                        // After the empty report to the queue, the failure is also mailed and
                        // recorded locally through SaveTradeIDFail.
                        this.processMsg = "TBUL拉单错误信息 " + tradeid + " " + ex.Message;
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL拉单错误信息", tradeid + " " + ex.Message);
                        UMOrderBLL.Instance.SaveTradeIDFail(TBULSetting.UNION_MALL_ID, tradeid);
                    }
                }
                else
                {
                    // 已经下载过的只更新可以更新的部分，目前只做下载未生成的部分
                    string status = UMOrderBLL.Instance.GetOrderStatus(genOrderID);
                    string minute = System.DateTime.Now.Minute.ToString();

                    // 如果已经支付，则改变官网订单状态
                    if (status.ToUpper() == "B")
                    {
                        // For a mapped order in status B whose trade is now paid, the amount kind
                        // is chosen by exact equality, as in DownLoadTradeDetail.
                        if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                        {
                            if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(genOrderID, 1))
                            {
                                this.MyController.AfterGenOrderByTB(genOrderID, order.pay_time, 1);

                                // 调用阿里过接口告知本次拉单是否成功..
                                status = UMOrderBLL.Instance.GetOrderStatus(genOrderID);

                                // The status is read again after AfterGenOrderByTB, so the report
                                // carries the updated store status rather than B.
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), genOrderID, status, TBULSetting.UNION_MALL_NAME);
                            }
                            else if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(genOrderID, 2))
                            {
                                this.MyController.AfterGenOrderByTB(genOrderID, order.pay_time, 2);

                                // 调用阿里过接口告知本次拉单是否成功..
                                status = UMOrderBLL.Instance.GetOrderStatus(genOrderID);

                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), genOrderID, status, TBULSetting.UNION_MALL_NAME);
                            }
                            else
                            {
                                // 拉单失败
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), string.Empty, string.Empty, TBULSetting.UNION_MALL_NAME);

                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL拉单错误信息", tradeid + " " + genOrderID + " 总金额不对");
                            }
                        }
                    }

                    // This test sees the status as it was re-read above. Status "I" is re-checked
                    // through CheckEshopOrderDownloadStat and then reported with empty values; if
                    // that report fails, a mail is sent.
                    if (status.ToUpper() == "I")
                    {
                        UMOrderBLL.Instance.CheckEshopOrderDownloadStat(genOrderID);

                        GetSaveResponse response = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), string.Empty, string.Empty, TBULSetting.UNION_MALL_NAME);
                        if (response.IsError)
                        {
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL拉单错误信息", order.deal_code + " " + genOrderID + " 确认已拉单出错," + response.ErrMsg);
                        }
                    }
                    else
                    {
                        // Any other status reports the mapped store id and its current status,
                        // which also covers mapped orders the B branch left unchanged.
                        GetSaveResponse response = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), genOrderID, status, TBULSetting.UNION_MALL_NAME);
                    }
                }
            }
            else
            {
                // 订单详情中没有具体的详情数据则算是拉订单失败.
                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), string.Empty, "F", TBULSetting.UNION_MALL_NAME);

                if (order != null)
                {
                    this.Log("TBUL调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }
        }

        /// <summary>
        /// Closes the Taobao trade behind a store order only while the buyer has not yet paid,
        /// giving a fixed reason text. The result is mailed. Any other trade status, or a missing
        /// CREFE property, leaves everything unchanged.
        /// </summary>
        public void CancelOrder(string orderid)
        {
            this.Log("TBUL取消订单程序开始:" + orderid);
            // 取订单ID
            string taobaoOrderID = string.Empty;

            // The CREFE property of the store order holds the Taobao trade id; a missing row
            // leaves the id empty and the method does nothing more.
            OrderDS.OrderPropertyRow row = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
            if (row != null)
            {
                taobaoOrderID = row.Value.Trim();
            }

            if (!string.IsNullOrEmpty(taobaoOrderID))
            {
                // 取订单详情
                GetOrderDetailResponse response = TaobaoClient.Instance.SyncClient.GetOrderDetail(taobaoOrderID, TBULSetting.UNION_MALL_NAME);
                // The result text is parsed without checking the transport response first; only
                // the parsed IsError decides whether to stop.
                Top.Api.Response.TradeGetResponse responseString = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeGetResponse>(response.Result);

                if (responseString.IsError)
                {
                    this.Log(responseString.SubErrMsg, "F");
                    return;
                }

                string status = responseString.Trade.Status.ToString().ToUpper();
                this.Log("TBUL取消订单程序:订单状态:" + status);
                // WAIT_BUYER_PAY is the only status that leads to a close request.
                if (status == "WAIT_BUYER_PAY")
                {
                    Trade_CloseResponse res = TaobaoClient.Instance.SyncClient.TradeClose(long.Parse(taobaoOrderID), "买家不想买了", TBULSetting.UNION_MALL_NAME, TBULSetting.TOP_INTERFACE_URL, TBULSetting.APP_KEY, TBULSetting.APP_SERCET, TBULSetting.TOP_SESSION);
                    // An ErrCode on the close call skips all mail and logging. Otherwise the
                    // parsed close response decides between the failure mail and the success mail.
                    if (string.IsNullOrEmpty(res.ErrCode))
                    {
                        Top.Api.Response.TradeCloseResponse strCode = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeCloseResponse>(res.JsonResponse);
                        if (strCode.IsError)
                        {
                            this.Log(strCode.SubErrMsg, "F");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL取消订单失败", orderid + " " + strCode.SubErrMsg);
                        }
                        else
                        {
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL取消订单", "TBUL取消订单程序:取消订单操作成功" + orderid);
                        }

                        this.Log("TBUL取消订单程序:取消订单操作成功!s");
                    }
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// 根据订单状态取订单号列表
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoByStatus(DateTime fromDate, DateTime toDate, Trade_Status status)
        {
            // Pages through GetTrades 1000 trades at a time from page 0 until a page comes back
            // empty, and returns distinct trade ids with no time filter. The end date is moved one
            // day later and exceptions are handled the same way as in
            // GetTradeListTaoBaoByStatusDelay.
            List<string> idlist = new List<string>();
            toDate = toDate.AddDays(1);
            try
            {
                int pno = 0;
                while (true)
                {
                    Trade_FullinfosGetResponse response = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pno, 1000, TBULSetting.UNION_MALL_NAME);
                    for (int i = 0; i < response.Orders.Length; i++)
                    {
                        if (!idlist.Contains(response.Orders[i].Tid.ToString())) idlist.Add(response.Orders[i].Tid.ToString());
                    }

                    if (response.Orders.Length == 0)
                    {
                        break;
                    }

                    pno++;
                }
            }
            catch (Exception ex)
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL提取订单列表出错", ex.Message);
            }

            return idlist;
        }

        public string DownLoadErrorOrder()
        {
            string msg = string.Empty;

            // Flagged (ext type mark) paid trades from the last 24 hours, with or without a store
            // order.
            List<Order> oriList = this.GetOrderListTaobao(System.DateTime.Now.AddHours(-24), System.DateTime.Now, "WAIT_SELLER_SEND_GOODS", "mark");
            // The count covers trades returned by the "mark" query whose details were fetched
            // without an error response.
            this.Log("TBUL订单（异常订单）数量:" + oriList.Count);
            foreach (Order order in oriList)
            {
                string eShopOrderID = OrderManager.Instance.GetGenedOrderID(TBULSetting.UNION_MALL_ID, order.deal_code);
                // Mapped trades get the marketplace mark text (MarkDesc, carried in ErrorMsg)
                // saved onto the store order through SaveErrorOrder.
                if (!string.IsNullOrEmpty(eShopOrderID))
                {
                    this.Log("TBUL异常订单拉单开始:" + eShopOrderID + ":" + order.deal_code);
                    this.MyController.SaveErrorOrder(eShopOrderID, order.ErrorMsg);
                    this.Log("TBUL异常订单拉单完成:" + eShopOrderID + ":" + order.deal_code);
                }
                else
                {
                    // Unmapped trades are logged, and an HTML line with the trade id and
                    // genOrderError is appended to the returned text.
                    this.Log("下载异常订单TBUL调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    msg += string.Format(@"TBUL调用API(异常订单)失败错误信息</br> 订单号:{0} </br> 出错信息:{1} </br>", order.deal_code, order.genOrderError);
                }
            }

            return msg;
        }

        /// <summary>
        /// Fetches the trades modified between start and finish with the given status and optional
        /// ext_type, and returns the full mapped Order for each trade that passes the filters
        /// below.
        /// </summary>
        public List<Order> GetOrderListTaobao(DateTime start, DateTime finish, string status, string ext_type = "")
        {
            List<Order> taobaoOrderList = new List<Order>();

            Top.Api.Request.TradesSoldIncrementGetRequest request = new Top.Api.Request.TradesSoldIncrementGetRequest();
            // Only trade ids are requested; the full details of each trade are fetched separately
            // through GetOrderTaobao.
            request.Fields = "tid";
            request.StartModified = start;
            request.EndModified = finish;
            request.Status = status;
            // Only trades of type "fixed" are requested.
            request.Type = "fixed";

            if (!string.IsNullOrEmpty(ext_type))
            {
                request.ExtType = ext_type;
            }

            // Page size is 40. Page 1 is fetched first; after it, paging jumps to the last page
            // and walks down to page 2.
            request.PageSize = 40L;
            request.UseHasNext = false;

            request.PageNo = 0;
            while (true)
            {
                // PageNo 0 only occurs on the first pass, where it becomes 1. Later passes arrive
                // with PageNo already moved down by one.
                if (request.PageNo == 0)
                {
                    request.PageNo = request.PageNo + 1;
                }

                if (request.PageNo != 1)
                {
                    request.UseHasNext = true;
                }
                else
                {
                    request.UseHasNext = false;
                }

                Top.Api.Response.TradesSoldIncrementGetResponse response = TaobaoAPI.Instance.TopClient.Execute(request, TBULSetting.TOP_SESSION);

                // An error on page 1 sets PageNo to 2, so the decrement at the end reaches 1 and
                // stops the loop unless the mail branch has already broken out.
                if (request.PageNo == 1 && response.IsError)
                {
                    // A failed first page ends paging after the error is handled below.
                    request.PageNo = 2;
                }
                else if (request.PageNo == 1)
                {
                    // TotalResults sets orderCount, and orderNow grows by the size of the first
                    // page only.
                    this.orderCount = int.Parse(response.TotalResults.ToString());
                    this.orderNow += response.Trades.Count;
                    // The next page is the last page plus one, e.g. 85 results: 85/40 = 2, plus 2
                    // gives 4. The loop then decrements, fetches 3, then 2, and stops at 1. With
                    // 30 results, 0 + 2 = 2 decrements to 1 and only page 1 is fetched.
                    request.PageNo = (orderCount / request.PageSize) + 2;
                }

                List<Top.Api.Domain.Trade> oriList = new List<Top.Api.Domain.Trade>();

                if (response.IsError)
                {
                    this.Log("Taobao TradesSoldIncrementGetResponse error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // The mail is sent only when SendEmailStat is Y, and in that case paging stops
                    // at once. Without it, an error page contributes no trades and paging
                    // continues downward.
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        System.Text.StringBuilder mailstr = new System.Text.StringBuilder();

                        mailstr.AppendLine("<span>TBUL 运行GetTradeListTaoBao方法时出错:");
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("出错信息:" + response.SubErrMsg);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("详细参数: ");
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("交易状态： " + request.Status);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("其他参数: " + request.Fields);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("操作人:" + Environment.UserName);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("操作机号:" + Environment.MachineName);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("</span>");

                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行TradesSoldIncrementGetResponse方法时出错", mailstr.ToString());

                        break;
                    }
                }
                else
                {
                    oriList = response.Trades;
                }

                foreach (Top.Api.Domain.Trade trade in oriList)
                {
                    // 检查是否已经在缓存中
                    Order order = taobaoOrderList.Find(delegate(Order a) {
                        // A trade already in the result list is skipped, so repeated ids across
                        // pages produce a single Order.
                        if (a.deal_code == trade.Tid.ToString())
                            return true;
                        else
                            return false;
                    });

                    // 不在已获取队列中
                    if (order == null)
                    {
                        // 检查该订单是否已经下载成功，如果是的话则不用在获取订单详情
                        string result = OrderController.SucceedOrderList.Find(delegate(string a) {
                            if (a == trade.Tid.ToString())
                                return true;
                            else
                                return false;
                        });

                        // The static OrderController.SucceedOrderList caches trades already known
                        // to be mapped, and those trades are skipped. For "mark" queries this
                        // cache is bypassed.
                        if (string.IsNullOrEmpty(result) || ext_type == "mark")
                        {
                            string genOrderID = OrderManager.Instance.GetGenedOrderID(TBULSetting.UNION_MALL_ID, trade.Tid.ToString());

                            // "mark" queries return every trade, mapped or not.
                            if (ext_type == "mark" || string.IsNullOrEmpty(genOrderID))
                            {
                                // 未成功下载过该订单，获取该订单的详情
                                Order iOrder = this.GetOrderTaobao(trade.Tid.ToString());

                                // GetOrderTaobao returns null only for an error response; partly
                                // filled orders are still added.
                                if (iOrder != null) taobaoOrderList.Add(iOrder);
                            }
                            else
                            {
                                // Mapped trades found by normal queries are added to the shared
                                // static list, so later calls skip them without a database lookup.
                                OrderController.SucceedOrderList.Add(trade.Tid.ToString());
                            }
                        }
                    }
                }

                // Moves to the next lower page; reaching page 1 ends the loop because page 1 has
                // already been processed.
                request.PageNo = request.PageNo - 1;

                if (request.PageNo == 1)
                {
                    break;
                }
            }

            return taobaoOrderList;
        }

        /// <summary>
        /// 根据订单状态取退款订单
        /// </summary>
        /// <param name="ReturnStatus"></param>
        /// <returns></returns>
        public bool GetRefundTradeListTaoBao_remark(Refund_Status ReturnStatus)
        {
            // Pages through refunds with the given status, 100 at a time from page 0, and passes
            // each refund to a stored procedure. It returns false if any API error or exception
            // occurred, even when later pages succeeded.
            bool sta = true;

            DateTime toDate;

            toDate = default(DateTime);

            // Finished refunds (SUCCESS or CLOSED) look back 45 days; every other status looks
            // back to 1980-01-01.
            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                toDate = System.DateTime.Now.AddDays(-45);
            else
                toDate = System.DateTime.Parse("1980-01-01");

            int Pageno = 0;
            int errorcount = 0;
            while (true)
            {
                try
                {
                    List<Top.Api.Domain.Refund> resList = new List<Top.Api.Domain.Refund>();

                    // Pageno only advances after a successful page, so an error response retries
                    // the same page.
                    GetRefundsResponse response = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, toDate, System.DateTime.Now, Pageno, 100, TBULSetting.UNION_MALL_NAME);

                    if (response.IsError)
                    {
                        System.Text.StringBuilder mailstr = new System.Text.StringBuilder();
                        mailstr.AppendLine("<span>TBUL 运行获取退款明细状态方法时出错:");
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("出错信息:" + response.ErrMsg);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("详细参数: ");
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("退款状态： " + ReturnStatus.ToString());
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("操作人:" + Environment.UserName);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("操作机号:" + Environment.MachineName);
                        mailstr.AppendLine("</br>");
                        mailstr.AppendLine("</span>");

                        sta = false;

                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行GetRefundTradeListTaoBao方法时出错", mailstr.ToString());

                        // The error counter is not reset by successful pages; the sixth error in
                        // total stops the paging.
                        errorcount++;
                        if (errorcount > 5) break;
                        continue;
                    }

                    // An empty page ends the paging normally.
                    if (response.RefundOrders.Length == 0)
                    {
                        break;
                    }

                    // resList is rebuilt on every page, so the duplicate check only covers refunds
                    // within one page.
                    for (int i = 0; i < response.RefundOrders.Length; i++)
                    {
                        Top.Api.Response.RefundGetResponse responseString = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(response.RefundOrders[i].Response);
                        if (!resList.Contains(responseString.Refund)) resList.Add(responseString.Refund);
                    }

                    foreach (Top.Api.Domain.Refund refund in resList)
                    {
                        string companyCode = (refund.CompanyName == null ? "" : refund.CompanyName.ToString().Trim());
                        string companySid = (refund.Sid == null ? "" : refund.Sid.ToString().Trim());
                        string Num = refund.Num.ToString();
                        // Only the first '|'-separated piece of the SKU is kept, e.g. "A|B" gives
                        // "A"; a null SKU gives "".
                        string[] ste = (refund.Sku == null ? new string[] { } : refund.Sku.Split('|'));
                        string skuNum = "";
                        if (ste.Length > 0)
                        {
                            skuNum = ste[0];
                        }

                        // 淘宝说存第一个就OK了
                        string sqlstr = "es_office_order_taobaoAgreeremark '" + refund.Tid.ToString().Trim() + "','" + refund.Oid.ToString().Trim() + "','" + refund.RefundId.ToString().Trim() + "','" + SqlText(refund.RefundFee.ToString().Trim()) + "','" + SqlText(refund.Status.ToString().Trim()) + "',N'" + SqlText(companyCode) + "','" + SqlText(companySid) + "'," + Num + ",'" + SqlText(skuNum) + "'";
                        // GetDBData runs the procedure; its result set is not read.
                        Tiger.Common.DBClient.GetDBData(sqlstr, Tools.tiger13eshopconn);
                    }

                    Pageno++;
                }
                catch (Exception ex)
                {
                    System.Text.StringBuilder mailstr = new System.Text.StringBuilder();
                    mailstr.AppendLine("<span>TBUL 运行获取退款明细状态方法时出错:");
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("出错信息:" + ex.ToString());
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("退款状态： " + ReturnStatus.ToString());
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("操作人:" + Environment.UserName);
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("操作机号:" + Environment.MachineName);
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行GetRefundTradeListTaoBao方法时出错", mailstr.ToString());
                    // Any exception stops paging at once, with no retry, after the mail is sent.
                    sta = false;
                    break;
                }
            }

            return sta;
        }

        /// <summary>
        /// Makes two passes. Refunds waiting for seller agreement are saved as refund orders, and
        /// refunds waiting for the buyer to return the goods are added to the refund log. Each pass
        /// also marks the store orders through the procedure called in GetRefundTradeListTaoBaoNew.
        /// </summary>
        public void RefundOrderMark()
        {
            this.Log("TBUL拉退款订单开始:");
            List<refundOrder> tblist = new List<refundOrder>();

            // 查询所有已经同意退款申请的
            tblist = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_SELLER_AGREE);
            // Each refund in this pass becomes a refund-order record keyed by trade id, with the
            // refund id and item title in the note.
            foreach (refundOrder r in tblist)
            {
                // 淘宝拉单时只拉及退款申请的...
                UMOrderBLL.Instance.SaveRefundOrder(TBULSetting.UNION_MALL_ID, r.tid, "顾客申请退款 退款单号:" + r.refundid + " 宝贝名称:" + r.title);
            }

            tblist.Clear();

            // 查询所有已经退货的订单
            tblist = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_BUYER_RETURN_GOODS);
            // This pass writes log entries keyed by trade id and refund id rather than new refund
            // orders.
            foreach (refundOrder r in tblist)
            {
                UMOrderBLL.Instance.SaveRefundOrderLog(TBULSetting.UNION_MALL_ID, r.tid, r.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + r.refundid + " 宝贝名称:" + r.title);
            }

            this.Log("TBUL拉退款订单结束:");
        }

        /// <summary>
        /// Pages through refunds like GetRefundTradeListTaoBao_remark, but without a try block, so
        /// exceptions reach the caller. It returns one refundOrder for each refund whose status
        /// text matches the requested status.
        /// </summary>
        public List<refundOrder> GetRefundTradeListTaoBaoNew(Refund_Status ReturnStatus)
        {
            List<refundOrder> rolist = new List<refundOrder>();

            DateTime toDate;

            toDate = default(DateTime);

            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                toDate = System.DateTime.Now.AddDays(-45);
            else
                toDate = System.DateTime.Parse("1980-01-01");

            int Pageno = 0;
            int errorcount = 0;
            while (true)
            {
                List<Top.Api.Domain.Refund> resList = new List<Top.Api.Domain.Refund>();

                // An error response keeps Pageno unchanged, so the same page is requested again,
                // up to six errors in total.
                GetRefundsResponse response = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, toDate, System.DateTime.Now, Pageno, 100, TBULSetting.UNION_MALL_NAME);

                if (response.IsError)
                {
                    System.Text.StringBuilder mailstr = new System.Text.StringBuilder();
                    mailstr.AppendLine("<span>TBUL 运行获取退款明细状态方法时出错:");
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("出错信息:" + response.ErrMsg);
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("详细参数: ");
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("退款状态： " + ReturnStatus.ToString());
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("操作人:" + Environment.UserName);
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("操作机号:" + Environment.MachineName);
                    mailstr.AppendLine("</br>");
                    mailstr.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行GetRefundTradeListTaoBao方法时出错", mailstr.ToString());

                    errorcount++;
                    if (errorcount > 5) break;
                }
                else
                {
                    // Paging normally ends at the first empty page.
                    if (response.RefundOrders.Length == 0)
                    {
                        break;
                    }

                    for (int i = 0; i < response.RefundOrders.Length; i++)
                    {
                        Top.Api.Response.RefundGetResponse responseString = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(response.RefundOrders[i].Response);
                        if (!resList.Contains(responseString.Refund)) resList.Add(responseString.Refund);
                    }

                    foreach (Top.Api.Domain.Refund refund in resList)
                    {
                        // 检查状态是否是退款状态，如果是则更新退款状态
                        if (refund.Status == ReturnStatus.ToString())
                        {
                            // The match compares the refund's Status text with the enum name, e.g.
                            // Refund_Status.WAIT_SELLER_AGREE is compared with
                            // "WAIT_SELLER_AGREE".
                            rolist.Add(new refundOrder(refund.RefundId.ToString(), refund.Tid.ToString(), refund.Title.ToString()));

                            // The procedure receives the trade id and the status name so it can
                            // mark the store order.
                            Tiger.Common.DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + refund.Tid.ToString().Trim() + "','" + ReturnStatus + "'", Tools.tiger13eshopconn);
                        }
                    }

                    // Pageno advances only after a successful page.
                    Pageno++;
                }
            }

            return rolist;
        }

        /// <summary>
        /// Prepares text for a single-quoted SQL literal by doubling each quote, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
