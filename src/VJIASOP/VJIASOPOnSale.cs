/*
 * Crawls the channel's public listing pages to rebuild which SKUs and style prices are on sale,
 * then prunes stored records the crawl no longer found. downAll resets the shared SkunList and
 * report buffer and runs GetSkunList over five listing templates. Each listing page leads to
 * product pages whose price, sizes, promotion marker and hidden style id are written through
 * UMOnSaleBLL or checked against UMProductBLL. Every download goes through GetUrlStr, which
 * retries and flattens the HTML to one line for the regex fields. A separate pass, GetGoodsbyCate,
 * records each style's page and position within fixed categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Tiger.Common;
using Tiger.Web;
using System.Net;
using UnionMallBll;
using System.Data;
using UnionMallEntity;
using System.IO;
using UnionMallSync.Properties;
namespace UnionMallSync.VJIASOP
{
    public class VJIASOPOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Cleared when a listing page, a page count or a product page fails to load. downAll
        /// prunes only while it is still true, so records for items that merely failed to load are
        /// not deleted. Nothing sets it back to true after construction.
        /// </summary>
        private bool Stat = true;
        /// <summary>
        /// Replaced by a new SimpleProxy on every GetUrlStr call.
        /// </summary>
        SimpleProxy _px = null;
        /// <summary>
        /// Report of styles whose product-page id is not among the ids GetMSTYLE returns; downAll
        /// mails it when it is non-empty.
        /// </summary>
        StringBuilder str = new StringBuilder();
        /// <summary>
        /// Every style+color+size key seen in the current downAll run. It both prevents repeated
        /// SLTAG inserts and decides which stored tags and prices survive pruning.
        /// </summary>
        List<string> SkunList = new List<string>();
        /// <summary>
        /// Captures one to three digits, so the page count is at most 999 and int.Parse on it
        /// cannot fail.
        /// </summary>
        Regex pagePattern = new Regex(@"pagecount=(\d{1,3})");//第几页
        Regex productListPattern = new Regex("<div class=\"list-w productBox\"><ul class=\"clearfix\">(.*?)</ul></div>");
        /// <summary>
        /// Groups: 1 is an 11-13 digit style number, 2 is up to two color digits, 3 is the rest of
        /// the title, 4 is the product link and 5 is the hidden price value.
        /// </summary>
        Regex productItemPattern = new Regex(@"<div class=""pro-w proInfoImg"">.*?title="".*?(\d{11,13})\s{1,3}(\d{0,2})(.*?)""href=""(.*?)"".*?<div class=""pro-w clearfix proPrice""><input type=""hidden"" value=""(.*?)"" class=""sp"" />");//产生规格汇总
        Regex productselSizePattern = new Regex("<li class=\"selSize\">(.*?)</li>");//规格汇总汇总
        /// <summary>
        /// Three alternatives: a size with ASCII parentheses, with full-width parentheses, or bare.
        /// The size text lands in group 1, 3 or 5 respectively.
        /// </summary>
        Regex productSizePattern = new Regex("<span class=\"has\">(.*?)\\((.*?)\\)<em></em>|<span class=\"has\">(.*?)（(.*?)）<em></em>|<span class=\"has\">(.*?)<em></em>");//规格汇总
        /// <summary>
        /// The 11-digit id in a hidden div on a product page, compared later with GetMSTYLE
        /// results.
        /// </summary>
        Regex styleIDPattern = new Regex(@"<div style=""display:none;"">(\d{11})</div>");
        /// <summary>
        /// Captures the total item count of a category listing, used to work out how many pages to
        /// read.
        /// </summary>
        Regex pageCatePattern = new Regex("<div class=\"total\">共<strong>(.*?)</strong>件商品</div>");//共几件商品
        Regex itemPattern = new Regex(@"<li><div class=""cInfoBox styleItemBox"".*?>(.*?)</div></li>");//单个商品
        /// <summary>
        /// Matches only items whose image link names one of three brands; group 2 is the 11-13
        /// digit style number.
        /// </summary>
        Regex stylePattern = new Regex(@"<div class=""cInfoImg relative""><a.*?>(Selbevo|norverex|TELDATIX).*?(\d{11,13}).*?</a></div>");//


        #region ISyncOnSale 成员

        /// <summary>
        /// Interface entry point for the on-sale download; all of the work happens in downAll.
        /// </summary>
        public void DownLoad()
        {
            downAll();
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        public void GetOnSaleInvy(string styleID)
        {
            throw new NotImplementedException();
        }

        public void GetRate()
        {
            throw new NotImplementedException();
        }

        public void GetRate(string orderid)
        {
            throw new NotImplementedException();
        }

        public void GetLogisticsTrace()
        {
            throw new NotImplementedException();
        }

        public void GetLogisticsTrace(string orderid)
        {
            throw new NotImplementedException();
        }
        #endregion
        /// <summary>
        /// SkunList must be fully refilled by every GetSkunList call before the removal loops run,
        /// because anything absent from it is treated as off sale. The report and SkunList are
        /// reset here, but Stat is not. After one failed fetch, pruning therefore stays off for
        /// every later run on the same instance.
        /// </summary>
        public void downAll()
        {
            Log("VJIA在售商品列表获取开始");
            str = new StringBuilder();
            SkunList = new List<string>();

            // Each template has a {0} slot that GetUrlStr fills with the page number. All five
            // templates share SkunList, so a SKU shown under several of them is tagged only once.
            GetSkunList("http://s.vjia.com/-75---1-0-6-{0}--0-0-0---.html");//norverex-儿童
            GetSkunList("http://s.vjia.com/-84---1-0-6-{0}--0-0-0---.html");//norverex-男装
            GetSkunList("http://s.vjia.com/----0-0-6-{0}--0-0---concepts1one----1.html");//norverex-OneOne
            GetSkunList("http://s.vjia.com/----0-0-6-{0}--0-0---selbevo%20%20ladies----1.html");//norverex-女装
            GetSkunList("http://s.vjia.com/----0-0-6-{0}--0-0---%e4%bd%90%e4%b8%b9%e5%a5%b4%e7%ab%a5%e8%a3%85----1.html");//norverex-童装


            // When any listing or product page failed, this block is skipped, so an incomplete
            // crawl only adds records and never removes them. The closing log line is written only
            // on this path.
            if (Stat)
            {
                // Column 0 holds SKUs currently tagged SLTAG on channel 6. A SKU is removed unless
                // it is exactly equal to a key built in GetSkunList.
                DataTable dt = UMOnSaleBLL.Instance.SelectTagSaleOnChannel("6", "", "SLTAG");
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string skunstr = dr[0].ToString();
                        if (!SkunList.Contains(skunstr))
                            UMOnSaleBLL.Instance.RemoveTagSaleOnChannel("6",skunstr, "SLTAG");
                    }
                }
                // Column 1 is kept when any crawled key contains it as a substring. For example,
                // stored 1234567890105 survives if a crawled key such as 1234567890105 plus a size
                // code exists.
                dt = UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(VJIASOPSetting.UNION_MALL_ID, "",  "");
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        bool stat = true;
                        string styleid = dr[1].ToString();
                        // This loop variable hides the str field inside the loop; the field still
                        // holds the report.
                        foreach (string str in SkunList)
                        {
                            if (str.Contains(styleid))
                            {
                                stat = false;
                                break;
                            }
                        }
                        // The removal time is DateTime.Now.ToString(), so its text follows the
                        // current culture's format.
                        if (stat)
                            UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(VJIASOPSetting.UNION_MALL_ID, styleid, "", DateTime.Now.ToString());
                    }
                }

                Log("VJIA在售商品列表获取结束");
            }
            // Sends mail only when at least one product-page mismatch was found. The three address
            // arguments come from GetEmailRole with roles F, T and C, in that order.
            if (str.Length > 0)
            {
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), "VJIA内页错误", str.ToString());
            }
        }

        /// <summary>
        /// 获取网页内容
        /// </summary>
        /// <param name="url"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        string GetUrlStr(string url, int page)
        {
            // Stays true until one attempt reads the whole response, and decides whether a failure
            // is logged.
            bool stat = true;
            _px = new SimpleProxy();
            string errorstr = string.Empty;
            // Listing templates receive the page number in their {0} slot. Product links passed
            // with page 0 have no slot, so the format leaves them as they are.
            url = string.Format(url, page);
            // This local buffer hides the report field of the same name.
            StringBuilder str = new StringBuilder();
            int i = 0;
            // Up to three attempts. An exception from the request or the read only records its
            // message, and the next attempt follows immediately.
            while (i < 3)//尝试3次，如果3次不成功，则退出
            {
                try
                {
                    HttpWebResponse us = _px.GetResource(url);//网址信息
                    Stream st = us.GetResponseStream();//获取返回信息
                    TextReader tr = new StreamReader(st);//获取到网页结果
                    string temstr;
                    do
                    {
                        // Each line is trimmed and appended with no separator, so the page becomes
                        // a single line without indentation. The regex fields rely on this, since
                        // '.' does not cross newlines and patterns such as </ul></div> expect no
                        // whitespace between tags.
                        temstr = tr.ReadLine();
                        if (temstr != null)
                            str.Append(temstr.Trim());
                    }
                    while (temstr != null);
                    st.Close();
                    stat = false;
                    break;
                }
                catch (Exception er)
                {
                    errorstr = er.Message;
                }
                i++;
            }
            // After three failures the last exception message is logged with level F. Callers
            // treat the empty string that comes back when nothing was read as a failed page.
            if (stat)
                Log(url + "网页获取出错" + errorstr, "F");
            return str.ToString();
        }
        /// <summary>
        /// 获取款号
        /// </summary>
        /// <param name="Url">页面</param>
        /// <returns>在售条码列表</returns>
        List<string> GetSkunList(string Url)//
        {
            
            // Styles already given the promotion and product-page-id checks in this call. The list
            // is local, so the same style found under another template is checked again.
            List<string> styleidlist = new List<string>();
            // Page 1 is fetched here only to read the page count, and it is fetched again as the
            // first page of the loop.
            string str = GetUrlStr(Url, 1);
            Match match = pagePattern.Match(str);
            if (match.Success)
            {
                int  tot_pg = int.Parse(match.Groups[1].Value);
                for (int pg_num = 1; pg_num <= tot_pg; pg_num++)
                {
                   
                    str = GetUrlStr(Url, pg_num);
                    match = productListPattern.Match(str);
                    if (match.Success)
                    {
                        // Restricts item matching to the product list block, so markup elsewhere
                        // on the page is not read as products.
                        str = match.Groups[1].Value.Trim();
                        Match itemmatch = productItemPattern.Match(str);
                        while (itemmatch.Success)//循环一页所有商品
                        {
                            string styleno = itemmatch.Groups[1].Value.Trim();
                            string colorid = itemmatch.Groups[2].Value.Trim();
                            string styleName = itemmatch.Groups[3].Value.Trim();
                            string Purl = itemmatch.Groups[4].Value.Trim();
                            string priceStr = itemmatch.Groups[5].Value.Trim();
                            // A 13-digit number carries the color in its last two digits, so
                            // 1234567890105 gives style 12345678901 and color 05. Otherwise the
                            // number is kept whole, and an empty captured color is derived by
                            // Tools.getColorId from the style and name.
                            if (styleno.Length == 13)
                            {
                                colorid = styleno.Substring(11, 2);
                                styleno = styleno.Substring(0, 11);
                            }
                            else if (string.IsNullOrEmpty(colorid))
                            {
                                colorid = Tools.Instance.getColorId(styleno, styleName);
                            }
                            // The price is stored per style+color before the product page is
                            // fetched, so it is recorded even if that page then fails.
                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(VJIASOPSetting.UNION_MALL_ID, styleno + colorid,  priceStr, "", DateTime.Now.ToString());
                            // An empty product page clears Stat, but processing goes on. The size,
                            // promotion and id checks below then simply find nothing, and the
                            // style still counts as checked in styleidlist.
                            string itemstr = GetUrlStr(Purl, 0);
                            if (string.IsNullOrEmpty(itemstr))
                                Stat = false;

                            #region Sku
                            //尺码
                            Match skuSelectorMatch = productselSizePattern.Match(itemstr);
                            if (skuSelectorMatch.Success)
                            {
                                string tmpStr = skuSelectorMatch.Groups[1].Value.Trim();
                                Match skumatch = productSizePattern.Match(tmpStr);
                                while (skumatch.Success)//循环商品中所有尺码
                                {
                                    // Only one alternative matches, so two of groups 1, 3 and 5
                                    // are empty; they are tried in that order.
                                    string Size = skumatch.Groups[1].Value.Trim();//获得尺码
                                    if (string.IsNullOrEmpty(Size))
                                        Size = skumatch.Groups[3].Value.Trim();
                                    if (string.IsNullOrEmpty(Size))
                                        Size = skumatch.Groups[5].Value.Trim();
                                    // getSizeId turns the displayed size into the size code for
                                    // this style. The SKU key is style + color + that code, for
                                    // example 12345678901 + 05 + code.
                                    Size = Tools.Instance.getSizeId(styleno, Size);
                                    string tagSaleString = styleno + colorid + Size;
                                    // SkunList spans the whole downAll run, so each SKU gets its
                                    // SLTAG insert once even if several listings show it.
                                    if (!SkunList.Contains(tagSaleString))
                                    {
                                        SkunList.Add(tagSaleString);
                                        UMOnSaleBLL.Instance.AddTagSaleOnChannel("6", tagSaleString, "SLTAG");
                                    }
                                    skumatch = skumatch.NextMatch();
                                }
                            }
                            //促销
                            if (!styleidlist.Contains(styleno))
                            {
                                styleidlist.Add(styleno);
                                // The SPOST tag is added per style when the product page contains
                                // the text Poster Active.
                                if (itemstr.Contains("Poster Active"))
                                {
                                    UMOnSaleBLL.Instance.AddTagSaleOnChannel("6", styleno, "SPOST");
                                }
                                //内页
                                Match styleIDMatc = styleIDPattern.Match(itemstr);
                                if (styleIDMatc.Success)
                                {
                                    bool tagst = true;
                                    string itmstyleid = styleIDMatc.Groups[1].Value;
                                    // The report gets an entry only when no id returned by
                                    // GetMSTYLE equals the page's hidden id, which includes the
                                    // case where the list is empty.
                                    List<string> listid = UMProductBLL.Instance.GetMSTYLE(styleno);
                                    foreach (string tagstr in listid)
                                    {
                                        if (tagstr == itmstyleid)
                                            tagst = false;
                                    }
                                    if (tagst)
                                    {
                                        // Written through this.str because the local str hides the
                                        // field. The </br> line separates entries in the mailed
                                        // text.
                                        this.str.AppendLine("款号为" + styleno + ",内页为" + itmstyleid);
                                        this.str.AppendLine("</br>");
                                    }
                                }
                                #endregion
                            }
                            itemmatch = itemmatch.NextMatch();
                        }
                    }
                    else
                    {
                        // A page without the product list block clears Stat, and the loop moves on
                        // to the next page.
                        Log("V+在售商品列表第" + pg_num + "页获取失败", "F");
                        Stat = false;
                    }
                }
            }
            else
            {
                // Without a page count nothing under this template is crawled, and Stat is cleared
                // so downAll will not prune.
                Log("V+在售商品列表首页获取失败", "F");
                Stat = false;
            }
            // Returns the shared SkunList, covering every template crawled so far in this run, not
            // this template alone.
            return SkunList;
        }

        /// <summary>
        /// Runs the category ranking pass over a fixed list of category codes, one after another.
        /// Each code is paired with the label passed on to CateTagSaleOnChannel.
        /// </summary>
        void GetGoodsbyCate()
        {
            GetGoodsbyCate("1750---", "男装长袖T恤");
            GetGoodsbyCate("1470---", "男装短袖T恤");
            GetGoodsbyCate("1194---", "男装长袖POLO衫");
            GetGoodsbyCate("1195---", "男装短袖POLO衫");
            GetGoodsbyCate("2845---", "男装背心");
            GetGoodsbyCate("1436---", "男装长袖衬衫");
            GetGoodsbyCate("1189---", "男装短袖衬衫");
            GetGoodsbyCate("1205---", "男装牛仔裤");
            GetGoodsbyCate("3894---", "男装牛仔短裤/中裤");
            GetGoodsbyCate("1204---", "男装休闲裤");
            GetGoodsbyCate("1206---", "男装休闲短裤/中裤");
            GetGoodsbyCate("1745---", "男装西裤");
            GetGoodsbyCate("1211---", "男装套头衫");
            GetGoodsbyCate("2809---", "男装针织开衫");
            GetGoodsbyCate("1210---", "男装针织背心");
            GetGoodsbyCate("2666---", "男装羊绒衫/羊毛衫");
            GetGoodsbyCate("1431---", "男装卫衣");
            GetGoodsbyCate("1247---", "男装夹克");
            GetGoodsbyCate("1332---", "男装西服");
            GetGoodsbyCate("1326---", "男装风衣");
            GetGoodsbyCate("1894---", "男装大衣");
            GetGoodsbyCate("1771---", "男装皮衣");
            GetGoodsbyCate("1777---", "男装马夹");
            GetGoodsbyCate("1924---", "男装羽绒服");
            GetGoodsbyCate("1249---", "男装棉服");
            GetGoodsbyCate("1279---", "领带/袖扣");
            GetGoodsbyCate("2657---", "眼镜");
            GetGoodsbyCate("1595---", "腰带/腰封");
            GetGoodsbyCate("3689---", "男装内裤");
            GetGoodsbyCate("3691---", "男装家居服");
            GetGoodsbyCate("3694---", "男装保暖内衣");
            GetGoodsbyCate("1699---", "男装袜子");
            GetGoodsbyCate("2305---", "女装长袖T恤");
            GetGoodsbyCate("2306---", "女装短袖T恤");
            GetGoodsbyCate("3809---", "女装分袖T恤");
            GetGoodsbyCate("2399---", "女装吊带/背心");
            GetGoodsbyCate("1692---", "女装POLO衫");
            GetGoodsbyCate("2300---", "女装长袖衬衫");
            GetGoodsbyCate("2301---", "女装短袖衬衫");
            GetGoodsbyCate("2534---", "女装分袖衬衫");
            GetGoodsbyCate("1773---", "女装牛仔裤");
            GetGoodsbyCate("3846---", "女装牛仔分裤");
            GetGoodsbyCate("3847---", "女装牛仔短裤");
            GetGoodsbyCate("1525---", "女装休闲裤");
            GetGoodsbyCate("1577---", "女装休闲分裤");
            GetGoodsbyCate("1748---", "女装休闲短裤");
            GetGoodsbyCate("3848---", "女装哈伦裤");
            GetGoodsbyCate("3075---", "女装连身裤");
            GetGoodsbyCate("2622---", "女装打底裤");
            GetGoodsbyCate("2344---", "女装西裤");
            GetGoodsbyCate("2465---", "半裙");
            GetGoodsbyCate("2533---", "连衣裙");
            GetGoodsbyCate("2601---", "吊带裙");
            GetGoodsbyCate("1673---", "女装套头针织衫");
            GetGoodsbyCate("2848---", "女装针织开衫");
            GetGoodsbyCate("1684---", "女装短袖针织衫");
            GetGoodsbyCate("2665---", "女装羊毛/羊绒衫");
            GetGoodsbyCate("1906---", "女装羽绒服");
            GetGoodsbyCate("1926---", "女装棉服");
            GetGoodsbyCate("1812---", "女装马甲");
            GetGoodsbyCate("2634---", "女装皮衣/皮草");
            GetGoodsbyCate("1824---", "女装夹克");
            GetGoodsbyCate("1909---", "女装大衣");
            GetGoodsbyCate("1861---", "女装西装");
            GetGoodsbyCate("2625---", "女装短外套");
            GetGoodsbyCate("1689---", "女装卫衣");
            GetGoodsbyCate("1863---", "女装风衣");
            GetGoodsbyCate("2996---", "裤袜/丝袜");
            GetGoodsbyCate("2336---", "女装保暖内衣");
            GetGoodsbyCate("2885---", "美体/隐形内衣");
            GetGoodsbyCate("2372---", "文胸");
            GetGoodsbyCate("2026---", "女装内裤");
            GetGoodsbyCate("1949---", "女装睡衣");
            GetGoodsbyCate("2502---", "运动T恤");
            GetGoodsbyCate("2501---", "运动POLO");
            GetGoodsbyCate("2496---", "运动夹克");
            GetGoodsbyCate("2497---", "运动卫衣");
            GetGoodsbyCate("2498---", "运动长裤");
            GetGoodsbyCate("2499---", "运动短裤/分裤");
            GetGoodsbyCate("2741---", "瑜伽服");
            GetGoodsbyCate("2975---", "泳装");
            GetGoodsbyCate("2556---", "板鞋");
            GetGoodsbyCate("2486---", "帆布鞋");
            GetGoodsbyCate("2484---", "休闲运动鞋");
            GetGoodsbyCate("2701---", "足球鞋");
            GetGoodsbyCate("2472---", "篮球鞋");
            GetGoodsbyCate("2474---", "跑步鞋");
            GetGoodsbyCate("2703---", "腰包/挎包");
            GetGoodsbyCate("2705---", "休闲背包");
            GetGoodsbyCate("2706---", "户外背包");
            GetGoodsbyCate("2839---", "速干裤");
            GetGoodsbyCate("2840---", "冲锋衣");
            GetGoodsbyCate("2841---", "抓绒衣");
            GetGoodsbyCate("3349---", "羽绒服");
            GetGoodsbyCate("3348---", "滑雪服");
            GetGoodsbyCate("2488---", "户外鞋");
            GetGoodsbyCate("2506---", "钱包/钥匙包");
            GetGoodsbyCate("2942---", "卡包/名片夹");
            GetGoodsbyCate("2821---", "女包手提/斜挎包");
            GetGoodsbyCate("2543---", "女包单肩包");
            GetGoodsbyCate("3313---", "女包手拿包");
            GetGoodsbyCate("2822---", "女包斜挎包");
            GetGoodsbyCate("2823---", "休闲包/双肩包");
            GetGoodsbyCate("3309---", "男包单肩/斜挎包");
            GetGoodsbyCate("3310---", "男包手提/斜挎包");
            GetGoodsbyCate("3311---", "男包手包");
            GetGoodsbyCate("2508---", "电脑包/公文包");
            GetGoodsbyCate("2509---", "数码配件包");
            GetGoodsbyCate("2510---", "化妆包/洗漱包");
            GetGoodsbyCate("2849---", "妈咪包/亲子包");
            GetGoodsbyCate("2057---", "旅行箱包");
            GetGoodsbyCate("1407---", "男鞋休闲皮鞋");
            GetGoodsbyCate("1532---", "男鞋商务皮鞋");
            GetGoodsbyCate("2811---", "男鞋凉鞋/凉拖");
            GetGoodsbyCate("2720---", "男靴");
            GetGoodsbyCate("3216---", "男鞋运动休闲");
            GetGoodsbyCate("2437---", "女鞋凉鞋");
            GetGoodsbyCate("3196---", "女鞋凉拖");
            GetGoodsbyCate("1533---", "女鞋单鞋");
            GetGoodsbyCate("2721---", "女鞋休闲皮鞋");
            GetGoodsbyCate("2695---", "女靴");
            GetGoodsbyCate("2867---", "家居鞋凉拖");
            GetGoodsbyCate("2866---", "家居鞋棉拖");

            
        }

        /// <summary>
        /// For one category, records each matching-brand style's page number and position within
        /// the page, using today's date.
        /// </summary>
        void GetGoodsbyCate(string Cate, string Scate)
        {
            List<string> styleidlist = new List<string>();
            string url;
            url = @"http://list.vjia.com/{0}-0-0-6-{1}--0-0-0---.html";
            // Inserts the category code and puts a literal {0} back into the page slot, so the
            // result is again a template that GetUrlStr fills with a page number.
            url = string.Format(url, Cate, "{0}");
            string str = GetUrlStr(url, 1);
            // The whole category is skipped unless page 1 mentions at least one of the three brand
            // names that stylePattern accepts.
            if(str.Contains("Selbevo")||str.Contains("norverex")||str.Contains("TELDATIX"))
            { 
            Match match = pageCatePattern.Match(str);

            if (match.Success)
            {
                // int.Parse throws if the captured total is not a plain number.
                Int32 RecordCount = int.Parse(match.Groups[1].Value);
                // Integer division plus one: 130 items give 130/60+1 = 3 pages, and 120 items also
                // give 3, one more than needed. The loop caps the count at 20 pages.
                Int32 tot_pg=RecordCount/60 +1;
                    for (int i = 1; i <= ((tot_pg > 20) ? 20 : tot_pg); i++)
                    {
                        str = GetUrlStr(url, i);
                        Match itemmatch = itemPattern.Match(str);


                        // A 1-based position on the page that grows for every item, matched or
                        // not, so it reflects the item's place among all items listed.
                        int t = 1;
                        while (itemmatch.Success)//商品
                        {
                            string itemstr = itemmatch.Groups[0].Value;
                            Match stylematch = stylePattern.Match(itemstr);
                            if (stylematch.Success)
                            {
                                string styleno = stylematch.Groups[2].Value;
                                if (styleno.Length == 13)
                                    styleno = styleno.Substring(0, 11);
                                // Each style is recorded once per category call, at the page and
                                // position where it first appears.
                                if (!styleidlist.Contains(styleno))
                                {
                                    styleidlist.Add(styleno);
                                    // Today's date with a zero time, passed as text.
                                    String CATE_ETIME = DateTime.Today.ToString("yyyy-MM-dd 00:00:00");
                                    UMOnSaleBLL.Instance.CateTagSaleOnChannel("6", CATE_ETIME, styleno, Scate, i, t);
                                }
                            }
                            itemmatch = itemmatch.NextMatch();
                            t++;
                        }
                    }
            }
            }
        }


        public void DownloadInventory(string keywords)
        {
            throw new NotImplementedException();
        }
    }

}
