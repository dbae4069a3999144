using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallBll;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// What the tests share: keys no other test uses, and their own rows on the database stand-in
    /// (the ERP database eshop unless a connection is given).
    /// </summary>
    internal static class TestDb
    {
        // prefix + length upper-case hex characters of a new Guid.
        internal static string NewCode(string prefix, int length = 10)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, length).ToUpper();
        }

        // prefix + length lower-case hex characters of a new Guid.
        internal static string NewID(string prefix, int length = 12)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, length);
        }

        // "@name", value, "@name", value, ... as parameters.
        private static SqlParameter[] Pairs(object[] nameValues)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            for (int i = 0; i < nameValues.Length; i += 2)
                ps.Add(new SqlParameter((string)nameValues[i], nameValues[i + 1]));
            return ps.ToArray();
        }

        // value, value, ... as the parameters @p0, @p1, ...
        private static SqlParameter[] Positional(object[] values)
        {
            SqlParameter[] paras = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++)
                paras[i] = new SqlParameter("@p" + i, values[i]);
            return paras;
        }

        internal static void Exec(string sql, params SqlParameter[] paras)
        {
            DBClient.NonQuery(sql, paras, UMTools.tiger13eshopconn);
        }

        internal static void Exec(string sql, params object[] nameValues)
        {
            Exec(sql, Pairs(nameValues));
        }

        internal static void ExecOn(string sql, string conn, params object[] nameValues)
        {
            DBClient.NonQuery(sql, Pairs(nameValues), conn);
        }

        internal static DataTable Rows(string sql, params object[] nameValues)
        {
            return DBClient.GetDBData(sql, Pairs(nameValues), UMTools.tiger13eshopconn).Tables[0];
        }

        internal static object Scalar(string sql, params object[] nameValues)
        {
            return DBClient.GetScalar(sql, Pairs(nameValues), UMTools.tiger13eshopconn);
        }

        internal static void Sql(string sql, params object[] values)
        {
            SqlOn(sql, UMTools.tiger13eshopconn, values);
        }

        internal static void SqlOn(string sql, string conn, params object[] values)
        {
            DBClient.NonQuery(sql, Positional(values), conn);
        }
    }
}
