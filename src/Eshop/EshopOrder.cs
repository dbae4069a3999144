using System;
using System.Linq;
using System.Text;

using System.Data.SqlClient;
using System.Data;
using UnionMallEntity;
using UnionMallEntity.EsOrderDSTableAdapters;
using Tiger.Common;
using System.Configuration;

namespace UnionMallSync.Eshop
{
    public class EshopOrder : Handler, ISyncOrder
    {
        #region ISyncOrder 成员

        public void Download()
        {
            downloadorder();
        }
        
        public void SaveOrder()
        {
            throw new NotImplementedException();
        }       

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
            throw new NotImplementedException();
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

        public void ReCompleted(string order)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted literal in the SQL text built
        /// by hand. For example, ab'c becomes ab''c. A null value becomes an empty string, which
        /// lets callers pass DataRow values without a null check.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Copies only the point rows of one order from the cloud database to local. No order
        /// tables are written, and no finish or log procedure is called.
        /// </summary>
        public void testDownload(string orderID)
        {
            // ToString throws when the DataAzure key is missing from the config, so the method
            // fails before any query runs.
            string oAzure = ConfigurationManager.AppSettings["DataAzure"].ToString();
            DataSet orderdata = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_detail '"
                + EscapeSql(orderID) + "'", oAzure);
            // The point table is the tenth table (index 9) in the detail result set. The check
            // keeps this method from reading past the end when the procedure returns fewer tables.
            // An order with no point data makes this method a no-op.
            if (orderdata.Tables.Count >= 10)
            {
                // Point rows are sent one at a time. A row that fails is dropped and the loop
                // moves on, so one bad row never stops the rest of the batch.
                try
                {
                    DataTable dt12 = orderdata.Tables[9];
                    string sql12 = "Azuretolocal_downloadneworder_point '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                    for (int i = 0; i < dt12.Rows.Count; i++)
                    {
                        try
                        {
                            // All eight columns are quoted and passed as strings, in column order
                            // 0 to 7. Each value goes through EscapeSql, so a value holding a
                            // quote such as O'Neil is sent as O''Neil. The order of the source
                            // columns must match the procedure's parameter order.
                            string sql13 = string.Format(sql12, EscapeSql(dt12.Rows[i][0].ToString()), EscapeSql(dt12.Rows[i][1].ToString()), EscapeSql(dt12.Rows[i][2].ToString()), EscapeSql(dt12.Rows[i][3].ToString()), EscapeSql(dt12.Rows[i][4].ToString()), EscapeSql(dt12.Rows[i][5].ToString()), EscapeSql(dt12.Rows[i][6].ToString()), EscapeSql(dt12.Rows[i][7].ToString()));
                            Tiger.Common.DBClient.NonQuery(sql13, Tools.tiger13eshopconn);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception oex4) {
                }
            }
        }

        /// <summary>
        /// Runs in two passes over the same detail set. The first pass handles orders listed by
        /// azure_getUserRequireOrder, and the second handles orders whose head is fetched per row
        /// of the market list. Each pass copies nine tables per order, and each table has its own
        /// try block. A failure in one table is mailed and logged, and the other tables still get
        /// their attempt.
        /// </summary>
        public void downloadorder()
        {
            // The market list is read up front, before the first pass. Orders the first pass
            // finishes do not change this list.
            DataTable dtDown = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_Market",
                Tools.tiger13eshopconn).Tables[0];
            string oAzure = ConfigurationManager.AppSettings["DataAzure"].ToString();
            string sql1340 = "azure_getUserRequireOrder";
            // Only column 0 of each row is used, as the order id for the first pass.
            DataTable dt13400 = Tiger.Common.DBClient.GetDBData(sql1340, Tools.tiger13eshopconn).Tables[0];
            DataRow[] drs13400 = dt13400.Select();
            foreach (DataRow dr13400 in drs13400)
            {
                string g13400 = dr13400[0].ToString();
                // This outer catch only logs the order id. The exception message is not kept here,
                // unlike the per-table catches.
                try
                {
                    Log("检查是否已经拉单:" + g13400);
                    System.Diagnostics.Debug.WriteLine(g13400);
                    // sql1121 is always "0", so the empty branch never runs and every listed order
                    // goes through entry.
                    string sql1121 = "0";
                    if (sql1121 == "1")
                    {
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("开始录入" + g13400);
                        Log("开始录入:" + g13400);
                        // The detail procedure must return at least nine tables in a fixed order:
                        // header, lines, payments, invoices, the esordl table, esrciv, mfcont,
                        // mfloca and eslcdi. Reading index 8 throws when fewer come back. In this
                        // pass that lands in the outer catch, and the order is logged only.
                        DataSet ds12 = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_detail '" + EscapeSql(g13400) + "'", oAzure);
                        DataTable dt12 = ds12.Tables[0];
                        DataTable dt22 = ds12.Tables[1];
                        DataTable dt32 = ds12.Tables[2];
                        DataTable dt42 = ds12.Tables[3];
                        DataTable dt52 = ds12.Tables[4];
                        DataTable dt112 = ds12.Tables[5];
                        DataTable dt122 = ds12.Tables[6];
                        DataTable dt132 = ds12.Tables[7];
                        DataTable dt142 = ds12.Tables[8];
                        //传送绩效
                        if (ds12.Tables.Count >= 10)
                        {
                            try
                            {
                                DataTable dt92 = ds12.Tables[9];
                                string sql92 = "Azuretolocal_downloadneworder_point '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                                for (int i = 0; i < dt92.Rows.Count; i++)
                                {
                                    try
                                    {
                                        string sql93 = string.Format(sql92, EscapeSql(dt92.Rows[i][0].ToString()), EscapeSql(dt92.Rows[i][1].ToString()), EscapeSql(dt92.Rows[i][2].ToString()), EscapeSql(dt92.Rows[i][3].ToString()), EscapeSql(dt92.Rows[i][4].ToString()), EscapeSql(dt92.Rows[i][5].ToString()), EscapeSql(dt92.Rows[i][6].ToString()), EscapeSql(dt92.Rows[i][7].ToString()));
                                        Tiger.Common.DBClient.NonQuery(sql93, Tools.tiger13eshopconn);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        //录入数据
                        bool toDown = true;
                        try
                        {
                            EsOrderDS.esordhDataTable dt1221 = new EsOrderDS.esordhDataTable();
                            esordhTableAdapter da1221 = new esordhTableAdapter();
                            // Loading what is already stored for this order makes the copy
                            // idempotent. When any header row exists, nothing is written and no
                            // error is raised, so a rerun does not duplicate rows.
                            dt1221 = da1221.GetData(g13400);

                            if (dt1221.Rows.Count == 0)
                            {
                                if (dt12.Rows.Count > 0)
                                {
                                    // Merging puts the cloud rows into a table with the typed
                                    // schema, so the typed property reads below can be used. Merge
                                    // adds them as rows, not as ones ready for insert into a fresh
                                    // table.
                                    dt1221.Merge(dt12);

                                    int i1221 = 0;
                                    EsOrderDS.esordhDataTable dt13221 = new EsOrderDS.esordhDataTable();
                                    // Each header is copied field by field into a new table, so
                                    // that its rows are in the Added state and Update turns them
                                    // into inserts. ohvcif is not copied. It is always written as
                                    // Guid.Empty whatever the cloud value is.
                                    foreach (EsOrderDS.esordhRow dr43411 in dt1221)
                                    {
                                        EsOrderDS.esordhRow dr44312 = dt13221.NewesordhRow();
                                        dr44312.ohbadr = dr43411.ohbadr;
                                        dr44312.ohbcnt = dr43411.ohbcnt;
                                        dr44312.ohbFna = dr43411.ohbFna;
                                        dr44312.ohbgid = dr43411.ohbgid;
                                        dr44312.ohbLna = dr43411.ohbLna;
                                        dr44312.ohboxt = dr43411.ohboxt;
                                        dr44312.ohbran = dr43411.ohbran;
                                        dr44312.ohbrmk = dr43411.ohbrmk;
                                        dr44312.ohbsta = dr43411.ohbsta;
                                        dr44312.ohbtel = dr43411.ohbtel;
                                        dr44312.ohbzip = dr43411.ohbzip;
                                        dr44312.ohcard = dr43411.ohcard;
                                        dr44312.ohcdat = dr43411.ohcdat;
                                        dr44312.ohcust = dr43411.ohcust;
                                        dr44312.ohdmsg = dr43411.ohdmsg;
                                        dr44312.ohepvd = dr43411.ohepvd;
                                        dr44312.ohfrom = dr43411.ohfrom;
                                        dr44312.ohguid = dr43411.ohguid;
                                        dr44312.ohiden = dr43411.ohiden;
                                        dr44312.ohmakt = dr43411.ohmakt;
                                        dr44312.ohmdsc = dr43411.ohmdsc;
                                        dr44312.ohodat = dr43411.ohodat;
                                        dr44312.ohpdat = dr43411.ohpdat;
                                        dr44312.ohrgid = dr43411.ohrgid;
                                        dr44312.ohsinv = dr43411.ohsinv;
                                        dr44312.ohsout = dr43411.ohsout;
                                        dr44312.ohstat = dr43411.ohstat;
                                        dr44312.ohtdat = dr43411.ohtdat;
                                        dr44312.ohtinv = dr43411.ohtinv;
                                        dr44312.ohtran = dr43411.ohtran;
                                        dr44312.ohtxnt = dr43411.ohtxnt;
                                        dr44312.ohuser = dr43411.ohuser;
                                        dr44312.ohvcad = dr43411.ohvcad;
                                        dr44312.ohvcif = Guid.Empty;
                                        dr44312.rowguid = dr43411.rowguid;
                                        dt13221.Rows.Add(dr44312);
                                    }
                                    // This tests the merged table, which is never empty here
                                    // because dt12 had rows, so Update always runs.
                                    if (dt1221.Rows.Count > 0)
                                    {
                                        // The per-order catches below all build the same HTML
                                        // body: the order id, the full exception text, and the
                                        // machine user and name. Every mail keeps the esordh
                                        // subject even when another table failed, so the body's
                                        // first line is the way to tell which table it was.
                                        da1221.Update(dt13221);
                                    }
                                }
                            }
                        }
                        catch (Exception osave1221)
                        {
                            toDown = false;
                            StringBuilder sb12112 = new System.Text.StringBuilder();
                            sb12112.AppendLine("<span>esordh 云端运行拉单方法时出错:" + g13400);
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("错误信息: " + osave1221.ToString());
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("操作人:" + System.Environment.UserName);
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                    Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                                , sb12112.ToString());
                            // The "F" argument sets this log entry apart from the plain progress
                            // logs.
                            Log("esordh错误:" + g13400 + osave1221.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esorddDataTable dt12212 = new EsOrderDS.esorddDataTable();
                            esorddTableAdapter da12212 = new esorddTableAdapter();
                            dt12212 = da12212.GetData(g13400);
                            // This table and the ones that follow skip the copy when any local row
                            // exists for the order. An order stored with only some of its rows is
                            // never topped up, and that does not count as a failure.
                            if (dt12212.Rows.Count == 0)
                            {
                                dt12212.Merge(dt22);
                                EsOrderDS.esorddDataTable dt132212 = new EsOrderDS.esorddDataTable();
                                for (int i42343 = 0; i42343 < dt12212.Rows.Count; i42343++)
                                {
                                    EsOrderDS.esorddRow dr432312 = dt132212.NewesorddRow();
                                    // Copying through ItemArray needs the cloud table to have the
                                    // same columns, in the same order, as the typed local table. A
                                    // count or type mismatch throws and is reported through the
                                    // catch below.
                                    dr432312.ItemArray = dt12212.Rows[i42343].ItemArray;
                                    dt132212.Rows.Add(dr432312);
                                }
                                if (dt132212.Rows.Count > 0)
                                    da12212.Update(dt132212);
                            }
                        }
                        catch (Exception osave1286)
                        {
                            toDown = false;
                            StringBuilder sb122120 = new System.Text.StringBuilder();
                            sb122120.AppendLine("<span>esordd 云端运行拉单方法时出错:" + g13400);
                            sb122120.AppendLine("</br>");
                            sb122120.AppendLine("错误信息: " + osave1286.ToString());
                            sb122120.AppendLine("</br>");
                            sb122120.AppendLine("操作人:" + System.Environment.UserName);
                            sb122120.AppendLine("</br>");
                            sb122120.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122120.AppendLine("</br>");
                            sb122120.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                   Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                               , sb122120.ToString());
                            Log("esordd 错误:" + g13400 + osave1286.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordpDataTable dt12213 = new EsOrderDS.esordpDataTable();
                            esordpTableAdapter da12213 = new esordpTableAdapter();

                            dt12213 = da12213.GetData(g13400);
                            if (dt12213.Rows.Count == 0)
                            {
                                dt12213.Merge(dt32);
                                EsOrderDS.esordpDataTable dt132213 = new EsOrderDS.esordpDataTable();
                                for (int i423 = 0; i423 < dt12213.Rows.Count; i423++)
                                {
                                    EsOrderDS.esordpRow dr432313 = dt132213.NewesordpRow();
                                    dr432313.ItemArray = dt12213.Rows[i423].ItemArray;
                                    dt132213.Rows.Add(dr432313);
                                }
                                if (dt132213.Rows.Count > 0)
                                    da12213.Update(dt132213);
                            }
                        }
                        catch (Exception osave1288)
                        {
                            toDown = false;
                            StringBuilder sb122121 = new System.Text.StringBuilder();
                            sb122121.AppendLine("<span>esordp 云端运行拉单方法时出错:" + g13400);
                            sb122121.AppendLine("</br>");
                            sb122121.AppendLine("错误信息: " + osave1288.ToString());
                            sb122121.AppendLine("</br>");
                            sb122121.AppendLine("操作人:" + System.Environment.UserName);
                            sb122121.AppendLine("</br>");
                            sb122121.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122121.AppendLine("</br>");
                            sb122121.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , sb122121.ToString());
                            Log("esordp 错误:" + g13400 + osave1288.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordiDataTable dt12214 = new EsOrderDS.esordiDataTable();
                            esordiTableAdapter da12214 = new esordiTableAdapter();
                            dt12214 = da12214.GetData(g13400);
                            if (dt12214.Rows.Count == 0)
                            {
                                dt12214.Merge(dt42);
                                EsOrderDS.esordiDataTable dt132214 = new EsOrderDS.esordiDataTable();
                                for (int i4243 = 0; i4243 < dt12214.Rows.Count; i4243++)
                                {
                                    EsOrderDS.esordiRow dr432314 = dt132214.NewesordiRow();
                                    dr432314.ItemArray = dt12214.Rows[i4243].ItemArray;
                                    dt132214.Rows.Add(dr432314);
                                }
                                if (dt132214.Rows.Count > 0)
                                    da12214.Update(dt132214);
                            }
                        }
                        catch (Exception osave1289)
                        {
                            toDown = false;
                            StringBuilder sb122122 = new System.Text.StringBuilder();
                            sb122122.AppendLine("<span>esordi 云端运行拉单方法时出错:" + g13400);
                            sb122122.AppendLine("</br>");
                            sb122122.AppendLine("错误信息: " + osave1289.ToString());
                            sb122122.AppendLine("</br>");
                            sb122122.AppendLine("操作人:" + System.Environment.UserName);
                            sb122122.AppendLine("</br>");
                            sb122122.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122122.AppendLine("</br>");
                            sb122122.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb122122.ToString());
                            Log("esordi 错误:" + g13400 + osave1289.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordlDataTable dt12215 = new EsOrderDS.esordlDataTable();
                            esordlTableAdapter da12215 = new esordlTableAdapter();
                            dt12215 = da12215.GetData(g13400);
                            if (dt12215.Rows.Count == 0)
                            {
                                dt12215.Merge(dt52);
                                EsOrderDS.esordlDataTable dt132215 = new EsOrderDS.esordlDataTable();
                                for (int i43 = 0; i43 < dt12215.Rows.Count; i43++)
                                {
                                    EsOrderDS.esordlRow dr432315 = dt132215.NewesordlRow();
                                    dr432315.ItemArray = dt12215.Rows[i43].ItemArray;
                                    dt132215.Rows.Add(dr432315);
                                }
                                if (dt132215.Rows.Count > 0)
                                    da12215.Update(dt132215);
                            }
                        }
                        catch (Exception osave12811)
                        {
                            toDown = false;
                            StringBuilder sb122123 = new System.Text.StringBuilder();
                            sb122123.AppendLine("<span>esordl 云端运行拉单方法时出错:" + g13400);
                            sb122123.AppendLine("</br>");
                            sb122123.AppendLine("错误信息: " + osave12811.ToString());
                            sb122123.AppendLine("</br>");
                            sb122123.AppendLine("操作人:" + System.Environment.UserName);
                            sb122123.AppendLine("</br>");
                            sb122123.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122123.AppendLine("</br>");
                            sb122123.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , sb122123.ToString());
                            Log("esordl 错误:" + g13400 + osave12811.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            // The invoice lookup is keyed by rcguid of the first row only, not by
                            // the order id. If that invoice already exists locally, every row in
                            // dt112 is skipped, including rows with other keys.
                            if (dt112.Rows.Count > 0)
                            {
                                // The Guid constructor throws when rcguid is empty or not in Guid
                                // form. That marks the order as failed, so it is never finished.
                                Guid key12217 = new Guid(dt112.Rows[0]["rcguid"].ToString());
                                EsOrderDS.esrcivDataTable dt12217 = new EsOrderDS.esrcivDataTable();
                                esrcivTableAdapter da12217 = new esrcivTableAdapter();

                                dt12217 = da12217.GetData(key12217);
                                if (dt12217.Rows.Count == 0)
                                {
                                    dt12217.Merge(dt112);
                                    EsOrderDS.esrcivDataTable dt132217 = new EsOrderDS.esrcivDataTable();
                                    for (int i432 = 0; i432 < dt12217.Rows.Count; i432++)
                                    {
                                        EsOrderDS.esrcivRow dr432317 = dt132217.NewesrcivRow();
                                        dr432317.ItemArray = dt12217.Rows[i432].ItemArray;
                                        dt132217.Rows.Add(dr432317);
                                    }
                                    if (dt132217.Rows.Count > 0)
                                        da12217.Update(dt132217);
                                }
                            }
                        }
                        catch (Exception osave12813)
                        {
                            toDown = false;
                            StringBuilder sb122124 = new System.Text.StringBuilder();
                            sb122124.AppendLine("<span>esrciv 云端运行拉单方法时出错:" + g13400);
                            sb122124.AppendLine("</br>");
                            sb122124.AppendLine("错误信息: " + osave12813.ToString());
                            sb122124.AppendLine("</br>");
                            sb122124.AppendLine("操作人:" + System.Environment.UserName);
                            sb122124.AppendLine("</br>");
                            sb122124.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122124.AppendLine("</br>");
                            sb122124.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb122124.ToString());
                            Log("esrciv 错误:" + g13400 + osave12813.Message, "F");
                        }
                        try
                        {
                            //录入数据
                            if (dt122.Rows.Count > 0)
                            {
                                // Contacts follow the same rule, keyed by ctckey of the first row.
                                // A contact shared with an earlier order is already stored, so it
                                // is skipped and not duplicated.
                                Guid key12218 = new Guid(dt122.Rows[0]["ctckey"].ToString());
                                EsOrderDS.mfcontDataTable dt12218 = new EsOrderDS.mfcontDataTable();
                                mfcontTableAdapter da12218 = new mfcontTableAdapter();
                                dt12218 = da12218.GetData(key12218);
                                if (dt12218.Rows.Count == 0)
                                {
                                    dt12218.Merge(dt122);
                                    EsOrderDS.mfcontDataTable dt132218 = new EsOrderDS.mfcontDataTable();
                                    for (int i4323 = 0; i4323 < dt12218.Rows.Count; i4323++)
                                    {
                                        EsOrderDS.mfcontRow dr432318 = dt132218.NewmfcontRow();
                                        dr432318.ItemArray = dt12218.Rows[i4323].ItemArray;
                                        dt132218.Rows.Add(dr432318);
                                    }
                                    if (dt132218.Rows.Count > 0)
                                        da12218.Update(dt132218);
                                }
                            }
                        }
                        catch (Exception osave12817)
                        {
                            toDown = false;
                            StringBuilder sb122125 = new System.Text.StringBuilder();
                            sb122125.AppendLine("<span>mfcont 云端运行拉单方法时出错:" + g13400);
                            sb122125.AppendLine("</br>");
                            sb122125.AppendLine("错误信息: " + osave12817.ToString());
                            sb122125.AppendLine("</br>");
                            sb122125.AppendLine("操作人:" + System.Environment.UserName);
                            sb122125.AppendLine("</br>");
                            sb122125.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122125.AppendLine("</br>");
                            sb122125.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb122125.ToString());
                            Log("mfcont 错误:" + g13400 + osave12817.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (dt132.Rows.Count > 0)
                            {
                                // Locations are keyed by lolkey of the first row, with the same
                                // skip-if-present rule.
                                Guid key12219 = new Guid(dt132.Rows[0]["lolkey"].ToString());
                                EsOrderDS.mflocaDataTable dt12219 = new EsOrderDS.mflocaDataTable();
                                mflocaTableAdapter da12219 = new mflocaTableAdapter();

                                dt12219 = da12219.GetData(key12219);
                                if (dt12219.Rows.Count == 0)
                                {
                                    dt12219.Merge(dt132);
                                    EsOrderDS.mflocaDataTable dt132219 = new EsOrderDS.mflocaDataTable();
                                    for (int i432 = 0; i432 < dt12219.Rows.Count; i432++)
                                    {
                                        EsOrderDS.mflocaRow dr432319 = dt132219.NewmflocaRow();
                                        dr432319.ItemArray = dt12219.Rows[i432].ItemArray;
                                        dt132219.Rows.Add(dr432319);
                                    }
                                    if (dt132219.Rows.Count > 0)
                                        da12219.Update(dt132219);
                                }
                            }
                        }
                        catch (Exception osave12819)
                        {
                            toDown = false;
                            StringBuilder sb122126 = new System.Text.StringBuilder();
                            sb122126.AppendLine("<span>mfloca 云端运行拉单方法时出错:" + g13400);
                            sb122126.AppendLine("</br>");
                            sb122126.AppendLine("错误信息: " + osave12819.ToString());
                            sb122126.AppendLine("</br>");
                            sb122126.AppendLine("操作人:" + System.Environment.UserName);
                            sb122126.AppendLine("</br>");
                            sb122126.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122126.AppendLine("</br>");
                            sb122126.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb122126.ToString());
                            Log("mfloca 错误:" + g13400 + osave12819.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (dt142.Rows.Count > 0)
                            {
                                // The eslcdi table is keyed by ldlkey of the first row, with the
                                // same skip-if-present rule.
                                Guid key12220 = new Guid(dt142.Rows[0]["ldlkey"].ToString());
                                EsOrderDS.eslcdiDataTable dt12220 = new EsOrderDS.eslcdiDataTable();
                                eslcdiTableAdapter da12220 = new eslcdiTableAdapter();
                                dt12220 = da12220.GetData(key12220);
                                if (dt12220.Rows.Count == 0)
                                {
                                    dt12220.Merge(dt142);
                                    EsOrderDS.eslcdiDataTable dt132220 = new EsOrderDS.eslcdiDataTable();
                                    for (int i4321 = 0; i4321 < dt12220.Rows.Count; i4321++)
                                    {
                                        EsOrderDS.eslcdiRow dr432320 = dt132220.NeweslcdiRow();
                                        dr432320.ItemArray = dt12220.Rows[i4321].ItemArray;
                                        dt132220.Rows.Add(dr432320);
                                    }
                                    if (dt132220.Rows.Count > 0)
                                        da12220.Update(dt132220);
                                }
                            }
                        }
                        catch (Exception osave12822)
                        {
                            toDown = false;
                            StringBuilder sb122127 = new System.Text.StringBuilder();
                            sb122127.AppendLine("<span>eslcdi 云端运行拉单方法时出错:" + g13400);
                            sb122127.AppendLine("</br>");
                            sb122127.AppendLine("错误信息: " + osave12822.ToString());
                            sb122127.AppendLine("</br>");
                            sb122127.AppendLine("操作人:" + System.Environment.UserName);
                            sb122127.AppendLine("</br>");
                            sb122127.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb122127.AppendLine("</br>");
                            sb122127.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , sb122127.ToString());
                            Log("eslcdi 错误:" + g13400 + osave12822.Message, "F");
                        }
                        // Marks the order done in the local database only when all nine table
                        // steps succeeded. An order with any failure stays in the request list, so
                        // it is tried again on the next run, and tables already copied are skipped
                        // by the existence checks.
                        if (toDown)
                        {
                            // This is called through GetDBData, so any rows the procedure returns
                            // are thrown away.
                            Tiger.Common.DBClient.GetDBData("azure_FinishUserRequireOrder '" + EscapeSql(g13400) + "'", Tools.tiger13eshopconn);
                            Log("完成:" + g13400);
                        }
                    }
                }
                catch (Exception oex4)
                {Log(g13400+"拉单错误");
                }
            }
            foreach (DataRow dr in dtDown.Rows)
            {
                // Each ammakt value selects the set of order heads fetched from the cloud
                // database.
                string mutiKey = dr["ammakt"].ToString();
                DataTable dtOrder = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_orderhead '" + EscapeSql(mutiKey) + "'", oAzure).Tables[0];
                foreach (DataRow dr2 in dtOrder.Rows)
                {
                    // The status, payment date, payment type and payment amount are passed along
                    // with the id. So the local check can tell apart an order already stored from
                    // one whose payment details changed.
                    string o = dr2["orderid"].ToString();
                    string s = dr2["orderstatus"].ToString();
                    string d = dr2["pdat"].ToString();
                    string t = dr2["ptyp"].ToString();
                    string m = dr2["pamt"].ToString();
                    Log("检查是否已经拉单:" + o);
                    System.Diagnostics.Debug.WriteLine(o);
                    // A value of "1" means the order is already recorded locally, and only the
                    // cloud log call runs. Any other result, including an empty one, goes to full
                    // entry. A null scalar throws here, and nothing in this pass catches it, so it
                    // ends the whole run.
                    string sql11 = ((object)Tiger.Common.DBClient.GetScalar("Azuretolocal_downloadneworder_checkdownload '" + EscapeSql(o) + "','" + EscapeSql(s) + "','" + EscapeSql(d) + "','" + EscapeSql(t) + "','" + EscapeSql(m) + "'", Tools.tiger13eshopconn)).ToString();
                    if (sql11 == "1")
                    {
                        // Writing the log entry to the cloud with the current status and payment
                        // fields keeps the same combination from being offered again.
                        Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_log '" + EscapeSql(o) + "','" + EscapeSql(s) + "','" + EscapeSql(t) + "','" + EscapeSql(m) + "'", oAzure);
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("开始录入" + o);
                        Log("开始录入:" + o);
                        // This fetch has no try block. A missing order or a result with fewer than
                        // nine tables throws out of downloadorder and stops the remaining market
                        // rows.
                        DataSet ds = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_detail '" + EscapeSql(o) + "'", oAzure);
                        DataTable dt12 = ds.Tables[0];
                        DataTable dt22 = ds.Tables[1];
                        DataTable dt32 = ds.Tables[2];
                        DataTable dt42 = ds.Tables[3];
                        DataTable dt52 = ds.Tables[4];
                        DataTable dt11 = ds.Tables[5];
                        DataTable dt122 = ds.Tables[6];
                        DataTable dt13 = ds.Tables[7];
                        DataTable dt14 = ds.Tables[8];
                        //传送绩效
                        if (ds.Tables.Count >= 10)
                        {
                            try
                            {
                                DataTable dt123 = ds.Tables[9];
                                string sql12 = "Azuretolocal_downloadneworder_point '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                                for (int i = 0; i < dt123.Rows.Count; i++)
                                {
                                    try
                                    {
                                        string sql13 = string.Format(sql12, EscapeSql(dt123.Rows[i][0].ToString()), EscapeSql(dt123.Rows[i][1].ToString()), EscapeSql(dt123.Rows[i][2].ToString()), EscapeSql(dt123.Rows[i][3].ToString()), EscapeSql(dt123.Rows[i][4].ToString()), EscapeSql(dt123.Rows[i][5].ToString()), EscapeSql(dt123.Rows[i][6].ToString()), EscapeSql(dt123.Rows[i][7].ToString()));
                                        Tiger.Common.DBClient.NonQuery(sql13, Tools.tiger13eshopconn);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            catch (Exception) {
                            }
                        }

                        //录入数据
                        bool toDown = true;
                        try
                        {
                            EsOrderDS.esordhDataTable dt121 = new EsOrderDS.esordhDataTable();
                            esordhTableAdapter da121 = new esordhTableAdapter();

                            // This pass repeats the table steps of the first pass, keyed by o. The
                            // same skip-if-present rules and the same per-table error mail apply.
                            dt121 = da121.GetData(o);

                            if (dt121.Rows.Count == 0)
                            {
                                if (dt12.Rows.Count > 0)
                                {
                                    dt121.Merge(dt12);

                                    int i121 = 0;
                                    EsOrderDS.esordhDataTable dt131 = new EsOrderDS.esordhDataTable();
                                    foreach (EsOrderDS.esordhRow dr4341 in dt121)
                                    {
                                        EsOrderDS.esordhRow dr4431 = dt131.NewesordhRow();
                                        dr4431.ohbadr = dr4341.ohbadr;
                                        dr4431.ohbcnt = dr4341.ohbcnt;
                                        dr4431.ohbFna = dr4341.ohbFna;
                                        dr4431.ohbgid = dr4341.ohbgid;
                                        dr4431.ohbLna = dr4341.ohbLna;
                                        dr4431.ohboxt = dr4341.ohboxt;
                                        dr4431.ohbran = dr4341.ohbran;
                                        dr4431.ohbrmk = dr4341.ohbrmk;
                                        dr4431.ohbsta = dr4341.ohbsta;
                                        dr4431.ohbtel = dr4341.ohbtel;
                                        dr4431.ohbzip = dr4341.ohbzip;
                                        dr4431.ohcard = dr4341.ohcard;
                                        dr4431.ohcdat = dr4341.ohcdat;
                                        dr4431.ohcust = dr4341.ohcust;
                                        dr4431.ohdmsg = dr4341.ohdmsg;
                                        dr4431.ohepvd = dr4341.ohepvd;
                                        dr4431.ohfrom = dr4341.ohfrom;
                                        dr4431.ohguid = dr4341.ohguid;
                                        dr4431.ohiden = dr4341.ohiden;
                                        dr4431.ohmakt = dr4341.ohmakt;
                                        dr4431.ohmdsc = dr4341.ohmdsc;
                                        dr4431.ohodat = dr4341.ohodat;
                                        dr4431.ohpdat = dr4341.ohpdat;
                                        dr4431.ohrgid = dr4341.ohrgid;
                                        dr4431.ohsinv = dr4341.ohsinv;
                                        dr4431.ohsout = dr4341.ohsout;
                                        dr4431.ohstat = dr4341.ohstat;
                                        dr4431.ohtdat = dr4341.ohtdat;
                                        dr4431.ohtinv = dr4341.ohtinv;
                                        dr4431.ohtran = dr4341.ohtran;
                                        dr4431.ohtxnt = dr4341.ohtxnt;
                                        dr4431.ohuser = dr4341.ohuser;
                                        dr4431.ohvcad = dr4341.ohvcad;
                                        // ohvcif is always cleared on entry here too, matching the
                                        // first pass.
                                        dr4431.ohvcif = Guid.Empty;
                                        dr4431.rowguid = dr4341.rowguid;
                                        dt131.Rows.Add(dr4431);
                                    }
                                    if (dt121.Rows.Count > 0)
                                    {
                                        da121.Update(dt131);
                                    }
                                }
                            }
                        }
                        catch (Exception osave121)
                        {
                            toDown = false;

                            StringBuilder sb1211 = new System.Text.StringBuilder();
                            sb1211.AppendLine("<span>esordh 云端运行拉单方法时出错:" + o);
                            sb1211.AppendLine("</br>");
                            sb1211.AppendLine("错误信息: " + osave121.ToString());
                            sb1211.AppendLine("</br>");
                            sb1211.AppendLine("操作人:" + System.Environment.UserName);
                            sb1211.AppendLine("</br>");
                            sb1211.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb1211.AppendLine("</br>");
                            sb1211.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                    Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                                , sb1211.ToString());
                            Log("esordh错误:" + o + osave121.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esorddDataTable dt12211 = new EsOrderDS.esorddDataTable();
                            esorddTableAdapter da12211 = new esorddTableAdapter();
                            dt12211 = da12211.GetData(o);
                            if (dt12211.Rows.Count == 0)
                            {
                                dt12211.Merge(dt22);
                                EsOrderDS.esorddDataTable dt132211 = new EsOrderDS.esorddDataTable();
                                for (int i4231 = 0; i4231 < dt12211.Rows.Count; i4231++)
                                {
                                    EsOrderDS.esorddRow dr43231 = dt132211.NewesorddRow();
                                    dr43231.ItemArray = dt12211.Rows[i4231].ItemArray;
                                    dt132211.Rows.Add(dr43231);
                                }
                                if (dt132211.Rows.Count > 0)
                                    da12211.Update(dt132211);
                            }
                        }
                        catch (Exception osave128)
                        {
                            toDown = false;

                            StringBuilder sb12111 = new System.Text.StringBuilder();
                            sb12111.AppendLine("<span>esordd 云端运行拉单方法时出错:" + o);
                            sb12111.AppendLine("</br>");
                            sb12111.AppendLine("错误信息: " + osave128.ToString());
                            sb12111.AppendLine("</br>");
                            sb12111.AppendLine("操作人:" + System.Environment.UserName);
                            sb12111.AppendLine("</br>");
                            sb12111.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12111.AppendLine("</br>");
                            sb12111.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                   Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                               , sb12111.ToString());
                            Log("esordd 错误:" + o + osave128.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordpDataTable dt12212 = new EsOrderDS.esordpDataTable();
                            esordpTableAdapter da12212 = new esordpTableAdapter();

                            dt12212 = da12212.GetData(o);
                            if (dt12212.Rows.Count == 0)
                            {
                                dt12212.Merge(dt32);
                                EsOrderDS.esordpDataTable dt132212 = new EsOrderDS.esordpDataTable();
                                for (int i4232 = 0; i4232 < dt12212.Rows.Count; i4232++)
                                {
                                    EsOrderDS.esordpRow dr43232 = dt132212.NewesordpRow();
                                    dr43232.ItemArray = dt12212.Rows[i4232].ItemArray;
                                    dt132212.Rows.Add(dr43232);
                                }
                                if (dt132212.Rows.Count > 0)
                                    da12212.Update(dt132212);
                            }
                        }
                        catch (Exception osave129)
                        {
                            toDown = false;

                            StringBuilder sb12112 = new System.Text.StringBuilder();
                            sb12112.AppendLine("<span>esordp 云端运行拉单方法时出错:" + o);
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("错误信息: " + osave129.ToString());
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("操作人:" + System.Environment.UserName);
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12112.AppendLine("</br>");
                            sb12112.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , sb12112.ToString());
                            Log("esordp 错误:" + o + osave129.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordiDataTable dt12213 = new EsOrderDS.esordiDataTable();
                            esordiTableAdapter da12213 = new esordiTableAdapter();
                            dt12213 = da12213.GetData(o);
                            if (dt12213.Rows.Count == 0)
                            {
                                dt12213.Merge(dt42);
                                EsOrderDS.esordiDataTable dt132213 = new EsOrderDS.esordiDataTable();
                                for (int i423 = 0; i423 < dt12213.Rows.Count; i423++)
                                {
                                    EsOrderDS.esordiRow dr432313 = dt132213.NewesordiRow();
                                    dr432313.ItemArray = dt12213.Rows[i423].ItemArray;
                                    dt132213.Rows.Add(dr432313);
                                }
                                if (dt132213.Rows.Count > 0)
                                    da12213.Update(dt132213);
                            }
                        }
                        catch (Exception osave1210)
                        {
                            toDown = false;

                            StringBuilder sb12113 = new System.Text.StringBuilder();
                            sb12113.AppendLine("<span>esordi 云端运行拉单方法时出错:" + o);
                            sb12113.AppendLine("</br>");
                            sb12113.AppendLine("错误信息: " + osave1210.ToString());
                            sb12113.AppendLine("</br>");
                            sb12113.AppendLine("操作人:" + System.Environment.UserName);
                            sb12113.AppendLine("</br>");
                            sb12113.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12113.AppendLine("</br>");
                            sb12113.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb12113.ToString());
                            Log("esordi 错误:" + o + osave1210.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordlDataTable dt12214 = new EsOrderDS.esordlDataTable();
                            esordlTableAdapter da12214 = new esordlTableAdapter();
                            dt12214 = da12214.GetData(o);
                            if (dt12214.Rows.Count == 0)
                            {
                                dt12214.Merge(dt52);
                                EsOrderDS.esordlDataTable dt132214 = new EsOrderDS.esordlDataTable();
                                for (int i43 = 0; i43 < dt12214.Rows.Count; i43++)
                                {
                                    EsOrderDS.esordlRow dr432314 = dt132214.NewesordlRow();
                                    dr432314.ItemArray = dt12214.Rows[i43].ItemArray;
                                    dt132214.Rows.Add(dr432314);
                                }
                                if (dt132214.Rows.Count > 0)
                                    da12214.Update(dt132214);
                            }
                        }
                        catch (Exception osave1211)
                        {
                            toDown = false;

                            StringBuilder sb12114 = new System.Text.StringBuilder();
                            sb12114.AppendLine("<span>esordl 云端运行拉单方法时出错:" + o);
                            sb12114.AppendLine("</br>");
                            sb12114.AppendLine("错误信息: " + osave1211.ToString());
                            sb12114.AppendLine("</br>");
                            sb12114.AppendLine("操作人:" + System.Environment.UserName);
                            sb12114.AppendLine("</br>");
                            sb12114.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12114.AppendLine("</br>");
                            sb12114.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , sb12114.ToString());
                            Log("esordl 错误:" + o + osave1211.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            if (dt11.Rows.Count > 0)
                            {
                                // As in the first pass, only the first row's rcguid decides
                                // whether the whole invoice table is copied.
                                Guid key1217 = new Guid(dt11.Rows[0]["rcguid"].ToString());
                                EsOrderDS.esrcivDataTable dt12217 = new EsOrderDS.esrcivDataTable();
                                esrcivTableAdapter da12217 = new esrcivTableAdapter();
                                dt12217 = da12217.GetData(key1217);
                                if (dt12217.Rows.Count == 0)
                                {
                                    dt12217.Merge(dt11);
                                    EsOrderDS.esrcivDataTable dt132217 = new EsOrderDS.esrcivDataTable();
                                    for (int i4232 = 0; i4232 < dt12217.Rows.Count; i4232++)
                                    {
                                        EsOrderDS.esrcivRow dr43237 = dt132217.NewesrcivRow();
                                        dr43237.ItemArray = dt12217.Rows[i4232].ItemArray;
                                        dt132217.Rows.Add(dr43237);
                                    }
                                    if (dt132217.Rows.Count > 0)
                                        da12217.Update(dt132217);
                                }
                            }
                        }
                        catch (Exception osave1213)
                        {
                            toDown = false;

                            StringBuilder sb12115 = new System.Text.StringBuilder();
                            sb12115.AppendLine("<span>esrciv 云端运行拉单方法时出错:" + o);
                            sb12115.AppendLine("</br>");
                            sb12115.AppendLine("错误信息: " + osave1213.ToString());
                            sb12115.AppendLine("</br>");
                            sb12115.AppendLine("操作人:" + System.Environment.UserName);
                            sb12115.AppendLine("</br>");
                            sb12115.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12115.AppendLine("</br>");
                            sb12115.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb12115.ToString());
                            Log("esrciv 错误:" + o + osave1213.Message, "F");
                        }
                        try
                        {
                            //录入数据
                            if (dt122.Rows.Count > 0)
                            {
                                Guid key1218 = new Guid(dt122.Rows[0]["ctckey"].ToString());
                                EsOrderDS.mfcontDataTable dt12218 = new EsOrderDS.mfcontDataTable();
                                mfcontTableAdapter da12218 = new mfcontTableAdapter();
                                dt12218 = da12218.GetData(key1218);
                                if (dt12218.Rows.Count == 0)
                                {
                                    dt12218.Merge(dt122);
                                    EsOrderDS.mfcontDataTable dt132218 = new EsOrderDS.mfcontDataTable();
                                    for (int i4323 = 0; i4323 < dt12218.Rows.Count; i4323++)
                                    {
                                        EsOrderDS.mfcontRow dr432318 = dt132218.NewmfcontRow();
                                        dr432318.ItemArray = dt12218.Rows[i4323].ItemArray;
                                        dt132218.Rows.Add(dr432318);
                                    }
                                    if (dt132218.Rows.Count > 0)
                                        da12218.Update(dt132218);
                                }
                            }
                        }
                        catch (Exception osave1217)
                        {
                            toDown = false;
                            StringBuilder sb12116 = new System.Text.StringBuilder();
                            sb12116.AppendLine("<span>mfcont 云端运行拉单方法时出错:" + o);
                            sb12116.AppendLine("</br>");
                            sb12116.AppendLine("错误信息: " + osave1217.ToString());
                            sb12116.AppendLine("</br>");
                            sb12116.AppendLine("操作人:" + System.Environment.UserName);
                            sb12116.AppendLine("</br>");
                            sb12116.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12116.AppendLine("</br>");
                            sb12116.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb12116.ToString());
                            Log("mfcont 错误:" + o + osave1217.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (dt13.Rows.Count > 0)
                            {
                                Guid key1219 = new Guid(dt13.Rows[0]["lolkey"].ToString());
                                EsOrderDS.mflocaDataTable dt12219 = new EsOrderDS.mflocaDataTable();
                                mflocaTableAdapter da12219 = new mflocaTableAdapter();
                                dt12219 = da12219.GetData(key1219);
                                if (dt12219.Rows.Count == 0)
                                {
                                    dt12219.Merge(dt13);
                                    EsOrderDS.mflocaDataTable dt132219 = new EsOrderDS.mflocaDataTable();
                                    for (int i4232 = 0; i4232 < dt12219.Rows.Count; i4232++)
                                    {
                                        EsOrderDS.mflocaRow dr432319 = dt132219.NewmflocaRow();
                                        dr432319.ItemArray = dt12219.Rows[i4232].ItemArray;
                                        dt132219.Rows.Add(dr432319);
                                    }
                                    if (dt132219.Rows.Count > 0)
                                        da12219.Update(dt132219);
                                }
                            }
                        }
                        catch (Exception osave1219)
                        {
                            toDown = false;

                            StringBuilder sb12117 = new System.Text.StringBuilder();
                            sb12117.AppendLine("<span>mfloca 云端运行拉单方法时出错:" + o);
                            sb12117.AppendLine("</br>");
                            sb12117.AppendLine("错误信息: " + osave1219.ToString());
                            sb12117.AppendLine("</br>");
                            sb12117.AppendLine("操作人:" + System.Environment.UserName);
                            sb12117.AppendLine("</br>");
                            sb12117.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12117.AppendLine("</br>");
                            sb12117.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , sb12117.ToString());
                            Log("mfloca 错误:" + o + osave1219.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (dt14.Rows.Count > 0)
                            {
                                Guid key1220 = new Guid(dt14.Rows[0]["ldlkey"].ToString());
                                EsOrderDS.eslcdiDataTable dt12220 = new EsOrderDS.eslcdiDataTable();
                                eslcdiTableAdapter da12220 = new eslcdiTableAdapter();
                                dt12220 = da12220.GetData(key1220);
                                if (dt12220.Rows.Count == 0)
                                {
                                    dt12220.Merge(dt14);
                                    EsOrderDS.eslcdiDataTable dt132220 = new EsOrderDS.eslcdiDataTable();
                                    for (int i4231 = 0; i4231 < dt12220.Rows.Count; i4231++)
                                    {
                                        EsOrderDS.eslcdiRow dr432320 = dt132220.NeweslcdiRow();
                                        dr432320.ItemArray = dt12220.Rows[i4231].ItemArray;
                                        dt132220.Rows.Add(dr432320);
                                    }
                                    if (dt132220.Rows.Count > 0)
                                        da12220.Update(dt132220);
                                }
                            }
                        }
                        catch (Exception osave1222)
                        {
                            toDown = false;

                            StringBuilder sb12118 = new System.Text.StringBuilder();
                            sb12118.AppendLine("<span>eslcdi 云端运行拉单方法时出错:" + o);
                            sb12118.AppendLine("</br>");
                            sb12118.AppendLine("错误信息: " + osave1222.ToString());
                            sb12118.AppendLine("</br>");
                            sb12118.AppendLine("操作人:" + System.Environment.UserName);
                            sb12118.AppendLine("</br>");
                            sb12118.AppendLine("操作机号:" + System.Environment.MachineName);
                            sb12118.AppendLine("</br>");
                            sb12118.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , sb12118.ToString());
                            Log("eslcdi 错误:" + o + osave1222.Message, "F");
                        }
                        // On full success, the cloud log is written rather than the local finish
                        // procedure. That is how this pass marks the order as seen, and it uses
                        // the same four fields as the already-recorded branch. A partly failed
                        // order gets no log entry, so it shows up again on the next run.
                        if (toDown)
                        {
                            Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_log '" + EscapeSql(o) + "','" + EscapeSql(s) + "','" + EscapeSql(t) + "','" + EscapeSql(m) + "'", oAzure);
                            Log("完成:" + o);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
