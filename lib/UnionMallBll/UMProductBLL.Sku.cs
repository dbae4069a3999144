using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace UnionMallBll
{
    /// <summary>
    /// SKUs: the malls' ids of the SKUs (unskun), the stock the malls are sent and its logs.
    /// </summary>
    public partial class UMProductBLL
    {
        #region the malls' ids of the SKUs

        /// <summary>
        /// Keeps the mall's ids of an ERP SKU on a site: the row of the site and SKU is updated
        /// (empty ids leave the kept ones) or added. Returns the rows written.
        /// </summary>
        private static int SaveUnskun(string site, string gsku, string gsty, string usku, string usty, string status, string memo)
        {
            SqlParameter[] paras = new SqlParameter[] {
                P("@site", site), P("@gsku", gsku ?? ""), P("@gsty", string.IsNullOrEmpty(gsty) ? StyleOf(gsku) : gsty), P("@usku", usku ?? ""),
                P("@usty", usty ?? ""), P("@num", UnNum(status)), P("@memo", memo ?? "") };
            int n = Exec("update unskun set ukusku = coalesce(nullif(@usku, ''), ukusku), ukusty = coalesce(nullif(@usty, ''), ukusty), ukgsty = @gsty,"
                + " ukunum = @num, ukmemo = coalesce(nullif(@memo, ''), ukmemo), modifytime = now() where uksite = @site and ukgsku = @gsku", paras);
            if (n == 0)
                n = Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum, ukmemo) values (@site, @gsku, @gsty, @usku, @usty, @num, @memo)", paras);
            return n;
        }

        /// <summary>
        /// Keeps the mall's SKU id of an ERP SKU on the site with its status (0 on sale, 1 not, X
        /// deleted) and returns the mall's SKU id now kept.
        /// </summary>
        public string GetSku(string site, string skunID, string mallSkuID, string status)
        {
            SaveUnskun(site, skunID, null, mallSkuID, null, status, null);
            return LoadSkuIID(site, skunID);
        }

        /// <summary>
        /// Keeps the mall's SKU id of an ERP SKU on the site as on sale.
        /// </summary>
        public void GetSku(string site, string skunID, string mallSkuID)
        {
            GetSku(site, skunID, mallSkuID, "0");
        }

        /// <summary>
        /// Keeps the mall's SKU id and item id of an ERP SKU on the site with its status.
        /// </summary>
        public void GetSku(string site, string skunID, string mallSkuID, string status, string mallStyleID)
        {
            SaveUnskun(site, skunID, null, mallSkuID, mallStyleID, status, null);
        }

        /// <summary>
        /// Two forms share these six texts. With a status (0, 1, X) last it is a channel's row:
        /// channel, ERP style, ERP SKU, mall item id, mall SKU id, status. Else it is a site's row:
        /// site, ERP SKU, mall SKU id, status, mall item id and a note (the item's page, colour, ...).
        /// </summary>
        public void GetSku(string site, string a, string b, string c, string d, string e)
        {
            if (e == "0" || e == "1" || e == "X")
                SaveUnskun(site, b, a, d, c, e, null);
            else
                SaveUnskun(site, a, null, b, d, c, e);
        }

        /// <summary>
        /// Keeps a channel's row: the mall's item and SKU ids of an ERP style and SKU with the status
        /// (0 on sale, 1 not, X deleted). Returns the rows written.
        /// </summary>
        public int GetSku(int channel, string styleID, string skunID, string mallStyleID, string mallSkuID, string status)
        {
            return SaveUnskun(channel.ToString(), skunID, styleID, mallSkuID, mallStyleID, status, null);
        }

        /// <summary>
        /// The rows kept for the SKUs of a style (or SKU) on the site: ukgsku, ukgsty, ukusku, ukusty, ukunum.
        /// </summary>
        public DataTable GetSku(string site, string styleID)
        {
            return Query("select uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum, ukmemo from unskun where uksite = @site and ukgsku like @code || '%' order by ukgsku",
                P("@site", site), P("@code", (styleID ?? "").Trim()));
        }

        /// <summary>
        /// Paipai's rows: the item's SKU id of a local code with its status.
        /// </summary>
        public void GetSku_paipai(string site, string styleID, string skuID, string status)
        {
            SaveUnskun(site, styleID, null, skuID, null, status, null);
        }

        /// <summary>
        /// Keeps the mall's item id and SKU id of an ERP SKU on the site.
        /// </summary>
        public void SaveStyleOutID(string site, string mallStyleID, string skunID, string mallSkuID)
        {
            SaveStyleOutID(site, mallStyleID, skunID, mallSkuID, "0");
        }

        /// <summary>
        /// Keeps the mall's item id and SKU id of an ERP SKU on the site with a status (0, 1, CANCEL).
        /// </summary>
        public void SaveStyleOutID(string site, string mallStyleID, string skunID, string mallSkuID, string status)
        {
            SaveUnskun(site, skunID, null, mallSkuID, mallStyleID, status, null);
        }

        /// <summary>
        /// Keeps a SKU downloaded from Yahoo's malls with its item id and status.
        /// </summary>
        public void SaveYahooSkunTiger13(string site, string skunID, string mallStyleID, string status)
        {
            SaveUnskun(site, skunID, null, null, mallStyleID, status, null);
        }

        /// <summary>
        /// The mall's SKU id of an ERP SKU on the site, "" when none is kept.
        /// </summary>
        public string LoadSkuIID(string site, string skunID)
        {
            return Text("select ukusku from unskun where uksite = @site and ukgsku = @gsku and coalesce(ukusku, '') <> '' order by modifytime desc limit 1",
                P("@site", site), P("@gsku", skunID));
        }

        /// <summary>
        /// The mall's item ids of a style (or SKU) on the site: those kept beside its SKUs (ukusty)
        /// and the one kept for the style's own code (ukusku of the row whose code is the style),
        /// where GetSku(site, item's outer id, item id, status) keeps a mall's item.
        /// </summary>
        public List<string> LoadSkuIIDList(string site, string code)
        {
            return Column("select ukusty from unskun where uksite = @site and ukgsku like @code || '%' and coalesce(ukusty, '') <> '' and ukunum <> 'X'"
                + " union select ukusku from unskun where uksite = @site and ukgsku like @code || '%' and ukgsku = ukgsty and coalesce(ukusku, '') <> '' and ukunum <> 'X' order by 1",
                P("@site", site), P("@code", (code ?? "").Trim()));
        }

        /// <summary>
        /// The mall's item id of a style on the site, "" when none is kept.
        /// </summary>
        public string LoadMallStyleID(string site, string styleID)
        {
            List<string> ids = GetTBMallids(site, styleID);
            return ids.Count == 0 ? string.Empty : ids[0];
        }

        /// <summary>
        /// The mall's item ids of a style on the site.
        /// </summary>
        public List<string> GetTBMallids(string site, string styleID)
        {
            return LoadSkuIIDList(site, StyleOf(styleID));
        }

        /// <summary>
        /// The ERP SKU of a mall's SKU (or item) id on the site, "" when it is not known.
        /// </summary>
        public string GetGIOSkuByUnimallItem(string mallSkuID, string site)
        {
            return Text("select ukgsku from unskun where upper(uksite) = upper(@site) and (ukusku = @id or ukusty = @id) order by case when ukusku = @id then 0 else 1 end, modifytime desc limit 1",
                P("@site", site), P("@id", mallSkuID));
        }

        public void DelSkuIDBySite(string site)
        {
            Exec("delete from unskun where uksite = @site", P("@site", site));
        }

        public void DelSkuIDByStyle(string site, string styleID)
        {
            Exec("delete from unskun where uksite = @site and (ukgsty = @style or ukgsku like @style || '%')", P("@site", site), P("@style", (styleID ?? "").Trim()));
        }

        /// <summary>
        /// Forgets a mall's item (or SKU) id on the site.
        /// </summary>
        public void DelSkuIDByID(string site, string mallID)
        {
            Exec("delete from unskun where uksite = @site and (ukusku = @id or ukusty = @id)", P("@site", site), P("@id", mallID));
        }

        /// <summary>
        /// The rows kept for a SKU on the site: skun (and as ukgsku), ukgsty, ukusku, ukusty, ukunum.
        /// </summary>
        public DataTable GetMallIDDT(string site, string skunID)
        {
            return Query("select ukgsku as skun, ukgsku, ukgsty, ukusku, ukusty, ukunum from unskun where uksite = @site and ukgsku = @gsku order by modifytime desc", P("@site", site), P("@gsku", skunID));
        }

        /// <summary>
        /// The rows kept for a SKU of the style on the site.
        /// </summary>
        public DataTable GetMallIDDT(string site, string skunID, string styleID)
        {
            return Query("select ukgsku as skun, ukgsku, ukgsty, ukusku, ukusty, ukunum from unskun where uksite = @site and ukgsku = @gsku and ukgsty = @style order by modifytime desc",
                P("@site", site), P("@gsku", skunID), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The ERP SKUs of a style kept on the site: ukgsku, ukusku.
        /// </summary>
        public DataTable GetUnskunList(string site, string styleID)
        {
            return Query("select ukgsku, ukusku, ukusty from unskun where uksite = @site and ukgsty = @style order by ukgsku", P("@site", site), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The ERP SKUs of a style kept on the site: Giosku.
        /// </summary>
        public DataTable LoadSku(string site, string styleID)
        {
            return Query("select ukgsku as \"Giosku\", ukusku from unskun where uksite = @site and ukgsty = @style and ukunum <> 'X' order by ukgsku", P("@site", site), P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The SKUs of a style uploaded to the site: SkunID.
        /// </summary>
        public DataTable GetUploadItem(string site, string styleID, string colorID)
        {
            return Query("select ukgsku as \"SkunID\", ukusku, ukusty from unskun where uksite = @site and ukgsty = @style and ukgsku like @style || @colr || '%' and ukunum <> 'X' order by ukgsku",
                P("@site", site), P("@style", StyleOf(styleID)), P("@colr", colorID ?? ""));
        }

        /// <summary>
        /// The first row kept for a style on the site: unionsku the mall's id, unionasin the mall's
        /// item id, giosku the ERP SKU; empty when the site keeps none.
        /// flag Y takes the row of the whole style (the parent), else the first SKU's.
        /// </summary>
        public IDictionary GetSkunASIN(string site, string styleID, string flag)
        {
            string sql = "select ukusku as unionsku, coalesce(ukusty, '') as unionasin, ukgsku as giosku from unskun where uksite = @site and ukgsku like @style || '%'"
                + (flag == "Y" ? " and ukgsku = @style" : " and length(ukgsku) > 11") + " order by ukgsku limit 1";
            DataTable dt = Query(sql, P("@site", site), P("@style", StyleOf(styleID)));
            IDictionary d = new Hashtable();
            if (dt.Rows.Count == 0)
                return d;
            d["unionsku"] = dt.Rows[0]["unionsku"].ToString();
            d["unionasin"] = dt.Rows[0]["unionasin"].ToString();
            d["giosku"] = dt.Rows[0]["giosku"].ToString();
            return d;
        }

        /// <summary>
        /// Marks a SKU of the JD sites as not synchronised (1) or synchronised (0).
        /// </summary>
        public void SaveJDSkuStat(string site, string skunID, string status)
        {
            SaveUnskun(site, skunID, null, null, null, status, null);
        }

        /// <summary>
        /// A SKU newly added on a JD site has its stock sent: it is on sale there now.
        /// </summary>
        public void updatejdAddState(string skunID)
        {
            Exec("update unskun set ukunum = '0', modifytime = now() where ukgsku = @gsku and ukunum = '1' and (upper(uksite) like '%JD%' or upper(uksite) like '%360%')", P("@gsku", skunID));
        }

        /// <summary>
        /// Youle's state (Y on sale) and stock of one of its SKU ids.
        /// </summary>
        public void UpdateUleSkunStatus(string mallSkuID, string state, int qty)
        {
            Exec("update unskun set ukunum = @num, modifytime = now() where upper(uksite) = 'YOULE' and ukusku = @id", P("@num", state == "Y" ? "0" : "1"), P("@id", mallSkuID));
            Exec("insert into um_iteminvy (site, skun, qty) values ('YOULE', @id, @qty) on conflict (site, skun) do update set qty = excluded.qty, modifytime = now()",
                P("@id", mallSkuID), P("@qty", qty));
        }

        #endregion

        #region stock

        private const string SkunColumns = "select s.style, s.skun, s.colrid, s.colrname, s.sizeid, s.sizename, s.sizenameen, s.sizenamesc, s.barcode, s.onhand, s.allowin, s.status, s.rstamp,"
            + " coalesce(sp.price, nullif(s.price, 0), cp.price, st.price, 0) as price, coalesce(u.ukusku, '') as ukusku"
            + " from um_skun s left join um_style st on st.style = s.style"
            + " left join um_styleprice sp on sp.site = @site and sp.style = s.skun and sp.pricetype = 'CUR' and sp.market = ''"
            + " left join um_styleprice cp on cp.site = @site and cp.style = s.style and cp.pricetype = 'CUR' and cp.market = ''"
            + " left join lateral (select ukusku from unskun where uksite = @site and ukgsku = s.skun order by modifytime desc limit 1) u on true ";

        /// <summary>
        /// The active SKUs of a style (or the SKUs of a code) for the site, in colour and size order,
        /// with the stock less the buffer held back (never below 0).
        /// </summary>
        private static List<UmSkun> Skuns(string code, string site, int buffer)
        {
            DataTable dt = Query(SkunColumns + "where s.skun like @code || '%' and s.status = 'Y' order by s.colrid, s.sizeid", P("@site", site ?? ""), P("@code", (code ?? "").Trim()));
            List<UmSkun> list = new List<UmSkun>();
            foreach (DataRow r in dt.Rows)
            {
                int onhand = Convert.ToInt32(r["onhand"]) - buffer;
                UmSkun s = new UmSkun(r["style"].ToString(), r["skun"].ToString(), onhand < 0 ? 0 : onhand, r["colrid"].ToString(), r["sizeid"].ToString(),
                    r["colrname"].ToString(), r["sizename"].ToString(), Convert.ToDecimal(r["price"]).ToString("f2", System.Globalization.CultureInfo.InvariantCulture));
                s.SizeNameEN = r["sizenameen"].ToString();
                s.SizeNameSC = r["sizenamesc"].ToString();
                s.Barcode = r["barcode"].ToString();
                s.AllowIn = (bool)r["allowin"];
                // The callers mark in Status the SKUs that a mall's listing holds; empty: not found there (yet).
                s.Status = string.Empty;
                s.TimeStamp = (Guid)r["rstamp"];
                s.SkuItemID = r["ukusku"].ToString();
                list.Add(s);
            }
            return list;
        }

        /// <summary>
        /// The SKUs of a style that the site may be sent, with the stock less the buffer (the
        /// site's stock filter) and the site's price; empty for an unknown style.
        /// </summary>
        public List<UmSkun> GetStyleWSInvy(string styleID, string site, int buffer)
        {
            return Skuns(StyleOf(styleID), site, buffer);
        }

        /// <summary>
        /// The SKUs of a SKU code (or of a style) with the stock less the buffer.
        /// </summary>
        public List<UmSkun> GetSkuWSInvy(string code, string site, int buffer)
        {
            return Skuns(code, site, buffer);
        }

        /// <summary>
        /// The SKUs of a style with all their stock.
        /// </summary>
        public List<UmSkun> GetStyleWSInvy626(string styleID, string site)
        {
            return Skuns(StyleOf(styleID), site, 0);
        }

        /// <summary>
        /// The SKUs of a style with all their stock and the shop's prices.
        /// </summary>
        public List<UmSkun> GetStyleShopee(string styleID, string site)
        {
            return Skuns(StyleOf(styleID), site, 0);
        }

        /// <summary>
        /// The SKUs of a style for Suning with the stock less the buffer.
        /// </summary>
        public List<UmSkun> GetStyleWSInvyBySuNing(string styleID, string site, int buffer, int channel)
        {
            return Skuns(StyleOf(styleID), site, buffer);
        }

        /// <summary>
        /// The stock of a style's SKUs uploaded to a Taiwan site: table 0 the items (prodid, IID), table 1
        /// the SKUs (skun, prodid, onhd, ssku the SKU as the mall lists it), table 2 the SKUs taken off
        /// sale there (sku), whose stock is left alone; null when the style was never uploaded there. The
        /// site's name is compared without case, as the ERP compares it.
        /// </summary>
        public DataSet GetStyleWSInvy_TW(string styleID, string site)
        {
            return StyleInvySet(styleID, site);
        }

        /// <summary>
        /// As GetStyleWSInvy_TW, the SKU table also giving the mall's variation (variation_sku,
        /// variation_id) and stock.
        /// </summary>
        public DataSet GetStyleWSInvy_TWII(string styleID, string site)
        {
            return StyleInvySet(styleID, site);
        }

        private static DataSet StyleInvySet(string styleID, string site)
        {
            SqlParameter[] paras = new SqlParameter[] { P("@site", site), P("@style", StyleOf(styleID)) };
            if (!Exists("select 1 from unskun where upper(uksite) = upper(@site) and ukgsty = @style", paras))
                return null;
            return QuerySet("select distinct ukusty as prodid, ukusty as \"IID\" from unskun where upper(uksite) = upper(@site) and ukgsty = @style order by 1;"
                + " select u.ukusty as prodid, s.skun, u.ukusku as variation_sku, u.ukusku as variation_id, s.onhand as onhd, s.onhand as stock, s.rstamp, coalesce(nullif(u.ukusku, ''), u.ukgsku) as ssku"
                + " from unskun u join um_skun s on s.skun = u.ukgsku where upper(u.uksite) = upper(@site) and u.ukgsty = @style and u.ukunum <> 'X' order by s.skun;"
                + " select ukgsku as sku from unskun where upper(uksite) = upper(@site) and ukgsty = @style and ukunum = '1' order by 1", paras);
        }

        /// <summary>
        /// The stock of a style's SKUs uploaded to AliExpress: sku, skuCode (the mall's SKU), id (the
        /// item), onhand; USINGJUSHUITAN N (the stock is the ERP's).
        /// </summary>
        public DataTable GetInvy_Aliexpress(string styleID)
        {
            return Query("select s.skun as sku, u.ukusku as \"skuCode\", u.ukusty as id, s.onhand, 'N' as \"USINGJUSHUITAN\" from unskun u join um_skun s on s.skun = u.ukgsku"
                + " where upper(u.uksite) = 'ALIEXPRESS' and u.ukgsty = @style and u.ukunum <> 'X' order by s.skun", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The stock of the SKUs on the JD sites: style, colrname, sizename, onhand.
        /// </summary>
        public DataTable GetJDInvyDt()
        {
            return Query("select distinct s.style, s.skun, s.colrname, s.sizename, s.onhand from um_skun s join unskun u on u.ukgsku = s.skun"
                + " where (upper(u.uksite) like '%JD%' or upper(u.uksite) like '%360%') and u.ukunum <> 'X' order by s.skun");
        }

        /// <summary>
        /// flag 0: the styles queued for the JD site with their SKUs (styleid, skun, onhand); flag 1:
        /// the SKUs kept on the site with their stock (skun, onhand).
        /// </summary>
        public DataTable GetJDUpdateStyle(string site, int flag)
        {
            if (flag == 0)
                return Query("select q.style as styleid, s.skun, s.onhand from um_styleupload q join um_skun s on s.style = q.style where q.site = @site and q.status = 'N' order by s.skun", P("@site", site));
            return Query("select s.skun, s.onhand, u.ukusku from unskun u join um_skun s on s.skun = u.ukgsku where u.uksite = @site and u.ukunum <> 'X' order by s.skun", P("@site", site));
        }

        /// <summary>
        /// The SKUs of a style kept on the site with the mall's ids and the stock less the buffer:
        /// skun, skunid, ukusku, ukusty, ukunum, onhand, rstamp. status N keeps those on sale (not X).
        /// </summary>
        public DataTable UpLoadItem(string site, string styleID, string status, int buffer)
        {
            return Query("select s.skun, s.skun as skunid, u.ukusku, u.ukusty, u.ukunum, greatest(s.onhand - @buffer, 0) as onhand, s.rstamp"
                + " from unskun u join um_skun s on s.skun = u.ukgsku where u.uksite = @site and u.ukgsty = @style and (@status <> 'N' or u.ukunum <> 'X') order by s.skun",
                P("@site", site), P("@style", StyleOf(styleID)), P("@status", status ?? ""), P("@buffer", buffer));
        }

        /// <summary>
        /// The SKUs of a style the site has no SKU id of yet (added colours and sizes), with the
        /// stock less the buffer: skun, skunid, ukusku (''), onhand, rstamp.
        /// </summary>
        public DataTable UpLoadItemAdd(string site, string styleID, string status, int buffer)
        {
            return Query("select s.skun, s.skun as skunid, coalesce(u.ukusku, '') as ukusku, coalesce(u.ukusty, '') as ukusty, greatest(s.onhand - @buffer, 0) as onhand, s.rstamp"
                + " from um_skun s left join unskun u on u.uksite = @site and u.ukgsku = s.skun where s.style = @style and s.status = 'Y' and coalesce(u.ukusku, '') = ''"
                + " and (@status <> 'N' or coalesce(u.ukunum, '0') <> 'X') order by s.skun",
                P("@site", site), P("@style", StyleOf(styleID)), P("@status", status ?? ""), P("@buffer", buffer));
        }

        /// <summary>
        /// The stock of all SKUs kept on Vjia: skun, qty, timestamp.
        /// </summary>
        public DataTable GetVjiaInvy()
        {
            return GetVjiaInvyStyle(string.Empty);
        }

        /// <summary>
        /// The stock of a style's SKUs kept on Vjia ("" all of them): skun, qty, timestamp.
        /// </summary>
        public DataTable GetVjiaInvyStyle(string styleID)
        {
            return Query("select s.skun, s.onhand as qty, s.rstamp as timestamp from unskun u join um_skun s on s.skun = u.ukgsku"
                + " where upper(u.uksite) = 'VJIA' and u.ukunum <> 'X' and (@style = '' or s.style = @style) order by s.skun", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The SKUs kept on the site with their stock: skunid (and skun), newinventory, oldinventory
        /// (the stock last put on the site, 0 if none), rstamp, ukusku, ukusty.
        /// </summary>
        public DataTable GetYouLeItem(string site)
        {
            return GetYouLeItem(site, string.Empty);
        }

        /// <summary>
        /// The SKUs of a style ("" all) kept on the site with their stock.
        /// </summary>
        public DataTable GetYouLeItem(string site, string styleID)
        {
            return Query("select s.skun as skunid, s.skun, s.onhand as newinventory, coalesce(i.qty, 0) as oldinventory, s.rstamp, u.ukusku, u.ukusty from unskun u join um_skun s on s.skun = u.ukgsku"
                + " left join um_iteminvy i on i.site = u.uksite and i.skun = s.skun where upper(u.uksite) = upper(@site) and u.ukunum <> 'X' and (@style = '' or s.style = @style) order by s.skun", P("@site", site), P("@style", StyleOf(styleID)));
        }

        #endregion

        #region stock logs

        /// <summary>
        /// Logs the stock sent for a SKU on a channel: the stock row's timestamp, the quantity, Y
        /// sent or F failed, and the mall's message.
        /// </summary>
        public void SaveInvyLog(int channel, string skunID, Guid timeStamp, int qty, string status, string message)
        {
            Exec("insert into um_invylog (channel, skun, rstamp, qty, status, message) values (@channel, @skun, @rstamp, @qty, @status, @message)",
                P("@channel", channel), P("@skun", skunID), P("@rstamp", timeStamp), P("@qty", qty), P("@status", status), P("@message", message ?? ""));
        }

        /// <summary>
        /// Keeps the stock last put on the site for a SKU (or item).
        /// </summary>
        public void SaveItemInvy(string site, string skunID, int qty)
        {
            Exec("insert into um_iteminvy (site, skun, qty) values (@site, @skun, @qty) on conflict (site, skun) do update set qty = excluded.qty, modifytime = now()",
                P("@site", site), P("@skun", skunID), P("@qty", qty));
        }

        /// <summary>
        /// Keeps the stock JD reports for a SKU.
        /// </summary>
        public void SaveInvyJD(string skunID, string qty)
        {
            SaveItemInvy("JD", skunID, int.Parse(qty));
        }

        /// <summary>
        /// Logs a change of a SKU's stock on a channel: the mall's stock before, the change, the
        /// warehouse stock, the error and the stock row's timestamp.
        /// </summary>
        public void saveSkuInvyUpdate(string channel, string skunID, string beforeQty, string changeQty, string wsQty, string message, string timeStamp)
        {
            Exec("insert into um_invyupdate (channel, skun, beforeqty, changeqty, wsqty, message, rstamp) values (@channel, @skun, @before, @change, @ws, @message, @rstamp)",
                P("@channel", channel), P("@skun", skunID), P("@before", beforeQty), P("@change", changeQty), P("@ws", wsQty), P("@message", message), P("@rstamp", timeStamp));
        }

        /// <summary>
        /// The stock to be put by SKU on the channel in the state (Q queued): uschan, ustype, usskun,
        /// usquty, usseqn.
        /// </summary>
        public DataSet GetAppointSkuQty(int channel, string status)
        {
            return QuerySet("select uschan, ustype, usskun, usquty, usseqn from um_appointsku where uschan = @channel and usstat = @status order by modifytime",
                P("@channel", channel), P("@status", status));
        }

        /// <summary>
        /// Closes (or records) a SKU's appointed stock with its outcome, Y or F, and message.
        /// </summary>
        public void SaveAppointSkuStatus(int channel, int type, string skunID, int qty, Guid sequence, string status, string message)
        {
            Exec("insert into um_appointsku (usseqn, uschan, ustype, usskun, usquty, usstat, usmsg) values (@seqn, @channel, @type, @skun, @qty, @status, @message)"
                + " on conflict (usseqn) do update set usstat = excluded.usstat, usmsg = excluded.usmsg, modifytime = now()",
                P("@seqn", sequence), P("@channel", channel), P("@type", type), P("@skun", skunID), P("@qty", qty), P("@status", status), P("@message", message ?? ""));
        }

        #endregion
    }
}
