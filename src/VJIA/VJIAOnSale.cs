/*
 * Scrapes the mall's listing pages to keep the local on-sale data in step with what the site
 * shows. The category pass records the listing page and position of three brands' styles in each
 * category. The search-list pass records a price for each style and colour, and a tag for each
 * style, colour and size, collecting those keys in SkunList. If every page loaded, downAll then
 * deletes stored tags and prices that this run did not see, and mails any style-ID mismatches
 * gathered in str. All lists must be scanned before the deletions, because SkunList grows across
 * the five GetSkunList calls.
 */
namespace UnionMallSync.VJIA
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using Tiger.Common;
    using Tiger.Web;
    using System.Data;

    /// <summary>
    /// VJIA在售商品类
    /// </summary>
    public class VJIAOnSale : Handler, ISyncOnSale
    {
        #region 参数定义

        /// <summary>
        /// Cleared by a failed first page, a missing product block on a list page, or an empty
        /// detail page. It gates the deletions in downAll. It starts true when the object is
        /// created, and downAll does not reset it.
        /// </summary>
        bool Stat = true;                                                        //在售列表页获取状态
        /// <summary>
        /// Replaced by a new SimpleProxy on every GetUrlStr call, so no connection state carries
        /// over between requests.
        /// </summary>
        Tiger.Web.SimpleProxy _px = null;                                        //使用代理
        /// <summary>
        /// Mail body listing styles whose detail-page style ID is not among the stored IDs. Each
        /// entry ends with an HTML line break.
        /// </summary>
        StringBuilder str = new StringBuilder();                                 //邮件内容
        /// <summary>
        /// Style+colour+size keys seen across all search lists in one run. Any stored SLTAG key or
        /// price style missing from it is deleted.
        /// </summary>
        List<string> SkunList = new List<string>();                              //list款列表
        /// <summary>
        /// The page count has at most three digits, so no more than 999 pages are read per search
        /// list.
        /// </summary>
        Regex pagePattern = new Regex("pagecount=(\\d{1,3})");                   //页数
        Regex productListPattern = new Regex("<div id=\"StyleListProduct\" class=\"refextend\">(.*?)</ul></div>");
        /// <summary>
        /// Groups: 1 detail URL, 2 code of 11 to 13 digits, 3 optional colour of up to two digits,
        /// 4 rest of the name, 5 price. The tags are matched with no whitespace between them,
        /// because fetched lines are joined after trimming.
        /// </summary>
        Regex productItemPattern = new Regex("<div class=\"pic\"><a href=\"(.*?)\".*?>.*?<span class=\"ProductName\">.*?(\\d{11,13})\\s{1,3}(\\d{0,2})(.*?)</span>.*?<spanclass=\"sprice\">(.*?)</span>");
        Regex productselSizePattern = new Regex("<li class=\"selSize\">(.*?)</li>");
        /// <summary>
        /// Three alternatives: size with half-width parentheses (groups 1–2), size with full-width
        /// parentheses (groups 3–4), or size alone (group 5). Only one set of groups is filled per
        /// match.
        /// </summary>
        Regex productSizePattern = new Regex("<span class=\"has\">(.*?)\\((.*?)\\)<em></em>|<span class=\"has\">(.*?)（(.*?)）<em></em>|<span class=\"has\">(.*?)<em></em>");
        /// <summary>
        /// An 11-digit style ID hidden on the detail page, used to check the list code against
        /// stored style IDs.
        /// </summary>
        Regex styleIDPattern=new Regex("<div style=\"display:none;\">(\\d{11})</div>");//款号内容
        /// <summary>
        /// Total item count of a category listing, used to work out how many pages of 60 to read.
        /// </summary>
        Regex pageCatePattern = new Regex("<div class=\"total\">共<strong>(.*?)</strong>件商品</div>");
        Regex itemPattern = new Regex("<li><div class=\"cInfoBox styleItemBox\".*?>(.*?)</div></li>");
        /// <summary>
        /// Matches an item only when its image link text starts with one of three brand names.
        /// Group 2 holds the 11–13 digit code.
        /// </summary>
        Regex stylePattern = new Regex("<div class=\"cInfoImg relative\"><a.*?>(Selbevo|佐丹奴|TELDATIX).*?(\\d{11,13}).*?</a></div>");

        #endregion

        #region 接口实现

        /// <summary>
        /// 商品下载
        /// </summary>
        public void DownLoad()
        {
            // Downloading consists only of the on-sale sync in downAll.
            downAll();
        }

        /// <summary>
        /// 商品上传
        /// </summary>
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

        /// <summary>
        /// 在售商品下载
        /// </summary>
        public void downAll()
        {
            Log("VJIA在售商品列表获取开始");
            // The category pass runs first; its results do not feed SkunList, str or Stat-based
            // deletion.
            GetGoodsbyCate();

            // Fresh buffers for the search pass, so keys and mail lines from an earlier downAll
            // call on this instance are dropped.
            str = new StringBuilder();
            SkunList = new List<string>();

            // Each URL carries a {0} placeholder that GetUrlStr fills with the page number. Keys
            // accumulate in the SkunList field, so the returned list is not needed here.
            GetSkunList("http://s.vjia.com/-75---1-0-6-{0}--0-0-0---.html");
            GetSkunList("http://s.vjia.com/-84---1-0-6-{0}--0-0-0---.html");
            GetSkunList("http://s.vjia.com/----0-0-6-{0}--0-0---concepts1one----1.html");
            GetSkunList("http://s.vjia.com/----0-0-6-{0}--0-0---selbevo%20%20ladies----1.html");
            GetSkunList("http://s.vjia.com/----0-0-6-{0}--0-0---%e4%bd%90%e4%b8%b9%e5%a5%b4%e7%ab%a5%e8%a3%85----1.html");
            // Deletion runs only when every page loaded; a partial SkunList would otherwise remove
            // entries that are still on sale.
            if (Stat)
            {
                DataTable dataTable;

                //标签删除，当所有时间内均未有才做删除操作
                dataTable = UnionMallBll.UMOnSaleBLL.Instance.SelectTagSaleOnChannel("6", "", "SLTAG");
                if (dataTable != null)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        string ssku = dr[0].ToString();
                        // A tag is removed only if no list in this run produced its exact key.
                        if (!SkunList.Contains(ssku))
                            UnionMallBll.UMOnSaleBLL.Instance.RemoveTagSaleOnChannel("6", ssku, "SLTAG");
                    }
                }

                //在售价格删除
                dataTable = UnionMallBll.UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(VJIASetting.UNION_MALL_ID, "", "");
                if (dataTable != null)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        bool flag = true;
                        string styleid = dr[1].ToString();
                        // Keys begin with the style code, so a substring test keeps a price row
                        // whenever any colour or size of that style was seen. For example, style
                        // 12345678901 survives if a key such as 1234567890102M exists.
                        foreach (string sSku in SkunList)
                        {
                            if (sSku.Contains(styleid))
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (flag)
                            UnionMallBll.UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(VJIASetting.UNION_MALL_ID, styleid, "", DateTime.Now.ToString());
                    }
                }

                Log("VJIA在售商品列表获取结束");
            }

            // Sent regardless of Stat, so mismatches found on the pages that did load are still
            // reported.
            if (str.Length > 0)
            {
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "VJIA内页错误", str.ToString());
            }
        }

        /// <summary>
        /// 获取网页内容（三次）
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="page">页数</param>
        /// <returns>网页内容</returns>
        string GetUrlStr(string url, int page)
        {
            bool flag = true;
            // Each fetch gets its own proxy object.
            _px = new SimpleProxy();
            string ErrMsg = string.Empty;
            // A URL without a placeholder, such as a detail page fetched with page 0, passes
            // through unchanged.
            url = string.Format(url, page);
            StringBuilder html = new StringBuilder();
            // Up to three attempts; the first complete read breaks out.
            for (int count = 0; count < 3; count++)
            {
                try
                {
                    HttpWebResponse httpWebResponse = _px.GetResource(url);
                    Stream stream = httpWebResponse.GetResponseStream();
                    TextReader sr = new StreamReader(stream);
                    string hLine;
                    do
                    {
                        hLine = sr.ReadLine();
                        // Lines are trimmed and joined with no separator. A tag split across
                        // lines, such as "<span" then "class", therefore becomes "<spanclass",
                        // which the item pattern expects.
                        if (hLine != null) html.Append(hLine.Trim());
                    } while (hLine != null);
                    stream.Close();
                    flag = false;
                    break;//成功执行跳出循环
                }
                catch (Exception ex)//错误记录日志
                {
                    ErrMsg = ex.Message;
                }
            }
            // Logged only after all three attempts fail. The text read so far is returned, empty
            // if nothing arrived, and callers treat an empty or unmatched result as a failure.
            if (flag) Log(url + "网页获取出错" + ErrMsg, "F");
            return html.ToString();
        }

        /// <summary>
        /// 获取分款商品列表
        /// </summary>
        List<string> GetSkunList(string Url)
        {
            // Styles already handled in this call, so the poster and style-ID checks run once per
            // style even when it appears in several colours or on several pages.
            List<string> slist = new List<string>();
            string buff = GetUrlStr(Url, 1);
            // The first page is fetched only to read the page count. It is fetched again as page 1
            // in the loop.
            Match m = pagePattern.Match(buff);
            if (m.Success)
            {
                int page = int.Parse(m.Groups[1].Value);
                for (int i = 1; i <= page; i++)
                {
                    buff = GetUrlStr(Url, i);
                    m = productListPattern.Match(buff);
                    if (m.Success)
                    {
                        string productList = m.Groups[1].Value.Trim();
                        m = productItemPattern.Match(productList);
                        while (m.Success)
                        {
                            //获取3种情况的SKU，其他则保留获取值，款色码
                            string styleURL = m.Groups[1].Value.Trim();
                            string productCode = m.Groups[2].Value.Trim();
                            string COlorCode = m.Groups[3].Value.Trim();
                            string ProductName = m.Groups[4].Value.Trim();
                            string pirce = m.Groups[5].Value.Trim();
                            // A 13-digit code carries its colour. For example, 1234567890123
                            // becomes style 12345678901 with colour 23. A 12-digit code is kept
                            // whole with its group-3 colour.
                            if (productCode.Length == 13)
                            {
                                COlorCode = productCode.Substring(11, 2);
                                productCode = productCode.Substring(0, 11);
                            }
                            else if (string.IsNullOrEmpty(COlorCode))
                            {
                                // The colour is looked up from code and name only when the name
                                // gave neither a 13-digit code nor a colour.
                                COlorCode = Tools.Instance.getColorId(productCode, ProductName);
                            }

                            // The price is stored for each style+colour occurrence, including
                            // repeats across lists.
                            UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(VJIASetting.UNION_MALL_ID, productCode + COlorCode, pirce, "", DateTime.Now.ToString());
                            string url = GetUrlStr(styleURL, 0);
                            // An empty detail page marks the run incomplete. Processing goes on
                            // with the empty text, which matches no sizes and no style ID.
                            if (string.IsNullOrEmpty(url))
                                Stat = false;
                            Match m2 = productselSizePattern.Match(url);
                            if (m2.Success)
                            {
                                string productselsize = m2.Groups[1].Value.Trim();
                                Match m3 = productSizePattern.Match(productselsize);
                                while (m3.Success)
                                {
                                    //获取3种尺码，其他尺码保留获取值
                                    string productselsizecode = m3.Groups[1].Value.Trim();
                                    // Takes the size label from whichever alternative matched:
                                    // half-width group 1, then full-width group 3, then plain
                                    // group 5.
                                    if (string.IsNullOrEmpty(productselsizecode))
                                        productselsizecode = m3.Groups[3].Value.Trim();
                                    if (string.IsNullOrEmpty(productselsizecode))
                                        productselsizecode = m3.Groups[5].Value.Trim();
                                    // Turns the site's size label into the size ID used in the
                                    // key.
                                    productselsizecode = Tools.Instance.getSizeId(productCode, productselsizecode);//获取SKU
                                    string key = productCode + COlorCode + productselsizecode;
                                    // The check against the shared SkunList means each key is
                                    // tagged once per run, however many lists contain it.
                                    if (!SkunList.Contains(key))
                                    {
                                        SkunList.Add(key);
                                        UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel("6", key, "SLTAG");
                                    }
                                    m3 = m3.NextMatch();
                                }
                            }
                            //保存当前存在的款式，避免存入重复数据
                            if (!slist.Contains(productCode))
                            {
                                slist.Add(productCode);
                                // Detail pages containing "Poster Active" also get an SPOST tag on
                                // the bare style code.
                                if (url.Contains("Poster Active"))
                                { UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel("6", productCode, "SPOST"); }

                                //取款号是否对应
                                Match m4 = styleIDPattern.Match(url);
                                if (m4.Success)//找到款号
                                {
                                    //判断是否存在
                                    bool check = true;
                                    string styleidp = m4.Groups[1].Value;
                                    // If none of the stored style IDs for this code equals the
                                    // detail page's hidden ID, a line is added to the mail body.
                                    List<string> SubList = UnionMallBll.UMProductBLL.Instance.GetMSTYLE(productCode);
                                    foreach (string styl in SubList)
                                    {
                                        if (styl == styleidp)
                                            check = false;
                                    }
                                    //不存在则发送
                                    if (check)
                                    {
                                        str.AppendLine("款号为" + productCode + ",内页为" + styleidp);
                                        str.AppendLine("</br>");
                                    }
                                }
                            }
                            m = m.NextMatch();
                        }
                    }
                    else
                    {
                        // A page without the product block leaves the run incomplete, which blocks
                        // the deletions in downAll.
                        Log("V+在售商品列表第" + i + "页获取失败", "F");
                        Stat = false;
                    }
                }
            }
            else
            {
                // No page count means the list could not be read at all.
                Log("V+在售商品列表首页获取失败", "F");
                Stat = false;
            }
            // Returns the shared field, holding keys from every list scanned so far, not just this
            // one.
            return SkunList;
        }

        /// <summary>
        /// 获取类别商品列表
        /// </summary>
        private void GetGoodsbyCate()
        {
            // Categories are scanned one after another. The first argument is the listing ID
            // prefix put into the URL, and the second is the category name stored with each tag.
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
        /// 按分类获取商品
        /// </summary>
        /// <param name="Cate">类别</param>
        /// <param name="Scate">名称</param>
        private void GetGoodsbyCate(string Cate, string Scate)
        {
            List<string> slist = new List<string>();

            int page;
            // The literal "{0}" passed as the second argument keeps a page placeholder in the URL
            // for GetUrlStr.
            string url = string.Format("http://list.vjia.com/{0}-0-0-6-{1}--0-0-0---.html", Cate, "{0}");
            string html = GetUrlStr(url, 1);
            // Categories whose first page shows none of the three brands are skipped without
            // reading further pages.
            if (html.Contains("Selbevo") || html.Contains("佐丹奴") || html.Contains("TELDATIX"))
            {
                Match m = pageCatePattern.Match(html);//分页
                if (m.Success)
                {
                    // Pages of 60 items. For example, 130 items gives 130/60+1 = 3 pages, and 1500
                    // gives 26, which the loop caps at 20.
                    page = int.Parse(m.Groups[1].Value) / 60 + 1;
                    for (int i = 1; i <= ((page > 20) ? 20 : page); i++)
                    {
                        html = GetUrlStr(url, i);
                        Match m2 = itemPattern.Match(html);//每页数据(60)
                        // j is the item's position on the page. It advances for every listed item,
                        // brand or not, so it reflects display order.
                        int j = 1;
                        while (m2.Success)
                        {
                            // This local str shadows the mail field, so nothing from the category
                            // pass reaches the mail.
                            string str = m2.Groups[0].Value;
                            Match m3 = stylePattern.Match(str);
                            if (m3.Success)
                            {
                                string styleCode = m3.Groups[2].Value;
                                if (styleCode.Length == 13) styleCode = styleCode.Substring(0, 11);
                                // Each style is tagged once per category, at its first page and
                                // position.
                                if (!slist.Contains(styleCode))
                                {
                                    slist.Add(styleCode);
                                    // Every tag from one day carries the same midnight timestamp.
                                    string _Date = DateTime.Today.ToString("yyyy-MM-dd 00:00:00");
                                    // Stores the style's category, page number i and position j
                                    // for today.
                                    UnionMallBll.UMOnSaleBLL.Instance.CateTagSaleOnChannel("6", _Date, styleCode, Scate, i, j);
                                }
                            }
                            m2 = m2.NextMatch();
                            j++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 下载指定在售
        /// </summary>
        /// <param name="keywords"></param>
        public void DownloadInventory(string keywords)
        {
        }
    }
}
