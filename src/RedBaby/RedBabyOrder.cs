/*
 * Imports paid orders from a remote shop web service into the local store, keeps local and remote
 * stock in step while screening them, handles remote refund requests and reports shipments back.
 * Download runs importOrder, which takes the Order objects built by GetOrderList and saves each
 * one through OrderController. GetOrderList makes three passes: orders awaiting seller check are
 * stock-checked and sent an approve or refund status, orders awaiting shipment are turned into
 * Order objects, and refund-pending orders are cancelled locally and sent a refund check. Every
 * remote call carries an MD5 signature over a query-style string that ends with the shared key,
 * and every reply's head code goes through SwitchHeadcode, which yields 1 for success and 0
 * otherwise. OrderController.SucceedOrderList is shared state holding remote deal codes already
 * known to be imported, so those are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using UnionMallBll;
using UnionMallSync.RedBabyOrderService;
using UnionMallSync.RedBabyService;
using Tiger.Common;
using Tiger.EShop.Entity;

namespace UnionMallSync.RedBaby
{
    /// <summary>
    /// Of the sync interface members, Download and Completed do the work, and all remote calls go
    /// through the private helpers below.
    /// </summary>
    public class RedBabyOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Sent as shopCode on every order call. The stock calls send the same setting as src.
        /// </summary>
        private static string shopCode = RedBabySetting.Src;
        /// <summary>
        /// Each listing call asks for page "0" with size "100", and no later page is ever
        /// requested.
        /// </summary>
        private static string pageIndex = "0";
        private static string pageSize = "100";
        /// <summary>
        /// Sent as the operator parameter and also placed in each signature string, so both must
        /// use the same value.
        /// </summary>
        private static string Operator = "Selbevo";
        /// <summary>
        /// These status strings are sent as orderStatus or sellerOrderStatus and also appear inside
        /// the signed strings, so they must match the remote service's values exactly.
        /// </summary>
        private static string ONLINE_PAYED_WAIT_SELLER_SEND_GOODS="ONLINE_PAYED_WAIT_SELLER_SEND_GOODS";
        private static string WAIT_SELLER_SEND_CHECK="WAIT_SELLER_SEND_CHECK";
        private static string WAIT_SELLER_SEND_GOODS ="WAIT_SELLER_SEND_GOODS";
        private static string TO_REFUND="TO_REFUND";
        private static string WAIT_REFUND = "WAIT_REFUND";
        private static string WAIT_SYS_REFUND = "WAIT_SYS_REFUND";
        private static string WAIT_SELLER_CHECK = "WAIT_SELLER_CHECK";
        private static string WAIT_SELLER_DEAL = "WAIT_SELLER_DEAL";
        /// <summary>
        /// Backing field for MyController, created on first access.
        /// </summary>
        private OrderController myController;

        #region ISyncOrder 成员

        public void SaveOrder()
        {
        }

        public void Download()
        {
            // Downloading is the whole import: list, check, build, save, and handle refunds.
            importOrder();
        }

        public void Completed(string OrderID)
        {
            // OrderID is the local store's order id. OrderCompleted looks up the remote order code
            // from it.
            OrderCompleted(OrderID);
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
        }

        #endregion

        #region 公共用法

        public OrderController MyController
        {
            get
            {
                // One controller is created per instance and then reused for every later save and
                // lookup.
                if (myController == null) myController = new OrderController();
                return myController;
            }
        }

        #endregion

        #region 导订单

        /// <summary>
        /// Runs the three remote passes through GetOrderList, then saves the orders that are not
        /// yet imported, logging the start and end of the run.
        /// </summary>
        private void importOrder()
        {
            string allMessages = string.Empty;

            //2011-03-17 清除订单缓存
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            // GetOrderList also sends remote status changes and cancels local orders before any
            // order from this run is saved.
            Log("RedBaby拉单程序开始:");
            List<Order> orders = GetOrderList();
            Log("RedBaby订单数量:" + orders.Count);
            if (orders.Count > 0)
            {
                foreach (Order item in orders)
                {
                    // 检查是否已经成功导入到E站,防止出现网络故障的情况
                    if (!OrderController.SucceedOrderList.Contains(item.deal_code))
                    {
                        // Only orders with no error text and at least one item line are saved. Any
                        // other order adds a line to allMessages.
                        if (string.IsNullOrEmpty(item.genOrderError) && item.item_list.Count > 0)
                        {
                            // 检测联盟订单是否已有E站订单
                            string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(RedBabySetting.UNION_MALL_ID, item.deal_code);
                            // No local id yet: a new one is generated and the order is saved under
                            // it. A local id already exists: the deal code is only recorded in
                            // SucceedOrderList, so this run and later runs skip it without
                            // querying again.
                            if (string.IsNullOrEmpty(eshopid))
                            {
                                //生成E站对应的订单号
                                eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                                Log("RedBaby拉单开始:" + eshopid + ":" + item.deal_code);
                                MyController.SaveOrder(item, eshopid, RedBabySetting.UNION_MALL_ID);
                                Log("RedBaby拉单完成:" + eshopid + ":" + item.deal_code);
                            }
                            else
                            {
                                OrderController.SucceedOrderList.Add(item.deal_code);
                            }
                        }
                        else
                        {
                            allMessages += string.Format("RedBaby拉单错误;{0}:{1}\r\n",item.deal_code, item.genOrderError);
                        }
                    }
                }
            }
            Log("RedBaby拉单程序结束:");
        }

        /// <summary>
        /// Builds the import list in three passes over remote order lists. Each pass fetches order
        /// details one at a time and skips any order whose listing or detail call returns a
        /// non-success head code.
        /// </summary>
        private List<Order> GetOrderList()
        {
            // A fixed, very wide time window. Both ends are passed as beginTime and endTime and
            // are also signed.
            string beginTime = "2011-01-01 00:00:00";
            string endTime = "2100-01-01 00:00:00";
            // Pulls a style code out of a product name. The lazy prefix stops at the first
            // position where any alternative matches, and at that position the alternatives are
            // tried in order: 11 digits, CN plus 9 digits, 8 digits, CN plus 6 digits. For
            // example, "Jacket 12345678" yields "12345678".
            Regex styleCodeRegex = new Regex(".+?(\\d{11}|CN\\d{9}|\\d{8}|CN\\d{6})");
            // Group 1 takes the text after the colour label and group 2 the text after the size
            // label, each up to the next semicolon. The size must be followed by a semicolon, or
            // there is no match.
            Regex colorSizeRegex = new Regex("颜色:(.*?);尺码:(.*?);");

            List<string> ordersList = new List<string>();
            // First pass: paid orders still waiting for the seller's check.
            ordersList = getList(shopCode, ONLINE_PAYED_WAIT_SELLER_SEND_GOODS, WAIT_SELLER_SEND_CHECK, beginTime, endTime, pageIndex, pageSize);
            // getList returns null when the listing call itself fails, and the whole pass is then
            // skipped.
            if (ordersList != null)
            {
                // 1 means approve the order and 0 means reject it. The value is reset for each
                // order by getDetailPayList.
                int orderflag = 1;//联动订单状态标志
                foreach (string ordercode in ordersList)
                {
                    if (string.IsNullOrEmpty(ordercode)) { continue; }
                    string returnXML = getDetailXml(shopCode, ordercode);
                    if (returnXML == null)
                        continue;
                    orderflag = getDetailPayList(returnXML);
                    //截单
                    ExternalSupplyOrderRemoteServiceAxisImplService serviceOrder = new ExternalSupplyOrderRemoteServiceAxisImplService();
                    // An approved order is set to WAIT_SELLER_SEND_GOODS, which is the seller
                    // status the second pass lists.
                    if (orderflag == 1)
                    {
                        // The signed string lists the fields in the same order as the call
                        // arguments. The empty remark is still included as "&remark=" before the
                        // key.
                        string orderCheckMd5 = RedBabyAPI.GetRedBabyMD5(
                            "shopCode=" + shopCode + 
                            "&orderCode=" + ordercode + 
                            "&orderStatus=" + WAIT_SELLER_SEND_GOODS + 
                            "&operator=" + Operator + 
                            "&remark="
                            + "&key=" + RedBabySetting.Key
                            );
                        string sendOrderCheckXml = serviceOrder.orderSendCheck(
                            shopCode,
                            ordercode,
                            WAIT_SELLER_SEND_GOODS,
                            Operator,
                            "",
                            orderCheckMd5
                            );
                        XmlNode xmlSendOrderCheck = Tools.Instance.GetXmlRoot(sendOrderCheckXml);
                        // orderflag now holds the send result. 0 means the approval was decided
                        // but the remote call failed.
                        orderflag = SwitchHeadcode(xmlSendOrderCheck, ordercode);
                        if (orderflag == 0)
                        { Log("RedBaby订单" + ordercode + "审核成功发送失败", "F"); }
                    }
                    else
                    {
                        // A rejected order is sent TO_REFUND instead, signed in the same field
                        // order.
                        string refundCheckMd5 = RedBabyAPI.GetRedBabyMD5("shopCode=" + shopCode + "&orderCode=" + ordercode + "&orderStatus=" + TO_REFUND + "&operator=" + Operator + "&remark=" + "&key=" + RedBabySetting.Key);
                        string refundOrderCheckXml = serviceOrder.orderSendCheck(shopCode, ordercode, TO_REFUND, Operator, "", refundCheckMd5);
                        XmlNode xmlRefundOrderCheck = Tools.Instance.GetXmlRoot(refundOrderCheckXml);
                        orderflag = SwitchHeadcode(xmlRefundOrderCheck, ordercode);
                        if (orderflag == 0)
                        { Log("RedBaby订单" + ordercode + "审核失败发送失败", "F"); }
                        // An alert mail carrying the order code goes out for every rejected order,
                        // whether or not the TO_REFUND call succeeded.
                        SystemFunction.SendMail("eshopmail@selbevo.example", "orderalert@selbevo.example", "", "红孩子订单审核失败", ordercode);
                    }
                }
            }

            // Second pass: paid orders whose seller status is WAIT_SELLER_SEND_GOODS. These are
            // built into Order objects.
            ordersList = getList(shopCode, ONLINE_PAYED_WAIT_SELLER_SEND_GOODS, WAIT_SELLER_SEND_GOODS, beginTime, endTime, pageIndex, pageSize);
            List<Order> orders = new List<Order>();
            if (ordersList != null)
            {
                foreach (string ordercode in ordersList)
                {
                    // Already imported codes are skipped before the detail call, which saves one
                    // remote request per order.
                    if (OrderController.SucceedOrderList.Contains(ordercode))
                    {
                        continue;
                    }
                    string returnXML = getDetailXml(shopCode, ordercode);
                    if (returnXML == null)
                        continue;
                    XmlNode xmlDoc = Tools.Instance.GetXmlRoot(returnXML);
                    // The detail reply's row element holds the header fields as children, plus one
                    // td child for each item line.
                    XmlNode xmlOrderDetail = xmlDoc.SelectSingleNode("row");
                    Order order = new Order();
                    order.deal_code = ordercode;
                    // "reveiver" is the tag name the detail XML uses as given. The same value
                    // fills both buyer_name and receive_name.
                    order.buyer_name = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "reveiver").Trim();
                    // decimal.Parse throws on an empty or non-numeric fee. That exception leaves
                    // GetOrderList and importOrder, so no order from the run is saved.
                    order.freight = decimal.Parse(RedBabyAPI.getDetailFromXml(xmlOrderDetail, "deliveryfee").Trim());
                    // The total includes freight: goodsfee 199.00 plus deliveryfee 10.00 gives
                    // totalCash 209.00.
                    order.totalCash = decimal.Parse(RedBabyAPI.getDetailFromXml(xmlOrderDetail, "goodsfee").Trim()) + order.freight;
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.create_time = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "createordertime").Trim();
                    order.pay_time = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "paytime").Trim();
                    // The buyer's note is prefixed with a fixed shipping-time notice, and a
                    // carrier note is appended below.
                    order.buyerRemark = "24小时内无法发货请致电通知。" + RedBabyAPI.getDetailFromXml(xmlOrderDetail, "buyernote").Trim();
                    order.receive_name = order.buyer_name;
                    order.buyer_uin = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "email").Trim();
                    // An empty email is replaced with a fixed fallback address so buyer_uin is
                    // never empty.
                    if (order.buyer_uin == "")
                        order.buyer_uin = "RedBaby@selbevo.example";
                    string sendtype = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "sendtype").Trim();
                    // sendtype "03" appends one carrier note. Any other value, including an empty
                    // one, appends the other carrier note.
                    if (sendtype == "03") order.buyerRemark += " 使用EMS发货";
                    else order.buyerRemark += " 使用顺丰发货";
                    order.receive_postcode = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "postcode").Trim();
                    order.receive_tel = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "telphone").Trim();
                    order.receive_mobile = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "cellphone").Trim();
                    order.receive_addr = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "addressdetail").Trim();
                    order.province = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "province").Trim();
                    order.city = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "city").Trim();
                    order.district = RedBabyAPI.getDetailFromXml(xmlOrderDetail, "borough").Trim();

                    // Each td child is one item line of the order.
                    foreach (XmlNode xmlNode in xmlOrderDetail.SelectNodes("td"))
                    {
                        OrderItem item = new OrderItem();
                        item.skun = RedBabyAPI.getDetailFromXml(xmlNode, "goodscode");
                        string name = RedBabyAPI.getDetailFromXml(xmlNode, "goodsname");
                        // With no goodscode, the SKU is built from the name and the properties.
                        // For example, "Jacket 12345678" with a matching colour and size gives
                        // "12345678001", then the colour id, then the size id.
                        if (string.IsNullOrEmpty(item.skun))
                        {
                            Match mch = styleCodeRegex.Match(name);
                            if (mch.Success)
                            {
                                string styleCode = mch.Groups[1].Value;
                                // 8-character codes ("12345678" or "CN123456") are padded with
                                // "001" to the 11 characters that 11-digit and CN-plus-9 codes
                                // already have.
                                if (styleCode.Length == 8) styleCode += "001";
                                string attr = RedBabyAPI.getDetailFromXml(xmlNode, "goodsproperties");
                                Match mch2 = colorSizeRegex.Match(attr);
                                // If either regex fails to match, skun stays empty and the item is
                                // still added.
                                if (mch2.Success)
                                {
                                    string colr = UMOrderBLL.Instance.GetColrID(styleCode, mch2.Groups[1].Value);
                                    string size = UMOrderBLL.Instance.GetSizeID(styleCode, mch2.Groups[2].Value);
                                    item.skun = styleCode + colr + size;
                                }
                            }
                            // Here the full name is kept. When goodscode is present, the last 16
                            // characters are cut off instead, and a name shorter than 16
                            // characters throws ArgumentOutOfRangeException.
                            item.item_name = name;
                        }
                        else
                            item.item_name = name.Substring(0, name.Length - 16);
                        // Quantity and price are parsed strictly, so a malformed value throws just
                        // as the fee parsing above does.
                        item.item_Count = int.Parse(RedBabyAPI.getDetailFromXml(xmlNode, "goodsnumber"));
                        item.item_RetailPrice = decimal.Parse(RedBabyAPI.getDetailFromXml(xmlNode, "goodsprice"));
                        order.item_list.Add(item);
                    }
                    orders.Add(order);
                }
            }
            //取消订单
            ordersList = getList(shopCode, WAIT_REFUND, WAIT_REFUND, beginTime, endTime, pageIndex, pageSize);
            // Third pass: orders in WAIT_REFUND for both the order status and the seller status.
            // Codes that were never imported locally are skipped.
            if (ordersList != null)
            {
                foreach (string ordercode in ordersList)
                {
                    if (string.IsNullOrEmpty(ordercode)) { continue; }
                    string eshopid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(RedBabySetting.UNION_MALL_ID, ordercode);
                    if (string.IsNullOrEmpty(eshopid)) { continue; }
                    OrderDS eshopOrder = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDSOrder(eshopid, Guid.Empty, string.Empty);
                    // The order is acted on only when the local lookup finds exactly one header
                    // row. Headers whose Status is "X" are left alone.
                    if (eshopOrder.OrderHeader.Count == 1)
                    {
                        OrderDS.OrderHeaderRow dr = eshopOrder.OrderHeader[0];
                        if (dr.Status != "X")
                        {
                            OrderDS.ProcessLogDataTable dtLog = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTProcessLog("CN", "GIO", eshopid);
                            // The process log acts as a record of completed steps. A remark with
                            // the cancellation marker clears needCancel, and a remark with the
                            // refund-success marker clears needRefundCheck, so repeated runs skip
                            // steps already logged.
                            bool needCancel = true; bool needRefundCheck = true;
                            foreach (OrderDS.ProcessLogRow log in dtLog)
                            {
                                if (!log.IsRemarkNull())
                                {
                                    string remark = log.Remark;
                                    if (remark.Contains("此订单已经在红孩子后台取消"))
                                    {
                                        needCancel = false;
                                    }
                                    if (remark.Contains("退款审核发送成功"))
                                    {
                                        needRefundCheck = false;
                                    }
                                }
                            }
                            if (needCancel)
                            {
                                // The marker is written before the local cancel is attempted, so
                                // later runs will not try the cancel again even if OrderCancel
                                // does not complete.
                                Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopid, "此订单已经在红孩子后台取消", "系统消息", "N");
                                string cancelStatus = UMOrderBLL.Instance.OrderCancel(eshopid);
                                // A "Y" result adds a further log entry saying the order had
                                // already shipped and its parcel must be recalled.
                                if (cancelStatus == "Y")
                                {
                                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopid, "订单已经发货，需要撤件", "系统消息", "N");
                                }
                            }
                            if (needRefundCheck)
                            {
                                // The refund check is sent only once the local cancel step is
                                // recorded or done. Its result decides which remark is logged.
                                int statuscode = OrderCancel(ordercode);
                                //a)	将订单状态更新为待退款确认( WAIT_SYS_REFUND)， 
                                if (statuscode == 1)
                                {
                                    // Only a successful send writes the remark that clears needRefundCheck.
                                    // After a failure the refund check is sent again on the next
                                    // run.
                                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopid, "退款审核发送成功", "系统消息", "N");
                                }
                                else
                                {
                                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopid, "退款审核发送失败", "系统消息", "N");
                                }
                            }
                        }
                    }
                }
            }
            return orders;
        }

        /// <summary>
        /// 取消订单退款
        /// </summary>
        /// <param name="orderCode"></param>
        /// <returns></returns>
        private int OrderCancel(string orderCode)
        {
            // Sends WAIT_SYS_REFUND through unsendOrderRefundCheck and returns the SwitchHeadcode
            // result: 1 on success, 0 otherwise. The outcome is also logged, with failures at
            // level "F".
            ExternalSupplyOrderRemoteServiceAxisImplService serviceOrder = new ExternalSupplyOrderRemoteServiceAxisImplService();
            string orderCheckMd5 = RedBabyAPI.GetRedBabyMD5("shopCode=" + shopCode
                + "&orderCode=" + orderCode + "&orderStatus=" + WAIT_SYS_REFUND
                + "&operator=" + Operator + "&remark=" + "&key=" + RedBabySetting.Key);
            string statusXml = serviceOrder.unsendOrderRefundCheck(
                shopCode,
                orderCode,
                WAIT_SYS_REFUND,
                Operator,
                "",
                orderCheckMd5
                );
            XmlNode xmlStatus = Tools.Instance.GetXmlRoot(statusXml);
            int statuscode = SwitchHeadcode(xmlStatus, orderCode);
            if (statuscode == 0)
            {
                Log("RedBaby订单" + orderCode + "未发货退款审核发送失败", "F");
                return statuscode;
            }
            else
            {
                Log("RedBaby订单" + orderCode + "未发货退款审核发送成功");
                return statuscode;
            }
        }
        #endregion

        #region 发货

        /// <summary>
        /// Reports a shipment for a local order id. The remote order code, tracking number and
        /// carrier name all come from OrderController lookups.
        /// </summary>
        private void OrderCompleted(string eshopID)
        {
            Log("RedBaby发货程序开始:" + eshopID);
            string unionMallOrderID = MyController.GetUnionMallOrderID(eshopID);//联盟订单号
            string sendOrderCode = MyController.GetExpressNo(eshopID);//快递单号
            string sendOrderCompany = MyController.GetShipCompanyName(eshopID, "");//快递公司
            string deliveryCompanyCode ="";
            // The carrier name must map to a remote delivery company code: one name gives "06",
            // the other gives "05". Any other name sends nothing and logs a process note, so the
            // order can only ship once Completed runs again with a known carrier.
            if (sendOrderCompany == "顺丰速运")
            {
                deliveryCompanyCode = "06";
            }
            else if (sendOrderCompany == "邮政EMS")
            {
                deliveryCompanyCode = "05";
            }
            else { 
                Log(eshopID + "快递公司名称出错", "F");
                Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopID, "快递公司名称出错,暂不发货", "系统消息", "N");
                   return; //暂时拒绝发货 
            }
            string sendCompanyTel = MyController.GetShipCompanyTel(sendOrderCompany);//物流公司电话
            // Uses the local clock. The same string goes into both the signature and the call, so
            // it is formatted only once.
            string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");//发货时间
            //发货
            ExternalSupplyOrderRemoteServiceAxisImplService serviceOrder = new ExternalSupplyOrderRemoteServiceAxisImplService();
            // The signature fields follow the orderSend argument order, with the empty remark kept
            // before the key.
            string orderMd5 = RedBabyAPI.GetRedBabyMD5(
                "shopCode=" + shopCode + "&orderCode=" + unionMallOrderID +
                "&deliveryCompanyCode=" + deliveryCompanyCode + "&deliveryCode=" + sendOrderCode + "&sendTime=" + sendTime +
                "&operator=" + Operator + "&remark=" + "&key=" + RedBabySetting.Key
                );
            string orderXml = serviceOrder.orderSend(
                shopCode,
                unionMallOrderID,
                deliveryCompanyCode,
                sendOrderCode,
                sendTime,
                Operator,
                "",
                orderMd5
                ); 
            XmlNode xmlorder = Tools.Instance.GetXmlRoot(orderXml);
            // The local order id, not the remote code, labels the result in the log.
            int orderflag = SwitchHeadcode(xmlorder, eshopID);
            if (orderflag == 0)
            {
                Log(eshopID + "发货消息发送失败", "F");
            }
            else
            {
                Log(eshopID + "发货消息发送成功");
            }
        }

        #endregion

        #region 公共方法
        /// <summary>
        /// Maps a reply's head/code to 1 for "1" and to 0 for every other value, including unknown
        /// codes. Each known code is logged with its meaning. For example, "-2031" (bad signature)
        /// gives 0.
        /// </summary>
        private int SwitchHeadcode(XmlNode root, string orderCode)
        {
            root = root.SelectSingleNode("head");
            string code = RedBabyAPI.getDetailFromXml(root, "code");
            switch (code)
            {
                case "1":
                    Log("RedBaby操作订单" + orderCode + "-成功");
                    return 1;
                case "-9999":
                    Log("RedBaby操作订单" + orderCode + "-远程接口调用失败");
                    return 0;
                case "-9901":
                    Log("RedBaby操作订单" + orderCode + "-第三方接口调用失败");
                    return 0;
                case "-9000":
                    Log("RedBaby操作订单" + orderCode + "-数据库异常");
                    return 0;
                case "-8000":
                    Log("RedBaby操作订单" + orderCode + "-接口客户端权限不够");
                    return 0;
                case "-8808":
                    Log("RedBaby操作订单" + orderCode + "-系统繁忙");
                    return 0;
                case "-8809":
                    Log("RedBaby操作订单" + orderCode + "-系统参数未配置或者配置异常");
                    return 0;
                case "-1000":
                    Log("RedBaby操作订单" + orderCode + "-表示未知异常");
                    return 0;
                case "-2002":
                    Log("RedBaby操作订单" + orderCode + "-参数至少有一个为空");
                    return 0;
                case "-2009":
                    Log("RedBaby操作订单" + orderCode + "-无数据");
                    return 0;
                case "-2010":
                    Log("RedBaby操作订单" + orderCode + "-订单不存在");
                    return 0;
                case "-2014":
                    Log("RedBaby操作订单" + orderCode + "-参数不合法");
                    return 0;
                case "-2020":
                    Log("RedBaby操作订单" + orderCode + "-订单买家状态验证错误");
                    return 0;
                case "-2021":
                    Log("RedBaby操作订单" + orderCode + "-订单卖家状态验证错误");
                    return 0;
                case "-2030":
                    Log("RedBaby操作订单" + orderCode + "-源不合法");
                    return 0;
                case "-2031":
                    Log("RedBaby操作订单" + orderCode + "-签名不正确");
                    return 0;
                case "-2042":
                    Log("RedBaby操作订单" + orderCode + "-参数类型转换错误");
                    return 0;
                case "-2059":
                    Log("RedBaby操作订单" + orderCode + "-该售后单已经处理完成!不能重复处理");
                    return 0;
                case "-2060":
                    Log("RedBaby操作订单" + orderCode + "-该售后单不是待审核状态!不能审核");
                    return 0;
                case "-2061":
                    Log("RedBaby操作订单" + orderCode + "-售后单不存在");
                    return 0;
                case "-2062":
                    Log("RedBaby操作订单" + orderCode + "-该售后单不是待处理状态!不能进行退货或者换货处理");
                    return 0;
                default:
                    Log("RedBaby操作订单" + orderCode + "-返回码不明");
                    return 0;
            }
        }
        /// <summary>
        /// Signs the listing parameters in a fixed order and calls getOrderList. It returns null on
        /// a failed head code, and otherwise the ordercode of each row under rows.
        /// </summary>
        private List<string> getList(string shopCode, string orderStatus, string sellerOrderStatus, string beginTime, string endTime, string pageIndex, string pageSize)
        {
            ExternalSupplyOrderRemoteServiceAxisImplService service = new ExternalSupplyOrderRemoteServiceAxisImplService();
            string md5List = RedBabyAPI.GetRedBabyMD5(
                "shopCode=" + shopCode + 
                "&orderStatus=" + orderStatus + 
                "&sellerOrderStatus=" + sellerOrderStatus + 
                "&beginTime=" + beginTime + 
                "&endTime=" + endTime + 
                "&pageIndex=" + pageIndex + 
                "&pageSize=" + pageSize + 
                "&key=" + RedBabySetting.Key
                );
            string xmlReturn = service.getOrderList(
                shopCode,
                orderStatus,
                sellerOrderStatus,
                beginTime,
                endTime,
                pageIndex,
                pageSize,
                md5List
                ); 
            XmlNode root = Tools.Instance.GetXmlRoot(xmlReturn);
            // The list call has no single order code, so a fixed label stands in for it in the
            // log.
            int code = SwitchHeadcode(root, "列表");
            if (code == 0) return null;

            List<String> orderList = new List<string>();
            // Codes are added as read, so empty values can appear in the list. The first and third
            // passes skip these.
            foreach (XmlNode node in root.SelectSingleNode("rows").SelectNodes("row"))
            {
                string orderCode = RedBabyAPI.getDetailFromXml(node, "ordercode");
                orderList.Add(orderCode);
            }
            return orderList;
        }

        /// <summary>
        /// Returns the raw detail XML rather than the parsed node, so callers parse it again. It
        /// returns null when the head code is not success.
        /// </summary>
        private string getDetailXml(string shopCode, string ordercode)
        {
            ExternalSupplyOrderRemoteServiceAxisImplService service = new ExternalSupplyOrderRemoteServiceAxisImplService();
            string md5Order = RedBabyAPI.GetRedBabyMD5("shopCode=" + shopCode + "&orderCode=" + ordercode + "&key=" + RedBabySetting.Key);
            string xmlOrderReturn = service.getOrderInfo(shopCode, ordercode, md5Order);
            XmlNode rxmlOrder = Tools.Instance.GetXmlRoot(xmlOrderReturn);
            int orderCode = SwitchHeadcode(rxmlOrder, ordercode);
            if (orderCode == 0) return null;
            return xmlOrderReturn;
        }
        /// <summary>
        /// One item line from a detail reply, with code and quantity kept as the raw strings from
        /// the XML.
        /// </summary>
        public class GoodsDetail
        {
            public string goodscode;
            public string goodsnumber;
        }
        private int getDetailPayList(string xmlReturn)
        {
            int orderflag = 1; //是否联动订单处理状态 0=不联动,1=联动
            List<GoodsDetail> listGoodsDetail = new List<GoodsDetail>();
            XmlNode xmlDoc = Tools.Instance.GetXmlRoot(xmlReturn);
            foreach (XmlNode xmlNode in xmlDoc.SelectSingleNode("row").SelectNodes("td"))
            {
                GoodsDetail gdDetail = new GoodsDetail();
                gdDetail.goodscode = RedBabyAPI.getDetailFromXml(xmlNode, "goodscode");
                gdDetail.goodsnumber = RedBabyAPI.getDetailFromXml(xmlNode, "goodsnumber");
                listGoodsDetail.Add(gdDetail);
            }
            foreach (GoodsDetail gd in listGoodsDetail)
            {
                orderflag = CheckStyleInvy(gd);
                if (orderflag == 0)
                {
                    break;
                }
            }
            return orderflag;
        }
        /// <summary>
        /// 读取编码对应安全库存小于订单数量，设置系统对应该编码的安全库存为0
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        private int CheckStyleInvy(GoodsDetail detail)
        {
            // The first 11 characters of goodscode select the local rows for that style, and a
            // shorter code throws. For each row, the remote stock is read, pushed to the local
            // value if the two differ, and compared against the order line when the row's skunid
            // equals goodscode.
            System.Data.DataTable di = UnionMallBll.UMProductBLL.Instance.GetYouLeItem(RedBabySetting.UNION_MALL_ID, detail.goodscode.Substring(0, 11));
            // Stays 0 when no row's skunid equals the line's goodscode, so an unmatched line
            // rejects the order.
            int isFind = 0;
            foreach (System.Data.DataRow dr in di.Rows)
            {
                string id = dr["skunid"].ToString();
                string str = dr["newinventory"].ToString();
                ExternalGoodsStockServiceAxisImplService serviceGoods = new ExternalGoodsStockServiceAxisImplService();
                string md5 = RedBabyAPI.GetRedBabyMD5("code=" + id + "&src=" + RedBabySetting.Src + "&key=" + RedBabySetting.Key);
                string ssReturn = serviceGoods.getGoodsStockByCode(id, RedBabySetting.Src, md5);
                XmlNode xmlSS = Tools.Instance.GetXmlRoot(ssReturn);
                XmlNode codeSS = xmlSS.SelectSingleNode("head");
                // "1" reads the stock id from the row and records it through GetSku. "-2009"
                // carries on. Any other code returns 0 at once, leaving the remaining rows
                // unchecked.
                switch (RedBabyAPI.getDetailFromXml(codeSS, "code"))
                {
                    case "1":
                        codeSS = xmlSS.SelectSingleNode("row");
                        string stockID = RedBabyAPI.getDetailFromXml(codeSS, "stockid");
                        UnionMallBll.UMProductBLL.Instance.GetSku(RedBabySetting.UNION_MALL_ID, id, stockID);
                        Log("RedBaby读取" + id + "-成功");
                        break;
                    case "-2009":
                        Log("RedBaby读取" + id + "-无数据");
                        break;
                    default:
                        Log("RedBaby读取" + id + "-编码失败");
                        return 0;
                }
                string number = RedBabyAPI.getDetailFromXml(codeSS, "number");
                //将系统库存更新为红孩子库存
                if (number != str)
                {
                    // A local value below 3 is pushed as 0. For example, local "2" against remote
                    // "5" becomes "0". This happens only when the values differ, so local "2"
                    // against remote "2" stays "2".
                    if (int.Parse(str) < 3) str = "0";
                    md5 = RedBabyAPI.GetRedBabyMD5("code=" + id + "&number=" + str + "&src=" + RedBabySetting.Src + "&key=" + RedBabySetting.Key);

                    ssReturn = serviceGoods.updateGoodsStockNumber(id, str, RedBabySetting.Src, md5);
                    xmlSS = Tools.Instance.GetXmlRoot(ssReturn);
                    codeSS = xmlSS.SelectSingleNode("head");
                    switch (RedBabyAPI.getDetailFromXml(codeSS, "code"))
                    {
                        case "1":
                            // The local inventory is saved with the pushed value only when the
                            // remote update succeeds.
                            UnionMallBll.UMProductBLL.Instance.SaveItemInvy(RedBabySetting.UNION_MALL_ID, id, Convert.ToInt32(str));
                            Log("RedBaby更新" + id + "-成功");
                            break;
                        case "-2009":
                            Log("RedBaby更新" + id + "-无数据");
                            break;
                        default:
                            Log("RedBaby更新" + id + "-库存失败");
                            return 0;
                    }
                }
                //读取对应编码安全库存小于订单数量，设置系统对应该编码的安全库存为0
                if (detail.goodscode == id)
                {
                    isFind = 1;
                    // str is compared after any zeroing above. For example, ordering 3 with str
                    // "5" gives 1, while ordering 1 with str zeroed to "0" gives 0.
                    if (int.Parse(detail.goodsnumber) > int.Parse(str))
                    {
                        isFind = 0;
                    }
                    // Stops at the matching row, so rows after it are not synchronised in this
                    // call.
                    break;
                }
            }
            return isFind;
        }
        
        #endregion
    }
}
