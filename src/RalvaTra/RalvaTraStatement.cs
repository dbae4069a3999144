/*
 * Imports monthly consignment statement workbooks. Each entry point reads the 寄售对帐单 sheet of a
 * workbook, derives or receives a batch ID, and passes the table to
 * UMStatementBLL.ImportRalvatraInvoDt. A workbook is marked as handled by putting "(已完成)" in front
 * of its name, and names that already start with it are skipped. GetList scans a folder, while the
 * ImportStatement overloads take one named file and return the imported count.
 */
using System;
using System.Linq;
using Tiger.Common;

namespace UnionMallSync.RalvaTra
{
    using System.Data;
    using System.IO;
    using System.Net.NetworkInformation;

    using Microsoft.Office.Interop.Excel;

    using TopSdk.Request;

    using UnionMallBll;

    /// <summary>
    /// 【耀点结算】
    /// </summary>
    public class RalvaTraStatement : Handler, ISyncStatement
    {
        #region ISyncStatement 成员

        /// <summary>
        /// An empty path makes Download fall back to the default statement folder.
        /// </summary>
        public void GetList()
        {
            this.Download(string.Empty);
        }

        /// <summary>
            /// 每月下载菜单
            /// </summary>
            /// <returns></returns>
        public int ImportStatement(string fileName, string statementType)
        {
            return this.Download(fileName, statementType);
        }

        /// <summary>
        /// 每月下载菜单
        /// </summary>
        /// <returns></returns>
        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            return this.Download(fileName, statementType, batchID);
        }

        #endregion

        /// <summary>
        /// 每月下载菜单
        /// </summary>
        /// <returns></returns>
        private void Download(string path)
        {
            // Processes at most one unmarked entry per call: fileCount becomes 1 after the first
            // file, and the next iteration returns. The batch ID is the file name, extension
            // included, with "结算清单" removed, e.g. "A结算清单.xls" gives "A.xls". The file is marked
            // whatever count the import reports.
            if (string.IsNullOrEmpty(path))
                path = @"D:\UnionMall\RalvaTraStatement\";

            this.Log("耀点每月明细表读取开始:");

            string[] FileDirector = Directory.GetFileSystemEntries(path);
            int fileCount = 0;

            foreach (string file in FileDirector)
            {
                if (fileCount > 0)
                    return;

                string fileName = Path.GetFileName(file);
                if (fileName.StartsWith("(已完成)"))
                {
                    continue;
                }

                string sql = "SELECT * FROM [寄售对帐单$]";

                DataSet ds = Tools.Instance.ImportFromExcel(file, sql);
               
                string batchID = fileName.Replace("结算清单", "");
                UMStatementBLL.Instance.ImportRalvatraInvoDt(ds.Tables[0], batchID);

                File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + fileName);
                fileCount++;
            }
        }


        /// <summary>
        /// 返回值 ，大于0 表明添加够了。
        /// 已经添加的会被限制
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="statementType"></param>
        /// <returns></returns>
        private int Download(string fileName, string statementType)
        {
            // Returns the count reported by ImportRalvatraInvoDt, or 0 for a file that is already
            // marked. The batch ID is built from the file name in the same way as in the folder
            // scan.
            int count = 0;
            string fn = Path.GetFileName(fileName);
            if (fn.StartsWith("(已完成)"))
            {
                count = 0;
                return count;
            }

            this.Log("耀点每月明细表读取开始:");

         
            string sql = "SELECT * FROM [寄售对帐单$]";
            DataSet ds = Tools.Instance.ImportFromExcel(fileName, sql);

            string batchID = fn.Replace("结算清单", "");
          
            count= UMStatementBLL.Instance.ImportRalvatraInvoDt(ds.Tables[0], batchID);
            // A file whose import reports zero keeps its name, so it can be imported again later.
            if (count > 0) // 表明是添加的
            {
                File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + fn);
            }
            return count;
        }

        

        /// <summary>
        /// Same as the two-argument form, except that the caller supplies the batch ID instead of
        /// it being derived from the file name.
        /// </summary>
        private int Download(string fileName, string statementType, string batchID)
        {
            int count = 0;
            string fn = Path.GetFileName(fileName);
            if (fn.StartsWith("(已完成)"))
            {
                count = 0;
                return count;
            }

            this.Log("耀点每月明细表读取开始:");

          
            string sql = "SELECT * FROM [寄售对帐单$]";
            DataSet ds = Tools.Instance.ImportFromExcel(fileName, sql);

            count = UMStatementBLL.Instance.ImportRalvatraInvoDt(ds.Tables[0], batchID);

            if (count > 0) // 表明是添加的
            {
                // When the file name already contains the batch ID, only the marker is added in
                // front; otherwise the batch ID and an underscore are added too, e.g. batch B7 and
                // "data.xls" give "(已完成)B7_data.xls".
                if (fn.Contains(batchID))
                    File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + fn);
                else
                    File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + batchID + "_" + fn);
            }
            return count;
        }
    }
}
