using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallEntity;

namespace UnionMallBll
{
    /// <summary>
    /// The malls' properties (the maker's UnionMallBll), written from their callers. A site keeps
    /// the properties of its categories in um_property and their values (options) in
    /// um_propertyoption; um_styleproperty holds the values a style has on a site, as an option id
    /// or, for an input property, as text.
    /// </summary>
    public partial class UMPropertyBLL
    {
        private static readonly UMPropertyBLL instance = new UMPropertyBLL();

        public static UMPropertyBLL Instance
        {
            get { return instance; }
        }

        private static DataTable Query(string sql, params SqlParameter[] paras)
        {
            return DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn).Tables[0];
        }

        private static string Join(DataTable dt, string format, string separator, bool trailing)
        {
            List<string> parts = new List<string>();
            foreach (DataRow r in dt.Rows)
                parts.Add(string.Format(format, r.ItemArray));
            string text = string.Join(separator, parts.ToArray());
            return trailing && parts.Count > 0 ? text + separator : text;
        }

        #region 属性与属性值

        /// <summary>
        /// Adds a property of a site's category, or replaces the one the category already has.
        /// </summary>
        public void InsertProperty(string site, string categoryID, string propertyID, string propertyName, string propertyValue,
            bool isSalesProperty, bool isColorProperty, bool isKeyProperty, int paramsType, bool isInputProperty, int sortOrder, string allowAlias)
        {
            DBClient.NonQuery("insert into um_property (site, categoryid, propertyid, propertyname, propertyvalue, issalesproperty, iscolorproperty,"
                + " iskeyproperty, paramstype, isinputproperty, sortorder, allowalias) values (@site, @categoryid, @propertyid, @propertyname, @propertyvalue,"
                + " @issalesproperty, @iscolorproperty, @iskeyproperty, @paramstype, @isinputproperty, @sortorder, @allowalias)"
                + " on conflict (site, categoryid, propertyid) do update set propertyname = excluded.propertyname, propertyvalue = excluded.propertyvalue,"
                + " issalesproperty = excluded.issalesproperty, iscolorproperty = excluded.iscolorproperty, iskeyproperty = excluded.iskeyproperty,"
                + " paramstype = excluded.paramstype, isinputproperty = excluded.isinputproperty, sortorder = excluded.sortorder, allowalias = excluded.allowalias",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID), new SqlParameter("@propertyid", propertyID),
                    new SqlParameter("@propertyname", propertyName ?? ""), new SqlParameter("@propertyvalue", propertyValue ?? ""),
                    new SqlParameter("@issalesproperty", isSalesProperty ? "Y" : ""), new SqlParameter("@iscolorproperty", isColorProperty ? "Y" : ""),
                    new SqlParameter("@iskeyproperty", isKeyProperty ? "Y" : ""), new SqlParameter("@paramstype", paramsType),
                    new SqlParameter("@isinputproperty", isInputProperty ? "Y" : ""), new SqlParameter("@sortorder", sortOrder),
                    new SqlParameter("@allowalias", allowAlias ?? "") },
                UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// Adds a value (option) of a property of a site's category, or replaces the one it already has.
        /// </summary>
        public void InsertPropValue(string site, string categoryID, string propertyID, string optionID, string name, string alias,
            bool isDefault, string status, int sortOrder, int paramsType)
        {
            DBClient.NonQuery("insert into um_propertyoption (site, categoryid, propertyid, optionid, name, alias, isdefault, status, sortorder, paramstype)"
                + " values (@site, @categoryid, @propertyid, @optionid, @name, @alias, @isdefault, @status, @sortorder, @paramstype)"
                + " on conflict (site, categoryid, propertyid, optionid) do update set name = excluded.name, alias = excluded.alias, isdefault = excluded.isdefault,"
                + " status = excluded.status, sortorder = excluded.sortorder, paramstype = excluded.paramstype",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID), new SqlParameter("@propertyid", propertyID),
                    new SqlParameter("@optionid", optionID), new SqlParameter("@name", name ?? ""), new SqlParameter("@alias", alias ?? ""),
                    new SqlParameter("@isdefault", isDefault ? "Y" : ""), new SqlParameter("@status", status ?? ""),
                    new SqlParameter("@sortorder", sortOrder), new SqlParameter("@paramstype", paramsType) },
                UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The id under which a value of a material property is kept: the id of the option of that
        /// name the property already has, else the mall's value id.
        /// </summary>
        public string GetSpecialPropertyID(string site, string categoryID, string propertyID, string valueID, string valueName)
        {
            object id = DBClient.GetScalar("select optionid from um_propertyoption where site = @site and categoryid = @categoryid and propertyid = @propertyid and name = @name order by sortorder limit 1",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID), new SqlParameter("@propertyid", propertyID), new SqlParameter("@name", valueName ?? "") },
                UMTools.tiger13eshopconn);
            return id == null ? valueID : id.ToString();
        }

        private const string PropertyColumns = "select site as \"Site\", categoryid as \"CategoryID\", propertyid as \"PropertyID\", propertyname as \"PropertyName\","
            + " propertyvalue as \"PropertyValue\", issalesproperty as \"IsSalesProperty\", iscolorproperty as \"IsColorProperty\", iskeyproperty as \"IsKeyProperty\","
            + " paramstype as \"ParamsType\", isinputproperty as \"IsInputProperty\", sortorder as \"SortOrder\", allowalias as \"AllowAlias\" from um_property ";

        private static UMProductDS.UMPropertyDataTable PropertyTable(DataTable dt)
        {
            UMProductDS.UMPropertyDataTable table = new UMProductDS.UMPropertyDataTable();
            UMTools.FillTable(table, dt);
            return table;
        }

        /// <summary>
        /// The properties of the site; keyProperty true keeps the key properties only.
        /// </summary>
        public UMProductDS.UMPropertyDataTable GetProperties(string site, bool keyProperty)
        {
            return PropertyTable(Query(PropertyColumns + "where site = @site and (@key = false or iskeyproperty = 'Y') order by categoryid, sortorder, propertyid",
                new SqlParameter("@site", site), new SqlParameter("@key", keyProperty)));
        }

        /// <summary>
        /// The properties of one category of the site; keyProperty true keeps the key properties only.
        /// </summary>
        public UMProductDS.UMPropertyDataTable GetPropertiesbycatg(string site, string categoryID, bool keyProperty)
        {
            return PropertyTable(Query(PropertyColumns + "where site = @site and categoryid = @categoryid and (@key = false or iskeyproperty = 'Y') order by sortorder, propertyid",
                new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID), new SqlParameter("@key", keyProperty)));
        }

        /// <summary>
        /// The sale properties (colour, size, ...) of a category of the site.
        /// </summary>
        public UMProductDS.UMPropertyDataTable GetSaleProp(string site, string categoryID)
        {
            return PropertyTable(Query(PropertyColumns + "where site = @site and categoryid = @categoryid and issalesproperty = 'Y' order by sortorder, propertyid",
                new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID)));
        }

        /// <summary>
        /// The values of a property of a category of the site, in their order.
        /// </summary>
        public UMProductDS.UMPropertyOptionDataTable GetValues(string site, string propertyID, string categoryID)
        {
            DataTable dt = Query("select site as \"Site\", categoryid as \"CategoryID\", propertyid as \"PropertyID\", optionid as \"OptionID\", name as \"Name\","
                + " alias as \"Alias\", isdefault as \"IsDefault\", status as \"Status\", sortorder as \"SortOrder\", paramstype as \"ParamsType\""
                + " from um_propertyoption where site = @site and propertyid = @propertyid and categoryid = @categoryid order by sortorder, optionid",
                new SqlParameter("@site", site), new SqlParameter("@propertyid", propertyID), new SqlParameter("@categoryid", categoryID));
            UMProductDS.UMPropertyOptionDataTable table = new UMProductDS.UMPropertyOptionDataTable();
            UMTools.FillTable(table, dt);
            return table;
        }

        /// <summary>
        /// The n-th sale property of a category (1 the colour, 2 the size, 3 a third one): its id
        /// upppid and name upname; no row when the category has none.
        /// </summary>
        public DataTable GetTBSaleProp(string categoryID, int index, string site)
        {
            return Query("select propertyid as upppid, propertyname as upname from um_property where upper(site) = upper(@site) and categoryid = @categoryid"
                + " and issalesproperty = 'Y' order by case when iscolorproperty = 'Y' then 0 else 1 end, sortorder, propertyid offset @skip limit 1",
                new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID), new SqlParameter("@skip", index - 1));
        }

        /// <summary>
        /// Whether a property of the category has the value, e.g. the brand 20000 the shop's brand:
        /// when it has not, the brand goes to the item as an input property.
        /// </summary>
        public bool GetbrandStatu(string site, string propertyID, string categoryID, string optionID)
        {
            object n = DBClient.GetScalar("select count(*) from um_propertyoption where site = @site and categoryid = @categoryid and propertyid = @propertyid and optionid = @optionid",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID), new SqlParameter("@propertyid", propertyID), new SqlParameter("@optionid", optionID) },
                UMTools.tiger13eshopconn);
            return Convert.ToInt32(n) > 0;
        }

        /// <summary>
        /// Adds a province, city or district of the mall's area list.
        /// </summary>
        public void InsertArea(string province, string city, string district)
        {
            DBClient.NonQuery("insert into um_area (province, city, district) values (@province, @city, @district) on conflict do nothing",
                new SqlParameter[] { new SqlParameter("@province", province ?? ""), new SqlParameter("@city", city ?? ""), new SqlParameter("@district", district ?? "") },
                UMTools.tiger13eshopconn);
        }

        #endregion

        #region 款式属性

        /// <summary>
        /// The input properties of a category (those whose value the shop types in), joined by commas.
        /// </summary>
        public string GetItemCustomerProps(string site, string categoryID)
        {
            return Join(Query("select propertyid from um_property where site = @site and categoryid = @categoryid and isinputproperty = 'Y' order by sortorder, propertyid",
                new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID)), "{0}", ",", false);
        }

        private static DataTable StyleInputValues(string site, string categoryID, string styleID)
        {
            return Query("select p.propertyid, s.value from um_property p join um_styleproperty s on s.site = p.site and s.propertyid = p.propertyid"
                + " where p.site = @site and p.categoryid = @categoryid and p.isinputproperty = 'Y' and s.styleid = @styleid order by p.sortorder, p.propertyid",
                new SqlParameter("@site", site), new SqlParameter("@categoryid", categoryID), new SqlParameter("@styleid", styleID));
        }

        /// <summary>
        /// The style's values of the category's input properties, as pid:value joined by semicolons.
        /// </summary>
        public string GetItemCustomerProps(string site, string categoryID, string styleID)
        {
            return Join(StyleInputValues(site, categoryID, styleID), "{0}:{1}", ";", false);
        }

        /// <summary>
        /// The style's values of the category's input properties, as the property ids and the values,
        /// each joined by commas, the two parts split by "|".
        /// </summary>
        public string GetItemCustomStyleProps(string site, string categoryID, string styleID)
        {
            DataTable dt = StyleInputValues(site, categoryID, styleID);
            List<string> ids = new List<string>();
            List<string> values = new List<string>();
            foreach (DataRow r in dt.Rows)
            {
                ids.Add(r["propertyid"].ToString());
                values.Add(r["value"].ToString());
            }
            return string.Join(",", ids.ToArray()) + "|" + string.Join(",", values.ToArray());
        }

        /// <summary>
        /// The default values of a category's properties, as pid:vid; each.
        /// </summary>
        public string GetProductMustProps(string categoryID)
        {
            return Join(Query("select distinct propertyid, optionid from um_propertyoption where categoryid = @categoryid and isdefault = 'Y' order by propertyid, optionid",
                new SqlParameter("@categoryid", categoryID)), "{0}:{1}", ";", true);
        }

        private static DataTable StyleOptions(string site, string styleID)
        {
            return Query("select propertyid, optionid from um_styleproperty where site = @site and styleid = @styleid and coalesce(optionid, '') <> '' order by propertyid, optionid",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID));
        }

        /// <summary>
        /// The style's property values on the site, as pid:vid; each.
        /// </summary>
        public string GetProductProps(string site, string styleID)
        {
            return Join(StyleOptions(site, styleID), "{0}:{1}", ";", true);
        }

        /// <summary>
        /// The style's property values on Paipai, as pid:vid| each.
        /// </summary>
        public string GetPaiPaiProductProps(string site, string styleID)
        {
            return Join(StyleOptions(site, styleID), "{0}:{1}", "|", true);
        }

        /// <summary>
        /// The style's property values on QQ Buy, as pid:vid| each.
        /// </summary>
        public string GetBUYQQProductProps(string site, string styleID)
        {
            return Join(StyleOptions(site, styleID), "{0}:{1}", "|", true);
        }

        /// <summary>
        /// The default values of the Paipai category's properties that the style has no value of,
        /// as pid:vid| each.
        /// </summary>
        public string GetPaiPaiMustProductProps(string categoryID, string styleID)
        {
            return Join(Query("select distinct o.propertyid, o.optionid from um_propertyoption o where o.categoryid = @categoryid and o.isdefault = 'Y'"
                + " and not exists (select 1 from um_styleproperty s where s.site = o.site and s.styleid = @styleid and s.propertyid = o.propertyid) order by o.propertyid, o.optionid",
                new SqlParameter("@categoryid", categoryID), new SqlParameter("@styleid", styleID.Length > 11 ? styleID.Substring(0, 11) : styleID)), "{0}:{1}", "|", true);
        }

        /// <summary>
        /// The style's property values on the site with their names: Category, Property, PropName,
        /// PropValue (the value id) and ValueName.
        /// </summary>
        public DataTable GetProductPropsDT(string site, string styleID)
        {
            return Query("select p.categoryid as \"Category\", s.propertyid as \"Property\", coalesce(p.propertyname, '') as \"PropName\","
                + " coalesce(s.optionid, '') as \"PropValue\", coalesce(o.name, s.value, '') as \"ValueName\""
                + " from um_styleproperty s left join um_stylecategory c on c.site = s.site and c.styleid = s.styleid and c.categorytype = 0"
                + " left join um_property p on p.site = s.site and p.categoryid = c.categoryid and p.propertyid = s.propertyid"
                + " left join um_propertyoption o on o.site = s.site and o.categoryid = c.categoryid and o.propertyid = s.propertyid and o.optionid = s.optionid"
                + " where s.site = @site and s.styleid = @styleid order by p.sortorder, s.propertyid",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID));
        }

        /// <summary>
        /// The style's property values on Suning: the property code propcd and the value code prtncd.
        /// </summary>
        public DataTable GetSuNingProductProps(string styleID, string site)
        {
            return Query("select propertyid as propcd, coalesce(nullif(optionid, ''), value) as prtncd from um_styleproperty where site = @site and styleid = @styleid order by propertyid",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID));
        }

        /// <summary>
        /// The style's property values on the site by name: prprop the property name, proptn the value,
        /// propcd the property's id, prtncd the option's id (4: a value of text).
        /// </summary>
        public DataTable GetALIEXPRESSProductProps(string styleID, string site)
        {
            return Query("select s.propertyid as prpid, coalesce(p.propertyname, '') as prprop, coalesce(s.optionid, '') as prptid, coalesce(o.name, s.value, '') as proptn,"
                + " s.propertyid as propcd, case when coalesce(s.optionid, '') = '' then '4' else s.optionid end as prtncd"
                + " from um_styleproperty s left join um_stylecategory c on c.site = s.site and c.styleid = s.styleid and c.categorytype = 0"
                + " left join um_property p on p.site = s.site and p.categoryid = c.categoryid and p.propertyid = s.propertyid"
                + " left join um_propertyoption o on o.site = s.site and o.categoryid = c.categoryid and o.propertyid = s.propertyid and o.optionid = s.optionid"
                + " where s.site = @site and s.styleid = @styleid order by p.sortorder, s.propertyid",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID));
        }

        /// <summary>
        /// The belt lengths of a style by size: ccsize the size code, ccvalu the length in cm.
        /// </summary>
        public DataTable GetBeltLength(string styleID)
        {
            return Query("select ccsize, ccvalu from um_beltlength where styleid = @styleid order by ccsize",
                new SqlParameter("@styleid", styleID.Length > 11 ? styleID.Substring(0, 11) : styleID));
        }

        /// <summary>
        /// The fabric components of a style as written in the ERP; empty when none is written.
        /// </summary>
        public string GetComponent(string styleID)
        {
            object text = DBClient.GetScalar("select component from um_stylecomponent where styleid = @styleid",
                new SqlParameter[] { new SqlParameter("@styleid", styleID.Length > 11 ? styleID.Substring(0, 11) : styleID) }, UMTools.tiger13eshopconn);
            return text == null || text == DBNull.Value ? string.Empty : text.ToString();
        }

        #endregion
    }
}
