/*
 * Imports monthly statement spreadsheets. Each path reads the sheet named 明细表 through
 * Tools.Instance.ImportFromExcel and hands its first table, with a batch name, to
 * UMStatementBLL.Instance.ImportVJInvoDt. It then moves the file in place with a (已完成) prefix.
 * Names already carrying that prefix are skipped, so the rename is what stops a file from being
 * imported twice. GetList scans a folder, while ImportStatement handles one named file and returns
 * the import's int result.
 */
using System;
using System.IO;
using UnionMallBll;
using UnionMallSync.Properties;
using System.Data;

namespace UnionMallSync.VJIA
{
    public class VJIAStatement : Handler, ISyncStatement
    {

        #region ISyncStatement 成员
        /// <summary>
        /// An empty path makes Download fall back to the folder in the VjiaStatement setting.
        /// </summary>
        public void GetList()
        {
            Download(string.Empty);
        }

        /// <summary>
        /// Returns 0 and leaves the file untouched when its name already starts with (已完成).
        /// </summary>
        public int ImportStatement(string fileName,string statementType)
        {
            return Download(fileName, statementType);
        }

        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            throw new NotImplementedException();
        }



        #endregion
        /// <summary>
        /// The check at the top of the loop ends the method once one file has been imported, so
        /// each call imports at most one pending file. Entries with the done prefix are skipped and
        /// do not count toward that limit.
        /// </summary>
        private void Download(string path)
        {
            string statementType = string.Empty;

            if (string.IsNullOrEmpty(path))
                path= Settings.Default.VjiaStatement;

            Log("VJIA每月明细表读取开始:");
            String[] dirs = Directory.GetFileSystemEntries(path);

            int fileNum = 0;
            foreach (string file in dirs)
            {
                if (fileNum > 0)
                    return;
                if (Path.GetFileName(file).StartsWith("(已完成)"))//忽略(已完成)
                {
                    continue;
                }
                string singleSql = "SELECT * FROM [明细表$]";
                DataSet singledt = Tools.Instance.ImportFromExcel(file, singleSql);
                // Here the batch name keeps its extension, so a.xls stays a.xls; the single-file
                // path instead cuts the name at the first dot.
                string batchFile = Path.GetFileName(file);
                UMStatementBLL.Instance.ImportVJInvoDt(singledt.Tables[0], batchFile);
                // The new name is built by concatenating a backslash, so C:\in\a.xls becomes
                // C:\in\(已完成)a.xls. File.Move throws if that name already exists.
                File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));

                fileNum++;
            }
        }
        private int Download(string fileName,string statementType)
        {
            int result = 0;
            if (Path.GetFileName(fileName).StartsWith("(已完成)"))//忽略(已完成)
            {
                result = 0;
            }
            else
            {
                Log("VJIA每月明细表读取开始:");
                string singleSql = "SELECT * FROM [明细表$]";
                DataSet singledt = Tools.Instance.ImportFromExcel(fileName, singleSql);
                string batchFile = Path.GetFileName(fileName);
                // Cuts at the first dot, so a.b.xls gives a. A name with no dot makes IndexOf
                // return -1, and Substring then throws.
                batchFile = batchFile.Substring(0, batchFile.IndexOf("."));
                result=UMStatementBLL.Instance.ImportVJInvoDt(singledt.Tables[0], batchFile);
                File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + Path.GetFileName(fileName));
            }
            return result;
        }

        /// <summary>
        /// Same flow as the two-argument overload, except the import is labelled with the caller's
        /// batchID instead of a name taken from the file.
        /// </summary>
        private int Download(string fileName, string statementType, string batchID)
        {
            int result = 0;
            if (Path.GetFileName(fileName).StartsWith("(已完成)"))//忽略(已完成)
            {
                result = 0;
            }
            else
            {
                Log("VJIA每月明细表读取开始:");
                string singleSql = "SELECT * FROM [明细表$]";
                DataSet singledt = Tools.Instance.ImportFromExcel(fileName, singleSql);
                result = UMStatementBLL.Instance.ImportVJInvoDt(singledt.Tables[0], batchID);
                File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + Path.GetFileName(fileName));
            }
            return result;
        }
    }
}
