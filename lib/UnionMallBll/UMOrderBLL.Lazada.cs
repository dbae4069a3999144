using System;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// Lazada orders: the ERP (gio) order's Lazada order id, market and client address, rebuy orders,
    /// cancels and the order log.
    /// </summary>
    public partial class UMOrderBLL
    {
        private void SaveLazadaOrder(string gioOrderID, string column, string value)
        {
            Exec("insert into um_lazadaorder (gioorderid, " + column + ") values (@id, @value)"
                + " on conflict (gioorderid) do update set " + column + " = excluded." + column, P("@id", gioOrderID), P("@value", value));
        }

        /// <summary>
        /// The Lazada order id of the ERP order; empty when unknown.
        /// </summary>
        public string Lazada_GetLazadaOrderId(string gioOrderID)
        {
            return Text("select lazadaorderid from um_lazadaorder where gioorderid = @id", P("@id", gioOrderID));
        }

        /// <summary>
        /// The market of the ERP order (LAZADA_ and the country); empty when unknown.
        /// </summary>
        public string Lazada_GetOrderMarketSite(string gioOrderID)
        {
            return Text("select market from um_lazadaorder where gioorderid = @id", P("@id", gioOrderID));
        }

        /// <summary>
        /// The first ERP order made for the Lazada order (not a rebuy); empty when none.
        /// </summary>
        public string Lazada_GetOriginalOrderId(string lazadaOrderID)
        {
            return Text("select gioorderid from um_lazadaorder where lazadaorderid = @id and originalorder is null order by createtime limit 1", P("@id", lazadaOrderID));
        }

        /// <summary>
        /// Keeps the market of the ERP order, also as its SFROM property (a failed order's market is read there).
        /// </summary>
        public void Lazada_UpdateOrderMarket(string gioOrderID, string market)
        {
            SaveLazadaOrder(gioOrderID, "market", market);
            if (Exec("update esordi set oivalu = @market, oicdat = now() where oitxnt = @id and oiprop = 'SFROM'", P("@id", gioOrderID), P("@market", market)) == 0)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'SFROM', @market)", P("@id", gioOrderID), P("@market", market));
        }

        public void Lazada_UpdateClientAddress(string gioOrderID, string clientInfo)
        {
            SaveLazadaOrder(gioOrderID, "clientaddress", clientInfo);
        }

        /// <summary>
        /// Stores the Lazada order number of the ERP order.
        /// </summary>
        public void Lazada_UpdateOrderNumber(string gioOrderID, string orderNumber)
        {
            SaveLazadaOrder(gioOrderID, "lazadaorderid", orderNumber);
        }

        /// <summary>
        /// Links a rebuy order to the original ERP order, taking over its Lazada order id and market.
        /// </summary>
        public void Lazada_SaveReBuyNewOrder(string newOrderID, string originalOrderID)
        {
            Exec("insert into um_lazadaorder (gioorderid, originalorder) values (@new, @ori)"
                + " on conflict (gioorderid) do update set originalorder = excluded.originalorder", P("@new", newOrderID), P("@ori", originalOrderID));
            Exec("update um_lazadaorder n set lazadaorderid = coalesce(n.lazadaorderid, o.lazadaorderid), market = coalesce(n.market, o.market)"
                + " from um_lazadaorder o where n.gioorderid = @new and o.gioorderid = @ori", P("@new", newOrderID), P("@ori", originalOrderID));
        }

        /// <summary>
        /// Whether a rebuy order was made for the original ERP order already; completedOnly counts only
        /// rebuy orders marked completed.
        /// </summary>
        public bool Lazada_IsHandleRebuyOrder(string originalOrderID, bool completedOnly)
        {
            return Text("select 'Y' from um_lazadaorder where originalorder = @id" + (completedOnly ? " and completed is not null" : "") + " limit 1", P("@id", originalOrderID)) == "Y";
        }

        /// <summary>
        /// Marks the ERP order completed for the country.
        /// </summary>
        public void Lazada_OrderCompleted(string gioOrderID, string country)
        {
            SaveLazadaOrder(gioOrderID, "completed", country);
        }

        /// <summary>
        /// "Y" when the ERP order is held back (HBACK property); empty otherwise.
        /// </summary>
        public string Lazada_IsHoldBack(string gioOrderID)
        {
            return GetOrderProperty(gioOrderID, "HBACK").Length > 0 ? "Y" : string.Empty;
        }

        /// <summary>
        /// The properties of the ERP order (oiprop, oivalu) that a cancel looks at.
        /// </summary>
        public DataTable LAZADA_CancelOrderDetail(string gioOrderID)
        {
            return AliExpressEsordi(gioOrderID);
        }

        /// <summary>
        /// Takes a cancelled order out of picking (P or T back to V).
        /// </summary>
        public void LAZADA_CancelOrderStatusUpdate(string orderID)
        {
            CancelOrderStatusUpdate(orderID);
        }

        public void Lazada_OrderLog(string market, string type, string orderID, string message)
        {
            Exec("insert into um_lazadaorderlog (market, type, orderid, message) values (@market, @type, @id, @message)",
                P("@market", market), P("@type", type), P("@id", orderID), P("@message", message));
        }

        /// <summary>
        /// The address of the CN warehouse that Lazada orders are shipped to (keys CNAddress, CNCity,
        /// CNProvince, CNArea, CNPhone, CNName; value).
        /// </summary>
        public DataTable Lazada_GetCNAddress()
        {
            return Table("select keys, value from um_ordersetting where keys like 'CN%' order by keys");
        }

        /// <summary>
        /// Records that the shipping label of the order was fetched.
        /// </summary>
        public void insertUnexeh(string site, string orderID)
        {
            Exec("insert into um_unexeh (site, orderid) values (@site, @id)", P("@site", site), P("@id", orderID));
        }
    }
}
