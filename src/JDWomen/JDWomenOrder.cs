/*
 * Pulls orders waiting for seller stock-out from the mall's router API, maps each into an Order
 * with items, prices and consignee data, saves new ones through OrderController and confirms their
 * stock-out on the mall. Download runs importOrder, which takes its list from
 * DownLoadSearchOrdersII; that method adds print data and DownloadNewOrderII details per order and
 * falls back to the signed-URL DownloadSearchOrders when a list call fails. Refund copies
 * after-sales items to the database, and VerifyOrder scrapes order status with a WebBrowser that
 * CheckLogin logs in. API error replies go to SendMail, and the _px helpers need Login to have run
 * first.
 */
#region using & namespace

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Configuration;
using System.IO;
using System.Net;
using Tiger.Common;
using Newtonsoft.Json.Linq;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
using System.Data;
using System.Text.RegularExpressions;
using UnionMallEntity;
using UnionMallSync.JDOrderSearch;
using Tiger.Web;
using Tiger.EShop.Entity;
#endregion

namespace UnionMallSync.JDWomen
{
    /// <summary>
    /// Implements ISyncOrder for this mall, but only Download, Refund and VerifyOrder do any work;
    /// SaveOrder, Completed, both Cancel overloads, ClearSendGood and GotAPayment have empty
    /// bodies. Each instance holds its own lazily created controller, the browser used for page
    /// scraping, and the proxy, encoding and regex fields declared at the end of the class.
    /// </summary>
    public class JDWomenOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Stays null until MyController is first read; after that the same controller handles
        /// every save made by this instance.
        /// </summary>
        private OrderController myController = null;
        /// <summary>
        /// Shared by CheckLogin and GetHtml. It stays null until GetOrderStat or JDGetRefundOrder
        /// creates it, so any path that reaches GetHtml must go through one of those two first.
        /// </summary>
        private WebBrowser myBrowser = null;
        #region 接口实现

        public void SaveOrder()
        {
        }

        public void Download()
        {
            // The whole sync pass runs inside importOrder: list download, per-order saving and the
            // stock-out confirmation sent back to the mall.
            DownLoadOrder();
        }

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
            // Refund handling here only copies after-sales return items into the database; no
            // order state is changed by this call.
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
            // OrderID is the combined key that GetOrderStat splits apart: a 16-character prefix,
            // an underscore, then the mall order id.
            GetOrderStat(OrderID);
        }

        #endregion

        #region 控制器

        public OrderController MyController
        {
            get
            {
                // The controller is built on first access, so instances that never save an order
                // never create one.
                if (myController == null) myController = new OrderController();
                return myController;
            }
        }

        #endregion

        #region 主要业务

        private void DownLoadOrder()
        {
            importOrder();
        }

        /// <summary>
        /// Builds the full list of WAIT_SELLER_STOCK_OUT orders through GetUrlApi2 requests. Page 1
        /// is requested first to learn order_total, and each listed order gets print data plus
        /// DownloadNewOrderII details before it is added; pages 2 to totalPage are then read the
        /// same way. When a list request returns an error reply, the error is mailed and the list
        /// is replaced by what DownloadSearchOrders returns.
        /// </summary>
        public List<Order> DownLoadSearchOrdersII()
        {
            List<Order> list = new List<Order>();
            // Only the four optional fields read in the item loops below are requested from the
            // list call.
            string method = JDWomenSetting.Mothed.OrderList.Name;
            string optionalFields = "vender_id,order_id,pay_type,order_start_time";
            string state = "WAIT_SELLER_STOCK_OUT";

            // Page size 100 matches the divisor used to compute totalPage further down, so the two
            // must be changed together.
            string page = "1";
            string pagesize = "100";
            // start_date and end_date are sent empty, so this request applies no date window.
            // Values are joined into the JSON text without escaping, which means they must not
            // contain quotes.
            string inputJson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalFields
                + "\",\"order_state\":\"" + state
                + "\",\"page\":\"" + page
                + "\",\"page_size\":\"" + pagesize
                + "\",\"start_date\":\"\"}";
            JDWomenAPI api = new JDWomenAPI();
            // The string returned by GetUrlApi2 is what invokeApi sends; the reply is then read
            // back from resultContent, which is passed by ref.
            string outputJson = api.GetUrlApi2(method, inputJson);
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);
            // Stays at 1 when the first page fails or reports no orders, so the paging loop below
            // does not run in those cases.
            int totalPage = 1;
            // Errors are detected by substring alone: any reply containing error_response goes to
            // the else branch.
            if (!resultContent.Contains("error_response"))
            {
                JObject jsonItem = (JObject)JObject.Parse(resultContent)["order_search_response"];
                // code must come back as "0" before order_search is read; any other value leaves
                // the list empty.
                if (Tools.Instance.Analysis(jsonItem["code"].ToString()) == "0")
                {
                    JObject jsonItemP = (JObject)jsonItem["order_search"];
                    // An empty or "0" order_total skips both the page count and the item loop.
                    if (Tools.Instance.Analysis(jsonItemP["order_total"].ToString()) != string.Empty
                        && jsonItemP["order_total"].ToString() != "0")
                    {
                        // Integer division plus one. Example: order_total 250 gives 250 / 100 + 1
                        // = 3 pages, of which this block handles page 1 and the loop below pages 2
                        // and 3.
                        totalPage = int.Parse(Tools.Instance.Analysis(jsonItemP["order_total"].ToString())) / 100 + 1;
                        JArray jsonItemI = (JArray)jsonItemP["order_info_list"];
                        for (int i = 0; i < jsonItemI.Count; i++)
                        {
                            Order order = new Order();
                            string deal_code = Tools.Instance.Analysis((string)jsonItemI[i]["order_id"]);
                            // pay_type is parked in buyerRemark for now; DownloadNewOrderII later
                            // replaces buyerRemark with the order remark followed by the pay type.
                            string buyerRemark = Tools.Instance.Analysis((string)jsonItemI[i]["pay_type"]);
                            string create_time = Tools.Instance.Analysis((string)jsonItemI[i]["order_start_time"]);
                            // method is reused for the print-data request, which is why the paging
                            // loop below resets it to the list method on every pass.
                            method = "360buy.order.print.data.get";
                            inputJson = "{\"order_id\":\"" + deal_code + "\"}";
                            //连接请求API并返回JSON数据
                            outputJson = api.GetUrlApi2(method, inputJson);
                            // This call overwrites resultContent, which is fine only because the
                            // list reply has already been parsed into jsonItemI.
                            api.invokeApi(outputJson, ref resultContent, true);
                            if (!resultContent.Contains("error_response"))
                            {
                                // jsonItem is reassigned here; the list-level code and
                                // order_search objects are no longer needed once jsonItemI exists.
                                jsonItem = (JObject)JObject.Parse(resultContent)["order_printdata_response"]["order_printdata"];
                                // cky2_name is stored without its "LBP-" prefix and without double
                                // quotes. Example: "LBP-North" becomes "North".
                                string shiparea = jsonItem["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");
                                order.deal_code = deal_code;
                                order.create_time = create_time;
                                // pay_time records the local time of download, not a payment time
                                // reported by the mall.
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = buyerRemark;
                                order.shiparea = shiparea;
                                // DownloadNewOrderII fills in and returns the same Order instance
                                // with its items, consignee data and totals.
                                order = DownloadNewOrderII(order);
                                list.Add(order);
                            }
                            else
                            {
                                // A failed print-data request mails the error and leaves this one
                                // order out of the list; the loop then continues with the next
                                // order.
                                SendMail(resultContent);
                            }
                        }
                    }
                }
            }
            else
            {
                // When the list call itself fails, the error is mailed and the older signed-URL
                // search supplies the list instead. totalPage stays 1, so the paging loop does not
                // run.
                SendMail(resultContent);
                list = DownloadSearchOrders();
            }
            if (totalPage > 1)
            {
                // Page 1 was handled above. Pages 2 to totalPage repeat the same list request and
                // the same per-order enrichment.
                for (int k = 2; k <= totalPage; k++)
                {
                    method = JDWomenSetting.Mothed.OrderList.Name;
                    page = k.ToString();
                    inputJson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalFields
                            + "\",\"order_state\":\"" + state
                            + "\",\"page\":\"" + page
                            + "\",\"page_size\":\"" + pagesize
                            + "\",\"start_date\":\"\"}";
                    //连接请求API并返回JSON数据
                    outputJson = api.GetUrlApi2(method, inputJson);

                    api.invokeApi(outputJson, ref resultContent, true);
                    if (!resultContent.Contains("error_response"))
                    {
                        JObject jsonItem = (JObject)JObject.Parse(resultContent)["order_search_response"];
                        // A reply without order_search_response ends paging entirely instead of
                        // skipping just this page.
                        if (jsonItem == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(jsonItem["code"].ToString()) == "0")
                        {
                            JObject jsonItemP = (JObject)jsonItem["order_search"];
                            if (Tools.Instance.Analysis(jsonItemP["order_total"].ToString()) != string.Empty
                                && jsonItemP["order_total"].ToString() != "0")
                            {
                                // totalPage is not recomputed here; the count taken from page 1
                                // decides how many pages are read.
                                JArray jsonItemI = (JArray)jsonItemP["order_info_list"];
                                for (int i = 0; i < jsonItemI.Count; i++)
                                {
                                    Order order = new Order();
                                    string deal_code = Tools.Instance.Analysis((string)jsonItemI[i]["order_id"]);
                                    string buyerRemark = Tools.Instance.Analysis((string)jsonItemI[i]["pay_type"]);
                                    string create_time = Tools.Instance.Analysis((string)jsonItemI[i]["order_start_time"]);
                                    method = "360buy.order.print.data.get";
                                    inputJson = "{\"order_id\":\"" + deal_code + "\"}";
                                    //连接请求API并返回JSON数据
                                    outputJson = api.GetUrlApi2(method, inputJson);
                                    api.invokeApi(outputJson, ref resultContent, true);
                                    if (!resultContent.Contains("error_response"))
                                    {
                                        jsonItem = (JObject)JObject.Parse(resultContent)["order_printdata_response"]["order_printdata"];
                                        string shiparea = jsonItem["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");
                                        order.deal_code = deal_code;
                                        order.create_time = create_time;
                                        order.pay_time = System.DateTime.Now.ToString();
                                        order.buyerRemark = buyerRemark;
                                        order.shiparea = shiparea;
                                        order = DownloadNewOrderII(order);
                                        list.Add(order);
                                    }
                                    else
                                    {
                                        SendMail(resultContent);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        SendMail(resultContent);
                        list = DownloadSearchOrders();
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Signed-URL search used when the GetUrlApi2 list call fails. It builds each gateway URL
        /// and MD5 signature itself, reads order_search_offline_response, and enriches every order
        /// with print data and DownloadNewOrder. Paging follows the same order_total / 100 + 1 rule
        /// as DownLoadSearchOrdersII.
        /// </summary>
        private List<Order> DownloadSearchOrders()
        {
            List<Order> list = new List<Order>();
            string url = "http://gw.shop.360buy.com/routerjson?";
            // The timestamp is part of the signed text, so each later request takes a new one and
            // recomputes the signature with it.
            string timestamp = JDWomenAPI.GetTimeStamp();

            string method = "360buy.order.fast.search";
            // The trailing comma is part of the JSON, so it is both signed and sent; the two
            // copies must stay identical.
            string optionalFields = "vender_id,order_id,pay_type,order_start_time,";
            string sign = string.Empty;
            string venderID = JDWomenSetting.venderID.ToString();
            string state = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pagesize = "100";
            string inputJson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalFields
                        + "\",\"order_state\":\"" + state
                        + "\",\"page\":\"" + page
                        + "\",\"page_size\":\"" + pagesize
                        + "\",\"start_date\":\"\"}";

            // The signature text is App_Key, then the parameter names and values in ascending name
            // order with no separators (360buy_param_json, method, timestamp, v, vender_id), then
            // App_Key again, hashed by GetMD5. The query below must carry exactly these values.
            sign = JDWomenAPI.GetMD5(
                JDWomenSetting.App_Key
                + "360buy_param_json" + inputJson
                + "method" + method
                + "timestamp" + timestamp
                + "v1.0vender_id" + JDWomenSetting.venderID.ToString()
                + JDWomenSetting.App_Key
            );
            // The parameter JSON is appended to the query as raw text. sign, timestamp, method and
            // vender_id repeat the values that were signed.
            string outputJson = url
                + "sign=" + sign
                + "&timestamp=" + timestamp
                + "&v=1.0" + "&method=" + method
                + "&vender_id=" + JDWomenSetting.venderID.ToString()
                + "&360buy_param_json=" + inputJson;
            JDWomenAPI api = new JDWomenAPI();
            //连接请求API并返回JSON数据
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);

            // There is no error_response check for this call. Parse throws on a reply that is not
            // JSON, and a reply without this key leaves jsonItem null so the code lookup throws;
            // neither case is caught here.
            JObject jsonItem = (JObject)JObject.Parse(resultContent)["order_search_offline_response"];
            int totalPage = 1;
            // A code other than "0" returns an empty list and skips paging, because totalPage
            // stays 1.
            if (Tools.Instance.Analysis(jsonItem["code"].ToString()) == "0")
            {
                JObject jsonItemP = (JObject)jsonItem["order_search"];
                if (Tools.Instance.Analysis(jsonItemP["order_total"].ToString()) != string.Empty
                    && jsonItemP["order_total"].ToString() != "0")
                {
                    // Example: order_total 130 gives 130 / 100 + 1 = 2, so the paging loop fetches
                    // only page 2.
                    totalPage = int.Parse(Tools.Instance.Analysis(jsonItemP["order_total"].ToString())) / 100 + 1;
                    JArray jsonItemI = (JArray)jsonItemP["order_info_list"];
                    for (int i = 0; i < jsonItemI.Count; i++)
                    {
                        Order order = new Order();
                        string deal_code = Tools.Instance.Analysis((string)jsonItemI[i]["order_id"]);
                        string buyerRemark = Tools.Instance.Analysis((string)jsonItemI[i]["pay_type"]);
                        string create_time = Tools.Instance.Analysis((string)jsonItemI[i]["order_start_time"]);
                        method = "360buy.order.print.data.get";
                        inputJson = "{\"order_id\":\"" + deal_code + "\"}";
                        // Each print-data request takes a fresh timestamp and signature, because
                        // the signed text includes both.
                        timestamp = JDWomenAPI.GetTimeStamp();
                        sign = JDWomenAPI.GetMD5(
                            JDWomenSetting.App_Key
                            + "360buy_param_json" + inputJson
                            + "method" + method
                            + "timestamp" + timestamp
                            + "v1.0vender_id" + JDWomenSetting.venderID.ToString()
                            + JDWomenSetting.App_Key
                        );
                        outputJson = url
                            + "sign=" + sign
                            + "&timestamp=" + timestamp
                            + "&v=1.0" + "&method=" + method
                            + "&vender_id=" + JDWomenSetting.venderID.ToString()
                            + "&360buy_param_json=" + inputJson;

                        //连接请求API并返回JSON数据
                        api.invokeApi(outputJson, ref resultContent, true);

                        // An error reply is mailed and that order is skipped.
                        if (resultContent.Contains("error_response"))
                        {
                            SendMail(resultContent);
                            continue;
                        }
                        jsonItem = (JObject)JObject.Parse(resultContent)["order_printdata_response"]["order_printdata"];
                        string shiparea = jsonItem["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");
                        order.deal_code = deal_code;
                        order.create_time = create_time;
                        order.pay_time = System.DateTime.Now.ToString();
                        order.buyerRemark = buyerRemark;
                        order.shiparea = shiparea;
                        // This path enriches orders through DownloadNewOrder, which signs its own
                        // request, rather than through DownloadNewOrderII.
                        order = DownloadNewOrder(order);
                        list.Add(order);
                    }
                }
            }
            if (totalPage > 1)
            {
                for (int k = 2; k <= totalPage; k++)
                {
                    // Every value in the signed text is rebuilt for each page, because method was
                    // switched to the print-data call inside the previous order loop.
                    timestamp = JDWomenAPI.GetTimeStamp();
                    sign = string.Empty;
                    url = "http://gw.shop.360buy.com/routerjson?";
                    method = "360buy.order.fast.search";
                    page = k.ToString();

                    inputJson = "{\"end_date\":\"\",\"optional_fields\":\"" + optionalFields
                        + "\",\"order_state\":\"" + state
                        + "\",\"page\":\"" + page
                        + "\",\"page_size\":\"" + pagesize
                        + "\",\"start_date\":\"\"}";

                    sign = JDWomenAPI.GetMD5(
                        JDWomenSetting.App_Key
                        + "360buy_param_json" + inputJson
                        + "method" + method
                        + "timestamp" + timestamp
                        + "v1.0vender_id" + JDWomenSetting.venderID.ToString()
                        + JDWomenSetting.App_Key
                    );
                    outputJson = url
                        + "sign=" + sign
                        + "&timestamp=" + timestamp
                        + "&v=1.0" + "&method=" + method
                        + "&vender_id=" + JDWomenSetting.venderID.ToString()
                        + "&360buy_param_json=" + inputJson;
                    resultContent = string.Empty;
                    api.invokeApi(outputJson, ref resultContent, true);

                    // Same unguarded read as for page 1: a reply without
                    // order_search_offline_response throws instead of ending paging.
                    jsonItem = (JObject)JObject.Parse(resultContent)["order_search_offline_response"];
                    if (Tools.Instance.Analysis(jsonItem["code"].ToString()) == "0")
                    {
                        JObject jsonItemP = (JObject)jsonItem["order_search"];
                        if (Tools.Instance.Analysis(jsonItemP["order_total"].ToString()) != string.Empty
                            && jsonItemP["order_total"].ToString() != "0")
                        {
                            JArray jsonItemI = (JArray)jsonItemP["order_info_list"];
                            for (int i = 0; i < jsonItemI.Count; i++)
                            {
                                Order order = new Order();
                                string deal_code = Tools.Instance.Analysis((string)jsonItemI[i]["order_id"]);
                                string buyerRemark = Tools.Instance.Analysis((string)jsonItemI[i]["pay_type"]);
                                string create_time = Tools.Instance.Analysis((string)jsonItemI[i]["order_start_time"]);
                                method = "360buy.order.print.data.get";
                                inputJson = "{\"order_id\":\"" + deal_code + "\"}";
                                timestamp = JDWomenAPI.GetTimeStamp();
                                sign = JDWomenAPI.GetMD5(
                                    JDWomenSetting.App_Key
                                    + "360buy_param_json" + inputJson
                                    + "method" + method
                                    + "timestamp" + timestamp
                                    + "v1.0vender_id" + JDWomenSetting.venderID.ToString()
                                    + JDWomenSetting.App_Key
                                );
                                outputJson = url
                                    + "sign=" + sign
                                    + "&timestamp=" + timestamp
                                    + "&v=1.0" + "&method=" + method
                                    + "&vender_id=" + JDWomenSetting.venderID.ToString()
                                    + "&360buy_param_json=" + inputJson;

                                //连接请求API并返回JSON数据
                                api.invokeApi(outputJson, ref resultContent, true);
                                if (resultContent.Contains("error_response"))
                                {
                                    SendMail(resultContent);
                                    continue;
                                }

                                jsonItem = (JObject)JObject.Parse(resultContent)["order_printdata_response"]["order_printdata"];
                                string shiparea = jsonItem["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");
                                order.deal_code = deal_code;
                                order.create_time = create_time;
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = buyerRemark;
                                order.shiparea = shiparea;
                                order = DownloadNewOrder(order);
                                list.Add(order);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Confirms that an order has left storage on the mall, through GetUrlApi2. importOrder
        /// calls it right after saving an order and again for orders saved in earlier passes.
        /// </summary>
        private void JDSendOutNew(string jdid)
        {
            // logistics_id 0 and package_num 1 are fixed; only the order id changes between calls.
            string method = "360buy.order.lbp.outstorage";
            // The confirmation sends logistics id 0 and an empty waybill, with the mall order id
            // also used as trade_no.
            string inputJson = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + jdid + "\",\"waybill\":\"\"}";
            JDWomenAPI api = new JDWomenAPI();
            //连接请求API并返回JSON数据
            string outputJson = api.GetUrlApi2(method, inputJson);
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);
            // A reply saying the order is already out of storage (订单已经出库) counts as success. This
            // keeps repeated confirmations for known orders from sending mail.
            if (resultContent.Contains("error_response")
                && !resultContent.Contains("订单已经出库"))
            {
                SendMail(resultContent);
            }
        }

        /// <summary>
        /// Requests the logistics list with an empty parameter string. The reply stays in
        /// resultContent and nothing is returned to the caller.
        /// </summary>
        public void JDGENExpress()
        {
            string method = "360buy.delivery.logistics.get";
            string inputJson = "";

            JDWomenAPI api = new JDWomenAPI();
            string outputJson = api.GetUrlApi2(method, inputJson);
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);
        }

        /// <summary>
        /// Signed-URL form of the stock-out confirmation, with the same parameters as JDSendOutNew;
        /// the reply is read into resultContent and not examined.
        /// </summary>
        private void JDSendOutI(string jdid)
        {
            string url = "http://gw.shop.360buy.com/routerjson?";
            string timestamp = JDWomenAPI.GetTimeStamp();

            string method = "360buy.order.lbp.outstorage";
            string sign = string.Empty;
            string venderID = JDWomenSetting.venderID.ToString();
            string inputJson = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + jdid + "\",\"waybill\":\"\"}";

            sign = JDWomenAPI.GetMD5(
                JDWomenSetting.App_Key
                + "360buy_param_json" + inputJson
                + "method" + method
                + "timestamp" + timestamp
                + "v1.0vender_id" + JDWomenSetting.venderID.ToString()
                + JDWomenSetting.App_Key
            );
            string outputJson = url
                + "sign=" + sign
                + "&timestamp=" + timestamp
                + "&v=1.0" + "&method=" + method
                + "&vender_id=" + JDWomenSetting.venderID.ToString()
                + "&360buy_param_json=" + inputJson;
            JDWomenAPI api = new JDWomenAPI();
            //连接请求API并返回JSON数据
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);
        }

        /// <summary>
        /// Pages through OrderSearchServiceImplService for WAIT_SELLER_STOCK_OUT orders and maps
        /// each result to an Order. The first call only checks success and reads orderTotal; the
        /// loop then requests pages from 1 again, reusing the same token and timestamp.
        /// </summary>
        private List<Order> DownLoadSearchOrder()
        {
            OrderSearchServiceImplService service = new OrderSearchServiceImplService();
            apiOrderQueryDetail apiresult = new apiOrderQueryDetail();
            string token = string.Empty;
            string timestamp = string.Empty;
            Random random = new Random();
            // The timestamp is a random integer as text, and token is GetMD5 over App_Key, the
            // vender id, that value and App_Key; the same pair is passed with every call in this
            // method.
            timestamp = random.Next().ToString();
            token = JDWomenAPI.GetMD5(JDWomenSetting.App_Key + JDWomenSetting.venderID.ToString() + timestamp + JDWomenSetting.App_Key);
            long venderid = JDWomenSetting.venderID;
            string startTime = string.Empty;
            string endTime = string.Empty;

            string orderState = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pagesize = "10";
            string optionalFields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";
            // Empty start and end times are sent, so the search is bounded only by orderState.
            apiresult = service.searchOrderInfo(token, timestamp, venderid, startTime, endTime, orderState, page, pagesize, optionalFields);
            List<Order> list = new List<Order>();
            // A failed first call returns an empty list without reading any page.
            if (apiresult.apiResult.success)
            {
                // Example: orderTotal 45 gives 45 / 20 + 1 = 3, so pages 1 to 3 are requested.
                int totalPage = apiresult.orderTotal / 20 + 1;
                for (int i = 1; i <= totalPage; i++)
                {
                    page = i.ToString();
                    apiresult = service.searchOrderInfo(token, timestamp, venderid, startTime, endTime, orderState, page, pagesize, optionalFields);
                    // A failed page is skipped and the loop moves on to the next page number.
                    if (apiresult.apiResult.success)
                    {
                        Order order;
                        OrderItem item;
                        foreach (var neworder in apiresult.orders)
                        {
                            order = new Order();
                            string deal_code = neworder.orderId;
                            string buyerRemark = neworder.payType;
                            string create_time = neworder.orderStartTime;

                            string buyer_name = string.Empty;
                            string buyer_uin = string.Empty;
                            // Phone, mobile and postcode are fixed filler strings. Only userName
                            // and userAddress are read from consigneeInfo.
                            string receive_tel = "00000000";
                            string receive_mobile = "0000000000000";
                            string receive_addr = string.Empty;
                            StringBuilder desc = new StringBuilder();
                            string receive_postcode = "000000";
                            string Remark = string.Empty;
                            string fullAdderss = string.Empty;
                            string district = string.Empty;

                            string province = string.Empty;
                            string city = string.Empty;
                            buyer_name = neworder.consigneeInfo.userName;
                            fullAdderss = neworder.consigneeInfo.userAddress;
                            // Province is derived from the address text, and the city lookup is
                            // given that province; district stays empty.
                            province = UMOrderBLL.Instance.GetProvName(fullAdderss);
                            city = UMOrderBLL.Instance.GetCityName(fullAdderss, province);
                            //开始拆ware列表
                            decimal totalamount = 0;
                            foreach (var ware in neworder.wareInfos)
                            {
                                string itemid = ware.wareId;
                                string itemName = ware.wareName;
                                decimal orgprice = decimal.Parse(ware.jdPrice);
                                // wareDiscountFee is the line discount, and dividing it by
                                // wareTotal gives the per-unit discount. Example: price 80,
                                // discount 20, quantity 4 give 5 per unit, unit price 75, and 300
                                // added to totalamount. A wareTotal of 0 throws
                                // DivideByZeroException.
                                decimal discount = decimal.Parse(ware.wareDiscountFee) / int.Parse(ware.wareTotal);
                                int quantity = int.Parse(ware.wareTotal);
                                //计算总价
                                totalamount = totalamount + quantity * (orgprice - discount);
                                string newItemID = string.Empty;
                                decimal itemPoint = 0;

                                // skuOutId is taken as the local SKU directly, with no GetSkun
                                // lookup on this path.
                                newItemID = ware.skuOutId;

                                // An empty skuOutId marks the order with a SKUERROR message, but
                                // the item is still added. Each later missing SKU overwrites the
                                // message, so only the last such id is named.
                                if (string.IsNullOrEmpty(newItemID))
                                    order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + itemid;

                                item = new OrderItem(newItemID, itemPoint, orgprice - discount, quantity, itemName, itemid);
                                order.item_list.Add(item);
                                // desc collects an HTML fragment joined with </br> tags, which
                                // ends up as order.Remark.
                                desc.AppendLine(
                                    "</br> 商品名称 " + itemName +
                                    "</br> 商品价格 " + orgprice +
                                    "</br> 优惠金额 " + discount +
                                    "</br> 商品数量 " + quantity
                                    );
                            }
                            desc.AppendLine("</br> 商品总金额： " + neworder.wareTotalPrice +
                                "</br> 运费：" + neworder.freightPrice +
                                "</br> 优惠：" + neworder.totalDiscountFee +
                                "</br> 订单支付金额：" + neworder.payment);
                            desc.AppendLine("</br> 收货地址：" + fullAdderss);
                            order.deal_code = deal_code;
                            order.create_time = create_time;
                            order.pay_time = System.DateTime.Now.ToString();
                            order.buyerRemark = buyerRemark;
                            // receive_mobile is the non-empty filler value here, so buyer_uin is
                            // built from it.
                            if (!string.IsNullOrEmpty(receive_mobile))
                            {
                                order.buyer_uin = receive_mobile + "@buyers.example";
                            }
                            else
                            {
                                order.buyer_uin = "jdwomen@shop.example";
                            }
                            // The payment description is a fixed text, whatever payType the
                            // service reports.
                            order.dealPayTypeDesc = "工商银行银行转账";
                            order.buyer_name = buyer_name;
                            order.receive_name = buyer_name;
                            order.receive_tel = receive_tel;
                            order.receive_mobile = receive_mobile;
                            order.freight = 0;
                            order.city = city;
                            order.district = district;
                            order.province = province;
                            order.receive_addr = fullAdderss;
                            order.receive_postcode = receive_postcode;
                            order.Remark = desc.ToString();
                            order.totalCash = totalamount;
                            //返修号:29879710#返修单#
                            //京西换货Java退换货系统系统体系实施-返修号：30058736#返修单#原订单号:JD100609237802
                            Match m = repairPattern.Match(neworder.buyerOrderRemark, 0);
                            if (m.Success)
                            {
                                order.rtnID = m.Groups[1].Value;
                            }
                            list.Add(order);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Refreshes one Order in place from the web service by its deal_code and returns the same
        /// instance. Any exception inside the mapping is swallowed, including the one from an empty
        /// orders array, so the caller gets the order with whatever fields were set before the
        /// failure.
        /// </summary>
        private Order DownloadSearchOrderID(Order order)
        {
            OrderSearchServiceImplService service = new OrderSearchServiceImplService();
            apiOrderQueryDetail apiresult = new apiOrderQueryDetail();
            string token = string.Empty;
            string timestamp = string.Empty;
            Random random = new Random();
            timestamp = random.Next().ToString();
            // Token and timestamp are built the same way as in DownLoadSearchOrder.
            token = JDWomenAPI.GetMD5(JDWomenSetting.App_Key + JDWomenSetting.venderID.ToString() + timestamp + JDWomenSetting.App_Key);
            long venderid = JDWomenSetting.venderID;


            string optionalFields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";
            apiresult = service.searchOrderInfoByOrderId(token, timestamp, venderid, order.deal_code, optionalFields);
            Order neworder = order;
            try
            {
                if (apiresult.apiResult.success)
                {
                    // Only the first returned order is used, even when the service returns more
                    // than one.
                    var tmpOrder = apiresult.orders[0];
                    string deal_code = tmpOrder.orderId;
                    string buyerRemark = tmpOrder.payType;
                    string create_time = tmpOrder.orderStartTime;

                    string buyer_name = string.Empty;
                    string buyer_uin = string.Empty;
                    string receive_tel = "00000000";
                    string receive_mobile = "0000000000000";
                    string receive_addr = string.Empty;
                    StringBuilder desc = new StringBuilder();
                    string receive_postcode = "000000";
                    string Remark = string.Empty;
                    string fullAdderss = string.Empty;
                    string district = string.Empty;

                    string province = string.Empty;
                    string city = string.Empty;
                    string orderState = string.Empty;
                    // consigneeInfo may be absent. Name and address then become empty, and
                    // province and city are looked up from an empty string.
                    buyer_name = tmpOrder.consigneeInfo == null ? string.Empty : tmpOrder.consigneeInfo.userName;
                    fullAdderss = tmpOrder.consigneeInfo == null ? string.Empty : tmpOrder.consigneeInfo.userAddress;
                    orderState = tmpOrder.orderState;
                    province = UMOrderBLL.Instance.GetProvName(fullAdderss);
                    city = UMOrderBLL.Instance.GetCityName(fullAdderss, province);

                    //开始拆ware列表
                    decimal totalamount = 0;
                    decimal discountamount = 0;
                    foreach (var ware in tmpOrder.wareInfos)
                    {
                        string itemid = ware.wareId;
                        string itemName = ware.wareName;
                        decimal orgprice = decimal.Parse(ware.jdPrice);
                        // Per-unit discount as in DownLoadSearchOrder; a wareTotal of 0 throws
                        // here and is caught below, leaving the order only partly filled.
                        decimal discount = decimal.Parse(ware.wareDiscountFee) / int.Parse(ware.wareTotal);
                        discountamount = discountamount + discount;
                        int quantity = int.Parse(ware.wareTotal);
                        //计算总价
                        totalamount = totalamount + quantity * (orgprice - discount);
                        string newItemID = string.Empty;
                        decimal itemPoint = 0;

                        newItemID = ware.skuOutId;

                        if (string.IsNullOrEmpty(newItemID))
                            neworder.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + itemid;

                        // Items are added even when the SKU is empty, after the SKUERROR marker
                        // has been set above.
                        neworder.item_list.Add(new OrderItem(newItemID, itemPoint, orgprice - discount, quantity, itemName, itemid));
                        desc.AppendLine(
                            "</br> 商品名称 " + itemName +
                            "</br> 商品价格 " + orgprice +
                            "</br> 优惠金额 " + discount +
                            "</br> 商品数量 " + quantity
                            );
                    }

                    desc.AppendLine("</br> 商品总金额： " + tmpOrder.wareTotalPrice +
                        "</br> 运费：" + tmpOrder.freightPrice +
                        "</br> 优惠：" + tmpOrder.totalDiscountFee +
                        "</br> 订单支付金额：" + tmpOrder.payment);
                    desc.AppendLine("</br> 收货地址：" + fullAdderss);
                    neworder.deal_code = deal_code;
                    neworder.create_time = create_time;
                    neworder.pay_time = System.DateTime.Now.ToString();
                    neworder.buyerRemark = buyerRemark;
                    // Unlike DownLoadSearchOrder, this method also copies the service's orderState
                    // into MallOrderStatus.
                    neworder.MallOrderStatus = orderState;
                    if (!string.IsNullOrEmpty(receive_mobile))
                    {
                        neworder.buyer_uin = receive_mobile + "@buyers.example";
                    }
                    else
                    {
                        neworder.buyer_uin = "jdwomen@shop.example";
                    }
                    neworder.dealPayTypeDesc = "工商银行银行转账";
                    neworder.buyer_name = buyer_name;
                    neworder.receive_name = buyer_name;
                    neworder.receive_tel = receive_tel;
                    neworder.receive_mobile = receive_mobile;
                    neworder.freight = 0;
                    neworder.city = city;
                    neworder.district = district;
                    neworder.province = province;
                    neworder.receive_addr = fullAdderss;
                    neworder.receive_postcode = receive_postcode;
                    neworder.Remark = desc.ToString();
                    // A remark without the repair marker leaves rtnID untouched; a null remark
                    // throws and ends the mapping through the catch.
                    Match m = repairPattern.Match(tmpOrder.buyerOrderRemark, 0);
                    if (m.Success)
                    {
                        neworder.rtnID = m.Groups[1].Value;
                    }
                    neworder.totalCash = totalamount;
                }
            }
            catch
            {
            }
            return neworder;
        }

        /// <summary>
        /// Fetches one order's full details with a locally signed 360buy.new.order.get request and
        /// fills iorder in place, since order and iorder are the same object. Lines are priced with
        /// the per-SKU coupon from coupon_detail_list. Exchange orders (rtnID set) total the item
        /// lines, while other orders take order_seller_price. Nothing changes when code is not "0"
        /// or orderInfo is empty.
        /// </summary>
        public Order DownloadNewOrder(Order iorder)
        {
            Order order = iorder;

            string method = string.Empty;
            string venderID = JDWomenSetting.venderID.ToString();
            string state = "WAIT_SELLER_STOCK_OUT";
            string url = "http://gw.shop.360buy.com/routerjson?";
            // This single timestamp is used in both the signature and the query, so the two are
            // built from the same value.
            string timestamp = JDWomenAPI.GetTimeStamp();

            method = "360buy.new.order.get";
            string optionalFields = "vender_id,order_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            // order_id comes from the deal_code set by the caller; order_state repeats the
            // WAIT_SELLER_STOCK_OUT filter used by the list search.
            string inputJson = "{\"optional_fields\":\"" + optionalFields + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + state + "\"}";


            //连接请求API并返回JSON数据
            JDWomenAPI api = new JDWomenAPI();

            // Same signing scheme as in DownloadSearchOrders: App_Key, name/value pairs in
            // ascending name order, App_Key, then GetMD5.
            string sign = JDWomenAPI.GetMD5(
                JDWomenSetting.App_Key
                + "360buy_param_json" + inputJson
                + "method" + method
                + "timestamp" + timestamp
                + "v1.0vender_id" + JDWomenSetting.venderID.ToString()
                + JDWomenSetting.App_Key
            );
            string outputJson = url
                + "sign=" + sign
                + "&timestamp=" + timestamp
                + "&v=1.0" + "&method=" + method
                + "&vender_id=" + JDWomenSetting.venderID.ToString()
                + "&360buy_param_json=" + inputJson;

            //连接请求API并返回JSON数据
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);

            // There is no error_response check here. An error reply leaves jsonItem null, and the
            // code lookup throws to the caller.
            JObject jsonItem = (JObject)JObject.Parse(resultContent)["new_order_get_response"];
            if (Tools.Instance.Analysis(jsonItem["code"].ToString()) == "0")
            {
                JObject jsonItemP = (JObject)jsonItem["order"];
                // orderInfo is converted to text first, so the test is whether it renders as an
                // empty string.
                if (Tools.Instance.Analysis(jsonItemP["orderInfo"].ToString()) != string.Empty)
                {
                    JObject jsonItemJ = (JObject)jsonItemP["orderInfo"];
                    //consignee_info
                    JObject jsonConsignee = (JObject)jsonItemJ["consignee_info"];
                    JArray jsonItemI = (JArray)jsonItemJ["item_info_list"];
                    // Both arrays are read without null checks, so a reply missing either one
                    // throws in the loops below.
                    JArray jsonItemC = (JArray)jsonItemJ["coupon_detail_list"];

                    StringBuilder desc = new StringBuilder();

                    string vender_id = (string)jsonItemJ["vender_id"];
                    string order_id = (string)jsonItemJ["order_id"];
                    string order_state = (string)jsonItemJ["order_state"];
                    string pay_type = (string)jsonItemJ["pay_type"];
                    string delivery_type = (string)jsonItemJ["delivery_type"];
                    // decimal.Parse uses the current culture and throws on a missing or malformed
                    // amount, so one bad field aborts the whole order.
                    decimal order_total_price = decimal.Parse((string)jsonItemJ["order_total_price"]);
                    decimal order_payment = decimal.Parse((string)jsonItemJ["order_payment"]);
                    decimal order_seller_price = decimal.Parse((string)jsonItemJ["order_seller_price"]);
                    decimal freight_price = decimal.Parse((string)jsonItemJ["freight_price"]);
                    decimal seller_discount = decimal.Parse((string)jsonItemJ["seller_discount"]);
                    string order_state_remark = (string)jsonItemJ["order_state_remark"];
                    string invoice_info = (string)jsonItemJ["invoice_info"];
                    string order_remark = (string)jsonItemJ["order_remark"];
                    string order_start_time = (string)jsonItemJ["order_start_time"];
                    string order_end_time = (string)jsonItemJ["order_end_time"];
                    // Splits off the first ten characters and rejoins them to the rest with a
                    // space. Example: "yyyy-MM-ddHH:mm:ss" becomes "yyyy-MM-dd HH:mm:ss".
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");



                    string province = (string)jsonConsignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    // For the four municipalities (Chongqing, Tianjin, Beijing, Shanghai), each
                    // field moves up one level: the province name is stored as city and the
                    // consignee city as district, and county is ignored. Other provinces use city
                    // and county directly.
                    if (province.Contains("重庆") || province.Contains("天津")
                        || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)jsonConsignee["province"];
                        district = (string)jsonConsignee["city"];
                    }
                    else
                    {
                        city = (string)jsonConsignee["city"];
                        district = (string)jsonConsignee["county"];
                    }
                    string fullName = (string)jsonConsignee["fullname"];
                    string telephone = (string)jsonConsignee["telephone"];
                    string mobile = (string)jsonConsignee["mobile"];
                    string full_address = (string)jsonConsignee["full_address"];
                    //京西换货Java退换货系统系统体系实施-返修号：30058736#返修单#原订单号:JD100609237802
                    Match m = repairJava.Match(order_remark, 0);
                    if (m.Success)
                    {
                        order.rtnID = m.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = m.Groups[2].Value.Replace(":", "");
                    }
                    else
                    {
                        m = repairJava1.Match(order_remark, 0);
                        if (m.Success)
                        {
                            order.rtnID = m.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = m.Groups[2].Value.Replace(":", "");
                        }
                    }
                    decimal totalamount = 0;
                    decimal discountamount = 0;
                    for (int i = 0; i < jsonItemI.Count; i++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)jsonItemI[i]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)jsonItemI[i]["ware_id"]);

                        // jd_price, gift_point and item_total are parsed from text, so a missing
                        // value throws and aborts the order.
                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)jsonItemI[i]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)jsonItemI[i]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)jsonItemI[i]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)jsonItemI[i]["gift_point"]));
                        string new_skun = Tools.Instance.Analysis((string)jsonItemI[i]["outer_sku_id"]);

                        // outer_sku_id is preferred; GetSkun is tried only when it is empty, and
                        // may also come back empty.
                        if (string.IsNullOrEmpty(new_skun)) new_skun = GetSkun(sku_name, sku_id);
                        int item_total = int.Parse(Tools.Instance.Analysis((string)jsonItemI[i]["item_total"]));

                        decimal item_discount = 0;
                        decimal discount = 0;
                        // Only the first coupon entry whose sku_id matches is used; any other
                        // coupons for the same SKU are ignored.
                        for (int j = 0; j < jsonItemC.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)jsonItemC[j]["sku_id"]) == sku_id)
                            {
                                item_discount = decimal.Parse(Tools.Instance.Analysis((string)jsonItemC[j]["coupon_price"]));
                                break;
                            }
                        }

                        discountamount = discountamount + item_discount;
                        // discountamount keeps the whole coupon, and item_discount then becomes a
                        // per-unit value. Example: coupon 20, quantity 2, jd_price 100 give 10 per
                        // unit, line price 90, and 180 added to totalamount. An item_total of 0
                        // throws DivideByZeroException.
                        item_discount = item_discount / item_total;
                        totalamount = totalamount + item_total * (jd_price - item_discount);
                        // A line without a SKU is left out of item_list, but it has already been
                        // counted in totalamount and is still written to desc.
                        if (string.IsNullOrEmpty(new_skun))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;
                        else
                            order.item_list.Add(new OrderItem(new_skun, discount, jd_price - item_discount, item_total, sku_name, ware_id));
                        desc.AppendLine(
                            "</br> 商品名称 " + sku_name +
                            "</br> 商品价格 " + jd_price +
                            "</br> 优惠金额 " + item_discount +
                            "</br> 商品数量 " + item_total
                            );
                    }
                    // The payment line shows the computed totalamount, not the order_payment value
                    // read above.
                    desc.AppendLine("</br> 商品总金额： " + order_total_price +
                        "</br> 运费：" + freight_price +
                        "</br> 优惠：" + discountamount +
                        "</br> 订单支付金额：" + totalamount);
                    desc.AppendLine("</br> 收货地址：" + full_address);
                    desc.AppendLine("</br> 电话：" + telephone);
                    desc.AppendLine("</br> 手机：" + mobile);
                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = System.DateTime.Now.ToString();
                    // buyerRemark keeps the mall's order remark together with the pay type,
                    // replacing the pay type stored by the list search.
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    // buyer_uin is built from the consignee mobile when one is present; otherwise
                    // a fixed shop address is used.
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyers.example";
                    }
                    else
                    {
                        order.buyer_uin = "jdwomen@shop.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullName;
                    order.receive_name = fullName;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = 0;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    // The postcode is a fixed filler string; the reply's consignee data supplies
                    // no postcode here.
                    order.receive_postcode = "000000";
                    order.Remark = desc.ToString();
                    // Exchange orders carry the item-line sum as totalCash. Normal orders take
                    // order_seller_price and record the price reduction not covered by coupons as
                    // cuponfee. Example: total 300, seller price 260, coupons 20 give cuponfee 300
                    // − 260 − 20 = 20 and totalCash 260.
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = totalamount;
                    }
                    else
                    {
                        order.cuponfee = order_total_price - order_seller_price - discountamount;
                        order.totalCash = order_seller_price;
                    }
                }
            }

            return order;
        }

        /// <summary>
        /// Same mapping as DownloadNewOrder, but the request goes through GetUrlApi2 with the
        /// configured Order method and the reply root is order_get_response. For exchange orders it
        /// also loads the original order details and prices each line with GetExchangePrice instead
        /// of the coupon-adjusted price.
        /// </summary>
        public Order DownloadNewOrderII(Order iorder)
        {
            Order order = iorder;
            string method = JDWomenSetting.Mothed.Order.Name;
            string state = "WAIT_SELLER_STOCK_OUT";
            string optionalFields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string inputJson = "{\"optional_fields\":\"" + optionalFields + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + state + "\"}";
            //连接请求API并返回JSON数据
            JDWomenAPI api = new JDWomenAPI();
            string outputJson = api.GetUrlApi2(method, inputJson);
            //连接请求API并返回JSON数据
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);
            // As in DownloadNewOrder, an error reply leaves jsonItem null and the code lookup
            // throws to the caller.
            JObject jsonItem = (JObject)JObject.Parse(resultContent)["order_get_response"];
            if (Tools.Instance.Analysis(jsonItem["code"].ToString()) == "0")
            {
                JObject jsonItemP = (JObject)jsonItem["order"];
                if (Tools.Instance.Analysis(jsonItemP["orderInfo"].ToString()) != string.Empty)
                {
                    JObject jsonItemJ = (JObject)jsonItemP["orderInfo"];
                    JObject jsonConsignee = (JObject)jsonItemJ["consignee_info"];
                    JArray jsonItemI = (JArray)jsonItemJ["item_info_list"];
                    JArray jsonItemC = (JArray)jsonItemJ["coupon_detail_list"];
                    StringBuilder desc = new StringBuilder();
                    string vender_id = (string)jsonItemJ["vender_id"];
                    string order_id = (string)jsonItemJ["order_id"];
                    string order_state = (string)jsonItemJ["order_state"];
                    string pay_type = (string)jsonItemJ["pay_type"];
                    string delivery_type = (string)jsonItemJ["delivery_type"];
                    decimal order_total_price = decimal.Parse((string)jsonItemJ["order_total_price"]);
                    decimal order_payment = decimal.Parse((string)jsonItemJ["order_payment"]);
                    decimal order_seller_price = decimal.Parse((string)jsonItemJ["order_seller_price"]);
                    decimal freight_price = decimal.Parse((string)jsonItemJ["freight_price"]);
                    decimal seller_discount = decimal.Parse((string)jsonItemJ["seller_discount"]);
                    string order_state_remark = (string)jsonItemJ["order_state_remark"];
                    string invoice_info = (string)jsonItemJ["invoice_info"];
                    string order_remark = (string)jsonItemJ["order_remark"];
                    string order_start_time = (string)jsonItemJ["order_start_time"];
                    string order_end_time = (string)jsonItemJ["order_end_time"];
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");
                    string province = (string)jsonConsignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    if (province.Contains("重庆") || province.Contains("天津")
                        || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)jsonConsignee["province"];
                        district = (string)jsonConsignee["city"];
                    }
                    else
                    {
                        city = (string)jsonConsignee["city"];
                        district = (string)jsonConsignee["county"];
                    }
                    string fullName = (string)jsonConsignee["fullname"];
                    string telephone = (string)jsonConsignee["telephone"];
                    string mobile = (string)jsonConsignee["mobile"];
                    string full_address = (string)jsonConsignee["full_address"];

                    // isMatch records whether either repair pattern matched. It decides below
                    // whether the original order is loaded and how each line is priced.
                    bool isMatch = false;
                    Match m = repairJava.Match(order_remark, 0);
                    if (m.Success)
                    {
                        isMatch = true;
                        order.rtnID = m.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = m.Groups[2].Value.Replace(":", "");
                    }
                    if (!isMatch)
                    {
                        m = repairJava1.Match(order_remark, 0);
                        if (m.Success)
                        {
                            isMatch = true;
                            order.rtnID = m.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = m.Groups[2].Value.Replace(":", "");
                        }
                    }
                    DataTable oldOrderfull = new DataTable();
                    if (isMatch)
                    {
                        // Loaded only when a repair or service id was found, using the original
                        // order number from group 2.
                        oldOrderfull = UMOrderBLL.Instance.GetOriginalOrderDetail(order.rtnOLDID);
                    }
                    decimal totalamount = 0;
                    decimal discountamount = 0;
                    for (int i = 0; i < jsonItemI.Count; i++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)jsonItemI[i]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)jsonItemI[i]["ware_id"]);

                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)jsonItemI[i]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)jsonItemI[i]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)jsonItemI[i]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)jsonItemI[i]["gift_point"]));
                        string new_skun = Tools.Instance.Analysis((string)jsonItemI[i]["outer_sku_id"]);
                        if (string.IsNullOrEmpty(new_skun)) new_skun = GetSkun(sku_name, sku_id);
                        int item_total = int.Parse(Tools.Instance.Analysis((string)jsonItemI[i]["item_total"]));

                        decimal item_discount = 0;
                        decimal discount = 0;
                        // First matching coupon only, as in DownloadNewOrder.
                        for (int j = 0; j < jsonItemC.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)jsonItemC[j]["sku_id"]) == sku_id)
                            {
                                item_discount = decimal.Parse(Tools.Instance.Analysis((string)jsonItemC[j]["coupon_price"]));
                                break;
                            }
                        }
                        discountamount = discountamount + item_discount;
                        // Per-unit coupon, as in DownloadNewOrder. An item_total of 0 throws
                        // DivideByZeroException.
                        item_discount = item_discount / item_total;
                        // Unlike DownloadNewOrder, a line without a SKU adds nothing to
                        // totalamount here.
                        if (string.IsNullOrEmpty(new_skun))
                        {
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;
                        }
                        else
                        {
                            if (isMatch)
                            {
                                bool isError = false;
                                // The returned value is used as the unit price for this line. A 0
                                // with isError false is treated as an unknown price and marks the
                                // order with a message containing SKUERROR, so importOrder mails
                                // it instead of saving. A 0 with isError true is added as a
                                // zero-price line.
                                decimal item_discountnew = UMOrderBLL.Instance.GetExchangePrice(order.rtnOLDID, order.deal_code, new_skun, item_total, ref isError);
                                if (item_discountnew == 0 && !isError)
                                {
                                    order.genOrderError = "退换货订单,SKUERROR 辨别不到京东商品ID价格,ID " + sku_id;
                                }
                                else
                                {
                                    order.item_list.Add(new OrderItem(new_skun, discount, item_discountnew, item_total, sku_name, ware_id));
                                    totalamount = totalamount + item_total * item_discountnew;
                                }
                            }
                            else
                            {
                                // Normal orders use the mall price minus the per-unit coupon,
                                // exactly as DownloadNewOrder does.
                                order.item_list.Add(new OrderItem(new_skun, discount, jd_price - item_discount, item_total, sku_name, ware_id));
                                totalamount = totalamount + item_total * (jd_price - item_discount);
                            }
                        }

                        // desc shows the coupon-based discount even when the line was priced by
                        // GetExchangePrice.
                        desc.AppendLine(
                            "</br> 商品名称 " + sku_name +
                            "</br> 商品价格 " + jd_price +
                            "</br> 优惠金额 " + item_discount +
                            "</br> 商品数量 " + item_total
                            );
                    }
                    // The payment figure is the computed totalamount, so for exchange orders it
                    // reflects the exchange prices.
                    desc.AppendLine("</br> 商品总金额： " + order_total_price +
                        "</br> 运费：" + freight_price +
                        "</br> 优惠：" + discountamount +
                        "</br> 订单支付金额：" + totalamount);
                    desc.AppendLine("</br> 收货地址：" + full_address);
                    desc.AppendLine("</br> 电话：" + telephone);
                    desc.AppendLine("</br> 手机：" + mobile);
                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = System.DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyers.example";
                    }
                    else
                    {
                        order.buyer_uin = "jdwomen@shop.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullName;
                    order.receive_name = fullName;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = 0;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = desc.ToString();
                    // Same split as DownloadNewOrder: exchange orders keep the line sum, while
                    // others take order_seller_price and the remaining reduction as cuponfee.
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = totalamount;
                    }
                    else
                    {

                        order.cuponfee = order_total_price - order_seller_price - discountamount;
                        order.totalCash = order_seller_price;
                    }
                }
            }
            return order;
        }

        /// <summary>
        /// Checks every processed order of this mall. When the mall returns empty print data for an
        /// order, that order is flagged HBACK and HLOCK with the current time, and a hold entry is
        /// written to the process log. Each row supplies oivalu as the mall order id and ohtxnt as
        /// the local order id.
        /// </summary>
        public void JDOrderHold()
        {
            DataTable dt = UMOrderBLL.Instance.GetProssedOrder(JDWomenSetting.UNION_MALL_ID);
            foreach (DataRow dr in dt.Rows)
            {
                string method = "360buy.order.print.data.get";
                // The mall id is placed into the JSON unescaped; a null oivalu makes the cast
                // produce null, which is then concatenated as an empty value.
                string inputJson = "{\"order_id\":\"" + (string)dr["oivalu"] + "\"}";
                JDWomenAPI api = new JDWomenAPI();
                string outputJson = api.GetUrlApi2(method, inputJson);
                string resultContent = string.Empty;
                // Each row makes its own API call, so the run time grows with the number of
                // processed orders.
                api.invokeApi(outputJson, ref resultContent, true);
                JObject jsonItem = (JObject)JObject.Parse(resultContent)["order_printdata_response"];
                // A reply without order_printdata_response, such as an error reply, skips the row
                // without holding it; a reply that is not JSON throws and ends the whole loop.
                if (jsonItem == null)
                {
                    continue;
                }
                // Only an order_printdata value that renders empty triggers the hold.
                if (string.IsNullOrEmpty(Tools.Instance.Analysis(jsonItem["order_printdata"].ToString())))
                {
                    // Both properties get the same local timestamp in yyyy-MM-dd HH:mm:ss form.
                    OrderManager.Instance.SaveOrderPropertye((string)dr["ohtxnt"], "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    OrderManager.Instance.SaveOrderPropertye((string)dr["ohtxnt"], "HLOCK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", (string)dr["ohtxnt"], JDWomenSetting.UNION_MALL_ID + " HOLD单 京东后台状态改变为锁定或删除", "系统HOLD单", "Y");

                }
            }

        }

        /// <summary>
        /// Runs one sync pass over the list from DownLoadSearchOrdersII. Each order is handled in
        /// its own try block, so an exception is logged and the next order still runs.
        /// </summary>
        private void importOrder()
        {
            string result = string.Empty;
            // The order cache is cleared at the start of every pass, before any lookups below.
            OrderManager.Instance.RemoveAllOrderCache();
            Log("JingDongWomen拉单程序开始:");
            List<Order> list = DownLoadSearchOrdersII();
            Log("JingDongWomen订单（等待卖家发货）数量:" + list.Count);
            foreach (Order order in list)
            {
                try
                {
                    // Orders flagged with SKUERROR are never saved. The error text without the
                    // marker, the mall order id and the Remark details are mailed to the F, T and
                    // C roles of UNION_MALL_ID1.
                    if (order.genOrderError.Contains("SKUERROR"))
                    {
                        Log("JingDongWomen下载订单 SKU出错 订单号:" + order.deal_code, "F");
                        StringBuilder desc = new StringBuilder();
                        desc.AppendLine("<span>JingDongWomen拉单出错:" + order.genOrderError.Replace("SKUERROR", ""));
                        desc.AppendLine("</br>");
                        desc.AppendLine("京东订单号:" + order.deal_code);
                        desc.AppendLine("</br>");
                        desc.AppendLine("订单详细:" + order.Remark);
                        desc.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID1, "F"), Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID1, "T"), Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID1, "C"), "JingDongWomen拉单出错", desc.ToString());
                    }
                    else
                    {
                        // SucceedOrderList is a static list on OrderController that outlives this
                        // pass. Deal codes already in it only get the stock-out confirmation sent
                        // again.
                        if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                        {
                            // Orders with any genOrderError text, or with no items, are only
                            // logged as failures; nothing is saved and no confirmation is sent.
                            if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                            {
                                // An existing generated id means the order was saved in an earlier
                                // pass. It is then added to SucceedOrderList and only confirmed
                                // again.
                                string newID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(JDWomenSetting.UNION_MALL_ID1, order.deal_code);
                                if (string.IsNullOrEmpty(newID))
                                {
                                    // The steps run in this order: new id, save under
                                    // UNION_MALL_ID1, SFROM set to UNION_MALL_ID, and only then
                                    // the stock-out confirmation. An exception during the save
                                    // therefore skips the confirmation.
                                    newID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                                    Log("JingDongWomen拉单开始:" + newID + ":" + order.deal_code);
                                    MyController.SaveOrder(order, newID, JDWomenSetting.UNION_MALL_ID1);
                                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(newID, "SFROM", JDWomenSetting.UNION_MALL_ID);
                                    JDSendOutNew(order.deal_code);
                                    Log("JingDongWomen拉单完成:" + newID + ":" + order.deal_code);
                                }
                                else
                                {
                                    OrderController.SucceedOrderList.Add(order.deal_code);
                                    JDSendOutNew(order.deal_code);
                                }

                            }
                            else
                            {
                                Log("JingDongWomen调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                            }
                        }
                        else
                        {
                            JDSendOutNew(order.deal_code);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the failing deal code is not named in this
                    // entry.
                    Log(ex.Message, "F");
                }
            }
            Log("JingDongWomen拉单程序结束:");
        }

        #region undone

        //登录JD旗舰店
        private void Login()
        {
            // Fetches the login page through a new SimpleProxy kept in _px, reads the uid value
            // (hex digits and dashes before '&') from it, and posts the login form to the login
            // service with that uuid and a random number. Every exception is swallowed and nothing
            // is returned, so callers cannot tell whether the login worked.
            try
            {
                _px = new SimpleProxy();
                var response = _px.GetResource("https://passport.360buy.com/new/login.aspx", 60000);
                var sr = new System.IO.StreamReader(response.GetResponseStream(), _enc);
                var s = sr.ReadToEnd();
                // When no uid is found, Groups[1].Value is an empty string and the login request
                // is sent with an empty uuid.
                var uidRe = new System.Text.RegularExpressions.Regex("uid=([0123456789abcdef-]*)\\&");
                var m = uidRe.Match(s);
                var uid = m.Groups[1].Value;
                var rand = new Random();
                // {1:F} formats the random double as fixed-point with the culture's default number
                // of decimals, for example 0.37.
                var loginpage = string.Format(
                    "https://passport.360buy.com/new/LoginService.aspx?uuid={0}&ReturnUrl=http%3A%2F%2Fshop.360buy.com%2Findex.action&r={1:F}"
                        , uid, rand.NextDouble());
                IDictionary<string, string> fields = new Dictionary<string, string>();
                fields.Add("loginname", "jd_shop_user");
                fields.Add("loginpwd", "YOUR_PASSWORD");
                fields.Add("authcode", "");
                fields.Add("chkRememberUsername", "on");
                response = _px.Init(loginpage, fields, _enc);
                // The login reply is decoded with code page 936, the same encoding as _enc.
                sr = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding(936));
                s = sr.ReadToEnd();
            }
            catch { }
        }
        //获取JD待出库订单列表页
        private string GetWaitOutList(int page)
        {
            string url = string.Empty;
            // Page 1 is requested without a page parameter and every other page with page=N.
            if (page != 1)
            {
                url = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action?page={0}", page);
            }
            else
            {
                url = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action");
            }

            // _px must already have been set by Login; otherwise this throws
            // NullReferenceException.
            HttpWebResponse response = _px.GetResource(url);

            System.IO.Stream stream = response.GetResponseStream();
            System.IO.TextReader sr = new System.IO.StreamReader(stream, _enc);
            StringBuilder sb = new StringBuilder();
            string tr;
            // Lines are trimmed and joined with no separator, so the page becomes one line of
            // HTML. The list regexes, which expect adjacent tags, depend on this.
            do
            {
                tr = sr.ReadLine();
                if (tr != null) sb.Append(tr.Trim());
            } while (tr != null);
            stream.Close();
            return sb.ToString();
        }

        //获取JD订单详细
        private string GetOrderDetailStr(string JDID)
        {
            string jdUrl = string.Format("http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId={0}", JDID);
            // Uses the same single-line joining as GetWaitOutList, so orderdetailPattern and the
            // item patterns can match across what were line breaks in the page.
            HttpWebResponse response = _px.GetResource(jdUrl);
            System.IO.Stream stream = response.GetResponseStream();
            System.IO.TextReader sr = new System.IO.StreamReader(stream, _enc);
            StringBuilder sb = new StringBuilder();
            string tr;
            do
            {
                tr = sr.ReadLine();
                if (tr != null) sb.Append(tr.Trim());
            } while (tr != null);
            stream.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Scrapes every waiting-list page into JDOrder records with only the id and creation time
        /// set. Page 1 is fetched twice: once to read the "共N页" (N pages in total) count, and again
        /// inside the loop.
        /// </summary>
        private List<JDOrder> GetOrderS()
        {
            List<JDOrder> orderList = new List<JDOrder>();
            string result = GetWaitOutList(1);
            // A first page without a page count returns an empty list; no page is parsed for
            // orders in that case.
            Match m = pagePattern.Match(result);
            if (m.Success)
            {
                int maxPage = int.Parse(m.Groups[1].Value);
                for (int page = 1; page <= maxPage; page++)
                {
                    result = GetWaitOutList(page);
                    Match tableMatch = waitoutPattern.Match(result);
                    if (tableMatch.Success)
                    {
                        string tableStr = tableMatch.Groups[1].Value.Trim();
                        Match orderMatch = orderinfoPattern.Match(tableStr);
                        while (orderMatch.Success)
                        {
                            JDOrder order = new JDOrder();
                            // On a list row, group 1 is the order id and group 4 the order date;
                            // the other groups are not read here.
                            string id = orderMatch.Groups[1].Value;
                            string date = orderMatch.Groups[4].Value;
                            order.jdID = id;
                            // DateTime.Parse uses the current culture and throws on a date cell it
                            // cannot parse, which ends the whole scrape.
                            order.createTime = DateTime.Parse(date);
                            orderList.Add(order);
                            orderMatch = orderMatch.NextMatch();
                        }
                    }
                }
            }
            return orderList;
        }

        //获取订单详细
        private List<Order> GetOrderList()
        {
            // Scraped counterpart of DownLoadSearchOrdersII. It reads each waiting order from the
            // list pages, then fills in details through DownloadNewOrder or GetOrderInfo depending
            // on the JINGDONGAPI app setting.
            List<Order> orderList = new List<Order>();
            string result = GetWaitOutList(1);
            Match m = pagePattern.Match(result);
            if (m.Success)
            {
                int maxPage = int.Parse(m.Groups[1].Value);
                for (int page = 1; page <= maxPage; page++)
                {
                    result = GetWaitOutList(page);
                    Match tableMatch = waitoutPattern.Match(result);
                    if (tableMatch.Success)
                    {
                        string tableStr = tableMatch.Groups[1].Value.Trim();
                        Match orderMatch = orderinfoPattern.Match(tableStr);
                        while (orderMatch.Success)
                        {
                            Order order = new Order();
                            string id = orderMatch.Groups[1].Value;
                            // Group 3 is the pay type, kept in buyerRemark so GetOrderInfo can
                            // append it after the order remark.
                            string payType = orderMatch.Groups[3].Value;
                            string date = orderMatch.Groups[4].Value;
                            string area = orderMatch.Groups[8].Value;
                            order.deal_code = id;
                            order.create_time = date;
                            order.pay_time = System.DateTime.Now.ToString();
                            order.buyerRemark = payType;
                            order.shiparea = area;

                            // The setting is read again for every order. A missing key makes Trim
                            // throw NullReferenceException, and any value other than "Y" selects
                            // page scraping.
                            string isNewApi = System.Configuration.ConfigurationManager.AppSettings["JINGDONGAPI"].Trim().ToString();
                            if (isNewApi == "Y")
                                order = DownloadNewOrder(order);
                            else
                                order = GetOrderInfo(order);
                            orderList.Add(order);
                            orderMatch = orderMatch.NextMatch();
                        }
                    }
                }
            }
            return orderList;
        }

        /// <summary>
        /// Fills an Order from the seller's order-detail page. Each search starts at position,
        /// which moves past the consignee and address matches, so later fields are only looked for
        /// after them.
        /// </summary>
        private Order GetOrderInfo(Order order)
        {
            string tradeStr = GetOrderDetailStr(order.deal_code);

            string buyer_name = string.Empty;
            string buyer_uin = string.Empty;
            string receive_tel = "00000000";
            string receive_mobile = "0000000000000";
            string receive_addr = string.Empty;
            StringBuilder desc = new StringBuilder();
            string receive_postcode = "000000";
            string Remark = string.Empty;
            string fullAdderss = string.Empty;
            string district = string.Empty;

            string province = string.Empty;
            string city = string.Empty;
            string buyerRemark = order.buyerRemark;
            // The hidden orderdatesubmit input, when present, overrides the create_time taken from
            // the list page.
            Match mcreatetime = orderCreateTime.Match(tradeStr);
            if (mcreatetime.Success)
            {
                order.create_time = mcreatetime.Groups[1].Value;
            }
            // Every other field comes from the orderinfo block. Without that block the order is
            // returned with only the list-page fields and an empty item_list.
            Match tm = orderdetailPattern.Match(tradeStr);
            if (tm.Success)
            {
                string detailStr = tm.Groups[1].Value;

                int position = 0;
                Match user = usernamePattern.Match(detailStr, position);
                if (user.Success)
                {
                    buyer_name = user.Groups[1].Value;
                    // position moves to the end of the consignee match, so the address search
                    // cannot match text before it.
                    position = user.Index + user.Length;
                }
                //地址
                Match addr = addressPattern.Match(detailStr, position);
                if (addr.Success)
                {
                    fullAdderss = addr.Groups[1].Value;
                    // As on the web-service paths, province comes from the address text and the
                    // city lookup is given that province.
                    province = UMOrderBLL.Instance.GetProvName(fullAdderss);
                    city = UMOrderBLL.Instance.GetCityName(fullAdderss, province);
                    position = addr.Index + addr.Length;
                }
                //备注
                Match remark = orderRemarkPattern.Match(detailStr, position);
                // A matched remark is placed before the pay type already in buyerRemark, and a
                // repair id found in the remark is copied to rtnID.
                if (remark.Success)
                {
                    buyerRemark = "京东订单备注: " + remark.Groups[1].Value + " 支付方式：" + buyerRemark;
                    Match m = repairPattern.Match(remark.Groups[1].Value, 0);
                    if (m.Success)
                    {
                        order.rtnID = m.Groups[1].Value;
                    }
                }
                // This broader pattern is tried as well, on the same detail text and from the same
                // position.
                Match remark1 = orderRemarkPattern1.Match(detailStr, position);
                if (remark1.Success)
                {
                    buyerRemark = "京东订单备注: " + remark1.Groups[1].Value + " 支付方式：" + buyerRemark;
                    Match m = repairPattern.Match(remark1.Groups[1].Value, 0);
                    if (m.Success)
                    {
                        order.rtnID = m.Groups[1].Value;
                    }
                }
                //商品列表
                Match item = itemStrPattern.Match(detailStr, position);
                decimal totalamount = 0;
                decimal discountamount = 0;
                decimal totalPoint = 0;
                decimal totalQuantity = 0;
                if (item.Success)
                {
                    string itemStr = item.Groups[1].Value;
                    Match itemMatch = itemDetailPattern.Match(itemStr);
                    while (itemMatch.Success)
                    {
                        string itemID = itemMatch.Groups[1].Value;
                        string itemName = itemMatch.Groups[2].Value;
                        decimal orgprice = decimal.Parse(itemMatch.Groups[3].Value);
                        // Group 4 is the line discount and group 6 the quantity. Example: price
                        // 50, discount 10, quantity 2 give 5 per unit, a 45 unit price, and 90
                        // added to totalamount.
                        decimal discount = decimal.Parse(itemMatch.Groups[4].Value) / int.Parse(itemMatch.Groups[6].Value);
                        int quantity = int.Parse(itemMatch.Groups[6].Value);
                        string newItemID = string.Empty;
                        decimal itemPoint = 0;
                        // The scraped item id is resolved with GetSkun and then mapped again
                        // through GetNewSkun before it is stored.
                        newItemID = GetSkun(itemName, itemID);
                        if (string.IsNullOrEmpty(newItemID))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + itemID;

                        newItemID = UMOrderBLL.Instance.GetNewSkun(JDWomenSetting.UNION_MALL_ID1, newItemID);

                        order.item_list.Add(new OrderItem(newItemID, itemPoint, orgprice - discount, quantity, itemName, itemID));
                        // The cursor is advanced before desc and the totals are updated; those
                        // lines still use the values captured above.
                        itemMatch = itemMatch.NextMatch();
                        desc.AppendLine(
                            "</br> 商品名称 " + itemName +
                            "</br> 商品价格 " + orgprice +
                            "</br> 优惠金额 " + discount +
                            "</br> 商品数量 " + quantity
                            );
                        discountamount = discountamount + discount;
                        totalamount = totalamount + quantity * (orgprice - discount);
                    }
                }
                // Searched from the start of detailStr, not from position.
                Match total = orderTotalPattern.Match(detailStr);
                if (total.Success)
                {
                    // The totals in the remark are the page's own figures, while totalCash is the
                    // sum computed from the item lines.
                    desc.AppendLine("</br> 商品总金额： " + total.Groups[1].Value +
                        "</br> 运费：" + total.Groups[2].Value +
                        "</br> 优惠：" + total.Groups[3].Value +
                        "</br> 余额：" + total.Groups[4].Value +
                        "</br> 订单支付金额：" + total.Groups[5].Value);
                }
                desc.AppendLine("</br> 收货地址：" + fullAdderss);

                // receive_mobile is the filler value here, so buyer_uin is always built from it on
                // this path.
                if (!string.IsNullOrEmpty(receive_mobile))
                {
                    order.buyer_uin = receive_mobile + "@buyers.example";
                }
                else
                {
                    order.buyer_uin = "jdwomen@shop.example";
                }
                order.dealPayTypeDesc = "工商银行银行转账";
                order.buyer_name = buyer_name;
                order.receive_name = buyer_name;
                order.receive_tel = receive_tel;
                order.receive_mobile = receive_mobile;
                order.freight = 0;
                order.city = city;
                order.district = district;
                order.province = province;
                order.receive_addr = "";
                order.receive_postcode = receive_postcode;
                order.Remark = desc.ToString();
                order.buyerRemark = buyerRemark;
                order.totalCash = totalamount;
            }
            return order;
        }
        public void oareaInsert()
        {
            // Runs DownloadSearchOrderID for each mall order id (oivalu) returned by fn_loada on
            // the warehouse connection.
            string conn = Tools.eshopwarehose;
            DataTable oareatable = Tiger.Common.DBClient.GetDBData("fn_loada", conn).Tables[0];
            foreach (DataRow dr in oareatable.Rows)
            {
                Order neworder = new Order();
                neworder.deal_code = dr["oivalu"].ToString();
                // The refreshed order is updated in place; any exception in the mapping is
                // swallowed inside DownloadSearchOrderID, so the loop goes on.
                DownloadSearchOrderID(neworder);
            }

        }

        /// <summary>
        /// Maps a mall item id to the local SKU with GetSkunBySite. When no mapping exists, it
        /// takes an eight-digit style number from the item name with skunPattern, appends "001"
        /// (12345678 becomes 12345678001), calls JDWomenProduct.saveJDIDByStyle with it, and
        /// repeats the lookup; the result can still be empty.
        /// </summary>
        private string GetSkun(string itemName, string itemID)
        {
            string ret = string.Empty;
            string skun = string.Empty;
            string color = "99";
            string itemSkun = string.Empty;

            itemSkun = UMOrderBLL.Instance.GetSkunBySite(itemID, JDWomenSetting.UNION_MALL_ID1);
            if (string.IsNullOrEmpty(itemSkun))
            {
                Match m = skunPattern.Match(itemName);
                if (m.Success)
                {
                    // The pattern has two alternatives. Group 1 holds the digits when the first
                    // one matched, otherwise group 2 does.
                    skun = m.Groups[1].Value == "" ? m.Groups[2].Value : m.Groups[1].Value;
                    if (!string.IsNullOrEmpty(skun))
                    {
                        skun = skun + "001";
                    }
                }
                // saveJDIDByStyle is called even when no style number was found, in which case it
                // gets an empty string.
                JDWomenProduct p = new JDWomenProduct();
                p.saveJDIDByStyle(skun);
                itemSkun = UMOrderBLL.Instance.GetSkunBySite(itemID, JDWomenSetting.UNION_MALL_ID1);
            }
            return itemSkun;

        }

        /// <summary>
        /// Lookup-only form of GetSkun: it returns the mapped SKU, or an empty result, without
        /// trying the item name.
        /// </summary>
        private string GetSkunOld(string itemName, string itemID)
        {
            string ret = string.Empty;
            string skun = string.Empty;
            string color = "99";
            string itemSkun = string.Empty;

            itemSkun = UMOrderBLL.Instance.GetSkunBySite(itemID, JDWomenSetting.UNION_MALL_ID1);

            return itemSkun;

        }

        private JDOrder GetOrderDetail(JDOrder order)
        {
            string tradeStr = GetOrderDetailStr(order.jdID);
            JDContact con = new JDContact();
            JDAddress adrr = new JDAddress();
            JDOrderItem item = new JDOrderItem();

            string buyer_name = string.Empty;
            string area = string.Empty;
            string receive_tel = "00000000";
            string receive_mobile = "0000000000000";
            string receive_email = string.Empty;
            string receive_addr = string.Empty;
            string receive_desc = string.Empty;
            string receive_postcode = "000000";
            string receive_memo = string.Empty;
            string fullAdderss = string.Empty;
            string district = string.Empty;

            string province = string.Empty;
            string city = string.Empty;

            Match tm = orderdetailPattern.Match(tradeStr);
            if (tm.Success)
            {
                string detailStr = tm.Groups[1].Value;

                int position = 0;
                Match user = usernamePattern.Match(detailStr, position);
                if (user.Success)
                {
                    buyer_name = user.Groups[1].Value;
                    position = user.Index + user.Length;
                }
                //地址
                Match addr = addressPattern.Match(detailStr, position);
                if (addr.Success)
                {
                    fullAdderss = addr.Groups[1].Value;
                    province = UMOrderBLL.Instance.GetProvName(fullAdderss);
                    city = UMOrderBLL.Instance.GetCityName(fullAdderss, province);
                    position = addr.Index + addr.Length;
                }
                //商品列表
                Match items = itemStrPattern.Match(detailStr, position);
                if (items.Success)
                {
                    string itemStr = items.Groups[1].Value;
                    Match itemMatch = itemDetailPattern.Match(itemStr);
                    while (itemMatch.Success)
                    {
                        item.itemID = itemMatch.Groups[1].Value;
                        item.itemName = itemMatch.Groups[2].Value;
                        item.itemPrice = decimal.Parse(itemMatch.Groups[3].Value);
                        item.itemDiscount = decimal.Parse(itemMatch.Groups[4].Value);
                        item.quantity = int.Parse(itemMatch.Groups[6].Value);
                        itemMatch = itemMatch.NextMatch();
                    }
                }
                con.email = receive_email;
                con.mobile = receive_mobile;
                con.telephone = receive_tel;
                con.username = buyer_name;
                con.area = area;
                adrr.address = fullAdderss;
                adrr.zipcode = receive_postcode;
                adrr.province = province;
                adrr.city = city;
                adrr.district = district;
            }
            return order;
        }

        /// <summary>
        /// Posts the stock-out confirmation through the scraping proxy with package count 1 and
        /// send type 1. The reply is read and discarded, and any exception, including the one from
        /// a null _px, is swallowed.
        /// </summary>
        private void JDSendOut(string jdid)
        {
            try
            {
                HttpWebResponse response = _px.GetResource(string.Format("http://order.shop.360buy.com/order/orderLbp_sConfirmOut.action?oq.id={0}&oq.cky2=10&oq.packNum=1&oq.sendType=1&wlNameId=0", jdid));
                var sr = new System.IO.StreamReader(response.GetResponseStream(), _enc);
                var s = sr.ReadToEnd();
            }
            catch { }
        }

        private void JDGetRefundOrder()
        {
            // Always starts a new browser and goes through CheckLogin before scraping the
            // after-sales list pages. Each accepted row's service id, reason, SKU, refund type and
            // status go to RefundToData with 0 as the third argument.
            myBrowser = new WebBrowser();
            CheckLogin("https://passport.360buy.com/new/login.aspx");
            string url = "http://afs.shop.360buy.com/after/afterAction_returnList.action?page={0}";
            // Page 1 is loaded once to read the page count and again inside the loop.
            string result = GetHtml(string.Format(url, 1));
            Match m = pagePattern.Match(result);
            if (m.Success)
            {
                int maxPage = int.Parse(m.Groups[1].Value);
                for (int page = 1; page <= maxPage; page++)
                {
                    result = GetHtml(string.Format(url, page));
                    // A page without the tbl_box2 table block is skipped, and the loop continues
                    // with the next page.
                    Match listMatch = refundPattern.Match(result);
                    if (listMatch.Success)
                    {
                        string listStr = listMatch.Groups[1].Value.Trim();
                        Match refundMatch = refundinfoPattern.Match(listStr);
                        while (refundMatch.Success)
                        {
                            string id = refundMatch.Groups[1].Value; //售后服务单号
                            // Group 5 is the item name and group 4 the item id. GetSkunOld
                            // resolves only through the stored mapping, never from the name.
                            string itemname = refundMatch.Groups[5].Value;
                            string itemid = refundMatch.Groups[4].Value;
                            string skun = GetSkunOld(itemname, itemid);
                            // Returns whose mapped sku is not exactly 15 characters long are
                            // skipped. refundMatch must be advanced before continue, or the loop would
                            // match the same row forever.
                            if (skun.Length != 15)
                            {
                                refundMatch = refundMatch.NextMatch();
                                continue;
                            }
                            string reason = refundMatch.Groups[6].Value;
                            string refundtype = refundMatch.Groups[7].Value; //退款类型
                            string status = refundMatch.Groups[8].Value;
                            refundMatch = refundMatch.NextMatch();
                            // An exception thrown by RefundToData is not caught here and ends the
                            // whole scrape.
                            UMOrderBLL.Instance.RefundToData(JDWomenSetting.UNION_MALL_ID1, id, 0, reason, skun, refundtype, "", status);
                        }
                    }
                }
            }
        }

        public void GetReturnOrder()
        {
            // Reads all after-sales records through 360buy.after.search in pages of 10. Each
            // return item's order_id and attachment_code are passed to the
            // es_office_order_InsertJDExchangeFollow procedure on tiger13eshopconn. The first
            // request only supplies total_num; pages are then fetched again from 1.
            string conn = Tools.tiger13eshopconn;

            string method = "360buy.after.search";
            string optionalFields = "return_item_list";
            string pageNO = "1";
            string pageSize = "10";
            string inputJson = "{\"select_fields\":\"" + optionalFields
                        + "\",\"page\":\"" + pageNO
                        + "\",\"page_size\":\"" + pageSize
                        + "\"}";

            //连接请求API并返回JSON数据
            JDWomenAPI api = new JDWomenAPI();
            string outputJson = api.GetUrlApi2(method, inputJson);
            string resultContent = string.Empty;
            api.invokeApi(outputJson, ref resultContent, true);
            int pageAll = 0;
            // An error reply on the first request returns without any database call; errors are
            // not mailed on this path.
            if (!resultContent.Contains("error_response"))
            {
                JObject jsonItem = (JObject)JObject.Parse(resultContent)["after_search_response"]["after"];
                // Example: total_num 25 gives 25 / 10 + 1 = 3 pages.
                pageAll = int.Parse(Tools.Instance.Analysis(jsonItem["total_num"].ToString())) / 10 + 1;
                for (int p = 0; p < pageAll; p++)
                {
                    pageNO = (p + 1).ToString();
                    inputJson = "{\"select_fields\":\"" + optionalFields
                        + "\",\"page\":\"" + pageNO
                        + "\",\"page_size\":\"" + pageSize
                        + "\"}";

                    //连接请求API并返回JSON数据
                    outputJson = api.GetUrlApi2(method, inputJson);
                    resultContent = string.Empty;
                    api.invokeApi(outputJson, ref resultContent, true);
                    // An error on a later page skips that page only.
                    if (!resultContent.Contains("error_response"))
                    {
                        jsonItem = (JObject)JObject.Parse(resultContent)["after_search_response"]["after"];
                        JArray jsonItemI = (JArray)jsonItem["return_infos"];
                        for (int i = 0; i < jsonItemI.Count; i++)
                        {
                            // return_item_list is turned back into text and parsed again as a
                            // JArray.
                            JArray jsonItemR = JArray.Parse(jsonItemI[i]["return_item_list"].ToString());
                            for (int j = 0; j < jsonItemR.Count; j++)
                            {
                                string id = Tools.Instance.Analysis((string)jsonItemR[j]["order_id"]);
                                string skuid = Tools.Instance.Analysis((string)jsonItemR[j]["attachment_code"]);
                                // Values go inside quoted SQL literals with single quotes doubled,
                                // so an id containing ' stays within its literal; a null becomes
                                // an empty string.
                                string sql = "es_office_order_InsertJDExchangeFollow '" + (id ?? string.Empty).Replace("'", "''") + "','" + (skuid ?? string.Empty).Replace("'", "''") + "'";
                                // GetDBData runs the procedure once per return item; the data it
                                // returns is not read.
                                Tiger.Common.DBClient.GetDBData(sql, conn);
                            }
                        }
                    }
                }
            }
        }

        private string GetRefundOrderList(int page)
        {
            // Same single-line page fetch as GetWaitOutList, for after-sales list pages through
            // _px.
            string url = string.Empty;
            if (page == 1)
            {
                url = string.Format("http://shop.360buy.com/after/afterAction_returnList.action");
            }
            else
            {
                url = string.Format("http://shop.360buy.com/after/afterAction_returnList.action?page={0}", page);
            }
            HttpWebResponse response = _px.GetResource(url);
            System.IO.Stream stream = response.GetResponseStream();
            System.IO.TextReader sr = new System.IO.StreamReader(stream, _enc);
            StringBuilder sb = new StringBuilder();
            string tr;
            do
            {
                tr = sr.ReadLine();
                if (tr != null) sb.Append(tr.Trim());
            } while (tr != null);
            stream.Close();
            return sb.ToString();
        }
        private void GetOrderStat(string orderstring)
        {
            // The browser and login are set up once per instance and reused by later VerifyOrder
            // calls.
            if (myBrowser == null)
            {
                myBrowser = new WebBrowser();
                CheckLogin("https://passport.360buy.com/new/login.aspx");
            }
            // orderstring must have at least 16 characters or Substring throws. Example:
            // "ABCDEFGHIJKLMNOP_123" gives skuoutstr "ABCDEFGHIJKLMNOP" and orderid "123".
            string skuoutstr = orderstring.Substring(0, 16);
            string orderid = orderstring.Replace(skuoutstr + "_", "");
            string url = "http://order.shop.360buy.com/order/sLbp_allList.action?oq.id=" + orderid;
            string result = GetHtml(url);
            // On the search-result row, group 6 of orderinfoPattern is the status text. When
            // nothing matches, nothing is saved.
            Match orderMatch = orderinfoPattern.Match(result);
            if (orderMatch.Success)
            {
                string status = orderMatch.Groups[6].Value;
                bool needSave = true;
                string statusTime = string.Empty;
                string statusReason = string.Empty;
                // Deleted, cash-on-delivery return, pickup return, pickup-in-transit and locked
                // orders skip the detail page and are saved with the list status and an empty time
                // and reason.
                if (!status.Contains("删除") && !status.Contains("货到付款退货") && !status.Contains("自提退货") && !status.Contains("自提途中") && !status.Contains("锁定"))
                {
                    url = "http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId=" + orderid;
                    string detailHtml = GetHtml(url);

                    #region 处理已完成的订单
                    Match mStatComplete = statcompletePattern.Match(detailHtml);
                    // A completed order with a completion entry takes its date and time from
                    // statcompletePattern, and the list status is then saved unchanged.
                    if (mStatComplete.Success && status.Contains("完成"))
                    {
                        statusTime = mStatComplete.Groups[1].Value.Trim() + " " + mStatComplete.Groups[2].Value.Trim();
                    }
                    #endregion
                    else
                    {
                        #region 处理普通已签收的订单
                        Match mStat = orderstatPattern.Match(detailHtml);
                        if (mStat.Success)
                        {
                            string mallinfo = mStat.Groups[1].Value.Trim();
                            Match statDetailMatch = statdetailPattern.Match(mallinfo);
                            // Tracking rows are scanned in page order. The first row showing a
                            // signature, successful delivery, completed delivery or pickup, or a
                            // mobile-POS cash payment, while the list status is waiting for
                            // receipt, completed or a similar state, saves the order as 已签收
                            // (signed for). Rows mentioning 未妥投 (not delivered) never qualify.
                            while (statDetailMatch.Success)
                            {
                                statusTime = statDetailMatch.Groups[1].Value;
                                statusReason = statDetailMatch.Groups[2].Value;

                                if ((status.Contains("等待确认收货") || status.Contains("完成") || status.Contains("收款确认(服务完成)")
                                    || status.Contains("上门提货") || status.Contains("等待发货")) && (statusReason.Contains("签收人")
                                    || statusReason.Contains("配送成功") || statusReason.Contains("妥投")
                                    || statusReason.Contains("已完成配送") || statusReason.Contains("已完成自提")
                                    || statusReason.Contains("移动POS信息反馈:派送运单支付,现金支付")) && !statusReason.Contains("未妥投"))
                                {
                                    UMOrderBLL.Instance.SaveMallOrderStatus(skuoutstr, JDWomenSetting.UNION_MALL_ID1, orderid, "已签收", statusTime, statusReason);
                                    needSave = false;
                                    // needSave is cleared so the list status does not overwrite
                                    // the signed-for entry just saved.
                                    break;
                                }
                                statDetailMatch = statDetailMatch.NextMatch();
                            }

                        }
                        #endregion
                    }
                }
                // Reached when no signed-for row was found or the detail page was skipped.
                // statusTime and statusReason then hold the last row scanned, if there was one.
                if (needSave)
                    UMOrderBLL.Instance.SaveMallOrderStatus(skuoutstr, JDWomenSetting.UNION_MALL_ID1, orderid, status, statusTime, statusReason);
            }
        }
        public bool CheckLogin(string url)
        {
            // Navigates myBrowser to url and pumps the message loop with Application.DoEvents
            // until the page is complete, so it needs a non-null myBrowser and a thread running a
            // WinForms message loop. On the login page it fills the form, submits it, pumps for
            // two seconds and waits again; true means the title has changed from the login title.
            bool ret = false;
            myBrowser.Navigate(url, string.Empty, null, "pragma: no-cache");
            while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                Application.DoEvents();
            }
            if (myBrowser.DocumentTitle == "登录京东商城")
            {
                HtmlElement tmp = myBrowser.Document.GetElementById("loginname");
                // A login page without a loginname element returns false without trying to log in.
                if (tmp != null)
                {
                    tmp.InnerText = "jd_shop_user";
                    tmp = myBrowser.Document.GetElementById("loginpwd");
                    tmp.InnerText = "YOUR_PASSWORD";
                    tmp = myBrowser.Document.GetElementById("loginsubmit");
                    tmp.InvokeMember("Click");
                    int i = 2;
                    DateTime dt = DateTime.Now.AddSeconds(i);
                    // Busy-waits about two seconds so the submit can start navigating before
                    // ReadyState is checked again.
                    while (!(DateTime.Now.Ticks > dt.Ticks)) { Application.DoEvents(); }
                    while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }
                    if (myBrowser.DocumentTitle == "登录京东商城")
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = true;
                    }
                }
            }
            else
            {
                // Any page other than the login page counts as logged in.
                ret = true;
            }
            return ret;
        }

        private string GetHtml(string url)
        {
            // Loads the page by way of CheckLogin, which navigates to url itself, and returns an
            // empty string when the login fails.
            string ret = string.Empty;
            if (CheckLogin(url))
            {
                StreamReader sr = new StreamReader(myBrowser.DocumentStream, Encoding.GetEncoding("gb2312"));
                // The GB2312 text has line breaks, &nbsp;, double spaces and spaces before '<'
                // removed. One-line patterns such as orderinfoPattern and statdetailPattern rely
                // on tags being adjacent.
                ret = sr.ReadToEnd().Replace("\n", "").Replace("\r", "").Replace("&nbsp;", "").Replace("  ", "").Replace(" <", "<");
            }
            return ret;
        }

        #endregion

        #endregion

        #region func

        private void SendMail(string outputJson)
        {
            // Expects a reply that contains an error_response object with zh_desc. Callers call
            // this only after finding that substring, and any other input throws here.
            JObject jsonItem = (JObject)JObject.Parse(outputJson)["error_response"];
            Log("JingDongWomen下载订单出错:" + Tools.Instance.Analysis(jsonItem["zh_desc"].ToString()), "F");
            StringBuilder desc = new StringBuilder();
            desc.AppendLine("<span>JingDongWomen下载订单出错:" + Tools.Instance.Analysis(jsonItem["zh_desc"].ToString()));
            desc.AppendLine("</span>");
            // The error goes to the F, T and C email roles of UNION_MALL_ID, while importOrder's
            // SKU mails use UNION_MALL_ID1.
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID, "C"), "JingDongWomen拉单出错", desc.ToString());
        }

        private string GetAccess_TokenUrl()
        {
            // Builds a password-grant token request URL with read scope, sending the MD5 of the
            // password rather than the plain value. It only returns the URL; no request is sent.
            string app_secret = JDWomenSetting.client_secret;
            string client_id = JDWomenSetting.client_id;
            string passwd = JDWomenAPI.GetMD5("YOUR_PASSWORD");
            string url = "http://auth.360buy.com/oauth/token"
                          + "?grant_type=" + "password"
                          + "&client_id=" + client_id
                          + "&client_secret=" + app_secret
                          + "&username=" + "jd_shop_user"
                          + "&password=" + passwd
                          + "&scope=" + "read";
            return url;
        }

        #endregion

        #region 正则
        /// <summary>
        /// Set only by Login. Every helper that calls _px.GetResource needs Login to have run
        /// first.
        /// </summary>
        Tiger.Web.SimpleProxy _px = null;
        /// <summary>
        /// Code page 936 (GBK) is used to decode pages read through _px and in Login.
        /// </summary>
        System.Text.Encoding _enc = System.Text.Encoding.GetEncoding(936);

        //页
        System.Text.RegularExpressions.Regex waitoutPattern = new Regex(@"<!-- Table 页区域 - 列表显示区域 start -->(.*?)<!-- Table 页区域 - 列表显示区域 end -->");
        //订单
        System.Text.RegularExpressions.Regex orderinfoPattern = new Regex(@"<tr .*?><td.*?><p>(.*?)</p></td><td.*?><p.*?><a.*?>(.*?)<font.*?>.*?</font></a></p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p><span>(.*?)</span></p></td><td><p><span>.*?<br/></span></p></td><td><p>.*?</p></td><td><p><span>(.*?)</span></p></td><td.*?><p>(.*?)</p></td></tr>");
        //订单详细
        System.Text.RegularExpressions.Regex orderdetailPattern = new Regex(@"<div class=.m. id=.orderinfo.>(.+?订单支付金额：.+?)</div>");
        //用户名
        System.Text.RegularExpressions.Regex usernamePattern = new Regex(@"<li>收&nbsp;货&nbsp;人：(.+?)</li>");
        //地址
        System.Text.RegularExpressions.Regex addressPattern = new Regex(@"<li>地&nbsp;&nbsp;&nbsp;&nbsp;址：(.+?)</li>");
        //商品条目
        System.Text.RegularExpressions.Regex itemStrPattern = new Regex(@"<dt>商品清单</dt>(.+?)</dd>");
        //备注
        System.Text.RegularExpressions.Regex orderRemarkPattern = new Regex(@"<dt>备注</dt><dd><ul><li>(.+?)</li></ul></dd>");
        //表单详细
        System.Text.RegularExpressions.Regex orderRemarkPattern1 = new Regex(@"<dt>备注</dt><dd>(.+?)</dd>");
        //表单详细
        System.Text.RegularExpressions.Regex itemDetailPattern = new Regex(@"<tr><td>(.+?)</td><td><div.+?><a.+?>(.+?)</a></div></td><td><span.+?>￥(.+?)</span></td><td><span.+?>￥(.+?)</span></td><td>(.+?)</td><td>(.+?)</td><td>.+?</td></tr>");
        //总页数
        System.Text.RegularExpressions.Regex pagePattern = new Regex(@"共(\d{1,4})页");
        //返修单
        System.Text.RegularExpressions.Regex repairPattern = new Regex(@"返修号：(.*?)#.*?#");
        //返修单新
        System.Text.RegularExpressions.Regex repairJava = new Regex(@"返修号(.*?)#.*?#原订单号:(.*)");
        //服务单
        System.Text.RegularExpressions.Regex repairJava1 = new Regex(@"服务单号(.*?)#.*?#原订单号:(.*)");
        //SKUN
        System.Text.RegularExpressions.Regex skunPattern = new Regex(@"Selbevo/.+?(\d{8})|norverex.+?(\d{8})");
        //颜色
        System.Text.RegularExpressions.Regex colorPattern = new Regex(@"Selbevo/.+?\d{8}(.*)|norverex.+?\d{8}(.*)");
        //退换货
        System.Text.RegularExpressions.Regex refundPattern = new Regex(@"<div class=""tbl_box2"">(.*?)</table></div>");
        //退款订单
        System.Text.RegularExpressions.Regex refundinfoPattern = new Regex(@"<tr><td><p>(.*?)</p></td><td><p>(.+?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p.*?>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td></tr>");
        //合计
        System.Text.RegularExpressions.Regex orderTotalPattern = new Regex(@"<ul><li><span>商品总金额：</span>￥(.+?)</li><li><span>.+?运费：</span>￥(.+?)</li><li><span>.+?优惠：</span>￥(.+?)</li><li><span>.+?余额：</span>￥(.+?)</li>.+?</ul><span class=.clr.>ad</span>.*?<div.+?>订单支付金额：<span.+?><b>￥(.+?)</b></span>");
        //订单状态
        System.Text.RegularExpressions.Regex orderstatPattern = new Regex(@"<div class=""mc tabcon""><table.*?><tbody>(.*?)</tbody></table>");
        /// <summary>
        /// Matches one tracking row of the status table. Group 1 is the time cell, which may not
        /// contain tags, and group 2 the description that GetOrderStat checks for delivery wording.
        /// </summary>
        System.Text.RegularExpressions.Regex statdetailPattern = new Regex(@"<tr><td>([^<>]*?)</td><td>(.*?)</td><td>[^<>]*?</td></tr>");
        //完成状态
        System.Text.RegularExpressions.Regex statcompletePattern = new Regex(@"<li class=""tx2"">完成</li><li class=""tx3"">(.*?)<br ->(.*?)</li>");
        //订单日期
        System.Text.RegularExpressions.Regex orderCreateTime = new Regex(@"<input id=""orderdatesubmit"" value=""(.*?)"" type=""hidden"" />");
        #endregion
    }
}
