/*
 * Synchronises a seller's catalogue with the Lazada seller API. It reads style, SKU, price, stock
 * and description data through UMProductBLL, UMLazadaProductBll and stored-procedure calls, builds
 * XML or key/value requests, and posts them through LazadaWebUtil.instance or LazadaAPI.instance.
 * Most operations load SKU and color tables for a style, group SKUs by color code and send one
 * request per color, returning a Response filled by GetWriteLog, which also writes each outcome to
 * the log table. Downloads page through GetProducts and write SellerSku, ShopSku and status back
 * with Lazada_UpdateSkun. A LazadaImageUtil caches uploaded images per color code, and the Excel
 * path fills per-market template tables that ExportExcel saves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Web;
using System.Data;
using Tiger.Common;
using UnionMallBll;
using CalriTra.Lazada;
using UnionMallSync.Lazada.bean;
using UnionMallSync.Lazada.bean.product;
using System.Collections;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ImageEit;
using System.Drawing;
using System.Drawing.Imaging;
using UnionMallEntity;

namespace UnionMallSync.Lazada
{
    /// <summary>
    /// 
    /// lazada产品类，该类有线程类通过反射调用。
    /// </summary>
    public class LazadaProduct : Handler, ISyncProduct
    {
        #region !!

        /// <summary>
        /// Category ids collected by InsertChilProperty while GetCategoryTree runs and read by that
        /// method's later loops. Items are only ever added to this list in the code here, so a
        /// second GetCategoryTree call on the same instance also walks the ids gathered by the
        /// first.
        /// </summary>
        List<string> allcate = new List<string>();

        /// <summary>
        /// Loads a saved category-tree reply from a fixed local file and picks one root category by
        /// name. It collects the ids of that root's second-level categories that have children,
        /// runs a stored procedure for each, then fetches attributes from the API. Selectable
        /// attributes and their options are recorded through UMProductBLL, but only for the single
        /// hard-coded category id that passes the filter in the attribute loop.
        /// </summary>
        public void GetCategoryTree()
        {
            // Read joins the file's lines without separators. This is harmless for JSON, where
            // line breaks appear only as whitespace between tokens.
            string path = Read("F:\\\\pro.txt");
            JObject jsonObj = JObject.Parse(path);
            // The file must hold the API's success envelope, with SuccessResponse.Body being the
            // array of root categories; any other shape makes one of these casts fail.
            JObject success = (JObject)jsonObj["SuccessResponse"];
            JArray arr = (JArray)success["Body"];

            // Stops at the first root whose name matches exactly, including case and spacing;
            // roots after it are not read.
            foreach (JObject row in arr)
            {
                string name = row["name"].ToString();

                if (name == "Bags and Travel")
                {
                    JArray childCategories = (JArray)row["children"];
                    InsertProperty(childCategories);
                    break;
                }
            }

            // Each collected id is embedded in the stored-procedure call text with single quotes
            // doubled, so an id containing a quote still forms one string literal.
            foreach (var cate in allcate)
            {
                string sql = "lazada_fixEspdcg '" + cate.Replace("'", "''") + "'";
                DBClient.NonQuery(sql);
            }

            foreach (string cate in allcate)
            {
                // Only this one category id goes on to the attribute fetch; every other collected
                // id is skipped.
                if (cate != "4375")
                {
                    continue;
                }
                List<LazadaAttributes> listSizeModel = new List<LazadaAttributes>();
                List<LazadaAttributes> listColorModel = new List<LazadaAttributes>();

                KeyValuePair<string, string> kv = new KeyValuePair<string, string>("PrimaryCategory", cate);
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv);
                // A reply containing the word error, in any case, is retried once. If the second
                // reply also contains it, this category is skipped without recording anything.
                string resCate = LazadaWebUtil.instance.MakeReuqestByPost("GetCategoryAttributes", list);
                if (resCate.ToLower().Contains("error"))
                {
                    resCate = LazadaWebUtil.instance.MakeReuqestByPost("GetCategoryAttributes", list);
                }
                if (resCate.ToLower().Contains("error"))
                {
                    continue;
                }
                // ConvetModel turns the raw reply into attribute models carrying name,
                // isMandatory, attributeType, inputType and options, which the filters below read.
                List<LazadaAttributes> attributeList = LazadaAttributes.ConvetModel(resCate);

                List<LazadaAttributes> listMustModel = new List<LazadaAttributes>();
                List<LazadaAttributes> listNotMustModel = new List<LazadaAttributes>();
                // Attribute names containing the lower-case words size or color go into the
                // optional list first. This check is case-sensitive, unlike the ToLower checks
                // further down.
                foreach (var att in attributeList)
                {
                    if (att.name.Contains("size") || att.name.Contains("color"))
                    {
                        listNotMustModel.Add(att);
                    }
                }
                // Mandatory attributes, and any attribute whose name mentions color in any case,
                // join the mandatory list only when attributeType is normal. Attributes with
                // isMandatory 0 are also added to the optional list, so an optional size or color
                // attribute can appear twice there.
                foreach (var item in attributeList)
                {
                    if (item.isMandatory == "1" || item.name.ToLower().Contains("color"))
                    {
                        if (item.attributeType == "normal")
                        {
                            listMustModel.Add(item);
                        }
                        
                    }
                    //可以不选
                    if (item.isMandatory == "0")
                    {
                        listNotMustModel.Add(item);
                    }
                }

                // From the mandatory list, brand, size and warranty attributes are dropped and
                // only singleSelect ones are kept. These are the attributes stored in the loop at
                // the end.
                foreach (var item in listMustModel)
                {
                    string tmpName = item.name.ToLower();
                    if (tmpName.Contains("brand") || tmpName.Contains("size") || tmpName.Contains("warranty"))
                    {
                        continue;
                    }
                    if (item.inputType == "singleSelect")
                    {
                        listSizeModel.Add(item);
                    }

                }
                foreach (var item in listNotMustModel)
                {
                    string tmpName = item.name.ToLower();
                    if (tmpName.Contains("brand") || tmpName.Contains("size"))
                    {
                        continue;
                    }
                    if (item.inputType == "singleSelect")
                    {
                        listColorModel.Add(item);
                    }
                }
                int i = 0;
                // Each kept attribute is stored with a 1-based sort number; for example the third
                // kept attribute gets sortNum 3. Its options are written only when the attribute
                // insert reports success.
                if (listSizeModel.Count > 0)
                {
                    for (int index = 0; index < listSizeModel.Count; index++)
                    {
                        LazadaAttributes att = listSizeModel[index];
                        string sortNum = (index + 1).ToString();
                        bool isSuc = UMProductBLL.Instance.Lazada_AddInUnprph(att.name, cate, sortNum);
                        if (isSuc)
                        {
                            for (int j = 0; j < att.options.Count; j++)
                            {
                                LazadaAttributesOptions option = att.options[j];
                                string optionsort = (j + 1).ToString();
                                // Options are stored with their own 1-based position j+1 together
                                // with the parent attribute's sortNum. Options of the second
                                // attribute are therefore tied to sort number 2.
                                UMProductBLL.Instance.Lazada_AddInUnprpd(option.name, cate, optionsort, sortNum);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Visits each first-level child of the chosen root and hands that child's children array
        /// down, together with the child's id. Only the next level is inspected; deeper levels are
        /// not walked.
        /// </summary>
        private void InsertProperty(JArray rootArr)
        {
            foreach (JObject obj in rootArr)
            {
                string cateID = obj["categoryId"].ToString();
                string Name = obj["name"].ToString();
                if (!LazadaWebUtil.instance.IsInCate(cateID, Name))
                {
                }
                JArray chilArr = (JArray)obj["children"];
                if (chilArr.Count > 0)
                {
                    InsertChilProperty(chilArr, cateID);
                }
                else
                {
                }
            }

        }
        /// <summary>
        /// Adds a category id to allcate only when that node has at least one child, so leaf
        /// categories at this level are not collected.
        /// </summary>
        private void InsertChilProperty(JArray chilArr, string parentCateID)
        {
            foreach (JObject obj in chilArr)
            {
                string cateID = obj["categoryId"].ToString();
                string Name = obj["name"].ToString();
                if (!LazadaWebUtil.instance.IsInCate(cateID, Name))
                {
                }
                JArray chilArr2 = (JArray)obj["children"];
                if (chilArr2.Count > 0)
                {
                    allcate.Add(cateID);
                }
                else
                {

                }
            }
        }
        /// <summary>
        /// Reads a text file with Encoding.Default and returns all of its lines concatenated, with
        /// the line terminators removed.
        /// </summary>
        public string Read(string path)
        {
            StreamReader sr = new StreamReader(path, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                sb.Append(line.ToString());
            }
            return sb.ToString();
        }
        /// <summary>
        /// Fetches a category's attribute definitions and returns those whose name contains size or
        /// color_family, case-sensitively. It returns null when the reply is empty, or when it
        /// still contains error after one retry. Callers treat null or fewer than two entries as a
        /// category lacking one of the two and try the parent category. Example: attributes size,
        /// color_family and brand yield a two-item list.
        /// </summary>
        private List<LazadaAttributes> GetSizeColorByAPI(string cateID)
        {
            KeyValuePair<string, string> kv = new KeyValuePair<string, string>("PrimaryCategory", cateID);
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(kv);
            string res = LazadaWebUtil.instance.MakeReuqestByPost("GetCategoryAttributes", list);
            // An empty or null reply returns null straight away, without the retry used for error
            // replies.
            if (!string.IsNullOrEmpty(res))
            {
                if (res.ToLower().Contains("error"))
                {
                    res = LazadaWebUtil.instance.MakeReuqestByPost("GetCategoryAttributes", list);
                }
                if (res.ToLower().Contains("error"))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            
            List<LazadaAttributes> attributeList = LazadaAttributes.ConvetModel(res);

            List<LazadaAttributes> listSizeModel = new List<LazadaAttributes>();
            List<LazadaAttributes> listDescModel = new List<LazadaAttributes>();
            if (attributeList != null)
            {
                foreach (var att in attributeList)
                {
                    if (att != null && !string.IsNullOrEmpty(att.name))
                    {
                        // The name must contain color_family, not merely color, so other
                        // color-named attributes are left out of the returned list.
                        if (att.name.Contains("size") || att.name.Contains("color_family"))
                        {
                            listSizeModel.Add(att);
                        }
                        if (att.name.Contains("desc"))
                        {
                            listDescModel.Add(att);
                        }
                    }
                }
            }

            return listSizeModel;
        }

        #endregion

        #region
        /// <summary>
        /// Pages through GetProducts for one market and status filter within a creation-time
        /// window, 20 products per page. Every SKU is logged, written through Lazada_UpdateSkun and
        /// added to the returned table. The first empty page ends the download. A reply without
        /// SuccessResponse ends it with an error Response, and SKUs already written stay written.
        /// </summary>
        public Response DownloadLazadaSkuByTime(string market,DateTime createdAfter,DateTime createdBefore, out DataTable dataTable, string filter = "live")
        {
            dataTable = new DataTable();
            // Only the sku column is filled below; lazadasku and status stay empty in every row
            // added.
            dataTable.Columns.Add("sku");
            dataTable.Columns.Add("lazadasku");
            dataTable.Columns.Add("status");
            // Times are formatted with the invariant culture, a literal T between date and time,
            // and the local time-zone offset.
            string createdAfterText = createdAfter.ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            string createdBeforeText = createdBefore.ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);


            Response response = new Response();
            // The offset is the page index times the page size, so page 0 asks from 0 and page 3
            // from 60. The 100000 cap bounds the number of pages requested.
            int nums = 20;
            for (int i = 0; i < 100000; i++)
            {
                string offset = (i * nums).ToString();
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", filter);
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", nums.ToString());
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("CreatedAfter", createdAfterText);
                KeyValuePair<string, string> kv5 = new KeyValuePair<string, string>("CreatedBefore", createdBeforeText);
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv4);
                list.Add(kv5);
                // This overload takes the market as its first argument. The reply is then tested
                // only for the SuccessResponse text.
                string res = LazadaWebUtil.instance.MakeReuqestByPost(market,"GetProducts", list);
                if (res.Contains("SuccessResponse"))
                {
                    // ConvetToModel maps the products and their SKU lists. Each SKU's SellerSku,
                    // ShopSku and Status feed the writes below.
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(res);
                    // An empty page means the offset has passed the last product in the window, so
                    // paging stops.
                    if (lazadaItems.Count == 0)
                    {
                        break;
                    }
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "下载商品编码失败 :" + res;
                        return GetWriteLog(response,"",errMsg,false);
                    }
                    foreach (var product in lazadaItems)
                    {
                        if (product.skuList.Count > 0)
                        {

                            foreach (var sku in product.skuList)
                            {
                                string message = LazadaSetting.site + " " +market+ "   下载商品编码成功 :" + sku.SellerSku + "  " + sku.ShopSku + "  " + sku.Status;
                                // Each SKU is logged as a success entry, so a large catalogue
                                // writes one log row per SKU.
                                GetWriteLog(response, sku.SellerSku, message, true);
                                UMProductBLL.Instance.Lazada_UpdateSkun(market, sku.SellerSku, string.Empty, 
                                    sku.ShopSku, sku.Status);
                                DataRow skurow = dataTable.NewRow();
                                skurow["sku"] = sku.SellerSku;
                                dataTable.Rows.Add(skurow);
                            }
                        }
                    }
                }
                else
                {
                    string errMsg = LazadaSetting.site + "下载商品编码失败 :" + res;
                    return GetWriteLog(response, "", errMsg, false);
                }
            }
            response.IsError = false;
            return response;
        }
        /// <summary>
        /// 下载sku，并且更新数据库库存表sku字段，条码字段保持为空
        /// </summary>
        /// <param name="market"></param>
        /// <param name="skuid"></param>
        /// <returns></returns>
        public Response DownLoadLazadaSku(string market, string skuid = "")
        {
            if (market == LazadaSetting.market_MY)
            {
            }

            string createdAfterText;
            Response response;
            int nums;
            // Looks back 10 days from now. Only live products created after that point are
            // requested, 20 per page, and each SKU's ShopSku and status are written through
            // Lazada_UpdateSkun. No table is built here.
            DateTime nowt = DateTime.Now;
            nowt = nowt.AddDays(-10);
            createdAfterText = nowt.ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            response = new Response();
            nums = 20;

            // Same paging as DownloadLazadaSkuByTime but with a cap of 1000000 pages. The first
            // empty page ends it, and any non-success reply returns an error Response.
            for (int i = 0; i < 1000000; i++)
            {
                string offset = (i * nums).ToString();
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", "live");
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", nums.ToString());
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                KeyValuePair<string, string> kv5 = new KeyValuePair<string, string>("CreatedAfter", createdAfterText);
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv5);
                string result = LazadaWebUtil.instance.MakeReuqestByPost(market,"GetProducts", list);
                if (result.Contains("SuccessResponse"))
                {
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                    if (lazadaItems.Count == 0)
                    {
                        break;
                    }
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "下载商品编码失败 :" + result;
                        return GetWriteLog(response, "", errMsg, false);
                    }
                    foreach (var product in lazadaItems)
                    {
                        if (product.skuList.Count > 0)
                        {
                            foreach (var sku in product.skuList)
                            {
                                UMProductBLL.Instance.Lazada_UpdateSkun(market, sku.SellerSku, string.Empty, 
                                    sku.ShopSku, sku.Status);
                            }
                        }
                        

                    }

                }
                else
                {
                    string errMsg = LazadaSetting.site + "下载商品编码失败 :" + result;
                    return GetWriteLog(response, "", errMsg, false);
                }
                
            }
            response.IsError = false;
            return response;
        }
        /// <summary>
        /// 下载sku，并且更新数据库库存表sku字段，条码字段保持为空
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response DownLoadLazadaSkuByStyle(string market, string styleID)
        {
            string createdAfterText;
            Response response;
            int nums;
            DateTime nowt = DateTime.Now;
            nowt = nowt.AddDays(-16);
            createdAfterText = nowt.ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            response = new Response();
            nums = 20;

            // Pages of 20 are requested until an empty page arrives, and every SKU of every
            // returned product is written under the given market.
            for (int i = 0; i < 1000000; i++)
            {
                string offset = (i * nums).ToString();
                // Filter all asks for products in every status, not only live ones.
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", "all");
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", nums.ToString());
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                // The search term is the first eight characters of styleID. A styleID shorter than
                // eight characters makes Substring throw before any request is sent.
                KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("Search", styleID.Substring(0, 8));
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv4);
                string result = LazadaWebUtil.instance.MakeReuqestByPost(market,"GetProducts", list);
                if (result.Contains("SuccessResponse"))
                {
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                    if (lazadaItems.Count == 0)
                    {
                        break;
                    }
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "下载商品编码失败 :" + result;
                        return GetWriteLog(response, "", errMsg, false);
                    }
                    foreach (var product in lazadaItems)
                    {
                        if (product.skuList.Count > 0)
                        {
                            foreach (var sku in product.skuList)
                            {
                                UMProductBLL.Instance.Lazada_UpdateSkun(market, sku.SellerSku, string.Empty, 
                                    sku.ShopSku, sku.Status);
                            }
                        }
                    }
                }
                else
                {
                    string errMsg = LazadaSetting.site + "下载商品编码失败 :" + result;
                    return GetWriteLog(response, "", errMsg, false);
                }

            }
            response.IsError = false;
            return response;
        }

        #endregion

        #region 更新图片、库存、html、颜色 ok
        public void UpdateImage(string styleID)
        {

        }
        /// <summary>
        /// 更新图片
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response UpdateImageByStyleID(string market,string styleID)
        {
            Response response = new Response();
            // Accepts an 11-character style or a 13-character style-plus-color id. A 15-character
            // id is rejected here, and every other length goes to the style branch below.
            if (styleID.Length == 15)
            {
                string errMsg = LazadaSetting.site + "更新图片失败 " + styleID + "请输入11位或13位";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            string style = string.Empty;

            // For a 13-character id the first 11 characters are the style and the last two pick
            // one color. For example, 11 style characters followed by 01 update only SKUs of color
            // 01.
            if (styleID.Length == 13)
            {
                style = styleID.Substring(0, 11);
                // The upload check uses the passed market and the 11-character style.
                bool isUploadStyle = Tools.Instance.Lazada_IsUpload(market, string.Empty, style);
                if (!isUploadStyle)
                {
                    string message = LazadaSetting.site + "更新图片失败 " + styleID + "还没上款";
                    return GetWriteLog(response, styleID, message, true);
                }
            }
            else
            {
                style = styleID;
                // This branch checks the upload state against the MY market, whatever market was
                // passed.
                bool isUploadStyle = Tools.Instance.Lazada_IsUpload("MY", string.Empty, styleID);
                if (!isUploadStyle)
                {
                    string message = LazadaSetting.site + "更新图片失败 " + styleID + "还没上款";
                    return GetWriteLog(response, styleID, message, true);
                }
            }
            // Lazada_Getsku returns SKUs in table 0 and the style's colors in table 1. A null set
            // is reported through GetWriteLog as a success with a not-yet-uploaded message, not as
            // an error.
            DataSet resSet = UMProductBLL.Instance.Lazada_Getsku(market, style);
            if (resSet == null)
            {
                string errMsg = LazadaSetting.site + "更新图片 " + style + "失败:还没上款";
                return GetWriteLog(response, styleID, errMsg, true);
            }
           
            // One LazadaImageUtil serves all colors. UploadImage can then return the list it
            // stored for a color code, so later SKUs of the same color reuse the first SKU's
            // images.
            LazadaImageUtil imageUtil = new LazadaImageUtil();
            DataTable colorTable = resSet.Tables[1];
            DataTable skuTable = resSet.Tables[0];

            // One request is built per color row; SKUs are matched to the color through the color
            // column of table 0.
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaItem lazadaItem = new LazadaItem();
                string curColor = colorRow["color"].ToString();


                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string sku = skuRow["sku"].ToString();
                    string color = skuRow["color"].ToString();
                    if (color != curColor)
                    {
                        continue;
                    }
                    if (styleID.Length == 13)
                    {
                        // style + color rebuilds the 13-character id, so only SKUs of the
                        // requested color pass this check.
                        if (styleID != style + color)
                        {
                            continue;
                        }
                    }
                    LazadaSku lazadaSku = new LazadaSku();
                    lazadaSku.SellerSku = sku;
                    lazadaSku.imageList = new List<string>();
                    // GetImage with a market returns at most one URL, the first image that
                    // migrated, so each SKU gets a single image here.
                    lazadaSku.imageList = GetImage(market, style, color, imageUtil);
                    // A null or empty image list means no images are cached or uploaded. That stops
                    // the whole update.
                    if (lazadaSku.imageList == null || lazadaSku.imageList.Count == 0)
                    {
                        string errMsg = LazadaSetting.site + "更新图片失败 " + curColor + "图片不齐全";
                        return GetWriteLog(response, styleID, errMsg, false);
                    }
                    lazadaItem.skuList.Add(lazadaSku);
                }
                // One SetImages request is sent per color. The first failing color ends the run
                // and later colors are not sent.
                if (lazadaItem.skuList.Count > 0)
                {
                    string message = string.Empty;
                    bool isSuc = UploadImageAction(market, "SetImages", lazadaItem, ref message);
                    if (isSuc)
                    {
                    }
                    else
                    {
                        string errMsg = LazadaSetting.site + "更新图片 " + styleID + "失败:" + message;
                        return GetWriteLog(response, styleID, errMsg, false);
                    }
                }
            }
            response.IsError = false;
            return response;
        }
        /// <summary>
        /// Builds a Request/Product XML with the item's attributes and, for each SKU, its SellerSku
        /// and Images list, then posts it as the given action. A success reply, or an error reply
        /// mentioning both SellerSku and exist, returns true. Other error replies put the Errors
        /// part of ErrorResponse.Body into message. Any exception, including a reply that is not
        /// valid JSON, is caught and returned as false with its full text.
        /// </summary>
        private bool UploadImageAction(string market, string action, LazadaItem product, ref string message)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;

                // The declaration is added first so it precedes the Request root in the saved
                // text.
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmldecl);

                XmlElement XmlEle = xmlDoc.CreateElement("Request");
                xmlDoc.AppendChild(XmlEle);

                XmlNode productNode = xmlDoc.CreateElement("Product");

                XmlNode attributesNode = xmlDoc.CreateElement("Attributes");

                // product.Attributes is enumerated without a null check, so the caller must supply
                // a list, even an empty one.
                foreach (var selAtt in product.Attributes)
                {
                    attributesNode.AppendChild(GetElementByNameAndValue(xmlDoc, selAtt.name, selAtt.value));
                }
                productNode.AppendChild(attributesNode);

                XmlNode sksNode = xmlDoc.CreateElement("Skus");

                foreach (var sku in product.skuList)
                {
                    XmlNode skuNode = xmlDoc.CreateElement("Sku");

                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", sku.SellerSku));
                    XmlNode imageNode = xmlDoc.CreateElement("Images");

                    // Each image URL becomes its own Image element inside the SKU's Images node,
                    // in list order.
                    foreach (var curImage in sku.imageList)
                    {
                        imageNode.AppendChild(GetElementByNameAndValue(xmlDoc, "Image", curImage));
                    }
                    skuNode.AppendChild(imageNode);
                    sksNode.AppendChild(skuNode);
                }
                productNode.AppendChild(sksNode);
                XmlEle.AppendChild(productNode);

                // ConvertXmlToString uses a writer with no encoding, so the declaration comes out
                // without an encoding attribute. The Replace inserts encoding UTF-8 into the
                // declaration text that is posted.
                string xmlStr = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");
                // The image update is posted to the market whose images were migrated.
                string res = LazadaWebUtil.instance.MakeReuqestByPost(market, action, xmlStr);
                if (res.Contains("SuccessResponse"))
                {
                    return true;
                }
                else if (res.Contains("ErrorResponse"))
                {
                    // An error saying a SellerSku already exists is treated as success.
                    if (res.Contains("SellerSku") && res.Contains("exist"))
                    {
                        return true;
                    }
                    // Errors is taken as raw JSON text, so message holds the whole error array
                    // rather than one message.
                    JObject jsonObj = JObject.Parse(res);
                    JObject error = (JObject)jsonObj["ErrorResponse"];
                    JObject bodyObj = (JObject)error["Body"];
                    string errContent = bodyObj["Errors"].ToString();
                    message = errContent.ToString();
                    return false;
                }
                else
                {
                    message = res;
                    return false;
                }
            }
            catch (Exception e)
            {
                // e.ToString() keeps the stack trace in message, not just the exception text.
                message = e.ToString();
                return false;
            }
        }
        /// <summary>
        /// 更新lazada商品库
        /// </summary>
        /// <param name="market"></param>
        /// <param name="action"></param>
        /// <param name="product"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool UpdatePriceAction(string market, string action, LazadaItem product, ref string message)
        {
            // Builds a price body with SellerSku and Price per SKU, adds SalePrice, SaleStartDate
            // and SaleEndDate only when they are non-empty, posts it as the given action, and
            // judges the result from the reply text. On success, message receives the whole reply.
            // An error about an existing SellerSku also counts as success; other errors return
            // their Errors text.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;

                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmldecl);

                XmlElement XmlEle = xmlDoc.CreateElement("Request");
                xmlDoc.AppendChild(XmlEle);

                XmlNode productNode = xmlDoc.CreateElement("Product");

                XmlNode sksNode = xmlDoc.CreateElement("Skus");

                foreach (var sku in product.skuList)
                {
                    XmlNode skuNode = xmlDoc.CreateElement("Sku");
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", sku.SellerSku));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "Price", sku.price));
                    // Empty sale fields are left out entirely rather than sent as empty elements.
                    // The original-price update in UpdateOriginalPrice therefore sends Price
                    // alone.
                    if (sku.SalePrice != null && sku.SalePrice.Length > 0)
                    {
                        skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SalePrice", sku.SalePrice));
                    }
                    if (sku.SaleStartDate != null && sku.SaleStartDate.Length > 0)
                    {
                        skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SaleStartDate", sku.SaleStartDate));
                    }
                    if (sku.SaleEndDate != null && sku.SaleEndDate.Length > 0)
                    {
                        skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SaleEndDate", sku.SaleEndDate));
                    }
                    sksNode.AppendChild(skuNode);
                }
                productNode.AppendChild(sksNode);
                XmlEle.AppendChild(productNode);

                string xmlStr = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");
                string res = LazadaWebUtil.instance.MakeReuqestByPost(market, action, xmlStr);
                try
                {
                    JObject jsonObj = JObject.Parse(res);
                    string str = jsonObj.ToString();
                    JsonSerializerSettings settings = new JsonSerializerSettings {

                    };
                    LazadaResponse response = JsonConvert.DeserializeObject<LazadaResponse>(jsonObj.ToString());
                    if (response.SuccessResponse != null)
                    {
                        
                    }
                }
                catch (Exception)
                {

                }
               
                // The result is decided from substrings of the raw reply, so a reply that is not
                // JSON still reaches the final else and is returned whole in message.
                if (res.Contains("SuccessResponse"))
                {
                    message = res;
                    return true;
                }
                else if (res.Contains("ErrorResponse"))
                {
                    // A SellerSku-exists error returns true and still hands the full reply back in
                    // message.
                    if (res.Contains("SellerSku") && res.Contains("exist"))
                    {
                        message = res;
                        return true;
                    }
                    // Only error replies that do not mention an existing SellerSku are parsed
                    // here; a parse failure falls to the outer catch.
                    JObject jsonObj = JObject.Parse(res);
                    JObject error = (JObject)jsonObj["ErrorResponse"];
                    JObject bodyObj = (JObject)error["Body"];
                    string errContent = bodyObj["Errors"].ToString();
                    message = errContent.ToString();
                    return false;
                }
                else
                {
                    message = res;
                    return false;
                }
            }
            catch (Exception e)
            {
                message = e.ToString();
                return false;
            }
        }
        /// <summary>
        /// 更新lazada商品库
        /// </summary>
        /// <param name="market"></param>
        /// <param name="action"></param>
        /// <param name="product"></param>
        /// <param name="lazadaResponse"></param>
        /// <param name="errMsg"></param>
        private void UpdatePriceAction(string market, string action, LazadaItem product, out LazadaResponse lazadaResponse,out string errMsg)
        {
            // Sends the same request as the ref overload, but returns the reply deserialized into
            // LazadaResponse and leaves success checks to the caller. errMsg is empty when the
            // reply parses. A parse failure gives null plus the raw reply and the exception
            // message. A failure while building or posting gives null plus the exception message.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;

                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmldecl);

                XmlElement xmlEle = xmlDoc.CreateElement("Request");
                xmlDoc.AppendChild(xmlEle);

                XmlNode productNode = xmlDoc.CreateElement("Product");

                XmlNode sksNode = xmlDoc.CreateElement("Skus");

                foreach (var sku in product.skuList)
                {
                    XmlNode skuNode = xmlDoc.CreateElement("Sku");
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", sku.SellerSku));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "Price", sku.price));
                    if (sku.SalePrice != null && sku.SalePrice.Length > 0)
                    {
                        skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SalePrice", sku.SalePrice));
                    }
                    if (sku.SaleStartDate != null && sku.SaleStartDate.Length > 0)
                    {
                        skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SaleStartDate", sku.SaleStartDate));
                    }
                    if (sku.SaleEndDate != null && sku.SaleEndDate.Length > 0)
                    {
                        skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SaleEndDate", sku.SaleEndDate));
                    }
                    sksNode.AppendChild(skuNode);
                }
                productNode.AppendChild(sksNode);
                xmlEle.AppendChild(productNode);

                string xmlStr = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");
                string res = LazadaWebUtil.instance.MakeReuqestByPost(market, action, xmlStr);
                try
                {
                    JObject jsonObj = JObject.Parse(res);
                    string str = jsonObj.ToString();
                    JsonSerializerSettings settings = new JsonSerializerSettings
                    {

                    };
                    // Both out values are assigned on every path, as the language requires for out
                    // parameters.
                    LazadaResponse response = JsonConvert.DeserializeObject<LazadaResponse>(jsonObj.ToString());
                    errMsg = string.Empty;
                    lazadaResponse = response;
                }
                catch (Exception dw)
                {
                    lazadaResponse = null;
                    errMsg = "返回信息:" + res + "     " + dw.Message;
                }
            }
            catch (Exception e)
            {
                lazadaResponse = null;
                errMsg = e.Message;
            }
        }
        /// <summary>
        /// Pushes on-hand stock for a style, or for one SKU when given a 15-character id, with one
        /// UpdatePriceQuantity request per color. Stock rows come from Lazada_GetInvy and SKUs from
        /// Lazada_Getsku. The first failing color returns an error Response, and colors already
        /// sent stay updated.
        /// </summary>
        public Response UpdateStockByStyle(string market,string styleID)
        {
            // site is LAZADA_ plus the market and is only used in messages.
            string site = "LAZADA_" + market;
            Response response = new Response();
            string style = string.Empty;

            // A 15-character id is a full SKU whose first 11 characters are the style; every other
            // length is used as the style itself.
            if (styleID.Length == 15)
            {
                style = styleID.Substring(0, 11);
            }
            else
            {
                style = styleID;
            }
            Response response2 = new Response();

            // Lazada_GetInvy is retried while it returns null: one first call plus up to three
            // more, four in all, before giving up.
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetInvy(style);
            int times = 0;
            while (invyTable == null)
            {
                if (times == 3)
                {
                    break;
                }
                invyTable = UMProductBLL.Instance.Lazada_GetInvy(style);
                times++;
            }
            if (invyTable == null)
            {
                string errMsg = site + " 更新库存 " + styleID + "失败,无法获得库存 ";
                return GetWriteLog(response2, styleID, errMsg, false);
            }
           
            // Table 1 lists the style's colors and table 0 its SKUs, both carrying a color column
            // used for grouping.
            DataSet resSet = UMProductBLL.Instance.Lazada_Getsku(market, style);
            if (resSet == null)
            {
                string errMsg = site + " 更新库存 " + styleID + " 失败还没上款";
                return GetWriteLog(response2, styleID, errMsg, true);
            }

            DataTable colorTable = resSet.Tables[1];
            DataTable skuTable = resSet.Tables[0];

            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaItem lazadaItem = new LazadaItem();
                lazadaItem.skuList = new List<LazadaSku>();
                string curColor = colorRow["color"].ToString();

                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string color = skuRow["color"].ToString();
                    string sku = skuRow["sku"].ToString();

                    if (color != curColor)
                    {
                        continue;
                    }
                    else
                    {
                        // With a single-SKU id, only the SKU equal to styleID is added, and the
                        // inner loop stops after it.
                        if (styleID.Length == 15)
                        {
                            if (sku == styleID)
                            {
                                LazadaSku lazadaSku = new LazadaSku();
                                // The Select filter wraps the SKU in quotes, and only the first
                                // matching row's onhand value is used.
                                DataRow[] rows = invyTable.Select("sku = '" + sku + "'");
                                foreach (DataRow row in rows)
                                {
                                    string countStock = row["onhand"].ToString();
                                    lazadaSku.quantity = countStock;
                                    lazadaSku.SellerSku = sku;
                                    break;
                                }
                                lazadaItem.skuList.Add(lazadaSku);
                                break;
                            }
                        }
                        else
                        {
                            LazadaSku lazadaSku = new LazadaSku();
                            DataRow[] rows = invyTable.Select("sku = '" + sku + "'");
                            // A SKU with no inventory row is sent with quantity 0, so missing
                            // stock data zeroes that listing.
                            if (rows.Length == 0)
                            {
                                lazadaSku.quantity = "0";
                                lazadaSku.SellerSku = sku;
                            }
                            else
                            {
                                foreach (DataRow row in rows)
                                {
                                    string countStock = row["onhand"].ToString();
                                    lazadaSku.quantity = countStock;
                                    lazadaSku.SellerSku = sku;
                                    break;
                                }
                            }
                            lazadaItem.skuList.Add(lazadaSku);
                        }

                    }
                }
                // Colors with nothing to send, such as every color but the requested one in
                // single-SKU mode, are not posted.
                if (lazadaItem.skuList.Count > 0)
                {
                    string lsitcontent = string.Empty;
                    foreach (var itm in lazadaItem.skuList)
                    {
                        lsitcontent = lsitcontent + itm.SellerSku + " ";
                    }
                    // The SKU list is logged before the request, so a failed push still shows
                    // which SKUs were attempted.
                    GetWriteLog(styleID, "开始更新库存: " + lsitcontent);
                    string message = string.Empty;
                    bool isSuc = UpdateStockAction(market, lazadaItem.skuList, ref message);
                    if (!isSuc)
                    {
                        message = site + " 更新库存 " + styleID + " 失败:" + message;
                        return GetWriteLog(response2, styleID, message, false);
                    }
                    else
                    {
                        message = site + " 更新库存 " + styleID + " 成功";
                        // Each successful color is logged, and the same Response is set to success
                        // once all colors are done.
                        GetWriteLog(response2, styleID, message, true);
                    }
                }

            }
            response2.IsError = false;
            return response2;
        }
        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="market"></param>
        /// <param name="skuList"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool UpdateStockAction(string market, List<LazadaSku> skuList, ref string message)
        {
            // Sends SellerSku and Quantity for each SKU as UpdatePriceQuantity and retries until
            // the reply contains SuccessResponse. A successful reply containing Warning still
            // returns true, but its text is put in message for the caller. A reply that never
            // succeeds is returned whole in message.
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(xmldecl);

            XmlElement XmlEle = xmlDoc.CreateElement("Request");
            xmlDoc.AppendChild(XmlEle);

            XmlNode productNode = xmlDoc.CreateElement("Product");
            XmlNode sksNode = xmlDoc.CreateElement("Skus");

            foreach (var sku in skuList)
            {
                XmlNode skuNode = xmlDoc.CreateElement("Sku");

                skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", sku.SellerSku));
                skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "Quantity", sku.quantity));
                sksNode.AppendChild(skuNode);
            }
            productNode.AppendChild(sksNode);
            XmlEle.AppendChild(productNode);

            string xmlStr = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");
            string res = LazadaWebUtil.instance.MakeReuqestByPost(market,"UpdatePriceQuantity", xmlStr);

            int times = 0;
            // Each retry resends the same XML. times counts the retries, so the loop exits after
            // the third retry even if the reply still fails: four posts at most.
            while (!res.Contains("SuccessResponse"))
            {
                if (times == 3)
                {
                    break;
                }
                res = LazadaWebUtil.instance.MakeReuqestByPost(market, "UpdatePriceQuantity", xmlStr);
                times++;
            }
            if (res.Contains("SuccessResponse"))
            {
                if (res.Contains("Warning"))
                {
                    message = res;
                }
                return true;
            }
            else
            {
                message = res;
                return false;
            }
        }

        /// <summary>
        /// 把内页中的图片链接换成lazada的图片链接
        /// </summary>
        /// <param name="market"></param>
        /// <param name="htmlContent"></param>
        public void ChangHtmlLink(string market, ref string htmlContent)
        {
            // Finds image links on the configured image host, ignoring case. The ending group is
            // an alternation, so a match ends either in .jpg or in the bare letters gif.
            string pattern = "http://images.example\\S*[^'\"\\s>](?:\\.jpg|gif)";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(htmlContent);
            if (matches.Count > 0)
            {
                for (int i = 0; i < matches.Count; i++)
                {
                    string link = matches[i].ToString();
                    string path = link;
                    // The link becomes a share path: forward slashes turn into backslashes and the
                    // web host prefix is swapped for the file-server prefix, so UploadFile reads
                    // the file from the share.
                    path = path.Replace("/", "\\");
                    path = path.Replace("http:\\\\images.example", "\\\\fileserver.example");
                    string result = LazadaWebUtil.instance.UploadFile("UploadImage", path);
                    // An empty reply, or one containing error, leaves that link unchanged in the
                    // HTML; later links are still processed.
                    if (result.Length == 0 || result.ToLower().Contains("error"))
                    {
                        continue;
                    }
                    // The 1-based match index is passed as the image position. Replace swaps every
                    // occurrence of the link, so repeated copies of one link are all replaced
                    // after its first successful upload.
                    LazadaItemImage imageItem = LazadaItemImage.ConvetToImageItem(result, (i + 1).ToString(), "");
                    if (imageItem != null)
                    {
                        htmlContent = htmlContent.Replace(link, imageItem.imageUrl);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a copy of the HTML list in the same order and with the same color keys. Image
        /// links are rehosted through ChangHtmlLink for the MY market, and the fixed widths 880px
        /// and 750px become 100%.
        /// </summary>
        private List<KeyValuePair<string, string>> MatchHtmlContent(LazadaHtml htmlModel)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> pair in htmlModel.htmlList)
            {
                string content = pair.Value;
                ChangHtmlLink(LazadaSetting.market_MY, ref content);
                // Only these two pixel widths are rewritten; any other width in the HTML is kept
                // as it is.
                if (content.Contains("880px"))
                {
                    content = content.Replace("880px", "100%");
                }
                if (content.Contains("750px"))
                {
                    content = content.Replace("750px", "100%");
                }
                list.Add(new KeyValuePair<string, string>(pair.Key, content));
            }
            return list;
        }
        /// <summary>
        /// Applies the same rewriting as MatchHtmlContent, but only to entries whose key equals
        /// targetColor. An unknown color returns an empty list, which callers treat as no
        /// description for that color.
        /// </summary>
        private List<KeyValuePair<string, string>> MatchHtmlContentByColor(LazadaHtml htmlModel, string targetColor)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> pair in htmlModel.htmlList)
            {
                if (pair.Key != targetColor)
                {
                    continue;
                }
                string content = pair.Value;
                ChangHtmlLink(LazadaSetting.market_MY, ref content);
                if (content.Contains("880px"))
                {
                    content = content.Replace("880px", "100%");
                }
                if (content.Contains("750px"))
                {
                    content = content.Replace("750px", "100%");
                }
                list.Add(new KeyValuePair<string, string>(pair.Key, content));
            }
            return list;
        }

        /// <summary>
        /// 更新html颜色文字
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response UpdateProductHtml(string market, string styleID)
        {
            // Resends the description HTML of every already-listed color of a style with
            // UpdateProduct. It checks the category and reads the color, SKU and color-state
            // tables from Lazada_GetSkuInfoByStyleID. It then fetches the HTML per color through
            // Gethtml with fallbacks, rewrites links and widths, and sends one request per color
            // marked as existing.
            Response response = new Response();
            string cateID = string.Empty;
            cateID = GetCateInfo(styleID);
            // GetCateInfo returns an empty string when no category is stored, which stops the
            // update before any API call.
            if (cateID.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "没有选择category!";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            string site = "LAZADA_" + market;
            // The site key for data lookup is LAZADA_ plus the market, so each market reads its
            // own SKU state.
            DataSet resSet = UMProductBLL.Instance.Lazada_GetSkuInfoByStyleID(site, styleID);
            DataTable colorTable = resSet.Tables[0];
            DataTable skuTable = resSet.Tables[1];
            DataTable inVyTable = resSet.Tables[2];
            // Table 3's first row carries a validation message. Any non-empty text aborts the
            // update, and the rows of the last table supply error codes joined with commas, e.g.
            // codes A and B give A,B,.
            DataRow messageRow = resSet.Tables[3].Rows[0];
            string message = messageRow["message"].ToString();

            if (message.Length > 0)
            {
                string errValues = string.Empty;
                DataTable errtable = resSet.Tables[resSet.Tables.Count - 1];
                if (errtable != null && errtable.Rows.Count > 0)
                {
                    foreach (DataRow r in errtable.Rows)
                    {
                        errValues = errValues + r["errValue"].ToString() + ",";
                    }
                }
                string errMsg = LazadaSetting.site + "更新内页 " + styleID + "失败,原因:" + message + " code:" + errValues;
                return GetWriteLog(response, styleID, errMsg, false);
            }
            // Existence is checked against LazadaSetting.site, while the SKU data above was read
            // with the market-specific site.
            DataTable existSkuTable = UMProductBLL.Instance.Lazada_GetExistSku(LazadaSetting.site, styleID);
            if (existSkuTable == null)
            {
                string errMsg = LazadaSetting.site + "更新内页 " + styleID + "失败,原因:该款式还没上款";
                return GetWriteLog(response, styleID, errMsg, true);
            }
            List<LazadaUploadItem> uploadList = new List<LazadaUploadItem>();
            // One upload item is made per row of table 2, and each item gets every SKU row; the
            // color filter is applied later, when the rows are read.
            foreach (DataRow colorRow in inVyTable.Rows)
            {
                LazadaUploadItem lazadaUploadItem = new LazadaUploadItem();
                lazadaUploadItem.rowList = new List<DataRow>();
                string color = colorRow["colorCode"].ToString();
                string exist = colorRow["exist"].ToString();
                lazadaUploadItem.exist = exist;
                lazadaUploadItem.color = color;
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string curColor = colorRow["colorCode"].ToString();
                    lazadaUploadItem.rowList.Add(skuRow);
                }
                lazadaUploadItem.colorName = colorRow["colorName"].ToString();
                uploadList.Add(lazadaUploadItem);
            }
            LazadaHtml htmlModel = new LazadaHtml();
            foreach (LazadaUploadItem uploadItem in uploadList)
            {
                // Each color is seeded with an empty body, keyed by color code, before Gethtml
                // runs on the model.
                htmlModel.htmlList.Add(new KeyValuePair<string, string>(uploadItem.color, string.Empty));
            }
            string msg = string.Empty;
            // Gethtml is tried for MY in English, then GB in English, then GB with its last flag
            // set. Each fallback runs only when the previous call returned the literal text null.
            string cmd = LazadaWebUtil.instance.Gethtml(htmlModel, LazadaSetting.market_MY, "EN", styleID, false,ref msg);
            if (cmd == "null")
            {
                cmd = LazadaWebUtil.instance.Gethtml(htmlModel, "GB", "EN", styleID, false,ref msg);
            }
            if (cmd== "null")
            {
                cmd = LazadaWebUtil.instance.Gethtml(htmlModel, "GB", "EN", styleID, true,ref msg);
            }
            List<KeyValuePair<string, string>> modlst = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> pair in htmlModel.htmlList)
            {
                string content = pair.Value;
                // Links are rehosted for the market being updated, unlike MatchHtmlContent, which
                // passes MY.
                ChangHtmlLink(market,ref content);
                content = content.Replace("880px", "100%");
                content = content.Replace("750px", "100%");
                modlst.Add(new KeyValuePair<string, string>(pair.Key, content));
            }
            // The rewritten list replaces the model's list, so the per-color loop below reads
            // converted HTML.
            htmlModel.htmlList = modlst;

            foreach (LazadaUploadItem uploadItem in uploadList)
            {
                // Colors marked N are not listed yet and are skipped; this update only touches
                // existing colors.
                if (uploadItem.exist == "N")
                {
                    continue;
                }
                List<string> remarkSku = new List<string>();
                LazadaItem product = new LazadaItem();
                product.PrimaryCategory = cateID;
                product.skuList = new List<LazadaSku>();
              
                foreach (DataRow skuRow in uploadItem.rowList)
                {
                    string sku = skuRow["sku"].ToString().Trim();
                    string colorName = skuRow["colorName"].ToString().Trim();
                    string curColor = skuRow["colorCode"].ToString().Trim();
                    // rowList holds every SKU of the style, so this check keeps only the SKUs of
                    // the current color.
                    if (curColor != uploadItem.color)
                    {
                        continue;
                    }

                    if (uploadItem.exist == "N")
                    {
                        continue;
                    }
                    LazadaSku lazadaSku = new LazadaSku();
                    lazadaSku.SellerSku = sku;
                    product.skuList.Add(lazadaSku);
                    remarkSku.Add(sku);
                }
                product.Attributes = new List<LazadaSelectAttribute>();
                Dictionary<string, string> attributes = new Dictionary<string, string>();

                foreach (KeyValuePair<string, string> pair in htmlModel.htmlList)
                {
                    string key = pair.Key;
                    if (key == uploadItem.color)
                    {
                        // Only a description attribute is sent, taken from the first HTML entry
                        // for the color.
                        attributes.Add("description", pair.Value);
                        break;
                    }
                }
                foreach (KeyValuePair<string, string> pair in attributes)
                {
                    LazadaSelectAttribute attribute = new LazadaSelectAttribute();
                    attribute.name = pair.Key;
                    attribute.value = pair.Value;
                    product.Attributes.Add(attribute);
                }
                string message2 = string.Empty;
                // The first color that fails stops the loop; colors already sent keep their new
                // HTML.
                bool isSuc = LazadaAPI.instance.UpdateProductHtmlAction(market,product, "UpdateProduct", ref message2);
                if (!isSuc)
                {
                    message2 = LazadaSetting.site + "更新内页 " + styleID + "失败,原因:" + message2;
                    return GetWriteLog(response, styleID, message2, false);
                }

            }
            response.IsError = false;
            return response;
        }
        /// <summary>
        /// 更新颜色ok
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response UpdateProductColor(string market,string styleID)
        {
            // Renames each color's SKUs to the English product name plus the color name and sets
            // their color_family, with one UpdateProduct request per color. Color attributes are
            // looked up for the style's category, falling back to the parent category unless the
            // category is flagged as special.
            Response response = new Response();
            string cateID = string.Empty;
            cateID = GetCateInfo(styleID);
            if (cateID.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新颜色失败 " + styleID + "没有选择category!";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            string nameEn = string.Empty;
            // GetName joins brand, type, middle name and style; an empty result means no name row
            // exists for the style.
            string sname = GetName(styleID, ref nameEn);
            if (sname.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新颜色失败 " + styleID + "请填写EN名字";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            string site ="LAZADA_" + market;

            // Table 0 holds colors with colorCode, colorName and colorFamily; table 1 holds SKUs
            // with colorCode.
            DataSet skuInfoSet = UMProductBLL.Instance.Lazada_GetExistSkuInfo(styleID,site,market);
            if (skuInfoSet == null)
            {
                string errMsg = LazadaSetting.site + "更新颜色 " + styleID + "失败!请查看该cate:" + cateID + "是否已经有效";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            DataTable colorTable = skuInfoSet.Tables[0];
            DataTable skuTable = skuInfoSet.Tables[1];

            DataTable existSkuTable = UMProductBLL.Instance.Lazada_GetExistSku(LazadaSetting.site, styleID);
            if (existSkuTable == null)
            {
                string errMsg = LazadaSetting.site + "更新颜色 " + styleID + "失败,原因:该款式还没上款";
                return GetWriteLog(response, styleID, errMsg, true);
            }
            // Returns the category's size and color_family attributes, or null when the fetch
            // fails.
            List<LazadaAttributes> listSizeModel = GetSizeColorByAPI(cateID);

            bool isSpecailCate = LazadaWebUtil.instance.CheckIsSpecailCate(cateID);

            if (!isSpecailCate)
            {
                // Fewer than two size/color attributes means the category lacks one of them, so
                // the parent category is tried; a second shortfall ends with an error. For a
                // category flagged as special, no fallback runs.
                if (listSizeModel == null || listSizeModel.Count < 2)
                {
                    string parentCate2 = LazadaWebUtil.instance.GetParentCate(cateID, LazadaSetting.site);
                    listSizeModel = GetSizeColorByAPI(parentCate2);
                    if (listSizeModel == null || listSizeModel.Count < 2)
                    {
                        listSizeModel = GetSizeColorByAPI(parentCate2);
                        string errMsg = LazadaSetting.site + "更新颜色 " + styleID + "失败!请查看该cate:" + cateID + "是否已经有效";
                        return GetWriteLog(response, styleID, errMsg, false);
                    }
                }
            }

            LazadaAttributes sizeAtt = null;
            LazadaAttributes colorAtt = null;
            // An attribute whose name contains size becomes sizeAtt, and any other whose name
            // contains color becomes colorAtt. When several match, the last one wins. color_family
            // contains color, so it lands in colorAtt.
            foreach (var item in listSizeModel)
            {
                if (item.name.Contains("size"))
                {
                    sizeAtt = item;
                }
                else if (item.name.Contains("color"))
                {
                    colorAtt = item;
                }
                else
                {

                }
            }

            // Each color row produces one request carrying that color's SKUs and the new name.
            foreach (DataRow colorRow in colorTable.Rows)
            {
                string skuName = sname + " ";
                string color = colorRow["colorCode"].ToString();
                string curColorName = colorRow["colorName"].ToString();
                string curColorFamily = colorRow["colorFamily"].ToString();

                List<string> remarkSku = new List<string>();
                LazadaItem product = new LazadaItem();
                product.PrimaryCategory = cateID;
                product.skuList = new List<LazadaSku>();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string sku = skuRow["sku"].ToString().Trim();
                    string curColor = skuRow["colorCode"].ToString();
                    if (curColor != color)
                    {
                        continue;
                    }
                    LazadaSku lazadaSku = new LazadaSku();
                    lazadaSku.SellerSku = sku;
                    product.skuList.Add(lazadaSku);
                    remarkSku.Add(sku);
                }
                product.Attributes = new List<LazadaSelectAttribute>();
                Dictionary<string, string> attributes = new Dictionary<string, string>();

                // Example: English name Brand Type Mid ABCDEFGH with color name Red gives Brand
                // Type Mid ABCDEFGH Red, used for both name and name_ms.
                skuName = skuName + curColorName;
                attributes.Add("name", skuName);
                attributes.Add("name_ms", skuName);
                //已经变更为subcate控制，所以这里没有颜色属性的话，应该返回错误
                if (colorAtt == null)
                {
                    string errMsg = LazadaSetting.site + "更新颜色失败 " + styleID + "失败,原因:该类目没有颜色属性";
                    return GetWriteLog(response, styleID, errMsg, false);
                }
                // The color's family text is matched against the category's color options. No
                // match leaves color_family out of the request instead of failing.
                string colorFamily = GetColorNameByAttributes(curColorFamily, colorAtt);
                if (colorFamily.Length > 0)
                {
                    attributes.Add("color_family", colorFamily);
                }
                addProductProperty(attributes, ref product);
                string message = string.Empty;
                // The first failing color returns at once; colors before it keep their new names.
                bool isSuc = LazadaAPI.instance.UpdateProductHtmlAction(market,product, "UpdateProduct", ref message);
                if (!isSuc)
                {
                    message = LazadaSetting.site + "更新颜色失败 " + styleID + "失败,原因:" + message;
                    return GetWriteLog(response, styleID, message, false);
                }

            }
            response.IsError = false;
            return response;
        }

        #endregion

        #region 保养款

        /// <summary>
        /// 价格库存更新
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response MaintainStyle(string styleID)
        {
            // Adds missing colors and missing sizes of an already-listed style on the MY site. A
            // first pass creates each color not yet listed with CreateProduct, linked to the
            // style's associated SKU. A second pass adds, for existing colors, only the SKUs not
            // yet listed, linked to that color's first listed SKU. Both passes share one image
            // cache and one list of converted HTML, and any failure to prepare a SKU or call the
            // API ends the run with an error Response.
            LazadaImageUtil imageUtil = new LazadaImageUtil();
            // The cache starts empty for this run; UploadImage adds one entry per color code it
            // handles.
            imageUtil.imageList = new List<KeyValuePair<string, List<LazadaItemImage>>>();
            Response response = new Response();
            string cateID = string.Empty;
            cateID = GetCateInfo(styleID);
            if (cateID.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "没有选择category!";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            string nameEn = string.Empty;
            string sname = GetName(styleID, ref nameEn);
            if (sname.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "请填写EN名字";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            // Data is read for the MY site here, whatever market the style is sold in.
            string site = "LAZADA_MY";
            DataSet resSet = UMProductBLL.Instance.Lazada_GetSkuInfoByStyleID(site, styleID);
            DataTable colorTable = resSet.Tables[0];
            DataTable skuTable = resSet.Tables[1];
            DataTable inVyTable = resSet.Tables[2];
            DataRow messageRow = resSet.Tables[3].Rows[0];
            string message = messageRow["message"].ToString();
            if (message.Length > 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "失败,原因:" + message;
                return GetWriteLog(response, styleID, errMsg, false);
            }

            string association = string.Empty;
            // The associated SKU links new colors to the existing product; without one nothing can
            // be added, so the run stops.
            association = UMProductBLL.Instance.Lazada_GetAssociatedSku(styleID);
            if (association.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "失败,原因:该款式没有关联sku";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            DataTable existSkuTable = UMProductBLL.Instance.Lazada_GetExistSku(LazadaSetting.site, styleID);
            if (existSkuTable == null)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "失败,原因:该款式还没上款";
                return GetWriteLog(response, styleID, errMsg, true);
            }
            // This inventory table supplies onhand quantities in SetSku, overriding the invy
            // column of each SKU row.
            DataTable inVyTable2 = UMProductBLL.Instance.Lazada_GetInvy(styleID);
            if (inVyTable2 == null)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "失败,原因：获取库存失败";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            List<LazadaAttributes> listSizeModel = GetSizeColorByAPI(cateID);

            bool isSpecailCate = LazadaWebUtil.instance.CheckIsSpecailCate(cateID);

            if (!isSpecailCate)
            {
                if (listSizeModel == null || listSizeModel.Count < 2)
                {
                    string parentCate2 = LazadaWebUtil.instance.GetParentCate(cateID, LazadaSetting.site);
                    listSizeModel = GetSizeColorByAPI(parentCate2);
                    if (listSizeModel == null || listSizeModel.Count < 2)
                    {
                        listSizeModel = GetSizeColorByAPI(parentCate2);
                        string errMsg = LazadaSetting.site + "上新款 " + styleID + "获取颜色尺码失败!请查看该cate:" + cateID + "是否已经有效";
                        return GetWriteLog(response, styleID, errMsg, false);
                    }
                }
            }
            LazadaAttributes sizeAtt = null;
            LazadaAttributes colorAtt = null;
            foreach (var item in listSizeModel)
            {
                if (item.name.Contains("size"))
                {
                    sizeAtt = item;
                }
                else if (item.name.Contains("color"))
                {
                    colorAtt = item;
                }
                else
                {

                }
            }
            // A missing color attribute stops the run before any product is built.
            if (colorAtt == null)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleID + "失败,原因：获取不了颜色";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            List<LazadaUploadItem> uploadList = new List<LazadaUploadItem>();
            // Grouping works as in UpdateProductHtml, and colorType is kept as well for the
            // color_family match.
            foreach (DataRow colorRow in inVyTable.Rows)
            {
                LazadaUploadItem lazadaUploadItem = new LazadaUploadItem();
                lazadaUploadItem.rowList = new List<DataRow>();
                string colorCode = colorRow["colorCode"].ToString();
                string RowName = colorRow["exist"].ToString();
                lazadaUploadItem.exist = RowName;
                lazadaUploadItem.color = colorCode;
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string curColor = colorRow["colorCode"].ToString();
                    lazadaUploadItem.rowList.Add(skuRow);
                }
                lazadaUploadItem.colorName = colorRow["colorName"].ToString();
                lazadaUploadItem.colorType = colorRow["colorType"].ToString();
                uploadList.Add(lazadaUploadItem);
            }

            LazadaHtml lazadaHtml = new LazadaHtml();
            foreach (LazadaUploadItem uploadItem in uploadList)
            {
                lazadaHtml.htmlList.Add(new KeyValuePair<string, string>(uploadItem.color, string.Empty));
            }

            string message2 = string.Empty;
            // message2 receives text from Gethtml and is later sent as short_description for every
            // color. The result text decides the GB fallbacks.
            string result = LazadaWebUtil.instance.Gethtml(lazadaHtml, LazadaSetting.market_MY, "EN", styleID, false,ref message2);
            if (result == "null")
            {
                result = LazadaWebUtil.instance.Gethtml(lazadaHtml, "GB", "EN", styleID, false, ref message2);
            }
            if (result == "null")
            {
                result = LazadaWebUtil.instance.Gethtml(lazadaHtml, "GB", "EN", styleID, true, ref message2);
            }
            LazadaHtml modelHtml = new LazadaHtml();
            string failColors = string.Empty;
            string successColors = string.Empty;
            foreach (LazadaUploadItem uploadItem in uploadList)
            {
                // First pass: colors marked Y already exist and are left for the second pass.
                if (uploadItem.exist == "Y")
                {
                    continue;
                }
                string skuName = sname + " ";
                List<string> remarkSku = new List<string>();

                LazadaItem product = new LazadaItem();
                product.PrimaryCategory = cateID;
                product.skuList = new List<LazadaSku>();
                foreach (DataRow skuRow in uploadItem.rowList)
                {
                    string sku = skuRow["sku"].ToString().Trim();
                    string colorName = skuRow["colorName"].ToString().Trim();
                    string curColor = skuRow["colorCode"].ToString().Trim();
                    if (curColor != uploadItem.color)
                    {
                        continue;
                    }
                    LazadaSku lazadaSku = new LazadaSku();
                    // oprice becomes the regular price and nprice the sale price, valid from now
                    // for one year. A run at 10:00 gives a sale window ending at 10:00 on the same
                    // day next year, both in local time.
                    lazadaSku.price = skuRow["oprice"].ToString();
                    lazadaSku.SalePrice = skuRow["nprice"].ToString();
                    lazadaSku.SaleStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    lazadaSku.SaleEndDate = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm");
                    string message3 = string.Empty;
                    // SetSku fills dimensions, stock, images, size and color family; a failure
                    // returns at once with its message.
                    bool isSuc = SetSku(skuRow, lazadaSku, sname, styleID, sizeAtt, colorAtt, imageUtil, inVyTable2, ref message3);
                    if (!isSuc)
                    {
                        return GetWriteLog(response, styleID, message3, false);
                    }
                    product.skuList.Add(lazadaSku);
                    remarkSku.Add(sku);
                }
                skuName = skuName + uploadItem.colorName;

                product.Attributes = new List<LazadaSelectAttribute>();
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("name", skuName);
                attributes.Add("name_ms", skuName);
                attributes.Add("short_description", message2);
                attributes.Add("brand", "Selbevo");
                // model is the first eight characters of the style id.
                attributes.Add("model", styleID.Substring(0, 8));
                attributes.Add("warranty_type", "No Warranty");
                string colorFamily = string.Empty;
                if (colorAtt != null)
                {
                    colorFamily = GetColorNameByAttributes(uploadItem.colorType, colorAtt);
                }
                // A color whose colorType matches no option is noted in failColors and skipped, so
                // the remaining colors still get created.
                if (colorFamily.Length == 0)
                {
                    failColors = failColors + uploadItem.color + ",";
                    continue;
                }
                if (colorFamily.Length > 0)
                {
                    attributes.Add("color_family", colorFamily);
                }
                // The color's HTML is converted once and kept in modelHtml, so the second pass can
                // reuse it without converting again.
                List<KeyValuePair<string, string>> pairList = MatchHtmlContentByColor(lazadaHtml, uploadItem.color);
                foreach (KeyValuePair<string, string> pair in pairList)
                {
                    string key = pair.Key;
                    if (key == uploadItem.color)
                    {
                        modelHtml.htmlList.Add(pair);
                    }
                }

                foreach (KeyValuePair<string, string> pair in modelHtml.htmlList)
                {
                    string key = pair.Key;
                    if (key == uploadItem.color)
                    {
                        attributes.Add("description", pair.Value);
                        break;
                    }
                }
                addProductProperty(attributes, ref product);
                // Extra properties come from the first color row's property column, written as
                // name:value pairs separated by semicolons.
                string productPro = colorTable.Rows[0]["property"].ToString();

                addProductProperty(productPro, ref product);
                string message4 = string.Empty;
                // The create request links the new color to the style's associated SKU; a false
                // result ends the run with the returned message.
                bool isSuc2 = EditProductAction(product, "CreateProduct", association, ref message4);
                if (!isSuc2)
                {
                    message4 = LazadaSetting.site + "更新商品 " + styleID + "失败,原因:" + message4;
                    return GetWriteLog(response, styleID, message4, false);
                }

                // After a color is created, each of its SKUs is written through Lazada_UpdateSkun
                // for MY with empty values in the other three fields.
                foreach (string sku in remarkSku)
                {
                    UMProductBLL.Instance.Lazada_UpdateSkun(LazadaSetting.market_MY, sku, string.Empty, string.Empty, string.Empty);
                }

                successColors = successColors + uploadItem.color + ",";
            }

            List<string> successSkus = new List<string>();
            string failColors2 = string.Empty;
            string sucSkus = string.Empty;

            foreach (LazadaUploadItem uploadItem in uploadList)
            {
                // Second pass: only existing colors. Within them, SKUs already listed are skipped,
                // and the first of them becomes the associated SKU for the new sizes.
                if (uploadItem.exist == "N")
                {
                    continue;
                }
                string associatedSku = string.Empty;
                string skuName = sname + " ";
                List<string> remarkSku = new List<string>();
                LazadaItem product = new LazadaItem();
                product.PrimaryCategory = cateID;
                product.skuList = new List<LazadaSku>();
                foreach (DataRow skuRow in uploadItem.rowList)
                {
                    string sku = skuRow["sku"].ToString().Trim();
                    string colorName = skuRow["colorName"].ToString().Trim();
                    string curColor = skuRow["colorCode"].ToString().Trim();
                    string existSku2 = skuRow["exist"].ToString().Trim();
                    if (curColor != uploadItem.color)
                    {
                        continue;
                    }
                    // exist here is the SKU's own flag, separate from the color's flag checked
                    // above.
                    if (existSku2 == "Y")
                    {
                        if (associatedSku.Length == 0)
                        {
                            associatedSku = sku;
                        }
                        continue;
                    }
                    LazadaSku lazadaSku = new LazadaSku();
                    lazadaSku.price = skuRow["oprice"].ToString();
                    lazadaSku.SalePrice = skuRow["nprice"].ToString();
                    lazadaSku.SaleStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    lazadaSku.SaleEndDate = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm");
                    string message5 = string.Empty;
                    bool isSuc3 = SetSku(skuRow, lazadaSku, sname, styleID, sizeAtt, colorAtt, imageUtil, inVyTable2, ref message5);
                    if (!isSuc3)
                    {
                        return GetWriteLog(response, styleID, message5, false);
                    }
                    product.skuList.Add(lazadaSku);
                    remarkSku.Add(sku);
                    successSkus.Add(sku);
                }
                // A color whose sizes are all listed yields no SKUs and sends nothing.
                if (product.skuList.Count == 0)
                {
                    continue;
                }
                skuName = skuName + uploadItem.colorName;
                product.Attributes = new List<LazadaSelectAttribute>();
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("name", skuName);
                attributes.Add("name_ms", skuName);
                attributes.Add("short_description", message2);
                attributes.Add("brand", "Selbevo");
                attributes.Add("model", styleID.Substring(0, 8));
                attributes.Add("warranty_type", "No Warranty");
                string colorFamily = string.Empty;
                if (colorAtt != null)
                {
                    colorFamily = GetColorNameByAttributes(uploadItem.colorType, colorAtt);
                }

                if (colorFamily.Length > 0)
                {
                    attributes.Add("color_family", colorFamily);
                }
                string html = string.Empty;
                // The HTML is looked up in modelHtml first. If the first pass did not convert this
                // color, it is converted now and stored for reuse.
                if (modelHtml.htmlList.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in modelHtml.htmlList)
                    {
                        if (pair.Key == uploadItem.color)
                        {
                            html = pair.Value;
                            break;
                        }
                    }
                    if (html.Length == 0)
                    {
                        List<KeyValuePair<string, string>> pairList = MatchHtmlContentByColor(lazadaHtml, uploadItem.color);
                        foreach (KeyValuePair<string, string> pair in pairList)
                        {
                            if (pair.Key == uploadItem.color)
                            {
                                modelHtml.htmlList.Add(pair);
                                html = pair.Value;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    List<KeyValuePair<string, string>> pairList = MatchHtmlContentByColor(lazadaHtml, uploadItem.color);
                    foreach (KeyValuePair<string, string> pair in pairList)
                    {
                        if (pair.Key == uploadItem.color)
                        {
                            modelHtml.htmlList.Add(pair);
                            html = pair.Value;
                            break;
                        }
                    }
                }
                // No HTML for the color ends the whole run, since a description is sent with every
                // added size.
                if (html.Length == 0)
                {
                    return GetWriteLog(response, styleID, "补码失败，原因：获取颜色" + uploadItem.color + "内页失败", false);
                }
                attributes.Add("description", html);
                addProductProperty(attributes, ref product);
                string productPro = colorTable.Rows[0]["property"].ToString();

                addProductProperty(productPro, ref product);
                string message6 = string.Empty;
                // The new sizes are posted to MY through AddSkuProductAction, linked to the
                // color's first listed SKU.
                bool isSuc4 = AddSkuProductAction(product, "CreateProduct", associatedSku, ref message6);
                if (!isSuc4)
                {
                    message6 = LazadaSetting.site + "更新商品 " + styleID + "失败,原因:" + message6;
                    return GetWriteLog(response, styleID, message6, false);
                }

                foreach (string sku in remarkSku)
                {
                    UMProductBLL.Instance.Lazada_UpdateSkun(LazadaSetting.market_MY, sku, string.Empty, string.Empty, string.Empty);
                }
                // Appends the color code and its new SKUs, joined and terminated by |, to the
                // success text.
                sucSkus = sucSkus + "颜色:" + uploadItem.color + " 尺码:" + GetStrByList(product) + ",";
            }
            // Each later assignment replaces ErrMsg, so the text logged is the last non-empty part
            // in the order: failed colors, added colors, failed sizes, added sizes.
            response.ErrMsg = "补色补码完成 ";
            if (failColors.Length > 0)
            {
                response.ErrMsg = " 补色失败的色:" + failColors;
            }
            if (successColors.Length > 0)
            {
                response.ErrMsg = " 成功补的色:" + successColors;
            }
            if (failColors2.Length > 0)
            {
                response.ErrMsg = "  补码失败的:" + failColors2;
            }
            if (sucSkus.Length > 0)
            {
                response.ErrMsg = "  补码成功的:" + sucSkus;
            }
            response.IsError = false;
            // The summary is written to LazadaLog with status Y.
            UMProductBLL.Instance.LazadaLog(styleID, "Y", response.ErrMsg);
            return response;
        }
        /// <summary>
        /// 取得商品下所有sku,以|分隔
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public string GetStrByList(LazadaItem product)
        {
            // Joins SellerSkus with a | after each one, so A and B give A|B|; an empty list gives
            // an empty string.
            if (product.skuList.Count == 0)
            {
                return string.Empty;
            }
            string skus = string.Empty;
            foreach (LazadaSku sku in product.skuList)
            {
                skus = skus + sku.SellerSku + "|";
            }
            return skus;
        }
        /// <summary>
        /// Builds one upload item per color row, recording colorCode, exist and colorName, and
        /// gives every item all SKU rows; readers must filter rowList by colorCode themselves.
        /// </summary>
        private List<LazadaUploadItem> GetUploadList(DataTable colorTable, DataTable skuTable)
        {
            List<LazadaUploadItem> uploadList = new List<LazadaUploadItem>();
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaUploadItem lazadaUploadItem = new LazadaUploadItem();
                lazadaUploadItem.rowList = new List<DataRow>();
                string color = colorRow["colorCode"].ToString();
                string exist = colorRow["exist"].ToString();
                lazadaUploadItem.exist = exist;
                lazadaUploadItem.color = color;
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string curColor = colorRow["colorCode"].ToString();
                    lazadaUploadItem.rowList.Add(skuRow);
                }
                lazadaUploadItem.colorName = colorRow["colorName"].ToString();
                uploadList.Add(lazadaUploadItem);
            }
            return uploadList;
        }
        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private Response UpdatePromtionPrice(string styleID)
        {
            return null;
        }
        /// <summary>
        /// 设置sku信息
        /// </summary>
        /// <param name="row"></param>
        /// <param name="skuModel"></param>
        /// <param name="productName"></param>
        /// <param name="styleID"></param>
        /// <param name="sizeAtt"></param>
        /// <param name="colorAtt"></param>
        /// <param name="imageUtil"></param>
        /// <param name="invyTable"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool SetSku(DataRow row, LazadaSku skuModel, string productName, string styleID,
            LazadaAttributes sizeAtt, LazadaAttributes colorAtt, LazadaImageUtil imageUtil, DataTable invyTable, ref string message)
        {
            // Fills a LazadaSku from one SKU row: package size and weight, quantity, tax class,
            // package content, deduplicated image URLs, and the category's size and color option
            // names. It returns false with message when the size or color type matches no option.
            // Images are not checked here, so callers test imageList themselves.
            string sku = row["sku"].ToString().Trim();
            string colorName = row["colorName"].ToString().Trim();
            string colorType = row["colorType"].ToString().Trim();
            string length = row["length"].ToString().Trim();
            string height = row["height"].ToString().Trim();
            string width = row["width"].ToString().Trim();
            // invy is the fallback quantity; the first onhand row for this SKU in invyTable
            // replaces it below.
            string invy = row["invy"].ToString().Trim();
            string weight = row["weight"].ToString().Trim();
            string sizeName = row["sizeName"].ToString().Trim();
            string curColor = row["colorCode"].ToString();
            skuModel.SellerSku = sku;
            skuModel.package_width = width;
            skuModel.package_length = length;
            skuModel.package_weight = weight;
            skuModel.package_width = width;
            skuModel.package_height = height;
            skuModel.quantity = invy;
            skuModel.tax_class = "default";
            // Package content is derived from the product name; see GetPackageContent for the
            // format.
            skuModel.package_content = GetPackageContent(productName, colorName, sizeName);
            // The filter wraps the SKU in quotes, and the loop stops after the first matching row.
            DataRow[] rows = invyTable.Select("sku = '" + sku + "'");
            if (rows.Length != 0)
            {
                foreach (DataRow rtw in rows)
                {
                    string countStock = rtw["onhand"].ToString();
                    skuModel.quantity = countStock;
                    break;
                }
            }
            skuModel.imageList = new List<string>();
            DateTime nowt = DateTime.Now;
            // Before LazadaWebUtil.TestTime the local photo paths are used directly; from that
            // time on the photos are uploaded and their returned URLs are used.
            if (nowt < LazadaWebUtil.TestTime)
            {
                skuModel.imageList = GetProductImages(styleID, curColor);
            }
            else
            {
                skuModel.imageList = GetImage(styleID, curColor, imageUtil);
            }
            // Duplicates are removed while keeping first-seen order, so a, b, a gives a, b.
            List<string> remarkImages = new List<string>();
            foreach (var image in skuModel.imageList)
            {
                if (!remarkImages.Contains(image))
                {
                    remarkImages.Add(image);
                }
            }
            skuModel.imageList = remarkImages;

            // A null sizeAtt leaves size unset instead of failing, as when the category has no
            // size attribute.
            if (sizeAtt != null)
            {
                string attSizeName = GetSize(sizeName, sizeAtt);
                if (attSizeName.Length == 0)
                {
                    message = LazadaSetting.site + "上新款 " + sku + "获取尺码失败!尺码:" + sizeName + "找不到对应";
                    return false;
                }
                skuModel.size = attSizeName;
            }
            if (colorAtt != null)
            {
                // The color is matched by colorType, the row's color-family value, not by the
                // color name.
                string attColorName = GetColor(colorType, colorAtt);
                if (attColorName.Length == 0)
                {
                    message = LazadaSetting.site + "上新款 " + sku + "获取颜色失败!色系:" + colorType + "找不到对应";
                    return false;
                }
                skuModel.color_family = attColorName;
            }
            return true;
        }
        /// <summary>
        /// 获取lazada尺寸属性
        /// </summary>
        /// <param name="sizeName"></param>
        /// <param name="sizeAtt"></param>
        /// <returns></returns>
        private string GetSize(string sizeName, LazadaAttributes sizeAtt)
        {
            // Maps an internal size name to one of the category's size options. FREE maps to the
            // first option containing one size. An all-digit size maps to the option Waist: plus
            // that number, so 32 gives Waist:32. Otherwise an option matches when its upper-cased
            // text, minus any INT: prefix, equals sizeName, so M matches Int:M. No match returns
            // an empty string.
            int num = 0;
            bool isNum = isNumberic(sizeName, out num);
            if (sizeName.ToUpper() == "FREE")
            {
                foreach (var item in sizeAtt.options)
                {
                    if (item.name.ToLower().Contains("one size"))
                    {
                        return item.name;
                    }
                }
            }
            if (isNum)
            {
                foreach (var item in sizeAtt.options)
                {
                    if (item.name.ToLower().Contains("waist"))
                    {
                        string tmp = item.name.Replace("Waist:", "");
                        // Only the exact prefix Waist: is removed, so an option with other casing
                        // or a space after the colon does not match here.
                        if (tmp == sizeName)
                        {
                            return item.name;
                        }
                    }
                }
            }
            foreach (var item in sizeAtt.options)
            {
                if (item.name.ToLower().Contains("int"))
                {
                    string tmp = item.name.ToUpper().Replace("INT:", "");
                    // The comparison is case-sensitive against upper-cased option text, so
                    // sizeName must already be upper case: m does not match Int:M.
                    if (sizeName == tmp)
                    {
                        return item.name;
                    }
                }
                else
                {
                    string tmp = item.name.ToUpper();
                    if (sizeName == tmp)
                    {
                        return item.name;
                    }
                }
            }
            return string.Empty;
        }
        public bool isNumberic(string message, out int result)
        {
            // Returns true only for one or more digits, with result set to their int value;
            // otherwise result stays -1. A digit string beyond the int range passes the pattern
            // and makes int.Parse throw.
            System.Text.RegularExpressions.Regex rex =
            new System.Text.RegularExpressions.Regex(@"^\d+$");
            result = -1;
            if (rex.IsMatch(message))
            {
                result = int.Parse(message);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 获取lazada颜色属性
        /// </summary>
        /// <param name="colorFamily"></param>
        /// <param name="colorAtt"></param>
        /// <returns></returns>
        private string GetColor(string colorFamily, LazadaAttributes colorAtt)
        {
            // Returns the first option equal to colorFamily, ignoring case; failing that, the
            // first option containing not specified. Otherwise it returns an empty string, which
            // makes SetSku fail.
            foreach (var item in colorAtt.options)
            {
                if (colorFamily.ToLower() == item.name.ToLower())
                {
                    return item.name;
                }
            }
            foreach (var item in colorAtt.options)
            {
                if (item.name.ToLower().Contains("not specified"))
                {
                    return item.name;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取图片连接ok
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="colorCode"></param>
        /// <param name="imageUtil"></param>
        /// <returns></returns>
        private List<string> GetImage(string styleID, string colorCode, LazadaImageUtil imageUtil)
        {
            imageUtil = new LazadaImageUtil();
            // UploadImage returns the color's image items. Null items are skipped and the
            // remaining URLs keep the items' order.
            List<LazadaItemImage> image = UploadImage(styleID, colorCode, imageUtil);
            if (image == null)
                return null;
            List<string> imageList = new List<string>();
            foreach (var item in image)
            {
                if (item == null)
                {
                    continue;
                }
                imageList.Add(item.imageUrl);
            }
            return imageList;
        }
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <param name="colorCode"></param>
        /// <param name="imageUtil"></param>
        /// <returns></returns>
        private List<string> GetImage(string market,string styleID, string colorCode, LazadaImageUtil imageUtil)
        {
            // Returns only the first non-null image's URL, so the list holds at most one entry. It
            // is null when UploadImage gives null.
            List<LazadaItemImage> image = UploadImage(market,styleID, colorCode, imageUtil);
            if (image == null)
                return null;
            List<string> imageList = new List<string>();
            foreach (var item in image)
            {
                if (item == null)
                {
                    continue;
                }
                imageList.Add(item.imageUrl);
                break;
            }
            return imageList;
        }
        /// <summary>
        /// ok
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="colorCode"></param>
        /// <returns></returns>
        private List<string> GetProductImages(string styleID, string colorCode)
        {
            // Asks Tools.GetPhotoPathByLazada for photo positions 1 to 5 of the style and color
            // and returns the distinct paths in position order; tmpList is shared across the five
            // calls.
            List<string> tmpList = new List<string>();
            List<string> firstImages = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                string path = Tools.GetPhotoPathByLazada(ref tmpList, LazadaSetting.site, styleID, colorCode, i + 1, false, "");
                if (!firstImages.Contains(path))
                {
                    firstImages.Add(path);
                }
            }
            return firstImages;
        }

        #region 图片..

        /// <summary>
        /// 取得图片
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <param name="colorCode"></param>
        /// <param name="imageUtil"></param>
        /// <returns></returns>
        private List<LazadaItemImage> UploadImage(string market, string styleID, string colorCode, LazadaImageUtil imageUtil)
        {
           
            // Returns the cached list when this color code was already handled by the same
            // LazadaImageUtil.
            foreach (var item in imageUtil.imageList)
            {
                if (item.Key == colorCode)
                {
                    return item.Value;
                }
            }
            List<LazadaItemImage> list = new List<LazadaItemImage>();
            List<string> tmpList = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                // An empty path for a position is skipped, so a color with three photos yields at
                // most three items.
                string path = Tools.GetPhotoPathByLazada(ref tmpList, LazadaSetting.site, styleID, colorCode, i + 1, false, "");
                if (path.Length == 0 || path == "")
                {
                    continue;
                }
                string string_result = string.Empty;

                string path2 = path;
                // The share path is turned into a web URL by flipping backslashes to slashes and
                // swapping the file-server prefix for the web host. MigrateImage therefore
                // receives a URL rather than a share path.
                path2 = path2.Replace("\\", "/");
                path2 = path2.Replace("//fileserver.example", "http://images.example");

                bool isSuc = LazadaAPI.instance.ConvetLinkTolazadaSiteAction(market, "MigrateImage", path2, ref string_result);
                if (isSuc)
                {
                    // The item records its 1-based position and the color code; photos whose
                    // migration fails are simply left out.
                    LazadaItemImage imageItem = LazadaItemImage.ConvetToImageItem(string_result, (i + 1).ToString(), colorCode);
                    list.Add(imageItem);
                }
            }
            // The list is cached even when it is empty, so a color whose images all failed is not
            // retried later in this run.
            KeyValuePair<string, List<LazadaItemImage>> imagePair = new KeyValuePair<string, List<LazadaItemImage>>(colorCode, list);
            imageUtil.imageList.Add(imagePair);
            foreach (var item in imageUtil.imageList)
            {
                if (item.Key == colorCode)
                {
                    return item.Value;
                }
            }
            return null;
        }
        private List<LazadaItemImage> UploadImage(string styleID, string colorCode, LazadaImageUtil imageUtil)
        {
           
            // Same per-color cache lookup as the market overload.
            foreach (KeyValuePair<string, List<LazadaItemImage>> keyValuePair in imageUtil.imageList)
            {
                if (keyValuePair.Key == colorCode)
                {
                    return keyValuePair.Value;
                }
            }
            List<LazadaItemImage> list = new List<LazadaItemImage>();
            List<string> tmpList = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                string path = Tools.GetPhotoPathByLazada(ref tmpList, LazadaSetting.site, styleID, colorCode, i + 1, false, "");
                if (path.Length == 0 || path == "")
                {
                    continue;
                }
                // The file is uploaded from its share path. A reply containing error is retried
                // once, and a second error drops that photo.
                string string_result = LazadaWebUtil.instance.UploadFile("UploadImage", path);
                if (string_result.ToLower().Contains("error"))
                {
                    string_result = LazadaWebUtil.instance.UploadFile("UploadImage", path);
                }
                if (string_result.ToLower().Contains("error"))
                {
                    continue;
                }
                // Before TestTime the raw reply text is stored as the URL; from then on
                // ConvetToImageItem parses it with the 1-based position and the color code.
                if (DateTime.Now < LazadaWebUtil.TestTime)
                {
                    LazadaItemImage imageItem = new LazadaItemImage();
                    imageItem.imageUrl = string_result;
                    list.Add(imageItem);
                }
                else
                {
                    LazadaItemImage imageItem = LazadaItemImage.ConvetToImageItem(string_result, (i + 1).ToString(), colorCode);
                    list.Add(imageItem);
                }
            }
            KeyValuePair<string, List<LazadaItemImage>> imagePair = new KeyValuePair<string, List<LazadaItemImage>>(colorCode, list);
            imageUtil.imageList.Add(imagePair);
            foreach (KeyValuePair<string, List<LazadaItemImage>> keyValuePair in imageUtil.imageList)
            {
                if (keyValuePair.Key == colorCode)
                {
                    return keyValuePair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when both images give the same Base64 text after PNG encoding. Both files
        /// are loaded with GetBitMapByPath, and the shared stream is rewound before the second
        /// image is written into it.
        /// </summary>
        private bool ImageCompareString(string firstPath, string secondPath)
        {
            MemoryStream memoryStream = new MemoryStream();

            Bitmap firstBitmap = GetBitMapByPath(firstPath);
            Bitmap firstSecondBitmap = GetBitMapByPath(secondPath);
            firstBitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

            string firstString = Convert.ToBase64String(memoryStream.ToArray());
            memoryStream.Position = 0;

            firstSecondBitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            string secondString = Convert.ToBase64String(memoryStream.ToArray());

            if (firstString.Equals(secondString))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the file as a GDI+ Bitmap; a missing or unreadable file makes the constructor
        /// throw.
        /// </summary>
        private Bitmap GetBitMapByPath(string path)
        {
            Bitmap bitmap = new Bitmap(path);
            return bitmap;
        }

        #endregion
        /// <summary>
        /// 上新款、补色
        /// </summary>
        /// <param name="product"></param>
        /// <param name="action"></param>
        /// <param name="associatedSku"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool EditProductAction(LazadaItem product, string action, string associatedSku, ref string message)
        {
            // Builds a product-creation body. The product carries PrimaryCategory, SPUId and
            // AssociatedSku plus its attributes. Each SKU carries package fields, price, quantity,
            // size, tax class, the special-price window and its image list.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;

                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmldecl);

                XmlElement XmlEle = xmlDoc.CreateElement("Request");
                xmlDoc.AppendChild(XmlEle);

                XmlNode productNode = xmlDoc.CreateElement("Product");
                productNode.AppendChild(GetElementByNameAndValue(xmlDoc, "PrimaryCategory", product.PrimaryCategory));

                productNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SPUId", product.SPUId));

                productNode.AppendChild(GetElementByNameAndValue(xmlDoc, "AssociatedSku", associatedSku));
                XmlNode attributesNode = xmlDoc.CreateElement("Attributes");
                // The Attributes node is added only when at least one attribute exists.
                if (product.Attributes.Count > 0)
                {
                    foreach (var selAtt in product.Attributes)
                    {
                        attributesNode.AppendChild(GetElementByNameAndValue(xmlDoc, selAtt.name, selAtt.value));
                    }
                    productNode.AppendChild(attributesNode);
                }
                XmlNode sksNode = xmlDoc.CreateElement("Skus");

                foreach (var sku in product.skuList)
                {
                    XmlNode skuNode = xmlDoc.CreateElement("Sku");

                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", sku.SellerSku));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_content", sku.package_content));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_height", sku.package_height));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_length", sku.package_length));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_weight", sku.package_weight));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_width", sku.package_width));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "price", sku.price));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "quantity", sku.quantity));
                    // size is written only when it is set, so SKUs in categories without a size
                    // attribute send no size element.
                    if (sku.size != null)
                    {
                        skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "size", sku.size));
                    }
                    if (sku.color_family != null)
                    {
                    }
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "tax_class", sku.tax_class));
                    // The sale fields go out as special_price with special_from_date and
                    // special_to_date.
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "special_price", sku.SalePrice));

                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "special_from_date", sku.SaleStartDate));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "special_to_date", sku.SaleEndDate));

                    XmlNode imageNode = xmlDoc.CreateElement("Images");

                    foreach (var curImage in sku.imageList)
                    {
                        imageNode.AppendChild(GetElementByNameAndValue(xmlDoc, "Image", curImage));
                    }
                    skuNode.AppendChild(imageNode);
                    sksNode.AppendChild(skuNode);
                }
                productNode.AppendChild(sksNode);
                XmlEle.AppendChild(productNode);

                string xmlStr = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");
                string res = "ErrorResponse";
                if (res == "ErrorResponse")
                {
                    message = "测试xml";
                    return false;
                }
                if (res.Contains("SuccessResponse"))
                {
                    return true;
                }
                else if (res.Contains("ErrorResponse"))
                {
                    if (res.Contains("IC_ITEM_SKU_ID_NOT_MORE_THAN_ZERO"))
                    {
                        return true;
                    }
                    if (res.Contains("SellerSku") && res.Contains("exist"))
                    {
                        return true;
                    }
                    JObject jsonObj = JObject.Parse(res);
                    JObject error = (JObject)jsonObj["ErrorResponse"];
                    JObject bodyObj = (JObject)error["Body"];
                    string errContent = bodyObj["Errors"].ToString();
                    message = errContent.ToString();
                    return false;
                }
                else
                {
                    message = res;
                    return false;
                }
            }
            catch (Exception e)
            {
                message = e.ToString();
                return false;
            }
        }
        #endregion

        #region 恢复ok
        /// <summary>
        /// 更新原价
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response UpdateOriginalPrice(string market,string styleID)
        {
            // Restores the original price of every SKU of an 11-character style, with one
            // UpdatePriceQuantity request per color. Then, unless the style already has a saved
            // price, it compares the original with a live sale price from GetProducts and records
            // the result with Lazada_SavePrice.
            Response response = new Response();
            // Longer ids, such as style-plus-color ids or SKUs, are rejected; shorter ones pass
            // this check.
            if (styleID.Length > 11)
            {
                string message = LazadaSetting.site + "更新价格 " + styleID + "失败:请输入11位款号";
                return GetWriteLog(response, styleID, message, false);
            }
            // Lazada_GetPirceByStyle looks up by style, market and site; null means this market
            // has no price for the style.
            DataTable priceTable = UMProductBLL.Instance.Lazada_GetPirceByStyle(styleID, market, LazadaSetting.site);
            if (priceTable == null)
            {
                string message = LazadaSetting.site + "更新价格 " + styleID + "失败:当前market:" + market + " 渠道没有价格";
                return GetWriteLog(response, styleID, message, false);
            }
            DataSet resSet = UMProductBLL.Instance.Lazada_Getsku(market, styleID);
            if (resSet == null)
            {
                string errMsg = LazadaSetting.site + "更新价格 " + styleID + "失败:还没上款";
                return GetWriteLog(response, styleID, errMsg, true);
            }
            string originalPrice = string.Empty;
            DataTable colorTable = resSet.Tables[1];
            DataTable skuTable = resSet.Tables[0];
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaItem product = new LazadaItem();
                string color = colorRow["color"].ToString();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string curSku = skuRow["sku"].ToString();
                    string curColor = skuRow["color"].ToString();
                    if (curColor != color)
                    {
                        continue;
                    }
                    LazadaSku skuModel = new LazadaSku();
                    // Every SKU takes originPrice from the first price row. The sale fields stay
                    // empty, so UpdatePriceAction sends Price alone.
                    DataRow row = priceTable.Rows[0];
                    string oPirce = row["originPrice"].ToString();
                    originalPrice = oPirce;
                    skuModel.SellerSku = curSku;
                    skuModel.price = oPirce;
                    product.skuList.Add(skuModel);
                }
                if (product.skuList.Count > 0)
                {
                    string errMsg = string.Empty;
                    bool isSuc = UpdatePriceAction(market,"UpdatePriceQuantity", product, ref errMsg);
                    if (isSuc)
                    {
                        // The saved-price step runs after each successful color; Lazada_isHadPrice
                        // returning Y skips it.
                        string isok=UMProductBLL.Instance.Lazada_isHadPrice(styleID);
                        if (isok != "Y")
                        {
                            bool Unprmo=false;
                            string curNprice = string.Empty;
                            // The saved sale price is the live one when CheckPrice finds it above
                            // the original, 0 when it is not, and -1 when the check itself failed.
                            // For example, original 100 with live sale 120 saves 120.
                            bool isCheckSuc=CheckPrice(styleID, market, Convert.ToDecimal(originalPrice),ref errMsg,ref Unprmo, ref curNprice);
                            if (isCheckSuc)
                            {
                                if (Unprmo)
                                {
                                    UMProductBLL.Instance.Lazada_SavePrice(styleID, market, originalPrice, curNprice);
                                }
                                else
                                {
                                    UMProductBLL.Instance.Lazada_SavePrice(styleID, market, originalPrice, "0");
                                }
                            }
                            else
                            {
                                UMProductBLL.Instance.Lazada_SavePrice(styleID, market, originalPrice, "-1");
                            }
                        }
                    }
                    else
                    {
                        string errMsg2 = LazadaSetting.site + "更新价格 " + styleID + "失败:" + errMsg;
                        return GetWriteLog(response, styleID, errMsg2, false);
                    }
                }
            }
            response.IsError = false;
            return response;
        }

        /// <summary>
        /// Searches the style's products across all statuses by the first eight characters of its
        /// id, 20 per page, and takes the sale price of the first SKU of the first product that has
        /// SKUs. The loops stop as soon as one price is collected. Unprmo becomes true and
        /// curNprice that price when it exceeds currPirce. A non-success reply or an exception
        /// returns false with message. An empty first page leaves the list empty, so the maximum is
        /// 0 and Unprmo is false.
        /// </summary>
        public bool CheckPrice(string style,string market,decimal currPirce, ref string message,ref bool Unprmo,ref string curNprice)
        {
            try
            {

                List<decimal> prices = new List<decimal>();
                int nums = 20;

                string offset = string.Empty;
                decimal maxPrice;
                for (int count = 0; count < 1000000000; count++)
                {
                    offset = (nums * count).ToString();
                    KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("Search", style.Substring(0,8));
                    KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", "all");
                    KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", nums.ToString());
                    KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);

                    List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                    list.Add(kv4);
                    list.Add(kv1);
                    list.Add(kv2);
                    list.Add(kv3);
                    // This overload is called with the market, so prices come from the market
                    // being restored.
                    string result = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetProducts", list);
                    if (result.Contains("SuccessResponse"))
                    {
                        List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                        if (lazadaItems.Count == 0)
                        {
                            break;
                        }
                        if (lazadaItems == null)
                        {
                            message = LazadaSetting.site + "下载商品编码失败 :" + result;
                            return false;
                        }
                        foreach (var product in lazadaItems)
                        {
                            if (product.skuList.Count > 0)
                            {
                                foreach (var skuluce in product.skuList)
                                {
                                    // Convert.ToDecimal uses the current culture, so the
                                    // sale-price text must use that culture's decimal separator.
                                    decimal decimalprices = Convert.ToDecimal(skuluce.SalePrice);
                                    if (!prices.Contains(decimalprices))
                                    {
                                        prices.Add(decimalprices);
                                        break;
                                    }
                                }

                            }
                            if (prices.Count > 0)
                            {
                                break;
                            }
                        }

                    }
                    else
                    {
                        message = LazadaSetting.site + "下载商品编码失败 :" + result;
                        return false;
                    }
                    if (prices.Count > 0)
                    {
                        break;
                    }
                }
                // With at most one collected price, the maximum is that price, or 0 when none was
                // found.
                maxPrice = GetMaxPrice(prices);
                if (maxPrice > currPirce)
                {
                    curNprice = maxPrice.ToString();
                    Unprmo = true;
                }
                else
                {
                    Unprmo = false;
                }
                return true;

            }
            catch (Exception e)
            {
                message = e.ToString();
                return false;
            }

        }
        /// <summary>
        /// Returns the largest value, or 0 for an empty list or one with no positive values. For
        /// example, 5, 12 and 9 give 12, and -3 alone gives 0.
        /// </summary>
        public decimal GetMaxPrice(List<decimal> list)
        {
            decimal first;
            first = 0;
            for (int i = 0; i < list.Count; i++)
            {
                decimal thisOne = list[i];
                if (thisOne > first)
                {
                    first = thisOne;
                }
            }
            return first;
        }
        /// <summary>
        /// 批量更新价格
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response UpdatePriceByStyleID(string market, string styleID)
        {
            // Pushes the current promotion for an 11-character style: the original price, the new
            // price as sale price, and a window from now until the price row's endDate, with one
            // request per color. A failed color is logged and the loop goes on to the next. The
            // returned Response has IsError false once the loop ends.
            Response response = new Response();
            if (styleID.Length > 11)
            {
                string errMsg = LazadaSetting.site + "_" + market + " 更新价格 " + styleID + " 失败:请输入11位款号";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            DataTable priceTable = UMProductBLL.Instance.Lazada_GetPirceByStyle(styleID, market, LazadaSetting.site);
            if (priceTable == null)
            {
                string errMsg = LazadaSetting.site + "_" + market + " 更新价格 " + styleID + " 失败:当前market:" + market + " 渠道没有价格";
                return GetWriteLog(response, styleID, errMsg, false);
            }
            DataSet resSet = UMProductBLL.Instance.Lazada_Getsku(market, styleID);
            if (resSet == null)
            {
                string errMsg = LazadaSetting.site + "_" + market + " 更新价格 " + styleID + "失败:还没上款";
                return GetWriteLog(response, styleID, errMsg, true);
            }

            DataTable colorTable = resSet.Tables[1];
            DataTable skuTable = resSet.Tables[0];
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaItem product = new LazadaItem();
                string color = colorRow["color"].ToString();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string curSku = skuRow["sku"].ToString();
                    string curColor = skuRow["color"].ToString();
                    if (curColor != color)
                    {
                        continue;
                    }
                    LazadaSku skuModel = new LazadaSku();
                    // Every SKU takes its prices and end date from the first price row.
                    DataRow row = priceTable.Rows[0];
                    string nowTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    string endTime = row["endDate"].ToString();
                    string oPirce = row["originPrice"].ToString();
                    string nPirce = row["newPrice"].ToString();


                    // endDate is parsed with the current culture and reformatted as yyyy-MM-dd
                    // HH:mm; an unparsable value throws out of the method.
                    DateTime end = Convert.ToDateTime(endTime);
                    endTime = end.ToString("yyyy-MM-dd HH:mm");
                    skuModel.SellerSku = curSku;
                    skuModel.price = oPirce;
                    skuModel.SalePrice = nPirce;
                    skuModel.SaleStartDate = nowTime;
                    skuModel.SaleEndDate = endTime;
                    product.skuList.Add(skuModel);
                }
                if (product.skuList.Count > 0)
                {
                    string message = string.Empty;
                    bool isSuc = UpdatePriceAction(market, "UpdatePriceQuantity", product, ref message);
                    if (isSuc)
                    {
                        string skusMests = string.Empty;
                        foreach (LazadaSku la in product.skuList)
                        {
                            skusMests = skusMests + la.SellerSku + " ";
                        }
                    }
                    else
                    {
                        string skusMests = string.Empty;
                        foreach (LazadaSku la in product.skuList)
                        {
                            skusMests = skusMests + la.SellerSku + " ";
                        }
                        string errMsg = LazadaSetting.site + "_" + market + " UpdatePriceByStyleID 更新价格 " + skusMests + " 失败:" + message;
                        // The log entry lists the failed color's SKUs separated by spaces,
                        // followed by the API message.
                        GetWriteLog(response, styleID, errMsg, false);
                    }
                }
            }
            response.IsError = false;
            return response;
        }

        /// <summary>
        /// Posts a product-creation body that adds SKUs under existSku to the MY market, writing
        /// every SKU field, including size and color_family, even when empty. Success, or an error
        /// about an existing SellerSku, returns true. Other errors return the whole ErrorResponse
        /// object's text, and exceptions return their full text.
        /// </summary>
        private bool AddSkuProductAction(LazadaItem product, string action, string existSku, ref string message)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;

                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmldecl);

                XmlElement XmlEle = xmlDoc.CreateElement("Request");
                xmlDoc.AppendChild(XmlEle);

                XmlNode productNode = xmlDoc.CreateElement("Product");
                productNode.AppendChild(GetElementByNameAndValue(xmlDoc, "PrimaryCategory", product.PrimaryCategory));

                productNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SPUId", product.SPUId));

                productNode.AppendChild(GetElementByNameAndValue(xmlDoc, "AssociatedSku", existSku));
                XmlNode attributesNode = xmlDoc.CreateElement("Attributes");
                foreach (var selAtt in product.Attributes)
                {
                    attributesNode.AppendChild(GetElementByNameAndValue(xmlDoc, selAtt.name, selAtt.value));
                }
                productNode.AppendChild(attributesNode);
                XmlNode sksNode = xmlDoc.CreateElement("Skus");

                foreach (var sku in product.skuList)
                {
                    XmlNode skuNode = xmlDoc.CreateElement("Sku");

                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", sku.SellerSku));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_content", sku.package_content));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_height", sku.package_height));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_length", sku.package_length));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_weight", sku.package_weight));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "package_width", sku.package_width));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "special_price", sku.SalePrice));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "special_from_date", sku.SaleStartDate));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "special_to_date", sku.SaleEndDate));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "price", sku.price));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "quantity", sku.quantity));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "size", sku.size));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "color_family", sku.color_family));
                    skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "tax_class", sku.tax_class));

                    XmlNode imageNode = xmlDoc.CreateElement("Images");

                    foreach (var curImage in sku.imageList)
                    {
                        imageNode.AppendChild(GetElementByNameAndValue(xmlDoc, "Image", curImage));
                    }
                    skuNode.AppendChild(imageNode);
                    sksNode.AppendChild(skuNode);
                }
                productNode.AppendChild(sksNode);
                XmlEle.AppendChild(productNode);

                string xmlStr = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");
                // The market is fixed to MY here, whatever site the data came from.
                string res = LazadaWebUtil.instance.MakeReuqestByPost("MY", action, xmlStr);
                if (res.Contains("SuccessResponse"))
                {
                    return true;
                }
                else if (res.Contains("ErrorResponse"))
                {
                    if (res.Contains("SellerSku") && res.Contains("exist"))
                    {
                        return true;
                    }
                    JObject jsonObj = JObject.Parse(res);
                    JObject error = (JObject)jsonObj["ErrorResponse"];
                    // The whole ErrorResponse object is returned, not only its Errors part as in
                    // UploadImageAction.
                    message = error.ToString();
                    return false;
                }
                else
                {
                    message = res;
                    return false;
                }
            }
            catch (Exception e)
            {
                message = e.ToString();
                return false;
            }
        }
        #endregion

        #region 函数..

        /// <summary>
        /// 生成element
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private XmlElement GetElementByNameAndValue(XmlDocument doc, string name, string value)
        {
            // Creates a child element with the given name and text. The text is escaped when the
            // document is saved, so HTML descriptions travel as text inside the element. The name
            // must be a valid XML name, or CreateElement throws.
            XmlElement xe = doc.CreateElement(name);
            xe.InnerText = value;
            return xe;
        }
        /// <summary>
        /// Returns the title in parentheses followed by x1, then a fixed tag label followed by x1;
        /// a title T gives ( T )x1 plus the label and x1.
        /// </summary>
        private string GetPackageContent(string title, string colorName, string size)
        {
            string engTitle = title;

            string label = "Selbevo's Tag";
            string packageContent = "( " + engTitle + " )x1 " + label + "x1";
            return packageContent;
        }
        /// <summary>
        /// Saves the document as indented text into a memory stream and reads it back as UTF-8. The
        /// stream is rewound before reading; otherwise ReadToEnd would start at the end and return
        /// nothing.
        /// </summary>
        public string ConvertXmlToString(XmlDocument xmlDoc)
        {
            using (MemoryStream stream = new MemoryStream())
            using (XmlTextWriter writer = new XmlTextWriter(stream, null))
            {
                writer.Formatting = System.Xml.Formatting.Indented;
                xmlDoc.Save(writer);
                StreamReader sr = new StreamReader(stream, Encoding.UTF8);
                stream.Position = 0;
                return sr.ReadToEnd();
            }
        }

        #region 属性..ok
        /// <summary>
        /// 获得颜色名
        /// </summary>
        /// <param name="curColorName"></param>
        /// <param name="colorAttribute"></param>
        /// <returns></returns>
        private string GetColorNameByAttributes(string curColorName, LazadaAttributes colorAttribute)
        {
            // Each option is tested in order, ignoring case. An option is returned if it equals
            // the color name, contains it, or is contained in it, or if both mention gray or grey.
            // With options Black and Light Grey, Grey matches Light Grey by containment, and Dark
            // Gray matches it through the gray/grey rule. No match gives an empty string.
            foreach (var item in colorAttribute.options)
            {
                if (item.name.ToLower() == curColorName.ToLower())
                {
                    return item.name;
                }
                if (item.name.ToLower().Contains(curColorName.ToLower()))
                {
                    return item.name;
                }
                if (curColorName.ToLower().Contains(item.name.ToLower()))
                {
                    return item.name;
                }
                if (curColorName.ToLower().Contains("gray") || curColorName.ToLower().Contains("grey"))
                {
                    if (item.name.ToLower().Contains("gray") || item.name.ToLower().Contains("grey"))
                    {
                        return item.name;
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 添加属性..
        /// </summary>
        /// <param name="property"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        private void addProductProperty(string property, ref LazadaItem product)
        {
            // Splits name:value pairs on semicolons and skips empty parts, such as the one after a
            // trailing semicolon. Only the text between the first and second colon becomes the
            // value: material:cotton:blend gives cotton. A part without a colon makes sep[1]
            // throw.
            string[] att = property.Split(';');
            foreach (var item in att)
            {
                if (item.Length == 0)
                {
                    continue;
                }
                LazadaSelectAttribute selectAtt = new LazadaSelectAttribute();
                string[] sep = item.Split(':');
                string name = sep[0];
                string val = sep[1];
                selectAtt.name = name;
                selectAtt.value = val;
                product.Attributes.Add(selectAtt);
            }
        }
        /// <summary>
        /// 添加属性..
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="product"></param>
        private void addProductProperty(Dictionary<string, string> attributes, ref LazadaItem product)
        {
            // Appends each pair as a name/value attribute in the dictionary's enumeration order;
            // product.Attributes must already exist.
            foreach (KeyValuePair<string, string> pair in attributes)
            {
                LazadaSelectAttribute selectAtt = new LazadaSelectAttribute();
                selectAtt.name = pair.Key;
                selectAtt.value = pair.Value;
                product.Attributes.Add(selectAtt);
            }
        }
        #endregion

        #region 类目ok
        /// <summary>
        /// 获取lazada产品类目的所有属性（含选项）
        /// </summary>
        /// <param name="marketid">渠道id</param>
        /// <param name="cateid">类目id</param>
        public void GetLazadaPropertyAndOption(string marketid, string cateid)
        {
            // Delegates the category check to LazadaWebUtil with the market and category id.
            LazadaWebUtil.instance.CheckCateId(marketid, cateid);
        }
        /// <summary>
        /// Runs the category lookup stored procedure with the style id, single quotes doubled, and
        /// the configured site, and returns the first row's cate column trimmed. An empty first
        /// table makes Rows[0] throw, so callers rely on the procedure returning a row even when no
        /// category is set.
        /// </summary>
        private string GetCateInfo(string styleID)
        {
            string sql = "UMProduct_Lazada_GetCateID '" + styleID.Replace("'", "''") + "','" + LazadaSetting.site + "'";
            DataTable table = DBClient.GetDBData(sql).Tables[0];
            DataRow row = table.Rows[0];
            return row["cate"].ToString().Trim();
        }
        #endregion

        #region
        /// <summary>
        /// 获取类目Name
        /// </summary>
        /// <param name="market"></param>
        /// <param name="catgId"></param>
        /// <returns></returns>
        private string GetCateName(string market,string catgId)
        {
            
            return null;
        }
        #endregion

        #region 日志
        /// <summary>
        /// Records one outcome in three places: Log, with the F flag for failures; the Response's
        /// IsError, ErrMsg, MailTitle and Parameter; and the LazadaLog table with Y or N. It
        /// returns the same Response, so callers can log and return in one statement.
        /// </summary>
        private Response GetWriteLog(Response response, string style, string msg, bool isSuccess)
        {
            Log(msg, isSuccess == true ? "" : "F");
            if (isSuccess)
            {
                response.IsError = false;
            }
            else
            {
                response.IsError = true;
            }
            response.ErrMsg = msg;
            response.MailTitle = msg;
            response.Parameter = style;
            string ok = isSuccess == true ? "Y" : "N";
            UMProductBLL.Instance.LazadaLog(style, ok, msg);
            return response;
        }
        /// <summary>
        /// Logs an informational entry, stored in LazadaLog with an empty status flag.
        /// </summary>
        private void GetWriteLog(string style, string msg)
        {
            Log(msg);
            UMProductBLL.Instance.LazadaLog(style, "", msg);
        }
        /// <summary>
        /// Logs and records Y or N without touching any Response.
        /// </summary>
        private void GetWriteLog(string style, string msg, bool isSuccess)
        {
            Log(msg, isSuccess == true ? "" : "F");
            string ok = isSuccess == true ? "Y" : "N";
            UMProductBLL.Instance.LazadaLog(style, ok, msg);
        }
        #endregion

        /// <summary>
        /// 获取EN名字
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private string GetName(string styleID, ref string model)
        {
            // Builds brand, type, midName and style from the first row of the name table, each
            // trimmed and separated by spaces. A style of 11 or more characters is cut to its
            // first eight, so ABCDEFGH123 becomes ABCDEFGH. model receives the type. A null table
            // gives an empty string, which callers report as a missing English name.
            DataTable dtname = UMProductBLL.Instance.Lazada_GetNameByStyle(styleID);
            if (dtname == null)
                return string.Empty;
            DataRow row = dtname.Rows[0];
            string brand = row["brand"].ToString().Trim();
            string type = row["type"].ToString().Trim();
            string ename = row["midName"].ToString().Trim();


            string style = row["style"].ToString().Trim();
            if (style.Length >= 11)
            {
                style = style.Substring(0, 8);
            }
            string name = brand + " " + type + " " + ename + " " + style;
            model = type;
            return name;
        }
        #endregion

        #region 
        /// <summary>
        /// Fetches the attributes of one category and gathers those whose name mentions color or
        /// size. The request uses the fixed id assigned at the top, whatever is passed.
        /// </summary>
        public void GetAttributeByCateID(string cateID)
        {
            cateID = "4211";
            KeyValuePair<string, string> kv = new KeyValuePair<string, string>("PrimaryCategory", cateID);
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(kv);
            string resCate = LazadaWebUtil.instance.MakeReuqestByPost("GetCategoryAttributes", list);
            // This check is case-sensitive, unlike the ToLower checks in GetSizeColorByAPI.
            if (resCate.Contains("error"))
            {
                return;
            }
            List<LazadaAttributes> attributeList = LazadaAttributes.ConvetModel(resCate);
            List<LazadaAttributes> listSizeModel = new List<LazadaAttributes>();
            foreach (var att in attributeList)
            {
                if (att.name.ToLower().Contains("color") || att.name.ToLower().Contains("size"))
                {
                    listSizeModel.Add(att);
                }
            }
        }
        /// <summary>
        /// Delegates the property download to LazadaWebUtil.
        /// </summary>
        public void UpdateProperty()
        {
            LazadaWebUtil.instance.DownloadNewProperty();
        }
        /// <summary>
        /// Delegates to a new LazadaNewProduct instance, passing the type through.
        /// </summary>
        public void DownloadSku(string type)
        {
            UnionMallSync.LazadaNew.LazadaNewProduct newProduct = new UnionMallSync.LazadaNew.LazadaNewProduct();
            newProduct.DownloadSku(type);
        }

        public void FreeShipping()
        {
            throw new NotSupportedException();
        }
        public void FreeShipping(string styleID)
        {
            throw new NotSupportedException();
        }
        public void Shipping()
        {
            throw new NotSupportedException();
        }
        public void Shipping(string styleID)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Delegates the full price update to a new LazadaNewProduct instance.
        /// </summary>
        public void UpdatePrice()
        {
            UnionMallSync.LazadaNew.LazadaNewProduct newProduct = new UnionMallSync.LazadaNew.LazadaNewProduct();
            newProduct.UpdatePrice();
        }
        /// <summary>
        /// Runs UpdatePriceByStyleID for each seller SKU listed for the market. That method rejects
        /// ids longer than 11 characters and logs them, and each returned Response is discarded
        /// here.
        /// </summary>
        public void UpdatePriceByMarketID(string marketid)
        {
            List<string> skuList = UMLazadaProductBll.Instance.GetLazadaSellerSku(marketid);
            foreach (string sku in skuList)
            {
                UpdatePriceByStyleID(marketid, sku);
            }
        }
        public void UpdatePrice(string styleID)
        {
        }
        /// <summary>
        /// 自动促销款下自动推送
        /// </summary>
        /// <param name="styleID"></param>
        public void AutpUpdatePromotionByStyle(string styleID)
        {
            // Handles a pending price recovery first, then a pending promotion, using only the
            // first row of each table. A failure is logged and mailed; a success sets that row's
            // status to Y.
            DataTable dtrecover = UMProductBLL.Instance.Lazada_GetRecoverInfo(styleID);
            if (dtrecover.Rows.Count > 0)
            {
                DataRow row = dtrecover.Rows[0];
                string rstyle = row["style"].ToString();
                string rguid = row["rguid"].ToString();
                string errMsg = string.Empty;
                // The recovery targets the MY market.
                bool isSuc = AutoRecoverPrice("MY", rstyle, ref errMsg);
                if (!isSuc)
                {
                    Log(errMsg, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                        Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "更新价格出错", errMsg);
                }
                else
                {
                    UMProductBLL.Instance.Lazada_UpdateRecoverStat(rguid, "Y");
                    Log("自动同步178价格成功", "");
                }
            }
            DataTable dtpro = UMProductBLL.Instance.Lazada_GetPromotionInfo(styleID);
            if (dtpro.Rows.Count == 0)
            {
            }
            else
            {
                DataRow row = dtpro.Rows[0];
                string pguid = row["pguid"].ToString();
                string errMsg = string.Empty;
                // AutoUpdatePromotion reads the style and prices from the promotion row itself.
                bool isSuc2 = AutoUpdatePromotion(row, ref errMsg);
                if (!isSuc2)
                {
                    Log(errMsg, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                        Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "",
                        LazadaSetting.site + "更新价格出错", errMsg);
                }
                else
                {
                    UMProductBLL.Instance.Lazada_UpdatePromotionLogStat(pguid, "Y");
                    Log("自动同步178价格成功", "");
                }
            }
        }
        #endregion

        #region 下载excel
        public void GetNewStlyeList(string fileName, ref string message)
        {
            // Exports the site's new-style list to a local Excel file through LazadaWebUtil;
            // message receives whatever the export reports.
            DataTable table = UMProductBLL.Instance.Lazada_GetNewStyleList(LazadaSetting.site);
            LazadaWebUtil.instance.ExportExcelToLocal(table, fileName, ref message);
        }
        public void GetMainTainList(string fileName, ref string message)
        {
            // Same export as GetNewStlyeList, for the maintenance list.
            DataTable table = UMProductBLL.Instance.Lazada_GetMaintainStyleList(LazadaSetting.site);
            LazadaWebUtil.instance.ExportExcelToLocal(table, fileName, ref message);
        }
        public void GetColorGroup(string fileName, string market, ref string message)
        {
            // Splits each gioSku into a style (first 11 characters) and a color (next two) and
            // saves the grouping. It then drops the style and gioSku columns and exports the rest.
            // A gioSku shorter than 13 characters makes Substring throw.
            string site ="LAZADA_" + market;
            DataTable table = UMProductBLL.Instance.Lazada_GetColorGroup(site, market);
            foreach (DataRow row in table.Rows)
            {
                string gioSku = row["gioSku"].ToString();
                string style = gioSku.Substring(0, 11);
                string color = gioSku.Substring(11, 2);
                UMProductBLL.Instance.Lazada_UpdateStyleGroup(site, style, color, gioSku);
            }
            table.Columns.Remove("style");
            table.Columns.Remove("gioSku");
            LazadaWebUtil.instance.ExportExcelToLocal(table, fileName, ref message);
        }
        #endregion

        #region
        public void testSearchSPUIds()
        {
            // Sends one SearchSPUs request for the first 100 results matching a fixed keyword.
            string keyWords = "Selbevo";
            KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Search", keyWords);
            KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", "100");
            KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", "0");

            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(kv1);
            list.Add(kv2);
            list.Add(kv3);
            string connt = LazadaWebUtil.instance.MakeReuqestByPost("SearchSPUs", list);
        }
        /// <summary>
        /// Re-sends price, sale price and sale window from the style's stored price row for every
        /// color. Data is read for MY, but requests go to the given market. The first problem
        /// returns false with a message formatted with &lt;br /&gt; breaks, which the caller mails
        /// as it is.
        /// </summary>
        public bool AutoRecoverPrice(string market, string styleID, ref string message)
        {
            if (styleID.Length > 11)
            {
                string msg = LazadaSetting.site + " 更新价格<br />";
                msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:参数错误";
                message = msg;
                return false;
            }
            DataTable priceTable = UMProductBLL.Instance.Lazada_GetPirceByStyle(styleID, "MY", LazadaSetting.site);
            if (priceTable == null)
            {
                string msg = LazadaSetting.site + " 更新价格<br />";
                msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:当前渠道没有价格";
                message = msg;
                return false;
            }
            DataSet resSet = UMProductBLL.Instance.Lazada_Getsku("MY", styleID);
            if (resSet == null)
            {
                string msg = LazadaSetting.site + " 更新价格<br />";
                msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:还没上款";
                message = msg;
                return false;
            }
            DataTable colorTable = resSet.Tables[1];
            DataTable skuTable = resSet.Tables[0];
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaItem product = new LazadaItem();
                string color = colorRow["color"].ToString();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string curSku = skuRow["sku"].ToString();
                    string curColor = skuRow["color"].ToString();
                    if (curColor != color)
                    {
                        continue;
                    }
                    LazadaSku skuModel = new LazadaSku();
                    DataRow row = priceTable.Rows[0];
                    string nowTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    string endTime = row["endDate"].ToString();
                    string oPirce = row["originPrice"].ToString();
                    string nPirce = row["newPrice"].ToString();
                    // endDate must be in a form the current culture can parse, or
                    // Convert.ToDateTime throws.
                    DateTime end = Convert.ToDateTime(endTime);
                    endTime = end.ToString("yyyy-MM-dd HH:mm");
                    skuModel.SellerSku = curSku;
                    skuModel.SalePrice = nPirce;
                    skuModel.price = oPirce;
                    skuModel.SaleStartDate = nowTime;
                    skuModel.SaleEndDate = endTime;

                    product.skuList.Add(skuModel);
                }
                if (product.skuList.Count > 0)
                {
                    string errMsg = string.Empty;
                    bool isSuc = UpdatePriceAction(market, "UpdatePriceQuantity", product, ref errMsg);
                    if (!isSuc)
                    {
                        string msg = LazadaSetting.site + " 更新价格<br />";
                        msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:" + errMsg;
                        message = msg;
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Applies a promotion row to every SKU of the style on MY, one request per color. The
        /// row's oriPirce becomes the price, beginPirce the sale price, and begDate to endDate the
        /// sale window. On success, a type 1 promotion is also logged as a recovery entry for its
        /// pguid.
        /// </summary>
        public bool AutoUpdatePromotion(DataRow rows, ref string message)
        {
            string pguid = rows["pguid"].ToString();
            string oriPirce = rows["oriPirce"].ToString();
            string beginPirce = rows["beginPirce"].ToString();
            string endPirce = rows["endPirce"].ToString();
            string begDate = rows["begDate"].ToString();
            string endDate = rows["endDate"].ToString();
            string type = rows["type"].ToString();
            string styleID = rows["pstyle"].ToString();

            if (styleID.Length > 11)
            {
                string msg = LazadaSetting.site + " 更新价格<br />";
                msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:参数错误";
                message = msg;
                return false;
            }
            DataTable priceTable = UMProductBLL.Instance.Lazada_GetPirceByStyle(styleID, "MY", LazadaSetting.site);
            if (priceTable == null)
            {
                string msg = LazadaSetting.site + " 更新价格<br />";
                msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:当前渠道没有价格";
                message = msg;
                return false;
            }
            DataSet resSet = UMProductBLL.Instance.Lazada_Getsku("MY", styleID);
            if (resSet == null)
            {
                string msg = LazadaSetting.site + " 更新价格<br />";
                msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:还没上款";
                message = msg;
                return false;
            }
            DataTable colorTable = resSet.Tables[1];
            DataTable skuTable = resSet.Tables[0];
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaItem product = new LazadaItem();
                string color = colorRow["color"].ToString();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string curSku = skuRow["sku"].ToString();
                    string curColor = skuRow["color"].ToString();
                    if (curColor != color)
                    {
                        continue;
                    }
                    LazadaSku skuModel = new LazadaSku();
                    skuModel.SellerSku = curSku;
                    skuModel.SalePrice = beginPirce;
                    skuModel.price = oriPirce;
                    // Dates are reformatted by ConvetToDateTimeStr to yyyy-MM-dd HH:mm.
                    skuModel.SaleStartDate = ConvetToDateTimeStr(begDate);
                    skuModel.SaleEndDate = ConvetToDateTimeStr(endDate);
                    product.skuList.Add(skuModel);
                }
                if (product.skuList.Count > 0)
                {
                    string errMsg = string.Empty;
                    bool isSuc = UpdatePriceAction("MY", "UpdatePriceQuantity", product, ref errMsg);
                    if (!isSuc)
                    {
                        string msg = LazadaSetting.site + " 更新价格<br />";
                        msg = msg + "sku : " + styleID + " 更新价格失败 <br /> 原因:" + errMsg;
                        message = msg;
                        return false;
                    }
                }
            }
            // Only type 1 rows write the recovery log, and only after every color succeeded.
            if (type == "1")
            {
                UMProductBLL.Instance.Lazada_LogRecoverPrice(pguid, styleID);
            }
            return true;
        }

        public string ConvetToDateTimeStr(string str)
        {
            // Parses with the current culture and reformats as yyyy-MM-dd HH:mm, dropping seconds;
            // unparsable text throws FormatException.
            return Convert.ToDateTime(str).ToString("yyyy-MM-dd HH:mm");
        }
        public void UpdateOnhand()
        {
            throw new NotSupportedException();
        }
        public void UpdateOnhand(string styleID)
        {
            // Delegates the stock update for one style to a new LazadaNewProduct instance.
            UnionMallSync.LazadaNew.LazadaNewProduct newProduct = new UnionMallSync.LazadaNew.LazadaNewProduct();
            newProduct.UpdateOnhand(styleID);
        }
        public void AutoUpdateOnhand(string market, string styleID)
        {
            // Automatic form of UpdateStockByStyle. It checks that the style or SKU was uploaded
            // to the market, reads inventory with the same retry, and sends stock per color.
            // Failures are logged and mailed with an HTML list of SKUs and quantities; nothing is
            // returned.
            string site ="LAZADA_" + market;
            string style = string.Empty;

            if (styleID.Length == 15)
            {
                style = styleID.Substring(0, 11);

                // For a 15-character id the SKU itself is checked, otherwise the style. A
                // not-uploaded style is logged as a success, not a failure.
                bool isUploadStyle = Tools.Instance.Lazada_IsUpload(market, styleID, string.Empty);
                if (!isUploadStyle)
                {
                    string message = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败：还没上款";
                    GetWriteLog(styleID, message, true);
                    return;
                }
            }
            else
            {
                style = styleID;

                bool isUploadStyle = Tools.Instance.Lazada_IsUpload(market, string.Empty, styleID);
                if (!isUploadStyle)
                {

                    string message = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败 原因：还没上款";
                    GetWriteLog(styleID, message, true);
                    return;
                }
            }
            Response response = new Response();

            // One first call plus up to three retries while the inventory table is null.
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetInvy(style);
            int times = 0;
            while (invyTable == null)
            {
                if (times == 3)
                {
                    break;
                }
                invyTable = UMProductBLL.Instance.Lazada_GetInvy(style);
                times++;
            }
            if (invyTable == null)
            {
                string message = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败 原因:无法获得库存信息";
                GetWriteLog(styleID, message, false);
                return;
            }
            DataSet resSet = UMProductBLL.Instance.Lazada_Getsku(market, style);
            if (resSet == null)
            {
                string message = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败 原因:无法获得SKU信息";
                GetWriteLog(styleID, message, false);
                return;
            }
            DataTable colorTable = resSet.Tables[1];
            DataTable skuTable = resSet.Tables[0];
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaItem lazadaItem = new LazadaItem();
                lazadaItem.skuList = new List<LazadaSku>();
                string curColor = colorRow["color"].ToString();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string color = skuRow["color"].ToString();
                    string sku = skuRow["sku"].ToString();

                    if (curColor != color)
                    {
                        continue;
                    }
                    else
                    {
                        if (styleID.Length == 15)
                        {
                            if (sku == styleID)
                            {
                                LazadaSku lazadaSku = new LazadaSku();
                                DataRow[] rows = invyTable.Select("sku = '" + sku + "'");
                                // A SKU with no inventory row is sent with quantity 0 in both
                                // branches.
                                if (rows.Length == 0)
                                {
                                    lazadaSku.quantity = "0";
                                    lazadaSku.SellerSku = sku;
                                }
                                else
                                {
                                    foreach (DataRow row in rows)
                                    {
                                        string countStock = row["onhand"].ToString();
                                        lazadaSku.quantity = countStock;
                                        lazadaSku.SellerSku = sku;
                                        break;
                                    }
                                }
                                // A SKU without a SellerSku is not sent. In the single-SKU branch
                                // the search then goes on to later rows.
                                if (lazadaSku.SellerSku == null || lazadaSku.SellerSku.Length == 0)
                                {
                                    continue;
                                }
                                lazadaItem.skuList.Add(lazadaSku);
                                break;
                            }
                        }
                        else
                        {
                            LazadaSku lazadaSku = new LazadaSku();
                            DataRow[] rows = invyTable.Select("sku = '" + sku + "'");
                            if (rows.Length == 0)
                            {
                                lazadaSku.quantity = "0";
                                lazadaSku.SellerSku = sku;
                            }
                            else
                            {
                                foreach (DataRow row in rows)
                                {
                                    string countStock = row["onhand"].ToString();
                                    lazadaSku.quantity = countStock;
                                    lazadaSku.SellerSku = sku;
                                    break;
                                }
                            }
                            if (lazadaSku.SellerSku == null || lazadaSku.SellerSku.Length == 0)
                            {
                                continue;
                            }
                            lazadaItem.skuList.Add(lazadaSku);
                        }

                    }
                }
                if (lazadaItem.skuList.Count > 0)
                {
                    string lsitcontent = string.Empty;
                    foreach (var itm in lazadaItem.skuList)
                    {
                        lsitcontent = lsitcontent + itm.SellerSku + " ";
                    }
                    // The SKU list is logged before sending, so a failed push still records what
                    // was attempted.
                    GetWriteLog(styleID, site + " AutoUpdateOnhand 开始更新库存: " + lsitcontent);
                    string message = string.Empty;
                    bool isSuc = UpdateStockAction(market, lazadaItem.skuList, ref message);
                    // The failure mail differs by mode: one SKU with its quantity for a
                    // 15-character id, otherwise one line per SKU.
                    if (!isSuc)
                    {
                        if (styleID.Length == 15)
                        {
                            string msg = site + " 更新库存<br />";
                            string sku = lazadaItem.skuList[0].SellerSku;
                            string count = lazadaItem.skuList[0].quantity;
                            msg = msg + "sku : " + styleID + " 库存件数:" + count + " 失败 <br /> 原因:" + message;
                            message = site + " AutoUpdateOnhand 更新库存 " + styleID + " 失败:" + message;
                            GetWriteLog(styleID, message, false);
                            ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                                 Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", site + "自动更新库存出错", msg);
                        }
                        else
                        {
                            string msg = string.Empty;
                            msg = site + "更新库存:<br />";
                            foreach (var itm in lazadaItem.skuList)
                            {
                                string sku = itm.SellerSku;
                                string count = itm.quantity;
                                msg = msg + sku + " 库存件数:" + count + " 失败<br />";
                            }
                            msg = msg + "原因：" + message;
                            message = site + " AutoUpdateOnhand 更新库存 " + styleID + " 失败:" + message;
                            GetWriteLog(styleID, message, false);
                            ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                                   Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", site + "自动更新库存出错", msg);
                        }
                    }
                    else
                    {
                        string msg = site + " 更新库存<br />";
                        foreach (var itm in lazadaItem.skuList)
                        {
                            msg = msg + "sku : " + itm.SellerSku + " 库存件数:" + itm.quantity + " 成功";
                        }
                        GetWriteLog(styleID, " AutoUpdateOnhand 更新库存 成功: " + lsitcontent);
                    }

                }

            }
        }

        /// <summary>
        /// Sends an alert mail through SystemFunction.SendMail and swallows any exception, so a
        /// mail failure does not interrupt the sync that reported it.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);

            }
            catch { }

        }
        public void UpdateDesc()
        {
            throw new NotSupportedException();
        }
        public void UpdateDesc(string styleID)
        {
            throw new NotSupportedException();
        }
        public void UploadProduct()
        {
            throw new NotSupportedException();
        }
        public void UploadProduct(string styleID)
        {

        }
        public DataTable GetNeedToUploadStyle()
        {
            return null;
        }
        public void DownloadSku()
        {
            // Downloads SKU data for MY, SG, TH, ID and PH in that order. An exception in one
            // market is logged and mailed and ends the run, so the markets after it are not
            // processed in that run.
            try
            {
                AutoDownloadSkuByMarket(LazadaSetting.market_MY);

            }
            catch (Exception es)
            {
                string errTitle = LazadaSetting.site + "_" + LazadaSetting.market_MY + "自动拉sku出错";
                string messages = " 自动拉sku失败 <br /> 原因:" + es.ToString();
                Log(messages, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                   Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, messages);
                return;
            }
            try
            {
                AutoDownloadSkuByMarket(LazadaSetting.market_SG);

            }
            catch (Exception es)
            {
                string errTitle = LazadaSetting.site + "_" + LazadaSetting.market_SG + "自动拉sku出错";
                string messages = " 自动拉sku失败 <br /> 原因:" + es.ToString();
                Log(messages, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                    Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, messages);
                return;
            }
            try
            {
                AutoDownloadSkuByMarket(LazadaSetting.market_TH);

            }
            catch (Exception es)
            {
                string errTitle = LazadaSetting.site + "_" + LazadaSetting.market_TH + "自动拉sku出错";
                string messages = " 自动拉sku失败 <br /> 原因:" + es.ToString();
                Log(messages, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                    Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, messages);
                return;
            }
            try
            {
                AutoDownloadSkuByMarket(LazadaSetting.market_ID);

            }
            catch (Exception es)
            {
                string errTitle = LazadaSetting.site + "_" + LazadaSetting.market_ID + "自动拉sku出错";
                string messages = " 自动拉sku失败 <br /> 原因:" + es.ToString();
                Log(messages, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                    Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, messages);
                return;
            }
            try
            {
                AutoDownloadSkuByMarket(LazadaSetting.market_PH);

            }
            catch (Exception es)
            {
                string errTitle = LazadaSetting.site + "_" + LazadaSetting.market_PH + "自动拉sku出错";
                string messages = " 自动拉sku失败 <br /> 原因:" + es.ToString();
                Log(messages, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                    Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, messages);
            }
        }
        public void AutoDownloadSkuByMY(string market)
        {
            // For each SKU with no ware id on the market's site, searches GetProducts once per
            // distinct style: first 11 characters of the SKU, searched by their first eight, all
            // statuses, one page of 100. Every returned SKU is written under the MY market. This
            // MakeReuqestByPost overload is called without a market.
            DataTable dtWared = LazadaWebUtil.instance.GetEmptyWaidStyle(LazadaSetting.site + "_" + market);
            if (dtWared == null || dtWared.Rows.Count == 0)
            {
                return;
            }
            List<string> lst = new List<string>();
            foreach (DataRow rows in dtWared.Rows)
            {
                string sku = rows["sku"].ToString();
                string style = sku.Substring(0, 11);
                // lst remembers handled styles, so several SKUs of one style lead to a single
                // search.
                if (lst.Contains(style))
                {
                    continue;
                }
                lst.Add(style);
                string styleSearch = style.Substring(0, 8);
                string offset = "0";
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", "all");
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", "100");
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("Search", styleSearch);
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv4);
                string result = LazadaWebUtil.instance.MakeReuqestByPost("GetProducts", list);
                if (result.Contains("SuccessResponse"))
                {
                    // A style with no matching products moves on to the next style.
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                    if (lazadaItems.Count == 0)
                    { continue; }
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "_" + market + " 自动拉sku<br />";
                        errMsg = " 自动拉sku失败 <br /> 原因:" + result;
                        Log(errMsg, "F");
                        ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                             Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + "自动拉sku出错", errMsg);
                    }
                    else
                    {
                        foreach (var product in lazadaItems)
                        {
                            if (product.skuList.Count > 0)
                            {
                                foreach (var sku2 in product.skuList)
                                {
                                    UMProductBLL.Instance.Lazada_UpdateSkun(LazadaSetting.market_MY, sku2.SellerSku, string.Empty, sku2.ShopSku, sku2.Status);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any non-success reply is logged and mailed and ends the run; styles after it
                    // are not searched.
                    if (result.Contains("ErrorResponse"))
                    {
                        string errMsg = LazadaSetting.site + "_" + market + " 自动拉sku<br />";
                        errMsg = " 自动拉sku失败 <br /> 原因:" + result;
                        Log(errMsg, "F");
                        ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                             Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + "自动拉sku出错", errMsg);
                        return;
                    }
                    string errMsg2 = LazadaSetting.site + "_" + market + " 自动拉sku<br />";
                    errMsg2 = " 自动拉sku失败 <br /> 原因:" + result;
                    Log(errMsg2, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                     Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + "自动拉sku出错", errMsg2);

                    return;
                }
            }
            string errMsg3 = LazadaSetting.site + "_" + market + " 自动拉sku<br />";
            errMsg3 = " 自动拉sku成功 <br /> ";
            Log(errMsg3, "");
        }
        public void AutoDownloadSkuByMarket(string market)
        {
            // Runs the paged download for each status filter in turn, with live last.
            AutoDownloadSkuByMarket(market, "deleted");
            AutoDownloadSkuByMarket(market, "inactive");
            AutoDownloadSkuByMarket(market, "image-missing");
            AutoDownloadSkuByMarket(market, "pending");
            AutoDownloadSkuByMarket(market, "rejected");
            AutoDownloadSkuByMarket(market, "sold-out");
            AutoDownloadSkuByMarket(market, "live");
        }
        public void AutoDownloadSkuByMarket(string market, string filter)
        {
            // Pages through GetProducts for one market and status, 20 per page, deserializing each
            // reply into GetProductResponse and writing each SKU's ShopSku and status. A page with
            // no products ends the download. A reply that fails to deserialize is mailed and
            // logged, then the next page is requested. A non-success reply is logged and mailed
            // and ends the method.
            string site ="LAZADA_" + market;
            int nums = 20;
            string offset;
            for (int i = 0; i < 200000; i++)
            {
                // The offset grows by 20 per page, 0, 20, 40 and so on, up to a cap of 200000
                // pages.
                offset = (i * nums).ToString();
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", filter);
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", nums.ToString());
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                string result = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetProducts", list);
                //将响应信息更新到库存表，并更新条码字段
                if (result.Contains("SuccessResponse"))
                {
                    try
                    {
                        JObject jsonObj = JObject.Parse(result);
                        string str = jsonObj.ToString();
                        JsonSerializerSettings settings = new JsonSerializerSettings
                        {

                        };
                        UnionMallSync.Lazada.bean.product.GetProductResponse response = JsonConvert.DeserializeObject<UnionMallSync.Lazada.bean.product.GetProductResponse>(jsonObj.ToString());
                        if (response != null)
                        {
                            if (response.SuccessResponse != null)
                            {
                                if (response.SuccessResponse.Body != null)
                                {
                                    List<UnionMallSync.Lazada.bean.product.GetProductResponse.ProductsItem> productItems = response.SuccessResponse.Body.Products;
                                    if (productItems != null && productItems.Count > 0)
                                    {
                                        foreach (UnionMallSync.Lazada.bean.product.GetProductResponse.ProductsItem product in productItems)
                                        {
                                            if (product.Skus != null)
                                            {
                                                foreach (UnionMallSync.Lazada.bean.product.GetProductResponse.SkusItem sku in product.Skus)
                                                {
                                                    // SKUs are written under the market being
                                                    // downloaded, not a fixed one.
                                                    UMProductBLL.Instance.Lazada_UpdateSkun(market, sku.SellerSku, string.Empty,
                                                        sku.ShopSku, sku.Status);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception dw)
                    {
                        // The mail and log carry the exception message and the raw reply,
                        // separated by tabs.
                        string errMsg = dw.Message + "\t" + result + "\t";

                        ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                            Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + " AutoDownloadSkuByMarket自动拉sku出错", errMsg);
                        GetWriteLog("", errMsg, false);
                    }

                }
                else
                {
                    string errMsg = " 自动拉sku失败 <br /> 原因:" + result;
                    string messages = LazadaSetting.site + " " + market + " AutoDownloadSkuByMarket 下载商品编码失败 :" + result;
                    GetWriteLog("", messages, false);
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                     Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + " AutoDownloadSkuByMarket自动拉sku出错", errMsg);
                    return;
                }
            }
            string errMsg2 = LazadaSetting.site + "_" + market + " 自动拉sku<br />";
            errMsg2 = " 自动拉sku成功 ";
            Log(errMsg2, "");
        }
        /// <summary>
        /// live,deleted,inactive,image-missing,pending,rejected,sold-out
        /// </summary>
        /// <param name="market"></param>
        /// <param name="searchWord"></param>
        public void AutoDownloadSkuByMarketAndSearchWord(string market, string searchWord)
        {
            // Collects the products matching searchWord under each status filter in turn and
            // concatenates the lists.
            List<LazadaItem> lazadaItemList = new List<LazadaItem>();       
            lazadaItemList.AddRange(AutoDownloadSkuByMarketAndSearchWord(market, "live", searchWord));
            lazadaItemList.AddRange(AutoDownloadSkuByMarketAndSearchWord(market, "inactive", searchWord));
            lazadaItemList.AddRange(AutoDownloadSkuByMarketAndSearchWord(market, "deleted", searchWord));
            lazadaItemList.AddRange(AutoDownloadSkuByMarketAndSearchWord(market, "image-missing", searchWord));
            lazadaItemList.AddRange(AutoDownloadSkuByMarketAndSearchWord(market, "pending", searchWord));
            lazadaItemList.AddRange(AutoDownloadSkuByMarketAndSearchWord(market, "rejected", searchWord));
            lazadaItemList.AddRange(AutoDownloadSkuByMarketAndSearchWord(market, "sold-out", searchWord));
            string searchContent = "";
            string count = "deleted";
        }
        /// <summary>
        /// Returns every product found for one market, status and search word, 20 per page. An
        /// empty search word returns an empty list without any request. A null conversion is logged
        /// and mailed, and paging moves on. A non-success reply is logged and mailed and ends
        /// paging, returning what was collected so far.
        /// </summary>
        public List<LazadaItem> AutoDownloadSkuByMarketAndSearchWord(string market, string filter, string searchWord)
        {
            List<LazadaItem> lazadaItemList = new List<LazadaItem>();
            if (string.IsNullOrEmpty(searchWord))
            {
                return lazadaItemList;
            }
            string site ="LAZADA_" + market;
            int nums = 20;
            for (int i = 0; i < 200000; i++)
            {
                string offset = (i * nums).ToString();
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", filter);
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", nums.ToString());
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("Search", searchWord);
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv4);
                string result = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetProducts", list);
                if (result.Contains("SuccessResponse"))
                {
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "_" + market + " 自动拉sku<br />";
                        errMsg = " 自动拉sku失败 <br /> 原因:" + result;
                        string messages = LazadaSetting.site + " " + market + " AutoDownloadSkuByMarket 下载商品编码失败 :" + result;
                        GetWriteLog("", messages, false);
                        ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                            Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + "自动拉sku出错", errMsg);
                    }
                    else
                    {
                        if (lazadaItems.Count == 0)
                        {
                            break;
                        }
                        foreach (var product in lazadaItems)
                        {
                            lazadaItemList.Add(product);
                        }
                    }
                }
                else
                {
                    string errMsg = " 自动拉sku失败 <br /> 原因:" + result;
                    string messages = LazadaSetting.site + " " + market + " AutoDownloadSkuByMarket 下载商品编码失败 :" + result;
                    GetWriteLog("", messages, false);
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"),
                     Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + " AutoDownloadSkuByMarket自动拉sku出错", errMsg);
                    break;
                }
            }
            return lazadaItemList;
        }
        #endregion

        #region IHaddle函数群

        public Response GetAllWareid(string skuid = "")
        {
            // For each MY SKU without a ware id, requests live products filtered by a seller-SKU
            // list built from that SKU: one page of 100, Options 1. Every returned SKU is written
            // under MY. An empty product list moves on to the next SKU, and any non-success reply
            // returns an error Response at once.
            Response response = new Response();
            DataTable dtWared = LazadaWebUtil.instance.GetEmptyWaidSku(LazadaSetting.site + "_MY");
            if (dtWared == null || dtWared.Rows.Count == 0)
            {
                response.IsError = false;
                return response;
            }
            int times = 0;
            foreach (DataRow rows in dtWared.Rows)
            {
                string sku = rows["sku"].ToString();
                string skulist = LazadaWebUtil.instance.GetArrayListBySku(sku);
                string offset = (0).ToString();
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", "live");
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", "100");
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("Options", "1");
                KeyValuePair<string, string> kv5 = new KeyValuePair<string, string>("SkuSellerList", skulist);
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv4);
                list.Add(kv5);
                // Progress goes to the console, one line per SKU.
                Console.WriteLine("sku=" + sku);
                string result = LazadaWebUtil.instance.MakeReuqestByPost("GetProducts", list);
                if (result.Contains("SuccessResponse"))
                {
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                    if (lazadaItems.Count == 0)
                    {
                        continue;
                    }
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                        return GetWriteLog(response, string.Empty, errMsg, false);
                    }
                    foreach (var product in lazadaItems)
                    {
                        if (product.skuList.Count > 0)
                        {
                            foreach (var sku2 in product.skuList)
                            {
                                UMProductBLL.Instance.Lazada_UpdateSkun(LazadaSetting.market_MY, sku2.SellerSku, string.Empty, 
                                    sku2.ShopSku, sku2.Status);
                            }
                        }

                    }

                }
                else
                {
                    if (result.Contains("ErrorResponse"))
                    {
                        string errMsg = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                        return GetWriteLog(response, string.Empty, errMsg, false);
                    }
                    string errMsg2 = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                    return GetWriteLog(response, string.Empty, errMsg2, false);
                }
                times++;
            }
            response.IsError = false;
            return response;
        }
        /// <summary>
        /// 获取除style外的所有编码
        /// </summary>
        /// <returns></returns>
        public Response GetAllLazadaMYSku()
        {
            // Same procedure as GetAllWareid, over the SKU list from
            // LazadaWebUtil.GetAllLazadaMYSku instead of the SKUs lacking a ware id.
            Response response = new Response();
            DataTable dtWared = LazadaWebUtil.instance.GetAllLazadaMYSku();
            if (dtWared == null || dtWared.Rows.Count == 0)
            {
                response.IsError = false;
                return response;
            }
            int times = 0;
            foreach (DataRow rows in dtWared.Rows)
            {
                string sku = rows["sku"].ToString();
                string skulist = LazadaWebUtil.instance.GetArrayListBySku(sku);
                string offset = (0).ToString();
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", "live");
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", "100");
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("Options", "1");
                KeyValuePair<string, string> kv5 = new KeyValuePair<string, string>("SkuSellerList", skulist);
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv4);
                list.Add(kv5);
                Console.WriteLine("sku=" + sku);
                string result = LazadaWebUtil.instance.MakeReuqestByPost("GetProducts", list);
                if (result.Contains("SuccessResponse"))
                {
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                    if (lazadaItems.Count == 0)
                    {
                        continue;
                    }
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                        return GetWriteLog(response, string.Empty, errMsg, false);
                    }
                    foreach (var product in lazadaItems)
                    {
                        if (product.skuList.Count > 0)
                        {
                            foreach (var sku2 in product.skuList)
                            {
                                UMProductBLL.Instance.Lazada_UpdateSkun(LazadaSetting.market_MY, sku2.SellerSku, string.Empty, 
                                    sku2.ShopSku, sku2.Status);
                            }
                        }

                    }

                }
                else
                {
                    if (result.Contains("ErrorResponse"))
                    {
                        string errMsg = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                        return GetWriteLog(response, string.Empty, errMsg, false);
                    }
                    string errMsg2 = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                    return GetWriteLog(response, string.Empty, errMsg2, false);
                }
                times++;
            }
            response.IsError = false;
            return response;
        }
        public Response GetAllWareidByStyle()
        {
            // Searches all statuses by the first eight characters of each style that lacks a ware
            // id, one page of 100, and writes the returned SKUs under MY. The first non-success
            // reply stops the loop with an error Response.
            Response response = new Response();
            DataTable dtWared = LazadaWebUtil.instance.GetEmptyWaidStyle(LazadaSetting.site);
            if (dtWared == null || dtWared.Rows.Count == 0)
            {
                response.IsError = false;
                return response;
            }
            int times = 0;
            foreach (DataRow rows in dtWared.Rows)
            {
                string sku = rows["style"].ToString();
                string styleSearch = sku.Substring(0, 8);
                string offset = (0).ToString();
                KeyValuePair<string, string> kv1 = new KeyValuePair<string, string>("Filter", "all");
                KeyValuePair<string, string> kv2 = new KeyValuePair<string, string>("Limit", "100");
                KeyValuePair<string, string> kv3 = new KeyValuePair<string, string>("Offset", offset);
                KeyValuePair<string, string> kv4 = new KeyValuePair<string, string>("Search", styleSearch);
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(kv1);
                list.Add(kv2);
                list.Add(kv3);
                list.Add(kv4);
                string result = LazadaWebUtil.instance.MakeReuqestByPost("GetProducts", list);
                if (result.Contains("SuccessResponse"))
                {
                    List<LazadaItem> lazadaItems = LazadaItem.ConvetToModel(result);
                    if (lazadaItems.Count == 0)
                    {
                        continue;
                    }
                    if (lazadaItems == null)
                    {
                        string errMsg = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                        return GetWriteLog(response, string.Empty, errMsg, false);
                    }
                    foreach (var product in lazadaItems)
                    {
                        if (product.skuList.Count > 0)
                        {
                            foreach (var sku2 in product.skuList)
                            {
                                UMProductBLL.Instance.Lazada_UpdateSkun(LazadaSetting.market_MY, sku2.SellerSku, string.Empty,
                                    sku2.ShopSku, sku2.Status);
                            }
                        }

                    }

                }
                else
                {
                    if (result.Contains("ErrorResponse"))
                    {
                        string errMsg = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                        return GetWriteLog(response, string.Empty, errMsg, false);
                    }
                    string errMsg2 = LazadaSetting.site + "获取商品编码 失败,原因:" + result;
                    return GetWriteLog(response, string.Empty, errMsg2, false);

                }
                times++;
            }
            response.IsError = false;
            return response;

        }

        public void GetGroupTable()
        {

        }
        /// <summary>
        /// 更新类目
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateCategory(string styleID)
        {
            throw new NotSupportedException();
        }
        public void UpdateProperties(string styleID)
        {
            throw new NotSupportedException();
        }
        public string GetImgUrl(string filename, string name)
        {
            throw new NotSupportedException();
        }
        public IDictionary GetStylItem(string styleID)
        {
            throw new NotSupportedException();
        }
        public void UpdateImageByProp(string styleID)
        {
            throw new NotSupportedException();
        }
        public void UpdateImageByProp()
        {
            throw new NotSupportedException();
        }
        public string GetHtml(string styleID)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region lazada 通过excel上传商品相关..
        /// <summary>
        /// 获取Lazada Excel上传标题构造的列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetLazadaUploadExcelTitleDataTabel(string market)
        {
            // Builds an empty table whose columns are the market's template titles, in the order
            // the title rows are returned. A repeated position makes the Dictionary Add throw, and
            // a repeated title makes Columns.Add throw.
            DataTable uploadExcelTable = new DataTable();
            Dictionary<int, string> strDict = new Dictionary<int, string>();
            DataTable dt = UMLazadaProductBll.Instance.GetLazadaUploadExcelTitle(market);       
            foreach (DataRow row in dt.Rows)
            {
                int position = int.Parse(row["position"].ToString());
                string titleName = row["titleName"].ToString();
                uploadExcelTable.Columns.Add(titleName);
                strDict.Add(position, titleName);
            }
            return uploadExcelTable;
        }
        /// <summary>
        /// 上新款,把款式资料写入各渠道的上传模板DataTable
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <param name="uploadExcelTables"></param>
        /// <param name="errMsgList"></param>
        /// <param name="isUploadExcel"></param>
        /// <returns></returns>
        public Response NewProductUpload(string market, string styleID, ref Dictionary<string, DataTable> uploadExcelTables, ref List<string> errMsgList, bool isUploadExcel = true)
        {
            // Builds upload-template rows for every color of a new style, one table per market key
            // in uploadExcelTables. It checks category and name, gets size and color attributes
            // with parent fallback, loads inventory, SKUs and per-market prices, and assigns
            // associated SKUs per color type. It then fetches HTML and runs SetSku and
            // CreateUploadTemplateDataTable for each color. Every early return adds its message to
            // errMsgList and leaves uploadExcelTables unchanged; only a full run replaces it.
            LazadaImageUtil imageUtil = new LazadaImageUtil();
            imageUtil.imageList = new List<KeyValuePair<string, List<LazadaItemImage>>>();
            Dictionary<string, DataTable> newExcelTables = new Dictionary<string, DataTable>();
            // Clone copies only the columns, so rows start empty and the caller's tables are not
            // modified.
            foreach (string key in uploadExcelTables.Keys)
            {
                newExcelTables.Add(key, uploadExcelTables[key].Clone());
            }
            Response response = new Response();
            string cateID = string.Empty;
            string cateName = string.Empty;
            cateID = GetCateInfo(styleID);
            if (cateID.Length == 0)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleID + "没有选择category!";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleID, errMsg, false);
            }
            Dictionary<string, string> cateNames = new Dictionary<string, string>();
            cateName = UMLazadaProductBll.Instance.GetLazadaPrimaryCategoryName(market, cateID);
            // One category name is looked up per market key and is later written into that
            // market's PrimaryCategory column.
            foreach (string key in uploadExcelTables.Keys)
            {
                string curCateName = UMLazadaProductBll.Instance.GetLazadaPrimaryCategoryName(key, cateID);
                cateNames.Add(key, curCateName);
            }
            string nameEn = string.Empty;
            string sname = GetName(styleID, ref nameEn);
            if (sname.Length == 0)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleID + "请填写EN名字";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleID, errMsg, false);
            }
            // The same parent-category fallback as MaintainStyle decides whether size and color
            // attributes are available.
            List<LazadaAttributes> listSizeModel = GetSizeColorByAPI(cateID);

            bool isSpecailCate = LazadaWebUtil.instance.CheckIsSpecailCate(cateID);

            if (!isSpecailCate)
            {
                if (listSizeModel == null || listSizeModel.Count < 2)
                {
                    string parentCate2 = LazadaWebUtil.instance.GetParentCate(cateID, LazadaSetting.site);
                    listSizeModel = GetSizeColorByAPI(parentCate2);
                    if (listSizeModel == null || listSizeModel.Count < 2)
                    {
                        listSizeModel = GetSizeColorByAPI(parentCate2);
                        string errMsg = LazadaSetting.site + "上新款 " + styleID + "获取颜色尺码失败!请查看该cate:" + cateID + "是否已经有效";
                        errMsgList.Add(errMsg);
                        return GetWriteLog(response, styleID, errMsg, false);
                    }
                }
            }
            LazadaAttributes sizeAtt = null;
            LazadaAttributes colorAtt = null;
            foreach (var item in listSizeModel)
            {
                if (item.name.Contains("size"))
                {
                    sizeAtt = item;
                }
                else if (item.name.Contains("color"))
                {
                    colorAtt = item;
                }
                else
                {

                }
            }
            // Without a color attribute no SKU can get its color family, so the upload stops here.
            if (colorAtt == null)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleID + "失败,原因：获取不了颜色";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleID, errMsg, false);
            }
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetInvy(styleID);
            if (invyTable == null)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleID + "失败,原因：获取库存失败";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleID, errMsg, false);
            }
            string site = "LAZADA_MY";
            // Table 0 holds the product's property text, table 1 the SKUs and table 2 the colors.
            DataSet skuSet = UMLazadaProductBll.Instance.GetUploadSkuList(styleID, site, market);
            DataTable productTable = skuSet.Tables[0];
            DataTable skuTable = skuSet.Tables[1];
            DataTable colorTable = skuSet.Tables[2];
            DataSet priceSet = UMLazadaProductBll.Instance.GetLazadaProductPrice(styleID);
            Dictionary<string, string> salePrices = new Dictionary<string, string>();
            Dictionary<string, string> oldPrices = new Dictionary<string, string>();
            if (priceSet != null && priceSet.Tables.Count > 0 && priceSet.Tables[0].Rows != null)
            {
                foreach (DataRow priceRow in priceSet.Tables[0].Rows)
                {
                    string priceMarket = priceRow["psmakt"].ToString();
                    double newPrice = double.Parse(priceRow["psnpri"].ToString());
                    double oldPrice = double.Parse(priceRow["psopri"].ToString());
                    // The sale price is raised to at least 20% of the original, so old 100 with
                    // new 15 gives a sale price of 20.
                    if (oldPrice * 0.2 > newPrice)
                    {
                        newPrice = oldPrice * 0.2;
                    }
                    // ID and TH prices are rounded to whole numbers, so 19.6 becomes 20.
                    if (priceMarket == "ID" || priceMarket == "TH")
                    {
                        newPrice = double.Parse(newPrice.ToString("0"));
                        oldPrice = double.Parse(oldPrice.ToString("0"));
                    }
                    // One entry per market code; a repeated market in the price rows makes Add
                    // throw.
                    salePrices.Add(priceMarket, newPrice.ToString());
                    oldPrices.Add(priceMarket, oldPrice.ToString());
                }
            }
            List<LazadaUploadItem> uploadList = new List<LazadaUploadItem>();
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaUploadItem lazadaUploadItem = new LazadaUploadItem();
                lazadaUploadItem.rowList = new List<DataRow>();
                lazadaUploadItem.lazadaskus = new List<LazadaSku>();
                string color = colorRow["colorCode"].ToString();
                lazadaUploadItem.color = color;
                // colorSkuRows feeds lazadaskus, which drives associated-SKU selection; rowList
                // gets every SKU and is filtered by color later.
                DataRow[] colorSkuRows = skuTable.Select("colorcode='" + color + "'");
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    lazadaUploadItem.rowList.Add(skuRow);
                }
                foreach (DataRow skuRow in colorSkuRows)
                {
                    LazadaSku lazadaSku = new LazadaSku();
                    lazadaSku.SellerSku = skuRow["sku"].ToString().Trim();
                    lazadaUploadItem.lazadaskus.Add(lazadaSku);
                }
                lazadaUploadItem.colorName = colorRow["colorName"].ToString();
                lazadaUploadItem.colorType = colorRow["colorType"].ToString();
                uploadList.Add(lazadaUploadItem);
            }
            // Maps every SellerSku to the associated SKU chosen for its color;
            // SetstyleWithAssociateSku explains the rule.
            Dictionary<string, string> styleWithAssociateSkuDict = SetstyleWithAssociateSku(uploadList);
            LazadaHtml lazadaHtml = new LazadaHtml();
            foreach (LazadaUploadItem uploadItem in uploadList)
            {
                lazadaHtml.htmlList.Add(new KeyValuePair<string, string>(uploadItem.color, string.Empty));
            }
            string htmlMessage = string.Empty;
            string result = LazadaWebUtil.instance.Gethtml(lazadaHtml, LazadaSetting.market_MY, "EN", styleID, false, ref htmlMessage);
            // If the first MY call leaves htmlMessage empty, it is repeated with the last flag
            // set. The GB calls follow only when the result text is null.
            if (htmlMessage.Length == 0)
            {
                result = LazadaWebUtil.instance.Gethtml(lazadaHtml, LazadaSetting.market_MY, "EN", styleID, true, ref htmlMessage);
            }
            if (result == "null")
            {
                result = LazadaWebUtil.instance.Gethtml(lazadaHtml, "GB", "EN", styleID, false, ref htmlMessage);
            }
            if (result == "null")
            {
                result = LazadaWebUtil.instance.Gethtml(lazadaHtml, "GB", "EN", styleID, true, ref htmlMessage);
            }
            string failColors = string.Empty;
            foreach (LazadaUploadItem uploadItem in uploadList)
            {
                List<string> remarkSku = new List<string>();
                string skuName = sname;
                LazadaItem product = new LazadaItem();
                product.PrimaryCategory = cateID;
                product.PrimaryCategoryName = cateName;
                product.PrimaryCategoryNames = cateNames;
                product.skuList = new List<LazadaSku>();
                foreach (DataRow skuRow in uploadItem.rowList)
                {
                    string sku = skuRow["sku"].ToString().Trim();
                    string curColor = skuRow["colorCode"].ToString().Trim();
                    if (curColor != uploadItem.color)
                    {
                        continue;
                    }
                    LazadaSku lazadaSku = new LazadaSku();
                    // Each SKU carries the per-market price maps; the template writer picks the
                    // entry for its market key.
                    lazadaSku.SalePrices = salePrices;
                    lazadaSku.OldPrices = oldPrices;
                    lazadaSku.SaleStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    lazadaSku.SaleEndDate = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm");
                    string message = string.Empty;
                    bool isSuc = SetSku(skuRow, lazadaSku, sname, styleID, sizeAtt, colorAtt, imageUtil, invyTable, ref message);
                    GetProductImages(styleID, curColor);
                    if (!isSuc)
                    {
                        errMsgList.Add(message);
                        return GetWriteLog(response, styleID, message, false);
                    }
                    // SetSku does not check images, so a SKU with none ends the whole style here.
                    if (lazadaSku.imageList == null || lazadaSku.imageList.Count == 0)
                    {
                        string errMsg = styleID + "该款缺少图片";
                        errMsgList.Add(message);
                        errMsgList.Add(errMsg);
                        return GetWriteLog(response, styleID, errMsg, false);
                    }
                    product.skuList.Add(lazadaSku);
                    remarkSku.Add(sku);
                }
                string associateSku = string.Empty;
                // The stored associated SKU for the style is used when present; otherwise the
                // color's first SKU is. Either way it is saved through InsertLazadaAssociateSku.
                associateSku = UMLazadaProductBll.Instance.GetLazadaAssociateSku(string.Empty, styleID);
                if (string.IsNullOrEmpty(associateSku))
                {
                    associateSku = product.skuList[0].SellerSku;
                }
                UMLazadaProductBll.Instance.InsertLazadaAssociateSku(string.Empty, styleID, associateSku);
                // A color with no matching color_family option is listed in failColors and gets no
                // template rows; the other colors continue.
                string colorFamily = GetColorNameByAttributes(uploadItem.colorType, colorAtt);
                if (colorFamily.Length == 0)
                {
                    failColors = failColors + uploadItem.color + ",";
                    continue;
                }
                product.Attributes = new List<LazadaSelectAttribute>();
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("name", skuName);
                attributes.Add("name_ms", skuName);
                attributes.Add("short_description", htmlMessage);
                attributes.Add("std_search_keywords", "Selbevo");
                attributes.Add("brand", "Selbevo");
                attributes.Add("model", styleID.Substring(0, 8));
                attributes.Add("warranty_type", "No Warranty");
                // isUploadExcel adds _en and _ms copies of the name and short description for the
                // spreadsheet template.
                if (isUploadExcel)
                {
                    attributes.Add("name_en", skuName);
                    attributes.Add("short_description_en", htmlMessage);
                    attributes.Add("short_description_ms", htmlMessage);
                }
                attributes.Add("color_family", colorFamily);
                // The description comes from Gethtml's unconverted HTML for the color; its links
                // are not rehosted here.
                foreach (KeyValuePair<string, string> pair in lazadaHtml.htmlList)
                {
                    string key = pair.Key;
                    if (key == uploadItem.color)
                    {
                        attributes.Add("description", pair.Value);
                        attributes.Add("description_en", pair.Value);
                        break;
                    }
                }
                addProductProperty(attributes, ref product);
                // Extra properties come from the product table's first row, in
                // name:value;name:value form.
                string productPro = productTable.Rows[0]["property"].ToString();
                addProductProperty(productPro, ref product);
                CreateUploadTemplateDataTable(product, styleWithAssociateSkuDict, ref newExcelTables, ref errMsgList);
            }
            // ErrMsg counts all colors. GetCountByStr turns the comma list of failed colors into a
            // count, so 01,05, gives 2.
            response.ErrMsg = "上传完成,需要上传颜色的总数:" + uploadList.Count;
            if (failColors.Length > 0)
            {
                string failMsg = response.ErrMsg + " 失败的颜色数:" + GetCountByStr(failColors) + " 失败颜色:" + failColors;
                errMsgList.Add(failMsg);
                response.ErrMsg = failMsg;
            }
            response.IsError = false;
            UMProductBLL.Instance.LazadaLog(styleID, "Y", response.ErrMsg);
            // The caller's dictionary is replaced only at this point, after every color was
            // handled.
            uploadExcelTables = newExcelTables;
            return response;
        }
        /// <summary>
        /// 按色系给每个颜色分配关联sku
        /// </summary>
        /// <param name="uploadList"></param>
        /// <returns></returns>
        public Dictionary<string, string> SetstyleWithAssociateSku(List<LazadaUploadItem> uploadList)
        {
            // Chooses an associated SKU per color so that colors sharing a colorType get different
            // ones, while a color of a new type reuses the first pooled SKU. Trace: A (Red, a1), B
            // (Blue, b1), C (Red, c1). A starts the pool with a1. B is a new type and takes a1. C
            // is Red again and a1 is already used by Red, so c1 joins the pool and C gets c1.
            // Colors without SKUs are skipped.
            Dictionary<string, List<string>> colorTypeDict = new Dictionary<string, List<string>>();
            Dictionary<string, string> styleWithAssociateSkuDict = new Dictionary<string, string>();
            List<string> associateSkus = new List<string>();
            for (int i = 0; i < uploadList.Count; i++)
            {
                LazadaUploadItem uploadItem = uploadList[i];
                string colorType = uploadItem.colorType;
                List<LazadaSku> skus = uploadItem.lazadaskus;
                string associateSku = string.Empty;
                if (skus.Count > 0)
                {
                    if (colorTypeDict.ContainsKey(colorType))
                    {
                        List<string> usedSkus = colorTypeDict[colorType];
                        // freeSkus are pooled associated SKUs that this colorType has not used
                        // yet; the first one is taken.
                        List<string> freeSkus = associateSkus.Except(usedSkus).ToList();
                        if (freeSkus.Count > 0)
                        {
                            associateSku = freeSkus[0];
                            colorTypeDict[colorType].Add(associateSku);
                        }
                        else
                        {
                            associateSku = skus[0].SellerSku;
                            associateSkus.Add(associateSku);
                            colorTypeDict[colorType].Add(associateSku);
                        }
                        // The color's first SKU is also marked as used for this type; usedSkus is
                        // the same list object stored in the dictionary.
                        string firstSku = skus[0].SellerSku;
                        usedSkus.Add(firstSku);
                    }
                    else
                    {
                        List<string> usedSkus = new List<string>();
                        // A new type takes the first pooled SKU when the pool is not empty, and
                        // only seeds the pool from its own first SKU otherwise.
                        if (associateSkus.Count > 0)
                        {
                            associateSku = associateSkus[0];
                            usedSkus.Add(associateSku);
                        }
                        else
                        {
                            associateSku = skus[0].SellerSku;
                            usedSkus.Add(associateSku);
                            associateSkus.Add(associateSku);
                        }
                        colorTypeDict.Add(colorType, usedSkus);
                    }
                    SetUploadListItemAssociateSku(uploadItem, styleWithAssociateSkuDict, associateSku);
                }
            }
            return styleWithAssociateSkuDict;
        }
        public void SetUploadListItemAssociateSku(LazadaUploadItem uploadListitem, Dictionary<string, string> styleWithAssociateSkuDict, string associateSku)
        {
            // Stamps associateSku on every SKU of the color and records SellerSku to associateSku
            // in the shared map, replacing any earlier entry for the same SKU.
            int count = uploadListitem.lazadaskus.Count;
            for (int i = 0; i < count; i++)
            {
                uploadListitem.lazadaskus[i].associateSku = associateSku;
                if (styleWithAssociateSkuDict.ContainsKey(uploadListitem.lazadaskus[i].SellerSku))
                {
                    styleWithAssociateSkuDict.Remove(uploadListitem.lazadaskus[i].SellerSku);
                }
                styleWithAssociateSkuDict.Add(uploadListitem.lazadaskus[i].SellerSku, associateSku);
            }
        }
        /// <summary>
        /// 创建一个上传模板DataTable
        /// </summary>
        /// <returns></returns>
        private void CreateUploadTemplateDataTable(LazadaItem product, Dictionary<string, string> styleWithAssociateSkuDict,ref Dictionary<string,DataTable> dtExcels,ref List<string> errMsgList)
        {
            // The loop below runs over a copy because the original dictionary is modified inside
            // it, and changing a Dictionary while enumerating its own Keys would throw.
            Dictionary<string, DataTable> tempDtExcels = new Dictionary<string, DataTable>();
            foreach (string key in dtExcels.Keys)
            {
                tempDtExcels.Add(key, dtExcels[key]);
            }
            foreach (string key in tempDtExcels.Keys)
            {
                DataTable uploadExcelTalble = tempDtExcels[key];

                // One row is made per SKU and market. A missing associated SKU is logged and the
                // row continues. A missing category name or price is logged and the row dropped,
                // since continue runs before Rows.Add.
                if (product != null && product.skuList != null && product.skuList.Count > 0)
                {
                    for (int i = 0; i < product.skuList.Count; i++)
                    {
                        LazadaSku skuRow = product.skuList[i];
                        DataRow uploadDataRow = uploadExcelTalble.NewRow();
                        try
                        {
                            string associateSku = styleWithAssociateSkuDict[skuRow.SellerSku];
                            WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "AssociatedSku", associateSku, ref uploadDataRow,ref errMsgList);
                        }
                        catch (Exception e)
                        {
                            errMsgList.Add(key + "\t" + skuRow.SellerSku + "\t 无法获得AssociatedSku " + e.Message); 
                        }
                        try
                        {
                            WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "PrimaryCategory", product.PrimaryCategoryNames[key], ref uploadDataRow,ref errMsgList);
                        }
                        catch (Exception e)
                        {
                            errMsgList.Add(key + "\t" + skuRow.SellerSku + "\t 无法获得PrimaryCategory " + e.Message);
                            continue;
                        }
                        List<LazadaSelectAttribute> attributeList = product.Attributes;
                        if (attributeList!=null)
                        {
                            foreach (LazadaSelectAttribute attribute in attributeList)
                            {
                                WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, attribute.name, attribute.value, ref uploadDataRow, ref errMsgList);
                            }
                        }
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "SellerSku", skuRow.SellerSku, ref uploadDataRow,ref errMsgList);
                        //Price,Sales Price
                        try
                        {
                            WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "price",skuRow. OldPrices[key], ref uploadDataRow, ref errMsgList);
                            // special_price is the market's sale price rounded to a whole number,
                            // so 129.6 becomes 130; price is the original as stored.
                            string decimalPrice = skuRow.SalePrices[key];
                            string curSalesPrice = decimal.Parse(decimalPrice).ToString("0");
                            WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "special_price", curSalesPrice ,ref uploadDataRow, ref errMsgList);
                        }
                        catch (Exception e)
                        {
                            errMsgList.Add(key + "\t" + skuRow.SellerSku + "\t 无法获得价格信息 " + e.Message); 
                            continue;
                        }

                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "package_content", skuRow.package_content, ref uploadDataRow, ref errMsgList);
                        // The package_height column is filled from package_height.
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "package_height", skuRow.package_height, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "package_length", skuRow.package_length, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "package_weight", skuRow.package_weight, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "package_width", skuRow.package_width, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "quantity", skuRow.quantity, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "size", skuRow.size, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "special_from_date", skuRow.SaleStartDate, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "special_to_date", skuRow.SaleEndDate, ref uploadDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "tax_class", skuRow.tax_class, ref uploadDataRow, ref errMsgList);
                        //Images
                        List<string> images = skuRow.imageList;
                        if (images!=null)
                        {
                            // Up to eight images are written: the first goes to MainImage and
                            // images 2 to 8 go to Image2 to Image8. A ninth image and later ones
                            // are dropped.
                            for (int j = 1; j <= images.Count; j++)
                            {                               
                                if (j>8)
                                {
                                    break;
                                }                       
                                string image = images[j-1];
                                if (j==1)
                                {
                                    WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "MainImage", image, ref uploadDataRow, ref errMsgList);
                                }
                                else
                                {
                                    uploadDataRow["Image" +j] = image;
                                    WriteIntoUploadTemplateDataTableColoum(key, skuRow.SellerSku, "Image"+j, image, ref uploadDataRow, ref errMsgList);
                                }                                
                            }
                        }
                        // The row is added only after every column has been tried, so a partly
                        // filled row still appears with blanks where a column failed.
                        uploadExcelTalble.Rows.Add(uploadDataRow);
                    }
                }
                // The table is put back under its key. It is the same instance, so the rows added
                // above are already in it.
                if (dtExcels.ContainsKey(key))
                {
                    dtExcels.Remove(key); dtExcels.Add(key, uploadExcelTalble);
                }
                else
                {
                    dtExcels.Add(key, uploadExcelTalble);
                }
            }
        }
        /// <summary>
        /// 将字段插入到DataTable列表中
        /// </summary>
        /// <param name="markert"></param>
        /// <param name="sellerSku"></param>
        /// <param name="columnName"></param>
        /// <param name="uploadDate"></param>
        /// <param name="uploadDataRow"></param>
        /// <param name="errMsgList"></param>
        public void WriteIntoUploadTemplateDataTableColoum(string markert,string sellerSku, string columnName, string uploadDate, ref DataRow uploadDataRow,ref List<string> errMsgList)
        {
            // Writes one cell. A column missing from this market's template, or a value the column
            // rejects, is logged with market and SKU instead of throwing, so templates can have
            // different column sets.
            try
            {
                uploadDataRow[columnName] = uploadDate;
            }
            catch (Exception e)
            {
                errMsgList.Add(markert + "\t" + sellerSku + "\t" + e.Message);
            }
        }
        #endregion

        #region 生成下载产品excel文档..
        public void ExportExcel(DataTable dt, string savePath)
        {
            // Writes a DataTable to a new Excel workbook through Office interop: a formatted
            // header row, text format for the model, SellerSku and AssociatedSku columns, then
            // every cell as text, saved with SaveCopyAs. Excel must be installed; a null or empty
            // table produces no file.
            if (dt == null || dt.Rows.Count == 0)
                return;
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            if (excelApp == null) { return; }
            System.Globalization.CultureInfo currentCI = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");//这个操作用来单独修改线程的语言，处理保存File.SaveCopyAs大于65535记录文件语言错误


            Microsoft.Office.Interop.Excel.Workbooks wbs = excelApp.Workbooks;
            Microsoft.Office.Interop.Excel.Workbook wb = wbs.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
            Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)wb.Worksheets[1];
            Microsoft.Office.Interop.Excel.Range range;

            List<int> textTypeList = new List<int>();
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                string titleName = dt.Columns[j].ColumnName;
                if (!string.IsNullOrEmpty(titleName))
                {
                    // Marking these columns as text keeps Excel from converting code-like values
                    // into numbers.
                    if (titleName.ToLower() == "model" ||
                        titleName.ToLower() == "SellerSku".ToLower() ||
                        titleName.ToLower() == "AssociatedSku".ToLower()
                        )
                    {
                        textTypeList.Add(j);
                    }
                }
            }
            //写表头
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                // Excel cells are 1-based, so table column j goes to Excel column j+1, and row 1
                // holds the headers.
                sheet.Cells[1, j+1] = dt.Columns[j].ColumnName;
                range = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[1, j+1];
                range.Interior.ColorIndex = 15;
                range.NumberFormat = "@";//将单元格格式设置成文本格式
                range.NumberFormatLocal = "@";
                range.ColumnWidth = 20;
            }
            //普通字符类型
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                foreach (int dtTypeId in textTypeList)
                {
                    range = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[i+2, dtTypeId+1];
                    range.NumberFormat = "@";//将单元格格式设置成文本格式
                    range.NumberFormatLocal = "@";
                }
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    try
                    {
                        // Data starts at Excel row 2, and a cell that fails to write is skipped
                        // without a message.
                        sheet.Cells[i + 2, j +1] = (dt.Rows[i][j].ToString());
                    }
                    catch
                    {
                    }
                }
            }
            sheet.Select(Type.Missing);


            // An old file is deleted first. An IOException, such as the file being open, is
            // ignored, and SaveCopyAs then attempts the write.
            if (File.Exists(savePath))
            {
                try
                {

                    File.Delete(savePath);
                }
                catch (IOException)
                {

                }
            }
            
            wb.SaveCopyAs(savePath);
            wb.Close(false, Type.Missing, Type.Missing);
            // The workbook is closed without saving before Excel quits; the copy has already been
            // written.
            excelApp.Quit();

            sheet = null; wb = null; excelApp = null;

        }

        public void WriteErrorMessages(List<string> errMsgs,string path)
        {
            // Writes one message per line in UTF-8, replacing any existing file.
            File.WriteAllLines(path, errMsgs.ToArray(),Encoding.UTF8);
        }
        #endregion

        #region 

        public int GetCountByStr(string content)
        {
            // Counts the entries of a comma-terminated list by dropping the last character and
            // splitting, so 01,02, gives 2. Text without any comma gives 0, so a single
            // unterminated entry is not counted.
            if (content.Length == 0)
            {
                return 0;
            }
            if (!content.Contains(","))
            {
                return 0;
            }
            content = content.Substring(0, content.Length - 1);
            string[] pops = content.Split(',');

            return pops.Length;
        }


        /// <summary>
        /// 删除商品
        /// </summary>
        /// <param name="style"></param>
        /// <param name="market"></param>
        public Response DeleteProduct(string style, string market)
        {
            // Removes every SKU of a style from the market with one RemoveProduct request per
            // color, calling Lazada_DeleteProductSku after each successful color. A failed color,
            // or any exception, returns an error Response; colors removed before it stay removed.
            Response response = new Response();
            string site ="LAZADA_" + market;
            try
            {
                //根据款号获得颜色
                DataSet set = UMProductBLL.Instance.Lazada_GetProductInfo(style, site);
                // A null set means the style was never uploaded to this site, so nothing is sent.
                if (set == null)
                {
                    return GetWriteLog(response, style, "删除失败:没上传过lazada", false);
                }
                foreach (DataRow rowColor2 in set.Tables[0].Rows)
                {
                   
                    LazadaItem lazadaItem2 = new LazadaItem();
                    lazadaItem2.skuList = new List<LazadaSku>();
                    string color = rowColor2["colorCode"].ToString();
                    foreach (DataRow rowSku in set.Tables[1].Rows)
                    {
                        string sku = rowSku["sku"].ToString();
                        // A SKU belongs to the color when its first 13 characters equal the style
                        // plus the color code; a SKU shorter than 13 characters makes Substring
                        // throw into the catch below.
                        if (style + color == sku.Substring(0, 13))
                        {
                            LazadaSku lazadaSku = new LazadaSku();
                            lazadaSku.SellerSku = sku;
                            lazadaItem2.skuList.Add(lazadaSku);
                        }
                    }
                    if (lazadaItem2.skuList.Count > 0)
                    {
                        string message3 = string.Empty;
                        bool isSuc2 = DeleteProductAction(market, "RemoveProduct", lazadaItem2, ref message3);
                        if (!isSuc2)
                        {
                            return GetWriteLog(response, style, "删除失败:" + message3, false);
                        }
                        else
                        {
                            GetWriteLog(response, style, "RemoveProduct 删除成功", false);
                            UMProductBLL.Instance.Lazada_DeleteProductSku(style, market);
                            Console.WriteLine("Lazada_DeleteProductSku   " + style + "   " + market);
                            continue;
                        }
                    }
                }
                response.IsError = false;
                return response;
            }
            catch (Exception dw)
            {
                return GetWriteLog(response, style, "删除失败:" + dw.ToString(), false);
            }
        }
        public Response GetGroupExcelByStyleList(string market,List<string> list)
        {
            // Builds a grouping sheet. For each style, each distinct prefix of Lazada SKU before
            // the first - becomes one model row, and all rows of one style share a group number: 1
            // for the first style, 2 for the second. The first style's result supplies the
            // columns, and a style with no data ends the run with an error.
            Response response = new Response();
            DataTable dtResult = new DataTable();

            string site ="LAZADA_" + market;
            int gIdentify=1;
            List<LazadaExcelModel> excelModelList = new List<LazadaExcelModel>();
            foreach(string stlye in list)
            {
               DataTable colorGroupSet= UMProductBLL.Instance.Lazada_GetColorGroupByStyle(site, market,stlye);
               if (colorGroupSet == null)
               {
                   return GetWriteLog(response, stlye, "获取组合资料失败", false);
               }
               if (dtResult.Columns.Count == 0)
               {
                   dtResult = colorGroupSet.Clone();
               }
               List<string> groupIndetifyString = new List<string>();
               foreach (DataRow dr in colorGroupSet.Rows)
               {
                   string lazadaSku = dr["Lazada SKU"].ToString();
                   // For example, Lazada SKUs X-1 and X-2 both give prefix X, so only one row is
                   // made for them.
                   string groupIndetify = lazadaSku.Split('-')[0].ToString().Trim();
                   if (!groupIndetifyString.Contains(groupIndetify))
                   {
                       groupIndetifyString.Add(groupIndetify);
                   }
                   else
                   {
                       continue;
                   }
                   LazadaExcelModel lazadaModel = new LazadaExcelModel(market, groupIndetify, gIdentify);
                   excelModelList.Add(lazadaModel);
               }
               gIdentify++;
            }
            foreach (LazadaExcelModel lazada in excelModelList)
            {
                // Rows are filled from the models; the other columns copied from the source schema
                // stay empty.
                DataRow excelRow = dtResult.NewRow();
                excelRow["Venture"] = lazada.venture;
                excelRow["Seller Name"] = "Selbevo Official";
                excelRow["Lazada SKU"] = lazada.LazadaSKU;
                excelRow["Group Identifier"] = lazada.GroupIdentifier;
                excelRow["Group Attribute Name 1"] = lazada.attributeName1;
                excelRow["Group Attribute Name 2"] = string.Empty;
                dtResult.Rows.Add(excelRow);
            }
            string message = string.Empty;
            LazadaWebUtil.instance.ExportExcelToLocal(dtResult, "LAZADA组合Excel", ref message);
            response.IsError = false;
            return response;
        }

        private bool DeleteProductAction(string market, string action, LazadaItem prodctItem, ref string message)
        {

            // Posts SellerSku elements for the item's SKUs as the given action. A success reply
            // returns true; anything else returns false with the whole reply in message.
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;

            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(xmldecl);

            XmlElement XmlEle = xmlDoc.CreateElement("Request");
            xmlDoc.AppendChild(XmlEle);

            XmlNode productNode = xmlDoc.CreateElement("Product");

            XmlNode sksNode = xmlDoc.CreateElement("Skus");

            foreach (var sku in prodctItem.skuList)
            {
                XmlNode skuNode = xmlDoc.CreateElement("Sku");

                skuNode.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", sku.SellerSku));
                sksNode.AppendChild(skuNode);
            }
            productNode.AppendChild(sksNode);
            XmlEle.AppendChild(productNode);

            string xmlStr = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");
            string res = LazadaWebUtil.instance.MakeReuqestByPost(market, action, xmlStr);
            if (res.Contains("SuccessResponse"))
            {
                return true;
            }
            else if (res.Contains("ErrorResponse"))
            {
                message = res.ToString();
                return false;
            }
            else
            {
                message = res;
                return false;
            }
        }
        #endregion

    }
}
