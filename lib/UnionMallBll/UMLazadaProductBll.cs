using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallBll
{
    /// <summary>
    /// Lazada's products (the maker's UnionMallBll), written from their callers: Lazada's category
    /// tree by market, its attributes and options by mall id (LAZADA for MY, LAZADA_xx for the
    /// other markets), the prices of the styles by market, the app tokens, the upload templates and
    /// what was uploaded.
    /// </summary>
    public partial class UMLazadaProductBll
    {
        private static readonly UMLazadaProductBll instance = new UMLazadaProductBll();

        public static UMLazadaProductBll Instance
        {
            get { return instance; }
        }

        private static DataTable Query(string sql, params SqlParameter[] paras)
        {
            return DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn).Tables[0];
        }

        private static void Execute(string sql, params SqlParameter[] paras)
        {
            DBClient.NonQuery(sql, paras, UMTools.tiger13eshopconn);
        }

        private static object Scalar(string sql, params SqlParameter[] paras)
        {
            return DBClient.GetScalar(sql, paras, UMTools.tiger13eshopconn);
        }

        private static List<string> Column(DataTable dt)
        {
            List<string> list = new List<string>();
            foreach (DataRow r in dt.Rows)
                list.Add(r[0].ToString());
            return list;
        }

        #region 类目

        /// <summary>
        /// Adds a category of the market's tree (leaf and var as Y/N); one the tree has is left as it is.
        /// </summary>
        public void InsertLazadaCategoryTree(string market, string categoryID, string name, string isLeaf, string isVar, string parentID, string isUpdate)
        {
            Execute("insert into um_lazadacategory (market, categoryid, name, isleaf, isvar, parentid, isupdate) values (@market, @categoryid, @name, @isleaf, @isvar, @parentid, @isupdate)"
                + " on conflict (market, categoryid) do nothing",
                new SqlParameter("@market", market), new SqlParameter("@categoryid", categoryID), new SqlParameter("@name", name ?? ""),
                new SqlParameter("@isleaf", isLeaf), new SqlParameter("@isvar", isVar), new SqlParameter("@parentid", parentID ?? ""), new SqlParameter("@isupdate", isUpdate));
        }

        /// <summary>
        /// Adds a category of the market's tree or renames and moves the one it has.
        /// </summary>
        public void InsertOrUpdateLazadaCatg(string market, string categoryID, string name, string parentID, int updateType)
        {
            Execute("insert into um_lazadacategory (market, categoryid, name, parentid, updatetype, updatetime) values (@market, @categoryid, @name, @parentid, @updatetype, now())"
                + " on conflict (market, categoryid) do update set name = excluded.name, parentid = excluded.parentid, updatetype = excluded.updatetype, updatetime = now()",
                new SqlParameter("@market", market), new SqlParameter("@categoryid", categoryID), new SqlParameter("@name", name ?? ""),
                new SqlParameter("@parentid", parentID ?? ""), new SqlParameter("@updatetype", updateType));
        }

        /// <summary>
        /// The lowest categories of the market's tree: the leaves, and those no category names as parent.
        /// </summary>
        public List<string> GetAllLazadaCategoryByMarket(string market)
        {
            return Column(Query("select c.categoryid from um_lazadacategory c where c.market = @market and (c.isleaf = 'Y'"
                + " or not exists (select 1 from um_lazadacategory p where p.market = c.market and p.parentid = c.categoryid)) order by c.categoryid",
                new SqlParameter("@market", market)));
        }

        /// <summary>
        /// The lowest categories of the market whose attributes are kept under the mall id.
        /// </summary>
        public List<string> GetAllLazadaProperty(string mallID)
        {
            return GetAllLazadaCategoryByMarket(mallID == "LAZADA" ? "MY" : mallID.Replace("LAZADA_", ""));
        }

        /// <summary>
        /// Keeps a line of the primary category list of a market.
        /// </summary>
        public void InsertLazadaPrimaryCategoryExcelData(string market, string categoryID, string name, string flag)
        {
            Execute("insert into um_lazadaprimarycategory (market, categoryid, name, flag) values (@market, @categoryid, @name, @flag)"
                + " on conflict (market, categoryid) do update set name = excluded.name, flag = excluded.flag",
                new SqlParameter("@market", market), new SqlParameter("@categoryid", categoryID), new SqlParameter("@name", name ?? ""), new SqlParameter("@flag", flag));
        }

        /// <summary>
        /// The name of the primary category the style is put in on the market; empty when it has none.
        /// </summary>
        public string GetLazadaPrimaryCategoryName(string market, string styleID)
        {
            object name = Scalar("select coalesce(p.name, c.name) from um_stylecategory s"
                + " left join um_lazadaprimarycategory p on p.market = @market and p.categoryid = s.categoryid"
                + " left join um_lazadacategory c on c.market = @market and c.categoryid = s.categoryid"
                + " where s.site = 'LAZADA_' || @market and s.styleid = @styleid and s.categorytype = 0 order by s.createtime limit 1",
                new SqlParameter("@market", market.ToUpper()), new SqlParameter("@styleid", styleID));
            return name == null || name == DBNull.Value ? string.Empty : name.ToString();
        }

        #endregion

        #region 属性

        /// <summary>
        /// Whether the category has the attribute of that name under the mall id; id gets its id.
        /// </summary>
        public bool IsExistLazadaProperty(string mallID, string categoryID, string name, ref string id)
        {
            object found = Scalar("select propertyid from um_lazadaproperty where mallid = @mallid and categoryid = @categoryid and name = @name",
                new SqlParameter("@mallid", mallID), new SqlParameter("@categoryid", categoryID), new SqlParameter("@name", name));
            if (found == null)
                return false;
            id = found.ToString();
            return true;
        }

        /// <summary>
        /// Adds an attribute of the category under the mall id (mandatory Y/N, its type) and
        /// returns its id.
        /// </summary>
        public string InsertLazadaProperty(string mallID, string categoryID, string name, string value, string isMandatory, int attrType)
        {
            object id = Scalar("insert into um_lazadaproperty (mallid, categoryid, name, value, ismandatory, attrtype) values (@mallid, @categoryid, @name, @value, @ismandatory, @attrtype)"
                + " returning propertyid",
                new SqlParameter("@mallid", mallID), new SqlParameter("@categoryid", categoryID), new SqlParameter("@name", name),
                new SqlParameter("@value", value ?? ""), new SqlParameter("@ismandatory", isMandatory), new SqlParameter("@attrtype", attrType));
            return id == null ? string.Empty : id.ToString();
        }

        /// <summary>
        /// Whether the attribute has the option of that name; id gets its id.
        /// </summary>
        public bool IsExistLazadaOption(string mallID, string categoryID, string propertyID, string name, ref string id)
        {
            object found = Scalar("select optionid from um_lazadaoption where mallid = @mallid and categoryid = @categoryid and propertyid = @propertyid and name = @name",
                new SqlParameter("@mallid", mallID), new SqlParameter("@categoryid", categoryID), new SqlParameter("@propertyid", Convert.ToInt32(propertyID)), new SqlParameter("@name", name));
            if (found == null)
                return false;
            id = found.ToString();
            return true;
        }

        /// <summary>
        /// Adds an option of the attribute; id gets its id.
        /// </summary>
        public void InsertLazadaOption(string mallID, string categoryID, string propertyID, string propertyName, string name, int attrType, ref string id)
        {
            object found = Scalar("insert into um_lazadaoption (mallid, categoryid, propertyid, propertyname, name, attrtype) values (@mallid, @categoryid, @propertyid, @propertyname, @name, @attrtype)"
                + " returning optionid",
                new SqlParameter("@mallid", mallID), new SqlParameter("@categoryid", categoryID), new SqlParameter("@propertyid", Convert.ToInt32(propertyID)),
                new SqlParameter("@propertyname", propertyName ?? ""), new SqlParameter("@name", name), new SqlParameter("@attrtype", attrType));
            id = found == null ? string.Empty : found.ToString();
        }

        /// <summary>
        /// Puts the attributes and options kept under the mall id into the mall's properties
        /// (um_property, um_propertyoption of the site of the same name), under their ids; a text
        /// attribute (type 4) is an input property.
        /// </summary>
        public void UpdatePropertyID_LazadaProperty(string mallID)
        {
            Execute("insert into um_property (site, categoryid, propertyid, propertyname, propertyvalue, isinputproperty, paramstype, sortorder)"
                + " select mallid, categoryid, propertyid::varchar, name, value, case when attrtype = 4 then 'Y' else '' end, attrtype, propertyid from um_lazadaproperty where mallid = @mallid"
                + " on conflict (site, categoryid, propertyid) do update set propertyname = excluded.propertyname, propertyvalue = excluded.propertyvalue,"
                + " isinputproperty = excluded.isinputproperty, paramstype = excluded.paramstype;"
                + " insert into um_propertyoption (site, categoryid, propertyid, optionid, name, paramstype, sortorder)"
                + " select mallid, categoryid, propertyid::varchar, optionid::varchar, name, attrtype, optionid from um_lazadaoption where mallid = @mallid"
                + " on conflict (site, categoryid, propertyid, optionid) do update set name = excluded.name, paramstype = excluded.paramstype",
                new SqlParameter("@mallid", mallID));
        }

        #endregion

        #region 价格与令牌

        /// <summary>
        /// Keeps the tag and current prices of a style on the four markets (MY, TH, SG, ID) in
        /// lazada_price, under the eleven character style and the fake style it is listed under.
        /// </summary>
        public void InsertLazadaSellerSkuPrice20171212(string eightSku, string elevenSku, string elevenFakeSku, string myTagPrice, string myCurrentPrice,
            string thTagPrice, string thCurrentPrice, string sgTagPrice, string sgCurrentPrice, string idTagPrice, string idCurrentPrice)
        {
            string[,] prices = { { "MY", myTagPrice, myCurrentPrice }, { "TH", thTagPrice, thCurrentPrice }, { "SG", sgTagPrice, sgCurrentPrice }, { "ID", idTagPrice, idCurrentPrice } };
            List<string> styles = new List<string>();
            styles.Add(elevenSku);
            if (!string.IsNullOrEmpty(elevenFakeSku) && elevenFakeSku != elevenSku)
                styles.Add(elevenFakeSku);
            foreach (string style in styles)
            {
                for (int i = 0; i < 4; i++)
                {
                    Execute("insert into lazada_price (style, market, oriprice, saleprice) values (@style, @market, @oriprice, @saleprice)"
                        + " on conflict (style, market) do update set oriprice = excluded.oriprice, saleprice = excluded.saleprice, modifytime = now()",
                        new SqlParameter("@style", style), new SqlParameter("@market", prices[i, 0]),
                        new SqlParameter("@oriprice", prices[i, 1]), new SqlParameter("@saleprice", prices[i, 2]));
                }
            }
        }

        /// <summary>
        /// The prices of a style on Lazada, one row per market: psmakt the market, psopri the tag
        /// price, psnpri the current price.
        /// </summary>
        public DataSet GetLazadaProductPrice(string styleID)
        {
            return DBClient.GetDBData("select style as sku, market as psmakt, oriprice as psopri, saleprice as psnpri from lazada_price where style = @style order by market",
                new SqlParameter[] { new SqlParameter("@style", styleID.Length > 11 ? styleID.Substring(0, 11) : styleID) }, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The styles that have a price on the market.
        /// </summary>
        public List<string> GetLazadaSellerSku(string market)
        {
            return Column(Query("select style from lazada_price where market = @market order by style", new SqlParameter("@market", market.ToUpper())));
        }

        /// <summary>
        /// The token kept for the account (lazada_xx the access token, re_lazada_xx the refresh token).
        /// </summary>
        public string GetUmAppToken(string account)
        {
            object token = Scalar("select token from um_apptoken where account = @account", new SqlParameter("@account", account));
            return token == null || token == DBNull.Value ? string.Empty : token.ToString();
        }

        /// <summary>
        /// When the account's token runs out; DateTime.MinValue when none is kept.
        /// </summary>
        public DateTime GetTokenInvalidDate(string account)
        {
            object date = Scalar("select invaliddate from um_apptoken where account = @account", new SqlParameter("@account", account));
            return date == null || date == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(date);
        }

        /// <summary>
        /// Keeps a new token for the account; it runs out seven days on (Lazada's token life).
        /// </summary>
        public void SaveUmAppToken(string account, string token)
        {
            Execute("insert into um_apptoken (account, token, updatetime, invaliddate) values (@account, @token, now(), now() + interval '7 days')"
                + " on conflict (account) do update set token = excluded.token, updatetime = now(), invaliddate = excluded.invaliddate",
                new SqlParameter("@account", account), new SqlParameter("@token", token ?? ""));
        }

        #endregion

        #region 上传

        /// <summary>
        /// Keeps the title of a column of the market's upload template at its position (A = 1).
        /// </summary>
        public void InsertLazadaUploadExcelTitle(string market, int position, string titleName)
        {
            Execute("insert into um_lazadaexceltitle (market, position, titlename) values (@market, @position, @titlename)"
                + " on conflict (market, position) do update set titlename = excluded.titlename",
                new SqlParameter("@market", market), new SqlParameter("@position", position), new SqlParameter("@titlename", titleName ?? ""));
        }

        /// <summary>
        /// The titles of the market's upload template: position, titleName.
        /// </summary>
        public DataTable GetLazadaUploadExcelTitle(string market)
        {
            return Query("select position as \"position\", titlename as \"titleName\" from um_lazadaexceltitle where market = @market order by position",
                new SqlParameter("@market", market));
        }

        /// <summary>
        /// The SKU a style's colours are listed under as variants on the site (lazada_associate);
        /// empty when none is kept.
        /// </summary>
        public string GetLazadaAssociateSku(string site, string styleID)
        {
            object sku = Scalar("select sku from lazada_associate where site = @site and style = @style limit 1", new SqlParameter("@site", site), new SqlParameter("@style", styleID));
            return sku == null || sku == DBNull.Value ? string.Empty : sku.ToString();
        }

        public void InsertLazadaAssociateSku(string site, string styleID, string associateSku)
        {
            Execute("delete from lazada_associate where site = @site and style = @style; insert into lazada_associate (site, style, sku) values (@site, @style, @sku)",
                new SqlParameter("@site", site), new SqlParameter("@style", styleID), new SqlParameter("@sku", associateSku ?? ""));
        }

        /// <summary>
        /// What a style's upload to the market takes: table 0 one row whose property is the style's
        /// attribute values on the market as "name:value;", table 1 its SKUs on sale (sku, colorCode,
        /// colorName, colorType the colour family), table 2 its colours.
        /// </summary>
        public DataSet GetUploadSkuListNew(string styleID, string site, string market)
        {
            string mallID = market.ToUpper() == "MY" ? "LAZADA" : "LAZADA_" + market.ToUpper();
            string style = styleID.Length > 11 ? styleID.Substring(0, 11) : styleID;
            return DBClient.GetDBData("select coalesce((select string_agg(coalesce(p.propertyname, s.propertyid) || ':' || coalesce(o.name, s.value, ''), ';' order by s.propertyid)"
                + " from um_styleproperty s left join um_property p on p.site = s.site and p.propertyid = s.propertyid"
                + " and p.categoryid = (select c.categoryid from um_stylecategory c where c.site = s.site and c.styleid = s.styleid and c.categorytype = 0 limit 1)"
                + " left join um_propertyoption o on o.site = s.site and o.categoryid = p.categoryid and o.propertyid = s.propertyid and o.optionid = s.optionid"
                + " where s.site = @mallid and s.styleid = @style), '') as property;"
                + " select skun as sku, colrid as \"colorCode\", colrname as \"colorName\", colrseries as \"colorType\", sizeid as \"sizeCode\", sizename as \"sizeName\""
                + " from um_skun where style = @style and status = 'Y' order by colrid, sizeid;"
                + " select distinct colrid as \"colorCode\", colrname as \"colorName\", colrseries as \"colorType\" from um_skun where style = @style and status = 'Y' order by 1",
                new SqlParameter[] { new SqlParameter("@mallid", mallID), new SqlParameter("@style", style) }, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// The same for the first Lazada listing (MY).
        /// </summary>
        public DataSet GetUploadSkuList(string styleID, string site, string market)
        {
            return GetUploadSkuListNew(styleID, site, market);
        }

        /// <summary>
        /// Keeps the carrier and waybill of a Thai order read from Lazada's export.
        /// </summary>
        public void UpdateTHOrderExpressNo(string orderCode, string expressName, string expressNo)
        {
            Execute("insert into um_lazadaexpress (market, ordercode, expressname, expressno) values ('TH', @ordercode, @expressname, @expressno)"
                + " on conflict (market, ordercode) do update set expressname = excluded.expressname, expressno = excluded.expressno, updatetime = now()",
                new SqlParameter("@ordercode", orderCode), new SqlParameter("@expressname", expressName ?? ""), new SqlParameter("@expressno", expressNo ?? ""));
        }

        #endregion
    }
}
