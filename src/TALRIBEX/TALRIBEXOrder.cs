/*
 * Keeps one marketplace shop's trades in step with the internal order tables, using the Top.Api
 * client and the sync client. Download runs the regular cycle in a fixed order. SaveOrder takes a
 * stored trade list and passes each ID to DownLoadTradeDetail. DownLoadTradeIDNew drains the sync
 * client's processing queue through DownLoadTradeDetailNew, which reports every trade back with
 * SaveProcessOrder. DownLoadErrorOrder copies mark notes onto orders that already exist.
 * GetOrderTaobao is the single converter from a trade's JSON to an Order, and every download path
 * depends on it. The instance holds a lazily built controller and public progress fields, and
 * trade IDs already known to be mapped are shared through the static
 * OrderController.SucceedOrderList.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;

using UnionMallBll;

using Top.Api.Domain;
using Top.Api;
using Top.Api.Request;
using Top.Api.Util;
using Top.Api.Response;


using UnionMallSync.tmallsync;

using Tiger.Common;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;



namespace UnionMallSync.TALRIBEX
{
    /// <summary>
    /// Syncs one marketplace shop (UNION_MALL_ID in TALRIBEXSetting) with the internal order tables. It
    /// pulls trade IDs, builds or updates internal orders, confirms shipments, closes cancelled
    /// orders and records refunds. Errors go to the log and to the mail roles "F", "T" and "C".
    /// </summary>
    public class TALRIBEXOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController. It is null until first use, and each instance then keeps
        /// a single controller for all later calls.
        /// </summary>
        OrderController myController;

        /// <summary>
        /// Creates the controller on first read and returns the same one after that. Every method
        /// here goes through this property, so none of them sees a null controller.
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

        #region ISyncOrder成员
        /// <summary>
        /// Runs the steps in order: the stored trade list first, then the queue for trades waiting
        /// for shipment, then the queue for all other states. In the first ten minutes of each hour
        /// it also pulls marked trades. A failing step does not skip the rest, because each step
        /// catches and mails its own errors.
        /// </summary>
        public void Download()
        {
            string ErrorString = string.Empty;

            //1.下载订单（等待卖家发货）
            SaveOrder();
            
            // Debug output only. It goes to attached listeners and not to the handler log.
            System.Diagnostics.Debug.Write("完成一次下载B单");
            //2.下载等待卖家发货的单子
            DownLoadTradeIDNew(Trade_Status.WAIT_SELLER_SEND_GOODS);

            //3.下载其他订单状态（调用API要求的）
            DownLoadTradeIDNew(Trade_Status.EMPTY);

            //只在每小时的前10分钟运行
            if (DateTime.Now.Minute >= 0 && DateTime.Now.Minute < 10)
            {
                //4.下载淘宝异常订单
                DownLoadErrorOrder();
                // Reached only when the run starts in minutes 0 to 9 of the hour. For example, a
                // run at 14:07 pulls marked trades and a run at 14:12 skips them. Since the scan
                // covers the last 24 hours, one pass per hour is enough to refresh each mark note.
                System.Diagnostics.Debug.Write("完成一次拉异常订单");
            }

            if (!string.IsNullOrEmpty(ErrorString))
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM拉单错误信息", ErrorString);
        }

        /// <summary>
        /// Reports shipment of one internal order to the marketplace through the controller. The
        /// result is only logged; nothing is returned or thrown to the caller.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("TBBM发货程序开始:" + OrderID);
            bool result = false;
            string errorMsg = string.Empty;
            // A value in either the RETUN or RORDR property puts the order on the return/exchange
            // path. Such an order is never shipped from here.
            string OldID = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string NewID = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
            if (!string.IsNullOrEmpty(OldID) || !string.IsNullOrEmpty(NewID))
            {
                Log("退换货单不执行发货:" + OldID + NewID);
                return;
            }

            // SendGood fills errorMsg through ref when it fails, and the branch below reads that
            // text.
            result = MyController.SendGood(OrderID, ref errorMsg);

            if (result)
            {
                Log("TALRIBEXOrder Completed(" + OrderID + ")执行成功!");
            }
            else
            {
                // The match is on the message text. If the marketplace says the goods were already
                // shipped, or shipped twice, the failure is logged with the F tag. Any other
                // failure is logged with the R tag and a note saying shipment is retried.
                if (errorMsg.Contains("重复发货") || errorMsg.Contains("已经发货"))
                {
                    Log("TBBM发货出错(" + OrderID + ") 错误信息：" + errorMsg, "F");
                }
                else
                {
                    Log("TBBM发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + errorMsg, "R");
                }
            }
            Log("TBBM发货程序结束:" + OrderID);

            return;
        }
        #endregion

        #region 旧版取消方法
        /// <summary>
        /// Scans every internal order in status B that came from this shop. If the marketplace
        /// reports it as closed by the platform, the order is closed internally. This is the older,
        /// batch form of cancellation; Cancel(orderid) handles one order.
        /// </summary>
        public void Cancel()
        {
            // The same connection string serves both the query here and the closing stored
            // procedure below.
            string conn = Tools.tiger13eshopconn;
            // Selects held (B) orders whose CFROM is TALRIBEX, together with their CREFE value, which
            // is used as the shop deal code.
            DataTable dt = DBClient.GetDBData("select ohtxnt,oivalu from esordh(nolock),esordi(nolock) where ohstat='B' and ohtxnt=oitxnt and oiprop='CREFE' and exists(select * from esordi(nolock) where ohtxnt=oitxnt and oiprop='CFROM' and oivalu='TALRIBEX')", conn).Tables[0];
            if (dt != null || dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The ID is trimmed and uppercased before it is logged and passed to the
                    // stored procedure.
                    string orderID = dt.Rows[i]["ohtxnt"].ToString().Trim().ToUpper();
                    Log("TBBM取消官网订单程序开始:" + orderID);
                    string dealCode = string.Empty;
                    dealCode = dt.Rows[i]["oivalu"].ToString().Trim();

                    // Rows whose CREFE value is blank have no trade to query, so they are passed
                    // over without logging.
                    if (!string.IsNullOrEmpty(dealCode))
                    {
                        try
                        {
                            // Fetches the trade detail through the sync client. The call and its
                            // parsing sit inside a try so that one bad trade does not end the
                            // scan.
                            GetOrderDetailResponse response = (GetOrderDetailResponse)TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TALRIBEXSetting.UNION_MALL_NAME);

                            // If the sync client reports an error, the order is skipped without
                            // logging and is checked again on the next run.
                            if (response.IsError)
                            {
                                continue;
                            }

                            // The Result field holds the raw Top.Api JSON. It is parsed as a
                            // TradeGetResponse so the trade status can be read.
                            Top.Api.Response.TradeGetResponse so = TopUtils.ParseResponse<Top.Api.Response.TradeGetResponse>(response.Result);
                            if (so.IsError)
                            {
                                Log(so.SubErrMsg, "F");
                                continue;
                            }

                            // The status is uppercased so the comparison below does not depend on
                            // letter case.
                            string orderStatus = so.Trade.Status.ToString().ToUpper();
                            Log("TBBM取消订单程序:订单状态:" + orderStatus);
                            // Only this exact closed status closes the order internally. Other
                            // closed or unpaid states leave the order untouched. The ID goes into
                            // the stored procedure call with its quotes doubled by SqlText.
                            if (orderStatus == "TRADE_CLOSED_BY_TAOBAO")
                            {
                                //淘宝已经取消订单，需要取消官网订单
                                DBClient.NonQuery("unionmall_order_taobao_closeEOorder '" + SqlText(orderID) + "'", conn);
                                Log("TBBM关闭订单成功！订单:" + orderID);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The full exception is logged with the F tag and the loop continues
                            // with the next row.
                            Log(ex.ToString(), "F");
                            continue;
                        }
                    }
                }
                Log("TBBM取消官网订单程序结束!");
            }
        }
        #endregion

        /// <summary>
        /// Cancels one internal order. All the work is in CancelOrder.
        /// </summary>
        public void Cancel(string orderid)
        {
            this.CancelOrder(orderid);
        }

        public void Refund()
        {
        }

        #region 用于盘点订单，冲销发货用。
        /// <summary>
        /// 目前内部设计：B单全部为已经付款。所以可以发货
        /// </summary>
        public void ClearSendGood()
        {
            // Clears the order cache first, so the headers read below come from the database and
            // not from an earlier state.
            OrderManager.Instance.RemoveAllOrderCache();
            // Lists every trade waiting for shipment from 1980 through the end of today;
            // GetTradeListTaoBaoByStatus adds the extra day itself.
            List<string> dealcodelist = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);
            foreach (string dealcode in dealcodelist)
            {
                // Only trades that already map to an internal order are checked. Unmapped trades
                // are left for the download paths.
                string orderID = OrderManager.Instance.GetGenedOrderID("TALRIBEX", dealcode);
                if (!string.IsNullOrEmpty(orderID))
                {
                    OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(orderID);
                    if (dt.Count > 0)
                    {
                        // Sends shipment again only for orders in status Y whose trimmed express
                        // number is longer than five characters. For example, "SF123456" (8
                        // characters) is sent and "12345" is not.
                        if (dt[0].Status == "Y" && dt[0].ExpressNo.Trim().Length > 5)
                        {
                            //已经发货:
                            string ErrorMSG = string.Empty;
                            // The error text is not read, so a failure here leaves no trace in the
                            // log.
                            this.MyController.SendGood(orderID, ref ErrorMSG);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as ClearSendGood, but it logs a progress line for each trade. It also
        /// catches errors one trade at a time, so a failing trade is logged with its index and the
        /// scan goes on.
        /// </summary>
        public void ReCompleted(string stat)
        {
            // Clears the cache so each header is read again from the database.
            OrderManager.Instance.RemoveAllOrderCache();

            List<string> dealcodelist = GetTradeListTaoBaoByStatus(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS);
            Log("开始扫描订单,共:" + dealcodelist.Count.ToString());
            int i = 0;
            while (i < dealcodelist.Count)
            {
                try
                {
                    // The index is zero-based, so the first trade is logged as number 0 out of the
                    // total logged above.
                    Log("第" + i.ToString() + "个," + dealcodelist[i]);
                    string orderID = OrderManager.Instance.GetGenedOrderID("TALRIBEX", dealcodelist[i]);
                    if (!string.IsNullOrEmpty(orderID))
                    {
                        OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(orderID);
                        if (dt.Count > 0)
                        {
                            // Uses the same rule as ClearSendGood: status Y and an express number
                            // longer than five characters after trimming.
                            if (dt[0].Status == "Y" && dt[0].ExpressNo.Trim().Length > 5)
                            {
                                //已经发货:
                                string ErrorMSG = string.Empty;
                                this.MyController.SendGood(orderID, ref ErrorMSG);
                            }
                        }
                    }
                }
                catch
                {
                    // Only the trade ID and its position are logged; the exception itself is
                    // dropped.
                    Log(dealcodelist[i] + "出错" + i.ToString(), "F");
                }
                i++;
            }
            Log("扫描结束");
        }
        #endregion

        #region 旧版的拉单方法

        /// <summary>
        /// Total number of trades found by the latest SaveOrder or GetOrderListTaobao call. It is
        /// public so a caller can show progress.
        /// </summary>
        public int orderCount = 0;
        /// <summary>
        /// Running count of processed trades. Nothing in this class resets it, so it keeps growing
        /// across calls on the same instance.
        /// </summary>
        public int orderNow = 0;
        /// <summary>
        /// The value 99 means the SaveOrderSort app setting is used. Any other value overrides that
        /// setting in SaveOrder.
        /// </summary>
        public int defaultsort = 99;
        /// <summary>
        /// Latest progress or error text. Several methods overwrite it, so it only holds the most
        /// recent step.
        /// </summary>
        public string processMsg = string.Empty;

        /// <summary>
        /// Converts each trade ID from the list stored in UMOrderBLL for this shop into an internal
        /// order, one ID at a time.
        /// </summary>
        public void SaveOrder()
        {
            string ErrorString = string.Empty;
        
            //----------------------
            int dsort = int.Parse(System.Configuration.ConfigurationManager.AppSettings["SaveOrderSort"].ToString());
            if (defaultsort != 99)
            {
                dsort = defaultsort;
            }
            processMsg = "已选择拉数方式" + defaultsort;
            //-----------------

            //下载订单（等待卖家发货）
            List<string> bList = UMOrderBLL.Instance.GetTradeList(TALRIBEXSetting.UNION_MALL_ID, dsort);
            orderCount = bList.Count;
            this.processMsg = "TBBM订单（等待卖家发货）数量:" + bList.Count;
            Log(this.processMsg);
            foreach (string tradeid in bList)
            {
                // The counter goes up before the attempt, so it counts trades tried, whether or
                // not they succeed.
                orderNow += 1;
                try
                {
                    // Any exception is swallowed so the rest of the list is still processed.
                    // DownLoadTradeDetail and GetOrderTaobao mail their own handled failures.
                    DownLoadTradeDetail(tradeid);
                }
                catch
                {
                }
                

            }
            Thread.Sleep(10);

            this.processMsg = "TBBM订单（生成订单完成）";
            Log(this.processMsg);
            return;
        }

        /// <summary>
        ///  拉取一个订单的详细资料,并生成EOrder
        /// </summary>
        /// <param name="tradeid"></param>
        /// <param name="type">1为等待卖家发货</param>
        public void DownLoadTradeDetail(string tradeid, int type=0)
        {
            // Checks the stored mapping before anything else. Mapped trades skip the full
            // conversion unless their internal order is in status B.
            string eshopID = OrderManager.Instance.GetGenedOrderID(TALRIBEXSetting.UNION_MALL_ID, tradeid);
            if (string.IsNullOrEmpty(eshopID))
            {
                // Returns null when the sync client reports an error message. After an exception
                // it returns a partly filled Order instead.
                Order o = GetOrderTaobao(tradeid);

                System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

                // A new order is built only when the trade converted without a genOrderError and
                // has at least one item line.
                if (o != null && string.IsNullOrEmpty(o.genOrderError) && o.item_list.Count > 0)
                {
                    // A trade waiting for shipment always counts as type 1, whatever the caller
                    // passed. In other states the caller's type, 0 by default, is kept.
                    if (o.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        type = 1;
                    }

                    // 校验订单是否存在
                    string newID = OrderManager.Instance.GetGenedOrderID(TALRIBEXSetting.UNION_MALL_ID, o.deal_code);
                    if (string.IsNullOrEmpty(newID))//订单在数据库不存在。
                    {
                        try
                        {
                            // The ID is reserved before the order is saved, and it is used for the
                            // WAITP property, the saved order and the mapping.
                            newID = OrderManager.Instance.GenNewUnionMallOrderID();//生成官网订单
                            processMsg = "TBBM拉单开始:" + newID + ":" + o.deal_code;
                            Log(processMsg);
                            if (type == 0)
                            {
                                // Only type 0 orders get the WAITP = Y property; for orders
                                // already waiting for shipment it is not set.
                                OrderManager.Instance.SaveOrderPropertye(newID, "WAITP", "Y");//生成的官网订单上加钉子
                            }
                            // The order is saved before the mapping. If this call throws, no
                            // mapping is written and the trade is recorded as failed instead.
                            MyController.SaveOrder(o, newID, "TALRIBEX");//把订单信息保存到数据库中

                            // Type 1 stores the mapping with "Y" and 1. Any other type stores "D"
                            // and 2.
                            UMOrderBLL.Instance.SaveTradeIDToEshopID(TALRIBEXSetting.UNION_MALL_ID, o.deal_code, newID, type == 1 ? "Y" : "D", type == 1 ? 1 : 2);

                            processMsg = "TBBM拉单完成:" + newID + ":" + o.deal_code;
                            Log(processMsg);
                            System.Diagnostics.Debug.Write("完成一次拉单:" + newID);
                        }
                        catch (Exception ex)
                        {
                            processMsg = "TBBM拉单错误信息 " + tradeid + " " + ex.Message;
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM拉单错误信息", tradeid + " " + ex.Message);
                            // The trade is recorded as failed under the shop ID, and the error
                            // goes to the F, T and C mail roles.
                            UMOrderBLL.Instance.SaveTradeIDFail(TALRIBEXSetting.UNION_MALL_ID, tradeid);
                        }
                    }
                }
                else if (o != null)
                {
                    // Reached when the conversion gave an Order with an error or no item lines. A
                    // null result was already mailed inside GetOrderTaobao.
                    Log("TBBM调用API失败错误信息：" + o.deal_code + ":" + o.genOrderError, "F");
                }
            }
            else
            {
                // The mapping exists, so the trade's current state is fetched only when the
                // internal order is still in status B.
                string strStatus = UMOrderBLL.Instance.GetOrderStatus(eshopID);
                if (strStatus.ToUpper() == "B")
                {
                    Order o = GetOrderTaobao(tradeid);
                    if (o.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        // The paid amount has to equal the stored amount exactly. A match with
                        // amount kind 1 finishes the order as fully paid, and a match with kind 2
                        // finishes it as a deposit payment. For example, a payment of 199.00
                        // against a kind 1 amount of 199.00 calls AfterGenOrderByTB with 1. Any
                        // other amount is mailed as wrong.
                        if (o.totalCash == UMOrderBLL.Instance.GetOrderAmount(eshopID, 1))//付款成功，成单，修改hold单
                        {
                            MyController.AfterGenOrderByTB(eshopID, o.pay_time, 1);
                        }
                        else if (o.totalCash == UMOrderBLL.Instance.GetOrderAmount(eshopID, 2))//预售付订金，成单，修改hold单
                        {
                            MyController.AfterGenOrderByTB(eshopID, o.pay_time, 2);
                        }
                        else
                        {
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM拉单错误信息", tradeid + " " + eshopID + " 总金额不对");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="dealCode"></param>
        /// <returns></returns>
        public Order GetOrderTaobao(string dealCode)
        {
            // Fields are filled one by one. If an exception happens partway through, this partly
            // filled object is still returned.
            Order result = new Order();

            try
            {
                GetOrderDetailResponse response = (GetOrderDetailResponse)TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TALRIBEXSetting.UNION_MALL_NAME);

                // A non-empty ErrMsg means there is no trade to convert. The trade is mailed,
                // recorded as failed, and null is returned.
                if (!string.IsNullOrEmpty(response.ErrMsg))
                {
                    this.processMsg = "提取订单出错 " + dealCode + " " + response.ErrMsg;
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM提取订单出错", dealCode + " " + response.ErrMsg);
                    UMOrderBLL.Instance.SaveTradeIDFail(TALRIBEXSetting.UNION_MALL_ID, dealCode);
                    return null;
                }

                string tradeJson = response.Result;
                // Quoted "true" and "false" values are turned into JSON booleans before parsing,
                // so boolean fields are read as booleans.
                tradeJson = tradeJson.Replace("\"true\"", "true").Replace("\"false\"", "false");
                Top.Api.Response.TradeFullinfoGetResponse aaTrade =
                   TopUtils.ParseResponse<Top.Api.Response.TradeFullinfoGetResponse>(tradeJson);

                Top.Api.Domain.Trade Trade = new Top.Api.Domain.Trade();
                Trade = aaTrade.Trade;

                // Missing text fields become empty strings, so the string operations below do not
                // meet null values.
                result.buyer_uin = (Trade.BuyerEmail == null) ? string.Empty : Trade.BuyerEmail;
                result.buyer_name = (Trade.BuyerNick == null) ? string.Empty : Trade.BuyerNick;
                // The buyer and seller notes are joined with no separator, in the order written
                // here.
                result.buyerRemark = Trade.BuyerMessage + Trade.BuyerMemo + Trade.TradeMemo + Trade.SellerMemo + Trade.SellerMemo;
                result.city = (Trade.ReceiverCity == null) ? string.Empty : Trade.ReceiverCity;
                // The shipping area is taken from the receiver city.
                result.shiparea = (Trade.ReceiverCity == null) ? string.Empty : Trade.ReceiverCity;
                result.create_time = (Trade.Created == null) ? string.Empty : Trade.Created;
                result.deal_code = Trade.Tid.ToString();
                result.alyPayID = string.IsNullOrEmpty(Trade.BuyerAlipayNo) ? string.Empty : Trade.BuyerAlipayNo;
                result.dealPayTypeDesc = string.IsNullOrEmpty(Trade.BuyerAlipayNo) ? string.Empty : "支付宝";
                result.district = (Trade.ReceiverDistrict == null) ? string.Empty : Trade.ReceiverDistrict;
                // Freight is 0 when PostFee is missing. Otherwise it is CodFee plus PostFee,
                // rounded to a whole number by Convert.ToInt32, which rounds half to even. For
                // example, 10.5 becomes 10 and 11.5 becomes 12.
                result.freight = ((Trade.PostFee == null) ? 0 : Convert.ToInt32(decimal.Parse(Trade.CodFee) + decimal.Parse(Trade.PostFee)));
                // A trade with no pay time gets 1980-01-01, and this value is passed on to
                // AfterGenOrderByTB.
                result.pay_time = (Trade.PayTime == null) ? "1980-01-01" : Trade.PayTime;
                result.province = (Trade.ReceiverState == null) ? string.Empty : Trade.ReceiverState;
                result.receive_addr = (Trade.ReceiverAddress == null) ? string.Empty : Trade.ReceiverAddress;
                // The address is rebuilt as city, district and street separated by spaces. For
                // example, "CityA", "DistB" and "Road 1" give "CityA DistB Road 1".
                result.receive_addr = result.city + " " + result.district + " " + result.receive_addr;
                result.receive_mobile = (Trade.ReceiverMobile == null) ? string.Empty : Trade.ReceiverMobile;
                // The mark description is kept in ErrorMsg, and DownLoadErrorOrder later stores it
                // on the internal order.
                result.ErrorMsg = (Trade.MarkDesc == null) ? string.Empty : Trade.MarkDesc;

                //处理邮箱地址不存在的情况，加入手机号
                if (string.IsNullOrEmpty(result.buyer_uin.Trim()))
                {
                    result.buyer_uin = result.receive_mobile.Trim() + "@eshop.example";
                }

                result.receive_name = (Trade.ReceiverName == null) ? string.Empty : Trade.ReceiverName;
                result.receive_postcode = (Trade.ReceiverZip == null) ? string.Empty : Trade.ReceiverZip;
                // Spaces are removed from the phone number and the result is cut to 18 characters.
                // A number that is 20 characters long without spaces keeps its first 18.
                if (Trade.ReceiverPhone == null)
                {
                    result.receive_tel = string.Empty;
                }
                else if (Trade.ReceiverPhone.Replace(" ", "").Length > 18)
                {
                    result.receive_tel = Trade.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                }
                else
                {
                    result.receive_tel = Trade.ReceiverPhone.Replace(" ", "");
                }
                // For a step-payment trade, totalCash is the amount paid so far and not the full
                // payment. This is the figure the download paths compare with the stored order
                // amount.
                result.totalCash = decimal.Parse(Trade.Payment);
                if (aaTrade.Trade.Type == "step")//分阶段付款订单，按已付金额计算
                {
                    result.totalCash = decimal.Parse(Trade.StepPaidFee);
                }

                // Item lines are merged by SKU code, so each code appears in the list once at
                // most.
                List<OrderItem> o = new List<OrderItem>();
                decimal totalBought = 0;
                decimal totalPayment = 0;
                foreach (Top.Api.Domain.Order item in Trade.Orders)
                {
                    //NOPAY,WAIT_BUYER_PAY = 等待买家付款
                    //PAID_FORBID_CONSIGN,WAIT_SELLER_SEND_GOODS = 等待卖家发货
                    //SELLER_CONSIGNED_PART,WAIT_BUYER_CONFIRM_GOODS = 等待买家确认收货
                    //TRADE_FINISHED = 交易成功
                    //TRADE_CLOSED = 交易关闭
                    int item_count_param = 0;
                    decimal payment = 0;
                    item_count_param = int.Parse(item.Num.ToString());
                    // The split line fee is used when the trade has one; otherwise the line's own
                    // payment is used.
                    payment = decimal.Parse(item.DivideOrderFee == null ? item.Payment : item.DivideOrderFee);
                    bool bugeat = false;
                    // Looks for an item already in the list with the same code. The code is
                    // OuterSkuId, or OuterIid when the line has no SKU ID.
                    foreach (OrderItem heldItem in o)
                    {
                        string outSkuid = "";
                        if (item.OuterSkuId == null)
                        {
                            outSkuid = item.OuterIid;
                        }
                        else
                        {
                            outSkuid = item.OuterSkuId;
                        }
                        if (heldItem.skun == outSkuid)
                        {
                            bugeat = true;
                            decimal perprice = 0;
                            int Realcount = Convert.ToInt32(item.Num);
                            // A closed line is priced from TotalFee, because its payment is zero.
                            if (item.Status == "TRADE_CLOSED") //退款
                            {
                                //退款情况下的payment为0
                                perprice = decimal.Parse(item.TotalFee) / Realcount;
                            }
                            else
                            {
                                perprice = payment / Realcount;
                            }
                            // With the same unit price the counts are just added. Otherwise the
                            // unit price becomes an average weighted by count. For example, 2
                            // units held at 50 plus a line of 1 unit paid 80 gives (50 × 2 + 80) /
                            // 3 = 60 for 3 units.
                            if (heldItem.item_RetailPrice == perprice)
                            {
                                heldItem.item_Count = heldItem.item_Count + Realcount;
                            }
                            else
                            {
                                heldItem.item_RetailPrice = (heldItem.item_RetailPrice * heldItem.item_Count + payment) / (heldItem.item_Count + Realcount);
                                heldItem.item_Count = heldItem.item_Count + Realcount;
                            }
                            // totalBought adds the split fee and totalPayment adds the raw line
                            // payment, and the two discount fields below use them.
                            totalBought = totalBought + payment;
                            totalPayment = totalPayment + decimal.Parse(item.Payment);
                        }

                    }
                    // No existing item has this code, so the line becomes a new item with its
                    // quantity and unit price.
                    if (!bugeat)
                    {
                        OrderItem newItem = new OrderItem();
                        newItem.item_Count = Convert.ToInt32(item.Num);
                        newItem.item_AdjustPrice = 0;
                        newItem.item_code = item.Iid;
                        newItem.item_DetailLink = item.PicPath;
                        newItem.item_name = item.Title;
                        if (item.Status == "TRADE_CLOSED") //退款
                        {
                            // Refunded line: the unit price is TotalFee divided by the quantity,
                            // since its payment is zero.
                            newItem.item_RetailPrice = decimal.Parse(item.TotalFee) / newItem.item_Count;
                        }
                        else
                        {
                            newItem.item_RetailPrice = payment / newItem.item_Count;
                        }
                        // The unit price times the quantity adds back the line amount: the split
                        // fee, or TotalFee for a closed line.
                        totalBought = totalBought + newItem.item_RetailPrice * newItem.item_Count;
                        totalPayment = totalPayment + decimal.Parse(item.Payment);
                        // The SKU code follows the same rule as the merge check above, so a later
                        // line with the same code merges into this item.
                        if (item.OuterSkuId == null)
                        {
                            newItem.skun = item.OuterIid;
                        }
                        else
                        {
                            newItem.skun = item.OuterSkuId;
                        }
                        o.Add(newItem);
                    }
                }
                // The discount is what the items and freight cost minus what was paid. For
                // example, items 300 plus freight 10 with 280 paid gives 30.
                result.cuponfee = totalBought + result.freight - result.totalCash;

                // The same calculation with the raw line payments instead of the split fees.
                result.cuponfee_nocalc = totalPayment + result.freight - result.totalCash;

                result.item_list = o;
                if (result.city == null)
                {
                    result.city = result.district;
                }

                // A blank city falls back to the district, so the city field is not left empty.
                if (string.IsNullOrEmpty(result.city.Trim()))
                {
                    result.city = result.district;
                }

                // The raw trade status. The download paths use it to tell trades waiting for
                // shipment from the rest.
                result.MallOrderStatus = (Trade.Status == null) ? string.Empty : Trade.Status;
            }
            catch (Exception exception)
            {
                // The exception is logged, mailed and recorded as a failed trade. The method does
                // not return null here; the partly filled result is returned instead.
                Log("提取订单出错:" + exception.Message);
                this.processMsg = "提取订单出错 " + dealCode + " " + exception.Message;
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM提取订单出错", dealCode + " " + exception.Message);
                UMOrderBLL.Instance.SaveTradeIDFail(TALRIBEXSetting.UNION_MALL_ID, dealCode);
            }

            return result;
        }

        /// <summary>
        /// Gathers the IDs of trades in one status, leaving out those changed within the last
        /// delaymin minutes.
        /// </summary>
        public List<string> GetTradeListTaoBaoByStatusDelay(DateTime fromDate, DateTime toDate, Trade_Status status, int delaymin)
        {
            List<string> idlist = new List<string>();

            // Adds one day so the whole of the last day is inside the range. Passing today's date
            // covers everything up to midnight tonight.
            toDate = toDate.AddDays(1);

            try
            {
                // Pages start at 0 with up to 1000 trades each. The loop ends at the first empty
                // page.
                int pageNumber = 0;
                while (true)
                {
                    Trade_FullinfosGetResponse response = (Trade_FullinfosGetResponse)TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageNumber, 1000, TALRIBEXSetting.UNION_MALL_NAME);

                    for (int i = 0; i < response.Orders.Length; i++)
                    {
                        // Keeps a trade only if its change time is more than delaymin minutes in
                        // the past. With 60, a trade changed at 13:30 is left out at 14:10 and
                        // taken at 14:31.
                        DateTime modifiedtime = DateTime.Parse(response.Orders[i].JDPModified);
                        // Contains drops IDs that show up on more than one page.
                        if (!idlist.Contains(response.Orders[i].Tid.ToString()) && DateTime.Now > modifiedtime.AddMinutes(delaymin))
                            idlist.Add(response.Orders[i].Tid.ToString());
                    }
                    if (response.Orders.Length == 0)
                    {
                        break;
                    }
                    pageNumber = pageNumber + 1;
                }
            }
            catch (Exception exception)
            {
                // After an error the IDs gathered so far are still returned, so the caller works
                // on a partial list.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM提取订单列表出错 " + Tools.Instance.AppName(), exception.Message);
            }
            return idlist;
        }

        /// <summary>
        /// Puts trades waiting for shipment that have no internal order back on the processing
        /// queue, so DownLoadTradeIDNew picks them up again.
        /// </summary>
        public void redownload(string type)
        {
            OrderManager.Instance.RemoveAllOrderCache();

            // Only trades unchanged for 60 minutes are taken, so trades still being worked on by
            // the regular cycle are left alone.
            List<string> dealcodelist = GetTradeListTaoBaoByStatusDelay(new DateTime(1980, 1, 1), DateTime.Now.Date, Trade_Status.WAIT_SELLER_SEND_GOODS,60);
            Log("开始扫描订单,共:" + dealcodelist.Count.ToString());
            int i = 0;
            while (i < dealcodelist.Count)
            {
                try
                {
                    Log("第" + i.ToString() + "个," + dealcodelist[i]);
                    string orderID = OrderManager.Instance.GetGenedOrderID(TALRIBEXSetting.UNION_MALL_ID, dealcodelist[i]);
                    if (string.IsNullOrEmpty(orderID))
                    {
                        System.Diagnostics.Debug.Write("\n"+dealcodelist[i]);
                        // Marks the trade with state "W" and an empty internal ID in the
                        // processing queue.
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(dealcodelist[i]), "", "W", TALRIBEXSetting.UNION_MALL_NAME);
                    }
                }
                catch
                {
                    // Only the trade ID and its index are logged; the exception is dropped.
                    Log(dealcodelist[i] + "出错" + i.ToString(), "F");
                }
                i++;
            }
        }
        #endregion

        #region 按照订单状态获取订单清单的接口
        /// <summary>
        ///  获取订单列表-按照业务时间
        /// </summary>
        /// <param name="start">开始时间</param>
        /// <param name="finish">结束时间</param>
        /// <param name="status">订单状态,具体参考API所写的订单状态,不用每次都改了!1</param>
        /// <returns></returns>
        /// <exception cref="Exception"/>
        public List<Order> GetOrderListTaobao(DateTime start, DateTime finish, string status,string ext_type="")
        {
            // Returns converted Orders for trades changed in the range and in the given status.
            // With ext_type "mark", every trade is converted, even those already mapped.
            List<Order> result = new List<Order>();

            // Asks only for trade IDs with fixed type. The full details come later, one trade at a
            // time, from GetOrderTaobao.
            TradesSoldIncrementGetRequest req = new TradesSoldIncrementGetRequest();
            req.Fields = "tid";
            req.StartModified = start;
            req.EndModified = finish;
            req.Status = status;
            req.Type = "fixed";
            if (!string.IsNullOrEmpty(ext_type))
            {
                req.ExtType = ext_type;
            }
            req.PageSize = 40;   //这个值如果大于40，会调用额本API会出现报错的情况，需要搞清订单总数量的制定值，再进行循环。
            req.UseHasNext = false;
            // Page numbering starts at 1. Page 1 is fetched first, then pages from the last one
            // back to 2. For 85 results: page 1, then 85 / 40 + 2 = 4, cut to 3 at the end of the
            // loop, then page 2. The loop stops when PageNo reaches 1 again.
            req.PageNo = 0;
            while (req.PageNo != 1)
            {
                if (req.PageNo == 0)
                    req.PageNo = req.PageNo + 1;
                // UseHasNext is false only for the first request, which needs TotalResults to work
                // out the last page.
                if (req.PageNo != 1)
                    req.UseHasNext = true;
                else
                    req.UseHasNext = false;
                TradesSoldIncrementGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                if (req.PageNo == 1)
                {
                    // Sets orderCount and adds the trades on the first page to orderNow. Later
                    // pages do not change either counter.
                    orderCount = int.Parse(rsp.TotalResults.ToString());
                    orderNow += rsp.Trades == null ? 0 : rsp.Trades.Count;
                    //第一页之后从最后一页开始倒序拉取
                    req.PageNo = orderCount / req.PageSize + 2;
                }

                List<Trade> tradeList = new List<Trade>();
                // An error is always logged. When SendEmailStat is "Y" it is also mailed and the
                // loop stops. Otherwise the page is treated as empty and the loop moves to the
                // next page.
                if (rsp.IsError)
                {
                    Log("Taobao TradesSoldIncrementGetResponse error msg:"+rsp.ErrMsg+"; error code: "+rsp.ErrCode, "F");
                    if(System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"]=="Y")
                    {
                        StringBuilder sb=new StringBuilder();
                        sb.AppendLine("<span>TALRIBEX 运行GetTradeListTaoBao方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:"+rsp.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("交易状态： " + req.Status);
                        sb.AppendLine("</br>");
                        sb.AppendLine("其他参数: " + req.Fields);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行TradesSoldIncrementGetResponse方法时出错", sb.ToString());
                        break;
                    }
                }
                else if (rsp.Trades != null)
                    tradeList = rsp.Trades;
                // Trades already in the result from another page are skipped.
                foreach (Trade trade in tradeList)
                {
                    Order o = result.Find(t => { if (t.deal_code == trade.Tid.ToString()) return true; return false; });
                    if (o == null)
                    {
                        // Trades already in SucceedOrderList are skipped without a lookup, except
                        // for "mark" queries, which return every trade. Otherwise trades already
                        // mapped to an internal order are added to that list, so later calls skip
                        // them too.
                        string oStr = OrderController.SucceedOrderList.Find(p => { if (p == trade.Tid.ToString()) return true; return false; });
                        // Skips trades in SucceedOrderList, except for "mark" queries.
                        if (!string.IsNullOrEmpty(oStr) && ext_type != "mark") { continue; }
                        if (ext_type == "mark" || string.IsNullOrEmpty(OrderManager.Instance.GetGenedOrderID(TALRIBEXSetting.UNION_MALL_ID, trade.Tid.ToString())))
                        {
                            o = this.GetOrderTaobao(trade.Tid.ToString());
                            if (o != null)
                                result.Add(o);
                        }
                        else
                        {
                            //数据库有订单信息,但是可能其他原因单子取消了,先加到成功的单子里面!
                            OrderController.SucceedOrderList.Add(trade.Tid.ToString());
                        }
                    }
                }
                // Moves one page back toward page 1, where the loop stops.
                req.PageNo = req.PageNo - 1;
            }
            return result;
        }
        #endregion

        #region 按照退款状态获取退款订单头的接口
        /// <summary>
        /// 获取退款订单
        /// </summary>
        /// <param name="ReturnStatus">退款状态 常用的有卖领同意退款、买家已经退货,退款关闭、退款成功</param>
        /// <returns></returns>
        public bool GetRefundTradeListTaoBao_remark(Refund_Status ReturnStatus)
        {
            // Becomes false after any error response, even if later pages load correctly.
            bool isSuccess = true;
            DateTime fromDate;
            // Closed and successful refunds are looked up only 45 days back; any other status goes
            // back to 1980.
            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                fromDate = DateTime.Now.AddDays(-45);//退款完成或者退款关闭的订单 fromDate不能小于45天
            else fromDate = DateTime.Parse("1980-01-01");//取之前的所有退款订单
            int pagenumber = 0;
            int errorCount = 0;
            while (true)
            {
                try
                {
                    List<Top.Api.Domain.Refund> refunds = new List<Top.Api.Domain.Refund>();
                    // Up to 100 refunds per page, with pages starting at 0.
                    GetRefundsResponse response = (GetRefundsResponse)TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, fromDate, DateTime.Now, pagenumber, 100, TALRIBEXSetting.UNION_MALL_NAME);
                    #region 错误处理
                    if (response.IsError)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TALRIBEX 运行获取退款明细状态方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.ErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("退款状态： " + ReturnStatus.ToString());
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        isSuccess = false;
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetRefundTradeListTaoBao方法时出错", sb.ToString());
                        // The page number is not advanced, so the same page is requested again.
                        // After the sixth error of the whole run, counted with exceptions, the
                        // loop stops.
                        if (++errorCount > 5) break;
                        continue;
                    }
                    #endregion
                    // The first empty page ends the scan.
                    if (response.RefundOrders.Length == 0)
                        break;
                    for (int i = 0; i < response.RefundOrders.Length; i++)
                    {
                        Top.Api.Response.RefundGetResponse oo = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>((response.RefundOrders[i].Response));
                        // The list is made new for each page, so duplicates are removed only
                        // within one page.
                        if (!refunds.Contains(oo.Refund))
                            refunds.Add(oo.Refund);
                    }
                    foreach (var refund in refunds)
                    {
                        string CompanyName = refund.CompanyName == null ? "" : refund.CompanyName.ToString().Trim();//物流公司
                        string Sid = refund.Sid == null ? "" : refund.Sid.ToString().Trim();//物流单号
                        string strnum = refund.Num.ToString();
                        // Only the first part of the SKU string, before any '|', is passed on; a
                        // missing SKU gives an empty string.
                        string[] strsku = refund.Sku == null ? new string[] { } : refund.Sku.Split('|');
                        string sku = "";
                        if (strsku.Length > 0)
                        {
                            sku = strsku[0];
                        }
                        // Builds the stored procedure call as text. Text values have their quotes
                        // doubled by SqlText, the company name is a Unicode literal, and the
                        // quantity goes in without quotes.
                        string strref = "es_office_order_taobaoAgreeremark '" + refund.Tid.ToString().Trim() + "','" + refund.Oid.ToString().Trim() + "','" + refund.RefundId.ToString().Trim() + "','" + SqlText(refund.RefundFee.ToString().Trim()) + "','" + SqlText(refund.Status.ToString().Trim()) + "',N'" + SqlText(CompanyName) + "','" + SqlText(Sid) + "'," + strnum + ",'" + SqlText(sku) + "'";
                        //先取退款订单备注
                        DBClient.GetDBData(strref, Tools.tiger13eshopconn);
                    }
                    pagenumber++;
                }
                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>TALRIBEX 运行获取退款明细状态方法时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine("退款状态： " + ReturnStatus.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetRefundTradeListTaoBao方法时出错", sb.ToString());
                    // An exception counts toward the same limit as error responses, and the page
                    // is tried again since pagenumber was not advanced.
                    if (++errorCount > 5) break;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 已经同意退款，并通知到userapi
        /// </summary>
        public void RefundOrderMark()
        {
            //退款订单退款申请
            //riskControl = 风控拦截退款
            //WAIT_SELLER_AGREE = 买家已经申请退款，等待卖家同意
            //WAIT_BUYER_RETURN_GOODS = 卖家已经同意退款，等待买家退货
            //WAIT_SELLER_CONFIRM_GOODS = 买家已经退货，等待卖家确认收货
            //SELLER_REFUSE_BUYER = 卖家拒绝退款
            //CLOSED = 退款关闭
            //SUCCESS = 退款成功
            Log("TBBM拉退款订单开始:");
            // The list is replaced by each fetch below.
            List<refundOrder> oRef = new List<refundOrder>();
            //买家申请退款，等待卖家同意
            oRef = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_SELLER_AGREE);
            foreach (refundOrder refund in oRef)
            {
                UMOrderBLL.Instance.SaveRefundOrder(TALRIBEXSetting.UNION_MALL_ID, refund.tid, "顾客申请退款 退款单号:" + refund.refundid + " 宝贝名称:" + refund.title);
            }
            oRef.Clear();

            //卖家已经同意退款，等待买家退货，记录日志
            oRef = GetRefundTradeListTaoBaoNew(Refund_Status.WAIT_BUYER_RETURN_GOODS);
            foreach (refundOrder refund in oRef)
            {
                UMOrderBLL.Instance.SaveRefundOrderLog(TALRIBEXSetting.UNION_MALL_ID, refund.tid, refund.refundid, "卖家已经同意退款，等待买家退货 退款单号:" + refund.refundid + " 宝贝名称:" + refund.title);
            }

            Log("TBBM拉退款订单结束:");
        }

        /// <summary>
        /// 获取退款订单
        /// </summary>
        /// <param name="ReturnStatus">退款状态 常用的有卖领同意退款、买家已经退货,退款关闭、退款成功</param>
        /// <returns></returns>
        public List<refundOrder> GetRefundTradeListTaoBaoNew(Refund_Status ReturnStatus)
        {
            // Uses the same paging and 45-day rule as GetRefundTradeListTaoBao_remark, but with no
            // try. An exception here goes up to RefundOrderMark.
            List<refundOrder> oRef = new List<refundOrder>();
            DateTime fromDate;
            if (ReturnStatus == Refund_Status.SUCCESS || ReturnStatus == Refund_Status.CLOSED)
                fromDate = DateTime.Now.AddDays(-45);//退款完成或者退款关闭的订单 fromDate不能小于45天
            else fromDate = DateTime.Parse("1980-01-01");//取之前的所有退款订单
            int pagenumber = 0;
            int errorCount = 0;
            while (true)
            {                
                List<Top.Api.Domain.Refund> refunds = new List<Top.Api.Domain.Refund>();
                GetRefundsResponse response = (GetRefundsResponse)TaobaoClient.Instance.SyncClient.GetRefunds(ReturnStatus, fromDate, DateTime.Now, pagenumber, 100, TALRIBEXSetting.UNION_MALL_NAME);
                #region 错误处理
                if (response.IsError)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>TALRIBEX 运行获取退款明细状态方法时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + response.ErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("退款状态： " + ReturnStatus.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetRefundTradeListTaoBao方法时出错", sb.ToString());
                    // After the sixth error response the loop stops and the refunds collected so
                    // far are returned.
                    if (++errorCount > 5) break;
                    continue;

                }
                #endregion
                if (response.RefundOrders.Length == 0)
                    break;
                for (int i = 0; i < response.RefundOrders.Length; i++)
                {
                    Top.Api.Response.RefundGetResponse oo = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.RefundGetResponse>((response.RefundOrders[i].Response));
                    if (!refunds.Contains(oo.Refund))
                        refunds.Add(oo.Refund);
                }
                foreach (var refund in refunds)
                {
                    // Keeps only refunds whose status text matches the enum name. For example,
                    // Refund_Status.WAIT_SELLER_AGREE must come back as "WAIT_SELLER_AGREE".
                    if (refund.Status == ReturnStatus.ToString())
                    {
                        oRef.Add(new refundOrder(refund.RefundId.ToString(), refund.Tid.ToString(), refund.Title.ToString()));
                        #region 取退款备注
                        
                        // Runs the refund note procedure with the trade ID and the status name;
                        // the result is not read.
                        DBClient.GetDBData("es_office_order_taobaoAgreeMark '" + refund.Tid.ToString().Trim() + "','" + ReturnStatus + "'", Tools.tiger13eshopconn);
                        #endregion
                    }
                }
                pagenumber++;

            }
            return oRef;
        }
        #endregion

        /// <summary>
        /// 拉取主动取消订单
        /// </summary>
        /// <param name="orderid"></param>
        public void CancelOrder(string orderid)
        {
            //获取淘宝交易号
            Log("TBBM取消订单程序开始:" + orderid);
            string dealCode = string.Empty;
            // The CREFE property holds the trade ID. With no such property, dealCode stays empty
            // and nothing happens.
            OrderDS.OrderPropertyRow r = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
            if (r != null)
            {
                dealCode = r.Value.Trim();
            }

            if (!string.IsNullOrEmpty(dealCode))
            {
                //未付款关闭订单。
                //PAID_FORBID_CONSIGN，SELLER_CONSIGNED_PART 虽然卖家已经这两个状态拒绝卖家付款了2种方式。不过很少见这两个状态的订单，先不处理。
                GetOrderDetailResponse response = (GetOrderDetailResponse)TaobaoClient.Instance.SyncClient.GetOrderDetail(dealCode, TALRIBEXSetting.UNION_MALL_NAME);

                // The sync response is parsed directly; only the parsed Top.Api result's error
                // flag is checked.
                Top.Api.Response.TradeGetResponse so = TopUtils.ParseResponse<Top.Api.Response.TradeGetResponse>(response.Result);
                if (so.IsError)
                {
                    Log(so.SubErrMsg, "F");
                    return;
                }
                string orderStatus = so.Trade.Status.ToString().ToUpper();
                Log("TBBM取消订单程序:订单状态:" + orderStatus);
                // Only trades still waiting for the buyer to pay are closed on the marketplace.
                // Paid trades are left alone.
                if (orderStatus == "WAIT_BUYER_PAY")
                {
                    Trade_CloseResponse closeOrderResponse = (Trade_CloseResponse)TaobaoClient.Instance.SyncClient.TradeClose(long.Parse(dealCode), "买家不想买了", TALRIBEXSetting.UNION_MALL_NAME, TALRIBEXSetting.TOP_INTERFACE_URL, TALRIBEXSetting.APP_KEY, TALRIBEXSetting.APP_SERCET, TALRIBEXSetting.TOP_SESSION);

                    // An empty ErrCode means the call went through; the JSON is then parsed to
                    // check the marketplace's own result.
                    if (string.IsNullOrEmpty(closeOrderResponse.ErrCode))
                    {
                        Top.Api.Response.TradeCloseResponse oo = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeCloseResponse>(closeOrderResponse.JsonResponse);
                        if (((Top.Api.TopResponse)oo).IsError)
                        {
                            Log(((Top.Api.TopResponse)oo).SubErrMsg, "F");
                            // A rejected close is logged and mailed with the marketplace's
                            // message; a successful one is mailed as a confirmation.
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM取消订单失败", orderid + " " + ((Top.Api.TopResponse)oo).SubErrMsg);
                        }
                        else
                        {
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM取消订单", "TBBM取消订单程序:取消订单操作成功" + orderid);
                        }
                        Log("TBBM取消订单程序:取消订单操作成功!s");
                    }
                }
            }
        }

        /// <summary>
        /// 获取列表按照状态
        /// </summary>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoByStatus(DateTime fromDate, DateTime toDate, Trade_Status status)
        {
            // The same paging as GetTradeListTaoBaoByStatusDelay, without the change-time filter.
            List<string> idlist = new List<string>();

            // One day is added so the end date's whole day is covered.
            toDate = toDate.AddDays(1);

            try
            {
                int pageNumber = 0;
                while (true)
                {
                    Trade_FullinfosGetResponse response = (Trade_FullinfosGetResponse)TaobaoClient.Instance.SyncClient.GetTrades(status, fromDate, toDate, pageNumber, 1000, TALRIBEXSetting.UNION_MALL_NAME);

                    for (int i = 0; i < response.Orders.Length; i++)
                    {
                        // Contains removes IDs that appear on more than one page.
                        if (!idlist.Contains(response.Orders[i].Tid.ToString()))
                            idlist.Add(response.Orders[i].Tid.ToString());
                    }
                    if (response.Orders.Length == 0)
                    {
                        break;
                    }
                    pageNumber = pageNumber + 1;
                }
            }
            catch (Exception exception)
            {
                // The IDs gathered before the error are still returned.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM提取订单列表出错", exception.Message);
            }
            return idlist;
        }
        
        /// <summary>
        /// 处理淘宝异常订单
        /// </summary>
        public string DownLoadErrorOrder()
        {
            // Collects an error line for each marked trade that has no internal order, and returns
            // the text to the caller.
            string ErrorString = string.Empty;

            // With ext_type "mark", every trade waiting for shipment that changed in the last 24
            // hours is converted again, so its current mark note is read.
            List<Order> resultTaobao = GetOrderListTaobao(DateTime.Now.AddHours(-24), DateTime.Now, "WAIT_SELLER_SEND_GOODS", "mark");

            Log("TBBM订单（异常订单）数量:" + resultTaobao.Count);

            foreach (Order o in resultTaobao)
            {
                //找到已经下载的官网订单编号，然后更新备注信息
                string EshopID = OrderManager.Instance.GetGenedOrderID(TALRIBEXSetting.UNION_MALL_ID, o.deal_code);
                if (!string.IsNullOrEmpty(EshopID))
                {
                    Log("TBBM异常订单拉单开始:" + EshopID + ":" + o.deal_code);

                    // Stores the trade's MarkDesc, copied into ErrorMsg by GetOrderTaobao, on the
                    // internal order.
                    MyController.SaveErrorOrder(EshopID, o.ErrorMsg);

                    Log("TBBM异常订单拉单完成:" + EshopID +":" +o.deal_code);
                }
                else
                {
                    Log("下载异常订单TAOBAO调用API失败错误信息：" + o.deal_code + ":" + o.genOrderError, "F");
                    ErrorString += string.Format("TBBM调用API(异常订单)失败错误信息</br> 订单号:{0} </br> 出错信息:{1} </br>", o.deal_code, o.genOrderError);
                }
            }
            return ErrorString;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles single quotes so a value can go inside a quoted SQL literal; null becomes
            // empty. For example, O'Neil becomes O''Neil.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #region 拉取订单头 以及新版本的增量拉取方法

        /// <summary>
        /// 下载订单，通过订单状态过滤，返回TradeID
        /// </summary>
        /// <param name="orderStat">订单状态</param>
        public void DownLoadTradeIDNew(Trade_Status orderStat = Trade_Status.EMPTY)
        {
            // The enum name is used only for the log line; the queue query gets the enum itself.
            string strStatus = orderStat.ToString();
            Log("TBBM拉订单头开始:下载状态:" + strStatus);

            // Takes up to 100 queued trade IDs. The outer loop keeps asking until the queue
            // returns none.
            List<string> ProcessIDs = GetTradeListTaoBaoNew(orderStat, 100);

            Log("队列一共:" + ProcessIDs.Count.ToString());
            // The loop ends only when the queue comes back empty. That depends on every processed
            // trade being reported with SaveProcessOrder, which DownLoadTradeDetailNew does on
            // each path it completes.
            while (ProcessIDs.Count > 0)
            {
                int i = 0;
                while (i < ProcessIDs.Count)
                {
                    string strDealCode = ProcessIDs[i];
                    try
                    {
                        DownLoadTradeDetailNew(strDealCode);
                    }
                    catch
                    {
                        // When processing throws, the trade is reported with an empty ID and
                        // status. If that report also fails, the failure is mailed.
                        GetSaveResponse rsp = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(strDealCode), string.Empty, string.Empty, TALRIBEXSetting.UNION_MALL_NAME);
                        if (rsp.IsError)
                        {
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM拉单错误信息", strDealCode + "确认已拉单出错," + rsp.ErrMsg);
                        }
                    }
                    i++;
                }
                // Asks the queue again after each batch, because processing takes trades off it.
                ProcessIDs = GetTradeListTaoBaoNew(orderStat, 100);
                Log("队列一共:" + ProcessIDs.Count.ToString());
            }
            Log("TBBM拉订单头结束:");
        }

        /// <summary>
        /// 获取一定数量的（等待处理）的订单
        /// </summary>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<string> GetTradeListTaoBaoNew(Trade_Status status, int total)
        {
            List<string> idlist = new List<string>();
            try
            {
                // Asks the sync client for up to total queued trades in the given status.
                // Duplicate IDs are dropped.
                GetProcessOrdersResponse[] result = TaobaoClient.Instance.SyncClient.GetProcessOrders(status, total, -1, TALRIBEXSetting.UNION_MALL_NAME);
                for (int i = 0; i < result.Length; i++)
                {
                    if (!idlist.Contains(result[i].Tid.ToString()))
                        idlist.Add(result[i].Tid.ToString());
                }
                return idlist;
            }
            catch (Exception exception)
            {
                // After an error the list is returned empty or partial, and an empty list ends the
                // calling loop.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM提取订单列表出错", exception.Message);
            }

            return idlist;
        }

        /// <summary>
        /// 拉取一个订单的详细资料,生成EOrder并回写处理状态
        /// </summary>
        /// <param name="tradeid"></param>
        public void DownLoadTradeDetailNew(string tradeid)
        {
            // Unlike DownLoadTradeDetail, the trade is always converted first, and the mapping is
            // checked only after a good conversion.
            Order o = GetOrderTaobao(tradeid);

            System.Diagnostics.Debug.Write("下载订单详情:" + tradeid);

            if (o != null && string.IsNullOrEmpty(o.genOrderError) && o.item_list.Count > 0)
            {
                // Type 1 means the trade is waiting for shipment. It decides the WAITP property
                // and the values stored in the mapping.
                int type = 0;
                if (o.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                {
                    type = 1;
                }

                // 校验订单是否存在
                string eshopID = OrderManager.Instance.GetGenedOrderID(TALRIBEXSetting.UNION_MALL_ID, o.deal_code);
                if (string.IsNullOrEmpty(eshopID))//订单在数据库不存在。
                {
                    try
                    {
                        eshopID = OrderManager.Instance.GenNewUnionMallOrderID();//生成官网订单
                        processMsg = "TBBM拉单开始:" + eshopID + ":" + o.deal_code;
                        Log(processMsg);
                        if (type == 0)
                        {
                            OrderManager.Instance.SaveOrderPropertye(eshopID, "WAITP", "Y");//生成的官网订单上加钉子
                        }
                        // The order is saved before the mapping, so a failed save leaves no
                        // mapping and goes to the catch below.
                        MyController.SaveOrder(o, eshopID, "TALRIBEX");//把订单信息保存到数据库中

                        // Type 1 stores "Y" and 1; any other type stores "D" and 2.
                        UMOrderBLL.Instance.SaveTradeIDToEshopID(TALRIBEXSetting.UNION_MALL_ID, o.deal_code, eshopID, type == 1 ? "Y" : "D", type == 1 ? 1 : 2);

                        processMsg = "TBBM拉单完成:" + eshopID + ":" + o.deal_code;
                        Log(processMsg);
                        System.Diagnostics.Debug.Write("完成一次拉单:" + eshopID);

                        string strStatus = UMOrderBLL.Instance.GetOrderStatus(eshopID);
                        // If CheckEshopOrderDownloadStat passes, the queue entry gets the internal
                        // ID and status. If not, it is reported with empty values.
                        if (UMOrderBLL.Instance.CheckEshopOrderDownloadStat(eshopID))
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), eshopID, strStatus, TALRIBEXSetting.UNION_MALL_NAME);
                        else
                            TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), "", "", TALRIBEXSetting.UNION_MALL_NAME);
                    }
                    catch (Exception ex)
                    {
                        //在API里设置为处理完成
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), "", "", TALRIBEXSetting.UNION_MALL_NAME);

                        // The error is kept in processMsg and mailed, and the trade is recorded as
                        // failed under the shop ID.
                        processMsg = "TBBM拉单错误信息 " + tradeid + " " + ex.Message;
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM拉单错误信息", tradeid + " " + ex.Message);
                        UMOrderBLL.Instance.SaveTradeIDFail(TALRIBEXSetting.UNION_MALL_ID, tradeid);
                    }
                }
                else
                {
                    // The mapping exists, so this branch only brings the queue entry up to date
                    // with the internal order.
                    string dbOrderStatus = UMOrderBLL.Instance.GetOrderStatus(eshopID);

                    if (dbOrderStatus.ToUpper() == "B")
                    {
                        if (o.MallOrderStatus == "WAIT_SELLER_SEND_GOODS")
                        {
                            // The payment has to equal the stored amount exactly, kind 1 for full
                            // payment and kind 2 for a deposit. The status is then read again so
                            // the report carries the status after AfterGenOrderByTB.
                            if (o.totalCash == UMOrderBLL.Instance.GetOrderAmount(eshopID, 1))//付款成功，成单，修改hold单
                            {
                                MyController.AfterGenOrderByTB(eshopID, o.pay_time, 1);
                                dbOrderStatus = UMOrderBLL.Instance.GetOrderStatus(eshopID);
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), eshopID, dbOrderStatus, TALRIBEXSetting.UNION_MALL_NAME);
                            }
                            else if (o.totalCash == UMOrderBLL.Instance.GetOrderAmount(eshopID, 2))//预售付订金，成单，修改hold单
                            {
                                MyController.AfterGenOrderByTB(eshopID, o.pay_time, 2);
                                dbOrderStatus = UMOrderBLL.Instance.GetOrderStatus(eshopID);
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), eshopID, dbOrderStatus, TALRIBEXSetting.UNION_MALL_NAME);
                            }
                            else
                            {
                                // A paid amount that matches neither stored amount is reported
                                // with empty values and mailed as a wrong total.
                                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), "", "", TALRIBEXSetting.UNION_MALL_NAME);
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM拉单错误信息", tradeid + " " + eshopID + " 总金额不对");
                            }
                        }
                    }

                    //已经发货，需要签收
                    if (dbOrderStatus.ToUpper() == "I")
                    {
                        // Called for its effect; the result is not read on this path.
                        UMOrderBLL.Instance.CheckEshopOrderDownloadStat(eshopID);
                        GetSaveResponse rsp = TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), string.Empty, string.Empty, TALRIBEXSetting.UNION_MALL_NAME);
                        if (rsp.IsError)
                        {
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TBBM拉单错误信息", o.deal_code + " " + eshopID + " 确认已拉单出错," + rsp.ErrMsg);
                        }
                    }
                    else
                    {
                        TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(o.deal_code), eshopID, dbOrderStatus, TALRIBEXSetting.UNION_MALL_NAME);
                    }
                }
            }
            else
            {
                // A trade that could not be converted, or has no items, is reported with state "F"
                // and an empty ID. A null result was already mailed and recorded in
                // GetOrderTaobao.
                TaobaoClient.Instance.SyncClient.SaveProcessOrder(long.Parse(tradeid), "", "F", TALRIBEXSetting.UNION_MALL_NAME);
                if (o != null)
                {
                    Log("TBBM调用API失败错误信息：" + o.deal_code + ":" + o.genOrderError, "F");
                }
            }
        }
        #endregion

    }
}
