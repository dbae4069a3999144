/*
 * Models an ERP order as six typed tables in one DataSet: header, lines, properties, bill, process
 * log and pay methods. Each table's constructor fixes its columns and, in all but OrderDetail, a
 * primary key. Each row class reads and writes columns by name and wraps a failed cast in
 * StrongTypingException. Each adapter gives a database table name, DataSet-to-database column
 * pairs and key columns. Its Fill methods pass FillWhere a where fragment written in database
 * column names with one SqlParameter. GetData methods create and fill a standalone table; Fill
 * methods load a table the caller supplies.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// Typed DataSet of an ERP order (the maker's Tiger.EShop.Entity), written from its callers: the order header (esordh), its lines (esordd), its properties (esordi), its bill (esordp), its process log (esordl) and the pay methods (espaym).
    /// </summary>
    [Serializable]
    public partial class OrderDS : DataSet
    {
        /// <summary>
        /// The six fields are assigned only in the constructor. The properties below return these
        /// same instances, which are also the members of Tables.
        /// </summary>
        private OrderHeaderDataTable tableOrderHeader;
        private OrderDetailDataTable tableOrderDetail;
        private OrderPropertyDataTable tableOrderProperty;
        private BillDataTable tableBill;
        private ProcessLogDataTable tableProcessLog;
        private PayMethodDataTable tablePayMethod;

        public OrderDS()
        {
            this.DataSetName = "OrderDS";
            // Each table is built and then added in this order, so Tables[0] is OrderHeader and
            // Tables[5] is PayMethod for code that indexes by position. The constructor declares
            // no DataRelation between the tables; rows are linked only by equal OrderID or
            // MarketID values.
            this.tableOrderHeader = new OrderHeaderDataTable();
            this.Tables.Add(this.tableOrderHeader);
            this.tableOrderDetail = new OrderDetailDataTable();
            this.Tables.Add(this.tableOrderDetail);
            this.tableOrderProperty = new OrderPropertyDataTable();
            this.Tables.Add(this.tableOrderProperty);
            this.tableBill = new BillDataTable();
            this.Tables.Add(this.tableBill);
            this.tableProcessLog = new ProcessLogDataTable();
            this.Tables.Add(this.tableProcessLog);
            this.tablePayMethod = new PayMethodDataTable();
            this.Tables.Add(this.tablePayMethod);
        }

        public OrderHeaderDataTable OrderHeader
        {
            get { return this.tableOrderHeader; }
        }

        public OrderDetailDataTable OrderDetail
        {
            get { return this.tableOrderDetail; }
        }

        public OrderPropertyDataTable OrderProperty
        {
            get { return this.tableOrderProperty; }
        }

        public BillDataTable Bill
        {
            get { return this.tableBill; }
        }

        public ProcessLogDataTable ProcessLog
        {
            get { return this.tableProcessLog; }
        }

        public PayMethodDataTable PayMethod
        {
            get { return this.tablePayMethod; }
        }

        [Serializable]
        public partial class OrderHeaderDataTable : TypedTableBase<OrderHeaderRow>
        {
            public OrderHeaderDataTable()
            {
                this.TableName = "OrderHeader";
                // OrderID is a string in every table of this DataSet, and the lookups below
                // compare it as text.
                this.Columns.Add("OrderID", typeof(string));
                this.Columns.Add("Status", typeof(string));
                this.Columns.Add("BrandID", typeof(string));
                this.Columns.Add("MarketID", typeof(string));
                // OrderGUID is an ordinary column, not the key, so nothing in the table stops two
                // headers from sharing a Guid.
                this.Columns.Add("OrderGUID", typeof(Guid));
                this.Columns.Add("UserEMail", typeof(string));
                this.Columns.Add("GiftMessage", typeof(string));
                // The four DateTime columns have no default value. On a new row each of their
                // getters throws StrongTypingException until a value is set.
                this.Columns.Add("CreateDateTime", typeof(DateTime));
                this.Columns.Add("OrderDateTime", typeof(DateTime));
                this.Columns.Add("PaymentDateTime", typeof(DateTime));
                this.Columns.Add("FinishDateTime", typeof(DateTime));
                // These two Guid columns carry no constraint that ties them to any other table in
                // this DataSet or to ContactDS.
                this.Columns.Add("GoodsReceiverGUID", typeof(Guid));
                this.Columns.Add("BillReceiverGUID", typeof(Guid));
                this.Columns.Add("ExpressNo", typeof(string));
                this.Columns.Add("OrderCameForm", typeof(string));
                // The single-column key makes OrderID non-null and unique. Because
                // DataTable.CaseSensitive defaults to false, "a1" and "A1" count as the same key,
                // so adding both throws ConstraintException.
                this.PrimaryKey = new DataColumn[] { this.Columns["OrderID"] };
            }

            /// <summary>
            /// Rows marked Deleted stay in this count until AcceptChanges removes them.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            public OrderHeaderRow this[int index]
            {
                get { return (OrderHeaderRow)this.Rows[index]; }
            }

            /// <summary>
            /// The new row is detached and every column is DBNull. OrderID must be set before
            /// Rows.Add, or the key constraint throws NoNullAllowedException.
            /// </summary>
            public OrderHeaderRow NewOrderHeaderRow()
            {
                return (OrderHeaderRow)this.NewRow();
            }

            /// <summary>
            /// Returns null when no header matches. The comparison ignores case by default, so
            /// FindByOrderID("a1") finds a row stored as "A1".
            /// </summary>
            public OrderHeaderRow FindByOrderID(string orderID)
            {
                return (OrderHeaderRow)this.Rows.Find(new object[] { orderID });
            }

            /// <summary>
            /// Called by DataTable for each row it creates, which makes every cast to
            /// OrderHeaderRow in this file hold.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OrderHeaderRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(OrderHeaderRow);
            }
        }

        public partial class OrderHeaderRow : DataRow
        {
            /// <summary>
            /// Internal, so OrderHeaderRow instances come only from the table's row factory.
            /// </summary>
            internal OrderHeaderRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string OrderID
            {
                get
                {
                    // Unboxing DBNull to string throws InvalidCastException, which is rewrapped
                    // with a message naming the column and table.
                    try { return (string)this["OrderID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderID' in table 'OrderHeader' is DBNull.", e); }
                }
                // Changing OrderID on an added row changes its key. Nothing here updates the
                // matching OrderID in detail, property, bill or log rows.
                set { this["OrderID"] = value; }
            }

            public string Status
            {
                get
                {
                    try { return (string)this["Status"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Status' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["Status"] = value; }
            }

            public string BrandID
            {
                get
                {
                    try { return (string)this["BrandID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'BrandID' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["BrandID"] = value; }
            }

            public string MarketID
            {
                get
                {
                    try { return (string)this["MarketID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MarketID' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["MarketID"] = value; }
            }

            public Guid OrderGUID
            {
                get
                {
                    // A Guid column holding DBNull fails this unboxing cast just as the string
                    // columns do. There is no helper for testing it first.
                    try { return (Guid)this["OrderGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderGUID' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["OrderGUID"] = value; }
            }

            public string UserEMail
            {
                get
                {
                    try { return (string)this["UserEMail"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'UserEMail' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["UserEMail"] = value; }
            }

            public string GiftMessage
            {
                get
                {
                    try { return (string)this["GiftMessage"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'GiftMessage' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["GiftMessage"] = value; }
            }

            public DateTime CreateDateTime
            {
                get
                {
                    // A value assigned through the untyped indexer is converted to DateTime when
                    // it is stored, so this cast sees either a DateTime or DBNull.
                    try { return (DateTime)this["CreateDateTime"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CreateDateTime' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["CreateDateTime"] = value; }
            }

            public DateTime OrderDateTime
            {
                get
                {
                    try { return (DateTime)this["OrderDateTime"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderDateTime' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["OrderDateTime"] = value; }
            }

            public DateTime PaymentDateTime
            {
                get
                {
                    // A caller that may find this column empty checks IsNull("PaymentDateTime")
                    // before reading, since the getter offers no null form.
                    try { return (DateTime)this["PaymentDateTime"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PaymentDateTime' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["PaymentDateTime"] = value; }
            }

            public DateTime FinishDateTime
            {
                get
                {
                    try { return (DateTime)this["FinishDateTime"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'FinishDateTime' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["FinishDateTime"] = value; }
            }

            public Guid GoodsReceiverGUID
            {
                get
                {
                    // Like the other receiver column, this throws StrongTypingException on a row
                    // where no Guid has been stored.
                    try { return (Guid)this["GoodsReceiverGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'GoodsReceiverGUID' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["GoodsReceiverGUID"] = value; }
            }

            public Guid BillReceiverGUID
            {
                get
                {
                    try { return (Guid)this["BillReceiverGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'BillReceiverGUID' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["BillReceiverGUID"] = value; }
            }

            public string ExpressNo
            {
                get
                {
                    try { return (string)this["ExpressNo"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ExpressNo' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["ExpressNo"] = value; }
            }

            public string OrderCameForm
            {
                get
                {
                    try { return (string)this["OrderCameForm"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderCameForm' in table 'OrderHeader' is DBNull.", e); }
                }
                set { this["OrderCameForm"] = value; }
            }
        }

        [Serializable]
        public partial class OrderDetailDataTable : TypedTableBase<OrderDetailRow>
        {
            /// <summary>
            /// No primary key is set on this table. Rows with the same OrderID and Sequence can
            /// both be added, and there is no Find method, even though the adapter's KeyColumns
            /// names both columns.
            /// </summary>
            public OrderDetailDataTable()
            {
                this.TableName = "OrderDetail";
                this.Columns.Add("OrderID", typeof(string));
                // Sequence is an int; the adapter orders loaded lines by its database column,
                // odline.
                this.Columns.Add("Sequence", typeof(int));
                this.Columns.Add("Brand", typeof(string));
                this.Columns.Add("Market", typeof(string));
                this.Columns.Add("ProductID", typeof(string));
                // Qty and the price columns are stored as given. No column Expression derives
                // SubTotalAmount, so Qty 3 at FinialPrice 10.00 yields SubTotalAmount 30.00 only
                // if a caller stores it.
                this.Columns.Add("Qty", typeof(int));
                this.Columns.Add("OriginPrice", typeof(decimal));
                this.Columns.Add("PackagePrice", typeof(decimal));
                this.Columns.Add("NewPrice", typeof(decimal));
                this.Columns.Add("FinialPrice", typeof(decimal));
                this.Columns.Add("SubTotalAmount", typeof(decimal));
                this.Columns.Add("ShipID", typeof(string));
                this.Columns.Add("PromotionID", typeof(string));
                this.Columns.Add("MemberDiscountEnable", typeof(string));
                this.Columns.Add("Type", typeof(string));
                // UnitPoint and SubTotalPoint are independent decimals; as with amounts, the
                // subtotal is not computed from the unit value.
                this.Columns.Add("UnitPoint", typeof(decimal));
                this.Columns.Add("SubTotalPoint", typeof(decimal));
                this.Columns.Add("SaleOrReturn", typeof(string));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// The cast relies on NewRowFromBuilder. Indexes run from 0 to Count - 1, and rows keep
            /// the order they were added in.
            /// </summary>
            public OrderDetailRow this[int index]
            {
                get { return (OrderDetailRow)this.Rows[index]; }
            }

            public OrderDetailRow NewOrderDetailRow()
            {
                // The row is detached with all columns DBNull, and it is counted only after
                // Rows.Add.
                return (OrderDetailRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OrderDetailRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(OrderDetailRow);
            }
        }

        public partial class OrderDetailRow : DataRow
        {
            internal OrderDetailRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string OrderID
            {
                get
                {
                    try { return (string)this["OrderID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderID' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["OrderID"] = value; }
            }

            public int Sequence
            {
                get
                {
                    // Unboxing requires an int or DBNull. The column type makes assigned values
                    // convert to int when they are stored.
                    try { return (int)this["Sequence"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Sequence' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["Sequence"] = value; }
            }

            public string Brand
            {
                get
                {
                    try { return (string)this["Brand"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Brand' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["Brand"] = value; }
            }

            public string Market
            {
                get
                {
                    try { return (string)this["Market"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Market' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["Market"] = value; }
            }

            public string ProductID
            {
                get
                {
                    try { return (string)this["ProductID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ProductID' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["ProductID"] = value; }
            }

            public int Qty
            {
                get
                {
                    // Qty holds any int value the caller stores, with no range set on the column.
                    try { return (int)this["Qty"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Qty' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["Qty"] = value; }
            }

            public decimal OriginPrice
            {
                get
                {
                    // The decimal column converts assigned numbers when they are stored, so
                    // unboxing here meets only a decimal or DBNull.
                    try { return (decimal)this["OriginPrice"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OriginPrice' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["OriginPrice"] = value; }
            }

            public decimal PackagePrice
            {
                get
                {
                    try { return (decimal)this["PackagePrice"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PackagePrice' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["PackagePrice"] = value; }
            }

            public decimal NewPrice
            {
                get
                {
                    try { return (decimal)this["NewPrice"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'NewPrice' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["NewPrice"] = value; }
            }

            public decimal FinialPrice
            {
                get
                {
                    try { return (decimal)this["FinialPrice"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'FinialPrice' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["FinialPrice"] = value; }
            }

            public decimal SubTotalAmount
            {
                get
                {
                    // SubTotalAmount is read as stored, independent of Qty and the price columns.
                    try { return (decimal)this["SubTotalAmount"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SubTotalAmount' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["SubTotalAmount"] = value; }
            }

            public string ShipID
            {
                get
                {
                    try { return (string)this["ShipID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ShipID' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["ShipID"] = value; }
            }

            public string PromotionID
            {
                get
                {
                    try { return (string)this["PromotionID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PromotionID' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["PromotionID"] = value; }
            }

            public string MemberDiscountEnable
            {
                get
                {
                    try { return (string)this["MemberDiscountEnable"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MemberDiscountEnable' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["MemberDiscountEnable"] = value; }
            }

            public string Type
            {
                get
                {
                    try { return (string)this["Type"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Type' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["Type"] = value; }
            }

            public decimal UnitPoint
            {
                get
                {
                    try { return (decimal)this["UnitPoint"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'UnitPoint' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["UnitPoint"] = value; }
            }

            public decimal SubTotalPoint
            {
                get
                {
                    try { return (decimal)this["SubTotalPoint"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SubTotalPoint' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["SubTotalPoint"] = value; }
            }

            public string SaleOrReturn
            {
                get
                {
                    // Like every getter on this row, this throws StrongTypingException when the
                    // column is DBNull.
                    try { return (string)this["SaleOrReturn"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SaleOrReturn' in table 'OrderDetail' is DBNull.", e); }
                }
                set { this["SaleOrReturn"] = value; }
            }
        }

        [Serializable]
        public partial class OrderPropertyDataTable : TypedTableBase<OrderPropertyRow>
        {
            public OrderPropertyDataTable()
            {
                this.TableName = "OrderProperty";
                this.Columns.Add("OrderID", typeof(string));
                this.Columns.Add("Key", typeof(string));
                this.Columns.Add("Value", typeof(string));
                // The composite key allows one row per Key within each order. A second row with
                // the same OrderID and Key pair throws ConstraintException, and by default case is
                // ignored in both columns.
                this.PrimaryKey = new DataColumn[] { this.Columns["OrderID"], this.Columns["Key"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public OrderPropertyRow this[int index]
            {
                get { return (OrderPropertyRow)this.Rows[index]; }
            }

            public OrderPropertyRow NewOrderPropertyRow()
            {
                return (OrderPropertyRow)this.NewRow();
            }

            /// <summary>
            /// The arguments must follow the key column order, OrderID then Key. For example,
            /// ("A1", "K") finds the row with those two values, or returns null.
            /// </summary>
            public OrderPropertyRow FindByOrderIDKey(string orderID, string key)
            {
                return (OrderPropertyRow)this.Rows.Find(new object[] { orderID, key });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OrderPropertyRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(OrderPropertyRow);
            }
        }

        public partial class OrderPropertyRow : DataRow
        {
            internal OrderPropertyRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string OrderID
            {
                get
                {
                    try { return (string)this["OrderID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderID' in table 'OrderProperty' is DBNull.", e); }
                }
                set { this["OrderID"] = value; }
            }

            public string Key
            {
                get
                {
                    // Key is part of the primary key, so it cannot be DBNull on an added row and
                    // this getter does not throw there.
                    try { return (string)this["Key"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Key' in table 'OrderProperty' is DBNull.", e); }
                }
                set { this["Key"] = value; }
            }

            public string Value
            {
                get
                {
                    // Value is outside the key and may be DBNull, which this getter turns into
                    // StrongTypingException.
                    try { return (string)this["Value"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Value' in table 'OrderProperty' is DBNull.", e); }
                }
                set { this["Value"] = value; }
            }
        }

        [Serializable]
        public partial class BillDataTable : TypedTableBase<BillRow>
        {
            public BillDataTable()
            {
                this.TableName = "Bill";
                this.Columns.Add("OrderID", typeof(string));
                // BillTotalAmount, ShippingCost and CouponAmount are separate decimals with no
                // Expression, so no total is derived from the other two.
                this.Columns.Add("BillTotalAmount", typeof(decimal));
                this.Columns.Add("ShippingCost", typeof(decimal));
                this.Columns.Add("CouponAmount", typeof(decimal));
                this.Columns.Add("PayMethodID", typeof(string));
                // Keyed on OrderID alone, so this table holds at most one bill row per order,
                // compared without case by default.
                this.PrimaryKey = new DataColumn[] { this.Columns["OrderID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public BillRow this[int index]
            {
                get { return (BillRow)this.Rows[index]; }
            }

            public BillRow NewBillRow()
            {
                return (BillRow)this.NewRow();
            }

            public BillRow FindByOrderID(string orderID)
            {
                // Returns null when the order has no bill row.
                return (BillRow)this.Rows.Find(new object[] { orderID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new BillRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(BillRow);
            }
        }

        public partial class BillRow : DataRow
        {
            internal BillRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string OrderID
            {
                get
                {
                    try { return (string)this["OrderID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderID' in table 'Bill' is DBNull.", e); }
                }
                set { this["OrderID"] = value; }
            }

            public decimal BillTotalAmount
            {
                get
                {
                    // The column type means only a decimal or DBNull reaches this cast.
                    try { return (decimal)this["BillTotalAmount"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'BillTotalAmount' in table 'Bill' is DBNull.", e); }
                }
                set { this["BillTotalAmount"] = value; }
            }

            public decimal ShippingCost
            {
                get
                {
                    try { return (decimal)this["ShippingCost"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ShippingCost' in table 'Bill' is DBNull.", e); }
                }
                set { this["ShippingCost"] = value; }
            }

            public decimal CouponAmount
            {
                get
                {
                    try { return (decimal)this["CouponAmount"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CouponAmount' in table 'Bill' is DBNull.", e); }
                }
                set { this["CouponAmount"] = value; }
            }

            public string PayMethodID
            {
                get
                {
                    // PayMethodID is a plain string here. No relation links it to the PayMethod
                    // table, whose key also needs a MarketID.
                    try { return (string)this["PayMethodID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PayMethodID' in table 'Bill' is DBNull.", e); }
                }
                set { this["PayMethodID"] = value; }
            }
        }

        [Serializable]
        public partial class ProcessLogDataTable : TypedTableBase<ProcessLogRow>
        {
            public ProcessLogDataTable()
            {
                this.TableName = "ProcessLog";
                // LogGUID is the key and OrderID is not unique, so one order can have any number
                // of log rows.
                this.Columns.Add("LogGUID", typeof(Guid));
                this.Columns.Add("OrderID", typeof(string));
                this.Columns.Add("BrandID", typeof(string));
                this.Columns.Add("MarketID", typeof(string));
                this.Columns.Add("Remark", typeof(string));
                this.Columns.Add("UserID", typeof(string));
                this.Columns.Add("Flag", typeof(string));
                // LogType is an int read by unboxing, so a DBNull throws just as in the other
                // columns.
                this.Columns.Add("LogType", typeof(int));
                this.Columns.Add("CreateDateTime", typeof(DateTime));
                this.PrimaryKey = new DataColumn[] { this.Columns["LogGUID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public ProcessLogRow this[int index]
            {
                get { return (ProcessLogRow)this.Rows[index]; }
            }

            public ProcessLogRow NewProcessLogRow()
            {
                return (ProcessLogRow)this.NewRow();
            }

            public ProcessLogRow FindByLogGUID(Guid logGUID)
            {
                // Finds by LogGUID only. Listing an order's log uses the adapter's FillByOrderID
                // instead.
                return (ProcessLogRow)this.Rows.Find(new object[] { logGUID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ProcessLogRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ProcessLogRow);
            }
        }

        public partial class ProcessLogRow : DataRow
        {
            internal ProcessLogRow(DataRowBuilder rb) : base(rb)
            {
            }

            public Guid LogGUID
            {
                get
                {
                    try { return (Guid)this["LogGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'LogGUID' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["LogGUID"] = value; }
            }

            public string OrderID
            {
                get
                {
                    try { return (string)this["OrderID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OrderID' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["OrderID"] = value; }
            }

            public string BrandID
            {
                get
                {
                    try { return (string)this["BrandID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'BrandID' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["BrandID"] = value; }
            }

            public string MarketID
            {
                get
                {
                    try { return (string)this["MarketID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MarketID' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["MarketID"] = value; }
            }

            public string Remark
            {
                get
                {
                    try { return (string)this["Remark"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Remark' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["Remark"] = value; }
            }

            public bool IsRemarkNull()
            {
                // This is the only IsNull helper in the file. Remark is read only when this
                // returns false, because the Remark getter throws on DBNull.
                return this.IsNull("Remark");
            }

            public string UserID
            {
                get
                {
                    try { return (string)this["UserID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'UserID' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["UserID"] = value; }
            }

            public string Flag
            {
                get
                {
                    try { return (string)this["Flag"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Flag' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["Flag"] = value; }
            }

            public int LogType
            {
                get
                {
                    try { return (int)this["LogType"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'LogType' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["LogType"] = value; }
            }

            public DateTime CreateDateTime
            {
                get
                {
                    // This is the column whose database name, olcdat, orders the rows loaded by
                    // ProcessLogTableAdapter.FillByOrderID.
                    try { return (DateTime)this["CreateDateTime"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CreateDateTime' in table 'ProcessLog' is DBNull.", e); }
                }
                set { this["CreateDateTime"] = value; }
            }
        }

        [Serializable]
        public partial class PayMethodDataTable : TypedTableBase<PayMethodRow>
        {
            public PayMethodDataTable()
            {
                this.TableName = "PayMethod";
                this.Columns.Add("MarketID", typeof(string));
                this.Columns.Add("PayMethodID", typeof(string));
                this.Columns.Add("Name", typeof(string));
                this.Columns.Add("Sequence", typeof(int));
                // The composite key lets one PayMethodID appear once per market. For example,
                // ("M1", "P") and ("M2", "P") can coexist, but a second ("M1", "P") throws
                // ConstraintException.
                this.PrimaryKey = new DataColumn[] { this.Columns["MarketID"], this.Columns["PayMethodID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public PayMethodRow this[int index]
            {
                get { return (PayMethodRow)this.Rows[index]; }
            }

            public PayMethodRow NewPayMethodRow()
            {
                return (PayMethodRow)this.NewRow();
            }

            public PayMethodRow FindByMarketIDPayMethodID(string marketID, string payMethodID)
            {
                // The arguments follow key order, marketID first. The method returns null when the
                // pair is absent.
                return (PayMethodRow)this.Rows.Find(new object[] { marketID, payMethodID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PayMethodRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(PayMethodRow);
            }
        }

        public partial class PayMethodRow : DataRow
        {
            internal PayMethodRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string MarketID
            {
                get
                {
                    try { return (string)this["MarketID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MarketID' in table 'PayMethod' is DBNull.", e); }
                }
                set { this["MarketID"] = value; }
            }

            public string PayMethodID
            {
                get
                {
                    try { return (string)this["PayMethodID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PayMethodID' in table 'PayMethod' is DBNull.", e); }
                }
                set { this["PayMethodID"] = value; }
            }

            public string Name
            {
                get
                {
                    try { return (string)this["Name"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Name' in table 'PayMethod' is DBNull.", e); }
                }
                set { this["Name"] = value; }
            }

            public int Sequence
            {
                get
                {
                    // Sequence is an int; FillByMarketID orders rows by its database column,
                    // pmseqn.
                    try { return (int)this["Sequence"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Sequence' in table 'PayMethod' is DBNull.", e); }
                }
                set { this["Sequence"] = value; }
            }
        }
    }
}

namespace Tiger.EShop.Entity.OrderDSTableAdapters
{
    /// <summary>
    /// Reads and writes the OrderHeader rows in the ERP table esordh.
    /// </summary>
    public partial class OrderHeaderTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            // The where fragments in this adapter use esordh's own column names.
            get { return "esordh"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // There are fifteen pairs, one per DataTable column in the same order, as DataSet
                // name then database name. For example, "OrderID" maps to "ohtxnt", which is the
                // name FillByOrderID filters on.
                return new string[] {
                    "OrderID", "ohtxnt",
                    "Status", "ohstat",
                    "BrandID", "ohfrom",
                    "MarketID", "ohmakt",
                    "OrderGUID", "ohguid",
                    "UserEMail", "ohcust",
                    "GiftMessage", "ohdmsg",
                    "CreateDateTime", "ohcdat",
                    "OrderDateTime", "ohodat",
                    "PaymentDateTime", "ohpdat",
                    "FinishDateTime", "ohtdat",
                    "GoodsReceiverGUID", "ohrgid",
                    "BillReceiverGUID", "ohbgid",
                    "ExpressNo", "ohtinv",
                    "OrderCameForm", "ohiden",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // The key names the DataSet column, not the database one, and matches the DataTable's
            // primary key.
            get { return new string[] { "OrderID" }; }
        }

        public OrderDS.OrderHeaderDataTable GetDataByOrderID(string orderID)
        {
            // The table is standalone, not part of any OrderDS. The int from FillByOrderID is
            // discarded.
            OrderDS.OrderHeaderDataTable dt = new OrderDS.OrderHeaderDataTable();
            FillByOrderID(dt, orderID);
            return dt;
        }

        public int FillByOrderID(OrderDS.OrderHeaderDataTable dataTable, string orderID)
        {
            // The fragment uses the database name ohtxnt, and the parameter name "@orderID" must
            // match the one inside it.
            return FillWhere(dataTable, "ohtxnt = @orderID", new SqlParameter("@orderID", orderID));
        }
    }

    /// <summary>
    /// Reads and writes the OrderDetail rows in the ERP table esordd.
    /// </summary>
    public partial class OrderDetailTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordd"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // There are eighteen pairs; "Sequence" maps to "odline", the column the fill below
                // orders by.
                return new string[] {
                    "OrderID", "odtxnt",
                    "Sequence", "odline",
                    "Brand", "odbran",
                    "Market", "odmakt",
                    "ProductID", "odskun",
                    "Qty", "odquty",
                    "OriginPrice", "odopri",
                    "PackagePrice", "odppri",
                    "NewPrice", "odnpri",
                    "FinialPrice", "odfpri",
                    "SubTotalAmount", "odamnt",
                    "ShipID", "odship",
                    "PromotionID", "odprom",
                    "MemberDiscountEnable", "odmdis",
                    "Type", "odgtyp",
                    "UnitPoint", "odupnt",
                    "SubTotalPoint", "odspnt",
                    "SaleOrReturn", "odtype",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // This is the only adapter here whose key columns have no matching PrimaryKey on the
            // DataTable.
            get { return new string[] { "OrderID", "Sequence" }; }
        }

        public OrderDS.OrderDetailDataTable GetDataByOrderID(string orderID)
        {
            // The new table has no primary key, so it keeps every line returned, even with a
            // repeated Sequence.
            OrderDS.OrderDetailDataTable dt = new OrderDS.OrderDetailDataTable();
            FillByOrderID(dt, orderID);
            return dt;
        }

        public int FillByOrderID(OrderDS.OrderDetailDataTable dataTable, string orderID)
        {
            // The fragment ends with "order by odline", so lines are requested in Sequence order.
            return FillWhere(dataTable, "odtxnt = @orderID order by odline", new SqlParameter("@orderID", orderID));
        }
    }

    /// <summary>
    /// Reads and writes the OrderProperty rows in the ERP table esordi.
    /// </summary>
    public partial class OrderPropertyTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordi"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Three pairs: "Key" maps to oiprop and "Value" maps to oivalu.
                return new string[] {
                    "OrderID", "oitxnt",
                    "Key", "oiprop",
                    "Value", "oivalu",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // Matches the DataTable's composite key of OrderID and Key.
            get { return new string[] { "OrderID", "Key" }; }
        }

        public OrderDS.OrderPropertyDataTable GetDataByOrderID(string orderID)
        {
            OrderDS.OrderPropertyDataTable dt = new OrderDS.OrderPropertyDataTable();
            FillByOrderID(dt, orderID);
            return dt;
        }

        public int FillByOrderID(OrderDS.OrderPropertyDataTable dataTable, string orderID)
        {
            // No order by is given, so the order of properties is not set by this fragment.
            return FillWhere(dataTable, "oitxnt = @orderID", new SqlParameter("@orderID", orderID));
        }
    }

    /// <summary>
    /// Reads and writes the Bill rows in the ERP table esordp.
    /// </summary>
    public partial class BillTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordp"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Five pairs. "OrderID" maps to optxnt, the column filtered on below.
                return new string[] {
                    "OrderID", "optxnt",
                    "BillTotalAmount", "opamnt",
                    "ShippingCost", "opship",
                    "CouponAmount", "opcoup",
                    "PayMethodID", "oppaym",
                };
            }
        }

        protected override string[] KeyColumns
        {
            get { return new string[] { "OrderID" }; }
        }

        public OrderDS.BillDataTable GetDataByOrderID(string orderID)
        {
            // The new table has OrderID as its key, so it can hold at most one bill row for the
            // order.
            OrderDS.BillDataTable dt = new OrderDS.BillDataTable();
            FillByOrderID(dt, orderID);
            return dt;
        }

        public int FillByOrderID(OrderDS.BillDataTable dataTable, string orderID)
        {
            // Filters on optxnt, the database column ColumnMap pairs with OrderID.
            return FillWhere(dataTable, "optxnt = @orderID", new SqlParameter("@orderID", orderID));
        }
    }

    /// <summary>
    /// Reads and writes the ProcessLog rows in the ERP table esordl.
    /// </summary>
    public partial class ProcessLogTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordl"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Nine pairs. The key LogGUID maps to olguid, and "OrderID" maps to oltxnt, the
                // filter column below.
                return new string[] {
                    "LogGUID", "olguid",
                    "OrderID", "oltxnt",
                    "BrandID", "olbran",
                    "MarketID", "olmakt",
                    "Remark", "olrmrk",
                    "UserID", "oluser",
                    "Flag", "olflag",
                    "LogType", "oltype",
                    "CreateDateTime", "olcdat",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // The key is the log's own Guid, not the order, matching ProcessLogDataTable.
            get { return new string[] { "LogGUID" }; }
        }

        public OrderDS.ProcessLogDataTable GetDataByOrderID(string orderID)
        {
            OrderDS.ProcessLogDataTable dt = new OrderDS.ProcessLogDataTable();
            FillByOrderID(dt, orderID);
            return dt;
        }

        public int FillByOrderID(OrderDS.ProcessLogDataTable dataTable, string orderID)
        {
            // "order by olcdat" sorts by the column paired with CreateDateTime, ascending by
            // default, so the oldest entry comes first.
            return FillWhere(dataTable, "oltxnt = @orderID order by olcdat", new SqlParameter("@orderID", orderID));
        }
    }

    /// <summary>
    /// Reads and writes the PayMethod rows in the ERP table espaym.
    /// </summary>
    public partial class PayMethodTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "espaym"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Four pairs; "Sequence" maps to pmseqn, used for ordering below.
                return new string[] {
                    "MarketID", "pmmakt",
                    "PayMethodID", "pmpaym",
                    "Name", "pmname",
                    "Sequence", "pmseqn",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // Matches the DataTable's composite key of MarketID and PayMethodID.
            get { return new string[] { "MarketID", "PayMethodID" }; }
        }

        /// <summary>
        /// Unlike the other adapters, this one selects by market rather than by order.
        /// </summary>
        public OrderDS.PayMethodDataTable GetDataByMarketID(string marketID)
        {
            OrderDS.PayMethodDataTable dt = new OrderDS.PayMethodDataTable();
            FillByMarketID(dt, marketID);
            return dt;
        }

        public int FillByMarketID(OrderDS.PayMethodDataTable dataTable, string marketID)
        {
            // Rows come back sorted by pmseqn, the column paired with Sequence, ascending.
            return FillWhere(dataTable, "pmmakt = @marketID order by pmseqn", new SqlParameter("@marketID", marketID));
        }
    }

}
