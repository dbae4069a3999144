/*
 * Moves marketplace data out of Excel workbooks, using Office COM automation, and into the
 * database or into DataTables. Most public methods follow the same path: start a hidden Excel
 * instance, open a workbook, find a worksheet by name or position, and copy its cells into a list
 * or DataTable through a private row reader. They then close the workbook without saving, quit
 * Excel, and only after that pass the values to UMLazadaProductBll insert or update methods.
 * openExcelWorksheet breaks this pattern: it returns a sheet whose workbook and Excel process are
 * still open, so its caller must close and quit, as GetMY_And_TH_Sku_Price does. Cell arrays
 * returned by Range.Value2 are 1-based, so every row and column index here starts at 1.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using UnionMallBll;

namespace UnionMallSync.Lazada
{
    /// <summary>
    /// Holds no per-call state; each method opens and closes its own Excel instance, so one shared
    /// object is enough.
    /// </summary>
    public class LazadaExcel
    {
        /// <summary>
        /// The single shared instance, created on the first read of Instance.
        /// </summary>
        private static LazadaExcel lazadaExcel;

        private LazadaExcel()
        {

        }

        public static LazadaExcel Instance
        {
            get
            {
                // The instance is built lazily on first access; no lock surrounds the null check.
                if (lazadaExcel == null)
                {
                    lazadaExcel = new LazadaExcel();
                }

                return lazadaExcel;
            }
        }

        /// <summary>
        /// 将上传模板的title插入到数据库ume_lazada_upload_excel_title表中
        /// </summary>
        /// <param name="market"></param>
        /// <param name="path"></param>
        public void SaveLazadaUploadExcelTitle(string market, string path)
        {
            // Missing.Value is passed for each optional COM parameter so that Excel applies its
            // own default for it.
            object missing = Missing.Value;

            // Starts a separate Excel process through COM; each exit path below must close the
            // workbook and call Quit, or the process stays running.
            Microsoft.Office.Interop.Excel.Application xls = new Microsoft.Office.Interop.Excel.ApplicationClass();

            if (xls == null)
            {
                return;
            }

            xls.Visible = false;
            xls.UserControl = true;

            // The third argument opens the workbook read-only; the only other argument given is
            // Editable (true), and the rest are left at Excel's defaults.
            Workbook workBook = xls.Application.Workbooks.Open(path, missing, true, missing, missing, missing, missing, missing, missing, true, missing, missing, missing, missing, missing);
            Worksheet workSheet = null;

            //找到需要操作的工作表
            for (int i = 1; i < 10; i++)
            {
                // Checks sheets 1 through 9 only. The name is lower-cased and its spaces are
                // removed before comparing, so "Upload Template" and "UploadTemplate" both match.
                Worksheet ws = (Worksheet)workBook.Worksheets.get_Item(i);
                string name = ws.Name.ToLower().Replace(" ", "");
                if (name == "uploadtemplate")
                {
                    workSheet = ws; break;
                }
            }

            // If no upload template sheet is found, nothing is written and Excel is closed.
            if (workSheet == null)
            {
                workBook.Close(false, missing, missing);
                xls.Quit();
                return;
            }

            //第三行每列即为excel上传字段
            string wsName = workSheet.Name;
            // Row 3 from column A to GZ (208 columns) is fetched as one 1-by-n array in a single
            // COM call instead of one call per cell.
            Microsoft.Office.Interop.Excel.Range range = workSheet.Cells.Range["A3:GZ3", Type.Missing];
            object[,] all = (object[,])range.Value2;

            // i is the 1-based column number, and it is stored with the title as that field's
            // position in the template.
            for (int i = 1; i <= 209; i++)
            {
                try
                {

                    // An empty cell comes back from Value2 as null, so ToString throws; the catch
                    // below logs the position and moves on to the next column.
                    string title = all[1, i].ToString();

                    if (!string.IsNullOrEmpty(title))
                    {
                        // Each non-empty header is saved with its market and column number, e.g. a
                        // header in column C is saved with position 3.
                        UMLazadaProductBll.Instance.InsertLazadaUploadExcelTitle(market, i, title);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("position:" + i + "\t" + e.Message);
                }
            }
            // false discards any changes; closing the workbook before Quit keeps Excel from
            // waiting on a save prompt.
            workBook.Close(false, missing, missing);
            xls.Quit();
        }


        /// <summary>
        /// 读取Excel的主分类，添加到数据库ume_lazada_primary_catg_excel表中
        /// </summary>
        public void AssociatePrimaryCategory()
        {
            object missing = Missing.Value;

            Microsoft.Office.Interop.Excel.Application xls = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (xls == null)
            {
                Console.WriteLine("无法打开Excle文件");
                return;
            }

            xls.Visible = false;
            xls.UserControl = true;

            // The workbook path is fixed in code rather than passed in.
            string uploadMouldPath = "C:\\\\Users\\\\demo\\\\Desktop\\\\LAZADA\\\\Primary category.xlsx";

            Workbook workBook = xls.Application.Workbooks.Open(uploadMouldPath, missing, true, missing, missing, missing, missing, missing, missing, true, missing, missing, missing, missing, missing);

            Worksheet mySheet = null;
            Worksheet thSheet = null;

            Worksheet idSheet = null;
            Worksheet sgSheet = null;
            //找到需要操作的工作表
            for (int i = 1; i <= 5 && i <= workBook.Worksheets.Count; i++)
            {
                // Only the first five sheets are examined. Spaces are removed but case is kept, so
                // names must read exactly MY, TH, ID or SG.
                Worksheet ws = (Worksheet)workBook.Worksheets.get_Item(i);
                string name = ws.Name.Replace(" ", "");
                if (name == "MY")
                {
                    mySheet = ws;
                }
                if (name == "TH")
                {
                    thSheet = ws;
                }
                if (name == "ID")
                {
                    idSheet = ws;
                }
                if (name == "SG")
                {
                    sgSheet = ws;
                }
            }

            // If any one of the four market sheets is missing, Excel is closed and nothing is
            // inserted for any market.
            if (mySheet == null)
            {
                workBook.Close(false, missing, missing);
                xls.Quit();
                return;
            }
            if (idSheet == null)
            {
                workBook.Close(false, missing, missing);
                xls.Quit();
                return;
            }
            if (thSheet == null)
            {
                workBook.Close(false, missing, missing);
                xls.Quit();
                return;
            }
            if (sgSheet == null)
            {
                workBook.Close(false, missing, missing);
                xls.Quit();
                return;
            }

            var myCatgList = new List<String>();
            var thCatgList = new List<String>();
            var idCatgList = new List<String>();
            var sgCatgList = new List<String>();

            // Column A of each sheet, from row 1 down, is collected into that market's list with
            // duplicates dropped.
            GetWorksheetRowsData(mySheet, 1, ref myCatgList);
            GetWorksheetRowsData(idSheet, 1, ref idCatgList);
            GetWorksheetRowsData(thSheet, 1, ref thCatgList);
            GetWorksheetRowsData(sgSheet, 1, ref sgCatgList);
            // Excel is closed before the database inserts, so the COM process is not held open
            // while the inserts run.
            workBook.Close(false, missing, missing);
            xls.Quit();

            // Each list is inserted under the market code of the sheet it came from.
            InsertLazadaPrimaryCategoryExcelData("MY", myCatgList);
            InsertLazadaPrimaryCategoryExcelData("ID", idCatgList);
            InsertLazadaPrimaryCategoryExcelData("TH", thCatgList);
            InsertLazadaPrimaryCategoryExcelData("SG", sgCatgList);
        }

        /// <summary>
        /// Appends each distinct, non-empty value in column A to catgList, keeping first-seen
        /// order. columnPosition is used both as the starting row in the range address and as the
        /// column index into the array, and the only call passes 1 for both.
        /// </summary>
        private void GetWorksheetRowsData(Microsoft.Office.Interop.Excel.Worksheet ws, int columnPosition, ref List<string> catgList)
        {
            object[,] data = null;
            int rowCount = 0;
            int columCount = 0;
            try
            {
                // If the used range cannot be read, the method returns with catgList unchanged.
                rowCount = ws.UsedRange.Cells.Rows.Count;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception1");
                return;
            }
            try
            {
                columCount = ws.UsedRange.Cells.Columns.Count; //列数
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception2");
            }
            // For a start row of 1 and 120 used rows, this addresses A1:A120, and Value2 then
            // returns an object[120,1] array.
            Microsoft.Office.Interop.Excel.Range range = ws.Cells.Range["A" + columnPosition, "A" + rowCount];
            if (range != null)
            {
                data = (object[,])range.Value2;
            }
            else
            {
                data = new object[0, 0];
            }

            // Rows run from 1 to the used-row count, matching the 1-based array from Value2.
            for (int i = 1; i <= rowCount; i++)
            {
                string catg = string.Empty;
                try
                {
                    // A blank cell gives null, and ToString throws; the empty catch leaves catg
                    // empty so the value is skipped.
                    catg = data[i, columnPosition].ToString();
                }
                catch (Exception e)
                {

                }

                if (!string.IsNullOrEmpty(catg))
                {
                    // Contains is a linear scan, so a repeated category keeps only its first
                    // occurrence and its position.
                    if (!catgList.Contains(catg))
                    {
                        catgList.Add(catg);
                    }
                }
            }
        }

        /// <summary>
        /// 将读取的Excel数据插入到数据库.格式如果返回1-1-2，要用-拆分
        /// </summary>
        /// <param name="marketid"></param>
        /// <param name="catgList"></param>
        private void InsertLazadaPrimaryCategoryExcelData(string marketid, List<string> catgList)
        {
            // Each entry is split at its first hyphen only. For example, "1000-Fashion - Women"
            // gives catgid "1000" and name "Fashion - Women".
            foreach (var item in catgList)
            {
                //1-1-12
                var firstIndex = item.IndexOf("-");
                try
                {
                    // With no hyphen, IndexOf returns -1 and Substring(0, -1) throws; the catch
                    // logs the market and the entry, and the loop continues with the next entry.
                    var catgid = item.Substring(0, firstIndex).Trim();
                    var name = item.Substring(firstIndex + 1).Trim();

                    Console.WriteLine(catgid + " " + name);

                    // Each category is inserted with the literal flag "N" as its last argument.
                    UMLazadaProductBll.Instance.InsertLazadaPrimaryCategoryExcelData(marketid, catgid, name, "N");
                }
                catch (Exception e)
                {
                    Console.WriteLine(marketid + "  " + item);
                }
            }
        }

        /// <summary>
        /// 清理TH商城，excel中多余的泰国商城上传模板资料
        /// 不上传的色号和尺码的状态改为Del
        /// </summary>
        /// <param name="noExistSkuList"></param>
        /// <returns></returns>
        public System.Data.DataTable CleanUnnecessaryTHSkuExcel(List<string> noExistSkuList)
        {
            // Returns the rows of the fixed workbook's first sheet, minus the rows whose SKU is in
            // noExistSkuList. If Excel cannot be created, it returns an empty table.
            object missing = Missing.Value;

            Microsoft.Office.Interop.Excel.Application xls = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (xls == null)
            {
                Console.WriteLine("无法打开excel");
                return new System.Data.DataTable();
            }

            xls.Visible = false;
            xls.UserControl = true;
            string MYUploadMouldPath = "C:\\\\Users\\\\demo\\\\Desktop\\\\LAZADA\\\\Selbevo MY Assortment 1103.xls";
            // Opened with ReadOnly false, but the workbook is closed below without saving, so the
            // file on disk is left as it was.
            Workbook workBook = xls.Application.Workbooks.Open(MYUploadMouldPath, missing, false, missing, missing, missing, missing, missing, missing, true, missing, missing, missing, missing, missing);
            Worksheet mySheet = (Worksheet)workBook.Worksheets.get_Item(1);

            // The rows are copied into the DataTable before the workbook is closed, so the table
            // is still usable after Excel quits.
            System.Data.DataTable thSkuTable = GetTHSkuWorksheetRowsData(mySheet, noExistSkuList);
            workBook.Close(false, missing, missing);
            xls.Quit();
            return thSkuTable;
        }

        /// <summary>
        /// Copies a fixed grid of 6062 rows by 207 columns into a DataTable. Row 1 supplies the
        /// column names. Column 181 holds the SKU that decides whether a row is kept, and two
        /// columns found by their headers have their values rewritten.
        /// </summary>
        private System.Data.DataTable GetTHSkuWorksheetRowsData(Microsoft.Office.Interop.Excel.Worksheet ws, List<string> noExistSkuList)
        {
            System.Data.DataTable dtExcel = new System.Data.DataTable();  //行中没有数据不加载
            int MAXROWS = 6062;
            int MAXCOLUMNS = 207;
            int eightSkuColumIndex = 0;//八码SKU位置
            int colorColumIndex = 0;//颜色SKU位置
            // Each row is read with its own COM call. An exception in any row is logged and only
            // that row is lost.
            for (int i = 1; i <= MAXROWS; i++) //循环插入 Excel行数据
            {
                try
                {
                    Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)ws.Rows[i, Type.Missing];
                    Object[,] rowValues = (object[,])range.Value2;//range.Value; range.Value 取值会多处2列null 对导入有影响

                    if (i == 1)//生成标题行数据
                    {
                        // A blank header becomes "null" plus its column number, e.g. "null12".
                        // This keeps the table at exactly 207 columns, so column j of the sheet is
                        // always column j-1 of the table.
                        for (int k = 1; k <= MAXCOLUMNS; k++)
                        {
                            object value = rowValues[1, k];
                            if (value != null)
                            {
                                // Headers are matched after trimming and lower-casing, so "Model"
                                // and " MODEL " both set the index. If no header matches, the
                                // index stays 0; no column number j equals 0, so no column gets
                                // the special handling.
                                if (value.ToString().Trim().ToLower() == "model")
                                    eightSkuColumIndex = k;
                                if (value.ToString().Trim().ToLower() == "color_family")
                                    colorColumIndex = k;
                                dtExcel.Columns.Add(value.ToString());
                            }
                            else
                            {
                                dtExcel.Columns.Add("null" + k);
                            }
                        }
                        continue;
                    }

                    string elevenSku = string.Empty;
                    // A row is dropped when column 181 is blank or when its trimmed value is in
                    // noExistSkuList. The list lookup uses the value before any apostrophe is
                    // added.
                    if (rowValues[1, 181] != null)
                        elevenSku = rowValues[1, 181].ToString().Trim();
                    if (string.IsNullOrEmpty(elevenSku))
                        continue;
                    if (noExistSkuList.Contains(elevenSku))
                        continue;

                    //“数字开头”这种会自动转换为数字，带个单引号强制转换成文本格式
                    if (elevenSku.IndexOf("0") == 0)
                    {
                        elevenSku = "'" + elevenSku;
                    }

                    if (i != 1) //插入所有行 除标题行
                    {
                        DataRow dataRow = dtExcel.NewRow();
                        for (int j = 1; j <= MAXCOLUMNS; j++)
                        {
                            string colValue = string.Empty;
                            // Column 181 takes the already trimmed and possibly
                            // apostrophe-prefixed SKU, not the raw cell.
                            if (j == 181) { colValue = elevenSku; } //整体SKU
                            else
                            {
                                object value = rowValues[1, j];
                                if (value != null) //除整体SKU
                                {
                                    if (j == eightSkuColumIndex)
                                    {
                                        colValue = value.ToString();
                                        if (!string.IsNullOrEmpty(colValue))
                                        {
                                            //只取8位
                                            if (colValue.Length > 8)
                                            {
                                                colValue = colValue.Substring(0, 8);
                                            }

                                            //“数字开头”这种会自动转换为数字，带个单引号强制转换成文本格式
                                            if (colValue.IndexOf("0") == 0)
                                            {
                                                colValue = "'" + colValue;
                                            }
                                        }
                                    }
                                    else if (j == colorColumIndex)//泰国商城颜色首字母大写
                                    {
                                        colValue = value.ToString();
                                        if (!string.IsNullOrEmpty(colValue))
                                            colValue = colValue.Substring(0, 1).ToUpper() + colValue.Substring(1);
                                    }
                                    else
                                    {
                                        colValue = value.ToString();
                                    }
                                }
                            }
                            // DataTable columns are 0-based while the sheet columns are 1-based,
                            // hence j - 1.
                            dataRow[j - 1] = colValue;
                        }
                        dtExcel.Rows.Add(dataRow);
                        Console.WriteLine("dtExcel.Rows.Count==" + dtExcel.Rows.Count);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("GetTHSkuWorksheetRowsData " + e.Message);
                }
            }
            return dtExcel;
        }

        /// <summary>
        /// Forwards the table, the file name and message to LazadaWebUtil.instance, which sets
        /// message through the same ref parameter.
        /// </summary>
        public void ExportExcelToLocal(System.Data.DataTable dt, string fileName,ref string message)
        {
            LazadaWebUtil.instance.ExportExcelToLocal(dt, fileName, ref message);
        }


        /// <summary>
        /// 读取Excel文件中泰国订单的运单号并更新
        /// </summary>
        public void UploadTHExpressNoExcel()
        {
            object missing = Missing.Value;

            Microsoft.Office.Interop.Excel.Application xls = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (xls == null)
            {
                Console.WriteLine("无法打开excel");
                return;
            }

            xls.Visible = false;
            xls.UserControl = true;
            // The workbook path is fixed in code; only the first sheet is read.
            string MYUploadMouldPath = "C:\\Users\\demo\\Desktop\\TH\\export1124_1700.xlsx";
            Workbook workBook = xls.Application.Workbooks.Open(MYUploadMouldPath, missing, false, missing, missing, missing, missing, missing, missing, true, missing, missing, missing, missing, missing);
            Worksheet mySheet = (Worksheet)(workBook.Worksheets.get_Item(1));

            // Columns are named from the header row, so the lookups below depend on the sheet
            // having headers named order_code and parcel_tracking_number.
            System.Data.DataTable dt = GetTHExpressNoExcelWorksheetRowsData(mySheet);
            workBook.Close(false, missing, missing);
            xls.Quit();
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // If either header is missing, the DataRow indexer throws; no catch surrounds
                    // this loop, so the method stops at the first row.
                    string OrderCode = dr["order_code"].ToString();//订单编号;
                    // The same carrier code is sent for every order in the file.
                    string ExpressName = "SCG";//快递公司必填 泰国需要SCG之类的公司代码不能填全称 BESTLOGISTIC DDWORLD EMS SCG
                    // Apostrophes are removed, so a text-forced value like "'0123" is stored as
                    // "0123".
                    string ExpressNo = dr["parcel_tracking_number"].ToString().Replace("'", "");//快递单号
                    Console.WriteLine(OrderCode + "   " + ExpressName + "   " + ExpressNo);

                    // One update call is made per row, and rows are processed in sheet order.
                    UMLazadaProductBll.Instance.UpdateTHOrderExpressNo(OrderCode, ExpressName, ExpressNo);
                }
            }

        }

        /// <summary>
        /// Generic reader: it turns every used row and column into strings, takes row 1 as the
        /// column names, and makes each later row a data row. A null cell becomes an empty string.
        /// </summary>
        private System.Data.DataTable GetTHExpressNoExcelWorksheetRowsData(Microsoft.Office.Interop.Excel.Worksheet ws)
        {
            System.Data.DataTable dtExcel = new System.Data.DataTable();  //行中没有数据不加载

            int rowCount = 0;
            int columCount = 0;
            try
            {
                // If either count cannot be read it stays 0, and the method returns an empty table
                // with no columns.
                rowCount = ws.UsedRange.Cells.Rows.Count;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception1");
            }
            try
            {
                columCount = ws.UsedRange.Cells.Columns.Count; //列数
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception2");
            }
            // Row 1 is both the header source and, through the i != 1 check, kept out of the data
            // rows.
            for (int i = 1; i <= rowCount; i++) //循环插入 Excel行数据
            {
                try
                {
                    Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)ws.Rows[i, Type.Missing];
                    Object[,] rowValues = (object[,])range.Value2;//range.Value; range.Value 取值会多处2列null 对导入有影响

                    if (i == 1)//生成标题行数据
                    {
                        // Blank headers become "null" plus the column number, so every column
                        // keeps its position.
                        for (int k = 1; k <= columCount; k++)
                        {
                            object value = rowValues[1, k];
                            if (value != null)
                            {
                                dtExcel.Columns.Add(value.ToString());
                            }
                            else
                            {
                                dtExcel.Columns.Add("null" + k);
                            }
                        }
                    }

                    if (i != 1) //插入所有行 除标题行
                    {
                        DataRow dataRow = dtExcel.NewRow();
                        for (int j = 1; j <= columCount; j++)
                        {
                            string colValue = string.Empty;
                            object value = rowValues[1, j];
                            if (value != null)
                            {
                                colValue = value.ToString();
                            }
                            else
                            {
                                colValue = string.Empty;
                            }
                            dataRow[j - 1] = colValue;
                        }
                        dtExcel.Rows.Add(dataRow);
                        Console.WriteLine("dtExcel.Rows.Count==" + dtExcel.Rows.Count);
                    }
                }
                catch (Exception e)
                {
                    // An error on a row is logged and that row is skipped; rows already added stay
                    // in the table.
                    Console.WriteLine("GetTHExpressNoExcelWorksheetRowsData " + e.Message);
                }
            }
            return dtExcel;
        }

        /// <summary>
        /// 打开Excel的指定某页
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sheetPosition"></param>
        /// <returns></returns>
        public Microsoft.Office.Interop.Excel.Worksheet openExcelWorksheet(string fileName,int sheetPosition=1)
        {
            // Returns the sheet at the given 1-based position with its workbook open and Excel
            // still running, or null if Excel cannot be created. The caller owns the cleanup:
            // close mySheet.Parent and quit mySheet.Application.
            object missing = Missing.Value;

            Microsoft.Office.Interop.Excel.Application xls = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (xls == null)
            {
                Console.WriteLine("无法打开excel");
                return null;
            }

            xls.Visible = false;
            xls.UserControl = true;
            string MYUploadMouldPath = fileName;
            // Opened with ReadOnly false; saving or discarding changes is left to the caller.
            Workbook workBook = xls.Application.Workbooks.Open(MYUploadMouldPath, missing, false, missing, missing, missing, missing, missing, missing, true, missing, missing, missing, missing, missing);
            Worksheet mySheet = (Worksheet)(workBook.Worksheets.get_Item(sheetPosition));

            return mySheet;
        }

        public void GetMY_And_TH_Sku_Price(string fileName)
        {
            // Uses openExcelWorksheet and then the generic reader, so columns are named after the
            // sheet's own header row.
            Microsoft.Office.Interop.Excel.Worksheet mySheet = openExcelWorksheet(fileName);
            System.Data.DataTable dt=  GetTHExpressNoExcelWorksheetRowsData(mySheet);
            ((Workbook)mySheet.Parent).Close(false, Missing.Value, Missing.Value);
            mySheet.Application.Quit();

            if (dt != null && dt.Rows != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each named column must exist in the header row, or the indexer throws and
                    // the whole method stops.
                    string eightSku = dr["eightSku"].ToString();
                    string elevenSku = dr["elevenSku"].ToString();
                    string elevenFakeSku = dr["elevenFakeSku"].ToString();

                    string MYTagPrice = dr["MYTagPrice"].ToString();
                    string MYCurrentPrice = dr["MYCurrentPrice"].ToString();
                    string THTagPrice = dr["THTagPrice"].ToString();
                    string THCurrentPrice = dr["THCurrentPrice"].ToString();

                    string SGTagPrice = dr["SGTagPrice"].ToString();
                    string SGCurrentPrice = dr["SGCurrentPrice"].ToString();
                    string IDTagPrice = dr["IDTagPrice"].ToString();
                    string IDCurrentPrice = dr["IDCurrentPrice"].ToString();

                    // A row is skipped when any of the six listed prices is the literal text
                    // "NULL". SGTagPrice and IDTagPrice are not part of this check, so they can
                    // reach the insert as "NULL".
                    if (MYTagPrice == "NULL" || MYCurrentPrice == "NULL" || THTagPrice == "NULL" || THCurrentPrice == "NULL" || SGCurrentPrice == "NULL" || IDCurrentPrice == "NULL")
                    {
                        continue;
                    }

                    try
                    {
                        UMLazadaProductBll.Instance.InsertLazadaSellerSkuPrice20171212(eightSku, elevenSku, elevenFakeSku, MYTagPrice, MYCurrentPrice, THTagPrice, THCurrentPrice, SGTagPrice, SGCurrentPrice,IDTagPrice,IDCurrentPrice);
                    }
                    catch(Exception e)
                    {
                        // A failed insert is logged with the row's three SKUs, and the loop moves
                        // on to the next row.
                        Console.WriteLine(eightSku + "   " + elevenSku + "   " + elevenFakeSku+" 插入出错");
                    }
                }
            }
        }
    }
}
