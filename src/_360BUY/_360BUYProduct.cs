/*
 * Pushes product listings and stock levels from the local catalogue to an online mall, and pulls
 * the mall's SKU ids back. GetItems gathers listing data from UMProductBLL as one item per colour
 * with its sizes. That data is written per style to an Excel sheet or to a tab-separated Unicode
 * file, under a dated folder taken from the JINDONGItem setting. Stock updates run style by style:
 * each local SKU is matched to a mall SKU id, either from the database or from a sku.custom.get
 * lookup, and then pushed with sku.stock.update. Results are logged, stored and mailed on failure.
 * Other methods call the mall's web service proxies, signed with an MD5 of the app key, the vendor
 * id and a random timestamp, or rewrite ware descriptions through ware.update.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tiger.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnionMallBll;
using UnionMallEntity;
using System.IO;
using UnionMallSync._360BUY;
using UnionMallSync.JDWomen;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using Newtonsoft.Json.Converters;
using TopSdk.Request;
using TopSdk;
using TopSdk.Common;
using TopSdk.Response;
using TopSdk.Response.Domain;
using LeFeng.POP.OpenAPI.Utils;
using System.Xml.Serialization;
using Tiger.EShop.BusinessLogic;
using System.Web.Caching;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Tiger.EShop.Entity;
using System.Runtime.InteropServices;

namespace UnionMallSync._360BUY
{
    /// <summary>
    /// Implements ISyncProduct for one mall. Every call is keyed by _360BUYSetting.UNION_MALL_ID,
    /// so the BLL lookups, logs and stored ids all belong to that mall id. The class declares no
    /// fields: each method builds its own API client, web service proxy or Excel instance.
    /// </summary>
    public class _360BUYProduct : Handler, ISyncProduct
    {

        #region ISyncProduct 成员


        public string GetHtml(string styleID)
        {
            // Returns the description HTML built from the style's stored text and its default
            // colour; loadHtml does the work.
            return loadHtml(styleID);
        }

        public void FreeShipping(string styleID)
        {
        }

        public void UpdateOnhand()
        {
            // Behaves the same as passing ALL to the overload below: it walks every style listed
            // for this mall.
            updateonhandAll();
        }

        public void UpdateOnhand(string styleID)
        {
            // ALL matches in any letter case. A 15-character code is treated as a single SKU whose
            // first 11 characters name its style, and any other length is taken as a style code. A
            // null argument throws on ToUpper.
            if(styleID.ToUpper()=="ALL")
            updateonhandAll();
            else
            if (styleID.Length == 15)
                UpdateOnhandBySku(styleID);
            else
                UpdateOnhandbyStyle(styleID);

        }

        public void UpdateDesc(string styleID)
        {
            updatehtmldesc(styleID);
        }

        public void UploadProduct()
        {

        }
        public void UploadProduct(string styleID)
        {
            // ALL exports every style flagged for upload, followed by the batch stock file. Any
            // other value exports only that style's Excel sheet.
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

        public void DownloadSku()
        {
            // Fetches the mall SKU and ware ids for every style of this mall and stores them
            // against the local SKUs; saveJDIDByStyle does the per-style work.
            saveJDID();
        }
        public void DownloadSku(string type)
        {
        }

        #endregion

        private string loadHtml(string styleID)
        {
            // loadHtml only fetches the two inputs: the style's description text and its default
            // colour id. UMProductBLL.GetHtmlDesc combines them with the mall id into the final
            // HTML.
            string str = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID);
            string colrid = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string desc = UnionMallBll.UMProductBLL.GetHtmlDesc(_360BUYSetting.UNION_MALL_ID, styleID,colrid,str);
            return desc;
        }

        //快速上传
        private void uploadAll()
        {
            #region 产品自动上传
            // Flag 0 selects styles to be listed, and each one is exported to its own Excel file.
            // A failure on one style is logged with the style id prepended to the message, and the
            // loop moves on to the next style.
            System.Data.DataTable dt = UnionMallBll.UMProductBLL.Instance.GetJDUpdateStyle(_360BUYSetting.UNION_MALL_ID, 0);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        try
                        {
                            System.GC.Collect();
                            SaveItemToExcel(dr["styleid"].ToString());
                        }
                        catch (Exception ex)
                        {
                            Log(dr["styleid"].ToString() + ex.Message, EnumFolderType.FAIL);
                        }
                    }
                }
            }
            #endregion

            #region 库存批量上传
            // Flag 1 selects rows whose stock goes into one shared batch file. Each row needs skun
            // and onhand columns.
            dt = UnionMallBll.UMProductBLL.Instance.GetJDUpdateStyle(_360BUYSetting.UNION_MALL_ID, 1);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    string dir = UnionMallSync.Properties.Settings.Default.JINDONGItem;
                    string fileName = string.Empty;
                    string stemp_plut = string.Empty;
                    // The yyyyMMdd date is appended directly to the configured path. The setting
                    // must therefore end with a separator if a dated subfolder is wanted rather
                    // than a suffixed folder name.
                    dir += DateTime.Today.ToString("yyyyMMdd");
                    if (!System.IO.Directory.Exists(dir))
                    {
                        System.IO.Directory.CreateDirectory(dir);
                    }

                    // The file name is eight digits: month, day, 12-hour hour and minute. The
                    // writer opens with append set to false, so an existing file of that name is
                    // replaced.
                    fileName = dir + "\\" + DateTime.Now.ToString("MMddhhmm") + ".CSV";

                    // Any exception while creating or writing the file is caught and dropped.
                    // uploadAll then returns normally, and any lines written so far remain.
                    try
                    {

                        System.IO.StreamWriter file = null;
                        // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark.
                        // Fields are separated by tabs even though the extension is CSV.
                        file = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.Unicode);

                        //文件标题
                        stemp_plut = "商品SKU\t库存\t";
                        file.WriteLine(stemp_plut);

                        //文件内容
                        foreach (System.Data.DataRow dr in dt.Rows)
                        {
                            stemp_plut = string.Empty;
                            // Each SKU code gets a pipe before its tab, so a line reads as the
                            // code, a pipe, a tab, the count and a trailing tab.
                            stemp_plut = stemp_plut + dr["skun"].ToString() + "|\t";
                            stemp_plut = stemp_plut + dr["onhand"].ToString() + "\t";
                            if (stemp_plut != string.Empty)
                            {
                                file.WriteLine(stemp_plut);
                            }
                        }

                        file.Dispose();
                        file.Close();
                    }
                    catch
                    {

                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Builds one JDItem per colour of the style, each carrying the shared title, both prices,
        /// an image path, the colour's HTML and its size list. Colours keep the order in which they
        /// first appear in the inventory list. A style with no inventory rows yields an empty list.
        /// </summary>
        private List<JDItem> GetItems(string styleID)
        {
            List<JDItem> arr = new List<JDItem>();
            string name = string.Empty;
            string desc = string.Empty;
            string price = string.Empty;
            string ori = string.Empty;
            decimal privil;
            // The current price comes back as a decimal and is formatted with two decimals, so
            // 199.5 becomes 199.50.
            privil = UMProductBLL.Instance.GetstylePrice(_360BUYSetting.UNION_MALL_ID, styleID); //当前价
            price = privil.ToString("f2");
            ori = UMProductBLL.Instance.GetstyleOriPrice(_360BUYSetting.UNION_MALL_ID,styleID).ToString("f2");
            // Whole-number original prices lose their decimals: 299.00 becomes 299, while 299.50
            // stays unchanged.
            ori = ori.Replace(".00", "");

            //每个款式的系列，产品描述
            string backordate;
            backordate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            // The title is "Selbevo/" + title head + style name + the first 8 characters of the
            // style code. All spaces are then removed, so a style code shorter than 8 characters
            // throws here.
            name = "Selbevo/" + UMProductBLL.Instance.GetStyleTitleHead(styleID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
            name = name.Replace(" ", "");
            desc = UMProductBLL.Instance.GetStyleDesc(styleID);

            // JingDongInvyFilter must be present in appSettings and parse as an int, or the method
            // throws before any item is built. The parsed value is passed to GetStyleWSInvy along
            // with the style and mall id.
            int invyfilter = int.Parse(System.Configuration.ConfigurationManager.AppSettings["JingDongInvyFilter"].ToString());
            List<UmSkun> skulist = UMProductBLL.Instance.GetStyleWSInvy(styleID, _360BUYSetting.UNION_MALL_ID, invyfilter);
            List<UmSkun> tmpskulist = new List<UmSkun>();
            //保存库存缓冲日志
            foreach (UmSkun us in skulist)
            {
                // Each SKU's on-hand figure is recorded through SaveItemInvy before the items are
                // assembled, so the stored counts match what this export reads.
                UMProductBLL.Instance.SaveItemInvy(_360BUYSetting.UNION_MALL_ID, us.SkunID, (int)us.Onhand);
            }

            //获取颜色
            foreach (UmSkun us in skulist)
            {
                // Distinct colours are collected by a linear search over those already found. The
                // two-argument UmSkun constructor keeps only the colour id and name.
                bool isfind = false;
                foreach (UmSkun tmpus in tmpskulist)
                {
                    if (tmpus.ColorID == us.ColorID)
                    {
                        isfind = true;
                        break;
                    }

                }
                if (!isfind)
                {
                    tmpskulist.Add(new UmSkun(us.ColorID, us.ColorName));
                }
            }



            foreach (UmSkun colr in tmpskulist)
            {
                JDItem item = new JDItem();
                // The item code is the style id followed by the colour id. SaveItemToExcel builds
                // the same value again for its second column.
                item.code = styleID + colr.ColorID;
                item.colr = colr.ColorID;
                item.colrName = colr.ColorName;
                item.name = name + colr.ColorName;

                #region 图片路径
                // The primary 1000x1000 image is checked on disk. If it is missing, the _B2C
                // variant is used without a second existence check.
                item.url = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, colr.ColorID);
                if (!System.IO.File.Exists(item.url))
                {
                    item.url = string.Format(@"\\photoserver.example\productphoto\{0}\{1}_1_2_1_1000_1000_B2C.jpg", styleID, colr.ColorID);
                }
                #endregion

                item.ori = ori;
                item.curr = price;
                MALLHTML.WS html1 = new UnionMallSync.MALLHTML.WS();
                
                // The HTML comes from the MALLHTML web service for the style-plus-colour code.
                // Only line feeds are removed, so any carriage returns stay in the text.
                item.htmlDesc = html1.Get360BuyAllHtml(_360BUYSetting.UNION_MALL_ID, styleID+colr.ColorID);
                item.htmlDesc = item.htmlDesc.Replace("\n", "");
            
                List<UmSkun> skulist2 = new List<UmSkun>();

                //获取颜色的尺码库存
                foreach (UmSkun us in skulist)
                {
                    // Copies this colour's SKUs, skipping any SKU id already copied, so a
                    // duplicated inventory row yields only one size entry.
                    bool isfind = false;
                    foreach (UmSkun tmpus in skulist2)
                    {
                        if (tmpus.SkunID == us.SkunID)
                        {
                            isfind = true;
                            break;
                        }

                    }
                    if (!isfind)
                    {
                        if (us.ColorID == item.colr)
                        {
                            skulist2.Add(new UmSkun(us.StyleID, us.SkunID, us.Onhand, us.ColorID, us.SizeID, us.ColorName, us.SizeName,us.Price));
                        }
                    }
                }


                foreach (UmSkun us in skulist2)
                {
                    // JDSku keeps the size id, size name and on-hand count. The Excel export uses
                    // the size name for its size column and the size id inside the outer SKU code.
                    item.SkunArr.Add(new JDSku(us.SizeID, us.SizeName, us.Onhand));
                }

                arr.Add(item);
            }
            return arr;
        }

        /// <summary>
        /// Writes one style to a file named after the style with the .xls extension, inside the
        /// dated folder, using Excel automation. The sheet has a header row, then one row per size,
        /// with the colour-level columns merged over each colour's rows. Excel must be installed.
        /// The finally block closes the workbook without saving again and quits Excel, whether or
        /// not the export succeeded.
        /// </summary>
        private void SaveItemToExcel(string styleID)
        {
            //创建EXCEL对象
            Microsoft.Office.Interop.Excel.Application m_xlApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (m_xlApp == null)
            {
                return;
            }
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            try
            {
            string dir = UnionMallSync.Properties.Settings.Default.JINDONGItem;
            string fileName = string.Empty;
            string stemp_plut = string.Empty;
            dir += DateTime.Today.ToString("yyyyMMdd");
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            fileName = dir + "\\" + styleID + ".xls";//保存文件

            //创建工作簿
            Microsoft.Office.Interop.Excel.Workbooks workbooks = m_xlApp.Workbooks;
            // xlWBATWorksheet creates a workbook holding a single sheet, which is then taken as
            // Worksheets[1], because the collection is 1-based.
            workbook = workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
            //写给某单元格赋值
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[1];

            //所有单元格设为文本格式
            worksheet.Cells.NumberFormatLocal = "@";

            // With alerts off, the SaveAs at the end replaces an existing file of the same name
            // without prompting.
            m_xlApp.DisplayAlerts = false;//不显示更改提示
            #region 表1
            // Header row 1 gets 18 titles, each grey (palette index 15), bold, centred and
            // auto-fitted. The data loop below fills columns 1 to 15 and column 17.
            worksheet.Cells[1, 1] = "序号";
            Microsoft.Office.Interop.Excel.Range r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 1];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            //水平居中
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 2] = "货号";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 2];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 3] = "商品标题";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 3];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 4] = "商品主图";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 4];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 5] = "代码";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 5];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 6] = "京东价格";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 6];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 7] = "价格";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 7];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 8] = "市场价";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 8];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 9] = "进货价";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 9];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 10] = "重量";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 10];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 11] = "包装尺寸";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 11];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 12] = "品牌";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 12];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 13] = "颜色";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 13];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 14] = "尺码";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 14];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 15] = "库存";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 15];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 16] = "商品编码";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 16];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 17] = "外部SKU";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 17];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;

            worksheet.Cells[1, 18] = "类型";
            r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 18];
            r.Interior.ColorIndex = 15;//15代表灰色
            r.EntireColumn.AutoFit();//自动调整列宽
            r.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            r.Font.Bold = true;
            #endregion

            string itemid = styleID;
            List<JDItem> items = GetItems(itemid);
            // beginNum is the first sheet row of the current colour, and jdCount counts the data
            // rows written so far. Data row k lands on sheet row k + 2 because row 1 holds the
            // header.
            int beginNum = 2;
            int endNum = 0;
            int jdCount = 0;
            for (int i = 0; i < items.Count; i++)
            {
                for (int j = 0; j < items[i].SkunArr.Count; j++)
                {
                    // Column 1 holds the zero-based index of the colour item, repeated on every
                    // size row until the merge below.
                    worksheet.Cells[jdCount + 2, 1] = i;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 1];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 2] = itemid + items[i].colr;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 2];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 3] = items[i].name;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 3];
                    r = ranReset(r);


                    // The UNC share prefix is swapped for the HTTP image host, so the sheet
                    // carries a web address instead of a file path.
                    worksheet.Cells[jdCount + 2, 4] = items[i].url.Replace(@"\\photoserver.example", "http://images.shop.example");
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 4];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 5] = items[i].htmlDesc;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 5];
                    r = ranReset(r);

                    // Columns 6 and 7 both receive the current price. Column 8 gets the original
                    // price and column 9 is left blank.
                    worksheet.Cells[jdCount + 2, 6] = items[i].curr;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 6];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 7] = items[i].curr;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 7];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 8] = items[i].ori;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 8];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 9] = "";
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 9];
                    r = ranReset(r);

                    // Weight, package size and brand are the same fixed strings on every row.
                    worksheet.Cells[jdCount + 2, 10] = "1";
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 10];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 11] = "400-500-300";
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 11];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 12] = "Selbevo/佐丹奴";
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 12];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 13] = items[i].colrName;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 13];
                    r = ranReset(r);

                    worksheet.Cells[jdCount + 2, 14] = items[i].SkunArr[j].sizeName;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 14];
                    r = ranReset(r);

                    // On-hand is written per size row. Like size name and outer SKU, it is not
                    // merged.
                    worksheet.Cells[jdCount + 2, 15] = items[i].SkunArr[j].onhand;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 15];
                    r = ranReset(r);

                    // The outer SKU is style id, colour id and size id joined together, giving one
                    // code per size row.
                    worksheet.Cells[jdCount + 2, 17] = itemid + items[i].colr + items[i].SkunArr[j].size;
                    r = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[jdCount + 2, 17];
                    r = ranReset(r);

                    jdCount++;
                }
                // Computes the last row of this colour. With beginNum 2 and three sizes, endNum is
                // 4, so rows 2 to 4 are merged and the next colour starts at row 5.
                endNum = beginNum + items[i].SkunArr.Count - 1;

                #region 合并单元格

                // Columns 1 to 13 describe the colour and are merged over its size rows. Merging
                // keeps only the top-left value, but every row already holds the same value, so
                // nothing visible is lost.
                worksheet = rangeMerge(worksheet, beginNum, 1, endNum, 1);
                worksheet = rangeMerge(worksheet, beginNum, 2, endNum, 2);
                worksheet = rangeMerge(worksheet, beginNum, 3, endNum, 3);
                worksheet = rangeMerge(worksheet, beginNum, 4, endNum, 4);
                worksheet = rangeMerge(worksheet, beginNum, 5, endNum, 5);
                worksheet = rangeMerge(worksheet, beginNum, 6, endNum, 6);
                worksheet = rangeMerge(worksheet, beginNum, 7, endNum, 7);
                worksheet = rangeMerge(worksheet, beginNum, 8, endNum, 8);
                worksheet = rangeMerge(worksheet, beginNum, 9, endNum, 9);
                worksheet = rangeMerge(worksheet, beginNum, 10, endNum, 10);
                worksheet = rangeMerge(worksheet, beginNum, 11, endNum, 11);
                worksheet = rangeMerge(worksheet, beginNum, 12, endNum, 12);
                worksheet = rangeMerge(worksheet, beginNum, 13, endNum, 13);
                #endregion

                beginNum = endNum + 1;
            }
            //保存工作簿
            worksheet.SaveAs(fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            }
            finally
            {
                //关闭工作簿
                if (workbook != null)
                    workbook.Close(false, Type.Missing, Type.Missing);
                //关闭Excel
                m_xlApp.Quit();
            }
        }

        //合并单元格
        private Microsoft.Office.Interop.Excel.Worksheet rangeMerge(Microsoft.Office.Interop.Excel.Worksheet worksheet, int begincol, int beginrow, int endcol, int endrow)
        {

            // As the call sites pass them, the first and third arguments are row numbers and the
            // second and fourth are column numbers. Merge(false) joins the whole rectangle into
            // one cell rather than merging each row separately.
            Microsoft.Office.Interop.Excel.Range range = worksheet.get_Range(worksheet.Cells[begincol, beginrow], worksheet.Cells[endcol, endrow]);
            range.Select();
            range.Merge(false);

            return worksheet;
        }

        //Excel设置

        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            // Auto-fits the cell's entire column and centres the cell. The same range is returned
            // so callers can assign it back.
            range.EntireColumn.AutoFit();//自动调整列宽
            //水平居中
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            return range;
        }
        /// <summary>
        /// Writes a per-style tab-separated Unicode file, named after the style with the .CSV
        /// extension. It has one line per colour, with that colour's sizes packed into a single
        /// field. Exceptions while writing are caught and dropped, so the caller gets no signal of
        /// failure.
        /// </summary>
        public void SaveItem(string styleID)
        {
            System.GC.Collect();
            string dir = UnionMallSync.Properties.Settings.Default.JINDONGItem;
            string fileName = string.Empty;
            string stemp_plut = string.Empty;
            dir += DateTime.Today.ToString("yyyyMMdd");
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            fileName = dir + "\\" + styleID + ".CSV";

            try
            {

                System.IO.StreamWriter file = null;
                file = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.Unicode);

                // The header names nine columns, and each data line below fills them in the same
                // order, ending with the HTML.
                stemp_plut = "款号\t名称\t颜色\t颜色名称\t原价\t现价\t默认产品图\t尺码库存\tHtml描述";
                file.WriteLine(stemp_plut);
                string itemid = styleID;
                List<JDItem> items = GetItems(itemid);
                foreach (JDItem item in items)
                {
                    stemp_plut = string.Empty;
                    // The style-plus-colour code and the colour id each get a trailing pipe before
                    // their tab, as in the batch stock file.
                    stemp_plut = stemp_plut + itemid + item.colr + "|\t";
                    stemp_plut = stemp_plut + item.name + "\t";
                    stemp_plut = stemp_plut + item.colr + "|\t";
                    stemp_plut = stemp_plut + item.colrName + "\t";
                    stemp_plut = stemp_plut + item.ori + "\t";
                    stemp_plut = stemp_plut + item.curr + "\t";
                    stemp_plut = stemp_plut + item.url + "\t";

                    foreach (JDSku skunid in item.SkunArr)
                    {
                        // Sizes become name-count pairs, each ending in a semicolon. For example,
                        // size M with 3 and size L with 0 give M-3;L-0;.
                        stemp_plut = stemp_plut + skunid.sizeName + "-" + skunid.onhand + ";";
                    }
                    stemp_plut = stemp_plut + "\t";

                    stemp_plut = stemp_plut + item.htmlDesc + "\t";

                    if (stemp_plut != string.Empty)
                    {
                        file.WriteLine(stemp_plut);
                    }
                }

                file.Dispose();
                file.Close();
            }
            catch
            {

            }
        }


        private void UpdateInvy()
        {
            // Exports the rows from GetJDInvyDt (style, size name, on-hand and colour name) to a
            // timestamped file. It uses the same folder, naming and UTF-16 tab layout as the batch
            // stock file in uploadAll.
            System.Data.DataTable dt = UnionMallBll.UMProductBLL.Instance.GetJDInvyDt();
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    string dir = UnionMallSync.Properties.Settings.Default.JINDONGItem;
                    string fileName = string.Empty;
                    string stemp_plut = string.Empty;
                    dir += DateTime.Today.ToString("yyyyMMdd");
                    if (!System.IO.Directory.Exists(dir))
                    {
                        System.IO.Directory.CreateDirectory(dir);
                    }

                    fileName = dir + "\\" + DateTime.Now.ToString("MMddhhmm") + ".CSV";

                    try
                    {

                        System.IO.StreamWriter file = null;
                        file = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.Unicode);

                        //文件标题
                        stemp_plut = "商品货号\t尺码名称\t库存\t颜色\t";
                        file.WriteLine(stemp_plut);

                        //文件内容
                        foreach (System.Data.DataRow dr in dt.Rows)
                        {
                            stemp_plut = string.Empty;
                            stemp_plut = stemp_plut + dr["style"].ToString() + "|\t";
                            stemp_plut = stemp_plut + dr["sizename"].ToString() + "\t";
                            stemp_plut = stemp_plut + dr["onhand"].ToString() + "\t";
                            stemp_plut = stemp_plut + dr["colrname"].ToString() + "\t";
                            if (stemp_plut != string.Empty)
                            {
                                file.WriteLine(stemp_plut);
                            }
                        }

                        file.Dispose();
                        file.Close();
                    }
                    catch
                    {

                    }
                }
            }
        }



        private void UpdateOnhandbyStyle(string style)
        {
            // Handles each SKU row of the style (columns skun, onhand and rstamp) by pushing its
            // on-hand count to every mall SKU id stored for it. When none is stored, the mall is
            // asked for the SKU whose outer_id equals the local code. A match is pushed and its
            // ware and SKU ids are saved, so the next run finds a stored id.
            DataTable dt = UMProductBLL.Instance.UpLoadItem(UnionMallSync._360BUY._360BUYSetting.UNION_MALL_ID, style, "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        // Each row returned here carries a mall SKU id in its ukusku column. A
                        // local SKU with several stored ids is updated once per id.
                        DataTable skundt = UMProductBLL.Instance.GetMallIDDT(_360BUYSetting.UNION_MALL_ID, dr["skun"].ToString());
                        if (skundt.Rows.Count > 0)
                        {
                            foreach (DataRow skuiddr in skundt.Rows)
                            {
                                // rstamp must parse as a Guid. It is passed on to the stock log
                                // with the outcome of the push.
                                APIupdateInvy(skuiddr["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                            }
                        }
                        else
                        {
                            string method = "360buy.sku.custom.get";
                             string fileds = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                            // The JSON is built by concatenation, so the SKU code goes in exactly
                            // as stored. The fields list names the attributes the reply should
                            // include.
                            string parameter = "{\"fields\":\"" + fileds + "\",\"outer_id\":\"" + dr["skun"].ToString() + "\"}";
                            _360BUYAPI api = new _360BUYAPI();
                            string url = api.GetUrlApi2(method, parameter);
                            string json = string.Empty;
                            api.invokeApi(url, ref json, true);
                            // An error reply is recognised by the text error_response anywhere in
                            // the body. Otherwise the sku_custom_get_response object is read, and
                            // only code 0 is acted on.
                            if (!json.Contains("error_response"))//成功
                            {
                                JObject ob3 = (JObject)JObject.Parse(json)["sku_custom_get_response"];
                                string msg2 = Tools.Instance.Analysis(ob3["code"].ToString());
                                if (msg2 == "0")
                                {
                                    // An empty sku means the mall has no SKU with this outer id.
                                    // In that case nothing is pushed or saved for the row.
                                    if (!string.IsNullOrEmpty( Tools.Instance.Analysis(ob3["sku"].ToString())))
                                    {
                                        JObject ob4 = (JObject)ob3["sku"];
                                        APIupdateInvy(Tools.Instance.Analysis(ob4["sku_id"].ToString()), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                        UMProductBLL.Instance.SaveStyleOutID(_360BUYSetting.UNION_MALL_ID, Tools.Instance.Analysis(ob4["ware_id"].ToString()), dr["skun"].ToString().Trim(), Tools.Instance.Analysis(ob4["sku_id"].ToString()));
                                    }
                                }
                            }
                            else
                            {
                                JObject ob3 = (JObject)JObject.Parse(json)["error_response"];
                                // The failure is logged, then mailed to the addresses that
                                // GetEmailRole returns for the F, T and C roles.
                                Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(ob3["zh_desc"].ToString()), EnumFolderType.FAIL);
                                string body2 = string.Empty;
                                body2 = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU：</br>错误信息：" + Tools.Instance.Analysis(ob3["zh_desc"].ToString());

                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "京东男装更新库存失败API出错", body2);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, such as an rstamp that is not a Guid or a missing JSON
                        // field, is logged and mailed, and the next row is processed.
                        Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.Message, EnumFolderType.FAIL);

                        string body = string.Empty;
                        body = dr["skun"].ToString().Trim() + "更新库存失败,提取京东ID出错：</br>错误信息：" + ex.Message.ToString();
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"),"京东男装更新库存失败API出错", body);
                    }
                }
            }
        }

        private void UpdateOnhandBySku(string skun)
        {
            // Style rows are fetched using the first 11 characters of the SKU code, so a code
            // shorter than 11 characters throws here.
            DataTable dt = UMProductBLL.Instance.UpLoadItem(UnionMallSync._360BUY._360BUYSetting.UNION_MALL_ID, skun.Substring(0,11), "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        // Only rows whose skun contains the full code are processed. Containment
                        // rather than equality also accepts a stored value with extra characters
                        // around the code.
                        if (dr["skun"].ToString().Contains(skun))
                        {
                            DataTable skundt = UMProductBLL.Instance.GetMallIDDT(_360BUYSetting.UNION_MALL_ID, dr["skun"].ToString());
                            if (skundt.Rows.Count > 0)
                            {
                                foreach (DataRow skuiddr in skundt.Rows)
                                {
                                    APIupdateInvy(skuiddr["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                }
                            }
                            else
                            {
                                string method = "360buy.sku.custom.get";
                                string fileds = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                string parameter = "{\"fields\":\"" + fileds + "\",\"outer_id\":\"" + dr["skun"].ToString() + "\"}";
                                _360BUYAPI api = new _360BUYAPI();
                                string url = api.GetUrlApi2(method, parameter);
                                string json = string.Empty;
                                api.invokeApi(url, ref json, true);
                                if (!json.Contains("error_response"))//成功
                                {
                                    JObject ob3 = (JObject)JObject.Parse(json)["sku_custom_get_response"];
                                    string msg2 = Tools.Instance.Analysis(ob3["code"].ToString());
                                    if (msg2 == "0")
                                    {
                                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis(ob3["sku"].ToString())))
                                        {
                                            JObject ob4 = (JObject)ob3["sku"];
                                            APIupdateInvy(Tools.Instance.Analysis(ob4["sku_id"].ToString()), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                            UMProductBLL.Instance.SaveStyleOutID(_360BUYSetting.UNION_MALL_ID, Tools.Instance.Analysis(ob4["ware_id"].ToString()), dr["skun"].ToString().Trim(), Tools.Instance.Analysis(ob4["sku_id"].ToString()));
                                        }
                                    }
                                }
                                else
                                {
                                    JObject ob3 = (JObject)JObject.Parse(json)["error_response"];
                                    Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(ob3["zh_desc"].ToString()), EnumFolderType.FAIL);
                                    string body2 = string.Empty;
                                    body2 = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(ob3["zh_desc"].ToString());
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"),"京东男装更新库存失败API出错", body2);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unlike the per-style path, an exception here is only logged, not mailed.
                        Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.Message, EnumFolderType.FAIL);
                    }
                }
            }
        }


        /// <summary>
        /// Sets the mall stock of one SKU id to onhand through sku.stock.update and records the
        /// outcome. An empty mallid does nothing. onhand must be an integer string, because it is
        /// parsed for the stock records.
        /// </summary>
        private void APIupdateInvy(string mallid, string onhand, string skunid, Guid stamp)
        {
            if (!string.IsNullOrEmpty(mallid))
            {
                string method = "360buy.sku.stock.update";
                 string parameter = "{\"outer_id\":\"" + skunid + "\",\"quantity\":\"" + onhand + "\",\"sku_id\":\"" + mallid + "\"}";
                _360BUYAPI api = new _360BUYAPI();
                string url = api.GetUrlApi2(method, parameter);
                string json = string.Empty;
                api.invokeApi(url, ref json, true);
                // Success needs both the absence of error_response and code 0 inside
                // ware_sku_stock_update_response. On success, the pushed count, the SKU id mapping
                // and a Y log row are stored.
                if (json.Contains("error_response") == false)//成功
                {
                    JObject ob3 = (JObject)JObject.Parse(json)["ware_sku_stock_update_response"];
                    string msg2 = Tools.Instance.Analysis(ob3["code"].ToString());
                    if (msg2 == "0")
                    {
                        Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand + " 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveItemInvy(_360BUYSetting.UNION_MALL_ID,skunid, int.Parse(onhand));
                         UMProductBLL.Instance.GetSku(_360BUYSetting.UNION_MALL_ID, skunid, mallid, "0");
                        // UNION_MALL_CHANNEL must parse as an int for every stock log call.
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(_360BUYSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "Y", "");
                    }
                    else
                    {
                        // A non-zero code writes an F log row carrying the code. It also mails the
                        // code, unless zh_desc says the SKU does not belong to this merchant.
                        Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(ob3["code"].ToString()), EnumFolderType.FAIL + " 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(_360BUYSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(ob3["code"].ToString()));
                        if (!Tools.Instance.Analysis(ob3["zh_desc"].ToString().Trim()).Contains("不属于这个商家"))
                        {
                            string body = string.Empty;
                            body = skunid + "更新库存失败,更新库存量为：" + onhand+"</br>错误信息：" + Tools.Instance.Analysis(ob3["code"].ToString());
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"),"京东男装更新库存失败API出错", body.ToString());
                        }
                    }
                }
                else
                {
                    JObject ob3 = (JObject)JObject.Parse(json)["error_response"];
                    Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(ob3["zh_desc"].ToString()), EnumFolderType.FAIL + " 时间戳:" + stamp.ToString());
                    UMProductBLL.Instance.SaveInvyLog(int.Parse(_360BUYSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(ob3["zh_desc"].ToString()));
                    // An error reply is always logged with its description. It is mailed only when
                    // that description says neither that the SKU does not belong to this merchant
                    // nor that it has already been deleted.
                    if (!Tools.Instance.Analysis(ob3["zh_desc"].ToString().Trim()).Contains("不属于这个商家")&&!Tools.Instance.Analysis(ob3["zh_desc"].ToString().Trim()).Contains("已经删除") )
                    {
                        string body = string.Empty;
                        body = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(ob3["zh_desc"].ToString());
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"),"京东男装更新库存失败API出错", body);
                    }

                }
            }
        }
        /// <summary>
        /// Lists wares in selling state that were modified between 80 days ago and now, page by
        /// page. Each page's ware ids go to SearchSkuIDByWare. One random timestamp and its MD5
        /// signature, over app key, vendor id, timestamp and app key again, are reused for every
        /// page.
        /// </summary>
        private void searchProductID()
        {
            UnionMallSync.JDProductIDSearch.WareIdSearchServiceImplService jd = new JDProductIDSearch.WareIdSearchServiceImplService();
            Random ran = new Random();
            string appKey = _360BUYSetting.TestAppKey;
            string timeStamp = ran.Next().ToString();
            string sign = _360BUYAPI.GetMD5(appKey + _360BUYSetting.TestVenderID.ToString() + timeStamp + appKey);
            string sellForBrands = string.Empty;
            string sellForCategorys = string.Empty;
            string stockType = "selling";
            string startModifiedTimeStr;
            string stopModifiedTimeStr;
            string pageIndex = "1";
            string pageSize = "20";
            JDProductIDSearch.wareIdInfo result;
            DateTime dt = DateTime.Now;
            dt = dt.AddDays(-80);
            startModifiedTimeStr = dt.ToString("yyyy-MM-dd HH:mm:ss");
            dt = DateTime.Now;
            stopModifiedTimeStr = dt.ToString("yyyy-MM-dd HH:mm:ss");
            result = jd.searchWareIdInfo(sign, timeStamp, _360BUYSetting.TestVenderID, sellForBrands, sellForCategorys, stockType, startModifiedTimeStr, stopModifiedTimeStr, pageIndex, pageSize);
            if (result.apiResult.success == true)
            {
                // The page count is wareTotal / 20 + 1 using integer division, so 45 wares give 3
                // pages and 40 wares also give 3.
                int total = result.wareTotal / 20 + 1;
                // The loop starts again at page 1. The call above only supplies wareTotal and the
                // success flag.
                for (int i = 1; i <= total; i++)
                {
                    pageIndex = i.ToString();
                    result = jd.searchWareIdInfo(sign, timeStamp, _360BUYSetting.TestVenderID, sellForBrands, sellForCategorys, stockType, startModifiedTimeStr, stopModifiedTimeStr, pageIndex, pageSize);
                    SearchSkuIDByWare(result.wareIdList);
                }
            }
        }

        /// <summary>
        /// Requests name, product number, state, price, outer id, stock total and listing time for
        /// the given ware ids, using the same signing scheme.
        /// </summary>
        private void searchProductInfo(string[] wareIDList)
        {
            UnionMallSync.JDProductInfoSearch.WareInfoSearchServiceImplService jd = new JDProductInfoSearch.WareInfoSearchServiceImplService();
            Random ran = new Random();
            string appKey = _360BUYSetting.TestAppKey;
            string timeStamp = ran.Next().ToString();
            string sign = _360BUYAPI.GetMD5(appKey + _360BUYSetting.TestVenderID.ToString() + timeStamp + appKey);
            string fields = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime";
            JDProductInfoSearch.wareInfo result = jd.searchWareInfo(sign, timeStamp, _360BUYSetting.TestVenderID, wareIDList, fields);
        }

        /// <summary>
        /// Looks up SKU details by mall SKU id, using search mode JD_SKU.
        /// </summary>
        private void SearchSkuIDBySku(string[] skuIDList)
        {
            UnionMallSync.JDSkuInfoSearch.SkuInfoSearchServiceImplService jd = new JDSkuInfoSearch.SkuInfoSearchServiceImplService();
            Random ran = new Random();
            string appKey = _360BUYSetting.TestAppKey;
            string timeStamp = ran.Next().ToString();
            string sign = _360BUYAPI.GetMD5(appKey + _360BUYSetting.TestVenderID.ToString() + timeStamp + appKey);
            string searchMode = "JD_SKU";
            string fields = "wareId,wareName,productNo,wareState,jdPrice,wareOuterId,venderId,wareStocksTotal,delistingOrListingTime";
            JDSkuInfoSearch.skuInfoDetail result = jd.searchSkuInfo(sign, timeStamp, _360BUYSetting.TestVenderID, searchMode, skuIDList, fields);
        }

        /// <summary>
        /// Searches SKUs by ware id (JD_WARE). When the call reports success, it calls
        /// updateJDOutID once for each SKU returned.
        /// </summary>
        private void SearchSkuIDByWare(string[] wareIDList)
        {
            UnionMallSync.JDSkuInfoSearch.SkuInfoSearchServiceImplService jd = new JDSkuInfoSearch.SkuInfoSearchServiceImplService();
            Random ran = new Random();
            string appKey = _360BUYSetting.TestAppKey;
            string timeStamp = ran.Next().ToString();
            string sign = _360BUYAPI.GetMD5(appKey + _360BUYSetting.TestVenderID.ToString() + timeStamp + appKey);
            string searchMode = "JD_WARE";
            string fields = "skuId,outerSkuId,wareId,skuStocks,jdSkuPrice,createdTime,modifiedTime,skuName";
            JDSkuInfoSearch.skuInfoDetail result = jd.searchSkuInfo(sign, timeStamp, _360BUYSetting.TestVenderID, searchMode, wareIDList, fields);
            if (result.apiResult.success == true)
            {
                foreach (JDSkuInfoSearch.skuInfo sku in result.skuInfoList)
                {
                    updateJDOutID(sku.skuId, "123456");
                }
            }
        }



        private void updateJDOutID(string jdID, string skunID)
        {
            // Sets the outerSkuId field of mall SKU jdID to skunID through the SKU update web
            // service, signed the same way as the searches.
            UnionMallSync.JDSkuInfoUpdate.SkuInfoUpdateServiceImplService jd = new JDSkuInfoUpdate.SkuInfoUpdateServiceImplService();
            Random ran = new Random();
            string appKey = _360BUYSetting.TestAppKey;
            string timeStamp = ran.Next().ToString();
            string sign = _360BUYAPI.GetMD5(appKey + _360BUYSetting.TestVenderID.ToString() + timeStamp + appKey);
            string updateField = "outerSkuId";
            JDSkuInfoUpdate.apiResult result = jd.updateSkuInfo(sign, timeStamp, _360BUYSetting.TestVenderID, jdID, updateField, skunID);
        }

        /// <summary>
        /// Walks every style that GetStyleArr lists for this mall and runs the per-style stock push
        /// on each. An exception thrown outside that method's per-row catch stops the remaining
        /// styles.
        /// </summary>
        private void updateonhandAll()
        {
            List<string> LL = new List<string>();
            LL = UMProductBLL.Instance.GetStyleArr(_360BUYSetting.UNION_MALL_ID);
            if (LL.Count > 0)
            {
                foreach (string style in LL)
                {
                        UpdateOnhandbyStyle(style);
                }
            }
        }

        /// <summary>
        /// For each SKU row from GetYouLeItem (column skunid), asks the mall for the SKU with that
        /// outer id. A found SKU id is stored together with its ware id. A code-0 reply with no SKU
        /// marks the local SKU with status 1 through SaveJDSkuStat.
        /// </summary>
        public void saveJDIDByStyle(string styleid)
        {
            DataTable dt = UMProductBLL.Instance.GetYouLeItem(_360BUYSetting.UNION_MALL_ID, styleid);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string method = "360buy.sku.custom.get";
                        string fileds = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                        // skunid is trimmed here, so a padded database value is sent as the bare
                        // code.
                        string parameter = "{\"fields\":\"" + fileds + "\",\"outer_id\":\"" + dr["skunid"].ToString().Trim() + "\"}";
                        _360BUYAPI api = new _360BUYAPI();
                        string url = api.GetUrlApi2(method, parameter);
                        string json = string.Empty;
                        api.invokeApi(url, ref json, true);
                        if (!json.Contains("error_response"))//成功
                        {
                            JObject ob3 = (JObject)JObject.Parse(json)["sku_custom_get_response"];
                            string msg2 = Tools.Instance.Analysis(ob3["code"].ToString());
                            if (msg2 == "0")
                            {
                                if (!string.IsNullOrEmpty(Tools.Instance.Analysis(ob3["sku"].ToString())))
                                {
                                    JObject ob4 = (JObject)ob3["sku"];
                                    // A returned SKU object with an empty sku_id is skipped
                                    // without marking the local SKU.
                                    if (!string.IsNullOrEmpty(Tools.Instance.Analysis(ob4["sku_id"].ToString())))
                                    {
                                        UMProductBLL.Instance.GetSku(_360BUYSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), Tools.Instance.Analysis(ob4["sku_id"].ToString()), "0");
                                        UMProductBLL.Instance.SaveStyleOutID(_360BUYSetting.UNION_MALL_ID, Tools.Instance.Analysis(ob4["ware_id"].ToString()), dr["skunid"].ToString().Trim(), Tools.Instance.Analysis(ob4["sku_id"].ToString()));
                                    }
                                }
                                else
                                {
                                    UMProductBLL.Instance.SaveJDSkuStat(_360BUYSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), "1");
                                }
                            }
                        }
                        else
                        {
                            JObject ob3 = (JObject)JObject.Parse(json)["error_response"];
                            Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(ob3["zh_desc"].ToString()), EnumFolderType.FAIL);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions go both to the failure log file and to the database log
                        // through SaveLog, and then the next row is processed.
                        Log(dr["skunid"].ToString().Trim() + "提取SKU:" + ex.Message, EnumFolderType.FAIL);
                        UMProductBLL.Instance.SaveLog(_360BUYSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), "提取SKU " + ex.Message);
                    }
                }
            }
        }
        private void saveJDID()
        {
            List<string> LL = new List<string>();
            // Uses the same style list as the stock push, so every style gets its ids refreshed
            // one after another.
            LL = UMProductBLL.Instance.GetStyleArr(_360BUYSetting.UNION_MALL_ID);
            if (LL.Count > 0)
            {
                foreach (string style in LL)
                {
                    saveJDIDByStyle(style);

                }
            }
        }

        /// <summary>
        /// Replaces the description of every mall ware stored for the style with freshly generated
        /// HTML, using one ware.update call per ware id. Returns true only if every reply carries
        /// code 0. A style with no stored wares returns true.
        /// </summary>
        private bool updatehtmldesc(string styleid)
        {
            bool isReturnOK = true;
            DataSet ds = UMProductBLL.Instance.JD_Getwaid(styleid);
            // Only the first table of the DataSet is read, and its ukusty column holds the mall
            // ware ids.
            DataTable dt = ds.Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                string waid = dr["ukusty"].ToString().Trim();
                UnionMallSync.MALLHTML.WS html = new UnionMallSync.MALLHTML.WS();
                string method = "360buy.ware.update";//货品上传、更新
                // The HTML is fetched for the style alone, without a colour, so every ware of the
                // style receives the same description.
                string html1 = html.Get360BuyAllHtml(_360BUYSetting.UNION_MALL_ID, styleid);

                // The HTML goes into a JSON string literal built by concatenation. Line breaks and
                // tabs are dropped, and double quotes become single quotes, because a raw double
                // quote would end the notes value. Hash characters are removed as well.
                html1 = html1.Replace("\r\n", "");
                html1 = html1.Replace("\n", "");
                html1 = html1.Replace("\t", "");
                html1 = html1.Replace("\r", "");
                html1 = html1.Replace("\"", "'");
                html1 = html1.Replace("#", "");

                // ware_id is inserted without quotes, so the stored value must be a plain number
                // for the JSON to parse.
                string parameter = "{\"ware_id\": " + waid + ",\"notes\":\"" + html1 + "\"}";
                _360BUYAPI api = new _360BUYAPI();
                string url = api.GetUrlApi2(method, parameter);
                string result = string.Empty;
                api.invokeApi(url, ref result, true);


                // An error reply has no ware_update_response; it counts as a failure and the
                // remaining wares are still updated.
                JObject ob3 = (JObject)JObject.Parse(result)["ware_update_response"];

                // isReturnOK only ever changes from true to false, so one failed ware makes the
                // result false regardless of later successes.
                string msg2 = ob3 == null ? "" : Tools.Instance.Analysis(ob3["code"].ToString());
                if (msg2 != "0")
                    isReturnOK = false;


            }

            return isReturnOK;
        }
    }


}
