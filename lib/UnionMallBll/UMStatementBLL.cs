/*
 * Writes mall statement files into the statement tables of the ERP database and reads Suning
 * batches back. Each per-site import hands its table to Import with a fixed site code and, as
 * batch, whatever key the caller gives: a batch id, a period or a settle date. Import opens the
 * um_invohead row for that batch and site when none exists, then writes one um_invodetail row per
 * non-empty line, with order, sku, quantity and amount taken through Cell. The Suning methods
 * open, list and close batches and sum a batch's unmatched sales. All SQL runs on
 * UMTools.tiger13eshopconn, and the shared Instance holds no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallBll
{
    /// <summary>
    /// Malls' statements (the maker's UnionMallBll), written from its callers: each import keeps the
    /// rows of a statement file under its batch (every cell, plus the order, sku, quantity and amount
    /// that its columns name) and returns how many rows it kept.
    /// </summary>
    public class UMStatementBLL
    {
        /// <summary>
        /// Created once by the static initializer; every caller shares it, which is harmless since
        /// the class keeps no instance fields.
        /// </summary>
        private static readonly UMStatementBLL instance = new UMStatementBLL();

        public static UMStatementBLL Instance
        {
            get { return instance; }
        }

        // Column names that carry the order, the sku, the quantity and the amount of a line.
        private static readonly string[] OrderColumns = { "订单号", "订单编号", "订单号码", "订单", "orderid", "order_id", "ordercode" };
        private static readonly string[] SkuColumns = { "商品编码", "商品编号", "商家编码", "货号", "sku", "skun", "productcode" };
        private static readonly string[] QtyColumns = { "数量", "商品数量", "销售数量", "qty", "ordercount" };
        private static readonly string[] AmountColumns = { "结算金额", "金额", "实收金额", "应结金额", "amount", "paymoney" };

        /// <summary>
        /// A C# null would leave the parameter without a value, so null is turned into DBNull.Value
        /// and the column gets SQL NULL instead; for example a null remark in
        /// ImportRalvatra100Reference is stored as NULL.
        /// </summary>
        private static SqlParameter P(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// The list order decides, not the column order: each name is tried against every column
        /// before the next name is tried. A table with columns "金额" then "结算金额" yields the second
        /// column, because "结算金额" comes first in AmountColumns. Header names are trimmed and
        /// compared ignoring case, so " OrderCount " matches "ordercount". When no column matches,
        /// the result is the empty string, and a DBNull cell also gives an empty string.
        /// </summary>
        private static string Cell(DataRow row, string[] names)
        {
            foreach (string name in names)
                foreach (DataColumn column in row.Table.Columns)
                    if (string.Equals(column.ColumnName.Trim(), name, StringComparison.OrdinalIgnoreCase))
                        return row[column].ToString().Trim();
            return string.Empty;
        }

        /// <summary>
        /// Keeps the non-empty rows of a statement under the batch (opened if new); returns their number.
        /// </summary>
        private int Import(string site, DataTable dt, string batchID, string statementType)
        {
            // The where-not-exists guard makes repeated imports into the same batch and site share
            // one head row. The stype of an existing head is left as it was, even when a later
            // import passes a different statement type.
            DBClient.NonQuery("insert into um_invohead (batchid, site, stype) select @batch, @site, @stype"
                + " where not exists(select 1 from um_invohead where batchid = @batch and site = @site)",
                new SqlParameter[] { P("@batch", batchID), P("@site", site), P("@stype", statementType) }, UMTools.tiger13eshopconn);
            // Counts only the rows actually written, so blank lines do not count. A table with no
            // rows still opens the head and returns 0.
            int count = 0;
            foreach (DataRow row in dt.Rows)
            {
                List<string> cols = new List<string>();
                List<string> vals = new List<string>();
                // A row counts as empty only when every one of its cells is blank after trimming.
                // A single non-blank cell, even in a column that no list names, keeps the row.
                bool empty = true;
                foreach (DataColumn column in dt.Columns)
                {
                    cols.Add(column.ColumnName);
                    vals.Add(row[column].ToString());
                    if (row[column].ToString().Trim().Length > 0)
                        empty = false;
                }
                if (empty)
                    continue;
                int qty;
                decimal amount;
                // These texts are parsed below, and parse failure gives NULL rather than an error.
                // With qtyText "2" the qty is 2, but "2.0" or "" fail int.TryParse and store NULL.
                // decimal.TryParse uses the current culture, so the decimal separator follows the
                // thread's culture.
                string qtyText = Cell(row, QtyColumns);
                string amountText = Cell(row, AmountColumns);
                // The whole line is kept as well: @cols holds every column name and @vals every
                // cell text, in the table's column order, beside the extracted fields.
                DBClient.NonQuery("insert into um_invodetail (site, batchid, stype, orderid, skun, qty, amount, cols, vals) values (@site, @batch, @stype, @order, @skun, @qty, @amount, @cols, @vals)",
                    new SqlParameter[] { P("@site", site), P("@batch", batchID), P("@stype", statementType), P("@order", Cell(row, OrderColumns)), P("@skun", Cell(row, SkuColumns)),
                        P("@qty", int.TryParse(qtyText, out qty) ? (object)qty : DBNull.Value), P("@amount", decimal.TryParse(amountText, out amount) ? (object)amount : DBNull.Value),
                        P("@cols", cols.ToArray()), P("@vals", vals.ToArray()) },
                    UMTools.tiger13eshopconn);
                count++;
            }
            return count;
        }

        /// <summary>
        /// These wrappers differ only in the fixed site code and in what is passed as batch and as
        /// statement type. VJIA, 3G, YOULE and RALVATRA always store an empty statement type.
        /// </summary>
        public int ImportVJInvoDt(DataTable dt, string batchID)
        {
            return Import("VJIA", dt, batchID, string.Empty);
        }

        public int Import3GInvoDt(DataTable dt, string batchID)
        {
            return Import("3G", dt, batchID, string.Empty);
        }

        /// <summary>
        /// Imports a 3G statement text: a header line and one line per row, split by tabs (or commas
        /// when the header has no tab).
        /// </summary>
        public int Import3GInvoDt(string content, string batchID)
        {
            // Dropping every "\r" lets both "\r\n" and "\n" files split on "\n" alone.
            string[] lines = content.Replace("\r", "").Split('\n');
            // The header line alone decides the separator for the whole file. A data line that
            // uses the other separator ends up as one cell in the first column.
            char separator = lines[0].Contains("\t") ? '\t' : ',';
            DataTable dt = new DataTable();
            // A repeated header name gets the current column count appended. For the header
            // "a,b,a", the third column is added when two exist, so it becomes "a2" and no
            // duplicate-name error is raised.
            foreach (string name in lines[0].Split(separator))
                dt.Columns.Add(dt.Columns.Contains(name.Trim()) ? name.Trim() + dt.Columns.Count : name.Trim());
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                    continue;
                string[] values = lines[i].Split(separator);
                DataRow row = dt.NewRow();
                // Values beyond the header's columns are dropped. Columns a short line does not
                // reach stay DBNull, which Import reads as empty text.
                for (int j = 0; j < values.Length && j < dt.Columns.Count; j++)
                    row[j] = values[j].Trim();
                dt.Rows.Add(row);
            }
            return Import("3G", dt, batchID, string.Empty);
        }

        public int ImportYouLeInvoDt(DataTable dt, string batchID)
        {
            return Import("YOULE", dt, batchID, string.Empty);
        }

        public int ImportRalvatraInvoDt(DataTable dt, string batchID)
        {
            return Import("RALVATRA", dt, batchID, string.Empty);
        }

        public int ImportDangDangInvoDt(DataTable dt, string batchID, string tableName)
        {
            return Import("DANGDANG", dt, batchID, tableName);
        }

        public int ImportVelreTraInvoDt(DataTable dt, string batchID, string statementType)
        {
            return Import("VELRETRA", dt, batchID, statementType);
        }

        /// <summary>
        /// Here the period, and for Yihaodian the settle date, is the batch key. Every import for
        /// the same period and site therefore shares one head.
        /// </summary>
        public int Import360BUYInvoDt(DataTable dt, string period, string statementType)
        {
            return Import("360BUY", dt, period, statementType);
        }

        public int ImportJDSOPInvoDt(DataTable dt, string batchID, string statementType)
        {
            return Import("JDSOP", dt, batchID, statementType);
        }

        public int ImportSuningInvoDt(DataTable dt, string batchID, string statementType)
        {
            return Import("SUNING", dt, batchID, statementType);
        }

        public int ImportYihaodianInvoDt(DataTable dt, string settleDate, string statementType)
        {
            return Import("YIHAODIAN", dt, settleDate, statementType);
        }

        /// <summary>
        /// Keeps one settled invoice line of Yihaodian under the batch.
        /// </summary>
        public void ImportYihaodianInvo(string batchID, string id, string orderDate, string productCode, string productCName, string orderCount,
            string orderCode, string orderStatus, string needPayMoney, string returnMoney, string commission, string otherMoney, string payMoney,
            string unPaidMoney, string isSettle, string settleType)
        {
            DataTable dt = new DataTable();
            // These names let Cell find the fields. "orderCount" matches QtyColumns' "ordercount",
            // "productCode" matches "productcode", "orderCode" matches "ordercode", and "payMoney"
            // matches "paymoney". "needPayMoney" and "unPaidMoney" do not match, because the
            // comparison is on whole names. The last column keeps the name "settlteType".
            string[] names = { "id", "orderDate", "productCode", "productCName", "orderCount", "orderCode", "orderStatus", "needPayMoney", "returnMoney",
                "commission", "otherMoney", "payMoney", "unPaidMoney", "isSettle", "settlteType" };
            foreach (string name in names)
                dt.Columns.Add(name);
            dt.Rows.Add(id, orderDate, productCode, productCName, orderCount, orderCode, orderStatus, needPayMoney, returnMoney, commission, otherMoney,
                payMoney, unPaidMoney, isSettle, settleType);
            // The count Import returns is discarded. Each call writes at most one detail row, none
            // when every argument is blank.
            Import("YIHAODIAN", dt, batchID, settleType);
        }

        /// <summary>
        /// Opens a Suning batch for the statement period.
        /// </summary>
        public void ImportSuningInvoDtHead(string batchID, string statementType, DateTime from, DateTime to)
        {
            // A plain insert, unlike the guarded one in Import. Call it before ImportSuningInvoDt
            // for the same batch, so that Import finds this head and leaves it, with its dates, as
            // it is.
            DBClient.NonQuery("insert into um_invohead (batchid, site, stype, fromdate, todate) values (@batch, 'SUNING', @stype, @from, @to)",
                new SqlParameter[] { P("@batch", batchID), P("@stype", statementType), P("@from", from), P("@to", to) }, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The open Suning batches (batchid, stype, fromdate, todate, status).
        /// </summary>
        public DataSet ShowSuningBatchID()
        {
            // Only rows with status 'O' are returned, oldest created first. A batch closed by
            // CloseSuningBatchID no longer appears here.
            return DBClient.GetDBData("select batchid, stype, fromdate, todate, status from um_invohead where site = 'SUNING' and status = 'O' order by createtime",
                new SqlParameter[0], UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// Closes a Suning batch; returns it.
        /// </summary>
        public DataSet CloseSuningBatchID(string batchID)
        {
            // Sets status 'C' and a close time for the Suning head with this batch id, then
            // returns the changed row. The result has no rows when no such batch exists.
            return DBClient.GetDBData("update um_invohead set status = 'C', closetime = now() where site = 'SUNING' and batchid = @batch returning batchid, stype, fromdate, todate, status",
                new SqlParameter[] { P("@batch", batchID) }, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The sales of a Suning batch that no ERP order carries (their order is no order's CREFE),
        /// summed by sku: tdskun, tdtqty, tdamnt.
        /// </summary>
        public DataSet ShowSuningDiffSales(string batchID)
        {
            // Lines with a NULL or empty sku are left out, and a NULL qty or amount counts as 0.
            // For example, two unmatched lines of sku A, one with qty 1 and amount 100 and one
            // with qty NULL and amount 50, give the row A, 1, 150. A line counts as matched when
            // some esordi row has oiprop 'CREFE' and oivalu equal to its orderid.
            return DBClient.GetDBData("select skun as tdskun, sum(coalesce(qty, 0)) as tdtqty, sum(coalesce(amount, 0)) as tdamnt from um_invodetail d"
                + " where d.site = 'SUNING' and d.batchid = @batch and coalesce(d.skun, '') <> ''"
                + " and not exists(select 1 from esordi i where i.oiprop = 'CREFE' and i.oivalu = d.orderid)"
                + " group by skun order by skun", new SqlParameter[] { P("@batch", batchID) }, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// Keeps the cash on delivery that the 100 carrier collected for an order.
        /// </summary>
        public void ImportRalvatra100Reference(string onlineOrderID, string shipNo, string poNumber, string company, decimal cod, string remark)
        {
            // Each call inserts a new row. Nothing here checks whether the same order or ship
            // number was already kept.
            DBClient.NonQuery("insert into um_codreference (onlineorderid, shipno, ponumber, company, cod, remark) values (@online, @ship, @po, @company, @cod, @remark)",
                new SqlParameter[] { P("@online", onlineOrderID), P("@ship", shipNo), P("@po", poNumber), P("@company", company), P("@cod", cod), P("@remark", remark) },
                UMTools.tiger13eshopconn);
        }
    }
}
