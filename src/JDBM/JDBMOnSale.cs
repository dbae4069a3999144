/*
 * Downloads the JD on-sale catalogue for this channel and syncs it into the local on-sale stock,
 * price and tag tables. The entry point clears the channel's on-sale stock first. It then collects
 * promotion prices into a shared list, pages through the listed wares and fetches each ware's
 * SKUs, and finally runs the channel check. Each SKU with a long enough outer id saves stock, a
 * SKU mapping, an SLTAG tag and a price, preferring a promotion price over the JD price; SKUs with
 * shorter outer ids are collected and mailed. When every call succeeded, tagged styles not seen in
 * this run are rechecked SKU by SKU and lose their tag and price if none is found on the platform.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.JDBM
{
    /// <summary>
    /// Implements the on-sale sync for the JDBM channel; all state that spans calls lives in the
    /// two regexes and PromoPriceList declared below the methods.
    /// </summary>
    public class JDBMOnSale : Handler, ISyncOnSale
    {
        #region 抽象方法

        /// <summary>
        /// 下载在售的商品
        /// </summary>
        public void DownLoad()
        {
            // All the work runs synchronously inside GetOnSaleSkuList; nothing is returned, and
            // results go to the business layer, the log and mail.
            GetOnSaleSkuList();
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 获取销售商品列表
        /// </summary>
        private void GetOnSaleSkuList()
        {
            // PromoPriceList is an instance field that keeps the first price found for each SKU,
            // so it is reset here; otherwise prices from an earlier run on the same instance would
            // win over fresh ones.
            PromoPriceList = new List<KeyValuePair<string, string>>();
            Log("JDBM在售商品列表获取开始");
            // The channel's on-sale stock is cleared before the download and checked after it, so
            // GetOnSale must run between these two calls.
            UMOnSaleBLL.Instance.ClearOnSaleInvy(JDBMSetting.UNION_MALL_CHANNEL);
            GetOnSale();
            UMOnSaleBLL.Instance.CheckOnSaleInvy(JDBMSetting.UNION_MALL_CHANNEL);
            Log("JDBM在售商品列表获取结束");
        }

        private void GetOnSale()
        {
            // Cleared on any failed page, ware detail or timer check, which stops the removal pass
            // further down from running on a partial listing.
            bool isSyn = true;
            StringBuilder noSKU = new StringBuilder();
            // StyleOutidlist holds the 15-character outer-SKU prefixes saved in this run, and the
            // removal pass later skips these; SKUOutidlist holds JD SKU ids already reported for a
            // short outer id, so each is mailed once.
            List<string> StyleOutidlist = new List<string>();
            List<string> SKUOutidlist = new List<string>();
            
            // 获取促销价格
            GetPrmotionPrice("1", true);

            // 取上架商品列表
            string method = "360buy.ware.listing.get";
            string data_page = "1";
            string page_size = "100";
            string fields = string.Empty;
            string bizdata = "{\"cid\":\"\",\"end_modified\":\"\",\"page\":\"" + data_page + "\",\"page_size\":\"" + page_size + "\",\"start_modified\":\"\"}";

            JDBMAPI jdbm = new JDBMAPI();
            var url = jdbm.GetUrlApi2(method, bizdata);

            string strresult = string.Empty;
            jdbm.invokeApi(url, ref strresult, true);
            // This first request is used only for its total; page 1 is requested again when the
            // loop starts at n = 1.
            JObject http_resultsST = (JObject)JObject.Parse(strresult)["ware_listing_get_response"];

            int ztotal = 1;
            string mess;
            if (Tools.Instance.Analysis(http_resultsST["code"].ToString()) == "0")
            {
                // An empty or zero total lists nothing but leaves isSyn true, so the removal pass
                // still runs with an empty StyleOutidlist and rechecks every tagged style.
                if (Tools.Instance.Analysis(http_resultsST["total"].ToString()) != string.Empty && http_resultsST["total"].ToString() != "0")
                {
                    // Page count is total / 100 + 1. For example, a total of 250 gives 2 + 1 = 3
                    // pages, while a total of exactly 300 gives 4, so one page past the last full
                    // one is requested.
                    ztotal = int.Parse(Tools.Instance.Analysis(http_resultsST["total"].ToString())) / 100 + 1;
                    for (int n = 1; n <= ztotal; n++)
                    {
                        method = "360buy.ware.listing.get";
                        bizdata = "{\"cid\":\"\",\"end_modified\":\"\",\"page\":\"" + n + "\",\"page_size\":\"" + page_size + "\",\"start_modified\":\"\"}";

                        url = jdbm.GetUrlApi2(method, bizdata);

                        strresult = string.Empty;
                        jdbm.invokeApi(url, ref strresult, true);
                        http_resultsST = (JObject)JObject.Parse(strresult)["ware_listing_get_response"];

                        if (Tools.Instance.Analysis(http_resultsST["code"].ToString()) == "0")
                        {
                            if (Tools.Instance.Analysis(http_resultsST["total"].ToString()) != string.Empty && http_resultsST["total"].ToString() != "0")
                            {
                                JArray Wlist1 = (JArray)http_resultsST["ware_infos"];
                                for (int j = 0; j < Wlist1.Count; j++)
                                {
                                    string wareid = Tools.Instance.Analysis(Wlist1[j]["ware_id"].ToString());
                                    string stylecode = Tools.Instance.Analysis((string)Wlist1[j]["item_num"]);
                                    // Wares whose item number is shorter than 11 characters are
                                    // skipped before their detail call, so their SKUs are neither
                                    // saved nor reported in the missing-SKU mail.
                                    if (stylecode.Length < 11) continue;
                                    stylecode = stylecode.Substring(0, 11);
                                    method = "360buy.ware.get";
                                    bizdata = "{\"fields\":\"\",\"ware_id\":\"" + wareid + "\"}";

                                    url = jdbm.GetUrlApi2(method, bizdata);

                                    strresult = string.Empty;
                                    jdbm.invokeApi(url, ref strresult, true);
                                    // DescPattern is matched against the raw response text, not
                                    // the parsed JSON; the lazy group stops at the first quote
                                    // followed by a comma.
                                    var descMatch = DescPattern.Match(strresult);
                                    if (descMatch.Success)
                                    {
                                        var descHtml = descMatch.Groups[1].Value;
                                        // Every occurrence of the description text is removed from
                                        // the response string, so the JSON parse at the ware
                                        // detail step never sees it.
                                        if (descHtml.Length > 0) strresult = strresult.Replace(descHtml, "");
                                        if (descHtml.Contains("PosterActive"))
                                        {
                                            // Any description containing the marker tags the style
                                            // SPOST, whether or not the poster check below passes.
                                            UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDBMSetting.UNION_MALL_CHANNEL, stylecode, "SPOST");
                                            // PosterPattern has no spaces in its tags, so it only
                                            // matches markup written without them; the ">n<" pairs
                                            // are collapsed to "><" before matching.
                                            var match = PosterPattern.Match(descHtml.Replace(">n<", "><"));
                                            if (match.Success)
                                            {
                                                var isError = false;
                                                var imgFolder = @"\\fileserver.example\productphoto\" + stylecode;
                                                var searchPattern = "SEAL0?0_0720_0549.jpg";
                                                // The ? matches exactly one character.
                                                // A missing style folder counts as no image files.
                                                var imgFiles = Directory.Exists(imgFolder) ? Directory.GetFiles(imgFolder, searchPattern) : new string[0];
                                                // The number of matching image files in the style's
                                                // folder is the count the posters in the description
                                                // must cover.
                                                var imgCount = imgFiles.Length;
                                                int k = 0;
                                                // k counts posters that appear in order Poster_0,
                                                // Poster_1, ... with an http source. For example,
                                                // Poster_0 then Poster_2 stops with k = 1 and flags
                                                // an error, and a source not starting with http also
                                                // stops and flags one.
                                                for (; match.Success; match = match.NextMatch())
                                                {
                                                    // The group is a single digit, so poster numbers run
                                                    // from 0 to 9.
                                                    int num = int.Parse(match.Groups[1].Value);
                                                    if (k == num)
                                                    {
                                                        var src = match.Groups[2].Value;
                                                        if (!src.StartsWith("http"))
                                                        {
                                                            isError = true;
                                                            break;
                                                        }
                                                        k++;
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        break;
                                                    }
                                                }
                                                // Even when every poster is well formed, the check
                                                // fails if the folder holds more images than
                                                // posters. For example, 3 files but only Poster_0
                                                // and Poster_1 gives 3 > 2, and a mail is sent.
                                                if (imgCount > k) isError = true;
                                                if (isError)
                                                {
                                                    var title = string.Format("{0}缺失POSTER图", stylecode);
                                                    SendMail("JDBM " + title, title);
                                                }
                                            }
                                        }
                                    }
                                    // The ware's SKUs are read from the cleaned response; a
                                    // non-zero code logs the ware id and blocks the removal pass.
                                    JObject http_resultsST1 = (JObject)JObject.Parse(strresult)["ware_get_response"];
                                    if (Tools.Instance.Analysis(http_resultsST1["code"].ToString()) == "0")
                                    {
                                        JArray Slist = (JArray)http_resultsST1["ware"]["skus"];
                                        for (int w = 0; w < Slist.Count; w++)
                                        {

                                            string newskuid = Tools.Instance.Analysis(Slist[w]["sku_id"].ToString());
                                            string newoutersku = Tools.Instance.Analysis((string)Slist[w]["outer_id"]);
                                            string jdprice = Tools.Instance.Analysis((string)Slist[w]["jd_price"]);
                                            // The stock count is converted directly, so a
                                            // stock_num that is not an integer throws and ends the
                                            // whole download.
                                            int stocknum = System.Convert.ToInt32(Slist[w]["stock_num"].ToString());
                                            // Outer ids shorter than 15 characters cannot yield a
                                            // product SKU; the JD SKU id is queued for the
                                            // missing-SKU mail instead.
                                            if (newoutersku.Length < 15)
                                            {
                                                if (!SKUOutidlist.Contains(newskuid))
                                                {
                                                    noSKU.AppendLine("商品编号:" + wareid + "  京东SKU:" + newskuid + "</br>");
                                                    SKUOutidlist.Add(newskuid);
                                                }
                                            }
                                            else
                                            {
                                                string ProductSKU = newoutersku.Substring(0, 15);
                                                // Only the first SKU seen for each 15-character
                                                // prefix is saved in a run; later SKUs sharing the
                                                // prefix, on this ware or another, are skipped along
                                                // with their stock.
                                                if (!StyleOutidlist.Contains(ProductSKU))
                                                {
                                                    StyleOutidlist.Add(ProductSKU);
                                                    UMOnSaleBLL.Instance.SaveOnSaleInvy(JDBMSetting.UNION_MALL_CHANNEL, newoutersku, stocknum, "");
                                                    UMProductBLL.Instance.GetSku(JDBMSetting.UNION_MALL_ID, newoutersku, newskuid, "0");
                                                    UMProductBLL.Instance.SaveStyleOutID(JDBMSetting.UNION_MALL_ID, wareid, newoutersku, newskuid);

                                                    UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDBMSetting.UNION_MALL_CHANNEL, ProductSKU, "SLTAG");
                                                    // KeyValuePair is a struct, so Find returns one with
                                                    // a null Key when no promotion price exists for this
                                                    // SKU id.
                                                    KeyValuePair<string, string> promPrice = PromoPriceList.Find(p => p.Key == newskuid);
                                                    if (promPrice.Key != null)
                                                        UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDBMSetting.UNION_MALL_ID, ProductSKU, promPrice.Value, "", DateTime.Now.ToString());
                                                    else
                                                    {
                                                        promPrice = PromoPriceList.Find(p => p.Key == newskuid);
                                                        if (promPrice.Key != null)
                                                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDBMSetting.UNION_MALL_ID, ProductSKU, promPrice.Value, "", DateTime.Now.ToString());
                                                        else
                                                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDBMSetting.UNION_MALL_ID, ProductSKU, jdprice, "", DateTime.Now.ToString());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Log("商品编号:" + wareid + ",查询商品详细信息失败", "F");
                                        isSyn = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Log("JDBM商品上架的商品信息第" + n + "页获取失败", "F");
                            isSyn = false;
                        }
                    }
                }
            }
            else
            {
                Log("JDBM商品上架的商品信息获取失败", "F");
                isSyn = false;
            }
            // The timer check must return "1" for the removal pass to run; any other value has the
            // same effect as a failed request.
            mess = UMOnSaleBLL.Instance.UN_GetinvyTimers("S");
            if (mess != "1") isSyn = false;
            if (isSyn)
            {
                // Every style currently carrying the SLTAG tag on this channel is a candidate for
                // removal unless it was saved in this run.
                DataTable SkuTable = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(JDBMSetting.UNION_MALL_CHANNEL, "", "SLTAG");
                if (SkuTable != null)
                {
                    foreach (DataRow row in SkuTable.Rows)
                    {
                        string stylecode = row[0].ToString();
                        if (!StyleOutidlist.Contains(stylecode))
                        {
                            string productstylecode = stylecode.Substring(0, 11);
                            // GetSku with only a style code returns the stored SKU rows for it; an
                            // empty table leaves the style's tag untouched.
                            DataTable skutab = UMProductBLL.Instance.GetSku(JDBMSetting.UNION_MALL_ID, stylecode);
                            if (skutab.Rows.Count > 0)
                            {
                                // Stays true only if no stored SKU is found on the platform and no
                                // lookup fails; any failed lookup keeps the style tagged.
                                bool errorflag = true;
                                foreach (DataRow dr in skutab.Rows)
                                {
                                    string SKU = dr["ukusku"].ToString().Trim();
                                    // SKU values containing "del" or left blank are not queried. A
                                    // style whose rows are all like this keeps errorflag true and
                                    // is removed.
                                    if (SKU.Contains("del") || SKU == "") continue;
                                    else
                                    {
                                        method = "360buy.ware.sku.get";
                                        fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                        bizdata = "{\"fields\":\"" + fields + "\",\"sku_id\":\"" + SKU + "\"}";
                                        url = jdbm.GetUrlApi2(method, bizdata);
                                        strresult = string.Empty;
                                        jdbm.invokeApi(url, ref strresult, true);
                                        http_resultsST = (JObject)JObject.Parse(strresult)["ware_sku_get_response"];
                                        if (Tools.Instance.Analysis(http_resultsST["code"].ToString()) == "0")
                                        {
                                            // A success code with an empty sku field means the
                                            // platform no longer has this SKU.
                                            if (string.IsNullOrEmpty(Tools.Instance.Analysis(http_resultsST["sku"].ToString())))
                                            {
                                                // Only rows with ukunum "0" are passed to GetSku
                                                // with "1" and get their ware id saved as empty;
                                                // rows with "1" are left as they are.
                                                if (dr["ukunum"].ToString().Trim() == "0")
                                                {
                                                    UMProductBLL.Instance.GetSku(JDBMSetting.UNION_MALL_ID, stylecode, SKU, "1");
                                                    UMProductBLL.Instance.SaveStyleOutID(JDBMSetting.UNION_MALL_ID, "", stylecode, SKU);
                                                }
                                            }
                                            else
                                            {
                                                JObject sku = (JObject)http_resultsST["sku"];
                                                string skuid = Tools.Instance.Analysis(sku["sku_id"].ToString());
                                                string outerid = Tools.Instance.Analysis((string)sku["outer_id"]);
                                                // A found SKU on a row with ukunum "1" is passed
                                                // back to GetSku with "0", and its mapping is saved
                                                // with the platform's ware id.
                                                if (dr["ukunum"].ToString().Trim() == "1") UMProductBLL.Instance.GetSku(JDBMSetting.UNION_MALL_ID, outerid, skuid, "0");
                                                UMProductBLL.Instance.SaveStyleOutID(JDBMSetting.UNION_MALL_ID, sku["ware_id"].ToString(), outerid, SKU);
                                                // Adding the style here makes any later row with the
                                                // same code in SkuTable skip the check; the break
                                                // ends the per-SKU loop at the first SKU found.
                                                StyleOutidlist.Add(stylecode);
                                                errorflag = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            errorflag = false;
                                        }
                                    }
                                }
                                // For example, a style with two stored SKUs that both come back
                                // empty is untagged and its on-sale price removed, while one found
                                // SKU or one failed call keeps both.
                                if (errorflag)
                                {
                                    UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(JDBMSetting.UNION_MALL_CHANNEL, stylecode, "SLTAG");
                                    UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(JDBMSetting.UNION_MALL_ID, stylecode, "", DateTime.Now.ToString());
                                }
                            }
                        }
                    }
                }
            }
            // The missing-SKU mail is sent even when isSyn is false, listing each JD SKU once.
            if (noSKU.Length > 0)
            {
                SendMail("JDBM 以下商品需要填写外部SKU", noSKU.ToString());
            }
        }

        /// <summary>
        /// PosterPattern captures the poster number and image source from whitespace-free
        /// description markup; DescPattern captures the ware description from the raw detail
        /// response.
        /// </summary>
        Regex PosterPattern = new Regex("<divclass=\"Poster_(\\d)\"><imgalt=\"\"src=\"(.*?)\"/></div>");
        Regex DescPattern = new Regex("\"desc\":\"(.*?)\",");
        /// <summary>
        /// Maps a JD SKU id to its promotion price as text. The first price added for a SKU is
        /// kept, and later promotions for the same SKU are ignored.
        /// </summary>
        List<KeyValuePair<string, string>> PromoPriceList = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// 获取促销价格
        /// </summary>
        /// <param name="Page"></param>
        /// <param name="isRecursion"></param>
        private void GetPrmotionPrice(string Page, bool isRecursion)
        {
            // Lists promotions 10 per page and loads each one's SKU prices; a non-zero code
            // returns without logging and without affecting isSyn.
            string method = "jingdong.seller.promotion.list";
            string page_size = "10";
            string fields = string.Empty;
            string bizdata = "{\"type\":\"1\",\"status\":\"5\",\"page\":\"" + Page + "\",\"size\":\"" + page_size + "\"}";

            JDBMAPI jdbm = new JDBMAPI();
            var url = jdbm.GetUrlApi2(method, bizdata);

            string strresult = string.Empty;
            jdbm.invokeApi(url, ref strresult, true);
            JObject http_resultsST = (JObject)JObject.Parse(strresult)["jingdong_seller_promotion_list_responce"];

            if (Tools.Instance.Analysis(http_resultsST["code"].ToString()) == "0")
            {
                string total_count = Tools.Instance.Analysis(http_resultsST["total_count"].ToString());
                // Total pages is the ceiling of total_count / 10. For example, 23 gives 2, then 20
                // < 23 raises it to 3, while exactly 20 stays at 2.
                int try_count = System.Convert.ToInt32(total_count) / 10;
                string totalpages = try_count.ToString();
                if (try_count * 10 < System.Convert.ToInt32(total_count))
                    totalpages = (try_count + 1).ToString();
                JArray Llist = (JArray)http_resultsST["promotion_v_o_s"];
                for (int j = 0; j < Llist.Count; j++)
                {
                    string promoid = Tools.Instance.Analysis(Llist[j]["promo_id"].ToString());
                    // Each promotion on this page has all of its SKU pages read before the next
                    // promotion is taken.
                    GetPriceByWareid(promoid, "1", true);
                }
                // Only the first call, made with isRecursion true, walks pages 2 to N, and those
                // calls pass false, so the recursion is never more than one level deep.
                if (isRecursion && System.Convert.ToInt32(totalpages) >= 2)
                {
                    for (int i = 2; i <= System.Convert.ToInt32(totalpages); i++)
                    {
                        GetPrmotionPrice(i.ToString(), false);
                    }
                }
            }
        }

        /// <summary>
        /// 获取指定促销的SKU促销价
        /// </summary>
        /// <param name="promid"></param>
        /// <param name="Page"></param>
        /// <param name="isRecursion"></param>
        private void GetPriceByWareid(string promid, string Page, bool isRecursion)
        {
            // Reads one promotion's SKU prices 10 per page into PromoPriceList, using the same
            // paging scheme as the promotion list.
            string method = "jingdong.seller.promotion.sku.list";
            string page_size = "10";
            string fields = string.Empty;
            string bizdata = "{\"promo_id\":\"" + promid + "\",\"page\":\"" + Page + "\",\"size\":\"" + page_size + "\"}";

            JDBMAPI jdbm = new JDBMAPI();
            var url = jdbm.GetUrlApi2(method, bizdata);

            string strresult = string.Empty;
            jdbm.invokeApi(url, ref strresult, true);
            JObject http_resultsST = (JObject)JObject.Parse(strresult)["jingdong_seller_promotion_sku_list_responce"];

            if (Tools.Instance.Analysis(http_resultsST["code"].ToString()) == "0")
            {
                string total_count = Tools.Instance.Analysis(http_resultsST["total_count"].ToString());
                int try_count = System.Convert.ToInt32(total_count) / 10;
                string totalpages = try_count.ToString();
                if (try_count * 10 < System.Convert.ToInt32(total_count))
                    totalpages = (try_count + 1).ToString();
                JArray Llist = (JArray)http_resultsST["promo_sku_v_o_s"];
                for (int j = 0; j < Llist.Count; j++)
                {
                    string newskuid = Tools.Instance.Analysis(Llist[j]["sku_id"].ToString());
                    string newama = Tools.Instance.Analysis(Llist[j]["promo_price"].ToString());
                    // Only the exact text "0.0" counts as no price; the SKU is then skipped and a
                    // later promotion may still supply one.
                    if (newama == "0.0") continue;
                    
                    // The Key == null test means an already-priced SKU keeps its first promotion
                    // price, so promotion order decides which price wins.
                    if (PromoPriceList.Find(p => p.Key == newskuid).Key == null && newama != "0.0")
                        PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, newama));
                }
                // Pages 2 to N of this promotion are fetched with isRecursion false, so each page
                // is read once.
                if (isRecursion && System.Convert.ToInt32(totalpages) >= 2)
                {
                    for (int i = 2; i <= System.Convert.ToInt32(totalpages); i++)
                    {
                        GetPriceByWareid(promid, i.ToString(), false);
                    }
                }
            }
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="Message"></param>
        public void SendMail(string Title, string Message)
        {
            // The body is HTML built from the title, the message, and the Windows user and machine
            // name that ran the sync; Message is inserted as is, so callers pass their own </br>
            // breaks.
            StringBuilder strbody = new StringBuilder();
            strbody.AppendLine("<span>" + Title + ":");
            strbody.AppendLine("" + "</br>");
            strbody.AppendLine("出错信息:");
            strbody.AppendLine("" + "</br>");
            strbody.AppendLine(Message);
            strbody.AppendLine("" + "</br>");
            strbody.AppendLine("操作人:" + Environment.UserName);
            strbody.AppendLine("" + "</br>");
            strbody.AppendLine("操作机号:" + Environment.MachineName);
            strbody.AppendLine("" + "</br>");
            strbody.AppendLine("</span>");
            // Recipients come from three GetEmailRole lookups for this mall, keyed "F", "T" and
            // "C".
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(JDBMSetting.UNION_MALL_ID, "C"), Title, strbody.ToString());
        }

        #endregion
    }
}
