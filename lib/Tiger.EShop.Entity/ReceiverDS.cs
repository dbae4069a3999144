/*
 * Holds receiver records in memory as a one-table typed DataSet and tells the shared EShop adapter
 * base how to map them onto esrciv. The constructor builds the Receiver table once. Rows come from
 * NewReceiverRow or from the table itself, and are looked up by their GUID key. Each row property
 * reads and writes one column by its string name. The column names in the table constructor, in
 * the row properties and on the left of the adapter's ColumnMap must agree; a rename in one place
 * alone fails only at run time.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// Typed DataSet of receivers (the maker's Tiger.EShop.Entity), written from its callers: who receives the goods of an order (esrciv).
    /// </summary>
    [Serializable]
    public partial class ReceiverDS : DataSet
    {
        /// <summary>
        /// Assigned only in the constructor, so the Receiver property and the table held in Tables
        /// are always the same instance.
        /// </summary>
        private ReceiverDataTable tableReceiver;

        public ReceiverDS()
        {
            this.DataSetName = "ReceiverDS";
            this.tableReceiver = new ReceiverDataTable();
            // Adding the table to Tables makes it part of the DataSet, reachable by the name
            // "Receiver" as well as through the typed property.
            this.Tables.Add(this.tableReceiver);
        }

        /// <summary>
        /// Typed access to the single table built in the constructor; callers should go through
        /// this property rather than cast Tables["Receiver"].
        /// </summary>
        public ReceiverDataTable Receiver
        {
            get { return this.tableReceiver; }
        }

        [Serializable]
        public partial class ReceiverDataTable : TypedTableBase<ReceiverRow>
        {
            public ReceiverDataTable()
            {
                this.TableName = "Receiver";
                this.Columns.Add("ReceiverGUID", typeof(Guid));
                this.Columns.Add("ContactGUID", typeof(Guid));
                this.Columns.Add("AddressGUID", typeof(Guid));
                this.Columns.Add("FirstName", typeof(string));
                this.Columns.Add("MiddleName", typeof(string));
                this.Columns.Add("LastName", typeof(string));
                this.Columns.Add("BestPostTime", typeof(string));
                this.Columns.Add("ReceiverLocationType", typeof(string));
                this.Columns.Add("Remark", typeof(string));
                // Setting the primary key makes ReceiverGUID unique and non-null, so adding a row
                // whose GUID is already in the table, or was never set, throws; FindByReceiverGUID
                // relies on this key.
                this.PrimaryKey = new DataColumn[] { this.Columns["ReceiverGUID"] };
            }

            /// <summary>
            /// Counts every entry in Rows, including rows marked deleted whose changes have not yet
            /// been accepted.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Indexes by position, not by key; any index outside 0 to Count - 1 throws.
            /// </summary>
            public ReceiverRow this[int index]
            {
                get { return (ReceiverRow)this.Rows[index]; }
            }

            /// <summary>
            /// The row gets the table's schema but joins the table only when passed to Rows.Add;
            /// until a column is set it holds DBNull, so reading its property first throws.
            /// </summary>
            public ReceiverRow NewReceiverRow()
            {
                return (ReceiverRow)this.NewRow();
            }

            /// <summary>
            /// Searches by the primary key set in the constructor and returns null when no row has
            /// that GUID.
            /// </summary>
            public ReceiverRow FindByReceiverGUID(Guid receiverGUID)
            {
                return (ReceiverRow)this.Rows.Find(new object[] { receiverGUID });
            }

            /// <summary>
            /// NewRow builds each row through this override, so every row of the table is a
            /// ReceiverRow and the casts in the indexer and NewReceiverRow hold.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ReceiverRow(builder);
            }

            /// <summary>
            /// Reports the same row type that NewRowFromBuilder builds, so the table's typed rows
            /// agree everywhere it creates them.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(ReceiverRow);
            }
        }

        public partial class ReceiverRow : DataRow
        {
            /// <summary>
            /// Internal, so code outside this assembly cannot construct rows; the table builds them
            /// through NewRowFromBuilder.
            /// </summary>
            internal ReceiverRow(DataRowBuilder rb) : base(rb)
            {
            }

            public Guid ReceiverGUID
            {
                get
                {
                    // A DBNull value fails the unboxing cast with InvalidCastException, which is
                    // rethrown as StrongTypingException naming the column; every getter of this
                    // row works the same way and none offers a null test.
                    try { return (Guid)this["ReceiverGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ReceiverGUID' in table 'Receiver' is DBNull.", e); }
                }
                // On a row already in the table, a new value is checked against the primary key,
                // so a GUID held by another row throws.
                set { this["ReceiverGUID"] = value; }
            }

            public Guid ContactGUID
            {
                get
                {
                    try { return (Guid)this["ContactGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ContactGUID' in table 'Receiver' is DBNull.", e); }
                }
                set { this["ContactGUID"] = value; }
            }

            public Guid AddressGUID
            {
                get
                {
                    try { return (Guid)this["AddressGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'AddressGUID' in table 'Receiver' is DBNull.", e); }
                }
                set { this["AddressGUID"] = value; }
            }

            public string FirstName
            {
                get
                {
                    try { return (string)this["FirstName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'FirstName' in table 'Receiver' is DBNull.", e); }
                }
                set { this["FirstName"] = value; }
            }

            public string MiddleName
            {
                get
                {
                    try { return (string)this["MiddleName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MiddleName' in table 'Receiver' is DBNull.", e); }
                }
                set { this["MiddleName"] = value; }
            }

            public string LastName
            {
                get
                {
                    try { return (string)this["LastName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'LastName' in table 'Receiver' is DBNull.", e); }
                }
                set { this["LastName"] = value; }
            }

            public string BestPostTime
            {
                get
                {
                    try { return (string)this["BestPostTime"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'BestPostTime' in table 'Receiver' is DBNull.", e); }
                }
                set { this["BestPostTime"] = value; }
            }

            public string ReceiverLocationType
            {
                get
                {
                    try { return (string)this["ReceiverLocationType"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ReceiverLocationType' in table 'Receiver' is DBNull.", e); }
                }
                set { this["ReceiverLocationType"] = value; }
            }

            public string Remark
            {
                get
                {
                    try { return (string)this["Remark"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Remark' in table 'Receiver' is DBNull.", e); }
                }
                set { this["Remark"] = value; }
            }
        }
    }
}

namespace Tiger.EShop.Entity.ReceiverDSTableAdapters
{
    /// <summary>
    /// Reads and writes the Receiver rows in the ERP table esrciv.
    /// </summary>
    public partial class ReceiverTableAdapter : EShopTableAdapter
    {
        /// <summary>
        /// Database table the base adapter works on for Receiver rows; no ConnectionString is set
        /// here, unlike the sales adapters.
        /// </summary>
        protected override string DbTable
        {
            get { return "esrciv"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Read as pairs, each DataSet column followed by its esrciv column, so the array
                // must keep an even length and its left-hand names must match the columns added in
                // the ReceiverDataTable constructor.
                return new string[] {
                    "ReceiverGUID", "rcguid",
                    "ContactGUID", "rcckey",
                    "AddressGUID", "rclkey",
                    "FirstName", "rcfnam",
                    "MiddleName", "rcmnam",
                    "LastName", "rclnam",
                    "BestPostTime", "rcbtim",
                    "ReceiverLocationType", "rcltyp",
                    "Remark", "rcrmrk",
                };
            }
        }

        /// <summary>
        /// Names the key by its DataSet column, ReceiverGUID, not by the database column rcguid,
        /// matching the table's primary key.
        /// </summary>
        protected override string[] KeyColumns
        {
            get { return new string[] { "ReceiverGUID" }; }
        }
    }

}
