using System;
using System.Collections;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// The ERP sku of a mall's item (unskun), colour and size ids, sku splits and presale styles.
    /// </summary>
    public partial class UMOrderBLL
    {
        /// <summary>
        /// The ERP sku that the mall's sku maps to (or the code itself when the site keeps it as an ERP
        /// sku), empty when it is not mapped; deleted mappings (ukunum X) do not count.
        /// </summary>
        public string GetSkunBySite(string mallSku, string site)
        {
            return Text("select ukgsku from unskun where uksite = @site and (ukusku = @sku or ukgsku = @sku) and ukunum <> 'X' and coalesce(ukgsku, '') <> ''"
                + " order by ukusku = @sku desc, modifytime desc limit 1", P("@site", site), P("@sku", mallSku));
        }

        /// <summary>
        /// The ERP sku that the mall's sku maps to, with its ERP style.
        /// </summary>
        public string GetSkunBySiteWithStyleID(string mallSku, string site, out string styleID)
        {
            DataTable dt = Table("select ukgsku, ukgsty from unskun where uksite = @site and (ukusku = @sku or ukgsku = @sku) and ukunum <> 'X' and coalesce(ukgsku, '') <> ''"
                + " order by ukusku = @sku desc, modifytime desc limit 1", P("@site", site), P("@sku", mallSku));
            styleID = dt.Rows.Count == 0 ? string.Empty : dt.Rows[0]["ukgsty"].ToString().Trim();
            return dt.Rows.Count == 0 ? string.Empty : dt.Rows[0]["ukgsku"].ToString().Trim();
        }

        /// <summary>
        /// The mapping rows of the mall's sku (ukgsku, ukusty, ukusku, ukgsty).
        /// </summary>
        public DataTable GetSkunByMallCode(string mallSku, string site)
        {
            return Table("select ukgsku, ukusty, ukusku, ukgsty from unskun where uksite = @site and ukusku = @sku and ukunum <> 'X'", P("@site", site), P("@sku", mallSku));
        }

        /// <summary>
        /// The sku that a store's old sku was renamed to, the sku itself when it was not.
        /// </summary>
        public string GetNewSkun(string site, string skun)
        {
            string newSkun = Text("select newskun from um_newskun where site = @site and oldskun = @skun limit 1", P("@site", site), P("@skun", skun));
            return newSkun.Length == 0 ? skun : newSkun;
        }

        /// <summary>
        /// The full (longer than 11) ERP sku of a Taiwan mall's goods number, empty when none is kept.
        /// </summary>
        public string GetLongSKU_TW(string goodsNo, string site)
        {
            return Text("select ukgsku from unskun where uksite = @site and (ukusku = @code or ukgsku = @code) and ukunum <> 'X' and length(ukgsku) > 11"
                + " order by ukusku = @code desc, modifytime desc limit 1",
                P("@site", site), P("@code", goodsNo));
        }

        /// <summary>
        /// The ERP sku of an Amazon product code.
        /// </summary>
        public string GetAmazonSkun(string productCode)
        {
            return GetSkunBySite(productCode, "AMAZON");
        }

        /// <summary>
        /// The ERP sku of an Amazon product code (Skun) and whether it splits into other skus (Spit Y/N);
        /// empty when it is not mapped.
        /// </summary>
        public IDictionary GetAmazonSkunProp(string productCode)
        {
            Hashtable props = new Hashtable();
            string skun = GetAmazonSkun(productCode);
            if (skun.Length > 0)
            {
                props["Skun"] = skun;
                props["Spit"] = GetSkunSplitStat(skun) ? "Y" : "N";
            }
            return props;
        }

        /// <summary>
        /// The ERP sku of a product code at a shop.
        /// </summary>
        public string GetSkun(string productCode, string shop)
        {
            return GetSkunBySite(productCode, shop);
        }

        /// <summary>
        /// The ERP sku of a Taobao shop's sku.
        /// </summary>
        public string GetTigerSkuByTaobaoBrountSku(string cfrom, string sku)
        {
            return GetSkunBySite(sku, cfrom);
        }

        /// <summary>
        /// The ERP sku of a Lazada shop sku of the market; reverse gives the shop sku of an ERP sku.
        /// </summary>
        public string Lazada_GetSkuByShopSku(string sku, string market, bool reverse)
        {
            string sql = reverse ? "select ukusku from unskun where uksite = @site and ukgsku = @sku and ukunum <> 'X' order by modifytime desc limit 1"
                : "select ukgsku from unskun where uksite = @site and ukusku = @sku and ukunum <> 'X' order by modifytime desc limit 1";
            return Text(sql, P("@site", "LAZADA_" + market), P("@sku", sku));
        }

        /// <summary>
        /// The colour id of a colour name of the style, empty when it is unknown.
        /// </summary>
        public string GetColrID(string style, string colorName)
        {
            return Text("select colrid from um_stylecolor where style = @style and colrname = @name limit 1", P("@style", style), P("@name", colorName));
        }

        /// <summary>
        /// The size id of a size name of the style, empty when it is unknown.
        /// </summary>
        public string GetSizeID(string style, string sizeName)
        {
            return Text("select sizeid from um_stylesize where style = @style and sizename = @name limit 1", P("@style", style), P("@name", sizeName));
        }

        /// <summary>
        /// Whether the sku is a set that splits into other skus.
        /// </summary>
        public bool GetSkunSplitStat(string skun)
        {
            return Text("select 'Y' from um_skunsplit where skun = @skun limit 1", P("@skun", skun)) == "Y";
        }

        /// <summary>
        /// The skus that qty of a set split into (sku, qty, price), the amount shared out by each part's
        /// rate; no rows when the sku does not split.
        /// </summary>
        public DataTable GetSplitSku(string skun, decimal amount, int qty)
        {
            return Table("select subskun as sku, qty * @qty as qty, round(@amount * rate / (qty * @qty), 2) as price from um_skunsplit where skun = @skun order by subskun",
                P("@skun", skun), P("@amount", amount), P("@qty", qty));
        }

        /// <summary>
        /// Whether the style is on presale at the mall.
        /// </summary>
        public bool CheckStylePresaleBySite(string style, string site)
        {
            return Text("select 'Y' from um_presale where site = @site and style = @style limit 1", P("@site", site), P("@style", style)) == "Y";
        }

        /// <summary>
        /// Whether the sku belongs to a style on presale at the mall.
        /// </summary>
        public bool IsPresaleItembySite(string site, string skun)
        {
            return Text("select 'Y' from um_presale where site = @site and @skun like style || '%' limit 1", P("@site", site), P("@skun", skun)) == "Y";
        }
    }
}
