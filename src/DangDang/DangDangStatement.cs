/*
 * Loads Dangdang settlement spreadsheets into database tables through UMStatementBLL. GetList
 * scans a folder, while the two ImportStatement overloads each take one file. Every path picks a
 * worksheet query and a target table (COD, online or return), reads the sheet with
 * Tools.Instance.ImportFromExcel, and passes its first table plus a batch id to
 * ImportDangDangInvoDt. When that call reports a positive count, the file is renamed in place with
 * a "(已完成)" prefix; every path checks for that prefix first, so a finished file is not imported
 * twice. A result of zero or less leaves the file untouched.
 */
using System;
using UnionMallBll;
using System.IO;
using UnionMallSync.Properties;
using System.Data;

namespace UnionMallSync.DangDang
{
    public class DangdangStatement : Handler, ISyncStatement
    {
        public void GetList()
        {
            // An empty path makes the scan fall back to the configured statement folder.
            this.Download(string.Empty);
        }

        public int ImportStatement(string fileName, string statementType)
        {
            // The table is chosen from marker text in the path, and the batch id is the first
            // eight characters of the file name.
            return this.Download(fileName, statementType);
        }

        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            // Here the caller supplies both the statement type and the batch id, so the file name
            // need not follow the naming pattern.
            return this.Download(fileName, statementType, batchID);
        }

        private void Download(string path)
        {
            if (string.IsNullOrEmpty(path))
                path = Settings.Default.DangDangStatement;


            this.Log("DangDang结算数据读取开始:");
            // Top-level files and subfolder names are both listed, and each goes through the same
            // name checks.
            string[] files = Directory.GetFileSystemEntries(path);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                // Files renamed after a successful import carry this prefix and are passed over.
                if (fileName.StartsWith("(已完成)"))
                {
                    continue;
                }
                // The batch id is the first eight characters of the file name; a name shorter than
                // eight cannot be a statement file and is skipped.
                if (fileName.Length < 8)
                {
                    continue;
                }
                string batchID = fileName.Substring(0, 8);

                string sqlWorksheet = string.Empty;
                string tableName = string.Empty;

                // Markers are tested in this order with case-sensitive Contains; for example,
                // ABCD1234dangdang_online.xls gives batch ABCD1234, the Worksheet sheet and table
                // dangdangInvoiceOnline.
                if (fileName.Contains("dangdang_COD"))
                {
                    sqlWorksheet = "SELECT * FROM [Worksheet$]";
                    tableName = "dangdangInvoiceCOD";
                }
                else if (fileName.Contains("dangdang_online"))
                {
                    sqlWorksheet = "SELECT * FROM [Worksheet$]";
                    tableName = "dangdangInvoiceOnline";
                }
                else if (fileName.Contains("dangdang-"))
                {
                    sqlWorksheet = "SELECT * FROM [Sheet1$]";
                    tableName = "dangdangReturn";
                }
                else
                {
                    // Names with no known marker are left untouched.
                    continue;
                }

                // Only the first table of the returned DataSet is passed on.
                DataSet ds = Tools.Instance.ImportFromExcel(file, sqlWorksheet);
                int k = UMStatementBLL.Instance.ImportDangDangInvoDt(ds.Tables[0], batchID, tableName);

                // A count of zero or less keeps the file in place, so the next scan tries it
                // again.
                if (k > 0)
                {
                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + fileName);
                }
            }
        }
        private int Download(string file, string statementType)
        {
            int succ = 0;
            string fileName = Path.GetFileName(file);
            if (fileName.StartsWith("(已完成)"))
            {
                succ = 0;
            }
            else
            {

                this.Log("DangDang结算数据读取开始:");

                // A name shorter than eight characters makes Substring throw
                // ArgumentOutOfRangeException to the caller.
                string batchID = fileName.Substring(0, 8);

                string sqlWorksheet = string.Empty;
                string tableName = string.Empty;
                // Matching here runs on the full path, not the bare name, so a marker in a folder
                // name also counts.
                if (file.Contains("dangdang_COD"))
                {
                    sqlWorksheet = "SELECT * FROM [Worksheet$]";
                    tableName = "dangdangInvoiceCOD";
                }
                else if (file.Contains("dangdang_online"))
                {
                    sqlWorksheet = "SELECT * FROM [Worksheet$]";
                    tableName = "dangdangInvoiceOnline";
                }
                else if (file.Contains("dangdang-"))
                {
                    sqlWorksheet = "SELECT * FROM [Sheet1$]";
                    tableName = "dangdangReturn";
                }
                else
                    return succ;

                DataSet ds = Tools.Instance.ImportFromExcel(file, sqlWorksheet);
                succ = UMStatementBLL.Instance.ImportDangDangInvoDt(ds.Tables[0], batchID, tableName);

                if (succ > 0)
                {
                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + fileName);
                }
            }
            return succ;
        }


        private int Download(string file, string statementType, string batchID)
        {
            int succ = 0;
            string fileName = Path.GetFileName(file);
            if (fileName.StartsWith("(已完成)"))
            {
                succ = 0;
            }
            else
            {

                this.Log("DangDang结算数据读取开始:");


                string sqlWorksheet = string.Empty;
                string tableName = string.Empty;
                // The type selects the sheet and table, and statementType is then reused to hold
                // the marker text for the completed file name.
                if (statementType == "COD")
                {
                    sqlWorksheet = "SELECT * FROM [Worksheet$]";
                    tableName = "dangdangInvoiceCOD";
                    statementType = "dangdang_COD_";
                }
                else if (statementType == "Online")
                {
                    sqlWorksheet = "SELECT * FROM [Worksheet$]";
                    tableName = "dangdangInvoiceOnline";
                    statementType = "dangdang_online_";
                }
                else if (statementType == "Return")
                {
                    sqlWorksheet = "SELECT * FROM [Sheet1$]";
                    tableName = "dangdangReturn";
                    statementType = "dangdang-退款";
                }
                else
                    return succ;

                DataSet ds = Tools.Instance.ImportFromExcel(file, sqlWorksheet);
                succ = UMStatementBLL.Instance.ImportDangDangInvoDt(ds.Tables[0], batchID, tableName);

                if (succ > 0)
                {
                    // Marker and batch id are added only when missing, so the finished name keeps
                    // the shape the scan reads: report.xls with type COD and batch B0000001
                    // becomes (已完成)B0000001dangdang_COD_report.xls.
                    if (!fileName.Contains(statementType))
                        fileName = statementType + fileName;
                    if (!fileName.Contains(batchID))
                        fileName = batchID + fileName;
                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + fileName);
                }
            }
            return succ;
        }

    }
}
