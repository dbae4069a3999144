using System;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace VJBLL
{
    /// <summary>
    /// Picking lists for the malls' restock orders (the maker's VJBLL.PickingBuilder), written from
    /// its callers: a list (um_paking) with a line per sku (um_pakingdetail), which the order area
    /// reads back by shop and restock order.
    /// </summary>
    public class PickingBuilder
    {
        public string AutoGenPicking(string shop, string stock, DateTime upTime, DateTime downTime, string orderID, DataTable detail)
        {
            return AutoGenPicking(shop, stock, upTime, downTime, orderID, detail, string.Empty);
        }

        /// <summary>
        /// Makes the picking list of the shop's restock order from the detail rows (Sku, Qty) and
        /// returns its id: the mall's prefix (when given), PK and the time it was made. The stock,
        /// up and down times say where and when the goods are picked; the list is kept by shop and
        /// order.
        /// </summary>
        public string AutoGenPicking(string shop, string stock, DateTime upTime, DateTime downTime, string orderID, DataTable detail, string prefix)
        {
            string pickingID = prefix + "PK" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            DBClient.NonQuery("insert into um_paking(kptxnt, kpshop, kpordr, kpcdat) values(@id, @shop, @ordr, now())",
                new SqlParameter[] { new SqlParameter("@id", pickingID), new SqlParameter("@shop", shop), new SqlParameter("@ordr", orderID) }, DBClient.DefaultConnection);
            foreach (DataRow row in detail.Rows)
            {
                DBClient.NonQuery("insert into um_pakingdetail(kdtxnt, kdskun, kdaqty) values(@id, @skun, @qty)",
                    new SqlParameter[] { new SqlParameter("@id", pickingID), new SqlParameter("@skun", row["Sku"].ToString()), new SqlParameter("@qty", Convert.ToInt32(row["Qty"])) }, DBClient.DefaultConnection);
            }
            return pickingID;
        }
    }
}
