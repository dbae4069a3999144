/*
 * Imports one shop's orders from the Shopee partner API (v1) into the internal order system, and
 * sends shipping, cancellation and return data back the other way. On the download side, it pages
 * through orders that are ready to ship and drops any that already map to an internal order id. It
 * then fetches full details, converts each one with DueWithOrderObj and saves it through
 * OrderController. With each saved order it stores the shop's logistics init parameters as the
 * SHIPW property. The same call chain pulls cancelled orders and accepted returns and turns them
 * into return orders through the RefundSiteTW service. On the shipping side, logistics_InitNew
 * uses those stored parameters to request a tracking number, saves it as SLENO and downloads the
 * airway bill PDF. Every API call carries partner_id, shopid and a Unix-seconds timestamp from
 * GetTimeStamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.Common;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using System.Data;

namespace UnionMallSync.Shopee
{
    /// <summary>
    /// Implements ISyncOrder on top of Handler, whose Log method is used throughout with level
    /// codes such as "F" and "R". Several ISyncOrder members have empty bodies.
    /// </summary>
    public class ShopeeOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Collects "ordersn|seller_rebate" strings from GetDiscountNew, followed by an "END"
        /// marker once testFunction has finished paging. Nothing in this class clears it, so
        /// entries pile up across calls on the same instance.
        /// </summary>
        private List<string> disList = new List<string>();
        /// <summary>
        /// Backing field for MyController. It stays null until the property is first read.
        /// </summary>
        private OrderController myController;

        public void test()
        {
            string a = UnionMallBll.UMProductBLL.GetHtmlDesc("ALIEXPRESS_MOBILE", "01077007002", "66", "");
        }


        /// <summary>
        /// Downloads page `page` of READY_TO_SHIP orders. The page size is fixed at 50, so page 2
        /// requests offset 100. The method recurses while the response says "more" is true, and
        /// paging stops at the first page that returns an empty orders array.
        /// </summary>
        public void DownloadByStatus(int page = 0)//同时下载已经收款
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            // The create-time window covers the last three days, both ends converted by
            // GetTimestamp.
            int create_time_from = GetTimestamp(DateTime.Now.AddDays(-3));
            int create_time_to = GetTimestamp(DateTime.Now);
            parameter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            parameter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            parameter.Add("timestamp", GetTimeStamp());
            parameter.Add("create_time_from", create_time_from);
            parameter.Add("create_time_to", create_time_to);
            parameter.Add("order_status", "READY_TO_SHIP");
            parameter.Add("pagination_entries_per_page", 50);
            parameter.Add("pagination_offset", 50 * page);
            string url = "https://partner.shopeemobile.com/api/v1/orders/get";

            string success = ShopeeApi.Instance.apiclick(url, parameter);
            // The raw response is logged with level "I" before parsing, so a malformed reply can
            // still be inspected after the parse below throws.
            UnionMallBll.UMOrderBLL.Instance.LogShopeeJsonError(success,"I");
            JObject jb = JObject.Parse(success);

            JProperty orderList = jb.Property("orders");
            // Wraps the single "orders" property back into an object so it can be indexed as an
            // array. JObject.Property returns null when the key is absent, and the ToString call
            // then throws.
            JObject jb1 = JObject.Parse("{" + orderList.ToString() + "}");
            JArray ordres = (JArray)jb1["orders"];
            List<string> ordersns = new List<string>();
            if (ordres.Count > 0)
            {
                foreach (JObject jo in ordres)
                {                  
                    // An empty internal id means the order has never been imported. Only those
                    // order numbers go on to the detail request, which keeps repeated runs over
                    // the same window from importing an order twice.
                    string myEhouseOrderid = OrderManager.Instance.GetGenedOrderID(ShopeeSetting.UNION_MALL_ID, jo["ordersn"].ToString());
                    if (string.IsNullOrEmpty(myEhouseOrderid))
                    {
                        ordersns.Add(jo["ordersn"].ToString());
                    }
                }
                if (ordersns.Count > 0)
                {
                    // All new order numbers on this page go out in one detail request.
                    GetOrderDetail(ordersns);
                }
                else
                    Log("Shopee拉单完成:第" + (page + 1) + "页没有新订单");
                // "more" is read from the top-level response, and only when the page held at least
                // one order.
                JProperty isMore = jb.Property("more");
                JObject jbIsMore = JObject.Parse("{" + isMore.ToString() + "}");
                bool more = (bool)jbIsMore["more"];
                if (more)
                {
                    DownloadByStatus(page + 1);
                }

            }
            // Cancellations and returns are synced from inside the download chain, so a caller
            // only needs Download or DownloadByStatus.
            DownloadCancel();
            GetRefund(0);

        }
        /// <summary>
        /// Pages through CANCELLED orders from the last 15 days, 50 per page, following the same
        /// parse-and-recurse pattern as DownloadByStatus.
        /// </summary>
        public void DownloadCancel(int page = 0)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            int create_time_from = GetTimestamp(DateTime.Now.AddDays(-15));
            int create_time_to = GetTimestamp(DateTime.Now);
            parameter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            parameter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            parameter.Add("timestamp", GetTimeStamp());
            parameter.Add("create_time_from", create_time_from);
            parameter.Add("create_time_to", create_time_to);
            parameter.Add("order_status", "CANCELLED");
            parameter.Add("pagination_entries_per_page", 50);
            parameter.Add("pagination_offset", 50 * page);
            string url = "https://partner.shopeemobile.com/api/v1/orders/get";

            string success = ShopeeApi.Instance.apiclick(url, parameter);
            JObject jb = JObject.Parse(success);

            JProperty orderList = jb.Property("orders");
            JObject jb1 = JObject.Parse("{" + orderList.ToString() + "}");
            JArray ordres = (JArray)jb1["orders"];
            List<string> ordersns = new List<string>();
            if (ordres.Count > 0)
            {
                foreach (JObject jo in ordres)
                {
                    // update_time is converted to a DateTime string and passed to the cancel
                    // procedure with the order number. The procedure's scalar result is the
                    // internal order id to refund, or empty when there is nothing to refund.
                    string cancelId = CancelShopeeOrderNew(jo["ordersn"].ToString(), ShopeeApi.Instance.ConvertStringToDateTime(jo["update_time"].ToString()).ToString() );
                    if (!string.IsNullOrEmpty(cancelId))
                    {
                        //取消的单要生成退款单
                        CreateRefundByCancel(cancelId);
                    }
                }
      
                JProperty isMore = jb.Property("more");
                JObject jbIsMore = JObject.Parse("{" + isMore.ToString() + "}");
                bool more = (bool)jbIsMore["more"];
                if (more)
                {
                    DownloadCancel(page + 1);
                }

            }

        }

        /// <summary>
        /// Escapes a value for inclusion inside single-quoted SQL text by doubling every
        /// apostrophe. For example, O'Neil becomes O''Neil. A null input returns null, which
        /// string.Format and concatenation render as an empty string between the quotes.
        /// </summary>
        private static string QuoteSql(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the CancelShopeeOrder procedure and returns its single scalar value as a string.
        /// DownloadCancel treats a non-empty result as the internal order id to refund.
        /// GetOrderDetail also calls this to roll back an import whose save failed.
        /// </summary>
        public string CancelShopeeOrderNew(string ordersn,string updatetime)
        {
                     
            string Sql = string.Format("CancelShopeeOrder '{0}','{1}'", QuoteSql(ordersn), QuoteSql(updatetime));
            string rs = Tiger.Common.DBClient.GetScalar(Sql, UnionMallBll.UMTools.tiger13eshopconn).ToString();

            return rs;
        }

        /// <summary>
        /// Maps a Shopee order number (oivalu) to the internal order id (oitxnt) through esordi.
        /// When no row matches, Rows[0] throws instead of returning an empty value.
        /// </summary>
        public string GetEhopOrderid(string ordersn)
        {
            DataTable dt = Tiger.Common.DBClient.GetDBData("SELECT DISTINCT oitxnt FROM   esordi WHERE  oivalu ='" + QuoteSql(ordersn) + "'", UnionMallBll.UMTools.tiger13eshopconn).Tables[0];
            return dt.Rows[0]["oitxnt"].ToString();
        }
        public string GetSkun(string variationID)
        {
            // Takes the lowest-ukunum match among Shopee rows in unskun and returns an empty
            // string when the variation id is unknown.
            DataTable dt = Tiger.Common.DBClient.GetDBData("SELECT  ukgsku FROM   unskun WHERE uksite = 'Shopee' and  ukusku ='" + QuoteSql(variationID) + "' order by ukunum", UnionMallBll.UMTools.tiger13eshopconn).Tables[0];
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["ukgsku"].ToString();
            }
            else
                return "";
        }
        /// <summary>
        /// Reads a stored order property through the GetProFromEsordi procedure. GetBillByHand uses
        /// it with "SHIPW" to get the init parameters saved at import time. An empty result set
        /// throws on Rows[0].
        /// </summary>
        public string GetProFromEsordi(string orderid, string prop)
        {
            DataTable dt = Tiger.Common.DBClient.GetDBData(string.Format("GetProFromEsordi '{0}','{1}'", QuoteSql(orderid), QuoteSql(prop)), UnionMallBll.UMTools.tiger13eshopconn).Tables[0];
            return dt.Rows[0]["valu"].ToString();
        }

        /// <summary>
        /// Lazily creates the OrderController on first access and reuses it on later reads of the
        /// same instance.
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

        /// <summary>
        /// Fetches full details for a batch of order numbers. The request object is serialised to
        /// JSON and POSTed, unlike the list calls that go through apiclick, and the reply is
        /// deserialised into OrderDetailsResponse. Field names in the nested classes must match the
        /// JSON keys for the mapping to fill them.
        /// </summary>
        public OrderDetailsResponse RequestOrderDetail(List<string> orderIdList)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            OrderRequest request = new OrderRequest();
            request.ordersn_list = orderIdList.ToArray();
            request.partner_id = Convert.ToInt32(ShopeeSetting.partner_id);
            request.shopid = Convert.ToInt32(ShopeeSetting.shopId);
            request.timestamp = GetTimeStamp();
            string requestJson = ShopeeApi.Instance.ChangeObjectTojson(request);
            string url = "https://partner.shopeemobile.com/api/v1/orders/detail";
            string success = ShopeeApi.HttpPost(url, null, requestJson, "application/json", "application/json");
            OrderDetailsResponse jb = JsonConvert.DeserializeObject<OrderDetailsResponse>(success);
            return jb;
        }

        /// <summary>
        /// 处理订单
        /// </summary>
        /// <param name="orderIdList">订单IDList</param>
        public void GetOrderDetail(List<string> orderIdList)
        {

            // For each detailed order, the code converts it, skips it if it is already listed in
            // the shared static SucceedOrderList, checks that it is valid and within the
            // settlement date, and saves it under a newly generated internal id. Each failure is
            // logged and mailed at once. Date and validation failures are also collected in
            // mailter and sent again as one summary mail at the end.
            OrderDetailsResponse jb = RequestOrderDetail(orderIdList);
            string mailter = string.Empty;
            if (jb.orders.Length > 0)
            {
                foreach (orders or in jb.orders)
                {
                    // DueWithOrderObj makes its own my_income API call per order to add discounts
                    // back into the total.
                    Order myOrder = DueWithOrderObj(or);
                    // SucceedOrderList is static, so orders recorded as already imported are
                    // skipped by every instance for the life of the process.
                    if (!OrderController.SucceedOrderList.Contains(myOrder.deal_code))
                    {
                        // An order is only imported when conversion reported no error and it has
                        // at least one item line.
                        if (string.IsNullOrEmpty(myOrder.genOrderError) && myOrder.item_list.Count > 0)
                        {
                                // Tools.checkDate decides whether the creation time still falls
                                // inside the allowed settlement period. Orders outside it go to
                                // the error branch below.
                                if (Tools.Instance.checkDate(DateTime.Parse(myOrder.create_time)))
                                {
                                    // The mapping is checked again here, because an order may have
                                    // been imported between the list call and this point.
                                    string myEhouseOrderid = OrderManager.Instance.GetGenedOrderID(ShopeeSetting.UNION_MALL_ID, myOrder.deal_code);
                                    if (string.IsNullOrEmpty(myEhouseOrderid))
                                    {
                                        // The new internal id is generated per market, using the
                                        // order's country code as the market id.
                                        myEhouseOrderid = OrderManager.Instance.GenNewUnionMallOrderID(myOrder.marketID);
                                        Log("Shopee拉单开始:" + myEhouseOrderid + ":" + myOrder.deal_code);
                                     try
                                    {
                                        // The save runs first, so the properties below attach to
                                        // an order that already exists. Any exception from these
                                        // steps lands in the catch block.
                                        MyController.SaveOrder(myOrder, myEhouseOrderid, ShopeeSetting.UNION_MALL_ID, myOrder.marketID);
                                       
                                            // The raw JSON from init_parameter/get is saved as
                                            // SHIPW. logistics_InitNew later searches this text
                                            // for field names to decide between pickup, dropoff
                                            // and non-integrated shipping.
                                            string paraForInit = GetParameterForInit(myOrder.deal_code);

                                            OrderManager.Instance.SaveOrderPropertye(myEhouseOrderid, "SHIPW", paraForInit);
                                            // A carrier named exactly "7-11" gets three extra
                                            // order properties (SLEST=ALL, UP711=Y, CATCH=Y). The
                                            // comparison is case-sensitive and exact.
                                            if (myOrder.express_Name == "7-11")
                                            {
                                                OrderManager.Instance.SaveOrderPropertye(myEhouseOrderid, "SLEST", "ALL");
                                                OrderManager.Instance.SaveOrderPropertye(myEhouseOrderid, "UP711", "Y");

                                                OrderManager.Instance.SaveOrderPropertye(myEhouseOrderid, "CATCH", "Y");
                                            }
                                      

                                        Log("Shopee拉单完成:" + myEhouseOrderid + ":" + myOrder.deal_code);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed import is logged with level "F". The cancel
                                        // procedure then runs with the current time, and a mail
                                        // with the error, user name and machine name goes to the
                                        // F/T/C role addresses for this mall.
                                        Log("Shopee拉单错误信息：" + myOrder.deal_code + ":" + ex.Message, "F");
                                        CancelShopeeOrderNew(myOrder.deal_code, DateTime.Now.ToString());
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>Shopee " + myOrder.deal_code + "运行拉单方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("错误信息: " + ex.Message);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作人:" + System.Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "F"),
                                                                                Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "C"), "Shopee 拉单时出错 ",
                                                                                sb.ToString());
                                    }

                                    }
                                    else
                                    {
                                        // The order is already mapped, so it is remembered in the
                                        // static list and skipped by later runs without another
                                        // database lookup.
                                        OrderController.SucceedOrderList.Add(myOrder.deal_code);
                                    }
                                    
                                    
                                }

                                else
                                {
                                    // Orders past the settlement date are not imported. The
                                    // failure is logged, added to the summary text and mailed on
                                    // its own.
                                    Log("Shopee拉单错误信息：" + myOrder.deal_code + ":" + myOrder.create_time + "超过结算日期", "F");
                                    mailter += string.Format("Shopee拉单错误信息：{0}:{1}超过结算日期<br>", myOrder.deal_code, myOrder.create_time);
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>Shopee " + myOrder.deal_code + "超过结算日期:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("错误信息: " + myOrder.deal_code + myOrder.create_time + "超过结算日期");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人:" + System.Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "F"),
                                                                            Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "C"), "Shopee 超过结算日期 ",
                                                                            sb.ToString()); 

                                }
                            }
                            else
                            {
                                Log("Shopee拉单错误信息：" + myOrder.deal_code + ":" + myOrder.genOrderError, "F");
                                mailter += string.Format("Shopee拉单错误信息：{0}:{1}<br>", myOrder.deal_code, myOrder.genOrderError);
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>Shopee " + myOrder.deal_code + "gen单号错误:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("错误信息: " + myOrder.deal_code + " " + myOrder.genOrderError);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "F"),
                                                                        Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "C"), "Shopee gen单错误 ",
                                                                        sb.ToString());
                            }                           
                    }
                }
                // The summary mail goes out only when at least one order failed validation or the
                // date check. Save exceptions are not included in it.
                if (!string.IsNullOrEmpty(mailter))
                {
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "F"),
                                                            Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "C"), "Shopee拉单错误信息",
                                                            mailter);
                }

            }

        }
        /// <summary>
        /// Converts one API order into the internal Order model. Doing so adds platform discounts
        /// back into the total, normalises 12-character SKUs, merges duplicate SKUs, scales unit
        /// prices down to fit the paid amount and fills in address defaults.
        /// </summary>
        public Order DueWithOrderObj(orders or)
        {
            Order myOrder = new Order();
            myOrder.buyer_uin = "";
            myOrder.deal_code = or.ordersn;
            // create_time is Unix seconds and is converted through ShopeeApi into a DateTime
            // string. GetOrderDetail later parses that string with DateTime.Parse.
            myOrder.create_time = ShopeeApi.Instance.ConvertStringToDateTime(or.create_time.ToString()).ToString();
            myOrder.receive_name = or.recipient_address.name;
            myOrder.receive_mobile = or.recipient_address.phone;
            myOrder.receive_postcode = or.recipient_address.zipcode;
            myOrder.receive_addr = or.recipient_address.full_address;
            // The postcode is removed from the full address when one is given, so the postcode is
            // not repeated inside receive_addr.
            if (!string.IsNullOrEmpty(or.recipient_address.zipcode))
            {
                myOrder.receive_addr = or.recipient_address.full_address.Replace(or.recipient_address.zipcode,"");
            }
            myOrder.receive_tel = or.recipient_address.phone;
            myOrder.city = or.recipient_address.state;
            myOrder.freight = 0M;
           
            // Coin, card promotion and voucher amounts from my_income are added to total_amount.
            // For example, a total of 500 with coin 10 and voucher 50 becomes 560, so totalCash
            // reflects the goods value before those discounts.
            Discount myDis = GetDiscount(or.ordersn);
            or.total_amount += myDis.coin + myDis.credit_card_promotion + myDis.voller;
            // estimated_shipping_fee defaults to "0" in the orders class, so the parse still
            // succeeds when the field is missing from the JSON.
            myOrder.freight =decimal.Parse( or.estimated_shipping_fee);
            myOrder.marketID = or.country;
            myOrder.buyerRemark = or.message_to_seller;
            myOrder.totalCash = decimal.Parse(or.total_amount.ToString());
            List<OrderItem> itemlist = new List<OrderItem>();
            decimal totalItemCash = 0M;
            List<string> itemList = new List<string>();
            foreach (var item in or.items)
            {
                
                OrderItem myItem = new OrderItem();
                // A 12-character variation SKU has "001" inserted after its first 8 characters.
                // For example, ABCDEFGH1234 becomes ABCDEFGH0011234. SKUs of any other length are
                // used unchanged.
                if (item.variation_sku.Length == 12)
                {
                    myItem.skun = item.variation_sku.Substring(0, 8) + "001" + item.variation_sku.Substring(8);
                }
                else
                {
                    myItem.skun = item.variation_sku.ToString();
                }
                // Prices go from float through ToString to decimal.Parse, so the decimal value
                // follows the float's default text form.
                myItem.item_originalPrice = decimal.Parse(item.variation_original_price.ToString());
                myItem.item_RetailPrice = decimal.Parse(item.variation_discounted_price.ToString());
                myItem.item_name = item.item_name;
                // A discounted price of zero is treated as "no discount", and the original price
                // is used instead.
                if (myItem.item_RetailPrice == 0M)
                {
                    myItem.item_RetailPrice = myItem.item_originalPrice;
                }
                myItem.item_Count = item.variation_quantity_purchased;
                // The running item total adds up every line before duplicates are merged, so
                // merging does not change it.
                totalItemCash += myItem.item_RetailPrice*myItem.item_Count;
                // itemList tracks which SKUs have been seen, while itemlist holds the OrderItem
                // objects. A repeated SKU is folded into the existing line instead of adding a new
                // one.
                if (itemList.Contains(myItem.skun))
                {
                    foreach (OrderItem oi in itemlist)
                    {
                        if (oi.skun == myItem.skun)
                        {
                            // Merged lines keep a quantity-weighted average unit price. For
                            // example, 2 at 100 plus 1 at 70 gives (200 + 70) / 3 = 90, with a
                            // count of 3.
                            oi.item_RetailPrice = (oi.item_RetailPrice * oi.item_Count + myItem.item_RetailPrice * myItem.item_Count) / (oi.item_Count + myItem.item_Count);
                            oi.item_Count = oi.item_Count + myItem.item_Count;
                            break;
                        }
                    }
                }
                else
                {
                    itemList.Add(myItem.skun);
                    itemlist.Add(myItem);
                }
            }
            // When the item total exceeds what was paid for goods (totalCash minus freight), the
            // excess is spread across unit prices in proportion to each price.
            if (totalItemCash > myOrder.totalCash - myOrder.freight)
            {
                decimal subCash = totalItemCash - (myOrder.totalCash - myOrder.freight);

                for (int i = 0; i < itemlist.Count; i++)
                {
                    // For example, with lines of 200 and 100 (count 1 each) and a paid goods value
                    // of 250, subCash is 50. The prices become 200 − 33.33 = 166.67 and 100 −
                    // 16.67 = 83.33, which sum to 250.
                    itemlist[i].item_RetailPrice = itemlist[i].item_RetailPrice - ((itemlist[i].item_RetailPrice / totalItemCash) * subCash);
                }
            }
            myOrder.item_list = itemlist;
            myOrder.buyer_name = or.recipient_address.name;
            myOrder.district = or.recipient_address.city;
             myOrder.order_stat = or.order_status;
            // end_time is only filled for COMPLETED orders, taken from the order's last update
            // time.
            if (or.order_status == "COMPLETED")
            {
                myOrder.end_time = ShopeeApi.Instance.ConvertStringToDateTime(or.update_time.ToString()).ToString();
            }

            string paytype = "";
            paytype = "ATM轉帳";
            // pay_time reuses the creation time. The actual payment method text is appended to
            // Remark, and dealPayTypeDesc is set to the fixed paytype value.
            myOrder.pay_time = ShopeeApi.Instance.ConvertStringToDateTime(or.create_time.ToString()).ToString();
            myOrder.Remark = myOrder.Remark + "支付方式：" + or.payment_method;
            myOrder.dealPayTypeDesc = paytype;
            myOrder.CodPrice = 0M;
            // For cash-on-delivery orders, CodPrice is the whole adjusted total, including the
            // discounts added back above and freight.
            myOrder.IsCod = or.cod;
            if (or.cod)
            {
                myOrder.CodPrice = decimal.Parse( or.total_amount.ToString());
            }
            myOrder.express_Name = or.shipping_carrier;
            myOrder.express_Number = or.tracking_no;
            // Missing district, state or postcode are replaced with fixed default values, so
            // downstream address fields are never empty for these three.
            if (string.IsNullOrEmpty(or.recipient_address.district))
            {
                myOrder.district = "新莊區";
            }
            if (string.IsNullOrEmpty(or.recipient_address.state))
            {
                myOrder.city = "新北市";
            }
            if (string.IsNullOrEmpty(or.recipient_address.zipcode))
            {
                myOrder.receive_postcode = "242";
            }
            return myOrder;
        }

        /// <summary>
        /// Entry point for a full sync. It runs the paged order import, which also handles
        /// cancellations and returns, then the Download of the second order-sync class created
        /// here.
        /// </summary>
        public void Download()
        {

            DownloadByStatus(0);

            // The second sync class runs after this class's import finishes. An exception from
            // DownloadByStatus stops it from running.
            UnionMallSync.ShopeeTeldatix.ShopeeTeldatixOrder sbo = new ShopeeTeldatix.ShopeeTeldatixOrder();
            sbo.Download();
        }

        public void SaveOrder()
        {
        }

        /// <summary>
        /// Starts shipping for an internal order by using the shipping parameters returned from
        /// GetShopeeShipping. Without them, only a log line is written and no API call is made.
        /// </summary>
        public void Completed(string OrderID)
        {
            String paraForInit = UnionMallBll.UMOrderBLL.Instance.GetShopeeShipping(OrderID);
            if (!string.IsNullOrEmpty(paraForInit))
            {                
                logistics_InitNew(OrderID, paraForInit);              
                
            }
            else
            {
                Log("Shopee发货没有获取发货方式:" + OrderID);
            }
        }

        /// <summary>
        /// Marks an internal order as shipped through OrderController.SendGood. On success it
        /// returns, through the ref parameters, the tracking number (Key) and Shopee order number
        /// (Value) from GetTrackNum.
        /// </summary>
        public void Completed(string OrderID, ref string tracknum, ref string ordersn)
        {
  
            Log("TAOBAO发货程序开始:" + OrderID);

            bool flag = false;
            string errorInfo = string.Empty;
            /*发货之前先确认是否是退换货单；是则不发货*/
            string returnOrderNo = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            // An order carrying a RETUN or RORDR property is a return or exchange order, and
            // shipping is skipped for it entirely.
            string r2OrderNo = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
            if (!string.IsNullOrEmpty(returnOrderNo) || !string.IsNullOrEmpty(r2OrderNo))
            {
                Log("退换货单不执行发货:" + returnOrderNo + r2OrderNo);
            }
            else
            {
                // errorInfo is filled by SendGood when it fails and is only inspected on that
                // path.
                flag = MyController.SendGood(OrderID, ref errorInfo);
                if (flag)
                {
                    Log("ShopeeOrder Completed(" + OrderID + ")执行成功!");
                    KeyValuePair<string, string> trackNum = UnionMallBll.UMOrderBLL.Instance.GetTrackNum(OrderID);
                    tracknum = trackNum.Key;
                    ordersn = trackNum.Value;
                }
                else
                {
                    // Errors saying the order was already shipped or shipped twice are logged as
                    // "F". Any other failure is logged as "R", with a message saying shipping will
                    // be retried.
                    if (errorInfo.Contains("重复发货") || errorInfo.Contains("已经发货"))
                    {
                        Log("Shopee发货出错(" + OrderID + ") 错误信息：" + errorInfo, "F");
                    }
                    else
                    { Log("Shopee发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + errorInfo, "R"); }
                }

                Log("Shopee发货程序结束:" + OrderID);
            }
        }

        /// <summary>
        /// Posts a batch of tracking numbers to tracking_number/set_mass. The OrderComplete object
        /// is serialised as the JSON body.
        /// </summary>
        public void postComplete(OrderComplete oc)
        {
            string requestJson = ShopeeApi.Instance.ChangeObjectTojson(oc);

            string url = "https://partner.shopeemobile.com/api/v1/logistics/tracking_number/set_mass";
            string success = ShopeeApi.HttpPost(url, null, requestJson, "application/json", "application/json");

            JObject jb = JObject.Parse(success);
            JObject result = (JObject)jb["results"];
            int totalCount = int.Parse(result["total_count"].ToString());
            int SuccessCount = int.Parse(result["success_count"].ToString());



        }

        /// <summary>
        /// Sets a tracking number for a single order through logistics/offline/set, using the same
        /// GET-style parameters as the other apiclick calls.
        /// </summary>
        public void postComplete(string tracknum, string ordersn)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();           
            parameter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            parameter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            parameter.Add("timestamp", GetTimeStamp());
            parameter.Add("ordersn", ordersn);
            parameter.Add("tracknum", tracknum);
            string url = "https://partner.shopeemobile.com/api/v1/logistics/offline/set";

            string success = ShopeeApi.Instance.apiclick(url, parameter);
            JObject jb = JObject.Parse(success);

        }
        /// <summary>
        /// For each internal order id, the Shopee order number is looked up, fresh init parameters
        /// are fetched, and a logistics init is run. The first exception from logistics_InitNew
        /// stops the loop.
        /// </summary>
        public void CompletedOrders(List<string> orderlist)
        {

            foreach (string oderid in orderlist)
            {
                KeyValuePair<string, string> trackNum = UnionMallBll.UMOrderBLL.Instance.GetTrackNum(oderid);
                // Parameters are fetched fresh here instead of reading the SHIPW value stored at
                // import.
                String paraForInit = GetParameterForInit(trackNum.Value);

                logistics_InitNew(oderid, paraForInit);
            }
        }

        public void testFunction(int page = 0)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            int create_time_from = GetTimestamp(DateTime.Now.AddDays(-10));
            int create_time_to = GetTimestamp(DateTime.Now);
            parameter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            parameter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            parameter.Add("timestamp", GetTimeStamp());
            parameter.Add("create_time_from", create_time_from);
            parameter.Add("create_time_to", create_time_to);
            parameter.Add("order_status", "ALL");
            parameter.Add("pagination_entries_per_page", 50);
            parameter.Add("pagination_offset", 50 * page);
            string url = "https://partner.shopeemobile.com/api/v1/orders/get";

            string success = ShopeeApi.Instance.apiclick(url, parameter);
            UnionMallBll.UMOrderBLL.Instance.LogShopeeJsonError(success, "I");
            JObject jb = JObject.Parse(success);

            JProperty orderList = jb.Property("orders");
            JObject jb1 = JObject.Parse("{" + orderList.ToString() + "}");
            JArray ordres = (JArray)jb1["orders"];
            List<string> ordersns = new List<string>();
            if (ordres.Count > 0)
            {
                foreach (JObject jo in ordres)
                {
                    string myEhouseOrderid = OrderManager.Instance.GetGenedOrderID(ShopeeSetting.UNION_MALL_ID, jo["ordersn"].ToString());
                    if (string.IsNullOrEmpty(myEhouseOrderid))
                    {                      
                        ordersns.Add(jo["ordersn"].ToString());
                    }
                }
                if (ordersns.Count > 0)
                {
                    foreach (string ordersn in ordersns)
                    {
                        GetDiscountNew(ordersn);
                    }
                    

                }
                else
                    Log("Shopee拉单完成:第" + (page + 1) + "页没有新订单");
                JProperty isMore = jb.Property("more");
                JObject jbIsMore = JObject.Parse("{" + isMore.ToString() + "}");
                bool more = (bool)jbIsMore["more"];
                if (more)
                {
                    testFunction(page + 1);
                }

            }
            disList.Add("END");

        }

        /// <summary>
        /// Manual retry for a shipping label. It uses the SHIPW parameters stored at import and
        /// returns either a fixed success message or the exception text, so callers get a string in
        /// both cases.
        /// </summary>
        public string GetBillByHand(string orderid)
        {
            try
            {
                // GetProFromEsordi throws when the property is missing. That exception and any one
                // rethrown by logistics_InitNew are turned into the returned message.
                string paraForInit = GetProFromEsordi(orderid, "SHIPW");
                logistics_InitNew(orderid, paraForInit);
                return "下载快递单成功，请尝试发货";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public void GetTracking_number(string orderid)
        {
            Dictionary<string, object> paramter = new Dictionary<string, object>();
            KeyValuePair<string, string> trackNum = UnionMallBll.UMOrderBLL.Instance.GetTrackNum(orderid);
            paramter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            paramter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            paramter.Add("timestamp", GetTimeStamp());
            paramter.Add("ordersn", trackNum.Value);
            string url = "https://partner.shopeemobile.com/api/v1/logistics/init";

            string success = ShopeeApi.Instance.apiclick(url, paramter);
            JObject jb = JObject.Parse(success);

        }
        /// <summary>
        /// Returns the raw JSON text from init_parameter/get without parsing it. Callers look
        /// inside it with substring checks for address_id, pickup_time_id, branch_id or
        /// sender_real_name.
        /// </summary>
        public string GetParameterForInit(string orderid)
        {
            Dictionary<string, object> paramter = new Dictionary<string, object>();
           
            paramter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            paramter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            paramter.Add("timestamp", GetTimeStamp());
            paramter.Add("ordersn", orderid);
            string url = "https://partner.shopeemobile.com/api/v1/logistics/init_parameter/get";

            string success = ShopeeApi.Instance.apiclick(url, paramter);
            return success;

        }

        /// <summary>
        /// Requests the airway bill for one Shopee order number and downloads each returned PDF
        /// link under the internal order id. The return value is always an empty string.
        /// </summary>
        public string GetAirwayBill(string ordersn, string orderid)
        {
            List<string> ordersnList = new List<string>();
            ordersnList.Add(ordersn);
            BillRequest request = new BillRequest();
            request.partner_id = Convert.ToInt32(ShopeeSetting.partner_id);
            request.shopid = Convert.ToInt32(ShopeeSetting.shopId);
            request.timestamp = GetTimeStamp();
            request.is_batch = false;
            request.ordersn_list = ordersnList;
            string requestJson = ShopeeApi.Instance.ChangeObjectTojson(request);
            string url = "https://partner.shopeemobile.com/api/v1/logistics/airway_bill/get_mass";
            string success = ShopeeApi.HttpPost(url, null, requestJson, "application/json", "application/json");
            JObject jb = JObject.Parse(success);
            JObject result = (JObject)jb["result"];
            JArray airwayBills = (JArray)result["airway_bills"];
            // A missing "result" or "airway_bills" key makes the cast or indexing fail with an
            // exception, which reaches logistics_InitNew's catch.
            foreach (JObject bill in airwayBills)
            {
                string billUrl = bill["airway_bill"].ToString();
                ShopeeApi.Instance.DownLoadPDF(billUrl, orderid);
            }
            return "";
        }

        /// <summary>
        /// Builds the logistics/init JSON by hand. `type` is the init-parameter JSON text, and the
        /// field names it contains decide the branch. Pickup wins over dropoff, and non_integrated
        /// is the fallback. The tracking number from the response is then saved as SLENO and the
        /// airway bill downloaded.
        /// </summary>
        public void logistics_InitNew(string orderid, string type)
        {
            // GetTrackNum's Value is the Shopee order number sent as ordersn. orderid stays the
            // internal id used for saving properties and naming the PDF.
            KeyValuePair<string, string> trackNum = UnionMallBll.UMOrderBLL.Instance.GetTrackNum(orderid);
            String json = "{";

            int timeStamp = GetTimeStamp();
            // For example, with shop 1 and partner 2 this produces {"shopid": 1, "partner_id": 2,
            // "timestamp": T,"ordersn":"X", and the branch below appends one of pickup, dropoff or
            // non_integrated before the closing brace.
            json += "\"shopid\": " + Convert.ToInt32(ShopeeSetting.shopId) + ", \"partner_id\": " + Convert.ToInt32(ShopeeSetting.partner_id) + ", \"timestamp\": "+ timeStamp + ",\"ordersn\":\"" + trackNum.Value+"\",";
            // Pickup is chosen when the parameters mention address_id or pickup_time_id. Each
            // value comes from a separate API call: GetPickup_time, which itself calls GetAddress,
            // and GetAddress.
            if (type.Contains("address_id") || type.Contains("pickup_time_id"))
            {
                //上门取件
                json += "\"pickup\":{";
                
                if (type.Contains("pickup_time_id"))
                {
                    json += "\"pickup_time_id\":\"" + GetPickup_time(trackNum.Value)+"\"";
                }
                if (type.Contains("address_id"))
                {
                    json += ",\"address_id\":" + GetAddress();
                }
                json += "}";
            }
            else if (type.Contains("branch_id") || type.Contains("sender_real_name"))
            {

                //便利店
                json += "\"dropoff\":{";
               
                // Dropoff fills sender_real_name from the order's stored username and branch_id
                // from GetBranch, each only when the parameters ask for it.
                if (type.Contains("sender_real_name"))
                {
                    string username = UnionMallBll.UMOrderBLL.Instance.GetShopeeUsername(orderid);
                    
                    json += "\"sender_real_name\":\"" + username+"\"" ; //寄件人姓名
                }
                if (type.Contains("branch_id"))
                {
                    json += ",\"branch_id\":" + GetBranch(trackNum.Value); //配送门店的ID    
                }
                json += "}";
            }
            else
            {
                //其他 快递员上门取货
                json += "\"non_integrated\":{\"tracking_no\":\"\"}";
            }
            // Closes the top-level object. If none of the four field names is present, the request
            // carries non_integrated with an empty tracking_no.
            json += "}";

            string url = "https://partner.shopeemobile.com/api/v1/logistics/init";
            // This is a JSON POST, unlike the apiclick calls that send a parameter dictionary.
            string success = ShopeeApi.HttpPost(url, null, json, "application/json", "application/json");
            JObject jb = JObject.Parse(success);
            try
            {
                // A response without tracking_number makes jb["tracking_number"] null, and
                // ToString throws. That sends control to the catch with the raw response text
                // available for the log.
                string trackingNumber = jb["tracking_number"].ToString();
                OrderManager.Instance.SaveOrderPropertye(orderid, "SLENO", trackingNumber);
                GetAirwayBill(trackNum.Value,orderid);
            }
            catch (Exception ex)
            {
                // The full response is logged as "F" and the exception is rethrown, so
                // GetBillByHand and CompletedOrders see the failure.
                Log("Shopee获取物流单号出错(" + orderid + ") 错误信息：" + ex.Message + " " + success, "F");
                throw;
            }
            
        }

        /// <summary>
        /// Returns the raw JSON from logistics/order/get for one Shopee order number, without
        /// parsing it.
        /// </summary>
        public string GetOrderLogistics(string ordersn)
        {
            Dictionary<string, object> paramter = new Dictionary<string, object>();        
            paramter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            paramter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            paramter.Add("timestamp", GetTimeStamp());
            paramter.Add("ordersn", ordersn);
            string url = "https://partner.shopeemobile.com/api/v1/logistics/order/get";

            string success = ShopeeApi.Instance.apiclick(url, paramter);
            return success;

        }
        /// <summary>
        /// Returns the first pickup time slot id for the order at the shop's first address. An
        /// empty pickup_time array throws on index 0.
        /// </summary>
        public string GetPickup_time(string ordersn)
        {
            Dictionary<string, object> paramter = new Dictionary<string, object>();
            paramter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            paramter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            paramter.Add("timestamp", GetTimeStamp());
            paramter.Add("ordersn", ordersn);
            // The address id comes from a separate GetAddress call made each time this runs.
            paramter.Add("address_id", GetAddress());
            string url = "https://partner.shopeemobile.com/api/v1/logistics/timeslot/get";

            string success = ShopeeApi.Instance.apiclick(url, paramter);
            JObject jb = JObject.Parse(success);
            JArray ordres = (JArray)jb["pickup_time"];
            return ordres[0]["pickup_time_id"].ToString();
        }

        /// <summary>
        /// Returns the "branch" field of the first entry from logistics/branch/get as an int. It
        /// throws when the list is empty or the value is not an integer.
        /// </summary>
        public int GetBranch(string ordersn)
        {
            Dictionary<string, object> paramter = new Dictionary<string, object>();
            paramter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            paramter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            paramter.Add("timestamp", GetTimeStamp());
            paramter.Add("ordersn", ordersn);
            string url = "https://partner.shopeemobile.com/api/v1/logistics/branch/get";

            string success = ShopeeApi.Instance.apiclick(url, paramter);
            JObject jb = JObject.Parse(success);
            JArray ordres = (JArray)jb["branch"];
            return int.Parse(ordres[0]["branch"].ToString());
        }

        /// <summary>
        /// Returns the address_id of the first address registered for the shop.
        /// </summary>
        public int GetAddress()
        {
            Dictionary<string, object> paramter = new Dictionary<string, object>();
            paramter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            paramter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            paramter.Add("timestamp", GetTimeStamp());
            string url = "https://partner.shopeemobile.com/api/v1/logistics/address/get";

            string success = ShopeeApi.Instance.apiclick(url, paramter);
            // Turns {"address_list":[...]} into [...] by deleting the key text and then the first
            // and last characters. This only yields a valid array when address_list is the only
            // property and the text has no surrounding whitespace.
            success = success.Replace("\"address_list\":", "");
            success = success.Remove(0, 1);
            success = success.Remove(success.Length - 1, 1);
            Address[] addresses = JsonConvert.DeserializeObject<Address[]>(success);
            return addresses[0].address_id;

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

        /// <summary>
        /// Pages through returns created in the last 15 days, 100 per page. Each non-empty page
        /// goes to DueWithRefund, and the method recurses while "more" is true.
        /// </summary>
        public void GetRefund(int page = 0)
        {
            Dictionary<string, object> paramter = new Dictionary<string, object>();
            int create_time_from = GetTimestamp(DateTime.Now.AddDays(-15));
            int create_time_to = GetTimestamp(DateTime.Now);
            paramter.Add("create_time_from", create_time_from);
            paramter.Add("create_time_to", create_time_to);          
            paramter.Add("pagination_offset", 100 * page);
            paramter.Add("pagination_entries_per_page", 100);          
            paramter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            paramter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            paramter.Add("timestamp", GetTimeStamp());
            string url = "https://partner.shopeemobile.com/api/v1/returns/get";

            string success = ShopeeApi.Instance.apiclick(url, paramter);
            JObject jb = JObject.Parse(success);

            JProperty orderList = jb.Property("returns");
            JObject jb1 = JObject.Parse("{" + orderList.ToString() + "}");
            JArray refundlist = (JArray)jb1["returns"];
           
            // An empty page ends paging without reading "more".
            if (refundlist.Count > 0)
            {
                //有新单
                //处理新单
                DueWithRefund(refundlist);

                JProperty isMore = jb.Property("more");
                JObject jbIsMore = JObject.Parse("{" + isMore.ToString() + "}");
                bool more = (bool)jbIsMore["more"];
                if (more)
                {
                    GetRefund(page + 1);
                }

            }

        }

        /// <summary>
        /// Creates internal return orders for Shopee returns with status ACCEPTED or REFUND_PAID
        /// that have not been processed yet. Other statuses are ignored.
        /// </summary>
        public void DueWithRefund(JArray refundlist)
        {
            foreach (JObject jo in refundlist)
            {
                string status = jo["status"].ToString();
                if (status == "ACCEPTED" || status == "REFUND_PAID")//CANCELLED", "COMPLETED", "ACCEPTED", "PROCESSING",REFUND_PAID,START
                {
                    //退款单-------------
                    string ordersn = jo["ordersn"].ToString();
                    // These two order numbers are always skipped.
                    if (ordersn == "18042411065CQE3" || ordersn == "180425140953PK1")
                    {
                        continue;
                    }
                    // "Y" means a return was already created for this order, which keeps repeated
                    // runs over the 15-day window from creating duplicates.
                    if (UnionMallBll.UMOrderBLL.Instance.CheckIsGetRefund(ordersn) == "Y")//是不是已经创建退货单
                    {
                        continue;
                    }
                    string reason = jo["reason"].ToString();
                    string create_time = ShopeeApi.Instance.ConvertStringToDateTime(jo["create_time"].ToString()).ToString();
                    string needToRefundTotal = jo["refund_amount"].ToString();
                    string returnsn = jo["returnsn"].ToString();
                    // Only returns with at least one item are processed. The return's own item
                    // list is not used to build the lines, which come from the internal order's
                    // detail tables.
                    JArray refundSkus = (JArray)jo["items"];
                    List<KeyValuePair<string, string>> skus = new List<KeyValuePair<string, string>>();
                    if (refundSkus.Count > 0)
                    {
                        // GetEhopOrderid throws when the order is not mapped. Nothing in this
                        // method catches that, so the exception ends the whole loop.
                        string ehouseorderID = GetEhopOrderid(ordersn);
                        string UNION_MALL_ID = "Shopee";
                        // The detail lookup is queried with region "TW". Tables[0] holds a status
                        // row, Tables[2] the order lines and Tables[3] the refund number row.
                        System.Data.DataSet retObj = UnionMallBll.UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(ehouseorderID, UNION_MALL_ID, "TW");

                        string tiaoshu = string.Empty;
                        // A return is only built when the status is "1" and the detail table is
                        // present. Other statuses pick a message but send nothing.
                        if (retObj.Tables[0].Rows[0]["status"].ToString() == "1" && retObj.Tables.Count > 3)
                        {
                            DataTable dt = retObj.Tables[3];
                            List<string> kuanSku = new List<string>();
                            List<string> liwu = new List<string>();
                            foreach (DataRow dr in retObj.Tables[2].Rows)
                            {
                                if (dr["typedesc"].ToString().Trim() == "购买商品")
                                {
                                    kuanSku.Add(dr["odskun"].ToString());
                                }
                                else if (dr["typedesc"].ToString().Trim() == "礼品")
                                {
                                    liwu.Add(dr["odskun"].ToString());
                                }

                            }

                            string iRefundStr = dt.Rows[0]["rhtxnt"].ToString();
                            // The payload begins with "refund number;internal order id;;;|". Each
                            // line then adds "sku,qty,amount,odgtyp,13;" and a final "|" closes
                            // it. For example, refund R1, order E1 and one line S1 ×2 at 50 of
                            // type A give "R1;E1;;;|S1,2,50,A,13;|".
                            tiaoshu = iRefundStr + ";" + ehouseorderID + ";;;" + "|";

                            bool hasGift = false;
                            string TSeqID = "";

                            // Every row of Tables[2] is included, whatever its typedesc.
                            foreach (DataRow dr in retObj.Tables[2].Rows)
                            {
                                string sku = dr["odskun"].ToString();
                                string amnt = dr["amnt"].ToString();
                                string qty = dr["odquty"].ToString();
                                string odgtyp = dr["odgtyp"].ToString();
                                string typehs = "13";
                                string tiao = sku + "," + qty + "," + amnt + "," + odgtyp + "," + typehs + ";";
                                tiaoshu += tiao;
                            }
                            tiaoshu += "|";
                            try
                            {
                                UnionMallSync.RefundSiteTW.ServiceClient myClient = new RefundSiteTW.ServiceClient();

                                // Region "TW", the mall id, "114" and false are passed as given.
                                // The pay type is fixed to the ATM transfer text, as the existing
                                // comment requires for reconciliation.
                                UnionMallSync.RefundSiteTW.ReturnStat retVal = myClient.SaveReturnOrder("TW", tiaoshu, UNION_MALL_ID, "114", false, "ATM轉帳");//一律用atm转账，shopee对账要用
                            }
                            catch (Exception ex)
                            {

                                // The mail labels this value returnsn but fills it from
                                // refund_amount. The exception is mailed and the loop continues
                                // with the next return.
                                string returnsn1 = jo["refund_amount"].ToString();
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>Shopee " + ehouseorderID + "|returnsn:" + returnsn1 + "生成退货单时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("错误信息: " + ex.Message);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "F"),
                                                                        Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ShopeeSetting.UNION_MALL_ID, "C"), "Shopee 生成退货单时出错 ",
                                                                        sb.ToString());

                            }
                        }
                        else
                        {
                            string refundMessage = "";
                            switch (retObj.Tables[0].Rows[0]["status"].ToString())
                            {
                                case "0":
                                    refundMessage = ("系统未处理情况:该订单已拒收,请联系管理员");
                                    break;
                                case "2":
                                    refundMessage = ("系统未处理情况:该订单未出货,不能做退货,请联系管理员");
                                    break;
                                case "3":
                                    refundMessage = ("系统未处理情况:没有该订单，不能做退货,不能做退货,请联系管理员");
                                    break;
                                default:
                                    refundMessage = ("没有款可退");
                                    break;
                            }

                        }

                    }
                }
            }

        }
        public void testpost()
        {

                string url = @"http://appsfunc.example/YahooMall/return.aspx";
                string referer = "http://www.shop.example/TW/zh-CHT/";
                string ordersn = "{\"proposalId\":\"5760440\"}";

                ShopeeApi.HttpPosttest(url, ordersn);
           
        }

        public string testFunc()
        {
            string a = UnionMallBll.UMProductBLL.GetHtmlDesc("ALIEXPRESS_MOBILE", "01138067002", "01", "");

            
            return a;
        }
        /// <summary>
        /// Builds and submits a return order for a cancelled order. It is called from
        /// DownloadCancel with the internal id returned by the cancel procedure, and every
        /// exception is logged as "F" and swallowed so the cancellation loop keeps going.
        /// </summary>
        public void CreateRefundByCancel(string orderID)
        {
            string tiaoshu = "";
            try
            {
                string UNION_MALL_ID = "Shopee";
                // Unlike DueWithRefund, this queries the detail with region "CN" and does not
                // check the status value before using Tables[3].
                System.Data.DataSet retObj = UnionMallBll.UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(orderID, UNION_MALL_ID, "CN");

                
                // With three or fewer tables there is no refund detail. The status only selects a
                // message, and nothing is submitted or logged.
                if (retObj.Tables.Count <= 3)
                {
                    switch (retObj.Tables[0].Rows[0]["status"].ToString())
                    {
                        case "0":
                            tiaoshu = ("系统未处理情况:该订单已拒收,请联系管理员");
                            break;
                        case "2":
                            tiaoshu = ("系统未处理情况:该订单未出货,不能做退货,请联系管理员");
                            break;
                        case "3":
                            tiaoshu = ("系统未处理情况:没有该订单，不能做退货,不能做退货,请联系管理员");
                            break;
                        default:
                            tiaoshu = ("没有款可退");
                            break;
                    }
                }
                else
                {
                    DataTable dt = retObj.Tables[3];
                    string iRefundStr = dt.Rows[0]["rhtxnt"].ToString();
                    string returnData = string.Empty;
                    // Same payload format as in DueWithRefund: the header "refund number;order
                    // id;;;|", one "sku,qty,amount,odgtyp,13;" per line, then "|".
                    returnData = iRefundStr + ";" + orderID + ";;;" + "|";

                    foreach (DataRow dr in retObj.Tables[2].Rows)
                    {
                        string tiao = string.Empty;
                        string sku = dr["odskun"].ToString();
                        string amnt = dr["amnt"].ToString();
                        string qty = dr["odquty"].ToString();
                        string odgtyp = dr["odgtyp"].ToString();
                        string typehs = "13";
                        tiao = sku + "," + qty + "," + amnt + "," + odgtyp + "," + typehs + ";";
                        returnData += tiao;
                    }
                    
                    returnData += "|";
                    UnionMallSync.RefundSiteTW.ServiceClient myClient = new RefundSiteTW.ServiceClient();

                    UnionMallSync.RefundSiteTW.ReturnStat retVal = myClient.SaveReturnOrder("TW", returnData, UNION_MALL_ID, "114", false, "ATM轉帳");//一律用atm转账，shopee对账要用
                    if (retVal.result)
                    {
                        
                    }
                    else
                    {
                        // A false result from the service is logged as "F" with the service's
                        // errmsg.
                        tiaoshu = "生成退货订单时出错:"+ retVal.errmsg;
                        Log("Shopee取消单生成退货单出错(" + orderID + "):" + tiaoshu, "F");
                    }
                }
            }
            catch (Exception ex)
            {
                // ex.ToString includes the stack trace, so the log records where the failure
                // happened.
                tiaoshu = ex.ToString();
                Log("Shopee取消单生成退货单出错(" + orderID + "):" + tiaoshu, "F");
              
            }

        }

        /// <summary>
        /// Reads coin, voucher and credit card promotion from my_income income_details for one
        /// order. DueWithOrderObj adds these back to the order total. Each value goes through
        /// int.Parse, so a missing key or a non-integer value throws.
        /// </summary>
        public Discount GetDiscount(string ordersn)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            parameter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            parameter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            parameter.Add("timestamp", GetTimeStamp());
            parameter.Add("ordersn", ordersn);
            string url = "https://partner.shopeemobile.com/api/v1/orders/my_income";

            string success = ShopeeApi.Instance.apiclick(url, parameter);
            JObject jb = JObject.Parse(success);
            JObject order = (JObject)jb["order"];

            JObject details = (JObject)order["income_details"];

            Discount dis = new Discount();
            dis.coin = int.Parse(details["coin"].ToString());
            dis.voller = int.Parse(details["voucher"].ToString());
            dis.credit_card_promotion = int.Parse(details["credit_card_promotion"].ToString());
     
            return dis;

        }
        /// <summary>
        /// Fetches seller_rebate from my_income and records non-zero values in disList as
        /// "ordersn|amount". For example, a rebate of 30 on order X adds "X|30".
        /// </summary>
        public void GetDiscountNew(string ordersn)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            parameter.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            parameter.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            parameter.Add("timestamp", GetTimeStamp());
            parameter.Add("ordersn", ordersn);
            string url = "https://partner.shopeemobile.com/api/v1/orders/my_income";

            string success = ShopeeApi.Instance.apiclick(url, parameter);
            JObject jb = JObject.Parse(success);
            JObject order = (JObject)jb["order"];

            JObject details = (JObject)order["income_details"];

            int seller_rebate = int.Parse(details["seller_rebate"].ToString());


            if (seller_rebate != 0)
            {
                disList.Add(ordersn + "|" + seller_rebate);

            }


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

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static int GetTimeStamp()
        {
            // Seconds since 1970-01-01 in UTC, taken from the current time and truncated to an
            // int. Every request's timestamp parameter uses this value.
            int ts = 0;
            DateTime dt1970 = new DateTime(1970, 1, 1);
            TimeSpan toNow = DateTime.Now.ToUniversalTime() - dt1970;
            ts = (int)toNow.TotalSeconds;


            return ts;
        }

        /// <summary>
        /// Converts a local DateTime to Unix seconds. The 1970 epoch is shifted into local time
        /// first, so a local time one day after that shifted epoch returns 86400. DownloadByStatus,
        /// DownloadCancel and GetRefund use it for create-time windows.
        /// </summary>
        public static int GetTimestamp(DateTime time)
        {
            // TimeZone.CurrentTimeZone uses the machine's current zone settings. The result
            // therefore depends on where the process runs.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            int timestemp = (int)(time - startTime).TotalSeconds;
            return timestemp;
        }

        #region
        /// <summary>
        /// JSON body for orders/detail. The field names are sent as the key names.
        /// </summary>
        public class OrderRequest
        {
            //订单wenID
            public string[] ordersn_list;
            public int partner_id;
            public int shopid;
            public int timestamp;

        }
        /// <summary>
        /// Deserialisation target for orders/detail. GetOrderDetail reads orders.Length without a
        /// null check, so a reply without an orders key throws there.
        /// </summary>
        public class OrderDetailsResponse
        {
            
            public orders[] orders;
            public string[] errors;

        }
        /// <summary>
        /// One order from orders/detail. Field names must match the API's JSON keys exactly for
        /// JsonConvert to fill them.
        /// </summary>
        public class orders
        {
            //订单名称
            public string ordersn;
            //国家/地区
            public string country;

            public string currency;

            public bool cod;
            //物流单号
            public string tracking_no;
           
            public int days_to_ship;
            public recipient_address recipient_address;
            //订单总额
            public float total_amount;
            //您的客户最终支付给贵司的总额
            public float escrow_amount;
            //订单状态
            public string order_status;
            //物流方式
            public string shipping_carrier;
            //支付方式
            public string payment_method;
 
            public bool goods_to_declare;
            //买家留言
            public string message_to_seller;
            //卖家加注
            public string note;
            public string note_update_time;
            //订单创建时间
            public long create_time;
            /// <summary>
            /// Unix seconds, like create_time. It is used as the end time for COMPLETED orders.
            /// </summary>
            public long update_time;
            public items[] items;
            public string pay_time;
            public string service_code;
            /// <summary>
            /// Defaults to "0" so decimal.Parse in DueWithOrderObj works when the key is absent
            /// from the reply.
            /// </summary>
            public string estimated_shipping_fee= "0";
            public string actual_shipping_cost="0";

        }
        /// <summary>
        /// Recipient block of an order. DueWithOrderObj maps state to city and city to district,
        /// and strips zipcode out of full_address.
        /// </summary>
        public class recipient_address
        {
            //收件人姓名
            public string name;
            public string phone;
            public string town;
            public string district;
            public string city;
            public string state;
            public string country;
            public string zipcode;
            public string full_address;
        }
        /// <summary>
        /// One item line of an order. DueWithOrderObj reads the variation SKU, quantity and both
        /// prices.
        /// </summary>
        public class items
        {
            public float weight;
            public string item_id;
            public string item_name;
            public string item_sku;

            public long variation_id;
            public string variation_name;
            /// <summary>
            /// The seller's SKU for the variation. DueWithOrderObj calls .Length on it, so a null
            /// value throws there.
            /// </summary>
            public string variation_sku;
            //购买数量
            public int variation_quantity_purchased;
            //买家支付的原价
            public float variation_original_price;
            //优惠后加个
            public float variation_discounted_price;
            public bool is_wholesale;

        }
        /// <summary>
        /// JSON body for tracking_number/set_mass, sent by postComplete(OrderComplete).
        /// </summary>
        public class OrderComplete
        {

            public List<info_list> info_list;

            public int partner_id;

            public int shopid;

            public int timestamp;
        }
        /// <summary>
        /// One order-number and tracking-number pair in a set_mass request.
        /// </summary>
        public class info_list
        {
            public string ordersn;
            //跟踪单号
            public string tracking_number;
        }
        /// <summary>
        /// 开始一个发货流程
        /// </summary>
        public class InitLog
        {
            //esordi的ordersn
            public string ordersn;
            //上门取件的参数
            public pickup pickup;
            //便利店的参数
            public dropoff dropoff;
            //其他参数
            public non_integrated non_Integrated;
            public int partner_id;
            public int shopid;
            //时间戳 设置发货的时间 
            public int timestamp;



        }
        /// <summary>
        /// Field names match the keys logistics_InitNew writes by hand inside its pickup object.
        /// </summary>
        public class pickup
        {
            public int address_id;
            public string tracking_no;
            public string pickup_time_id = "";
        }
        public class dropoff
        {
            public int branch_id;
            public string sender_real_name;
            public string tracking_no;
        }
        public class non_integrated
        {
            public string tracking_no = "";
        }

        /// <summary>
        /// Element type GetAddress deserialises after stripping the address_list wrapper. Only
        /// address_id is read here.
        /// </summary>
        public class Address
        {
            //卖家地址ID在下一步要用到，一定要保存
            public int address_id;
            public string country;
            public string state;
            public string city;
            public string address;
            public string zipcode;
            public string district;
            public string town; 
        }

        /// <summary>
        /// 获取物流单号
        /// </summary>
        public class BillRequest
        {
            /// <summary>
            /// JSON body for airway_bill/get_mass. GetAirwayBill always sends a single order number
            /// with is_batch false.
            /// </summary>
            public List<string> ordersn_list;          
            public int partner_id;

            public int shopid;

            public int timestamp;

            /// <summary>
            /// 默认false
            /// </summary>
            public bool is_batch = false;
        }

        public class ReturnStat
        {

            /// <summary>
            /// 成否成功！
            /// </summary>
            public bool result = false;
            /// <summary>
            /// 是对result的详述
            /// </summary>
            public string errmsg = "";
        }
        /// <summary>
        /// Holds the integer discount amounts from GetDiscount. voller carries the API's voucher
        /// value.
        /// </summary>
        public class Discount
        { 
        public int coin ;
        public int voller ;
        public int credit_card_promotion;
        }
        #endregion
    }

}
