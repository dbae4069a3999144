/*
 * Pulls orders from the Lazada marketplaces MY, SG, ID and TH through LazadaOrder, rebuilds each
 * one as an internal Order and saves it through OrderController and OrderManager. It then pushes
 * progress back to Lazada by marking items packed and setting an invoice number. Failed-delivery
 * orders get a warehouse return order from the refund service, then a rebuy order posted to the
 * POS service. Canceled orders are flagged with order properties and announced by mail.
 * GetOrderDetailById and its warehouse twin fill a caller-supplied Order by ref and report
 * problems through order.genOrderError rather than by throwing, so every caller must check that
 * field before saving. The only shared state is the static Instance and its lazily created
 * OrderController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.LazadaNew.Bean;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Web;
using CalriTra.Lazada;
using System.Data;
using Tiger.EShop.BusinessLogic;
using System.Data.SqlClient;
using UnionMallBll;

namespace UnionMallSync.LazadaNew.Controller
{
    /// <summary>
    /// Its only state is the OrderController below. Every Lazada call builds a fresh LazadaOrder
    /// for the market code it is given, so no connection is shared between calls.
    /// </summary>
    public class LazadaController : Handler
    {
        /// <summary>
        /// Shared instance. No constructor is declared, so the implicit public one still lets other
        /// instances be created, each with its own controller.
        /// </summary>
        public static readonly LazadaController Instance = new LazadaController();
        private OrderController _myController;
        /// <summary>
        /// Creates the controller on first access and reuses it afterwards. SendGood assigns
        /// _myController directly and replaces whatever was cached.
        /// </summary>
        public OrderController MyController
        {
            get {
                if (_myController == null)
                    _myController = new OrderController();
                return _myController;
            }
        }

        /// <summary>
        /// Makes one list request, then two more requests per returned id (header plus items).
        /// Three ids therefore cost 1 + 6 calls. A null id list, or a null header for one id,
        /// throws out of the loop and discards the models already built.
        /// </summary>
        public List<LazadaOrderModel> GetOrders(string market, string types, int timeSpant)
        {
            List<LazadaOrderModel> models = new List<LazadaOrderModel>();
            List<string> ids = null;
            LazadaOrder myOrder = new LazadaOrder(market);
            ids = myOrder.GetOrders(types, timeSpant);
            for (int i = 0; i < ids.Count; i++)
            {
                string ss = ids[i];
                LazadaOrderModel model = myOrder.GetOrder(ss);
                List<LazadaOrderItem> itemList = myOrder.GetOrderItems(ss);
                model.Items = itemList;
                models.Add(model);
            }
            return models;
        }

        #region  已废弃的方法
        /// <summary>
        /// Each market runs in its own try, so a failure in MY still lets SG, ID and TH run,
        /// followed by the failed and canceled passes. Exceptions are swallowed here without any
        /// log entry.
        /// </summary>
        public void DownLoad()
        {
            try
            {
                DownloadOrderByMarket("MY");
            }
            catch (Exception) { }

            try
            {
                DownloadOrderByMarket("SG");
            }
            catch (Exception) { }
            try
            {
                DownloadOrderByMarket("ID");
            }
            catch (Exception) { }
            try
            {
                DownloadOrderByMarket("TH");
            }
            catch (Exception) { }

            try
            {
                GetFailedOrder();
            }
            catch (Exception) { }

            try
            {
                GetCancelOrder();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Unlike DownLoad, there is no per-market try here. An exception in one market skips the
        /// later markets and the closing log line, then surfaces to the caller.
        /// </summary>
        public void GetFailedOrder()
        {
            Log(LazadaSetting.site + "拉投递失败订单程序开始");
            DownloadFailedOrderByMarket("MY");
            DownloadFailedOrderByMarket("SG");
            DownloadFailedOrderByMarket("ID");
            DownloadFailedOrderByMarket("TH");
            Log(LazadaSetting.site + "拉投递失败订单程序结束");
        }

        /// <summary>
        /// Same shape as GetFailedOrder: the markets run in the order shown, and the first
        /// exception ends the whole pass.
        /// </summary>
        public void GetCancelOrder()
        {
            Log(LazadaSetting.site + "拉Cancel订单程序开始");
            DownloadCancelOrderByMarket("MY");
            DownloadCancelOrderByMarket("SG");
            DownloadCancelOrderByMarket("ID");
            DownloadCancelOrderByMarket("TH");
            Log(LazadaSetting.site + "拉Cancel订单程序结束");
        }

        /// <summary>
        /// Main intake loop for "pending" orders over the 7-unit window passed to
        /// LazadaOrder.GetOrders. For each order it dedupes, builds the Order, saves it under a new
        /// internal ID, and attaches the THOLD, market, order-number and address properties. It
        /// then marks the items packed and sets the invoice number. A failure in one step is logged
        /// and mailed; later steps for the same order still run, and the loop moves on to the next
        /// order.
        /// </summary>
        public void DownloadOrderByMarket(string market)
        {
            var getOrders = GetOrders(market, "pending", 7);
            foreach (var item in getOrders)
            {
                string order_id = item.order_id;
                // First dedupe, keyed on the Lazada order id. An existing generated ID skips the
                // order, except when it equals the fixed value tested here, which is let through
                // and reused at step 137.
                string existdOrderID = OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, order_id);
                if (!string.IsNullOrEmpty(existdOrderID) && existdOrderID != "GIOCNU0009328083")
                {
                    continue;
                }
                string MYAddress = string.Empty;
                string orderPayment = string.Empty;
                Order order = new Order();
                // After this call, MYAddress holds the buyer's real address as a JSON-like string,
                // and order holds the replacement fixed shipping address.
                GetOrderDetailById(market, order_id, ref order, ref MYAddress, ref orderPayment);
                // The "own warehouse" marker comes from GetOrderDetailById when no item is left to
                // ship. Such orders are skipped without any mail, unlike the other errors.
                if (order.genOrderError != null && order.genOrderError == "own warehouse")
                {
                    continue;
                }
                if (order.genOrderError.Length > 0)
                {
                    Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 拉单出错 订单号:" + order_id,
                         "", "", order.genOrderError, order_id, LazadaSetting.site + "拉单出错 订单号:" + order_id, true), LazadaSetting.site);
                    continue;
                }
                // Second dedupe, keyed on deal_code. GetOrderDetailById copies deal_code from the
                // header's order_id, so it normally matches order_id; the check only changes the
                // outcome if the two lookups disagree.
                existdOrderID = OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, order.deal_code);
                if (!(string.IsNullOrEmpty(existdOrderID) || existdOrderID == "GIOCNU0009328083"))
                {
                    continue;
                }
                // Reuses the fixed ID when it was returned; otherwise it allocates a fresh
                // internal ID with the "CN" prefix argument.
                if (existdOrderID != "GIOCNU0009328083")
                {
                    existdOrderID = OrderManager.Instance.GenNewUnionMallOrderID("CN");
                }
                Log(LazadaSetting.site + "_" + market + " 拉单开始:" + existdOrderID + ":" + order.deal_code);
                try
                {
                    // A failed save is marked with the WRONG property and mailed. The following
                    // steps still run against the same ID.
                    MyController.SaveOrder(order, existdOrderID, LazadaSetting.site);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " MyController.SaveOrder出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                Log(LazadaSetting.site + "_" + market + " 拉单完成:" + existdOrderID + ":" + order.deal_code);

                //生成订单成功之后  加上HOLD属性，这里操作是为了防止在下面的过程中出错导出 订单抛入不到待处理的队列里
                try
                {
                    // The format string uses hh, which is the 12-hour clock with no AM/PM marker.
                    // As a result 01:00 and 13:00 are stored alike, unlike the HH format used for
                    // the CANCL and HBACK stamps in HandleCancelOrder.
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "THOLD", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加THOLD出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                try
                {
                    // Stores the market as "LAZADA_" plus the code, for example "LAZADA_MY".
                    // SendGood and SetStatusToReadyToShip strip that prefix to recover the code,
                    // and the failure text names this step SFROM, the property
                    // HandleFailedOrderByMarket later requires.
                    UMOrderBLL.Instance.Lazada_UpdateOrderMarket(existdOrderID, "LAZADA_" + market);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加SFROM出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                try
                {
                    // Parses the OrderNumber value out of MYAddress. If GetOrderDetailById stopped
                    // early, MYAddress is empty, the parse throws, and the order ends up marked
                    // WRONG here.
                    SaveOrderNumber(existdOrderID, MYAddress);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加LZDON(LAZADA订单号码)出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                try
                {
                    // Stores the whole JSON-like client string as received, so the buyer's real
                    // address is kept apart from the fixed shipping address saved on the order.
                    UMOrderBLL.Instance.Lazada_UpdateClientAddress(existdOrderID, MYAddress);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加LZDAD(LAZADA客人地址)出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                //执行设置PACKAGED动作
                string message;
                message = string.Empty;
                // orderItemIds is the comma-joined list of Lazada item ids built in
                // GetOrderDetailById, for example "111,222". Only items that survived its filters
                // are packed.
                var isok = SetStatusToPacked(market, existdOrderID, order.orderItemIds, ref message);
                if (!isok)
                {
                    Log(LazadaSetting.site + "_" + market + " 设置pakaged失败:" + message);
                    Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 设置pakaged失败 " + existdOrderID + ":" +
                        order.deal_code, "", "", message, order_id, LazadaSetting.site + "_" + market + " 设置pakaged失败" + existdOrderID + ":" +
                        order.deal_code, true), LazadaSetting.site);
                    // When packing fails, the invoice step is skipped for this order, and the
                    // saved order keeps its THOLD property.
                    continue;
                }
                Log(LazadaSetting.site + "_" + market + " 设置pakaged完成:" + existdOrderID + ":" + order.deal_code);
                // The result is not checked, because SetInvoiceNumber logs and mails its own
                // failures.
                var bl = SetInvoiceNumber(market, order.orderItemIds, existdOrderID, ref message);
            }

        }

        /// <summary>
        /// Fills order from the Lazada header and items and never throws: every failure becomes
        /// text in order.genOrderError. The recipient fields are overwritten with a fixed address
        /// from a key/value table, and the buyer's real address, name, phone and order number go
        /// out through MYClientInfo.
        /// </summary>
        public void GetOrderDetailById(string market, string orderID, ref Order order, ref string MYClientInfo, ref string orderPayment)
        {
            // Cleared before the try, so any early return or caught exception leaves the caller
            // with an empty string rather than a stale value.
            MYClientInfo = string.Empty;
            try
            {
                string message = string.Empty;
                //获取LAZADA订单
                LazadaOrder myOrder = new LazadaOrder(market);
                LazadaOrderModel orderModel = myOrder.GetOrder(orderID);

                if (orderModel == null)
                {
                    // A null header ends the call with only genOrderError set, and the other order
                    // fields are left untouched.
                    message = "lazadaOrder request fail";
                    order.genOrderError = message;
                    return;
                }
                order.marketID = market;
                order.deal_code = orderModel.order_id;
                order.Remark = orderModel.remarks;
                order.dealPayTypeDesc = "PayOneer";
                order.pay_type = orderModel.payment_method;
                orderPayment = orderModel.payment_method;
                order.create_time = orderModel.created_at;
                // The payment time is set to the creation time, matching the existing note.
                order.pay_time = orderModel.created_at;//这里统一改为下单时间
                // These two lines read receive_mobile before it is assigned at step 302. They
                // therefore see the Order's value on entry, not the configured phone, and
                // buyer_uin is derived from that earlier value.
                if (order.receive_tel == null)
                    order.receive_tel = order.receive_mobile;
                order.buyer_uin = order.receive_mobile + "@shop.example";
                order.receive_postcode = orderModel.address_shipping.post_code;

                // Key/value rows matched on a "keys" column. The rows CNAddress, CNCity,
                // CNProvince, CNArea, CNPhone and CNName are looked up below.
                DataTable dtAddress = UMOrderBLL.Instance.Lazada_GetCNAddress();

                string address = string.Empty;
                // Joins the non-empty address lines with commas and drops the trailing comma. For
                // example, address1 "12 Jalan A", address2 null and address3 "KL" give "12 Jalan
                // A,KL,", which is trimmed to "12 Jalan A,KL".
                if (orderModel.address_shipping.address1 != null && orderModel.address_shipping.address1.Length > 0)
                {
                    address = address + orderModel.address_shipping.address1 + ",";
                }
                if (orderModel.address_shipping.address2 != null && orderModel.address_shipping.address2.Length > 0)
                {
                    address = address + orderModel.address_shipping.address2 + ",";
                }
                if (orderModel.address_shipping.address3 != null && orderModel.address_shipping.address3.Length > 0)
                {
                    address = address + orderModel.address_shipping.address3 + ",";
                }
                if (orderModel.address_shipping.address4 != null && orderModel.address_shipping.address4.Length > 0)
                {
                    address = address + orderModel.address_shipping.address4 + ",";
                }
                if (address.Length > 0)
                {
                    address = address.Substring(0, address.Length - 1);
                }

                string name = orderModel.address_shipping.first_name + " " + orderModel.address_shipping.last_name;
                // Always contains a comma, even when a part is missing. A shipping phone "0123"
                // with an empty phone2 gives "0123,".
                string phone = orderModel.address_shipping.phone + "," + orderModel.address_billing.phone2;

                // Builds the JSON-like text by concatenation with unquoted keys, which Json.NET's
                // JObject.Parse accepts. Values are inserted without escaping, so a double quote
                // inside the address or name ends the value early and makes SaveOrderNumber's
                // parse fail.
                MYClientInfo = "{address:\"" + address + "\",name:\"" + name + "\",phone:\"" + phone + "\",Market:\"" + market + "\",OrderNumber:\"" + orderModel.order_number + "\"}";
                //统一改成固定的收货地址
                DataRow drAddress = dtAddress.Select("keys = 'CNAddress'")[0];
                DataRow drCity = dtAddress.Select("keys = 'CNCity'")[0];
                DataRow drPro = dtAddress.Select("keys = 'CNProvince'")[0];
                DataRow drArea = dtAddress.Select("keys = 'CNArea'")[0];
                DataRow drPhone = dtAddress.Select("keys = 'CNPhone'")[0];
                DataRow drName = dtAddress.Select("keys = 'CNName'")[0];

                order.receive_addr = drAddress["value"].ToString();
                order.province = drPro["value"].ToString();
                order.city = drCity["value"].ToString();
                order.district = drArea["value"].ToString();
                order.receive_mobile = drPhone["value"].ToString();
                order.receive_name = drName["value"].ToString();
                order.receive_tel = drPhone["value"].ToString();
                order.buyer_name = drName["value"].ToString();

                decimal dCuponFee = 0;
                string message1 = string.Empty;
                decimal totalAmount = 0;
                // Totals start at zero here because GetOrderItemsByOrderIDNew adds onto the values
                // passed in.
                bool ok = GetOrderItemsByOrderIDNew(market, orderID, ref order, ref totalAmount, ref dCuponFee, ref message1);
                if (!ok)
                {
                    order.genOrderError = message1;
                    return;
                }
                // No payable items and a zero total mean every item was own-warehouse or canceled.
                // The marker is what DownloadOrderByMarket tests to skip silently.
                if (totalAmount == 0 && order.item_list.Count == 0)
                {
                    order.genOrderError = "own warehouse";
                    return;
                }
                order.cuponfee = dCuponFee;

                string payIds = string.Empty;

                // Joins the Lazada item ids, for example items 111 and 222 give "111,222". This
                // string is what the packing and invoice calls later split or bracket.
                foreach (OrderItem item in order.item_list)
                {
                    payIds += item.itemOrderId + ",";
                }
                if (payIds.Length > 0)
                {
                    payIds = payIds.Substring(0, payIds.Length - 1);
                }
                order.orderItemIds = payIds;
                // Convert.ToDecimal throws on text that is not numeric, and the catch then reports
                // the exception text as genOrderError.
                order.freight = Convert.ToDecimal(orderModel.shipping_fee);
                // totalCash is the sum of paid prices, after vouchers, over the kept items.
                order.totalCash = totalAmount;
                return;
            }
            catch (Exception ee)
            {
                order.genOrderError = ee.ToString();
            }
        }

        /// <summary>
        /// 为订单生成OrderItem
        /// </summary>
        /// <param name="market"></param>
        /// <param name="orderID"></param>
        /// <param name="order"></param>
        /// <param name="totalAmount"></param>
        /// <param name="allVoucherAmount"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool GetOrderItemsByOrderIDNew(string market, string orderID, ref Order order, ref decimal totalAmount, ref decimal allVoucherAmount, ref string message)
        {
            // Adds one OrderItem per payable Lazada item to order.item_list, and adds to the
            // caller's totalAmount and allVoucherAmount. It returns false with a message on a null
            // item list, an unmapped SKU or any exception. Items added before a failure stay in
            // order.item_list.
            try
            {
                string message2 = string.Empty;
                //获取LAZADA订单
                LazadaOrder myOrder = new LazadaOrder(market);
                List<LazadaOrderItem> orderItemList = myOrder.GetOrderItems(orderID);
                if (orderItemList == null)
                {
                    message2 = "orderItemList is null";
                    message = message2;
                    return false;
                }
                foreach (var orderItem in orderItemList)
                {
                    // The shipping_type and status tests are case-insensitive. A null
                    // shipping_type or status throws and is caught as a failure of the whole
                    // order.
                    if (orderItem.shipping_type.ToLower() == "own warehouse")
                    {
                        continue;
                    }
                    if (orderItem.status.ToLower() == "canceled")
                    {
                        continue;
                    }
                    string skun = orderItem.shop_sku;
                    string product_title = orderItem.name;
                    decimal amnt = Convert.ToDecimal(orderItem.item_price);
                    decimal paid_price = Convert.ToDecimal(orderItem.paid_price);
                    decimal voucher_amount = Convert.ToDecimal(orderItem.voucher_amount);
                    // Each Lazada order item is one unit, so quantity is fixed at 1 and the line
                    // total is just paid_price.
                    int number = 1;

                    //因为lazada0元单需要给其生成订单，但是金额累加就会报错，所以这里加一层处理
                    if (amnt == paid_price + voucher_amount)
                    {
                        // The voucher counts toward the order coupon only when price differs from
                        // paid plus voucher. Price 100, paid 80 and voucher 20 add nothing; price
                        // 100, paid 70 and voucher 20 add 20. In both cases the item still records
                        // the voucher at step 404.
                        allVoucherAmount += 0;
                    }
                    else
                    {
                        allVoucherAmount += voucher_amount;

                    }
                    totalAmount += paid_price * number;
                    // Maps the shop SKU to an internal SKU. An empty result fails the whole order,
                    // and later items are never examined.
                    string sku = UMOrderBLL.Instance.Lazada_GetSkuByShopSku(orderItem.shop_sku, market, false);
                    if (sku.Length == 0)
                    {
                        message2 = "无法获取sku :" + orderItem.shop_sku;
                        message = message2;
                        return false;
                    }
                    // Built with the paid price, not item_price; the warehouse variant below uses
                    // item_price instead.
                    OrderItem g_orderItem = new OrderItem(sku, 0, paid_price, number, product_title, skun);
                    g_orderItem.item_AdjustPrice = voucher_amount;
                    // This id is what GetOrderDetailById joins into orderItemIds for packing and
                    // invoicing.
                    g_orderItem.itemOrderId = orderItem.order_item_id.ToString();
                    order.item_list.Add(g_orderItem);
                }

                return true;
            }
            catch (Exception ee)
            {
                message = ee.ToString();
                return false;
            }
        }

        /// <summary>
        /// 解析LAZADA订单号码，然后保存到订单中
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="json"></param>
        public void SaveOrderNumber(string orderId, string json)
        {
            // Removes every slash and backslash from the whole text, including those inside
            // values, before parsing. Only the OrderNumber key is read; a missing key makes
            // ToString throw on null, and an empty string fails the parse. The callers catch both
            // cases.
            string msg = json.Replace("/", "").Replace("\\", "");
            JObject jo = JObject.Parse((string)@msg);
            string addressInfo = jo["OrderNumber"].ToString();
            UMOrderBLL.Instance.Lazada_UpdateOrderNumber(orderId, addressInfo);
        }

        public bool SetStatusToPacked(string market, string gioOrder, string orderItemIds, ref string messasge)
        {
            // Converts any exception from the packing request into false, with the exception text
            // in messasge.
            messasge = string.Empty;
            try
            {
                //先尝试用新的方法调用LAZADA的设置PACKM的服务
                var k = SetStatusToPacked2(market, gioOrder, orderItemIds, ref messasge);
                if (k)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ee)
            {
                messasge = ee.ToString();
                return false;
            }
        }

        /// <summary>
        /// 新设置PACK的方式
        /// </summary>
        /// <param name="market"></param>
        /// <param name="gioOrder"></param>
        /// <param name="orderItemIds"></param>
        /// <param name="messasge"></param>
        /// <returns></returns>
        public bool SetStatusToPacked2(string market, string gioOrder, string orderItemIds, ref string messasge)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("order_item_ids", GetOrderItemsArrayList(orderItemIds));
            dict.Add("delivery_type", "dropship");
            dict.Add("shipping_provider", LazadaSetting.ShippingProvider);
            // Success is judged only by a non-empty response. That response is logged against the
            // internal order under the "GIO" tag, and an empty response returns false with
            // whatever message LazadaOrder set.
            string result = MakeReuqestByPost(market, gioOrder, orderItemIds, ref messasge);
            if (result.Length > 0)
            {
                UMOrderBLL.Instance.Lazada_OrderLog(market, "GIO", gioOrder, result);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 生成SetStatusToPacked方法的参数
        /// </summary>
        /// <param name="orderitemsList"></param>
        /// <returns></returns>
        public string GetOrderItemsArrayList(string orderitemsList)
        {
            string results = string.Empty;
            // Wraps the comma list as a JSON-style array, for example "111,222" becomes
            // "[111,222]".
            results = "[" + orderitemsList + "]";
            return results;
        }

        /// <summary>
        /// 提交设置PACKED的请求
        /// </summary>
        /// <param name="market"></param>
        /// <param name="gioOrder"></param>
        /// <param name="orderItemIds"></param>
        /// <param name="messasge"></param>
        /// <returns></returns>
        public string MakeReuqestByPost(string market, string gioOrder, string orderItemIds, ref string messasge)
        {
            LazadaOrder myOrder = new LazadaOrder(market);
            // LazadaOrder fills messasge on failure, and an empty result is passed back as "" so
            // SetStatusToPacked2 can treat it as failure.
            string result = myOrder.SetStatusToPackedByMarketplace(gioOrder, orderItemIds, ref messasge);

            if (result.Length > 0)
            {
                return result;
            }

            return "";
        }

        /// <summary>
        /// 设置发票号
        /// </summary>
        /// <param name="market"></param>
        /// <param name="orderItemIds"></param>
        /// <param name="gioOrder"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SetInvoiceNumber(string market, string orderItemIds, string gioOrder, ref string message)
        {
            // The invoice number is the internal order id with every letter removed. For example
            // "ABC123456" becomes "123456"; an id with no digits yields an empty invoice number.
            string invoiceNumber = System.Text.RegularExpressions.Regex.Replace(gioOrder.ToUpper(), "[A-Z]", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            LazadaOrder myOrder = new LazadaOrder(market);
            // With several item ids, the invoice is set one item at a time. The first failure is
            // logged, mailed and returned, and items already updated keep their invoice number.
            if (orderItemIds.Contains(","))
            {
                string[] splitArr = orderItemIds.Split(',');

                foreach (string orderItemId in splitArr)
                {
                    //同步记录日志
                    List<LazadaOrderItem> orderItems = myOrder.SetInvoiceNumber(orderItemId, invoiceNumber, ref message);
                    if (orderItems == null)
                    {
                        var msgLog = LazadaSetting.site + "_" + market + "设置invoiceNumber失败 订单号:" + gioOrder + " orderItemid:" + orderItemId + " err:" + message;
                        Log(msgLog);
                        Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 设置invoiceNumber失败"
                            , "", "", msgLog, gioOrder, LazadaSetting.site + "_" + market + " 设置invoiceNumber失败", true), LazadaSetting.site);
                        return false;
                    }
                    // The success line prints the full id list in the order-number slot and the
                    // single item id after it.
                    Log(LazadaSetting.site + "_" + market + " 设置invoiceNumber成功 订单号:" + orderItemIds + " orderItemid:" + orderItemId);
                }
            }
            else
            {
                // A list with no comma, including an empty string, is sent as one item id.
                List<LazadaOrderItem> items = myOrder.SetInvoiceNumber(orderItemIds, invoiceNumber, ref message);
                if (items == null)
                {
                    var msgLog = LazadaSetting.site + "_" + market + "设置invoiceNumber失败 订单号:" + gioOrder + " orderItemid:" + orderItemIds + " err:" + message;
                    Log(msgLog);
                    Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 设置invoiceNumber失败"
                        , "", "", msgLog, gioOrder, LazadaSetting.site + "_" + market + " 设置invoiceNumber失败", true), LazadaSetting.site);
                    return false;
                }
                Log(LazadaSetting.site + "_" + market + " 设置invoiceNumber成功 订单号:" + orderItemIds + " orderItemid:" + orderItemIds);
            }
            return true;
        }

        public void DownloadFailedOrderByMarket(string market)
        {
            LazadaOrder myOrder = new LazadaOrder(market);
            // Fetches ids in the "failed" state over the same 7-unit window. They are handled one
            // at a time, and an exception from one id stops the rest of this market.
            var getOrders = myOrder.GetOrders("failed", 7);

            Log(LazadaSetting.site + "_" + market + " 拉Failed单共:" + getOrders.Count.ToString());        //这里会陆续写成商城的订单状态，该过程无需人工介入
            for (int i = 0; i < getOrders.Count; i++)
            {
                HandleFailedOrderByMarket(market, getOrders[i]);
            }
        }
        /// <summary>
        /// 处理Cancel订单
        /// </summary>
        /// <param name="marekt"></param>
        /// <param name="lazadaOrderId"></param>
        public void HandleCancelOrder(string marekt, string lazadaOrderId)
        {
            // Only orders that were turned into internal orders need handling; a canceled Lazada
            // order with no internal ID is ignored.
            string oriGIOOrderId = OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, lazadaOrderId);
            if (string.IsNullOrEmpty(oriGIOOrderId))
            {
                //大Cancel单，没有GIO订单号，可以继续
                return;
            }
            // A "Y" from the holdback check leaves the order untouched.
            string isHoldBack = UMOrderBLL.Instance.Lazada_IsHoldBack(oriGIOOrderId);
            if (isHoldBack == "Y")
            {
                return;
            }
            // Reads the order's property rows. RORDR names a related order to act on instead, and
            // an existing CANCL row means the cancellation was already handled. The string casts
            // throw if either column holds a database null.
            DataTable dt = UMOrderBLL.Instance.LAZADA_CancelOrderDetail(oriGIOOrderId);
            string relateOrder = string.Empty;
            bool canceled = true;//默认为true,下面判断订单属性中是否有canceled,有就为false
            foreach (DataRow row in dt.Rows)
            {
                string oiprop = (string)row["oiprop"];
                if (oiprop == "RORDR")
                {
                    relateOrder = (string)row["oivalu"];
                }
                if (oiprop == "CANCL")
                {
                    canceled = false;
                }
            }
            // When a related order exists, status checks and updates target that order, while the
            // CANCL mark still goes on the original order.
            if (relateOrder.Length != 0)
            {
                //判断此订单（前订单）状态
                string status = UMOrderBLL.Instance.GetOrderStatus(relateOrder);
                // Logs and mails only when the related order's status is "Y". For other statuses
                // only the P/T update at step 629 can apply.
                if (status.ToUpper() == "Y")
                {
                    Log("订单已被取消,备注" + relateOrder);
                    // The two Substring calls take characters 3–4 and 0–2 of the order id, so an
                    // id shorter than 5 characters throws here.
                    OrderManager.Instance.SaveDTProcessLog_system(relateOrder.Substring(3, 2), relateOrder.Substring(0, 3), relateOrder, "该订单被取消", "系统拉单", "Y", -1);
                    // canceled stays true until a CANCL property exists. Writing CANCL after the
                    // mail makes the next run skip the mail for this order.
                    if (canceled)//取消标记，防止发邮件
                    {
                        string mailTitle = "LAZADA_" + marekt;
                        StringBuilder errMsg = new StringBuilder();
                        errMsg.AppendLine("<span>" + mailTitle + "订单号:" + relateOrder);
                        errMsg.AppendLine("</br>");
                        errMsg.AppendLine("Lazada订单号:" + lazadaOrderId);
                        errMsg.AppendLine("</br>");
                        errMsg.AppendLine("订单被取消了，请录入退货");
                        errMsg.AppendLine("</br>");
                        errMsg.AppendLine("</span>");
                        string orderType = "LAZADA_CancelOrder";
                        ErrSendMail(Tools.Instance.GetEmailRole(orderType, "F"), Tools.Instance.GetEmailRole(orderType, "T"), "",
                            mailTitle + "订单被取消", errMsg.ToString());

                        //拉取成功之后给当前订单增加一个属性--取消码
                        OrderManager.Instance.SaveOrderPropertye(oriGIOOrderId, "CANCL", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                }
                //状态推送功能添加进来  P,T状态只有从B或者V转过来的！
                if (status.ToUpper() == "P" || status.ToUpper() == "T")
                {
                    UMOrderBLL.Instance.LAZADA_CancelOrderStatusUpdate(relateOrder);
                }
            }
            else
            {
                // With no related order, the process log and the HBACK property are written on
                // every run, even after CANCL exists. Only the mail and the CANCL mark are limited
                // to the first run.
                Log("执行HOLD单,备注" + oriGIOOrderId);
                OrderManager.Instance.SaveDTProcessLog_system(oriGIOOrderId.Substring(3, 2), oriGIOOrderId.Substring(0, 3), oriGIOOrderId, "该订单被取消", "系统拉单", "Y", -1);
                //运营需求--执行商品返回处理
                OrderManager.Instance.SaveOrderPropertye(oriGIOOrderId, "HBACK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                if (canceled)
                {
                    string mailTitle = "LAZADA_" + marekt;
                    StringBuilder errMsg = new StringBuilder();
                    errMsg.AppendLine("<span>" + mailTitle + "订单号:" +   oriGIOOrderId);
                    errMsg.AppendLine("</br>");
                    errMsg.AppendLine("Lazada订单号:" +  lazadaOrderId);
                    errMsg.AppendLine("</br>");
                    errMsg.AppendLine("订单被取消了，请HOLD起订单再操作");
                    errMsg.AppendLine("</br>");
                    errMsg.AppendLine("</span>");
                    string orderType = "LAZADA_CancelOrder";
                    ErrSendMail(Tools.Instance.GetEmailRole(orderType, "F"), Tools.Instance.GetEmailRole(orderType, "T"), "",
                        mailTitle + "订单被取消", errMsg.ToString());
                    //拉取成功之后给当前订单增加一个属性--取消码
                    OrderManager.Instance.SaveOrderPropertye(oriGIOOrderId, "CANCL", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                //状态推送功能添加进来  P,T状态只有从B或者V转过来的！
                string status = UMOrderBLL.Instance.GetOrderStatus(oriGIOOrderId);
                if (status.ToUpper() == "P" || status.ToUpper() == "T")
                {
                    UMOrderBLL.Instance.LAZADA_CancelOrderStatusUpdate(oriGIOOrderId);
                }
            }
        }

        /// <summary>
        /// 发邮件
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="CC"></param>
        /// <param name="errTitle"></param>
        /// <param name="errMsg"></param>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            // Sends directly through SystemFunction.SendMail and swallows every exception, so a
            // mail failure never interrupts order handling. This is separate from
            // Tools.Instance.ErrSendMail, which takes a Response.
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch { }
        }

        public void DownloadCancelOrderByMarket(string market)
        {
            LazadaOrder myOrder = new LazadaOrder(market);
            // Same loop as the failed pass, but for ids in the "canceled" state.
            var getOrders = myOrder.GetOrders("canceled", 7);

            Log(LazadaSetting.site + "_" + market + " 拉Canceled单共:" + getOrders.Count.ToString());        //这里会陆续写成商城的订单状态，该过程无需人工介入
            for (int i = 0; i < getOrders.Count; i++)
            {
                HandleCancelOrder(market, getOrders[i]);
            }
        }

        public void HandleFailedOrderByMarket(string market, string lazadaOrderId)
        {
            // Looks up the original internal order through the dedicated lookup first, then falls
            // back to the generated-ID mapping. Steps run in a fixed order: find the order,
            // require SFROM, create the return order, create the rebuy order. Any failure logs
            // with "F", mails and stops.
            string oriGIOOrderId = UMOrderBLL.Instance.Lazada_GetOriginalOrderId(lazadaOrderId);
            if (oriGIOOrderId.Length == 0)
            {
                oriGIOOrderId = OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, lazadaOrderId);
            }
            if (string.IsNullOrEmpty(oriGIOOrderId))
            {
                string description = "该lazada订单:" + lazadaOrderId + " 没有Fabrikam订单号";
                string msg = LazadaSetting.site + "_" + market + " 处理Failed订单<br />";
                msg += description;
                Log(msg, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"),
                    "", LazadaSetting.site + "处理lazada的Failed订单失败", msg);
                return;
            }

            // Orders saved without the market property cannot be processed here, so the gap is
            // reported by mail instead.
            string orderMarketplace = UMOrderBLL.Instance.GetOrderProperty(oriGIOOrderId, "SFROM");
            if (string.IsNullOrEmpty(orderMarketplace))
            {
                string description = "该lazada订单:" + lazadaOrderId + " 没有SFROM属性 无法判断来自哪个market";
                string msg = LazadaSetting.site + "_" + market + "\t" + description;
                msg += description;
                Log(msg, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"),
                    "", description, msg);
                return;
            }

            string msgInfo = string.Empty;
            // The rebuy order is created only after the return order succeeds or reports that
            // nothing is refundable.
            bool generateOrder = GenNewReturnOrderByWareHouse(market, oriGIOOrderId, ref msgInfo);
            if (!generateOrder)
            {
                string description = "生成退货单时出错,原订单号:" + oriGIOOrderId + " 原因:" + msgInfo;
                string msg = LazadaSetting.site + "_" + market + " 处理Failed订单<br />";
                msg += description;
                Log(msg, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market
                    + "处理lazada的Failed订单失败", msg);
                return;
            }

            generateOrder = GenNewOrderByWareHouse(oriGIOOrderId, market, lazadaOrderId, ref msgInfo);
            if (!generateOrder)
            {
                string description = "生成新订单时出错,原订单号:" + oriGIOOrderId + " 原因:" + msgInfo;
                string msg = LazadaSetting.site + "_" + market + " 处理Failed订单<br />";
                msg += description;
                Log(msg, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market
                    + "处理lazada的Failed订单失败", msg);
                return;
            }
        }


        /// <summary>
        /// Reads a DataSet where table 0 row 0 carries a status, table 2 the lines to return and
        /// table 3 the return code. Status "1" with more than three tables proceeds; codes "0", "2"
        /// and "3" fail. Any other value, including "1" with too few tables, returns true with a
        /// no-refund message, so the caller still creates the rebuy order.
        /// </summary>
        public bool GenNewReturnOrderByWareHouse(string market, string oriGIOOrderId, ref string message)
        {
            message = string.Empty;
            try
            {
                string stockNO = "Lazada_" + market + "_跨境中心";
                DataSet ds = UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(oriGIOOrderId, stockNO, "CN");

                // ds.Tables[0].Rows[0] is read before the table count is tested, so an empty first
                // table throws and is caught as a failure.
                if (ds.Tables[0].Rows[0]["status"].ToString() == "1" && ds.Tables.Count > 3)
                {
                    // 可以生成新退货单

                }
                else
                {
                    switch (ds.Tables[0].Rows[0]["status"].ToString())
                    {
                        case "0":   //没有生成
                            message = "系统未处理情况:该订单已拒收,请联系管理员";
                            return false;
                        case "2":
                            message = "系统未处理情况:该订单未出货,不能做退货,请联系管理员";
                            return false;
                        case "3":
                            message = "系统未处理情况:没有该订单，不能做退货,不能做退货,请联系管理员";
                            return false;
                        default:
                            message = "没有款可退";
                            return true;
                    }

                }
                DataTable dtable = ds.Tables[3];
                string orderCode = dtable.Rows[0]["rhtxnt"].ToString();
                string orderItemString = string.Empty;
                // Builds the service payload. With return code R1, order X and one row with SKU
                // S1, quantity 1, amount 50 and type 0, the result is "R1;X;;;|S1,1,50,0,13;|".
                // Each line is followed by ";" and the whole list is closed by "|".
                orderItemString = orderCode + ";" + oriGIOOrderId + ";;;|";
                foreach (DataRow row in ds.Tables[2].Rows)
                {
                    string temp = string.Empty;
                    string sku = row["odskun"].ToString();
                    string amount = row["amnt"].ToString();
                    string quantity = row["odquty"].ToString();
                    string tblnum = row["odgtyp"].ToString();
                    string goodsType = "13";
                    temp = sku + "," + quantity + "," + amount + "," + tblnum + "," + goodsType + ";";
                    orderItemString += temp;
                }
                orderItemString += "|";
                //3、生成新的退款单
                UnionMallSync.RefundSite.ServiceClient client = new UnionMallSync.RefundSite.ServiceClient();
                // Success is read from stat.result, and stat.errmsg is passed back when it is
                // false.
                UnionMallSync.RefundSite.ReturnStat stat = client.SaveReturnOrder("CN", orderItemString, stockNO, "284", false, "PayOneer");

                if (stat.result)
                {
                    return true;
                }
                else
                {
                    message = "生成退货订单时出错:" + stat.errmsg;
                    return false;
                }
            }
            catch (Exception ee)
            {
                message = ee.ToString();
                return false;
            }
        }

        /// <summary>
        /// 生成新订单--仓库留售出的
        /// </summary>
        /// <param name="origianlGIOOrderId"></param>
        /// <param name="market"></param>
        /// <param name="lazadaOrderId"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool GenNewOrderByWareHouse(string origianlGIOOrderId, string market, string lazadaOrderId, ref string message)
        {
            // Returns true at once when the rebuy was already handled for the original order, so
            // running the failed pass again does not create a second rebuy order.
            try
            {
                bool isHandleRebuyOrder = UMOrderBLL.Instance.Lazada_IsHandleRebuyOrder(origianlGIOOrderId, false);
                if (isHandleRebuyOrder)
                {
                    return true;
                }
                string MYClientInfo = string.Empty;
                string orderPayment = string.Empty;
                // Starts empty and is not reassigned before the test below, so this path generates
                // a new internal ID each time it gets that far.
                string existdOrderID = string.Empty; //是否重复拉取同一个订单
                Order order = new Order();
                // Uses the warehouse variant: all items at list price, and the recipient set to
                // the cross-border center.
                GetOrderDetailById_WareHouse(market, lazadaOrderId, ref order, ref MYClientInfo, ref orderPayment);
                Log(LazadaSetting.site + "_" + market + " lazada订单号:" + lazadaOrderId + " info:" + MYClientInfo);
                // Includes the "not own warehouse" marker set when the warehouse total is zero.
                // The message text is not copied into message, so the caller's mail shows an empty
                // reason.
                if (order.genOrderError.Length > 0)
                {
                    string err = order.genOrderError;
                    return false;
                }
                if (string.IsNullOrEmpty(existdOrderID))
                {
                    existdOrderID = OrderManager.Instance.GenNewUnionMallOrderID("CN");
                    Log(LazadaSetting.site + "_" + market + " 生成新订单开始:" + existdOrderID + ":" + order.deal_code);
                    try
                    {
                        MyController.SaveOrder(order, existdOrderID, LazadaSetting.site);
                    }
                    catch (Exception)
                    {
                        OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " MyController.SaveOrder出错";
                        Log(msgLog);
                        Response sendMailRes = new Response();
                        sendMailRes.MailTitle = msgLog;
                        sendMailRes.ErrMsg = msgLog;
                        Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                    }
                    Log(LazadaSetting.site + "_" + market + " 生成新订单完成:" + existdOrderID + ":" + order.deal_code);

                    try
                    {
                        UMOrderBLL.Instance.Lazada_UpdateOrderMarket(existdOrderID, "LAZADA_" + market);
                    }
                    catch (Exception)
                    {
                        OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加SFROM出错";
                        Log(msgLog);
                        Response sendMailRes = new Response();
                        sendMailRes.MailTitle = msgLog;
                        sendMailRes.ErrMsg = msgLog;
                        Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                    }
                    try
                    {
                        SaveOrderNumber(existdOrderID, MYClientInfo);
                    }
                    catch (Exception)
                    {
                        OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加LZDON(LAZADA订单号码)出错";
                        Log(msgLog);
                        Response sendMailRes = new Response();
                        sendMailRes.MailTitle = msgLog;
                        sendMailRes.ErrMsg = msgLog;
                        Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                    }
                    try
                    {
                        UMOrderBLL.Instance.Lazada_UpdateClientAddress(existdOrderID, MYClientInfo);
                    }
                    catch (Exception)
                    {
                        OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加LZDAD(LAZADA客人地址)出错";
                        Log(msgLog);
                        Response sendMailRes = new Response();
                        sendMailRes.MailTitle = msgLog;
                        sendMailRes.ErrMsg = msgLog;
                        Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                    }
                    // Records the pairing of the new and original IDs, then marks the new order
                    // completed under "CN".
                    UMOrderBLL.Instance.Lazada_SaveReBuyNewOrder(existdOrderID, origianlGIOOrderId);
                    UMOrderBLL.Instance.Lazada_OrderCompleted(existdOrderID, "CN");
                    UnionMallSync.POSSite.PosServiceClient client = new UnionMallSync.POSSite.PosServiceClient();
                    // Builds the POS payload as the new id, "|", then the shop SKUs joined by
                    // commas. For example N1 with SKUs A and B gives "N1|A,B". With no items the
                    // string stays "N1|", because only a trailing comma is trimmed.
                    string pa_skuno = existdOrderID + "|";
                    foreach (OrderItem orderItem in order.item_list)
                    {
                        string sku = UMOrderBLL.Instance.Lazada_GetSkuByShopSku(orderItem.skun, market, true);
                        pa_skuno = pa_skuno + orderItem.skun + ",";
                    }
                    if (pa_skuno.Length > 0)
                    {
                        if (pa_skuno.Substring(pa_skuno.Length - 1, 1) == ",")
                            pa_skuno = pa_skuno.Substring(0, pa_skuno.Length - 1);
                    }
                    var err = client.POSORDERstring(pa_skuno, "LAZADA_" + market, "284");
                    // "|0" is treated as success. Any other reply puts the new order on THOLD, yet
                    // the method still returns true, so the caller does not mail.
                    if (err == "|0")
                    {
                    }
                    else
                    {
                        var msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " post重购新订单失败，请检查";
                        Log(msgLog);
                        try
                        {
                            OrderManager.Instance.SaveOrderPropertye(existdOrderID, "THOLD", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        }
                        catch (Exception)
                        {
                            OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                            msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加THOLD出错";
                            Log(msgLog);
                            Response sendMailRes = new Response();
                            sendMailRes.MailTitle = msgLog;
                            sendMailRes.ErrMsg = msgLog;
                            Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                        }
                    }
                    return true;
                }

                message = "未知错误,请联系管理员";
                return false;
            }
            catch (Exception ee)
            {
                message = ee.ToString();
                return false;
            }
        }

        /// <summary>
        /// Mirrors GetOrderDetailById for rebuy orders and reports errors the same way through
        /// genOrderError. The recipient is the market's cross-border center, with the name from the
        /// RebuyUser row; the buyer's real address still goes out through MYClientInfo.
        /// </summary>
        public void GetOrderDetailById_WareHouse(string market, string orderID, ref Order order, ref string MYClientInfo, ref string orderPayment)
        {
            MYClientInfo = string.Empty;
            try
            {
                string message = string.Empty;
                //获取LAZADA订单
                LazadaOrder myOrder = new LazadaOrder(market);
                LazadaOrderModel orderModel = myOrder.GetOrder(orderID);

                if (orderModel == null)
                {
                    message = "request orderDetail fail";
                    order.genOrderError = message;
                    return;
                }
                order.marketID = market;
                order.deal_code = orderModel.order_id;
                order.Remark = orderModel.remarks;
                order.dealPayTypeDesc = "PayOneer";
                order.pay_type = orderModel.payment_method;
                orderPayment = orderModel.payment_method;
                order.create_time = orderModel.created_at;
                order.pay_time = orderModel.created_at;//这里统一改为下单时间
                if (order.receive_tel == null)
                    order.receive_tel = order.receive_mobile;
                order.buyer_uin = order.receive_mobile + "@shop.example";
                order.receive_postcode = orderModel.address_shipping.post_code;

                // Address data comes from a different table than the pending-order path; only its
                // RebuyUser row is used.
                DataTable dtAddress = UMProductBLL.Instance.Lazada_GetRebuyAddressInfo();

                string address = string.Empty;
                if (orderModel.address_shipping.address1 != null && orderModel.address_shipping.address1.Length > 0)
                {
                    address = address + orderModel.address_shipping.address1 + ",";
                }
                if (orderModel.address_shipping.address2 != null && orderModel.address_shipping.address2.Length > 0)
                {
                    address = address + orderModel.address_shipping.address2 + ",";
                }
                if (orderModel.address_shipping.address3 != null && orderModel.address_shipping.address3.Length > 0)
                {
                    address = address + orderModel.address_shipping.address3 + ",";
                }
                if (orderModel.address_shipping.address4 != null && orderModel.address_shipping.address4.Length > 0)
                {
                    address = address + orderModel.address_shipping.address4 + ",";
                }
                if (address.Length > 0)
                {
                    address = address.Substring(0, address.Length - 1);
                }

                string name = orderModel.address_shipping.first_name + " " + orderModel.address_shipping.last_name;
                string phone = orderModel.address_shipping.phone + "," + orderModel.address_billing.phone2;

                MYClientInfo = "{address:\"" + address + "\",name:\"" + name + "\",phone:\"" + phone + "\",Market:\"" + market + "\",OrderNumber:\"" + orderModel.order_number + "\"}";
                //统一改成跨境中心的收货地址
                DataRow drAddress = dtAddress.Select("keys = 'RebuyUser'")[0];

                order.receive_addr = "LAZADA_" + market + "的跨境中心";
                order.province = "广东";
                order.city = "深圳";
                order.district = string.Empty;
                order.receive_mobile = string.Empty;
                order.receive_name = drAddress["value"].ToString();
                order.receive_tel = string.Empty;
                order.buyer_name = string.Empty;

                decimal dCuponFee = 0;
                string message1 = string.Empty;
                decimal totalAmount = 0;
                bool ok = GetWareHouseOrderItemsByOrderID(market, orderID, ref order, ref totalAmount, ref dCuponFee, ref message1);
                if (!ok)
                {
                    order.genOrderError = message1;
                    return;
                }
                // Only a zero total is checked here, with no test on the item count. A list of
                // zero-priced items therefore also fails.
                if (totalAmount == 0)
                {
                    order.genOrderError = "not own warehouse";
                    return;
                }
                order.cuponfee = dCuponFee;

                string payIds = string.Empty;

                foreach (OrderItem item in order.item_list)
                {
                    payIds += item.itemOrderId + ",";
                }
                if (payIds.Length > 0)
                {
                    payIds = payIds.Substring(0, payIds.Length - 1);
                }
                order.orderItemIds = payIds;
                order.freight = Convert.ToDecimal(orderModel.shipping_fee);
                order.totalCash = totalAmount;
                return;
            }
            catch (Exception ee)
            {
                order.genOrderError = ee.ToString();
            }
        }

        /// <summary>
        /// Unlike GetOrderItemsByOrderIDNew, this keeps every item whatever its shipping type or
        /// status, prices it at item_price, and adds every voucher. Items of 30 and 20 give a
        /// totalAmount of 50, and vouchers of 5 and 0 add 5.
        /// </summary>
        public bool GetWareHouseOrderItemsByOrderID(string market, string orderID, ref Order order, ref decimal totalAmount, ref decimal allVoucherAmount, ref string message)
        {
            try
            {
                string message2 = string.Empty;
                //获取LAZADA订单
                LazadaOrder myOrder = new LazadaOrder(market);
                List<LazadaOrderItem> orderItemList = myOrder.GetOrderItems(orderID);
                if (orderItemList == null)
                {
                    message2 = "request OrderItem Failed";
                    message = message2;
                    return false;
                }
                foreach (var orderItem in orderItemList)
                {
                    string skun = orderItem.shop_sku;
                    string product_title = orderItem.name;
                    decimal amnt = Convert.ToDecimal(orderItem.item_price);
                    int number = 1;
                    totalAmount = totalAmount + amnt;
                    decimal voucher_amount = Convert.ToDecimal(orderItem.voucher_amount);
                    allVoucherAmount = allVoucherAmount + voucher_amount;
                    // As in the pending path, an unmapped SKU fails the whole order and leaves
                    // earlier items in order.item_list.
                    string sku = UMOrderBLL.Instance.Lazada_GetSkuByShopSku(orderItem.shop_sku, market, false);
                    if (sku.Length == 0)
                    {
                        message2 = "无法获取sku :" + orderItem.shop_sku;
                        message = message2;
                        return false;
                    }
                    OrderItem g_orderItem = new OrderItem(sku, 0, amnt, number, product_title, skun);
                    g_orderItem.itemOrderId = orderItem.order_item_id.ToString();
                    order.item_list.Add(g_orderItem);
                }
                return true;
            }
            catch (Exception ee)
            {
                message = ee.ToString();
                return false;
            }
        }

        /// <summary>
        /// Replaces the cached controller, resolves the Lazada order id and the market code from
        /// the internal order, and fetches the order detail. GetOrderDetailById catches its own
        /// errors, so only the two lookups or logging can reach the catch and its mail.
        /// </summary>
        public void SendGood(string OrderID)
        {
            try
            {
                _myController = new OrderController();
                Log(LazadaSetting.site + ":" + OrderID + "  sendGood开始");
                string mallOrder = UMOrderBLL.Instance.Lazada_GetLazadaOrderId(OrderID);
                string orderItemIds = string.Empty;
                // Strips the "LAZADA_" prefix written at save time, so "LAZADA_SG" becomes "SG".
                string market = UMOrderBLL.Instance.Lazada_GetOrderMarketSite(OrderID).Replace("LAZADA_", "");
                Log(LazadaSetting.site + " 商城订单号为:" + mallOrder + " market:" + market);
                Order order = new Order();
                string address = string.Empty;
                string orderPayment = string.Empty;
                GetOrderDetailById(market, mallOrder, ref order, ref address, ref orderPayment);
                orderItemIds = order.orderItemIds;
                string messasge = string.Empty;
                Log(LazadaSetting.site + ":" + OrderID + "  sendGood完成");
            }
            catch (Exception ee)
            {
                string errMsg = LazadaSetting.site + " sendGood失败<br />";
                errMsg += " 自动sendGood失败 <br /> 原因:" + ee.Message;
                Log(errMsg, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"),
                        "", LazadaSetting.site + "sendGood失败", errMsg);
            }
        }

        /// <summary>
        /// 设置状态 给买家打印快递。
        /// </summary>
        /// <param name="gioOrder"></param>
        public void SetStatusToReadyToShip(string gioOrder)
        {
            // Resolves the Lazada order id and market the same way as SendGood, then lets
            // DownloadOrder save the order if needed and mark it packed and invoiced.
            string mallOrder = UMOrderBLL.Instance.Lazada_GetLazadaOrderId(gioOrder);
            Order order = new Order();
            string address = string.Empty;
            string orderPayment = string.Empty;
            string market = UMOrderBLL.Instance.Lazada_GetOrderMarketSite(gioOrder).Replace("LAZADA_", "");
            DownloadOrder(market, mallOrder, ref order, ref address, ref orderPayment);//这里new LazadaOrder导致拉取失败，先改到DownLoadOrder方法
        }

        /// <summary>
        /// Unlike DownloadOrderByMarket, this has no own-warehouse skip and no exception for the
        /// fixed ID. Any genOrderError, including "own warehouse", is mailed and ends the call. An
        /// order already saved under deal_code skips the save steps and goes straight to packing
        /// with its existing ID.
        /// </summary>
        public void DownloadOrder(string market, string mallOrder, ref Order order, ref string MYAddress, ref string orderPayment)
        {
            string order_id = mallOrder;
            string existdOrderID = OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, order_id);

            GetOrderDetailById(market, order_id, ref order, ref MYAddress, ref orderPayment);

            if (order.genOrderError.Length > 0)
            {
                Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 拉单出错 订单号:" + order_id,
                     "", "", order.genOrderError, order_id, LazadaSetting.site + "拉单出错 订单号:" + order_id, true), LazadaSetting.site);
                return;
            }
            existdOrderID = OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, order.deal_code);
            // Only unseen orders are saved and get properties. Either way, existdOrderID now holds
            // the ID used for packing and the invoice number.
            if (string.IsNullOrEmpty(existdOrderID))
            {
                existdOrderID = OrderManager.Instance.GenNewUnionMallOrderID("CN");
                Log(LazadaSetting.site + "_" + market + " 拉单开始:" + existdOrderID + ":" + order.deal_code);
                try
                {
                    MyController.SaveOrder(order, existdOrderID, LazadaSetting.site);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " MyController.SaveOrder出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                Log(LazadaSetting.site + "_" + market + " 拉单完成:" + existdOrderID + ":" + order.deal_code);

                //生成订单成功之后  加上HOLD属性，这里操作是为了防止在下面的过程中出错导出 订单抛入不到待处理的队列里
                try
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "THOLD", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加THOLD出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                try
                {
                    UMOrderBLL.Instance.Lazada_UpdateOrderMarket(existdOrderID, "LAZADA_" + market);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加SFROM出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                try
                {
                    SaveOrderNumber(existdOrderID, MYAddress);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加LZDON(LAZADA订单号码)出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
                try
                {
                    UMOrderBLL.Instance.Lazada_UpdateClientAddress(existdOrderID, MYAddress);
                }
                catch (Exception)
                {
                    OrderManager.Instance.SaveOrderPropertye(existdOrderID, "WRONG", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string msgLog = LazadaSetting.site + "_" + market + " 拉单:" + existdOrderID + ":" + order.deal_code + " 添加LZDAD(LAZADA客人地址)出错";
                    Log(msgLog);
                    Response sendMailRes = new Response();
                    sendMailRes.MailTitle = msgLog;
                    sendMailRes.ErrMsg = msgLog;
                    Tools.Instance.ErrSendMail(sendMailRes, LazadaSetting.site);
                }
            }
            //执行设置PACKAGED动作
            string message;
            message = string.Empty;
            // Packing failure is mailed and returns early, so the invoice number is set only after
            // a successful pack.
            var isok = SetStatusToPacked(market, existdOrderID, order.orderItemIds, ref message);
            if (!isok)
            {
                Log(LazadaSetting.site + "_" + market + " 设置pakaged失败:" + message);
                Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 设置pakaged失败 " + existdOrderID + ":" +
                    order.deal_code, "", "", message, order_id, LazadaSetting.site + "_" + market + " 设置pakaged失败" + existdOrderID + ":" +
                    order.deal_code, true), LazadaSetting.site);
                return;
            }
            Log(LazadaSetting.site + "_" + market + " 设置pakaged完成:" + existdOrderID + ":" + order.deal_code);
            var bl = SetInvoiceNumber(market, order.orderItemIds, existdOrderID, ref message);
        }

        /// <summary>
        /// 获取打印快递单媒介
        /// </summary>
        /// <param name="market"></param>
        /// <param name="gioOrderId"></param>
        /// <param name="type"></param>
        /// <param name="html"></param>
        /// <returns></returns>
        public bool GetExpressInfo(string market, string gioOrderId, int type, ref string html)
        {
            // Fetches a printable document for the order's items from Lazada. Type 1 asks for
            // "invoice" and type 2 for "shippingLabel"; any other type sends an empty document
            // type. On success html receives the decoded file; on failure it receives the empty
            // result or the exception text.
            try
            {
                string mallOrder = UMOrderBLL.Instance.Lazada_GetLazadaOrderId(gioOrderId);
                Order order = new Order();
                string address = string.Empty;
                string orderPayment = string.Empty;
                // The market is passed here as given, but step 1290 strips "LAZADA_". Only a bare
                // code such as "MY" works for both calls.
                GetOrderDetailById(market, mallOrder, ref order, ref address, ref orderPayment);
                string itemIds = string.Empty;
                itemIds = order.orderItemIds;
                string objType = string.Empty;
                switch (type)
                {
                    case 1:
                        objType = "invoice";
                        break;
                    case 2:
                        objType = "shippingLabel";
                        break;
                }
                string message = string.Empty;
                LazadaOrder myOrder = new LazadaOrder(market.Replace("LAZADA_", ""));
                string result = myOrder.GetDocument(objType, itemIds, ref message); 
                if (result.Length > 0)
                {
                    // Expects the response shape data.document.file. A missing node gives a null
                    // cast or a null ToString, which the catch turns into html text and false.
                    JObject detailJson = (JObject)JObject.Parse(result)["data"];
                    JObject documentJson = (JObject)detailJson["document"];
                    string file = documentJson["file"].ToString();
                    string temp = DecodeBase64(Encoding.UTF8, file);

                    html = temp;
                    // Records shipping-label fetches only; invoice fetches leave no record.
                    if (type == 2)
                    {
                        UMOrderBLL.Instance.insertUnexeh("LAZADA", gioOrderId);
                    }
                    return true;
                }

                html = result;
                return false;
            }
            catch (Exception ee)
            {
                html = ee.ToString();
                return false;
            }
        }

        /// <summary>
        /// FromBase64String sits outside the try, so invalid Base64 throws to the caller.
        /// Encoding.UTF8 replaces bad bytes instead of throwing, so the fallback to the raw input
        /// only matters for encodings set to throw.
        /// </summary>
        public string DecodeBase64(Encoding encode, string result)
        {
            string decode = "";
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }
        #endregion
    }
}
