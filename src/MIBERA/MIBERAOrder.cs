/*
 * Synchronises marketplace trades with internal shop orders. Trade ids come from a process-order
 * queue or a paged trade list, read either through TaobaoClient or through QimenSync depending on
 * Tools.Instance.QimenStatus. Each trade's detail is mapped into an Order and saved through
 * OrderController, and the link from tid to internal id is stored through UMOrderBLL. The
 * queue-driven paths report each tid back with SaveProcessOrder or SaveProcessOrderQimen and keep
 * fetching batches until the queue returns nothing. Other members ship, cancel, re-ship and mark
 * abnormal orders and pass refund lists to stored procedures, while public fields carry progress
 * between calls on the same instance.
 */
using System;
using System.Windows.Forms;
using UnionMallSync.tmallsync;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Top.Api.Domain;
using Top.Api.Request;
using Tiger.Common;
using Top.Api.Response;
using Top.Api.Util;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using System.Configuration;
using System.Data;
using System.Linq;
using UnionMallBll;

namespace UnionMallSync.MIBERA
{
   /// <summary>
   /// An instance caches its OrderController and the app-name setting and keeps progress counters
   /// and the last progress message in public fields, so this state persists across calls on the
   /// same instance.
   /// </summary>
   public class MIBERAOrder : Handler, ISyncOrder
    {
        #region  IOrder 接口

        /// <summary>
        /// Runs one download pass. With QimenStatus "Y" it uses the Qimen queue, choosing the push
        /// variant (which also processes queued XML rows) when OrderEncrpy is "Y". Otherwise it
        /// uses the TaobaoClient queue. Each path processes trades in WAIT_SELLER_SEND_GOODS first
        /// and then those listed under the EMPTY status, and marks abnormal orders only in the
        /// first ten minutes of the hour.
        /// </summary>
        public void Download()
       {
            if (Tools.Instance.QimenStatus == "Y")
            {
                //加密处理
                if (Tools.Instance.OrderEncrpy == "Y")
                {
                    Debug.Write("完成一次下载B单");
                    // Each push call loops until the Qimen queue returns no tids for that status,
                    // then runs one more XML pass before returning.
                    DownLoadTradeIDQimenPush(Trade_Status.WAIT_SELLER_SEND_GOODS);
                    DownLoadTradeIDQimenPush(Trade_Status.EMPTY);
                    // The minute test limits abnormal-order marking to minutes 0 to 9 of each
                    // hour. For example, a pass at 14:05 marks abnormal orders and a pass at 14:25
                    // skips them.
                    if (DateTime.Now.Minute >= 0 && DateTime.Now.Minute < 10)
                    {
                        // The summary text returned for unmapped abnormal trades is not kept here.
                        // Only the log entries written inside the call remain.
                        DownLoadErrorOrderQimen();
                        System.Diagnostics.Debug.Write("完成一次拉异常订单");
                    }
                }
                else
                {
                    Debug.Write("完成一次下载B单");
                    // The non-push Qimen path builds orders straight from each fetched detail
                    // through DownLoadTradeDetailQimen and GenOrder.
                    DownLoadTradeIDQimen(Trade_Status.WAIT_SELLER_SEND_GOODS);
                    DownLoadTradeIDQimen(Trade_Status.EMPTY);
                    if (DateTime.Now.Minute >= 0 && DateTime.Now.Minute < 10)
                    {
                        DownLoadErrorOrderQimen();
                        System.Diagnostics.Debug.Write("完成一次拉异常订单");
                    }
                }
            }
            else
            {

                // Direct-client path: each call works through the TaobaoClient process-order queue
                // for one status until a fetch comes back empty.
                DownLoadTradeIDNew(Trade_Status.WAIT_SELLER_SEND_GOODS);
                DownLoadTradeIDNew(Trade_Status.EMPTY);

                if (DateTime.Now.Minute >= 0 && DateTime.Now.Minute < 10)
                {
                    DownLoadErrorOrder();
                    System.Diagnostics.Debug.Write("完成一次拉异常订单");
                }
            }
      
        }

        /// <summary>
        /// 淘宝平台需要卖家确认的操作
        /// </summary>
        /// <param name="OrderID">TigerShop的内部订单</param>
        public void Completed(string OrderID)
        {
            Log("TBBSX发货程序开始:" + OrderID);
            bool ret = false;
            string Err = string.Empty;
            // A non-empty value in either the RETUN or the RORDR property is enough to skip
            // shipping. The two values are only written into the log line.
            string mytype = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string myrordr = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
            if (!string.IsNullOrEmpty(mytype) || !string.IsNullOrEmpty(myrordr))
            {
                Log("退换货单不执行发货:"+ mytype + myrordr);
            }
            else
            {
                // SendGood fills Err through the ref parameter. When the call returns false, that
                // text decides which log level is used below.
                ret = MyController.SendGood(OrderID, ref Err);

                if (ret)
                {
                    Log("MIBERAOrder Completed(" + OrderID + ")执行成功!");
                }
                else
                {
                    // Errors whose text reports a duplicate or already-done shipment (重复发货, 已经发货)
                    // are logged with level "F". Every other failure is logged with "R". This
                    // method itself makes no second SendGood call.
                    if (Err.Contains("重复发货") || Err.Contains("已经发货"))
                    {
                        Log("TBBSX发货出错(" + OrderID + ") 错误信息：" + Err, "F");
                    }
                    else
                    {
                        Log("TBBSX发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + Err, "R");

                    }

                }
                Log("TBBSX发货程序结束:" + OrderID);
            }
        }

        /// <summary>
        /// 取消官网的订单
        /// </summary>
        public void Cancel()
        {
            // The same connection string serves both the selection query and the close procedure
            // below.
            string connstr = Tools.tiger13eshopconn;

            // Selects open internal orders (state B) created from MIBERA, together with their
            // marketplace tid (CREFE).
            DataTable Mydt = DBClient.GetDBData("select ohtxnt,oivalu from esordh(nolock),esordi(nolock) where ohstat='B' and ohtxnt=oitxnt and oiprop='CREFE' and exists(select * from esordi(nolock) where ohtxnt=oitxnt and oiprop='CFROM' and oivalu='MIBERA')",connstr).Tables[0];

            if (Mydt == null)
            {
                return;
            }

            for (int i = 0; i < Mydt.Rows.Count; i++)
            {
                // The internal id is trimmed and upper-cased before it is logged and passed to the
                // close procedure. The marketplace tid read below is only trimmed.
                string myesorderid = Mydt.Rows[i]["ohtxnt"].ToString().Trim().ToUpper();

                Log("TBBSX取消官网订单程序开始:" + myesorderid);

                string mytid = string.Empty;

                mytid = Mydt.Rows[i]["oivalu"].ToString().Trim();

                // A row whose CREFE value is blank is skipped without any API call or log entry
                // beyond the start line.
                if (!string.IsNullOrEmpty(mytid))
                {
                    try
                    {
                        GetOrderDetailResponse OrderDetail;
                        // The detail is read through QimenSync or TaobaoClient according to
                        // QimenStatus. The Qimen call also takes the mall id and app key, while
                        // the direct call needs only the shop name.
                        if (Tools.Instance.QimenStatus == "Y")
                        {
                            OrderDetail = UnionMallSync.Taobao.QimenSync.Instance.GetOrderDetail(mytid, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                        }
                        else
                        {
                            OrderDetail = TaobaoClient.Instance.SyncClient.GetOrderDetail(mytid, MIBERASetting.UNION_MALL_NAME);
                        }
                        // A detail response flagged IsError skips the row without writing a log
                        // entry.
                        if (OrderDetail.IsError == true)
                            continue;

                        // The raw JSON in Result is parsed into a TradeGetResponse. A parsed error
                        // is logged with its SubErrMsg at level "F" and the row is skipped.
                        TradeGetResponse rsp = TopUtils.ParseResponse<TradeGetResponse>(OrderDetail.Result);

                        if (rsp.IsError)
                        {
                            Log(rsp.SubErrMsg, "F");
                            continue;
                        }

                        // Status is compared in upper case, so the comparison below does not
                        // depend on the casing the API returns.
                        string mytbstatus = rsp.Trade.Status.ToString().ToUpper();

                        Log("TBBSX取消订单程序:订单状态:" + mytbstatus);

                        // Only a trade closed by the platform (TRADE_CLOSED_BY_TAOBAO) closes the
                        // internal order. Any other status leaves it in state "B" for a later
                        // sweep. For example, a tid still in WAIT_BUYER_PAY is logged and nothing
                        // else happens.
                        if (mytbstatus == "TRADE_CLOSED_BY_TAOBAO")
                        {
                            // SqlText doubles any single quote in the id before it is embedded in
                            // the procedure call text.
                            DBClient.NonQuery("unionmall_order_taobao_closeEOorder '" + SqlText(myesorderid) + "'",connstr);
                            Log("TBBSX关闭订单成功！订单:" + myesorderid);
                        }
                    }
                    catch (Exception ec)
                    {
                        // An exception on one row is logged with its full text and the loop moves
                        // to the next row, so one failing tid does not stop the sweep.
                        Log(ec.ToString(), "F");
                        continue;
                    }
                }
            }
            Log("TBBSX取消官网订单程序结束!");
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="orderid"></param>
        public void Cancel(string orderid)
        {
            // Dispatches on QimenStatus. Both targets look up the CREFE property and close the
            // marketplace trade only while it is still waiting for payment.
            if (Tools.Instance.QimenStatus=="Y")
            {
                CancelOrderQimen(orderid);
            }
            else
            {
                CancelOrder(orderid);
            }
        }

        public void Refund()
       {
        }

        /// <summary>
        /// 重新标记所有订单为发货
        /// </summary>
        public void ClearSendGood()
        {
            OrderManager.Instance.RemoveAllOrderCache();

            // The range runs from a fixed early date to the end of today, because
            // GetTradeListTaoBaoByStatus adds a day to toDate. Every page is read until one comes
            // back empty.
            List<string> DList = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);
            foreach (string mytid in DList)
            {
                string gentxnt = OrderManager.Instance.GetGenedOrderID("MIBERA", mytid);

                if (!string.IsNullOrEmpty(gentxnt))
                {
                    // The header table is read by internal id. An empty table means no header row
                    // exists and the tid is passed over.
                    OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(gentxnt);

                    if (dt.Count > 0)
                    {
                        // Only orders with Status "Y" and a trimmed ExpressNo longer than five
                        // characters are re-sent. For example, an ExpressNo of "12345" is skipped
                        // and "123456" is sent.
                        if (dt[0].Status == "Y" && dt[0].ExpressNo.Trim().Length > 5)
                        {
                            string tmpcode = string.Empty;
                            // The error text returned through tmpcode is not read. This method has
                            // no try block, so an exception from any tid ends the whole scan.
                            MyController.SendGood(gentxnt, ref tmpcode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重新标记所有订单为发货
        /// </summary>
        public void ReCompleted(string stat)
        {
            OrderManager.Instance.RemoveAllOrderCache();

            // Same selection as ClearSendGood. The count is logged before the scan so progress can
            // be followed entry by entry.
            List<string> DList = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);

            Log("开始扫描订单,共:" + DList.Count.ToString());

            // Each tid runs in its own try block. A failure is logged with the tid and loop index
            // at level "F", and the scan continues with the next tid.
            for (int i = 0; i < DList.Count; i++)
            {
                try
                {
                    Log("第" + i.ToString() + "个," + DList[i]);

                    string gentxnt = OrderManager.Instance.GetGenedOrderID("MIBERA", DList[i]);

                    if (!string.IsNullOrEmpty(gentxnt))
                    {
                        OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(gentxnt);

                        if (dt.Count > 0)
                        {
                            if (dt[0].Status == "Y" && dt[0].ExpressNo.Trim().Length > 5)
                            {
                                string tmpcode = string.Empty;
                                MyController.SendGood(gentxnt, ref tmpcode);
                            }
                        }
                    }
                }
                catch
                {
                    Log(DList[i] + "出错" + i.ToString(), "F");
                }
            }

            Log("扫描结束");
        }

        public void redownload(string type)
        {
            OrderManager.Instance.RemoveAllOrderCache();

          // Only trades whose JDPModified time is more than 60 minutes old are listed, so trades
          // changed within the last hour are not touched by this pass.
          System.Collections.Generic.List<string> DList = GetTradeListTaoBaoByStatusDelay(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS,60);

          Log("开始扫描订单,共:" + DList.Count.ToString());

          for (int i = 0; i < DList.Count; i++)
          {
              try
              {
                  Log("第" + i.ToString() + "个," + DList[i]);

                  // This lookup keys on MIBERASetting.UNION_MALL_ID. A trade that already maps to
                  // an internal order is left as it is.
                  string gentxnt = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, DList[i]);

                  if (string.IsNullOrEmpty(gentxnt))
                  {
                      System.Diagnostics.Debug.Write("\n" + DList[i]);
                      // An unmapped trade is written back to its process-order record with an
                      // empty order id and status code "W", through QimenSync or TaobaoClient as
                      // QimenStatus selects.
                      if (Tools.Instance.QimenStatus == "Y")
                      {
                          UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(DList[i], "", "W", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                      }
                      else
                      {
                          // long.Parse throws for a tid that is not numeric. The catch below logs
                          // it with the loop index and the scan goes on.
                          TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(DList[i]), "", "W", MIBERASetting.UNION_MALL_NAME);
                      }
                  }
              }
              catch
              {
                  Log(DList[i] + "出错" + i.ToString(), "F");
              }
          }
        }
        #endregion


        /// <summary>
        /// Pages through trades of one status modified between fromDate and the day after toDate,
        /// keeping each tid once and only those older than delaymin minutes. Paging starts at page
        /// 0 and stops at the first page with no orders. An exception mails the mall's error
        /// recipients and returns the tids gathered so far.
        /// </summary>
        public List<string> GetTradeListTaoBaoByStatusDelay(DateTime fromDate, DateTime toDate, Trade_Status status, int delaymin)
            {
            List<string> ret = new List<string>();
          
            // Adding a day makes toDate inclusive. A toDate of today at midnight becomes tomorrow
            // at midnight, so trades from the whole of today are covered.
            toDate = toDate.AddDays(1);

            try
            {
                int page = 0;

                do
                {
                    Trade_FullinfosGetResponse rsp;
                    // Qimen takes its arguments as strings, with dates formatted as yyyy/MM/dd and
                    // a page size of "100". The direct client takes typed values and a page size
                    // of 1000.
                    if (Tools.Instance.QimenStatus == "Y")
                    {
                        rsp = UnionMallSync.Taobao.QimenSync.Instance.GetTrades(status.ToString(), fromDate.ToString("yyyy/MM/dd"), toDate.ToString("yyyy/MM/dd"), MIBERASetting.UNION_MALL_NAME, page.ToString(), "100", MIBERASetting.APP_KEY, MIBERASetting.UNION_MALL_ID);
                    }
                    else
                    {
                        rsp = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, page, 1000, MIBERASetting.UNION_MALL_NAME);
                    }
                    for (int i = 0; i < rsp.Orders.Length; i++)
                    {
                        // DateTime.Parse throws on a missing or malformed JDPModified. That ends
                        // paging through the outer catch, which mails the message.
                        DateTime justtime = DateTime.Parse(rsp.Orders[i].JDPModified);

                        // Example with delaymin 60: a trade modified at 10:00 is skipped on a run
                        // at 10:30 and added on a run at 11:05. A skipped tid is not remembered,
                        // so it can still be added if it appears again on a later page.
                        if (!ret.Contains(rsp.Orders[i].Tid.ToString()) && DateTime.Now > justtime.AddMinutes(delaymin)) ret.Add(rsp.Orders[i].Tid.ToString());
                    }

                    // The empty-page test comes after the loop over orders. The last request
                    // therefore returns an empty page that adds nothing and then ends paging.
                    if (rsp.Orders.Length == 0)
                    {
                        break;
                    }

                    page++;

                } while (true);
            }
            catch (Exception ec)
            {
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX提取订单列表出错 " + Tools.Instance.AppName(), ec.Message);
            }

            return ret;
        }

        /// <summary>
        /// TigerShop控制器，可用来添加或修改官网订单
        /// </summary>
        public OrderController MyController
        {
            get
            {
                // The controller is created on first access and reused for the life of this
                // instance. SendGood, SaveOrder, AfterGenOrderByTB and SaveErrorOrder in this
                // class all go through it.
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        /// <summary>
        /// 功能说明:拉淘宝订单
        /// </summary>
        public void SaveOrder()
        {
            // The SaveOrderSort setting must exist and be numeric. A missing key fails on ToString
            // and a non-number fails in int.Parse, even when defaultsort later replaces the value.
            int ordersort = int.Parse(ConfigurationManager.AppSettings["SaveOrderSort"].ToString());

            // 99 means that no override is set. Any other defaultsort replaces the configured
            // sort. For example, config 2 with defaultsort 99 gives 2, and defaultsort 3 gives 3.
            if (defaultsort != 99)
            {
                ordersort = defaultsort;
            }

            // processMsg is a public field. A caller polling it sees each stage of the run as the
            // message is overwritten.
            processMsg = "已选择拉数方式" + defaultsort;

            //拉未完成订单
           List<string> DList = UnionMallBll.UMOrderBLL.Instance.GetTradeList(MIBERASetting.UNION_MALL_ID, ordersort);

            // orderCount is set to the size of this list. orderNow is only incremented below and
            // is not reset here, so it continues from any earlier value.
            orderCount = DList.Count;

            processMsg = "TBBSX订单（等待卖家发货）数量:" + DList.Count;
            Log(processMsg);

            // Each tid goes through DownLoadTradeDetail with type 0. Exceptions are caught and
            // dropped, so a bad trade leaves only the mails and logs written inside and the loop
            // continues.
            foreach (string mytid in DList)
            {
                orderNow++;
                try
                {
                    // type is left at its default of 0, so orders saved here that are not yet
                    // awaiting shipment get the WAITP property.
                    DownLoadTradeDetail(mytid);
                }
                catch { }
            }

            System.Threading.Thread.Sleep(10);

            processMsg = "TBBSX订单（生成订单完成）";
            Log(processMsg);
        }

        /// <summary>
        /// 功能说明:处理TBBSX订单类
        /// </summary>
        /// <param name="tradeid">TBBSX的交易ID</param>
        /// <param name="type">1:推送过来的处理方式</param>
        public void DownLoadTradeDetail(string tradeid, int type = 0)
        {
            //通过交易ID从UnionMall接口判断是否已经生成订单
            string MarkESOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, tradeid);

            // An unmapped tid leads to fetching the detail and creating the internal order. A
            // mapped tid only leads to a payment confirmation while the internal order is still in
            // state "B".
            if (string.IsNullOrEmpty(MarkESOrderID))
            {
                //调用淘宝API读取订单信息
                Order myorder = GetOrderTaobao(tradeid);

                // The debug line is written after the fetch, whether or not the detail turned out
                // usable.
                System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

                // A detail is usable only when it is non-null, has no genOrderError and has at
                // least one item. A non-null but unusable detail is logged at level "F" and
                // nothing is saved.
                if (myorder != null && string.IsNullOrEmpty(myorder.genOrderError) && myorder.item_list.Count > 0)
                {
                    // A trade already in WAIT_SELLER_SEND_GOODS forces type 1, whatever the caller
                    // passed. Otherwise the caller's value stays, which is 0 by default.
                    if (myorder.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        type = 1;
                    }

                    // The mapping is checked again by deal_code, the tid read back from the detail
                    // response, before a new internal id is generated.
                    string CleanOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, myorder.deal_code);

                    if (string.IsNullOrEmpty(CleanOrderID))
                    {
                        string ESOrderID = string.Empty;
                        try
                        {
                            // A new internal id is generated only after the second lookup finds no
                            // mapping.
                            ESOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                            processMsg = "TBBSX拉单开始:" + ESOrderID + ":" + myorder.deal_code;
                            Log(processMsg);

                            // type 0 orders get the WAITP property set to "Y" before SaveOrder
                            // runs, so the property already exists when the order is stored.
                            if (type == 0)
                            {
                                OrderManager.Instance.SaveOrderPropertye(ESOrderID, "WAITP", "Y");
                            }

                            // The source passed to SaveOrder is the literal "MIBERA".
                            MyController.SaveOrder(myorder, ESOrderID, "MIBERA");
                            // The mapping stores code "Y" and mode 1 for type 1, and code "D" and
                            // mode 2 otherwise. For example, a trade in WAIT_BUYER_PAY pulled by
                            // SaveOrder is stored with WAITP "Y", code "D" and mode 2.
                            UnionMallBll.UMOrderBLL.Instance.SaveTradeIDToEshopID(MIBERASetting.UNION_MALL_ID, myorder.deal_code, ESOrderID, type == 1 ? "Y" : "D", type == 1 ? 1 : 2);
                            processMsg = "TBBSX拉单完成:" + ESOrderID + ":" + myorder.deal_code;

                            Log(processMsg);
                            System.Diagnostics.Debug.Write("完成一次拉单:" + ESOrderID);
                        }
                        catch (Exception ec)
                        {
                            // On any exception while saving, processMsg holds the tid and message,
                            // the error is mailed, and SaveTradeIDFail records the tid against the
                            // mall id.
                            processMsg = "TBBSX拉单错误信息 " + tradeid + " " + ec.Message;

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX拉单错误信息", tradeid + " " + ec.Message);
                            UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(MIBERASetting.UNION_MALL_ID, tradeid);
                        }
                    }
                }
                else
                {
                    if (myorder != null) Log("TBBSX调用API失败错误信息：" + myorder.deal_code + ":" + myorder.genOrderError, "F");
                }
            }
            else
            {
                // For a mapped tid, the stored internal status is read first. Only status "B"
                // (compared in upper case) leads to the payment check below.
                string myESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(MarkESOrderID);

                //订单已经生成时进行状态确认
                if (myESOrderState.ToUpper() == "B")
                {
                    // The detail is fetched again so that the current marketplace status and paid
                    // total can be compared with the stored order.
                    Order Norder = GetOrderTaobao(tradeid);
                    if (Norder.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        //只有在总金额，与支付金额相同时才执行确认动作 （京东支持分段）
                        if (Norder.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(MarkESOrderID, 1))
                        {
                            // The paid total equals the stored amount for mode 1, so the order is
                            // confirmed with mode 1 and the marketplace pay time.
                            MyController.AfterGenOrderByTB(MarkESOrderID, Norder.pay_time, 1);
                        }
                        else
                        {
                            // Mode 2 is tried only when mode 1 did not match. For example, paid
                            // 120 with a mode-1 amount of 150 and a mode-2 amount of 120 confirms
                            // with mode 2.
                            if (Norder.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(MarkESOrderID, 2))
                            {
                                MyController.AfterGenOrderByTB(MarkESOrderID, Norder.pay_time, 2);
                            }
                            else
                            {
                                // When neither amount matches, only a mail naming the tid and
                                // internal id is sent. The order stays in "B", so a later run
                                // checks it again.
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX拉单错误信息", tradeid + " " + MarkESOrderID + " 总金额不对");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 功能说明:通TBBSX拉取订单详细信息
        /// </summary>
        /// <param name="dealCode">TBBSX的交易ID</param>
        public Order GetOrderTaobao(string dealCode)
        {

            // The Order is created up front. It comes back null only when the API reports ErrMsg.
            // If an exception occurs while mapping, the partly filled Order is still returned
            // after the error is mailed and recorded, so callers also test genOrderError and
            // item_list.
            Order myOrder = new Order();

            try
            {
                GetOrderDetailResponse OrderDetail = TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, MIBERASetting.UNION_MALL_NAME);

                // A non-empty ErrMsg mails the error, records the tid through SaveTradeIDFail and
                // returns null, so no mapping is attempted.
                if (!string.IsNullOrEmpty(OrderDetail.ErrMsg))
                {
                    processMsg = "提取订单出错 " + dealCode + " " + OrderDetail.ErrMsg;

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX提取订单出错", dealCode + " " + OrderDetail.ErrMsg);
                    UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(MIBERASetting.UNION_MALL_ID, dealCode);
                    return null;
                }

                // Result holds the raw JSON text of the trade detail, which is rewritten below
                // before parsing.
                string ResultString = OrderDetail.Result;

                // Quoted "true" and "false" values are unquoted so that the JSON parser receives
                // real booleans.
                ResultString = ResultString.Replace("\"true\"", "true");
                ResultString = ResultString.Replace("\"false\"", "false");

                TradeFullinfoGetResponse rsp = TopUtils.ParseResponse<TradeFullinfoGetResponse>(ResultString);

                // The empty Trade created here is replaced at once by the parsed trade. All fields
                // below are read from rsp.Trade.
                Trade tradeMsg = new Top.Api.Domain.Trade();

                tradeMsg = rsp.Trade;

                //买家基本信息

                myOrder.buyer_uin = tradeMsg.BuyerEmail == null ? string.Empty : tradeMsg.BuyerEmail;
                myOrder.buyer_name = tradeMsg.BuyerNick == null ? string.Empty : tradeMsg.BuyerNick;
                // The remark joins the buyer message, buyer memo, trade memo and seller memo with
                // no separator. Null parts add nothing in string concatenation.
                myOrder.buyerRemark = tradeMsg.BuyerMessage + tradeMsg.BuyerMemo + tradeMsg.TradeMemo + tradeMsg.SellerMemo + tradeMsg.SellerMemo;

                //收件人基本信息

                myOrder.city = tradeMsg.ReceiverCity == null ? string.Empty : tradeMsg.ReceiverCity;
                myOrder.shiparea = tradeMsg.ReceiverCity == null ? string.Empty : tradeMsg.ReceiverCity;
                // Fields that are null in the response are stored as empty strings so later string
                // operations on them do not fail.
                myOrder.create_time = tradeMsg.Created == null ? string.Empty : tradeMsg.Created;
                myOrder.deal_code = tradeMsg.Tid.ToString();
                // alyPayID and the payment description are set together. A non-empty BuyerAlipayNo
                // gives the number and "支付宝" (Alipay), while an empty one leaves both fields
                // empty.
                myOrder.alyPayID = string.IsNullOrEmpty(tradeMsg.BuyerAlipayNo) ? string.Empty : tradeMsg.BuyerAlipayNo;
                myOrder.dealPayTypeDesc = string.IsNullOrEmpty(tradeMsg.BuyerAlipayNo) ? string.Empty : "支付宝";
                myOrder.district = tradeMsg.ReceiverDistrict == null ? string.Empty : tradeMsg.ReceiverDistrict;
                // freight is the COD fee plus the post fee, made whole by Convert.ToInt32, which
                // rounds halves to even. For example, CodFee "0" with PostFee "12.50" gives 12,
                // and "13.50" gives 14. A null PostFee gives 0.
                myOrder.freight = (decimal)(tradeMsg.PostFee == null ? 0 : Convert.ToInt32(decimal.Parse(tradeMsg.CodFee) + decimal.Parse(tradeMsg.PostFee)));
                // A missing PayTime is replaced by a fixed early date string, so pay_time is never
                // null.
                myOrder.pay_time = tradeMsg.PayTime == null ? "1980-01-01" : tradeMsg.PayTime;
                myOrder.province = tradeMsg.ReceiverState == null ? string.Empty : tradeMsg.ReceiverState;
                myOrder.receive_addr = tradeMsg.ReceiverAddress == null ? string.Empty : tradeMsg.ReceiverAddress;
                // The stored address is city, district and street joined by single spaces, with
                // apostrophes removed. For example, city "X", district "Y" and street "Z 1" give
                // "X Y Z 1".
                myOrder.receive_addr = myOrder.city + " " + myOrder.district + " " + myOrder.receive_addr;
                myOrder.receive_addr = myOrder.receive_addr.Replace("'", "");
                myOrder.receive_mobile = tradeMsg.ReceiverMobile == null ? string.Empty : tradeMsg.ReceiverMobile;
                myOrder.ErrorMsg = tradeMsg.MarkDesc == null ? string.Empty : tradeMsg.MarkDesc;
                // When the buyer email is blank, buyer_uin becomes the trimmed mobile number
                // followed by a fixed mail domain, so it is non-empty even when the mobile is
                // blank.
                if (string.IsNullOrEmpty(myOrder.buyer_uin.Trim()))
                {
                    myOrder.buyer_uin = myOrder.receive_mobile.Trim() + "@shop-mail.example";
                }
                myOrder.receive_name = tradeMsg.ReceiverName == null ? string.Empty : tradeMsg.ReceiverName;
                myOrder.receive_postcode = tradeMsg.ReceiverZip == null ? string.Empty : tradeMsg.ReceiverZip;

                if (tradeMsg.ReceiverPhone == null)
                {
                    myOrder.receive_tel = string.Empty;
                }
                else
                {
                    // Spaces are removed from the phone and the result is cut to 18 characters.
                    // For example, a 20-character number keeps its first 18.
                    if (tradeMsg.ReceiverPhone.Replace(" ", "").Length > 18)
                    {
                        myOrder.receive_tel = tradeMsg.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                    }
                    else
                    {
                        myOrder.receive_tel = tradeMsg.ReceiverPhone.Replace(" ", "");
                    }
                }

                // totalCash is the trade Payment. decimal.Parse throws on a missing or non-numeric
                // value, which sends the method to its catch.
                myOrder.totalCash = decimal.Parse(tradeMsg.Payment);

                if (rsp.Trade.Type == "step")
                {
                    // Trades of Type "step" use StepPaidFee as the paid total instead of Payment.
                    myOrder.totalCash = decimal.Parse(tradeMsg.StepPaidFee);
                }

               

              // orderItems keeps one entry per SKU key, and the coupon figures below are derived
              // from its totals.
              List<OrderItem> orderItems = new List<OrderItem>();

                decimal mypayment = 0;

                decimal mypaymentNocalc = 0;

                // Marketplace lines are merged by SKU key: OuterSkuId, or OuterIid when that is
                // null. mypayment sums the values used for pricing and mypaymentNocalc sums the
                // raw Payment fields, and both feed the coupon figures below.
                foreach (Top.Api.Domain.Order taboi in tradeMsg.Orders)
                {
                    int ni = 0;

                    decimal nmoney = 0;

                    ni = int.Parse(taboi.Num.ToString());
                    // The line amount is DivideOrderFee when present and Payment otherwise.
                    nmoney = decimal.Parse(taboi.DivideOrderFee == null ? taboi.Payment : taboi.DivideOrderFee);

                    bool isy = false;

                    // Merging keeps one item per key, so at most one existing item can match in
                    // this inner loop.
                    foreach (OrderItem myi in orderItems)
                    {
                        string tty = "";

                        if (taboi.OuterSkuId == null)
                        {
                            tty = taboi.OuterIid;
                        }
                        else
                        {
                            tty = taboi.OuterSkuId;
                        }

                        if (myi.skun == tty)
                        {
                            isy = true;

                            decimal yprice = 0;

                            int zcount = Convert.ToInt32(taboi.Num);
                            // Closed lines are priced from TotalFee and other lines from the line
                            // amount, each divided by the line quantity.
                            if (taboi.Status == "TRADE_CLOSED") { yprice = decimal.Parse(taboi.TotalFee) / zcount; }
                            else { yprice = nmoney / zcount; }

                            // An equal unit price only adds the quantity, so the stored price
                            // stays exact.
                            if (myi.item_RetailPrice == yprice)
                            {
                                myi.item_Count += zcount;
                            }
                            else
                            {
                                // A different unit price turns the item price into a weighted
                                // average. For example, 2 units at 50 merged with a line of 1 unit
                                // and amount 40 gives (100 + 40) / 3 = 46.666..., with a count of
                                // 3.
                                myi.item_RetailPrice = (myi.item_RetailPrice * myi.item_Count + nmoney) / (myi.item_Count + zcount);
                                myi.item_Count += zcount;
                            }

                            mypayment += nmoney;

                            mypaymentNocalc += decimal.Parse(taboi.Payment);
                        }
                    }

                    if (!isy)
                    {
                        // A new item takes its quantity, item id, picture path and title from the
                        // line, with an adjust price of 0.
                        OrderItem tempitem = new OrderItem();

                        tempitem.item_Count = Convert.ToInt32(taboi.Num);

                        tempitem.item_AdjustPrice = 0;
                        tempitem.item_code = taboi.Iid;
                        tempitem.item_DetailLink = taboi.PicPath;
                        tempitem.item_name = taboi.Title;

                        // The same unit-price rule as for merging applies: TotalFee for closed
                        // lines and the line amount for others, each divided by the quantity.
                        if (taboi.Status == "TRADE_CLOSED") { tempitem.item_RetailPrice = decimal.Parse(taboi.TotalFee) / tempitem.item_Count; }
                        else { tempitem.item_RetailPrice = nmoney / tempitem.item_Count; }

                        // Price times count gives back the priced line value, up to decimal
                        // rounding, so mypayment matches the value used for pricing.
                        mypayment += tempitem.item_RetailPrice * tempitem.item_Count;
                        mypaymentNocalc += decimal.Parse(taboi.Payment);

                        if (taboi.OuterSkuId == null)
                        {
                            tempitem.skun = taboi.OuterIid;
                        }
                        else
                        {
                            tempitem.skun = taboi.OuterSkuId;
                        }

                        orderItems.Add(tempitem);
                    }
                }

                // cuponfee is line values plus freight minus the amount paid. For example, lines
                // of 100 with freight 10 and a payment of 95 give 15.
                myOrder.cuponfee = mypayment + myOrder.freight - myOrder.totalCash;

                // The same formula is applied to the raw line Payment values. It differs from
                // cuponfee when DivideOrderFee or TotalFee was used for pricing.
                myOrder.cuponfee_nocalc = mypaymentNocalc + myOrder.freight - myOrder.totalCash;

                myOrder.item_list = orderItems;

                if (myOrder.city == null)
                {
                    myOrder.city = myOrder.district;
                }

                // A blank city falls back to the district. The fallback runs after receive_addr
                // was built, so the address keeps the blank city.
                if (myOrder.city.Trim()=="")
                {
                    myOrder.city = myOrder.district;
                }

                // MallOrderStatus is what callers compare with WAIT_SELLER_SEND_GOODS to choose
                // type 1 and the confirmation path.
                myOrder.MallOrderStatus = tradeMsg.Status == null ? string.Empty : tradeMsg.Status;
            }
            catch (Exception ec)
            {
                // Parsing errors, for example a non-numeric Payment, are logged, mailed and
                // recorded through SaveTradeIDFail before the partly filled order is returned.
                Log("提取订单出错:" + ec.Message);

                processMsg = "提取订单出错 " + dealCode + " " + ec.Message;

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX提取订单出错", dealCode + " " + ec.Message);
                UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(MIBERASetting.UNION_MALL_ID, dealCode);
            }

            return myOrder;
        }

        /// <summary>
        /// 下载淘宝的订单 使用新的API
        /// </summary>
        /// <param name="orderStat"></param>
        public void DownLoadTradeIDNew(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            // Works through the TaobaoClient process-order queue for one status in batches of up
            // to 100 tids.
            string tradestat = orderStat.ToString();

            Log("TBBSX拉订单头开始:下载状态:" + tradestat);

            // The first batch is fetched before the loop, and its size is logged so that a run
            // with nothing to do shows a count of 0.
            List<string> ret = GetTradeListTaoBaoNew(orderStat,100);

            Log("队列一共:" + ret.Count.ToString());

            // The loop stops only when a fetch returns no tids. A failed fetch also returns an
            // empty list and ends the loop.
            while (ret.Count > 0)
            {
                for (int i = 0; i < ret.Count; i++)
                {
                    string tmptid = ret[i].ToString();

                    try
                    {
                        DownLoadTradeDetailNew(tmptid);
                    }
                    catch
                    {
                        // If detail processing throws, the tid is reported back with an empty
                        // order id and status. long.Parse needs a numeric tid here.
                        GetSaveResponse Result = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tmptid), "", "",MIBERASetting.UNION_MALL_NAME);

                        // Only a failed report is mailed. The exception that led here is not
                        // logged.
                        if (Result.IsError)
                        {
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX拉单错误信息", tmptid + "确认已拉单出错," + Result.ErrMsg);
                        }
                    }
                }
                ret = GetTradeListTaoBaoNew(orderStat,100);

                Log("队列一共:" + ret.Count.ToString());
            }//while

            Log("TBBSX拉订单头结束:");
        }

        /// <summary>
        /// 通过 开放平台提取处理进度订单 (拉单方式3)
        /// </summary>
        /// <param name="status">订单状态</param>
        /// <param name="total">提取总记录数</param>
        /// <returns>订单编号列表</returns>
        public List<string> GetTradeListTaoBaoNew(Trade_Status status, int total)
        {
            List<string> ret = new List<string>();

            try
            {
                // -1 is passed as the third argument here. The Qimen variant passes a number taken
                // from the app name in that position instead.
                GetProcessOrdersResponse[] mydatas = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, -1, MIBERASetting.UNION_MALL_NAME);

                for (int i = 0; i < mydatas.Length; i++)
                {
                    // Duplicate tids in one response are kept once, in the order they first
                    // appear.
                    if (!ret.Contains(mydatas[i].Tid.ToString())) ret.Add(mydatas[i].Tid.ToString());
                }
            }
            catch (Exception ec)
            {
                // On an exception the error is mailed and the list is returned as far as it was
                // filled, which is empty if the call itself failed.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX提取订单列表出错", ec.Message);
            }

            return ret;
        }

        /// <summary>
        /// 提取新订单
        /// </summary>
        /// <param name="tradeid">提取新订单</param>
        public void DownLoadTradeDetailNew(string tradeid)
        {
            //通过交易ID从UnionMall接口判断是否已经生成订单
            string MarkESOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, tradeid);

            //如果订已经生成 且购状态为 付款失败、已发货、已付款 不处理

            if (!string.IsNullOrEmpty(MarkESOrderID))
            {
                // A mapped order in status "P", "Y" or "T" is only reported back with its internal
                // id and status. No detail is fetched for it.
                string SaveMyESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(MarkESOrderID);
                if (SaveMyESOrderState.ToUpper() == "P" || SaveMyESOrderState.ToUpper() == "Y" || SaveMyESOrderState.ToUpper() == "T")
                {
                    // The stored status is passed as read, without the upper-casing used in the
                    // comparison.
                    TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), MarkESOrderID, SaveMyESOrderState, MIBERASetting.UNION_MALL_NAME);
                    return;
                }
            }            

            // From here on, each outcome reports the tid through SaveProcessOrder: "F" for a null
            // or unusable detail, the id and status after saving or confirming, and empty values
            // in the other cases.
            Order myorder = GetOrderTaobao(tradeid);
                System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

            if (myorder != null)
            {
                if (string.IsNullOrEmpty(myorder.genOrderError) && myorder.item_list.Count > 0)
                {
                    // type is 1 for trades awaiting shipment and 0 otherwise. It decides the WAITP
                    // property and the mapping code below.
                    int type=0;
                    if (myorder.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        type = 1;
                    }
                            
                    //通过交易ID从UnionMall接口判断是否已经生成订单
                    string CleanOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, myorder.deal_code);
                    
                    // The second lookup uses deal_code from the response, so a trade that another
                    // pass has just mapped is confirmed instead of being saved twice.
                    if (string.IsNullOrEmpty(CleanOrderID))
                        {
                            string ESOrderID = string.Empty;
                            try
                            {
                                ESOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                                processMsg = "TBBSX拉单开始:" + ESOrderID + ":" + myorder.deal_code;
                                Log(processMsg);
                                // type 0 orders get WAITP "Y" before they are saved.
                                if (type == 0)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(ESOrderID, "WAITP", "Y");
                                }

                                MyController.SaveOrder(myorder, ESOrderID, "MIBERA");

                                // The mapping stores "Y" and mode 1 for trades awaiting shipment,
                                // and "D" and mode 2 otherwise.
                                UnionMallBll.UMOrderBLL.Instance.SaveTradeIDToEshopID(MIBERASetting.UNION_MALL_ID, myorder.deal_code, ESOrderID, type == 1 ? "Y" : "D", type == 1 ? 1 : 2);

                                processMsg = "TBBSX拉单完成:" + ESOrderID + ":" + myorder.deal_code;
                                Log(processMsg);
                                System.Diagnostics.Debug.Write("完成一次拉单:" + ESOrderID);

                                // The status of the newly saved order is read back so that the
                                // report carries the value stored after SaveOrder.
                                string SaveMyESOrderState=UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(ESOrderID);

                                // The id and status are reported only if
                                // CheckEshopOrderDownloadStat returns true. Otherwise the tid is
                                // reported with empty values.
                                if (UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(ESOrderID))
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), ESOrderID, SaveMyESOrderState, MIBERASetting.UNION_MALL_NAME);
                                else
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), "", "", MIBERASetting.UNION_MALL_NAME);

                            }
                            catch (Exception ec)
                            {
                                //调用SaveProcessOrder API失败
                                GetSaveResponse Result = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), "", "", MIBERASetting.UNION_MALL_NAME);
                                // The catch first reports empty values for the tid, then mails the
                                // error and records it through SaveTradeIDFail.
                                processMsg = "TBBSX拉单错误信息 " + tradeid + " " + ec.Message;

                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX拉单错误信息", tradeid + " " + ec.Message);
                                UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(MIBERASetting.UNION_MALL_ID, tradeid);
                            }
                        }
                        else
                        {
                            // For an already mapped tid, this status is refreshed after a
                            // confirmation, and the refreshed value also drives the report below.
                            string myESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(CleanOrderID);

                            //订单已经生成时进行状态确认
                            if (myESOrderState.ToUpper() == "B")
                            {
                                if (myorder.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                                {
                                    //只有在总金额，与支付金额相同时才执行确认动作（京东支持分段支付）
                                    if (myorder.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(CleanOrderID, 1))
                                    {
                                        MyController.AfterGenOrderByTB(CleanOrderID, myorder.pay_time, 1);
                                        // The status is read again after AfterGenOrderByTB, so the
                                        // report carries the status as it stands after
                                        // confirmation.
                                        myESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(CleanOrderID);
                                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), CleanOrderID, myESOrderState, MIBERASetting.UNION_MALL_NAME);

                                    }
                                    else
                                    {
                                        if (myorder.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(CleanOrderID, 2))
                                        {
                                            // Mode 2 is tried when the mode-1 amount differs. For
                                            // example, paid 80 against a mode-1 amount of 100 and
                                            // a mode-2 amount of 80 confirms with mode 2.
                                            MyController.AfterGenOrderByTB(CleanOrderID, myorder.pay_time, 2);
                                            myESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(CleanOrderID);
                                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), CleanOrderID, myESOrderState, MIBERASetting.UNION_MALL_NAME);
                                        }
                                        else
                                        {
                                             TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), "", "", MIBERASetting.UNION_MALL_NAME);
                                             SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX拉单错误信息", tradeid + " " + CleanOrderID + " 总金额不对");
                                             // The cleared mark stays: the trade is checked again on the next run.
                                             return;
                                        }
                                    }
                                }
                            }

                            // Status "I" is reported with an empty id and status, and a failed
                            // report is mailed with the tid and internal id.
                            if (myESOrderState.ToUpper() == "I")
                            {
                                //尚未付款订单，生产订单未完成
                                UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(CleanOrderID);
                                GetSaveResponse Result = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), "", "", MIBERASetting.UNION_MALL_NAME);

                                if (Result.IsError)
                                {
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX拉单错误信息", myorder.deal_code + " " + CleanOrderID + " 确认已拉单出错," + Result.ErrMsg);
                                }
                            }
                            else
                            {
                                // Any other status, including "B" after a confirmation, reports
                                // the mapping and status as they stand. The response is not
                                // checked.
                                GetSaveResponse Result2 = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(myorder.deal_code), CleanOrderID, myESOrderState, MIBERASetting.UNION_MALL_NAME);
                            }
                        }
                    }
                else
                {
                    // A detail with genOrderError or no items is reported as "F" and logged with
                    // its error text.
                    GetSaveResponse Result = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), "", "F", MIBERASetting.UNION_MALL_NAME);
                    if (myorder != null) Log("TBBSX调用API失败错误信息：" + myorder.deal_code + ":" + myorder.genOrderError, "F"); 
                        
                }
            }
            else
            {
                // A null detail, which means the API reported ErrMsg, is reported as "F" with no
                // order id.
                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), "", "F", MIBERASetting.UNION_MALL_NAME);
            }
        }

        /// <summary>
        /// 提取未完成的订单ID
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="status"></param>
        public List<string> GetTradeListTaoBaoByStatus(DateTime fromDate, DateTime toDate, Trade_Status status)
        {
            // Same paging as GetTradeListTaoBaoByStatusDelay but without the age filter. Each tid
            // seen on any page is returned once.
            List<string> ret = new List<string>();

            // Adding a day makes toDate inclusive, so a toDate of today covers the whole of today.
            toDate = toDate.AddDays(1);

            try
            {
                int page = 0;

                do
                {
                    Trade_FullinfosGetResponse rsp;
                    if (Tools.Instance.QimenStatus == "Y")
                    {
                        // Qimen gets string arguments with a page size of "100". The direct client
                        // below uses 1000.
                        rsp = UnionMallSync.Taobao.QimenSync.Instance.GetTrades(status.ToString(), fromDate.ToString("yyyy/MM/dd"), toDate.ToString("yyyy/MM/dd"), MIBERASetting.UNION_MALL_NAME, page.ToString(), "100", MIBERASetting.APP_KEY, MIBERASetting.UNION_MALL_ID);
                    }
                    else
                    {
                        rsp = TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, page, 1000, MIBERASetting.UNION_MALL_NAME);
                    }

                    // Duplicates across pages are dropped by the Contains check, keeping the
                    // first-seen order.
                    for (int i = 0; i < rsp.Orders.Length; i++)
                    {
                        if (!ret.Contains(rsp.Orders[i].Tid.ToString())) ret.Add(rsp.Orders[i].Tid.ToString());
                    }

                    // An empty page ends paging. An exception instead mails its message and
                    // returns what was gathered.
                    if (rsp.Orders.Length == 0)
                    {
                        break;
                    }

                    page++;

                } while (true);
            }
            catch (Exception ec)
            {
                // The error mail carries only the exception message, not the status or dates.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX提取订单列表出错", ec.Message);
            }

            return ret;

        }


        /// <summary>
        /// 取消淘宝订单
        /// </summary>
        /// <param name="orderid"></param>
        public void CancelOrder(string orderid)
        {
            // Closes the marketplace trade for one internal order through TaobaoClient, but only
            // while the trade is still unpaid.
            Log("TBBSX取消订单程序开始:" + orderid);

            string myTid = string.Empty;

            //获取官方订单交易ID
            OrderDS.OrderPropertyRow orderInfo = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");

            // CREFE holds the marketplace tid. With no such property, or a blank value, nothing
            // more happens after the start log line.
            if (orderInfo != null)
            {
                myTid = orderInfo.Value.Trim();
            }

            if (!string.IsNullOrEmpty(myTid))
            {
                // The detail is read through TaobaoClient and parsed into a TradeGetResponse. A
                // parsed error is logged and ends the method.
                GetOrderDetailResponse OrderDetail = TaobaoClient.Instance.SyncClient.GetOrderDetail(myTid, MIBERASetting.UNION_MALL_NAME);

                TradeGetResponse rsp = TopUtils.ParseResponse<TradeGetResponse>(OrderDetail.Result);

                if (rsp.IsError)
                {
                    Log(rsp.SubErrMsg, "F");
                    return;
                }

                // The status is upper-cased so the comparison below does not depend on case.
                string status = rsp.Trade.Status.ToString().ToUpper();

                Log("TBBSX取消订单程序:订单状态:" + status);

                // Only an unpaid trade (WAIT_BUYER_PAY) is closed. Any other status is logged and
                // left as it is.
                if (status == "WAIT_BUYER_PAY")
                {
                    // TradeClose gets the reason text "买家不想买了" (the buyer no longer wants it)
                    // together with the interface URL, app key, and the secret and session looked
                    // up by mall id.
                    Trade_CloseResponse rspclose = TaobaoClient.Instance.SyncClient.TradeClose(long.Parse(myTid), "买家不想买了", MIBERASetting.UNION_MALL_NAME,MIBERASetting.TOP_INTERFACE_URL,MIBERASetting.APP_KEY, TaobaoSetting.GetSecretBySQL(MIBERASetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));

                    // A non-empty ErrCode from the close call ends the method without a log or
                    // mail. Otherwise the JSON is parsed and a mail is sent on both failure and
                    // success.
                    if (string.IsNullOrEmpty(rspclose.ErrCode))
                    {
                        // The close response JSON is parsed separately, because a call without an
                        // ErrCode can still carry a business error in its body.
                        TradeCloseResponse close = TopUtils.ParseResponse<TradeCloseResponse>(rspclose.JsonResponse);

                        if (close.IsError)
                        {
                            Log(close.SubErrMsg, "F");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX取消订单失败", orderid + " " + close.SubErrMsg);
                        }
                        else
                        {
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX取消订单", "TBBSX取消订单程序:取消订单操作成功" + orderid);
                        }
                        Log("TBBSX取消订单程序:取消订单操作成功!s");
                    }

                    
                }
            }
        }

        /// <summary>
        /// 异常订单做标记
        /// </summary>
        public string DownLoadErrorOrder()
        {
            // Collects trades flagged with the "mark" extension type among those awaiting shipment
            // and modified in the last 24 hours, then records their mark text against mapped
            // internal orders.
            string ExInfo = string.Empty;
            // The "mark" type makes GetOrderListTaobao return every matching trade, mapped or not,
            // each with its MarkDesc in ErrorMsg.
            List<Order> DList = GetOrderListTaobao(DateTime.Now.AddHours(-24), DateTime.Now, "WAIT_SELLER_SEND_GOODS", "mark");

            Log("TBBSX订单（异常订单）数量:" + DList.Count);

            foreach (Order myorder in DList)
            {
                string ESOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, myorder.deal_code);

                if (!string.IsNullOrEmpty(ESOrderID))
                {
                    Log("TBBSX异常订单拉单开始:" + ESOrderID + ":" + myorder.deal_code);

                    // SaveErrorOrder stores the trade's MarkDesc text for the mapped internal
                    // order.
                    MyController.SaveErrorOrder(ESOrderID, myorder.ErrorMsg);
                    Log("TBBSX异常订单拉单完成:" + ESOrderID + ":" + myorder.deal_code);
                }
                else
                {
                    // An unmapped trade is logged at level "F" and added to the returned summary
                    // as HTML-style text with line breaks.
                    Log("下载异常订单TBBSX调用API失败错误信息：" + myorder.deal_code + ":" + myorder.genOrderError, "F");

                    ExInfo = ExInfo + string.Format("TBBSX调用API(异常订单)失败错误信息</br> 订单号:{0} </br> 出错信息:{1} </br>", myorder.deal_code, myorder.genOrderError);
                }
            }

            // The summary is empty when every listed trade was mapped or the list was empty.
            return ExInfo;
        }

        /// <summary>
        /// 按修改时间提取订单详情，从最后一页往前翻页
        /// </summary>
        /// <param name="start">修改开始时间</param>
        /// <param name="finish">修改结束时间</param>
        /// <param name="status">交易状态</param>
        /// <param name="ext_type">扩展类型</param>
        public List<Order> GetOrderListTaobao(DateTime start, DateTime finish, string status, string ext_type = "")
        {
            // Reads tids of trades modified in a time window through the TOP client, then fetches
            // the full detail of each tid that needs it. Page 1 is read first, then the remaining
            // pages from the last one down to page 2. Public progress counters are updated from
            // the first page.
            List<Order> ret = new List<Order>();

            TradesSoldIncrementGetRequest req = new TradesSoldIncrementGetRequest();
            // Only the tid field is requested. Full details are fetched per tid through
            // GetOrderTaobao.
            req.Fields = "tid";
            req.StartModified = start;
            req.EndModified = finish;
            req.Status = status;
            // Only trades of type "fixed" are listed. The extension type is set only when one is
            // given.
            req.Type = "fixed";
            if (!string.IsNullOrEmpty(ext_type))
            {
                // "mark" is the value DownLoadErrorOrder passes to list trades that carry a mark.
                req.ExtType = ext_type;
            }
            req.PageSize = 40L;
            req.UseHasNext = false;
            // PageNo 0 is the start marker. The loop ends when PageNo is 1 at the top, which
            // happens after page 2 has been read or after a failed first page.
            req.PageNo = 0L;

            // The first pass turns the marker 0 into page 1.
            while (req.PageNo != 1)
            {
                if (req.PageNo == 0)
                {
                    req.PageNo = req.PageNo + 1;
                }

                // UseHasNext is false only for page 1, so the first call can return TotalResults,
                // which sizes the paging.
                req.UseHasNext = req.PageNo != 1;

                // The session is looked up by mall id on each page request.
                TradesSoldIncrementGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));

                if (req.PageNo == 1 && rsp.IsError)
                {
                    // A failed first page ends paging after the error is handled below.
                    req.PageNo = 2;
                }
                else if (req.PageNo == 1)
                {
                    // orderCount is set to the total and orderNow is advanced by page 1's count.
                    // Later pages do not update orderNow.
                    orderCount = int.Parse(rsp.TotalResults.ToString());
                    orderNow += rsp.Trades.Count;
                    // Example with 100 results and a page size of 40: PageNo becomes 100 / 40 + 2
                    // = 4, and the decrement at the bottom makes it 3. Pages 3 and 2 are read
                    // next, and the loop stops when PageNo reaches 1.
                    req.PageNo = orderCount / req.PageSize + 2;
                }

                List<Trade> trades = new List<Trade>();

                // An error page is logged at level "F". With SendEmailStat "Y", a detailed mail is
                // sent and paging stops. Otherwise the page adds no trades and paging goes on.
                if (rsp.IsError)
                {
                    Log("Taobao TradesSoldIncrementGetResponse error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");

                    // The mail text lists the error, the trade status, the requested fields, and
                    // the Windows user and machine name.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder stb = new StringBuilder();
                        stb.AppendLine("<span>MIBERA 运行GetTradeListTaoBao方法时出错:");
                        stb.AppendLine("</br>");
                        stb.AppendLine("出错信息:" + rsp.SubErrMsg);
                        stb.AppendLine("</br>");
                        stb.AppendLine("详细参数: ");
                        stb.AppendLine("</br>");
                        stb.AppendLine("交易状态： " + req.Status);
                        stb.AppendLine("</br>");
                        stb.AppendLine("其他参数: " + req.Fields);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作人:" + Environment.UserName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作机号:" + Environment.MachineName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行TradesSoldIncrementGetResponse方法时出错", stb.ToString());
                        break;
                    }
                }
                else
                {
                    trades = rsp.Trades;
                }

                // trades is empty for an error page, so this loop only runs for successful pages.
                foreach (Trade trade in trades)
                {
                    string tid = trade.Tid.ToString();

                    // Tids already in ret are skipped, so a trade listed on two pages is fetched
                    // once.
                    if (ret.Find(x => x.deal_code == tid) == null)
                    {
                        // SucceedOrderList is a shared list on OrderController. Tids already known
                        // to be generated are skipped here without another database lookup, except
                        // for "mark" queries, which return every trade, mapped or not.
                        string succeeded = OrderController.SucceedOrderList.Find(x => x == tid);

                        if (string.IsNullOrEmpty(succeeded) || ext_type == "mark")
                        {
                            string genedOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, tid);

                            if (ext_type == "mark" || string.IsNullOrEmpty(genedOrderID))
                            {
                                // A null detail, which means the API reported ErrMsg, is left out
                                // of the result.
                                Order order = GetOrderTaobao(tid);
                                if (order != null) ret.Add(order);
                            }
                            else
                            {
                                OrderController.SucceedOrderList.Add(tid);
                            }
                        }
                    }
                }

                // Decrementing moves to the previous page. After page 1 it turns the jumped value
                // into the last page number.
                req.PageNo = req.PageNo - 1;
            }

            return ret;
        }

        /// <summary>
        /// 淘宝退货处理(新)
        /// </summary>
        /// <param name="ReturnStatus">退货订单的状态</param>
        /// <returns></returns>
        public bool GetRefundTradeListTaoBao_remark(Refund_Status ReturnStatus)
            {
            // Returns false after the sixth API error or after an exception, and true when paging
            // reaches an empty page. Each refund on each page is passed to a stored procedure.
            bool isok = true;

            DateTime ts;

            // Finished refunds (SUCCESS, CLOSED) are read from the last 15 days. Other statuses
            // are read from a fixed early date onward.
            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                ts = DateTime.Now.AddDays(-15);
            else
                ts = DateTime.Parse("1980-01-01");

            int page = 0;

            // em counts API errors across the whole scan and is never reset, so six errors in
            // total, not necessarily in a row, end it.
            int em = 0;

            do
            {
                try
                {
                    List<Refund> Rlist = new List<Refund>();
                    // Pages start at 0 with 100 refunds each, up to the current time.
                    GetRefundsResponse rsp = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, ts, DateTime.Now, page, 100, MIBERASetting.UNION_MALL_NAME);

                    if (rsp.IsError)
                    {
                        em++;

                        // The sixth error mails the details, sets the result to false and ends the
                        // loop.
                        if (em > 5)
                        {
                            StringBuilder stb = new StringBuilder();
                            stb.AppendLine("<span>MIBERA 运行获取退款明细状态方法时出错:");
                            stb.AppendLine("</br>");
                            stb.AppendLine("出错信息:" + rsp.ErrMsg);
                            stb.AppendLine("</br>");
                            stb.AppendLine("详细参数: ");
                            stb.AppendLine("</br>");
                            stb.AppendLine("退款状态： " + ReturnStatus.ToString());
                            stb.AppendLine("</br>");
                            stb.AppendLine("操作人:" + Environment.UserName);
                            stb.AppendLine("</br>");
                            stb.AppendLine("操作机号:" + Environment.MachineName);
                            stb.AppendLine("</br>");
                            stb.AppendLine("</span>");
                            isok = false;

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行GetRefundTradeListTaoBao方法时出错", stb.ToString());

                            break;
                        }

                        // The wait spins for three seconds while pumping Windows Forms messages
                        // through Application.DoEvents. The same page is then requested again,
                        // because page is not advanced.
                        DateTime ex = DateTime.Now.AddSeconds(3);
                        while (ex.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }

                        continue;
                    }

                    // An empty page is the normal end of the scan, and the result stays true.
                    if (rsp.RefundOrders.Length == 0)
                    {
                        break;
                    }

                    for (int i = 0; i < rsp.RefundOrders.Length; i++)
                    {
                        // Each refund entry carries its own JSON response, which is parsed into a
                        // RefundGetResponse.
                        RefundGetResponse myvalu = TopUtils.ParseResponse<RefundGetResponse>(rsp.RefundOrders[i].Response);

                        if (!Rlist.Contains(myvalu.Refund)) Rlist.Add(myvalu.Refund);
                    }

                    // 具体业务实现

                    foreach (Refund itemR in Rlist)
                    {
                        // A null company name or shipment number becomes an empty string before
                        // trimming.
                        string ss = itemR.CompanyName == null ? "" : itemR.CompanyName.ToString().Trim();
                        string ss2 = itemR.Sid == null ? "" : itemR.Sid.ToString().Trim();

                        // The refund quantity is embedded in the call without quotes.
                        string mynun = itemR.Num.ToString();

                        // The SKU text is split on '|' and only its first segment is sent. For
                        // example, "a|b" sends "a", and a null Sku sends an empty string.
                        string[] vskus = itemR.Sku == null ? new string[0] : itemR.Sku.Split('|');

                        string sku = "";
                        if (vskus.Length > 0)
                        {
                            sku = vskus[0];
                        }

                        // Text values pass through SqlText. The company name is sent as a Unicode
                        // literal (N prefix), and the tid, oid and refund id are only trimmed.
                        string sqltxt = "es_office_order_taobaoAgreeremark '" + itemR.Tid.ToString().Trim() + "','" + itemR.Oid.ToString().Trim() + "','" + itemR.RefundId.ToString().Trim() + "','" + SqlText(itemR.RefundFee.ToString().Trim()) + "','" + SqlText(itemR.Status.ToString().Trim()) + "',N'" + SqlText(ss) + "','" + SqlText(ss2) + "'," + mynun + ",'" + SqlText(sku) + "'";

                        // GetDBData is used to run the procedure, and its result is not read.
                        DBClient.GetDBData(sqltxt,Tools.tiger13eshopconn);
                    }

                    // The page advances only after every refund on it was sent.
                    page++;

                }
                catch (Exception ec)
                {
                    // Any exception mails the details with the full exception text and ends the
                    // scan with false.
                    StringBuilder stb = new StringBuilder();
                    stb.AppendLine("<span>MIBERA 运行获取退款明细状态方法时出错:");
                    stb.AppendLine("</br>");
                    stb.AppendLine("出错信息:" + ec.ToString());
                    stb.AppendLine("</br>");
                    stb.AppendLine("退款状态： " + ReturnStatus.ToString());
                    stb.AppendLine("</br>");
                    stb.AppendLine("操作人:" + Environment.UserName);
                    stb.AppendLine("</br>");
                    stb.AppendLine("操作机号:" + Environment.MachineName);
                    stb.AppendLine("</br>");
                    stb.AppendLine("</span>");

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行GetRefundTradeListTaoBao方法时出错", stb.ToString());
                    isok = false;
                    break;
                }
            } while (true);

            return isok;
        }

        /* 退货订单的主程序 二个角度一个是卖家未处理退货订单,另一个是未处理退款状态为
         * REFUND_STATUS_REFUNDING的订单*/
        //1卖家申请退货订单,需要判定申请状态
        //2卖家已处理退货订单,买家已退货时,交易是否自动关闭
        public void RefundOrderMark()
        {
            // Runs two passes. Refunds waiting for the seller's approval are saved as refund
            // orders, then refunds waiting for the buyer to return goods are added to the refund
            // log with their refund id.
            Log("TBBSX拉退款订单开始:");
            
            List<refundOrder> order = new List<refundOrder>();

            // GetRefundTradeListTaoBaoNew has no try block, so an exception in either pass reaches
            // the caller and the later pass does not run.
            order = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_SELLER_AGREE);
            foreach (refundOrder item in order)
            {
                UnionMallBll.UMOrderBLL.Instance.SaveRefundOrder(MIBERASetting.UNION_MALL_ID, item.tid, "顾客申请退款 退款单号:" + item.refundid + " 宝贝名称:" + item.title);
            }

            order.Clear();
            //退货订单为REFUND_STATUS_REFUNDING，即:卖家已处理退货申请,等到买家退货.
            order = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_BUYER_RETURN_GOODS);
            // The second pass only writes log entries keyed by tid and refund id.
            foreach (refundOrder item in order)
            {
                // The log text includes the refund id and item title returned for each refund.
                UnionMallBll.UMOrderBLL.Instance.SaveRefundOrderLog( MIBERASetting.UNION_MALL_ID, item.tid, item.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + item.refundid + " 宝贝名称:" + item.title);
            }
            Log("TBBSX拉退款订单结束:");
        }


        public List<refundOrder> GetRefundTradeListTaoBaoNew(Refund_Status ReturnStatus)
        {
            // Returns the refunds whose status equals ReturnStatus and marks each trade through a
            // stored procedure. The window is 45 days for SUCCESS and CLOSED and starts at a fixed
            // early date otherwise.
            List<refundOrder> vr = new List<refundOrder>();

            DateTime ts;

            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                ts = DateTime.Now.AddDays(-45);
            else
                ts = DateTime.Parse("1980-01-01");

            int page = 0;

            int em = 0;

            do
            {
                List<Refund> Rlist = new List<Refund>();
                // There is no try block here, so an exception from the API, the parsing or the
                // procedure reaches the caller, and the list built so far is not returned.
                GetRefundsResponse rsp = TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, ts, DateTime.Now, page, 100, MIBERASetting.UNION_MALL_NAME);

                if (rsp.IsError)
                {
                    em++;

                    // After six errors in total the method mails and returns what it has. Before
                    // that it waits three seconds and requests the same page again.
                    if (em > 5)
                    {
                        StringBuilder stb = new StringBuilder();
                        stb.AppendLine("<span>MIBERA 运行获取退款明细状态方法时出错:");
                        stb.AppendLine("</br>");
                        stb.AppendLine("出错信息:" + rsp.ErrMsg);
                        stb.AppendLine("</br>");
                        stb.AppendLine("详细参数: ");
                        stb.AppendLine("</br>");
                        stb.AppendLine("退款状态： " + ReturnStatus.ToString());
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作人:" + Environment.UserName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作机号:" + Environment.MachineName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行GetRefundTradeListTaoBao方法时出错", stb.ToString());

                        break;
                    }

                    // The wait pumps Windows Forms messages through Application.DoEvents while
                    // spinning.
                    DateTime ex = DateTime.Now.AddSeconds(3);
                    while (ex.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                }
                else
                {
                    // An empty page ends the scan normally.
                    if (rsp.RefundOrders.Length == 0)
                    {
                        break;
                    }

                    for (int i = 0; i < rsp.RefundOrders.Length; i++)
                    {
                        RefundGetResponse myvalu = TopUtils.ParseResponse<RefundGetResponse>(rsp.RefundOrders[i].Response);

                        if (!Rlist.Contains(myvalu.Refund)) Rlist.Add(myvalu.Refund);

                    }

                    // 具体业务实现

                    foreach (Refund itemR in Rlist)
                    {
                        // Refunds are kept only when their status string equals the enum name,
                        // such as "WAIT_SELLER_AGREE".
                        if (itemR.Status == ReturnStatus.ToString())
                        {
                            //记录所有退款单
                            vr.Add(new refundOrder(itemR.RefundId.ToString(), itemR.Tid.ToString(), itemR.Title.ToString()));

                            //退款单加入meno
                            DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + itemR.Tid.ToString().Trim() + "','" + ReturnStatus + "'",Tools.tiger13eshopconn);
                        }
                    }

                    // The page advances only on a successful response.
                    page++;
                }
            } while (true);
            return vr;
        }

        /// <summary>
        /// Doubles each single quote so the value can be embedded in quoted SQL text, and turns
        /// null into an empty string. For example, it's becomes it''s.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

       #region 参数
        /// <summary>
        /// Progress count set by SaveOrder and GetOrderListTaobao.
        /// </summary>
        public int orderCount = 0;
        /// <summary>
        /// Progress position advanced per tid in SaveOrder and by page 1's count in
        /// GetOrderListTaobao.
        /// </summary>
        public int orderNow = 0;
        /// <summary>
        /// 99 means the SaveOrderSort setting is used. Any other value overrides it in SaveOrder.
        /// </summary>
        public int defaultsort = 99;
        /// <summary>
        /// Last progress or error message. Each step overwrites it, so only the latest one can be
        /// read.
        /// </summary>
        public string processMsg = string.Empty;
        /// <summary>
        /// Cache for AppName, filled on the first successful read of the setting.
        /// </summary>
        private string _appname;
        private OrderController myController;
        private int refundcount = 0;
        /// <summary>
        /// err is replaced with a fresh Response before each error mail sent through
        /// Tools.Instance.ErrSendMail.
        /// </summary>
        private Response err = new Response();

        #endregion 参数
        #region Qimen api

        public string AppName
        {
            get
            {
                // An empty value does not stay cached, so the setting is read again on each access
                // until it is non-empty.
                if (string.IsNullOrEmpty(this._appname))
                {
                    try
                    {
                        // A missing TBAPPNAME key fails on ToString, and the catch leaves the
                        // value empty.
                        this._appname = ConfigurationManager.AppSettings["TBAPPNAME"].ToString().Trim().ToUpper();
                    }
                    catch
                    {
                        this._appname = "";
                    }
                }
                return this._appname;

            }
        }

        /// <summary>
        /// 下载淘宝的订单 使用新的API
        /// </summary>
        /// <param name="orderStat"></param>
        public void DownLoadTradeIDQimen(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            // Works through the Qimen process-order queue for one status in batches of up to 100
            // tids, with the same loop shape as DownLoadTradeIDNew.
            string tradestat = orderStat.ToString();

            Log(MIBERASetting.UNION_MALL_ID + "拉订单头开始:下载状态:" + tradestat);

            List<string> ret = GetTradeListMIBERAQimen(orderStat, 100);

            Log("队列一共:" + ret.Count.ToString());

            // The loop stops only when a fetch returns no tids. A failed fetch also returns an
            // empty list.
            while (ret.Count > 0)
            {
                for (int i = 0; i < ret.Count; i++)
                {
                    string tmptid = ret[i].ToString();

                    try
                    {
                        DownLoadTradeDetailQimen(tmptid);
                    }
                    catch
                    {
                        // A tid whose processing throws is reported to its Qimen process record
                        // with status "F".
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tmptid, "", "F", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);

                    }
                }
                ret = GetTradeListMIBERAQimen(orderStat, 100);

                Log("队列一共:" + ret.Count.ToString());
            }//while

            Log(MIBERASetting.UNION_MALL_ID + "拉订单头结束:");
        }

        /// <summary>
        /// 通过 开放平台提取处理进度订单 (拉单方式3)
        /// </summary>
        /// <param name="status">订单状态</param>
        /// <param name="total">提取总记录数</param>
        /// <returns>订单编号列表</returns>
        public List<string> GetTradeListMIBERAQimen(Trade_Status status, int total)
        {
            List<string> ret = new List<string>();

            try
            {
                // The app name decides the count passed to GetTradeList.
                if (!string.IsNullOrEmpty(AppName))
                {
                    // Every "APP" is removed from the app name and the rest is parsed as the
                    // count. For example, "APP3" gives 3, while "APPX" throws and is mailed, and
                    // an empty list is returned.
                    int count = int.Parse(AppName.Replace("APP", ""));
                    ret = UnionMallSync.Taobao.QimenSync.Instance.GetTradeList(status, count, total, MIBERASetting.UNION_MALL_NAME, MIBERASetting.APP_KEY, MIBERASetting.UNION_MALL_ID);
                }
                else
                {
                    // Without an app name, -1 is passed as the count.
                    ret = UnionMallSync.Taobao.QimenSync.Instance.GetTradeList(status, -1, total, MIBERASetting.UNION_MALL_NAME, MIBERASetting.APP_KEY, MIBERASetting.UNION_MALL_ID);
                }
                
            }
            catch (Exception ec)
            {
                // The error goes into a fresh Response with code "-1", and the status and total
                // are written as its parameter text.
                err = new Response();
                err.IsError = true;
                err.ErrMsg = MIBERASetting.UNION_MALL_ID + " GetTradeListTaoBaoQimen err " + ec.Message;
                err.ErrCode = "-1";
                err.MailTitle = MIBERASetting.UNION_MALL_ID + " 提取订单列表出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "status:" + status.ToString() + "total:" + total.ToString();
                // ErrSendMail receives the response and the mall id.
                Tools.Instance.ErrSendMail(err, MIBERASetting.UNION_MALL_ID);
            }

            return ret;
        }

        /// <summary>
        /// 功能说明:处理TBBSX订单类
        /// </summary>
        /// <param name="tradeid">TBBSX的交易ID</param>
        public void DownLoadTradeDetailQimen(string tradeid)
        {
            //通过交易ID从UnionMall接口判断是否已经生成订单

            string MarkESOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, tradeid);

            //如果订已经生成 且购状态为 付款失败、已发货、已付款 不处理

            if (!string.IsNullOrEmpty(MarkESOrderID))
            {
                // A mapped order in status "P", "Y" or "T" is only reported to Qimen with its
                // internal id and status.
                string SaveMyESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(MarkESOrderID);
                if (SaveMyESOrderState.ToUpper() == "P" || SaveMyESOrderState.ToUpper() == "Y" || SaveMyESOrderState.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, MarkESOrderID, SaveMyESOrderState, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                    return;
                }
            }

            //调用淘宝API读取订单信息
            Order myorder = GetOrderMibeRaQimen(tradeid);
            System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

            // A null detail is reported as "F" here. Any other detail, usable or not, goes to
            // GenOrder, which checks it and reports the outcome.
            if (myorder == null)
            {
                UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, "", "F", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                return;
            }
            // GenOrder runs without a process id, so it writes no process status rows.
            GenOrder(myorder);
        }

        /// <summary>
        /// 功能说明:通TBBSX拉取订单详细信息
        /// </summary>
        /// <param name="dealCode">TBBSX的交易ID</param>
        public Order GetOrderMibeRaQimen(string dealCode)
        {

            // Same field mapping as GetOrderTaobao, read through QimenSync. The difference is that
            // items are keyed by SKU together with a gift flag. Null is returned only when the API
            // reports ErrMsg.
            Order myOrder = new Order();

            try
            {
                // The Qimen detail call takes the shop name, mall id and app key.
                GetOrderDetailResponse OrderDetail = UnionMallSync.Taobao.QimenSync.Instance.GetOrderDetail(dealCode, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);

                if (!string.IsNullOrEmpty(OrderDetail.ErrMsg))
                {
                    processMsg = "提取订单出错 " + dealCode + " " + OrderDetail.ErrMsg;

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX提取订单出错", dealCode + " " + OrderDetail.ErrMsg);

                    UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(MIBERASetting.UNION_MALL_ID, dealCode);
                    return null;
                }

                string ResultString = OrderDetail.Result;

                ResultString = ResultString.Replace("\"true\"", "true");
                ResultString = ResultString.Replace("\"false\"", "false");

                TradeFullinfoGetResponse rsp = TopUtils.ParseResponse<TradeFullinfoGetResponse>(ResultString);

                Trade tradeMsg = new Top.Api.Domain.Trade();

                tradeMsg = rsp.Trade;

                //买家基本信息

                myOrder.buyer_uin = tradeMsg.BuyerEmail == null ? string.Empty : tradeMsg.BuyerEmail;
                myOrder.buyer_name = tradeMsg.BuyerNick == null ? string.Empty : tradeMsg.BuyerNick;
                myOrder.buyerRemark = tradeMsg.BuyerMessage + tradeMsg.BuyerMemo + tradeMsg.TradeMemo + tradeMsg.SellerMemo + tradeMsg.SellerMemo;

                //收件人基本信息

                myOrder.city = tradeMsg.ReceiverCity == null ? string.Empty : tradeMsg.ReceiverCity;
                myOrder.shiparea = tradeMsg.ReceiverCity == null ? string.Empty : tradeMsg.ReceiverCity;
                myOrder.create_time = tradeMsg.Created == null ? string.Empty : tradeMsg.Created;
                myOrder.deal_code = tradeMsg.Tid.ToString();
                myOrder.alyPayID = string.IsNullOrEmpty(tradeMsg.BuyerAlipayNo) ? string.Empty : tradeMsg.BuyerAlipayNo;
                myOrder.dealPayTypeDesc = string.IsNullOrEmpty(tradeMsg.BuyerAlipayNo) ? string.Empty : "支付宝";
                myOrder.district = tradeMsg.ReceiverDistrict == null ? string.Empty : tradeMsg.ReceiverDistrict;
                myOrder.freight = (decimal)(tradeMsg.PostFee == null ? 0 : Convert.ToInt32(decimal.Parse(tradeMsg.CodFee) + decimal.Parse(tradeMsg.PostFee)));
                myOrder.pay_time = tradeMsg.PayTime == null ? "1980-01-01" : tradeMsg.PayTime;
                myOrder.province = tradeMsg.ReceiverState == null ? string.Empty : tradeMsg.ReceiverState;
                myOrder.receive_addr = tradeMsg.ReceiverAddress == null ? string.Empty : tradeMsg.ReceiverAddress;
                myOrder.receive_addr = myOrder.city + " " + myOrder.district + " " + myOrder.receive_addr;
                myOrder.receive_addr = myOrder.receive_addr.Replace("'", "");
                myOrder.receive_mobile = tradeMsg.ReceiverMobile == null ? string.Empty : tradeMsg.ReceiverMobile;
                myOrder.ErrorMsg = tradeMsg.MarkDesc == null ? string.Empty : tradeMsg.MarkDesc;
                if (string.IsNullOrEmpty(myOrder.buyer_uin.Trim()))
                {
                    myOrder.buyer_uin = myOrder.receive_mobile.Trim() + "@shop-mail.example";
                }
                myOrder.receive_name = tradeMsg.ReceiverName == null ? string.Empty : tradeMsg.ReceiverName;
                myOrder.receive_postcode = tradeMsg.ReceiverZip == null ? string.Empty : tradeMsg.ReceiverZip;

                if (tradeMsg.ReceiverPhone == null)
                {
                    myOrder.receive_tel = string.Empty;
                }
                else
                {
                    if (tradeMsg.ReceiverPhone.Replace(" ", "").Length > 18)
                    {
                        myOrder.receive_tel = tradeMsg.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                    }
                    else
                    {
                        myOrder.receive_tel = tradeMsg.ReceiverPhone.Replace(" ", "");
                    }
                }

                // Trades of Type "step" replace this total with StepPaidFee below.
                myOrder.totalCash = decimal.Parse(tradeMsg.Payment);

                if (rsp.Trade.Type == "step")
                {
                    myOrder.totalCash = decimal.Parse(tradeMsg.StepPaidFee);
                }



                List<OrderItem> orderItems = new List<OrderItem>();

                decimal mypayment = 0;

                decimal mypaymentNocalc = 0;

                // Each marketplace line is either merged into an existing item with the same SKU
                // and gift flag or added as a new item.
                foreach (Top.Api.Domain.Order taboi in tradeMsg.Orders)
                {
                    int ni = 0;

                    decimal nmoney = 0;

                    ni = int.Parse(taboi.Num.ToString());
                    nmoney = decimal.Parse(taboi.DivideOrderFee == null ? taboi.Payment : taboi.DivideOrderFee);

                    bool isy = false;

                    foreach (OrderItem myi in orderItems)
                    {
                        string tty = "";

                        if (taboi.OuterSkuId == null)
                        {
                            tty = taboi.OuterIid;
                        }
                        else
                        {
                            tty = taboi.OuterSkuId;
                        }
                        // A line is a gift when its title contains "赠品" (gift) and its Payment is
                        // zero.
                        string tmpGift = "N";
                        if (taboi.Title.Contains("赠品") && decimal.Parse(taboi.Payment) == 0)
                        {
                            tmpGift = "Y";
                        }
                        else
                        {
                            tmpGift = "N";
                        }


                        // The gift flag is part of the key, so a gift and a paid line of the same
                        // SKU stay separate. For example, SKU A paid 30 and SKU A free as a gift
                        // give two items.
                        if (myi.skun == tty && tmpGift == myi.isGift)
                        {
                            isy = true;

                            decimal yprice = 0;

                            int zcount = Convert.ToInt32(taboi.Num);
                            if (taboi.Status == "TRADE_CLOSED") { yprice = decimal.Parse(taboi.TotalFee) / zcount; }
                            else { yprice = nmoney / zcount; }

                            if (myi.item_RetailPrice == yprice)
                            {
                                myi.item_Count += zcount;
                            }
                            else
                            {
                                myi.item_RetailPrice = (myi.item_RetailPrice * myi.item_Count + nmoney) / (myi.item_Count + zcount);
                                myi.item_Count += zcount;
                            }

                            mypayment += nmoney;

                            mypaymentNocalc += decimal.Parse(taboi.Payment);
                        }
                    }

                    if (!isy)
                    {
                        OrderItem tempitem = new OrderItem();

                        tempitem.item_Count = Convert.ToInt32(taboi.Num);

                        tempitem.item_AdjustPrice = 0;
                        tempitem.item_code = taboi.Iid;
                        tempitem.item_DetailLink = taboi.PicPath;
                        tempitem.item_name = taboi.Title;

                        if (taboi.Status == "TRADE_CLOSED") { tempitem.item_RetailPrice = decimal.Parse(taboi.TotalFee) / tempitem.item_Count; }
                        else { tempitem.item_RetailPrice = nmoney / tempitem.item_Count; }

                        mypayment += tempitem.item_RetailPrice * tempitem.item_Count;
                        mypaymentNocalc += decimal.Parse(taboi.Payment);

                        if (taboi.OuterSkuId == null)
                        {
                            tempitem.skun = taboi.OuterIid;
                        }
                        else
                        {
                            tempitem.skun = taboi.OuterSkuId;
                        }
                        //判断是否赠品
                        if (taboi.Title.Contains("赠品") && decimal.Parse(taboi.Payment) == 0)
                        {
                            // New items carry the gift flag that GenOrder later collects into the
                            // gift text.
                            tempitem.isGift = "Y";
                        }
                        else
                        {
                            tempitem.isGift = "N";
                        }
                        // Merging and pricing then follow GetOrderTaobao: a weighted average on a
                        // price change, and TotalFee for closed lines.
                        orderItems.Add(tempitem);
                    }
                }

                // Same coupon formula as GetOrderTaobao. For example, lines of 60, freight 0 and a
                // payment of 50 give 10.
                myOrder.cuponfee = mypayment + myOrder.freight - myOrder.totalCash;

                myOrder.cuponfee_nocalc = mypaymentNocalc + myOrder.freight - myOrder.totalCash;

                myOrder.item_list = orderItems;

                if (myOrder.city == null)
                {
                    myOrder.city = myOrder.district;
                }

                if (myOrder.city.Trim() == "")
                {
                    myOrder.city = myOrder.district;
                }

                myOrder.MallOrderStatus = tradeMsg.Status == null ? string.Empty : tradeMsg.Status;
            }
            catch (Exception ec)
            {
                Log("提取订单出错:" + ec.Message);

                processMsg = "提取订单出错 " + dealCode + " " + ec.Message;

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX提取订单出错", dealCode + " " + ec.Message);
                UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(MIBERASetting.UNION_MALL_ID, dealCode);
            }

            return myOrder;
        }

        /// <summary>
        /// 取消淘宝订单
        /// </summary>
        /// <param name="orderid"></param>
        public void CancelOrderQimen(string orderid)
        {
            Log("TBBSX取消订单程序开始:" + orderid);

            string myTid = string.Empty;

            //获取官方订单交易ID
            OrderDS.OrderPropertyRow orderInfo = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");

            // CREFE holds the marketplace tid. Without it, nothing more happens after the start
            // log line.
            if (orderInfo != null)
            {
                myTid = orderInfo.Value.Trim();
            }

            if (!string.IsNullOrEmpty(myTid))
            {
                // Same flow as CancelOrder, with the detail and close calls going through
                // QimenSync.
                GetOrderDetailResponse OrderDetail = UnionMallSync.Taobao.QimenSync.Instance.GetOrderDetail(myTid, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);

                TradeGetResponse rsp = TopUtils.ParseResponse<TradeGetResponse>(OrderDetail.Result);

                if (rsp.IsError)
                {
                    Log(rsp.SubErrMsg, "F");
                    return;
                }

                string status = rsp.Trade.Status.ToString().ToUpper();

                Log("TBBSX取消订单程序:订单状态:" + status);

                // Only an unpaid trade (WAIT_BUYER_PAY) is closed.
                if (status == "WAIT_BUYER_PAY")
                {
                    // The Qimen close call takes the tid as a string with the same reason text,
                    // and the app key and mall id instead of a secret and session.
                    Trade_CloseResponse rspclose = UnionMallSync.Taobao.QimenSync.Instance.TradeClose(myTid, "买家不想买了", MIBERASetting.UNION_MALL_NAME, MIBERASetting.APP_KEY, MIBERASetting.UNION_MALL_ID);

                    // A non-empty ErrCode ends the method quietly. Otherwise both failure and
                    // success are mailed.
                    if (string.IsNullOrEmpty(rspclose.ErrCode))
                    {
                        TradeCloseResponse close = TopUtils.ParseResponse<TradeCloseResponse>(rspclose.JsonResponse);

                        if (close.IsError)
                        {
                            Log(close.SubErrMsg, "F");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX取消订单失败", orderid + " " + close.SubErrMsg);
                        }
                        else
                        {
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "TBBSX取消订单", "TBBSX取消订单程序:取消订单操作成功" + orderid);
                        }
                        Log("TBBSX取消订单程序:取消订单操作成功!s");
                    }


                }
            }
        }

        /// <summary>
        /// 异常订单做标记
        /// </summary>
        public string DownLoadErrorOrderQimen()
        {
            string ExInfo = string.Empty;
            // The mark list is read through GetOrderListTaobao, which uses the TOP client and
            // GetOrderTaobao, so this path does not read through QimenSync.
            List<Order> DList = GetOrderListTaobao(DateTime.Now.AddHours(-24), DateTime.Now, "WAIT_SELLER_SEND_GOODS", "mark");

            Log("TBBSX订单（异常订单）数量:" + DList.Count);


            foreach (Order myorder in DList)
            {

                // The internal id is looked up by the tid returned in each detail.
                string ESOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, myorder.deal_code);

                if (!string.IsNullOrEmpty(ESOrderID))
                {
                    Log("TBBSX异常订单拉单开始:" + ESOrderID + ":" + myorder.deal_code);

                    // SaveErrorOrder stores the trade's MarkDesc text for the mapped order.
                    MyController.SaveErrorOrder(ESOrderID, myorder.ErrorMsg);
                    Log("TBBSX异常订单拉单完成:" + ESOrderID + ":" + myorder.deal_code);
                }
                else
                {
                    Log("下载异常订单TBBSX调用API失败错误信息：" + myorder.deal_code + ":" + myorder.genOrderError, "F");

                    ExInfo = ExInfo + string.Format("TBBSX调用API(异常订单)失败错误信息</br> 订单号:{0} </br> 出错信息:{1} </br>", myorder.deal_code, myorder.genOrderError);
                }
            }

            return ExInfo;
        }

        public void GetAddress(string tid)
        {
        }


        #endregion

        #region Qimen api2
        public void DownLoadTradeDetailQimenPush(string tradeid)
        {
            //通过交易ID从UnionMall接口判断是否已经生成订单

            string MarkESOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, tradeid);

            //如果订已经生成 且购状态为 付款失败、已发货、已付款 不处理

            if (!string.IsNullOrEmpty(MarkESOrderID))
            {
                // A mapped order in status "P", "Y" or "T" is reported to Qimen with its id and
                // status and not fetched.
                string SaveMyESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(MarkESOrderID);
                if (SaveMyESOrderState.ToUpper() == "P" || SaveMyESOrderState.ToUpper() == "Y" || SaveMyESOrderState.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, MarkESOrderID, SaveMyESOrderState, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                    return;
                }
            }

            //调用淘宝API读取订单信息
            Order myorder = GetOrderMibeRaQimen(tradeid);
            System.Diagnostics.Debug.Write("\n下载订单详情:" + tradeid);
        }
        /// <summary>
        /// 提取新订单
        /// </summary>
        /// <param name="tradeid"></param>
        /// <param name="pid"></param>
        public void DownLoadTradeDetailQimenXml(string tradeid, string pid = "00000000-0000-0000-0000-000000000000")
        {
            //通过交易ID从UnionMall接口判断是否已经生成订单
            string MarkESOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, tradeid);
            // new Guid throws FormatException for a malformed pid, before any lookup result is
            // used.
            Guid processid = new Guid(pid);
            //如果订已经生成 且购状态为 付款失败、已发货、已付款 不处理

            if (!string.IsNullOrEmpty(MarkESOrderID))
            {
                // Orders that are already handled are reported as in the other paths.
                string SaveMyESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(MarkESOrderID);
                if (SaveMyESOrderState.ToUpper() == "P" || SaveMyESOrderState.ToUpper() == "Y" || SaveMyESOrderState.ToUpper() == "T")
                {
                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tradeid, MarkESOrderID, SaveMyESOrderState, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                    // Process status rows are written only for a process id other than Guid.Empty.
                    // Here the row gets "F" with the tid, internal id and status.
                    if (processid != Guid.Empty)
                    {
                        UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "F", "F", "Tid:" + tradeid + "|ESHOPID:" + MarkESOrderID + "orderstat:" + SaveMyESOrderState, MIBERASetting.UNION_MALL_CHANNELID);
                    }
                    return;
                }
            }


            string Err = string.Empty;


            // The order is built from XML stored for the channel and this process id. A non-empty
            // Err means no order is built.
            Order myorder = UnionMallSync.Taobao.QimenSync.Instance.GetOrderByXml(MIBERASetting.UNION_MALL_CHANNELID, tradeid, processid, out Err);

            System.Diagnostics.Debug.Write("\n下载订单详情:" + tradeid);

            // With no error, GenOrder receives the pid string, so it writes the process status
            // rows for this row.
            if (string.IsNullOrEmpty(Err))
            {
                GenOrder(myorder, pid);
            }
            else
            {
                Log("提取订单出错:" + Err);
                // The error is logged and written to the process row. Nothing is reported to Qimen
                // on this branch.
                if (processid != Guid.Empty)
                {
                    UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "F", "F", "Tid:" + tradeid + "|ESHOPID:" + MarkESOrderID + "提取订单出错:" + Err, MIBERASetting.UNION_MALL_CHANNELID);
                }
            }
        }

        private void GenOrder(Order order, string pid = "00000000-0000-0000-0000-000000000000")
        {
            // Turns a fetched Order into an internal order or confirms an existing one. It reports
            // the tid to Qimen and writes a process status when processid is not Guid.Empty. The
            // same pid parsing as the caller applies.
            Guid processid = new Guid(pid);
            // Usable means non-null, no genOrderError and at least one item. Anything else goes to
            // the final else branch.
            if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                int type = 0;
                // type 1 marks trades already awaiting shipment. It decides WAITP and the mapping
                // code below.
                if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                {
                    type = 1;
                }

                //通过交易ID从UnionMall接口判断是否已经生成订单
                string CleanOrderID = OrderManager.Instance.GetGenedOrderID(MIBERASetting.UNION_MALL_ID, order.deal_code);

                // The lookup by deal_code guards against saving a second internal order for a
                // trade that another pass has just mapped.
                if (string.IsNullOrEmpty(CleanOrderID))
                {
                    string ESOrderID = string.Empty;
                    try
                    {

                        string gift = "";
                        bool ispre = false;
                        // The scan builds gift text such as "赠品:A|赠品:B|" and stops at the first
                        // presale SKU, so ispre ends true when any scanned item is presale.
                        foreach (OrderItem item in order.item_list)
                        {
                            if (item.isGift == "Y")
                            {
                                gift = gift + "赠品:" + item.skun + "|";
                            }
                            //预售订单
                            string skunno = item.skun;
                            // The presale check is made per SKU for this mall id.
                            ispre = UnionMallBll.UMOrderBLL.Instance.IsPresaleItembySite(MIBERASetting.UNION_MALL_ID, skunno);
                            if (ispre)
                            {
                                break;
                            }
                        }


                        // The internal id is generated only after the scan, right before saving.
                        ESOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                        processMsg = "TBBSX拉单开始:" + ESOrderID + ":" + order.deal_code;
                        Log(processMsg);
                        // type 0 orders get WAITP "Y" before SaveOrder runs.
                        if (type == 0)
                        {
                            OrderManager.Instance.SaveOrderPropertye(ESOrderID, "WAITP", "Y");
                        }

                        // The source passed to SaveOrder is the literal "MIBERA", as in the other
                        // download paths.
                        MyController.SaveOrder(order, ESOrderID, "MIBERA");

                        #region 预售订单拆单
                        // Presale orders are split after saving. A non-empty new id gets SLEST
                        // "SFE". An empty result or an exception is only written to debug output,
                        // and generation continues.
                        if (ispre)
                        {
                            //预售订单拆单
                            string neworderid = string.Empty;
                            try
                            {
                                neworderid = UMOrderBLL.Instance.genSplitOrder(ESOrderID);
                                if (neworderid.Length > 0)
                                    OrderManager.Instance.SaveOrderPropertye(neworderid, "SLEST", "SFE");
                                else
                                    System.Diagnostics.Debug.Write("预售订单拆单失败，请尝试人手拆单:" + ESOrderID);
                            }
                            catch (Exception)
                            {
                                System.Diagnostics.Debug.Write("预售订单拆单失败，请尝试人手拆单:" + ESOrderID);
                            }

                        }
                        #endregion
                        // Orders with any gift get the GIFTS property and a process log entry
                        // holding the gift text.
                        if (gift.Length > 0)
                        {
                            OrderManager.Instance.SaveOrderPropertye(ESOrderID, "GIFTS", "Y");
                            // The process log is keyed by characters 3 to 4 and 0 to 2 of the
                            // internal id. For example, an id starting "ABC12" passes "12" and
                            // "ABC". Substring throws for ids shorter than five characters, which
                            // leads to the catch.
                            OrderManager.Instance.SaveDTProcessLog(ESOrderID.Substring(3, 2), ESOrderID.Substring(0, 3), ESOrderID, gift, "赠品信息", "Y");
                        }

                        // The mapping stores "Y" and mode 1 for type 1, and "D" and mode 2
                        // otherwise.
                        UnionMallBll.UMOrderBLL.Instance.SaveTradeIDToEshopID(MIBERASetting.UNION_MALL_ID, order.deal_code, ESOrderID, type == 1 ? "Y" : "D", type == 1 ? 1 : 2);

                        processMsg = "TBBSX拉单完成:" + ESOrderID + ":" + order.deal_code;
                        Log(processMsg);
                        System.Diagnostics.Debug.Write("完成一次拉单:" + ESOrderID);

                        // The status is read back after saving so the report carries the stored
                        // value.
                        string SaveMyESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(ESOrderID);

                        //Qimen 新的确认处理
                        if (UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(ESOrderID))
                        {
                            // When the download check passes, the id and status go to Qimen and
                            // the process row gets "Y". Otherwise empty values are reported and
                            // the row gets "F".
                            UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, ESOrderID, SaveMyESOrderState, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                            if (processid != Guid.Empty)
                            {
                                UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "Y", "Y", "tid:" + order.deal_code + "eshopid: " + ESOrderID, MIBERASetting.UNION_MALL_CHANNELID);
                            }
                            
                        }
                        else
                        {
                            UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                            if (processid != Guid.Empty)
                            {
                                UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "F", "F", "tid:" + order.deal_code + " eshopid: " + ESOrderID + " status:" + SaveMyESOrderState, MIBERASetting.UNION_MALL_CHANNELID);
                            }
                            
                        }
                    }
                    catch (Exception ec)
                    {
                        //调用SaveProcessOrder API失败
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "F", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                        // The catch reports "F" to Qimen, mails the error through ErrSendMail,
                        // writes the process row as "F" and records the tid through
                        // SaveTradeIDFail.
                        processMsg = MIBERASetting.UNION_MALL_ID + "拉单错误信息 " + order.deal_code + " " + ec.Message;

                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = " DownLoadTradeDetailQimen err " + processMsg;
                        err.ErrCode = "-1";
                        err.MailTitle = MIBERASetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "tid:" + order.deal_code;
                        // The process row text includes ESOrderID, which is empty when the failure
                        // happened before an id was generated.
                        Tools.Instance.ErrSendMail(err, MIBERASetting.UNION_MALL_ID); if (processid != Guid.Empty)
                        {
                            UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "F", "F", "tid:" + order.deal_code + " eshopid: " + ESOrderID, MIBERASetting.UNION_MALL_CHANNELID);
                        }
                        // SaveTradeIDFail runs last, after the mail and the process row.
                        UnionMallBll.UMOrderBLL.Instance.SaveTradeIDFail(MIBERASetting.UNION_MALL_ID, order.deal_code);
                    }
                }
                else
                {
                    // For a mapped trade this status drives the confirmation and the final report.
                    // It is refreshed after a confirmation.
                    string myESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(CleanOrderID);

                    //订单已经生成时进行状态确认
                    if (myESOrderState.ToUpper() == "B")
                    {
                        // Confirmation needs both internal status "B" and a trade awaiting
                        // shipment.
                        if (order.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                        {
                            //只有在总金额，与支付金额相同时才执行确认动作
                            if (order.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(CleanOrderID, 1))
                            {
                                // Mode 1 matched the paid total. After confirmation the refreshed
                                // status is reported and the process row gets "C".
                                MyController.AfterGenOrderByTB(CleanOrderID, order.pay_time, 1);
                                myESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(CleanOrderID);
                                UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, CleanOrderID, myESOrderState, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                                if (processid != Guid.Empty)
                                {
                                    UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "C", "C", "tid:" + order.deal_code + " eshopid: " + CleanOrderID + " status:" + myESOrderState, MIBERASetting.UNION_MALL_CHANNELID);
                                }
                                
                            }
                            else
                            {
                                // Mode 2 is tried only when mode 1 differs. For example, paid 120
                                // against 150 and 120 confirms with mode 2.
                                if (order.totalCash == UnionMallBll.UMOrderBLL.Instance.GetOrderAmount(CleanOrderID, 2))
                                {
                                    MyController.AfterGenOrderByTB(CleanOrderID, order.pay_time, 2);
                                    myESOrderState = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(CleanOrderID);
                                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, CleanOrderID, myESOrderState, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                                    if (processid != Guid.Empty)
                                    {
                                        UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "C", "C", "tid:" + order.deal_code + " eshopid: " + CleanOrderID + " status:" + myESOrderState, MIBERASetting.UNION_MALL_CHANNELID);
                                    }
                                    
                                }
                                else
                                {
                                    // With no matching amount, empty values are reported, a mail
                                    // is sent and the process row gets "F".
                                    UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                                    err = new Response();
                                    err.IsError = true;
                                    err.ErrMsg = " DownLoadTradeDetailQimen err " + order.deal_code + " " + CleanOrderID + " 总金额不对";
                                    err.ErrCode = "-1";
                                    err.MailTitle = MIBERASetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                                    err.SubErrCode = string.Empty;
                                    err.SubErrMsg = string.Empty;
                                    err.Parameter = "tid:" + order.deal_code + "orderid:" + CleanOrderID;
                                    Tools.Instance.ErrSendMail(err, MIBERASetting.UNION_MALL_ID);
                                    if (processid != Guid.Empty)
                                    {
                                        UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "F", "F", "tid:" + order.deal_code + " eshopid: " + CleanOrderID + " status:" + myESOrderState, MIBERASetting.UNION_MALL_CHANNELID);
                                    }
                                    // The cleared mark stays: the trade is checked again on the next run.
                                    return;
                                    
                                }
                            }
                        }
                    }

                    // After a confirmation, the refreshed status also passes through this block,
                    // so the process row written above can be overwritten with "C" or "Y".
                    if (myESOrderState.ToUpper() == "I")
                    {
                        //尚未付款订单，生产订单未完成
                        UnionMallBll.UMOrderBLL.Instance.CheckEshopOrderDownloadStat(CleanOrderID);
                        // Status "I" reports empty values to Qimen, and the process row gets "C".
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);

                        if (processid != Guid.Empty)
                        {
                            UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "C", "C", "tid:" + order.deal_code + " eshopid: " + CleanOrderID + " status:" + myESOrderState, MIBERASetting.UNION_MALL_CHANNELID);
                        }
                        
                    }
                    else
                    {
                        // Any other status reports the mapping and status, and the process row
                        // gets "Y".
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, CleanOrderID, myESOrderState, MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                        if (processid != Guid.Empty)
                        {
                            UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "Y", "Y", "tid:" + order.deal_code + " eshopid: " + CleanOrderID + " status:" + myESOrderState, MIBERASetting.UNION_MALL_CHANNELID);
                        }
                       
                    }
                }

            }
            else
            {

                // No usable order: the tid is reported as "F". A null order is reported by the
                // caller, which holds the tid.
                if (order != null) UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(order.deal_code, "", "F", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);
                // A null order writes nothing to Qimen or the log here. Only the process row, when
                // a process id exists, gets "order is null".
                if (order != null) Log("TBBSX调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                // The process row text holds the genOrderError, or a fixed text when the order is
                // null.
                if (processid != Guid.Empty)
                {
                    UMOrderBLL.Instance.QimenSaveProcessSatatus(processid, "F", "F", order == null ? "order is null" : "tid:" + order.deal_code + " " + order.genOrderError, MIBERASetting.UNION_MALL_CHANNELID);
                }

            }
        }

        public void DownLoadTradeIDQimenPush(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            // Works through the Qimen queue for one status. Each tid goes to the push detail step,
            // and after every batch up to 100 queued XML process rows for the channel are
            // generated.
            string tradestat = orderStat.ToString();

            Log(MIBERASetting.UNION_MALL_ID + "拉订单头开始:下载状态:" + tradestat);

            // The count comes from the app name in GetTradeListMIBERAQimen, and 100 is the batch
            // total.
            List<string> ret = GetTradeListMIBERAQimen(orderStat, 100);

            Log("队列一共:" + ret.Count.ToString());

            // The loop ends only when a fetch returns no tids. A failed fetch returns an empty
            // list.
            while (ret.Count > 0)
            {
                for (int i = 0; i < ret.Count; i++)
                {
                    string tmptid = ret[i].ToString();

                    try
                    {
                        // The push step reports orders in status "P", "Y" or "T" and fetches the
                        // others.
                        DownLoadTradeDetailQimenPush(tmptid);
                    }
                    catch
                    {
                        // A tid whose step throws is reported as "F".
                        UnionMallSync.Taobao.QimenSync.Instance.SaveProcessOrderQimen(tmptid, "", "F", MIBERASetting.UNION_MALL_NAME, MIBERASetting.UNION_MALL_ID, MIBERASetting.APP_KEY);

                    }
                }
                //推送时候，xml拉单
                try
                {
                    // -1 is passed as the minutes argument, with an empty filter and a limit of
                    // 100 rows.
                    int minutes = -1;
                    // Each returned row supplies an id, used as the process id, and a tid.
                    DataSet ds = UMOrderBLL.Instance.QimenGenProcessOrders(MIBERASetting.UNION_MALL_CHANNELID, minutes, "", 100);
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string id = dr["id"].ToString();
                        string tid = dr["tid"].ToString();
                        // The row id is passed as pid, so each row gets its own process status.
                        DownLoadTradeDetailQimenXml(tid, id);

                    }
                }
                catch (Exception)
                {
                    // A failure in the XML pass is mailed without the exception text, and the loop
                    // continues with the next tid batch.
                    err = new Response();
                    err.IsError = true;
                    err.ErrMsg = " DownLoadTradeIDQimenPush err ";
                    err.ErrCode = "-1";
                    err.MailTitle = MIBERASetting.UNION_MALL_ID + " 拉单错误信息 " + Tools.Instance.AppName();
                    err.SubErrCode = string.Empty;
                    err.SubErrMsg = string.Empty;
                    err.Parameter = tradestat;
                    Tools.Instance.ErrSendMail(err, MIBERASetting.UNION_MALL_ID);

                }
                // The next batch is fetched after the XML pass, so each round handles tids first
                // and queued XML rows second.
                ret = GetTradeListMIBERAQimen(orderStat, 100);

                Log("队列一共:" + ret.Count.ToString());
            }//while
            // One more XML pass runs after the loop, so queued rows are handled even when the
            // first tid fetch returned nothing.
            try
            {
                int minutes = -1;
                // Same query as inside the loop: up to 100 rows for the channel.
                DataSet ds = UMOrderBLL.Instance.QimenGenProcessOrders(MIBERASetting.UNION_MALL_CHANNELID, minutes, "", 100);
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
                err.MailTitle = MIBERASetting.UNION_MALL_ID + " 推送 拉单错误信息 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = tradestat;
                Tools.Instance.ErrSendMail(err, MIBERASetting.UNION_MALL_ID);

            }

            // The end line is logged whether or not the final XML pass succeeded.
            Log(MIBERASetting.UNION_MALL_ID + "拉订单头结束:");
        }
        #endregion
    }
}
