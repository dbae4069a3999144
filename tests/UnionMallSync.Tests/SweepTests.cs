/*
 * Exercises Tools methods and the fn_uninvy_bk call against rows seeded in the same test: style
 * prices, buyer orders with their properties, and the ERP and mall stock tables. Each test takes
 * fresh codes from NewCode or NewID, so rows from earlier runs don't enter the counts.
 */
using System.Data;
using Tiger.Common;
using UnionMallBll;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// Rules of Tools that rest on the procedures of stubs/eshop-db/70-sweep.sql.
    /// </summary>
    public class SweepTests
    {
        [Fact]
        public void MallPriceOtherThanTheSitePriceIsCountedForUpdate()
        {
            string site = NewCode("SW"), style = NewCode("ST");
            Exec("insert into um_styleprice (site, style, market, pricetype, price) values (@s, @t, '', 'CUR', 199)", "@s", site, "@t", style);

            // The stored CUR price is 199. Passing 199 counts 0 styles to update, while 259 counts
            // 1.
            Assert.Equal(0, Tools.Instance.GetMallTagPrice(site, style, "Y", "199"));
            Assert.Equal(1, Tools.Instance.GetMallTagPrice(site, style, "N", "259"));
        }

        [Fact]
        public void CashOnDeliveryFeeIsWaivedForABuyerFewerThanFiveTimes()
        {
            string buyer = NewID("buyer");
            // Five orders, each with a DISNT property of 6, are added one at a time. The check
            // passes before each insert, so the fee is waived for the first five orders and
            // refused once five exist.
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Tools.Instance.CheckVJIACODFreeCount(buyer));
                string txnt = NewCode("SW");
                Exec("insert into esordh (ohtxnt, ohcust) values (@t, @c)", "@t", txnt, "@c", buyer);
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, 'DISNT', '6')", "@t", txnt);
            }
            Assert.False(Tools.Instance.CheckVJIACODFreeCount(buyer));
        }

        [Fact]
        public void InventoryCheckGivesFourResultSetsWithTheSkusWhoseMallStockDiffers()
        {
            string site = NewCode("SW"), skun = NewCode("SK", 13);
            // Two SKUs: the first has 5 in uninvy and 3 in um_iteminvy, while the suffixed one has
            // 2 in both. Only the first should be reported.
            Exec("insert into uninvy (unsite, unskun, unquty) values (@s, @k, 5), (@s, @k || 'X', 2)", "@s", site, "@k", skun);
            Exec("insert into um_iteminvy (site, skun, qty) values (@s, @k, 3), (@s, @k || 'X', 2)", "@s", site, "@k", skun);

            // The procedure is called as a raw command string with the site quoted inline, and it
            // returns four tables. The first table lists the differing SKUs.
            DataSet ds = DBClient.GetDBData("fn_uninvy_bk '" + site + "','Y'", UMTools.tiger13eshopconn);

            Assert.Equal(4, ds.Tables.Count);
            Assert.Equal(1, ds.Tables[0].Rows.Count);
            DataRow row = ds.Tables[0].Rows[0];
            Assert.Equal(skun, row["unskun"]);
            // diffqty is 5 - 3 = 2, and controllinginvy is the um_iteminvy quantity of 3.
            Assert.Equal(2, row["diffqty"]);
            Assert.Equal(3, row["controllinginvy"]);
        }
    }
}
