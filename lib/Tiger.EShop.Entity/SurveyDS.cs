/*
 * Holds order-to-invoice rows in a DataSet with one typed table, OrderInvoice, keyed by OrderID,
 * and pairs it with OrderInvoiceTableAdapter, which maps each column to an esoinv column so the
 * shared base adapter can build its select, insert, update and delete SQL. Callers create a
 * SurveyDS, fill or build OrderInvoice rows through the typed row properties, and pass the table
 * or rows to the adapter's Update. The row getters turn a DBNull cell into a StrongTypingException
 * instead of a bare cast error.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// Typed DataSet of order surveys (the maker's Tiger.EShop.Entity), written from its callers: the invoice (sale) that an order was booked under (esoinv).
    /// </summary>
    [Serializable]
    public partial class SurveyDS : DataSet
    {
        private OrderInvoiceDataTable tableOrderInvoice;

        public SurveyDS()
        {
            this.DataSetName = "SurveyDS";
            // The table is created once and added to Tables here, so the OrderInvoice property and
            // any code that walks Tables see the same instance.
            this.tableOrderInvoice = new OrderInvoiceDataTable();
            this.Tables.Add(this.tableOrderInvoice);
        }

        public OrderInvoiceDataTable OrderInvoice
        {
            get { return this.tableOrderInvoice; }
        }

        [Serializable]
        public partial class OrderInvoiceDataTable : TypedTableBase<OrderInvoiceRow>
        {
            public OrderInvoiceDataTable()
            {
                this.TableName = "OrderInvoice";
                this.Columns.Add("OrderID", typeof(string));
                this.Columns.Add("BrandID", typeof(string));
                this.Columns.Add("MarketID", typeof(string));
                this.Columns.Add("TransactionDate", typeof(DateTime));
                this.Columns.Add("Shop", typeof(string));
                this.Columns.Add("Crid", typeof(string));
                this.Columns.Add("Invoice", typeof(int));
                // The key makes OrderID unique and non-null, so adding a second row with an
                // OrderID already present throws ConstraintException. Rows.Find in FindByOrderID
                // searches on this key.
                this.PrimaryKey = new DataColumn[] { this.Columns["OrderID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public OrderInvoiceRow this[int index]
            {
                get { return (OrderInvoiceRow)this.Rows[index]; }
            }

            public OrderInvoiceRow NewOrderInvoiceRow()
            {
                // NewRow returns an OrderInvoiceRow only because NewRowFromBuilder is overridden
                // below. The new row stays detached until it is added to Rows.
                return (OrderInvoiceRow)this.NewRow();
            }

            public OrderInvoiceRow FindByOrderID(string orderID)
            {
                // Rows.Find returns null when no row has the key, and the cast passes that null
                // through, so callers must check the result before using it.
                return (OrderInvoiceRow)this.Rows.Find(new object[] { orderID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Without this override the table would build plain DataRow objects, and every
                // cast to OrderInvoiceRow in this class would fail.
                return new OrderInvoiceRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(OrderInvoiceRow);
            }
        }

        public partial class OrderInvoiceRow : DataRow
        {
            internal OrderInvoiceRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string OrderID
            {
                get
                {
                    // Reading a DBNull cell casts DBNull to string, which throws
                    // InvalidCastException; the catch rewraps it as a StrongTypingException that
                    // names the column. The other string getters follow the same pattern.
                    try { return (string)this["OrderID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderID' in table 'OrderInvoice' is DBNull.", e); }
                }
                set { this["OrderID"] = value; }
            }

            public string BrandID
            {
                get
                {
                    try { return (string)this["BrandID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'BrandID' in table 'OrderInvoice' is DBNull.", e); }
                }
                set { this["BrandID"] = value; }
            }

            public string MarketID
            {
                get
                {
                    try { return (string)this["MarketID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MarketID' in table 'OrderInvoice' is DBNull.", e); }
                }
                set { this["MarketID"] = value; }
            }

            public DateTime TransactionDate
            {
                get
                {
                    // Unboxing DBNull to DateTime also throws InvalidCastException, so a row
                    // loaded with a null transaction date fails here instead of returning a
                    // default date.
                    try { return (DateTime)this["TransactionDate"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'TransactionDate' in table 'OrderInvoice' is DBNull.", e); }
                }
                set { this["TransactionDate"] = value; }
            }

            public string Shop
            {
                get
                {
                    try { return (string)this["Shop"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Shop' in table 'OrderInvoice' is DBNull.", e); }
                }
                set { this["Shop"] = value; }
            }

            public string Crid
            {
                get
                {
                    try { return (string)this["Crid"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Crid' in table 'OrderInvoice' is DBNull.", e); }
                }
                set { this["Crid"] = value; }
            }

            public int Invoice
            {
                get
                {
                    // As with TransactionDate, a null invoice number throws here instead of
                    // yielding 0.
                    try { return (int)this["Invoice"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Invoice' in table 'OrderInvoice' is DBNull.", e); }
                }
                set { this["Invoice"] = value; }
            }
        }
    }
}

namespace Tiger.EShop.Entity.SurveyDSTableAdapters
{
    /// <summary>
    /// Reads and writes the OrderInvoice rows in the ERP table esoinv.
    /// </summary>
    public partial class OrderInvoiceTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            // Every SQL statement the base adapter builds for this type names this table.
            get { return "esoinv"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // The array is read two entries at a time, DataTable name first and esoinv column
                // second: index 0 is OrderID and index 1 is ivtxnt. It must keep an even length,
                // since the base reads map[i + 1] for each even i. Its order sets the select
                // column order and the insert and update parameter numbering.
                return new string[] {
                    "OrderID", "ivtxnt",
                    "BrandID", "ivbran",
                    "MarketID", "ivmakt",
                    "TransactionDate", "ivtdat",
                    "Shop", "ivshop",
                    "Crid", "ivcrid",
                    "Invoice", "ivinvo",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // OrderID, mapped to ivtxnt, is the only key, so updates and deletes match a row by
            // ivtxnt. The value used is the one the row had when it was loaded or last accepted.
            get { return new string[] { "OrderID" }; }
        }
    }

}
