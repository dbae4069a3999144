/*
 * Pulls TBCUN orders from a Taobao sync service, turns each trade into a local order, and reports
 * the local order id and status back to the service. It also ships orders, rescans paid orders to
 * resend shipment, and collects refund records. Download calls DownLoadTradeIDNew, which asks
 * GetTradeListTaoBaoNew for batches of pending trade ids. For each id it calls
 * DownLoadTradeDetailNew, which builds an Order through GetOrderTaobao, saves it through
 * MyController and marks the trade with SaveProcessOrder. Failures are mostly caught and reported
 * by mail and log rather than thrown. The instance caches the controller and the app name, and
 * processMsg holds the latest progress text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;//进程管理空间，用来获取中间语言（委托）、启动程序和进程等等。
using Tiger.EShop.BusinessLogic;
using Tiger.Common;
using Tiger.EShop.Entity;
using System.Resources;
using System.Data.SqlClient;
using System.Windows.Forms;
using UnionMallBll;
using System.Web.Services.Protocols;
using UnionMallSync.tmallsync;

namespace UnionMallSync.TBCUN
{
    /// <summary>
    /// One instance keeps the lazily built controller and the cached app name between calls.
    /// processMsg is overwritten, not appended, by each download step, so it only reflects the most
    /// recent message.
    /// </summary>
    public class TBCUNOrder : Handler, ISyncOrder 
    {
        /// <summary>
        /// 控制层
        /// </summary>
        private OrderController myController;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string processMsg = string.Empty;

        /// <summary>
        /// Cache behind AppName. It stays empty while the setting has not been read or when the
        /// read failed, so a missing setting is read again on every access.
        /// </summary>
        private string _appname;

        #region 实现 ISyncOrder 下载等方法
        /// <summary>
        /// P单下载
        /// </summary>
        public void Download()
        {
            string errmsg = string.Empty;

            Debug.Write("开始下载P单");

            // Only trades waiting for the seller to ship are pulled. The batch loop inside keeps
            // running until the sync service returns an empty list.
            DownLoadTradeIDNew(Trade_Status.WAIT_SELLER_SEND_GOODS);

            if (!string.IsNullOrEmpty(errmsg))
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                   , "TBCUN拉单错误信息", errmsg + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);
        }

        /// <summary>
        /// 保存头信息,明细信息,点数操作.
        /// </summary>
        public void SaveOrder()
        {
        }

        /// <summary>
        /// 发货
        /// </summary>
        /// <param name="OrderID">平台订单ID</param>
        public void Completed(string OrderID)
        {
            Log("TBCUN发货程序开始:" + OrderID);
            bool ospsend = false;
            string errmsg = string.Empty;

            // Both properties are read for the local order id. A non-empty value in either one
            // makes the method return before any shipment call is made.
            string returnid = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string roederid = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
            if (!string.IsNullOrEmpty(returnid) || !string.IsNullOrEmpty(roederid))
            {
                Log("退换货单不执行发货:" + returnid + roederid);
                return;
            }

            // SendGood reports the outcome through its return value and fills errmsg by ref with
            // the reason for a failure.
            ospsend = this.MyController.SendGood(OrderID, ref errmsg);
            if (ospsend)
                Log("TBCUNOrder Completed(" + OrderID + ")执行成功!");
            else
            {
                // Errors whose text says the order was already shipped are logged with flag F. All
                // other errors are logged with flag R and a message saying a re-send is being
                // tried. The flag is passed straight to Log.
                if (errmsg.Contains("重复发货") || errmsg.Contains("已经发货"))
                    Log("TBCUN发货出错(" + OrderID + ") 错误信息：" + errmsg, "F");
                else
                    Log("TBCUN发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + errmsg, "R");
            }

            Log("TBCUN发货程序结束:" + OrderID);
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel()
        {
        }

        public void Cancel(string orderid)
        {
        }

        /// <summary>
        /// 退款
        /// </summary>
        public void Refund()
        {
        }

        /// <summary>
        /// 发货重测
        /// </summary>
        public void ClearSendGood()
        {
        }

        /// <summary>
        /// 等待卖家发货	TRADE_NO_CREATE_PAY没有创建支付宝交易
        /// </summary>
        /// <param name="OrderID"></param>
        public void GotAPayment(string OrderID)
        {
        }

        /// <summary>
        /// 审核
        /// </summary>
        public void VerifyOrder(string OrderID)
        {
        }
        #endregion

        #region 实现 IOrder 自身方法
        /// <summary>
        /// 扫描发货TB订单
        /// </summary>
        /// <param name="stat"></param>
        public void ReCompleted(string stat)
        {
            //1、获取需要扫描的订单

            Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable dtOrder = null;//Order

            // The order cache is cleared once, before any trade in the scan is looked up.
            OrderManager.Instance.RemoveAllOrderCache();

            //扫描等待卖家发货
            System.Collections.Generic.List<string> tradeList;

            // The window runs from 1980-01-01 through today. GetTradeListTaoBaoByStatus adds one
            // day to the end date, so trades from anywhere in today are included. The status is
            // fixed here to WAIT_SELLER_SEND_GOODS.
            tradeList = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), System.DateTime.Now.Date, UnionMallSync.tmallsync.Trade_Status.WAIT_SELLER_SEND_GOODS);
            Log("开始扫描订单,共:" + tradeList.Count.ToString());
            for (int index = 0; index < tradeList.Count; index++)
            {
                try
                {
                    Log("第" + index.ToString() + "个," + tradeList[index]);
                    // Maps the platform trade id to a local order id. An empty result means no
                    // local order exists, and the trade is passed over.
                    string orderid = OrderManager.Instance.GetGenedOrderID("TBCUN", tradeList[index]);
                    if (!string.IsNullOrEmpty(orderid))
                    {
                        dtOrder = OrderManager.Instance.GetDTOrderHeader(orderid);
                        if (dtOrder.Count > 0)
                        {
                            // Shipment is resent only for local orders with status Y and an
                            // express number longer than five characters after trimming. For
                            // example, ' AB1234567 ' qualifies and '12345' does not.
                            if (dtOrder[0].Status == "Y" && dtOrder[0].ExpressNo.Trim().Length > 5)
                            {
                                string retstr = string.Empty;
                                // Neither the result nor the returned text is checked here. An
                                // order that fails stays in the queried status and is picked up
                                // again by a later scan.
                                MyController.SendGood(orderid, ref retstr);

                            }
                        }
                    }

                }
                catch
                {
                    // A failure on one trade is logged with flag F and the loop goes on. One bad
                    // order therefore does not stop the rest of the scan.
                    Log(tradeList[index] + "出错" + index.ToString(), "F");
                }

            }
            Log("扫描结束");


        }

        #endregion

        /// <summary>
        /// 控制层
        /// </summary>
        public OrderController MyController
        {
            // Creates one OrderController on first access and hands back the same instance
            // afterwards.
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        public string AppName
        {

            get
            {
                if (string.IsNullOrEmpty(_appname))
                {
                    try
                    {
                        // Reads TBAPPNAME from the app settings, trimmed and upper-cased, so '
                        // app3 ' becomes 'APP3'. A missing key makes ToString throw, which lands
                        // in the catch and leaves the cache empty.
                        _appname = System.Configuration.ConfigurationManager.AppSettings["TBAPPNAME"].ToString().Trim().ToUpper();
                    }
                    catch
                    {
                        _appname = "";
                    }
                }
                return _appname;

            }
        }

        #region taobao
        /// <summary>
        /// 挑选订单
        /// </summary>
        /// <param name="fromDate">开始日期</param>
        /// <param name="toDate">结束日期</param>
        /// <param name="status">状态</param>
        /// <returns>订单队列</returns>
        public System.Collections.Generic.List<string> GetTradeListTaoBaoByStatus(DateTime fromDate, DateTime toDate, Trade_Status status)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            // The end is moved forward one day so that all of toDate is covered. With toDate at
            // today's midnight, the window ends at tomorrow's midnight.
            toDate = toDate.AddDays(1);
            try
            {
                // Pages are requested from index 0 with 1000 trades per page. Paging continues
                // until a page comes back with no orders.
                int pageno = 0;
                while (true)
                {
                    Trade_FullinfosGetResponse response = UnionMallSync.TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageno, 1000, TBCUNSetting.UNION_MALL_NAME);
                    for (int index = 0; index < response.Orders.Length; index++)
                    {
                        // A trade id that appears again on a later page is kept only once. Each
                        // check is a linear scan of the list gathered so far.
                        if (!list.Contains(response.Orders[index].Tid.ToString()))
                            list.Add(response.Orders[index].Tid.ToString());

                    }
                    // The empty-page test runs after the copy loop. An empty page adds nothing and
                    // ends paging.
                    if (response.Orders.Length == 0)
                    {
                        break;
                    }
                    pageno++;
                }
            }
            catch (Exception e)
            {
                // An exception on any page ends paging. The ids gathered up to that point are
                // still returned, and the error text is mailed.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"),
                  Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                 , "TBCUN提取订单列表出错", e.Message + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);
            }
            return list;
        }

        /// <summary>
        /// 下载订单
        /// </summary>
        public void DownLoadTradeIDNew(UnionMallSync.tmallsync.Trade_Status orderStat = UnionMallSync.tmallsync.Trade_Status.EMPTY)
        {
            // The enum name is used only for the log line. The default EMPTY is passed through to
            // the service unchanged.
            string stat = orderStat.ToString();
            Log("TBCUN拉订单头开始:下载状态:"+stat);
            // Asks for at most 100 trade ids that are still pending in the sync service's process
            // queue.
            System.Collections.Generic.List<string> tradeIDList = GetTradeListTaoBaoNew(orderStat, 100);
            Log("队列一共:" + tradeIDList.Count.ToString());
            //100条提取一次,直到无订单
            while (tradeIDList.Count > 0)
            {
                // Each id in the batch is handled on its own. An exception from one id does not
                // stop the others.
                for (int index = 0; index < tradeIDList.Count; index++)//只要还有订单列表，就处理
                {
                    string tradeid = tradeIDList[index];
                    try
                    {
                        // This call does its own marking back to the service for every outcome it
                        // handles, so only exceptions that escape it reach the catch below.
                        DownLoadTradeDetailNew(tradeid);
                    }
                    catch
                    {
                        // When the detail step throws, the trade is still marked with an empty
                        // local id and empty status. If the service answers with an error, a mail
                        // is sent naming the trade and the error message.
                        UnionMallSync.tmallsync.GetSaveResponse saveresp = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid),
                            "", "", TBCUNSetting.UNION_MALL_NAME);
                        if (saveresp.IsError)
                        {

                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"),
                               Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                              , "TBCUN拉单错误信息", tradeid + "确认已拉单出错," + saveresp.ErrMsg + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);

                        }
                    }

                }

                // The while loop ends only when a fetch returns no ids. It keeps going for as long
                // as the service returns ids, including ids already handled in an earlier batch.
                tradeIDList = GetTradeListTaoBaoNew(orderStat, 100);
                Log("队列一共:" + tradeIDList.Count.ToString());
            }

            Log("TBCUN拉订单头结束:");
        }

        /// <summary>
        /// Fetches up to total pending trade ids. The call is retried up to five times with a
        /// three-second pause between tries. After five failed tries an empty list is returned
        /// without any mail, because those exceptions are caught inside the retry loop.
        /// </summary>
        public System.Collections.Generic.List<string> GetTradeListTaoBaoNew(UnionMallSync.tmallsync.Trade_Status status, int total)
        {
            System.Collections.Generic.List<string> tradeList = new System.Collections.Generic.List<string>();

            try
            {
                UnionMallSync.tmallsync.GetProcessOrdersResponse[] response;
                //保证一定真正的下载
                int trycount = 0;
                bool result = false;
                string errmsg = string.Empty;
                // result turns true after the first call that completes, so a successful first try
                // makes exactly one request.
                while (result == false && trycount < 5)
                {
                    try
                    {
                        // With no app name configured, -1 is sent in place of an app number.
                        if (!string.IsNullOrEmpty(AppName))
                        {
                            // An app name such as 'APP3' loses its 'APP' text and parses to 3. A
                            // value that is not numeric after that throws, which counts as a
                            // failed try.
                            int iappname = int.Parse(AppName.Replace("APP", ""));
                            response = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, iappname, TBCUNSetting.UNION_MALL_NAME);

                        }
                        else
                            response = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, -1, TBCUNSetting.UNION_MALL_NAME);

                        for (int index = 0; index < response.Length; index++)
                        {
                            // Duplicate trade ids within the reply are added only once.
                            if (!tradeList.Contains(response[index].Tid.ToString()))
                                tradeList.Add(response[index].Tid.ToString());

                        }
                        result = true;
                    }
                    catch (Exception)
                    {
                        // Waits three seconds by spinning while Application.DoEvents pumps Windows
                        // messages. A hosting form stays responsive, but the thread stays busy for
                        // the whole wait.
                        DateTime waittime = DateTime.Now.AddSeconds(3);
                        while (waittime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }

                        // The counter rises only on failure. Five failures end the loop, and
                        // tradeList may then still hold ids from none of the tries.
                        trycount++;
                    }
                }

            }
            catch (Exception e)
            {
                // Only exceptions raised outside the retry loop get here. Those raised by the
                // service call are absorbed by the retry catch.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"),
                  Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                 , "TBCUN提取订单列表出错", e.Message + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);
            }
            return tradeList;
        }


        /// <summary>
        /// 下载订单明细 同时生成订单并保存
        /// 订单处理方式 :  e店订单 步骤
        /// 1 检验tbcun是否拉取过此订单
        ///     1.1 拉去过的话 获取镜像订单 id = eshopoid
        ///     1.2 调用tb通知 通知tb 已经下载过此单
        /// </summary>
        /// <param name="tradeid"></param>
        public void DownLoadTradeDetailNew(string tradeid)
        {
            //1 检验tbcun是否拉取过此订单
            string eshopOid = OrderManager.Instance.GetGenedOrderID(TBCUNSetting.UNION_MALL_ID, tradeid);
            // A local order already mapped to this trade is checked before anything is fetched
            // from the platform.
            if (!string.IsNullOrEmpty(eshopOid))
            {
                string orderStat = UMOrderBLL.Instance.GetOrderStatus(eshopOid);

                // For status P, Y or T the service is only told the existing id and status, and
                // the method returns. ToUpper lets lower-case codes match as well. Other statuses
                // fall through to a full fetch.
                if ((orderStat.ToUpper() == "P")||(orderStat.ToUpper() == "Y") || orderStat.ToUpper() == "T")
                {
                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), eshopOid, orderStat, TBCUNSetting.UNION_MALL_NAME);
                    return;
                }

            }

            // GetOrderTaobao returns null when the detail call reported an error. When parsing
            // threw part-way, it returns an Order with only some fields filled.
            Order order = GetOrderTaobao(tradeid);//生成e店订单

            Debug.Write("下载订单详情:" + tradeid);

            // The order must be non-null, carry no genOrderError and hold at least one item.
            // Anything else goes to the final else, which marks the trade with status F.
            if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                int downloadOrderStat = 0;//0:返回 1:成功
                // Only WAIT_SELLER_SEND_GOODS counts as a finished download (1). Any other
                // platform status leaves the value at 0.
                if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                {
                    downloadOrderStat = 1;
                }

                //检验订单是否已生成
                string eOrderId = OrderManager.Instance.GetGenedOrderID(TBCUNSetting.UNION_MALL_ID, order.deal_code);
                // Looks the mapping up again by deal_code, the trade id taken from the fetched
                // detail. A local order found here is one whose status was not P, Y or T, and it
                // goes to the repair branch below.
                if (string.IsNullOrEmpty(eOrderId))
                {
                    try
                    {
                        eOrderId = OrderManager.Instance.GenNewUnionMallOrderID();
                        processMsg = "TBCUN拉单开始:" + eOrderId + ":" + order.deal_code;
                        Log(processMsg);
                        if (downloadOrderStat == 0)
                        {
                            // Orders downloaded in any status other than waiting for shipment get
                            // the WAITP property set to Y before they are saved.
                            OrderManager.Instance.SaveOrderPropertye(eOrderId, "WAITP", "Y");
                        }

                        MyController.SaveOrder(order, eOrderId, "TBCUN");

                        // Stores the trade-to-order mapping. A finished download is stored with Y
                        // and 1; any other download is stored with D and 2.
                        UMOrderBLL.Instance.SaveTradeIDToEshopID(TBCUNSetting.UNION_MALL_ID, order.deal_code, eOrderId, downloadOrderStat == 1 ? "Y" : "D", downloadOrderStat == 1 ? 1 : 2);

                        processMsg = "TBCUN拉单完成:" + eOrderId + ":" + order.deal_code;
                        Log(processMsg);

                        Debug.Write("完成一次拉单:" + eOrderId);

                        string status = UMOrderBLL.Instance.GetOrderStatus(eOrderId);
                        // If CheckEshopOrderDownloadStat accepts the saved order, the service
                        // receives the real id and status. Otherwise it receives empty values.
                        if (UMOrderBLL.Instance.CheckEshopOrderDownloadStat(eOrderId))
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), eOrderId, status, TBCUNSetting.UNION_MALL_NAME);
                        else
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBCUNSetting.UNION_MALL_NAME);



                    }
                    catch (Exception ex)
                    {
                        // On any failure while saving, the trade is marked with empty values, the
                        // error is mailed, and the trade is recorded as failed through
                        // SaveTradeIDFail.
                        UnionMallSync.tmallsync.GetSaveResponse saveresp = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code),
                            "", "", TBCUNSetting.UNION_MALL_NAME);
                        processMsg = "TBCUN拉单错误信息 " + tradeid + " " + ex.Message;
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                            , "TBCUN拉单错误信息", tradeid + " " + ex.Message + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);

                        UMOrderBLL.Instance.SaveTradeIDFail(TBCUNSetting.UNION_MALL_ID, tradeid);

                    }

                }
                else
                {
                    // Repair branch for a trade that already has a local order. The status read
                    // here drives both checks below.
                    string status = UMOrderBLL.Instance.GetOrderStatus(eOrderId);
                    int timenow = DateTime.Now.Minute;
                    // A local order in status B whose trade is now paid has its paid amount
                    // compared with the local amount under mode 1, then under mode 2. The first
                    // match decides the mode passed to AfterGenOrderByTB. For example, a totalCash
                    // of 99.00 that equals GetOrderAmount(id, 1) picks mode 1 even if mode 2 also
                    // equals 99.00.
                    if (status.ToUpper() == "B")
                    {
                        if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")//有些订单 可能会变成off line的订单 第三步付款有问题
                        {

                            if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(eOrderId, 1))
                            {
                                MyController.AfterGenOrderByTB(eOrderId, order.pay_time, 1);
                                status = UMOrderBLL.Instance.GetOrderStatus(eOrderId);
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), eOrderId, status, TBCUNSetting.UNION_MALL_NAME);
                            }
                            else if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(eOrderId, 2))
                            {
                                MyController.AfterGenOrderByTB(eOrderId, order.pay_time, 2);
                                status = UMOrderBLL.Instance.GetOrderStatus(eOrderId);
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), eOrderId, status, TBCUNSetting.UNION_MALL_NAME);

                            }
                            else
                            {
                                // Neither amount matches. The trade is marked with empty values
                                // and mailed as a wrong total.
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBCUNSetting.UNION_MALL_NAME);
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                               , "TBCUN拉单错误信息", tradeid + " " + eOrderId + " 总金额不对" + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);
                                // The cleared mark stays: the trade is checked again on the next run.
                                return;
                            }
                        }
                    }
                    if (status.ToUpper() == "I")//未激活
                    {
                        // Called for its own effect. Its return value is not used here.
                        UMOrderBLL.Instance.CheckEshopOrderDownloadStat(eOrderId);

                        UnionMallSync.tmallsync.GetSaveResponse saveresp = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBCUNSetting.UNION_MALL_NAME);
                        if (saveresp.IsError)
                        {
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                                , "TBCUN拉单错误信息", order.deal_code + " " + eOrderId + " 确认已拉单出错," + saveresp.ErrMsg + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);

                        }
                    }
                    else
                    {
                        //补订单成功
                        UnionMallSync.tmallsync.GetSaveResponse saveresp1 = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), eOrderId, status, TBCUNSetting.UNION_MALL_NAME);

                    }
                }
            }
            else
            {
                //补订单失败
                UnionMallSync.tmallsync.GetSaveResponse saveresp = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid),
                           "", "F", TBCUNSetting.UNION_MALL_NAME);

                // order is null when GetOrderTaobao has already mailed and recorded the failure.
                // Only non-null orders that have a generation error or no items are logged here.
                if (order != null)
                {
                    Log("TBCUN调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }

        }

        /// <summary>
        /// 提取taobao订单
        /// </summary>
        /// <param name="dealCode"></param>
        /// <returns></returns>
        public Order GetOrderTaobao(string dealCode)
        {

            // ply is returned even when an exception stops filling it part-way. Callers can
            // therefore receive an Order that has only the fields set before the failure.
            Order ply = new Order();
            try
            {

                UnionMallSync.tmallsync.GetOrderDetailResponse response = new UnionMallSync.tmallsync.GetOrderDetailResponse();
                //保证一定真正的下载
                int trycount = 0;
                bool result = false;
                // Retries the detail call up to five times, with the same three-second
                // message-pumping wait between tries.
                while (result == false && trycount < 5)
                {
                    try
                    {
                        // A successful call replaces response with a new object. Error text
                        // appended on earlier failed tries is dropped, and only the reply's own
                        // ErrMsg is kept.
                        response = TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TBCUNSetting.UNION_MALL_NAME);
                        result = true;
                    }
                    catch (Exception ext)
                    {
                        DateTime waittime = DateTime.Now.AddSeconds(3);
                        while (waittime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        // Each failed try appends '|' and the exception text. After five failures
                        // ErrMsg holds all five messages, and the trade is rejected below.
                        response.ErrMsg += "|" + ext.Message;
                        trycount++;
                    }
                }

                // A non-empty ErrMsg, whether from the service or from five failed tries, rejects
                // the trade. The error is mailed, the trade is recorded as failed, and null is
                // returned.
                if (!string.IsNullOrEmpty(response.ErrMsg))
                {
                    processMsg = "提取订单出错 " + dealCode + " " + response.ErrMsg;
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"),
                        "TBCUN提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + response.ErrMsg + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);

                    UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBCUNSetting.UNION_MALL_ID, dealCode);

                    return null;
                }

                string orderResult = response.Result;
                // Quoted "true" and "false" lose their quotes, so the parser reads them as
                // booleans rather than strings.
                orderResult = orderResult.Replace("\"true\"", "true");
                orderResult = orderResult.Replace("\"false\"", "false");
                var trdFullResp = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeFullinfoGetResponse>(orderResult);
                Top.Api.Domain.Trade trd = new Top.Api.Domain.Trade();

                // The parsed trade replaces the empty Trade created on the line above, and every
                // field below is read from it.
                trd = trdFullResp.Trade;


                // A null email becomes empty here. The empty case is filled later from the
                // receiver mobile.
                ply.buyer_uin = trd.BuyerEmail == null ? string.Empty : trd.BuyerEmail;
                ply.buyer_name = trd.BuyerNick == null ? string.Empty : trd.BuyerNick;
                // Single quotes are replaced with spaces in the buyer name, remark, address,
                // receiver name and mark description.
                ply.buyer_name = ply.buyer_name.Replace("'", " ");

                // The buyer and seller notes are joined with no separator. In C# a null part
                // concatenates as empty, so missing notes leave no gap.
                ply.buyerRemark = trd.BuyerMessage + trd.BuyerMemo + trd.TradeMemo + trd.SellerMemo + trd.SellerMemo;
                ply.buyerRemark = ply.buyerRemark.Replace("'", " ");

                // When the platform gives no city, the province text is removed from the address.
                // The city is then taken up to and including the first 市, or else the first 自治州.
                // For example, province 浙江省 and address 浙江省杭州市西湖区 give 杭州市. With neither marker
                // present, the city falls back to the province.
                if (trd.ReceiverCity == null)
                {
                    string tmpaddress = trd.ReceiverAddress;
                    if (!string.IsNullOrEmpty(trd.ReceiverState))
                        tmpaddress = tmpaddress.Replace(trd.ReceiverState, "");
                    string city = trd.ReceiverState;
                    try
                    {
                        if (tmpaddress.Contains("市"))
                        {
                            city = tmpaddress.Substring(0, tmpaddress.IndexOf("市") + 1);
                        }
                        else if (tmpaddress.Contains("自治州"))
                        {
                            // 3 is the length of 自治州, so the marker itself is kept in the city.
                            city = tmpaddress.Substring(0, tmpaddress.IndexOf("自治州") + 3);
                        }
                    }
                    catch
                    { }

                    ply.city = city;
                }
                else
                    ply.city = trd.ReceiverCity;

                // shiparea takes ReceiverCity exactly as given, or empty when it is null, even
                // when a city was derived above.
                ply.shiparea = trd.ReceiverCity == null ? string.Empty : trd.ReceiverCity;
                ply.create_time = trd.Created == null ? string.Empty : trd.Created;
                ply.deal_code = trd.Tid.ToString();
                ply.alyPayID = string.IsNullOrEmpty(trd.BuyerAlipayNo) ? string.Empty : trd.BuyerAlipayNo;
                ply.dealPayTypeDesc = string.IsNullOrEmpty(trd.BuyerAlipayNo) ? string.Empty : "支付宝支付";
                ply.district = trd.ReceiverDistrict == null ? string.Empty : trd.ReceiverDistrict;
                // freight is the COD fee plus postage, converted to int. Convert.ToInt32 on a
                // decimal rounds half to even, so a CodFee of 0 and a PostFee of 12.50 give 12,
                // while 13.50 gives 14.
                ply.freight = trd.PostFee == null ? 0 : Convert.ToInt32(decimal.Parse(trd.CodFee) + decimal.Parse(trd.PostFee));
                // A trade with no payment time gets the fixed date 1980-01-01.
                ply.pay_time = trd.PayTime == null ? "1980-01-01" : trd.PayTime;
                ply.province = trd.ReceiverState == null ? string.Empty : trd.ReceiverState;
                ply.receive_addr = trd.ReceiverAddress == null ? string.Empty : trd.ReceiverAddress;
                // The stored address is city, district and street joined by single spaces, so the
                // derived city leads the address.
                ply.receive_addr = ply.city + " " + ply.district + " " + ply.receive_addr;
                ply.receive_addr = ply.receive_addr.Replace("'", " ");

                ply.receive_mobile = trd.ReceiverMobile == null ? string.Empty : trd.ReceiverMobile;
                ply.ErrorMsg = trd.MarkDesc == null ? string.Empty : trd.MarkDesc;
                ply.ErrorMsg = ply.ErrorMsg.Replace("'", " ");
                if (string.IsNullOrEmpty(ply.buyer_uin.Trim()))
                {
                    // With no buyer email, the buyer id is built from the trimmed receiver mobile
                    // and a fixed suffix. If the mobile is empty too, the id is only the suffix.
                    ply.buyer_uin = ply.receive_mobile.Trim() + "@eshop.example";
                }

                ply.receive_name = trd.ReceiverName == null ? string.Empty : trd.ReceiverName;
                ply.receive_name = ply.receive_name.Replace("'", " ");

                ply.receive_postcode = trd.ReceiverZip == null ? string.Empty : trd.ReceiverZip;
                // Postcodes longer than six characters are cut to the first six.
                if (ply.receive_postcode.Length > 6)
                    ply.receive_postcode = ply.receive_postcode.Substring(0, 6);

                // Spaces are removed from the phone number, and the result is cut to 18
                // characters.
                if (trd.ReceiverPhone == null)
                    ply.receive_tel = string.Empty;
                else if (trd.ReceiverPhone.Replace(" ", "").Length > 18)
                    ply.receive_tel = trd.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                else
                    ply.receive_tel = trd.ReceiverPhone.Replace(" ", "");



                // totalCash is the amount the buyer actually paid for the whole trade. It is the
                // basis for the discount figures at the end.
                ply.totalCash = decimal.Parse(trd.Payment);



                // For stepped payment trades, the amount paid so far is kept separately and the
                // order is flagged.
                if (trdFullResp.Trade.Type.ToLower() == "step")
                {
                    ply.StepPaycash = decimal.Parse(trd.StepPaidFee);
                    ply.IsStepPay = true;
                }


                // Sub-orders are merged into one item per SKU. The SKU is OuterSkuId or, when that
                // is null, OuterIid.
                System.Collections.Generic.List<OrderItem> list = new System.Collections.Generic.List<OrderItem>();

                decimal sum0 = 0;
                decimal sum = 0;
                foreach (Top.Api.Domain.Order order in trd.Orders)
                {
                    int quantity = 0;
                    quantity = int.Parse(order.Num.ToString());
                    // dlprice is the line total after any split discount (DivideOrderFee). When no
                    // split is given, the line's Payment is used instead.
                    decimal dlprice = decimal.Parse(order.DivideOrderFee == null ? order.Payment : order.DivideOrderFee);

                    bool isin = false;
                    foreach (OrderItem o in list)
                    {
                        string sku = "";
                        if (order.OuterSkuId == null)
                        {
                            sku = order.OuterIid;
                        }
                        else
                        {
                            sku = order.OuterSkuId;
                        }

                        if (o.skun == sku)
                        {
                            isin = true;
                            decimal itemretailprice = 0;
                            int itemnum = Convert.ToInt32(order.Num);
                            // For a closed sub-order, the unit price used for the comparison comes
                            // from TotalFee, while the averaging below still uses dlprice.
                            if (order.Status == "TRADE_CLOSED")
                            {
                                itemretailprice = decimal.Parse(order.TotalFee) / itemnum;
                            }
                            else
                            {
                                itemretailprice = dlprice / itemnum;
                            }
                            // The same unit price only raises the count. A different price gives a
                            // count-weighted average. For example, 2 units at 10 plus a line of 2
                            // units costing 24 gives (10*2+24)/4 = 11 for 4 units.
                            if (o.item_RetailPrice == itemretailprice)
                            {
                                o.item_Count += itemnum;
                            }
                            else
                            {
                                o.item_RetailPrice = (o.item_RetailPrice * o.item_Count + dlprice) / (o.item_Count + itemnum);
                                o.item_Count += itemnum;
                            }


                            // sum0 collects the discounted line totals and sum collects each
                            // line's Payment. The two feed the two discount figures below.
                            sum0 += dlprice;
                            sum += decimal.Parse(order.Payment);
                        }
                    }
                    if (!isin)
                    {
                        OrderItem item = new OrderItem();

                        item.item_Count = Convert.ToInt32(order.Num);
                        item.item_AdjustPrice = 0;
                        item.item_code = order.Iid;
                        item.item_DetailLink = order.PicPath;
                        item.item_name = order.Title;
                        if (order.Status == "TRADE_CLOSED")
                        {
                            item.item_RetailPrice = dlprice / item.item_Count;
                        }
                        else
                        {
                            item.item_RetailPrice = dlprice / item.item_Count;
                        }


                        // retail price times count gives back dlprice, apart from rounding in the
                        // decimal division.
                        sum0 += item.item_RetailPrice * item.item_Count;
                        sum += decimal.Parse(order.Payment);

                        if (order.OuterSkuId == null)
                        {
                            item.skun = order.OuterIid;
                        }
                        else
                        {
                            item.skun = order.OuterSkuId;
                        }



                        list.Add(item);
                    }
                }
                // The discount is item totals plus freight minus paid. For example, items 100 plus
                // freight 10 against 95 paid gives 15. cuponfee_nocalc uses line Payment values
                // instead of split totals.
                ply.cuponfee = sum0 + ply.freight - ply.totalCash;
                ply.cuponfee_nocalc = sum + ply.freight - ply.totalCash;

                ply.item_list = list;
                // Both a null city and a blank city fall back to the district.
                if (ply.city == null)
                {
                    ply.city = ply.district;
                }
                if (string.IsNullOrEmpty(ply.city.Trim()))
                {
                    ply.city = ply.district;
                }


                // This status is what DownLoadTradeDetailNew compares with WAIT_SELLER_SEND_GOODS.
                ply.MallOrderStatus = trd.Status == null ? string.Empty : trd.Status;
            }
            catch (Exception e)
            {
                // A parse or field error is logged, mailed and recorded as failed, and ply is
                // returned as it stands.
                Log("提取订单出错:" + e.Message);
                processMsg = "提取订单出错 " + dealCode + " " + e.Message;
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                            , "TBCUN提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + e.Message + "</br>操作人: " + System.Environment.UserName + "</br>操作机号: " + System.Environment.MachineName);

                UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(TBCUNSetting.UNION_MALL_ID, dealCode);
            }
            return ply;
        }
        #endregion

        #region refund taobao 退款订单(我们单子如果退货退款都必须标记为退款，标记退款将不能退货)
        /// <summary>
        /// 退款订单
        /// </summary>
        public void RefundOrderMark()
        {
            Log("TBCUN拉退款订单开始:");
            List<refundOrder> refundorderlist = new List<refundOrder>();
            // Refunds waiting for the seller's agreement are each saved against their trade, with
            // a note holding the refund id and item title.
            refundorderlist = GetRefundTradeListTaoBaoNew(UnionMallSync.tmallsync.Refund_Status.WAIT_SELLER_AGREE);

            foreach (refundOrder refundorder in refundorderlist)
            {
                UnionMallBll.UMOrderBLL.Instance.SaveRefundOrder(TBCUNSetting.UNION_MALL_ID, refundorder.tid, "顾客申请退款 退款单号:" + refundorder.refundid + " 宝贝名称:" + refundorder.title);
            }
            refundorderlist.Clear();

            // Refunds waiting for the buyer to return goods are written to the refund log with
            // their refund id instead.
            refundorderlist = GetRefundTradeListTaoBaoNew(UnionMallSync.tmallsync.Refund_Status.WAIT_BUYER_RETURN_GOODS);
            foreach (refundOrder refundorder in refundorderlist)
            {
                UnionMallBll.UMOrderBLL.Instance.SaveRefundOrderLog(TBCUNSetting.UNION_MALL_ID, refundorder.tid, refundorder.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + refundorder.refundid + " 宝贝名称:" + refundorder.title);
            }
            Log("TBCUN拉退款订单结束:");
        }
        /// <summary>
        /// 退款订单
        /// </summary>
        /// <param name="ReturnStatus">退款状态</param>
        public List<refundOrder> GetRefundTradeListTaoBaoNew(UnionMallSync.tmallsync.Refund_Status ReturnStatus)
        {
            List<refundOrder> refundorderlist = new List<refundOrder>();
            DateTime stime;
            // For SUCCESS and CLOSED, only the last 45 days are queried. For every other status,
            // the query starts at 1980-01-01.
            if (ReturnStatus == UnionMallSync.tmallsync.Refund_Status.SUCCESS || ReturnStatus == UnionMallSync.tmallsync.Refund_Status.CLOSED)/////同步所有退货标识
                stime = DateTime.Now.AddDays(-45);//获取最近时间内的退款状态，实践时间最好大于15天，clo-1df极有风险
            else
                stime = DateTime.Parse("1980-01-01");

            int pageNo = 0;//淘宝售后页数
            int tryTimes = 0;//重新拉取次数
            while (true)
            {
                List<Top.Api.Domain.Refund> refundresults = new List<Top.Api.Domain.Refund>();
                // Requests pages of 100 refunds from stime up to now. An exception thrown by this
                // call is not caught here and ends the method.
                UnionMallSync.tmallsync.GetRefundsResponse response = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, stime, System.DateTime.Now, pageNo, 100, TBCUNSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    // tryTimes counts errors across the whole call, not per page, and is never
                    // reset. Six errors spread over different pages also end the loop, returning
                    // only the refunds collected so far.
                    tryTimes++;
                    if (tryTimes > 5)
                    {
                        StringBuilder exceptionmessage = new StringBuilder();
                        exceptionmessage.AppendLine("<span>TBCUN 运行获取退款明细状态方法时出错:");
                        exceptionmessage.AppendLine("</br>");
                        exceptionmessage.AppendLine("出错信息:" + response.ErrMsg);
                        exceptionmessage.AppendLine("</br>");
                        exceptionmessage.AppendLine("详细参数: ");
                        exceptionmessage.AppendLine("</br>");
                        exceptionmessage.AppendLine("退款状态： " + ReturnStatus.ToString());
                        exceptionmessage.AppendLine("</br>");
                        exceptionmessage.AppendLine("操作人:" + System.Environment.UserName);
                        exceptionmessage.AppendLine("</br>");
                        exceptionmessage.AppendLine("操作机号:" + System.Environment.MachineName);
                        exceptionmessage.AppendLine("</br>");
                        exceptionmessage.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                                    , "TBCUN 运行GetRefundTradeListTaoBao方法时出错", exceptionmessage.ToString());
                        break;
                    }
                    else
                    {
                        DateTime waittime = DateTime.Now.AddSeconds(3);
                        while (waittime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        // continue retries the same page number after the three-second wait.
                        continue;
                    }
                }
                else
                {
                    // An empty page means every page has been read.
                    if (response.RefundOrders.Length == 0)
                    {
                        break;
                    }
                    for (int index = 0; index < response.RefundOrders.Length; index++)
                    {
                        var refundFullResp = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(response.RefundOrders[index].Response);
                        // refundresults is new for each page, so duplicates are only dropped
                        // within a single page.
                        if (!refundresults.Contains(refundFullResp.Refund))
                            refundresults.Add(refundFullResp.Refund);

                    }

                    foreach (var refundresult in refundresults)
                    {
                        // Only refunds whose status string equals the enum name are kept. For
                        // example, a WAIT_SELLER_AGREE query keeps only refunds reporting
                        // WAIT_SELLER_AGREE.
                        if (refundresult.Status == ReturnStatus.ToString())
                        {
                            refundorderlist.Add(new refundOrder(refundresult.RefundId.ToString(), refundresult.Tid.ToString(), refundresult.Title.ToString()));
                            // Each kept refund also calls the stored procedure with the trimmed
                            // trade id and the status enum name.
                            Tiger.Common.DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + refundresult.Tid.ToString().Trim() + "','" + ReturnStatus + "'", Tools.tiger13eshopconn);
                        }
                    }

                    pageNo++;
                }
            }

            return refundorderlist;
        }

        /// <summary>
        /// 退款订单remark
        /// </summary>
        /// <param name="ReturnStatus">退款状态</param>
        public bool GetRefundTradeListTaoBao_remark(UnionMallSync.tmallsync.Refund_Status ReturnStatus)
        {
            // Returns true when paging ends on an empty page. It returns false after more than
            // five error replies or after any exception, and the failure is mailed in both cases.
            bool result = true;
            DateTime stime;
            if (ReturnStatus == UnionMallSync.tmallsync.Refund_Status.SUCCESS || ReturnStatus == UnionMallSync.tmallsync.Refund_Status.CLOSED)/////同步所有退货标识
                stime = DateTime.Now.AddDays(-45);//获取最近时间内的退款状态，实践时间最好大于15天，clo-1df极有风险
            else
                stime = DateTime.Parse("1980-01-01");

            int pageNo = 0;//淘宝售后页数
            int tryTimes = 0;//重新拉取次数
            while (true)
            {
                try
                {
                    List<Top.Api.Domain.Refund> refundresults = new List<Top.Api.Domain.Refund>();
                    UnionMallSync.tmallsync.GetRefundsResponse response = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, stime, System.DateTime.Now, pageNo, 100, TBCUNSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        tryTimes++;
                        if (tryTimes > 5)
                        {
                            StringBuilder exceptionmessage = new StringBuilder();
                            exceptionmessage.AppendLine("<span>TBCUN 运行获取退款明细状态方法时出错:");
                            exceptionmessage.AppendLine("</br>");
                            exceptionmessage.AppendLine("出错信息:" + response.ErrMsg);
                            exceptionmessage.AppendLine("</br>");
                            exceptionmessage.AppendLine("详细参数: ");
                            exceptionmessage.AppendLine("</br>");
                            exceptionmessage.AppendLine("退款状态： " + ReturnStatus.ToString());
                            exceptionmessage.AppendLine("</br>");
                            exceptionmessage.AppendLine("操作人:" + System.Environment.UserName);
                            exceptionmessage.AppendLine("</br>");
                            exceptionmessage.AppendLine("操作机号:" + System.Environment.MachineName);
                            exceptionmessage.AppendLine("</br>");
                            exceptionmessage.AppendLine("</span>");
                            result = false;
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C")
                                        , "TBCUN 运行GetRefundTradeListTaoBao方法时出错", exceptionmessage.ToString());
                            break;
                        }
                        else
                        {
                            DateTime waittime = DateTime.Now.AddSeconds(3);
                            while (waittime.Ticks > DateTime.Now.Ticks)
                            {
                                Application.DoEvents();
                            }
                            continue;
                        }
                    }
                    else
                    {
                        if (response.RefundOrders.Length == 0)
                        {
                            break;
                        }
                        for (int index = 0; index < response.RefundOrders.Length; index++)
                        {
                            var refundFullResp = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(response.RefundOrders[index].Response);
                            if (!refundresults.Contains(refundFullResp.Refund))
                                refundresults.Add(refundFullResp.Refund);

                        }

                        foreach (var refundresult in refundresults)
                        {
                            // Single quotes are doubled so the values can sit inside SQL string
                            // literals. A null company or sid becomes empty.
                            string companyname = refundresult.CompanyName == null ? "" : refundresult.CompanyName.ToString().Trim().Replace("'", "''");
                            string sid = refundresult.Sid == null ? "" : refundresult.Sid.ToString().Trim().Replace("'", "''");
                            string num = refundresult.Num.ToString();
                            // Sku is split on '|', and only the first segment is kept. A null Sku
                            // gives an empty sku.
                            string[] skus = refundresult.Sku == null ? new string[] { } : refundresult.Sku.Split('|');
                            string sku = "";
                            if (skus.Length > 0)
                            {
                                sku = skus[0].Replace("'", "''");
                            }
                            // Calls the stored procedure with trade id, sub-order id, refund id,
                            // refund fee, status, company as a Unicode literal, sid, count with no
                            // quotes, and sku.
                            string sql = "es_office_order_taobaoAgreeremark '" + refundresult.Tid.ToString().Trim() + "','" + refundresult.Oid.ToString().Trim() + "','" + refundresult.RefundId.ToString().Trim() + "','" + refundresult.RefundFee.ToString().Trim().Replace("'", "''") + "','" + refundresult.Status.ToString().Trim().Replace("'", "''") + "',N'" + companyname + "','" + sid + "'," + num + ",'" + sku + "'";
                            Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn);
                        }

                        pageNo++;
                    }
                }
                catch (Exception e)
                {
                    StringBuilder exceptionmessage = new StringBuilder();
                    exceptionmessage.AppendLine("<span>TBCUN 运行获取退款明细状态方法时出错:");
                    exceptionmessage.AppendLine("</br>");
                    exceptionmessage.AppendLine("出错信息:" + e.ToString());
                    exceptionmessage.AppendLine("</br>");
                    exceptionmessage.AppendLine("退款状态： " + ReturnStatus.ToString());
                    exceptionmessage.AppendLine("</br>");
                    exceptionmessage.AppendLine("操作人:" + System.Environment.UserName);
                    exceptionmessage.AppendLine("</br>");
                    exceptionmessage.AppendLine("操作机号:" + System.Environment.MachineName);
                    exceptionmessage.AppendLine("</br>");
                    exceptionmessage.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "TBCUN 运行GetRefundTradeListTaoBao方法时出错", exceptionmessage.ToString());
                    result = false;
                    break;
                }
            }

            return result;
        }
        #endregion
    }
}
