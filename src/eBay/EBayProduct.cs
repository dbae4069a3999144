/*
 * Writes eBay product spreadsheets through Excel interop. UploadProduct without arguments loads a
 * three-table dataset and splits each table by its mkt column into AU, US, UK and DE sets, writing
 * one timestamped .xls per market with DataToExcel. UploadProduct with a style list builds one
 * EBayItem per valid style ID through GetItems, with up to three attempts each, fills them into
 * the DtInit column layout, and writes a single file with the "eBay" suffix. GetItems also stores
 * a stock quantity of 5 for each sku it lists, so generating the file changes saved inventory.
 * DataToExcel writes only the first table of the set it receives.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using UnionMallBll;
using Ixdenex.Common;
using System.Reflection;

namespace UnionMallSync.eBay
{
    public class EBayProduct : Handler, ISyncProduct
    {

        public string GetHtml(string styleID)
        {

            throw new NotImplementedException();
        }
        public void DownloadSku(string type)
        {

        }

        #region ISyncProduct 成员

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

        public void UpdatePrice()
        {
            throw new NotImplementedException();
        }

        public void UpdatePrice(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateOnhand()
        {
            throw new NotImplementedException();
        }

        public void UpdateOnhand(string styleID)
        {
            throw new NotImplementedException();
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
            GetUpdateProduct();
        }

        public void UploadProduct(string styleID)
        {
            GetUpdateProduct(styleID);
        }

        public void DownloadSku()
        {
            throw new NotImplementedException();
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
        #endregion

        private void GetUpdateProduct()
        {

            DataSet dsAll = UMProductBLL.Instance.GetEBayUpdateStockAndUploadAndDownStyle();

            //澳大利亚

            DataRow[] rows = null;
            // Clone copies only the schema, giving empty tables with the same columns to collect
            // one market's rows.
            DataTable ds_AUUploadStyle = dsAll.Tables[0].Clone();
            DataTable ds_AUUploadImage = dsAll.Tables[1].Clone();
            DataTable ds_AUUpdateStock = dsAll.Tables[2].Clone();

            // Rows whose mkt is not one of the four codes handled here are not written to any
            // file.
            rows = dsAll.Tables[0].Select("mkt='AU'");
            for (int i = 0; i < rows.Length; i++)
            {
                // Values are copied through ItemArray because a DataRow already belongs to its
                // source table and cannot be added to another.
                ds_AUUploadStyle.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[1].Select("mkt='AU'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_AUUploadImage.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[2].Select("mkt='AU'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_AUUpdateStock.Rows.Add(rows[i].ItemArray);
            }
            // The tables keep the source order, so the upload-style rows are Tables[0], which is
            // the one DataToExcel writes.
            DataSet ds_AU = new DataSet();
            ds_AU.Tables.Add(ds_AUUploadStyle);
            ds_AU.Tables.Add(ds_AUUploadImage);
            ds_AU.Tables.Add(ds_AUUpdateStock);
            // A market with no rows still gets a file, containing only the header row.
            DataToExcel(ds_AU, "AU");

            //美国

            DataTable ds_USUploadStyle = dsAll.Tables[0].Clone();
            DataTable ds_USUploadImage = dsAll.Tables[1].Clone();
            DataTable ds_USUpdateStock = dsAll.Tables[2].Clone();

            rows = dsAll.Tables[0].Select("mkt='US'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_USUploadStyle.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[1].Select("mkt='US'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_USUploadImage.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[2].Select("mkt='US'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_USUpdateStock.Rows.Add(rows[i].ItemArray);
            }

            DataSet ds_US = new DataSet();
            ds_US.Tables.Add(ds_USUploadStyle);
            ds_US.Tables.Add(ds_USUploadImage);
            ds_US.Tables.Add(ds_USUpdateStock);
            DataToExcel(ds_US, "US");

            //英国

            DataTable ds_UKUploadStyle = dsAll.Tables[0].Clone();
            DataTable ds_UKUploadImage = dsAll.Tables[1].Clone();
            DataTable ds_UKUpdateStock = dsAll.Tables[2].Clone();

            rows = dsAll.Tables[0].Select("mkt='UK'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_UKUploadStyle.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[1].Select("mkt='UK'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_UKUploadImage.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[2].Select("mkt='UK'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_UKUpdateStock.Rows.Add(rows[i].ItemArray);
            }
            DataSet ds_UK = new DataSet();
            ds_UK.Tables.Add(ds_UKUploadStyle);
            ds_UK.Tables.Add(ds_UKUploadImage);
            ds_UK.Tables.Add(ds_UKUpdateStock);
            DataToExcel(ds_UK, "UK");

            //德国

            DataTable ds_DEUploadStyle = dsAll.Tables[0].Clone();
            DataTable ds_DEUploadImage = dsAll.Tables[1].Clone();
            DataTable ds_DEUpdateStock = dsAll.Tables[2].Clone();

            rows = dsAll.Tables[0].Select("mkt='DE'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_DEUploadStyle.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[1].Select("mkt='DE'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_DEUploadImage.Rows.Add(rows[i].ItemArray);
            }

            rows = dsAll.Tables[2].Select("mkt='DE'");
            for (int i = 0; i < rows.Length; i++)
            {
                ds_DEUpdateStock.Rows.Add(rows[i].ItemArray);
            }
            DataSet ds_DE = new DataSet();
            ds_DE.Tables.Add(ds_DEUploadStyle);
            ds_DE.Tables.Add(ds_DEUploadImage);
            ds_DE.Tables.Add(ds_DEUpdateStock);
            DataToExcel(ds_DE, "DE");

        }
        private void GetUpdateProduct(string styleIDList)
        {
            // Only inputs that are not blank are processed, and an output file is written only if
            // at least one row was produced.
            if (!string.IsNullOrEmpty(styleIDList.Trim()))
            {
                DataTable dtResult = DtInit();
                List<string> styleIDs = new List<string>();
                // Line breaks are turned into commas, so IDs may be separated by either.
                string[] styles = styleIDList.Replace("\r\n", ",").Split(new char[] { ',' });
                foreach (string styleID in styles)
                {
                    // Only entries exactly 11 characters long are used. Only successfully exported
                    // IDs go into styleIDs, so a failed ID repeated later in the list is tried
                    // again.
                    if (styleID.Length == 11 && !styleIDs.Contains(styleID))
                    {
                        bool export = false;
                        string message = string.Empty;
                        EBayItem item = new EBayItem();
                        // GetItems is tried up to three times. A failure keeps the latest
                        // exception message and retries, and the break stops the loop after the
                        // first success.
                        for (int i = 0; i < 3; i++)
                        {
                            try
                            {
                                item = GetItems(styleID);
                                export = true;
                            }
                            catch (Exception ex)
                            {
                                message = ex.Message;
                                continue;
                            }
                            break;

                        }
                       
                            // item is null only when GetItems found no stock rows, and then no row
                            // is added. After three failures item is still the EBayItem created
                            // before the loop, so a failure row is written.
                            if (item != null)
                            {
                                DataRow dr = dtResult.NewRow();
                                if (export)
                                {
                                    dr["Title"] = item.Title;
                                    // The leading apostrophe makes Excel keep the style ID as
                                    // text.
                                    dr["Style"] = "'" + item.Style;
                                    dr["Ori"] = item.Ori;
                                    dr["Cur"] = item.Cur;
                                    dr["Fabric"] = item.Fabric;
                                    dr["Weave"] = item.Weave;
                                    dr["Desc"] = item.Desc;
                                    dr["Colr"] = item.Colr;
                                    dr["ColrDesc"] = item.ColrDesc;
                                    dr["Size"] = item.Size;
                                    dr["SizeName"] = item.SizeName;
                                    dr["Qty"] = item.Qty;
                                    styleIDs.Add(styleID);
                                }
                                else
                                {
                                    // A failure row carries only the style ID and the last
                                    // exception message in Title, and every other column is empty.
                                    dr["Title"] = styleID + "导出失败：" + message;
                                }
                                dtResult.Rows.Add(dr);
                            }
                        
                    }
                }
                if (dtResult.Rows.Count > 0)
                {
                    DataSet ds = new DataSet();//将dtResult放入ds，然后ds传入DataToExcel  
                    ds.Tables.Add(dtResult);
                    GC.Collect();
                    // The data is written as one file with the "eBay" suffix in place of a market
                    // code.
                    DataToExcel(ds, "eBay");//调用DataToExcel  
                    GC.Collect();

                }

            }

        }

        /// <summary>
        /// 获取eBay产品
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private EBayItem GetItems(string styleID)
        {
            // Returns null when the stock list is empty. Otherwise it returns one item whose
            // colour, size and quantity columns are packed strings built in the loop below.
            List<UmSkun> skuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, EBaySetting.UNION_MALL_ID, 10);
            if (skuns.Count > 0)
            {
                string titleHead = UMProductBLL.Instance.GetStyleTitleHeadEN(styleID);
                string styleName = UMProductBLL.Instance.GetStyleName(styleID, EBaySetting.UNION_MALL_LANGRAGE);
                // The original price is always taken from the AU market, and the current price is
                // set equal to it.
                string ori = UMProductBLL.Instance.GetstyleOriPrice(EBaySetting.UNION_MALL_ID, styleID, "AU").ToString("f2");
                string cur = ori;

                string Fabric = "";
                string Weave = "";
                // The single-space start gives the first Left call a character to drop. For
                // colours C1 (sizes S, M) and C2 (size S), Size goes " " → "|S,M," → "|S,M|S,",
                // then becomes "S,M|S" after the Right and Left calls. Colr ends as " C1|C2",
                // keeping its leading space.
                string Colr = " ";
                string ColrDesc = " ";
                string Size = " ";
                string SizeName = " ";
                string Qty = " ";

                ProductHtmlDesc desc = new ProductHtmlDesc(EBaySetting.UNION_MALL_LANGRAGE, styleID, string.Empty, string.Empty);
                DataTable dtDesc = desc.StyleDescDtEn(styleID);
                // Description rows labelled "fabric" or "weave" are joined with trailing spaces.
                // Other labels are ignored.
                foreach (DataRow dr in dtDesc.Rows)
                {
                    string label = dr["tllval"].ToString().Trim();
                    if (!string.IsNullOrEmpty(label))
                    {
                        if (label == "fabric")
                            Fabric += dr["tlvalu"].ToString().Trim() + " ";
                        else if (label == "weave")
                            Weave += dr["tlvalu"].ToString().Trim() + " ";
                    }
                }
                string styleDesc = UMProductBLL.Instance.GetStyleDesc(styleID, EBaySetting.UNION_MALL_LANGRAGE); ;
                foreach (UmSkun item in skuns)
                {
                    string colorName = UMProductBLL.Instance.GetStyleColrByKey(EBaySetting.UNION_MALL_LANGRAGE, styleID, item.ColorID, "ES_COLORNAME");
                    string sizeName = UMProductBLL.Instance.GetStyleColrByKey(EBaySetting.UNION_MALL_LANGRAGE, styleID, item.SizeID, "ES_SIZENAME");
                    // This is a substring test on the accumulated string, so an ID that occurs
                    // inside one already added counts as seen. Sizes group correctly only if skuns
                    // arrive grouped by colour.
                    if (!Colr.Contains(item.ColorID))
                    {
                        Colr += item.ColorID + "|";
                        ColrDesc += item.ColorID + " " + colorName + "|";
                        // When a new colour starts, the previous group's trailing comma (or the
                        // starting space) is replaced by "|".
                        Size = SystemFunction.Left(Size, Size.Length - 1) + "|";
                        SizeName = SystemFunction.Left(SizeName, SizeName.Length - 1) + "|";
                        Qty = SystemFunction.Left(Qty, Qty.Length - 1) + "|";
                    }
                    Size += item.SizeID + ",";
                    SizeName += sizeName + ",";
                    Qty += 5 + ",";
                    // Every listed sku is saved with a stock quantity of 5, matching the 5 written
                    // into Qty.
                    UMProductBLL.Instance.SaveItemInvy(EBaySetting.UNION_MALL_ID, item.SkunID, 5);
                }
                // Removes the leading "|" that the first colour placed in Size, SizeName and Qty.
                Size = SystemFunction.Right(Size, Size.Length - 1);
                SizeName = SystemFunction.Right(SizeName, SizeName.Length - 1);
                Qty = SystemFunction.Right(Qty, Qty.Length - 1);
                EBayItem ebaItem = new EBayItem();
                ebaItem.Title = titleHead + " " + styleName;
                ebaItem.Style = styleID;
                ebaItem.Ori = ori;
                ebaItem.Cur = cur;
                ebaItem.Fabric = Fabric;
                ebaItem.Weave = Weave;
                ebaItem.Desc = styleDesc;
                // Left with Length − 1 drops the trailing "|" or "," from each packed string.
                ebaItem.Colr = SystemFunction.Left(Colr, Colr.Length - 1);
                ebaItem.ColrDesc = SystemFunction.Left(ColrDesc, ColrDesc.Length - 1);
                ebaItem.Size = SystemFunction.Left(Size, Size.Length - 1);
                ebaItem.SizeName = SystemFunction.Left(SizeName, SizeName.Length - 1);
                ebaItem.Qty = SystemFunction.Left(Qty, Qty.Length - 1);
                return ebaItem;
            }
            return null;
        }
        /// <summary>
        /// Writes ds.Tables[0] to a new .xls file named with a second-level timestamp and the given
        /// market code. Other tables in ds are ignored.
        /// </summary>
        private void DataToExcel(DataSet ds, string makt)
        {

            // The folder comes from the "EBayItem" app setting and is created if it is missing.
            string filePath = SystemFunction.GetAppStringsConfigByID("EBayItem");
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }
            string fileName = string.Format("{0}_{1}.xls", DateTime.Now.ToString("yyyyMMddHHmmss"), makt);
            string Destination = System.IO.Path.Combine(filePath, fileName);

            Microsoft.Office.Interop.Excel.Application excelApp = null;
            Microsoft.Office.Interop.Excel.Workbook excelDoc = null;
            Microsoft.Office.Interop.Excel.Worksheet excelSheet = null;
            // This starts a hidden Excel instance through COM and adds a new workbook, whose
            // active sheet is filled.
            excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            excelDoc = excelApp.Workbooks.Add(Missing.Value);   //创建Excel文档
            excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelDoc.ActiveSheet;//创建Excel工作表
            excelApp.Visible = false;

            for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
            {
                // Excel cells are 1-based. Row 1 holds the column names.
                excelApp.Cells[1, i + 1] = ds.Tables[0].Columns[i].ColumnName.ToString();
            }

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    // Data starts at row 2 and every value is written as its ToString text.
                    excelApp.Cells[i + 2, j + 1] = ds.Tables[0].Rows[i][j].ToString();
                }
            }

            excelSheet.SaveAs(Destination,
                Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                Missing.Value, Missing.Value, Missing.Value);
            excelDoc.Save();
            // The workbook and application are closed after saving, so the Excel process is asked
            // to exit.
            if (excelDoc != null) excelDoc.Close(null, null, null);
            if (excelApp.Workbooks != null) excelApp.Workbooks.Close();
            if (excelApp != null) excelApp.Quit();
            excelSheet = null;
            excelDoc = null;
            excelApp = null;


        }

        /// <summary>
        /// 文件内容初始化
        /// </summary>
        /// <returns></returns>
        public DataTable DtInit()
        {
            DataTable dtXs = new DataTable();
            DataColumn[] dcArray = new DataColumn[] { 
            new DataColumn("Title", typeof(string)),
            new DataColumn("Style", typeof(string)),
            new DataColumn("Ori", typeof(string)),
            new DataColumn("Cur", typeof(string)),
            new DataColumn("Fabric", typeof(string)),
            new DataColumn("Weave", typeof(string)),
            new DataColumn("Desc", typeof(string)),
            new DataColumn("Colr", typeof(string)),
            new DataColumn("ColrDesc", typeof(string)),
            new DataColumn("Size", typeof(string)),
            new DataColumn("SizeName", typeof(string)),
            new DataColumn("Qty",typeof(string))
            };
            dtXs.Columns.AddRange(dcArray);
            return dtXs;

        }

    }
    /// <summary>
    /// Holds one style's export row. Each field is copied into the DtInit column of the same name.
    /// </summary>
    public class EBayItem
    {
        public string Title;
        public string Style;
        public string Ori;
        public string Cur;
        public string Fabric;
        public string Weave;
        public string Desc;
        public string Colr;
        public string ColrDesc;
        public string Size;
        public string SizeName;
        public string Qty;
    }
}
