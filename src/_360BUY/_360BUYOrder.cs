/*
 * Pulls orders that are waiting for the seller to ship from the 360buy mall, turns each one into
 * the shared Order model, saves it through OrderController and then confirms it as shipped out; it
 * also records return items and reads order delivery states. Most API calls follow one pattern:
 * _360BUYAPI builds a URL from a method name and a JSON parameter string, invokeApi fills a JSON
 * string, and JObject lookups read the named response root. Older paths scrape the seller web
 * pages instead, either through the SimpleProxy in _px, which Login must create first, or through
 * the WinForms WebBrowser in myBrowser, which CheckLogin signs in. Download runs importOrder.
 * importOrder gets the list from DownLoadSearchOrdersII, which switches to a hand-signed gateway
 * request when the API answers with error_response.
 */
namespace UnionMallSync._360BUY
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Data;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json.Linq;
    using Tiger.Common;
    using UnionMallBll;
    using System.Windows.Forms;
    using System.Web;
    using UnionMallSync.JDOrderSearch;

    /// <summary>
    /// Implements ISyncOrder for this mall. Only Download, Refund and VerifyOrder do any work; the
    /// other interface members have empty bodies. State kept between calls is the lazily built
    /// controller, the scraping proxy and the embedded browser. The browser paths pump messages
    /// with Application.DoEvents, so they must run on the thread that created myBrowser, which
    /// WinForms requires to be an STA thread.
    /// </summary>
    public class _360BUYOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read.
        /// </summary>
        private OrderController myController = null;
        
        /// <summary>
        /// HTTP client used by the page-scraping methods (GetWaitOutList, GetOrderDetailStr,
        /// JDSendOut, GetRefundOrderList). It is null until Login assigns it, so those methods need
        /// Login to have run first.
        /// </summary>
        private Tiger.Web.SimpleProxy _px = null;
        /// <summary>
        /// Code page 936 (Simplified Chinese GBK) is used to decode the pages read through _px.
        /// GetHtml reads the browser stream as gb2312 instead.
        /// </summary>
        private Encoding _enc = Encoding.GetEncoding(936);

        /// <summary>
        /// Captures the order list table between the two HTML comment markers on the wait-out page.
        /// '.' does not cross newlines without RegexOptions.Singleline, so the page text is trimmed
        /// and joined into one line before this pattern runs.
        /// </summary>
        private Regex waitoutPattern = new Regex("<!-- Table 页区域 - 列表显示区域 start -->(.*?)<!-- Table 页区域 - 列表显示区域 end -->");
        /// <summary>
        /// Matches one order row of the list table and has seven capture groups in column order.
        /// The first group is the order id column, and GetOrderStat reads group 6 as the mall's
        /// state text. Every row has to keep this exact tag sequence or it is skipped silently.
        /// </summary>
        private Regex orderinfoPattern = new Regex("<tr .*?><td.*?><p>(.*?)</p></td><td.*?><p.*?><a.*?>(.*?)<font.*?>.*?</font></a></p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p><span>(.*?)</span></p></td><td><p><span>.*?<br/></span></p></td><td><p>.*?</p></td><td><p><span>(.*?)</span></p></td><td.*?><p>(.*?)</p></td></tr>");
        /// <summary>
        /// Captures the order-info block of the detail page, up to and including the paid-amount
        /// label. The consignee, address, remark and item patterns are then run only against this
        /// captured block.
        /// </summary>
        private Regex orderdetailPattern = new Regex("<div class=.m. id=.orderinfo.>(.+?订单支付金额：.+?)</div>");
        /// <summary>
        /// The consignee name and address list items on the detail page. The &amp;nbsp; runs are
        /// part of the pattern text because the page uses them as label padding.
        /// </summary>
        private Regex usernamePattern = new Regex("<li>收&nbsp;货&nbsp;人：(.+?)</li>");
        private Regex addressPattern = new Regex("<li>地&nbsp;&nbsp;&nbsp;&nbsp;址：(.+?)</li>");
        /// <summary>
        /// itemStrPattern isolates the item list block. itemDetailPattern then yields one match per
        /// item row: group 1 is the item id, group 2 the name, groups 3 and 4 the unit price and
        /// the discount without the currency sign, and group 6 the column that callers parse as the
        /// quantity.
        /// </summary>
        private Regex itemStrPattern = new Regex("<dt>商品清单</dt>(.+?)</dd>");
        /// <summary>
        /// There are two forms of the remark block: this one wants the text inside a list item, and
        /// orderRemarkPattern1 takes the whole dd content. GetOrderInfo tries both against the same
        /// text.
        /// </summary>
        private Regex orderRemarkPattern = new Regex("<dt>备注</dt><dd><ul><li>(.+?)</li></ul></dd>");
        private Regex orderRemarkPattern1 = new Regex("<dt>备注</dt><dd>(.+?)</dd>");
        private Regex itemDetailPattern = new Regex("<tr><td>(.+?)</td><td><div.+?><a.+?>(.+?)</a></div></td><td><span.+?>￥(.+?)</span></td><td><span.+?>￥(.+?)</span></td><td>(.+?)</td><td>(.+?)</td><td>.+?</td></tr>");
        /// <summary>
        /// Reads the total page count from the pager text, one to four digits. A count of five or
        /// more digits does not match, and callers then treat the list as having no pages.
        /// </summary>
        private Regex pagePattern = new Regex("共(\\d{1,4})页");
        /// <summary>
        /// Finds the repair-number marker in a buyer remark. Group 1 is the repair number. The
        /// trailing lazy group has nothing after it, so it matches an empty string, and callers
        /// read only group 1.
        /// </summary>
        private Regex repairPattern = new Regex("返修号(.*?)#.*?#原订单号:(.*?)");
        /// <summary>
        /// These have the same shape as repairPattern, but group 2 is greedy and takes the rest of
        /// the remark as the original order number. repairJava1 matches the service-order label
        /// variant. Callers strip ':' from both groups.
        /// </summary>
        private Regex repairJava = new Regex("返修号(.*?)#.*?#原订单号:(.*)");
        private Regex repairJava1 = new Regex("服务单号(.*?)#.*?#原订单号:(.*)");

        /// <summary>
        /// Finds an eight-digit style code after one of two fixed name prefixes in an item title.
        /// Which alternative matched decides whether group 1 or group 2 holds the digits, so
        /// GetSkun checks both. colorPattern captures whatever text follows those eight digits.
        /// </summary>
        private Regex skunPattern = new Regex("Selbevo/.+?(\\d{8})|norverex.+?(\\d{8})");
        private Regex colorPattern = new Regex("Selbevo/.+?\\d{8}(.*)|norverex.+?\\d{8}(.*)");

        /// <summary>
        /// refundPattern cuts the return table out of the after-sales list page. refundinfoPattern
        /// splits each row into nine cells, and JDGetRefundOrder reads cells 1, 4, 5, 6, 7 and 8.
        /// </summary>
        private Regex refundPattern = new Regex("<div class=\"tbl_box2\">(.*?)</table></div>");
        private Regex refundinfoPattern = new Regex("<tr><td><p>(.*?)</p></td><td><p>(.+?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p.*?>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td></tr>");

        /// <summary>
        /// Captures five amounts from the detail page: goods total, freight, discount, balance and
        /// paid amount. GetOrderInfo copies them only into the remark text and never into
        /// totalCash.
        /// </summary>
        private Regex orderTotalPattern = new Regex("<ul><li><span>商品总金额：</span>￥(.+?)</li><li><span>.+?运费：</span>￥(.+?)</li><li><span>.+?优惠：</span>￥(.+?)</li><li><span>.+?余额：</span>￥(.+?)</li>.+?</ul><span class=.clr.>ad</span>.*?<div.+?>订单支付金额：<span.+?><b>￥(.+?)</b></span>");

        /// <summary>
        /// orderstatPattern takes the body of the tracking table. statdetailPattern yields each
        /// row's time (group 1) and trace text (group 2). statcompletePattern captures the two
        /// parts of the "completed" step, which GetOrderStat joins into one date-time string.
        /// </summary>
        private Regex orderstatPattern = new Regex("<div class=\"mc tabcon\"><table.*?><tbody>(.*?)</tbody></table>");
        private Regex statdetailPattern = new Regex("<tr><td>([^<>]*?)</td><td>(.*?)</td><td>[^<>]*?</td></tr>");
        private Regex statcompletePattern = new Regex("<li class=\"tx2\">完成</li><li class=\"tx3\">(.*?)<br ->(.*?)</li>");

        /// <summary>
        /// The hidden input on the detail page that holds the submit time. When it is found,
        /// GetOrderInfo uses it to overwrite create_time.
        /// </summary>
        private Regex orderCreateTime = new Regex("<input id=\"orderdatesubmit\" value=\"(.*?)\" type=\"hidden\" />");
        /// <summary>
        /// Browser used by CheckLogin and GetHtml, which both assume it is already set.
        /// GetOrderStat creates it once on demand, and JDGetRefundOrder replaces it with a new one
        /// on every call.
        /// </summary>
        private System.Windows.Forms.WebBrowser myBrowser = null;
        #region ISyncOrder 成员
        /// <summary>
        /// Has an empty body, because saving happens inside importOrder through
        /// MyController.SaveOrder.
        /// </summary>
        public void SaveOrder()
        {
        }

        public void Download()
        {
            // The entire download run: fetch, save and ship-out confirmation all happen inside
            // importOrder.
            DownLoadOrder();
        }

        /// <summary>
        /// Completed, both Cancel overloads, ClearSendGood and GotAPayment have empty bodies, so
        /// calling them through ISyncOrder has no effect for this mall.
        /// </summary>
        public void Completed(string OrderID)
        {
        }

        public void Cancel()
        {
        }

        public void Cancel(string orderid)
        {
        }

        public void Refund()
        {
            // Refund records return items through the after-sales API; it does not scrape the
            // refund pages.
            GetReturnOrder();
        }

        public void ClearSendGood()
        {
        }

        public void GotAPayment(string OrderID)
        {
        }

        public void VerifyOrder(string OrderID)
        {
            // The OrderID passed here must be the combined form that GetOrderStat splits: a
            // 16-character local id, an underscore, then the mall order id.
            GetOrderStat(OrderID);
        }
        #endregion

        #region OrderController

        /// <summary>
        /// Creates the controller on first access and returns the same instance every time after
        /// that, so all orders saved in one run share it.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (myController == null)
                {
                    myController = new OrderController();
                }
                return myController;
            }
        }

        #endregion

        #region DownLoadOrder

        private void DownLoadOrder()
        {
            // Kept as a separate step so that Download stays a one-line entry point.
            importOrder();
        }

        #endregion


        /// <summary>
        /// Pages through the after-sales search ten records at a time and writes one follow-up row
        /// per returned item. The first call only reads total_num; for example, 25 gives 25 / 10 +
        /// 1 = 3 pages. The loop then requests pages 1 to 3, so page 1 is fetched a second time. If
        /// the first call returns error_response, nothing is written. An error on a later page
        /// skips only that page.
        /// </summary>
        public void GetReturnOrder()
        {
            // Connection string for the stored procedure call further down.
            string connnectionString = Tools.tiger13eshopconn;

            string actionUrl = "360buy.after.search";
            string optional_fields = "return_item_list";
            string pageindex = "1";
            string pagesize = "10";
            // The JSON parameter is built by string concatenation. That is fine here because every
            // value is a fixed literal or a page number.
            string param = "{\"select_fields\":\"" + optional_fields + "\",\"page\":\"" + pageindex + "\",\"page_size\":\"" + pagesize + "\"}";
            _360BUYAPI api = new _360BUYAPI();
            string URL = api.GetUrlApi2(actionUrl, param);

            string outputJson = string.Empty;
            api.invokeApi(URL, ref outputJson, true);

            int totalpages = 0;
            if (!outputJson.Contains("error_response"))
            {
                // The response root is after_search_response.after. The casts throw if the
                // response lacks either level, and no handler catches that here.
                JObject order_response = (JObject)((JObject)JObject.Parse(outputJson)["after_search_response"])["after"];
                // Integer division plus one page. A total_num that is not a number makes int.Parse
                // throw.
                totalpages = (int.Parse(Tools.Instance.Analysis(order_response["total_num"].ToString()))) / 10 + 1;

                for (int i = 0; i < totalpages; i++)
                {
                    pageindex = (i + 1).ToString();
                    param = "{\"select_fields\":\"" + optional_fields + "\",\"page\":\"" + pageindex + "\",\"page_size\":\"" + pagesize + "\"}";
                    URL = api.GetUrlApi2(actionUrl, param);
                    outputJson = string.Empty;
                    api.invokeApi(URL, ref outputJson, true);

                    if (!outputJson.Contains("error_response"))
                    {
                        order_response = (JObject)((JObject)JObject.Parse(outputJson)["after_search_response"])["after"];
                        
                        JArray return_infos = (JArray)order_response["return_infos"];

                        for (int j = 0; j < return_infos.Count; j++)
                        {
                            // Parsing the token's text gives an array whether the field arrives as
                            // a nested JSON array or as a string that holds JSON.
                            JArray item_info_list = JArray.Parse(return_infos[j]["return_item_list"].ToString());

                            #region details
                            for (int k = 0; k < item_info_list.Count; k++)
                            {
                                string order_id = Tools.Instance.Analysis((string)item_info_list[k]["order_id"]);
                                string attachment_code = Tools.Instance.Analysis((string)item_info_list[k]["attachment_code"]);

                                // One stored procedure call per returned item, with the order id
                                // and attachment code passed as quoted text. Single quotes are
                                // doubled and a null value is sent as an empty string.
                                Tiger.Common.DBClient.GetDBData("es_office_order_InsertJDExchangeFollow '" + (order_id ?? string.Empty).Replace("'", "''") + "','" + (attachment_code ?? string.Empty).Replace("'", "''") + "'", connnectionString);
                                
                            }
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs DownloadNewOrderIII for one mall order id, starting from an order that has only
        /// deal_code and pay_time filled in. The resulting order is not returned or stored.
        /// </summary>
        public void downloadTestOrder(string orderid)
        {
            Order order = new Order();

            string deal_code = orderid;
            string buyerRemark = string.Empty;
            string create_time = string.Empty;

            order.deal_code = deal_code;
            order.create_time = create_time;
            order.pay_time = System.DateTime.Now.ToString();
            order.buyerRemark = buyerRemark;
            order.shiparea = string.Empty;

            order = DownloadNewOrderIII(order);
        }

        /// <summary>
        /// Fills the given order in place and returns the same reference, using the order.get API
        /// without a state filter. If code is not "0" or orderInfo is empty, the order comes back
        /// unchanged. An exchange order is recognised from its remark. For such an order, item
        /// prices come from GetExchangePrice and the payable amount from GetOriginalOrderDetail
        /// instead of the mall's prices.
        /// </summary>
        public Order DownloadNewOrderIII(Order iorder)
        {
            Order order = iorder;

            string actionUrl = _360BUYSetting.Mothed.Order.Name;
            string optional_fields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            // Unlike DownloadNewOrderII, no order_state is sent, so the API returns the order
            // whatever state it is in.
            string param = "{\"optional_fields\":\"" + optional_fields + "\",\"order_id\":\"" + iorder.deal_code + "\"}";
            _360BUYAPI api = new _360BUYAPI();
            string URL = api.GetUrlApi2(actionUrl, param);

            string outputJson = string.Empty;
            api.invokeApi(URL, ref outputJson, true);

            JObject order_get_response = (JObject)((JObject)JObject.Parse(outputJson)["order_get_response"]);

            // Only a code of "0" counts as success. Any other code returns the order as passed in,
            // with no mail or log.
            if (Tools.Instance.Analysis(order_get_response["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)((JObject)order_get_response["order"]);

                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject orderInfo = (JObject)(orderinfo["orderInfo"]);

                    JObject consignee_info = (JObject)(orderInfo["consignee_info"]);
                    JArray item_info_list = (JArray)(orderInfo["item_info_list"]);
                    JArray coupon_detail_list = (JArray)(orderInfo["coupon_detail_list"]);
                    StringBuilder remark = new StringBuilder();

                    #region orderInfo

                    string vender_id = (string)(orderInfo["vender_id"]);
                    string order_id = (string)(orderInfo["order_id"]);
                    string order_state = (string)(orderInfo["order_state"]);
                    string pay_type = (string)(orderInfo["pay_type"]);
                    string delivery_type = (string)(orderInfo["delivery_type"]);
                    // These amount fields must be present and numeric. decimal.Parse throws on
                    // null or non-numeric text, and that aborts the whole method.
                    decimal order_total_price = decimal.Parse((string)(orderInfo["order_total_price"]));
                    decimal order_payment = decimal.Parse((string)(orderInfo["order_payment"]));
                    
                    decimal order_seller_price = decimal.Parse((string)(orderInfo["order_seller_price"]));
                    decimal freight_price = decimal.Parse((string)(orderInfo["freight_price"]));
                    decimal seller_discount = decimal.Parse((string)(orderInfo["seller_discount"]));

                    string order_state_remark = (string)(orderInfo["order_state_remark"]);
                    string invoice_info = (string)(orderInfo["invoice_info"]);
                    string order_remark = (string)(orderInfo["order_remark"]);
                    string order_start_time = (string)(orderInfo["order_start_time"]);
                    string order_end_time = (string)(orderInfo["order_end_time"]);

                    // Inserts a space after the first ten characters (the date part).
                    // "yyyy-MM-ddHH:mm:ss" becomes "yyyy-MM-dd HH:mm:ss". The rest is built by
                    // removing every occurrence of that ten-character prefix, so text that already
                    // has a space ends up with two spaces.
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");

                    #endregion


                    #region consignee_infos

                    string province = (string)(consignee_info["province"]);
                    string city = string.Empty;
                    string district = string.Empty;
                    // For the four municipalities the API's province is the city level. So
                    // province X, city Y and county Z become city X and district Y, and the county
                    // is dropped.
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)(consignee_info["province"]);
                        district = (string)(consignee_info["city"]);
                    }
                    else
                    {
                        city = (string)(consignee_info["city"]);
                        district = (string)(consignee_info["county"]);
                    }

                    string fullname = (string)(consignee_info["fullname"]);
                    string telephone = (string)(consignee_info["telephone"]);
                    string mobile = (string)(consignee_info["mobile"]);
                    string full_address = (string)(consignee_info["full_address"]);
                    #endregion
                    bool Service = false;
                    
                    // The repair-number form is checked first; the service-order form is tried
                    // only if this one fails. Both set rtnID and rtnOLDID with ':' removed, and
                    // Service marks the order as an exchange.
                    Match rtnMatch = repairJava.Match(order_remark, 0);
                    if (rtnMatch.Success)
                    {
                        Service = true;
                        order.rtnID = rtnMatch.Groups[1].Value.Replace(":","");
                        order.rtnOLDID = rtnMatch.Groups[2].Value.Replace(":", "");
                    }
                    if (!Service)
                    {
                        rtnMatch = repairJava1.Match(order_remark, 0);
                        if (rtnMatch.Success)
                        {
                            Service = true;
                            order.rtnID = rtnMatch.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = rtnMatch.Groups[2].Value.Replace(":", "");
                        }
                    }


                    DataTable oiList = new DataTable();

                    // Called for every order with the Service flag passed along. The returned
                    // amount replaces the computed total only when Service is true.
                    decimal totalserviceCash = UMOrderBLL.Instance.GetOriginalOrderDetail(Service, order.rtnOLDID, order.deal_code);

                    decimal coupon=0;

                    decimal cal_order_total_price = 0;

                    #region item_info_list
                    for (int i = 0; i < item_info_list.Count; i++)
                    {
                        string skuID = Tools.Instance.Analysis((string)item_info_list[i]["sku_id"]);
                        string wareId = Tools.Instance.Analysis((string)item_info_list[i]["ware_id"]);
                        decimal jdPrice = decimal.Parse(Tools.Instance.Analysis((string)item_info_list[i]["jd_price"]));
                        string skuTitle = Tools.Instance.Analysis((string)item_info_list[i]["sku_name"]);
                        string productNo = Tools.Instance.Analysis((string)item_info_list[i]["product_no"]);
                        int giftPoint = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["gift_point"]));
                        string outerID = Tools.Instance.Analysis((string)item_info_list[i]["outer_sku_id"]);
                        if (string.IsNullOrEmpty(outerID)) outerID = GetSkun(skuTitle, skuID);
                        int itemCount = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["item_total"]));
                        decimal itemDiscout = 0;
                        decimal itemWeight = 0;
                        // Only the first coupon row whose sku_id matches is used. Any further rows
                        // for the same SKU are ignored.
                        for (int j = 0; j < coupon_detail_list.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)coupon_detail_list[j]["sku_id"]) == skuID)
                            {
                                itemDiscout = decimal.Parse(Tools.Instance.Analysis((string)coupon_detail_list[j]["coupon_price"]));
                                break;
                            }
                        }
                        // coupon sums the whole-line discounts. The per-unit discount is derived
                        // afterwards. Example: jd_price 100, coupon_price 30, item_total 3 gives
                        // 30 / 3 = 10 per unit and a line total of 3 × (100 − 10) = 270. An
                        // item_total of 0 throws DivideByZeroException.
                        coupon += itemDiscout;
                        itemDiscout = itemDiscout / (decimal)itemCount;
                        cal_order_total_price += itemCount * (jdPrice - itemDiscout);
                        // A missing SKU records the error but the loop keeps going, so later items
                        // are still added. importOrder later sees the SKUERROR marker and mails
                        // the order instead of saving it.
                        if (string.IsNullOrEmpty(outerID))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + skuID;
                        else
                        {
                            if (Service)
                            {
                                bool NotExist = false;
                                // NotExist is filled by the call but not checked here; whatever
                                // price comes back, including 0, is used as the unit price.
                                decimal ExchangePrice = UMOrderBLL.Instance.GetExchangePrice(order.rtnOLDID, order.deal_code, outerID, itemCount, ref NotExist);

                                order.item_list.Add(new OrderItem(outerID, 0, ExchangePrice, itemCount, skuTitle, wareId));
                            }
                            else
                            {
                                order.item_list.Add(new OrderItem(outerID, 0, jdPrice - itemDiscout, itemCount, skuTitle, wareId));
                            }

                        }
                        remark.AppendLine("</br> 商品名称 " + skuTitle + "</br> 商品价格 " + jdPrice + "</br> 优惠金额 " + itemDiscout + "</br> 商品数量 " + itemCount);
                    }

                    #endregion

                    // For exchanges the payable amount comes from the original order, not from the
                    // mall prices summed in the loop.
                    if (Service)
                    {
                        cal_order_total_price = totalserviceCash;
                    }

                    remark.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + coupon + "</br> 订单支付金额：" + cal_order_total_price);
                    remark.AppendLine("</br> 收货地址：" + full_address);
                    remark.AppendLine("</br> 电话：" + telephone);
                    remark.AppendLine("</br> 手机：" + mobile);

                    #region order

                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = System.DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    // buyer_uin is built from the mobile number when one exists; otherwise a
                    // shared fixed address is used, so buyers without a mobile share one
                    // identifier.
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyer-mail.example";
                    }
                    else
                    {
                        order.buyer_uin = "360buy@mall-orders.example";
                    }
                    // The payment description and postcode are fixed values, and freight is always
                    // recorded as 0 whatever freight_price says.
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = 0;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = remark.ToString();
                    
                    // rtnID is non-empty exactly when an exchange marker matched. Such orders take
                    // the computed or original amount. Normal orders take the seller price, and
                    // their coupon sum becomes cuponfee.
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = cal_order_total_price;
                    }
                    else
                    {
                        order.cuponfee = coupon;
                        order.totalCash = order_seller_price;
                    }

                    #endregion                
                }
            } 
            return order;
        }


        #region grabdate

        /// <summary>
        /// Lists orders in WAIT_SELLER_STOCK_OUT, 100 per page, and builds one Order per listed id.
        /// Each id first gets a print-data call for the ship area and then a full
        /// DownloadNewOrderII. An id whose print-data call fails is mailed about and left out. If a
        /// list call fails, the whole result is replaced by DownloadSearchOrders.
        /// </summary>
        public List<Order> DownLoadSearchOrdersII()
        {
            List<Order> orderslit = new List<Order>();

            //获取等待卖家发货的订单
            string actionUrl = _360BUYSetting.Mothed.OrderList.Name;
            string optional_fields = "vender_id,order_id,pay_type,order_start_time";
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string pageIndex = "1";
            string pageSize = "100";
            // Empty start_date and end_date send no date range, so every waiting order is listed.
            string param = "{\"end_date\":\"\",\"optional_fields\":\"" + optional_fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + pageIndex + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            _360BUYAPI api = new _360BUYAPI();
            string URL = api.GetUrlApi2(actionUrl, param);

            string outputJson = string.Empty;
            api.invokeApi(URL, ref outputJson, true);

            // Stays 1 unless the first list call succeeds and reports a non-zero total, so the
            // later-page loop only runs after a good first page.
            int total_pages = 1;

            if (!outputJson.Contains("error_response"))
            {
                JObject order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_search_response"]);

                if (Tools.Instance.Analysis(order_search_response["code"].ToString()) == "0")
                {
                    JObject order_search = (JObject)((JObject)order_search_response["order_search"]);

                    if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                    {
                        // Example: 250 waiting orders give 250 / 100 + 1 = 3 pages. Page 1 is
                        // handled right here, and pages 2 and 3 are handled in the loop further
                        // down.
                        total_pages = (int.Parse(Tools.Instance.Analysis(order_search["order_total"].ToString()))) / 100 + 1;
                        JArray orderslitsearch = (JArray)(order_search["order_info_list"]);
                        for (int i = 0; i < orderslitsearch.Count; i++)
                        {
                            Order order = new Order();

                            string deal_code = Tools.Instance.Analysis((string)orderslitsearch[i]["order_id"]);
                            string buyerRemark = Tools.Instance.Analysis((string)orderslitsearch[i]["pay_type"]);
                            string create_time = Tools.Instance.Analysis((string)orderslitsearch[i]["order_start_time"]);

                            actionUrl = "360buy.order.print.data.get";
                            param = "{\"order_id\":\"" + deal_code + "\"}";
                            URL = api.GetUrlApi2(actionUrl, param);
                            // outputJson and order_search_response are reused for the print-data
                            // call, so their list-call contents are overwritten. Nothing reads the
                            // list response after this point.
                            api.invokeApi(URL, ref outputJson, true);
                            if (!outputJson.Contains("error_response"))
                            {
                                order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_printdata_response"])["order_printdata"];

                                // The ship area is the print data's cky2_name with the "LBP-"
                                // prefix and any double quotes removed.
                                string shiparea = ((string)order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");

                                order.deal_code = deal_code;
                                order.create_time = create_time;
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = buyerRemark;
                                order.shiparea = shiparea;

                                // The listing supplies only the id, pay type and start time.
                                // DownloadNewOrderII overwrites most fields with the full detail
                                // and keeps shiparea.
                                order = DownloadNewOrderII(order);
                                orderslit.Add(order);
                            }
                            else
                            {
                                SendMail(outputJson);
                            }
                        }
                    }
                }
            }
            else
            {
                // An error on the first list call is mailed. The result then comes from the
                // hand-signed gateway search.
                SendMail(outputJson);

                orderslit = DownloadSearchOrders();
            }

            if (total_pages > 1)
            {
                for (int i = 2; i <= total_pages; i++)
                {
                    actionUrl = _360BUYSetting.Mothed.OrderList.Name;
                    pageIndex = i.ToString();
                    param = "{\"end_date\":\"\",\"optional_fields\":\"" + optional_fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + pageIndex + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    URL = api.GetUrlApi2(actionUrl, param);

                    api.invokeApi(URL, ref outputJson, true);

                    if (!outputJson.Contains("error_response"))
                    {

                        JObject order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_search_response"]);
                        // A response with no order_search_response root ends paging. Orders
                        // already collected are kept.
                        if (order_search_response == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(order_search_response["code"].ToString()) == "0")
                        {
                            JObject order_search = (JObject)((JObject)order_search_response["order_search"]);
                            if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                            {
                                JArray orderslitsearch = (JArray)(order_search["order_info_list"]);
                                for (int k = 0; k < orderslitsearch.Count; k++)
                                {
                                    Order order = new Order();

                                    string deal_code = Tools.Instance.Analysis((string)orderslitsearch[k]["order_id"]);
                                    string buyerRemark = Tools.Instance.Analysis((string)orderslitsearch[k]["pay_type"]);
                                    string create_time = Tools.Instance.Analysis((string)orderslitsearch[k]["order_start_time"]);

                                    actionUrl = "360buy.order.print.data.get";
                                    param = "{\"order_id\":\"" + deal_code + "\"}";
                                    URL = api.GetUrlApi2(actionUrl, param);
                                    api.invokeApi(URL, ref outputJson, true);
                                    if (!outputJson.Contains("error_response"))
                                    {
                                        order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_printdata_response"])["order_printdata"];

                                        string shiparea = ((string)order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");

                                        order.deal_code = deal_code;
                                        order.create_time = create_time;
                                        order.pay_time = System.DateTime.Now.ToString();
                                        order.buyerRemark = buyerRemark;
                                        order.shiparea = shiparea;

                                        order = DownloadNewOrderII(order);
                                        orderslit.Add(order);
                                    }
                                    else
                                    {
                                        SendMail(outputJson);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        SendMail(outputJson);

                        // An error on a later page replaces everything collected so far with the
                        // result of DownloadSearchOrders, and the loop carries on with the next
                        // page.
                        orderslit = DownloadSearchOrders();
                    }
                }
            }

            return orderslit;
        }

        /// <summary>
        /// Does the same listing as DownLoadSearchOrdersII through a request signed by hand. It
        /// uses the fast-search method, the order_search_offline_response root and
        /// DownloadNewOrder(Order) for details. Print-data errors are mailed, and the order is
        /// skipped.
        /// </summary>
        private List<Order> DownloadSearchOrders()
        {
            List<Order> orderslit = new List<Order>();

            string sign = string.Empty;

            string url = "http://gw.shop.360buy.com/routerjson?";
            //获取等待卖家发货的订单
            string timestampStr = _360BUYAPI.GetTimeStamp();
            string method = "360buy.order.fast.search";
            string optional_fields = "vender_id,order_id,pay_type,order_start_time,";
            string venderid = _360BUYSetting.venderID.ToString();
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string pageIndex = "1";
            string pageSize = "100";
            string param = "{\"end_date\":\"\",\"optional_fields\":\"" + optional_fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + pageIndex + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            // The signature is an MD5 digest of App_Key, then each parameter name followed by its
            // value in alphabetical key order (360buy_param_json, method, timestamp, v,
            // vender_id), then App_Key again. Any change to the parameters has to be made in the
            // signed string and in the URL alike.
            sign = _360BUYAPI.GetMD5(_360BUYSetting.App_Key + "360buy_param_json" + param + "method" + method + "timestamp" + timestampStr + "v1.0vender_id" + _360BUYSetting.venderID.ToString() + _360BUYSetting.App_Key);
            // The JSON parameter goes into the query string without URL encoding, exactly as it
            // was signed.
            string requestUrl = url + "sign=" + sign + "&timestamp=" + timestampStr + "&v=1.0&method=" + method + "&vender_id=" + _360BUYSetting.venderID.ToString() + "&360buy_param_json=" + param;

            _360BUYAPI api = new _360BUYAPI();
            string outputJson = string.Empty;

            api.invokeApi(requestUrl, ref outputJson, true);

            // There is no error_response check before this. A missing root makes the next lookup
            // throw, and the exception reaches the caller.
            JObject order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_search_offline_response"]);
            int total_pages = 1;

            if (Tools.Instance.Analysis(order_search_response["code"].ToString()) == "0")
            {
                JObject order_search = (JObject)((JObject)order_search_response["order_search"]);

                if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                {
                    total_pages = (int.Parse(Tools.Instance.Analysis(order_search["order_total"].ToString()))) / 100 + 1;
                    JArray orderslitsearch = (JArray)(order_search["order_info_list"]);
                    for (int i = 0; i < orderslitsearch.Count; i++)
                    {

                        Order order = new Order();

                        string deal_code = Tools.Instance.Analysis((string)orderslitsearch[i]["order_id"]);
                        string buyerRemark = Tools.Instance.Analysis((string)orderslitsearch[i]["pay_type"]);
                        string create_time = Tools.Instance.Analysis((string)orderslitsearch[i]["order_start_time"]);

                        method = "360buy.order.print.data.get";
                        param = "{\"order_id\":\"" + deal_code + "\"}";
                        // Each print-data request gets a new timestamp and its own signature,
                        // because both are part of what is signed.
                        timestampStr = _360BUYAPI.GetTimeStamp();
                        sign = _360BUYAPI.GetMD5(_360BUYSetting.App_Key + "360buy_param_json" + param + "method" + method + "timestamp" + timestampStr + "v1.0vender_id" + _360BUYSetting.venderID.ToString() + _360BUYSetting.App_Key);
                        requestUrl = url + "sign=" + sign + "&timestamp=" + timestampStr + "&v=1.0&method=" + method + "&vender_id=" + _360BUYSetting.venderID.ToString() + "&360buy_param_json=" + param;

                        api.invokeApi(requestUrl, ref outputJson, true);
                        if (outputJson.Contains("error_response"))
                        {
                            SendMail(outputJson);
                            // A failed print-data call is mailed and the order is skipped; the
                            // remaining orders on the page still run.
                            continue;
                        }
                        order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_printdata_response"])["order_printdata"];

                        string shiparea = ((string)order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");

                        order.deal_code = deal_code;
                        order.create_time = create_time;
                        order.pay_time = System.DateTime.Now.ToString();
                        order.buyerRemark = buyerRemark;
                        order.shiparea = shiparea;

                        order = DownloadNewOrder(order);
                        orderslit.Add(order);

                    }
                }
            }
            if (total_pages > 1)
            {
                for (int i = 2; i <= total_pages; i++)
                {
                    timestampStr = _360BUYAPI.GetTimeStamp();
                    sign = string.Empty;
                    url = "http://gw.shop.360buy.com/routerjson?";
                    method = "360buy.order.fast.search";
                    pageIndex = i.ToString();
                    param = "{\"end_date\":\"\",\"optional_fields\":\"" + optional_fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + pageIndex + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    sign = _360BUYAPI.GetMD5(_360BUYSetting.App_Key + "360buy_param_json" + param + "method" + method + "timestamp" + timestampStr + "v1.0vender_id" + _360BUYSetting.venderID.ToString() + _360BUYSetting.App_Key);
                    requestUrl = url + "sign=" + sign + "&timestamp=" + timestampStr + "&v=1.0&method=" + method + "&vender_id=" + _360BUYSetting.venderID.ToString() + "&360buy_param_json=" + param;

                    // A new API client is created for each page here. Within a page, the same
                    // client is reused for the print-data calls.
                    api = new _360BUYAPI();
                    outputJson = string.Empty;

                    api.invokeApi(requestUrl, ref outputJson, true);

                    order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_search_offline_response"]);
                    if (order_search_response == null)
                    {
                        break;
                    }
                    if (Tools.Instance.Analysis(order_search_response["code"].ToString()) == "0")
                    {
                        JObject order_search = (JObject)((JObject)order_search_response["order_search"]);
                        if (Tools.Instance.Analysis(order_search["order_total"].ToString()) != string.Empty && order_search["order_total"].ToString() != "0")
                        {
                            JArray orderslitsearch = (JArray)(order_search["order_info_list"]);
                            for (int k = 0; k < orderslitsearch.Count; k++)
                            {
                                Order order = new Order();

                                string deal_code = Tools.Instance.Analysis((string)orderslitsearch[k]["order_id"]);
                                string buyerRemark = Tools.Instance.Analysis((string)orderslitsearch[k]["pay_type"]);
                                string create_time = Tools.Instance.Analysis((string)orderslitsearch[k]["order_start_time"]);

                                method = "360buy.order.print.data.get";
                                param = "{\"order_id\":\"" + deal_code + "\"}";
                                timestampStr = _360BUYAPI.GetTimeStamp();
                                sign = _360BUYAPI.GetMD5(_360BUYSetting.App_Key + "360buy_param_json" + param + "method" + method + "timestamp" + timestampStr + "v1.0vender_id" + _360BUYSetting.venderID.ToString() + _360BUYSetting.App_Key);
                                requestUrl = url + "sign=" + sign + "&timestamp=" + timestampStr + "&v=1.0&method=" + method + "&vender_id=" + _360BUYSetting.venderID.ToString() + "&360buy_param_json=" + param;

                                api.invokeApi(requestUrl, ref outputJson, true);
                                if (outputJson.Contains("error_response"))
                                {
                                    SendMail(outputJson);
                                    continue;
                                }
                                order_search_response = (JObject)((JObject)JObject.Parse(outputJson)["order_printdata_response"])["order_printdata"];

                                string shiparea = ((string)order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");

                                order.deal_code = deal_code;
                                order.create_time = create_time;
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = buyerRemark;
                                order.shiparea = shiparea;

                                order = DownloadNewOrder(order);
                                orderslit.Add(order);
                            }
                        }
                    }
                }
            }
            return orderslit;
        }

        /// <summary>
        /// Older listing path through the generated order search web service. It requests
        /// WAIT_SELLER_STOCK_OUT orders and builds each Order directly from the returned ware rows,
        /// without GetSkun. The skuOutId has to be filled in by the mall, or the order gets a
        /// SKUERROR mark.
        /// </summary>
        private List<Order> DownLoadSearchOrder()
        {
            UnionMallSync.JDOrderSearch.OrderSearchServiceImplService service = new UnionMallSync.JDOrderSearch.OrderSearchServiceImplService();
            UnionMallSync.JDOrderSearch.apiOrderQueryDetail response = new UnionMallSync.JDOrderSearch.apiOrderQueryDetail();
            string sign = string.Empty;
            string timestamp = string.Empty;

            Random r = new Random();
            // A random integer stands in as the timestamp, and the signature is the MD5 of App_Key
            // + vender id + that value + App_Key. The same sign and timestamp are then reused for
            // every page.
            timestamp = r.Next().ToString();
            sign = _360BUYAPI.GetMD5(
            _360BUYSetting.App_Key +
                            _360BUYSetting.venderID.ToString() +
                            timestamp + _360BUYSetting.App_Key);

            long venderID = _360BUYSetting.venderID;
            string orderState = string.Empty;
            string wareId = string.Empty;
            string orderStatus = "WAIT_SELLER_STOCK_OUT";
            string pageid = "1";
            string pagesize = "10";
            string optionalFields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";

            response = service.searchOrderInfo(
                    sign,
                    timestamp,
                    venderID,
                    orderState,
                    wareId,
                    orderStatus,
                    pageid,
                    pagesize,
                    optionalFields);
            List<Order> retorders = new List<Order>();
            if (response.apiResult.success)
            {
                int orderPercount = response.orderTotal;
                // The page count divides by 20 while pagesize asks for 10 per page. Example:
                // orderTotal 45 gives 45 / 20 + 1 = 3 pages requested, each holding up to 10
                // orders.
                int fins = orderPercount / 20 + 1;
                for (int k = 1; k <= fins; k++)
                {
                    pageid = k.ToString();
                    response = service.searchOrderInfo(
                        sign,
                        timestamp,
                        venderID,
                        orderState,
                        wareId,
                        orderStatus,
                        pageid,
                        pagesize,
                        optionalFields);

                    if (response.apiResult.success)
                    {
                        foreach (UnionMallSync.JDOrderSearch.order order in response.orders)
                        {
                            Order ret = new Order();

                            string deal_code = order.orderId;
                            string buyerRemark = order.payType;
                            string create_time = order.orderStartTime;

                            string buyer_uin = string.Empty;
                            string buyer_username = string.Empty;
                            string receive_tel = "00000000";
                            string receive_mobile = "0000000000000";
                            string shipAreaRemark = string.Empty;
                            StringBuilder remark = new StringBuilder();
                            string receive_postcode = "000000";

                            string receive_addr = string.Empty;
                            string city = string.Empty;
                            string district = string.Empty;
                            string province = string.Empty;
                            string userid = string.Empty;
                            // consigneeInfo is read without a null check here, whereas
                            // DownloadSearchOrderID guards it.
                            buyer_username = order.consigneeInfo.userName;
                            receive_addr = order.consigneeInfo.userAddress;
                            // Province and city are derived from the free-text address by
                            // UMOrderBLL, because this response has no separate address fields.
                            // The district stays empty.
                            province = UMOrderBLL.Instance.GetProvName(receive_addr);
                            city = UMOrderBLL.Instance.GetCityName(receive_addr, province);

                            decimal totalcount = 0;
                            foreach (ware skuinfo in order.wareInfos)
                            {
                                string itemid = skuinfo.wareId;
                                string itemTitle = skuinfo.wareName;
                                decimal itemPrice = decimal.Parse(skuinfo.jdPrice);
                                // The per-unit discount is the ware's total discount divided by
                                // its quantity. Example: wareDiscountFee 20 and wareTotal 4 give 5
                                // per unit. A quantity of 0 throws.
                                decimal itemDiscout = decimal.Parse(skuinfo.wareDiscountFee) / int.Parse(skuinfo.wareTotal);
                                int itemCount = int.Parse(skuinfo.wareTotal);
                                totalcount += itemCount * (itemPrice - itemDiscout);

                                string itemOutID = string.Empty;
                                decimal itemWeight = 0;

                                itemOutID = skuinfo.skuOutId;

                                if (string.IsNullOrEmpty(itemOutID))
                                    ret.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + itemid;
                                ret.item_list.Add(new OrderItem(
                                    itemOutID,
                                    itemWeight,
                                    itemPrice - itemDiscout,
                                    itemCount,
                                    itemTitle,
                                    itemid));

                                remark.AppendLine("</br> 商品名称 " + itemTitle + "</br> 商品价格 " + itemPrice + "</br> 优惠金额 " + itemDiscout + "</br> 商品数量 " + itemCount);
                            }
                            remark.AppendLine("</br> 商品总金额： " + order.wareTotalPrice + "</br> 运费：" + order.freightPrice + "</br> 优惠：" + order.totalDiscountFee + "</br> 订单支付金额：" + order.payment);
                            remark.AppendLine("</br> 收货地址：" + receive_addr);

                            ret.deal_code = deal_code;
                            ret.create_time = create_time;
                            ret.pay_time = System.DateTime.Now.ToString();
                            ret.buyerRemark = buyerRemark;
                            // receive_mobile is set to a fixed non-empty string above, so the
                            // first branch is always taken here.
                            if (!string.IsNullOrEmpty(receive_mobile))
                            {
                                ret.buyer_uin = receive_mobile + "@buyer-mail.example";
                            }
                            else
                            {
                                ret.buyer_uin = "360buy@mall-orders.example";
                            }
                            ret.dealPayTypeDesc = "工商银行银行转账";
                            ret.buyer_name = buyer_username;
                            ret.receive_name = buyer_username;
                            ret.receive_tel = receive_tel;
                            ret.receive_mobile = receive_mobile;
                            ret.freight = 0;
                            ret.city = city;
                            ret.district = district;
                            ret.province = province;
                            ret.receive_addr = receive_addr;
                            ret.receive_postcode = receive_postcode;
                            ret.Remark = remark.ToString();
                            ret.totalCash = totalcount;
                            // Only the repair number is kept from the buyer remark. This path does
                            // no exchange pricing.
                            Match rtnMatch = repairPattern.Match(order.buyerOrderRemark, 0);
                            if (rtnMatch.Success)
                            {
                                ret.rtnID = rtnMatch.Groups[1].Value;
                            }
                            retorders.Add(ret);
                        }
                    }
                }
            }
            return retorders;
        }

        #endregion
        /// <summary>
        /// Fills one order by id through the web service's by-id search. The passed order is the
        /// one mutated and returned. Any exception while reading the response, for example an empty
        /// orders array, is swallowed, and the order comes back as filled so far.
        /// </summary>
        private Order DownloadSearchOrderID(Order order)
        {
            UnionMallSync.JDOrderSearch.OrderSearchServiceImplService service = new UnionMallSync.JDOrderSearch.OrderSearchServiceImplService();
            UnionMallSync.JDOrderSearch.apiOrderQueryDetail response = new UnionMallSync.JDOrderSearch.apiOrderQueryDetail();
            string sign = string.Empty;
            string timestamp = string.Empty;

            Random r = new Random();
            timestamp = r.Next().ToString();
            sign = _360BUYAPI.GetMD5(
            _360BUYSetting.App_Key +
                            _360BUYSetting.venderID.ToString() +
                            timestamp + _360BUYSetting.App_Key);

            long venderID = _360BUYSetting.venderID;
            string optionalFields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";

            response = service.searchOrderInfoByOrderId(
                    sign,
                    timestamp,
                    venderID,
                    order.deal_code,
                    optionalFields);

            // ret is the caller's object, so fields set before a failure stay set on it.
            Order ret = order;

            try
            {

                if (response.apiResult.success)
                {
                    // Only the first returned order is read; the id search is expected to return
                    // exactly that order.
                    UnionMallSync.JDOrderSearch.order jdorder = response.orders[0];
                    string deal_code = jdorder.orderId;
                    string buyerRemark = jdorder.payType;
                    string create_time = jdorder.orderStartTime;

                    string buyer_username = string.Empty;
                    string receive_tel = "00000000";
                    string receive_mobile = "0000000000000";
                    string shipAreaRemark = string.Empty;
                    StringBuilder remark = new StringBuilder();
                    string receive_postcode = "000000";

                    string receive_addr = string.Empty;
                    string city = string.Empty;
                    string district = string.Empty;
                    string province = string.Empty;
                    string OrderStatus = string.Empty;
                    // A missing consigneeInfo gives an empty name and address, and the province
                    // and city lookups then run on empty text.
                    buyer_username = jdorder.consigneeInfo == null ? string.Empty : jdorder.consigneeInfo.userName;
                    receive_addr = jdorder.consigneeInfo == null ? string.Empty : jdorder.consigneeInfo.userAddress;
                    OrderStatus = jdorder.orderState;
                    province = UMOrderBLL.Instance.GetProvName(receive_addr);
                    city = UMOrderBLL.Instance.GetCityName(receive_addr, province);

                    decimal totalcount = 0;
                    decimal coupon = 0;
                    foreach (ware skuinfo in jdorder.wareInfos)
                    {
                        string itemid = skuinfo.wareId;
                        string itemTitle = skuinfo.wareName;
                        decimal itemPrice = decimal.Parse(skuinfo.jdPrice);
                        decimal itemDiscout = decimal.Parse(skuinfo.wareDiscountFee) / int.Parse(skuinfo.wareTotal);
                        // coupon adds the per-unit discount of each ware, not the line total.
                        coupon += itemDiscout;
                        int itemCount = int.Parse(skuinfo.wareTotal);
                        totalcount += itemCount * (itemPrice - itemDiscout);

                        string itemOutID = string.Empty;
                        decimal itemWeight = 0;

                        itemOutID = skuinfo.skuOutId;

                        if (string.IsNullOrEmpty(itemOutID))
                            ret.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + itemid;
                        ret.item_list.Add(new OrderItem(
                            itemOutID,
                            itemWeight,
                            itemPrice - itemDiscout,
                            itemCount,
                            itemTitle,
                            itemid));

                        remark.AppendLine("</br> 商品名称 " + itemTitle + "</br> 商品价格 " + itemPrice + "</br> 优惠金额 " + itemDiscout + "</br> 商品数量 " + itemCount);
                    }
                    remark.AppendLine("</br> 商品总金额： " + jdorder.wareTotalPrice + "</br> 运费：" + jdorder.freightPrice + "</br> 优惠：" + jdorder.totalDiscountFee + "</br> 订单支付金额：" + jdorder.payment);
                    remark.AppendLine("</br> 收货地址：" + receive_addr);

                    ret.deal_code = deal_code;
                    ret.create_time = create_time;
                    ret.pay_time = System.DateTime.Now.ToString();
                    ret.buyerRemark = "京东订单备注: " + jdorder.buyerOrderRemark + " 支付方式：" + buyerRemark;
                    ret.MallOrderStatus = OrderStatus;
                    if (!string.IsNullOrEmpty(receive_mobile))
                    {
                        ret.buyer_uin = receive_mobile + "@buyer-mail.example";
                    }
                    else
                    {
                        ret.buyer_uin = "360buy@mall-orders.example";
                    }
                    ret.dealPayTypeDesc = "工商银行银行转账";
                    ret.buyer_name = buyer_username;
                    ret.receive_name = buyer_username;
                    ret.receive_tel = receive_tel;
                    ret.receive_mobile = receive_mobile;
                    ret.freight = 0;
                    ret.city = city;
                    ret.district = district;
                    ret.province = province;
                    ret.receive_addr = receive_addr;
                    ret.receive_postcode = receive_postcode;
                    ret.Remark = remark.ToString();
                    Match rtnMatch = repairPattern.Match(jdorder.buyerOrderRemark, 0);
                    if (rtnMatch.Success)
                    {
                        ret.rtnID = rtnMatch.Groups[1].Value;
                    }
                    ret.totalCash = totalcount;
                }
            }
            catch
            {
 
            }
            return ret;
        }

        #region DownloadNewOrder
        /// <summary>
        /// Builds a new Order for one id from the new.order.get method through a hand-signed
        /// gateway request, filtered to WAIT_SELLER_STOCK_OUT. If code is not "0" or orderInfo is
        /// empty, a blank Order is returned. This overload does not try GetSkun, so an empty
        /// outer_sku_id always marks SKUERROR.
        /// </summary>
        public Order DownloadNewOrder(string orderid)
        {
            Order order = new Order();


            string sign = string.Empty;
            string venderid = _360BUYSetting.venderID.ToString();
            string order_state = "WAIT_SELLER_STOCK_OUT";

            string url = "http://gw.shop.360buy.com/routerjson?";
            //获取等待卖家发货的订单
            string timestampStr = _360BUYAPI.GetTimeStamp();
            string method = "360buy.new.order.get";
            string optional_fields = "vender_id,order_id,pay_type,order_total_price,freight_price,seller_discount,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string param = "{\"optional_fields\":\"" + optional_fields + "\",\"order_id\":\"" + orderid + "\",\"order_state\":\"" + order_state + "\"}";
            // The same alphabetical-key MD5 signature as DownloadSearchOrders. Here the JSON
            // carries order_state, so the result depends on the order still waiting for stock-out.
            sign = _360BUYAPI.GetMD5(_360BUYSetting.App_Key + "360buy_param_json" + param + "method" + method + "timestamp" + timestampStr + "v1.0vender_id" + _360BUYSetting.venderID.ToString() + _360BUYSetting.App_Key);
            url = url + "sign=" + sign + "&timestamp=" + timestampStr + "&v=1.0&method=" + method + "&vender_id=" + _360BUYSetting.venderID.ToString() + "&360buy_param_json=" + param;

            _360BUYAPI api = new _360BUYAPI();
            string outputJson = string.Empty;

            api.invokeApi(url, ref outputJson, true);
            
            JObject new_order_get_response = (JObject)((JObject)JObject.Parse(outputJson)["new_order_get_response"]);

            if (Tools.Instance.Analysis(new_order_get_response["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)((JObject)new_order_get_response["order"]);

                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject orderInfo = (JObject)(orderinfo["orderInfo"]);

                    JObject consignee_info = (JObject)(orderInfo["consignee_info"]);
                    JArray item_info_list = (JArray)(orderInfo["item_info_list"]);
                    JArray coupon_detail_list = (JArray)(orderInfo["coupon_detail_list"]);
                    StringBuilder remark = new StringBuilder();

                    #region orderInfo

                    string vender_id = (string)(orderInfo["vender_id"]);
                    string order_id = (string)(orderInfo["order_id"]);
                    string orderNo = (string)(orderInfo["order_id"]);
                    string pay_type = (string)(orderInfo["pay_type"]);
                    string delivery_type = (string)(orderInfo["delivery_type"]);
                    decimal order_total_price = decimal.Parse((string)(orderInfo["order_total_price"]));
                    decimal order_payment = decimal.Parse((string)(orderInfo["order_payment"]));
                    decimal freight_price = decimal.Parse((string)(orderInfo["freight_price"]));
                    decimal seller_discount = decimal.Parse((string)(orderInfo["seller_discount"]));

                    string order_state_remark = (string)(orderInfo["order_state_remark"]);
                    string invoice_info = (string)(orderInfo["invoice_info"]);
                    string order_remark = (string)(orderInfo["order_remark"]);
                    string order_start_time = (string)(orderInfo["order_start_time"]);
                    string order_end_time = (string)(orderInfo["order_end_time"]);

                    #endregion


                    #region consignee_infos

                    // Unlike the Order overload, province, city and county are copied as given,
                    // without the municipality shift.
                    string province = (string)(consignee_info["province"]);
                    string city = (string)(consignee_info["city"]);
                    string district = (string)(consignee_info["county"]);
                    string fullname = (string)(consignee_info["fullname"]);
                    string telephone = (string)(consignee_info["telephone"]);
                    string mobile = (string)(consignee_info["mobile"]);
                    string full_address = (string)(consignee_info["full_address"]);
                    #endregion

                    // Only the repair number is extracted, with no ':' stripping and no exchange
                    // pricing.
                    Match rtnMatch = repairJava.Match(order_remark, 0);
                    if (rtnMatch.Success)
                    {
                        order.rtnID = rtnMatch.Groups[1].Value;
                    }
                    decimal total = 0;
                    decimal totalcount = 0;
                    #region item_info_list
                    for (int i = 0; i < item_info_list.Count; i++)
                    {
                        string skuID = Tools.Instance.Analysis((string)item_info_list[i]["sku_id"]);
                        string wareId = Tools.Instance.Analysis((string)item_info_list[i]["ware_id"]);
                        decimal jdPrice = decimal.Parse(Tools.Instance.Analysis((string)item_info_list[i]["jd_price"]));
                        string skuTitle = Tools.Instance.Analysis((string)item_info_list[i]["sku_name"]);
                        string productNo = Tools.Instance.Analysis((string)item_info_list[i]["product_no"]);
                        int giftPoint = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["gift_point"]));
                        string outerID = Tools.Instance.Analysis((string)item_info_list[i]["outer_sku_id"]);
                        int itemCount = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["item_total"]));
                        decimal itemDiscout = 0;
                        decimal itemWeight = 0;
                        for (int j = 0; j < coupon_detail_list.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)coupon_detail_list[j]["sku_id"]) == skuID)
                            {
                                itemDiscout = decimal.Parse(Tools.Instance.Analysis((string)coupon_detail_list[j]["coupon_price"]));
                                break;
                            }
                        }
                        // totalcount accumulates the whole-line coupon amounts. total accumulates
                        // quantity × (price − per-unit discount). total becomes totalCash for
                        // every order on this path.
                        totalcount += itemDiscout;
                        itemDiscout = itemDiscout / (decimal)itemCount;
                        total += itemCount * (jdPrice - itemDiscout);
                        if (string.IsNullOrEmpty(outerID))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + skuID;
                        else
                            order.item_list.Add(new OrderItem(outerID, itemWeight, jdPrice - itemDiscout, itemCount, skuTitle, wareId));
                        remark.AppendLine("</br> 商品名称 " + skuTitle + "</br> 商品价格 " + jdPrice + "</br> 优惠金额 " + itemDiscout + "</br> 商品数量 " + itemCount);
                    }


                    #endregion

                    remark.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + totalcount + "</br> 订单支付金额：" + total);
                    remark.AppendLine("</br> 收货地址：" + full_address);

                    #region order

                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = System.DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyer-mail.example";
                    }
                    else
                    {
                        order.buyer_uin = "360buy@mall-orders.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = 0;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = remark.ToString();
                    order.totalCash = total;

                    #endregion

                }
            } 
            return order;
        }

        /// <summary>
        /// Completes the given order in place through the same hand-signed new.order.get call as
        /// the string overload. The differences are the municipality shift in the address, the
        /// GetSkun lookup for a missing outer id, and the payable amount taken from the mall's
        /// seller price for normal orders.
        /// </summary>
        public Order DownloadNewOrder(Order iorder)
        {
            Order order = iorder;

            string sign = string.Empty;
            string venderid = _360BUYSetting.venderID.ToString();
            string order_state = "WAIT_SELLER_STOCK_OUT";

            string url = "http://gw.shop.360buy.com/routerjson?";
            //获取等待卖家发货的订单
            string timestampStr = _360BUYAPI.GetTimeStamp();
            string method = "360buy.new.order.get";
            string optional_fields = "vender_id,order_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string param = "{\"optional_fields\":\"" + optional_fields + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + order_state + "\"}";
            sign = _360BUYAPI.GetMD5(_360BUYSetting.App_Key + "360buy_param_json" + param + "method" + method + "timestamp" + timestampStr + "v1.0vender_id" + _360BUYSetting.venderID.ToString() + _360BUYSetting.App_Key);
            url = url + "sign=" + sign + "&timestamp=" + timestampStr + "&v=1.0&method=" + method + "&vender_id=" + _360BUYSetting.venderID.ToString() + "&360buy_param_json=" + param;

            _360BUYAPI api = new _360BUYAPI();
            string outputJson = string.Empty;

            api.invokeApi(url, ref outputJson, true);

            JObject new_order_get_response = (JObject)((JObject)JObject.Parse(outputJson)["new_order_get_response"]);

            if (Tools.Instance.Analysis(new_order_get_response["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)((JObject)new_order_get_response["order"]);

                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject orderInfo = (JObject)(orderinfo["orderInfo"]);

                    JObject consignee_info = (JObject)(orderInfo["consignee_info"]);
                    JArray item_info_list = (JArray)(orderInfo["item_info_list"]);
                    JArray coupon_detail_list = (JArray)(orderInfo["coupon_detail_list"]);
                    StringBuilder remark = new StringBuilder();

                    #region orderInfo

                    string vender_id = (string)(orderInfo["vender_id"]);
                    string order_id = (string)(orderInfo["order_id"]);
                    string jd_order_state = (string)(orderInfo["order_state"]);
                    string pay_type = (string)(orderInfo["pay_type"]);
                    string delivery_type = (string)(orderInfo["delivery_type"]);
                    decimal order_total_price = decimal.Parse((string)(orderInfo["order_total_price"]));
                    decimal order_payment = decimal.Parse((string)(orderInfo["order_payment"]));
                    decimal order_seller_price = decimal.Parse((string)(orderInfo["order_seller_price"]));
                    decimal freight_price = decimal.Parse((string)(orderInfo["freight_price"]));
                    decimal seller_discount = decimal.Parse((string)(orderInfo["seller_discount"]));

                    string order_state_remark = (string)(orderInfo["order_state_remark"]);
                    string invoice_info = (string)(orderInfo["invoice_info"]);
                    string order_remark = (string)(orderInfo["order_remark"]);
                    string order_start_time = (string)(orderInfo["order_start_time"]);
                    string order_end_time = (string)(orderInfo["order_end_time"]);

                    // Same date/time split as in DownloadNewOrderIII: a space is put after the
                    // ten-character date prefix.
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");

                    #endregion


                    #region consignee_infos

                    string province = (string)(consignee_info["province"]);
                    string city = string.Empty;
                    string district = string.Empty;
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)(consignee_info["province"]);
                        district = (string)(consignee_info["city"]);
                    }
                    else
                    {
                        city = (string)(consignee_info["city"]);
                        district = (string)(consignee_info["county"]);
                    }

                    string fullname = (string)(consignee_info["fullname"]);
                    string telephone = (string)(consignee_info["telephone"]);
                    string mobile = (string)(consignee_info["mobile"]);
                    string full_address = (string)(consignee_info["full_address"]);
                    #endregion

                    Match rtnMatch = repairJava.Match(order_remark, 0);
                    if (rtnMatch.Success)
                    {
                        order.rtnID = rtnMatch.Groups[1].Value;
                    }
                    decimal total = 0;
                    decimal totalcount = 0;
                    #region item_info_list
                    for (int i = 0; i < item_info_list.Count; i++)
                    {
                        string skuID = Tools.Instance.Analysis((string)item_info_list[i]["sku_id"]);
                        string wareId = Tools.Instance.Analysis((string)item_info_list[i]["ware_id"]);
                        decimal jdPrice = decimal.Parse(Tools.Instance.Analysis((string)item_info_list[i]["jd_price"]));
                        string skuTitle = Tools.Instance.Analysis((string)item_info_list[i]["sku_name"]);
                        string productNo = Tools.Instance.Analysis((string)item_info_list[i]["product_no"]);
                        int giftPoint = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["gift_point"]));
                        string outerID = Tools.Instance.Analysis((string)item_info_list[i]["outer_sku_id"]);
                        // When the mall gives no outer SKU id, GetSkun tries the local mapping.
                        // GetSkun may also create that mapping from the style code in the title.
                        if (string.IsNullOrEmpty(outerID)) outerID = GetSkun(skuTitle, skuID);
                        int itemCount = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["item_total"]));
                        decimal itemDiscout = 0;
                        decimal itemWeight = 0;
                        for (int j = 0; j < coupon_detail_list.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)coupon_detail_list[j]["sku_id"]) == skuID)
                            {
                                itemDiscout = decimal.Parse(Tools.Instance.Analysis((string)coupon_detail_list[j]["coupon_price"]));
                                break;
                            }
                        }
                        totalcount += itemDiscout;
                        itemDiscout = itemDiscout / (decimal)itemCount;
                        total += itemCount * (jdPrice - itemDiscout);
                        if (string.IsNullOrEmpty(outerID))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + skuID;
                        else
                            order.item_list.Add(new OrderItem(outerID, itemWeight, jdPrice - itemDiscout, itemCount, skuTitle, wareId));
                        remark.AppendLine("</br> 商品名称 " + skuTitle + "</br> 商品价格 " + jdPrice + "</br> 优惠金额 " + itemDiscout + "</br> 商品数量 " + itemCount);
                    }


                    #endregion

                    remark.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + totalcount + "</br> 订单支付金额：" + total);
                    remark.AppendLine("</br> 收货地址：" + full_address);
                    remark.AppendLine("</br> 电话：" + telephone);
                    remark.AppendLine("</br> 手机：" + mobile);

                    #region order

                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = System.DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyer-mail.example";
                    }
                    else
                    {
                        order.buyer_uin = "360buy@mall-orders.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = 0;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = remark.ToString();

                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = total;
                    }
                    else
                    {
                        // cuponfee is whatever the totals leave unexplained once the coupon
                        // amounts are taken out. Example: order_total_price 500,
                        // order_seller_price 450 and coupons 30 give 500 − 450 − 30 = 20.
                        order.cuponfee = order_total_price - order_seller_price - totalcount;
                        order.totalCash = order_seller_price;
                    }

                    #endregion
                }
            } 
            return order;
        }

        /// <summary>
        /// Completes the given order in place through the order.get API, filtered to
        /// WAIT_SELLER_STOCK_OUT. DownLoadSearchOrdersII calls it for every listed id. For exchange
        /// orders each item is priced by GetExchangePrice; an item left without a price marks the
        /// order with an error instead of being added.
        /// </summary>
        public Order DownloadNewOrderII(Order iorder)
        {
            Order order = iorder;

            string actionUrl = _360BUYSetting.Mothed.Order.Name;
            string optional_fields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string order_state = "WAIT_SELLER_STOCK_OUT";
            // The order_state in the parameter makes the lookup return nothing once the order has
            // left the waiting state. The order then comes back unchanged.
            string param = "{\"optional_fields\":\"" + optional_fields + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + order_state + "\"}";
            _360BUYAPI api = new _360BUYAPI();
            string URL = api.GetUrlApi2(actionUrl, param);

            string outputJson = string.Empty;
            api.invokeApi(URL, ref outputJson, true);

            JObject order_get_response = (JObject)((JObject)JObject.Parse(outputJson)["order_get_response"]);

            if (Tools.Instance.Analysis(order_get_response["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)((JObject)order_get_response["order"]);

                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject orderInfo = (JObject)(orderinfo["orderInfo"]);

                    JObject consignee_info = (JObject)(orderInfo["consignee_info"]);
                    JArray item_info_list = (JArray)(orderInfo["item_info_list"]);
                    JArray coupon_detail_list = (JArray)(orderInfo["coupon_detail_list"]);
                    StringBuilder remark = new StringBuilder();

                    #region orderInfo

                    string vender_id = (string)(orderInfo["vender_id"]);
                    string order_id = (string)(orderInfo["order_id"]);
                    string jd_order_state = (string)(orderInfo["order_state"]);
                    string pay_type = (string)(orderInfo["pay_type"]);
                    string delivery_type = (string)(orderInfo["delivery_type"]);
                    decimal order_total_price = decimal.Parse((string)(orderInfo["order_total_price"]));
                    decimal order_payment = decimal.Parse((string)(orderInfo["order_payment"]));
                    decimal order_seller_price = decimal.Parse((string)(orderInfo["order_seller_price"]));
                    decimal freight_price = decimal.Parse((string)(orderInfo["freight_price"]));
                    decimal seller_discount = decimal.Parse((string)(orderInfo["seller_discount"]));

                    string order_state_remark = (string)(orderInfo["order_state_remark"]);
                    string invoice_info = (string)(orderInfo["invoice_info"]);
                    string order_remark = (string)(orderInfo["order_remark"]);
                    string order_start_time = (string)(orderInfo["order_start_time"]);
                    string order_end_time = (string)(orderInfo["order_end_time"]);

                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");

                    #endregion


                    #region consignee_infos

                    string province = (string)(consignee_info["province"]);
                    string city = string.Empty;
                    string district = string.Empty;
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)(consignee_info["province"]);
                        district = (string)(consignee_info["city"]);
                    }
                    else
                    {
                        city = (string)(consignee_info["city"]);
                        district = (string)(consignee_info["county"]);
                    }

                    string fullname = (string)(consignee_info["fullname"]);
                    string telephone = (string)(consignee_info["telephone"]);
                    string mobile = (string)(consignee_info["mobile"]);
                    string full_address = (string)(consignee_info["full_address"]);
                    #endregion
                    bool Service = false;
                    Match rtnMatch = repairJava.Match(order_remark, 0);
                    if (rtnMatch.Success)
                    {
                        Service = true;
                        order.rtnID = rtnMatch.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = rtnMatch.Groups[2].Value.Replace(":", "");
                    }
                    if (!Service)
                    {
                        rtnMatch = repairJava1.Match(order_remark, 0);
                        if (rtnMatch.Success)
                        {
                            Service = true;
                            order.rtnID = rtnMatch.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = rtnMatch.Groups[2].Value.Replace(":", "");
                        }
                    }


                    DataTable oiList = new DataTable();

                    if (Service)
                    {
                        // For exchanges the original order's detail rows are loaded, but the
                        // pricing below comes from GetExchangePrice.
                        oiList = UMOrderBLL.Instance.GetOriginalOrderDetail(order.rtnOLDID);
                    }

                    decimal total = 0;
                    decimal totalcount = 0;
                    #region item_info_list
                    for (int i = 0; i < item_info_list.Count; i++)
                    {
                        string skuID = Tools.Instance.Analysis((string)item_info_list[i]["sku_id"]);
                        string wareId = Tools.Instance.Analysis((string)item_info_list[i]["ware_id"]);
                        decimal jdPrice = decimal.Parse(Tools.Instance.Analysis((string)item_info_list[i]["jd_price"]));
                        string skuTitle = Tools.Instance.Analysis((string)item_info_list[i]["sku_name"]);
                        string productNo = Tools.Instance.Analysis((string)item_info_list[i]["product_no"]);
                        int giftPoint = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["gift_point"]));
                        string outerID = Tools.Instance.Analysis((string)item_info_list[i]["outer_sku_id"]);
                        if (string.IsNullOrEmpty(outerID)) outerID = GetSkun(skuTitle, skuID);
                        int itemCount = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["item_total"]));
                        decimal itemDiscout = 0;
                        decimal itemWeight = 0;
                        for (int j = 0; j < coupon_detail_list.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)coupon_detail_list[j]["sku_id"]) == skuID)
                            {
                                itemDiscout = decimal.Parse(Tools.Instance.Analysis((string)coupon_detail_list[j]["coupon_price"]));
                                break;
                            }
                        }
                        totalcount += itemDiscout;
                        itemDiscout = itemDiscout / (decimal)itemCount;
                        if (string.IsNullOrEmpty(outerID))
                        {
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + skuID;
                        }
                        else
                        {
                            if (Service)
                            {
                                bool NotExist = false;
                                decimal ExchangePrice = UMOrderBLL.Instance.GetExchangePrice(order.rtnOLDID, order.deal_code, outerID, itemCount, ref NotExist);

                                // A zero price is an error only when NotExist stays false. When
                                // NotExist is true, the item is added even at price 0. Example:
                                // the price lookup returns 0 with NotExist true, and the line is
                                // added at 0.
                                if (ExchangePrice == 0 && !NotExist)
                                {
                                    order.genOrderError = "退换货订单,SKUERROR 辨别不到京东商品ID价格,ID " + skuID;
                                }
                                else
                                {
                                    order.item_list.Add(new OrderItem(outerID, itemWeight, ExchangePrice, itemCount, skuTitle, wareId));
                                    // total counts only the lines actually added. So for an
                                    // exchange with one unpriced line, totalCash leaves out that
                                    // line.
                                    total += itemCount * ExchangePrice;
                                }
                            }
                            else
                            {
                                order.item_list.Add(new OrderItem(outerID, itemWeight, jdPrice - itemDiscout, itemCount, skuTitle, wareId));
                                total += itemCount * (jdPrice - itemDiscout);
                            }

                        }
                        remark.AppendLine("</br> 商品名称 " + skuTitle + "</br> 商品价格 " + jdPrice + "</br> 优惠金额 " + itemDiscout + "</br> 商品数量 " + itemCount);
                    }


                    #endregion

                    remark.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + totalcount + "</br> 订单支付金额：" + total);
                    remark.AppendLine("</br> 收货地址：" + full_address);
                    remark.AppendLine("</br> 电话：" + telephone);
                    remark.AppendLine("</br> 手机：" + mobile);

                    #region order

                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = System.DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyer-mail.example";
                    }
                    else
                    {
                        order.buyer_uin = "360buy@mall-orders.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = 0;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = remark.ToString();

                    // Exchange orders take the summed exchange prices. Normal orders take
                    // order_seller_price, with cuponfee set to the rest of the gap, as in
                    // DownloadNewOrder(Order).
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = total;
                    }
                    else
                    {
                        order.cuponfee = order_total_price - order_seller_price - totalcount;
                        order.totalCash = order_seller_price;
                    }

                    #endregion
                }
            } 
            return order;
        }

        #endregion

        #region im
        /// <summary>
        /// Checks each processed order of this mall against the print-data API. If the mall returns
        /// an empty print-data block, the order is treated as locked or deleted there: it gets
        /// HBACK and HLOCK properties stamped with the current time and a hold entry in the process
        /// log.
        /// </summary>
        public void JDOrderHold()
        {
            DataTable JDOrders = UMOrderBLL.Instance.GetProssedOrder(_360BUYSetting.UNION_MALL_ID);
            foreach (DataRow orderinfo in JDOrders.Rows)
            {
                string actionUrl = "360buy.order.print.data.get";
                // The oivalu column supplies the mall order id for the lookup. The ohtxnt column
                // is the key used for the property and log writes below.
                string param = "{\"order_id\":\"" + ((string)orderinfo["oivalu"]) + "\"}";
                _360BUYAPI api = new _360BUYAPI();
                string URL = api.GetUrlApi2(actionUrl, param);

                string outputJson = string.Empty;
                api.invokeApi(URL, ref outputJson, true);

                JObject printdata = (JObject)((JObject)JObject.Parse(outputJson)["order_printdata_response"]);
                // A response without the order_printdata_response root, such as an error reply,
                // skips the order without putting it on hold.
                if (printdata == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(Tools.Instance.Analysis(printdata["order_printdata"].ToString())))
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye((string)orderinfo["ohtxnt"], "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye((string)orderinfo["ohtxnt"], "HLOCK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog("CN", "GIO", (string)orderinfo["ohtxnt"], _360BUYSetting.UNION_MALL_ID + " HOLD单 京东后台状态改变为锁定或删除", "系统HOLD单", "Y");
                }
            }
                
        }
        #endregion

        #region im

            /// <summary>
            /// Runs one download pass. The order cache is cleared, the waiting orders are fetched,
            /// and each order is handled in its own try/catch, so one failure only logs. Orders
            /// with a SKUERROR mark are mailed. New clean orders get a generated id and are saved.
            /// Every saved or already-known order is then confirmed as shipped out on the mall.
            /// </summary>
            private void importOrder()
            {
                string connnectionString = string.Empty;

                // Clearing the cache first makes the GetGenedOrderID checks below read current
                // data.
                Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();

                Log("JingDong拉单程序开始:");
                //按状态取订单信息
                List<Order> os = DownLoadSearchOrdersII();
                Log("JingDong订单（等待卖家发货）数量:" + os.Count);
                foreach (Order o in os)
                {

                    try {

                        // SKU errors are reported by mail, with the order's remark as detail. The
                        // order is not saved, so a later run tries it again.
                        if (o.genOrderError.Contains("SKUERROR"))
                        {
                            Log("JingDong下载订单 SKU出错 订单号:" + o.deal_code, "F");

                            StringBuilder err = new StringBuilder();
                            err.AppendLine("<span>JingDong拉单出错:" + o.genOrderError.Replace("SKUERROR", ""));
                            err.AppendLine("</br>");
                            err.AppendLine("京东订单号:" + o.deal_code);
                            err.AppendLine("</br>");
                            err.AppendLine("订单详细:" + o.Remark);
                            err.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "C"), "JingDong拉单出错", err.ToString());
                        }
                        else
                        {

                            // OrderController.SucceedOrderList is shared across instances and
                            // runs. An id found there skips all checks and only gets the ship-out
                            // call again.
                            if (!OrderController.SucceedOrderList.Contains(o.deal_code))
                            {
                                // Saving needs both no error text and at least one item. Any other
                                // genOrderError is only logged.
                                if (string.IsNullOrEmpty(o.genOrderError) && o.item_list.Count > 0)
                                {
                                    // A non-empty id means this mall order was already turned into
                                    // a local order. The order is then only recorded as done and
                                    // shipped out again, never saved twice.
                                    string oid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(_360BUYSetting.UNION_MALL_ID, o.deal_code);

                                    //如果没有生成过
                                    if (string.IsNullOrEmpty(oid))
                                    {
                                        oid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                                        Log("JingDong拉单开始:" + oid + ":" + o.deal_code);
                                        MyController.SaveOrder(o, oid,_360BUYSetting.UNION_MALL_ID);
                                        // Ship-out confirmation comes after SaveOrder, so a save
                                        // that throws leaves the mall order in the waiting state.
                                        JDSendOutNew(o.deal_code);
                                        Log("JingDong拉单完成:" + oid + ":" + o.deal_code);

                                    }
                                    else
                                    {
                                        OrderController.SucceedOrderList.Add(o.deal_code);
                                        JDSendOutNew(o.deal_code);
                                    }


                                }
                                else
                                {
                                    Log("JingDong调用API失败错误信息：" + o.deal_code + ":" + o.genOrderError, "F");
                                }
                            }
                            else
                            {
                                JDSendOutNew(o.deal_code);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message, "F");
                    }
                }

                Log("JingDong拉单程序结束:");
                return;
            }
            #endregion



        #region GrabOrder

        /// <summary>
        /// Signs in to the seller pages through a new SimpleProxy and keeps it in _px for the
        /// scraping methods. Any failure is swallowed, so callers find out only when later page
        /// reads fail or return the login page.
        /// </summary>
        private void Login()
        {
            try
            {
                _px = new Tiger.Web.SimpleProxy();
                HttpWebResponse resp1 = _px.GetResource("https://passport.360buy.com/new/login.aspx", 60000);
                TextReader reader = new StreamReader(resp1.GetResponseStream(), _enc);
                string html = reader.ReadToEnd();

                // The login page carries a uid made of lowercase hex digits and dashes. It is
                // passed as uuid to the login service, together with a random r value formatted
                // with the F specifier.
                Regex regex = new Regex("uid=([0123456789abcdef-]*)\\&");
                Match match = regex.Match(html);
                String uuid = match.Groups[1].Value;

                Random rand = new Random();
                string loginUrl = string.Format("https://passport.360buy.com/new/LoginService.aspx?uuid={0}&ReturnUrl=http://shop.360buy.com/index.action&r={1:F}", uuid, rand.NextDouble());

                IDictionary<String, String> login = new Dictionary<string, string>();
                login.Add("loginname", "YOUR_JD_LOGIN_NAME");
                login.Add("loginpwd", "YOUR_JD_PASSWORD");
                login.Add("authcode", "");
                login.Add("chkRememberUsername", "on");

                // The login form fields go to _px.Init with GBK encoding. The response is read but
                // not checked.
                resp1 = _px.Init(loginUrl, login, _enc);

                reader = new StreamReader(resp1.GetResponseStream(), Encoding.GetEncoding(936));
                html = reader.ReadToEnd();
            }
            catch
            {
 
            }
        }

        /// <summary>
        /// Fetches one page of the waiting-for-stock-out list through _px. Page 1 uses the URL
        /// without a page parameter.
        /// </summary>
        private string GetWaitOutList(int page)
        {
            string orderListUrl = string.Empty;
            if (page == 1)
            {
                orderListUrl = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action");
            }
            else
            {
                orderListUrl = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action?page={0}", page);
            }
            HttpWebResponse resp2 = _px.GetResource(orderListUrl);
            Stream responseStream = resp2.GetResponseStream();
            TextReader myreader = new StreamReader(responseStream, _enc);
            StringBuilder sb = new StringBuilder();
            string oneLine;
            // Each line is trimmed and the lines are joined without separators. The regexes need
            // this because they expect tags directly next to each other on a single line.
            do
            {
                oneLine = myreader.ReadLine();
                if (oneLine != null)
                    sb.Append(oneLine.Trim());
            } while (oneLine != null);
            responseStream.Close();
            return sb.ToString();
        }

        private string GetOrderDetailStr(string JDID)
        {
            string orderDetailUrl = string.Format("http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId={0}", JDID);
            HttpWebResponse resp2 = _px.GetResource(orderDetailUrl);
            Stream responseStream = resp2.GetResponseStream();
            TextReader myreader = new StreamReader(responseStream, _enc);
            StringBuilder sb = new StringBuilder();
            string oneLine;
            do
            {
                oneLine = myreader.ReadLine();
                if (oneLine != null)
                    sb.Append(oneLine.Trim());
            } while (oneLine != null);
            responseStream.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Reads the page count from page 1 and then fetches pages 1 to N, so page 1 is downloaded
        /// twice. Each row of each page becomes a JDOrder with its id and create time. With no
        /// pager text, the list is empty.
        /// </summary>
        private List<JDOrder> GetOrderS()
        {
            List<JDOrder> list = new List<JDOrder>();
            string waitOutList = GetWaitOutList(1);
            Match pageMatch = pagePattern.Match(waitOutList);
            if (pageMatch.Success)
            {
                int totalPage = int.Parse(pageMatch.Groups[1].Value);
                for (int i = 1; i <= totalPage; i++)
                {
                    waitOutList = GetWaitOutList(i);
                    Match waitOutListMatch = waitoutPattern.Match(waitOutList);
                    if (waitOutListMatch.Success)
                    {
                        string tableStr = waitOutListMatch.Groups[1].Value.Trim();
                        for (Match match = orderinfoPattern.Match(tableStr); match.Success; match = match.NextMatch())
                        {
                            JDOrder o = new JDOrder();
                            string allStr = match.Groups[0].Value;
                            string orderNo = match.Groups[2].Value;
                            string JDID = match.Groups[1].Value;
                            string buyDateTime = match.Groups[4].Value;
                            string failDateTime = match.Groups[3].Value;
                            string state = match.Groups[5].Value;
                            string e = match.Groups[6].Value;
                            string ee = match.Groups[8].Value;
                            string eee = match.Groups[9].Value;
                            string eeee = match.Groups[10].Value;
                            o.jdID = JDID;
                            // DateTime.Parse uses the current culture and throws on text it cannot
                            // read. That aborts the whole scrape.
                            o.createTime = DateTime.Parse(buyDateTime);

                            list.Add(o);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Scrapes the wait-out list like GetOrderS but builds full Order objects. The JINGDONGAPI
        /// app setting picks the detail source: "Y" uses DownloadNewOrder, anything else scrapes
        /// the detail page with GetOrderInfo. A missing setting throws on Trim.
        /// </summary>
        private List<Order> GetOrderList()
        {
            List<Order> list = new List<Order>();
            string waitOutList = GetWaitOutList(1);

            Match pageMatch = pagePattern.Match(waitOutList);
            if (pageMatch.Success)
            {
                int totalPage = int.Parse(pageMatch.Groups[1].Value);
                for (int i = 1; i <= totalPage; i++)
                {
                    waitOutList = GetWaitOutList(i);
                    Match waitOutListMatch = waitoutPattern.Match(waitOutList);
                    if (waitOutListMatch.Success)
                    {
                        string tableStr = waitOutListMatch.Groups[1].Value.Trim();
                        for (Match match = orderinfoPattern.Match(tableStr); match.Success; match = match.NextMatch())
                        {
                            Order o = new Order();
                            string allStr = match.Groups[0].Value;
                            string orderNo = match.Groups[2].Value;
                            string JDID = match.Groups[1].Value;
                            string buyDateTime = match.Groups[4].Value;
                            string buyerRemark = match.Groups[3].Value;
                            string failDateTime = match.Groups[5].Value;
                            string state = match.Groups[9].Value;
                            string shipArea = match.Groups[8].Value;
                            string openButton = match.Groups[10].Value;
                            string paymentState = match.Groups[11].Value;
                            o.deal_code = JDID;
                            o.create_time = buyDateTime;
                            o.pay_time = System.DateTime.Now.ToString();
                            o.buyerRemark = buyerRemark;
                            o.shiparea = shipArea;

                            string UseAPI = System.Configuration.ConfigurationManager.AppSettings["JINGDONGAPI"].Trim().ToString();

                            if (UseAPI == "Y")
                                o = DownloadNewOrder(o);
                            else
                                o = GetOrderInfo(o);
                            list.Add(o);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Fills the order from its scraped detail page: consignee, address, remark, repair number,
        /// items and totals. Each lookup starts where the previous match ended. If the order-info
        /// block is not found, only create_time may change.
        /// </summary>
        private Order GetOrderInfo(Order order)
        {
            string orderDetailStr = GetOrderDetailStr(order.deal_code);

            string consigneeName = string.Empty;
            string addressStr = string.Empty;
            string tel = "00000000";
            string mobile = "0000000000000";
            string email = string.Empty;
            string zipcode = "000000";
            string country = string.Empty;
            string province = string.Empty;
            string city = string.Empty;
            string district = string.Empty;
            string orderremarks = order.buyerRemark;

            StringBuilder remark = new StringBuilder();

            Match orderTime = orderCreateTime.Match(orderDetailStr);
            if (orderTime.Success)
            {
                order.create_time = orderTime.Groups[1].Value;
            }
            Match orderDetailMatch = orderdetailPattern.Match(orderDetailStr);
            if (orderDetailMatch.Success)
            {
                string orderDetailInfo = orderDetailMatch.Groups[1].Value;
                // Index moves past each match, so address, remark and items are searched only
                // after the consignee name. A missing name leaves Index at 0.
                int Index = 0;
                Match nameMatch = usernamePattern.Match(orderDetailInfo, Index);
                if (nameMatch.Success)
                {
                    consigneeName = nameMatch.Groups[1].Value;
                    Index = nameMatch.Index + nameMatch.Length;
                }

                Match addressMatch = addressPattern.Match(orderDetailInfo, Index);
                if (addressMatch.Success)
                {
                    addressStr = addressMatch.Groups[1].Value;
                    province = UnionMallBll.UMOrderBLL.Instance.GetProvName(addressStr);
                    city = UnionMallBll.UMOrderBLL.Instance.GetCityName(addressStr, province);
                    Index = addressMatch.Index + addressMatch.Length;
                }

                Match orderRemarkMatch = orderRemarkPattern.Match(orderDetailInfo, Index);
                if (orderRemarkMatch.Success)
                {
                    orderremarks = "京东订单备注: " + orderRemarkMatch.Groups[1].Value + " 支付方式：" + orderremarks;
                    Match rtnMatch = repairPattern.Match(orderRemarkMatch.Groups[1].Value, 0);
                    if (rtnMatch.Success)
                    {
                        order.rtnID = rtnMatch.Groups[1].Value;
                    }
                }

                // The second remark pattern also matches text that the first one matched. When
                // both match, the remark prefix is wrapped around the text twice.
                Match orderRemarkMatch1 = orderRemarkPattern1.Match(orderDetailInfo, Index);
                if (orderRemarkMatch1.Success)
                {
                    orderremarks = "京东订单备注: " + orderRemarkMatch1.Groups[1].Value + " 支付方式：" + orderremarks;

                    Match rtnMatch = repairPattern.Match(orderRemarkMatch1.Groups[1].Value, 0);
                    if (rtnMatch.Success)
                    {
                        order.rtnID = rtnMatch.Groups[1].Value;
                    }
                    
                }

                Match itemStrMatch = itemStrPattern.Match(orderDetailInfo, Index);
                decimal total = 0;
                decimal totalcount = 0;
                decimal coupon = 0;
                if (itemStrMatch.Success)
                {
                    string itemStr = itemStrMatch.Groups[1].Value;
                    Match itemMatch = itemDetailPattern.Match(itemStr);
                    while (itemMatch.Success)
                    {
                        string JDId = itemMatch.Groups[1].Value;
                        string itemName = itemMatch.Groups[2].Value;
                        decimal itemPrice = decimal.Parse(itemMatch.Groups[3].Value);
                        // The scraped discount is a line total and is divided by the quantity from
                        // group 6. Example: price 80, discount 20, quantity 2 give a unit price of
                        // 80 − 10 = 70 and a line total of 140.
                        decimal itemDiscount = decimal.Parse(itemMatch.Groups[4].Value) / int.Parse(itemMatch.Groups[6].Value);
                        int itemCount = int.Parse(itemMatch.Groups[6].Value);

                        string itemID = string.Empty;
                        decimal itemWeight = 0;

                        itemID = GetSkun(itemName, JDId);

                        // The SKUERROR mark is set before GetNewSkun remaps the id. The item is
                        // added whatever the outcome, unlike the API paths.
                        if (string.IsNullOrEmpty(itemID)) order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + JDId;

                        itemID = UnionMallBll.UMOrderBLL.Instance.GetNewSkun(_360BUYSetting.UNION_MALL_ID, itemID);


                        order.item_list.Add(new OrderItem(itemID, itemWeight, itemPrice - itemDiscount, itemCount, itemName, JDId));

                        itemMatch = itemMatch.NextMatch();
                        remark.AppendLine("</br> 商品名称 " + itemName + "</br> 商品价格 " + itemPrice + "</br> 优惠金额 " + itemDiscount + "</br> 商品数量 " + itemCount);
                        coupon += itemDiscount;
                        total += itemCount * (itemPrice - itemDiscount);
                    }
                }

                // The page's own totals go into the remark only. totalCash is the sum worked out
                // from the item rows.
                Match orderTotal = orderTotalPattern.Match(orderDetailInfo);
                if (orderTotal.Success)
                {
                    remark.AppendLine("</br> 商品总金额： " + orderTotal.Groups[1].Value + "</br> 运费：" + orderTotal.Groups[2].Value + "</br> 优惠：" + orderTotal.Groups[3].Value + "</br> 余额：" + orderTotal.Groups[4].Value + "</br> 订单支付金额：" + orderTotal.Groups[5].Value);
                }
                remark.AppendLine("</br> 收货地址：" + addressStr);
                order.buyer_uin = mobile + "@buyer-mail.example";
                order.dealPayTypeDesc = "工商银行银行转账";
                order.buyer_name = consigneeName;
                order.receive_name = consigneeName;
                order.receive_tel = tel;
                order.receive_mobile = mobile;
                order.freight = 0;
                order.city = city;
                order.district = district;
                order.province = province;
                order.receive_addr = addressStr;
                order.receive_postcode = "000000";
                order.Remark = remark.ToString();
                order.buyerRemark = orderremarks;
                order.totalCash = total;
            }
            return order;
        }

        /// <summary>
        /// For each row of the fn_loada query on the warehouse connection, runs
        /// DownloadSearchOrderID on a new order keyed by oivalu. The filled orders are not kept or
        /// saved here.
        /// </summary>
        public void oareaInsert()
        {
            string connnectionString = Tools.eshopwarehose;

            DataTable dt = Tiger.Common.DBClient.GetDBData("fn_loada", connnectionString).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                Order order = new Order();
                order.deal_code = dr["oivalu"].ToString();
                DownloadSearchOrderID(order);
            }
        }

        /// <summary>
        /// Maps a mall item id to the local SKU. If no mapping exists, it takes the eight-digit
        /// style code from the title, appends "001", asks _360BUYProduct to save ids for that style
        /// and looks again. The result can still be empty, which callers treat as a SKU error.
        /// </summary>
        private string GetSkun(string itemName, string itemID)
        {
            string Skun = string.Empty;
            string style = string.Empty;
            string colorCode = "99";
            string jdId = string.Empty;

            //京东后台ID
            jdId = UnionMallBll.UMOrderBLL.Instance.GetSkunBySite(itemID, _360BUYSetting.UNION_MALL_ID);

            if (string.IsNullOrEmpty(jdId))
            {
                Match m = skunPattern.Match(itemName);
                if (m.Success)
                {
                    // Group 1 holds the digits when the first prefix matched and group 2 when the
                    // second did, so the empty one is skipped.
                    style = m.Groups[1].Value == "" ? m.Groups[2].Value : m.Groups[1].Value;
                    if (!string.IsNullOrEmpty(style))
                    {
                        style += "001";
                    }
                }

                _360BUYProduct _Product = new _360BUYProduct();
                // Runs even when no style was found, and then receives an empty string.
                _Product.saveJDIDByStyle(style);
                jdId = UnionMallBll.UMOrderBLL.Instance.GetSkunBySite(itemID, _360BUYSetting.UNION_MALL_ID);
            }
            return jdId;
        }

        /// <summary>
        /// Only looks up an existing mapping and never creates one. JDGetRefundOrder relies on this
        /// to tell known SKUs apart.
        /// </summary>
        private string GetSkunOld(string itemName, string itemID)
        {
            string Skun = string.Empty;
            string style = string.Empty;
            string colorCode = "99";
            string jdId = string.Empty;

            //京东后台ID
            jdId = UnionMallBll.UMOrderBLL.Instance.GetSkunBySite(itemID, _360BUYSetting.UNION_MALL_ID);

            return jdId;
        }

        /// <summary>
        /// Parses the scraped detail page into local contact, address and item objects. These are
        /// not attached to the order, which is returned as passed. Each item row overwrites the
        /// same item object.
        /// </summary>
        private JDOrder GetOrderDetail(JDOrder order)
        {
            string orderDetailStr = GetOrderDetailStr(order.jdID);
            JDContact contact = new JDContact();
            JDAddress address = new JDAddress();
            JDOrderItem item = new JDOrderItem();

            string consigneeName = string.Empty;
            string addressStr = string.Empty;
            string tel = "00000000";
            string mobile = "0000000000000";
            string email = string.Empty;
            string zipcode = "000000";
            string country = string.Empty;
            string province = string.Empty;
            string city = string.Empty;
            string district = string.Empty;

            Match orderDetailMatch = orderdetailPattern.Match(orderDetailStr);
            if (orderDetailMatch.Success)
            {
                string orderDetailInfo = orderDetailMatch.Groups[1].Value;
                int Index = 0;
                Match nameMatch = usernamePattern.Match(orderDetailInfo, Index);
                if (nameMatch.Success)
                {
                    consigneeName = nameMatch.Groups[1].Value;
                    Index = nameMatch.Index + nameMatch.Length;
                }

                Match addressMatch = addressPattern.Match(orderDetailInfo, Index);
                if (addressMatch.Success)
                {
                    addressStr = addressMatch.Groups[1].Value;
                    province = UnionMallBll.UMOrderBLL.Instance.GetProvName(addressStr);
                    city = UnionMallBll.UMOrderBLL.Instance.GetCityName(addressStr, province);
                    Index = addressMatch.Index + addressMatch.Length;
                }

                Match itemStrMatch = itemStrPattern.Match(orderDetailInfo, Index);
                if (itemStrMatch.Success)
                {
                    string itemStr = itemStrMatch.Groups[1].Value;
                    for (Match itemMatch = itemDetailPattern.Match(itemStr); itemMatch.Success; itemMatch = itemMatch.NextMatch())
                    {
                        item.itemID = itemMatch.Groups[1].Value;
                        item.itemName = itemMatch.Groups[2].Value;
                        item.itemPrice = decimal.Parse(itemMatch.Groups[3].Value);
                        item.itemDiscount = decimal.Parse(itemMatch.Groups[4].Value);
                        item.quantity = int.Parse(itemMatch.Groups[6].Value);

                    }
                }

                contact.email = email;
                contact.mobile = mobile;
                contact.telephone = tel;

                contact.username = consigneeName;
                contact.area = country;

                address.address = addressStr;
                address.zipcode = zipcode;
                address.province = province;
                address.city = city;
                address.district = district;
            }
            
            return order;
        }

        /// <summary>
        /// Confirms ship-out through the seller web page via _px, with fixed warehouse, package and
        /// send-type values. The response is read but not checked, and exceptions are swallowed.
        /// </summary>
        private void JDSendOut(string jdid)
        {
            try
            {
                HttpWebResponse resp2 = _px.GetResource(string.Format(
                    "http://order.shop.360buy.com/order/orderLbp_sConfirmOut.action?oq.id={0}&oq.cky2=10&oq.packNum=1&oq.sendType=1&wlNameId=0", jdid));
                TextReader myreader = new StreamReader(resp2.GetResponseStream(), _enc);
                string oneLine = myreader.ReadToEnd();
            }
            catch
            {
 
            }
        }

        /// <summary>
        /// 线下单出库
        /// </summary>
        private void JDSendOutNew(string jdid, bool isnew = true)
        {
            // The logistics list call is made before every ship-out attempt, including the retry,
            // and its response is not read.
            JDGENExpress();

            string actionUrl = "360buy.order.lbp.outstorage";
            // Fixed values: logistics id 0, one package, send type 1, an empty waybill, and a
            // trade number of "R" followed by the mall order id.
            string param = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"R" + jdid + "\",\"waybill\":\"\"}";
            string timeStamp = System.DateTime.Now.ToLongTimeString();

            _360BUYAPI api = new _360BUYAPI();
            string URL = api.GetUrlApi2(actionUrl, param);

            string outputJson = string.Empty;
            api.invokeApi(URL, ref outputJson, true);

            // An error other than the mall's "already shipped out" message is mailed and retried
            // once. The retry passes isnew false, so it cannot recurse further. Example: first
            // call errors, a mail goes out, the second call errors, a second mail goes out, and
            // the method stops.
            if (outputJson.Contains("error_response") && !outputJson.Contains("订单已出库"))
            {
                SendMail(outputJson);

                if (isnew)
                {
                    JDSendOutNew(jdid, false);
                }
            }
           
        }

        public void JDGENExpress()
        {
            // Requests the delivery logistics list with empty parameters. The output is discarded,
            // so only the call itself happens.
            string actionUrl = "360buy.delivery.logistics.get";
            string param = "";

            _360BUYAPI api = new _360BUYAPI();
            string URL = api.GetUrlApi2(actionUrl, param);

            string outputJson = string.Empty;
            api.invokeApi(URL, ref outputJson, true);
        }

        /// <summary>
        /// Signed-by-hand version of the ship-out call. The trade number is the bare order id,
        /// without the "R" prefix, and the response is not checked.
        /// </summary>
        private void JDSendOutI(string jdid)
        {
            string url = "http://gw.shop.360buy.com/routerjson?";

            string timestampStr = _360BUYAPI.GetTimeStamp();
            string method = "360buy.order.lbp.outstorage";

            string sign = string.Empty;
            string venderid = _360BUYSetting.venderID.ToString();


            string param = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + jdid + "\",\"waybill\":\"\"}";
            sign = _360BUYAPI.GetMD5(_360BUYSetting.App_Key + "360buy_param_json" + param + "method" + method + "timestamp" + timestampStr + "v1.0vender_id" + _360BUYSetting.venderID.ToString() + _360BUYSetting.App_Key);
            url = url + "sign=" + sign + "&timestamp=" + timestampStr + "&v=1.0&method=" + method + "&vender_id=" + _360BUYSetting.venderID.ToString() + "&360buy_param_json=" + param;

            _360BUYAPI api = new _360BUYAPI();
            string outputJson = string.Empty;

            api.invokeApi(url, ref outputJson, true);
        }

        /// <summary>
        /// Signs in a new browser, then walks every page of the after-sales return list. Each
        /// return row whose SKU already maps to a 15-character local SKU goes to RefundToData with
        /// its status cells. Rows with other SKUs are skipped.
        /// </summary>
        private void JDGetRefundOrder()
        {
            myBrowser = new WebBrowser();
            CheckLogin("https://passport.360buy.com/new/login.aspx");

            string refundListUrlFormat = "http://afs.shop.360buy.com/after/afterAction_returnList.action?page={0}";
            string refundListUrl = GetHtml(string.Format(refundListUrlFormat, 1));
            Match pageMatch = pagePattern.Match(refundListUrl);
            if (pageMatch.Success)
            {
                int totalPage = int.Parse(pageMatch.Groups[1].Value);
                for (int i = 1; i <= totalPage; i++)
                {
                    refundListUrl = GetHtml(string.Format(refundListUrlFormat, i));
                    Match refundListMatch = refundPattern.Match(refundListUrl);
                    if (refundListMatch.Success)
                    {
                        string tableStr = refundListMatch.Groups[1].Value.Trim();
                        Match match = refundinfoPattern.Match(tableStr);
                        while (match.Success)
                        {
                            string orderId = match.Groups[1].Value;
                            string skuname = match.Groups[5].Value;
                            string skuid = match.Groups[4].Value;
                            // The skuid cell is looked up as a mall item id with GetSkunOld, so no
                            // new mapping is created while reading returns.
                            string skun = GetSkunOld(skuname, skuid);

                            //如果没匹配老sku,跳出
                            if (skun.Length != 15)
                            {
                                match = match.NextMatch();
                                continue;
                            }
                            string status1 = match.Groups[6].Value;
                            string status2 = match.Groups[7].Value;
                            string status3 = match.Groups[8].Value;
                            // The match is moved on before the save, so both the skip branch and
                            // this path always advance to the next row.
                            match = match.NextMatch();
                            UnionMallBll.UMOrderBLL.Instance.RefundToData(_360BUYSetting.UNION_MALL_ID, orderId, 0, status1, skun, status2, string.Empty, status3);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one return list page through _px, trimming and joining its lines like
        /// GetWaitOutList. Page 1 uses the URL without a page parameter.
        /// </summary>
        private string GetRefundOrderList(int page)
        {
            string refundListUrl = string.Empty;

            if (page == 1)
            {
                refundListUrl = string.Format("http://shop.360buy.com/after/afterAction_returnList.action");
            }
            else
            {
                refundListUrl = string.Format("http://shop.360buy.com/after/afterAction_returnList.action?page={0}", page);
            }
            HttpWebResponse resp2 = _px.GetResource(refundListUrl);
            Stream responseStream = resp2.GetResponseStream();
            TextReader myreader = new StreamReader(responseStream, _enc);
            StringBuilder sb = new StringBuilder();
            string oneLine;
            do
            {
                oneLine = myreader.ReadLine();
                if (oneLine != null)
                    sb.Append(oneLine.Trim());
            } while (oneLine != null);
            responseStream.Close();
            return sb.ToString();
        }

        #endregion

        #region Read Order State

        /// <summary>
        /// Reads one order's state from the seller pages and stores it. A completed order stores
        /// the completion time. An order whose tracking shows a signed or delivered step while its
        /// state is one of the listed ones is stored as signed. Everything else is stored with the
        /// state as shown.
        /// </summary>
        private void GetOrderStat(string orderstring)
        {
            if (myBrowser == null)
            {
                myBrowser = new WebBrowser();
                CheckLogin("https://passport.360buy.com/new/login.aspx");
            }

            // The first 16 characters are the local id, and removing "localid_" leaves the mall
            // id. Example: a 16-character id, then "_", then the mall id. A string shorter than 16
            // characters throws.
            string UNIONID = orderstring.Substring(0, 16);
            string JDID = orderstring.Replace(UNIONID + "_", "");
            
            string allList = GetHtml("http://order.shop.360buy.com/order/sLbp_allList.action?oq.id=" + JDID);
            // The list page is filtered by the order id, so the first row matched is taken as this
            // order.
            Match orderMatch = orderinfoPattern.Match(allList);
            if (orderMatch.Success)
            {

                string state = orderMatch.Groups[6].Value;
                bool needAdd = true;

                string statDate = string.Empty;
                string currentTrace = string.Empty;
                // Deleted, returned, in-transit pickup and locked states skip the detail page and
                // are stored as shown, with an empty date and trace.
                if (!state.Contains("删除") && !state.Contains("货到付款退货") && !state.Contains("自提退货") && !state.Contains("自提途中") && !state.Contains("锁定"))
                {
                    string jdOrderPage = GetHtml("http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId=" + JDID);

                    Match statMatch = statcompletePattern.Match(jdOrderPage);
                    #region 完成订单状态
                    // A completion block counts only when the list state also says completed.
                    // Otherwise the tracking table is scanned.
                    if (statMatch.Success && state.Contains("完成"))
                    {
                        statDate = statMatch.Groups[1].Value.Trim() + " " + statMatch.Groups[2].Value.Trim();
                    }
                    #endregion
                    else
                    {
                        #region 得到每个状态后，判断是否签收或妥投并状态为等待确认收货 或者 完成 或者 收款确认(服务完成)，更新状态为已签收
                        Match orderstatMatch = orderstatPattern.Match(jdOrderPage);
                        if (orderstatMatch.Success)
                        {
                            string statuslist = orderstatMatch.Groups[1].Value.Trim();
                            for (Match statMatch2 = statdetailPattern.Match(statuslist); statMatch2.Success; statMatch2 = statMatch2.NextMatch())
                            {
                                statDate = statMatch2.Groups[1].Value;
                                currentTrace = statMatch2.Groups[2].Value;
                                // A trace row counts as delivered when it has a signing or
                                // delivery phrase and does not say "not delivered". The list state
                                // must also be one of the five that allow it. The first such row
                                // is stored as signed, with that row's time and text.
                                if ((state.Contains("等待确认收货") || state.Contains("完成") || state.Contains("收款确认(服务完成)") || state.Contains("上门提货") || state.Contains("等待发货")) && 
                                    (currentTrace.Contains("签收人") || currentTrace.Contains("配送成功") || currentTrace.Contains("妥投") || currentTrace.Contains("已完成配送") || currentTrace.Contains("已完成自提") || currentTrace.Contains("移动POS信息反馈:派送运单支付,现金支付")) && !currentTrace.Contains("未妥投"))
                                {
                                    UnionMallBll.UMOrderBLL.Instance.SaveMallOrderStatus(UNIONID, _360BUYSetting.UNION_MALL_ID, JDID, "已签收", statDate, currentTrace);
                                    needAdd = false;
                                    break;
                                }
                            }
                        }
                        #endregion
                    }
                }
                //写入DB
                if (needAdd)
                    UnionMallBll.UMOrderBLL.Instance.SaveMallOrderStatus(UNIONID, _360BUYSetting.UNION_MALL_ID, JDID, state, statDate, currentTrace);
            }
        }

        /// <summary>
        /// Navigates myBrowser to the URL, pumping messages until the page is complete. If the page
        /// title is the login title, it fills the login fields, clicks submit, waits two seconds,
        /// then waits for the page to complete. Returns true when the final page is not the login
        /// page. If the login field is missing from the page, it returns false.
        /// </summary>
        public bool CheckLogin(string url)
        {
            bool bl = false;
            // The no-cache header makes each navigation fetch the page again instead of reusing a
            // cached copy.
            myBrowser.Navigate(url, string.Empty, null, "pragma: no-cache");
            while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            if (myBrowser.DocumentTitle == "登录京东商城")
            {
                HtmlElement doe = myBrowser.Document.GetElementById("loginname");
                if (doe != null)
                {
                    doe.InnerText = "YOUR_JD_LOGIN_NAME";

                    doe = myBrowser.Document.GetElementById("loginpwd");
                    doe.InnerText = "YOUR_JD_PASSWORD";

                    doe = myBrowser.Document.GetElementById("loginsubmit");
                    doe.InvokeMember("Click");
                    int timeEscape = 2;//秒
                    DateTime dt = DateTime.Now.AddSeconds((double)timeEscape);
                    // Busy-waits while pumping messages, so the click can start a navigation
                    // before ReadyState is checked.
                    while (DateTime.Now.Ticks <= dt.Ticks)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                    while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }

                    if (myBrowser.DocumentTitle == "登录京东商城")
                    {
                        bl = false;
                    }
                    else
                    {
                        bl = true;
                    }
                }
            }
            else
            {
                bl = true;
            }
            return bl;
        }

        /// <summary>
        /// Returns the page text only when CheckLogin ends on a non-login page; otherwise it
        /// returns an empty string. Newlines, &amp;nbsp;, double spaces and a space before '&lt;'
        /// are removed, so the single-line patterns can match.
        /// </summary>
        private string GetHtml(string url)
        {
            string str = string.Empty;
            if (CheckLogin(url))
            {
                StreamReader sr = new StreamReader(myBrowser.DocumentStream, Encoding.GetEncoding("gb2312"));
                str = sr.ReadToEnd()
                    .Replace("\n", "")
                    .Replace("\r", "")
                    .Replace("&nbsp;", "")
                    .Replace("  ", "")
                    .Replace(" <", "<");
            }
            return str;
        }

        #endregion

        #region SendMail

        /// <summary>
        /// Expects outputJson to contain an error_response object. Its zh_desc text is logged with
        /// level "F" and mailed to the sender and recipient lists that the mall's F, T and C email
        /// roles return.
        /// </summary>
        private void SendMail(string outputJson)
        {
            JObject error_response = (JObject)((JObject)JObject.Parse(outputJson)["error_response"]);

            Log("JingDong下载订单出错:" + Tools.Instance.Analysis(error_response["zh_desc"].ToString()), "F");

            StringBuilder err = new StringBuilder();
            err.AppendLine("<span>JingDong下载订单出错:" + Tools.Instance.Analysis(error_response["zh_desc"].ToString()));
            err.AppendLine("</span>");
            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "C"), "JingDong拉单出错", err.ToString());
        }

        #endregion

        #region token

        /// <summary>
        /// Builds a password-grant token URL from the configured client id and secret. The password
        /// is sent as the GetMD5 digest and the scope is read. The method returns only the URL and
        /// makes no request.
        /// </summary>
        private string GetAccess_TokenUrl()
        {
            string token = _360BUYSetting.token;
            string client_secret = _360BUYSetting.client_secret;
            string client_id = _360BUYSetting.client_id;
            string md5str = _360BUYAPI.GetMD5("YOUR_JD_PASSWORD");
            string URL = "http://auth.360buy.com/oauth/token?grant_type=password&client_id=" + client_id + "&client_secret=" + client_secret + "&username=YOUR_JD_LOGIN_NAME&password=" + md5str + "&scope=read";
            return URL;
        }

        #endregion
    }
}
