/*
 * Synchronizes orders between the Dangdang marketplace API and the internal order system. It pages
 * through order lists by status, fetches each order's detail XML and parses it into an Order, and
 * saves new paid orders under freshly generated internal ids. A scheduled pass through Download
 * imports orders waiting for shipment, then handles orders cancelled in the last three days by
 * placing holds or sending mail. Completed works in the other direction: it reloads an order by
 * its internal id, writes a GBK shipment XML file with the courier data, and uploads it. The CANCL
 * order property keeps a cancellation from being mailed or held twice, and most failures are
 * logged and reported through the HTML mail built in SendMail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnionMallSync.Properties;
using UnionMallBll;
using System.Collections;
using System.Xml;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
using Tiger.Common;


namespace UnionMallSync.DangDang
{
    /// <summary>
    /// 当当网订单处理类
    /// </summary>
    public class DangdangOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Set by Download on each pass. It is true only between 12:00:00 and 12:17:00 local time,
        /// and importOrder mails orders with a missing pay time only while it is true, so those
        /// reports go out in that window rather than on every pass.
        /// </summary>
        private bool badorder = false;
        /// <summary>
        /// Backing field for MyController, created on first use.
        /// </summary>
        private OrderController myController;

        #region interface - ISyncOrder

        public void  SaveOrder()
        {
        }

        /// <summary>
        /// Runs one sync pass. The time window is evaluated first so badorder is current for this
        /// pass; for example, a run at 12:05 sets it true and a run at 12:20 sets it false. New
        /// orders are imported before cancellations are processed.
        /// </summary>
        public void Download()
        {
            // Both bounds are exclusive, so a run at exactly 12:00:00 or exactly 12:17:00 leaves
            // badorder false.
            if (DateTime.Now.TimeOfDay > TimeSpan.Parse("12:00:00") && DateTime.Now.TimeOfDay < TimeSpan.Parse("12:17:00"))
                badorder = true;
            else
                badorder = false;

            importOrder();
            CancelOrder();
        }
        public void Completed(string OrderID)
        {
            // Ids containing RGIO are skipped. Any other id goes through CreateSendGoods, and when
            // that returns an empty path (order not in status 101, or no detail returned),
            // SendGoods does nothing.
            if(!OrderID.Contains("RGIO"))
                SendGoods(CreateSendGoods(OrderID));
        }

        /// <summary>
        /// 补发等已经确认付款的订单
        /// </summary>
        public void ReCompleted(string order)
        {
            // Walks every platform order in status 101. Only orders that already have an internal
            // order whose header status is Y (compared case-insensitively) are resent through
            // Completed; orders never imported, or with any other status, are passed over.
            Log("重发订单开始");
            List<Order> orderlist = GetOrderList("101");//等待发货
            Log("共:" + orderlist.Count.ToString());
            foreach (Order dealorder in orderlist)
            {
                // Maps the platform order code to the internal id generated at import; an empty
                // result means the order was never imported.
                string orderid = OrderManager.Instance.GetGenedOrderID(DangdangSetting.UNION_MALL_ID, dealorder.deal_code);
                if (!string.IsNullOrEmpty(orderid))
                {
                    OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(orderid);
                    // dt.Count is checked first so that dt[0] is only read when a header row
                    // exists.
                    if (dt.Count > 0 && dt[0].Status.ToUpper() == "Y")
                    {
                        Completed(orderid);
                        Log("订单:" + orderid);
                    }


                }

            }
            Log("重发订单结束");
        }


        public void Cancel()
        {
        }
        public void Cancel(string orderid)
        {
        }

        public void Refund()
        {
        }

        public void ClearSendGood()
        {
        }

        public void GotAPayment(string OrderID)
        {
        }
        public void VerifyOrder(string OrderID)
        {
            // The argument's first 16 characters must be the internal id, followed by an
            // underscore and the platform order id; GetOrderStat splits it that way.
            GetOrderStat(OrderID);
        }

        #endregion

        /// <summary>
        /// Created lazily on first access and then reused for the lifetime of this instance.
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

        public void CancelOrder()
        {
            // Asks for status -100 orders with a last-modify start date three days back, sending
            // only the date part; a run on the 10th at 09:00 asks from the 7th.
            List<Order> orderlist = GetOrderList("-100",DateTime.Now.AddDays(-3));//返回取消状态订单
            foreach (Order dealorder in orderlist)
            {
                string orderid = OrderManager.Instance.GetGenedOrderID(DangdangSetting.UNION_MALL_ID, dealorder.deal_code);
                if (!string.IsNullOrEmpty(orderid))
                {

                    // OrderCancel is called for every matching imported order on every pass,
                    // before the CANCL check; only the mail and hold steps below are limited to
                    // once. A result of Y leads to mail, X leads to nothing further, and any other
                    // value leads to a hold.
                    string str = UMOrderBLL.Instance.OrderCancel(orderid);
                    // CANCL holds the time the cancellation was first handled; when it is present,
                    // nothing more is done for the order.
                    string record = UMOrderBLL.Instance.GetOrderProperty(orderid, "CANCL");
                    if (string.IsNullOrEmpty(record))
                    {
                        // Written before acting, so the next pass, which lists the same cancelled
                        // order again for up to three days, finds the record and skips it.
                        OrderManager.Instance.SaveOrderPropertye(orderid, "CANCL", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        if (str == "Y")
                        //发送邮件 取消的目前只已.未确认阶段和 配货阶段.发货阶段需要人工执行
                        {
                            StringBuilder buider = new StringBuilder();

                            // The HTML body carries the union mall id, the internal id and the
                            // platform order code, and it goes to the recipients resolved by the
                            // three GetEmailRole lookups.
                            buider.AppendLine("<span>" + DangdangSetting.UNION_MALL_ID + "订单取消:" + orderid);
                            buider.AppendLine("</br>");
                            buider.AppendLine(DangdangSetting.UNION_MALL_ID + "订单号:" + dealorder.deal_code);
                            buider.AppendLine("</br>");
                            buider.AppendLine("订单已发货，请马上撤件");
                            buider.AppendLine("</br>");
                            buider.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "C"), DangdangSetting.UNION_MALL_ID + "订单取消", buider.ToString());
                        }
                        else if (str != "X")//首次hold单
                        {
                            // HBACK records when the hold was placed, and the process log entry
                            // warns staff not to ship.
                            OrderManager.Instance.SaveOrderPropertye(orderid, "HBACK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderid, "HOLD单,客人取消订单,注意不要发货", "系统拉单", "Y");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 订单列表
        /// </summary>
        /// <returns></returns>
        public List<Order> GetDangDangOrder(string orderStatus)
        {
            Hashtable ht = new Hashtable();
            // The list holds only order codes; each is then fetched in full by GetOrderInfo, which
            // costs one API call per order.
            List<Order> orderlist = GetOrderList(orderStatus);
            List<Order> revlist = new List<Order>();
            foreach (Order dealorder in orderlist)
            {
                Order tem = new Order();
                tem = GetOrderInfo(dealorder.deal_code);
                // A null from GetOrderInfo (empty reply, Error node, or a shipped operation entry)
                // drops the order, so the result can be shorter than the listed count.
                if (tem != null)
                    revlist.Add(tem);
            }
            return revlist;
        }

        /// <summary>
        /// Returns the platform codes of waiting-for-shipment orders whose detail yields no pay
        /// time, neither from an operation entry nor from paymentDate.
        /// </summary>
        public List<string> checkorder()
        {
            List<Order> orderlist = GetDangDangOrder("101");//待发货
            List<string> revlist = new List<string>();
            foreach (Order o in orderlist)
            {
                if (o.pay_time == null)
                {
                    revlist.Add(o.deal_code);
                }

            }
            return revlist;

        }

        /// <summary>
        /// 强制手工拉单
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool ImportOrder(string ID)
        {
            // Manual counterpart of importOrder: it also accepts an order without a pay time by
            // stamping the current time, and it skips codes already in SucceedOrderList. Returns
            // false when the detail carries an error, has no items, or an exception occurs;
            // otherwise it returns true, including when the order was skipped or already imported.
            bool result = true;
            string orderstring = string.Empty;
            Order order = new Order();
            order = GetOrderInfo(ID);
            try
            {
                // SucceedOrderList is a static list on OrderController, shared by every caller in
                // the process; codes are added to it below when an internal id already exists.
                if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                {
                    
                   
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        string orderid = OrderManager.Instance.GetGenedOrderID(DangdangSetting.UNION_MALL_ID, order.deal_code);
                        if (string.IsNullOrEmpty(orderid))
                        {
                            if (order.pay_time == null)
                            {                                
                                // Uses local time in the same yyyy-MM-dd HH:mm:ss form as the
                                // other saved timestamps, so SaveOrder always receives a pay time.
                                order.pay_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            }

                            
                            orderid = OrderManager.Instance.GenNewUnionMallOrderID();
                            MyController.SaveOrder(order, orderid, DangdangSetting.UNION_MALL_ID);
                            // A nonzero CodPrice marks a cash-on-delivery order. The amount is
                            // kept as the CODPM property and written to the process log, so the
                            // amount to collect stays with the internal order.
                            if (order.CodPrice != 0)
                            {
                                OrderManager.Instance.SaveOrderPropertye(orderid, "CODPM", order.CodPrice.ToString());
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderid, "DANGDANG货到付款订单,金额:" + order.CodPrice.ToString(), "系统拉单", "Y");
                            }

                        }
                        else
                        {
                            OrderController.SucceedOrderList.Add(order.deal_code);
                        }
                    }
                    else
                    {
                        result = false;
                        orderstring += string.Format("DangDang调用API失败错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                        // The operator name comes from the account running the process; SendMail
                        // adds it again in the mail body.
                        orderstring = orderstring + "\n操作人:" + System.Environment.UserName;
                        SendMail("DangDang强制拉单失败", orderstring);
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                SendMail("DangDang强制拉单失败", "DangDang下单失败错误信息：" + order.deal_code + ":" + ex.Message + "\n操作人：" + System.Environment.UserName);
            }

            return result;

        }
        /// <summary>
        /// 待发货订单
        /// </summary>
        private void importOrder()
        {
            // Collects one entry per failing order during this run, so each mail sent below
            // carries every failure gathered so far, not only the current one.
            string orderstring = string.Empty;
            OrderManager.Instance.RemoveAllOrderCache();

            Log("DangDang拉单程序开始:");
            List<Order> orderlist = GetDangDangOrder("101");//待发货
            Log("DangDang订单（等待卖家发货）数量:" + orderlist.Count);
            foreach (Order dealorder in orderlist)
            {
                try
                {
                    // Unlike ImportOrder, an order with no pay time is skipped and retried on a
                    // later run instead of being stamped with the current time. Mail for it goes
                    // out only while badorder is set.
                    if (dealorder.pay_time == null)
                    {
                        Log("DangDang付款时间为空:" + dealorder.deal_code + ":" + dealorder.genOrderError, "");
                        orderstring += string.Format("DangDang付款时间为空：{0}:{1}<br>", dealorder.deal_code, dealorder.genOrderError);

                        if (badorder)
                            SendMail("DangDang单个拉单失败", orderstring);
                        continue;
                    }


                    if (string.IsNullOrEmpty(dealorder.genOrderError) && dealorder.item_list.Count > 0)
                    {
                        // An existing internal id means an earlier run already imported this
                        // order; the code is then added to SucceedOrderList instead of being saved
                        // again.
                        string orderid = OrderManager.Instance.GetGenedOrderID(DangdangSetting.UNION_MALL_ID, dealorder.deal_code);
                        if (string.IsNullOrEmpty(orderid))
                        {
                            // A new internal id is generated only when the lookup above returned
                            // nothing.
                            orderid = OrderManager.Instance.GenNewUnionMallOrderID();
                            Log("DangDang拉单开始:" + orderid + ":" + dealorder.deal_code);
                            MyController.SaveOrder(dealorder, orderid, DangdangSetting.UNION_MALL_ID);
                            if (dealorder.CodPrice != 0)
                            {
                                OrderManager.Instance.SaveOrderPropertye(orderid, "CODPM", dealorder.CodPrice.ToString());
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderid, "DANGDANG货到付款订单,金额:" + dealorder.CodPrice.ToString(), "系统拉单", "Y");
                            }

                            Log("DangDang拉单完成:" + orderid + ":" + dealorder.deal_code);
                            
                        }
                        else
                        {
                            OrderController.SucceedOrderList.Add(dealorder.deal_code);
                        }
                    }
                    else
                    {
                        Log("DangDang调用API失败错误信息：" + dealorder.deal_code + ":" + dealorder.genOrderError, "F");
                        orderstring += string.Format("DangDang调用API失败错误信息：{0}:{1}<br>", dealorder.deal_code, dealorder.genOrderError);

                        SendMail("DangDang拉单失败", orderstring);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are caught per order, so one failing order does not stop the rest
                    // of the list.
                    Log("DangDang拉单失败错误信息：" + dealorder.deal_code + ":" + ex.Message, "F");
                    SendMail("DangDang拉单失败", "DangDang下单失败错误信息：" + dealorder.deal_code + ":" + ex.Message);
                }
            }
            Log("DangDang拉单程序结束:");
        }

        /// <summary>
        /// 查询指定状态的订单
        /// </summary>
        /// <param name="orderStatus"></param>
        /// <returns></returns>
        private List<Order> GetOrderList(string orderStatus)
        {

            // The first request, with only the status filter, is used just to read
            // totalInfo/pageTotal, and its orders are not kept. Every page from 1 to that total is
            // then requested with p set. Without a pageTotal node one page is read; with pageTotal
            // 0 the loop does not run and the list is empty.
            List<Order> orderlist = new List<Order>();
            IDictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("os", orderStatus);
            string ordersXML = DangdangAPI.Instance.apiclick("dangdang.orders.list.get", dict, null);
            int totleNode = 0;
            XmlNode root = Tools.Instance.GetXmlRoot(ordersXML);
            if (root.SelectSingleNode("totalInfo").SelectSingleNode("pageTotal") != null)
                totleNode = int.Parse(root.SelectSingleNode("totalInfo").SelectSingleNode("pageTotal").InnerText.ToString());
            else
                totleNode = 1;
            // For example, a pageTotal of 3 issues requests for p=1, 2 and 3, each with a freshly
            // built parameter dictionary.
            for (int p = 1; p <= totleNode; p++)
            {
                dict = new Dictionary<string, string>();
                dict.Add("os", orderStatus);
                dict.Add("p", p.ToString());
                ordersXML = DangdangAPI.Instance.apiclick("dangdang.orders.list.get", dict, null);

                root = Tools.Instance.GetXmlRoot(ordersXML);
                XmlNode orderlistnode = root.SelectSingleNode("OrdersList");
                // A page without an OrderInfo node adds nothing; each OrderInfo contributes an
                // Order that carries only its orderID as deal_code.
                if (orderlistnode.SelectSingleNode("OrderInfo") != null)
                {
                    foreach (XmlNode on in orderlistnode.SelectNodes("OrderInfo"))
                    {
                        Order dangdangcus = new Order();
                        dangdangcus.deal_code = on.SelectSingleNode("orderID").InnerText.ToString();
                        orderlist.Add(dangdangcus);
                    }
                }
            }
            return orderlist;
        }
        /// <summary>
        /// Same paging as the status-only overload, with lastModifyTime_start added to both the
        /// count request and every page request; only the date part is sent.
        /// </summary>
        private List<Order> GetOrderList(string orderStatus, DateTime lastModify)
        {

            List<Order> orderlist = new List<Order>();
            IDictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("lastModifyTime_start",lastModify.ToString("yyyy-MM-dd"));
            dict.Add("os", orderStatus);
            string ordersXML = DangdangAPI.Instance.apiclick("dangdang.orders.list.get", dict, null);
            int totleNode = 0;
            XmlNode root = Tools.Instance.GetXmlRoot(ordersXML);
            if (root.SelectSingleNode("totalInfo").SelectSingleNode("pageTotal") != null)
                totleNode = int.Parse(root.SelectSingleNode("totalInfo").SelectSingleNode("pageTotal").InnerText.ToString());
            else
                totleNode = 1;
            for (int p = 1; p <= totleNode; p++)
            {
                dict = new Dictionary<string, string>();
                dict.Add("lastModifyTime_start", lastModify.ToString("yyyy-MM-dd"));
                dict.Add("os", orderStatus);
                dict.Add("p", p.ToString());
                ordersXML = DangdangAPI.Instance.apiclick("dangdang.orders.list.get", dict, null);

                root = Tools.Instance.GetXmlRoot(ordersXML);
                XmlNode orderlistnode = root.SelectSingleNode("OrdersList");
                if (orderlistnode.SelectSingleNode("OrderInfo") != null)
                {
                    foreach (XmlNode on in orderlistnode.SelectNodes("OrderInfo"))
                    {
                        Order dangdangcus = new Order();
                        dangdangcus.deal_code = on.SelectSingleNode("orderID").InnerText.ToString();
                        orderlist.Add(dangdangcus);
                    }
                }
            }
            return orderlist;
        }
        /// <summary>
        /// 获取订单详细
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public Order GetOrderInfo(string orderID)
        {
            // Accepts either a platform order code or an internal id. Any id containing GIO, in
            // any letter case, is treated as internal and translated back to the platform code
            // first, and needNew then turns on courier data and suppresses the balancing line
            // below. Returns null on an empty reply, an Error node, or any operation entry reading
            // 商家已发货.
            string newordertatus = string.Empty;
            bool needNew = false;
            if (orderID.ToUpper().Contains("GIO"))
            {
                needNew = true;
                newordertatus = orderID;
                orderID = MyController.GetUnionMallOrderID(orderID);
            }

            IDictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("o", orderID);
            // One detail call per order; an empty reply is logged and turned into null.
            string orderString = DangdangAPI.Instance.apiclick("dangdang.order.details.get", dict, null);
            if (string.IsNullOrEmpty(orderString))
            {
                Log("DangDang拉单出错:" + orderID, "F");
                return null;
            }

            Order dealorder = new Order();

            XmlNode order = Tools.Instance.GetXmlRoot(orderString);

            if (order.SelectSingleNode("Error") != null)
            {
                // The error code and description are only logged; the caller sees just null.
                string operCode = order.SelectSingleNode("Error").SelectSingleNode("operCode").InnerText;
                string operation = order.SelectSingleNode("Error").SelectSingleNode("operation").InnerText;
                Log("DangDang拉单出错:" + orderID + " 错误码:" + operCode + ",错误描述:" + operation, "F");
                return null;
            }
            //基本信息

            dealorder.deal_code = order.SelectSingleNode("orderID").InnerText;
            dealorder.MallOrderStatus = order.SelectSingleNode("orderState").InnerText;
            // Operation entries are read in document order, so when several match, the last 顾客已付款
            // or 商家或者系统审核通过 entry sets pay_time. The first 商家已发货 entry discards the whole order,
            // which keeps shipped orders out of imports and out of CreateSendGoods.
            foreach (XmlNode on in order.SelectNodes("OrderOperateList"))
            {
                foreach (XmlNode n in on.SelectNodes("OperateInfo"))
                {
                    string name = n.SelectSingleNode("operateDetails").InnerText;
                    if (n.SelectSingleNode("operateDetails").InnerText == "顾客下单")
                    {
                        dealorder.create_time = n.SelectSingleNode("operateTime").InnerText;

                    }
                    if (n.SelectSingleNode("operateDetails").InnerText == "顾客已付款" || n.SelectSingleNode("operateDetails").InnerText == "商家或者系统审核通过")
                    {
                        dealorder.pay_time = n.SelectSingleNode("operateTime").InnerText;
                    }
                    if (n.SelectSingleNode("operateDetails").InnerText == "商家已发货")
                        return null;
                }
            }

            // Falls back to paymentDate only when no operation entry gave a pay time; a blank
            // paymentDate leaves pay_time null, which importOrder treats as unpaid.
            if (dealorder.pay_time == null)
            {
                string paytime = order.SelectSingleNode("paymentDate").InnerText;
                if (!string.IsNullOrEmpty(paytime.Trim()))
                {
                    dealorder.pay_time = paytime;
                }
            }

            // The create time falls back to the pay time and stays null only if both are missing.
            if (dealorder.create_time == null)
            {
                dealorder.create_time = dealorder.pay_time;
            }

            //买家给卖家留言和卖家给买家留言
            dealorder.buyerRemark = order.SelectSingleNode("message").InnerText;
            // The remark is appended directly to the message, with no separator.
            dealorder.buyerRemark += order.SelectSingleNode("remark").InnerText;
            // totalCash is the sum of goodsMoney, giftCardMoney, accountBalance, giftCertMoney and
            // activityDeductAmount; for example, 200 + 30 + 0 + 20 + 0 = 250. Postage goes
            // separately into freight and is not included.
            dealorder.totalCash = decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("goodsMoney").InnerText);
            dealorder.totalCash += decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("giftCardMoney").InnerText);
            dealorder.totalCash += decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("accountBalance").InnerText);
            dealorder.totalCash += decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("giftCertMoney").InnerText);

            dealorder.totalCash += decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("activityDeductAmount").InnerText);

            decimal couperDec = new decimal();
            // giftCertMoney is parsed a second time only to set usedcouper, which any positive
            // amount turns on.
            couperDec = decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("giftCertMoney").InnerText);//礼品卡
            if (couperDec > 0)
                dealorder.usedcouper = true;

            //礼品卡去折扣,促销,满减
            dealorder.cuponfee_nocalc = new decimal();
            // cuponfee_nocalc collects deductAmount plus promoDeductAmount, for example 15 + 5 =
            // 20, kept apart from totalCash.
            dealorder.cuponfee_nocalc += decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("deductAmount").InnerText);
            dealorder.cuponfee_nocalc += decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("promoDeductAmount").InnerText);


            dealorder.freight = decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("postage").InnerText);
            string payType = order.SelectSingleNode("buyerInfo").SelectSingleNode("buyerPayMode").InnerText;
            // Every order that is not cash on delivery gets this same fixed payment description;
            // the platform's own pay-mode text is kept only in Remark.
            dealorder.dealPayTypeDesc = "工商银行银行转账";
            dealorder.Remark = "当当订单 ----"+payType;
            // A pay mode containing 货到付款 marks cash on delivery. CodPrice is then goodsMoney
            // alone, without gift card, balance or deduction amounts, and the import code saves it
            // as CODPM.
            if (payType.Contains("货到付款"))
            {
                dealorder.DangdangCOD = true;
                dealorder.dealPayTypeDesc = "货到付款";
                dealorder.CodPrice = decimal.Parse(order.SelectSingleNode("buyerInfo").SelectSingleNode("goodsMoney").InnerText);
            }

            #region 收件人信息
            dealorder.buyer_name = order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("consigneeName").InnerText;
            // The consignee name fills both the buyer and the receiver fields.
            dealorder.receive_name = order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("consigneeName").InnerText;
            //省+市+区+街道地址+邮编
            string[] consigneeAddrString = order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("consigneeAddr").InnerText.Split('，');
            string consigneeAddr = order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("consigneeAddr").InnerText;
            // Remark accumulates the pay mode, then the send mode, then the send company, each
            // separated by two spaces.
            dealorder.Remark = dealorder.Remark + "  " + order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("sendGoodsMode").InnerText;
            if (order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("sendGoodsMode") != null)
            {
                dealorder.Remark = dealorder.Remark + "  " + order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("sendCompany").InnerText;
            }

            //东城区  北京市 市辖区
            //浦东新区   上海市 市辖区
            //雁塔吧 西安市   陕西省
            string areadistrict = string.Empty;
            string areacity = string.Empty;
            // The address is split on the full-width comma '，', and element 0 is not used. With
            // five or more parts, part 1 is the province, part 2 the city, part 3 the street (its
            // start gives the district) and the last part the postcode. For example,
            // 中国，甲省，乙市，丙区某路1号，100000 gives province 甲省, city 乙市 and district 丙区.
            if (consigneeAddrString.Length >= 5)
            {
                dealorder.province = consigneeAddrString[1].ToString();
                areacity = consigneeAddrString[2].ToString();

                dealorder.receive_addr = consigneeAddrString[3].ToString();
                dealorder.receive_postcode = consigneeAddrString[consigneeAddrString.Length - 1].ToString();
                // Takes ever longer prefixes of the street part and stops at the first one that
                // contains 区 or 县, so the district ends with that character.
                for (int z = 0; z < consigneeAddrString[3].Length; z++)
                {
                    areadistrict = consigneeAddrString[3].ToString().Substring(0, z);
                    if (areadistrict.Contains('区') || areadistrict.Contains('县'))
                    {
                        break;
                    }
                }
                dealorder.city = areacity;
                dealorder.district = areadistrict;

            }
            // With exactly four parts there is no separate city field: part 1 is the province,
            // part 2 the street and part 3 the postcode. The city becomes the street prefix up to
            // and including the first 市, so 乙市丙区某路 yields 乙市, and the district stays empty.
            if (consigneeAddrString.Length == 4)
            {


                dealorder.province = consigneeAddrString[1].ToString();

                dealorder.receive_addr = consigneeAddrString[2].ToString();

                dealorder.receive_postcode = consigneeAddrString[consigneeAddrString.Length - 1].ToString();

                for (int k = 0; k < consigneeAddrString[2].Length; k++)
                {
                    areacity = consigneeAddrString[2].ToString().Substring(0, k);
                    if (areacity.Contains('市'))
                    {
                        break;
                    }
                }

                dealorder.city = areacity;
            }
            // Only the five-part branch sets a district; with fewer than four parts, province,
            // city and district all stay unset.
            if (string.IsNullOrEmpty(dealorder.city))
                dealorder.city = dealorder.district;
            // After parsing, receive_addr is replaced by the full unsplit address, so the street
            // value assigned above is not what is kept.
            dealorder.receive_addr = consigneeAddr;

            dealorder.receive_tel = order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("consigneeTel").InnerText;
            dealorder.receive_mobile = order.SelectSingleNode("sendGoodsInfo").SelectSingleNode("consigneeMobileTel").InnerText;
            // buyer_uin is built from the mobile number, else the landline, else the platform
            // order code, each followed by a fixed suffix.
            if (!string.IsNullOrEmpty(dealorder.receive_mobile))
            {
                dealorder.buyer_uin = dealorder.receive_mobile + "@selbevo.example";
            }
            else if (!string.IsNullOrEmpty(dealorder.receive_tel))
            {
                dealorder.buyer_uin = dealorder.receive_tel + "@selbevo.example";
            }
            else
            {
                dealorder.buyer_uin = dealorder.deal_code + "@selbevo.example";
            }

            #endregion
            #region 订单货品
            // Each ItemInfo becomes an OrderItem. itemtatolPrice sums unitPrice × orderCount (two
            // at 120 and one at 60 give 300), and that sum is then compared with totalCash.
            XmlNode item = order.SelectSingleNode("ItemsList");

            decimal itemtatolPrice = new decimal();

            foreach (XmlNode on in item.SelectNodes("ItemInfo"))
            {
                string tradeName = on.SelectSingleNode("itemName").InnerText;
                string itemCode = on.SelectSingleNode("outerItemID").InnerText;//货号
                string dtitemCode = on.SelectSingleNode("itemID").InnerText;//货号当当的
                // When the seller's code (outerItemID) is empty, it is looked up through GetSkun
                // by the platform itemID; that lookup also returns empty when the platform has
                // none.
                if (string.IsNullOrEmpty(itemCode))
                    itemCode = GetSkun(dtitemCode);

                decimal itemPrice = decimal.Parse(on.SelectSingleNode("marketPrice").InnerText);

                decimal sellingPrice = decimal.Parse(on.SelectSingleNode("unitPrice").InnerText);
                int count = int.Parse(on.SelectSingleNode("orderCount").InnerText);

                dealorder.item_list.Add(new OrderItem(itemCode, itemPrice, sellingPrice, count, tradeName, dtitemCode));

                itemtatolPrice += (decimal)count * sellingPrice;
            }
            // If several receiptInfo nodes exist, the last one decides invoice_info. An empty
            // title or empty content means no invoice, and invo_title is set only when both are
            // present.
            foreach (XmlNode invoicenode in order.SelectNodes("receiptInfo"))
            {
                string invoicetxt = string.Empty; ;
                string invoicetitle = invoicenode.SelectSingleNode("receiptName").InnerText;
                string invoiceContent = invoicenode.SelectSingleNode("receiptDetails").InnerText;
                if (string.IsNullOrEmpty(invoicetitle) || string.IsNullOrEmpty(invoiceContent))
                {
                    dealorder.invoice_info = "不需要开具发票";
                }
                else
                {
                    invoicetxt = "需要开具发票  发票抬头：" + invoicetitle;
                    invoicetxt += "  发票内容：" + invoiceContent;

                    invoicetxt += "  ";
                    dealorder.invoice_info = invoicetxt;
                    dealorder.invo_title = invoicetitle;
                }
            }
            #endregion

            if (string.IsNullOrEmpty(dealorder.buyerRemark))
            {
                dealorder.buyerRemark = "";
            }
            // The balancing line is only added when the item total exceeds totalCash,
            // and never for lookups by an internal "GIO" id. Its price is totalCash minus the item
            // total, so it is negative: items 300, totalCash 250, freight 10 gives a line of -50
            // that brings the items down to the amount the platform reports as paid.
            if (itemtatolPrice - dealorder.totalCash > 0 && !needNew)
            {
                // Uses a fixed item code and quantity 1, with the negative difference passed as
                // both price arguments.
                dealorder.item_list.Add(new OrderItem("010069000010199", dealorder.totalCash - itemtatolPrice, dealorder.totalCash - itemtatolPrice, 1, "促销活动扣减"));
                // The remark states the deduction with two decimals, for example -50.00 in the
                // case described above.
                dealorder.buyerRemark += "   \n该订单参与促销扣减活动,扣减:" + (dealorder.totalCash - itemtatolPrice).ToString("f2");
            }
            // Courier data is looked up only for internal ids, in a chain where each step uses the
            // one before: express number, then carrier code from it, then carrier name, then the
            // carrier's service phone.
            if (needNew)
            {
                dealorder.express_Number = MyController.GetExpressNo(newordertatus);
                dealorder.express_Code = MyController.GetShipCodeDANGDANG(newordertatus, dealorder.express_Number);
                dealorder.express_Name = MyController.GetShipCompanyName_DANGDANG(dealorder.express_Code);
                dealorder.express_Tel = MyController.GetShipCompanyTel(dealorder.express_Name);//客服电话


            }
            // Lines still without a skun get 1, 11, 111 and so on in list order; two such lines
            // become 1 and 11, so each gets a distinct value.
            string skunumber = "1";
            foreach (OrderItem od in dealorder.item_list)
            {

                if (string.IsNullOrEmpty(od.skun))
                {
                    od.skun = skunumber;
                    skunumber += "1";
                }
            }
            return dealorder;
        }

        /// <summary>
        /// Uploads the file made by CreateSendGoods under the sendGoods file key; an empty path
        /// makes this a no-op. Success is judged only by the reply containing 操作成功, and any other
        /// reply, or an exception, is logged and mailed together with the reply text.
        /// </summary>
        private void SendGoods(string path)
        {
            string strXML = "";
            if (!string.IsNullOrEmpty(path))
            {
                Log("发货路径:" + path);
                try
                {
                    IDictionary<string, string> dict = new Dictionary<string,string>();

                    IDictionary<string, DANGDANGFiles> files = new Dictionary<string, DANGDANGFiles>();
                        files.Add("sendGoods", new DANGDANGFiles(path)); //xml report file
                    strXML = DangdangAPI.Instance.apiclick("dangdang.order.goods.send", dict, files); //submit to server
                    if (!strXML.Contains("操作成功"))
                    {
                        Log("发货失败:" + strXML,"F");
                        SendMail("当当 发货失败", strXML);

                    }
                    else
                        Log("发货成功");
                }
                catch (Exception exp)
                {
                    SendMail("当当 发货失败", exp.ToString() + "</br>" + strXML);
                    Log("发货失败:" + exp.ToString(), "F");
                    return;
                }
            }
        }
        

        /// <summary>
        /// Loads the order fresh from the platform; a null order gives an empty path, which
        /// SendGoods ignores.
        /// </summary>
        public string CreateSendGoods(string orderID)
        {

            Order order = GetOrderInfo(orderID);
            string sendGoodFile = string.Empty;
            if (order == null)
            {
                Log(orderID + "已完成发货");
                return "";
            }

            // Only status 101 proceeds. Any other status returns an empty path, and the exception
            // mail is sent only for ids containing GIOCNU; other ids return without mail.
            if (order.MallOrderStatus != "101")
            {
                if (orderID.Contains("GIOCNU"))
                {
                    StringBuilder buider = new StringBuilder();

                    buider.AppendLine("<span>当当发货异常:" + orderID);
                    buider.AppendLine("</br>");
                    buider.AppendLine("订单号:" + orderID);
                    buider.AppendLine("</br>");
                    buider.AppendLine("订单状态是:" + order.MallOrderStatus);
                    buider.AppendLine("</br>");
                    buider.AppendLine("参考状态:100 等待到款 101 等待发货（商家后台页面中显示为“等待配货”状态的订单也会返回为“等待发货”） 300 已发货 400 已送达 1000 交易成功 -100 取消 1100 交易失败");
                    buider.AppendLine("</br>");
                    buider.AppendLine("订单详细:订单有可能已经被取消或者已经发货,麻烦查看订单是否正常!");
                    buider.AppendLine("</br>");

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "C"), "当当发货异常", buider.ToString());
                }
                return "";
            }
            List<DangDangFiled> ordergoodlist = new List<DangDangFiled>();


            StringBuilder strBuilder = new StringBuilder();
            // The declaration names GBK while the file is written with the GB2312 encoding below.
            // The courier name, phone and number are filled by GetOrderInfo only when orderID
            // contains GIO.
            strBuilder.Append("<?xml version='1.0' encoding='GBK'?>");
            strBuilder.Append("<request>");
            strBuilder.Append("<functionID>sendGoods</functionID>");
            strBuilder.Append("<time>" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "</time>");
            strBuilder.Append("<OrdersList>");
            strBuilder.Append("<OrderInfo>");
            strBuilder.Append("<orderID>" + order.deal_code + "</orderID>");
            strBuilder.Append("<logisticsName>" + order.express_Name + "</logisticsName>"); //物流公司名称
            strBuilder.Append("<logisticsTel>" + order.express_Tel + "</logisticsTel>"); //物流公司电话	
            strBuilder.Append("<logisticsOrderID>" + order.express_Number + "</logisticsOrderID>"); //物流运单号
            strBuilder.Append("<SendGoodsList>");
            // One ItemInfo per order line, carrying its quantity. When orderID contains GIO the
            // balancing line is never added to item_list, so it cannot appear here.
            foreach (OrderItem item in order.item_list)
            {


                strBuilder.Append("<ItemInfo>");

                // item_code is the platform's itemID (GetOrderInfo passes it as the line's
                // itemCode); the seller's own code (outerItemID) is the line's skun.
                strBuilder.Append("<itemID>" + item.item_code + "</itemID>");//商品编号,
                strBuilder.Append("<sendGoodsCount>" + item.item_Count.ToString() + "</sendGoodsCount>");

                strBuilder.Append("</ItemInfo>");

            }

            strBuilder.Append("</SendGoodsList>");
            strBuilder.Append("</OrderInfo>");
            strBuilder.Append("</OrdersList>");
            strBuilder.Append("</request>");


            // Files go into a per-day folder under the DangDangItem setting, as
            // <DangDangItem><yyyyMMdd>\SendGoods<orderID>.XML; the setting is concatenated
            // directly, so it must end with a path separator.
            string oppath = Settings.Default.DangDangItem + DateTime.Today.ToString("yyyyMMdd") + "\\";
            if (!Directory.Exists(oppath))
            {
                Directory.CreateDirectory(oppath);
            }

            sendGoodFile = oppath + "SendGoods" + orderID + ".XML";
            StreamWriter sw = null;

            // Append is false, so a second call for the same order on the same day overwrites the
            // earlier file.
            sw = new StreamWriter(sendGoodFile, false, System.Text.Encoding.GetEncoding("GB2312"));

            sw.WriteLine(strBuilder.ToString());
            sw.Dispose();
            sw.Close();

            return sendGoodFile;
        }
        
        
        /// <summary>
        /// Looks up the internal sku for a platform item and appends a two-character size code
        /// chosen from the size text; for example, 中码 appends 02 and 30码 appends 30. A size not
        /// listed appends nothing.
        /// </summary>
        private string GetSkun(string ItemCode, string sizeStr)
        {

            string skun = string.Empty;
            string sizeCode = string.Empty;
            skun = UMProductBLL.Instance.GetGIOSkuByUnimallItem(ItemCode, DangdangSetting.UNION_MALL_ID);
            switch (sizeStr)
            {

                case "均码":
                    sizeCode = "99";
                    break;
                case "加加小码":
                    sizeCode = "07";
                    break;
                case "加小码":
                    sizeCode = "00";
                    break;
                case "小码":
                    sizeCode = "01";
                    break;
                case "中码":
                    sizeCode = "02";
                    break;
                case "大码":
                    sizeCode = "03";
                    break;
                case "加大码":
                    sizeCode = "04";
                    break;
                case "加加大码":
                    sizeCode = "05";
                    break;
                case "23码":
                    sizeCode = "23";
                    break;
                case "24码":
                    sizeCode = "24";
                    break;
                case "25码":
                    sizeCode = "25";
                    break;
                case "26码":
                    sizeCode = "26";
                    break;
                case "27码":
                    sizeCode = "27";
                    break;
                case "28码":
                    sizeCode = "28";
                    break;
                case "29码":
                    sizeCode = "29";
                    break;
                case "30码":
                    sizeCode = "30";
                    break;
                case "31码":
                    sizeCode = "31";
                    break;
                case "32码":
                    sizeCode = "32";
                    break;
                case "33码":
                    sizeCode = "33";
                    break;
                case "34码":
                    sizeCode = "34";
                    break;
                case "36码":
                    sizeCode = "36";
                    break;
                case "38码":
                    sizeCode = "38";
                    break;
                case "40码":
                    sizeCode = "40";
                    break;
            }

            skun += sizeCode;
            return skun;
        }
        /// <summary>
        /// Asks the platform for the seller's outer item id of a platform itemID, signing the
        /// request with an MD5 of shop id, item id and app key concatenated in that order. Returns
        /// empty unless the Result node has both itemID and outerItemID.
        /// </summary>
        private string GetSkun(string ItemCode)
        {

            string parmsign = @"gShopID=" + DangdangSetting.ShopId + "&it=" + ItemCode + "&validateString=" + DangdangAPI.GetMD5(DangdangSetting.ShopId + ItemCode + DangdangSetting.App_Key);
            string pageSource = DangdangAPI.getPageSource("http://api.dangdang.com/v2/getOuterItemID.php?" + parmsign);
            XmlNode root = Tools.Instance.GetXmlRoot(pageSource);
            XmlNode resultRoot = root.SelectSingleNode("Result");
            if (resultRoot.SelectSingleNode("itemID") != null)
            {
                if (resultRoot.SelectSingleNode("outerItemID") != null)
                {
                    return resultRoot.SelectSingleNode("outerItemID").InnerText.ToString();
                }
                else
                    return string.Empty;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Splits the argument into its first 16 characters (the internal id) and whatever follows
        /// that prefix and its underscore (the platform order id); a 16-character id followed by
        /// _123 gives 123. The request is signed the same way as in GetSkun. When orderState is
        /// present, its code is turned into a Chinese label and saved with the pay mode and a
        /// status date through SaveMallOrderStatus.
        /// </summary>
        private void GetOrderStat(string orderstring)
        {
            var orderid = orderstring.Substring(0, 16);
            var ddorderid = orderstring.Replace(orderid + "_", "");
            string parmsign = @"gShopID=" + DangdangSetting.ShopId + "&o=" + ddorderid + "&validateString=" + DangdangAPI.GetMD5(DangdangSetting.ShopId + ddorderid + DangdangSetting.App_Key);
            string pageSource = DangdangAPI.getPageSource("http://api.dangdang.com/v2/getOrderDetail.php?" + parmsign);
            string orderstatus = string.Empty;
            XmlNode root = Tools.Instance.GetXmlRoot(pageSource);
            if (root.SelectSingleNode("orderState") != null)
            {
                // A status code not listed here leaves orderstatus empty, and the empty label is
                // still saved below.
                switch (root.SelectSingleNode("orderState").InnerText)
                {
                    /*
                    * 状态说明： 100 等待到款 101 等待发货（商家后台页面中显示为“等待配货”状态的订单也会返回为“等待发货”） 300 已发货 400 已送达 1000 交易成功 -100 取消 1100 交易失败 

                    101 等待发货（商家后台页面中显示为“等待配货”状态的订单也会返回为“等待发货”）

                    300 已发货 400 已送达 1000 交易成功 -100 取消 1100 交易失败 
                    */
                    case "100":
                        orderstatus = "等待到款";
                        break;
                    case "101":
                        orderstatus = "等待发货";
                        break;
                    case "300":
                        orderstatus = "已发货";
                        break;
                    case "400":
                        orderstatus = "已送达";
                        break;
                    case "1000":
                        orderstatus = "交易成功";
                        break;
                    case "-100":
                        orderstatus = "取消";
                        break;
                    case "1100":
                        orderstatus = "交易失败";
                        break;
                }
                string addicational = root.SelectSingleNode("buyerInfo").SelectSingleNode("buyerPayMode").InnerText;
                XmlNodeList operinfolist = root.SelectSingleNode("OrderOperateList").SelectNodes("OperateInfo");

                int listcount = operinfolist.Count;

                // The last operation entry in document order supplies the status date, reformatted
                // as yyyy-MM-dd HH:mm:ss.
                var statusDate = Convert.ToDateTime(operinfolist[listcount - 1].SelectSingleNode("operateTime").InnerText).ToString("yyyy-MM-dd HH:mm:ss");

                UMOrderBLL.Instance.SaveMallOrderStatus(orderid, DangdangSetting.UNION_MALL_ID, ddorderid, orderstatus, statusDate, addicational);

            }

        }

        /// <summary>
        /// Wraps Title and Message in an HTML span, adding the current user and machine names.
        /// Message is inserted as is, so callers supply their own HTML line breaks such as
        /// &lt;br&gt;. Recipients come from three GetEmailRole lookups for the union mall id.
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            StringBuilder buider = new StringBuilder();

            buider.AppendLine("<span>" + Title + ":");
            buider.AppendLine("</br>");
            buider.AppendLine("出错信息:");
            buider.AppendLine("</br>");
            buider.AppendLine(Message);
            buider.AppendLine("</br>");
            buider.AppendLine("操作人:" + System.Environment.UserName);
            buider.AppendLine("</br>");
            buider.AppendLine("操作机号:" + System.Environment.MachineName);
            buider.AppendLine("</br>");
            buider.AppendLine("</span>");
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "C"), Title, buider.ToString());
        }

    }
}
