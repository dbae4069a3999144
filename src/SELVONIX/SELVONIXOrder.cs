/*
 * Moves orders between an online mall and the local e-shop. List calls page through mall order
 * numbers; each order's JSON becomes an Order with per-item net prices, and new orders are saved
 * through OrderController and OrderManager with properties such as SFROM, ORCOD, HBACK and PARID.
 * Download runs the import, then ships mall-warehouse orders through a POS service and rejects
 * returned ones, while CheckOrderStat gates Completed and ReCompleted. Older paths scrape seller
 * pages through _px, which only Login sets, or through myBrowser, which CheckLogin logs in, and
 * parse them with the regex fields. The rest re-creates orders with price differences and posts
 * sale transactions dated yesterday.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Tiger.Web;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;

using System.ServiceModel;
using System.Text.RegularExpressions;
using Tiger.Common;
using System.Diagnostics;
using System.Data;
using System.Text;
using System.Net.Mime;
using System.Configuration;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace UnionMallSync.SELVONIX
{
    /// <summary>
    /// Implements ISyncOrder for one mall account. Three things persist between calls: the lazily
    /// built OrderController, the WebBrowser used by the scraping paths and the SimpleProxy
    /// session. The API-based methods create a new SELVONIXAPI for each request and pass results
    /// only through return values and the Order objects they fill. Log calls in this class pass "F"
    /// as the second argument on failures, and "R" on the shipment-error path that is not an
    /// already-shipped case.
    /// </summary>
    public class SELVONIXOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController. It stays null until that property is first read, which
        /// creates the controller and reuses it for every later SaveOrder, SendGood, GetEshopOrder
        /// and SaveSaleTransection call on this instance.
        /// </summary>
        OrderController myController;
        /// <summary>
        /// Browser used by CheckLogin and GetHtml. Only JDGetRefundOrder and the first GetOrderStat
        /// call create it. CheckLogin calls Navigate on it without a null check, so one of those
        /// two methods must have run on this instance before CheckLogin is used.
        /// </summary>
        private WebBrowser myBrowser;

        /// <summary>
        /// HTTP helper for the page-scraping methods GetWaitOutList, GetOrderDetailStr, JDSendOut
        /// and GetRefundOrderList. Only Login assigns it, so Login must have run on this instance
        /// before any of those methods is called; until then it is null.
        /// </summary>
        private SimpleProxy _px = null;
        /// <summary>
        /// Code page 936 encoding used to decode every response read through _px, both in Login and
        /// in the page readers.
        /// </summary>
        private Encoding _enc = Encoding.GetEncoding(936);
        /// <summary>
        /// Captures the order list area between the two table markers of the waiting-for-stock-out
        /// page, so orderinfoPattern scans only that area. No pattern here sets
        /// RegexOptions.Singleline, so . never crosses a newline. For that reason the page readers
        /// join lines or strip line breaks before matching.
        /// </summary>
        private Regex waitoutPattern = new Regex("<!-- Table 页区域 - 列表显示区域 start -->(.*?)<!-- Table 页区域 - 列表显示区域 end -->");
        /// <summary>
        /// Matches one order row on a list page and has seven groups. They are the first cell's
        /// text, the link text before its font tag, the third and fourth cells, the span of the
        /// fifth cell, the span of the eighth cell and the last cell; the sixth and seventh cells
        /// are passed over without capture. GetOrderStat reads group 6 as the status text.
        /// </summary>
        private Regex orderinfoPattern = new Regex("<tr .*?><td.*?><p>(.*?)</p></td><td.*?><p.*?><a.*?>(.*?)<font.*?>.*?</font></a></p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p><span>(.*?)</span></p></td><td><p><span>.*?<br/></span></p></td><td><p>.*?</p></td><td><p><span>(.*?)</span></p></td><td.*?><p>(.*?)</p></td></tr>");
        /// <summary>
        /// Captures the order-info div up to the payment-total label. GetOrderInfo and
        /// GetOrderDetail run the name, address, remark and item patterns on this capture only, not
        /// on the whole page. Because .+? does not cross newlines, the page text must already be on
        /// one line.
        /// </summary>
        private Regex orderdetailPattern = new Regex("<div class=.m. id=.orderinfo.>(.+?订单支付金额：.+?)</div>");
        /// <summary>
        /// Consignee name and address lines. The &amp;nbsp; entities are part of the pattern, so
        /// these match text from GetOrderDetailStr, which keeps entities. They do not match text
        /// from GetHtml, which removes every &amp;nbsp;.
        /// </summary>
        private Regex usernamePattern = new Regex("<li>收&nbsp;货&nbsp;人：(.+?)</li>");
        private Regex addressPattern = new Regex("<li>地&nbsp;&nbsp;&nbsp;&nbsp;址：(.+?)</li>");
        /// <summary>
        /// Everything from the goods-list heading up to the first closing dd tag; itemDetailPattern
        /// then walks the rows inside this capture.
        /// </summary>
        private Regex itemStrPattern = new Regex("<dt>商品清单</dt>(.+?)</dd>");
        /// <summary>
        /// Buyer remark in two page layouts: inside a list item (this pattern) or directly inside
        /// the dd (the next one). GetOrderInfo tries both on the same text. When both match, the
        /// second wraps the string the first already built, so the remark label and pay-type label
        /// then appear twice.
        /// </summary>
        private Regex orderRemarkPattern = new Regex("<dt>备注</dt><dd><ul><li>(.+?)</li></ul></dd>");
        private Regex orderRemarkPattern1 = new Regex("<dt>备注</dt><dd>(.+?)</dd>");
        /// <summary>
        /// One goods row. Group 1 is the item id, group 2 the link text used as the name, and
        /// groups 3 and 4 the amounts after the currency sign; two plain cells follow. The parsers
        /// read group 4 as the line discount and group 6 as the quantity.
        /// </summary>
        private Regex itemDetailPattern = new Regex("<tr><td>(.+?)</td><td><div.+?><a.+?>(.+?)</a></div></td><td><span.+?>￥(.+?)</span></td><td><span.+?>￥(.+?)</span></td><td>(.+?)</td><td>(.+?)</td><td>.+?</td></tr>");
        /// <summary>
        /// Reads the page count from the pager text; \d{1,4} limits it to four digits. GetOrderS,
        /// GetOrderList and JDGetRefundOrder loop from page 1 up to this number and do nothing when
        /// the pager text is missing.
        /// </summary>
        private Regex pagePattern = new Regex("共(\\d{1,4})页");
        /// <summary>
        /// Return number in the older remark format, taken up to the first '#'.
        /// DownLoadSearchOrder, DownloadSearchOrderID and GetOrderInfo copy group 1 into rtnID
        /// without trimming it.
        /// </summary>
        private Regex repairPattern = new Regex("返修号：(.*?)#.*?#");
        /// <summary>
        /// Exchange remark formats read by the API parsers. Group 1 is the return or service
        /// number, still holding any ':' that the callers then remove. Group 2 is everything after
        /// the original-order label up to the end of the remark; DownloadNewOrderII cuts it to 11
        /// characters.
        /// </summary>
        private Regex repairJava = new Regex("返修号(.*?)#.*?#原订单号:(.*)");
        private Regex repairJava1 = new Regex("售后返修换新服务单号(.*?)#.*?#原订单号:(.*)");
        /// <summary>
        /// Third remark format, with a full-width colon after the service-number label. Only
        /// DownloadNewOrderII tries it, and only after repairJava and repairJava1 have both failed.
        /// </summary>
        private Regex repairJava3 = new Regex("服务单号：(.*?)#.*?#原订单号:(.*)");
        /// <summary>
        /// Finds an eight-digit style number after one of two name prefixes, with at least one
        /// character between prefix and digits. Only one alternative can fill its group, so GetSkun
        /// reads group 1 and falls back to group 2 when group 1 is empty.
        /// </summary>
        private Regex skunPattern = new Regex("Selbevo/.+?(\\d{8})|norverex.+?(\\d{8})");
        private Regex colorPattern = new Regex("Selbevo/.+?\\d{8}(.*)|norverex.+?\\d{8}(.*)");
        /// <summary>
        /// Captures the refund table on the after-sales list page, up to the closing table and div
        /// tags.
        /// </summary>
        private Regex refundPattern = new Regex("<div class=\"tbl_box2\">(.*?)</table></div>");
        /// <summary>
        /// One refund row with nine cell groups. JDGetRefundOrder reads group 1 as the trade id, 4
        /// as the deal code, 5 as the model, 6 as the action, 7 as the return state and 8 as the
        /// time.
        /// </summary>
        private Regex refundinfoPattern = new Regex("<tr><td><p>(.*?)</p></td><td><p>(.+?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p.*?>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td></tr>");
        /// <summary>
        /// Five money groups from the totals block: goods total, freight, discount, balance and
        /// amount paid. GetOrderInfo copies them into Remark as text only; they do not affect
        /// totalCash.
        /// </summary>
        private Regex orderTotalPattern = new Regex("<ul><li><span>商品总金额：</span>￥(.+?)</li><li><span>.+?运费：</span>￥(.+?)</li><li><span>.+?优惠：</span>￥(.+?)</li><li><span>.+?余额：</span>￥(.+?)</li>.+?</ul><span class=.clr.>ad</span>.*?<div.+?>订单支付金额：<span.+?><b>￥(.+?)</b></span>");
        /// <summary>
        /// Status table body on the order detail page; statdetailPattern walks its rows.
        /// </summary>
        private Regex orderstatPattern = new Regex("<div class=\"mc tabcon\"><table.*?><tbody>(.*?)</tbody></table>");
        /// <summary>
        /// One status row. Group 1 is the time cell, which may not contain tags, and group 2 is the
        /// description cell. GetOrderStat scans these rows in page order and stops at the first one
        /// that looks delivered.
        /// </summary>
        private Regex statdetailPattern = new Regex("<tr><td>([^<>]*?)</td><td>(.*?)</td><td>[^<>]*?</td></tr>");
        /// <summary>
        /// Completed step of the progress bar. Groups 1 and 2 are the text before and after the
        /// line break; GetOrderStat joins them with a space to form the completion time.
        /// </summary>
        private Regex statcompletePattern = new Regex("<li class=\"tx2\">完成</li><li class=\"tx3\">(.*?)<br ->(.*?)</li>");
        /// <summary>
        /// Hidden input holding the order submit time. When it is found, GetOrderInfo replaces
        /// create_time with its value.
        /// </summary>
        private Regex orderCreateTime = new Regex("<input id=\"orderdatesubmit\" value=\"(.*?)\" type=\"hidden\" />");

        public void SaveOrder()
        {
        }

        public void Download()
        {
            // The scheduler-facing entry point; DownLoadOrder fixes the order of the import steps.
            DownLoadOrder();
        }

        /// <summary>
        /// 已完成发货
        /// </summary>
        /// <param name="OrderID"></param>
        public void Completed(string OrderID)
        {
            // Ships one e-shop order ID. OrderController.SendGood runs only when CheckOrderStat
            // says the mall order still waits for stock-out and is not cash on delivery. A
            // SendGood failure whose text mentions already out of storage or already shipped is
            // logged as a plain line, since the code's own comment counts it as a success. When
            // CheckOrderStat returns false, nothing is sent.
            Log("JDSOP发货程序开始:" + OrderID);
            if (CheckOrderStat(OrderID))
            {
                bool flb = false;
                string err = string.Empty;
                // SendGood returns true on success; on failure err holds the message that the
                // branches below test.
                flb = MyController.SendGood(OrderID, ref err);
                if (flb)
                {
                    Log("JDSOPOrder Completed(" + OrderID + ")执行成功!");
                }
                else
                {
                    //已经发货
                    if (err.Contains("已经出库") || err.Contains("已经发货"))
                    {

                        //已经发货,成功
                        Log("JDSOP发货出错(" + OrderID + ") 错误信息：" + err);
                    }
                    else
                    {
                        // Reached for every SendGood failure whose text has neither
                        // already-shipped phrase. If the mall still lists the order as waiting for
                        // stock-out and the header is still in status Y, ReCompleted picks it up
                        // again.
                        Log("JDSOP发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + err, "R");
                    }
                }
            }
            else
            {
                //已经发货
                Log("JDSOP发货状态:" + OrderID + "已经出库");
            }
            Log("JDSOP发货程序结束:" + OrderID);
        }

        /// <summary>
        /// 取消订單
        /// </summary>
        public void Cancel()
        {
        }

        public void Cancel(String orderid)
        {
        }

        /// <summary>
        /// 重新发货
        /// </summary>
        public void ReCompleted(string @or)
        {
            // Retries shipment for every mall order still waiting for stock-out. An order is
            // handled only when it was imported, so that GetGenedOrderID finds an e-shop ID, and
            // its header status is Y. Cash-on-delivery orders are never shipped here: a notice is
            // mailed once and ESEND is stamped so later runs stay silent. All other orders go
            // through Completed, which runs CheckOrderStat again before shipping.
            Log("重发订单开始");
            // The light list call is enough, because only deal_code of each returned order is read
            // below. With the WAIT_SELLER_STOCK_OUT state, the empty start and end strings are not
            // sent.
            List<Order> orders = DownLoadSearchOrdersII_DEALCODE("WAIT_SELLER_STOCK_OUT", "", "");
            foreach (Order order in orders)
            {
                // Maps the mall order number to the e-shop order ID under UNION_MALL_ID_Fater. An
                // empty result means the order was never imported, and it is skipped.
                string eshopOrderID = OrderManager.Instance.GetGenedOrderID(SELVONIXSetting.UNION_MALL_ID_Fater, order.deal_code);
                if (!string.IsNullOrEmpty(eshopOrderID))
                {
                    Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable header = OrderManager.Instance.GetDTOrderHeader(eshopOrderID);
                    // header.Count > 0 guards against an ID that has no header row; the status is
                    // compared after ToUpper, so a lower-case y also passes.
                    if (header.Count > 0 && header[0].Status.ToUpper() == "Y")
                    {
                        // The flag is trimmed and upper-cased before comparing, so Y with
                        // surrounding spaces or in lower case also counts as cash on delivery.
                        string codflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(eshopOrderID, "ORCOD");
                        if (codflag.Trim().ToUpper() == "Y")
                        {
                            string sendflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(eshopOrderID, "ESEND");
                            // An empty ESEND means no notice has been sent yet for this order.
                            if (string.IsNullOrEmpty(sendflag))
                            {
                                StringBuilder sbXML = new StringBuilder();
                                sbXML.AppendLine("<span>JDSOP货到付款订单未标记发货");
                                sbXML.AppendLine("</br>");
                                sbXML.AppendLine("JDSOP出错信息:货到付款订单未标记发货");
                                sbXML.AppendLine("</br>");
                                sbXML.AppendLine("订单号: " + eshopOrderID);
                                sbXML.AppendLine("</br>");
                                sbXML.AppendLine("JDSOP商城订单编号 " + order.deal_code);
                                sbXML.AppendLine("</br>");
                                sbXML.AppendLine("快递号 " + header[0].ExpressNo);
                                sbXML.AppendLine("</br>");
                                // ESEND is stamped with the current time before the mail goes out.
                                // A failing SendMail therefore still leaves the order marked, and
                                // later runs will not send the notice again.
                                OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "ESEND", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                // Recipients come from the mail roles F, T and C for
                                // UNION_MALL_ID_Fater, with one fixed delivery recipient appended
                                // to the copy list.
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C") + "delivery@mail.example;", "货到付款订单未标记发货", sbXML.ToString());
                            }
                            // Every cash-on-delivery order ends here, whether the notice was sent
                            // now or on an earlier run, so Completed never runs for it.
                            continue;
                        }
                        Debug.WriteLine("当前进度:" + order.deal_code);
                        // Each order has its own try block. An exception from one shipment is
                        // logged at level F with the full exception text, and the loop moves on.
                        try
                        {
                            Completed(eshopOrderID);
                        }
                        catch (Exception ex)
                        {
                            Log(eshopOrderID + "  :" + ex.ToString(), "F");
                        }
                    }
                }
            }
            Log("重发订单结束");
        }

        public void Refund()
        {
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
            GetOrderStat(OrderID);
        }

        public void Remark(string OrderID)
        {
            RemarkOrder(OrderID);
        }

        /// <summary>
        /// 更新订单完成日期
        /// </summary>
        public void DownloadEndTime()
        {
            // Back-fills the JDEND property with the mall completion time of finished orders
            // (state FINISHED_L) inside a fixed one-month window given as literal strings. Orders
            // whose end time is empty are skipped.
            List<Order> orders = DownLoadSearchOrdersII_DEALCODE("FINISHED_L", "2014-02-01 00:00:00", "2014-03-01 00:00:00");
            for (int i = 0; i < orders.Count; i++)
            {
                Order order = orders[i];
                if (!string.IsNullOrEmpty(order.end_time))
                {
                    // The two placeholder values, the text of DateTime.MinValue and of the Unix
                    // epoch, are replaced by a fixed time one second after the window start. Every
                    // JDEND written therefore lies inside the window.
                    if (order.end_time == "0001-01-01 00:00:00" || order.end_time == "1970-01-01 00:00:00")
                    {
                        order.end_time = "2014-02-01 00:00:01";
                    }
                    // One mall order can map to several e-shop orders; every non-empty ID among
                    // them gets the same JDEND value.
                    List<string> eshopOrders = MyController.GetEshopOrder(order.deal_code, SELVONIXSetting.UNION_MALL_ID_Fater);
                    foreach (string eshopOrderID in eshopOrders)
                    {
                        if (!string.IsNullOrEmpty(eshopOrderID))
                            OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "JDEND", order.end_time);
                    }
                }
            }
        }

        /// <summary>
        /// 更新父订单号
        /// </summary>
        public void DownloadParentOrderID()
        {
            // Each row of tmp_order supplies a mall order number in column oivalu. Rows are
            // handled one at a time, with a separate API call each.
            DataTable dt = DBClient.GetDBData("SELECT * FROM dbo.tmp_order", Tools.tiger13eshopconn).Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Order order = new Order();
                order.deal_code = dt.Rows[i]["oivalu"].ToString();
                // DownloadNewOrderII_stat fills only order_stat, order_stat_mark and ParentOrderID
                // on the same object. For each e-shop order, PARID and a process-log entry are
                // written only when a parent ID came back.
                order = DownloadNewOrderII_stat(order);
                if (!string.IsNullOrEmpty(order.ParentOrderID.Trim()))
                {
                    List<string> eshopOrders = MyController.GetEshopOrder(order.deal_code, SELVONIXSetting.UNION_MALL_ID_Fater);
                    foreach (string eshopOrderID in eshopOrders)
                    {
                        if (!string.IsNullOrEmpty(order.ParentOrderID.Trim()))
                        {
                            OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "PARID", order.ParentOrderID);
                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopOrderID, "订单父订单号:" + order.ParentOrderID, "系统拉单", "Y");
                            Debug.Print("订单父订单号:" + order.ParentOrderID);
                        }
                    }
                }
                Debug.Print("运行到:" + i.ToString());
            }
        }

        /// <summary>
        /// Lazy accessor: the first read creates the OrderController and later reads return the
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
        /// 下载订单
        /// </summary>
        private void DownLoadOrder()
        {
            // The steps run in a fixed order. First the regular import of new orders, then
            // shipment of mall-warehouse orders (JDStoreOrder), then rejection of returned
            // warehouse orders (JDStoreReturnOrder). The extra store-order import runs only when
            // the time check below passes.
            importOrder(false);
            JDStoreOrder();
            JDStoreReturnOrder();
            // Hour 23 and minute below 20: a call at 23:05 passes, while 23:20 and 22:59 do not.
            // The scheduler must therefore call Download inside that window for the store-order
            // import to happen.
            if (DateTime.Now.Hour == 23 && DateTime.Now.Minute < 20)
            {
                importOrder(true);
            }

        }

        #region  基于WebBrowser

        /// <summary>
        /// Returns full Order objects for every order waiting for stock-out. The list call asks for
        /// 100 orders per page; for each listed order the print data supplies the ship area and
        /// DownloadNewOrderII fills in the details. If the first list call fails, the error is
        /// mailed and the result comes from DownloadSearchOrders, which signs its own requests.
        /// </summary>
        public List<Order> DownLoadSearchOrdersII()
        {
            List<Order> li = new List<Order>();
            string methodname = SELVONIXSetting.Mothed.OrderList.Name;
            string optionalfields = "vender_id,order_id,pay_type,order_start_time";
            string orderstate = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pagesize = "100";
            // start_date and end_date are sent empty, so the query is not limited by time.
            string paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            // invokeApi writes the reply into outputapiJson through the ref argument.
            jdapi.invokeApi(url, ref outputapiJson, true);
            // Stays 1 when the first call fails or returns no orders, so the later-page loop does
            // not run.
            int totalpage = 1;

            // Any occurrence of error_response in the reply text counts as a failed call.
            if (outputapiJson.Contains("error_response") == false)
            {
                JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                if (Tools.Instance.Analysis(jo_order_search_response["code"].ToString()) == "0")
                {
                    JObject jo_order_search = (JObject)jo_order_search_response["order_search"];

                    // order_total is checked for an empty value and for "0" before parsing, so an
                    // empty result leaves the list empty without reading order_info_list.
                    if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                    {
                        // Integer division: an order_total of 250 gives 250/100+1 = 3 pages and 99
                        // gives 1; an exact multiple such as 200 also gives 3.
                        totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search["order_total"].ToString())) / 100 + 1;

                        JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                        for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                        {
                            Order order = new Order();
                            string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                            string pay_type = Tools.Instance.Analysis((string)ja_order_info_list[iw]["pay_type"]);
                           string order_start_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_start_time"]);

                            // The per-order print-data call writes into outputapiJson, replacing
                            // the list reply already parsed above; jo_order_search_response is
                            // reused the same way.
                            methodname = "360buy.order.print.data.get";
                            paramjson = "{\"order_id\":\"" + order_id + "\"}";
                            url = jdapi.GetUrlApi2(methodname, paramjson);
                            jdapi.invokeApi(url, ref outputapiJson, true);
                            if (outputapiJson.Contains("error_response") == false)
                            {
                                jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_printdata_response"]["order_printdata"];                                                       
                                // cky2_name holds the ship area; the 'LBP-' prefix and double
                                // quotes are removed. Example: a value of LBP-X becomes X.
                                string shiparea = ((object)jo_order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"","") ;

                                order.deal_code = order_id;
                                order.create_time = order_start_time;
                                // pay_time starts as the download time. DownloadNewOrderII
                                // replaces it with the payment-confirm time when the detail call
                                // succeeds.
                                order.pay_time = System.DateTime.Now.ToString();
                                // buyerRemark carries the pay type until DownloadNewOrderII
                                // overwrites it with the combined remark and pay-type text.
                                order.buyerRemark = pay_type;
                                order.shiparea = shiparea;
                                order = DownloadNewOrderII(order);

                                li.Add(order);
                            }
                            else
                            {
                                // A print-data error drops only this order: it is mailed and not
                                // added to li.
                                SendMail(outputapiJson);
                            }
                        }
                    }
                }

            }
            else
            {
                // Fallback: the error is mailed and the older signed list call is used instead.
                // totalpage is still 1 at this point, so no later pages are fetched after the
                // fallback.
                SendMail(outputapiJson);
                li = DownloadSearchOrders();
            }
            if (totalpage > 1)
            {
                // Pages 2 to totalpage repeat the same query with only the page number changed.
                for (int ip = 2; ip <= totalpage; ip++)
                {
                    methodname = SELVONIXSetting.Mothed.OrderList.Name;
                    page = ip.ToString();
                    paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";
                    url = jdapi.GetUrlApi2(methodname, paramjson);
                    jdapi.invokeApi(url, ref outputapiJson, true);
                    if (outputapiJson.Contains("error_response") == false)
                    {
                        JObject jo = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                        // A reply without order_search_response ends paging early, and orders
                        // already collected are kept.
                        if (jo == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
                        {
                            JObject jo_order_search = (JObject)jo["order_search"];

                            if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                            {

                                JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                                for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                                {
                                    Order order = new Order();
                                    string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                                    string pay_type = Tools.Instance.Analysis((string)ja_order_info_list[iw]["pay_type"]);
                                    string order_start_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_start_time"]);

                                    methodname = "360buy.order.print.data.get";
                                    paramjson = "{\"order_id\":\"" + order_id + "\"}";
                                    url = jdapi.GetUrlApi2(methodname, paramjson);
                                    jdapi.invokeApi(url, ref outputapiJson, true);
                                    if (outputapiJson.Contains("error_response") == false)
                                    {
                                        jo = (JObject)JObject.Parse(outputapiJson)["order_printdata_response"]["order_printdata"];
                                       string shiparea = ((object)jo["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");


                                        order.deal_code = order_id;
                                        order.create_time = order_start_time;
                                        order.pay_time = System.DateTime.Now.ToString();
                                        order.buyerRemark = pay_type;
                                        order.shiparea = shiparea;

                                        order = DownloadNewOrderII(order);
                                        li.Add(order);
                                    }
                                    else
                                    {
                                        SendMail(outputapiJson);
                                    }
                                }

                            }
                        }

                    }
                    else
                    {
                        SendMail(outputapiJson);
                        // An error on a later page replaces li with the DownloadSearchOrders
                        // result instead of adding to it, and the loop continues with the next
                        // page.
                        li = DownloadSearchOrders();
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 按订单日历查询
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="starttime"></param>
        /// <param name="enddate"></param>
        /// <returns></returns>
        public List<Order> DownLoadSearchOrdersII_DEALCODE(string stat="WAIT_SELLER_STOCK_OUT", string starttime="", string enddate="")
        {
            // Light list call for any state: each returned Order carries deal_code and end_time.
            // ReCompleted uses it for orders waiting for stock-out, and DownloadEndTime uses it
            // for finished orders in a date window.
            List<Order> li = new List<Order>();
            string methodname = SELVONIXSetting.Mothed.OrderList.Name;
            string optionalfields = "vender_id,order_id,pay_type,order_start_time,order_end_time,order_state,order_state_remark,parent_order_id";
            string orderstate = stat;
            string page = "1";
            string pagesize = "100";
            string paramjson = "";

            // Only WAIT_SELLER_STOCK_OUT ignores starttime and enddate and sends empty dates.
            // Every other state sends the given window, with the keys in a different order.
            if (stat == "WAIT_SELLER_STOCK_OUT")
                paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";
            else
                paramjson = "{\"start_date\":\"" + starttime + "\",\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);
            // Stays 1 unless the first reply has a non-zero order_total.
            int totalpage = 1;

            if (outputapiJson.Contains("error_response") == false)
            {
                JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                if (Tools.Instance.Analysis(jo_order_search_response["code"].ToString()) == "0")
                {
                    JObject jo_order_search = (JObject)jo_order_search_response["order_search"];

                    if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                    {
                        // Same page formula as the other list methods, order_total/100 + 1, so 150
                        // orders give 2 pages.
                        totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search["order_total"].ToString())) / 100 + 1;

                        JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                        for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                        {
                            Order order = new Order();
                            string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                            string pay_type = Tools.Instance.Analysis((string)ja_order_info_list[iw]["pay_type"]);
                            string order_start_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_start_time"]);
                            string order_end_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_end_time"]);
                            string parent_order_id=Tools.Instance.Analysis((string)ja_order_info_list[iw]["parent_order_id"]);
                            // Puts a space after the first ten characters, which are the date
                            // part. Example: a compact value shaped YYYY-MM-DDhh:mm:ss becomes
                            // YYYY-MM-DD hh:mm:ss. Replace removes every occurrence of those ten
                            // characters from the value before the space and date are put in
                            // front.
                            order_end_time = SystemFunction.Left(order_end_time, 10) + " " + order_end_time.Replace(SystemFunction.Left(order_end_time, 10), "");

                            order.end_time = order_end_time;

                            order.deal_code = order_id;
                            order.ParentOrderID = parent_order_id;
                            li.Add(order);
                        }
                    }
                }

            }
            else
            {
                // A failed first call is mailed and an empty list is returned, because totalpage
                // stays 1.
                SendMail(outputapiJson);
            }
            if (totalpage > 1)
            {
                // Later pages use the same state-dependent choice of parameters as the first call.
                for(int ip=2;ip<=totalpage;ip++)
                {
                    methodname = SELVONIXSetting.Mothed.OrderList.Name;
                    page = ip.ToString();
                    if (stat == "WAIT_SELLER_STOCK_OUT")
                        paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";
                    else
                        paramjson = "{\"start_date\":\"" + starttime + "\",\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\"}";

                    url = jdapi.GetUrlApi2(methodname, paramjson);
                    jdapi.invokeApi(url, ref outputapiJson, true);
                    if (outputapiJson.Contains("error_response") == false)
                    {
                        JObject jo = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                        // A missing order_search_response stops paging early and keeps what was
                        // already collected.
                        if (jo == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
                        {
                            JObject jo_order_search = (JObject)jo["order_search"];

                            if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                            {

                                JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                                for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                                {
                                    Order order = new Order();
                                    string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                                    string pay_type = Tools.Instance.Analysis((string)ja_order_info_list[iw]["pay_type"]);
                                    string order_start_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_start_time"]);
                                    string order_end_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_end_time"]);
                                    order_end_time = SystemFunction.Left(order_end_time, 10) + " " + order_end_time.Replace(SystemFunction.Left(order_end_time, 10), "");

                                    order.end_time = order_end_time;

                                    order.deal_code = order_id;
                                    li.Add(order);
                                }

                            }
                        }

                    }
                    else
                    {
                        SendMail(outputapiJson);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 按订单列表查询订单
        /// </summary>
        /// <returns></returns>
        public List<string> DownLoadOrdersList()
        {
            // Returns only mall order numbers, for three states at once: waiting for stock-out,
            // finished and cancelled. This lets importOrder both create new orders and cancel
            // local ones from one list. Each page request is retried up to five times with a
            // two-second wait between tries. A page whose final reply is still an error is mailed
            // and contributes nothing.
            List<string> li = new List<string>();
            string methodname = SELVONIXSetting.Mothed.OrderList.Name;
            string optionalfields = "vender_id,order_id,pay_type,order_start_time,store_order";
            // The state parameter is a comma-separated list of three states.
            string orderstate = "WAIT_SELLER_STOCK_OUT,FINISHED_L,TRADE_CANCELED";
            string page = "1";
            string pagesize = "100";
            string paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            int apitimes = 0;
            bool successflb = false;
            // Up to five tries. A try succeeds when the reply contains order_search_response at
            // all; any other reply, or an exception, counts as a failure. After five failures the
            // last reply is kept and handled by the error check below.
            while (successflb == false && apitimes < 5)
            {
                try
                {
                    jdapi.invokeApi(url, ref outputapiJson, true);
                    if (outputapiJson.Contains("order_search_response"))
                    {
                        successflb = true;
                    }
                    else
                    {

                        // Busy-waits two seconds while calling Application.DoEvents, so a WinForms
                        // host keeps processing its messages during the pause. The thread itself
                        // stays busy the whole time.
                        DateTime t = DateTime.Now.AddSeconds(2);
                        while (t.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        apitimes = apitimes + 1;
                    }
                }
                catch (Exception ex)
                {
                    DateTime t = DateTime.Now.AddSeconds(2);
                    while (t.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    apitimes = apitimes + 1;
                }
            }

            // totalpage is 1 unless the first successful reply reports a non-zero order_total.
            int totalpage = 1;
            // A reply that still contains error_response after the retries is mailed; nothing is
            // added and only one page is assumed.
            if (outputapiJson.Contains("error_response") == false)
            {
                JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                if (Tools.Instance.Analysis(jo_order_search_response["code"].ToString()) == "0")
                {
                    JObject jo_order_search = (JObject)jo_order_search_response["order_search"];

                    if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                    {
                        totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search["order_total"].ToString())) / 100 + 1;

                        JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                        for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                        {
                            string storeordernum = Tools.Instance.Analysis((string)ja_order_info_list[iw]["store_order"]);

                            string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                          
                                // Every order number is added whatever its state, so callers also
                                // see finished and cancelled orders.
                                li.Add(order_id);
                            
                        }


                    }
                }

            }
            else
            {
                SendMail(outputapiJson);
            }
            // Later pages use the same retry loop, with apitimes and successflb reset for each
            // page.
            if (totalpage > 1)
            {
                for (int pa = 2; pa <= totalpage; pa++)
                {
                    methodname = SELVONIXSetting.Mothed.OrderList.Name;
                    page = pa.ToString();
                    paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + orderstate + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";
                    url = jdapi.GetUrlApi2(methodname, paramjson);
                    apitimes = 0;
                    successflb = false;
                    while (successflb == false && apitimes < 5)
                    {
                        try
                        {
                            jdapi.invokeApi(url, ref outputapiJson, true);
                            if (outputapiJson.Contains("order_search_response"))
                            {
                                successflb = true;
                            }
                            else
                            {

                                DateTime t = DateTime.Now.AddSeconds(2);
                                while (t.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                apitimes = apitimes + 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            DateTime t = DateTime.Now.AddSeconds(2);
                            while (t.Ticks > DateTime.Now.Ticks)
                            {
                                Application.DoEvents();
                            }
                            apitimes = apitimes + 1;
                        }
                    }
                    if (outputapiJson.Contains("error_response") == false)
                    {
                        JObject jo = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                        if (jo == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
                        {
                            JObject jo_order_search = (JObject)jo["order_search"];

                            if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                            {
                                // totalpage is recomputed from every later reply, so the loop
                                // bound follows the latest order_total the API reports.
                                totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search["order_total"].ToString())) / 100 + 1;

                                JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                                for (int ii = 0; ii < ja_order_info_list.Count; ii++)
                                {
                                    string storeordernum = Tools.Instance.Analysis((string)ja_order_info_list[ii]["store_order"]);

                                    string order_id = Tools.Instance.Analysis((string)ja_order_info_list[ii]["order_id"]);

                                    li.Add(order_id);
                                                            
                                    
                                }

                            }
                        }

                    }
                    else
                    {
                        SendMail(outputapiJson);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// Lists orders in the states waiting for receipt confirmation or finished, created within
        /// a three-day window. It returns the numbers of those with a non-empty store_order.
        /// importOrder calls it when its type argument is true.
        /// </summary>
        public List<string> DownLoadOrdersList_store(string order_state = "WAIT_SELLER_STOCK_OUT")
        {
            List<string> li = new List<string>();
            string methodname = SELVONIXSetting.Mothed.OrderList.Name;
            string optionalfields = "vender_id,order_id,pay_type,order_start_time,store_order";
            order_state = "WAIT_GOODS_RECEIVE_CONFIRM,FINISHED_L";
            string page = "1";
            string pagesize = "100";
           
            // The window runs from midnight two days ago to midnight tomorrow. Example: a run at
            // 15:00 on day D asks for D-2 00:00:00 to D+1 00:00:00, which covers today, yesterday
            // and the day before.
            DateTime t = System.DateTime.Now;
            t = t.AddDays(-2);

            string startdate = t.ToString("yyyy-MM-dd 00:00:00");

            t = System.DateTime.Now;
            t = t.AddDays(1);

            string enddate = t.ToString("yyyy-MM-dd 00:00:00");

            // Unlike the other list calls, this one fills both start_date and end_date.
            string paramjson = "{\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"" + startdate + "\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            int apitimes = 0;
            bool successflb = false;
            while (successflb == false && apitimes < 5)
            {
                try
                {
                    jdapi.invokeApi(url, ref outputapiJson, true);
                    if (outputapiJson.Contains("order_search_response"))
                    {
                        successflb = true;
                    }
                    else
                    {
                        t = DateTime.Now;
                        DateTime waitUntil = t.AddSeconds(2);
                        while (waitUntil.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        apitimes = apitimes + 1;
                    }
                }
                catch (Exception ex)
                {
                    t = DateTime.Now;
                     DateTime waitUntil = t.AddSeconds(2);
                    while (waitUntil.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    apitimes = apitimes + 1;
                }
            }

            int totalpage = 1;
            if (outputapiJson.Contains("error_response") == false)
            {
                JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                if (Tools.Instance.Analysis(jo_order_search_response["code"].ToString()) == "0")
                {
                    JObject jo_order_search = (JObject)jo_order_search_response["order_search"];

                    if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                    {
                        totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search["order_total"].ToString())) / 100 + 1;

                        JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                        for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                        {
                            string storeordernum = Tools.Instance.Analysis((string)ja_order_info_list[iw]["store_order"]);

                            string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                            // Only orders whose store_order is non-empty after Analysis are kept;
                            // the comment in DownloadNewOrderII marks that field as warehouse
                            // delivery.
                            if (!string.IsNullOrEmpty(storeordernum.Trim())) li.Add(order_id);
                            
                        }


                    }
                }

            }
            else
            {
                SendMail(outputapiJson);
            }
            if (totalpage > 1)
            {
                // Later pages repeat the same window and retry logic, and totalpage is recomputed
                // from each reply.
                for (int pa = 2; pa <= totalpage; pa++)
                {
                    methodname = SELVONIXSetting.Mothed.OrderList.Name;
                    page = pa.ToString();
                    paramjson = "{\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"" + startdate + "\"}";
                    url = jdapi.GetUrlApi2(methodname, paramjson);
                    apitimes = 0;
                    successflb = false;
                    while (successflb == false && apitimes < 5)
                    {
                        try
                        {
                            jdapi.invokeApi(url, ref outputapiJson, true);
                            if (outputapiJson.Contains("order_search_response"))
                            {
                                successflb = true;
                            }
                            else
                            {
                                t = DateTime.Now;
                                DateTime waitUntil = t.AddSeconds(2);
                                while (waitUntil.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                apitimes = apitimes + 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            t = DateTime.Now;
                            DateTime waitUntil = t.AddSeconds(2);
                            while (waitUntil.Ticks > DateTime.Now.Ticks)
                            {
                                Application.DoEvents();
                            }
                            apitimes = apitimes + 1;
                        }
                    }
                    if (outputapiJson.Contains("error_response") == false)
                    {
                        JObject jo = (JObject)JObject.Parse(outputapiJson)["order_search_response"];
                        if (jo == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
                        {
                            JObject jo_order_search = (JObject)jo["order_search"];

                            if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                            {
                                totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search["order_total"].ToString())) / 100 + 1;

                                JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                                for (int ii = 0; ii < ja_order_info_list.Count; ii++)
                                {
                                    string storeordernum = Tools.Instance.Analysis((string)ja_order_info_list[ii]["store_order"]);

                                    string order_id = Tools.Instance.Analysis((string)ja_order_info_list[ii]["order_id"]);
                                    if (!string.IsNullOrEmpty(storeordernum.Trim())) li.Add(order_id);

                                }

                            }
                        }

                    }
                    else
                    {
                        SendMail(outputapiJson);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 下载订单详细
        /// </summary>
        public Order DownLoadOrderDetail(string dealcode)
        {

            // Builds a full Order for one mall order number. The print-data call is retried up to
            // five times; its cky2_name gives the ship area and DownloadNewOrderII fills in
            // everything else. On an error reply the error is mailed and an Order with only
            // deal_code and genOrderError is returned. If parsing or DownloadNewOrderII throws,
            // the result is null.
            Order order = new Order();
            string orderid = dealcode;
            order.deal_code = dealcode;
            string outputapiJson = "";


            SELVONIXAPI jdapi = new SELVONIXAPI();

            string methodname = "360buy.order.print.data.get";
            string paramjson = "{\"order_id\":\"" + orderid + "\"}";
            string url = jdapi.GetUrlApi2(methodname, paramjson);

            int apitimes = 0;
            bool successflb = false;
            // A try succeeds when the reply contains order_printdata_response. Failures and
            // exceptions wait two seconds with message pumping before the next of at most five
            // tries.
            while (successflb == false && apitimes < 5)
            {
                try
                {
                    jdapi.invokeApi(url, ref outputapiJson, true);
                    // The success test looks only for the response key, so an error reply that
                    // carries this key still ends the retries.
                    if (outputapiJson.Contains("order_printdata_response"))
                    {
                        successflb = true;
                    }
                    else
                    {

                        DateTime t = DateTime.Now.AddSeconds(2);
                        while (t.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        apitimes = apitimes + 1;
                    }
                }
                catch (Exception ex)
                {
                    DateTime t = DateTime.Now.AddSeconds(2);
                    while (t.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    apitimes = apitimes + 1;
                }
            }

            // After the loop, error_response decides between the detail path and the error path,
            // whatever the retry count reached.
            if (outputapiJson.Contains("error_response") == false)
            {
                try
                {
                    // The print data is first turned into text; only when that text is non-empty
                    // is it read as an object for cky2_name. Both branches end in
                    // DownloadNewOrderII, so empty print data only leaves shiparea unset.
                    string printdata = ((object)JObject.Parse(outputapiJson)["order_printdata_response"]["order_printdata"]).ToString();
                    if (!string.IsNullOrEmpty(printdata))
                    {
                        JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_printdata_response"]["order_printdata"];
                       string shiparea = ((object)jo_order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");
                        order.shiparea = shiparea;
                        order = DownloadNewOrderII(order);
                    }
                    else
                        order = DownloadNewOrderII(order);
                }
                catch (Exception ex)
                {
                    // Any exception from the JSON parsing or from DownloadNewOrderII makes the
                    // result null, so callers must test for null before reading fields.
                    order = null;
                }

            }
            else
            {
                //发送邮件
                SendMail(outputapiJson);

                // The message says the order may be locked. It contains neither SKUERROR nor the
                // amount-error text, so callers that branch on those words treat it as a generic
                // API failure.
                order.genOrderError = "订单可能被锁定";
            }



            return order;
        }
        #endregion
        #region  基于API的处理
        /// <summary>
        /// 按条件查询订单
        /// </summary>
        /// <returns>订单集合</returns>
        private List<Order> DownloadSearchOrders()
        {
            // Older list path that signs its requests itself instead of using GetUrlApi2. It lists
            // orders waiting for stock-out, reads each order's ship area from its print data and
            // fills in details with DownloadNewOrder. DownLoadSearchOrdersII uses it as a
            // fallback.
            List<Order> li = new List<Order>();
            string httpsUrl = "http://gw.shop.360buy.com/routerjson?";
            string timestamp = SELVONIXAPI.GetTimeStamp();
            string methodname = "360buy.order.fast.search";
            string optionalfields = "vender_id,order_id,pay_type,order_start_time,";
            string sign = string.Empty;
            string vender_id = SELVONIXSetting.venderID.ToString();
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pagesize = "100";
            string paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";

            // The MD5 sign input is App_Key, then each parameter name followed by its value in the
            // order of the names (the JSON parameter, method, timestamp, v, vender_id), then
            // App_Key again. Every hand-signed router call in this class uses this same layout.
            sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + "360buy_param_json" + paramjson + "method" + methodname + "timestamp" + timestamp + "v1.0vender_id" + SELVONIXSetting.venderID.ToString() + SELVONIXSetting.App_Key);
            string url = httpsUrl + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + methodname + "&vender_id=" + SELVONIXSetting.venderID.ToString() + "&360buy_param_json=" + paramjson;

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);


            // This path reads the order list from order_search_offline_response.
            JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_search_offline_response"];

            int totalpage = 1;

            if (Tools.Instance.Analysis(jo_order_search_response["code"].ToString()) == "0")
            {
                JObject jo_order_search = (JObject)jo_order_search_response["order_search"];

                if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                {
                    totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search["order_total"].ToString())) / 100 + 1;

                    JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                    for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                    {
                        Order order = new Order();
                        string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                        string pay_type = Tools.Instance.Analysis((string)ja_order_info_list[iw]["pay_type"]);
                        string order_start_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_start_time"]);

                        methodname = "360buy.order.print.data.get";
                        paramjson = "{\"order_id\":\"" + order_id + "\"}";
                        // A new timestamp, and so a new sign, is made for every request, because
                        // the sign covers the timestamp.
                        timestamp = SELVONIXAPI.GetTimeStamp();
                        sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + "360buy_param_json" + paramjson + "method" + methodname + "timestamp" + timestamp + "v1.0vender_id" + SELVONIXSetting.venderID.ToString() + SELVONIXSetting.App_Key);
                        url = httpsUrl + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + methodname + "&vender_id=" + SELVONIXSetting.venderID.ToString() + "&360buy_param_json=" + paramjson;
                        jdapi.invokeApi(url, ref outputapiJson, true);
                        if (outputapiJson.Contains("error_response"))
                        {
                            SendMail(outputapiJson);
                            // continue drops only this order; the rest of the page is still
                            // processed.
                            continue;
                        }

                        jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_printdata_response"]["order_printdata"];
                       string shiparea = ((object)jo_order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");


                        order.deal_code = order_id;
                        order.create_time = order_start_time;
                        order.pay_time = System.DateTime.Now.ToString();
                        order.buyerRemark = pay_type;
                        order.shiparea = shiparea;

                        // On this path DownloadNewOrder, not DownloadNewOrderII, fills in the
                        // details, with its own pricing rules.
                        order = DownloadNewOrder(order);

                        li.Add(order);
                    }

                }
            }
            if (totalpage > 1)
            {
                for (int ip = 2; ip <= totalpage; ip++)
                {
                    timestamp = SELVONIXAPI.GetTimeStamp();
                    sign = string.Empty;
                    httpsUrl = "http://gw.shop.360buy.com/routerjson?";
                    methodname = "360buy.order.fast.search";
                    page = ip.ToString();
                    paramjson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalfields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_date\":\"\"}";
                    sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + "360buy_param_json" + paramjson + "method" + methodname + "timestamp" + timestamp + "v1.0vender_id" + SELVONIXSetting.venderID.ToString() + SELVONIXSetting.App_Key);
                    url = httpsUrl + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + methodname + "&vender_id=" + SELVONIXSetting.venderID.ToString() + "&360buy_param_json=" + paramjson;

                    outputapiJson = string.Empty;
                    jdapi.invokeApi(url, ref outputapiJson, true);


                    jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_search_offline_response"];

                    if (Tools.Instance.Analysis(jo_order_search_response["code"].ToString()) == "0")
                    {
                        JObject jo_order_search = (JObject)jo_order_search_response["order_search"];

                        if (Tools.Instance.Analysis(jo_order_search["order_total"].ToString()) != string.Empty && jo_order_search["order_total"].ToString() != "0")
                        {
                            JArray ja_order_info_list = (JArray)jo_order_search["order_info_list"];
                            for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                            {
                                Order order = new Order();
                                string order_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_id"]);
                                string pay_type = Tools.Instance.Analysis((string)ja_order_info_list[iw]["pay_type"]);
                                string order_start_time = Tools.Instance.Analysis((string)ja_order_info_list[iw]["order_start_time"]);

                                methodname = "360buy.order.print.data.get";
                                paramjson = "{\"order_id\":\"" + order_id + "\"}";
                                timestamp = SELVONIXAPI.GetTimeStamp();
                                sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + "360buy_param_json" + paramjson + "method" + methodname + "timestamp" + timestamp + "v1.0vender_id" + SELVONIXSetting.venderID.ToString() + SELVONIXSetting.App_Key);
                                url = httpsUrl + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + methodname + "&vender_id=" + SELVONIXSetting.venderID.ToString() + "&360buy_param_json=" + paramjson;
                                jdapi.invokeApi(url, ref outputapiJson, true);
                                if (outputapiJson.Contains("error_response"))
                                {
                                    SendMail(outputapiJson);
                                    continue;
                                }

                                jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_printdata_response"]["order_printdata"];
                               string shiparea = ((object)jo_order_search_response["cky2_name"]).ToString().Replace("LBP-", "").Replace("\"", "");


                                order.deal_code = order_id;
                                order.create_time = order_start_time;
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = pay_type;
                                order.shiparea = shiparea;
                                order = DownloadNewOrder(order);

                                li.Add(order);
                            }
                        }
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 送货出库
        /// </summary>
        /// <param name="jdid"></param>
        private void JDSendOutNew(string jdid)
        {
            // Marks a mall order as out of storage with fixed values: logistics_id 0, one package,
            // send_type 1, trade_no equal to the order number and an empty waybill. An error reply
            // that does not say the order is already out of storage is mailed. The same request is
            // then repeated through JDSendOutI with a hand-made sign. A reply saying the order is
            // already out counts as success.
            string methodname = "360buy.order.lbp.outstorage";
            string paramjson = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + jdid + "\",\"waybill\":\"\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);

            if ((outputapiJson.Contains("error_response") && !outputapiJson.Contains("订单已经出库")))
            {
                SendMail(outputapiJson);

                JDSendOutI(jdid);

            }
        }

        public void JDGENExpress()
        {

            string methodname = "360buy.delivery.logistics.get";
            string paramjson = "";
            SELVONIXAPI jdapi = new SELVONIXAPI();
            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);

        }

        public void getreturnlist()
        {
            List<Order> li = new List<Order>();
            string methodname = "360buy.after.search";
            string optionalfields = "vender_id,order_id,pay_type,order_start_time";
            string orderstate = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pagesize = "10";
            string paramjson = "{\"select_fields\":\"\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);

        }

        /// <summary>
        /// 检测发货订单状态
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public bool CheckOrderStat(string orderid)
        {
            // Decides whether Completed may ship. The result starts true and turns false in four
            // cases. The mall state is neither WAIT_SELLER_STOCK_OUT nor LOCKED, meaning already
            // shipped. The state is LOCKED, and a warning mail goes out. The query fails and the
            // order is a return or has no mall number. The ORCOD property is set. A failed query
            // for any other order, or a reply code other than "0", leaves the result true.
            Log("JDSOP开始检测是否已发货:" + orderid);
            bool flb = true;

            string jdid = string.Empty;
            // CREFE holds the mall order number for this e-shop order. Without that row, jdid
            // stays empty and the query is sent with an empty order_id; if the reply is then an
            // error, the empty jdid makes the result false.
            Tiger.EShop.Entity.OrderDS.OrderPropertyRow oprow = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
            if (oprow != null)
            {
                jdid = oprow.Value.Trim();
            }
            string methodname = "360buy.order.get";
            string paramjson = "{\"order_id\":\"" + jdid + "\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);

            // In the error branch, a failed query blocks shipment only for returns (GIO in the
            // mall number or RGIO in the e-shop number) or when no CREFE was found. For other
            // orders the result stays true and Completed goes on to SendGood.
            if (outputapiJson.Contains("error_response") == false)
            {
                JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_get_response"];
                if (Tools.Instance.Analysis(jo_order_search_response["code"].ToString()) == "0")
                {
                    JObject orderinfo = (JObject)jo_order_search_response["order"]["orderInfo"];
                    // Analysis is applied to order_state before comparing. Any state other than
                    // these two is taken as already shipped, so no second shipment is sent.
                    if (Tools.Instance.Analysis(orderinfo["order_state"].ToString()) != "WAIT_SELLER_STOCK_OUT" && Tools.Instance.Analysis(orderinfo["order_state"].ToString()) != "LOCKED")
                    {
                        //订单以发货
                        Log("JDSOP已经执行过发货:" + orderid);
                        flb = false;
                    }
                    else if(Tools.Instance.Analysis(orderinfo["order_state"].ToString()) == "LOCKED")
                    {
                        // A locked order is refused. The mail text warns that goods may already
                        // have left while the mall shows the order as locked, and carries the
                        // machine and user names so staff can stop the parcel.
                        flb = false;
                        //锁定单提示後台工作人員
                        StringBuilder sbXML = new StringBuilder();
                        sbXML.AppendLine("<span>京东JDSOP发货出现锁定单,已经发货:");
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("出错信息:警告,货物已经发货,但是京东SOP后台订单为锁定单!发货同事必需馬上跟進抽起货物! 避免公司損失及跟進后回覆京東同事");
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("详细参数: ");
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("商城订单编号= " + jdid);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("其他参数: " + orderid);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作人:" + System.Environment.UserName);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作机号:" + System.Environment.MachineName);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("</span>");

                        string subject = "警告! 發貨同事馬上抽起以下京東訂單" + orderid + "包裹,  货物已经发货,但是京东SOP后台订单为锁定单!";

                        // Copy list: the C role plus two fixed recipients.
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C")+ "delivery@mail.example;service@mail.example;", subject, sbXML.ToString());
                    }
                }

            }
            else
            {
                //如是是退单,或订单返回的为空
                if (jdid.Contains("GIO") || orderid.Contains("RGIO")||string.IsNullOrEmpty(jdid))
                    flb = false;
            }

            // Checked after the API result and overriding it: any non-empty ORCOD value blocks
            // shipment, whatever the mall state.
            string codflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(orderid, "ORCOD");

            if (!string.IsNullOrEmpty(codflag))
            {
                Log("货到付款单不执行发货:" + codflag);
                flb = false;
            }

            return flb;
        }

        private void JDSendOutI(string jdid)
        {

            // Hand-signed repeat of the out-of-storage request from JDSendOutNew, with the same
            // fixed parameters and the same sign layout as DownloadSearchOrders.
            string httpsUrl = "http://gw.shop.360buy.com/routerjson?";
            string timestamp = SELVONIXAPI.GetTimeStamp();
            string methodname = "360buy.order.lbp.outstorage";
            string sign = string.Empty;
            string vender_id = SELVONIXSetting.venderID.ToString();
            string paramjson = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + jdid + "\",\"waybill\":\"\"}";

            sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + "360buy_param_json" + paramjson + "method" + methodname + "timestamp" + timestamp + "v1.0vender_id" + SELVONIXSetting.venderID.ToString() + SELVONIXSetting.App_Key);
            string url = httpsUrl + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + methodname + "&vender_id=" + SELVONIXSetting.venderID.ToString() + "&360buy_param_json=" + paramjson;

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);

        }
        /// <summary>
        /// 查询订单信息
        /// </summary>
        /// <returns></returns>
        private List<Order> DownLoadSearchOrder()
        {
            // Order search through a SOAP service proxy instead of the router API. Orders waiting
            // for stock-out are requested page by page. Each becomes an Order with net item prices
            // and placeholder contact numbers, and its address is split into province and city by
            // UMOrderBLL.
            UnionMallSync.JDOrderSearch.OrderSearchServiceImplService jdorderparmas = new UnionMallSync.JDOrderSearch.OrderSearchServiceImplService();
            UnionMallSync.JDOrderSearch.apiOrderQueryDetail jdorder = new UnionMallSync.JDOrderSearch.apiOrderQueryDetail();

            string sign = string.Empty;
            string timestamp = string.Empty;
            Random ran = new Random();
            // The timestamp argument is a random integer, not a time. The sign is the MD5 of
            // App_Key, vender id, that value and App_Key, and the same pair is reused for every
            // page.
            timestamp = ran.Next().ToString();
            sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + SELVONIXSetting.venderID.ToString() + timestamp + SELVONIXSetting.App_Key);
            long venderId = SELVONIXSetting.venderID;
            string optionalFields = string.Empty;
            string orderFlag = string.Empty;
            string orderState = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pagesize = "10";
            string selectFields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";

            // The first call only supplies orderTotal and the success flag; page 1 is requested
            // again inside the loop.
            jdorder = jdorderparmas.searchOrderInfo(sign, timestamp, venderId, optionalFields, orderFlag, orderState, page, pagesize, selectFields);


            List<Order> li = new List<Order>();
            if (jdorder.apiResult.success)
            {
                // Page count is orderTotal / 20 + 1 with integer division, so 45 orders give 3
                // pages.
                int totalpage = jdorder.orderTotal / 20 + 1;
                for (int p = 1; p <= totalpage; p++)
                {
                    page = p.ToString();
                    jdorder = jdorderparmas.searchOrderInfo(sign, timestamp, venderId, optionalFields, orderFlag, orderState, page, pagesize, selectFields);
                    if (jdorder.apiResult.success)
                    {
                        UnionMallSync.JDOrderSearch.order[] orders = jdorder.orders;

                        foreach (UnionMallSync.JDOrderSearch.order item in orders)
                        {

                            Order order = new Order();
                            string orderId = item.orderId;
                            string payType = item.payType;
                            string orderStartTime = item.orderStartTime;
                            string consigneeName = string.Empty;
                            string consigneePhone = string.Empty;
                            // Phone, mobile and postcode are fixed digit strings, not service
                            // data, and consigneeDistrict stays empty.
                            string consigneeTel = "00000000";
                            string consigneeMobilePhone = "0000000000000";
                            string consigneeEmail = string.Empty;
                            StringBuilder sbXML = new StringBuilder();
                            string consigneePostcode = "000000";

                            string orderSellerPrice = string.Empty;
                            string freightPrice = string.Empty;
                            string consigneeProvice = string.Empty;
                            string consigneeCity = string.Empty;
                            string consigneeDistrict = string.Empty;
                            string consigneeAddress = string.Empty;
                            string orderOriginalAmount = string.Empty;

                            consigneeName = item.consigneeInfo.userName;
                            consigneeAddress = item.consigneeInfo.userAddress;
                            // Province and city come from the free-text address through
                            // UMOrderBLL; the district is not derived.
                            consigneeProvice = UnionMallBll.UMOrderBLL.Instance.GetProvName(consigneeAddress);
                            consigneeCity = UnionMallBll.UMOrderBLL.Instance.GetCityName(consigneeAddress, consigneeProvice);
                            decimal cuponfee = 0;
                            foreach (UnionMallSync.JDOrderSearch.ware item1 in item.wareInfos)
                            {
                                string wareId = item1.wareId;
                                string wareName = item1.wareName;
                                decimal jdPrice = decimal.Parse(item1.jdPrice);
                                // The service gives the discount per line, and dividing by the
                                // quantity gives a per-unit value. Example: price 50, discount 6,
                                // quantity 3 gives a unit discount of 2 and a unit price of 48,
                                // and the line adds 144 to cuponfee.
                                decimal wareDiscountFee = decimal.Parse(item1.wareDiscountFee) / int.Parse(item1.wareTotal);
                                int wareTotal = int.Parse(item1.wareTotal);
                                cuponfee += wareTotal * (jdPrice - wareDiscountFee);
                                string outid = string.Empty;
                                decimal cost = 0;
                                outid = item1.skuOutId;
                                if (string.IsNullOrEmpty(outid))
                                    order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + wareId;

                                order.item_list.Add(new OrderItem(outid, cost, jdPrice - wareDiscountFee, wareTotal, wareName, wareId));

                                sbXML.AppendLine("</br> 商品名称 " + wareName + "</br> 商品价格 " + jdPrice + "</br> 优惠金额 " + wareDiscountFee + "</br> 商品数量 " + wareTotal);
                            }
                            sbXML.AppendLine("</br> 商品总金额： " + item.wareTotalPrice + "</br> 运费：" + item.freightPrice + "</br> 优惠：" + item.totalDiscountFee + "</br> 订单支付金额：" + item.payment);
                            sbXML.AppendLine("</br> 收货地址：" + consigneeAddress);
                            order.deal_code = orderId;
                            order.create_time = orderStartTime;
                            order.pay_time = System.DateTime.Now.ToString();
                            order.buyerRemark = payType;

                            // consigneeMobilePhone holds the non-empty placeholder, so buyer_uin
                            // is built from it.
                            if (!string.IsNullOrEmpty(consigneeMobilePhone))
                            {
                                order.buyer_uin = consigneeMobilePhone + "@e-shop.example";
                            }
                            else
                            {
                                order.buyer_uin = "jdwomen@mail.example";
                            }
                            // The payment description is a fixed bank-transfer text for every
                            // order on this path.
                            order.dealPayTypeDesc = "工商银行银行转账";
                            order.buyer_name = consigneeName;
                            order.receive_name = consigneeName;
                            order.receive_tel = consigneeTel;
                            order.receive_mobile = consigneeMobilePhone;
                            order.freight = 0;
                            order.city = consigneeCity;
                            order.district = consigneeDistrict;
                            order.province = consigneeProvice;
                            order.receive_addr = consigneeAddress;
                            order.receive_postcode = consigneePostcode;
                            order.Remark = sbXML.ToString();
                            order.totalCash = cuponfee;

                            // repairPattern applied to the buyer remark fills rtnID for return
                            // orders.
                            Match match = repairPattern.Match(item.buyerOrderRemark, 0);
                            if (match.Success)
                            {
                                order.rtnID = match.Groups[1].Value;
                            }
                            li.Add(order);
                        }
                    }

                }
            }
            return li;
        }


        /// <summary>
        /// Single-order form of the SOAP lookup. It fills the given Order in place and also returns
        /// it. Only orders[0] is read, and MallOrderStatus is set from the order state. Any
        /// exception inside the try, such as an empty orders array or a non-numeric price, is
        /// swallowed. The order then comes back with whatever fields were set before the failure.
        /// </summary>
        private Order DownloadSearchOrderID(Order order)
        {
            UnionMallSync.JDOrderSearch.OrderSearchServiceImplService jdorderparmas = new UnionMallSync.JDOrderSearch.OrderSearchServiceImplService();
            UnionMallSync.JDOrderSearch.apiOrderQueryDetail jdorder = new UnionMallSync.JDOrderSearch.apiOrderQueryDetail();

            string sign = string.Empty;
            string timestamp = string.Empty;
            Random ran = new Random();
            timestamp = ran.Next().ToString();
            sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + SELVONIXSetting.venderID.ToString() + timestamp + SELVONIXSetting.App_Key);
            long venderId = SELVONIXSetting.venderID;
            string selectFields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";

            // The sign and timestamp follow the same random-number scheme as DownLoadSearchOrder.
            jdorder = jdorderparmas.searchOrderInfoByOrderId(sign, timestamp, venderId, order.deal_code, selectFields);
            Order order1 = order;
            try
            {
                if (jdorder.apiResult.success)
                {

                    UnionMallSync.JDOrderSearch.order item = jdorder.orders[0];

                    string orderId = item.orderId;
                    string payType = item.payType;
                    string orderStartTime = item.orderStartTime;
                    string consigneeName = string.Empty;
                    string consigneePhone = string.Empty;
                    string consigneeTel = "00000000";
                    string consigneeMobilePhone = "0000000000000";
                    string consigneeEmail = string.Empty;
                    StringBuilder sbXML = new StringBuilder();
                    string consigneePostcode = "000000";

                    string orderSellerPrice = string.Empty;
                    string freightPrice = string.Empty;
                    string consigneeProvice = string.Empty;
                    string consigneeCity = string.Empty;
                    string consigneeDistrict = string.Empty;
                    string consigneeAddress = string.Empty;
                    string orderOriginalAmount = string.Empty;
                    string orderState = string.Empty;

                    // A null consigneeInfo gives an empty name and address; province and city are
                    // then looked up from the empty address.
                    consigneeName = item.consigneeInfo == null ? string.Empty : item.consigneeInfo.userName;
                    consigneeAddress = item.consigneeInfo == null ? string.Empty : item.consigneeInfo.userAddress;
                    orderState = item.orderState;                  //订单状态
                    consigneeProvice = UnionMallBll.UMOrderBLL.Instance.GetProvName(consigneeAddress);
                    consigneeCity = UnionMallBll.UMOrderBLL.Instance.GetCityName(consigneeAddress, consigneeProvice);
                    decimal cuponfee = 0;
                    decimal totalwarediscount = 0;
                    foreach (UnionMallSync.JDOrderSearch.ware item1 in item.wareInfos)
                    {
                        string wareId = item1.wareId;
                        string wareName = item1.wareName;
                        decimal jdPrice = decimal.Parse(item1.jdPrice);
                        // Per-unit discount, as in DownLoadSearchOrder: a line discount of 10 on
                        // quantity 4 gives 2.5 per unit.
                        decimal wareDiscountFee = decimal.Parse(item1.wareDiscountFee) / int.Parse(item1.wareTotal);
                        totalwarediscount = totalwarediscount + wareDiscountFee;
                        int wareTotal = int.Parse(item1.wareTotal);
                        cuponfee += wareTotal * (jdPrice - wareDiscountFee);
                        string outid = string.Empty;
                        decimal cost = 0;
                        outid = item1.skuOutId;
                        if (string.IsNullOrEmpty(outid))
                            order1.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + wareId;

                        order1.item_list.Add(new OrderItem(outid, cost, jdPrice - wareDiscountFee, wareTotal, wareName, wareId));

                        sbXML.AppendLine("</br> 商品名称 " + wareName + "</br> 商品价格 " + jdPrice + "</br> 优惠金额 " + wareDiscountFee + "</br> 商品数量 " + wareTotal);
                    }
                    sbXML.AppendLine("</br> 商品总金额： " + item.wareTotalPrice + "</br> 运费：" + item.freightPrice + "</br> 优惠：" + item.totalDiscountFee + "</br> 订单支付金额：" + item.payment);
                    sbXML.AppendLine("</br> 收货地址：" + consigneeAddress);
                    order1.deal_code = orderId;
                    order1.create_time = orderStartTime;
                    order1.pay_time = System.DateTime.Now.ToString();
                    order1.buyerRemark = payType;
                    order1.MallOrderStatus = orderState;

                    if (!string.IsNullOrEmpty(consigneeMobilePhone))
                    {
                        order1.buyer_uin = consigneeMobilePhone + "@e-shop.example";
                    }
                    else
                    {
                        order1.buyer_uin = "jdwomen@mail.example";
                    }
                    order1.dealPayTypeDesc = "工商银行银行转账";
                    order1.buyer_name = consigneeName;
                    order1.receive_name = consigneeName;
                    order1.receive_tel = consigneeTel;
                    order1.receive_mobile = consigneeMobilePhone;
                    order1.freight = 0;
                    order1.city = consigneeCity;
                    order1.district = consigneeDistrict;
                    order1.province = consigneeProvice;
                    order1.receive_addr = consigneeAddress;
                    order1.receive_postcode = consigneePostcode;
                    order1.Remark = sbXML.ToString();
                    Match match = repairPattern.Match(item.buyerOrderRemark, 0);
                    if (match.Success)
                    {
                        order1.rtnID = match.Groups[1].Value;
                    }
                    order1.totalCash = cuponfee;


                }
            }
            catch
            {
            }

            return order1;
        }

        /// <summary>
        /// 新的获得订单详情接口,替代searchOrderInfoByOrderId
        /// </summary>
        /// <param name="iorder"></param>
        /// <returns></returns>
        public Order DownloadNewOrder(Order iorder)
        {
            // Fills and returns the same Order from the new order-detail call, asking only for
            // orders in WAIT_SELLER_STOCK_OUT. For each item, the first coupon with a matching
            // sku_id gives the line discount, spread evenly over the quantity. For exchange orders
            // (rtnID set), totalCash is the sum of the net lines. Otherwise totalCash is
            // order_seller_price and cuponfee is the part of the total covered neither by the
            // seller price nor by coupons.
            Order order1 = iorder;//获得相关信息

            string sign = string.Empty;
            long venderId = SELVONIXSetting.venderID;
            string methodname = "360buy.new.order.get";
            string httpsUrl = "http://gw.shop.360buy.com/routerjson?";
            string timestamp = SELVONIXAPI.GetTimeStamp();
            string optionalFields = "vender_id,order_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string orderState = "WAIT_SELLER_STOCK_OUT";
            string paramjson = "{\"optional_fields\":\"" + optionalFields + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + orderState + "\"}";

            // Hand-made sign with the same layout as DownloadSearchOrders; a new timestamp is
            // taken for each call.
            sign = SELVONIXAPI.GetMD5(SELVONIXSetting.App_Key + "360buy_param_json" + paramjson + "method" + methodname + "timestamp" + timestamp + "v1.0vender_id" + SELVONIXSetting.venderID.ToString() + SELVONIXSetting.App_Key);
            string url = httpsUrl + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + methodname + "&vender_id=" + SELVONIXSetting.venderID.ToString() + "&360buy_param_json=" + paramjson;
            SELVONIXAPI jdapi = new SELVONIXAPI();

            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);


            JObject jo = (JObject)JObject.Parse(outputapiJson)["new_order_get_response"];

            // Details are filled in only when code is "0" and orderInfo is non-empty; otherwise
            // the input order is returned as the caller left it.
            if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)jo["order"];
                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject jo_orderInfo = (JObject)orderinfo["orderInfo"];

                    JObject jo_orderconsignee = (JObject)jo_orderInfo["consignee_info"];
                    JArray ja_order_info_list = (JArray)jo_orderInfo["item_info_list"];
                    JArray ja_order_couponlist = (JArray)jo_orderInfo["coupon_detail_list"];

                    StringBuilder sbXML = new StringBuilder();
                    string vender_id = (string)jo_orderInfo["vender_id"];
                    string orderId = (string)jo_orderInfo["order_id"];
                    string order_state = (string)jo_orderInfo["order_state"];
                    string payType = (string)jo_orderInfo["pay_type"];
                    string delivery_type = (string)jo_orderInfo["delivery_type"];
                    decimal totalPrice = decimal.Parse((string)jo_orderInfo["order_total_price"]);
                    decimal payMent = decimal.Parse((string)jo_orderInfo["order_payment"]);
                    decimal orderSellerPrice = decimal.Parse((string)jo_orderInfo["order_seller_price"]);
                    decimal freightPrice = decimal.Parse((string)jo_orderInfo["freight_price"]);
                    decimal totalSellerDiscount = decimal.Parse((string)jo_orderInfo["seller_discount"]);
                    string order_state_remark = (string)jo_orderInfo["order_state_remark"];
                    string invoiceInfo = (string)jo_orderInfo["invoice_info"];

                    string order_remark = (string)jo_orderInfo["order_remark"];
                    string order_start_time = (string)jo_orderInfo["order_start_time"];
                    string order_end_time = (string)jo_orderInfo["order_end_time"];
                    // Date and time are split as in the list call, with a space after the first
                    // ten characters.
                    order_start_time = SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(SystemFunction.Left(order_start_time, 10), "");

                    string province = (string)jo_orderconsignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    // For the four listed province names, the province is used as the city and the
                    // API city as the district; everywhere else the city and county fields are
                    // used.
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)jo_orderconsignee["province"];
                        district = (string)jo_orderconsignee["city"];
                    }
                    else
                    {
                        city = (string)jo_orderconsignee["city"];
                        district = (string)jo_orderconsignee["county"];
                    }
                    string fullname = (string)jo_orderconsignee["fullname"];
                    string telephone = (string)jo_orderconsignee["telephone"];
                    string mobile = (string)jo_orderconsignee["mobile"];
                    string full_address = (string)jo_orderconsignee["full_address"];

                    // The first exchange format wins, and the second is tried only when it fails;
                    // ':' is removed from both numbers.
                    Match matcher = repairJava.Match(order_remark, 0);   //额外匹配
                    if (matcher.Success)
                    {
                        order1.rtnID = matcher.Groups[1].Value.Replace(":", "");
                        order1.rtnOLDID = matcher.Groups[2].Value.Replace(":", "");
                    }
                    else
                    {
                        matcher = repairJava1.Match(order_remark, 0);
                        if (matcher.Success)
                        {
                            order1.rtnID = matcher.Groups[1].Value.Replace(":", "");
                            order1.rtnOLDID = matcher.Groups[2].Value.Replace(":", "");
                        }
                    }
                    decimal cuponfee = 0;
                    decimal totalcoupon = 0;
                    for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["ware_id"]);
                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)ja_order_info_list[iw]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)ja_order_info_list[iw]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["gift_point"]));
                        string outid = Tools.Instance.Analysis((string)ja_order_info_list[iw]["outer_sku_id"]);
                        // When there is no outer SKU id, the local SKU is looked up, or created,
                        // through GetSkun.
                        if (string.IsNullOrEmpty(outid))
                            outid = GetSkun(sku_name, sku_id);
                        int item_total = int.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["item_total"]));

                        decimal old_discount = 0;//优惠的钱


                        // Only the first coupon row for this SKU is used; break stops there, so
                        // later rows for the same SKU add nothing.
                        for (int ww = 0; ww < ja_order_couponlist.Count; ww++)
                        {
                            if (Tools.Instance.Analysis((string)ja_order_couponlist[ww]["sku_id"]) == sku_id)
                            {
                                old_discount = decimal.Parse(Tools.Instance.Analysis((string)ja_order_couponlist[ww]["coupon_price"]));
                                break;
                            }
                        }
                        totalcoupon = totalcoupon + old_discount;

                        // Spreads the discount over the units. Example: coupon 10, quantity 4,
                        // jd_price 30 gives a unit discount of 2.5 and a net price of 27.5, and
                        // the line adds 110 to cuponfee.
                        old_discount = old_discount / (decimal)item_total;

                        cuponfee += item_total * (jd_price - old_discount);
                        decimal cost = 0;

                        // An item with no outer id is reported through genOrderError and not
                        // added, so item_list can be shorter than the API's item list.
                        if (string.IsNullOrEmpty(outid))
                            order1.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;
                        else
                            order1.item_list.Add(new OrderItem(outid, cost, jd_price - old_discount, item_total, sku_name, ware_id));

                        sbXML.AppendLine("</br> 商品名称 " + sku_name + "</br> 商品价格 " + jd_price + "</br> 优惠金额 " + old_discount + "</br> 商品数量 " + item_total);
                    }

                    sbXML.AppendLine("</br> 商品总金额： " + totalPrice + "</br> 运费：" + freightPrice + "</br> 优惠：" + totalcoupon + "</br> 订单支付金额：" + cuponfee);

                    sbXML.AppendLine("</br> 收货地址：" + full_address);
                    sbXML.AppendLine("</br> 电话：" + telephone);
                    sbXML.AppendLine("</br> 手机：" + mobile);
                    order1.deal_code = orderId;
                    order1.create_time = order_start_time;
                    order1.pay_time = System.DateTime.Now.ToString();
                    order1.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + payType;
                    order1.MallOrderStatus = order_state_remark;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order1.buyer_uin = mobile + "@e-shop.example";
                    }
                    else
                    {
                        order1.buyer_uin = "jdwomen@mail.example";
                    }
                    order1.dealPayTypeDesc = "工商银行银行转账";
                    order1.buyer_name = fullname;
                    order1.receive_name = fullname;
                    order1.receive_tel = telephone;
                    order1.receive_mobile = mobile;
                    order1.freight = 0;
                    order1.city = city;
                    order1.district = district;
                    order1.province = province;
                    order1.receive_addr = full_address;
                    order1.receive_postcode = "000000";
                    order1.Remark = sbXML.ToString();

                    // rtnID comes from the exchange remark match above.
                    if (!string.IsNullOrEmpty(order1.rtnID))
                    {
                        order1.totalCash = cuponfee;
                    }
                    else
                    {
                        // Example: total 100, seller price 85 and coupons 5 give a cuponfee of 10
                        // and a totalCash of 85.
                        order1.cuponfee = totalPrice - orderSellerPrice - totalcoupon;
                        order1.totalCash = orderSellerPrice;
                    }
                }
            }

            return order1;
        }

        //新拉单
        public Order DownloadNewOrderII(Order iorder)
        {
            // Main detail parser of the import. It fills the given Order from the order API
            // without a state filter. Item prices are net of their SKU coupons, and order-level
            // discounts are then spread across lines by value; exchange orders take prices from
            // GetExchangePrice instead. The computed total is checked against order_seller_price:
            // a gap that vanishes at cents goes into the first line, and any other gap sets an
            // amount error. State, warehouse, invoice title, payment time, buyer id and COD are
            // recorded too.
            Order order1 = iorder;//获得相关信息
            string methodname = SELVONIXSetting.Mothed.Order.Name;
            string orderState = "";
            string optionalFields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,pin,return_order,payment_confirm_time,store_order,waybill,logistics_id,parent_order_id";
            // order_state is sent empty, unlike in DownloadNewOrder, so the call is not restricted
            // by state. order_stat below carries whatever state the API reports, and importOrder
            // tests it for TRADE_CANCELED.
            string paramjson = "{\"optional_fields\":\"" + optionalFields + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + orderState + "\"}";



            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            // This first reply is replaced by the retry loop below. The loop calls the API again,
            // up to five times, until the reply contains order_get_response.
            jdapi.invokeApi(url, ref outputapiJson, true);

            int apitimes = 0;
            bool successflb = false;
            // Same retry scheme as the list calls: two seconds of message pumping between tries,
            // and an exception counts as a failed try.
            while (successflb == false && apitimes < 5)
            {
                try
                {
                    jdapi.invokeApi(url, ref outputapiJson, true);
                    if (outputapiJson.Contains("order_get_response"))
                    {
                        successflb = true;
                    }
                    else
                    {

                        DateTime t = DateTime.Now.AddSeconds(2);
                        while (t.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        apitimes = apitimes + 1;
                    }
                }
                catch (Exception ex)
                {
                    DateTime t = DateTime.Now.AddSeconds(2);
                    while (t.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    apitimes = apitimes + 1;
                }
            }



            // After five failed tries, outputapiJson holds the last reply. Parsing it is outside
            // any try here, so a failure reaches the caller; DownLoadOrderDetail catches it and
            // returns null.
            JObject jo = (JObject)JObject.Parse(outputapiJson)["order_get_response"];

            // Details are filled in only when code is "0" and orderInfo is non-empty.
            if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)jo["order"];
                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject jo_orderInfo = (JObject)orderinfo["orderInfo"];


                    JObject jo_orderconsignee = (JObject)jo_orderInfo["consignee_info"];
                    JArray ja_order_info_list = (JArray)jo_orderInfo["item_info_list"];
                    JArray ja_order_couponlist = (JArray)jo_orderInfo["coupon_detail_list"];

                    StringBuilder sbXML = new StringBuilder();
                    string pin = (string)jo_orderInfo["pin"];
                    string vender_id = (string)jo_orderInfo["vender_id"];
                    string orderId = (string)jo_orderInfo["order_id"];
                    string order_state = (string)jo_orderInfo["order_state"];
                    string payType = (string)jo_orderInfo["pay_type"];
                    string delivery_type = (string)jo_orderInfo["delivery_type"];
                    decimal totalPrice = decimal.Parse((string)jo_orderInfo["order_total_price"]);
                    decimal payMent = decimal.Parse((string)jo_orderInfo["order_payment"]);
                    decimal orderSellerPrice = decimal.Parse((string)jo_orderInfo["order_seller_price"]);
                    decimal freightPrice = decimal.Parse((string)jo_orderInfo["freight_price"]);
                    decimal totalSellerDiscount = decimal.Parse((string)jo_orderInfo["seller_discount"]);
                    string order_state_remark = (string)jo_orderInfo["order_state_remark"];
                    string invoiceInfo = (string)jo_orderInfo["invoice_info"];
                    string receiveaddress = "";
                    // store_order decides the warehouse branch below; its trailing comment marks
                    // it as warehouse delivery.
                    string store_order = Tools.Instance.Analysis((string)jo_orderInfo["store_order"]);     //是否仓库配送

                    // order_stat holds the raw state code. importOrder compares it with
                    // TRADE_CANCELED, and JDStoreOrder with the finished and awaiting-receipt
                    // states.
                    order1.order_stat = order_state;                                                        //订单状态

                    // ParentOrderID is set to empty on this path; DownloadNewOrderII_stat is the
                    // method that fills it from parent_order_id.
                    order1.ParentOrderID ="";
                    


                    // Warehouse orders record the warehouse name, the mall waybill and the
                    // logistics id. JDStoreOrder later passes the waybill to the POS and maps the
                    // logistics id with GetExpressCodeJDSOP.
                    if (!string.IsNullOrEmpty(store_order))                                                 //仓库发送
                    {
                        order1.storeorder = true;
                        order1.storename = store_order;
                        string waybill = "";
                        string logisticsid = "";
                        // A failing cast leaves waybill and logistics_id empty instead of aborting
                        // the order.
                        try
                        {
                            waybill = (string)jo_orderInfo["waybill"];                                   //面单号
                            logisticsid = (string)jo_orderInfo["logistics_id"];                          //物流id
                        }
                        catch { }
                        order1.express_Code = logisticsid;
                        order1.express_Number = waybill;
                    }
                    // Invoice title: the info is split on ';', and the first part containing the
                    // title label is split on ':'. The text after the first ':' becomes
                    // invo_title, so a part label:ABC gives ABC. A part without ':' keeps its text
                    // with the label removed.
                    if (invoiceInfo.Contains("发票抬头"))
                    {
                        string[] invoicelist = invoiceInfo.Split(';');
                        for (int ii = 0; ii < invoicelist.Length; ii++)
                        {
                            if (invoicelist[ii].Contains("发票抬头"))
                            {
                                string[] invonamelist = invoicelist[ii].Split(':');
                                if (invonamelist.Length > 1)
                                {
                                    order1.invo_title = invonamelist[1];
                                }
                                else
                                {
                                    order1.invo_title = invoicelist[ii].Replace("发票抬头", "");
                                }
                                break;
                            }
                        }
                    }

                    string order_remark = (string)jo_orderInfo["order_remark"];
                    string order_start_time = (string)jo_orderInfo["order_start_time"];
                    string order_end_time = (string)jo_orderInfo["order_end_time"];
                    order_start_time = SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(SystemFunction.Left(order_start_time, 10), "");
                    string payment_confirm_time = (string)jo_orderInfo["payment_confirm_time"];    //付款时间
                    // An empty payment-confirm time falls back to order_start_time before the same
                    // date and time split is applied.
                    if (payment_confirm_time.Length == 0)
                    {
                        payment_confirm_time = (string)jo_orderInfo["order_start_time"];
                    }
                    payment_confirm_time = SystemFunction.Left(payment_confirm_time, 10) + " " + payment_confirm_time.Replace(SystemFunction.Left(payment_confirm_time, 10), "");

                    string province = (string)jo_orderconsignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    // Same rule for the four listed province names as in DownloadNewOrder.
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)jo_orderconsignee["province"];
                        district = (string)jo_orderconsignee["city"];
                    }
                    else
                    {
                        city = (string)jo_orderconsignee["city"];
                        district = (string)jo_orderconsignee["county"];
                    }


                    string fullname = (string)jo_orderconsignee["fullname"];
                    string telephone = (string)jo_orderconsignee["telephone"];
                    string mobile = (string)jo_orderconsignee["mobile"];

                    string full_address = (string)jo_orderconsignee["full_address"];
                    full_address = full_address.Replace("'", "’");

                    bool hadmatcher = false;
                    
                    // Three exchange formats are tried in turn, each only if the previous one
                    // failed, and hadmatcher records whether any matched. The original order
                    // number is cut to 11 characters, so 12345678901-2 becomes 12345678901.
                    Match matcher = repairJava.Match(order_remark.Trim(), 0);   //额外匹配
                    if (matcher.Success)
                    {
                        hadmatcher = true;
                        order1.rtnID = matcher.Groups[1].Value.Replace(":", "");
                        order1.rtnOLDID = matcher.Groups[2].Value.Replace(":", "");
                        if (order1.rtnOLDID.Length > 11)
                            order1.rtnOLDID = order1.rtnOLDID.Substring(0, 11);
                    }
                    if (!hadmatcher)
                    {
                        matcher = repairJava1.Match(order_remark, 0);
                        if (matcher.Success)
                        {
                            hadmatcher = true;
                            order1.rtnID = matcher.Groups[1].Value.Replace(":", "");
                            order1.rtnOLDID = matcher.Groups[2].Value.Replace(":", "");
                            if (order1.rtnOLDID.Length > 11)
                                order1.rtnOLDID = order1.rtnOLDID.Substring(0, 11);
                        }
                    }
                    if (!hadmatcher)
                    {
                        matcher = repairJava3.Match(order_remark, 0);
                        if (matcher.Success)
                        {
                            hadmatcher = true;
                            order1.rtnID = matcher.Groups[1].Value.Replace(":", "");
                            order1.rtnOLDID = matcher.Groups[2].Value.Replace(":", "");
                            if (order1.rtnOLDID.Length > 11)
                                order1.rtnOLDID = order1.rtnOLDID.Substring(0, 11);
                        }
                    }

                    DataTable originalorderdt = new DataTable();
                    // The original order's detail is loaded only for exchange orders.
                    if (hadmatcher)
                    {
                        originalorderdt = UnionMallBll.UMOrderBLL.Instance.GetOriginalOrderDetail(order1.rtnOLDID);
                    }
                    // Coupon rows are copied into objects with an IsUsed flag, so each row is
                    // applied at most once: either to one item or to the order-level totals below.
                    List<SELVONIXSetting.coupon> coupons = new List<SELVONIXSetting.coupon>();

                    for (int iw = 0; iw < ja_order_couponlist.Count; iw++)
                    {
                        // Rows with an empty order_id are skipped and never count toward any
                        // discount.
                        if (string.IsNullOrEmpty(Tools.Instance.Analysis((string)ja_order_couponlist[iw]["order_id"])))
                        {
                            continue;
                        }
                        coupons.Add(new SELVONIXSetting.coupon(Tools.Instance.Analysis((string)ja_order_couponlist[iw]["order_id"]), Tools.Instance.Analysis((string)ja_order_couponlist[iw]["sku_id"]), Tools.Instance.Analysis((string)ja_order_couponlist[iw]["coupon_type"]), decimal.Parse(Tools.Instance.Analysis((string)ja_order_couponlist[iw]["coupon_price"]))));
                    }

                    decimal cuponfee = 0;
                    decimal totalcoupon = 0;
                    decimal refcuponfee = 0;

                    for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["ware_id"]);
                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)ja_order_info_list[iw]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)ja_order_info_list[iw]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["gift_point"]));
                        // Same SKU fallback through GetSkun as in DownloadNewOrder.
                        string outid = Tools.Instance.Analysis((string)ja_order_info_list[iw]["outer_sku_id"]);
                        if (string.IsNullOrEmpty(outid))
                            outid = GetSkun(sku_name, sku_id);
                        int item_total = int.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["item_total"]));

                        decimal old_discount = 0;//优惠的钱

                        // Takes the first coupon row for this SKU that no earlier line used and
                        // marks it used. Two lines with the same SKU therefore take two different
                        // rows, and leftover rows reach the order-level loops.
                        for (int ww = 0; ww < coupons.Count; ww++)
                        {
                            if (coupons[ww].IsUsed)
                                continue;

                            if (coupons[ww].SkuID == sku_id)
                            {
                                //ja_order_couponlist 优惠订单明细里有重复项 所以增加了判断条件 必需相同的order_id,否则单价会翻倍
                                old_discount = coupons[ww].Price;
                                coupons[ww].IsUsed = true;
                                break;
                            }
                        }
                        // refcuponfee sums the item coupons before they are spread over units.
                        refcuponfee += old_discount;
                        // Per-unit discount, rounded to four places. Example: coupon 10 on
                        // quantity 3 gives 3.3333; at a jd_price of 50 the net unit price is
                        // 46.6667 and the line adds 140.0001 to cuponfee.
                        old_discount = old_discount / (decimal)item_total;
                        old_discount = System.Math.Round(old_discount, 4);
                        if (string.IsNullOrEmpty(outid))
                        {
                            order1.genOrderError = "SKUERROR 辨别不到京东BSX商品ID,ID " + sku_id;
                        }
                        else
                        {
                            // Exchange orders take the unit price from GetExchangePrice for the
                            // original order, not from the mall price and coupons.
                            if (hadmatcher)
                            {
                                bool hadfind = false;
                                decimal sprice = UnionMallBll.UMOrderBLL.Instance.GetExchangePrice(order1.rtnOLDID, order1.deal_code, outid, item_total, ref hadfind);

                                // Zero with hadfind false means no price was found. genOrderError
                                // is set and break leaves the item loop, so later lines are not
                                // added. A found price of zero is accepted.
                                if (sprice == decimal.Zero && !hadfind)
                                {
                                    order1.genOrderError = "退换货订单,SKUERROR 辨别不到京东BSX商品ID价格,ID " + sku_id + "</br>原订单号:" + order1.rtnOLDID;
                                    break;
                                }
                                else
                                {
                                    order1.item_list.Add(new OrderItem(outid, 0, sprice, item_total, sku_name, ware_id));
                                    cuponfee = cuponfee + item_total * sprice;
                                }
                            }
                            else
                            {
                                order1.item_list.Add(new OrderItem(outid, 0, jd_price - old_discount, item_total, sku_name, ware_id));
                                cuponfee += item_total * (jd_price - old_discount);
                            }
                        }
                        sbXML.AppendLine("</br> 商品名称 " + sku_name + "</br> 商品价格 " + jd_price + "</br> 优惠金额 " + old_discount + "</br> 商品数量 " + item_total);

                    }
                    // The order-level discount sums the coupon rows that no item used, that have
                    // no SKU, and whose type contains none of the three excluded labels.
                    decimal totalwarediscount = 0;
                    for (int iw = 0; iw < coupons.Count; iw++)
                    {
                        if (!coupons[iw].IsUsed && coupons[iw].SkuID == "" && !coupons[iw].Type.Contains("京豆") && !coupons[iw].Type.Contains("京东券优惠") && !coupons[iw].Type.Contains("礼品卡优惠"))
                        {
                            totalwarediscount = totalwarediscount + coupons[iw].Price;
                        }
                    }

                    decimal actamount = 0;
                    // Spreads that discount over the lines by value. Example: discount 10, line A
                    // 60 x 1, line B 20 x 2, cuponfee 100. A gets 6 (unit price 54), B gets 4
                    // (unit price 18), actamount is -10 and cuponfee becomes 90. With no items the
                    // loop is skipped and cuponfee is unchanged.
                    foreach (OrderItem x in order1.item_list)
                    {
                        decimal evbx = 0;
                        evbx = totalwarediscount * (x.item_RetailPrice * x.item_Count / cuponfee);  //安照每类商品单价*数量占订单总额的百分比抽取的优惠
                        x.item_RetailPrice = x.item_RetailPrice - evbx / x.item_Count;
                        actamount = actamount - evbx;
                    }
                    // actamount is negative, so this lowers cuponfee by the discount spread above.
                    cuponfee=cuponfee+actamount;

                    //非温馨提示补偿
                    decimal sub_discount = 0;
                   
                    // sub_discount sums the unused SKU-less rows whose type equals the subsidy
                    // label exactly. It is shown in Remark and, for ordinary orders, stored in
                    // cuponfee_nocalc; it does not change item prices.
                    foreach (SELVONIXSetting.coupon jw in coupons) 
                    {
                        if (jw.IsUsed)
                            continue;
                        if (jw.SkuID == "")
                        {
                            if (jw.Type == "京券补贴")
                            {
                                sub_discount += jw.Price;
                            }
                        }
                    }
                    
                    //非优惠明细后优惠小计
                    decimal freepayled = 0;
                    for (int iw = 0; iw < coupons.Count; iw++)
                    {
                        if (coupons[iw].IsUsed)
                            continue;
                        if (coupons[iw].SkuID == "")
                            freepayled += coupons[iw].Price;
                    }

                    // order_seller_price is read again as the reference. Exchange orders skip the
                    // comparison because their prices come from GetExchangePrice.
                    decimal cuponfeeref = System.Convert.ToDecimal(((object)jo_orderInfo["order_seller_price"]).ToString());
                    if (cuponfee != cuponfeeref && !hadmatcher)
                    {
                        // A gap that vanishes at two decimals is put onto the first line's unit
                        // price. Example: three lines of 33.3333 give 99.9999, which rounds to
                        // 100.00 and equals the reference. The first unit price then rises by
                        // 0.0001 and cuponfee becomes 100.0000.
                        if (System.Math.Round(cuponfee, 2) == cuponfeeref)
                        {
                            order1.item_list[0].item_RetailPrice = order1.item_list[0].item_RetailPrice + (cuponfeeref - cuponfee);
                            cuponfee = cuponfee + (cuponfeeref - cuponfee);
                        }
                        else
                        {
                            // Any larger gap sets the amount error with both values and the full
                            // JSON. importOrder and the correction methods mail it and do not save
                            // the order.
                            order1.genOrderError = "拉单金额出错,订单计算金额与拉单JSON金额不同。<br />拉单金额：" + cuponfeeref + "<br />订单计算金额：" + cuponfee + "<br />订单JSON：<br />" + outputapiJson;
                        }
                    }

                    sbXML.AppendLine("</br> 商品总金额： " + totalPrice + "</br> 运费：" + freightPrice + "</br> 优惠：" + totalcoupon + "</br> 订单支付金额：" + cuponfee + "</br> 返现(商家支付)：" + sub_discount);

                    sbXML.AppendLine("</br> 收货地址：" + full_address);
                    sbXML.AppendLine("</br> 发票：" + invoiceInfo);
                    order1.deal_code = orderId;
                    order1.create_time = order_start_time;
                    order1.pay_time = payment_confirm_time;
                    // buyerRemark combines the mall remark with the pay type text.
                    order1.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + payType;
                    order1.MallOrderStatus = order_state_remark;
                    order1.invoice_info = invoiceInfo;
                    // buyer_uin is built from pin. A pin that parses as a long gets a JD prefix
                    // before the mail domain; an empty pin gets a fixed account.
                    if (!string.IsNullOrEmpty(pin))
                    {
                        bool isnumeric = false;
                        long resultnum = 0;
                        isnumeric = long.TryParse(pin, out resultnum);
                        if (!isnumeric)
                            order1.buyer_uin = pin + "@e-shop.example";
                        else
                            order1.buyer_uin = "JD" + pin + "@e-shop.example";
                    }
                    else
                    {
                        order1.buyer_uin = "JDSOP@mail.example";
                    }
                    order1.dealPayTypeDesc = "工商银行银行转账";
                    order1.buyer_name = fullname;
                    order1.receive_name = fullname;
                    order1.receive_tel = telephone;
                    order1.receive_mobile = mobile;
                    order1.freight = 0;
                    order1.city = city;
                    order1.district = district;
                    order1.province = province;
                    order1.receive_addr = full_address;
                    order1.receive_postcode = "000000";                    
                    order1.Remark = sbXML.ToString();
                    // Exchange orders take totalCash from the computed lines. Ordinary orders take
                    // it from order_seller_price and keep the subsidy in cuponfee_nocalc.
                    if (!string.IsNullOrEmpty(order1.rtnID))
                    {
                        order1.totalCash = cuponfee;
                    }
                    else
                    {
                        order1.cuponfee_nocalc = sub_discount;
                        order1.totalCash = orderSellerPrice;
                    }
                    //cod
                    if (payType.Contains("货到付款"))
                    {
                        // A pay type containing the cash-on-delivery text sets IsCod and replaces
                        // the payment description. pay_time is set to the import time.
                        order1.IsCod = true;
                        order1.dealPayTypeDesc = "货到付款";
                        order1.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") ;
                    }
                }
            }

            return order1;
        }

        public Order DownloadNewOrderII_stat(Order iorder)
        {

            // Status-only lookup: the same call as DownloadNewOrderII but without the retry loop.
            // It fills order_stat, order_stat_mark and ParentOrderID on the given object and
            // returns it; DownloadParentOrderID uses it.
            Order order1 = iorder;//获得相关信息
            string methodname = SELVONIXSetting.Mothed.Order.Name;
            string optionalFields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,pin,return_order,payment_confirm_time,store_order,waybill,logistics_id,parent_order_id";
            string paramjson = "{\"optional_fields\":\"" + optionalFields + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"\"}";



            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);

            JObject jo = (JObject)JObject.Parse(outputapiJson)["order_get_response"];

            if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)jo["order"];
                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject jo_orderInfo = (JObject)orderinfo["orderInfo"];

                    StringBuilder sbXML = new StringBuilder();
                    string vender_id = (string)jo_orderInfo["vender_id"];
                    string orderId = (string)jo_orderInfo["order_id"];
                    string order_state = (string)jo_orderInfo["order_state"];
                    string order_state_remark = (string)jo_orderInfo["order_state_remark"];

                    string order_start_time = (string)jo_orderInfo["order_start_time"];

                    order_start_time = SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(SystemFunction.Left(order_start_time, 10), "");

                    order1.order_stat = order_state;                                                        //订单状态
                    order1.order_stat_mark = order_state_remark;                                            //订单状态描述

                    // Analysis is applied to parent_order_id, and the result is written even when
                    // it is empty.
                    string parent_order_id = Tools.Instance.Analysis((string)jo_orderInfo["parent_order_id"]);
                    order1.ParentOrderID = parent_order_id;
                }
            }

            return order1;
        }

        public void GetOrderDetail(string code)
        {
            // Parses one order in WAIT_SELLER_STOCK_OUT into a new local Order. It uses the coupon
            // and total rules of DownloadNewOrder, plus the invoice title and exchange pricing of
            // DownloadNewOrderII.
            Order order = new Order();
            string methodname = SELVONIXSetting.Mothed.Order.Name;
            string orderState = "WAIT_SELLER_STOCK_OUT";
            string optionalFields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string paramjson = "{\"optional_fields\":\"" + optionalFields + "\",\"order_id\":\"" + code + "\",\"order_state\":\"" + orderState + "\"}";



            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);


            JObject jo = (JObject)JObject.Parse(outputapiJson)["order_get_response"];

            if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
            {
                JObject orderinfo = (JObject)jo["order"];
                if (Tools.Instance.Analysis(orderinfo["orderInfo"].ToString()) != string.Empty)
                {
                    JObject jo_orderInfo = (JObject)orderinfo["orderInfo"];

                    JObject jo_orderconsignee = (JObject)jo_orderInfo["consignee_info"];
                    JArray ja_order_info_list = (JArray)jo_orderInfo["item_info_list"];
                    JArray ja_order_couponlist = (JArray)jo_orderInfo["coupon_detail_list"];

                    StringBuilder sbXML = new StringBuilder();
                    string vender_id = (string)jo_orderInfo["vender_id"];
                    string orderId = (string)jo_orderInfo["order_id"];
                    string order_state = (string)jo_orderInfo["order_state"];
                    string payType = (string)jo_orderInfo["pay_type"];
                    string delivery_type = (string)jo_orderInfo["delivery_type"];
                    decimal totalPrice = decimal.Parse((string)jo_orderInfo["order_total_price"]);
                    decimal payMent = decimal.Parse((string)jo_orderInfo["order_payment"]);
                    decimal orderSellerPrice = decimal.Parse((string)jo_orderInfo["order_seller_price"]);
                    decimal freightPrice = decimal.Parse((string)jo_orderInfo["freight_price"]);
                    decimal totalSellerDiscount = decimal.Parse((string)jo_orderInfo["seller_discount"]);
                    string order_state_remark = (string)jo_orderInfo["order_state_remark"];
                    string invoiceInfo = (string)jo_orderInfo["invoice_info"];

                    string invoinfotitle = "";
                    // Same invoice-title parsing as DownloadNewOrderII, kept in a local variable
                    // until it is stored in invo_title.
                    if (invoiceInfo.Contains("发票抬头"))
                    {
                        string[] invoicelist = invoiceInfo.Split(';');
                        for (int ii = 0; ii < invoicelist.Length; ii++)
                        {
                            if (invoicelist[ii].Contains("发票抬头"))
                            {
                                string[] invonamelist = invoicelist[ii].Split(':');
                                if (invonamelist.Length > 1)
                                {
                                    invoinfotitle = invonamelist[1];
                                }
                                else
                                {
                                    invoinfotitle = invoicelist[ii].Replace("发票抬头", "");
                                }
                                break;
                            }
                        }
                    }

                    string order_remark = (string)jo_orderInfo["order_remark"];
                    string order_start_time = (string)jo_orderInfo["order_start_time"];
                    string order_end_time = (string)jo_orderInfo["order_end_time"];
                    order_start_time = SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(SystemFunction.Left(order_start_time, 10), "");

                    string province = (string)jo_orderconsignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)jo_orderconsignee["province"];
                        district = (string)jo_orderconsignee["city"];
                    }
                    else
                    {
                        city = (string)jo_orderconsignee["city"];
                        district = (string)jo_orderconsignee["county"];
                    }
                    string fullname = (string)jo_orderconsignee["fullname"];
                    string telephone = (string)jo_orderconsignee["telephone"];
                    string mobile = (string)jo_orderconsignee["mobile"];
                    string full_address = (string)jo_orderconsignee["full_address"];
                    bool hadmatcher = false;
                    Match matcher = repairJava.Match(order_remark, 0);
                    if (matcher.Success)
                    {
                        hadmatcher = true;
                        order.rtnID = matcher.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = matcher.Groups[2].Value.Replace(":", "");
                    }
                    if (!hadmatcher)
                    {
                        matcher = repairJava1.Match(order_remark, 0);
                        if (matcher.Success)
                        {
                            hadmatcher = true;
                            order.rtnID = matcher.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = matcher.Groups[2].Value.Replace(":", "");
                        }
                    }

                    DataTable originalorderdt = new DataTable();
                    if (hadmatcher)
                    {
                        originalorderdt = UnionMallBll.UMOrderBLL.Instance.GetOriginalOrderDetail(order.rtnOLDID);
                    }

                    decimal cuponfee = 0;
                    decimal totalcoupon = 0;
                    for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)ja_order_info_list[iw]["ware_id"]);
                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)ja_order_info_list[iw]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)ja_order_info_list[iw]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["gift_point"]));
                        string outid = Tools.Instance.Analysis((string)ja_order_info_list[iw]["outer_sku_id"]);
                        if (string.IsNullOrEmpty(outid))
                            outid = GetSkun(sku_name, sku_id);
                        int item_total = int.Parse(Tools.Instance.Analysis((string)ja_order_info_list[iw]["item_total"]));

                        decimal old_discount = 0;//优惠的钱

                        // Takes the first coupon row whose sku_id matches, as in DownloadNewOrder.
                        for (int ww = 0; ww < ja_order_couponlist.Count; ww++)
                        {
                            if (Tools.Instance.Analysis((string)ja_order_couponlist[ww]["sku_id"]) == sku_id)
                            {
                                old_discount = decimal.Parse(Tools.Instance.Analysis((string)ja_order_couponlist[ww]["coupon_price"]));
                                break;
                            }
                        }

                        old_discount = old_discount / (decimal)item_total;
                        decimal cost = 0;
                        if (string.IsNullOrEmpty(outid))
                        {
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;
                        }
                        else
                        {
                            // Exchange pricing as in DownloadNewOrderII: a missing exchange price
                            // sets the error and leaves the item loop.
                            if (hadmatcher)
                            {
                                bool hadfind = false;
                                decimal sprice = UnionMallBll.UMOrderBLL.Instance.GetExchangePrice(order.rtnOLDID, order.deal_code, outid, item_total, ref hadfind);

                                if (sprice == decimal.Zero && !hadfind)
                                {
                                    order.genOrderError = "退换货订单,SKUERROR 辨别不到京东商品ID价格,ID " + sku_id;
                                    break;
                                }
                                else
                                {

                                    order.item_list.Add(new OrderItem(outid, cost, sprice, item_total, sku_name, ware_id));
                                    cuponfee = cuponfee + item_total * sprice;
                                }
                            }
                            else
                            {
                                order.item_list.Add(new OrderItem(outid, cost, jd_price - old_discount, item_total, sku_name, ware_id));
                                cuponfee = cuponfee + item_total * (jd_price - old_discount);
                            }
                        }

                        sbXML.AppendLine("</br> 商品名称 " + sku_name + "</br> 商品价格 " + jd_price + "</br> 优惠金额 " + old_discount + "</br> 商品数量 " + item_total);

                    }

                    sbXML.AppendLine("</br> 商品总金额： " + totalPrice + "</br> 运费：" + freightPrice + "</br> 优惠：" + totalcoupon + "</br> 订单支付金额：" + cuponfee);

                    sbXML.AppendLine("</br> 收货地址：" + full_address);
                    sbXML.AppendLine("</br> 电话：" + telephone);
                    sbXML.AppendLine("</br> 手机：" + mobile);
                    sbXML.AppendLine("</br> 发票：" + invoiceInfo);
                    order.deal_code = orderId;
                    order.create_time = order_start_time;
                    order.pay_time = System.DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + payType;
                    order.MallOrderStatus = order_state_remark;
                    order.invoice_info = invoiceInfo;
                    order.invo_title = invoinfotitle;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@e-shop.example";
                    }
                    else
                    {
                        order.buyer_uin = "jdwomen@mail.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    // freight is taken from freight_price here; the other parsers set it to 0.
                    order.freight = freightPrice;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = sbXML.ToString();
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = cuponfee;
                    }
                    else
                    {
                        order.cuponfee = totalPrice - orderSellerPrice - totalcoupon;
                        order.totalCash = orderSellerPrice;
                    }

                }
            }
        }

        #endregion

        #region 基于API的提货处理

        /// <summary>
        /// 订单暂挂处理
        /// </summary>
        public void JDOrderHold()
        {
            // Hold check for orders that were already processed. For each row from
            // GetProssedOrder, the print data is fetched by the mall order number in oivalu. A
            // reply without order_printdata_response is skipped; empty print data puts the e-shop
            // order in ohtxnt on hold.
            DataTable dtorderid = UnionMallBll.UMOrderBLL.Instance.GetProssedOrder(SELVONIXSetting.UNION_MALL_ID);
            foreach (DataRow drow in dtorderid.Rows)
            {
                string methodname = "360buy.order.print.data.get";
                string paramjson = "{\"order_id\":\"" + (string)drow["oivalu"] + "\"}";

                SELVONIXAPI jdapi = new SELVONIXAPI();

                string url = jdapi.GetUrlApi2(methodname, paramjson);
                string outputapiJson = string.Empty;
                jdapi.invokeApi(url, ref outputapiJson, true);

                JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["order_printdata_response"];
                if (jo_order_search_response == null)
                {
                    continue;
                }
                // Empty print data is read as the order being locked or deleted in the mall back
                // office, as the process-log text states. HBACK and HLOCK get the current time,
                // and a log line records the hold.
                if (string.IsNullOrEmpty(Tools.Instance.Analysis(jo_order_search_response["order_printdata"].ToString())))
                {
                    OrderManager.Instance.SaveOrderPropertye((string)drow["ohtxnt"], "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    OrderManager.Instance.SaveOrderPropertye((string)drow["ohtxnt"], "HLOCK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", (string)drow["ohtxnt"], SELVONIXSetting.UNION_MALL_ID + " HOLD单 京东后台状态改变为锁定或删除", "系统HOLD单", "Y");
                }
            }

        }
        #endregion


        /// <summary>
        /// 下载订单
        /// </summary>
        public void importOrder(bool type=false)
        {
            // Imports new mall orders. With type false it lists waiting, finished and cancelled
            // order numbers; with type true it lists recent warehouse orders. For each number not
            // yet imported, the detail is fetched. Cancelled orders run the cancel procedure,
            // orders with a SKU or amount error are mailed, and clean orders with items are saved.
            // Each order has its own try block, so an exception is logged and mailed and the loop
            // goes on.
            string isgentable = string.Empty;

            // The order cache is cleared first, so the GetGenedOrderID lookups below are not
            // answered from entries cached before this run.
            OrderManager.Instance.RemoveAllOrderCache();
            Log("SELVONIX拉单程序开始:");

            List<string> orders = new List<string>();
            if(!type)
                orders = DownLoadOrdersList();
            else
                orders = DownLoadOrdersList_store("WAIT_SELLER_STOCK_OUT");

            Log("SELVONIX订单（等待卖家发货）数量:" + orders.Count);
            foreach (string str in orders)
            {
                try
                {
                    // Orders already imported are skipped before any detail call, which spares the
                    // API calls and the save.
                    string eshopOrderID = OrderManager.Instance.GetGenedOrderID(SELVONIXSetting.UNION_MALL_ID_Fater, str);

                    if (!string.IsNullOrEmpty(eshopOrderID))
                    {
                        continue;
                    }

                    // A null result is possible here, and the check below tests for it before
                    // reading order_stat.
                    Order order = DownLoadOrderDetail(str);

                    // A cancelled order runs um_cancelOrder_jd with its escaped mall number and is
                    // not saved.
                    if (order!=null&&order.order_stat.ToUpper() == "TRADE_CANCELED")
                    {
                        string sqlinfo = "um_cancelOrder_jd '" + SqlText(order.deal_code) + "'";
                        string rslt = DBClient.GetDBData(sqlinfo, Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString();
                        continue;

                    }

                    // SKUERROR: the order is logged at level F and mailed with its Remark. Nothing
                    // is saved, so the next run fetches the order again.
                    if (order.genOrderError.Contains("SKUERROR"))
                    {
                        Log("SELVONIX下载订单 SKU出错 订单号:" + order.deal_code, "F");
                        StringBuilder sbXML = new StringBuilder();
                        sbXML.AppendLine("<span>SELVONIX拉单出错:" + order.genOrderError.Replace("SKUERROR", ""));
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("京东BSX订单号:" + order.deal_code);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("订单详细:" + order.Remark);
                        sbXML.AppendLine("</span>");
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作人: " + System.Environment.UserName);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作机号: " + System.Environment.MachineName);

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sbXML.ToString());
                    }
                    else if (order.genOrderError.Contains("拉单金额出错"))
                    {
                        // Amount mismatch from DownloadNewOrderII: logged at level F and mailed
                        // with the full error text, which includes the JSON; nothing is saved.
                        Log("SELVONIX下载订单 订单金额出错 订单号:" + order.deal_code, "F");
                        StringBuilder sbXML = new StringBuilder();
                        sbXML.AppendLine("<span>SELVONIX拉单出错:" + order.genOrderError);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("京东订单号:" + order.deal_code);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("订单详细:" + order.Remark);
                        sbXML.AppendLine("</span>");
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作人: " + System.Environment.UserName);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作机号: " + System.Environment.MachineName);

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sbXML.ToString());
                    }
                    else
                    {
                        // The order is saved only when the parser left no error and produced at
                        // least one item.
                        if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                        {

                            // Second lookup right before creating. When an ID now exists, the else
                            // branch only fills a missing ORCOD or SFROM instead of saving a
                            // second order.
                            eshopOrderID = OrderManager.Instance.GetGenedOrderID(SELVONIXSetting.UNION_MALL_ID_Fater, order.deal_code);
                            if (string.IsNullOrEmpty(eshopOrderID))
                            {
                                eshopOrderID = OrderManager.Instance.GenNewUnionMallOrderID();

                                Log("SELVONIX拉单开始:" + eshopOrderID + ":" + order.deal_code);
                                Debug.Print(eshopOrderID);

                                // The order is saved under UNION_MALL_ID, while the lookups above
                                // use UNION_MALL_ID_Fater.
                                MyController.SaveOrder(order, eshopOrderID, SELVONIXSetting.UNION_MALL_ID);
                                OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "SFROM", SELVONIXSetting.UNION_MALL_ID);                                                                  
                                // Cash-on-delivery orders get ORCOD Y and a process-log note;
                                // CheckOrderStat and RemarkOrder later skip orders with this flag.
                                if (order.IsCod)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "ORCOD", "Y");
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopOrderID, "京东SOPBSX货到付款订单,请使用专用打印机", "系统拉单", "Y");
                                }
                                // Warehouse orders are put on hold (HBACK Y) with the warehouse
                                // name in JDWAR; JDStoreOrder ships them later through the POS.
                                if (order.storeorder)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "HBACK", "Y");
                                    OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "JDWAR", order.storename);
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopOrderID, "京东仓发货订单，暂时不出货。", "系统拉单", "Y");
                                }
                                if (!string.IsNullOrEmpty(order.ParentOrderID.Trim()))
                                {
                                    //如果父抛单号不为空则记录
                                    OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "PARID", order.ParentOrderID);
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopOrderID, "订单父订单号:" + order.ParentOrderID, "系统拉单", "Y");
                                }
                                Log("SELVONIX拉单完成:" + eshopOrderID + ":" + order.deal_code);
                            }
                            else
                            {
                                if (order.IsCod)
                                {
                                    string codflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(eshopOrderID, "ORCOD");
                                    if (string.IsNullOrEmpty(codflag))
                                    {
                                        OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "ORCOD", "Y");
                                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshopOrderID, "京东SOPBSX货到付款订单,请使用专用打印机", "系统拉单", "Y");
                                    }
                                }

                                // SFROM is written only when it is missing, so an existing value
                                // is kept.
                                string shipchk = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(eshopOrderID, "SFROM");
                                if (string.IsNullOrEmpty(shipchk))
                                {
                                    OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "SFROM", SELVONIXSetting.UNION_MALL_ID);

                                }

                            }
                        }
                        else
                        {
                            Log("JDSOP调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        }

                        // Runs for every order that reached this branch, saved or not. It looks
                        // the e-shop ID up again and adds ORCOD when it is missing.
                        if (order.IsCod)
                        {
                            string ncod = OrderManager.Instance.GetGenedOrderID(SELVONIXSetting.UNION_MALL_ID_Fater, order.deal_code);
                            string codflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(ncod, "ORCOD");
                            if (string.IsNullOrEmpty(codflag))
                            {
                                OrderManager.Instance.SaveOrderPropertye(ncod, "ORCOD", "Y");
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ncod, "京东SOPBSX货到付款订单,请使用专用打印机", "系统拉单", "Y");
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception for one order is logged and mailed with the mall number, and
                    // the loop continues with the next order.
                    Log(ex.Message, "F");
                    StringBuilder sbXML = new StringBuilder();
                    sbXML.AppendLine("<span>SELVONIX拉单出错:" + str);
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("京东订单号:" + str);
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("订单详细:" + ex.Message);
                    sbXML.AppendLine("</span>");
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("操作人: " + System.Environment.UserName);
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("操作机号: " + System.Environment.MachineName);

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sbXML.ToString());
                }
            }
            Log("SELVONIX拉单程序结束:");
        }

        /// <summary>
        /// 更新京东仓的订单
        /// </summary>
        public void JDStoreOrder()
        {
            // Ships orders the mall sent from its own warehouse. The procedure returns pairs of
            // mall number (crefe) and e-shop number (txnt), and each order is fetched again. A
            // cancelled one runs the warehouse-cancel procedure. A warehouse order that is
            // finished or awaiting receipt, with header status P, is posted to the POS and marked
            // shipped with the mall waybill. Every failure is logged at level F and mailed.
            string isgentable = string.Empty;

            OrderManager.Instance.RemoveAllOrderCache();
            Log("SELVONIX更新京东仓订单拉单程序开始:");
            DataTable dt = DBClient.GetDBData("unionmall_jingdong_getjdstoreorder 'JDBSX'", Tools.tiger13eshopconn).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                string jdcrefe = dr["crefe"].ToString();
                string eshopord = dr["txnt"].ToString();
                // DownLoadOrderDetail may return null; both conditions below test for it.
                Order order = DownLoadOrderDetail(jdcrefe);
                if (order != null && order.order_stat.ToUpper() == "TRADE_CANCELED")
                {
                    DBClient.GetDBData("unionmall_jingdong_canceljdstoreware '" + SqlText(eshopord) + "','JDBSX'", Tools.tiger13eshopconn);
                    continue;
                }

                if (order != null && order.storeorder)
                {
                    // Only the finished and awaiting-receipt states are shipped; warehouse orders
                    // in other states wait for a later run.
                    if (order.order_stat == "FINISHED_L" || order.order_stat == "WAIT_GOODS_RECEIVE_CONFIRM")
                    {

                        Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable dtord = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderHeader(eshopord);
                        // Header status P is required. Any other status, or a missing header, is
                        // logged and mailed as a status error.
                        if (dtord.Count > 0 && dtord[0].Status.ToUpper() == "P")
                        {
                            Log("订单开始出货:" + eshopord);
                            // Shop, register and employee are fixed values for the POS sale;
                            // pay_time is set to the shipping time.
                            order.shop = "CID57";
                            order.crid = "801";
                            order.employee = "system";
                            order.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            UnionMallSync.POSSite.PosServiceClient pserv = new UnionMallSync.POSSite.PosServiceClient();
                            // posDetail gives the SKU (skun) and quantity (qty) of each line of
                            // the e-shop order.
                            DataTable posDetail = DBClient.GetDBData("unionmall_jingdong_GetPOSdetail '" + SqlText(eshopord) + "'", Tools.tiger13eshopconn).Tables[0];
                            // skulist is the e-shop number, a '|', then one SKU per unit,
                            // separated by commas. Example: rows A with qty 2 and B with qty 1
                            // give EO|A,A,B once the trailing comma is cut.
                            string skulist = "";
                            skulist = skulist + eshopord + "|";
                            for (int ii = 0; ii < posDetail.Rows.Count; ii++)
                            {
                                int cc = int.Parse(posDetail.Rows[ii]["qty"].ToString());
                                for (int jj = 0; jj < cc; jj++)
                                {
                                    skulist = skulist + posDetail.Rows[ii]["skun"].ToString().Trim() + ",";
                                }
                            }
                            // Removes the last character: the trailing comma, or the '|' when
                            // posDetail has no rows.
                            skulist = skulist.Substring(0, skulist.Length - 1);
                            try
                            {
                                bool cbflb = false;
                                // POSORDERS books the sale with the register set in order.crid
                                // above.
                                UnionMallSync.POSSite.Order retord=pserv.POSORDERS(skulist, "system", order.crid);
                                if (retord!=null)
                                {
                                    if (string.IsNullOrEmpty(retord._PosErr))
                                    {
                                        int PosSeq = 1;
                                        PosSeq = retord._Pos;
                                        // Success needs a non-null reply, an empty _PosErr and
                                        // _Pos equal to 0. Only then are the carrier code, reprint
                                        // and shipping waybill marks and a log line written, and
                                        // cbflb set.
                                        if (PosSeq == 0)
                                        {
                                            // Maps the mall logistics id to the local carrier
                                            // code, with cash-on-delivery variants; an unknown id
                                            // gives an empty code.
                                            string expresscode = GetExpressCodeJDSOP(order.express_Code, order.IsCod);
                                            pserv.InsertEsordiByKEY(eshopord, "SLEND", expresscode);
                                            pserv.MarkRePrintInvNum(eshopord, order.express_Number);
                                            pserv.MarkShippingInvNum("CN", "GIO", eshopord, order.express_Number, "", order.employee);
                                            string remark = "京东仓库完成发货,快递号:" + order.express_Number + "  " + expresscode;
                                            pserv.CN_insert_esordl("CN", "GIO", eshopord, remark);
                                            cbflb = true;
                                            Debug.Print(eshopord + "\n");
                                            Log("订单出货完成:" + eshopord);
                                        }
                                    }
                                  
                                }
                                // Covers a null reply, a POS error text and a non-zero _Pos. The
                                // mail shows a POS-link error text when the reply was null.
                                if (!cbflb)
                                {
                                    Log(eshopord + "出货失败:" + (retord==null?"POS链接出错":retord._PosErr), "F");
                                    StringBuilder sbXML = new StringBuilder();
                                    sbXML.AppendLine("<span>SELVONIX京东仓订单POS出错:" + jdcrefe);
                                    sbXML.AppendLine("</br>");
                                    sbXML.AppendLine("京东订单号:" + jdcrefe);
                                    sbXML.AppendLine("</br>");
                                    sbXML.AppendLine("ESHOP订单号:" + eshopord);
                                    sbXML.AppendLine("</br>");
                                    sbXML.AppendLine("订单详细:" + (retord == null ? "POS链接出错" : retord._PosErr));
                                    sbXML.AppendLine("</span>");

                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP京东仓订单POS出错", sbXML.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception from the POS service is logged and mailed the same
                                // way, and the loop moves on.
                                Log(eshopord + "出货失败:" + ex.Message, "F");
                                StringBuilder sbXML = new StringBuilder();
                                sbXML.AppendLine("<span>SELVONIX京东仓订单POS出错:" + jdcrefe);
                                sbXML.AppendLine("</br>");
                                sbXML.AppendLine("京东订单号:" + jdcrefe);
                                sbXML.AppendLine("</br>");
                                sbXML.AppendLine("ESHOP订单号:" + eshopord);
                                sbXML.AppendLine("</br>");
                                sbXML.AppendLine("订单详细:" + ex.Message);
                                sbXML.AppendLine("</span>");
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP京东仓订单POS出错", sbXML.ToString());
                            }
                        }
                        else {
                            // The status shown is empty when the header is missing.
                            Log(eshopord + "出货失败:EO订单状态异常:" + (dtord.Count>0?dtord[0].Status.ToUpper():""), "F");
                            StringBuilder sbXML = new StringBuilder();
                            sbXML.AppendLine("<span>SELVONIX京东仓订单POS出错:" + jdcrefe);
                            sbXML.AppendLine("</br>");
                            sbXML.AppendLine("京东订单号:" + jdcrefe);
                            sbXML.AppendLine("</br>");
                            sbXML.AppendLine("ESHOP订单号:" + eshopord);
                            sbXML.AppendLine("</br>");
                            sbXML.AppendLine("订单详细:订单状态出错:" + (dtord.Count > 0 ? dtord[0].Status.ToUpper() : ""));
                            sbXML.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP京东仓订单POS出错", sbXML.ToString());
                        }
                        

                    }
                }

            }
            Log("JDSOP更新京东仓订单拉单程序运行完成");
        }

        /// <summary>
        /// Rejects returned warehouse orders through the refund service. Each row gives the mall
        /// number, the e-shop number and an entry id (eltxnt). A successful RejectOrder closes the
        /// entry with a stored procedure. A failure is only logged, without level F and without a
        /// mail.
        /// </summary>
        public void JDStoreReturnOrder()
        {
            string isgentable = string.Empty;

            OrderManager.Instance.RemoveAllOrderCache();
            Log("SELVONIX更新京东仓订单拒收订单程序开始:");
            DataTable dt = DBClient.GetDBData("unionmall_jingdong_getjdstorereturnorder", Tools.tiger13eshopconn).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                string jdcrefe = dr["crefe"].ToString();
                string eshopord = dr["txnt"].ToString();
                string eltxnt = dr["eltxnt"].ToString();
                Log("SELVONIX更新京东仓订单拒收:" + eshopord);
                // A new refund-service client is created for each row, and RejectOrder gets a
                // fixed country, user and register.
                var rejectFlx=new UnionMallSync.RefundSite.ServiceClient();
                UnionMallSync.RefundSite.ReturnStat rtn = rejectFlx.RejectOrder("CN", eshopord, "system", "801");
                if (rtn.result)
                {
                    // The entry id is passed as an N-prefixed string literal after its quotes are
                    // escaped.
                    DBClient.GetDBData("unionmall_jingdong_Closejdstorereturnorder N'" + SqlText(eltxnt) + "'", Tools.tiger13eshopconn);
                    Log("拒收成功:" + eshopord);
                }
                else {
                    Log(eshopord + "拒收失败:" + rtn.errmsg);
                }
            }
            Log("JDSOP更新京东仓订单拒收订单程序结束:");
        }
        #region 基于WebBrowser

        #region  登录
        /// <summary>
        /// 登录协议处理
        /// </summary>
        private void Login()
        {
            // Logs the proxy into the seller site. It reads the login page, takes the uid value,
            // then posts the login form through _px.Init. Every exception is swallowed, so the
            // caller gets no signal when any step fails.
            try
            {
                // A new SimpleProxy is created on every call, replacing any earlier session.
                _px = new SimpleProxy();
                HttpWebResponse resp = _px.GetResource("https://passport.360buy.com/new/login.aspx", 60000);

                TextReader trd = new StreamReader(resp.GetResponseStream(), _enc);
                string html = trd.ReadToEnd();

                // uid is made of hex digits and dashes and ends at '&'. When it is absent, uuid is
                // empty and the post still goes out.
                Regex ex = new Regex("uid=([0123456789abcdef-]*)\\&");
                Match m = ex.Match(html);
                string uuid = m.Groups[1].Value;

                Random ran = new Random();
                // r is a random double in fixed-point format, and ReturnUrl is already
                // URL-encoded.
                string uri = string.Format("https://passport.360buy.com/new/LoginService.aspx?uuid={0}&ReturnUrl=http%3A%2F%2Fshop.360buy.com%2Findex.action&r={1:F}", uuid, ran.NextDouble());

                IDictionary<string, string> dic = new Dictionary<string, string>();

                dic.Add("loginname", "YOUR_LOGIN_NAME");
                dic.Add("loginpwd", "YOUR_PASSWORD");
                dic.Add("authcode", "");
                dic.Add("chkRememberUsername", "on");

                resp = _px.Init(uri, dic, _enc);
                trd = new StreamReader(resp.GetResponseStream(), System.Text.Encoding.GetEncoding(936));
                html = trd.ReadToEnd();
            }
            catch
            {

            }
        }
        #endregion
        public void RemarkOrder(string orderid)
        {
            // Sends the e-shop tracking number to the mall as the waybill of an order.
            // Cash-on-delivery orders are skipped. Both the header's ExpressNo and the CREFE mall
            // number must be present; otherwise only the start and end lines are logged. An error
            // reply other than the already-out text, or any exception, is logged at level F and
            // mailed.
            Log("JDSOP重新标记快递号开始! 单号:" + orderid);

            //貨到付款單
            string codflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(orderid, "ORCOD");
            // Any non-empty ORCOD value stops the update before any lookup.
            if (!string.IsNullOrEmpty(codflag)||!string.IsNullOrEmpty(codflag))
            {
                Log("货到付款单不执行重新标记快递号:" + codflag);
                return;
            }

            string trackingNo = string.Empty;  //获取当前单号快递号
            string jdid = string.Empty;        //获取当前单号京东号
            // ExpressNo from the e-shop header is the tracking number sent to the mall.
            Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable oprow = OrderManager.Instance.GetDTOrderHeader(orderid);              //获取eshop物流号
            if (oprow.Count > 0 && !string.IsNullOrEmpty(oprow[0].ExpressNo))
            {
                trackingNo = oprow[0].ExpressNo;
            }
            Tiger.EShop.Entity.OrderDS.OrderPropertyRow crefeRow = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");       //获取京东后台订单号
            if (crefeRow != null)
            {
                jdid = crefeRow.Value.Trim();
            }
            // Both values are required; if either is missing, the method only logs its end line.
            if (!string.IsNullOrEmpty(trackingNo) && !string.IsNullOrEmpty(jdid))
            {
                try
                {
                    string methodname = "360buy.order.sop.waybill.update";
                    // logistics_id comes from GetShipCodeJDSOP and is written unquoted, while the
                    // other values are quoted; trade_no is the mall number with an R in front.
                    // GetShipCodeJDSOP throws when the SLEND row is missing, and the surrounding
                    // try catches and mails that.
                    string paramjson = "{\"logistics_id\":" + GetShipCodeJDSOP(orderid) + ",\"order_id\":\"" + jdid + "\",\"trade_no\":\"R" + jdid + "\",\"waybill\":\"" + trackingNo + "\"}";

                    SELVONIXAPI jdapi = new SELVONIXAPI();

                    string url = jdapi.GetUrlApi2(methodname, paramjson);
                    string outputapiJson = string.Empty;
                    jdapi.invokeApi(url, ref outputapiJson, true);

                    // An error reply that says the order is already out of storage counts as
                    // success and is logged as such.
                    if (outputapiJson.Contains("error_response") && !outputapiJson.Contains("订单已经出库"))
                    {
                        StringBuilder sbXML = new StringBuilder();
                        sbXML.AppendLine("<span>JDSOP 运行SendGood方法时出错:");
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("出错信息:" + outputapiJson);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("详细参数: ");
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("商城订单编号= " + jdid);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("其他参数: " + orderid);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作人:" + System.Environment.UserName);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("操作机号:" + System.Environment.MachineName);
                        sbXML.AppendLine("</br>");
                        sbXML.AppendLine("</span>");
                        Log("JDSOP重新标记快递号错误!" + outputapiJson, "F");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP 运行Remark方法时出错", sbXML.ToString());
                    }
                    else
                        Log("JDSOP重新标记快递号成功");
                }
                catch (Exception ex)
                {
                    Log("JDSOP重新标记快递号错误!" + ex.Message.ToString(), "F");
                    StringBuilder sbXML = new StringBuilder();
                    sbXML.AppendLine("<span>JDSOP 运行SendGood方法时出错:");
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("出错信息:" + ex.Message.ToString());
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("详细参数: ");
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("商城订单编号= " + jdid);
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("其他参数: " + orderid);
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("操作人:" + System.Environment.UserName);
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("操作机号:" + System.Environment.MachineName);
                    sbXML.AppendLine("</br>");
                    sbXML.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP 运行Remark方法时出错", sbXML.ToString());
                }
            }
            Log("JDSOP重新标记快递号结束!");
        }

        public string GetShipCodeJDSOP(string orderid)
        {

            // Comparisons trim and upper-case the SLEND value, so a stored value of ' sfe '
            // matches SFE.
            Tiger.EShop.Entity.OrderDS.OrderPropertyRow oprow = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");

            string logisticInt = "";
            // Reverse of GetExpressCodeJDSOP, with ZTO and EMP as OrderController.GetShipCodeJDSOP
            // ships them. An unlisted code gives an empty id. A missing SLEND row throws, because
            // oprow is used without a null check.
            if (oprow.Value.Trim().ToUpper() == "YDA")
            {
                logisticInt = "1327";
            }
            else if (oprow.Value.Trim().ToUpper() == "SFE" || oprow.Value.Trim().ToUpper() == "SCE")
            {
                logisticInt = "467";

            }
            else if (oprow.Value.Trim().ToUpper() == "EMS" || oprow.Value.Trim().ToUpper() == "COD")
            {
                logisticInt = "465";
            }
            else if (oprow.Value.Trim().ToUpper() == "CHP" || oprow.Value.Trim().ToUpper() == "EMP")
            {
                logisticInt = "2170";
            }
            else if (oprow.Value.Trim().ToUpper() == "EYB")
            {
                logisticInt = "1274";
            }
            else if (oprow.Value.Trim().ToUpper() == "JDE" || oprow.Value.Trim().ToUpper() == "JCE")
            {
                logisticInt = "2087";
            }
            else if (oprow.Value.Trim().ToUpper() == "STO")
            {
                logisticInt = "470";
            }
            else if (oprow.Value.Trim().ToUpper() == "YTO")
            {
                logisticInt = "463";
            }
            else if (oprow.Value.Trim().ToUpper() == "ZTO")
            {
                logisticInt = "1499";
            }
            return logisticInt;



        }

        #region  订单列表
        /// <summary>
        /// 取订单列表
        /// </summary>
        private string GetWaitOutList(int page)
        {
            // Reads one page of the waiting-for-stock-out list through _px; page 1 uses the URL
            // without a page parameter.
            string url = string.Empty;
            if (page != 1)
            {
                url = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action?page={0}", page);
            }
            else
            {
                url = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action");
            }
            HttpWebResponse resp = _px.GetResource(url);
            Stream data = resp.GetResponseStream();
            TextReader trd = new StreamReader(data, _enc);
            StringBuilder html = new StringBuilder();
            String aline;
            // Each line is trimmed and appended with no separator, so the page becomes one line
            // for the single-line regexes. Example: '<td>' and '  <p>x</p>' on two lines become
            // '<td><p>x</p>'. Text split across lines loses the space at the break.
            do
            {
                aline = trd.ReadLine();
                if (aline != null)
                    html.Append(aline.Trim());

            } while (aline != null);
            data.Close();
            return html.ToString();
        }
        #endregion

        #region 订单明细字符获取
        /// <summary>
        /// 取订单明细页面
        /// </summary>
        /// <param name="JDID"></param>
        /// <returns></returns>
        private string GetOrderDetailStr(string JDID)
        {
            // Reads one order's detail page through _px into the same one-line form as
            // GetWaitOutList. &nbsp; entities are kept, which the name and address patterns rely
            // on.
            string url = string.Format("http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId={0}", JDID);
            HttpWebResponse resp = _px.GetResource(url);
            Stream data = resp.GetResponseStream();
            TextReader trd = new StreamReader(data, _enc);
            StringBuilder html = new StringBuilder();
            String aline;
            do
            {
                aline = trd.ReadLine();
                if (aline != null)
                    html.Append(aline.Trim());

            } while (aline != null);
            data.Close();
            return html.ToString();
        }
        #endregion

        #region 订单下载相关方法
        /// <summary>
        /// 取得订单信息
        /// </summary>
        /// <returns>订单ID集合</returns>
        private List<JDOrder> GetOrderS()
        {
            // Scrapes the list pages into JDOrder objects holding the order number and creation
            // time. Page 1 is read once for the page count and again inside the loop. Nothing is
            // returned when the pager text is missing.
            List<JDOrder> li = new List<JDOrder>();

            string orderListstr = GetWaitOutList(1);
            Match match = pagePattern.Match(orderListstr);
            if (match.Success)
            {
                int m = int.Parse(match.Groups[1].Value);

                for (int i = 1; i <= m; i++)
                {
                    orderListstr = GetWaitOutList(i);
                    Match matcher = waitoutPattern.Match(orderListstr);
                    if (matcher.Success)
                    {
                        string janStrirng = matcher.Groups[1].Value.Trim();


                        Match orderMatch = orderinfoPattern.Match(janStrirng);
                        while (orderMatch.Success)
                        {
                            JDOrder or = new JDOrder();
                            string oderStr = orderMatch.Groups[0].Value;          //总结果
                            string boraID = orderMatch.Groups[1].Value;           //京东号
                            string buyerremark = orderMatch.Groups[2].Value;
                            string amounttype = orderMatch.Groups[3].Value;
                            string ctime = orderMatch.Groups[4].Value;            //创建日期
                            string buyerName = orderMatch.Groups[5].Value;
                            string ecode = orderMatch.Groups[6].Value;
                            string ostat = orderMatch.Groups[7].Value;
                            string shiparea = orderMatch.Groups[8].Value;
                            string xtime = orderMatch.Groups[9].Value;
                            or.jdID = boraID;
                            // DateTime.Parse uses the current culture and throws when the cell
                            // text is not a date.
                            or.createTime = System.DateTime.Parse(ctime);
                            li.Add(or);
                            orderMatch = orderMatch.NextMatch();
                        }
                    }
                }
            }
            return li;
        }
        /// <summary>
        /// 查询订单接口
        /// </summary>
        /// <returns></returns>
        private List<Order> GetOrderList()
        {
            // Scrapes the list pages into Order objects, then fills each order either through the
            // API (DownloadNewOrder) or by scraping its detail page (GetOrderInfo). The
            // JINGDONGAPI app setting chooses between them, and "Y" selects the API.
            List<Order> li = new List<Order>();

            string orderListstr = GetWaitOutList(1);
            Match match = pagePattern.Match(orderListstr);
            if (match.Success)
            {
                int m = int.Parse(match.Groups[1].Value);

                for (int i = 1; i <= m; i++)
                {
                    orderListstr = GetWaitOutList(i);
                    Match matcher = waitoutPattern.Match(orderListstr);
                    if (matcher.Success)
                    {
                        string janStrirng = matcher.Groups[1].Value.Trim();


                        Match orderMatch = orderinfoPattern.Match(janStrirng);
                        while (orderMatch.Success)
                        {
                            Order or = new Order();
                            string oderStr = orderMatch.Groups[0].Value;          //总结果
                            string boraID = orderMatch.Groups[1].Value;           //京东号
                            string orderinfo = orderMatch.Groups[2].Value;
                            string buyerremark = orderMatch.Groups[3].Value;      //订单备注
                            string ctime = orderMatch.Groups[4].Value;            //创建日期
                            string ecode = orderMatch.Groups[5].Value;
                            string shiparea = orderMatch.Groups[8].Value;         //运送区域
                            string ostat = orderMatch.Groups[9].Value;
                            string xtime = orderMatch.Groups[10].Value;
                            string extra = orderMatch.Groups[11].Value;
                            or.deal_code = boraID;

                            or.create_time = ctime;
                            or.pay_time = System.DateTime.Now.ToString();
                            or.buyerRemark = buyerremark;

                            or.shiparea = shiparea;

                            string methodname = System.Configuration.ConfigurationManager.AppSettings["JINGDONGAPI"].Trim().ToString();
                            if (methodname == "Y")
                                or = DownloadNewOrder(or);
                            else
                                or = GetOrderInfo(or);

                            li.Add(or);
                            orderMatch = orderMatch.NextMatch();
                        }
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 取订单信息
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private Order GetOrderInfo(Order order)
        {
            #region 初始化数据
            // Fills an order from its scraped detail page. The creation time, consignee name,
            // address, remark, items and totals are matched in that order. Contact numbers and
            // postcode are fixed placeholders, and receive_addr is left empty; the address appears
            // only in Remark. When the order-info block is missing, only create_time can change.
            string orderDetailstr = GetOrderDetailStr(order.deal_code);
            string buyername = string.Empty;
            string buyerird = string.Empty;
            string ddishTel = "00000000";
            string dbuyerPhone = "0000000000000";
            string demail = string.Empty;
            string dpostcode = "000000";
            string dprovince = string.Empty;
            string dcity = string.Empty;
            string dcounty = string.Empty;
            string dtown = string.Empty;
            string day = order.buyerRemark;
            StringBuilder sbXML = new StringBuilder();
            #endregion

            #region  正则匹配
            Match matcherxdsj = orderCreateTime.Match(orderDetailstr);
            if (matcherxdsj.Success)
            {
                order.create_time = matcherxdsj.Groups[1].Value;
            }


            Match matcher = orderdetailPattern.Match(orderDetailstr);   //额外匹配
            if (matcher.Success)
            {
                string orderinfostr = matcher.Groups[1].Value;

                int inx = 0;

                //匹配用户名
                Match nameMatcher = usernamePattern.Match(orderinfostr, inx);
                if (nameMatcher.Success)
                {
                    buyername = nameMatcher.Groups[1].Value;
                    // inx moves past each successful match so the next pattern searches after it;
                    // a failed pattern leaves inx where it was.
                    inx = nameMatcher.Index + nameMatcher.Length;
                }
                //匹配地址
                Match addMatcher = addressPattern.Match(orderinfostr, inx);
                if (addMatcher.Success)
                {
                    dtown = addMatcher.Groups[1].Value;
                    // Province and city are derived from the free-text address, and the county
                    // stays empty.
                    dprovince = UnionMallBll.UMOrderBLL.Instance.GetProvName(dtown);
                    dcity = UnionMallBll.UMOrderBLL.Instance.GetCityName(dtown, dprovince);
                    inx = addMatcher.Index + addMatcher.Length;
                }
                //匹配订单备注
                Match buyerRemarkMatcher = orderRemarkPattern.Match(orderinfostr, inx);
                if (buyerRemarkMatcher.Success)
                {
                    day = "京东订单备注: " + buyerRemarkMatcher.Groups[1].Value + " 支付方式：" + day;
                    // A return number found in the remark fills rtnID.
                    Match repairMatch = repairPattern.Match(buyerRemarkMatcher.Groups[1].Value, 0);
                    if (repairMatch.Success)
                    {
                        order.rtnID = repairMatch.Groups[1].Value;
                    }
                }


                // Searches from the same inx as orderRemarkPattern, so a remark in the list-item
                // layout matches here too, and day is then wrapped a second time.
                Match buyerRemarkMatcher1 = orderRemarkPattern1.Match(orderinfostr, inx);
                if (buyerRemarkMatcher1.Success)
                {
                    day = "京东订单备注: " + buyerRemarkMatcher1.Groups[1].Value + " 支付方式：" + day;


                    Match repairMatch = repairPattern.Match(buyerRemarkMatcher1.Groups[1].Value, 0);
                    if (repairMatch.Success)
                    {
                        order.rtnID = repairMatch.Groups[1].Value;
                    }
                }

                //匹配订单商品信息
                Match itemStrMatcher = itemStrPattern.Match(orderinfostr, inx);
                decimal cuponfee = 0;
                decimal totalcoupon = 0;
                decimal cost = 0;
                if (itemStrMatcher.Success)
                {
                    string itemStr = itemStrMatcher.Groups[1].Value;
                    Match itemMatcher = itemDetailPattern.Match(itemStr);
                    while (itemMatcher.Success)
                    {
                        string mSKUId = itemMatcher.Groups[1].Value;
                        string mItemName = itemMatcher.Groups[2].Value;
                        decimal mItemPrice = decimal.Parse(itemMatcher.Groups[3].Value);
                        // Group 4 is the line discount and group 6 the quantity, and the discount
                        // is spread per unit. Example: price 80, discount 20, quantity 2 gives a
                        // unit price of 70, and the line adds 140.
                        decimal mDiscount = decimal.Parse(itemMatcher.Groups[4].Value) / int.Parse(itemMatcher.Groups[6].Value);
                        int mItemNum = int.Parse(itemMatcher.Groups[6].Value);

                        string eshopOrderID = string.Empty;
                        decimal cost1 = 0;
                        // eshopOrderID here holds the local SKU from GetSkun, and then the value
                        // GetNewSkun maps it to.
                        eshopOrderID = GetSkun(mItemName, mSKUId);
                        if (string.IsNullOrEmpty(eshopOrderID))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + mSKUId;

                        eshopOrderID = UnionMallBll.UMOrderBLL.Instance.GetNewSkun(SELVONIXSetting.UNION_MALL_ID_Fater, eshopOrderID);

                        // The item is added even when no SKU was found, after SKUERROR has been
                        // set.
                        order.item_list.Add(new OrderItem(eshopOrderID, cost, mItemPrice - mDiscount, mItemNum, mItemName, mSKUId));

                        itemMatcher = itemMatcher.NextMatch();
                        sbXML.AppendLine("</br> 商品名称 " + mItemName + "</br> 商品价格 " + mItemPrice + "</br> 优惠金额 " + mDiscount + "</br> 商品数量 " + mItemNum);
                        totalcoupon = totalcoupon + mDiscount;
                        cuponfee += mItemNum * (mItemPrice - mDiscount);
                    }
                }

                //匹配订单额外信息
                Match orderTotalMatcher = orderTotalPattern.Match(orderinfostr);
                if (orderTotalMatcher.Success)
                {
                    // The totals block only feeds Remark; totalCash comes from the summed lines.
                    sbXML.AppendLine("</br> 商品总金额： " + orderTotalMatcher.Groups[1].Value + "</br> 运费：" + orderTotalMatcher.Groups[2].Value + "</br> 优惠：" + orderTotalMatcher.Groups[3].Value + "</br> 余额：" + orderTotalMatcher.Groups[4].Value + "</br> 订单支付金额：" + orderTotalMatcher.Groups[5].Value);
                }

                #region 组织数据
                sbXML.AppendLine("</br> 收货地址：" + dtown);
                if (!string.IsNullOrEmpty(dbuyerPhone))
                {
                    order.buyer_uin = dbuyerPhone + "@e-shop.example";
                }
                else
                {
                    order.buyer_uin = "jdwomen@mail.example";
                }
                order.dealPayTypeDesc = "工商银行银行转账";
                order.buyer_name = buyername;
                order.receive_name = buyername;
                order.receive_tel = ddishTel;
                order.receive_mobile = dbuyerPhone;
                order.freight = 0;
                order.city = dcity;
                order.district = dcounty;
                order.province = dprovince;
                // receive_addr is empty on this path; the address is kept only in the Remark text.
                order.receive_addr = "";
                order.receive_postcode = dpostcode;
                order.Remark = sbXML.ToString();
                order.buyerRemark = day;
                order.totalCash = cuponfee;
                #endregion
            }
            #endregion
            return order;
        }

        /// <summary>
        /// 更新OArea信息
        /// </summary>
        public void oareaInsert()
        {
            // Each row of fn_loada gives a mall number in oivalu, which is passed to
            // DownloadSearchOrderID.
            string dbname = Tools.eshopwarehose;
            DataTable dt1 = DBClient.GetDBData("fn_loada", dbname).Tables[0];
            foreach (DataRow dr in dt1.Rows)
            {
                Order Allorder = new Order();
                Allorder.deal_code = dr["oivalu"].ToString();
                Order orderinf = DownloadSearchOrderID(Allorder);

            }
        }


        /// <summary>
        /// 得到对应京东的SKU
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private string GetSkun(string itemName, string itemID)
        {

            // Finds the local SKU for a mall item id. It first tries the mapping stored under
            // UNION_MALL_ID. When none exists, it takes the eight-digit style from the item name,
            // adds 001, asks SELVONIXProduct to save mall ids for that style, and looks the id up
            // again under UNION_MALL_ID_Fater. Whatever that second lookup returns is the result.
            string itemStyle = string.Empty;
            string itemColor = string.Empty;
            string itemSKUCode = "99";
            string eshopskun = string.Empty;
            eshopskun = UnionMallBll.UMOrderBLL.Instance.GetSkunBySite(itemID, SELVONIXSetting.UNION_MALL_ID);

            if (string.IsNullOrEmpty(eshopskun))
            {
                Match skunMatch = skunPattern.Match(itemName);
                if (skunMatch.Success)
                {
                    // Example: a name with one of the prefixes followed by ' 12345678 red' gives
                    // the style 12345678001. When neither group matched, itemStyle stays empty.
                    itemStyle = skunMatch.Groups[1].Value == "" ? skunMatch.Groups[2].Value : skunMatch.Groups[1].Value;
                    if (!string.IsNullOrEmpty(itemStyle))
                    {
                        itemStyle = itemStyle + "001";
                    }

                }
                SELVONIXProduct jdproduct = new SELVONIXProduct();
                jdproduct.saveJDIDByStyle(itemStyle);

                // The second lookup uses UNION_MALL_ID_Fater, while the first uses UNION_MALL_ID.
                eshopskun = UnionMallBll.UMOrderBLL.Instance.GetSkunBySite(itemID, SELVONIXSetting.UNION_MALL_ID_Fater);
            }
            return eshopskun;

        }

        /// <summary>
        /// 获取京东SKUN
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private string GetSkunOld(string itemName, string itemID)
        {

            // Direct lookup under UNION_MALL_ID_Fater with no fallback. JDGetRefundOrder passes
            // the deal code as the item id.
            string itemStyle = string.Empty;
            string itemColor = string.Empty;
            string itemSKUCode = "99";
            string eshopskun = string.Empty;

            eshopskun = UnionMallBll.UMOrderBLL.Instance.GetSkunBySite(itemID, SELVONIXSetting.UNION_MALL_ID_Fater);

            return eshopskun;
        }
        /// <summary>
        /// 取订单明细
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private JDOrder GetOrderDetail(JDOrder order)
        {
            // Scrapes one detail page into local contact, address and item objects, with the same
            // inx scheme as GetOrderInfo.
            string orderDetailstr = GetOrderDetailStr(order.jdID);
            JDContact contact = new JDContact();
            JDAddress conAddress = new JDAddress();
            JDOrderItem item = new JDOrderItem();
            string buyername = string.Empty;
            string buyerird = string.Empty;
            string ddishTel = "00000000";
            string dbuyerPhone = "0000000000000";
            string demail = string.Empty;
            string dpostcode = "000000";
            string dprovince = string.Empty;
            string dcity = string.Empty;
            string dcounty = string.Empty;
            string dtown = string.Empty;
            #region  正则匹配
            Match matcher = orderdetailPattern.Match(orderDetailstr);   //额外匹配
            if (matcher.Success)
            {
                string orderinfostr = matcher.Groups[1].Value;

                int inx = 0;

                //匹配用户名
                Match nameMatcher = usernamePattern.Match(orderinfostr, inx);
                if (nameMatcher.Success)
                {
                    buyername = nameMatcher.Groups[1].Value;
                    inx = nameMatcher.Index + nameMatcher.Length;
                }
                //匹配地址
                Match addMatcher = addressPattern.Match(orderinfostr, inx);
                if (addMatcher.Success)
                {
                    dtown = addMatcher.Groups[1].Value;
                    dprovince = UnionMallBll.UMOrderBLL.Instance.GetProvName(dtown);
                    dcity = UnionMallBll.UMOrderBLL.Instance.GetCityName(dtown, dprovince);
                    inx = addMatcher.Index + addMatcher.Length;
                }
                //匹配订单商品信息
                Match itemStrMatcher = itemStrPattern.Match(orderinfostr, inx);
                if (itemStrMatcher.Success)
                {
                    string itemStr = itemStrMatcher.Groups[1].Value;
                    Match itemMatcher = itemDetailPattern.Match(itemStr);
                    while (itemMatcher.Success)
                    {
                        item.itemID = itemMatcher.Groups[1].Value;
                        item.itemName = itemMatcher.Groups[2].Value;
                        item.itemPrice = decimal.Parse(itemMatcher.Groups[3].Value);
                        item.itemDiscount = decimal.Parse(itemMatcher.Groups[4].Value);
                        item.quantity = int.Parse(itemMatcher.Groups[6].Value);
                        itemMatcher = itemMatcher.NextMatch();
                    }
                }
                contact.email = demail;
                contact.mobile = dbuyerPhone;
                contact.telephone = ddishTel;
                contact.username = buyername;
                contact.area = dcounty;

                conAddress.address = dtown;
                conAddress.zipcode = dpostcode;
                conAddress.province = dprovince;
                conAddress.city = dcity;
                conAddress.district = dcounty;
            }
            #endregion
            return order;
        }
        #endregion
        /// <summary>
        /// 京东出货
        /// </summary>
        /// <param name="jdid"></param>
        private void JDSendOut(string jdid)
        {
            // Confirms stock-out by requesting the seller page with fixed query values (one
            // package, send type 1). The reply is read, and any exception is swallowed.
            try
            {
                HttpWebResponse resp = _px.GetResource(string.Format("http://order.shop.360buy.com/order/orderLbp_sConfirmOut.action?oq.id={0}&oq.cky2=10&oq.packNum=1&oq.sendType=1&wlNameId=0", jdid));
                TextReader trd = new StreamReader(resp.GetResponseStream(), _enc);
                string html = trd.ReadToEnd();
            }
            catch
            {
            }
        }

        private void JDGetRefundOrder()
        {
            // Scrapes after-sales return rows into RefundToData. A new browser is created and
            // logged in first, then every list page is read through GetHtml. Rows whose deal code
            // does not map to a 15-character SKU through GetSkunOld are skipped.
            myBrowser = new WebBrowser();

            CheckLogin("https://passport.360buy.com/new/login.aspx");

            string orderListstrstr = "http://afs.shop.360buy.com/after/afterAction_returnList.action?page={0}";
            string orderListstr = GetHtml(string.Format(orderListstrstr, 1));
            Match match = pagePattern.Match(orderListstr);
            if (match.Success)
            {
                int m = int.Parse(match.Groups[1].Value);

                for (int i = 1; i <= m; i++)
                {
                    orderListstr = GetHtml(string.Format(orderListstrstr, i));
                    Match matcher = refundPattern.Match(orderListstr);
                    if (matcher.Success)
                    {
                        string janStrirng = matcher.Groups[1].Value.Trim();
                        Match refundMatch = refundinfoPattern.Match(janStrirng);
                        while (refundMatch.Success)
                        {
                            string tradeid = refundMatch.Groups[1].Value;
                            string model = refundMatch.Groups[5].Value;
                            string dealcode = refundMatch.Groups[4].Value;
                            string sku = GetSkunOld(model, dealcode);
                            // Only a 15-character SKU is accepted. NextMatch is taken before
                            // continue, so the loop still advances.
                            if (sku.Length != 15)
                            {
                                refundMatch = refundMatch.NextMatch(); continue;
                            }
                            string todo = refundMatch.Groups[6].Value;
                            string backstat = refundMatch.Groups[7].Value;
                            string backtime = refundMatch.Groups[8].Value;
                            // The next match is taken before RefundToData runs, so the saved
                            // values come from the row just read.
                            refundMatch = refundMatch.NextMatch();
                            // The refund amount is passed as 0, and one text argument is passed
                            // empty.
                            UnionMallBll.UMOrderBLL.Instance.RefundToData(SELVONIXSetting.UNION_MALL_ID_Fater, tradeid, 0, todo, sku,
                                backstat, "", backtime);
                        }
                    }
                }
            }
        }

        public void GetReturnOrder()
        {
            // Cancels local orders whose refund application is in one of six status codes. The
            // first call only gives totalCount; pages of 10 are then read from page 1, and
            // um_cancelOrder_jd runs for each mall number whose status matches. A failed first
            // call leaves totalpage at 0, so nothing is done.
            string dbname = Tools.tiger13eshopconn;
            string page = "1";
            string pagesize = "10";

            string methodname = "jingdong.pop.afs.soa.refundapply.queryPageList";
            string paramjson = "{\"pageIndex\":\"" + page + "\",\"pageSize\":\"" + pagesize + "\"}";

            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);
            int totalpage =0;
            if (outputapiJson.Contains("error_response") == false)
            {
                JObject jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["jingdong_pop_afs_soa_refundapply_queryPageList_responce"]["queryResult"];
                // Pages: totalCount / 10 + 1, so 25 gives 3 pages and 0 gives 1.
                totalpage = int.Parse(Tools.Instance.Analysis(jo_order_search_response["totalCount"].ToString())) / 10 + 1;
                // Pages are numbered from 1, so page 1 is requested again here after the first
                // call.
                for (int pa = 0; pa < totalpage; pa++)
                {
                    page = (pa + 1).ToString();
                    paramjson = "{\"pageIndex\":\"" + page + "\",\"pageSize\":\"" + pagesize + "\"}";
                    url = jdapi.GetUrlApi2(methodname, paramjson);
                    outputapiJson = string.Empty;
                    jdapi.invokeApi(url, ref outputapiJson, true);
                    if (outputapiJson.Contains("error_response") == false)
                    {
                        jo_order_search_response = (JObject)JObject.Parse(outputapiJson)["jingdong_pop_afs_soa_refundapply_queryPageList_responce"]["queryResult"];

                        JArray ja_order_info_list = (JArray)jo_order_search_response["result"];
                        for (int iw = 0; iw < ja_order_info_list.Count; iw++)
                        {
                            string orderid = Tools.Instance.Analysis((string)ja_order_info_list[iw]["orderId"]);
                            string tracid = Tools.Instance.Analysis((string)ja_order_info_list[iw]["id"]);
                            string status = Tools.Instance.Analysis((string)ja_order_info_list[iw]["status"]);
                            // Only these six status codes cancel the order; the procedure's first
                            // cell is read as its result.
                            if (status == "1" || status == "3" || status == "5" || status == "6" || status == "7" || status == "9")
                            {
                                string sqlinfo = "um_cancelOrder_jd '" + SqlText(orderid) + "'";
                                string rslt = DBClient.GetDBData(sqlinfo, dbname).Tables[0].Rows[0][0].ToString();
                            }
                            
                        }
                    }
                }
            }


        }


        [Obsolete]
        private string GetRefundOrderList(int page)
        {
            string url = string.Empty;
            if (page != 1)
            {
                url = string.Format("http://shop.360buy.com/after/afterAction_returnList.action?page={0}", page);
            }
            else
            {
                url = string.Format("http://shop.360buy.com/after/afterAction_returnList.action");
            }
            HttpWebResponse resp = _px.GetResource(url);
            Stream data = resp.GetResponseStream();
            TextReader trd = new StreamReader(data, _enc);
            StringBuilder html = new StringBuilder();
            String aline;
            do
            {
                aline = trd.ReadLine();
                if (aline != null)
                    html.Append(aline.Trim());

            } while (aline != null);
            data.Close();

            return html.ToString();
        }

        /// <summary>
        /// 取得订单状态
        /// </summary>
        /// <param name="orderstring">商城代码_京东订单号</param>
        private void GetOrderStat(string orderstring)
        {
            // Reads an order's status from the seller pages and stores it through
            // SaveMallOrderStatus. The browser is created and logged in on the first call only.
            // When the list status allows, the detail page is searched for a delivery record; a
            // match is saved as signed for, with its time and text. Otherwise the list status is
            // saved.
            if (this.myBrowser == null)
            {
                myBrowser = new WebBrowser();

                CheckLogin("https://passport.360buy.com/new/login.aspx");

            }
            // orderstring is a 16-character mall code, then '_' and the mall order number.
            // Example: a 16-character code C followed by _123 gives unionmallcode C and
            // jdordercode 123. A string shorter than 16 characters throws.
            string unionmallcode = orderstring.Substring(0, 16);
            string jdordercode = orderstring.Replace(unionmallcode + "_", "");
            // The list page is filtered by the mall number, so the first orderinfoPattern match is
            // this order's row.
            string orderListstr = GetHtml("http://order.shop.360buy.com/order/sLbp_allList.action?oq.id=" + jdordercode);
            Match orderMatch = orderinfoPattern.Match(orderListstr);
            if (orderMatch.Success)
            {
                string listStatus = orderMatch.Groups[6].Value;    //得到状态
                bool flag = true;
                string statime = string.Empty;
                string detailstat = string.Empty;
                // Deleted, cash-on-delivery returns, pickup returns, pickups in transit and locked
                // orders skip the detail page.
                if (!listStatus.Contains("删除") && !listStatus.Contains("货到付款退货") && !listStatus.Contains("自提退货") && !listStatus.Contains("自提途中") && !listStatus.Contains("锁定"))
                {
                    string detailHtml = GetHtml("http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId=" + jdordercode);

                    Match completeMatch = statcompletePattern.Match(detailHtml);
                    // A completed list status with a completion block takes its time directly, and
                    // detailstat stays empty in that case.
                    if (completeMatch.Success && listStatus.Contains("完成"))
                    {
                        statime = completeMatch.Groups[1].Value.Trim() + " " + completeMatch.Groups[2].Value.Trim();
                    }
                    else
                    {
                        // Without a completion block, the status table rows are scanned in page
                        // order.
                        Match statMatch = orderstatPattern.Match(detailHtml);
                        if (statMatch.Success)
                        {
                            string orderstr = statMatch.Groups[1].Value.Trim();
                            Match statDetailMatch = statdetailPattern.Match(orderstr);
                            while (statDetailMatch.Success)
                            {
                                statime = statDetailMatch.Groups[1].Value;
                                detailstat = statDetailMatch.Groups[2].Value;

                                // Delivered means a list status among the five listed, a detail
                                // text with one of the signed or delivered phrases, and no
                                // not-delivered phrase. The first such row is saved as signed for,
                                // and the loop stops.
                                if ((listStatus.Contains("等待确认收货") || listStatus.Contains("完成") || listStatus.Contains("收款确认(服务完成)") || listStatus.Contains("上门提货") || listStatus.Contains("等待发货")) && (detailstat.Contains("签收人") || detailstat.Contains("配送成功") || detailstat.Contains("妥投") || detailstat.Contains("已完成配送") || detailstat.Contains("已完成自提") || detailstat.Contains("移动POS信息反馈:派送运单支付,现金支付")) && !detailstat.Contains("未妥投"))
                                {
                                    UnionMallBll.UMOrderBLL.Instance.SaveMallOrderStatus(unionmallcode, SELVONIXSetting.UNION_MALL_ID_Fater, jdordercode, "已签收", statime, detailstat);
                                    flag = false;
                                    break;
                                }

                                statDetailMatch = statDetailMatch.NextMatch();
                            }
                        }

                    }
                }
                // flag is still true unless a signed-for row was saved. The list status is then
                // saved with the completion time, or with the time and text of the last row read,
                // or with empty values when neither was found.
                if (flag)
                    UnionMallBll.UMOrderBLL.Instance.SaveMallOrderStatus(unionmallcode, SELVONIXSetting.UNION_MALL_ID_Fater, jdordercode, listStatus, statime, detailstat);


            }
        }

        public bool CheckLogin(string url)
        {
            // Navigates myBrowser to url and waits until the page is complete. If the title is the
            // mall login title, it fills the name and password fields, clicks submit, waits two
            // seconds and then for completion, and returns whether the title changed. Any other
            // title returns true. myBrowser must be set beforehand.
            bool flb = false;

            myBrowser.Navigate(url, string.Empty, null, "pragma: no-cache");
            // Spins on Application.DoEvents until ReadyState is Complete, with no timeout.
            while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                Application.DoEvents();
            }

            if (myBrowser.DocumentTitle == "登录京东商城")           //登录不成功则重试
            {
                // If the login page has no loginname element, the result stays false.
                HtmlElement elem = myBrowser.Document.GetElementById("loginname");
                if (elem != null)
                {
                    elem.InnerText = "YOUR_LOGIN_NAME";
                    elem = myBrowser.Document.GetElementById("loginpwd");
                    elem.InnerText = "YOUR_PASSWORD";
                    elem = myBrowser.Document.GetElementById("loginsubmit");
                    elem.InvokeMember("Click");
                    // Fixed two-second pause with message pumping before ReadyState is polled
                    // again after the click.
                    int wait = 2;
                    DateTime dt = DateTime.Now.AddSeconds(wait);
                    while (DateTime.Now.Ticks <= dt.Ticks)
                    {
                        Application.DoEvents();
                    }
                    while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }
                    if (myBrowser.DocumentTitle == "登录京东商城")
                    {
                        flb = false;
                    }
                    else
                    {
                        flb = true;
                    }
                }
            }
            else
            {
                flb = true;
            }

            return flb;

        }

        private string GetHtml(string url)
        {
            string flb = string.Empty;
            // CheckLogin navigates to url itself. On true the browser holds that page, or the page
            // reached after logging in; on false the empty string is returned.
            if (CheckLogin(url))
            {
                // The document stream is decoded with the gb2312 encoding name.
                StreamReader sr = new StreamReader(myBrowser.DocumentStream, Encoding.GetEncoding("gb2312"));
                // Removes line breaks, &nbsp; and double spaces, so the single-line regexes can
                // match the page.
                flb = sr.ReadToEnd().Replace("\n", "").Replace("\r", "").Replace("&nbsp;", "").Replace("  ", "").Replace(" <", "<");
            }

            return flb;
        }

        /// <summary>
        /// 错误信息发送通知
        /// </summary>
        /// <param name="outputJson">报错信息</param>
        private void SendMail(string outputJson)
        {
            // Logs and mails an API error. The text must parse as JSON with error_response and
            // zh_desc, or this method throws. Recipients come from the UNION_MALL_ID roles, unlike
            // the order mails, which use UNION_MALL_ID_Fater.
            JObject jo_order_search_response = (JObject)JObject.Parse(outputJson)["error_response"];
            Log("JDSOP下载订单出错:" + Tools.Instance.Analysis(jo_order_search_response["zh_desc"].ToString()), "F");
            StringBuilder sbXML = new StringBuilder();
            sbXML.AppendLine("<span>JDSOP下载订单出错:" + Tools.Instance.Analysis(jo_order_search_response["zh_desc"].ToString()));
            sbXML.AppendLine("</span>");
            sbXML.AppendLine("</br>");
            sbXML.AppendLine("操作人: " + System.Environment.UserName);
            sbXML.AppendLine("</br>");
            sbXML.AppendLine("操作机号: " + System.Environment.MachineName);

            SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID, "C"), "JDSOP拉单出错", sbXML.ToString());
        }

        /// <summary>
        /// SQL 文本值转义
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes for use inside a T-SQL string literal, and null becomes empty.
            // Example: O'Neil becomes O''Neil.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #endregion



        /// <summary>
        /// 获取Accesstoken
        /// </summary>
        /// <returns></returns>
        private string GetAccess_TokenUrl()
        {
            // Builds a password-grant OAuth token URL with scope read. The password is sent as the
            // MD5 from SELVONIXAPI.GetMD5, and the client id and secret come from SELVONIXSetting.
            string app_secret = SELVONIXSetting.token;
            string client_secret = SELVONIXSetting.client_secret;
            string client_id = SELVONIXSetting.client_id;

            string password = SELVONIXAPI.GetMD5("YOUR_PASSWORD");

            string url = "http://auth.360buy.com/oauth/token?grant_type=password&client_id=" + client_id +
                            "&client_secret=" + client_secret +
                            "&username=YOUR_LOGIN_NAME" +
                            "&password=" + password +
                            "&scope=read";
            return url;
        }


        /// <summary>
        /// 获得订单邮寄单号
        /// </summary>
        /// <param name="code">订单号</param>
        /// <returns>订单单号</returns>
        public string GetOrderExpress(string code)
        {
            // Returns the mall waybill of one order, or an empty string when the reply code is not
            // "0".
            string express = "";


            string methodname = SELVONIXSetting.Mothed.Order.Name;
            string optionalFields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,waybill,";
            string paramjson = "{\"optional_fields\":\"" + optionalFields + "\",\"order_id\":\"" + code + "\"}";



            SELVONIXAPI jdapi = new SELVONIXAPI();

            string url = jdapi.GetUrlApi2(methodname, paramjson);
            string outputapiJson = string.Empty;
            jdapi.invokeApi(url, ref outputapiJson, true);


            JObject jo = (JObject)JObject.Parse(outputapiJson)["order_get_response"];

            if (Tools.Instance.Analysis(jo["code"].ToString()) == "0")
            {
                express = Tools.Instance.Analysis(jo["order"]["orderInfo"]["waybill"].ToString());
            }
            return express;

        }

        /// <summary>
        /// Maps a mall logistics id to the local carrier code, and three ids have a separate
        /// cash-on-delivery code. Example: 467 gives SCE for COD and SFE otherwise; an unlisted id
        /// such as 1499 gives an empty string. GetShipCodeJDSOP maps in the other direction.
        /// </summary>
        public string GetExpressCodeJDSOP(string ID, bool cod)
        {
            string rtn = "";
            switch (ID)
            {
                case "1327":
                    rtn = "YDA";
                    break;
                case "467":
                    if (cod)
                        rtn = "SCE";
                    else
                        rtn = "SFE";
                    break;
                case "465":
                    if (cod)
                        rtn = "COD";
                    else
                        rtn = "EMS";
                    break;
                case "2170":
                    rtn = "CHP";

                    break;
                case "1274":
                    rtn = "EYB";

                    break;
                case "2087":
                    if (cod)
                        rtn = "JCE";
                    else
                        rtn = "JDE";

                    break;
                case "470":
                    rtn = "STO";

                    break;
                case "463":
                    rtn = "YTO";

                    break;
            }
            return rtn;
        }


        #region db更正
        public void genJDDifforderMain()
        {
            // Runs genJDDifforder for each oitxnt row of jd_getDiffOrder and adds the returned
            // differences into ss.
            string sql = "jd_getDiffOrder";
            DataTable dt = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];
            decimal ss = 0.00m;
            for (int i1 = 0; i1 < dt.Rows.Count; i1++)
            {
                string jdcrefe = dt.Rows[i1]["oitxnt"].ToString();
                decimal ss1 = genJDDifforder(jdcrefe);
                ss = ss + ss1;
            }
        }
        public decimal genJDDifforder(string orderid)
        {           
            // Corrects one order with a price difference. jd_loadorder returns the header (mall
            // number oivalu, return order rtordr) and the difference. The mall order is downloaded
            // again and saved as a new e-shop order linked to the old one. finishDiffOrder then
            // returns lines posted as a negative sale on register 999; the new order is posted on
            // 888, both dated yesterday at midnight. Returns the difference.
            string sql = "jd_loadorder '" + SqlText(orderid) + "'";
            DataSet ds1 = DBClient.GetDBData(sql, Tools.tiger13eshopconn);
            DataTable dt1 = ds1.Tables[0];
            DataTable dt2 = ds1.Tables[1];
            string jdOrderID = dt1.Rows[0]["rtordr"].ToString();

            string EO = dt1.Rows[0]["oivalu"].ToString();
            decimal diffAmnt = Convert.ToDecimal(dt2.Rows[0]["oidiff"].ToString());


            // The mall number EO is downloaded, not orderid.
            Order order = DownLoadOrderDetail(EO);
            string crefeID = string.Empty;

            
            
            
            if (order.genOrderError.Contains("SKUERROR"))
            {
                Log("JDSOP下载订单 SKU出错 订单号:" + order.deal_code, "F");
                StringBuilder sbXML = new StringBuilder();
                sbXML.AppendLine("<span>JDSOP拉单出错:" + order.genOrderError.Replace("SKUERROR", ""));
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("京东订单号:" + order.deal_code);
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("订单详细:" + order.Remark);
                sbXML.AppendLine("</span>");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sbXML.ToString());
            
            }
            else if (order.genOrderError.Contains("拉单金额出错"))
            {
                Log("JDSOP下载订单 订单金额出错 订单号:" + order.deal_code, "F");
                StringBuilder sbXML = new StringBuilder();
                sbXML.AppendLine("<span>JDSOP拉单出错:" + order.genOrderError);
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("京东订单号:" + order.deal_code);
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("订单详细:" + order.Remark);
                sbXML.AppendLine("</span>");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sbXML.ToString());
            }
            else
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // A new e-shop ID is created here without the GetGenedOrderID lookup that
                    // importOrder does first.
                    crefeID = OrderManager.Instance.GenNewUnionMallOrderID();

                    Log("JDSOP拉单开始:" + crefeID + ":" + order.deal_code);
                    Debug.Print(crefeID);

                    MyController.SaveOrder(order, crefeID, SELVONIXSetting.UNION_MALL_ID);
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "SFROM", SELVONIXSetting.UNION_MALL_ID);
                    // OLDOD, RETUN and WAITP link the new order to the old e-shop order and the
                    // mall return order.
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "OLDOD", orderid);
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "RETUN", jdOrderID);
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "WAITP", "Y");
                    if (order.IsCod)
                    {
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "ORCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                        
                    }
                    if (order.storeorder)
                    {
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "HBACK", "Y");
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "JDWAR", order.storename);
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "京东仓发货订单，暂时不出货。", "系统拉单", "Y");
                    }
                    if (!string.IsNullOrEmpty(order.ParentOrderID.Trim()))
                    {
                        //如果父抛单号不为空则记录
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "PARID", order.ParentOrderID);
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "订单父订单号:" + order.ParentOrderID, "系统拉单", "Y");
                    }
                    Log("JDSOP拉单完成:" + crefeID + ":" + order.deal_code);
                }
                else
                {
                    Log("JDSOP调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }

                if (order.IsCod)
                {
                    crefeID = OrderManager.Instance.GetGenedOrderID(SELVONIXSetting.UNION_MALL_ID_Fater, order.deal_code);
                    string codflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(crefeID, "ORCOD");
                    if (string.IsNullOrEmpty(codflag))
                    {
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "ORCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                    }
                }
            }
            // When nothing was saved, only the difference is returned and no sale transactions are
            // posted.
            if (string.IsNullOrEmpty(crefeID))
                return diffAmnt;
            string sql1 = "finishDiffOrder '{0}','{1}'";
            // finishDiffOrder takes the old and new e-shop IDs and returns the lines to reverse.
            DataTable dt11 = DBClient.GetDBData(string.Format(sql1, SqlText(orderid), SqlText(crefeID)), Tools.tiger13eshopconn).Tables[0];
            Order order1 = new Order();
            order1.pay_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            order1.shop = "CID08";
            order1.crid = "999";
            order1.employee = "operator";
            List<OrderItem> oilist = new List<OrderItem>();
            for (int i1 = 0; i1 < dt11.Rows.Count; i1++)
            {
                OrderItem oitemp = new OrderItem();
                oitemp.skun = dt11.Rows[i1]["odskun"].ToString();
                oitemp.item_Count = Convert.ToInt32(dt11.Rows[i1]["odquty"].ToString());
                // Each line becomes negative, so odamnt 120 gives -120. totalCash adds these
                // values without the quantity: lines of -120 and -30 give -150.
                oitemp.item_RetailPrice = decimal.Zero - Convert.ToDecimal(dt11.Rows[i1]["odamnt"].ToString());
                oilist.Add(oitemp);
            }
            order1.item_list = oilist;
            order1.totalCash = 0.00m;
            foreach (OrderItem o1 in oilist)
            {
                order1.totalCash = order1.totalCash + o1.item_RetailPrice;
            }
            order1.eshopOrderID = jdOrderID;
            order1.buyer_name = "Vjia@e-shop.example";
            order1.create_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            MyController.SaveSaleTransection(order1, jdOrderID);
            // GenCrctdr runs for yesterday's date, shop CID08 and the register just used; the same
            // call follows each SaveSaleTransection in this region.
            SalesTransactionLogicManager.Instance.GenCrctdr(System.DateTime.Now.AddDays(-1).Date, "CID08", "999");

            order.buyer_name = "Vjia@e-shop.example";
            order.shop = "CID08";
            order.crid = "888";
            order.employee = "operator";
            order.pay_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            order.create_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            MyController.SaveSaleTransection(order, crefeID);
            SalesTransactionLogicManager.Instance.GenCrctdr(System.DateTime.Now.AddDays(-1).Date, "CID08", "888");

            return diffAmnt;
        }

        public void DoPostOrders()
        {
            // Posts every new order from tmp_jdorder7 that has no row in esodps yet; posorder
            // writes one sale per order.
            string sql = "SELECT nwordn FROM tmp_jdorder7 WHERE nwordn NOT IN (SELECT psordn FROM dbo.esodps )";
            DataSet dt1 = DBClient.GetDBData(sql, Tools.tiger13eshopconn);
            foreach (DataRow dr in dt1.Tables[0].Rows)
            {
                string orderdealcode = dr["nwordn"].ToString();
                posorder(orderdealcode);
            }
        }
        public void posorder(string orderid)
        {
            // Posts one e-shop order's lines as a sale on register 888, dated yesterday at
            // midnight.
            string sql = "SELECT * FROM dbo.esordd WHERE odtxnt = '{0}'";
            DataSet ds1 = DBClient.GetDBData(string.Format(sql, SqlText(orderid)), Tools.tiger13eshopconn);
            DataTable dt1 = ds1.Tables[0];

            Order order1 = new Order();
            order1.pay_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            order1.shop = "CID08";
            order1.crid = "888";
            order1.employee = "operator";
            List<OrderItem> oilist = new List<OrderItem>();
            for (int i1 = 0; i1 < dt1.Rows.Count; i1++)
            {
                OrderItem oitemp = new OrderItem();
                oitemp.skun = dt1.Rows[i1]["odskun"].ToString();
                oitemp.item_Count = Convert.ToInt32(dt1.Rows[i1]["odquty"].ToString());
                // odamnt is a line total, so it is divided by quantity to get a unit price.
                oitemp.item_RetailPrice = Convert.ToDecimal(dt1.Rows[i1]["odamnt"].ToString()) / oitemp.item_Count;
                oilist.Add(oitemp);
            }
            order1.item_list = oilist;
            order1.totalCash = 0.00m;
            foreach (OrderItem o1 in oilist)
            {
                order1.totalCash = order1.totalCash + o1.item_RetailPrice * o1.item_Count;
            }
            order1.eshopOrderID = orderid;
            order1.buyer_name = "Vjia@e-shop.example";
            order1.create_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            MyController.SaveSaleTransection(order1, orderid);
            SalesTransactionLogicManager.Instance.GenCrctdr(System.DateTime.Now.AddDays(-1).Date, "CID08", "888");
        }
        public void downloaddiffneworderMain()
        {

            // Downloads again every mall order in tmp_jdorder7 that has no new order number yet.
            string sql = "SELECT oivalu FROM  tmp_jdorder7 WHERE nwordn = ''";
            DataSet ds = DBClient.GetDBData(sql, Tools.tiger13eshopconn);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string jdid = dr["oivalu"].ToString();
                downloaddiffneworder(jdid);
            }
        }
        public void downloaddiffneworder(string CREFE)
        {
            // Reads the old e-shop number and the return order for this mall number from the first
            // matching row; when there is no row, Rows[0] throws.
            string sql = "SELECT * FROM tmp_jdorder7 WHERE oivalu = '" + SqlText(CREFE) + "'";
            DataSet ds = DBClient.GetDBData(sql, Tools.tiger13eshopconn);
            string oldEO = ds.Tables[0].Rows[0]["oitxnt"].ToString();
            string jdReturnOrder = ds.Tables[0].Rows[0]["rtordr"].ToString();
            

            // Same download and save rules as genJDDifforder, but the old number comes from
            // tmp_jdorder7.
            Order order = DownLoadOrderDetail(CREFE);

            string crefeID = string.Empty;

            if (order.genOrderError.Contains("SKUERROR"))
            {
                Log("JDSOP下载订单 SKU出错 订单号:" + order.deal_code, "F");
                StringBuilder sbXML = new StringBuilder();
                sbXML.AppendLine("<span>JDSOP拉单出错:" + order.genOrderError.Replace("SKUERROR", ""));
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("京东订单号:" + order.deal_code);
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("订单详细:" + order.Remark);
                sbXML.AppendLine("</span>");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sbXML.ToString());
            }
            else if (order.genOrderError.Contains("拉单金额出错"))
            {
                Log("JDSOP下载订单 订单金额出错 订单号:" + order.deal_code, "F");
                StringBuilder sbXML = new StringBuilder();
                sbXML.AppendLine("<span>JDSOP拉单出错:" + order.genOrderError);
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("京东订单号:" + order.deal_code);
                sbXML.AppendLine("</br>");
                sbXML.AppendLine("订单详细:" + order.Remark);
                sbXML.AppendLine("</span>");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sbXML.ToString());
            }
            else
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    crefeID = OrderManager.Instance.GenNewUnionMallOrderID();

                    Log("JDSOP拉单开始:" + crefeID + ":" + order.deal_code);
                    Debug.Print(crefeID);

                    MyController.SaveOrder(order, crefeID, SELVONIXSetting.UNION_MALL_ID);
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "SFROM", SELVONIXSetting.UNION_MALL_ID);
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "OLDOD", oldEO);
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "RETUN", jdReturnOrder);
                    OrderManager.Instance.SaveOrderPropertye(crefeID, "WAITP", "Y");
                    if (order.IsCod)
                    {
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "ORCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");                        
                    }
                    if (order.storeorder)
                    {
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "HBACK", "Y");
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "JDWAR", order.storename);
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "京东仓发货订单，暂时不出货。", "系统拉单", "Y");
                    }
                    if (!string.IsNullOrEmpty(order.ParentOrderID.Trim()))
                    {
                        //如果父抛单号不为空则记录
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "PARID", order.ParentOrderID);
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "订单父订单号:" + order.ParentOrderID, "系统拉单", "Y");
                    }
                    Log("JDSOP拉单完成:" + crefeID + ":" + order.deal_code);
                }
                else
                {
                    Log("JDSOP调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }

                if (order.IsCod)
                {
                    crefeID = OrderManager.Instance.GetGenedOrderID(SELVONIXSetting.UNION_MALL_ID_Fater, order.deal_code);
                    string codflag = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(crefeID, "ORCOD");
                    if (string.IsNullOrEmpty(codflag))
                    {
                        OrderManager.Instance.SaveOrderPropertye(crefeID, "ORCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", crefeID, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                    }
                }

            }
            if (string.IsNullOrEmpty(crefeID))
                return;
            // The new order gets header status Y and tmp_jdorder7 records its number. The nwordn =
            // '' condition leaves an already filled row unchanged, and downloaddiffneworderMain
            // picks only rows with an empty nwordn, so this mall number is not downloaded again.
            string sqlupdateA = "UPDATE dbo.esordh SET ohstat = 'Y' WHERE ohtxnt = '" + SqlText(crefeID) + "'";
            string sqlupdateB = "UPDATE tmp_jdorder7 SET nwordn = '"+ SqlText(crefeID) + "' WHERE oivalu = '" + SqlText(CREFE) + "' AND nwordn = ''";
            DBClient.NonQuery(sqlupdateA, Tools.tiger13eshopconn);
            DBClient.NonQuery(sqlupdateB, Tools.tiger13eshopconn);
            order.buyer_name = "Vjia@e-shop.example";
            order.shop = "CID08";
            order.crid = "888";
            order.employee = "operator";
            order.pay_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            order.create_time = System.DateTime.Now.AddDays(-1).Date.ToString();
            // The new order is posted as a sale on register 888, dated yesterday at midnight.
            MyController.SaveSaleTransection(order, crefeID);
            SalesTransactionLogicManager.Instance.GenCrctdr(System.DateTime.Now.AddDays(-1).Date, "CID08", "888");
        }
        public string DownLoadOrderFreight(string dealcode)
        {
            // Returns the freight field of the print data as text; a reply without print data
            // throws.
            Order order = new Order();
            string orderid = dealcode;
            order.deal_code = dealcode;
            string outputapiJson = "";


            SELVONIXAPI jdapi = new SELVONIXAPI();

            string methodname = "360buy.order.print.data.get";
            string paramjson = "{\"order_id\":\"" + orderid + "\"}";
            string url = jdapi.GetUrlApi2(methodname, paramjson);

            jdapi.invokeApi(url, ref outputapiJson, true);
            JObject root = JObject.Parse(outputapiJson);
            JObject jo_order_search_response = (JObject)root["order_printdata_response"];
            JObject printdata = (JObject)jo_order_search_response["order_printdata"];
            string freignt = ((object)printdata["freight"]).ToString();
            return freignt;
        }
        #endregion
    }
}
