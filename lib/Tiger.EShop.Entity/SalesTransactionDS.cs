/*
 * Holds sale headers, their lines and per-SKU sales totals in one typed DataSet, and reads them
 * from the core database through three adapters on the shared EShop adapter base. A header is
 * keyed by TransactionDate, Shop, Crid and Invoice; a line adds a byte Sequence to that same key,
 * so one sale's lines are found with the header's four values. The header and line adapters map
 * their columns through ColumnMap and fetch one sale with a parameterized condition. The per-SKU
 * adapter instead runs its own grouped, joined query whose aliases name the result columns. Each
 * adapter's constructor points it at the tiger0 connection string from the application
 * configuration.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// Typed DataSet of the shops' sales transactions (the maker's Tiger.EShop.Entity), written from its callers: the sale (crctrh) and its details (crctrd) in the core database, and the items sold by a shop.
    /// </summary>
    [Serializable]
    public partial class SalesTransactionDS : DataSet
    {
        /// <summary>
        /// Each table is assigned only in the constructor, so the typed properties and the tables
        /// held in Tables always name the same instances.
        /// </summary>
        private SalesTransactionDataTable tableSalesTransaction;
        private SalesTransactionDetailsDataTable tableSalesTransactionDetails;
        private AmazonSalesItemDataTable tableAmazonSalesItem;

        public SalesTransactionDS()
        {
            this.DataSetName = "SalesTransactionDS";
            this.tableSalesTransaction = new SalesTransactionDataTable();
            this.Tables.Add(this.tableSalesTransaction);
            this.tableSalesTransactionDetails = new SalesTransactionDetailsDataTable();
            this.Tables.Add(this.tableSalesTransactionDetails);
            this.tableAmazonSalesItem = new AmazonSalesItemDataTable();
            // The three tables are added without any DataRelation or foreign key between them, so
            // a header's lines are matched only by equal key values.
            this.Tables.Add(this.tableAmazonSalesItem);
        }

        /// <summary>
        /// Typed access to the header table built in the constructor; Tables["SalesTransaction"]
        /// returns the same instance.
        /// </summary>
        public SalesTransactionDataTable SalesTransaction
        {
            get { return this.tableSalesTransaction; }
        }

        public SalesTransactionDetailsDataTable SalesTransactionDetails
        {
            get { return this.tableSalesTransactionDetails; }
        }

        public AmazonSalesItemDataTable AmazonSalesItem
        {
            get { return this.tableAmazonSalesItem; }
        }

        [Serializable]
        public partial class SalesTransactionDataTable : TypedTableBase<SalesTransactionRow>
        {
            public SalesTransactionDataTable()
            {
                this.TableName = "SalesTransaction";
                this.Columns.Add("TransactionDate", typeof(DateTime));
                this.Columns.Add("Shop", typeof(string));
                this.Columns.Add("Crid", typeof(string));
                this.Columns.Add("Invoice", typeof(int));
                this.Columns.Add("TransactionTime", typeof(DateTime));
                this.Columns.Add("Amount", typeof(decimal));
                this.Columns.Add("TotalQty", typeof(int));
                this.Columns.Add("CachierEmployeeID", typeof(string));
                this.Columns.Add("ShopAssistantEmployeeID", typeof(string));
                this.Columns.Add("WebRegisterNumber", typeof(string));
                this.Columns.Add("WWSCardID", typeof(string));
                this.Columns.Add("Void", typeof(string));
                this.Columns.Add("Update", typeof(string));
                this.Columns.Add("ForW", typeof(string));
                // The four columns together form the key and, as primary key columns, may not hold
                // DBNull; two headers may share date, Shop and Crid as long as Invoice differs.
                this.PrimaryKey = new DataColumn[] { this.Columns["TransactionDate"], this.Columns["Shop"], this.Columns["Crid"], this.Columns["Invoice"] };
            }

            /// <summary>
            /// Counts every entry in Rows, deleted rows whose changes are not yet accepted
            /// included.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Positional access, not a key lookup; the cast holds because NewRowFromBuilder builds
            /// every row of this table.
            /// </summary>
            public SalesTransactionRow this[int index]
            {
                get { return (SalesTransactionRow)this.Rows[index]; }
            }

            /// <summary>
            /// Returns a detached row with all columns DBNull; the key is checked only when it is
            /// added to Rows, where a duplicate or missing key part throws.
            /// </summary>
            public SalesTransactionRow NewSalesTransactionRow()
            {
                return (SalesTransactionRow)this.NewRow();
            }

            /// <summary>
            /// Values must come in PrimaryKey order and are compared exactly, so a header stored
            /// with a TransactionDate of 10:15 on some day is not found with the same day at 00:00;
            /// returns null when nothing matches.
            /// </summary>
            public SalesTransactionRow FindByTransactionDateShopCridInvoice(DateTime transactionDate, string shop, string crid, int invoice)
            {
                return (SalesTransactionRow)this.Rows.Find(new object[] { transactionDate, shop, crid, invoice });
            }

            /// <summary>
            /// Every row the table creates comes through here, so it holds only SalesTransactionRow
            /// instances.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SalesTransactionRow(builder);
            }

            /// <summary>
            /// Reports the same row type that NewRowFromBuilder builds.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(SalesTransactionRow);
            }
        }

        public partial class SalesTransactionRow : DataRow
        {
            /// <summary>
            /// Internal, so code outside this assembly cannot construct rows; the table builds them
            /// through NewRowFromBuilder.
            /// </summary>
            internal SalesTransactionRow(DataRowBuilder rb) : base(rb)
            {
            }

            public DateTime TransactionDate
            {
                get
                {
                    // A DBNull value makes the unboxing cast throw InvalidCastException, rethrown
                    // as StrongTypingException naming column and table; all getters of the three
                    // row classes do the same, and only PromotionID has a null test.
                    try { return (DateTime)this["TransactionDate"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'TransactionDate' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["TransactionDate"] = value; }
            }

            public string Shop
            {
                get
                {
                    try { return (string)this["Shop"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Shop' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["Shop"] = value; }
            }

            public string Crid
            {
                get
                {
                    try { return (string)this["Crid"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Crid' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["Crid"] = value; }
            }

            public int Invoice
            {
                get
                {
                    try { return (int)this["Invoice"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Invoice' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["Invoice"] = value; }
            }

            public DateTime TransactionTime
            {
                get
                {
                    try { return (DateTime)this["TransactionTime"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'TransactionTime' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["TransactionTime"] = value; }
            }

            public decimal Amount
            {
                get
                {
                    try { return (decimal)this["Amount"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Amount' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["Amount"] = value; }
            }

            public int TotalQty
            {
                get
                {
                    try { return (int)this["TotalQty"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'TotalQty' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["TotalQty"] = value; }
            }

            public string CachierEmployeeID
            {
                get
                {
                    try { return (string)this["CachierEmployeeID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CachierEmployeeID' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["CachierEmployeeID"] = value; }
            }

            public string ShopAssistantEmployeeID
            {
                get
                {
                    try { return (string)this["ShopAssistantEmployeeID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ShopAssistantEmployeeID' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["ShopAssistantEmployeeID"] = value; }
            }

            public string WebRegisterNumber
            {
                get
                {
                    try { return (string)this["WebRegisterNumber"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'WebRegisterNumber' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["WebRegisterNumber"] = value; }
            }

            public string WWSCardID
            {
                get
                {
                    try { return (string)this["WWSCardID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'WWSCardID' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["WWSCardID"] = value; }
            }

            /// <summary>
            /// GetDataByShop leaves out every sale whose database value for this column, thvoid, is
            /// 'Y'; a null value there is treated as not void.
            /// </summary>
            public string Void
            {
                get
                {
                    try { return (string)this["Void"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Void' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["Void"] = value; }
            }

            public string Update
            {
                get
                {
                    try { return (string)this["Update"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Update' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["Update"] = value; }
            }

            public string ForW
            {
                get
                {
                    try { return (string)this["ForW"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ForW' in table 'SalesTransaction' is DBNull.", e); }
                }
                set { this["ForW"] = value; }
            }
        }

        [Serializable]
        public partial class SalesTransactionDetailsDataTable : TypedTableBase<SalesTransactionDetailsRow>
        {
            public SalesTransactionDetailsDataTable()
            {
                this.TableName = "SalesTransactionDetails";
                this.Columns.Add("TransactionDate", typeof(DateTime));
                this.Columns.Add("Shop", typeof(string));
                this.Columns.Add("Crid", typeof(string));
                this.Columns.Add("Invoice", typeof(int));
                // A byte, so Sequence can only hold 0 to 255, which bounds how many lines one sale
                // can have under this key.
                this.Columns.Add("Sequence", typeof(byte));
                // GetDataByShop treats a line whose database value here, tdsorr, is 'R' as a
                // return and subtracts its quantity and subtotal; any other value counts as a
                // sale.
                this.Columns.Add("SaleOrReturn", typeof(string));
                this.Columns.Add("ProductID", typeof(string));
                this.Columns.Add("PromotionID", typeof(string));
                this.Columns.Add("Qty", typeof(int));
                this.Columns.Add("SalePric", typeof(decimal));
                this.Columns.Add("Discount", typeof(decimal));
                this.Columns.Add("SubTotal", typeof(decimal));
                this.Columns.Add("VAT", typeof(decimal));
                // The header's four key columns plus Sequence: the lines of one sale share the
                // first four values and differ only in Sequence, for example 1, 2 and 3.
                this.PrimaryKey = new DataColumn[] { this.Columns["TransactionDate"], this.Columns["Shop"], this.Columns["Crid"], this.Columns["Invoice"], this.Columns["Sequence"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public SalesTransactionDetailsRow this[int index]
            {
                get { return (SalesTransactionDetailsRow)this.Rows[index]; }
            }

            public SalesTransactionDetailsRow NewSalesTransactionDetailsRow()
            {
                return (SalesTransactionDetailsRow)this.NewRow();
            }

            /// <summary>
            /// Needs all five key parts in PrimaryKey order and returns null when no line matches;
            /// to get every line of a sale, use the adapter's GetDataByIdentity with four parts.
            /// </summary>
            public SalesTransactionDetailsRow FindByTransactionDateShopCridInvoiceSequence(DateTime transactionDate, string shop, string crid, int invoice, byte sequence)
            {
                return (SalesTransactionDetailsRow)this.Rows.Find(new object[] { transactionDate, shop, crid, invoice, sequence });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SalesTransactionDetailsRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(SalesTransactionDetailsRow);
            }
        }

        public partial class SalesTransactionDetailsRow : DataRow
        {
            internal SalesTransactionDetailsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public DateTime TransactionDate
            {
                get
                {
                    try { return (DateTime)this["TransactionDate"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'TransactionDate' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["TransactionDate"] = value; }
            }

            public string Shop
            {
                get
                {
                    try { return (string)this["Shop"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Shop' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["Shop"] = value; }
            }

            public string Crid
            {
                get
                {
                    try { return (string)this["Crid"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Crid' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["Crid"] = value; }
            }

            public int Invoice
            {
                get
                {
                    try { return (int)this["Invoice"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Invoice' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["Invoice"] = value; }
            }

            public byte Sequence
            {
                get
                {
                    try { return (byte)this["Sequence"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Sequence' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["Sequence"] = value; }
            }

            public string SaleOrReturn
            {
                get
                {
                    try { return (string)this["SaleOrReturn"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SaleOrReturn' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["SaleOrReturn"] = value; }
            }

            public string ProductID
            {
                get
                {
                    try { return (string)this["ProductID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ProductID' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["ProductID"] = value; }
            }

            public string PromotionID
            {
                get
                {
                    try { return (string)this["PromotionID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PromotionID' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["PromotionID"] = value; }
            }

            /// <summary>
            /// PromotionID is the only column with a null test; call this before the getter, which
            /// throws on DBNull.
            /// </summary>
            public bool IsPromotionIDNull()
            {
                return this.IsNull("PromotionID");
            }

            public int Qty
            {
                get
                {
                    try { return (int)this["Qty"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Qty' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["Qty"] = value; }
            }

            public decimal SalePric
            {
                get
                {
                    try { return (decimal)this["SalePric"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SalePric' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["SalePric"] = value; }
            }

            public decimal Discount
            {
                get
                {
                    try { return (decimal)this["Discount"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Discount' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["Discount"] = value; }
            }

            public decimal SubTotal
            {
                get
                {
                    try { return (decimal)this["SubTotal"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SubTotal' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["SubTotal"] = value; }
            }

            public decimal VAT
            {
                get
                {
                    try { return (decimal)this["VAT"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'VAT' in table 'SalesTransactionDetails' is DBNull.", e); }
                }
                set { this["VAT"] = value; }
            }
        }

        [Serializable]
        public partial class AmazonSalesItemDataTable : TypedTableBase<AmazonSalesItemRow>
        {
            /// <summary>
            /// No primary key is set, so this table has no Find method and would accept repeated
            /// SKUs; the grouped query in GetDataByShop yields one row per SKU.
            /// </summary>
            public AmazonSalesItemDataTable()
            {
                this.TableName = "AmazonSalesItem";
                // These names and types must match the quoted aliases SKU, Quantity and Amount in
                // the GetDataByShop query.
                this.Columns.Add("SKU", typeof(string));
                this.Columns.Add("Quantity", typeof(int));
                this.Columns.Add("Amount", typeof(decimal));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public AmazonSalesItemRow this[int index]
            {
                get { return (AmazonSalesItemRow)this.Rows[index]; }
            }

            /// <summary>
            /// Returns a detached row with all columns DBNull; with no key, Rows.Add accepts it
            /// without any uniqueness check.
            /// </summary>
            public AmazonSalesItemRow NewAmazonSalesItemRow()
            {
                return (AmazonSalesItemRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AmazonSalesItemRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(AmazonSalesItemRow);
            }
        }

        public partial class AmazonSalesItemRow : DataRow
        {
            internal AmazonSalesItemRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string SKU
            {
                get
                {
                    try { return (string)this["SKU"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SKU' in table 'AmazonSalesItem' is DBNull.", e); }
                }
                set { this["SKU"] = value; }
            }

            public int Quantity
            {
                get
                {
                    try { return (int)this["Quantity"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Quantity' in table 'AmazonSalesItem' is DBNull.", e); }
                }
                set { this["Quantity"] = value; }
            }

            public decimal Amount
            {
                get
                {
                    try { return (decimal)this["Amount"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Amount' in table 'AmazonSalesItem' is DBNull.", e); }
                }
                set { this["Amount"] = value; }
            }
        }
    }
}

namespace Tiger.EShop.Entity.SalesTransactionDSTableAdapters
{
    /// <summary>
    /// Reads and writes the SalesTransaction rows in the ERP table crctrh.
    /// </summary>
    public partial class SalesTransactionTableAdapter : EShopTableAdapter
    {
        /// <summary>
        /// Headers live in crctrh; this adapter and both others read from the database named by
        /// tiger0.
        /// </summary>
        protected override string DbTable
        {
            get { return "crctrh"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Pairs of DataSet column and crctrh column, so the array must keep an even
                // length.
                return new string[] {
                    "TransactionDate", "thtdat",
                    "Shop", "thshop",
                    "Crid", "thcrid",
                    "Invoice", "thinvo",
                    "TransactionTime", "thttim",
                    "Amount", "thamnt",
                    "TotalQty", "thquty",
                    "CachierEmployeeID", "thcash",
                    "ShopAssistantEmployeeID", "thassi",
                    "WebRegisterNumber", "thwreg",
                    "WWSCardID", "thcard",
                    "Void", "thvoid",
                    "Update", "thupdt",
                    "ForW", "thforw",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // The same four columns, in the same order, as the SalesTransaction table's primary
            // key, named by their DataSet names.
            get { return new string[] { "TransactionDate", "Shop", "Crid", "Invoice" }; }
        }

        /// <summary>
        /// The sales transactions are in the core database (connection tiger0).
        /// </summary>
        public static string CoreConnection
        {
            // ConnectionStrings returns null for an unknown name, so without a tiger0 entry this
            // getter, and with it the constructor below, throws NullReferenceException.
            get { return System.Configuration.ConfigurationManager.ConnectionStrings["tiger0"].ConnectionString; }
        }

        public SalesTransactionTableAdapter()
        {
            // Each new adapter starts on the tiger0 connection rather than whatever the base would
            // use.
            this.ConnectionString = CoreConnection;
        }

        /// <summary>
        /// Fills a new, empty table, so the result holds only matching headers; an unknown sale
        /// gives an empty table, and the primary key allows at most one row per key.
        /// </summary>
        public SalesTransactionDS.SalesTransactionDataTable GetDataByIdentity(DateTime transactionDate, string shop, string crid, int invoice)
        {
            SalesTransactionDS.SalesTransactionDataTable dt = new SalesTransactionDS.SalesTransactionDataTable();
            FillByIdentity(dt, transactionDate, shop, crid, invoice);
            return dt;
        }

        public int FillByIdentity(SalesTransactionDS.SalesTransactionDataTable dataTable, DateTime transactionDate, string shop, string crid, int invoice)
        {
            // Values travel as SqlParameter objects rather than being spliced into the text, so
            // Shop and Crid strings need no quoting; the method passes on whatever FillWhere
            // returns.
            return FillWhere(dataTable, "thdat = @transactionDate and thshop = @shop and thcrid = @crid and thinvo = @invoice", new SqlParameter("@transactionDate", transactionDate), new SqlParameter("@shop", shop), new SqlParameter("@crid", crid), new SqlParameter("@invoice", invoice));
        }
    }

    /// <summary>
    /// Reads and writes the SalesTransactionDetails rows in the ERP table crctrd.
    /// </summary>
    public partial class SalesTransactionDetailsTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "crctrd"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Pairs of DataSet column and crctrd column; ProductID maps to tdskun, the same
                // database column GetDataByShop groups by and returns as SKU.
                return new string[] {
                    "TransactionDate", "tdtdat",
                    "Shop", "tdshop",
                    "Crid", "tdcrid",
                    "Invoice", "tdinvo",
                    "Sequence", "tdseqn",
                    "SaleOrReturn", "tdsorr",
                    "ProductID", "tdskun",
                    "PromotionID", "tdprom",
                    "Qty", "tdquty",
                    "SalePric", "tdspri",
                    "Discount", "tddisc",
                    "SubTotal", "tdsubt",
                    "VAT", "tdvat",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // The header's four key parts plus Sequence, in the same order as the
            // SalesTransactionDetails primary key.
            get { return new string[] { "TransactionDate", "Shop", "Crid", "Invoice", "Sequence" }; }
        }

        /// <summary>
        /// The sales transactions are in the core database (connection tiger0).
        /// </summary>
        public static string CoreConnection
        {
            // A separate copy of the header adapter's tiger0 lookup; changing the entry name in
            // one copy does not change the others.
            get { return System.Configuration.ConfigurationManager.ConnectionStrings["tiger0"].ConnectionString; }
        }

        public SalesTransactionDetailsTableAdapter()
        {
            this.ConnectionString = CoreConnection;
        }

        /// <summary>
        /// Takes only the four header key parts, so the result holds every line of that one sale
        /// rather than a single line.
        /// </summary>
        public SalesTransactionDS.SalesTransactionDetailsDataTable GetDataByIdentity(DateTime transactionDate, string shop, string crid, int invoice)
        {
            SalesTransactionDS.SalesTransactionDetailsDataTable dt = new SalesTransactionDS.SalesTransactionDetailsDataTable();
            FillByIdentity(dt, transactionDate, shop, crid, invoice);
            return dt;
        }

        public int FillByIdentity(SalesTransactionDS.SalesTransactionDetailsDataTable dataTable, DateTime transactionDate, string shop, string crid, int invoice)
        {
            // The condition ends with order by tdseqn, asking for the lines in Sequence order; a
            // sale with no lines gives an empty table.
            return FillWhere(dataTable, "tddat = @transactionDate and tdshop = @shop and tdcrid = @crid and tdinvo = @invoice order by tdseqn", new SqlParameter("@transactionDate", transactionDate), new SqlParameter("@shop", shop), new SqlParameter("@crid", crid), new SqlParameter("@invoice", invoice));
        }
    }

    /// <summary>
    /// Reads and writes the AmazonSalesItem rows in the ERP table crctrd.
    /// </summary>
    public partial class AmazonSalesItemTableAdapter : EShopTableAdapter
    {
        /// <summary>
        /// Reads the same line table, crctrd, as the details adapter, joining it to crctrh inside
        /// its query.
        /// </summary>
        protected override string DbTable
        {
            get { return "crctrd"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Empty; GetDataByShop names its result columns through the aliases in its own
                // SQL.
                return new string[] {
                };
            }
        }

        protected override string[] KeyColumns
        {
            // No key columns, in line with the AmazonSalesItem table, which has no primary key.
            get { return new string[] {  }; }
        }

        /// <summary>
        /// The sales transactions are in the core database (connection tiger0).
        /// </summary>
        public static string CoreConnection
        {
            // A third copy of the tiger0 lookup; all three must name the same entry for a sale,
            // its lines and the SKU totals to come from one database.
            get { return System.Configuration.ConfigurationManager.ConnectionStrings["tiger0"].ConnectionString; }
        }

        public AmazonSalesItemTableAdapter()
        {
            this.ConnectionString = CoreConnection;
        }

        /// <summary>
        /// Per sku the quantity and amount sold by the shop between the dates (returns negative, void sales left out).
        /// </summary>
        public SalesTransactionDS.AmazonSalesItemDataTable GetDataByShop(string shop, DateTime fromDate, DateTime toDate)
        {
            // A new table on each call, so results of separate calls never mix.
            SalesTransactionDS.AmazonSalesItemDataTable dt = new SalesTransactionDS.AmazonSalesItemDataTable();
            // Each line joins its header on all four key parts so the header's thvoid can be read,
            // and returns ('R') count negative. For example, one SKU with a sale of 3 at subtotal
            // 30.00 and a return of 1 at subtotal 10.00 gives Quantity 2 and Amount 20.00. between
            // includes both fromDate and toDate. The int cast on the quantity sum and the quoted
            // aliases make each result column match the table's SKU, Quantity and Amount by name
            // and type.
            FillSql(dt, "select d.tdskun as \"SKU\", sum(case when d.tdsorr = 'R' then -d.tdquty else d.tdquty end)::int as \"Quantity\", sum(case when d.tdsorr = 'R' then -d.tdsubt else d.tdsubt end) as \"Amount\""
                + " from crctrd d join crctrh h on h.thtdat = d.tdtdat and h.thshop = d.tdshop and h.thcrid = d.tdcrid and h.thinvo = d.tdinvo"
                + " where d.tdshop = @shop and d.tdtdat between @fdat and @tdat and coalesce(h.thvoid, '') <> 'Y' group by d.tdskun order by d.tdskun",
                new SqlParameter("@shop", shop), new SqlParameter("@fdat", fromDate), new SqlParameter("@tdat", toDate));
            // A SKU with no lines in the range gets no row, while one whose sales and returns
            // cancel out appears with Quantity 0 and Amount 0.
            return dt;
        }
    }

}
