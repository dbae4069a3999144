/*
 * Imports order reference rows from Excel workbooks in the subfolders of a shared directory.
 * getRalvatraAR walks each subfolder and reads the 'SCM单管理' sheet of every .xls file that is not
 * yet marked done. For each row it hands the order number, shipment number, purchase-order number,
 * logistics company, cash-on-delivery amount and remark to
 * UMStatementBLL.ImportRalvatra100Reference. It then renames the file with a '(已完成)' suffix so
 * that later runs skip it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Web.Script.Serialization;

using Tiger.Web;
using UnionMallSync;
using UnionMallEntity;
using UnionMallBll;

namespace UnionMallSync.RalvaTra
{
    public class RalvaTraAR
    {
        private string path = @"\\mailhost.example\RalvaTraOrder";

        private void getRalvatraAR()
        {
            List<string> lstValidFile = new List<string>();
            // Only the direct subfolders of path are scanned, and GetFiles reads only each
            // subfolder's own files, so files placed directly in path are never read.
            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                string[] files = Directory.GetFiles(dir);
                // The test is on the name only and uses Contains, so '.xlsx' names pass as well,
                // while names already carrying the completed marker are left out.
                string[] validFiles = files.Where(p => Path.GetFileName(p).Contains(".xls") && !Path.GetFileName(p).Contains("(已完成)")).ToArray();
                foreach (string url in validFiles)
                {
                    bool exception = false;
                    string excelSql = "SELECT * FROM [SCM单管理$]";
                    DataSet ds = null;
                    // Any failure to open or query the workbook skips it without renaming, so it
                    // is tried again on the next run.
                    try
                    {
                        ds = Tools.Instance.ImportFromExcel(url, excelSql);
                    }
                    catch (Exception)
                    {
                        exception = true;
                    }
                    if (!exception)
                    {
                        // A sheet with no rows is not renamed either and stays in the scan set.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                string OnlineOrderid = dr["订单编号"].ToString().Trim();

                                string giono = dr["出货单编号"].ToString().Trim();

                                string orderID = dr["采购单编号"].ToString().Trim();

                                //三个编号都为空则跳过
                                if (string.IsNullOrEmpty(OnlineOrderid) && string.IsNullOrEmpty(giono) && string.IsNullOrEmpty(orderID)) continue;

                                string company = dr["物流公司"].ToString().Trim();
                                string codText = dr["代收款"].ToString().Trim();
                                // An empty cell counts as 0, and any other text goes through
                                // decimal.Parse, which throws on text that is not numeric.
                                decimal cod = string.IsNullOrEmpty(codText) ? 0 : decimal.Parse(codText);
                                string remark = dr["备注"].ToString().Trim();

                                UMStatementBLL.Instance.ImportRalvatra100Reference(OnlineOrderid, giono, orderID, company, cod, remark);
                            }

                            //修改文件名
                            string newName = url.Substring(0, url.IndexOf(".xls")) + "(已完成).xls";
                            File.Move(url, newName);
                        }
                    }
                }
            }
        }
    }
}
