/*
 * Scrapes the shop's storefront to find which SKUs are on sale and at what price, and mirrors that
 * into on-sale tags and price records. downAll reads the page count from the first list page,
 * walks every list page, and opens each product page. It builds SKU IDs from an internal style key
 * plus colour and size codes. Each fetch goes through GetUrlStr. Tags and prices of SKUs missing
 * from this run are removed only while Stat is still true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallEntity;
using System.Text.RegularExpressions;
using Tiger.Web;
using UnionMallBll;
using System.Data;
using UnionMallSync.DangDang;

namespace UnionMallSync.DangDang
{
    /// <summary>
    /// 抓取当当的在售信息
    /// </summary>
    public class DangdangOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Cleared when the first page has no page count, a list page fails to match or a product
        /// page comes back empty. It gates the removal step so a partial scrape does not untag
        /// products. Nothing in this class sets it back to true.
        /// </summary>
        private bool Stat = true;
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

        private SimpleProxy _px = null;

        /// <summary>
        /// All fetched pages are decoded with this code page by GetUrlStr.
        /// </summary>
        private Encoding _enc = Encoding.GetEncoding(936);


        /// <summary>
        /// Captures the up-to-three-digit number in the link just before the next-page span, which
        /// downAll uses as the page count.
        /// </summary>
        private Regex pagePattern = new Regex(@"<span><a[^<>]*?>(\d{1,3})</a></span><span class=""next"">");
        /// <summary>
        /// Works only because GetUrlStr joins lines; without RegexOptions.Singleline, . does not
        /// match newlines, and this span runs from the first photo item to the turn_bottom div.
        /// </summary>
        private Regex productListPattern = new Regex(@"<div class=""shop_photo_item"">(.*?)</div><div class=""turn_bottom"">");
        /// <summary>
        /// Group 1 is the product URL; group 2 is the first eight-digit run inside the title
        /// attribute.
        /// </summary>
        private Regex productItem = new Regex(@"<h3><a href=""(.*?)"" target=""_blank"" title="".*?(\d{8}).*?"" >.*?</a></h3>");
        /// <summary>
        /// Group 1 is the first run of digits in the URL, e.g. abc123.html gives 123. Because \d*
        /// may match nothing, the match succeeds even when the URL has no digits, and the ID is
        /// then empty.
        /// </summary>
        private Regex IDPattern = new Regex(@"\D*(\d*).*?");

        private Regex productDetailList = new Regex(@"<script language=""javascript"">var prdJson =(.*?)</script>");
        /// <summary>
        /// For each variant in the prdJson script, group 1 is the colour text, group 2 the size
        /// text and group 3 the sale price.
        /// </summary>
        private Regex productDetail = new Regex(@"{""prdid"".*?""color"":""(.*?)"",""size"":""(.*?)"".*?""salePrice"":""(.*?)"".*?}");
        /// <summary>
        /// Takes the first two consecutive digits anywhere in the colour text as the colour code,
        /// e.g. red 05 gives 05.
        /// </summary>
        private Regex colrIDPattern = new Regex(@"(\d{2}).*?");

        public void downAll()
        {
            Log("Dangdang在售商品列表获取开始");
            List<string> onSaleList = new List<string>();

            string urlpattern = "http://shop.dangdang.com/5081?act=list&inner_cat=all&p={0}&sid=5081&sort=sort_sellcount_desc&ref=shop-2-RA";
            //首页
            string strhtml = GetUrlStr(urlpattern, 1);
            Match pagematch = pagePattern.Match(strhtml);


            if (pagematch.Success == false)
            {
                Log(string.Format("Dangdang在售商品列表首页获取失败"), "F");
                Stat = false;
                return;
            }
            // A page count of 3, for example, makes the loop fetch pages 1, 2 and 3, so page 1 is
            // fetched a second time.
            int pagecount = int.Parse(pagematch.Groups[1].Value);
            for (int i = 1; i <= pagecount; i++)
            {
                //列表页
                strhtml = GetUrlStr(urlpattern, i);
                Match m = productListPattern.Match(strhtml);


                if (m.Success)
                {
                    strhtml = m.Groups[1].Value.Trim();
                    Match mitem = productItem.Match(strhtml);
                    while (mitem.Success)
                    {
                        string key = string.Empty;

                        string url = mitem.Groups[1].Value.Trim();

                        Match midmatch = IDPattern.Match(url);
                        if (midmatch.Success)
                        {
                            string tempid = midmatch.Groups[1].Value;
                            // Maps the site's product ID to an internal SKU. Products without a
                            // mapping are skipped entirely; otherwise the first 11 characters
                            // become the style key for all variants.
                            key = UMOrderBLL.Instance.GetSkunBySite(tempid, DangdangSetting.UNION_MALL_ID);
                            if (string.IsNullOrEmpty(key))
                            {
                                mitem = mitem.NextMatch();
                                continue;
                            }
                            else
                            {
                                //所有样式的内部skuStyleid
                                key = key.Substring(0, 11);
                            }
                        }
                        if (string.IsNullOrEmpty(key))
                        {
                            key = mitem.Groups[2].Value.Trim() + "001";
                        }

                        // The product URL has no placeholder, so the 0 passed as page leaves it
                        // unchanged.
                        string urltemp = GetUrlStr(url, 0);
                        if (string.IsNullOrEmpty(urltemp))
                        {
                            Stat = false;
                        }
                        // Pages showing the out-of-stock text are skipped, so their SKUs stay out
                        // of onSaleList and lose their tag in the removal step.
                        if (urltemp.Contains("该商家暂时缺货") == false)
                        {
                            Match mdetail = productDetailList.Match(urltemp);
                            if (mdetail.Success)
                            {
                                string prolist = mdetail.Groups[1].Value.Trim();
                                Match matchdetail = productDetail.Match(prolist);
                                while (matchdetail.Success)
                                {
                                    string colrname = matchdetail.Groups[1].Value.Trim();
                                    var colrmatch = colrIDPattern.Match(colrname);
                                    if (colrmatch.Success)
                                    {
                                        colrname = colrmatch.Groups[1].Value;
                                    }
                                    else
                                    {
                                        // When the colour text has no two-digit run, the colour
                                        // code is looked up by style key and colour text instead.
                                        colrname = UMOrderBLL.Instance.GetColrID(key, colrname);
                                    }

                                    string sizename = matchdetail.Groups[2].Value.Trim();
                                    sizename = UMOrderBLL.Instance.GetSizeID(key, sizename);
                                    // The SKU ID is the style key followed by the colour and size
                                    // codes, e.g. key K, colour 05 and size S2 give K05S2.
                                    string skuid = key + colrname + sizename;

                                    string salePrice = matchdetail.Groups[3].Value.Trim();
                                    // onSaleList stops repeated tag and price writes for a SKU
                                    // that appears more than once, and it records what was seen
                                    // for the removal step.
                                    if (!onSaleList.Contains(skuid))
                                    {
                                        onSaleList.Add(skuid);
                                        UMOnSaleBLL.Instance.AddTagSaleOnChannel(
                                             DangdangSetting.UNION_MALL_ChannelID.ToString(),
                                             skuid, "SLTAG");
                                        UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(DangdangSetting.UNION_MALL_ID,
                                            skuid, salePrice, string.Empty, DateTime.Now.ToString());
                                    }
                                    matchdetail = matchdetail.NextMatch();
                                }
                            }
                        }

                        mitem = mitem.NextMatch();
                    }
                }
                else
                {
                    Stat = false;
                    Log(string.Format("Dangdang在售商品列表第{0}页获取失败", i), "F");
                }
            }
            // Every SKU tagged on this channel but not seen in this run loses both its tag and its
            // price record.
            if (Stat == true)
            {
                DataTable dt = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(DangdangSetting.UNION_MALL_ChannelID.ToString(), "", "SLTAG");
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The first column of the tag query is compared with the scraped SKU IDs.
                        string styl = dr[0].ToString();
                        if (!onSaleList.Contains(styl))
                        {
                            UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(DangdangSetting.UNION_MALL_ChannelID.ToString(), styl, "SLTAG");
                            UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(DangdangSetting.UNION_MALL_ID, styl, string.Empty, DateTime.Now.ToString());
                        }
                    }
                }
                Log("Dangdang在售商品列表获取结束");
            }
        }

        /// <summary>
        /// Formats the page number into url and tries the request up to three times, creating a new
        /// proxy on each call. Lines are trimmed and concatenated without separators so the
        /// single-line regexes can span the HTML. If every attempt fails, it logs the last error
        /// and returns an empty string.
        /// </summary>
        private string GetUrlStr(string url, int page)
        {
            bool err = true;
            _px = new SimpleProxy();
            string errstr = string.Empty;
            url = string.Format(url, page);
            StringBuilder sr = new StringBuilder();
            const int retry = 3;
            for (int i = 0; i < retry; i++)
            {
                try
                {

                    System.Net.HttpWebResponse r = _px.GetResource(url);

                    System.IO.Stream stream = r.GetResponseStream();
                    System.IO.TextReader trdr = new System.IO.StreamReader(stream, _enc);
                    string str = null;
                    do
                    {
                        str = trdr.ReadLine();
                        if (str != null)
                            sr.Append(str.Trim());
                    } while (str != null);
                    stream.Close();

                    err = false;
                    break;
                }
                catch (Exception e)
                {
                    errstr = e.Message;
                    continue;
                }

            }
            if (err)
            {
                Log(url + "网页获取出错" + errstr, "F");
            }
            return sr.ToString();
        }

        public void DownloadInventory(string keywords)
        {
        }
    }
}
