using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Npgsql;

namespace Tiger.Common
{
    /// <summary>
    /// Database access of the maker's Tiger.Common, written from its callers. It runs the SQL that
    /// the callers give on the PostgreSQL stand-in of the ERP database: a T-SQL procedure call
    /// (proc 'a','b' or exec proc ...) becomes select * from proc('a','b'), and (nolock) is dropped.
    /// </summary>
    public class DBClient
    {
        private static readonly Regex NoLock = new Regex(@"\s*(with\s*)?\(\s*nolock\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex ProcCall = new Regex(@"^\s*(?:exec(?:ute)?\s+)?(?<name>[\w\.\[\]]+)(?<args>(\s.*)?)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Statement = new Regex(@"^\s*(select|insert|update|delete|with|create|drop|alter|truncate|declare|set|if|begin|merge|values|call|do)\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// The connection string that the overloads without one use.
        /// </summary>
        public static string DefaultConnection
        {
            get { return ConfigurationManager.ConnectionStrings["tiger13eshopconn"].ConnectionString; }
        }

        /// <summary>
        /// Turns the given T-SQL into the form that the stand-in runs.
        /// </summary>
        public static string ToStandIn(string sql)
        {
            string text = NoLock.Replace(sql, "").Trim().TrimEnd(';');
            if (Statement.IsMatch(text))
                return text;
            Match m = ProcCall.Match(text);
            if (!m.Success)
                return text;
            string name = m.Groups["name"].Value.Replace("[", "").Replace("]", "").Replace("dbo.", "");
            return "select * from " + name + "(" + m.Groups["args"].Value.Trim() + ")";
        }

        private static NpgsqlCommand CreateCommand(NpgsqlConnection conn, string sql, SqlParameter[] paras)
        {
            NpgsqlCommand cmd = new NpgsqlCommand();
            cmd.Connection = conn;
            cmd.CommandTimeout = 1200;
            if (paras != null && paras.Length > 0 && !Statement.IsMatch(NoLock.Replace(sql, "")) && !sql.Contains("@"))
            {
                // A stored procedure called by name with its parameters.
                string[] names = new string[paras.Length];
                for (int i = 0; i < paras.Length; i++)
                    names[i] = "@" + paras[i].ParameterName.TrimStart('@');
                cmd.CommandText = "select * from " + sql.Trim().Replace("dbo.", "") + "(" + string.Join(",", names) + ")";
            }
            else
            {
                cmd.CommandText = ToStandIn(sql);
            }
            if (paras != null)
            {
                foreach (SqlParameter p in paras)
                {
                    cmd.Parameters.AddWithValue(p.ParameterName.TrimStart('@'), p.Value ?? DBNull.Value);
                }
            }
            return cmd;
        }

        public static DataSet GetDBData(string sql)
        {
            return GetDBData(sql, null, DefaultConnection);
        }

        public static DataSet GetDBData(string sql, string connectionString)
        {
            return GetDBData(sql, null, connectionString);
        }

        public static DataSet GetDBData(string sql, SqlParameter[] paras, string connectionString)
        {
            DataSet ds = new DataSet();
            using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
            {
                conn.Open();
                using (NpgsqlCommand cmd = CreateCommand(conn, sql, paras))
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    // DataTable.Load moves the reader on to the next result, and closes it after the last.
                    do
                    {
                        DataTable dt = new DataTable(ds.Tables.Count == 0 ? "Table" : "Table" + ds.Tables.Count);
                        dt.Load(reader);
                        ds.Tables.Add(dt);
                    } while (!reader.IsClosed);
                }
            }
            return ds;
        }

        public static object GetScalar(string sql)
        {
            return GetScalar(sql, null, DefaultConnection);
        }

        public static object GetScalar(string sql, string connectionString)
        {
            return GetScalar(sql, null, connectionString);
        }

        public static object GetScalar(string sql, SqlParameter[] paras, string connectionString)
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
            {
                conn.Open();
                using (NpgsqlCommand cmd = CreateCommand(conn, sql, paras))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }

        public static int NonQuery(string sql)
        {
            return NonQuery(sql, null, DefaultConnection);
        }

        public static int NonQuery(string sql, string connectionString)
        {
            return NonQuery(sql, null, connectionString);
        }

        public static int NonQuery(string sql, SqlParameter[] paras, string connectionString)
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
            {
                conn.Open();
                using (NpgsqlCommand cmd = CreateCommand(conn, sql, paras))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
