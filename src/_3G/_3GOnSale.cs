/*
 * Logs into the 3G mall supplier back end, scrapes its paged product list and each product's
 * detail page, and mirrors what is in stock into the UnionMall on-sale tables. downAll drives the
 * work: Login creates the shared _px session that GetUrlStr (list pages) and GetPage (detail
 * pages) then reuse. In-stock item ids are tagged on the channel and products with new tags get a
 * price-on-sale row; both sets are collected in memory. A second pass over the list picks up
 * changes made while the first pass ran. Only if no fetch cleared Stat are tags and price rows
 * missing from those sets removed.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Tiger.Web;
using Tiger.Common;

using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync._3G
{
    public partial class _3GOnSale : Handler, ISyncOnSale
    {
        #region ISyncOnSale 成员

        /// <summary>
        /// Shared success flag: set from Login's result and cleared by GetUrlStr, GetPage or a
        /// failed first-page parse; the final removal step runs only while it is still true.
        /// </summary>
        private bool Stat = true;

        /// <summary>
        /// Session created by Login; every later list and detail request goes through this one
        /// instance, so Login must run before GetUrlStr or GetPage.
        /// </summary>
        private SimpleProxy _px = null;

        /// <summary>
        /// Captures the total page count, one to three digits, from the first list page.
        /// </summary>
        private Regex pagePattern = new Regex(@"共(\d{1,3})页");
        private Regex productListPattern = new Regex(@"<table class=""content_list"" .*?>(.*?)</table>");
        /// <summary>
        /// Captures five cells of a list row: group 1 the link text in cell 2, group 2 cell 5,
        /// group 3 cell 10, group 4 the link href in cell 11, and group 5 cell 12, which the second
        /// pass parses as a date.
        /// </summary>
        private Regex productItem = new Regex(@"<tr><td>.*?</td><td><a.*?>(.*?)</a></td><td>.*?</td><td>.*?</td><td>(.*?)</td><td>.*?</td><td>.*?</td><td>.*?</td><td>.*?</td><td>(.*?)</td><td><a href=""(.*?)"" .*?>.*?</a></td><td>(.*?)</td><td>.*?</td><td>.*?</td></tr>");
        private Regex productSkunList = new Regex(@"<table class=""content_list"" cellspacing=""0"">(.*?)</table>");
        /// <summary>
        /// Each detail row yields group 1, parsed as a stock count, and group 2, the item id.
        /// </summary>
        private Regex productSkun = new Regex(@"<tr><td>.*?</td><td><input .*? value=""(.*?)"" /></td><td><input .*? value=""(.*?)"" /></td><td>.*?</td></tr>");

        public void DownLoad()
        {
            downAll();
        }

        #endregion




        /// <summary>
        /// Makes two passes over the list pages, then reconciles stored tags and price rows against
        /// the ids seen in those passes.
        /// </summary>
        public void downAll()
        {
            Log("3G在售商品列表获取开始");
            Stat = Login();
            // Taken before any page is read, so the second pass can tell rows dated before the run
            // began.
            DateTime starttime = DateTime.Now;
            if (Stat)
            {
                // skuids collects in-stock item ids and prodids collects handled product ids; the
                // final step keeps only stored rows whose ids are in these lists.
                List<string> skuids = new List<string>();
                List<string> prodids = new List<string>();

                string url = GetUrlStr(1);
                Match match = pagePattern.Match(url);
                if (match.Success)
                {
                    // Throws if the captured digits do not parse; for text like 共7页 the first pass
                    // loops over pages 1 through 7.
                    int totalpage = int.Parse(match.Groups[1].Value);

                    for (int i = 1; i <= totalpage; i++)
                    {
                        url = GetUrlStr(i);
                        match = productListPattern.Match(url);
                        if (match.Success)
                        {
                            url = match.Groups[1].Value.Trim();
                            Match match2 = productItem.Match(url);
                            while (match2.Success)
                            {
                                string skuid = match2.Groups[1].Value.Trim();
                                string pid = match2.Groups[2].Value.Trim();
                                // Called for every list row, including rows whose product was
                                // already handled earlier in the run.
                                UMProductBLL.Instance.GetSku(_3GSetting.UNION_MALL_ID, pid, skuid);
                                // Skipping seen product ids means each detail page is downloaded
                                // at most once per pass.
                                if (!prodids.Contains(pid))
                                {
                                    string pname = match2.Groups[3].Value.Trim();
                                    // The captured href is a site-relative path, so the host is
                                    // prepended before fetching.
                                    string purl = "http://mall.3g.cn" + match2.Groups[4].Value.Trim();
                                    string pdtl = GetPage(purl);
                                    Match matchskun = productSkunList.Match(pdtl);
                                    if (matchskun.Success)
                                    {
                                        bool modified = false;
                                        string skunList = matchskun.Groups[1].Value.Trim();
                                        matchskun = productSkun.Match(skunList);
                                        while (matchskun.Success)
                                        {
                                            // int.Parse throws on a non-numeric stock value, and
                                            // nothing in downAll catches it, so the whole run
                                            // stops there.
                                            int count = int.Parse(matchskun.Groups[1].Value.Trim());

                                            if (count > 0)
                                            {
                                                string itemid = matchskun.Groups[2].Value.Trim();

                                                // An item id is tagged only the first time it is
                                                // seen with stock above zero; later rows with the
                                                // same id are ignored.
                                                if (!skuids.Contains(itemid))
                                                {
                                                    modified = true;
                                                    skuids.Add(itemid);

                                                    UMOnSaleBLL.Instance.AddTagSaleOnChannel(_3GSetting.UNION_MALL_ChannelID.ToString(), itemid, "SLTAG");
                                                }
                                            }
                                            matchskun = matchskun.NextMatch();
                                        }
                                        // The price row is written only when this product produced
                                        // at least one newly tagged item.
                                        if (modified) UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(_3GSetting.UNION_MALL_ID, pid, pname, "", DateTime.Now.ToString());
                                    }
                                    // Added even when the detail page had no item table, so the
                                    // product still counts as present and keeps its price row.
                                    prodids.Add(pid);
                                }
                                match2 = match2.NextMatch();
                            }
                        }
                        else
                        {
                            Log("3G在售商品列表第" + i + "页获取失败", "F");
                        }
                    }
                    // The page count is read again because the list may have changed during the
                    // first pass.
                    url = GetUrlStr(1);
                    match = pagePattern.Match(url);
                    if (match.Success)
                    {
                        int endpage = int.Parse(match.Groups[1].Value);
                        for (int i = 1; i <= endpage; i++)
                        {
                            url = GetUrlStr(i);
                            match = productListPattern.Match(url);
                            if (match.Success)
                            {
                                url = match.Groups[1].Value.Trim();
                                Match match2 = productItem.Match(url);
                                while (match2.Success)
                                {
                                    // Dates are checked only on pages below the first pass's
                                    // count. When a row is older than starttime, i is moved
                                    // forward and the break leaves this page. Example: totalpage
                                    // 5, endpage 7, old row on page 2: i becomes 4, the loop's
                                    // increment makes it 5, and pages 5 to 7 are then read without
                                    // date checks.
                                    if (i < totalpage)
                                    {
                                        DateTime time = DateTime.Parse(match2.Groups[5].Value.Trim());
                                        if (starttime > time)
                                        {
                                            i = endpage > totalpage ? totalpage - 1 : endpage - 1;
                                            break;
                                        }
                                    }
                                    string skuid = match2.Groups[2].Value.Trim();
                                    if (!prodids.Contains(skuid))
                                    {
                                        string pid = match2.Groups[3].Value.Trim();
                                        string purl = "http://mall.3g.cn" + match2.Groups[4].Value.Trim();
                                        string pdtl = GetPage(purl);
                                        Match matchskun = productSkunList.Match(pdtl);
                                        if (matchskun.Success)
                                        {
                                            bool modified = false;
                                            string skunList = matchskun.Groups[1].Value.Trim();
                                            matchskun = productSkun.Match(skunList);
                                            while (matchskun.Success)
                                            {
                                                int count = int.Parse(matchskun.Groups[1].Value.Trim());
                                                string itemid = matchskun.Groups[2].Value.Trim();
                                                if (count > 0)
                                                {
                                                    if (!skuids.Contains(itemid))
                                                    {
                                                        modified = true;
                                                        skuids.Add(itemid);
                                                        UMOnSaleBLL.Instance.AddTagSaleOnChannel(_3GSetting.UNION_MALL_ChannelID.ToString(), itemid, "SLTAG");
                                                    }
                                                }
                                                else
                                                {
                                                    // A zero count removes the id from skuids, so the
                                                    // final step will remove its stored tag even if the
                                                    // first pass had added it.
                                                    skuids.Remove(itemid);
                                                }
                                                matchskun = matchskun.NextMatch();
                                            }
                                            if (modified) UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(_3GSetting.UNION_MALL_ID, skuid, pid, "", DateTime.Now.ToString());
                                          
                                        }
                                        prodids.Add(skuid);
                                    }
                                    match2 = match2.NextMatch();
                                }
                            }
                            else
                            {
                                Log("3G在售商品列表补充第" + i + "页获取失败", "F");
                            }
                        }
                    }
                    else
                    {
                        Log("3G在售商品列表补充首页获取失败", "F");
                        Stat = false;
                    }
                }
                else
                {
                    Log("3G在售商品列表首页获取失败", "F");
                    Stat = false;
                }

                // Skipped after any failed fetch, so a partial read does not remove tags and price
                // rows for items that were simply not reached.
                if (Stat)
                {
                    // Column 0 of each row is taken as the item id; any tagged id not seen in
                    // stock this run is untagged.
                    DataTable sku = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(_3GSetting.UNION_MALL_ChannelID.ToString(), "", "SLTAG");
                    if (sku != null)
                    {
                        foreach (DataRow row in sku.Rows)
                        {
                            string invysku = row[0].ToString();

                            if (!skuids.Contains(invysku)) UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(_3GSetting.UNION_MALL_ChannelID.ToString(), invysku, "SLTAG");
                        }
                    }

                    // Column 1 of each row is taken as the product id; any stored product not in
                    // prodids has its price row removed.
                    sku = UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(_3GSetting.UNION_MALL_ID, "", "");
                    if (sku != null)
                    {
                        foreach (DataRow row in sku.Rows)
                        {
                            string invypid = row[1].ToString();
                            if (!prodids.Contains(invypid)) UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(_3GSetting.UNION_MALL_ID, invypid, "", DateTime.Now.ToString());
                        }
                    }

                    Log("3G在售商品列表获取结束");
                }
            }
            else Log("3G后台登录失败", "F");
        }

        /// <summary>
        /// Posts the configured member name and password. Success is judged only by whether the
        /// final response URI contains SupplierNotice; a null response or any exception counts as
        /// failure.
        /// </summary>
        public bool Login()
        {
            // Replaced on every call, so a new login drops any earlier session.
            _px = new SimpleProxy();
            string destUri = "http://mall.3g.cn/GGMallWeb/Global/Account/login";

            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("membername", System.Configuration.ConfigurationManager.AppSettings["_3GOnSaleMember"]);
            parameters.Add("password", System.Configuration.ConfigurationManager.AppSettings["_3GOnSalePassword"]);
            parameters.Add("validCode", "false");
            try
            {
                HttpWebResponse res = _px.Init(destUri, parameters, Encoding.UTF8);
                if (res == null)
                {
                    return false;
                }
                string rs = res.ResponseUri.ToString();
                if (rs.Contains("SupplierNotice"))
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                Log(ex.Message, "F");
                return false;
            }
        }

        /// <summary>
        /// Posts a request for one list page of 20 rows and returns the body with each line trimmed
        /// and joined without separators. The list regexes use .*? without Singleline, so they
        /// depend on the body being a single line.
        /// </summary>
        private string GetUrlStr(int page)
        {
            bool err = true;
            string errmsg = string.Empty;

            string url = "http://mall.3g.cn/GGMallWeb/Global/product/Sort";

            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("ProductSort.SortText", "");
            parameters.Add("PageInfo.CurrentPage", page.ToString());
            parameters.Add("PageInfo.PageSize", "20");

            // Up to three attempts. Only exceptions trigger a retry; a null response returns empty
            // at once without logging or clearing Stat.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    System.Net.HttpWebResponse res = _px.PostData(url, parameters, Encoding.UTF8);
                    if (res == null)
                    {
                        return string.Empty;
                    }
                    string rs = res.ResponseUri.ToString();

                    StringBuilder sb = new StringBuilder();
                    Stream rp = res.GetResponseStream();
                    TextReader tr = new StreamReader(rp);
                    string line;
                    do
                    {
                        line = tr.ReadLine();
                        if (line != null)
                            sb.Append(line.Trim());
                    } while (line != null);
                    rp.Close();
                    string rr = sb.ToString();
                    return rr;
                }
                catch (Exception ex)
                {
                    errmsg = ex.Message;
                    continue;
                }
            }
            // err is never reset, so reaching here after three failed attempts always logs and
            // clears Stat. The caller then sees an empty string, which matches none of the list
            // patterns.
            if (err)
            {
                Log("第" + page + "页获取出错" + errmsg, "F");
                Stat = false;
            }
            return string.Empty;
        }
        /// <summary>
        /// Fetches a detail page through the session and joins its trimmed lines into one string,
        /// like GetUrlStr, so the detail regexes can match across the original lines.
        /// </summary>
        private string GetPage(string url)
        {
            bool err = true;
            string errmsg = string.Empty;
            StringBuilder sb = new StringBuilder();

            // Up to three attempts. An exception moves on to the next try, and the break after a
            // completed read stops the loop.
            for (int i = 0; i < 3; i++)
            {
                try
                {


                    System.Net.HttpWebResponse res = _px.GetResource(url);
                    Stream rp = res.GetResponseStream();
                    TextReader tr = new StreamReader(rp);

                    string line;
                    do
                    {
                        line = tr.ReadLine();
                        if (line != null)
                            sb.Append(line.Trim());
                    } while (line != null);
                    rp.Close();
                    // Set only after the whole body has been read, so an exception during reading
                    // still counts as an error.
                    err = false;

                }
                catch (Exception ex)
                {
                    errmsg = ex.Message;
                    continue;
                }
                break;
            }

            // After three failures the error is logged and Stat is cleared; the caller still
            // receives whatever text sb holds.
            if (err)
            {
                Log(url + "网页获取出错" + errmsg, "F");
                Stat = false;
            }
            return sb.ToString();
        }
    }
}
