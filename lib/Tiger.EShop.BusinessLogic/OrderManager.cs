using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using Tiger.EShop.Entity;
using Tiger.EShop.Entity.OrderDSTableAdapters;

namespace Tiger.EShop.BusinessLogic
{
    /// <summary>
    /// ERP orders (the maker's OrderManager), written from its callers: the ERP order ids made for
    /// mall orders, the order header, bill and lines, the order properties (CREFE the mall's order
    /// id, CFROM/SFROM the mall, INVOC, SLEND, ...) and the process log, all in the ERP database.
    /// The properties and headers read are kept in a cache until RemoveAllOrderCache.
    /// </summary>
    public class OrderManager
    {
        private static readonly OrderManager instance = new OrderManager();
        private readonly Dictionary<string, OrderDS.OrderPropertyDataTable> propertyCache = new Dictionary<string, OrderDS.OrderPropertyDataTable>();
        private readonly object cacheLock = new object();

        public static OrderManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Empties the cache of order properties.
        /// </summary>
        public void RemoveAllOrderCache()
        {
            lock (cacheLock)
            {
                propertyCache.Clear();
            }
        }

        /// <summary>
        /// The ERP order id made before for the mall's order (CREFE = dealCode, CFROM or SFROM = the
        /// mall), empty when there is none. A cancelled order (X) counts only when no other does.
        /// </summary>
        public string GetGenedOrderID(string unionMallID, string dealCode)
        {
            string sql = "select h.ohtxnt from esordh h join esordi r on r.oitxnt = h.ohtxnt and r.oiprop = 'CREFE' and r.oivalu = @deal"
                + " where exists(select 1 from esordi f where f.oitxnt = h.ohtxnt and f.oiprop in ('CFROM','SFROM') and f.oivalu = @mall)"
                + " order by case when h.ohstat = 'X' then 1 else 0 end, h.ohcdat desc, h.ohtxnt desc limit 1";
            object id = DBClient.GetScalar(sql, new SqlParameter[] { new SqlParameter("@deal", (dealCode ?? "").Trim()), new SqlParameter("@mall", unionMallID ?? "") }, DBClient.DefaultConnection);
            return id == null || id == DBNull.Value ? string.Empty : id.ToString().Trim();
        }

        /// <summary>
        /// true when an ERP order was made for the mall's order.
        /// </summary>
        public bool IsExists(string unionMallID, string dealCode)
        {
            return GetGenedOrderID(unionMallID, dealCode) != string.Empty;
        }

        /// <summary>
        /// Makes a new ERP order of the CN market (see the overload).
        /// </summary>
        public string GenNewUnionMallOrderID()
        {
            return GenNewUnionMallOrderID("CN");
        }

        /// <summary>
        /// Makes a new ERP order for a mall order of the market: the id is GIO (the brand), the market
        /// and a running number, e.g. GIOCN000001234; the order header (status B, waiting for
        /// payment) and its bill are written with it, ready for the caller to fill.
        /// </summary>
        public string GenNewUnionMallOrderID(string marketID)
        {
            long no = Convert.ToInt64(DBClient.GetScalar("select nextval('esordh_no')"));
            string orderID = "GIO" + marketID + no.ToString("000000000");
            SqlParameter[] paras = new SqlParameter[] { new SqlParameter("@id", orderID), new SqlParameter("@makt", marketID), new SqlParameter("@guid", Guid.NewGuid()) };
            DBClient.NonQuery("insert into esordh(ohtxnt, ohstat, ohfrom, ohmakt, ohguid, ohcdat, ohodat) values(@id, 'B', 'GIO', @makt, @guid, now(), now())", paras, DBClient.DefaultConnection);
            DBClient.NonQuery("insert into esordp(optxnt, opamnt, opship, opcoup) values(@id, 0, 0, 0)", new SqlParameter[] { new SqlParameter("@id", orderID) }, DBClient.DefaultConnection);
            return orderID;
        }

        /// <summary>
        /// Sets the order's property to the value (a new key is added, a known one is overwritten).
        /// </summary>
        public void SaveOrderPropertye(string orderID, string key, string value)
        {
            SqlParameter[] paras = new SqlParameter[] { new SqlParameter("@id", orderID), new SqlParameter("@key", key), new SqlParameter("@value", (object)value ?? DBNull.Value) };
            int n = DBClient.NonQuery("update esordi set oivalu = @value, oicdat = now() where oitxnt = @id and oiprop = @key", paras, DBClient.DefaultConnection);
            if (n == 0)
            {
                paras = new SqlParameter[] { new SqlParameter("@id", orderID), new SqlParameter("@key", key), new SqlParameter("@value", (object)value ?? DBNull.Value) };
                DBClient.NonQuery("insert into esordi(oitxnt, oiprop, oivalu) values(@id, @key, @value)", paras, DBClient.DefaultConnection);
            }
            lock (cacheLock)
            {
                propertyCache.Remove(orderID);
            }
        }

        /// <summary>
        /// The order's properties, from the cache when read before.
        /// </summary>
        public OrderDS.OrderPropertyDataTable GetDTOrderProperty(string orderID)
        {
            lock (cacheLock)
            {
                OrderDS.OrderPropertyDataTable dt;
                if (propertyCache.TryGetValue(orderID, out dt))
                    return dt;
            }
            OrderDS.OrderPropertyDataTable read = GetDTOrderProperty_NoCache(orderID);
            lock (cacheLock)
            {
                propertyCache[orderID] = read;
            }
            return read;
        }

        /// <summary>
        /// The order's properties as they are in the database now.
        /// </summary>
        public OrderDS.OrderPropertyDataTable GetDTOrderProperty_NoCache(string orderID)
        {
            return new OrderPropertyTableAdapter().GetDataByOrderID(orderID);
        }

        public OrderDS.OrderHeaderDataTable GetDTOrderHeader(string orderID)
        {
            return new OrderHeaderTableAdapter().GetDataByOrderID(orderID);
        }

        /// <summary>
        /// The order's bill (its own, not that of an order merged into it).
        /// </summary>
        public OrderDS.BillDataTable GetDTBillWithOutMergeOrder(string orderID)
        {
            return new BillTableAdapter().GetDataByOrderID(orderID);
        }

        /// <summary>
        /// The pay methods of the market, in their order.
        /// </summary>
        public OrderDS.PayMethodDataTable GetDTPayMethods(string marketID)
        {
            return new PayMethodTableAdapter().GetDataByMarketID(marketID);
        }

        /// <summary>
        /// The order with its header, lines, properties, bill and process log.
        /// </summary>
        public OrderDS GetDSOrder(string orderID, Guid userGUID, string userID)
        {
            OrderDS ds = new OrderDS();
            new OrderHeaderTableAdapter().FillByOrderID(ds.OrderHeader, orderID);
            new OrderDetailTableAdapter().FillByOrderID(ds.OrderDetail, orderID);
            new OrderPropertyTableAdapter().FillByOrderID(ds.OrderProperty, orderID);
            new BillTableAdapter().FillByOrderID(ds.Bill, orderID);
            new ProcessLogTableAdapter().FillByOrderID(ds.ProcessLog, orderID);
            return ds;
        }

        /// <summary>
        /// Sets the status of the order (e.g. X cancelled).
        /// </summary>
        public void UpdateOrderStatus(string brandID, string marketID, string orderID, string status)
        {
            DBClient.NonQuery("update esordh set ohstat = @stat, ohmdat = now() where ohtxnt = @id",
                new SqlParameter[] { new SqlParameter("@stat", status), new SqlParameter("@id", orderID) }, DBClient.DefaultConnection);
        }

        /// <summary>
        /// Writes a line of the order's process log; flag Y marks a line to be read by the staff.
        /// </summary>
        public void SaveDTProcessLog(string marketID, string brandID, string orderID, string remark, string userID, string flag)
        {
            SaveDTProcessLog_system(marketID, brandID, orderID, remark, userID, flag, 0);
        }

        /// <summary>
        /// Writes a line of the order's process log as the system, of the given log type (-1 for the
        /// order download).
        /// </summary>
        public void SaveDTProcessLog_system(string marketID, string brandID, string orderID, string remark, string userID, string flag, int type)
        {
            SqlParameter[] paras = new SqlParameter[] {
                new SqlParameter("@id", orderID), new SqlParameter("@brand", brandID), new SqlParameter("@makt", marketID),
                new SqlParameter("@remark", (object)remark ?? DBNull.Value), new SqlParameter("@user", (object)userID ?? DBNull.Value),
                new SqlParameter("@flag", (object)flag ?? DBNull.Value), new SqlParameter("@type", type) };
            DBClient.NonQuery("insert into esordl(oltxnt, olbran, olmakt, olrmrk, oluser, olflag, oltype, olguid, olcdat) values(@id, @brand, @makt, @remark, @user, @flag, @type, gen_random_uuid(), now())", paras, DBClient.DefaultConnection);
        }

        /// <summary>
        /// The process log of the order, oldest first.
        /// </summary>
        public OrderDS.ProcessLogDataTable GetDTProcessLog(string marketID, string brandID, string orderID)
        {
            return new ProcessLogTableAdapter().GetDataByOrderID(orderID);
        }
    }
}
