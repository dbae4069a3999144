/*
 * Copies on-sale product data from a marketplace API into the local business-layer stores for one
 * channel. DownLoad runs one path: it lists product categories, pages through the wares in each,
 * fetches each ware's SKUs into a DataTable and saves every row with a fresh GUID.
 * GetOnSaleSkuList runs the other path. It clears channel inventory, loads promotion prices into
 * PromoPriceList, and walks the ware listing page by page. For each ware it checks poster images
 * and saves inventory, SKU mapping, tags and a price per 15-character color code. It then
 * reconciles styles still tagged on the channel but not seen in this run, and emails the errors it
 * gathered. PromoPriceList is shared state and must be filled before GetOnSale assigns prices,
 * which is why GetOnSale loads promotions first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Windows.Forms;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

using System.Web;
using System.Xml.Serialization;
using System.Web.Script.Serialization;

namespace UnionMallSync.JDFLASH
{
    /// <summary>
    /// Upload, GetOnSaleInvy, both GetRate overloads, both GetLogisticsTrace overloads and
    /// DownloadInventory throw NotImplementedException, so a caller of these members gets an
    /// exception instead of a sync.
    /// </summary>
    public class JDFLASHOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Captures a single-digit poster index (group 1) and an img src (group 2). The pattern has
        /// no spaces in "divclass" or "imgalt", so it only matches markup written without them. An
        /// index of 10 or more never matches.
        /// </summary>
        private Regex PosterPattern = new Regex(@"<divclass=""Poster_(\d)""><imgalt=""""src=""(.*?)""/></div>");
        /// <summary>
        /// Captures the lazily matched text after "desc":" up to the first quote-comma sequence
        /// that follows, so the capture ends at the first "," inside the description.
        /// </summary>
        private Regex DescPattern = new Regex(@"""desc"":""(.*?)"",");
        /// <summary>
        /// Maps a marketplace SKU id to its promotion price text. GetPriceByWareid fills it and
        /// GetOnSale reads it. Only the first price added for a SKU is kept, and lookups are linear
        /// scans with Find.
        /// </summary>
        private List<KeyValuePair<string, string>> PromoPriceList = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Entry point for the VC path: GetOnsaleStyle passes straight to DownloadVCSku, so the
        /// ware-listing path in GetOnSale is not run from here.
        /// </summary>
        public void DownLoad()
        {
            GetOnsaleStyle();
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

        /// <summary>
        /// The order matters. PromoPriceList is replaced so prices from an earlier run are not
        /// reused, and channel inventory is cleared before GetOnSale writes fresh counts.
        /// CheckOnSaleInvy then runs over what GetOnSale saved.
        /// </summary>
        private void GetOnSaleSkuList()
        {
            PromoPriceList = new List<KeyValuePair<string, string>>();
            Log("JDFLASH在售商品列表获取开始");
            //清空库存
            UMOnSaleBLL.Instance.ClearOnSaleInvy(JDFLASHSetting.UNION_MALL_CHANNEL);
            GetOnSale();
            UMOnSaleBLL.Instance.CheckOnSaleInvy(JDFLASHSetting.UNION_MALL_CHANNEL);
            Log("JDFLASH在售商品列表获取结束");
        }

        #region 获取全部查询京东商品信息

        /// <summary>
        /// Walks the ware listing 100 wares per page and fetches each ware's detail. For each SKU
        /// it saves inventory, the SKU and ware ids, an SLTAG tag and a price per color code. If
        /// every page and the timer check succeed, it then looks again at tagged styles this run
        /// did not see, and finally emails SKUs that lack a usable outer id.
        /// </summary>
        private void GetOnSale()
        {
            // Any failed page, failed ware detail or timer check other than "1" sets this to
            // false, and the reconciliation pass below is then skipped, so tags and prices are not
            // removed on the basis of a partial listing.
            bool isSuccess = true;
            

            StringBuilder SbErrMsg = new StringBuilder();
            // Holds the 15-character color codes seen in this run. It serves two purposes: saving
            // only once per color, and exempting those styles from the removal pass.
            List<string> WareIDlist = new List<string>();
            // Keeps each SKU without a usable outer id to a single line in the summary email, even
            // if it appears on several wares.
            List<string> ErrorSKU = new List<string>();

            // Promotion prices must be loaded before the listing, because each SKU's price is
            // chosen from PromoPriceList as it is saved.
            GetPrmotionPrice("1", true);

            //调用获取商品信息的API
            string method = "360buy.ware.listing.get";
            string page = "1";
            string pagesize = "100";
            string fields = string.Empty;
            string strPara = @"{""cid"":"""",""end_modified"":"""",""page"":""" + page + @""",""page_size"":""" + pagesize + @""",""start_modified"":""""}";
            JDFLASHAPI dlx = new JDFLASHAPI();
            string Apiurl = dlx.GetUrlApi2(method, strPara);
            string result = string.Empty;
            // This first call only supplies the total. Its wares are not processed here, and the
            // loop below requests page 1 again.
            dlx.invokeApi(Apiurl, ref result, true);

            JObject jdata = (JObject)(JObject.Parse(result))["ware_listing_get_response"];
            int interger = 1;

            if (Tools.Instance.Analysis(jdata["code"].ToString()) == "0")
            {
                if (Tools.Instance.Analysis(jdata["total"].ToString()) != string.Empty && jdata["total"].ToString() != "0")
                {
                    // Page count is total / 100 + 1 in integer arithmetic; for example, a total of
                    // 250 gives 2 + 1 = 3 pages, numbered 1 to 3.
                    interger = (int.Parse(Tools.Instance.Analysis(jdata["total"].ToString())) / 100) + 1;

                    for (int i = 1; i <= interger; i++)
                    {
                        method = "360buy.ware.listing.get";
                        strPara = @"{""cid"":"""",""end_modified"":"""",""page"":""" + i + @""",""page_size"":""" + pagesize + @""",""start_modified"":""""}";
                        Apiurl = dlx.GetUrlApi2(method, strPara);
                        result = string.Empty;
                        dlx.invokeApi(Apiurl, ref result, true);

                        jdata = (JObject)(JObject.Parse(result))["ware_listing_get_response"];

                        if (Tools.Instance.Analysis(jdata["code"].ToString()) == "0")
                        {
                            // A page whose total reads empty or "0" is passed over without reading
                            // ware_infos.
                            if (Tools.Instance.Analysis(jdata["total"].ToString()) != string.Empty && jdata["total"].ToString() != "0")
                            {
                                JArray items = (JArray)(jdata["ware_infos"]);

                                for (int w = 0; w < items.Count; w++)
                                {
                                    #region  返回数据

                                    string warid = Tools.Instance.Analysis(items[w]["ware_id"].ToString());
                                    string styleid = Tools.Instance.Analysis((string)items[w]["item_num"]);

                                    // The style id is the first 11 characters of item_num. A
                                    // shorter item number skips the whole ware, including its
                                    // poster check and all of its SKUs.
                                    if (styleid.Length >= 11)
                                    {
                                        styleid = styleid.Substring(0, 11);
                                    }
                                    else
                                    {
                                        continue;
                                    }


                                   

                                        method = "360buy.ware.get";
                                        // The ware id is spliced into the JSON text as is; the @
                                        // in @warid is only C#'s verbatim identifier prefix and
                                        // refers to the same variable.
                                        strPara = @"{""fields"":"""",""ware_id"":""" + @warid + @"""}";
                                        Apiurl = dlx.GetUrlApi2(method, strPara);
                                        result = string.Empty;
                                        dlx.invokeApi(Apiurl, ref result, true);
                                        //检查POSTER图是否需要更换
                                        Match descMatch = DescPattern.Match(result);
                                        
                                        if (descMatch.Success)
                                        {
                                            // Once the description is captured, every occurrence
                                            // of it is cut out of result, so the JSON parse of
                                            // ware_get_response further down works on the response
                                            // without that text.
                                            string desc = descMatch.Groups[1].Value;
                                            if (desc.Length > 0)
                                                result = result.Replace(desc, "");
                                            
                                            // Only descriptions containing the PosterActive marker
                                            // get the SPOST tag and the poster check; other wares
                                            // go straight to SKU handling.
                                            if (desc.Contains("PosterActive"))
                                            {
                                                UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDFLASHSetting.UNION_MALL_CHANNEL, styleid, "SPOST");
                                                // Occurrences of ">n<" become "><" first, so tags
                                                // separated by that sequence sit next to each other
                                                // as PosterPattern requires.
                                                Match PosterMatch = PosterPattern.Match(desc.Replace(">n<","><"));

                                                if (PosterMatch.Success)
                                                {
                                                    // Set when the posters found do not form an unbroken
                                                    // 0, 1, 2 … run of http links, or when the local
                                                    // folder has more files than that run.
                                                    bool isFileNotEnough = false;
                                                    string path = @"\\fileserver.example\productphoto\" + styleid;
                                                    // Matches names where "?" stands for exactly one
                                                    // character between "SEAL0" and "0_0720_0549.jpg",
                                                    // so every local poster file of one numbering
                                                    // pattern is counted. A style without a local
                                                    // folder counts as having no files.
                                                    string searchPattern = "SEAL0?0_0720_0549.jpg";
                                                    string[] files = System.IO.Directory.Exists(path) ? System.IO.Directory.GetFiles(path, searchPattern) : new string[0];
                                                    int fileCount = files.Length;
                                                    int posterCount = 0;

                                                    // posterCount counts matches in order while each
                                                    // index equals the expected next number and its src
                                                    // starts with "http". For example, Poster_0 then
                                                    // Poster_2 stops at the second match, because 2 is
                                                    // not 1, and sets the flag.
                                                    while (PosterMatch.Success)
                                                    {
                                                        int index = int.Parse(PosterMatch.Groups[1].Value);
                                                        if (posterCount == index)
                                                        {
                                                            string url = PosterMatch.Groups[2].Value;
                                                            if (!url.StartsWith("http"))
                                                            {
                                                                isFileNotEnough = true;
                                                                break;
                                                            }
                                                            posterCount += 1;
                                                        }
                                                        else
                                                        {
                                                            isFileNotEnough = true;
                                                            break;
                                                        }
                                                        PosterMatch = PosterMatch.NextMatch();
                                                    }

                                                    // More local files than valid posters also raises
                                                    // the flag; for example, three local files against
                                                    // Poster_0 and Poster_1 gives 3 > 2. Fewer local
                                                    // files than posters does not.
                                                    if (fileCount > posterCount) isFileNotEnough = true;

                                                    if (isFileNotEnough)
                                                    {
                                                        string errorMessage = string.Format("{0}缺失POSTER图", styleid);
                                                        // One email goes out per affected ware right away,
                                                        // apart from the summary email sent at the end of
                                                        // GetOnSale.
                                                        SendMail("JDFLASH " + errorMessage, errorMessage);
                                                    }
                                                }
                                            }
                                        }

                                        // A ware whose detail has a nonzero code is logged and
                                        // marks the run unsuccessful, but the remaining wares are
                                        // still processed.
                                        JObject bTaginfo = (JObject)(JObject.Parse(result))["ware_get_response"];
                                        
                                        if (Tools.Instance.Analysis(bTaginfo["code"].ToString()) == "0")
                                        {
                                            JArray skus = (JArray)bTaginfo["ware"]["skus"];

                                            for (int x = 0; x < skus.Count; x++)
                                            {
                                                #region 返回的SKU数据

                                                string JDSKU = Tools.Instance.Analysis(skus[x]["sku_id"].ToString());
                                                string itemSKU = Tools.Instance.Analysis((string)skus[x]["outer_id"]);
                                                string skuprice = Tools.Instance.Analysis((string)skus[x]["jd_price"]);
                                                // stock_num goes through Convert.ToInt32, so a
                                                // non-numeric value throws here and ends the whole
                                                // run.
                                                int skuinvy = Convert.ToInt32(skus[x]["stock_num"].ToString());

                                                // The color code is the first 15 characters of
                                                // outer_id. A shorter or empty outer id puts the SKU
                                                // on the summary email instead of saving it.
                                                if (itemSKU.Length >= 15)
                                                {
                                                    string color = itemSKU.Substring(0, 15);

                                                    // Only the first SKU of each color code is saved:
                                                    // its inventory, SKU mapping, ware id, SLTAG tag and
                                                    // price. Later SKUs with the same 15-character
                                                    // prefix are passed over.
                                                    if (!WareIDlist.Contains(color))
                                                    {
                                                        WareIDlist.Add(color);

                                                        //skuinvy
                                                        UMOnSaleBLL.Instance.SaveOnSaleInvy(JDFLASHSetting.UNION_MALL_CHANNEL, itemSKU, skuinvy, "");

                                                        //惟一SKU编码保存
                                                        UMProductBLL.Instance.GetSku(JDFLASHSetting.UNION_MALL_ID, itemSKU, JDSKU, "0");

                                                        //记录JD的WareID
                                                        UMProductBLL.Instance.SaveStyleOutID(JDFLASHSetting.UNION_MALL_ID, warid, itemSKU, JDSKU);

                                                        UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDFLASHSetting.UNION_MALL_CHANNEL, color, "SLTAG");


                                                        //check if the sku has promotion
                                                        var promotionInfo = PromoPriceList.Find(p => p.Key == JDSKU);

                                                        if (promotionInfo.Key != null)
                                                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDFLASHSetting.UNION_MALL_ID, color, promotionInfo.Value, "", DateTime.Now.ToString());
                                                        else
                                                        {
                                                            promotionInfo = PromoPriceList.Find(p => p.Key == JDSKU);

                                                            if (promotionInfo.Key != null)
                                                                UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDFLASHSetting.UNION_MALL_ID, color, promotionInfo.Value, "", DateTime.Now.ToString());
                                                            else
                                                                UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDFLASHSetting.UNION_MALL_ID, color, skuprice, "", DateTime.Now.ToString());
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (!ErrorSKU.Contains(JDSKU))
                                                    {
                                                        SbErrMsg.AppendLine("商品编号:" + warid + "  京东SKU:" + JDSKU + "</br>");
                                                        ErrorSKU.Add(JDSKU);
                                                       
                                                    }
                                                }

                                                #endregion
                                            }
                                        }
                                        else
                                        {
                                            Log("商品编号:" + warid + ",查询商品详细信息失败", "F");
                                            isSuccess = false;
                                        }

                                    

                                    #endregion
                                }
                            }
                        }
                        else
                        {
                            Log("JDFLASH商品上架的商品信息第" + i + "页获取失败", "F");
                            isSuccess = false;
                        }
                    }
                }
            }
            else
            {
                Log("JDFLASH商品上架的商品信息获取失败", "F");
                isSuccess = false;
            }


            // Reconciliation also needs this check on "S" to return exactly "1"; any other reply
            // marks the run unsuccessful.
            string rel = UMOnSaleBLL.Instance.UN_GetinvyTimers("S");
            if (rel != "1") { isSuccess = false; }


            if (isSuccess)
            {

                //循环再判断一次
                DataTable dbTag = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(JDFLASHSetting.UNION_MALL_CHANNEL, "", "SLTAG");
                if (dbTag != null)
                {
                    foreach (DataRow dr in dbTag.Rows)
                    {
                        string style = dr[0].ToString();

                        if (!WareIDlist.Contains(style))
                        {
                            string warid = style.Substring(0, 11);

                            //查询SKU
                            DataTable dt = UMProductBLL.Instance.GetSku(JDFLASHSetting.UNION_MALL_ID, style);
                            if (dt.Rows.Count>0)
                            {

                                // Stays true only if every SKU row is either passed over (marked
                                // "del" or empty) or queried successfully with an empty sku
                                // result. Then, and only then, are the tag and price removed.
                                bool Issucc = true;

                                foreach (DataRow skuRow in dt.Rows)
                                {

                                    string JDSKU = skuRow["ukusku"].ToString().Trim();

                                    // Rows whose SKU contains "del" or is empty are neither
                                    // queried nor counted against removal.
                                    if ((JDSKU.Contains("del")) || (JDSKU == ""))
                                    {

                                    }
                                    else
                                    {

                                        //调用获取商品信息的API
                                        method = "360buy.ware.sku.get";
                                        fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                        strPara = @"{""fields"":""" + fields + @""",""sku_id"":""" + JDSKU + @"""}";
                                        Apiurl = dlx.GetUrlApi2(method, strPara);
                                        result = string.Empty;
                                        dlx.invokeApi(Apiurl, ref result, true);

                                        jdata = (JObject)(JObject.Parse(result))["ware_sku_get_response"];

                                        if (Tools.Instance.Analysis(jdata["code"].ToString()) == "0")
                                        {
                                            if (string.IsNullOrEmpty(Tools.Instance.Analysis(jdata["sku"].ToString())))//如果返回的结果集中  CODE为0的时候，sku的就不会有东西  更后的代码无法执行
                                            {
                                                // The "0" to "1" mapping update and the cleared ware
                                                // id happen only for rows whose ukunum is "0".
                                                if (skuRow["ukunum"].ToString().Trim() == "0")
                                                {
                                                    UMProductBLL.Instance.GetSku(JDFLASHSetting.UNION_MALL_ID, style, JDSKU, "1");
                                                    UMProductBLL.Instance.SaveStyleOutID(JDFLASHSetting.UNION_MALL_ID, "", style, JDSKU);
                                                }
                                            }
                                            else
                                            {
                                                // A live SKU means the style is still on sale. Its
                                                // mapping is refreshed, the style joins WareIDlist,
                                                // and the loop stops so that the tag is kept.
                                                JObject jSize = (JObject)jdata["sku"];
                                                string skuid = Tools.Instance.Analysis(jSize["sku_id"].ToString());
                                                string skucode = Tools.Instance.Analysis((string)jSize["outer_id"]);


                                                if (skuRow["ukunum"].ToString().Trim() == "1")
                                                    UMProductBLL.Instance.GetSku(JDFLASHSetting.UNION_MALL_ID, skucode, skuid, "0");

                                                //记录JD的WareID
                                                UMProductBLL.Instance.SaveStyleOutID(JDFLASHSetting.UNION_MALL_ID, jSize["ware_id"].ToString(), skucode, JDSKU);

                                                WareIDlist.Add(style);
                                                Issucc = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // A failed query keeps the tag for this run but does
                                            // not stop the loop, so later SKUs are still checked.
                                            Issucc = false;
                                        }
                                    }
                                }
                                // Reached only when no SKU of the style was found live and no
                                // query failed; both the channel tag and the style's price entry
                                // are removed.
                                if (Issucc == true)
                                {
                                    UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(JDFLASHSetting.UNION_MALL_CHANNEL, style, "SLTAG");

                                    //在经销商查询价格表里面 ，加入这样一条记录
                                    UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(JDFLASHSetting.UNION_MALL_ID, style, "", DateTime.Now.ToString());
                                }

                            }

                        }

                    }
                }

            }


            // Summary of every SKU whose outer id was too short, built with </br> separators
            // because SendMail puts the message into HTML.
            if (SbErrMsg.Length > 0)
            {
                SendMail("JDFLASH 以下商品需要填写外部SKU", SbErrMsg.ToString());
            }
        }
        #endregion

        #region 获取促销价格DIY

        /// <summary>
        /// Requests one page of 10 promotions filtered by type "1" and status "5", and loads every
        /// SKU price of each. Page count is rounded up; for example, a total of 25 gives 25 / 10 =
        /// 2, and since 2 * 10 &lt; 25 it becomes 3. Only the call with isRecursion true asks for
        /// pages 2 to N, and those calls pass false, so no page is fetched twice.
        /// </summary>
        private void GetPrmotionPrice(string Page,bool isRecursion)
        {

            //调用获取商品信息的API
            string method = "jingdong.seller.promotion.list";
            string pagesize = "10";
            string fields = string.Empty;
            string strPara = @"{""type"":""1"",""status"":""5"",""page"":""" + Page + @""",""size"":""" + pagesize + @"""}";
            JDFLASHAPI dlx = new JDFLASHAPI();
            string Apiurl = dlx.GetUrlApi2(method, strPara);
            string result = string.Empty;
            dlx.invokeApi(Apiurl, ref result, true);

            JObject jdata = (JObject)(JObject.Parse(result))["jingdong_seller_promotion_list_responce"];


            if (Tools.Instance.Analysis(jdata["code"].ToString()) == "0")
            {


                string totalcount = Tools.Instance.Analysis(jdata["total_count"].ToString());
                int tpage = Convert.ToInt32(totalcount) / 10;
                string pages = tpage.ToString();
                if ((tpage * 10) < Convert.ToInt32(totalcount))
                    pages = (tpage + 1).ToString();                    

                JArray items = (JArray)(jdata["promotion_v_o_s"]);

                for (int w = 0; w < items.Count; w++)
                {
                    string proid = Tools.Instance.Analysis(items[w]["promo_id"].ToString());
                    // Each promotion's SKU list is read from page 1 with paging enabled, so all of
                    // its pages are loaded before moving on to the next promotion.
                    GetPriceByWareid(proid, "1",true);
                }


                //递归获取会下一页信息
                if (isRecursion && Convert.ToInt32(pages) >= 2)
                {
                    for (int i = 2; i <= Convert.ToInt32(pages); i++)
                        GetPrmotionPrice(i.ToString(), false);
                }

            }


        }


        /// <summary>
        /// Pages through one promotion's SKUs 10 at a time, using the same round-up page count as
        /// GetPrmotionPrice, and adds each SKU id with its promo_price to PromoPriceList.
        /// </summary>
        private void GetPriceByWareid(string promid,string Page, bool isRecursion)
        {
            //调用获取商品信息的API
            string method = "jingdong.seller.promotion.sku.list";
            string pagesize = "10";
            string fields = string.Empty;
            string strPara = @"{""promo_id"":""" + promid + @""",""page"":""" + Page + @""",""size"":""" + pagesize + @"""}";
            JDFLASHAPI dlx = new JDFLASHAPI();
            string Apiurl = dlx.GetUrlApi2(method, strPara);
            string result = string.Empty;
            dlx.invokeApi(Apiurl, ref result, true);

            JObject jdata = (JObject)(JObject.Parse(result))["jingdong_seller_promotion_sku_list_responce"];


            if (Tools.Instance.Analysis(jdata["code"].ToString()) == "0")
            {
                string totalcount = Tools.Instance.Analysis(jdata["total_count"].ToString());
                int tpage = Convert.ToInt32(totalcount) / 10;

                string pages = tpage.ToString();
                if ((tpage * 10) < Convert.ToInt32(totalcount))
                    pages = (tpage + 1).ToString();


                JArray items = (JArray)(jdata["promo_sku_v_o_s"]);

                for (int w = 0; w < items.Count; w++)
                {
                    string newskuid = Tools.Instance.Analysis(items[w]["sku_id"].ToString());
                    string price = Tools.Instance.Analysis(items[w]["promo_price"].ToString());

                    // Only the exact text "0.0" is skipped; a zero price written any other way is
                    // still stored.
                    if (price == "0.0") continue;

                    // The first price seen for a SKU wins, so when a SKU is in several promotions,
                    // the order in which the API lists the promotions decides its price.
                    if (PromoPriceList.Find(p => p.Key == newskuid).Key == null && price != "0.0")
                        PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, price));
                }

                //递归获取会下一页信息
                if (isRecursion && Convert.ToInt32(pages) >= 2)
                {
                    for (int i = 2; i <= Convert.ToInt32(pages); i++)
                        GetPriceByWareid(promid, i.ToString(),false);//价格只拿当前能拿到的一批数据
                }
            }
        }
        #endregion

        #region 发送通知信
        /// <summary>
        /// Builds an HTML span with the title, the message, the current user name and the machine
        /// name, separated by &lt;/br&gt;. The message is inserted as is, so any markup in it
        /// becomes part of the mail body. The three address arguments come from GetEmailRole with
        /// roles "F", "T" and "C", in that order.
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("<span>" + Title + ":");
            stb.AppendLine(@"</br>");
            stb.AppendLine("出错信息:");
            stb.AppendLine(@"</br>");
            stb.AppendLine(Message);
            stb.AppendLine(@"</br>");
            stb.AppendLine("操作人:" + System.Environment.UserName);
            stb.AppendLine(@"</br>");
            stb.AppendLine("操作机号:" + System.Environment.MachineName);
            stb.AppendLine(@"</br>");
            stb.AppendLine("</span>");
            SystemFunction.SendMail(
                Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID, "F"),
                Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID, "T"),
                Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID, "C"),
                Title,
                stb.ToString());
        }
        #endregion

        #region 下载商品信息
        public void DownloadInventory(string keywords)
        {
            throw new NotImplementedException();
        }

        public void GetOnsaleStyle()
        {
            DownloadVCSku();
        }
        public void GetVCDeliveryDistinctList()
        {
            Newtonsoft.Json.Linq.JObject result = JDFLASHAPI.JingDongRequest("jingdong.vc.getrequisitiondetailbywareid", "");
        }
        #region VC下载商品信息
        /// <summary>
        /// Collects wares from every category into Alldt, fetches the SKUs of each ware, and saves
        /// them. Only the ware_id column is read later. If the category request fails, Alldt stays
        /// empty and nothing is saved.
        /// </summary>
        private void DownloadVCSku()
        {
            DataTable Alldt = new DataTable();
            Alldt.Columns.Add("ware_id");
            Alldt.Columns.Add("sale_state");
            Alldt.Columns.Add("is_gaea");
            //VC商品类目
            //VC 所有在售商品
            string method = "jingdong.vc.item.categories.find";
            Newtonsoft.Json.Linq.JObject result = JDFLASHAPI.JingDongRequest(method, "");

            // The cast to bool throws if is_success is missing, which ends the download before
            // anything is saved.
            bool success = (bool)result["is_success"];
            if (success)
            {
                Newtonsoft.Json.Linq.JArray jsonItems = (Newtonsoft.Json.Linq.JArray)result["result"];
                foreach (Newtonsoft.Json.Linq.JObject jsonItem in jsonItems)
                {
                    string categoryID = jsonItem["id"].ToString();

                    //查询商品信息
                    List<Newtonsoft.Json.Linq.JArray> searchJArray = GetUVWareIDsByCategory(categoryID);

                    foreach (Newtonsoft.Json.Linq.JArray items in searchJArray)
                    {
                        foreach (Newtonsoft.Json.Linq.JObject item in items)
                        {
                            DataRow AllNewDr = Alldt.NewRow();
                            string Temp = item["ware_id"].ToString();
                            AllNewDr["ware_id"] = Temp.Replace("\"", "");
                            AllNewDr["sale_state"] = item["sale_state"].ToString();
                            AllNewDr["is_gaea"] = item["is_gaea"].ToString();
                            Alldt.Rows.Add(AllNewDr);
                        }
                    }
                }
            }
            // Output columns are positional: category path, cid1, name, wareId, itemNum, skuId.
            // VCSaveSkubyTable reads the first five by index, so their order must not change.
            DataTable skuTable = DownloadVCWaresSku(Alldt);

            VCSaveSkubyTable(skuTable);
        }
        #endregion

        #region VC下载并保存商品SKU

        /// <summary>
        /// Makes one product request per ware and writes one row per SKU. A product without SKUs
        /// gets a single row with its own itemNum. A failed request adds no row for that ware.
        /// </summary>
        private DataTable DownloadVCWaresSku(DataTable tab)
        {
            DataTable waredt = new DataTable();
            waredt.Columns.Add("full_category_name1");
            waredt.Columns.Add("cid1");
            waredt.Columns.Add("name");
            waredt.Columns.Add("wareId");
            waredt.Columns.Add("itemNum");
            waredt.Columns.Add("skuId");

            foreach (DataRow newdr in tab.Rows)
            {
                string wareID = newdr[0].ToString();
                wareID = wareID.Replace("\"", "");
                //获取SKU的信息
                Newtonsoft.Json.Linq.JObject inpara = new Newtonsoft.Json.Linq.JObject();
                inpara.Add("wareId", wareID);

                Newtonsoft.Json.Linq.JObject productResult = JDFLASHAPI.JingDongRequest("jingdong.vc.item.product.get", inpara.ToString());
                bool success = (bool)productResult["is_success"];
                if (success)
                {
                    string productJson = productResult["single_obj"].ToString();
                    JavaScriptSerializer ser = new JavaScriptSerializer();
                    // JavaScriptSerializer fills the public fields of JingdongProduct by matching
                    // JSON member names; JSON members without a matching field are ignored.
                    JingdongProduct skuresult = ser.Deserialize<JingdongProduct>(productJson);

                    if (skuresult.skuList != null && skuresult.skuList.Count > 0)
                    {
                        foreach (var skuone in skuresult.skuList)
                        {
                            DataRow tempdr = waredt.NewRow();

                            tempdr[0] = skuresult.full_category_name1;
                            tempdr[1] = skuresult.cid1;
                            tempdr[2] = skuresult.name;
                            tempdr[3] = skuresult.wareId;
                            tempdr[4] = skuone.itemNum;
                            tempdr[5] = skuone.skuId;

                            waredt.Rows.Add(tempdr);
                        }
                    }
                    else
                    {
                        DataRow tempdr = waredt.NewRow();

                        tempdr[0] = skuresult.full_category_name1;
                        tempdr[1] = skuresult.cid1;
                        tempdr[2] = skuresult.name;
                        tempdr[3] = skuresult.wareId;
                        tempdr[4] = skuresult.itemNum;
                        // With no SKU list, the ware id fills the skuId column, so every row saved
                        // downstream has an id there.
                        tempdr[5] = skuresult.wareId;

                        waredt.Rows.Add(tempdr);
                    }

                }
                else
                {
                    string errorText = productResult.ToString();
                }
                

            }

            return waredt;
        }

        /// <summary>
        /// Saves each row under a fresh GUID. The category path is split into three levels; for
        /// example, "A---B---C" becomes "A,B,C" and then A, B and C. Because commas also split, a
        /// level containing a comma moves the rest along, and a path with fewer than three parts
        /// throws outside the retry, which ends the loop for the remaining rows.
        /// </summary>
        private bool VCSaveSkubyTable(DataTable dt)
        {
            bool issucc = false;

            foreach (DataRow dr in dt.Rows)
            {
                string guid = Guid.NewGuid().ToString();
                string itemnum = dr[4].ToString();
                string skuId = dr["skuId"].ToString();
                string wareid = dr[3].ToString();
                string name = dr[2].ToString();
                string catId = dr[1].ToString();

                //获得二级类目
                string fullname = dr[0].ToString();

                fullname = fullname.Replace("---", ",");
                string[] words = fullname.Split(',');

                string FullCategoryName1 = words[0];
                string FullCategoryName2 = words[1];
                string FullCategoryName3 = words[2];

                int xx = 0;
                bool saved = false;

                // Each row gets up to five attempts, with exceptions discarded. A row that fails
                // all five is dropped without notice, and the method returns true if at least one
                // row was saved.
                while (!saved && xx < 5)
                {
                    try
                    {
                        Tools.Instance.jdvc_LogInUpInfo(guid, itemnum, skuId, wareid, name, FullCategoryName1, FullCategoryName2, FullCategoryName3, catId);

                        saved = true;
                        issucc = true;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        xx += 1;
                    }


                }
            }

            return issucc;
        }

        private bool VCGetSkuPrice(DataTable dt)
        {
            bool issucc = false;
            //获取商品的信息
            foreach (DataRow dr in dt.Rows)
            {
                string itemnum = dr["itemNum"].ToString();
                string skuId = dr["skuId"].ToString();
                string wareId = dr["wareId"].ToString();

                Newtonsoft.Json.Linq.JObject inpara = new Newtonsoft.Json.Linq.JObject();
                inpara.Add("ware_id", skuId);

                Newtonsoft.Json.Linq.JObject result = JDFLASHAPI.JingDongRequest("jingdong.vc.getrequisitiondetailbywareid", inpara.ToString());

            }



            return issucc;
        }
        #endregion


        #region VC获取全部商品类目ID
        /// <summary>
        /// Requests pages of 10 for one category at offsets 0, 10, 20 …, stopping at the first
        /// empty result. Each request carries the same fixed brand_id, and the pages come back in
        /// request order.
        /// </summary>
        private List<Newtonsoft.Json.Linq.JArray> GetUVWareIDsByCategory(string cateId)
        {
            List<Newtonsoft.Json.Linq.JArray> ret = new List<Newtonsoft.Json.Linq.JArray>();

            int MaxPageSize = 10;
            int offset = 0;
            int times = 0;
            bool isGo = true;
            while (isGo)
            {

                Newtonsoft.Json.Linq.JObject para = new Newtonsoft.Json.Linq.JObject();
                para.Add("brand_id", "31411");
                para.Add("category_id", cateId);
                para.Add("page_size ", MaxPageSize.ToString());
                para.Add("offset", offset.ToString());

                Newtonsoft.Json.Linq.JObject searchResult = JDFLASHAPI.JingDongRequest("jingdong.vc.item.products.find", para.ToString());

                Newtonsoft.Json.Linq.JArray jsonItems = (Newtonsoft.Json.Linq.JArray)searchResult["result"];

                if (jsonItems.Count == 0)
                {
                    break;
                }
                else
                {
                    ret.Add(jsonItems);
                }

                times += 1;
                offset = MaxPageSize * times;
            }

            return ret;
        }
        #endregion


        /// <summary>
        /// For each category row, the first page is requested at offset 1, and further pages are
        /// requested while the last parsed page held exactly 10 wares. Ware ids from the first page
        /// are added as they come; later pages add only ids not already present. A failure while
        /// parsing a category drops the rest of that category.
        /// </summary>
        private List<string> GetAllOnsaleWareId(DataRowCollection drs)
        {

            List<string> wareids = new List<string>();

            foreach (DataRow dr in drs)
            {
                string cid = dr["cid"].ToString();

                //查询SKU信息。
                Newtonsoft.Json.Linq.JObject par = new Newtonsoft.Json.Linq.JObject();
                par.Add("page_size", "10");
                par.Add("offset", 1);
                par.Add("category_id", cid);
                //品牌
                par.Add("brand_id", "31411");

                string jdall = string.Empty;
                bool isWareNameBlank = false;
                string apiPara = string.Empty;

                apiPara = par.ToString();

                string apiResult = JDFLASHAPI.MakeRequestByGet("jingdong.vc.item.products.find", apiPara);

                try
                {
                    JArray wareInfos = (JArray)JObject.Parse(apiResult)["jingdong_vc_item_products_find_responce"]["jos_result_dto"]["result"];

                    foreach (var wareInfo in wareInfos)
                    {
                        jdall += wareInfo["ware_name"].ToString() + "\r\n";
                        wareids.Add(wareInfo["ware_id"].ToString());


                    }
                    int maxPageIndex = 1;
                    while (wareInfos.Count == 10)
                    {
                        par["offset"] = maxPageIndex * 10 + int.Parse(par["offset"].ToString());
                        apiPara = apiPara.Replace("brandId", "brand_id").Replace("categoryId", "category_id").Replace("pageSize", "page_size");
                        apiPara = par.ToString();
                        apiResult = JDFLASHAPI.MakeRequestByGet("jingdong.vc.item.products.find", apiPara);
                        try
                        {
                            wareInfos = (JArray)JObject.Parse(apiResult)["jingdong_vc_item_products_find_responce"]["jos_result_dto"]["result"];

                            foreach (var wareInfo in wareInfos)
                            {
                                jdall += wareInfo["ware_name"].ToString() + "\r\n";

                                if (!wareids.Contains(wareInfo["ware_id"].ToString()))
                                    wareids.Add(wareInfo["ware_id"].ToString());

                            }
                        }
                        catch (Exception)
                        {
                        }
                        maxPageIndex += 1;
                    }
                }
                catch (Exception)
                {
                }
            }


            return wareids;

        }

        /// <summary>
        /// Fetches one ware's product detail and saves each SKU with a single GUID shared by all of
        /// that ware's SKUs. Without a SKU list, it saves one row with the ware id as the SKU id.
        /// Any exception, including a category path with fewer than three parts, is discarded and
        /// nothing is saved for that ware.
        /// </summary>
        private void DownloadSkubyWareId(string wareID)
        {
            //获取SKU的信息
            Newtonsoft.Json.Linq.JObject inpara = new Newtonsoft.Json.Linq.JObject();
            inpara.Add("wareId", wareID);

            string apiPara = inpara.ToString();

            string apiResult = JDFLASHAPI.MakeRequestByGet("jingdong.vc.item.product.get", apiPara);


            try
            {
                JObject skuInfos = (JObject)JObject.Parse(apiResult)["jingdong_vc_item_product_get_responce"]["jos_result_dto"]["single_obj"];

                JArray skus = (JArray)skuInfos["skuList"];

                string name = skuInfos["name"].ToString();

                string fullname = skuInfos["full_category_name1"].ToString();

                fullname = fullname.Replace("---", ",");
                string[] words = fullname.Split(',');

                string FullCategoryName1 = words[0];
                string FullCategoryName2 = words[1];
                string FullCategoryName3 = words[2];

                string cid1 = skuInfos["cid1"].ToString();

                string Guid = System.Guid.NewGuid().ToString();
                if (skus != null)
                {
                    foreach (var skuItem in skus)
                    {
                        //来确认一下SKU是否存在 如果SKU不存在 就添加SKU
                        string skuitemNum = skuItem["itemNum"].ToString();
                        string skuId = skuItem["skuId"].ToString();

                        Tools.Instance.jdvc_LogInUpInfo(Guid, skuitemNum, skuId, wareID, name, FullCategoryName1, FullCategoryName2, FullCategoryName3,cid1);

                    }
                }
                else
                {
                    string skuitemNum = skuInfos["itemNum"].ToString();
                    Tools.Instance.jdvc_LogInUpInfo(Guid, skuitemNum, wareID, wareID, name, FullCategoryName1, FullCategoryName2, FullCategoryName3,cid1);


                }
            }
            catch (Exception)
            {
            }
        }


        #region 类定义
        /// <summary>
        /// Field names must match the product JSON members exactly enough for JavaScriptSerializer
        /// to fill them. itemNum is used only when skuList is null or empty.
        /// </summary>
        public class JingdongProduct
        {
            public string full_category_name1;
            public string cid1;
            public string name;
            public string wareId;
            public List<JingdongSku> skuList;
            public string itemNum;
        }

        /// <summary>
        /// One SKU entry of a product: its item number and SKU id, copied into the itemNum and
        /// skuId columns.
        /// </summary>
        public class JingdongSku
        {
            public string itemNum;
            public string skuId;
        }
        #endregion
        #endregion
    }
}
