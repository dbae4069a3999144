/*
 * Synchronises a product catalogue with the JD open platform. It builds per-style upload sheets in
 * Excel or as tab-separated files, pushes and reads back stock per SKU, finds and stores JD sku
 * and ware ids, updates ware descriptions and uploads images. Product, price, stock and binding
 * data come from UMProductBLL.Instance. Each REST call goes through a new JDSOPAPI: GetUrlApi2
 * builds the URL from a method name and a JSON body, and invokeApi fills a response string that is
 * then parsed with Newtonsoft JObject. Stock writes start at UpdateOnhand, fan out by style or by
 * single SKU, and reach JD through APIupdateInvy, which records the result and mails on failure.
 * Many interface members throw NotSupportedException.
 */
using System;
using System.IO;
using System.Data;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using UnionMallSync.JDProductIDSearch;
using UnionMallSync.JDProductInfoSearch;
using UnionMallSync.JDSkuInfoSearch;
using UnionMallSync.JDSkuInfoUpdate;
using System.Linq;
using System.Text;
using UnionMallSync.MALLHTML;
using System.Drawing;
using System.Diagnostics;
using DataTable = System.Data.DataTable;

namespace UnionMallSync.JDSOP
{
    /// <summary>
    /// 京东商品类
    /// </summary>
    public class JDSOPProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Does nothing. The parameterless DownloadSku is the overload that fetches and stores JD
        /// ids.
        /// </summary>
        public void DownloadSku(string type) { }
        public string GetHtml(string styleID)
        {
            // Returns the rendered description HTML for the style; see loadHtml for how it is
            // assembled.
            return loadHtml(styleID);
        }

        #region 基础方法
        #region //运费模板上传及绑定方法
        /// <summary>
        /// 上传全场包邮模板
        /// </summary>
        public void FreeShipping()
        {
            // Uploading a whole-mall free-shipping template is not implemented here, so every call
            // throws NotSupportedException.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 上传全场包邮模板
        /// </summary>
        public void FreeShipping(string styleID)
        {
        }
        /// <summary>
        /// 上传运费模板
        /// </summary>
        public void Shipping()
        {
            // Shipping templates are not supported by this class, so every call throws.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 上传运费模板
        /// </summary>
        public void Shipping(string styleID)
        {
            // The per-style shipping overload also throws NotSupportedException.
            throw new NotSupportedException();
        }
        #endregion

        #region //价格更新，订单下载方法
        /// <summary>
        /// 价格上传方法
        /// </summary>
        public void UpdatePrice()
        {
            // Price uploads are not supported for this mall, so the call throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 价格上传方法
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdatePrice(string styleID)
        {
            // The per-style price overload also throws, whatever styleID is passed.
            throw new NotSupportedException();
        }
        #endregion

        #region //库存上传方法
        /// <summary>
        /// 更新库存
        /// </summary>
        public void UpdateOnhand()
        {
            // Full stock sync: updateonhandAll runs UpdateOnhandbyStyle for every style code that
            // GetStyleArr returns for this mall.
            updateonhandAll();
        }
        /// <summary>
        /// 更新库存，指定款号
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateOnhand(string styleID)
        {
            // Dispatches on the argument. "ALL" in any letter case runs the full sync. A value of
            // exactly 15 characters is taken as one SKU code and goes to UpdateOnhandBySku.
            // Anything else is treated as a style code and goes to UpdateOnhandbyStyle. A null
            // argument throws here because ToUpper is called first.
            if (styleID.ToUpper() == "ALL")
                updateonhandAll();
            else if (styleID.Length == 15)
                UpdateOnhandBySku(styleID);
            else
                UpdateOnhandbyStyle(styleID);
        }
        /// <summary>
        /// 更新库存，指定款号
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateOnhandAdd(string styleID)
        {
            // Reads stock back from JD instead of writing it. GetOnhandBySku walks every SKU
            // sharing the first 11 characters of styleID and stores JD's counts through
            // APIGetInvy.
            GetOnhandBySku(styleID);
        }
        #endregion

        /// <summary>
        /// 描述上传方法
        /// </summary>
        public void UpdateDesc()
        {
            // Updating the description for every style at once is not supported, so the call
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 描述上传方法
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateDesc(string styleID)
        {
            // Pushes the regenerated description to every JD ware bound to the style. The success
            // flag that updatehtmldesc returns is not passed on to the caller.
            updatehtmldesc(styleID);
        }
        /// <summary>
        /// 图片上传方法
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateImage(string styleID)
        {
            // Image uploads by style are not supported here. The only image upload in the class is
            // uploadphotoToJD, which takes a file path.
            throw new NotSupportedException();
        }

        #region //商品上传，下载方法
        /// <summary>
        /// 上传
        /// </summary>
        public void UploadProduct()
        {

        }
        /// <summary>
        /// 上传商品方法
        /// </summary>
        /// <param name="styleID">传入All，全量上传</param>
        public void UploadProduct(string styleID)
        {
            // "ALL" in any case exports every pending style through uploadAll. Any other value is
            // treated as one style code and exported to its own .xls workbook.
            if (styleID.ToUpper() == "ALL")
            {
                uploadAll();
            }
            else
            {
                // A full garbage collection runs before and after the export. With Excel interop,
                // this lets the runtime finalise COM wrappers left over from earlier work.
                GC.Collect();
                SaveItemToExcel(styleID);
            }
            GC.Collect();
        }

        public void DownloadSku()
        {
            // Looks up JD sku ids by outer id for every style of this mall and stores them; see
            // saveJDIDByStyle.
            saveJDID();
        }
        #endregion

        #region //类目、属性、图片上传方法
        /// <summary>
        /// Category updates are not supported, so every call throws NotSupportedException.
        /// </summary>
        public void UpdateCategory(string styleID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Property updates are not supported, so every call throws NotSupportedException.
        /// </summary>
        public void UpdateProperties(string styleID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Image URL lookup is not supported by this class.
        /// </summary>
        public string GetImgUrl(string filename, string name)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Per-style item dictionaries are not available here, so callers get
        /// NotSupportedException.
        /// </summary>
        public System.Collections.IDictionary GetStylItem(string styleID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Image updates by property throw NotSupportedException, as does the overload below.
        /// </summary>
        public void UpdateImageByProp(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateImageByProp()
        {
            throw new NotSupportedException();
        }
        #endregion
        private string loadHtml(string styleID)
        {
            // Reads the style's stored description text and its default colour. The static
            // GetHtmlDesc then renders the final HTML for this mall id. Nothing is cached, so
            // every call makes both data-layer reads again.
            string content = UMProductBLL.Instance.GetStyleDesc(styleID);
            string defcolor = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string html = UMProductBLL.GetHtmlDesc(JDSOPSetting.UNION_MALL_ID, styleID, defcolor, content);
            return html;
        }
        #endregion

        #region //商品上传部分
        private void uploadAll()
        {
            // Works in two passes. Styles returned for flag 0 are exported one workbook each
            // through SaveItemToExcel. Rows returned for flag 1, which carry skun and onhand
            // columns, are then written as SKU/stock pairs into a single timestamped file.
            DataTable dt = UMProductBLL.Instance.GetJDUpdateStyle(JDSOPSetting.UNION_MALL_ID, 0);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            // A collection runs before each style's workbook, as in UploadProduct.
                            GC.Collect();
                            SaveItemToExcel(row["styleid"].ToString());
                        }
                        catch (Exception ex)
                        {
                            // If one style fails, the error is logged and the loop moves on to the
                            // next style. The log text is the style id followed directly by the
                            // exception message, with no separator, and is passed with the same
                            // "F" flag that the other failure logs in this class use.
                            Log(row["styleid"].ToString()+ ex.Message, "F");
                        }
                    }
                }
            }


            dt = UMProductBLL.Instance.GetJDUpdateStyle(JDSOPSetting.UNION_MALL_ID, 1);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    // The output folder is the configured JINGDONGItem path with an eight-digit
                    // yyyyMMdd stamp appended directly. No separator is inserted, so the setting
                    // must itself end with one for the date to become a subfolder.
                    string sp = UnionMallSync.Properties.Settings.Default.JINDONGItem;
                    string spFileName = string.Empty;
                    string spStr = string.Empty;
                    sp = sp + System.DateTime.Today.ToString("yyyyMMdd");
                    if (!Directory.Exists(sp))
                    {
                        Directory.CreateDirectory(sp);
                    }



                    // The file name is month, day, 12-hour hour and minute (MMddhhmm). The writer
                    // opens with append false, so an existing file with the same name is replaced.
                    spFileName = sp + "\\" + System.DateTime.Now.ToString("MMddhhmm") + ".CSV";

                    try
                    {
                        StreamWriter sw = null;
                        // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark. The
                        // fields are separated by tabs even though the file ends in .CSV.
                        sw = new StreamWriter(spFileName, false, Encoding.Unicode);

                        spStr = "商品SKU\t库存\t";
                        sw.WriteLine(spStr);
                        foreach (DataRow row in dt.Rows)
                        {
                            spStr = string.Empty;
                            // A '|' follows the SKU code before the tab. SaveItem and UpdateInvy
                            // mark their id columns the same way.
                            spStr = spStr + row["skun"].ToString() + "|\t";
                            spStr = spStr + row["onhand"].ToString() + "\t";
                            if (spStr != string.Empty)
                            {
                                sw.WriteLine(spStr);
                            }

                        }

                        sw.Dispose();
                        sw.Close();
                    }
                    catch
                    {

                    }
                }
            }
        }
        /// <summary>
        /// excel商品
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private List<JDItem> GetItems(string styleID)
        {
            // Builds one JDItem per colour of the style. Title, prices and description are looked
            // up once. Stock rows come from GetStyleWSInvy, filtered by the JingDongInvyFilter app
            // setting, and each SKU's stock is recorded with SaveItemInvy. Every distinct colour
            // then gets its own image path, description HTML and list of sizes with stock.
            List<JDItem> items = new List<JDItem>();
            string name, htmlDesc, ori;


            // Both prices are read under the parent mall id (UNION_MALL_ID_Fater), not this mall's
            // id, and formatted with two decimals. For example, a price of 199 becomes "199.00".
            string curr = UMProductBLL.Instance.GetstylePrice(JDSOPSetting.UNION_MALL_ID_Fater, styleID).ToString("f2");//现价
            ori = UMProductBLL.Instance.GetstyleOriPrice(JDSOPSetting.UNION_MALL_ID_Fater, styleID).ToString("f2");//原价
            // Only the original price loses a trailing ".00": "199.00" becomes "199", while
            // "199.50" is unchanged. With f2 formatting the only '.' is the decimal point, so
            // Replace can only strip the end. Under a culture whose decimal separator is a comma,
            // nothing is removed.
            ori = ori.Replace(".00", "");
            string backorderdate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            // The title is a fixed brand prefix, then the title head, then the style name, then
            // the first eight characters of the style id. All spaces are removed on the next line.
            // A style id shorter than eight characters makes Substring throw.
            name = "Selbevo/" + UMProductBLL.Instance.GetStyleTitleHead(styleID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);//标题
            name = name.Replace(" ", "");
            htmlDesc = UMProductBLL.Instance.GetStyleDesc(styleID);
            // The app setting must exist and hold an integer. A missing key throws on ToString,
            // and non-numeric text throws FormatException. Either case aborts GetItems and the
            // export that called it.
            int filter = int.Parse(System.Configuration.ConfigurationManager.AppSettings["JingDongInvyFilter"].ToString());
            List<UmSkun> skus = UMProductBLL.Instance.GetStyleWSInvy(styleID, JDSOPSetting.UNION_MALL_ID, filter);//sku库存
            List<UmSkun> colrarr = new List<UmSkun>();//颜色
            foreach (UmSkun t0 in skus)
            {
                // Each SKU's stock is saved through SaveItemInvy before any colour is built, so
                // generating an export also records current stock for this mall.
                UMProductBLL.Instance.SaveItemInvy(JDSOPSetting.UNION_MALL_ID, t0.SkunID, (int)t0.Onhand);
            }
            #region 取颜色
            // Collects distinct colours in first-seen order with a linear search over colrarr. For
            // example, SKUs in colours 01, 01, 02, 01 yield [01, 02]. Only the colour id and name
            // are copied into the two-argument UmSkun.
            foreach (UmSkun t0 in skus)
            {
                bool isok = false;
                foreach (UmSkun ts in colrarr)
                {
                    if (ts.ColorID == t0.ColorID)
                    {
                        isok = true;
                        break;
                    }
                }
                if (!isok)
                {
                    colrarr.Add(new UmSkun(t0.ColorID, t0.ColorName));
                }
            }
            #endregion

            foreach (UmSkun sku in colrarr)
            {
                JDItem item = new JDItem();
                // The code is the style id followed by the colour id. For example, style ABC12345
                // with colour 01 gives ABC1234501.
                item.code = styleID + sku.ColorID;
                item.colr = sku.ColorID;
                item.colrName = sku.ColorName;
                item.name = name + sku.ColorName;
                // The main image is the colour's 1000x1000 file on the photo share. If that file
                // does not exist, the _B2C variant is used instead, and whether the fallback
                // exists is not checked.
                item.url = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, sku.ColorID);
                if (!System.IO.File.Exists(item.url))
                {
                    item.url = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_1_1000_1000_B2C.jpg", styleID, sku.ColorID);
                }
                item.ori = ori;
                item.curr = curr;
                WS ws = new WS();
                // A new WS fetches the full description HTML for style plus colour under the
                // parent mall. Line feeds are removed so the description stays inside one cell or
                // one line of the text export.
                item.htmlDesc = ws.Get360BuyAllHtml(JDSOPSetting.UNION_MALL_ID_Fater, styleID + sku.ColorID);
                item.htmlDesc = item.htmlDesc.Replace("\n", "");
                // Gathers this colour's SKUs and skips any SkunID already taken. A stock row
                // repeated for the same SKU therefore adds only one size, and the first
                // occurrence's stock is kept.
                List<UmSkun> sortSku = new List<UmSkun>();
                foreach (UmSkun s in skus)
                {
                    bool isok = false;
                    foreach (UmSkun ss in sortSku)
                    {
                        if (ss.SkunID == s.SkunID)
                        {
                            isok = true;
                            break;
                        }
                    }
                    if (!isok && s.ColorID == item.colr)//sku不存在
                    {
                        sortSku.Add(new UmSkun(s.StyleID, s.SkunID, s.Onhand, s.ColorID, s.SizeID, s.ColorName, s.SizeName, s.Price));
                    }
                }
                foreach (UmSkun s in sortSku)
                {
                    // Sizes are added in the order of the stock rows. Each JDSku keeps the size
                    // id, size name and stock count.
                    item.SkunArr.Add(new JDSku(s.SizeID, s.SizeName, s.Onhand));
                }
                items.Add(item);
            }
            return items;
        }
        /// <summary>
        /// 生成excel
        /// </summary>
        /// <param name="styleID"></param>
        private void SaveItemToExcel(string styleID)
        {
            // Each call starts a new Excel instance, which is quit even when an exception occurs.
            Application ExApp = new Microsoft.Office.Interop.Excel.ApplicationClass();

            if (ExApp == null)
                return;

            Workbook workbookData = null;
            try
            {
            // The workbook is saved as <JINGDONGItem><yyyyMMdd>\<styleID>.xls. With DisplayAlerts
            // turned off below, exporting the same style again on the same day overwrites the
            // earlier file without a prompt.
            string sp = UnionMallSync.Properties.Settings.Default.JINDONGItem;
            string spFileName = string.Empty;
            string spStr = string.Empty;
            sp = sp + System.DateTime.Today.ToString("yyyyMMdd");
            if (!Directory.Exists(sp))
            {
                Directory.CreateDirectory(sp);
            }
            spFileName = sp + "\\" + styleID + ".xls";


            Workbooks workbooks = ExApp.Workbooks;
            workbookData = workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbookData.Worksheets[1];
            // Every cell is formatted as text ("@") before anything is written. Codes with leading
            // zeros and prices like "199.00" then keep their exact characters instead of being
            // converted to numbers.
            worksheet.Cells.NumberFormatLocal = "@";
            ExApp.DisplayAlerts = false;
            // Eighteen header cells follow. Each is bold, centred and grey-filled (ColorIndex 15),
            // with its column auto-fitted. Body rows fill columns 1 to 15 and 17, so columns 16
            // and 18 are left empty under their headers.
            worksheet.Cells[1, 1] = "序号";
            Microsoft.Office.Interop.Excel.Range ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 1];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 2] = "货号";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 2];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 3] = "商品标题";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 3];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 4] = "商品主图";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 4];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 5] = "代码";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 5];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 6] = "京东价格";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 6];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 7] = "价格";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 7];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 8] = "市场价";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 8];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 9] = "进货价";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 9];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 10] = "重量";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 10];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 11] = "包装尺寸";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 11];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 12] = "品牌";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 12];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 13] = "颜色";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 13];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 14] = "尺码";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 14];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 15] = "库存";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 15];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 16] = "商品编码";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 16];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 17] = "外部SKU";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 17];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;

            worksheet.Cells[1, 18] = "类型";
            ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 18];
            ran.Interior.ColorIndex = 15;
            ran.EntireColumn.AutoFit();
            ran.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            ran.Font.Bold = true;
            string styleid = styleID;
            List<JDItem> items = GetItems(styleid);
            // beginRow and endrow bound the block of sheet rows that one colour occupies, so its
            // shared columns can be merged. count is the running SKU index across all colours, and
            // SKU number count is written at sheet row count + 2, below the header.
            int beginRow = 2;//合并开始行数
            int endrow = 0;//合并结束行数
            int count = 0;
            for (int n = 0; n < items.Count; n++)
            {
                for (int i = 0; i < items[n].SkunArr.Count; i++)
                {
                    // Column 1 holds the zero-based colour index n. It is repeated on each size
                    // row of the colour and merged afterwards.
                    worksheet.Cells[count + 2, 1] = n;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 1];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 2] = styleid + items[n].colr;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 2];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 3] = items[n].name;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 3];
                    ran = ranReset(ran);
                    // The image column replaces the photo-share prefix of the path with the public
                    // image host. The sheet therefore carries a web URL, while GetItems checked
                    // the file through the share path.
                    worksheet.Cells[count + 2, 4] = items[n].url.Replace(@"\\photoserver.example", "http://images.example");
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 4];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 5] = items[n].htmlDesc;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 5];
                    ran = ranReset(ran);
                    // Columns 6 and 7 both receive the current price. Column 8 receives the
                    // original price with ".00" already trimmed.
                    worksheet.Cells[count + 2, 6] = items[n].curr;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 6];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 7] = items[n].curr;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 7];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 8] = items[n].ori;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 8];
                    ran = ranReset(ran);
                    // Column 9 is written blank. Columns 10 to 12 get the same fixed weight,
                    // package size and brand text on every row, not values from the style data.
                    worksheet.Cells[count + 2, 9] = "";
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 9];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 10] = "1";
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 10];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 11] = "400-500-300";
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 11];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 12] = "Selbevo/示例";
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 12];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 13] = items[n].colrName;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 13];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 14] = items[n].SkunArr[i].sizeName;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 14];
                    ran = ranReset(ran);
                    worksheet.Cells[count + 2, 15] = items[n].SkunArr[i].onhand;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 15];
                    ran = ranReset(ran);
                    // Column 17 is style id, then colour id, then size id. For example, ABC12345 +
                    // 01 + 03 gives ABC123450103, one code per size row.
                    worksheet.Cells[count + 2, 17] = styleid + items[n].colr + items[n].SkunArr[i].size;
                    ran = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[count + 2, 17];
                    ran = ranReset(ran);
                    count++;
                }
                // Example: if the first colour has 3 sizes, it spans rows 2 to 4 (endrow = 2 + 3 -
                // 1), and the next colour starts at row 5. Colours are taken from the same stock
                // rows as their sizes, so every colour has at least one SKU and endrow is never
                // below beginRow.
                endrow = beginRow + items[n].SkunArr.Count - 1;
                // Columns 1 to 13 are merged vertically over the colour's block. Size, stock and
                // the per-size code stay one cell per row. A one-row block merges a single cell,
                // which leaves it as it is.
                worksheet = rangeMerge(worksheet, beginRow, 1, endrow, 1);
                worksheet = rangeMerge(worksheet, beginRow, 2, endrow, 2);
                worksheet = rangeMerge(worksheet, beginRow, 3, endrow, 3);
                worksheet = rangeMerge(worksheet, beginRow, 4, endrow, 4);
                worksheet = rangeMerge(worksheet, beginRow, 5, endrow, 5);
                worksheet = rangeMerge(worksheet, beginRow, 6, endrow, 6);
                worksheet = rangeMerge(worksheet, beginRow, 7, endrow, 7);
                worksheet = rangeMerge(worksheet, beginRow, 8, endrow, 8);
                worksheet = rangeMerge(worksheet, beginRow, 9, endrow, 9);
                worksheet = rangeMerge(worksheet, beginRow, 10, endrow, 10);
                worksheet = rangeMerge(worksheet, beginRow, 11, endrow, 11);
                worksheet = rangeMerge(worksheet, beginRow, 12, endrow, 12);
                worksheet = rangeMerge(worksheet, beginRow, 13, endrow, 13);
                beginRow = endrow + 1;
            }
            worksheet.SaveAs(spFileName,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing);
            }
            finally
            {
                // workbookData stays null if anything fails before workbooks.Add, so only a
                // workbook that was created gets closed. Passing false closes it without saving
                // again and without a prompt.
                if (workbookData != null)
                    workbookData.Close(false, System.Type.Missing, System.Type.Missing);
                ExApp.Quit();
            }
        }
        /// <summary>
        /// 单元合并  包括了 左右合并和上下合并，但是必须写清楚    ：左上角坐标和右下角坐标
        /// (也可以二者兼容在一个方法里)
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="begincol"></param>
        /// <param name="beginrow"></param>
        /// <param name="endcol"></param>
        /// <param name="endrow"></param>
        /// <returns></returns>
        private Worksheet rangeMerge(Worksheet worksheet, int begincol, int beginrow, int endcol, int endrow)
        {
            // Cells takes row then column. The first and third arguments are therefore the top and
            // bottom rows, and the second and fourth are the left and right columns, whatever the
            // parameter names say. For example, (ws, 2, 1, 4, 1) merges A2:A4. Merge(false) makes
            // the whole range one cell instead of merging each row separately.
            Microsoft.Office.Interop.Excel.Range range = worksheet.get_Range(worksheet.Cells[begincol, beginrow], worksheet.Cells[endcol, endrow]);
            range.Select();
            range.Merge(false);
            return worksheet;
        }

        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            // Runs after each body cell is written. It auto-fits that cell's entire column and
            // centres the cell, then returns the same range so the caller can reassign it.
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            return range;
        }

        #endregion
        /// <summary>
        /// 生成京东格式txt
        /// </summary>
        /// <param name="styleID"></param>
        public void SaveItem(string styleID)
        {
            // Writes the same per-colour data as the Excel export, one line per colour, into
            // <JINGDONGItem><yyyyMMdd>\<styleID>.CSV as UTF-16 tab-separated text. The file is
            // replaced if it already exists. Any exception, including one from GetItems, is caught
            // by the empty catch and leaves no trace.
            GC.Collect();
            string sp = UnionMallSync.Properties.Settings.Default.JINDONGItem;
            string spFileName = string.Empty;
            string spStr = string.Empty;
            sp = sp + DateTime.Today.ToString("yyyyMMdd");
            if (!Directory.Exists(sp))
            {
                Directory.CreateDirectory(sp);
            }
            spFileName = sp + "\\" + styleID + ".CSV";

            try
            {
                StreamWriter sw = null;
                sw = new StreamWriter(spFileName, false, Encoding.Unicode);

                spStr = "款号\t名称\t颜色\t颜色名称\t原价\t现价\t默认产品图\t尺码库存\tHtml描述";
                sw.WriteLine(spStr);
                List<JDItem> items = GetItems(styleID);
                foreach (JDItem item in items)
                {
                    spStr = string.Empty;
                    // The style+colour code and the colour id are each followed by '|' before
                    // their tab, as with the SKU column in uploadAll.
                    spStr = spStr + styleID + item.colr + "|\t";
                    spStr = spStr + item.name + "\t";
                    spStr = spStr + item.colr + "|\t";
                    spStr = spStr + item.colrName + "\t";
                    spStr = spStr + item.ori + "\t";
                    spStr = spStr + item.curr + "\t";
                    spStr = spStr + item.url + "\t";
                    foreach (JDSku sku in item.SkunArr)
                    {
                        // All sizes share one field as name-stock pairs, each ending in ';'. For
                        // example, S with 3, M with 0 and L with 5 give "S-3;M-0;L-5;".
                        spStr = spStr + sku.sizeName + "-" + sku.onhand + ";";
                    }
                    spStr += "\t";
                    // The description field is also followed by a tab, so each data line ends with
                    // an empty field after the nine header columns.
                    spStr = spStr + item.htmlDesc + "\t";

                    if (spStr != string.Empty)
                    {
                        sw.WriteLine(spStr);
                    }

                }

                sw.Dispose();
                sw.Close();
            }
            catch
            {

            }
        }

        /// <summary>
        /// One colour of a style as exported. code and colr identify it; name is the title with the
        /// colour name appended; url is the main image path; ori and curr are the formatted prices;
        /// htmlDesc is the description without line feeds; SkunArr holds the sizes.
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
            /// Starts as an empty list so GetItems can add sizes without a null check.
            /// </summary>
            public List<JDSku> SkunArr = new List<JDSku>();
        }
        /// <summary>
        /// One size within a colour. size is the size id used in the per-size code, sizeName is the
        /// label shown in the export, and onhand is the stock count.
        /// </summary>
        public class JDSku
        {
            public string size;
            public string sizeName;
            public long onhand;
            public JDSku() { }
            public JDSku(string Size, string SizeName, long Onhand)
            {
                size = Size;
                sizeName = SizeName;
                onhand = Onhand;
            }
        }

        #region //更新库存
        /// <summary>
        /// 绑定库存
        /// </summary>
        private void UpdateInvy()
        {
            // Writes GetJDInvyDt rows (style, size name, stock, colour name) into a timestamped
            // UTF-16 tab-separated file in the dated JINGDONGItem folder, with no API call. It
            // uses the same MMddhhmm naming as uploadAll, so a run in the same minute replaces
            // that file. A null or empty table writes nothing.
            DataTable dt = UMProductBLL.Instance.GetJDInvyDt();
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    string sp = UnionMallSync.Properties.Settings.Default.JINDONGItem;
                    string spFileName = string.Empty;
                    string spStr = string.Empty;
                    sp = sp + System.DateTime.Today.ToString("yyyyMMdd");
                    if (!Directory.Exists(sp))
                    {
                        Directory.CreateDirectory(sp);
                    }

                    spFileName = sp + "\\" + System.DateTime.Now.ToString("MMddhhmm") + ".CSV";

                    try
                    {
                        StreamWriter sw = null;
                        sw = new StreamWriter(spFileName, false, Encoding.Unicode);

                        spStr = "商品货号\t尺码名称\t库存\t颜色\t";
                        sw.WriteLine(spStr);
                        foreach (DataRow row in dt.Rows)
                        {
                            spStr = string.Empty;
                            spStr = spStr + row["style"].ToString() + "|\t";
                            spStr = spStr + row["sizename"].ToString() + "\t";
                            spStr = spStr + row["onhand"].ToString() + "\t";
                            spStr = spStr + row["colrname"].ToString() + "\t";
                            if (spStr != string.Empty)
                            {
                                sw.WriteLine(spStr);
                            }

                        }

                        sw.Dispose();
                        sw.Close();
                    }
                    catch
                    {

                    }
                }
            }
        }
        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="style"></param>
        private void UpdateOnhandbyStyle(string style)
        {
            // Pushes stock for every SKU row of a style, as returned by UpLoadItem with "N" and 2.
            // Each row's JD sku id comes from the local binding table when one exists; otherwise
            // JD is searched with the SKU code as outId. Each row has its own try, so a failing
            // row is logged and mailed and the loop continues. An exception from UpLoadItem itself
            // leaves the method.
            Debug.Print("更新库存:" + style);
            DataTable dt = UMProductBLL.Instance.UpLoadItem(JDSOPSetting.UNION_MALL_ID, style, "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        //查询数据库获取京东ID
                        DataTable skunOutIDDT = UMProductBLL.Instance.GetMallIDDT(JDSOPSetting.UNION_MALL_ID, row["skun"].ToString(), style);

                        // When bindings exist, every bound JD id for this SKU gets the same stock
                        // and row stamp. A SKU bound to two ids is therefore written twice.
                        if (skunOutIDDT.Rows.Count > 0)
                        {
                            foreach (DataRow rowOutIDDT in skunOutIDDT.Rows)
                            {
                                // new Guid throws FormatException when rstamp is empty or not a
                                // GUID. The row then goes to the catch at the end of the loop,
                                // which logs and mails the error.
                                APIupdateInvy
                                    (
                                    rowOutIDDT["ukusku"].ToString(),
                                    row["onhand"].ToString(),
                                    row["skun"].ToString(),
                                    new Guid(row["rstamp"].ToString())
                                    );
                            }
                        }
                        else//从京东API获取ID
                        {
                            // Asks searchSkuList for the JD skus whose outer id equals the local
                            // SKU code. The code is placed directly inside the JSON text of the
                            // body.
                            string method = "jingdong.sku.read.searchSkuList";
                            var body = "{\"outId\":\"" + row["skun"].ToString() + "\"}";

                            JDSOPAPI api = new JDSOPAPI();
                            string url = api.GetUrlApi2(method, body);
                            string resultmgs = string.Empty;
                            bool falge = false;
                            int i = 0;
                            // Makes up to 10 attempts. A reply that contains the
                            // service-unavailable text, lacks the searchSkuList response key, or
                            // is empty counts as a miss and is retried at once. An exception waits
                            // 1 second before the next attempt. After 10 misses, resultmgs keeps
                            // the last reply and is still parsed below.
                            while (falge == false && i < 10)
                            {
                                try
                                {
                                    api.invokeApi(url, ref resultmgs, true);
                                    if (resultmgs.Contains("平台连接后端服务不可用") || !resultmgs.Contains("jingdong_sku_read_searchSkuList_responce") || resultmgs.Length == 0)
                                    {
                                        i++;
                                        continue;
                                    }
                                    else
                                    {
                                        falge = true;
                                    }
                                }
                                catch
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    falge = false;
                                    i++;
                                    continue;
                                }

                            }

                            // Any reply without "error_response" is treated as a search result. If
                            // no valid reply came back, Parse or the key lookups throw, and the
                            // row's catch reports the error.
                            if (!resultmgs.Contains("error_response"))
                            {
                                var search = (JObject)(JObject.Parse(resultmgs)["jingdong_sku_read_searchSkuList_responce"]);
                                // Only a code that Analysis turns into "0" goes on. Any other code
                                // falls through with nothing logged or mailed.
                                if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                                {
                                    if (search["page"]["totalItem"].ToString() != "0")
                                    {
                                        var list = (JArray)search["page"]["data"];
                                        bool falge2 = false;
                                        foreach (var item in list)
                                        {
                                            // Every JD sku in the result whose status comes out as
                                            // "1" receives the row's stock. Several active matches
                                            // mean several writes, and skus with any other status
                                            // are skipped.
                                            if (Tools.Instance.Analysis(item["status"].ToString()) == "1")
                                            {
                                                APIupdateInvy
                                                 (
                                                 Tools.Instance.Analysis(item["skuId"].ToString()),
                                                 row["onhand"].ToString(),
                                                 row["skun"].ToString(),
                                                 new Guid(row["rstamp"].ToString())
                                                 );
                                                falge2 = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A successful search with zero matches is only logged,
                                        // together with the request body and the raw reply. No
                                        // mail is sent.
                                        Log("京东上没有找到该sku，请求参数：" + body + "。返回结果：" + resultmgs);
                                    }
                                }
                            }
                            else
                            {
                                // On an error response, the Chinese description (zh_desc) goes to
                                // the failure log and is mailed to the JINGDONG sender, recipient
                                // and copy roles.
                                var error = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                                Log(row["skun"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(error["zh_desc"].ToString()), "F");
                                string mailbodystr = string.Empty;
                                mailbodystr = row["skun"].ToString().Trim() + "更新库存失败,提取SKU：</br>错误信息：" + Tools.Instance.Analysis(error["zh_desc"].ToString());
                                Tiger.Common.SystemFunction.SendMail(
                                          Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                          "JDSOP更新库存失败API出错",//标题
                                          mailbodystr     //内容
                                          );
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // Catches anything thrown while handling this row, such as a bad rstamp,
                        // an unparsable reply or a missing column. The message is logged and
                        // mailed, and the loop continues with the next row.
                        Log(row["skun"].ToString() + "提取京东ID出错 " + e.Message, "F");
                        string mailbodystr = string.Empty;
                        mailbodystr = row["skun"].ToString().Trim() + "更新库存失败,提取京东ID出错：</br>错误信息：" + e.Message.ToString();
                        Tiger.Common.SystemFunction.SendMail(
                               Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                               Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                               Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                               "JDSOP更新库存失败API出错",//标题
                               mailbodystr     //内容
                               );

                    }
                }
            }
        }
        /// <summary>
        /// 20150615根据sku查询京东skuid
        /// </summary>
        /// <param name="sku"></param>
        /// <returns></returns>
        public List<KeyValuePair<string, string>> sopReadSKU(string sku)
        {
            // Maps a local SKU code to JD sku ids. searchSkuList finds JD skus with this outId;
            // for each hit the ware is read with 360buy.ware.get, and if its item_num starts with
            // "6", every sku of that ware is returned as an (outer_id, sku_id) pair. An error
            // response, a non-zero code or zero matches give an empty list.
            List<KeyValuePair<string, string>> kvsItems = new List<KeyValuePair<string, string>>();
            string method = "jingdong.sku.read.searchSkuList";
            var body = "{\"outId\":\"" + sku + "\"}";

            JDSOPAPI api = new JDSOPAPI();
            string url = api.GetUrlApi2(method, body);
            string resultmgs = string.Empty;
            bool falge = false;
            int i = 0;
            // Uses the same 10-attempt loop as the stock paths, with a 1-second wait after an
            // exception. After 10 misses the last reply is still parsed below.
            while (falge == false && i < 10)
            {
                try
                {
                    api.invokeApi(url, ref resultmgs, true);
                    if (resultmgs.Contains("平台连接后端服务不可用") || !resultmgs.Contains("jingdong_sku_read_searchSkuList_responce") || resultmgs.Length == 0)
                    {
                        i++;
                        continue;
                    }
                    else
                    {
                        falge = true;
                    }
                }
                catch
                {
                    System.Threading.Thread.Sleep(1000);
                    falge = false;
                    i++;
                    continue;
                }
            }
            if (!resultmgs.Contains("error_response"))
            {
                var search = (JObject)(JObject.Parse(resultmgs)["jingdong_sku_read_searchSkuList_responce"]);
                if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                {
                    if (search["page"]["totalItem"].ToString() != "0")
                    {
                        var list = (JArray)search["page"]["data"];
                        bool falge2 = false;

                        int ware = list.Count;
                        foreach (var item in list)
                        {

                            // Despite the local names, ware_id holds item["skuId"] and skuid holds
                            // item["wareId"]. skuid, the ware id, is what the ware request sends.
                            string ware_id = item["skuId"].ToString();
                            string skucode = sku;
                            string skuid = item["wareId"].ToString();
                            method = "360buy.ware.get";
                            body = "{\"fields\":\"\",\"ware_id\":\"" + skuid + "\"}";

                            url = api.GetUrlApi2(method, body);
                            resultmgs = string.Empty;

                            // The ware lookup is made once with no retry. A failed or unexpected
                            // reply makes Parse or the key lookups throw out of sopReadSKU to the
                            // caller.
                            api.invokeApi(url, ref resultmgs, true);
                            var searchware = (JObject)(JObject.Parse(resultmgs)["ware_get_response"]["ware"]);
                            string skuguid = searchware["item_num"].ToString();
                            // Only wares whose item_num begins with "6" add pairs. An empty
                            // item_num makes Substring throw.
                            if (skuguid.Substring(0, 1) != "6")
                            { }
                            else
                            {
                                var skus = (JArray)searchware["skus"];
                                foreach (var itemsku in skus)
                                {
                                    string itemouter_id = itemsku["outer_id"].ToString();
                                    string itemsku_id = itemsku["sku_id"].ToString();
                                    // Pairs map outer id to JD sku id. If two search hits belong
                                    // to the same ware, that ware's skus are added twice.
                                    kvsItems.Add(new KeyValuePair<string, string>(itemouter_id, itemsku_id));
                                }
                            }
                        }
                    }
                }
            }
            return kvsItems;
        }
        /// <summary>
        /// 根据sku上传库存
        /// </summary>
        /// <param name="skun"></param>
        private void UpdateOnhandBySku(string skun)
        {
            try
            {
                // Pushes stock for a single SKU. If local bindings exist and exactly one has a
                // non-empty ukusty, that binding's style is reloaded to find this SKU's stock and
                // stamp, and the bound JD sku is written. Otherwise JD is searched by outId, and
                // each hit's ware is read to get its item_num, which serves as the style for the
                // stock lookup. Any exception is mailed and logged with the full exception text.
                DataTable dt = UMProductBLL.Instance.GetMallIDDT(JDSOPSetting.UNION_MALL_ID, skun);
                if (dt.Rows.Count > 0)
                {
                    #region 库存同步越来越慢，改变现有机制
                    //查询数据库获取京东ID,如果有京东ID直接得到库存信息同步库存
                    var dtJD = dt.Select("ukusty <> ''");
                    // Exactly one such row is required. Zero rows, or two or more with a non-empty
                    // ukusty, go to the API search in the else branch.
                    if (dtJD.Count() == 1)
                    {
                        // The bound row's ukgsty is used as the style code to reload stock. The
                        // row for this SKU is then picked out by exact skun match.
                        var ukgsku = UMProductBLL.Instance.UpLoadItem(JDSOPSetting.UNION_MALL_ID, dtJD[0]["ukgsty"].ToString(), "N", 2);
                        // Defaults apply when the SKU is not among the style's rows: stock "0" is
                        // sent and the empty stamp becomes Guid.Empty. This loop has no break, so
                        // if several rows match, the last one wins.
                        string onhand = "0";
                        string rstamp = "";
                        foreach (DataRow row in ukgsku.Rows)
                        {
                            if (row["skun"].ToString() == skun)
                            {
                                onhand = row["onhand"].ToString();
                                rstamp = row["rstamp"].ToString();
                            }
                        }
                        APIupdateInvy(
                                dtJD[0]["ukusku"].ToString(),
                                onhand,
                                skun,
                                (rstamp == "") ? new Guid() : new Guid(rstamp)
                                );

                        //3.  新增看是否有类型为3的空ID，有则更新
                        var dtjdKU = dt.Select("ukusty = ''");
                        // Bindings with an empty ukusty are first set to stock 0 on JD. Then
                        // GetSku is called with flag "1" and the bound style from dtJD.
                        foreach (DataRow row in dtjdKU)
                        {
                            APIupdateInvy(row["ukusku"].ToString(), "0", skun, new Guid());
                            UMProductBLL.Instance.GetSku(JDSOPSetting.UNION_MALL_ID, row["ukgsku"].ToString(), row["ukusku"].ToString(), "1", dtJD[0]["ukgsty"].ToString());
                        }

                    }
                    //没有找到正确的京东ID，再次调用京东API获取
                    else
                    {
                        string resultmgs = string.Empty;
                        string method = "jingdong.sku.read.searchSkuList";
                        // This search also requests the itemNum field. The style code actually
                        // used is item_num from the 360buy.ware.get call below.
                        var body = "{\"outId\":\"" + skun + "\",\"field\":[\"itemNum\"]}";

                        JDSOPAPI api = new JDSOPAPI();
                        string url = api.GetUrlApi2(method, body);
                        bool falge = false;
                        int i = 0;
                        // Retries up to 10 times like the other search loops, but waits 2 seconds
                        // after an exception instead of 1.
                        while (falge == false && i < 10)
                        {
                            try
                            {
                                api.invokeApi(url, ref resultmgs, true);
                                if (resultmgs.Contains("平台连接后端服务不可用") || !resultmgs.Contains("jingdong_sku_read_searchSkuList_responce") || resultmgs.Length == 0)
                                {
                                    i++;
                                    continue;
                                }
                                else
                                {
                                    falge = true;
                                }
                            }
                            catch
                            {
                                System.Threading.Thread.Sleep(2000);
                                falge = false;
                                i++;
                                continue;
                            }

                        }
                        if (!resultmgs.Contains("error_response"))
                        {
                            var search = (JObject)(JObject.Parse(resultmgs)["jingdong_sku_read_searchSkuList_responce"]);
                            if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                            {
                                if (search["page"]["totalItem"].ToString() != "0")
                                {
                                    var list = (JArray)search["page"]["data"];
                                    bool falge2 = false;
                                    foreach (var item in list)
                                    {
                                        // Each hit's ware is read in its own 10-attempt loop,
                                        // which reuses falge and i. The loop stops only on a reply
                                        // containing ware_get_response.
                                        string ware_id = item["wareId"].ToString();
                                        method = "360buy.ware.get";
                                        body = "{\"ware_id\":\"" + ware_id + "\",\"fields\":\"item_num\"}";

                                        url = api.GetUrlApi2(method, body);
                                        resultmgs = string.Empty;

                                        falge = false;
                                        i = 0;
                                        while (falge == false && i < 10)
                                        {
                                            try
                                            {
                                                api.invokeApi(url, ref resultmgs, true);
                                                if (resultmgs.Contains("平台连接后端服务不可用") || !resultmgs.Contains("ware_get_response") || resultmgs.Length == 0)
                                                {
                                                    i++;
                                                    continue;
                                                }
                                                else
                                                {
                                                    falge = true;
                                                }
                                            }
                                            catch
                                            {
                                                System.Threading.Thread.Sleep(2000);
                                                falge = false;
                                                i++;
                                                continue;
                                            }
                                        }
                                        // After 10 misses the last reply is still parsed. A
                                        // missing ware or item_num then throws to the method-level
                                        // catch, which mails and logs.
                                        var searchware = JObject.Parse(resultmgs);
                                        string styleid = searchware["ware_get_response"]["ware"]["item_num"].ToString();

                                        // Only hits with status "1" are written. The ware is still
                                        // read for the other hits before they are skipped.
                                        if (Tools.Instance.Analysis(item["status"].ToString()) == "1")
                                        {

                                            // The JD item_num is used as the local style code to
                                            // load stock rows. The first row whose skun equals
                                            // this SKU supplies the stock and stamp; with no
                                            // match, stock 0 and Guid.Empty are sent.
                                            var ukgsku = UMProductBLL.Instance.UpLoadItem(JDSOPSetting.UNION_MALL_ID, styleid, "N", 2);
                                            string onhand = "0";
                                            string rstamp = "";
                                            foreach (DataRow row in ukgsku.Rows)
                                            {
                                                if (row["skun"].ToString() == skun)
                                                {
                                                    onhand = row["onhand"].ToString();
                                                    rstamp = row["rstamp"].ToString();
                                                    break;
                                                }
                                            }
                                            APIupdateInvy
                                                 (
                                                 Tools.Instance.Analysis(item["skuId"].ToString()),
                                                 onhand,
                                                 skun,
                                                 (rstamp == "") ? new Guid() : new Guid(rstamp)
                                                 );
                                            falge2 = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // A successful search with no matches is only logged, with the
                                    // request body and the raw reply.
                                    Log("京东上没有找到该sku，请求参数：" + body + "。返回结果：" + resultmgs);
                                }
                            }

                        }
                        else
                        {
                            var error = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                            Log(skun + "提取SKU:" + Tools.Instance.Analysis(error["zh_desc"].ToString()), "F");
                            string mailbodystr = string.Empty;

                            mailbodystr = skun + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(error["zh_desc"].ToString());
                            // The mail records the Windows user name and machine name of the
                            // process sending it.
                            mailbodystr += "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName;
                            Tiger.Common.SystemFunction.SendMail(
                                      Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                      Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                      Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                      "JDSOP更新库存失败API出错",//标题
                                      mailbodystr     //内容
                                      );
                        }
                    }
                    #endregion
                }
                else//查询数据库无绑定信息的
                {
                    // No local binding exists for this SKU, so JD is searched by outId without the
                    // extra field. Each active hit's ware then supplies item_num as the style
                    // code, exactly as in the branch above.
                    string resultmgs = string.Empty;
                    string method = "jingdong.sku.read.searchSkuList";
                    var body = "{\"outId\":\"" + skun + "\"}";

                    JDSOPAPI api = new JDSOPAPI();
                    string url = api.GetUrlApi2(method, body);
                    bool falge = false;
                    int i = 0;
                    // Makes up to 10 attempts, each taken as a miss on the service-unavailable
                    // text, a missing response key or an empty reply, and waits 2 seconds after an
                    // exception.
                    while (falge == false && i < 10)
                    {
                        try
                        {
                            api.invokeApi(url, ref resultmgs, true);
                            if (resultmgs.Contains("平台连接后端服务不可用") || !resultmgs.Contains("jingdong_sku_read_searchSkuList_responce") || resultmgs.Length == 0)
                            {
                                i++;
                                continue;
                            }
                            else
                            {
                                falge = true;
                            }
                        }
                        catch
                        {
                            System.Threading.Thread.Sleep(2000);
                            falge = false;
                            i++;
                            continue;
                        }

                    }
                    if (!resultmgs.Contains("error_response"))
                    {
                        var search = (JObject)(JObject.Parse(resultmgs)["jingdong_sku_read_searchSkuList_responce"]);
                        if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                        {
                            if (search["page"]["totalItem"].ToString() != "0")
                            {
                                var list = (JArray)search["page"]["data"];
                                bool falge2 = false;
                                foreach (var item in list)
                                {
                                    string ware_id = item["wareId"].ToString();
                                    method = "360buy.ware.get";
                                    body = "{\"ware_id\":\"" + ware_id + "\",\"fields\":\"item_num\"}";

                                    url = api.GetUrlApi2(method, body);
                                    resultmgs = string.Empty;

                                    falge = false;
                                    i = 0;
                                    // The ware read reuses falge and i and stops early only on a
                                    // reply containing ware_get_response.
                                    while (falge == false && i < 10)
                                    {
                                        try
                                        {
                                            api.invokeApi(url, ref resultmgs, true);
                                            if (resultmgs.Contains("平台连接后端服务不可用") || !resultmgs.Contains("ware_get_response") || resultmgs.Length == 0)
                                            {
                                                i++;
                                                continue;
                                            }
                                            else
                                            {
                                                falge = true;
                                            }
                                        }
                                        catch
                                        {
                                            System.Threading.Thread.Sleep(2000);
                                            falge = false;
                                            i++;
                                            continue;
                                        }

                                    }
                                    var searchware = JObject.Parse(resultmgs);
                                    string styleid = searchware["ware_get_response"]["ware"]["item_num"].ToString();

                                    if (Tools.Instance.Analysis(item["status"].ToString()) == "1")
                                    {
                                        // Loads the style's stock rows and takes the first exact
                                        // skun match. With no match, stock "0" and Guid.Empty are
                                        // sent.
                                        var ukgsku = UMProductBLL.Instance.UpLoadItem(JDSOPSetting.UNION_MALL_ID, styleid, "N", 2);
                                        string onhand = "0";
                                        string rstamp = "";
                                        foreach (DataRow row in ukgsku.Rows)
                                        {
                                            if (row["skun"].ToString() == skun)
                                            {
                                                onhand = row["onhand"].ToString();
                                                rstamp = row["rstamp"].ToString();
                                                break;
                                            }
                                        }
                                        APIupdateInvy
                                                 (
                                                 Tools.Instance.Analysis(item["skuId"].ToString()),
                                                 onhand,
                                                 skun,
                                                 (rstamp == "") ? new Guid() : new Guid(rstamp)
                                                 );
                                        falge2 = true;
                                    }
                                }
                            }
                            else
                            {
                                Log("京东上没有找到该sku，请求参数：" + body + "。返回结果：" + resultmgs);
                            }
                        }
                    }
                    else
                    {
                        var error = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                        // The error's zh_desc goes to the failure log before the mail is built.
                        Log(skun + "提取SKU:" + Tools.Instance.Analysis(error["zh_desc"].ToString()), "F");
                        string mailbodystr = string.Empty;

                        mailbodystr = skun + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(error["zh_desc"].ToString()) + "</br>";
                        mailbodystr += "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName;
                        // This failure mail passes one more text argument before the body than the
                        // other SendMail calls, and its body repeats the SKU with the full error
                        // text.
                        Tiger.Common.SystemFunction.SendMail(
                                  Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                  "JDSOP更新库存失败API出错",//标题
                                  "JDSOP更新库存失败",
                                  "更新款式：" + skun + "。错误信息：" + mailbodystr//内容
                                  );

                    }
                }

            }
            catch (Exception e)
            {
                // Any exception left in the method is mailed with its full ToString, including the
                // stack trace, and then written to the failure log.
                Tiger.Common.SystemFunction.SendMail(
                                  Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                  "JDSOP更新库存失败",//标题
                                  "更新款式：" + skun +
                                  ". \r\n 错误信息：" + e.ToString() + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName//内容
                                  );
                Log("JDSOP更新库存失败.更新款式：" + skun +
                                  ". \r\n 错误信息：" + e.ToString(), "F");
            }
        }
        /// <summary>
        /// 根据sku上传库存
        /// </summary>
        /// <param name="skun"></param>
        private void UpdateOnhandBySkuAdd(string skun)
        {
            // Pushes stock for newly published items. Rows are loaded with UpLoadItemAdd for the
            // first 11 characters of skun, and only rows whose skun contains the given code are
            // kept. Each is written through APIupdateInvyAdd, which also updates the add state.
            // Unbound SKUs are looked up with 360buy.sku.custom.get by outer_id, written, and
            // their ware and sku ids saved. A skun shorter than 11 characters makes Substring
            // throw before any try.
            DataTable dt = UMProductBLL.Instance.UpLoadItemAdd(JDSOPSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        // The match uses Contains, not equality. A full code matches only rows
                        // whose skun includes it, while a shorter code matches every row that
                        // contains it.
                        if (row["skun"].ToString().Contains(skun)) //判断是否更新拆调号码一致的SKU
                        {
                            //查询数据库获取京东ID
                            DataTable skunOutIDDT = UMProductBLL.Instance.GetMallIDDT(JDSOPSetting.UNION_MALL_ID, row["skun"].ToString());

                            if (skunOutIDDT.Rows.Count > 0)
                            {
                                foreach (DataRow rowOutIDDT in skunOutIDDT.Rows)
                                {
                                    APIupdateInvyAdd
                                        (
                                        rowOutIDDT["ukusku"].ToString(),
                                        row["onhand"].ToString(),
                                        row["skun"].ToString(),
                                        new Guid(row["rstamp"].ToString())
                                        );
                                }
                            }
                            else//从京东API获取ID
                            {
                                // 360buy.sku.custom.get looks up a single sku by outer_id and
                                // returns the listed fields, including sku_id and ware_id.
                                string method = "360buy.sku.custom.get";
                                string fiedls = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";

                                var body = "{\"fields\":\"" + fiedls + "\",\"outer_id\":\"" + row["skun"].ToString() + "\"}";

                                JDSOPAPI api = new JDSOPAPI();
                                string url = api.GetUrlApi2(method, body);
                                string resultmgs = string.Empty;

                                // The lookup is made once with no retry. An empty or unexpected
                                // reply throws when parsed, and the row's catch logs it.
                                api.invokeApi(url, ref resultmgs, true);
                                if (!resultmgs.Contains("error_response"))
                                {
                                    var searchSKu = (JObject)(JObject.Parse(resultmgs)["sku_custom_get_response"]);
                                    if (Tools.Instance.Analysis(searchSKu["code"].ToString()) == "0")
                                    {
                                        // An empty sku object means JD has no sku with this outer
                                        // id. The row is then skipped without a log entry.
                                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis(searchSKu["sku"].ToString())))
                                        {
                                            var skuJson = (JObject)(searchSKu["sku"]);

                                            APIupdateInvyAdd
                                                (
                                                Tools.Instance.Analysis(skuJson["sku_id"].ToString()),
                                                row["onhand"].ToString(),
                                                row["skun"].ToString(),
                                                new Guid(row["rstamp"].ToString())
                                                );

                                            // After a successful write, the JD ware id and sku id
                                            // are stored against the local SKU through
                                            // SaveStyleOutID.
                                            UMProductBLL.Instance.SaveStyleOutID(JDSOPSetting.UNION_MALL_ID, Tools.Instance.Analysis(skuJson["ware_id"].ToString()), row["skun"].ToString().Trim(), Tools.Instance.Analysis(skuJson["sku_id"].ToString()));
                                        }
                                    }
                                }
                                else
                                {
                                    var error = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                                    Log(row["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(error["zh_desc"].ToString()), "F");
                                    string mailbodystr = string.Empty;
                                    mailbodystr = row["skunid"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(error["zh_desc"].ToString());
                                    Tiger.Common.SystemFunction.SendMail(
                                              Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                              Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                              Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                              "JDSOP更新库存失败API出错",//标题
                                              mailbodystr     //内容
                                              );
                                }
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // Failures here are only logged with the full exception text; unlike
                        // UpdateOnhandbyStyle, no mail is sent from this catch.
                        Log(row["skun"].ToString() + "提取京东ID出错 " + e.ToString(), "F");
                    }
                }
            }
        }
        /// <summary>
        /// 根据sku获取库存
        /// </summary>
        /// <param name="skun"></param>
        private void GetOnhandBySku(string skun)
        {
            // Reads JD's current stock for each row under the 11-character prefix. Bound ids go
            // straight to APIGetInvy. Unbound rows are searched by outId: the first hit with
            // status "1" is saved with flag "0" and read, and every other hit is saved with flag
            // "1". The local onhand and stamp are passed along only for the failure log.
            DataTable dt = UMProductBLL.Instance.UpLoadItemAdd(JDSOPSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        //查询数据库获取京东ID
                        DataTable skunOutIDDT = UMProductBLL.Instance.GetMallIDDT(JDSOPSetting.UNION_MALL_ID, row["skun"].ToString());

                        if (skunOutIDDT.Rows.Count > 0)
                        {
                            foreach (DataRow rowOutIDDT in skunOutIDDT.Rows)
                            {
                                APIGetInvy
                                    (
                                    rowOutIDDT["ukusku"].ToString(),
                                    row["onhand"].ToString(),
                                    row["skun"].ToString(),
                                    new Guid(row["rstamp"].ToString())
                                    );
                            }
                        }
                        else//从京东API获取ID
                        {
                            string method = "jingdong.sku.read.searchSkuList";
                            var body = "{\"outId\":\"" + row["skun"].ToString() + "\"}";

                            JDSOPAPI api = new JDSOPAPI();
                            string url = api.GetUrlApi2(method, body);
                            string resultmgs = string.Empty;
                            // The search is made once with no retry. A failed reply throws during
                            // parsing and is logged by the row's catch.
                            api.invokeApi(url, ref resultmgs, true);
                            if (!resultmgs.Contains("error_response"))
                            {
                                var search = (JObject)(JObject.Parse(resultmgs)["jingdong_sku_read_searchSkuList_responce"]);
                                if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                                {
                                    if (search["page"]["totalItem"].ToString() != "0")
                                    {
                                        var list = (JArray)search["page"]["data"];
                                        bool falge2 = false;
                                        foreach (var item in list)
                                        {
                                            // falge2 flips after the first active hit. For
                                            // example, hits with statuses 2, 1, 1 are saved with
                                            // flags 1, 0, 1, and only the second is read from JD.
                                            if (!falge2)
                                            {
                                                if (Tools.Instance.Analysis(item["status"].ToString()) == "1")
                                                {
                                                    UMProductBLL.Instance.SaveStyleOutID(
                                                        JDSOPSetting.UNION_MALL_ID,
                                                        Tools.Instance.Analysis(item["wareId"].ToString()),
                                                        row["skun"].ToString().Trim(),
                                                        Tools.Instance.Analysis(item["skuId"].ToString()),
                                                        "0"
                                                        );

                                                    APIGetInvy
                                                     (
                                                     Tools.Instance.Analysis(item["skuId"].ToString()),
                                                     row["onhand"].ToString(),
                                                     row["skun"].ToString(),
                                                     new Guid(row["rstamp"].ToString())
                                                     );
                                                    falge2 = true;
                                                }
                                                else
                                                {
                                                    UMProductBLL.Instance.SaveStyleOutID(
                                                        JDSOPSetting.UNION_MALL_ID,
                                                        Tools.Instance.Analysis(item["wareId"].ToString()),
                                                        row["skun"].ToString().Trim(),
                                                        Tools.Instance.Analysis(item["skuId"].ToString()),
                                                        "1"
                                                        );
                                                }
                                            }
                                            else
                                            {
                                                UMProductBLL.Instance.SaveStyleOutID(
                                                        JDSOPSetting.UNION_MALL_ID,
                                                        Tools.Instance.Analysis(item["wareId"].ToString()),
                                                        row["skun"].ToString().Trim(),
                                                        Tools.Instance.Analysis(item["skuId"].ToString()),
                                                        "1"
                                                        );
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Log("京东上没有找到该sku，请求参数：" + body + "。返回结果：" + resultmgs);
                                    }
                                }
                            }
                            else
                            {
                                var error = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                                Log(row["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(error["zh_desc"].ToString()), "F");
                                string mailbodystr = string.Empty;
                                mailbodystr = row["skunid"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(error["zh_desc"].ToString());
                                Tiger.Common.SystemFunction.SendMail(
                                          Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                          "JDSOP更新库存失败API出错",//标题
                                          mailbodystr     //内容
                                          );
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Log(row["skun"].ToString() + "提取京东ID出错 " + e.ToString(), "F");
                    }
                }
            }
        }

        /// <summary>
        /// Api更新库存
        /// </summary>
        /// <param name="mallid"></param>
        /// <param name="onhand"></param>
        /// <param name="skunid"></param>
        private void APIupdateInvy(string mallid, string onhand, string skunid, Guid stamp)
        {
            // Writes one JD sku's stock with jingdong.stock.write.updateSkuStock for store 0 and
            // records the outcome. An empty mallid does nothing. On success the stock is saved
            // with SaveItemInvy and logged "Y" with SaveInvyLog. A non-zero code or an error
            // response is logged "F" and mailed, unless the text says the SKU belongs to another
            // merchant or, for error responses, that it was deleted.
            if (!string.IsNullOrEmpty(mallid))
            {
                string method = "jingdong.stock.write.updateSkuStock";

                var body = "{\"skuId\":\"" + mallid + "\",\"stockNum\":\"" + onhand + "\",\"storeId\":\"0\"}";

                JDSOPAPI api = new JDSOPAPI();
                string url = api.GetUrlApi2(method, body);
                string resultmgs = string.Empty;


                bool falge = false;
                int i = 0;
                // Each attempt calls GetUrlApi2 again instead of reusing the URL built above. The
                // loop stops early only when the reply contains the updateSkuStock response key.
                while (falge == false && i < 10)
                {
                    try
                    {
                        url = api.GetUrlApi2(method, body);
                        resultmgs = string.Empty;
                        api.invokeApi(url, ref resultmgs, true);
                        if (resultmgs.Contains("平台连接后端服务不可用") || !resultmgs.Contains("jingdong_stock_write_updateSkuStock_responce") || resultmgs.Length == 0)
                        {
                            i++;
                            continue;
                        }
                        else
                        {
                            falge = true;
                        }
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(2000);
                        falge = false;
                        i++;
                        continue;
                    }
                }

                // An empty reply, left after 10 failed attempts, goes to the else branch like an
                // error response.
                if (!resultmgs.Contains("error_response") && resultmgs != "")
                {
                    try
                    {
                        var search = (JObject)(JObject.Parse(resultmgs)["jingdong_stock_write_updateSkuStock_responce"]);
                        if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                        {
                            Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand + " 时间戳:" + stamp.ToString());
                            // int.Parse(onhand) needs integer text. A value such as "3.0" throws
                            // here, and the catch below only logs the reply and the exception.
                            UMProductBLL.Instance.SaveItemInvy(JDSOPSetting.UNION_MALL_ID, skunid, int.Parse(onhand));
                            UMProductBLL.Instance.SaveInvyLog(int.Parse(JDSOPSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "Y", "");
                        }
                        else
                        {
                            Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(search["code"].ToString()) + "", "F" + " 时间戳:" + stamp.ToString());
                            UMProductBLL.Instance.SaveInvyLog(int.Parse(JDSOPSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(search["code"].ToString()));
                            // Failures whose description contains 不属于这个商家 ("does not belong to
                            // this merchant") are logged but not mailed.
                            if (!Tools.Instance.Analysis(search["zh_desc"].ToString().Trim()).Contains("不属于这个商家"))
                            {
                                string mailbodystr = string.Empty;
                                mailbodystr = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(search["code"].ToString());
                                Tiger.Common.SystemFunction.SendMail(
                                          Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                          "JDSOP更新库存失败API出错",//标题
                                          mailbodystr.ToString() +
                                          "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName     //内容
                                          );
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log(skunid + "更新库存失败: " + resultmgs + "|" + e.ToString(), "F");
                    }
                }
                else
                {
                    try
                    {
                        // Replies mentioning 不存在 ("does not exist") for the SKU are dropped with
                        // no log, no inventory log and no mail.
                        if (!resultmgs.Contains("SKU不存在"))
                        {
                            // For an empty reply, Parse throws here, and the catch below logs the
                            // exception and mails it.
                            var search = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                            Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(search["zh_desc"].ToString()) + "。时间戳:" + stamp.ToString(), "F");
                            UMProductBLL.Instance.SaveInvyLog(int.Parse(JDSOPSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(search["zh_desc"].ToString()));
                            // Besides the other-merchant case, error texts containing 已经删除
                            // ("already deleted") are also logged without a mail.
                            if (!Tools.Instance.Analysis(search["zh_desc"].ToString().Trim()).Contains("不属于这个商家") && !Tools.Instance.Analysis(search["zh_desc"].ToString().Trim()).Contains("已经删除"))
                            {
                                string mailbodystr = string.Empty;
                                mailbodystr = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(search["zh_desc"].ToString());
                                Tiger.Common.SystemFunction.SendMail(
                                          Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                          Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                          "JDSOP更新库存失败API出错",//标题
                                          mailbodystr.ToString() +
                                          "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName     //内容
                                          );
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log(skunid + "更新库存失败: " + resultmgs + "|" + e.ToString(), "F");
                        Tiger.Common.SystemFunction.SendMail(
                                  Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                  "JDSOP更新库存失败API出错",//标题
                                  "错误信息：" + e.ToString() +
                                  "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName     //内容
                                  );
                    }

                }
            }
        }

        /// <summary>
        /// API更新库存(新增商品发布时)
        /// </summary>
        /// <param name="mallid"></param>
        /// <param name="onhand"></param>
        /// <param name="skunid"></param>
        private void APIupdateInvyAdd(string mallid, string onhand, string skunid, Guid stamp)
        {
            // Makes the same stock write as APIupdateInvy, but in a single attempt. On success it
            // also calls updatejdAddState for the SKU. An error_response reply is ignored, with
            // nothing logged or mailed.
            if (!string.IsNullOrEmpty(mallid))
            {
                JDSOPAPI api = new JDSOPAPI();
                string quantity = onhand;

                string method = "jingdong.stock.write.updateSkuStock";

                var body = "{\"skuId\":\"" + mallid + "\",\"stockNum\":\"" + quantity + "\",\"storeId\":\"0\"}";

                string url = api.GetUrlApi2(method, body);
                string resultmgs = string.Empty;

                // One call, no retry. An empty or non-JSON reply makes Parse throw to the caller,
                // whose catch logs it.
                api.invokeApi(url, ref resultmgs, true);
                if (!resultmgs.Contains("error_response"))
                {
                    var search = (JObject)(JObject.Parse(resultmgs)["jingdong_stock_write_updateSkuStock_responce"]);
                    if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                    {
                        Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand + " 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveItemInvy(JDSOPSetting.UNION_MALL_ID, skunid, int.Parse(onhand));
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(JDSOPSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "Y", "");
                        UMProductBLL.Instance.updatejdAddState(skunid);
                    }
                    else
                    {
                        // A non-zero code is logged "F" and mailed unless the description says the
                        // SKU belongs to another merchant.
                        Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(search["code"].ToString()) + "", "F" + " 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(JDSOPSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(search["code"].ToString()));
                        if (!Tools.Instance.Analysis(search["zh_desc"].ToString().Trim()).Contains("不属于这个商家"))
                        {
                            string mailbodystr = string.Empty;
                            mailbodystr = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(search["code"].ToString());
                            Tiger.Common.SystemFunction.SendMail(
                                      Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                      Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                      Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                      "JDSOP更新库存失败API出错",//标题
                                      mailbodystr.ToString()//内容
                                      );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取库存
        /// </summary>
        /// <param name="mallid"></param>
        /// <param name="onhand"></param>
        /// <param name="skunid"></param>
        private void APIGetInvy(string mallid, string onhand, string skunid, Guid stamp)
        {
            // Reads one sku's stock from JD with jingdong.stock.read.findSkuStock and stores the
            // stockNum of the first skuStocks entry through SaveInvyJD. onhand and stamp appear
            // only in the failure log and mail. An empty skuStocks list makes list[0] throw to the
            // caller.
            if (!string.IsNullOrEmpty(mallid))
            {
                string method = "jingdong.stock.read.findSkuStock";

                var body = "{\"skuId\":\"" + mallid + "\",\"field\":\"skuId,stockNum\"}";

                JDSOPAPI api = new JDSOPAPI();
                string url = api.GetUrlApi2(method, body);
                string resultmgs = string.Empty;
                api.invokeApi(url, ref resultmgs, true);
                if (!resultmgs.Contains("error_response"))
                {
                    var search = (JObject)(JObject.Parse(resultmgs)["jingdong_stock_read_findSkuStock_responce"]);
                    // Only the first entry is used. If JD returns stock for several stores, the
                    // rest are ignored.
                    var list = (JArray)search["skuStocks"];
                    JObject i = (JObject)list[0];
                    string stockNum = i["stockNum"].ToString();
                    UMProductBLL.Instance.SaveInvyJD(skunid, stockNum);
                }
                else
                {
                    var search = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                    Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(search["zh_desc"].ToString()) + "", "F" + " 时间戳:" + stamp.ToString());
                    // The local onhand must be integer text for int.Parse when the failure is
                    // logged.
                    UMProductBLL.Instance.SaveInvyLog(int.Parse(JDSOPSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(search["zh_desc"].ToString()));
                    if (!Tools.Instance.Analysis(search["zh_desc"].ToString().Trim()).Contains("不属于这个商家") && !Tools.Instance.Analysis(search["zh_desc"].ToString().Trim()).Contains("已经删除"))
                    {
                        string mailbodystr = string.Empty;
                        mailbodystr = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(search["zh_desc"].ToString());
                        Tiger.Common.SystemFunction.SendMail(
                                  Tools.Instance.GetEmailRole("JINGDONG", "F"),//发件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "T"),//收件人
                                  Tools.Instance.GetEmailRole("JINGDONG", "C"),///抄送
                                  "JDSOP更新库存失败API出错",//标题
                                  mailbodystr.ToString()//内容
                                  );
                    }
                }
            }
        }
        #endregion
        #region //搜索productID
        /// <summary>
        /// 搜索商品ID
        /// </summary>
        private void searchProductID()
        {
            //声明webService客户端实例,并调用webService方法
            WareIdSearchServiceImplService proclient = new WareIdSearchServiceImplService();
            // Pages through wares in the selling state using the generated WareIdSearch SOAP
            // client with the test app key and vendor id, and passes each page's ware ids to
            // SearchSkuIDByWare. The signature is the MD5 of app key, vendor id, a random
            // timestamp and the app key again, computed once and reused for every page.
            Random ran = new Random();
            //服务调用时，密钥安全码设置
            string AppKey_Value = JDSOPSetting.TestAppKey;
            string timestamp = ran.Next().ToString();
            string sign_Value = JDSOPAPI.GetMD5(AppKey_Value + JDSOPSetting.TestVenderID.ToString() + timestamp + AppKey_Value);
            //调用搜索方法
            String parentCategoryId = string.Empty; //String | 京东提供的3级类目Id，根据类目搜索时使用 (optional)
            String keyword = string.Empty; //String | 根据关键字搜索时使用 (optional)

            String wareStates = "selling"; //String | 根据上下柜状态搜索时使用，noStart（未上架）、selling（在售）、Stop（下架）、deleted（删除）为单选；onAndOffSoldList为多选， unStartAndStop（未上架+下架）当wareStates为 非 noStart、selling、 Stop、deleted、onAndOffSoldList、unStartAndStop 的状态时，搜索商品的上下柜状态为在售（默认值） (optional)

            // The delisting window covers the last 80 days, which keeps it inside the 180-day
            // limit noted below.
            String delistingBeginTime = DateTime.Now.AddDays(-80).ToString("yyyy-MM-dd HH:mm:ss"); //String | 按商家下柜商品来搜索时，下柜开始时间（注：时间要求在180天之内） (optional)
            String delistingEndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); //String | 按商家下柜商品来搜索时，下柜结束时间（注：时间要求在180天之内） (optional)
            String currentPageNum = "1"; //String | 当前页码，最有效取值范围是1至50000的整数 (optional, default to 1)
            String pageSize = "20"; //String | 每页条目数，最有效取值范围是大于0小于等于30的整数 (optional, default to 10)
            wareIdInfo resultmgs = proclient.searchWareIdInfo(sign_Value, timestamp, JDSOPSetting.TestVenderID, parentCategoryId, keyword, wareStates, delistingBeginTime, delistingEndTime, currentPageNum, pageSize);
            if (resultmgs.apiResult.success)
            {
                // The first call only supplies wareTotal. The page count is wareTotal / 20 + 1 in
                // integer division, matching pageSize 20: 45 wares give 3 pages, and 40 also give
                // 3, the last one empty. Page 1 is requested again inside the loop.
                int num = (resultmgs.wareTotal / 20) + 1;
                for (int i = 1; i <= num; i++)
                {
                    currentPageNum = i.ToString();
                    resultmgs = proclient.searchWareIdInfo(sign_Value, timestamp, JDSOPSetting.TestVenderID, parentCategoryId, keyword, wareStates, delistingBeginTime, delistingEndTime, currentPageNum, pageSize);
                    SearchSkuIDByWare(resultmgs.wareIdList);
                }


            }
        }

        /// <summary>
        /// 根据wareId搜索商品信息
        /// </summary>
        /// <param name="wareIDList">wareIDList</param>
        private void searchProductInfo(string[] wareIDList)
        {
            // Requests the listed ware fields for the given ware ids, signed the same way as
            // searchProductID.
            WareInfoSearchServiceImplService proclient = new WareInfoSearchServiceImplService();
            Random ran = new Random();
            //服务调用时，密钥安全码设置
            string AppKey_Value = JDSOPSetting.TestAppKey;
            string timestamp = ran.Next().ToString();
            string sign_Value = JDSOPAPI.GetMD5(AppKey_Value + JDSOPSetting.TestVenderID.ToString() + timestamp + AppKey_Value);
            //调用搜索方法
            String[] wareIdArr = wareIDList;
            String wareFields = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime"; //String | 商品详情字段，多选，传字段名列表，多个时逗号隔开，不加逗号空格，逗号（，）（半角）和字母都不能错，如：wareId,wareName,productNo；如果为空，则返回商品所有字段（注意：查询商品更新时间默认为null） (optional)
            wareInfo resultmgs = proclient.searchWareInfo(sign_Value, timestamp, JDSOPSetting.TestVenderID, wareIdArr, wareFields);

        }

        /// <summary>
        /// 获取skuid
        /// </summary>
        /// <param name="skuIDList"></param>
        private void SearchSkuIDBySku(string[] skuIDList)
        {
            // Queries sku details for the given ids with outType JD_SKU, using the test
            // credentials and the same MD5 signature scheme.
            SkuInfoSearchServiceImplService proclient = new SkuInfoSearchServiceImplService();
            Random ran = new Random();
            //服务调用时，密钥安全码设置
            string AppKey_Value = JDSOPSetting.TestAppKey;
            string timestamp = ran.Next().ToString();
            string sign_Value = JDSOPAPI.GetMD5(AppKey_Value + JDSOPSetting.TestVenderID.ToString() + timestamp + AppKey_Value);
            //调用搜索方法
            String outType = "JD_SKU"; //String | 外部商家编码的Id类型，枚举（JD_SKU,SELLER_WARE,SELLER_SKU）
            String jdSkuFields = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime"; //String | 京东SKU详情字段，多选，传字段名列表，多个时逗号隔开，逗号（，）（半角）和字母都不能错，如：wareId,wareName,productNo，注：如果返回的所有京东SKU不存在，则此列表不返回数据 (optional)
            skuInfoDetail resultmgs = proclient.searchSkuInfo(sign_Value, timestamp, JDSOPSetting.TestVenderID, outType, skuIDList

            , jdSkuFields);

        }
        /// <summary>
        /// 获取skuid
        /// </summary>
        /// <param name="wareIDList"></param>
        private void SearchSkuIDByWare(string[] wareIDList)
        {
            // Queries the skus of the given wares with outType JD_WARE. On success, every returned
            // JD sku id is passed to updateJDOutID with the same fixed outer id "123456".
            SkuInfoSearchServiceImplService proclient = new SkuInfoSearchServiceImplService();
            Random ran = new Random();
            //服务调用时，密钥安全码设置
            string AppKey_Value = JDSOPSetting.TestAppKey;
            string timestamp = ran.Next().ToString();
            string sign_Value = JDSOPAPI.GetMD5(AppKey_Value + JDSOPSetting.TestVenderID.ToString() + timestamp + AppKey_Value);
            //调用搜索方法
            String outType = "JD_WARE"; //String | 外部商家编码的Id类型，枚举（JD_SKU,SELLER_WARE,SELLER_SKU）
            String jdSkuFields = "skuId,outerSkuId,wareId,skuStocks,jdSkuPrice,createdTime,modifiedTime,skuName"; //String | 京东SKU详情字段，多选，传字段名列表，多个时逗号隔开，逗号（，）（半角）和字母都不能错，如：skuId；如果要查询所有skuId下所有详情则传all，如果为空，则返回商品所有字段（注意：查询商品更新时间默认为null） (optional)
            skuInfoDetail resultmgs = proclient.searchSkuInfo(sign_Value, timestamp, JDSOPSetting.TestVenderID, outType, wareIDList, jdSkuFields);
            if (resultmgs.apiResult.success)
            {
                foreach (skuInfo item in resultmgs.skuInfoList)
                {
                    updateJDOutID(item.skuId, "123456");
                }
            }

        }
        /// <summary>
        /// 更新京东SkuID
        /// </summary>
        /// <param name="jdID"></param>
        /// <param name="skunID"></param>
        private void updateJDOutID(string jdID, string skunID)
        {
            // Sets the outer sku id of one JD sku through the SkuInfoUpdate SOAP client, signed
            // like the other SOAP calls.
            SkuInfoUpdateServiceImplService proclient = new SkuInfoUpdateServiceImplService();
            Random ran = new Random();
            //服务调用时，密钥安全码设置
            string AppKey_Value = JDSOPSetting.TestAppKey;
            string timestamp = ran.Next().ToString();
            string sign_Value = JDSOPAPI.GetMD5(AppKey_Value + JDSOPSetting.TestVenderID.ToString() + timestamp + AppKey_Value);
            //调用搜索方法
            String outType = "outerSkuId"; //String | 外部商家编码的Id类型，枚举（jdSkuIdOuterId,sellerWareIdOuterId,sellerSkuIdOuterId）
            JDSkuInfoUpdate.apiResult resultmgs = proclient.updateSkuInfo(sign_Value, timestamp, JDSOPSetting.TestVenderID, jdID, outType, skunID);
        }
        #endregion
        #region //更新库存——返回skunode
        /// <summary>
        /// 按款更新库存
        /// </summary>
        private void updateonhandAll()
        {
            // Runs UpdateOnhandbyStyle for each style code that GetStyleArr returns for this mall,
            // in list order. An empty list does nothing. Failures on single rows are handled
            // inside UpdateOnhandbyStyle, but an exception from its UpLoadItem call ends this
            // loop.
            List<string> styleArr = new List<string>();
            styleArr = UMProductBLL.Instance.GetStyleArr(JDSOPSetting.UNION_MALL_ID);
            if (styleArr.Count > 0)
            {
                foreach (string style in styleArr)
                {
                    UpdateOnhandbyStyle(style);
                }
            }
        }
        #endregion
        #region //京东SKUid
        /// <summary>
        /// 保存SKUID
        /// </summary>
        /// <param name="styleid"></param>
        public void saveJDIDByStyle(string styleid)
        {
            // For each SKU row of the style from GetYouLeItem, asks 360buy.sku.custom.get for the
            // JD sku with that outer_id, trimming the code first. A found sku id is stored twice:
            // through GetSku with flag "0", and through SaveStyleOutID with the ware id. An empty
            // sku object marks the SKU with SaveJDSkuStat flag "1". An error response is only
            // logged.
            DataTable dt = UMProductBLL.Instance.GetYouLeItem(JDSOPSetting.UNION_MALL_ID, styleid);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string method = "360buy.sku.custom.get";
                        string fiedls = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";

                        var body = "{\"fields\":\"" + fiedls + "\",\"outer_id\":\"" + row["skunid"].ToString().Trim() + "\"}";

                        JDSOPAPI api = new JDSOPAPI();
                        string url = api.GetUrlApi2(method, body);
                        string resultmgs = string.Empty;

                        api.invokeApi(url, ref resultmgs, true);
                        if (!resultmgs.Contains("error_response"))
                        {
                            var search = (JObject)(JObject.Parse(resultmgs)["sku_custom_get_response"]);
                            if (Tools.Instance.Analysis(search["code"].ToString()) == "0")
                            {
                                if (!string.IsNullOrEmpty(Tools.Instance.Analysis(search["sku"].ToString())))
                                {
                                    var skuJson = (JObject)(search["sku"]);
                                    // A sku object with an empty sku_id is left alone: nothing is
                                    // stored and the SKU is not flagged.
                                    if (!string.IsNullOrEmpty(Tools.Instance.Analysis(skuJson["sku_id"].ToString())))
                                    {
                                        UMProductBLL.Instance.GetSku(JDSOPSetting.UNION_MALL_ID, row["skunid"].ToString().Trim(), Tools.Instance.Analysis(skuJson["sku_id"].ToString()), "0");
                                        UMProductBLL.Instance.SaveStyleOutID(JDSOPSetting.UNION_MALL_ID, Tools.Instance.Analysis(skuJson["ware_id"].ToString()), row["skunid"].ToString().Trim(), Tools.Instance.Analysis(skuJson["sku_id"].ToString()));
                                    }
                                }
                                else
                                {
                                    UMProductBLL.Instance.SaveJDSkuStat(JDSOPSetting.UNION_MALL_ID, row["skunid"].ToString().Trim(), "1");
                                }
                            }
                        }
                        else
                        {
                            var error = (JObject)(JObject.Parse(resultmgs)["error_response"]);
                            Log(row["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(error["zh_desc"].ToString()), "F");
                        }

                    }
                    catch (Exception e)
                    {
                        // Exceptions are written both to the failure log and to the data layer
                        // through SaveLog, and the loop goes on with the next SKU.
                        Log(row["skunid"].ToString().Trim() + "提取SKU:" + e.Message, "F");
                        UMProductBLL.Instance.SaveLog(JDSOPSetting.UNION_MALL_ID, row["skunid"].ToString().Trim(), "提取SKU " + e.Message);
                    }
                }
            }
        }
        /// <summary>
        /// 保存SKUID
        /// </summary>
        private void saveJDID()
        {
            // Runs saveJDIDByStyle for every style code this mall lists. Each style handles its
            // own per-SKU failures.
            List<string> styleArr = new List<string>();
            styleArr = UMProductBLL.Instance.GetStyleArr(JDSOPSetting.UNION_MALL_ID);
            if (styleArr.Count > 0)
            {
                foreach (string style in styleArr)
                {
                    saveJDIDByStyle(style);
                }
            }
        }
        #endregion

        #region //更新desc
        /// <summary>
        /// 更新描述
        /// </summary>
        /// <param name="styleid"></param>
        private bool updatehtmldesc(string styleid)
        {
            // For each bound ware id (ukusty) of the style, sends the parent mall's full
            // description HTML as the ware's notes with 360buy.ware.update. The result turns false
            // if any reply lacks ware_update_response or has a non-zero code, but later wares are
            // still sent. A style with no rows returns true.
            bool b = true;
            DataTable tbProducts = UMProductBLL.Instance.JD_Getwaid(styleid).Tables[0];

            foreach (DataRow item in tbProducts.Rows)
            {
                string waid = item["ukusty"].ToString().Trim();//取waid
                WS ws = new WS();
                string method = "360buy.ware.update";
                // The HTML depends only on styleid, yet it is fetched again for every ware.
                string body = ws.Get360BuyAllHtml(JDSOPSetting.UNION_MALL_ID_Fater, styleid);
                // CR, LF and tab characters are removed, double quotes become single quotes, and
                // '#' is dropped, so the text can sit inside the JSON string built below.
                body = body.Replace("\r\n", "");
                body = body.Replace("\n", "");
                body = body.Replace("\t", "");
                body = body.Replace("\r", "");
                body = body.Replace("\"", "'");
                body = body.Replace("#", "");
                // ware_id is inserted without quotes, so ukusty must be numeric text for the body
                // to be valid JSON.
                string urlbody = "{\"ware_id\": " + waid + ",\"notes\":\"" + body + "\"}";

                JDSOPAPI api = new JDSOPAPI();
                string url = api.GetUrlApi2(method, urlbody);
                string resultmgs = string.Empty;

                api.invokeApi(url, ref resultmgs, true);
                // Parse throws on an empty or non-JSON reply. The method then ends with an
                // exception instead of returning false.
                var search = (JObject)(JObject.Parse(resultmgs)["ware_update_response"]); ;
                if (search == null || !(Tools.Instance.Analysis(search["code"].ToString()) == "0")) b = false;
            }
            return b;
        }
        #endregion

        public string uploadphotoToJD(string tiger15Path)
        {
            // Loads the image from disk, re-encodes it to bytes in its own format, and sends the
            // file name with Base64 data through jingdong.imgzone.picture.upload. It returns the
            // text of the picture_url object when that object's code is not "0", and an empty
            // string when it is.
            Image img = Image.FromFile(tiger15Path, true);
            // The file name is everything after the last backslash. A path without one keeps the
            // whole string, because LastIndexOf returns -1 and Substring(0) follows.
            string picture_name = tiger15Path.Substring(tiger15Path.LastIndexOf("\\") + 1);
            byte[] data = ImageToBytes(img);

            int x = BitConverter.ToInt32(data, 0);
            string value = "0x" + Convert.ToString(x, 16);

            // Raw image bytes are turned into Base64 text so the bytes survive the round trip.
            string image_data = Convert.ToBase64String(data);

            string method = "jingdong.imgzone.picture.upload";
            JDSOPAPI api = new JDSOPAPI();

            var body = "{\"picture_name\":\"" + picture_name + "\",\"image_data\":\"" + image_data + "\"}";
            string url = api.GetUrlApi2(method, body);
            string resultmgs = string.Empty;

            api.invokeApi(url, ref resultmgs, true);

            // If the reply has no picture_url property, search is null and reading its code throws
            // to the caller.
            var search = (JObject)(JObject.Parse(resultmgs)["picture_url"]);
            if (!(Tools.Instance.Analysis(search["code"].ToString()) == "0"))
            {
                return search.ToString();
            }
            else
            {
                return "";
            }
        }

        public static byte[] ImageToBytes(Image image)
        {
            // Saves the image into memory in the format it was loaded with, for JPEG, PNG, BMP,
            // GIF or icon. Any other raw format writes nothing, and an empty array is returned.
            System.Drawing.Imaging.ImageFormat format = image.RawFormat;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                if (format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Png))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Gif))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Icon))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Icon);
                }
                byte[] buffer = new byte[ms.Length];
                //Image.Save()会改变MemoryStream的位置，所以需要将MemoryStream的位置设置到开始
                ms.Seek(0, SeekOrigin.Begin);
                // A single Read is enough, because a MemoryStream returns all remaining requested
                // bytes in one call.
                ms.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }
    }
}
