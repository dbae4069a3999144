/*
 * Synchronises orders from the Yihaodian platform into the local order and sales system from two
 * sources: the platform's order web service, and Excel sales reports placed in a configured
 * folder. Download pulls API orders in status 38 from the last seven days. It then reads every
 * spreadsheet not yet prefixed with (已完成), folds its rows into one order per sale date and sign,
 * and saves each new order with a sale transaction. Afterwards it renames the files and calls
 * GenCrctdr once per payment date. Modify reruns the spreadsheet path, cancelling and re-saving
 * orders already generated, while ClearSendGood and Completed push express numbers back to the
 * platform through SendGoods. The fields readFiles, fileDirectory, findDealCode and itemCode carry
 * state between methods, so callers set them before the methods that read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using LeFeng.POP.OpenAPI;
using UnionMallSync.YHDOrder;
using System.Data;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;

namespace UnionMallSync.Yihaodian
{
    /// <summary>
    /// 一号店订单实现类
    /// </summary>
    public class YihaodianOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Creates the OrderController on first access and reuses it afterwards, so every save,
        /// lookup and express-number call in this instance goes through one controller.
        /// </summary>
        public OrderController MyController { 
            get
            {
                if (myController == null) myController = new OrderController();
                return myController;
            } 
        }
        private OrderController myController = null;

        public void SaveOrder()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Re-imports the spreadsheet folder for orders that were already generated. Each such
        /// order has its local order marked X and its recorded sale cancelled, and is then saved
        /// again under a fresh order ID with a new sale transaction. Orders with an error, with no
        /// items, or with no existing mapping are skipped.
        /// </summary>
        public void Modify()
        {
            fileDirectory = Properties.Settings.Default.YIHAODIANFile;
            OrderManager.Instance.RemoveAllOrderCache();
            // Must be a fresh list before GetOrderListYihaodian runs, because that method appends
            // every spreadsheet it reads and the loop at the end renames exactly those files.
            readFiles = new List<string>();
            List<Order> list = this.GetOrderListYihaodian(fileDirectory);
            foreach (Order order in list)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    string unionMallOrderID = OrderManager.Instance.GetGenedOrderID("YIHAODIAN", order.deal_code);
                    if (string.IsNullOrEmpty(unionMallOrderID))
                    {
                        continue;
                    }

                    OrderManager.Instance.UpdateOrderStatus("GIO", "CN", unionMallOrderID, "X");
                    // The sale to cancel is identified by the INVOC property stored with the old
                    // order; its trimmed value must parse as an int, otherwise int.Parse throws
                    // and the run stops before any file is renamed.
                    int transactionID = int.Parse(OrderManager.Instance.GetDTOrderProperty(unionMallOrderID).FindByOrderIDKey(unionMallOrderID, "INVOC").Value.Trim());
                    string cr_id = "999";
                    string shop_id = "CIA01";
                    // The cancellation is booked on the date part of pay_time against shop CIA01
                    // and register 999, the same values GetOrderListYihaodian assigns to
                    // spreadsheet orders.
                    SalesTransactionLogicManager.Instance.CancelSale(DateTime.Parse(order.pay_time).Date, shop_id, cr_id, transactionID);

                    // A new ID is generated instead of reusing the old one, so the re-saved order
                    // and its sale transaction are separate from the cancelled records.
                    unionMallOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                    MyController.SaveOrder(order, unionMallOrderID, "YIHAODIAN");
                    MyController.SaveSaleTransection(order, unionMallOrderID);
                }
            }
            foreach (string filepath in readFiles)
            {
                // Adds the (已完成) prefix that GetOrderListYihaodian checks to skip files on later
                // runs; for example C:\YIHAODIANFILE\a.xls becomes C:\YIHAODIANFILE\(已完成)a.xls.
                File.Move(filepath, Path.GetDirectoryName(filepath) + "\\(已完成)" + Path.GetFileName(filepath));
            }
        }
        /// <summary>
        /// Runs both import paths in sequence and collects every rejected order into errorMsg,
        /// which is mailed once at the end if it is not empty.
        /// </summary>
        public void Download()
        {
            string errorMsg = string.Empty;

            OrderManager.Instance.RemoveAllOrderCache();

            Log("YIHAODIAN API拉单程序开始:");

            List<Order> apilist = this.GetOrderList();

            Log("YIHAODIAN API订单数量:" + apilist.Count);

            foreach (Order order in apilist)
            {
                // SucceedOrderList is reached through OrderController rather than this instance,
                // so a deal code recorded earlier in the process is skipped without another
                // lookup.
                if (OrderController.SucceedOrderList.Contains(order.deal_code))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    //判断订单是否已存在，防止订单丢失重新生成
                    string unionMallOrderID = OrderManager.Instance.GetGenedOrderID(YihaodianSetting.UNION_MALL_ID, order.deal_code);
                    // A new local ID is created only when no order is mapped to this deal code
                    // yet. An existing mapping means the order was imported before, so its code
                    // goes into SucceedOrderList and GetOrderList drops it on later pages and
                    // runs.
                    if (string.IsNullOrEmpty(unionMallOrderID))
                    {
                        unionMallOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                        Log("YIHAODIAN API拉单开始:" + unionMallOrderID + ":" + order.deal_code);
                        // API orders are saved with the extra CN argument and, unlike spreadsheet
                        // orders, without a sale transaction.
                        MyController.SaveOrder(order, unionMallOrderID, YihaodianSetting.UNION_MALL_ID, "CN");
                        Log("YIHAODIAN API拉单完成:" + unionMallOrderID + ":" + order.deal_code);
                    }
                    else
                    {
                        OrderController.SucceedOrderList.Add(order.deal_code);
                    }

                }
                else
                {
                    Log("YIHAODIAN API拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    errorMsg += string.Format("YIHAODIAN API拉单错误信息：{0}:{1}\r\n", order.deal_code, order.genOrderError);
                }
            }
            Log("YIHAODIAN API拉单程序结束:");

            Log("YIHAODIAN拉单程序开始:");
            // The folder comes from application settings and replaces the field's default path
            // before any file is read.
            fileDirectory = Properties.Settings.Default.YIHAODIANFile;
            readFiles = new List<string>();
            List<Order> list = this.GetOrderListYihaodian(fileDirectory);
            list.Sort(new CompareOrder());
            Log("YIHAODIAN订单数量:" + list.Count);
            //按照创建日期从远到近的顺序载入Excel里的订单数据正常部分
            List<DateTime> crctdrs = new List<DateTime>();
            foreach (Order order in list)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // Orders whose create time fails Tools.Instance.checkDate are logged and
                    // mailed as past the settlement date and not saved. Their file is still
                    // renamed at the end, because it was already added to readFiles while reading.
                    if (!Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                    {
                        Log("YIHAODIAN拉单错误信息：" + order.deal_code + ":" + order.create_time+"超过结算日期", "F");
                        errorMsg += string.Format("YIHAODIAN拉单错误信息：{0}:{1}超过结算日期" + "<br>", order.deal_code, order.create_time);
                        continue;
                    }
                    // Spreadsheet orders are keyed under the literal YIHAODIAN and a deal code
                    // built from sale date and sign. A row whose date and sign were imported on an
                    // earlier run therefore finds its deal code mapped, and nothing is saved
                    // again.
                    string unionMallOrderID = OrderManager.Instance.GetGenedOrderID("YIHAODIAN", order.deal_code);
                    if (string.IsNullOrEmpty(unionMallOrderID))
                    {
                        unionMallOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                        Log("YIHAODIAN拉单开始:" + unionMallOrderID + ":" + order.deal_code);
                        MyController.SaveOrder(order, unionMallOrderID, "YIHAODIAN");
                        Log("YIHAODIAN拉单完成:" + unionMallOrderID + ":" + order.deal_code);
                        Log("YIHAODIAN拉销售开始:" + unionMallOrderID + ":" + order.deal_code);
                        // The sale transaction is written right after the order, using the same
                        // new ID.
                        MyController.SaveSaleTransection(order, unionMallOrderID);
                        Log("YIHAODIAN拉销售完成:" + unionMallOrderID + ":" + order.deal_code);
                        // Only the date part of pay_time is kept, and each date only once, so
                        // several orders paid on the same day lead to a single GenCrctdr call.
                        if (!crctdrs.Contains(DateTime.Parse(order.pay_time).Date))
                        {
                            crctdrs.Add(DateTime.Parse(order.pay_time).Date);
                        }
                    }
                }
                else
                {
                    Log("YIHAODIAN拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    errorMsg += string.Format("YIHAODIAN拉单错误信息：{0}:{1}" + "<br>", order.deal_code, order.genOrderError);
                }
            }
            foreach (string filepath in readFiles)
            {
                // Renaming happens before the GenCrctdr calls, so files are marked done even if
                // one of those calls throws.
                File.Move(filepath, Path.GetDirectoryName(filepath) + "\\(已完成)" + Path.GetFileName(filepath));
            }
            foreach (DateTime crctdr in crctdrs)
            {
                // Uses the same shop CIA01 and register 999 that spreadsheet orders carry.
                MyController.GenCrctdr("CIA01", "999", crctdr);
            }
            if (!string.IsNullOrEmpty(errorMsg))
            {
                // Recipients come from GetEmailRole for this mall with roles F, T and C, passed to
                // SendMail in that order.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YihaodianSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YihaodianSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YihaodianSetting.UNION_MALL_ID, "C"), "YIHAODIAN拉单错误信息", errorMsg);
            }
            Log("YIHAODIAN拉单程序结束:");
        }
        /// <summary>
        /// OrderID here is the local order ID; SendGoods maps it to the platform id through the
        /// stored YHDID property.
        /// </summary>
        public void Completed(string OrderID)
        {
            SendGoods(OrderID);
        }

        public void Cancel()
        {
            throw new System.NotSupportedException();
        }

        public void Cancel(string orderid)
        {

        }

        public void Refund()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Re-sends shipment data for status 38 platform orders from the last seven days. An order
        /// is sent only if its local order exists, has Status Y and carries an express number
        /// longer than five characters after trimming; every other order is left untouched.
        /// </summary>
        public void ClearSendGood()
        {
            OrderManager.Instance.RemoveAllOrderCache();
            List<Order> sendList = GetSendOrderList();
            foreach (Order item in sendList)
            {
                string unionMallOrderID = OrderManager.Instance.GetGenedOrderID(YihaodianSetting.UNION_MALL_ID, item.deal_code);
                if (!string.IsNullOrEmpty(unionMallOrderID))
                {
                    OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(unionMallOrderID);
                    if (dt.Count > 0)
                    {
                        // An express number of five characters or fewer after trimming, such as
                        // 12345, is not sent, while 123456 is.
                        if (dt[0].Status == "Y" && dt[0].ExpressNo.Trim().Length > 5)
                        {
                            SendGoods(unionMallOrderID);
                        }
                    }
                }
            }
        }

        public void GotAPayment(string OrderID)
        {
            throw new System.NotSupportedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// 获取一号店订单数据
        /// </summary>
        /// <returns></returns>
        private List<Order> GetOrderList()
        {
            // Builds one paged getOrders request for orders in status 38 and converts each
            // returned platform order into the local Order shape. The conversion covers address,
            // phones, invoice remark, item lines and, when the charged amount falls short, a
            // negative adjustment line.
            List<Order> orders = new List<Order>();
            UnionMallSync.YHDOrder.order order = new UnionMallSync.YHDOrder.order();
            order.orderStatusList = new long?[] { 38 };
            orderInfo orderinfo = new orderInfo();
            orderinfo.order = order;
            orderRequest request = new orderRequest();
            request.dateType = 1;
            request.info = orderinfo;
            request.pageRows = 10;
            request.pageRowsSpecified = true;
            request.checkCode = YihaodianSetting.CHECKCODE;

            // The start keeps only the date of seven days ago and forces 000000 as its time, so
            // the window begins at midnight; the end is the current time to the second.
            request.startDateTime = DateTime.Now.AddDays(-7).ToString("yyyyMMdd000000");
            request.endDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");

            OrderOperatorServiceAopImplService oos = new OrderOperatorServiceAopImplService();
            int curpage = 1;
            // Pages are fetched from 1 upward. The loop stops on a response with orderCount zero,
            // or after processing one whose orderCount is below the page size of 10, so a response
            // reporting 10 leads to another request.
            while (true)
            {
                request.curPage = curpage++;
                request.curPageSpecified = true;
                UnionMallSync.YHDOrder.orderResponse response = oos.getOrders(request);
                if (response.orderCount > 0)
                {
                    foreach (orderInfo orderinfos in response.orderInfos)
                    {
                        UnionMallSync.YHDOrder.order yihaodianOrder = orderinfos.order;
                        // Deal codes already handled in this process are dropped here, before any
                        // conversion work.
                        if (OrderController.SucceedOrderList.Contains(yihaodianOrder.orderCode))
                        {
                            continue;
                        }

                        Order orderitem = new Order();
                        orderitem.deal_code = yihaodianOrder.orderCode;
                        orderitem.eshopOrderID = yihaodianOrder.id.ToString();
                        // buyer_uin is the platform end-user ID followed by a fixed mail-domain
                        // suffix.
                        orderitem.buyer_uin = yihaodianOrder.endUserId + "yihaodian@eshop.example";
                        orderitem.totalCash = (decimal)yihaodianOrder.orderAmount;
                        orderitem.create_time = yihaodianOrder.orderCreateTime.ToString();
                        orderitem.freight = (decimal)yihaodianOrder.orderDeliveryFee;
                        orderitem.buyer_name = yihaodianOrder.goodReceiverName;
                        orderitem.receive_name = orderitem.buyer_name;

                        string province = yihaodianOrder.goodReceiverProvince;
                        // For the four municipalities the province value already names the city,
                        // so everything shifts down a level. province stays unset, city takes the
                        // province, district takes the platform city, and the county is not used.
                        if (province.Contains("北京") || province.Contains("天津") || province.Contains("上海") || province.Contains("重庆"))
                        {
                            orderitem.city = yihaodianOrder.goodReceiverProvince;
                            orderitem.district = yihaodianOrder.goodReceiverCity;
                            orderitem.receive_addr = orderitem.city + orderitem.district + yihaodianOrder.goodReceiverAddress;
                        }
                        else
                        {
                            orderitem.province = yihaodianOrder.goodReceiverProvince;
                            orderitem.city = yihaodianOrder.goodReceiverCity;
                            orderitem.district = yihaodianOrder.goodReceiverCounty;
                            orderitem.receive_addr = orderitem.province + orderitem.city + orderitem.district + yihaodianOrder.goodReceiverAddress;
                        }
                        orderitem.receive_postcode = yihaodianOrder.goodReceiverPostCode;
                        //增加判断货到付款的移动电话为空时，将固定电话转到移动电话字段，自取仓货到付款
                        if (!string.IsNullOrEmpty(yihaodianOrder.goodReceiverMoblie) && !string.IsNullOrEmpty(yihaodianOrder.goodReceiverPhone))
                        {
                            orderitem.receive_mobile = yihaodianOrder.goodReceiverMoblie;
                            orderitem.receive_tel = yihaodianOrder.goodReceiverPhone;
                        }
                        else if (!string.IsNullOrEmpty(yihaodianOrder.goodReceiverMoblie))
                        {
                            // With only one number present it fills both fields, so a mobile-only
                            // order has identical receive_mobile and receive_tel; with neither,
                            // both are empty strings.
                            orderitem.receive_mobile = yihaodianOrder.goodReceiverMoblie;
                            orderitem.receive_tel = yihaodianOrder.goodReceiverMoblie;
                        }
                        else if (!string.IsNullOrEmpty(yihaodianOrder.goodReceiverPhone))
                        {
                            orderitem.receive_mobile = yihaodianOrder.goodReceiverPhone;
                            orderitem.receive_tel = yihaodianOrder.goodReceiverPhone;
                        }
                        else
                        {
                            orderitem.receive_mobile = "";
                            orderitem.receive_tel = "";
                        }
                        orderitem.pay_time = yihaodianOrder.orderPaymentConfirmDate.ToString();
                        // The payment description is a fixed constant for all API orders.
                        orderitem.dealPayTypeDesc = "工商银行银行转账";
                        // Value 0 keeps the delivery remark, and 1 to 3 prefix it with the invoice
                        // kind, title and first entry of detailAmounts. Any other value leaves
                        // buyerRemark as the new Order had it.
                        switch (yihaodianOrder.orderNeedInvoice)
                        {
                            case 0://不需要开发票
                                if (string.IsNullOrEmpty(yihaodianOrder.deliveryRemark))
                                    orderitem.buyerRemark = "";
                                else
                                    orderitem.buyerRemark = yihaodianOrder.deliveryRemark;
                                break;
                            case 1://普通发票(旧版)
                                orderitem.buyerRemark = "此单需要开旧版普通发票,发票抬头:" + yihaodianOrder.invoiceTitle + ",发票金额:" + yihaodianOrder.detailAmounts[0] + ",备注:" + yihaodianOrder.deliveryRemark;
                                break;
                            case 2://普通发票(新版)
                                orderitem.buyerRemark = "此单需要开新版普通发票,发票抬头:" + yihaodianOrder.invoiceTitle + ",发票金额:" + yihaodianOrder.detailAmounts[0] + ",备注:" + yihaodianOrder.deliveryRemark;
                                break;
                            case 3://增值发票
                                orderitem.buyerRemark = "此单需要开增值税发票,发票抬头:" + yihaodianOrder.invoiceTitle + ",发票金额:" + yihaodianOrder.detailAmounts[0] + ",备注:" + yihaodianOrder.deliveryRemark;
                                break;
                        }
                        // Each platform line maps outerId to skun with count and unit price;
                        // item_code is not set on these lines.
                        foreach (orderItem item in orderinfos.orderItems)
                        {
                            OrderItem subItem = new OrderItem();
                            subItem.skun = item.outerId;
                            subItem.item_name = item.productCName;
                            subItem.item_Count = (int)item.orderItemNum;
                            subItem.item_RetailPrice = (decimal)item.orderItemPrice;
                            orderitem.item_list.Add(subItem);
                        }
                        decimal ys = (decimal)yihaodianOrder.productAmount; //应收
                        // Example: orderAmount 95, productAmount 100 and delivery fee 5 give 95 -
                        // 100 - 5 = -10, so a line priced -10 for quantity 1 under the fixed item
                        // code is added. A zero or positive difference adds nothing.
                        decimal ss = orderitem.totalCash - ys - orderitem.freight; //实收-货款-运费=少收费用
                        if (ss < 0)
                        {
                            orderitem.item_list.Add(new OrderItem("010069000010199", ss, ss, 1, "促销活动扣减"));
                        }
                        orders.Add(orderitem);
                    }
                    if (response.orderCount < 10) break;
                }
                else
                    break;
            }

            return orders;
        }
        /// <summary>
        /// 获取要发货订单列表
        /// </summary>
        /// <returns></returns>
        private List<Order> GetSendOrderList()
        {
            // Uses the same status 38 filter, seven-day window and paging rule as GetOrderList,
            // but returns bare Orders holding only deal_code and does not consult
            // SucceedOrderList.
            List<Order> orders = new List<Order>();
            UnionMallSync.YHDOrder.order order = new UnionMallSync.YHDOrder.order();
            order.orderStatusList = new long?[] { 38 };
            orderInfo orderinfo = new orderInfo();
            orderinfo.order = order;
            orderRequest request = new orderRequest();
            request.dateType = 1;
            request.info = orderinfo;
            request.pageRows = 10;
            request.pageRowsSpecified = true;
            request.checkCode = YihaodianSetting.CHECKCODE;

            request.startDateTime = DateTime.Now.AddDays(-7).ToString("yyyyMMdd000000");
            request.endDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");

            OrderOperatorServiceAopImplService oos = new OrderOperatorServiceAopImplService();
            int curpage = 1;
            while (true)
            {
                request.curPage = curpage++;
                request.curPageSpecified = true;
                UnionMallSync.YHDOrder.orderResponse response = oos.getOrders(request);
                if (response.orderCount > 0)
                {
                    foreach (orderInfo orderinfos in response.orderInfos)
                    {
                        UnionMallSync.YHDOrder.order yihaodianOrder = orderinfos.order;
                        // The status is checked again on each returned order, so only orders
                        // reporting 38 are kept whatever the service returns.
                        if (yihaodianOrder.orderStatus == 38)
                        {
                            Order orderitem = new Order();
                            orderitem.deal_code = yihaodianOrder.orderCode;
                            orders.Add(orderitem);
                        }
                    }
                    if (response.orderCount < 10) break;
                }
                else
                    break;
            }

            return orders;
        }
        /// <summary>
        /// 发货
        /// </summary>
        /// <param name="OrderID"></param>
        private void SendGoods(string OrderID)
        {
            // The platform's numeric order id is read from the YHDID property saved with the local
            // order; its trimmed value must parse as an int.
            int orderid = int.Parse(OrderManager.Instance.GetDTOrderProperty(OrderID).FindByOrderIDKey(OrderID, "YHDID").Value.Trim());
            string erpshipno = MyController.GetExpressNo(OrderID);
            string shipname = MyController.GetShipCompanyName(OrderID, "");
            string shipid = string.Empty;
            // Carrier names containing EMS map to supplier code 1759, and every other carrier maps
            // to 1756.
            if (shipname.Contains("EMS"))
                shipid = "1759";
            else
                shipid = "1756";

            // Only id, express number and carrier are filled, and the matching Specified flags are
            // set so the XML serializer includes the id and supplier values.
            UnionMallSync.YHDOrder.order order = new UnionMallSync.YHDOrder.order();
            order.id = orderid;
            order.idSpecified = true;
            order.merchantExpressNbr = erpshipno;
            order.deliverySupplier = int.Parse(shipid);
            order.deliverySupplierSpecified = true;

            orderInfo orderinfo = new orderInfo();
            orderinfo.order = order;

            orderInfo[] oderinfos = new orderInfo[] { orderinfo };

            orderRequest request = new orderRequest();
            request.checkCode = YihaodianSetting.CHECKCODE;
            request.orderInfoList = oderinfos;


            OrderOperatorServiceAopImplService oos = new OrderOperatorServiceAopImplService();
            orderResponse response = oos.updateShipments(request);
            // A failure writes one summary process-log entry, then one process-log entry and one
            // log line per error detail, all with status N. A success is only logged, and a
            // response with neither errors nor updates records nothing.
            if (response.errorCount > 0)
            {
                //记录处理日志
                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", OrderID, "更新订单物流信息失败" + erpshipno, "订单发货", "N");
                foreach (errDetailInfo errorinfo in response.errInfos)
                {
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", OrderID, errorinfo.errorDes+" "+errorinfo.pkInfo, "订单发货", "N");
                    Log("更新订单物流信息失败:" + errorinfo.errorCode + " " + errorinfo.errorDes + " " + errorinfo.pkInfo, "F");
                }
            }
            else if (response.updateCount > 0)
            {
                Log("更新订单物流信息成功" + erpshipno);
            }
        }
        /// <summary>
        /// 获取订单商品信息
        /// </summary>
        /// <param name="skun"></param>
        /// <param name="qty"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private OrderItem GetOrderItem(string skun, int qty, decimal amount)
        {
            // A 12-character skun is widened to 15 by inserting 001 after the eighth character, so
            // ABCDEFGH1234 becomes ABCDEFGH0011234; other lengths pass unchanged. The unit price
            // is amount over qty rounded to four decimals, so 100 over 3 gives 33.3333, and a
            // return with negative qty and negative amount gets a positive price. Callers skip
            // zero quantities because qty is the divisor.
            OrderItem item = new OrderItem();
            item.item_AdjustPrice = 0;
            if (skun.Length == 12)
            {
                item.item_code = skun.Substring(0, 8) + "001" + skun.Substring(8, 4);
            }
            else
            {
                item.item_code = skun;
            }
            item.item_Count = qty;
            item.item_DetailLink = string.Empty;
            item.item_name = string.Empty;
            item.item_RetailPrice = decimal.Round(amount / (decimal)qty, 4);
            // skun and item_code end up identical, so later matches by item_code compare the
            // widened form.
            item.skun = item.item_code;

            return item;
        }

        /// <summary>
        /// Default folder; Modify and Download overwrite it from settings before reading.
        /// </summary>
        private string fileDirectory = "C:\\YIHAODIANFILE";
        //已读取、待标记完成的文件
        List<string> readFiles;

        /// <summary>
        /// 获取一号店Excel文件订单
        /// </summary>
        /// <returns></returns>
        public List<Order> GetOrderListYihaodian(string location)
        {
            // Reads every spreadsheet in the folder whose name lacks the (已完成) prefix and turns
            // its rows into orders. All rows sharing a sale date and sign become one order, and
            // rows with the same item code inside it are merged into one line. Each file read is
            // appended to readFiles, which must be assigned before this call.
            List<Order> ol = new List<Order>();
            string[] entries = Directory.GetFileSystemEntries(location);
            foreach (string str in entries)
            {
                if (Path.GetFileName(str).StartsWith("(已完成)"))
                    continue;
                // The text from the first dot in the full path onward must contain .xls, which
                // admits both .xls and .xlsx files.
                int num = str.IndexOf(".");
                if (num > 0)
                {
                    if (str.Substring(num, str.Length - num).Contains(".xls"))
                    {
                        string path = str;
                        if (File.Exists(path))
                        {
                            DataTable dt = this.ExcelToTable(path);
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                Order order = new Order();
                                // Rows without a last-sale time are skipped, which also drops
                                // blank rows read from the sheet.
                                string crdate = dt.Rows[i]["最后销售时间"].ToString();
                                if (string.IsNullOrEmpty(crdate))
                                    continue;
                                string productid = dt.Rows[i]["商品编号"].ToString();
                                string skun = string.Empty;
                                // If the sheet has no barcode column, the DataRow indexer throws
                                // and the SKU is looked up from the platform product number
                                // instead.
                                try
                                {
                                    skun = dt.Rows[i]["条码"].ToString();
                                }
                                catch
                                {
                                    skun = UnionMallBll.UMProductBLL.Instance.GetGIOSkuByUnimallItem(productid, "YIHAODIAN");
                                }
                                string amount = dt.Rows[i]["销售额"].ToString();
                                DateTime sd = DateTime.Parse(crdate);
                                int qty = int.Parse(dt.Rows[i]["销售数量"].ToString());
                                // Zero quantities are skipped. Positive ones are sales and
                                // negative ones returns, and they land in separate orders.
                                if (qty == 0)
                                    continue;
                                string type = string.Empty;
                                if (qty > 0)
                                {
                                    type = "  S";
                                }
                                else
                                {
                                    type = "  R";
                                }
                                // The deal code is the sale date as yyyy-MM-dd followed by two
                                // spaces and S or R, so one day's sales share one order and its
                                // returns another.
                                order.deal_code = sd.Date.ToString("yyyy-MM-dd") + type;
                                order.shop = "CIA01";
                                //销售员统一改成999
                                order.crid = "999";
                                order.employee = "salesclerk";
                                // OrderCompare decides whether an order with this key is already
                                // listed. If it is, the Order built above is discarded and the
                                // existing one is found through FindOrder, which reads
                                // findDealCode, so that field is set just before the Find call.
                                if (ol.Contains(order, new OrderCompare()))
                                {
                                    findDealCode = order.deal_code;
                                    Order od = ol.Find(FindOrder);
                                    if (string.IsNullOrEmpty(skun.Trim()))
                                    {
                                        // A blank skun does not stop the row from being added. It
                                        // records an error, and Download and Modify then skip the
                                        // whole order.
                                        od.genOrderError += "找不到款号:" + productid + "<br>";
                                    }
                                    OrderItem item = GetOrderItem(skun, qty, decimal.Parse(amount));
                                    itemCode = item.item_code;
                                    // ItemFinder compares against itemCode, which was just set
                                    // from the newly built item's code.
                                    OrderItem orderItem = od.item_list.Find(ItemFinder);
                                    if (orderItem != null)
                                    {
                                        // Merging keeps a weighted average price. An existing 2 at
                                        // 50 (m = 100) plus a row of 1 for 60 gives n = 160, a = 3
                                        // and a price of 53.3333, so totalCash changes by -100 + 3
                                        // × 53.3333, which is 59.9999 rather than 60 because of
                                        // rounding.
                                        decimal m = orderItem.item_RetailPrice * orderItem.item_Count;
                                        decimal n = m + decimal.Parse(amount);
                                        int q = orderItem.item_Count;
                                        int a = q + qty;
                                        orderItem.item_Count = a;
                                        orderItem.item_RetailPrice = decimal.Round((n / a), 4);
                                        od.totalCash = od.totalCash - m + (orderItem.item_Count * orderItem.item_RetailPrice);
                                    }
                                    else
                                    {
                                        od.item_list.Add(item);
                                        // A new line adds its rounded price times count, which can
                                        // differ from the row's amount by rounding; an amount of
                                        // 100 over 3 adds 99.9999.
                                        od.totalCash = od.totalCash + item.item_RetailPrice * item.item_Count;
                                    }
                                }
                                else
                                {
                                    // The first row for a key creates the order with fixed buyer,
                                    // address, contact and payment values; its create and pay
                                    // times are that row's last-sale time.
                                    order.buyer_name = "YIHAODIAN@eshop.example";
                                    order.buyer_uin = "YIHAODIAN@eshop.example";
                                    order.buyerRemark = string.Empty;
                                    order.city = "广州";
                                    order.create_time = crdate;
                                    order.cuponfee = 0;
                                    order.dealPayTypeDesc = "货到付款";
                                    order.district = "";
                                    order.freight = 0;
                                    order.item_list = new List<OrderItem>();
                                    OrderItem item = GetOrderItem(skun, qty, decimal.Parse(amount));
                                    order.item_list.Add(item);
                                    order.pay_time = crdate;
                                    order.province = "广东省";
                                    order.receive_addr = "广东省 广州";
                                    order.receive_mobile = string.Empty;
                                    order.receive_name = "YIHAODIAN@eshop.example";
                                    order.receive_postcode = "000000";
                                    order.receive_tel = "13000000000";
                                    order.totalCash = item.item_RetailPrice * item.item_Count;
                                    order.alyPayID = "YIHAODIAN@eshop.example";
                                    if (string.IsNullOrEmpty(skun.Trim()))
                                    {
                                        order.genOrderError += "找不到款号:" + productid + "<br>";
                                    }
                                    ol.Add(order);
                                }
                            }
                            // The file is listed here and renamed by the caller only after its
                            // orders have been saved. If an exception is thrown earlier, the file
                            // stays unmarked and is read again on the next run.
                            readFiles.Add(str);
                        }
                    }
                }
            }
            return ol;
        }
        /// <summary>
        /// Search key for FindOrder, set just before each ol.Find call.
        /// </summary>
        private string findDealCode;

        public bool FindOrder(Order order)
        {
            return order.deal_code == findDealCode;
        }
        private string itemCode;

        /// <summary>
        /// Predicate for item_list.Find, matching item_code against the itemCode field.
        /// </summary>
        private bool ItemFinder(OrderItem item)
        {
            bool flag = false;
            if (item.item_code == itemCode)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 读取excel文件内容
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DataTable ExcelToTable(string filePath)
        {
            // Opens the workbook with the Jet 4.0 provider. If that fails, it retries with ACE
            // 12.0, using Excel 12.0 Xml for .xlsx and Excel 8.0 otherwise. Every table from the
            // schema whose name does not end in an underscore is then selected into the same
            // DataTable, so rows from all sheets are appended together. A missing file yields an
            // empty table.
            DataTable dt = new DataTable();

            if (System.IO.File.Exists(filePath))
            {
                string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Extended Properties=Excel 8.0;";
                System.Data.OleDb.OleDbConnection conExcel = new System.Data.OleDb.OleDbConnection(strConn);
                try { conExcel.Open(); }
                catch
                {
                    strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=" + (Path.GetExtension(filePath).ToLower() == ".xlsx" ? "\"Excel 12.0 Xml\"" : "Excel 8.0") + ";";
                    conExcel = new System.Data.OleDb.OleDbConnection(strConn);
                    conExcel.Open();
                }

                DataTable tblSchema = conExcel.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null);//获取表信息
                // The schema connection is closed before selecting; each select uses its own new
                // connection, which the adapter opens and closes around Fill.
                conExcel.Close();
                for (int i = 0; i < tblSchema.Rows.Count; i++)
                {
                    string tableName = tblSchema.Rows[i]["Table_Name"].ToString();
                    if (tableName.EndsWith("_"))
                        continue;

                    // Closing brackets in the sheet name are doubled so the name stays inside the
                    // bracketed identifier.
                    string strSql = "select * from [" + tableName.Replace("]", "]]") + "]";

                    System.Data.OleDb.OleDbCommand selectCmd = new System.Data.OleDb.OleDbCommand(strSql, new System.Data.OleDb.OleDbConnection(strConn));//新建执行对象
                    System.Data.OleDb.OleDbDataAdapter adapter = new System.Data.OleDb.OleDbDataAdapter(selectCmd);
                    // Fill adds any columns missing from dt, so sheets with different headers
                    // widen the shared table.
                    adapter.Fill(dt);
                }
            }
            return dt;
        }
    }
}
