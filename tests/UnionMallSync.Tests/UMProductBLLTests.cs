/*
 * Tests of UMProductBLL against one style that NewStyle seeds: two active colours of two sizes
 * each, plus an inactive colour. Prices, stock, mall ids, settings, split styles, texts, images,
 * Lazada rows, JD applications and appointed stock are each read back after seeding. Every test
 * makes its own codes with NewCode, so reads filtered by style, site or market see only its own
 * rows. The JD and appointed-stock checks go through states in order, and each assert pins the
 * state after the step before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Tiger.Common;
using UnionMallBll;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    public class UMProductBLLTests
    {
        /// <summary>
        /// All tests share the one singleton instance.
        /// </summary>
        private static readonly UMProductBLL Bll = UMProductBLL.Instance;

        /// <summary>
        /// A style with tag price 399 and price 299, colours 02 and 01 of sizes M and S (stock 5, 1,
        /// 7, 0) and a colour 03 no longer active.
        /// </summary>
        private static string NewStyle()
        {
            string style = NewCode("S");
            Sql("insert into um_style (style, brand, oriprice, price) values (@p0, 'BLS', 399, 299)", style);
            // Each SKU is the style code followed by colour id and size id, as in style + "02M".
            Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values"
                + " (@p0 || '02M', @p0, '02', 'Red', 'M', 'M', 5), (@p0 || '02S', @p0, '02', 'Red', 'S', 'S', 1),"
                + " (@p0 || '01S', @p0, '01', 'Black', 'S', 'S', 7), (@p0 || '01M', @p0, '01', 'Black', 'M', 'M', 0)", style);
            // The inactive colour 03 has the most stock, 9, so any count that includes it shows at
            // once.
            Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand, status) values (@p0 || '03S', @p0, '03', 'Blue', 'S', 'S', 9, 'N')", style);
            return style;
        }

        [Fact]
        public void PricesOfAStyleComeFromTheSiteThenTheMarketThenTheStyle()
        {
            string style = NewStyle();
            string site = NewCode("P");
            // The site has a price with an empty market, a TW price, and a price of its own for
            // the SKU 01S.
            Sql("insert into um_styleprice (site, style, market, pricetype, price) values (@p0, @p1, '', 'CUR', 259), (@p0, @p1, 'TW', 'CUR', 999), (@p0, @p1 || '01S', '', 'CUR', 199)", site, style);

            // No site row overrides the tag price, so the style's oriprice 399 comes back.
            Assert.Equal(399m, Bll.GetstyleOriPrice(site, style));
            // A style code with a colour appended still gets the site's style price.
            Assert.Equal(259m, Bll.GetstylePrice(site, style + "01"));
            Assert.Equal(999m, Bll.GetstylePrice(site, style, "TW"));
            // A market with no row, MY, falls back to the site's empty-market price 259, and
            // another site falls back to the style's own 299.
            Assert.Equal(259m, Bll.GetstylePrice(site, style, "MY"));
            Assert.Equal(299m, Bll.GetstylePrice("OTHER", style));
            Assert.Equal(199m, Bll.GetSkunPrice(site, style + "01S", "CN"));
            // A SKU with no price row of its own takes the style price 259 of the site.
            Assert.Equal(259m, Bll.GetSkunPrice(site, style + "02M", "CN"));
            // An unknown style gives a tag price of 0.
            Assert.Equal(0m, Bll.GetstyleOriPrice(site, NewCode("U")));
        }

        [Fact]
        public void StockOfAStyleIsItsActiveSkusLessTheBufferByColourAndSize()
        {
            string style = NewStyle();

            // The buffer of 2 is taken from each SKU's stock.
            List<UmSkun> skuns = Bll.GetStyleWSInvy(style, "TAOBAO", 2);

            // The SKUs are ordered by colour and then size, and the inactive 03S is left out.
            Assert.Equal(new[] { style + "01M", style + "01S", style + "02M", style + "02S" }, skuns.ConvertAll(s => s.SkunID).ToArray());
            // Each count is the stock less 2, never below 0: 0 → 0, 7 → 5, 5 → 3, 1 → 0.
            Assert.Equal(new[] { 0, 5, 3, 0 }, skuns.ConvertAll(s => s.Onhand).ToArray());
            // The price is the style's 299 shown with two decimals, since TAOBAO has no price row.
            Assert.Equal("299.00", skuns[0].Price);
            Assert.NotEqual(Guid.Empty, skuns[0].TimeStamp);
            // GetStyleWSInvy626 takes no buffer: 5 + 1 + 7 + 0 = 13. The 9 of the inactive colour
            // is not counted.
            Assert.Equal(13, Bll.GetStyleWSInvy626(style, "TAOBAO").ConvertAll(s => s.Onhand).Sum());
            Assert.Empty(Bll.GetStyleWSInvy(NewCode("U"), "TAOBAO", 0));

            List<UmSkun> colors = Bll.GetStyleColr(Bll.GetStyleWSInvy(style, "TAOBAO", 0));
            Assert.Equal(new[] { "01", "02" }, colors.ConvertAll(c => c.ColorID).ToArray());
            // GetStyleColr sums each colour's SKUs: colour 01 has 7 + 0 = 7 and colour 02 has 5 +
            // 1 = 6.
            Assert.Equal(new[] { 7, 6 }, colors.ConvertAll(c => c.Onhand).ToArray());
        }

        [Fact]
        public void MallIdsOfSkusAreKeptFoundAgainAndForgotten()
        {
            string style = NewStyle();
            string site = NewCode("M");

            // With flag "0", the given mall id is stored and returned.
            Assert.Equal("900001", Bll.GetSku(site, style + "01S", "900001", "0"));
            // The call with flag "1" and no id keeps the stored id 900001 but sets ukunum to 1, as
            // the last check shows.
            Bll.GetSku(site, style + "01S", "", "1");
            // This stores both the mall style id 7001 and the mall SKU id 900002.
            Bll.SaveStyleOutID(site, "7001", style + "02M", "900002");

            Assert.Equal("900001", Bll.LoadSkuIID(site, style + "01S"));
            Assert.Equal("", Bll.LoadSkuIID(site, style + "01M"));
            // The mall SKU id maps back to the SKU, and an unknown id gives "".
            Assert.Equal(style + "02M", Bll.GetGIOSkuByUnimallItem("900002", site));
            Assert.Equal("", Bll.GetGIOSkuByUnimallItem("no-such-id", site));
            Assert.Equal("7001", Bll.LoadMallStyleID(site, style));
            DataTable rows = Bll.GetSku(site, style);
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(1, Convert.ToInt32(rows.Select("ukgsku = '" + style + "01S'")[0]["ukunum"]));

            // Every mapping of the site is removed, the style id with it.
            Bll.DelSkuIDBySite(site);
            Assert.Equal("", Bll.LoadSkuIID(site, style + "02M"));
            Assert.Equal("", Bll.LoadMallStyleID(site, style));
        }

        [Fact]
        public void ChannelRowsAndSiteRowsShareTheSixTextForm()
        {
            string style = NewStyle();
            string channel = NewCode("C");
            string site = NewCode("M");

            // In the channel form, the fourth argument is stored as ukusty, the fifth as ukusku
            // and the last as ukunum.
            Bll.GetSku(channel, style, style + "01S", "item-1", "sku-1", "X");
            // In the site form, the fifth argument goes to ukusty and the URL to ukmemo.
            Bll.GetSku(site, style + "02S", "sku-2", "0", "item-2", "http://item/2");
            // The int overload returns 1, and its row is read back with the channel as the text
            // "7".
            Assert.Equal(1, Bll.GetSku(7, style, style + "02M", "item-3", "sku-3", "0"));

            DataTable ch = Bll.GetSku(channel, style);
            Assert.Equal("sku-1", ch.Rows[0]["ukusku"]);
            Assert.Equal("item-1", ch.Rows[0]["ukusty"]);
            Assert.Equal("X", ch.Rows[0]["ukunum"]);
            DataTable st = Bll.GetSku(site, style);
            Assert.Equal("item-2", st.Rows[0]["ukusty"]);
            Assert.Equal("http://item/2", st.Rows[0]["ukmemo"]);
            Assert.Equal("sku-3", Bll.LoadSkuIID("7", style + "02M"));
        }

        [Fact]
        public void SettingsOfAStyleOnASiteAndItsSplitStyles()
        {
            string style = NewStyle();
            string fake = NewCode("F");
            string site = NewCode("T");
            Sql("insert into um_stylesetting (site, style, skey, svalue) values (@p0, @p1, 'UpdateImage', '02'), (@p0, @p1, 'Delisting', 'Y'), (@p0, @p1, 'SyncState', 'N')", site, style);
            Sql("insert into um_splitstyle (site, fakestyle, sourcestyle, defaultcolor, title) values (@p0, @p1, @p2, '01', 'Split title')", site, fake, style);

            Assert.Equal("02", Bll.GetStyleSetting(site, style, "UpdateImage"));
            // A key the style lacks gives the empty string.
            Assert.Equal("", Bll.GetStyleSetting(site, style, "Title"));
            Assert.True(Bll.GetStyle_Specialproperty(site, style, "Delisting"));
            // Delisting is true only for a style with that setting "Y"; a style with no row gives
            // false.
            Assert.False(Bll.GetStyle_Specialproperty(site, fake, "Delisting"));
            // SyncState "N" gives false, and a site with no setting gives true.
            Assert.False(Bll.Chk_styleSyncState(style, site));
            Assert.True(Bll.Chk_styleSyncState(style, "OTHER"));

            IDictionary split = Bll.GetSplitStyleProperty(site, fake);
            Assert.Equal(style, split["sourcestyle"]);
            Assert.Equal("Split title", split["title"]);
            // A style that is not a split style gives null rather than an empty dictionary.
            Assert.Null(Bll.GetSplitStyleProperty(site, style));
            // GetMSTYLE lists the source style followed by its split styles.
            Assert.Equal(new List<string> { style, fake }, Bll.GetMSTYLE(style));
        }

        [Fact]
        public void SplitStylePropertyValuesHaveTheTypesCallersCastTo()
        {
            string style = NewStyle();
            string fake = NewCode("F");
            string site = NewCode("T");
            Sql("insert into um_splitstyle (site, fakestyle, sourcestyle, defaultcolor, title, sellpoint, defaultprice) values (@p0, @p1, @p2, '01', 'T', 'Soft', 199.5)", site, fake, style);
            Sql("insert into um_splitcolor (site, splitstyle, splitcolor, sourcestyle, sourcecolor, fakestyle, fakecolor) values (@p0, @p1, 'A1', @p2, '02', '', ''), (@p0, @p1, 'A2', @p2, '01', 'X' || @p2, '09')", site, fake, style);

            // A code longer than the split style, with a colour and size added, still finds its
            // split row.
            IDictionary split = Bll.GetSplitStyleProperty(site, fake + "A1M");
            Assert.Equal(199.5m, (decimal)split["defaultprice"]);
            Assert.Equal("Soft", (string)split["sellpoint"]);
            List<SplitColr> colors = (List<SplitColr>)split["colors"];
            // The colours come back in the order A1 then A2, and empty fake fields stay "" rather
            // than null.
            Assert.Equal(new[] { "A1", "A2" }, colors.Select(c => c.SplitColor));
            Assert.Equal(fake, colors[0].SplitStyle);
            Assert.Equal(style + "02", colors[0].SourceStyle + colors[0].SourceColor);
            Assert.Equal("", colors[0].FakeStyle);
            Assert.Equal("X" + style + "09", colors[1].FakeStyle + colors[1].FakeColor);
        }

        [Fact]
        public void NamesDescriptionsAndColoursFallBackAsCallersExpect()
        {
            string style = NewStyle();
            Sql("insert into um_stylelang (style, lang, stylename, styledesc) values (@p0, 'CN', '连衣裙', '中文描述'), (@p0, 'EN', 'Dress', 'English text')", style);

            Assert.Equal("连衣裙", Bll.GetStyleName(style));
            // Without a language, GetStyleName reads the CN name.
            Assert.Equal("Dress", Bll.GetStyleName(style, "EN"));
            Assert.Equal("中文描述", Bll.GetStyleDesc(style, "TC"));
            // GetStyleDesc falls back to the CN text for TC, while GetStyleDescNew gives "".
            Assert.Equal("", Bll.GetStyleDescNew(style, "TC"));
            // With no defaultcolr set, the result is 01. Once the column is set, it wins.
            Assert.Equal("01", Bll.GetStyleDefaultColr(style));
            Sql("update um_style set defaultcolr = '02' where style = @p0", style);
            Assert.Equal("02", Bll.GetStyleDefaultColr(style));
            // An unknown style gives an empty name.
            Assert.Equal("", Bll.GetStyleName(NewCode("U")));
        }

        [Fact]
        public void DetailHtmlUsesUploadedCopiesOfImagesWhenAsked()
        {
            string style = NewStyle();
            string site = NewCode("H");
            Sql("insert into um_stylelang (style, lang, styledesc) values (@p0, 'CN', 'desc')", style);
            Sql("insert into um_styleimage (style, colr, seq, url) values (@p0, '01', 1, 'http://erp/1.jpg'), (@p0, '02', 1, 'http://erp/2.jpg')", style);
            // This records the uploaded copy of the 01 image for the site.
            Bll.UionMall_updateUploadIamge("http://erp/1.jpg", "http://mall/1.jpg", site);

            // The default call uses the ERP image URL and the stored description. Only colour 01's
            // image is included.
            Assert.Equal("<div>desc</div><p><img src=\"http://erp/1.jpg\" /></p>", UMProductBLL.GetHtmlDesc(site, style, "01", ""));
            // A given description replaces the stored one, and true switches the image to its
            // uploaded copy.
            Assert.Equal("<div>given</div><p><img src=\"http://mall/1.jpg\" /></p>", UMProductBLL.GetHtmlDesc(site, style, "01", "given", true));
            Assert.Equal("http://mall/1.jpg", Bll.UionMall_getImagesrc("http://erp/1.jpg", site));
            // An image with no uploaded copy gives "".
            Assert.Equal("", Bll.UionMall_getImagesrc("http://erp/2.jpg", site));
        }

        [Fact]
        public void LazadaSeesWhichColoursOfAStyleAreOnAMarket()
        {
            string style = NewStyle();
            // The market code is cut to 8 characters.
            string market = NewCode("L").Substring(0, 8);

            // Before any SKU is recorded, the result is null rather than an empty table.
            Assert.Null(Bll.Lazada_GetExistSku(market, style));
            Bll.Lazada_UpdateSkun(market, style + "02M", string.Empty, "shop-1", "active");

            DataTable colours = Bll.Lazada_GetExistSku(market, style);
            Assert.Equal("N", colours.Select("colorCode = '01'")[0]["exist"]);
            // The exist flag is set per colour, so only 02, which holds the recorded SKU 02M,
            // reads "Y".
            Assert.Equal("Y", colours.Select("colorCode = '02'")[0]["exist"]);
            Assert.Equal(new List<string> { style }, Bll.Lazada_ActiveStyle(market).Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList());
            Assert.Equal(3, Bll.UMProduct_Lazada_UploadSkuWithStyle(market, style).Rows.Count);
        }

        [Fact]
        public void JDApplyStateFollowsItsUpdatesAndRemoval()
        {
            string sku = NewCode("J") + "01M";
            string state = "x", applyID = "x";
            // With no record, both ref values are overwritten with "" rather than left as "x".
            Bll.GetCurrentSkuApplyState(sku, "Photo", ref state, ref applyID);
            Assert.Equal(("", ""), (state, applyID));

            Bll.AddInExamine(sku, "A1", "302", "Photo", "");
            Bll.GetCurrentSkuApplyState(sku, "Photo", ref state, ref applyID);
            // A new application is in state "S" under its apply id, and GetExmainListByStyleII
            // lists it.
            Assert.Equal(("S", "A1"), (state, applyID));
            Assert.Single(Bll.GetExmainListByStyleII(sku, "Photo").Rows);

            Bll.JDVC_UpdateApplyState("A1", "Y", "Photo");
            Bll.GetCurrentSkuApplyState(sku, "Photo", ref state, ref applyID);
            Assert.Equal("Y", state);
            // Once state "Y" is set, GetExmainListByStyleII no longer lists it, though the state
            // can still be read.
            Assert.Empty(Bll.GetExmainListByStyleII(sku, "Photo").Rows);

            Bll.jdvc_DeleteApplyByApplyID("A1", "Photo");
            // After the delete, GetExmainListByStyle has no row for the SKU.
            Assert.Empty(Bll.GetExmainListByStyle(sku, "Photo").Rows);
        }

        [Fact]
        public void AppointedStockIsListedWhileQueuedAndClosedWithItsOutcome()
        {
            // A random channel keeps this test's queue rows apart from others.
            int channel = new Random().Next(100000, int.MaxValue);
            Guid seq = Guid.NewGuid();
            Sql("insert into um_appointsku (usseqn, uschan, ustype, usskun, usquty) values (@p0, @p1, 3, 'S0000000001M', 4)", seq, channel);

            // The seeded row has no status given, and it is listed under "Q".
            DataTable queued = Bll.GetAppointSkuQty(channel, "Q").Tables[0];
            Assert.Equal(seq, queued.Rows[0]["usseqn"]);
            Assert.Equal(4, queued.Rows[0]["usquty"]);

            // Saving the outcome "Y" moves the row from the "Q" list to the "Y" list.
            Bll.SaveAppointSkuStatus(channel, 3, "S0000000001M", 4, seq, "Y", "更新成功");
            Assert.Empty(Bll.GetAppointSkuQty(channel, "Q").Tables[0].Rows);
            Assert.Single(Bll.GetAppointSkuQty(channel, "Y").Tables[0].Rows);
        }

        [Fact]
        public void SpecificPriceIsTheHighestEndingInNineNotAboveIt()
        {
            // 233 gives 229, the highest price ending in 9 not above it.
            Assert.Equal(229m, Bll.GetSpecificPrice(233m));
            // 228.5 is below 229, so the next one down, 219, is taken.
            Assert.Equal(219m, Bll.GetSpecificPrice(228.5m));
            // 8.7 has no such price at or below it, and the result is 8.
            Assert.Equal(8m, Bll.GetSpecificPrice(8.7m));
        }
    }
}
