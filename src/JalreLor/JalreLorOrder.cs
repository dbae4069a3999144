/*
 * Syncs a supplier portal with a mall shop. It scrapes sale and return rows from HTML pages, or
 * reads them from ADJUST spreadsheets, folds them into Order objects grouped by deal code, and
 * saves them through OrderController. It also turns replenishment orders from
 * VirtualWare.Controller into picking lists and confirms finished packings back upstream. Page
 * scraping needs Login to create the SimpleProxy session before either GetHtml overload, and every
 * page is flattened onto one line so the row regexes can match. Grouping calls List.Find with
 * ItemFinder and FindOrder, which read the instance fields itemCode and findDealCode, and
 * DownloadStockOrder keeps count and cdate between calls to limit itself to one run per qualifying
 * hour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Tiger.EShop.BusinessLogic;
using System.Text;
using Tiger.Web;
using Tiger.Common;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;
using UnionMallBll;
using System.Collections;

using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
namespace UnionMallSync.JalreLor
{
    /// <summary>
    /// Instance fields carry state between calls: the session proxy, the once-per-hour guard for
    /// replenishment and the search keys read by the List.Find predicates.
    /// </summary>
    public class JalreLorOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Session proxy assigned only in Login and reused by both GetHtml overloads; while it is
        /// null, each fetch attempt throws inside the retry loop and an empty string comes back.
        /// </summary>
        SimpleProxy _px = null;
        /// <summary>
        /// Code page used both to encode the login and filter form posts and to decode every
        /// response stream.
        /// </summary>
        Encoding _enc = Encoding.GetEncoding(936);//936 

        /// <summary>
        /// Captures the inner HTML of the first summary table on the list page.
        /// </summary>
        Regex mytablePattern = new Regex("<table class=\"mytable\".*?>(.*?)</table>");
        /// <summary>
        /// Matches one summary row; group 2 is the bold count compared with "0" and group 7 is the
        /// relative href of the detail link, which is appended to the host.
        /// </summary>
        Regex mytrtdPattern = new Regex("<tr><td>(.*?)</td><td><font.*?><b>(.*?)</b></font></td><td>(.*?)</td><td><font.*?><b>(.*?)</b></font></td><td>(.*?)</td><td>(.*?)</td><td>\\[<a href=\"(.*?)\" target=\"_blank\">详情</a>\\]</td></tr>");

        /// <summary>
        /// Captures the inner HTML of the detail table on each detail page.
        /// </summary>
        Regex viewtablePattern = new Regex("<table id=\"table_view1\".*?>(.*?)</table>");
        /// <summary>
        /// Matches one detail row. Groups read later: 2 deal time, 4 deal number (link text), 6
        /// item code, 7 size, 8 quantity, 9 original price, 10 a value passed straight to the sale
        /// log, 11 amount, 12 the row type inside the font tag; the HTML comment cell is literal
        /// text in the pattern and still yields group 5.
        /// </summary>
        Regex viewtrtdPattern = new Regex(@"<tr><td>(.*?)</td><td>(.*?)</td><td><a href=""(.*?)"".*?>(.*?)</a></td><!-- <td>(.*?)</td> --><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td><font.*?>(.*?)</font></td></tr>");

        Regex pagePattern = new Regex(@"共(\d+)条记录");
        Regex tblistPattern = new Regex(@"<table class=""tbList"">.*?</table>");
        Regex trlistPattern = new Regex(@"<tr><td>(.*?)</td><td><a.*?>(.*?)</a></td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td class=""tdLastBorderNorm"">(.*?)</td></tr>");

        /// <summary>
        /// One shared controller whose connection settings are rewritten on every read of
        /// VController.
        /// </summary>
        VirtualWare.Controller _vController = new VirtualWare.Controller();

        /// <summary>
        /// Set to 1 once DownloadStockOrder finishes a run within a qualifying hour and reset to 0
        /// outside those hours or on a new day; while it is 1 further calls return at once.
        /// </summary>
        int count = 0;
        OrderController myController;
        /// <summary>
        /// Lazily creates one OrderController on first read and returns that same instance
        /// afterwards.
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
        /// Copies host, pid and sign key from JalreLorSetting onto the shared controller on each
        /// read, so changed settings apply from the next access.
        /// </summary>
        public VirtualWare.Controller VController
        {
            get
            {
                _vController.host = JalreLorSetting.Host;
                _vController.pid = JalreLorSetting.Pid;
                _vController.sign_key = JalreLorSetting.Sign_key;
                return _vController;
            }
        }
        public void SaveOrder()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Maps the interface download to the replenishment run, which itself decides by the clock
        /// whether to do any work.
        /// </summary>
        public void Download()
        {
            DownloadStockOrder();
        }
        /// <summary>
        /// The ID passed in is treated as a packing ID and handed to SendGood for upstream
        /// confirmation.
        /// </summary>
        public void Completed(string OrderID)
        {
            SendGood(OrderID);
        }

        public void Cancel()
        {
            throw new NotImplementedException();
        }
        public void Cancel(string orderid)
        {
        }
        public void Refund()
        {
            throw new NotImplementedException();
        }
        public void ClearSendGood()
        {
            throw new NotImplementedException();
        }
        public void GotAPayment(string OrderID)
        {
            throw new NotImplementedException();
        }
        public void VerifyOrder(string OrderID)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Starts a new session by posting the signin form with user and password taken from
        /// appSettings. Returns true when the proxy yields any response and false on a null
        /// response or any exception; _px is replaced even when the login fails.
        /// </summary>
        private bool Login()
        {
            try
            {
                _px = new SimpleProxy();
                string url = string.Format("http://admin.supplier-portal.example/supplier/login/index");
                IDictionary<string, string> parameters = new Dictionary<string, string>();

                parameters.Add("act", "signin");
                parameters.Add("password", System.Configuration.ConfigurationManager.AppSettings["JalreLorPassword"]);
                parameters.Add("username", System.Configuration.ConfigurationManager.AppSettings["JalreLorUser"]);

                // Only a non-null response is checked; neither the status code nor the page
                // content is inspected.
                HttpWebResponse hwr = _px.Init(url, parameters, _enc);
                if (hwr != null)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Pulls the month-to-date list page, follows each summary row with a non-zero count to its
        /// detail page, and turns every detail row into an OrderItem merged into an order by deal
        /// code. Each non-zero row is also logged through SaveMallSaleVELRETRA. Any parse exception
        /// propagates out of the method; a page with no matching table yields an empty list.
        /// </summary>
        private List<Order> DownLoadOrder()
        {
            List<Order> myOrderList = new List<Order>();

            string strbegin, strend, url,html;
            
            DateTime beginDay = DateTime.Now;
            beginDay = beginDay.AddDays(-1);
            strbegin = beginDay.ToString("yyyy-MM-dd");

            DateTime endDay = DateTime.Now;
            endDay = endDay.AddDays(-1);
            // strbegin is yesterday and strend is the first day of yesterday's month, so a run on
            // the 1st reaches back over the whole previous month.
            strend = endDay.ToString("yyyy-MM-")+"01";

            url = "http://admin.supplier-portal.example/supplier/zsupplier/detail_all";
            // The arguments are swapped relative to the parameter names: filter[start] receives
            // the month's first day and filter[end] receives yesterday, so a run on the 15th asks
            // for the 1st through the 14th.
            html = GetHtml(url, strend, strbegin);

            Match match = mytablePattern.Match(html);
            if (match.Success)
            {
                string table = match.Groups[1].Value;
                Match matchtd = mytrtdPattern.Match(table);
                while (matchtd.Success)
                {
                    // Sequence counters for split sale and return orders restart at 0 for every
                    // summary row.
                    int intseqns = 0;
                    int intseqnr = 0;
                    string skunCount = matchtd.Groups[2].Value;
                    // Rows whose count text is exactly "0" are skipped without fetching a detail
                    // page.
                    if (skunCount != "0")
                    {
                        string viewUrl = "http://admin.supplier-portal.example" + matchtd.Groups[7].Value;
                        // html is reused; an empty string from a failed fetch just fails the table
                        // match and the row contributes nothing.
                        html = GetHtml(viewUrl);
                        Match matchview = viewtablePattern.Match(html);
                        if (matchview.Success)
                        {
                            string tableview = matchview.Groups[1].Value;
                            Match matchviewtd = viewtrtdPattern.Match(tableview);
                            while (matchviewtd.Success)
                            {
                                string deal_time = matchviewtd.Groups[2].Value;
                                string deal_no = matchviewtd.Groups[4].Value;
                                // Removes the 货号 and 作废 markers and all spaces so only the code
                                // characters remain.
                                string item_code = matchviewtd.Groups[6].Value.Replace("货号", "").Replace("作废", "").Replace(" ", "");
                                string skunBase = string.Empty;
                                string colorid = string.Empty;

                                // A 13-character code splits into an 11-character base and a
                                // 2-character colour; any other length takes 8 characters plus
                                // "001" as the base and characters 8–9 as the colour, e.g.
                                // "1234567890" gives base "12345678001" and colour "90". A code
                                // shorter than 10 characters throws ArgumentOutOfRangeException.
                                if (item_code.Length == 13)
                                {
                                    skunBase = item_code.Substring(0, 11);
                                    colorid = item_code.Substring(11, 2);
                                }
                                else
                                {
                                    skunBase = item_code.Substring(0, 8)+"001";
                                    colorid = item_code.Substring(8, 2);
                                }

                                string sizeid = matchviewtd.Groups[7].Value;
                                // Size "F" becomes "99"; any other size is resolved by
                                // Tools.Instance.getSizeId from the first 8 code characters and
                                // the size text.
                                if (sizeid == "F")
                                    sizeid = "99";
                                else
                                    sizeid = Tools.Instance.getSizeId(item_code.Substring(0, 8), sizeid);
                                // SKU is base, colour and size concatenated, e.g. "12345678001" +
                                // "90" + "99".
                                string skun = skunBase + colorid + sizeid;
                                int skun_qty = 0;
                                // Only a type column equal to 卖货 gives a positive quantity; every
                                // other type is negated, so returns carry negative counts. A
                                // non-numeric quantity throws FormatException.
                                if (matchviewtd.Groups[12].Value == "卖货")
                                    skun_qty = int.Parse(matchviewtd.Groups[8].Value);
                                else
                                    skun_qty = -int.Parse(matchviewtd.Groups[8].Value);
                                decimal skun_op = decimal.Parse(matchviewtd.Groups[9].Value);
                                decimal amount = decimal.Parse(matchviewtd.Groups[11].Value);
                                // rate is the row amount divided by 0.82, e.g. amount 82 gives
                                // 100; GetOrderItem later divides it by the absolute quantity.
                                decimal rate = amount / 0.82m;
                                // Zero-quantity rows are dropped before logging, and the match
                                // must be advanced here because continue skips the NextMatch at
                                // the bottom of the loop.
                                if (skun_qty == 0)
                                {
                                    matchviewtd = matchviewtd.NextMatch();
                                    continue;
                                }

                                // Every non-zero row is recorded with its raw size text and type,
                                // independently of how it is grouped below; the two trailing
                                // arguments are passed empty.
                                UMOrderBLL.Instance.SaveMallSaleVELRETRA(DateTime.Parse(deal_time), deal_no, item_code, matchviewtd.Groups[7].Value, skun_qty, skun_op, matchviewtd.Groups[10].Value, amount, matchviewtd.Groups[12].Value,string.Empty,string.Empty);
                                
                                ////查看唯一订单
                                Order order = new Order();
                                string dealcode = string.Empty;

                                if (skun_qty > 0)
                                {
                                    // Deal code is shop, deal time text, direction and counter:
                                    // sales use " S " with the sale counter, returns " R " with
                                    // the return counter, so sales and returns at the same time
                                    // land in separate orders.
                                    dealcode = JalreLorSetting.UNION_MALL_SHOP + " TELDATIX " + deal_time + " S " + intseqns.ToString();
                                }
                                else
                                {
                                    dealcode = JalreLorSetting.UNION_MALL_SHOP + " TELDATIX " + deal_time + " R " + intseqnr.ToString();
                                }
                                order.deal_code = dealcode;

                                // OrderCompare decides whether an order with this deal code
                                // already exists; the temporary order here carries nothing but the
                                // deal code.
                                if (!myOrderList.Contains(order, new OrderCompare()))
                                {
                                    // GetNewOrder discards the temporary object and returns a
                                    // fully populated order built from the same time, direction
                                    // and counter.
                                    if (dealcode.Contains("S"))
                                        order = GetNewOrder(order, deal_time, "S", intseqns);
                                    else
                                        order = GetNewOrder(order, deal_time, "R", intseqnr);

                                    OrderItem orderitem = GetOrderItem(skun, skun_qty, skun_op, rate);
                                    order.item_list.Add(orderitem);
                                    // totalCash starts as this first line's value, which is
                                    // negative for a return.
                                    order.totalCash = orderitem.item_RetailPrice * orderitem.item_Count;
                                    order.alyPayID = JalreLorSetting.UNION_MALL_EMAIL;
                                    if (string.IsNullOrEmpty(skun.Trim()))
                                    {
                                        order.genOrderError += "找不到款号:" + skun + "<br>";
                                    }
                                    myOrderList.Add(order);
                                }
                                else
                                {
                                    if (order.item_list.Count < 200)
                                    {
                                        // FindOrder reads findDealCode, so the field is assigned
                                        // immediately before Find, which returns the first order
                                        // with that deal code.
                                        findDealCode = order.deal_code;
                                        Order myorder = myOrderList.Find(FindOrder);
                                        if (string.IsNullOrEmpty(skun.Trim()))
                                        {
                                            myorder.genOrderError += "找不到款号:" + skun + "<br>";
                                        }
                                        OrderItem orderitem = GetOrderItem(skun, skun_qty, skun_op, rate);
                                        // Sets the key that ItemFinder compares with, to look for
                                        // an existing line of the same SKU in the found order.
                                        itemCode = orderitem.item_code;
                                        OrderItem myitem = myorder.item_list.Find(ItemFinder);
                                        if (myitem != null)
                                        {
                                            // Merges into the existing line by weighted average:
                                            // held 2 at 10 (20) plus 1 at 13 gives 3 at 33/3 =
                                            // 11.0000, and totalCash swaps the old 20 for 3 × 11 =
                                            // 33. Rounding to 4 places can leave totalCash
                                            // slightly off the exact sum of row values.
                                            decimal heldAmount = myitem.item_RetailPrice * myitem.item_Count;
                                            decimal mergedAmount = heldAmount + (orderitem.item_Count * orderitem.item_RetailPrice);
                                            int heldCount = myitem.item_Count;
                                            int mergedCount = heldCount + orderitem.item_Count;
                                            myitem.item_Count = mergedCount;
                                            myitem.item_RetailPrice = decimal.Round(mergedAmount / mergedCount, 4);
                                            myorder.totalCash = myorder.totalCash - heldAmount + (myitem.item_Count * myitem.item_RetailPrice);
                                        }
                                        else
                                        {
                                            // A SKU not yet in the order is appended and its value
                                            // added to the running total.
                                            myorder.item_list.Add(orderitem);
                                            myorder.totalCash += orderitem.item_RetailPrice * orderitem.item_Count;
                                        }
                                    }
                                    else
                                    {
                                        // Opens another order for this direction; the counter is
                                        // incremented first so the new deal code differs from
                                        // every earlier one with the same time.
                                        if (dealcode.Contains("S"))
                                        {
                                            intseqns = intseqns + 1;
                                            order = GetNewOrder(order, deal_time, "S", intseqns);
                                        }
                                        else
                                        {
                                            intseqnr = intseqnr + 1;
                                            order = GetNewOrder(order, deal_time, "R", intseqnr);
                                        }
                                        OrderItem orderitem = GetOrderItem(skun, skun_qty, skun_op, rate);
                                        order.item_list.Add(orderitem);
                                        order.totalCash = orderitem.item_RetailPrice * orderitem.item_Count;
                                        order.alyPayID = JalreLorSetting.UNION_MALL_EMAIL;
                                        if (string.IsNullOrEmpty(skun.Trim()))
                                        {
                                            order.genOrderError += "找不到款号:" + skun + "<br>";
                                        }
                                        myOrderList.Add(order);
                                    }
                                }
                                matchviewtd = matchviewtd.NextMatch();
                            }
                        }
                    }
                    matchtd = matchtd.NextMatch();
                }
            }
            return myOrderList;
        }


        /// <summary>
        /// Imports adjustment spreadsheets and persists each order not yet generated. Orders are
        /// sorted with CompareOrder; those with an error text or no items are logged and collected
        /// for mail, the rest get a new union-mall ID, a saved order and a sale transaction. An
        /// exception stops the loop and is mailed, the collected pay dates go to GenCrctdr in the
        /// finally block either way, and accumulated per-order errors are mailed at the end.
        /// </summary>
        public void AdjustOrder()
        {
            string strErrorMessage = string.Empty;
            // Clears the order cache before any GetGenedOrderID lookups in this run.
            OrderManager.Instance.RemoveAllOrderCache();

            Log(JalreLorSetting.UNION_MALL_ID + "拉单调整程序开始:");

            List<Order> list = GetAdjustOrderList();
            list.Sort(new CompareOrder());

            Log(JalreLorSetting.UNION_MALL_ID + "调整订单数量:" + list.Count);

            List<DateTime> dateList = new List<DateTime>();
            try
            {
                foreach (Order order in list)
                {
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        // A non-empty result means this deal code already has a generated order,
                        // so rerunning over the same data does not save it twice.
                        string gen = OrderManager.Instance.GetGenedOrderID(JalreLorSetting.UNION_MALL_ID, order.deal_code);
                        if (string.IsNullOrEmpty(gen))
                        {
                            string ID = OrderManager.Instance.GenNewUnionMallOrderID();
                            Log(JalreLorSetting.UNION_MALL_ID + "拉单开始:" + ID + ":" + order.deal_code);
                            // SaveOrder runs before SaveSaleTransection with the same ID; an
                            // exception in either jumps to the catch and leaves every later order
                            // in the list unprocessed.
                            MyController.SaveOrder(order, ID, JalreLorSetting.UNION_MALL_ID);
                            Log(JalreLorSetting.UNION_MALL_ID + "拉单完成:" + ID + ":" + order.deal_code);

                            //生成销售流成
                            Log(JalreLorSetting.UNION_MALL_ID + "拉销售开始:" + ID + ":" + order.deal_code);
                            MyController.SaveSaleTransection(order, ID);
                            Log(JalreLorSetting.UNION_MALL_ID + "拉销售完成:" + ID + ":" + order.deal_code);
                            // pay_time is the deal time text set by GetNewOrder; each distinct
                            // calendar date is kept once, and only after the sale transaction has
                            // been saved.
                            if (!dateList.Contains(System.DateTime.Parse(order.pay_time).Date))
                            {
                                dateList.Add(System.DateTime.Parse(order.pay_time).Date);
                            }
                        }
                    }
                    else
                    {
                        Log(JalreLorSetting.UNION_MALL_ID + "拉单调整错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        strErrorMessage += string.Format(JalreLorSetting.UNION_MALL_ID + "拉单错调整误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                }
            }
            catch (Exception exx)
            {
                SystemFunction.SendMail(
                    Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "C"),
                    JalreLorSetting.UNION_MALL_ID + "拉单调整错误信息",
                    exx.Message);
            }
            finally
            {
                // Runs even after an exception, covering only the dates of orders completed before
                // it.
                foreach (DateTime date in dateList)
                {
                    MyController.GenCrctdr("CID07", "999", date);
                }
            }

            // Per-order errors are mailed separately from an exception mail, so one run can send
            // both.
            if (!string.IsNullOrEmpty(strErrorMessage))
            {
                SystemFunction.SendMail(
                    Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "C"),
                    JalreLorSetting.UNION_MALL_ID + "拉单调整错误信息",
                    strErrorMessage);
            }

            Log(JalreLorSetting.UNION_MALL_ID + "拉单调整程序结束:");
        }

        /// <summary>
        /// Reads every unprocessed ADJUST spreadsheet from a fixed folder, builds orders with the
        /// same grouping and merging rules as the page download, and renames each fully read file
        /// with the (已完成) prefix so later scans skip it. A file that fails partway is reported by
        /// mail and left unrenamed, while orders already built from its earlier rows stay in the
        /// returned list.
        /// </summary>
        public List<Order> GetAdjustOrderList()
        {
            List<Order> myOrderList = new List<Order>();
            String[] files = Directory.GetFileSystemEntries(@"D:\UnionMall\VelreTra\");

            for (int i = 0; i < files.Length; i++)
            {
                // Skips names already carrying the prefix and names without the text ADJUST; the
                // check is case-sensitive.
                if (Path.GetFileName(files[i]).StartsWith("(已完成)") || !Path.GetFileName(files[i]).Contains("ADJUST"))
                {
                    continue;
                }

                int pos = files[i].IndexOf(".");
                // Takes the full path from its first dot onward, so both .xls and .xlsx names
                // pass.
                if (pos > 0 && files[i].Substring(pos, files[i].Length - pos).Contains(".xls"))
                {
                    string FilePath = files[i];
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            // The upper-cased file name minus .XLSX becomes part of every deal
                            // code, so rows from differently named files never share an order; an
                            // .xls name keeps its extension.
                            string FileNme = Path.GetFileName(FilePath).ToUpper().Replace(".XLSX", "");
                            string sql = "SELECT * FROM [Sheet1$]";
                           // Reads Sheet1 through Tools.Instance.ImportFromExcel; columns are used
                           // by position below.
                           DataTable dt = Tools.Instance.ImportFromExcel(FilePath, sql).Tables[0];
                            // Every order from this file is dated today, whatever dates the rows
                            // hold.
                            string deal_time = DateTime.Today.ToString("yyyy-MM-dd");
                            // One sequence counter per file, shared by sales and returns.
                            int intseq = 0;

                            foreach (DataRow dr in dt.Rows)
                            {
                                string deal_no = dr[2].ToString().Trim();
                                // Rows with an empty column 2 are skipped, which also passes over
                                // blank trailing rows.
                                if (string.IsNullOrEmpty(deal_no)) continue;

                                // The cell is prefixed with "0" and always sliced as an
                                // 8-character base plus "001" and a 2-character colour, e.g.
                                // "123456789" becomes "0123456789" with base "01234567001" and
                                // colour "89". Fewer than 9 characters in the cell throws and
                                // fails the whole file.
                                string item_no = ("0" + dr[3].ToString().Trim());
                                string skunBase = item_no.Substring(0, 8) + "001";
                                string colorid = item_no.Substring(8, 2);
                                string sizeid = dr[4].ToString().Trim();
                                if (sizeid == "F")
                                    sizeid = "99";
                                else
                                    sizeid = Tools.Instance.getSizeId(item_no.Substring(0, 8), sizeid);
                                string skun = skunBase + colorid + sizeid;
                                int skun_qty = 0;
                                // Column 9 decides the direction as on the portal page; column 5
                                // is the quantity, column 6 the original price and column 8 the
                                // amount.
                                if (dr[9].ToString().Trim() == "卖货")
                                    skun_qty = int.Parse(dr[5].ToString().Trim());
                                else
                                    skun_qty = -int.Parse(dr[5].ToString().Trim());
                                decimal skun_op = decimal.Parse(dr[6].ToString().Trim());
                                decimal amount = decimal.Parse(dr[8].ToString().Trim());
                                decimal rate = amount / 0.82m;
                                if (skun_qty == 0) continue;

                                //解析订单
                                Order order = new Order();
                                // The file name stands in for S or R, so sales and returns from
                                // one file share an order.
                                string dealcode = JalreLorSetting.UNION_MALL_SHOP + " TELDATIX " + deal_time + " " + FileNme + " " + intseq.ToString();
                                order.deal_code = dealcode;

                                if (!myOrderList.Contains(order, new OrderCompare()))
                                {

                                    order = GetNewOrder(order, deal_time, FileNme, intseq);

                                    OrderItem orderitem = GetOrderItem(skun, skun_qty, skun_op, rate);
                                    order.item_list.Add(orderitem);
                                    order.totalCash = orderitem.item_RetailPrice * orderitem.item_Count;
                                    order.alyPayID = JalreLorSetting.UNION_MALL_EMAIL;
                                    if (string.IsNullOrEmpty(skun.Trim()))
                                    {
                                        order.genOrderError += "找不到款号:" + skun + "<br>";
                                    }
                                    myOrderList.Add(order);
                                }
                                else
                                {
                                    if (order.item_list.Count < 200)
                                    {
                                        findDealCode = order.deal_code;
                                        Order myorder = myOrderList.Find(FindOrder);
                                        if (string.IsNullOrEmpty(skun.Trim()))
                                        {
                                            myorder.genOrderError += "找不到款号:" + skun + "<br>";
                                        }
                                        OrderItem orderitem = GetOrderItem(skun, skun_qty, skun_op, rate);
                                        itemCode = orderitem.item_code;
                                        OrderItem myitem = myorder.item_list.Find(ItemFinder);
                                        if (myitem != null)
                                        {
                                            // Lines merge only when both counts have the same
                                            // sign: a sale and a return of one SKU stay as
                                            // separate lines, and the merged count never reaches
                                            // zero.
                                            if ((myitem.item_Count * orderitem.item_Count) > 0)
                                            {
                                                decimal heldAmount = myitem.item_Count * myitem.item_RetailPrice;
                                                decimal mergedAmount = heldAmount + (orderitem.item_Count * orderitem.item_RetailPrice);
                                                int heldCount = myitem.item_Count;
                                                int mergedCount = heldCount + orderitem.item_Count;
                                                myitem.item_Count = mergedCount;
                                                myitem.item_RetailPrice = Decimal.Round(mergedAmount / mergedCount, 4);
                                                myorder.totalCash = myorder.totalCash - heldAmount + (myitem.item_Count * myitem.item_RetailPrice);
                                            }
                                            else
                                            {
                                                myorder.item_list.Add(orderitem);
                                                myorder.totalCash += orderitem.item_RetailPrice * orderitem.item_Count;
                                            }

                                        }
                                        else
                                        {
                                            myorder.item_list.Add(orderitem);
                                            myorder.totalCash += orderitem.item_RetailPrice * orderitem.item_Count;
                                        }
                                    }
                                    else
                                    {
                                        // Opens the next order for this file under an incremented
                                        // sequence number.
                                        intseq = intseq + 1;
                                        order = GetNewOrder(order, deal_time, FileNme, intseq);

                                        OrderItem orderitem = GetOrderItem(skun, skun_qty, skun_op, rate);
                                        order.item_list.Add(orderitem);
                                        order.totalCash = orderitem.item_RetailPrice * orderitem.item_Count;
                                        order.alyPayID = JalreLorSetting.UNION_MALL_EMAIL;
                                        if (string.IsNullOrEmpty(skun.Trim()))
                                        {
                                            order.genOrderError += "找不到款号:" + skun + "<br>";
                                        }
                                        myOrderList.Add(order);
                                    }
                                }
                            }

                            // Renaming happens only after every row has parsed; it sits inside the
                            // try, so a failed rename is mailed like a parse failure.
                            File.Move(files[i], Path.GetDirectoryName(files[i]) + "\\(已完成)" + Path.GetFileName(files[i]));
                        }
                        catch (Exception exx)
                        {
                            // Builds an HTML mail naming the error message and the file path.
                            StringBuilder mb = new StringBuilder();
                            mb.AppendLine("<span>"+JalreLorSetting.UNION_MALL_ID + "拉单调整错误信息:");
                            mb.AppendLine("</br>");
                            mb.AppendLine("错误:" + exx.Message);
                            mb.AppendLine("</br>");
                            mb.AppendLine("文件:" + FilePath.ToString());
                            mb.AppendLine("</br>");
                            mb.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "C"),
                                JalreLorSetting.UNION_MALL_ID + "拉单调整错误信息", mb.ToString());
                        }
                    }
                }
            }
            return myOrderList;
        }


        /// <summary>
        /// List.Find predicate matching item_code against the itemCode field, which the caller must
        /// set before each search.
        /// </summary>
        bool ItemFinder(OrderItem item)
        {
            bool b = false;
            if (item.item_code == itemCode)
            {
                b = true;
            }
            return b;
        }
        /// <summary>
        /// 查找订单
        /// </summary>
        public bool FindOrder(Order order)
        {
            // Compares with findDealCode, which the caller sets just before each Find.
            return order.deal_code == findDealCode;
        }

        /// <summary>
        /// Scratch keys for the ItemFinder and FindOrder predicates; they hold whatever value the
        /// last search used.
        /// </summary>
        string itemCode;
        string findDealCode;
        /// <summary>
        /// Day of month of the last completed replenishment run; a different day resets count.
        /// </summary>
        int cdate;

        /// <summary>
        /// Ignores the order passed in and returns a new one whose deal code is rebuilt from
        /// strTime, type and seqn. strTime becomes both create and pay time; the other fields get
        /// fixed values from settings and constants.
        /// </summary>
        private Order GetNewOrder(Order order, string strTime, string type,int seqn)
        {
            order = new Order();
            string dealcode = JalreLorSetting.UNION_MALL_SHOP + " TELDATIX "+ strTime +" " + type +" "+seqn.ToString();
            order.deal_code = dealcode;
            order.shop = JalreLorSetting.UNION_MALL_SHOP;
            order.crid = "999";
            order.employee = "sync_operator";
            order.buyer_name = JalreLorSetting.UNION_MALL_EMAIL;
            order.buyer_uin = JalreLorSetting.UNION_MALL_EMAIL;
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
            order.receive_name = JalreLorSetting.UNION_MALL_EMAIL;
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = JalreLorSetting.UNION_MALL_EMAIL;
            return order;
        }

        /// <summary>
        /// item_code and skun both get the SKU; the retail price is nri divided by the absolute
        /// quantity to 4 places, e.g. nri 100 with qty -2 gives 50.0000 and count -2. Callers skip
        /// zero quantities before reaching this division.
        /// </summary>
        private OrderItem GetOrderItem(string skun, int qty, decimal ori, decimal nri)
        {
            OrderItem orderitem = new OrderItem();
            orderitem.item_code = skun;
            orderitem.item_Count = qty;
            orderitem.item_DetailLink = string.Empty;
            orderitem.item_name = string.Empty;
            orderitem.item_originalPrice = ori;
            orderitem.item_RetailPrice = Decimal.Round(nri / Math.Abs(qty),4);
            orderitem.skun = orderitem.item_code;
            return orderitem;
        }
        /// <summary>
        /// GETs the url through the session, trying up to three times; each attempt clears the
        /// buffer first, so a failed partial read leaves nothing behind. Lines are trimmed and
        /// joined without separators and tabs are removed, putting the page on one line for the row
        /// regexes. After three failures it logs with flag "F" and returns an empty string.
        /// </summary>
        private string GetHtml(string url)
        {
            bool blnOutNull = true;
            string strException = string.Empty;

            StringBuilder builder = new StringBuilder();

            int i = 0;
            while (i < 3)
            {
                try
                {
                    builder.Clear();
                    HttpWebResponse hwr = _px.GetResource(url);
                    Stream serverStream = hwr.GetResponseStream();
                    TextReader reader = new StreamReader(serverStream, _enc);
                    string Line;
                    do
                    {
                        Line = reader.ReadLine();
                        if (Line != null) builder.Append(Line.Trim());
                    }
                    while (Line != null);
                    serverStream.Close();
                    blnOutNull = false;
                }
                catch (Exception exx)
                {
                    strException = exx.Message;
                    i++;
                    continue;
                }
                // Leaves the loop after the first successful read; the catch path increments i and
                // loops again.
                break;
            }

            if (blnOutNull)
            {
                Log(url + "网页获取出错" + strException, "F");
            }
            return builder.ToString().Replace("\t", "");
        }

        /// <summary>
        /// Same retry and flattening as the GET overload, but POSTs the filter form: begin fills
        /// filter[start], end fills filter[end], year is "all", stat "0", and sort and code are
        /// empty.
        /// </summary>
        private string GetHtml(string url,string begin,string end)
        {
            bool blnOutNull = true;
            string strException = string.Empty;

            StringBuilder builder = new StringBuilder();

            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("filter[start]", begin);
            parameters.Add("filter[end]", end);
            parameters.Add("filter[year]", "all");
            parameters.Add("filter[stat]", "0");
            parameters.Add("filter[sort]", "");
            parameters.Add("filter[code]", "");

            int i = 0;
            while (i < 3)
            {
                try
                {
                    builder.Clear();
                    HttpWebResponse hwr = _px.PostData(url, parameters,_enc);
                    Stream serverStream = hwr.GetResponseStream();
                    TextReader reader = new StreamReader(serverStream, _enc);
                    string Line;
                    do
                    {
                        Line = reader.ReadLine();
                        if (Line != null) builder.Append(Line.Trim());
                    }
                    while (Line != null);
                    serverStream.Close();
                    blnOutNull = false;
                }
                catch (Exception exx)
                {
                    strException = exx.Message;
                    i++;
                    continue;
                }
                break;
            }

            if (blnOutNull)
            {
                Log(url + "网页获取出错" + strException, "F");
            }
            return builder.ToString().Replace("\t", "");
        }




        #region 自动补货



        /// <summary>
        /// 商品
        /// </summary>
        public void DownloadStockOrder()
        {
            string strErrorMessage = string.Empty;

            // Runs at most once within the 9 o'clock and the 16 o'clock hour: a first call at 9:05
            // runs and sets count to 1, later calls in that hour return early, a call at 10:00
            // resets count to 0, and the first call in the 16 o'clock hour runs again.
            int time = System.DateTime.Now.Hour;
            int day = System.DateTime.Now.Day;
            if (day != cdate)
            {
                count =0;
            }
            //补货单
            if( count==1)
            {
                return;
            }
            else if (!(time == 16 || time == 9))
            {
                count = 0;
                return;
            }
            else
            {

                #region
                // Fetches pending replenishment orders; problems are reported through
                // strErrorMessage, which is mailed after the loop.
                List<VirtualWare.OrderInfo> orders = VController.getOdrInfos(ref strErrorMessage);

                // Both bounds are the same moment and are passed as the picking period.
                DateTime sTime = DateTime.Now;
                DateTime eTime = DateTime.Now;

                try
                {
                    foreach (VirtualWare.OrderInfo info in orders)
                    {

                        // Each order has its own try, but only InvalidOperation is caught; any
                        // other exception leaves the method before count is set, so the next call
                        // in the same hour runs again.
                        try
                        {
                            System.Data.DataTable dt = new System.Data.DataTable();
                            dt.Columns.Add("Sku", typeof(string));
                            dt.Columns.Add("Qty", typeof(int));
                            System.Data.DataRow dr;

                            int qty = 0;

                            foreach (VirtualWare.Ware ware in info._wareS)
                            {
                                string sku = ware._skuID;
                                int intqty = ware._quantity;
                                dr = dt.NewRow();
                                dr[0] = sku;
                                dr[1] = intqty;
                                dt.Rows.Add(dr);
                                qty += intqty;
                            }

                            // A picking is built only when CheckStockOrder returns false for the
                            // "TELDATIX"-prefixed order ID, which is also the picking's reference,
                            // so an order already handled is not built twice.
                            if (!UMOrderBLL.Instance.CheckStockOrder(JalreLorSetting.UNION_MALL_SHOP, "TELDATIX" + info._orderID))
                            {
                                // Orders whose quantities sum to zero or less get a mail instead
                                // of a picking; both figures in that mail are the same summed
                                // quantity.
                                if (qty > 0)
                                {
                                    VJBLL.PickingBuilder builder = new VJBLL.PickingBuilder();
                                    builder.AutoGenPicking(JalreLorSetting.UNION_MALL_SHOP, "CA199", sTime, eTime, "TELDATIX" + info._orderID, dt, "TELDATIX");
                                }
                                else
                                {
                                    StringBuilder mailBody = new StringBuilder();
                                    mailBody.AppendLine("<span>"+JalreLorSetting.UNION_MALL_ID1 + "自动补货:");
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("补货单号:TELDATIX" + info._orderID);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("订单SKU数量:" + qty.ToString());
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("实际SKU数量:" + qty.ToString());
                                    mailBody.AppendLine("</span>");
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "C"), JalreLorSetting.UNION_MALL_ID1 + " 自动补货出错", mailBody.ToString());
                                }
                            }
                        }
                        catch (InvalidOperation ix)
                        {
                            StringBuilder errorMailBody = new StringBuilder();
                            errorMailBody.AppendLine("<span>"+JalreLorSetting.UNION_MALL_ID1 + " 自动补货Error:");
                            errorMailBody.AppendLine("</br>");
                            errorMailBody.AppendLine("错误:" + ix.What);
                            errorMailBody.AppendLine("</br>");
                            errorMailBody.AppendLine("错误信息:" + ix.Why);
                            errorMailBody.AppendLine("</br>");
                            errorMailBody.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "C"), JalreLorSetting.UNION_MALL_ID1 + " 自动补货出错", errorMailBody.ToString());
                        }

                    }
                }
                finally
                {
                }

                if (!string.IsNullOrEmpty(strErrorMessage))
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(JalreLorSetting.UNION_MALL_ID, "C"), JalreLorSetting.UNION_MALL_ID1 + " 自动补货出错", strErrorMessage);
                }
                // The run is marked done only after the order loop; the hold update below runs
                // afterwards and an exception there does not undo the mark.
                count = 1;
                cdate = System.DateTime.Now.Day;

                #endregion
                #region 在途数量
                // Minute-resolution stamp shared by every hold row written in this run and by the
                // final RemoveHoldBySiteTime call.
                string txdate = System.DateTime.Now.ToString("yyyyMMddHHmm");
                // Reuses strErrorMessage; text it gains here is never mailed, since the mail check
                // has already run.
                List<VirtualWare.Ware> unskus = VController.getUnOdredProductInfos(ref strErrorMessage);
                foreach (VirtualWare.Ware ware in unskus)
                {
                    string skun = ware._skuID;
                    int qty = ware._quantity;
                    UMOrderBLL.Instance.SaveHoldBySiteTime(JalreLorSetting.UNION_MALL_ID1, txdate, skun, qty);
                }
                // Called once after all saves, with the same site and stamp.
                UMOrderBLL.Instance.RemoveHoldBySiteTime(JalreLorSetting.UNION_MALL_ID1, txdate);
                #endregion
            }
        }

        /// <summary>
        /// 补货单完成
        /// </summary>
        public void SendGood(string pakingID)
        {
            // Reports a finished packing upstream: the packing ID maps to its order ID with
            // "TELDATIX" stripped and doubles as the shipping code, along with the configured ship
            // company. Each detail row becomes a Ware, and the one-order list goes to
            // ConfirmStockOrder and then ConfirmDelivery, which share strErrorMessage and are each
            // followed by a Log of its current text.
            string strErrorMessage = string.Empty;
             List<VirtualWare.OrderInfo> orderinfos = new List<VirtualWare.OrderInfo>();
            VirtualWare.OrderInfo orderinfo = new VirtualWare.OrderInfo();
            orderinfo._orderID = UMOrderBLL.Instance.GetPaking(JalreLorSetting.UNION_MALL_SHOP, pakingID).Replace("TELDATIX", "");
            orderinfo._shipCompany = JalreLorSetting.UNION_MALL_SHIPCMP;
            orderinfo._shipCode = pakingID;
            System.Data.DataTable dt = UMOrderBLL.Instance.GetPakingDetail(pakingID);
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                VirtualWare.Ware ware = new VirtualWare.Ware();
                // The direct casts require kdskun to be a string and kdaqty an int column; DBNull
                // or another numeric type throws InvalidCastException.
                ware._skuID = (string)dr["kdskun"];
                ware._quantity = (int)dr["kdaqty"];
                orderinfo._wareS.Add(ware);
            }
            orderinfos.Add(orderinfo);

            VController.ConfirmStockOrder(orderinfos, ref strErrorMessage);
            Log(strErrorMessage);

            VController.ConfirmDelivery(orderinfos, ref strErrorMessage);
            Log(strErrorMessage);
        }
        #endregion
    }
}
