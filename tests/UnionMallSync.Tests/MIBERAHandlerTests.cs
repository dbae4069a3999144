using System;
using System.Collections;
using UnionMallSync.MIBERA;
using UnionMallSync.TALRIBEX;
using UnionMallSync.TORSALIA;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The Taobao shops MIBERA (TBBSX), TALRIBEX (TBBM) and TORSALIA (TBUL): the rules that run on the
    /// database stand-in alone, without the mall's server.
    /// </summary>
    public class MIBERAHandlerTests
    {
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// A category id of the father site (TAOBAO) that no other test uses and that is none of the
        /// categories the handlers treat apart.
        /// </summary>
        private static long NewCategory()
        {
            lock (Rnd)
                return 900000000L + Rnd.Next(1, 99999999);
        }

        private static void NewSku(string style, string colr, string colrName, string size, string sizeName, int onhand)
        {
            Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@p0 || @p1 || @p3, @p0, @p1, @p2, @p3, @p4, @p5)",
                style, colr, colrName, size, sizeName, onhand);
        }

        /// <summary>
        /// The category's colour sale property 1627207 with options 28320, 28326, 28341 (in that order),
        /// and, when sized, its size sale property 20509 with options M (28315) before S (28314).
        /// </summary>
        private static long NewTaobaoCategory(bool sized)
        {
            long cid = NewCategory();
            Sql("insert into um_property (site, categoryid, propertyid, propertyname, issalesproperty, iscolorproperty, sortorder) values ('TAOBAO', @p0, '1627207', '颜色', 'Y', 'Y', 1)", cid.ToString());
            Sql("insert into um_propertyoption (site, categoryid, propertyid, optionid, name, sortorder) values"
                + " ('TAOBAO', @p0, '1627207', '28320', '红色', 1), ('TAOBAO', @p0, '1627207', '28326', '蓝色', 2), ('TAOBAO', @p0, '1627207', '28341', '黑色', 3)", cid.ToString());
            if (sized)
            {
                Sql("insert into um_property (site, categoryid, propertyid, propertyname, issalesproperty, iscolorproperty, sortorder) values ('TAOBAO', @p0, '20509', '尺码', 'Y', '', 2)", cid.ToString());
                Sql("insert into um_propertyoption (site, categoryid, propertyid, optionid, name, sortorder) values"
                    + " ('TAOBAO', @p0, '20509', '28315', 'M', 1), ('TAOBAO', @p0, '20509', '28314', 'S', 2)", cid.ToString());
            }
            return cid;
        }

        private static IDictionary AddSkuProps(string shop, string style, long cid, string price)
        {
            switch (shop)
            {
                case "MIBERA": return new MIBERAProduct().AddSkuInExistsItemProp(style, cid, price);
                case "TALRIBEX": return new TALRIBEXProduct().AddSkuInExistsItemProp(style, cid, price);
                default: return new TBULProduct().AddSkuInExistsItemProp(style, cid, price);
            }
        }

        /// <summary>
        /// Each stock colour takes a free colour option of the category (the colour with the most stock
        /// the first), each stock size the size option whose name stands for it (S is size 01, M 02),
        /// and every colour and size pair becomes a SKU with the stock less the buffer of 3.
        /// </summary>
        [Theory]
        [InlineData("MIBERA")]
        [InlineData("TALRIBEX")]
        [InlineData("TBUL")]
        public void StockColoursAndSizesOfAStyleBecomeTheSkusOfTheCategorysOptions(string shop)
        {
            string style = NewCode("M");
            Sql("insert into um_style (style, brand) values (@p0, 'BSX')", style);
            NewSku(style, "11", "红", "01", "S", 10);
            NewSku(style, "11", "红", "02", "M", 4);
            NewSku(style, "22", "蓝", "01", "S", 2);
            NewSku(style, "22", "蓝", "02", "M", 6);
            long cid = NewTaobaoCategory(true);

            IDictionary skus = AddSkuProps(shop, style, cid, "199.00");

            Assert.Equal(string.Join(",", style + "1102", style + "1101", style + "2202", style + "2201"), skus["outids"]);
            Assert.Equal("1,7,3,0", skus["skuQutys"]);
            Assert.Equal("199.00,199.00,199.00,199.00", skus["skuPrices"]);
            Assert.Equal("1627207:28320;20509:28315,1627207:28320;20509:28314,1627207:28326;20509:28315,1627207:28326;20509:28314", skus["skuProps"]);
        }

        /// <summary>
        /// Without a size property a colour is one SKU (its first stock SKU); a category without sale
        /// properties gives no SKU at all.
        /// </summary>
        [Fact]
        public void AColourIsOneSkuWithoutSizesAndNoneWithoutSaleProperties()
        {
            string style = NewCode("M");
            Sql("insert into um_style (style, brand) values (@p0, 'BSX')", style);
            NewSku(style, "11", "红", "00", "F", 8);
            long cid = NewTaobaoCategory(false);

            IDictionary skus = new MIBERAProduct().AddSkuInExistsItemProp(style, cid, "99.00");

            Assert.Equal(style + "1100", skus["outids"]);
            Assert.Equal("5", skus["skuQutys"]);
            Assert.Equal("99.00", skus["skuPrices"]);
            Assert.Equal("1627207:28320", skus["skuProps"]);

            IDictionary none = new MIBERAProduct().AddSkuInExistsItemProp(style, NewCategory(), "99.00");

            Assert.Equal("", none["outids"]);
            Assert.Equal("", none["skuQutys"]);
            Assert.Equal("", none["skuProps"]);
        }
    }
}
