using System;
using System.Data.SqlClient;
using Tiger.Common;

namespace Tiger.EShop.Entity.OrderDSTableAdapters
{
    public partial class OrderHeaderTableAdapter
    {
        /// <summary>
        /// The ERP's step after an order's header and lines are written (AfterGenOrder): the bill
        /// takes the total of the lines, a paid order waiting in B is released (V); userEMail and
        /// market, when not empty, replace the header's. Returns the order total.
        /// </summary>
        public object AfterGenOrder(string orderID, string userEMail, string market)
        {
            return DBClient.GetScalar("select aftergenorder(@orderID, @userEMail, @market)",
                new SqlParameter[] { new SqlParameter("@orderID", orderID), new SqlParameter("@userEMail", userEMail ?? ""), new SqlParameter("@market", market ?? "") }, ConnectionString);
        }
    }
}
