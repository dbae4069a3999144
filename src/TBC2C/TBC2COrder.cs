/*
 * Pulls marketplace trades into the shop's order system, writes link and status marks back, ships
 * orders, closes orders the marketplace has closed, and records refunds. Download picks one of
 * three pull paths from QimenStatus and OrderEncrpy. Each path repeatedly fetches a batch of trade
 * IDs and turns each trade's detail into an Order with address, fees, merged item lines and coupon
 * figures. It then creates a shop order or reconciles an existing one, and writes a process mark
 * with the shop ID and status. Failures go to Log, SendMail or ErrSendMail through the shared err
 * field, and processMsg keeps the latest progress text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Configuration;

using Top.Api.Response;
using Top.Api.Util;

using UnionMallSync.tmallsync;
using Tiger.EShop.BusinessLogic;
using Top.Api.Domain;
using Tiger.EShop.Entity;
using Tiger.Common;
using System.Windows.Forms;
using UnionMallBll;
namespace UnionMallSync.TBC2C
{
    /// <summary>
    /// TB订单处理类
    /// </summary>
    public class TBC2COrder:Handler,ISyncOrder
    {
        /// <summary>
        /// Cached TBAPPNAME value read by AppName. It stays empty when the setting is absent, so
        /// AppName tries to read it again on every access.
        /// </summary>
        string _appname;
      
        private UMOS.UMOrderServiceClient _umos;

        /// <summary>
        /// The client is created on the first read and the same instance is returned after that.
        /// </summary>
        public UMOS.UMOrderServiceClient UMOSClient
        {
            get
            {
                if (_umos == null)
                {
                    _umos = new UMOS.UMOrderServiceClient();
                }
                return _umos;
            }
        }

        /// <summary>
        /// 开始从TB下载订单
        /// </summary>
        public void Download()
        {
            string sErrMsg = string.Empty;

            // QimenStatus "Y" selects the Qimen pull paths, and within them OrderEncrpy "Y" picks
            // the push variant, which also processes stored push rows. Any other value runs the
            // direct SyncClient path. All three pull only trades in WAIT_SELLER_SEND_GOODS.
            if (Tools.Instance.QimenStatus == "Y")
            {
                if (Tools.Instance.OrderEncrpy == "Y")
                {
                    System.Diagnostics.Debug.Write("完成一次下载P单");
                    this.DownLoadTradeIDQimenPush(Trade_Status.WAIT_SELLER_SEND_GOODS);
                }
                else
                {
                    System.Diagnostics.Debug.Write("开始下载P单");
                    this.DownLoadTradeIDQimen(Trade_Status.WAIT_SELLER_SEND_GOODS);
                }
                 
            }
            else
            {
                System.Diagnostics.Debug.Write("开始下载P单");      
                DownLoadTradeIDNew(Trade_Status.WAIT_SELLER_SEND_GOODS);
            }
            if (!string.IsNullOrEmpty(sErrMsg))
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", sErrMsg);
        }

        /// <summary>
        /// 保存订单
        /// </summary>
        public void SaveOrder()
        {
            
        }

        /// <summary>
        /// 完成订单
        /// </summary>
        /// <param name="OrderID">订单编号</param>
        public void Completed(string OrderID)
        {
            Log("TBC2C发货程序开始:" + OrderID);
            bool isPass = false;
            string ErrMsg = string.Empty;

            // A non-empty value in either order property makes the method log and return before
            // SendGood is called, so these orders are never shipped from here.
            string ifreturn = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string ifreorder = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");

            if (!string.IsNullOrEmpty(ifreturn) || !string.IsNullOrEmpty(ifreorder))
            {
                Log("退换货单不执行发货:" + ifreturn+ifreorder);
                return;
            }

              // SendGood returns whether shipping passed and fills ErrMsg through the ref argument
              // when it did not.
              isPass = MyController.SendGood(OrderID, ref ErrMsg);
              if (isPass)
              {
                  Log("TBC2COrder Completed(" + OrderID + ")执行成功!");
              }
              else
              {
                  // Log gets the tag "F" when the message mentions a duplicate or earlier shipment
                  // and "R" for every other failure. Completed makes no second attempt itself.
                  if (ErrMsg.Contains("重复发货") || ErrMsg.Contains("已经发货"))
                  {
                      Log("TBC2C发货出错(" + OrderID + ") 错误信息：" + ErrMsg, "F");
                  }
                  else
                  {
                      Log("TBC2C发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + ErrMsg, "R");
                  }
              }
              Log("TBC2C发货程序结束:" + OrderID);

        }

        /// <summary>
        /// 取消订单
        /// </summary>
        public void Cancel()
        {
            string tiger13eshopconn = Tools.tiger13eshopconn;

            // Selects shop orders in status B that have a CREFE property and whose CFROM property
            // is TBC2C. The oivalu of the CREFE row is the marketplace trade code that the loop
            // looks up.
            DataTable dt = DBClient.GetDBData("select ohtxnt,oivalu from esordh(nolock),esordi(nolock) where ohstat='B' and ohtxnt=oitxnt and oiprop='CREFE' and exists(select * from esordi(nolock) where ohtxnt=oitxnt and oiprop='CFROM' and oivalu='TBC2C')", tiger13eshopconn).Tables[0];
            if (dt == null)
            {
                return;
            }
            else
            {
                tmallsync.GetOrderDetailResponse get;
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    // The order ID is trimmed and upper-cased, and its single quotes are doubled
                    // before it goes into the procedure call text.
                    string orderid = dt.Rows[ii]["ohtxnt"].ToString().Trim().ToUpper();

                    Log(TBC2CSetting.UNION_MALL_ID + "取消官网订单程序开始:" + orderid);
                    string meCode = string.Empty;
                    meCode = dt.Rows[ii]["oivalu"].ToString().Trim();
                    // Rows without a trade code are skipped without logging.
                    if (string.IsNullOrEmpty(meCode))
                    {
                        continue;
                    }
                    try
                    {                       
                        // The detail comes from QimenSync when QimenStatus is "Y" and from
                        // SyncClient otherwise. A response flagged IsError skips the order without
                        // a log entry.
                        if (Tools.Instance.QimenStatus == "Y")
                        {
                            get = Taobao.QimenSync.Instance.GetOrderDetail(meCode, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                        }
                        else
                        {
                            get = TaobaoClient.Instance.SyncClient.GetOrderDetail(meCode, TBC2CSetting.UNION_MALL_NAME);
                        }

                        if (get.IsError)
                        {
                            continue;
                        }
                        // The raw Result text is parsed as a TradeGetResponse. An error at this
                        // level is logged with its SubErrMsg and the order is skipped.
                        Top.Api.Response.TradeGetResponse res = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeGetResponse>(get.Result);
                        if (res.IsError)
                        {
                            Log(res.SubErrMsg, "F");
                            continue;
                        }

                        string ostatus = res.Trade.Status.ToString().ToUpper();

                        Log(TBC2CSetting.UNION_MALL_ID + "取消订单程序:订单状态:" + ostatus);

                        // Only TRADE_CLOSED_BY_TAOBAO runs the close procedure. Any other status
                        // leaves the order in status B, so the next run's query picks it up again.
                        if (ostatus == "TRADE_CLOSED_BY_TAOBAO")
                        {
                            DBClient.NonQuery("unionmall_order_taobao_closeEOorder '" + orderid.Replace("'", "''") + "'", tiger13eshopconn);
                            Log(TBC2CSetting.UNION_MALL_ID + "关闭订单成功！订单:" + orderid);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception affects only this order. It is logged and the loop moves on
                        // to the next row.
                        Log(ex.ToString(), "F");
                        continue;
                    }
                }
                Log(TBC2CSetting.UNION_MALL_ID + "取消官网订单程序结束!");
            }
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="orderid"></param>
        public void Cancel(string orderid)
        {
        }

        /// <summary>
        /// 退货退款
        /// </summary>
        public void Refund()
        {
        }

        /// <summary>
        /// 清空淘宝打印标记
        /// </summary>
        public void ClearSendGood()
        {
        }

        /// <summary>
        /// B类支付情况
        /// </summary>
        /// <param name="OrderID"></param>
        public void GotAPayment(string OrderID)
        {
        }

        /// <summary>
        /// c类支付情况
        /// </summary>
        /// <param name="OrderID"></param>
        public void VerifyOrder(string OrderID)
        {
        }

        /// <summary>
        /// 重发补偿
        /// </summary>
        /// <param name="stat"></param>
        public void ReCompleted(string stat)
        {
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            // Lists trades awaiting shipment from 1980-01-01 to the end of today.
            // GetTradeListTaoBaoByStatus adds one day to toDate itself.
            List<string> tradids = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);
            Log("开始扫描订单,共:" + tradids.Count.ToString());
            for (int ii = 0; ii < tradids.Count; ii++)
            {
                try
                {
                    Log("第" + ii.ToString() + "个," + tradids[ii]);
                    // The generated shop order is looked up under the fixed source "TBC2C".
                    string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("TBC2C", tradids[ii]);
                    if (!string.IsNullOrEmpty(eshopid))
                    {
                        OrderDS.OrderHeaderDataTable myOrderHeader = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderHeader(eshopid);
                        if (myOrderHeader.Count > 0)
                        {
                            // Shipping is sent again only for orders whose header status is Y and
                            // whose trimmed express number is longer than 5 characters. For
                            // example, "AB12345" (7 characters) qualifies and "12345" (5
                            // characters) does not.
                            if (myOrderHeader[0].Status == "Y" && myOrderHeader[0].ExpressNo.Trim().Length > 5)
                            {


                                string ErrMsg = string.Empty;
                                MyController.SendGood(eshopid, ref ErrMsg);


                            }
                        }
                    }
                }
                catch
                {
                    // A failure on one trade is logged with the trade and its index, and the scan
                    // continues.
                    Log(tradids[ii] + "出错" + ii.ToString(), "F");
                }

            }
            Log("扫描结束");
        }

        /// <summary>
        /// tb订单控制器
        /// </summary>
        public OrderController MyController
        {
            // The controller is created on first use and shared by Completed, ReCompleted and
            // order generation.
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        private OrderController myController;

        

        /// <summary>
        /// APP名称
        /// </summary>
        public string AppName
        {
            get
            {
                if (string.IsNullOrEmpty(_appname))
                {
                    try
                    {
                        // When TBAPPNAME is missing, ToString on null throws. The catch then sets
                        // an empty name, which the ID list methods turn into app id -1.
                        _appname = ConfigurationManager.AppSettings["TBAPPNAME"].ToString().Trim().ToUpper();
                    }
                    catch { _appname = ""; }
                }
                return _appname;
            }
        }

        public void redownload(string type)
        {
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            // Only trades last modified more than 60 minutes ago are listed. A trade changed 20
            // minutes ago is left out of this pass.
            List<string> tradids = GetTradeListTaoBaoByStatusDelay(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS, 60);
            Log("开始扫描订单,共:" + tradids.Count.ToString());
            for (int ii = 0; ii < tradids.Count; ii++)
            {
                try
                {
                    Log("第" + ii.ToString() + "个," + tradids[ii]);
                    string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CSetting.UNION_MALL_ID, tradids[ii]);

                    // Each trade that has no generated shop order gets process mark "W" with an
                    // empty shop ID. Trades that are already linked are not touched.
                    if (string.IsNullOrEmpty(eshopid))
                    {
                      
                        System.Diagnostics.Debug.Write("\n" + tradids[ii]);
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradids[ii]), "", "W", TBC2CSetting.UNION_MALL_NAME);


                    }
                }
                catch
                {
                    // A non-numeric trade ID makes long.Parse throw, and that, like a failed call,
                    // is caught and logged per trade.
                    Log(tradids[ii] + "出错" + ii.ToString(), "F");
                }
            }
        }

        /// <summary>
        /// 延时下载TB订单数
        /// </summary>
        /// <param name="status"></param>
        /// <param name="delaymin">下载间隔,分钟</param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoByStatusDelay(DateTime fromDate, DateTime toDate, Trade_Status status, int delaymin)
        {
            List<string> reslist = new List<string>();
            //此API的toDate为开区间
            toDate = toDate.AddDays(1);
            try
            {
                int pageNo = 0; tmallsync.Trade_FullinfosGetResponse reponse;
                do
                {
                    // Pages are numbered from 0 and requested 1000 at a time. The loop stops at
                    // the first empty page.
                    reponse = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageNo, 1000, TBC2CSetting.UNION_MALL_NAME);
                    for (int ii = 0; ii < reponse.Orders.Length; ii++)
                    {
                        // JDPModified must parse as a date. A parse failure goes to the outer
                        // catch, which mails the error and returns the IDs gathered so far.
                        DateTime modifytime = DateTime.Parse(reponse.Orders[ii].JDPModified);
                        // An ID is kept once, and only when the current time is past its
                        // modification time plus delaymin. With delaymin 60 and a modification
                        // time of 10:30, the trade is kept only after 11:30.
                        if (!reslist.Contains(reponse.Orders[ii].Tid.ToString()) && DateTime.Now > modifytime.AddMinutes(delaymin))
                            reslist.Add(reponse.Orders[ii].Tid.ToString());
                    }
                    if (reponse.Orders.Length == 0)
                    {
                        break;
                    }
                    pageNo++;
                }
                while (true);
            }
            catch (Exception ex)
            {
                // Any failure ends paging, and the caller still receives the partial list.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C提取订单列表出错 " + Tools.Instance.AppName(), ex.Message);
            }

            return reslist;
        }

        #region 淘宝订单方法

        /// <summary>
        /// 新版拉订单头
        /// </summary>
        /// <param name="orderStat"></param>
        public void DownLoadTradeIDNew(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            string statstr = orderStat.ToString();

            Log("TBC2C拉订单头开始:下载状态:" + statstr);

            // Each batch holds at most 100 IDs from the process queue for this status, limited to
            // the app id derived from AppName.
            List<string> tradids = GetTradeListTaoBaoNew(orderStat, 100);

            Log("队列一共:" + tradids.Count.ToString());
            // The loop repeats until a fetch returns no IDs. A fetch that fails all three attempts
            // also returns an empty list, so it ends the loop as well.
            while (tradids.Count > 0)
            {
                for (int ii = 0; ii < tradids.Count; ii++)
                {
                    string tid = tradids[ii];
                    try
                    {
                        // DownLoadTradeDetailNew handles its own generation errors. This catch
                        // receives only exceptions that escape it.
                        DownLoadTradeDetailNew(tid);
                    }
                    catch            
                    {
                        // After an escaped exception, the trade's mark is reset with an empty shop
                        // ID and an empty status. A mail naming the trade is sent only if that
                        // save reports an error.
                        tmallsync.GetSaveResponse save = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tid), "", "", TBC2CSetting.UNION_MALL_NAME);
                        if (save.IsError)
                        {
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", tid + "确认已拉单出错," + save.ErrMsg);
                        }
                    }
                }

                tradids = GetTradeListTaoBaoNew(orderStat, 100);


                Log("队列一共:" + tradids.Count.ToString());
            }


            Log("TBC2C拉订单头结束:");
        }

        /// <summary>
        /// 新版淘宝，提取订单ID
        /// </summary>
        /// <param name="status">订单状态</param>
        /// <param name="total">提取个数</param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoNew(Trade_Status status, int total)
        {
            List<string> reslist = new List<string>();

            int ii = 0; bool re = false; string err = string.Empty;

            // Makes up to three attempts. re turns true on the first attempt that completes, and
            // err keeps the message of the latest failure.
            while (ii < 3 && !re)
            {
                try
                {
                    tmallsync.GetProcessOrdersResponse[] response;
                    if (!string.IsNullOrEmpty(AppName))
                    {
                        // An AppName such as "APP3" becomes app id 3. A name that is not "APP"
                        // followed by digits makes int.Parse throw, which counts as a failed
                        // attempt.
                        int appid = int.Parse(AppName.Replace("APP", ""));
                        response = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, appid, TBC2CSetting.UNION_MALL_NAME);
                    }
                    else response = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, -1, TBC2CSetting.UNION_MALL_NAME);
                    
                    for (int jj = 0; jj < response.Length; jj++)
                    {
                        // Tids that appear more than once in a response are kept only once.
                        if (!reslist.Contains(response[jj].Tid.ToString()))
                            reslist.Add(response[jj].Tid.ToString());
                    }
                    re = true;
                }
                catch (Exception ex)
                {
                    re = false;
                    ii++;
                    err = ex.Message;
                }
            }

            // A mail is sent only when all three attempts failed, and the returned list is then
            // empty.
            if (!re)
            {
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C提取订单列表出错", err);
            }
            return reslist;
        }

        /// <summary>
        /// 新版下载tb订单明细
        /// </summary>
        /// <param name="tradeid"></param>
        public void DownLoadTradeDetailNew(string tradeid)
        {
            //判断是否已经拉单，如果已拉单，查询订单状态，更新关联状态
            string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CSetting.UNION_MALL_ID, tradeid);
            if (!string.IsNullOrEmpty(eshopid))
            {
                string orderstat = UMOrderBLL.Instance.GetOrderStatus(eshopid);
                // Status P, Y or T, compared case-insensitively, counts as settled. The existing
                // link is written back with that status and no detail is fetched. Any other status
                // continues to a full fetch and reconcile.
                if (orderstat.ToUpper() == "P" || orderstat.ToUpper() == "Y" || orderstat.ToUpper()=="T")
                {
                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), eshopid, orderstat, TBC2CSetting.UNION_MALL_NAME);
                    return;
                }
            }

            //提取订单信息
            Order order = GetOrderTaobao(tradeid);
            System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

            // An order is usable when it is non-null, has no genOrderError and has at least one
            // item. Anything else gets process mark "F". GetOrderTaobao returns null when the
            // detail call reports an ErrMsg.
            if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                int orderstep = 0;
                // orderstep is 1 for trades already paid and waiting for shipment and 0 otherwise.
                // It selects "Y" with 1 or "D" with 2 when the link is saved, and step 0 orders
                // also get the WAITP property set to "Y".
                if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS") {
                    orderstep = 1;
                }
                //判断订单是否已经生单
                string orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CSetting.UNION_MALL_ID, order.deal_code);
                // The lookup uses deal_code, the Tid read from the detail, before anything is
                // generated. If a link already exists, the order goes to the reconcile branch.
                if (string.IsNullOrEmpty(orderid))
                {
                    try
                    {
                        //自动生成订单
                        orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                        // processMsg and the log record the new shop ID together with the trade
                        // code before saving starts.
                        processMsg = "TBC2C拉单开始:" + orderid + ":" + order.deal_code;
                        Log(processMsg);
                        if(orderstep==0){
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderid, "WAITP", "Y");
                        }
                        // The order is saved before the link is stored. If SaveOrder throws,
                        // SaveTradeIDToEshopID is not reached and the catch below resets the mark.
                        MyController.SaveOrder(order, orderid, "TBC2C");
                        UMOrderBLL.Instance.SaveTradeIDToEshopID(TBC2CSetting.UNION_MALL_ID, order.deal_code, orderid, orderstep == 1 ? "Y" : "D", orderstep==1?1:2);

                        processMsg = "TBC2C拉单完成:" + orderid + ":" + order.deal_code;
                        Log(processMsg);
                        System.Diagnostics.Debug.Write("完成一次拉单:" + orderid);
                        //检查订单是否下载成功，如果下载成功，填写拉单标识
                        string orderstatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                        // CheckEshopOrderDownloadStat decides the mark. When it returns true, the
                        // trade is marked with the new shop ID and its status. Otherwise the mark
                        // is reset with empty values.
                        if (UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderid))
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, orderstatus, TBC2CSetting.UNION_MALL_NAME);
                        else
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBC2CSetting.UNION_MALL_NAME);
                    }
                    catch (Exception ex)
                    {
                        //生单失败时清空拉单标识，避免丢失对应关系后重复生单
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBC2CSetting.UNION_MALL_NAME);
                        // The failure is mailed with the trade ID, and SaveTradeIDFail records the
                        // trade as failed for this mall.
                        processMsg = "TBC2C拉单错误信息 " + tradeid + " " + ex.Message;
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", tradeid + " " + ex.Message);
                        UMOrderBLL.Instance.SaveTradeIDFail(TBC2CSetting.UNION_MALL_ID, tradeid);
                    }
                }
                else
                {
                    //单子已经存在，检查是否付款审核
                    string estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                    int shimi = DateTime.Now.Minute;
                    // For an existing order in status B whose trade is now waiting for shipment,
                    // totalCash is compared with GetOrderAmount mode 1 and then mode 2. The first
                    // match runs AfterGenOrderByTB with that mode and the trade's pay_time. For
                    // example, if totalCash 95.00 equals only the mode 2 amount, mode 2 is used.
                    if (estatus.ToUpper() == "B")
                    {
                            if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                            {
                                if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 1))
                                {
                                    MyController.AfterGenOrderByTB(orderid, order.pay_time, 1);
                                    // The status is read again after AfterGenOrderByTB, so the
                                    // mark carries the status that call left behind.
                                    estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, estatus, TBC2CSetting.UNION_MALL_NAME);

                                }
                                else if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 2))
                                {
                                    MyController.AfterGenOrderByTB(orderid, order.pay_time, 2);
                                    estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, estatus, TBC2CSetting.UNION_MALL_NAME);

                                }
                                else
                                {
                                    // When neither amount matches, the mark is reset, a mail names
                                    // both IDs, and the method returns before the status checks
                                    // below.
                                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBC2CSetting.UNION_MALL_NAME);
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", tradeid + " " + orderid + " 总金额不对");
                                    return;
                                }
                            }
                    }
                    if (estatus.ToUpper() == "I")
                    {
                        //单子已经取消，检查订单状态是否已经取消
                        bool iscancel = UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderid);
                         // A failed save of the reset mark is reported by mail together with the
                         // shop order ID.
                         tmallsync.GetSaveResponse save = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TBC2CSetting.UNION_MALL_NAME);
                         if (save.IsError)
                         {
                             SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C拉单错误信息", order.deal_code + " " + orderid + " 确认已拉单出错," + save.ErrMsg);

                         }
                    }
                    else
                    {
                        tmallsync.GetSaveResponse save = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, estatus, TBC2CSetting.UNION_MALL_NAME);
                    }
                }
            }
            else
            {
                //标识解析订单失败
                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), "", "F", TBC2CSetting.UNION_MALL_NAME);
                // The mark above uses tradeid because order may be null. A log line is written
                // only when an order exists to report its genOrderError.
                if (order != null)
                {
                    Log("TBC2C调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }
        }

        /// <summary>
        /// 取订单明细
        /// </summary>
        /// <param name="dealCode">淘宝订单编号</param>
        /// <returns>订单对象</returns>
        public Order GetOrderTaobao(string dealCode)
        {
            // The object named error is the result being built. It is returned on success and also
            // after an exception, whereas an ErrMsg from the detail call returns null.
            Order error = new Order();
            try
            {
                tmallsync.GetOrderDetailResponse get = TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TBC2CSetting.UNION_MALL_NAME);
                // A non-empty ErrMsg means the detail fetch failed. The method mails the error,
                // calls SaveTradeIDFail and returns null.
                if (!string.IsNullOrEmpty(get.ErrMsg))
                {
                    processMsg = "提取订单出错 " + dealCode + " " + get.ErrMsg;
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + get.ErrMsg);
                    UMOrderBLL.Instance.SaveTradeIDFail(TBC2CSetting.UNION_MALL_ID, dealCode);
                    return null;
                }
                string res = get.Result;
                // Quoted "true" and "false" values are replaced with bare literals before
                // ParseResponse reads the text.
                res = res.Replace("\"true\"", "true");
                res = res.Replace("\"false\"", "false");
                TradeFullinfoGetResponse response = TopUtils.ParseResponse<TradeFullinfoGetResponse>(res);

                Trade trade = new Trade();
                trade = response.Trade;

                // Null text fields become empty strings. Single quotes in the buyer name, remark,
                // address, mark text and receiver name are replaced with spaces.
                error.buyer_uin = trade.BuyerEmail == null ? string.Empty : trade.BuyerEmail;
                error.buyer_name = trade.BuyerNick == null ? string.Empty : trade.BuyerNick;
                error.buyer_name = error.buyer_name.Replace("'", " ");
                // The remark concatenates the memo fields in the order written. A null part adds
                // nothing to the result.
                error.buyerRemark = trade.BuyerMessage + trade.BuyerMemo + trade.TradeMemo + trade.SellerMemo + trade.SellerMemo;
                error.buyerRemark = error.buyerRemark.Replace("'", " ");

                // Without ReceiverCity, the city is cut from the address. The province text is
                // removed first, then the prefix up to and including the first 市 is taken, or
                // failing that up to the first 自治州. If neither occurs, the province is used. For
                // example, "XX省YY市ZZ区" with province "XX省" gives "YY市".
                if (trade.ReceiverCity == null)
                {
                    string pAddress = trade.ReceiverAddress;
                    if (!string.IsNullOrEmpty(trade.ReceiverState)) pAddress = pAddress.Replace(trade.ReceiverState, "");
                    string pCity = trade.ReceiverState;
                    try {
                        if (pAddress.Contains("市"))
                        {
                            pCity = pAddress.Substring(0, pAddress.IndexOf("市")+1);
                        }
                        else if (pAddress.Contains("自治州"))
                        {
                            pCity = pAddress.Substring(0, pAddress.IndexOf("自治州")+3);
                        }
                    }
                    catch { }
                    error.city = pCity;
                }else{
                error.city = trade.ReceiverCity;
                }
                // shiparea keeps the raw ReceiverCity, or empty when it is null, while city may be
                // the derived value.
                error.shiparea = trade.ReceiverCity == null ? string.Empty : trade.ReceiverCity;

                error.create_time = trade.Created == null ? string.Empty : trade.Created;
                error.deal_code = trade.Tid.ToString();
                error.alyPayID = string.IsNullOrEmpty(trade.BuyerAlipayNo) ? string.Empty : trade.BuyerAlipayNo;
                error.dealPayTypeDesc = string.IsNullOrEmpty(trade.BuyerAlipayNo) ? string.Empty : "支付宝支付";
                error.district = trade.ReceiverDistrict == null ? string.Empty : trade.ReceiverDistrict;
                // Freight is computed only when PostFee is present. It is CodFee plus PostFee,
                // rounded by Convert.ToInt32 to the nearest integer with ties going to the even
                // value. For example, 0.00 + 10.50 gives 10 and 0.00 + 11.50 gives 12.
                error.freight = trade.PostFee == null ? 0 : Convert.ToInt32(decimal.Parse(trade.CodFee) + decimal.Parse(trade.PostFee));
                // A missing PayTime becomes "1980-01-01", and that value is what later reaches
                // AfterGenOrderByTB as pay_time.
                error.pay_time = trade.PayTime == null ? "1980-01-01" : trade.PayTime;
                error.province = trade.ReceiverState == null ? string.Empty : trade.ReceiverState;
                error.receive_addr = trade.ReceiverAddress == null ? string.Empty : trade.ReceiverAddress;
                // The address is rebuilt as city, district and street text separated by spaces,
                // using the city chosen above.
                error.receive_addr = error.city + " " + error.district + " " + error.receive_addr;
                error.receive_addr = error.receive_addr.Replace("'", " ");
                error.receive_mobile = trade.ReceiverMobile == null ? string.Empty : trade.ReceiverMobile;
                error.ErrorMsg = trade.MarkDesc == null ? string.Empty : trade.MarkDesc;
                error.ErrorMsg = error.ErrorMsg.Replace("'", " ");
                // Without a buyer email, the buyer ID is built from the trimmed mobile number plus
                // a fixed suffix. With no mobile either, only the suffix remains.
                if (string.IsNullOrEmpty(error.buyer_uin.Trim()))
                {
                    error.buyer_uin = error.receive_mobile.Trim() + "@shop.example";
                }
                // Backspace characters are removed from the receiver name before quotes are
                // replaced.
                error.receive_name = trade.ReceiverName == null ? string.Empty : trade.ReceiverName.Replace("\b", "");
                error.receive_name = error.receive_name.Replace("'", " ");
                error.receive_postcode = trade.ReceiverZip == null ? string.Empty : trade.ReceiverZip;
                // The postcode is cut to 6 characters. The phone has its spaces removed and is
                // then cut to 18 characters, so a 20-digit number keeps its first 18 digits.
                if (error.receive_postcode.Length > 6) error.receive_postcode = error.receive_postcode.Substring(0, 6);
                if (trade.ReceiverPhone == null)
                {
                    error.receive_tel = string.Empty;
                }
                else
                {
                    if (trade.ReceiverPhone.Replace(" ", "").Length > 18)
                    {
                        error.receive_tel = trade.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                    }
                    else
                    {
                        error.receive_tel = trade.ReceiverPhone.Replace(" ", "");
                    }
                }

                // totalCash is the trade's Payment. For Type "step", in any letter case,
                // StepPaidFee is also stored and IsStepPay is set.
                error.totalCash = decimal.Parse(trade.Payment);
                if (response.Trade.Type.ToLower() == "step")
                {
                    error.StepPaycash = decimal.Parse(trade.StepPaidFee);
                    error.IsStepPay = true;
                }
                List<OrderItem> item_list = new List<OrderItem>();

                decimal allitemprice = 0; decimal payment=0;
                // Each sub-order becomes an item line. Sub-orders with the same outer SKU
                // (OuterSkuId, or OuterIid when OuterSkuId is null) are merged into one line.
                foreach (Top.Api.Domain.Order trareOrder in trade.Orders)
                {
                    int itemCount = 0;
                    decimal itemPrice = 0;
                    itemCount = Convert.ToInt32(trareOrder.Num);
                    // The line amount is DivideOrderFee when present, otherwise the sub-order's
                    // Payment.
                    itemPrice = decimal.Parse(trareOrder.DivideOrderFee == null ? trareOrder.Payment : trareOrder.DivideOrderFee);


                    bool isCombin = false;
                    foreach (OrderItem item in item_list)
                    {
                        string outerskuid = "";
                        if (trareOrder.OuterSkuId == null)
                        {
                            outerskuid = trareOrder.OuterIid;
                        }
                        else
                        {
                            outerskuid = trareOrder.OuterSkuId;
                        }
                        // On a SKU match the counts are added, and if the unit price differs the
                        // line price becomes a weighted average. For example, a line of 2 at 45.00
                        // meeting a sub-order of 1 with amount 40.00 becomes 3 at (90 + 40) / 3 =
                        // 43.33….
                        if (item.skun == outerskuid)
                        {
                            isCombin = true;
                            decimal price = 0;
                            int itemct = Convert.ToInt32(trareOrder.Num);
                            // For a closed sub-order, the price used in the comparison is TotalFee
                            // per unit. The average below still uses itemPrice.
                            if (trareOrder.Status=="TRADE_CLOSED")
                            {
                                price = decimal.Parse(trareOrder.TotalFee) / (decimal)itemct;
                            }
                            else
                            {
                                price = itemPrice / (decimal)itemct;
                            }
                            if (item.item_RetailPrice == price)
                            {
                                item.item_Count += itemct;
                            }
                            else
                            {
                                item.item_RetailPrice = (item.item_RetailPrice * (decimal)item.item_Count + itemPrice) / (decimal)(item.item_Count + itemct);
                                item.item_Count += itemct;
                            }

                            // allitemprice sums the line amounts and payment sums each sub-order's
                            // Payment. Both feed the coupon figures after the loop.
                            allitemprice = allitemprice + itemPrice;
                            payment = payment + decimal.Parse(trareOrder.Payment);

                        }
                    }
                    if (!isCombin)
                    {
                        OrderItem item = new OrderItem();
                        item.item_Count = Convert.ToInt32(trareOrder.Num);
                        item.item_AdjustPrice = 0m;
                        item.item_code = trareOrder.Iid;
                        item.item_DetailLink = trareOrder.PicPath;
                        item.item_name = trareOrder.Title;
                        // The unit price is itemPrice divided by Num. A Num of 0 throws
                        // DivideByZeroException, which the outer catch turns into a mail and a
                        // SaveTradeIDFail call.
                        if (trareOrder.Status == "TRADE_CLOSED")
                        {
                            item.item_RetailPrice = itemPrice / (decimal)item.item_Count;
                        }
                        else {
                            item.item_RetailPrice = itemPrice / (decimal)item.item_Count;
                        }
                        allitemprice = allitemprice+item.item_RetailPrice * (decimal)item.item_Count;
                        payment = payment + decimal.Parse(trareOrder.Payment);

                        // skun is the key that later sub-orders are matched against for merging.
                        if (trareOrder.OuterSkuId == null)
                        {
                            item.skun = trareOrder.OuterIid;
                        }
                        else
                        {
                            item.skun = trareOrder.OuterSkuId;
                        }
                        item_list.Add(item);
                    }
                }

                // cuponfee is the item total plus freight minus what was paid. With items 90.00,
                // freight 10 and totalCash 95.00, it is 5.00. cuponfee_nocalc does the same using
                // the summed sub-order Payment values.
                error.cuponfee = allitemprice + error.freight - error.totalCash;
                error.cuponfee_nocalc = payment + error.freight - error.totalCash;
                error.item_list = item_list;
                // A null or blank city falls back to the district.
                if (error.city == null)
                {
                    error.city = error.district;
                }
                if (string.IsNullOrEmpty(error.city.Trim()))
                {
                    error.city = error.district;
                }
                // MallOrderStatus drives orderstep and the status-B amount check in the callers.
                error.MallOrderStatus = trade.Status == null ? string.Empty : trade.Status;
            }
            catch (Exception ex)
            {
                // After logging, mailing and SaveTradeIDFail, the partly filled object is still
                // returned.
                Log("提取订单出错:" + ex.Message);
                processMsg = "提取订单出错 " + dealCode + " " + ex.Message;
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + ex.Message);
                UMOrderBLL.Instance.SaveTradeIDFail(TBC2CSetting.UNION_MALL_ID, dealCode);
            }

            return error;
        }

        /// <summary>
        /// 按状态提取TB订单号
        /// </summary>
        /// <param name="fromDate">开始日期</param>
        /// <param name="toDate">结束日期</param>
        /// <param name="status">订单状态</param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoByStatus(DateTime fromDate, DateTime toDate, Trade_Status status)
        {
            List<string> reslist = new List<string>();
            // toDate is moved forward one day so trades from the whole end date fall inside the
            // range.
            toDate = toDate.AddDays(1);
            try
            {
                int pageNo = 0; tmallsync.Trade_FullinfosGetResponse reponse;
                do
                {
                    // The Qimen path asks for pages of 100 with dates as yyyy/MM/dd text, and the
                    // direct path asks for 1000 per page. Both start at page 0 and stop at the
                    // first empty page.
                    if (Tools.Instance.QimenStatus == "Y")
                    {
                        reponse = Taobao.QimenSync.Instance.GetTrades(status.ToString(), fromDate.ToString("yyyy/MM/dd"), toDate.ToString("yyyy/MM/dd"), TBC2CSetting.UNION_MALL_NAME, pageNo.ToString(), "100", TBC2CSetting.APP_KEY, TBC2CSetting.UNION_MALL_ID);
                    }
                    else
                    {
                        reponse = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageNo, 1000, TBC2CSetting.UNION_MALL_NAME);
                    }
                    // Tids already collected from earlier pages are skipped, so each ID appears
                    // once in the result.
                    for (int ii = 0; ii < reponse.Orders.Length; ii++)
                    {
                        if (!reslist.Contains(reponse.Orders[ii].Tid.ToString()))
                            reslist.Add(reponse.Orders[ii].Tid.ToString());
                    }
                    if (reponse.Orders.Length == 0)
                    {
                        break;
                    }
                    pageNo++;
                }
                while (true);
            }
            catch (Exception ex)
            {
                // An exception mails the error and returns the IDs gathered before it happened.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C提取订单列表出错", ex.Message);
            }

            return reslist;
        }

        /// <summary>
        /// 处理过程信息
        /// </summary>
        public string processMsg = string.Empty;
        #endregion

        public void RefundOrderMark()
        {
            Log("TBC2C拉退款订单开始:");

            List<refundOrder> tids = new List<refundOrder>();

            //扫描以发货退款退货
            tids = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_SELLER_AGREE);

          
            // Each trade with a refund waiting for the seller's agreement is passed to
            // SaveRefundOrder with a note holding the refund ID and item title.
            foreach (refundOrder rfdlist in tids)
            {
                UMOrderBLL.Instance.SaveRefundOrder(TBC2CSetting.UNION_MALL_ID, rfdlist.tid, "顾客申请退款 退款单号:" + rfdlist.refundid + " 宝贝名称:" + rfdlist.title);
            }

            tids.Clear();
            // The second pass sends refunds waiting for the buyer to return goods to
            // SaveRefundOrderLog, which also receives the refund ID.
            tids = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_BUYER_RETURN_GOODS);

            foreach (refundOrder rfdlist in tids)
            {
                UMOrderBLL.Instance.SaveRefundOrderLog(TBC2CSetting.UNION_MALL_ID, rfdlist.tid,rfdlist.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + rfdlist.refundid + " 宝贝名称:" + rfdlist.title);
            }

            Log("TBC2C拉退款订单结束:");
        }

        public List<refundOrder> GetRefundTradeListTaoBaoNew(Refund_Status ReturnStatus)
        {
            List<refundOrder> strOrder = new List<refundOrder>();

            DateTime fromDate = new DateTime();

            // Finished refunds (SUCCESS, CLOSED) are searched over the last 45 days, and open ones
            // from 1980-01-01 up to now.
            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                fromDate = DateTime.Now.AddDays(-45);
            else
                fromDate = DateTime.Parse("1980-01-01");

            int pageNo = 0;
            int errtimes = 0; List<Refund> reslist = new List<Refund>();
            do
            {
                // reslist holds a single page. Duplicates within the page are dropped with
                // List.Contains.
                reslist.Clear();
                tmallsync.GetRefundsResponse get = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, fromDate, DateTime.Now, pageNo, 100, TBC2CSetting.UNION_MALL_NAME);
                if (get.IsError)
                {
                    // errtimes counts failures across the whole scan, not per page. After five
                    // failures, the next one mails the details and returns the refunds collected
                    // so far.
                    errtimes++;
                    if (errtimes > 5)
                    {
                        StringBuilder bui = new StringBuilder();
                        bui.AppendLine("<span>TBC2C 运行获取退款明细状态方法时出错:");
                        bui.AppendLine("</br>");
                        bui.AppendLine("出错信息:" + get.ErrMsg);
                        bui.AppendLine("</br>");
                        bui.AppendLine("详细参数: ");
                        bui.AppendLine("</br>");
                        bui.AppendLine("退款状态： " + ReturnStatus.ToString());
                        bui.AppendLine("</br>");
                        bui.AppendLine("操作人:" + Environment.UserName);
                        bui.AppendLine("</br>");
                        bui.AppendLine("操作机号:" + Environment.MachineName);
                        bui.AppendLine("</br>");
                        bui.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetRefundTradeListTaoBao方法时出错", bui.ToString());
                        return strOrder;
                    }
                    // Waits three seconds by polling the clock while Application.DoEvents keeps
                    // processing window messages, then retries the same pageNo.
                    System.DateTime endtime = DateTime.Now.AddSeconds(3);
                    while (endtime.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    continue;
                }

                if (get.RefundOrders.Length == 0)
                {
                    break;
                }

                for (int ii = 0; ii < get.RefundOrders.Length; ii++)
                {
                    Top.Api.Response.RefundGetResponse res = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(get.RefundOrders[ii].Response);
                    if (!reslist.Contains(res.Refund))
                        reslist.Add(res.Refund);
                }

                foreach (Refund inv in reslist)
                {
                    // Only refunds whose Status text equals the requested enum name are returned.
                    // Each one is passed to es_office_order_taobaoAgreeMark with its Tid and the
                    // status.
                    if (inv.Status == ReturnStatus.ToString())
                    {
                        strOrder.Add(new refundOrder(inv.RefundId.ToString(), inv.Tid.ToString(), inv.Title.ToString()));
                        DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + inv.Tid.ToString().Trim() + "','"+ReturnStatus+"'", Tools.tiger13eshopconn);
                    }
                }

                //继续扫描订单
                pageNo++;

            } while (true);

            return strOrder;
        }

        public bool GetRefundTradeListTaoBao_remark(Refund_Status ReturnStatus)
        {
            // The method returns true when paging ends on an empty page. The note further down
            // lists the cases that set it to false.
            bool isPass = true;

            DateTime fromDate = new DateTime();

            if (ReturnStatus == Refund_Status.SUCCESS||ReturnStatus==Refund_Status.CLOSED)
                fromDate = DateTime.Now.AddDays(-45);
            else
                fromDate = DateTime.Parse("1980-01-01");

            int pageNo = 0;
            int errtimes = 0;
            do
            {
                try
                {
                    // A new list is made for each page, and duplicates within the page are dropped
                    // before writing.
                    List<Refund> reslist = new List<Refund>();
                    tmallsync.GetRefundsResponse get = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, fromDate, DateTime.Now, pageNo, 100, TBC2CSetting.UNION_MALL_NAME);
                    if (get.IsError)
                    {
                        errtimes++;
                        if (errtimes > 5)
                        {
                            StringBuilder bui = new StringBuilder();
                            bui.AppendLine("<span>TBC2C 运行获取退款明细状态方法时出错:");
                            bui.AppendLine("</br>");
                            bui.AppendLine("出错信息:" + get.ErrMsg);
                            bui.AppendLine("</br>");
                            bui.AppendLine("详细参数: ");
                            bui.AppendLine("</br>");
                            bui.AppendLine("退款状态： " + ReturnStatus.ToString());
                            bui.AppendLine("</br>");
                            bui.AppendLine("操作人:" + Environment.UserName);
                            bui.AppendLine("</br>");
                            bui.AppendLine("操作机号:" + Environment.MachineName);
                            bui.AppendLine("</br>");
                            bui.AppendLine("</span>");
                            // The result turns false when retries run out, or when a page
                            // throws; that is mailed and ends the scan.
                            isPass = false;
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetRefundTradeListTaoBao方法时出错", bui.ToString());
                            break;
                        }
                        System.DateTime endtime = DateTime.Now.AddSeconds(3);
                        while (endtime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        continue;
                    }
                    if (get.RefundOrders.Length == 0)
                    {
                        break;
                    }

                    for (int ii = 0; ii < get.RefundOrders.Length; ii++)
                    {
                        Top.Api.Response.RefundGetResponse res = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(get.RefundOrders[ii].Response);
                        if (!reslist.Contains(res.Refund))
                            reslist.Add(res.Refund);
                    }


                    // Every refund on the page is written whatever its status. The call includes
                    // company name, express number, count and item ID, with single quotes doubled
                    // in text values and the company name passed as N'' Unicode text.
                    foreach (Refund inv in reslist)
                    {

                        string cname = (inv.CompanyName == null) ? "" : inv.CompanyName.ToString().Trim().Replace("'", "''");
                        string expressno = (inv.Sid == null) ? "" : inv.Sid.ToString().Trim().Replace("'", "''");
                        string num = inv.Num.ToString();
                        // A Sku of "123|red|L" gives itemid "123", and a null Sku gives an empty
                        // itemid.
                        string[] sku = (inv.Sku == null) ? new string[0] : inv.Sku.Split('|');
                        string itemid = "";
                        if (sku.Length > 0)
                        {
                            itemid = sku[0].Replace("'", "''");
                        }
                        string sqlstr = "es_office_order_taobaoAgreeremark '" + inv.Tid.ToString().Trim() + "','" + inv.Oid.ToString().Trim() + "','" + inv.RefundId.ToString().Trim() + "','" + inv.RefundFee.ToString().Trim().Replace("'", "''") + "','" + inv.Status.ToString().Trim().Replace("'", "''") + "',N'" + cname + "','" + expressno + "'," + num + ",'" + itemid+"'";
                        DBClient.GetDBData(sqlstr, Tools.tiger13eshopconn);

                    }

                    //继续扫描订单
                    pageNo++;
                }
                catch (Exception ex)
                {
                    // Any exception in a page, from parsing, the database or a null field, mails
                    // the full exception text and stops the scan with false.
                    StringBuilder bui = new StringBuilder();
                    bui.AppendLine("<span>TBC2C 运行获取退款明细状态方法时出错:");
                    bui.AppendLine("</br>");
                    bui.AppendLine("出错信息:" + ex.ToString());
                    bui.AppendLine("</br>");
                    bui.AppendLine("退款状态： " + ReturnStatus.ToString());
                    bui.AppendLine("</br>");
                    bui.AppendLine("操作人:" + Environment.UserName);
                    bui.AppendLine("</br>");
                    bui.AppendLine("操作机号:" + Environment.MachineName);
                    bui.AppendLine("</br>");
                    bui.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetRefundTradeListTaoBao方法时出错", bui.ToString());
                    isPass = false;
                    break;

                }


            } while (true);
            return isPass;
        }

        #region QIMEN API

        /// <summary>
        /// 新版拉订单头
        /// </summary>
        /// <param name="orderStat"></param>
        public void DownLoadTradeIDQimen(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            string statstr = orderStat.ToString();

            Log(TBC2CSetting.UNION_MALL_ID + "拉订单头开始:下载状态:" + statstr);

            // Uses the same batch loop as DownLoadTradeIDNew, but the IDs come from QimenSync. A
            // trade whose detail step throws is marked "F" instead of being reset.
            List<string> tradids = GetTradeListTBC2CQimen(orderStat, 100);

            Log("队列一共:" + tradids.Count.ToString());
            // The loop ends when a fetch returns no IDs, which also happens after three failed
            // fetch attempts.
            while (tradids.Count > 0)
            {
                for (int ii = 0; ii < tradids.Count; ii++)
                {


                    string tid = tradids[ii];
                    try
                    {
                        DownLoadTradeDetailQimen(tid);
                    }
                    catch
                    {
                        Taobao.QimenSync.Instance.SaveProcessOrderQimen(tid, "", "F", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                    }
                }


                tradids = GetTradeListTBC2CQimen(orderStat, 100);


                Log("队列一共:" + tradids.Count.ToString());
            }


            Log(TBC2CSetting.UNION_MALL_ID + "拉订单头结束:");
        }

        /// <summary>
        /// 新版淘宝，提取订单ID
        /// </summary>
        /// <param name="status">订单状态</param>
        /// <param name="total">提取个数</param>
        /// <returns></returns>
        public List<string> GetTradeListTBC2CQimen(Trade_Status status, int total)
        {
            string errmsg = string.Empty;


            bool re = false; int ii = 0;
            List<string> reslist = new List<string>();
            // Makes three attempts with a one-second pause after each failure. errmsg is cleared
            // at the start of each attempt, so it is non-empty afterwards only when all three
            // attempts failed.
            while (!re && ii < 3)
            {

                errmsg = string.Empty;
                try
                {
                    if (!string.IsNullOrEmpty(AppName))
                    {
                        // Uses the same app ID rule as GetTradeListTaoBaoNew: "APP5" gives 5, and
                        // an empty name gives -1.
                        int appid = int.Parse(AppName.Replace("APP", ""));
                        reslist = UnionMallSync.Taobao.QimenSync.Instance.GetTradeList(status, appid, total, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.APP_KEY, TBC2CSetting.UNION_MALL_ID);
                    }
                    else
                    {
                        reslist = UnionMallSync.Taobao.QimenSync.Instance.GetTradeList(status, -1, total, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.APP_KEY, TBC2CSetting.UNION_MALL_ID);
                    }
                    re = true;
                }
                catch (Exception ex)
                {
                    errmsg = ex.Message;
                    re = false;
                    System.Threading.Thread.Sleep(1000);
                    ii++;
                }
            }
            if (errmsg.Length > 0)
            {
                // The shared err field carries the report to ErrSendMail, with status and total in
                // Parameter.
                err = new Response();
                err.IsError = true;
                err.ErrMsg = TBC2CSetting.UNION_MALL_ID + " GetTradeListTBC2CQimen err " + errmsg;
                err.ErrCode = "-1";
                err.MailTitle = TBC2CSetting.UNION_MALL_ID + " 提取订单列表出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "status:" + status.ToString() + "total:" + total.ToString();
                Tools.Instance.ErrSendMail(err, TBC2CSetting.UNION_MALL_ID);
            }
            return reslist;
        }

        /// <summary>
        /// 新版下载tb订单明细
        /// </summary>
        /// <param name="tradeid"></param>
        public void DownLoadTradeDetailQimen(string tradeid)
        {
            //判断是否已经拉单，如果已拉单，查询订单状态，更新关联状态
            string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CSetting.UNION_MALL_ID, tradeid);
            if (!string.IsNullOrEmpty(eshopid))
            {
                string orderstat = UMOrderBLL.Instance.GetOrderStatus(eshopid);
                // Uses the same settled-status shortcut as DownLoadTradeDetailNew, with the link
                // written through SaveProcessOrderQimen.
                if (orderstat.ToUpper() == "P" || orderstat.ToUpper() == "Y" || orderstat.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, eshopid, orderstat, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                    return;
                }
            }

            //提取订单信息
            Order order = GetOrderTBC2CQimen(tradeid);
            System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

            // GetOrderTBC2CQimen returns null after three failed fetches, and the trade is then
            // marked "F".
            if (order == null)
            {
                UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, "", "F", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                return;
            }
            // GenOrder creates or reconciles the shop order and writes all marks for this trade.
            GenOrder(order, "00000000-0000-0000-0000-000000000000");
        }

        /// <summary>
        /// 退款订单处理
        /// </summary>
        public void RefundOrderMarkQimen()
        {
            Log(TBC2CSetting.UNION_MALL_ID + "拉退款订单开始:");
            List<refundOrder> tids = new List<refundOrder>();
            //扫描以发货退款退货
            tids = GetRefundTradeListTBC2CQimen(Refund_Status.WAIT_SELLER_AGREE);
            // Runs the same two passes as RefundOrderMark, using refunds listed through QimenSync.
            foreach (refundOrder rfdlist in tids)
            {
                UMOrderBLL.Instance.SaveRefundOrder(TBC2CSetting.UNION_MALL_ID, rfdlist.tid, "顾客申请退款 退款单号:" + rfdlist.refundid + " 宝贝名称:" + rfdlist.title);
            }
            tids.Clear();
            tids = GetRefundTradeListTBC2CQimen(Refund_Status.WAIT_BUYER_RETURN_GOODS);
            foreach (refundOrder rfdlist in tids)
            {
                UMOrderBLL.Instance.SaveRefundOrderLog(TBC2CSetting.UNION_MALL_ID, rfdlist.tid, rfdlist.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + rfdlist.refundid + " 宝贝名称:" + rfdlist.title);
            }
            Log(TBC2CSetting.UNION_MALL_ID + "拉退款订单结束:");
        }

        public List<refundOrder> GetRefundTradeListTBC2CQimen(Refund_Status ReturnStatus)
        {
            List<refundOrder> strOrder = new List<refundOrder>();

            DateTime fromDate = new DateTime();

            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                fromDate = DateTime.Now.AddDays(-45);
            else
                fromDate = DateTime.Parse("1980-01-01");

            int pageNo = 0;
            int errtimes = 0; List<Refund> reslist = new List<Refund>();
            do
            {
                reslist.Clear();
                // Dates are sent as yyyy/MM/dd text, and the page number and the page size of 100
                // as strings.
                tmallsync.GetRefundsResponse get = Taobao.QimenSync.Instance.GetRefunds(ReturnStatus.ToString(), fromDate.ToString("yyyy/MM/dd"), DateTime.Now.ToString("yyyy/MM/dd"), pageNo.ToString(), "100", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                // A failed call is retried at once, with no pause and no mail. After five
                // failures, the next one ends the scan and returns what was collected.
                if (get.IsError)
                {
                    errtimes++;
                    if (errtimes > 5)
                    {
                        break;
                    }
                    continue;
                }


                if (get.RefundOrders.Length == 0)
                {
                    break;
                }


                for (int ii = 0; ii < get.RefundOrders.Length; ii++)
                {
                    Top.Api.Response.RefundGetResponse res = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(get.RefundOrders[ii].Response);
                    if (!reslist.Contains(res.Refund))
                        reslist.Add(res.Refund);
                }

                // Applies the same status filter and agree-mark procedure as
                // GetRefundTradeListTaoBaoNew.
                foreach (Refund inv in reslist)
                {
                    if (inv.Status == ReturnStatus.ToString())
                    {
                        strOrder.Add(new refundOrder(inv.RefundId.ToString(), inv.Tid.ToString(), inv.Title.ToString()));
                        DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + inv.Tid.ToString().Trim() + "','" + ReturnStatus + "'", Tools.tiger13eshopconn);
                    }
                }

                //继续扫描订单
                pageNo++;
            } while (true);

            return strOrder;
        }

        /// <summary>
        /// 提取指定订单详情
        /// </summary>
        /// <param name="dealCode"></param>
        /// <returns></returns>
        public Order GetOrderTBC2CQimen(string dealCode)
        {
            Order error = new Order();

            bool re = false; int count = 0;
            string retxt = string.Empty;
            string outstr = string.Empty;
            // Makes up to three detail fetches. An ErrMsg response waits one second before the
            // next try, and an exception retries at once. retxt is cleared each attempt, so the
            // mail shows the last ErrMsg, or nothing when the last attempt threw.
            while (!re && count < 3)
            {
                retxt = string.Empty;
                try
                {
                    UnionMallSync.tmallsync.GetOrderDetailResponse get = Taobao.QimenSync.Instance.GetOrderDetail(dealCode, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                    if (!string.IsNullOrEmpty(get.ErrMsg))
                    {
                        retxt = get.ErrMsg;
                        System.Threading.Thread.Sleep(1000);
                        re = false;
                        count++;
                    }
                    else
                    {
                        outstr = get.Result;
                        re = true;
                    }
                }
                catch (Exception)
                {
                    re = false;
                    count++;
                }
            }
            // After three failures, the method mails the error, calls SaveTradeIDFail and returns
            // null.
            if (!re)
            {
                processMsg = "提取订单出错 " + dealCode + " " + retxt;
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + retxt);
                UMOrderBLL.Instance.SaveTradeIDFail(TBC2CSetting.UNION_MALL_ID, dealCode);
                return null;
            }

            string res = outstr;
            try
            {
                // From here the mapping matches GetOrderTaobao field for field: the boolean fix,
                // city derivation, freight, merged item lines and coupon figures.
                res = res.Replace("\"true\"", "true");
                res = res.Replace("\"false\"", "false");
                TradeFullinfoGetResponse response = TopUtils.ParseResponse<TradeFullinfoGetResponse>(res);

                Trade trade = new Trade();
                trade = response.Trade;

                error.buyer_uin = trade.BuyerEmail == null ? string.Empty : trade.BuyerEmail;
                error.buyer_name = trade.BuyerNick == null ? string.Empty : trade.BuyerNick;
                error.buyer_name = error.buyer_name.Replace("'", " ");
                error.buyerRemark = trade.BuyerMessage + trade.BuyerMemo + trade.TradeMemo + trade.SellerMemo + trade.SellerMemo;
                error.buyerRemark = error.buyerRemark.Replace("'", " ");

                if (trade.ReceiverCity == null)
                {
                    string pAddress = trade.ReceiverAddress;
                    if (!string.IsNullOrEmpty(trade.ReceiverState)) pAddress = pAddress.Replace(trade.ReceiverState, "");
                    string pCity = trade.ReceiverState;
                    try
                    {
                        if (pAddress.Contains("市"))
                        {
                            pCity = pAddress.Substring(0, pAddress.IndexOf("市") + 1);
                        }
                        else if (pAddress.Contains("自治州"))
                        {
                            pCity = pAddress.Substring(0, pAddress.IndexOf("自治州") + 3);
                        }
                    }
                    catch { }
                    error.city = pCity;
                }
                else
                {
                    error.city = trade.ReceiverCity;
                }


                error.shiparea = trade.ReceiverCity == null ? string.Empty : trade.ReceiverCity;


                error.create_time = trade.Created == null ? string.Empty : trade.Created;
                error.deal_code = trade.Tid.ToString();
                error.alyPayID = string.IsNullOrEmpty(trade.BuyerAlipayNo) ? string.Empty : trade.BuyerAlipayNo;
                error.dealPayTypeDesc = string.IsNullOrEmpty(trade.BuyerAlipayNo) ? string.Empty : "支付宝支付";
                error.district = trade.ReceiverDistrict == null ? string.Empty : trade.ReceiverDistrict;
                error.freight = trade.PostFee == null ? 0 : Convert.ToInt32(decimal.Parse(trade.CodFee) + decimal.Parse(trade.PostFee));
                error.pay_time = trade.PayTime == null ? "1980-01-01" : trade.PayTime;
                error.province = trade.ReceiverState == null ? string.Empty : trade.ReceiverState;
                error.receive_addr = trade.ReceiverAddress == null ? string.Empty : trade.ReceiverAddress;
                error.receive_addr = error.city + " " + error.district + " " + error.receive_addr;
                error.receive_addr = error.receive_addr.Replace("'", " ");
                error.receive_mobile = trade.ReceiverMobile == null ? string.Empty : trade.ReceiverMobile;
                error.ErrorMsg = trade.MarkDesc == null ? string.Empty : trade.MarkDesc;
                error.ErrorMsg = error.ErrorMsg.Replace("'", " ");
                if (string.IsNullOrEmpty(error.buyer_uin.Trim()))
                {
                    error.buyer_uin = error.receive_mobile.Trim() + "@shop.example";
                }
                error.receive_name = trade.ReceiverName == null ? string.Empty : trade.ReceiverName.Replace("\b", "");
                error.receive_name = error.receive_name.Replace("'", " ");
                error.receive_postcode = trade.ReceiverZip == null ? string.Empty : trade.ReceiverZip;
                if (error.receive_postcode.Length > 6) error.receive_postcode = error.receive_postcode.Substring(0, 6);
                if (trade.ReceiverPhone == null)
                {
                    error.receive_tel = string.Empty;
                }
                else
                {
                    if (trade.ReceiverPhone.Replace(" ", "").Length > 18)
                    {
                        error.receive_tel = trade.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                    }
                    else
                    {
                        error.receive_tel = trade.ReceiverPhone.Replace(" ", "");
                    }
                }
                error.totalCash = decimal.Parse(trade.Payment);
                if (response.Trade.Type.ToLower() == "step")
                {
                    error.StepPaycash = decimal.Parse(trade.StepPaidFee);
                    error.IsStepPay = true;
                }
                List<OrderItem> item_list = new List<OrderItem>();

                decimal allitemprice = 0; decimal payment = 0;
                // Item lines merge on the same outer-SKU key with the same weighted-average
                // pricing as in GetOrderTaobao.
                foreach (Top.Api.Domain.Order trareOrder in trade.Orders)
                {
                    int itemCount = 0;
                    decimal itemPrice = 0;
                    itemCount = Convert.ToInt32(trareOrder.Num);
                    itemPrice = decimal.Parse(trareOrder.DivideOrderFee == null ? trareOrder.Payment : trareOrder.DivideOrderFee);


                    bool isCombin = false;
                    foreach (OrderItem item in item_list)
                    {
                        string outerskuid = "";
                        if (trareOrder.OuterSkuId == null)
                        {
                            outerskuid = trareOrder.OuterIid;
                        }
                        else
                        {
                            outerskuid = trareOrder.OuterSkuId;
                        }
                        if (item.skun == outerskuid)
                        {
                            isCombin = true;
                            decimal price = 0;
                            int itemct = Convert.ToInt32(trareOrder.Num);
                            if (trareOrder.Status == "TRADE_CLOSED")
                            {
                                price = decimal.Parse(trareOrder.TotalFee) / (decimal)itemct;
                            }
                            else
                            {
                                price = itemPrice / (decimal)itemct;
                            }
                            if (item.item_RetailPrice == price)
                            {
                                item.item_Count += itemct;
                            }
                            else
                            {
                                item.item_RetailPrice = (item.item_RetailPrice * (decimal)item.item_Count + itemPrice) / (decimal)(item.item_Count + itemct);
                                item.item_Count += itemct;
                            }

                            allitemprice = allitemprice + itemPrice;
                            payment = payment + decimal.Parse(trareOrder.Payment);

                        }
                    }
                    if (!isCombin)
                    {
                        OrderItem item = new OrderItem();
                        item.item_Count = Convert.ToInt32(trareOrder.Num);
                        item.item_AdjustPrice = 0m;
                        item.item_code = trareOrder.Iid;
                        item.item_DetailLink = trareOrder.PicPath;
                        item.item_name = trareOrder.Title;
                        if (trareOrder.Status == "TRADE_CLOSED")
                        {
                            item.item_RetailPrice = itemPrice / (decimal)item.item_Count;
                        }
                        else {
                            item.item_RetailPrice = itemPrice / (decimal)item.item_Count;
                        }
                        allitemprice = allitemprice + item.item_RetailPrice * (decimal)item.item_Count;
                        payment = payment + decimal.Parse(trareOrder.Payment);

                        if (trareOrder.OuterSkuId == null)
                        {
                            item.skun = trareOrder.OuterIid;
                        }
                        else
                        {
                            item.skun = trareOrder.OuterSkuId;
                        }
                        item_list.Add(item);
                    }
                }

                error.cuponfee = allitemprice + error.freight - error.totalCash;
                error.cuponfee_nocalc = payment + error.freight - error.totalCash;

                error.item_list = item_list;
                if (error.city == null)
                {
                    error.city = error.district;
                }
                if (string.IsNullOrEmpty(error.city.Trim()))
                {
                    error.city = error.district;
                }
                error.MallOrderStatus = trade.Status == null ? string.Empty : trade.Status;
            }
            catch (Exception ex)
            {
                // A mapping exception still returns the partly filled object after the mail and
                // SaveTradeIDFail.
                Log("提取订单出错:" + ex.Message);
                processMsg = "提取订单出错 " + dealCode + " " + ex.Message;
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + ex.Message);
                UMOrderBLL.Instance.SaveTradeIDFail(TBC2CSetting.UNION_MALL_ID, dealCode);
            }

            return error;
        }

        /// <summary>
        /// 下载订单订单使用启闼推送接口
        /// </summary>
        /// <param name="orderStat"></param>
        public void DownLoadTradeIDQimenPush(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            string statstr = orderStat.ToString();

            Log(TBC2CSetting.UNION_MALL_ID + "拉订单头开始:下载状态:" + statstr);

            // IDs come from the same Qimen list as DownLoadTradeIDQimen and each goes to
            // DownLoadTradeDetailQimenPush. Each round then processes one batch of stored push
            // rows.
            List<string> tradids = GetTradeListTBC2CQimen(orderStat, 100);

            Log("队列一共:" + tradids.Count.ToString());
            while (tradids.Count > 0)
            {
                for (int ii = 0; ii < tradids.Count; ii++)
                {


                    string tid = tradids[ii];
                    try
                    {
                        DownLoadTradeDetailQimenPush(tid);
                    }
                    catch
                    {
                        Taobao.QimenSync.Instance.SaveProcessOrderQimen(tid, "", "F", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                    }
                }
                try
                {
                    int appid = -1;
                    // Up to 100 stored rows for this channel with app id -1 are read. Each row's
                    // id is the Guid passed to DownLoadTradeDetailQimenXml for status recording,
                    // and tid is the trade.
                    DataSet ds = UMOrderBLL.Instance.QimenGenProcessOrders(TBC2CSetting.UNION_MALL_CHANNELID, appid, "", 100);
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string id = dr["id"].ToString();
                        string tid = dr["tid"].ToString();
                        DownLoadTradeDetailQimenXml(tid, id);
                    }
                }
                catch (Exception)
                {
                    // One failing row ends this batch, and the remaining rows are left for the
                    // next round. A row id that is not a valid Guid also ends up here, because
                    // DownLoadTradeDetailQimenXml parses it.
                    err = new Response();
                    err.IsError = true;
                    err.ErrMsg = " DownLoadTradeIDQimenPush err ";
                    err.ErrCode = "-1";
                    err.MailTitle = TBC2CSetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                    err.SubErrCode = string.Empty;
                    err.SubErrMsg = string.Empty;
                    err.Parameter = statstr;

                    Tools.Instance.ErrSendMail(err, TBC2CSetting.UNION_MALL_ID);
                }


                tradids = GetTradeListTBC2CQimen(orderStat, 100);


                Log("队列一共:" + tradids.Count.ToString());
            }

            // After the ID queue is empty, one more batch of push rows is processed. Rows are
            // therefore handled even when the first ID fetch returned nothing.
            try
            {
                int appid = -1;
                DataSet ds = UMOrderBLL.Instance.QimenGenProcessOrders(TBC2CSetting.UNION_MALL_CHANNELID, appid, "", 100);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string id = dr["id"].ToString();
                    string tid = dr["tid"].ToString();
                    DownLoadTradeDetailQimenXml(tid, id);
                }
            }
            catch (Exception)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = " DownLoadTradeIDQimenPush err ";
                err.ErrCode = "-1";
                err.MailTitle = TBC2CSetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = statstr;

                Tools.Instance.ErrSendMail(err, TBC2CSetting.UNION_MALL_ID);
            }
            Log(TBC2CSetting.UNION_MALL_ID + "拉订单头结束:");
        }

        /// <summary>
        /// 下载订单使用启闼推送接口
        /// </summary>
        /// <param name="tradeid"></param>
        public void DownLoadTradeDetailQimenPush(string tradeid)
        {
            //判断是否已经拉单，如果已拉单，查询订单状态，更新关联状态
            string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CSetting.UNION_MALL_ID, tradeid);
            if (!string.IsNullOrEmpty(eshopid))
            {
                string orderstat = UMOrderBLL.Instance.GetOrderStatus(eshopid);
                // A settled order (P, Y or T) has its link written back and the method returns.
                if (orderstat.ToUpper() == "P" || orderstat.ToUpper() == "Y" || orderstat.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, eshopid, orderstat, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                    return;
                }
            }

            //提取订单信息
            Order order = GetOrderTBC2CQimen(tradeid);
            // In this flow the shop order is created by DownLoadTradeDetailQimenXml. A failed
            // fetch above has already mailed the error and called SaveTradeIDFail.
            System.Diagnostics.Debug.Write("\n下载订单详情:" + tradeid);
        }

        /// <summary>
        /// 下载订单使用启闼推送订单详情,并传递ID
        /// </summary>
        /// <param name="tradeid"></param>
        public void DownLoadTradeDetailQimenXml(string tradeid,string pid="00000000-0000-0000-0000-000000000000")
        {
            //判断是否已经拉单，如果已拉单，查询订单状态，更新关联状态
            string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CSetting.UNION_MALL_ID, tradeid);
            // pid must be a Guid string. Any other text makes the Guid constructor throw
            // FormatException before any work is done.
            Guid p = new Guid(pid);
            if (!string.IsNullOrEmpty(eshopid))
            {
                string orderstat = UMOrderBLL.Instance.GetOrderStatus(eshopid);
                if (orderstat.ToUpper() == "P" || orderstat.ToUpper() == "Y" || orderstat.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, eshopid, orderstat, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                    // When a process row id was given (p is not Guid.Empty), the row is closed
                    // with codes "F","F" and a note holding the IDs and the status.
                    if (p != Guid.Empty)
                        UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "F", "F", "Tid:" + tradeid + "|ESHOPID:" + eshopid+"orderstat:"+orderstat, TBC2CSetting.UNION_MALL_CHANNELID);
                    return;
                }
            }

            //提取订单信息
            string outstr = string.Empty;
            // GetOrderByXml builds the Order for this channel, trade and row. outstr returns an
            // error text and is empty on success.
            Order order = UnionMallSync.Taobao.QimenSync.Instance.GetOrderByXml(TBC2CSetting.UNION_MALL_CHANNELID,tradeid,p,out outstr);
            System.Diagnostics.Debug.Write("\n下载订单详情:" + tradeid);
            // Only an empty outstr leads to GenOrder. Otherwise the error is logged and written to
            // the process row.
            if (string.IsNullOrEmpty(outstr))
            {
                GenOrder(order,pid);
            }
            else
            {
                Log("提取订单出错:" + outstr);
                if (p != Guid.Empty)
                    UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "F", "F", "Tid:" + tradeid + "|ESHOPID:" + eshopid + "提取订单出错:" + outstr, TBC2CSetting.UNION_MALL_CHANNELID);
            }
        }
        /// <summary>
        /// 生成EOS订单
        /// </summary>
        /// <param name="order"></param>
        private void GenOrder(Order order,string pid="00000000-0000-0000-0000-000000000000")
        {
            Guid p = new Guid(pid);

            // Uses the same validity test, orderstep rule and branches as DownLoadTradeDetailNew.
            // Marks go through SaveProcessOrderQimen, and when p is not Guid.Empty a row status is
            // also written through QimenSaveProcessSatatus.
            if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                int orderstep = 0;
                if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                {
                    orderstep = 1;
                }
                //判断订单是否已经生单
                string orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TBC2CSetting.UNION_MALL_ID, order.deal_code);
                if (string.IsNullOrEmpty(orderid))
                {
                    try
                    {
                        //自动生成订单
                        orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                        processMsg = TBC2CSetting.UNION_MALL_ID + "拉单开始:" + orderid + ":" + order.deal_code;
                        Log(processMsg);
                        if (orderstep == 0)
                        {
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderid, "WAITP", "Y");
                        }

                        MyController.SaveOrder(order, orderid, TBC2CSetting.UNION_MALL_ID);
                        UMOrderBLL.Instance.SaveTradeIDToEshopID(TBC2CSetting.UNION_MALL_ID, order.deal_code, orderid, orderstep == 1 ? "Y" : "D", orderstep == 1 ? 1 : 2);

                        processMsg = TBC2CSetting.UNION_MALL_ID + "拉单完成:" + orderid + ":" + order.deal_code;
                        Log(processMsg);
                        System.Diagnostics.Debug.Write("完成一次拉单:" + orderid);

                        //检查订单是否下载成功，如果下载成功，填写拉单标识
                        string orderstatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                        // Row status codes: "Y" after a confirmed new order or a plain status
                        // update, "F" on failure or reset, and "C" after a status-B amount match
                        // or for status I.
                        if (UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderid))
                        {
                            Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderid, orderstatus, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                            if (p != Guid.Empty)
                                UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "Y", "Y", "tid:" + order.deal_code + "eshopid: " + orderid, TBC2CSetting.UNION_MALL_CHANNELID);
                        }
                        else
                        {
                            Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                            if (p != Guid.Empty)
                                UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "F", "F", "tid:" + order.deal_code + "eshopid: " + orderid + " status:" + orderstatus, TBC2CSetting.UNION_MALL_CHANNELID);
                        }
                    }
                    catch (Exception ex)
                    {
                        //生单失败时标记拉单失败，避免丢失对应关系后重复生单
                        Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "F", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                        processMsg = TBC2CSetting.UNION_MALL_ID + "拉单错误信息 " + order.deal_code + " " + ex.Message;
                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = " DownLoadTradeDetailQimen err " + processMsg;
                        err.ErrCode = "-1";
                        err.MailTitle = TBC2CSetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "tid:" + order.deal_code;
                        // The report goes through ErrSendMail using the shared err field.
                        // SaveTradeIDFail runs after the row status is written.
                        Tools.Instance.ErrSendMail(err, TBC2CSetting.UNION_MALL_ID);
                        if (p != Guid.Empty)
                            UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "F", "F", "tid:" + order.deal_code + "eshopid: " + orderid, TBC2CSetting.UNION_MALL_CHANNELID);
                        UMOrderBLL.Instance.SaveTradeIDFail(TBC2CSetting.UNION_MALL_ID, order.deal_code);
                    }
                }
                else
                {
                    //单子已经存在，检查是否付款审核
                    string estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                    int shimi = DateTime.Now.Minute;
                    // Amount matching works as in DownLoadTradeDetailNew: mode 1 first, then mode
                    // 2, otherwise reset, report and return.
                    if (estatus.ToUpper() == "B")
                    {
                        if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                        {
                            if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 1))
                            {
                                MyController.AfterGenOrderByTB(orderid, order.pay_time, 1);
                                estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                                Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderid, estatus, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                                if (p != Guid.Empty)
                                    UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "C", "C", "tid:" + order.deal_code + "eshopid: " + orderid + " status:" + estatus, TBC2CSetting.UNION_MALL_CHANNELID);

                            }
                            else if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 2))
                            {
                                MyController.AfterGenOrderByTB(orderid, order.pay_time, 2);
                                estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                                Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderid, estatus, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                                if (p != Guid.Empty)
                                    UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "C", "C", "tid:" + order.deal_code + "eshopid: " + orderid + " status:" + estatus, TBC2CSetting.UNION_MALL_CHANNELID);
                            }
                            else
                            {
                                Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                                err = new Response();
                                err.IsError = true;
                                err.ErrMsg = " DownLoadTradeDetailQimen err " + order.deal_code + " " + orderid + " 总金额不对";
                                err.ErrCode = "-1";
                                err.MailTitle = TBC2CSetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                                err.SubErrCode = string.Empty;
                                err.SubErrMsg = string.Empty;
                                err.Parameter = "tid:" + order.deal_code + "orderid:" + orderid;
                                Tools.Instance.ErrSendMail(err, TBC2CSetting.UNION_MALL_ID);
                                if (p != Guid.Empty)
                                    UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "F", "F", "tid:" + order.deal_code + "eshopid: " + orderid, TBC2CSetting.UNION_MALL_CHANNELID);
                                return;

                            }
                        }
                    }
                    // As in DownLoadTradeDetailNew, a matched B order continues to this check and
                    // is written again with its refreshed status.
                    if (estatus.ToUpper() == "I")
                    {
                        //单子已经取消，检查订单状态是否已经取消
                        bool iscancel = UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderid);
                        Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                        if (p != Guid.Empty)
                            UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "C", "C", "tid:" + order.deal_code + " eshopid: " + orderid + " status:" + estatus, TBC2CSetting.UNION_MALL_CHANNELID);
                    }
                    else
                    {
                        Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, orderid, estatus, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                        if (p != Guid.Empty)
                            UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "Y", "Y", "tid:" + order.deal_code + " eshopid: " + orderid + " status:" + estatus, TBC2CSetting.UNION_MALL_CHANNELID);
                    }
                }
            }
            else
            {
                //标识解析订单失败
                if (order != null) Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "F", TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.UNION_MALL_ID, TBC2CSetting.APP_KEY);
                if (order != null)
                {
                    Log(TBC2CSetting.UNION_MALL_ID + "调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
                // For a null order, the row note reads "order is null" and no trade mark is
                // written, since there is no trade code.
                if (p != Guid.Empty)
                    UMOrderBLL.Instance.QimenSaveProcessSatatus(p, "F", "F", order == null ? "order is null" : "tid:" + order.deal_code + " " + order.genOrderError, TBC2CSetting.UNION_MALL_CHANNELID);
            }
        }

        /// <summary>
        /// 保存错误直接报警，不记日志
        /// </summary>
        private Response err = new Response();
        #endregion


    }
}
