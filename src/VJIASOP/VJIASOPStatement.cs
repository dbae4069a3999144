/*
 * Imports monthly VJIA reconciliation detail workbooks. Each file's 明细表 sheet is read into a
 * DataSet, passed to UMStatementBLL.ImportVJInvoDt, and then the file is renamed with a (已完成)
 * prefix. Every entry point skips names that already carry that prefix, so a file is imported
 * once. GetList scans the configured directory, while ImportStatement handles one given file and
 * returns the import call's result.
 */
using System;
using System.Data;
using System.IO;
using UnionMallBll;
namespace UnionMallSync.VJIASOP
{
    /// <summary>
    /// VJIA对账
    /// </summary>
    public class VJIASOPStatement : Handler, ISyncStatement
    {
        public void GetList()
        {
            Download(string.Empty);
        }

        public int ImportStatement(string fileName, string statementType)
        {
            return Download(fileName,statementType);
        }

        /// <summary>
        /// 读取目录下的对账明细文件
        /// </summary>
        private void Download(string path)
        {
            string s = string.Empty;
            // An empty path falls back to the VjiaStatement setting; GetList always passes empty,
            // so it always reads that directory.
            if(string.IsNullOrEmpty(path))
            path = Properties.Settings.Default.VjiaStatement;
            Log("VJIA每月明细表读取开始:");
            string[] strdirs = Directory.GetFileSystemEntries(path);
            int i = 0;
            // GetFileSystemEntries lists subdirectories as well as files. The counter stops the
            // loop once one entry has been imported, so each call handles at most one file.
            foreach (string item in strdirs)//读取目录下文件
            {
                if (i > 0) return;
                if (Path.GetFileName(item).StartsWith("(已完成)"))
                {
                    continue;
                }
                    string sql = "SELECT * FROM [明细表$]";

                    DataSet ds = Tools.Instance.ImportFromExcel(item, sql);
                    string sku = Path.GetFileName(item);
                    // The key passed here is the full file name including its extension, unlike
                    // the single-file overload below.
                    UMStatementBLL.Instance.ImportVJInvoDt(ds.Tables[0], sku);
                    // Renaming only after the import leaves a failed file unmarked, so the next
                    // run retries it. File.Move throws if the prefixed name already exists.
                    File.Move(item, Path.GetDirectoryName(item)+"\\(已完成)" + Path.GetFileName(item));
                i++;
            }

            
        }
        private int  Download(string fileName, string statementType)
        {
            int i = 0;
            if (Path.GetFileName(fileName).StartsWith("(已完成)"))
            {
                return 0;
            }
            Log("VJIA每月明细表读取开始:");
                    string sql = "SELECT * FROM [明细表$]";

                    DataSet ds = Tools.Instance.ImportFromExcel(fileName, sql);
                    string sku = Path.GetFileName(fileName);
                    // Keeps the text before the first dot, so "S100.xls" becomes "S100". A name
                    // with no dot makes IndexOf return -1, and Substring then throws.
                    sku = sku.Substring(0, sku.IndexOf("."));
                    i = UMStatementBLL.Instance.ImportVJInvoDt(ds.Tables[0], sku);
                    File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + Path.GetFileName(fileName));
            return i;


        }
        /// <summary>
        /// Works like the single-file import, but keys the rows by batchID instead of by the file
        /// name.
        /// </summary>
        private int Download(string fileName, string statementType,string batchID)
        {
            int i = 0;
            if (Path.GetFileName(fileName).StartsWith("(已完成)"))
            {
                return 0; 
            }
            Log("VJIA每月明细表读取开始:");
                    string sql = "SELECT * FROM [明细表$]";

                    DataSet ds = Tools.Instance.ImportFromExcel(fileName, sql);

                    i = UMStatementBLL.Instance.ImportVJInvoDt(ds.Tables[0], batchID);
                    File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" +  Path.GetFileName(fileName));
            return i;


        }
    }
}
