/*
 * Imports settlement data files into the business layer. GetList scans a folder, by default the
 * one named in application settings, while the ImportStatement overloads each handle a single
 * file; every path hands the file's data to UMStatementBLL.Import3GInvoDt. A file that yields a
 * positive count is renamed with the (已完成) prefix in its own folder. Every path skips files that
 * already carry that prefix, so a processed file is not imported twice.
 */
using System;
using System.Linq;
using UnionMallBll;
using System.IO;
using System.Data;

namespace UnionMallSync._3G
{
    public class _3GStatement : Handler, ISyncStatement
    {
        #region ISyncStatement 成员

        public  void GetList()
        {
            Download(string.Empty);
        }

        public  int ImportStatement(string fileName, string statementType)
        {
            return Download(fileName, statementType);
        }

        public int ImportStatement(string fileName, string statementType, string batchID)
        { 
            return Download(fileName, statementType,batchID);
        }

        private void Download(string path)
        {
            // GetFileSystemEntries also returns subfolder names, and opening one of those with
            // StreamReader throws.
            if (string.IsNullOrEmpty(path)) path = UnionMallSync.Properties.Settings.Default._3GStatement;
            Log("3G结算数据读取开始:");
            string[] filenames = Directory.GetFileSystemEntries(path);
            foreach (string file in filenames)
            {
                string name = Path.GetFileName(file);
                if (name.StartsWith("(已完成)"))
                {
                    continue;
                }

                // StreamReader decodes as UTF-8 unless the file starts with a byte order mark for
                // another encoding.
                StreamReader sr = new StreamReader(file);
                string content = sr.ReadToEnd();
                sr.Close();

                //结算处理
                string fileName = name;
                // The file name is passed as the second argument here, whereas the batch overload
                // passes batchID.
                int count = UMStatementBLL.Instance.Import3GInvoDt(content, fileName);
                // A count of zero leaves the file in place, so the next run tries it again.
                if (count > 0)
                {
                    // File.Move throws if a file with the prefixed name already exists.
                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + name);
                }

            }

        }

        private int Download(string file, string statementType)
        {
            int result = 0;
            string name = Path.GetFileName(file);
            if (name.StartsWith("(已完成)"))
            {
                result = 0;
            }
            else
            {
                Log("3G结算数据读取开始:");
                StreamReader sr = new StreamReader(file);
                string content = sr.ReadToEnd();
                sr.Close();

                //结算处理
                string fileName = name;
                result = UMStatementBLL.Instance.Import3GInvoDt(content, fileName);
                if (result > 0)
                {
                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + name);
                }

            }
            return result;
        }

        private int Download(string file, string statementType, string batchID)
        {
            int result = 0;
            string name = Path.GetFileName(file);
            if (name.StartsWith("(已完成)"))
            {
                result = 0;
            }
            else
            {
                // Excel workbooks are read from Sheet1 through Tools.ImportFromExcel and passed in
                // as a DataTable; other files go in as text.
                if (name.Contains(".xlsx"))
                {
                    string strCommand = @"SELECT * FROM [Sheet1$]";
                    DataSet ds = Tools.Instance.ImportFromExcel(file, strCommand);
                    result = UMStatementBLL.Instance.Import3GInvoDt(ds.Tables[0], batchID);
                }
                else
                {
                    Log("3G结算数据读取开始:");
                    StreamReader sr = new StreamReader(file);
                    string content = sr.ReadToEnd();
                    sr.Close();
                    result = UMStatementBLL.Instance.Import3GInvoDt(content, batchID);
                }
                if (result > 0)
                {
                    // The batch ID is added to the new name unless the name already contains it,
                    // so a.csv in batch B7 becomes (已完成)B7_a.csv.
                    if (name.Contains(batchID)) File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + name);
                    else File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + batchID + "_" + name);
                }
            }
            return result;
        }
        #endregion
    }
}
