/*
 * Handles product sync for one union-mall channel. UpdatePrice builds a price-follow spreadsheet
 * through Excel interop from database rows. UpdateOnhand pushes stock levels in batches through a
 * controller, which MyController configures from the static VelreTraSetting fields on every read.
 * ExportCID07Pic fills a per-style folder with numbered images: a rendered page image, then seal
 * and model photos (each shrunk below 300 KB by CheckSize), then a size chart, and finally
 * separate 1200x900 and 500x375 detail images. VelreTraSetting.UNION_MALL_ID names the output
 * folders and filters the database queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.IO;
using DownLoadPhoto;
using ImageEit;
using ImageChange = ImageEit.ImageChange;
using Tiger.EShop.Controller;
using UnionMallSync.Properties;
using System.Web.Script.Serialization;
using UnionMallBll;

namespace UnionMallSync.VelreTra
{
    /// <summary>
    /// One order or stock line: sku, quantity, unit price and total amount.
    /// </summary>
    public class spitItem
    {
        public string _skun;   //sku
        public int _qty;  //数量
        public decimal _price; //单价
        public decimal _amount;  //总计

        public spitItem()
        {

        }
        public spitItem(string Skun, int Qty, decimal Price, decimal Amount)
        {
            this._skun = Skun;
            this._qty = Qty;
            this._price = Price;
            this._amount = Amount;
        }
        /// <summary>
        /// Derives the unit price from the total, rounded to four decimals; for example, Amount 100
        /// and Qty 3 give a price of 33.3333. A Qty of zero makes the decimal division throw
        /// DivideByZeroException.
        /// </summary>
        public spitItem(string Skun, int Qty, decimal Amount)
        {
            this._skun = Skun;
            this._qty = Qty;
            this._price = Math.Round(Amount / Qty, 4);
            this._amount = Amount;
        }
    }

    public class VelreTraProduct : Handler, ISyncProduct
    {
        public void DownloadSku(string type)
        {
        }
        /// <summary>
        /// Read it through MyController so that host, pid and sign key are set before use.
        /// </summary>
        VirtualWare.Controller _myController = new VirtualWare.Controller();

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
        /// Prices are not pushed to the mall here; the follow-price workbook is written to disk
        /// instead.
        /// </summary>
        public void UpdatePrice()
        {
            GenUploadPrice();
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
        /// The mall response text returned by UpdateInvy is dropped here.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            UpdateInvy(styleID);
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
        }


        public void DownloadSku()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Copies host, pid and sign key from the static settings on every read, so changes to
        /// VelreTraSetting take effect on the next call. The same controller instance is returned
        /// each time.
        /// </summary>
        public VirtualWare.Controller MyController
        {
            get
            {
                _myController.host = VelreTraSetting.Host;
                _myController.pid = VelreTraSetting.Pid;
                _myController.sign_key = VelreTraSetting.Sign_key;
                return _myController;
            }
        }

        /// <summary>
        /// Writes a header row and then one row per follow-price record into a new single-sheet
        /// workbook, saves it under the mall's folder, and always hands the Excel instance back to
        /// QuitExcel.
        /// </summary>
        private void GenUploadPrice()
        {
            _Application excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (excelApp == null)
            {
                return;
            }
            else
            {
                try
                {
                #region 生成文件
                // The pieces are joined by plain concatenation, so the PriceFollow setting must
                // end with a backslash for the mall ID to become a subfolder.
                string path = UnionMallSync.Properties.Settings.Default.PriceFollow;
                string excelPath = string.Empty;
                string fileName = string.Empty;
                path = path + VelreTraSetting.UNION_MALL_ID + @"\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Hour and minute are not zero-padded; at 14:07 the name ends in "147.xls". A
                // second run within the same minute targets the same file.
                excelPath = path + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + ".xls";
                Workbooks wbs = excelApp.Workbooks;
                Microsoft.Office.Interop.Excel.Workbook wb = wbs.Add(XlWBATemplate.xlWBATWorksheet);
                Worksheet wst = wb.Worksheets[1] as Worksheet;

                // Setting every cell to text before any value is written keeps barcodes and
                // numbers exactly as written, without number conversion or dropped leading zeros.
                wst.Cells.NumberFormatLocal = "@";
                // Suppresses Excel prompts, such as the overwrite confirmation SaveAs would
                // otherwise raise when the file already exists.
                excelApp.DisplayAlerts = false;

                // Each of the six header cells gets the same treatment: grey fill (ColorIndex 15),
                // auto-fit column, centred and bold.
                wst.Cells[1, 1] = "货号";
                Range resFormat = wst.Cells[1, 1] as Range;
                resFormat.Interior.ColorIndex = 15;
                resFormat.EntireColumn.AutoFit();
                resFormat.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                resFormat.Font.Bold = true;

                wst.Cells[1, 2] = "条码";
                resFormat = wst.Cells[1, 2] as Range;
                resFormat.Interior.ColorIndex = 15;
                resFormat.EntireColumn.AutoFit();
                resFormat.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                resFormat.Font.Bold = true;

                wst.Cells[1, 3] = "okbuy原售价";
                resFormat = wst.Cells[1, 3] as Range;
                resFormat.Interior.ColorIndex = 15;
                resFormat.EntireColumn.AutoFit();
                resFormat.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                resFormat.Font.Bold = true;

                wst.Cells[1, 4] = "okbuy原供价";
                resFormat = wst.Cells[1, 4] as Range;
                resFormat.Interior.ColorIndex = 15;
                resFormat.EntireColumn.AutoFit();
                resFormat.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                resFormat.Font.Bold = true;

                wst.Cells[1, 5] = "okbuy现售价";
                resFormat = wst.Cells[1, 5] as Range;
                resFormat.Interior.ColorIndex = 15;
                resFormat.EntireColumn.AutoFit();
                resFormat.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                resFormat.Font.Bold = true;

                wst.Cells[1, 6] = "okbuy现供价";
                resFormat = wst.Cells[1, 6] as Range;
                resFormat.Interior.ColorIndex = 15;
                resFormat.EntireColumn.AutoFit();
                resFormat.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                resFormat.Font.Bold = true;

                // The casts below require productName and sku to be strings and the four price
                // columns to be decimals. A DBNull value throws InvalidCastException, which skips
                // SaveAs; the finally block still quits Excel and the exception propagates.
                System.Data.DataTable dt = UnionMallBll.UMProductBLL.Instance.GetFollowPriceDB(VelreTraSetting.UNION_MALL_ID);
                int startIndex = 2;

                int startcount = 0;

                // Data starts at row 2 under the header. Each column is auto-fitted again after
                // every row, and the barcode column is also centred via ranReset.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    wst.Cells[startIndex, 1] = (string)dt.Rows[i]["productName"];
                    wst.Cells[startIndex, 2] = (string)dt.Rows[i]["sku"];
                    wst.Cells[startIndex, 3] = (decimal)dt.Rows[i]["curprice"];
                    wst.Cells[startIndex, 4] = (decimal)dt.Rows[i]["old_whlprice"];
                    wst.Cells[startIndex, 5] = (decimal)dt.Rows[i]["oriprice"];
                    wst.Cells[startIndex, 6] = (decimal)dt.Rows[i]["new_whlprice"];

                    resFormat = wst.Cells[startIndex, 1] as Range;
                    resFormat.EntireColumn.AutoFit();

                    resFormat = wst.Cells[startIndex, 2] as Range;
                    resFormat = ranReset(resFormat);

                    resFormat = wst.Cells[startIndex, 3] as Range;
                    resFormat.EntireColumn.AutoFit();

                    resFormat = wst.Cells[startIndex, 4] as Range;
                    resFormat.EntireColumn.AutoFit();

                    resFormat = wst.Cells[startIndex, 5] as Range;
                    resFormat.EntireColumn.AutoFit();

                    resFormat = wst.Cells[startIndex, 6] as Range;
                    resFormat.EntireColumn.AutoFit();

                    startIndex++;
                }
                // SaveAs on the worksheet writes the whole workbook to excelPath, with every
                // optional argument left at Excel's default.
                wst.SaveAs(excelPath,
                      System.Type.Missing, System.Type.Missing,
                      System.Type.Missing, System.Type.Missing, System.Type.Missing,
                      System.Type.Missing, System.Type.Missing,
                      System.Type.Missing, System.Type.Missing);

                wb.Close(Type.Missing, Type.Missing, Type.Missing);
                #endregion
                }
                finally
                {
                    // Runs whether or not building the sheet succeeded, so the Excel instance is
                    // handed back even after an exception.
                    Tools.Instance.QuitExcel(excelApp);
                }
            }
        }

        /// <summary>
        /// Auto-fits and centres the range's column, then returns the same range so callers can
        /// reassign it in one line.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            return range;

        }

        /// <summary>
        /// Styles whose brand is "BLS" are handed to JalreLorProduct.UpdateOnhand. All other styles
        /// have their sku stock sent to the mall in batches. The result is the mall's response to
        /// the last batch sent, or empty when the BLS branch ran.
        /// </summary>
        private string UpdateInvy(string styleID)
        {

            String mallResult = "";
            string sourceStyle = UnionMallBll.UMProductBLL.Instance.GetStyleBrand(styleID);
            if (sourceStyle != "BLS")
            {
                try
                {
                    List<UmSkun> onhandSku = UMProductBLL.Instance.GetStyleWSInvy(styleID, VelreTraSetting.UNION_MALL_ID, 2);
                    Dictionary<String, int> skuOnhand = new Dictionary<String, int>();
                    foreach (UmSkun Uskun in onhandSku)
                    {
                        // Add throws on a duplicate SkunID. The catch below then logs it with "F",
                        // and the remaining skus are not sent.
                        skuOnhand.Add(Uskun.SkunID, (int)Uskun.Onhand);
                        // The check runs after Add, so a batch goes out when it reaches 21
                        // entries. For example, 50 skus are sent as 21, 21 and then a final 8.
                        if (skuOnhand.Count > 20)
                        {
                            MyController.updateProductSizeInfos(skuOnhand, ref mallResult);
                            skuOnhand = new Dictionary<string, int>();
                            // Each call overwrites mallResult, so it is logged right after every
                            // batch.
                            Log(mallResult);
                        }

                    }
                    // Sends the remainder. This call also happens with an empty dictionary, for
                    // example when there are exactly 21 or zero skus.
                    MyController.updateProductSizeInfos(skuOnhand, ref mallResult);
                    Log(mallResult);
                }
                catch (Exception o)
                {
                    Log(o.ToString(), "F");
                }
            }
            else
            {
                UnionMallSync.JalreLor.JalreLorProduct JalreLor = new JalreLor.JalreLorProduct();
                JalreLor.UpdateOnhand(styleID);
            }


            return mallResult;
        }

        /// <summary>
        /// Connection string used by GetVjSkundt.
        /// </summary>
        public string eshopconn = Tools.tiger13eshopconn;
        public void ExportCID07Pic(string styleID, ref string errmsg)
        {

            string path = UnionMallSync.Properties.Settings.Default.VELRETRAItem;
            Tiger.Common.SystemFunction.CreateFolder(path);
            // Splits styleID into an 11-character style and a 2-character colour code. The colour
            // code prefixes every photo file pattern below.
            string style = Tiger.Common.SystemFunction.Left(styleID, 11);
            string spath = @"\\files.example\productphoto\" + style;
            string bpath = @"\\files.example\productphoto\" + style;
            string color = Tiger.Common.SystemFunction.Right(styleID, 2);
            string filepath = string.Empty;
            string xzfilepath = string.Empty;
            string filepath1200 = string.Empty;
            string filepath500 = string.Empty;
            string sStyle = "";
            sStyle = style + color;
            // When the lookup returns a row, its vjjsku value names the output folder instead of
            // style plus colour.
            System.Data.DataTable dt = GetVjSkundt("CID07", sStyle, "");
            if (dt.Rows.Count > 0)
            {
                sStyle = dt.Rows[0]["vjjsku"].ToString().Trim();
            }
            // The xiazhan folder receives the numbered main images; 1200-900 and 500-375 receive
            // one detail image each.
            filepath = path + sStyle + @"\xiazhan\";
            xzfilepath = path + sStyle + @"\";
            filepath1200 = path + sStyle + @"\1200-900\";
            filepath500 = path + sStyle + @"\500-375\";

            if (!Directory.Exists(filepath))
            {
                Directory.CreateDirectory(filepath);
            }
            if (!Directory.Exists(filepath1200))
            {
                Directory.CreateDirectory(filepath1200);
            }
            if (!Directory.Exists(filepath500))
            {
                Directory.CreateDirectory(filepath500);
            }
            if (filepath[filepath.Length - 1] != Path.DirectorySeparatorChar)
            {
                filepath += Path.DirectorySeparatorChar;
            }
            ImageEditor ImgEtr = new ImageEditor();
            // Number 1 is taken by the rendered page image. Every later image increments the
            // counter before it is named, so files continue as 2.jpg, 3.jpg and so on.
            int no = 1;
            string Url = "http://web.example/VJService/Gethtml.aspx?site=VELRETRA&style=" + style;
            // The bitmap produced for the style's page URL becomes 1.jpg in the main folder.
            Tiger.Common.HtmlConvertImg myhtml = new Tiger.Common.HtmlConvertImg(Url, 750, 0, 750, 0);
            System.Drawing.Bitmap aHtml = myhtml.GetBitmap();
            aHtml.Save(filepath + "1.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            if (Directory.Exists(bpath))
            {
                string pattern = "SEAL*_0750*.jpg";
                string[] ssFiles = Directory.GetFiles(spath, pattern);
                if (ssFiles.Length == 0)
                {
                    pattern = "SEAL*_0750*.jpg";
                    ssFiles = Directory.GetFiles(spath, pattern);
                }
                for (int i = 0; i < ssFiles.Length; i++)
                {
                    // Names containing "_300K.jpg" are compressed copies produced by CheckSize, so
                    // they are skipped to avoid copying them twice.
                    if (ssFiles[i].Contains("_300K.jpg")) continue;
                    string name1 = string.Empty;
                    no++;
                    name1 = no.ToString();


                    // Copies the compressed version when the source exceeds 300 KB, otherwise the
                    // original. Overwriting lets a rerun replace earlier output.
                    File.Copy(CheckSize(ssFiles[i], 300, 750), filepath + name1 + ".jpg", true);
                }
            }
            // A missing photo folder yields null from the helper, which becomes an empty list
            // here.
            List<string> files = GetProductModelPhotos_CID07(spath, color, "0750_0750_07", false) ?? new List<string>();
            List<string> files07 = new List<string>();
            // With no 750-sized model photos, 1000x1000 photos are used instead, and a 750x750
            // copy of each is written beside it.
            if (files.Count == 0)
            {
                files.Clear();
                files = GetProductModelPhotos_CID07(spath, color, "1000_1000", true) ?? new List<string>();
                for (int i = 0; i < files.Count; i++)
                {
                    // The 9 characters before ".jpg" are replaced. For example,
                    // 01_2_1_3_1000_1000.jpg becomes 01_2_1_3_0750_0750_07.jpg.
                    files07.Add(files[i].Substring(0, files[i].ToUpper().Replace("PAIPAI", "").Replace("B2C", "").IndexOf(".JPG") - 9) + "0750_0750_07.jpg");
                    ImgEtr.Edit(files[i], files07[i], 750, 750, false, false, ImageEditor.PictureEditMode.Bicubic);
                }
            }
            else
            {
                files07 = files;
            }
            // At most 18 model photos are considered; with 25 found, only the first 18 are used.
            // Skipped _300K entries still count toward the 18.
            int cnt = files07.Count >= 18 ? 18 : files07.Count;
            for (var i = 0; i < cnt; i++)
            {
                if (files07[i].Contains("_300K.jpg")) continue;
                string name2 = string.Empty;
                no++;
                name2 = no.ToString();
                string filename = files07[i];

                File.Copy(CheckSize(filename, 300, 750), filepath + name2 + ".jpg", true);
                // File.Copy carries over the source attributes, so resetting them to Normal keeps
                // a read-only flag from blocking later overwrites.
                File.SetAttributes(filepath + name2 + ".jpg", FileAttributes.Normal);
            }
            // The next number is reserved for the size chart. For example, with two seal images
            // and five model photos the chart becomes 9.jpg. If the download fails, the message
            // goes to errmsg and numbering continues without it.
            no++;
            try
            {
                string filename = filepath + no.ToString() + ".jpg";
                string imageUrl = "http://web.example/VJService/size.aspx?shop=CID07&style=" + style;
                System.Drawing.Image image;
                image = GetImageFromUrl(imageUrl);
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                image.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            catch (Exception ex)
            {
                errmsg = ex.Message;
            }
            // The patterns are tried in order. A ready-made 1200x900 file is copied straight in,
            // and tmpfiles is cleared so that no regenerated image overwrites it.
            if (Directory.Exists(bpath))
            {
                string pattern = color + "_2_0_3_1000_1000*.jpg";
                string[] tmpfiles = Directory.GetFiles(spath, pattern);
                if (tmpfiles.Length == 0)
                {
                    pattern = color + "_2_1_3_1000_1000*.jpg";
                    tmpfiles = Directory.GetFiles(spath, pattern);
                    if (tmpfiles.Length == 0)
                    {
                        pattern = color + "_1_1_1_1200_0900.jpg";
                        tmpfiles = Directory.GetFiles(spath, pattern);
                        if (tmpfiles.Length != 0)
                        {
                            File.Copy(tmpfiles[0], filepath1200 + "1.jpg", true);
                            tmpfiles = new string[0];
                        }
                        else
                        {
                            pattern = color + "_1_?_1_1000_1000.jpg";
                            tmpfiles = Directory.GetFiles(spath, pattern);
                        }
                    }
                }
                if (tmpfiles.Length != 0)
                {
                    // Only the first match is used. It is regenerated at 1200x900 and then
                    // compressed below 300 KB.
                    for (int i = 0; i < 1; i++)
                    {
                        DownLoadPhoto.DownLoadImage.Instance.GenImage(tmpfiles[i], filepath1200 + "1.jpg", 1200, 900);
                        var bhgDetailFname = filepath1200 + "1.jpg";
                        FileInfo oFile = new FileInfo(bhgDetailFname);
                        // Whole kilobytes plus a 5 KB margin; a file of 310,000 bytes gives 302 +
                        // 5 = 307, which is over 300.
                        long sizeValue = long.Parse(oFile.Length.ToString()) / 1024 + 5;//转换到Kb 
                        var bhgDetailFname2 = filepath1200 + "2.jpg";
                        int quality1 = 95;

                        if (sizeValue > 300)
                        {
                            ImageChange imgChg = new ImageChange();
                            // Re-encodes from 1.jpg into 2.jpg, starting at quality 95 and
                            // dropping by 5 until the estimate is at most 300. 2.jpg then replaces
                            // 1.jpg, and a failed delete or move is ignored.
                            imgChg.Thumbnail(bhgDetailFname, bhgDetailFname2, 0, 1200, quality1, ImageChange.ImgThumbnailType.BestSize);
                            oFile = new FileInfo(bhgDetailFname2);
                            sizeValue = long.Parse(oFile.Length.ToString()) / 1024 + 5;
                            while (sizeValue > 300)
                            {
                                quality1 -= 5;

                                if (sizeValue > 300)
                                {
                                    imgChg.Thumbnail(bhgDetailFname, bhgDetailFname2, 0, 1200, quality1, ImageChange.ImgThumbnailType.BestSize);
                                }
                                oFile = new FileInfo(bhgDetailFname2);
                                sizeValue = long.Parse(oFile.Length.ToString()) / 1024 + 5;
                            }

                            try
                            {
                                System.IO.File.Delete(bhgDetailFname);
                                System.IO.File.Move(bhgDetailFname2, bhgDetailFname);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            // The 500x375 image uses a similar pattern search against bpath, and falls back to an
            // empty list when the folder is absent.
            string pattern1 = color + "_2_0_3_1000_1000*.jpg";
            string[] files1 = Directory.Exists(bpath) ? Directory.GetFiles(bpath, pattern1) : new string[0];
            if (files1.Length == 0 && Directory.Exists(bpath))
            {
                pattern1 = color + "_2_1_3_1000_1000*.jpg";
                files1 = Directory.GetFiles(bpath, pattern1);
                if (files1.Length == 0)
                {
                    if (files1.Length == 0)
                    {
                        pattern1 = color + "_2_0_3_1000_1000*.jpg";
                        files1 = Directory.GetFiles(bpath, pattern1);
                        if (files1.Length == 0)
                        {
                            pattern1 = color + "_1_?_1_1000_1000.jpg";
                            files1 = Directory.GetFiles(bpath, pattern1);
                        }
                    }
                }
            }

            if (files1.Length != 0)
            {
                // Only the first match is rendered at 500x375.
                for (int i = 0; i < 1; i++)
                {
                    DownLoadPhoto.DownLoadImage.Instance.GenImage(files1[i], filepath500 + "1.jpg", 500, 375);
                }
            }
        }
        /// <summary>
        /// Builds a call to the es_vj_GetSkun procedure with three quoted arguments escaped by
        /// SqlText, and returns the first result table.
        /// </summary>
        public System.Data.DataTable GetVjSkundt(string shop, string style, string parentAsin)
        {
            string sqlstr = "es_vj_GetSkun '" + SqlText(shop) + "','" + SqlText(style) + "','" + SqlText(parentAsin) + "'";
            System.Data.DataTable ttp = Tiger.Common.DBClient.GetDBData(sqlstr, eshopconn).Tables[0];
            return ttp;
        }
        private static string SqlText(string value)
        {
            // Doubles single quotes so a value such as O'Neil stays inside its literal as O''Neil;
            // null becomes an empty argument.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
        /// <summary>
        /// Returns a path to a version of the image no larger than targetsize KB. An existing
        /// compressed copy is reused. If the original's estimate is small enough, the original path
        /// is returned; otherwise the image is re-encoded at the given width, starting at quality
        /// 95 and dropping by 5 per pass.
        /// </summary>
        public string CheckSize(string filename, int targetsize = 300, int width = 800)
        {
            FileInfo oFile = new FileInfo(filename);
            long sizeValue = long.Parse(oFile.Length.ToString()) / 1024 + 5;//转换到Kb 
            // With a targetsize of 300, a.jpg maps to a_300K.jpg, which is why callers skip names
            // containing "_300K.jpg".
            string bhgDetailFname1 = filename.Replace(".jpg", "_" + targetsize + "K.jpg");
            int quality = 95;
            if (File.Exists(bhgDetailFname1))
            {
                return bhgDetailFname1;
            }
            if (sizeValue > targetsize)
            {

                ImageChange imgChg = new ImageChange();
                imgChg.Thumbnail(filename, bhgDetailFname1, 0, width, quality, ImageChange.ImgThumbnailType.BestSize);
                oFile = new FileInfo(bhgDetailFname1);
                // Compressed copies use a 3 KB margin instead of the 5 KB used for the original;
                // for example, 298 KB counts as 301 and triggers another pass.
                sizeValue = long.Parse(oFile.Length.ToString()) / 1024 + 3;
                while (sizeValue > targetsize)
                {
                    quality -= 5;

                    oFile = new FileInfo(bhgDetailFname1);
                    if (sizeValue > targetsize)
                    {
                        imgChg.Thumbnail(filename, bhgDetailFname1, 0, width, quality, ImageChange.ImgThumbnailType.BestSize);
                    }
                    oFile = new FileInfo(bhgDetailFname1);
                    sizeValue = long.Parse(oFile.Length.ToString()) / 1024 + 3;
                }
            }
            else bhgDetailFname1 = filename;
            return bhgDetailFname1;
        }
        /// <summary>
        /// Returns null when the folder is missing. Otherwise it lists colour_2_ files before
        /// colour_1_ files. Each group first tries an exact size suffix, then the size followed by
        /// any text; the _2_ group can also fall back to 0800_1000 when type is true. At most 12
        /// _2_ files are taken, and names starting with xx_ are left out.
        /// </summary>
        public static List<string> GetProductModelPhotos_CID07(string path, string colorID, string size, bool type = false)
        {
            #region
            List<string> fileList = new List<string>();

            string pattern = string.Empty;
            string pattern1 = string.Empty;
            pattern = colorID + "_2_*_" + size + ".jpg";
            pattern1 = colorID + "_1_*_" + size + ".jpg";
            if (!Directory.Exists(path)) return null;

            string[] files01 = Directory.GetFiles(path, pattern);
            string[] files02 = Directory.GetFiles(path, pattern1);
            if (files01.Length == 0)
            {
                pattern = colorID + "_2_*_" + size + "*.jpg";
                files01 = Directory.GetFiles(path, pattern);
            }
            if (files01.Length == 0 & type)
            {
                pattern = colorID + "_2_*_0800_1000*.jpg";
                files01 = Directory.GetFiles(path, pattern);
            }
            if (files02.Length == 0)
            {
                pattern1 = colorID + "_1_*_" + size + "*.jpg";
                files02 = Directory.GetFiles(path, pattern1);

            }
            for (int i = 0; i < (files01.Length > 12 ? 12 : files01.Length); i++)
            {
                FileInfo of = new FileInfo(files01[i]);
                // The comparison is case-insensitive because the name is lowered first.
                if (of.Name.ToLower().StartsWith("xx_")) continue;
                fileList.Add(of.FullName);
            }
            for (int i = 0; i < files02.Length; i++)
            {
                FileInfo of = new FileInfo(files02[i]);
                if (of.Name.ToLower().StartsWith("xx_")) continue;
                fileList.Add(of.FullName);
            }
            return fileList;
            #endregion
        }
        /// <summary>
        /// Reads the whole HTTP response into memory before decoding the image. The MemoryStream
        /// stays undisposed because an Image built from a stream needs it for its lifetime. HTTP
        /// failures throw from GetResponse and reach the caller's catch.
        /// </summary>
        private System.Drawing.Image GetImageFromUrl(string imageUrl)
        {
            System.Net.HttpWebRequest httpWReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(imageUrl);

            System.Net.HttpWebResponse httpWResp = (System.Net.HttpWebResponse)httpWReq.GetResponse();

            System.IO.Stream imageStream = httpWResp.GetResponseStream();

            System.IO.MemoryStream imageData = new System.IO.MemoryStream();
            imageStream.CopyTo(imageData);
            System.Drawing.Image image = System.Drawing.Image.FromStream(imageData);
            imageStream.Close();




            return image;
        }
        public void UpdateCategory(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateProperties(string styleID)
        {
            throw new NotImplementedException();
        }

        public string GetImgUrl(string filename, string name)
        {
            throw new NotImplementedException();
        }
        public System.Collections.IDictionary GetStylItem(string styleID)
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

        public string GetHtml(string styleID)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Static configuration for this mall: MyController reads Host, Pid and Sign_key, and
    /// UNION_MALL_ID names folders and filters queries.
    /// </summary>
    public class VelreTraSetting
    {
        public VelreTraSetting()
        {
        }

        public static string UNION_MALL_ID = "VELRETRA";
        public static string UNION_MALL_NAME = "优品商城";
        public static string UNION_MALL_CHANNEL = "24";
        public static string UNION_MALL_EMAIL = "mall@shop.example";
        public static string UNION_MALL_SHOP = "CID07";
        public static string UNION_MALL_SHIPCMP = "嘉速快递";
        public static int Pid = 0;
        public static string Sign_key = "YOUR_SIGN_KEY";
        public static string Host = "http://platform.mall.example";

    }
}
