/*
 * Part of a partial class that implements ISyncProduct for the Amazon channel by writing files to
 * disk rather than calling a remote service. It produces a per-style HTML description, an Excel
 * price-follow sheet, photo copies renamed by ASIN, GB2312 stock XML, UTF-8 catalog XML and rows
 * added to a price template workbook. Product data comes from the UMProductBLL, UMPropertyBLL and
 * UMCategoryBLL singletons. The shop code ("CID02" or anything else) picks the supplier ID and
 * site key (GZWYM/AMAZON or AAY0Z/AMAZON2) used in file names and lookups. The methods share no
 * instance state; the feed builders report a rejected style by appending a reason to a ref error
 * string and returning an empty string. gencasin reads a tab-separated code list back in through
 * GetSku and then renames the file.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using System.IO;
using UnionMallBll;
using Tiger.EShop.BusinessLogic;
using Microsoft.Office.Interop.Excel;
using System.Text.RegularExpressions;
using System.Xml;
using Tiger.EShop.Entity;
using DataTable = System.Data.DataTable;

namespace UnionMallSync.Amazon
{
    #region 亚马逊产品同步

    /// <summary>
    /// 亚马逊产品同步
    /// </summary>
    public partial class AmazonProduct : ISyncProduct
    {
        #region 获取产品描述
        /// <summary>
        /// 获取产品描述
        /// </summary>
        /// <param name="styleID">款号</param>
        /// <returns>返回亚马逊产品描述</returns>
        public string GetHtml(string styleID)
        {
            return string.Empty;
        }
        #endregion
        #region 更新运费描述

        /// <summary>
        /// 更新运费描述 所有产品
        /// 注：1.亚马逊没有此功能，运费不是由商家来控制，所以不存在次方法
        /// </summary>
        public void FreeShipping()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 更新运费描述
        /// </summary>
        /// <param name="styleID">款号</param>
        public void FreeShipping(string styleID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 全场包邮
        /// </summary>
        public void Shipping()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 全场包邮
        /// </summary>
        /// <param name="styleID">款号</param>
        public void Shipping(string styleID)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region 更新且产品价格
        /// <summary>
        /// 更新产品价格
        /// </summary>
        public void UpdatePrice()
        {
            // The whole-catalog price update is done by writing the price-follow Excel sheet
            // below; nothing is sent to the marketplace from here.
            GenUploadPrice();
        }
        /// <summary>
        /// 更新产品价格
        /// </summary>
        /// <param name="styleID">款号</param>
        public void UpdatePrice(string styleID)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region 更新且产品库存
        /// <summary>
        /// 更新产品库存
        /// </summary>
        public void UpdateOnhand()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 更新产品库存
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateOnhand(string styleID)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region 更新产品描述

        /// <summary>
        /// 更新产品描述(所有产品)
        /// </summary>
        public void UpdateDesc()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 产品描述 指定的款（指定款生成）
        /// </summary>
        /// <param name="styleID">款号</param>
        public void UpdateDesc(string styleID)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region 更新且产品图片

        /// <summary>
        /// 产品图片 指定的款
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateImage(string styleID)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region 上传产品描述
        /// <summary>
        ///  上传产品(所有产品)
        /// </summary>
        public void UploadProduct()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 上传产品
        /// </summary>
        public void UploadProduct(string styleID)
        {
            // Uploading a single style means writing its HTML description file into today's dated
            // folder; see ConvertProductHtml.
            ConvertProductHtml(styleID);
        }
        #endregion
        #region 拉取订单
        /// <summary>
        /// 拉取订单
        /// </summary>
        public void DownloadSku()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 拉取订单
        /// </summary>
        public void DownloadSku(string type)
        {

        }
        #endregion
        /// <summary>
        /// 修改类别
        /// </summary>
        /// <param name="styleID">款号</param>
        public void UpdateCategory(string styleID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 更新商品其它属性
        /// </summary>
        /// <param name="styleID">款号</param>
        public void UpdateProperties(string styleID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取商品图片
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetImgUrl(string filename, string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取商品颜色 尺码等属性
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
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
        #region 生成html

        /// <summary>
        /// 生成亚马逊上传所需文件
        /// </summary>
        /// <param name="styleID"></param>
        private void ConvertProductHtml(string styleID)
        {
            //读取文件存储路径
            string filePath = Properties.Settings.Default.AmazonItem;
            string translateFile = string.Empty;
            string desc = string.Empty;
            // The date is appended with no separator, so the AmazonItem setting must already end
            // with a backslash for the eight-digit yyyyMMdd folder to be nested inside it.
            filePath += DateTime.Today.ToString("yyyyMMdd");
            //如果当前文件夹不存在则创建
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            //臨時文件路徑文件名
            translateFile = filePath + "\\" + styleID + ".html";
            #region 临时文件名转化成HTML（翻译格式，并且供DESC文件调用）

            // Any exception from the lookups or the write is caught below and not rethrown, so
            // UploadProduct returns normally even when no file was produced.
            try
            {
                //获取翻译之前 字符流
                StreamWriter sw = null;//文档转化
                // Encoding.Unicode writes UTF-16 with a byte-order mark; append is false, so an
                // earlier file for the same style on the same day is replaced.
                sw = new StreamWriter(translateFile, false, Encoding.Unicode);
                //读取产品的商品描述
                string descs = UMProductBLL.Instance.GetStyleDesc(styleID);
                string color = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                // The raw description and the style's default colour are turned into the final
                // HTML with the UNION_MALL_ID site key; that HTML is the only content written.
                descs = UMProductBLL.GetHtmlDesc(AmazonSetting.UNION_MALL_ID, styleID, color, descs);
                #region 亚马逊DESC
                desc = descs;
                //讲desc写入文件
                sw.WriteLine(desc);
                //关闭流
                sw.Dispose();
                sw.Close();
                #endregion
            }
            catch { }

            #endregion
        }
        #endregion
        #region ======创建供货关系文件======
        /// <summary>
        /// 创建供货关系文件
        /// </summary>
        private void GenUploadPrice()
        {
            // Excel is started through COM interop, so this needs a machine with Excel installed;
            // from the try onward the instance is passed to QuitExcel in the finally block.
            Microsoft.Office.Interop.Excel.Application excelapp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (excelapp == null)
            {
                return;
            }
            try
            {
            string ReadPath = Properties.Settings.Default.PriceFollow;//获取文件存储路径
            string FilePath = string.Empty;
            string TempPath = string.Empty;
            // The output folder is the PriceFollow setting plus a subfolder named after the site
            // ID, created when missing.
            ReadPath += AmazonSetting.UNION_MALL_ID + "\\";
            //如果当前文件夹不存在则创建
            if (!Directory.Exists(ReadPath))
            {
                Directory.CreateDirectory(ReadPath);
            }
            // Hour and minute are appended without zero padding, so 9:05 adds "95" after the date;
            // two runs in the same minute produce the same name.
            FilePath = ReadPath + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + ".xls";
            // 添加新工作簿  
            Microsoft.Office.Interop.Excel.Workbooks xlbooks = excelapp.Workbooks;
            // A workbook created from the xlWBATWorksheet template holds a single sheet, and that
            // sheet is the one filled here.
            Microsoft.Office.Interop.Excel.Workbook xlBook = xlbooks.Add(XlWBATemplate.xlWBATWorksheet);
            Microsoft.Office.Interop.Excel.Worksheet xlsheet = (Microsoft.Office.Interop.Excel.Worksheet)xlBook.Worksheets[1];
            // Every cell is set to text format before anything is written, so codes such as ASINs
            // are kept exactly as given instead of being read as numbers.
            xlsheet.Cells.NumberFormatLocal = "@";//设置零件号EXCEL文本
            // With alerts off, Excel shows no prompts, such as the replace-file question on
            // SaveAs, that would block an unattended run.
            excelapp.DisplayAlerts = false;
            // Row 1 holds nine headers, each given the same grey fill, centred bold text and an
            // auto-fitted column; data starts on row 2.
            xlsheet.Cells[1, 1] = "P-asin";//添加列头  
            Microsoft.Office.Interop.Excel.Range rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 1];//设置列头样式， 选择列  
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  
            //新增列头
            xlsheet.Cells[1, 2] = "C-asin";//添加列头  
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 2];//设置列头样式， 选择列  
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  

            xlsheet.Cells[1, 3] = "Item Name商品名";
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 3];
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  

            xlsheet.Cells[1, 4] = "ops Qty 销售数量";
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 4];
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  

            xlsheet.Cells[1, 5] = "Old cost 原含税成本";
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 5];
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  

            xlsheet.Cells[1, 6] = "Old price 原含税售价";
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 6];
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  
            xlsheet.Cells[1, 7] = "new cost 新含税成本";
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 7];
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  
            xlsheet.Cells[1, 8] = "new price 新含税售价";
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 8];
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  
            xlsheet.Cells[1, 9] = "毛利补差";
            rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[1, 9];
            rang1.Interior.ColorIndex = 15;//列头颜色  
            rang1.EntireColumn.AutoFit();//自动调整列宽  
            rang1.HorizontalAlignment = XlHAlign.xlHAlignCenter;//居中  
            rang1.Font.Bold = true;//粗体  


            #region 题头信息
            //获取要写入EXCEL的文件信息
            DataTable model = UMProductBLL.Instance.GetFollowPriceDB(AmazonSetting.UNION_MALL_ID);
            #endregion
            #region 写入Excel

            //写入Excel
            int cellnum = 2;//cellnum横坐标以2开始
            int yNum = 0;//y坐标从0开始        
            // GetFollowPriceDB returns one row per item, and every column is read with a direct
            // cast. A DBNull or differently typed value therefore throws InvalidCastException,
            // which skips the save and goes straight to the finally cleanup.
            for (int outi = 0; outi < model.Rows.Count; outi++)
            {
                // Column mapping: pasin → P-asin, mallid → C-asin, productName → name, qty →
                // quantity, whlprice → old cost, oldprice → old price, newprice → new cost,
                // curprice → new price.
                xlsheet.Cells[cellnum, 1] = (string)model.Rows[outi]["pasin"];
                xlsheet.Cells[cellnum, 2] = (string)model.Rows[outi]["mallid"];
                xlsheet.Cells[cellnum, 3] = (string)model.Rows[outi]["productName"];
                xlsheet.Cells[cellnum, 4] = (int)model.Rows[outi]["qty"];
                xlsheet.Cells[cellnum, 5] = (decimal)model.Rows[outi]["whlprice"];
                xlsheet.Cells[cellnum, 6] = (decimal)model.Rows[outi]["oldprice"];
                xlsheet.Cells[cellnum, 7] = (decimal)model.Rows[outi]["newprice"];
                xlsheet.Cells[cellnum, 8] = (decimal)model.Rows[outi]["curprice"];
                // The ninth column is whlprice minus newprice, e.g. 80.00 − 72.50 = 7.50; a
                // negative value means newprice is above whlprice.
                xlsheet.Cells[cellnum, 9] = (decimal)model.Rows[outi]["whlprice"] - (decimal)model.Rows[outi]["newprice"];


                // All nine columns are auto-fitted again after each row, so widths follow the
                // longest value written so far.
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 1];
                rang1.EntireColumn.AutoFit();//自动调整列宽 
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 2];
                rang1.EntireColumn.AutoFit();//自动调整列宽  
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 3];
                rang1.EntireColumn.AutoFit();//自动调整列宽  
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 4];
                rang1.EntireColumn.AutoFit();//自动调整列宽  
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 5];
                rang1.EntireColumn.AutoFit();//自动调整列宽  
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 6];
                rang1.EntireColumn.AutoFit();//自动调整列宽  
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 7];
                rang1.EntireColumn.AutoFit();//自动调整列宽  
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 8];
                rang1.EntireColumn.AutoFit();//自动调整列宽  
                rang1 = (Microsoft.Office.Interop.Excel.Range)xlsheet.Cells[cellnum, 9];
                rang1.EntireColumn.AutoFit();//自动调整列宽  

                cellnum++;//递增横坐标+1
            }

            // The optional SaveAs arguments are left as Type.Missing, so Excel uses its own
            // defaults; only the file name with its .xls ending is supplied.
            xlsheet.SaveAs(FilePath,
              Type.Missing, Type.Missing, Type.Missing, Type.Missing,
              Type.Missing, Type.Missing, Type.Missing, Type.Missing,
               Type.Missing);
            // Closing the book and quitting Excel ends the Excel instance; Excel is quit also if an
            // exception is thrown earlier.
            xlBook.Close(Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                // This runs on both success and failure, so the Excel instance started above is
                // handed to QuitExcel in every case.
                Tools.Instance.QuitExcel(excelapp);
            }


            #endregion
        }

        #endregion
        #region 整理Excel格式

        /// <summary>
        /// Auto-fits the range's column and centres its text, then returns the same range so calls
        /// can be chained.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            range.EntireColumn.AutoFit();//自动调整列宽 
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;//冰居中 
            return range;
        }
        #endregion

        #region 导出图片
        /// <summary>
        /// 导出某款号的图片
        /// </summary>
        /// <param name="styleid"></param>
        public void ExportPic(string styleid, ref string errmsg)
        {
            // Only a 13-character code is accepted: an 11-character style followed by a
            // 2-character colour. Any other length sets errmsg and returns without touching files.
            if (styleid.Length != 13)
            {
                errmsg = styleid + "不是13位款号";
                return;
            }
            try
            {
                //首先创建一个文件夹  也就是每天上传的图片一个文件夹
                string filePath = Properties.Settings.Default.AmazonItem;
                string translateFile = string.Empty;
                string styleID = string.Empty;
                string colorID = string.Empty;
                filePath += DateTime.Today.ToString("yyyyMMdd");
                Tiger.Common.SystemFunction.CreateFolder(filePath);

                // These first-pass style and colour values are replaced below by values taken from
                // the giosku in the lookup result.
                styleID = Tiger.Common.SystemFunction.Left(styleid, 11);
                colorID = Tiger.Common.SystemFunction.Right(styleid, 2);
                IDictionary d;
                // A code whose first character is "7" is looked up with the flag "Y" and any other
                // code with an empty flag; both lookups use UNION_MALL_ID2.
                if (styleid.Substring(0, 1) == "7")
                    d = UMProductBLL.Instance.GetSkunASIN(AmazonSetting.UNION_MALL_ID2, styleid, "Y");
                else
                    d = UMProductBLL.Instance.GetSkunASIN(AmazonSetting.UNION_MALL_ID2, styleid, "");
                string reFilepath = filePath + "\\";
                // The returned dictionary must hold unionsku and giosku keys; unionsku becomes the
                // base name of every exported picture.
                string asinname = d["unionsku"].ToString();
                styleID = Tiger.Common.SystemFunction.Left(d["giosku"].ToString().Trim(), 11);
                // giosku is trimmed and split at position 11: the first 11 characters name the
                // photo folder and the next two are the colour prefix of the photo files. A giosku
                // shorter than 13 characters throws, and the error is reported through errmsg.
                colorID = d["giosku"].ToString().Trim().Substring(11, 2);
                // Photos are read from a shared network folder named after the style.
                string productPath = "\\\\photoserver.example\\productphoto\\" + styleID;
                // A missing photo folder or an empty unionsku returns without setting errmsg and
                // without copying anything.
                if (!Directory.Exists(productPath))
                {
                    return;
                }
                if (asinname.Length == 0)
                {
                    return;
                }
                Tiger.Common.SystemFunction.CreateFolder(reFilepath);
                string picname = string.Empty;
                string[] files1001000 = null;
                string[] filesnocut = null;
                string[] files133 = null;
                // index counts the pictures written so far and supplies the .PT0n suffix for the
                // next one.
                int index = 0;

                //优先：找其他文件
                //找1000张 A1模式
                picname = colorID + "_1_2_*_1000_1000.jpg";
                // First group: colour-prefixed _1_2_*_1000_1000 files. The _B2C variant is tried
                // only when that finds nothing, and the _PAIPAI variant only when both find
                // nothing.
                files1001000 = Directory.GetFiles(productPath, picname);
                if (files1001000.Length == 0)
                {
                    picname = colorID + "_1_2_*_1000_1000_B2C.jpg";
                    files1001000 = Directory.GetFiles(productPath, picname);
                }
                if (files1001000.Length == 0)
                {
                    picname = colorID + "_1_2_*_1000_1000_PAIPAI.jpg";
                    files1001000 = Directory.GetFiles(productPath, picname);
                }
                //无线版
                picname = colorID + "_2_*_*_1000_1000.jpg";
                // Second group uses the _2_*_*_1000_1000 patterns with the same two fallbacks; at
                // most two of these files are exported, after the first group.
                filesnocut = Directory.GetFiles(productPath, picname);
                if (filesnocut.Length == 0)
                {
                    picname = colorID + "_2_*_*_1000_1000_B2C.jpg";
                    filesnocut = Directory.GetFiles(productPath, picname);
                }
                if (filesnocut.Length == 0)
                {
                    picname = colorID + "_2_*_*_1000_1000_PAIPAI.jpg";
                    filesnocut = Directory.GetFiles(productPath, picname);
                }
                //133白底
                picname = colorID + "_2_*_3_1000_1000.jpg";
                // Third group looks for _2_*_3 files and falls back to _2_*_1; only its first
                // match is used, and it becomes the main picture.
                files133 = Directory.GetFiles(productPath, picname);
                if (files133.Length == 0)
                {
                    picname = colorID + "_2_*_1_1000_1000.jpg";
                    files133 = Directory.GetFiles(productPath, picname);

                }
                // Directory.GetFiles does not guarantee any order, so [0] here and the first
                // entries taken below are whichever files the file system lists first.
                if (files133.Length != 0)
                {
                    index++;
                    // The main picture is named unionsku.jpg; overwrite is on, so a rerun on the
                    // same day replaces earlier copies.
                    File.Copy(files133[0], reFilepath + asinname + ".jpg", true);
                    // Setting the attributes to Normal drops a read-only flag carried over from
                    // the source, which would otherwise make the next overwriting File.Copy fail.
                    File.SetAttributes(reFilepath + asinname + ".jpg", FileAttributes.Normal);
                }
                //强制拉1000版本，并且只拉前7个
                if (files1001000.Length != 0)
                {
                    int maxnum;
                    // The cap on first-group pictures depends on the other groups: 7 when both are
                    // empty, 5 when each found exactly one file, otherwise 4. For example, 9
                    // first-group matches with one second-group and one third-group file gives 5.
                    if (filesnocut.Length == 0 && files133.Length == 0)
                        maxnum = files1001000.Length >= 7 ? 7 : files1001000.Length;
                    else if (filesnocut.Length == 1 && files133.Length == 1)
                        maxnum = files1001000.Length >= 5 ? 5 : files1001000.Length;
                    else
                        maxnum = files1001000.Length >= 4 ? 4 : files1001000.Length;
                    for (int k = 0; k < maxnum; k++)
                    {
                        if (k >= files1001000.Length)
                            break;
                        string oldfile = files1001000[k];
                        string newfile = string.Empty;
                        // With no third-group picture, the first file of this group takes the main
                        // name unionsku.jpg and later ones get .PT01, .PT02 and so on. Otherwise
                        // index is already 1, so numbering starts at .PT01.
                        if (index == 0 && files133.Length == 0)
                        {
                            newfile = reFilepath + asinname + ".jpg";
                        }
                        else
                        {
                            newfile = reFilepath + asinname + ".PT0" + index.ToString() + ".jpg";
                        }
                        File.Copy(oldfile, newfile, true);
                        File.SetAttributes(newfile, FileAttributes.Normal);
                        index++;
                    }

                }
                //拉取无切图
                if (filesnocut.Length != 0)
                {
                    // Second-group pictures continue the numbering. For example, one third-group
                    // file and five first-group files give the main picture and .PT01–.PT05, and
                    // the single second-group file then becomes .PT06.
                    int maxnum = filesnocut.Length >= 2 ? 2 : filesnocut.Length;
                    for (int k = 0; k < maxnum; k++)
                    {
                        string oldfile = filesnocut[k];
                        string newfile = string.Empty;
                        newfile = reFilepath + asinname + ".PT0" + index.ToString() + ".jpg";

                        File.Copy(oldfile, newfile, true);
                        File.SetAttributes(newfile, FileAttributes.Normal);
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any IO or lookup failure is reported through errmsg, prefixed with the code;
                // files copied before the failure stay in place.
                errmsg = styleid + " " + ex.Message;
            }
        }
        #endregion
        #region 获取售卖清单下载

        /// <summary>
        /// 创建售卖清单文件
        /// </summary>
        public void GetOnSales(string path = "GZWYM")
        {

            // Fetches the on-sale list with the named database command over tiger13eshopconn and
            // uses its first result table; each row must supply casin, price and invy.
            DataTable Dt = Tiger.Common.DBClient.GetDBData("unionmall_GetOnSales_amazone", Tools.tiger13eshopconn).Tables[0];

            //db data table -> xml data table
            //创建XML文件
            XmlDocument XmlDoc = new XmlDocument();
            XmlElement XmlItemRoot = null;
            XmlElement XmlList = null;
            XmlElement RootElement = null;
            XmlElement LeafElement = null;
            DateTime atime = DateTime.Now;
            string nodename = ""; //文档名
            string GHS = "GZWYM";
            // The path argument is used as the supplier ID, both inside the file and as the output
            // subfolder; the transfer ID is STORAGE_<supplier>_<timestamp to the second>.
            nodename = "STORAGE_" + path + "_" + atime.ToString("yyyyMMddHHmmss");
            GHS = path;
            //加入XML的声明段落,<?xml version="1.0" encoding="gb2312"?>
            XmlNode xn = XmlDoc.CreateXmlDeclaration("1.0", "GB2312", null);
            XmlDoc.AppendChild(xn);

            // Layout: one root element holding a header element (file ID, supplier ID, record
            // count, creation time), followed by one stock element per row.
            XmlItemRoot = XmlDoc.CreateElement("商品流通信息"); //创建一个<Node>节点   
            XmlDoc.AppendChild(XmlItemRoot);

            //Order的首节点
            RootElement = XmlDoc.CreateElement("传送标题");
            LeafElement = XmlDoc.CreateElement("传送文件ID"); //创建一个<Node>节点   
            LeafElement.InnerText = nodename;
            RootElement.AppendChild(LeafElement);


            LeafElement = XmlDoc.CreateElement("供货商ID"); //创建一个<Node>节点   
            LeafElement.InnerText = GHS;
            RootElement.AppendChild(LeafElement);

            LeafElement = XmlDoc.CreateElement("传送记录数量"); //创建一个<Node>节点   
            // The record count is the table's row count and the loop below runs over the same
            // rows, so it always matches the number of stock elements written.
            LeafElement.InnerText = Dt.Rows.Count.ToString();
            RootElement.AppendChild(LeafElement);

            LeafElement = XmlDoc.CreateElement("数据产生时间"); //创建一个<Node>节点   
            LeafElement.InnerText = atime.ToString("yyyy-MM-dd HH:mm:ss");
            RootElement.AppendChild(LeafElement);

            XmlItemRoot.AppendChild(RootElement);

            for (int i = 0; i < Dt.Rows.Count; i++)
            {
                //file list<xmlnode>的的顶级节点,将每一个record放在一个节点中
                XmlList = XmlDoc.CreateElement("库存商品");

                //file的子节点 headID
                LeafElement = XmlDoc.CreateElement("供货商商品ID"); //创建一个<Node>节点     
                LeafElement.InnerText = Dt.Rows[i]["casin"].ToString().Trim(); //设置节点值  
                XmlList.AppendChild(LeafElement);

                //file的子节点 headLeageCode
                LeafElement = XmlDoc.CreateElement("销售单价"); ;
                // The price is parsed as decimal and written with two decimals, e.g. 59.9 becomes
                // 59.90; an empty or non-numeric price throws, and no file is saved.
                LeafElement.InnerText = decimal.Parse(Dt.Rows[i]["price"].ToString()).ToString("f2");
                XmlList.AppendChild(LeafElement);

                //file的子节点 headLeageName
                LeafElement = XmlDoc.CreateElement("数量");
                LeafElement.InnerText = Dt.Rows[i]["invy"].ToString().Trim(); ;//设置节点值
                XmlList.AppendChild(LeafElement);

                XmlItemRoot.AppendChild(XmlList);//添加到根节点

            }

            // The file is saved under a fixed drive path plus the supplier subfolder; that folder
            // is not created here, so it must already exist or Save throws.
            XmlDoc.Save("D:\\UnionMall\\amazonedi\\UPLOAD\\" + GHS + "\\" + nodename + ".xml");

        }

        /// <summary>
        /// 创建库存同步文件
        /// </summary>
        public string CreateInvy(string style, string shop, string Path)
        {
            string GHS = "GZWYM";
            // The shop code picks the supplier ID: CID02 maps to GZWYM and every other value to
            // AAY0Z.
            if (shop == "CID02")
                GHS = "GZWYM";
            else
                GHS = "AAY0Z";
            //创建XML文件
            XmlDocument XmlDoc = new XmlDocument();
            XmlElement XmlItemRoot = null;
            XmlElement XmlList = null;
            XmlElement RootElement = null;
            XmlElement LeafElement = null;
            DateTime atime = DateTime.Now;
            string nodename = ""; //文档名
            // The file name STORAGE_<supplier>_<yyyyMMdd>_<style>.xml is appended directly to
            // Path, so Path must end with a separator; an existing file of that name is deleted
            // first.
            nodename = "STORAGE_" + GHS + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + style;
            Path = Path + nodename + ".xml";
            if (File.Exists(Path))
            {
                File.Delete(Path);
            }
            // Stock rows come from the first 11 characters of style under UNION_MALL_ID, whatever
            // the shop; a style shorter than 11 characters throws.
            List<UmSkun> details = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), AmazonSetting.UNION_MALL_ID, 2);
            //加入XML的声明段落,<?xml version="1.0" encoding="gb2312"?>
            XmlNode xn = XmlDoc.CreateXmlDeclaration("1.0", "GB2312", null);
            XmlDoc.AppendChild(xn);

            XmlItemRoot = XmlDoc.CreateElement("商品流通信息"); //创建一个<Node>节点   
            XmlDoc.AppendChild(XmlItemRoot);

            //Order的首节点
            RootElement = XmlDoc.CreateElement("传送标题");
            LeafElement = XmlDoc.CreateElement("传送文件ID"); //创建一个<Node>节点   
            LeafElement.InnerText = nodename;
            RootElement.AppendChild(LeafElement);
            LeafElement = XmlDoc.CreateElement("供货商ID"); //创建一个<Node>节点   
            LeafElement.InnerText = GHS;
            RootElement.AppendChild(LeafElement);

            LeafElement = XmlDoc.CreateElement("传送记录数量"); //创建一个<Node>节点   
            LeafElement.InnerText = details.Count.ToString();
            RootElement.AppendChild(LeafElement);

            LeafElement = XmlDoc.CreateElement("数据产生时间"); //创建一个<Node>节点   
            LeafElement.InnerText = atime.ToString("yyyy-MM-dd HH:mm:ss");
            RootElement.AppendChild(LeafElement);

            XmlItemRoot.AppendChild(RootElement);
            // A single price for the whole style, read with the AMAZON2COST key and formatted to
            // two decimals, is written on every SKU.
            string wcost = UMProductBLL.Instance.GetstylePrice("AMAZON2COST", style).ToString("f2");
            //将details数据集中的数据逐行作为XML的Node存储
            foreach (UmSkun model in details)
            {
                //file list<xmlnode>的的顶级节点,将每一个details放在一个节点中
                XmlList = XmlDoc.CreateElement("库存商品");

                //file的子节点 headID 供货商商品ID
                LeafElement = XmlDoc.CreateElement("供货商商品ID"); //创建一个<Node>节点     
                // The supplier item ID is SkunID characters 0–7 plus 11–14, e.g. "12345678ABC9012"
                // gives "123456789012"; SkunID must be at least 15 characters long.
                LeafElement.InnerText = model.SkunID.Substring(0, 8) + model.SkunID.Substring(11, 4); //设置节点值  
                XmlList.AppendChild(LeafElement);


                LeafElement = XmlDoc.CreateElement("销售单价");//销售单价
                LeafElement.InnerText = wcost;
                XmlList.AppendChild(LeafElement);


                LeafElement = XmlDoc.CreateElement("数量");//数量
                LeafElement.InnerText = model.Onhand.ToString();
                XmlList.AppendChild(LeafElement);

                XmlItemRoot.AppendChild(XmlList);//添加到根节点

            }
            // Returns the full path of the written file for the caller.
            XmlDoc.Save(Path);
            return Path;
        }

        public string createproduct(string style, string shop, string Path, ref string errmsg)
        {
            string GHS = "GZWYM";
            string asinsite = "AMAZON2";
            // CID02 selects supplier GZWYM with site key AMAZON, and anything else selects AAY0Z
            // with AMAZON2. The site key drives the description, A+ image pattern, SKU list and
            // list-price lookups below.
            if (shop == "CID02")
            {
                GHS = "GZWYM";
                asinsite = "AMAZON";
            }
            else
            {
                GHS = "AAY0Z";
                asinsite = "AMAZON2";
            }
            // The catalog is built as text, line by line; values from the data layer go into
            // elements as they are, and only the description is wrapped in CDATA.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendLine("<catalogFeed>");
            sb.AppendLine("<variationFeed>");
            sb.AppendLine("<variationFamily>");
            sb.AppendLine("<parentItem>");
            sb.AppendLine("<brandInfo>");
            sb.AppendLine("<brandDescription>一九八一年创立迄今，佐丹奴已发展成为亚太区著名的服装零售商之一，现时于全球三十多个地区经营</brandDescription>");
            // The brand code, compared case-insensitively, selects one of three fixed
            // brandId/brandName pairs: BLS and KID have their own, and everything else gets the
            // third. It is reused later to adjust KID size names.
            string slevel1 = UMProductBLL.Instance.GetStyleBrand(style);
            if (slevel1.ToUpper() == "BLS")
            {
                sb.AppendLine("<brandId>BSXX6</brandId>");
                sb.AppendLine("<brandName>TELDATIX</brandName>");
            }
            else if (slevel1.ToUpper() == "KID")
            {
                sb.AppendLine("<brandId>JUNAW</brandId>");
                sb.AppendLine("<brandName>Junior 佐丹奴童装</brandName>");
            }
            else
            {
                sb.AppendLine("<brandId>GIOO6</brandId>");
                sb.AppendLine("<brandName>SELBEVO norverex</brandName>");
            }
            sb.AppendLine("</brandInfo>");
            // The title is always fetched under UNION_MALL_ID, not under the chosen site key.
            string title = UMProductBLL.Instance.GetStyleTitleSpecial(AmazonSetting.UNION_MALL_ID, style.Substring(0, 11), 0, 0);
            sb.AppendLine("<article>");
            sb.AppendLine("<articleNumber>" + style.Substring(0, 11) + "</articleNumber>");
            sb.AppendLine("<articleName>" + title + "</articleName>");
            sb.AppendLine("</article>");
            //productCategory

            DataTable cdt = UMCategoryBLL.Instance.GetAmazonCategory(style.Substring(0, 11));
            // Rows[0] is read without a row-count check, so category data must exist. An empty sex
            // field ends the build with an error and an empty return before any file or folder is
            // touched.
            if (string.IsNullOrEmpty(cdt.Rows[0]["sex"].ToString().Trim()))
            {
                errmsg += "没有选择类目,上款失败";
                return "";
            }
            sb.AppendLine("<productGender>" + cdt.Rows[0]["sexdesc"].ToString() + "</productGender>");
            sb.AppendLine("<productCategory>");
            sb.AppendLine("<mainCategory>");
            sb.AppendLine("<name>" + cdt.Rows[0]["cgiddesc"].ToString() + "</name>");
            sb.AppendLine("</mainCategory>");
            sb.AppendLine("<subCategory>");
            sb.AppendLine("<name>" + cdt.Rows[0]["scgiddesc"].ToString() + "</name>");
            sb.AppendLine("</subCategory>");
            sb.AppendLine("</productCategory>");
            //productMaterial
            DataTable pdt = UMPropertyBLL.Instance.GetProductPropsDT(AmazonSetting.UNION_MALL_ID, style);
            // Properties are looked up by numeric property code in pdt. Codes 12, 11 and 2 (outer
            // material, lining, season) are required; the other codes produce an empty element
            // when absent.
            DataRow[] dr = new DataRow[0];

            sb.AppendLine("<productMaterial>");
            // When a property has several values, only the first matching row is used.
            dr = pdt.Select("Property='12'");
            if (dr.Length == 0)
            {
                errmsg += "没有面料属性,上款失败";
                return "";
            }
            sb.AppendLine("<outerMaterial>" + dr[0]["valuename"].ToString() + "</outerMaterial>");

            dr = pdt.Select("property='11'");
            if (dr.Length == 0)
            {
                errmsg += "没有里料属性,上款失败";
                return "";
            }
            sb.AppendLine("<innerMaterial>" + dr[0]["valuename"].ToString() + "</innerMaterial>");
            sb.AppendLine("</productMaterial>");
            //fabricType
            string components = "";
            // The fabric composition comes from GetComponent; an empty value aborts with a message
            // asking for it to be filled in first.
            components = UMPropertyBLL.Instance.GetComponent(style);
            if (string.IsNullOrEmpty(components))
            {
                errmsg += "没有面料成分,请先在EO里面填写,上款失败";
                return "";
            }
            sb.AppendLine("<fabricType>" + components + "</fabricType>");
            //seasonCode
            dr = pdt.Select("property='2'");
            if (dr.Length == 0)
            {
                errmsg += "没有季节属性,上款失败";
                return "";
            }
            sb.AppendLine("<seasonCode>" + dr[0]["valuename"].ToString() + "</seasonCode>");
            //styleInfo
            sb.AppendLine("<styleInfo>");
            dr = pdt.Select("property='3'");
            if (dr.Length != 0)
                sb.AppendLine("<styleName>" + dr[0]["valuename"].ToString() + "</styleName>");
            else
                sb.AppendLine("<styleName/>");
            dr = pdt.Select("property='5'");
            if (dr.Length != 0)
                sb.AppendLine("<waistStyle>" + dr[0]["valuename"].ToString() + "</waistStyle>");
            else
                sb.AppendLine("<waistStyle/>");
            dr = pdt.Select("property='13'");
            if (dr.Length != 0)
                sb.AppendLine("<collarStyle>" + dr[0]["valuename"].ToString() + "</collarStyle>");
            else
                sb.AppendLine("<collarStyle/>");
            dr = pdt.Select("property='6'");
            if (dr.Length != 0)
                sb.AppendLine("<sleeveStyle>" + dr[0]["valuename"].ToString() + "</sleeveStyle>");
            else
                sb.AppendLine("<sleeveStyle/>");
            sb.AppendLine("</styleInfo>");
            //patternType
            dr = pdt.Select("property='1'");
            if (dr.Length != 0)
                sb.AppendLine("<patternType>" + dr[0]["valuename"].ToString() + "</patternType>");
            else
                sb.AppendLine("<patternType/>");
            //legStyle
            dr = pdt.Select("property='8'");
            if (dr.Length != 0)
                sb.AppendLine("<legStyle>" + dr[0]["valuename"].ToString() + "</legStyle>");
            else
                sb.AppendLine("<legStyle/>");
            dr = pdt.Select("property='7'");
            if (dr.Length != 0)
                sb.AppendLine("<fitType>" + dr[0]["valuename"].ToString() + "</fitType>");
            else
                sb.AppendLine("<fitType/>");
            //occasionType
            dr = pdt.Select("property='10'");
            if (dr.Length != 0)
                sb.AppendLine("<occasionType>" + dr[0]["valuename"].ToString() + "</occasionType>");
            else
                sb.AppendLine("<occasionType/>");
            sb.AppendLine("<careInstructions/>");

            //productDescription
            string productdesc = "";
            string descs = UMProductBLL.Instance.GetStyleDesc(style.Substring(0, 11));
            string color = UMProductBLL.Instance.GetStyleDefaultColr(style.Substring(0, 11));
            // The description HTML is built with the site key, so each site gets its own variant.
            // It is placed in a CDATA section inside an edi_rich_content div.
            productdesc = UMProductBLL.GetHtmlDesc(asinsite, style.Substring(0, 11), color, descs);
            sb.AppendLine("<productDescription><![CDATA[<div class=\"edi_rich_content\">" + productdesc + "</div>]]></productDescription>");
            //抓取A+图片
            System.Text.RegularExpressions.Regex regicons = new System.Text.RegularExpressions.Regex("https://images-cn.ssl-images-amazon.com/images/G/28/aplus_rbs/AAY0Z-\\S*[^'\"\\s>].jpg", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The regex matches A+ image URLs whose file name starts with the chosen site's
            // supplier prefix; the first assignment is always replaced by one of the two branches.
            if (asinsite == "AMAZON")
            {
                regicons = new System.Text.RegularExpressions.Regex("https://images-cn.ssl-images-amazon.com/images/G/28/aplus_rbs/GZWYM-\\S*[^'\"\\s>].jpg", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            else
            {
                regicons = new System.Text.RegularExpressions.Regex("https://images-cn.ssl-images-amazon.com/images/G/28/aplus_rbs/AAY0Z-\\S*[^'\"\\s>].jpg", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // The A+ image folder name always carries AAY0Z and today's date, for both sites; it
            // is created only when at least one URL matches.
            string aplusfile = Path + "EDI Vendor A+ 请帮助上传图片-AAY0Z-" + DateTime.Now.ToString("yyyyMMdd") + "-插图" + "\\";
            MatchCollection matcheslicon = regicons.Matches(productdesc);
            if (matcheslicon.Count > 0)
                foreach (Match m in matcheslicon)
                {
                    string baseUrl = m.Groups[0].Value;
                    string imgName = "";
                    string desFile = "";
                    //如果当前文件夹不存在则创建
                    if (!Directory.Exists(aplusfile))
                    {
                        Directory.CreateDirectory(aplusfile);
                    }
                    if (!string.IsNullOrEmpty(baseUrl))
                    {

                        // The image file name is everything after the last slash of the matched
                        // URL.
                        imgName = baseUrl.Substring(baseUrl.LastIndexOf("/") + 1);
                        if (asinsite == "AMAZON")
                        {
                            // Both branches make the same call. GetAmazonImagefile returns a local
                            // file path, and an empty result means the image is skipped.
                            desFile = ProductHtmlDesc.Instance.GetAmazonImagefile(asinsite, baseUrl);
                        }
                        else
                            desFile = ProductHtmlDesc.Instance.GetAmazonImagefile(asinsite, baseUrl);
                        if (!string.IsNullOrEmpty(desFile))
                        {
                            // Copying overwrites any image of the same name already in the folder,
                            // so a rerun on the same day replaces it.
                            File.Copy(desFile, aplusfile + imgName, true);

                        }
                    }
                }
            // Origin and country code are fixed to CN for every product.
            sb.AppendLine("<countryOfOrigin>CN</countryOfOrigin>");

            sb.AppendLine("<countryCode>CN</countryCode>");
            sb.AppendLine("</parentItem>");
            // Child SKUs come from GetStyleWSInvy with the site key. Their list price is the
            // style's original price for that site rounded to whole units, e.g. 199.6 becomes
            // "200".
            List<UmSkun> details = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), asinsite, 2);

            string wcost = UMProductBLL.Instance.GetstyleOriPrice(asinsite, style.Substring(0, 11)).ToString("f0");
            // Style attributes are read in CN; sdt[0].Place is used for every SKU that passes the
            // filter, so at least one attribute row must exist then.
            ProductDS.StyleAttributeDataTable sdt = ProductManager.Instance1.GetStyleAttribute(style, "CN");
            bool pflag = false;
            foreach (UmSkun model in details)
            {
                string asinsku = UMProductBLL.Instance.GetSku(AmazonSetting.UNION_MALL_ID2, model.SkunID, model.SkuItemID, "0");
                // A SKU is included only when its SkuItemID is "Y" or empty; other SKUs are
                // skipped with no output.
                if (model.SkuItemID != "Y" && model.SkuItemID != "")
                    continue;
                // pflag records that at least one child was written. If it stays false, the whole
                // build fails with the message that the style already has an ASIN.
                pflag = true;
                // The 8-character style prefix plus the colour and size IDs forms one code, used
                // as both EAN and vendorSku, e.g. "12345678" + "01" + "34" gives "123456780134".
                string sku = model.StyleID.Substring(0, 8) + model.ColorID + model.SizeID;

                asinsku = UMProductBLL.Instance.GetSku(AmazonSetting.UNION_MALL_ID2, model.SkunID, sku, "0");
                //childItem
                sb.AppendLine("<childItem>");
                sb.AppendLine("<requireImaging>N</requireImaging>");

                sb.AppendLine("<articleNumber>" + model.StyleID + "</articleNumber>");
                sb.AppendLine("<childItemIdentifier>");
                sb.AppendLine("<EAN>" + sku + "</EAN>");
                sb.AppendLine("</childItemIdentifier>");
                sb.AppendLine("<vendorSku>" + sku + "</vendorSku>");
                sb.AppendLine("<productSize>");
                sb.AppendLine("<apparelSize>");
                // For the KID brand, "码" in the size name is replaced with "CM"; this changes the
                // model object itself, not just the output.
                if (slevel1.ToUpper() == "KID")
                {
                    model.SizeName = model.SizeName.Replace("码", "CM");
                }
                sb.AppendLine("<clothingSize>" + model.SizeName + "</clothingSize>");
                sb.AppendLine("<sizeMap>" + model.SizeID + "</sizeMap>");
                sb.AppendLine("<sizeName>" + model.SizeName + "</sizeName>");
                // A waistSize element is added only when Place is "30" and the numeric size ID is
                // above 17, e.g. size 32 qualifies and 17 does not; a non-numeric SizeID throws
                // FormatException here.
                if (sdt[0].Place.ToString() == "30" && int.Parse(model.SizeID) > 17)
                {
                    sb.AppendLine("<waistSize>" + model.SizeID + "</waistSize>");
                }
                sb.AppendLine("</apparelSize>");
                sb.AppendLine("</productSize>");
                sb.AppendLine("<color>");
                sb.AppendLine("<colorFilter>" + model.ColorID + "</colorFilter>");
                sb.AppendLine("<colorName>" + model.ColorName + "</colorName>");
                sb.AppendLine("</color>");
                sb.AppendLine("<listPriceWithTax>");
                sb.AppendLine("<priceWithCurrency>");
                sb.AppendLine("<price>" + wcost + "</price>");
                sb.AppendLine("<currencyUnit>CNY</currencyUnit>");
                sb.AppendLine("</priceWithCurrency>");
                sb.AppendLine("</listPriceWithTax>");
                sb.AppendLine("<costPrice>");
                sb.AppendLine("<priceWithCurrency>");
                // The cost price is the SKU's own Price, written with default formatting rather
                // than a fixed number of decimals.
                sb.AppendLine("<price>" + model.Price + "</price>");
                sb.AppendLine("<currencyUnit>CNY</currencyUnit>");
                sb.AppendLine("</priceWithCurrency>");
                sb.AppendLine("</costPrice>");
                // The preorder quantity is the SKU's current on-hand stock.
                sb.AppendLine("<preorderQuantity>" + model.Onhand + "</preorderQuantity>");
                sb.AppendLine("</childItem>");
            }
            sb.AppendLine("</variationFamily>");
            // This check runs after the children are appended, so on failure the built text is
            // discarded and no file is written.
            if (!pflag)
            {
                errmsg += "该款式已经有ASIN码,不能再上款";
                return "";
            }

            sb.AppendLine("</variationFeed>");
            sb.AppendLine("</catalogFeed>");
            // Output name is <Path><supplier>_CATALOG_<yyyyMMdd>_<style>.xml, so Path must end
            // with a separator.
            Path = Path + GHS + "_CATALOG_" + DateTime.Now.ToString("yyyyMMdd") + "_" + style + ".xml";
            //判断路径是否存在
            if (File.Exists(Path))
            {
                File.Delete(Path);
            }
            // StreamWriter(string) writes UTF-8 without a byte-order mark, matching the declared
            // encoding; the old file was deleted just above, so the file is created fresh.
            StreamWriter sw = new StreamWriter(Path); sw.Write(sb.ToString()); sw.Close(); sw.Dispose();
            return Path;
        }
        public void createproductshoes(string style)
        {
            // Writes a catalog feed shaped like createproduct's, but with fixed brand, category,
            // material, season and care values. Every style therefore gets the same parent data
            // apart from title, article number and description.
            StringBuilder sb = new StringBuilder();
            #region 添加产品
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendLine("<catalogFeed>");
            sb.AppendLine("<variationFeed>");
            sb.AppendLine("<variationFamily>");
            sb.AppendLine("<parentItem>");
            sb.AppendLine("<brandInfo>");
            sb.AppendLine("<brandDescription>一九八一年创立迄今，佐丹奴已发展成为亚太区著名的服装零售商之一，现时于全球三十多个地区经营</brandDescription>");
            sb.AppendLine("<brandId>GIO6</brandId>");
            sb.AppendLine("<brandName>SELBEVO norverex</brandName>");
            sb.AppendLine("</brandInfo>");
            string title = UMProductBLL.Instance.GetStyleTitleSpecial(AmazonSetting.UNION_MALL_ID, style.Substring(0, 11), 0, 0);
            sb.AppendLine("<article>");
            sb.AppendLine("<articleNumber>" + style.Substring(0, 11) + "</articleNumber>");
            sb.AppendLine("<articleName>" + title + "</articleName>");
            sb.AppendLine("</article>");
            //productCategory
            sb.AppendLine("<productGender>男式</productGender>");
            sb.AppendLine("<productCategory>");
            sb.AppendLine("<mainCategory>");
            sb.AppendLine("<name>男式 内衣</name>");
            sb.AppendLine("</mainCategory>");
            sb.AppendLine("<subCategory>");
            sb.AppendLine("<name>男式 平角内裤</name>");
            sb.AppendLine("</subCategory>");
            sb.AppendLine("</productCategory>");
            //productMaterial
            sb.AppendLine("<productMaterial>");
            sb.AppendLine("<outerMaterial>棉</outerMaterial>");
            sb.AppendLine("<innerMaterial>棉</innerMaterial>");
            sb.AppendLine("</productMaterial>");
            //fabricType
            sb.AppendLine("<fabricType>100%棉</fabricType>");
            //seasonCode
            sb.AppendLine("<seasonCode>夏季</seasonCode>");
            //styleInfo
            sb.AppendLine("<styleInfo>");
            sb.AppendLine("<styleName></styleName>");
            sb.AppendLine("<waistStyle></waistStyle>");
            sb.AppendLine("<collarStyle></collarStyle>");
            sb.AppendLine("<sleeveStyle></sleeveStyle>");
            sb.AppendLine("</styleInfo>");
            sb.AppendLine("<careInstructions>最高30度水温</careInstructions>");

            //productDescription
            string productdesc = "";
            string descs = UMProductBLL.Instance.GetStyleDesc(style.Substring(0, 11));
            string color = UMProductBLL.Instance.GetStyleDefaultColr(style.Substring(0, 11));
            // The description uses the AMAZON3 site key, while the SKUs and list price below use
            // UNION_MALL_ID.
            productdesc = UMProductBLL.GetHtmlDesc("AMAZON3", style.Substring(0, 11), color, descs);
            sb.AppendLine("<productDescription><![CDATA[<div class=\"edi_rich_content\">" + productdesc + "</div>]]></productDescription>");
            sb.AppendLine("<requireImaging>N</requireImaging>");
            sb.AppendLine("<countryOfOrigin>CN</countryOfOrigin>");
            sb.AppendLine("<countryCode>CN</countryCode>");
            sb.AppendLine("</parentItem>");
            //childItem
            List<UmSkun> details = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), AmazonSetting.UNION_MALL_ID, 2);
            //预售价
            string wcost = UMProductBLL.Instance.GetstyleOriPrice(AmazonSetting.UNION_MALL_ID, style.Substring(0, 11)).ToString("f0");
            // Every SKU returned is written; unlike createproduct, there is no SkuItemID filter
            // and no error path.
            foreach (UmSkun model in details)
            {
                sb.AppendLine("<childItem>");
                sb.AppendLine("<articleNumber>" + model.StyleID + "</articleNumber>");
                sb.AppendLine("<childItemIdentifier>");
                // EAN uses the 8-character style prefix but vendorSku uses the full StyleID, so
                // the two codes differ whenever StyleID is longer than 8 characters.
                sb.AppendLine("<EAN>" + model.StyleID.Substring(0, 8) + model.ColorID + model.SizeID + "</EAN>");
                sb.AppendLine("</childItemIdentifier>");
                sb.AppendLine("<vendorSku>" + model.StyleID + model.ColorID + model.SizeID + "</vendorSku>");
                sb.AppendLine("<productSize>");
                sb.AppendLine("<apparelSize>");
                sb.AppendLine("<clothingSize>" + model.SizeID + "</clothingSize>");
                sb.AppendLine("<sizeName>" + model.SizeName + "</sizeName>");
                sb.AppendLine("</apparelSize>");
                sb.AppendLine("</productSize>");
                sb.AppendLine("<color>");
                sb.AppendLine("<colorFilter>" + model.ColorID + "</colorFilter>");
                sb.AppendLine("<colorName>" + model.ColorName + "</colorName>");
                sb.AppendLine("</color>");
                sb.AppendLine("<listPriceWithTax>");
                // Prices here sit directly inside priceWithCurrency, with currencyUnit beside it,
                // which differs from the nested layout createproduct writes.
                sb.AppendLine("<priceWithCurrency>" + wcost + "</priceWithCurrency>");
                sb.AppendLine("<currencyUnit>CNY</currencyUnit>");
                sb.AppendLine("</listPriceWithTax>");
                sb.AppendLine("<costPrice>");
                sb.AppendLine("<priceWithCurrency>" + model.Price + "</priceWithCurrency>");
                sb.AppendLine("<currencyUnit>CNY</currencyUnit>");
                sb.AppendLine("</costPrice>");
                // The preorder quantity is fixed at 3 for every SKU.
                sb.AppendLine("<preorderQuantity>3</preorderQuantity>");
                sb.AppendLine("</childItem>");
            }
            sb.AppendLine("</variationFamily>");


            sb.AppendLine("</variationFeed>");
            sb.AppendLine("</catalogFeed>");
            // Written to a fixed folder as <style>.xml, replacing any existing file of that name;
            // nothing is returned.
            StreamWriter sw = new StreamWriter("D:\\UnionMall\\AmazonItem\\" + style + ".xml"); sw.Write(sb.ToString()); sw.Close(); sw.Dispose();
            #endregion
        }
        /// <summary>
        /// 将价格信息写入模板文件
        /// </summary>
        /// <param name="file"></param>
        public string createproductprice(string style, string shop, string file, ref string err)
        {
            string GHS = "GZWYM";
            string asinsite = "AMAZON2";
            // Same shop mapping as createproduct: CID02 gives site key AMAZON, and anything else
            // gives AMAZON2.
            if (shop == "CID02")
            {
                GHS = "GZWYM";
                asinsite = "AMAZON";
            }
            else
            {
                GHS = "AAY0Z";
                asinsite = "AMAZON2";
            }
            string title = UMProductBLL.Instance.GetStyleTitleSpecial(AmazonSetting.UNION_MALL_ID, style.Substring(0, 11), 0, 0);
            List<UmSkun> details = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), asinsite, 2);
            // wcost is the site's original price rounded to whole units. curprice and curcost are
            // always read with the AMAZON2 and AMAZON2COST keys to two decimals, whichever shop
            // was passed.
            string wcost = UMProductBLL.Instance.GetstyleOriPrice(asinsite, style.Substring(0, 11)).ToString("f0");
            string curprice = UMProductBLL.Instance.GetstylePrice("AMAZON2", style).ToString("f2");
            string curcost = UMProductBLL.Instance.GetstylePrice("AMAZON2COST", style).ToString("f2");
            // Each failed check appends a reason to err and returns an empty string: zero price or
            // cost, no SKUs, or a current price equal to 95% of the rounded original price.
            if (decimal.Parse(curprice) == decimal.Zero || decimal.Parse(curcost) == decimal.Zero)
            {
                err += "商品价格或者供货价格还没有设置,请重新设置";
                return "";
            }
            if (details.Count == 0)
            {
                err += "商品没有首次订单数量";
                return "";
            }
            // For example, wcost "200" gives 190, so a curprice of "190.00" is rejected with the
            // same message as an unset price.
            if (decimal.Parse(curprice) == decimal.Parse(wcost) * 0.95M)
            {
                err += "商品价格或者供货价格还没有设置,请重新设置";
                return "";
            }
            string vm = "vm.contact@vendor.example";
            string brand = UMProductBLL.Instance.GetStyleBrand(style);
            // The VM contact switches to a separate address for the KID brand; the IM contact is
            // the same for every style.
            if (brand.ToUpper() == "KID") vm = "vm.kids@vendor.example";
            string im = "im.contact@vendor.example";
            // The current price is cut at the decimal point, not rounded, e.g. "189.90" becomes
            // "189".
            curprice = curprice.Substring(0, curprice.IndexOf('.'));
            foreach (UmSkun model in details)
            {
                // One row is inserted per SKU into Sheet1 of the workbook given by file. External
                // ID is SkunID characters 0–7 plus everything from index 11, and apostrophes in
                // the title are doubled so the SQL string literal stays intact.
                string sql = string.Format(@"insert into [Sheet1$]([External ID],[Title],[Cost],[List Price],[Our Price],[First Order quantity],[VM contact email],[IM contact email]) values ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')"
                            , model.SkunID.Substring(0, 8) + model.SkunID.Substring(11), title.Replace("'", "''"), curcost, wcost, curprice, model.Onhand, vm, im);
                Tools.Instance.updateExecl(file, sql);

            }
            // Returns the same template path; the rows have been added to that file.
            return file;
        }
        #endregion
        #region 生成产品对应编码表
        /// <summary>
        /// 生成产品对应编码表
        /// </summary>
        /// <param name="site"></param>
        /// <param name="filename"></param>
        public void gencasin(string site, string filename)
        {
            // A missing file is ignored without any message.
            if (!System.IO.File.Exists(filename)) return;
            try
            {
                StreamReader objReader = new StreamReader(filename);
                string BLine = objReader.ReadToEnd();
                objReader.Close();
                // Newlines become '|' and the text is split on '|', giving one entry per line; a
                // '|' already in the data would also split a line.
                BLine = BLine.Replace("\n", "|");
                string[] words = BLine.Split(new char[] { '|' });
                foreach (string line in words)
                {
                    string wl = line;
                    wl = wl.Replace("\t", "|");
                    // Within a line, tabs become '|' and the line is split into columns; lines
                    // with fewer than three columns, such as blank lines, are skipped.
                    string[] spliter = wl.Split(new char[] { '|' });
                    if (spliter.Length < 3)
                    {
                        continue;
                    }
                    // The header row, found by a first column reading P_ASIN in any case, is not
                    // stored; neither is any row with an empty third column.
                    if (!string.IsNullOrEmpty(spliter[2]) && spliter[0].ToUpper() != "P_ASIN")
                    {
                        // The third column, converted by ChangeBarcodeSkun, goes to GetSku under
                        // the given site with flag "0", together with the trimmed second and first
                        // columns; the third column itself is not trimmed.
                        string newsku = Tools.Instance.ChangeBarcodeSkun(spliter[2]);
                        UMProductBLL.Instance.GetSku(site, newsku, spliter[1].Trim(), "0", spliter[0].Trim());
                    }
                }
                // Runs once after every line has been stored, then the file is renamed by
                // replacing NEW with OK.
                Tools.Instance.Sync_AmazonVjskun();
                // String.Replace changes every "NEW" in the full path, including folder names, not
                // only in the file name.
                System.IO.File.Move(filename, filename.Replace("NEW", "OK"));
            }
            catch (Exception ex)
            {
                // Any failure, including a failed rename, sends a mail carrying the full exception
                // text, with recipients looked up by GetEmailRole for roles F, T and C.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"), "AMAZON下载商品编码出错", "下载商品编码出错:详细错误信息\n" + ex.ToString());
            }
        }
        #endregion
        #region 自动生成商品描述
        /// <summary>
        /// 自动生成商品描述并导出A+图片
        /// </summary>
        /// <param name="site"></param>
        /// <param name="style"></param>
        public string genHtml(string site, string style)
        {
            // The returned value stays empty; the work done here is exporting the A+ images.
            string result = "";
            string path = "D:\\UnionMall\\AutoUploadProduct\\";
            string productdesc = "";
            string desc = "";
            desc = UMProductBLL.Instance.GetStyleDesc(style.Substring(0, 11));
            string color = UMProductBLL.Instance.GetStyleDefaultColr(style.Substring(0, 11));
            // A 13-character style replaces the default colour with its last two characters, so
            // the description is built for that colour.
            if (style.Length == 13)
                color = style.Substring(11, 2);
            // site is both the description key and the choice of A+ URL prefix: AMAZON matches
            // GZWYM- images, and any other site matches AAY0Z- images.
            productdesc = UMProductBLL.GetHtmlDesc(site, style.Substring(0, 11), color, desc);
            System.Text.RegularExpressions.Regex regicons = new System.Text.RegularExpressions.Regex("https://images-cn.ssl-images-amazon.com/images/G/28/aplus_rbs/AAY0Z-\\S*[^'\"\\s>].jpg", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (site == "AMAZON")
            {
                regicons = new System.Text.RegularExpressions.Regex("https://images-cn.ssl-images-amazon.com/images/G/28/aplus_rbs/GZWYM-\\S*[^'\"\\s>].jpg", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            else
            {
                regicons = new System.Text.RegularExpressions.Regex("https://images-cn.ssl-images-amazon.com/images/G/28/aplus_rbs/AAY0Z-\\S*[^'\"\\s>].jpg", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // The output folder is fixed under the AutoUploadProduct path and named with AAY0Z and
            // today's date, whatever the site.
            string aplusfile = path + "EDI Vendor A+ 请帮助上传图片-AAY0Z-" + DateTime.Now.ToString("yyyyMMdd") + "-插图" + "\\";
            MatchCollection matcheslicon = regicons.Matches(productdesc);
            if (matcheslicon.Count > 0)
                foreach (Match m in matcheslicon)
                {
                    string baseUrl = m.Groups[0].Value;
                    string imgName = "";
                    string desFile = "";
                    //如果当前文件夹不存在则创建
                    if (!Directory.Exists(aplusfile))
                    {
                        Directory.CreateDirectory(aplusfile);
                    }
                    if (!string.IsNullOrEmpty(baseUrl))
                    {

                        // The image file name is the part of the URL after the last slash; images
                        // from different paths with the same name end up as one file.
                        imgName = baseUrl.Substring(baseUrl.LastIndexOf("/") + 1);

                        if (site == "AMAZON")
                        {
                            desFile = ProductHtmlDesc.Instance.GetAmazonImagefile(site, baseUrl);
                        }
                        else
                            desFile = ProductHtmlDesc.Instance.GetAmazonImagefile(site, baseUrl);

                        if (!string.IsNullOrEmpty(desFile))
                        {
                            // An existing file of the same name in the folder is overwritten.
                            File.Copy(desFile, aplusfile + imgName, true);

                        }
                    }
                }
            return result;
        }
        #endregion
    }


    #endregion
}
