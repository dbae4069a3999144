/*
 * Copies e-shop orders from a cloud database into local typed tables, one order at a time.
 * downloadorder makes two passes: first over order ids read from azure_getUserRequireOrder, then
 * over order heads fetched from the cloud for each market key. For each order, one detail
 * procedure returns a DataSet. Its tables 0 to 8 are written through typed table adapters, each
 * only when the local side holds no rows for its key, and its optional table 9 is forwarded row by
 * row as point calls. An order is marked finished only when all nine table blocks succeed;
 * otherwise it stays pending and a later run retries it.
 */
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
    /// <summary>
    /// Implements ISyncOrder on top of Handler. The class declares no fields, so nothing carries
    /// over between calls. The only record of earlier runs is what the local and cloud databases
    /// hold, and the per-table existence checks in downloadorder read that back.
    /// </summary>
    public class EshopOrder : Handler, ISyncOrder
    {
        #region ISyncOrder 成员

        /// <summary>
        /// Runs the whole pull synchronously through downloadorder. The market list, the
        /// requested-order list and the DataAzure setting are read outside any try, so a failure
        /// there reaches the caller before any order is touched.
        /// </summary>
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
        /// Prepares a value to sit between single quotes in the procedure-call text built below:
        /// each single quote is doubled and null becomes an empty string. Example: the id AB'12
        /// becomes AB''12, and the call text reads 'AB''12'. Every caller adds the surrounding
        /// quotes itself, so a value must pass through here exactly once, or its quotes would be
        /// doubled again.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Repeats only the point-forwarding step of downloadorder for a single order id. It
        /// fetches the same detail DataSet from the cloud and sends each row of table 9 to the
        /// local point procedure. None of the nine order tables are written, and this method sends
        /// no finished marker of its own.
        /// </summary>
        public void testDownload(string orderID)
        {
            // The DataAzure app setting holds the cloud connection string. If the key is absent,
            // the indexer yields null and ToString throws NullReferenceException before any query
            // runs.
            string oAzure = ConfigurationManager.AppSettings["DataAzure"].ToString();
            // The detail procedure is called as text with the escaped id as its single quoted
            // argument. It is the same call downloadorder makes, so the table positions read here
            // match the ones read there.
            DataSet orderdata = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_detail '"
                + EscapeSql(orderID) + "'", oAzure);
            // Table 9 exists only when the result carries ten or more tables. With nine or fewer,
            // the method ends having sent nothing.
            if (orderdata.Tables.Count >= 10)
            {
                try
                {
                    DataTable pointTable = orderdata.Tables[9];
                    // The eight quoted placeholders take the first eight columns of a point row by
                    // position, each escaped. Example: a row whose first two values are 7 and X'1
                    // fills the first two slots as '7','X''1'. Column names play no part, so the
                    // cloud procedure has to keep its column order.
                    string pointSqlFormat = "Azuretolocal_downloadneworder_point '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                    // Each row becomes its own call. Rows sent before a failing one stay sent, and
                    // the loop carries on with the next row.
                    for (int i = 0; i < pointTable.Rows.Count; i++)
                    {
                        try
                        {
                            // A row with fewer than eight columns throws IndexOutOfRangeException
                            // at the missing index. The per-row catch then moves on to the next
                            // row.
                            string pointSql = string.Format(pointSqlFormat, EscapeSql(pointTable.Rows[i][0].ToString()), EscapeSql(pointTable.Rows[i][1].ToString()), EscapeSql(pointTable.Rows[i][2].ToString()), EscapeSql(pointTable.Rows[i][3].ToString()), EscapeSql(pointTable.Rows[i][4].ToString()), EscapeSql(pointTable.Rows[i][5].ToString()), EscapeSql(pointTable.Rows[i][6].ToString()), EscapeSql(pointTable.Rows[i][7].ToString()));
                            // NonQuery sends the call on the local connection, so points travel
                            // from the cloud result into the local database.
                            Tiger.Common.DBClient.NonQuery(pointSql, Tools.tiger13eshopconn);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception ex) {
                }
            }
        }

        /// <summary>
        /// Pulls orders from the cloud into the local tables in two passes that share the same
        /// per-order steps: points first, then nine independent table blocks, then a finished
        /// marker if every block succeeded. The first pass works from the local list of requested
        /// order ids and ends with azure_FinishUserRequireOrder. The second pass walks market keys
        /// and their cloud order heads, asks a local check first, and ends with a cloud log call. A
        /// rerun does not insert a table's rows twice, because each block inserts only when its
        /// local lookup returns no rows.
        /// </summary>
        public void downloadorder()
        {
            // The market list is read here from the local connection but is used only by the
            // second pass further down. Its first table supplies the ammakt keys.
            DataTable dtDown = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_Market",
                Tools.tiger13eshopconn).Tables[0];
            string oAzure = ConfigurationManager.AppSettings["DataAzure"].ToString();
            // The first column of each row is taken as an order id. The list comes from the local
            // connection, while the order data itself is read from the cloud through oAzure.
            DataTable requiredOrders = Tiger.Common.DBClient.GetDBData("azure_getUserRequireOrder", Tools.tiger13eshopconn).Tables[0];
            // Select() with no filter returns every row as an array, so the loop walks the
            // complete requested list.
            foreach (DataRow requiredRow in requiredOrders.Select())
            {
                string orderId = requiredRow[0].ToString();
                // This try covers one order. An exception that escapes the per-table blocks, such
                // as a failed detail fetch or a mail error inside a catch, logs the id and moves
                // to the next order without the finished marker, so the order is tried again on
                // the next run.
                try
                {
                    Log("检查是否已经拉单:" + orderId);
                    // Debug.WriteLine calls are compiled only into builds with DEBUG defined, so
                    // the Log call above is the trace that remains in release builds.
                    System.Diagnostics.Debug.WriteLine(orderId);
                    // alreadyDownloaded is always "0", so the empty branch never runs and every listed order
                    // goes through entry.
                    string alreadyDownloaded = "0";
                    if (alreadyDownloaded == "1")
                    {
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("开始录入" + orderId);
                        Log("开始录入:" + orderId);
                        // The cloud detail call sits outside the table blocks, so a failure here
                        // skips the whole order, including the points step.
                        DataSet ds = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_detail '" + EscapeSql(orderId) + "'", oAzure);
                        // Tables are taken by position: 0 is the header, 1 to 4 are esordd,
                        // esordp, esordi and esordl, 5 is esrciv, 6 mfcont, 7 mfloca and 8 eslcdi.
                        // Each is later merged into the typed table of that name, so the cloud
                        // procedure's result order must match this list.
                        DataTable esordhCloud = ds.Tables[0];
                        DataTable esorddCloud = ds.Tables[1];
                        DataTable esordpCloud = ds.Tables[2];
                        DataTable esordiCloud = ds.Tables[3];
                        DataTable esordlCloud = ds.Tables[4];
                        DataTable esrcivCloud = ds.Tables[5];
                        DataTable mfcontCloud = ds.Tables[6];
                        DataTable mflocaCloud = ds.Tables[7];
                        DataTable eslcdiCloud = ds.Tables[8];
                        //传送绩效
                        if (ds.Tables.Count >= 10)
                        {
                            try
                            {
                                // Table 9 rows carry eight positional values, matched to the eight
                                // placeholders below just as in testDownload.
                                DataTable pointTable = ds.Tables[9];
                                string pointSqlFormat = "Azuretolocal_downloadneworder_point '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                                for (int i = 0; i < pointTable.Rows.Count; i++)
                                {
                                    try
                                    {
                                        string pointSql = string.Format(pointSqlFormat, EscapeSql(pointTable.Rows[i][0].ToString()), EscapeSql(pointTable.Rows[i][1].ToString()), EscapeSql(pointTable.Rows[i][2].ToString()), EscapeSql(pointTable.Rows[i][3].ToString()), EscapeSql(pointTable.Rows[i][4].ToString()), EscapeSql(pointTable.Rows[i][5].ToString()), EscapeSql(pointTable.Rows[i][6].ToString()), EscapeSql(pointTable.Rows[i][7].ToString()));
                                        Tiger.Common.DBClient.NonQuery(pointSql, Tools.tiger13eshopconn);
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
                            // The newly constructed table is replaced straight away by the one
                            // GetData returns, and only that returned table is used.
                            EsOrderDS.esordhDataTable esordhLocal = new EsOrderDS.esordhDataTable();
                            esordhTableAdapter esordhAdapter = new esordhTableAdapter();
                            // GetData reads the local header rows for this order id. Their
                            // presence is the only test of whether the header was already copied.
                            esordhLocal = esordhAdapter.GetData(orderId);

                            // When a local header exists, the cloud header is not written again,
                            // even if its values have changed since. Later changes to a copied
                            // order do not flow through this block.
                            if (esordhLocal.Rows.Count == 0)
                            {
                                // An empty cloud header leaves the local side untouched. The line
                                // tables below still run their own checks regardless.
                                if (esordhCloud.Rows.Count > 0)
                                {
                                    // Merge brings the cloud rows into the typed table, matching
                                    // columns by name, so the typed row properties below can read
                                    // them.
                                    esordhLocal.Merge(esordhCloud);

                                    int i1221 = 0;
                                    // Rows created with NewesordhRow and added to esordhNew are in
                                    // the Added state, which is what makes the adapter's Update
                                    // send them as inserts. The merged rows in esordhLocal keep
                                    // the state they had in the cloud table, so they are not
                                    // handed to Update directly.
                                    EsOrderDS.esordhDataTable esordhNew = new EsOrderDS.esordhDataTable();
                                    // The header is copied property by property rather than
                                    // through ItemArray, so a column not listed here keeps its
                                    // default in the new row. Reading a typed property whose value
                                    // is DBNull throws StrongTypingException unless the schema
                                    // defines a null value for that column, and that sends the
                                    // whole header to the catch below.
                                    foreach (EsOrderDS.esordhRow row in esordhLocal)
                                    {
                                        EsOrderDS.esordhRow newRow = esordhNew.NewesordhRow();
                                        newRow.ohbadr = row.ohbadr;
                                        newRow.ohbcnt = row.ohbcnt;
                                        newRow.ohbFna = row.ohbFna;
                                        newRow.ohbgid = row.ohbgid;
                                        newRow.ohbLna = row.ohbLna;
                                        newRow.ohboxt = row.ohboxt;
                                        newRow.ohbran = row.ohbran;
                                        newRow.ohbrmk = row.ohbrmk;
                                        newRow.ohbsta = row.ohbsta;
                                        newRow.ohbtel = row.ohbtel;
                                        newRow.ohbzip = row.ohbzip;
                                        newRow.ohcard = row.ohcard;
                                        newRow.ohcdat = row.ohcdat;
                                        newRow.ohcust = row.ohcust;
                                        newRow.ohdmsg = row.ohdmsg;
                                        newRow.ohepvd = row.ohepvd;
                                        newRow.ohfrom = row.ohfrom;
                                        newRow.ohguid = row.ohguid;
                                        newRow.ohiden = row.ohiden;
                                        newRow.ohmakt = row.ohmakt;
                                        newRow.ohmdsc = row.ohmdsc;
                                        newRow.ohodat = row.ohodat;
                                        newRow.ohpdat = row.ohpdat;
                                        newRow.ohrgid = row.ohrgid;
                                        newRow.ohsinv = row.ohsinv;
                                        newRow.ohsout = row.ohsout;
                                        newRow.ohstat = row.ohstat;
                                        newRow.ohtdat = row.ohtdat;
                                        newRow.ohtinv = row.ohtinv;
                                        newRow.ohtran = row.ohtran;
                                        newRow.ohtxnt = row.ohtxnt;
                                        newRow.ohuser = row.ohuser;
                                        newRow.ohvcad = row.ohvcad;
                                        // ohvcif is the only listed column not taken from the
                                        // cloud row: each header inserted here gets Guid.Empty in
                                        // it, whatever the cloud held.
                                        newRow.ohvcif = Guid.Empty;
                                        // rowguid is carried over unchanged, so the local header
                                        // row shares its row identifier with the cloud one.
                                        newRow.rowguid = row.rowguid;
                                        esordhNew.Rows.Add(newRow);
                                    }
                                    // This tests the merged table, which is never empty here
                                    // because esordhCloud had rows, so Update always runs.
                                    if (esordhLocal.Rows.Count > 0)
                                    {
                                        // Update writes the header rows without a transaction
                                        // around them. If it stops at a failing row, the rows sent
                                        // before it remain, and the next run finds local rows and
                                        // skips the block.
                                        esordhAdapter.Update(esordhNew);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordh 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            // The subject line is identical in all nine blocks and ends in esordh.
                            // Only the first line of the mail body and the log line name the table
                            // that actually failed. An exception from SendMail or the role lookups
                            // is not caught here; it leaves through the per-order catch and skips
                            // the remaining tables of this order.
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                    Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                                , mailBody.ToString());
                            // Only ex.Message goes to the log. The full ex.ToString, with its
                            // stack trace, goes only into the mail.
                            Log("esordh错误:" + orderId + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esorddDataTable esorddLocal = new EsOrderDS.esorddDataTable();
                            esorddTableAdapter esorddAdapter = new esorddTableAdapter();
                            // Order lines are looked up locally by order id, the same key as the
                            // header.
                            esorddLocal = esorddAdapter.GetData(orderId);
                            // Lines are inserted as a set. If any line for this order exists
                            // locally, none of the cloud lines are added, even when the cloud
                            // holds more.
                            if (esorddLocal.Rows.Count == 0)
                            {
                                // Merge with its default schema rule appends any cloud column the
                                // typed table lacks. Every cloud column therefore has to exist in
                                // esordd for the ItemArray copy below to work.
                                esorddLocal.Merge(esorddCloud);
                                EsOrderDS.esorddDataTable esorddNew = new EsOrderDS.esorddDataTable();
                                for (int i42343 = 0; i42343 < esorddLocal.Rows.Count; i42343++)
                                {
                                    EsOrderDS.esorddRow newRow = esorddNew.NewesorddRow();
                                    // ItemArray copies the values by position. A merged row that
                                    // gained extra columns has a longer array than esorddNew
                                    // accepts, and the assignment throws ArgumentException, which
                                    // the catch below handles.
                                    newRow.ItemArray = esorddLocal.Rows[i42343].ItemArray;
                                    esorddNew.Rows.Add(newRow);
                                }
                                // One transaction: a batch that fails part way leaves no lines,
                                // so the next run finds none and copies them all again.
                                if (esorddNew.Rows.Count > 0)
                                    using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope())
                                    {
                                        esorddAdapter.Update(esorddNew);
                                        // Complete must run before the scope is disposed;
                                        // otherwise disposal rolls the inserts back.
                                        scope.Complete();
                                    }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Mail and log follow the header catch; the body's first line and the
                            // log line name esordd.
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordd 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                   Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                               , mailBody.ToString());
                            Log("esordd 错误:" + orderId + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordpDataTable esordpLocal = new EsOrderDS.esordpDataTable();
                            esordpTableAdapter esordpAdapter = new esordpTableAdapter();

                            // Payment-side rows, by the block's table, are looked up by order id
                            // like the lines above.
                            esordpLocal = esordpAdapter.GetData(orderId);
                            // As with the lines, a single existing local row for this order blocks
                            // the whole cloud set.
                            if (esordpLocal.Rows.Count == 0)
                            {
                                esordpLocal.Merge(esordpCloud);
                                EsOrderDS.esordpDataTable esordpNew = new EsOrderDS.esordpDataTable();
                                for (int i423 = 0; i423 < esordpLocal.Rows.Count; i423++)
                                {
                                    EsOrderDS.esordpRow newRow = esordpNew.NewesordpRow();
                                    newRow.ItemArray = esordpLocal.Rows[i423].ItemArray;
                                    esordpNew.Rows.Add(newRow);
                                }
                                // Update runs only when there is something to insert, so an empty
                                // cloud table sends nothing.
                                if (esordpNew.Rows.Count > 0)
                                    esordpAdapter.Update(esordpNew);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure here does not undo what the header and esordd blocks
                            // already wrote. Each block commits on its own, so an order can be
                            // left partly copied until a later run fills the tables that are still
                            // empty.
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordp 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , mailBody.ToString());
                            Log("esordp 错误:" + orderId + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordiDataTable esordiLocal = new EsOrderDS.esordiDataTable();
                            esordiTableAdapter esordiAdapter = new esordiTableAdapter();
                            // esordi follows the same lookup-by-order-id rule as esordd and
                            // esordp.
                            esordiLocal = esordiAdapter.GetData(orderId);
                            if (esordiLocal.Rows.Count == 0)
                            {
                                esordiLocal.Merge(esordiCloud);
                                EsOrderDS.esordiDataTable esordiNew = new EsOrderDS.esordiDataTable();
                                for (int i4243 = 0; i4243 < esordiLocal.Rows.Count; i4243++)
                                {
                                    EsOrderDS.esordiRow newRow = esordiNew.NewesordiRow();
                                    // Same positional ItemArray copy; the column rule stated for
                                    // esordd holds for esordi too.
                                    newRow.ItemArray = esordiLocal.Rows[i4243].ItemArray;
                                    esordiNew.Rows.Add(newRow);
                                }
                                if (esordiNew.Rows.Count > 0)
                                    esordiAdapter.Update(esordiNew);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An esordi failure is not retried within this run. The order simply
                            // stays off the finished list until the next call.
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordi 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("esordi 错误:" + orderId + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordlDataTable esordlLocal = new EsOrderDS.esordlDataTable();
                            esordlTableAdapter esordlAdapter = new esordlTableAdapter();
                            // esordl is also keyed by order id, so it shares the all-or-nothing
                            // presence test of the other line tables.
                            esordlLocal = esordlAdapter.GetData(orderId);
                            if (esordlLocal.Rows.Count == 0)
                            {
                                esordlLocal.Merge(esordlCloud);
                                EsOrderDS.esordlDataTable esordlNew = new EsOrderDS.esordlDataTable();
                                for (int i43 = 0; i43 < esordlLocal.Rows.Count; i43++)
                                {
                                    EsOrderDS.esordlRow newRow = esordlNew.NewesordlRow();
                                    newRow.ItemArray = esordlLocal.Rows[i43].ItemArray;
                                    esordlNew.Rows.Add(newRow);
                                }
                                if (esordlNew.Rows.Count > 0)
                                    esordlAdapter.Update(esordlNew);
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordl 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , mailBody.ToString());
                            Log("esordl 错误:" + orderId + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            // The invoice lookup is keyed by rcguid of the first row only, not by
                            // the order id. If that invoice already exists locally, every row in
                            // esrcivCloud is skipped, including rows with other keys.
                            if (esrcivCloud.Rows.Count > 0)
                            {
                                // The text of the first row's rcguid is parsed as a Guid. A null
                                // or non-GUID value throws FormatException, which the catch below
                                // handles.
                                Guid rcguid = new Guid(esrcivCloud.Rows[0]["rcguid"].ToString());
                                EsOrderDS.esrcivDataTable esrcivLocal = new EsOrderDS.esrcivDataTable();
                                esrcivTableAdapter esrcivAdapter = new esrcivTableAdapter();

                                // This lookup uses the invoice Guid, not the order id. Two orders
                                // that share an invoice meet the same local rows, and only the
                                // first of them inserts it.
                                esrcivLocal = esrcivAdapter.GetData(rcguid);
                                if (esrcivLocal.Rows.Count == 0)
                                {
                                    esrcivLocal.Merge(esrcivCloud);
                                    EsOrderDS.esrcivDataTable esrcivNew = new EsOrderDS.esrcivDataTable();
                                    for (int i432 = 0; i432 < esrcivLocal.Rows.Count; i432++)
                                    {
                                        EsOrderDS.esrcivRow newRow = esrcivNew.NewesrcivRow();
                                        newRow.ItemArray = esrcivLocal.Rows[i432].ItemArray;
                                        esrcivNew.Rows.Add(newRow);
                                    }
                                    // With the invoice absent locally, every cloud row of this
                                    // table is inserted in one Update.
                                    if (esrcivNew.Rows.Count > 0)
                                        esrcivAdapter.Update(esrcivNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esrciv 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("esrciv 错误:" + orderId + ex.Message, "F");
                        }
                        try
                        {
                            //录入数据
                            if (mfcontCloud.Rows.Count > 0)
                            {
                                // mfcont is keyed by ctckey from its first cloud row alone,
                                // following the same first-row rule as the invoice block. A row
                                // set the local side already knows by that key is skipped whole.
                                Guid ctckey = new Guid(mfcontCloud.Rows[0]["ctckey"].ToString());
                                EsOrderDS.mfcontDataTable mfcontLocal = new EsOrderDS.mfcontDataTable();
                                mfcontTableAdapter mfcontAdapter = new mfcontTableAdapter();
                                // GetData takes the Guid key, so rows already stored under that
                                // ctckey are found even if they came in with a different order.
                                mfcontLocal = mfcontAdapter.GetData(ctckey);
                                if (mfcontLocal.Rows.Count == 0)
                                {
                                    mfcontLocal.Merge(mfcontCloud);
                                    EsOrderDS.mfcontDataTable mfcontNew = new EsOrderDS.mfcontDataTable();
                                    for (int i4323 = 0; i4323 < mfcontLocal.Rows.Count; i4323++)
                                    {
                                        EsOrderDS.mfcontRow newRow = mfcontNew.NewmfcontRow();
                                        newRow.ItemArray = mfcontLocal.Rows[i4323].ItemArray;
                                        mfcontNew.Rows.Add(newRow);
                                    }
                                    if (mfcontNew.Rows.Count > 0)
                                        mfcontAdapter.Update(mfcontNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The body names mfcont; the subject still carries the shared esordh
                            // text.
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>mfcont 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("mfcont 错误:" + orderId + ex.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (mflocaCloud.Rows.Count > 0)
                            {
                                // mfloca uses lolkey from its first cloud row as the single key
                                // that decides whether any of its rows are inserted.
                                Guid lolkey = new Guid(mflocaCloud.Rows[0]["lolkey"].ToString());
                                EsOrderDS.mflocaDataTable mflocaLocal = new EsOrderDS.mflocaDataTable();
                                mflocaTableAdapter mflocaAdapter = new mflocaTableAdapter();

                                // The presence check looks only at that one lolkey; other lolkey
                                // values among the cloud rows are not looked up.
                                mflocaLocal = mflocaAdapter.GetData(lolkey);
                                if (mflocaLocal.Rows.Count == 0)
                                {
                                    mflocaLocal.Merge(mflocaCloud);
                                    EsOrderDS.mflocaDataTable mflocaNew = new EsOrderDS.mflocaDataTable();
                                    for (int i432 = 0; i432 < mflocaLocal.Rows.Count; i432++)
                                    {
                                        EsOrderDS.mflocaRow newRow = mflocaNew.NewmflocaRow();
                                        newRow.ItemArray = mflocaLocal.Rows[i432].ItemArray;
                                        mflocaNew.Rows.Add(newRow);
                                    }
                                    if (mflocaNew.Rows.Count > 0)
                                        mflocaAdapter.Update(mflocaNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>mfloca 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("mfloca 错误:" + orderId + ex.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (eslcdiCloud.Rows.Count > 0)
                            {
                                // eslcdi likewise takes ldlkey from its first cloud row as the
                                // sole existence key for the whole table.
                                Guid ldlkey = new Guid(eslcdiCloud.Rows[0]["ldlkey"].ToString());
                                EsOrderDS.eslcdiDataTable eslcdiLocal = new EsOrderDS.eslcdiDataTable();
                                eslcdiTableAdapter eslcdiAdapter = new eslcdiTableAdapter();
                                eslcdiLocal = eslcdiAdapter.GetData(ldlkey);
                                if (eslcdiLocal.Rows.Count == 0)
                                {
                                    eslcdiLocal.Merge(eslcdiCloud);
                                    EsOrderDS.eslcdiDataTable eslcdiNew = new EsOrderDS.eslcdiDataTable();
                                    for (int i4321 = 0; i4321 < eslcdiLocal.Rows.Count; i4321++)
                                    {
                                        EsOrderDS.eslcdiRow newRow = eslcdiNew.NeweslcdiRow();
                                        newRow.ItemArray = eslcdiLocal.Rows[i4321].ItemArray;
                                        eslcdiNew.Rows.Add(newRow);
                                    }
                                    // Rows reach the local table only through this Update; nothing
                                    // else in the block writes them.
                                    if (eslcdiNew.Rows.Count > 0)
                                        eslcdiAdapter.Update(eslcdiNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>eslcdi 云端运行拉单方法时出错:" + orderId);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , mailBody.ToString());
                            Log("eslcdi 错误:" + orderId + ex.Message, "F");
                        }
                        // The marker is sent only when all nine blocks finished without an
                        // exception. Without it, the order stays in the requested list and is
                        // processed again on the next call, where the local checks skip the tables
                        // already copied.
                        if (toDown)
                        {
                            // GetDBData is used here only for its side effect, and the returned
                            // DataSet is discarded. The marker goes to the local connection, the
                            // same one the requested list was read from.
                            Tiger.Common.DBClient.GetDBData("azure_FinishUserRequireOrder '" + EscapeSql(orderId) + "'", Tools.tiger13eshopconn);
                            Log("完成:" + orderId);
                        }
                    }
                }
                catch (Exception ex)
                {Log(orderId+"拉单错误");
                }
            }
            // The second pass walks every market row read at the start of the method, and each
            // market's orders are fetched from the cloud.
            foreach (DataRow dr in dtDown.Rows)
            {
                // The ammakt value of each market row is passed as the single argument of the
                // cloud order-head procedure.
                string mutiKey = dr["ammakt"].ToString();
                // Only the first table of the result is used. A market with no head rows adds no
                // work.
                DataTable dtOrder = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_orderhead '" + EscapeSql(mutiKey) + "'", oAzure).Tables[0];
                foreach (DataRow headRow in dtOrder.Rows)
                {
                    // Each head field goes to the local check as text through ToString: order id,
                    // status, pdat, ptyp and pamt in that order.
                    string o = headRow["orderid"].ToString();
                    string s = headRow["orderstatus"].ToString();
                    string d = headRow["pdat"].ToString();
                    string t = headRow["ptyp"].ToString();
                    string m = headRow["pamt"].ToString();
                    // This try covers one order head. An exception outside the table blocks logs
                    // the id and moves to the next head.
                    try
                    {
                    // Every order is logged before the check, whatever its outcome.
                    Log("检查是否已经拉单:" + o);
                    System.Diagnostics.Debug.WriteLine(o);
                    // A value of "1" means the order is already recorded locally, and only the
                    // cloud log call runs. Any other result, including an empty one, goes to full
                    // entry. A null scalar throws here, and the order is logged only.
                    string alreadyDownloaded = Tiger.Common.DBClient.GetScalar("Azuretolocal_downloadneworder_checkdownload '" + EscapeSql(o) + "','" + EscapeSql(s) + "','" + EscapeSql(d) + "','" + EscapeSql(t) + "','" + EscapeSql(m) + "'", Tools.tiger13eshopconn).ToString();
                    if (alreadyDownloaded == "1")
                    {
                        // The cloud log call takes the order, status, type and amount; pdat is
                        // passed only to the local check above.
                        Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_log '" + EscapeSql(o) + "','" + EscapeSql(s) + "','" + EscapeSql(t) + "','" + EscapeSql(m) + "'", oAzure);
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("开始录入" + o);
                        Log("开始录入:" + o);
                        // A missing order or a result with fewer than nine tables throws here, and
                        // the order is logged only.
                        DataSet ds = Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_detail '" + EscapeSql(o) + "'", oAzure);
                        // The table positions match those read in the first pass, since both call
                        // the same detail procedure.
                        DataTable esordhCloud = ds.Tables[0];
                        DataTable esorddCloud = ds.Tables[1];
                        DataTable esordpCloud = ds.Tables[2];
                        DataTable esordiCloud = ds.Tables[3];
                        DataTable esordlCloud = ds.Tables[4];
                        DataTable esrcivCloud = ds.Tables[5];
                        DataTable mfcontCloud = ds.Tables[6];
                        DataTable mflocaCloud = ds.Tables[7];
                        DataTable eslcdiCloud = ds.Tables[8];
                        //传送绩效
                        if (ds.Tables.Count >= 10)
                        {
                            try
                            {
                                DataTable pointTable = ds.Tables[9];
                                string pointSqlFormat = "Azuretolocal_downloadneworder_point '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                                for (int i = 0; i < pointTable.Rows.Count; i++)
                                {
                                    try
                                    {
                                        string pointSql = string.Format(pointSqlFormat, EscapeSql(pointTable.Rows[i][0].ToString()), EscapeSql(pointTable.Rows[i][1].ToString()), EscapeSql(pointTable.Rows[i][2].ToString()), EscapeSql(pointTable.Rows[i][3].ToString()), EscapeSql(pointTable.Rows[i][4].ToString()), EscapeSql(pointTable.Rows[i][5].ToString()), EscapeSql(pointTable.Rows[i][6].ToString()), EscapeSql(pointTable.Rows[i][7].ToString()));
                                        Tiger.Common.DBClient.NonQuery(pointSql, Tools.tiger13eshopconn);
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
                            EsOrderDS.esordhDataTable esordhLocal = new EsOrderDS.esordhDataTable();
                            esordhTableAdapter esordhAdapter = new esordhTableAdapter();

                            // The local header lookup uses the head's order id o, the same key the
                            // first pass used for requested orders. An order copied in one pass is
                            // therefore skipped, table by table, in the other.
                            esordhLocal = esordhAdapter.GetData(o);

                            if (esordhLocal.Rows.Count == 0)
                            {
                                if (esordhCloud.Rows.Count > 0)
                                {
                                    // Merge and the fresh Added rows below mirror the first pass;
                                    // only rows built in esordhNew are inserted.
                                    esordhLocal.Merge(esordhCloud);

                                    int i121 = 0;
                                    EsOrderDS.esordhDataTable esordhNew = new EsOrderDS.esordhDataTable();
                                    foreach (EsOrderDS.esordhRow row in esordhLocal)
                                    {
                                        EsOrderDS.esordhRow newRow = esordhNew.NewesordhRow();
                                        newRow.ohbadr = row.ohbadr;
                                        // The field list matches the first pass. A column added to
                                        // esordh has to be listed in both loops, or it stays at
                                        // its default in one of them.
                                        newRow.ohbcnt = row.ohbcnt;
                                        newRow.ohbFna = row.ohbFna;
                                        newRow.ohbgid = row.ohbgid;
                                        newRow.ohbLna = row.ohbLna;
                                        newRow.ohboxt = row.ohboxt;
                                        newRow.ohbran = row.ohbran;
                                        newRow.ohbrmk = row.ohbrmk;
                                        newRow.ohbsta = row.ohbsta;
                                        newRow.ohbtel = row.ohbtel;
                                        newRow.ohbzip = row.ohbzip;
                                        newRow.ohcard = row.ohcard;
                                        newRow.ohcdat = row.ohcdat;
                                        newRow.ohcust = row.ohcust;
                                        newRow.ohdmsg = row.ohdmsg;
                                        newRow.ohepvd = row.ohepvd;
                                        newRow.ohfrom = row.ohfrom;
                                        newRow.ohguid = row.ohguid;
                                        newRow.ohiden = row.ohiden;
                                        newRow.ohmakt = row.ohmakt;
                                        newRow.ohmdsc = row.ohmdsc;
                                        newRow.ohodat = row.ohodat;
                                        newRow.ohpdat = row.ohpdat;
                                        newRow.ohrgid = row.ohrgid;
                                        newRow.ohsinv = row.ohsinv;
                                        newRow.ohsout = row.ohsout;
                                        newRow.ohstat = row.ohstat;
                                        newRow.ohtdat = row.ohtdat;
                                        newRow.ohtinv = row.ohtinv;
                                        newRow.ohtran = row.ohtran;
                                        newRow.ohtxnt = row.ohtxnt;
                                        newRow.ohuser = row.ohuser;
                                        newRow.ohvcad = row.ohvcad;
                                        // ohvcif again gets Guid.Empty instead of the cloud value,
                                        // as in the first pass.
                                        newRow.ohvcif = Guid.Empty;
                                        newRow.rowguid = row.rowguid;
                                        esordhNew.Rows.Add(newRow);
                                    }
                                    if (esordhLocal.Rows.Count > 0)
                                    {
                                        esordhAdapter.Update(esordhNew);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The header catch here matches the first pass, with o in the body and
                            // in the log line.
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordh 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                    Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                                , mailBody.ToString());
                            Log("esordh错误:" + o + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esorddDataTable esorddLocal = new EsOrderDS.esorddDataTable();
                            esorddTableAdapter esorddAdapter = new esorddTableAdapter();
                            // Lines are looked up by o; any local line for this order blocks the
                            // whole cloud set.
                            esorddLocal = esorddAdapter.GetData(o);
                            if (esorddLocal.Rows.Count == 0)
                            {
                                esorddLocal.Merge(esorddCloud);
                                EsOrderDS.esorddDataTable esorddNew = new EsOrderDS.esorddDataTable();
                                for (int i4231 = 0; i4231 < esorddLocal.Rows.Count; i4231++)
                                {
                                    EsOrderDS.esorddRow newRow = esorddNew.NewesorddRow();
                                    newRow.ItemArray = esorddLocal.Rows[i4231].ItemArray;
                                    esorddNew.Rows.Add(newRow);
                                }
                                // Here the esordd insert runs without the TransactionScope used in
                                // the first pass. If it stops part way, the lines already written
                                // remain, and the next run's local check finds them and skips the
                                // block.
                                if (esorddNew.Rows.Count > 0)
                                    esorddAdapter.Update(esorddNew);
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordd 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                   Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                               , mailBody.ToString());
                            Log("esordd 错误:" + o + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordpDataTable esordpLocal = new EsOrderDS.esordpDataTable();
                            esordpTableAdapter esordpAdapter = new esordpTableAdapter();

                            esordpLocal = esordpAdapter.GetData(o);
                            if (esordpLocal.Rows.Count == 0)
                            {
                                esordpLocal.Merge(esordpCloud);
                                EsOrderDS.esordpDataTable esordpNew = new EsOrderDS.esordpDataTable();
                                for (int i4232 = 0; i4232 < esordpLocal.Rows.Count; i4232++)
                                {
                                    EsOrderDS.esordpRow newRow = esordpNew.NewesordpRow();
                                    newRow.ItemArray = esordpLocal.Rows[i4232].ItemArray;
                                    esordpNew.Rows.Add(newRow);
                                }
                                if (esordpNew.Rows.Count > 0)
                                    esordpAdapter.Update(esordpNew);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Blocks commit independently here too, so earlier tables keep their
                            // inserted rows when this one fails.
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordp 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , mailBody.ToString());
                            Log("esordp 错误:" + o + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordiDataTable esordiLocal = new EsOrderDS.esordiDataTable();
                            esordiTableAdapter esordiAdapter = new esordiTableAdapter();
                            // esordi again uses the order-id lookup and the positional ItemArray
                            // copy.
                            esordiLocal = esordiAdapter.GetData(o);
                            if (esordiLocal.Rows.Count == 0)
                            {
                                esordiLocal.Merge(esordiCloud);
                                EsOrderDS.esordiDataTable esordiNew = new EsOrderDS.esordiDataTable();
                                for (int i423 = 0; i423 < esordiLocal.Rows.Count; i423++)
                                {
                                    EsOrderDS.esordiRow newRow = esordiNew.NewesordiRow();
                                    newRow.ItemArray = esordiLocal.Rows[i423].ItemArray;
                                    esordiNew.Rows.Add(newRow);
                                }
                                if (esordiNew.Rows.Count > 0)
                                    esordiAdapter.Update(esordiNew);
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordi 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("esordi 错误:" + o + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            EsOrderDS.esordlDataTable esordlLocal = new EsOrderDS.esordlDataTable();
                            esordlTableAdapter esordlAdapter = new esordlTableAdapter();
                            // esordl follows the same presence rule and copy as the other order-id
                            // tables.
                            esordlLocal = esordlAdapter.GetData(o);
                            if (esordlLocal.Rows.Count == 0)
                            {
                                esordlLocal.Merge(esordlCloud);
                                EsOrderDS.esordlDataTable esordlNew = new EsOrderDS.esordlDataTable();
                                for (int i43 = 0; i43 < esordlLocal.Rows.Count; i43++)
                                {
                                    EsOrderDS.esordlRow newRow = esordlNew.NewesordlRow();
                                    newRow.ItemArray = esordlLocal.Rows[i43].ItemArray;
                                    esordlNew.Rows.Add(newRow);
                                }
                                if (esordlNew.Rows.Count > 0)
                                    esordlAdapter.Update(esordlNew);
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esordl 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , mailBody.ToString());
                            Log("esordl 错误:" + o + ex.Message, "F");
                        }

                        //录入数据
                        try
                        {
                            if (esrcivCloud.Rows.Count > 0)
                            {
                                Guid rcguid = new Guid(esrcivCloud.Rows[0]["rcguid"].ToString());
                                EsOrderDS.esrcivDataTable esrcivLocal = new EsOrderDS.esrcivDataTable();
                                esrcivTableAdapter esrcivAdapter = new esrcivTableAdapter();
                                esrcivLocal = esrcivAdapter.GetData(rcguid);
                                if (esrcivLocal.Rows.Count == 0)
                                {
                                    esrcivLocal.Merge(esrcivCloud);
                                    EsOrderDS.esrcivDataTable esrcivNew = new EsOrderDS.esrcivDataTable();
                                    for (int i4232 = 0; i4232 < esrcivLocal.Rows.Count; i4232++)
                                    {
                                        EsOrderDS.esrcivRow newRow = esrcivNew.NewesrcivRow();
                                        newRow.ItemArray = esrcivLocal.Rows[i4232].ItemArray;
                                        esrcivNew.Rows.Add(newRow);
                                    }
                                    if (esrcivNew.Rows.Count > 0)
                                        esrcivAdapter.Update(esrcivNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>esrciv 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("esrciv 错误:" + o + ex.Message, "F");
                        }
                        try
                        {
                            //录入数据
                            if (mfcontCloud.Rows.Count > 0)
                            {
                                // ctckey from the first mfcont row decides alone whether any
                                // mfcont row is inserted.
                                Guid ctckey = new Guid(mfcontCloud.Rows[0]["ctckey"].ToString());
                                EsOrderDS.mfcontDataTable mfcontLocal = new EsOrderDS.mfcontDataTable();
                                mfcontTableAdapter mfcontAdapter = new mfcontTableAdapter();
                                mfcontLocal = mfcontAdapter.GetData(ctckey);
                                if (mfcontLocal.Rows.Count == 0)
                                {
                                    mfcontLocal.Merge(mfcontCloud);
                                    EsOrderDS.mfcontDataTable mfcontNew = new EsOrderDS.mfcontDataTable();
                                    for (int i4323 = 0; i4323 < mfcontLocal.Rows.Count; i4323++)
                                    {
                                        EsOrderDS.mfcontRow newRow = mfcontNew.NewmfcontRow();
                                        newRow.ItemArray = mfcontLocal.Rows[i4323].ItemArray;
                                        mfcontNew.Rows.Add(newRow);
                                    }
                                    if (mfcontNew.Rows.Count > 0)
                                        mfcontAdapter.Update(mfcontNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;
                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>mfcont 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("mfcont 错误:" + o + ex.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (mflocaCloud.Rows.Count > 0)
                            {
                                // lolkey from the first mfloca row is the sole existence key for
                                // this table.
                                Guid lolkey = new Guid(mflocaCloud.Rows[0]["lolkey"].ToString());
                                EsOrderDS.mflocaDataTable mflocaLocal = new EsOrderDS.mflocaDataTable();
                                mflocaTableAdapter mflocaAdapter = new mflocaTableAdapter();
                                mflocaLocal = mflocaAdapter.GetData(lolkey);
                                if (mflocaLocal.Rows.Count == 0)
                                {
                                    mflocaLocal.Merge(mflocaCloud);
                                    EsOrderDS.mflocaDataTable mflocaNew = new EsOrderDS.mflocaDataTable();
                                    for (int i4232 = 0; i4232 < mflocaLocal.Rows.Count; i4232++)
                                    {
                                        EsOrderDS.mflocaRow newRow = mflocaNew.NewmflocaRow();
                                        newRow.ItemArray = mflocaLocal.Rows[i4232].ItemArray;
                                        mflocaNew.Rows.Add(newRow);
                                    }
                                    if (mflocaNew.Rows.Count > 0)
                                        mflocaAdapter.Update(mflocaNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>mfloca 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                 Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                             , mailBody.ToString());
                            Log("mfloca 错误:" + o + ex.Message, "F");
                        }

                        try
                        {
                            //录入数据
                            if (eslcdiCloud.Rows.Count > 0)
                            {
                                // ldlkey from the first eslcdi row is the sole existence key for
                                // this table.
                                Guid ldlkey = new Guid(eslcdiCloud.Rows[0]["ldlkey"].ToString());
                                EsOrderDS.eslcdiDataTable eslcdiLocal = new EsOrderDS.eslcdiDataTable();
                                eslcdiTableAdapter eslcdiAdapter = new eslcdiTableAdapter();
                                eslcdiLocal = eslcdiAdapter.GetData(ldlkey);
                                if (eslcdiLocal.Rows.Count == 0)
                                {
                                    eslcdiLocal.Merge(eslcdiCloud);
                                    EsOrderDS.eslcdiDataTable eslcdiNew = new EsOrderDS.eslcdiDataTable();
                                    for (int i4231 = 0; i4231 < eslcdiLocal.Rows.Count; i4231++)
                                    {
                                        EsOrderDS.eslcdiRow newRow = eslcdiNew.NeweslcdiRow();
                                        newRow.ItemArray = eslcdiLocal.Rows[i4231].ItemArray;
                                        eslcdiNew.Rows.Add(newRow);
                                    }
                                    if (eslcdiNew.Rows.Count > 0)
                                        eslcdiAdapter.Update(eslcdiNew);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            toDown = false;

                            StringBuilder mailBody = new System.Text.StringBuilder();
                            mailBody.AppendLine("<span>eslcdi 云端运行拉单方法时出错:" + o);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("错误信息: " + ex.ToString());
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作人:" + System.Environment.UserName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            mailBody.AppendLine("</br>");
                            mailBody.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("SYSTEM", "F"),
                                  Tools.Instance.GetEmailRole("SYSTEM", "T"), Tools.Instance.GetEmailRole("SYSTEM", "C"), "云端 拉单出错运行downloadorder方法时出错 esordh"
                              , mailBody.ToString());
                            Log("eslcdi 错误:" + o + ex.Message, "F");
                        }
                        // Success ends with the same cloud log call as the already-recorded
                        // branch. Both routes therefore leave the order logged with its current
                        // status, type and amount, and a failed block skips this call so the order
                        // is handled again on the next run.
                        if (toDown)
                        {
                            // The result of the log call is discarded. Only the order id, status,
                            // type and amount are sent, each escaped and quoted.
                            Tiger.Common.DBClient.GetDBData("Azuretolocal_downloadneworder_log '" + EscapeSql(o) + "','" + EscapeSql(s) + "','" + EscapeSql(t) + "','" + EscapeSql(m) + "'", oAzure);
                            Log("完成:" + o);
                        }
                    }
                    }
                    catch (Exception ex)
                    {Log(o+"拉单错误");
                    }
                }
            }
        }

        #endregion
    }
}
