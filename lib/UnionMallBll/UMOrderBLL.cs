using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallBll
{
    /// <summary>
    /// Orders of the malls in the ERP (the maker's UnionMallBll), written from its callers: the ERP
    /// order (esordh, esordi, esordd), its status, amounts, properties and cancelling. The other
    /// groups of members are in the UMOrderBLL.*.cs files beside this one.
    /// </summary>
    public partial class UMOrderBLL
    {
        private static readonly UMOrderBLL instance = new UMOrderBLL();

        public static UMOrderBLL Instance
        {
            get { return instance; }
        }

        public UMOrderBLL()
        {
        }

        private static SqlParameter P(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        private static DataTable Table(string sql, params SqlParameter[] paras)
        {
            return DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn).Tables[0];
        }

        /// <summary>
        /// The first column of the first row as text, or empty when there is none.
        /// </summary>
        private static string Text(string sql, params SqlParameter[] paras)
        {
            object o = DBClient.GetScalar(sql, paras, UMTools.tiger13eshopconn);
            return o == null || o == DBNull.Value ? string.Empty : o.ToString().Trim();
        }

        private static int Exec(string sql, params SqlParameter[] paras)
        {
            return DBClient.NonQuery(sql, paras, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The status of the ERP order (B waits for payment, V paid, P/T picking, Y shipped, I cancelled);
        /// empty when there is no such order.
        /// </summary>
        public string GetOrderStatus(string orderID)
        {
            return Text("select ohstat from esordh where ohtxnt = @id", P("@id", orderID));
        }

        /// <summary>
        /// The amount that a mall's paid total is checked against: type 1 the whole order total,
        /// type 2 the deposit of an order paid in stages.
        /// </summary>
        public decimal GetOrderAmount(string orderID, int type)
        {
            string value = Text("select case when @type = 2 then ohdamt else ohtamt end from esordh where ohtxnt = @id", P("@id", orderID), P("@type", type));
            return value.Length == 0 ? -1 : decimal.Parse(value);
        }

        /// <summary>
        /// The value of one property of the ERP order (the latest one saved), empty when it has none.
        /// </summary>
        public string GetOrderProperty(string orderID, string property)
        {
            return Text("select oivalu from esordi where oitxnt = @id and oiprop = @prop order by oicdat desc limit 1", P("@id", orderID), P("@prop", property));
        }

        /// <summary>
        /// Whether the ERP order was stored whole: its header, its mall reference and at least one line.
        /// </summary>
        public bool CheckEshopOrderDownloadStat(string orderID)
        {
            string found = Text("select 'Y' from esordh h where h.ohtxnt = @id"
                + " and exists(select 1 from esordd where odtxnt = h.ohtxnt)"
                + " and exists(select 1 from esordi where oitxnt = h.ohtxnt and oiprop = 'CREFE')", P("@id", orderID));
            return found == "Y";
        }

        /// <summary>
        /// Confirms the payment of an order waiting for it (status B): the order becomes V with its pay
        /// time and loses its WAITP hold; type 2 (only the deposit paid) also marks it STEPP.
        /// </summary>
        public void AfterGenOrderByTB(string orderID, string paytime, int type)
        {
            DateTime payDate;
            if (!DateTime.TryParse(paytime, out payDate))
                payDate = DateTime.Now;
            if (Exec("update esordh set ohstat = 'V', ohpdat = @paytime, ohmdat = now() where ohtxnt = @id and ohstat = 'B'", P("@id", orderID), P("@paytime", payDate)) == 0)
                return;
            Exec("delete from esordi where oitxnt = @id and oiprop = 'WAITP'", P("@id", orderID));
            if (type == 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'STEPP', 'Y')", P("@id", orderID));
        }

        /// <summary>
        /// Cancels the ERP order as far as its stage allows: Y it was already shipped (the parcel must
        /// be recalled), X it is cancelled (I) now or was before; in picking (P, T) it stays and the
        /// status is returned so that the caller holds it; empty when there is no such order.
        /// </summary>
        public string OrderCancel(string orderID)
        {
            string status = GetOrderStatus(orderID).ToUpper();
            if (status == "Y")
                return "Y";
            if (status == "P" || status == "T" || status.Length == 0)
                return status;
            Exec("update esordh set ohstat = 'I', ohmdat = now() where ohtxnt = @id", P("@id", orderID));
            return "X";
        }

        /// <summary>
        /// Takes an order in picking (P or T) back to paid (V), so that it leaves the picking list.
        /// </summary>
        public void CancelOrderStatusUpdate(string orderID)
        {
            Exec("update esordh set ohstat = 'V', ohmdat = now() where ohtxnt = @id and ohstat in ('P','T')", P("@id", orderID));
        }

        /// <summary>
        /// The properties of the ERP order (oitxnt, oiprop, oivalu).
        /// </summary>
        public DataTable AliExpressEsordi(string orderID)
        {
            return Table("select oitxnt, oiprop, oivalu from esordi where oitxnt = @id order by oicdat", P("@id", orderID));
        }

        /// <summary>
        /// The properties of the ERP order as property / porpValue.
        /// </summary>
        public DataTable getTradeID(string orderID)
        {
            return Table("select oiprop as property, oivalu as \"porpValue\" from esordi where oitxnt = @id order by oicdat", P("@id", orderID));
        }

        /// <summary>
        /// The remarks (RMARK properties) of a mall's ERP order, as remark.
        /// </summary>
        public DataTable GetOrderRemark(string site, string orderID)
        {
            return Table("select i.oivalu as remark from esordi i where i.oitxnt = @id and i.oiprop = 'RMARK'"
                + " and exists(select 1 from esordi c where c.oitxnt = i.oitxnt and c.oiprop = 'CFROM' and c.oivalu = @site) order by i.oicdat",
                P("@id", orderID), P("@site", site));
        }

        /// <summary>
        /// A mall's (CFROM) or shop's (SFROM) orders that are paid and not yet shipped (V, P, T) nor
        /// held back (HBACK), with their mall order ids: ohtxnt, oivalu.
        /// </summary>
        public DataTable GetProssedOrder(string site)
        {
            return Table("select h.ohtxnt, r.oivalu from esordh h join esordi r on r.oitxnt = h.ohtxnt and r.oiprop = 'CREFE'"
                + " where h.ohstat in ('V','P','T')"
                + " and exists(select 1 from esordi c where c.oitxnt = h.ohtxnt and c.oiprop in ('CFROM','SFROM') and c.oivalu = @site)"
                + " and not exists(select 1 from esordi b where b.oitxnt = h.ohtxnt and b.oiprop = 'HBACK') order by h.ohtxnt", P("@site", site));
        }

        /// <summary>
        /// The tracking number (SLENO property) of the ERP order and its mall order id (CREFE).
        /// </summary>
        public KeyValuePair<string, string> GetTrackNum(string orderID)
        {
            return new KeyValuePair<string, string>(GetOrderProperty(orderID, "SLENO"), GetOrderProperty(orderID, "CREFE"));
        }

        /// <summary>
        /// The shipping way of a Shopee order (its SHIPW property), empty when it has none.
        /// </summary>
        public string GetShopeeShipping(string orderID)
        {
            return GetOrderProperty(orderID, "SHIPW");
        }

        /// <summary>
        /// The user name saved with the ERP order (its UNAME property).
        /// </summary>
        public string GetShopeeUsername(string orderID)
        {
            return GetOrderProperty(orderID, "UNAME");
        }

        /// <summary>
        /// The name of a carrier by its code (SLEST), empty when the code is unknown.
        /// </summary>
        public string GetShipCompanyName(string shipCode)
        {
            return Text("select shipname from um_shipcompany where shipcode = @code", P("@code", shipCode));
        }

        /// <summary>
        /// The lines of the ERP order made for a mall order (given by its mall order id).
        /// </summary>
        public DataTable GetOriginalOrderDetail(string oldDealCode)
        {
            return Table("select d.odtxnt, d.odskun, d.odquty, d.odfpri, d.odamnt, d.odtype from esordd d"
                + " where d.odtxnt in (select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @deal) order by d.odtxnt, d.odline", P("@deal", oldDealCode));
        }

        /// <summary>
        /// For a service (exchange) order, the amount paid on the original mall order; 0 otherwise.
        /// </summary>
        public decimal GetOriginalOrderDetail(bool service, string oldDealCode, string dealCode)
        {
            if (!service)
                return 0;
            string value = Text("select coalesce(sum(d.odamnt), 0) from esordd d"
                + " where d.odtype <> 'R' and d.odtxnt in (select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @deal)", P("@deal", oldDealCode));
            return decimal.Parse(value);
        }

        /// <summary>
        /// The unit price that a sku was sold at on the original mall order of an exchange; exist tells
        /// whether the original order has the sku at all (a zero price is then a free item).
        /// </summary>
        public decimal GetExchangePrice(string oldDealCode, string dealCode, string skun, int qty, ref bool exist)
        {
            DataTable dt = Table("select d.odfpri from esordd d where d.odskun = @skun and d.odtype <> 'R'"
                + " and d.odtxnt in (select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @deal) order by d.odline limit 1",
                P("@deal", oldDealCode), P("@skun", skun));
            exist = dt.Rows.Count > 0;
            return exist ? Convert.ToDecimal(dt.Rows[0][0]) : 0;
        }

        /// <summary>
        /// Splits the presale lines (styles on presale for the order's mall) of an order into a new
        /// ERP order with the same properties; returns the new order id, empty when there was nothing to split.
        /// </summary>
        public string genSplitOrder(string orderID)
        {
            return Text("select genSplitOrder(@id)", P("@id", orderID));
        }
    }
}
