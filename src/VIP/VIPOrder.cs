/*
 * Pulls VIP sales and refund data into the store's order and sales tables, then checks totals
 * across databases and mails the result. DownloadOrderByProc walks pending PO rows and turns each
 * into orders through GenOrderByAPITable and SaveOrder. It then runs postOrder and insertTiger7
 * with retries and compares four sales figures against a tolerance of 100.
 * DownloadRefundOrderByProc does the same for refund and promotion sequences through the _tiger
 * builders. The Excel paths read sheets through ConvertDT and net cumulative figures against
 * history cached in _dtoldsales by filterSkunQty. Every builder splits items into orders of at
 * most 200, with deal codes of the form 'PO seq'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Tiger.Common;
using Tiger.EShop.Entity;
using UnionMallEntity;
using Tiger.EShop.BusinessLogic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Threading;

namespace UnionMallSync.VIP
{
    /// <summary>
    /// Holds per-run state: processTime, the _dtoldsales history cache with its _date day stamp,
    /// and the lazily created controller. Two downloads running at once on the same instance would
    /// read and overwrite that shared state, so a single instance handles one run at a time.
    /// </summary>
    public class VIPOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Start time of the current file or transaction download. DownLoadOrder,
        /// DownLoadOrder_tiger and DownLoadPromoOrder_tiger stamp it before any order is built or
        /// saved.
        /// </summary>
        private DateTime processTime;
        int _campaignID = 0;
        /// <summary>
        /// Cache of sales-history rows with columns sdskun, quty and amount, filled by
        /// filterSkunQty on first use. Setting it to null forces the next call to reload.
        /// GenOrder4, GenOrder5, GenOrderByAPITable and genOrderByDateTable all set it to null
        /// before returning.
        /// </summary>
        DataTable _dtoldsales = null;
        /// <summary>
        /// Day of the month (1 to 31) on which _dtoldsales was loaded. filterSkunQty reloads the
        /// cache whenever DateTime.Now.Day differs from this value.
        /// </summary>
        private int _date = 0;
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read.
        /// </summary>
        private OrderController myController;



        #region ISyncOrder 成员

        public void SaveOrder()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 从远程服务器下载并存储订单信息
        /// 同时要从第三方服务器下回退订单信息,并修改Evic订单DB中的信息
        /// </summary>
        public void Download()
        {
            // Delegates to DownloadOrderByProc, so that method's early exit on the brand check and
            // its reconciliation mails apply to every Download call.
            DownloadOrderByProc();
        }

        public void Adjut()
        {

        }

        public int CampaignID
        {
            get
            {
                return _campaignID;
            }
            set
            {
                _campaignID = value;
            }
        }

        #endregion

        #region IFunction 成员

        public void Completed(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void Cancel()
        {
            throw new NotImplementedException();
        }

        public void Cancel(string orderid)
        {

        }

        public void Refund()
        {
            // Delegates to DownloadRefundOrderByProc. That method returns without writing anything
            // unless VIP_getSetting reports 'Y'.
            DownloadRefundOrderByProc();
        }

        public void ClearSendGood()
        {
            throw new NotImplementedException();
        }

        public void GotAPayment(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 下载销售订单到线下数据库
        /// </summary>
        private void DownLoadOrder()
        {
            // GetOrderList handles only the first workbook in this folder that is not yet marked
            // done, so each call processes at most one file. An empty folder logs a count of 0 and
            // saves nothing.
            string location = VIPSetting.UNION_MALL_PATH;
            processTime = DateTime.Now;
            List<Order> orders = this.GetOrderList(location);

            Log("VIP唯品会拉单开始:订单数量总计:" + (orders != null ? orders.Count.ToString() : "0"));
            if (orders != null && orders.Count > 0)
                this.SaveOrder(orders);
        }

        /// <summary>
        /// Has two modes. With process true and the file present, it builds real orders with
        /// GenOrder5, renames the file and saves the orders, then returns an empty dictionary.
        /// Otherwise it builds only the preview dictionary through GetOrderListDt. gp is set by
        /// whichever helper runs. If process is true but the file is missing, the else branch runs
        /// and returns gp 0 and an empty dictionary.
        /// </summary>
        public IDictionary<string, string> DownLoadOrderNewDt(string PathName, string FileName, DateTime beginDate, DateTime endDate, out double gp, int endInvo = 0, int campaignID = 0,bool process=false)
        {
            IDictionary<string, string> orderReturn = new Dictionary<string, string>();
            List<Order> orders;


            if (process && File.Exists(FileName))
            {
                orders = this.GetOrderListByOrders(PathName, FileName, beginDate, endDate,out gp, endInvo, campaignID);
                // Prefixing '(已完成)' to the name makes the folder scans in GetOrderList and
                // DownloadUV skip this file later. File.Move throws if a file with the new name
                // already exists, and in that case the orders are never saved.
                File.Move(FileName, Path.GetDirectoryName(FileName) + @"\(已完成)" + Path.GetFileName(FileName));

                // Saving runs after the rename. If SaveOrder throws, the workbook is already
                // renamed, and a second call with the old file name goes to the preview branch
                // instead.
                if ((orders != null && orders.Count > 0)&process)
                {
                    this.SaveOrder(orders);
                }
            }
            else
            {
                // Preview branch: GenOrder4 applies the same increment arithmetic as GenOrder5,
                // but neither orders nor sales are written.
                orderReturn = GetOrderListDt(PathName, FileName, beginDate, endDate, out gp, endInvo, campaignID);
            }

            return orderReturn;
        }
        /// <summary>
        /// 下载销售订单到线下数据库
        /// </summary>
        public void DownloadOrderByProc()
        {
            bool state = false;//拉単状态
            string getStateProc = "VIP_getSetting";
            //判断品牌id是否在维护表中

            string chk_vipmissbrandIDSql = "chk_vipmissbrandID";
            // chk_vipmissbrandID must return at least one row with a 'result' column, or Rows[0]
            // throws. A value of 'N' ends the run before any PO is marked, downloaded or posted.
            DataSet chk_vipmissbrandID = DBClient.GetDBData(chk_vipmissbrandIDSql, Tools.tiger13eshopconn);
            if (chk_vipmissbrandID.Tables[0].Rows[0]["result"].ToString() == "N")
                return;

            string oldSales = "Vip_getReportSales";
            // Report sales taken before this run (gpO). A blank value counts as 0. The later
            // difference maxSales − gpO therefore measures only what this run added; for example
            // 5000 before and 6200 after gives an increment of 1200.
            DataSet reportSales = DBClient.GetDBData(oldSales, Tools.tiger0);
            decimal gpO;//拉單前 gp
            if (reportSales.Tables[0].Rows[0]["sales"].ToString() == "")
                gpO = 0;
            else
                gpO = Convert.ToDecimal(reportSales.Tables[0].Rows[0]["sales"].ToString().Trim());

            //查拉單 有多少po要拉
            string newSaleProc = "vip_doDownLoadOrder '{0}','{1}','{2}','{3}'";
            // um_getvipproc lists the POs still to pull. The vip_doDownLoadOrder format takes PO,
            // brand, trandate and state, in that order.
            DataTable vipDatas = GetDownLoadProc();
            if (vipDatas.Rows.Count > 0)
            {

                // Each PO is wrapped by two state calls: first the Process state, then Complete
                // after DownLoadOrderByAPI returns. Nothing in this loop catches exceptions. A
                // failing PO therefore stays in the Process state, the remaining POs are not
                // attempted, and the method exits before posting.
                foreach (DataRow vipData in vipDatas.Rows)
                {

                    int vindex = vipDatas.Rows.IndexOf(vipData);
                    string PO = vipData["PO"].ToString(), tdat = vipData["trandate"].ToString();

                    // The brand argument is always an empty string here. For PO P1 this yields
                    // vip_doDownLoadOrder 'P1','','<trandate>','<Process state>'. SqlText doubles
                    // any quotes in the PO or trandate text.
                    string processingSql = string.Format(newSaleProc, SqlText(PO), "", SqlText(tdat), VIPSetting.DownloadOrderState_Process);
                    Tiger.Common.DBClient.NonQuery(processingSql, Tools.tiger13eshopconn);

                    // The brand ID passed down is empty as well, and SaveVIPDataH receives that
                    // empty brand.
                    DownLoadOrderByAPI(PO, "", tdat);

                    string completeSql = string.Format(newSaleProc, SqlText(PO), "", SqlText(tdat), VIPSetting.DownloadOrderState_Complete);
                    Tiger.Common.DBClient.NonQuery(completeSql, Tools.tiger13eshopconn);
                }

            }

            //盘查是否要跑PROC
            string proc = getStateProc;
            // The first cell of VIP_getSetting is the download flag. Only the exact text 'Y'
            // counts as already done, so blank or any other value leads to posting and
            // reconciliation below.
            DataSet ds = DBClient.GetDBData(proc, Tools.tiger13eshopconn);
            //判断是否已经拉过单
            state = ds.Tables[0].Rows[0][0].ToString() == "Y";
            #region 拉单流程
            if (!state)
            {
                #region 跑proc
                bool success = false;
                int sqlTry = 0;
                // postOrder is tried up to 10 times. Each exception is swallowed and counted.
                // After the tenth failure, one mail reports that the procedure deadlocked ten
                // times and asks for manual handling. A postOrder call still waiting on
                // CheckSyproc2 holds this loop for as long as that wait lasts.
                while (!success && sqlTry < 10)
                {
                    try
                    {
                        this.postOrder();
                        success = true;
                    }
                    catch
                    {
                        success = false;
                        sqlTry++;
                    }
                }
                if (!success)
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "唯品会拉单异常", "拉单PROC执行10次都出现数据库死锁，请人手操作。");
                }

                success = false;
                sqlTry = 0;
                // insertTiger7 gets the same 10-attempt retry with the counters reset. After it,
                // the method goes on to reconcile whether or not any attempt succeeded.
                while (!success && sqlTry < 10)
                {
                    try
                    {

                        this.insertTiger7();
                        success = true;
                    }
                    catch
                    {
                        success = false;
                        sqlTry++;
                    }
                }
                #endregion
                // After posting, four totals are read: report sales again (maxSales), then crsal,
                // e-shop and dwh sales. Each procedure must return a non-blank 'sales' value.
                // Convert.ToDecimal on an empty string throws, unlike the blank check applied to
                // gpO.
                decimal maxSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData(oldSales, Tools.tiger0).Tables[0].Rows[0]["sales"].ToString().Trim());//拉单后 gp
                decimal crsaleSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData("Vip_getCrsalSales", Tools.tiger0).Tables[0].Rows[0]["sales"].ToString().Trim());
                decimal eshopSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData("Vip_getEshopSales", Tools.tiger13eshopconn).Tables[0].Rows[0]["sales"].ToString().Trim());
                decimal dwhSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData("Vip_getdwhSales", Tools.tiger0).Tables[0].Rows[0]["sales"].ToString().Trim());
                // gpP is the increment this run added to report sales; it is compared with
                // eshopSales below and shown in the mismatch mail.
                decimal gpP = maxSales - gpO;//拉單後 gp - 拉單前 gp
                // Passes only if crsal and e-shop differ by under 100, e-shop and dwh differ by
                // under 100, and gpP matches e-shop within 100 or is exactly 0. Example: crsal
                // 10050, e-shop 10000 and dwh 9990 with gpP 0 passes and triggers VIPWriteMail.
                // The same figures with gpP 9850 fail, since a difference of 150 is not under 100,
                // and the mail reports −150.
                if (Math.Abs(crsaleSales - eshopSales) < 100 && Math.Abs(eshopSales - dwhSales) < 100
                    && (Math.Abs(gpP - eshopSales) < 100 || gpP == 0))
                {
                    VIPWriteMail();

                }
                else
                {
                    if (!state)
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "唯品会拉单金额差异", "拉单金额存在较大差异，请确认。<br>差异金额:" + (gpP - eshopSales).ToString());
                }
            }
            #endregion
        }
        /// <summary>
        /// The order of steps matters. Orders are built from the API table, then saved (each saved
        /// order also writes unionmall_SavVIPDataD_2). Next, VIP_completeDownload marks the
        /// trandate/PO pair done, and last, unionmall_SavVIPDataH_new records the brand and
        /// trandate. An exception in any step skips the steps after it.
        /// </summary>
        public void DownLoadOrderByAPI(string po, string brandID, string trandate)
        {
            List<Order> orders = GenOrderByAPITable(po, trandate);//po,trandate 生成订单
            SaveOrder(orders, po, trandate);
            completeDownloadOrderByAPI(trandate, po);
            SaveVIPDataH(brandID, trandate);
        }
        /// <summary>
        /// 下载退货订单到线下数据库
        /// </summary>
        public void DownloadRefundOrderByProc()
        {
            // tran is yesterday in yyyyMMdd form. It fills the date arguments of both autocalc
            // procedures below, three places in each.
            DateTime sameTime;
            sameTime = DateTime.Today;
            sameTime = sameTime.AddDays(-1);
            string tran = sameTime.ToString("yyyyMMdd");
            //线下金额（对比）
            string oldSales = "Vip_getReportSales";
            // Report sales before this run. Unlike the blank check in DownloadOrderByProc, a blank
            // value here makes Convert.ToDecimal throw.
            decimal maxSalesO = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData(oldSales, Tools.tiger0).Tables[0].Rows[0]["sales"].ToString().Trim());

            //查要拉单的PO
            string getRefundOrderProc = "vip_getRefundSeqn";
            List<string> seqn = new List<string>();
            // Refund sequences are fetched before the flag check but are only used after it
            // passes.
            DataTable PO = Tiger.Common.DBClient.GetDBData(getRefundOrderProc, Tools.tiger13eshopconn).Tables[0];

            //盘查是否要跑PROC
            string getStateProc = "VIP_getSetting";
            DataSet ds = DBClient.GetDBData(getStateProc, Tools.tiger13eshopconn);

            //判断是否已经拉过单
            bool state = ds.Tables[0].Rows[0][0].ToString() == "Y";
            // Refund processing requires the download flag to be 'Y'. Otherwise the method returns
            // having written nothing.
            if (!state)
            {
                return;
            }
            else
            {
                foreach (DataRow row in PO.Rows)
                {
                    // Sequences are read from the first column by position. Blank values are
                    // dropped, and duplicates are kept and processed twice.
                    if (row[0].ToString().Length > 0)
                        seqn.Add(row[0].ToString());
                }
                getRefundOrderProc = "vip_getPromoSeqn";
                List<string> promoSeqn = new List<string>();
                PO = Tiger.Common.DBClient.GetDBData(getRefundOrderProc, Tools.tiger13eshopconn).Tables[0];

                foreach (DataRow row in PO.Rows)
                {
                    if (row[0].ToString().Length > 0)
                        promoSeqn.Add(row[0].ToString());
                }



                //自动退单处理
                List<KeyValuePair<string, string>> refundOrderProcess = new List<KeyValuePair<string, string>>();
                if (seqn.Count > 0)
                {
                    #region 拉单流程

                    // The format uses {0} twice: once for the sequence argument and once inside
                    // the N'' note. Sequence 12 gives vip_genreturnorder_autocalc
                    // 12,'<tran>','<tran>',N'第12序号退货调整','<tran>','N'. The sequence is inserted
                    // without quotes, so it must be numeric text.
                    string autoMatchProc2 = "vip_genreturnorder_autocalc {0},'" + tran + "','" + tran + "',N'第{0}序号退货调整','" + tran + "','N'";

                    foreach (string iseqn in seqn)
                    {
                        string autoMatchProc = string.Format(autoMatchProc2, iseqn, iseqn);

                        //自动调整退单po号
                        string o = Tiger.Common.DBClient.GetDBData(autoMatchProc, Tools.tiger13eshopconn).Tables[1].Rows[0][0].ToString();
                        // Each pair maps a sequence to its generated order number. The same list
                        // drives the status update, the sales download and the completion call, in
                        // that order.
                        refundOrderProcess.Add(new KeyValuePair<string, string>(iseqn, o));
                    }

                    #endregion
                }
                //促銷費用自動單據處理
                List<KeyValuePair<string, string>> promoOrderProcess = new List<KeyValuePair<string, string>>();
                if (promoSeqn.Count > 0)
                {

                    // Same shape as the refund call. For promotions the order number comes from
                    // the fourth result set (Tables[3]) rather than the second.
                    string autoMatchPromoProc2 = "vip_genpromoorder_autocalc {0},'" + tran + "','" + tran + "',N'第{0}序号促销费用调整','" + tran + "','N'";

                    foreach (string iseqn in promoSeqn)
                    {
                        string autoMatchPromoProc = string.Format(autoMatchPromoProc2, iseqn, iseqn);
                        string o = Tiger.Common.DBClient.GetDBData(autoMatchPromoProc, Tools.tiger13eshopconn).Tables[3].Rows[0][0].ToString();
                        promoOrderProcess.Add(new KeyValuePair<string, string>(iseqn, o));
                    }

                }
                // vip_updateRefundOrder links each sequence to its generated order. The third
                // argument is 'N' for refund sequences and 'Y' for promotion sequences, the same
                // flag that vip_CompleteRefundOrder receives later.
                string updateRefundOrder = "vip_updateRefundOrder '{0}','{1}','{2}'";
                foreach (KeyValuePair<string, string> item in refundOrderProcess)
                {
                    string update = string.Format(updateRefundOrder, SqlText(item.Key), SqlText(item.Value), "N");
                    Tiger.Common.DBClient.NonQuery(update, Tools.tiger13eshopconn);
                }
                foreach (KeyValuePair<string, string> item in promoOrderProcess)
                {
                    string update = string.Format(updateRefundOrder, SqlText(item.Key), SqlText(item.Value), "Y");
                    Tiger.Common.DBClient.NonQuery(update, Tools.tiger13eshopconn);
                }



                //销售单据下载
                foreach (KeyValuePair<string, string> item in refundOrderProcess)
                {
                    //PromoReturn
                    this.DownLoadOrder_tiger(item.Value);
                }
                // After the refund orders above are loaded with DownLoadOrder_tiger, each
                // promotion order is loaded with DownLoadPromoOrder_tiger. Both book the esordd
                // lines as sales under the generated order number.
                foreach (KeyValuePair<string, string> item in promoOrderProcess)
                {
                    this.DownLoadPromoOrder_tiger(item.Value);
                }




                #region 跑proc
                // Same posting and insertTiger7 retries as DownloadOrderByProc, run once after
                // every refund and promotion order has been saved.
                bool success = false;
                int sqlTry = 0;
                while (!success && sqlTry < 10)
                {
                    try
                    {
                        this.postOrder();
                        success = true;
                    }
                    catch
                    {
                        success = false;
                        sqlTry++;
                    }
                }
                if (!success)
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "唯品会拉单异常", "拉单PROC执行10次都出现数据库死锁，请人手操作。");
                }


                success = false;
                sqlTry = 0;
                while (!success && sqlTry < 10)
                {
                    try
                    {

                        this.insertTiger7();
                        success = true;
                    }
                    catch
                    {
                        success = false;
                        sqlTry++;
                    }
                }
                #endregion



                // VIP_UpdateSetting is called with 'returnOrder','N' before the reconciliation
                // figures are read, regardless of how reconciliation turns out.
                string updateVIPSetting = "VIP_UpdateSetting 'returnOrder','N'";
                Tiger.Common.DBClient.NonQuery(updateVIPSetting, Tools.tiger13eshopconn);
                decimal maxSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData(oldSales, Tools.tiger0).Tables[0].Rows[0]["sales"].ToString().Trim());

                decimal crsaleSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData("Vip_getCrsalSales", Tools.tiger0).Tables[0].Rows[0]["sales"].ToString().Trim());

                //成本进行对账
                decimal eshopSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData("Vip_getEshopSales", Tools.tiger13eshopconn).Tables[0].Rows[0]["sales"].ToString().Trim());
                decimal dwhSales = Convert.ToDecimal(Tiger.Common.DBClient.GetDBData("Vip_getdwhSales", Tools.tiger0).Tables[0].Rows[0]["sales"].ToString().Trim());
                // sales is this run's change in report sales and appears only in the mismatch
                // mail. The check below has no increment condition, only crsal against e-shop and
                // e-shop against dwh, each within 100.
                decimal sales = maxSales - maxSalesO;
                if (Math.Abs(crsaleSales - eshopSales) < 100 && Math.Abs(eshopSales - dwhSales) < 100)
                {

                    // Sequences are marked complete through vip_CompleteRefundOrder only when
                    // reconciliation passes. On a mismatch they stay linked by
                    // vip_updateRefundOrder but are not completed.
                    VIPWriteMail();
                    //退单处理表
                    string updateState = "vip_CompleteRefundOrder '{0}','{1}'";
                    foreach (KeyValuePair<string, string> item in refundOrderProcess)
                    {
                        string update = string.Format(updateState, SqlText(item.Key), "N");
                        Tiger.Common.DBClient.NonQuery(update, Tools.tiger13eshopconn);
                    }
                    foreach (KeyValuePair<string, string> item in promoOrderProcess)
                    {
                        string update = string.Format(updateState, SqlText(item.Key), "Y");
                        Tiger.Common.DBClient.NonQuery(update, Tools.tiger13eshopconn);
                    }
                }
                else
                {
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "唯品会拉单金额差异", "拉单金额存在较大差异，请确认。<br>差异金额:" + (sales - eshopSales).ToString());
                }
            }
        }


        /// <summary>
        /// 销售
        /// </summary>
        public void postOrder()
        {

            // Builds yesterday's e-shop sales with Olap.Createeshopsales for the 'CN' scope. It
            // runs es_active_salessyproc on tiger0 only when syproc_hold has rows. It then blocks
            // until CheckSyproc2 finds no CID26 row left in syproc. Exceptions from any query
            // propagate to the caller's retry loop.
            DateTime sameTime;
            sameTime = DateTime.Today;
            sameTime = sameTime.AddDays(-1);
            #region 拉单流程
            string insertDaily = "Olap.Createeshopsales 'CN','{0}','{1}'";

            // Both date arguments are yesterday, so the call covers exactly one day:
            // Olap.Createeshopsales 'CN','<yesterday>','<yesterday>'.
            string sql = string.Format(insertDaily, sameTime.ToString("yyyyMMdd"), sameTime.ToString("yyyyMMdd"));
            Tiger.Common.DBClient.NonQuery(sql, Tools.tiger13eshopconn);

            //判断是否已经运行proc
            bool Syproc1 = CheckSyproc1();
            if (Syproc1)
            {
                insertDaily = "es_active_salessyproc";
                Tiger.Common.DBClient.NonQuery(insertDaily, Tools.tiger0);
            }

            //等待开转点
            bool Syproc2 = CheckSyproc2();
            // Polls every 5 seconds with no attempt limit, so this call, and the retry loop around
            // it, waits for as long as the CID26 row stays in syproc.
            while (!Syproc2)
            {
                Thread.Sleep(5000);
                Syproc2 = CheckSyproc2();

            }
            #endregion
        }

        public void insertTiger7()
        {
            DateTime sameTime;
            sameTime = DateTime.Today;
            sameTime = sameTime.AddDays(-1);
            // Runs aspx_newonline_genbyshopdata for scope 'CNALL' over yesterday only. Any
            // exception goes to the caller's retry loop.
            string insertDaily = "aspx_newonline_genbyshopdata 'CNALL','{0}','{1}'";
            string sql = string.Format(insertDaily, sameTime.ToString("yyyyMMdd"), sameTime.ToString("yyyyMMdd"));
            DataSet ds = DBClient.GetDBData(sql, Tools.tiger0);
        }

        /// <summary>
        /// 发送销售邮件&生成日销售计划表
        /// </summary>
        public void VIPWriteMail()
        {
            //获取Email格式
            string emlCon = "vip_writeEmail";
            // vip_writeEmail supplies the subject in the first cell of its first table. Its second
            // table must have a row holding date, sales, GP and GP% text, read by position.
            DataSet ds = DBClient.GetDBData(emlCon, Tools.tiger13eshopconn);

            //获取修改明细
            string returns = "vip_writeReturnMail";
            // vip_writeReturnMail returns two tables: PO sales adjustments and promotion-fee
            // adjustments. Each non-empty table adds its own section and adds its figures to the
            // headline totals.
            DataSet dsR = DBClient.GetDBData(returns, Tools.tiger13eshopconn);
            bool adjust = false, adjust2 = false;
            if (dsR.Tables[0].Rows.Count > 0)
            {
                adjust = true;
            }
            if (dsR.Tables[1].Rows.Count > 0)
            {
                adjust2 = true;
            }

            // Headline table with four cells: date, sales, GP and GP%. The adjustment and daily
            // templates below are appended after it in that order.
            string emailTemplate = "<p>唯品会销售统计</p><table style=\"border:1px solid black; text-align:center;\" cellspacing=\"0\"><thead><tr><th style=\"width:150px;border:1px solid black;\">日期</th><th style=\"width:150px;border:1px solid black;\">销售</th><th style=\"width:150px;border:1px solid black;\">GP</th><th style=\"width:150px;border:1px solid black;\">GP%</th></tr></thead><tbody style=\"font-weight: 300;\"><tr><td style=\"width:150px;border:1px solid black;\">{0}</td><td style=\"width:150px;border:1px solid black;\">{1}</td><td style=\"width:150px;border:1px solid black;\">{2}</td><td style=\"width:150px;border:1px solid black;\">{3}</td></tr></tbody></table><br />";
            string originalAdjust = "<p>唯品会PO调整销售</p><table  style=\"border:1px solid black; text-align:center;\" cellspacing=\"0\"><thead><tr><th style=\"width:50px;border:1px solid black;\">期数</th><th style=\"width:100px;border:1px solid black;\">PO</th><th style=\"width:150px;border:1px solid black;\">Tiger系统数</th><th style=\"width:150px;border:1px solid black;\">实际结算数</th><th style=\"width:150px;border:1px solid black;\">调整销售</th><th style=\"width:150px;border:1px solid black;\">调整GP</th><th style=\"width:80px;border:1px solid black;\">调整GP%</th><th style=\"width:100px;border:1px solid black;\">调整件数</th></tr></thead><tbody style=\"font-weight: 100;\">{0}</tbody></table><br />";

            string promoAdjust = "<p>唯品会PO调整促销费用</p><table  style=\"border:1px solid black; text-align:center;\" cellspacing=\"0\"><thead><tr><th style=\"width:50px;border:1px solid black;\">期数</th><th style=\"width:120px;border:1px solid black;\">促销费用</th><th style=\"width:120px;border:1px solid black;\">促销费用GP</th></tr></thead><tbody style=\"font-weight: 100;\">{0}</tbody></table><br />";

            string refundAdjust = "<p>唯品会日常销售</p><table  style=\"border:1px solid black; text-align:center;\" cellspacing=\"0\"><thead><tr><th style=\"width:150px;border:1px solid black;\">日期</th><th style=\"width:150px;border:1px solid black;\">PO</th><th style=\"width:150px;border:1px solid black;\">销售</th><th style=\"width:150px;border:1px solid black;\">GP</th><th style=\"width:150px;border:1px solid black;\">GP%</th></tr></thead><tbody style=\"font-weight: 300;\">{0}</tbody></table>";

            // Row templates must match their headers: originalRow has eight cells for
            // originalAdjust, promoRow three for promoAdjust, refundRow five for refundAdjust.
            string originalRow = "<tr style=\"height:25px;\"><th style=\"width:50px;border:1px solid black;\">{0}</th><th style=\"width:100px;border:1px solid black;\">{1}</th><th style=\"width:120px;border:1px solid black;\">{2}</th><th style=\"width:150px;border:1px solid black;\">{3}</th><th style=\"width:150px;border:1px solid black;\">{4}</th><th style=\"width:150px;border:1px solid black;\">{5}</th><th style=\"width:150px;border:1px solid black;\">{6}</th><th style=\"width:100px;border:1px solid black;\">{7}</th></tr>";

            string promoRow = "<tr style=\"height:25px;\"><th style=\"width:50px;border:1px solid black;\">{0}</th><th style=\"width:120px;border:1px solid black;\">{1}</th><th style=\"width:120px;border:1px solid black;\">{2}</th></tr>";

            string refundRow = "<tr style=\"height:25px;\"><td style=\"width:150px;border:1px solid black;\">{0}</td><td style=\"width:150px;border:1px solid black;\">{1}</td><td style=\"width:150px;border:1px solid black;\">{2}</td><td style=\"width:150px;border:1px solid black;\">{3}</td><td style=\"width:150px;border:1px solid black;\">{4}</td></tr>";

            string emailTemplate2 = "<p>唯品会日常销售</p><table style=\"border:1px solid black; text-align:center;\" cellspacing=\"0\"><thead><tr><th style=\"width:150px;border:1px solid black;\">销售</th><th style=\"width:150px;border:1px solid black;\">GP</th><th style=\"width:150px;border:1px solid black;\">GP%</th></tr></thead><tbody style=\"font-weight: 300;\"><tr><td style=\"width:150px;border:1px solid black;\">{0}</td><td style=\"width:150px;border:1px solid black;\">{1}</td><td style=\"width:150px;border:1px solid black;\">{2}</td></tr></tbody></table><br />";

            // Tables[1] needs at least one row, otherwise Rows[0] throws before any mail is built.
            string title = ds.Tables[0].Rows[0][0].ToString();
            DataTable table = ds.Tables[1];
            DataTable joinTable = ds.Tables[2];
            string saleDate = table.Rows[0][0].ToString();
            string salesText = table.Rows[0][1].ToString();
            string gpText = table.Rows[0][2].ToString();
            string gpRateText = table.Rows[0][3].ToString();
            decimal allSales = 0;
            decimal allGP = 0;
            StringBuilder sb = new StringBuilder();
            string adjustDetail = string.Empty;
            if (adjust)
            {
                //拉单明细
                sb = new StringBuilder();
                // Each adjustment row adds its fifth and sixth columns (under the 调整销售 and 调整GP
                // headers) to the headline sales and GP. The other columns are only displayed.
                // Convert.ToDecimal throws on a blank value in either added column.
                foreach (DataRow dr in dsR.Tables[0].Rows)
                {
                    string seq = dr[0].ToString();
                    string po = dr[1].ToString();
                    string eshoptotalsales = dr[2].ToString();
                    string eshoptotalgprices = dr[3].ToString();
                    string eshoptotalamounts = dr[4].ToString();
                    string eshoptotalprices = dr[5].ToString();
                    string eshoptotalqtys = dr[6].ToString();
                    string adjustnsales = dr[7].ToString();

                    allSales += Convert.ToDecimal(eshoptotalamounts);
                    allGP += Convert.ToDecimal(eshoptotalprices);
                    string singleRow = string.Format(originalRow, seq, po, eshoptotalsales, eshoptotalgprices, eshoptotalamounts, eshoptotalprices, eshoptotalqtys, adjustnsales);
                    sb.Append(singleRow);

                }

                adjustDetail = string.Format(originalAdjust, sb.ToString());
            }
            string adjust2Detail = string.Empty;
            if (adjust2)
            {
                sb = new StringBuilder();
                foreach (DataRow dr in dsR.Tables[1].Rows)
                {
                    string seq = dr[0].ToString();
                    string cash = dr[1].ToString();
                    string gper = dr[2].ToString();

                    // Promotion rows add their fee (second column) to sales and their fee GP
                    // (third column) to GP.
                    allGP += Convert.ToDecimal(gper);
                    allSales += Convert.ToDecimal(cash);
                    string singleRow = string.Format(promoRow, seq, cash, gper);
                    sb.Append(singleRow);

                }

                adjust2Detail = string.Format(promoAdjust, sb.ToString());

            }


            // Headline sales equal the procedure's sales text with commas stripped, plus all
            // adjustments, rounded to 2 decimals. Example: '10,000' plus 1,600 of adjustments
            // gives 11600. The '###,###' format then prints '11,600'. It drops decimals and prints
            // an empty string for 0.
            allSales = Math.Round(Convert.ToDecimal(salesText.Replace(",", "")) + allSales, 2);
            decimal totalGP = Math.Round(Convert.ToDecimal(gpText.Replace(",", "")) + allGP, 2);
            salesText = allSales.ToString("###,###");
            gpText = totalGP.ToString("###,###");
            // GP% is total GP divided by sales/1.16, times 100. Example: GP 3,000 and sales 11,600
            // give 11600/1.16 = 10000, then 3000/10000 × 100 = 30, printed as '30%'.
            gpRateText = Math.Round(Convert.ToDouble(totalGP) / (Convert.ToDouble(allSales) / 1.16) * 100, 2).ToString("###,###") + "%";

            string containT = string.Format(emailTemplate, saleDate, salesText, gpText, gpRateText);
            containT = containT + adjustDetail + adjust2Detail;
            if (adjust)
            {
                // When PO adjustments exist, the unadjusted procedure figures also appear in a
                // second table. They are read again from Tables[1] because salesText and gpText
                // now hold the adjusted values.
                string refundDetail = string.Format(emailTemplate2, table.Rows[0][1].ToString(), table.Rows[0][2].ToString(), table.Rows[0][3].ToString());
                containT += refundDetail;
            }

            // The subject keeps everything up to and including the '共计:' marker and replaces the
            // rest with the adjusted sales text. If the marker is missing, IndexOf returns −1, so
            // only the subject's first two characters remain before the sales.
            title = title.Substring(0, title.IndexOf("共计:") + 3) + salesText;


            if (containT.Length > 0)
            {
                // The mail is sent by the sendVIPMail procedure. SqlText doubles any quotes in the
                // subject and HTML body so they fit inside the N'' literals.
                string dbpara = "sendVIPMail N'" + SqlText(title) + "',N'" + SqlText(containT) + "'";
                Tiger.Common.DBClient.NonQuery(dbpara, Tools.tiger13eshopconn);
            }
        }

        /// <summary>
        /// 下载UV汇总Excel
        /// </summary>
        public void DownloadUV()
        {

            // Scans a fixed folder. Entries already prefixed '(已完成)' are skipped, and each
            // workbook is renamed with that prefix once its rows are written, so the next run
            // picks up only new files.
            string location = @"D:\UnionMall\VIPUV\";
            string[] fileEntries = Directory.GetFileSystemEntries(location);
            foreach (string fileSysEntries in fileEntries)
            {
                ///如果是文件名以完成开头，进行下一个循环
                if (Path.GetFileName(fileSysEntries).StartsWith("(已完成)"))
                {
                    continue;
                }
                // IndexOf runs on the full path, so any dot anywhere in it passes. Directories are
                // then filtered out by File.Exists.
                int start = fileSysEntries.IndexOf(".");
                if (start > 0)
                {
                    string fullFileName = fileSysEntries;
                    if (File.Exists(fullFileName))
                    {
                        string scampaginID = "";
                        FileInfo fi = new FileInfo(fileSysEntries);
                        // The campaign id is the text between the first '_' and the first '.' of
                        // the file name: 'uv_123.xlsx' gives '123'. With no '_' the start is 0, so
                        // 'uv.xlsx' gives 'uv'. A dot before the underscore makes the length
                        // negative and Substring throws.
                        scampaginID = fi.Name.Substring(fi.Name.IndexOf("_") + 1, fi.Name.IndexOf(".") - (fi.Name.IndexOf("_") + 1));
                        Log("VIP唯品会拉单读取表格开始:");
                        DataSet chines = this.ConvertDT(fullFileName);
                        Log("VIP唯品会拉单读取表格结束:");
                        // DataTableCollection finds 'sheet$' without regard to case when only one
                        // table matches, so a sheet named Sheet works. A missing sheet gives null
                        // and Select throws, as does a null DataSet from ConvertDT.
                        DataRow[] dataRows = chines.Tables["sheet$"].Select();

                        string campaignUVSql = "es_vip_updateuv {0},'{1}',{2},{3}";
                        foreach (DataRow dr in dataRows)
                        {
                            // Columns 货号, uv and 移动端UV are required. int.Parse throws on blank or
                            // decimal text. When that happens, earlier rows are already updated
                            // and the file keeps its old name, so a rerun sends those rows again.
                            string skun = dr["货号"].ToString();
                            int pcUv = int.Parse(dr["uv"].ToString());
                            int mobileUv = int.Parse(dr["移动端UV"].ToString());
                            // The campaign id and both UV counts go in without quotes, so the id
                            // taken from the file name must be numeric text. Only the SKU is
                            // quoted and escaped.
                            DBClient.GetDBData(string.Format(campaignUVSql, scampaginID, SqlText(skun), pcUv, mobileUv), Tools.tiger13eshopconn);
                        }
                        bool isProcessSucceed = true;
                        if (isProcessSucceed)
                        {
                            File.Move(fileSysEntries, Path.GetDirectoryName(fileSysEntries) + @"\(已完成)" + Path.GetFileName(fileSysEntries));
                            Log("VIP唯品会拉单移动EXCEL完成");
                        }
                    }
                }
            }

            Log("VIP唯品会拉单返回订单组");
            
        }

        /// <summary>
        /// 下载订单
        /// </summary>
        /// <param name="returnOrderID"></param>
        public void DownLoadOrder_tiger(string returnOrderID)
        {
            // returnOrderID is an esordd transaction number produced by the refund autocalc
            // procedure. The resulting orders are booked as sales under that same number by
            // SaveOrder_tiger.
            string location = VIPSetting.UNION_MALL_PATH;
            processTime = DateTime.Now;

            string po = returnOrderID;

            List<Order> orders = this.GenOrder_true_tiger(po);


            Log("VIP唯品会拉单开始:订单数量总计:" + (orders != null ? orders.Count.ToString() : "0"));
            // GenOrder_true_tiger returns a list rather than null, so an empty transaction reaches
            // SaveOrder_tiger as an empty list and nothing is booked.
            if (orders != null)
                this.SaveOrder_tiger(orders, po);
        }
        /// <summary>
        /// 下载优惠促销订单
        /// </summary>
        public void DownLoadPromoOrder_tiger(string promoOrderID)
        {
            string location = VIPSetting.UNION_MALL_PATH;
            processTime = DateTime.Now;

            string po = promoOrderID;

            // Promotion orders come from esordd the same way, are finalised with GetOrderDetail5
            // (crid 111), and are booked under the transaction number.
            List<Order> orders = this.GenPromoOrder_true_tiger(po);


            Log("VIP唯品会拉单开始:订单数量总计:" + (orders != null ? orders.Count.ToString() : "0"));
            if (orders != null)
                this.SaveOrder_tiger(orders, po);
        }
        /// <summary>
        /// 遍历目录下所有xls及xlsx文件，生成订单组。同时将已生成订单的销售表格转移并重命名。
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        private List<Order> GetOrderList(string location)
        {
            // PO is the file name up to its first dot, so 'PO123.xlsx' gives 'PO123' and GenOrder3
            // uses it as the deal-code prefix. The loop breaks after the first workbook it
            // processes, so later files wait for another call.
            List<Order> orders = new List<Order>();

            string[] fileEntries = Directory.GetFileSystemEntries(location);
            foreach (string fileSysEntries in fileEntries)
            {
                ///如果是文件名以完成开头，进行下一个循环
                if (Path.GetFileName(fileSysEntries).StartsWith("(已完成)"))
                {
                    continue;
                }
                int start = fileSysEntries.IndexOf(".");
                if (start > 0)
                {
                    string fullFileName = fileSysEntries;
                    if (File.Exists(fullFileName))
                    {
                        string po = "";
                        FileInfo fi = new FileInfo(fileSysEntries);
                        po = fi.Name.Substring(0, fi.Name.IndexOf("."));
                        Log("VIP唯品会拉单读取表格开始:");
                        DataSet chines = this.ConvertDT(fullFileName);
                        Log("VIP唯品会拉单读取表格结束:");
                        Log("VIP唯品会拉单读取订单列表开始:");
                        orders = this.GenOrder3(chines, po);
                        Log("VIP唯品会拉单读取订单列表结束:");
                        bool isProcessSucceed = true;
                        if (isProcessSucceed)
                        {
                            // Renaming happens as soon as the orders are built, before
                            // DownLoadOrder saves them.
                            File.Move(fileSysEntries, Path.GetDirectoryName(fileSysEntries) + @"\(已完成)" + Path.GetFileName(fileSysEntries));
                            Log("VIP唯品会拉单移动EXCEL完成");
                            break;
                        }
                    }
                }
            }

            Log("VIP唯品会拉单返回订单组");
            return orders;
        }

        /// <summary>
        /// Builds orders with GenOrder5 and, separately, a gp figure for the workbook. For every
        /// row of the first sheet, the weight cost is found by barcode. Then gp = Σ|销售额| / 1.16 −
        /// Σ|qty × wegtcost|. A missing file gives no orders and gp 0.
        /// </summary>
        private List<Order> GetOrderListByOrders(string location, string fileName, DateTime beginDate, DateTime endDate, out double gp, int endInvo = 0, int campaignID = 0)
        {
            List<Order> orders = new List<Order>();

            {
                if (File.Exists(fileName))
                {
                    string po = "";
                    FileInfo fi = new FileInfo(fileName);
                    po = fi.Name.Substring(0, fi.Name.IndexOf("."));
                    DataSet chines = this.ConvertDT(fileName);

                    orders = this.GenOrder5(chines, po, beginDate, endDate, endInvo, campaignID);

                    //循环计算GP
                    chines.Tables[0].Columns.Add("wegtcost");
                    double gp2 = 0,  sum = 0,  salesTemp = 0;
                    // Costs for the styles of one fixed campaign on yesterday's trandate are
                    // loaded once. Barcodes outside that set fall back to a per-barcode query for
                    // the same day.
                    string allWeghtSql = "SELECT  TigerSkuID,mseanc,wegtcost FROM dbo.CampaignStyle,dbo.mfskue,dbo.wegtcost WHERE CampaignID = '87' AND TigerSkuID =  msskun AND company = 'TGC' AND trandate =CONVERT(VARCHAR, DATEADD(DAY,-1,GETDATE()),111) AND LEFT(TigerSkuID,11) = style";
                    DataTable table = DBClient.GetDBData(allWeghtSql, Tools.tiger13eshopconn).Tables[0];
                    for (int i = 0; i < chines.Tables[0].Rows.Count; i++)
                    {
                        DataRow[] findDt = table.Select("mseanc = '"+chines.Tables[0].Rows[i]["条形码"]+"'");
                        //没有找到当前的barcode
                        if(findDt.Count()==0)
                        {
                            string findSql = "SELECT msskun,mseanc,wegtcost FROM dbo.wegtcost,dbo.mfskue WHERE company = 'TGC' AND trandate =CONVERT(VARCHAR, DATEADD(DAY,-1,GETDATE()),111) AND style = LEFT(msskun,11) AND  mseanc = '" + SqlText(chines.Tables[0].Rows[i]["条形码"].ToString()) + "'";
                            // The fallback expects at least one row. A barcode with no cost for
                            // yesterday makes Rows[0] throw, and gp is not returned.
                            string weight = DBClient.GetDBData(findSql, Tools.tiger13eshopconn).Tables[0].Rows[0]["wegtcost"].ToString();
                            chines.Tables[0].Rows[i]["wegtcost"] = weight;
                        }
                        else
                        {
                            chines.Tables[0].Rows[i]["wegtcost"] = findDt[0]["wegtcost"].ToString();
                        }
                        salesTemp += Math.Abs(Convert.ToDouble(chines.Tables[0].Rows[i]["销售额(扣满减未扣拒退)"]));
                        sum += Math.Abs( Convert.ToDouble(chines.Tables[0].Rows[i]["总销售量（未扣拒退）"]) * Convert.ToDouble(chines.Tables[0].Rows[i]["wegtcost"]));
                    }
                    // Example: two rows with sales 116 and 232, quantities 2 and 3, and costs 40
                    // and 30. That gives 348/1.16 = 300, costs 80 + 90 = 170, and gp = 130.
                    // Absolute values make negative rows add to both sums rather than cancel out.
                    gp2 = ((salesTemp / 1.16) - sum);
                    gp = gp2;
                }
                else
                {
                    gp = 0;
                }
            }
            return orders;
        }


        /// <summary>
        /// 读取xls及xlsx文件，计算订单汇总。
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        private IDictionary<string, string> GetOrderListDt(string location, string fileName, DateTime beginDate, DateTime endDate, out double gp, int endInvo = 0, int campaignID = 0)
        {
            // Uses the same cost lookup and gp arithmetic as GetOrderListByOrders, but returns
            // GenOrder4's summary dictionary and creates nothing to save.
            IDictionary<string, string> orderReturn = new Dictionary<string, string>();
            List<Order> orders = new List<Order>();

            {
                if (File.Exists(fileName))
                {
                    string po = "";
                    FileInfo fi = new FileInfo(fileName);
                    po = fi.Name.Substring(0, fi.Name.IndexOf("."));
                    DataSet chines = this.ConvertDT(fileName);

                    orderReturn = this.GenOrder4(chines, po, beginDate, endDate, endInvo, campaignID);

                    //循环计算GP
                    chines.Tables[0].Columns.Add("wegtcost");
                    double gp2 = 0,  sum = 0,  salesTemp = 0;
                    string allWeghtSql = "SELECT  TigerSkuID,mseanc,wegtcost FROM dbo.CampaignStyle,dbo.mfskue,dbo.wegtcost WHERE CampaignID = '87' AND TigerSkuID =  msskun AND company = 'TGC' AND trandate =CONVERT(VARCHAR, DATEADD(DAY,-1,GETDATE()),111) AND LEFT(TigerSkuID,11) = style";
                    DataTable table = DBClient.GetDBData(allWeghtSql, Tools.tiger13eshopconn).Tables[0];
                    for (int i = 0; i < chines.Tables[0].Rows.Count; i++)
                    {
                        DataRow[] findDt = table.Select("mseanc = '" + chines.Tables[0].Rows[i]["条形码"] + "'");
                        //没有找到当前的barcode
                        if (findDt.Count() == 0)
                        {
                            string findSql = "SELECT msskun,mseanc,wegtcost FROM dbo.wegtcost,dbo.mfskue WHERE company = 'TGC' AND trandate =CONVERT(VARCHAR, DATEADD(DAY,-1,GETDATE()),111) AND style = LEFT(msskun,11) AND  mseanc = '" + SqlText(chines.Tables[0].Rows[i]["条形码"].ToString()) + "'";
                            string weight = DBClient.GetDBData(findSql, Tools.tiger13eshopconn).Tables[0].Rows[0]["wegtcost"].ToString();
                            chines.Tables[0].Rows[i]["wegtcost"] = weight;
                        }
                        else
                        {
                            chines.Tables[0].Rows[i]["wegtcost"] = findDt[0]["wegtcost"].ToString();
                        }
                        salesTemp += Math.Abs(Convert.ToDouble(chines.Tables[0].Rows[i]["销售额(扣满减未扣拒退)"]));
                        sum += Math.Abs(Convert.ToDouble(chines.Tables[0].Rows[i]["总销售量（未扣拒退）"]) * Convert.ToDouble(chines.Tables[0].Rows[i]["wegtcost"]));
                    }
                    gp2 = ((salesTemp / 1.16) - sum);
                    gp = gp2;
                }
                else
                {
                    gp = 0;
                }
            }
            return orderReturn;
        }

        /// <summary>
        /// 将Excel转化成DataSet格式
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private DataSet ConvertDT(string filePath)
        {
            // Returns an empty DataSet when the file is missing and null when any sheet fails to
            // load. The callers in this class index into the result without checking either case.
            DataSet ds = new DataSet();
            if (File.Exists(filePath))
            {
                // ACE OLEDB with HDR=Yes takes the first row as column names. IMEX=1 reads
                // mixed-type columns as text, which is why callers parse numbers from ToString().
                string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;" + "Data Source=" + filePath + ";" + "Extended Properties='Excel 12.0;HDR=Yes;IMEX=1';";
                OleDbConnection objConn = null;
                //打开数据库连接
                objConn = new OleDbConnection(strConn);
                objConn.Open();
                DataSet set = new DataSet();
                List<string> tableNames = new List<string>();
                //获取Excel文件中所有表的名称集合
                DataTable dt = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                foreach (DataRow drFileName in dt.Rows)
                {
                    //判断表名合法性
                    if (drFileName["Table_Name"].ToString().Contains("$") && !drFileName[2].ToString().EndsWith("$"))
                    {
                        continue;
                    }
                    //获取当前表名
                    string name = drFileName["Table_Name"].ToString();
                    tableNames.Add(name);
                }
                try
                {
                    try
                    {
                        for (int i = 0; i < tableNames.Count; i++)
                        {
                            // Each DataTable is named after its sheet, including the '$', which is
                            // why callers ask for 'sheet$'. Tables are added in order, so
                            // set.Tables[i] is the one just added.
                            set.Tables.Add(tableNames[i]);
                            string tableName = tableNames[i];
                            ////查询当前表的数据
                            string sql = "select * from [" + tableName + "]";
                            OleDbDataAdapter adapter = new OleDbDataAdapter(sql, objConn);
                            DataTable table = set.Tables[i];
                            adapter.Fill(table);
                        }

                        ds = set;
                    }
                    catch (Exception)
                    {
                        // Any error while filling returns null. The finally block still closes and
                        // disposes the connection.
                        return null;
                    }
                }
                finally
                {
                    objConn.Close();
                    objConn.Dispose();
                }
            }
            return ds;
        }

        public void saveesprod(string filepath, int id)
        {
            DataSet chines = this.ConvertDT(filepath);

            DataTable neweb = new DataTable();
            neweb.Columns.Add("skun");
            neweb.Columns.Add("price");
            neweb.Columns.Add("qty");
            DataRow[] newDataRows = chines.Tables["sheet$"].Select("总销售量（未扣拒退）<>0");
            decimal total11;

            foreach (DataRow dr in newDataRows)
            {
                string skun = "";
                skun = dr["条形码"].ToString();

                skun = SystemFunction.Left(skun, 8) + "001" + SystemFunction.Right(skun, 4);
                int dtqty = 0;
                //净销售1
                decimal jxsprice = 0;
                jxsprice = decimal.Parse(dr["总销售额（未扣满减未扣拒退）"].ToString()) - 0;
                int jxsqty = int.Parse(dr["总销售量（未扣拒退）"].ToString());

                int mtqty = 0;
                ////最后计算销售
                int sqty = jxsqty - mtqty - dtqty;
                decimal price = decimal.Parse(dr["售价 "].ToString());
                if (sqty != 0)
                {
                    DataRow[] exdr = neweb.Select("skun='" + skun + "'");
                    if (exdr.Length != 0)
                    {
                        exdr[0]["price"] = ((decimal.Parse(exdr[0]["price"].ToString()) * int.Parse(exdr[0]["qty"].ToString()) + price * sqty) / (int.Parse(exdr[0]["qty"].ToString()) + sqty));
                        exdr[0]["qty"] = (int.Parse(exdr[0]["qty"].ToString()) + sqty);
                    }
                    else
                    {
                        DataRow newDr = neweb.NewRow();
                        newDr["skun"] = skun;
                        newDr["price"] = price;
                        newDr["qty"] = sqty;
                        neweb.Rows.Add(newDr);
                    }
                }
            }

            total11 = 0;

            foreach (DataRow dr in newDataRows)
            {
                //净销售1
                decimal jxsprice = 0;
                jxsprice = decimal.Parse(dr["总销售额（未扣满减未扣拒退）"].ToString());
                {
                    total11 += jxsprice;
                }
            }
            total11 = 0;
            foreach (DataRow dr in neweb.Rows)
            {
                total11 += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());

            }
        }

        /// <summary>
        /// Builds orders from purchase sheets. Per-SKU supplier deductions from '满减明细$' (each 应扣供应商
        /// divided by 0.73, summed by converted SKU) are taken off this PO's purchase items in
        /// '采购明细$'. The items are then merged by SKU into a weighted-average unit price and split
        /// into orders finalised with GetOrderDetail.
        /// </summary>
        private List<Order> GenOrder(DataSet ds, string po)
        {
            List<Order> orders = new List<Order>();

            DataTable basicData = new DataTable();
            basicData.Columns.Add("skun");
            basicData.Columns.Add("price");
            basicData.Columns.Add("qty");
            DataRow[] shopDatas = ds.Tables["采购明细$"].Select("实收数量<>0 and 采购单号='" + po + "'");//销售
            Dictionary<string, decimal> luXianPO = new Dictionary<string, decimal>();
            Dictionary<string, decimal> useLXPO = new Dictionary<string, decimal>();

            DataRow[] manzhenDatas = ds.Tables["满减明细$"].Select("PO单号='" + po + "'");//計入售價減項去掉
            foreach (DataRow dr in manzhenDatas)
            {
                // Rows whose first two cells are both blank are skipped before the deduction
                // column is read.
                if (string.IsNullOrEmpty(dr[0].ToString()) && string.IsNullOrEmpty(dr[1].ToString()))
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(dr["应扣供应商"].ToString()))
                {
                    decimal monke = decimal.Parse(dr["应扣供应商"].ToString()) / 0.73m;
                    string skun = dr["SKU"].ToString();//条码转换功能
                    skun = Tools.Instance.ChangeBarcodeSkun(skun);
                    if (luXianPO.ContainsKey(skun))
                    {
                        luXianPO[skun] = luXianPO[skun] + monke;
                    }
                    else
                    {
                        luXianPO.Add(skun, monke);
                    }
                }
            }
            decimal total11 = 0;
            foreach (decimal d in luXianPO.Values)
            {
                total11 += d;
            }
            foreach (DataRow dr in shopDatas)
            {
                string skun = dr["条码"].ToString();//条码转换功能
                skun = Tools.Instance.ChangeBarcodeSkun(skun);
                decimal m1 = 0;
                if (luXianPO.ContainsKey(skun))
                {
                    m1 = luXianPO[skun];
                    useLXPO.Add(skun, luXianPO[skun]);
                }
                // Example: 应付含税总金额 73 gives 73/0.73 = 100. A deduction of 20 leaves 80, so 4
                // received units get a unit price of 20. A result of 0 or less gives a unit price
                // of 0.
                decimal price = (decimal.Parse(dr["应付含税总金额"].ToString()) / 0.73m - m1);
                int qty = int.Parse(dr["实收数量"].ToString());
                decimal newprice = price > 0 ? (price) / qty : 0;
                if (qty != 0)
                {
                    DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");
                    if (sameSkuRows.Length != 0)
                    {
                        // Merging keeps the total value. 4 units at 20 plus 6 units at 30 become
                        // 10 units at (80 + 180)/10 = 26.
                        sameSkuRows[0]["price"] = ((decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + newprice * qty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty));
                        sameSkuRows[0]["qty"] = (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty);
                    }
                    else
                    {
                        DataRow newRow = basicData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = newprice;
                        newRow["qty"] = qty;
                        basicData.Rows.Add(newRow);
                    }
                }
            }
            total11 = 0;
            foreach (decimal d in useLXPO.Values)
            {
                total11 += d;
            }

            string nousePO = "";
            foreach (string s in luXianPO.Keys)
            {
                if (!useLXPO.ContainsKey(s))
                    if(luXianPO[s]>0)
                        nousePO += s + "|";
            }
            decimal total1 = 0;
            foreach (DataRow dr in shopDatas)
            {
                decimal m1 = decimal.Parse(dr["应付含税总金额"].ToString()) / 0.73m;
                total1 += m1;
            }

            total1 = 0;
            foreach (DataRow dr in basicData.Rows)
            {
                total1 += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }

            Order order = new Order();

            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            for (int a = 0; a < basicData.Rows.Count; a++)
            {
                // The size check runs before each item is added, so a batch closes at exactly 200.
                // With 450 rows, orders 'PO 1' and 'PO 2' hold 200 items each and 'PO 3' holds 50.
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;

                    order = GetOrderDetail(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }

                DataRow dataRow = basicData.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());

                OrderItem orderItem;
                // A SKU that is blank or not exactly 15 characters marks the whole current order
                // with genOrderError and mails the bad code. The item is still added. SaveOrder
                // skips any order carrying an error, so one bad SKU holds back every other item in
                // that batch.
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }
                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);
            }

            seq = seq + 1; //3.24 添加
            // The last batch is always finalised but is added only if it has items. An empty sheet
            // therefore returns an empty list.
            order = GetOrderDetail(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            return orders;
        }
   


        /// <summary>
        /// Nets three sheets by SKU: received quantities from '销售明细$' at the discounted price,
        /// minus customer returns from '客退明细$' and month-end stock from '库存明细$'. Example: 10
        /// received at 50, 2 returned and 3 in stock leave 5 units at 50.
        /// </summary>
        private List<Order> GenOrder2(DataSet ds, string po)
        {
            List<Order> orders = new List<Order>();

            DataTable basicData = new DataTable();
            basicData.Columns.Add("skun");
            basicData.Columns.Add("price");
            basicData.Columns.Add("qty");


            DataTable returnData = new DataTable();
            returnData.Columns.Add("skun");
            returnData.Columns.Add("price");
            returnData.Columns.Add("qty");

            DataTable salesData = new DataTable();
            salesData.Columns.Add("skun");
            salesData.Columns.Add("price");
            salesData.Columns.Add("qty");


            DataRow[] shopDatas = ds.Tables["销售明细$"].Select("收货数量<>0");
            DataRow[] shopReturnDatas = ds.Tables["客退明细$"].Select("客退数量<>0 ");
            DataRow[] endMonDatas = ds.Tables["库存明细$"].Select("月末库存数量<>0");
            foreach (DataRow dr in shopReturnDatas)
            {
                string skun = dr["条码"].ToString();//条码转换功能
                skun = Tools.Instance.ChangeBarcodeSkun(skun);
                int qty = int.Parse(dr["客退数量"].ToString());
                decimal price = decimal.Parse(dr["售价"].ToString());
                if (qty != 0)
                {
                    DataRow[] sameSkuRows = returnData.Select("skun='" + skun + "'");
                    if (sameSkuRows.Length != 0)
                    {
                        sameSkuRows[0]["price"] = ((decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + price * qty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty));
                        sameSkuRows[0]["qty"] = (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty);

                    }
                    else
                    {
                        DataRow newRow = returnData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = price;
                        newRow["qty"] = qty;
                        returnData.Rows.Add(newRow);
                    }
                }
            }

            foreach (DataRow dr in endMonDatas)
            {
                string skun = dr["条码"].ToString();//条码转换功能
                skun = Tools.Instance.ChangeBarcodeSkun(skun);
                int qty = int.Parse(dr["月末库存数量"].ToString());
                decimal price = decimal.Parse(dr["售价"].ToString());
                if (qty != 0)
                {
                    DataRow[] sameSkuRows = salesData.Select("skun='" + skun + "'");
                    if (sameSkuRows.Length != 0)
                    {
                        sameSkuRows[0]["price"] = ((decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + price * qty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty));
                        sameSkuRows[0]["qty"] = (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty);
                    }
                    else
                    {
                        DataRow newRow = salesData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = price;
                        newRow["qty"] = qty;
                        salesData.Rows.Add(newRow);
                    }
                }
            }

            foreach (DataRow dr in shopDatas)
            {
                string skun = dr["条码"].ToString();//条码转换功能
                skun = Tools.Instance.ChangeBarcodeSkun(skun);
                int qty = int.Parse(dr["收货数量"].ToString());
                decimal price = decimal.Parse(dr["折后标准售价"].ToString());
                if (qty != 0)
                {
                    DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");
                    if (sameSkuRows.Length != 0)
                    {
                        sameSkuRows[0]["price"] = ((decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + price * qty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty));
                        sameSkuRows[0]["qty"] = (int.Parse(sameSkuRows[0]["qty"].ToString()) + qty);
                    }
                    else
                    {
                        DataRow newRow = basicData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = price;
                        newRow["qty"] = qty;
                        basicData.Rows.Add(newRow);
                    }
                }
            }
            //扣减客退
            foreach (DataRow dr in returnData.Rows)
            {
                string skun = dr["skun"].ToString();
                int qty = int.Parse(dr["qty"].ToString());
                decimal price = decimal.Parse(dr["price"].ToString());
                DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");

                if (sameSkuRows.Length != 0)
                {
                    // Subtraction changes only the quantity; the price stays the received weighted
                    // average. A SKU found only among returns or stock is added with a negative
                    // quantity at its own price.
                    sameSkuRows[0]["qty"] = (int.Parse(sameSkuRows[0]["qty"].ToString()) - qty);
                }
                else
                {
                    DataRow newRow = basicData.NewRow();
                    newRow["skun"] = skun;
                    newRow["price"] = price;
                    newRow["qty"] = (- qty);
                    basicData.Rows.Add(newRow);
                }
            }

            //扣减月末库存
            foreach (DataRow dr in salesData.Rows)
            {
                string skun = dr["skun"].ToString();
                int qty = int.Parse(dr["qty"].ToString());
                decimal price = decimal.Parse(dr["price"].ToString());
                DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");

                if (sameSkuRows.Length != 0)
                {
                    sameSkuRows[0]["qty"] = (int.Parse(sameSkuRows[0]["qty"].ToString()) - qty);

                }
                else
                {
                    DataRow newRow = basicData.NewRow();
                    newRow["skun"] = skun;
                    newRow["price"] = price;
                    newRow["qty"] = (- qty);
                    basicData.Rows.Add(newRow);
                }
            }

            decimal totalReturn = 0;
            int totalReturnQty = 0;
            foreach (DataRow dr in returnData.Rows)
            {
                totalReturn += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
                totalReturnQty += int.Parse(dr["qty"].ToString());
            }

            decimal totalSales = 0;
            int totalSalesQty = 0;
            foreach (DataRow dr in salesData.Rows)
            {
                totalSales += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
                totalSalesQty += int.Parse(dr["qty"].ToString());
            }

            decimal total1 = 0;
            int totalQty = 0;
            foreach (DataRow dr in basicData.Rows)
            {
                total1 += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
                totalQty += int.Parse(dr["qty"].ToString());
            }


            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            for (int a = 0; a < basicData.Rows.Count; a++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;
                    // GetOrderDetail2 stamps every order with the same fixed timestamp, so
                    // SaveOrder's date check and sales date see that moment rather than the run
                    // date.
                    order = GetOrderDetail2(order, seq, po); 
                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }

                DataRow dataRow = basicData.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());

                OrderItem orderItem;
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }
                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);
            }
            seq = seq + 1;
            order = GetOrderDetail2(order, seq, po); 
            if (order.item_list.Count > 0)
                orders.Add(order);

            return orders;
        }
        
        /// <summary>
        /// Turns a cumulative sheet into the day's increment per SKU: the Excel cumulative amount
        /// and quantity minus the history recorded so far. Example: Excel 1000 for 10 units with
        /// history 600 for 6 gives an increment of 400 for 4 units, at a unit price of 100.
        /// </summary>
        private List<Order> GenOrder3(DataSet ds, string po)
        {
            List<Order> orders = new List<Order>();

            DataTable basicData = new DataTable();
            basicData.Columns.Add("skun");
            basicData.Columns.Add("price");
            basicData.Columns.Add("qty");

            DataRow[] allData = ds.Tables["sheet$"].Select();
            List<string> skunSum = new List<string>();

            foreach (DataRow dr in allData)
            {
                string skun = dr["条形码"].ToString();
                skun = Tools.Instance.ChangeBarcodeSkun_new(skun);
                DataTable dtoldsales = new DataTable();

                // History is requested for shop CID26 over a fixed date range with endInvo 0.
                // Through the _dtoldsales cache, later calls on the same day reuse the first
                // result whatever range is asked for.
                dtoldsales = filterSkunQty("CID26", skun, "20160722", "20160728", 0);

                System.Diagnostics.Debug.WriteLine(skun);
                int oldsqty = 0;
                decimal oldsprice = default(decimal);


                ////减去上期的gp，当销售还没有完成的时候，重复统计
                if (dtoldsales.Rows.Count > 0)
                {
                    // Only the first history row for the SKU is used, and both quty and amount
                    // must parse.
                    oldsqty = int.Parse(dtoldsales.Rows[0]["quty"].ToString());
                    oldsprice = decimal.Parse(dtoldsales.Rows[0]["amount"].ToString());
                }

                decimal jxsprice = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString()) - oldsprice;
                int jxsqty = int.Parse(dr["总销售量（未扣拒退）"].ToString());


                int sqty = jxsqty - 0 - oldsqty;//最后计算销售
                // A zero increment gets a unit price of 0, which avoids dividing by zero.
                decimal price = sqty != 0 ? jxsprice / sqty : 0;

                DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");
                // A second sheet row that converts to the same SKU gets the history added back, so
                // that row's full cumulative figures are merged rather than a second increment.
                // Example: the first row gives 4 units at 100. The second row, 300 for 3, first
                // gives −300/−3; restored to 300/3, it merges to 7 units at (400 + 300)/7 = 100.
                if (sameSkuRows.Length != 0)
                {
                    sqty += oldsqty;
                    jxsprice += oldsprice;

                    price = sqty != 0 ? jxsprice / sqty : 0;
                    if (sqty != 0)
                    {
                        // If the merged quantity would be 0, price and quantity are set to 0
                        // instead of dividing by zero. Rows with quantity 0 are skipped when
                        // orders are built.
                        if (int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty != 0)
                        {

                            decimal newprice = (decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + price * sqty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty);
                            int newqty = int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty;
                            sameSkuRows[0]["price"] = newprice;
                            sameSkuRows[0]["qty"] = newqty;
                        }
                        else
                        {
                            sameSkuRows[0]["price"] = 0;
                            sameSkuRows[0]["qty"] = 0;
                        }
                    }
                }
                else
                {
                    // A new SKU with no increment is not added, so unchanged SKUs produce no order
                    // items.
                    if (sqty == 0)
                    {
                        continue;
                    }
                    else
                    {
                        DataRow newRow = basicData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = price;
                        newRow["qty"] = sqty;
                        basicData.Rows.Add(newRow);
                    }
                }
            }

            decimal total11 = 0;
            decimal total111;
            foreach (DataRow dr in allData)
            {
                total111 = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString());
                total11 += total111;
            }
            total11 = 0;
            foreach (DataRow dr in basicData.Rows)
            {
                total11 += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }



            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            seq = 0;
            for (int a = 0; a < basicData.Rows.Count; a++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;

                    // GetOrderDetail3 dates every order at midnight yesterday and uses crid 888.
                    order = GetOrderDetail3(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }


                DataRow dataRow = basicData.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());

                //跳过为0的qty

                if (qty == 0)
                {
                    continue;
                }
                OrderItem orderItem;
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }

                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);
            }

            seq = seq + 1; //3.24 添加
            order = GetOrderDetail3(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal totalCashSum = 0;
            string totalCashSql = "select ";
            foreach (Order od in orders)
            {
                totalCashSum += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);
            return orders;
        }
        /// <summary>
        /// Runs GenOrder5's arithmetic without saving. It returns execlTotal (sum of the sheet's
        /// 销售额 column), ordersTotal (Σ price × qty of the merged rows), newordersTotal (Σ of order
        /// totalCash) and orders (the order count). ordersTotal and newordersTotal can differ
        /// slightly because GetOrderItem rounds each price to 4 decimals.
        /// </summary>
        private IDictionary<string, string> GenOrder4(DataSet ds, string po, DateTime beginDate, DateTime endDate, int endInvo = 0, int campaignID = 0)
        {
            //计算
            IDictionary<string, string> orderReturn = new Dictionary<string, string>();
            List<Order> orders = new List<Order>();

            DataTable basicData = new DataTable();
            basicData.Columns.Add("skun");
            basicData.Columns.Add("price");
            basicData.Columns.Add("qty");

            DataRow[] allData = ds.Tables["sheet$"].Select();
            List<string> skunSum = new List<string>();

            string beginStr = beginDate.ToString("yyyyMMdd");
            string endStr = endDate.ToString("yyyyMMdd");
            foreach (DataRow dr in allData)
            {
                string skun = dr["条形码"].ToString();
                skun = Tools.Instance.ChangeBarcodeSkun_new(skun);
                DataTable dtoldsales = new DataTable();
                // beginDate, endDate, endInvo and campaignID reach the history procedure only when
                // the cache is empty or from another day; see filterSkunQty.
                dtoldsales = filterSkunQty("CID26", skun, beginStr, endStr, endInvo, campaignID);
                System.Diagnostics.Debug.WriteLine(skun);


                ////减去上期的gp，当销售还没有完成的时候，重复统计
                int oldQty = 0;
                decimal oldPrice = default(decimal);

                if (dtoldsales.Rows.Count > 0)
                {
                    oldQty = int.Parse(dtoldsales.Rows[0]["quty"].ToString());
                    oldPrice = decimal.Parse(dtoldsales.Rows[0]["amount"].ToString());
                }

                decimal jxsprice = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString()) - oldPrice;
                int jxsqty = int.Parse(dr["总销售量（未扣拒退）"].ToString());


                int saleQty = jxsqty - 0 - oldQty;//最后计算销售
                decimal price = saleQty != 0 ? jxsprice / saleQty : 0;

                DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");
                if (sameSkuRows.Length != 0)
                {
                    saleQty += oldQty;
                    jxsprice += oldPrice;

                    price = saleQty != 0 ? jxsprice / saleQty : 0;
                    if (saleQty != 0)
                    {
                        if (int.Parse(sameSkuRows[0]["qty"].ToString()) + saleQty != 0)
                        {

                            decimal newprice = (decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + price * saleQty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + saleQty);
                            int newqty = int.Parse(sameSkuRows[0]["qty"].ToString()) + saleQty;
                            sameSkuRows[0]["price"] = newprice;
                            sameSkuRows[0]["qty"] = newqty;
                        }
                        else
                        {
                            sameSkuRows[0]["price"] = 0;
                            sameSkuRows[0]["qty"] = 0;
                        }
                    }
                }
                else
                {
                    if (saleQty == 0)
                    {
                        continue;
                    }
                    else
                    {
                        DataRow newRow = basicData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = price;
                        newRow["qty"] = saleQty;
                        basicData.Rows.Add(newRow);
                    }
                }
            }


            decimal execlsaleTotal = default(decimal);
            foreach (DataRow dr in allData)
            {
                decimal skunTotalSale = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString());
                execlsaleTotal += skunTotalSale;
            }
            // execlTotal sums the raw sheet and ignores history, so it reflects the cumulative
            // figure rather than the increment.
            orderReturn.Add("execlTotal", execlsaleTotal.ToString());

            decimal total11 = default(decimal);
            foreach (DataRow dr in basicData.Rows)
            {
                total11 += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }
            orderReturn.Add("ordersTotal", total11.ToString());



            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;

            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            for (int i = 0; i < basicData.Rows.Count; i++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;

                    order = GetOrderDetail3(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }


                DataRow dr = basicData.Rows[i];
                string skun = dr["skun"].ToString();
                decimal price = decimal.Parse(dr["price"].ToString());
                int qty = int.Parse(dr["qty"].ToString());

                //跳过为0的qty

                if (qty == 0)
                {
                    continue;
                }
                OrderItem orderItem;

                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }

                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);
            }
                seq = seq + 1; //3.24 添加
            order = GetOrderDetail3(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal calcorderTotal = default(decimal);
            string totalCashSql = "select ";
            foreach (Order od in orders)
            {
                calcorderTotal += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);
            orderReturn.Add("newordersTotal", calcorderTotal.ToString());
            orderReturn.Add("orders", orders.Count.ToString());
            // Clearing the cache makes the next filterSkunQty call reload history with its own
            // arguments.
            _dtoldsales = null;
            return orderReturn;
        }
        //---update sales start---------------
        private List<Order> GenOrder5(DataSet ds, string po, DateTime beginDate, DateTime endDate, int endInvo=0, int campaignID=0)
        {
            // Applies the same increment and merge rules as GenOrder3, with the history range
            // taken from beginDate and endDate as yyyyMMdd plus the given endInvo and campaignID.
            // Returns the orders for SaveOrder.
            List<Order> orders = new List<Order>();

            DataTable basicData = new DataTable();
            basicData.Columns.Add("skun");
            basicData.Columns.Add("price");
            basicData.Columns.Add("qty");

            DataRow[] allData = ds.Tables["sheet$"].Select();
            List<string> skunSum = new List<string>();

            foreach (DataRow dr in allData)
            {
                string skun = dr["条形码"].ToString();
                skun = Tools.Instance.ChangeBarcodeSkun_new(skun);
                string beginStr = beginDate.ToString("yyyyMMdd");
                string endStr = endDate.ToString("yyyyMMdd");
                DataTable dtoldsales = new DataTable();

                //从线上取数据拿到之前的单品销售
                dtoldsales = filterSkunQty("CID26", skun, beginStr, endStr,endInvo, campaignID);
                System.Diagnostics.Debug.WriteLine(skun);


                ////减去上期的gp，当销售还没有完成的时候，重复统计
                int oldsqty = 0;
                decimal oldsprice = default(decimal);

                if (dtoldsales.Rows.Count > 0)
                {
                    oldsqty = int.Parse(dtoldsales.Rows[0]["quty"].ToString());
                    oldsprice = decimal.Parse(dtoldsales.Rows[0]["amount"].ToString());
                }

                decimal jxsprice = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString()) - oldsprice;
                int jxsqty = int.Parse(dr["总销售量（未扣拒退）"].ToString());


                int sqty = jxsqty - 0 - oldsqty;//最后计算销售
                decimal price = sqty != 0 ? jxsprice / sqty : 0;


                DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");
                if (sameSkuRows.Length != 0)
                {
                    sqty += oldsqty;
                    jxsprice += oldsprice;

                    price = sqty != 0 ? jxsprice / sqty : 0;
                    if (sqty != 0)
                    {
                        if (int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty != 0)
                        {

                            decimal newprice = (decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + price * sqty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty);
                            int newqty = int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty;
                            sameSkuRows[0]["price"] = newprice;
                            sameSkuRows[0]["qty"] = newqty;
                        }
                        else
                        {
                            sameSkuRows[0]["price"] = 0;
                            sameSkuRows[0]["qty"] = 0;
                        }
                    }
                }
                else
                {
                    if (sqty == 0)
                    {
                        continue;
                    }
                    else
                    {
                        DataRow newRow = basicData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = price;
                        newRow["qty"] = sqty;
                        basicData.Rows.Add(newRow);
                    }
                }
            }

            decimal quantitySalsTotal = default(decimal);
            foreach (DataRow dr in allData)
            {
                decimal allSalesTotal = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString());
                quantitySalsTotal += allSalesTotal;
            }
            quantitySalsTotal = default(decimal);
            foreach (DataRow dr in basicData.Rows)
            {
                quantitySalsTotal += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }



            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;

            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            for (int i = 0; i < basicData.Rows.Count; i++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;

                    order = GetOrderDetail3(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }


                DataRow dr = basicData.Rows[i];
                string skun = dr["skun"].ToString();
                decimal price = decimal.Parse(dr["price"].ToString());
                int qty = int.Parse(dr["qty"].ToString());

                //跳过为0的qty

                if (qty == 0)
                {
                    continue;
                }
                OrderItem orderItem;

                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }

                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);
            }

            seq = seq + 1; //3.24 添加
            order = GetOrderDetail3(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal totalCashSum = 0;
            string totalCashSql = "select ";
            foreach (Order od in orders)
            {
                totalCashSum += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);
            // Clears the history cache so another workbook or date range on the same day loads
            // fresh history.
            _dtoldsales = null;
            return orders;
        }

        /// <summary>
        /// 从数据库读取订单信息，以便于保存到Tiger系统中
        /// </summary>
        /// <returns></returns>
        public List<Order> GenOrderByAPITable(string vipPO, string trandate)
        {
            // Builds orders from vip_getSalesTableByAPI for one PO and trandate, using 'settle' as
            // the unit price and skipping zero quantities. Rows are taken as they come, with no
            // merging by SKU.
            List<Order> orders;
            //salestable
            string sqlStr = "vip_getSalesTableByAPI '{0}','{1}'";
            string sql = string.Format(sqlStr, SqlText(vipPO), SqlText(trandate));
            // Deal codes become trandate as yyyyMMdd followed by the VIP PO, then a space and the
            // batch number. trandate must parse with Convert.ToDateTime, or the method throws
            // before the query runs.
            string po = Convert.ToDateTime(trandate).ToString("yyyyMMdd") + vipPO;//po


            DataTable accountData = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];

            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;

            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            decimal total11=0;
            string totalCashSql;
 
            //vip金额、数量
            for (int a = 0; a < accountData.Rows.Count; a++)
            {
                
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;
                    order = GetOrderDetail3(order, seq, po);
                    orders.Add(order);

                    order = new Order();
                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }

                DataRow dataRow = accountData.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["settle"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());
                if(qty==0)
                {
                    continue;
                }
                OrderItem orderItem;

                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }
                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);

                // total11 accumulates settle × qty over the items actually added.
                total11 += price * qty;
            }

            seq = seq + 1; //3.24 添加
            order = GetOrderDetail3(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal totalCashSum = 0;
            totalCashSql = "select ";
            foreach (Order od in orders)
            {
                totalCashSum += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);

            // Clears the history cache in the same way as the Excel builders.
            _dtoldsales = null;
            return orders;
        }

        /// <summary>
        /// 将Excel中的销售按当日及累计写入销售历史
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="campaignID"></param>
        /// <param name="insertDate"></param>
        public void insertExcelDate(string fileName, string campaignID, string insertDate)
        {
            // Writes two views of a cumulative sheet to sales history, both stamped with
            // insertDate: per-SKU day increments through INS_vipsaleHistory_byday, and per-SKU
            // cumulative figures through INS_vipsaleHistory. History is read directly here, not
            // through the _dtoldsales cache.
            string startTimeSql = "getCampaignStartTime '" + SqlText(campaignID) + "'";
            // The campaign start date comes from the 'date' column of getCampaignStartTime and
            // bounds the history read. A campaign with no row makes Rows[0] throw before anything
            // is written.
            string startDate = DBClient.GetDBData(startTimeSql, Tools.tiger13eshopconn).Tables[0].Rows[0]["date"].ToString();
            string historySql = "unionmall_getVIPposhis_new2 'CID26','" + SqlText(startDate) + "','" + SqlText(insertDate) + "','0','" + SqlText(campaignID) + "'";
            DataTable history = DBClient.GetDBData(historySql, Tools.tiger0).Tables[0];
            DataSet chines = this.ConvertDT(fileName);
            DataRow[] allData = chines.Tables["sheet$"].Select();

            //当日销售
            DataTable dayData = new DataTable();
            dayData.Columns.Add("skun");
            dayData.Columns.Add("price");
            dayData.Columns.Add("qty");

            //累计销售
            DataTable totalData = new DataTable();
            totalData.Columns.Add("skun");
            totalData.Columns.Add("price");
            totalData.Columns.Add("qty");

            foreach (DataRow dr in allData)
            {
                string skun = dr["条形码"].ToString();
                skun = Tools.Instance.ChangeBarcodeSkun_new(skun);
                System.Diagnostics.Debug.WriteLine(skun);
                // History is matched by sdskun, and only the first matching row counts.
                DataRow[] oldRows = history.Select("sdskun ='" + skun + "'");
                int oldQty = 0;
                decimal oldPrice = default(decimal);
                if (oldRows.Length != 0)
                {
                    oldQty = int.Parse(oldRows[0]["quty"].ToString());
                    oldPrice = decimal.Parse(oldRows[0]["amount"].ToString());
                }
                decimal dayAmount = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString()) - oldPrice;
                int excelQty = int.Parse(dr["总销售量（未扣拒退）"].ToString());
                // The day increment follows the same rule as GenOrder3: 1000 for 10 against
                // history of 600 for 6 gives 4 units at 100.
                int dayQty = excelQty - 0 - oldQty;
                decimal dayPrice = dayQty != 0 ? dayAmount / dayQty : 0;
                decimal excelAmount = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString());
                // allQty and allPrice are the sheet's own cumulative figures: 1000 over 10 units
                // gives 100 per unit.
                int allQty = excelQty - 0;
                decimal allPrice = allQty != 0 ? excelAmount / allQty : 0;

                // totalData is meant to hold cumulative figures. A new SKU is seeded with the
                // cumulative figures, and a repeated SKU is merged using allQty and allPrice.
                DataRow[] totalRows = totalData.Select("skun='" + skun + "'");
                if (totalRows.Length != 0)
                {
                    if (dayQty != 0)
                    {
                        if (int.Parse(totalRows[0]["qty"].ToString()) + dayQty != 0)
                        {
                            decimal newprice = (decimal.Parse(totalRows[0]["price"].ToString()) * int.Parse(totalRows[0]["qty"].ToString()) + allPrice * allQty) / (int.Parse(totalRows[0]["qty"].ToString()) + allQty);
                            int newqty = int.Parse(totalRows[0]["qty"].ToString()) + allQty;
                            totalRows[0]["price"] = newprice;
                            totalRows[0]["qty"] = newqty;
                        }
                        else
                        {
                            totalRows[0]["price"] = 0;
                            totalRows[0]["qty"] = 0;
                        }
                    }
                }
                else if (dayQty != 0)
                {
                    DataRow newDr = totalData.NewRow();
                    newDr["skun"] = skun;
                    newDr["price"] = allPrice;
                    newDr["qty"] = allQty;
                    totalData.Rows.Add(newDr);
                }

                // Day rows merge exactly as in GenOrder3, restoring history for repeated SKUs and
                // zeroing a row whose merged quantity would be 0.
                DataRow[] dayRows = dayData.Select("skun='" + skun + "'");
                if (dayRows.Length != 0)
                {
                    dayQty += oldQty;
                    dayAmount += oldPrice;
                    dayPrice = dayQty != 0 ? dayAmount / dayQty : 0;
                    if (dayQty != 0)
                    {
                        if (int.Parse(dayRows[0]["qty"].ToString()) + dayQty != 0)
                        {
                            decimal newprice = (decimal.Parse(dayRows[0]["price"].ToString()) * int.Parse(dayRows[0]["qty"].ToString()) + dayPrice * dayQty) / (int.Parse(dayRows[0]["qty"].ToString()) + dayQty);
                            int newqty = int.Parse(dayRows[0]["qty"].ToString()) + dayQty;
                            dayRows[0]["price"] = newprice;
                            dayRows[0]["qty"] = newqty;
                        }
                        else
                        {
                            dayRows[0]["price"] = 0;
                            dayRows[0]["qty"] = 0;
                        }
                    }
                }
                else if (dayQty != 0)
                {
                    DataRow newDr = dayData.NewRow();
                    newDr["skun"] = skun;
                    newDr["price"] = dayPrice;
                    newDr["qty"] = dayQty;
                    dayData.Rows.Add(newDr);
                }
            }

            decimal excelTotal = 0;
            decimal dayTotal = 0;
            decimal historyTotal = 0;
            foreach (DataRow dr in allData)
            {
                decimal amount = decimal.Parse(dr["销售额(扣满减未扣拒退)"].ToString());
                excelTotal += amount;
            }
            foreach (DataRow dr in dayData.Rows)
            {
                dayTotal += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }
            foreach (DataRow dr in history.Rows)
            {
                historyTotal += decimal.Parse(dr["amount"].ToString());
            }

            foreach (DataRow dr in dayData.Rows)
            {
                // Day increments are written before cumulative rows. Each insert is a separate
                // call, so a failure part-way leaves the earlier rows written.
                insertsaleshis_byday(campaignID, dr["skun"].ToString(), dr["qty"].ToString(), dr["price"].ToString(), insertDate);
            }
            foreach (DataRow dr in totalData.Rows)
            {
                insertsaleshis(campaignID, dr["skun"].ToString(), dr["qty"].ToString(), dr["price"].ToString(), insertDate);
            }
        }

        /// <summary>
        /// 按SKU汇总表生成订单
        /// </summary>
        /// <param name="onlysku"></param>
        public List<Order> genOrderByDateTable(DataTable onlysku)
        {
            // Expects columns skun, price and qty, with the PO in the first column of the first
            // row; an empty table throws. Deal codes are today's yyyyMMdd plus that PO, a space
            // and the batch number.
            List<Order> orders;
            string PO = onlysku.Rows[0][0].ToString();
            string trandate = DateTime.Today.ToString("yyyyMMdd") + PO;

            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            decimal total11=0;
            string totalCashSql;
 
            //vip金额、数量
            for (int a = 0; a < onlysku.Rows.Count; a++)
            {
                
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;
                    order = GetOrderDetail3(order, seq, trandate);
                    orders.Add(order);

                    order = new Order();
                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }

                DataRow dataRow = onlysku.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());
                if(qty==0)
                {
                    continue;
                }
                OrderItem orderItem;

                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }
                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);

                total11 += price * qty;
            }

            seq = seq + 1; //3.24 添加
            order = GetOrderDetail3(order, seq, trandate); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal totalCashSum = 0;
            totalCashSql = "select ";
            foreach (Order od in orders)
            {
                totalCashSum += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);

            _dtoldsales = null;
            return orders;
        }
        //--update sales end----------------

        /// <summary>
        /// 退货订单
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="po"></param>
        /// <returns></returns>
        private List<Order> GenOrder_true(DataSet ds, string po)
        {
            // Aggregates vip_getsalesdata rows by skun into a weighted average using npri as the
            // price, skipping zero quantities. The items are then batched with GetOrderDetail4.
            List<Order> orders = new List<Order>();

            DataTable basicData = new DataTable();
            basicData.Columns.Add("skun");
            basicData.Columns.Add("price");
            basicData.Columns.Add("qty");

            DataRow[] allData = Tiger.Common.DBClient.GetDBData("vip_getsalesdata", Tools.tiger13eshopconn).Tables[0].Select();


            foreach (DataRow dr in allData)
            {
                string skun = dr["skun"].ToString();
                int oldsqty = default(int);
                decimal oldsprice = default(decimal);
                int jxsqty = int.Parse(dr["qty"].ToString());
                int sqty = jxsqty - 0 - oldsqty;//最后计算销售
                decimal price = decimal.Parse(dr["npri"].ToString());

                if (sqty != 0)
                {
                    DataRow[] sameSkuRows = basicData.Select("skun='" + skun + "'");
                    if (sameSkuRows.Length != 0)
                    {
                        // Same weighted merge as the other builders: 3 units at 10 plus 1 unit at
                        // 14 give 4 units at 11.
                        sameSkuRows[0]["price"] = ((decimal.Parse(sameSkuRows[0]["price"].ToString()) * int.Parse(sameSkuRows[0]["qty"].ToString()) + price * sqty) / (int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty));
                        sameSkuRows[0]["qty"] = (int.Parse(sameSkuRows[0]["qty"].ToString()) + sqty);
                    }
                    else
                    {
                        DataRow newRow = basicData.NewRow();
                        newRow["skun"] = skun;
                        newRow["price"] = price;
                        newRow["qty"] = sqty;
                        basicData.Rows.Add(newRow);
                    }
                }
            }


            decimal total11 = 0;
            decimal total111;
            foreach (DataRow dr in allData)
            {
                total111 = decimal.Parse(dr["npri"].ToString()) * int.Parse(dr["qty"].ToString());
                total11 += total111;
            }
            total11 = 0;
            foreach (DataRow dr in basicData.Rows)
            {
                total11 += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }


            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            for (int a = 0; a < basicData.Rows.Count; a++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;

                    order = GetOrderDetail4(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }


                DataRow dataRow = basicData.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());

                //跳过为0的qty

                if (qty == 0)
                {
                    continue;
                }
                OrderItem orderItem;
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }

                orderItem = GetOrderItem(skun, qty, price);

                order.item_list.Add(orderItem);
            }

            seq = seq + 1; //3.24 添加
            order = GetOrderDetail4(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal totalCashSum = 0;
            string totalCashSql = "select ";
            foreach (Order od in orders)
            {
                totalCashSum += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);
            return orders;
        }
        //---update sales start---------------
        /// <summary>
        /// 退货订单
        /// </summary>
        /// <param name="po"></param>
        /// <returns></returns>
        private List<Order> GenOrder_true_tiger(string po)
        {
            // Loads one esordd transaction. Quantities of type 'R' are negated, and rows are
            // sorted by odtype so each type forms one run. A new order starts at every type change
            // as well as at every 200 items, so the types never share a deal code. Needs at least
            // one detail row and a header row in esordh, otherwise Rows[0] throws.
            List<Order> orders = new List<Order>();

            DataTable salesData = new DataTable();
            string sql = string.Format("SELECT skun=odskun,price=odfpri,qty=CASE WHEN odtype='R' THEN -odquty ELSE odquty END,type=odtype FROM esordd(NOLOCK) WHERE odtxnt='{0}' ORDER BY odtype", SqlText(po));
            salesData = Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];
            sql = string.Format("select * from esordh where ohtxnt = '{0}'", SqlText(po));
            DataTable header = Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];

            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            order.pay_time = header.Rows[0]["ohpdat"].ToString();
            order.create_time = header.Rows[0]["ohcdat"].ToString();
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            string type = salesData.Rows[0]["type"].ToString();

            for (int a = 0; a < salesData.Rows.Count; a++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;

                    order = GetOrderDetail4(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                    order.pay_time = header.Rows[0]["ohpdat"].ToString();
                    order.create_time = header.Rows[0]["ohcdat"].ToString();
                }


                DataRow dataRow = salesData.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());
                string oritype = dataRow["type"].ToString();
                // On a type change the current order is closed and numbered, then the next one
                // starts. seq keeps counting across both kinds of split, so 3 rows of one type
                // followed by 2 of another give 'po 1' and 'po 2'.
                if (type != oritype)
                {
                    seq = seq + 1;

                    order = GetOrderDetail4(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                    type = oritype;
                    order.pay_time = header.Rows[0]["ohpdat"].ToString();
                    order.create_time = header.Rows[0]["ohcdat"].ToString();
                }
                //跳过为0的qty

                if (qty == 0)
                {
                    continue;
                }
                OrderItem orderItem;
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }

                orderItem = GetOrderItem(skun, qty, price);

                order.item_list.Add(orderItem);
            }

            seq = seq + 1; //3.24 添加
            order = GetOrderDetail4(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal totalCashSum = 0;
            string totalCashSql = "select ";
            foreach (Order od in orders)
            {
                totalCashSum += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);
            return orders;
        }
        /// <summary>
        /// 促销费用
        /// </summary>
        /// <param name="po"></param>
        /// <returns></returns>
        private List<Order> GenPromoOrder_true_tiger(string po)
        {
            // Loads and splits by type like GenOrder_true_tiger, but returns an empty list when
            // the transaction has no rows. It reads no header and finalises each order with
            // GetOrderDetail5.
            List<Order> orders = new List<Order>();

            DataTable salesData = new DataTable();
            string sql = string.Format("SELECT skun=odskun,price=odfpri,qty=CASE WHEN odtype='R' THEN -odquty ELSE odquty END,type=odtype FROM esordd(NOLOCK) WHERE odtxnt='{0}' ORDER BY odtype", SqlText(po));
            salesData = Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];
            if (salesData.Rows.Count == 0)
                return orders;
            orders = new List<Order>();
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            string type = salesData.Rows[0]["type"].ToString();

            for (int a = 0; a < salesData.Rows.Count; a++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;

                    order = GetOrderDetail5(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }


                DataRow dataRow = salesData.Rows[a];
                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());
                string oritype = dataRow["type"].ToString();
                if (type != oritype)
                {
                    seq = seq + 1;

                    order = GetOrderDetail5(order, seq, po); //seq 3.24添加

                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                    type = oritype;
                }

                //跳过为0的qty

                if (qty == 0)
                {
                    continue;
                }
                OrderItem orderItem;
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }

                orderItem = GetOrderItem(skun, qty, price);

                order.item_list.Add(orderItem);
            }

            seq = seq + 1; //3.24 添加
            order = GetOrderDetail5(order, seq, po); //seq sqn 3.24修改

            if (order.item_list.Count > 0)
                orders.Add(order);

            decimal totalCashSum = 0;
            string totalCashSql = "select ";
            foreach (Order od in orders)
            {
                totalCashSum += od.totalCash;
                totalCashSql = totalCashSql + od.totalCash.ToString() + "+";
            }
            totalCashSql = totalCashSql.Substring(0, totalCashSql.Length - 1);
            return orders;
        }

        /// <summary>
        /// 追踪转退订单
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="po"></param>
        /// <returns></returns>
        private List<Order> GenReturnOrder(DataSet ds, string po)
        {
            // Builds return orders from rows of 'sheet$' with a non-zero 拒退量. The quantity is
            // negated, and the SKU is the barcode's first 8 characters, then '001', then its last
            // 4. Example: 1234567890123 gives 12345678 + 001 + 0123 = 123456780010123, which is 15
            // characters. The price header is '售价 ' with a trailing space and must match it.
            List<Order> orders = new List<Order>();
            DataTable basicData = new DataTable();
            basicData.Columns.Add("skun");
            basicData.Columns.Add("price");
            basicData.Columns.Add("qty");
            DataRow[] refunddatas = ds.Tables["sheet$"].Select("拒退量<>0");//退
            decimal sales;
            foreach (DataRow dr in refunddatas)
            {
                string skun = dr["条形码"].ToString();

                skun = SystemFunction.Left(skun, 8) + "001" + SystemFunction.Right(skun, 4);
                int oldqty = 0;
                decimal oldprice = default(decimal);
                int bulangqty = -int.Parse(dr["拒退量"].ToString()) - oldqty;
                decimal price = decimal.Parse(dr["售价 "].ToString());
                if (bulangqty != 0)
                {
                    DataRow[] exdr = basicData.Select("skun='" + skun + "'");
                    if (exdr.Length != 0)
                    {
                        // Negative quantities merge with the same weighted formula: −2 at 50 plus
                        // −3 at 60 give −5 at (−100 − 180)/−5 = 56.
                        exdr[0]["price"] = ((decimal.Parse(exdr[0]["price"].ToString()) * int.Parse(exdr[0]["qty"].ToString()) + price * bulangqty) / (int.Parse(exdr[0]["qty"].ToString()) + bulangqty));
                        exdr[0]["qty"] = (int.Parse(exdr[0]["qty"].ToString()) + bulangqty);
                    }
                    else
                    {
                        DataRow newDr = basicData.NewRow();
                        newDr["skun"] = skun;
                        newDr["price"] = price;
                        newDr["qty"] = bulangqty;
                        basicData.Rows.Add(newDr);
                    }
                }
            }

            sales = default(decimal);

            foreach (DataRow dr in refunddatas)
            {
                decimal total11 = decimal.Parse(dr["拒收金额"].ToString()) + decimal.Parse(dr["退货金额"].ToString());
                sales += total11;
            }
            sales = default(decimal);
            foreach (DataRow dr in basicData.Rows)
            {
                sales += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }
            orders = new List<Order>();

            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seq = 0; //序号 3.24添加
            DateTime BusinessDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            for (int a = 0; a < basicData.Rows.Count; a++)
            {
                if (order.item_list.Count >= 200)
                {
                    seq = seq + 1;
                    order = GetOrderDetail3(order, seq, po); //seq 3.24添加
                    orders.Add(order);

                    order = new Order();

                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }

                DataRow dataRow = basicData.Rows[a];

                string skun = dataRow["skun"].ToString();
                decimal price = decimal.Parse(dataRow["price"].ToString());
                int qty = int.Parse(dataRow["qty"].ToString());

                OrderItem orderItem;
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    order.genOrderError = "找不到款号";

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + skun);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会 运行拉单时出错", builder.ToString());
                }
                orderItem = GetOrderItem(skun, qty, price);
                order.item_list.Add(orderItem);
            }
            seq = seq + 1;
            order = GetOrderDetail3(order, seq, po);
            if (order.item_list.Count > 0)
                orders.Add(order);
            decimal total2 = 0;
            foreach (Order od in orders)
            {
                total2 += od.totalCash;
            }
            return orders;
        }

        /// <summary>
        /// 从历史销售中取期数内的信息，也就是vip销售单据里的销售和数量
        /// </summary>
        /// <param name="posshop"></param>
        /// <param name="skun"></param>
        /// <param name="fdat"></param>
        /// <param name="tdat"></param>
        /// <returns></returns>
        private DataTable filterSkunQty(string posshop, string skun, string fdat, string tdat, int endInvo)
        {
            // Returns a copy of the cached history rows for one SKU, in the same schema. The
            // procedure runs only when the cache is null or was loaded on another day of the
            // month. Otherwise the cached table is reused even if posshop, the dates or endInvo
            // differ, so a caller that changes the range must set _dtoldsales to null first.
            string proc = string.Format("unionmall_getVIPposhis_new '{0}','{1}','{2}',{3}", posshop, fdat, tdat, endInvo);
            if (_dtoldsales == null || _date != DateTime.Now.Day)
            {
                _dtoldsales = DBClient.GetDBData(proc, Tools.tiger0).Tables[0];
                _date = DateTime.Now.Day;
            }
            // Clone copies only the schema. Matching rows are copied field by field, so the caller
            // gets a separate table and the cache is not changed through it.
            DataTable dt = _dtoldsales.Clone();
            DataRow[] drs = _dtoldsales.Select("sdskun ='" + skun + "'");
            foreach (DataRow dr in drs)
            {
                DataRow newDr = dt.NewRow();
                newDr["sdskun"] = dr["sdskun"];
                newDr["quty"] = dr["quty"];
                newDr["amount"] = dr["amount"];
                dt.Rows.Add(newDr);
            }
            return dt;
        }

        /// <summary>
        /// Adds campaignID to the unionmall_getVIPposhis_new2 call. This overload shares the same
        /// cache field, so a table loaded by either overload is returned by the other on the same
        /// day.
        /// </summary>
        private DataTable filterSkunQty(string posshop, string skun, string fdat, string tdat, int endInvo, int campaignID)
        {
            string proc = string.Format("unionmall_getVIPposhis_new2 '{0}','{1}','{2}',{3},{4}", posshop, fdat, tdat, endInvo, campaignID);
            if (_dtoldsales == null || _date != DateTime.Now.Day)
            {
                _dtoldsales = DBClient.GetDBData(proc, Tools.tiger0).Tables[0];
                _date = DateTime.Now.Day;
            }
            DataTable dt = _dtoldsales.Clone();
            DataRow[] drs = _dtoldsales.Select("sdskun ='" + skun + "'");
            foreach (DataRow dr in drs)
            {
                DataRow newDr = dt.NewRow();
                newDr["sdskun"] = dr["sdskun"];
                newDr["quty"] = dr["quty"];
                newDr["amount"] = dr["amount"];
                dt.Rows.Add(newDr);
            }
            return dt;
        }

        /// <summary>
        /// 生成订单明细
        /// </summary>
        /// <param name="skun"></param>
        /// <param name="qty"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        private OrderItem GetOrderItem(string skun, int qty, decimal price)
        {
            // A negative quantity carries a negated price rounded to 4 decimals. For example, qty
            // −2 at 50 gives a RetailPrice of −50. The GetOrderDetail variants multiply by |qty|,
            // so that item adds −100 to totalCash.
            OrderItem orderItem = new OrderItem();
            orderItem.item_AdjustPrice = default(decimal);
            orderItem.promotionID = string.Empty;
            orderItem.item_code = skun;
            orderItem.item_Count = qty;
            orderItem.item_DetailLink = string.Empty;
            orderItem.item_name = string.Empty;
            orderItem.item_RetailPrice = decimal.Round((qty < 0 ? -price : price), 4);
            orderItem.skun = orderItem.item_code;
            return orderItem;
        }

        /// <summary>
        /// 更改Order的其他相关参数
        /// </summary>
        /// <param name="order"></param>
        /// <param name="seqn"></param>
        /// <returns></returns>
        private Order GetOrderDetail(Order order, int seqn,string PO)
        {
            // Finalises a batch with deal_code 'PO seq', shop CID26, crid 999, fixed buyer and
            // delivery fields, and create and pay times of now. totalCash = Σ price × |qty|.
            // SaveOrder uses create_time for the campaign date check and as the sales date, and
            // passes shop and crid to GenCrctdr.
            order.deal_code = PO + " " + seqn.ToString();
            order.shop = "CID26";
            order.crid = "999";
            order.employee = "opsuser";
            order.buyer_name = "vip@mall.example";
            order.buyer_uin = "vip@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); ;
            order.cuponfee = default(decimal); ;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = default(decimal);
            order.pay_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "vip@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "vip@mall.example";
            order.totalCash = default(decimal);
            foreach (OrderItem orderItem in order.item_list)
            {
                // Example: 3 units at 50 and a return item of −2 (price −50) give 150 − 100 = 50.
                // An order whose items cancel to 0 is skipped by SaveOrder.
                order.totalCash += orderItem.item_RetailPrice * Math.Abs(orderItem.item_Count);
            }
            return order;
        }

        /// <summary>
        /// Same as GetOrderDetail except that both timestamps are a fixed literal rather than the
        /// current time.
        /// </summary>
        private Order GetOrderDetail2(Order order, int seqn, string PO)
        {
            order.deal_code = PO + " " + seqn.ToString();
            order.shop = "CID26";
            order.crid = "999";
            order.employee = "opsuser";
            order.buyer_name = "vip@mall.example";
            order.buyer_uin = "vip@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = "2015-05-03 00:00:00";
            order.cuponfee = default(decimal);
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = default(decimal);
            order.pay_time = "2015-05-03 00:00:00";
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "vip@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "vip@mall.example";
            order.totalCash = default(decimal);
            foreach (OrderItem orderItem in order.item_list)
            {
                order.totalCash += orderItem.item_RetailPrice * Math.Abs(orderItem.item_Count);
            }
            return order;
        }

        /// <summary>
        /// Uses crid 888, with create and pay times at midnight yesterday, so sales built through
        /// it are dated to the previous day whatever time the run happens.
        /// </summary>
        private Order GetOrderDetail3(Order order, int seqn,  string PO)
        {
            order.deal_code = PO + " " + seqn.ToString();
            order.shop = "CID26";
            order.crid = "888";
            order.employee = "opsuser";
            order.buyer_name = "vip@mall.example";
            order.buyer_uin = "vip@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd")+ " 00:00:00"; ;
            order.cuponfee = default(decimal); ;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = default(decimal);
            order.pay_time = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00";
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "vip@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "vip@mall.example";
            order.totalCash = default(decimal);
            foreach (OrderItem orderItem in order.item_list)
            {
                order.totalCash += orderItem.item_RetailPrice * Math.Abs(orderItem.item_Count);
            }
            return order;
        }
        /// <summary>
        /// Uses crid 999 with midnight-yesterday timestamps. It finalises esordd refund orders and
        /// GenOrder_true batches.
        /// </summary>
        private Order GetOrderDetail4(Order order, int seqn, string PO)
        {
            order.deal_code = PO + " " + seqn.ToString();
            order.shop = "CID26";
            order.crid = "999";
            order.employee = "opsuser";
            order.buyer_name = "vip@mall.example";
            order.buyer_uin = "vip@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00"; ;
            order.cuponfee = default(decimal); ;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = default(decimal);
            order.pay_time = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00";
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "vip@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "vip@mall.example";
            order.totalCash = default(decimal);
            foreach (OrderItem orderItem in order.item_list)
            {
                order.totalCash += orderItem.item_RetailPrice * Math.Abs(orderItem.item_Count);
            }
            return order;
        }

        /// <summary>
        /// Uses crid 111 with midnight-yesterday timestamps. It finalises promotion orders from
        /// GenPromoOrder_true_tiger.
        /// </summary>
        private Order GetOrderDetail5(Order order, int seqn, string PO)
        {
            order.deal_code = PO + " " + seqn.ToString();
            order.shop = "CID26";
            order.crid = "111";
            order.employee = "opsuser";
            order.buyer_name = "vip@mall.example";
            order.buyer_uin = "vip@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00"; ;
            order.cuponfee = default(decimal); ;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = default(decimal);
            order.pay_time = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00";
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "vip@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "vip@mall.example";
            order.totalCash = default(decimal);
            foreach (OrderItem orderItem in order.item_list)
            {
                order.totalCash += orderItem.item_RetailPrice * Math.Abs(orderItem.item_Count);
            }
            return order;
        }

        public OrderController MyController
        {
            get
            {
                // Created on first access and reused for the rest of the instance's life.
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        /// <summary>
        /// 保存订单及销售
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="PO"></param>
        /// <param name="trandate"></param>
        private void SaveOrder(List<Order> orders, string PO = "", string trandate = "")
        {
            string logMailMsg = string.Empty;
            {
                Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
                decimal total1 = 0;

                Log("VIP唯品会拉单程序开始:");
                foreach (Order item in orders)
                {
                    int index = orders.IndexOf(item);
                    // An order is saved only if it has no genOrderError, has items, has a non-zero
                    // totalCash, has a create_time accepted by Tools.Instance.checkDate, and has a
                    // deal_code not in OrderController.SucceedOrderList. Orders with a totalCash
                    // of 0 are passed over without a log entry.
                    if (string.IsNullOrEmpty(item.genOrderError) && item.item_list.Count > 0)
                    {
                        if (item.totalCash != 0)
                        {
                            //check是否在营销活动日期之内
                            if (Tools.Instance.checkDate(DateTime.Parse(item.create_time)))
                            {
                                //跳过已成功的订单
                                if (!OrderController.SucceedOrderList.Contains(item.deal_code))
                                {
                                    //取上次成功生成的订单ID，如果没有则新生成
                                    string genOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(VIPSetting.UNION_MALL_ID, item.deal_code);
                                    // A deal code that already has a generated order ID is not
                                    // saved again; instead it is added to SucceedOrderList so
                                    // later calls skip it before the lookup. A deal code without
                                    // an ID gets a new ID, its order record, its sales transaction
                                    // and a GenCrctdr run for its date, shop and crid.
                                    if (string.IsNullOrEmpty(genOrderID))
                                    {
                                        genOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();

                                                Log("VIP唯品会拉单开始:" + genOrderID + ":" + item.deal_code);
                                                MyController.SaveOrder(item, genOrderID, VIPSetting.UNION_MALL_ID);

                                                Log("VIP唯品会拉单完成:" + genOrderID + ":" + item.deal_code);

                                                Log("VIP唯品会拉销售开始:" + genOrderID + ":" + item.deal_code);

                                                MyController.SaveSaleTransection(item, genOrderID);
                                                Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Parse(item.create_time).Date, item.shop, item.crid);



                                                Log("VIP唯品会拉销售完成:" + genOrderID + ":" + item.deal_code);
                                                string vippo = PO;
                                                //有订单插入，置销售订单完成

                                                string updateVipPro = string.Format("unionmall_SavVIPDataD_2 '{0}','{1}','{2}','{3}'", SqlText(vippo), DateTime.Parse(item.create_time).Date, genOrderID, SqlText(trandate));

                                                // unionmall_SavVIPDataD_2 records the saved order
                                                // against the VIP PO, the sales date, the new order
                                                // ID and trandate. When PO is non-empty it is
                                                // appended again as a fifth argument; with the
                                                // default empty PO the call has four arguments.
                                                if (PO != "")
                                                {
                                                    updateVipPro = updateVipPro + ",'"+SqlText(PO)+"'";
                                                }
                                                Tiger.Common.DBClient.NonQuery(updateVipPro);
                                                total1 += item.totalCash;
                                    }

                                    else
                                    {
                                        OrderController.SucceedOrderList.Add(item.deal_code);
                                    }
                                }
                            }
                            else
                            {
                                // Orders dated outside the range accepted by checkDate are logged
                                // with flag "F" and added to the error mail text instead of being
                                // saved.
                                Log("VIP唯品会拉单错误信息：" + item.deal_code + ":" + item.create_time + "超过结算日期", "F");
                                logMailMsg += string.Format("VIP唯品会拉单错误信息：{0}:{1}超过结算日期<br>", item.deal_code, item.create_time);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(item.genOrderError))
                        {
                            Log("VIP唯品会拉单错误信息：" + item.deal_code + ":" + item.genOrderError, "F");
                            logMailMsg += string.Format("VIP唯品会拉单错误信息：{0}:{1}<br>", item.deal_code, item.genOrderError);
                        }
                        else if (item.item_list.Count == 0)
                        {
                            Log("VIP唯品会拉单信息：对比后没有销售记录 " + item.deal_code + ":" + item.genOrderError, "F");
                            logMailMsg += string.Format("VIP唯品会拉单信息：对比后没有销售记录：{0}:{1}<br>", item.deal_code, item.genOrderError);
                        }
                    }
                    if (!string.IsNullOrEmpty(logMailMsg))
                    {
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会拉单错误信息", logMailMsg);
                    }
                }
                if (total1 != 0)
                {
                    TimeSpan ts = DateTime.Now - processTime;

                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>VIP唯品会拉单完成:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("日期:" + orders[0].create_time);
                    builder.AppendLine("</br>");
                    builder.AppendLine("总销售数：" + total1.ToString());
                    builder.AppendLine("</br>");
                    builder.AppendLine("拉单总数：" + orders.Count.ToString());
                    builder.AppendLine("</br>");
                    builder.AppendLine(" 耗时:" + ts.Minutes.ToString());
                    builder.AppendLine("</br>");
                    builder.AppendLine(" 开始时间：" + processTime.ToString());
                    builder.AppendLine("</br>");
                    builder.AppendLine(" 结束时间：" + DateTime.Now.ToString());
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人:" + Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号:" + Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");
                }
                Log("VIP唯品会拉单程序结束:");
            }
        }

        /// <summary>
        /// 置下载完成状态
        /// </summary>
        private void completeDownloadOrderByAPI(string trandate,string PO)
        {
            // Arguments go as trandate then PO, the reverse of the vip_doDownLoadOrder order.
            string sqlStr = "VIP_completeDownload '{0}','{1}'";
            string sql = string.Format(sqlStr, SqlText(trandate), SqlText(PO));

            DBClient.NonQuery(sql, Tools.tiger13eshopconn);
        }

        private void SaveVIPDataH(string brandID, string trandate)
        {
            // Called from DownLoadOrderByAPI; DownloadOrderByProc supplies an empty brandID.
            string sqlStr = "unionmall_SavVIPDataH_new '{0}','{1}'";
            string sql = string.Format(sqlStr, SqlText(brandID), SqlText(trandate));

            DBClient.NonQuery(sql, Tools.tiger13eshopconn);
        }
        /// <summary>
        /// 下载销售订单
        /// </summary>
        private DataTable GetDownLoadProc()
        {
            // Returns the first table of um_getvipproc. DownloadOrderByProc reads its PO and
            // trandate columns.
            string sqlStr = "um_getvipproc";
            DataTable dsResult = DBClient.GetDBData(sqlStr, Tools.tiger13eshopconn).Tables[0]; 
            return dsResult;
        }
        #endregion

        /// <summary>
        /// 保存退单及促销费用的销售
        /// </summary>
        private void SaveOrder_tiger(List<Order> orders, string po)
        {
            // Books sales only. Unlike SaveOrder, it creates no order record and generates no ID:
            // the transaction number po is passed to SaveSaleTransection as the order ID. The same
            // validity, totalCash, date and SucceedOrderList filters apply.
            string logMailMsg = string.Empty;

            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            decimal total1 = 0;

            Log("VIP唯品会拉单程序开始:");
            foreach (Order item in orders)
            {
                //跳过无款号的订单
                if (string.IsNullOrEmpty(item.genOrderError) && item.item_list.Count > 0)
                {
                    if (item.totalCash != 0)
                    {
                        //check是否在营销活动日期之内
                        if (Tools.Instance.checkDate(DateTime.Parse(item.create_time)))
                        {
                            //跳过已成功的订单
                            if (!OrderController.SucceedOrderList.Contains(item.deal_code))
                            {
                                string genOrderID = "";
                                if (string.IsNullOrEmpty(genOrderID))
                                {
                                    genOrderID = po;

                                    MyController.SaveSaleTransection(item, genOrderID);
                                    // GenCrctdr runs once per booked order, for that order's date,
                                    // shop and crid.
                                    Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Parse(item.create_time).Date, item.shop, item.crid);

                                    Log("VIP唯品会拉销售完成:" + genOrderID + ":" + item.deal_code);
                                    total1 += item.totalCash;
                                }
                                else
                                {
                                    OrderController.SucceedOrderList.Add(item.deal_code);
                                }
                            }
                        }
                        else
                        {
                            Log("VIP唯品会拉单错误信息：" + item.deal_code + ":" + item.create_time + "超过结算日期", "F");
                            logMailMsg += string.Format("VIP唯品会拉单错误信息：{0}:{1}超过结算日期<br>", item.deal_code, item.create_time);
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(item.genOrderError))
                    {
                        Log("VIP唯品会拉单错误信息：" + item.deal_code + ":" + item.genOrderError, "F");
                        logMailMsg += string.Format("VIP唯品会拉单错误信息：{0}:{1}<br>", item.deal_code, item.genOrderError);
                    }
                    else if (item.item_list.Count == 0)
                    {
                        Log("VIP唯品会拉单信息：对比后没有销售记录 " + item.deal_code + ":" + item.genOrderError, "F");
                        logMailMsg += string.Format("VIP唯品会拉单信息：对比后没有销售记录：{0}:{1}<br>", item.deal_code, item.genOrderError);
                    }
                }
                if (!string.IsNullOrEmpty(logMailMsg))
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VIPSetting.UNION_MALL_ID, "C"), "VIP唯品会拉单错误信息", logMailMsg);
                }
            }
            Log("VIP唯品会拉单程序结束:");
        }

        /// <summary>
        /// 插入金额，并去重复
        /// </summary>
        /// <param name="campaignID"></param>
        /// <param name="skun"></param>
        /// <param name="qty"></param>
        /// <param name="price"></param>
        private void insertsaleshis(string campaignID, string skun, string qty, string price, string datetime)
        {

            // All five values are sent as quoted, escaped strings, including quantity and price.
            // The procedure receives the text exactly as it was stored in the DataTable.
            string sqlStr = "INS_vipsaleHistory '{0}','{1}','{2}','{3}','{4}'";
            string sql = string.Format(sqlStr, SqlText(campaignID), SqlText(skun), SqlText(qty), SqlText(price), SqlText(datetime));

            DBClient.NonQuery(sql, Tools.tiger13eshopconn);

        }
        private void insertsaleshis_byday(string campaignID, string skun, string qty, string price, string datetime)
        {
            // Same argument layout as insertsaleshis, sent to the per-day history procedure.
            string sqlStr = "INS_vipsaleHistory_byday '{0}','{1}','{2}','{3}','{4}'";
            string sql = string.Format(sqlStr, SqlText(campaignID), SqlText(skun), SqlText(qty), SqlText(price), SqlText(datetime));
            DBClient.NonQuery(sql, Tools.tiger13eshopconn);
        }

        /// <summary>
        /// 取得每日的销售记录
        /// </summary>
        /// <param name="campaignID"></param>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public DataTable getvipsalesDetailbyDay(string campaignID, string datetime)
        {
            // Returns the first table of get_vipsalebydate for the campaign and date.
            string sqlStr1 = "get_vipsalebydate '{0}','{1}'";
            string sql = string.Format(sqlStr1, SqlText(campaignID), SqlText(datetime));
            DataTable data = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];
            return data;

        }

        /// <summary>
        /// 检查是否有挂起的处理
        /// </summary>
        /// <returns></returns>
        public bool CheckSyproc1()
        {
            // Queries syproc_hold through a four-part linked-server name. Any row returns true,
            // and postOrder then runs es_active_salessyproc.
            string getStateProc = "SELECT *  FROM   tiger0.cnselbevo.dbo.syproc_hold";
            DataTable ds = DBClient.GetDBData(getStateProc, Tools.tiger13eshopconn).Tables[0];
            if (ds.Rows.Count > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 检查本店的处理是否已完成
        /// </summary>
        /// <returns></returns>
        public bool CheckSyproc2()
        {
            // Returns true once no syproc row for shop CID26 remains. The in-memory Select repeats
            // the SQL filter. postOrder polls this method until it returns true.
            string getStateProc = "SELECT * FROM   tiger0.cnselbevo.dbo.syproc WITH(NOLOCK) WHERE  prshop = 'CID26'";
            DataTable ds = DBClient.GetDBData(getStateProc, Tools.tiger0).Tables[0];

            DataRow[] select = ds.Select("prshop = 'CID26'");
            if (select.Length != 0)
                return false;
            return true;
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so values fit inside T-SQL string literals, and maps null to
            // an empty string: it's becomes it''s.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

    }
  
}
