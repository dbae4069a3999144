/*
 * Imports 一号店 settlement data into UnionMallBll.UMStatementBLL in two ways. One way reads a detail
 * spreadsheet and renames it with the "(已完成)" prefix after a successful import. The other calls
 * the YHDSettleReport service for last month's settlement details, turns the status and type codes
 * into labels, and saves each row under a batch ID. Both return the number of records imported.
 */
using System;
using System.Data;
using System.IO;
using System.Data.OleDb;

namespace UnionMallSync.Yihaodian
{
    /// <summary>
    /// 取一号店结款信息
    /// </summary>
    public class YihaodianStatement : Handler, ISyncStatement
    {
        public void GetList()
        {
            Download();
        }

        public int ImportStatement(string fileName, string statementType)
        {
            return Download(fileName, statementType);
        }
        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            return Download(fileName, statementType, batchID);
        }

        private void Download()
        {
        }

        private int Download(string fileName, string statementType)
        {
            int result = 0;
            string shortFileName = Path.GetFileName(fileName);
            // Files already marked as finished return 0 and are not read again.
            if (shortFileName.StartsWith("(已完成)"))
            {
                result = 0;
            }
            else
            {
                Log("一号店明细表读取开始:");
                // The settlement date is the first six characters of the file name, so the name
                // must begin with it.
                string settleDate = shortFileName.Substring(0, 6);
                string sql = "SELECT * FROM [Sheet0$]";
                DataSet ds = Tools.Instance.ImportFromExcel(fileName, sql);
                result = UnionMallBll.UMStatementBLL.Instance.ImportYihaodianInvoDt(ds.Tables[0], settleDate, string.Empty);
                if (result > 0)
                {
                    // The file is renamed only when rows were imported, so a failed or empty
                    // import is retried on the next run.
                    File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + shortFileName);
                }
            }
            return result;
        }

        private int Download(string fileName, string statementType, string batchID)
        {
            int result = 0;
            // The filter asks for unsettled rows (isSettle 0) with orderStatus 1. Each Specified
            // flag is needed for the value to be sent.
            YHDSettleReport.settleReports variable = new YHDSettleReport.settleReports();
            variable.isSettle = 0;
            variable.isSettleSpecified = true;
            variable.orderStatus = 1;
            variable.orderStatusSpecified = true;
            YHDSettleReport.settleReportRequest request = new YHDSettleReport.settleReportRequest();
            // The range covers the whole previous month: run on 15 March, it is 1 February 00:00
            // to 28 February 23:59:59, so activity on that final day falls inside it.
            request.startDateTime = DateTime.Now.AddMonths(-1).ToString("yyyyMM01000000");
            request.endDateTime = DateTime.Now.AddDays(-DateTime.Now.Day).ToString("yyyyMMdd235959");
            request.checkCode = YihaodianSetting.CHECKCODE;
            request.settleReports = variable;
            // The settlement type is set after the filter is attached to the request, which still
            // works because request.settleReports holds a reference to this same object.
            variable.settlteType = -1;
            variable.settlteTypeSpecified = true;

            YHDSettleReport.SettleReportServiceAopImplService service = new YHDSettleReport.SettleReportServiceAopImplService();
            YHDSettleReport.settleReportResponse response = service.getSettleREportDetail(request);
            // A response with errors imports nothing and returns 0.
            if (response.errorCount == 0)
            {
                foreach (YHDSettleReport.settleReports settleInvoice in response.settleReports)
                {
                    // Only order statuses 20, 24 and 35 are imported. All other rows are skipped
                    // without being counted.
                    if (settleInvoice.orderStatus != 20 && settleInvoice.orderStatus != 24 && settleInvoice.orderStatus != 35)
                    {
                        continue;
                    }
                    string id = settleInvoice.id.ToString();
                    string orderDate = settleInvoice.orderDate.ToString().Trim();
                    string productCode = settleInvoice.productCode.ToString().Trim();
                    string productCName = settleInvoice.productCName.ToString().Trim();
                    string orderCount = settleInvoice.orderCount.ToString().Trim();
                    string orderCode = settleInvoice.orderCode.ToString().Trim();
                    string orderStatus = settleInvoice.orderStatus.ToString().Trim();
                    // Status 35 falls through to the last label, since only 20, 24 and 35 reach
                    // this point.
                    if (orderStatus == "20")
                        orderStatus = "已出库";
                    else if (orderStatus == "24")
                        orderStatus = "货物用户已收到";
                    else
                        orderStatus = "订单完成";
                    string needPayMoney = settleInvoice.needPayMoney.ToString().Trim();//订单结算金额
                    string returnMoney = settleInvoice.returnMoney.ToString().Trim();//退款金额
                    string commission = settleInvoice.commission.ToString().Trim();//佣金
                    string otherMoney = settleInvoice.otherMoney.ToString().Trim();//其它=运费-退款退运费
                    string payMoney = settleInvoice.payMoney.ToString().Trim();//支付金额
                    string unPaidMoney = settleInvoice.unPaidMoney.ToString().Trim();//未支付金额
                    string isSettle = settleInvoice.isSettle.ToString().Trim();
                    if (isSettle == "0")
                        isSettle = "未结算";
                    else
                        isSettle = "已结算";
                    string settlteType = settleInvoice.settlteType.ToString().Trim();
                    // Types 0 to 4 get their own labels. Any other value, including -1, is
                    // labelled as a total row.
                    switch (settlteType)
                    {
                        case "0":
                            settlteType = "普通结算";
                            break;   //订单产生的结算明细
                        case "1":
                            settlteType = "运费结算";
                            break;   //运费产生的结算
                        case "2":
                            settlteType = "退款结算补款";
                            break; //补款退款产生的结款
                        case "3":
                            settlteType = "罚款结算";
                            break;   //罚款结算生成的明细
                        case "4":
                            settlteType = "促销结算";
                            break;   //新比价促销产生的明细
                        default:
                            settlteType = "总计";
                            break;    //总计数据
                    }

                    // Each row is saved under the caller's batchID, and the count of saved rows is
                    // returned.
                    UnionMallBll.UMStatementBLL.Instance.ImportYihaodianInvo(batchID, id, orderDate, productCode, productCName, orderCount, orderCode, orderStatus, needPayMoney, returnMoney, commission, otherMoney, payMoney, unPaidMoney, isSettle, settlteType);
                    result++;
                }
            }
            return result;
        }
    }
}
