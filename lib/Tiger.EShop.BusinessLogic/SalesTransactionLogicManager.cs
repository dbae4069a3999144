using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Tiger.Common;
using Tiger.EShop.Entity;
using Tiger.EShop.Entity.SalesTransactionDSTableAdapters;

namespace Tiger.EShop.BusinessLogic
{
    /// <summary>
    /// The sales transactions of the shops' registers (the maker's SalesTransactionLogicManager),
    /// written from its callers: invoice numbers, cancelling a sale, the promotion of a commission,
    /// the sold items of a shop and the daily offset records (crctdr). They are kept in the core
    /// database (connection tiger0).
    /// </summary>
    public class SalesTransactionLogicManager
    {
        private static readonly SalesTransactionLogicManager instance = new SalesTransactionLogicManager();

        public static SalesTransactionLogicManager Instance
        {
            get { return instance; }
        }

        internal static string CoreConnection
        {
            get { return SalesTransactionTableAdapter.CoreConnection; }
        }

        /// <summary>
        /// The next invoice number of the register (shop, crid) on the date.
        /// </summary>
        public int GetInvoice(DateTime transactionDate, string shop, string crid)
        {
            object n = DBClient.GetScalar("select coalesce(max(thinvo), 0) + 1 from crctrh where thtdat = @date and thshop = @shop and thcrid = @crid",
                new SqlParameter[] { new SqlParameter("@date", transactionDate.Date), new SqlParameter("@shop", shop), new SqlParameter("@crid", crid) }, CoreConnection);
            return Convert.ToInt32(n);
        }

        /// <summary>
        /// The sale with its details.
        /// </summary>
        public SalesTransactionDS GetDSBySalesTransactionIdentity(DateTime transactionDate, string shop, string crid, int invoice)
        {
            SalesTransactionDS ds = new SalesTransactionDS();
            new SalesTransactionTableAdapter().FillByIdentity(ds.SalesTransaction, transactionDate, shop, crid, invoice);
            new SalesTransactionDetailsTableAdapter().FillByIdentity(ds.SalesTransactionDetails, transactionDate, shop, crid, invoice);
            return ds;
        }

        /// <summary>
        /// Voids the sale (Void = Y), so that it no longer counts for the date.
        /// </summary>
        public void CancelSale(DateTime transactionDate, string shop, string crid, int invoice)
        {
            DBClient.NonQuery("update crctrh set thvoid = 'Y', thupdt = 'Y' where thtdat = @date and thshop = @shop and thcrid = @crid and thinvo = @invo",
                new SqlParameter[] { new SqlParameter("@date", transactionDate.Date), new SqlParameter("@shop", shop), new SqlParameter("@crid", crid), new SqlParameter("@invo", invoice) }, CoreConnection);
        }

        /// <summary>
        /// The promotion id of a commission rate given to the shop for the style: the promotion of
        /// that shop and rate, made when missing (PM + shop + rate).
        /// </summary>
        public string GenPromotion(string shop, string styleID, decimal commission)
        {
            string promotionID = "PM" + shop + decimal.Round(commission, 0).ToString("000");
            SqlParameter[] paras = new SqlParameter[] { new SqlParameter("@prom", promotionID), new SqlParameter("@shop", shop), new SqlParameter("@style", styleID), new SqlParameter("@rate", commission) };
            DBClient.NonQuery("insert into crprom(pmprom, pmshop, pmstyl, pmrate) select @prom, @shop, @style, @rate where not exists(select 1 from crprom where pmprom = @prom and pmstyl = @style)", paras, CoreConnection);
            return promotionID;
        }

        /// <summary>
        /// The items sold (less returned) by the shop between the dates, one row per sku.
        /// </summary>
        public SalesTransactionDS.AmazonSalesItemDataTable GetSalesItemByShop(string shop, DateTime fromDate, DateTime toDate)
        {
            return new AmazonSalesItemTableAdapter().GetDataByShop(shop, fromDate, toDate);
        }

        /// <summary>
        /// Makes the offset records (crctdr) of the register for the date: per sku the quantity and
        /// amount of the day's sales that are not void, returns counted negative; the records made
        /// before for that day are replaced.
        /// </summary>
        public void GenCrctdr(DateTime transactionDate, string shop, string crid)
        {
            SqlParameter[] paras = new SqlParameter[] { new SqlParameter("@date", transactionDate.Date), new SqlParameter("@shop", shop), new SqlParameter("@crid", crid) };
            DBClient.NonQuery("delete from crctdr where crtdat = @date and crshop = @shop and crcrid = @crid", paras, CoreConnection);
            paras = new SqlParameter[] { new SqlParameter("@date", transactionDate.Date), new SqlParameter("@shop", shop), new SqlParameter("@crid", crid) };
            DBClient.NonQuery("insert into crctdr(crtdat, crshop, crcrid, crskun, crquty, cramnt)"
                + " select d.tdtdat, d.tdshop, d.tdcrid, d.tdskun, sum(case when d.tdsorr = 'R' then -d.tdquty else d.tdquty end), sum(case when d.tdsorr = 'R' then -d.tdsubt else d.tdsubt end)"
                + " from crctrd d join crctrh h on h.thtdat = d.tdtdat and h.thshop = d.tdshop and h.thcrid = d.tdcrid and h.thinvo = d.tdinvo"
                + " where d.tdtdat = @date and d.tdshop = @shop and d.tdcrid = @crid and coalesce(h.thvoid, '') <> 'Y'"
                + " group by d.tdtdat, d.tdshop, d.tdcrid, d.tdskun", paras, CoreConnection);
        }
    }
}
