/*
 * Builds and runs parameterised SQL against one database table per subclass, driven by three
 * abstract members: the table name, a flat array pairing DataTable columns with database columns,
 * and the key columns. FillWhere and FillSql read rows through DBClient, copy the matching columns
 * into a DataTable with type conversion, and then accept changes. Update walks the rows by
 * RowState and hands each one to Insert, UpdateRow or DeleteRow; the last two match rows by their
 * original key values. Every call uses ConnectionString, which falls back to
 * DBClient.DefaultConnection while no value is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Tiger.Common;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// What the TableAdapters of the typed DataSets share: each maps the columns of its DataTable to
    /// the columns of one ERP table and reads and writes its rows through DBClient.
    /// </summary>
    public abstract class EShopTableAdapter
    {
        private string connectionString;

        /// <summary>
        /// The ERP table behind the DataTable.
        /// </summary>
        protected abstract string DbTable { get; }

        /// <summary>
        /// DataTable column and ERP column, in pairs.
        /// </summary>
        protected abstract string[] ColumnMap { get; }

        /// <summary>
        /// The DataTable columns that identify a row.
        /// </summary>
        protected abstract string[] KeyColumns { get; }

        public string ConnectionString
        {
            // Setting null restores the fallback, because the getter reads the default whenever
            // the field is null.
            get { return connectionString ?? DBClient.DefaultConnection; }
            set { connectionString = value; }
        }

        private string DbColumn(string column)
        {
            string[] map = ColumnMap;
            // Only even indexes, which hold the DataTable names, are compared, and the database
            // name that follows is returned. A name not in the map throws ArgumentException naming
            // the table.
            for (int i = 0; i < map.Length; i += 2)
                if (map[i] == column)
                    return map[i + 1];
            throw new ArgumentException("no column " + column + " in " + DbTable);
        }

        /// <summary>
        /// select of every mapped column named as in the DataTable.
        /// </summary>
        protected string SelectSql(string where)
        {
            StringBuilder sb = new StringBuilder("select ");
            string[] map = ColumnMap;
            for (int i = 0; i < map.Length; i += 2)
                sb.Append(i == 0 ? "" : ",").Append(map[i + 1]).Append(" as \"").Append(map[i]).Append("\"");
            sb.Append(" from ").Append(DbTable);
            // A null or empty condition selects every row of the table.
            if (!string.IsNullOrEmpty(where))
                sb.Append(" where ").Append(where);
            return sb.ToString();
        }

        /// <summary>
        /// Fills the table with the rows that the condition selects (the condition takes @name parameters).
        /// </summary>
        protected int FillWhere(DataTable table, string where, params SqlParameter[] paras)
        {
            return FillSql(table, SelectSql(where), paras);
        }

        /// <summary>
        /// Fills the table with the rows of the query, whose columns are named as in the table.
        /// </summary>
        protected int FillSql(DataTable table, string sql, params SqlParameter[] paras)
        {
            // Only the first result table is read, and query columns that the target table lacks
            // are skipped in the loop below.
            DataTable read = DBClient.GetDBData(sql, paras, ConnectionString).Tables[0];
            // BeginLoadData suspends constraint checks during the loop. EndLoadData checks them
            // again and throws ConstraintException if, for example, two read rows share a primary
            // key.
            table.BeginLoadData();
            foreach (DataRow r in read.Rows)
            {
                DataRow row = table.NewRow();
                foreach (DataColumn c in read.Columns)
                    if (table.Columns.Contains(c.ColumnName))
                        row[c.ColumnName] = ConvertTo(r[c], table.Columns[c.ColumnName].DataType);
                table.Rows.Add(row);
            }
            table.EndLoadData();
            // Accepting changes marks the loaded rows Unchanged, so a later Update skips them
            // instead of inserting them again.
            table.AcceptChanges();
            // Returns the number of rows the query read; each of them was added to the table.
            return read.Rows.Count;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
                return DBNull.Value;
            // Strings go through ToString, so an int 42 becomes "42".
            if (type == typeof(string))
                return value.ToString();
            // A Guid stored as text is parsed here. Other types go to Convert.ChangeType, which
            // throws when the value cannot be converted.
            if (type == typeof(Guid) && !(value is Guid))
                return new Guid(value.ToString());
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the table to the ERP table.
        /// </summary>
        public virtual int Update(DataTable dataTable)
        {
            List<DataRow> rows = new List<DataRow>();
            // The rows are copied first because Update(DataRow[]) removes deleted rows from the
            // table, which would break an enumeration of Rows itself.
            foreach (DataRow row in dataTable.Rows)
                rows.Add(row);
            return Update(rows.ToArray());
        }

        public virtual int Update(DataRow dataRow)
        {
            return Update(new DataRow[] { dataRow });
        }

        public virtual int Update(DataRow[] dataRows)
        {
            int n = 0;
            foreach (DataRow row in dataRows)
            {
                // Unchanged and Detached rows fall to default and are skipped with continue, so
                // they are neither counted nor accepted.
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        n += Insert(row);
                        break;
                    case DataRowState.Modified:
                        n += UpdateRow(row);
                        break;
                    case DataRowState.Deleted:
                        n += DeleteRow(row);
                        break;
                    default:
                        continue;
                }
                // After a write, a deleted row is removed from the table and any other row is
                // accepted, so the table matches the database. If a write throws, the rows not yet
                // reached keep their RowState.
                if (row.RowState == DataRowState.Deleted)
                    row.Table.Rows.Remove(row);
                else
                    row.AcceptChanges();
            }
            // Returns the sum of the affected-row counts reported by DBClient.NonQuery, not the
            // number of rows visited.
            return n;
        }

        private int Insert(DataRow row)
        {
            List<string> cols = new List<string>();
            List<string> names = new List<string>();
            List<SqlParameter> paras = new List<SqlParameter>();
            string[] map = ColumnMap;
            for (int i = 0; i < map.Length; i += 2)
            {
                // Null cells are left out of the column list, so the database default applies to
                // those columns.
                if (!row.Table.Columns.Contains(map[i]) || row.IsNull(map[i]))
                    continue;
                cols.Add(map[i + 1]);
                // The name is taken before the parameter is added, so both use the same index: the
                // first written column is @p0 and the next is @p1.
                names.Add("@p" + paras.Count);
                paras.Add(new SqlParameter("@p" + paras.Count, row[map[i]]));
            }
            string sql = "insert into " + DbTable + "(" + string.Join(",", cols.ToArray()) + ") values(" + string.Join(",", names.ToArray()) + ")";
            return DBClient.NonQuery(sql, paras.ToArray(), ConnectionString);
        }

        private string KeyWhere(DataRow row, DataRowVersion version, List<SqlParameter> paras)
        {
            List<string> parts = new List<string>();
            foreach (string key in KeyColumns)
            {
                parts.Add(DbColumn(key) + " = @k" + paras.Count);
                // Callers pass Original, the value the row had when it was loaded or last
                // accepted, so a row whose key was edited is still found under its old key.
                paras.Add(new SqlParameter("@k" + paras.Count, row[key, version]));
            }
            return string.Join(" and ", parts.ToArray());
        }

        private int UpdateRow(DataRow row)
        {
            List<string> sets = new List<string>();
            List<SqlParameter> paras = new List<SqlParameter>();
            string[] map = ColumnMap;
            for (int i = 0; i < map.Length; i += 2)
            {
                if (!row.Table.Columns.Contains(map[i]))
                    continue;
                // Every mapped column is written, the key included, with its current value; the
                // where clause built afterwards supplies the old key.
                sets.Add(map[i + 1] + " = @p" + paras.Count);
                paras.Add(new SqlParameter("@p" + paras.Count, row[map[i]]));
            }
            string sql = "update " + DbTable + " set " + string.Join(",", sets.ToArray()) + " where " + KeyWhere(row, DataRowVersion.Original, paras);
            return DBClient.NonQuery(sql, paras.ToArray(), ConnectionString);
        }

        private int DeleteRow(DataRow row)
        {
            List<SqlParameter> paras = new List<SqlParameter>();
            // A deleted row keeps only its Original version, and reading Current would throw
            // DeletedRowInaccessibleException.
            string sql = "delete from " + DbTable + " where " + KeyWhere(row, DataRowVersion.Original, paras);
            return DBClient.NonQuery(sql, paras.ToArray(), ConnectionString);
        }
    }
}
