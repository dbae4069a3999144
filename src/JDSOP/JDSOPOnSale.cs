/*
 * Pulls every listed ware from the JD SOP open API page by page, fetches each ware's details, and
 * records each SKU's stock, product link, on-sale tag and price through UMOnSaleBLL and
 * UMProductBLL. GetOnSaleSkuList first clears the stored on-sale inventory, then runs GetOnSale,
 * then calls CheckOnSaleInvy, so the check runs against a freshly rebuilt set.
 * GetOnSaleSkuListOnly runs the lighter GetOnSaleSkuOnly path and skips the check. A stored price
 * is jd_price unless PromoPriceList, which the promotion methods fill, holds a promo price for the
 * same JD SKU. Wares with SKU outer IDs that are too short, and styles with incomplete posters,
 * are reported by HTML mail through SendMail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Tiger.Common;
using Tiger.EShop.Entity;
using UnionMallBll;
using UnionMallEntity;
using ImageEit;
using Tiger.EShop.BusinessLogic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace UnionMallSync.JDSOP
{
    /// <summary>
    /// 在售商品 -- 京东SOP
    /// </summary>
    public class JDSOPOnSale : Handler, ISyncOnSale
    {

        
        private Tiger.Web.SimpleProxy _px = null;

        /// <summary>
        /// 编码
        /// </summary>
        private readonly Encoding _enc = Encoding.GetEncoding(936);

        /// <summary>
        /// 全部渠道
        /// </summary>
        private List<string> MallIDList = new List<string>();

        /// <summary>
        /// Captures a page count of one to four digits from text of the form 共N页; for example, 共12页
        /// gives "12" in group 1.
        /// </summary>
        private Regex pagePattern = new Regex(@"共(\d{1,4})页");

        /// <summary>
        /// Captures the markup between a div of class tbl-bg and the first following
        /// &lt;/table&gt;&lt;/div&gt;. No RegexOptions.Singleline is set, so '.' stops at newlines
        /// and the block must sit on one line to match.
        /// </summary>
        private Regex onSaleListPattern = new Regex(@"<div class=""tbl-bg"">(.*?)</table></div>");
        /// <summary>
        /// Matches one table row and yields ten groups: the text of the first nine cells, then the
        /// text of the last plain &lt;td&gt; before &lt;/tr&gt;.
        /// </summary>
        private Regex onSalePattern = new Regex(@"<tr><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>.*?<td>(.*?)</td></tr>");

        /// <summary>
        /// Same block capture as onSaleListPattern, but the table must be closed inside a form:
        /// &lt;/table&gt;&lt;/form&gt;&lt;/div&gt;.
        /// </summary>
        private Regex WareSkuListPattern = new Regex(@"<div class=""tbl-bg"">(.*?)</table></form></div>");
        /// <summary>
        /// Yields five cell texts per row. Cells one to three and five need at least one character
        /// because of (.+?); cell four may be empty.
        /// </summary>
        private Regex WareSkuPattern = new Regex(@"<tr .*?><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.+?)</td><td.*?>(.*?)</td><td.*?>(.+?)</td>.*?</tr>");

        /// <summary>
        /// Captures the markup from a div of class tb-x1 up to the pagination div.
        /// </summary>
        private Regex VenderEventListPattern = new Regex(@"<div class=""tb-x1"">(.*?)<div class=""pagination"">");
        /// <summary>
        /// Skips the first cell and captures fifteen groups. Groups 1 to 13 are cell texts, with
        /// group 5 being the link text inside the fifth cell. Group 14 is an optional cell wrapped
        /// in an HTML comment. Group 15 is the final cell.
        /// </summary>
        private Regex VenderEventPattern = new Regex(@"<tr .*?><td.*?>.*?</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td><a.*?>(.*?)</a></td><td.*?>(.*?)</td><td>(.*?)</td><td>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td><td.*?>(.*?)</td>(<!--<td.*?>.*?</td>-->)?<td.*?>(.*?)</td></tr>");

        /// <summary>
        /// Captures the second cell's text and the value attribute of the second input in the sixth
        /// cell.
        /// </summary>
        private Regex ADwordPattern = new Regex(@"<tr .*?><td>.*?</td><td>(.*?)</td><td>.*?</td><td>.*?</td><td>.*?</td><td><input .*?><input .*? value=""(.*?)""></td></tr>");

        /// <summary>
        /// Reads the total page count N from a span showing 1/N, so it matches only while the first
        /// page is displayed.
        /// </summary>
        private Regex pageCatePattern = new Regex(@"<span class=""text"">1/(\d*)</span>");
        /// <summary>
        /// Captures the whole product list block, from the div with id plist through the plist end
        /// comment.
        /// </summary>
        private Regex ItemListPattern = new Regex(@"<div class=""m"" id=""plist"" .*?>.*?</div><!--plist end-->");
        /// <summary>
        /// Matches each list item that carries a sku attribute, up to the end of its image div and
        /// &lt;/li&gt;.
        /// </summary>
        private Regex ItemPattern = new Regex(@"<li sku=.*?><div class='p-img'>.*?</div></li>");
        /// <summary>
        /// Captures the eight-digit run that ends right before the font tag inside a product name
        /// link.
        /// </summary>
        private Regex StylePattern = new Regex(@"<div class='p-name'><a.*?>Selbevo.*?(\d{8})<font.*?></font></a></div>");

        /// <summary>
        /// Written against markup with its spaces removed ("divclass", "imgalt"). Group 1 is a
        /// single-digit poster serial and group 2 is the image src, so serials 0 to 9 can match.
        /// </summary>
        private Regex PosterPattern = new Regex(@"<divclass=""Poster_(\d)""><imgalt=""""src=""(.*?)""/></div>");
        /// <summary>
        /// Captures the value of the first "desc" key, up to the first following quote-comma. A
        /// description that itself contains the sequence quote-comma is cut short at that point.
        /// </summary>
        private Regex DescPattern = new Regex("\"desc\":\"(.*?)\",");

        /// <summary>
        /// Maps a JD sku_id to its promo price text. Lookups use a linear Find, and the adders
        /// check for an existing key first, so the first price stored for a SKU is the one kept.
        /// </summary>
        private List<KeyValuePair<string, string>> PromoPriceList = new List<KeyValuePair<string, string>>();
        
        /// <summary>
        /// 上传库存
        /// </summary>
        public void Upload()
        {

        }

        /// <summary>
        /// 下载在售商品列表
        /// </summary>
        public void DownLoad()
        {
            // Delegates to GetOnSaleSkuList, which resets promo prices and runs the full sync with
            // its final check.
            GetOnSaleSkuList();
        }

        /// <summary>
        /// 获取在售商品列表 -- JDSOP
        /// </summary>
        public void GetOnSaleSkuList()
        {
            // A new list is created so promo prices from an earlier run on this instance do not
            // carry over into this one.
            PromoPriceList = new List<KeyValuePair<string, string>>();

            Log("JDSOP在售商品列表获取开始");

            // Removes the stored on-sale inventory for "101" before GetOnSale saves fresh rows.
            // The order clear, save, check must stay as it is.
            UMOnSaleBLL.Instance.ClearOnSaleInvy("101");

            GetOnSale();

            // Runs only after every page has been processed, so it sees the complete rebuilt
            // inventory. An exception inside GetOnSale skips this call.
            UMOnSaleBLL.Instance.CheckOnSaleInvy(JDSOPSetting.UNION_MALL_CHANNEL);

            Log("JDSOP在售商品列表获取结束");
        }

        /// <summary>
        /// Same clear-then-load sequence, using GetOnSaleSkuOnly. It neither resets PromoPriceList
        /// nor calls CheckOnSaleInvy, so prices come from whatever the list still holds on this
        /// instance.
        /// </summary>
        public void GetOnSaleSkuListOnly()
        {
            Log("JDSOP在售商品列表获取开始");

            UMOnSaleBLL.Instance.ClearOnSaleInvy("101");

            GetOnSaleSkuOnly();

            Log("JDSOP在售商品列表获取结束");
        }

        /// <summary>
        /// 获取在售商品
        /// </summary>
        private void GetOnSale()
        {
            // Set to false whenever a page or a ware's detail lookup fails; processing continues
            // with the next item.
            bool success = true;
            // Collects one HTML line per JD SKU whose outer ID is shorter than 15 characters.
            // These lines are sent as a single mail after all pages are done.
            StringBuilder stbSendMsg = new StringBuilder();
            // Receives the 15-character SKU prefix of every saved row.
            List<string> skuList = new List<string>();
            // Holds JD SKUs already written to stbSendMsg, so each one is reported once per run.
            List<string> otherSKutList = new List<string>();


            string api = "360buy.ware.listing.get";
            string page = "1";
            // The size of 100 must match the divisor used to compute PageCount below.
            string pagesize = "100";
            string CID = "";


            // The JSON parameter is built by string concatenation. cid, start_modified and
            // end_modified are sent empty.
            string param = @"{""cid"":""" + CID + @""",""end_modified"":"""",""page"":""" + page + @""",""page_size"":""" + pagesize + @""",""start_modified"":""""}";
            JDSOPAPI jd = new JDSOPAPI();
            string callUrl = jd.GetUrlApi2(api, param);
            string xmlPrdSkuInfo = string.Empty;
            // This first call is made only to read total. Its wares are not processed here,
            // because the loop below requests page 1 again.
            jd.invokeApi(callUrl, ref xmlPrdSkuInfo,  true);

            JObject jsonPrdSkuInfo;
            // The reply is parsed as JSON whatever the variable name says. Nothing catches errors
            // here, so an unparsable body or a missing key ends the run with an exception.
            jsonPrdSkuInfo =(JObject) JObject.Parse(xmlPrdSkuInfo)["ware_listing_get_response"];
            int PageCount = 1;
            // A code of "0" is the only value treated as success; any other code logs a failure
            // and processes no pages.
            if(Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString())=="0")
            {
                if (Tools.Instance.Analysis(jsonPrdSkuInfo["total"].ToString())!=string.Empty&& jsonPrdSkuInfo["total"].ToString()!="0")
                {
                    // Integer division plus one. For example, a total of 250 gives 250/100+1 = 3
                    // pages, and a total of 200 also gives 3, so pages 1 to 3 are requested.
                    PageCount = int.Parse(Tools.Instance.Analysis(jsonPrdSkuInfo["total"].ToString())) / 100 + 1;
                    for(int i=1;i<=PageCount;i++)
                    {
                        // api has to be reset on every page because the ware.get call further down
                        // overwrites it.
                        api = "360buy.ware.listing.get";
                        param = @"{""cid"":""" + CID + @""",""end_modified"":"""",""page"":""" + i + @""",""page_size"":""" + pagesize + @""",""start_modified"":""""}";
                        callUrl = jd.GetUrlApi2(api, param);
                        xmlPrdSkuInfo = string.Empty;
                        jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);
                        jsonPrdSkuInfo =(JObject) JObject.Parse(xmlPrdSkuInfo)["ware_listing_get_response"];
                        int trytimes = 0;
                        // Retries while the body contains either platform error text (unknown
                        // backend exception, or backend unavailable). There is no delay between
                        // calls. trytimes breaks the loop once it passes 10, which allows 11
                        // retries, and after that the last body is parsed as it is.
                        while (xmlPrdSkuInfo.Contains("平台连接后端服务处理过程中出现未知异常信息") || xmlPrdSkuInfo.Contains("平台连接后端服务不可用"))
                        {
                            callUrl = jd.GetUrlApi2(api, param);
                            xmlPrdSkuInfo = string.Empty;
                            jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);
                            trytimes++;
                            if (trytimes > 10)
                                break;
                        }
                        // Parses the reply again after the retries, so a successful retry replaces
                        // the earlier parse.
                        jsonPrdSkuInfo = (JObject)JObject.Parse(xmlPrdSkuInfo)["ware_listing_get_response"];
                        if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
                        {
                            // A page that reports an empty or zero total is skipped, even when its
                            // code is "0".
                            if (Tools.Instance.Analysis(jsonPrdSkuInfo["total"].ToString()) != string.Empty && jsonPrdSkuInfo["total"].ToString() != "0")
                            {
                                JArray infos =(JArray) jsonPrdSkuInfo["ware_infos"];
                                for (int j = 0; j < infos.Count; j++)
                                {
                                    // ware_id is kept as basedata and used as the ware key in
                                    // ware.get, in the mail lines and in GetSku. item_num supplies
                                    // the style code.
                                    string basedata = Tools.Instance.Analysis(infos[j]["ware_id"].ToString());
                                    string ItemSKU = Tools.Instance.Analysis((string)infos[j]["item_num"]);
                                    string wareStatus = Tools.Instance.Analysis((string)infos[j]["ware_status"]);
                                    // The SKU status is "0" for ON_SALE and "1" for any other
                                    // ware_status; it is passed on to GetSku.
                                    string status = "0";
                                    if (wareStatus == "ON_SALE")
                                    {
                                        status = "0";
                                    }
                                    else
                                    {
                                        status = "1";
                                    }
                                    // Wares whose item_num is shorter than 11 characters are
                                    // skipped entirely: there is no detail call and no mail.
                                    // Longer values are cut to 11 characters, so "12345678901XL"
                                    // becomes "12345678901".
                                    if (ItemSKU.Length >= 11)
                                    {
                                        ItemSKU = ItemSKU.Substring(0, 11);
                                        api = "360buy.ware.get";
                                        param = @"{""fields"":""""," + @"""ware_id"":""" + basedata + @"""}";
                                        callUrl = jd.GetUrlApi2(api, param);
                                        xmlPrdSkuInfo = string.Empty;
                                        jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);
                                        trytimes = 0;
                                        // Same retry rule as for the listing call: up to 11
                                        // immediate retries on either error text.
                                        while (xmlPrdSkuInfo.Contains("平台连接后端服务处理过程中出现未知异常信息") || xmlPrdSkuInfo.Contains("平台连接后端服务不可用"))
                                        {
                                            callUrl = jd.GetUrlApi2(api, param);
                                            xmlPrdSkuInfo = string.Empty;
                                            jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);
                                            trytimes++;
                                            if (trytimes > 10)
                                                break;
                                        }

                                        // 得到精确的描述部分
                                        Match descPageMatch = DescPattern.Match(xmlPrdSkuInfo);
                                        // If desc is found, its text is removed from every place
                                        // it appears in the body, so the JSON parsed below has an
                                        // empty desc. The poster check works on the captured text
                                        // instead.
                                        if (descPageMatch.Success)
                                        {
                                            string descItem = descPageMatch.Groups[1].Value;
                                            // The length check matters because String.Replace
                                            // throws ArgumentException when oldValue is empty.
                                            if (descItem.Length > 0)
                                                xmlPrdSkuInfo = xmlPrdSkuInfo.Replace(descItem, "");

                                            // Only descriptions that contain PosterActive get the
                                            // SPOST tag and the poster check.
                                            if (descItem.Contains("PosterActive"))
                                            {
                                                // 标记海报
                                                UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDSOPSetting.UNION_MALL_CHANNEL, ItemSKU, "SPOST");

                                                // 检查编辑的海报是否完善
                                                Match posterPageMatch = PosterPattern.Match(descItem.Replace(">n<", "><"));
                                                // When no Poster_ div matches, the style is still
                                                // tagged SPOST but no completeness check or mail
                                                // follows.
                                                if (posterPageMatch.Success)
                                                {
                                                    bool PosterImerr = false;
                                                    string PosterFolder = @"\\fileserver.example\productphoto\" + ItemSKU;
                                                    // Counts the poster images on the file share that
                                                    // match SEAL0?0_0720_0549.jpg. A style whose folder
                                                    // does not exist counts as having no images.
                                                    string[] PosterImagePath = Directory.Exists(PosterFolder) ? Directory.GetFiles(PosterFolder, @"SEAL0?0_0720_0549.jpg") : new string[0];
                                                    // The number of poster files on the share for this
                                                    // style. It is compared with the count of valid
                                                    // posters found in the description.
                                                    int PosterTotalNumberImaged = PosterImagePath.Length;
                                                    // Holds the serial that the next matched poster must
                                                    // carry. It starts at 0 and grows by one for each
                                                    // consecutive valid poster.
                                                    int posterSerial = 0;
                                                    // Walks the matches in document order. Serials must
                                                    // run 0, 1, 2 and so on with no gap, and every src
                                                    // must start with "http". For example, Poster_0,
                                                    // Poster_1, Poster_3 fails at Poster_3 because 2 was
                                                    // expected.
                                                    for (; posterPageMatch.Success; posterPageMatch = posterPageMatch.NextMatch())
                                                    {
                                                        int serial = int.Parse(posterPageMatch.Groups[1].Value);
                                                        if (posterSerial == serial)
                                                        {
                                                            string url = posterPageMatch.Groups[2].Value;
                                                            if (!url.StartsWith("http"))
                                                            {
                                                                PosterImerr = true;
                                                                break;
                                                            }
                                                            posterSerial++;
                                                        }
                                                        else
                                                        {
                                                            PosterImerr = true;
                                                            break;
                                                        }
                                                    }

                                                    // The description must show at least as many valid
                                                    // posters as there are files on the share. For
                                                    // example, 4 files with Poster_0 to Poster_2 valid
                                                    // gives posterSerial 3, which is less than 4, so an
                                                    // error is flagged. More posters than files is not
                                                    // an error.
                                                    if (PosterTotalNumberImaged > posterSerial)
                                                        PosterImerr = true;

                                                    if (PosterImerr)
                                                    {
                                                        // 发送邮件
                                                        string mailError = string.Format("{0}缺失POSTER图", ItemSKU);
                                                        // Sends one mail per affected style, right away,
                                                        // separate from the summary mail for short outer
                                                        // IDs.
                                                        SendMail("京东 SOP " + mailError, mailError);
                                                    }
                                                }
                                            }
                                        }

                                        // Parses ware.get after the description has been removed.
                                        // A failing code here logs the ware and moves on to the
                                        // next one.
                                        jsonPrdSkuInfo = (JObject)(JObject.Parse(xmlPrdSkuInfo)["ware_get_response"]);
                                        if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
                                        {
                                            JArray prdSkuInfo = (JArray)jsonPrdSkuInfo["ware"]["skus"];
                                            #region 遍历商家商品编码
                                            for (int index = 0; index < prdSkuInfo.Count; index++)
                                            {
                                                /*
                                                 * sku_id长的那个是京东的sku
                                                 * outer_id是TM的商家编码
                                                 */
                                                string JDSKU = Tools.Instance.Analysis(prdSkuInfo[index]["sku_id"].ToString());
                                                string sku = Tools.Instance.Analysis((string)prdSkuInfo[index]["outer_id"]);
                                                string price = Tools.Instance.Analysis((string)prdSkuInfo[index]["jd_price"]);
                                                // stock_num goes through Convert.ToInt32, so a
                                                // non-numeric value throws and ends the run.
                                                int qty = Convert.ToInt32(prdSkuInfo[index]["stock_num"].ToString());
                                                // Only outer IDs of 15 characters or more are
                                                // stored. The full outer ID keys the inventory row,
                                                // while its first 15 characters key the tag and the
                                                // price.
                                                if (sku.Length >= 15)
                                                {
                                                    string shortSku = sku.Substring(0, 15);
                                                    skuList.Add(shortSku);
                                                    UMOnSaleBLL.Instance.SaveOnSaleInvy(JDSOPSetting.UNION_MALL_CHANNEL, sku, qty, "");
                                                    // Links the 11-character style, the full outer ID,
                                                    // the ware ID, the JD SKU and the status derived
                                                    // from ware_status.
                                                    UMProductBLL.Instance.GetSku(Convert.ToInt16(JDSOPSetting.UNION_MALL_CHANNEL), ItemSKU, sku, basedata, JDSKU, status);
                                                    UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDSOPSetting.UNION_MALL_CHANNEL, shortSku, "SLTAG");
                                                    // A KeyValuePair that is not found has a null Key,
                                                    // which is how presence is tested. A stored promo
                                                    // price replaces jd_price; otherwise jd_price is
                                                    // written with the current time.
                                                    KeyValuePair<string, string> pkv = PromoPriceList.Find(p => p.Key == JDSKU);
                                                    if (pkv.Key != null)
                                                        UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDSOPSetting.UNION_MALL_ID, shortSku, pkv.Value, "", DateTime.Now.ToString());
                                                    else
                                                    {
                                                        pkv = PromoPriceList.Find(p => p.Key == JDSKU);
                                                        if (pkv.Key != null)
                                                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDSOPSetting.UNION_MALL_ID, shortSku, pkv.Value, "", DateTime.Now.ToString());
                                                        else UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDSOPSetting.UNION_MALL_ID, shortSku, price, "", DateTime.Now.ToString());
                                                    }
                                                }
                                                else if (!otherSKutList.Contains(JDSKU))
                                                {
                                                    // Lines end in </br> because SendMail builds an HTML
                                                    // body. Shorter outer IDs are not saved at all.
                                                    stbSendMsg.AppendLine("商品编号:" + basedata + "  京东SKU:" + JDSKU + "</br>");
                                                    otherSKutList.Add(JDSKU);
                                                }
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            Log("商品编号:" + basedata + ",查询商品详细信息失败", "F");
                                            success = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Log("JDSOP商品上架的商品信息第" + i + "页获取失败", "F");
                            success = false;
                        }
                    }
                }
            }
            else
            {
                Log("JDSOP商品上架的商品信息获取失败","F");
                success = false;
            }

            // The summary mail is sent only when at least one short outer ID was found during the
            // whole run.
            if (stbSendMsg.Length > 0)
            {
                SendMail("京东 SOP 以下商品需要填写外部SKU", stbSendMsg.ToString());
            }
            
        }


        /// <summary>
        /// Follows the same listing and ware.get path as GetOnSale but without the status or poster
        /// handling. Failed calls wait three seconds and are retried up to five attempts in total,
        /// and each 15-character SKU prefix is saved only once.
        /// </summary>
        private void GetOnSaleSkuOnly()
        {
            bool success = true;
            StringBuilder stbSendMsg = new StringBuilder();
            List<string> skuList = new List<string>();
            List<string> otherSKutList = new List<string>();


            string api = "360buy.ware.listing.get";
            string page = "1";
            string pagesize = "100";
            string CID = "";


            string param = @"{""cid"":""" + CID + @""",""end_modified"":"""",""page"":""" + page + @""",""page_size"":""" + pagesize + @""",""start_modified"":""""}";
            JDSOPAPI jd = new JDSOPAPI();
            string callUrl = jd.GetUrlApi2(api, param);
            string xmlPrdSkuInfo = string.Empty;
            int trytimes = 0;
            bool bSuccess = false;
            // Allows up to five attempts. After an error text or an exception it polls the clock
            // for three seconds while calling Application.DoEvents, which keeps processing Windows
            // Forms messages on this thread. After five failures the last body is parsed anyway.
            while (trytimes < 5 && !bSuccess)
            {
                try
                {
                    jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);
                    if (xmlPrdSkuInfo.Contains("平台连接后端服务不可用") || xmlPrdSkuInfo.Contains("平台连接后端服务处理过程中出现未知异常信息"))
                    {
                        DateTime time = DateTime.Now.AddSeconds(3);
                        while (time.Ticks > DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }
                        trytimes++;
                    }
                    else
                    {
                        bSuccess = true;
                    }
                }
                catch (Exception)
                {
                    DateTime time = DateTime.Now.AddSeconds(3);
                    while (time.Ticks > DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    trytimes++;
                }
            }

            JObject jsonPrdSkuInfo;
            jsonPrdSkuInfo = (JObject)JObject.Parse(xmlPrdSkuInfo)["ware_listing_get_response"];
            int PageCount = 1;
            if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
            {
                if (Tools.Instance.Analysis(jsonPrdSkuInfo["total"].ToString()) != string.Empty && jsonPrdSkuInfo["total"].ToString() != "0")
                {
                    // Same page arithmetic as GetOnSale: total/100+1.
                    PageCount = int.Parse(Tools.Instance.Analysis(jsonPrdSkuInfo["total"].ToString())) / 100 + 1;
                    for (int i = 1; i <= PageCount; i++)
                    {
                        api = "360buy.ware.listing.get";
                        param = @"{""cid"":""" + CID + @""",""end_modified"":"""",""page"":""" + i + @""",""page_size"":""" + pagesize + @""",""start_modified"":""""}";
                        callUrl = jd.GetUrlApi2(api, param);
                        xmlPrdSkuInfo = string.Empty;
                        trytimes = 0;
                        bSuccess = false;
                        // Same five-attempt retry with three-second waits, applied to each listing
                        // page.
                        while (trytimes < 5 && !bSuccess)
                        {
                            try
                            {
                                jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);
                                if (xmlPrdSkuInfo.Contains("平台连接后端服务不可用") || xmlPrdSkuInfo.Contains("平台连接后端服务处理过程中出现未知异常信息"))
                                {
                                    DateTime time = DateTime.Now.AddSeconds(3);
                                    while (time.Ticks > DateTime.Now.Ticks)
                                    {
                                        Application.DoEvents();
                                    }
                                    trytimes++;
                                }
                                else
                                {
                                    bSuccess = true;
                                }
                            }
                            catch (Exception)
                            {
                                DateTime time = DateTime.Now.AddSeconds(3);
                                while (time.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                trytimes++;
                            }
                        }

                        jsonPrdSkuInfo = (JObject)JObject.Parse(xmlPrdSkuInfo)["ware_listing_get_response"];
                        if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
                        {
                            if (Tools.Instance.Analysis(jsonPrdSkuInfo["total"].ToString()) != string.Empty && jsonPrdSkuInfo["total"].ToString() != "0")
                            {
                                JArray infos = (JArray)jsonPrdSkuInfo["ware_infos"];
                                for (int j = 0; j < infos.Count; j++)
                                {
                                    string basedata = Tools.Instance.Analysis(infos[j]["ware_id"].ToString());
                                    string ItemSKU = Tools.Instance.Analysis((string)infos[j]["item_num"]);
                                    // As in GetOnSale, item_num values under 11 characters skip
                                    // the ware; ware_status is not read on this path.
                                    if (ItemSKU.Length >= 11)
                                    {
                                        ItemSKU = ItemSKU.Substring(0, 11);
                                        api = "360buy.ware.get";
                                        param = @"{""fields"":""""," + @"""ware_id"":""" + basedata + @"""}";
                                        callUrl = jd.GetUrlApi2(api, param);
                                        xmlPrdSkuInfo = string.Empty;
                                        trytimes = 0;
                                        bSuccess = false;
                                        // Five-attempt retry for ware.get. The body is cleared
                                        // before every attempt.
                                        while (trytimes < 5 && !bSuccess)
                                        {
                                            try
                                            {
                                                xmlPrdSkuInfo = "";
                                                jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);

                                                if (xmlPrdSkuInfo.Contains("平台连接后端服务不可用") || xmlPrdSkuInfo.Contains("平台连接后端服务处理过程中出现未知异常信息"))
                                                {
                                                    DateTime time = DateTime.Now.AddSeconds(3);
                                                    while (time.Ticks > DateTime.Now.Ticks)
                                                    {
                                                        Application.DoEvents();
                                                    }
                                                    trytimes++;
                                                }
                                                else
                                                {
                                                    bSuccess = true;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                DateTime time = DateTime.Now.AddSeconds(3);
                                                while (time.Ticks > DateTime.Now.Ticks)
                                                {
                                                    Application.DoEvents();
                                                }
                                                trytimes++;
                                                // After an exception the body is set to the
                                                // unavailable text. If all five attempts throw, this
                                                // non-JSON text is what gets parsed next.
                                                xmlPrdSkuInfo = "平台连接后端服务不可用";
                                            }
                                        }
                                        jsonPrdSkuInfo = (JObject)(JObject.Parse(xmlPrdSkuInfo)["ware_get_response"]);
                                        if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
                                        {
                                            JArray prdSkuInfo = (JArray)jsonPrdSkuInfo["ware"]["skus"];
                                            for (int index = 0; index < prdSkuInfo.Count; index++)
                                            {
                                                string JDSKU = Tools.Instance.Analysis(prdSkuInfo[index]["sku_id"].ToString());
                                                string sku = Tools.Instance.Analysis((string)prdSkuInfo[index]["outer_id"]);
                                                string price = Tools.Instance.Analysis((string)prdSkuInfo[index]["jd_price"]);
                                                int qty = Convert.ToInt32(prdSkuInfo[index]["stock_num"].ToString());
                                                if (sku.Length >= 15)
                                                {
                                                    string shortSku = sku.Substring(0, 15);
                                                    // Only the first SKU row for each 15-character
                                                    // prefix is stored. For example, of outer IDs
                                                    // 123456789012345S and 123456789012345M, only the S
                                                    // row is saved, linked, tagged and priced.
                                                    if (!skuList.Contains(shortSku))
                                                    {
                                                        skuList.Add(shortSku);
                                                        // Writes inventory under "101", the same key that
                                                        // GetOnSaleSkuListOnly cleared.
                                                        UMOnSaleBLL.Instance.SaveOnSaleInvy("101", sku, qty, "");
                                                        // Uses the mall ID overload of GetSku with the
                                                        // status fixed at "0".
                                                        UMProductBLL.Instance.GetSku(JDSOPSetting.UNION_MALL_ID, sku, JDSKU, "0");
                                                        // Records the link between the ware ID, the full
                                                        // outer ID and the JD SKU.
                                                        UMProductBLL.Instance.SaveStyleOutID(JDSOPSetting.UNION_MALL_ID, basedata, sku, JDSKU);
                                                        UMOnSaleBLL.Instance.AddTagSaleOnChannel(JDSOPSetting.UNION_MALL_CHANNEL, shortSku, "SLTAG");
                                                        // The promo price overrides jd_price when present,
                                                        // as in GetOnSale.
                                                        KeyValuePair<string, string> pkv = PromoPriceList.Find(p => p.Key == JDSKU);
                                                        if (pkv.Key != null)
                                                            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDSOPSetting.UNION_MALL_ID, shortSku, pkv.Value, "", DateTime.Now.ToString());
                                                        else
                                                        {
                                                            pkv = PromoPriceList.Find(p => p.Key == JDSKU);
                                                            if (pkv.Key != null)
                                                                UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDSOPSetting.UNION_MALL_ID, shortSku, pkv.Value, "", DateTime.Now.ToString());
                                                            else UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(JDSOPSetting.UNION_MALL_ID, shortSku, price, "", DateTime.Now.ToString());
                                                        }
                                                    }
                                                }
                                                else if (!otherSKutList.Contains(JDSKU))
                                                {
                                                    // Shorter outer IDs are reported once per JD SKU and
                                                    // are not stored.
                                                    stbSendMsg.AppendLine("商品编号:" + basedata + "  京东SKU:" + JDSKU + "</br>");
                                                    otherSKutList.Add(JDSKU);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Log("商品编号:" + basedata + ",查询商品详细信息失败", "F");
                                            success = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Log("JDSOP商品上架的商品信息第" + i + "页获取失败", "F");
                            success = false;
                        }
                    }
                }
            }
            else
            {
                Log("JDSOP商品上架的商品信息获取失败", "F");
                success = false;
            }

            if (stbSendMsg.Length > 0)
            {
                SendMail("京东 SOP 以下商品需要填写外部SKU", stbSendMsg.ToString());
            }

        }
        /// <summary>
        /// 尚未使用的商品促销特价-列表
        /// </summary>
        private void GetPrmotionPrice(string Page,bool isRecursion)
        {
            // Lists promotions with type 1 and status 5, ten per page. Each promotion's SKU prices
            // are then loaded through GetPriceByWareid.
            string api = "jingdong.seller.promotion.list";
            string pagesize = "10";
            string CID = "";

            string param = @"{""type"":""1"",""status"":""5"",""page"":""" + Page + @""",""size"":""" + pagesize + @"""}";
            JDSOPAPI jd = new JDSOPAPI();
            string callUrl = jd.GetUrlApi2(api, param);
            string xmlPrdSkuInfo = string.Empty;
            jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);

            JObject jsonPrdSkuInfo;
            // The response key is spelled "responce" and has to match the reply exactly.
            jsonPrdSkuInfo = (JObject)JObject.Parse(xmlPrdSkuInfo)["jingdong_seller_promotion_list_responce"];
            if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
            {
                string TotalCount = Tools.Instance.Analysis(jsonPrdSkuInfo["total_count"].ToString());
                // Ceiling division by the page size of 10. A total of 25 gives 2, and since 20 <
                // 25 the page count becomes 3. A total of 20 stays at 2.
                int TotalPage = Convert.ToInt32(TotalCount) / 10;
                string PageCount = TotalPage.ToString();
                if (TotalPage * 10 < Convert.ToInt32(TotalCount))
                    PageCount = (TotalPage + 1).ToString();
                JArray prdSkuInfo = (JArray)jsonPrdSkuInfo["promotion_v_o_s"];
                for (int index = 0; index < prdSkuInfo.Count; index++)
                {
                    string promid = Tools.Instance.Analysis(prdSkuInfo[index]["promo_id"].ToString());
                    // Loads page 1 of this promotion's SKUs, and that call fetches the promotion's
                    // remaining pages itself.
                    GetPriceByWareid(promid, "1", true);
                }
                // Only the page-1 call fans out to pages 2 to N, and it passes false, so no page
                // is requested twice and the recursion is one level deep.
                if (isRecursion)
                {
                    if (Convert.ToInt32(PageCount) >= 2)
                    {
                        for (int i = 2; i <= Convert.ToInt32(PageCount); i++)
                        {
                            GetPrmotionPrice(i.ToString(), false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据促销id获取促销商品的详细信息
        /// </summary>
        /// <param name="promid">促销id</param>
        private void GetPriceByWareid(string promid, string Page, bool isRecursion)
        {
            string api = "jingdong.seller.promotion.sku.list";
            string pagesize = "10";
            string CID = "";

            // Requests one page of ten SKUs for a single promo_id.
            string param = @"{""promo_id"":""" + promid + @""",""page"":""" + Page + @""",""size"":""" + pagesize + @"""}";
            JDSOPAPI jd = new JDSOPAPI();
            string callUrl = jd.GetUrlApi2(api, param);
            string xmlPrdSkuInfo = string.Empty;
            jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);

            JObject jsonPrdSkuInfo;
            jsonPrdSkuInfo = (JObject)JObject.Parse(xmlPrdSkuInfo)["jingdong_seller_promotion_sku_list_responce"];
            if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
            {
                string TotalCount = Tools.Instance.Analysis(jsonPrdSkuInfo["total_count"].ToString());
                // Same ceiling page count as GetPrmotionPrice: 25 SKUs give 3 pages.
                int TotalPage = Convert.ToInt32(TotalCount) / 10;
                string PageCount = TotalPage.ToString();
                if (TotalPage * 10 < Convert.ToInt32(TotalCount))
                    PageCount = (TotalPage + 1).ToString();

                JArray prdSkuInfo = (JArray)jsonPrdSkuInfo["promo_sku_v_o_s"];
                for (int index = 0; index < prdSkuInfo.Count; index++)
                {
                    string newskuid = Tools.Instance.Analysis(prdSkuInfo[index]["sku_id"].ToString());
                    string price = Tools.Instance.Analysis(prdSkuInfo[index]["promo_price"].ToString());
                    // Only the exact text "0.0" is skipped; other spellings of zero are stored.
                    if (price == "0.0")
                        continue;
                    // The first price seen for a sku_id wins, across all promotions and all pages.
                    var kv = PromoPriceList.Find(p => p.Key == newskuid);
                    if (kv.Key == null && price != "0.0")
                        PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, price));
                }
                // Same one-level fan-out: only the page-1 call requests pages 2 to N.
                if (isRecursion)
                {
                    if (Convert.ToInt32(PageCount) >= 2)
                    {
                        for (int i = 2; i <= Convert.ToInt32(PageCount); i++)
                        {
                            GetPriceByWareid(promid, i.ToString(), false);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 获取特价商品
        /// </summary>
        /// <param name="skuid">京东SKU</param>
        private void GetPromotionPrice(string skuid)
        {


            string api = "360buy.promotion.search";
            string page = "1";
            string pagesize = "20";
            string CID = "";


            // Queries the promotions for one JD SKU with the evt_status text given here. Only the
            // first page of 20 is read; no further pages are requested.
            string param = @"{""sku_id"":""" + skuid + @""",""evt_status"":""IN_PROGREE"",""page"":""" + page + @""",""page_size"":""" + pagesize + @"""}";
            JDSOPAPI jd = new JDSOPAPI();
            string callUrl = jd.GetUrlApi2(api, param);
            string xmlPrdSkuInfo = string.Empty;
            jd.invokeApi(callUrl, ref xmlPrdSkuInfo, true);

            JObject jsonPrdSkuInfo;
            jsonPrdSkuInfo = (JObject)JObject.Parse(xmlPrdSkuInfo)["promotion_search_response"];
            if (Tools.Instance.Analysis(jsonPrdSkuInfo["code"].ToString()) == "0")
            {
                // The promotion_search node is turned into a string and parsed again for each
                // field that is read from it.
                string promotion_search = jsonPrdSkuInfo["promotion_search"].ToString();
                JValue promotion_total = (JValue)JObject.Parse(promotion_search)["promotion_total"];
                // A promotion_total of "0" leaves PromoPriceList unchanged.
                if (promotion_total.ToString() != "0")
                {
                    JArray promotion_search_list = (JArray)JObject.Parse(promotion_search)["promotion_list"];
                    for (int index = 0; index < promotion_search_list.Count; index++)
                    {
                        // Each promotion carries its own product list. Every product with a
                        // non-"0.0" price is a candidate for the list.
                        JArray promotion_product_list = (JArray)promotion_search_list[index]["promotion_product_list"];
                        for (int index2 = 0; index2 < promotion_product_list.Count; index2++)
                        {
                            string newskuid = Tools.Instance.Analysis(promotion_product_list[index2]["sku_id"].ToString());
                            string price = Tools.Instance.Analysis(promotion_product_list[index2]["promo_price"].ToString());
                            if (price == "0.0")
                                continue;
                            // Adds the price only if the sku_id is not already present, so prices
                            // added earlier take precedence.
                            var kv = PromoPriceList.Find(p => p.Key == newskuid);
                            if (kv.Key == null && price != "0.0")
                                PromoPriceList.Add(new KeyValuePair<string, string>(newskuid, price));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="Title">主题</param>
        /// <param name="Message">消息</param>
        public void SendMail(string Title, string Message)
        {
            StringBuilder stbMsg = new StringBuilder();

            // Builds an HTML body from the title, the message, and the current Windows user and
            // machine name, with </br> between lines.
            stbMsg.AppendLine("<span>" + Title + ":");
            stbMsg.AppendLine("</br>");
            stbMsg.AppendLine("出错信息:");
            stbMsg.AppendLine("</br>");
            stbMsg.AppendLine(Message);
            stbMsg.AppendLine("</br>");
            stbMsg.AppendLine("操作人:" + Environment.UserName);
            stbMsg.AppendLine("</br>");
            stbMsg.AppendLine("操作机号:" + Environment.MachineName);
            stbMsg.AppendLine("</br>");
            stbMsg.AppendLine("</span>");

            // Three GetEmailRole lookups, each keyed by the mall ID with the codes "F", "T" and
            // "C", supply the first three arguments of SystemFunction.SendMail; title and body
            // follow.
            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(JDSOPSetting.UNION_MALL_ID, "C"), Title, stbMsg.ToString());

        }

        /// <summary>
        /// Has an empty body; calling it has no effect.
        /// </summary>
        public void GetOnSaleInvy(string styleID)
        {
            //无用
        }

        /// <summary>
        /// Has an empty body and returns at once.
        /// </summary>
        public void GetRate()
        {
            //无用
        }

        /// <summary>
        /// Ignores orderid and does nothing.
        /// </summary>
        public void GetRate(string orderid)
        {
            //无用
        }

        /// <summary>
        /// Has an empty body; no trace is fetched.
        /// </summary>
        public void GetLogisticsTrace()
        {
            //无用
        }

        /// <summary>
        /// Ignores orderid and has no effect.
        /// </summary>
        public void GetLogisticsTrace(string orderid)
        {
            //无用
        }

        /// <summary>
        /// Ignores keywords; the body is empty.
        /// </summary>
        public void DownloadInventory(string keywords)
        {
        }
    }
}
