/*
 * Holds contacts in a typed DataSet with one Contact table keyed by a Guid. It pairs that DataSet
 * with a table adapter that gives the database table mfcont, maps each DataSet column to a
 * database column, and names the key. The DataSet constructor builds the table, and the table
 * constructor defines its twelve columns and primary key. ContactRow reads and writes those
 * columns by name through typed casts. The adapter's three overrides give this mapping to its base
 * class EShopTableAdapter. Rows made with NewContactRow become part of the table only after they
 * are passed to Rows.Add.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Entity
{
    /// <summary>
    /// Typed DataSet of contacts (the maker's Tiger.EShop.Entity), written from its callers: the buyer of an order (mfcont).
    /// </summary>
    [Serializable]
    public partial class ContactDS : DataSet
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so the Contact property always returns
        /// the same instance that sits in Tables.
        /// </summary>
        private ContactDataTable tableContact;

        public ContactDS()
        {
            this.DataSetName = "ContactDS";
            // The table's constructor has already defined its columns and primary key by the time
            // the table joins Tables.
            this.tableContact = new ContactDataTable();
            this.Tables.Add(this.tableContact);
        }

        public ContactDataTable Contact
        {
            get { return this.tableContact; }
        }

        [Serializable]
        public partial class ContactDataTable : TypedTableBase<ContactRow>
        {
            public ContactDataTable()
            {
                this.TableName = "Contact";
                // These names are the strings each ContactRow property indexes by and the
                // left-hand entries of the adapter's ColumnMap. A rename has to be made in all
                // three places to keep them in step.
                this.Columns.Add("ContactGUID", typeof(Guid));
                this.Columns.Add("EmailAddress", typeof(string));
                this.Columns.Add("IM", typeof(string));
                this.Columns.Add("Mobile", typeof(string));
                this.Columns.Add("MobileAreaPerfix", typeof(string));
                this.Columns.Add("MobileCountryPerfix", typeof(string));
                this.Columns.Add("PrimaryTelephone", typeof(string));
                this.Columns.Add("PrimaryTelephoneAreaPerfix", typeof(string));
                this.Columns.Add("PrimaryTelephoneCountryPerfix", typeof(string));
                this.Columns.Add("SecondaryTelephone", typeof(string));
                this.Columns.Add("SecondaryTelephoneAreaPerfix", typeof(string));
                this.Columns.Add("SecondaryTelephoneCountryPerfix", typeof(string));
                // Setting the primary key makes ContactGUID disallow DBNull and requires each
                // value to be unique. Adding a row with no ContactGUID throws
                // NoNullAllowedException. Adding a second row with a Guid already in the table
                // throws ConstraintException.
                this.PrimaryKey = new DataColumn[] { this.Columns["ContactGUID"] };
            }

            /// <summary>
            /// Rows.Count includes rows marked Deleted until AcceptChanges removes them, so this
            /// can be larger than the number of live contacts.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// An index outside 0 to Count - 1 throws IndexOutOfRangeException. The cast holds
            /// because NewRowFromBuilder makes every row in this table a ContactRow.
            /// </summary>
            public ContactRow this[int index]
            {
                get { return (ContactRow)this.Rows[index]; }
            }

            /// <summary>
            /// The returned row is detached: its columns are DBNull, it is not counted, and
            /// FindByContactGUID cannot reach it until it is set up and passed to Rows.Add.
            /// </summary>
            public ContactRow NewContactRow()
            {
                return (ContactRow)this.NewRow();
            }

            /// <summary>
            /// Searches through the primary key index. When no row has that Guid, Rows.Find returns
            /// null and the cast passes the null through, so callers must test the result.
            /// </summary>
            public ContactRow FindByContactGUID(Guid contactGUID)
            {
                return (ContactRow)this.Rows.Find(new object[] { contactGUID });
            }

            /// <summary>
            /// DataTable calls this for every row it creates, whether the row comes from NewRow or
            /// from loading data. This is what keeps the ContactRow casts in this class valid.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ContactRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ContactRow);
            }
        }

        public partial class ContactRow : DataRow
        {
            /// <summary>
            /// Internal, so code outside the assembly can only get a ContactRow through the table's
            /// row factory.
            /// </summary>
            internal ContactRow(DataRowBuilder rb) : base(rb)
            {
            }

            public Guid ContactGUID
            {
                get
                {
                    // A DBNull value fails the unboxing cast, as it does on a fresh NewContactRow.
                    // The InvalidCastException is rethrown as StrongTypingException with the
                    // original kept as the inner exception.
                    try { return (Guid)this["ContactGUID"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'ContactGUID' in table 'Contact' is DBNull.", e); }
                }
                // On a row already in the table this changes its key. A Guid equal to another
                // row's key throws ConstraintException.
                set { this["ContactGUID"] = value; }
            }

            public string EmailAddress
            {
                get
                {
                    // Every string getter here follows the same try and cast pattern. The row
                    // class has no IsNull helpers, so a caller that may meet DBNull checks IsNull
                    // with the column name before reading.
                    try { return (string)this["EmailAddress"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'EmailAddress' in table 'Contact' is DBNull.", e); }
                }
                set { this["EmailAddress"] = value; }
            }

            public string IM
            {
                get
                {
                    try { return (string)this["IM"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'IM' in table 'Contact' is DBNull.", e); }
                }
                set { this["IM"] = value; }
            }

            public string Mobile
            {
                get
                {
                    try { return (string)this["Mobile"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'Mobile' in table 'Contact' is DBNull.", e); }
                }
                set { this["Mobile"] = value; }
            }

            public string MobileAreaPerfix
            {
                get
                {
                    try { return (string)this["MobileAreaPerfix"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MobileAreaPerfix' in table 'Contact' is DBNull.", e); }
                }
                set { this["MobileAreaPerfix"] = value; }
            }

            public string MobileCountryPerfix
            {
                get
                {
                    try { return (string)this["MobileCountryPerfix"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'MobileCountryPerfix' in table 'Contact' is DBNull.", e); }
                }
                set { this["MobileCountryPerfix"] = value; }
            }

            public string PrimaryTelephone
            {
                get
                {
                    try { return (string)this["PrimaryTelephone"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PrimaryTelephone' in table 'Contact' is DBNull.", e); }
                }
                set { this["PrimaryTelephone"] = value; }
            }

            public string PrimaryTelephoneAreaPerfix
            {
                get
                {
                    try { return (string)this["PrimaryTelephoneAreaPerfix"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PrimaryTelephoneAreaPerfix' in table 'Contact' is DBNull.", e); }
                }
                set { this["PrimaryTelephoneAreaPerfix"] = value; }
            }

            public string PrimaryTelephoneCountryPerfix
            {
                get
                {
                    try { return (string)this["PrimaryTelephoneCountryPerfix"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'PrimaryTelephoneCountryPerfix' in table 'Contact' is DBNull.", e); }
                }
                set { this["PrimaryTelephoneCountryPerfix"] = value; }
            }

            public string SecondaryTelephone
            {
                get
                {
                    try { return (string)this["SecondaryTelephone"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SecondaryTelephone' in table 'Contact' is DBNull.", e); }
                }
                set { this["SecondaryTelephone"] = value; }
            }

            public string SecondaryTelephoneAreaPerfix
            {
                get
                {
                    try { return (string)this["SecondaryTelephoneAreaPerfix"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SecondaryTelephoneAreaPerfix' in table 'Contact' is DBNull.", e); }
                }
                set { this["SecondaryTelephoneAreaPerfix"] = value; }
            }

            public string SecondaryTelephoneCountryPerfix
            {
                get
                {
                    try { return (string)this["SecondaryTelephoneCountryPerfix"]; }
                    catch (InvalidCastException e) { throw new StrongTypingException("The value for column 'SecondaryTelephoneCountryPerfix' in table 'Contact' is DBNull.", e); }
                }
                set { this["SecondaryTelephoneCountryPerfix"] = value; }
            }
        }
    }
}

namespace Tiger.EShop.Entity.ContactDSTableAdapters
{
    /// <summary>
    /// Reads and writes the Contact rows in the ERP table mfcont.
    /// </summary>
    public partial class ContactTableAdapter : EShopTableAdapter
    {
        /// <summary>
        /// The name is returned as a fixed string on each call.
        /// </summary>
        protected override string DbTable
        {
            get { return "mfcont"; }
        }

        protected override string[] ColumnMap
        {
            get
            {
                // The array is a flat list read in pairs, with the DataSet column first and the
                // database column second. For example, entry 0 "ContactGUID" pairs with entry 1
                // "ctckey". The twelve DataTable columns therefore fill 24 entries in the same
                // order as the table constructor.
                return new string[] {
                    "ContactGUID", "ctckey",
                    "EmailAddress", "ctmail",
                    "IM", "ctim",
                    "Mobile", "ctmobi",
                    "MobileAreaPerfix", "ctmare",
                    "MobileCountryPerfix", "ctmcnt",
                    "PrimaryTelephone", "cttel1",
                    "PrimaryTelephoneAreaPerfix", "ctare1",
                    "PrimaryTelephoneCountryPerfix", "ctcnt1",
                    "SecondaryTelephone", "cttel2",
                    "SecondaryTelephoneAreaPerfix", "ctare2",
                    "SecondaryTelephoneCountryPerfix", "ctcnt2",
                };
            }
        }

        protected override string[] KeyColumns
        {
            // This holds the DataSet column name, not the database one; ColumnMap pairs it with
            // ctckey. It matches the single-column primary key set on ContactDataTable.
            get { return new string[] { "ContactGUID" }; }
        }
    }

}
