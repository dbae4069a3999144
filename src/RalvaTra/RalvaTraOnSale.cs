/*
 * Scrapes one mall channel's product pages and brings the channel's on-sale tags and price records
 * into line with what the site lists. DownLoad calls downAll, which reads the page count from the
 * search results and collects product links from each result page. It then reads style, colour,
 * member price and sizes from every product page into skunInfo entries. Finally it adds, keeps or
 * removes SLTAG rows and price rows through UMOnSaleBLL. GetUrlStr does all HTTP fetching. The
 * other ISyncOnSale members have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using System.Text.RegularExpressions;

using UnionMallBll;
using UnionMallSync.RalvaTra;
namespace UnionMallSync.RalvaTra
{
    public class RalvaTraOnSale : Handler, ISyncOnSale
    {
        private string union_mall_ID = RalvaTraSetting.UNION_MALL_ID;                                 //平台ID
        private string channelID = RalvaTraSetting.CHANNEL_ID;                                        //渠道ID

        /// <summary>
        /// Replaced by a new proxy on every GetUrlStr call.
        /// </summary>
        private Tiger.Web.SimpleProxy _px = null;
        /// <summary>
        /// Base search address; totalPage fetches it as is, and getAllLink appends paging
        /// parameters to it.
        /// </summary>
        public string GIOUrlPattern = @"http://www.ralvatra100.com/ecmall/search/search.do?searchKeyword=%25E4%25BD%2590%25E4%25B8%25B9%25E5%25A5%25B4&searchWithBrief=0&searchWithDescription=0&fuzzySearch=&z=0";

        /// <summary>
        /// One scraped sellable unit: the combined SKU code and the member price taken from its
        /// product page.
        /// </summary>
        public struct skunInfo
        {
            public string skun;
            public float price;
        }

        #region ISyncOnSale 成员
        /// <summary>
        /// 同步下载
        /// </summary>
        public void DownLoad()
        {
            downAll();
        }

        public void Upload()
        {
        }
        public void GetOnSaleInvy(string styleID)
        {
        }

        public void GetRate()
        {
        }

        public void GetRate(string orderid)
        {
        }

        public void GetLogisticsTrace()
        {
        }

        public void GetLogisticsTrace(string orderid)
        {
        }
        #endregion

        #region 下载列表

        /// <summary>
        /// Captures N from the '共N页' page-count text.
        /// </summary>
        private Regex totalPagePattern = new Regex(@"共(\d+)页");
        /// <summary>
        /// The base pattern has no {0} placeholder, so string.Format in GetUrlStr leaves it
        /// unchanged. The method returns 0 when the count text is missing, and getAllLink then
        /// fetches no result pages.
        /// </summary>
        private int totalPage(string val_urlPattern)
        {
            string content = GetUrlStr(val_urlPattern, 1);
            int totalPage = 0;
            Match m = totalPagePattern.Match(content);
            if (m.Success)
            {
                totalPage = int.Parse(m.Groups[1].Value);
            }
            return totalPage;
        }

        private void downAll()
        {
            List<skunInfo> skunInfos = new List<skunInfo>();           //样品信息
            List<string> allLinks = new List<string>();                //该渠道所有商品链接
            allLinks = getAllLink(GIOUrlPattern);
            foreach (string url in allLinks)
            {
                skunInfos.AddRange(getSkunInfo(url));
            }
            //找出上下架表中还未下架的产品
            DataTable dt = new DataTable();
            // Each row of this result is taken as a currently tagged SKU, with column 0 read as
            // the SKU.
            dt = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(channelID, "", "SLTAG");
            List<string> skuns = new List<string>();     //保存的是上下架表中还在售的SKU
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    skuns.Add(dr[0].ToString());
                }
            }

            //更新上下架表及价格关联表
            foreach (skunInfo info in skunInfos)
            {
                dt = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(channelID, info.skun, "SLTAG");
                if (dt == null || dt.Rows.Count == 0)
                {
                    UMOnSaleBLL.Instance.AddTagSaleOnChannel(channelID, info.skun, "SLTAG");
                }
                else
                {
                    skuns.Remove(info.skun);
                }

                // A price row is written for every scraped SKU on each run, stamped with the
                // current time as text.
                UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(union_mall_ID, info.skun, info.price.ToString(), "", DateTime.Now.ToString());
            }

            // If the scrape yields nothing (for example totalPage returns 0), every tagged SKU of
            // the channel is untagged here.
            foreach (string skun in skuns)
            {
                UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(channelID, skun, "SLTAG");
            }

            //更新 商品价格关联表
            skuns = new List<string>();     //保存的是价格关联表中在售的SKU
            dt = UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(union_mall_ID, "", "");
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Column 1 of the price result is read as the SKU.
                    skuns.Add(dr[1].ToString());
                }
            }
            foreach (skunInfo skunInfo in skunInfos)
            {
                if (skuns.Contains(skunInfo.skun)) skuns.Remove(skunInfo.skun);
            }

            // Price rows whose SKU was not scraped in this run are removed, again all of them when
            // the scrape is empty.
            foreach (string skun in skuns)
            {
                UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(union_mall_ID, skun, "", DateTime.Now.ToString());
            }
        }

        private string GetUrlStr(string url, int page)
        {
            _px = new Tiger.Web.SimpleProxy();
            string errMsg = string.Empty;
            // The {0} placeholder, if present, receives the page number.
            url = string.Format(url, page);
            StringBuilder sbContent = new StringBuilder();
            // Up to three attempts: status 500 or above is turned into a WebException, any
            // exception on the first two attempts retries, and the third one rethrows. The break
            // after a successful read means sbContent holds one response body.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse httpResponse = _px.GetResource(url);
                    if ((int)httpResponse.StatusCode >= 500) throw new WebException(url + " " + (int)httpResponse.StatusCode);

                    Stream responseStream = httpResponse.GetResponseStream();
                    // StreamReader without an encoding argument decodes as UTF-8 unless a
                    // byte-order mark says otherwise.
                    TextReader tReader = new StreamReader(responseStream);
                    string content = tReader.ReadToEnd();
                    if (content != null) sbContent.Append(content.Trim());
                    //清除 
                    responseStream.Close();
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                    if (i == 2) throw;
                    continue;
                }
                break;
            }
            return sbContent.ToString();
        }

        /// <summary>
        /// Captures the href of each link inside an &lt;h6&gt; that opens in a new tab; these are
        /// relative paths, and the site root is put in front of them.
        /// </summary>
        Regex urlr = new Regex(@"<h6><a\s+href=""(.+?)""\s+target=""_blank"">.+?</a></h6>");
        public List<string> getAllLink(string val_urlPattern)
        {
            List<string> links = new List<string>();

            int pageCount = totalPage(val_urlPattern);
            // pager.currentPage={0} receives the loop index i through GetUrlStr, with 40 results
            // per page.
            string totalUrl = val_urlPattern + "&totalPage=" + pageCount + "&pager.currentPage={0}&type=text&display=image&sortOrder=&startDate=&endDate=&brandId=&minPrice=&maxPrice=&sortOrderType=6&pageSize=40"; ;

            for (int i = 0; i < pageCount; i++)
            {
                string content = GetUrlStr(totalUrl, i);
                for (Match m = urlr.Match(content); m.Success; m = m.NextMatch())
                {
                    string link = m.Groups[1].Value.Trim();
                    link = @"http://www.ralvatra100.com" + link;
                    links.Add(link);
                }
            }
            return links;
        }
        #endregion

        #region 获取样品信息

        /// <summary>
        /// Takes an 11-digit style number and, because .* is greedy, the text in the last
        /// parentheses before &lt;/h1&gt;. For example '&lt;h1&gt;Coat 12345678901
        /// (Red)&lt;/h1&gt;' gives style 12345678901 and colour 'Red'.
        /// </summary>
        Regex styleColorr = new Regex(@"<h1>.+?(\d{11}).*\((.+?)\)</h1>");
        /// <summary>
        /// Captures the member price after '￥' inside the infocontent-price block.
        /// </summary>
        Regex pricer = new Regex(@"<div\s+class=""infocontent-price"">会员价：<b>￥(.+?)</b></div>");
        /// <summary>
        /// Each match is one spec entry of the page script that is followed by the inventory
        /// statements and 'haveInventory=true'. Group 1 is the word before an optional '(dd)', so
        /// 'Red-XL(42)' yields 'XL'.
        /// </summary>
        Regex sizer = new Regex(@"specNames\[specIndex\]="".*?-?(\w+)\(?\d{0,2}\)?"";\s+?maxPOQ\[specIndex\]=.+?;\s+?minPOQ\[specIndex\]=.+?;\s+?hotSaleInventory\[specIndex\]=.+?;\s+?inventory\[specIndex\]=.+?;\s+?soldInventory\[specIndex\]=.+?;\s+?specIndex\+\+;\s+?haveInventory=true;");
        /// <summary>
        /// 拼合SKU
        /// </summary>
        /// <param name="style"></param>
        /// <param name="color"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private string conSkun(string style, string color, string size)
        {
            // Falls back to the style alone when colour or size is empty. getSkunInfo never passes
            // empty values, so there the result is always style+colour+size, for example
            // '12345678901' + '01' + 'M'.
            string skun = color == string.Empty ? style : size == string.Empty ? style : style + color + size;
            return skun;
        }

        /// <summary>
        /// 获取样品信息
        /// </summary>
        /// <param name="val_url"></param>
        /// <returns></returns>
        public List<skunInfo> getSkunInfo(string val_url)
        {
            List<skunInfo> skunInfos = new List<skunInfo>();

            //获取每一页
            string content = GetUrlStr(val_url, 0);

            Match m = styleColorr.Match(content);
            if (m.Success)
            {
                string style = m.Groups[1].Value.Trim();
                string color = m.Groups[2].Value.Trim();
                // A page without a member price gets price 0, and a price text that is not numeric
                // makes float.Parse throw.
                float price = pricer.IsMatch(content) ? float.Parse(pricer.Match(content).Groups[1].Value.Trim()) : 0;

                Match msizes = sizer.Match(content);
                while (msizes.Success)
                {
                    skunInfo info;

                    string size = msizes.Groups[1].Value.Trim();

                    //取得真正的SIZE及color编码
                    size = Tools.Instance.getSizeId(style, size);
                    string colorId = Tools.Instance.getColorId(style, color);

                    if (size == string.Empty || colorId == string.Empty)
                    {
                        msizes = msizes.NextMatch();
                        continue;
                    }

                    string skun = conSkun(style, colorId, size);
                    // Both struct fields are assigned before the Add, as C# requires for a local
                    // struct that is used without new.
                    info.skun = skun;
                    info.price = price;

                    skunInfos.Add(info);

                    msizes = msizes.NextMatch();
                }
            }
            return skunInfos;
        }
        #endregion

        public void DownloadInventory(string keywords)
        {
        }
    }
}
