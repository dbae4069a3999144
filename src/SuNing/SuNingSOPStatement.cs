/*
 * Imports spreadsheet statement data for the mall and lets callers look up, close and diff import
 * batches. Batch lookup, close, diff and header import pass straight through to UMStatementBLL.
 * The three-argument ImportStatement reads the first worksheet of an Excel file through Tools and
 * hands the rows to the BLL with a batch and statement type. When rows were imported, it renames
 * the file with a completed prefix so the next run skips it.
 */
using System;
using System.Data;
using System.IO;
using UnionMallBll;
namespace UnionMallSync.SuNing
{
    /// <summary>
    /// 苏宁同步结算单Service称
    /// </summary>
    public class SuNingSOPStatement : Handler, ISyncStatement
    {
        /// <summary>
        /// 结算单列表
        /// </summary>
        public void GetList()
        {
            Download(String.Empty);
        }

        /// <summary>
        /// 获取批次
        /// </summary>
        public DataSet ShowBatchID()
        {
            return UMStatementBLL.Instance.ShowSuningBatchID();
        }

        public DataSet CloseBatchID(string batchID)
        {
            return UMStatementBLL.Instance.CloseSuningBatchID(batchID);
        }

        /// <summary>
        /// 显示差异数据
        /// </summary>
        /// <param name="batchID"></param>
        /// <returns></returns>
        public DataSet ShowDiffSales(string batchID)
        {
            return UMStatementBLL.Instance.ShowSuningDiffSales(batchID);
        }

        /// <summary>
        /// 导入磨合抬头
        /// </summary>
        public void ImportStatementHead(string batchID, string statementType, DateTime from, DateTime to)
        {
            UMStatementBLL.Instance.ImportSuningInvoDtHead(batchID, statementType, from, to);
        }


        /// <summary>
        /// 导入结算单数据
        /// </summary>
        public int ImportStatement(string fileName, string statementType)
        {
            return Download(fileName, statementType);
        }

        /// <summary>
        /// 导入结算单数据
        /// </summary>
        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            return Download(fileName, statementType, batchID);
        }



        /// <summary>
        /// 获取结算单列表
        /// </summary>
        /// <param name="path"></param>
        private void Download(string path)
        {
        }


        /// <summary>
        /// 导入结算单
        /// </summary>
        /// <param name="fileName"></param>
        private int Download(string fileName, string statementType)
        {
            int i = 0;
            return i;
        }

        /// <summary>
        /// Returns the row count the BLL reports as imported, or 0 when the file was already marked
        /// as completed.
        /// </summary>
        private int Download(string fileName, string statementType, string batchID)
        {
            int i = 0;
            //判定文件类型，如果是第2个以后的，改成查询结果，不修改
            string shortFileName = Path.GetFileName(fileName);
            // A name that already starts with the completed prefix means this file was imported
            // before, so it is skipped and 0 is returned; this keeps a rerun over the same folder
            // from importing a statement twice.
            if (shortFileName.StartsWith("(已完成)"))
            {
                i = 0;
            }
            else
            {
                Log("苏宁结算数据读取开始:");

                // The query reads the worksheet named Sheet1, so the workbook must keep that sheet
                // name for any rows to be found.
                string strSql = @"SELECT * FROM [Sheet1$]";
                DataSet dsSource = Tools.Instance.ImportFromExcel(fileName, strSql);

                // Only the first table of the result is passed on, together with the caller's
                // batch and statement type.
                i = UMStatementBLL.Instance.ImportSuningInvoDt(dsSource.Tables[0], batchID, statementType);
                // The rename happens only when at least one row went in; a file that yields 0
                // keeps its name and is read again on the next run.
                if (i > 0)
                {
                    //把读取完成的文件重命名  (已完成)<原文件名>
                    File.Move(fileName, Path.GetDirectoryName(fileName) + @"\" + "(已完成)" + shortFileName);
                }
            }
            return i;
        }



    }
}
