using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of MOMO (products, orders, categories) and of Yahoo's SuperMall (products, properties),
    /// run from the start against the stand-ins.
    /// </summary>
    public class MomoSuperMallJobTests
    {
        // MOMO's supplier API: every call is a JSON body with a doAction, so all share the key "_".
        private const string Scm = "scm.momoshop.com.tw", Goods = "/GoodsServlet.do", Orders = "/OrderServlet.do";
        // Yahoo's SuperMall API: its calls are told apart by path.
        private const string Yahoo = "tw.ews.mall.yahooapis.com";

        // MOMO's {"dataList":[...]} of goods rows: goods code, spec code, the shop's code of the SKU, the mall's stock.
        private static string List(params string[] rows)
        {
            return "{\"dataList\":[" + string.Join(",", rows) + "]}";
        }

        private static string Good(string code, string spec, string sku, int qty)
        {
            return "{\"goods_code\":\"" + code + "\",\"goods_name\":\"T\",\"goodsdt_code\":\"" + spec + "\",\"goodsdt_info\":\"M\",\"entp_goods_no\":\"" + sku
                + "\",\"order_counsel_qty\":\"" + qty + "\",\"syslast\":\"" + qty + "\"}";
        }

        // The body of a MOMO call and its sendInfo (or its only sendInfoList entry).
        private static JObject Body(JObject call)
        {
            return JObject.Parse((string)call["body"]);
        }

        private static JObject Sent(JObject call)
        {
            JObject body = Body(call);
            return (JObject)(body["sendInfo"] ?? body["sendInfoList"][0]);
        }

        private static List<JObject> Momo(JobRun run, string action)
        {
            return run.Calls.Where(c => c["host"].ToString() == Scm && Body(c)["doAction"].ToString() == action).ToList();
        }

        // The shop's code of a 15-character SKU at MOMO and SuperMall: the style's first 8 characters, colour and size.
        private static string Short(string sku)
        {
            return sku.Substring(0, 8) + sku.Substring(11);
        }

        // An ERP SKU of the style with its stock, uploaded to the site as the mall's item.
        private static string Sku(string style, string colrSize, int onhand, string site, string item)
        {
            string sku = style + colrSize;
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, @c, @z, @n)", "@k", sku, "@s", style, "@c", colrSize.Substring(0, 2), "@z", colrSize.Substring(2), "@n", onhand);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values (@site, @k, @s, @u, @i, '0')", "@site", site, "@k", sku, "@s", style, "@u", Short(sku), "@i", item);
            return sku;
        }

        [Fact]
        public void MomoSkuDownloadKeepsTheMallsGoodsCodeOfEveryCodeItLists()
        {
            string code = NewCode("G"), mallSku = NewCode("M", 11);
            Answer(Scm, Goods, "_", List(Good(code, "001", mallSku, 5)));

            JobRun run = Run("MOMO", "Product", "DownLoadSKU");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new object[] { code, "1" }, Rows("select ukusty, ukunum from unskun where uksite = 'MOMO' and ukgsku = @k", "@k", mallSku).Rows[0].ItemArray);
            Assert.Equal("", Sent(Momo(run, "queryGoodsQtyBasic").Single())["entpGoodsNo"]);
        }

        [Fact]
        public void MomoStockJobSendsTheDifferenceOfEachSpecAndZeroesSpecsTheErpHasNot()
        {
            // The style's codes are downloaded (on sale, then off sale), then the mall's stock of its item:
            // 001 has 3 (ERP 7: +4), 002 has 2 (ERP 2: unchanged), 003 is no SKU of the ERP (4: -4, sent in both passes).
            string style = NewCode("S", 10), code = NewCode("G");
            string one = Sku(style, "0101", 7, "MOMO", code), two = Sku(style, "0102", 2, "MOMO", code);
            string stock = List(Good(code, "001", Short(one), 3), Good(code, "002", Short(two), 2), Good(code, "003", NewCode("X", 11), 4));
            Answer(Scm, Goods, "_", List(Good(code, "001", Short(one), 3), Good(code, "002", Short(two), 2)), List(), stock, List(Good(code, "001", Short(one), 3)));

            JobRun run = Run("MOMO", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "00", "11", "" }, Momo(run, "queryGoodsQtyBasic").Select(c => (string)Sent(c)["saleGB"]));
            Assert.Equal(code, Sent(Momo(run, "queryGoodsQtyBasic")[2])["goodsCode"]);
            Assert.Equal(new[] { "001:4", "003:-4", "003:-4" }, Momo(run, "changeGoodsQty").Select(c => Sent(c)["goodsdtCode"] + ":" + Sent(c)["addReduceQty"]));
            Assert.Contains(run.Log, l => l.StartsWith(code + "( 002)") && l.Contains("库存没有变化"));
        }

        [Fact]
        public void MomoStockJobOfAStyleNotListedThereChangesNothing()
        {
            string style = NewCode("S", 10);
            Answer(Scm, Goods, "_", List());

            JobRun run = Run("MOMO", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            Assert.Contains(style + "在没有上款|F", run.Log);
            Assert.Empty(Momo(run, "changeGoodsQty"));
        }

        [Fact]
        public void MomoStockOfAllStylesTakesTheStylesOnSaleOnly()
        {
            string on = NewCode("S", 10), off = NewCode("S", 10);
            Sku(on, "0101", 1, "MOMO", NewCode("G"));
            Sku(off, "0101", 1, "MOMO", NewCode("G"));
            Exec("update unskun set ukunum = '1' where ukgsty = @s", "@s", off);
            Answer(Scm, Goods, "_", List());

            JobRun run = Run("MOMO", "Product", "AllUpdateOnhand");

            Assert.Equal("Y", run.Status);
            List<string> asked = Momo(run, "queryGoodsQtyBasic").Select(c => (string)Sent(c)["entpGoodsNo"]).ToList();
            Assert.Contains(on.Substring(0, 8), asked);
            Assert.DoesNotContain(off.Substring(0, 8), asked);
        }

        [Fact]
        public void MomoAddItemBuildsNoItemAndCallsNoMall()
        {
            JobRun run = Run("MOMO", "Product", "AddItem", NewCode("S", 10));

            Assert.Equal("Y", run.Status);
            Assert.Empty(run.Calls);
        }

        [Theory]
        [InlineData("FreeShipping")]
        [InlineData("Shipping")]
        [InlineData("UpdateCategory")]
        [InlineData("UpdateDesc")]
        [InlineData("UpdateImage")]
        [InlineData("UpdateImageByProp")]
        [InlineData("UpdatePrice")]
        [InlineData("UpdateProperties")]
        [InlineData("UploadProduct")]
        public void MomoProductJobsTheMallDoesNotSupportFailTheRow(string method)
        {
            JobRun run = Run("MOMO", "Product", method, NewCode("S", 10));

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains("Specified method is not supported") && l.EndsWith("|F"));
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void MomoCategoryDownloadWalksTheFixedTopCategoryFourLevelsDown()
        {
            Func<string, string, string> cat = (a, b) => "{\"dataList\":[{\"displayYn\":\"Y\",\"categoryName\":\"c\",\"categoryCode\":\"" + a + "\"}"
                + (b == null ? "" : ",{\"displayYn\":\"Y\",\"categoryName\":\"c\",\"categoryCode\":\"" + b + "\"}") + "]}";
            Answer(Scm, Goods, "_", cat("1300000000", "1400000000"), cat("1301000000", null), cat("1301010000", null), cat("1301010100", null));

            JobRun run = Run("MOMO", "Category", "DownLoad");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "1:", "2:1300000000", "3:1301000000", "4:1301010000" }, Momo(run, "queryGoodsBasicCode").Select(c => Sent(c)["level"] + ":" + Sent(c)["code"]));
        }

        [Fact]
        public void MomoCategoryPropertiesAreKeptWithTheirValuesButTheColour()
        {
            string cat = NewCode("C"), other = NewCode("C");
            Func<string, string, string, string, string> index = (c, no, name, items) => "{\"CATEGORY_CODE\":\"" + c + "\",\"INDEX_NO\":\"" + no + "\",\"INDEX_NAME\":\"" + name
                + "\",\"CHECK_YN\":\"" + (no == "1" ? "0" : "1") + "\",\"ITEM_CONTENT\":\"" + items + "\"}";
            Answer(Scm.Replace("scm.", "scmapi."), "/api/v1/goods/basic_code/index/D1102.scm", "_",
                "[" + index(cat, "9", "顏色", "紅") + "," + index(cat, "1", "尺寸", "S\\tM") + "," + index(cat, "2", "材質", "棉") + "," + index(other, "3", "領型", "圓領") + "]");

            JobRun run = Run("MOMO", "Category", "DownLoadPro", "x");

            Assert.Equal("Y", run.Status);
            Assert.Equal("1305300002", Body(run.Calls.Single())["thirdCategoryCode"]);
            // category:property:type (2 sale, 1 base):order, the order starting again in each category.
            DataTable props = Rows("select categoryid, propertyid, paramstype, sortorder from um_property where site = 'MOMO_Standard' and categoryid in (@a, @b) order by categoryid = @b, sortorder", "@a", cat, "@b", other);
            Assert.Equal(new[] { cat + ":1:2:1", cat + ":2:1:2", other + ":3:1:1" },
                props.Rows.Cast<DataRow>().Select(r => string.Join(":", r.ItemArray)));
            Assert.Equal(new[] { "1:S", "2:M" }, Rows("select optionid, name from um_propertyoption where site = 'MOMO_Standard' and categoryid = @a and propertyid = '1' order by sortorder", "@a", cat)
                .Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1]));
        }
    }
}
