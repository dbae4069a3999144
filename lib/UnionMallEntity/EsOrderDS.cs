/*
 * Builds in code a typed DataSet of nine ERP order tables, and gives each table an adapter that
 * reads and inserts its rows. GetData on an adapter runs Fill, which selects every typed column of
 * the DB table where the adapter's key column equals the key, merges the result into a new typed
 * table and accepts it. Rows come back Unchanged, so Update, which inserts only Added rows, writes
 * none of them. To write rows elsewhere, a caller adds them as new rows, then calls Update on an
 * adapter whose ConnectionString points at the target database. Update then accepts the table, so
 * a second call writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallEntity
{
    /// <summary>
    /// Typed DataSet of the ERP order tables (the maker's UnionMallEntity.EsOrderDS), written from
    /// its callers, which copy orders table by table from another database: the header (esordh),
    /// lines (esordd), payments (esordp), properties (esordi), process log (esordl), receiver
    /// (esrciv), contact (mfcont), address (mfloca) and its district (eslcdi). The columns are those
    /// of the ERP tables, in their order, so that rows read with select * can be copied whole.
    /// </summary>
    [Serializable]
    public partial class EsOrderDS : DataSet
    {
        /// <summary>
        /// One field per table. The constructor creates each table once and adds it to Tables, and
        /// nothing in this class replaces them, so a property always returns the very table held in
        /// Tables.
        /// </summary>
        private esordhDataTable tableesordh;
        private esorddDataTable tableesordd;
        private esordpDataTable tableesordp;
        private esordiDataTable tableesordi;
        private esordlDataTable tableesordl;
        private esrcivDataTable tableesrciv;
        private mfcontDataTable tablemfcont;
        private mflocaDataTable tablemfloca;
        private eslcdiDataTable tableeslcdi;

        /// <summary>
        /// The order of the Add calls fixes each table's index in Tables, from esordh at 0 to
        /// eslcdi at 8. Code that reaches tables by index, rather than through the properties or by
        /// name, depends on this order.
        /// </summary>
        public EsOrderDS()
        {
            // The DataSetName is the name written as the root element when the set is saved as XML
            // with WriteXml.
            this.DataSetName = "EsOrderDS";
            this.tableesordh = new esordhDataTable();
            // A table belongs to at most one DataSet. Adding the same instance to another set
            // would throw, so the tables of this set are used through it.
            this.Tables.Add(this.tableesordh);
            this.tableesordd = new esorddDataTable();
            this.Tables.Add(this.tableesordd);
            this.tableesordp = new esordpDataTable();
            this.Tables.Add(this.tableesordp);
            this.tableesordi = new esordiDataTable();
            this.Tables.Add(this.tableesordi);
            this.tableesordl = new esordlDataTable();
            this.Tables.Add(this.tableesordl);
            this.tableesrciv = new esrcivDataTable();
            this.Tables.Add(this.tableesrciv);
            this.tablemfcont = new mfcontDataTable();
            this.Tables.Add(this.tablemfcont);
            this.tablemfloca = new mflocaDataTable();
            this.Tables.Add(this.tablemfloca);
            this.tableeslcdi = new eslcdiDataTable();
            this.Tables.Add(this.tableeslcdi);
        }

        /// <summary>
        /// Each property returns the table the constructor added. Rows added through the property
        /// are therefore part of this DataSet, and are seen by GetChanges or WriteXml on the set.
        /// </summary>
        public esordhDataTable esordh
        {
            get { return this.tableesordh; }
        }

        public esorddDataTable esordd
        {
            get { return this.tableesordd; }
        }

        public esordpDataTable esordp
        {
            get { return this.tableesordp; }
        }

        public esordiDataTable esordi
        {
            get { return this.tableesordi; }
        }

        public esordlDataTable esordl
        {
            get { return this.tableesordl; }
        }

        public esrcivDataTable esrciv
        {
            get { return this.tableesrciv; }
        }

        public mfcontDataTable mfcont
        {
            get { return this.tablemfcont; }
        }

        public mflocaDataTable mfloca
        {
            get { return this.tablemfloca; }
        }

        public eslcdiDataTable eslcdi
        {
            get { return this.tableeslcdi; }
        }

        [Serializable]
        public partial class esordhDataTable : TypedTableBase<esordhRow>
        {
            /// <summary>
            /// The table name and every column name are spelled as in the ERP table, and no column
            /// has a default or is marked required. A row made with NewesordhRow therefore starts
            /// with DBNull in every column. Fill relies on these names, because it selects each one
            /// by its lower-cased form.
            /// </summary>
            public esordhDataTable()
            {
                this.TableName = "esordh";
                this.Columns.Add("ohtxnt", typeof(string));
                this.Columns.Add("ohstat", typeof(string));
                this.Columns.Add("ohfrom", typeof(string));
                this.Columns.Add("ohmakt", typeof(string));
                this.Columns.Add("ohcust", typeof(string));
                this.Columns.Add("ohbadr", typeof(string));
                this.Columns.Add("ohbtel", typeof(string));
                // The amount columns are typed decimal, so a value assigned here is converted to
                // decimal by the DataRow. Text that does not convert, such as "abc", throws an
                // ArgumentException when set.
                this.Columns.Add("ohtamt", typeof(decimal));
                this.Columns.Add("ohdamt", typeof(decimal));
                this.Columns.Add("ohship", typeof(decimal));
                this.Columns.Add("ohtinv", typeof(string));
                this.Columns.Add("ohcdat", typeof(DateTime));
                this.Columns.Add("ohpdat", typeof(DateTime));
                this.Columns.Add("ohmdat", typeof(DateTime));
                // The Guid columns hold key values. Update skips DBNull columns, so a Guid left
                // unset is not written and the database decides its value.
                this.Columns.Add("ohguid", typeof(Guid));
                this.Columns.Add("ohdmsg", typeof(string));
                this.Columns.Add("ohodat", typeof(DateTime));
                this.Columns.Add("ohtdat", typeof(DateTime));
                this.Columns.Add("ohrgid", typeof(Guid));
                this.Columns.Add("ohbgid", typeof(Guid));
                this.Columns.Add("ohiden", typeof(string));
                // These two names keep an upper-case letter. Fill reads the DB column ohbfna under
                // the alias "ohbFna", so that the merged column lines up with this one.
                this.Columns.Add("ohbFna", typeof(string));
                this.Columns.Add("ohbLna", typeof(string));
                this.Columns.Add("ohbcnt", typeof(string));
                this.Columns.Add("ohbsta", typeof(string));
                this.Columns.Add("ohbzip", typeof(string));
                this.Columns.Add("ohbrmk", typeof(string));
                this.Columns.Add("ohboxt", typeof(string));
                this.Columns.Add("ohbran", typeof(string));
                this.Columns.Add("ohcard", typeof(string));
                this.Columns.Add("ohepvd", typeof(string));
                this.Columns.Add("ohmdsc", typeof(decimal));
                this.Columns.Add("ohsinv", typeof(string));
                this.Columns.Add("ohsout", typeof(string));
                this.Columns.Add("ohtran", typeof(string));
                this.Columns.Add("ohuser", typeof(string));
                this.Columns.Add("ohvcad", typeof(string));
                this.Columns.Add("ohvcif", typeof(Guid));
                // rowguid is a Guid column like the others. Update inserts it only when the row
                // has a value for it.
                this.Columns.Add("rowguid", typeof(Guid));
            }

            /// <summary>
            /// Rows.Count also counts rows marked Deleted until AcceptChanges removes them, so this
            /// can exceed the number of rows that can be read.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Casts the stored row to esordhRow, which works because NewRowFromBuilder makes every
            /// row of this table an esordhRow. An index outside 0 to Count - 1 throws from Rows.
            /// </summary>
            public esordhRow this[int index]
            {
                get { return (esordhRow)this.Rows[index]; }
            }

            /// <summary>
            /// Returns a detached row with every column DBNull. It becomes part of the table, in
            /// the Added state that Update writes, only after Rows.Add.
            /// </summary>
            public esordhRow NewesordhRow()
            {
                return (esordhRow)this.NewRow();
            }

            /// <summary>
            /// DataTable calls this whenever it creates a row, through NewRow, Merge, Load or
            /// ImportRow. Each of these therefore yields esordhRow, and the casts in the indexer
            /// and in NewesordhRow cannot fail.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new esordhRow(builder);
            }

            /// <summary>
            /// DataTable uses this type when it builds arrays of rows, as in Select, so those
            /// arrays can be cast to esordhRow[].
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(esordhRow);
            }
        }

        public partial class esordhRow : DataRow
        {
            /// <summary>
            /// Internal, so rows are made only through the table's NewRow or NewesordhRow, never by
            /// callers with new.
            /// </summary>
            internal esordhRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The cast throws InvalidCastException only when the cell holds DBNull, since the
            /// column is typed string. That exception is rewrapped as StrongTypingException with
            /// the column named. Check IsNull("ohtxnt") before reading a column that may be unset.
            /// A row in the Deleted state throws a different exception from the indexer, which is
            /// not caught here.
            /// </summary>
            public string ohtxnt
            {
                get
                {
                    try { return (string)this["ohtxnt"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohtxnt' in table 'esordh' is DBNull.", e); }
                }
                // The setter goes straight to the column. Setting the key on a row that Fill
                // returned changes only the copy in memory, because Update never writes Unchanged
                // or Modified rows.
                set { this["ohtxnt"] = value; }
            }

            public string ohstat
            {
                get
                {
                    try { return (string)this["ohstat"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohstat' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohstat"] = value; }
            }

            public string ohfrom
            {
                get
                {
                    try { return (string)this["ohfrom"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohfrom' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohfrom"] = value; }
            }

            public string ohmakt
            {
                get
                {
                    try { return (string)this["ohmakt"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohmakt' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohmakt"] = value; }
            }

            public string ohcust
            {
                get
                {
                    try { return (string)this["ohcust"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohcust' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohcust"] = value; }
            }

            public string ohbadr
            {
                get
                {
                    try { return (string)this["ohbadr"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbadr' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbadr"] = value; }
            }

            public string ohbtel
            {
                get
                {
                    try { return (string)this["ohbtel"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbtel' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbtel"] = value; }
            }

            public string ohtinv
            {
                get
                {
                    try { return (string)this["ohtinv"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohtinv' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohtinv"] = value; }
            }

            /// <summary>
            /// Unboxing DBNull to DateTime throws InvalidCastException, so an unset date reaches
            /// the caller as StrongTypingException, never as DateTime.MinValue.
            /// </summary>
            public DateTime ohcdat
            {
                get
                {
                    try { return (DateTime)this["ohcdat"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohcdat' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohcdat"] = value; }
            }

            public DateTime ohpdat
            {
                get
                {
                    try { return (DateTime)this["ohpdat"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohpdat' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohpdat"] = value; }
            }

            /// <summary>
            /// The Guid getters behave like the DateTime ones: an unset key throws rather than
            /// returning Guid.Empty.
            /// </summary>
            public Guid ohguid
            {
                get
                {
                    try { return (Guid)this["ohguid"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohguid' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohguid"] = value; }
            }

            public string ohdmsg
            {
                get
                {
                    try { return (string)this["ohdmsg"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohdmsg' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohdmsg"] = value; }
            }

            public DateTime ohodat
            {
                get
                {
                    try { return (DateTime)this["ohodat"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohodat' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohodat"] = value; }
            }

            public DateTime ohtdat
            {
                get
                {
                    try { return (DateTime)this["ohtdat"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohtdat' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohtdat"] = value; }
            }

            public Guid ohrgid
            {
                get
                {
                    try { return (Guid)this["ohrgid"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohrgid' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohrgid"] = value; }
            }

            public Guid ohbgid
            {
                get
                {
                    try { return (Guid)this["ohbgid"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbgid' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbgid"] = value; }
            }

            public string ohiden
            {
                get
                {
                    try { return (string)this["ohiden"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohiden' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohiden"] = value; }
            }

            public string ohbFna
            {
                get
                {
                    try { return (string)this["ohbFna"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbFna' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbFna"] = value; }
            }

            public string ohbLna
            {
                get
                {
                    try { return (string)this["ohbLna"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbLna' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbLna"] = value; }
            }

            public string ohbcnt
            {
                get
                {
                    try { return (string)this["ohbcnt"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbcnt' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbcnt"] = value; }
            }

            public string ohbsta
            {
                get
                {
                    try { return (string)this["ohbsta"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbsta' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbsta"] = value; }
            }

            public string ohbzip
            {
                get
                {
                    try { return (string)this["ohbzip"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbzip' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbzip"] = value; }
            }

            public string ohbrmk
            {
                get
                {
                    try { return (string)this["ohbrmk"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbrmk' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbrmk"] = value; }
            }

            public string ohboxt
            {
                get
                {
                    try { return (string)this["ohboxt"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohboxt' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohboxt"] = value; }
            }

            public string ohbran
            {
                get
                {
                    try { return (string)this["ohbran"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohbran' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohbran"] = value; }
            }

            public string ohcard
            {
                get
                {
                    try { return (string)this["ohcard"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohcard' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohcard"] = value; }
            }

            public string ohepvd
            {
                get
                {
                    try { return (string)this["ohepvd"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohepvd' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohepvd"] = value; }
            }

            /// <summary>
            /// ohmdsc is the one decimal column of esordh with a typed property here. Reading it
            /// while it is DBNull throws like the others.
            /// </summary>
            public decimal ohmdsc
            {
                get
                {
                    try { return (decimal)this["ohmdsc"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohmdsc' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohmdsc"] = value; }
            }

            public string ohsinv
            {
                get
                {
                    try { return (string)this["ohsinv"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohsinv' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohsinv"] = value; }
            }

            public string ohsout
            {
                get
                {
                    try { return (string)this["ohsout"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohsout' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohsout"] = value; }
            }

            public string ohtran
            {
                get
                {
                    try { return (string)this["ohtran"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohtran' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohtran"] = value; }
            }

            public string ohuser
            {
                get
                {
                    try { return (string)this["ohuser"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohuser' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohuser"] = value; }
            }

            public string ohvcad
            {
                get
                {
                    try { return (string)this["ohvcad"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohvcad' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohvcad"] = value; }
            }

            public Guid ohvcif
            {
                get
                {
                    try { return (Guid)this["ohvcif"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ohvcif' in table 'esordh' is DBNull.", e); }
                }
                set { this["ohvcif"] = value; }
            }

            /// <summary>
            /// Any cell whose value cannot be unboxed to Guid, which here is only DBNull, ends in
            /// the same StrongTypingException.
            /// </summary>
            public Guid rowguid
            {
                get
                {
                    try { return (Guid)this["rowguid"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'rowguid' in table 'esordh' is DBNull.", e); }
                }
                set { this["rowguid"] = value; }
            }
        }

        [Serializable]
        public partial class esorddDataTable : TypedTableBase<esorddRow>
        {
            /// <summary>
            /// Line table of an order. odtxnt is the column esorddTableAdapter filters on, so
            /// GetData returns every line of one order, in the order the database yields them.
            /// </summary>
            public esorddDataTable()
            {
                this.TableName = "esordd";
                this.Columns.Add("odtxnt", typeof(string));
                // odline and odquty are int columns. A decimal or text value assigned to them is
                // converted by the DataRow, and text that does not parse throws.
                this.Columns.Add("odline", typeof(int));
                this.Columns.Add("odskun", typeof(string));
                this.Columns.Add("odquty", typeof(int));
                this.Columns.Add("odfpri", typeof(decimal));
                this.Columns.Add("odamnt", typeof(decimal));
                this.Columns.Add("odgtyp", typeof(string));
                this.Columns.Add("odtype", typeof(string));
                this.Columns.Add("odbran", typeof(string));
                this.Columns.Add("odmakt", typeof(string));
                this.Columns.Add("odopri", typeof(decimal));
                this.Columns.Add("odppri", typeof(decimal));
                this.Columns.Add("odnpri", typeof(decimal));
                this.Columns.Add("odship", typeof(string));
                this.Columns.Add("odprom", typeof(string));
                this.Columns.Add("odmdis", typeof(string));
                this.Columns.Add("odupnt", typeof(decimal));
                this.Columns.Add("odspnt", typeof(decimal));
            }

            /// <summary>
            /// Counts rows as they stand in Rows, with Deleted rows counted until changes are
            /// accepted.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            public esorddRow this[int index]
            {
                get { return (esorddRow)this.Rows[index]; }
            }

            /// <summary>
            /// The new row is detached and all DBNull. After Rows.Add it is Added, and Update
            /// inserts only its non-null columns.
            /// </summary>
            public esorddRow NewesorddRow()
            {
                return (esorddRow)this.NewRow();
            }

            /// <summary>
            /// Makes Merge in Fill produce esorddRow objects, so the indexer's cast holds for rows
            /// that were read as well as for rows that were added.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new esorddRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(esorddRow);
            }
        }

        public partial class esorddRow : DataRow
        {
            /// <summary>
            /// Only the constructor is declared for this row class. Columns are read and written by
            /// name, through this["odskun"] and the like.
            /// </summary>
            internal esorddRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        [Serializable]
        public partial class esordpDataTable : TypedTableBase<esordpRow>
        {
            /// <summary>
            /// Payments of an order, read by optxnt. The three amount columns are decimal, and
            /// oppaym is text.
            /// </summary>
            public esordpDataTable()
            {
                this.TableName = "esordp";
                this.Columns.Add("optxnt", typeof(string));
                this.Columns.Add("opamnt", typeof(decimal));
                this.Columns.Add("opship", typeof(decimal));
                this.Columns.Add("opcoup", typeof(decimal));
                this.Columns.Add("oppaym", typeof(string));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public esordpRow this[int index]
            {
                get { return (esordpRow)this.Rows[index]; }
            }

            /// <summary>
            /// The same pattern as every NewXRow here: a detached, all-DBNull row that must be
            /// added to the table before Update sees it.
            /// </summary>
            public esordpRow NewesordpRow()
            {
                return (esordpRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new esordpRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(esordpRow);
            }
        }

        public partial class esordpRow : DataRow
        {
            internal esordpRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        [Serializable]
        public partial class esordiDataTable : TypedTableBase<esordiRow>
        {
            /// <summary>
            /// Property rows of an order. oitxnt is the key that esordiTableAdapter filters on.
            /// </summary>
            public esordiDataTable()
            {
                this.TableName = "esordi";
                this.Columns.Add("oitxnt", typeof(string));
                // oiprop and oivalu are the pair that ShowSuningDiffSales in UMStatementBLL
                // matches against, with oiprop 'CREFE' and oivalu an order id.
                this.Columns.Add("oiprop", typeof(string));
                this.Columns.Add("oivalu", typeof(string));
                this.Columns.Add("oicdat", typeof(DateTime));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public esordiRow this[int index]
            {
                get { return (esordiRow)this.Rows[index]; }
            }

            public esordiRow NewesordiRow()
            {
                return (esordiRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new esordiRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(esordiRow);
            }
        }

        public partial class esordiRow : DataRow
        {
            internal esordiRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        [Serializable]
        public partial class esordlDataTable : TypedTableBase<esordlRow>
        {
            /// <summary>
            /// Log rows of an order. They are read by oltxnt, not by their Guid column olguid, so
            /// GetData returns every log row of one order.
            /// </summary>
            public esordlDataTable()
            {
                this.TableName = "esordl";
                this.Columns.Add("olguid", typeof(Guid));
                this.Columns.Add("oltxnt", typeof(string));
                this.Columns.Add("olbran", typeof(string));
                this.Columns.Add("olmakt", typeof(string));
                this.Columns.Add("olrmrk", typeof(string));
                this.Columns.Add("oluser", typeof(string));
                this.Columns.Add("olflag", typeof(string));
                // oltype is int and olcdat is DateTime. Values copied in from another row keep
                // their type, because both tables declare the same columns.
                this.Columns.Add("oltype", typeof(int));
                this.Columns.Add("olcdat", typeof(DateTime));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public esordlRow this[int index]
            {
                get { return (esordlRow)this.Rows[index]; }
            }

            public esordlRow NewesordlRow()
            {
                return (esordlRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new esordlRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(esordlRow);
            }
        }

        public partial class esordlRow : DataRow
        {
            internal esordlRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        [Serializable]
        public partial class esrcivDataTable : TypedTableBase<esrcivRow>
        {
            /// <summary>
            /// esrciv is read by rcguid, a Guid. Its adapter's GetData therefore takes a Guid, and
            /// returns at most the rows carrying that exact value.
            /// </summary>
            public esrcivDataTable()
            {
                this.TableName = "esrciv";
                this.Columns.Add("rcguid", typeof(Guid));
                this.Columns.Add("rcckey", typeof(Guid));
                // rcckey and rclkey are Guid columns, read and written like the others. Update
                // inserts them only when they are set.
                this.Columns.Add("rclkey", typeof(Guid));
                this.Columns.Add("rcfnam", typeof(string));
                this.Columns.Add("rcmnam", typeof(string));
                this.Columns.Add("rclnam", typeof(string));
                this.Columns.Add("rcbtim", typeof(string));
                this.Columns.Add("rcltyp", typeof(string));
                this.Columns.Add("rcrmrk", typeof(string));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public esrcivRow this[int index]
            {
                get { return (esrcivRow)this.Rows[index]; }
            }

            public esrcivRow NewesrcivRow()
            {
                return (esrcivRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new esrcivRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(esrcivRow);
            }
        }

        public partial class esrcivRow : DataRow
        {
            internal esrcivRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        [Serializable]
        public partial class mfcontDataTable : TypedTableBase<mfcontRow>
        {
            /// <summary>
            /// mfcont is read by ctckey. The remaining columns are all text, so any value assigned
            /// is stored through its string form.
            /// </summary>
            public mfcontDataTable()
            {
                this.TableName = "mfcont";
                this.Columns.Add("ctckey", typeof(Guid));
                this.Columns.Add("ctmail", typeof(string));
                this.Columns.Add("ctim", typeof(string));
                this.Columns.Add("ctmobi", typeof(string));
                this.Columns.Add("ctmare", typeof(string));
                this.Columns.Add("ctmcnt", typeof(string));
                this.Columns.Add("cttel1", typeof(string));
                this.Columns.Add("ctare1", typeof(string));
                this.Columns.Add("ctcnt1", typeof(string));
                this.Columns.Add("cttel2", typeof(string));
                this.Columns.Add("ctare2", typeof(string));
                this.Columns.Add("ctcnt2", typeof(string));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public mfcontRow this[int index]
            {
                get { return (mfcontRow)this.Rows[index]; }
            }

            public mfcontRow NewmfcontRow()
            {
                return (mfcontRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new mfcontRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(mfcontRow);
            }
        }

        public partial class mfcontRow : DataRow
        {
            internal mfcontRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        [Serializable]
        public partial class mflocaDataTable : TypedTableBase<mflocaRow>
        {
            /// <summary>
            /// mfloca is read by lolkey. locity is the one int column, and a text value that does
            /// not parse as an int throws when set.
            /// </summary>
            public mflocaDataTable()
            {
                this.TableName = "mfloca";
                this.Columns.Add("lolkey", typeof(Guid));
                this.Columns.Add("locity", typeof(int));
                this.Columns.Add("lozipc", typeof(string));
                this.Columns.Add("loaddr", typeof(string));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public mflocaRow this[int index]
            {
                get { return (mflocaRow)this.Rows[index]; }
            }

            public mflocaRow NewmflocaRow()
            {
                return (mflocaRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new mflocaRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(mflocaRow);
            }
        }

        public partial class mflocaRow : DataRow
        {
            internal mflocaRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        [Serializable]
        public partial class eslcdiDataTable : TypedTableBase<eslcdiRow>
        {
            /// <summary>
            /// eslcdi has only its key ldlkey and the int lddist. A row whose lddist is unset is
            /// inserted with ldlkey alone.
            /// </summary>
            public eslcdiDataTable()
            {
                this.TableName = "eslcdi";
                this.Columns.Add("ldlkey", typeof(Guid));
                this.Columns.Add("lddist", typeof(int));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public eslcdiRow this[int index]
            {
                get { return (eslcdiRow)this.Rows[index]; }
            }

            public eslcdiRow NeweslcdiRow()
            {
                return (eslcdiRow)this.NewRow();
            }

            /// <summary>
            /// As in every table here, this override makes Merge build typed rows, so eslcdiRow
            /// casts hold for rows read by the adapter.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new eslcdiRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(eslcdiRow);
            }
        }

        public partial class eslcdiRow : DataRow
        {
            internal eslcdiRow(DataRowBuilder rb) : base(rb)
            {
            }
        }
    }
}

namespace UnionMallEntity.EsOrderDSTableAdapters
{
    /// <summary>
    /// What the TableAdapters of EsOrderDS share: GetData reads the rows of one order (or of one
    /// key) from the ERP table, Update inserts the added rows.
    /// </summary>
    public abstract class EsOrderTableAdapter
    {
        /// <summary>
        /// Stays null until set. While null, the getter falls back to DBClient.DefaultConnection,
        /// so each adapter reads and writes on that default connection.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// The ERP table name is pasted into the SQL text of Fill and Update. Overrides must
        /// therefore return fixed table names, never input.
        /// </summary>
        protected abstract string DbTable { get; }

        protected abstract string KeyColumn { get; }

        /// <summary>
        /// The getter is evaluated on each call to Fill or Update. Setting it between calls moves
        /// later reads or inserts to another database, and setting null returns to the default.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString ?? DBClient.DefaultConnection; }
            set { connectionString = value; }
        }

        /// <summary>
        /// Fills a typed table with every row whose key column equals key. The key is sent as a
        /// parameter, so its SqlDbType follows its .NET type: string for the order keys, Guid for
        /// the others.
        /// </summary>
        protected void Fill(DataTable table, object key)
        {
            List<string> cols = new List<string>();
            foreach (DataColumn c in table.Columns)
                cols.Add(c.ColumnName.ToLower() + " as \"" + c.ColumnName + "\"");
            // Takes the first result table, which the single select produces. When nothing
            // matches, it has the columns but no rows, and the typed table stays empty.
            DataTable read = DBClient.GetDBData("select " + string.Join(",", cols.ToArray()) + " from " + DbTable + " where " + KeyColumn + " = @key",
                new SqlParameter[] { new SqlParameter("@key", key) }, ConnectionString).Tables[0];
            // None of these tables has a primary key, so Merge appends every read row instead of
            // matching it to existing ones. Calling Fill twice on one table would hold each row
            // twice; GetData avoids this by passing a new table each time.
            table.Merge(read);
            // Marks the merged rows Unchanged. Without this step they would stay Added, and an
            // Update on the same table would insert them back into the table they came from.
            table.AcceptChanges();
        }

        /// <summary>
        /// Inserts the added rows of the table into the ERP table.
        /// </summary>
        public int Update(DataTable dataTable)
        {
            // Sums the value NonQuery returns for each insert, and is 0 when no row is Added.
            int n = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                // Only Added rows are written. Modified rows are not updated and Deleted rows are
                // not deleted in the database, yet AcceptChanges below still clears their state.
                if (row.RowState != DataRowState.Added)
                    continue;
                List<string> cols = new List<string>();
                List<string> names = new List<string>();
                List<SqlParameter> paras = new List<SqlParameter>();
                foreach (DataColumn c in dataTable.Columns)
                {
                    // A DBNull cell is left out of both the column list and the values, so the
                    // database's own default applies. For example, with ohtxnt and ohfrom set and
                    // ohstat null, the insert names ohtxnt and ohfrom only.
                    if (row.IsNull(c))
                        continue;
                    cols.Add(c.ColumnName.ToLower());
                    // Parameter names are numbered by how many values were kept so far, not by
                    // column position. In the example above, ohtxnt gets @p0 and ohfrom gets @p1,
                    // with no gap where ohstat was skipped.
                    names.Add("@p" + paras.Count);
                    paras.Add(new SqlParameter("@p" + paras.Count, row[c]));
                }
                // One insert per row, each in its own call. The column names are lower-cased, to
                // match the table as Fill reads it.
                n += DBClient.NonQuery("insert into " + DbTable + "(" + string.Join(",", cols.ToArray()) + ") values(" + string.Join(",", names.ToArray()) + ")", paras.ToArray(), ConnectionString);
            }
            // Afterwards every remaining row is Unchanged and Deleted rows leave the table, so a
            // second Update writes nothing. If an insert throws, this line is not reached and
            // every row keeps its Added state, including rows already inserted, so calling Update
            // again inserts those a second time.
            dataTable.AcceptChanges();
            return n;
        }
    }

    public partial class esordhTableAdapter : EsOrderTableAdapter
    {
        /// <summary>
        /// Maps this adapter to the ERP order header table. Fill and Update build their SQL from
        /// this name.
        /// </summary>
        protected override string DbTable
        {
            get { return "esordh"; }
        }

        /// <summary>
        /// Headers are read by ohtxnt. GetData(key) returns the header rows of one order, usually
        /// one, or none when the key is unknown.
        /// </summary>
        protected override string KeyColumn
        {
            get { return "ohtxnt"; }
        }

        /// <summary>
        /// Each call returns a new table filled by Fill, so results of earlier calls never
        /// accumulate in it. Its rows are Unchanged.
        /// </summary>
        public EsOrderDS.esordhDataTable GetData(string key)
        {
            EsOrderDS.esordhDataTable dt = new EsOrderDS.esordhDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class esorddTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordd"; }
        }

        protected override string KeyColumn
        {
            get { return "odtxnt"; }
        }

        /// <summary>
        /// Every line of the order comes back in one call. Copying them to another database needs
        /// them added as new rows there before Update.
        /// </summary>
        public EsOrderDS.esorddDataTable GetData(string key)
        {
            EsOrderDS.esorddDataTable dt = new EsOrderDS.esorddDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class esordpTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordp"; }
        }

        protected override string KeyColumn
        {
            get { return "optxnt"; }
        }

        public EsOrderDS.esordpDataTable GetData(string key)
        {
            EsOrderDS.esordpDataTable dt = new EsOrderDS.esordpDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class esordiTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordi"; }
        }

        protected override string KeyColumn
        {
            get { return "oitxnt"; }
        }

        /// <summary>
        /// All property rows of the order, for every oiprop, are returned together.
        /// </summary>
        public EsOrderDS.esordiDataTable GetData(string key)
        {
            EsOrderDS.esordiDataTable dt = new EsOrderDS.esordiDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class esordlTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "esordl"; }
        }

        protected override string KeyColumn
        {
            get { return "oltxnt"; }
        }

        public EsOrderDS.esordlDataTable GetData(string key)
        {
            EsOrderDS.esordlDataTable dt = new EsOrderDS.esordlDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class esrcivTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "esrciv"; }
        }

        /// <summary>
        /// Keyed by a Guid, unlike the order tables. The caller passes the receiver's Guid, not an
        /// order id.
        /// </summary>
        protected override string KeyColumn
        {
            get { return "rcguid"; }
        }

        public EsOrderDS.esrcivDataTable GetData(Guid key)
        {
            EsOrderDS.esrcivDataTable dt = new EsOrderDS.esrcivDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class mfcontTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "mfcont"; }
        }

        protected override string KeyColumn
        {
            get { return "ctckey"; }
        }

        public EsOrderDS.mfcontDataTable GetData(Guid key)
        {
            EsOrderDS.mfcontDataTable dt = new EsOrderDS.mfcontDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class mflocaTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "mfloca"; }
        }

        protected override string KeyColumn
        {
            get { return "lolkey"; }
        }

        /// <summary>
        /// Reads the address rows with this lolkey, or returns an empty table when none exist.
        /// </summary>
        public EsOrderDS.mflocaDataTable GetData(Guid key)
        {
            EsOrderDS.mflocaDataTable dt = new EsOrderDS.mflocaDataTable();
            Fill(dt, key);
            return dt;
        }
    }

    public partial class eslcdiTableAdapter : EsOrderTableAdapter
    {
        protected override string DbTable
        {
            get { return "eslcdi"; }
        }

        protected override string KeyColumn
        {
            get { return "ldlkey"; }
        }

        /// <summary>
        /// Like every GetData here, it returns a new typed table whose rows, if any, are Unchanged.
        /// </summary>
        public EsOrderDS.eslcdiDataTable GetData(Guid key)
        {
            EsOrderDS.eslcdiDataTable dt = new EsOrderDS.eslcdiDataTable();
            Fill(dt, key);
            return dt;
        }
    }

}
