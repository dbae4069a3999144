/*
 * A typed DataSet of five address tables, each with a typed row class, plus table adapters that
 * map those tables onto ERP tables. The constructor builds each table once and adds it to Tables;
 * each table's constructor fixes its columns and a one-column primary key. Row properties cast the
 * stored value and turn a failed cast, such as one on DBNull, into a StrongTypingException. Each
 * adapter gives its base EShopTableAdapter three things: a database table name, pairs of DataSet
 * and database column names, and the key columns. The Province, City and District adapters add a
 * Fill that AddressLogicManager calls to load all of the lookup data.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// Typed DataSet of addresses (the maker's Tiger.EShop.Entity), written from its callers: the addresses of orders (mfloca) with their district (eslcdi), and the provinces, cities and districts.
    /// </summary>
    [Serializable]
    public partial class AddressDS : DataSet
    {
        /// <summary>
        /// Each field holds the same instance that the constructor adds to Tables, so the typed
        /// property and Tables["Province"] reach one object and rows added through either are seen
        /// by both.
        /// </summary>
        private AddressDataTable tableAddress;
        private AddressDistrictDataTable tableAddressDistrict;
        private ProvinceDataTable tableProvince;
        private CityDataTable tableCity;
        private DistrictDataTable tableDistrict;

        /// <summary>
        /// The order of adding fixes the Tables indexes: Address 0, AddressDistrict 1, Province 2,
        /// City 3, District 4. No DataRelation or foreign-key constraint is declared, so CityID,
        /// ProvinceID and DistrictID link tables only by value, and a city whose ProvinceID has no
        /// province row is accepted.
        /// </summary>
        public AddressDS()
        {
            this.DataSetName = "AddressDS";
            this.tableAddress = new AddressDataTable();
            this.Tables.Add(this.tableAddress);
            this.tableAddressDistrict = new AddressDistrictDataTable();
            this.Tables.Add(this.tableAddressDistrict);
            this.tableProvince = new ProvinceDataTable();
            this.Tables.Add(this.tableProvince);
            this.tableCity = new CityDataTable();
            this.Tables.Add(this.tableCity);
            this.tableDistrict = new DistrictDataTable();
            this.Tables.Add(this.tableDistrict);
        }

        /// <summary>
        /// The typed table properties never return null, because every table is created in the
        /// constructor.
        /// </summary>
        public AddressDataTable Address
        {
            get { return this.tableAddress; }
        }

        public AddressDistrictDataTable AddressDistrict
        {
            get { return this.tableAddressDistrict; }
        }

        public ProvinceDataTable Province
        {
            get { return this.tableProvince; }
        }

        public CityDataTable City
        {
            get { return this.tableCity; }
        }

        public DistrictDataTable District
        {
            get { return this.tableDistrict; }
        }

        [Serializable]
        public partial class AddressDataTable : TypedTableBase<AddressRow>
        {
            /// <summary>
            /// Setting PrimaryKey makes AddressID unique and not nullable, so adding a second row
            /// with the same Guid throws a ConstraintException. Adding a row whose AddressID is
            /// still DBNull fails as well.
            /// </summary>
            public AddressDataTable()
            {
                this.TableName = "Address";
                this.Columns.Add("AddressID", typeof(Guid));
                this.Columns.Add("CityID", typeof(int));
                this.Columns.Add("PostCode", typeof(string));
                this.Columns.Add("DetailAddress", typeof(string));
                this.PrimaryKey = new DataColumn[] { this.Columns["AddressID"] };
            }

            /// <summary>
            /// This is Rows.Count, so it also counts rows marked Deleted until AcceptChanges
            /// removes them.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// The index is the position in Rows, not AddressID. Out-of-range values throw from the
            /// row collection.
            /// </summary>
            public AddressRow this[int index]
            {
                get { return (AddressRow)this.Rows[index]; }
            }

            /// <summary>
            /// The new row is detached and takes the table's columns with DBNull values. It must be
            /// passed to Rows.Add before Find or Count sees it.
            /// </summary>
            public AddressRow NewAddressRow()
            {
                return (AddressRow)this.NewRow();
            }

            /// <summary>
            /// The search runs through the primary key and returns null when no row has the Guid,
            /// so callers must check for null before reading properties.
            /// </summary>
            public AddressRow FindByAddressID(Guid addressID)
            {
                return (AddressRow)this.Rows.Find(new object[] { addressID });
            }

            /// <summary>
            /// NewRow builds every row through this override, which is why the cast in
            /// NewAddressRow and in the indexer always holds for rows of this table.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AddressRow(builder);
            }

            /// <summary>
            /// Tells the DataTable machinery which row class this table holds. It must name the
            /// same class that NewRowFromBuilder creates.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(AddressRow);
            }
        }

        public partial class AddressRow : DataRow
        {
            /// <summary>
            /// The constructor is internal, so outside code gets rows only from the table's
            /// NewAddressRow or NewRow.
            /// </summary>
            internal AddressRow(DataRowBuilder rb) : base(rb)
            {
            }

            public Guid AddressID
            {
                get
                {
                    // For example, a row added with only AddressID set still holds DBNull in
                    // CityID. Reading CityID then tries (int)DBNull.Value, throws
                    // InvalidCastException, and surfaces as a StrongTypingException that names the
                    // column and table.
                    try { return (Guid)this["AddressID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'AddressID' in table 'Address' is DBNull.", e); }
                }
                set { this["AddressID"] = value; }
            }

            public int CityID
            {
                get
                {
                    try { return (int)this["CityID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CityID' in table 'Address' is DBNull.", e); }
                }
                set { this["CityID"] = value; }
            }

            public string PostCode
            {
                get
                {
                    // String columns also throw on DBNull instead of returning null, so a caller
                    // reading an address with no post code should test IsNull("PostCode") first.
                    try { return (string)this["PostCode"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PostCode' in table 'Address' is DBNull.", e); }
                }
                set { this["PostCode"] = value; }
            }

            public string DetailAddress
            {
                get
                {
                    try { return (string)this["DetailAddress"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'DetailAddress' in table 'Address' is DBNull.", e); }
                }
                set { this["DetailAddress"] = value; }
            }
        }

        [Serializable]
        public partial class AddressDistrictDataTable : TypedTableBase<AddressDistrictRow>
        {
            public AddressDistrictDataTable()
            {
                this.TableName = "AddressDistrict";
                this.Columns.Add("AddressID", typeof(Guid));
                this.Columns.Add("DistrictID", typeof(int));
                // With AddressID as the only key, an address can have at most one district row.
                this.PrimaryKey = new DataColumn[] { this.Columns["AddressID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Positional access over Rows, cast to the typed row, like the other tables' indexers.
            /// </summary>
            public AddressDistrictRow this[int index]
            {
                get { return (AddressDistrictRow)this.Rows[index]; }
            }

            public AddressDistrictRow NewAddressDistrictRow()
            {
                return (AddressDistrictRow)this.NewRow();
            }

            public AddressDistrictRow FindByAddressID(Guid addressID)
            {
                // Returns null when the address has no district row, which is the usual way to
                // tell whether a district was recorded.
                return (AddressDistrictRow)this.Rows.Find(new object[] { addressID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AddressDistrictRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(AddressDistrictRow);
            }
        }

        public partial class AddressDistrictRow : DataRow
        {
            internal AddressDistrictRow(DataRowBuilder rb) : base(rb)
            {
            }

            public Guid AddressID
            {
                get
                {
                    try { return (Guid)this["AddressID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'AddressID' in table 'AddressDistrict' is DBNull.", e); }
                }
                set { this["AddressID"] = value; }
            }

            public int DistrictID
            {
                get
                {
                    try { return (int)this["DistrictID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'DistrictID' in table 'AddressDistrict' is DBNull.", e); }
                }
                set { this["DistrictID"] = value; }
            }
        }

        [Serializable]
        public partial class ProvinceDataTable : TypedTableBase<ProvinceRow>
        {
            public ProvinceDataTable()
            {
                this.TableName = "Province";
                this.Columns.Add("ProvinceID", typeof(int));
                this.Columns.Add("CountryID", typeof(string));
                this.Columns.Add("LocalName", typeof(string));
                // ProvinceID is the key, so provinces of different countries must still have
                // distinct ids. CountryID only groups them.
                this.PrimaryKey = new DataColumn[] { this.Columns["ProvinceID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public ProvinceRow this[int index]
            {
                get { return (ProvinceRow)this.Rows[index]; }
            }

            public ProvinceRow NewProvinceRow()
            {
                return (ProvinceRow)this.NewRow();
            }

            public ProvinceRow FindByProvinceID(int provinceID)
            {
                // Lookup by the int key. For example, FindByProvinceID(5) on a table without
                // province 5 returns null rather than throwing.
                return (ProvinceRow)this.Rows.Find(new object[] { provinceID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ProvinceRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ProvinceRow);
            }
        }

        public partial class ProvinceRow : DataRow
        {
            internal ProvinceRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ProvinceID
            {
                get
                {
                    // The int cast needs the stored value to be a boxed int, which the typed
                    // column guarantees for non-null values. DBNull is the only case that ends in
                    // StrongTypingException here.
                    try { return (int)this["ProvinceID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ProvinceID' in table 'Province' is DBNull.", e); }
                }
                set { this["ProvinceID"] = value; }
            }

            public string CountryID
            {
                get
                {
                    try { return (string)this["CountryID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CountryID' in table 'Province' is DBNull.", e); }
                }
                set { this["CountryID"] = value; }
            }

            public string LocalName
            {
                get
                {
                    try { return (string)this["LocalName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'LocalName' in table 'Province' is DBNull.", e); }
                }
                set { this["LocalName"] = value; }
            }
        }

        [Serializable]
        public partial class CityDataTable : TypedTableBase<CityRow>
        {
            public CityDataTable()
            {
                this.TableName = "City";
                // ProvinceID ties a city to its province by value. Finding the cities of a
                // province needs a Select or a loop over Rows, since no relation is defined.
                this.Columns.Add("CityID", typeof(int));
                this.Columns.Add("ProvinceID", typeof(int));
                this.Columns.Add("LocalName", typeof(string));
                // CityID alone is the key, so two provinces cannot reuse the same city id within
                // one DataSet.
                this.PrimaryKey = new DataColumn[] { this.Columns["CityID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public CityRow this[int index]
            {
                get { return (CityRow)this.Rows[index]; }
            }

            public CityRow NewCityRow()
            {
                return (CityRow)this.NewRow();
            }

            public CityRow FindByCityID(int cityID)
            {
                // Returns null when the id is missing. Address.CityID values can be resolved
                // through this after City has been filled.
                return (CityRow)this.Rows.Find(new object[] { cityID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CityRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(CityRow);
            }
        }

        public partial class CityRow : DataRow
        {
            internal CityRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int CityID
            {
                get
                {
                    try { return (int)this["CityID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CityID' in table 'City' is DBNull.", e); }
                }
                set { this["CityID"] = value; }
            }

            public int ProvinceID
            {
                get
                {
                    try { return (int)this["ProvinceID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ProvinceID' in table 'City' is DBNull.", e); }
                }
                set { this["ProvinceID"] = value; }
            }

            public string LocalName
            {
                get
                {
                    try { return (string)this["LocalName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'LocalName' in table 'City' is DBNull.", e); }
                }
                set { this["LocalName"] = value; }
            }
        }

        [Serializable]
        public partial class DistrictDataTable : TypedTableBase<DistrictRow>
        {
            public DistrictDataTable()
            {
                this.TableName = "District";
                // A district points to its city through CityID, giving the chain District to City
                // to Province by value.
                this.Columns.Add("DistrictID", typeof(int));
                this.Columns.Add("CityID", typeof(int));
                this.Columns.Add("LocalName", typeof(string));
                this.PrimaryKey = new DataColumn[] { this.Columns["DistrictID"] };
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public DistrictRow this[int index]
            {
                get { return (DistrictRow)this.Rows[index]; }
            }

            public DistrictRow NewDistrictRow()
            {
                return (DistrictRow)this.NewRow();
            }

            public DistrictRow FindByDistrictID(int districtID)
            {
                // Returns null when the district id is absent. AddressDistrict.DistrictID values
                // are resolved through this.
                return (DistrictRow)this.Rows.Find(new object[] { districtID });
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DistrictRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(DistrictRow);
            }
        }

        public partial class DistrictRow : DataRow
        {
            internal DistrictRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int DistrictID
            {
                get
                {
                    // A DistrictID left unset on a new row reads as DBNull and throws
                    // StrongTypingException.
                    try { return (int)this["DistrictID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'DistrictID' in table 'District' is DBNull.", e); }
                }
                set { this["DistrictID"] = value; }
            }

            public int CityID
            {
                get
                {
                    try { return (int)this["CityID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'CityID' in table 'District' is DBNull.", e); }
                }
                set { this["CityID"] = value; }
            }

            public string LocalName
            {
                get
                {
                    try { return (string)this["LocalName"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'LocalName' in table 'District' is DBNull.", e); }
                }
                set { this["LocalName"] = value; }
            }
        }
    }
}

namespace Tiger.EShop.Entity.AddressDSTableAdapters
{
    /// <summary>
    /// Reads and writes the Address rows in the ERP table mfloca.
    /// </summary>
    public partial class AddressTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            // The name of the ERP table that the base adapter works against for Address rows.
            get { return "mfloca"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // The entries come in pairs: an even position holds the DataSet column and the
                // next position holds the ERP column, e.g. AddressID with lolkey and PostCode with
                // lozipc. The array length must stay even and the DataSet names must match the
                // table's columns exactly.
                return new string[] {
                    "AddressID", "lolkey",
                    "CityID", "locity",
                    "PostCode", "lozipc",
                    "DetailAddress", "loaddr",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // Names the DataSet column, not the ERP one, matching the primary key set in
            // AddressDataTable. It maps to lolkey through ColumnMap.
            get { return new string[] { "AddressID" }; }
        }
    }

    /// <summary>
    /// Reads and writes the AddressDistrict rows in the ERP table eslcdi.
    /// </summary>
    public partial class AddressDistrictTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            // AddressDistrict rows are kept apart from mfloca in their own ERP table.
            get { return "eslcdi"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // ldlkey holds the same AddressID Guid as mfloca.lolkey, which is how a district
                // is attached to an address.
                return new string[] {
                    "AddressID", "ldlkey",
                    "DistrictID", "lddist",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // One key column, matching the one-row-per-address rule of AddressDistrictDataTable.
            get { return new string[] { "AddressID" }; }
        }
    }

    /// <summary>
    /// Reads and writes the Province rows in the ERP table esprov.
    /// </summary>
    public partial class ProvinceTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "esprov"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // The ERP columns pvprov, pvcntr and pvname map to ProvinceID, CountryID and
                // LocalName.
                return new string[] {
                    "ProvinceID", "pvprov",
                    "CountryID", "pvcntr",
                    "LocalName", "pvname",
                };
            }
        }

        protected override string[] KeyColumns
        {
            get { return new string[] { "ProvinceID" }; }
        }

        public int Fill(AddressDS.ProvinceDataTable dataTable)
        {
            // The condition text is true, which as a where clause holds for every row, so no
            // province is filtered out. The count comes straight from FillWhere and is passed back
            // unchanged.
            return FillWhere(dataTable, "true");
        }
    }

    /// <summary>
    /// Reads and writes the City rows in the ERP table escity.
    /// </summary>
    public partial class CityTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "escity"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // ciprov carries the province id that links a city back to esprov.pvprov.
                return new string[] {
                    "CityID", "cicity",
                    "ProvinceID", "ciprov",
                    "LocalName", "ciname",
                };
            }
        }

        protected override string[] KeyColumns
        {
            get { return new string[] { "CityID" }; }
        }

        public int Fill(AddressDS.CityDataTable dataTable)
        {
            // Loads every city, as the province Fill does. AddressLogicManager calls it after
            // Province and before District.
            return FillWhere(dataTable, "true");
        }
    }

    /// <summary>
    /// Reads and writes the District rows in the ERP table esdist.
    /// </summary>
    public partial class DistrictTableAdapter : EShopTableAdapter
    {
        protected override string DbTable
        {
            get { return "esdist"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // dscity carries the city id that links a district back to escity.cicity.
                return new string[] {
                    "DistrictID", "dsdist",
                    "CityID", "dscity",
                    "LocalName", "dsname",
                };
            }
        }

        protected override string[] KeyColumns
        {
            get { return new string[] { "DistrictID" }; }
        }

        public int Fill(AddressDS.DistrictDataTable dataTable)
        {
            // Loads every district. Together with the two Fills above, this fills the three lookup
            // tables of AddressDS, while Address and AddressDistrict are left empty.
            return FillWhere(dataTable, "true");
        }
    }

}
