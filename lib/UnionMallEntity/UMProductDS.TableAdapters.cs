/*
 * Runs one parameterized query for the categories of a site and category type, ordered by category
 * ID. Each result row is copied, column by column, into a typed UMCategory row whose column names
 * match the query's aliases. GetData does the same into a new table.
 */
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallEntity.UMProductDSTableAdapters
{
    /// <summary>
    /// TableAdapter of UMProductDS.UMCategory (the maker's UnionMallEntity): fills the table with the
    /// categories of a site and type from the ERP database.
    /// </summary>
    public partial class UMCategoryTableAdapter
    {
        public int Fill(UMProductDS.UMCategoryDataTable dataTable, string site, int categoryType)
        {
            // The aliases must match the typed table's column names, because values are copied by
            // name. IsParent is turned into 'Y' or 'N' here.
            DataTable dt = DBClient.GetDBData("select site as \"Site\", categoryid as \"CategoryID\", categoryname as \"CategoryName\", categorytype as \"CategoryType\","
                + " case when isparent then 'Y' else 'N' end as \"IsParent\", parentid as \"ParentID\", eshopcategoryid as \"EshopCategoryID\","
                + " isroot as \"IsRoot\", ucvisb as \"ucvisb\" from um_category where site = @site and categorytype = @categorytype order by categoryid",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@categorytype", categoryType) }, DBClient.DefaultConnection).Tables[0];
            foreach (DataRow r in dt.Rows)
            {
                UMProductDS.UMCategoryRow row = dataTable.NewUMCategoryRow();
                foreach (DataColumn c in dt.Columns)
                {
                    // Null fields are skipped, so the typed column keeps DBNull and its Is...Null
                    // check returns true.
                    if (r[c] != System.DBNull.Value)
                        row[c.ColumnName] = r[c];
                }
                dataTable.AddUMCategoryRow(row);
            }
            return dt.Rows.Count;
        }

        public UMProductDS.UMCategoryDataTable GetData(string site, int categoryType)
        {
            UMProductDS.UMCategoryDataTable dataTable = new UMProductDS.UMCategoryDataTable();
            // Fill appends to the table, so this new table holds only this query's rows.
            this.Fill(dataTable, site, categoryType);
            return dataTable;
        }
    }
}
