using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// Lazada: its SKUs by market (site LAZADA_&lt;market&gt;), attributes, prices, promotions,
    /// colour groups and associated SKUs.
    /// </summary>
    public partial class UMProductBLL
    {
        /// <summary>
        /// The site of a Lazada market (MY, SG, ...); a site name is kept as it is.
        /// </summary>
        private static string LazadaSite(string market)
        {
            return market.ToUpper().StartsWith("LAZADA") ? market : "LAZADA_" + market;
        }

        private static DataSet NullIfEmpty(DataSet ds)
        {
            return ds.Tables[0].Rows.Count == 0 ? null : ds;
        }

        private static DataTable NullIfEmpty(DataTable dt)
        {
            return dt.Rows.Count == 0 ? null : dt;
        }

        public void LazadaLog(string styleID, string status, string message)
        {
            ProductLog("LAZADA", styleID, "", status, message);
        }

        #region SKUs

        /// <summary>
        /// Keeps a SKU downloaded from a market: the seller SKU (the ERP SKU), the shop SKU and
        /// Lazada's status (active on sale, deleted, else not on sale).
        /// </summary>
        public void Lazada_UpdateSkun(string market, string sellerSku, string mallStyleID, string shopSku, string status)
        {
            string num = status == "active" ? "0" : status == "deleted" ? "X" : "1";
            SaveUnskun(LazadaSite(market), sellerSku, null, shopSku, mallStyleID, num, null);
        }

        /// <summary>
        /// The styles on sale on the market (column 0).
        /// </summary>
        public DataSet Lazada_ActiveStyle(string market)
        {
            return QuerySet("select distinct ukgsty as style from unskun where uksite = @site and ukunum = '0' order by 1", P("@site", LazadaSite(market)));
        }

        /// <summary>
        /// The Lazada SKUs whose shop SKU is not downloaded yet: uksite, ukgsku.
        /// </summary>
        public DataTable LazadaUndownloadSku()
        {
            return Query("select uksite, ukgsku from unskun where uksite like 'LAZADA%' and coalesce(ukusku, '') = '' order by uksite, ukgsku");
        }

        /// <summary>
        /// The SKUs of a style not on the market yet (column 0).
        /// </summary>
        public DataTable UMProduct_Lazada_UploadSkuWithStyle(string market, string styleID)
        {
            return Query("select s.skun as sku, s.colrid as color, s.onhand from um_skun s where s.style = @style and s.status = 'Y'"
                + " and not exists (select 1 from unskun u where u.uksite = @site and u.ukgsku = s.skun and u.ukunum <> 'X') order by s.skun",
                P("@style", StyleOf(styleID)), P("@site", LazadaSite(market)));
        }

        public void Lazada_DeleteProductSku(string styleID, string market)
        {
            Exec("delete from unskun where uksite = @site and ukgsty = @style", P("@site", LazadaSite(market)), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The SKUs of a style on a market (or site): table 0 the SKUs (sku, color, seller_sku,
        /// onhand, detail, endDate), table 1 the colours (color); null when it has none there.
        /// </summary>
        public DataSet Lazada_Getsku(string market, string styleID)
        {
            return NullIfEmpty(QuerySet("select s.skun as sku, s.colrid as color, u.ukusku as seller_sku, s.onhand, '' as detail, p.enddate as \"endDate\""
                + " from unskun u join um_skun s on s.skun = u.ukgsku left join lazada_price p on p.style = s.style and p.market = @market"
                + " where u.uksite = @site and u.ukgsty = @style and u.ukunum <> 'X' order by s.skun;"
                + " select distinct s.colrid as color from unskun u join um_skun s on s.skun = u.ukgsku where u.uksite = @site and u.ukgsty = @style and u.ukunum <> 'X' order by 1",
                P("@site", LazadaSite(market)), P("@market", market), P("@style", StyleOf(styleID))));
        }

        /// <summary>
        /// The stock of a style's SKUs on the Lazada markets: color, sku, onhand; null when it has none there.
        /// </summary>
        public DataTable Lazada_GetInvy(string styleID)
        {
            return NullIfEmpty(Query("select distinct s.colrid as color, s.skun as sku, s.onhand from unskun u join um_skun s on s.skun = u.ukgsku"
                + " where u.uksite like 'LAZADA%' and u.ukgsty = @style and u.ukunum <> 'X' order by s.skun", P("@style", StyleOf(styleID))));
        }

        /// <summary>
        /// The colours of a style and whether each is on the market: colorCode, colorName, sku (its
        /// first SKU), exist Y/N; null when the style has no SKU there.
        /// </summary>
        public DataTable Lazada_GetExistSku(string market, string styleID)
        {
            DataTable dt = Query("select s.colrid as \"colorCode\", max(s.colrname) as \"colorName\", max(s.colrseries) as \"colorType\", '' as property, min(s.skun) as sku,"
                + " case when count(u.ukgsku) > 0 then 'Y' else 'N' end as exist from um_skun s left join unskun u on u.uksite = @site and u.ukgsku = s.skun and u.ukunum <> 'X'"
                + " where s.style = @style group by s.colrid order by s.colrid", P("@site", LazadaSite(market)), P("@style", StyleOf(styleID)));
            foreach (DataRow r in dt.Rows)
            {
                if (r["exist"].ToString() == "Y")
                    return dt;
            }
            return null;
        }

        /// <summary>
        /// A style on the site: table 0 its colours (colorCode, colorName, colorFamily), table 1 its
        /// SKUs there (sku, colorCode); null when it has none there.
        /// </summary>
        public DataSet Lazada_GetExistSkuInfo(string styleID, string site, string market)
        {
            DataSet ds = QuerySet("select distinct s.colrid as \"colorCode\", s.colrname as \"colorName\", s.colrseries as \"colorFamily\" from unskun u join um_skun s on s.skun = u.ukgsku"
                + " where u.uksite = @site and u.ukgsty = @style and u.ukunum <> 'X' order by 1;"
                + " select s.skun as sku, s.colrid as \"colorCode\", u.ukusku from unskun u join um_skun s on s.skun = u.ukgsku where u.uksite = @site and u.ukgsty = @style and u.ukunum <> 'X' order by 1",
                P("@site", site), P("@style", StyleOf(styleID)));
            return NullIfEmpty(ds);
        }

        /// <summary>
        /// As Lazada_GetExistSkuInfo, for the product's removal.
        /// </summary>
        public DataSet Lazada_GetProductInfo(string styleID, string site)
        {
            return Lazada_GetExistSkuInfo(styleID, site, string.Empty);
        }

        /// <summary>
        /// What a style's upload to the site is made of: table 0 the style (style, name, brand,
        /// price), 1 its SKUs (sku, colorCode, sizeName, onhand, price), 2 its colours (colorCode,
        /// colorName, exist Y when on the site), 3 a message ("" when it can be uploaded), 4 the
        /// values in error (errValue).
        /// </summary>
        public DataSet Lazada_GetSkuInfoByStyleID(string site, string styleID)
        {
            return QuerySet("select st.style, coalesce(l.stylename, '') as name, st.brand, st.price from um_style st left join um_stylelang l on l.style = st.style and l.lang = 'EN' where st.style = @style;"
                + " select s.skun as sku, s.colrid as \"colorCode\", s.sizename as \"sizeName\", s.onhand, s.price from um_skun s where s.style = @style and s.status = 'Y' order by s.skun;"
                + " select s.colrid as \"colorCode\", max(s.colrname) as \"colorName\", case when count(u.ukgsku) > 0 then 'Y' else 'N' end as exist"
                + " from um_skun s left join unskun u on u.uksite = @site and u.ukgsku = s.skun and u.ukunum <> 'X' where s.style = @style and s.status = 'Y' group by s.colrid order by 1;"
                + " select case when not exists (select 1 from um_style where style = @style) then 'unknown style'"
                + " when not exists (select 1 from um_skun where style = @style and status = 'Y') then 'no sku' else '' end as message;"
                + " select s.skun as \"errValue\" from um_skun s where s.style = @style and s.status = 'Y' and s.colrname = ''",
                P("@site", site), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The brand, category, English name and style of a style: brand, type, midName, style;
        /// null for an unknown style.
        /// </summary>
        public DataTable Lazada_GetNameByStyle(string styleID)
        {
            return NullIfEmpty(Query("select st.brand, st.category as type, coalesce(l.stylename, '') as \"midName\", st.style from um_style st"
                + " left join um_stylelang l on l.style = st.style and l.lang = 'EN' where st.style = @style", P("@style", StyleOf(styleID))));
        }

        /// <summary>
        /// The styles on the site (style).
        /// </summary>
        public DataTable Lazada_GetMaintainStyleList(string site)
        {
            return Query("select distinct ukgsty as style from unskun where uksite like @site || '%' and ukunum <> 'X' order by 1", P("@site", site));
        }

        public DataTable Lazada_GetMaintainStyleListNew(string site)
        {
            return Lazada_GetMaintainStyleList(site);
        }

        /// <summary>
        /// The styles queued for the site (style).
        /// </summary>
        public DataTable Lazada_GetNewStyleList(string site)
        {
            return Query("select style from um_styleupload where site like @site || '%' and status = 'N' order by createtime, style", P("@site", site));
        }

        public DataTable Lazada_GetNewStyleListNew(string site)
        {
            return Lazada_GetNewStyleList(site);
        }

        #endregion

        #region attributes, colour groups, associated SKUs, the copy of a style

        /// <summary>
        /// Keeps an attribute of a category; true when it is written.
        /// </summary>
        public bool Lazada_AddInUnprph(string name, string category, string sortNum)
        {
            return Exec("insert into lazada_attribute (cate, name, sortnum) values (@cate, @name, @sort) on conflict (cate, name) do update set sortnum = excluded.sortnum",
                P("@cate", category), P("@name", name), P("@sort", sortNum)) > 0;
        }

        /// <summary>
        /// Keeps an option of the attribute of the category that is at attrSort.
        /// </summary>
        public void Lazada_AddInUnprpd(string name, string category, string sortNum, string attrSort)
        {
            Exec("insert into lazada_attributeoption (cate, name, sortnum, attrsort) values (@cate, @name, @sort, @attrsort)",
                P("@cate", category), P("@name", name), P("@sort", sortNum), P("@attrsort", attrSort));
        }

        /// <summary>
        /// The SKUs on the site that are in no colour group yet: style, gioSku, Lazada SKU, Group Identifier.
        /// </summary>
        public DataTable Lazada_GetColorGroup(string site, string market)
        {
            return Query("select u.ukgsty as style, u.ukgsku as \"gioSku\", u.ukusku as \"Lazada SKU\", @market as \"Venture\", u.ukgsty as \"Group Identifier\""
                + " from unskun u where u.uksite = @site and u.ukunum <> 'X' and not exists (select 1 from lazada_colorgroup g where g.site = @site and g.giosku = u.ukgsku) order by u.ukgsku",
                P("@site", site), P("@market", market));
        }

        public void Lazada_UpdateStyleGroup(string site, string styleID, string colorID, string gioSku)
        {
            Exec("insert into lazada_colorgroup (site, style, colr, giosku) values (@site, @style, @colr, @sku) on conflict (site, giosku) do nothing",
                P("@site", site), P("@style", styleID), P("@colr", colorID), P("@sku", gioSku));
        }

        /// <summary>
        /// The colour group sheet of a style on the site; null when it has no SKU there.
        /// </summary>
        public DataTable Lazada_GetColorGroupByStyle(string site, string market, string styleID)
        {
            return NullIfEmpty(Query("select u.ukusku as \"Lazada SKU\", @market as \"Venture\", u.ukgsku as \"Seller Name\", u.ukgsty as \"Group Identifier\","
                + " 'color_family' as \"Group Attribute Name 1\", 'size' as \"Group Attribute Name 2\" from unskun u where u.uksite = @site and u.ukgsty = @style and u.ukunum <> 'X' order by u.ukgsku",
                P("@site", site), P("@market", market), P("@style", StyleOf(styleID))));
        }

        /// <summary>
        /// The SKU a style is associated with, "" when none.
        /// </summary>
        public string Lazada_GetAssociatedSku(string styleID)
        {
            return Text("select sku from lazada_associate where style = @style limit 1", P("@style", StyleOf(styleID)));
        }

        public void UMProduct_Lazada_DeleteAssociateSku(string site, string styleID)
        {
            Exec("delete from lazada_associate where site = @site and style = @style", P("@site", site), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// Gives a split (fake) style the Lazada property values of its source style that it lacks.
        /// </summary>
        public void CopyLazadaPropertyToFakeStyle(string styleID)
        {
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid, value) select p.site, f.fakestyle, p.propertyid, p.optionid, p.value"
                + " from um_splitstyle f join um_styleproperty p on p.styleid = f.sourcestyle where f.fakestyle = @style and p.site like 'LAZADA%' on conflict do nothing",
                P("@style", StyleOf(styleID)));
        }

        #endregion

        #region prices and promotions

        /// <summary>
        /// The prices of a style's SKUs on the market: color, sku, originPrice, salePrice (and newPrice), endDate;
        /// null when it has no SKU there.
        /// </summary>
        public DataTable Lazada_GetPirceByStyle(string styleID, string market, string site)
        {
            return NullIfEmpty(Query("select s.colrid as color, s.skun as sku, coalesce(p.oriprice, st.oriprice::text) as \"originPrice\", coalesce(p.saleprice, st.price::text) as \"salePrice\","
                + " coalesce(p.saleprice, st.price::text) as \"newPrice\","
                + " p.enddate as \"endDate\" from unskun u join um_skun s on s.skun = u.ukgsku join um_style st on st.style = s.style"
                + " left join lazada_price p on p.style = s.style and p.market = @market where u.uksite = @site and u.ukgsty = @style and u.ukunum <> 'X' order by s.skun",
                P("@market", market), P("@site", LazadaSite(site.ToUpper() == "LAZADA" ? market : site)), P("@style", StyleOf(styleID))));
        }

        /// <summary>
        /// Keeps the prices put on a style on the market (sale price 0: none).
        /// </summary>
        public void Lazada_SavePrice(string styleID, string market, string originalPrice, string salePrice)
        {
            Exec("insert into lazada_price (style, market, oriprice, saleprice) values (@style, @market, @ori, @sale)"
                + " on conflict (style, market) do update set oriprice = excluded.oriprice, saleprice = excluded.saleprice, modifytime = now()",
                P("@style", StyleOf(styleID)), P("@market", market), P("@ori", originalPrice), P("@sale", salePrice));
        }

        /// <summary>
        /// Y when a sale price is kept for the style on some market, else N.
        /// </summary>
        public string Lazada_isHadPrice(string styleID)
        {
            return Exists("select 1 from lazada_price where style = @style and saleprice not in ('', '0')", P("@style", StyleOf(styleID))) ? "Y" : "N";
        }

        /// <summary>
        /// The promotions of a style still to be put on: pguid.
        /// </summary>
        public DataTable Lazada_GetPromotionInfo(string styleID)
        {
            return Query("select pguid, style from lazada_promotion where style = @style and status = 'N'", P("@style", StyleOf(styleID)));
        }

        public void Lazada_UpdatePromotionLogStat(string pguid, string status)
        {
            Exec("update lazada_promotion set status = @status where pguid = @pguid::uuid", P("@status", status), P("@pguid", pguid));
        }

        /// <summary>
        /// Records that the prices of a style are to be recovered after a promotion.
        /// </summary>
        public void Lazada_LogRecoverPrice(string pguid, string styleID)
        {
            Exec("insert into lazada_recover (pguid, style) values (@pguid::uuid, @style)", P("@pguid", pguid), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The price recoveries of a style still to be done: style, rguid, pguid.
        /// </summary>
        public DataTable Lazada_GetRecoverInfo(string styleID)
        {
            return Query("select style, rguid, pguid from lazada_recover where style = @style and status = 'N' order by createtime", P("@style", StyleOf(styleID)));
        }

        public void Lazada_UpdateRecoverStat(string rguid, string status)
        {
            Exec("update lazada_recover set status = @status where rguid = @rguid::uuid", P("@status", status), P("@rguid", rguid));
        }

        /// <summary>
        /// Where the rebuy orders are sent, as keys / value (RebuyUser the receiver).
        /// </summary>
        public DataTable Lazada_GetRebuyAddressInfo()
        {
            return Query("select ckey as keys, cvalue as value from um_config where ckey like 'Rebuy%' order by ckey");
        }

        #endregion
    }
}
