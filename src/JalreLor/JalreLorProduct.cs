/*
 * Syncs the JalreLor channel in two ways. UpdatePrice writes a price-follow workbook through Excel
 * automation, and UpdateOnhand pushes per-SKU stock for one style. Price rows come from
 * UMProductBLL keyed by UNION_MALL_ID and are saved in a folder named by UNION_MALL_ID1. Stock for
 * brand BLS goes through the VirtualWare controller returned by MyController, which is loaded with
 * JalreLorSetting credentials on each access. Stock for other brands is handed to VelreTraProduct.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Tiger.EShop.Entity;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using VirtualWare;
using UnionMallSync.VelreTra;
using Microsoft.Office.Interop.Excel;
namespace UnionMallSync.JalreLor
{
    public class JalreLorProduct : Handler, ISyncProduct
    {
        public void DownloadSku(string type)
        {
        }
        public void UpdatePrice()
        {
            GenUploadPrice();
        }
        public void UpdateOnhand(string styleID)
        {
            // The message returned by UpdateInvy is discarded here, so only the log keeps the
            // controller's reply.
            UpdateInvy(styleID);
        }

        public void UploadProduct(string styleID)
        {
        }

        /// <summary>
        /// Each read copies Host, Pid and Sign_key from JalreLorSetting onto the one controller
        /// this instance owns, so a change to those statics takes effect on the next call.
        /// </summary>
        public VirtualWare.Controller MyController
        {
            get
            {
                _myController.host = JalreLorSetting.Host;
                _myController.pid = JalreLorSetting.Pid;
                _myController.sign_key = JalreLorSetting.Sign_key;
                return _myController;
            }
        }
        private Controller _myController = new Controller();

        /// <summary>
        /// Builds a one-sheet workbook with a styled header row and one row per price-follow
        /// record, then saves it as .xls. The finally block shuts Excel down even when a step
        /// throws.
        /// </summary>
        private void GenUploadPrice()
        {
            Application excelApp = new ApplicationClass();
            if (null == excelApp)
            {
                return;
            }
            try
            {

            string fileD = UnionMallSync.Properties.Settings.Default.PriceFollow;
            string filePath = string.Empty;
            // The channel folder name is appended directly to the PriceFollow setting, so that
            // setting must end with a path separator.
            fileD = fileD + JalreLorSetting.UNION_MALL_ID1 + @"\";
            if (!System.IO.Directory.Exists(fileD))
            {
                System.IO.Directory.CreateDirectory(fileD);
            }
            // Hour and minute are not zero-padded, so at 14:07 the name ends in 147.xls and at
            // 9:05 it ends in 95.xls.
            filePath = fileD + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + ".xls";
            Workbooks excelBooks = excelApp.Workbooks;
            Workbook excelBook = excelBooks.Add(XlWBATemplate.xlWBATWorksheet);
            Worksheet excelSheet = (Worksheet)excelBook.Worksheets[1];
            // Formats every cell as text before filling, so barcodes keep their leading zeros and
            // long digit strings are not turned into numbers.
            excelSheet.Cells.NumberFormatLocal = "@";
            // Suppresses Excel prompts so that SaveAs over an existing file of the same name does
            // not wait for a user reply.
            excelApp.DisplayAlerts = false;
            //表头 放置在第一行  
            excelSheet.Cells[1, 1] = "货号";
            // Each of the six header cells gets the same grey fill (palette index 15), an auto-fit
            // column, and centred bold text.
            Range range = (Range)excelSheet.Cells[1, 1];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            excelSheet.Cells[1, 2] = "条码";
            range = (Range)excelSheet.Cells[1, 2];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            excelSheet.Cells[1, 3] = "okbuy原售价";
            range = (Range)excelSheet.Cells[1, 3];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            excelSheet.Cells[1, 4] = "okbuy原供价";
            range = (Range)excelSheet.Cells[1, 4];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            excelSheet.Cells[1, 5] = "okbuy现售价";
            range = (Range)excelSheet.Cells[1, 5];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            excelSheet.Cells[1, 6] = "okbuy现供价";
            range = (Range)excelSheet.Cells[1, 6];
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;
            DataTable dt = UMProductBLL.Instance.GetFollowPriceDB(JalreLorSetting.UNION_MALL_ID);
            // Data starts at row 2 below the header, so table row n goes to sheet row n + 2.
            int i = 2;
            for (int n = 0; n < dt.Rows.Count; n++)
            {
                // Direct casts throw InvalidCastException if a column holds DBNull, which ends the
                // export and goes straight to the finally block.
                excelSheet.Cells[i, 1] = (string)dt.Rows[n]["productName"];
                excelSheet.Cells[i, 2] = (string)dt.Rows[n]["sku"];
                excelSheet.Cells[i, 3] = (decimal)dt.Rows[n]["curprice"];
                excelSheet.Cells[i, 4] = (decimal)dt.Rows[n]["old_whlprice"];
                excelSheet.Cells[i, 5] = (decimal)dt.Rows[n]["oriprice"];
                excelSheet.Cells[i, 6] = (decimal)dt.Rows[n]["new_whlprice"];
                range = (Range)excelSheet.Cells[i, 1];
                range.EntireColumn.AutoFit();
                range = (Range)excelSheet.Cells[i, 2];
                // Unlike the other data columns, the barcode column is also centred, through
                // ranReset.
                range = ranReset(range);
                range = (Range)excelSheet.Cells[i, 3];
                range.EntireColumn.AutoFit();
                range = (Range)excelSheet.Cells[i, 4];
                range.EntireColumn.AutoFit();
                range = (Range)excelSheet.Cells[i, 5];
                range.EntireColumn.AutoFit();
                range = (Range)excelSheet.Cells[i, 6];
                range.EntireColumn.AutoFit();
                i++;
            }
            // Type.Missing leaves each optional SaveAs argument at Excel's default.
            excelSheet.SaveAs(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            excelBook.Close();
            }
            finally
            {
                Tools.Instance.QuitExcel(excelApp);
            }
        }
        /// <summary>
        /// Auto-fits the cell's column, centres the cell horizontally, and returns the same range
        /// so the caller can reassign it.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            return range;
        }
        #region 更新商品库存
        /// <summary>
        /// 更新商品库存
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private string UpdateInvy(string styleID)
        {
            string mes = string.Empty;
            string brand = UMProductBLL.Instance.GetStyleBrand(styleID);
            // Only brand BLS is pushed through this channel's controller. Any other brand is
            // delegated to VelreTraProduct, and mes is returned empty.
            if (brand == "BLS")
            {
                List<UmSkun> skun = UMProductBLL.Instance.GetStyleWSInvy(styleID, JalreLorSetting.UNION_MALL_ID, 2);
                // Maps SkunID to onhand quantity; Add throws ArgumentException if the list repeats
                // a SkunID.
                Dictionary<string, int> skunDic = new Dictionary<string, int>();
                foreach (UmSkun s in skun)
                {
                    skunDic.Add(s.SkunID, (int)s.Onhand);
                }
                // The controller writes its response text into mes through the ref parameter, and
                // that text is then logged.
                MyController.updateProductSizeInfos(skunDic, ref mes);
                Log(mes);
            }
            else
            {
                VelreTraProduct velreTraProduct = new VelreTraProduct();
                velreTraProduct.UpdateOnhand(styleID);
            }
            return mes;
        }
        #endregion
    }
}
