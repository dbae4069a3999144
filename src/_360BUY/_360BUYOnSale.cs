/*
 * Synchronises this shop's on-sale stock, SKU links, tags and prices for one mall channel with
 * what the mall reports. DownLoad runs GetOnSaleSkuList, which clears the channel's on-sale
 * inventory, calls GetOnSale to page through the mall's open API ware listing, and then runs the
 * BLL inventory check. GetOnSale stores each SKU's stock, link, SLTAG tag and price, using the
 * per-run PromoPriceList cache that GetPromotionPrice fills. When removing stale tags, GetOnSale
 * and GetVenderEvent share the GenderList1 and GenderList2 style caches. The remaining routines
 * scrape seller back-office or public category HTML through GetHtml, which uses the _px session
 * that Login creates, so Login must run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.Web;
using System.Data;
using System.Net.Mail;
using Tiger.EShop.Entity;
using Newtonsoft.Json.Linq;
namespace UnionMallSync._360BUY
{
    /// <summary>
    /// Holds the state shared by the page-walking methods: style caches, the promotion price cache,
    /// the proxy session and the regexes. The SLTAG, SLENT and SPOST tags it writes are read back
    /// by later runs to decide what to remove.
    /// </summary>
    public class _360BUYOnSale : Handler, ISyncOnSale
    {
        #region Handler
        /// <summary>
        /// Handler entry point; this path goes only through _360BUYAPI and never touches _px, so it
        /// does not depend on Login.
        /// </summary>
        public void DownLoad()
        {
            GetOnSaleSkuList();
        }
        #endregion

        #region Login
        /// <summary>
        /// Opens a back-office session: reads the login page to pull out a uid token, then posts
        /// the account fields to the login service with that uid.
        /// </summary>
        private void Login()
        {
            // Replaces any earlier proxy, so every later GetHtml call goes through this new one.
            _px = new SimpleProxy();

            HttpWebResponse res = _px.GetResource("https://passport.360buy.com/new/login.aspx");
            TextReader tr = new StreamReader(res.GetResponseStream(), _enc);
            string html = tr.ReadToEnd();
            // Takes the hex-and-dash run between uid= and the next &; if the page holds no such
            // text, Groups[1].Value is empty and the post goes out with an empty uuid.
            Regex re = new Regex("uid=([0123456789abcdef-]*)\\&");
            Match ma = re.Match(html);
            string uuid = ma.Groups[1].Value;

            Random rnd = new Random();
            // r carries a fresh random fraction printed with sixteen decimals, so each login URL
            // differs.
            string url = string.Format("https://passport.360buy.com/new/LoginService.aspx?uuid={0}&r={1:F16}", uuid, rnd.NextDouble());

            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("loginname", "jd_shopaccount");
            param.Add("loginpwd", "<PASSWORD>");
            param.Add("authcode", "");
            param.Add("chkRememberUsername", "on");

            // The reply is decoded with code page 936, like _enc, but its content is not examined
            // here; GetVenderEvent only notices a failed login later, when a page still shows the
            // login prompt.
            res = _px.Init(url, param, _enc);
            tr = new StreamReader(res.GetResponseStream(), Encoding.GetEncoding(936));
            html = tr.ReadToEnd();
        }
        #endregion

        #region On_Sale
        /// <summary>
        /// Styles (the first 11 characters of a SKU) that the tag clean-up passes skip, because
        /// they have no CN attribute row or are a non-KID Women style; cached so ProductManager is
        /// asked once per style per run.
        /// </summary>
        List<string> GenderList1 = new List<string>();
        /// <summary>
        /// Styles that the clean-up passes do go on to check: attribute Brand is KID, or Gender is
        /// not Women. A style lands in at most one of the two lists.
        /// </summary>
        List<string> GenderList2 = new List<string>();

        /// <summary>
        /// Mall SKU ids that GetWareSku compares with the zero-stock list; ids found there are
        /// dropped, and the rest are mapped to internal SKUs and tagged.
        /// </summary>
        List<string> MallIDList = new List<string>();

        /// <summary>
        /// 在售商品列表
        /// </summary>
        private void GetOnSaleSkuList()
        {
            // Fresh lists on each run, so gender decisions and promotion prices from an earlier
            // DownLoad on the same instance are not reused.
            GenderList1 = new List<string>();
            GenderList2 = new List<string>();
            PromoPriceList = new List<KeyValuePair<string, string>>();

            Log("360Buy在售商品列表获取开始");
            // The channel's inventory is cleared first so that the SaveOnSaleInvy calls in
            // GetOnSale rebuild it; CheckOnSaleInvy then runs on whatever GetOnSale saved.
            UnionMallBll.UMOnSaleBLL.Instance.ClearOnSaleInvy(_360BUYSetting.UNION_MALL_CHANNEL);
            //在售商品
            GetOnSale();
            UnionMallBll.UMOnSaleBLL.Instance.CheckOnSaleInvy(_360BUYSetting.UNION_MALL_CHANNEL);
            Log("360Buy在售商品列表获取结束");
        }

        /// <summary>
        /// 库存为0的商品
        /// </summary>
        private void GetWareSku()
        {
            // Scans the back-office list of SKUs whose stock is at most 0 (status 1) and drops
            // those ids from MallIDList; each remaining id is turned into an internal SKU and
            // tagged SLTAG. SKUList keeps each internal SKU once, even when several mall ids map
            // to it.
            List<string> SKUList = new List<string>();

            // Page 1 is fetched only to read the total page count; the loop then fetches page 1
            // again along with the rest.
            string html = GetWareSkuList("", "", "", "0", 1, 1);
            Match pageMath = pagePattern.Match(html);
            bool isSucces = true;
            if (pageMath.Success)
            {
                // pagePattern allows 1 to 4 digits, so the loop runs for 1 to 9999 pages.
                int pageMax = int.Parse(pageMath.Groups[1].Value);
                for (int p = 1; p <= pageMax; p++)
                {
                    html = GetWareSkuList("", "", "", "0", 1, p);
                    // A page without the table wrapper is logged and marks the scan failed, but
                    // later pages are still read.
                    Match StockListMath = WareSkuListPattern.Match(html);
                    if (StockListMath.Success)
                    {
                        string StockList = StockListMath.Groups[1].Value.Trim();
                        for (Match m = WareSkuPattern.Match(StockList); m.Success; m = m.NextMatch())
                        {
                            string JDSKUID = m.Groups[2].Value;//京东SKUID

                            // The Contains check is just a membership test; Remove deletes only
                            // the first match, so an id listed twice in MallIDList keeps one copy.
                            if (MallIDList.Contains(JDSKUID)) MallIDList.Remove(JDSKUID);
                        }
                    }
                    else
                    {
                        Log("360Buy在售0商品列表第" + p + "页获取失败", "F");
                        isSucces = false;
                    }
                }
            }
            else
            {
                Log("360Buy在售0商品列表首页获取失败", "F");
                isSucces = false;
            }
           

            foreach (string key in MallIDList)
            {
                // A null or empty result means the mall id has no internal SKU, and it is passed
                // over.
                string skun= UnionMallBll.UMOrderBLL.Instance.GetSkunBySite(key, _360BUYSetting.UNION_MALL_ID);
                if (!string.IsNullOrEmpty(skun))
                {
                    if (!SKUList.Contains(skun))
                    {
                        SKUList.Add(skun);

                        UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, skun, "SLTAG");
                        
                    }
                }
            }


            //标识从Tag前的ChannelTag表清除
            if (isSucces)
            {
                // Runs only when every page was read: any SLTAG tag whose SKU was not collected
                // above is removed, so a partial scan never drops tags.
                DataTable tagDT = UnionMallBll.UMOnSaleBLL.Instance.SelectTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, "", "SLTAG");
                if (tagDT != null)
                {
                    foreach (DataRow tagdr in tagDT.Rows)
                    {
                        // Column 0 of each tag row holds the SKU that is compared with SKUList.
                        string tagsty = tagdr[0].ToString();
                        if (!SKUList.Contains(tagsty))
                            UnionMallBll.UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, tagsty, "SLTAG");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the back-office SKU search URL; each value goes into the query string exactly as
        /// passed.
        /// </summary>
        private string GetWareSkuList(string JDskuID, string styleID, string minNumStr, string maxNumStr, int status, int page)
        {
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
        /// 促销商品
        /// </summary>
        /// <param name="isjdmen"></param>
        private void GetVenderEvent(bool isjdmen)
        {
            //状态
            bool IsSuccess = true;

            // Reads every page of promotions with status 3 from the back office and tags each
            // matching internal SKU SLENT with its promotion price. It also saves a "113" price
            // once per 11-character style and collects the returned messages here, to be mailed at
            // the end. After a complete scan, SLENT tags not seen this run are checked one by one
            // and removed when the mall no longer lists them.
            StringBuilder strMessage = new StringBuilder();

            // unstyle holds the 11-character style prefixes already priced through
            // SaveOnSalePrice, so each style is saved once however many of its SKUs are on
            // promotion.
            List<string> unstyle = new List<string>();
            //在售打折+特价商品
            List<string> curstyle = new List<string>();

            // The first request only yields the page count from the page-total text.
            string html = GetVenderEventList(-1, -2, -1, 3, -1, "", "", 1);
            Match pageMath = pagePattern.Match(html);
            if (pageMath.Success)
            {
                int pageMax = int.Parse(pageMath.Groups[1].Value);

                for (int p = 1; p <= pageMax; p++)
                {
                    html = GetVenderEventList(-1, -2, -1, 3, -1, "", "", p);
                    Match VenderListMath = VenderEventListPattern.Match(html);
                    if (VenderListMath.Success)
                    {
                        //促销商品列表
                        string VenderList = VenderListMath.Groups[1].Value.Trim();
                        //商品信息
                        for (Match m = VenderEventPattern.Match(VenderList); m.Success; m = m.NextMatch())
                        {
                            // Capture groups follow VenderEventPattern: group 3 is the SKU type,
                            // group 5 the vendor's own SKU inside the link, and group 8 the
                            // promotion price.
                            string skuType = m.Groups[3].Value;//"SKU类型";

                            string venderSku = m.Groups[5].Value;

                            //venderSku-外部SKU
                            DataTable SkunInvyDT = UnionMallBll.UMOrderBLL.Instance.GetSkunByMallCode(venderSku, _360BUYSetting.UNION_MALL_ID);
                            // Looks the vendor SKU up among this mall's internal SKUs; only the
                            // first returned row is used.
                            if (SkunInvyDT.Rows.Count > 0)
                            {
                                string skun = SkunInvyDT.Rows[0]["ukgsku"].ToString();
                                // The row counts only when the type shown on the page equals the
                                // ukusty column of that first internal row.
                                if (skuType == SkunInvyDT.Rows[0]["ukusty"].ToString())
                                {
                                    string JDSKUPrice = m.Groups[8].Value;

                                    // curstyle makes the tag write and the promo price write
                                    // happen once per internal SKU per run.
                                    if (!curstyle.Contains(skun))
                                    {
                                        curstyle.Add(skun);
                                        UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, skun, "SLENT");
                                        UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(_360BUYSetting.UNION_MALL_ID, skun, JDSKUPrice, "promo", DateTime.Now.ToString());

                                        // Substring(0, 11) needs skun to have at least 11
                                        // characters; the first 11 form the style key.
                                        if (!unstyle.Contains(skun.Substring(0, 11)))
                                        {
                                            unstyle.Add(skun.Substring(0, 11));


                                            // Saved under price type "113" with the current time
                                            // as its date string.
                                            string retStr = UnionMallBll.UMOnSaleBLL.Instance.SaveOnSalePrice(_360BUYSetting.UNION_MALL_ID, "113", skun, JDSKUPrice, DateTime.Now.ToString());
                                            // A returned string longer than one character is taken
                                            // as a problem report and collected for the mail.
                                            if (retStr.Length > 1)
                                                strMessage.AppendLine(retStr + "</br>");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (html.Contains("登录京东商城"))
                    {
                        //重新登录，页码重新开始
                        Login();
                        // When a page shows the login prompt, Login replaces the session and p--
                        // cancels the loop's increment, so the same page is fetched again.
                        p--;
                    }
                    else
                    {
                        Log("360Buy促销列表第" + p + "页获取失败", "F");
                        IsSuccess = false;
                    }
                }
            }
            else
            {
                Log("360Buy促销列表首页获取失败", "F");
                IsSuccess = false;
            }

            //影响标识Tag
            if (IsSuccess)
            {
                // Clean-up runs only after a complete scan: each SLENT tag not seen above is
                // checked, subject to the same style filter that GetOnSale uses.
                DataTable tagDT = UnionMallBll.UMOnSaleBLL.Instance.SelectTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, "", "SLENT");
                if (tagDT != null)
                {
                    foreach (DataRow tagdr in tagDT.Rows)
                    {
                        string qwqwe = tagdr[0].ToString();
                        if (!curstyle.Contains(qwqwe) )
                        {
                            // The style key is the first 11 characters of the tagged SKU, the same
                            // key stored in GenderList1 and GenderList2.
                            string qw = qwqwe.Substring(0, 11);
                            
                            if (!GenderList1.Contains(qw))
                            {
                                if (!GenderList2.Contains(qw))
                                {
                                    // A style goes on only if its CN attribute row has Brand KID,
                                    // or a Gender other than Women. With no row, or for a non-KID
                                    // Women style, the style is cached in GenderList1 and its tag
                                    // is left untouched.
                                    bool skip = true;
                                    ProductDS.StyleAttributeDataTable st = ProductManager.Instance1.GetStyleAttribute(qw, "CN");
                                    if (st.Count > 0)
                                    {
                                        if (st[0].Brand == "KID")
                                        {
                                            skip = false;
                                            GenderList2.Add(qw);
                                        }
                                        else if (st[0].Gender != "Women")
                                        {
                                            skip = false;
                                            GenderList2.Add(qw);
                                        }
                                    }
                                    if (skip)
                                    {
                                        GenderList1.Add(qw);
                                        continue;
                                    }
                                }
                                // Every mall SKU linked to the tag is looked up again in the
                                // promotions list by skuId; one hit means the promotion is still
                                // running.
                                DataTable SkunDT = UnionMallBll.UMProductBLL.Instance.GetSku(_360BUYSetting.UNION_MALL_ID, qwqwe);
                                if (SkunDT.Rows.Count > 0)
                                {
                                    bool IsReset = true;
                                    foreach (DataRow dr in SkunDT.Rows)
                                    {
                                        string jdsku = GetVenderEventList(-1, -2, -1, 3, -1, "", dr["ukusku"].ToString(), 1);
                                        // The text checked is the page's no-records message; any
                                        // other page, including an error or login page, counts as
                                        // a hit and keeps the tag.
                                        if (!jdsku.Contains("没有相关的记录"))
                                        {
                                            curstyle.Add(qwqwe);
                                            IsReset = false;
                                            break;
                                        }
                                    }
                                    // Still true only when every linked mall SKU came back with no
                                    // records; then both the SLENT tag and the "promo" price
                                    // record for the SKU are dropped.
                                    if (IsReset)
                                    {
                                        UnionMallBll.UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, qwqwe, "SLENT");
                                        UnionMallBll.UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(_360BUYSetting.UNION_MALL_ID, qwqwe, "promo", DateTime.Now.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // One mail per run for all collected SaveOnSalePrice messages, sent whether or not the
            // clean-up ran.
            if (strMessage.Length > 0)
            {
                SendMail("京东 113价格设置问题", strMessage.ToString());
            }
        }

        /// <summary>
        /// Builds the promotion query URL for one page; __vender_id is fixed, and levelMember,
        /// Status, checkStatus, ware, skun and page go into the query string.
        /// </summary>
        private string GetVenderEventList(int levelMember, int Level1, int Level2, int Status, int checkStatus, string ware, string skun, int page)
        {
            string url = "http://prom.shop.360buy.com/promotion/venderEvtQuery.action";
            url += string.Format("?pageView.levelMember={0}", levelMember);
            url += string.Format("&pageView.evtStatus={0}", Status);
            url += string.Format("&pageView.checkStatus={0}", checkStatus);
            url += string.Format("&pageView.wareId={0}", ware);
            url += string.Format("&pageView.skuId={0}", skun);
            url += string.Format("&page={0}", page);
            url += string.Format("&__vender_id={0}", "10031");
            return GetHtml(url);
        }

        /// <summary>
        /// Code page 936 decodes the back-office pages; GetHtml and Login both read with it.
        /// </summary>
        private Encoding _enc = Encoding.GetEncoding(936); //GB2312


        /// <summary>
        /// Set only by Login; GetHtml calls GetResource on it, so every scraping method needs Login
        /// to have run first.
        /// </summary>
        private SimpleProxy _px = null;
        #endregion

        /// <summary>
        /// Builds the on-sale ware search URL: status onSale, both shop category levels at -2,
        /// sorted by stock descending, filtered by the given ware id, item number, name, SKU and
        /// price bounds.
        /// </summary>
        private string GetonSaleWareList(string JDID, string styleID, string Itemname, string JDSku, string LowPrice, string HighPrice, int page)
        {
            string url = "http://ware.shop.360buy.com/onSaleWare/onSaleWare_doSearch.action";
            url += string.Format("?onSaleForSaleWareQuery.wareId={0}", JDID);
            url += string.Format("&onSaleForSaleWareQuery.itemNum={0}", styleID);
            url += string.Format("&onSaleForSaleWareQuery.wareName={0}", Itemname);
            url += string.Format("&onSaleForSaleWareQuery.skuId={0}", JDSku);
            url += string.Format("&onSaleForSaleWareQuery.jdPriceLowString={0}", LowPrice);
            url += string.Format("&onSaleForSaleWareQuery.jdPriceHighString={0}", HighPrice);
            url += string.Format("&onSaleForSaleWareQuery.shopCategoryLevel1=-2&onSaleForSaleWareQuery.shopCategoryLevel2=-2&onSaleForSaleWareQuery.wareStatusStr=onSale&onSaleForSaleWareQuery.orderByStock=desc&page={0}", page);
            return GetHtml(url);
        }

        /// <summary>
        /// Walks every page of wares waiting for sale, opens each ware's SKU list, and links ware
        /// id, 15-character outer SKU and mall SKU id through SaveStyleOutID. Pages or SKU lists
        /// that fail to match are passed over without logging.
        /// </summary>
        private void GetForSale()
        {
            // The first call reads only the page count, as in the other list walkers.
            string html = GetforSaleWareList("", "", "", "", "", 1);
            Match pageMath = pagePattern.Match(html);
            if (pageMath.Success)
            {
                int pageMax = int.Parse(pageMath.Groups[1].Value);
                for (int p = 1; p <= pageMax; p++)
                {

                    html = GetforSaleWareList("", "", "", "", "", p);
                    Match onSaleMath = onSaleListPattern.Match(html);
                    if (onSaleMath.Success)
                    {
                        string onSaleList = onSaleMath.Groups[1].Value.Trim();
                        //商品信息
                        for (Match m = onSalePattern.Match(onSaleList); m.Success; m = m.NextMatch())
                        {
                            // Group 2 of onSalePattern is the ware id used to open that ware's SKU
                            // list.
                            string JDID = m.Groups[2].Value;

                            //进入每件SKU档案
                            string skuHtml = GetWareSku(JDID, "forSale");
                            // If the SKU list wrapper is missing, the ware is passed over.
                            Match StockListMath = WareSkuListPattern.Match(skuHtml);
                            if (StockListMath.Success)
                            {
                                string StockList = StockListMath.Groups[1].Value.Trim();

                                for (Match sm = WareSkuPattern.Match(StockList); sm.Success; sm = sm.NextMatch())
                                {
                                    //商品ID
                                    string SKUID = sm.Groups[2].Value;
                                    // Group 2 of WareSkuPattern is the mall SKU id; group 5 holds
                                    // the cell markup that carries a value attribute.
                                    string Detail = sm.Groups[5].Value;

                                    // getDetail pulls the quoted text after value=, for example
                                    // <input value="ABC"> gives ABC.
                                    string JDSKU = getDetail(Detail, "value");

                                    // Only values of exactly 15 characters are stored, the same
                                    // length GetOnSale uses for outer SKU prefixes.
                                    if (JDSKU.Length == 15)
                                    {
                                        UnionMallBll.UMProductBLL.Instance.SaveStyleOutID(_360BUYSetting.UNION_MALL_ID, JDID, JDSKU, SKUID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 库存不足的商品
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
            // Same search form as GetonSaleWareList, but against the for-sale action, with price
            // bounds named jdPriceLow and jdPriceHigh and no SKU or sort filter.
            string url = "http://ware.shop.360buy.com/forSaleWare/forSaleWare_doSearch.action";
            url += string.Format("?onSaleForSaleWareQuery.wareId={0}", JDID);
            url += string.Format("&onSaleForSaleWareQuery.itemNum={0}", styleID);
            url += string.Format("&onSaleForSaleWareQuery.wareName={0}", Itemname);
            url += "&onSaleForSaleWareQuery.shopCategoryLevel1=-2&onSaleForSaleWareQuery.shopCategoryLevel2=-2";
            url += string.Format("&onSaleForSaleWareQuery.jdPriceLow={0}", LowPrice);
            url += string.Format("&onSaleForSaleWareQuery.jdPriceHigh={0}", HighPrice);

            //只查询待售商品
            url += string.Format("&onSaleForSaleWareQuery.wareStatusStr=forSale&page={0}", page);
            return GetHtml(url);
        }

        /// <summary>
        /// 商品的全部SKU
        /// </summary>
        /// <param name="JDID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        private string GetWareSku(string JDID, string Status)
        {
            // Returns the page listing every SKU of one ware for the given sale status; wareName
            // is fixed to Selbevo.
            string url = string.Format("http://ware.shop.360buy.com/wareSku/wareSku_getAllSku.action?wareId={0}&saleStatus={1}&wareName=Selbevo", JDID, Status);
            return GetHtml(url);
        }

        /// <summary>
        /// 商品详细
        /// </summary>
        /// <param name="JDID"></param>
        /// <returns></returns>
        private string GetWareDetail(string JDID)
        {
            // Returns the back-office product view page for one ware id.
            string url = string.Format("http://ware.shop.360buy.com/onSaleWare/onSaleWare_viewProduct.action?wareId={0}", JDID);
            return GetHtml(url);
        }

        #region GetHtml
        /// <summary>
        /// Runs the category ranking scrape for a fixed set of category code pairs; each pair comes
        /// with the Chinese name stored as its category label.
        /// </summary>
        private void GetGoodsbyCate()
        {
            GetGoodsbyCate("1342-1348", "男装衬衫");
            GetGoodsbyCate("1342-1349", "男装T恤");
            GetGoodsbyCate("1342-1350", "男装针织");
            GetGoodsbyCate("1342-1351", "男装外套");
            GetGoodsbyCate("1342-1352", "男装裤子");

            GetGoodsbyCate("1343-1354", "女装衬衫");
            GetGoodsbyCate("1343-1355", "女装T恤");
            GetGoodsbyCate("1343-1356", "女装针织");
            GetGoodsbyCate("1343-1358", "女装外套");
            //裙子
            GetGoodsbyCate("1343-1357", "裙子");
            GetGoodsbyCate("1343-1359", "女装裤子");
            GetGoodsbyCate("1343-4001", "女装皮衣");

            GetGoodsbyCate("1344-1361", "运动装");
            GetGoodsbyCate("1344-1362", "运动鞋");
            GetGoodsbyCate("1344-1363", "运动配件");
            //内衣
            GetGoodsbyCate("1345-1364", "文胸");
            GetGoodsbyCate("1345-1366", "内裤");
            GetGoodsbyCate("1345-1365", "背心");
            GetGoodsbyCate("1345-1367", "塑身");
            GetGoodsbyCate("1345-1371", "睡衣");
            GetGoodsbyCate("1345-1370", "家居");
            GetGoodsbyCate("1345-1369", "保暖");
            GetGoodsbyCate("1345-1372", "袜子");

            //饰品
            GetGoodsbyCate("1346-1373", "眼镜");
            GetGoodsbyCate("1346-1374", "腰带");
            GetGoodsbyCate("1346-1375", "帽子");
            GetGoodsbyCate("1346-1376", "围巾");
            GetGoodsbyCate("1346-1377", "手套");
            GetGoodsbyCate("1346-3984", "领带");
            GetGoodsbyCate("1346-1378", "袖扣");
            //鞋靴
            GetGoodsbyCate("1347-1380", "女鞋");
            GetGoodsbyCate("1347-1379", "男鞋");
            GetGoodsbyCate("1347-4697", "童鞋");
            GetGoodsbyCate("1347-2558", "拖鞋");

            //童装
            GetGoodsbyCate("3961-3962", "男童");
            GetGoodsbyCate("3961-3963", "女童");
            GetGoodsbyCate("3961-4937", "亲子装");
        }

        /// <summary>
        /// For one category, reads up to 20 listing pages and records every Selbevo item with an
        /// eight-digit code as a style, with its page number and position, under today's date.
        /// styleList keeps only the first, best-ranked position of each style within the category.
        /// </summary>
        private void GetGoodsbyCate(string Cate, string Scate)
        {
            List<string> styleList = new List<string>();
            string html = GetCateList(Cate, 1);
            // pageCatePattern reads N from the 1/N pager text; without it the category is skipped
            // entirely.
            Match pageMath = pageCatePattern.Match(html);
            if (pageMath.Success)
            {
                int pageMax = int.Parse(pageMath.Groups[1].Value);
                int pageCount = 1;
                // Caps the walk at 20 pages: pageMax 35 reads pages 1 to 20, and pageMax 7 reads 1
                // to 7.
                while (pageCount <= (pageMax > 20 ? 20 : pageMax))
                {
                    html = GetCateList(Cate, pageCount);

                    // If the plist block is found, html is narrowed to it so that the Selbevo test
                    // and the item matches see only the product list; otherwise the whole page is
                    // searched.
                    Match ItemListMath = ItemListPattern.Match(html);
                    if (ItemListMath.Success)
                        html = ItemListMath.Groups[0].Value;
                    // Pages with no Selbevo item are skipped without parsing.
                    if (html.Contains("Selbevo"))
                    {
                        Match Itemmath = ItemPattern.Match(html);
                        // rank counts every item on the page, including other brands, and restarts
                        // at 1 on each page; an item matched as the fourth li gets rank 4.
                        int rank = 1;
                        while (Itemmath.Success)
                        {
                            string item = Itemmath.Groups[0].Value;
                            Match mm = StylePattern.Match(item);
                            if (mm.Success)
                            {
                                // The eight captured digits plus 001 give an 11-character style,
                                // e.g. 12345678 becomes 12345678001, the same length as the style
                                // keys used elsewhere in this class.
                                string style = mm.Groups[1].Value + "001";
                                if (!styleList.Contains(style))
                                {
                                    styleList.Add(style);
                                    // The date string is today at midnight, so all rankings from
                                    // one day share a single date.
                                    string showdate = System.DateTime.Today.ToString("yyyy-MM-dd 00:00:00");
                                    UnionMallBll.UMOnSaleBLL.Instance.CateTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, showdate, style, Scate, pageCount, rank);
                                }
                            }
                            Itemmath = Itemmath.NextMatch();
                            // rank advances for every li, matched or not, so it stays the item's
                            // position on the page.
                            rank++;
                        }
                    }
                    pageCount++;

                }
            }

        }

        /// <summary>
        /// 获取分类列表
        /// </summary>
        /// <returns></returns>
        private string GetCateList(string cate, int page)
        {
            // cate fills the two category codes after 1315 in the listing URL, and page fills the
            // final number before .html.
            string url = string.Format("http://www.360buy.com/products/1315-{0}-0-0-0-0-0-0-0-1-1-{1}.html", cate, page);
            return GetHtml(url);
        }

        /// <summary>
        /// 网页获取公用代码
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string GetHtml(string url)
        {
            // Fetches a page through _px, with up to three attempts. Each line is trimmed and
            // appended without a line break and tabs are removed, so the class's regexes, which do
            // not use Singleline, can span what were separate lines.
            bool err = true;
            string txt = string.Empty;
            StringBuilder html = new StringBuilder();
            int retryCount = 0;
            // An exception on any attempt is remembered and the next attempt starts; a successful
            // read breaks out at once.
            while (retryCount < 3)
            {
                try
                {
                    HttpWebResponse res = _px.GetResource(url);
                    Stream resStream = res.GetResponseStream();
                    TextReader tr = new StreamReader(resStream, _enc);

                    string sLine;
                    do
                    {
                        sLine = tr.ReadLine();
                        if (sLine != null)
                            html.Append(sLine.Trim());
                    } while (sLine != null);
                    resStream.Close();
                    err = false;
                    break;
                }
                catch (Exception ex)
                {
                    txt = ex.Message;
                }
                retryCount++;
            }
            // After three failures, the url and the last exception message are logged with flag F,
            // and the text gathered so far is returned, often empty; callers then see a page whose
            // patterns do not match.
            if (err) Log(url + "网页获取出错" + txt, "F");
            return html.ToString().Replace("\t", "");
        }
        #endregion

        /// <summary>
        /// 获取明细数据
        /// </summary>
        /// <param name="Detail"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        private string getDetail(string Detail, string title)
        {
            // Finds title, skips it plus two characters (the = and the opening quote), and returns
            // the text up to the next quote; title must occur in Detail followed by =" for the
            // result to hold the value.
            int startpos = Detail.IndexOf(title) + title.Length + 2;
            int length = Detail.IndexOf("\"", startpos) - startpos;
            return Detail.Substring(startpos, length);
        }

        /// <summary>
        /// 邮件发送
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="Message"></param>
        public void SendMail(string Title, string Message)
        {
            // Wraps title and message in a span with br breaks, adds the current user and machine
            // name, and sends it to the addresses GetEmailRole returns for roles F, T and C of
            // this mall.
            StringBuilder strMessage = new StringBuilder();
            strMessage.AppendLine("<span>" + Title + ":");
            strMessage.AppendLine("</br>");
            strMessage.AppendLine("出错信息:");
            strMessage.AppendLine("</br>");
            strMessage.AppendLine(Message);
            strMessage.AppendLine("</br>");
            strMessage.AppendLine("操作人:" + System.Environment.UserName);
            strMessage.AppendLine("</br>");
            strMessage.AppendLine("操作机号:" + System.Environment.MachineName);
            strMessage.AppendLine("</br>");
            strMessage.AppendLine("</span>");

            SystemFunction.SendMail(Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(_360BUYSetting.UNION_MALL_ID, "C"), Title, strMessage.ToString());
        }

        #region 初始化Pattern
        /// <summary>
        /// 共544页
        /// </summary>
        private Regex pagePattern = new Regex(@"共(\d{1,4})页");
        /// <summary>
        /// Captures the table body inside the tbl-bg div of the ware search pages.
        /// </summary>
        private Regex onSaleListPattern = new Regex("<div class=\"tbl-bg\">(.*?)</table></div>");
        /// <summary>
        /// One ware row: nine leading cells captured, then any further cells, then a final plain td
        /// captured as group 10.
        /// </summary>
        private Regex onSalePattern = new Regex("<tr><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>.*?<td>(.*?)</td></tr>");
        //在售商品查询明细
        private Regex WareSkuListPattern = new Regex("<div class=\"tbl-bg\">(.*?)</table></form></div>");
        /// <summary>
        /// One SKU row: five cells captured, with the fourth allowed to be empty.
        /// </summary>
        private Regex WareSkuPattern = new Regex("<tr .*?><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.*?)</td><td.*?>(.+?)</td>.*?</tr>");
        /// <summary>
        /// The promotion table region between the tb-x1 div and the pagination div.
        /// </summary>
        private Regex VenderEventListPattern = new Regex("<div class=\"tb-x1\">(.*?)<div class=\"pagination\">");
        /// <summary>
        /// One promotion row: the first cell is not captured, so group 1 is the second cell; an
        /// optional commented-out cell is group 14, and the last cell is group 15.
        /// </summary>
        private Regex VenderEventPattern = new Regex("<tr .*?><td.*?>.*?</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td><a.*?>(.*?)</a></td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>(<!--<td.*?>.*?</td>-->)?<td.*?>(.*?)</td></tr>");
        private Regex ADwordPattern = new Regex("<tr .*?><td>.*?</td><td>(.*?)</td><td>.*?</td><td>.*?</td><td>.*?</td><td><input .*?><input .*? value=\"(.*?)\"></td></tr>");

        //正则表达式
        private Regex pageCatePattern = new Regex(@"<span class=\""text\"">1/(\d*)</span>");

        /// <summary>
        /// The product list block up to the plist end marker; callers use the whole match, not a
        /// capture group.
        /// </summary>
        private Regex ItemListPattern = new Regex(@"<div class=\""m\"" id=\""plist\"" .*?>.*?</div><!--plist end-->");
        /// <summary>
        /// One product li, from its sku attribute to the closing li.
        /// </summary>
        private Regex ItemPattern = new Regex(@"<li sku=.*?><div class='p-img'>.*?</div></li>");
        /// <summary>
        /// A name link starting with Selbevo; group 1 is the eight digits just before the font tag.
        /// </summary>
        private Regex StylePattern = new Regex(@"<div class='p-name'><a.*?>Selbevo.*?(\d{8})<font.*?></font></a></div>");
        /// <summary>
        /// A Poster_N div in a ware description with its spaces removed: group 1 is the single
        /// digit N, group 2 the image src.
        /// </summary>
        private Regex PosterPattern = new Regex(@"<divclass=\""Poster_(\d)\""><imgalt=\""\""src=\""(.*?)\""/></div>");
        /// <summary>
        /// The desc JSON value, up to the first quote-comma that follows it.
        /// </summary>
        private Regex DescPattern = new Regex("\"desc\":\"(.*?)\",");

        #endregion

        #region 价格策略抓取
        /// <summary>
        /// Per-run cache from mall SKU id to promotion price, filled by GetPromotionPrice and read
        /// by GetOnSale; only the first price seen for an id is kept.
        /// </summary>
        private List<KeyValuePair<string, string>> PromoPriceList = new List<KeyValuePair<string, string>>();
        
        /// <summary>
        /// Asks the open API for in-progress promotions on one SKU (first page, up to 20) and adds
        /// every product SKU they list to PromoPriceList. One call can therefore add prices for
        /// other SKUs in the same promotions, and later lookups find those without a new request.
        /// </summary>
        private void GetPromotionPrice(string skuid) {

            string apiname = "360buy.promotion.search";

            //360buy.promotion.search 功能：查询指定商品的有效促销活动
            //买赠等促销在各渠道的售价均为商品的京东价，限时折扣、红包、返现等促销的商品各渠
            //道售价为促销价，京东促销价格根据下单时间计算。

            string page = "1";
            string pageSize = "20";
            string fields = string.Empty;
            string parameter = "{\"sku_id\":\"" + skuid +"\",\"evt_status\":\"IN_PROGREE\",\"page\":\"" + page + "\",\"page_size\":\"" + pageSize + "\"}";

            _360BUYAPI api = new _360BUYAPI();
            string url = api.GetUrlApi2(apiname, parameter);

            string msg = string.Empty;
            // invokeApi fills msg through the ref parameter; msg is then parsed as JSON with
            // promotion_search_response at its root.
            api.invokeApi(url, ref msg, true);

            JObject root = JObject.Parse(msg);
            
            JObject jobj = (JObject)root["promotion_search_response"];


            string code = Tools.Instance.Analysis(jobj["code"].ToString());
            // A code other than "0" leaves the cache unchanged, so the caller falls back to
            // jd_price.
            if (code == "0")
            {
                string promotion_search = jobj["promotion_search"].ToString();

                JValue promotiontotal = (JValue)JObject.Parse(promotion_search)["promotion_total"];

                // A promotion_total of "0" means there is nothing to add.
                if (promotiontotal.ToString() != "0")
                {

                    JArray promotionlist = (JArray)JObject.Parse(promotion_search)["promotion_list"];

                    for (int k = 0; k < promotionlist.Count; k++)
                    {
                        JArray promotion_product_list = (JArray)promotionlist[k]["promotion_product_list"];
                        for (int j = 0; j < promotion_product_list.Count; j++)
                        {
                            string newskuid = Tools.Instance.Analysis(promotion_product_list[j]["sku_id"].ToString());
                            string newprice = Tools.Instance.Analysis(promotion_product_list[j]["promo_price"].ToString());
                            // Find returns a default KeyValuePair with a null Key when nothing
                            // matches, so a null Key means the id is new.
                            if(PromoPriceList.Find(p => p.Key == newskuid).Key == null)
                            PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, newprice));
                        }
                    }
                }
            }
        }

        #endregion

        #region 在售商品
        /// <summary>
        /// 在售商品
        /// </summary>
        private void GetOnSale()
        {
            // Pages through the open API ware listing, fetches each ware's details and SKUs, and
            // stores stock, links, tags and prices for SKUs with at least a 15-character outer id.
            // CHList holds the handled 15-character prefixes, curstyle holds the mall SKU ids
            // lacking one, and strMessage lists those for the mail. After a clean run, SLTAG tags
            // not seen are revisited and removed when their mall SKUs no longer exist.
            bool IsSuccess = true;
            List<string> CHList = new List<string>();
            List<string> curstyle = new List<string>();
            StringBuilder strMessage = new StringBuilder();

            string apiname = "360buy.ware.listing.get";
            string page = "1";
            string pageSize = "100";
            string fields = string.Empty;
            // The first request only reads the total count; page stays 1, and cid and both
            // modified bounds are empty.
            string parameter = "{\"cid\":\""+ "" + "\",\"end_modified\":\"\",\"page\":\"" + page + "\",\"page_size\":\""+ pageSize +"\",\"start_modified\":\"\"}";

            _360BUYAPI api = new _360BUYAPI();
            string url = api.GetUrlApi2(apiname, parameter);

            string msg = string.Empty;
            api.invokeApi(url, ref msg, true);

            JObject jobj = (JObject)JObject.Parse(msg)["ware_listing_get_response"];

            int total = 1;//商品总数

            // A non-zero code on this first call is logged and clears IsSuccess, so no tags are
            // removed this run.
            string code = Tools.Instance.Analysis(jobj["code"].ToString());
            if (code == "0")
            {
                //Total
                if (Tools.Instance.Analysis(jobj["total"].ToString()) != string.Empty && jobj["total"].ToString() != "0")
                {
                    // Pages hold 100 wares: a total of 250 gives 250/100+1 = 3 pages, and a total
                    // of 200 also gives 3.
                    total = int.Parse(Tools.Instance.Analysis(jobj["total"].ToString())) / 100 + 1;

                    // A failed page is logged and clears IsSuccess, and the loop goes on to the
                    // next page.
                    for (int i = 1; i <= total; i++)
                    {
                        apiname = "360buy.ware.listing.get";
                        parameter = "{\"cid\":\"" + "" + "\",\"end_modified\":\"\",\"page\":\"" + i + "\",\"page_size\":\"" + pageSize + "\",\"start_modified\":\"\"}";

                        url = api.GetUrlApi2(apiname, parameter);

                        msg = string.Empty;
                        api.invokeApi(url, ref msg, true);

                        jobj = (JObject)JObject.Parse(msg)["ware_listing_get_response"];

                        code = Tools.Instance.Analysis(jobj["code"].ToString());
                        // Each page is checked on its own code; a page whose total is empty or "0"
                        // adds nothing but is not logged.
                        if (code == "0")
                        {
                            if (Tools.Instance.Analysis(jobj["total"].ToString()) != string.Empty && jobj["total"].ToString() != "0")
                            {
                                JArray ware_infos = (JArray)jobj["ware_infos"];

                                for (int k = 0; k < ware_infos.Count; k++)
                                {
                                    string wareid = Tools.Instance.Analysis(ware_infos[k]["ware_id"].ToString());

                                    string waresty = Tools.Instance.Analysis((string)ware_infos[k]["item_num"]);

                                    // An item_num shorter than 11 characters is skipped; otherwise
                                    // its first 11 characters form the style key waresty.
                                    if (waresty.Length < 11)
                                        continue;

                                    waresty = waresty.Substring(0, 11);

                                    //重新调用商品详细
                                    apiname = "360buy.ware.get";
                                    // Fetches the full ware; its description is checked for
                                    // posters before the JSON is parsed.
                                    parameter = "{\"fields\":\"\",\"ware_id\":\""+ wareid +"\"}";
                                    url = api.GetUrlApi2(apiname, parameter);

                                    msg = string.Empty;
                                    api.invokeApi(url, ref msg, true);


                                    Match descMath = DescPattern.Match(msg);
                                    if (descMath.Success)
                                    {
                                        string desc = descMath.Groups[1].Value;
                                        // The description text is cut out of msg before the parse
                                        // below, while desc still holds it for the poster check.
                                        if (desc.Length > 0)
                                            msg = msg.Replace(desc, "");

                                        // A description containing PosterActive earns an SPOST tag
                                        // on the style, then its poster images are checked.
                                        if (desc.Contains("PosterActive"))
                                        {
                                            UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, waresty, "SPOST");
                                            // Each >n< is joined to >< before matching.
                                            Match PosterMath = PosterPattern.Match(desc.Replace(">n<", "><"));
                                            //图片数量与模板文件数量不符
                                            if (PosterMath.Success)
                                            {
                                                //图片集合，模板数量
                                                bool seterr = false;
                                                string dirname = "\\\\photoserver.example\\productphoto\\" + waresty;
                                                string seach = "SEAL0?0_0720_0549.jpg";
                                                // Counts the image files named SEAL0?0_0720_0549.jpg
                                                // in the style's folder on the photo share; a
                                                // missing folder counts as zero.
                                                string[] imagelist = System.IO.Directory.Exists(dirname) ? System.IO.Directory.GetFiles(dirname, seach) : new string[0];
                                                int imagesum = imagelist.Length;

                                                //Poster_图片集合数量
                                                int Postercount = 0;
                                                // Posters must appear numbered 0, 1, 2 and so on, in
                                                // order, each with a src starting with http; a gap,
                                                // a repeat or any other src stops the walk and flags
                                                // an error. Poster_0 followed by Poster_2 fails at
                                                // the second match.
                                                while (PosterMath.Success)
                                                {
                                                    int post = int.Parse(PosterMath.Groups[1].Value);
                                                    if (Postercount == post)
                                                    {
                                                        string Posterimage = PosterMath.Groups[2].Value;

                                                        if (!Posterimage.StartsWith("http"))
                                                        {
                                                            seterr = true;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            Postercount++;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        seterr = true;
                                                        break;
                                                    }
                                                    PosterMath = PosterMath.NextMatch();
                                                }

                                                // More image files than valid posters also counts as
                                                // missing: 3 files with posters 0 and 1 gives 3 > 2.
                                                // Any error sends one mail for the style.
                                                if (imagesum > Postercount)
                                                    seterr = true;

                                                if (seterr)
                                                {
                                                    var cc = string.Format("{0}缺失POSTER图", waresty);
                                                    SendMail("京东 " + cc, cc);
                                                }
                                            }
                                        }
                                    }

                                    // The SKUs are read from ware_get_response in the trimmed msg.
                                    jobj = (JObject)JObject.Parse(msg)["ware_get_response"];

                                    code = Tools.Instance.Analysis(jobj["code"].ToString());
                                    if (code == "0")
                                    {
                                        JArray skus = (JArray)jobj["ware"]["skus"];

                                        for (int j = 0; j < skus.Count; j++)
                                        {
                                            //商品ID
                                            string idesc = Tools.Instance.Analysis(skus[j]["sku_id"].ToString());
                                            //外部SKU
                                            string sku = Tools.Instance.Analysis((string)skus[j]["outer_id"]);

                                            string spsu = Tools.Instance.Analysis((string)skus[j]["jd_price"]);

                                            // stock_num must parse as an Int32.
                                            int stock_num = System.Convert.ToInt32(skus[j]["stock_num"].ToString());

                                            // An outer_id under 15 characters cannot be mapped;
                                            // its mall SKU id is listed once for the mail asking
                                            // for an external SKU.
                                            if (sku.Length < 15)
                                            {
                                                if (!curstyle.Contains(idesc))
                                                {
                                                    strMessage.AppendLine("商品编号:" + wareid + "  京东SKU:" + idesc + "</br>");
                                                    curstyle.Add(idesc);
                                                }
                                            }
                                            else
                                            {
                                                //商品编号
                                                string spsty = sku.Substring(0, 15);
                                                // The first 15 characters of outer_id drive the
                                                // dedupe: once a prefix is handled, later SKUs
                                                // sharing it are ignored for the rest of the run,
                                                // even under other wares.
                                                if (!CHList.Contains(spsty))
                                                {
                                                    CHList.Add(spsty);

                                                    // For the first SKU of each prefix, stock and both
                                                    // link calls use the full outer_id, while the tag
                                                    // and the price use the 15-character prefix.
                                                    UnionMallBll.UMOnSaleBLL.Instance.SaveOnSaleInvy(_360BUYSetting.UNION_MALL_CHANNEL, sku, stock_num, "");
                                                    UnionMallBll.UMProductBLL.Instance.GetSku(_360BUYSetting.UNION_MALL_ID, sku,
                                                        idesc, "0");
                                                    UnionMallBll.UMProductBLL.Instance.SaveStyleOutID(_360BUYSetting.UNION_MALL_ID, wareid, sku, idesc);

                                                    UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, spsty, "SLTAG");

                                                    //设置价格
                                                    //360BUY促销价
                                                    KeyValuePair<string, string> kv = PromoPriceList.Find(p => p.Key == idesc);
                                                    // Price order: a cached promotion price, else one
                                                    // fetched by GetPromotionPrice, else the ware's
                                                    // jd_price.
                                                    if (kv.Key != null)
                                                        UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(_360BUYSetting.UNION_MALL_ID, spsty, kv.Value, "", DateTime.Now.ToString());
                                                    else
                                                    {
                                                        // Filling the cache here also saves requests for
                                                        // other SKUs in the same promotions later in the
                                                        // run.
                                                        GetPromotionPrice(idesc);
                                                        kv = PromoPriceList.Find(p => p.Key == idesc);
                                                        if (kv.Key != null)
                                                            UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(_360BUYSetting.UNION_MALL_ID, spsty, kv.Value, "", DateTime.Now.ToString());
                                                        else
                                                            //360BUY公卖价
                                                            UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(_360BUYSetting.UNION_MALL_ID, spsty, spsu, "", DateTime.Now.ToString());
                                                    }
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        Log("商品编号:" + wareid + ",查询商品详细信息失败", "F");
                                        IsSuccess = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Log("360Buy商品上架的商品信息第" + i + "页获取失败", "F");
                            IsSuccess = false;
                        }
                    }
                }
            }
            else
            {
                Log("360Buy商品上架的商品信息获取失败", "F");
                IsSuccess = false;
            }

         

            //Checking
            string wqwwq = UnionMallBll.UMOnSaleBLL.Instance.UN_GetinvyTimers("Y");
            // Clean-up also needs UN_GetinvyTimers("Y") to return "1"; any other value counts as
            // failure and leaves the tags unchanged.
            if (wqwwq != "1")
                IsSuccess = false;

            //影响标识Tag
            if (IsSuccess)
            {
                // With a complete listing, SLTAG tags whose id is not in CHList become candidates
                // for removal.
                DataTable tagDT = UnionMallBll.UMOnSaleBLL.Instance.SelectTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, "", "SLTAG");
                if (tagDT != null)
                {
                    foreach (DataRow tagdr in tagDT.Rows)
                    {
                        string id = tagdr[0].ToString();
                        if (!CHList.Contains(id))
                        {
                            // id needs at least 11 characters; its first 11 form the style passed
                            // through the same filter GetVenderEvent uses.
                            string tagnew = id.Substring(0, 11);
                            if (!GenderList1.Contains(tagnew))
                            {
                                if (!GenderList2.Contains(tagnew))
                                {
                                    bool skip = true;
                                    ProductDS.StyleAttributeDataTable st = ProductManager.Instance1.GetStyleAttribute(tagnew, "CN");
                                    if (st.Count > 0)
                                    {
                                        if (st[0].Brand == "KID")
                                        {
                                            skip = false;
                                            GenderList2.Add(tagnew);
                                        }
                                        else if (st[0].Gender != "Women")
                                        {
                                            skip = false;
                                            GenderList2.Add(tagnew);
                                        }
                                    }
                                    if (skip)
                                    {
                                        GenderList1.Add(tagnew);
                                        continue;
                                    }
                                }

                                // Each mall SKU row linked to the tag is checked against the open
                                // API; one SKU still present keeps the tag.
                                DataTable SkunInvyDT = UnionMallBll.UMProductBLL.Instance.GetSku(_360BUYSetting.UNION_MALL_ID, id);
                                if (SkunInvyDT.Rows.Count > 0)
                                {
                                    bool IsReset = true;
                                    foreach (DataRow dr in SkunInvyDT.Rows)
                                    {
                                        string ukusku = dr["ukusku"].ToString().Trim();

                                        // Rows whose ukusku is empty or contains del are not
                                        // queried.
                                        if (ukusku.Contains("del") || ukusku == "")
                                            continue;

                                        apiname = "360buy.ware.sku.get";
                                        fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                        parameter = "{\"fields\":\"" + fields + "\",\"sku_id\":\"" + ukusku + "\"}";

                                        url = api.GetUrlApi2(apiname, parameter);

                                        msg = string.Empty;
                                        api.invokeApi(url, ref msg, true);

                                        jobj = (JObject)JObject.Parse(msg)["ware_sku_get_response"];

                                        code = Tools.Instance.Analysis(jobj["code"].ToString());
                                        if (code == "0")
                                        {
                                            if (string.IsNullOrEmpty(Tools.Instance.Analysis(jobj["sku"].ToString())))
                                            {
                                                // When the mall returns no sku and the row's ukunum
                                                // is "0", GetSku is called with flag "1",
                                                // SaveStyleOutID is called with an empty ware id,
                                                // and the next row is checked.
                                                if (dr["ukunum"].ToString().Trim() == "0")
                                                {
                                                    UnionMallBll.UMProductBLL.Instance.GetSku(_360BUYSetting.UNION_MALL_ID, id, ukusku, "1");
                                                    UnionMallBll.UMProductBLL.Instance.SaveStyleOutID(_360BUYSetting.UNION_MALL_ID, "", id, ukusku);
                                                }
                                            }
                                            else
                                            {
                                                // The SKU still exists: when the row's ukunum is
                                                // "1", GetSku is called with the API's outer_id, sku
                                                // id and flag "0", and the ware link is saved again
                                                // either way.
                                                JObject sku = (JObject)jobj["sku"];
                                                string jdid = Tools.Instance.Analysis(sku["sku_id"].ToString());
                                                string stwew = Tools.Instance.Analysis((string)sku["outer_id"]);

                                                if (dr["ukunum"].ToString().Trim() == "1")
                                                UnionMallBll.UMProductBLL.Instance.GetSku(_360BUYSetting.UNION_MALL_ID, stwew, jdid, "0");
                                                UnionMallBll.UMProductBLL.Instance.SaveStyleOutID(_360BUYSetting.UNION_MALL_ID, sku["ware_id"].ToString(), stwew, ukusku);
                                                // Adding id to CHList keeps the SKU from being
                                                // treated as missing anywhere later in this pass.
                                                CHList.Add(id);
                                                IsReset = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // An API error clears IsReset, so the tag stays, but
                                            // the remaining rows are still queried.
                                            IsReset = false;
                                        }
                                    }
                                    // Still true only when no row found its SKU on the mall and no
                                    // request failed, including when every row was skipped; then
                                    // the SLTAG tag and the SKU's price record are removed.
                                    if (IsReset)
                                    {
                                        //以下商品的SKU设置为缺量
                                        UnionMallBll.UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(_360BUYSetting.UNION_MALL_CHANNEL, id, "SLTAG");
                                        UnionMallBll.UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(_360BUYSetting.UNION_MALL_ID, id, "", DateTime.Now.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //有SKU需要处理
            if (strMessage.Length > 0)
            {
                // Sent once with every mall SKU id that lacks a 15-character outer id, whether or
                // not the clean-up ran.
                SendMail("京东 以下商品需要填写外部SKU", strMessage.ToString());
            }
        }


        #endregion
    }

   
}
