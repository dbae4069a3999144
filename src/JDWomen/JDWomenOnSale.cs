/*
 * Synchronises the shop's on-sale catalogue from the JD marketplace into the local sale, price and
 * inventory tables. DownLoad runs one pass through GetOnSaleSkuList. That pass first scrapes the
 * public category listing pages to record where each style appears. It then clears the channel
 * inventory, walks the open API ware listing page by page and saves stock, SKU mappings, tags and
 * prices for each SKU. Finally it removes tags for styles that were not seen, but only when the
 * whole scan succeeded. The gender caches and PromoPriceList are shared instance state, reset at
 * the start of each pass and filled as the pass runs.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnionMallBll;
using Tiger.Web;
using System.IO;
using System.Net;
using System.Data;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using System.Linq;
using Newtonsoft.Json;
using Tiger.Common;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.JDWomen
{
    /// <summary>
    /// Only DownLoad does work for ISyncOnSale here; the other interface members throw
    /// NotImplementedException. The helpers that scrape the seller back office and the promotion
    /// pages return raw HTML for the regex fields declared further down.
    /// </summary>
    public class JDWomenOnSale : Handler, ISyncOnSale
    {


        /// <summary>
        /// Both Login and GetHtml assign a new SimpleProxy to this field before using it, so the
        /// field holds whichever proxy was built most recently.
        /// </summary>
        private SimpleProxy _px = null;
        /// <summary>
        /// Code page 936 decoding is used for every scraped page and for the login form post.
        /// </summary>
        private Encoding _enc = Encoding.GetEncoding(936);

        /// <summary>
        /// 获取线上产品信息主方法
        /// </summary>
        public void DownLoad()
        {
            // Everything after this call, including the mails and the tag removal, happens inside
            // GetOnSaleSkuList.
            GetOnSaleSkuList();            
        }


        /// <summary>
        /// 上传产品信息到线上
        /// </summary>
        public void Upload()
        {
            // Calling this throws NotImplementedException.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取产品库存信息
        /// </summary>
        /// <param name="styleID"></param>
        public void GetOnSaleInvy(string styleID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取评价
        /// </summary>
        public void GetRate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 指定订单获取评价
        /// </summary>
        /// <param name="orderid"></param>
        public void GetRate(string orderid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取发货物流追踪
        /// </summary>
        public void GetLogisticsTrace()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 指定订单获取发货物流追踪
        /// </summary>
        /// <param name="orderid"></param>
        public void GetLogisticsTrace(string orderid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 登录京东销售平台
        /// </summary>
        private void Login()
        {
            // Any exception from either request is swallowed, so a caller cannot tell whether the
            // login worked. GetVenderEvent simply retries the page after calling this.
            try
            {
                _px = new SimpleProxy();
                // The login page is fetched first because the token the form post needs is
                // embedded in its HTML.
                HttpWebResponse resp = _px.GetResource("https://passport.360buy.com/new/login.aspx");
                TextReader trd = new StreamReader(resp.GetResponseStream(), _enc);
                string html = trd.ReadToEnd();

                // This captures the run of lowercase hex digits and dashes between "uid=" and the
                // next "&". If there is no match, Groups[1].Value is an empty string and the post
                // still goes ahead with an empty uuid.
                Regex regx = new Regex("uid=([0123456789abcdef-]*)\\&");
                Match matchresult = regx.Match(html);
                string uuid = matchresult.Groups[1].Value;
                Random r = new Random();
                // The random number is formatted with "F", which uses the current culture's
                // default decimal digits. Where that default is two, 0.7312 becomes "0.73".
                string url = string.Format("https://passport.360buy.com/new/LoginService.aspx?uuid={0}&&r={1:F}", uuid, r.NextDouble());
                // These fields are the posted login form. The captcha field is sent empty and the
                // remember-username box is checked.
                IDictionary<string, string> formdata = new Dictionary<string, string>();
                //实际输入用户名密码
                formdata.Add("loginname", "jd_shop_user");
                formdata.Add("loginpwd", "YOUR_PASSWORD");
                formdata.Add("authcode", "");
                formdata.Add("chkRememberUsername", "on");
                // Init posts the form to the LoginService URL using the same encoding as the page
                // reads.
                resp = _px.Init(url, formdata, _enc);
                trd = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(936));
                html = trd.ReadToEnd();
            }
            catch
            { 
            }
        }

        /// <summary>
        /// 取得京东女装在售商品
        /// </summary>
        private void GetOnSaleSkuList()
        {
            // Both gender caches are recreated on every pass, so style attributes looked up in an
            // earlier run are fetched again.
            GenderList1 = new List<string>();
            GenderList2 = new List<string>();
            Log("JDWomen在售商品列表获取开始");
            // Category ranking is scraped before any inventory work and does not depend on it.
            GetGoodsbyCate();
            // The promo price cache must be emptied before GetOnSale, which looks prices up here
            // first and fills the cache lazily through GetPromotionPrice.
            PromoPriceList = new List<KeyValuePair<string, string>>();
            // The inventory channel is cleared before GetOnSale re-saves every listed SKU and is
            // checked afterwards. Clearing it after the scan would erase the counts that were just
            // written.
            UMOnSaleBLL.Instance.ClearOnSaleInvy(JDWomenSetting.UNION_MALL_CHANNEL_byonsaleinvy.ToString());
            GetOnSale();
            UMOnSaleBLL.Instance.CheckOnSaleInvy(JDWomenSetting.UNION_MALL_CHANNEL_byonsaleinvy.ToString());
            Log("JDWomen在售商品列表获取结束");
        }

        /// <summary>
        /// 京东——商品上架的商品信息查询
        /// </summary>
        /// <param name="JDskuID">京东skuID</param>
        /// <param name="styleID">品名</param>
        /// <param name="minNumStr">最小可购买数</param>
        /// <param name="maxNumStr">最大可购买数</param>
        /// <param name="status">状态(-1:全部商品; 1:等待上架; 2:等待预约; 3:正在预售; 4:可正常销售; 8:已下柜; 12:已上柜; 16:暂时缺货,将尽快到货; 18:到货通知,我们正在全力补货; 32:订购商品; 64:暂时缺货,正在补货; 128:库存紧张,部分地区无货; 256:无货; 512:已结束预售)</param>
        /// <param name="page">指向第page页</param>
        /// <returns>查询结果页面html</returns>
        private string GetWareSkuList(string JDskuID, string styleID, string minNumStr, string maxNumStr, int status, int page)
        {
            // Each argument is appended to the query string as-is, without URL encoding. Callers
            // must pass values that contain no query delimiters.
            string url = "http://ware.shop.360buy.com/wareSku/wareSku_findWareSkus.action";
            url += string.Format("?skuManagerQuery.skuId={0}", JDskuID);
            url += string.Format("&skuManagerQuery.wareTitle={0}", styleID);
            url += string.Format("&skuManagerQuery.minNumStr={0}", minNumStr);
            url += string.Format("&skuManagerQuery.maxNumStr={0}", maxNumStr);
            url += string.Format("&skuManagerQuery.status={0}", status);
            url += string.Format("&page={0}", page);
            return GetHtml(url);
        }

        /// <summary>
        /// 取得促销信息
        /// </summary>
        private void GetVenderEvent()
        {
            // This flag decides whether the tag removal phase runs. Any failed page sets it to
            // false, so a partial scan never deletes SLENT tags.
            bool doing = true;
            StringBuilder skuinfo = new StringBuilder();
            List<string> onsale = new List<string>();
            List<string> PromoSku = new List<string>();
            // The first request only reads the total page count from the "共N页" pager text. Status
            // 3 is "in progress" according to the parameter notes on GetVenderEventList.
            string html = GetVenderEventList(-1, -2, -1, 3, -1, "", "", 1);
            Match matchpage = pagePattern.Match(html);
            if (matchpage.Success)
            {
                // The pager pattern allows one to four digits, so the count is between 0 and 9999.
                // Page 1 is fetched again inside the loop.
                int count = int.Parse(matchpage.Groups[1].Value);
                for (int i = 1; i <= count; i++)
                {
                    html = GetVenderEventList(-1, -2, -1, 3, -1, "", "", i);
                    // This cuts out the block between the tb-x1 div and the pagination div, so the
                    // row pattern only scans the table body.
                    Match matchlist = VenderEventListPattern.Match(html);
                    if (matchlist.Success)
                    {
                        string venderEventlist = matchlist.Groups[1].Value.Trim();
                        // The first cell of each row is matched but not captured. Group 3 is
                        // therefore the fourth cell, which is compared with the stored type. Group
                        // 5 is the anchor text in the sixth cell, used as the SKU, and group 8 is
                        // the ninth cell, used as the promo price.
                        for (Match match = VenderEventPattern.Match(venderEventlist); match.Success; match = match.NextMatch())
                        {
                            string type = match.Groups[3].Value;
                            string sku = match.Groups[5].Value;
                            // This finds the local row for this mall's SKU code. Only the first
                            // row's global SKU (ukgsku) and its stored type (ukusty) are used.
                            DataTable dtsty = UMOrderBLL.Instance.GetSkunByMallCode(sku, JDWomenSetting.UNION_MALL_ID1);
                            if (dtsty.Rows.Count > 0)
                            {
                                string globalsku = dtsty.Rows[0]["ukgsku"].ToString();
                                string gentype = dtsty.Rows[0]["ukusty"].ToString();
                                // Only events whose type cell equals the SKU's stored ukusty are
                                // counted. Other promotions on the same SKU are ignored.
                                if (type == gentype)
                                {
                                    string promorice = match.Groups[8].Value;
                                    // Because of PromoSku, the first qualifying event row wins for
                                    // each global SKU. Later rows for the same SKU do not change
                                    // its tag or price.
                                    if (!PromoSku.Contains(globalsku))
                                    {
                                        PromoSku.Add(globalsku);
                                        UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), globalsku, "SLENT");
                                        UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDWomenSetting.UNION_MALL_ID1, globalsku, promorice, "promo", DateTime.Now.ToString());
                                        // onsale is keyed by the first 11 characters, so
                                        // SaveOnSalePrice runs once per style even when several of
                                        // its SKUs are on promotion. A global SKU shorter than 11
                                        // characters makes Substring throw.
                                        if (!onsale.Contains(globalsku.Substring(0, 11)))
                                        {
                                            onsale.Add(globalsku.Substring(0, 11));
                                            string resultCheck = UMOnSaleBLL.Instance.SaveOnSalePrice(JDWomenSetting.UNION_MALL_ID1, "113", globalsku, promorice, DateTime.Now.ToString());
                                            // A result of more than one character is treated as a
                                            // message to report and goes into the mail body with
                                            // an HTML line break.
                                            if (resultCheck.Length > 1)
                                                skuinfo.AppendLine(resultCheck + "</br>");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the back office answers with its login page, the code logs in and
                        // decrements i so that the same page is requested again after each login.
                        if (html.Contains("登录京东商城"))
                        {
                            Login();
                            i--;
                        }
                        else
                        {
                            // Any other failure stops only the removal phase. The remaining pages
                            // are still processed.
                            Log("JDWomen促销列表第" + i + "页获取失败", "F");
                            doing = false;
                        }
                    }
                }
            }
            else
            {
                Log("JDWomen促销列表首页获取失败", "F");
                doing = false;
            }
            if (doing)
            {
                // This reconciliation covers every SKU tagged SLENT on the channel that no
                // promotion row matched during this run.
                DataTable dtbytag = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), "", "SLENT");
                //删除不存在的
                if (dtbytag != null)
                {
                    foreach (DataRow dr in dtbytag.Rows)
                    {
                        string sku = dr[0].ToString();
                        if (!PromoSku.Contains(sku))
                        {
                            // Styles whose cached gender check says "not women, or KID brand" are
                            // skipped with continue. Only women's non-KID styles, cached in
                            // GenderList2, go on to be verified.
                            string style = sku.Substring(0, 11);
                            if (!GenderList1.Contains(style))
                            {
                                if (!GenderList2.Contains(style))
                                {
                                    bool add = true;
                                    // Each style is looked up at most once per pass because the
                                    // result is cached in one of the two lists. An empty attribute
                                    // table counts as not women's, so that style is skipped.
                                    ProductDS.StyleAttributeDataTable atctable = ProductManager.Instance1.GetStyleAttribute(style, "CN");
                                    if (atctable.Count > 0)
                                    {
                                        if (atctable[0].Gender=="Women"&&atctable[0].Brand !="KID")
                                        {
                                            add = false;
                                            GenderList2.Add(style);
                                        }
                                    }
                                    if (add)
                                    {
                                        GenderList1.Add(style);
                                        continue;
                                    }
                                }
                                // Each platform SKU row for this global SKU is checked by querying
                                // the promotion list for its ukusku. Any answer without the "no
                                // related records" text keeps the tag.
                                DataTable dtsty = UMProductBLL.Instance.GetSku(JDWomenSetting.UNION_MALL_ID1, sku);
                                if (dtsty.Rows.Count > 0)
                                {
                                    bool delete = true;
                                    foreach (DataRow dr1 in dtsty.Rows)
                                    {
                                        string skun = GetVenderEventList(-1, -2, -1, 3, -1, "", dr1["ukusku"].ToString(), 1);
                                        if (!skun.Contains("没有相关的记录"))
                                        {
                                            // Adding the SKU to PromoSku and breaking ends the
                                            // search: one live promotion on any row is enough to
                                            // keep the SLENT tag and promo price.
                                            PromoSku.Add(sku);
                                            delete = false;
                                            break;
                                        }
                                    }
                                    // Removal happens only when rows exist and none of them still
                                    // has a promotion. When GetSku returns no rows, the tag stays.
                                    if (delete)
                                    {
                                        UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), sku, "SLENT");
                                        UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(JDWomenSetting.UNION_MALL_ID1, sku, "promo", DateTime.Now.ToString());
                                    }
                                }                            
                            }
                        }
                    }
                }            
            }
            // The mail is sent once per pass, and only when SaveOnSalePrice reported at least one
            // problem.
            if (skuinfo.Length>0)
            {
                SendMail("京东女装 113价格设置问题", skuinfo.ToString());
            }
        }

        /// <summary>
        /// 京东——促销管理查询
        /// </summary>
        /// <param name="levelMember">平台活动=-1;店铺自定义活动=0;lv.1 =1;lv.2 =2;lv.3 =3;lv.4 =4;lv.5 =5;lv.6 =6</param>
        /// <param name="Level1">店铺自定义活动一级类目编号;不限=-1;请选择=-2;其它请看文档</param>
        /// <param name="Level2">店铺自定义活动二级类目编号;不限=-1;请选择=-2;其它请看文档</param>
        /// <param name="Status">促销状态;全部=-1;未开始=1;进行中=3;已结束=4;强行终止=5;失败=6</param>
        /// <param name="checkStatus">审核状态;全部=-1;审核中=0;审核通过=2;审核不通过=3</param>
        /// <param name="ware">商品编号,全匹配</param>
        /// <param name="skun">SKU编号,全匹配</param>
        /// <param name="page">指向第page页</param>
        /// <returns>查询结果页面html</returns>
        private string GetVenderEventList(int levelMember, int Level1, int Level2, int Status, int checkStatus, string ware, string skun, int page)
        {
            // Empty ware or SKU arguments leave those filters blank. Passing a SKU with page 1 is
            // how the removal step checks a single SKU.
            string url = "http://prom.shop.360buy.com/promotion/venderEvtQuery.action";
            url += string.Format("?pageView.levelMember={0}", levelMember);
            url += string.Format("&pageView.shopCategoryLevel1={0}", Level1);
            url += string.Format("&pageView.shopCategoryLevel2={0}", Level2);
            url += string.Format("&pageView.evtStatus={0}", Status);
            url += string.Format("&pageView.checkStatus={0}", checkStatus);
            url += string.Format("&pageView.wareId={0}", ware);
            url += string.Format("&pageView.skuId={0}", skun);
            url += string.Format("&page={0}", page);
            return GetHtml(url);
        }
        /// <summary>
        /// 取得促销价格
        /// </summary>
        /// <param name="skuid"></param>
        private void GetPromotionPrice(string skuid)
        {
            // This calls the open API promotion search for one SKU, reading only the first page of
            // at most 20 promotions. It caches every SKU and promo price pair found, including
            // pairs for other SKUs in the same promotions, so later lookups in GetOnSale need no
            // API call.
            string method = "360buy.promotion.search";
            string pnum = "1";
            string psize = "20";
            string fields = string.Empty;
            string param = "{\"sku_id\":\"" + skuid + "\",\"evt_status\":\"IN_PROGREE\",\"page\":\"" + pnum + "\",\"page_size\":\"" + psize + "\"}";
            JDWomenAPI jd = new JDWomenAPI();
            string url = jd.GetUrlApi2(method, param);
            string result = string.Empty;
            jd.invokeApi(url, ref result, true);
            // The response must be JSON with a promotion_search_response root; otherwise parsing
            // or the casts throw out to the caller.
            JObject resJobj = (JObject)JObject.Parse(result)["promotion_search_response"]; ;
            // A code of "0" means success. On any other code nothing is cached, and the caller
            // falls back to jd_price.
            string code = Tools.Instance.Analysis(resJobj["code"].ToString());
            if (code == "0")
            {
                string pdjson = resJobj["promotion_search"].ToString();
                JValue total = (JValue)JObject.Parse(pdjson)["promotion_total"];
                // When promotion_total is "0", nothing is cached, so GetOnSale uses the SKU's
                // normal jd_price.
                if (total.ToString() != "0")
                {
                    JArray infolist = (JArray)JObject.Parse(pdjson)["promotion_list"];
                    for (int product = 0; product < infolist.Count; product++)
                    {
                        JArray proinfolist = (JArray)infolist[product]["promotion_product_list"];
                        for (int ski = 0; ski < proinfolist.Count; ski++)
                        {
                            string newskuid = Tools.Instance.Analysis(proinfolist[ski]["sku_id"].ToString());
                            string promoprice = Tools.Instance.Analysis(proinfolist[ski]["promo_price"].ToString());
                            // Find returns a default pair with a null Key when there is no entry.
                            // Testing Key for null keeps the first price cached for each SKU.
                            KeyValuePair<string, string> temp = PromoPriceList.Find(p => p.Key == newskuid);
                            if (temp.Key == null)
                                PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, promoprice));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 取得上架商品信息
        /// </summary>
        private void GetOnSale()
        {
            // Stylelist collects every 15-character global SKU saved during this run. The removal
            // phase treats SLTAG SKUs missing from it as candidates for deletion.
            bool doing = true;
            StringBuilder skuinfo = new StringBuilder();
            List<string> Stylelist = new List<string>();
            List<string> badSku = new List<string>();
            string method = "360buy.ware.listing.get";
            string pnum = "1";
            string psize = "100";
            string fields = string.Empty;
            // The first request, with page size 100, only reads the total number of wares.
            string param = "{\"cid\":\"\",\"end_modified\":\"\",\"page\":\"" + pnum + "\",\"page_size\":\"" + psize + "\",\"start_modified\":\"\"}";
            JDWomenAPI jd = new JDWomenAPI();
            string url = jd.GetUrlApi2(method, param);
            string result = string.Empty;
            jd.invokeApi(url, ref result, true);
            JObject resJobj = (JObject)JObject.Parse(result)["ware_listing_get_response"];
            int count = 1;
            string code = Tools.Instance.Analysis(resJobj["code"].ToString());
            if (code == "0")
            {
                if (Tools.Instance.Analysis(resJobj["total"].ToString()) != string.Empty && resJobj["total"].ToString() != "0")
                {
                    // The page count is total / 100 + 1. A total of 250 gives 3 pages; a total of
                    // 200 also gives 3, and the third page comes back empty.
                    count = int.Parse(Tools.Instance.Analysis(resJobj["total"].ToString())) / 100 + 1;
                    for (int i = 1; i <= count; i++)
                    {
                        method = "360buy.ware.listing.get";
                        param = "{\"cid\":\"\",\"end_modified\":\"\",\"page\":\"" + i + "\",\"page_size\":\"" + psize + "\",\"start_modified\":\"\"}";
                        url = jd.GetUrlApi2(method, param);
                        result = string.Empty;
                        jd.invokeApi(url, ref result, true);
                        // Each page's response replaces resJobj. The per-ware calls below also
                        // reuse resJobj, result, url and param, so every value is rebuilt before
                        // it is read.
                        resJobj = (JObject)JObject.Parse(result)["ware_listing_get_response"];
                        code = Tools.Instance.Analysis(resJobj["code"].ToString());
                        if (code == "0")
                        {
                            if (Tools.Instance.Analysis(resJobj["total"].ToString()) != string.Empty && resJobj["total"].ToString() != "0")
                            {
                                JArray infolist = (JArray)resJobj["ware_infos"];
                                for (int product = 0; product < infolist.Count; product++)
                                {
                                    string wareid = Tools.Instance.Analysis(infolist[product]["ware_id"].ToString());
                                    // Wares whose item number is shorter than 11 characters are
                                    // skipped. Longer item numbers are cut to 11 characters to
                                    // form the style key used for tags and image folders.
                                    string item_Num = Tools.Instance.Analysis((string)infolist[product]["item_num"]);
                                    if (item_Num.Length < 11)
                                        continue;
                                    item_Num = item_Num.Substring(0, 11);

                                    // Each listed ware needs a second call to get its SKUs, stock,
                                    // price and description.
                                    method = "360buy.ware.get";
                                    param = "{\"fields\":\"\",\"ware_id\":\"" + wareid + "\"}";
                                    url = jd.GetUrlApi2(method, param);
                                    result = string.Empty;
                                    jd.invokeApi(url, ref result, true);

                                    // The captured desc text is cut out of the raw response before
                                    // the ware_get_response JSON is parsed further down. The
                                    // poster checks work on the captured copy.
                                    Match dm = DescPattern.Match(result);
                                    if (dm.Success)
                                    {
                                        string desc = dm.Groups[1].Value;
                                        if (desc.Length > 0)
                                            result = result.Replace(desc, "");
                                        // A description containing PosterActive tags the style
                                        // SPOST, and its poster blocks are checked against the
                                        // local photo folder.
                                        if (desc.Contains("PosterActive"))
                                        {
                                            UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), item_Num, "SPOST");
                                            // Tag pairs written as ">n<" are joined to "><" first,
                                            // because the pattern expects adjacent tags.
                                            Match apMatch = PosterPattern.Match(desc.Replace(">n<", "><"));
                                            if (apMatch.Success)
                                            {
                                                bool anyerror = false;

                                                // Local poster files are counted in a per-style
                                                // folder using the wildcard name, where "?" matches
                                                // one character. A missing folder counts as zero
                                                // files.
                                                string dir = @"\\fileserver.example\productphoto\" + item_Num;
                                                string fileName = "SEAL0?0_0720_0549.jpg";
                                                string[] federIDs = System.IO.Directory.Exists(dir) ? System.IO.Directory.GetFiles(dir, fileName) : new string[0];
                                                int apcount = federIDs.Length;
                                                int num = 0;
                                                // Poster indices must run 0, 1, 2 and so on in
                                                // order, and every image source must start with
                                                // "http". For example, Poster_0, Poster_1, Poster_3
                                                // fails at index 3 because num is 2. The capture is
                                                // one digit, so at most ten posters (0–9) can be
                                                // checked.
                                                for (; apMatch.Success; apMatch = apMatch.NextMatch())
                                                {
                                                    int indx = int.Parse(apMatch.Groups[1].Value);
                                                    if (num == indx)
                                                    {
                                                        string imgurl = apMatch.Groups[2].Value;
                                                        if (!imgurl.StartsWith("http"))
                                                        {
                                                            anyerror = true;
                                                            break;
                                                        }
                                                        num++;
                                                    }
                                                    else
                                                    {
                                                        anyerror = true;
                                                        break;
                                                    }
                                                }
                                                // Having more local files than valid posters is also
                                                // an error. For example, 4 files against 3 valid
                                                // posters sends the missing-poster mail.
                                                if (apcount > num)
                                                    anyerror = true;
                                                if (anyerror)
                                                {
                                                    string message = string.Format("{0}缺失POSTER图", item_Num);
                                                    SendMail("京东女装 " + message, message);
                                                }
                                            }
                                        }
                                    }

                                    // A failed detail call logs the ware and blocks the removal
                                    // phase, but the loop goes on to the next ware.
                                    resJobj = (JObject)JObject.Parse(result)["ware_get_response"];
                                    code = Tools.Instance.Analysis(resJobj["code"].ToString());
                                    if (code == "0")
                                    {
                                        JArray skuinfolist = (JArray)resJobj["ware"]["skus"];
                                        for (int sku = 0; sku < skuinfolist.Count; sku++)
                                        {
                                            string JDSKU = Tools.Instance.Analysis(((string)skuinfolist[sku]["sku_id"]));
                                            string outSku = Tools.Instance.Analysis((string)skuinfolist[sku]["outer_id"]);
                                            string jdprice = Tools.Instance.Analysis((string)skuinfolist[sku]["jd_price"]);
                                            // Convert.ToInt32 throws when stock_num is not
                                            // numeric, and that exception ends the whole pass.
                                            int numnow = Convert.ToInt32(skuinfolist[sku]["stock_num"].ToString());
                                            // The first 15 characters of outer_id are the global
                                            // SKU. Stylelist keeps only the first platform SKU
                                            // seen for each global SKU, so later duplicates save
                                            // nothing.
                                            if (outSku.Length >= 15)
                                            {
                                                string global_sku = outSku.Substring(0, 15);
                                                if (!Stylelist.Contains(global_sku))
                                                {
                                                    Stylelist.Add(global_sku);
                                                    // Inventory is written to the byonsaleinvy channel,
                                                    // the same channel cleared and checked around
                                                    // GetOnSale. Tags and prices use UNION_MALL_CHANNEL.
                                                    UMOnSaleBLL.Instance.SaveOnSaleInvy(JDWomenSetting.UNION_MALL_CHANNEL_byonsaleinvy.ToString(), outSku, numnow, "");
                                                    // The four-argument GetSku overload is called here
                                                    // with flag "0" for a live SKU. The removal phase
                                                    // calls it with "1" when the platform no longer has
                                                    // the SKU.
                                                    UMProductBLL.Instance.GetSku(JDWomenSetting.UNION_MALL_ID1, outSku, JDSKU, "0");
                                                    UMProductBLL.Instance.SaveStyleOutID(JDWomenSetting.UNION_MALL_ID1, wareid, outSku, JDSKU);
                                                    UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), global_sku, "SLTAG");
                                                    // The price is chosen in three steps: a cached promo
                                                    // price first, then a fresh promotion search, then
                                                    // the SKU's jd_price. For example, a SKU with no
                                                    // live promotion ends with AddPriceOnSaleByStyle
                                                    // using its jd_price.
                                                    KeyValuePair<string, string> temp = PromoPriceList.Find(p => p.Key == JDSKU);
                                                    if (temp.Key != null)
                                                        UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDWomenSetting.UNION_MALL_ID1, global_sku, temp.Value, "", DateTime.Now.ToString());
                                                    else
                                                    {
                                                        GetPromotionPrice(JDSKU);
                                                        temp = PromoPriceList.Find(p => p.Key == JDSKU);
                                                        if (temp.Key != null)
                                                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDWomenSetting.UNION_MALL_ID1, global_sku, temp.Value, "", DateTime.Now.ToString());
                                                        else
                                                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDWomenSetting.UNION_MALL_ID1, global_sku, jdprice, "", DateTime.Now.ToString());
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // SKUs whose outer_id is shorter than 15 characters
                                                // are reported once each, identified by ware and
                                                // platform SKU, in the "need outer SKU" mail.
                                                if (!badSku.Contains(JDSKU))
                                                {
                                                    skuinfo.AppendLine("商品编号:" + wareid + "  京东女装SKU:" + JDSKU + "</br>");
                                                    badSku.Add(JDSKU);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Log("商品编号:" + wareid + ",查询商品详细信息失败", "F");
                                        doing = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Log("JDWomen商品上架的商品信息第" + i + "页获取失败", "F");
                            doing = false;
                        }
                    }
                }
            }
            else
            {
                Log("JDWomen商品上架的商品信息获取失败", "F");
                doing = false;
            }
            // Even after a fully successful scan, removal runs only when UN_GetinvyTimers returns
            // "1".
            string checkTimeStr = UMOnSaleBLL.Instance.UN_GetinvyTimers("");
            if (checkTimeStr != "1")
                doing = false;
            if (doing)
            {
                // This reconciliation covers every SKU tagged SLTAG on the channel that this run
                // did not save.
                DataTable dtbytag = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), "", "SLTAG");
                //删除不存在的
                if (dtbytag != null)
                {
                    foreach (DataRow dr in dtbytag.Rows)
                    {
                        string sku = dr[0].ToString();
                        if (!Stylelist.Contains(sku))
                        {
                            string style = sku.Substring(0, 11);
                            if (!GenderList1.Contains(style))
                            {
                                if (!GenderList2.Contains(style))
                                {
                                    bool add = true;
                                    ProductDS.StyleAttributeDataTable atctable = ProductManager.Instance1.GetStyleAttribute(style, "CN");
                                    if (atctable.Count > 0)
                                    {
                                        if (atctable[0].Brand !="KID" && atctable[0].Gender == "Women")
                                        {
                                            add = false;
                                            GenderList2.Add(style);
                                        }
                                    }
                                    if (add)
                                    {
                                        GenderList1.Add(style);
                                        continue;
                                    }
                                }
                                DataTable dtsty = UMProductBLL.Instance.GetSku(JDWomenSetting.UNION_MALL_ID1, sku);
                                if (dtsty.Rows.Count > 0)
                                {
                                    bool delete = true;
                                    foreach (DataRow dr1 in dtsty.Rows)
                                    {
                                        // Rows whose platform SKU contains "del" or is blank are
                                        // skipped. If every row is skipped this way, delete stays
                                        // true and the tag is removed.
                                        string preSKU = dr1["ukusku"].ToString().Trim();
                                        if (preSKU.Contains("del")||preSKU=="")
                                        {
                                            continue;
                                        }
                                        // Each remaining platform SKU is looked up directly to see
                                        // whether it still exists.
                                        method = "360buy.ware.sku.get";
                                        fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                        param = "{\"fields\":\"" + fields + "\",\"sku_id\":\"" + preSKU + "\"}";
                                        url = jd.GetUrlApi2(method, param);
                                        result = string.Empty;
                                        jd.invokeApi(url, ref result, true);
                                        resJobj = (JObject)JObject.Parse(result)["ware_sku_get_response"];
                                        code = Tools.Instance.Analysis(resJobj["code"].ToString());
                                        if (code == "0")
                                        {
                                            // An empty sku object means the platform no longer has
                                            // this SKU. A row whose ukunum is "0" is switched to
                                            // "1" and its ware id cleared. The loop then moves on,
                                            // so the SKU counts as gone unless another row is
                                            // found.
                                            if (string.IsNullOrEmpty(Tools.Instance.Analysis(resJobj["sku"].ToString())))
                                            {
                                                if (dr1["ukunum"].ToString().Trim() == "0")
                                                {
                                                    UMProductBLL.Instance.GetSku(JDWomenSetting.UNION_MALL_ID1, sku, preSKU, "1");
                                                    UMProductBLL.Instance.SaveStyleOutID(JDWomenSetting.UNION_MALL_ID1, "", sku, preSKU); 
                                                }
                                                continue;                                       
                                            }
                                            JObject skuobj = (JObject)resJobj["sku"];
                                            string jdsku = Tools.Instance.Analysis(skuobj["sku_id"].ToString());
                                            string outsku = Tools.Instance.Analysis((string)skuobj["outer_id"]);
                                            // The SKU still exists. A row marked "1" is restored
                                            // to "0" using the platform's own SKU and outer id,
                                            // the ware id is saved, and the tag is kept.
                                            if (dr1["ukunum"].ToString().Trim()=="1")
                                                UMProductBLL.Instance.GetSku(JDWomenSetting.UNION_MALL_ID1, outsku, jdsku, "0");
                                            UMProductBLL.Instance.SaveStyleOutID(JDWomenSetting.UNION_MALL_ID1, skuobj["ware_id"].ToString(), outsku, preSKU);
                                            Stylelist.Add(sku);
                                            delete = false;
                                            break;
                                        }
                                        else
                                        {
                                            // An API error is treated as "cannot tell", so the tag
                                            // is kept. The remaining rows are still checked.
                                            delete = false;
                                            continue;
                                        }
                                    }
                                    // Tag and price are removed only when every row was skipped or
                                    // missing on the platform. A table with no rows leaves the tag
                                    // untouched.
                                    if (delete)
                                    {
                                        UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), sku, "SLTAG");
                                        UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(JDWomenSetting.UNION_MALL_ID1, sku, "", DateTime.Now.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This mail lists the SKUs whose outer id was too short to map, collected during the
            // scan above.
            if (skuinfo.Length > 0)
            {
                SendMail("京东女装 以下商品需要填写外部SKU", skuinfo.ToString());
            }
        }

        /// <summary>
        /// 京东——商品上架查询
        /// </summary>
        /// <param name="JDID"></param>
        /// <param name="styleID"></param>
        /// <param name="Itemname"></param>
        /// <param name="LowPrice"></param>
        /// <param name="HighPrice"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        private string GetonSaleWareList(string JDID, string styleID, string Itemname, string LowPrice, string HighPrice, int page)
        {
            // Both shop category levels are fixed at -2, and wareStatusStr=onSale restricts the
            // search to listed wares. The remaining filters are passed through unencoded.
            string url = "http://ware.shop.360buy.com/onSaleWare/onSaleWare_doSearch.action";
            url += string.Format("?onSaleForSaleWareQuery.wareId={0}", JDID);
            url += string.Format("&onSaleForSaleWareQuery.itemNum={0}", styleID);
            url += string.Format("&onSaleForSaleWareQuery.wareName={0}", Itemname);
            url += "&onSaleForSaleWareQuery.shopCategoryLevel1=-2&onSaleForSaleWareQuery.shopCategoryLevel2=-2";
            url += string.Format("&onSaleForSaleWareQuery.jdPriceLow={0}", LowPrice);
            url += string.Format("&onSaleForSaleWareQuery.jdPriceHigh={0}", HighPrice);
            url += string.Format("&onSaleForSaleWareQuery.wareStatusStr=onSale&page={0}", page);
            return GetHtml(url);
        }

        /// <summary>
        /// 取得已下架信息
        /// </summary>
        private void GetForSale()
        {
            // This pages through the not-yet-listed ware list, opens each ware's SKU table, and
            // saves the mapping from 15-character outer SKU to platform SKU under that ware
            // number.
            string pageHtml = GetforSaleWareList("", "", "", "", "", 1);
            Match match = pagePattern.Match(pageHtml);
            if (match.Success)
            {
                int count = int.Parse(match.Groups[1].Value);
                for (int i = 1; i <= count; i++)
                {
                    pageHtml = GetforSaleWareList("", "", "", "", "", i);
                    Match mforSale = onSaleListPattern.Match(pageHtml);
                    if (mforSale.Success)
                    {
                        string onsalelist = mforSale.Groups[1].Value.Trim();
                        // onSalePattern expects the table flattened by GetHtml, with no whitespace
                        // between cells.
                        for (Match m = onSalePattern.Match(onsalelist); m.Success; m = m.NextMatch())
                        {
                            //待上架的商品编号
                            string JDItemNum = m.Groups[2].Value;
                            // The SKU table is requested with saleStatus forSale to match the list
                            // being walked.
                            string jdsku = GetWareSku(JDItemNum, "forSale");
                            Match skumatch = WareSkuListPattern.Match(jdsku);
                            if (skumatch.Success)
                            {
                                string skulist = skumatch.Groups[1].Value.Trim();
                                // Group 2 of a SKU row is the platform SKU. Group 5 is the raw
                                // fifth cell, whose value attribute holds the outer SKU.
                                for (Match skuim = WareSkuPattern.Match(skulist); skuim.Success; skuim = skuim.NextMatch())
                                {
                                    //京东SKU
                                    string JDSKU = skuim.Groups[2].Value;
                                    //外部SKU 表格编号
                                    string skun = skuim.Groups[5].Value;
                                    // getDetail reads the quoted attribute value. For example,
                                    // value="ABCDEFGHIJKLMNO" yields the 15-character string.
                                    string ukusku = getDetail(skun, "value");
                                    // Only values of exactly 15 characters, the global SKU length
                                    // used elsewhere, are saved.
                                    if (ukusku.Length != 15) continue;
                                    UMProductBLL.Instance.SaveStyleOutID(JDWomenSetting.UNION_MALL_ID1, JDItemNum, ukusku, JDSKU);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 京东——未上架查询
        /// </summary>
        /// <param name="JDID"></param>
        /// <param name="styleID"></param>
        /// <param name="Itemname"></param>
        /// <param name="LowPrice"></param>
        /// <param name="HighPrice"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        private string GetforSaleWareList(string JDID, string styleID, string Itemname, string LowPrice, string HighPrice, int page)
        {
            string url = "http://ware.shop.360buy.com/forSaleWare/forSaleWare_doSearch.action";
            url += string.Format("?onSaleForSaleWareQuery.wareId={0}", JDID);
            url += string.Format("&onSaleForSaleWareQuery.itemNum={0}", styleID);
            url += string.Format("&onSaleForSaleWareQuery.wareName={0}", Itemname);
            url += "&onSaleForSaleWareQuery.shopCategoryLevel1=-2&onSaleForSaleWareQuery.shopCategoryLevel2=-2";
            url += string.Format("&onSaleForSaleWareQuery.jdPriceLow={0}", LowPrice);
            url += string.Format("&onSaleForSaleWareQuery.jdPriceHigh={0}", HighPrice);
            url += string.Format("&onSaleForSaleWareQuery.wareStatusStr=forSale&page={0}", page);
            return GetHtml(url);
        }
        /// <summary>
        /// 获取Sku产品信息
        /// </summary>
        /// <param name="JDID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        private string GetWareSku(string JDID, string Status)
        {
            // The ware name filter is a fixed brand string; only wareId and saleStatus vary.
            string url = string.Format("http://ware.shop.360buy.com/wareSku/wareSku_getAllSku.action?wareId={0}&saleStatus={1}&wareName=Selbevo", JDID, Status);
            return GetHtml(url);
        }

        /// <summary>
        /// 京东——产品明细
        /// </summary>
        /// <param name="JDID"></param>
        /// <returns></returns>
        private string GetWareDetail(string JDID)
        {
            string url = string.Format("http://ware.shop.360buy.com/onSaleWare/onSaleWare_viewProduct.action?wareId={0}", JDID);
            return GetHtml(url);
        }

        /// <summary>
        /// 获取大类下商品明细
        /// </summary>
        private void GetGoodsbyCate()
        {
            #region 男装
            // Each call takes a "parent-child" category id and the label stored with its results.
            // The calls are independent, so a style listed under two categories is recorded under
            // both labels.
            GetGoodsbyCate("1342-1348", "男装衬衫");
            GetGoodsbyCate("1342-1349", "男装T恤");
            GetGoodsbyCate("1342-1350", "男装针织");
            GetGoodsbyCate("1342-1351", "男装外套");
            GetGoodsbyCate("1342-1352", "男装裤子");
            #endregion
            #region 女装
            GetGoodsbyCate("1343-1354", "女装衬衫");
            GetGoodsbyCate("1343-1355", "女装T恤");
            GetGoodsbyCate("1343-1356", "女装针织");
            GetGoodsbyCate("1343-1358", "女装外套");
            GetGoodsbyCate("1343-1357", "裙子");
            GetGoodsbyCate("1343-1359", "女装裤子");
            GetGoodsbyCate("1343-4001", "女装皮衣");
            #endregion
            #region 运动
            GetGoodsbyCate("1344-1361", "运动装");
            GetGoodsbyCate("1344-1362", "运动鞋");
            GetGoodsbyCate("1344-1363", "运动配件");
            #endregion
            #region 内衣
            GetGoodsbyCate("1345-1364", "文胸");
            GetGoodsbyCate("1345-1366", "内裤");
            GetGoodsbyCate("1345-1365", "背心");
            GetGoodsbyCate("1345-1367", "塑身");
            GetGoodsbyCate("1345-1371", "睡衣");
            GetGoodsbyCate("1345-1370", "家居");
            GetGoodsbyCate("1345-1369", "保暖");
            GetGoodsbyCate("1345-1372", "袜子");
            #endregion
            #region 配饰
            GetGoodsbyCate("1346-1373", "眼镜");
            GetGoodsbyCate("1346-1374", "腰带");
            GetGoodsbyCate("1346-1375", "帽子");
            GetGoodsbyCate("1346-1376", "围巾");
            GetGoodsbyCate("1346-1377", "手套");
            GetGoodsbyCate("1346-3984", "领带");
            GetGoodsbyCate("1346-1378", "袖扣");
            #endregion
            #region 鞋
            GetGoodsbyCate("1347-1380", "女鞋");
            GetGoodsbyCate("1347-1379", "男鞋");
            GetGoodsbyCate("1347-4697", "童鞋");
            GetGoodsbyCate("1347-2558", "拖鞋");
            #endregion
            #region 童装
            GetGoodsbyCate("3961-3962", "男童");
            GetGoodsbyCate("3961-3963", "女童");
            GetGoodsbyCate("3961-4937", "亲子装");
            #endregion
        }

        /// <summary>
        /// 获取大类下商品明细
        /// </summary>
        /// <param name="Cate"></param>
        /// <param name="Scate"></param>
        private void GetGoodsbyCate(string Cate, string Scate)
        {
            // Style de-duplicates only within one category, keeping each style's first page and
            // position.
            List<string> Style = new List<string>();
            string html = GetCateList(Cate, 1);
            // This pattern reads the page number linked after the pager's ellipsis. When the pager
            // shows no ellipsis the match fails and the category records nothing.
            Match matchpage = pageCatePattern.Match(html);
            if (matchpage.Success)
            {
                int count = int.Parse(matchpage.Groups[1].Value);
                //后台只取前20页数据
                for (int page = 1; page <= (count > 20 ? 20 : count); page++)
                {
                    // When the plist block is found, only it is searched. Otherwise the whole page
                    // is used.
                    html = GetCateList(Cate, page);
                    Match ml = ItemListPattern.Match(html);
                    if (ml.Success)
                        html = ml.Groups[0].Value;
                    // Pages without any Selbevo item are skipped.
                    if (!html.Contains("Selbevo"))
                        continue;

                    // jLevel is the item's position on the page, starting at 1. It increases for
                    // every listed item, including items without a style match, so it is the
                    // position among all items.
                    Match m = ItemPattern.Match(html);
                    int jLevel = 1;
                    while(m.Success)
                    {
                        string JDItem = m.Groups[0].Value;
                        Match mStyle = StylePattern.Match(JDItem);
                        if (mStyle.Success)
                        {
                            // The eight captured digits plus "001" give the 11-character style key
                            // used elsewhere. For example, 12345678 becomes 12345678001.
                            string stylecode = (mStyle.Groups[1].Value + "001");
                            if (!Style.Contains(stylecode))
                            {
                                Style.Add(stylecode);
                                // Entries are stamped with today's date at midnight, so repeated
                                // runs on the same day share one day value.
                                string day = DateTime.Today.ToString("yyyy-MM-dd 00:00:00");

                                UMOnSaleBLL.Instance.CateTagSaleOnChannel(JDWomenSetting.UNION_MALL_CHANNEL.ToString(), day, stylecode, Scate, page, jLevel);
                            }
                        }
                        m = m.NextMatch();
                        jLevel++;
                    }
                }
            }
        }

        /// <summary>
        /// 大类下商品网页HTML
        /// </summary>
        /// <param name="cate">大类ID</param>
        /// <param name="page">第几页</param>
        /// <returns>商品列表网页HTML</returns>
        private string GetCateList(string cate, int page)
        {
            // The category id fills the middle of the path, and the page number is the last
            // segment.
            string url = string.Format("http://www.360buy.com/products/1315-{0}-0-0-0-0-0-0-0-1-1-{1}.html", cate, page);
            return GetHtml(url);
        }

        /// <summary>
        /// 根据url爬取网页，输出为网页格式的字符串
        /// </summary>
        /// <param name="url">爬取网页的url</param>
        /// <returns>网页格式的字符串</returns>
        private string GetHtml(string url)
        {
            // Up to three attempts are made, and the last exception message is kept for the log.
            // Each line is trimmed and the lines are joined without newlines, and tabs are removed
            // afterwards. This flattening is why every regex here assumes tags sit directly next
            // to each other.
            bool doing = true;
            string errorstr = string.Empty;
            StringBuilder htmlbulider = new StringBuilder();
            _px = new SimpleProxy();
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse resp = _px.GetResource(url);
                    Stream stream = resp.GetResponseStream();
                    TextReader trd = new StreamReader(stream, _enc);
                    string line;
                    do
                    {
                        line = trd.ReadLine();
                        if (line != null) htmlbulider.Append(line.Trim());
                    }
                    while (line != null);
                    stream.Close();
                    doing = false;
                    break;
                }
                catch (Exception ex)
                {
                    errorstr = ex.Message;
                }
            }
            // After three failures the error is logged and an empty string is returned. The
            // callers' regexes then simply find no match.
            if (doing) Log(url + "网页获取出错" + errorstr, "F");
            return htmlbulider.ToString().Replace("\t", "");
        }

        /// <summary>
        /// This returns the text between title plus two characters (the equals sign and opening
        /// quote) and the next double quote. If title is absent, IndexOf gives -1 and start becomes
        /// title.Length + 1. If no closing quote follows, end is -1 and Substring throws.
        /// </summary>
        private string getDetail(string Detail, string title)
        {
            int start = Detail.IndexOf(title) + title.Length + 2;
            int end = Detail.IndexOf(@"""", start);
            return Detail.Substring(start, end - start);
        }

        #region 正则组
        /// <summary>
        /// GenderList1 caches styles that are not women's or are KID brand, and the removal phases
        /// skip them. GenderList2 caches women's non-KID styles, which must be verified before
        /// removal.
        /// </summary>
        List<string> GenderList1 = new List<string>();
        List<string> GenderList2 = new List<string>();

        /// <summary>
        /// This matches the "共N页" pager text, meaning N pages in total, with N of one to four
        /// digits.
        /// </summary>
        Regex pagePattern = new Regex(@"共(\d{1,4})页");
        Regex onSaleListPattern = new Regex(@"<div class=""tbl-bg"">(.*?)</table></div>");
        Regex onSalePattern = new Regex(@"<tr><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>.*?<td>(.*?)</td></tr>");
        Regex WareSkuListPattern = new Regex(@"<div class=""tbl-bg"">(.*?)</table></form></div>");
        Regex WareSkuPattern = new Regex(@"<tr .*?><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.*?)</td><td.*?>(.+?)</td>.*?</tr>");
        Regex VenderEventListPattern = new Regex(@"<div class=""tb-x1"">(.*?)<div class=""pagination"">");
        /// <summary>
        /// Fourteen cells are captured after the first; an optional commented-out cell is allowed
        /// before the last one.
        /// </summary>
        Regex VenderEventPattern = new Regex(@"<tr .*?><td.*?>.*?</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td><a.*?>(.*?)</a></td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>(<!--<td.*?>.*?</td>-->)?<td.*?>(.*?)</td></tr>");
        Regex ADwordPattern = new Regex(@"<tr .*?><td>.*?</td><td>(.*?)</td><td>.*?</td><td>.*?</td><td>.*?</td><td><input .*?><input .*? value=""(.*?)""></td></tr>");
        Regex pageCatePattern = new Regex(@"<span class=""text"">…</span><a href="".*"" >(\d*)</a>");
        Regex ItemListPattern = new Regex(@"<div class=""m"" id=""plist"" .*?>.*?</div><!--plist end-->");
        Regex ItemPattern = new Regex(@"<li sku=.*?><div class='p-img'>.*?</div></li>");
        /// <summary>
        /// Captures the last eight digits before the font tag in a Selbevo item name.
        /// </summary>
        Regex StylePattern = new Regex(@"<div class='p-name'><a.*?>Selbevo.*?(\d{8})<font.*?></font></a></div>");

        /// <summary>
        /// The poster index is a single digit; the image source is captured without its quotes.
        /// </summary>
        Regex PosterPattern = new Regex(@"<div class=""Poster_(\d)""><img alt="""" src=""(.*?)"" /></div>");
        /// <summary>
        /// The lazy match stops at the first `",`, so the captured description ends before any `",`
        /// that occurs inside it.
        /// </summary>
        Regex DescPattern = new Regex(@"""desc"":""(.*?)"",");
        
        #endregion

        /// <summary>
        /// Holds platform SKU to promo price pairs. Lookups are linear Find calls, and only the
        /// first price added for a SKU is ever used.
        /// </summary>
        List<KeyValuePair<string, string>> PromoPriceList = new List<KeyValuePair<string, string>>();


        #region SendMail 向指定账号发送邮件
        /// <summary>
        /// 向指定账号发送邮件
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="Message"></param>
        public void SendMail(string Title, string Message)
        {
            // The body is HTML with the title, the message, and the current Windows user and
            // machine names. The three recipient arguments come from GetEmailRole for roles "F",
            // "T" and "C" of this mall.
            StringBuilder mailcontent = new StringBuilder();
            mailcontent.AppendLine("<span>" + Title + ":");
            mailcontent.AppendLine("</br>");
            mailcontent.AppendLine("出错信息:" + Message);
            mailcontent.AppendLine("</br>");
            mailcontent.AppendLine("操作人:" + Environment.UserName);
            mailcontent.AppendLine("</br>");
            mailcontent.AppendLine("操作机号:" + Environment.MachineName);
            mailcontent.AppendLine("</br>");
            mailcontent.AppendLine("</span>");
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID1, "F"), Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID1, "T"), Tools.Instance.GetEmailRole(JDWomenSetting.UNION_MALL_ID1, "C"), Title, mailcontent.ToString());
        }
        #endregion


        public void DownloadInventory(string keywords)
        {
            // Calling this throws NotImplementedException.
            throw new NotImplementedException();
        }
    }


}
