using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// The other malls' lists (Youle, eBay, Pinduoduo, Suning, followed prices) and the product
    /// jobs' logs.
    /// </summary>
    public partial class UMProductBLL
    {
        #region logs

        private static void ProductLog(string site, string key, string key2, string status, string message)
        {
            Exec("insert into um_productlog (site, skey, skey2, status, message) values (@site, @key, @key2, @status, @message)",
                P("@site", site), P("@key", key ?? ""), P("@key2", key2 ?? ""), P("@status", status ?? ""), P("@message", message ?? ""));
        }

        /// <summary>
        /// Logs an error of the site about a SKU.
        /// </summary>
        public void SaveLog(string site, string skunID, string message)
        {
            ProductLog(site, skunID, "", "F", message);
        }

        /// <summary>
        /// Logs an error of Paipai's API about a style (and item).
        /// </summary>
        public void paipaierrlog(string styleID, string itemID, string message)
        {
            ProductLog("PAIPAI", styleID, itemID, "F", message);
        }

        #endregion

        #region lists of the malls

        /// <summary>
        /// The styles queued for Youle: styleID.
        /// </summary>
        public DataTable GetYouLeUploadItem()
        {
            return Query("select style as \"styleID\" from um_styleupload where upper(site) = 'YOULE' and status = 'N' order by createtime, style");
        }

        /// <summary>
        /// The styles queued for Youle are written to its upload file: they leave the queue.
        /// </summary>
        public void InsertYouLeItem()
        {
            Exec("update um_styleupload set status = 'Y' where upper(site) = 'YOULE' and status = 'N'");
        }

        /// <summary>
        /// eBay's work by market (mkt, from the sites EBAY_&lt;market&gt;): table 0 the styles to
        /// upload, 1 their images, 2 the stock of the SKUs on eBay.
        /// </summary>
        public DataSet GetEBayUpdateStockAndUploadAndDownStyle()
        {
            return QuerySet("select substr(q.site, 6) as mkt, q.style from um_styleupload q where q.site like 'EBAY_%' and q.status = 'N' order by 1, 2;"
                + " select substr(q.site, 6) as mkt, q.style, i.colr, i.url from um_styleupload q join um_styleimage i on i.style = q.style where q.site like 'EBAY_%' and q.status = 'N'"
                + " order by 1, 2, i.colr, i.seq;"
                + " select substr(u.uksite, 6) as mkt, s.skun, u.ukusku, s.onhand from unskun u join um_skun s on s.skun = u.ukgsku where u.uksite like 'EBAY_%' and u.ukunum <> 'X' order by 1, 2");
        }

        /// <summary>
        /// The styles on sale on Pinduoduo that have SKUs not on it yet (colours and sizes to add): style.
        /// </summary>
        public DataSet GenOnsaleStyleByPDD()
        {
            return QuerySet("select distinct s.style from um_skun s where s.status = 'Y' and s.style in (select ukgsty from unskun where upper(uksite) = 'PDD' and ukunum = '0')"
                + " and not exists (select 1 from unskun u where upper(u.uksite) = 'PDD' and u.ukgsku = s.skun) order by 1");
        }

        /// <summary>
        /// The SKUs of a style not on Suning yet, with their colour's first image: style, colorname,
        /// colorUrl, sku.
        /// </summary>
        public DataSet GenIncrementStyleBySuNing(string styleID)
        {
            return QuerySet("select s.style, s.colrname as colorname, coalesce((select url from um_styleimage i where i.style = s.style and i.colr = s.colrid order by i.seq limit 1), '') as \"colorUrl\","
                + " s.skun as sku from um_skun s where s.style = @style and s.status = 'Y' and not exists (select 1 from unskun u where upper(u.uksite) like 'SUNING%' and u.ukgsku = s.skun)"
                + " order by s.skun", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The price list followed on the site: sku, pasin, mallid, productName, qty, oriprice,
        /// curprice, whlprice, old_whlprice, new_whlprice, oldprice, newprice, and for a sale's price
        /// list bdate, edate, brand, brandName, styleID, colorID, colorName, orimarketprice,
        /// marketprice, reson; for Suning's price letter skun, price (the new supply price), malltype.
        /// </summary>
        public DataTable GetFollowPriceDB(string site)
        {
            return Query("select sku, asin as pasin, mallid, productname as \"productName\", qty, oriprice, curprice, newwhlprice as whlprice, oldwhlprice as old_whlprice,"
                + " newwhlprice as new_whlprice, oldprice, newprice, bdate, edate, brand, brandname as \"brandName\", styleid as \"styleID\", colorid as \"colorID\","
                + " colorname as \"colorName\", orimarketprice, marketprice, reson, sku as skun, newwhlprice as price, malltype from um_followprice where site = @site order by sku", P("@site", site));
        }

        #endregion
    }
}
