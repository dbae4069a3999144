using System.Configuration;

namespace UnionMallBll
{
    /// <summary>
    /// Settings of the maker's UnionMallBll, written from their callers.
    /// </summary>
    public partial class UMTools
    {
        /// <summary>
        /// The ERP database (eshop); app.config's connectionStrings name it.
        /// </summary>
        public static string tiger13eshopconn = ConfigurationManager.ConnectionStrings["tiger13eshopconn"].ConnectionString;
    }
}
