/*
 * Synchronises one mall channel's stock, product export files and mall SKU ids with the
 * marketplace open API, through the ISyncProduct members. Only some interface members do work.
 * UpdateOnhand reads stock rows from UMProductBLL, finds or looks up each SKU's mall id, and
 * pushes the quantity through APIupdateInvy. UploadProduct builds per-colour items in GetItems and
 * writes them to an Excel workbook, or writes a stock CSV. DownloadSku asks the API for each SKU
 * by its outer id and stores the returned ids. API calls build a URL with JDWomenAPI.GetUrlApi2,
 * send it with invokeApi, and treat any body containing "error_response" as a failure. Output
 * files go into a folder named by today's date under Settings.Default.JINDONGItem. Failures are
 * logged through Log and, on the stock path, also emailed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.IO;
using UnionMallBll;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using Newtonsoft.Json;
using UnionMallSync.JDProductInfoSearch;
using UnionMallSync.JDSkuInfoUpdate;
using UnionMallSync.JDSkuInfoSearch;
using UnionMallSync.JDProductIDSearch;
using Newtonsoft.Json.Converters;
using System.Data;
using UnionMallSync.MALLHTML;
using UnionMallSync.Properties;
using Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.Data.Sql;
using Tiger.Common;
using System.Collections;
using DataTable = System.Data.DataTable;

namespace UnionMallSync.JDWomen
{
    /// <summary>
    /// Implements ISyncProduct on top of Handler, which supplies the Log calls used throughout. The
    /// class keeps no fields of its own, so every call reads what it needs from UMProductBLL,
    /// configuration and the API.
    /// </summary>
    public class JDWomenProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员

        /// <summary>
        /// Left empty; the parameterless DownloadSku overload is the one that fetches and stores
        /// mall SKU ids.
        /// </summary>
        public void DownloadSku(string type)
        {
            
        }

        /// <summary>
        /// Returns the description HTML built by loadHtml from the style's stored description and
        /// default colour.
        /// </summary>
        public string GetHtml(string styleID)
        {
            return loadHtml(styleID);
        }

        /// <summary>
        /// The free-shipping, shipping, price, description, image, category and property members
        /// below have empty bodies, so calling them has no effect for this channel.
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
        /// Pushes stock for every style of the channel, one style at a time, through
        /// updateonhandAll.
        /// </summary>
        public void UpdateOnhand()
        {
            updateonhandAll();
        }

        /// <summary>
        /// The argument picks the scope. "ALL" in any letter case pushes every style. A
        /// 15-character value is taken as one SKU code and goes to UpdateOnhandBySku. Any other
        /// value is taken as a style. A null argument throws at ToUpper before any branch runs.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.ToUpper() == "ALL")
                updateonhandAll();
            else if(styleID.Length==15)
                UpdateOnhandBySku(styleID);
            else
                UpdateOnhandbyStyle(styleID);
        }

        public void UpdateDesc()
        {
        }

        public void UpdateDesc(string styleID)
        {
        }

        public void UpdateImage(string styleID)
        {
        }

        /// <summary>
        /// Empty; only the overload that takes a style argument exports products.
        /// </summary>
        public void UploadProduct()
        {
            
        }

        /// <summary>
        /// "ALL" in any case runs the two batch passes in uploadAll. Any other value is one style,
        /// exported to its own .xls through Excel automation. GC.Collect runs before the
        /// single-style export and again after either branch.
        /// </summary>
        public void UploadProduct(string styleID)
        {
            if (styleID.ToUpper() == "ALL")
            {
                uploadAll();
            }
            else
            {
                System.GC.Collect();
                SaveItemToExcel(styleID);
            }
            System.GC.Collect();
        }

        /// <summary>
        /// Fills in mall SKU ids for every style of the channel through saveJDID.
        /// </summary>
        public void DownloadSku()
        {
            saveJDID();
        }

        public void UpdateCategory(string styleID)
        {
        }

        public void UpdateProperties(string styleID)
        {
        }

        /// <summary>
        /// Always returns null; this channel builds no image URLs here.
        /// </summary>
        public string GetImgUrl(string filename, string name)
        {
            return null;
        }

        /// <summary>
        /// Always returns null, so callers get no item dictionary from this channel.
        /// </summary>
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

        #region PrivateMethod

        /// <summary>
        /// Reads the style's stored description and default colour, then passes both, with the
        /// channel's UNION_MALL_ID, to the static UMProductBLL.GetHtmlDesc, which produces the
        /// HTML.
        /// </summary>
        private string loadHtml(string styleID)
        {
            string desc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID);
            string colr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string html = UnionMallBll.UMProductBLL.GetHtmlDesc(JDWomenSetting.UNION_MALL_ID, styleID, colr, desc);
            return html;
        }

        /// <summary>
        /// Makes two passes over GetJDUpdateStyle for UNION_MALL_ID1. Rows returned for flag 0 are
        /// exported one workbook per style. Rows returned for flag 1 are written together into one
        /// tab-separated stock file. Either pass is skipped when its query returns null or no rows.
        /// </summary>
        private void uploadAll()
        {
            DataTable addstyles = UMProductBLL.Instance.GetJDUpdateStyle(JDWomenSetting.UNION_MALL_ID1, 0);
            if (addstyles != null)
                if (addstyles.Rows.Count > 0)
                {
                    foreach (DataRow r in addstyles.Rows)
                    {
                        // Each style has its own try, so a failed export is logged with the style
                        // id and the loop goes on to the next style.
                        try
                        {
                            GC.Collect();
                            SaveItemToExcel(r["styleid"].ToString());
                        }
                        catch (Exception ex)
                        {
                            Log(r["styleid"].ToString() + ex.Message, "F");

                        }
                    }
                }

            // The second query (flag 1) gives rows that have "skun" and "onhand" columns; they are
            // written as SKU-and-quantity lines, not as workbooks.
            DataTable updatestyles = UMProductBLL.Instance.GetJDUpdateStyle(JDWomenSetting.UNION_MALL_ID1, 1);
            if (updatestyles != null)
                if (updatestyles.Rows.Count > 0)
                {
                    string m_Path = Settings.Default.JINDONGItem;
                    string filepath = string.Empty;
                    string strdata = string.Empty;
                    // Today's date as yyyyMMdd is appended straight to the setting with no
                    // separator added, so the setting must end with its own path separator for the
                    // folder to land inside it.
                    m_Path = m_Path + System.DateTime.Today.ToString("yyyyMMdd");
                    if (!Directory.Exists(m_Path))
                    {
                        Directory.CreateDirectory(m_Path);
                    }
                    // The file is named from the current month, day, hour and minute. The writer
                    // is opened with append false, so a second run within the same minute replaces
                    // the earlier file.
                    filepath = m_Path + "\\" + System.DateTime.Now.ToString("MMddhhmm") + ".CSV";

                    try
                    {
                        System.IO.StreamWriter SW;
                        // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark.
                        // Columns are separated by tabs even though the file ends in .CSV.
                        SW = new System.IO.StreamWriter(filepath, false, System.Text.Encoding.Unicode);
                        strdata = "商品SKU\t库存\t";
                        SW.WriteLine(strdata);

                        foreach (DataRow Style in updatestyles.Rows)
                        {
                            strdata = "";
                            // The SKU value is followed by "|" and then the tab; the product
                            // exports in this class mark their key columns the same way.
                            strdata += Style["skun"].ToString() + "|\t";
                            strdata += Style["onhand"].ToString() + "\t";

                            if (strdata != "")
                                SW.WriteLine(strdata);
                        }

                        SW.Dispose();
                        SW.Close();
                    }
                    catch
                    {

                    }
                }
        }

        /// <summary>
        /// Builds one JDItem per distinct colour of the style, each holding its own size list.
        /// Prices are formatted with two decimals. The original price loses any ".00", so 399.00
        /// becomes "399" while 399.50 stays "399.50". The title is the fixed brand prefix, the
        /// title head, the style name and the first 8 characters of the style id, with all spaces
        /// removed. A style id shorter than 8 characters throws ArgumentOutOfRangeException at
        /// Substring.
        /// </summary>
        private List<JDItem> GetItems(string styleID)
        {
            List<JDItem> Items = new List<JDItem>();
            string title = "";
            string curr = UnionMallBll.UMProductBLL.Instance.GetstylePrice(JDWomenSetting.UNION_MALL_ID, styleID).ToString("f2");
            string ori = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(JDWomenSetting.UNION_MALL_ID, styleID).ToString("f2");
            ori = ori.Replace(".00", "");
            string htmlDesc;
            string backdate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            title = "Selbevo/"+UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
            title = title.Replace(" ", "");
            htmlDesc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID);
            // The stock filter comes from appSettings "JingDongInvyFilter" and goes to
            // GetStyleWSInvy. If the key is absent, ToString on null throws; if the value is not
            // an integer, int.Parse throws FormatException.
            int InvyFilter = int.Parse(ConfigurationManager.AppSettings["JingDongInvyFilter"].ToString());
            List<UmSkun> SkuArr = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID, JDWomenSetting.UNION_MALL_ID, InvyFilter);
            List<UmSkun> SkuColrArr = new List<UmSkun>();
            // Each SKU's current stock is stored for UNION_MALL_ID before any item is built.
            // Calling GetItems therefore records inventory even when the export that called it
            // fails later.
            foreach (UmSkun sk in SkuArr)
            {
                UnionMallBll.UMProductBLL.Instance.SaveItemInvy(JDWomenSetting.UNION_MALL_ID, sk.SkunID, (int)sk.Onhand);
            }
 
            // Collects the distinct colours in first-seen order by a linear scan of the list built
            // so far; SKUs coloured 01, 01, 02 give [01, 02]. The entries hold only a colour id
            // and name.
            foreach (UmSkun sk in SkuArr)
            {
                bool IsExists = false;
                foreach (UmSkun sc in SkuColrArr)
                {
                    if (sc.ColorID == sk.ColorID)
                    {
                        IsExists = true;
                        break;
                    }
                }
                if (IsExists == false)
                {
                    SkuColrArr.Add(new UmSkun(sk.ColorID, sk.ColorName));
                }
            }
            foreach (UmSkun sc in SkuColrArr)
            {
                JDItem Item = new JDItem();
                // The item code is the style id with the colour id appended. Column 2 of the
                // workbook and the first column of SaveItem use the same value.
                Item.code = styleID + sc.ColorID;
                Item.colr = sc.ColorID;
                Item.colrName = sc.ColorName;
                Item.name = title + sc.ColorName;
                // The main image is looked up on the photo share as the 1000x1000 file for this
                // style and colour. When that file does not exist, the path switches to the _B2C
                // variant without checking whether that one exists.
                Item.url = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, sc.ColorID);
                if (!System.IO.File.Exists(Item.url))
                {
                    Item.url = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_1_1000_1000_B2C.jpg", styleID, sc.ColorID);
                }
                Item.ori = ori;
                Item.curr = curr;
                // A new WS instance is created for every colour to fetch the full description HTML
                // for style plus colour. Line feeds are stripped so each item's HTML stays on one
                // output line in the tab-separated export.
                WS ws = new WS();
                Item.htmlDesc = ws.Get360BuyAllHtml(JDWomenSetting.UNION_MALL_ID1, styleID + sc.ColorID);
                Item.htmlDesc = Item.htmlDesc.Replace("\n","");

                // Gathers this colour's SKUs, skipping any SkunID already taken. With SKUs (A,01),
                // (B,02), (C,01) and colour 01, the list becomes A then C. Because every colour
                // came from SkuArr, each item ends with at least one size.
                List<UmSkun> skucolrarr = new List<UmSkun>();
                foreach (UmSkun skc in SkuArr)
                {
                    bool IsExists = false;
                    foreach (UmSkun skz in skucolrarr)
                    {
                        if (skz.SkunID == skc.SkunID)
                        {
                            IsExists = true;
                            break;
                        }
                    }
                    if (!IsExists)
                    {
                        if (skc.ColorID == Item.colr)
                        {
                            skucolrarr.Add(new UmSkun(skc.StyleID, skc.SkunID, skc.Onhand, skc.ColorID, skc.SizeID, skc.ColorName, skc.SizeName, skc.Price));
                        }
                    }
                }
                foreach (UmSkun sk in skucolrarr)
                {
                    // Only size id, size name and stock are carried into the item; the SKU's price
                    // and style fields are dropped.
                    Item.SkunArr.Add(new JDSku(sk.SizeID, sk.SizeName, sk.Onhand));
                }
                Items.Add(Item);
                
            }

            return Items;
        }

        #region 导出Excel
        /// <summary>
        /// Writes one style to styleID.xls through Excel automation. Row 1 holds 18 formatted
        /// headers. Then each size of each colour gets one data row, and columns 1 to 13 are merged
        /// down across that colour's rows. The finally block closes the workbook without saving a
        /// second time and calls Quit, even when building or saving throws.
        /// </summary>
        private void SaveItemToExcel(string styleID)
        {
            Application excel = new ApplicationClass();
            if (excel == null)
            {
                return;
            }
            Workbook wBook = null;
            try
            {
            string m_Path = Settings.Default.JINDONGItem;
            string filepath = string.Empty;
            string strdata = string.Empty;
            m_Path = m_Path + System.DateTime.Today.ToString("yyyyMMdd");
            if (!Directory.Exists(m_Path))
            {
                Directory.CreateDirectory(m_Path);
            }
            filepath = m_Path + "\\" + styleID + ".xls";
            Workbooks wBooks = excel.Workbooks;
            // xlWBATWorksheet creates a workbook with a single worksheet. Worksheets is indexed
            // from 1.
            wBook = wBooks.Add(XlWBATemplate.xlWBATWorksheet);
            Worksheet wSheet = (Worksheet)wBook.Worksheets[1];
            // NumberFormatLocal "@" formats every cell as text, so codes and prices keep the exact
            // strings written into them instead of being converted to numbers.
            wSheet.Cells.NumberFormatLocal = "@";
            // With alerts off, SaveAs replaces a same-named file from an earlier run that day
            // instead of stopping at a prompt.
            excel.DisplayAlerts = false;
            // Each header cell gets the same five steps: its text, fill colour index 15, autofit
            // of its column, centred alignment and bold font. The block repeats for columns 1
            // through 18.
            wSheet.Cells[1, 1] = "序号";
            Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 1];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 2] = "货号";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 2];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 3] = "商品标题";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 3];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 4] = "商品主图";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 4];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 5] = "代码";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 5];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 6] = "京东价格";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 6];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 7] = "价格";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 7];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 8] = "市场价";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 8];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 9] = "进货价";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 9];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 10] = "重量";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 10];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 11] = "包装尺寸";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 11];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 12] = "品牌";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 12];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 13] = "颜色";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 13];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 14] = "尺码";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 14];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 15] = "库存";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 15];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 16] = "商品编码";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 16];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 17] = "外部SKU";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 17];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            wSheet.Cells[1, 18] = "类型";
            range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[1, 18];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            string style = styleID;
            List<JDItem> Items = GetItems(style);
            // Clien is the first sheet row of the current colour and starts at 2, under the
            // header. spans counts the data rows written so far, so each data row lands on row
            // spans + 2.
            int Clien = 2;
            int mergeArea = 0;
            int spans = 0;
            // Column 1 receives the loop index i, so sequence numbers start at 0 on the first
            // colour.
            for (int i = 0; i < Items.Count; i++)
            {
                for (int j = 0; j < Items[i].SkunArr.Count; j++)
                {
                    wSheet.Cells[spans + 2, 1] = i;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 1];
                    range = ranReset(range);

                    wSheet.Cells[spans + 2, 2] = style + Items[i].colr;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 2];
                    range = ranReset(range);

                    wSheet.Cells[spans + 2, 3] = Items[i].name;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 3];
                    range = ranReset(range);
                    // The share-host prefix of the image path is swapped for the web image base,
                    // so the sheet holds a URL instead of a network path.
                    wSheet.Cells[spans + 2, 4] = Items[i].url.Replace(@"\\fileserver.example",@"http://images.shop.example");
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 4];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 5] = Items[i].htmlDesc;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 5];
                    range = ranReset(range);
                    // The current price goes into both column 6 and column 7, and the original
                    // price into column 8. Column 9 is left blank. Columns 10, 11 and 12 get the
                    // same literal weight, package size and brand on every row.
                    wSheet.Cells[spans + 2, 6] = Items[i].curr;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 6];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 7] = Items[i].curr;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 7];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 8] = Items[i].ori;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 8];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 9] = "";
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 9];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 10] = "1";
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 10];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 11] = "400-500-300";
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 11];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 12] = "Selbevo/雅集";
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 12];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 13] = Items[i].colrName;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 13];
                    range = ranReset(range);
                    // Columns 14, 15 and 17 differ from row to row within a colour: size name,
                    // that size's stock, and the external SKU code.
                    wSheet.Cells[spans + 2, 14] = Items[i].SkunArr[j].sizeName;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 14];
                    range = ranReset(range);
                    wSheet.Cells[spans + 2, 15] = Items[i].SkunArr[j].onhand;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 15];
                    range = ranReset(range);
                    // The external SKU code is style, then colour id, then size id; it is built
                    // from ids, not from names.
                    wSheet.Cells[spans + 2, 17] = style + Items[i].colr + Items[i].SkunArr[j].size;
                    range = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[spans + 2, 17];
                    range = ranReset(range);
                    spans++;
                }
                // mergeArea is this colour's last row. With sizes 3 and 2, colour 0 covers rows 2
                // to 4 (2 + 3 - 1), Clien moves to 5, and colour 1 covers rows 5 to 6.
                mergeArea = Clien + Items[i].SkunArr.Count - 1;
                // Only columns 1 to 13 are merged. The per-size columns 14, 15 and 17 stay one
                // cell per row.
                wSheet = rangeMerge(wSheet, Clien, 1, mergeArea, 1);
                wSheet = rangeMerge(wSheet, Clien, 2, mergeArea, 2);
                wSheet = rangeMerge(wSheet, Clien, 3, mergeArea, 3);
                wSheet = rangeMerge(wSheet, Clien, 4, mergeArea, 4);
                wSheet = rangeMerge(wSheet, Clien, 5, mergeArea, 5);
                wSheet = rangeMerge(wSheet, Clien, 6, mergeArea, 6);
                wSheet = rangeMerge(wSheet, Clien, 7, mergeArea, 7);
                wSheet = rangeMerge(wSheet, Clien, 8, mergeArea, 8);
                wSheet = rangeMerge(wSheet, Clien, 9, mergeArea, 9);
                wSheet = rangeMerge(wSheet, Clien, 10, mergeArea, 10);
                wSheet = rangeMerge(wSheet, Clien, 11, mergeArea, 11);
                wSheet = rangeMerge(wSheet, Clien, 12, mergeArea, 12);
                wSheet = rangeMerge(wSheet, Clien, 13, mergeArea, 13);
                Clien=mergeArea + 1;
            }
            // Only the path is given; the remaining SaveAs arguments are Type.Missing, so Excel's
            // defaults apply.
            wSheet.SaveAs(filepath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                if (wBook != null)
                    wBook.Close(false, Type.Missing, Type.Missing);
                excel.Quit();
            }
        }

        /// <summary>
        /// The first pair of arguments goes to Cells as (row, column), and so does the second.
        /// Callers pass the colour's first and last rows together with a single column, which gives
        /// a vertical block. Merge(false) joins the whole block into one cell and keeps only the
        /// top-left value. The sheet itself is returned, so callers can reassign it in a chain.
        /// </summary>
        private Worksheet rangeMerge(Worksheet worksheet, int begincol, int beginrow, int endcol, int endrow)
        {
            Microsoft.Office.Interop.Excel.Range range = worksheet.get_Range(worksheet.Cells[begincol, beginrow], worksheet.Cells[endcol, endrow]);
            range.Select();
            range.Merge(false);
            return worksheet;
        }

        /// <summary>
        /// Autofits the cell's entire column and centres the cell, then hands back the same range.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            return range;
        }
        #endregion
        /// <summary>
        /// Public, tab-separated alternative to the workbook export. It writes a header and then
        /// one line per colour item to styleID.CSV in today's folder. Each line holds the item
        /// code, title, colour, prices, image path, packed size stock and HTML. Any exception,
        /// including one from GetItems, ends the export without reaching the caller.
        /// </summary>
        public void SaveItem(string styleID)
        {
            System.GC.Collect();
            string m_Path = Settings.Default.JINDONGItem;
            string filepath = string.Empty;
            string strdata = string.Empty;
            m_Path = m_Path + System.DateTime.Today.ToString("yyyyMMdd");
            if (!Directory.Exists(m_Path))
            {
                Directory.CreateDirectory(m_Path);
            }
            // The file name depends only on the style, so a second export of the same style on the
            // same day overwrites the first.
            filepath = m_Path + "\\" + styleID + ".CSV";

            try
            {

                System.IO.StreamWriter SW;
                SW = new System.IO.StreamWriter(filepath, false, System.Text.Encoding.Unicode);
                strdata = "款号\t名称\t颜色\t颜色名称\t原价\t现价\t默认产品图\t尺码库存\tHtml描述";
                SW.WriteLine(strdata);
                List<JDItem> Items = GetItems(styleID);
                foreach (JDItem Style in Items)
                {

                    strdata = "";
                    // The code and colour columns end with "|" before the tab, the same key
                    // marking used by the other exports.
                    strdata += styleID + Style.colr + "|\t";
                    strdata += Style.name + "\t";

                    strdata += Style.colr + "|\t";
                    strdata += Style.colrName + "\t";
                    strdata += Style.ori + "\t";
                    strdata += Style.curr + "\t";



                    strdata += Style.url + "\t";

                    // All sizes are packed into one column as name-stock pairs, each ended by ";".
                    // Size S with 3 and size M with 0 give "S-3;M-0;".
                    foreach(JDSku sk in Style.SkunArr)
                    {
                        strdata += sk.sizeName + "-" + sk.onhand + ";";
                    }

                    strdata += "\t";



                    // The HTML was stripped of line feeds in GetItems, so the item still takes a
                    // single line here.
                    strdata += Style.htmlDesc + "\t";


                    if (strdata != "")
                        SW.WriteLine(strdata);
                }

                SW.Dispose();
                SW.Close();

                
            }
            catch
            {

            }


        }
        /// <summary>
        /// Writes the rows of GetJDInvyDt into a stock file in today's folder, with style, size
        /// name, quantity and colour name per line. The file uses the same minute-based name as the
        /// batch stock file in uploadAll, so the two can overwrite each other within the same
        /// minute. A null or empty table writes nothing.
        /// </summary>
        private void UpdateInvy()
        {
            DataTable Invy = UMProductBLL.Instance.GetJDInvyDt();

            if (Invy != null)
                if (Invy.Rows.Count > 0)
                {
                    string m_Path = Settings.Default.JINDONGItem;
                    string filepath = string.Empty;
                    string strdata = string.Empty;
                    m_Path = m_Path + System.DateTime.Today.ToString("yyyyMMdd");
                    if (!Directory.Exists(m_Path))
                    {
                        Directory.CreateDirectory(m_Path);
                    }
                    filepath = m_Path + "\\" + System.DateTime.Now.ToString("MMddhhmm") + ".CSV";

                    try
                    {
                        System.IO.StreamWriter SW;
                        SW = new System.IO.StreamWriter(filepath, false, System.Text.Encoding.Unicode);
                        strdata = "商品货号\t尺码名称\t库存\t颜色\t";
                        SW.WriteLine(strdata);

                        foreach (DataRow Style in Invy.Rows)
                        {
                            strdata = "";
                            strdata += Style["style"].ToString() + "|\t";
                            strdata += Style["sizename"].ToString() + "\t";
                            strdata += Style["onhand"].ToString() + "\t";
                            strdata += Style["colrname"].ToString() + "\t";

                            if (strdata != "")
                                SW.WriteLine(strdata);
                        }

                        SW.Dispose();
                        SW.Close();
                    }
                    catch
                    {

                    }
                }
        }

        /// <summary>
        /// Pushes stock for every row that UpLoadItem returns for this style, with arguments "N"
        /// and 2. When mappings exist in GetMallIDDT, each mapped mall id gets the row's quantity.
        /// Otherwise the API is asked for the SKU by its outer id; the quantity is pushed to the
        /// returned sku_id, and the ids are stored so later runs take the mapped branch. Each row
        /// has its own try, so a failing row is logged and emailed and the next row still runs.
        /// </summary>
        private void UpdateOnhandbyStyle(string style)
        {
            DataTable Items = UnionMallBll.UMProductBLL.Instance.UpLoadItem(JDWomenSetting.UNION_MALL_ID, style, "N", 2);
            if (Items != null)
            {
                if (Items.Rows.Count > 0)
                {
                    foreach (DataRow r in Items.Rows)
                    {
                        try
                        {
                            DataTable Skus = UMProductBLL.Instance.GetMallIDDT(JDWomenSetting.UNION_MALL_ID1, r["skun"].ToString());

                            if (Skus.Rows.Count > 0)
                            {
                                foreach(DataRow m in Skus.Rows)
                                {
                                    // The row's "rstamp" must parse as a Guid. If it does not, the
                                    // constructor throws into this row's catch, and that row is
                                    // reported as failed.
                                    APIupdateInvy(m["ukusku"].ToString(), r["onhand"].ToString(), r["skun"].ToString(), new Guid(r["rstamp"].ToString()));
                                }

                            }
                            else
                            {
                                string method = "360buy.sku.custom.get";

                                string json = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";

                                // The request JSON is built by string concatenation, so the skun
                                // value is inserted as-is between quotes.
                                string jsonval = "{\"fields\":\"" + json + "\",\"outer_id\":\"" + r["skun"].ToString() + "\"}";

                                JDWomenAPI jd = new JDWomenAPI();

                                string url = jd.GetUrlApi2(method, jsonval);

                                string responseString = string.Empty;

                                jd.invokeApi(url, ref responseString, true);

                                // A response counts as successful only when "error_response"
                                // appears nowhere in its body. The result is then read from
                                // "sku_custom_get_response".
                                if (responseString.Contains("error_response") == false)
                                {
                                    Newtonsoft.Json.Linq.JObject json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["sku_custom_get_response"];

                                    // After Analysis, only a code of "0" is acted on. Any other
                                    // code leaves the row without a push, a log entry or a mail.
                                    if (Tools.Instance.Analysis(json_result["code"].ToString()) == "0")
                                    {
                                        // An empty "sku" means the marketplace has no SKU with
                                        // this outer id, so nothing is pushed and no mapping is
                                        // saved.
                                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis(json_result["sku"].ToString())))
                                        {

                                            Newtonsoft.Json.Linq.JObject sku = (Newtonsoft.Json.Linq.JObject)json_result["sku"];

                                            APIupdateInvy(Tools.Instance.Analysis(sku["sku_id"].ToString()), r["onhand"].ToString(), r["skun"].ToString(), new Guid(r["rstamp"].ToString()));
                                            // Stores ware_id and sku_id against the trimmed skun.
                                            // The next run finds this mapping through GetMallIDDT
                                            // and skips the lookup.
                                            UMProductBLL.Instance.SaveStyleOutID(JDWomenSetting.UNION_MALL_ID1, Tools.Instance.Analysis(sku["ware_id"].ToString()), r["skun"].ToString().Trim(), Tools.Instance.Analysis(sku["sku_id"].ToString()));
                                        }

                                    }

                                }
                                else
                                {
                                    // The API's own error text in zh_desc is logged with status
                                    // "F". It is also mailed, using the three GetEmailRole lookups
                                    // ("F", "T", "C") as the address arguments of SendMail.
                                    Newtonsoft.Json.Linq.JObject error_json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["error_response"];
                                    Log(r["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString()), "F");
                                    string body = string.Empty;
                                    body = r["skunid"].ToString() + "更新库存失败,提取SKU：</br>错误信息：" + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString());
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "京东女装更新库存失败API出错", body);

                                }

                            }

                        }
                        catch (Exception ex)
                        {
                            // Any exception in this row is logged together with the skun and
                            // mailed with the exception message. Then the loop goes on.
                            Log(r["skun"].ToString() + "提取京东ID出错 " + ex.Message, "F");
                            string body = string.Empty;
                            body = r["skun"].ToString().Trim() + "更新库存失败,提取京东ID出错：</br>错误信息：" + ex.Message.ToString();
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "京东女装更新库存失败API出错", body);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes stock for one 15-character SKU code. The item query uses the code's first 11
        /// characters, and only rows whose skun contains the full code are kept. After that, the
        /// mapping lookup, the API fallback and the push work exactly as in UpdateOnhandbyStyle.
        /// This method has no try, so any exception, including one from the push, reaches the
        /// caller.
        /// </summary>
        private void UpdateOnhandBySku(string skun)
        {
            DataTable Items = UnionMallBll.UMProductBLL.Instance.UpLoadItem(JDWomenSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
            if (Items != null)
            {
                if (Items.Rows.Count > 0)
                {
                    foreach (DataRow r in Items.Rows)
                    {
                        // Contains, not equality, is used, so a stored skun that holds the code
                        // with extra characters around it still matches.
                        if (r["skun"].ToString().Contains(skun))
                        {
                            DataTable Skus = UMProductBLL.Instance.GetMallIDDT(JDWomenSetting.UNION_MALL_ID1, r["skun"].ToString());

                            if (Skus.Rows.Count > 0)
                            {
                                foreach (DataRow m in Skus.Rows)
                                {
                                    APIupdateInvy(m["ukusku"].ToString(), r["onhand"].ToString(), r["skun"].ToString(), new Guid(r["rstamp"].ToString()));
                                }

                            }
                            else
                            {
                                string method = "360buy.sku.custom.get";

                                string json = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";

                                string jsonval = "{\"fields\":\"" + json + "\",\"outer_id\":\"" + r["skun"].ToString() + "\"}";

                                JDWomenAPI jd = new JDWomenAPI();

                                string url = jd.GetUrlApi2(method, jsonval);

                                string responseString = string.Empty;

                                jd.invokeApi(url, ref responseString, true);

                                if (responseString.Contains("error_response") == false)
                                {
                                    Newtonsoft.Json.Linq.JObject json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["sku_custom_get_response"];

                                    if (Tools.Instance.Analysis(json_result["code"].ToString()) == "0")
                                    {
                                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis(json_result["sku"].ToString())))
                                        {

                                            Newtonsoft.Json.Linq.JObject sku = (Newtonsoft.Json.Linq.JObject)json_result["sku"];

                                            APIupdateInvy(Tools.Instance.Analysis(sku["sku_id"].ToString()), r["onhand"].ToString(), r["skun"].ToString(), new Guid(r["rstamp"].ToString()));
                                            UMProductBLL.Instance.SaveStyleOutID(JDWomenSetting.UNION_MALL_ID1, Tools.Instance.Analysis(sku["ware_id"].ToString()), r["skun"].ToString().Trim(), Tools.Instance.Analysis(sku["sku_id"].ToString()));
                                        }

                                    }

                                }
                                else
                                {
                                    Newtonsoft.Json.Linq.JObject error_json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["error_response"];
                                    Log(r["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString()), "F");
                                    string body = string.Empty;
                                    body = r["skunid"].ToString().Trim() + "更新库存失败,提取SKU：</br>错误信息：" + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString());
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "京东女装更新库存失败API出错", body);

                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one stock update and records its outcome. An empty mallid makes the call do
        /// nothing. On code "0", the quantity is saved for UNION_MALL_ID, GetSku is called with the
        /// mall id, and an invy log entry "Y" is written. On any failure, an "F" invy log entry
        /// holds the reason, and mail is sent unless the failure text matches one of the excluded
        /// phrases.
        /// </summary>
        private void APIupdateInvy(string mallid,string onhand,string skunid,Guid stamp)
        {
            if (!string.IsNullOrEmpty(mallid))
            {
                string method = "360buy.sku.stock.update";

                // quantity is sent as a JSON string, with outer_id and sku_id alongside. Later,
                // onhand also goes through int.Parse, so a value that is not numeric throws
                // FormatException once a response has arrived.
                string json = "{\"outer_id\":\"" + skunid + "\",\"quantity\":\"" + onhand + "\",\"sku_id\":\"" + mallid + "\"}";
                JDWomenAPI jd = new JDWomenAPI();
                string url = jd.GetUrlApi2(method, json);
                string responseString = string.Empty;

                jd.invokeApi(url, ref responseString, true);

                if (responseString.Contains("error_response") == false)
                {
                    Newtonsoft.Json.Linq.JObject json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["ware_sku_stock_update_response"];

                    // The success check reads "code" under "ware_sku_stock_update_response". The
                    // error branch below reads "error_response" instead.
                    if (Tools.Instance.Analysis(json_result["code"].ToString()) == "0")
                    {
                        Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand + " 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveItemInvy(JDWomenSetting.UNION_MALL_ID, skunid, int.Parse(onhand));
                        UMProductBLL.Instance.GetSku(JDWomenSetting.UNION_MALL_ID1, skunid, mallid, "0");
                        UMProductBLL.Instance.SaveInvyLog(JDWomenSetting.UNION_MALL_CHANNEL, skunid, stamp, int.Parse(onhand), "Y", "");

                    }
                    else
                    {
                        Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(json_result["code"].ToString()), "F 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveInvyLog(JDWomenSetting.UNION_MALL_CHANNEL, skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(json_result["code"].ToString()));
                        // No mail is sent when zh_desc says the SKU does not belong to this
                        // merchant; the log and invy log entries are still written.
                        if (!Tools.Instance.Analysis(json_result["zh_desc"].ToString().Trim()).Contains("不属于这个商家"))
                        {
                            string body = string.Empty;
                            body = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(json_result["code"].ToString());
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "京东女装更新库存失败API出错", body);

                        }
                    }

                }
                else
                {
                    // In the error_response branch, mail is suppressed in two cases: when the text
                    // says the SKU does not belong to this merchant, and when it says the SKU has
                    // already been deleted.
                    Newtonsoft.Json.Linq.JObject error_json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["error_response"];
                    Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString()), "F 时间戳:" + stamp.ToString());
                    UMProductBLL.Instance.SaveInvyLog(JDWomenSetting.UNION_MALL_CHANNEL, skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString()));
                    if (!Tools.Instance.Analysis(error_json_result["zh_desc"].ToString().Trim()).Contains("不属于这个商家") && !Tools.Instance.Analysis(error_json_result["zh_desc"].ToString().Trim()).Contains("已经删除"))
                    {
                        string body = string.Empty;
                        body = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString());
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "京东女装更新库存失败API出错", body);

                    }

                }

            }
        }
        /// <summary>
        /// Pages through wares in state "selling" that were created in the last 80 days. It passes
        /// each page's ware ids to SearchSkuIDByWare. The signature is the MD5 of App_Key, the
        /// vender id, a random non-negative int sent as timestamp, and App_Key again. One signature
        /// and timestamp serve every page call.
        /// </summary>
        private void searchProductID()
        {
            WareIdSearchServiceImplService ware = new WareIdSearchServiceImplService();

            Random r = new Random();
            string key = JDWomenSetting.App_Key;
            string timestamp = r.Next().ToString();
            string sign = JDWomenAPI.GetMD5(key + JDWomenSetting.venderID.ToString() + timestamp + key);
            string wareName="";
            string state="selling";
            string createdStart;
            string createdEnd;
            string pageNo;
            string pageSize;
            wareIdInfo wares;
            DateTime date = DateTime.Now;
            date = date.AddDays(-80);
            createdStart = date.ToString("yyyy-MM-dd HH:mm:ss");
            date = DateTime.Now;
            createdEnd = date.ToString("yyyy-MM-dd HH:mm:ss");
            pageNo = "1";
            pageSize = "20";
            // The first call is made only to learn wareTotal. Page 1 is then requested again
            // inside the loop.
            wares = ware.searchWareIdInfo(sign, timestamp, JDWomenSetting.venderID, wareName, "", state, createdStart, createdEnd, pageNo, pageSize);
            if (wares.apiResult.success)
            {
                // The page count is wareTotal / 20 + 1 with integer division: a total of 45 gives
                // 3 pages, and a total of 40 also gives 3.
                for (int i = wares.wareTotal / 20 + 1, a = 1; a <= i; a++)
                {
                    pageNo = a.ToString();
                    wares = ware.searchWareIdInfo(sign, timestamp, JDWomenSetting.venderID, wareName, "", state, createdStart, createdEnd, pageNo, pageSize);
                    SearchSkuIDByWare(wares.wareIdList);
                }
            }
        }

        /// <summary>
        /// Requests the listed ware fields for the given ware ids, signed the same way as the other
        /// search calls.
        /// </summary>
        private void searchProductInfo(string[] wareIDList)
        {
            WareInfoSearchServiceImplService ware = new WareInfoSearchServiceImplService();


           
            Random r = new Random();
            string key = JDWomenSetting.App_Key;
            string timestamp = r.Next().ToString();
            string sign = JDWomenAPI.GetMD5(key + JDWomenSetting.venderID.ToString() + timestamp + key);
            string fieldList = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime";
            wareInfo wareinfo = ware.searchWareInfo(sign, timestamp, JDWomenSetting.venderID, wareIDList, fieldList);
        }

        /// <summary>
        /// Asks the SKU search service for the given SKU ids, using type "JD_SKU" and the same
        /// style of signature.
        /// </summary>
        private void SearchSkuIDBySku(string[] skuIDList)
        {
            SkuInfoSearchServiceImplService sku = new SkuInfoSearchServiceImplService();

            Random r = new Random();
            string key = JDWomenSetting.App_Key;
            string timestamp = r.Next().ToString();
            string sign = JDWomenAPI.GetMD5(key + JDWomenSetting.venderID.ToString() + timestamp + key);
            string type = "JD_SKU";
            string fieldList = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime";
            skuInfoDetail skuinfo = sku.searchSkuInfo(sign, timestamp, JDWomenSetting.venderID, type, skuIDList, fieldList);
        }
        /// <summary>
        /// Asks the SKU search service for every SKU under the given ware ids, using type
        /// "JD_WARE". When the result reports success, updateJDOutID runs for each returned skuId
        /// with the literal value shown as its new outer id.
        /// </summary>
        private void SearchSkuIDByWare(string[] wareIDList)
        {
            SkuInfoSearchServiceImplService sku = new SkuInfoSearchServiceImplService();

            Random r = new Random();
            string key = JDWomenSetting.App_Key;
            string timestamp = r.Next().ToString();
            string sign = JDWomenAPI.GetMD5(key + JDWomenSetting.venderID.ToString() + timestamp + key);
            string type = "JD_WARE";
            string fieldList = "skuId,outerSkuId,wareId,skuStocks,jdSkuPrice,createdTime,modifiedTime,skuName";
            skuInfoDetail skuinfo = sku.searchSkuInfo(sign, timestamp, JDWomenSetting.venderID, type, wareIDList, fieldList);
            if (skuinfo.apiResult.success)
            {
                foreach (skuInfo sk in skuinfo.skuInfoList)
                {
                    updateJDOutID(sk.skuId, "123456");
                }
            }
        }

        /// <summary>
        /// Sets the outerSkuId field of the marketplace SKU jdID to skunID through the update
        /// service, signed like the other service calls.
        /// </summary>
        private void updateJDOutID(string jdID, string skunID)
        {
            SkuInfoUpdateServiceImplService sku = new SkuInfoUpdateServiceImplService();

            Random r = new Random();
            string key = JDWomenSetting.App_Key;
            string timestamp = r.Next().ToString();
            string sign = JDWomenAPI.GetMD5(key + JDWomenSetting.venderID.ToString() + timestamp + key);
            string field = "outerSkuId";
            JDSkuInfoUpdate.apiResult f = sku.updateSkuInfo(sign, timestamp, JDWomenSetting.venderID, jdID, field, skunID);

        }

        /// <summary>
        /// Runs UpdateOnhandbyStyle for each style listed for UNION_MALL_ID, in list order.
        /// Row-level errors are caught inside that method. An exception from its UpLoadItem query
        /// is outside that try, though, so it stops the remaining styles.
        /// </summary>
        private void updateonhandAll()
        {
            List<string> styleArr = new List<string>();
            styleArr = UMProductBLL.Instance.GetStyleArr(JDWomenSetting.UNION_MALL_ID);

            if (styleArr.Count > 0)
            {
                foreach (string s in styleArr)
                {
                    UpdateOnhandbyStyle(s);
                }
            }
        }

        /// <summary>
        /// Looks up each item of the style on the marketplace by its trimmed skunid. A non-empty
        /// sku_id is recorded with GetSku, and the ware and SKU ids are saved with SaveStyleOutID.
        /// When the API returns code "0" but no sku, SaveJDSkuStat marks the item with "1". Errors
        /// are logged, and exceptions are also saved with SaveLog; this path sends no mail.
        /// </summary>
        public void saveJDIDByStyle(string styleid)
        {
            DataTable ms = UnionMallBll.UMProductBLL.Instance.GetYouLeItem(JDWomenSetting.UNION_MALL_ID, styleid);
            if (ms != null)
            {
                if (ms.Rows.Count > 0)
                {
                    foreach (DataRow r in ms.Rows)
                    {
                        try
                        {
                            string method = "360buy.sku.custom.get";

                            string json = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";

                            string jsonval = "{\"fields\":\"" + json + "\",\"outer_id\":\"" + r["skunid"].ToString().Trim() + "\"}";
                            JDWomenAPI jd = new JDWomenAPI();

                            string url = jd.GetUrlApi2(method, jsonval);

                            string responseString = string.Empty;

                            jd.invokeApi(url, ref responseString, true);

                            if (responseString.Contains("error_response") == false)
                            {
                                Newtonsoft.Json.Linq.JObject json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["sku_custom_get_response"];

                                if (Tools.Instance.Analysis(json_result["code"].ToString()) == "0")
                                {
                                    if (!string.IsNullOrEmpty(Tools.Instance.Analysis(json_result["sku"].ToString())))
                                    {

                                        Newtonsoft.Json.Linq.JObject sku = (Newtonsoft.Json.Linq.JObject)json_result["sku"];

                                        // A sku object with an empty sku_id is skipped without any
                                        // status being saved.
                                        if(!string.IsNullOrEmpty(Tools.Instance.Analysis(sku["sku_id"].ToString())))
                                        {
                                            UMProductBLL.Instance.GetSku(JDWomenSetting.UNION_MALL_ID1, r["skunid"].ToString().Trim(), Tools.Instance.Analysis(sku["sku_id"].ToString()), "0");
                                            UMProductBLL.Instance.SaveStyleOutID(JDWomenSetting.UNION_MALL_ID1, Tools.Instance.Analysis(sku["ware_id"].ToString()), r["skunid"].ToString().Trim(), Tools.Instance.Analysis(sku["sku_id"].ToString()));
                                        }
                                    }
                                    else
                                    {
                                        UnionMallBll.UMProductBLL.Instance.SaveJDSkuStat(JDWomenSetting.UNION_MALL_ID1, r["skunid"].ToString().Trim(), "1");
                                    }
                                }

                            }
                            else
                            {
                                Newtonsoft.Json.Linq.JObject error_json_result = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseString)["error_response"];
                                Log(r["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(error_json_result["zh_desc"].ToString()), "F");
                            }

                        }
                        catch(Exception ex)
                        {
                            Log(r["skunid"].ToString().Trim() + "提取SKU:" + ex.Message, "F");
                            UnionMallBll.UMProductBLL.Instance.SaveLog(JDWomenSetting.UNION_MALL_ID, r["skunid"].ToString().Trim(), "提取SKU " + ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs saveJDIDByStyle for each style listed for UNION_MALL_ID, one at a time; each of its
        /// rows catches its own exceptions.
        /// </summary>
        private void saveJDID()
        {
            List<string> styleArr = new List<string>();
            styleArr = UMProductBLL.Instance.GetStyleArr(JDWomenSetting.UNION_MALL_ID);

            if (styleArr.Count > 0)
            {
                foreach (string s in styleArr)
                {
                    saveJDIDByStyle(s);
                }
            }
        }

        #endregion

    }
}
