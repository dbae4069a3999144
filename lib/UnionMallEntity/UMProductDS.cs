/*
 * Defines a typed DataSet of three tables, for categories, properties and property options, each
 * built in code with named, typed columns. The constructor creates the tables and adds them to
 * Tables, and the three properties return those same instances, so rows added through a property
 * belong to the set. Each table overrides NewRowFromBuilder so that NewRow yields its own row
 * class, and each row keeps a reference to its table to reach the column objects. Row getters cast
 * the stored value and turn DBNull into StrongTypingException, so when a field may be empty,
 * callers test the matching Is...Null method before reading it.
 */
using System;
using System.Data;

namespace UnionMallEntity
{
    /// <summary>
    /// Typed DataSet of the malls' categories and properties (the maker's UnionMallEntity), written
    /// from its callers: UMCategory, UMProperty and UMPropertyOption rows as UMCategoryBLL and
    /// UMPropertyBLL fill them and the handlers read them.
    /// </summary>
    [Serializable]
    public partial class UMProductDS : DataSet
    {
        /// <summary>
        /// Set once in the constructor and never replaced. The UMCategory property and
        /// Tables["UMCategory"] both reach this same object.
        /// </summary>
        private UMCategoryDataTable tableUMCategory;
        /// <summary>
        /// The same single instance is also returned by the UMProperty property.
        /// </summary>
        private UMPropertyDataTable tableUMProperty;
        /// <summary>
        /// This is the third table added, and it is returned by UMPropertyOption.
        /// </summary>
        private UMPropertyOptionDataTable tableUMPropertyOption;

        /// <summary>
        /// Each new set starts with three empty tables. Tables.Add throws if two tables share a
        /// TableName, so the three names set in the table constructors must stay distinct.
        /// </summary>
        public UMProductDS()
        {
            // A DataSet uses this name as the root element name when it is written as XML.
            this.DataSetName = "UMProductDS";
            this.tableUMCategory = new UMCategoryDataTable();
            this.Tables.Add(this.tableUMCategory);
            this.tableUMProperty = new UMPropertyDataTable();
            this.Tables.Add(this.tableUMProperty);
            this.tableUMPropertyOption = new UMPropertyOptionDataTable();
            this.Tables.Add(this.tableUMPropertyOption);
        }

        /// <summary>
        /// No setter is offered, so callers can fill or clear this table but cannot swap it for
        /// another instance.
        /// </summary>
        public UMCategoryDataTable UMCategory
        {
            get { return this.tableUMCategory; }
        }

        public UMPropertyDataTable UMProperty
        {
            get { return this.tableUMProperty; }
        }

        public UMPropertyOptionDataTable UMPropertyOption
        {
            get { return this.tableUMPropertyOption; }
        }

        /// <summary>
        /// One category of a site's tree (type 0 the mall's, 1 the shop's own).
        /// </summary>
        [Serializable]
        public partial class UMCategoryDataTable : TypedTableBase<UMCategoryRow>
        {
            /// <summary>
            /// Fill in the table adapter copies values by these column names, so renaming a column
            /// here breaks that copy unless the query alias changes as well. No column gets a
            /// default value or a non-null rule, so every field of a new row starts as DBNull.
            /// </summary>
            public UMCategoryDataTable()
            {
                this.TableName = "UMCategory";
                this.Columns.Add("Site", typeof(string));
                this.Columns.Add("CategoryID", typeof(string));
                this.Columns.Add("CategoryName", typeof(string));
                this.Columns.Add("CategoryType", typeof(int));
                this.Columns.Add("IsParent", typeof(string));
                this.Columns.Add("ParentID", typeof(string));
                this.Columns.Add("EshopCategoryID", typeof(string));
                this.Columns.Add("IsRoot", typeof(string));
                // The lower-case name is kept exactly as the query alias spells it. Column lookups
                // by name ignore case only when there is no exact match.
                this.Columns.Add("ucvisb", typeof(string));
            }

            /// <summary>
            /// Matches Rows.Count, so it includes rows marked deleted and not yet accepted. Reading
            /// a field from such a row throws DeletedRowInaccessibleException.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Casts the row at the given position. An index outside 0 to Count - 1 throws from the
            /// row collection.
            /// </summary>
            public UMCategoryRow this[int index]
            {
                get { return (UMCategoryRow)this.Rows[index]; }
            }

            /// <summary>
            /// Looks the column up by name on each call. If the column has been removed this
            /// returns null, and the row accessors that pass it on then fail.
            /// </summary>
            public DataColumn SiteColumn
            {
                get { return this.Columns["Site"]; }
            }

            public DataColumn CategoryIDColumn
            {
                get { return this.Columns["CategoryID"]; }
            }

            public DataColumn CategoryNameColumn
            {
                get { return this.Columns["CategoryName"]; }
            }

            public DataColumn CategoryTypeColumn
            {
                get { return this.Columns["CategoryType"]; }
            }

            public DataColumn IsParentColumn
            {
                get { return this.Columns["IsParent"]; }
            }

            public DataColumn ParentIDColumn
            {
                get { return this.Columns["ParentID"]; }
            }

            public DataColumn EshopCategoryIDColumn
            {
                get { return this.Columns["EshopCategoryID"]; }
            }

            public DataColumn IsRootColumn
            {
                get { return this.Columns["IsRoot"]; }
            }

            public DataColumn ucvisbColumn
            {
                get { return this.Columns["ucvisb"]; }
            }

            /// <summary>
            /// NewRow builds its row through NewRowFromBuilder below, so this cast succeeds. The
            /// row stays detached, outside Count and the indexer, until AddUMCategoryRow is called.
            /// </summary>
            public UMCategoryRow NewUMCategoryRow()
            {
                return (UMCategoryRow)this.NewRow();
            }

            /// <summary>
            /// Adds the row in the Added state. Adding a row that is already in this table or
            /// belongs to another table throws from the row collection.
            /// </summary>
            public void AddUMCategoryRow(UMCategoryRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// DataTable calls this whenever it creates a row, so the rows it builds are
            /// UMCategoryRow instances that the typed indexer can cast.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new UMCategoryRow(builder);
            }

            /// <summary>
            /// DataTable uses this type when it makes arrays of its rows, so row arrays it returns,
            /// such as from Select, can be cast to UMCategoryRow[].
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(UMCategoryRow);
            }
        }

        public partial class UMCategoryRow : DataRow
        {
            /// <summary>
            /// Every typed getter, setter and null check reads its column object through this
            /// field.
            /// </summary>
            private UMCategoryDataTable tableUMCategory;

            /// <summary>
            /// The builder comes from UMCategoryDataTable.NewRowFromBuilder, so Table is that type
            /// when the cast runs.
            /// </summary>
            internal UMCategoryRow(DataRowBuilder rb) : base(rb)
            {
                this.tableUMCategory = (UMCategoryDataTable)this.Table;
            }

            public string Site
            {
                get
                {
                    // A DBNull value cannot be cast to string, so the cast throws
                    // InvalidCastException. That exception is rethrown as StrongTypingException
                    // naming the column, with the original as inner exception.
                    try { return (string)this[this.tableUMCategory.SiteColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Site' in table 'UMCategory' is DBNull.", e); }
                }
                // Setting a field on a row that is in a table marks it Modified, or leaves it
                // Added if its changes were never accepted.
                set { this[this.tableUMCategory.SiteColumn] = value; }
            }

            public string CategoryID
            {
                get
                {
                    // For a row from GetData this holds the query's categoryid, unless that
                    // database field was null and Fill left it as DBNull.
                    try { return (string)this[this.tableUMCategory.CategoryIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CategoryID' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.CategoryIDColumn] = value; }
            }

            public string CategoryName
            {
                get
                {
                    // An empty string reads back without error. Only a DBNull name makes this
                    // getter throw.
                    try { return (string)this[this.tableUMCategory.CategoryNameColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CategoryName' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.CategoryNameColumn] = value; }
            }

            public int CategoryType
            {
                get
                {
                    // Unboxing DBNull to int throws InvalidCastException just as the string casts
                    // do. A null CategoryType therefore ends as StrongTypingException, not as 0.
                    try { return (int)this[this.tableUMCategory.CategoryTypeColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CategoryType' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.CategoryTypeColumn] = value; }
            }

            public string IsParent
            {
                get
                {
                    // Fill writes 'Y' or 'N' here from the query's case expression, so rows from
                    // GetData hold one of the two. A null database flag falls to the else branch
                    // and gives 'N'.
                    try { return (string)this[this.tableUMCategory.IsParentColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IsParent' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.IsParentColumn] = value; }
            }

            public string ParentID
            {
                get
                {
                    // Worked case: for a category whose parentid is null in the database, Fill
                    // skips the field, IsParentIDNull returns true, and this getter throws
                    // StrongTypingException.
                    try { return (string)this[this.tableUMCategory.ParentIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ParentID' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.ParentIDColumn] = value; }
            }

            public string EshopCategoryID
            {
                get
                {
                    // As with the other string fields, a database null leaves DBNull here, so
                    // check IsEshopCategoryIDNull before reading.
                    try { return (string)this[this.tableUMCategory.EshopCategoryIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'EshopCategoryID' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.EshopCategoryIDColumn] = value; }
            }

            public string IsRoot
            {
                get
                {
                    // Unlike IsParent, the query passes isroot through unchanged, so the stored
                    // text depends on the database field rather than on a 'Y' or 'N' rule.
                    try { return (string)this[this.tableUMCategory.IsRootColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IsRoot' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.IsRootColumn] = value; }
            }

            public string ucvisb
            {
                get
                {
                    // The member keeps the column's lower-case name, which the query alias also
                    // uses.
                    try { return (string)this[this.tableUMCategory.ucvisbColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ucvisb' in table 'UMCategory' is DBNull.", e); }
                }
                set { this[this.tableUMCategory.ucvisbColumn] = value; }
            }

            public bool IsSiteNull()
            {
                // Reads the same column as the Site getter but never throws for DBNull, so it can
                // be called first when the field may be empty.
                return this.IsNull(this.tableUMCategory.SiteColumn);
            }

            public bool IsCategoryIDNull()
            {
                return this.IsNull(this.tableUMCategory.CategoryIDColumn);
            }

            public bool IsCategoryNameNull()
            {
                return this.IsNull(this.tableUMCategory.CategoryNameColumn);
            }

            public bool IsCategoryTypeNull()
            {
                // Tests for DBNull without unboxing, so it can be checked before reading
                // CategoryType instead of catching StrongTypingException.
                return this.IsNull(this.tableUMCategory.CategoryTypeColumn);
            }

            public bool IsIsParentNull()
            {
                // Returns false for every row Fill creates, because the query's case expression
                // never yields a null IsParent.
                return this.IsNull(this.tableUMCategory.IsParentColumn);
            }

            public bool IsParentIDNull()
            {
                // True for rows whose parentid was null in the query result, because Fill leaves
                // such fields unset.
                return this.IsNull(this.tableUMCategory.ParentIDColumn);
            }

            public bool IsEshopCategoryIDNull()
            {
                return this.IsNull(this.tableUMCategory.EshopCategoryIDColumn);
            }

            public bool IsIsRootNull()
            {
                return this.IsNull(this.tableUMCategory.IsRootColumn);
            }

            public bool IsucvisbNull()
            {
                // The method name adds Is and Null around the lower-case column name unchanged.
                return this.IsNull(this.tableUMCategory.ucvisbColumn);
            }
        }

        /// <summary>
        /// One property of a site's category; the flags hold 'Y' or ''.
        /// </summary>
        [Serializable]
        public partial class UMPropertyDataTable : TypedTableBase<UMPropertyRow>
        {
            /// <summary>
            /// Twelve columns. ParamsType and SortOrder are int, and all the others are strings,
            /// including the flag columns, so a flag is stored and compared as text.
            /// </summary>
            public UMPropertyDataTable()
            {
                this.TableName = "UMProperty";
                this.Columns.Add("Site", typeof(string));
                this.Columns.Add("CategoryID", typeof(string));
                this.Columns.Add("PropertyID", typeof(string));
                this.Columns.Add("PropertyName", typeof(string));
                this.Columns.Add("PropertyValue", typeof(string));
                this.Columns.Add("IsSalesProperty", typeof(string));
                this.Columns.Add("IsColorProperty", typeof(string));
                this.Columns.Add("IsKeyProperty", typeof(string));
                this.Columns.Add("ParamsType", typeof(int));
                this.Columns.Add("IsInputProperty", typeof(string));
                this.Columns.Add("SortOrder", typeof(int));
                this.Columns.Add("AllowAlias", typeof(string));
            }

            /// <summary>
            /// Counts rows marked deleted but not yet accepted, as Rows.Count does.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Indexes follow the order rows were added to Rows. Sorting through a DataView does
            /// not reorder Rows, so the positions here do not change.
            /// </summary>
            public UMPropertyRow this[int index]
            {
                get { return (UMPropertyRow)this.Rows[index]; }
            }

            public DataColumn SiteColumn
            {
                get { return this.Columns["Site"]; }
            }

            public DataColumn CategoryIDColumn
            {
                get { return this.Columns["CategoryID"]; }
            }

            /// <summary>
            /// No primary key or unique constraint is defined on this table, so two rows with the
            /// same Site, CategoryID and PropertyID are both accepted.
            /// </summary>
            public DataColumn PropertyIDColumn
            {
                get { return this.Columns["PropertyID"]; }
            }

            public DataColumn PropertyNameColumn
            {
                get { return this.Columns["PropertyName"]; }
            }

            public DataColumn PropertyValueColumn
            {
                get { return this.Columns["PropertyValue"]; }
            }

            public DataColumn IsSalesPropertyColumn
            {
                get { return this.Columns["IsSalesProperty"]; }
            }

            public DataColumn IsColorPropertyColumn
            {
                get { return this.Columns["IsColorProperty"]; }
            }

            public DataColumn IsKeyPropertyColumn
            {
                get { return this.Columns["IsKeyProperty"]; }
            }

            /// <summary>
            /// Looked up by name like the other accessors, so it returns null if the column is
            /// removed, and the ParamsType getter and setter would then fail.
            /// </summary>
            public DataColumn ParamsTypeColumn
            {
                get { return this.Columns["ParamsType"]; }
            }

            public DataColumn IsInputPropertyColumn
            {
                get { return this.Columns["IsInputProperty"]; }
            }

            public DataColumn SortOrderColumn
            {
                get { return this.Columns["SortOrder"]; }
            }

            public DataColumn AllowAliasColumn
            {
                get { return this.Columns["AllowAlias"]; }
            }

            /// <summary>
            /// Returns a detached row. It is not counted by Count until AddUMPropertyRow is called,
            /// and all twelve of its fields start as DBNull.
            /// </summary>
            public UMPropertyRow NewUMPropertyRow()
            {
                return (UMPropertyRow)this.NewRow();
            }

            /// <summary>
            /// The row enters in the Added state, and AcceptChanges on the table or the set turns
            /// it Unchanged.
            /// </summary>
            public void AddUMPropertyRow(UMPropertyRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Makes NewRow and the table's own row creation produce UMPropertyRow objects, which
            /// the typed indexer and NewUMPropertyRow cast to.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new UMPropertyRow(builder);
            }

            /// <summary>
            /// Gives the element type for the row arrays the table creates, matching the generic
            /// argument of TypedTableBase.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(UMPropertyRow);
            }
        }

        public partial class UMPropertyRow : DataRow
        {
            /// <summary>
            /// Lets each accessor reach its column objects without casting Table on every call.
            /// </summary>
            private UMPropertyDataTable tableUMProperty;

            /// <summary>
            /// UMPropertyDataTable.NewRowFromBuilder calls this with its own builder, so Table is a
            /// UMPropertyDataTable when the cast runs.
            /// </summary>
            internal UMPropertyRow(DataRowBuilder rb) : base(rb)
            {
                this.tableUMProperty = (UMPropertyDataTable)this.Table;
            }

            public string Site
            {
                get
                {
                    // Like every getter here, this throws StrongTypingException for DBNull, so a
                    // row built by hand must have Site set before it is read.
                    try { return (string)this[this.tableUMProperty.SiteColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Site' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.SiteColumn] = value; }
            }

            public string CategoryID
            {
                get
                {
                    try { return (string)this[this.tableUMProperty.CategoryIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CategoryID' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.CategoryIDColumn] = value; }
            }

            public string PropertyID
            {
                get
                {
                    // No uniqueness is enforced, so several rows may return the same PropertyID.
                    try { return (string)this[this.tableUMProperty.PropertyIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PropertyID' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.PropertyIDColumn] = value; }
            }

            public string PropertyName
            {
                get
                {
                    try { return (string)this[this.tableUMProperty.PropertyNameColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PropertyName' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.PropertyNameColumn] = value; }
            }

            public string PropertyValue
            {
                get
                {
                    try { return (string)this[this.tableUMProperty.PropertyValueColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PropertyValue' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.PropertyValueColumn] = value; }
            }

            public string IsSalesProperty
            {
                get
                {
                    // A flag stored as '' reads back as the empty string. Only DBNull makes this
                    // getter throw, so an unset flag and a flag set to '' behave differently when
                    // read.
                    try { return (string)this[this.tableUMProperty.IsSalesPropertyColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IsSalesProperty' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.IsSalesPropertyColumn] = value; }
            }

            public string IsColorProperty
            {
                get
                {
                    try { return (string)this[this.tableUMProperty.IsColorPropertyColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IsColorProperty' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.IsColorPropertyColumn] = value; }
            }

            public string IsKeyProperty
            {
                get
                {
                    try { return (string)this[this.tableUMProperty.IsKeyPropertyColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IsKeyProperty' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.IsKeyPropertyColumn] = value; }
            }

            public int ParamsType
            {
                get
                {
                    // Worked case: on a new row where ParamsType was never set, the value is
                    // DBNull, the unboxing throws, and the caller gets StrongTypingException
                    // naming 'ParamsType'. Testing IsParamsTypeNull first avoids this.
                    try { return (int)this[this.tableUMProperty.ParamsTypeColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ParamsType' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.ParamsTypeColumn] = value; }
            }

            public string IsInputProperty
            {
                get
                {
                    try { return (string)this[this.tableUMProperty.IsInputPropertyColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IsInputProperty' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.IsInputPropertyColumn] = value; }
            }

            public int SortOrder
            {
                get
                {
                    // Stored as int, so a DataView sorted on SortOrder puts 2 before 10, which a
                    // string column would not. A null SortOrder throws here rather than reading as
                    // 0.
                    try { return (int)this[this.tableUMProperty.SortOrderColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SortOrder' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.SortOrderColumn] = value; }
            }

            public string AllowAlias
            {
                get
                {
                    // Held as plain text like the other flags. This getter returns it without
                    // interpreting it.
                    try { return (string)this[this.tableUMProperty.AllowAliasColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'AllowAlias' in table 'UMProperty' is DBNull.", e); }
                }
                set { this[this.tableUMProperty.AllowAliasColumn] = value; }
            }

            public bool IsSiteNull()
            {
                // Each null check in this class reads the stored value directly and never throws
                // for DBNull, unlike the getters.
                return this.IsNull(this.tableUMProperty.SiteColumn);
            }

            public bool IsCategoryIDNull()
            {
                return this.IsNull(this.tableUMProperty.CategoryIDColumn);
            }

            public bool IsPropertyIDNull()
            {
                return this.IsNull(this.tableUMProperty.PropertyIDColumn);
            }

            public bool IsPropertyNameNull()
            {
                return this.IsNull(this.tableUMProperty.PropertyNameColumn);
            }

            public bool IsPropertyValueNull()
            {
                return this.IsNull(this.tableUMProperty.PropertyValueColumn);
            }

            public bool IsIsSalesPropertyNull()
            {
                return this.IsNull(this.tableUMProperty.IsSalesPropertyColumn);
            }

            public bool IsIsColorPropertyNull()
            {
                return this.IsNull(this.tableUMProperty.IsColorPropertyColumn);
            }

            public bool IsIsKeyPropertyNull()
            {
                return this.IsNull(this.tableUMProperty.IsKeyPropertyColumn);
            }

            /// <summary>
            /// ParamsType is one of the two int columns, so this check is how an optional value is
            /// read without catching StrongTypingException.
            /// </summary>
            public bool IsParamsTypeNull()
            {
                return this.IsNull(this.tableUMProperty.ParamsTypeColumn);
            }

            public bool IsIsInputPropertyNull()
            {
                return this.IsNull(this.tableUMProperty.IsInputPropertyColumn);
            }

            public bool IsSortOrderNull()
            {
                return this.IsNull(this.tableUMProperty.SortOrderColumn);
            }

            public bool IsAllowAliasNull()
            {
                // Since AllowAlias is a string, this returns false for an empty string and true
                // only for DBNull.
                return this.IsNull(this.tableUMProperty.AllowAliasColumn);
            }
        }

        /// <summary>
        /// One value of a property of a site's category.
        /// </summary>
        [Serializable]
        public partial class UMPropertyOptionDataTable : TypedTableBase<UMPropertyOptionRow>
        {
            /// <summary>
            /// Ten columns. Site, CategoryID and PropertyID repeat the property table's columns,
            /// but no relation or foreign key joins the two tables, so an option may name a
            /// property that has no row.
            /// </summary>
            public UMPropertyOptionDataTable()
            {
                this.TableName = "UMPropertyOption";
                this.Columns.Add("Site", typeof(string));
                this.Columns.Add("CategoryID", typeof(string));
                this.Columns.Add("PropertyID", typeof(string));
                this.Columns.Add("OptionID", typeof(string));
                this.Columns.Add("Name", typeof(string));
                this.Columns.Add("Alias", typeof(string));
                this.Columns.Add("IsDefault", typeof(string));
                this.Columns.Add("Status", typeof(string));
                this.Columns.Add("SortOrder", typeof(int));
                this.Columns.Add("ParamsType", typeof(int));
            }

            /// <summary>
            /// Rows removed with Remove are no longer counted, but rows marked by Delete stay
            /// counted until changes are accepted.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// An index equal to Count is already out of range, because valid indexes run from 0 to
            /// Count - 1.
            /// </summary>
            public UMPropertyOptionRow this[int index]
            {
                get { return (UMPropertyOptionRow)this.Rows[index]; }
            }

            public DataColumn SiteColumn
            {
                get { return this.Columns["Site"]; }
            }

            public DataColumn CategoryIDColumn
            {
                get { return this.Columns["CategoryID"]; }
            }

            public DataColumn PropertyIDColumn
            {
                get { return this.Columns["PropertyID"]; }
            }

            public DataColumn OptionIDColumn
            {
                get { return this.Columns["OptionID"]; }
            }

            public DataColumn NameColumn
            {
                get { return this.Columns["Name"]; }
            }

            /// <summary>
            /// Alias and Name are both plain strings, with no length limit set on their columns.
            /// </summary>
            public DataColumn AliasColumn
            {
                get { return this.Columns["Alias"]; }
            }

            public DataColumn IsDefaultColumn
            {
                get { return this.Columns["IsDefault"]; }
            }

            public DataColumn StatusColumn
            {
                get { return this.Columns["Status"]; }
            }

            public DataColumn SortOrderColumn
            {
                get { return this.Columns["SortOrder"]; }
            }

            public DataColumn ParamsTypeColumn
            {
                get { return this.Columns["ParamsType"]; }
            }

            /// <summary>
            /// Creates a detached row. Nothing copies Site, CategoryID or PropertyID from a
            /// property row, so the caller sets them.
            /// </summary>
            public UMPropertyOptionRow NewUMPropertyOptionRow()
            {
                return (UMPropertyOptionRow)this.NewRow();
            }

            /// <summary>
            /// Once added, the row appears in Count and at index Count - 1, until an earlier row is
            /// removed.
            /// </summary>
            public void AddUMPropertyOptionRow(UMPropertyOptionRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Keeps the rows this table creates typed as UMPropertyOptionRow, which the indexer
            /// and NewUMPropertyOptionRow cast to.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new UMPropertyOptionRow(builder);
            }

            /// <summary>
            /// Element type for the row arrays this table builds, such as the results of Select.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(UMPropertyOptionRow);
            }
        }

        public partial class UMPropertyOptionRow : DataRow
        {
            /// <summary>
            /// Holds the table the row was created for, and every accessor below goes through it.
            /// </summary>
            private UMPropertyOptionDataTable tableUMPropertyOption;

            /// <summary>
            /// Built from the builder that the table's NewRowFromBuilder passes in, so Table is a
            /// UMPropertyOptionDataTable when the cast runs.
            /// </summary>
            internal UMPropertyOptionRow(DataRowBuilder rb) : base(rb)
            {
                this.tableUMPropertyOption = (UMPropertyOptionDataTable)this.Table;
            }

            public string Site
            {
                get
                {
                    try { return (string)this[this.tableUMPropertyOption.SiteColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Site' in table 'UMPropertyOption' is DBNull.", e); }
                }
                // Assigning through the typed column keeps the value in the same column that the
                // Site getter and IsSiteNull read.
                set { this[this.tableUMPropertyOption.SiteColumn] = value; }
            }

            public string CategoryID
            {
                get
                {
                    try { return (string)this[this.tableUMPropertyOption.CategoryIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CategoryID' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.CategoryIDColumn] = value; }
            }

            public string PropertyID
            {
                get
                {
                    try { return (string)this[this.tableUMPropertyOption.PropertyIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PropertyID' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.PropertyIDColumn] = value; }
            }

            public string OptionID
            {
                get
                {
                    // No key is defined on OptionID, so duplicate OptionIDs in one table are
                    // accepted.
                    try { return (string)this[this.tableUMPropertyOption.OptionIDColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'OptionID' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.OptionIDColumn] = value; }
            }

            public string Name
            {
                get
                {
                    try { return (string)this[this.tableUMPropertyOption.NameColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Name' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.NameColumn] = value; }
            }

            public string Alias
            {
                get
                {
                    try { return (string)this[this.tableUMPropertyOption.AliasColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Alias' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.AliasColumn] = value; }
            }

            public string IsDefault
            {
                get
                {
                    // IsDefault is a string, so callers compare it as text. A never-set IsDefault
                    // throws here rather than reading as empty.
                    try { return (string)this[this.tableUMPropertyOption.IsDefaultColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IsDefault' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.IsDefaultColumn] = value; }
            }

            public string Status
            {
                get
                {
                    // The column puts no allowed set on Status, so any string may be stored.
                    try { return (string)this[this.tableUMPropertyOption.StatusColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Status' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.StatusColumn] = value; }
            }

            public int SortOrder
            {
                get
                {
                    // Follows the same int rule as the property table's SortOrder: DBNull ends in
                    // StrongTypingException, not 0.
                    try { return (int)this[this.tableUMPropertyOption.SortOrderColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SortOrder' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.SortOrderColumn] = value; }
            }

            public int ParamsType
            {
                get
                {
                    // UMPropertyRow also has a ParamsType, and nothing in these classes keeps the
                    // two values in step.
                    try { return (int)this[this.tableUMPropertyOption.ParamsTypeColumn]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ParamsType' in table 'UMPropertyOption' is DBNull.", e); }
                }
                set { this[this.tableUMPropertyOption.ParamsTypeColumn] = value; }
            }

            public bool IsSiteNull()
            {
                return this.IsNull(this.tableUMPropertyOption.SiteColumn);
            }

            public bool IsCategoryIDNull()
            {
                return this.IsNull(this.tableUMPropertyOption.CategoryIDColumn);
            }

            public bool IsPropertyIDNull()
            {
                return this.IsNull(this.tableUMPropertyOption.PropertyIDColumn);
            }

            public bool IsOptionIDNull()
            {
                // Returns true for a new row until OptionID is assigned.
                return this.IsNull(this.tableUMPropertyOption.OptionIDColumn);
            }

            public bool IsNameNull()
            {
                return this.IsNull(this.tableUMPropertyOption.NameColumn);
            }

            public bool IsAliasNull()
            {
                return this.IsNull(this.tableUMPropertyOption.AliasColumn);
            }

            /// <summary>
            /// True for a new row whose IsDefault was never set, which is exactly the case where
            /// the getter throws.
            /// </summary>
            public bool IsIsDefaultNull()
            {
                return this.IsNull(this.tableUMPropertyOption.IsDefaultColumn);
            }

            public bool IsStatusNull()
            {
                return this.IsNull(this.tableUMPropertyOption.StatusColumn);
            }

            public bool IsSortOrderNull()
            {
                return this.IsNull(this.tableUMPropertyOption.SortOrderColumn);
            }

            /// <summary>
            /// Each of the table's ten columns has a check like this one, named Is, then the column
            /// name, then Null.
            /// </summary>
            public bool IsParamsTypeNull()
            {
                return this.IsNull(this.tableUMPropertyOption.ParamsTypeColumn);
            }
        }
    }
}
