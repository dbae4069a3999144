/*
 * Holds queued calls as rows of a single Execute table with six columns. A caller makes a row with
 * NewExecuteRow, sets the typed properties and then adds it with AddExecuteRow. The table is
 * created and attached in the constructor. Its row-builder overrides fix the row type, which is
 * what lets the indexer and NewExecuteRow cast to ExecuteRow.
 */
using System;
using System.Data;

namespace UnionMallEntity
{
    /// <summary>
    /// Typed DataSet of the sync queue (the maker's UnionMallEntity), written from its callers:
    /// one Execute row per queued call of site, object, method and parameter.
    /// </summary>
    [Serializable]
    public partial class UMSyncDS : DataSet
    {
        private ExecuteDataTable tableExecute;

        public UMSyncDS()
        {
            this.DataSetName = "UMSyncDS";
            // The table is created once here, and Execute returns this same instance, so rows
            // added through Execute belong to this DataSet's Tables.
            this.tableExecute = new ExecuteDataTable();
            this.Tables.Add(this.tableExecute);
        }

        public ExecuteDataTable Execute
        {
            get { return this.tableExecute; }
        }

        [Serializable]
        public partial class ExecuteDataTable : TypedTableBase<ExecuteRow>
        {
            public ExecuteDataTable()
            {
                this.TableName = "Execute";
                // No column gets a default value, so a column left unset reads as DBNull. The Guid
                // and string getters then throw InvalidCastException; only ProcessCount wraps it.
                this.Columns.Add("Sequence", typeof(Guid));
                this.Columns.Add("Site", typeof(string));
                this.Columns.Add("Object", typeof(string));
                this.Columns.Add("Method", typeof(string));
                this.Columns.Add("Para", typeof(string));
                this.Columns.Add("ProcessCount", typeof(int));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public ExecuteRow this[int index]
            {
                get { return (ExecuteRow)this.Rows[index]; }
            }

            public DataColumn ProcessCountColumn
            {
                get { return this.Columns["ProcessCount"]; }
            }

            public ExecuteRow NewExecuteRow()
            {
                // NewRow goes through NewRowFromBuilder below, so the cast holds; the row stays
                // detached until AddExecuteRow.
                return (ExecuteRow)this.NewRow();
            }

            public void AddExecuteRow(ExecuteRow row)
            {
                this.Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ExecuteRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ExecuteRow);
            }
        }

        public partial class ExecuteRow : DataRow
        {
            private ExecuteDataTable tableExecute;

            internal ExecuteRow(DataRowBuilder rb) : base(rb)
            {
                // The owning table is cached so IsProcessCountNull can reach its
                // ProcessCountColumn.
                this.tableExecute = (ExecuteDataTable)this.Table;
            }

            public Guid Sequence
            {
                get { return (Guid)this["Sequence"]; }
                set { this["Sequence"] = value; }
            }

            public string Site
            {
                get { return (string)this["Site"]; }
                set { this["Site"] = value; }
            }

            public string Object
            {
                get { return (string)this["Object"]; }
                set { this["Object"] = value; }
            }

            public string Method
            {
                get { return (string)this["Method"]; }
                set { this["Method"] = value; }
            }

            public string Para
            {
                get { return (string)this["Para"]; }
                set { this["Para"] = value; }
            }

            public int ProcessCount
            {
                get
                {
                    // Reading an unset ProcessCount unboxes DBNull, which fails; call
                    // IsProcessCountNull first to avoid the StrongTypingException.
                    try { return (int)this["ProcessCount"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ProcessCount' in table 'Execute' is DBNull.", e); }
                }
                set { this["ProcessCount"] = value; }
            }

            public bool IsProcessCountNull()
            {
                return this.IsNull(this.tableExecute.ProcessCountColumn);
            }
        }
    }
}
