/*
 * Tests of the Tools singleton, in two kinds. Its text, price and SKU helpers are called directly
 * on literal input. Its database lookups are called after each test seeds rows through TestDb's
 * Sql or SqlOn. Every test builds fresh site and style codes with NewCode, so its lookups match
 * only the rows it seeded itself.
 */
using System;
using System.Data;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The rules of Tools that the jobs rest on: its text, price and SKU helpers, and its lookups
    /// on the ERP database stand-in (stubs/eshop-db/90-tools.sql).
    /// </summary>
    public class ToolsTests
    {
        [Fact]
        public void WideCharactersCountTwiceAndSellPointsAreCutAtTheLastSemicolonThatFits()
        {
            // Half-width characters count one and wide characters count two, so the total is 1 + 1
            // + 2 + 2 = 6; the empty string gives 0.
            Assert.Equal(6, Tools.Instance.GetLength("ab中文"));
            Assert.Equal(0, Tools.Instance.GetLength(""));
            // The whole text is 8 long, over the limit of 7, so it is cut after the last ';' that
            // keeps it within 7: "aa;bb;" is 6 long, and the separator stays at the end.
            Assert.Equal("aa;bb;", Tools.Instance.GetSellPoint("aa;bb;cc", 7));
            // No half-width piece fits: the full-width semicolons are tried next.
            Assert.Equal("甲甲；", Tools.Instance.GetSellPoint("甲甲；乙乙", 7));
            // Five wide characters count 10, and there is no separator of either width, so nothing
            // fits and the result is empty rather than a cut piece.
            Assert.Equal("", Tools.Instance.GetSellPoint("甲甲甲甲甲", 7));
        }

        [Fact]
        public void TextIsCleanedOfQuotesBackslashesAndFullWidthBrackets()
        {
            // Each double quote becomes a space and the ends are trimmed: space, space, a, space,
            // b, space, space trims to "a b". Null gives the empty string, not null.
            Assert.Equal("a b", Tools.Instance.Analysis(" \"a\"b\" "));
            Assert.Equal("", Tools.Instance.Analysis(null));
            // AnalysisPaipai drops backslashes outright rather than replacing them with a space.
            Assert.Equal("ab", Tools.Instance.AnalysisPaipai("a\\b\\"));
            // Only the full-width brackets become ASCII parentheses; the other wide characters are
            // kept as they are.
            Assert.Equal("T恤(新款)", Tools.Instance.replaceChar("T恤（新款）"));
            // The share path is turned into an http URL on another host, and its backslashes
            // become forward slashes.
            Assert.Equal("http://images.example/productphoto/A01/1.jpg", Tools.Instance.ConvertUrl(@"\\fileserver.example\productphoto\A01\1.jpg"));
        }

        [Fact]
        public void EncodedTextDecodesBackAndBadTextGivesNull()
        {
            // The same two 8-character keys are passed to both calls; the round trip must give
            // back the wide character too.
            string sealedText = Tools.Instance.Encode("order-001 王", "12345678", "87654321");

            Assert.NotEqual("order-001 王", sealedText);
            Assert.Equal("order-001 王", Tools.Instance.DesDecode(sealedText, "12345678", "87654321"));
            // Text that is not valid base64 makes DesDecode return null instead of throwing.
            Assert.Null(Tools.Instance.DesDecode("not base64!", "12345678", "87654321"));
        }

        [Fact]
        public void OnlyThisMonthsDateIsCurrent()
        {
            // The assertions read the clock, so what they expect moves with the day they run.
            Assert.True(Tools.Instance.checkDate(DateTime.Now));
            Assert.False(Tools.Instance.checkDate(DateTime.Now.AddMonths(-3)));
            // A date from last month still counts as current, but only on the first two days of
            // this month.
            Assert.Equal(DateTime.Now.Day <= 2, Tools.Instance.checkDate(DateTime.Now.AddMonths(-1)));
        }

        [Fact]
        public void TitleGetsFreeShippingFromTheSitePriceAndLosesBracketsAndCategoryWords()
        {
            string site = NewCode("S", 8);
            string style = NewCode("0124", 7);
            // The 'other' row shares the site, so the single row read back at GetChannelProperty
            // shows the lookup filters by property name as well.
            Sql("insert into um_channelproperty (site, property, value) values (@p0, 'fship', '100'), (@p0, 'other', '1')", site);
            Sql("insert into um_styleprice (site, style, market, pricetype, price) values (@p0, @p1, '', 'CUR', 150)", site, style);

            // The site's own price 150 stands for the 80 given, and is above the free-shipping 100.
            Assert.Equal("包邮！佐丹奴T恤 ", Tools.Instance.GetTitle(site, "佐丹奴内衣裤运动T恤(新款)", "100", "80", "", style));
            // The category word is taken out. No prefix is added for this style, which has no
            // price row on the site (GetPrice gives 0 for it below).
            Assert.Equal("佐丹奴背心", Tools.Instance.GetTitle(site, "佐丹奴卫衣背心", "100", "80", "", "01110000001"));
            // A long title that lost its brackets is cut by eight of its own characters.
            Assert.Equal("甲乙丙丁戊己庚辛壬癸子丑寅卯辰巳午未申酉戌亥东南", Tools.Instance.GetTitle(site, "甲乙丙丁戊己庚辛壬癸子丑寅卯辰巳午未申酉戌亥东南西北春夏秋冬金（一二三四五六七八九十）", "100", "80", "", "01110000001"));

            DataTable fship = Tools.Instance.GetChannelProperty(site, "fship");
            Assert.Single(fship.Rows);
            Assert.Equal("100", fship.Rows[0]["value"]);
            // GetPrice reads the CUR row with an empty market for the site and style, and gives 0
            // when there is none.
            Assert.Equal(150m, Tools.Instance.GetPrice(site, style));
            Assert.Equal(0m, Tools.Instance.GetPrice(site, "01110000001"));
        }

        [Fact]
        public void SettingsMailRolesAndTheJdKeyAreReadPerSite()
        {
            string site = NewCode("S", 8);
            // The stored value is padded with spaces. GetSetting_ByKey gives it back trimmed, and
            // gives an empty string for a key the site lacks.
            Sql("insert into unionmall_control (site, ckey, cvalue) values (@p0, 'DELAY', ' 30 ')", site);
            Sql("insert into eshop_emailrole (site, sendtype, email) values (@p0, 'T', 'b@mail.example'), (@p0, 'T', 'a@mail.example'), (@p0, 'F', 'f@mail.example')", site);

            Assert.Equal("30", Tools.Instance.GetSetting_ByKey(site, "DELAY"));
            Assert.Equal("", Tools.Instance.GetSetting_ByKey(site, "NONE"));
            // Only addresses of the asked send type are kept. They come back sorted, so a comes
            // before b even though b was inserted first, and they are joined by ';'. An unknown
            // type gives "".
            Assert.Equal("a@mail.example;b@mail.example", Tools.Instance.GetEmailRole(site, "T"));
            Assert.Equal("", Tools.Instance.GetEmailRole(site, "C"));

            // With no key saved, getToKen gives ""; after two saves it gives the latest one.
            Assert.Equal("", Tools.Instance.getToKen(site));
            Tools.Instance.savetoken(site, "key-1");
            Tools.Instance.savetoken(site, "key-2");
            Assert.Equal("key-2", Tools.Instance.getToKen(site));
        }

        [Fact]
        public void SkusAreMappedToTheMallsIdsAndBarcodesToStyles()
        {
            string site = NewCode("S", 8);
            string code = NewCode("", 8);
            // The 8-character code plus "002" forms the style; "03" and "01" are the colour and
            // size ids seeded for it below.
            string skun = code + "002" + "0301";
            string barcode = NewCode("69", 11);
            // Both rows map the same SKU for the site, and the one with the newer modifytime, M-1,
            // is the one returned.
            Sql("insert into unskun (uksite, ukusku, ukgsku, modifytime) values (@p0, 'OLD', @p1, now() - interval '1 day'), (@p0, 'M-1', @p1, now())", site, skun);
            Sql("insert into um_style (style) values (@p0)", code + "002");
            Sql("insert into um_skun (skun, style, colrid, sizeid, barcode) values (@p0, @p1, '03', '01', @p2)", skun, code + "002", barcode);
            // The style row is also written through the tiger0 connection, so whichever database
            // ChangeBarcodeSkun reads has the style.
            SqlOn("insert into um_style (style) values (@p0)", Tools.tiger0, code + "002");

            // A SKU with no mapping comes back unchanged, and after DeleteUnskun the mapped SKU
            // does too.
            Assert.Equal("M-1", Tools.Instance.uniongetsku(site, skun));
            Assert.Equal("NOMALL", Tools.Instance.uniongetsku(site, "NOMALL"));
            Tools.Instance.DeleteUnskun(site, skun);
            Assert.Equal(skun, Tools.Instance.uniongetsku(site, skun));

            // 8 characters: the style of the code; 12: its style plus colour and size; 13: a barcode.
            Assert.Equal(code + "002", Tools.Instance.ChangeBarcodeSkun(code));
            Assert.Equal(code + "002" + "0301", Tools.Instance.ChangeBarcodeSkun(code + "0301"));
            // A 13-character code is looked up as a barcode and gives the SKU that carries it.
            Assert.Equal(skun, Tools.Instance.ChangeBarcodeSkun(barcode));
            string unknown = NewCode("", 8);
            // For a code whose style is unknown, "001" is appended in place of a found suffix.
            Assert.Equal(unknown + "001", Tools.Instance.ChangeBarcodeSkun(unknown));
            Assert.Equal(unknown + "001" + "0301", Tools.Instance.ChangeBarcodeSkun(unknown + "0301"));
            // An unknown barcode is given back as it came.
            Assert.Equal("6900000000000", Tools.Instance.ChangeBarcodeSkun("6900000000000"));
            Assert.Equal(skun, new Tools().ChangeBarcodeSkun_new(barcode));
            Assert.Equal("X1", new Tools().ChangeBarcodeSkun_new("X1"));
        }

        [Fact]
        public void AStyleIsQueuedForItsSitesHandler()
        {
            string site = NewCode("S", 8);

            // The row is queued under the object name site + "Product", which is the key read back
            // below.
            Tools.Instance.InsertUnexeh(site, "Product", "UpdateOnhand", "01110000001");

            DataRow row = UnionMallBll.ExecuteBLL.Instance.GetDtQueueByObject(site + "Product", -1).Rows[0];
            Assert.Equal(new object[] { site, "Product", "UpdateOnhand", "01110000001" }, new[] { row["Site"], row["Object"], row["Method"], row["Para"] });
        }

        [Fact]
        public void ColourAndSizeIdsComeFromTheirDigitsTheStyleOrTheSizeName()
        {
            string style = NewCode("", 11);
            Sql("insert into um_stylecolor (style, colrname, colrid) values (@p0, '红色', '07')", style);
            Sql("insert into um_stylesize (style, sizename, sizeid) values (@p0, 'XL', '14')", style);

            // Leading digits are taken as the colour id; otherwise the name is looked up among the
            // style's colours.
            Assert.Equal("05", Tools.Instance.getColorId(style, "05红"));
            Assert.Equal("07", Tools.Instance.getColorId(style, "红色"));
            // A size given as digits is its own id, and a size name is looked up for the style.
            Assert.Equal("12", Tools.Instance.getSizeId(style, "12"));
            Assert.Equal("14", Tools.Instance.getSizeId(style, "XL"));
            // For a style with no size rows, XL still maps to "04", while an unknown name such as
            // "F" gives "".
            Assert.Equal("04", Tools.Instance.getSizeId(NewCode("", 11), "XL"));
            Assert.Equal("", Tools.Instance.getSizeId(style, "F"));
        }

        [Fact]
        public void StyleAttributesGiveGenderPlaceAndBrand()
        {
            string ladies = NewCode("", 11), men = NewCode("", 11);
            Sql("insert into um_style (style, gender, place, brand) values (@p0, 'Ladies', '3', 'BSX'), (@p1, 'Men', '', '')", ladies, men);

            // Only the gender 'Ladies' gives true; another gender and a style with no row both
            // give false.
            Assert.True(Tools.Instance.CheckStyleGender(ladies));
            Assert.False(Tools.Instance.CheckStyleGender(men));
            Assert.False(Tools.Instance.CheckStyleGender(NewCode("", 11)));
            // The place is parsed as a number, and an empty place gives 0.
            Assert.Equal(3, Tools.Instance.CheckStylePlace(ladies));
            Assert.Equal(0, Tools.Instance.CheckStylePlace(men));
            Assert.Equal("BSX", Tools.Instance.CheckBrand(ladies));
        }
    }
}
