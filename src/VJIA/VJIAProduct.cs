/*
 * Connects product data from UMProductBLL to the VJIA mall's web services. It pushes stock levels,
 * downloads the mall's SKU list, renders product description HTML, builds a price-tracking Excel
 * sheet and scrapes product images. Stock pushes start in UpdateOnhand, which loads rows from
 * UMProductBLL. It either sends each SKU alone through UpdateInvyModel with RSA-encrypted fields,
 * or groups a style's SKUs into batches of up to 19 for UpdateInvyIII with DES-encrypted detail.
 * GetProductInfo pages through the mall's product list and decrypts each field with DesDecode.
 * Credentials, keys and the mall ID come from VJIASetting, and stock push failures are mailed and
 * recorded per SKU through SaveInvyLog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections;

using System.Web;

using UnionMallBll;
using UnionMallSync;
using Tiger.Common;

namespace UnionMallSync.VJIA
{
    /// <summary>
    /// Serves as the VJIA mall's ISyncProduct implementation; the public entry points route to
    /// private workers, and every remote call takes its credentials and keys from VJIASetting.
    /// </summary>
    public class VJIAProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员

        public void DownloadSku(string type)
        {
           
        }

        public void FreeShipping()
        {
            throw new NotImplementedException();
        }

        public void FreeShipping(string styleID)
        {
            throw new NotImplementedException();
        }

        public void Shipping()
        {
            throw new NotImplementedException();
        }

        public void Shipping(string styleID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the price-tracking workbook for this mall rather than calling a mall service;
        /// GenUploadPrice decides where the file goes and what it holds.
        /// </summary>
        public void UpdatePrice()
        {
            this.GenUploadPrice();
        }

        public void UpdatePrice(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateOnhand()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// styleID selects the scope. "ALL" in any letter case pushes every SKU one call at a time,
        /// and any other value pushes that style's SKUs in batches. A null styleID throws from
        /// ToUpper before either path runs.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.ToUpper() == "ALL")
            {
                this.UpdateOnhandAll();
            }
            else
            {
                this.UpdateOnhandByStyle(styleID);
            }
        }

        public void UpdateDesc()
        {
            throw new NotImplementedException();
        }

        public void UpdateDesc(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImage(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UploadProduct()
        {
            throw new NotImplementedException();
        }

        public void UploadProduct(string styleID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs GetProductInfo in its default mode 0, which maps downloaded SKUs through GetSku
        /// rather than saving on-sale stock.
        /// </summary>
        public void DownloadSku()
        {
            this.GetProductInfo();
        }

        public void UpdateCategory(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateProperties(string styleID)
        {
            throw new NotImplementedException();
        }

        public string GetImgUrl(string filename,string name)
        {
            throw new NotImplementedException();
        }

        public IDictionary GetStylItem(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImageByProp(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImageByProp()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the description HTML and, as a side effect, writes it and a JPEG snapshot to
        /// today's folder; an empty string means some step failed.
        /// </summary>
        public string GetHtml(string styleID)
        {
           
            return this.ConvertProductHtml(styleID);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Writes the style's description HTML to the VJIAItem setting plus yyyyMMdd, as
        /// styleID.html in UTF-16. It then renders that file to a bitmap, crops it with Tools.KiCut
        /// and saves styleID.jpg beside it. The date is appended straight onto the setting value,
        /// so the setting needs its own trailing separator. A repeated call for the same style on
        /// the same day overwrites both files.
        /// </summary>
        private string ConvertProductHtml(string styleID)
        {

            string dir = Properties.Settings.Default.VJIAItem;
            string filePath = string.Empty;
            string htmlScript = string.Empty;

            dir += DateTime.Today.ToString("yyyyMMdd");

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            filePath = dir + "\\" + styleID + ".html";

            StreamWriter sw = null;
            try
            {
                // false means overwrite rather than append; Encoding.Unicode writes UTF-16 with a
                // byte order mark.
                sw = new StreamWriter(filePath, false, Encoding.Unicode);

                ///生成HTML文件
                string des = UMProductBLL.Instance.GetStyleDesc(styleID);
                // The style's default colour is passed with the raw description to GetHtmlDesc,
                // whose returned HTML is what gets written and returned.
                string colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                des = UMProductBLL.GetHtmlDesc(VJIASetting.UNION_MALL_ID, styleID, colr, des);
                htmlScript = des;
                sw.WriteLine(htmlScript);
                // The writer is closed here, before the path is handed to HtmlConvertImg, so all
                // the text has been flushed to the file the converter is given.
                sw.Dispose();
                sw.Close();

                string url = filePath;
                string filename = dir + "\\" + styleID + ".jpg";

                HtmlConvertImg thr = new HtmlConvertImg(url, 0, 0, 0, 0);
                Bitmap bp = thr.GetBitmap();

                // Crop arguments are 10, 10, 700 and the full bitmap height; the cropped bitmap,
                // not the full render, is what gets saved.
                Bitmap b = Tools.KiCut(bp, 10, 10, 700, bp.Height);

                b.Save(filename, ImageFormat.Jpeg);

                return htmlScript;
            }
            catch
            {
                // Any exception from the data calls, the render or the save lands here. The writer
                // is released if it was opened, and the caller gets an empty string instead of an
                // exception.
                if (sw != null)
                {
                    sw.Dispose();
                    sw.Close();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the description HTML through GetHtmlDescByVjia, writing no files or image, and
        /// turns any exception into an empty string.
        /// </summary>
        public string ConvertProductHtmlII(string styleID)
        {
            string htmlScript = string.Empty;

            try
            {
                ///生成HTML文件
                string des = UMProductBLL.Instance.GetStyleDesc(styleID);
                string colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                des = UMProductBLL.GetHtmlDescByVjia(VJIASetting.UNION_MALL_ID, styleID, colr, des);

                htmlScript = des;

                return htmlScript;
            }
            catch
            {
                return string.Empty;
            }
            

        }

        /// <summary>
        /// Starts a new Excel instance and fills one worksheet with this mall's price-follow rows
        /// from GetFollowPriceDB. It saves the sheet to a path under the PriceFollow setting, the
        /// mall ID and a backslash, ending in .xls. Row 1 holds 13 bold, grey, centred headers,
        /// data starts on row 2, and a three-line footer follows after one blank row. The finally
        /// block passes the Excel instance to Tools.Instance.QuitExcel whether or not the sheet was
        /// built.
        /// </summary>
        private void GenUploadPrice()
        {
            Microsoft.Office.Interop.Excel.Application myExcel = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (myExcel == null)
            {
               
            }
            else
            {
                try
                {
               

                string fileDir = Properties.Settings.Default.PriceFollow;
                string filePath = string.Empty;
                string htmlScript = string.Empty;
                fileDir += VJIASetting.UNION_MALL_ID +"\\";

                if (!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }

                // Hour and minute are not zero-padded: at 09:05 the name ends in 95.xls, at 14:30
                // in 1430.xls.
                filePath = fileDir + DateTime.Now.ToString("yyyyMMdd")+DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + ".xls";

                Microsoft.Office.Interop.Excel.Workbooks myBooks = (Microsoft.Office.Interop.Excel.Workbooks)myExcel.Workbooks;

                Microsoft.Office.Interop.Excel.Workbook myBook = (Microsoft.Office.Interop.Excel.Workbook)(myBooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet));

                Microsoft.Office.Interop.Excel.Worksheet mySheet = (Microsoft.Office.Interop.Excel.Worksheet)myBook.Worksheets[1];
                
                //设置单元格为文本格式
                mySheet.Cells.NumberFormatLocal = "@";

                // Alerts are turned off so Excel raises no prompts, such as the overwrite question
                // when SaveAs targets an existing file.
                myExcel.DisplayAlerts = false;


                // Each header cell gets the same treatment: text, grey fill (ColorIndex 15),
                // column autofit, centring and bold. The autofit here sizes only to the header,
                // since data rows are added and refitted later.
                mySheet.Cells[1, 1] = "开始时间";
                Microsoft.Office.Interop.Excel.Range range1_1 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 1];
                range1_1.Interior.ColorIndex = 15;
                range1_1.EntireColumn.AutoFit();
                range1_1.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_1.Font.Bold = true;


                mySheet.Cells[1, 2] = "结束时间";
                Microsoft.Office.Interop.Excel.Range range1_2 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 2];
                range1_2.Interior.ColorIndex = 15;
                range1_2.EntireColumn.AutoFit();
                range1_2.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_2.Font.Bold = true;

                mySheet.Cells[1, 3] = "品牌";
                Microsoft.Office.Interop.Excel.Range range1_3 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 3];
                range1_3.Interior.ColorIndex = 15;
                range1_3.EntireColumn.AutoFit();
                range1_3.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_3.Font.Bold = true;

                mySheet.Cells[1, 4] = "品牌商";
                Microsoft.Office.Interop.Excel.Range range1_4 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 4];
                range1_4.Interior.ColorIndex = 15;
                range1_4.EntireColumn.AutoFit();
                range1_4.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_4.Font.Bold = true;

                mySheet.Cells[1, 5] = "款号";
                Microsoft.Office.Interop.Excel.Range range1_5 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 5];
                range1_5.Interior.ColorIndex = 15;
                range1_5.EntireColumn.AutoFit();
                range1_5.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_5.Font.Bold = true;

                mySheet.Cells[1, 6] = "颜色";
                Microsoft.Office.Interop.Excel.Range range1_6 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 6];
                range1_6.Interior.ColorIndex = 15;
                range1_6.EntireColumn.AutoFit();
                range1_6.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_6.Font.Bold = true;

                mySheet.Cells[1, 7] = "商品编码";
                Microsoft.Office.Interop.Excel.Range range1_7 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 7];
                range1_7.Interior.ColorIndex = 15;
                range1_7.EntireColumn.AutoFit();
                range1_7.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_7.Font.Bold = true;

                mySheet.Cells[1, 8] = "商品名称";
                Microsoft.Office.Interop.Excel.Range range1_8 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 8];
                range1_8.Interior.ColorIndex = 15;
                range1_8.EntireColumn.AutoFit();
                range1_8.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_8.Font.Bold = true;

                mySheet.Cells[1, 9] = "原市场价";
                Microsoft.Office.Interop.Excel.Range range1_9 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 9];
                range1_9.Interior.ColorIndex = 15;
                range1_9.EntireColumn.AutoFit();
                range1_9.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_9.Font.Bold = true;

                mySheet.Cells[1, 10] = "调整市场价";
                Microsoft.Office.Interop.Excel.Range range1_10 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 10];
                range1_10.Interior.ColorIndex = 15;
                range1_10.EntireColumn.AutoFit();
                range1_10.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_10.Font.Bold = true;

                mySheet.Cells[1, 11] = "VJIA售价";
                Microsoft.Office.Interop.Excel.Range range1_11 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 11];
                range1_11.Interior.ColorIndex = 15;
                range1_11.EntireColumn.AutoFit();
                range1_11.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_11.Font.Bold = true;

                mySheet.Cells[1, 12] = "活动价";
                Microsoft.Office.Interop.Excel.Range range1_12 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 12];
                range1_12.Interior.ColorIndex = 15;
                range1_12.EntireColumn.AutoFit();
                range1_12.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_12.Font.Bold = true;

                mySheet.Cells[1, 13] = "备注";
                Microsoft.Office.Interop.Excel.Range range1_13 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[1, 13];
                range1_13.Interior.ColorIndex = 15;
                range1_13.EntireColumn.AutoFit();
                range1_13.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                range1_13.Font.Bold = true;



                // rt is the next sheet row to fill; after the loop it is one past the last data
                // row.
                int rt = 2;               

                // Each row must supply bdate and edate as DateTime, the price columns as decimal
                // and the rest as string. A DBNull or other type in any of them makes a cast
                // throw, which skips the save but still runs the finally block.
                DataTable dt = UMProductBLL.Instance.GetFollowPriceDB(VJIASetting.UNION_MALL_ID);

                int i = 0, j = 0;

                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {

                    mySheet.Cells[rt, 1] = ((DateTime)dt.Rows[ii]["bdate"]).ToShortDateString();
                    // An end date whose short date text equals 1980/1/1 is written as a fixed
                    // label instead of a date. The text comes from the current culture, so the
                    // match holds only where that culture prints dates in that unpadded
                    // year/month/day form.
                    mySheet.Cells[rt, 2] = (((DateTime)dt.Rows[ii]["edate"]).ToShortDateString()) == "1980/1/1" ? "售完即止" : ((DateTime)dt.Rows[ii]["edate"]).ToShortDateString();
                    mySheet.Cells[rt, 3] = (string)dt.Rows[ii]["brand"];
                    mySheet.Cells[rt, 4] = (string)dt.Rows[ii]["brandName"];
                    mySheet.Cells[rt, 5] = (string)dt.Rows[ii]["styleID"];
                    mySheet.Cells[rt, 6] = (string)dt.Rows[ii]["colorID"] + " " + (string)dt.Rows[ii]["colorName"];
                    mySheet.Cells[rt, 7] = (string)dt.Rows[ii]["mallid"];
                    // The name column joins brand, a space, product name, the colour ID with no
                    // space before it, a space and the colour name.
                    mySheet.Cells[rt, 8] = (string)dt.Rows[ii]["brand"] + " " + (string)dt.Rows[ii]["productname"] + (string)dt.Rows[ii]["colorID"] + " " + (string)dt.Rows[ii]["colorName"];
                    mySheet.Cells[rt, 9] = (decimal)dt.Rows[ii]["orimarketprice"];
                    // A zero adjusted market price leaves the cell blank instead of showing 0.
                    mySheet.Cells[rt, 10] = (decimal)dt.Rows[ii]["marketprice"] == 0 ? string.Empty : ((decimal)dt.Rows[ii]["marketprice"]).ToString();
                    mySheet.Cells[rt, 11] = (decimal)dt.Rows[ii]["oriprice"];
                    mySheet.Cells[rt, 12] = (decimal)dt.Rows[ii]["curprice"];
                    mySheet.Cells[rt, 13] = (string)dt.Rows[ii]["reson"];

                    // Every data cell is autofitted and centred through ranReset except columns 7
                    // and 8, which are only autofitted and keep their default alignment.
                    Microsoft.Office.Interop.Excel.Range range1 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 1];
                    range1 = this.ranReset(range1);

                    Microsoft.Office.Interop.Excel.Range range2 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 2];
                    range2 = this.ranReset(range2);

                    Microsoft.Office.Interop.Excel.Range range3 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 3];
                    range3 = this.ranReset(range3);

                    Microsoft.Office.Interop.Excel.Range range4 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 4];
                    range4 = this.ranReset(range4);

                    Microsoft.Office.Interop.Excel.Range range5 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 5];
                    range5 = this.ranReset(range5);

                    Microsoft.Office.Interop.Excel.Range range6 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 6];
                    range6 = this.ranReset(range6);

                    Microsoft.Office.Interop.Excel.Range range7 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 7];
                    range7.EntireColumn.AutoFit();

                    Microsoft.Office.Interop.Excel.Range range8 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 8];
                    range8.EntireColumn.AutoFit();

                    Microsoft.Office.Interop.Excel.Range range9 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 9];
                    range9 = this.ranReset(range9);

                    Microsoft.Office.Interop.Excel.Range range10 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 10];
                    range10 = this.ranReset(range10);

                    Microsoft.Office.Interop.Excel.Range range11 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 11];
                    range11 = this.ranReset(range11);

                    Microsoft.Office.Interop.Excel.Range range12 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 12];
                    range12 = this.ranReset(range12);

                    Microsoft.Office.Interop.Excel.Range range13 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt, 13];
                    range13 = this.ranReset(range13);

                    rt++;
                }

                // The footer starts two rows below rt, leaving one empty row: with 3 data rows on
                // rows 2 to 4, rt is 5 and the footer fills rows 7, 8 and 9, in columns 1 and 2
                // only.
                mySheet.Cells[rt + 2, 1] = "品牌经办人：";
                mySheet.Cells[rt + 2, 2] = "王小明";

                mySheet.Cells[rt + 3, 1] = "公司名称：";
                mySheet.Cells[rt + 3, 2] = "norverex";

                mySheet.Cells[rt + 4, 1] = "日期：：";
                // The last footer value is the run date in the current culture's short date
                // format.
                mySheet.Cells[rt + 4, 2] = DateTime.Now.ToShortDateString();

                 Microsoft.Office.Interop.Excel.Range rge1 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt + 2, 1];
                rge1.EntireColumn.AutoFit();
                Microsoft.Office.Interop.Excel.Range rge2 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt + 2, 2];
                rge2.EntireColumn.AutoFit();
                Microsoft.Office.Interop.Excel.Range rge3 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt + 3, 1];
                rge3.EntireColumn.AutoFit();
                Microsoft.Office.Interop.Excel.Range rge4 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt + 3, 2];
                rge4.EntireColumn.AutoFit();
                Microsoft.Office.Interop.Excel.Range rge5 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt + 4, 1];
                rge5.EntireColumn.AutoFit();
                Microsoft.Office.Interop.Excel.Range rge6 = (Microsoft.Office.Interop.Excel.Range)mySheet.Cells[rt + 4, 2];
                rge6.EntireColumn.AutoFit();

                // SaveAs is given only the path; Type.Missing leaves every other option at Excel's
                // default.
                mySheet.SaveAs(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                myBook.Close(Type.Missing, Type.Missing, Type.Missing);
                }
                finally
                {
                    Tools.Instance.QuitExcel(myExcel);
                }
               
            }
        }

        /// <summary>
        /// Autofits the cell's whole column and centres the cell, then returns the same range so
        /// callers can write range = ranReset(range).
        /// </summary>
        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            return range;
        }

        
        /// <summary>
        /// Sends every row from GetVjiaInvy as its own call to the RSA-based UpdateInvyModel. A
        /// null or empty table does nothing. A timestamp that is not Guid text throws from the Guid
        /// constructor and stops the remaining rows.
        /// </summary>
        private void UpdateOnhandAll()
        {
            DataTable dt = UMProductBLL.Instance.GetVjiaInvy();

            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        this.UpdateInvyModel(dr["skun"].ToString(), dr["qty"].ToString(),new Guid(dr["timestamp"].ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Groups the style's stock rows into batches for UpdateInvyIII. It builds a parameter
        /// string of skun,qty pairs joined by | alongside a matching uItem list. A batch is sent
        /// when row index i reaches a nonzero multiple of 19, and that row starts the next batch;
        /// the final row always sends what is left. With 45 rows the calls carry rows 0 to 18, 19
        /// to 37 and 38 to 44, so 19, 19 and 7 items.
        /// </summary>
        private void UpdateOnhandByStyle(string styleID)
        {
            DataTable dt = UMProductBLL.Instance.GetVjiaInvyStyle(styleID);

            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    string parameter = string.Empty;
                    List<uItem> items = new List<uItem>();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string skun = dt.Rows[i]["skun"].ToString();
                        string qty = dt.Rows[i]["qty"].ToString();
                        // qty must parse as an int and timestamp as Guid text; this loop has no
                        // try, so a bad value throws before the pending batch is sent.
                        Guid timeStamp = new Guid(dt.Rows[i]["timestamp"].ToString());

                        // Reaching i = 19, 38 and so on sends the 19 rows gathered so far, then
                        // resets both the string and the list with the current row as the first
                        // entry.
                        if (i % 19 == 0 && i != 0)
                        {
                            this.UpdateInvyIII(parameter, items);

                            items = new List<uItem>();

                            parameter = skun + "," + qty;
                            items.Add(new uItem(skun,int.Parse(qty),timeStamp));
                        }
                        else 
                        {
                            // Only the very first row of the table skips the | separator; later
                            // batches start in the branch above.
                            if (i != 0)
                            {
                                parameter = parameter + "|" + skun + "," + qty;
                            }
                            else 
                            {
                                parameter = parameter  + skun + "," + qty;
                            }

                            items.Add(new uItem(skun, int.Parse(qty), timeStamp));
                        }
                        // Runs after either branch, so a batch just started by the current row is
                        // still sent when that row is the last: 20 rows give one call of 19 items
                        // and one of 1.
                        if (i == dt.Rows.Count - 1)
                        {
                            this.UpdateInvyIII(parameter, items);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes one SKU's quantity to the VjiaUploadInvy service. The SOAP header carries the
        /// user name and password as they are. The supplier ID is RSA-encrypted under publicIdKey,
        /// and the supplier sign, SKU, quantity and operator under PublicKey. Both success and any
        /// exception go only to Log; nothing is saved through SaveInvyLog here.
        /// </summary>
        public void UpdateInvyModel(string skun,string quantity,Guid timeStamp)
        {
               VjiaUploadInvy.Service service = new VjiaUploadInvy.Service();
            try
            {
                VjiaUploadInvy.MySoapHeader head = new VjiaUploadInvy.MySoapHeader();
                head.Uname = VJIASetting.HeadUname;
                head.Password = VJIASetting.HeadPassword;

                string publicIdKey = VJIASetting.publicIdKey;
                string PublicKey = VJIASetting.PublicKey;
                string SupplierId = VJIASetting.SupplierId;
                string SupplierSign = VJIASetting.SupplierSign;
                string Oper = VJIASetting.Oper;
                SupplierId = RSAEncrypt(SupplierId, publicIdKey);
                SupplierSign = RSAEncrypt(SupplierSign, PublicKey);
                string Skun = RSAEncrypt(skun,PublicKey);
                string Qty = RSAEncrypt(quantity, PublicKey);
                Oper = RSAEncrypt(Oper, PublicKey);

                // The header is set on the proxy before AddInfo so it travels with that call.
                service.MySoapHeaderValue = head;
                service.AddInfo(SupplierId, SupplierSign, Skun, Qty, Oper);

                Log(skun + "更新库存为" + quantity);
            }
            catch (Exception ex)
            {
                Log(skun + "更新失败 errmsg:" + ex);
            }
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of text with an RSA public key given as XML and returns
        /// Base64. Passing false selects PKCS#1 v1.5 padding, which caps input at the key size in
        /// bytes minus 11. With a 1024-bit key that is 117 bytes, so at most 58 characters before
        /// Encrypt throws. The padding is random, so equal inputs give different outputs.
        /// </summary>
        public string RSAEncrypt(string text, string publicKey)
        {
            RSACryptoServiceProvider rsaCyrpto = new RSACryptoServiceProvider();
            rsaCyrpto.FromXmlString(publicKey);
            byte[] src = System.Text.Encoding.Unicode.GetBytes(text);

            byte[] dst = rsaCyrpto.Encrypt(src, false);

            return Convert.ToBase64String(dst);
        }


        /// <summary>
        /// Batch stock push to the VjiaUploadInvy2 service. parameter is the skun,qty|… string,
        /// DES-encoded with Encode along with the supplier ID, and items are the same SKUs used for
        /// logging. A reply of exactly "1" counts as success. Any other reply or an exception mails
        /// the error and records every item as failed, since the reply is not split per item.
        /// </summary>
        public void UpdateInvyModel(string parameter, List<uItem> items)
        {
            VjiaUploadInvy2.Service service = new VjiaUploadInvy2.Service();
            string textItem = string.Empty;
            try
            {
                VjiaUploadInvy2.MySoapHeader head = new VjiaUploadInvy2.MySoapHeader();
                head.Uname = VJIASetting.HeadUname;
                head.Password = VJIASetting.HeadPassword;

                string publicIdKey = VJIASetting.publicIdKey;
                string PublicKey = VJIASetting.PublicKey;
                string SupplierSign = VJIASetting.SupplierSign;
                string Key = VJIASetting.Key;
                string Iv = VJIASetting.IV;
                string SupplierId = VJIASetting.SupplierId;
                string StockChangeDetail = parameter;

                SupplierId = Encode(SupplierId, Key, Iv);
                StockChangeDetail = Encode(StockChangeDetail, Key, Iv);

                service.MySoapHeaderValue = head;
                string result = service.AddInfo(SupplierId, StockChangeDetail);

                if (result != "1")
                {
                    StringBuilder msgErr = new StringBuilder();

                    msgErr.AppendLine("<span>VJIA同步库存错误信息:");
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("错误信息:" + result);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("参数:" + parameter);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("操作人:" + System.Environment.UserName);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("操作机号:" + System.Environment.MachineName);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("</span>");

                    // The three address arguments come from GetEmailRole with role codes F, T and
                    // C for this mall.
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                                , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                               , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C")
                               , VJIASetting.UNION_MALL_ID + "同步库存错误信息"
                               , msgErr.ToString());
                    textItem = string.Empty;
                    foreach (uItem item in items)
                    {
                        // Each SKU gets a log row with status F, the reply and the unencoded
                        // parameter, so the record shows exactly what was sent.
                        UMProductBLL.Instance.SaveInvyLog(VJIASetting.UNION_MALL_ChannelID
                                                            , item.SkunID
                                                            , item.TimeStamp
                                                            , item.Onhand
                                                            , "F"
                                                            , "错误信息:" + result + ",参数:" + parameter);

                        // textItem collects skun|onhand|timestamp; for each item to form the
                        // summary log line.
                        textItem = textItem + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }
                    this.Log("库存更新失败" + textItem,"F");

                }
                else
                {
                    textItem = string.Empty;
                    foreach (uItem item in items)
                    {
                        // Success marks each item Y with an empty message.
                        UMProductBLL.Instance.SaveInvyLog(VJIASetting.UNION_MALL_ChannelID
                                                            , item.SkunID
                                                            , item.TimeStamp
                                                            , item.Onhand
                                                            , "Y"
                                                            , "");
                        textItem = textItem + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }

                    Log(textItem);
                }
                
            }
            catch (Exception ex)
            {
                // A thrown call fails the whole batch the same way a bad reply does, with
                // ex.Message as the error text; if SendMail or SaveInvyLog throws here, that
                // exception leaves the method.
                StringBuilder msgErr = new StringBuilder();

                msgErr.AppendLine("<span>VJIA同步库存错误信息:");
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("错误信息:" + ex.Message);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("参数:" + parameter);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("操作人:" + System.Environment.UserName);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("操作机号:" + System.Environment.MachineName);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                            , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                           , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C")
                           , VJIASetting.UNION_MALL_ID + "同步库存错误信息"
                           , msgErr.ToString());
                
                textItem = string.Empty;
                foreach (uItem item in items)
                {
                    UMProductBLL.Instance.SaveInvyLog(VJIASetting.UNION_MALL_ChannelID
                                                        , item.SkunID
                                                        , item.TimeStamp
                                                        , item.Onhand
                                                        , "F"
                                                        , "错误信息:" + ex.Message + ",参数:" + parameter);

                    textItem = textItem + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                }
                this.Log("库存更新失败" + textItem, "F");
            }
        }

        /// <summary>
        /// Batch push used by UpdateOnhandByStyle, sent to the StorageSync service. Only the detail
        /// string is DES-encoded; the supplier ID goes as it is. The reply counts as success only
        /// if it contains &lt;resultcode&gt;0&lt;/resultcode&gt;. Otherwise every item is logged F,
        /// and mail is sent unless the reply contains the partial-failure marker text.
        /// </summary>
        public void UpdateInvyIII(string parameter, List<uItem> items)
        {
            VjiaUploadInvy3.StorageSyncService service = new VjiaUploadInvy3.StorageSyncService();
            string textItem = string.Empty;
            try
            {
                VjiaUploadInvy3.MySoapHeader head = new VjiaUploadInvy3.MySoapHeader();
                head.Uname = VJIASetting.HeadUname;
                head.Password = VJIASetting.HeadPassword;

                string publicIdKey = VJIASetting.publicIdKey;
                string PublicKey = VJIASetting.PublicKey;
                string SupplierSign = VJIASetting.SupplierSign;
                string Key = VJIASetting.Key;
                string Iv = VJIASetting.IV;
                string SupplierId = VJIASetting.SupplierId;
                string StockChangeDetail = parameter;

                StockChangeDetail = Encode(StockChangeDetail, Key, Iv);

                service.MySoapHeaderValue = head;
                string result = service.StorageSync(SupplierId, StockChangeDetail);

                // A substring test, so any reply holding that exact tag passes whatever else it
                // carries.
                if (!result.Contains("<resultcode>0</resultcode>"))
                {
                    StringBuilder msgErr = new StringBuilder();

                    msgErr.AppendLine("<span>VJIA同步库存错误信息:");
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("错误信息:" + result);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("参数:" + parameter);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("操作人:" + System.Environment.UserName);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("操作机号:" + System.Environment.MachineName);
                    msgErr.AppendLine("</br>");
                    msgErr.AppendLine("</span>");
                    // Partial failures skip the mail but still get the per-item F records below.
                    if (!result.Contains("部分失败"))
                    {
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                                    , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                                   , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C")
                                   , VJIASetting.UNION_MALL_ID + "同步库存错误信息"
                                   , msgErr.ToString());

                    }
                    textItem = string.Empty;
                    foreach (uItem item in items)
                    {
                        UMProductBLL.Instance.SaveInvyLog(VJIASetting.UNION_MALL_ChannelID
                                                            , item.SkunID
                                                            , item.TimeStamp
                                                            , item.Onhand
                                                            , "F"
                                                            , "错误信息:" + result + ",参数:" + parameter);

                        textItem = textItem + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }
                    // This failure log line includes the raw reply, unlike the one in
                    // UpdateInvyModel.
                    this.Log("库存更新失败" + result + textItem, "F");

                }
                else
                {
                    textItem = string.Empty;
                    foreach (uItem item in items)
                    {
                        UMProductBLL.Instance.SaveInvyLog(VJIASetting.UNION_MALL_ChannelID
                                                            , item.SkunID
                                                            , item.TimeStamp
                                                            , item.Onhand
                                                            , "Y"
                                                            , "");
                        textItem = textItem + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }

                    Log(textItem);
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including a null reply reaching Contains, fail the whole batch here
                // and always attempt the mail.
                StringBuilder msgErr = new StringBuilder();

                msgErr.AppendLine("<span>VJIA同步库存错误信息:");
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("错误信息:" + ex.Message);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("参数:" + parameter);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("操作人:" + System.Environment.UserName);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("操作机号:" + System.Environment.MachineName);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                            , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                           , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C")
                           , VJIASetting.UNION_MALL_ID + "同步库存错误信息"
                           , msgErr.ToString());

                textItem = string.Empty;
                foreach (uItem item in items)
                {
                    UMProductBLL.Instance.SaveInvyLog(VJIASetting.UNION_MALL_ChannelID
                                                        , item.SkunID
                                                        , item.TimeStamp
                                                        , item.Onhand
                                                        , "F"
                                                        , "错误信息:" + ex.Message + ",参数:" + parameter);

                    textItem = textItem + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                }
                this.Log("库存更新失败" + textItem, "F");
            }
        }

        #endregion


        #region VJIA下载sku产品信息

        /// <summary>
        /// Downloads the supplier's product list from the GetProductInfo service for the 30 days
        /// before today, 100 products a page. The first call only reads allpagenum; the loop then
        /// fetches pages 1 through allpagenum, so page 1 is requested twice. type 0 maps each SKU
        /// and its on-sale flag through GetSku. type 1 first clears the channel's on-sale stock,
        /// and every nonzero type saves each SKU's fororder quantity.
        /// </summary>
        public void GetProductInfo(int type = 0)
        {
            VjiaGetProductInfo.GetProductInfoService service = new VjiaGetProductInfo.GetProductInfoService();
            VjiaGetProductInfo.MySoapHeader head = new VjiaGetProductInfo.MySoapHeader();
            head.Uname = VJIASetting.HeadUname;
            head.Password = VJIASetting.HeadPassword;
            string Key = VJIASetting.Key;
            string Iv = VJIASetting.IV;
            string SupplierId = VJIASetting.SupplierId;

            string StockChangeDetail = string.Empty;
            StockChangeDetail = Encode(StockChangeDetail, Key, Iv);
            service.MySoapHeaderValue = head;

            try
            {
                // a is today at midnight, so the window runs from 30 days earlier to the start of
                // today, both sent as DateTime.ToString text in the current culture.
                DateTime a = DateTime.Now.Date;
                string syntype = "up";

                string result = service.GetProductInfo(SupplierId, "1", "100", syntype, a.AddDays(-30).ToString(), a.ToString(), "all");
                // A reply containing the no-products marker text ends the run without touching
                // stored data, so type 1 clears nothing.
                if (!result.Contains("没有可处理的商品"))
                {
                    XmlNode root = Tools.Instance.GetXmlRoot(result);
                    int allPageNum = int.Parse(root.SelectSingleNode("resultdetail").SelectSingleNode("allpagenum").InnerText.ToString());

                    if (type == 1)
                    {
                        // Clearing happens only after the first reply shows there are products and
                        // before any page is saved, so a failure midway leaves the channel holding
                        // just the pages saved so far.
                        UMOnSaleBLL.Instance.ClearOnSaleInvy(VJIASetting.UNION_MALL_ChannelID.ToString());
                    }

                    for (int i = 1; i <= allPageNum; i++)
                    {
                        result = service.GetProductInfo(SupplierId, i.ToString(), "100", syntype, a.AddDays(-30).ToString(), a.ToString(), "all");
                        root = Tools.Instance.GetXmlRoot(result);
                        XmlNode productList = root.SelectSingleNode("resultdetail").SelectSingleNode("productlist");

                        if (productList.SelectSingleNode("product") != null)
                        {
                            foreach (XmlNode node in productList.SelectNodes("product"))
                            {
                                // Every product field arrives DES-encrypted under the same Key and
                                // IV that Encode uses. The decrypted barcode has spaces removed
                                // and is rebuilt from its Left(…, 8) part, the fixed text 001 and
                                // its Right(…, 4) part.
                                string skun = DesDecode(node.SelectSingleNode("barcode").InnerText.ToString(), Key, Iv).Replace(" ","");
                                skun = Tiger.Common.SystemFunction.Left(skun,8) + "001" + Tiger.Common.SystemFunction.Right(skun,4);
                                string sku = DesDecode(node.SelectSingleNode("sku").InnerText.ToString(), Key, Iv);
                                // onsale must decrypt to True or False and fororder to an int. A
                                // bad value, or a null from DesDecode, throws and through the
                                // catch stops all later products and pages.
                                bool onSale = bool.Parse(DesDecode(node.SelectSingleNode("onsale").InnerText.ToString(), Key, Iv));
                                int onhand = int.Parse(DesDecode(node.SelectSingleNode("fororder").InnerText.ToString(), Key, Iv));
                                
                                if (type == 0)
                                {
                                    // An on-sale product is passed as "0", one not on sale as "1".
                                    UMProductBLL.Instance.GetSku(VJIASetting.UNION_MALL_ID, skun, sku, onSale ? "0" : "1");
                                }
                                else
                                {
                                    UMOnSaleBLL.Instance.SaveOnSaleInvy(VJIASetting.UNION_MALL_ChannelID.ToString(),skun,onhand,"");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure mails the message to this mall's roles and logs it with F; products
                // saved before the failure stay saved.
                StringBuilder msgErr = new StringBuilder();

                msgErr.AppendLine("<span>VJIA下载sku错误信息:");
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("错误信息:" + ex.Message);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("操作人:" + System.Environment.UserName);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("操作机号:" + System.Environment.MachineName);
                msgErr.AppendLine("</br>");
                msgErr.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                            , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                           , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C")
                           , VJIASetting.UNION_MALL_ID + "下载sku错误信息"
                           , msgErr.ToString());

                this.Log(ex.Message,"F");
            }
        }


        /// <summary>
        /// DES-encrypts data and returns Base64. Key and Iv are taken as ASCII bytes and must each
        /// be 8 bytes for DES, or CreateEncryptor throws. The provider defaults apply, CBC with
        /// PKCS7 padding, and the StreamWriter writes UTF-8 without a byte order mark. So 10 bytes
        /// of UTF-8 pad to 16 and encode as 24 Base64 characters.
        /// </summary>
        public string Encode(string data, string Key, string Iv)
        {
            byte[] k = UTF8Encoding.ASCII.GetBytes(Key);
            byte[] iv = UTF8Encoding.ASCII.GetBytes(Iv);

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            int h = des.KeySize;

            MemoryStream desStream = new MemoryStream();
            CryptoStream Encryptor = new CryptoStream(desStream, des.CreateEncryptor(k, iv), CryptoStreamMode.Write);

            StreamWriter sw = new StreamWriter(Encryptor);
            sw.Write(data);
            sw.Flush();
            // The writer is flushed first so all text has reached the CryptoStream;
            // FlushFinalBlock then writes the padded last block, without which the output would
            // lack it.
            Encryptor.FlushFinalBlock();
            sw.Flush();

            // GetBuffer returns the stream's whole internal array, which can be longer than the
            // data, so Length limits the bytes that are encoded.
            return Convert.ToBase64String(desStream.GetBuffer(), 0, (int)desStream.Length);
        }

        /// <summary>
        /// Reverses Encode: Base64 to bytes, DES-CBC decrypt with the ASCII key and IV, then read
        /// as text by a StreamReader, which defaults to UTF-8. Input that is not valid Base64
        /// returns null instead of throwing; a wrong key or broken padding still throws from
        /// ReadToEnd.
        /// </summary>
        public static string DesDecode(string data, string key, string iv)
        {
            byte[] k = UTF8Encoding.ASCII.GetBytes(key);
            byte[] v = UTF8Encoding.ASCII.GetBytes(iv);

            byte[] data2;
            try
            {
                data2 = Convert.FromBase64String(data);
            }
            catch
            {
                return null;
            }

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream desStream = new MemoryStream(data2);
            CryptoStream Encryptor = new CryptoStream(desStream, des.CreateDecryptor(k, v), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(Encryptor);
            return sr.ReadToEnd();
        } 

        #endregion


        /// <summary>
        /// Finds shop cid01 products that have a vjname but no image row yet. It fetches each
        /// product's page and stores the first carousel image URL through the es_vj_insertsrcimg
        /// procedure. Nothing here catches errors, so one failed request or query stops the
        /// remaining rows.
        /// </summary>
        public void downpicfirst() // 获取vjia data图片
        {
            string sqlconn = Tools.tiger13eshopconn;

            // sku is the first 13 characters of vjgsku, and NOT EXISTS compares it with
            // amstyl+amcolr, so products already holding an image row for this shop are left out.
            DataTable dt = Tiger.Common.DBClient.GetDBData("select * from (select distinct vjname,left(vjgsku,13) sku from vjskun where vjshop='cid01' and vjname<>'') a where not exists(select * from ama_stylimg where amsite='cid01' and sku=amstyl+amcolr)", sqlconn).Tables[0];

            foreach (DataRow dr1 in dt.Rows)
            {

                string vjname = dr1["vjname"].ToString().Trim();
                string sku = dr1["sku"].ToString().Trim();

                //1 确定要抓取网址的 request      
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create("http://item.vjia.com/" + vjname + ".html");
                //2 请求方法赋值给request 的Method  如采用Get 方式向服务器请求
                //其中req.Method的信息存储在本地的HttpWebRequest对象中，但未发送请求。直到通过HttpWebResponse对象来获取服务器的响应时  抓取才开始
                req.Method = "GET";
                //3 创建HttpWebResponse对象，获取对服务器发起抓取请求后服务器返回的响应
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();


                //4 流 从HttpWebResponse对象中获取Stream流  
                Stream stream = res.GetResponseStream();

                //6 将流Stream 写入StreamReader读取器
                string html = new StreamReader(stream, Encoding.GetEncoding("UTF-8")).ReadToEnd();

                stream.Close();

                // The pattern wants the carousel list tag, then only spaces, then an li and the
                // first img tag. Because " *" allows only spaces, line breaks are removed below
                // before matching.
                Regex rex = new Regex(@"<ul id=""mycarousel"" class=""jcarousel-skin-tango""> *<li>[^><]*<img[^><]*>");

                html = html.Replace("\n", "");
                html = html.Replace("\r", "");

                Match str = rex.Match(html);

                // Regex.Match never returns null; a page without the carousel gives an empty Value
                // and the product is skipped.
                if (str == null || str.Value == "")
                {
                    continue;
                }
                else
                {
                    // Cuts the src value out of the img tag. For <img src="p/small/a.jpg" /> it
                    // keeps src="p/small/a.jpg" /, trims the slash and space, drops the quotes and
                    // src=, and gives p/small/a.jpg, then p/mid/a.jpg.
                    string imgurl = str.Value;
                    imgurl = imgurl.Substring(imgurl.IndexOf("src"));
                    imgurl = imgurl.Substring(0, imgurl.LastIndexOf(">")).TrimEnd('/', ' ');
                    imgurl = imgurl.Replace("\"", "");
                    imgurl = imgurl.Replace("src=", "");
                    imgurl = imgurl.Replace("small", "mid");

                    // Single quotes are doubled so each value stays inside its quoted literal in
                    // the command text; the returned DataSet is not read.
                    DataSet dttt = Tiger.Common.DBClient.GetDBData("es_vj_insertsrcimg 'CID01','" + sku.Replace("'", "''") + "','" + imgurl.Replace("'", "''") + "'", sqlconn);


                }

            }
        }
    }
}
