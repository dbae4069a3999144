/*
 * Keeps a marketplace seller account and the local e-shop in step. It lists orders through the
 * marketplace's signed JSON API and maps each reply onto an Order with items, prices, coupons,
 * buyer and address. New orders are saved through OrderController and OrderManager and tagged with
 * order properties such as ORCOD, HBACK, JDWAR and PARID. Download runs importOrder and then
 * JDStoreOrder and JDStoreReturnOrder for warehouse-fulfilled orders, while Completed ships one
 * local order after CheckOrderStat has approved it. Replies are retried with pauses that pump
 * Windows Forms messages, failures go to Log and to mail, and status scraping reuses one
 * WebBrowser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.EShop.Entity;
using System.Text.RegularExpressions;
using UnionMallBll;
using Tiger.Common;
using Tiger.Web;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using UnionMallSync.JDSOP;
using System.Net;
using Tiger.EShop.BusinessLogic;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

namespace UnionMallSync.JDSOP
{
    /// <summary>
    /// Log(message[, level]) comes from the Handler base class. This class passes level F for
    /// failures and level R when a failed shipment should be retried. Operators are also told about
    /// problems by HTML mails whose recipients come from Tools.GetEmailRole with the roles F, T and
    /// C for the site.
    /// </summary>
    public class JDSOPOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController. It stays null until the property is first read.
        /// </summary>
        private OrderController myController;

        /// <summary>
        /// Creates the OrderController on first read and reuses it afterwards. Every order save,
        /// shipment, local id lookup and sales posting in this class goes through this one
        /// instance.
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


        #region ISyncOrder Members

        /// <summary>
        /// 京东SOP保存订单
        /// </summary>
        public void SaveOrder()
        {
        }

        /// <summary>
        /// 京东SOP下载订单
        /// </summary>
        public void Download()
        {
            // All downloading work lives in DownLoadOrder. This is only the ISyncOrder entry point
            // that starts it.
            DownLoadOrder();
        }
        /// <summary>
        /// 京东SOP发货，接口使用问题
        /// </summary>
        /// <param name="OrderID"></param>
        public void Completed(string OrderID)
        {

            // Ships one local order. CheckOrderStat first asks the marketplace whether the order
            // still waits for the seller and rejects COD orders. Only after it agrees is
            // OrderController.SendGood called, and SendGood's failure text then decides how loudly
            // the failure is logged.
            Log("JDSOP发货程序开始:" + OrderID);

            // A false result covers several cases: the order has already left, it is locked, the
            // lookup failed for a GIO, RGIO or unmapped id, or it carries ORCOD. The else branch
            // logs all of these cases with the same "already out of store" text.
            if (CheckOrderStat(OrderID))
            {
                bool check = false;
                string resultstr = string.Empty;
                // SendGood reports success as its return value and writes its message into
                // resultstr. That message is only inspected when the call failed.
                check = MyController.SendGood(OrderID, ref resultstr);


                if (check)
                {
                    Log("JDSOPOrder Completed(" + OrderID + ")执行成功!");
                }

                else
                {
                    // These two phrases say the marketplace already treats the order as out of
                    // store or shipped. Such failures are logged at the default level and are not
                    // marked for a retry.
                    if(resultstr.Contains("已经出库") || resultstr.Contains("已经发货"))
                    {
                        Log("JDSOP发货出错(" + OrderID + ") 错误信息：" + resultstr);
                    }
                    else
                    {
                        // Level R flags a shipment failure that is worth retrying. ReCompleted is
                        // one path that calls Completed again for orders still pending at the
                        // marketplace.
                        Log("JDSOP发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + resultstr,"R");
                    }

                }
            }
            else
            {
                // Reached for every refusal from CheckOrderStat, including COD and locked orders,
                // not only for orders that really left the store.
                Log("JDSOP发货状态:"+ OrderID + "已经出库");
            }
            Log("JDSOP发货程序结束:" + OrderID);
        }

        /// <summary>
        /// 京东SOP取消订单
        /// </summary>
        public void Cancel()
        {
        }
        public void Cancel(string orderid)
        {
        }

        /// <summary>
        /// Replays Completed over the marketplace's pending orders. Only orders already saved
        /// locally with header status Y are shipped. COD orders are reported by mail once instead,
        /// and the exception of one order is logged without stopping the loop.
        /// </summary>
        public void ReCompleted(string or)
        {
            Log("重发订单开始");
            // With the default pending status, DownLoadSearchOrdersII_DEALCODE sends an empty date
            // window. Each returned Order carries only deal_code, end_time and possibly
            // ParentOrderID, which is enough to find the local order.
            List<Order> orders = DownLoadSearchOrdersII_DEALCODE("WAIT_SELLER_STOCK_OUT");

            foreach (var order in orders)
            {
                // An empty id means the marketplace order was never imported into the local
                // system, so there is nothing to reship.
                string gendID = OrderManager.Instance.GetGenedOrderID(JDSOPSetting.UNION_MALL_ID_Fater, order.deal_code);
                if (!string.IsNullOrEmpty(gendID))
                {
                    OrderDS.OrderHeaderDataTable header = OrderManager.Instance.GetDTOrderHeader(gendID);
                    // Only header status Y is reshipped here. Orders in any other local status are
                    // skipped.
                    if (header.Count > 0 && header[0].Status.ToUpper() == "Y")
                    {
                        string isCod = UMOrderBLL.Instance.GetOrderProperty(gendID, "ORCOD");
                        // COD orders are never shipped through Completed. ORCOD is compared with Y
                        // here, whereas CheckOrderStat blocks on any non-empty value.
                        if (isCod.Trim().ToUpper() == "Y")
                        {
                            // ESEND records that the unmarked-COD mail has already gone out for
                            // this order. A non-empty value suppresses the mail on later runs.
                            string esend = UMOrderBLL.Instance.GetOrderProperty(gendID, "ESEND");
                            if (string.IsNullOrEmpty(esend))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>JDSOP货到付款订单未标记发货");

                                sb.AppendLine("</br>");
                                sb.AppendLine("JDSOP出错信息:货到付款订单未标记发货" );
                                sb.AppendLine("</br>");

                                sb.AppendLine("订单号: " + gendID);
                                sb.AppendLine("</br>");
                                
                                sb.AppendLine("JDSOP商城订单编号 " + order.deal_code);
                                sb.AppendLine("</br>"); 
                                sb.AppendLine("快递号 " + header[0].ExpressNo);
                                sb.AppendLine("</br>");
                              

                                // The ESEND stamp is written before the mail is sent, so a failing
                                // mail still prevents repeats. The format uses hh, which gives the
                                // hour of a 12-hour clock.
                                OrderManager.Instance.SaveOrderPropertye(gendID, "ESEND", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C") + "CN.delivery@staff.example;", "货到付款订单未标记发货", sb.ToString());
                             

                            }
                            // COD orders stop here whether or not a mail was sent.
                            continue;
                        
                        }
                            
                        // Progress output for a debugger only. It is not written to the log.
                        Debug.WriteLine("当前进度:" + order.deal_code);

                        try
                        {
                            // Completed repeats the marketplace status check, so an order shipped
                            // since the search only produces a log line. Exceptions are caught per
                            // order so the remaining orders are still processed.
                            Completed(gendID);
                        }
                        catch (Exception ex)
                        {
                            Log(gendID+"  :"+ ex.ToString() , "F");
                        }
                    }
                }
                
            }
            Log("重发订单结束");
        }

        /// <summary>
        /// 京东SOP退款
        /// </summary>
        public void Refund()
        {
            // Return orders are read from the vendor return API in GetReturnOrder and recorded
            // there.
            GetReturnOrder();
        }

        /// <summary>
        /// 京东SOP账单
        /// </summary>
        public void ClearSendGood()
        {
        }

        /// <summary>
        /// 京东SOP确认收到货款
        /// </summary>
        /// <param name="OrderID"></param>
        public void GotAPayment(string OrderID)
        {
        }

        /// <summary>
        /// 京东SOP核实订单状态
        /// </summary>
        /// <param name="OrderID"></param>
        public void VerifyOrder(string OrderID)
        {
            // Status comes from scraping the seller back office with the shared WebBrowser, not
            // from the JSON API.
            GetOrderStat(OrderID);
        }

        /// <summary>
        /// 重新标记快递号
        /// </summary>
        /// <param name="OrderID"></param>
        public void Remark(string OrderID)
        {
            // Resends the waybill number of an already shipped order to the marketplace.
            RemarkOrder(OrderID);
        }

        /// <summary>
        /// Backfills the JDEND property with the marketplace end time of finished orders
        /// (FINISHED_L) inside the fixed one-month window passed below. Every local order mapped to
        /// a marketplace order receives the same value.
        /// </summary>
        public void DownloadEndTime()
        {

            List<Order> orders = DownLoadSearchOrdersII_DEALCODE("FINISHED_L","2014-02-01 00:00:00","2014-03-01 00:00:00");
           for (int i = 0; i < orders.Count;i++ )
           {
               Order order = orders[i];

               // Orders whose end time is empty are skipped entirely.
               if (!string.IsNullOrEmpty(order.end_time))
               {
                   // The two sentinel timestamps (year one and the Unix epoch) stand for a missing
                   // end time. They are replaced by one second after the window start, so JDEND
                   // always holds a date inside the window.
                   if (order.end_time == "0001-01-01 00:00:00" || order.end_time == "1970-01-01 00:00:00")
                   {
                       order.end_time = "2014-02-01 00:00:01";
                   }


                   // One marketplace order can map to several local orders, so the property is
                   // saved on each id returned.
                   List<string> ordercodelist = MyController.GetEshopOrder(order.deal_code, JDSOPSetting.UNION_MALL_ID_Fater);
                   foreach (string gendID in ordercodelist)
                   {
                       if (!string.IsNullOrEmpty(gendID))
                           OrderManager.Instance.SaveOrderPropertye(gendID, "JDEND", order.end_time);
                   }
               }
           }

           Order sa = orders[0]; 

        }

        /// <summary>
        /// Copies the marketplace parent order id into PARID, for the order of each row of tmp_order.
        /// </summary>
        public void DownloadParentOrderID()
        {

            // The work list comes from tmp_order, and column oivalu holds the marketplace order
            // id. Rows are processed in table order with no filtering.
            DataTable data = Tiger.Common.DBClient.GetDBData("SELECT * FROM dbo.tmp_order", Tools.tiger13eshopconn).Tables[0];

            for (int j = 0; j < data.Rows.Count;j++ )
            {
                Order order = new Order();
                order.deal_code = data.Rows[j]["oivalu"].ToString();
                // DownloadNewOrderII_stat makes a single order.get call without retries and fills
                // only order_stat, order_stat_mark and ParentOrderID on this Order.
                order = DownloadNewOrderII_stat(order);
                // A blank parent id means the order was not split from a parent, so no local order
                // is touched.
                if (!string.IsNullOrEmpty(order.ParentOrderID.Trim()))
                {
                    // Every local order created from this marketplace id receives the parent id.
                    List<string> ordercodelist = MyController.GetEshopOrder(order.deal_code, JDSOPSetting.UNION_MALL_ID_Fater);
                    foreach (string gendID in ordercodelist)
                    {
                        if (!string.IsNullOrEmpty(order.ParentOrderID.Trim()))
                        {
                            OrderManager.Instance.SaveOrderPropertye(gendID, "PARID", order.ParentOrderID);
                            // The process log entry makes the parent id visible in the local
                            // order's history as well as in the PARID property.
                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", gendID, "订单父订单号:" + order.ParentOrderID, "系统拉单", "Y");
                            Debug.Print("订单父订单号:" + order.ParentOrderID);
                        }

                    }
                }
                // Debugger progress output showing the row index reached.
                Debug.Print("运行到:"+ j.ToString());
            }
 
        }

        #endregion

        /// <summary>
        /// Shared WebBrowser used for scraping back-office pages. GetOrderStat creates it and logs
        /// in on first use, and later calls reuse it so the login session carries over.
        /// </summary>
        private WebBrowser myBrowser;

        #region 京东SOP下载订单

        /// <summary>
        /// 拉订单
        /// </summary>
        private void DownLoadOrder()
        {
           // The order matters. New pending orders are imported first, then warehouse orders
           // already saved locally are posted to POS, and then refused warehouse orders are
           // rejected.
           importOrder();
           JDStoreOrder();
           JDStoreReturnOrder(); 
           // Between 23:00 and 23:19 local time, one more import pass runs for orders fulfilled
           // from marketplace warehouses. The scheduled task has to run at least once inside that
           // window for the pass to happen that day.
           if (DateTime.Now.Hour == 23 && DateTime.Now.Minute < 20)
           {
               importOrder(true);
           }
        }

        /// <summary>
        /// 京东SOP下载订单
        /// </summary>
        public List<Order> DownLoadSearchOrdersII()
        {
            //下载订单
            List<Order> searchOrderresult = new List<Order>();
            // Lists pending orders 100 per page. Each order is then enriched with a print-data
            // call for the ship area and DownloadNewOrderII for the full details, so the result
            // holds complete Order objects.
            string method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
            string fields = "vender_id,order_id,pay_type,order_start_time";
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pageSize = "100";
            // The search parameters are a hand-built JSON string. The start and end dates are sent
            // empty.
            string preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            JDSOPAPI api = new JDSOPAPI();
            // GetUrlApi2 builds the signed request URL for a method name and its JSON parameters.
            // The same api instance is reused for every call in this method.
            string url = api.GetUrlApi2(method, preString);
            string outputJson = string.Empty;
            // invokeApi overwrites outputJson on every call. Each check below reads only the most
            // recent reply.
            api.invokeApi(url, ref outputJson);
            int pagecount = 1;
            // A reply containing error_response is mailed, and the legacy DownloadSearchOrders
            // result is used instead.
            if (!outputJson.Contains("error_response"))
            {
                JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];
                // Tools.Analysis normalizes each JSON value before it is compared. Code "0" is
                // treated as success.
                if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                {
                    JObject ordersearch = (JObject)root["order_search"];
                    // A missing or zero order_total leaves pagecount at 1, and no orders are
                    // collected from this page.
                    if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                    {
                        // Integer division plus one: 250 orders give 3 pages, and exactly 200 also
                        // give 3, so the last page requested can be empty.
                        pagecount = int.Parse(Tools.Instance.Analysis((ordersearch["order_total"]).ToString())) / 100 + 1;

                        JArray orderlist = (JArray)ordersearch["order_info_list"];

                        for (int i = 0; i < orderlist.Count; i++)
                        {
                            Order order = new Order();
                            string order_id = Tools.Instance.Analysis((string)orderlist[i]["order_id"]);
                            string pay_type = Tools.Instance.Analysis((string)orderlist[i]["pay_type"]);
                            string order_start_time = Tools.Instance.Analysis((string)orderlist[i]["order_start_time"]);


                            // The method variable is reused for the per-order print-data call. The
                            // paging loop below sets it back to the search method before each
                            // page.
                            method = "360buy.order.print.data.get";
                            preString = "{\"order_id\":\"" + order_id + "\"}";
                            url = api.GetUrlApi2(method, preString);
                            api.invokeApi(url, ref outputJson);

                            if (!outputJson.Contains("error_response"))
                            {
                                root = (JObject)JObject.Parse(outputJson)["order_printdata_response"]["order_printdata"];
                                // cky2_name carries the ship area. A leading "LBP-" and any double
                                // quotes are removed.
                                string shiparea = root["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");


                                order.deal_code = order_id;
                                order.create_time = order_start_time;
                                // pay_time starts as the download time. DownloadNewOrderII
                                // replaces it with the payment confirm time when the order is
                                // found.
                                order.pay_time = System.DateTime.Now.ToString();
                                // buyerRemark holds pay_type only until DownloadNewOrderII
                                // rebuilds it from the order remark and the payment type.
                                order.buyerRemark = pay_type;
                                order.shiparea = shiparea;

                                order = DownloadNewOrderII(order);
                                searchOrderresult.Add(order);
                            }
                            else
                            {
                                // After a failed print-data call the error is mailed and that
                                // order is left out of the result.
                                SendMail(outputJson);
                            }
                        }
                    }
                }
            }
            else
            {
                SendMail(outputJson);
                // The legacy gateway's list replaces whatever has been collected so far.
                searchOrderresult = DownloadSearchOrders();
            }
            

            // Pages 2 to pagecount repeat the first page's steps. The order total is not re-read
            // here, so the page count fixed on page 1 holds.
            if (pagecount > 1)
            {
                for (int j = 2; j <= pagecount; j++)
                {

                    method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
                    page = j.ToString();
                    preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    url = api.GetUrlApi2(method, preString);
                    api.invokeApi(url, ref outputJson);
                    if (!outputJson.Contains("error_response"))
                    {

                        JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];

                        // A reply without order_search_response ends paging early and keeps the
                        // orders gathered so far.
                        if (root == null)
                        {
                            break;

                        }
                        if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                        {
                            JObject ordersearch = (JObject)root["order_search"];
                            if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                            {
                                JArray orderlist = (JArray)ordersearch["order_info_list"];

                                for (int i = 0; i < orderlist.Count; i++)
                                {
                                    Order order = new Order();
                                    string order_id = Tools.Instance.Analysis((string)orderlist[i]["order_id"]);
                                    string pay_type = Tools.Instance.Analysis((string)orderlist[i]["pay_type"]);
                                    string order_start_time = Tools.Instance.Analysis((string)orderlist[i]["order_start_time"]);


                                    method = "360buy.order.print.data.get";
                                    preString = "{\"order_id\":\"" + order_id + "\"}";
                                    url = api.GetUrlApi2(method, preString);
                                    api.invokeApi(url, ref outputJson);

                                    if (!outputJson.Contains("error_response"))
                                    {
                                        // As on page 1, the ship area is taken from the print data
                                        // before the detail call fills in the rest.
                                        root = (JObject)JObject.Parse(outputJson)["order_printdata_response"]["order_printdata"];
                                        string shiparea = root["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");


                                        order.deal_code = order_id;
                                        order.create_time = order_start_time;
                                        order.pay_time = System.DateTime.Now.ToString();
                                        order.buyerRemark = pay_type;
                                        order.shiparea = shiparea;

                                        order = DownloadNewOrderII(order);
                                        searchOrderresult.Add(order);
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
                        searchOrderresult = DownloadSearchOrders();
                    }
                }
            }
            
            return searchOrderresult;
        }

        /// <summary>
        /// 拉单的搜索功能，用于单号对账
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="starttime"></param>
        /// <param name="enddate"></param>
        /// <returns></returns>
        public List<Order> DownLoadSearchOrdersII_DEALCODE(string stat = "WAIT_SELLER_STOCK_OUT", string starttime = "", string enddate = "")
        {
            //下载订单
            List<Order> searchOrderresult = new List<Order>();
            // Lightweight search used for reconciliation. Each Order carries only deal_code and
            // end_time, and ParentOrderID is filled on page 1 only. No per-order detail calls are
            // made, so large result sets stay cheap.
            string method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
            string fields = "vender_id,order_id,pay_type,order_start_time,order_end_time,order_state,order_state_remark,parent_order_id";
            string order_state = stat;
            string page = "1";
            string pageSize = "100";
            string preString = "";
            // The pending status sends an empty date window. Any other status sends starttime and
            // enddate, for example FINISHED_L with the one-month window from DownloadEndTime.
            if (stat == "WAIT_SELLER_STOCK_OUT")
                preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            else
                preString = "{\"start_date\":\"" + starttime + "\",\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);
            string outputJson = string.Empty;
            api.invokeApi(url, ref outputJson);
            int pagecount = 1;
            if (!outputJson.Contains("error_response"))
            {
                JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];
                if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                {
                    JObject ordersearch = (JObject)root["order_search"];
                    if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                    {
                        // Same page arithmetic as the other searches: the total divided by 100
                        // with integer division, plus one.
                        pagecount = int.Parse(Tools.Instance.Analysis((ordersearch["order_total"]).ToString())) / 100 + 1;

                        JArray orderlist = (JArray)ordersearch["order_info_list"];

                        for (int i = 0; i < orderlist.Count; i++)
                        {
                            Order order = new Order();
                            string order_id = Tools.Instance.Analysis((string)orderlist[i]["order_id"]);
                            string pay_type = Tools.Instance.Analysis((string)orderlist[i]["pay_type"]);
                            string order_start_time = Tools.Instance.Analysis((string)orderlist[i]["order_start_time"]);
                            string order_end_time = Tools.Instance.Analysis((string)orderlist[i]["order_end_time"]);
                            // parent_order_id is read on page 1 only. Orders from later pages keep
                            // the default ParentOrderID.
                            string order_parentID = Tools.Instance.Analysis((string)orderlist[i]["parent_order_id"]);

                            // Inserts a space after the ten-character date part:
                            // "yyyy-MM-ddHH:mm:ss" becomes "yyyy-MM-dd HH:mm:ss". A value that
                            // already has a space ends up with two.
                            order_end_time = Tiger.Common.SystemFunction.Left(order_end_time, 10) + " " + order_end_time.Replace(Tiger.Common.SystemFunction.Left(order_end_time, 10), "");

                            order.end_time = order_end_time;
                            order.deal_code = order_id;
                            order.ParentOrderID = order_parentID;
                        
                            searchOrderresult.Add(order);
                            
                        }
                    }

                }

            }
            else
            {
                // On an error reply nothing is collected and pagecount stays 1, so the method
                // mails the error and returns an empty list.
                SendMail(outputJson);
            }
            


            if (pagecount > 1)
            {
                for (int j = 2; j <= pagecount; j++)
                {

                    method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
                    page = j.ToString();

                    // The same two request forms as on page 1. Only the page number changes
                    // between requests.
                    if (stat == "WAIT_SELLER_STOCK_OUT")
                        preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    else
                        preString = "{\"start_date\":\"" + starttime + "\",\"end_date\":\"" + enddate + "\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\"}";
                    
                    
                    url = api.GetUrlApi2(method, preString);
                    api.invokeApi(url, ref outputJson);
                    if (!outputJson.Contains("error_response"))
                    {

                        JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];

                        // Paging stops at the first reply that has no order_search_response.
                        if (root == null)
                        {
                            break;

                        }
                        if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                        {
                            JObject ordersearch = (JObject)root["order_search"];
                            if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                            {
                                JArray orderlist = (JArray)ordersearch["order_info_list"];

                                for (int i = 0; i < orderlist.Count; i++)
                                {
                                    Order order = new Order();
                                    string order_id = Tools.Instance.Analysis((string)orderlist[i]["order_id"]);
                                    string pay_type = Tools.Instance.Analysis((string)orderlist[i]["pay_type"]);
                                    string order_start_time = Tools.Instance.Analysis((string)orderlist[i]["order_start_time"]);
                                    string order_end_time = Tools.Instance.Analysis((string)orderlist[i]["order_end_time"]);

                                    // The same date and time split as on page 1, keeping end_time
                                    // comparable across pages.
                                    order_end_time = Tiger.Common.SystemFunction.Left(order_end_time, 10) + " " + order_end_time.Replace(Tiger.Common.SystemFunction.Left(order_end_time, 10), "");
                                    order.end_time = order_end_time;
                                    order.deal_code = order_id;
                                    searchOrderresult.Add(order);
                                    

                                }
                            }

                        }


                    }
                    else
                    {
                        SendMail(outputJson);
                    }
                }
            }

            return searchOrderresult;
        }

        /// <summary>
        /// 京东SOP下载订单号
        /// </summary>
        /// <returns></returns>
        public List<string> DownLoadOrdersList()
        {
            //下载订单
            List<string> searchOrderresult = new List<string>();
            // Returns only the ids of pending orders. importOrder then fetches each order's
            // details separately through DownLoadOrderDetail.
            string method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
            string fields = "vender_id,order_id,pay_type,order_start_time,store_order";
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pageSize = "100";
            string preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);
            string outputJson = string.Empty;
            int i = 0;
            bool IsRun = false;
            // Up to five attempts are made, two seconds apart, until the reply contains
            // order_search_response, and a thrown exception counts as a failed attempt. After five
            // failures outputJson holds the last reply received, and the checks below work from
            // that.
            while(!IsRun && i < 5)
            {
                try
                {
                    // The third argument of invokeApi is true on every call that is wrapped in
                    // these retry loops.
                    api.invokeApi(url, ref outputJson,true);
                    if (outputJson.Contains("order_search_response"))
                    {
                        IsRun = true;
                    }
                    else
                    {
                        DateTime pausetime = DateTime.Now.AddSeconds(2);
                        // The pause is a busy loop that calls Application.DoEvents, so a Windows
                        // Forms host keeps processing messages during the two seconds.
                        while (pausetime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        i++;
                    }
                }
                catch(Exception ex)
                {
                    DateTime pausetime = DateTime.Now.AddSeconds(2);
                    while (pausetime.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    i++;
                }

            }


            int pagecount = 1;
            if (!outputJson.Contains("error_response"))
            {
                JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];
                if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                {
                    JObject ordersearch = (JObject)root["order_search"];
                    if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                    {
                        // Integer division: 101 orders give 2 pages and 99 give 1.
                        pagecount = int.Parse(Tools.Instance.Analysis((ordersearch["order_total"]).ToString())) / 100 + 1;

                        JArray orderlist = (JArray)ordersearch["order_info_list"];

                        for (int k = 0; k < orderlist.Count; k++)
                        {
                            string storeorder = Tools.Instance.Analysis((string)orderlist[k]["store_order"]);
                            string order_id = Tools.Instance.Analysis((string)orderlist[k]["order_id"]);

                            searchOrderresult.Add(order_id);
                        }
                    }
                }
            }
            else
            {
                SendMail(outputJson);
            }


            if (pagecount > 1)
            {
                for (int j = 2; j <= pagecount; j++)
                {

                    method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
                    page = j.ToString();
                    preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    url = api.GetUrlApi2(method, preString);
                    // The attempt counter and the success flag are reset so each page gets its own
                    // five attempts.
                    i = 0;
                    IsRun = false;
                    while (!IsRun && i < 5)
                    {
                        try
                        {
                            api.invokeApi(url, ref outputJson,true);
                            if (outputJson.Contains("order_search_response"))
                            {
                                IsRun = true;
                            }
                            else
                            {
                                DateTime pausetime = DateTime.Now.AddSeconds(2);
                                while (pausetime.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                i++;
                            }
                        }
                        catch (Exception ex)
                        {
                            DateTime pausetime = DateTime.Now.AddSeconds(2);
                            while (pausetime.Ticks > DateTime.Now.Ticks)
                            {
                                Application.DoEvents();
                            }
                            i++;
                        }
                    }
                    if (!outputJson.Contains("error_response"))
                    {

                        JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];
                        if (root == null)
                        {
                            break;

                        }
                        if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                        {
                            JObject ordersearch = (JObject)root["order_search"];
                            if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                            {
                                // pagecount is recomputed from each page's total, and the for
                                // condition reads it on every pass. A total that grows while
                                // paging therefore extends the loop.
                                pagecount = int.Parse(Tools.Instance.Analysis((ordersearch["order_total"]).ToString())) / 100 + 1;

                                JArray orderlist = (JArray)ordersearch["order_info_list"];

                                for (int k = 0; k < orderlist.Count; k++)
                                {
                                    string storeorder = Tools.Instance.Analysis((string)orderlist[k]["store_order"]);
                                    string order_id = Tools.Instance.Analysis((string)orderlist[k]["order_id"]);
                                    searchOrderresult.Add(order_id);
                                }
                            }

                        }

                    }
                    else
                    {
                        SendMail(outputJson);
                    }
                }
            }

            return searchOrderresult;
        }

        /// <summary>
        /// Lists orders fulfilled from marketplace warehouses. The state argument is overwritten
        /// with the shipped and finished states, the window runs from two days ago to tomorrow, and
        /// only ids with a non-blank store_order are kept.
        /// </summary>
        public List<string> DownLoadOrdersList_store(string order_state = "WAIT_SELLER_STOCK_OUT")
        {
            List<string> result = new List<string>();
            string method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
            string fields = "vender_id,order_id,pay_type,order_start_time,store_order";
            // The API receives a comma-separated pair of states. Whatever value the caller passed
            // is ignored.
            order_state = "WAIT_GOODS_RECEIVE_CONFIRM,FINISHED_L";

            string page = "1";
            string pageSize = "100";

            // Despite the names, endstr is the window start (midnight two days back) and starttime
            // is the window end (midnight tomorrow). For a run on day D at 15:00 the window is D-2
            // 00:00:00 to D+1 00:00:00.
            DateTime endtime = DateTime.Now;
            endtime = endtime.AddDays(-2);
            string endstr = endtime.ToString("yyyy-MM-dd 00:00:00");

            endtime = DateTime.Now;
            endtime = endtime.AddDays(1);
            string starttime = endtime.ToString("yyyy-MM-dd 00:00:00");


            // starttime goes into end_date and endstr into start_date, which keeps the window the
            // right way round.
            string preString = "{\"end_date\":\"" + starttime + "\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"" + endstr + "\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);
            string outputJson = string.Empty;
            int i = 0;
            bool IsRun = false;
            while (!IsRun && i < 5)
            {
                try
                {
                    api.invokeApi(url, ref outputJson, true);
                    if (outputJson.Contains("order_search_response"))
                    {
                        IsRun = true;
                    }
                    else
                    {
                        DateTime pausetime = DateTime.Now.AddSeconds(2);
                        while (pausetime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        i++;
                    }
                }
                catch (Exception ex)
                {
                    DateTime pausetime = DateTime.Now.AddSeconds(2);
                    while (pausetime.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    i++;
                }

            }


            int pagecount = 1;
            if (!outputJson.Contains("error_response"))
            {
                JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];
                if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                {
                    JObject ordersearch = (JObject)root["order_search"];
                    if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                    {
                        pagecount = int.Parse(Tools.Instance.Analysis((ordersearch["order_total"]).ToString())) / 100 + 1;

                        JArray orderlist = (JArray)ordersearch["order_info_list"];

                        for (int k = 0; k < orderlist.Count; k++)
                        {
                            string storeorder = Tools.Instance.Analysis((string)orderlist[k]["store_order"]);
                            string order_id = Tools.Instance.Analysis((string)orderlist[k]["order_id"]);

                            // Orders whose store_order is blank were shipped by the seller, so
                            // they are not warehouse orders and are left out.
                            if (!string.IsNullOrEmpty(storeorder.Trim()))
                                result.Add(order_id);
                        }
                    }

                }
            }
            else
            {
                SendMail(outputJson);
            }


            if (pagecount > 1)
            {
                for (int j = 2; j <= pagecount; j++)
                {

                    method = JDSOPSetting.Mothed.OrderList.Name;//京东SOP搜索订单API
                    page = j.ToString();
                    preString = "{\"end_date\":\"" + starttime + "\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"" + endstr + "\"}";
                    url = api.GetUrlApi2(method, preString);
                    i = 0;
                    IsRun = false;
                    while (!IsRun && i < 5)
                    {
                        try
                        {
                            api.invokeApi(url, ref outputJson, true);
                            if (outputJson.Contains("order_search_response"))
                            {
                                IsRun = true;
                            }
                            else
                            {
                                DateTime pausetime = DateTime.Now.AddSeconds(2);
                                while (pausetime.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                i++;
                            }
                        }
                        catch (Exception ex)
                        {
                            DateTime pausetime = DateTime.Now.AddSeconds(2);
                            while (pausetime.Ticks > DateTime.Now.Ticks)
                            {
                                Application.DoEvents();
                            }
                            i++;
                        }
                    }
                    if (!outputJson.Contains("error_response"))
                    {

                        JObject root = (JObject)JObject.Parse(outputJson)["order_search_response"];
                        if (root == null)
                        {
                            break;

                        }
                        if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                        {
                            JObject ordersearch = (JObject)root["order_search"];
                            if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                            {
                                // As in DownLoadOrdersList, the page count follows the total
                                // reported on each page.
                                pagecount = int.Parse(Tools.Instance.Analysis((ordersearch["order_total"]).ToString())) / 100 + 1;

                                JArray orderlist = (JArray)ordersearch["order_info_list"];

                                for (int k = 0; k < orderlist.Count; k++)
                                {
                                    string storeorder = Tools.Instance.Analysis((string)orderlist[k]["store_order"]);
                                    string order_id = Tools.Instance.Analysis((string)orderlist[k]["order_id"]);
                                    if (!string.IsNullOrEmpty(storeorder.Trim()))
                                        result.Add(order_id);
                                }
                            }

                        }

                    }
                    else
                    {
                        SendMail(outputJson);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 京东SOP下载详细订单
        /// </summary>
        /// <param name="dealcode"></param>
        /// <returns></returns>
        public Order DownLoadOrderDetail(string dealcode)
        {
            // Fetches print data for the ship area, then calls DownloadNewOrderII for the full
            // order. Any exception during parsing or the detail load makes it return null. An
            // error reply returns an Order holding only deal_code and a lock warning in
            // genOrderError.
            Order order = new Order();
            string order_id = dealcode;
            order.deal_code = dealcode;

            string method = "360buy.order.print.data.get";
            string preString = "{\"order_id\":\"" + order_id + "\"}";
            
            
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);

            string output = string.Empty;
            int i = 0;
            bool IsRun = false;
            // Up to five attempts, two seconds apart, until the reply contains
            // order_printdata_response.
            while (!IsRun && i < 5)
            {
                try
                {
                    api.invokeApi(url, ref output,true);
                    if (output.Contains("order_printdata_response"))
                    {
                        IsRun = true;
                    }
                    else
                    {
                        DateTime pausetime = DateTime.Now.AddSeconds(2);
                        while (pausetime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        i++;
                    }
                }
                catch (Exception ex)
                {
                    DateTime pausetime = DateTime.Now.AddSeconds(2);
                    while (pausetime.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    i++;
                }
            }


            if (!output.Contains("error_response"))
            {

                try
                {
                    // An empty order_printdata still leads to DownloadNewOrderII, only without a
                    // ship area.
                    string order_printdata = JObject.Parse(output)["order_printdata_response"]["order_printdata"].ToString();
                    if (!string.IsNullOrEmpty(order_printdata))
                    {
                        JObject root = (JObject)JObject.Parse(output)["order_printdata_response"]["order_printdata"];
                        string shiparea = root["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");

                        order.shiparea = shiparea;
                        // DownloadNewOrderII fills this same Order instance and returns it.
                        order = DownloadNewOrderII(order);
                    }
                    else
                        order = DownloadNewOrderII(order);
                }
                catch (Exception) { order = null; }

            }
            else
            {
                SendMail(output);
                // The error text says the order may be locked at the marketplace. importOrder
                // treats it as neither a SKU nor an amount error.
                order.genOrderError = ("订单可能被锁定");
            }
            return order;
        }

        /// <summary>
        /// 旧接口，搜索订单接口出错时备用
        /// </summary>
        /// <returns></returns>
        private List<Order> DownloadSearchOrders()
        {
            // Legacy path used when the search API reports an error. It builds the URL and the
            // signature by hand instead of using GetUrlApi2, and loads details through
            // DownloadNewOrder rather than DownloadNewOrderII.
            string request_url = "http://gw.shop.360buy.com/routerjson?";
            string timestamp = JDSOPAPI.GetTimeStamp();
            string method = "360buy.order.fast.search";
            string fields = "vender_id,order_id,pay_type,order_start_time,";
            string sign = string.Empty;
            string v = JDSOPSetting.venderID.ToString();
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pageSize = "100";
            string preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
            // The signature is GetMD5 of the app key, then each parameter name and value in
            // alphabetical order of name (360buy_param_json, method, timestamp, v, vender_id),
            // then the app key again. The URL must carry the same values, or the signature no
            // longer matches.
            sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + "360buy_param_json" + preString + "method" + method + "timestamp" + timestamp + "v1.0vender_id" + JDSOPSetting.venderID.ToString() + JDSOPSetting.App_Key);
            string url = request_url + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + method + "&vender_id=" + JDSOPSetting.venderID.ToString() + "&360buy_param_json=" + preString;
            JDSOPAPI api = new JDSOPAPI();
            string output = string.Empty;
            api.invokeApi(url, ref output);
            List<Order> searchOrderresult = new List<Order>();
            // This gateway answers under order_search_offline_response rather than
            // order_search_response.
            JObject result = (JObject)JObject.Parse(output)["order_search_offline_response"];

            int pagecount = 1;


            if (Tools.Instance.Analysis((result["code"]).ToString()) == "0")
            {
                JObject ordersearch = (JObject)result["order_search"];
                if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                {
                    // Same page arithmetic as the newer search: the total divided by 100, plus
                    // one.
                    pagecount = int.Parse(Tools.Instance.Analysis((ordersearch["order_total"]).ToString())) / 100 + 1;

                    JArray orderlist = (JArray)ordersearch["order_info_list"];

                    for (int i = 0; i < orderlist.Count; i++)
                    {

                        Order order = new Order();
                        string order_id = Tools.Instance.Analysis((string)orderlist[i]["order_id"]);
                        string pay_type = Tools.Instance.Analysis((string)orderlist[i]["pay_type"]);
                        string order_start_time = Tools.Instance.Analysis((string)orderlist[i]["order_start_time"]);

                        method = "360buy.order.print.data.get";

                        preString = "{\"order_id\":\"" + order_id + "\"}";
                        // Each call needs a fresh timestamp and a signature computed over that
                        // call's own parameters.
                        timestamp = JDSOPAPI.GetTimeStamp();
                        sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + "360buy_param_json" + preString + "method" + method + "timestamp" + timestamp + "v1.0vender_id" + JDSOPSetting.venderID.ToString() + JDSOPSetting.App_Key);

                        url = request_url + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + method + "&vender_id=" + JDSOPSetting.venderID.ToString() + "&360buy_param_json=" + preString;
                        
                        api.invokeApi(url, ref output);

                        // result is reused for the print data here. The page loop parses a new
                        // search reply into it before reading the code.
                        result = (JObject)JObject.Parse(output)["order_printdata_response"]["order_printdata"];

                        string shiparea = result["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");


                        order.deal_code = order_id;
                        order.create_time = order_start_time;
                        order.pay_time = System.DateTime.Now.ToString();
                        order.buyerRemark = pay_type;
                        order.shiparea = shiparea;
                        // DownloadNewOrder asks the new.order.get method of the same gateway for
                        // the full order.
                        order = DownloadNewOrder(order);
                        searchOrderresult.Add(order);

                    }


                }

            }



            // Later pages rebuild the signature per page with the same parameter order as page 1.
            if (pagecount > 1)
            {
                for (int j = 2; j <= pagecount; j++)
                {
                    timestamp = JDSOPAPI.GetTimeStamp();
                    sign = string.Empty;
                    request_url = "http://gw.shop.360buy.com/routerjson?";
                    method = "360buy.order.fast.search";
                    page = j.ToString();
                    preString = "{\"end_date\":\"\",\"optional_fields\":\"" + fields + "\",\"order_state\":\"" + order_state + "\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\",\"start_date\":\"\"}";
                    sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + "360buy_param_json" + preString + "method" + method + "timestamp" + timestamp + "v1.0vender_id" + JDSOPSetting.venderID.ToString() + JDSOPSetting.App_Key);
                    url = request_url + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + method + "&vender_id=" + JDSOPSetting.venderID.ToString() + "&360buy_param_json=" + preString;
                    output = string.Empty;

                    
                    api.invokeApi(url, ref output);

                    result = (JObject)JObject.Parse(output)["order_search_offline_response"];
                    if (Tools.Instance.Analysis((result["code"]).ToString()) == "0")
                    {
                        JObject ordersearch = (JObject)result["order_search"];
                        if (Tools.Instance.Analysis((ordersearch["order_total"]).ToString()) != string.Empty && (ordersearch["order_total"]).ToString() != "0")
                        {
                            JArray orderlist = (JArray)ordersearch["order_info_list"];

                            for (int i = 0; i < orderlist.Count; i++)
                            {

                                Order order = new Order();
                                string order_id = Tools.Instance.Analysis((string)orderlist[i]["order_id"]);
                                string pay_type = Tools.Instance.Analysis((string)orderlist[i]["pay_type"]);
                                string order_start_time = Tools.Instance.Analysis((string)orderlist[i]["order_start_time"]);

                                method = "360buy.order.print.data.get";

                                preString = "{\"order_id\":\"" + order_id + "\"}";
                                timestamp = JDSOPAPI.GetTimeStamp();
                                sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + "360buy_param_json" + preString + "method" + method + "timestamp" + timestamp + "v1.0vender_id" + JDSOPSetting.venderID.ToString() + JDSOPSetting.App_Key);

                                url = request_url + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + method + "&vender_id=" + JDSOPSetting.venderID.ToString() + "&360buy_param_json=" + preString;

                                api.invokeApi(url, ref output);

                                result = (JObject)JObject.Parse(output)["order_printdata_response"]["order_printdata"];

                                string shiparea = result["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");


                                order.deal_code = order_id;
                                order.create_time = order_start_time;
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = pay_type;
                                order.shiparea = shiparea;
                                order = DownloadNewOrder(order);
                                searchOrderresult.Add(order);

                            }


                        }

                    }
                }
            }

            return searchOrderresult;
        }

        /// <summary>
        /// 京东SOP直接发货API
        /// </summary>
        /// <param name="jdid"></param>
        private void JDSendOutNew(string jdid)
        {
            string method = "360buy.order.lbp.outstorage";
            string preString = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + jdid + "\",\"waybill\":\"\"}";

            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);

            string output = string.Empty;
            api.invokeApi(url, ref output);

            if(output.Contains("error_response") && !output.Contains("订单已经出库"))
            {
                SendMail(output);
                JDSendOutI(jdid);
            }

        }

        /// <summary>
        /// 获取京东SOP快递公司列表
        /// </summary>
        public void JDGENExpress()
        {
            string method = "360buy.delivery.logistics.get";
            string preString = "";

            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);

            string output = string.Empty;
            api.invokeApi(url, ref output);
        }

        /// <summary>
        /// 获取京东SOP退换货单
        /// </summary>
        public void getreturnlist()
        {
            List<Order> searchOrderresult = new List<Order>();
            string method = "360buy.after.search";
            string fields = "vender_id,order_id,pay_type,order_start_time";
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pageSize = "10";
            string preString = "{\"select_fields\":\"\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);
            string outputJson = string.Empty;
            api.invokeApi(url, ref outputJson);

        }

        #endregion

        #region 京东SOP发货


        /// <summary>
        /// 京东SOP验证订单状态
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public bool CheckOrderStat(string orderid)
        {
            // Decides whether the local order may be shipped. It returns true only when the
            // marketplace still shows WAIT_SELLER_STOCK_OUT, or when the lookup failed for an id
            // not excluded below, and the order carries no ORCOD. A LOCKED state also mails an
            // urgent warning that the goods must be pulled.
            Log("JDSOP开始检测是否已发货:" + orderid);
            bool check = true;
            string JDID = string.Empty;

            // The CREFE property holds the marketplace order id of this local order. Without it
            // JDID stays empty and the lookup below cannot succeed.
            OrderDS.OrderPropertyRow row = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");

            if (row != null)
            {
                JDID = row.Value.Trim();
            }

            string method = "360buy.order.get";
            string preString = "{\"order_id\":\"" + JDID + "\"}";

            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);

            string output = string.Empty;

            int i = 0;
            bool IsRun = false;
            string inputerror = string.Empty;
            // Up to five attempts, three seconds apart, until the reply contains
            // order_get_response.
            while (!IsRun && i < 5)
            {
                try
                {
                    api.invokeApi(url, ref output, true);
                    if (output.Contains("order_get_response"))
                    {
                        IsRun = true;
                        inputerror = "";
                    }
                    else
                    {
                        DateTime pausetime = DateTime.Now.AddSeconds(3);
                        while (pausetime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        inputerror = output;
                        i++;
                    }
                }
                catch (Exception ex)
                {
                    DateTime pausetime = DateTime.Now.AddSeconds(3);
                    while (pausetime.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    i++;
                    inputerror = ex.ToString();
                }
            }


            // If the reply has no error_response but its code is not 0, check stays true and only
            // the COD test below can block shipment.
            if (!output.Contains("error_response"))
            {
                JObject root = (JObject)JObject.Parse(output)["order_get_response"];
                if (Tools.Instance.Analysis((root["code"]).ToString()) == "0")
                {
                    JObject order = (JObject)root["order"]["orderInfo"];
                    // Any state other than waiting for shipment or LOCKED means the order has
                    // already moved on, so shipping is refused.
                    if (Tools.Instance.Analysis((order["order_state"]).ToString()) != "WAIT_SELLER_STOCK_OUT" && Tools.Instance.Analysis((order["order_state"]).ToString()) != "LOCKED")
                    {
                        Log("JDSOP已经执行过发货:" + orderid);
                        check = false;
                    }
                    else if (Tools.Instance.Analysis((order["order_state"]).ToString()) == "LOCKED")
                    {
                        // Locked orders are never shipped. The mail warns that the goods may
                        // already be on their way.
                        check = false;

                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>京东JDSOP发货出现锁定单,已经发货:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:警告,货物已经发货,但是京东SOP后台订单为锁定单!发货同事必需馬上跟進抽起货物! 避免公司損失及跟進后回覆京東同事");
                        sb.AppendLine("</br>");

                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商城订单编号= " + JDID);
                        sb.AppendLine("</br>");
                        sb.AppendLine("其他参数: " + orderid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");

                        string title = "警告! 發貨同事馬上抽起以下京東訂單" + orderid + "包裹,  货物已经发货,但是京东SOP后台订单为锁定单!";
                        // The warning goes to the site's mail roles with fixed extra copy
                        // addresses appended to the C role.
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C")+"CN.delivery@staff.example;eshopservice@staff.example;", title, sb.ToString());
                     
                    }
                }
            }
            else
            {
                // When the order lookup itself fails, shipment is refused only if JDID contains
                // GIO, the local id contains RGIO, or CREFE was missing. Any other id is still
                // approved for shipping.
                if (JDID.Contains("GIO") || orderid.Contains("RGIO") || string.IsNullOrEmpty(JDID))
                    check = false;
            }
            // The COD check runs last and overrides all of the above: any non-empty ORCOD value
            // blocks shipment.
            string isCod = UMOrderBLL.Instance.GetOrderProperty(orderid, "ORCOD");
            if (!string.IsNullOrEmpty(isCod))
            {
                Log("货到付款单不执行发货:" + isCod);

                check = false;
            }
            return check;


        }

        /// <summary>
        /// 京东SOP发货API 多线程出现IOException 问题
        /// </summary>
        /// <param name="JDID"></param>
        private void JDSendOutI(string jdid)
        {
            string request_url = "http://gw.shop.360buy.com/routerjson?";
            string timestamp = JDSOPAPI.GetTimeStamp();
            string method = "360buy.order.lbp.outstorage";
            string sign = string.Empty;
            string v = JDSOPSetting.venderID.ToString();
            string preString = "{\"logistics_id\":\"0\",\"order_id\":\"" + jdid + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + jdid + "\",\"waybill\":\"\"}";
            sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + "360buy_param_json" + preString + "method" + method + "timestamp" + timestamp + "v1.0vender_id" + JDSOPSetting.venderID.ToString() + JDSOPSetting.App_Key);
            string url = request_url + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + method + "&vender_id=" + JDSOPSetting.venderID.ToString() + "&360buy_param_json=" + preString;
            JDSOPAPI api = new JDSOPAPI();
            string output = string.Empty;
            api.invokeApi(url, ref output);
        }

        /// <summary>
        /// 京东SOP直接搜索订单API
        /// </summary>
        /// <returns></returns>
        private List<Order> DownLoadSearchOrder()
        {
            UnionMallSync.JDOrderSearch.OrderSearchServiceImplService orderSearchWS = new UnionMallSync.JDOrderSearch.OrderSearchServiceImplService();

            UnionMallSync.JDOrderSearch.apiOrderQueryDetail result = new UnionMallSync.JDOrderSearch.apiOrderQueryDetail();

            string sign = string.Empty;
            string timestamp = string.Empty;
            Random rand = new Random();

            timestamp = rand.Next().ToString();

            sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + JDSOPSetting.venderID.ToString() + timestamp + JDSOPSetting.App_Key);

            long venderId = (long)JDSOPSetting.venderID;

            string orderId = string.Empty;
            string optionalFields = string.Empty;
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string page = "1";
            string pageSize = "10";
            string fields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";


            result = orderSearchWS.searchOrderInfo(sign, timestamp, venderId, orderId, optionalFields, order_state, page, pageSize, fields);


            List<Order> result2 = new List<Order>();

            if (result.apiResult.success)
            {
                int pagecount = result.orderTotal / 20 + 1;

                for (int p = 1; p <= pagecount; p++)
                {
                    page = p.ToString();

                    result = orderSearchWS.searchOrderInfo(sign, timestamp, venderId, orderId, optionalFields, order_state, page, pageSize, fields);

                    if (result.apiResult.success)
                    {
                        foreach (UnionMallSync.JDOrderSearch.order doc in result.orders)
                        {
                            Order order = new Order();
                            string dealcode = doc.orderId;
                            string buyerremark = doc.payType;

                            string create_time = doc.orderStartTime;
                            string buyer_uin = string.Empty;
                            string buyer_name = string.Empty;

                            string buyer_tel = "00000000";
                            string buyer_mobile = "0000000000000";
                            string item_list = string.Empty;
                            StringBuilder itemListQuery = new StringBuilder();
                            string receive_postcode = "000000";
                            string sku = string.Empty;
                            string skun = string.Empty;
                            string receive_mobile = string.Empty;
                            string receive_addr = string.Empty;
                            string receive_name = string.Empty;
                            string province = string.Empty;
                            string city = string.Empty;
                            string district = string.Empty;
                            receive_name = doc.consigneeInfo.userName;
                            receive_addr = doc.consigneeInfo.userAddress;
                            province = UMOrderBLL.Instance.GetProvName(receive_addr);
                            city = UMOrderBLL.Instance.GetCityName(receive_addr, province);

                            decimal totalcash = decimal.Zero;

                            foreach (UnionMallSync.JDOrderSearch.ware item in doc.wareInfos)
                            {
                                string ware_number = item.wareId;
                                string ware_descript = item.wareName;
                                decimal ware_price = decimal.Parse(item.jdPrice);
                                decimal ware_discount = decimal.Parse(item.wareDiscountFee) / int.Parse(item.wareTotal);
                                int ware_count = int.Parse(item.wareTotal);

                                totalcash += ware_count * (ware_price - ware_discount);
                                string skun_id = string.Empty;
                                decimal ware_discount_unitprice = decimal.Zero;

                                skun_id = item.skuOutId;

                                if (string.IsNullOrEmpty(skun_id))
                                    order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + ware_number;
                                order.item_list.Add(new OrderItem(skun_id, ware_discount_unitprice, ware_price - ware_discount, ware_count, ware_descript, ware_number));

                                itemListQuery.AppendLine("</br> 商品名称 " + ware_descript + "</br> 商品价格 " + ware_price + "</br> 优惠金额 " + ware_discount + "</br> 商品数量 " + ware_count);

                            }

                            itemListQuery.AppendLine("</br> 商品总金额： " + doc.wareTotalPrice + "</br> 运费：" + doc.freightPrice + "</br> 优惠：" + doc.totalDiscountFee + "</br> 订单支付金额：" + doc.payment);
                            itemListQuery.AppendLine("</br> 收货地址：" + receive_addr);

                            order.deal_code = dealcode;
                            order.create_time = create_time;
                            order.pay_time = DateTime.Now.ToString();
                            order.buyerRemark = buyerremark;
                            if (!string.IsNullOrEmpty(buyer_mobile))
                            {
                                order.buyer_uin = buyer_mobile + "@buyers.example";
                            }
                            else
                            {
                                order.buyer_uin = "jdwomen@mall.example";
                            }
                            order.dealPayTypeDesc = "工商银行银行转账";
                            order.buyer_name = receive_name;
                            order.receive_name = receive_name;
                            order.receive_tel = buyer_tel;
                            order.receive_mobile = buyer_mobile;
                            order.freight = decimal.Zero;
                            order.city = city;
                            order.district = district;
                            order.province = province;
                            order.receive_addr = receive_addr;
                            order.receive_postcode = receive_postcode;
                            order.Remark = itemListQuery.ToString();
                            order.totalCash = totalcash;
                            Match match = repairPattern.Match(doc.buyerOrderRemark, 0);
                            if (match.Success)
                            {
                                order.rtnID = match.Groups[1].Value;
                            }

                            result2.Add(order);

                        }
                    }

                }
            }
            return result2;
        }

        /// <summary>
        /// 京东SOP通过订单号搜索订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private Order DownloadSearchOrderID(Order order)
        {
            // Looks up one order through the SOAP order search service and fills the passed Order
            // in place, so the returned object is the same instance. Exceptions raised after the
            // service call are swallowed, which can leave the order partly filled.
            UnionMallSync.JDOrderSearch.OrderSearchServiceImplService orderSearchWS = new UnionMallSync.JDOrderSearch.OrderSearchServiceImplService();

            UnionMallSync.JDOrderSearch.apiOrderQueryDetail result = new UnionMallSync.JDOrderSearch.apiOrderQueryDetail();

            string sign = string.Empty;
            string timestamp = string.Empty;
            Random rand = new Random();

            // The timestamp here is a random number rather than a time. The signature is GetMD5
            // over the key, the vendor id, that number and the key again.
            timestamp = rand.Next().ToString();
            sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + JDSOPSetting.venderID.ToString() + timestamp + JDSOPSetting.App_Key);


            long venderId = (long)JDSOPSetting.venderID;

            string fields = "venderId,freightPrice,payType,factFreightPrice,totalDiscountFee,payment,sellerOrderRemark,orderEndTime,deliveryDateRemark,wareTotalPrice,orderTotalPrice,orderState,invoiceInfo,buyerOrderRemark,orderStartTime,wareId,skuOutId,wareOutId,skuOutId,productNo,giftPoint,wareName,jdPrice,wareDiscountFee,wareTotal,consigneeInfo";


            result = orderSearchWS.searchOrderInfoByOrderId(sign, timestamp, venderId, order.deal_code, fields);

            Order orderresult = order;

            try
            {


                if (result.apiResult.success)
                {
                    // Only the first order in the reply is read.
                    UnionMallSync.JDOrderSearch.order doc = result.orders[0];
                    string dealcode = doc.orderId;
                    string buyerremark = doc.payType;

                    string create_time = doc.orderStartTime;
                    string buyer_uin = string.Empty;
                    string buyer_name = string.Empty;

                    // The phone, mobile and postcode values are fixed zero strings and are never
                    // replaced. buyer_uin below is therefore always built from the zero mobile
                    // number.
                    string buyer_tel = "00000000";
                    string buyer_mobile = "0000000000000";
                    string item_list = string.Empty;
                    StringBuilder itemListQuery = new StringBuilder();
                    string receive_postcode = "000000";
                    string sku = string.Empty;
                    string skun = string.Empty;
                    string receive_mobile = string.Empty;
                    string receive_addr = string.Empty;
                    string receive_name = string.Empty;
                    string province = string.Empty;
                    string city = string.Empty;
                    string district = string.Empty;
                    // consigneeInfo may be null, in which case the name and address stay empty and
                    // province and city are looked up from an empty address.
                    receive_name = doc.consigneeInfo == null ? string.Empty : doc.consigneeInfo.userName;
                    receive_addr = doc.consigneeInfo == null ? string.Empty : doc.consigneeInfo.userAddress;
                    string orderstat = doc.orderState; 
                    province = UMOrderBLL.Instance.GetProvName(receive_addr);
                    city = UMOrderBLL.Instance.GetCityName(receive_addr, province);

                    decimal totalcash = decimal.Zero;
                    decimal cuponfee = decimal.Zero;

                    foreach (UnionMallSync.JDOrderSearch.ware item in doc.wareInfos)
                    {
                        string ware_number = item.wareId;
                        string ware_descript = item.wareName;
                        decimal ware_price = decimal.Parse(item.jdPrice);
                        // wareDiscountFee is a line total, so it is divided by the quantity to
                        // give a unit discount: 30 off across 3 pieces gives 10 per piece.
                        decimal ware_discount = decimal.Parse(item.wareDiscountFee) / int.Parse(item.wareTotal);
                        cuponfee += ware_discount;
                        int ware_count = int.Parse(item.wareTotal);

                        totalcash += ware_count * (ware_price - ware_discount);
                        string skun_id = string.Empty;
                        decimal ware_discount_unitprice = decimal.Zero;

                        skun_id = item.skuOutId;
                        if (string.IsNullOrEmpty(skun_id))
                            orderresult.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + ware_number;
                        // The unit price stored on the item is the marketplace price minus the
                        // unit discount. An item without skuOutId is still added, but it flags
                        // SKUERROR on the order.
                        orderresult.item_list.Add(new OrderItem(skun_id, ware_discount_unitprice, ware_price - ware_discount, ware_count, ware_descript, ware_number));

                        itemListQuery.AppendLine("</br> 商品名称 " + ware_descript + "</br> 商品价格 " + ware_price + "</br> 优惠金额 " + ware_discount + "</br> 商品数量 " + ware_count);

                    }


                    itemListQuery.AppendLine("</br> 商品总金额： " + doc.wareTotalPrice + "</br> 运费：" + doc.freightPrice + "</br> 优惠：" + doc.totalDiscountFee + "</br> 订单支付金额：" + doc.payment);
                    itemListQuery.AppendLine("</br> 收货地址：" + receive_addr);

                    orderresult.deal_code = dealcode;
                    orderresult.create_time = create_time;
                    orderresult.pay_time = DateTime.Now.ToString();
                    orderresult.buyerRemark = buyerremark;
                    orderresult.MallOrderStatus = orderstat;

                    if (!string.IsNullOrEmpty(buyer_mobile))
                    {
                        orderresult.buyer_uin = buyer_mobile + "@buyers.example";
                    }
                    else
                    {
                        orderresult.buyer_uin = "jdwomen@mall.example";
                    }
                    orderresult.dealPayTypeDesc = "工商银行银行转账";
                    orderresult.buyer_name = receive_name;
                    orderresult.receive_name = receive_name;
                    orderresult.receive_tel = buyer_tel;
                    orderresult.receive_mobile = buyer_mobile;
                    orderresult.freight = decimal.Zero;
                    orderresult.city = city;
                    orderresult.district = district;
                    orderresult.province = province;
                    orderresult.receive_addr = receive_addr;
                    orderresult.receive_postcode = receive_postcode;
                    orderresult.Remark = itemListQuery.ToString();
                    // repairPattern captures the text after the repair-number label up to the
                    // first '#'. A match stores it in rtnID.
                    Match match = repairPattern.Match(doc.buyerOrderRemark, 0);
                    if (match.Success)
                    {
                        orderresult.rtnID = match.Groups[1].Value;
                    }

                    orderresult.totalCash = totalcash;


                }
            }
            catch { }



            return orderresult;

        }

        /// <summary>
        /// 京东SOP通过新订单接口获取订单详情
        /// </summary>
        /// <param name="iorder"></param>
        /// <returns></returns>
        public Order DownloadNewOrder(Order iorder)
        {
            // Older detail call through the hand-signed gateway using 360buy.new.order.get,
            // restricted to pending orders. It fills the passed Order in place and returns the
            // same instance.
            Order order = iorder;
            string sign = string.Empty;
            string v = JDSOPSetting.venderID.ToString();
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string request_url = "http://gw.shop.360buy.com/routerjson?";
            string timestamp = JDSOPAPI.GetTimeStamp();
            string method = "360buy.new.order.get";
            string orderfield = "vender_id,order_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string preString = "{\"optional_fields\":\"" + orderfield + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + order_state + "\"}";
            sign = JDSOPAPI.GetMD5(JDSOPSetting.App_Key + "360buy_param_json" + preString + "method" + method + "timestamp" + timestamp + "v1.0vender_id" + JDSOPSetting.venderID.ToString() + JDSOPSetting.App_Key);
            string url = request_url + "sign=" + sign + "&timestamp=" + timestamp + "&v=1.0&method=" + method + "&vender_id=" + JDSOPSetting.venderID.ToString() + "&360buy_param_json=" + preString;
            JDSOPAPI api = new JDSOPAPI();
            string output = string.Empty;
            api.invokeApi(url, ref output, true);
            // A reply without new_order_get_response throws when its code is read. No retry is
            // made here.
            JObject result = (JObject)JObject.Parse(output)["new_order_get_response"];
            if (Tools.Instance.Analysis((result["code"]).ToString()) == "0")
            {
                JObject orderroot = (JObject)result["order"];
                if (Tools.Instance.Analysis((orderroot["orderInfo"]).ToString()) != string.Empty)
                {
                    JObject orderinfo = (JObject)orderroot["orderInfo"];
                    JObject consignee = (JObject)orderinfo["consignee_info"];
                    JArray itemlist = (JArray)orderinfo["item_info_list"];
                    JArray couponlist = (JArray)orderinfo["coupon_detail_list"];
                    StringBuilder itemListQuery = new StringBuilder();
                    string vender_id = (string)orderinfo["vender_id"];
                    string order_id = (string)orderinfo["order_id"];
                    string orderstat = (string)orderinfo["order_state"];
                    string pay_type = (string)orderinfo["pay_type"];
                    string delivery_type = (string)orderinfo["delivery_type"];
                    decimal order_total_price = decimal.Parse((string)orderinfo["order_total_price"]);
                    decimal order_payment = decimal.Parse((string)orderinfo["order_payment"]);
                    decimal order_seller_price = decimal.Parse((string)orderinfo["order_seller_price"]);
                    decimal freight_price = decimal.Parse((string)orderinfo["freight_price"]);
                    decimal seller_discount = decimal.Parse((string)orderinfo["seller_discount"]);
                    string order_state_remark = (string)orderinfo["order_state_remark"];
                    string invoice_info = (string)orderinfo["invoice_info"];
                    string order_remark = (string)orderinfo["order_remark"];
                    string order_start_time = (string)orderinfo["order_start_time"];
                    string order_end_time = (string)orderinfo["order_end_time"];
                    // Inserts a space between the ten-character date and the time, the same
                    // normalization used by the other loaders.
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");

                    string province = (string)consignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    // For the four municipalities listed, the province name doubles as the city
                    // and the marketplace's city field becomes the district. Elsewhere the city
                    // and county fields are used.
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)consignee["province"];
                        district = (string)consignee["city"];
                    }
                    else
                    {
                        city = (string)consignee["city"];
                        district = (string)consignee["county"];
                    }
                    string fullname = (string)consignee["fullname"];
                    string telephone = (string)consignee["telephone"];
                    string mobile = (string)consignee["mobile"];
                    string full_address = (string)consignee["full_address"];

                    // repairJava is tried first and repairJava1 second. A match puts the service
                    // number into rtnID and the original order number into rtnOLDID, with colons
                    // removed.
                    Match match = repairJava.Match(order_remark, 0);
                    if (match.Success)
                    {
                        order.rtnID = match.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = match.Groups[2].Value.Replace(":", "");
                    }
                    else
                    {
                        match = repairJava1.Match(order_remark, 0);
                        if (match.Success)
                        {
                            order.rtnID = match.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = match.Groups[2].Value.Replace(":", "");
                        }
                    }

                    decimal totalcash = decimal.Zero;
                    decimal coupontotal = decimal.Zero;
                    for (int i = 0; i < itemlist.Count; i++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)itemlist[i]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)itemlist[i]["ware_id"]);
                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)itemlist[i]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)itemlist[i]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)itemlist[i]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)itemlist[i]["gift_point"]));
                        string outer_sku_id = Tools.Instance.Analysis((string)itemlist[i]["outer_sku_id"]);
                        // When the item has no outer SKU id, GetSkun resolves one from the site
                        // mapping or from the item name.
                        if (string.IsNullOrEmpty(outer_sku_id))
                            outer_sku_id = GetSkun(sku_name, sku_id);
                        int item_total = int.Parse(Tools.Instance.Analysis((string)itemlist[i]["item_total"]));

                        decimal ware_discount = decimal.Zero;
                        decimal ware_discount_unitprice = decimal.Zero;
                        // Only the first coupon entry whose sku_id equals the item's SKU is
                        // applied here.
                        for (int j = 0; j < couponlist.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)couponlist[j]["sku_id"]) == sku_id)
                            {
                                ware_discount = decimal.Parse(Tools.Instance.Analysis((string)couponlist[j]["coupon_price"]));
                                break;
                            }
                        }
                        // coupontotal receives the whole line discount before it is divided: a 20
                        // coupon on 4 pieces adds 20 to coupontotal and takes 5 off each unit
                        // price.
                        coupontotal += ware_discount;
                        ware_discount /= item_total;
                        totalcash += item_total * (jd_price - ware_discount);

                        // An item without an outer SKU is left out of item_list and sets SKUERROR
                        // on the order. When several items fail, the message keeps the last one's
                        // id.
                        if (string.IsNullOrEmpty(outer_sku_id))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;
                        else
                            order.item_list.Add(new OrderItem(outer_sku_id, ware_discount_unitprice, jd_price - ware_discount, item_total, sku_name, ware_id));

                        itemListQuery.AppendLine("</br> 商品名称 " + sku_name + "</br> 商品价格 " + jd_price + "</br> 优惠金额 " + ware_discount + "</br> 商品数量 " + item_total);
                    }

                    itemListQuery.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + coupontotal + "</br> 订单支付金额：" + totalcash);
                    itemListQuery.AppendLine("</br> 收货地址：" + full_address);
                    itemListQuery.AppendLine("</br> 电话：" + telephone);
                    itemListQuery.AppendLine("</br> 手机：" + mobile);

                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyers.example";
                    }
                    else
                    {
                        order.buyer_uin = "jdwomen@mall.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = decimal.Zero;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = itemListQuery.ToString();
                    // Exchange orders (rtnID set) keep the computed total. Other orders take
                    // order_seller_price as the total and derive cuponfee: total 300, seller price
                    // 250 and SKU coupons 20 give a cuponfee of 30.
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = totalcash;
                    }
                    else
                    {
                        order.cuponfee = order_total_price - order_seller_price - coupontotal;
                        order.totalCash = order_seller_price;
                    }
                }
            }
            return order;
        }

        /// <summary>
        /// 京东SOP获取订单详情
        /// </summary>
        /// <param name="iorder"></param>
        /// <returns></returns>
        public Order DownloadNewOrderII(Order iorder)
        {
            // Main detail loader behind DownLoadOrderDetail and the newer searches. It makes one
            // retried order.get call and maps the reply onto the passed Order, resolving SKUs,
            // exchange pricing, coupons and presale. It checks the computed total against
            // order_seller_price and marks COD. Problems end up in genOrderError as SKUERROR or an
            // amount-mismatch text rather than as exceptions.
            Order order = iorder;
            string method = JDSOPSetting.Mothed.Order.Name;
            // order_state is sent empty here, unlike DownloadNewOrder, which sends the pending
            // state.
            string order_state = "";
            string orderfield = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,pin,return_order,payment_confirm_time,store_order,waybill,logistics_id,parent_order_id";
            string preString = "{\"optional_fields\":\"" + orderfield + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"" + order_state + "\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);
            string output = string.Empty;
            int i = 0;
            bool IsRun = false;
            // Up to five attempts, two seconds apart, until the reply contains order_get_response.
            while (!IsRun && i < 5)
            {
                try
                {
                    api.invokeApi(url, ref output, true);
                    if (output.Contains("order_get_response"))
                    {
                        IsRun = true;
                    }
                    else
                    {
                        DateTime pausetime = DateTime.Now.AddSeconds(2);
                        while (pausetime.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        i++;
                    }
                }
                catch (Exception)
                {
                    DateTime pausetime = DateTime.Now.AddSeconds(2);
                    while (pausetime.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    i++;
                }
            }

            // If every attempt failed, this line throws. DownLoadOrderDetail catches the exception
            // and returns null, but the search methods do not catch it.
            JObject result = (JObject)JObject.Parse(output)["order_get_response"];
            if (Tools.Instance.Analysis((result["code"]).ToString()) == "0")
            {
                JObject orderroot = (JObject)result["order"];
                if (Tools.Instance.Analysis((orderroot["orderInfo"]).ToString()) != string.Empty)
                {
                    JObject orderinfo = (JObject)orderroot["orderInfo"];
                    JObject consignee = (JObject)orderinfo["consignee_info"];
                    JArray itemlist = (JArray)orderinfo["item_info_list"];
                    JArray couponlist = (JArray)orderinfo["coupon_detail_list"];
                    StringBuilder itemListQuery = new StringBuilder();
                    string pin = (string)orderinfo["pin"];
                    string vender_id = (string)orderinfo["vender_id"];
                    string order_id = (string)orderinfo["order_id"];
                    string orderstat = (string)orderinfo["order_state"];
                    string pay_type = (string)orderinfo["pay_type"];
                    string delivery_type = (string)orderinfo["delivery_type"];
                    decimal order_total_price = decimal.Parse((string)orderinfo["order_total_price"]);
                    decimal order_payment = decimal.Parse((string)orderinfo["order_payment"]);
                    decimal order_seller_price = decimal.Parse((string)orderinfo["order_seller_price"]);
                    decimal freight_price = decimal.Parse((string)orderinfo["freight_price"]);
                    decimal seller_discount = decimal.Parse((string)orderinfo["seller_discount"]);
                    string order_state_remark = (string)orderinfo["order_state_remark"];
                    string invoice_info = (string)orderinfo["invoice_info"];
                    string invoice_title = "";
                    string store_order = Tools.Instance.Analysis((string)orderinfo["store_order"]);
                    // order_stat is set before anything else. importOrder checks it for
                    // TRADE_CANCELED, and JDStoreOrder checks it for the shipped states.
                    order.order_stat = orderstat;
                    string parent_order_id = Tools.Instance.Analysis((string)orderinfo["parent_order_id"]);
                    if (parent_order_id == null)
                        parent_order_id = "";
                    order.ParentOrderID = parent_order_id;

                    // A non-empty store_order marks an order fulfilled from a marketplace
                    // warehouse. Its name, waybill and logistics id are kept for the later POS
                    // posting in JDStoreOrder.
                    if (!string.IsNullOrEmpty(store_order))
                    {
                        order.storeorder = true;
                        order.storename = store_order;
                        string waybill = "";
                        string logistics_id = "";
                        // A failed cast of the waybill or logistics fields is ignored, and the
                        // values read before the failure are kept.
                        try
                        {
                            waybill = (string)orderinfo["waybill"];
                            logistics_id = (string)orderinfo["logistics_id"];
                        }
                        catch { }
                        order.express_Code = logistics_id;
                        order.express_Number = waybill;
                    }

                    // Takes the first ';'-separated part that contains the invoice-title label.
                    // The title is the text after that part's first ':' (up to any next ':');
                    // without a ':', it is the part with the label removed.
                    if (invoice_info.Contains("发票抬头"))
                    {
                        string[] invoices = invoice_info.Split(';');
                        for (int k = 0; k < invoices.Length; k++)
                        {
                            if (invoices[k].Contains("发票抬头"))
                            {
                                string[] title = invoices[k].Split(':');
                                if (title.Length > 1)
                                    invoice_title = title[1];
                                else
                                    invoice_title = invoices[k].Replace("发票抬头", "");
                                break;
                            }
                        }
                    }

                    string order_remark = (string)orderinfo["order_remark"];
                    string order_start_time = (string)orderinfo["order_start_time"];
                    string order_end_time = (string)orderinfo["order_end_time"];
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");
                    string payment_confirm_time = (string)orderinfo["payment_confirm_time"];
                    // An empty payment_confirm_time falls back to order_start_time. The result
                    // becomes pay_time after the same date and time split.
                    if (payment_confirm_time.Length == 0)
                    {
                        payment_confirm_time = (string)orderinfo["order_start_time"];
                    }
                    payment_confirm_time = Tiger.Common.SystemFunction.Left(payment_confirm_time, 10) + " " + payment_confirm_time.Replace(Tiger.Common.SystemFunction.Left(payment_confirm_time, 10), "");

                    string province = (string)consignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)consignee["province"];
                        district = (string)consignee["city"];
                    }
                    else
                    {
                        city = (string)consignee["city"];
                        district = (string)consignee["county"];
                    }
                    string fullname = (string)consignee["fullname"];
                    string telephone = (string)consignee["telephone"];
                    string mobile = (string)consignee["mobile"];
                    string full_address = (string)consignee["full_address"];
                    // Single quotes in the address are replaced by a typographic apostrophe before
                    // the address is stored.
                    full_address = full_address.Replace("'", "’");

                    bool isExchange = false;
                    // Three remark patterns are tried in turn, and the first match marks the order
                    // as an exchange. rtnID receives the service number and rtnOLDID the original
                    // order number, with colons removed and cut to 11 characters.
                    Match match = repairJava.Match(order_remark, 0);
                    if (match.Success)
                    {
                        isExchange = true;
                        order.rtnID = match.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = match.Groups[2].Value.Replace(":", "");
                        if (order.rtnOLDID.Length > 11)
                            order.rtnOLDID = order.rtnOLDID.Substring(0, 11);
                    }
                    if (!isExchange)
                    {
                        match = repairJava1.Match(order_remark, 0);
                        if (match.Success)
                        {
                            isExchange = true;
                            order.rtnID = match.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = match.Groups[2].Value.Replace(":", "");
                            if (order.rtnOLDID.Length > 11)
                                order.rtnOLDID = order.rtnOLDID.Substring(0, 11);
                        }
                    }
                    if (!isExchange)
                    {
                        match = repairJava3.Match(order_remark, 0);
                        if (match.Success)
                        {
                            isExchange = true;
                            order.rtnID = match.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = match.Groups[2].Value.Replace(":", "");
                            if (order.rtnOLDID.Length > 11)
                                order.rtnOLDID = order.rtnOLDID.Substring(0, 11);
                        }
                    }

                    DataTable originaldetail = new DataTable();
                    if (isExchange)
                    {
                        originaldetail = UMOrderBLL.Instance.GetOriginalOrderDetail(order.rtnOLDID);
                    }

                    // Coupon lines with an empty order_id are skipped. Each kept line tracks
                    // IsUsed, so it is applied only once across all the loops below.
                    List<JDSOPSetting.coupon> coupons = new List<JDSOPSetting.coupon>();
                    for (int k = 0; k < couponlist.Count; k++)
                    {
                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis((string)couponlist[k]["order_id"])))
                            coupons.Add(new JDSOPSetting.coupon(Tools.Instance.Analysis((string)couponlist[k]["order_id"]), Tools.Instance.Analysis((string)couponlist[k]["sku_id"]), Tools.Instance.Analysis((string)couponlist[k]["coupon_type"]), decimal.Parse(Tools.Instance.Analysis((string)couponlist[k]["coupon_price"]))));
                    }

                    decimal totalcash = decimal.Zero;
                    decimal cashback = decimal.Zero;
                    decimal coupontotal = decimal.Zero;
                    bool isPresale = false;
                    for (int k = 0; k < itemlist.Count; k++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)itemlist[k]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)itemlist[k]["ware_id"]);
                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)itemlist[k]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)itemlist[k]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)itemlist[k]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)itemlist[k]["gift_point"]));
                        string outer_sku_id = Tools.Instance.Analysis((string)itemlist[k]["outer_sku_id"]);
                        // When the item has no outer SKU id, GetSkunStyleID resolves one from the
                        // site mapping or from the item name.
                        if (string.IsNullOrEmpty(outer_sku_id))
                        {
                            string tigerStyleID = string.Empty;
                            outer_sku_id = GetSkunStyleID(sku_name, sku_id, out tigerStyleID);
                        }
                        // A single presale style anywhere in the order marks the whole order
                        // IsStepPay.
                        if (UMOrderBLL.Instance.CheckStylePresaleBySite(product_no, JDSOPSetting.UNION_MALL_ID))
                        {
                            isPresale = true;
                        }
                        int item_total = int.Parse(Tools.Instance.Analysis((string)itemlist[k]["item_total"]));

                        decimal ware_discount = decimal.Zero;
                        decimal ware_discount_unitprice = decimal.Zero;
                        for (int j = 0; j < coupons.Count; j++)
                        {
                            // Each coupon line is consumed at most once. When several coupons
                            // target the same SKU, the first line of that SKU takes their sum and
                            // all of them are marked used.
                            if (!coupons[j].IsUsed && coupons[j].SkuID == sku_id)
                            {
                                ware_discount += coupons[j].Price;
                                coupons[j].IsUsed = true;
                            }
                        }
                        // Example: coupons of 10 and 5 on a SKU with 4 pieces add 15 to
                        // coupontotal and take 3.75 off each unit. Rounding to four places keeps
                        // values like 10/3 at 3.3333.
                        coupontotal += ware_discount;
                        ware_discount /= item_total;
                        ware_discount = Math.Round(ware_discount, 4);

                        if (string.IsNullOrEmpty(outer_sku_id))
                        {
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;
                        }
                        else if (isExchange)
                        {
                            bool isFree = false;
                            // Exchange items are priced from the original order by
                            // GetExchangePrice, and their coupon discount is ignored. A zero price
                            // is accepted only when isFree is set; otherwise the item is left out
                            // and the order gets an exchange SKUERROR.
                            decimal exchangeprice = UMOrderBLL.Instance.GetExchangePrice(order.rtnOLDID, order.deal_code, outer_sku_id, item_total, ref isFree);
                            if (exchangeprice == decimal.Zero && !isFree)
                            {
                                order.genOrderError = "退换货订单,SKUERROR 辨别不到京东商品ID价格,ID " + sku_id + "</br>原订单号:" + order.rtnOLDID;
                            }
                            else
                            {
                                order.item_list.Add(new OrderItem(outer_sku_id, ware_discount_unitprice, exchangeprice, item_total, sku_name, ware_id));
                                totalcash += item_total * exchangeprice;
                            }
                        }
                        else
                        {
                            order.item_list.Add(new OrderItem(outer_sku_id, ware_discount_unitprice, jd_price - ware_discount, item_total, sku_name, ware_id));
                            totalcash += item_total * (jd_price - ware_discount);
                        }

                        itemListQuery.AppendLine("</br> 商品名称 " + sku_name + "</br> 商品价格 " + jd_price + "</br> 优惠金额 " + ware_discount + "</br> 商品数量 " + item_total);
                    }

                    if (isPresale)
                        order.IsStepPay = true;

                    // Order-level coupons are summed here: unused lines without a SKU, excluding
                    // types that mention marketplace points, marketplace vouchers or gift cards.
                    // The sum is then spread over the items.
                    decimal ordercoupon = decimal.Zero;
                    for (int k = 0; k < coupons.Count; k++)
                    {
                        if (!coupons[k].IsUsed && coupons[k].SkuID == "" && !coupons[k].Type.Contains("京豆") && !coupons[k].Type.Contains("京东券优惠") && !coupons[k].Type.Contains("礼品卡优惠"))
                        {
                            ordercoupon += coupons[k].Price;
                        }
                    }

                    decimal sharetotal = decimal.Zero;
                    foreach (OrderItem item in order.item_list)
                    {
                        decimal share = ordercoupon * (item.item_RetailPrice * item.item_Count / totalcash);
                        item.item_RetailPrice -= share / item.item_Count;
                        sharetotal -= share;
                    }
                    // totalcash is adjusted only after the loop, so every share is computed
                    // against the same base.
                    totalcash += sharetotal;

                    // cashback sums every coupon line still unused and without a SKU, including
                    // the ones just spread over items. It is shown in the remark and stored in
                    // cuponfee_nocalc.
                    foreach (JDSOPSetting.coupon coupon in coupons)
                    {
                        if (!coupon.IsUsed && coupon.SkuID == "")
                            cashback += coupon.Price;
                    }

                    decimal seller_price = Convert.ToDecimal(orderinfo["order_seller_price"].ToString());
                    // For orders that are not exchanges, the computed total must equal
                    // order_seller_price.
                    if (totalcash != seller_price && !isExchange)
                    {
                        // A gap that vanishes when rounding to two places is absorbed into the
                        // first item's unit price. For example, computed 99.9966 against 100.00
                        // adds 0.0034 to item 0. Any larger gap sets the amount-mismatch error
                        // with the raw JSON attached.
                        if (Math.Round(totalcash, 2) == seller_price)
                        {
                            order.item_list[0].item_RetailPrice += seller_price - totalcash;
                            totalcash += seller_price - totalcash;
                        }
                        else
                        {
                            order.genOrderError = "拉单金额出错,订单计算金额与拉单JSON金额不同。<br />拉单金额：" + seller_price.ToString() + "<br />订单计算金额：" + totalcash.ToString() + "<br />订单JSON：<br />" + output;
                        }
                    }

                    itemListQuery.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + coupontotal + "</br> 订单支付金额：" + totalcash + "</br> 返现(商家支付)：" + cashback);
                    itemListQuery.AppendLine("</br> 收货地址：" + full_address);
                    itemListQuery.AppendLine("</br> 发票：" + invoice_info);

                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = payment_confirm_time;
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    order.invoice_info = invoice_info;
                    order.invo_title = invoice_title;
                    // A pin that parses as a long gets a "JD" prefix, other pins are used as they
                    // are, and an empty pin falls back to a fixed mailbox.
                    if (!string.IsNullOrEmpty(pin))
                    {
                        long pinNumber = 0;
                        bool isNumber = long.TryParse(pin, out pinNumber);
                        if (!isNumber)
                            order.buyer_uin = pin + "@buyers.example";
                        else
                            order.buyer_uin = "JD" + pin + "@buyers.example";
                    }
                    else
                    {
                        order.buyer_uin = "JDSOP@mall.example";
                    }
                    // += appends to whatever dealPayTypeDesc already holds. The COD branch below
                    // then swaps the bank-transfer text for the COD text.
                    order.dealPayTypeDesc += "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = decimal.Zero;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = itemListQuery.ToString();
                    // Exchange orders keep the computed totalcash. Other orders use
                    // order_seller_price and record cashback separately in cuponfee_nocalc.
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = totalcash;
                    }
                    else
                    {
                        order.cuponfee_nocalc = cashback;
                        order.totalCash = order_seller_price;
                    }
                    // A pay_type containing the cash-on-delivery label sets IsCod and changes the
                    // payment text. pay_time becomes the current time in 24-hour format.
                    if (pay_type.Contains("货到付款"))
                    {
                        order.IsCod = true;
                        order.dealPayTypeDesc = order.dealPayTypeDesc.Replace("工商银行银行转账", "货到付款");
                        order.pay_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
            }
            return order;
        }

        /// <summary>
        /// 京东SOP获取订单状态与父订单号
        /// </summary>
        /// <param name="iorder"></param>
        /// <returns></returns>
        public Order DownloadNewOrderII_stat(Order iorder)
        {
            // A single order.get call without retries that fills only order_stat, order_stat_mark
            // and ParentOrderID. A reply without order_get_response throws, and a non-zero code
            // returns the Order unchanged.
            Order order = iorder;
            string method = JDSOPSetting.Mothed.Order.Name;
            string orderfield = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,pin,return_order,payment_confirm_time,store_order,waybill,logistics_id,parent_order_id";
            string preString = "{\"optional_fields\":\"" + orderfield + "\",\"order_id\":\"" + iorder.deal_code + "\",\"order_state\":\"\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);
            string output = string.Empty;
            api.invokeApi(url, ref output, true);
            JObject result = (JObject)JObject.Parse(output)["order_get_response"];
            if (Tools.Instance.Analysis((result["code"]).ToString()) == "0")
            {
                JObject orderroot = (JObject)result["order"];
                if (Tools.Instance.Analysis((orderroot["orderInfo"]).ToString()) != string.Empty)
                {
                    JObject orderinfo = (JObject)orderroot["orderInfo"];
                    string vender_id = (string)orderinfo["vender_id"];
                    string order_id = (string)orderinfo["order_id"];
                    string orderstat = (string)orderinfo["order_state"];
                    string order_state_remark = (string)orderinfo["order_state_remark"];
                    string order_start_time = (string)orderinfo["order_start_time"];
                    // The normalized start time is computed but not stored on the Order.
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");
                    order.order_stat = orderstat;
                    order.order_stat_mark = order_state_remark;
                    string parent_order_id = Tools.Instance.Analysis((string)orderinfo["parent_order_id"]);
                    order.ParentOrderID = parent_order_id;
                }
            }
            return order;
        }

        /// <summary>
        /// 京东SOP读取订单详情
        /// </summary>
        /// <param name="code"></param>
        public void GetOrderDetail(string code)
        {
            Order order = new Order();
            string method = JDSOPSetting.Mothed.Order.Name;
            string order_state = "WAIT_SELLER_STOCK_OUT";
            string orderfield = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            string preString = "{\"optional_fields\":\"" + orderfield + "\",\"order_id\":\"" + code + "\",\"order_state\":\"" + order_state + "\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);
            string output = string.Empty;
            api.invokeApi(url, ref output, true);
            JObject result = (JObject)JObject.Parse(output)["order_get_response"];
            if (Tools.Instance.Analysis((result["code"]).ToString()) == "0")
            {
                JObject orderroot = (JObject)result["order"];
                if (Tools.Instance.Analysis((orderroot["orderInfo"]).ToString()) != string.Empty)
                {
                    JObject orderinfo = (JObject)orderroot["orderInfo"];
                    JObject consignee = (JObject)orderinfo["consignee_info"];
                    JArray itemlist = (JArray)orderinfo["item_info_list"];
                    JArray couponlist = (JArray)orderinfo["coupon_detail_list"];
                    StringBuilder itemListQuery = new StringBuilder();
                    string vender_id = (string)orderinfo["vender_id"];
                    string order_id = (string)orderinfo["order_id"];
                    string orderstat = (string)orderinfo["order_state"];
                    string pay_type = (string)orderinfo["pay_type"];
                    string delivery_type = (string)orderinfo["delivery_type"];
                    decimal order_total_price = decimal.Parse((string)orderinfo["order_total_price"]);
                    decimal order_payment = decimal.Parse((string)orderinfo["order_payment"]);
                    decimal order_seller_price = decimal.Parse((string)orderinfo["order_seller_price"]);
                    decimal freight_price = decimal.Parse((string)orderinfo["freight_price"]);
                    decimal seller_discount = decimal.Parse((string)orderinfo["seller_discount"]);
                    string order_state_remark = (string)orderinfo["order_state_remark"];
                    string invoice_info = (string)orderinfo["invoice_info"];
                    string invoice_title = "";

                    if (invoice_info.Contains("发票抬头"))
                    {
                        string[] invoices = invoice_info.Split(';');
                        for (int k = 0; k < invoices.Length; k++)
                        {
                            if (invoices[k].Contains("发票抬头"))
                            {
                                string[] title = invoices[k].Split(':');
                                if (title.Length > 1)
                                    invoice_title = title[1];
                                else
                                    invoice_title = invoices[k].Replace("发票抬头", "");
                            }
                        }
                    }

                    string order_remark = (string)orderinfo["order_remark"];
                    string order_start_time = (string)orderinfo["order_start_time"];
                    string order_end_time = (string)orderinfo["order_end_time"];
                    order_start_time = Tiger.Common.SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(Tiger.Common.SystemFunction.Left(order_start_time, 10), "");

                    string province = (string)consignee["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = (string)consignee["province"];
                        district = (string)consignee["city"];
                    }
                    else
                    {
                        city = (string)consignee["city"];
                        district = (string)consignee["county"];
                    }
                    string fullname = (string)consignee["fullname"];
                    string telephone = (string)consignee["telephone"];
                    string mobile = (string)consignee["mobile"];
                    string full_address = (string)consignee["full_address"];

                    bool isExchange = false;
                    Match match = repairJava.Match(order_remark, 0);
                    if (match.Success)
                    {
                        isExchange = true;
                        order.rtnID = match.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = match.Groups[2].Value.Replace(":", "");
                    }
                    if (!isExchange)
                    {
                        match = repairJava1.Match(order_remark, 0);
                        if (match.Success)
                        {
                            isExchange = true;
                            order.rtnID = match.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = match.Groups[2].Value.Replace(":", "");
                        }
                    }

                    DataTable originaldetail = new DataTable();
                    if (isExchange)
                    {
                        originaldetail = UMOrderBLL.Instance.GetOriginalOrderDetail(order.rtnOLDID);
                    }

                    decimal totalcash = decimal.Zero;
                    decimal coupontotal = decimal.Zero;
                    for (int i = 0; i < itemlist.Count; i++)
                    {
                        string sku_id = Tools.Instance.Analysis((string)itemlist[i]["sku_id"]);
                        string ware_id = Tools.Instance.Analysis((string)itemlist[i]["ware_id"]);
                        decimal jd_price = decimal.Parse(Tools.Instance.Analysis((string)itemlist[i]["jd_price"]));
                        string sku_name = Tools.Instance.Analysis((string)itemlist[i]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)itemlist[i]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)itemlist[i]["gift_point"]));
                        string outer_sku_id = Tools.Instance.Analysis((string)itemlist[i]["outer_sku_id"]);
                        if (string.IsNullOrEmpty(outer_sku_id))
                            outer_sku_id = GetSkun(sku_name, sku_id);
                        int item_total = int.Parse(Tools.Instance.Analysis((string)itemlist[i]["item_total"]));

                        decimal ware_discount = decimal.Zero;
                        decimal ware_discount_unitprice = decimal.Zero;
                        for (int j = 0; j < couponlist.Count; j++)
                        {
                            if (Tools.Instance.Analysis((string)couponlist[j]["sku_id"]) == sku_id)
                            {
                                ware_discount = decimal.Parse(Tools.Instance.Analysis((string)couponlist[j]["coupon_price"]));
                                break;
                            }
                        }
                        coupontotal += ware_discount;
                        ware_discount /= item_total;

                        if (string.IsNullOrEmpty(outer_sku_id))
                        {
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;
                        }
                        else if (isExchange)
                        {
                            bool isFree = false;
                            decimal exchangeprice = UMOrderBLL.Instance.GetExchangePrice(order.rtnOLDID, order.deal_code, outer_sku_id, item_total, ref isFree);
                            if (exchangeprice == decimal.Zero && !isFree)
                            {
                                order.genOrderError = "退换货订单,SKUERROR 辨别不到京东商品ID价格,ID " + sku_id;
                            }
                            else
                            {
                                order.item_list.Add(new OrderItem(outer_sku_id, ware_discount_unitprice, exchangeprice, item_total, sku_name, ware_id));
                                totalcash += item_total * exchangeprice;
                            }
                        }
                        else
                        {
                            order.item_list.Add(new OrderItem(outer_sku_id, ware_discount_unitprice, jd_price - ware_discount, item_total, sku_name, ware_id));
                            totalcash += item_total * (jd_price - ware_discount);
                        }

                        itemListQuery.AppendLine("</br> 商品名称 " + sku_name + "</br> 商品价格 " + jd_price + "</br> 优惠金额 " + ware_discount + "</br> 商品数量 " + item_total);
                    }

                    itemListQuery.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + coupontotal + "</br> 订单支付金额：" + totalcash);
                    itemListQuery.AppendLine("</br> 收货地址：" + full_address);
                    itemListQuery.AppendLine("</br> 电话：" + telephone);
                    itemListQuery.AppendLine("</br> 手机：" + mobile);
                    itemListQuery.AppendLine("</br> 发票：" + invoice_info);

                    order.deal_code = order_id;
                    order.create_time = order_start_time;
                    order.pay_time = DateTime.Now.ToString();
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + pay_type;
                    order.MallOrderStatus = order_state_remark;
                    order.invoice_info = invoice_info;
                    order.invo_title = invoice_title;
                    if (!string.IsNullOrEmpty(mobile))
                    {
                        order.buyer_uin = mobile + "@buyers.example";
                    }
                    else
                    {
                        order.buyer_uin = "jdwomen@mall.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = fullname;
                    order.receive_name = fullname;
                    order.receive_tel = telephone;
                    order.receive_mobile = mobile;
                    order.freight = freight_price;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = full_address;
                    order.receive_postcode = "000000";
                    order.Remark = itemListQuery.ToString();
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = totalcash;
                    }
                    else
                    {
                        order.cuponfee = order_total_price - order_seller_price - coupontotal;
                        order.totalCash = order_seller_price;
                    }
                }
            }
        }

        /// <summary>
        /// 京东SOP锁定或删除订单HOLD单
        /// </summary>
        public void JDOrderHold()
        {
            // Re-checks the site's processed orders. When the print data comes back empty, the
            // local order (column ohtxnt) is held by stamping HBACK and HLOCK, and a process log
            // notes that the marketplace shows it as locked or deleted.
            DataTable orders = UMOrderBLL.Instance.GetProssedOrder(JDSOPSetting.UNION_MALL_ID);
            foreach (DataRow row in orders.Rows)
            {
                string method = "360buy.order.print.data.get";
                string preString = "{\"order_id\":\"" + (string)row["oivalu"] + "\"}";
                JDSOPAPI api = new JDSOPAPI();
                string url = api.GetUrlApi2(method, preString);
                string output = string.Empty;
                api.invokeApi(url, ref output, true);
                JObject root = (JObject)JObject.Parse(output)["order_printdata_response"];
                // Replies without order_printdata_response, such as error replies, are skipped and
                // are not treated as locked.
                if (root == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(Tools.Instance.Analysis((root["order_printdata"]).ToString())))
                {
                    OrderManager.Instance.SaveOrderPropertye((string)row["ohtxnt"], "HBACK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    OrderManager.Instance.SaveOrderPropertye((string)row["ohtxnt"], "HLOCK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", (string)row["ohtxnt"], JDSOPSetting.UNION_MALL_ID + " HOLD单 京东后台状态改变为锁定或删除", "系统HOLD单", "Y");
                }
            }
        }

        /// <summary>
        /// 京东SOP拉单
        /// </summary>
        /// <param name="type">true 时拉取京东仓订单</param>
        public void importOrder(bool type = false)
        {
            // Drops OrderManager's order cache before the run, so the local-id lookups below read
            // current data.
            OrderManager.Instance.RemoveAllOrderCache();
            Log("JDSOP拉单程序开始:");
            // type false imports all pending orders. true imports recent warehouse orders, and the
            // state passed for that case is overridden inside DownLoadOrdersList_store.
            List<string> orderlist = new List<string>();
            if (!type)
                orderlist = DownLoadOrdersList();
            else
                orderlist = DownLoadOrdersList_store("WAIT_SELLER_STOCK_OUT");
            Log("JDSOP订单（等待卖家发货）数量:" + orderlist.Count);
            foreach (string dealcode in orderlist)
            {
                try
                {
                    // Marketplace orders already mapped to a local id are skipped, so rerunning
                    // the import does not create duplicates.
                    string gendID = OrderManager.Instance.GetGenedOrderID(JDSOPSetting.UNION_MALL_ID_Fater, dealcode);
                    if (!string.IsNullOrEmpty(gendID))
                    {
                        continue;
                    }
                    Order neworder = DownLoadOrderDetail(dealcode);
                    // Cancelled orders are skipped. A null result from DownLoadOrderDetail fails
                    // on the next line and lands in the catch, which logs and mails the error.
                    if (neworder != null && neworder.order_stat.ToUpper() == "TRADE_CANCELED")
                    {
                        continue;
                    }
                    // The mail removes the SKUERROR marker and shows the collected item details
                    // from Remark.
                    if (neworder.genOrderError.Contains("SKUERROR"))
                    {
                        Log("JDSOP下载订单 SKU出错 订单号:" + neworder.deal_code, "F");
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>JDSOP拉单出错:" + neworder.genOrderError.Replace("SKUERROR", ""));
                        sb.AppendLine("</br>");
                        sb.AppendLine("京东订单号:" + neworder.deal_code);
                        sb.AppendLine("</br>");
                        sb.AppendLine("订单详细:" + neworder.Remark);
                        sb.AppendLine("</span>");
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人: " + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号: " + Environment.MachineName);
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sb.ToString());
                    }
                    else if (neworder.genOrderError.Contains("拉单金额出错"))
                    {
                        Log("JDSOP下载订单 订单金额出错 订单号:" + neworder.deal_code, "F");
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>JDSOP拉单出错:" + neworder.genOrderError);
                        sb.AppendLine("</br>");
                        sb.AppendLine("京东订单号:" + neworder.deal_code);
                        sb.AppendLine("</br>");
                        sb.AppendLine("订单详细:" + neworder.Remark);
                        sb.AppendLine("</span>");
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人: " + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号: " + Environment.MachineName);
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sb.ToString());
                    }
                    else
                    {
                        // Only an order with no error text and at least one item is saved.
                        // Anything else is logged as a failed API call.
                        if (string.IsNullOrEmpty(neworder.genOrderError) && neworder.item_list.Count > 0)
                        {
                            // The local id is checked again just before saving. If one now exists,
                            // only missing flags are added to that existing order.
                            string ascorderid = OrderManager.Instance.GetGenedOrderID(JDSOPSetting.UNION_MALL_ID_Fater, neworder.deal_code);
                            if (string.IsNullOrEmpty(ascorderid))
                            {
                                ascorderid = OrderManager.Instance.GenNewUnionMallOrderID();
                                Log("JDSOP拉单开始:" + ascorderid + ":" + neworder.deal_code);
                                Debug.Print(ascorderid);
                                // SaveOrder writes the order under the new local id. The
                                // properties that follow record the source site and any presale,
                                // COD, warehouse or parent-order facts.
                                MyController.SaveOrder(neworder, ascorderid, JDSOPSetting.UNION_MALL_ID);
                                OrderManager.Instance.SaveOrderPropertye(ascorderid, "SFROM", JDSOPSetting.UNION_MALL_ID);
                                if (neworder.IsStepPay)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "STEPP", "Y");
                                }
                                if (neworder.IsCod)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "ORCOD", "Y");
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                                }
                                // Warehouse orders are held with HBACK=Y and tagged with the
                                // warehouse name in JDWAR. The process log says they are not to be
                                // shipped for now.
                                if (neworder.storeorder)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "HBACK", "Y");
                                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "JDWAR", neworder.storename);
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东仓发货订单，暂时不出货。", "系统拉单", "Y");
                                }
                                if (!string.IsNullOrEmpty(neworder.ParentOrderID.Trim()))
                                {
                                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "PARID", neworder.ParentOrderID);
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "订单父订单号:" + neworder.ParentOrderID, "系统拉单", "Y");
                                }
                                Log("JDSOP拉单完成:" + ascorderid + ":" + neworder.deal_code);
                            }
                            else
                            {
                                if (neworder.IsStepPay)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "STEPP", "Y");
                                }
                                if (neworder.IsCod)
                                {
                                    string cod = UMOrderBLL.Instance.GetOrderProperty(ascorderid, "ORCOD");
                                    if (string.IsNullOrEmpty(cod))
                                    {
                                        OrderManager.Instance.SaveOrderPropertye(ascorderid, "ORCOD", "Y");
                                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                                    }
                                }
                                // SFROM is filled in only when the existing order lacks it.
                                string sfrom = UMOrderBLL.Instance.GetOrderProperty(ascorderid, "SFROM");
                                if (string.IsNullOrEmpty(sfrom))
                                {
                                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "SFROM", JDSOPSetting.UNION_MALL_ID);
                                }
                            }
                        }
                        else
                        {
                            Log("JDSOP调用API失败错误信息：" + neworder.deal_code + ":" + neworder.genOrderError, "F");
                        }

                        // COD marking runs again after either branch. ORCOD is read first, so an
                        // order already marked gets no second log line.
                        if (neworder.IsCod)
                        {
                            string codorderid = OrderManager.Instance.GetGenedOrderID(JDSOPSetting.UNION_MALL_ID_Fater, neworder.deal_code);
                            string cod = UMOrderBLL.Instance.GetOrderProperty(codorderid, "ORCOD");
                            if (string.IsNullOrEmpty(cod))
                            {
                                OrderManager.Instance.SaveOrderPropertye(codorderid, "ORCOD", "Y");
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", codorderid, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception for one order is logged and mailed, and the loop continues with
                    // the next id.
                    Log(ex.Message, "F");
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>JDSOP拉单出错:" + dealcode);
                    sb.AppendLine("</br>");
                    sb.AppendLine("京东订单号:" + dealcode);
                    sb.AppendLine("</br>");
                    sb.AppendLine("订单详细:" + ex.Message);
                    sb.AppendLine("</span>");
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人: " + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号: " + Environment.MachineName);
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sb.ToString());
                }
            }
            Log("JDSOP拉单程序结束:");
        }

        /// <summary>
        /// 京东仓订单出货
        /// </summary>
        public void JDStoreOrder()
        {
            // Posts marketplace-warehouse orders to POS. Each row of
            // unionmall_jingdong_getjdstoreorder (crefe is the marketplace id, txnt the local id)
            // is reloaded. Cancelled orders are released by a stored procedure, and orders the
            // marketplace shows as awaiting receipt or finished are sold through the POS service
            // when the local header status is P.
            OrderManager.Instance.RemoveAllOrderCache();
            Log("JDSOP更新京东仓订单拉单程序开始:");
            DataTable storeorders = Tiger.Common.DBClient.GetDBData("unionmall_jingdong_getjdstoreorder", Tools.tiger13eshopconn).Tables[0];
            foreach (DataRow dr in storeorders.Rows)
            {
                string crefe = dr["crefe"].ToString();
                string txnt = dr["txnt"].ToString();
                Order neworder = DownLoadOrderDetail(crefe);
                // A null detail result matches neither branch, so that row is skipped without a
                // log entry.
                if (neworder != null && neworder.order_stat.ToUpper() == "TRADE_CANCELED")
                {
                    Tiger.Common.DBClient.GetDBData("unionmall_jingdong_canceljdstoreware '" + SqlText(txnt) + "'", Tools.tiger13eshopconn);
                }
                else if (neworder != null && neworder.storeorder)
                {
                    // Warehouse orders in other states are left untouched until a later run.
                    if (neworder.order_stat == "FINISHED_L" || neworder.order_stat == "WAIT_GOODS_RECEIVE_CONFIRM")
                    {
                        OrderDS.OrderHeaderDataTable header = OrderManager.Instance.GetDTOrderHeader(txnt);
                        if (header.Count > 0 && header[0].Status.ToUpper() == "P")
                        {
                            Log("订单开始出货:" + txnt);
                            // The shop, crid and employee are fixed values for this posting, and
                            // pay_time is set to now.
                            neworder.shop = "CID08";
                            neworder.crid = "801";
                            neworder.employee = "system";
                            neworder.pay_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            UnionMallSync.POSSite.PosServiceClient client = new UnionMallSync.POSSite.PosServiceClient();
                            DataTable posdetail = Tiger.Common.DBClient.GetDBData("unionmall_jingdong_GetPOSdetail '" + SqlText(txnt) + "'", Tools.tiger13eshopconn).Tables[0];
                            // The POS string is the local id, a '|', and then one SKU per unit
                            // separated by commas: lines (A, qty 2) and (B, qty 1) give
                            // "txnt|A,A,B". The Substring removes the trailing comma, or the '|'
                            // when there are no lines.
                            string posstr = "";
                            posstr = posstr + txnt + "|";
                            for (int i = 0; i < posdetail.Rows.Count; i++)
                            {
                                int qty = int.Parse(posdetail.Rows[i]["qty"].ToString());
                                for (int j = 0; j < qty; j++)
                                {
                                    posstr = posstr + posdetail.Rows[i]["skun"].ToString().Trim() + ",";
                                }
                            }
                            posstr = posstr.Substring(0, posstr.Length - 1);
                            try
                            {
                                bool isSuccess = false;
                                UnionMallSync.POSSite.Order posresult = client.POSORDERS(posstr, "system", neworder.crid);
                                if (posresult != null)
                                {
                                    if (string.IsNullOrEmpty(posresult._PosErr))
                                    {
                                        int pos = posresult._Pos;
                                        // A POS result with no error text and _Pos equal to 0
                                        // counts as success. Any other outcome falls through to
                                        // the failure mail.
                                        if (pos == 0)
                                        {
                                            // The marketplace logistics id is turned into a
                                            // COD-aware local carrier code and stored under the
                                            // key SLEND, the key GetShipCodeJDSOP reads back. The
                                            // waybill is recorded as both the reprint number and
                                            // the shipping number.
                                            string expresscode = GetExpressCodeJDSOP(neworder.express_Code, neworder.IsCod);
                                            client.InsertEsordiByKEY(txnt, "SLEND", expresscode);
                                            client.MarkRePrintInvNum(txnt, neworder.express_Number);
                                            client.MarkShippingInvNum("CN", "GIO", txnt, neworder.express_Number, "", neworder.employee);
                                            string remark = "京东仓库完成发货,快递号:" + neworder.express_Number + "  " + expresscode;
                                            client.CN_insert_esordl("CN", "GIO", txnt, remark);
                                            isSuccess = true;
                                            Debug.Print(txnt + "\n");
                                            Log("订单出货完成:" + txnt);
                                        }
                                    }
                                }
                                // A null POS result is reported as a POS connection error.
                                if (!isSuccess)
                                {
                                    Log(txnt + "出货失败:" + (posresult == null ? "POS链接出错" : posresult._PosErr), "F");
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>JDSOP京东仓订单POS出错:" + crefe);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("京东订单号:" + crefe);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("ESHOP订单号:" + txnt);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("订单详细:" + (posresult == null ? "POS链接出错" : posresult._PosErr));
                                    sb.AppendLine("</span>");
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP京东仓订单POS出错", sb.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Log(txnt + "出货失败:" + ex.Message, "F");
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>JDSOP京东仓订单POS出错:" + crefe);
                                sb.AppendLine("</br>");
                                sb.AppendLine("京东订单号:" + crefe);
                                sb.AppendLine("</br>");
                                sb.AppendLine("ESHOP订单号:" + txnt);
                                sb.AppendLine("</br>");
                                sb.AppendLine("订单详细:" + ex.Message);
                                sb.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP京东仓订单POS出错", sb.ToString());
                            }
                        }
                        else
                        {
                            // A local status other than P, or a missing header, is logged and
                            // mailed instead of being posted.
                            Log(txnt + "出货失败:EO订单状态异常:" + (header.Count > 0 ? header[0].Status.ToUpper() : ""), "F");
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>JDSOP京东仓订单POS出错:" + crefe);
                            sb.AppendLine("</br>");
                            sb.AppendLine("京东订单号:" + crefe);
                            sb.AppendLine("</br>");
                            sb.AppendLine("ESHOP订单号:" + txnt);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单详细:订单状态出错:" + (header.Count > 0 ? header[0].Status.ToUpper() : ""));
                            sb.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP京东仓订单POS出错", sb.ToString());
                        }
                    }
                }
            }
            Log("JDSOP更新京东仓订单拉单程序运行完成");
        }

        /// <summary>
        /// 京东仓订单拒收
        /// </summary>
        public void JDStoreReturnOrder()
        {
            // For each refused warehouse order from unionmall_jingdong_getjdstorereturnorder, asks
            // the refund service to reject the local order txnt. On success the row keyed by
            // eltxnt is closed; a failure is only logged.
            OrderManager.Instance.RemoveAllOrderCache();
            Log("JDSOP更新京东仓订单拒收订单程序开始:");
            DataTable returnorders = Tiger.Common.DBClient.GetDBData("unionmall_jingdong_getjdstorereturnorder", Tools.tiger13eshopconn).Tables[0];
            foreach (DataRow dr in returnorders.Rows)
            {
                string crefe = dr["crefe"].ToString();
                string txnt = dr["txnt"].ToString();
                string eltxnt = dr["eltxnt"].ToString();
                Log("JDSOP更新京东仓订单拒收:" + txnt);
                UnionMallSync.RefundSite.ServiceClient client = new UnionMallSync.RefundSite.ServiceClient();
                UnionMallSync.RefundSite.ReturnStat stat = client.RejectOrder("CN", txnt, "system", "801");
                if (stat.result)
                {
                    // The N prefix makes eltxnt a Unicode literal in the procedure call.
                    Tiger.Common.DBClient.GetDBData("unionmall_jingdong_Closejdstorereturnorder N'" + SqlText(eltxnt) + "'", Tools.tiger13eshopconn);
                    Log("拒收成功:" + txnt);
                }
                else
                {
                    Log(txnt + "拒收失败:" + stat.errmsg);
                }
            }
            Log("JDSOP更新京东仓订单拒收订单程序结束:");
        }

        /// <summary>
        /// 京东SOP后台登录
        /// </summary>
        private void Login()
        {
            try
            {
                _px = new SimpleProxy();
                HttpWebResponse response = _px.GetResource("https://passport.360buy.com/new/login.aspx", 60000);
                TextReader tr = new StreamReader(response.GetResponseStream(), _enc);
                string html = tr.ReadToEnd();
                Regex uuidPattern = new Regex("uid=([0123456789abcdef-]*)\\&");
                Match match = uuidPattern.Match(html);
                string uuid = match.Groups[1].Value;
                Random rand = new Random();
                string url = string.Format("https://passport.360buy.com/new/LoginService.aspx?uuid={0}&ReturnUrl=http%3A%2F%2Fshop.360buy.com%2Findex.action&r={1:F}", uuid, rand.NextDouble());
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("loginname", "jd_shopuser");
                parameters.Add("loginpwd", "YOUR_PASSWORD");
                parameters.Add("authcode", "");
                parameters.Add("chkRememberUsername", "on");
                response = _px.Init(url, parameters, _enc);
                tr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(936));
                html = tr.ReadToEnd();
            }
            catch { }
        }

        /// <summary>
        /// 京东SOP重新标记快递号
        /// </summary>
        /// <param name="orderid"></param>
        public void RemarkOrder(string orderid)
        {
            // Resends the waybill number of a shipped order. COD orders (any ORCOD value) are
            // skipped, and nothing is sent when the header has no ExpressNo or the order has no
            // CREFE.
            Log("JDSOP重新标记快递号开始! 单号:" + orderid);
            string isCod = UMOrderBLL.Instance.GetOrderProperty(orderid, "ORCOD");
            if (!string.IsNullOrEmpty(isCod))
            {
                Log("货到付款单不执行重新标记快递号:" + isCod);
            }
            else
            {
                string expressno = string.Empty;
                string JDID = string.Empty;
                OrderDS.OrderHeaderDataTable header = OrderManager.Instance.GetDTOrderHeader(orderid);
                if (header.Count > 0 && !string.IsNullOrEmpty(header[0].ExpressNo))
                {
                    expressno = header[0].ExpressNo;
                }
                OrderDS.OrderPropertyRow row = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
                if (row != null)
                {
                    JDID = row.Value.Trim();
                }
                if (!string.IsNullOrEmpty(expressno) && !string.IsNullOrEmpty(JDID))
                {
                    try
                    {
                        // logistics_id is the numeric carrier code mapped from the order's SLEND
                        // property. It is inserted into the JSON as a bare number, without quotes.
                        string logistics_id = GetShipCodeJDSOP(orderid);
                        string method = "360buy.order.sop.waybill.update";
                        // trade_no is the marketplace id prefixed with R.
                        string preString = "{\"logistics_id\":" + logistics_id + ",\"order_id\":\"" + JDID + "\",\"trade_no\":\"R" + JDID + "\",\"waybill\":\"" + expressno + "\"}";
                        JDSOPAPI api = new JDSOPAPI();
                        string url = api.GetUrlApi2(method, preString);
                        string output = string.Empty;
                        api.invokeApi(url, ref output, true);
                        // An error reply saying the order has already left the store is logged as
                        // a success.
                        if (output.Contains("error_response") && !output.Contains("订单已经出库"))
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>JDSOP 运行SendGood方法时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + output);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商城订单编号= " + JDID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("其他参数: " + orderid);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人:" + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            Log("JDSOP重新标记快递号错误!" + output, "F");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP 运行Remark方法时出错", sb.ToString());
                        }
                        else
                            Log("JDSOP重新标记快递号成功");
                    }
                    catch (Exception ex)
                    {
                        Log("JDSOP重新标记快递号错误!" + ex.Message.ToString(), "F");
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>JDSOP 运行SendGood方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + ex.Message.ToString());
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商城订单编号= " + JDID);
                        sb.AppendLine("</br>");
                        sb.AppendLine("其他参数: " + orderid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP 运行Remark方法时出错", sb.ToString());
                    }
                }
                Log("JDSOP重新标记快递号结束!");
            }
        }

        /// <summary>
        /// 京东SOP快递公司编号
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public string GetShipCodeJDSOP(string orderid)
        {
            // Maps the local carrier code in SLEND to the marketplace logistics id.
            // GetExpressCodeJDSOP maps back, except that 2170 returns only CHP and ZTO's 1499 has
            // no reverse mapping. Unknown codes give an empty string.
            OrderDS.OrderPropertyRow row = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "SLEND");
            string shipcode = "";
            if (row.Value.Trim().ToUpper() == "YDA")
            {
                shipcode = "1327";
            }
            else if (row.Value.Trim().ToUpper() == "SFE" || row.Value.Trim().ToUpper() == "SCE")
            {
                shipcode = "467";
            }
            else if (row.Value.Trim().ToUpper() == "EMS" || row.Value.Trim().ToUpper() == "COD")
            {
                shipcode = "465";
            }
            else if (row.Value.Trim().ToUpper() == "CHP" || row.Value.Trim().ToUpper() == "EMP")
            {
                shipcode = "2170";
            }
            else if (row.Value.Trim().ToUpper() == "EYB")
            {
                shipcode = "1274";
            }
            else if (row.Value.Trim().ToUpper() == "JDE" || row.Value.Trim().ToUpper() == "JCE")
            {
                shipcode = "2087";
            }
            else if (row.Value.Trim().ToUpper() == "STO")
            {
                shipcode = "470";
            }
            else if (row.Value.Trim().ToUpper() == "YTO")
            {
                shipcode = "463";
            }
            else if (row.Value.Trim().ToUpper() == "ZTO")
            {
                shipcode = "1499";
            }
            return shipcode;
        }

        #endregion

        #region 京东SOP下载订单

        #region 依据页面提取

        /// <summary>
        /// 获取等待发货页面
        /// </summary>
        /// <returns></returns>
        private string GetWaitOutList(int page)
        {
            string url = string.Empty;
            if (page != 1)
            {
                url = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action?page={0}", page);
            }
            else
            {
                url = string.Format("http://order.shop.360buy.com/order/orderLbp_sWaitOutList.action");
            }
            HttpWebResponse response = _px.GetResource(url);
            Stream stm = response.GetResponseStream();

            TextReader tr = new StreamReader(stm, _enc);
            StringBuilder orderList = new StringBuilder();
            string line;
            do
            {
                line = tr.ReadLine();
                if (line != null)
                    orderList.Append(line.Trim());


            } while (line != null);
            stm.Close();
            return orderList.ToString();
        }

        /// <summary>
        /// 获取具体订单详情
        /// </summary>
        /// <param name="JDID"></param>
        /// <returns></returns>
        private string GetOrderDetailStr(string JDID)
        {
            string url = string.Format("http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId={0}", JDID);
            HttpWebResponse response = _px.GetResource(url);
            Stream stm = response.GetResponseStream();

            TextReader tr = new StreamReader(stm, _enc);

            StringBuilder orderList = new StringBuilder();
            string line;
            do
            {
                line = tr.ReadLine();
                if (line != null)
                    orderList.Append(line.Trim());


            } while (line != null);
            stm.Close();
            return orderList.ToString();
        }

        /// <summary>
        /// 获取订单类表
        /// </summary>
        /// <returns></returns>
        private List<JDOrder> GetOrderS()
        {
            List<JDOrder> orderList = new List<JDOrder>();

            string orderListResponse = GetWaitOutList(1);
            #region GetListDetail

            Match match = pagePattern.Match(orderListResponse);
            if (match.Success)
            {
                int maxPage = int.Parse(match.Groups[1].Value);

                for (int page = 1; page <= maxPage; page++)
                {
                    orderListResponse = GetWaitOutList(page);
                    Match orderListM = waitoutPattern.Match(orderListResponse);
                    if (orderListM.Success)
                    {
                        string orderListCggetB = orderListM.Groups[1].Value.Trim();
                        for (Match m_1 = orderinfoPattern.Match(orderListCggetB); m_1.Success; m_1 = m_1.NextMatch())
                        {
                            string totalStr = m_1.Groups[0].Value;
                            string jdID = m_1.Groups[1].Value;
                            string remark = m_1.Groups[2].Value;
                            string stat = m_1.Groups[3].Value;
                            string createTime = m_1.Groups[4].Value;
                            string otype = m_1.Groups[5].Value;
                            string province = m_1.Groups[6].Value;
                            string price = m_1.Groups[7].Value;
                            JDOrder order = new JDOrder();
                            order.jdID = jdID;
                            order.createTime = DateTime.Parse(createTime);
                            orderList.Add(order);

                        }
                    }
                }
            }
            #endregion

            return orderList;
        }

        /// <summary>
        /// 获取订单列表信息
        /// </summary>
        /// <returns></returns>
        private List<Order> GetOrderList()
        {
            List<Order> orderList = new List<Order>();

            string orderListResponse = GetWaitOutList(1);
            #region GetListDetail

            Match match = pagePattern.Match(orderListResponse);
            if (match.Success)
            {
                int maxPage = int.Parse(match.Groups[1].Value);

                for (int page = 1; page <= maxPage; page++)
                {
                    orderListResponse = GetWaitOutList(page);
                    Match orderListM = waitoutPattern.Match(orderListResponse);
                    if (orderListM.Success)
                    {
                        string orderListCggetB = orderListM.Groups[1].Value.Trim();
                        for (Match m_1 = orderinfoPattern.Match(orderListCggetB); m_1.Success; m_1 = m_1.NextMatch())
                        {
                            Order order = new Order();
                            string totalStr = m_1.Groups[0].Value;
                            string jdID = m_1.Groups[1].Value;
                            string remark = m_1.Groups[2].Value;
                            string buyerremark = m_1.Groups[3].Value;
                            string createTime = m_1.Groups[4].Value;
                            string otype = m_1.Groups[5].Value;
                            string shiparea = m_1.Groups[8].Value;
                            string price = m_1.Groups[9].Value;
                            string province = m_1.Groups[10].Value;
                            string stat = m_1.Groups[11].Value;
                            order.deal_code = jdID;
                            order.create_time = createTime;
                            order.pay_time = DateTime.Now.ToString();
                            order.buyerRemark = buyerremark;
                            order.shiparea = shiparea;


                            string isnew = System.Configuration.ConfigurationManager.AppSettings["JINGDONGAPI"].Trim().ToString();

                            if (isnew == "Y")
                                order = DownloadNewOrder(order);
                            else
                                order = GetOrderInfo(order);

                            orderList.Add(order);

                        }
                    }
                }
            }
            #endregion

            return orderList;
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private Order GetOrderInfo(Order order)
        {
            string detail = GetOrderDetailStr(order.deal_code);
            string buyer_name = string.Empty;
            string buyer_uin = string.Empty;
            string buyer_tel = "00000000";
            string buyer_mobile = "0000000000000";
            string item_list = string.Empty;
            StringBuilder itemListQuery = new StringBuilder();
            string receive_postcode = "000000";
            string sku = string.Empty;
            string skun = string.Empty;
            string receive_mobile = string.Empty;
            string receive_addr = string.Empty;
            string receive_name = string.Empty;
            string province = string.Empty;
            string city = string.Empty;
            string district = order.buyerRemark;

            Match match = orderCreateTime.Match(detail);
            if (match.Success)
            {
                order.create_time = match.Groups[1].Value;
            }

            Match match_1 = orderdetailPattern.Match(detail);
            if (match_1.Success)
            {
                string orderdetail = match_1.Groups[1].Value;
                int startpos = 0;
                Match match_2 = usernamePattern.Match(orderdetail, startpos);
                if (match_2.Success)
                {
                    buyer_name = match_2.Groups[1].Value;
                    startpos = match_2.Index + match_2.Length;
                }

                Match match_3 = addressPattern.Match(orderdetail, startpos);
                if (match_3.Success)
                {
                    receive_addr = match_3.Groups[1].Value;
                    province = UMOrderBLL.Instance.GetProvName(receive_addr);
                    city = UMOrderBLL.Instance.GetCityName(receive_addr, province);

                    startpos = match_3.Index + match_3.Length;
                }

                Match match_4 = orderRemarkPattern.Match(orderdetail, startpos);
                if (match_4.Success)
                {
                    district = "京东订单备注: " + match_4.Groups[1].Value + " 支付方式：" + district;
                    Match matchrepair_3 = repairPattern.Match(match_4.Groups[1].Value, 0);
                    if (matchrepair_3.Success)
                    {
                        order.rtnID = matchrepair_3.Groups[1].Value;
                    }
                }
                Match match_4_1 = orderRemarkPattern1.Match(orderdetail, startpos);
                if (match_4_1.Success)
                {
                    district = "京东订单备注: " + match_4_1.Groups[1].Value + " 支付方式：" + district;
                    Match matchrepair_3 = repairPattern.Match(match_4_1.Groups[1].Value, 0);
                    if (matchrepair_3.Success)
                    {
                        order.rtnID = matchrepair_3.Groups[1].Value;
                    }
                }

                Match match_5 = itemStrPattern.Match(orderdetail, startpos);
                decimal totalcash = decimal.Zero;
                decimal totalchanged = decimal.Zero;
                decimal cuponfee = decimal.Zero;
                decimal cuponfeereal = decimal.Zero;
                if (match_5.Success)
                {
                    string itemstr = match_5.Groups[1].Value;
                    Match match_Item = itemDetailPattern.Match(itemstr);
                    decimal ware_discount = decimal.Zero;
                    while (match_Item.Success)
                    {
                        string ware_number = match_Item.Groups[1].Value;
                        string ware_descript = match_Item.Groups[2].Value;
                        decimal ware_price = decimal.Parse(match_Item.Groups[3].Value);
                        ware_discount = decimal.Parse(match_Item.Groups[4].Value) / int.Parse(match_Item.Groups[6].Value);

                        int ware_count = int.Parse(match_Item.Groups[6].Value);



                        string skun_id = string.Empty;
                        decimal ware_discount_unitprice = decimal.Zero;
                        skun_id = GetSkun(ware_descript, ware_number);
                        if (string.IsNullOrEmpty(skun_id))
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + ware_number;
                        skun_id = UMOrderBLL.Instance.GetNewSkun(JDSOPSetting.UNION_MALL_ID_Fater, skun_id);
                        order.item_list.Add(new OrderItem(skun_id, ware_discount_unitprice, ware_price - ware_discount, ware_count, ware_descript, ware_number));

                        match_Item = match_Item.NextMatch();

                        itemListQuery.AppendLine("</br> 商品名称 " + ware_descript + "</br> 商品价格 " + ware_price + "</br> 优惠金额 " + ware_discount + "</br> 商品数量 " + ware_count);

                        cuponfeereal += ware_discount;
                        totalcash += ware_count * (ware_price - ware_discount);
                    }
                }

                Match matchTotal = orderTotalPattern.Match(orderdetail);

                if (matchTotal.Success)
                {
                    itemListQuery.AppendLine("</br> 商品总金额： " + matchTotal.Groups[1].Value + "</br> 运费：" + matchTotal.Groups[2].Value + "</br> 优惠：" + matchTotal.Groups[3].Value + "</br> 余额：" + matchTotal.Groups[4].Value + "</br> 订单支付金额：" + matchTotal.Groups[5].Value);
                }
                
                itemListQuery.AppendLine("</br> 收货地址：" + receive_addr);
                if (!string.IsNullOrEmpty(buyer_mobile))
                {
                    order.buyer_uin = buyer_mobile + "@buyers.example";
                }
                else
                {
                    order.buyer_uin = "jdwomen@mall.example";
                }
                order.dealPayTypeDesc = "工商银行银行转账";

                order.buyer_name = buyer_name;
                order.receive_name = buyer_name;
                order.receive_tel = buyer_tel;
                order.receive_mobile = buyer_mobile;
                order.freight = decimal.Zero;
                order.city = city;
                order.district = string.Empty;
                order.province = province;
                order.receive_addr = "";
                order.receive_postcode = receive_postcode;
                order.Remark = itemListQuery.ToString();
                order.buyerRemark = district;
                order.totalCash = totalcash;
            }

            return order;
        }

        #endregion

        /// <summary>
        /// 京东SOP订单DIFF用
        /// </summary>
        public void oareaInsert()
        {

            // Reads marketplace ids (column oivalu) from fn_loada on the warehouse connection.
            // DownloadSearchOrderID then fills each Order in place.
            string conn = Tools.eshopwarehose;
            DataTable oidata = Tiger.Common.DBClient.GetDBData("fn_loada", conn).Tables[0];

            foreach (DataRow dr in oidata.Rows)
            {
                Order order = new Order();
                order.deal_code = dr["oivalu"].ToString();
                DownloadSearchOrderID(order);

            }
        }

        #region 京东SOP获取SKU帮助函數

        /// <summary>
        /// 获取京东SOPSKU
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private string GetSkun(string itemName, string itemID)
        {
            // Resolves a local SKU for a marketplace item, first through the site mapping by item
            // id. If that fails, an 8-digit style code from the name gets "001" appended and goes
            // to JDSOPProduct.saveJDIDByStyle, and the mapping is read again under the parent site
            // id. An empty result means the item is still unresolved.
            string skun = string.Empty;

            string stylecode = string.Empty;
            string clr = string.Empty;
            string siz = "99";
            string skunbyID = string.Empty;
            string styleID;
            skunbyID = UMOrderBLL.Instance.GetSkunBySiteWithStyleID(itemID, JDSOPSetting.UNION_MALL_ID, out styleID);

            if (string.IsNullOrEmpty(skunbyID))
            {
                Match matchSkun = skunPattern.Match(itemName);
                if (matchSkun.Success)
                {
                    // skunPattern has two alternatives and only one of its groups is filled. A
                    // name matching with digits 12345678 yields 12345678001.
                    skun = matchSkun.Groups[1].Value == "" ? matchSkun.Groups[2].Value : matchSkun.Groups[1].Value;
                    if (!string.IsNullOrEmpty(skun))
                    {
                        skun += "001";
                    }
                }

                JDSOPProduct prd = new JDSOPProduct();
                prd.saveJDIDByStyle(skun);


                // The second lookup uses UNION_MALL_ID_Fater, while the first used UNION_MALL_ID.
                skunbyID = UMOrderBLL.Instance.GetSkunBySite(itemID, JDSOPSetting.UNION_MALL_ID_Fater);
            }

            return skunbyID;
        }


        /// <summary>
        /// 获取京东SOPSKU
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private string GetSkunStyleID(string itemName, string itemID, out string tigerStyleID)
        {
            // Resolves the SKU the same way as GetSkun, but returns through tigerStyleID the style
            // id found by the first lookup. The fallback path does not change it.
            string skun = string.Empty;

            string stylecode = string.Empty;
            string clr = string.Empty;
            string siz = "99";
            string skunbyID = string.Empty;
            skunbyID = UMOrderBLL.Instance.GetSkunBySiteWithStyleID(itemID, JDSOPSetting.UNION_MALL_ID, out tigerStyleID);
            

            if (string.IsNullOrEmpty(skunbyID))
            {
                Match matchSkun = skunPattern.Match(itemName);
                if (matchSkun.Success)
                {
                    skun = matchSkun.Groups[1].Value == "" ? matchSkun.Groups[2].Value : matchSkun.Groups[1].Value;
                    if (!string.IsNullOrEmpty(skun))
                    {
                        skun += "001";
                    }
                }

                JDSOPProduct prd = new JDSOPProduct();
                prd.saveJDIDByStyle(skun);


                skunbyID = UMOrderBLL.Instance.GetSkunBySite(itemID, JDSOPSetting.UNION_MALL_ID_Fater);
            }

            return skunbyID;
        }


        /// <summary>
        /// 获取京东SOPSKU
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private string GetSkunOld(string itemName, string itemID)
        {
            string skun = string.Empty;

            string stylecode = string.Empty;
            string clr = string.Empty;
            string siz = "99";
            string skunbyID = string.Empty;
            skunbyID = UMOrderBLL.Instance.GetSkunBySite(itemID, JDSOPSetting.UNION_MALL_ID_Fater);
            return skunbyID;
        }
        #endregion

        /// <summary>
        /// 根据订单详细获取SOP订单内容
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private JDOrder GetOrderDetail(JDOrder order)
        {
            string detail = GetOrderDetailStr(order.jdID);
            JDContact contact = new JDContact();
            JDAddress address = new JDAddress();
            JDOrderItem item = new JDOrderItem();
            string username = string.Empty;
            string area = string.Empty;

            string telephone = "00000000";
            string mobile = "0000000000000";
            string email = string.Empty;
            string zipcode = "000000";
            string payment = string.Empty;
            string province = string.Empty;
            string city = string.Empty;
            string district = string.Empty;
            string distract = string.Empty;




            Match match_1 = orderdetailPattern.Match(detail);
            if (match_1.Success)
            {
                string orderdetail = match_1.Groups[1].Value;
                int startpos = 0;
                Match match_2 = usernamePattern.Match(orderdetail, startpos);
                if (match_2.Success)
                {
                    username = match_2.Groups[1].Value;
                    startpos = match_2.Index + match_2.Length;
                }

                Match match_3 = addressPattern.Match(orderdetail, startpos);
                if (match_3.Success)
                {
                    distract = match_3.Groups[1].Value;
                    province = UMOrderBLL.Instance.GetProvName(distract);
                    city = UMOrderBLL.Instance.GetCityName(distract, province);

                    startpos = match_3.Index + match_3.Length;
                }

                Match match_5 = itemStrPattern.Match(orderdetail, startpos);
                if (match_5.Success)
                {
                    string itemstr = match_5.Groups[1].Value;
                    for (Match match_Item = itemDetailPattern.Match(itemstr); match_Item.Success; match_Item = match_Item.NextMatch())
                    {
                        item.itemID = match_Item.Groups[1].Value;
                        item.itemName = match_Item.Groups[2].Value;
                        item.itemPrice = decimal.Parse(match_Item.Groups[3].Value);
                        item.itemDiscount = decimal.Parse(match_Item.Groups[4].Value);
                        item.quantity = int.Parse(match_Item.Groups[6].Value);
                    }



                }



                contact.email = email;
                contact.mobile = mobile;
                contact.telephone = telephone;
                contact.username = username;
                contact.area = area;

                address.address = distract;
                address.zipcode = zipcode;
                address.province = province;
                address.city = city;
                address.district = district;
            }
            return order;
        }

        /// <summary>
        /// 京东SOP发货
        /// </summary>
        /// <param name="JDID"></param>
        private void JDSendOut(string jdid)
        {
            try
            {
                HttpWebResponse response = _px.GetResource(

                  string.Format("http://order.shop.360buy.com/order/orderLbp_sConfirmOut.action?oq.id={0}&oq.cky2=10&oq.packNum=1&oq.sendType=1&wlNameId=0", jdid)

                  );

                TextReader tr = new StreamReader(response.GetResponseStream(), _enc);
                string message = tr.ReadToEnd();
            }
            catch
            {
            }

        }

        #endregion



        #region 京东SOP获取退換货訂單
        /// <summary>
        /// 京东SOP更新退換貨
        /// </summary>
        private void JDGetRefundOrder()
        {
            myBrowser = new WebBrowser();
            CheckLogin("https://passport.360buy.com/new/login.aspx");
            string url = "http://afs.shop.360buy.com/after/afterAction_returnList.action?page={0}";
            string listResp = GetHtml(string.Format(url, 1));
            Match match = pagePattern.Match(listResp);
            if (match.Success)
            {
                int maxPage = int.Parse(match.Groups[1].Value);

                for (int page = 1; page <= maxPage; page++)
                {
                    listResp = GetHtml(string.Format(url, page));
                    Match refundListM = refundPattern.Match(listResp);
                    if (refundListM.Success)
                    {
                        string orderListCgget = refundListM.Groups[1].Value.Trim();
                        Match m_1 = refundinfoPattern.Match(orderListCgget);
                        while (m_1.Success)
                        {
                            string dealcode = m_1.Groups[1].Value;
                            string itemName = m_1.Groups[5].Value;
                            string itemID = m_1.Groups[4].Value;
                            string skun = GetSkunOld(itemName, itemID);
                            if (skun.Length != 15)
                            {
                                m_1 = m_1.NextMatch();
                                continue;
                            }
                            string quantityStr = m_1.Groups[6].Value;
                            string price = m_1.Groups[7].Value;
                            string itemPrice = m_1.Groups[8].Value;
                            m_1 = m_1.NextMatch();
                            UMOrderBLL.Instance.RefundToData(JDSOPSetting.UNION_MALL_ID_Fater, dealcode, 0, quantityStr, skun, price, "", itemPrice);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 京东SOP获取退換貨
        /// </summary>
        public void GetReturnOrder()
        {
            // Pages through the vendor return-order list 10 at a time. For every returned item,
            // its order_id and attachment_code are recorded with
            // es_office_order_InsertJDExchangeFollow.
            string conn = Tools.tiger13eshopconn;
            string method = "jingdong.vc.return.order.list.page.get";
            string returnfield = "return_item_list";
            string pageindex = "1";
            string pagesize = "10";


            string preString = "{\"pageIndex\":\"" + pageindex + "\",\"pageSize\":\"" + pagesize + "\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);

            string output = string.Empty;
            api.invokeApi(url, ref output);

            int pagecount = 0;

            if (!output.Contains("error_response"))
            {
                JObject root = (JObject)JObject.Parse(output)["jingdong_vc_return_order_list_page_get_response"]["roResultDto"];
                // pagecount is totalCount / 10 + 1, so 25 gives 3 pages and 30 gives 4 with the
                // last one empty. Page 1 is requested again inside the loop.
                pagecount = int.Parse(Tools.Instance.Analysis(root["totalCount"].ToString())) / 10 + 1;


                for (int k = 0; k < pagecount; k++)
                {
                    pageindex = (k+1).ToString();
                    preString = "{\"pageIndex\":\"" + pageindex + "\",\"pageSize\":\"" + pagesize + "\"}";
                    url = api.GetUrlApi2(method, preString);

                    output = string.Empty;
                    api.invokeApi(url, ref output);
                    // A page with an error reply is skipped, and paging continues.
                    if (!output.Contains("error_response"))
                    {
                        root = (JObject)JObject.Parse(output)["jingdong_vc_return_order_list_page_get_response"]["roResultDto"];
                        JArray result = (JArray)root["result"];
                        for (int i = 0; i < result.Count; i++)
                        {
                            // return_item_list is serialized back to text and parsed again as a
                            // JArray.
                            JArray returnitemlist = JArray.Parse((result[i]["return_item_list"]).ToString());
                            for (int j = 0; j < returnitemlist.Count; j++)
                            {
                                string orderid = Tools.Instance.Analysis((string)returnitemlist[j]["order_id"]);
                                string orderx = Tools.Instance.Analysis((string)returnitemlist[j]["attachment_code"]);
                                DataSet ds = Tiger.Common.DBClient.GetDBData("es_office_order_InsertJDExchangeFollow '" + SqlText(orderid) + "','" + SqlText(orderx) + "'", conn);
                            }
                        }
                    }
                }
            }


        }

        #endregion

        #region 京东SOP更新京东退換貨
        /// <summary>
        /// 获取退换货列表
        /// </summary>
        /// <returns></returns>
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
            HttpWebResponse response = _px.GetResource(url);
            Stream stm = response.GetResponseStream();

            TextReader tr = new StreamReader(stm, _enc);
            StringBuilder orderList = new StringBuilder();
            string line;
            do
            {
                line = tr.ReadLine();
                if (line != null)
                    orderList.Append(line.Trim());


            } while (line != null);
            stm.Close();
            return orderList.ToString();
        }
        #endregion


        /// <summary>
        /// 京东SOP读取订单状态
        /// </summary>
        /// <param name="orderstring"></param>
        private void GetOrderStat(string orderstring)
        {
            // Reads order status by scraping the seller back office in the shared WebBrowser,
            // logging in on first use. orderstring is a 16-character user key, '_' and the
            // marketplace order id: for a key K, "K_123" gives usr K and orderid 123.
            if (myBrowser == null)
            {
                myBrowser = new WebBrowser();
                CheckLogin("https://passport.360buy.com/new/login.aspx");
            }
            string usr = orderstring.Substring(0, 16);
            string orderid = orderstring.Replace(usr + "_", "");
            string listResp = GetHtml("http://order.shop.360buy.com/order/sLbp_allList.action?oq.id=" + orderid);
            // Group 6 of orderinfoPattern holds the status text of the list row.
            Match match = orderinfoPattern.Match(listResp);
            if (match.Success)
            {
                string stat = match.Groups[6].Value;
                bool check = true;
                string time = string.Empty;
                string desc = string.Empty;
                // Deleted, COD-returned, self-pickup-returned, pickup-in-transit and locked orders
                // are saved with their list status, and the detail page is not opened.
                if (!stat.Contains("删除") && !stat.Contains("货到付款退货") && !stat.Contains("自提退货") && !stat.Contains("自提途中") && !stat.Contains("锁定"))
                {
                    string detail = GetHtml("http://order.shop.360buy.com/order/order_orderInfoPage.action?orderId=" + orderid);

                    Match completematch = statcompletePattern.Match(detail);
                    // A finished order with a completion entry takes its date and time from that
                    // entry.
                    if (completematch.Success && stat.Contains("完成"))
                    {
                        time = completematch.Groups[1].Value.Trim() + " " + completematch.Groups[2].Value.Trim();
                    }
                    else
                    {
                        // Otherwise the tracking rows in the detail page's status table are
                        // scanned in order.
                        Match matchstat = orderstatPattern.Match(detail);
                        if (matchstat.Success)
                        {
                            string status = matchstat.Groups[1].Value.Trim();
                            for (Match m = statdetailPattern.Match(status); m.Success; m = m.NextMatch())
                            {
                                time = m.Groups[1].Value;
                                desc = m.Groups[2].Value;
                                // The first row whose description reports a signature or delivery,
                                // and not the not-delivered text, while the list status is shipped
                                // or finished, is saved as signed for with that row's time.
                                if ((stat.Contains("等待确认收货") || stat.Contains("完成") || stat.Contains("收款确认(服务完成)")|| stat.Contains("上门提货") || stat.Contains("等待发货")) && (desc.Contains("签收人")||desc.Contains("配送成功") || desc.Contains("妥投") || desc.Contains("已完成配送") || desc.Contains("已完成自提")|| desc.Contains("移动POS信息反馈:派送运单支付,现金支付")) && !desc.Contains("未妥投"))
                                {
                                    UMOrderBLL.Instance.SaveMallOrderStatus(usr, JDSOPSetting.UNION_MALL_ID_Fater, orderid, "已签收", time, desc);

                                    check = false;
                                    break;
                                }
                            }

                        }
                    }
                }

                // check stays true unless a signed-for status was saved, so each call saves
                // exactly one status. time and desc then hold the last tracking row read, or the
                // completion time.
                if (check)
                    UMOrderBLL.Instance.SaveMallOrderStatus(usr, JDSOPSetting.UNION_MALL_ID_Fater, orderid, stat, time, desc);
            }
        }
        #region 京东SOP检查登录状态
        /// <summary>
        /// 京东SOP检查登录状态
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool CheckLogin(string url)
        {
            // Navigates the shared browser to url and pumps messages until loading completes. On
            // the login page it fills the login form, submits, waits two seconds plus the reload,
            // and reports success only if the title changed. Any other page returns true
            // immediately.
            bool check = false;
            // The extra header asks for an uncached copy, so status pages are fetched fresh.
            myBrowser.Navigate(url, String.Empty, null, "pragma: no-cache");
            while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                Application.DoEvents();
            }
            // Login is detected only by the page title matching the login page's title.
            if (myBrowser.DocumentTitle == "登录京东商城")
            {
                HtmlElement element = myBrowser.Document.GetElementById("loginname");
                // Without a loginname field on the login page, check stays false.
                if (element != null)
                {
                    element.InnerText = "jd_shopuser";
                    element = myBrowser.Document.GetElementById("loginpwd");
                    element.InnerText = "YOUR_PASSWORD";
                    element = myBrowser.Document.GetElementById("loginsubmit");
                    element.InvokeMember("Click");
                    int delay = 2;
                    DateTime pausetime = DateTime.Now.AddSeconds(delay);
                    while (DateTime.Now.Ticks <= pausetime.Ticks)
                    {
                        Application.DoEvents();
                    }
                    while (myBrowser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }
                    if (myBrowser.DocumentTitle == "登录京东商城")
                    {
                        check = false;
                    }
                    else
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
            return check;
        }
        #endregion

        #region 京东SOP获取文档网页内容
        /// <summary>
        /// 京东SOP获取文档网页内容
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string GetHtml(string url)
        {
            // Reads the page CheckLogin has just loaded, decoding it as GB2312. Newlines, &nbsp;
            // and doubled spaces are stripped so the single-line regex fields can match. Returns
            // empty when login fails.
            string html = string.Empty;
            if (CheckLogin(url))
            {
                StreamReader sr = new StreamReader(myBrowser.DocumentStream, Encoding.GetEncoding("gb2312"));
                html = sr.ReadToEnd().Replace("\n", "").Replace("\r", "").Replace("&nbsp;", "").Replace("  ", "").Replace(" <", "<");
            }

            return html;
        }
        #endregion

        #region 京东SOP发送错误邮件
        /// <summary>
        /// 京东SOP发送错误邮件
        /// </summary>
        /// <param name="outputJson"></param>
        private void SendMail(string outputJson)
        {
            // Expects a reply containing error_response, and any other text throws here. The
            // zh_desc text is logged at level F and mailed to roles under UNION_MALL_ID, whereas
            // the other mails use UNION_MALL_ID_Fater.
            JObject jaError = (JObject)JObject.Parse(outputJson)["error_response"];
            Log("JDSOP下载订单出错:" + Tools.Instance.Analysis((jaError["zh_desc"]).ToString()), "F");

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<span>JDSOP下载订单出错:" + Tools.Instance.Analysis((jaError["zh_desc"]).ToString()));
            sb.AppendLine("</span>");
            sb.AppendLine("</br>");
            sb.AppendLine("操作人: " + Environment.UserName);
            sb.AppendLine("</br>");
            sb.AppendLine("操作机号: " + Environment.MachineName);


            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID, "C"), "JDSOP拉单出错", sb.ToString());


        }
        #endregion

        #region 京东SOP获取AccessToken

        /// <summary>
        /// 获取Token的Url
        /// </summary>
        /// <returns></returns>
        private string GetAccess_TokenUrl()
        {


            string client_id = JDSOPSetting.token;
            string client_secret = JDSOPSetting.client_secret;
            string client_id_1 = JDSOPSetting.client_id;
            string password_token = JDSOPAPI.GetMD5("YOUR_PASSWORD");
           
            string url = "http://auth.360buy.com/oauth/token?grant_type=password&client_id="+ client_id_1 + "&client_secret=" + client_secret + "&username=jd_shopuser&password=" + password_token + "&scope=read";

            
            return url;
        }

        #endregion


        /// <summary>
        /// 京东SOP获取订单的快递是否代收款和快递公司
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetOrderExpress(string code)
        {
            // Returns the waybill number from one order.get call with no retries, or an empty
            // string when the reply code is not 0.
            string neweo = "";
            string method = JDSOPSetting.Mothed.Order.Name;
            string orderfield = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price,order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time,order_end_time,consignee_info,item_info_list,coupon_detail_list,waybill,";
            string preString = "{\"optional_fields\":\"" + orderfield + "\",\"order_id\":\"" + code + "\"}";
            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);

            string output = string.Empty;
            api.invokeApi(url, ref output);

            JObject result = (JObject)JObject.Parse(output)["order_get_response"];

            if (Tools.Instance.Analysis((result["code"]).ToString()) == "0")
            {
                neweo = Tools.Instance.Analysis((result["order"]["orderInfo"]["waybill"]).ToString());
            }

            return neweo;
           
        }

        /// <summary>
        /// 京东SOP快递公司转换
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="cod"></param>
        /// <returns></returns>
        public string GetExpressCodeJDSOP(string ID, bool cod)
        {
            // Maps a marketplace logistics id to a local carrier code. For 467, 465 and 2087 the
            // COD flag picks the COD variant (SCE, COD and JCE). Unlisted ids give an empty
            // string.
            string expresscode = "";

            switch (ID)
            {
                case "1327": expresscode = "YDA"; break;

                case "467":
                    if (cod)
                        expresscode = "SCE";
                    else
                        expresscode = "SFE";
                    break;
                case "465": if (cod)
                        expresscode = "COD";
                    else
                        expresscode = "EMS"; break;
                case "2170": expresscode = "CHP"; break;

                case "1274": expresscode = "EYB"; break;

                case "2087": if (cod)
                        expresscode = "JCE";
                    else
                        expresscode = "JDE"; break;

                case "470": expresscode = "STO"; break;
                case "463": expresscode = "YTO"; break;

            }

            return expresscode;
        }

        /// <summary>
        /// 京东SOP下载差异订单主程序
        /// </summary>
        public void genJDDifforderMain()
        {
            // Runs genJDDifforder for each id from jd_getDiffOrder and adds up the returned
            // differences.
            string sql = "jd_getDiffOrder";
            DataTable orderdata = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];
            decimal total;
            total = decimal.Zero;
            for (int i = 0; i < orderdata.Rows.Count; i++)
            {
                string crefe = orderdata.Rows[i]["oitxnt"].ToString();
                decimal _result = genJDDifforder(crefe);
                total += _result;
            }
        }

        /// <summary>
        /// 京东SOP下載差異訂單
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public decimal genJDDifforder(string orderid)
        {
            // Rebuilds an order that has a price difference. jd_loadorder returns the return order
            // number and marketplace id in table 0 and the difference in table 1. A new local
            // order tagged OLDOD, RETUN and WAITP is created from fresh marketplace data, and two
            // sales dated yesterday are then posted.
            string sql = "jd_loadorder '" + SqlText(orderid) + "'";
             DataSet ds = DBClient.GetDBData(sql, Tools.tiger13eshopconn);
             DataTable returndata = ds.Tables[0];
             DataTable diffdata = ds.Tables[1];
             string ret_order = returndata.Rows[0]["rtordr"].ToString();
             string crecefe = returndata.Rows[0]["oivalu"].ToString();
             decimal diff = Convert.ToDecimal(diffdata.Rows[0]["oidiff"].ToString());
             // This path does not check whether the marketplace id already has a local order.
             // Every successful call creates a new one.
             Order neworder = DownLoadOrderDetail(crecefe);
             string ascorderid = string.Empty;
             if (neworder.genOrderError.Contains("SKUERROR"))
             {
                 Log("JDSOP下载订单 SKU出错 订单号:" + neworder.deal_code, "F");
                 StringBuilder sb = new StringBuilder();
                 sb.AppendLine("<span>JDSOP拉单出错:" + neworder.genOrderError.Replace("SKUERROR", ""));
                 sb.AppendLine("</br>");
                 sb.AppendLine("京东订单号:" + neworder.deal_code);
                 sb.AppendLine("</br>");
                 sb.AppendLine("订单详细:" + neworder.Remark);
                 sb.AppendLine("</span>");

                 Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sb.ToString());

             }
             else if (neworder.genOrderError.Contains("拉单金额出错"))
             {
                 Log("JDSOP下载订单 订单金额出错 订单号:" + neworder.deal_code, "F");
                 StringBuilder sb = new StringBuilder();
                 sb.AppendLine("<span>JDSOP拉单出错:" + neworder.genOrderError);
                 sb.AppendLine("</br>");
                 sb.AppendLine("京东订单号:" + neworder.deal_code);
                 sb.AppendLine("</br>");
                 sb.AppendLine("订单详细:" + neworder.Remark);
                 sb.AppendLine("</span>");

                 Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sb.ToString());

             }
             else
             {

                 if (string.IsNullOrEmpty(neworder.genOrderError) && neworder.item_list.Count > 0)
                 {
                     ascorderid = OrderManager.Instance.GenNewUnionMallOrderID();
                     Log("JDSOP拉单开始:" + ascorderid + ":" + neworder.deal_code);


                     Debug.Print(ascorderid);
                     MyController.SaveOrder(neworder, ascorderid, JDSOPSetting.UNION_MALL_ID);
                     OrderManager.Instance.SaveOrderPropertye(ascorderid, "SFROM", JDSOPSetting.UNION_MALL_ID);

                     OrderManager.Instance.SaveOrderPropertye(ascorderid, "OLDOD", orderid);
                     OrderManager.Instance.SaveOrderPropertye(ascorderid, "RETUN", ret_order);
                     OrderManager.Instance.SaveOrderPropertye(ascorderid, "WAITP", "Y");

                     if (neworder.IsCod)
                     {
                         OrderManager.Instance.SaveOrderPropertye(ascorderid, "ORCOD", "Y");
                         OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                     }

                     if (neworder.storeorder)
                     {
                         OrderManager.Instance.SaveOrderPropertye(ascorderid, "HBACK", "Y");
                         OrderManager.Instance.SaveOrderPropertye(ascorderid, "JDWAR", neworder.storename);
                         OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东仓发货订单，暂时不出货。", "系统拉单", "Y");

                     }

                      
                    if(!string.IsNullOrEmpty(neworder.ParentOrderID.Trim()))
                     {
                         OrderManager.Instance.SaveOrderPropertye(ascorderid, "PARID", neworder.ParentOrderID);
                         OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "订单父订单号:" + neworder.ParentOrderID, "系统拉单", "Y");

                    }

                     Log("JDSOP拉单完成:" + ascorderid + ":" + neworder.deal_code);

                 }
                 else
                 {
                     Log("JDSOP调用API失败错误信息：" + neworder.deal_code + ":" + neworder.genOrderError, "F");
                 }

                 // COD marking repeats after either branch. ORCOD is read first, so the property
                 // and the log line are written only once.
                 if (neworder.IsCod)
                 {
                     ascorderid = OrderManager.Instance.GetGenedOrderID(JDSOPSetting.UNION_MALL_ID_Fater, neworder.deal_code);
                     //先檢查訂單是否已經寫入屬性中
                     string cod = UMOrderBLL.Instance.GetOrderProperty(ascorderid, "ORCOD");
                     if (string.IsNullOrEmpty(cod))
                     {
                         OrderManager.Instance.SaveOrderPropertye(ascorderid, "ORCOD", "Y");
                         OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                     }
                 }

             }

             // If no new order was created, the difference is returned and no sales are posted.
             if (string.IsNullOrEmpty(ascorderid))
                 return diff;
             string sqlupdate = "finishDiffOrder '{0}','{1}'";
             // finishDiffOrder receives the old and new ids and returns the old lines to reverse.
             DataTable diffordered = DBClient.GetDBData(string.Format(sqlupdate, SqlText(orderid), SqlText(ascorderid)), Tools.tiger13eshopconn).Tables[0];

             Order order = new Order();
             order.pay_time = DateTime.Now.AddDays(-1).Date.ToString();
             order.shop = "CID08";
             order.crid = "999";
             order.employee = "staffuser";
             List<OrderItem> neworderitem = new List<OrderItem>();
             for (int i = 0; i < diffordered.Rows.Count; i++)
             {
                 OrderItem item = new OrderItem();
                 item.skun = diffordered.Rows[i]["odskun"].ToString();
                 item.item_Count = Convert.ToInt32(diffordered.Rows[i]["odquty"].ToString());
                 // Line amounts are negated, not divided by quantity: an odamnt of 120 becomes
                 // -120, and totalCash is the sum of these values.
                 item.item_RetailPrice = decimal.Zero - Convert.ToDecimal(diffordered.Rows[i]["odamnt"].ToString());
                 neworderitem.Add(item);
             }
             order.item_list = neworderitem;
             order.totalCash = decimal.Zero;
             foreach (OrderItem oi in neworderitem)
             {
                 order.totalCash += oi.item_RetailPrice;
             }
             order.eshopOrderID = ret_order;
             order.buyer_name = "Vjia@buyers.example";
             order.create_time = DateTime.Now.AddDays(-1).Date.ToString(); ;

             // The reversal is posted under the return order number with crid 999. The new order
             // follows under its own id with crid 888.
             MyController.SaveSaleTransection(order, ret_order);
             // GenCrctdr runs for yesterday's date with the same shop and crid as the sale just
             // saved.
             SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Now.AddDays(-1).Date, "CID08", "999");
             neworder.buyer_name = "Vjia@buyers.example"; ;
             neworder.shop = "CID08";
             neworder.crid = "888";
             neworder.employee = "staffuser";
             neworder.pay_time = DateTime.Now.AddDays(-1).Date.ToString(); ;
             neworder.create_time = DateTime.Now.AddDays(-1).Date.ToString(); ;

             MyController.SaveSaleTransection(neworder, ascorderid);
             SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Now.AddDays(-1).Date, "CID08", "888");
            return diff;
        }

        public void DoPostOrders()
        {
            // Posts a sale for each new order id in tmp_jdorder7 that does not yet appear in
            // esodps.
            string sql = "SELECT nwordn FROM tmp_jdorder7 WHERE nwordn NOT IN (SELECT psordn FROM dbo.esodps )";
            DataSet ds = DBClient.GetDBData(sql, Tools.tiger13eshopconn);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string ordn = dr["nwordn"].ToString();
                posorder(ordn);
            }
        }

        public void posorder(string orderid)
        {
            // Builds a sale dated yesterday from the order lines in esordd, using the fixed shop,
            // crid 888 and a fixed employee.
            string sql = "SELECT * FROM dbo.esordd WHERE odtxnt = '{0}'";
            DataSet retds = DBClient.GetDBData(string.Format(sql, SqlText(orderid)), Tools.tiger13eshopconn);
            DataTable retorder = retds.Tables[0];
            Order order = new Order();
            order.pay_time = DateTime.Now.AddDays(-1).Date.ToString(); ;
            order.shop = "CID08";
            order.crid = "888";
            order.employee = "staffuser";
            List<OrderItem> neworderitem = new List<OrderItem>();
            for (int i = 0; i < retorder.Rows.Count; i++)
            {
                OrderItem item = new OrderItem();
                item.skun = retorder.Rows[i]["odskun"].ToString();
                item.item_Count = Convert.ToInt32(retorder.Rows[i]["odquty"].ToString());
                // odamnt is a line total, so it is divided by quantity to get the unit price. For
                // example, 90 for 3 gives 30.
                item.item_RetailPrice = Convert.ToDecimal(retorder.Rows[i]["odamnt"].ToString()) / item.item_Count;
                neworderitem.Add(item);
            }
            order.item_list = neworderitem;
            order.totalCash = decimal.Zero;
            foreach (OrderItem oi in neworderitem)
            {
                // Multiplying back by the count restores each line amount: 30 × 3 = 90.
                order.totalCash += oi.item_RetailPrice * oi.item_Count;
            }
            order.eshopOrderID = orderid;
            order.buyer_name = "Vjia@buyers.example";
            order.create_time = DateTime.Now.AddDays(-1).Date.ToString(); ;

            MyController.SaveSaleTransection(order, orderid);
            SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Now.AddDays(-1).Date, "CID08", "888");
        }

        public void downloaddiffneworderMain()
        {
            // Picks the work rows that have no new order yet. downloaddiffneworder fills nwordn,
            // which removes a row from this list.
            string sql = "SELECT oivalu FROM  tmp_jdorder7 WHERE nwordn = ''";
            DataSet result = DBClient.GetDBData(sql, Tools.tiger13eshopconn);
            foreach (DataRow dr in result.Tables[0].Rows)
            {
                string CREFE = dr["oivalu"].ToString();
                downloaddiffneworder(CREFE);
            }
        }

        public void downloaddiffneworder(string CREFE)
        {
            // Loads the work row for one marketplace id, holding the old local order (oitxnt) and
            // the return order number (rtordr).
            string sql = "SELECT * FROM tmp_jdorder7 WHERE oivalu = '" + SqlText(CREFE) + "'";

            string sqlupdate = "";
            DataSet result = DBClient.GetDBData(sql, Tools.tiger13eshopconn);

            string orderid = result.Tables[0].Rows[0]["oitxnt"].ToString();
            string ret_order = result.Tables[0].Rows[0]["rtordr"].ToString();

            // The marketplace order is downloaded again with DownLoadOrderDetail.
            Order neworder = DownLoadOrderDetail(CREFE);
            string ascorderid = ""; ;
            if (neworder.genOrderError.Contains("SKUERROR"))
            {
                Log("JDSOP下载订单 SKU出错 订单号:" + neworder.deal_code, "F");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>JDSOP拉单出错:" + neworder.genOrderError.Replace("SKUERROR", ""));
                sb.AppendLine("</br>");
                sb.AppendLine("京东订单号:" + neworder.deal_code);
                sb.AppendLine("</br>");
                sb.AppendLine("订单详细:" + neworder.Remark);
                sb.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sb.ToString());

                
            }
            else if (neworder.genOrderError.Contains("拉单金额出错"))
            {
                Log("JDSOP下载订单 订单金额出错 订单号:" + neworder.deal_code, "F");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>JDSOP拉单出错:" + neworder.genOrderError);
                sb.AppendLine("</br>");
                sb.AppendLine("京东订单号:" + neworder.deal_code);
                sb.AppendLine("</br>");
                sb.AppendLine("订单详细:" + neworder.Remark);
                sb.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID_Fater, "C"), "JDSOP拉单出错", sb.ToString());

              
            }
            else
            {

                if (string.IsNullOrEmpty(neworder.genOrderError) && neworder.item_list.Count > 0)
                {
                    ascorderid = OrderManager.Instance.GenNewUnionMallOrderID();
                    Log("JDSOP拉单开始:" + ascorderid + ":" + neworder.deal_code);


                    Debug.Print(ascorderid);
                    MyController.SaveOrder(neworder, ascorderid, JDSOPSetting.UNION_MALL_ID);
                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "SFROM", JDSOPSetting.UNION_MALL_ID);

                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "OLDOD", orderid);
                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "RETUN", ret_order);
                    OrderManager.Instance.SaveOrderPropertye(ascorderid, "WAITP", "Y");

                    if (neworder.IsCod)
                    {
                        OrderManager.Instance.SaveOrderPropertye(ascorderid, "ORCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                    }

                    if (neworder.storeorder)
                    {
                        OrderManager.Instance.SaveOrderPropertye(ascorderid, "HBACK", "Y");

                        OrderManager.Instance.SaveOrderPropertye(ascorderid, "JDWAR", neworder.storename);
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东仓发货订单，暂时不出货。", "系统拉单", "Y");
                    }


                    if (!string.IsNullOrEmpty(neworder.ParentOrderID.Trim()))
                    {
                        OrderManager.Instance.SaveOrderPropertye(ascorderid, "PARID", neworder.ParentOrderID);
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "订单父订单号:" + neworder.ParentOrderID, "系统拉单", "Y");

                    }
                    Log("JDSOP拉单完成:" + ascorderid + ":" + neworder.deal_code);

                }
                else
                {
                    Log("JDSOP调用API失败错误信息：" + neworder.deal_code + ":" + neworder.genOrderError, "F");
                }

                if (neworder.IsCod)
                {
                    ascorderid = OrderManager.Instance.GetGenedOrderID(JDSOPSetting.UNION_MALL_ID_Fater, neworder.deal_code);
                    //先檢查訂單是否已經寫入屬性中
                    string cod = UMOrderBLL.Instance.GetOrderProperty(ascorderid, "ORCOD");
                    if (string.IsNullOrEmpty(cod))
                    {
                        OrderManager.Instance.SaveOrderPropertye(ascorderid, "ORCOD", "Y");
                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", ascorderid, "京东SOP货到付款订单,请使用专用打印机", "系统拉单", "Y");
                    }
                }

            }

            // Nothing is written back unless a new order was created.
            if (string.IsNullOrEmpty(ascorderid))
                return;
            // The new order's header is set to status Y, and the work row's nwordn is filled only
            // while it is still empty. This makes the row a candidate for DoPostOrders.
            sqlupdate = "UPDATE dbo.esordh SET ohstat = 'Y' WHERE ohtxnt = '" + SqlText(ascorderid) + "'";
            string sqlupdate2 = "UPDATE tmp_jdorder7 SET nwordn = '" + SqlText(ascorderid) + "' WHERE oivalu = '" + SqlText(CREFE) + "' AND nwordn = ''";
            DBClient.NonQuery(sqlupdate, Tools.tiger13eshopconn);
            DBClient.NonQuery(sqlupdate2, Tools.tiger13eshopconn);

            neworder.buyer_name = "Vjia@buyers.example"; ;
            neworder.shop = "CID08";
            neworder.crid = "888";
            neworder.employee = "staffuser";
            neworder.pay_time = DateTime.Now.AddDays(-1).Date.ToString(); ;
            neworder.create_time = DateTime.Now.AddDays(-1).Date.ToString(); ;

            // The new order is posted as a sale dated yesterday with crid 888, followed by
            // GenCrctdr for that date.
            MyController.SaveSaleTransection(neworder, ascorderid);
            SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Now.AddDays(-1).Date, "CID08", "888");
        }

        #region 京东SOP读取运费

        /// <summary>
        /// 京东SOP获取订单运费
        /// </summary>
        /// <param name="dealcode"></param>
        /// <returns></returns>
        public string DownLoadOrderFreight(string dealcode)
        {
            // Returns the freight text from one print-data call, with no retries and no check for
            // an error reply.
            Order order = new Order();
            string order_id = dealcode;
            order.deal_code = dealcode;

            string method = "360buy.order.print.data.get";
            string preString = "{\"order_id\":\"" + order_id + "\"}";


            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, preString);

            string output = string.Empty;
            api.invokeApi(url, ref output);

            JObject result = JObject.Parse(output);
            JObject root = (JObject)((JObject)result["order_printdata_response"])["order_printdata"];
            string freight = root["freight"].ToString();
            return freight;
        }
        #endregion

        /// <summary>
        /// SQL 字符串值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted T-SQL literal: a'b
            // becomes a''b. null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        private SimpleProxy _px = null;
        private Encoding _enc = Encoding.GetEncoding(936);
        private Regex waitoutPattern = new Regex("<!-- Table 页区域 - 列表显示区域 start -->(.*?)<!-- Table 页区域 - 列表显示区域 end -->");
        /// <summary>
        /// Matches one order row of the flattened back-office list page. GetOrderStat reads group 6
        /// as the status.
        /// </summary>
        private Regex orderinfoPattern = new Regex("<tr .*?><td.*?><p>(.*?)</p></td><td.*?><p.*?><a.*?>(.*?)<font.*?>.*?</font></a></p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p><span>(.*?)</span></p></td><td><p><span>.*?<br/></span></p></td><td><p>.*?</p></td><td><p><span>(.*?)</span></p></td><td.*?><p>(.*?)</p></td></tr>");
        private Regex orderdetailPattern = new Regex("<div class=.m. id=.orderinfo.>(.+?订单支付金额：.+?)</div>");
        private Regex usernamePattern = new Regex("<li>收&nbsp;货&nbsp;人：(.+?)</li>");
        private Regex addressPattern = new Regex("<li>地&nbsp;&nbsp;&nbsp;&nbsp;址：(.+?)</li>");
        private Regex itemStrPattern = new Regex("<dt>商品清单</dt>(.+?)</dd>");
        private Regex orderRemarkPattern = new Regex("<dt>备注</dt><dd><ul><li>(.+?)</li></ul></dd>");
        private Regex orderRemarkPattern1 = new Regex("<dt>备注</dt><dd>(.+?)</dd>");
        private Regex itemDetailPattern = new Regex("<tr><td>(.+?)</td><td><div.+?><a.+?>(.+?)</a></div></td><td><span.+?>￥(.+?)</span></td><td><span.+?>￥(.+?)</span></td><td>(.+?)</td><td>(.+?)</td><td>.+?</td></tr>");
        private Regex pagePattern = new Regex("共(\\d{1,4})页");
        /// <summary>
        /// Captures the text between the repair-number label and the first '#'.
        /// </summary>
        private Regex repairPattern = new Regex("返修号：(.*?)#.*?#");
        /// <summary>
        /// The exchange remark patterns: group 1 is the service number up to the first '#', and
        /// group 2 is the original order number after its label, up to the end of the text.
        /// </summary>
        private Regex repairJava = new Regex("返修号(.*?)#.*?#原订单号:(.*)");
        private Regex repairJava1 = new Regex("售后返修换新服务单号(.*?)#.*?#原订单号:(.*)");
        private Regex repairJava3 = new Regex("服务单号：(.*?)#.*?#原订单号:(.*)");
        /// <summary>
        /// Two alternatives for item names, each capturing the first 8-digit run after its prefix.
        /// GetSkun and GetSkunStyleID take whichever group matched.
        /// </summary>
        private Regex skunPattern = new Regex("Selbevo/.+?(\\d{8})|佐丹奴.+?(\\d{8})");
        private Regex colorPattern = new Regex("Selbevo/.+?\\d{8}(.*)|佐丹奴.+?\\d{8}(.*)");
        private Regex refundPattern = new Regex("<div class=\"tbl_box2\">(.*?)</table></div>");
        private Regex refundinfoPattern = new Regex("<tr><td><p>(.*?)</p></td><td><p>(.+?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p.*?>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td><td><p>(.*?)</p></td></tr>");
        private Regex orderTotalPattern = new Regex("<ul><li><span>商品总金额：</span>￥(.+?)</li><li><span>.+?运费：</span>￥(.+?)</li><li><span>.+?优惠：</span>￥(.+?)</li><li><span>.+?余额：</span>￥(.+?)</li>.+?</ul><span class=.clr.>ad</span>.*?<div.+?>订单支付金额：<span.+?><b>￥(.+?)</b></span>");
        /// <summary>
        /// Captures the body of the status tracking table on the order detail page.
        /// </summary>
        private Regex orderstatPattern = new Regex("<div class=\"mc tabcon\"><table.*?><tbody>(.*?)</tbody></table>");
        /// <summary>
        /// One tracking row: group 1 is the time and group 2 the description.
        /// </summary>
        private Regex statdetailPattern = new Regex("<tr><td>([^<>]*?)</td><td>(.*?)</td><td>[^<>]*?</td></tr>");
        /// <summary>
        /// The completion entry: group 1 is the date and group 2 the time, which GetOrderStat joins
        /// with a space.
        /// </summary>
        private Regex statcompletePattern = new Regex("<li class=\"tx2\">完成</li><li class=\"tx3\">(.*?)<br ->(.*?)</li>");
        private Regex orderCreateTime = new Regex("<input id=\"orderdatesubmit\" value=\"(.*?)\" type=\"hidden\" />");
    }
}
