using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// Styles: names, descriptions, brand, colours, prices and the settings of a style on a site.
    /// </summary>
    public partial class UMProductBLL
    {
        #region names and descriptions

        /// <summary>
        /// The style's name in Chinese.
        /// </summary>
        public string GetStyleName(string styleID)
        {
            return GetStyleName(styleID, "CN");
        }

        /// <summary>
        /// The style's name in the language (CN, TC, SC, EN, ...).
        /// </summary>
        public string GetStyleName(string styleID, string lang)
        {
            return Text("select stylename from um_stylelang where style = @style and lang = @lang", P("@style", StyleOf(styleID)), P("@lang", lang));
        }

        /// <summary>
        /// The style's description in Chinese.
        /// </summary>
        public string GetStyleDesc(string styleID)
        {
            return GetStyleDesc(styleID, "CN");
        }

        /// <summary>
        /// The style's description in the language, the Chinese one when it has none.
        /// </summary>
        public string GetStyleDesc(string styleID, string lang)
        {
            return Text("select styledesc from um_stylelang where style = @style and lang in (@lang, 'CN') order by case when lang = @lang then 0 else 1 end limit 1",
                P("@style", StyleOf(styleID)), P("@lang", lang));
        }

        /// <summary>
        /// The style's description in the language only: "" when it has none in it.
        /// </summary>
        public string GetStyleDescNew(string styleID, string lang)
        {
            return Text("select styledesc from um_stylelang where style = @style and lang = @lang", P("@style", StyleOf(styleID)), P("@lang", lang));
        }

        /// <summary>
        /// A text kept by key and language, e.g. ES_STYLEDESC_&lt;style&gt;.
        /// </summary>
        public string GetDescByKEY(string key, string lang)
        {
            return Text("select svalue from um_langvalue where skey = @skey and lang = @lang", P("@skey", key), P("@lang", lang));
        }

        /// <summary>
        /// The text of a colour or size (or the whole style) under a key, e.g. ES_COLORNAME, ES_SIZENAME,
        /// PRODUCTNAME: kept as key_style_id.
        /// </summary>
        public string GetStyleColrByKey(string lang, string styleID, string id, string key)
        {
            return GetDescByKEY(key + "_" + StyleOf(styleID) + "_" + id, lang);
        }

        /// <summary>
        /// The words put before the name in a title.
        /// </summary>
        public string GetStyleTitleHead(string styleID)
        {
            return Text("select titlehead from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The words put before the name in a title on the site: the site's TitleHead setting, else the style's.
        /// </summary>
        public string GetStyleTitleHead(string styleID, string site)
        {
            string head = GetStyleSetting(site, styleID, "TitleHead");
            return string.IsNullOrEmpty(head) ? GetStyleTitleHead(styleID) : head;
        }

        public string GetStyleTitleHeadEN(string styleID)
        {
            return Text("select titleheaden from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The title chosen for the style on the site ("" when none), from the start-th character,
        /// at most length characters when length is above 0.
        /// </summary>
        public string GetStyleTitleSpecial(string site, string styleID, int start, int length)
        {
            string title = GetStyleSetting(site, styleID, "Title");
            if (start > 0)
                title = start < title.Length ? title.Substring(start) : string.Empty;
            if (length > 0 && title.Length > length)
                title = title.Substring(0, length);
            return title;
        }

        /// <summary>
        /// The title chosen for the style in a Shopee shop.
        /// </summary>
        public string GetstyleNameShopee(string styleID, string shop)
        {
            return GetStyleSetting(shop, styleID, "Title");
        }

        /// <summary>
        /// Keeps the short title that the mall gave the item of the style.
        /// </summary>
        public void SaveProductTitledetai(string site, string styleID, string colorID, string sizeID, string title)
        {
            SaveStyleSetting(site, styleID + colorID + sizeID, "ShortTitle", title);
        }

        #endregion

        #region brand and attributes

        public string GetStyleBrand(string styleID)
        {
            return Text("select brand from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The style's brand (BLS, ...).
        /// </summary>
        public string UMProduct_getDFbrand(string styleID)
        {
            return GetStyleBrand(styleID);
        }

        /// <summary>
        /// The brand as Dangdang names it: the site's name of the style's brand, else the brand.
        /// </summary>
        public string GETbranbydangdang(string styleID, string site)
        {
            return Text("select coalesce(b.mallbrand, s.brand) from um_style s left join um_brandmap b on b.site = @site and b.brand = s.brand where s.style = @style",
                P("@style", StyleOf(styleID)), P("@site", site));
        }

        public string GetGender(string styleID)
        {
            return Text("select gender from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        public string Getfabric(string styleID)
        {
            return Text("select fabric from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The style's brand, gender, place and category: one row, none for an unknown style.
        /// </summary>
        public DataTable GetStyleInfon(string styleID)
        {
            return Query("select brand as \"BRAND\", gender, place as \"PLACE\", category as \"CATEGORY\" from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The package of the style: slength, swidth, sheight (cm) and sgrossweight (kg).
        /// </summary>
        public DataTable GetPackageSize(string site, string styleID)
        {
            return Query("select slength, swidth, sheight, sgrossweight from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The date the style is back in stock, "" when none is set.
        /// </summary>
        public string GetStyleBackOrderDate(string styleID)
        {
            return Text("select backorderdate from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The barcode of a SKU.
        /// </summary>
        public string GetStyleBarcode(string skunID)
        {
            return Text("select barcode from um_skun where skun = @skun", P("@skun", skunID));
        }

        /// <summary>
        /// The barcodes of the SKUs of a comma separated list, in its order, each followed by a comma.
        /// </summary>
        public string GetSkusBarcode(string skunIDs)
        {
            string barcodes = string.Empty;
            foreach (string skun in skunIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                barcodes += GetStyleBarcode(skun.Trim()) + ",";
            return barcodes;
        }

        /// <summary>
        /// The name of the category of the channel the style is put in.
        /// </summary>
        public string GetStyleMallCateName(string styleID, int channel)
        {
            return Text("select c.categoryname from um_stylecategory s join um_category c on c.site = s.site and c.categoryid = s.categoryid and c.categorytype = s.categorytype"
                + " where s.site = @site and s.styleid = @style order by s.categorytype limit 1", P("@site", channel.ToString()), P("@style", StyleOf(styleID)));
        }

        #endregion

        #region colours

        /// <summary>
        /// The style's default colour: the one set on the style, else its first colour.
        /// </summary>
        public string GetStyleDefaultColr(string styleID)
        {
            string colr = Text("select defaultcolr from um_style where style = @style", P("@style", StyleOf(styleID)));
            if (string.IsNullOrEmpty(colr))
                colr = Text("select colrid from um_skun where style = @style order by colrid limit 1", P("@style", StyleOf(styleID)));
            return colr;
        }

        public string UMProduct_getDFcolor(string styleID)
        {
            return GetStyleDefaultColr(styleID);
        }

        /// <summary>
        /// The colours of a list of SKUs, in their first order, each with the stock of all its SKUs.
        /// </summary>
        public List<UmSkun> GetStyleColr(List<UmSkun> skuns)
        {
            List<UmSkun> colors = new List<UmSkun>();
            foreach (UmSkun s in skuns)
            {
                UmSkun c = colors.Find(x => x.ColorID == s.ColorID);
                if (c == null)
                {
                    c = new UmSkun(s.StyleID, s.SkunID, 0, s.ColorID, "", s.ColorName, "", s.Price);
                    c.TimeStamp = s.TimeStamp;
                    colors.Add(c);
                }
                c.Onhand += s.Onhand;
            }
            return colors;
        }

        public string GetStyleColrName(string styleID, string colorID)
        {
            return Text("select colrname from um_skun where style = @style and colrid = @colr limit 1", P("@style", StyleOf(styleID)), P("@colr", colorID));
        }

        /// <summary>
        /// The colour series (red, blue, ...) of a colour of the style.
        /// </summary>
        public string GetColorSeries(string styleID, string colorID)
        {
            return Text("select colrseries from um_skun where style = @style and colrid = @colr limit 1", P("@style", StyleOf(styleID)), P("@colr", colorID));
        }

        /// <summary>
        /// The mall's name of a colour of the style from the colour mapping ("" when it has none).
        /// </summary>
        public string GetColorService(string styleID, string colorID, string site)
        {
            return Text("select colrname from um_colormap where style = @style and colrid = @colr and site = @site", P("@style", StyleOf(styleID)), P("@colr", colorID), P("@site", site ?? ""));
        }

        /// <summary>
        /// Whether the style's colour has a SKU that is active.
        /// </summary>
        public bool ColorActive(string styleID, string colorID)
        {
            return Exists("select 1 from um_skun where style = @style and colrid = @colr and status = 'Y'", P("@style", StyleOf(styleID)), P("@colr", colorID));
        }

        /// <summary>
        /// Wish's name of a colour, "" when Wish has none for it.
        /// </summary>
        public static string GetColorNameByWish(string color)
        {
            return Text("select wishname from um_wishname where kind = 'COLOR' and lower(name) = lower(@name)", P("@name", color));
        }

        /// <summary>
        /// Wish's name of a size, "" when Wish has none for it.
        /// </summary>
        public static string GetSizeNameByWish(string size)
        {
            return Text("select wishname from um_wishname where kind = 'SIZE' and lower(name) = lower(@name)", P("@name", size));
        }

        #endregion

        #region prices

        /// <summary>
        /// A price of the style on the site: the site's price of the type for the market, else for
        /// any market, else the style's own price (oriprice or price); 0 for an unknown style.
        /// </summary>
        private static decimal StylePrice(string site, string styleID, string market, string priceType, string styleColumn)
        {
            string sql = "select price from um_styleprice where site = @site and style = @style and pricetype = @type and market in (@market, '')"
                + " order by case when market = @market then 0 else 1 end limit 1";
            string price = Text(sql, P("@site", site), P("@style", styleID), P("@type", priceType), P("@market", market ?? ""));
            if (price.Length == 0 && styleColumn != null)
                price = Text("select " + styleColumn + " from um_style where style = @style", P("@style", StyleOf(styleID)));
            return price.Length == 0 ? 0 : decimal.Parse(price, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The tag price of the style on the site.
        /// </summary>
        public decimal GetstyleOriPrice(string site, string styleID)
        {
            return GetstyleOriPrice(site, styleID, "");
        }

        public decimal GetstyleOriPrice(string site, string styleID, string market)
        {
            return StylePrice(site, StyleOf(styleID), market, "ORI", "oriprice");
        }

        /// <summary>
        /// The price the style is sold at on the site.
        /// </summary>
        public decimal GetstylePrice(string site, string styleID)
        {
            return GetstylePrice(site, styleID, "");
        }

        public decimal GetstylePrice(string site, string styleID, string market)
        {
            return StylePrice(site, StyleOf(styleID), market, "CUR", "price");
        }

        /// <summary>
        /// A price of the style on the site by price type number (1 the tag price, 2 the sale price
        /// unless the site keeps a price of that type).
        /// </summary>
        public decimal GetTypePrice(string site, string styleID, int priceType)
        {
            decimal price = StylePrice(site, StyleOf(styleID), "", priceType.ToString(), null);
            if (price != 0)
                return price;
            return priceType == 1 ? GetstyleOriPrice(site, styleID) : GetstylePrice(site, styleID);
        }

        /// <summary>
        /// The price of a SKU on the site and market: the site's price of the SKU, else the SKU's own
        /// price, else the style's.
        /// </summary>
        public decimal GetSkunPrice(string site, string skunID, string market)
        {
            decimal price = StylePrice(site, skunID, market, "CUR", null);
            if (price != 0)
                return price;
            string skunPrice = Text("select price from um_skun where skun = @skun and price > 0", P("@skun", skunID));
            if (skunPrice.Length > 0)
                return decimal.Parse(skunPrice, System.Globalization.CultureInfo.InvariantCulture);
            return GetstylePrice(site, skunID, market);
        }

        /// <summary>
        /// MOMO's price of the style (key) and its tag price (value), as text with two decimals.
        /// </summary>
        public KeyValuePair<string, string> GetMoMoPrice(string styleID)
        {
            return new KeyValuePair<string, string>(GetstylePrice("MOMO", styleID).ToString("f2"), GetstyleOriPrice("MOMO", styleID).ToString("f2"));
        }

        /// <summary>
        /// The highest price ending in 9 that is not above the price (9 and below stay as they are).
        /// </summary>
        public decimal GetSpecificPrice(decimal price)
        {
            decimal whole = Math.Floor(price);
            if (whole < 10)
                return whole;
            decimal p = Math.Floor(whole / 10) * 10 + 9;
            return p > whole ? p - 10 : p;
        }

        /// <summary>
        /// Whether the tag price the style is sold with agrees with the ERP's (EO) price; a style
        /// with no EO price passes.
        /// </summary>
        public bool CheckTaobaoPriceOnlineandEO(string styleID)
        {
            return Exists("select 1 from um_style where style = @style and (eoprice is null or eoprice = oriprice)", P("@style", StyleOf(styleID)));
        }

        #endregion

        #region settings of a style on a site

        /// <summary>
        /// A setting of the style on the site (UpdateImage, Title, ...), "" when it is not set.
        /// </summary>
        public string GetStyleSetting(string site, string styleID, string key)
        {
            return Text("select svalue from um_stylesetting where site = @site and style = @style and skey = @skey", P("@site", site), P("@style", styleID), P("@skey", key));
        }

        private static void SaveStyleSetting(string site, string styleID, string key, string value)
        {
            Exec("insert into um_stylesetting (site, style, skey, svalue) values (@site, @style, @skey, @svalue)"
                + " on conflict (site, style, skey) do update set svalue = excluded.svalue", P("@site", site), P("@style", styleID), P("@skey", key), P("@svalue", value ?? ""));
        }

        private bool IsSet(string site, string styleID, string key)
        {
            return GetStyleSetting(site, StyleOf(styleID), key) == "Y";
        }

        /// <summary>
        /// Whether a flag (Delisting, ...) is set on the style for the site.
        /// </summary>
        public bool GetStyle_Specialproperty(string site, string styleID, string key)
        {
            return IsSet(site, styleID, key);
        }

        /// <summary>
        /// Whether an upload step (updateprice, ...) is barred for the style on the site.
        /// </summary>
        public bool GetUploadStat(string site, string key, string styleID)
        {
            return IsSet(site, styleID, key);
        }

        /// <summary>
        /// Whether a setting (FreightTemplate, ...) is on for the style on the site.
        /// </summary>
        public bool GetTbdstySetting(string site, string styleID, string key)
        {
            return IsSet(site, styleID, key);
        }

        /// <summary>
        /// Whether the detail page of the style is locked against updates on the site.
        /// </summary>
        public bool CheckStyleLockDetail(string site, string styleID)
        {
            return IsSet(site, styleID, "LockDetail");
        }

        /// <summary>
        /// Whether the style may be synchronised to the site: true unless its SyncState is N.
        /// </summary>
        public bool Chk_styleSyncState(string styleID, string site)
        {
            return GetStyleSetting(site, StyleOf(styleID), "SyncState") != "N";
        }

        /// <summary>
        /// Whether the style is on presale on the site.
        /// </summary>
        public bool checkStylePreSaleState(string styleID, string site)
        {
            return Exists("select 1 from um_presale where site = @site and style = @style", P("@site", site), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// Whether the item is a split (fake) style on the channel.
        /// </summary>
        public bool checkSplitStyleState(string channel, string styleID)
        {
            return Exists("select 1 from um_splitstyle where site = @site and fakestyle = @style", P("@site", channel), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// Whether the style is held for Taobao's 11.11 (no SKU is added to it meanwhile).
        /// </summary>
        public bool GetStatBytaobao11(string styleID)
        {
            return IsSet("TAOBAO", styleID, "Taobao11");
        }

        /// <summary>
        /// Whether the style is one of the offline shops' styles.
        /// </summary>
        public bool CheckStyleISOffline(string styleID)
        {
            return Exists("select 1 from um_style where style = @style and offline = 'Y'", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// Whether the style's first pictures are the watermarked ones.
        /// </summary>
        public bool ChecktaobaoFirstpicplace(string styleID)
        {
            return Exists("select 1 from um_style where style = @style and firstpic = 'Y'", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// Whether the style of the SKU is in a holding plan of the channel.
        /// </summary>
        public bool CheckStyleInHoldingPlan(string channel, string skunID)
        {
            return Exists("select 1 from um_holdplan where channel = @channel and style = @style", P("@channel", channel), P("@style", StyleOf(skunID)));
        }

        /// <summary>
        /// How the style is to be uploaded to Paipai first: "0" free shipping, "2" paid, "" not at all.
        /// </summary>
        public string paipaicheckCZ(string site, string styleID)
        {
            return GetStyleSetting(site, StyleOf(styleID), "CZ");
        }

        /// <summary>
        /// The split style sold on the site under the code: sourcestyle, fakestyle, defaultcolor,
        /// title, shorttitle, sellpoint (text), defaultprice (decimal) and colors (List&lt;SplitColr&gt;,
        /// its colours with their source and fake style and colour); null when the code is not a
        /// split style.
        /// </summary>
        public IDictionary GetSplitStyleProperty(string site, string styleID)
        {
            DataTable dt = Query("select sourcestyle, fakestyle, defaultcolor, title, shorttitle, sellpoint, defaultprice from um_splitstyle where site = @site and fakestyle = @style",
                P("@site", site), P("@style", StyleOf(styleID)));
            if (dt.Rows.Count == 0)
                return null;
            IDictionary dict = new Hashtable();
            foreach (DataColumn c in dt.Columns)
                dict[c.ColumnName] = dt.Rows[0][c];
            List<SplitColr> colors = new List<SplitColr>();
            foreach (DataRow r in Query("select splitstyle, splitcolor, sourcestyle, sourcecolor, fakestyle, fakecolor from um_splitcolor where site = @site and splitstyle = @style order by splitcolor",
                P("@site", site), P("@style", StyleOf(styleID))).Rows)
                colors.Add(new SplitColr
                {
                    SplitStyle = (string)r["splitstyle"],
                    SplitColor = (string)r["splitcolor"],
                    SourceStyle = (string)r["sourcestyle"],
                    SourceColor = (string)r["sourcecolor"],
                    FakeStyle = (string)r["fakestyle"],
                    FakeColor = (string)r["fakecolor"]
                });
            dict["colors"] = colors;
            return dict;
        }

        /// <summary>
        /// The codes the style is sold under: itself, then its split styles.
        /// </summary>
        public List<string> GetMSTYLE(string styleID)
        {
            List<string> styles = new List<string>();
            styles.Add(StyleOf(styleID));
            foreach (string fake in Column("select distinct fakestyle from um_splitstyle where sourcestyle = @style order by fakestyle", P("@style", StyleOf(styleID))))
                styles.Add(fake);
            return styles;
        }

        /// <summary>
        /// Puts the style on the list of styles whose detail page is redone on the site.
        /// </summary>
        public void InsertFireCow(string site, string styleID)
        {
            Exec("insert into um_firecow (site, style) values (@site, @style)", P("@site", site), P("@style", styleID));
        }

        #endregion

        #region styles queued for a site

        /// <summary>
        /// The styles queued for the site, oldest first.
        /// </summary>
        public List<string> GetStyleArr(string site)
        {
            return Column("select style from um_styleupload where site = @site and status = 'N' order by createtime, style", P("@site", site));
        }

        /// <summary>
        /// The first count styles queued for upload to the site; they leave the queue.
        /// </summary>
        public List<string> UploadProductBySite(string site, int count)
        {
            return Column("update um_styleupload set status = 'Y' where (site, style) in (select site, style from um_styleupload where site = @site and status = 'N'"
                + " order by createtime, style limit @count) returning style", P("@site", site), P("@count", count));
        }

        #endregion
    }
}
