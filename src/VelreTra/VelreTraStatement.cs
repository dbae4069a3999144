/*
 * Loads statement rows from a spreadsheet into UMStatementBLL and marks the file as done by
 * renaming it. Only the batch overload of ImportStatement does any work; the other entry points
 * reach Download bodies that do nothing or return 0.
 */
using System;
using UnionMallBll;
using System.Data;
using System.IO;

namespace UnionMallSync.VelreTra
{
    public class VelreTraStatement : Handler, ISyncStatement
    {
        public void GetList()
        {
            Download(string.Empty);
        }

        public int ImportStatement(string fileName, string statementType)
        {
            return Download(fileName, statementType);
        }
        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            return Download(fileName, statementType, batchID);
        }

        private void Download(string path)
        {
        }

        private int Download(string fileName, string statementType)
        {
            int success = 0;//成功的数量 
            return success;
        }
        private int Download(string fileName, string statementType, string batchID)
        {
            //初始化数量
            int success = 0;//成功的数量 

            string strFileName = Path.GetFileName(fileName);
            // A file that already carries the completion prefix is skipped and reports 0, which
            // keeps a renamed file from being imported twice.
            if (strFileName.StartsWith("(已完成)"))
            {
                success = 0;
            }
            else
            {
                Log("OkBuy结算数据读取开始:");
                string strExcel = "SELECT * FROM [卖货列表$]"; //取得所有数据
                DataSet dsStatementList = Tools.Instance.ImportFromExcel(fileName, strExcel);
                success = UMStatementBLL.Instance.ImportVelreTraInvoDt(dsStatementList.Tables[0], batchID, "");
                strExcel = "SELECT * FROM [退货列表$]";
                dsStatementList = Tools.Instance.ImportFromExcel(fileName, strExcel);
                // Counts from the sales and returns sheets are summed; for example, 3 + 2 gives 5,
                // and any total above 0 triggers the rename.
                success = UMStatementBLL.Instance.ImportVelreTraInvoDt(dsStatementList.Tables[0], batchID, "") + success;
                if (success > 0)
                {
                    // The rename stays in the same folder and only adds the prefix. If both sheets
                    // imported nothing, the file keeps its name and can be picked up again.
                    System.IO.File.Move(fileName, System.IO.Path.GetDirectoryName(fileName) + "\\(已完成)" + strFileName);

                }
            }
            return success;
        }


    }
}
