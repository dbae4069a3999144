/*
 * Downloads the channel's on-sale listing from the marketplace API and copies it into the local
 * on-sale, SKU and price tables through UMOnSaleBLL and UMProductBLL. DownLoad clears the
 * channel's on-sale inventory and fills PromoPriceList with current promotion prices. It then
 * pages through the listed wares, fetches each ware's detail and SKUs, and records stock, a style
 * tag and a price for each 15-character style; it also checks the poster images in the ware
 * description. When the run succeeds, styles still tagged as on sale but not seen in this run are
 * checked again SKU by SKU and untagged once no live SKU remains. Problems are reported by HTML
 * mail built in SendMail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.Web;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Data;
using Tiger.Common;
using UnionMallBll;

namespace UnionMallSync.SELVONIX
{
    /// <summary>
    /// Of the ISyncOnSale members shown, only DownLoad does any work; Upload, GetOnSaleInvy, both
    /// GetRate overloads, both GetLogisticsTrace overloads and DownloadInventory throw
    /// NotImplementedException.
    /// </summary>
    public class SELVONIXOnSale : Handler, ISyncOnSale
    {
        private SimpleProxy _px = null;
        Encoding _enc = Encoding.GetEncoding(936);
        
        private List<string> MallIDList = new List<string>();//获取存放的商品编号
        /// <summary>
        /// Captures a page count of one to four digits from text of the form 共N页 ("N pages in
        /// total").
        /// </summary>
        Regex pagePattern = new Regex(@"共(\d{1,4})页");
        // 取得商品列表含分页
        Regex onSaleListPattern = new Regex(@"<div class=""tbl-bg"">(.*?)</table></div>");
        // 取得具体商品
        Regex onSalePattern = new Regex(@"<tr><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>.*?<td>(.*?)</td></tr>");
        // 商品Sku分页
        Regex WareSkuListPattern = new Regex(@"<div class=""tbl-bg"">(.*?)</table></form></div>");
        // 取得具体商品SKU
        Regex WareSkuPattern = new Regex(@"<tr .*?><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.*?)</td><td.*?>(.+?)</td>.*?</tr>");

        //商家自建商品
        Regex VenderEventListPattern = new Regex(@"<div class=""tb-x1"">(.*?)<div class=""pagination"">");
        /// <summary>
        /// Counting groups: the first cell is matched without a group, groups 1 to 13 are the
        /// following cells, and group 14 is an optional cell that is commented out in the HTML. The
        /// last cell is therefore always group 15, whether or not the commented cell is present.
        /// </summary>
        Regex VenderEventPattern = new Regex(@"<tr .*?><td.*?>.*?</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td><a.*?>(.*?)</a></td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>(<!--<td.*?>.*?</td>-->)?<td.*?>(.*?)</td></tr>");

        /// <summary>
        /// Group 1 is the text of the second cell and group 2 is the value attribute of the second
        /// input in the sixth cell.
        /// </summary>
        Regex ADwordPattern = new Regex(@"<tr .*?><td>.*?</td><td>(.*?)</td><td>.*?</td><td>.*?</td><td>.*?</td><td><input .*?><input .*? value=""(.*?)""></td></tr>");
        //新建分类
        Regex pageCatePattern = new Regex(@"<span class=""text"">1/(\d*)</span>");

        Regex ItemListPattern = new Regex(@"<div class=""m"" id=""plist"" .*?>.*?</div><!--plist end-->");
        Regex ItemPattern = new Regex(@"<li sku=.*?><div class='p-img'>.*?</div></li>");
        /// <summary>
        /// Captures the eight digits that come just before the font tag in a product name link
        /// whose text starts with Selbevo.
        /// </summary>
        Regex StylePattern = new Regex(@"<div class='p-name'><a.*?>Selbevo.*?(\d{8})<font.*?></font></a></div>");

        /// <summary>
        /// The pattern has no spaces between tag names and attributes, so it only matches markup
        /// written in that compact form. Group 1 is a single-digit poster index and group 2 is the
        /// image src.
        /// </summary>
        Regex PosterPattern = new Regex(@"<divclass=""Poster_(\d)""><imgalt=""""src=""(.*?)""/></div>");
        /// <summary>
        /// Captures the JSON "desc" string value up to the first quote-comma sequence, so a
        /// description that itself contains `",` is cut short at that point.
        /// </summary>
        Regex DescPattern = new Regex(@"""desc"":""(.*?)"",");

        /// <summary>
        /// Pairs of marketplace SKU id and promotion price text. Only the first price found for a
        /// SKU is kept. A lookup that finds nothing returns a default pair whose Key is null, and
        /// callers test for that.
        /// </summary>
        List<KeyValuePair<string, string>> PromoPriceList = new List<KeyValuePair<string, string>>();

        public void DownLoad()
        {
            // DownLoad is the only implemented sync entry point; all of the work happens in
            // GetOnSaleSkuList.
            GetOnSaleSkuList();//获取在售商品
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
        /// 获取在售商品
        /// </summary>
        private void GetOnSaleSkuList()
        {
            // The list is rebuilt on each run so that promotion prices from an earlier run cannot
            // be applied to this one.
            PromoPriceList = new List<KeyValuePair<string, string>>();
            Log("JDSOP在售商品列表获取开始");
            // The channel inventory is cleared before GetOnSale saves fresh stock, and
            // CheckOnSaleInvy runs only after all of it has been written; this order must be kept.
            UMOnSaleBLL.Instance.ClearOnSaleInvy(SELVONIXSetting.UNION_MALL_CHANNEL);
            GetOnSale();
            UMOnSaleBLL.Instance.CheckOnSaleInvy(SELVONIXSetting.UNION_MALL_CHANNEL);

            Log("JDSOP在售商品列表获取结束");
        }

        /// <summary>
        /// 获得在售商品
        /// </summary>
        /// <returns></returns>
        private void GetOnSale()
        {
            // Any failed listing page or ware detail call sets this to false. That skips the
            // off-shelf pass below, so styles that were only unreadable in this run keep their
            // on-sale tag.
            bool Success = true;
            StringBuilder mailmsg = new StringBuilder();
            // Holds the 15-character style prefixes seen in this run. It makes sure only the first
            // SKU of each style is saved, and it is compared later against the tagged styles to
            // find those no longer listed.
            List<string> styleList = new List<string>();

            // Holds the marketplace SKU ids already reported for a short outer id, so each SKU
            // appears only once in the summary mail.
            List<string> useExtList = new List<string>();

            // Must run before the listing loop, because the price lookup for each style reads
            // PromoPriceList.
            GetPrmotionPrice("1", true);
            //商品上架的商品信息 360buy.ware.listing.get
            string method = "360buy.ware.listing.get";
            string page = "1";
            string pagesize = "100";
            string fields = "";
            // This first request asks for page 1 only to read the total count. The loop below then
            // requests every page again, page 1 included.
            string para = "{\"cid\":\"\",\"end_modified\":\"\",\"page\":\"" + page + "\",\"page_size\":\"" + pagesize + "\",\"start_modified\":\"\"}";//开始时间是空结束时间是空只给前100页
            SELVONIXAPI api = new SELVONIXAPI();
            string apiurl = api.GetUrlApi2(method, para);
            string respString = string.Empty;
            api.invokeApi(apiurl, ref respString, true);
            JObject wareListing = (JObject)JObject.Parse(respString)["ware_listing_get_response"];
            int TotalPage = 1;
           
   
                //判断是否成功获取上架商品信息
                if (Tools.Instance.Analysis(wareListing["code"].ToString()) == "0")
                {
                    if (Tools.Instance.Analysis(wareListing["total"].ToString()) != string.Empty && wareListing["total"].ToString() != "0")
                    {
                        // Page count is total / 100 + 1 with integer division. For example, 250
                        // wares gives 2 + 1 = 3 requests of 100 each.
                        TotalPage = int.Parse(Tools.Instance.Analysis(wareListing["total"].ToString())) / 100 + 1;
                        for (int i = 1; i <= TotalPage; i++)
                        {
                             method = "360buy.ware.listing.get";
                             para = "{\"cid\":\"\",\"end_modified\":\"\",\"page\":\"" + i + "\",\"page_size\":\"" + pagesize + "\",\"start_modified\":\"\"}";
                             apiurl = api.GetUrlApi2(method, para);
                             respString = string.Empty;
                             api.invokeApi(apiurl, ref respString, true);
                             wareListing = (JObject)JObject.Parse(respString)["ware_listing_get_response"];
                             if (Tools.Instance.Analysis(wareListing["code"].ToString()) == "0")
                             {
                                 if (Tools.Instance.Analysis(wareListing["total"].ToString()) != string.Empty && wareListing["total"].ToString() != "0")
                                 {
                                     JArray WardInfos = (JArray)wareListing["ware_infos"];
                                     for (int j = 0; j < WardInfos.Count; j++)
                                     {
                                         string wareid = Tools.Instance.Analysis(WardInfos[j]["ware_id"].ToString());//商品ID
                                         string SerialNumber = Tools.Instance.Analysis((string)WardInfos[j]["item_num"]);//商家编号. 
                                         // Item numbers shorter than 11 characters are skipped
                                         // outright: no detail call is made and none of their SKUs
                                         // are saved. Longer ones are cut to 11 characters, which
                                         // are used as the poster folder name and the poster tag
                                         // key.
                                         if (SerialNumber.Length < 11) continue;
                                         SerialNumber = SerialNumber.Substring(0, 11);
                                         method = "360buy.ware.get";
                                         para = "{\"fields\":\"" + "" + "\",\"ware_id\":\"" + wareid + "\"}";
                                         apiurl = api.GetUrlApi2(method, para);
                                         respString = string.Empty;
                                         api.invokeApi(apiurl, ref respString, true);

                                         int rr = 0;
                                         // Retries the detail call while the response contains the
                                         // platform's unknown-backend-error text. rr reaches 11
                                         // after the eleventh retry and the loop stops; whatever
                                         // response came last is then used.
                                         while (respString.Contains("平台连接后端服务处理过程中出现未知异常信息"))
                                         {
                                             apiurl = api.GetUrlApi2(method, para);
                                             respString = string.Empty;
                                             api.invokeApi(apiurl, ref respString, true);
                                             rr++;
                                             if (rr > 10)
                                             {
                                                 break;
                                             }
                                         }

                                         Match match = DescPattern.Match(respString);
                                         if (match.Success)
                                         {
                                             string desc = match.Groups[1].Value;
                                             // Every occurrence of the description text is removed
                                             // from respString before the JSON below is parsed, so
                                             // that parse sees the ware without its HTML
                                             // description.
                                             if (desc.Length > 0) respString = respString.Replace(desc, "");
                                             if (desc.Contains("PosterActive"))
                                             {
                                                 // The poster tag is stored under the 11-character
                                                 // serial, not the 15-character style.
                                                 UMOnSaleBLL.Instance.AddTagSaleOnChannel(SELVONIXSetting.UNION_MALL_CHANNEL, SerialNumber, "SPOST");

                                                 // The literal text >n< between tags is collapsed to
                                                 // >< before the compact PosterPattern is applied.
                                                 var posterMatch = PosterPattern.Match(desc.Replace(">n<", "><"));
                                                 if (posterMatch.Success)
                                                 {
                                                     bool noPoster = false;
                                                     // The ? in the file pattern matches any single
                                                     // character, so each matching local poster file is
                                                     // counted. A missing folder counts as zero files.
                                                     string sDir = @"\\photoserver.example\productphoto\" + SerialNumber;
                                                     string fileName = "SEAL0?0_0720_0549.jpg";
                                                     var spFile = Directory.Exists(sDir) ? Directory.GetFiles(sDir, fileName) : new string[0];
                                                     int totalSPCount = spFile.Length;

                                                     int spCount = 0;
                                                     // Posters must appear numbered 0, 1, 2 and so on, in
                                                     // order, each with a URL starting with http. For
                                                     // example, indexes 0, 1, 3 fail at 3 because spCount
                                                     // is 2 at that point.
                                                     while (posterMatch.Success)
                                                     {
                                                         int order = int.Parse(posterMatch.Groups[1].Value);
                                                         if (spCount == order)
                                                         {
                                                             string url = posterMatch.Groups[2].Value;
                                                             if (!url.StartsWith("http"))
                                                             {
                                                                 noPoster = true;
                                                                 break;
                                                             }
                                                             spCount++;
                                                         }
                                                         else
                                                         {
                                                             noPoster = true;
                                                             break;
                                                         }

                                                         posterMatch = posterMatch.NextMatch();
                                                     }

                                                     // Also flags the serial when there are more local
                                                     // poster files than valid posters on the page, for
                                                     // example 4 files against 3 posters.
                                                     if (totalSPCount > spCount) noPoster = true;
                                                     if (noPoster)
                                                     {
                                                         string noPosterMsg = string.Format("{0}缺失POSTER图", SerialNumber);
                                                         SendMail("京东 SOP " + noPosterMsg, noPosterMsg);
                                                     }
                                                 }
                                             }
                                         }

                                         //获取商品信息
                                         JObject ware = (JObject)JObject.Parse(respString)["ware_get_response"];
                                         //判断是否成功获取商品信息
                                         if (Tools.Instance.Analysis(ware["code"].ToString()) == "0")
                                         {
                                             //获取商品SKU
                                             JArray Skus = (JArray)ware["ware"]["skus"];
                                             for (int k = 0; k < Skus.Count; k++)
                                             {
                                                 string JDSKU = Tools.Instance.Analysis(Skus[k]["sku_id"].ToString());
                                                 string SKUId = Tools.Instance.Analysis((string)Skus[k]["outer_id"]);//商家SKU.
                                                 string price = Tools.Instance.Analysis((string)Skus[k]["jd_price"]);
                                                 // Convert.ToInt32 throws if stock_num is not an
                                                 // integer, and that aborts the whole run.
                                                 int stockNum = Convert.ToInt32(Skus[k]["stock_num"].ToString());

                                                 // Only outer ids of at least 15 characters are
                                                 // synced. Shorter ones are collected for the "fill
                                                 // in external SKU" mail instead.
                                                 if (SKUId.Length >= 15)
                                                 {
                                                     string style15 = SKUId.Substring(0, 15);
                                                     // Only the first SKU of each style is processed.
                                                     // Stock, SKU links, tag and price for the other SKUs
                                                     // of that style are not saved in this loop.
                                                     if (styleList.Contains(style15)) continue;
                                                     styleList.Add(style15);
                                                     UMOnSaleBLL.Instance.SaveOnSaleInvy(SELVONIXSetting.UNION_MALL_CHANNEL, SKUId, stockNum, "");
                                                     // GetSku is passed flag "0" here. The off-shelf pass
                                                     // passes "1" when the marketplace no longer returns
                                                     // the SKU.
                                                     UMProductBLL.Instance.GetSku(SELVONIXSetting.UNION_MALL_ID, SKUId, JDSKU, "0");
                                                     UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, wareid, SKUId, JDSKU);

                                                     UMOnSaleBLL.Instance.AddTagSaleOnChannel(SELVONIXSetting.UNION_MALL_CHANNEL, style15, "SLTAG");

                                                     // A promotion price found for this marketplace SKU
                                                     // takes precedence. When none is found, the branch
                                                     // falls through to the SKU's jd_price.
                                                     KeyValuePair<string, string> Prcie = PromoPriceList.Find(p => p.Key == JDSKU);
                                                     if (Prcie.Key != null)
                                                         UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(SELVONIXSetting.UNION_MALL_ID, style15, Prcie.Value, "", DateTime.Now.ToString());
                                                     else
                                                     {
                                                         Prcie = PromoPriceList.Find(p => p.Key == JDSKU);
                                                         if (Prcie.Key != null)
                                                             UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(SELVONIXSetting.UNION_MALL_ID, style15, Prcie.Value, "", DateTime.Now.ToString());
                                                         else
                                                             UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(SELVONIXSetting.UNION_MALL_ID, style15, price, "", DateTime.Now.ToString());
                                                     }
                                                 }
                                                 else
                                                 {
                                                     if (!useExtList.Contains(JDSKU))
                                                     {
                                                         // Lines are joined with </br> because the mail body
                                                         // is sent as HTML.
                                                         mailmsg.AppendLine("商品编号:" + wareid + "  京东SKU:" + JDSKU + "</br>");
                                                         useExtList.Add(JDSKU);
                                                     }

                                                 }
                                             }
                                         }
                                         else
                                         {
                                             Log("商品编号:" + wareid + ",查询商品详细信息失败", "F");
                                             Success = false;
                                         }
                                     }
                                 }
                             }
                             else
                             {
                                 Log("JDSOP商品上架的商品信息第" + i + "页获取失败", "F");
                                 Success = false;
                             }
                        }
                    }
                }
                else
                {
                    Log("JDSOP商品上架的商品信息获取失败", "F");
                    Success = false;
                }
                
           
            // Unless this returns "1", the run counts as unsuccessful and the off-shelf pass is
            // skipped.
            string uid = UMOnSaleBLL.Instance.UN_GetinvyTimers("S");
            if (uid != "1") Success = false;
            // 将在架不到销售的商品转成下架掉销售
            if (Success)
            {
                // Lists every style on this channel that is still tagged SLTAG, meaning it was
                // marked on sale in an earlier run.
                DataTable dt = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(SELVONIXSetting.UNION_MALL_CHANNEL, "","SLTAG");
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string style15 = dr[0].ToString();
                        // Only styles that were tagged before but not seen in this run's listing
                        // are checked here.
                        if (!styleList.Contains(style15))
                        {
                            string style11 = style15.Substring(0, 11);
                            // Each row holds a marketplace SKU id in ukusku and a flag in ukunum.
                            // Each SKU is then queried on its own.
                            DataTable mailTable = UMProductBLL.Instance.GetSku(SELVONIXSetting.UNION_MALL_ID, style15);
                            if (mailTable.Rows.Count > 0)
                            {
                                bool SKUSuc = true;
                                foreach (DataRow mailRow in mailTable.Rows)
                                {
                                    string skuid = mailRow["ukusku"].ToString().Trim();
                                    // Blank SKU ids, and ids containing "del", are skipped without
                                    // an API call. If every row is skipped, SKUSuc stays true and
                                    // the style is untagged.
                                    if (skuid.Contains("del") || skuid == "")
                                    {
                                        continue;
                                    }
                                            method = "360buy.ware.sku.get";
                                            fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                            para = "{\"fields\":\"" + fields + "\",\"sku_id\":\"" + skuid + "\"}";
                                            apiurl = api.GetUrlApi2(method, para);
                                            respString = string.Empty;
                                            api.invokeApi(apiurl, ref respString, true);
                                            JObject sku = (JObject)JObject.Parse(respString)["ware_sku_get_response"];
                                            if (Tools.Instance.Analysis(sku["code"].ToString()) == "0")
                                            {
                                                // An empty sku field means the marketplace no longer
                                                // has this SKU. When ukunum is "0", the local SKU is
                                                // marked with "1" and its ware link is cleared.
                                                if (string.IsNullOrEmpty(Tools.Instance.Analysis(sku["sku"].ToString())))
                                                {
                                                    if (mailRow["ukunum"].ToString().Trim() == "0")
                                                    {
                                                        UMProductBLL.Instance.GetSku(SELVONIXSetting.UNION_MALL_ID, style15, skuid, "1");
                                                        UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, "", style15, skuid);
                                                    }
                                                }
                                                else
                                                {
                                                    // The SKU still exists, so its links are saved
                                                    // again, the style is added to styleList and kept on
                                                    // sale, and no further SKUs of the style are
                                                    // checked.
                                                    JObject sku2 = (JObject)sku["sku"];
                                                    string sku1 = Tools.Instance.Analysis(sku2["sku_id"].ToString());
                                                    string outerid = Tools.Instance.Analysis((string)sku2["outer_id"]);
                                                    if (mailRow["ukunum"].ToString().Trim() == "1")
                                                        UMProductBLL.Instance.GetSku(SELVONIXSetting.UNION_MALL_ID, outerid, sku1, "0");

                                                    UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, sku2["ware_id"].ToString(), outerid, skuid);
                                                    styleList.Add(style15);
                                                    SKUSuc = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // A failed SKU query also keeps the style's tag, so
                                                // an API error cannot take a style off sale.
                                                SKUSuc = false;
                                            }
                                }
                                // Reached as true only when every SKU checked was confirmed
                                // missing. The style then loses its SLTAG and its on-sale price.
                                if (SKUSuc)
                                {
                                    UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(SELVONIXSetting.UNION_MALL_CHANNEL, style15, "SLTAG");
                                    UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(SELVONIXSetting.UNION_MALL_ID, style15, "", DateTime.Now.ToString());
                                }
                            }
                        }
                    }
                }
            }
            // All short-outer-id SKUs collected during the run are sent together in one mail at
            // the end.
            if (mailmsg.Length > 0)
            {
                SendMail("京东 SOP 以下商品需要填写外部SKU", mailmsg.ToString());
            }
           
        }

        /// <summary>
        /// 获取当前时间的促销价
        /// </summary>
        private void GetPrmotionPrice(string Page, bool isRecursion)
        {
            #region 新接口
            // Lists promotions page by page, 10 at a time. For each promotion it loads the SKU
            // prices through GetPriceByWareid into PromoPriceList.
            string method = "jingdong.seller.promotion.list";
            string PageSize = "10";
            string fields = string.Empty;
            string para = "{\"type\":\"1\",\"status\":\"5\",\"page\":\"" + Page + "\",\"size\":\"" + PageSize + "\"}";
            SELVONIXAPI api = new SELVONIXAPI();
            string apiurl = api.GetUrlApi2(method, para);
            string respString = string.Empty;
            api.invokeApi(apiurl, ref respString, true);
            JObject responce = (JObject)JObject.Parse(respString)["jingdong_seller_promotion_list_responce"];
            if (Tools.Instance.Analysis(responce["code"].ToString()) == "0")
            {
                string totalpag = Tools.Instance.Analysis(responce["total_count"].ToString());
                // Works out the page count rounded up. For example, 23 promotions gives 23 / 10 =
                // 2, and since 20 < 23 the count becomes 3. Exactly 20 gives 2, and 0 gives no
                // extra pages.
                int Totalpage = Convert.ToInt32(totalpag) / 10;
                string Pages = Totalpage.ToString();
                if ((Totalpage *10)< Convert.ToInt32(totalpag))
                    Pages = (Totalpage + 1).ToString();
                JArray promotionsku = (JArray)responce["promotion_v_o_s"];
                for (int i = 0; i < promotionsku.Count; i++)
                {
                    string promid = Tools.Instance.Analysis(promotionsku[i]["promo_id"].ToString());
                   
                    this.GetPriceByWareid(promid, "1", true);
                    
                }
                // Only the top-level call, where isRecursion is true, fetches pages 2 to N. Those
                // calls pass false, so each page is requested once.
                if (isRecursion && Convert.ToInt32(Pages)>=2)
                {
                    for (int m = 2; m <= Convert.ToInt32(Pages); m++)
                    {
                        this.GetPrmotionPrice(m.ToString(), false);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Takes a promotion id, not a ware id. It pages through that promotion's SKUs 10 at a
        /// time, using the same rounded-up page count and single-level recursion as
        /// GetPrmotionPrice.
        /// </summary>
        private void GetPriceByWareid(string promid,string Page,bool isRecursion)
        {
            string method = "jingdong.seller.promotion.sku.list";
            string PageSize = "10";
            string fields = string.Empty;
            string para = "{\"promo_id\":\"" + promid + "\",\"page\":\"" + Page + "\",\"size\":\"" + PageSize + "\"}";
            SELVONIXAPI api = new SELVONIXAPI();
            string apiurl = api.GetUrlApi2(method, para);
            string respString = string.Empty;
            api.invokeApi(apiurl, ref respString, true);
            JObject responce = (JObject)JObject.Parse(respString)["jingdong_seller_promotion_sku_list_responce"];
            if (Tools.Instance.Analysis(responce["code"].ToString()) == "0")
            {
                string totalpag = Tools.Instance.Analysis(responce["total_count"].ToString());
                int Totalpage = Convert.ToInt32(totalpag) / 10;
                string Pages = Totalpage.ToString();
                if ((Totalpage *10)< Convert.ToInt32(totalpag))
                    Pages = (Totalpage + 1).ToString();
                JArray promotionlist = (JArray)responce["promo_sku_v_o_s"];
                for (int i = 0; i < promotionlist.Count; i++)
                {
                    string newskuid = Tools.Instance.Analysis(promotionlist[i]["sku_id"].ToString());
                    string promoprice = Tools.Instance.Analysis(promotionlist[i]["promo_price"].ToString());
                    // Only the exact text "0.0" is skipped; a zero price written another way, such
                    // as "0" or "0.00", is still stored.
                    if (promoprice == "0.0") continue ;
                    // A SKU already in the list keeps its first price, so later promotions cannot
                    // overwrite it. Find scans the whole list on each check.
                    if (PromoPriceList.Find(p => p.Key == newskuid).Key == null && promoprice != "0.0")
                        PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, promoprice));
                }
                if (isRecursion && Convert.ToInt32(Pages) >= 2)
                {
                    for (int m = 2; m <= Convert.ToInt32(Pages); m++)
                    {
                        this.GetPriceByWareid(promid, m.ToString(), false);
                    }
                }
            }
        }
       
        /// <summary>
        /// 获取当前时间的促销价
        /// </summary>
        private void GetPromotionPrice(string skuid)
        {
           
            #region 老接口
            //促销单列表获取促销单信息接口 360buy.promotion.search
            string method = "360buy.promotion.search";
            string page = "1";
            string PageSize = "20";
            string fields = string.Empty;
            // Requests only the first page of 20 in-progress promotions for one SKU; later pages
            // are never fetched.
            string para = "{\"sku_id\":\"" + skuid + "\",\"evt_status\":\"IN_PROGREE\",\"page\":\"" + page + "\",\"page_size\":\"" + PageSize + "\"}";
            SELVONIXAPI api = new SELVONIXAPI();
            string apiurl = api.GetUrlApi2(method, para);
            string respString = string.Empty;
            api.invokeApi(apiurl, ref respString, true);
            JObject Promotion = (JObject)JObject.Parse(respString)["promotion_search_response"];
            if (Tools.Instance.Analysis(Promotion["code"].ToString()) == "0")
            {
                //获取促销单列表
                string PromotionSearch = ((JObject)Promotion["promotion_search"]).ToString();
                // The promotion_search object is serialized and parsed again before its total and
                // list are read.
                JValue total = (JValue)JObject.Parse(PromotionSearch)["promotion_total"];
                if (total.ToString() != "0")
                {
                    //获取促销单里的详细信息
                    JArray PromotionDetail = (JArray)JObject.Parse(PromotionSearch)["promotion_list"];
                    for (int j = 0; j < PromotionDetail.Count; j++)
                    {
                        //获取商品列表
                        JArray Itemid = (JArray)PromotionDetail[j]["promotion_product_list"];
                        for (int k = 0; k < Itemid.Count; k++)
                        {
                            string newskuid = Tools.Instance.Analysis(Itemid[k]["sku_id"].ToString()); //SKU编号
                            string promoprice = Tools.Instance.Analysis(Itemid[k]["promo_price"].ToString());
                            // Follows the same rule as GetPriceByWareid: the text "0.0" is skipped
                            // and the first price stored for a SKU wins.
                            if (promoprice == "0.0") continue;
                            if (PromoPriceList.Find(p => p.Key == newskuid).Key == null && promoprice != "0.0")
                                PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, promoprice));
                        }
                    }
                }
            }



            #endregion

         
        }

        /// <summary>
        /// Builds an HTML span with the title, the message, and the current Windows user and
        /// machine name, separated by &lt;/br&gt;. The three address lists passed to the mail call
        /// are looked up for this mall under the roles F, T and C.
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<span>" + Title + ":");
            sb.AppendLine(@"</br>");
            sb.AppendLine("出错信息:");
            sb.AppendLine(@"</br>");
            sb.AppendLine(Message);
            sb.AppendLine(@"</br>");
            sb.AppendLine("操作人:" + Environment.UserName);
            sb.AppendLine(@"</br>");
            sb.AppendLine("操作机号:" + Environment.MachineName);
            sb.AppendLine(@"</br>");
            sb.AppendLine("</span>");
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(SELVONIXSetting.UNION_MALL_ID, "C"), Title, sb.ToString());

        }
        #region Not Support
        /// <summary>
        /// Kept only to satisfy the interface; any call throws.
        /// </summary>
        public void DownloadInventory(string keywords)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
