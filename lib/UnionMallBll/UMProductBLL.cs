using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallBll
{
    /// <summary>
    /// The product side of the maker's UnionMallBll, written from its callers in the handlers: the
    /// styles and SKUs of the ERP database with their names, prices and stock, the malls' ids of
    /// the SKUs (unskun), the product settings, queues and logs. The partial files group it by
    /// subject: styles, SKUs and stock, descriptions and schemas, JD, Lazada, the other malls.
    /// </summary>
    public partial class UMProductBLL
    {
        private static readonly UMProductBLL instance = new UMProductBLL();

        public static UMProductBLL Instance
        {
            get { return instance; }
        }

        private static SqlParameter P(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        private static DataSet QuerySet(string sql, params SqlParameter[] paras)
        {
            return DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn);
        }

        private static DataTable Query(string sql, params SqlParameter[] paras)
        {
            return QuerySet(sql, paras).Tables[0];
        }

        private static int Exec(string sql, params SqlParameter[] paras)
        {
            return DBClient.NonQuery(sql, paras, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The first column of the first row as text, "" when there is none.
        /// </summary>
        private static string Text(string sql, params SqlParameter[] paras)
        {
            object o = DBClient.GetScalar(sql, paras, UMTools.tiger13eshopconn);
            return o == null || o == DBNull.Value ? string.Empty : o.ToString();
        }

        private static bool Exists(string sql, params SqlParameter[] paras)
        {
            object o = DBClient.GetScalar("select exists (" + sql + ")", paras, UMTools.tiger13eshopconn);
            return o != null && o != DBNull.Value && (bool)o;
        }

        private static List<string> Column(string sql, params SqlParameter[] paras)
        {
            List<string> list = new List<string>();
            foreach (DataRow r in Query(sql, paras).Rows)
                list.Add(r[0].ToString());
            return list;
        }

        /// <summary>
        /// The style part (11 characters) of a style or SKU code.
        /// </summary>
        private static string StyleOf(string code)
        {
            code = (code ?? string.Empty).Trim();
            return code.Length > 11 ? code.Substring(0, 11) : code;
        }

        /// <summary>
        /// A mall status as unskun keeps it (one character): 0 on sale, 1 not on sale, X deleted or cancelled.
        /// </summary>
        private static string UnNum(string status)
        {
            int n;
            if (int.TryParse(status, out n) && n >= 0 && n <= 9)
                return n.ToString();
            return status == "X" || status == "CANCEL" ? "X" : "1";
        }
    }
}
