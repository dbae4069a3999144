/*
 * Pulls sales records for the mall configured in VelreTraSetting from a partner web site, turns
 * them into shop orders and saves them through OrderController. It also handles month-end
 * reconciliation, spreadsheet adjustments, automatic restocking and delivery confirmation. Login
 * creates the HTTP proxy that both GetHtml overloads reuse, so it must run before any page is
 * fetched. The download methods scrape HTML tables with regexes and group rows into Order objects
 * by deal code, capping each order at 200 lines. Download, monthend and AdjustOrder then skip
 * orders that already have a generated id, save the rest and call GenCrctdr per pay date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;

namespace UnionMallSync.VelreTra
{
    /// <summary>
    /// Implements ISyncOrder through Download, Completed and Cancel. The other public methods
    /// (monthend, AdjustOrder, DownloadStockOrder, SendGood) are separate entry points. Instance
    /// fields hold the web session and search keys between calls, so one instance should run one
    /// job at a time.
    /// </summary>
    public class VelreTraOrder:Handler,ISyncOrder
    {
        /// <summary>
        /// Created by Login and reused by every GetHtml call. It is null until Login has run once,
        /// so any fetch before Login throws inside GetHtml's retry loop and an empty page is
        /// returned.
        /// </summary>
        private Tiger.Web.SimpleProxy _px=null;
        /// <summary>
        /// Passed to the proxy for the login and filter posts. Pages are read back with a plain
        /// StreamReader in GetHtml, which does not use this encoding.
        /// </summary>
        private Encoding _enc = System.Text.Encoding.GetEncoding("GB2312");
        //输出Table
        private System.Text.RegularExpressions.Regex mytablePattern = new System.Text.RegularExpressions.Regex("<table class=\"mytable\".*?>(.*?)</table>");
        /// <summary>
        /// Used only by DownLoadOrder on the summary table. Group 2 is the bold count cell, where
        /// "0" means the row is skipped. Group 7 is the relative link to the detail page, which is
        /// appended to the admin host. The patterns have no Singleline option, which works only
        /// because GetHtml joins all lines without newlines.
        /// </summary>
        private System.Text.RegularExpressions.Regex mytrtdPattern = new System.Text.RegularExpressions.Regex("<tr><td>(.*?)</td><td><font.*?><b>(.*?)</b></font></td><td>(.*?)</td><td><font.*?><b>(.*?)</b></font></td><td>(.*?)</td><td>(.*?)</td><td>\\[<a href=\"(.*?)\" target=\"_blank\">详情</a>\\]</td></tr>");
        //订单信息
        private System.Text.RegularExpressions.Regex viewtablePattern = new System.Text.RegularExpressions.Regex("<table id=\"table_view1\".*?>(.*?)</table>");
        /// <summary>
        /// Detail-row pattern for DownLoadOrder. Group 2 is the date, 4 the style name, 6 the style
        /// code cell, 7 the size, 8 the quantity, 9 the dealing price, 10 a field passed straight
        /// to SaveMallSaleVELRETRA, 11 the original price and 12 the status that decides the
        /// quantity's sign. The commented-out cell inside the pattern must also be present in the
        /// page for a match.
        /// </summary>
        private System.Text.RegularExpressions.Regex viewtrtdPattern = new System.Text.RegularExpressions.Regex("<tr><td>(.*?)</td><td>(.*?)</td><td><a href=\"(.*?)\".*?>(.*?)</a></td><!-- <td>(.*?)</td> --><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td><font.*?>(.*?)</font></td></tr>");
        //新版
        private System.Text.RegularExpressions.Regex pagePattern = new System.Text.RegularExpressions.Regex("共(\\d+)条记录");
        /// <summary>
        /// Has no capture group, so callers read Groups[0], the whole table including its tags, and
        /// run trlistPattern over that.
        /// </summary>
        private System.Text.RegularExpressions.Regex tblistPattern = new System.Text.RegularExpressions.Regex("<table class=\"tbList\">.*?</table>");
        /// <summary>
        /// Groups used by the newer pages: 2 the link text saved as uid, 3 the style code, 4 a
        /// field saved only by the month-end run, 5 the size, 6 the quantity, 7 the dealing price,
        /// 8 a field passed to SaveMallSaleVELRETRA, 9 the original price, 10 the sale date and 11
        /// the status in the last cell.
        /// </summary>
        private System.Text.RegularExpressions.Regex trlistPattern = new System.Text.RegularExpressions.Regex("<tr><td>(.*?)</td><td><a.*?>(.*?)</a></td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td class=\"tdLastBorderNorm\">(.*?)</td></tr>");

        /// <summary>
        /// Connection strings taken from Tools. The first is used for the es_photojob_getstyle
        /// lookup and the second for union_getstyleID in the month-end run.
        /// </summary>
        private string tiger13eshopconn = Tools.tiger13eshopconn;
        private string tiger0 = Tools.tiger0;
        private VirtualWare.Controller _vController = new VirtualWare.Controller();
        /// <summary>
        /// Search key for ItemFinder. It is set to the new line's item_code just before
        /// p.item_list.Find(ItemFinder), so the predicate compares against the line being merged.
        /// </summary>
        private string itemCode;
        /// <summary>
        /// Search key for FindOrder. Every orderList.Find(FindOrder) call is preceded by assigning
        /// this from the order being looked up. A stale value would return a different order or
        /// null.
        /// </summary>
        private string findDealCode;
        private OrderController myController;
        /// <summary>
        /// Created lazily on first access and then kept for the life of this instance, so all saves
        /// in one run share one controller.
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
        public VirtualWare.Controller VController
        {
            // Host, pid and sign key are copied from VelreTraSetting on every access, so changes to
            // those settings take effect on the next call.
            get { _vController.host = VelreTraSetting.Host; _vController.pid = VelreTraSetting.Pid; _vController.sign_key = VelreTraSetting.Sign_key; return _vController; }
        }


        #region ISyncOrder 成员

        /// <summary>
        /// Runs the daily pull. It calls the time-gated restock step, clears the order cache, logs
        /// in and scrapes yesterday's sales into orders. It then saves each order not yet generated
        /// and finally mails a summary per pay date plus any collected errors. A login failure
        /// produces only the error mail.
        /// </summary>
        public void Download()
        {
            // Called on every Download, but DownloadStockOrder does real work only in its own time
            // window, so most calls return at once.
            DownloadStockOrder();//VV补货

            DateTime startime = DateTime.Now;
            string strMessage = string.Empty;
            // Cleared first so that GetGenedOrderID below sees orders saved since the last run,
            // instead of a cached state.
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            // Login must succeed before DownLoadOrderII, because GetHtml uses the proxy that Login
            // creates.
            if (Login())
            {
                Log(VelreTraSetting.UNION_MALL_ID + "拉单程序开始:");
                List<Order> orderList = DownLoadOrderII();
                //排序
                orderList.Sort(new CompareOrder());
                Log(VelreTraSetting.UNION_MALL_ID + "订单数量:" + orderList.Count);
                List<DateTime> backupDates = new List<DateTime>();
                try
                {
                    foreach (Order nOrder in orderList)
                    {
                        // Orders with an accumulated genOrderError or with no lines are not saved.
                        // Their deal code and error text go into strMessage for the error mail at
                        // the end.
                        if (string.IsNullOrEmpty(nOrder.genOrderError) && nOrder.item_list.Count > 0)
                        {
                            //订单已经存在
                            string gengedOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(VelreTraSetting.UNION_MALL_ID, nOrder.deal_code);
                            // GetGenedOrderID is non-empty when this deal code was already saved
                            // for the mall, so rerunning the same day saves nothing twice. Deal
                            // codes are built from shop, date, type and sequence, which makes them
                            // repeat between runs for the same rows.
                            if (string.IsNullOrEmpty(gengedOrderID))
                            {
                                gengedOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                                Log(VelreTraSetting.UNION_MALL_ID + "拉单开始:" + gengedOrderID + ":" + nOrder.deal_code);
                                // SaveOrder runs before SaveSaleTransection with the same
                                // generated id. The sale transaction is written only after the
                                // order itself has been stored.
                                MyController.SaveOrder(nOrder, gengedOrderID, VelreTraSetting.UNION_MALL_ID);
                                Log(VelreTraSetting.UNION_MALL_ID + "拉单完成:" + gengedOrderID + ":" + nOrder.deal_code);
                                Log(VelreTraSetting.UNION_MALL_ID + "拉销售开始:" + gengedOrderID + ":" + nOrder.deal_code);
                                MyController.SaveSaleTransection(nOrder, gengedOrderID);
                                Log(VelreTraSetting.UNION_MALL_ID + "拉销售完成:" + gengedOrderID + ":" + nOrder.deal_code);
                                //备份
                                if (!backupDates.Contains(DateTime.Parse(nOrder.pay_time).Date))
                                {
                                    // pay_time holds the date string given to GetNewOrder, so
                                    // DateTime.Parse must accept the page's date format, or the
                                    // exception ends the loop. Each distinct day is kept once for
                                    // the GenCrctdr calls in finally.
                                    backupDates.Add(DateTime.Parse(nOrder.pay_time).Date);
                                }
                            }
                        }
                        else
                        {
                            //出错信息
                            Log(VelreTraSetting.UNION_MALL_ID + "拉单错误信息：" + nOrder.deal_code + ":" + nOrder.genOrderError, "F");
                            // Error lines are joined with <br> because the message is sent as an
                            // HTML mail body after the loop.
                            strMessage += string.Format(VelreTraSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", nOrder.deal_code, nOrder.genOrderError);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception stops the remaining orders of this run. Orders saved before it
                    // stay saved, and their dates still reach the finally block.
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + "拉单错误信息", ex.Message);
                }
                finally
                {
                    // Runs even after an exception. For each collected pay date it calls GenCrctdr
                    // and then sends a completion mail, so a run covering two pay dates sends two
                    // near-identical mails.
                    foreach (DateTime backDate in backupDates)
                    {
                        //信用
                        MyController.GenCrctdr("CID07", "999", backDate);
                        TimeSpan lastestime = DateTime.Now - startime;
                        System.Text.StringBuilder strHTML = new System.Text.StringBuilder();
                        strHTML.AppendLine("<span>OKBUY拉单完成:");
                        strHTML.AppendLine("</br>");
                        // backupDates is non-empty only if at least one order was saved, so
                        // orderList has an element here. After sorting with CompareOrder, element
                        // 0 supplies the date shown.
                        strHTML.AppendLine("日期:" + orderList[0].create_time);
                        strHTML.AppendLine("</br>");
                        strHTML.AppendLine("拉单总数：" + orderList.Count.ToString());
                        strHTML.AppendLine("</br>");
                        // TimeSpan.Minutes is only the minutes component, for example 1 h 5 min
                        // shows as 5.
                        strHTML.AppendLine(" 耗时:" + lastestime.Minutes.ToString());
                        strHTML.AppendLine("</br>");
                        strHTML.AppendLine(" 开始时间：" + startime.ToString());
                        strHTML.AppendLine("</br>");
                        strHTML.AppendLine(" 结束时间：" + DateTime.Now.ToString());
                        strHTML.AppendLine("</br>");
                        strHTML.AppendLine("操作人:" + Environment.UserName);
                        strHTML.AppendLine("</br>");
                        strHTML.AppendLine("操作机号:" + Environment.MachineName);
                        strHTML.AppendLine("</br>");
                        strHTML.AppendLine("</span>");
                        //发送成功信息
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + "OKBUY拉单完成", strHTML.ToString());
                    }
                }
            }
            else
            {
                //出错信息
                Log(VelreTraSetting.UNION_MALL_ID + "拉单错误信息：登录失败", "F");
                // Assigned rather than appended, because on this branch no order errors can have
                // been collected.
                strMessage = VelreTraSetting.UNION_MALL_ID + "拉单错误信息：登录失败<br>";
            }
            //发送错误信息
            if (!string.IsNullOrEmpty(strMessage))
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + "拉单错误信息", strMessage);
            }
            Log(VelreTraSetting.UNION_MALL_ID + "拉单程序结束:");
        }

        /// <summary>
        /// Completion of a shop order is reported to the partner by SendGood, with OrderID used as
        /// the packing id.
        /// </summary>
        public void Completed(string OrderID)
        {
            //下载发货
            SendGood(OrderID);
        }

        public void Cancel(string orderid)
        {
            
        }
        #endregion

        /// <summary>
        /// Month-end run. It logs in, builds reconciliation orders for the whole previous month
        /// through DownLoadMonthEnd and saves those not yet generated. GenCrctdr is called on the
        /// first saved order of each pay date inside the loop rather than in a finally block, and
        /// only order errors collected before an exception are lost without mail.
        /// </summary>
        public void monthend()
        {
            //月结
            if (Login())
            {
                Log(VelreTraSetting.UNION_MALL_ID + "月结对单程序开始:");
                // DownLoadMonthEnd compares scraped totals with recorded sales and returns only
                // the differences. An empty list means the month already matches.
                List<Order> orderList = DownLoadMonthEnd();

                //排序
                orderList.Sort(new CompareOrder());

                Log(VelreTraSetting.UNION_MALL_ID + "订单数量:" + orderList.Count);
                List<DateTime> backupDates = new List<DateTime>();
                string strMessage = "";
                try
                {
                    foreach (Order nOrder in orderList)
                    {
                        if (string.IsNullOrEmpty(nOrder.genOrderError) && nOrder.item_list.Count > 0)
                        {
                            //订单已经存在
                            string gengedOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(VelreTraSetting.UNION_MALL_ID, nOrder.deal_code);
                            if (string.IsNullOrEmpty(gengedOrderID))
                            {
                                gengedOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                                Log(VelreTraSetting.UNION_MALL_ID + "拉月结单开始:" + gengedOrderID + ":" + nOrder.deal_code);
                                MyController.SaveOrder(nOrder, gengedOrderID, VelreTraSetting.UNION_MALL_ID);
                                Log(VelreTraSetting.UNION_MALL_ID + "拉月结单完成:" + gengedOrderID + ":" + nOrder.deal_code);

                                Log(VelreTraSetting.UNION_MALL_ID + "拉销售开始:" + gengedOrderID + ":" + nOrder.deal_code);
                                MyController.SaveSaleTransection(nOrder, gengedOrderID);
                                Log(VelreTraSetting.UNION_MALL_ID + "拉销售完成:" + gengedOrderID + ":" + nOrder.deal_code);

                                // Unlike Download, GenCrctdr runs here right after the first order
                                // of each pay date, so an exception later in the loop does not
                                // undo calls already made.
                                if (!backupDates.Contains(DateTime.Parse(nOrder.pay_time).Date))
                                {
                                    MyController.GenCrctdr("CID07", "999", DateTime.Parse(nOrder.pay_time).Date);
                                    backupDates.Add(DateTime.Parse(nOrder.pay_time).Date);
                                }
                            }

                        }
                        else
                        {
                            //出错信息
                            Log(VelreTraSetting.UNION_MALL_ID + "拉单错误信息：" + nOrder.deal_code + ":" + nOrder.genOrderError, "F");
                            strMessage += string.Format(VelreTraSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", nOrder.deal_code, nOrder.genOrderError);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The collected strMessage is not mailed in this method. Only the exception
                    // text is sent.
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + "拉单错误信息", ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens a new web session. Each call replaces _px, so pages fetched afterwards use the
        /// latest login. Any exception, including missing settings, yields false.
        /// </summary>
        private bool Login()
        {
            try
            {
                _px = new Tiger.Web.SimpleProxy();
                // string.Format with no arguments just returns the literal.
                string url = string.Format("http://partner.velretra.com/welcome/login");
                IDictionary<string, string> srcParams = new Dictionary<string, string>();
                srcParams.Add("act", "signin");
                // Credentials come from AppSettings keys VelreTraPassword and VelreTraUser. A
                // missing key adds a null value to the posted parameters.
                srcParams.Add("password", System.Configuration.ConfigurationManager.AppSettings["VelreTraPassword"]);
                srcParams.Add("username", System.Configuration.ConfigurationManager.AppSettings["VelreTraUser"]);
                // Success is judged only by getting a response object. The page content is not
                // checked, so rejected credentials still count as logged in.
                System.Net.HttpWebResponse response = _px.Init(url, srcParams, _enc);
                if (response != null)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            } 
            
        }

        /// <summary>
        /// Older scraper for the admin pages. It reads a summary table, follows each row's detail
        /// link and turns detail rows into orders. It uses the same grouping and 200-line cap as
        /// DownLoadOrderII, but covers month-to-date and skips zero-quantity rows.
        /// </summary>
        private List<Order> DownLoadOrder()
        {
            #region 创建商品列表与访问地址
            List<Order> orderList = new List<Order>();
            DateTime date = DateTime.Now;
            date = date.AddDays(-1);
            string endDate = date.ToString("yyyy-MM-dd");
            date = DateTime.Now;
            date = date.AddDays(-1);
            // Range runs from day 01 of yesterday's month to yesterday. Run on the 1st, yesterday
            // is the last day of the previous month, so the whole previous month is fetched.
            string beginDate = date.ToString("yyyy-MM-")+"01";

            //员工
            string url = "http://admin.okay999.cn/supplier/zsupplier/detail_all";
            // Uses the POST overload, so the date filter goes in the form fields. The detail pages
            // below are fetched with plain GETs.
            string html = GetHtml(url, beginDate, endDate);
            Match matchTable = mytablePattern.Match(html);
            if (matchTable.Success)
            {
                string target = matchTable.Groups[1].Value;
                for (Match match = mytrtdPattern.Match(target); match.Success; match = match.NextMatch())
                {
                    int sellOrderCount = 0;
                    int retOrderCount = 0;
                    string st = match.Groups[2].Value;
                    // A summary row whose count cell is "0" has no details and is not opened.
                    if (st != "0") {
                        string urlView = "http://admin.okay999.cn" + match.Groups[7].Value;
                        html = GetHtml(urlView);
                        Match matchViewTable = viewtablePattern.Match(html);
                        if (matchViewTable.Success)
                        {
                            string viewTableHtml = matchViewTable.Groups[1].Value;
                            Match matchViewTr = viewtrtdPattern.Match(viewTableHtml);
                            while (matchViewTr.Success)
                            {
                                string soDate = matchViewTr.Groups[2].Value;
                                string styleName = matchViewTr.Groups[4].Value;
                                // Removes the two literal labels and all spaces so only the code
                                // remains before it is split.
                                string stylecode = matchViewTr.Groups[6].Value.Replace("货号", "").Replace("作废", "").Replace(" ", "");
                                string spitedstylecode = string.Empty;
                                string color = string.Empty;
                                // A 13-character code such as ABCDEFGHIJKLM gives base ABCDEFGHIJK
                                // and colour LM. Any other length uses the first 8 characters plus
                                // "001" and takes colour from positions 8–9, for example
                                // ABCDEFGHXY gives ABCDEFGH001 and XY. Fewer than 10 characters
                                // throws ArgumentOutOfRangeException.
                                if (stylecode.Length == 13)
                                {
                                    spitedstylecode = stylecode.Substring(0, 11);
                                    color = stylecode.Substring(11, 2);
                                }
                                else
                                {
                                    spitedstylecode = stylecode.Substring(0, 8) + "001";
                                    color = stylecode.Substring(8, 2);
                                }
                                
                                string size = matchViewTr.Groups[7].Value;
                                // The literal size "F" maps to "99". Other sizes are translated by
                                // getSizeId using the first 8 code characters, and the result is
                                // appended to make the skun.
                                if (size == "F")
                                    size = "99";
                                else
                                    size = Tools.Instance.getSizeId(stylecode.Substring(0, 8), size);
                                string skun = spitedstylecode + color + size;
                                int qty = 0;
                                // Only the status 卖货 keeps the quantity positive. Every other
                                // status negates it, so the row is treated as a return and
                                // numbered in the R sequence.
                                if (matchViewTr.Groups[12].Value == "卖货")
                                    qty = int.Parse(matchViewTr.Groups[8].Value);
                                else
                                    qty = -int.Parse(matchViewTr.Groups[8].Value);
                                decimal dealingPrice = decimal.Parse(matchViewTr.Groups[9].Value);
                                decimal originalPrice = decimal.Parse(matchViewTr.Groups[11].Value);
                                // newPrice is originalPrice divided by 0.82, for example 82
                                // becomes 100. GetOrderItem then divides it by |qty| to get the
                                // line's retail price.
                                decimal newPrice = originalPrice / 0.82M;

                                // Zero rows are dropped before anything is saved. Without this,
                                // GetOrderItem would divide by zero.
                                if (qty == 0)
                                {
                                    matchViewTr = matchViewTr.NextMatch();
                                    continue;
                                }
                                //写数据库
                                UnionMallBll.UMOrderBLL.Instance.SaveMallSaleVELRETRA(DateTime.Parse(soDate), styleName, stylecode, matchViewTr.Groups[7].Value, qty, dealingPrice, matchViewTr.Groups[10].Value, originalPrice, matchViewTr.Groups[12].Value, "", "");

                                // The temporary order carries only deal_code. It serves as the key
                                // for the Contains check and is replaced by GetNewOrder when a new
                                // order is needed.
                                Order nOrder = new Order();
                                string dealCode = string.Empty;
                                if (qty > 0)
                                {
                                    // Sales and returns of the same date go into separate orders,
                                    // for example "<shop> <date> S 0" and "<shop> <date> R 0". The
                                    // counters start at 0 per summary row here, but span all pages
                                    // in DownLoadOrderII.
                                    dealCode = VelreTraSetting.UNION_MALL_SHOP + " " + soDate + " S " + sellOrderCount.ToString();
                                }
                                else
                                {
                                    dealCode = VelreTraSetting.UNION_MALL_SHOP + " " + soDate + " R " + retOrderCount.ToString();
                                }
                                nOrder.deal_code = dealCode;
                                // Contains uses OrderCompare to decide equality. The first row for
                                // a deal code creates the order, and its first line sets
                                // totalCash.
                                if (!orderList.Contains(nOrder, new OrderCompare()))
                                {
                                    //newOrder
                                    if (dealCode.Contains("S"))
                                        nOrder = GetNewOrder(nOrder, soDate, "S", sellOrderCount);
                                    else
                                        nOrder = GetNewOrder(nOrder, soDate, "R", retOrderCount);

                                    OrderItem oItem = GetOrderItem(skun, qty, dealingPrice, newPrice);
                                    nOrder.item_list.Add(oItem);
                                    nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                                    nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                                    if (string.IsNullOrEmpty(skun.Trim()))
                                    {
                                        nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                                    }
                                    orderList.Add(nOrder);
                                }
                                else
                                {
                                    findDealCode = nOrder.deal_code;
                                    // When the order under this code already has 200 lines, the
                                    // counter for its type is incremented and a new order is
                                    // started. Later rows then build the new code, so each
                                    // sequence number holds at most 200 lines.
                                    if (orderList.Find(FindOrder).item_list.Count >=200)
                                    {

                                        //newOrder
                                        if (dealCode.Contains("S"))
                                            nOrder = GetNewOrder(nOrder, soDate, "S", sellOrderCount+=1);
                                        else
                                            nOrder = GetNewOrder(nOrder, soDate, "R",  retOrderCount+=1);

                                        OrderItem oItem = GetOrderItem(skun, qty, dealingPrice, newPrice);
                                        nOrder.item_list.Add(oItem);
                                        nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                                        nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                                        if (string.IsNullOrEmpty(skun.Trim()))
                                        {
                                            nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                                        }
                                        orderList.Add(nOrder);

                                    }
                                    else
                                    {
                                        // Merging into the existing order: p is found by deal
                                        // code, then ItemFinder looks for a line with the same
                                        // item_code.
                                        findDealCode = nOrder.deal_code;
                                        Order p = orderList.Find(FindOrder);
                                        if (string.IsNullOrEmpty(skun.Trim()))
                                        {
                                            p.genOrderError += "找不到款号:" + skun + "<br>";
                                        }
                                        OrderItem oItem = GetOrderItem(skun, qty, dealingPrice, newPrice);
                                        itemCode = oItem.item_code;
                                        OrderItem oPItem = p.item_list.Find(ItemFinder);
                                        if (oPItem != null)
                                        {
                                            // Same item: the count and a weighted average price
                                            // are stored. For example 2 at 50 plus 3 at 60 gives 5
                                            // at 56, and totalCash moves from the old 100 to 5×56
                                            // = 280. If the counts cancel to zero, the division
                                            // throws.
                                            decimal originalAmount = oPItem.item_RetailPrice * oPItem.item_Count;
                                            decimal newAmount = originalAmount + oItem.item_Count * oItem.item_RetailPrice;
                                            int originalQ = oPItem.item_Count;
                                            int newQ = originalQ + oItem.item_Count;
                                            oPItem.item_Count = newQ;
                                            oPItem.item_RetailPrice = decimal.Round(newAmount / newQ, 4);
                                            p.totalCash = p.totalCash - originalAmount + oPItem.item_Count * oPItem.item_RetailPrice;
                                        }
                                        else
                                        {
                                            p.item_list.Add(oItem);
                                            p.totalCash += oItem.item_RetailPrice * oItem.item_Count;
                                        }
                                    }
                                }
                                matchViewTr = matchViewTr.NextMatch();
                            }
                        }
                    }
                }
            }
            #endregion
            return orderList;
        }

        /// <summary>
        /// Daily scraper for the partner sale pages, limited to yesterday. It posts the date
        /// filter, reads the record count, walks the pages in steps of 20 and turns each table row
        /// into an order line. Every row is also stored raw through SaveMallSaleVELRETRA before
        /// grouping. Unlike DownLoadOrder, zero-quantity rows are not skipped.
        /// </summary>
        private List<Order> DownLoadOrderII()
        {
            #region 创建商品列表与访问地址
            List<Order> orderList = new List<Order>();
            DateTime date = DateTime.Now;
            date = date.AddDays(-1);
            string endDate = date.ToString("yyyy-MM-dd");
            // Begin and end are the same day, so only yesterday's sales are requested.
            string beginDate = endDate;
            string url = "http://partner.velretra.com/supplier/main/sale";
            // The sale page is opened with a GET before posting the filter. Its HTML is discarded
            // and the variable is overwritten by the filtered page.
            string html = GetHtml(url);
            url = "http://partner.velretra.com/supplier/main/sale/f";
            html = GetHtml(url, beginDate, endDate);
            Match matchpage = pagePattern.Match(html);
            int pages = 0;
            if (matchpage.Success)
            {
                int recordCount = int.Parse(matchpage.Groups[1].Value);
                // Integer division by 20, and the loop below runs 0 to pages inclusive. For
                // example 45 records give pages 2, so the base page and offsets /20 and /40 are
                // fetched. With no record-count text, only the base page is read.
                pages = recordCount / 20;
            }
            int sellOrderCount = 0;
            int retOrderCount = 0;
            // These paged requests are plain GETs without dates. They rely on the filter posted
            // just above having already been applied in the same proxy session.
            for (int i = 0; i <= pages; i++) {
                if (i == 0)
                    url = "http://partner.velretra.com/supplier/main/sale/f";
                else
                    url = "http://partner.velretra.com/supplier/main/sale/f/" + (i * 20);
                html = GetHtml(url);
                Match matchtab = tblistPattern.Match(html);
                if (matchtab.Success) {
                    // Groups[0] is the whole table, because tblistPattern has no capture group.
                    string tablehtml = matchtab.Groups[0].Value;
                    for (Match matchtr = trlistPattern.Match(tablehtml); matchtr.Success; matchtr = matchtr.NextMatch())
                    {
                        string uid = matchtr.Groups[2].Value;
                        string stylecode = matchtr.Groups[3].Value;
                        // The first 8 characters of the code are looked up with
                        // es_photojob_getstyle. Its first column, trimmed, becomes the base style,
                        // and without a result "001" is appended. Quotes are doubled because the
                        // call is built as a SQL string.
                        string spitedstylecode = stylecode.Substring(0, 8) + "001";//断码时肯定是 xxxx+001来换
                        DataTable dskut = Tiger.Common.DBClient.GetDBData("es_photojob_getstyle '" + stylecode.Substring(0, 8).Replace("'", "''") + "'", tiger13eshopconn).Tables[0];
                        if (dskut.Rows.Count > 0)
                            spitedstylecode = dskut.Rows[0][0].ToString().Trim();
                        else
                            spitedstylecode = stylecode.Substring(0, 8) + "001";
                        // Colour always comes from positions 11–12 whatever base was chosen, so
                        // codes shorter than 13 characters throw here.
                        string color = stylecode.Substring(11, 2);

                        string size = matchtr.Groups[5].Value;
                        if (size == "F")
                            size = "99";
                        else
                            size = Tools.Instance.getSizeId(stylecode.Substring(0, 8), size);
                        string skun = spitedstylecode + color + size;
                        int qty = 0;
                        // A status containing 已售 keeps the quantity positive. Anything else
                        // negates it.
                        if (matchtr.Groups[11].Value.Contains("已售"))
                            qty = int.Parse(matchtr.Groups[6].Value);
                        else
                            qty = -int.Parse(matchtr.Groups[6].Value);
                        decimal dealingPrice = decimal.Parse(matchtr.Groups[7].Value);
                        decimal originalPrice = decimal.Parse(matchtr.Groups[9].Value);
                        // Same rule as in DownLoadOrder: 82 becomes 100, and GetOrderItem later
                        // divides that by |qty|.
                        decimal newPrice = originalPrice / 0.82M;

                        string sodate = matchtr.Groups[10].Value;
                        // The raw row is saved even when the grouped order is later skipped as a
                        // duplicate. The trimmed status and two empty strings are passed as the
                        // last arguments.
                        UnionMallBll.UMOrderBLL.Instance.SaveMallSaleVELRETRA(DateTime.Parse(sodate), uid, stylecode, matchtr.Groups[5].Value, qty, dealingPrice, matchtr.Groups[8].Value, originalPrice, matchtr.Groups[11].Value.Trim(), "", "");


                        Order nOrder = new Order();
                        string dealCode = string.Empty;
                        if (qty > 0)
                        {
                            dealCode = VelreTraSetting.UNION_MALL_SHOP + " " + sodate + " S " + sellOrderCount.ToString();
                        }
                        else
                        {
                            dealCode = VelreTraSetting.UNION_MALL_SHOP + " " + sodate + " R " + retOrderCount.ToString();
                        }
                        nOrder.deal_code = dealCode;
                        // Grouping, 200-line cap and averaging follow DownLoadOrder, with the S
                        // and R counters shared across all pages of the run.
                        if (!orderList.Contains(nOrder, new OrderCompare()))
                        {
                            //newOrder
                            if (dealCode.Contains("S"))
                                nOrder = GetNewOrder(nOrder, sodate, "S", sellOrderCount);
                            else
                                nOrder = GetNewOrder(nOrder, sodate, "R", retOrderCount);

                            OrderItem oItem = GetOrderItem(skun, qty, dealingPrice, newPrice);
                            nOrder.item_list.Add(oItem);
                            nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                            nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                            if (string.IsNullOrEmpty(skun.Trim()))
                            {
                                nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                            }
                            orderList.Add(nOrder);
                        }
                        else
                        {
                            findDealCode = nOrder.deal_code;
                            // At 200 lines the counter is incremented inside the call, so the new
                            // order gets the next number and later rows build that code too.
                            if (orderList.Find(FindOrder).item_list.Count >= 200)
                            {

                                //newOrder
                                if (dealCode.Contains("S"))
                                    nOrder = GetNewOrder(nOrder, sodate, "S", sellOrderCount += 1);
                                else
                                    nOrder = GetNewOrder(nOrder, sodate, "R", retOrderCount += 1);

                                OrderItem oItem = GetOrderItem(skun, qty, dealingPrice, newPrice);
                                nOrder.item_list.Add(oItem);
                                nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                                nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                                if (string.IsNullOrEmpty(skun.Trim()))
                                {
                                    nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                                }
                                orderList.Add(nOrder);

                            }
                            else
                            {
                                findDealCode = nOrder.deal_code;
                                Order p = orderList.Find(FindOrder);
                                if (string.IsNullOrEmpty(skun.Trim()))
                                {
                                    p.genOrderError += "找不到款号:" + skun + "<br>";
                                }
                                OrderItem oItem = GetOrderItem(skun, qty, dealingPrice, newPrice);
                                itemCode = oItem.item_code;
                                // itemCode must be assigned immediately before this Find, because
                                // ItemFinder reads it.
                                OrderItem oPItem = p.item_list.Find(ItemFinder);
                                if (oPItem != null)
                                {
                                    decimal originalAmount = oPItem.item_RetailPrice * oPItem.item_Count;
                                    decimal newAmount = originalAmount + oItem.item_Count * oItem.item_RetailPrice;
                                    int originalQ = oPItem.item_Count;
                                    int newQ = originalQ + oItem.item_Count;
                                    oPItem.item_Count = newQ;
                                    oPItem.item_RetailPrice = decimal.Round(newAmount / newQ, 4);
                                    p.totalCash = p.totalCash - originalAmount + oPItem.item_Count * oPItem.item_RetailPrice;
                                }
                                else
                                {
                                    p.item_list.Add(oItem);
                                    p.totalCash += oItem.item_RetailPrice * oItem.item_Count;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            return orderList;
        }

        /// <summary>
        /// Builds reconciliation orders for the whole previous month. Scraped rows are summed per
        /// skun in dts, each skun is mapped through union_getstyleID and its quantity is compared
        /// with recorded sales by filterSkunQty. Recorded SKUs missing from the scrape are added
        /// back negated by filterSkunQty2. Orders use GetNewOrder2 and a MonthEnd deal code, and
        /// start new orders every 200 lines.
        /// </summary>
        public List<Order> DownLoadMonthEnd()
        {
            #region 月结对单
            List<Order> orderList = new List<Order>();
            DateTime date = DateTime.Now.AddMonths(-1);
            // For a run in March of a non-leap year, date falls in February, giving yyyy-02-01 to
            // yyyy-02-28 from DaysInMonth.
            string endDate = date.ToString("yyyy-MM-") + DateTime.DaysInMonth(date.Year, date.Month);
            string beginDate = date.ToString("yyyy-MM-") + "01";

            string url = "http://partner.velretra.com/supplier/main/sale";
            string html = GetHtml(url);
            url = "http://partner.velretra.com/supplier/main/sale/f";
            html = GetHtml(url, beginDate, endDate);
            Match matchpage = pagePattern.Match(html);
            int pages = 0;
            if (matchpage.Success)
            {
                int recordCount = int.Parse(matchpage.Groups[1].Value);
                pages = recordCount / 20;
            }
            int sellOrderCount = 0;
            int retOrderCount = 0;//取消退货间隔
            // Untyped working table, one row per skun. Sales and returns net out in qty, nri sums
            // qty×newPrice, and ori keeps the dealing price of the first row seen.
            DataTable dts = new DataTable();
            dts.Columns.Add("skun");
            dts.Columns.Add("qty");
            dts.Columns.Add("ori");//量多时可放开
            dts.Columns.Add("nri");
            for (int i = 0; i <= pages; i++)
            {
                if (i == 0)
                    url = "http://partner.velretra.com/supplier/main/sale/f";
                else
                    url = "http://partner.velretra.com/supplier/main/sale/f/" + (i * 20);
                html = GetHtml(url);
                Match matchtab = tblistPattern.Match(html);
                if (matchtab.Success)
                {
                    string tablehtml = matchtab.Groups[0].Value;
                    for (Match matchtr = trlistPattern.Match(tablehtml); matchtr.Success; matchtr = matchtr.NextMatch())
                    {
                        string uid = matchtr.Groups[2].Value;
                        string stylecode = matchtr.Groups[3].Value;
                        string spitedstylecode = stylecode.Substring(0, 8) + "001";//断码时肯定是 xxxx+001来换
                        DataTable dskut = Tiger.Common.DBClient.GetDBData("es_photojob_getstyle '" + stylecode.Substring(0, 8).Replace("'", "''") + "'", tiger13eshopconn).Tables[0];
                        if (dskut.Rows.Count > 0)
                            spitedstylecode = dskut.Rows[0][0].ToString().Trim();
                        else
                            spitedstylecode = stylecode.Substring(0, 8) + "001";
                        string color = stylecode.Substring(11, 2);
                        string size = matchtr.Groups[5].Value;
                        if (size == "F")
                            size = "99";
                        else
                            size = Tools.Instance.getSizeId(stylecode.Substring(0, 8), size);
                        string skun = spitedstylecode + color + size;
                        int qty = 0;
                        if (matchtr.Groups[11].Value.Contains("已售"))
                            qty = int.Parse(matchtr.Groups[6].Value);
                        else
                            qty = -int.Parse(matchtr.Groups[6].Value);
                        decimal dealingPrice = decimal.Parse(matchtr.Groups[7].Value);
                        decimal originalPrice = decimal.Parse(matchtr.Groups[9].Value);
                        decimal newPrice = originalPrice / 0.82M;
                        string sodate = matchtr.Groups[10].Value.Trim();
                        // Saved with the computed skun and size id (not the raw code and size),
                        // the flag "Y" and group 4, which only this run records.
                        UnionMallBll.UMOrderBLL.Instance.SaveMallSaleVELRETRA(DateTime.Parse(sodate), uid, skun, size, qty, dealingPrice, matchtr.Groups[8].Value, originalPrice, matchtr.Groups[11].Value.Trim(), "Y", matchtr.Groups[4].Value.Trim());
                        // Rows for the same skun are summed. For example a sale of 3 at newPrice
                        // 100 and a return of 1 at 100 give qty 2 and nri 200.
                        DataRow[] dr = dts.Select("skun='" + skun + "'");
                        if (dr.Length > 0)
                        {
                            dr[0]["qty"] = int.Parse(dr[0]["qty"].ToString()) + qty;
                            dr[0]["nri"] = decimal.Parse(dr[0]["nri"].ToString()) + qty * newPrice;
                        }
                        else
                        {
                            DataRow drNew = dts.NewRow();
                            drNew["skun"] = skun;
                            drNew["qty"] = qty;
                            // Later rows for the skun do not change ori. It later becomes
                            // item_originalPrice for every line built from this skun.
                            drNew["ori"] = dealingPrice;
                            drNew["nri"] = qty * newPrice;
                            dts.Rows.Add(drNew);

                        }
                    }
                }
            }
            Order nOrder = new Order();
            int j = 1;
            // Month-end orders are numbered by j inside the month's date range. GetNewOrder2 uses
            // this deal code as given.
            string dealcode = "MonthEnd" + beginDate + "To" + endDate + " " + j.ToString();
            nOrder.deal_code = dealcode;
            // All month-end orders are dated with today's date, not the reconciled month, so their
            // pay_time drives monthend's GenCrctdr dates.
            string sDate = DateTime.Now.ToString("yyyy-MM-dd");
            for (int k = 0; k < dts.Rows.Count; k++)
            {
                string skun = dts.Rows[k]["skun"].ToString();
                int qty = int.Parse(dts.Rows[k]["qty"].ToString());
                decimal newprice = decimal.Parse(dts.Rows[k]["ori"].ToString());
                decimal newamout = decimal.Parse(dts.Rows[k]["nri"].ToString());
                //check skun
                DataTable dt = Tiger.Common.DBClient.GetDBData("union_getstyleID '" + skun.Replace("'", "''") + "'", tiger0).Tables[0];
                // When union_getstyleID returns a row, the skun is replaced in dts as well.
                // filterSkunQty2 later compares sales SKUs against these replaced values.
                if (dt.Rows.Count > 0)
                {
                    skun = dt.Rows[0][0].ToString().Trim();
                    dts.Rows[k]["skun"] = skun;
                }
                //过滤数量与金额
                spitItem Item = new spitItem(skun, qty, newprice, newamout);
                // Compares the net scraped quantity with the shop's recorded sales for the month.
                // If they match, _qty becomes 0 and the skun is skipped. Otherwise only the
                // difference and the remaining amount are kept.
                Item = filterSkunQty("CID07", Item, qty, DateTime.Parse(beginDate), DateTime.Parse(endDate));
                if (Item._qty == 0)
                    continue;

                // Negative differences get a positive amount, for example qty -1 and amount -100
                // become 100, so GetOrderItem's amount divided by |qty| gives a positive price.
                if (Item._qty < 0)
                    Item._amount = Math.Abs(Item._amount);

                // On the first item the list does not hold nOrder yet, so a MonthEnd order is
                // created with dealcode. Afterwards nOrder is in the list and later items take the
                // else branch.
                if (!orderList.Contains(nOrder, new OrderCompare()))
                {
                    //newOrder
                    nOrder = GetNewOrder2(nOrder, sDate, dealcode);
                    OrderItem oItem = GetOrderItem(Item._skun, Item._qty, newprice, Item._amount);
                    nOrder.item_list.Add(oItem);
                    nOrder.totalCash = oItem.item_RetailPrice * Math.Abs(oItem.item_Count);
                    nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                    if (string.IsNullOrEmpty(skun.Trim()))
                    {
                        nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                    }
                    orderList.Add(nOrder);
                    // j and dealcode move on right after an order is added. The order in use keeps
                    // the previous number as its deal code.
                    j++;
                    dealcode = "MonthEnd" + beginDate + "To" + endDate + " " + j.ToString();
                }
                else
                {
                    // At 200 lines the next order comes from GetNewOrder, not GetNewOrder2. Its
                    // type letter depends on whether dealcode contains "S", and the sell and
                    // return counters, which stay 0 during the scrape, are incremented here.
                    if (nOrder.item_list.Count >= 200)
                    {

                        //newOrder
                        //单号后续增加多条相同量
                        if (dealcode.Contains("S"))
                            nOrder = GetNewOrder(nOrder, sDate, "S", sellOrderCount += 1);
                        else
                            nOrder = GetNewOrder(nOrder, sDate, "R", retOrderCount += 1);

                        OrderItem oItem = GetOrderItem(Item._skun, Item._qty, newprice, Item._amount);
                        nOrder.item_list.Add(oItem);
                        nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                        nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                        if (string.IsNullOrEmpty(skun.Trim()))
                        {
                            nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                        }
                        orderList.Add(nOrder);

                    }
                    else
                    {
                        // Merging into the current order follows the daily methods.
                        findDealCode = nOrder.deal_code;
                        Order p = orderList.Find(FindOrder);
                        if (string.IsNullOrEmpty(skun.Trim()))
                        {
                            p.genOrderError += "找不到款号:" + skun + "<br>";
                        }
                        OrderItem oItem = GetOrderItem(Item._skun, Item._qty, newprice, Item._amount);
                        itemCode = oItem.item_code;
                        OrderItem oPItem = p.item_list.Find(ItemFinder);
                        if (oPItem != null)
                        {
                            decimal originalAmount = oPItem.item_RetailPrice * oPItem.item_Count;
                            decimal newAmount = originalAmount + oItem.item_Count * oItem.item_RetailPrice;
                            int originalQ = oPItem.item_Count;
                            int newQ = originalQ + oItem.item_Count;
                            oPItem.item_Count = newQ;
                            oPItem.item_RetailPrice = decimal.Round(newAmount / newQ, 4);
                            // Unlike the daily methods, totalCash adds the unrounded newAmount
                            // instead of the new count times the rounded average price.
                            p.totalCash = p.totalCash - originalAmount + newAmount;
                        }
                        else
                        {
                            p.item_list.Add(oItem);
                            p.totalCash += oItem.item_RetailPrice * oItem.item_Count;
                        }
                    }
                }
            }
            //0而没记录的spit出来
            List<spitItem> zeroskun = filterSkunQty2("CID07", DateTime.Parse(beginDate), DateTime.Parse(endDate), dts);
            // Each recorded SKU absent from dts gets a negated line. The same create, cap and
            // merge rules as the loop above apply, continuing on the order already in use.
            foreach (spitItem Item in zeroskun)
            {
                decimal newprice = Item._price;
                string skun = Item._skun;
                // After the first loop has added an order, this check finds it, so these lines are
                // merged into it, and a new MonthEnd order is created only when none was made
                // above.
                if (!orderList.Contains(nOrder, new OrderCompare()))
                {
                    //newOrder
                    nOrder = GetNewOrder2(nOrder, sDate, dealcode);
                    OrderItem oItem = GetOrderItem(Item._skun, Item._qty, newprice, Item._amount);
                    nOrder.item_list.Add(oItem);
                    nOrder.totalCash = oItem.item_RetailPrice * Math.Abs(oItem.item_Count);
                    nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                    if (string.IsNullOrEmpty(skun.Trim()))
                    {
                        nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                    }
                    orderList.Add(nOrder);
                    j++;
                    dealcode = "MonthEnd" + beginDate + "To" + endDate + " " + j.ToString();
                }
                else
                {
                    if (nOrder.item_list.Count >= 200)
                    {

                        //newOrder
                        if (dealcode.Contains("S"))
                            nOrder = GetNewOrder(nOrder, sDate, "S", sellOrderCount += 1);
                        else
                            nOrder = GetNewOrder(nOrder, sDate, "R", retOrderCount += 1);

                        OrderItem oItem = GetOrderItem(Item._skun, Item._qty, newprice, Item._amount);
                        nOrder.item_list.Add(oItem);
                        nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                        nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                        if (string.IsNullOrEmpty(skun.Trim()))
                        {
                            nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                        }
                        orderList.Add(nOrder);

                    }
                    else
                    {
                        findDealCode = nOrder.deal_code;
                        Order p = orderList.Find(FindOrder);
                        if (string.IsNullOrEmpty(skun.Trim()))
                        {
                            p.genOrderError += "找不到款号:" + skun + "<br>";
                        }
                        OrderItem oItem = GetOrderItem(Item._skun, Item._qty, newprice, Item._amount);
                        itemCode = oItem.item_code;
                        OrderItem oPItem = p.item_list.Find(ItemFinder);
                        if (oPItem != null)
                        {
                            decimal originalAmount = oPItem.item_RetailPrice * oPItem.item_Count;
                            decimal newAmount = originalAmount + oItem.item_Count * oItem.item_RetailPrice;
                            int originalQ = oPItem.item_Count;
                            int newQ = originalQ + oItem.item_Count;
                            oPItem.item_Count = newQ;
                            oPItem.item_RetailPrice = decimal.Round(newAmount / newQ, 4);
                            p.totalCash = p.totalCash - originalAmount + newAmount;
                        }
                        else
                        {
                            p.item_list.Add(oItem);
                            p.totalCash += oItem.item_RetailPrice * oItem.item_Count;
                        }
                    }
                }
            }


            #endregion
            return orderList;
        }

        /// <summary>
        /// 从D:\UnionMall\VelreTra\中导入调整单，成功后文件改名为"(已完成)"开头
        /// 已生成的订单不会重复生成
        /// 文件名格式为D:\UnionMall\[UNION_MALL_NAME]\[YYYYMMDD]ADJUST[0-9].XLS
        /// </summary>
        public void AdjustOrder()
        {
            string strMessage = string.Empty;
            // Clears the cache before GetAdjustOrderList and GetGenedOrderID, so adjustments saved
            // earlier are found and not repeated. No login happens here, because the adjustment
            // rows come from spreadsheet files rather than web pages.
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            Log(VelreTraSetting.UNION_MALL_ID + "拉单调整程序开始:");
            // Files are renamed as they are read, inside GetAdjustOrderList. A failure while
            // saving here does not bring them back for a rerun.
            List<Order> orderList = GetAdjustOrderList();
            //排序
            orderList.Sort(new CompareOrder());

            Log(VelreTraSetting.UNION_MALL_ID + "调整订单数量:" + orderList.Count);
            List<DateTime> backupDates = new List<DateTime>();
            try
            {
                foreach (Order nOrder in orderList)
                {
                    if (string.IsNullOrEmpty(nOrder.genOrderError) && nOrder.item_list.Count > 0)
                    {
                        //订单已经存在
                        string gengedOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(VelreTraSetting.UNION_MALL_ID, nOrder.deal_code);
                        if (string.IsNullOrEmpty(gengedOrderID))
                        {
                            gengedOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                            Log(VelreTraSetting.UNION_MALL_ID + "拉单开始:" + gengedOrderID + ":" + nOrder.deal_code);
                            MyController.SaveOrder(nOrder, gengedOrderID, VelreTraSetting.UNION_MALL_ID);
                            Log(VelreTraSetting.UNION_MALL_ID + "拉单完成:" + gengedOrderID + ":" + nOrder.deal_code);
                            Log(VelreTraSetting.UNION_MALL_ID + "拉销售开始:" + gengedOrderID + ":" + nOrder.deal_code);
                            MyController.SaveSaleTransection(nOrder, gengedOrderID);
                            Log(VelreTraSetting.UNION_MALL_ID + "拉销售完成:" + gengedOrderID + ":" + nOrder.deal_code);
                            //备份
                            if (!backupDates.Contains(DateTime.Parse(nOrder.pay_time).Date))
                            {
                                backupDates.Add(DateTime.Parse(nOrder.pay_time).Date);
                            }
                        }
                    }
                    else
                    {
                        //出错信息
                        Log(VelreTraSetting.UNION_MALL_ID + "拉单调整错误信息：" + nOrder.deal_code + ":" + nOrder.genOrderError, "F");
                        strMessage += string.Format(VelreTraSetting.UNION_MALL_ID + "拉单错调整误信息：{0}:{1}<br>", nOrder.deal_code, nOrder.genOrderError);
                    }
                }
            }
            catch (Exception ex)
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + "拉单调整错误信息", ex.Message);
            }
            finally
            {
                // The GenCrctdr calls run even if saving stopped on an exception, for the dates of
                // orders saved before it.
                foreach (DateTime backDate in backupDates)
                {
                    //信用
                    MyController.GenCrctdr("CID07", "999", backDate);
                }
            }
            if (!string.IsNullOrEmpty(strMessage))
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + "拉单调整错误信息", strMessage);
            }
            Log(VelreTraSetting.UNION_MALL_ID + "拉单调整程序结束:");
        }

        /// <summary>
        /// Reads every entry in the adjustment folder whose name contains ADJUST and does not start
        /// with the done prefix. Rows from Sheet1 become orders keyed by shop, today's date, file
        /// name and a sequence. Each fully read file is renamed, and a file that throws is reported
        /// by mail and left for the next run.
        /// </summary>
        public List<Order> GetAdjustOrderList()
        {
            List<Order> orderList = new List<Order>();
            string[] files = Directory.GetFileSystemEntries(@"D:\UnionMall\VelreTra\");
            foreach (var file in files)
            {
                // The done prefix is added by the rename below, so a processed file is never read
                // again.
                if (Path.GetFileName(file).StartsWith("(已完成)") || !Path.GetFileName(file).Contains("ADJUST"))
                    continue;
                int index = file.IndexOf(".");
                if (index > 0)
                {
                    // The extension is everything from the first dot of the full path.
                    // Contains(".xls") accepts both .xls and .xlsx.
                    string extension = file.Substring(index, file.Length - index);
                    if (extension.Contains(".xls"))
                    {
                        #region "xls 文件"
                        string srcfile = file;
                        if (File.Exists(srcfile))
                        {
                            try
                            {
                                // Upper-cased name with only .XLSX removed. An .xls file keeps
                                // .XLS in its deal-code part.
                                string filename = Path.GetFileName(srcfile).ToUpper().Replace(".XLSX", "");
                                string query = "SELECT * FROM [Sheet1$]";
                                // Column positions below refer to this sheet by index: 2 date, 3
                                // style code, 4 size, 5 quantity, 6 original amount, 8 deal
                                // amount, 9 status.
                                DataTable dt = Tools.Instance.ImportFromExcel(srcfile, query).Tables[0];
                                string Date = DateTime.Today.ToString("yyyy-MM-dd");
                                int qty = 0;
                                foreach (DataRow rows in dt.Rows)
                                {
                                    // Rows with an empty column 2 are ignored. Its value is only
                                    // tested, and the order date is always today.
                                    string strDate = rows[2].ToString().Trim();
                                    if (string.IsNullOrEmpty(strDate))
                                    { }
                                    else
                                    {
                                        // A leading "0" is added before slicing. Colour then comes
                                        // from positions 8–9, so the code needs at least 9
                                        // characters before the prefix.
                                        string stylecode = "0" + rows[3].ToString().Trim();
                                        string spitedstylecode = stylecode.Substring(0, 8) + "001";
                                        DataTable dskut = Tiger.Common.DBClient.GetDBData("es_photojob_getstyle '" + stylecode.Substring(0, 8).Replace("'", "''") + "'", tiger13eshopconn).Tables[0];
                                        if (dskut.Rows.Count > 0)
                                            spitedstylecode = dskut.Rows[0][0].ToString().Trim();
                                        else
                                            spitedstylecode = stylecode.Substring(0, 8) + "001";
                                        string color = stylecode.Substring(8, 2);
                                        string size = rows[4].ToString().Trim();
                                        if (size == "F")
                                            size = "99";
                                        else
                                            size = Tools.Instance.getSizeId(stylecode.Substring(0, 8), size);
                                        string skun = spitedstylecode + color + size;
                                        int itemQty = 0;
                                        // Only 卖货 counts as a positive quantity. Any other value
                                        // negates it.
                                        if(rows[9].ToString().Trim()=="卖货")
                                            itemQty = int.Parse(rows[5].ToString().Trim());
                                        else
                                            itemQty = -int.Parse(rows[5].ToString().Trim());
                                        decimal oriAmout = decimal.Parse(rows[6].ToString().Trim());
                                        decimal dealAmout = decimal.Parse(rows[8].ToString().Trim());
                                        // Unlike the web scrapers, the price base here is the deal
                                        // amount, for example 82 becomes 100 before GetOrderItem
                                        // divides by |qty|.
                                        decimal newPrice = dealAmout / 0.82M;
                                        if (itemQty == 0)
                                        { continue; }
                                        Order nOrder = new Order();
                                        // qty is the per-file sequence number, not a quantity. It
                                        // starts at 0 for each file and is incremented when an
                                        // order reaches 200 lines.
                                        string dealCode = VelreTraSetting.UNION_MALL_SHOP + " " + Date + " " + filename + " " + qty.ToString();
                                        nOrder.deal_code = dealCode;
                                        if (!orderList.Contains(nOrder, new OrderCompare()))
                                        {
                                            #region newOrder
                                            nOrder = GetNewOrder(nOrder, Date, filename, qty);
                                            OrderItem oItem = GetOrderItem(skun, itemQty, oriAmout, newPrice);
                                            nOrder.item_list.Add(oItem);
                                            nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                                            nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                                            if (string.IsNullOrEmpty(skun.Trim()))
                                            {
                                                nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                                            }
                                            orderList.Add(nOrder);
                                            #endregion
                                        }
                                        else
                                        {
                                            #region Exist
                                            findDealCode = nOrder.deal_code;
                                            if (orderList.Find(FindOrder).item_list.Count >= 200)
                                            {
                                                #region newOrder
                                                nOrder = GetNewOrder(nOrder, Date, filename, qty += 1);

                                                OrderItem oItem = GetOrderItem(skun, itemQty, oriAmout, newPrice);
                                                nOrder.item_list.Add(oItem);
                                                nOrder.totalCash = oItem.item_RetailPrice * oItem.item_Count;
                                                nOrder.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
                                                if (string.IsNullOrEmpty(skun.Trim()))
                                                {
                                                    nOrder.genOrderError += "找不到款号:" + skun + "<br>";
                                                }
                                                orderList.Add(nOrder);
                                                #endregion
                                            }
                                            else
                                            {
                                                #region 找到相对应的skun
                                                findDealCode = nOrder.deal_code;
                                                Order p = orderList.Find(FindOrder);
                                                if (string.IsNullOrEmpty(skun.Trim()))
                                                {
                                                    p.genOrderError += "找不到款号:" + skun + "<br>";
                                                }
                                                OrderItem oItem = GetOrderItem(skun, itemQty, oriAmout, newPrice);
                                                itemCode = oItem.item_code;
                                                OrderItem oPItem = p.item_list.Find(ItemFinder);
                                                if (oPItem != null)
                                                {
                                                    // Lines are merged only when the existing and new
                                                    // counts have the same sign. A sale and a return of
                                                    // the same skun stay as separate lines, which also
                                                    // keeps the average from dividing by zero.
                                                    if ((oPItem.item_Count * oItem.item_Count) > 0)
                                                    {
                                                        decimal originalAmount = oPItem.item_Count * oPItem.item_RetailPrice;
                                                        decimal newAmount = originalAmount + oItem.item_Count * oItem.item_RetailPrice;
                                                        int originalQ = oPItem.item_Count;
                                                        int newQ = originalQ + oItem.item_Count;
                                                        oPItem.item_Count = newQ;
                                                        oPItem.item_RetailPrice = decimal.Round(newAmount / newQ, 4);
                                                        p.totalCash = p.totalCash - originalAmount + oPItem.item_Count * oPItem.item_RetailPrice;
                                                    }
                                                    else
                                                    {
                                                        p.item_list.Add(oItem);
                                                        p.totalCash += oItem.item_RetailPrice * oItem.item_Count;
                                                    }
                                                }
                                                else
                                                {
                                                    p.item_list.Add(oItem);
                                                    p.totalCash += oItem.item_RetailPrice * oItem.item_Count;
                                                }
                                                #endregion
                                            }
                                            #endregion
                                        }
                                    }
                                }
                                // Renamed only after every row has been read. If a row throws, the
                                // file keeps its name, but rows already added to orderList are
                                // still returned.
                                File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));
                            }
                            catch (Exception ex)
                            {
                                // Each failing file sends its own mail with the exception text and
                                // path, and processing continues with the next file.
                                StringBuilder strHTML = new StringBuilder();
                                strHTML.AppendLine("<span>" + VelreTraSetting.UNION_MALL_ID + "拉单调整错误信息:");
                                strHTML.AppendLine("</br>");
                                strHTML.AppendLine("错误:" + ex.Message);
                                strHTML.AppendLine("</br>");
                                strHTML.AppendLine("文件:" + srcfile.ToString());
                                strHTML.AppendLine("</br>");
                                strHTML.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + "拉单调整错误信息", strHTML.ToString());

                            }
                        }
                        #endregion
                    }
                }
            }
            return orderList;
        }

        /// <summary>
        /// Predicate for List.Find. It matches lines whose item_code equals the shared itemCode
        /// field, so the caller must set that field first.
        /// </summary>
        private bool ItemFinder(OrderItem item)
        {
            bool found = false;
            if (item.item_code == itemCode)
            {
                found = true;
            }
            return found;
        }

        /// <summary>
        /// finder of Order by dealcode
        /// </summary>
        /// <param name="order">orderList</param>
        /// <returns></returns>
        public bool FindOrder(Order order)
        {
            // Compares with the shared findDealCode field. Callers assign it immediately before
            // each orderList.Find.
            return order.deal_code == findDealCode;
        }

        /// <summary>
        /// Always builds a fresh Order, since the passed order is replaced. The deal code is shop,
        /// strTime, type and seqn separated by spaces, for example "&lt;shop&gt; &lt;date&gt; S 1".
        /// strTime is used for both create_time and pay_time, which callers later parse with
        /// DateTime.Parse.
        /// </summary>
        private Order GetNewOrder(Order order, string strTime, string type, int seqn)
        {
            #region newOrder
            order = new Order();
            //dealcode unique, union id and date time
            string dealCode = VelreTraSetting.UNION_MALL_SHOP + " " + strTime + " " + type + " " + seqn.ToString();
            order.deal_code = dealCode;
            order.shop = VelreTraSetting.UNION_MALL_SHOP;
            // "999" is the same literal the callers pass to GenCrctdr.
            order.crid = "999";
            order.employee = "order_clerk";
            order.buyer_name = VelreTraSetting.UNION_MALL_EMAIL;
            order.buyer_uin = VelreTraSetting.UNION_MALL_EMAIL;
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = strTime;
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time = strTime;
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = VelreTraSetting.UNION_MALL_EMAIL;
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
            #endregion
            return order;
        }

        /// <summary>
        /// Same fixed buyer, address and payment fields as GetNewOrder, but it takes the deal code
        /// as given and sets crid to "888".
        /// </summary>
        private Order GetNewOrder2(Order order, string strTime, string dealcode)
        {
            #region newOrder
            order = new Order();

            order.deal_code = dealcode;
            order.shop = VelreTraSetting.UNION_MALL_SHOP;
            order.crid = "888";
            order.employee = "order_clerk";
            order.buyer_name = VelreTraSetting.UNION_MALL_EMAIL;
            order.buyer_uin = VelreTraSetting.UNION_MALL_EMAIL;
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = strTime;
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time = strTime;
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = VelreTraSetting.UNION_MALL_EMAIL;
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = VelreTraSetting.UNION_MALL_EMAIL;
            #endregion
            return order;
        }

        /// <summary>
        /// Builds one order line whose code and skun are both the given skun. nri is the amount for
        /// the whole line, so the retail price is nri divided by |qty| and rounded to 4 places, for
        /// example 250 and qty -2 give 125.0000. A qty of 0 throws DivideByZeroException.
        /// </summary>
        private OrderItem GetOrderItem(string skun, int qty, decimal ori, decimal nri)
        {
            OrderItem orderItem = new OrderItem();
            orderItem.item_code = skun;
            orderItem.item_Count = qty;
            orderItem.item_DetailLink = string.Empty;
            orderItem.item_name = string.Empty;
            orderItem.item_originalPrice = ori;
            orderItem.item_RetailPrice = decimal.Round(nri / Math.Abs(qty), 4);
            orderItem.skun = orderItem.item_code;
            return orderItem;
        }

        /// <summary>
        /// GETs a page through the current login session.
        /// </summary>
        private string GetHtml(string url)
        {
            bool got = true;
            string em = string.Empty;
            StringBuilder outputHtml = new StringBuilder();
            string line;
            // Up to three attempts. The first full read ends the loop. Each attempt starts from an
            // empty page. If all three fail, the failure is logged and what the last attempt read
            // is returned. An empty string simply makes the table regexes fail, so no orders are produced.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    outputHtml.Clear();
                    System.Net.HttpWebResponse response = _px.GetResource(url);
                    Stream Answer = response.GetResponseStream();
                    // StreamReader without an encoding argument decodes as UTF-8 (detecting a
                    // byte-order mark), independent of _enc.
                    TextReader textReader = new StreamReader(Answer);
                    do
                    {
                        line = textReader.ReadLine();
                        // Each line is trimmed and appended without a newline, so the whole page
                        // becomes one line. That is what lets the table regexes, which lack
                        // Singleline, match across the page's original lines.
                        if (line != null) outputHtml.Append(line.Trim());
                    }
                    while (line != null);
                    Answer.Close();
                    got = false;
                    break;
                }
                catch (Exception exp)
                {
                    em = exp.Message;
                }
            }
            if (got) Log(url + "网页获取出错" + em, "F");
            // Tabs inside lines are also removed, so patterns can assume tags directly follow each
            // other.
            return outputHtml.ToString().Replace("\t","");
        }

        /// <summary>
        /// Same retry and read logic as the GET overload, but posts the date filter. begin and end
        /// are sent as text in the caller's yyyy-MM-dd form, and filter[year] is fixed to "all".
        /// </summary>
        private string GetHtml(string url, string begin, string end)
        {
            bool got = true;
            string em = string.Empty;
            StringBuilder outputHtml = new StringBuilder();
            string line;
            IDictionary<string, string> srcParams = new Dictionary<string, string>();
            srcParams.Add("filter[end]", end);
            srcParams.Add("filter[start]", begin);
            srcParams.Add("filter[year]", "all");
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    outputHtml.Clear();
                    System.Net.HttpWebResponse response = _px.PostData(url, srcParams, _enc);
                    Stream Answer = response.GetResponseStream();
                    TextReader textReader = new StreamReader(Answer);
                    do
                    {
                        line = textReader.ReadLine();
                        if (line != null) outputHtml.Append(line.Trim());
                    }
                    while (line != null);
                    Answer.Close();
                    got = false;
                    break;
                }
                catch (Exception exp)
                {
                    em = exp.Message;
                }
            }
            if (got) Log(url + "网页获取出错" + em, "F");
            return outputHtml.ToString().Replace("\t", "");
        }
        
        /// <summary>
        /// Per-instance run state for DownloadStockOrder. count becomes 1 after a run and cdate
        /// records that day of the month. cdate starts at 0, which no Day matches, so the first
        /// call always resets count.
        /// </summary>
        private int count = 0;
        private int cdate;
        /// <summary>
        /// Restock and stock snapshot, limited to one run per day. It runs only in minutes 0–9 of
        /// 9:00 or 16:00 and only while count is 0. Each partner replenishment order becomes a
        /// picking through PickingBuilder unless it was already handled, then the unordered product
        /// quantities are saved under one timestamp.
        /// </summary>
        public void DownloadStockOrder()
        {
            string status = string.Empty;
            //拉订单
            int hour = DateTime.Now.Hour;
            int date = DateTime.Now.Day;
            int minite = DateTime.Now.Minute;
            // Only the day of the month is compared, so the counter resets when the day number
            // changes.
            if (date != cdate)//新的一天，初始化次数
            {
                count = 0;
            }
            // Once a run has finished, count stays 1 until the day changes. A run in the 9:00
            // window therefore also suppresses the 16:00 window of the same day.
            if (count == 1)//已处理完当天订单，等待次日订单处理
            {
            }
            else if (hour != 16 && hour != 9)//9点和16点处理
            {
                count = 0;
            }
            else if (minite != 0 && minite != 1 && minite != 2 && minite != 3 && minite != 4 && minite != 5 && minite != 6 && minite != 7 && minite != 8 && minite != 9)//整点后10分钟内处理订单
            {
                count = 0;
            }
            else
            {
                // getOdrInfos fills status by reference, and status is not read here.
                List<VirtualWare.OrderInfo> infos = VController.getOdrInfos(ref status);
                DateTime upTime = DateTime.Now;
                DateTime downTime = DateTime.Now;
                try
                {
                    foreach (VirtualWare.OrderInfo info in infos)
                    {
                        //输出订单数据集
                        DataTable detailTable = new DataTable();
                        detailTable.Columns.Add("Sku", Type.GetType("System.String"));
                        detailTable.Columns.Add("Qty", Type.GetType("System.Int32"));
                        DataRow detailrow = null;
                        int qty = 0;
                        foreach (VirtualWare.Ware ware in info._wareS)
                        {
                            string sku = ware._skuID;
                            int number = ware._quantity;
                            detailrow = detailTable.NewRow();
                            detailrow[0] = sku;
                            detailrow[1] = number;
                            detailTable.Rows.Add(detailrow);
                            qty += number;
                        }
                        // Orders that CheckStockOrder already knows for this shop are skipped, so
                        // repeated runs do not create a second picking.
                        if (!UnionMallBll.UMOrderBLL.Instance.CheckStockOrder(VelreTraSetting.UNION_MALL_SHOP, info._orderID))//取消补货单重复
                        {
                            // Only a positive quantity total gets a picking. An order with zero or
                            // negative total only triggers a mail, which shows the same qty value
                            // in both count lines.
                            if (qty > 0)
                            {
                                VJBLL.PickingBuilder pbuilder = new VJBLL.PickingBuilder();
                                pbuilder.AutoGenPicking(VelreTraSetting.UNION_MALL_SHOP, "CA199", upTime, downTime, info._orderID, detailTable);
                            }
                            else
                            {
                                System.Text.StringBuilder strHTML = new System.Text.StringBuilder();
                                strHTML.AppendLine("<span>" + VelreTraSetting.UNION_MALL_ID + "自动补货:");
                                strHTML.AppendLine("</br>");
                                strHTML.AppendLine("补货单号:" + info._orderID);
                                strHTML.AppendLine("</br>");
                                strHTML.AppendLine("订单SKU数量:" + qty.ToString());
                                strHTML.AppendLine("</br>");
                                strHTML.AppendLine("实际SKU数量:" + qty.ToString());
                                strHTML.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + " 自动补货出错", strHTML.ToString());

                            }
                        }
                    }
                }
                catch (InvalidOperation op)
                {
                    // Only InvalidOperation is caught here, and its What and Why go into the mail.
                    // The orders after the failing one are not processed, yet count is still set
                    // below.
                    StringBuilder strHTML = new StringBuilder();
                    strHTML.AppendLine("<span>" + VelreTraSetting.UNION_MALL_ID + " 自动补货Error:");
                    strHTML.AppendLine("</br>");
                    strHTML.AppendLine("错误:" + op.What);
                    strHTML.AppendLine("</br>");
                    strHTML.AppendLine("错误信息:" + op.Why);
                    strHTML.AppendLine("</br>");
                    strHTML.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VelreTraSetting.UNION_MALL_ID, "C"), VelreTraSetting.UNION_MALL_ID + " 自动补货出错", strHTML.ToString());

                }
                // Set after the order loop whether or not it failed, so the window is not retried
                // the same day.
                count = 1;
                cdate = DateTime.Now.Day;

                //获取库存数据
                string siteTime = DateTime.Now.ToString("yyyyMMddHHmm");
                // Every product row is saved under the same minute stamp siteTime.
                // RemoveHoldBySiteTime is then called with that stamp once all rows are written.
                List<VirtualWare.Ware> products = VController.getUnOdredProductInfos(ref status);
                foreach (VirtualWare.Ware ware in products)
                {
                    string sku = ware._skuID;
                    int number = ware._quantity;
                    UnionMallBll.UMOrderBLL.Instance.SaveHoldBySiteTime(VelreTraSetting.UNION_MALL_ID, siteTime, sku, number);
                }
                UnionMallBll.UMOrderBLL.Instance.RemoveHoldBySiteTime(VelreTraSetting.UNION_MALL_ID, siteTime);
            }
        }
        /// <summary>
        /// Reports one packing as shipped. It builds a single OrderInfo from the stored packing
        /// record, with the packing id also used as the shipment code, then calls ConfirmStockOrder
        /// and ConfirmDelivery in that order and logs the status after each.
        /// </summary>
        public void SendGood(string pakingID)
        {
            string status = string.Empty;
            List<VirtualWare.OrderInfo> infos = new List<VirtualWare.OrderInfo>();
            VirtualWare.OrderInfo info = new VirtualWare.OrderInfo();
            // GetPaking maps the packing id back to the partner's order id for this shop.
            info._orderID = UnionMallBll.UMOrderBLL.Instance.GetPaking(VelreTraSetting.UNION_MALL_SHOP, pakingID);
            info._shipCompany = VelreTraSetting.UNION_MALL_SHIPCMP;
            info._shipCode = pakingID;//运单=发货单
            DataTable dt = UnionMallBll.UMOrderBLL.Instance.GetPakingDetail(pakingID);
            foreach (DataRow row in dt.Rows)
            {
                VirtualWare.Ware ware = new VirtualWare.Ware();
                // Direct casts need kdskun to be a string and kdaqty an int. A DBNull or other
                // type throws InvalidCastException.
                ware._skuID = (string)row["kdskun"];
                ware._quantity = (int)row["kdaqty"];
                info._wareS.Add(ware);
            }
            infos.Add(info);
            // The same infos list and status variable are used for both calls, and status is
            // logged after each one.
            VController.ConfirmStockOrder(infos, ref status);

            Log(status);

            VController.ConfirmDelivery(infos, ref status);

            Log(status);
        }

        /// <summary>
        /// 统计商品列表是否已经含有销售记录
        /// </summary>
        /// <param name="posshop">商店</param>
        /// <param name="Item">一个单独的Item</param>
        /// <param name="newQuty">newItem数量</param>
        /// <param name="fdat">开始</param>
        /// <param name="tdat">结束</param>
        /// <returns>spitItem</returns>
        private spitItem filterSkunQty(string posshop, spitItem Item, int newQuty, DateTime fdat, DateTime tdat)
        {
            // Reads all recorded sales of posshop between fdat and tdat and keeps the row whose
            // sku equals Item._skun. If several rows match, the last one's quantity and amount are
            // used. With no match soldQuty is 0, so the item passes unchanged unless newQuty is
            // also 0.
            int soldQuty = 0;
            decimal soldAmount = 0;
            Tiger.EShop.Entity.SalesTransactionDS.AmazonSalesItemRow[] aryRow = (Tiger.EShop.Entity.SalesTransactionDS.AmazonSalesItemRow[])Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GetSalesItemByShop(posshop, fdat, tdat).Select(String.Format("sku='{0}'", Item._skun));
            foreach (Tiger.EShop.Entity.SalesTransactionDS.AmazonSalesItemRow row in aryRow)
            {
                soldQuty = row.Quantity;
                soldAmount = row.Amount;
            }

            // Equal quantities mean the month already matches and _qty becomes 0. Otherwise both
            // values become differences, for example scraped 2 for 200 against recorded 1 for 100
            // gives 1 for 100.
            if (newQuty == soldQuty)
                Item._qty = 0;//Remove
            else
            {
                Item._qty = newQuty - soldQuty;
                Item._amount = Item._amount - soldAmount;
            }
            return Item;
        }

        /// <summary>
        /// 取得已有销售记录但对单中没有的SKU，数量取反
        /// </summary>
        private List<spitItem> filterSkunQty2(string posshop, DateTime fdat, DateTime tdat, DataTable dts)
        {
            // Returns, for each recorded sale with non-zero quantity whose SKU is not a skun in
            // dts, an item with the quantity negated, for example recorded 3 becomes -3. dts holds
            // the skuns as replaced by union_getstyleID.
            List<spitItem> spitItems = new List<spitItem>();

            Tiger.EShop.Entity.SalesTransactionDS.AmazonSalesItemDataTable dtquery = Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GetSalesItemByShop(posshop, fdat, tdat);
            foreach (Tiger.EShop.Entity.SalesTransactionDS.AmazonSalesItemRow salesRow in dtquery.Rows) //select by shop
            {
                if (salesRow.Quantity != 0)
                {
                    // The SKU is quoted directly into the DataTable filter, so a quote inside a
                    // SKU changes the expression.
                    DataRow[] drs = dts.Select("skun='" + salesRow.SKU + "'");
                    if (drs.Length == 0)
                    {
                        spitItem spitem = new spitItem(salesRow.SKU, -1 * salesRow.Quantity, salesRow.Amount);
                        spitItems.Add(spitem);
                    }
                }
            }
            return spitItems;
        }

    }
}
