/*
 * Pulls unsent marketplace orders into the local order store, and later confirms their shipment
 * back to the marketplace. DownloadOrder runs three queries: one for home delivery and two for
 * store pickup. It groups the returned rows by the text before the first hyphen of completeOrderNo
 * and passes each group to a DownloadTradeDetailNew* method. That method maps the group to an
 * Order through GetOrderMOMO*, saves it under a new local ID with CFROM, WAITP and pickup
 * properties, and records each row's number as a sub-order code. Complete then asks CheckOrderStat
 * whether the order is still listed as unsent, and sendGood/SendGood read those saved properties
 * and sub-codes to send the confirmations.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Diagnostics;

using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;

using Tiger.Common;
using UnionMallBll;

using UnionMallSync.MOMO;


namespace UnionMallSync.MOMO
{
    public class MOMOOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read.
        /// </summary>
        private OrderController myController;

        public MOMOOrder()
        {

        }

        /// <summary>
        /// Holds the last download start or finish message. Each DownloadTradeDetailNew* call
        /// overwrites it just before logging, so it only reflects the most recent import step.
        /// </summary>
        string processMsg = "";

        public void SaveOrder() { }

        /// <summary>
        /// Runs the three download passes with an empty order number, so each query uses its
        /// default window of the last 15 days.
        /// </summary>
        public void Download()
        {
            DownloadOrder("");
        }
        


        public void Completed(string OrderID) { }

        public void Cancel() { }
        public void Cancel(string orderid) { }

        public void Refund() { }

        public void ClearSendGood() { }

        public void GotAPayment(string OrderID) { }

        public void VerifyOrder(string OrderID) { }

        public OrderController MyController
        {
            get
            {
                // The controller is created on first access and reused afterwards, so every
                // SaveOrder call made by this object goes through the same instance.
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }



        #region 下载

        /// <summary>
        /// Downloads unsent orders in three passes, one per marketplace query, and imports each
        /// parent order separately. inputOrderID is passed as the order-number argument of every
        /// query. GetOrderMOMO2 has no try/catch, so an exception in the second or third pass stops
        /// DownloadOrder, and the groups and passes after it are not processed.
        /// </summary>
        public void DownloadOrder(string inputOrderID = "")
        {
            
            #region 一般訂單

            // Home-delivery rows. No order time is given, so GenOrderList queries today minus 15
            // days through today.
            List<MOMOAPI.Order_GetMain> order1 = GenOrderList("", inputOrderID, "");



            // Distinct parent order numbers, kept in the order they first appear in the query
            // result.
            List<string> listOrderID = new List<string>();
            List<List<MOMOAPI.Order_GetMain>> orderlist = new List<List<MOMOAPI.Order_GetMain>>();


            // Reassigned for every parent below, so each group list added to orderlist is a
            // separate instance.
            List<MOMOAPI.Order_GetMain> orderitemlist = new List<MOMOAPI.Order_GetMain>();


            // The parent number is the text before the first hyphen: rows P-1 and P-2 both give P.
            // A completeOrderNo without a hyphen makes IndexOf return -1, and Substring then
            // throws ArgumentOutOfRangeException.
            foreach (MOMOAPI.Order_GetMain o1 in order1)
            {
                string p_orderID = o1.completeOrderNo.Substring(0, o1.completeOrderNo.IndexOf("-"));

                if (!listOrderID.Contains(p_orderID))
                {
                    listOrderID.Add(p_orderID);
                }

            }


            // Builds one group per parent by rescanning every row. Rows keep their query order
            // inside a group, and each group becomes one local order with one item per row.
            foreach (string o1 in listOrderID)
            {
                orderitemlist = new List<MOMOAPI.Order_GetMain>();
                foreach (MOMOAPI.Order_GetMain g1 in order1)
                {
                    if (g1.completeOrderNo.Substring(0, g1.completeOrderNo.IndexOf("-")) == o1)
                    {
                        orderitemlist.Add(g1);
                    }
                }
                orderlist.Add(orderitemlist);
            }

            foreach (List<MOMOAPI.Order_GetMain> po1 in orderlist)
            {

                if (po1.Count > 0)
                {

                    // Writes the first 14 characters of completeOrderNo to the debug output; this
                    // is the same prefix later stored as deal_code. A shorter number throws here.
                    Debug.WriteLine(po1[0].completeOrderNo.Substring(0, 14));
                    // Each group is imported on its own. DownloadTradeDetailNew may return early
                    // when a local order already exists for the group's deal code.
                    DownloadTradeDetailNew(po1);
                }
            }

            #endregion 

            #region 超商 SM门市取(true)
            //超商 SM门市取(true)
            List<MOMOAPI.Order_SMGetMain> order2 = GenOrderList2("true", inputOrderID, "");




            // Same grouping as the home-delivery pass, applied to the rows from the store-pickup
            // query called with "true".
            List<string> listOrderID2 = new List<string>();

            List<List<MOMOAPI.Order_SMGetMain>> orderlist2 = new List<List<MOMOAPI.Order_SMGetMain>>();

            List<MOMOAPI.Order_SMGetMain> orderitemlist2 = new List<MOMOAPI.Order_SMGetMain>();


            foreach (MOMOAPI.Order_SMGetMain o1 in order2)
            {
                string p_orderID = o1.completeOrderNo.Substring(0, o1.completeOrderNo.IndexOf("-"));

                if (!listOrderID2.Contains(p_orderID))
                {
                    listOrderID2.Add(p_orderID);
                }

            }


            foreach (string o1 in listOrderID2)
            {
                orderitemlist2 = new List<MOMOAPI.Order_SMGetMain>();
                foreach (MOMOAPI.Order_SMGetMain g1 in order2)
                {
                    if (g1.completeOrderNo.Substring(0, g1.completeOrderNo.IndexOf("-")) == o1)
                    {
                        orderitemlist2.Add(g1);
                    }
                }
                orderlist2.Add(orderitemlist2);
            }



            // Every store-pickup group is imported through DownloadTradeDetailNew2, which marks it
            // with CATCH = Y so that SendGood later uses the store-pickup confirmation.
            foreach (List<MOMOAPI.Order_SMGetMain> po2 in orderlist2)
            {

                if (po2.Count > 0)
                {
                    Debug.WriteLine(po2[0].completeOrderNo.Substring(0, 14));
                    DownloadTradeDetailNew2(po2);
                }
            }


            #endregion 

            #region 超商 SM, 不限門市(false)
            //超商 SM 不限門市(false)
            List<MOMOAPI.Order_SMGetMain> order3 = GenOrderList2("false", inputOrderID, "");

                
            // Third pass. GenOrderList2 with "false" sends storeType "23" instead of an empty
            // string. The grouping and import steps are the same as in the second pass.
            List<string> listOrderID3 = new List<string>();


            List<List<MOMOAPI.Order_SMGetMain>> orderlist3 = new List<List<MOMOAPI.Order_SMGetMain>>();

            List<MOMOAPI.Order_SMGetMain> orderitemlist3 = new List<MOMOAPI.Order_SMGetMain>();


            foreach (MOMOAPI.Order_SMGetMain o1 in order3)
            {
                string p_orderID = o1.completeOrderNo.Substring(0, o1.completeOrderNo.IndexOf("-"));

                if (!listOrderID3.Contains(p_orderID))
                {
                    listOrderID3.Add(p_orderID);
                }

            }


            foreach (string o1 in listOrderID3)
            {
                orderitemlist3 = new List<MOMOAPI.Order_SMGetMain>();
                foreach (MOMOAPI.Order_SMGetMain g1 in order3)
                {
                    if (g1.completeOrderNo.Substring(0, g1.completeOrderNo.IndexOf("-")) == o1)
                    {
                        orderitemlist3.Add(g1);
                    }
                }
                orderlist3.Add(orderitemlist3);
            }



            foreach (List<MOMOAPI.Order_SMGetMain> po3 in orderlist3)
            {

                if (po3.Count > 0)
                {
                    Debug.WriteLine(po3[0].completeOrderNo.Substring(0, 14));
                    DownloadTradeDetailNew2(po3);
                }
            }

            #endregion 




        }


        #endregion  



        /// <summary>
        /// Ships one local order. It skips return and exchange orders, asks CheckOrderStat whether
        /// the marketplace still lists the order as unsent, then calls sendGood and logs the
        /// outcome. Nothing is returned, so callers see the result only in the log.
        /// </summary>
        public void Complete(string orderId)
        {
            Log("MOMO发货程序开始:" + orderId);

           

            bool Errflag = false;
            string ErrMsg = string.Empty;

            // A non-empty RETURN or RORDR property marks the order as part of a return or an
            // exchange, and no shipment confirmation is sent for it.
            string retLoopTag = UMOrderBLL.Instance.GetOrderProperty(orderId, "RETURN");
            string retLoopOrd = UMOrderBLL.Instance.GetOrderProperty(orderId, "RORDR");
            if (!string.IsNullOrEmpty(retLoopTag) || !string.IsNullOrEmpty(retLoopOrd))
            {
                Log("退换货单不执行发货:" + retLoopTag + retLoopOrd);
            }
            else
            {
                // CheckOrderStat returns false in two cases: the order is no longer listed as
                // unsent while it has SLENO, or SLENO equals the literal that triggers the warning
                // mail. Both cases end here without shipping.
                if (CheckOrderStat(orderId))
                {

                    string sBigSKUflag = string.Empty;

                    // Reads CREFE, the same property that CheckOrderStat parses for the order
                    // date.
                    OrderDS.OrderPropertyRow drrow = OrderManager.Instance.GetDTOrderProperty(orderId).FindByOrderIDKey(orderId, "CREFE");

                    if (drrow != null)
                    {
                        sBigSKUflag = drrow.Value.Trim();
                    }

                    // sendGood returns true only when every confirmation step left its error text
                    // empty.
                    Errflag = sendGood(orderId, ref ErrMsg);

                    if (Errflag == true)
                    {
                        Log("MOMOOrder Completed(" + orderId + ")执行成功!");
                    }
                    else
                    {
                        // Errors that say the order was already shipped or shipped twice are
                        // logged with tag F. Any other error is logged with tag R.
                        if (ErrMsg.Contains("重复发货") || ErrMsg.Contains("已经发货"))
                        {
                            Log("MOMO发货出错(" + orderId + ") 错误信息：" + ErrMsg, "F");
                        }
                        else
                        {
                            Log("MOMO发货出错并尝试重新发货(" + orderId + ") 错误信息：" + ErrMsg, "R");

                        }
                    }
                }
                else
                {
                    Log("MOMO发货状态:" + orderId + "已经发货");
                }
                // Logged for every order that reaches this branch, whether shipping was attempted
                // or not.
                Log("MOMO发货程序结束:" + orderId);
            }
            
        }



        #region 查询订单

        /// <summary>
        /// Queries unsent home-delivery orders over a date window. Without orderTime the window
        /// runs from today minus 15 days through today. With orderTime it runs from that day minus
        /// 14 through that day plus 14, which is 29 calendar days. The hour and minute arguments
        /// 00/00 and 23/59 span each end day from midnight to 23:59.
        /// </summary>
        private List<MOMOAPI.Order_GetMain> GenOrderList(string stat = "", string orderid = "", string orderTime = "")
        {
            // Replaced by the query result below; the empty list is never returned on its own.
            List<MOMOAPI.Order_GetMain> orderList = new List<MOMOAPI.Order_GetMain>();

            //默认查询最近15天
            string startDate = DateTime.Now.AddDays(-15).ToString("yyyy/MM/dd");
            string endDate = DateTime.Now.ToString("yyyy/MM/dd");

            if (orderTime != "")
            {
                // Convert.ToDateTime parses with the current culture. CheckOrderStat passes
                // yyyy/MM/dd text, and an unparsable value throws FormatException.
                DateTime baseTime = Convert.ToDateTime(orderTime);
                startDate = baseTime.AddDays(-14).ToString("yyyy/MM/dd");
                endDate = baseTime.AddDays(14).ToString("yyyy/MM/dd");
            }

            orderList = MOMOAPI.Instance.Order_unsendCompanyQuery(startDate, "00", "00", endDate, "23", "59", "", "", orderid, "", "");
            return orderList;
        }

        /// <summary>
        /// Same window rules as GenOrderList, applied to the store-pickup query. specialStore is
        /// compared only with the literal "false": that value sets storeType to "23", and any other
        /// value, including "true", leaves it empty.
        /// </summary>
        private List<MOMOAPI.Order_SMGetMain> GenOrderList2(string specialStore, string orderid = "", string orderTime = "")
        {
            List<MOMOAPI.Order_SMGetMain> orderList = new List<MOMOAPI.Order_SMGetMain>();

            //默认查询最近15天
            string startDate = DateTime.Now.AddDays(-15).ToString("yyyy/MM/dd");
            string endDate = DateTime.Now.ToString("yyyy/MM/dd");

            if (orderTime != "")
            {
                DateTime baseTime = Convert.ToDateTime(orderTime);
                startDate = baseTime.AddDays(-14).ToString("yyyy/MM/dd");
                endDate = baseTime.AddDays(14).ToString("yyyy/MM/dd");
            }

            string storeType = "";
            if (specialStore == "false") storeType = "23";

            orderList = MOMOAPI.Instance.Order_unsendStoresQuery(startDate, "00", "00", endDate, "23", "59", "", "", orderid, "", "N", storeType);
            return orderList;
        }

        /// <summary>
        /// Third-party delivery query with the same window rules; delyGB is passed through, and
        /// "01" is a fixed argument.
        /// </summary>
        private List<MOMOAPI.Order_ThdGetMain> GenOrderList3(string delyGB, string orderid = "", string orderTime = "")
        {
            List<MOMOAPI.Order_ThdGetMain> orderList = new List<MOMOAPI.Order_ThdGetMain>();

            //默认查询最近15天
            string startDate = DateTime.Now.AddDays(-15).ToString("yyyy/MM/dd");
            string endDate = DateTime.Now.ToString("yyyy/MM/dd");

            if (orderTime != "")
            {
                DateTime baseTime = Convert.ToDateTime(orderTime);
                startDate = baseTime.AddDays(-14).ToString("yyyy/MM/dd");
                endDate = baseTime.AddDays(14).ToString("yyyy/MM/dd");
            }

            orderList = MOMOAPI.Instance.unsendThirdQuery(startDate, "00", "00", endDate, "23", "59", "", "", "", "", "", delyGB, "01");
            return orderList;
        }

        #endregion



        #region 拉单

        /// <summary>
        /// Imports one group of home-delivery rows that share a parent number. Header fields and
        /// the duplicate check use order[0], and every row becomes one item.
        /// </summary>
        private void DownloadTradeDetailNew(List<MOMOAPI.Order_GetMain> order)
        {
            // The first 14 characters of the first row's completeOrderNo are the deal code.
            // GetGenedOrderID looks up a local order already created for that code in this mall.
            string genedOrderID = OrderManager.Instance.GetGenedOrderID(MOMOSetting.UNION_MALL_ID, order[0].completeOrderNo.Substring(0, 14));
            bool subCodeDownload = UMOrderBLL.Instance.CheckOrderSubCodeDownload(MOMOSetting.UNION_MALL_ID, order[0].completeOrderNo);

            // Returns without importing when a local order exists for the deal code and
            // CheckOrderSubCodeDownload is false for the first row's full number. When no local
            // order exists, the group is always imported.
            if (!string.IsNullOrEmpty(genedOrderID) && !subCodeDownload)
                return;

            // GetOrderMOMO returns null after logging and mailing a mapping error, so nothing is
            // generated or saved for a group it cannot parse.
            Order newOrder = GetOrderMOMO(order);
            if (newOrder == null)
                return;

            Debug.Write("\n下载订单详情" + newOrder.deal_code);

            // The order is normal only when isRedStr is 正常 (normal) and the type is 一般訂單 (regular
            // order). Any other combination, such as an exchange-delivery order, is saved with
            // WAITP = Y.
            bool isNormal = order[0].isRedStr == "正常" && order[0].orderGbStr == "一般訂單";

            // The local ID is generated before any property is saved, so the properties, the order
            // and the sub-codes all share it.
            string newOrderID = OrderManager.Instance.GenNewUnionMallOrderID("TW");
            processMsg = "MOMO拉单开始:" + newOrderID + ":" + newOrder.deal_code;
            Log(processMsg);

            if (!isNormal)
            {
                OrderManager.Instance.SaveOrderPropertye(newOrderID, "WAITP", "Y");
            }
            // CFROM = MOMO is the value SendGood checks before it sends any confirmation for this
            // order.
            OrderManager.Instance.SaveOrderPropertye(newOrderID, "CFROM", "MOMO");

            // The order is saved after its properties.
            MyController.SaveOrder(newOrder, newOrderID, MOMOSetting.UNION_MALL_ID);

            // Each item's itemOrderId, which is the row's full completeOrderNo, is passed to
            // SubOrderCode. SendGood later reads the subcode rows back through OrderGetChildItem
            // and confirms each code separately.
            foreach (OrderItem item in newOrder.item_list)
            {
                UMOrderBLL.Instance.SubOrderCode(newOrderID, newOrder.deal_code, item.itemOrderId, item.skun, MOMOSetting.UNION_MALL_ID);
            }

            processMsg = "MOMO拉单完成:" + newOrderID + ":" + newOrder.deal_code;
            Log(processMsg);
            Debug.Write("完成一次拉单" + newOrderID);
        }

        /// <summary>
        /// Store-pickup counterpart of DownloadTradeDetailNew. GetOrderMOMO2 has no try/catch and
        /// always returns an Order, so there is no null check here, and a mapping exception
        /// propagates to DownloadOrder.
        /// </summary>
        private void DownloadTradeDetailNew2(List<MOMOAPI.Order_SMGetMain> order)
        {
            string genedOrderID = OrderManager.Instance.GetGenedOrderID(MOMOSetting.UNION_MALL_ID, order[0].completeOrderNo.Substring(0, 14));
            bool subCodeDownload = UMOrderBLL.Instance.CheckOrderSubCodeDownload(MOMOSetting.UNION_MALL_ID, order[0].completeOrderNo);

            if (!string.IsNullOrEmpty(genedOrderID) && !subCodeDownload)
                return;

            Order newOrder = GetOrderMOMO2(order);
            Debug.Write("\n下载订单详情" + newOrder.deal_code);

            // Same normal-order rule as the home-delivery import: anything other than 正常 together
            // with 一般訂單 gets WAITP = Y.
            bool isNormal = order[0].isRedStr == "正常" && order[0].orderGbStr == "一般訂單";

            string newOrderID = OrderManager.Instance.GenNewUnionMallOrderID("TW");
            processMsg = "MOMO拉单开始:" + newOrderID + ":" + newOrder.deal_code;
            Log(processMsg);

            if (!isNormal)
            {
                OrderManager.Instance.SaveOrderPropertye(newOrderID, "WAITP", "Y");
            }
            OrderManager.Instance.SaveOrderPropertye(newOrderID, "CFROM", "MOMO");

            //超取订单
            if (newOrder.express_Name == "商城超取")
            {
                // GetOrderMOMO2 always sets express_Name to 商城超取 (mall store pickup), so every
                // order on this path gets SFROM, CATCH = Y and a process-log entry with the pickup
                // store name. CATCH = Y later routes SendGood to the store-pickup confirmation.
                OrderManager.Instance.SaveOrderPropertye(newOrderID, "SFROM", "momo超取");
                OrderManager.Instance.SaveOrderPropertye(newOrderID, "CATCH", "Y");
                // The first two log arguments are slices of the new ID: characters 3 to 4, and
                // characters 0 to 2.
                OrderManager.Instance.SaveDTProcessLog(newOrderID.Substring(3, 2), newOrderID.Substring(0, 3), newOrderID, "超取订单:MOMO超取门市 " + newOrder.receive_addr, "系统拉单", "N");
            }

            MyController.SaveOrder(newOrder, newOrderID, MOMOSetting.UNION_MALL_ID);

            foreach (OrderItem item in newOrder.item_list)
            {
                // Sub-order codes are recorded exactly as in the home-delivery import, so SendGood
                // confirms each pickup row by its own number.
                UMOrderBLL.Instance.SubOrderCode(newOrderID, newOrder.deal_code, item.itemOrderId, item.skun, MOMOSetting.UNION_MALL_ID);
            }

            processMsg = "MOMO拉单完成:" + newOrderID + ":" + newOrder.deal_code;
            Log(processMsg);
            Debug.Write("完成一次拉单" + newOrderID);
        }

        /// <summary>
        /// Third-party delivery counterpart, built from GetOrderMOMO3. The duplicate check, the
        /// WAITP and CFROM properties, the save and the sub-codes follow the same steps as
        /// DownloadTradeDetailNew2.
        /// </summary>
        private void DownloadTradeDetailNew3(List<MOMOAPI.Order_ThdGetMain> order)
        {
            string genedOrderID = OrderManager.Instance.GetGenedOrderID(MOMOSetting.UNION_MALL_ID, order[0].completeOrderNo.Substring(0, 14));
            bool subCodeDownload = UMOrderBLL.Instance.CheckOrderSubCodeDownload(MOMOSetting.UNION_MALL_ID, order[0].completeOrderNo);

            if (!string.IsNullOrEmpty(genedOrderID) && !subCodeDownload)
                return;

            Order newOrder = GetOrderMOMO3(order);
            Debug.Write("\n下载订单详情" + newOrder.deal_code);

            bool isNormal = order[0].isRedStr == "正常" && order[0].orderGbStr == "一般訂單";

            string newOrderID = OrderManager.Instance.GenNewUnionMallOrderID("TW");
            processMsg = "MOMO拉单开始:" + newOrderID + ":" + newOrder.deal_code;
            Log(processMsg);

            if (!isNormal)
            {
                OrderManager.Instance.SaveOrderPropertye(newOrderID, "WAITP", "Y");
            }
            OrderManager.Instance.SaveOrderPropertye(newOrderID, "CFROM", "MOMO");

            //超取订单
            if (newOrder.express_Name == "商城超取")
            {
                OrderManager.Instance.SaveOrderPropertye(newOrderID, "SFROM", "momo超取");
                OrderManager.Instance.SaveOrderPropertye(newOrderID, "CATCH", "Y");
                OrderManager.Instance.SaveDTProcessLog(newOrderID.Substring(3, 2), newOrderID.Substring(0, 3), newOrderID, "超取订单:MOMO超取门市 " + newOrder.receive_addr, "系统拉单", "N");
            }

            MyController.SaveOrder(newOrder, newOrderID, MOMOSetting.UNION_MALL_ID);

            foreach (OrderItem item in newOrder.item_list)
            {
                UMOrderBLL.Instance.SubOrderCode(newOrderID, newOrder.deal_code, item.itemOrderId, item.skun, MOMOSetting.UNION_MALL_ID);
            }

            processMsg = "MOMO拉单完成:" + newOrderID + ":" + newOrder.deal_code;
            Log(processMsg);
            Debug.Write("完成一次拉单" + newOrderID);
        }

        /// <summary>
        /// Maps one group of home-delivery rows to an Order. Header fields come from the first row,
        /// and item prices are grossed up by dividing by 0.85. Any exception is logged and mailed,
        /// and the method returns null so the caller imports nothing for that group.
        /// </summary>
        private Order GetOrderMOMO(List<MOMOAPI.Order_GetMain> order)
        {
            Order newOrder = new Order();
            try
            {
                // Only the two listed order types set ReturnOrder; any other type leaves the
                // Order's default value.
                switch (order[0].orderGbStr)
                {
                    case "一般訂單":
                        newOrder.ReturnOrder = false;
                        break;
                    case "交換配送訂單":
                        newOrder.ReturnOrder = true;
                        break;
                }

                newOrder.buyer_uin = order[0].receiverMobile == null ? string.Empty : order[0].receiverMobile;
                newOrder.buyer_name = order[0].custName == null ? string.Empty : order[0].receiver;
                newOrder.Remark = order[0].remark5VStr == null ? string.Empty : order[0].remark5VStr;
                // Single quotes in the remark are replaced by spaces.
                newOrder.Remark = newOrder.Remark.Replace("'", " ");
                newOrder.buyerRemark = order[0].msg;
                // Joins the buyer message and the claim reason with "|". A message "hi" with a
                // null reason gives "hi|".
                newOrder.buyerRemark = newOrder.buyerRemark + "|" + order[0].claimReason;
                newOrder.MallOrderStatus = order[0].isRedStr;
                // deal_code is the same 14-character prefix that DownloadTradeDetailNew uses for
                // its duplicate check.
                newOrder.deal_code = order[0].completeOrderNo.Substring(0, 14);
                // Both create_time and pay_time take lastPricDate.
                newOrder.create_time = order[0].lastPricDate;
                newOrder.pay_time = order[0].lastPricDate;
                newOrder.dealPayTypeDesc = "ATM轉帳";

                //收货地址: 縣市 區 地址
                string address = order[0].receiverAddr == null ? string.Empty : order[0].receiverAddr;
                // Splits the address on spaces. The first token is the city, and if it contains 市
                // or 縣 after its first character, the next token is the district. For example,
                // "臺北市 中正區 some road" gives city 臺北市 and district 中正區. A non-empty address with no
                // space, or with no space after the district, makes Substring throw; the catch
                // below handles it.
                if (!string.IsNullOrEmpty(address))
                {
                    string province = "臺灣";
                    string city = address.Substring(0, address.IndexOf(" ")).Trim();
                    string district = "";

                    if (city.IndexOf("市") > 0 || city.IndexOf("縣") > 0)
                    {
                        address = address.Substring(address.IndexOf(" ")).Trim();
                        district = address.Substring(0, address.IndexOf(" ")).Trim();
                    }

                    newOrder.province = province.Trim();
                    newOrder.city = city.Trim();
                    newOrder.district = district.Trim();
                }

                // receive_addr keeps the full original address, not the remainder left after the
                // city was cut off.
                newOrder.receive_addr = order[0].receiverAddr;
                newOrder.receive_name = order[0].receiver;
                newOrder.receive_mobile = order[0].receiverMobile;
                newOrder.receive_postcode = order[0].postNo;
                newOrder.receive_tel = order[0].receiverTel;
                newOrder.receive_info = order[0].msgNote;
                newOrder.express_Name = order[0].delyGbStr;
                newOrder.express_Number = order[0].slipNo;

                string invoiceTitle = "momo商城";
                // An empty invoiceNo means no invoice is needed. Otherwise the invoice title is
                // the fixed text above.
                if (string.IsNullOrEmpty(order[0].invoiceNo))
                {
                    newOrder.invoice_info = "不需要开具发票";
                }
                else
                {
                    newOrder.invo_title = invoiceTitle;
                    newOrder.invoice_info = "需要开具发票  发票抬头  " + invoiceTitle;
                }

                // Freight is set to 0 and is not included in totalCash.
                newOrder.freight = 0;
                newOrder.express_Name = order[0].delyGbStr;
                newOrder.express_Code = order[0].slipNo;

                List<OrderItem> itemList = new List<OrderItem>();
                decimal totalCash = 0;

                foreach (MOMOAPI.Order_GetMain goods in order)
                {
                    // buyPrice is divided by 0.85 through double and rounded to 4 places, half
                    // away from zero: 85 gives 100.0000 and 100 gives 117.6471. The count comes
                    // from syslast.
                    decimal price = Convert.ToDecimal(goods.buyPrice);
                    price = Math.Round(Convert.ToDecimal(Convert.ToDouble(price) / 0.85), 4, MidpointRounding.AwayFromZero);
                    int count = Convert.ToInt32(goods.syslast);

                    // Resolves the local SKU in three steps. It tries GetLongSKU_TW first. If that
                    // is empty, it fetches products by the merchant goods number, saves their
                    // mappings and retries with GetSkunBySite. If still empty, it fetches products
                    // by the marketplace goods code and retries by the merchant number again. An
                    // item can still end up with an empty skun.
                    string skun = UMOrderBLL.Instance.GetLongSKU_TW(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);
                    if (skun == "")
                    {
                        //按商家货号同步商品对照
                        List<MOMOAPI.Product_GetMain_Simple> products = MOMOAPI.Instance.Product_queryGoodsBasicData("", "", goods.entpGoodsNo, "");
                        foreach (MOMOAPI.Product_GetMain_Simple product in products)
                        {
                            UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, product.ENTP_GOOD_NO.ToString(), product.GOODS_CODE, "1");
                        }
                        skun = UMOrderBLL.Instance.GetSkunBySite(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);

                        if (skun == "")
                        {
                            //按商城商品编号同步商品对照
                            products = MOMOAPI.Instance.Product_queryGoodsBasicData(goods.goodsCode, "", "", "");
                            foreach (MOMOAPI.Product_GetMain_Simple product in products)
                            {
                                UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, product.ENTP_GOOD_NO.ToString(), product.GOODS_CODE, "1");
                            }
                            skun = UMOrderBLL.Instance.GetSkunBySite(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);
                        }
                    }

                    // totalCash sums the grossed-up price times the count; two units bought at 85
                    // add 200.
                    totalCash += price * count;

                    OrderItem item = new OrderItem();
                    item.skun = skun;
                    item.item_RetailPrice = price;
                    item.item_Count = count;
                    item.item_name = goods.goodsName;
                    // The row's full completeOrderNo becomes the item's order ID, which is later
                    // stored as its sub-order code.
                    item.itemOrderId = goods.completeOrderNo;
                    itemList.Add(item);
                }

                newOrder.totalCash = totalCash;
                newOrder.item_list = itemList;
            }
            catch (Exception ex)
            {
                // The error is logged and mailed with the first row's number for the whole group;
                // returning null tells the caller to skip the group.
                Log("提取订单出错:" + ex.Message);
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "C"), "BEIBEI 提取订单出错 ", order[0].completeOrderNo + " " + ex.Message);
                return null;
            }
            return newOrder;
        }

        /// <summary>
        /// Store-pickup mapping. Unlike GetOrderMOMO it has no try/catch, it takes the buyer name
        /// from the masked field, and it uses the pickup store name as the receiver address.
        /// </summary>
        private Order GetOrderMOMO2(List<MOMOAPI.Order_SMGetMain> order)
        {
            Order newOrder = new Order();

            switch (order[0].orderGbStr)
            {
                case "一般訂單":
                    newOrder.ReturnOrder = false;
                    break;
                case "交換配送訂單":
                    newOrder.ReturnOrder = true;
                    break;
            }

            newOrder.buyer_uin = "buyer@shop.example";
            newOrder.buyer_name = order[0].custNameMask == null ? string.Empty : order[0].custNameMask;
            newOrder.Remark = order[0].remark5VStr == null ? string.Empty : order[0].remark5VStr;
            newOrder.Remark = newOrder.Remark.Replace("'", " ");
            newOrder.buyerRemark = order[0].msg;
            // buyerRemark joins the message and the reason with "|", as in GetOrderMOMO.
            newOrder.buyerRemark = newOrder.buyerRemark + "|" + order[0].reason;
            newOrder.MallOrderStatus = order[0].isRedStr;
            newOrder.deal_code = order[0].completeOrderNo.Substring(0, 14);
            newOrder.create_time = order[0].lastPricDate;
            newOrder.pay_time = order[0].lastPricDate;
            newOrder.dealPayTypeDesc = "ATM轉帳";
            // DownloadTradeDetailNew2 tests this fixed express_Name to mark the order as store
            // pickup.
            newOrder.express_Name = "商城超取";

            //超取门市
            string storeName = order[0].storeIdName == null ? string.Empty : order[0].storeIdName;
            // Province, city, postcode, mobile and telephone are fixed values here and are not
            // read from the row.
            string province = "臺灣";
            string city = "台北市";

            newOrder.province = province.Trim();
            newOrder.city = city.Trim();
            newOrder.receive_addr = storeName;
            newOrder.receive_name = order[0].Receiver;
            newOrder.receive_info = order[0].msgNote;
            newOrder.receive_mobile = "";
            newOrder.receive_tel = "";
            newOrder.receive_postcode = "00000";

            string invoiceTitle = "momo商城";
            if (string.IsNullOrEmpty(order[0].invoiceNo))
            {
                newOrder.invoice_info = "不需要开具发票";
            }
            else
            {
                newOrder.invo_title = invoiceTitle;
                newOrder.invoice_info = "需要开具发票  发票抬头" + invoiceTitle;
            }

            newOrder.freight = 0;

            List<OrderItem> itemList = new List<OrderItem>();
            decimal totalCash = 0;

            foreach (MOMOAPI.Order_SMGetMain goods in order)
            {
                decimal price = Convert.ToDecimal(goods.buyPrice);
                // Same 0.85 gross-up and three-step SKU resolution as GetOrderMOMO, so totalCash
                // is computed the same way.
                price = Math.Round(Convert.ToDecimal(Convert.ToDouble(price) / 0.85), 4, MidpointRounding.AwayFromZero);
                int count = Convert.ToInt32(goods.syslast);

                string skun = UMOrderBLL.Instance.GetLongSKU_TW(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);
                if (skun == "")
                {
                    //按商家货号同步商品对照
                    List<MOMOAPI.Product_GetMain_Simple> products = MOMOAPI.Instance.Product_queryGoodsBasicData("", "", goods.entpGoodsNo, "");
                    foreach (MOMOAPI.Product_GetMain_Simple product in products)
                    {
                        UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, product.ENTP_GOOD_NO.ToString(), product.GOODS_CODE, "1");
                    }
                    skun = UMOrderBLL.Instance.GetSkunBySite(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);

                    if (skun == "")
                    {
                        //按商城商品编号同步商品对照
                        products = MOMOAPI.Instance.Product_queryGoodsBasicData(goods.goodsCode, "", "", "");
                        foreach (MOMOAPI.Product_GetMain_Simple product in products)
                        {
                            UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, product.ENTP_GOOD_NO.ToString(), product.GOODS_CODE, "1");
                        }
                        skun = UMOrderBLL.Instance.GetSkunBySite(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);
                    }
                }

                totalCash += price * count;

                OrderItem item = new OrderItem();
                item.skun = skun;
                item.item_RetailPrice = price;
                item.item_Count = count;
                item.item_name = goods.goodsName;
                item.itemOrderId = goods.completeOrderNo;
                itemList.Add(item);
            }

            newOrder.totalCash = totalCash;
            newOrder.item_list = itemList;

            return newOrder;
        }

        /// <summary>
        /// Third-party delivery mapping. It is like GetOrderMOMO2, but express_Name and
        /// receive_addr carry the delivery name, and buyerRemark has no reason suffix.
        /// </summary>
        private Order GetOrderMOMO3(List<MOMOAPI.Order_ThdGetMain> order)
        {
            Order newOrder = new Order();

            switch (order[0].orderGbStr)
            {
                case "一般訂單":
                    newOrder.ReturnOrder = false;
                    break;
                case "交換配送訂單":
                    newOrder.ReturnOrder = true;
                    break;
            }

            newOrder.buyer_uin = "buyer@shop.example";
            newOrder.buyer_name = order[0].custNameMask == null ? string.Empty : order[0].custNameMask;
            newOrder.Remark = order[0].remark5VStr == null ? string.Empty : order[0].remark5VStr;
            newOrder.Remark = newOrder.Remark.Replace("'", " ");
            newOrder.buyerRemark = order[0].msg;
            newOrder.MallOrderStatus = order[0].isRedStr;
            newOrder.deal_code = order[0].completeOrderNo.Substring(0, 14);
            newOrder.create_time = order[0].lastPricDate;
            newOrder.pay_time = order[0].lastPricDate;
            newOrder.dealPayTypeDesc = "ATM轉帳";
            newOrder.express_Name = "商城超取|" + order[0].orderDelyGbName;

            //配送方式|取货地址
            string pickupAddress = order[0].orderDelyGbName == null ? string.Empty : order[0].orderDelyGbName + "|";
            pickupAddress += order[0].outplaceAddr == null ? string.Empty : order[0].outplaceAddr;
            string province = "臺灣";
            string city = "台北市";

            newOrder.province = province.Trim();
            newOrder.city = city.Trim();
            newOrder.receive_addr = pickupAddress;
            newOrder.receive_name = order[0].receiverMask;
            // receive_info joins the note and the masked receiver address with "|".
            newOrder.receive_info = order[0].msgNote + "|" + order[0].receiverAddrMask;
            newOrder.receive_mobile = "";
            newOrder.receive_tel = "";
            newOrder.receive_postcode = "00000";

            string invoiceTitle = "momo商城";
            if (string.IsNullOrEmpty(order[0].invoiceNo))
            {
                newOrder.invoice_info = "不需要开具发票";
            }
            else
            {
                newOrder.invo_title = invoiceTitle;
                newOrder.invoice_info = "需要开具发票  发票抬头" + invoiceTitle;
            }

            newOrder.freight = 0;

            List<OrderItem> itemList = new List<OrderItem>();
            decimal totalCash = 0;

            foreach (MOMOAPI.Order_ThdGetMain goods in order)
            {
                decimal price = Convert.ToDecimal(goods.buyPrice);
                // Same gross-up as the other mappings: a buyPrice of 100 becomes 117.6471.
                price = Math.Round(Convert.ToDecimal(Convert.ToDouble(price) / 0.85), 4, MidpointRounding.AwayFromZero);
                int count = Convert.ToInt32(goods.syslast);

                string skun = UMOrderBLL.Instance.GetLongSKU_TW(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);
                if (skun == "")
                {
                    //按商家货号同步商品对照
                    List<MOMOAPI.Product_GetMain_Simple> products = MOMOAPI.Instance.Product_queryGoodsBasicData("", "", goods.entpGoodsNo, "");
                    foreach (MOMOAPI.Product_GetMain_Simple product in products)
                    {
                        UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, product.ENTP_GOOD_NO.ToString(), product.GOODS_CODE, "1");
                    }
                    skun = UMOrderBLL.Instance.GetSkunBySite(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);

                    if (skun == "")
                    {
                        //按商城商品编号同步商品对照
                        products = MOMOAPI.Instance.Product_queryGoodsBasicData(goods.goodsCode, "", "", "");
                        foreach (MOMOAPI.Product_GetMain_Simple product in products)
                        {
                            UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, product.ENTP_GOOD_NO.ToString(), product.GOODS_CODE, "1");
                        }
                        skun = UMOrderBLL.Instance.GetSkunBySite(goods.entpGoodsNo, MOMOSetting.UNION_MALL_ID);
                    }
                }

                totalCash += price * count;

                OrderItem item = new OrderItem();
                item.skun = skun;
                item.item_RetailPrice = price;
                item.item_Count = count;
                item.item_name = goods.goodsName;
                item.itemOrderId = goods.completeOrderNo;
                itemList.Add(item);
            }

            newOrder.totalCash = totalCash;
            newOrder.item_list = itemList;

            return newOrder;
        }

        #endregion



        #region 發貨
        /// <summary>
        /// Returns true when the order should still be shipped. It parses the order date from CREFE
        /// and queries the three unsent lists within 14 days of that date. It returns false when no
        /// list shows the order and SLENO exists. Failing that, it also returns false when SLENO
        /// equals a fixed literal, and in that case it mails a warning.
        /// </summary>
        public bool CheckOrderStat(string orderid)
        {
            Log("MOMO开始检测是否已发货:" + orderid);
            // Starts as true, so an order without SLENO, or one still listed by any query, is
            // shipped.
            Boolean Flag = true;

            string saleNo = string.Empty;

            //订单日期 yyyy/MM/dd
            OrderDS.OrderPropertyRow drRefer = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
            // CREFE must exist and start with yyyyMMdd. Slashes are inserted after the fourth and
            // sixth characters to give yyyy/MM/dd for the query window. A missing CREFE row throws
            // here.
            string orderTime = drRefer.Value.Substring(0, 8);
            orderTime = orderTime.Substring(0, 4) + "/" + orderTime.Substring(4, 2) + "/" + orderTime.Substring(6, 2);

            //SaleNO=MOMO订单号
            OrderDS.OrderPropertyRow drrow = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLENO");

            #region 一般訂單
            // Home-delivery and both store-pickup queries are checked here, by the MOMO order
            // number when SLENO is set.
            string queryOrderNo = drrow != null ? drrow.Value.Trim() : orderid;
            // These queries use the order date, so each window is that day plus or minus 14 days
            // instead of the last 15 days.
            List<MOMOAPI.Order_GetMain> order1 = GenOrderList("", queryOrderNo, orderTime);
            #endregion

            #region 超商 SM門市取(true)
            //超商 SM 門市取(true)
            List<MOMOAPI.Order_SMGetMain> order2 = GenOrderList2("true", queryOrderNo, orderTime);
            #endregion

            //超商 SM 不限門市(false)
            List<MOMOAPI.Order_SMGetMain> order3 = GenOrderList2("false", queryOrderNo, orderTime);

            // If no query still lists the order as unsent and it has an SLENO property, it is
            // treated as already shipped.
            if (order1.Count == 0 && order2.Count == 0 && order3.Count == 0 && drrow != null)
            {
                Log("MOMO已经执行过发货:" + orderid);
                Flag = false;
            }
            else if (drrow != null && drrow.Value == "????")
            {
                // Also returns false. The warning mail goes to the F and T roles, and to the C
                // role list with fixed extra recipients appended.
                Flag = false;

                //发送邮件提醒相关同事
                StringBuilder mailmsg = new StringBuilder();
                mailmsg.AppendLine("<span>MOMO发货出现关闭订单,已经发货:");
                mailmsg.AppendLine("</br>");
                mailmsg.AppendLine("出错信息:警告,货物已经发货,但是MOMO后台订单为关闭订单!发货同事必需馬上跟進抽起货物! 避免公司損失及跟進后回覆MOMO商城同事");
                mailmsg.AppendLine("</br>");
                mailmsg.AppendLine("详细参数: ");
                mailmsg.AppendLine("</br>");
                mailmsg.AppendLine("商城订单编号= " + saleNo);
                mailmsg.AppendLine("</br>");
                mailmsg.AppendLine("其他参数: " + orderid);
                mailmsg.AppendLine("</br>");
                mailmsg.AppendLine("操作人:" + System.Environment.UserName);
                mailmsg.AppendLine("</br>");
                mailmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                mailmsg.AppendLine("</br>");
                mailmsg.AppendLine("</span>");

                string mailtitle = ("警告! 發貨同事馬上抽起以下MOMO訂單" + orderid + "包裹,  货物已经发货,但是MOMO后台订单为关闭订单!");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "C") + "delivery@shop.example;service@shop.example;", mailtitle, mailmsg.ToString());

                             
            }


            return Flag;
        }


        /// <summary>
        /// Sends the shipping confirmation for an order or for its merged orders. The tracking
        /// number comes from the order header's ExpressNo. Error text from every SendGood call is
        /// concatenated into errMessage, and the result is true only when that text stays empty.
        /// </summary>
        private bool sendGood(string orderID, ref string errMessage)
        {
            bool sendGoodRes = true;

            OrderManager.Instance.RemoveAllOrderCache();

            string iccInventCode = string.Empty;

            //合并订单
            OrderDS.OrderPropertyRow drMailFenNUM = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "MERGF");
            //快遞公司
            OrderDS.OrderPropertyRow drShipCompany = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "SLEND");
            //MOMO订单头
            OrderDS.OrderHeaderDataTable drOrderHeader = OrderManager.Instance.GetDTOrderHeader(orderID);

            // Only the first header row is used; an empty ExpressNo leaves iccInventCode empty.
            if (drOrderHeader.Count > 0 && string.IsNullOrEmpty(drOrderHeader[0].ExpressNo) == false)
            {
                iccInventCode = drOrderHeader[0].ExpressNo;
            }


            // Without a tracking number nothing is sent; the error goes into errMessage and the
            // process log.
            if (!string.IsNullOrEmpty(iccInventCode))
            {
                // A missing SLEND carrier returns false at once, before any confirmation is
                // attempted.
                if (drShipCompany == null)
                {
                    errMessage = "没有快递公司";
                    return false;
                }
                if (drMailFenNUM != null)
                {
                    // MERGF holds order IDs separated by semicolons. Each non-empty entry is
                    // shipped with this order's tracking number and its errors are appended;
                    // "A;B;" ships A and B and skips the empty tail.
                    string[] orderHaveFoxviwReturnPropertyArray = drMailFenNUM.Value.Trim().Split(';');

                    foreach (string tempOrder in orderHaveFoxviwReturnPropertyArray)
                    {
                        if (tempOrder != string.Empty)
                        {
                            errMessage += SendGood(tempOrder, iccInventCode);
                        }
                    }
                }
                else
                {
                    // Without merged orders, only this order is shipped, and its error text
                    // replaces errMessage.
                    errMessage = SendGood(orderID, iccInventCode);
                }
            }
            else
            {
                errMessage = errMessage + "没有快递单号";
                OrderManager.Instance.SaveDTProcessLog("TW", "GIO", orderID, "自动发货错误!错误信息:没有快递单号", "系统拉单", "N");
            }

            if (errMessage.Length > 0) sendGoodRes = false;  //发货失败
            return sendGoodRes;

        }



        /// <summary>
        /// MOMO發貨
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="sinvCode"></param>
        /// <returns></returns>
        private string SendGood(string orderID, string sinvCode)
        {
            // Returns the error text for one order, or an empty string on success. Work starts
            // only when a CFROM property exists: CATCH, the sub-order codes, the tracking number
            // and the carrier are loaded inside that branch. With no CFROM row every field stays
            // empty, no confirmation is sent, and success is logged.
            List<string> listOrderID = new List<string>();

            string iccInventCode = string.Empty;
            string saleNo = string.Empty;
            string mallFormClass = string.Empty;
            string errMessage = string.Empty;
            bool stor_Flag = false;

            #region 获取订单信息

            OrderDS.OrderPropertyRow drMallType = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "CFROM");
            if (drMallType != null)
            {
                mallFormClass = drMallType.Value.Trim();

                OrderDS.OrderPropertyRow drRefer = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "CREFE");

                // 超取标记
                OrderDS.OrderPropertyRow catchOrder = null;
                // A failure while reading CATCH is ignored, and the order is then treated as home
                // delivery.
                try
                {
                    catchOrder = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "CATCH");
                }
                catch (Exception) { }

                if (catchOrder != null)
                {
                    // Only a trimmed Y, in any case, selects the store-pickup confirmation.
                    stor_Flag = ((catchOrder.Value.Trim().ToUpper() == "Y")) ? true : false;
                }


                // Sub-order codes are loaded only when CREFE exists. Otherwise listOrderID stays
                // empty, and both confirmation loops below make no calls.
                if (drRefer != null)
                {
                    string sRefer = drRefer.Value.Trim();
                    listOrderID = OrderGetChildItem(orderID);
                }

                // An empty sinvCode falls back to the header's ExpressNo. sendGood always passes a
                // non-empty value.
                if (string.IsNullOrEmpty(sinvCode))
                {
                    //获取发货单号
                    OrderDS.OrderHeaderDataTable iccInventCodeTable = OrderManager.Instance.GetDTOrderHeader(orderID);
                    if (iccInventCodeTable.Count > 0 && string.IsNullOrEmpty(iccInventCodeTable[0].ExpressNo) == false)
                    {
                        iccInventCode = iccInventCodeTable[0].ExpressNo;
                    }
                }
                else {
                    iccInventCode = sinvCode;
                }
                                


                //快递公司
                saleNo = GetShipCodeMOMO(orderID);
                // An unknown carrier is recorded as an error, and the home-delivery confirmation
                // below is skipped.
                if (saleNo == "ERROR")
                {
                    errMessage = errMessage + "MOMO自动发货，出错，" + orderID + "没有快递公司";
                }


            }
            #endregion

            #region 发送

            // Confirmations are sent only for orders whose CFROM is MOMO, in any case.
            if (mallFormClass.ToUpper() == "MOMO")
            {
                OrderDS.OrderPropertyRow drSFROM = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "SFROM");

                if (drSFROM != null && drSFROM.Value.Trim().ToUpper() == "MOMO")
                {
                    mallFormClass = "MOMO";
                }

                // Store-pickup orders are confirmed per sub-order code with
                // Order_unsendStoresFinish. This path runs even when the carrier lookup returned
                // ERROR, which has already added its error text.
                if (stor_Flag) // 超取(SM)
                {
                    List<MOMOAPI.Order_SMConfirmMain> confrimMain = new List<MOMOAPI.Order_SMConfirmMain>();

                    for (int i = 0; i < listOrderID.Count; i++)
                    {

                        confrimMain = MOMOAPI.Instance.Order_unsendStoresFinish(listOrderID[i], "可出货");


                        // A sub-order fails when the first result's confirmOkCnt is not "1".
                        // Unlike the home-delivery loop, an empty result adds no error here.
                        if (confrimMain.Count > 0 && confrimMain[0].confirmOkCnt != "1")
                        {
                            errMessage = errMessage + "MOMO超取确认失败:" + listOrderID[i] + ";";
                        }
                    }
                }
                else if (saleNo != "ERROR")
                {
                    //Order_unsendCompanyConfirm（订单号, 状态, 失败原因, 打印联数, 物流公司代号, 关单出货代号）
                    List<MOMOAPI.Order_ConfirmMain> confrimMain = new List<MOMOAPI.Order_ConfirmMain>();

                    for (int i = 0; i < listOrderID.Count; i++)
                    {

                        // Each sub-order code is confirmed with the carrier name from
                        // GetShipCodeMOMO and the tracking number.
                        confrimMain = MOMOAPI.Instance.Order_unsendCompanyConfirm(listOrderID[i], "已配送", "", "", saleNo, iccInventCode);

                        // An empty result counts as a failed confirmation.
                        if (confrimMain == null || confrimMain.Count == 0 || confrimMain[0].confirmOkCnt != "1")
                        {
                            errMessage = errMessage + "MOMO配送确认失败:" + listOrderID[i] + ";";
                        }
                    }
                }
            }


            // The process log records success only when no step added error text.
            if (errMessage.Length == 0)
            {
                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "自动发货成功!", "系统拉单", "N");
            }
            else
            {
                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "自动发货错误!  错误信息:" + errMessage, "系统拉单", "N");
            }
            #endregion
            return errMessage;
        }


        /// <summary>
        /// MOMO快递公司名称
        /// </summary>        
        private string GetShipCodeMOMO(string orderid)
        {
            // Maps the trimmed, upper-cased SLEND code to the carrier name sent in the
            // confirmation. ZJB, COD and OVE each map to a name, and any other code gives ERROR.
            // SLEND must exist, because a missing row throws here.
            OrderDS.OrderPropertyRow drshipCompAndChannel = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");

            string ShipCodeMOMO = "";

            switch (drshipCompAndChannel.Value.Trim().ToUpper())
            {
                case "ZJB":
                    ShipCodeMOMO = "宅急便";
                    break;
                case "COD":
                    ShipCodeMOMO = "EMS";
                    break;
                case "OVE":
                    ShipCodeMOMO = "EMS国际快递";
                    break;
                default:
                    break;

            }

            // An unmapped code returns ERROR, which SendGood turns into an error and a skipped
            // home-delivery confirmation.
            if (ShipCodeMOMO == "") ShipCodeMOMO = "ERROR";
            return ShipCodeMOMO;
        }





        #endregion

        #region common

        /// <summary>
        /// Returns the distinct trimmed subcode values for the order, in row order. Duplicates are
        /// dropped, so a code stored twice is confirmed only once.
        /// </summary>
        private List<string> OrderGetChildItem(string OrderId)
        {
            DataTable dt = UMOrderBLL.Instance.GetSubOrderCode(OrderId);

            List<string> ls = new List<string>();

            string scode = string.Empty;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                scode = "";
                // Each pass resets scode before reading, so the value always comes from the
                // current row.
                scode = dt.Rows[i]["subcode"].ToString().Trim();

                if (!ls.Contains(scode)) ls.Add(scode);
            }

            return ls;
        }



        #endregion


        #region 发送消息和通知函数
        /// <summary>
        /// Mails a notice to the F, U and C email roles. Only Message has &lt; and &gt; removed;
        /// Title goes into the HTML body and the subject as given. The body ends with the current
        /// user and machine names.
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            //去掉"<" 和 ">"两个符号，这两个符号邮件不能传输
            Message = Message.Replace("<", "");
            Message = Message.Replace(">", "");
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<span>" + Title + ":");
            sb.AppendLine("</br>");
            sb.AppendLine("提示信息:");
            sb.AppendLine("</br>");
            sb.AppendLine(Message);
            sb.AppendLine("</br>");
            sb.AppendLine("操作人:" + Environment.UserName);
            sb.AppendLine("</br>");
            sb.AppendLine("操作机号:" + Environment.MachineName);
            sb.AppendLine("</br>");
            sb.AppendLine("</span>");

            string mailBody = sb.ToString();
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "U"), Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "C"), Title, mailBody);
        }
        #endregion


    }



}
