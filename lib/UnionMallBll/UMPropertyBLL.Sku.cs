using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallBll
{
    /// <summary>
    /// The colours, sizes and SKUs of a style as the malls' sale properties take them, read from
    /// the ERP's styles and SKUs (um_style, um_skun) with the prices of the site (um_styleprice).
    /// </summary>
    public partial class UMPropertyBLL
    {
        private static string StyleOf(string styleID)
        {
            return styleID.Length > 11 ? styleID.Substring(0, 11) : styleID;
        }

        /// <summary>
        /// The colours (tcolor, tcsname, tcsnam, tcolordesc, tspstyle Y for the style's default colour), the sizes (tsize, tsizecode, tsizedesc) and
        /// the SKUs on sale (tsku, skucolor, skusize, opric the tag price, npric the price sold at,
        /// invy the stock, timesp its stock stamp) of the style, as three tables added to the set.
        /// </summary>
        private static void AddSkuTables(DataSet ds, string site, string styleID)
        {
            SqlParameter[] paras = new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@style", StyleOf(styleID)) };
            string sql = "select distinct k.colrid as tcolor, k.colrname as tcsname, k.colrname as tcolordesc, k.colrname as tcsnam,"
                + " case when k.colrid = (select s.defaultcolr from um_style s where s.style = k.style) then 'Y' else 'N' end as tspstyle from um_skun k where k.style = @style and k.status = 'Y' order by k.colrid;"
                + " select distinct k.sizeid as tsize, k.sizename as tsizecode, coalesce(nullif(k.sizenameen, ''), k.sizename) as tsizedesc from um_skun k where k.style = @style and k.status = 'Y' order by k.sizeid;"
                + " select k.skun as tsku, k.colrid as skucolor, k.sizeid as skusize,"
                + " coalesce((select p.price from um_styleprice p where p.site = @site and p.style = k.style and p.pricetype = 'ORI' and p.market = ''), s.oriprice) as opric,"
                + " coalesce((select p.price from um_styleprice p where p.site = @site and p.style = k.style and p.pricetype = 'CUR' and p.market = ''), nullif(k.price, 0), s.price) as npric,"
                + " k.onhand as invy, k.rstamp as timesp from um_skun k join um_style s on s.style = k.style where k.style = @style and k.status = 'Y' order by k.colrid, k.sizeid";
            DataSet rows = DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn);
            while (rows.Tables.Count > 0)
            {
                DataTable dt = rows.Tables[0];
                rows.Tables.Remove(dt);
                dt.TableName = "Table" + (ds.Tables.Count == 0 ? "" : ds.Tables.Count.ToString());
                ds.Tables.Add(dt);
            }
        }

        /// <summary>
        /// The style's colours, sizes and SKUs (tables 0, 1, 2) for AliExpress and the malls that
        /// take the same layout.
        /// </summary>
        public DataSet GetALIEXPRESSProductProps(string styleID)
        {
            DataSet ds = new DataSet();
            AddSkuTables(ds, "ALIEXPRESS", styleID);
            return ds;
        }

        /// <summary>
        /// The style itself (table 0: style, names, measures and weight), then its colours, sizes and
        /// SKUs with the site's prices (tables 1, 2, 3).
        /// </summary>
        public DataSet GetUMProductProps(string styleID, string site)
        {
            DataSet ds = DBClient.GetDBData("select style, brand, category, defaultcolr, oriprice, price, slength, swidth, sheight, sgrossweight from um_style where style = @style",
                new SqlParameter[] { new SqlParameter("@style", StyleOf(styleID)) }, UMTools.tiger13eshopconn);
            AddSkuTables(ds, site, styleID);
            return ds;
        }

        /// <summary>
        /// The style's colours, sizes and SKUs (tables 0, 1, 2) and LeFeng's sale properties of the
        /// style's category (table 3: lftype 0 the colour, 1 the size, lflfid its id, lfname its name).
        /// </summary>
        public DataSet GetLeFengProductProps(string styleID)
        {
            DataSet ds = new DataSet();
            AddSkuTables(ds, "LEFENG", styleID);
            DataTable props = DBClient.GetDBData("select case when p.iscolorproperty = 'Y' then '0' else '1' end as lftype, p.propertyid as lflfid, p.propertyname as lfname"
                + " from um_property p join um_stylecategory c on c.site = p.site and c.categoryid = p.categoryid and c.categorytype = 0"
                + " where p.site = 'LEFENG' and c.styleid = @style and p.issalesproperty = 'Y' order by p.sortorder, p.propertyid",
                new SqlParameter[] { new SqlParameter("@style", StyleOf(styleID)) }, UMTools.tiger13eshopconn).Tables[0];
            props.TableName = "Table3";
            props.DataSet.Tables.Remove(props);
            ds.Tables.Add(props);
            return ds;
        }
    }
}
