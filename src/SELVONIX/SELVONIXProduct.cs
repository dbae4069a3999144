/*
 * Keeps a shop's product listings and stock in step with a remote marketplace's open API, with
 * local product and stock data reached through UMProductBLL. Stock pushes start at UpdateOnhand,
 * which picks a path for all styles, one style or one sku. Each path loads local sku rows and
 * finds the marketplace sku ids, either from saved mall-id rows or by searching on the outer id.
 * It then hands each id and count to APIupdateInvy, which posts the count through invokeWithRetry
 * and records success or failure locally. Listing exports go through GetItems, which groups a
 * style's skus by color for SaveItemToExcel or SaveItem. The id-download paths page through wares
 * and skus and store each local sku's marketplace ids with an on-sale flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Data;

using System.IO;
using System.Collections;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;

using System.Web;

using UnionMallBll;
using UnionMallEntity;
using Tiger.Common;

using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Linq;

namespace UnionMallSync.SELVONIX
{
    /// <summary>
    /// Bundles the sync operations for one mall, identified by SELVONIXSetting.UNION_MALL_ID. It
    /// inherits Log and DBClient from Handler. The class keeps no instance fields, so each public
    /// call stands alone and can run in any order. The one ordering rule stated in the code is that
    /// uploadAll expects prices to be registered and stock to be synced already.
    /// </summary>
    public class SELVONIXProduct : Handler, ISyncProduct
    {
        #region sop
        /// <summary>
        /// The type argument is ignored. This overload runs AutoDownloadSku, while the
        /// parameterless DownloadSku below takes a different route through saveJDID.
        /// </summary>
        public void DownloadSku(string type)
        {

            // Any exception from the whole download is caught here. It is logged with flag "F" and
            // mailed with ex.ToString(), so the stack trace is included, and it is not rethrown.
            try
            {
                AutoDownloadSku();
            }
            catch (Exception ex)
            {
                Log("JDBSX自动下载sku出错", "F");
                String strBody = String.Empty;
                strBody = "JDBSX自动下载sku出错:" + ex.ToString();
                // The sender, recipient and copy lists all come from the "JINGDONG" mail role,
                // selected by "F", "T" and "C". sendErrorMail further down uses the same three
                // lists.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"),
                                          Tools.Instance.GetEmailRole("JINGDONG", "T"),
                                          Tools.Instance.GetEmailRole("JINGDONG", "C"),
                                          "JDBSX自动下载出错",
                                          strBody);
            }


         
        }

        //2018.2.7 更新sop仓初始化的库存
        public void AutoDownloadSku()
        {
            // First collects every ware returned by the on-sale search, across all pages, and then
            // asks for each ware's skus in a separate call.
            List<SopTELDATIXWaidModel> list = GetOnSaleList();
            // One API client is reused for the sku request of every ware in the loop.
            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
            foreach (SopTELDATIXWaidModel model in list)
            {

                // The request object is serialized by BaseReqModel.getJsonStr, so only the
                // properties set here appear in the JSON. orderFiled and orderType stay null and
                // are left out.
                SopGetAllSkuByWaidRequest sopItemRequest = new SopGetAllSkuByWaidRequest();
                sopItemRequest.wareId = model.waid;
                sopItemRequest.pageNo = 1;
                // Only page 1, with up to 100 skus, is requested for each ware. No further pages
                // are fetched here.
                sopItemRequest.page_size = 100;
                // Limits the reply to the four fields read below. wareId is read from each item
                // even though it is not listed, which the request class's own note allows.
                sopItemRequest.field = "status,skuId,outerId,stockNum";
                // Asks for skus whose status is 1 or 2, which the request class's comment lists as
                // on sale and off sale.
                sopItemRequest.skuStatuValue = "1,2";
                string url = jdsopAPI.GetUrlApi2(SopGetAllSkuByWaidRequest.method, sopItemRequest.getJsonStr());
                string stResult = string.Empty;
                // The third argument is passed as true everywhere in this class. The reply comes
                // back through the ref string.
                jdsopAPI.invokeApi(url, ref stResult, true);

                // A reply without this key, such as an error response, skips the ware with no log
                // and no mail.
                if (stResult.Contains("jingdong_sku_read_searchSkuList_responce"))
                {
                    JObject json = (JObject)JObject.Parse(stResult)["jingdong_sku_read_searchSkuList_responce"];
                    // Only code "0" is processed. Any other code drops this ware without a log
                    // entry.
                    if (json["code"].ToString() == "0")
                    {
                        JObject page = (JObject)json["page"];
                        JArray result = (JArray)page["data"];
                        // An empty data array moves on to the next ware. Without this check the
                        // inner loop would simply not run, so this only skips early.
                        if (result.Count == 0)
                        {
                            continue;
                        }
                        // Each sku found is saved through a stored procedure with its outer id,
                        // marketplace sku id, a 0/1 status and the ware id, and tagged with the
                        // fixed source "JDBSX".
                        foreach (JObject jsonitem in result)
                        {
                            string waid = jsonitem["wareId"].ToString();
                            string outerId = jsonitem["outerId"].ToString();
                            string jdsku = jsonitem["skuId"].ToString();
                            // Inverts the remote status into the local flag. Remote "1" (on sale)
                            // becomes "0", and any other value (for example "2", off sale) becomes
                            // "1".
                            string jdskustatus = jsonitem["status"].ToString();
                            //1.表示上架中 2.表示下架中
                            //O.表示无货
                            if (jdskustatus == "1") {
                                jdskustatus = "0";
                            }
                            else {
                                jdskustatus = "1";
                            }

                                // The SQL text is built by concatenation. String values go through
                                // quoteSql so an embedded single quote cannot end the literal
                                // early. jdskustatus is always "0" or "1" at this point, so it is
                                // not quoted.
                                string sql = "JDOffice_TELDATIX_SaveUnSkun '" + quoteSql(outerId) + "','" + quoteSql(jdsku) + "','" + jdskustatus  + "','" + quoteSql(model.waid) + "','JDBSX'";
                                DBClient.NonQuery(sql);
          
                        }
                    }
                }
            }

            
        }

        /// <summary>
        /// Doubles every single quote for use inside a T-SQL string literal. For example, O'Neil
        /// becomes O''Neil. A null value is returned as null, so the concatenation in
        /// AutoDownloadSku then adds nothing between the quotes.
        /// </summary>
        private static string quoteSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Pages through the ware search for status 8 and returns one model per ware. Only waid,
        /// state, categoryId, style and title are set. The other model properties stay null.
        /// </summary>
        public List<SopTELDATIXWaidModel> GetOnSaleList()
        {

            SopSearchWare sopItemRequest = new SopSearchWare();
            // The inline note marks 8 as the on-sale ware status.
            sopItemRequest.wareStatusValue = 8; //上架8  
            // The page size of 50 must match the divisor used in the page count further down. If
            // one changes without the other, pages will be skipped or fetched twice.
            sopItemRequest.pageSize = 50;
            sopItemRequest.pageNo = 1;

            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
            string url = jdsopAPI.GetUrlApi2(SopSearchWare.method, sopItemRequest.getJsonStr());
            string stResult = string.Empty;

            // Stays 0 unless the first page parses with code "0". In that case no further pages
            // are fetched and the list holds at most the first page.
            int IMaxCount = 0;
            List<SopTELDATIXWaidModel> waidList = new List<SopTELDATIXWaidModel>();
            jdsopAPI.invokeApi(url, ref stResult, true);

            // If the first reply lacks this key, the method returns an empty list. AutoDownloadSku
            // then does nothing.
            if (stResult.Contains("jingdong_ware_read_searchWare4Valid_responce"))
            {
                JObject json = (JObject)JObject.Parse(stResult)["jingdong_ware_read_searchWare4Valid_responce"];
                if (json["code"].ToString() == "0")
                {
                    JObject page = (JObject)json["page"];
                    // totalItem is the total number of wares across all pages, and it drives the
                    // paging below.
                    IMaxCount = Convert.ToInt16(page["totalItem"].ToString());      //最大值
                    // Each data entry becomes one model. wareId, wareStatus, categoryId, itemNum
                    // and title must all be present, because a missing key makes ToString throw a
                    // NullReferenceException out of this method.
                    JArray result = (JArray)page["data"];
                    if (result.Count > 0)
                    {
                        foreach (JObject jsonitem in result)
                        {
                            SopTELDATIXWaidModel waidModel = new SopTELDATIXWaidModel();
                            waidModel.waid = jsonitem["wareId"].ToString();
                            waidModel.state= jsonitem["wareStatus"].ToString();
                            waidModel.categoryId = jsonitem["categoryId"].ToString();
                            waidModel.style = jsonitem["itemNum"].ToString();
                            waidModel.title = jsonitem["title"].ToString();
                            waidList.Add(waidModel);

                        }
                    }
                }
            }
            
            // Further pages are needed only when the total exceeds one page of 50.
            if (IMaxCount > 50)  //分页查
            {
                // Rounds the page count up. For example, 120 wares gives 120 / 50 = 2 with a
                // remainder of 20, so p = 3 and the loop fetches pages 2 and 3, since page 1 is
                // already loaded.
                int p = Convert.ToInt16(IMaxCount / 50);
                if (IMaxCount % 50 > 0) p += 1;
                // Each later page reuses the same request object with only pageNo changed, so the
                // status filter and page size stay the same.
                for (int i = 2; i <= p; i++)
                {
                    sopItemRequest.pageNo = i;


                    url = jdsopAPI.GetUrlApi2(SopSearchWare.method, sopItemRequest.getJsonStr());
                    stResult = string.Empty;
                    jdsopAPI.invokeApi(url, ref stResult, true);

                    if (stResult.Contains("jingdong_ware_read_searchWare4Valid_responce"))
                    {
                        JObject json = (JObject)JObject.Parse(stResult)["jingdong_ware_read_searchWare4Valid_responce"];
                        if (json["code"].ToString() == "0")
                        {
                            JObject page = (JObject)json["page"];
                            IMaxCount = Convert.ToInt16(page["totalItem"].ToString());      //最大值
                            JArray result = (JArray)page["data"];
                            if (result.Count > 0)
                            {
                                foreach (JObject jsonitem in result)
                                {
                                    SopTELDATIXWaidModel waidModel = new SopTELDATIXWaidModel();
                                    waidModel.waid = jsonitem["wareId"].ToString();
                                    waidModel.state = jsonitem["wareStatus"].ToString();
                                    waidModel.categoryId = jsonitem["categoryId"].ToString();
                                    waidModel.style = jsonitem["itemNum"].ToString();
                                    waidModel.title = jsonitem["title"].ToString();
                                    waidList.Add(waidModel);

                                }
                            }
                        }
                    }
                }
            }


            // Wares come back in page order, then in reply order within each page. A page whose
            // reply fails is skipped silently.
            return waidList;

        }


        #endregion

        #region IJDSop Members

        /// <summary>
        /// Returns the description HTML built by loadHtml for the style.
        /// </summary>
        public string GetHtml(string styleID)
        {
            return loadHtml(styleID);
        }

        /// <summary>
        /// 商品包邮
        /// </summary>
        public void FreeShipping()
        {
        }

        public void FreeShipping(string styleID)
        {
        }

        public void Shipping()
        {
        }

        public void Shipping(string styleID)
        {
        }

        public void UpdatePrice()
        {
        }

        public void UpdatePrice(string styleID)
        {
        }
        /// <summary>
        /// 提交商品库存信息
        /// </summary>
        public void UpdateOnhand()
        {
            // Pushes stock for every style of this mall, one style at a time.
            updateonhandAll();
        }

        /// <summary>
        /// 提交商品库存信息
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateOnhand(string styleID)
        {

            // Picks the path by argument. "all" in any case goes to every style. A 15-character
            // value is treated as one sku code, whose first 11 characters are the style in
            // UpdateOnhandBySku. Anything else is treated as a style code.
            if (styleID.ToUpper() == "ALL") updateonhandAll();
            else if (styleID.Length == 15) UpdateOnhandBySku(styleID);
            else UpdateOnhandbyStyle(styleID);

        }

        public void UpdateOnhandAdd(string styleID)
        {
            // Despite the name, this reads the marketplace stock for the sku's style and stores it
            // locally. It does not send stock.
            GetOnhandBySku(styleID);
        }

        /// <summary>
        /// 更新商品描述信息
        /// </summary>
        public void UpdateDesc()
        {
        }

        /// <summary>
        /// 更新商品描述信息
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateDesc(string styleID)
        {
            // Pushes the regenerated description to every ware saved for the style. The bool
            // result is discarded here.
            updatehtmldesc(styleID);
        }

        public void UpdateImage(string styleID)
        {
        }
        /// <summary>
        /// 上传商品
        /// </summary>
        public void UploadProduct()
        {
        }

        /// <summary>
        /// 上传商品
        /// </summary>
        /// <param name="styleID"></param>
        public void UploadProduct(string styleID)
        {

            // ToUpper makes "ALL" match in any letter case, and that case runs the whole two-pass
            // export in uploadAll.
            if (styleID.ToUpper() == "ALL")
            {
                uploadAll();
            }
            else
            {
                // Forces a garbage collection before and after the Excel export. Both run
                // whichever branch is taken.
                System.GC.Collect();
                SaveItemToExcel(styleID);
            }


            System.GC.Collect();
        }

        /// <summary>
        /// 京东库存同步,抓取sop仓sku编号
        /// </summary>
        public void DownloadSku()
        {
            // Runs saveJDIDByStyle for every style of this mall, saving marketplace sku ids with
            // an on-sale flag.
            saveJDID();
        }

        public void UpdateCategory(string styleID)
        {
        }

        public void UpdateProperties(string styleID)
        {
        }

        public string GetImgUrl(string filename, string name)
        {
            return string.Empty;
        }

        public IDictionary GetStylItem(string styleID)
        {
            return null;
        }

        public void UpdateImageByProp(string styleID)
        {
        }

        public void UpdateImageByProp()
        {
        }

        #endregion

        #region 常用程序

        /// <summary>
        /// Builds a style's description HTML from its stored description text and its default
        /// color, using the mall id from SELVONIXSetting.
        /// </summary>
        private string loadHtml(string styleID)
        {
            //360描述是用自己的布局做的
            string desc = UMProductBLL.Instance.GetStyleDesc(styleID);
            string color = UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            // GetHtmlDesc is a static member of UMProductBLL. The two lookups above go through the
            // Instance singleton.
            string strHtmlDesc = UMProductBLL.GetHtmlDesc(SELVONIXSetting.UNION_MALL_ID, styleID, color, desc);

            return strHtmlDesc;
        }

        /// <summary>
        /// 京东库存最终备案，使用前提：价格已经备案，库存已经同步过
        /// </summary>
        private void uploadAll()
        {
            // 取哪些sku；必须价格已备案
            DataTable dt = UMProductBLL.Instance.GetJDUpdateStyle(SELVONIXSetting.UNION_MALL_ID, 0);

            // A null or empty table skips the first pass, and the second query still runs.
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            System.GC.Collect();
                            // Each style is exported to its own .xls file. A failure is logged
                            // with the style id and the loop goes on to the next style, so one bad
                            // style does not stop the others.
                            SaveItemToExcel(dr["styleid"].ToString());
                            
                        }
                        catch (Exception ex)
                        {
                            Log(dr["styleid"].ToString() + ex.Message, "F");
                        }
                    }
                }
            }

            // The second pass asks for the same mall's styles with flag 1 and writes them all into
            // one stock CSV.
            dt = UMProductBLL.Instance.GetJDUpdateStyle(SELVONIXSetting.UNION_MALL_ID, 1);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    // The base folder setting is used as a string prefix. The day folder is
                    // appended with no separator, so the setting must end with a path separator
                    // for the folder to nest under it.
                    string itemShortPath = UnionMallSync.Properties.Settings.Default.JINDONGItem;
                    string dosPath = string.Empty;
                    string value = string.Empty;

                    // Output is grouped into one folder per day, named as yyyyMMdd.
                    itemShortPath += System.DateTime.Today.ToString("yyyyMMdd");
                    if (!System.IO.Directory.Exists(itemShortPath))
                    {
                        System.IO.Directory.CreateDirectory(itemShortPath);
                    }

                    // The file name is built from month, day, a 12-hour clock hour and minute. A
                    // second export with the same name overwrites the first, because append is
                    // false.
                    dosPath = itemShortPath + "\\" + System.DateTime.Now.ToString("MMddhhmm") + ".CSV";
                    try
                    {
                        StreamWriter dosfile = null;
                        // Writes UTF-16 (Encoding.Unicode) with a byte-order mark, and each column
                        // is separated by a tab.
                        dosfile = new StreamWriter(dosPath, false, System.Text.Encoding.Unicode);

                        // Header row with the sku and stock columns. Every row below ends with a
                        // tab as well.
                        value = "商品SKU\t库存\t";
                        dosfile.WriteLine(value);
                        foreach (DataRow dr in dt.Rows)
                        {
                            value = string.Empty;
                            // A '|' is appended right after the sku code and before the tab.
                            value += dr["skun"].ToString() + "|\t";
                            value += dr["onhand"].ToString() + "\t";

                            if (value != string.Empty)
                            {
                                dosfile.WriteLine(value);
                            }
                        }
                        // The writer is closed only on the normal path. If an exception occurs,
                        // the empty catch swallows it and the partly written file stays on disk
                        // with its handle left to the finalizer.
                        dosfile.Dispose();
                        dosfile.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 按颜色整理款式的商品资料及尺码库存
        /// </summary>
        private List<JDItem> GetItems(string styleID)
        {
            // Returns one JDItem per distinct color of the style. Each item carries shared title
            // and price data plus its own size list with stock counts.
            List<JDItem> items = new List<JDItem>();
            string title, oriPrice;
            // Prices are read for UNION_MALL_ID_Fater, while stock below uses UNION_MALL_ID. Both
            // are formatted with two decimals.
            string currPrice = UMProductBLL.Instance.GetstylePrice(SELVONIXSetting.UNION_MALL_ID_Fater, styleID).ToString("f2");
            oriPrice = UMProductBLL.Instance.GetstyleOriPrice(SELVONIXSetting.UNION_MALL_ID_Fater, styleID).ToString("f2");
            // Removes a zero fraction from the original price only. For example, 199.00 becomes
            // 199 while 199.50 is kept, and the current price keeps its ".00".
            oriPrice = oriPrice.Replace(".00", "");
            // The title is a fixed brand prefix, the title head, the style name and the first 8
            // characters of the style id. A style id shorter than 8 characters makes Substring
            // throw.
            title = "Examplebrand/" + UMProductBLL.Instance.GetStyleTitleHead(styleID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
            // Every space is removed from the whole title, including the brand prefix.
            title = title.Replace(" ", "");

            // The stock filter comes from app settings. A missing key throws a
            // NullReferenceException, and a non-numeric value makes int.Parse throw.
            int invyFilter = int.Parse(ConfigurationManager.AppSettings["JingDongInvyFilter"].ToString());
            // Gets the style's sku rows with stock, filtered by the configured threshold in a way
            // defined by GetStyleWSInvy.
            List<UmSkun> skuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, SELVONIXSetting.UNION_MALL_ID, invyFilter);
            List<UmSkun> colors = new List<UmSkun>();

            // Each sku's stock is saved locally before anything is exported. This happens even if
            // the Excel or CSV write later fails.
            foreach (UmSkun skun in skuns)
            {
                UMProductBLL.Instance.SaveItemInvy(SELVONIXSetting.UNION_MALL_ID, skun.SkunID, (int)skun.Onhand);
            }

            // Collects distinct colors in the order they first appear. For example, red S, red M
            // and blue S give [red, blue]. The linear search makes this quadratic in the number of
            // skus.
            foreach (UmSkun skun in skuns)
            {
                bool exists = false;
                foreach (UmSkun color in colors)
                {
                    if (color.ColorID == skun.ColorID)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    // The color entry copies only the color id and name, because nothing else is
                    // read from it later.
                    colors.Add(new UmSkun(skun.ColorID, skun.ColorName));
                }
            }

            // Each color becomes one item, coded as the style id plus the color id.
            foreach (UmSkun color in colors)
            {
                JDItem item = new JDItem();
                // code is not read by SaveItemToExcel or SaveItem. They rebuild the same text from
                // styleID and colr instead.
                item.code = styleID + color.ColorID;
                item.colr = color.ColorID;
                item.colrName = color.ColorName;
                item.name = title + color.ColorName;
                // The first-choice image path follows the pattern
                // {style}\{color}_1_2_1_1000_1000.jpg.
                item.url = string.Format("\\\\fileserver.example\\productphoto\\{0}\\{1}_1_2_1_1000_1000.jpg", styleID, color.ColorID);
                // If that file is missing, the path switches to the _B2C variant without checking
                // that the variant exists. So item.url may point at a missing file.
                if (!File.Exists(item.url))
                {
                    item.url = string.Format("\\\\fileserver.example\\productphoto\\{0}\\{1}_1_2_1_1000_1000_B2C.jpg", styleID, color.ColorID);
                }
                item.ori = oriPrice;
                item.curr = currPrice;

                // Fetches the full description HTML for this color from a web service. There is
                // one call per color, and newlines are removed afterwards.
                MALLHTML.WS w = new MALLHTML.WS();
                item.htmlDesc = w.Get360BuyAllHtml(SELVONIXSetting.UNION_MALL_ID_Fater, styleID + color.ColorID);
                // Only "\n" is removed here. Carriage returns and tabs stay, and they end up
                // inside the tab-separated CSV that SaveItem writes.
                item.htmlDesc = item.htmlDesc.Replace("\n", "");

                // Collects this color's skus, dropping repeats of the same SkunID. So a sku listed
                // twice in the query result appears once among the sizes.
                List<UmSkun> colorSkuns = new List<UmSkun>();
                foreach (UmSkun skun in skuns)
                {
                    bool exists = false;
                    foreach (UmSkun added in colorSkuns)
                    {
                        if (added.SkunID == skun.SkunID)
                        {
                            exists = true;
                            break;
                        }
                    }
                    // The duplicate check runs against every sku already added, but only skus of
                    // the current color are ever added.
                    if (!exists && skun.ColorID == item.colr)
                    {
                        colorSkuns.Add(new UmSkun(skun.StyleID, skun.SkunID, skun.Onhand, skun.ColorID, skun.SizeID, skun.ColorName, skun.SizeName, skun.Price));
                    }
                }

                // Sizes keep the order of the query result. Only size id, size name and stock are
                // carried into the item.
                foreach (UmSkun skun in colorSkuns)
                {
                    item.SkunArr.Add(new JDSku(skun.SizeID, skun.SizeName, skun.Onhand));
                }
                // A color with no sizes cannot happen here, because each color was taken from a
                // sku in the same list.
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// 生成京东上架用的Excel文件
        /// </summary>
        private void SaveItemToExcel(string styleID)
        {
            // Starts a separate Excel process through COM interop for each call. The finally block
            // below closes the workbook and quits the process.
            Excel.Application excelApp = new Excel.Application();
            if (excelApp == null)
            {
                return;
            }

            Excel.Workbook workbook = null;
            try
            {
            // The folder layout is the same as in uploadAll: the base setting plus a yyyyMMdd day
            // folder. The file is named after the style, so a second export of the same style on
            // the same day replaces it.
            string itemShortPath = UnionMallSync.Properties.Settings.Default.JINDONGItem;
            string xlsPath = string.Empty;

            itemShortPath += System.DateTime.Today.ToString("yyyyMMdd");
            if (!System.IO.Directory.Exists(itemShortPath))
            {
                System.IO.Directory.CreateDirectory(itemShortPath);
            }
            // The .xls name is joined with a fixed backslash, so it is a Windows path.
            xlsPath = itemShortPath + "\\" + styleID + ".xls";

            Excel.Workbooks workbooks = excelApp.Workbooks;
            // Creates a workbook holding a single worksheet. Worksheets[1] below is that sheet,
            // since Excel collections start at 1.
            workbook = workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets[1];
            // Sets the text number format on every cell before writing. This keeps codes and
            // prices exactly as written instead of having Excel turn them into numbers.
            worksheet.Cells.NumberFormatLocal = "@";
            // Turns off Excel prompts so SaveAs can overwrite an existing file without showing a
            // dialog.
            excelApp.DisplayAlerts = false;

            // Header row of 18 columns. The data loop below fills columns 1 to 15 and 17, and
            // leaves 16 and 18 blank.
            string[] headers = { "序号", "货号", "商品标题", "商品主图", "代码", "京东价格", "价格", "市场价", "进货价",
                                 "重量", "包装尺寸", "品牌", "颜色", "尺码", "库存", "商品编码", "外部SKU", "类型" };
            Excel.Range range;
            // Excel columns start at 1, so header index col - 1 fills column col. Each header cell
            // gets gray fill (ColorIndex 15), centered text, bold font and an auto-fitted width.
            for (int col = 1; col <= headers.Length; col++)
            {
                worksheet.Cells[1, col] = headers[col - 1];
                range = (Excel.Range)worksheet.Cells[1, col];
                range.Interior.ColorIndex = 15;
                range.EntireColumn.AutoFit();
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                range.Font.Bold = true;
            }

            // Data starts on row 2, just under the header. row counts the sku rows written so far,
            // and beginRow marks where the current color's block starts.
            List<JDItem> items = GetItems(styleID);
            // beginRow and endRow track one color's block of rows so its shared columns can be
            // merged.
            int beginRow = 2;
            int endRow = 0;
            int row = 0;
            // Writes one sheet row per size. Column 1 holds the zero-based color index i, and
            // columns 2 to 13 repeat the color's shared data on every row until they are merged.
            for (int i = 0; i < items.Count; i++)
            {
                JDItem item = items[i];
                for (int j = 0; j < item.SkunArr.Count; j++)
                {
                    // Sheet row = row + 2 because row 1 is the header and row counts from 0.
                    writeCell(worksheet, row + 2, 1, i);
                    writeCell(worksheet, row + 2, 2, styleID + item.colr);
                    writeCell(worksheet, row + 2, 3, item.name);
                    // Turns the file-share image path into the matching web address by replacing
                    // the share prefix. Backslashes after the prefix are not changed.
                    writeCell(worksheet, row + 2, 4, item.url.Replace("\\\\fileserver.example", "http://images.shop.example"));
                    writeCell(worksheet, row + 2, 5, item.htmlDesc);
                    writeCell(worksheet, row + 2, 6, item.curr);
                    writeCell(worksheet, row + 2, 7, item.curr);
                    writeCell(worksheet, row + 2, 8, item.ori);
                    writeCell(worksheet, row + 2, 9, "");
                    writeCell(worksheet, row + 2, 10, "1");
                    writeCell(worksheet, row + 2, 11, "400-500-300");
                    writeCell(worksheet, row + 2, 12, "Examplebrand/示例品牌");
                    writeCell(worksheet, row + 2, 13, item.colrName);
                    writeCell(worksheet, row + 2, 14, item.SkunArr[j].sizeName);
                    // Columns 14, 15 and 17 differ per size: size name, stock count, and an outer
                    // sku code made of style + color + size id.
                    writeCell(worksheet, row + 2, 15, item.SkunArr[j].onhand);
                    // The outer sku code is written as the plain concatenation, for example style
                    // + color + size with no separators.
                    writeCell(worksheet, row + 2, 17, styleID + item.colr + item.SkunArr[j].size);
                    row++;
                }

                // A color with n sizes takes rows beginRow to beginRow + n - 1. For example, 3
                // sizes starting at row 2 cover rows 2 to 4, and the next color starts at row 5.
                endRow = beginRow + item.SkunArr.Count - 1;
                // Merges columns 1 to 13 down the color's block, so each shared value shows once.
                // Size, stock and outer sku columns stay unmerged.
                for (int col = 1; col <= 13; col++)
                {
                    worksheet = rangeMerge(worksheet, beginRow, col, endRow, col);
                }
                // Moves the block start past the rows just written, so it stays equal to row + 2.
                beginRow = endRow + 1;
            }

            // Saves in the sheet's default format to the .xls path. Any exception still runs the
            // finally block before it leaves the method.
            worksheet.SaveAs(xlsPath);
            }
            finally
            {
                // Closes without saving again, because SaveAs already wrote the file. workbook
                // stays null if the failure happened before Workbooks.Add.
                if (workbook != null)
                    workbook.Close(false);
                // Quits the Excel process even when an exception was thrown. The COM references
                // are not released explicitly.
                excelApp.Quit();
            }
        }

        /// <summary>
        /// Writes one value and then re-fits and centers that cell's whole column. Each write calls
        /// AutoFit, so the time grows with the number of cells.
        /// </summary>
        private void writeCell(Excel.Worksheet worksheet, int row, int col, object value)
        {
            worksheet.Cells[row, col] = value;
            // Centering is applied per cell, and AutoFit applies to the cell's whole column.
            ranReset((Excel.Range)worksheet.Cells[row, col]);
        }

        /// <summary>
        /// Merges the rectangle between two cell positions. SaveItemToExcel passes (beginRow, col,
        /// endRow, col), so one column is merged from beginRow to endRow. Cells[row, column] reads
        /// its first argument as the row, whatever the parameter names here say.
        /// </summary>
        private Excel.Worksheet rangeMerge(Excel.Worksheet worksheet, int begincol, int beginrow, int endcol, int endrow)
        {
            // get_Range with two corner cells spans every cell between them.
            Excel.Range range = worksheet.get_Range(worksheet.Cells[begincol, beginrow], worksheet.Cells[endcol, endrow]);
            range.Select();
            // Merge(false) makes one merged cell for the whole range rather than one per row.
            // Excel keeps only the top-left value, which here equals the values below it.
            range.Merge(false);
            return worksheet;
        }

        /// <summary>
        /// Auto-fits the column and centers the range, then returns the same range so the call can
        /// be chained.
        /// </summary>
        private Excel.Range ranReset(Excel.Range range)
        {
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            return range;
        }

        /// <summary>
        /// 生成款式资料CSV文件
        /// </summary>
        public void SaveItem(string styleID)
        {
            // Writes one CSV per style with one line per color, using the same folder layout as
            // the Excel export. The file is named after the style, so it is replaced on re-export.
            System.GC.Collect();
            string itemShortPath = UnionMallSync.Properties.Settings.Default.JINDONGItem;
            string dosPath = string.Empty;
            string value = string.Empty;

            itemShortPath += System.DateTime.Today.ToString("yyyyMMdd");
            if (!System.IO.Directory.Exists(itemShortPath))
            {
                System.IO.Directory.CreateDirectory(itemShortPath);
            }

            // The CSV path uses the style id alone, so a rerun the same day overwrites the file.
            dosPath = itemShortPath + "\\" + styleID + ".CSV";
            try
            {
                StreamWriter dosfile = null;
                // Same encoding as the other exports: UTF-16 with a byte-order mark and
                // tab-separated columns.
                dosfile = new StreamWriter(dosPath, false, System.Text.Encoding.Unicode);

                // Nine header columns. The size and stock column packs every size into one cell,
                // and the description comes last.
                value = "款号\t名称\t颜色\t颜色名称\t原价\t现价\t默认产品图\t尺码库存\tHtml描述";
                dosfile.WriteLine(value);
                List<JDItem> items = GetItems(styleID);
                foreach (JDItem item in items)
                {
                    value = string.Empty;
                    // Style + color code, and separately the color code, are each followed by a
                    // '|' before the tab.
                    value += styleID + item.colr + "|\t";
                    value += item.name + "\t";
                    value += item.colr + "|\t";
                    value += item.colrName + "\t";
                    value += item.ori + "\t";
                    value += item.curr + "\t";
                    value += item.url + "\t";
                    // Sizes are joined as name-stock pairs, each ending with ';'. For example,
                    // sizes S with 3 and M with 0 give "S-3;M-0;".
                    foreach (JDSku sku in item.SkunArr)
                    {
                        // onhand is a long, so the stock count is written in its plain decimal
                        // form.
                        value += sku.sizeName + "-" + sku.onhand + ";";
                    }
                    value += "\t";
                    value += item.htmlDesc + "\t";

                    if (value != string.Empty)
                    {
                        dosfile.WriteLine(value);
                    }
                }
                dosfile.Dispose();
                dosfile.Close();
            }
            catch { }
        }

        /// <summary>
        /// 生成京东库存CSV文件
        /// </summary>
        private void UpdateInvy()
        {
            // Dumps the stock table from GetJDInvyDt to a time-named CSV. Nothing in this class
            // calls it.
            DataTable dt = UMProductBLL.Instance.GetJDInvyDt();
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    string itemShortPath = UnionMallSync.Properties.Settings.Default.JINDONGItem;
                    string dosPath = string.Empty;
                    string value = string.Empty;

                    itemShortPath += System.DateTime.Today.ToString("yyyyMMdd");
                    if (!System.IO.Directory.Exists(itemShortPath))
                    {
                        System.IO.Directory.CreateDirectory(itemShortPath);
                    }

                    // Same time-based naming as the second pass of uploadAll, so both can write to
                    // the same file name within the same minute.
                    dosPath = itemShortPath + "\\" + System.DateTime.Now.ToString("MMddhhmm") + ".CSV";
                    try
                    {
                        StreamWriter dosfile = null;
                        dosfile = new StreamWriter(dosPath, false, System.Text.Encoding.Unicode);

                        value = "商品货号\t尺码名称\t库存\t颜色\t";
                        dosfile.WriteLine(value);
                        foreach (DataRow dr in dt.Rows)
                        {
                            value = string.Empty;
                            // Each row gives style, size name, stock and color name, and the style
                            // is followed by '|'.
                            value += dr["style"].ToString() + "|\t";
                            value += dr["sizename"].ToString() + "\t";
                            value += dr["onhand"].ToString() + "\t";
                            value += dr["colrname"].ToString() + "\t";

                            if (value != string.Empty)
                            {
                                dosfile.WriteLine(value);
                            }
                        }
                        dosfile.Dispose();
                        dosfile.Close();
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// One color of a style as prepared for export. The shared listing fields are here, and the
        /// size-level stock is in SkunArr.
        /// </summary>
        public class JDItem
        {
            public string name;
            public string url;
            public string code;
            public string colr;
            public string colrName;
            public string ori;
            public string curr;
            public string htmlDesc;
            /// <summary>
            /// Created empty with each item, so GetItems can add sizes without a null check.
            /// </summary>
            public List<JDSku> SkunArr = new List<JDSku>();
        }

        /// <summary>
        /// Base for the JSON request classes. Derived classes add public properties, and getJsonStr
        /// turns them into the API's parameter JSON.
        /// </summary>
        public class BaseReqModel
        {
            public string getJsonStr()
            {
                // Null properties are left out of the JSON. Int properties are never null, so they
                // are always sent, including 0.
                JsonSerializerSettings jsetting = new Newtonsoft.Json.JsonSerializerSettings();
                jsetting.NullValueHandling = NullValueHandling.Ignore;
                // SerializeObject(this) uses the runtime type, so derived properties are included.
                // For example, SopSearchWare as set in GetOnSaleList gives
                // {"wareStatusValue":8,"pageSize":50,"pageNo":1} because wareId is null.
                return JsonConvert.SerializeObject(this, jsetting);
            }
        }
        /// <summary>
        /// 商品查询请求
        /// </summary>
        public class SopSearchWare : BaseReqModel
        {
            /// <summary>
            /// The method name is a static field, so it is not serialized into the request body. It
            /// is passed separately to GetUrlApi2.
            /// </summary>
            public static string method = "jingdong.ware.read.searchWare4Valid";

            public string wareId { get; set; }

            /// <summary>
            /// Sent as a number. GetOnSaleList sets it to 8, marked there as on sale.
            /// </summary>
            public int wareStatusValue { get; set; }

            public int pageSize { get; set; }

            public int pageNo { get; set; }

        }

        /// <summary>
        /// Holds one ware as read by GetOnSaleList. Only waid, state, categoryId, style (from
        /// itemNum) and title are filled. giosku, jdsku, invy and onlineTime are never set here.
        /// </summary>
        public class SopTELDATIXWaidModel{
            public string waid { get; set; }
            public string giosku { get; set; }
            public string jdsku { get; set; }
            public string invy { get; set; }
            public string style { get; set; }

            public string title { get; set; }
            public string state { get; set; }
            public string categoryId { get; set; }

            public string onlineTime { get; set; }

        }

        /// <summary>
        /// Request for the sku search. GetOnSaleList's wares feed wareId, and the property names
        /// must match the API's parameter names exactly because they are serialized as written.
        /// </summary>
        public class SopGetAllSkuByWaidRequest : BaseReqModel
        {
            public static string method = "jingdong.sku.read.searchSkuList";
            /**
             * 商品ID
             */
            public string wareId { get; set; }
            /**
             * SKU状态: 1.表示上架中 2.表示下架中 4.表示彻底删除 5.表示待审核 6.审核未通过 7.破损产品 8.黑名单
             */
            public string skuStatuValue { get; set; }

            /**
             * 排序字段: 商品编号 外部商品编号 商品名称
             */
            public string orderFiled { get; set; }
            /**
             * 排序方式：升序 ASC/降序 DESC（例如，sort_type ： ASC），如果为空，则默认按skuId降序排
             */
            public string orderType { get; set; }
            /**
             * 查询结果中返回的字段 (skuId,wareId,modified,created 以及所有开放出来的字段)
             */
            public string field { get; set; }
            /**
             * 分页大小
             */
            public int page_size { get; set; }
            /**
             * 当前页
             */
            public int pageNo { get; set; }

        }
        /// <summary>
        /// One size of a color: size id, display name and stock count. SaveItemToExcel builds the
        /// outer sku code from size.
        /// </summary>
        public class JDSku
        {
            public string size;
            public string sizeName;
            public long onhand;


            public JDSku() { }
            /// <summary>
            /// onhand is a long to match UmSkun.Onhand. The argument is stored as is, and negative
            /// counts are not rejected.
            /// </summary>
            public JDSku(string Size, string SizeName, long Onhand)
            {
                this.size = Size;
                this.sizeName = SizeName;
                this.onhand = Onhand;
            }

        }

        #endregion



        #region 2017.2.14 京东sop独立部署

        /// <summary>
        /// Queries the SOAP ware-id service for wares approved as "selling" in the last 80 days, 20
        /// per page, and runs the sku-id step for each page's ware ids.
        /// </summary>
        private void searchProductID()
        {
            JDProductIDSearch.WareIdSearchServiceImplService wareidserv =
                    new JDProductIDSearch.WareIdSearchServiceImplService();
            Random rundom = new Random();

            //准备 京东sm系统生成的 appKey
            String appkey = SELVONIXSetting.TestAppKey;//App Key ，测试时填写测试App Key
            // A random integer is used as the timestamp. It goes into the signature and into every
            // request, and the same value is reused for all pages.
            String timestamp = rundom.Next().ToString();
            // The signature is the MD5 of appkey + vender id + timestamp + appkey, as computed by
            // SELVONIXAPI.GetMD5. The service checks it against the same fields.
            String sign = SELVONIXAPI.GetMD5(appkey + SELVONIXSetting.TestVenderID.ToString() + timestamp + appkey); //计算签名，服务端会验证签名有效性
            String venderIds = "";//商家ID列表
            String wareIds = "";// 商品ID集合
            String approveStatus = "selling";

            System.DateTime time;
            time = System.DateTime.Now;
            // The approval window runs from now minus 80 days to now, formatted with a 24-hour
            // clock.
            time = time.AddDays(-80);
            String approveStartTime = time.ToString("yyyy-MM-dd HH:mm:ss");
            time = System.DateTime.Now;
            String approveEndTime = time.ToString("yyyy-MM-dd HH:mm:ss");
            String pageNo = "1";
            String pageSize = "20";
            // Empty vender and ware id lists put no filter on those fields. This first call is
            // used only to read wareTotal and the success flag.
            JDProductIDSearch.wareIdInfo result = wareidserv.searchWareIdInfo(sign, timestamp, SELVONIXSetting.TestVenderID,
                    venderIds, wareIds, approveStatus, approveStartTime, approveEndTime, pageNo, pageSize);

            // If the first call fails, nothing is fetched and no error is logged.
            if (result.apiResult.success == true)
            {

                // Page count is wareTotal / 20 + 1. For example, 45 wares gives 3 pages. The loop
                // then fetches pages 1 to i again, each time with the same signature.
                for (int i = result.wareTotal / 20 + 1, j = 1; j <= i; j++)
                {
                    pageNo = j.ToString();
                    result = wareidserv.searchWareIdInfo(sign, timestamp, SELVONIXSetting.TestVenderID,
                    venderIds, wareIds, approveStatus, approveStartTime, approveEndTime, pageNo, pageSize);

                    // Each page's ware id array is passed to SearchSkuIDByWare.
                    SearchSkuIDByWare(result.wareIdList);

                }

            }

        }

        /// <summary>
        /// Queries ware details for the given ids with the listed fields. The result is not read.
        /// </summary>
        private void searchProductInfo(string[] wareIDList)
        {
            JDProductInfoSearch.WareInfoSearchServiceImplService wareinfosearchserv = new JDProductInfoSearch.WareInfoSearchServiceImplService();
            Random rundom = new Random();

            //准备 京东sm系统生成的 appKey
            String appkey = SELVONIXSetting.TestAppKey;//App Key ，测试时填写测试App Key
            String timestamp = rundom.Next().ToString();
            String sign = SELVONIXAPI.GetMD5(appkey + SELVONIXSetting.TestVenderID.ToString() + timestamp + appkey); //计算签名，服务端会验证签名有效性

            // The fields are sent as one comma-separated string.
            String fields = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime";

            JDProductInfoSearch.wareInfo result =
                wareinfosearchserv.searchWareInfo(sign, timestamp, SELVONIXSetting.TestVenderID, wareIDList, fields);
        }

        /// <summary>
        /// 货号搜索skuid
        /// </summary>
        /// <param name="skuIDList"></param>
        private void SearchSkuIDBySku(string[] skuIDList)
        {
            // Asks the SOAP sku service for details using query type JD_SKU, so the ids given are
            // sku ids. The result is not used.
            JDSkuInfoSearch.SkuInfoSearchServiceImplService skuinfosearchserv =
                   new JDSkuInfoSearch.SkuInfoSearchServiceImplService();//由sku查询sku信息
            Random rundom = new Random();

            //准备 京东sm系统生成的 appKey
            String appkey = SELVONIXSetting.TestAppKey;//App Key ，测试时填写测试App Key
            String timestamp = rundom.Next().ToString();
            String sign = SELVONIXAPI.GetMD5(appkey + SELVONIXSetting.TestVenderID.ToString() + timestamp + appkey); //计算签名，服务端会验证签名有效性
            //京东有两套返回格式，一套是由商品编号查询，一套是由sku查询
            String queryType = "JD_SKU";
            String fields = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime";

            JDSkuInfoSearch.skuInfoDetail result = skuinfosearchserv.searchSkuInfo(sign,
                    timestamp, SELVONIXSetting.TestVenderID, queryType, skuIDList, fields);
        }

        /// <summary>
        /// Asks for the skus of the given wares (query type JD_WARE) and writes an outer sku id
        /// back to each one through updateJDOutID.
        /// </summary>
        private void SearchSkuIDByWare(string[] wareIDList)
        {
            JDSkuInfoSearch.SkuInfoSearchServiceImplService skuinfosearchserv =
                 new JDSkuInfoSearch.SkuInfoSearchServiceImplService();//由sku查询sku信息
            Random rundom = new Random();

            //准备 京东sm系统生成的 appKey
            String appkey = SELVONIXSetting.TestAppKey;//App Key ，测试时填写测试App Key
            String timestamp = rundom.Next().ToString();
            String sign = SELVONIXAPI.GetMD5(appkey + SELVONIXSetting.TestVenderID.ToString() + timestamp + appkey); //计算签名，服务端会验证签名有效性
            //京东有两套返回格式，一套是由商品编号查询，一套是由sku查询
            String queryType = "JD_WARE";
            // Fields for the sku-level query, different from the ware-level field list above.
            String fields = "skuId,outerSkuId,wareId,skuStocks,jdSkuPrice,createdTime,modifiedTime,skuName";

            JDSkuInfoSearch.skuInfoDetail result = skuinfosearchserv.searchSkuInfo(sign,
                    timestamp, SELVONIXSetting.TestVenderID, queryType, wareIDList, fields);


            // When success is false, the ware ids are dropped without logging.
            if (result.apiResult.success == true)
            {
                foreach (JDSkuInfoSearch.skuInfo skia in result.skuInfoList)
                {
                    // Every sku returned gets the same fixed outer id argument.
                    updateJDOutID(skia.skuId, "123456");
                }
            }



        }



        /// <summary>
        /// Signs and sends a single-field update that sets outerSkuId on one marketplace sku. The
        /// returned apiResult is not checked.
        /// </summary>
        private void updateJDOutID(string jdID, string skunID)
        {
            JDSkuInfoUpdate.SkuInfoUpdateServiceImplService skuinfoupdateser =
                 new JDSkuInfoUpdate.SkuInfoUpdateServiceImplService();//更新备案号
            Random rundom = new Random();

            //准备 京东sm系统生成的 appKey
            String appkey = SELVONIXSetting.TestAppKey;//App Key ，测试时填写测试App Key
            String timestamp = rundom.Next().ToString();
            String sign = SELVONIXAPI.GetMD5(appkey + SELVONIXSetting.TestVenderID.ToString() + timestamp + appkey); //计算签名，服务端会验证签名有效性
            // Only the field named here is changed by the update, and its new value is skunID.
            String updateFields = "outerSkuId";

            JDSkuInfoUpdate.apiResult result = skuinfoupdateser.updateSkuInfo(sign,
                    timestamp, SELVONIXSetting.TestVenderID, jdID, updateFields, skunID);
        }



        /// <summary>
        /// Pushes stock for every style of the mall, one after another. Each style's errors are
        /// caught inside UpdateOnhandbyStyle, so one failing style does not stop the rest.
        /// </summary>
        private void updateonhandAll()
        {
            List<string> style = new List<string>();
            style = UMProductBLL.Instance.GetStyleArr(SELVONIXSetting.UNION_MALL_ID);
            if (style.Count > 0)
            {
                foreach (string sty in style)
                {
                    UpdateOnhandbyStyle(sty);
                }
            }
        }

        /// <summary>
        /// Adds the current Windows user name and machine name to an HTML mail body, separated by
        /// &lt;/br&gt; breaks.
        /// </summary>
        private string operatorInfo()
        {
            return "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName;
        }

        /// <summary>
        /// Sends a mail to the JINGDONG mail role's F, T and C lists with the given subject and
        /// HTML body.
        /// </summary>
        private void sendErrorMail(string subject, string body)
        {
            SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"),
                                      Tools.Instance.GetEmailRole("JINGDONG", "T"),
                                      Tools.Instance.GetEmailRole("JINGDONG", "C"),
                                      subject,
                                      body);
        }

        /// <summary>
        /// 调用接口，后端服务不可用或返回不正确时重试，最多10次
        /// </summary>
        private string invokeWithRetry(SELVONIXAPI jdsopAPI, string url, string responseKey)
        {
            // Calls the API up to 10 times until the reply is non-empty, has no
            // service-unavailable text and contains responseKey. The last reply is returned
            // whether or not it passed, and it may be empty.
            string result = string.Empty;
            bool success = false;
            int tries = 0;
            // Stops at the first acceptable reply. For example, two empty replies and then a good
            // one make three calls.
            while (!success && tries < 10)
            {
                try
                {
                    jdsopAPI.invokeApi(url, ref result, true);
                    // An empty reply, the service-unavailable message, or a reply missing the
                    // expected key, such as an error_response, all count as failed tries. Such
                    // retries run again at once with no pause.
                    if (result.Length == 0 || result.Contains("平台连接后端服务不可用") || !result.Contains(responseKey))
                        tries++;
                    else
                        success = true;
                }
                catch
                {
                    // The one-second pause happens only when invokeApi throws. A bad reply is
                    // retried without waiting.
                    Thread.Sleep(1000);
                    success = false;
                    tries++;
                }
            }
            // After 10 failed tries the caller gets the last reply and must handle an empty or
            // error reply itself.
            return result;
        }

        /// <summary>
        /// 按京东返回的sku回写编号并更新库存：第一个上架中的sku取实际库存，其余置0
        /// </summary>
        /// <returns>上架中的skuId</returns>
        private string saveSearchedSkus(JArray items, DataRow dr)
        {
            // Stays empty if no returned sku has status "1", and then every sku is set to 0 stock.
            string activeSkuId = string.Empty;
            //是否已打上标签
            bool ishavelabel = false;
            // Only the first sku with status "1" is treated as the live listing. Every other
            // match, including later on-sale ones, is pushed 0 stock and flagged "1". For example,
            // [A status 2, B status 1, C status 1] gives B the real count and returns B.
            foreach (JToken item in items)
            {
                string skuId = Tools.Instance.Analysis(item["skuId"].ToString());
                // The remote status "1" maps to the local flag "0", the same inversion that
                // AutoDownloadSku uses.
                if (!ishavelabel && Tools.Instance.Analysis(item["status"].ToString()) == "1")//上架状态
                {
                    // rstamp must be a valid Guid string. new Guid throws a FormatException
                    // otherwise, and the exception goes up to the caller's catch.
                    APIupdateInvy(skuId, dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                    UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(item["wareId"].ToString()), dr["skun"].ToString().Trim(),
                        skuId, "0");
                    ishavelabel = true;
                    activeSkuId = skuId;
                }
                else
                {
                    // Zeroing the extra listings keeps the stock from being offered more than once
                    // for the same local sku.
                    APIupdateInvy(skuId, "0", dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                    UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(item["wareId"].ToString()), dr["skun"].ToString().Trim(),
                        skuId, "1");
                }
            }
            // The caller compares this id with its saved mall ids to decide which ones to zero.
            return activeSkuId;
        }

        /// <summary>
        /// 按外部编号到京东查找sku，回写编号并更新库存
        /// </summary>
        /// <returns>上架中的skuId</returns>
        private string searchAndSaveSkuByOuterId(DataRow dr)
        {
            // Searches skus by the local sku code as outId, retrying through invokeWithRetry, and
            // on a hit hands the matches to saveSearchedSkus.
            string activeSkuId = string.Empty;
            string sopsku = "jingdong.sku.read.searchSkuList";
            // The sku code is put into the JSON string as is, with no escaping.
            string skusku = "{\"outId\":\"" + dr["skun"].ToString() + "\"}";

            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
            string skuCon = jdsopAPI.GetUrlApi2(sopsku, skusku);
            // The expected response key makes invokeWithRetry retry error replies too. If all
            // tries fail, the final error reply reaches the check below.
            string skuresult = invokeWithRetry(jdsopAPI, skuCon, "jingdong_sku_read_searchSkuList_responce");

            // An empty reply after all retries takes the error branch. Parsing it there throws,
            // and the caller catches the exception.
            if (!skuresult.Contains("error_response"))
            {
                JObject skuResultJs = (JObject)JObject.Parse(skuresult)["jingdong_sku_read_searchSkuList_responce"];
                if (Tools.Instance.Analysis(skuResultJs["code"].ToString()) == "0")
                {
                    // totalItem "0" means no sku has this outer id. That is only logged, without
                    // the "F" flag and without a mail.
                    if (skuResultJs["page"]["totalItem"].ToString() != "0")
                    {
                        activeSkuId = saveSearchedSkus((JArray)skuResultJs["page"]["data"], dr);
                    }
                    else
                    {
                        Log("京东上没有找到该sku，请求参数：" + skusku + "。返回结果：" + skuresult);
                    }
                }
            }
            else
            {
                // The error's zh_desc is logged with flag "F" and mailed together with the
                // operator details.
                JObject skujson = (JObject)JObject.Parse(skuresult)["error_response"];
                string zhDesc = Tools.Instance.Analysis(skujson["zh_desc"].ToString());
                Log(dr["skun"].ToString().Trim() + "提取SKU:" + zhDesc, "F");
                sendErrorMail("SELVONIX更新库存失败API出错",
                    dr["skun"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + zhDesc + operatorInfo());
            }
            return activeSkuId;
        }

        /// <summary>
        /// 按款式更新京东库存
        /// </summary>
        private void UpdateOnhandbyStyle(string style)
        {
            // For each sku row of the style, stock is pushed to every saved marketplace id. If the
            // row has no saved ids, the ids are first found by outer-id search and saved.
            try
            {
                Debug.Print("更新库存:" + style);
                // UpLoadItem with "N" and 2 returns the style's sku rows. Each row has skun,
                // onhand and rstamp, and skunid is used in the error path.
                DataTable dt = UMProductBLL.Instance.UpLoadItem(SELVONIXSetting.UNION_MALL_ID, style, "N", 2);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Each saved mall-id row for this sku gets the full local count.
                            // Unlike UpdateOnhandBySku, this path does not zero any of them.
                            DataTable mallIds = UMProductBLL.Instance.GetMallIDDT(SELVONIXSetting.UNION_MALL_ID, dr["skun"].ToString());
                            if (mallIds.Rows.Count > 0)
                            {
                                foreach (DataRow mallRow in mallIds.Rows)
                                {
                                    // Each saved id gets its own stock call, and each call may
                                    // retry up to 10 times.
                                    APIupdateInvy(mallRow["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                }
                            }
                            else
                            {
                                // This search calls invokeApi once with no retry, unlike
                                // searchAndSaveSkuByOuterId.
                                string sopsku = "jingdong.sku.read.searchSkuList";
                                string skusku = "{\"outId\":\"" + dr["skun"].ToString() + "\"}";

                                SELVONIXAPI jdsopAPI = new SELVONIXAPI();
                                string skuCon = jdsopAPI.GetUrlApi2(sopsku, skusku);
                                string skuresult = string.Empty;
                                jdsopAPI.invokeApi(skuCon, ref skuresult, true);

                                // An empty reply passes this check, and the parse below then
                                // throws into the per-row catch.
                                if (!skuresult.Contains("error_response"))
                                {
                                    JObject skuResultJs = (JObject)JObject.Parse(skuresult)["jingdong_sku_read_searchSkuList_responce"];
                                    if (Tools.Instance.Analysis(skuResultJs["code"].ToString()) == "0")
                                    {
                                        if (skuResultJs["page"]["totalItem"].ToString() != "0")
                                        {
                                            saveSearchedSkus((JArray)skuResultJs["page"]["data"], dr);
                                        }
                                        else
                                        {
                                            Log("京东上没有找到该sku，请求参数：" + skusku + "。返回结果：" + skuresult);
                                        }
                                    }
                                }
                                else
                                {
                                    JObject skujson = (JObject)JObject.Parse(skuresult)["error_response"];
                                    // This branch reads the skunid column for its log and mail,
                                    // while the other paths use skun.
                                    Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(skujson["zh_desc"].ToString()), "F");

                                    String strBody = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU：</br>错误信息：" + Tools.Instance.Analysis(skujson["zh_desc"].ToString());
                                    strBody = strBody + operatorInfo();
                                    sendErrorMail("JDSOP更新库存失败API出错", strBody);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one sku row is logged and mailed, and the loop moves on
                            // to the next row.
                            Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.Message, "F");
                            String strBody = dr["skun"].ToString().Trim() + "更新库存失败,提取京东ID出错：</br>错误信息：" + ex.Message.ToString();
                            strBody = strBody + operatorInfo();
                            sendErrorMail("JDSOP更新库存失败API出错", strBody);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors outside the row loop reach here, such as a failing UpLoadItem. They
                // are mailed but not logged.
                String strBody = style + "更新库存失败：</br>错误信息：" + ex.Message.ToString();
                strBody = strBody + operatorInfo();
                sendErrorMail("JDSOP更新库存失败API出错", strBody);
            }
        }

        /// <summary>
        /// 按sku更新京东库存
        /// </summary>
        private void UpdateOnhandBySku(string skun)
        {
            try
            {
                // Loads the rows of the whole style, using the first 11 characters of the sku
                // code, and then looks for the row matching the full code.
                DataTable dt = UMProductBLL.Instance.UpLoadItem(SELVONIXSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Contains is a substring test, so the first row whose code includes
                            // the given value is the one processed.
                            if (dr["skun"].ToString().Contains(skun))
                            {
                                DataTable mallIds = UMProductBLL.Instance.GetMallIDDT(SELVONIXSetting.UNION_MALL_ID, dr["skun"].ToString());
                                if (mallIds.Rows.Count > 0)
                                {
                                    // Saved mall rows with a non-empty ukusty (ware id) count as
                                    // the live listing. Rows with an empty ware id are the
                                    // alternates.
                                    DataRow[] onSaleRows = mallIds.Select("ukusty <> ''");
                                    // With exactly one live row, the saved data is used without
                                    // calling the search API. Zero or several live rows fall
                                    // through to the search below.
                                    if (onSaleRows.Length == 1)
                                    {
                                        DataRow onSale = onSaleRows[0];
                                        APIupdateInvy(onSale["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                        UMProductBLL.Instance.GetSku(SELVONIXSetting.UNION_MALL_ID, dr["skun"].ToString(), onSale["ukusku"].ToString(), "0", onSale["ukusty"].ToString());

                                        // Each alternate row gets 0 stock and is re-saved with
                                        // flag "1" under the live row's ware id.
                                        DataRow[] otherRows = mallIds.Select("ukusty = ''");
                                        foreach (DataRow other in otherRows)
                                        {
                                            // Guid.Empty is passed as the stamp, so these zero
                                            // pushes are logged without a real timestamp.
                                            APIupdateInvy(other["ukusku"].ToString(), "0", dr["skun"].ToString(), Guid.Empty);
                                            UMProductBLL.Instance.GetSku(SELVONIXSetting.UNION_MALL_ID, other["ukgsku"].ToString(), other["ukusku"].ToString(), "1", onSale["ukusty"].ToString());
                                        }
                                    }
                                    else
                                    {
                                        // When it is unclear which saved id is live, the outer-id
                                        // search runs again for each saved row. Any pass that
                                        // finds an on-sale sku replaces activeSkuId, so the last
                                        // non-empty result is used.
                                        string activeSkuId = string.Empty;
                                        foreach (DataRow mallRow in mallIds.Rows)
                                        {
                                            // Each search also pushes stock and saves ids through
                                            // saveSearchedSkus.
                                            string found = searchAndSaveSkuByOuterId(dr);
                                            if (found != string.Empty)
                                            {
                                                activeSkuId = found;
                                            }
                                        }
                                        // Every saved id other than the one the search marked live
                                        // is set to 0. If no search found an on-sale sku,
                                        // activeSkuId is empty and every saved id is zeroed.
                                        foreach (DataRow mallRow in mallIds.Rows)
                                        {
                                            if (mallRow["ukusku"].ToString() != activeSkuId)
                                            {
                                                APIupdateInvy(mallRow["ukusku"].ToString(), "0", dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no saved ids, the outer-id search alone decides which
                                    // sku gets the stock.
                                    searchAndSaveSkuByOuterId(dr);
                                }
                                // Leaves the row loop after the first matching row, so only one
                                // sku is updated per call.
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.ToString(), "F");
                            String strBody = dr["skun"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + ex.ToString();
                            strBody = strBody + operatorInfo();
                            sendErrorMail("SELVONIX更新库存失败API出错", strBody);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the row loop, such as a sku code shorter than 11 characters
                // making Substring throw, are mailed and logged here.
                sendErrorMail("JDBSX更新库存失败", "更新款式：" + skun + ". \r\n 错误信息：" + ex.ToString() + operatorInfo());
                Log("JDBSX更新库存失败.更新款式：" + skun + ". \r\n 错误信息：" + ex.ToString(), "F");
            }
        }

        /// <summary>
        /// 按sku补充更新京东库存
        /// </summary>
        private void UpdateOnhandBySkuAdd(string skun)
        {
            // Works like UpdateOnhandBySku but uses the UpLoadItemAdd rows and APIupdateInvyAdd.
            // It has no outer try, so an exception from the query or from Substring goes to the
            // caller. Nothing in this class calls it.
            DataTable dt = UMProductBLL.Instance.UpLoadItemAdd(SELVONIXSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        // Unlike UpdateOnhandBySku there is no break, so every row whose code
                        // contains the argument is processed.
                        if (dr["skun"].ToString().Contains(skun))
                        {
                            DataTable mallIds = UMProductBLL.Instance.GetMallIDDT(SELVONIXSetting.UNION_MALL_ID, dr["skun"].ToString());
                            if (mallIds.Rows.Count > 0)
                            {
                                foreach (DataRow mallRow in mallIds.Rows)
                                {
                                    // Each saved id gets the full count. APIupdateInvyAdd also
                                    // marks the sku's add state when the update succeeds.
                                    APIupdateInvyAdd(mallRow["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                }
                            }
                            else
                            {
                                // Looks up a single sku by outer_id with the older custom-get
                                // method. Its reply is wrapped in sku_custom_get_response.
                                string method = "360buy.sku.custom.get";
                                string fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                string param = "{\"fields\":\"" + fields + "\",\"outer_id\":\"" + dr["skun"].ToString() + "\"}";

                                SELVONIXAPI jdsopAPI = new SELVONIXAPI();
                                string url = jdsopAPI.GetUrlApi2(method, param);
                                string result = string.Empty;
                                jdsopAPI.invokeApi(url, ref result, true);

                                if (!result.Contains("error_response"))
                                {
                                    JObject json = (JObject)JObject.Parse(result)["sku_custom_get_response"];
                                    if (Tools.Instance.Analysis(json["code"].ToString()) == "0")
                                    {
                                        // Skips the push when the sku node is empty. When it is
                                        // present, its sku_id gets the stock and the ids are saved
                                        // without an on-sale flag.
                                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis(json["sku"].ToString())))
                                        {
                                            JObject sku = (JObject)json["sku"];
                                            APIupdateInvyAdd(Tools.Instance.Analysis(sku["sku_id"].ToString()), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                            // This SaveStyleOutID call passes four arguments,
                                            // without the "0"/"1" flag used by the other paths.
                                            UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(sku["ware_id"].ToString()), dr["skun"].ToString().Trim(),
                                                Tools.Instance.Analysis(sku["sku_id"].ToString()));
                                        }
                                    }
                                }
                                else
                                {
                                    // The error reply is logged and mailed by skunid, and no
                                    // operator details are added.
                                    JObject errorJson = (JObject)JObject.Parse(result)["error_response"];
                                    Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(errorJson["zh_desc"].ToString()), "F");
                                    String strBody = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(errorJson["zh_desc"].ToString());
                                    sendErrorMail("JDSOP更新库存失败API出错", strBody);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Per-row failures are only logged here, with no mail.
                        Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.ToString(), "F");
                    }
                }
            }
        }

        /// <summary>
        /// 读取京东sku的库存
        /// </summary>
        private void GetOnhandBySku(string skun)
        {
            // Reads the marketplace stock for a style's skus and stores it locally through
            // SaveInvyJD. The count column of each row is passed along only for error logging.
            DataTable dt = UMProductBLL.Instance.UpLoadItemAdd(SELVONIXSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        // Rows with saved mall ids read stock for each id. Rows without them are
                        // found by outer-id search first.
                        DataTable mallIds = UMProductBLL.Instance.GetMallIDDT(SELVONIXSetting.UNION_MALL_ID, dr["skun"].ToString());
                        if (mallIds.Rows.Count > 0)
                        {
                            foreach (DataRow mallRow in mallIds.Rows)
                            {
                                // When a sku has several saved ids, each read is saved in turn, so
                                // the last id's stock is the one that remains.
                                APIGetInvy(mallRow["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                            }
                        }
                        else
                        {
                            // The single-call search here has no retry, like the one in
                            // UpdateOnhandbyStyle.
                            string sopsku = "jingdong.sku.read.searchSkuList";
                            string skusku = "{\"outId\":\"" + dr["skun"].ToString() + "\"}";

                            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
                            string skuCon = jdsopAPI.GetUrlApi2(sopsku, skusku);
                            string skuresult = string.Empty;
                            jdsopAPI.invokeApi(skuCon, ref skuresult, true);

                            if (!skuresult.Contains("error_response"))
                            {
                                JObject skuResultJs = (JObject)JObject.Parse(skuresult)["jingdong_sku_read_searchSkuList_responce"];
                                if (Tools.Instance.Analysis(skuResultJs["code"].ToString()) == "0")
                                {
                                    if (skuResultJs["page"]["totalItem"].ToString() != "0")
                                    {
                                        JArray items = (JArray)skuResultJs["page"]["data"];
                                        bool ishavelabel = false;
                                        // Applies the same first-on-sale rule as saveSearchedSkus:
                                        // the first status "1" sku is flagged "0" and the rest
                                        // "1". Here the search has no retry.
                                        foreach (JToken item in items)
                                        {
                                            string skuId = Tools.Instance.Analysis(item["skuId"].ToString());
                                            // The ids are saved before the stock read, so the flag
                                            // is stored even if APIGetInvy throws.
                                            if (!ishavelabel && Tools.Instance.Analysis(item["status"].ToString()) == "1")//上架状态
                                            {
                                                UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(item["wareId"].ToString()), dr["skun"].ToString().Trim(),
                                                    skuId, "0");
                                                // Only the live sku's stock is read. Alternates get
                                                // their flag saved but no stock read.
                                                APIGetInvy(skuId, dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                                ishavelabel = true;
                                            }
                                            else
                                            {
                                                // Every non-live match is stored with flag "1".
                                                UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(item["wareId"].ToString()), dr["skun"].ToString().Trim(),
                                                    skuId, "1");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Log("京东上没有找到该sku，请求参数：" + skusku + "。返回结果：" + skuresult);
                                    }
                                }
                            }
                            else
                            {
                                JObject skujson = (JObject)JObject.Parse(skuresult)["error_response"];
                                Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(skujson["zh_desc"].ToString()), "F");
                                String strBody = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(skujson["zh_desc"].ToString());
                                sendErrorMail("JDSOP更新库存失败API出错", strBody);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.ToString(), "F");
                    }
                }
            }
        }

        /// <summary>
        /// 提交京东sku库存
        /// </summary>
        private void APIupdateInvy(string mallid, string onhand, string skunid, Guid stamp)
        {
            // A sku with no marketplace id is skipped without a log, so an empty ukusku row is
            // skipped the same way.
            if (string.IsNullOrEmpty(mallid))
            {
                return;
            }

            // Sends the stock count for one marketplace sku with storeId fixed at "0", retrying
            // through invokeWithRetry, and records the outcome in both local stock and the stock
            // log.
            string method = "jingdong.stock.write.updateSkuStock";
            // The count is sent as a JSON string exactly as read from the row. For example, onhand
            // "5" gives "stockNum":"5".
            string param = "{\"skuId\":\"" + mallid + "\",\"stockNum\":\"" + onhand + "\",\"storeId\":\"0\"}";
            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
            string url = jdsopAPI.GetUrlApi2(method, param);
            // If every try fails, result may be empty or an error reply, and both are handled in
            // the else branch below.
            string result = invokeWithRetry(jdsopAPI, url, "jingdong_stock_write_updateSkuStock_responce");

            // Only a non-empty reply without error_response is parsed as a stock response.
            // Everything else goes to the error branch.
            if (!result.Contains("error_response") && result != "")
            {
                try
                {
                    JObject json = (JObject)JObject.Parse(result)["jingdong_stock_write_updateSkuStock_responce"];
                    string code = Tools.Instance.Analysis(json["code"].ToString());
                    // Code "0" means the count was accepted. The local stock and a "Y" log entry
                    // are then written, both using int.Parse(onhand).
                    if (code == "0")
                    {
                        Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand + " 时间戳:" + stamp.ToString());
                        // onhand must parse as an int. A value such as "5.0" makes int.Parse
                        // throw, and the catch below mails it as an update failure even though the
                        // remote call succeeded.
                        UMProductBLL.Instance.SaveItemInvy(SELVONIXSetting.UNION_MALL_ID, skunid, int.Parse(onhand));
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(SELVONIXSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "Y", "");
                    }
                    else
                    {
                        Log(skunid + "更新库存失败 " + code, "F 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(SELVONIXSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "F", "更新库存失败 " + code);
                        // Failures whose zh_desc says the sku belongs to another seller are logged
                        // but not mailed.
                        if (!Tools.Instance.Analysis(json["zh_desc"].ToString().Trim()).Contains("不属于这个商家"))
                        {
                            String strBody = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + code;
                            strBody = strBody + operatorInfo();
                            sendErrorMail("JDSOP更新库存失败API出错", strBody);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(skunid + "更新库存失败: " + result + "|" + ex.ToString(), "F");
                    String strBody = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + ex.ToString();
                    strBody = strBody + operatorInfo();
                    sendErrorMail("SELVONIX更新库存失败API出错", strBody);
                }
            }
            else
            {
                try
                {
                    // A reply mentioning that the sku does not exist is dropped with no log, mail
                    // or stock-log entry. An empty reply goes on and makes JObject.Parse throw
                    // into the catch.
                    if (!result.Contains("SKU不存在"))
                    {
                        JObject errorJson = (JObject)JObject.Parse(result)["error_response"];
                        string zhDesc = Tools.Instance.Analysis(errorJson["zh_desc"].ToString());
                        string zhDescTrim = Tools.Instance.Analysis(errorJson["zh_desc"].ToString().Trim());
                        Log(skunid + "更新库存失败 " + zhDesc + "。时间戳:" + stamp.ToString(), "F");
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(SELVONIXSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "F", "更新库存失败 " + zhDesc);
                        // Replies about another seller's sku or an already deleted sku are logged
                        // and recorded, but no mail is sent.
                        if (!zhDescTrim.Contains("不属于这个商家") && !zhDescTrim.Contains("已经删除"))
                        {
                            String strBody = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + zhDesc;
                            strBody = strBody + operatorInfo();
                            sendErrorMail("SELVONIX更新库存失败API出错", strBody);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(skunid + "更新库存失败: " + result + "|" + ex.ToString(), "F");
                    String strBody = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + ex.ToString();
                    strBody = strBody + operatorInfo();
                    sendErrorMail("SELVONIX更新库存失败API出错", strBody);
                }
            }
        }

        /// <summary>
        /// 补充提交京东sku库存
        /// </summary>
        private void APIupdateInvyAdd(string mallid, string onhand, string skunid, Guid stamp)
        {
            // Same stock push as APIupdateInvy but with one call and no retry. A successful update
            // also calls updatejdAddState for the sku.
            if (string.IsNullOrEmpty(mallid))
            {
                return;
            }

            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
            string method = "jingdong.stock.write.updateSkuStock";
            string param = "{\"skuId\":\"" + mallid + "\",\"stockNum\":\"" + onhand + "\",\"storeId\":\"0\"}";
            string url = jdsopAPI.GetUrlApi2(method, param);
            string result = string.Empty;
            // An empty reply passes the error_response check below and then fails in parsing, so
            // the exception goes up to the caller.
            jdsopAPI.invokeApi(url, ref result, true);

            if (!result.Contains("error_response"))
            {
                JObject json = (JObject)JObject.Parse(result)["jingdong_stock_write_updateSkuStock_responce"];
                string code = Tools.Instance.Analysis(json["code"].ToString());
                if (code == "0")
                {
                    Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand + " 时间戳:" + stamp.ToString());
                    UMProductBLL.Instance.SaveItemInvy(SELVONIXSetting.UNION_MALL_ID, skunid, int.Parse(onhand));
                    UMProductBLL.Instance.SaveInvyLog(int.Parse(SELVONIXSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "Y", "");
                    // The add state is set only after the remote update and both local saves have
                    // succeeded.
                    UMProductBLL.Instance.updatejdAddState(skunid);
                }
                else
                {
                    Log(skunid + "更新库存失败 " + code, "F 时间戳:" + stamp.ToString());
                    UMProductBLL.Instance.SaveInvyLog(int.Parse(SELVONIXSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "F", "更新库存失败 " + code);
                    if (!Tools.Instance.Analysis(json["zh_desc"].ToString().Trim()).Contains("不属于这个商家"))
                    {
                        String strBody = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + code;
                        sendErrorMail("JDSOP更新库存失败API出错", strBody);
                    }
                }
            }
        }

        /// <summary>
        /// 读取京东sku库存并保存
        /// </summary>
        private void APIGetInvy(string mallid, string onhand, string skunid, Guid stamp)
        {
            // Skips a missing id without a call or a log.
            if (string.IsNullOrEmpty(mallid))
            {
                return;
            }

            // Reads the skuId and stockNum fields for a single marketplace sku.
            string method = "jingdong.stock.read.findSkuStock";
            string param = "{\"skuId\":\"" + mallid + "\",\"field\":\"skuId,stockNum\"}";
            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
            string url = jdsopAPI.GetUrlApi2(method, param);
            string result = string.Empty;
            jdsopAPI.invokeApi(url, ref result, true);

            if (!result.Contains("error_response"))
            {
                JObject json = (JObject)JObject.Parse(result)["jingdong_stock_read_findSkuStock_responce"];
                // Takes the first entry of skuStocks. An empty array makes the index throw up to
                // the caller.
                JObject stock = (JObject)json["skuStocks"][0];
                string stockNum = stock["stockNum"].ToString();
                // Stores the marketplace count as returned, without parsing it into a number.
                UMProductBLL.Instance.SaveInvyJD(skunid, stockNum);
            }
            else
            {
                JObject errorJson = (JObject)JObject.Parse(result)["error_response"];
                string zhDesc = Tools.Instance.Analysis(errorJson["zh_desc"].ToString());
                string zhDescTrim = Tools.Instance.Analysis(errorJson["zh_desc"].ToString().Trim());
                Log(skunid + "更新库存失败 " + zhDesc, "F 时间戳:" + stamp.ToString());
                // The stock log records the local count passed in, not a remote value, tagged "F".
                // The same two reasons as in APIupdateInvy suppress the mail.
                UMProductBLL.Instance.SaveInvyLog(int.Parse(SELVONIXSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "F", "更新库存失败 " + zhDesc);
                if (!zhDescTrim.Contains("不属于这个商家") && !zhDescTrim.Contains("已经删除"))
                {
                    String strBody = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + zhDesc;
                    sendErrorMail("JDSOP更新库存失败API出错", strBody);
                }
            }
        }

        //找到对这个style中 找到上传中的编号
        public void saveJDIDByStyle(string styleid)
        {
            // For each sku returned by GetYouLeItem, searches the marketplace by outer id and
            // saves every match with an on-sale flag. No stock is pushed.
            DataTable dt = UMProductBLL.Instance.GetYouLeItem(SELVONIXSetting.UNION_MALL_ID, styleid);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Each row gets its own client and a single search call with no retry.
                            string sopsku = "jingdong.sku.read.searchSkuList";
                            string skusku = "{\"outId\":\"" + dr["skun"].ToString() + "\"}";

                            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
                            string skuCon = jdsopAPI.GetUrlApi2(sopsku, skusku);
                            string skuresult = string.Empty;
                            jdsopAPI.invokeApi(skuCon, ref skuresult, true);

                            if (!skuresult.Contains("error_response"))
                            {
                                JObject skutestResultJs = (JObject)JObject.Parse(skuresult)["jingdong_sku_read_searchSkuList_responce"];

                                if (Tools.Instance.Analysis(skutestResultJs["code"].ToString()) == "0") //找到
                                {
                                    if (skutestResultJs["page"]["totalItem"].ToString() != "0")//找到k
                                    {
                                        JArray items = (JArray)skutestResultJs["page"]["data"];
                                        //是否已打上标签
                                        bool ishavelabel = false;
                                        // Applies the first-on-sale rule: only the first status
                                        // "1" sku gets flag "0", and every match before or after
                                        // it gets "1". For example, [A status 2, B status 1, C
                                        // status 1] saves A "1", B "0", C "1".
                                        foreach (JObject item in items)
                                        {
                                            // Once a live sku has been flagged, every later item
                                            // goes straight to the "1" branch below.
                                            if (!ishavelabel)
                                            {
                                                if (Tools.Instance.Analysis(item["status"].ToString()) == "1")//上架状态
                                                {
                                                    UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(item["wareId"].ToString()), dr["skun"].ToString().Trim(),
                                                        Tools.Instance.Analysis(item["skuId"].ToString()), "0");
                                                    ishavelabel = true;
                                                }
                                                else
                                                {
                                                    UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(item["wareId"].ToString()), dr["skun"].ToString().Trim(),
                                                        Tools.Instance.Analysis(item["skuId"].ToString()), "1");
                                                }
                                            }
                                            else
                                            {
                                                // Later matches, even on-sale ones, are saved as not
                                                // live.
                                                UMProductBLL.Instance.SaveStyleOutID(SELVONIXSetting.UNION_MALL_ID, Tools.Instance.Analysis(item["wareId"].ToString()), dr["skun"].ToString().Trim(),
                                                    Tools.Instance.Analysis(item["skuId"].ToString()), "1");
                                            }

                                        }

                                    }
                                    else
                                    {
                                        Log("京东上没有找到该sku，请求参数：" + skusku + "。返回结果：" + skuresult);
                                    }
                                }
                            }
                            else
                            {
                                JObject skujson = (JObject)JObject.Parse(skuresult)["error_response"];

                                Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(skujson["zh_desc"].ToString()), "F");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures are written both to Log and to the mall's own log through
                            // SaveLog, keyed by skunid.
                            Log(dr["skunid"].ToString().Trim() + "提取SKU:" + ex.Message, "F");
                            UMProductBLL.Instance.SaveLog(SELVONIXSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), "提取SKU " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the id download for each style in the mall's style list. Per-sku errors are caught
        /// inside saveJDIDByStyle.
        /// </summary>
        private void saveJDID()
        {
            List<string> style = new List<string>();
            style = UMProductBLL.Instance.GetStyleArr(SELVONIXSetting.UNION_MALL_ID);
            if (style.Count > 0)
            {
                foreach (string sty in style)
                {
                    saveJDIDByStyle(sty);
                }
            }
        }

        /// <summary>
        /// Sends the style's regenerated description to each ware id saved for it. It returns true
        /// only if every update returns code "0", and it keeps going after a failure.
        /// </summary>
        private bool updatehtmldesc(string styleid)
        {
            bool success = true;
            // Takes the first table of the returned DataSet. Each row's ukusty is a ware id, so a
            // style listed under several wares is updated several times.
            DataTable ds = UMProductBLL.Instance.JD_Getwaid(styleid).Tables[0];
            foreach(DataRow m in ds.Rows)
            {

                string wareid = m["ukusty"].ToString().Trim();

                string method = "360buy.ware.update";//描述   更新也的调用这个接口
                MALLHTML.WS w = new MALLHTML.WS();
                // The description is fetched for the style id alone. GetItems fetches it per color
                // with style + color.
                string desc = w.Get360BuyAllHtml(SELVONIXSetting.UNION_MALL_ID_Fater, styleid);

                // Removes line breaks, tabs and '#', and turns double quotes into single quotes.
                // That keeps the HTML a valid JSON string literal, because it is placed between
                // quotes with no other escaping.
                desc = desc.Replace("\r\n", "");
                desc = desc.Replace("\n", "");
                desc = desc.Replace("\t", "");
                desc = desc.Replace("\r", "");
                // Backslashes are not escaped, so a backslash in the HTML would still change the
                // JSON string.
                desc = desc.Replace("\"", "'");
                desc = desc.Replace("#", "");

                // The ware id is written without quotes, so it must be numeric text for the JSON
                // to parse. For example, 123 gives {"ware_id": 123,...}.
                String url1 = "{\"ware_id\": " + wareid + ",\"notes\":\"" + desc + "\"}";

                SELVONIXAPI jdsopAPI = new SELVONIXAPI();
                string url2 = jdsopAPI.GetUrlApi2(method, url1);
                string result = string.Empty;
                jdsopAPI.invokeApi(url2, ref result, true);

                // A reply without ware_update_response gives null, which counts as a failure. An
                // empty or non-JSON reply makes JObject.Parse throw to the caller.
                JObject json1 = (JObject)JObject.Parse(result)["ware_update_response"];

                // A code other than "0" marks the run as failed, but the remaining wares are still
                // sent.
                if (json1 == null || Tools.Instance.Analysis(json1["code"].ToString()) != "0")
                    success = false;
            }
            // false means at least one ware failed, and it does not say which one.
            return success;
        }

        #region 备案常用方法

        /// <summary>
        /// 上传图片 和原来的不一样
        /// </summary>
        /// <param name="tiger15Path"></param>
        /// <returns></returns>
        public string uploadphotoToJD(string tiger15Path)
        {
            // Loads the image from the path and uploads it as Base64 under its own file name. It
            // returns the picture_url node as JSON text when the code is "0" and an empty string
            // otherwise. The loaded image is not disposed.
            Image img = Image.FromFile(tiger15Path, true);
            // The picture name is the text after the last backslash. For a path with no backslash,
            // LastIndexOf returns -1 and the whole string is used.
            string photoName = tiger15Path.Substring(tiger15Path.LastIndexOf("\\") + 1);

            byte[] imgrawdata = ImageToBytes(img);
            // The raw image bytes are turned into Base64 text so they survive the round trip.
            String data = Convert.ToBase64String(imgrawdata);

            // Base64 uses only letters, digits, '+', '/' and '=', so the data can sit inside the
            // JSON string without escaping.
            string method = "jingdong.imgzone.picture.upload";

            SELVONIXAPI jdsopAPI = new SELVONIXAPI();
            // The picture name is not escaped, so a double quote in the file name would break the
            // JSON.
            string url = "{\"picture_name\":\"" + photoName
                + "\",\"image_data\":\"" + data
                + "\"}";
            string url2 = jdsopAPI.GetUrlApi2(method, url);
            string result = string.Empty;
            jdsopAPI.invokeApi(url2, ref result, true);

            // A reply without picture_url gives null, and reading code from it throws a
            // NullReferenceException to the caller.
            JObject uploadPicture = (JObject)JObject.Parse(result)["picture_url"];

            // On success the whole picture_url node is returned as JSON text, not only the address
            // inside it.
            if (Tools.Instance.Analysis(uploadPicture["code"].ToString()) == "0")  //成功
            {
                return uploadPicture.ToString();
            }
            else  //不成功
            {
                return "";
            }
        }
        /// <summary>
        /// Re-encodes the image in its own raw format and returns the bytes. Formats other than
        /// JPEG, PNG, BMP, GIF and Icon write nothing, so an empty array is returned.
        /// </summary>
        public static byte[] ImageToBytes(Image image)
        {
            // RawFormat is the format the image was loaded from. Checking it keeps, for example, a
            // PNG as PNG instead of turning it into JPEG.
            ImageFormat format = image.RawFormat;
            using (MemoryStream ms = new MemoryStream())
            {
                if (format.Equals(ImageFormat.Jpeg))
                {
                    image.Save(ms, ImageFormat.Jpeg);
                }
                else if (format.Equals(ImageFormat.Png))
                {
                    image.Save(ms, ImageFormat.Png);
                }
                else if (format.Equals(ImageFormat.Bmp))
                {
                    image.Save(ms, ImageFormat.Bmp);
                }
                else if (format.Equals(ImageFormat.Gif))
                {
                    image.Save(ms, ImageFormat.Gif);
                }
                else if (format.Equals(ImageFormat.Icon))
                {
                    image.Save(ms, ImageFormat.Icon);
                }

                //Image.Save()会改变MemoryStream的Position，需要重新Seek到Begin 
                byte[] buffer = new byte[ms.Length];
                // The buffer length equals the stream length, so a single Read fills it from the
                // start.
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }


        #endregion

        #endregion
    }
}
