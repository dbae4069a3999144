/*
 * Keeps Taobao trades and the local e-shop order store in step. DownLoadTradeIDNew asks the sync
 * service for batches of pending trade IDs. For each one it loads the full trade through
 * GetOrderTaobao, creates or updates the local order, and then writes a process mark back with
 * SaveProcessOrder. The batch loop only stops when the service returns an empty list. Other entry
 * points ship completed orders, rescan every waiting-to-ship trade to resend shipment, close local
 * orders whose Taobao trade was closed by Taobao, and record refund requests. The shared state is
 * the lazily built OrderController, the cached app name and processMsg, which the download path
 * overwrites with its latest step. Most failures are mailed to the addresses that Tools returns
 * for the "F", "T" and "C" roles and then swallowed, so a batch keeps going.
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
namespace UnionMallSync
{
    /// <summary>
    /// 淘宝订单处理类
    /// </summary>
    public class TaobaoOrder:Handler,ISyncOrder
    {
        /// <summary>
        /// Backing value for AppName. It stays empty when the config key is missing, so every later
        /// read of AppName tries the config again.
        /// </summary>
        string _appname;

        /// <summary>
        /// 开始从淘宝下载订单
        /// </summary>
        public void Download()
        {
            System.Diagnostics.Debug.Write("开始下载P单");
            // Only trades in the WAIT_SELLER_SEND_GOODS state are pulled here, even though
            // DownLoadTradeIDNew defaults to EMPTY.
            DownLoadTradeIDNew(Trade_Status.WAIT_SELLER_SEND_GOODS);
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
            // Sends shipment for one local order through the controller. Orders carrying either of
            // two order properties are skipped.
            Log("Taobao发货程序开始:" + OrderID);
            bool isPass = false;
            string ErrMsg = string.Empty;

            string ifreturn = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string ifreorder = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");

            // A non-empty value in either property stops the method before any shipment call, so
            // these orders never reach SendGood.
            if (!string.IsNullOrEmpty(ifreturn) || !string.IsNullOrEmpty(ifreorder))
            {
                Log("退换货单不执行发货:" + ifreturn+ifreorder);
                return;
            }

              // SendGood reports success through its return value and fills ErrMsg through the ref
              // parameter. ErrMsg is only read when the call fails.
              isPass = MyController.SendGood(OrderID, ref ErrMsg);
              if (isPass)
              {
                  Log("TaobaoOrder Completed(" + OrderID + ")执行成功!");
              }
              else
              {
                  // An error that mentions a repeated or earlier shipment goes to the "F" log
                  // level. Any other error goes to the "R" level, whose message says shipment will
                  // be retried.
                  if (ErrMsg.Contains("重复发货") || ErrMsg.Contains("已经发货"))
                  {
                      Log("Taobao发货出错(" + OrderID + ") 错误信息：" + ErrMsg, "F");
                  }
                  else
                  {
                      Log("Taobao发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + ErrMsg, "R");
                  }
              }
              Log("Taobao发货程序结束:" + OrderID);

        }

        /// <summary>
        /// 取消订单
        /// </summary>
        public void Cancel()
        {
            // Finds local orders in status 'B' that came from Taobao and closes those whose Taobao
            // trade was closed by Taobao.
            string tiger13eshopconn = Tools.tiger13eshopconn;

            // The join returns one row per order: ohtxnt is the local order number, and oivalu
            // comes from its CREFE property row. An order is included only if it also has a CFROM
            // property equal to TAOBAO. The oivalu value is passed to GetOrderDetail as the trade
            // ID.
            DataTable dt = DBClient.GetDBData("select ohtxnt,oivalu from esordh(nolock),esordi(nolock) where ohstat='B' and ohtxnt=oitxnt and oiprop='CREFE' and exists(select * from esordi(nolock) where ohtxnt=oitxnt and oiprop='CFROM' and oivalu='TAOBAO')", tiger13eshopconn).Tables[0];
            if (dt == null)
            {
                return;
            }
            else
            {
                tmallsync.GetOrderDetailResponse get;
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    string orderid = dt.Rows[ii]["ohtxnt"].ToString().Trim().ToUpper();

                    Log(TaobaoSetting.UNION_MALL_ID + "取消官网订单程序开始:" + orderid);
                    string meCode = string.Empty;
                    meCode = dt.Rows[ii]["oivalu"].ToString().Trim();
                    // An order with a blank CREFE value has no trade to look up, so it is skipped
                    // without any further log entry.
                    if (string.IsNullOrEmpty(meCode))
                    {
                        continue;
                    }
                    try
                    {                       
                        // GetOrderDetail returns the raw Top API reply in Result, which is parsed
                        // on the next lines. A transport error (IsError) skips the order without
                        // logging it.
                        get = TaobaoClient.Instance.SyncClient.GetOrderDetail(meCode, TaobaoSetting.UNION_MALL_NAME);

                        if (get.IsError)
                        {
                            continue;
                        }
                        // The reply is parsed as a TradeGetResponse. An API-level error is logged
                        // with its SubErrMsg, and the loop moves on to the next order.
                        Top.Api.Response.TradeGetResponse res = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeGetResponse>(get.Result);
                        if (res.IsError)
                        {
                            Log(res.SubErrMsg, "F");
                            continue;
                        }

                        string ostatus = res.Trade.Status.ToString().ToUpper();

                        Log(TaobaoSetting.UNION_MALL_ID + "取消订单程序:订单状态:" + ostatus);

                        // Only TRADE_CLOSED_BY_TAOBAO triggers the closing stored procedure. Every
                        // other status is logged above and the order is left untouched.
                        if (ostatus == "TRADE_CLOSED_BY_TAOBAO")
                        {
                            // Single quotes in the order number are doubled because the value is
                            // placed inside a quoted SQL literal.
                            DBClient.NonQuery("unionmall_order_taobao_closeEOorder '" + orderid.Replace("'", "''") + "'", tiger13eshopconn);
                            Log(TaobaoSetting.UNION_MALL_ID + "关闭订单成功！订单:" + orderid);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception for one order is logged and the loop continues with the
                        // next row.
                        Log(ex.ToString(), "F");
                        continue;
                    }
                }
                Log(TaobaoSetting.UNION_MALL_ID + "取消官网订单程序结束!");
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
        /// 重新标记所有订单为发货
        /// </summary>
        public void ClearSendGood()
        {
            // Clears the order cache so that the header reads below see current status and express
            // numbers.
            OrderManager.Instance.RemoveAllOrderCache();
            // The date range starts at 1980-01-01 and ends today. GetTradeListTaoBaoByStatus adds
            // a day to the end date, so trades created today are included.
            List<string> tradids = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);
            foreach (string tid in tradids)
            {
                string eshopid = OrderManager.Instance.GetGenedOrderID(TaobaoSetting.UNION_MALL_ID, tid);
                if (!string.IsNullOrEmpty(eshopid))
                {
                    OrderDS.OrderHeaderDataTable myOrderHeader = OrderManager.Instance.GetDTOrderHeader(eshopid);
                    if (myOrderHeader.Count > 0)
                    {
                        // Shipment is resent only when the local status is "Y" and the trimmed
                        // express number is longer than 5 characters. For example, "SF12" is
                        // skipped and "SF12345" is sent. The SendGood result is ignored here.
                        if (myOrderHeader[0].Status == "Y" && myOrderHeader[0].ExpressNo.Trim().Length > 5)
                        {
                            string ErrMsg = string.Empty;
                            MyController.SendGood(eshopid, ref ErrMsg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重发补偿
        /// </summary>
        /// <param name="stat"></param>
        public void ReCompleted(string stat)
        {
            // Same scan as ClearSendGood, but each trade runs in its own try block. An exception
            // on one trade is logged and the scan carries on.
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            List<string> tradids = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);
            Log("开始扫描订单,共:" + tradids.Count.ToString());
            for (int ii = 0; ii < tradids.Count; ii++)
            {
                try
                {
                    // The index in the log is zero-based, so the first trade shows as 0.
                    Log("第" + ii.ToString() + "个," + tradids[ii]);
                    string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TaobaoSetting.UNION_MALL_ID, tradids[ii]);
                    if (!string.IsNullOrEmpty(eshopid))
                    {
                        OrderDS.OrderHeaderDataTable myOrderHeader = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderHeader(eshopid);
                        if (myOrderHeader.Count > 0)
                        {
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
            // The controller is created on first access and reused for the lifetime of this
            // object, so all shipment and save calls share one instance.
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
                        // The configured value is trimmed and upper-cased. A missing key makes
                        // ToString throw, and that is caught below and stored as an empty string.
                        _appname = ConfigurationManager.AppSettings["TBAPPNAME"].ToString().Trim().ToUpper();
                    }
                    catch { _appname = ""; }
                }
                return _appname;
            }
        }

        #region 淘宝订单方法

        /// <summary>
        /// 新版拉订单头
        /// </summary>
        /// <param name="orderStat"></param>
        public void DownLoadTradeIDNew(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            // The enum name is used only for the log message. The enum value itself goes to the
            // service.
            string statstr = orderStat.ToString();

            Log("Taobao拉订单头开始:下载状态:" + statstr);

            // Each batch asks for at most 100 trade IDs. If all three retries fail, the list comes
            // back empty, which also ends the loop below.
            List<string> tradids = GetTradeListTaoBaoNew(orderStat, 100);

            Log("队列一共:" + tradids.Count.ToString());
            // The loop runs until the service returns an empty batch. It depends on each processed
            // trade being marked through SaveProcessOrder so that it is not handed out again.
            while (tradids.Count > 0)
            {
                for (int ii = 0; ii < tradids.Count; ii++)
                {
                    string tid = tradids[ii];
                    try
                    {
                        // All mark writing happens inside DownLoadTradeDetailNew. The catch below
                        // handles only exceptions that escape it.
                        DownLoadTradeDetailNew(tid);
                    }
                    catch            
                    {
                        // After an unexpected failure the trade is marked with an empty order ID
                        // and status. The mark call has its own error flag, and a failure there is
                        // mailed. A trade ID that is not numeric makes long.Parse throw, and
                        // nothing here catches that.
                        tmallsync.GetSaveResponse save = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tid), "", "", TaobaoSetting.UNION_MALL_NAME);
                        if (save.IsError)
                        {
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao拉单错误信息", tid + "确认已拉单出错," + save.ErrMsg);
                        }
                    }
                }

                // The next batch is fetched after the whole current list has been processed, not
                // per trade.
                tradids = GetTradeListTaoBaoNew(orderStat, 100);


                Log("队列一共:" + tradids.Count.ToString());
            }


            Log("Taobao拉订单头结束:");
        }

        /// <summary>
        /// 新版淘宝，提取订单ID
        /// </summary>
        /// <param name="status">订单状态</param>
        /// <param name="total">提取个数</param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoNew(Trade_Status status, int total)
        {
            // Fetches pending trade IDs from the sync service, retrying up to three times.
            // Duplicate IDs are removed.
            List<string> reslist = new List<string>();

            int ii = 0; bool re = false; string err = string.Empty;

            // ii counts failed attempts only. A successful attempt sets re and ends the loop at
            // once.
            while (ii < 3 && !re)
            {
                try
                {
                    tmallsync.GetProcessOrdersResponse[] response;
                    if (!string.IsNullOrEmpty(AppName))
                    {
                        // The app ID is taken from the configured name by removing "APP". For
                        // example, "APP12" gives 12. A name that is not numeric after the removal
                        // throws, which counts as one failed attempt. With no configured name, -1
                        // is sent instead.
                        int appid = int.Parse(AppName.Replace("APP", ""));
                        response = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, appid, TaobaoSetting.UNION_MALL_NAME);
                    }
                    else response = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, -1, TaobaoSetting.UNION_MALL_NAME);
                    
                    // IDs are compared as strings, so a trade listed twice in the reply is added
                    // only once.
                    for (int jj = 0; jj < response.Length; jj++)
                    {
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

            // The failure mail goes out only after all three attempts failed. It carries the last
            // exception message.
            if (!re)
            {
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao提取订单列表出错", err);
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
            string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TaobaoSetting.UNION_MALL_ID, tradeid);
            if (!string.IsNullOrEmpty(eshopid))
            {
                string orderstat = UMOrderBLL.Instance.GetOrderStatus(eshopid);
                if (orderstat.ToUpper() == "P" || orderstat.ToUpper() == "Y" || orderstat.ToUpper()=="T")
                {
                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), eshopid, orderstat, TaobaoSetting.UNION_MALL_NAME);
                    return;
                }
            }

            //提取订单信息
            Order order = GetOrderTaobao(tradeid);
            System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

            // The order is processed only when GetOrderTaobao returned an object with no
            // genOrderError and at least one item. Every other case goes to the final else, which
            // marks the trade "F".
            if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                // orderstep is 1 for a trade waiting to ship and 0 for any other status. It
                // controls the WAITP property and the mapping values saved below.
                int orderstep = 0;
                if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS") {
                    orderstep = 1;
                }
                //判断订单是否已经生单
                string orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(TaobaoSetting.UNION_MALL_ID, order.deal_code);
                // The mapping is looked up again using the deal code from the parsed trade, not
                // the requested ID.
                if (string.IsNullOrEmpty(orderid))
                {
                    try
                    {
                        //自动生成订单
                        orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                        processMsg = "Taobao拉单开始:" + orderid + ":" + order.deal_code;
                        Log(processMsg);
                        if(orderstep==0){
                            // Only trades that are not yet waiting to ship get the WAITP property
                            // set to "Y".
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderid, "WAITP", "Y");
                        }
                        MyController.SaveOrder(order, orderid, TaobaoSetting.UNION_MALL_ID);
                        // The mapping row is stored with "Y" and 1 for a waiting-to-ship trade,
                        // and with "D" and 2 otherwise.
                        UMOrderBLL.Instance.SaveTradeIDToEshopID(TaobaoSetting.UNION_MALL_ID, order.deal_code, orderid, orderstep == 1 ? "Y" : "D", orderstep==1?1:2);

                        processMsg = "Taobao拉单完成:" + orderid + ":" + order.deal_code;
                        Log(processMsg);
                        System.Diagnostics.Debug.Write("完成一次拉单:" + orderid);
                        //检查订单是否下载成功，如果下载成功，填写拉单标识
                        string orderstatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                        // If the download check passes, the mark carries the new order number and
                        // its current status. If it does not, an empty mark is written.
                        if (UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderid))
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, orderstatus, TaobaoSetting.UNION_MALL_NAME);
                        else
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TaobaoSetting.UNION_MALL_NAME);
                    }
                    catch (Exception ex)
                    {
                        //生单失败时清空拉单标识，避免丢失对应关系后重复生单
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TaobaoSetting.UNION_MALL_NAME);
                        processMsg = "Taobao拉单错误信息 " + tradeid + " " + ex.Message;
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao拉单错误信息", tradeid + " " + ex.Message);
                        UMOrderBLL.Instance.SaveTradeIDFail(TaobaoSetting.UNION_MALL_ID, tradeid);
                    }
                }
                else
                {
                    //单子已经存在，检查是否付款审核
                    string estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                    int shimi = DateTime.Now.Minute;
                    // A local order in status B whose trade is now waiting to ship is settled only
                    // if the Taobao payment equals one of two stored amounts. Mode 1 is tried
                    // first. The mode that matches is passed to AfterGenOrderByTB.
                    if (estatus.ToUpper() == "B")
                    {
                            if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                            {
                                if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 1))
                                {
                                    MyController.AfterGenOrderByTB(orderid, order.pay_time, 1);
                                    // The status is read again after AfterGenOrderByTB, so the
                                    // mark carries whatever status that call produced.
                                    estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, estatus, TaobaoSetting.UNION_MALL_NAME);

                                }
                                else if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 2))
                                {
                                    MyController.AfterGenOrderByTB(orderid, order.pay_time, 2);
                                    estatus = UMOrderBLL.Instance.GetOrderStatus(orderid);
                                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, estatus, TaobaoSetting.UNION_MALL_NAME);

                                }
                                else
                                {
                                    // When neither amount matches, an empty mark is written and
                                    // the mismatch is mailed. The method then returns before the
                                    // status checks below.
                                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TaobaoSetting.UNION_MALL_NAME);
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao拉单错误信息", tradeid + " " + orderid + " 总金额不对");
                                    // The cleared mark stays: the trade is checked again on the next run.
                                    return;
                                }
                            }
                    }
                    // A cancelled local order (status I) gets an empty mark. If that write fails,
                    // the error is mailed.
                    if (estatus.ToUpper() == "I")
                    {
                        //单子已经取消，检查订单状态是否已经取消
                        bool iscancel = UMOrderBLL.Instance.CheckEshopOrderDownloadStat(orderid);
                         tmallsync.GetSaveResponse save = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), "", "", TaobaoSetting.UNION_MALL_NAME);
                         if (save.IsError)
                         {
                             SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao拉单错误信息", order.deal_code + " " + orderid + " 确认已拉单出错," + save.ErrMsg);

                         }
                    }
                    else
                    {
                        // Every other status is written back together with the local order number.
                        tmallsync.GetSaveResponse save = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(order.deal_code), orderid, estatus, TaobaoSetting.UNION_MALL_NAME);
                    }
                }
            }
            else
            {
                //标识解析订单失败
                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), "", "F", TaobaoSetting.UNION_MALL_NAME);
                if (order != null)
                {
                    Log("Taobao调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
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
            // Despite its name, error is the Order that gets filled and returned.
            Order error = new Order();
            try
            {
                tmallsync.GetOrderDetailResponse get = TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TaobaoSetting.UNION_MALL_NAME);
                // An error message from the sync service is mailed and recorded with
                // SaveTradeIDFail, and null is returned. The caller treats null as a parse
                // failure.
                if (!string.IsNullOrEmpty(get.ErrMsg))
                {
                    processMsg = "提取订单出错 " + dealCode + " " + get.ErrMsg;
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + get.ErrMsg);
                    UMOrderBLL.Instance.SaveTradeIDFail(TaobaoSetting.UNION_MALL_ID, dealCode);
                    return null;
                }
                string res = get.Result;
                // Quoted "true" and "false" values are turned into JSON booleans before parsing.
                res = res.Replace("\"true\"", "true");
                res = res.Replace("\"false\"", "false");
                TradeFullinfoGetResponse response = TopUtils.ParseResponse<TradeFullinfoGetResponse>(res);

                Trade trade = new Trade();
                trade = response.Trade;

                // Each text field defaults to an empty string when it is null. Single quotes in
                // names, remarks and addresses are replaced by spaces.
                error.buyer_uin = trade.BuyerEmail == null ? string.Empty : trade.BuyerEmail;
                error.buyer_name = trade.BuyerNick == null ? string.Empty : trade.BuyerNick;
                error.buyer_name = error.buyer_name.Replace("'", " ");
                // The remark joins the buyer message with the trade memos, in the order shown,
                // without separators.
                error.buyerRemark = trade.BuyerMessage + trade.BuyerMemo + trade.TradeMemo + trade.SellerMemo + trade.SellerMemo;
                error.buyerRemark = error.buyerRemark.Replace("'", " ");

                // With no receiver city given, the city is taken from the address. The province
                // name is removed first. The city is then the text up to and including the first
                // 市, or else up to and including 自治州. For example, "XX省AA市BB区" with province "XX省"
                // gives "AA市". If neither marker is found, the province name is kept.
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
                // shiparea is taken from ReceiverCity only, so it stays empty when the city was
                // derived above.
                error.shiparea = trade.ReceiverCity == null ? string.Empty : trade.ReceiverCity;

                error.create_time = trade.Created == null ? string.Empty : trade.Created;
                error.deal_code = trade.Tid.ToString();
                error.alyPayID = string.IsNullOrEmpty(trade.BuyerAlipayNo) ? string.Empty : trade.BuyerAlipayNo;
                error.dealPayTypeDesc = string.IsNullOrEmpty(trade.BuyerAlipayNo) ? string.Empty : "支付宝支付";
                error.district = trade.ReceiverDistrict == null ? string.Empty : trade.ReceiverDistrict;
                // Freight is CodFee plus PostFee, converted with Convert.ToInt32, which rounds to
                // the nearest whole number with ties going to the even number. For example, 8.5
                // becomes 8 and 9.5 becomes 10. A null PostFee gives 0.
                error.freight = trade.PostFee == null ? 0 : Convert.ToInt32(decimal.Parse(trade.CodFee) + decimal.Parse(trade.PostFee));
                // A missing pay time becomes "1980-01-01". This value is later passed to
                // AfterGenOrderByTB.
                error.pay_time = trade.PayTime == null ? "1980-01-01" : trade.PayTime;
                error.province = trade.ReceiverState == null ? string.Empty : trade.ReceiverState;
                error.receive_addr = trade.ReceiverAddress == null ? string.Empty : trade.ReceiverAddress;
                // The stored address starts with the city and district, each followed by a space.
                error.receive_addr = error.city + " " + error.district + " " + error.receive_addr;
                error.receive_addr = error.receive_addr.Replace("'", " ");
                error.receive_mobile = trade.ReceiverMobile == null ? string.Empty : trade.ReceiverMobile;
                error.ErrorMsg = trade.MarkDesc == null ? string.Empty : trade.MarkDesc;
                error.ErrorMsg = error.ErrorMsg.Replace("'", " ");
                if (string.IsNullOrEmpty(error.buyer_uin.Trim()))
                {
                    // A buyer with no email gets a placeholder ID made from the receiver mobile
                    // number and a fixed mail suffix.
                    error.buyer_uin = error.receive_mobile.Trim() + "@eshop.example";
                }
                error.receive_name = trade.ReceiverName == null ? string.Empty : trade.ReceiverName.Replace("\b", "");
                error.receive_name = error.receive_name.Replace("'", " ");
                error.receive_postcode = trade.ReceiverZip == null ? string.Empty : trade.ReceiverZip;
                // Postcodes are cut to 6 characters. Phone numbers have their spaces removed and
                // are cut to 18 characters.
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

                // totalCash is the trade payment. It is later compared with the local order
                // amounts and used in the coupon figures.
                error.totalCash = decimal.Parse(trade.Payment);
                // Step (staged payment) trades also record the amount paid so far and set the
                // IsStepPay flag.
                if (response.Trade.Type.ToLower() == "step")
                {
                    error.StepPaycash = decimal.Parse(trade.StepPaidFee);
                    error.IsStepPay = true;
                }
                List<OrderItem> item_list = new List<OrderItem>();

                decimal allitemprice = 0; decimal payment=0;
                foreach (Top.Api.Domain.Order trareOrder in trade.Orders)
                {
                    int itemCount = 0;
                    decimal itemPrice = 0;
                    itemCount = Convert.ToInt32(trareOrder.Num);
                    // The line amount is the divided order fee when Taobao provides one, otherwise
                    // the line payment.
                    itemPrice = decimal.Parse(trareOrder.DivideOrderFee == null ? trareOrder.Payment : trareOrder.DivideOrderFee);


                    bool isCombin = false;
                    // Lines with the same outer SKU (or the outer item ID when there is no SKU)
                    // are merged into one item.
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
                            if (trareOrder.Status=="TRADE_CLOSED")
                            {
                                // For a closed line, the unit price used in the comparison comes
                                // from TotalFee. For any other line it comes from the line amount.
                                price = decimal.Parse(trareOrder.TotalFee) / (decimal)itemct;
                            }
                            else
                            {
                                price = itemPrice / (decimal)itemct;
                            }
                            // With equal unit prices only the count grows. Otherwise the price
                            // becomes a weighted average. For example, 2 units at 50 plus a line
                            // of 1 unit paying 80 gives (50×2+80)/3 = 60, with a count of 3.
                            if (item.item_RetailPrice == price)
                            {
                                item.item_Count += itemct;
                            }
                            else
                            {
                                item.item_RetailPrice = (item.item_RetailPrice * (decimal)item.item_Count + itemPrice) / (decimal)(item.item_Count + itemct);
                                item.item_Count += itemct;
                            }

                            // allitemprice adds the line amount. payment adds the line Payment
                            // field, which can differ from the line amount when DivideOrderFee was
                            // used.
                            allitemprice = allitemprice + itemPrice;
                            payment = payment + decimal.Parse(trareOrder.Payment);

                        }
                    }
                    if (!isCombin)
                    {
                        // A new item takes its unit price from the line amount divided by its
                        // count, so allitemprice grows by that same line amount.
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
                        allitemprice = allitemprice+item.item_RetailPrice * (decimal)item.item_Count;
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

                // cuponfee is the discount that the line amounts do not show: item total plus
                // freight minus the amount paid. For example, items 200 plus freight 10 minus 190
                // paid gives 20. cuponfee_nocalc does the same sum using the line Payment fields.
                error.cuponfee = allitemprice + error.freight - error.totalCash;
                error.cuponfee_nocalc = payment + error.freight - error.totalCash;
                error.item_list = item_list;
                // City falls back to the district when it is null or blank.
                if (error.city == null)
                {
                    error.city = error.district;
                }
                if (string.IsNullOrEmpty(error.city.Trim()))
                {
                    error.city = error.district;
                }
                // DownLoadTradeDetailNew checks this status against WAIT_SELLER_SEND_GOODS.
                error.MallOrderStatus = trade.Status == null ? string.Empty : trade.Status;
            }
            catch (Exception ex)
            {
                // An exception is mailed and recorded with SaveTradeIDFail. Then the partly filled
                // object is returned, not null.
                Log("提取订单出错:" + ex.Message);
                processMsg = "提取订单出错 " + dealCode + " " + ex.Message;
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao提取订单出错 " + Tools.Instance.AppName(), dealCode + " " + ex.Message);
                UMOrderBLL.Instance.SaveTradeIDFail(TaobaoSetting.UNION_MALL_ID, dealCode);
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
            // One day is added so that trades created on the end date itself are included.
            toDate = toDate.AddDays(1);
            try
            {
                // Pages start at 0 and hold up to 1000 trades each. The loop stops at the first
                // empty page, and IDs already seen are skipped.
                int pageNo = 0; tmallsync.Trade_FullinfosGetResponse reponse;
                do
                {
                    reponse = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageNo, 1000, TaobaoSetting.UNION_MALL_NAME);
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
                // Any exception ends paging. The IDs collected up to that point are still returned
                // after the mail is sent.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao提取订单列表出错", ex.Message);
            }

            return reslist;
        }

        /// <summary>
        /// 处理过程信息
        /// </summary>
        public string processMsg = string.Empty;
        #endregion

        /// <summary>
        /// Records refund requests in two passes: one for refunds waiting for the seller to agree,
        /// and one for refunds waiting for the buyer to return goods.
        /// </summary>
        public void RefundOrderMark()
        {
            Log("Taobao拉退款订单开始:");

            List<refundOrder> tids = new List<refundOrder>();

            //扫描以发货退款退货
            tids = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_SELLER_AGREE);

          
            foreach (refundOrder rfdlist in tids)
            {
                // Refunds in the first pass are stored as refund orders, with a text that includes
                // the refund ID and the item title.
                UMOrderBLL.Instance.SaveRefundOrder(TaobaoSetting.UNION_MALL_ID, rfdlist.tid, "顾客申请退款 退款单号:" + rfdlist.refundid + " 宝贝名称:" + rfdlist.title);
            }

            tids.Clear();
            tids = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_BUYER_RETURN_GOODS);

            foreach (refundOrder rfdlist in tids)
            {
                // Refunds in the second pass are stored in the refund log, which also receives the
                // refund ID.
                UMOrderBLL.Instance.SaveRefundOrderLog(TaobaoSetting.UNION_MALL_ID, rfdlist.tid,rfdlist.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + rfdlist.refundid + " 宝贝名称:" + rfdlist.title);
            }

            Log("Taobao拉退款订单结束:");
        }

        /// <summary>
        /// Pages through refunds with the given status and returns the ones that still match it.
        /// For each match it also runs a stored procedure that marks the trade.
        /// </summary>
        public List<refundOrder> GetRefundTradeListTaoBaoNew(Refund_Status ReturnStatus)
        {
            List<refundOrder> strOrder = new List<refundOrder>();

            DateTime fromDate = new DateTime();

            // SUCCESS and CLOSED refunds are read only for the last 45 days. Every other status is
            // read from 1980-01-01 on.
            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                fromDate = DateTime.Now.AddDays(-45);
            else
                fromDate = DateTime.Parse("1980-01-01");

            int pageNo = 0;
            // errtimes counts errors across the whole scan, not per page. The sixth error mails
            // the details and returns the matches found so far.
            int errtimes = 0; List<Refund> reslist = new List<Refund>();
            do
            {
                // The list is cleared for each page, so only that page's refunds are processed
                // below.
                reslist.Clear();
                tmallsync.GetRefundsResponse get = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, fromDate, DateTime.Now, pageNo, 100, TaobaoSetting.UNION_MALL_NAME);
                if (get.IsError)
                {
                    errtimes++;
                    if (errtimes > 5)
                    {
                        StringBuilder bui = new StringBuilder();
                        bui.AppendLine("<span>Taobao 运行获取退款明细状态方法时出错:");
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

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao 运行GetRefundTradeListTaoBao方法时出错", bui.ToString());
                        return strOrder;
                    }
                    // Waits about 3 seconds while pumping Windows Forms messages, then requests
                    // the same page again because pageNo is unchanged.
                    System.DateTime endtime = DateTime.Now.AddSeconds(3);
                    while (endtime.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    continue;
                }

                // The first empty page ends the scan normally.
                if (get.RefundOrders.Length == 0)
                {
                    break;
                }

                for (int ii = 0; ii < get.RefundOrders.Length; ii++)
                {
                    // Each entry carries a raw Top API reply, which is parsed into a
                    // RefundGetResponse.
                    Top.Api.Response.RefundGetResponse res = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>(get.RefundOrders[ii].Response);
                    if (!reslist.Contains(res.Refund))
                        reslist.Add(res.Refund);
                }

                foreach (Refund inv in reslist)
                {
                    // Only refunds whose status string equals the requested enum name are kept.
                    // The status is also passed to the marking procedure.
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

        /// <summary>
        /// Copies refund details into the local store page by page. Returns false when errors run
        /// out of retries or any exception occurs, and true when an empty page is reached.
        /// </summary>
        public bool GetRefundTradeListTaoBao_remark(Refund_Status ReturnStatus)
        {
            bool isPass = true;

            DateTime fromDate = new DateTime();

            // The date window is the same as in GetRefundTradeListTaoBaoNew: 45 days for SUCCESS
            // and CLOSED, and from 1980-01-01 otherwise.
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
                    List<Refund> reslist = new List<Refund>();
                    tmallsync.GetRefundsResponse get = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, fromDate, DateTime.Now, pageNo, 100, TaobaoSetting.UNION_MALL_NAME);
                    if (get.IsError)
                    {
                        // As in GetRefundTradeListTaoBaoNew, errors are counted across pages. The
                        // sixth error sets the result to false, mails the details and ends the
                        // scan.
                        errtimes++;
                        if (errtimes > 5)
                        {
                            StringBuilder bui = new StringBuilder();
                            bui.AppendLine("<span>Taobao 运行获取退款明细状态方法时出错:");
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
                            isPass = false;
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao 运行GetRefundTradeListTaoBao方法时出错", bui.ToString());
                            break;
                        }
                        // Waits about 3 seconds while pumping messages, then retries the same
                        // page.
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

                        // Company name and express number are read null-safely, and single quotes
                        // are doubled for the SQL literal.
                        string cname = (inv.CompanyName == null) ? "" : inv.CompanyName.ToString().Trim().Replace("'", "''");
                        string expressno = (inv.Sid == null) ? "" : inv.Sid.ToString().Trim().Replace("'", "''");
                        string num = inv.Num.ToString();
                        // The item ID is the part of the SKU before the first '|'. For example,
                        // "A1|red" gives "A1", and a null SKU gives "".
                        string[] sku = (inv.Sku == null) ? new string[0] : inv.Sku.Split('|');
                        string itemid = "";
                        if (sku.Length > 0)
                        {
                            itemid = sku[0].Replace("'", "''");
                        }
                        // The quantity is placed without quotes as a number. The company name uses
                        // an N prefix so that Unicode text is kept.
                        string sqlstr = "es_office_order_taobaoAgreeremark '" + inv.Tid.ToString().Trim() + "','" + inv.Oid.ToString().Trim() + "','" + inv.RefundId.ToString().Trim() + "','" + inv.RefundFee.ToString().Trim().Replace("'", "''") + "','" + inv.Status.ToString().Trim().Replace("'", "''") + "',N'" + cname + "','" + expressno + "'," + num + ",'" + itemid+"'";
                        DBClient.GetDBData(sqlstr, Tools.tiger13eshopconn);

                    }

                    //继续扫描订单
                    pageNo++;
                }
                catch (Exception ex)
                {
                    StringBuilder bui = new StringBuilder();
                    bui.AppendLine("<span>Taobao 运行获取退款明细状态方法时出错:");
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
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "Taobao 运行GetRefundTradeListTaoBao方法时出错", bui.ToString());
                    isPass = false;
                    break;

                }


            } while (true);
            return isPass;
        }
    }
}
