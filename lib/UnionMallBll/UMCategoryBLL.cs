using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallEntity;

namespace UnionMallBll
{
    /// <summary>
    /// The malls' categories (the maker's UnionMallBll), written from their callers. A site keeps
    /// two kinds of category in um_category: type 0, the mall's own category tree, and type 1, the
    /// shop's (customer) categories. um_stylecategory says which categories of a site a style is put in.
    /// </summary>
    public class UMCategoryBLL
    {
        private static readonly UMCategoryBLL instance = new UMCategoryBLL();

        public static UMCategoryBLL Instance
        {
            get { return instance; }
        }

        private static DataTable Query(string sql, params SqlParameter[] paras)
        {
            return DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn).Tables[0];
        }

        private static List<string> Column(DataTable dt)
        {
            List<string> list = new List<string>();
            foreach (DataRow r in dt.Rows)
                list.Add(r[0].ToString());
            return list;
        }

        /// <summary>
        /// The style's categories of one type on the site (only those the site still has), first put first.
        /// </summary>
        private static DataTable StyleCategories(string site, string styleID, int categoryType)
        {
            return Query("select c.categoryid, c.categoryname from um_stylecategory s"
                + " join um_category c on c.site = s.site and c.categoryid = s.categoryid and c.categorytype = s.categorytype"
                + " where s.site = @site and s.styleid = @styleid and s.categorytype = @categorytype order by s.createtime, c.categoryid",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID), new SqlParameter("@categorytype", categoryType));
        }

        /// <summary>
        /// The mall category (type 0) the style is put in on the site; empty when it has none.
        /// </summary>
        public string GetItemDefaultCategory(string site, string styleID)
        {
            DataTable dt = StyleCategories(site, styleID, 0);
            return dt.Rows.Count == 0 ? string.Empty : dt.Rows[0]["categoryid"].ToString();
        }

        /// <summary>
        /// The shop categories (type 1) of the style on the site, joined by commas.
        /// </summary>
        public string GetItemCustomerCategory(string site, string styleID)
        {
            return string.Join(",", GetItemCustomerCategoryList(site, styleID).ToArray());
        }

        public List<string> GetItemCustomerCategoryList(string site, string styleID)
        {
            return Column(StyleCategories(site, styleID, 1));
        }

        /// <summary>
        /// The names of the style's shop categories, joined by commas.
        /// </summary>
        public string GetItemCustomerCategoryName(string site, string styleID)
        {
            return GetItemCustomerCategoryName(site, styleID, 1);
        }

        /// <summary>
        /// The names of the style's categories of the given type, joined by commas.
        /// </summary>
        public string GetItemCustomerCategoryName(string site, string styleID, int categoryType)
        {
            List<string> names = new List<string>();
            foreach (DataRow r in StyleCategories(site, styleID, categoryType).Rows)
                names.Add(r["categoryname"].ToString());
            return string.Join(",", names.ToArray());
        }

        /// <summary>
        /// The ids of the style's categories of the given type on the site.
        /// </summary>
        public List<string> GetCategoryList(string site, string styleID, int categoryType)
        {
            return Column(StyleCategories(site, styleID, categoryType));
        }

        /// <summary>
        /// The top (root) category above the style's category of the given type; empty when it has none.
        /// </summary>
        public string GetTopCategory(string site, string styleID, int categoryType)
        {
            DataTable dt = StyleCategories(site, styleID, categoryType);
            if (dt.Rows.Count == 0)
                return string.Empty;
            object top = DBClient.GetScalar("with recursive up as ("
                + " select categoryid, parentid, 0 as depth from um_category where site = @site and categorytype = @categorytype and categoryid = @categoryid"
                + " union all select c.categoryid, c.parentid, up.depth + 1 from um_category c join up on c.categoryid = up.parentid"
                + " where c.site = @site and c.categorytype = @categorytype and up.depth < 20)"
                + " select categoryid from up order by depth desc limit 1",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@categorytype", categoryType), new SqlParameter("@categoryid", dt.Rows[0]["categoryid"].ToString()) },
                UMTools.tiger13eshopconn);
            return top == null ? string.Empty : top.ToString();
        }

        /// <summary>
        /// The site's categories of the given type.
        /// </summary>
        public UMProductDS.UMCategoryDataTable GetCategory(string site, int categoryType)
        {
            DataTable dt = Query("select site as \"Site\", categoryid as \"CategoryID\", categoryname as \"CategoryName\", categorytype as \"CategoryType\","
                + " case when isparent then 'Y' else 'N' end as \"IsParent\", parentid as \"ParentID\", eshopcategoryid as \"EshopCategoryID\","
                + " isroot as \"IsRoot\", ucvisb as \"ucvisb\" from um_category where site = @site and categorytype = @categorytype order by categoryid",
                new SqlParameter("@site", site), new SqlParameter("@categorytype", categoryType));
            UMProductDS.UMCategoryDataTable table = new UMProductDS.UMCategoryDataTable();
            UMTools.FillTable(table, dt);
            return table;
        }

        /// <summary>
        /// Adds a category of the site; one the site already has is left as it is.
        /// </summary>
        public void InsertCategory(string site, string categoryID, string categoryName, int categoryType, bool isParent, string parentID)
        {
            DBClient.NonQuery("insert into um_category (site, categoryid, categoryname, categorytype, isparent, parentid, isroot)"
                + " values (@site, @categoryid, @categoryname, @categorytype, @isparent, @parentid, @isroot) on conflict (site, categoryid, categorytype) do nothing",
                CategoryParas(site, categoryID, categoryName, categoryType, isParent, parentID), UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// Adds a category of the site, or renames and moves the one it already has.
        /// </summary>
        public void InsertUpdateCategory(string site, string categoryID, string categoryName, int categoryType, bool isParent, string parentID)
        {
            DBClient.NonQuery("insert into um_category (site, categoryid, categoryname, categorytype, isparent, parentid, isroot)"
                + " values (@site, @categoryid, @categoryname, @categorytype, @isparent, @parentid, @isroot) on conflict (site, categoryid, categorytype)"
                + " do update set categoryname = excluded.categoryname, isparent = excluded.isparent, parentid = excluded.parentid, isroot = excluded.isroot",
                CategoryParas(site, categoryID, categoryName, categoryType, isParent, parentID), UMTools.tiger13eshopconn);
        }

        private static SqlParameter[] CategoryParas(string site, string categoryID, string categoryName, int categoryType, bool isParent, string parentID)
        {
            // A category without a parent (empty or 0) is a root of the tree.
            bool root = string.IsNullOrEmpty(parentID) || parentID == "0";
            return new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID),
                new SqlParameter("@categoryname", (object)categoryName ?? DBNull.Value), new SqlParameter("@categorytype", categoryType),
                new SqlParameter("@isparent", isParent), new SqlParameter("@parentid", parentID ?? ""), new SqlParameter("@isroot", root ? "Y" : "N") };
        }

        /// <summary>
        /// The leaf categories of the site's mall tree: those no category names as its parent.
        /// </summary>
        public List<string> GetSiteChildCatg(string site)
        {
            return Column(Query("select c.categoryid from um_category c where c.site = @site and c.categorytype = 0 and coalesce(c.ucvisb, 'Y') <> 'N'"
                + " and not exists (select 1 from um_category p where p.site = c.site and p.categorytype = 0 and p.parentid = c.categoryid) order by c.categoryid",
                new SqlParameter("@site", site)));
        }

        /// <summary>
        /// The categories of the site's mall tree that sit under another category.
        /// </summary>
        public List<string> GetSiteSubCatg(string site)
        {
            return Column(Query("select categoryid from um_category where site = @site and categorytype = 0 and coalesce(ucvisb, 'Y') <> 'N'"
                + " and coalesce(parentid, '') not in ('', '0') order by categoryid",
                new SqlParameter("@site", site)));
        }

        /// <summary>
        /// Keeps the product schema (rule xml) that the mall gives for a category.
        /// </summary>
        public void SaveTaobaoProductRule(string categoryID, string productRule)
        {
            DBClient.NonQuery("insert into um_categoryrule (categoryid, productrule, updatetime) values (@categoryid, @productrule, now())"
                + " on conflict (categoryid) do update set productrule = excluded.productrule, updatetime = now()",
                new SqlParameter[] { new SqlParameter("@categoryid", categoryID), new SqlParameter("@productrule", (object)productRule ?? DBNull.Value) },
                UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// Keeps the item schema that the mall gives for a product of a category.
        /// </summary>
        public void SaveTaobaoItemRule(string productID, string categoryID, string itemRule)
        {
            DBClient.NonQuery("insert into um_categoryrule (categoryid, productid, itemrule, updatetime) values (@categoryid, @productid, @itemrule, now())"
                + " on conflict (categoryid) do update set productid = excluded.productid, itemrule = excluded.itemrule, updatetime = now()",
                new SqlParameter[] { new SqlParameter("@categoryid", categoryID), new SqlParameter("@productid", productID), new SqlParameter("@itemrule", (object)itemRule ?? DBNull.Value) },
                UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The categories that have a product schema kept, with it; a site limits them to the
        /// categories of that site, an empty one takes all.
        /// </summary>
        public DataTable GetTmallProductRule(string site)
        {
            return Query("select r.categoryid as \"CategoryID\", r.productid as \"ProductID\", r.productrule as \"ProductRule\", r.itemrule as \"ItemRule\""
                + " from um_categoryrule r where r.productrule is not null and (@site = '' or exists (select 1 from um_category c where c.site = @site and c.categoryid = r.categoryid))"
                + " order by r.categoryid",
                new SqlParameter("@site", site ?? ""));
        }

        /// <summary>
        /// The gender, main and sub category chosen for a style on Amazon.
        /// </summary>
        public DataTable GetAmazonCategory(string styleID)
        {
            return Query("select styleid, sex, sexdesc, cgid, cgiddesc, scgid, scgiddesc from um_amazoncategory where styleid = @styleid",
                new SqlParameter("@styleid", styleID));
        }
    }
}
