/*
 * Holds ERP product data in memory as a typed DataSet of five keyed tables, and maps each table to
 * a database table through an adapter. ProductDS builds all five tables in its constructor and
 * exposes them as properties. Each table defines its columns and primary key, creates its own
 * typed row class through the row-builder overrides, and offers a Find method on that key. Each
 * row class reads columns by name and turns the InvalidCastException raised by a DBNull value into
 * a StrongTypingException. Each adapter gives EShopTableAdapter a table name, a flat list of
 * column name pairs and its key columns, and adds query methods that pass a parameterised where
 * clause to FillWhere.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// Typed DataSet of ERP products (the maker's Tiger.EShop.Entity), written from its callers: skus (esskun), the colours (escolr) and sizes (essize) of a style, split products (essplt) and style attributes (esstat).
    /// </summary>
    [Serializable]
    public partial class ProductDS : DataSet
    {
        /// <summary>
        /// These fields hold the same instances that the constructor adds to Tables, so a table
        /// reached through a property and the same table reached through Tables["Skun"] are one
        /// object.
        /// </summary>
        private SkunDataTable tableSkun;
        private ColorsInEshopDataTable tableColorsInEshop;
        private SizesInEshopDataTable tableSizesInEshop;
        private SplitedProductDataTable tableSplitedProduct;
        private StyleAttributeDataTable tableStyleAttribute;

        /// <summary>
        /// Creates each typed table and adds it to Tables, so every table's DataSet is this
        /// instance. The five tables have no relations between them, so rows in one table do not
        /// constrain rows in another.
        /// </summary>
        public ProductDS()
        {
            this.DataSetName = "ProductDS";
            this.tableSkun = new SkunDataTable();
            this.Tables.Add(this.tableSkun);
            this.tableColorsInEshop = new ColorsInEshopDataTable();
            this.Tables.Add(this.tableColorsInEshop);
            this.tableSizesInEshop = new SizesInEshopDataTable();
            this.Tables.Add(this.tableSizesInEshop);
            this.tableSplitedProduct = new SplitedProductDataTable();
            this.Tables.Add(this.tableSplitedProduct);
            this.tableStyleAttribute = new StyleAttributeDataTable();
            this.Tables.Add(this.tableStyleAttribute);
        }

        /// <summary>
        /// Returns the table created in the constructor. The property has no setter, so the
        /// instance stays the same for the DataSet's lifetime.
        /// </summary>
        public SkunDataTable Skun
        {
            get { return this.tableSkun; }
        }

        public ColorsInEshopDataTable ColorsInEshop
        {
            get { return this.tableColorsInEshop; }
        }

        public SizesInEshopDataTable SizesInEshop
        {
            get { return this.tableSizesInEshop; }
        }

        public SplitedProductDataTable SplitedProduct
        {
            get { return this.tableSplitedProduct; }
        }

        public StyleAttributeDataTable StyleAttribute
        {
            get { return this.tableStyleAttribute; }
        }

        [Serializable]
        public partial class SkunDataTable : TypedTableBase<SkunRow>
        {
            /// <summary>
            /// Adds five string columns and makes Skun alone the primary key. Two rows with the
            /// same Skun cannot both sit in this table, and a row added with a key that is already
            /// present raises a ConstraintException.
            /// </summary>
            public SkunDataTable()
            {
                this.TableName = "Skun";
                this.Columns.Add("Skun", typeof(string));
                this.Columns.Add("StyleID", typeof(string));
                this.Columns.Add("ColorID", typeof(string));
                this.Columns.Add("SizeID", typeof(string));
                this.Columns.Add("Status", typeof(string));
                // Setting PrimaryKey also makes the Skun column unique and non-null, and it is
                // what Rows.Find in FindBySkun searches on.
                this.PrimaryKey = new DataColumn[] { this.Columns["Skun"] };
            }

            /// <summary>
            /// Counts every row in Rows, including rows marked Deleted that are still waiting to be
            /// accepted.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// The cast always succeeds, because NewRowFromBuilder makes every row of this table a
            /// SkunRow. An index outside 0 to Count - 1 throws from Rows.
            /// </summary>
            public SkunRow this[int index]
            {
                get { return (SkunRow)this.Rows[index]; }
            }

            /// <summary>
            /// Returns a detached row that already has the table's columns. The row counts toward
            /// Count and can be found only after the caller adds it with Rows.Add.
            /// </summary>
            public SkunRow NewSkunRow()
            {
                return (SkunRow)this.NewRow();
            }

            /// <summary>
            /// Looks up the row whose primary key equals skun and returns null when there is none.
            /// The single-element array matches the one-column key.
            /// </summary>
            public SkunRow FindBySkun(string skun)
            {
                return (SkunRow)this.Rows.Find(new object[] { skun });
            }

            /// <summary>
            /// DataTable calls this whenever it builds a row, whether through NewRow or while
            /// loading data, so every row it holds is a SkunRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SkunRow(builder);
            }

            /// <summary>
            /// Reports the typed row class to DataTable, which needs it to create and handle arrays
            /// of rows.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(SkunRow);
            }
        }

        public partial class SkunRow : DataRow
        {
            /// <summary>
            /// Internal because only the table's NewRowFromBuilder creates rows. Code outside the
            /// assembly gets rows through NewSkunRow.
            /// </summary>
            internal SkunRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string Skun
            {
                get
                {
                    // When the column holds DBNull, the string cast throws InvalidCastException,
                    // which is rethrown as StrongTypingException with the column named. Callers
                    // should check for DBNull (for example with IsNull("Skun")) before reading a
                    // column that may be empty.
                    try { return (string)this["Skun"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Skun' in table 'Skun' is DBNull.", e); }
                }
                set { this["Skun"] = value; }
            }

            public string StyleID
            {
                get
                {
                    try { return (string)this["StyleID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'StyleID' in table 'Skun' is DBNull.", e); }
                }
                set { this["StyleID"] = value; }
            }

            public string ColorID
            {
                get
                {
                    try { return (string)this["ColorID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ColorID' in table 'Skun' is DBNull.", e); }
                }
                set { this["ColorID"] = value; }
            }

            public string SizeID
            {
                get
                {
                    try { return (string)this["SizeID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SizeID' in table 'Skun' is DBNull.", e); }
                }
                set { this["SizeID"] = value; }
            }

            /// <summary>
            /// Status is an ordinary column that is not part of the key, so it may be DBNull.
            /// Reading it then throws StrongTypingException as the getter below shows.
            /// </summary>
            public string Status
            {
                get
                {
                    try { return (string)this["Status"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Status' in table 'Skun' is DBNull.", e); }
                }
                set { this["Status"] = value; }
            }
        }

        [Serializable]
        public partial class ColorsInEshopDataTable : TypedTableBase<ColorsInEshopRow>
        {
            /// <summary>
            /// The key is MarketID, StyleID and ColorID together, so the same colour of a style can
            /// appear once per market.
            /// </summary>
            public ColorsInEshopDataTable()
            {
                this.TableName = "ColorsInEshop";
                this.Columns.Add("MarketID", typeof(string));
                this.Columns.Add("StyleID", typeof(string));
                this.Columns.Add("ColorID", typeof(string));
                this.Columns.Add("ColorName", typeof(string));
                // Sequence is typed int, so a value stored here is converted to Int32 when it is
                // set. Any later read then sees an int, unless the value is DBNull.
                this.Columns.Add("Sequence", typeof(int));
                // The order of the key columns here sets the order in which
                // FindByMarketIDStyleIDColorID must pass its values.
                this.PrimaryKey = new DataColumn[] { this.Columns["MarketID"], this.Columns["StyleID"], this.Columns["ColorID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public ColorsInEshopRow this[int index]
            {
                get { return (ColorsInEshopRow)this.Rows[index]; }
            }

            public ColorsInEshopRow NewColorsInEshopRow()
            {
                return (ColorsInEshopRow)this.NewRow();
            }

            /// <summary>
            /// Passes the values in key order. For example, market "M1", style "S1" and colour "C1"
            /// find only the row with exactly those three values and return null otherwise.
            /// </summary>
            public ColorsInEshopRow FindByMarketIDStyleIDColorID(string marketID, string styleID, string colorID)
            {
                return (ColorsInEshopRow)this.Rows.Find(new object[] { marketID, styleID, colorID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ColorsInEshopRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ColorsInEshopRow);
            }
        }

        public partial class ColorsInEshopRow : DataRow
        {
            internal ColorsInEshopRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string MarketID
            {
                get
                {
                    try { return (string)this["MarketID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MarketID' in table 'ColorsInEshop' is DBNull.", e); }
                }
                set { this["MarketID"] = value; }
            }

            public string StyleID
            {
                get
                {
                    try { return (string)this["StyleID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'StyleID' in table 'ColorsInEshop' is DBNull.", e); }
                }
                set { this["StyleID"] = value; }
            }

            public string ColorID
            {
                get
                {
                    try { return (string)this["ColorID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ColorID' in table 'ColorsInEshop' is DBNull.", e); }
                }
                set { this["ColorID"] = value; }
            }

            public string ColorName
            {
                get
                {
                    try { return (string)this["ColorName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ColorName' in table 'ColorsInEshop' is DBNull.", e); }
                }
                set { this["ColorName"] = value; }
            }

            public int Sequence
            {
                get
                {
                    // Unboxes an int, so a DBNull Sequence throws InvalidCastException here, which
                    // is turned into StrongTypingException. A row filled by the colour query
                    // therefore needs a non-null sequence before this property is read.
                    try { return (int)this["Sequence"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Sequence' in table 'ColorsInEshop' is DBNull.", e); }
                }
                set { this["Sequence"] = value; }
            }
        }

        [Serializable]
        public partial class SizesInEshopDataTable : TypedTableBase<SizesInEshopRow>
        {
            /// <summary>
            /// The key is StyleID and SizeID without LanguageID, so this table can hold only one
            /// language's row for each size of a style.
            /// </summary>
            public SizesInEshopDataTable()
            {
                this.TableName = "SizesInEshop";
                this.Columns.Add("StyleID", typeof(string));
                this.Columns.Add("SizeID", typeof(string));
                this.Columns.Add("LanguageID", typeof(string));
                this.Columns.Add("SizeName", typeof(string));
                this.Columns.Add("Sequence", typeof(int));
                // Because LanguageID is not in the key, rows for size "M" of style "S1" in two
                // languages would collide. Adding the second one raises a ConstraintException, so
                // the table should be filled for one language at a time, as
                // FillByStyleIDLanguageID does.
                this.PrimaryKey = new DataColumn[] { this.Columns["StyleID"], this.Columns["SizeID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public SizesInEshopRow this[int index]
            {
                get { return (SizesInEshopRow)this.Rows[index]; }
            }

            public SizesInEshopRow NewSizesInEshopRow()
            {
                return (SizesInEshopRow)this.NewRow();
            }

            /// <summary>
            /// Language is not an argument because the key has none. The row found is whichever
            /// language was loaded for this style and size, or null.
            /// </summary>
            public SizesInEshopRow FindByStyleIDSizeID(string styleID, string sizeID)
            {
                return (SizesInEshopRow)this.Rows.Find(new object[] { styleID, sizeID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SizesInEshopRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(SizesInEshopRow);
            }
        }

        public partial class SizesInEshopRow : DataRow
        {
            internal SizesInEshopRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string StyleID
            {
                get
                {
                    try { return (string)this["StyleID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'StyleID' in table 'SizesInEshop' is DBNull.", e); }
                }
                set { this["StyleID"] = value; }
            }

            public string SizeID
            {
                get
                {
                    try { return (string)this["SizeID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SizeID' in table 'SizesInEshop' is DBNull.", e); }
                }
                set { this["SizeID"] = value; }
            }

            public string LanguageID
            {
                get
                {
                    try { return (string)this["LanguageID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'LanguageID' in table 'SizesInEshop' is DBNull.", e); }
                }
                set { this["LanguageID"] = value; }
            }

            public string SizeName
            {
                get
                {
                    try { return (string)this["SizeName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SizeName' in table 'SizesInEshop' is DBNull.", e); }
                }
                set { this["SizeName"] = value; }
            }

            public int Sequence
            {
                get
                {
                    // Like the colour sequence, this unboxes an int, and a DBNull value surfaces
                    // as StrongTypingException.
                    try { return (int)this["Sequence"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Sequence' in table 'SizesInEshop' is DBNull.", e); }
                }
                set { this["Sequence"] = value; }
            }
        }

        [Serializable]
        public partial class SplitedProductDataTable : TypedTableBase<SplitedProductRow>
        {
            /// <summary>
            /// Links a present sku to the sku it came from and to a split style. Only PresentSku is
            /// the key, so several present skus may name the same OriginalSku or SplitedStyleID.
            /// </summary>
            public SplitedProductDataTable()
            {
                this.TableName = "SplitedProduct";
                this.Columns.Add("SplitedStyleID", typeof(string));
                this.Columns.Add("PresentSku", typeof(string));
                this.Columns.Add("OriginalSku", typeof(string));
                // With PresentSku as the key, each present sku maps to at most one original sku in
                // this table.
                this.PrimaryKey = new DataColumn[] { this.Columns["PresentSku"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public SplitedProductRow this[int index]
            {
                get { return (SplitedProductRow)this.Rows[index]; }
            }

            public SplitedProductRow NewSplitedProductRow()
            {
                return (SplitedProductRow)this.NewRow();
            }

            /// <summary>
            /// Returns the mapping for one present sku, or null when that sku has no row here.
            /// </summary>
            public SplitedProductRow FindByPresentSku(string presentSku)
            {
                return (SplitedProductRow)this.Rows.Find(new object[] { presentSku });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SplitedProductRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(SplitedProductRow);
            }
        }

        public partial class SplitedProductRow : DataRow
        {
            internal SplitedProductRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string SplitedStyleID
            {
                get
                {
                    try { return (string)this["SplitedStyleID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SplitedStyleID' in table 'SplitedProduct' is DBNull.", e); }
                }
                set { this["SplitedStyleID"] = value; }
            }

            public string PresentSku
            {
                get
                {
                    try { return (string)this["PresentSku"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PresentSku' in table 'SplitedProduct' is DBNull.", e); }
                }
                set { this["PresentSku"] = value; }
            }

            public string OriginalSku
            {
                get
                {
                    try { return (string)this["OriginalSku"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OriginalSku' in table 'SplitedProduct' is DBNull.", e); }
                }
                set { this["OriginalSku"] = value; }
            }
        }

        [Serializable]
        public partial class StyleAttributeDataTable : TypedTableBase<StyleAttributeRow>
        {
            /// <summary>
            /// One row of attributes for each pair of market and style. Brand, Gender and Place are
            /// plain strings and not part of the key.
            /// </summary>
            public StyleAttributeDataTable()
            {
                this.TableName = "StyleAttribute";
                this.Columns.Add("MarketID", typeof(string));
                this.Columns.Add("StyleID", typeof(string));
                this.Columns.Add("Brand", typeof(string));
                this.Columns.Add("Gender", typeof(string));
                this.Columns.Add("Place", typeof(string));
                // Key order is MarketID then StyleID. The adapter's query methods take styleID
                // first, so the two orders must not be confused when values are passed on.
                this.PrimaryKey = new DataColumn[] { this.Columns["MarketID"], this.Columns["StyleID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public StyleAttributeRow this[int index]
            {
                get { return (StyleAttributeRow)this.Rows[index]; }
            }

            public StyleAttributeRow NewStyleAttributeRow()
            {
                return (StyleAttributeRow)this.NewRow();
            }

            /// <summary>
            /// Takes marketID first to match the key order. For example,
            /// FindByMarketIDStyleID("M1", "S1") finds the row for style S1 in market M1.
            /// </summary>
            public StyleAttributeRow FindByMarketIDStyleID(string marketID, string styleID)
            {
                return (StyleAttributeRow)this.Rows.Find(new object[] { marketID, styleID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new StyleAttributeRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(StyleAttributeRow);
            }
        }

        public partial class StyleAttributeRow : DataRow
        {
            internal StyleAttributeRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string MarketID
            {
                get
                {
                    try { return (string)this["MarketID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MarketID' in table 'StyleAttribute' is DBNull.", e); }
                }
                set { this["MarketID"] = value; }
            }

            public string StyleID
            {
                get
                {
                    try { return (string)this["StyleID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'StyleID' in table 'StyleAttribute' is DBNull.", e); }
                }
                set { this["StyleID"] = value; }
            }

            public string Brand
            {
                get
                {
                    try { return (string)this["Brand"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Brand' in table 'StyleAttribute' is DBNull.", e); }
                }
                set { this["Brand"] = value; }
            }

            public string Gender
            {
                get
                {
                    try { return (string)this["Gender"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Gender' in table 'StyleAttribute' is DBNull.", e); }
                }
                set { this["Gender"] = value; }
            }

            public string Place
            {
                get
                {
                    try { return (string)this["Place"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Place' in table 'StyleAttribute' is DBNull.", e); }
                }
                set { this["Place"] = value; }
            }
        }
    }
}

namespace Tiger.EShop.Entity.ProductDSTableAdapters
{
    /// <summary>
    /// Reads and writes the Skun rows in the ERP table esskun.
    /// </summary>
    public partial class SkunTableAdapter : EShopTableAdapter
    {
        /// <summary>
        /// The base adapter receives this database table name, and DbTable pairs it with ColumnMap
        /// below.
        /// </summary>
        protected override string DbTable
        {
            get { return "esskun"; }
        }

        /// <summary>
        /// A flat array of pairs. Each even slot holds a DataTable column name and the next slot
        /// holds its database column, so slot 0 "Skun" goes with slot 1 "skskun". The array must
        /// keep an even length and the pair order.
        /// </summary>
        protected override string[] ColumnMap
        {
            get
            {
                return new string[] {
                    "Skun", "skskun",
                    "StyleID", "skstyl",
                    "ColorID", "skcolr",
                    "SizeID", "sksize",
                    "Status", "skstat",
                };
            }
        }

        /// <summary>
        /// Names here are DataTable column names from ColumnMap's even slots, not database names.
        /// They match the Skun table's primary key.
        /// </summary>
        protected override string[] KeyColumns
        {
            get { return new string[] { "Skun" }; }
        }

        /// <summary>
        /// Fills a new SkunDataTable that belongs to no ProductDS and drops the int that FillBySkun
        /// returns. If nothing matches, the table comes back empty rather than null.
        /// </summary>
        public ProductDS.SkunDataTable GetDataBySkun(string skun)
        {
            ProductDS.SkunDataTable dt = new ProductDS.SkunDataTable();
            FillBySkun(dt, skun);
            return dt;
        }

        public int FillBySkun(ProductDS.SkunDataTable dataTable, string skun)
        {
            // The where text uses the database column skskun, not the DataTable name Skun. The
            // value goes in as the named parameter @skun rather than being spliced into the SQL
            // text.
            return FillWhere(dataTable, "skskun = @skun", new SqlParameter("@skun", skun));
        }
    }

    /// <summary>
    /// Reads and writes the ColorsInEshop rows in the ERP table escolr.
    /// </summary>
    public partial class ColorsInEshopTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "escolr"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // The five pairs map MarketID, StyleID, ColorID, ColorName and Sequence to their
                // database columns. The three key names below must appear among the even slots.
                return new string[] {
                    "MarketID", "clmakt",
                    "StyleID", "clstyl",
                    "ColorID", "clcolr",
                    "ColorName", "clname",
                    "Sequence", "clseqn",
                };
            }
        }

        protected override string[] KeyColumns
        {
            get { return new string[] { "MarketID", "StyleID", "ColorID" }; }
        }

        /// <summary>
        /// Takes styleID before marketID, which is the reverse of the table's key order. The result
        /// is a new standalone table that is empty when the style has no colours in that market.
        /// </summary>
        public ProductDS.ColorsInEshopDataTable GetDataByStyleIDMarketID(string styleID, string marketID)
        {
            ProductDS.ColorsInEshopDataTable dt = new ProductDS.ColorsInEshopDataTable();
            FillByStyleIDMarketID(dt, styleID, marketID);
            return dt;
        }

        public int FillByStyleIDMarketID(ProductDS.ColorsInEshopDataTable dataTable, string styleID, string marketID)
        {
            // The where text ends with order by clseqn, so rows are read in sequence order. Both
            // filter values are bound as named parameters on the database column names.
            return FillWhere(dataTable, "clstyl = @styleID and clmakt = @marketID order by clseqn", new SqlParameter("@styleID", styleID), new SqlParameter("@marketID", marketID));
        }
    }

    /// <summary>
    /// Reads and writes the SizesInEshop rows in the ERP table essize.
    /// </summary>
    public partial class SizesInEshopTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "essize"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Maps the size columns, including LanguageID to szlang, which is not a key column
                // but is what the query below filters on.
                return new string[] {
                    "StyleID", "szstyl",
                    "SizeID", "szsize",
                    "LanguageID", "szlang",
                    "SizeName", "szname",
                    "Sequence", "szseqn",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // The key holds only style and size, matching the table's PrimaryKey. Language is left
            // out here too.
            get { return new string[] { "StyleID", "SizeID" }; }
        }

        /// <summary>
        /// Returns a new table with one language's sizes for a style, ordered by sequence.
        /// Filtering on one language keeps the StyleID and SizeID key unique within the result.
        /// </summary>
        public ProductDS.SizesInEshopDataTable GetDataByStyleIDLanguageID(string styleID, string languageID)
        {
            ProductDS.SizesInEshopDataTable dt = new ProductDS.SizesInEshopDataTable();
            FillByStyleIDLanguageID(dt, styleID, languageID);
            return dt;
        }

        public int FillByStyleIDLanguageID(ProductDS.SizesInEshopDataTable dataTable, string styleID, string languageID)
        {
            // Filtering on szlang as well as szstyl is what stops two language rows for the same
            // size from landing in one table and breaking its key.
            return FillWhere(dataTable, "szstyl = @styleID and szlang = @languageID order by szseqn", new SqlParameter("@styleID", styleID), new SqlParameter("@languageID", languageID));
        }
    }

    /// <summary>
    /// Reads and writes the SplitedProduct rows in the ERP table essplt.
    /// </summary>
    public partial class SplitedProductTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "essplt"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // Three pairs, of which PresentSku maps to spskun and is the key.
                return new string[] {
                    "SplitedStyleID", "spstyl",
                    "PresentSku", "spskun",
                    "OriginalSku", "sporig",
                };
            }
        }

        protected override string[] KeyColumns
        {
            get { return new string[] { "PresentSku" }; }
        }

        /// <summary>
        /// Returns every mapping row of one split style in a new table. There can be many rows
        /// because SplitedStyleID is not the key.
        /// </summary>
        public ProductDS.SplitedProductDataTable GetDataBySplitedStyleID(string splitedStyleID)
        {
            ProductDS.SplitedProductDataTable dt = new ProductDS.SplitedProductDataTable();
            FillBySplitedStyleID(dt, splitedStyleID);
            return dt;
        }

        public int FillBySplitedStyleID(ProductDS.SplitedProductDataTable dataTable, string splitedStyleID)
        {
            // Filters on spstyl only and gives no order by, so the order of the rows is whatever
            // the database returns.
            return FillWhere(dataTable, "spstyl = @splitedStyleID", new SqlParameter("@splitedStyleID", splitedStyleID));
        }
    }

    /// <summary>
    /// Reads and writes the StyleAttribute rows in the ERP table esstat.
    /// </summary>
    public partial class StyleAttributeTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "esstat"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                return new string[] {
                    "MarketID", "samakt",
                    "StyleID", "sastyl",
                    "Brand", "sabran",
                    "Gender", "sagend",
                    "Place", "saplac",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // MarketID and StyleID, in the same order as the StyleAttribute table's primary key.
            get { return new string[] { "MarketID", "StyleID" }; }
        }

        /// <summary>
        /// With one market and one style as the filter, the key allows at most one row, so the
        /// result holds zero or one row.
        /// </summary>
        public ProductDS.StyleAttributeDataTable GetDataByStyleIDMarketID(string styleID, string marketID)
        {
            ProductDS.StyleAttributeDataTable dt = new ProductDS.StyleAttributeDataTable();
            FillByStyleIDMarketID(dt, styleID, marketID);
            return dt;
        }

        public int FillByStyleIDMarketID(ProductDS.StyleAttributeDataTable dataTable, string styleID, string marketID)
        {
            // Binds @styleID and @marketID against sastyl and samakt. The where text has no order
            // by because at most one row can match.
            return FillWhere(dataTable, "sastyl = @styleID and samakt = @marketID", new SqlParameter("@styleID", styleID), new SqlParameter("@marketID", marketID));
        }
    }

}
