using System;
using System.Collections.Generic;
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
        private static readonly Regex Literal = new Regex(@"'(?:[^']|'')*'");
        private static readonly Regex Placeholder = new Regex(@"\u0001(\d+)\u0001");
        private static readonly Regex NationalPrefix = new Regex(@"(?<![\w@#$])[Nn](?=\u0001)");
        private static readonly Regex Bracketed = new Regex(@"(?<![\w\]\)])\[([^\[\]\u0001,]+)\]");
        private static readonly Regex DboPrefix = new Regex(@"\b(?:\w+\.){0,2}dbo\.", RegexOptions.IgnoreCase);
        private static readonly Regex DatePart = new Regex(@"\b(dateadd)\s*\(\s*(\w+)\s*,", RegexOptions.IgnoreCase);
        private static readonly Regex ConvertType = new Regex(@"\b(convert)\s*\(\s*(\w+(?:\s*\(\s*\d+\s*\))?)\s*,", RegexOptions.IgnoreCase);
        private static readonly Regex InsertNoInto = new Regex(@"^(\s*insert)\s+(?!into\b)", RegexOptions.IgnoreCase);
        private static readonly Regex DeleteNoFrom = new Regex(@"^(\s*delete)\s+(?!from\b)", RegexOptions.IgnoreCase);
        private static readonly Regex IfNotExists = new Regex(@"^\s*if\s+not\s+exists\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex InsertValues = new Regex(@"^\s*insert\s+(?:into\s+)?(?<table>[\w\.]+\s*(?:\([^()]*\))?)\s*values\s*\((?<values>.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex SelectHead = new Regex(@"^\s*select\s+(distinct\s+)?", RegexOptions.IgnoreCase);
        private static readonly Regex AliasItem = new Regex(@"^\s*(\w+)\s*=(?!=)\s*(.+)$", RegexOptions.Singleline);
        private static readonly Regex Number = new Regex(@"^-?\d+(\.\d+)?$");

        /// <summary>
        /// The connection string that the overloads without one use.
        /// </summary>
        public static string DefaultConnection
        {
            get { return ConfigurationManager.ConnectionStrings["tiger13eshopconn"].ConnectionString; }
        }

        /// <summary>
        /// Turns the given T-SQL into the form that the stand-in runs. Besides the procedure call and
        /// (nolock): N'..' loses its N, [name] its brackets, [server.]db.dbo. prefixes go, insert/delete
        /// without into/from get it, "if not exists (q) insert t(c) values(v)" becomes
        /// "insert into t(c) select v where not exists (q)", "select a=expr" becomes "select expr as a",
        /// and DATEADD's datepart and CONVERT's type go over as text (see 01-tsql.sql).
        /// </summary>
        public static string ToStandIn(string sql)
        {
            // String literals are set aside so that nothing inside them is touched.
            List<string> literals = new List<string>();
            string text = Literal.Replace(sql, m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0001"; });
            text = NoLock.Replace(text, "").Trim().TrimEnd(';');
            text = NationalPrefix.Replace(text, "");
            text = Bracketed.Replace(text, m => Regex.IsMatch(m.Groups[1].Value, @"^\w+$") ? m.Groups[1].Value : "\"" + m.Groups[1].Value + "\"");
            text = DboPrefix.Replace(text, "");
            text = DatePart.Replace(text, "$1('$2',");
            text = ConvertType.Replace(text, "$1('$2',");
            text = InsertNoInto.Replace(text, "$1 into ");
            text = DeleteNoFrom.Replace(text, "$1 from ");
            if (IfNotExists.IsMatch(text))
                text = IfNotExistsInsert(text);
            else if (SelectHead.IsMatch(text))
                text = SelectAliases(text);
            else if (!Statement.IsMatch(text))
            {
                Match m = ProcCall.Match(text);
                if (m.Success)
                {
                    List<string> args = SplitTop(m.Groups["args"].Value);
                    for (int i = 0; i < args.Count; i++)
                    {
                        args[i] = args[i].Trim();
                        // Bare numbers go quoted, so that they fit a text argument as well as a number.
                        if (Number.IsMatch(args[i]))
                            args[i] = "'" + args[i] + "'";
                    }
                    text = "select * from " + m.Groups["name"].Value + "(" + (args.Count == 1 && args[0] == "" ? "" : string.Join(",", args.ToArray())) + ")";
                }
            }
            return Placeholder.Replace(text, m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>
        /// Splits at the commas outside brackets (from the first character on).
        /// </summary>
        private static List<string> SplitTop(string text)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        /// <summary>
        /// The index of the bracket that closes the one at open.
        /// </summary>
        private static int Closing(string text, int open)
        {
            int depth = 0;
            for (int i = open; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')' && --depth == 0) return i;
            }
            return -1;
        }

        private static string IfNotExistsInsert(string text)
        {
            int open = IfNotExists.Match(text).Length - 1;
            int close = Closing(text, open);
            if (close < 0)
                return text;
            Match insert = InsertValues.Match(text.Substring(close + 1));
            if (!insert.Success)
                return text;
            return "insert into " + insert.Groups["table"].Value.Trim() + " select " + insert.Groups["values"].Value
                + " where not exists " + text.Substring(open, close - open + 1);
        }

        private static string SelectAliases(string text)
        {
            Match head = SelectHead.Match(text);
            // The select list ends at the first "from" outside brackets.
            int depth = 0, end = text.Length;
            for (int i = head.Length; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (depth == 0 && Regex.IsMatch(text.Substring(i), @"^from\b", RegexOptions.IgnoreCase) && !Regex.IsMatch(text.Substring(i - 1, 1), @"\w"))
                {
                    end = i;
                    break;
                }
            }
            List<string> items = SplitTop(text.Substring(head.Length, end - head.Length));
            bool changed = false;
            for (int i = 0; i < items.Count; i++)
            {
                Match alias = AliasItem.Match(items[i]);
                if (alias.Success)
                {
                    items[i] = alias.Groups[2].Value.TrimEnd() + " as " + alias.Groups[1].Value + " ";
                    changed = true;
                }
            }
            if (!changed)
                return text;
            return text.Substring(0, head.Length) + string.Join(",", items.ToArray()) + text.Substring(end);
        }

        private static string ProcName(string name)
        {
            return DboPrefix.Replace(name.Trim().Replace("[", "").Replace("]", ""), "");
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
                cmd.CommandText = "select * from " + ProcName(sql) + "(" + string.Join(",", names) + ")";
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

        /// <summary>
        /// Reads every result of the command into the set as Table, Table1, ... the way a data adapter
        /// fills it. A result made of refcursor columns alone (a stand-in procedure that gives several
        /// result sets returns setof refcursor, one open cursor per set) is replaced by the rows of
        /// its cursors, in order; a void result gives no table.
        /// </summary>
        private static void Fill(DataSet ds, NpgsqlCommand cmd)
        {
            List<string> cursors = new List<string>();
            using (NpgsqlDataReader reader = cmd.ExecuteReader())
            {
                do
                {
                    bool refcursors = reader.FieldCount > 0, voids = reader.FieldCount > 0;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        refcursors &= reader.GetDataTypeName(i) == "refcursor";
                        voids &= reader.GetDataTypeName(i) == "void";
                    }
                    // A procedure that returns void gives no result set, as a T-SQL one without a select.
                    if (voids)
                        continue;
                    if (refcursors)
                    {
                        while (reader.Read())
                            for (int i = 0; i < reader.FieldCount; i++)
                                if (!reader.IsDBNull(i))
                                    cursors.Add(reader.GetString(i));
                    }
                    else if (reader.FieldCount > 0)
                    {
                        Load(ds, reader);
                    }
                } while (reader.NextResult());
            }
            foreach (string cursor in cursors)
            {
                using (NpgsqlCommand fetch = new NpgsqlCommand("fetch all in \"" + cursor.Replace("\"", "\"\"") + "\"", cmd.Connection, cmd.Transaction))
                using (NpgsqlDataReader reader = fetch.ExecuteReader())
                {
                    Load(ds, reader);
                }
            }
        }

        private static void Load(DataSet ds, NpgsqlDataReader reader)
        {
            DataTable dt = new DataTable(ds.Tables.Count == 0 ? "Table" : "Table" + ds.Tables.Count);
            int unnamed = 0;
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                if (name == "" || name == "?column?")
                    name = "Column" + (++unnamed);
                // A repeated name gets a number, as a data adapter does it.
                string unique = name;
                for (int n = 1; dt.Columns.Contains(unique); n++)
                    unique = name + n;
                Type type = reader.GetFieldType(i);
                dt.Columns.Add(unique, type == null || type == typeof(DBNull) ? typeof(object) : type);
            }
            object[] values = new object[reader.FieldCount];
            dt.BeginLoadData();
            while (reader.Read())
            {
                reader.GetValues(values);
                dt.LoadDataRow(values, true);
            }
            dt.EndLoadData();
            ds.Tables.Add(dt);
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
                // Cursors handed back by a procedure live until the end of the transaction.
                using (NpgsqlTransaction tran = conn.BeginTransaction())
                using (NpgsqlCommand cmd = CreateCommand(conn, sql, paras))
                {
                    cmd.Transaction = tran;
                    Fill(ds, cmd);
                    tran.Commit();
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

        public static int ExecuteNonQuery(string sql, string connectionString)
        {
            return NonQuery(sql, null, connectionString);
        }

        /// <summary>
        /// Runs the stored procedure with the values as its arguments, in order.
        /// </summary>
        public static int ExecuteNonQuery(string procName, string connectionString, params object[] values)
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
            {
                conn.Open();
                using (NpgsqlCommand cmd = new NpgsqlCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandTimeout = 1200;
                    string[] names = new string[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        names[i] = "@p" + i;
                        cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                    }
                    cmd.CommandText = "select * from " + ProcName(procName) + "(" + string.Join(",", names) + ")";
                    return cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
