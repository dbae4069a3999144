/*
 * Imports YouLe settlement spreadsheets into the statement store. GetList scans a folder, by
 * default the YouLeStatement setting, while each ImportStatement overload imports one file. Every
 * path reads the sheet 订单明细 through Tools.ImportFromExcel and passes its first table to
 * ImportYouLeInvoDt with a batch ID. A file whose import reports more than zero rows is renamed
 * with a (已完成) prefix, and names that already carry that prefix are skipped, so each file is
 * imported only once.
 */
#region
using System;
using System.Data;
using System.IO;
using System.Data.OleDb;
using Microsoft.Office.Interop.Excel;
using UnionMallBll;
#endregion

namespace UnionMallSync.YouLe
{
    public class YouLeStatement : Handler, ISyncStatement
    {

        //获取结算数据下载
        public void GetList()
        {
            Download(string.Empty);
        }

        //获取结算数据的导入
        //对应结算数据下载
        public int ImportStatement(string fileName, string statementType)
        {
            // Takes the batch ID from the file name. Unlike the folder scan, exceptions from
            // reading or importing reach the caller.
            return Download(fileName, statementType);
        }

        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            // Uses the given batch ID instead of one taken from the file name.
            return Download(fileName, statementType, batchID);
        }

        private void Download(string path)
        {
            //邮乐结算数据目录从配置文件中获取(读取之后将该文件名加上(已完成)的标识)
            if (string.IsNullOrEmpty(path))
                path = Properties.Settings.Default.YouLeStatement;

            Log("YouLe结算数据读取开始:");

            // Takes every file in the folder; a file the Excel import cannot read is logged and
            // skipped so the remaining files are still imported.
            string[] files = Directory.GetFiles(path);
            foreach (var name in files)
            {
                var onlyName = Path.GetFileName(name);
                if (onlyName.StartsWith("(已完成)"))
                    continue;

                // The batch ID is the file name, extension included, with 结算清单 removed, so
                // "结算清单A01.xls" gives "A01.xls".
                var batchId = onlyName.Replace("结算清单", "");
                //读取文件内容
                string strsql = "SELECT * FROM [订单明细$]";
                try
                {
                    // An import count of zero leaves the name unchanged, so the file is tried
                    // again on the next scan.
                    DataSet ds = Tools.Instance.ImportFromExcel(name, strsql);
                    //插入到对应的批次中
                    var update = UMStatementBLL.Instance.ImportYouLeInvoDt(ds.Tables[0], batchId);
                    //如果成功,则将文档名称加上(已完成)的标识
                    if (update > 0)
                        File.Move(name, Path.GetDirectoryName(name) + "\\(已完成)" + onlyName);
                }
                catch (Exception ex)
                {
                    Log("YouLe结算数据读取失败:" + name + " " + ex.Message, "F");
                }
            }
        }

        /// <summary>
        /// 根据文件路径导入结算数据[file须为绝对路径,批次号根据文件名截取获得]
        /// </summary>
        /// <param name="file"></param>
        /// <param name="statementType"></param>
        private int Download(string @file, string statementType)
        {
            int update = 0;
            var onlyName = Path.GetFileName(@file);
            // A file already marked done returns 0 without being read.
            if (onlyName.StartsWith("(已完成)"))
            {
                update = 0;
            }
            else
            {
                Log("YouLe结算数据读取开始:");
                var batchId = onlyName.Replace("结算清单", "");
                //读取文件内容
                string strsql = "SELECT * FROM [订单明细$]";
                // No exception is caught here, so a file that cannot be read fails the call and
                // keeps its name.
                DataSet ds = Tools.Instance.ImportFromExcel(@file, strsql);
                //插入到对应的批次中
                update = UMStatementBLL.Instance.ImportYouLeInvoDt(ds.Tables[0], batchId);
                //如果成功,则将文档名称加上(已完成)的标识
                if (update > 0)
                    File.Move(@file, Path.GetDirectoryName(@file) + "\\(已完成)" + onlyName);
            }
            // Returns the row count from ImportYouLeInvoDt, or 0 for a file already marked done.
            return update;
        }

        /// <summary>
        /// 根据文件路径导入结算数据[file须为绝对路径,batchID为批次号]
        /// </summary>
        /// <param name="file"></param>
        /// <param name="statementType"></param>
        private int Download(string @file, string statementType, string batchID)
        {
            int update = 0;
            var onlyName = Path.GetFileName(@file);
            if (onlyName.StartsWith("(已完成)"))
            {
                update = 0;
            }
            else
            {
                // Here the caller supplies the batch ID, and it also goes into the new name. Batch
                // B7 and file "A01.xls" give "(已完成)B7_A01.xls".
                Log("YouLe结算数据读取开始:");
                //读取文件内容
                string strsql = "SELECT * FROM [订单明细$]";
                DataSet ds = Tools.Instance.ImportFromExcel(@file, strsql);
                //插入到对应的批次中
                update = UMStatementBLL.Instance.ImportYouLeInvoDt(ds.Tables[0], batchID);
                //如果成功,则将文档名称加上(已完成)的标识
                if (update > 0)
                    File.Move(@file, Path.GetDirectoryName(@file) + "\\(已完成)" + batchID + "_" + onlyName);
            }
            return update;
        }
    }
}
