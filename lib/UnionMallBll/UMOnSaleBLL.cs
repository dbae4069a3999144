using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;

namespace UnionMallBll
{
    /// <summary>
    /// What the malls have on sale (the maker's UnionMallBll), written from their callers: the
    /// prices of the items on sale on a site (um_onsaleprice), the tags that mark an item as on sale
    /// on a channel (um_tagsale), the stock on sale on a channel (um_onsaleinvy), the logistics
    /// traces and the buyers' rates of the orders.
    /// </summary>
    public class UMOnSaleBLL
    {
        private static readonly UMOnSaleBLL instance = new UMOnSaleBLL();

        public static UMOnSaleBLL Instance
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

        private static object TextOrNull(string value)
        {
            return (object)value ?? DBNull.Value;
        }

        #region 在售价格

        /// <summary>
        /// Records the price an item (style, colour or SKU) is on sale at on the site; priceType
        /// "" is the sale price, "promo" the promotion price. The price the item already had is replaced.
        /// </summary>
        public void AddPriceOnSaleByStyle(string site, string styleID, string price, string priceType, string time)
        {
            Execute("insert into um_onsaleprice (site, styleid, pricetype, price, status, updatetime) values (@site, @styleid, @pricetype, @price, 'Y', @time)"
                + " on conflict (site, styleid, pricetype) do update set price = excluded.price, status = 'Y', updatetime = excluded.updatetime, removetime = null",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID), new SqlParameter("@pricetype", priceType ?? ""),
                new SqlParameter("@price", TextOrNull(price)), new SqlParameter("@time", DateTime.Parse(time)));
        }

        /// <summary>
        /// Marks the item's price of that type as no longer on sale on the site.
        /// </summary>
        public void RemovePriceOnSaleByStyle(string site, string styleID, string priceType, string time)
        {
            Execute("update um_onsaleprice set status = 'N', removetime = @time where site = @site and styleid = @styleid and pricetype = @pricetype and status = 'Y'",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID), new SqlParameter("@pricetype", priceType ?? ""),
                new SqlParameter("@time", DateTime.Parse(time)));
        }

        /// <summary>
        /// The sale prices on sale on the site: site, styleid, pricetype, price, updatetime.
        /// </summary>
        public DataTable SelectPriceOnSaleByStyle(string site)
        {
            return SelectPriceOnSaleByStyle(site, "", "");
        }

        /// <summary>
        /// The prices on sale on the site (the item and the price type each limit them when not
        /// empty): site, styleid, pricetype, price, updatetime.
        /// </summary>
        public DataTable SelectPriceOnSaleByStyle(string site, string styleID, string priceType)
        {
            return Query("select site, styleid, pricetype, price, updatetime from um_onsaleprice where site = @site and status = 'Y'"
                + " and (@styleid = '' or styleid = @styleid) and pricetype = @pricetype order by styleid",
                new SqlParameter("@site", site), new SqlParameter("@styleid", styleID ?? ""), new SqlParameter("@pricetype", priceType ?? ""));
        }

        /// <summary>
        /// Records a price of the given type of an item on the site. Returns "" when it is new or
        /// unchanged; when it changes a price kept before, a line naming the item and the two prices.
        /// </summary>
        public string SaveOnSalePrice(string site, string priceType, string styleID, string price, string time)
        {
            object old = DBClient.GetScalar("select price from um_onsaleprice where site = @site and styleid = @styleid and pricetype = @pricetype and status = 'Y'",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@styleid", styleID), new SqlParameter("@pricetype", priceType) }, UMTools.tiger13eshopconn);
            AddPriceOnSaleByStyle(site, styleID, price, priceType, time);
            if (old == null || old == DBNull.Value || old.ToString() == price)
                return "";
            return string.Format("{0} {1}: {2} -> {3}", site, styleID, old, price);
        }

        /// <summary>
        /// The SKUs whose price is on sale on the site (one SKU when given), as snusku.
        /// </summary>
        public DataSet UN_searchPrice(string site, string skuID)
        {
            return DBClient.GetDBData("select distinct styleid as snusku from um_onsaleprice where site = @site and status = 'Y' and (@styleid = '' or styleid = @styleid) order by 1",
                new SqlParameter[] { new SqlParameter("@site", site), new SqlParameter("@styleid", skuID ?? "") }, UMTools.tiger13eshopconn);
        }

        #endregion

        #region 在售标记

        /// <summary>
        /// Tags an item as on sale on the channel: SLTAG on sale, SPOST posted, SLENT on the promotion.
        /// </summary>
        public void AddTagSaleOnChannel(string channel, string skuID, string tag)
        {
            Execute("insert into um_tagsale (channel, skuid, tag) values (@channel, @skuid, @tag) on conflict (channel, skuid, tag) do update set tagtime = now()",
                new SqlParameter("@channel", channel), new SqlParameter("@skuid", skuID), new SqlParameter("@tag", tag));
        }

        /// <summary>
        /// Takes the tag off the item on the channel.
        /// </summary>
        public void RemoveTagSaleOnChannel(string channel, string skuID, string tag)
        {
            Execute("delete from um_tagsale where channel = @channel and skuid = @skuid and tag = @tag",
                new SqlParameter("@channel", channel), new SqlParameter("@skuid", skuID), new SqlParameter("@tag", tag));
        }

        /// <summary>
        /// The items carrying the tag on the channel (one item when given): skuid, channel, tag, tagtime.
        /// </summary>
        public DataTable SelectTagSaleOnChannel(string channel, string skuID, string tag)
        {
            return Query("select skuid, channel, tag, tagtime from um_tagsale where channel = @channel and tag = @tag and (@skuid = '' or skuid = @skuid) order by skuid",
                new SqlParameter("@channel", channel), new SqlParameter("@skuid", skuID ?? ""), new SqlParameter("@tag", tag));
        }

        /// <summary>
        /// Records where a style shows in a category listing of the channel on a day: the page and
        /// its rank on the page.
        /// </summary>
        public void CateTagSaleOnChannel(string channel, string showDate, string styleID, string categoryID, int page, int rank)
        {
            Execute("insert into um_catetagsale (channel, showdate, styleid, categoryid, page, rank) values (@channel, @showdate, @styleid, @categoryid, @page, @rank)"
                + " on conflict (channel, showdate, styleid, categoryid) do update set page = excluded.page, rank = excluded.rank",
                new SqlParameter("@channel", channel), new SqlParameter("@showdate", DateTime.Parse(showDate)), new SqlParameter("@styleid", styleID),
                new SqlParameter("@categoryid", categoryID), new SqlParameter("@page", page), new SqlParameter("@rank", rank));
        }

        /// <summary>
        /// "1" when no stock timer of the kind (any kind for "") is running, so the tags of the
        /// items no longer on sale may be taken off; "0" while one runs.
        /// </summary>
        public string UN_GetinvyTimers(string kind)
        {
            object n = DBClient.GetScalar("select count(*) from um_invytimer where running = 'Y' and (@kind = '' or timerkind = @kind)",
                new SqlParameter[] { new SqlParameter("@kind", kind ?? "") }, UMTools.tiger13eshopconn);
            return Convert.ToInt32(n) == 0 ? "1" : "0";
        }

        #endregion

        #region 在售库存

        /// <summary>
        /// Clears the stock on sale of the channel before it is read again from the mall.
        /// </summary>
        public void ClearOnSaleInvy(string channel)
        {
            Execute("delete from um_onsaleinvy where channel = @channel", new SqlParameter("@channel", channel));
        }

        /// <summary>
        /// Clears the channel's stock on sale of one status: after a read, the rows still "Y" are
        /// those of the read before that this read did not save again.
        /// </summary>
        public void ClearOnSaleInvy(string channel, string status)
        {
            Execute("delete from um_onsaleinvy where channel = @channel and status = @status", new SqlParameter("@channel", channel), new SqlParameter("@status", status));
        }

        /// <summary>
        /// Records the stock on sale of a SKU on the channel.
        /// </summary>
        public void SaveOnSaleInvy(string channel, string skuID, int quantity)
        {
            SaveOnSaleInvy(channel, skuID, quantity, "");
        }

        /// <summary>
        /// Records the stock on sale of a SKU on the channel, with the item (style) it is sold under.
        /// A SKU read twice keeps the last quantity.
        /// </summary>
        public void SaveOnSaleInvy(string channel, string skuID, int quantity, string styleID)
        {
            Execute("insert into um_onsaleinvy (channel, skuid, quantity, styleid, status) values (@channel, @skuid, @quantity, @styleid, 'N')"
                + " on conflict (channel, skuid) do update set quantity = excluded.quantity, styleid = excluded.styleid, status = 'N', updatetime = now()",
                new SqlParameter("@channel", channel), new SqlParameter("@skuid", skuID ?? ""), new SqlParameter("@quantity", quantity), new SqlParameter("@styleid", styleID ?? ""));
        }

        /// <summary>
        /// Adds the stock on sale of a SKU on the site to what it already has there (a SKU sold
        /// under several items counts them all).
        /// </summary>
        public void SaveOnSaleInvy2(string site, string skuID, int quantity, string styleID)
        {
            Execute("insert into um_onsaleinvy (channel, skuid, quantity, styleid, status) values (@channel, @skuid, @quantity, @styleid, 'N')"
                + " on conflict (channel, skuid) do update set quantity = um_onsaleinvy.quantity + excluded.quantity, styleid = excluded.styleid, updatetime = now()",
                new SqlParameter("@channel", site), new SqlParameter("@skuid", skuID ?? ""), new SqlParameter("@quantity", quantity), new SqlParameter("@styleid", styleID ?? ""));
        }

        /// <summary>
        /// Records the stock on sale of a SKU on Taobao, with the item it is sold under.
        /// </summary>
        public void savetbonsale(string skuID, string styleID, int quantity)
        {
            SaveOnSaleInvy("TAOBAO", skuID, quantity, styleID);
        }

        /// <summary>
        /// Marks the stock read for the channel as complete, so that it is taken as what is on sale.
        /// </summary>
        public void CheckOnSaleInvy(string channel)
        {
            Execute("update um_onsaleinvy set status = 'Y' where channel = @channel", new SqlParameter("@channel", channel));
        }

        /// <summary>
        /// Records a SKU of a style on sale on Pinduoduo with its prices and stock.
        /// </summary>
        public void SaveOnSalePropertyByPDD(string styleID, string goodsNo, string skuID, string mallSkuID, decimal unitPrice, decimal groupPrice, int stock)
        {
            Execute("insert into um_pddonsale (styleid, goodsno, skuid, mallskuid, unitprice, groupprice, stock) values (@styleid, @goodsno, @skuid, @mallskuid, @unitprice, @groupprice, @stock)"
                + " on conflict (goodsno, mallskuid) do update set styleid = excluded.styleid, skuid = excluded.skuid, unitprice = excluded.unitprice,"
                + " groupprice = excluded.groupprice, stock = excluded.stock, updatetime = now()",
                new SqlParameter("@styleid", styleID), new SqlParameter("@goodsno", goodsNo), new SqlParameter("@skuid", skuID ?? ""), new SqlParameter("@mallskuid", mallSkuID),
                new SqlParameter("@unitprice", unitPrice), new SqlParameter("@groupprice", groupPrice), new SqlParameter("@stock", stock));
        }

        /// <summary>
        /// Records an image of a style colour on Amazon.
        /// </summary>
        public void AmaStylimg(string styleID, string colorID, string imageUrl)
        {
            Execute("insert into um_amazonstyleimage (styleid, colorid, imageurl) values (@styleid, @colorid, @imageurl) on conflict do nothing",
                new SqlParameter("@styleid", styleID), new SqlParameter("@colorid", colorID ?? ""), new SqlParameter("@imageurl", imageUrl ?? ""));
        }

        #endregion

        #region 物流跟踪与评价

        /// <summary>
        /// The next orders of the channel in the state (W: waiting for their logistics trace) not
        /// traced in the last hour, at most 50: tid, orderid, and hasnext "Y" when more remain.
        /// </summary>
        public List<IDictionary> GetTraceProcess(int channel, string status)
        {
            DataTable dt = Query("select tid, orderid, case when count(*) over () > 50 then 'Y' else 'N' end as hasnext from um_logisticstrace"
                + " where channel = @channel and status = @status and (tracetime is null or tracetime < now() - interval '1 hour') order by createtime, orderid limit 50",
                new SqlParameter("@channel", channel), new SqlParameter("@status", status));
            List<IDictionary> list = new List<IDictionary>();
            foreach (DataRow r in dt.Rows)
            {
                IDictionary dic = new Hashtable();
                dic["tid"] = r["tid"].ToString();
                dic["orderid"] = r["orderid"].ToString();
                dic["hasnext"] = r["hasnext"].ToString();
                list.Add(dic);
            }
            return list;
        }

        /// <summary>
        /// Records the logistics of an order: the waybill, the company and whether it was delivered
        /// (a delivered order is traced no more).
        /// </summary>
        public void Save_LogisticsTrace(int channel, string orderID, string tid, string outSid, string companyName, string delivered)
        {
            Execute("insert into um_logisticstrace (channel, orderid, tid, outsid, companyname, delivered, status, tracetime)"
                + " values (@channel, @orderid, @tid, @outsid, @companyname, @delivered, case when @delivered = '' then 'W' else 'Y' end, now())"
                + " on conflict (channel, orderid, tid) do update set outsid = excluded.outsid, companyname = excluded.companyname,"
                + " delivered = excluded.delivered, status = excluded.status, tracetime = now()",
                new SqlParameter("@channel", channel), new SqlParameter("@orderid", orderID), new SqlParameter("@tid", tid),
                new SqlParameter("@outsid", outSid ?? ""), new SqlParameter("@companyname", companyName ?? ""), new SqlParameter("@delivered", delivered ?? ""));
        }

        /// <summary>
        /// Records one step of an order's logistics trace.
        /// </summary>
        public void Save_LogisticesTraceList(int channel, string orderID, string tid, DateTime statusTime, string statusDesc)
        {
            Execute("insert into um_logisticstracelist (channel, orderid, tid, statustime, statusdesc) values (@channel, @orderid, @tid, @statustime, @statusdesc)"
                + " on conflict do nothing",
                new SqlParameter("@channel", channel), new SqlParameter("@orderid", orderID), new SqlParameter("@tid", tid),
                new SqlParameter("@statustime", statusTime), new SqlParameter("@statusdesc", statusDesc ?? ""));
        }

        /// <summary>
        /// Records a rate of an order line; a rate read again replaces the one kept.
        /// </summary>
        public void Save_TradeRate(int channel, string numIid, string validScore, string tid, string oid, string role, string nick, string result,
            DateTime created, string ratedNick, string itemTitle, decimal itemPrice, string content, string reply)
        {
            Execute("insert into um_traderate (channel, numiid, validscore, tid, oid, role, nick, result, created, ratednick, itemtitle, itemprice, content, reply)"
                + " values (@channel, @numiid, @validscore, @tid, @oid, @role, @nick, @result, @created, @ratednick, @itemtitle, @itemprice, @content, @reply)"
                + " on conflict (channel, tid, oid, role) do update set numiid = excluded.numiid, validscore = excluded.validscore, nick = excluded.nick,"
                + " result = excluded.result, created = excluded.created, ratednick = excluded.ratednick, itemtitle = excluded.itemtitle,"
                + " itemprice = excluded.itemprice, content = excluded.content, reply = excluded.reply",
                new SqlParameter("@channel", channel), new SqlParameter("@numiid", TextOrNull(numIid)), new SqlParameter("@validscore", TextOrNull(validScore)),
                new SqlParameter("@tid", tid), new SqlParameter("@oid", oid), new SqlParameter("@role", role ?? ""), new SqlParameter("@nick", TextOrNull(nick)),
                new SqlParameter("@result", TextOrNull(result)), new SqlParameter("@created", created), new SqlParameter("@ratednick", TextOrNull(ratedNick)),
                new SqlParameter("@itemtitle", TextOrNull(itemTitle)), new SqlParameter("@itemprice", itemPrice), new SqlParameter("@content", TextOrNull(content)),
                new SqlParameter("@reply", TextOrNull(reply)));
        }

        #endregion
    }
}
