/*
 * Scrapes amazon.cn listing and product pages to keep the mall's channel price and tag data in
 * step with what is listed there. DownLoad runs three passes in order: it refreshes prices for the
 * SKUs returned by UN_searchPrice, walks eight category trees recording where brand items sit, and
 * then rebuilds the tag list from four brand search listings. Every page goes through GetUrlStr,
 * which formats a page number into a URL pattern, makes up to five attempts and sets the shared
 * _fetchFailed flag when all of them fail. Listing pages become maps from product URL to style
 * (getStyleUrl), each product page is expanded into SKU strings from its variants
 * (getSkunByStyle), and downAll compares those SKUs with the stored tags. Each fetched page is
 * trimmed line by line and joined with no separators, so every regex here matches markup that has
 * no line breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;
using System.Data;
using UnionMallBll;

namespace UnionMallSync.Amazon
{
    public class AmazonOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Replaced with a new proxy on every GetUrlStr call, so it only ever holds the most recent
        /// one.
        /// </summary>
        private Tiger.Web.SimpleProxy _px = null;
        /// <summary>
        /// Set by GetUrlStr when all five attempts for a URL throw. downAll clears it before
        /// gathering and, if it is set, skips untagging, so a page that could not be read is not
        /// taken as items having been delisted.
        /// </summary>
        private bool _fetchFailed = false;
        //每页的条数
        int perPage = 24;
        #region url

        /// <summary>
        /// The {0} placeholder receives the page number when GetUrlStr formats the pattern.
        /// </summary>
        private string TELDATIXUrlPattern = "http://www.amazon.cn/s/ref=sr_pg_noss?rh=n%3A2016156051%2Ck%3ABSX%2Cp_4%3ABSX&page={0}&bbn=2016156051&keywords=TELDATIX&ie=UTF8&qid=1340175821";
        private string GIOUrlPattern = "http://www.amazon.cn/s/ref=nb_sb_noss?rh=n%3A2016156051%2Ck%3ASELBEVO+%E4%BD%90%E4%B8%B9%E5%A5%B4&page={0}&keywords=SELBEVO+%E4%BD%90%E4%B8%B9%E5%A5%B4&ie=UTF8&qid=1336125553&ajr=2";
        private string JuniorUrlPattern = "http://www.amazon.cn/s/ref=nb_sb_noss?rh=n%3A2016156051%2Ck%3AJunior+%E4%BD%90%E4%B8%B9%E5%A5%B4&page={0}&keywords=Junior+%E4%BD%90%E4%B8%B9%E5%A5%B4&ie=UTF8&qid=1336125235&ajr=2";
        /// <summary>
        /// This pattern has no {0}, so string.Format leaves it unchanged and every page number
        /// requests the same URL.
        /// </summary>
        private string ShoesUrlPattern = "http://www.amazon.cn/s/ref=nb_sb_noss?__mk_zh_CN=%E4%BA%9A%E9%A9%AC%E9%80%8A%E7%BD%91%E7%AB%99&url=search-alias%3Dshoes&field-keywords=SELBEVO&x=18&y=17";
        /// <summary>
        /// {0} takes the style id. searchProductPrice fetches it with page -1, so GetUrlStr does
        /// not format the already formatted URL a second time.
        /// </summary>
        private string producturl = "http://www.amazon.cn/gp/product/{0}/ref=twister_dp_update?ie=UTF8&psc=1";

        #endregion

        #region 正则表达式

        /// <summary>
        /// Captures the inner text of the price element. searchProductPrice then extracts the first
        /// number with two decimals from that text.
        /// </summary>
        private Regex actualPrice = new Regex(@"<span id=""actualPriceValue""><b class=""priceLarge"">(.*?)</b></span>");
        /// <summary>
        /// Captures the total result count from the listing header, which totalPage divides by
        /// perPage.
        /// </summary>
        private Regex totalPagePattern = new Regex(@"<span>显示： 1-24条， 共(.*?)条</span>");
        /// <summary>
        /// Group 1 is the product link, group 2 the first 11-digit run in the title, which is used
        /// as the style, and group 3 the listed price.
        /// </summary>
        private Regex urlStylePattern = new Regex("<div class=\"data\"><h3 class=\"title\"><a class=\"title\" href=\"(.+?)\" target=\"_blank\">.+?(\\d{11}).*?</a>.*?</h3>.*?<span class=\"price addon\"> ￥([0-9]+\\.?[0-9]*).*?</span>");
        /// <summary>
        /// Matches each hidden variation input. splitColorSzie splits its value at the comma into
        /// colour and then size.
        /// </summary>
        private Regex sizeColorPattern = new Regex("<input type=\"hidden\" name=\"variationDimensionValue.\\w+?\" value=\"(.+?)\"/>");
        /// <summary>
        /// Group 1 is the first non-space token after the colour label and group 2 is the rest of
        /// the label text. getSkunByStyle falls back to group 2 when group 1 has no colour id.
        /// </summary>
        private Regex otherColorPattern = new Regex("<b class=\"variationTitle\">颜色: </b><span> (\\S+)(.*?) </span>");
        private Regex otherSizePattern = new Regex("<b class=\"variationTitle\">尺寸: </b><span> (\\w+?) </span>");
        /// <summary>
        /// Read from the product title. Group 1 is the third word before the 11-digit run and group
        /// 2 is the word right before it. getSkunByStyle uses them as colour and size.
        /// </summary>
        private Regex thirdSizeColorPattern = new Regex("<span id=\"btAsinTitle\">.+? (\\w+?) \\w+? (\\w+?) \\d{11}</span>");

        #endregion

        #region

        /// <summary>
        /// Styles already recorded during one category pass. The parameterless GetGoodsbyCate
        /// resets it, so a style is tagged once even when it appears under several categories.
        /// </summary>
        List<string> StyleList = new List<string>();
        /// <summary>
        /// Captures the category list block. CatePattern then yields the link and name of each
        /// sub-category in it.
        /// </summary>
        private Regex CateListPattern = new Regex("<h2 >类别</h2><ul.*?>(.*?)</ul>");
        private Regex CatePattern = new Regex("<li[^>]*?><a href=\"([^>]*?)\"><span class=\"refinementLink\">(.*?)</span>.*?</a></li>");
        /// <summary>
        /// The "see more" link, which is followed only when a category block has no sub-category
        /// links.
        /// </summary>
        private Regex SeeMorePattern = new Regex("<a href=\"([^>]*?)\"><span class=\"refinementLink seeMore\">.*?</span></a>");

        /// <summary>
        /// Lazy, so each item match stops at the first closing div after the title.
        /// </summary>
        private Regex ItemPattern = new Regex("<div class=\"data\"><h3 class=\"title\">.*?</div>");

        #endregion

        #region

        /// <summary>
        /// Captures the object literal assigned to colorImages in the page script. ImagePattern
        /// yields each key with its first "main" image URL, and colorIDPattern takes the first
        /// two-digit run of a key as the colour id.
        /// </summary>
        Regex colorImagesPattern = new Regex("var initialColorImages = colorImages\\[defaultColor\\];colorImages = {(.*?)};");
        Regex ImagePattern = new Regex(@"""(.*?)"":\[{.*?""main"":\[""(.*?)"".*?\]}\]");
        Regex colorIDPattern = new Regex(@"\d{2}");

        #endregion

        /// <summary>
        /// downAll clears _fetchFailed itself, so fetch failures during the first two passes do not
        /// stop its untagging.
        /// </summary>
        public void DownLoad()
        {
            //更新商品价格
            downPriceBySku();
            //取得近期三个月的分类商品
            GetGoodsbyCate();
            //取得全库的商品
            downAll();
        }
        /// <summary>
        /// Part of ISyncOnSale, but this channel does not support it. This method and the other
        /// members that throw NotSupportedException raise it on every call.
        /// </summary>
        public void Upload()
        {
            throw new NotSupportedException();
        }

        public void GetOnSaleInvy(string styleID)
        {
            throw new NotSupportedException();
        }

        public void GetRate()
        {
            throw new NotSupportedException();
        }

        public void GetRate(string orderid)
        {
            throw new NotSupportedException();
        }

        public void GetLogisticsTrace()
        {
            throw new NotSupportedException();
        }

        public void GetLogisticsTrace(string orderid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The body is empty, so every message passed here is dropped.
        /// </summary>
        private void errorLog(string msg)
        {
        }

        /// <summary>
        /// Fetches page 1 of the pattern. If the header matches, 100 results give Ceiling(100 / 24)
        /// = 5 pages. If there is no header but the page contains "resultCount", it counts as one
        /// page. Otherwise it returns 0, and callers run their page loops zero times.
        /// </summary>
        private int totalPage(string val_urlPattern)
        {
            string res = GetUrlStr(val_urlPattern, 1);
            int total = 0;
            Match m = totalPagePattern.Match(res);
            if (m.Success)
            {
                double check = double.Parse(m.Groups[1].Value);
                total = (int)Math.Ceiling(check / perPage);
            }
            else
            {
                //如果数据只有一页的话            
                if (res.Contains("resultCount"))
                {
                    total = 1;
                }
                else errorLog("amazon总页获取出错" + val_urlPattern);

            }
            return total;
        }

        public void downAll()
        {
            //将所有店铺的商品放到一个list中
            IDictionary<string, string> data = new Dictionary<string, string>();
            // Cleared before gathering, so only fetch failures from this run block untagging.
            _fetchFailed = false;
            List<string> stylelist = new List<string>();
            // SKUs from the four listings are joined in this order, and the same SKU can appear in
            // more than one of them.
            data = getStyleUrl(TELDATIXUrlPattern);
            stylelist = GetSkunList(data);
            data = getStyleUrl(GIOUrlPattern);
            stylelist.AddRange(GetSkunList(data));
            data = getStyleUrl(JuniorUrlPattern);
            stylelist.AddRange(GetSkunList(data));
            data = getStyleUrl(ShoesUrlPattern);
            stylelist.AddRange(GetSkunList(data));

            //amazon总商品
            DataTable oldskunall = new DataTable();
            // After this loop, stylelist holds only skus not yet tagged, and those are added
            // below. Tagged skus missing from the current listings are untagged and their price
            // removed, unless a page could not be fetched during this run.
            oldskunall = UMOnSaleBLL.Instance.SelectTagSaleOnChannel("12", "", "SLTAG");
            if (oldskunall != null)
            {
                foreach (DataRow dr in oldskunall.Rows)
                {
                    string skun = dr[0].ToString();
                    if (stylelist.Contains(skun))
                    {
                        //增量部分只要把现存的商品剔除，剩下的等分类的商品
                        stylelist.Remove(skun);
                    }
                    else if (!_fetchFailed)
                    {
                        //剩下的就是下架的了
                        //下架
                        UMOnSaleBLL.Instance.RemoveTagSaleOnChannel("12", skun, "SLTAG");
                        // SKUs built by conSkun start with the 11-digit style captured by
                        // urlStylePattern, so the first 11 characters give the style whose price
                        // is removed.
                        UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(AmazonSetting.UNION_MALL_ID, skun.Substring(0, 11), "", DateTime.Now.ToString());
                    }
                }
            }
            //增加现在有的即暂时没有的商品
            foreach (string skun in stylelist)
            {
                UMOnSaleBLL.Instance.AddTagSaleOnChannel("12", skun, "SLTAG");
            }
        }

        /// <summary>
        /// Runs one product page fetch and price check for each stored row of the first site, then
        /// of "AMAZON2". Each snusku is trimmed before it is used.
        /// </summary>
        public void downPriceBySku()
        {
            DataTable dt = new DataTable();
            dt = UMOnSaleBLL.Instance.UN_searchPrice(AmazonSetting.UNION_MALL_ID, "").Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                searchProductPrice(dr["snusku"].ToString().Trim(), AmazonSetting.UNION_MALL_ID);
            }
            dt = new DataTable();
            dt = UMOnSaleBLL.Instance.UN_searchPrice("AMAZON2", "").Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                searchProductPrice(dr["snusku"].ToString().Trim(), "AMAZON2");
            }
        }

        /// <summary>
        /// Stores a price only when both regexes match. For example, "￥1,299.00" yields "1,299.00"
        /// and then "1299.00". When either regex fails, nothing is written and any stored price is
        /// left as it is.
        /// </summary>
        private void searchProductPrice(string styleid, string site)
        {
            string purl = string.Empty;
            string priceInfo = string.Empty;
            purl = string.Format(producturl, styleid);
            string result = GetUrlStr(purl, -1);
            Match pstr = actualPrice.Match(result);
            if (pstr.Success)
            {
                string price = pstr.Groups[1].Value.Trim();
                Regex re = new Regex(@"\d[\d,]*\.\d{2}");
                Match m = re.Match(price);
                if (m.Success)
                {
                    price = m.ToString().Replace(",", "");
                    UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(site, styleid, price, "", DateTime.Now.ToString());
                }

            }
        }

        private void GetGoodsbyCate()
        {
            // A fresh list makes deduplication apply per run, not across runs.
            StyleList = new List<string>();

            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A2152154051&page={0}", "女装");
            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A2152155051&page={0}", "男装");
            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A2152156051&page={0}", "女童");
            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A2152157051&page={0}", "男童");
            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A2123665051&page={0}", "服饰配件");
            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A865184051&page={0}", "皮具箱包");
            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A2112003051&page={0}", "女鞋");
            GetGoodsbyCate("http://www.amazon.cn/gp/search/rh=n%3A2112046051&page={0}", "男鞋");

        }

        /// <summary>
        /// Recurses into sub-categories and extends the category path, so "女装" becomes "女装-" plus
        /// the sub-category name. At a leaf it follows the see-more link. If that page mentions any
        /// of the three brand keywords, it scans up to 20 listing pages and records each new brand
        /// style with today's date, the category path, the page number and the position on the
        /// page.
        /// </summary>
        private void GetGoodsbyCate(string Url, string Scate)
        {
            // Page 0 fills the {0} of the category URL.
            string str = GetUrlStr(Url, 0);
            //如果有下级目录的
            Match m = CateListPattern.Match(str);
            if (m.Success)
            {
                string SubCateList = m.Groups[1].Value.Trim();
                if (SubCateList.Contains("refinementLink"))
                {
                    //循环进入子类目
                    Match cate = CatePattern.Match(SubCateList);
                    while (cate.Success)
                    {
                        string SubCate = "http://www.amazon.cn" + cate.Groups[1].Value.Trim();
                        string SubName = cate.Groups[2].Value.Trim();
                        //分类下加入子分类的名称
                        GetGoodsbyCate(SubCate, Scate + "-" + SubName);
                        cate = cate.NextMatch();
                    }
                }
                else
                {
                    //如果没有下级目录的
                    Match seemore = SeeMorePattern.Match(str);
                    if (seemore.Success)
                    {
                        string seemoreUrl = "http://www.amazon.cn" + seemore.Groups[1].Value.Trim();
                        //get query
                        str = GetUrlStr(seemoreUrl, 0);
                        if (str.Contains("SELBEVO") || str.Contains("TELDATIX") || str.Contains("Junior"))
                        {
                            //get page count
                            int ipage = totalPage(Url);
                            // The bound is the smaller of the page count and 20, so 35 pages are
                            // cut to 20.
                            for (int j = 1; j <= (ipage <= 20 ? ipage : 20); j++)
                            {
                                // Url already ends in page={0}, so the result has two {0}
                                // placeholders and string.Format fills both with j.
                                seemoreUrl = Url + "&page={0}";
                                str = GetUrlStr(seemoreUrl, j);
                                //增加对类名称的判断
                                if (str.Contains("SELBEVO") || str.Contains("TELDATIX") ||  str.Contains("Junior"))
                                {

                                    Match item = ItemPattern.Match(str);

                                    // The position is 1-based and advances for every item, brand
                                    // or not, so it reflects the item's place among all results.
                                    // The loop stops after 24 items.
                                    int i = 1;
                                    while (item.Success && i < 25)
                                    {
                                        string itemstr = item.Groups[0].Value.Trim();
                                        //增加对类名称的判断
                                        if (itemstr.Contains("SELBEVO") || itemstr.Contains("TELDATIX") ||  itemstr.Contains("Junior"))
                                        {
                                            Match urlmatch = urlStylePattern.Match(itemstr);
                                            if (urlmatch.Success)
                                            {
                                                string style = urlmatch.Groups[2].Value.Trim();
                                                //判断是否已加入
                                                if (!StyleList.Contains(style))
                                                {
                                                    StyleList.Add(style);
                                                    // Today's date with a zeroed time, so all items from
                                                    // one day share the same date value.
                                                    string sdate = System.DateTime.Today.ToString("yyyy-MM-dd 00:00:00");
                                                    UMOnSaleBLL.Instance.CateTagSaleOnChannel("12", sdate, style, Scate, j, i);
                                                }
                                            }
                                        }
                                        item = item.NextMatch();
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A page of -1 skips formatting, and any other value is formatted into {0}. Each line read
        /// is trimmed and appended with no separator. The text gathered is returned even when every
        /// attempt failed.
        /// </summary>
        private string GetUrlStr(string url, int page)
        {

            // Stays true only when no attempt finished reading. A completed read sets it false
            // before leaving the loop.
            bool success = true;
            _px = new Tiger.Web.SimpleProxy();
            string Exception = string.Empty;
            if (page != -1)
                url = string.Format(url, page);
            StringBuilder Html = new StringBuilder();
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    HttpWebResponse httpWeb = _px.GetResource(url);
                    Stream stream = httpWeb.GetResponseStream();
                    TextReader reader = new StreamReader(stream);
                    string temp = null;
                    do
                    {
                        temp = reader.ReadLine();
                        if (temp != null)
                            Html.Append(temp.Trim());
                    }
                    while (temp != null);
                    stream.Close();
                    success = false;
                    break;
                }
                catch (Exception e)
                {
                    Exception = e.Message;
                    continue;
                }
            }
            // Reached only when all five attempts threw, which sets the shared flag that downAll
            // checks before untagging.
            if (success)
            {
                _fetchFailed = true;
                errorLog("读取页面出错地址" + url + " page参数:" + page + " 出错类型:" + Exception);
            }
            return Html.ToString();
        }

        /// <summary>
        /// Fetches each page from 1 to totalPage and keys results by product URL. The first style
        /// seen for a URL is kept, and one style found under two URLs gives two entries.
        /// </summary>
        private IDictionary<string, string> getStyleUrl(string val_urlPattern)
        {

            IDictionary<string, string> stylelist = new Dictionary<string, string>();
            int pageCount = totalPage(val_urlPattern);

            for (int i = 1; i <= pageCount; i++)
            {
                string result = GetUrlStr(val_urlPattern, i);
                Match m = urlStylePattern.Match(result);
                if (!m.Success)
                {
                    errorLog("amazon正则表达式匹配不成功,出错函数getStyleUrl(" + val_urlPattern + "," + pageCount + ")");
                }
                while (m.Success)
                {
                    string styleurl = m.Groups[1].Value.Trim();
                    string style = m.Groups[2].Value.Trim();
                    string existing;
                    if (!stylelist.TryGetValue(styleurl, out existing))
                    {
                        stylelist.Add(styleurl, style);
                    }
                    m = m.NextMatch();
                }
            }

            return stylelist;
        }

        /// <summary>
        /// "a,b" gives colour "a" and size "b". A value with no comma gives the whole text as
        /// colour and an empty size. Any parts after the second are ignored.
        /// </summary>
        private void splitColorSzie(string val_sizeColor, out string size, out string color)
        {
            if (val_sizeColor.IndexOf(',') != -1)
            {
                string[] sizeColor = val_sizeColor.Split(',');
                color = sizeColor[0];
                size = sizeColor[1];
            }
            else
            {
                color = val_sizeColor;
                size = string.Empty;
            }
        }

        /// <summary>
        /// Returns the bare style when either the colour id or the size id is empty. Otherwise it
        /// joins them, so an 11-digit style with ids "05" and "03" becomes a 15-character SKU.
        /// </summary>
        private string conSkun(string style, string color, string size)
        {
            string skun = color == string.Empty ? style : size == string.Empty ? style : style + color + size;
            return skun;
        }

        /// <summary>
        /// Tries the variation inputs, then the colour label, then the title pattern. The first
        /// that matches decides the SKUs. When none match, the bare style is added. Colour images
        /// from the same page are then stored.
        /// </summary>
        private List<string> getSkunByStyle(string val_url, string val_style)
        {
            List<string> skunList = new List<string>();
            string size, color, sizeColor;
            string result = string.Empty;
            // Fetched once; GetUrlStr already makes several attempts before giving up.
            if (string.IsNullOrEmpty(result))
                result = GetUrlStr(val_url, 0);

            Match sizecolor = sizeColorPattern.Match(result);
            Match othercolor = otherColorPattern.Match(result);
            Match othersize = otherSizePattern.Match(result);
            Match thirdsizecolor = thirdSizeColorPattern.Match(result);
            if (sizecolor.Success)
            {
                while (sizecolor.Success)
                {
                    sizeColor = sizecolor.Groups[1].Value.Trim();
                    splitColorSzie(sizeColor, out size, out color);
                    skunList.Add(conSkun(val_style, Tools.Instance.getColorId(val_style, color), Tools.Instance.getSizeId(val_style, size)));
                    sizecolor = sizecolor.NextMatch();
                }
            }
            else if (othercolor.Success)
            {
                // If the first token has no colour id, the rest of the label is used instead, and
                // it is mapped again by getColorId below.
                color = Tools.Instance.getColorId(val_style, othercolor.Groups[1].Value.Trim());
                if (string.IsNullOrEmpty(color))
                {
                    color = othercolor.Groups[2].Value.Trim();
                }
                // Size falls back to "99" when the page has no size label.
                if (othersize.Success)
                    size = othersize.Groups[1].Value.Trim();
                else
                    size = "99";
                skunList.Add(conSkun(val_style, Tools.Instance.getColorId(val_style, color), Tools.Instance.getSizeId(val_style, size)));
            }
            else if (thirdsizecolor.Success)
            {
                color = thirdsizecolor.Groups[1].Value.Trim();
                size = thirdsizecolor.Groups[2].Value.Trim();
                skunList.Add(conSkun(val_style, Tools.Instance.getColorId(val_style, color), Tools.Instance.getSizeId(val_style, size)));
            }
            else
            {
                color = string.Empty;
                size = string.Empty;
                skunList.Add(conSkun(val_style, Tools.Instance.getColorId(val_style, color), Tools.Instance.getSizeId(val_style, size)));
                errorLog("正则表达式匹配出错，出错函数getSkunByStyle, 参数：(" + val_url + "," + val_style + ") 时间:" + DateTime.Now.ToString() + "\r\n");
            }

            Match colorimg = colorImagesPattern.Match(result);
            if (colorimg.Success)
            {
                string colorimgs = colorimg.Groups[1].ToString();
                Match imagematch = ImagePattern.Match(colorimg.Groups[1].ToString());
                while (imagematch.Success)
                {
                    string color1 = imagematch.Groups[1].Value.Trim();
                    // The first two-digit run in the key is taken as the colour id. Keys without
                    // one are mapped through getColorId, and entries still without a colour are
                    // skipped.
                    Match cmatch = colorIDPattern.Match(color1);
                    if (cmatch.Success)
                        color = cmatch.Groups[0].Value.Trim();
                    else
                        color = Tools.Instance.getColorId(val_style, color1);

                    if (string.IsNullOrEmpty(color))
                    {
                        imagematch = imagematch.NextMatch();
                        continue;
                    }
                    string img1 = imagematch.Groups[2].Value.Trim();
                    UnionMallBll.UMOnSaleBLL.Instance.AmaStylimg(val_style, color, img1);
                    imagematch = imagematch.NextMatch();
                }
            }
            return skunList;
        }

        /// <summary>
        /// Fetches one product page per dictionary entry and concatenates their SKUs in the
        /// dictionary's enumeration order.
        /// </summary>
        private List<string> GetSkunList(IDictionary<string, string> val_styleUrlDic)
        {
            List<string> skunlist = new List<string>();
            string styleurl, style;
            foreach (KeyValuePair<string, string> keyItem in val_styleUrlDic)
            {
                style = keyItem.Value.ToString();
                styleurl = keyItem.Key.ToString();
                skunlist.AddRange(getSkunByStyle(styleurl, style));

            }
            return skunlist;
        }

        public void DownloadInventory(string keywords)
        {
            throw new NotSupportedException();
        }
    }
}
