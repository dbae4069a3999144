/*
 * Runs the MOMO and SuperMall jobs for products, orders, categories and properties from start to
 * finish, then checks what each one did. Each test writes ERP rows with Exec and queues the mall's
 * answers for a host and path with Answer. It then runs the job through Run, or calls updateItem
 * directly, and checks the status, the log, the logged calls and the rows the job saved. The
 * helpers build the mall's JSON: goods lists, order rows, confirmation results, SuperMall pages
 * and items. Momo and Yahoo pick the logged calls of one action or path, in the order they were
 * made. Sku links both sides: it saves an ERP SKU together with its upload row, whose shop code is
 * Short of the SKU, and the mall's bodies carry that code back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
        private const string YahooHost = "tw.ews.mall.yahooapis.com";

        // MOMO's {"dataList":[...]} of goods rows: goods code, spec code, the shop's code of the SKU, the mall's stock.
        private static string List(params string[] rows)
        {
            // With no rows this gives {"dataList":[]}, which the tests use as an empty answer,
            // such as the off-sale download of the stock job.
            return "{\"dataList\":[" + string.Join(",", rows) + "]}";
        }

        /// <summary>
        /// The quantity goes into both order_counsel_qty and syslast, so both fields hold the same
        /// mall stock; the name "T" and the spec text "M" are always the same.
        /// </summary>
        private static string Good(string code, string spec, string sku, int qty)
        {
            // Values are joined in unescaped, so an argument holding a quote or a backslash would
            // make the JSON invalid.
            return "{\"goods_code\":\"" + code + "\",\"goods_name\":\"T\",\"goodsdt_code\":\"" + spec + "\",\"goodsdt_info\":\"M\",\"entp_goods_no\":\"" + sku
                + "\",\"order_counsel_qty\":\"" + qty + "\",\"syslast\":\"" + qty + "\"}";
        }

        // The body of a MOMO call and its sendInfo (or its only sendInfoList entry).
        private static JObject Body(JObject call)
        {
            // The logged call keeps its body as a JSON string, so it is parsed a second time to
            // reach doAction and sendInfo.
            return JObject.Parse((string)call["body"]);
        }

        private static JObject Sent(JObject call)
        {
            JObject body = Body(call);
            // A body with a sendInfo object returns it; otherwise the first entry of sendInfoList
            // is returned, and a body with neither throws on the null token.
            return (JObject)(body["sendInfo"] ?? body["sendInfoList"][0]);
        }

        private static List<JObject> Momo(JobRun run, string action)
        {
            // Calls keep their logged order, so a test can take the n-th call of one action, as
            // [2] takes the third queryGoodsQtyBasic.
            return run.Calls.Where(c => c["host"].ToString() == Scm && Body(c)["doAction"].ToString() == action).ToList();
        }

        // The shop's code of a 15-character SKU at MOMO and SuperMall: the style's first 8 characters, colour and size.
        private static string Short(string sku)
        {
            // Characters 8 to 10 are dropped: a 15-character SKU "ABCDEFGHIJK0101" gives
            // "ABCDEFGH0101". An SKU shorter than 11 characters makes Substring throw.
            return sku.Substring(0, 8) + sku.Substring(11);
        }

        // An ERP SKU of the style with its stock, uploaded to the site as the mall's item.
        private static string Sku(string style, string colrSize, int onhand, string site, string item)
        {
            // The ERP row: the colour is the first two characters of colrSize and the size is the
            // rest, so "0102" is colour 01, size 02.
            string sku = style + colrSize;
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, @c, @z, @n)", "@k", sku, "@s", style, "@c", colrSize.Substring(0, 2), "@z", colrSize.Substring(2), "@n", onhand);
            // The upload row maps the ERP SKU and style to the shop code and the mall's item, with
            // ukunum '0'; the off-sale test sets '1' to take a style out of the all-styles stock
            // job.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values (@site, @k, @s, @u, @i, '0')", "@site", site, "@k", sku, "@s", style, "@u", Short(sku), "@i", item);
            return sku;
        }

        [Fact]
        public void MomoSkuDownloadKeepsTheMallsGoodsCodeOfEveryCodeItLists()
        {
            // The 11-character code plays the shop's SKU code that the mall lists as
            // entp_goods_no.
            string code = NewCode("G"), mallSku = NewCode("M", 11);
            Answer(Scm, Goods, "_", List(Good(code, "001", mallSku, 5)));

            // The job is run with no style, so it downloads every listed goods.
            JobRun run = Run("MOMO", "Product", "DownLoadSKU");

            Assert.Equal("Y", run.Status);
            // The download keys the row by the mall's shop code, keeps the goods code as ukusty
            // and sets ukunum to "1".
            Assert.Equal(new object[] { code, "1" }, Rows("select ukusty, ukunum from unskun where uksite = 'MOMO' and ukgsku = @k", "@k", mallSku).Rows[0].ItemArray);
            // An empty entpGoodsNo means the query asked for every goods rather than for one shop
            // code, and Single requires exactly one such query.
            Assert.Equal("", (string)Sent(Momo(run, "queryGoodsQtyBasic").Single())["entpGoodsNo"]);
        }

        [Fact]
        public void MomoStockJobSendsTheDifferenceOfEachSpecAndZeroesSpecsTheErpHasNot()
        {
            // The style's codes are downloaded (on sale, then off sale), then the mall's stock of its item:
            // 001 has 3 (ERP 7: +4), 002 has 2 (ERP 2: unchanged), 003 is no SKU of the ERP (4: -4, sent once).
            string style = NewCode("S", 10), code = NewCode("G");
            // Both SKUs are uploaded as specs of the same mall goods code.
            string one = Sku(style, "0101", 7, "MOMO", code), two = Sku(style, "0102", 2, "MOMO", code);
            // The answers in turn: the two downloads, the stock, then each change's (a row back: done).
            string stock = List(Good(code, "001", Short(one), 3), Good(code, "002", Short(two), 2), Good(code, "003", NewCode("X", 11), 4));
            // The stock answer also holds spec 003 under a random shop code, which the downloads
            // never returned.
            Answer(Scm, Goods, "_", List(Good(code, "001", Short(one), 3), Good(code, "002", Short(two), 2)), List(), stock, List(Good(code, "001", Short(one), 3)));

            JobRun run = Run("MOMO", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // The first two queries carry saleGB "00" and "11" (on and off sale), and the stock
            // query carries an empty saleGB.
            Assert.Equal(new[] { "00", "11", "" }, Momo(run, "queryGoodsQtyBasic").Select(c => (string)Sent(c)["saleGB"]));
            // The stock query asks by the goods code found in the download, not by shop code.
            Assert.Equal(code, (string)Sent(Momo(run, "queryGoodsQtyBasic")[2])["goodsCode"]);
            // Only changed specs are sent: 001 is 7 - 3 = +4, 003 is 0 - 4 = -4, and 002 (2 - 2 =
            // 0) sends nothing. They come in the order of the stock answer.
            Assert.Equal(new[] { "001:4", "003:-4" }, Momo(run, "changeGoodsQty").Select(c => Sent(c)["goodsdtCode"] + ":" + Sent(c)["addReduceQty"]));
            // The unchanged spec is logged as "code( spec)" followed by the no-change text.
            Assert.Contains(run.Log, l => l.StartsWith(code + "( 002)") && l.Contains("库存没有变化"));
        }

        [Fact]
        public void MomoStockJobLeavesASpecItDownloadedButTheErpHasNotAsItIs()
        {
            // 001 has 3 (ERP 7: +4); 002 is a code of the item that the download keeps but no SKU of the ERP: no change.
            string style = NewCode("S", 10), code = NewCode("G"), kept = NewCode("X", 11);
            string one = Sku(style, "0101", 7, "MOMO", code);
            // The same list answers both the on-sale download and the stock query, so 002 under
            // the kept code is downloaded, unlike 003 above.
            string stock = List(Good(code, "001", Short(one), 3), Good(code, "002", kept, 5));
            // The off-sale download is empty, and the last answer echoes 001 back to mark its
            // change done.
            Answer(Scm, Goods, "_", stock, List(), stock, List(Good(code, "001", Short(one), 3)));

            JobRun run = Run("MOMO", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // Only 001 is changed: the downloaded spec 002 keeps its 5 at the mall, whereas the
            // undownloaded 003 above was zeroed.
            Assert.Equal(new[] { "001:4" }, Momo(run, "changeGoodsQty").Select(c => Sent(c)["goodsdtCode"] + ":" + Sent(c)["addReduceQty"]));
        }

        [Fact]
        public void MomoStockJobOfAStyleNotListedThereChangesNothing()
        {
            string style = NewCode("S", 10);
            // An empty list for every query means the style has no goods at the mall.
            Answer(Scm, Goods, "_", List());

            JobRun run = Run("MOMO", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // The log entry is matched as a whole, including its "|F" status suffix after the
            // style and the message.
            Assert.Contains(style + "在没有上款|F", run.Log);
            // With no goods found, no quantity change is sent.
            Assert.Empty(Momo(run, "changeGoodsQty"));
        }

        [Fact]
        public void MomoStockOfAllStylesTakesTheStylesOnSaleOnly()
        {
            string on = NewCode("S", 10), off = NewCode("S", 10);
            Sku(on, "0101", 1, "MOMO", NewCode("G"));
            Sku(off, "0101", 1, "MOMO", NewCode("G"));
            // Every upload row of the second style is set to ukunum '1'.
            Exec("update unskun set ukunum = '1' where ukgsty = @s", "@s", off);
            Answer(Scm, Goods, "_", List());

            JobRun run = Run("MOMO", "Product", "AllUpdateOnhand");

            Assert.Equal("Y", run.Status);
            // Each stock query names a style by its shop code, the first 8 characters of the
            // style, the same prefix that Short keeps.
            List<string> asked = Momo(run, "queryGoodsQtyBasic").Select(c => (string)Sent(c)["entpGoodsNo"]).ToList();
            Assert.Contains(on.Substring(0, 8), asked);
            Assert.DoesNotContain(off.Substring(0, 8), asked);
        }

        [Fact]
        public void MomoAddItemBuildsNoItemAndCallsNoMall()
        {
            // AddItem is run for a style that has no ERP rows.
            JobRun run = Run("MOMO", "Product", "AddItem", NewCode("S", 10));

            Assert.Equal("Y", run.Status);
            // No call of any kind reaches any mall.
            Assert.Empty(run.Calls);
        }

        /// <summary>
        /// A new style in red and green (one size M, 2 of each), priced 299/199, with its TC name and
        /// text, in a new category of the site: what updateItem reads.
        /// </summary>
        private static string RedAndGreenStyle(string site, string desc)
        {
            // The category id is "13" followed by 8 random digits, ten characters like the top
            // code 1300000000 of the category test.
            string style = NewCode("S", 10), cat = "13" + new Random().Next(10000000, 99999999);
            // Two SKUs, style+"0101" and style+"0201", in colours 01 and 02 of size 01, with 2 on
            // hand each.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'M', 2), (@s || '0201', @s, '02', '绿色', '01', 'M', 2)", "@s", style);
            Exec("insert into um_style (style, oriprice, price) values (@s, 299, 199)", "@s", style);
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'TC', 'T恤', @d)", "@s", style, "@d", desc);
            // The category is saved for the site, and the style is placed in it on the next line.
            Exec("insert into um_category (site, categoryid) values (@site, @c)", "@site", site, "@c", cat);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values (@site, @s, @c)", "@site", site, "@s", style, "@c", cat);
            return style;
        }

        /// <summary>
        /// With four lines, only the first three reach content; with two lines, the second gains a
        /// trailing \r\n. In both cases the &lt;br&gt; tags are removed.
        /// </summary>
        [Theory]
        [InlineData("a<br>\r\nb<br>\r\nc<br>\r\nd<br>\r\n", "a\r\nb\r\nc\r\n")]
        [InlineData("a<br>\r\nb", "a\r\nb\r\n")]
        public void MomoUpdateItemSendsEachColourItemItsOwnColourOnly(string desc, string content)
        {
            // A style in red and green with one property: each colour is sent as its own item with
            // that property and its own colour (红 8, 绿 5), and the text's first three lines (as many
            // as it has) as its content. updateItem is no queue job (its caller
            // passes the result lists by ref): called as that caller does, with the calls that the mall
            // stand-in logged, in RunDrawing's working folder. Its picture folder D:\MOMOIMG: Mono makes it
            // under that name but deletes D:/MOMOIMG (MONO_IOMAP), which is kept there meanwhile.
            string style = RedAndGreenStyle("MOMO_Standard", desc);
            // Property 11, option a, on the MOMO_Standard site comes first in each colour item's
            // indexList.
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid) values ('MOMO_Standard', @s, '11', 'a')", "@s", style);
            // CreateDirectory does nothing for a folder that already exists, so these share
            // folders can be made on every run.
            foreach (string share in new[] { "1000", "細部圖", "600", "尺寸表" })
                Directory.CreateDirectory("/10.30.20.50/電子商務部/website/" + share);
            // The call log under MallHost is emptied before updateItem runs.
            File.WriteAllText(Path.Combine(MallHost, "calls.log"), "");
            // Every goods call gets a resultInfo with failCnt "0".
            Answer(Scm, Goods, "_", "{\"resultInfo\":{\"failCnt\":\"0\"}}");
            // updateItem fills these three lists through ref; styles receives one code per colour
            // item.
            List<string> errs = new List<string>(), stats = new List<string>(), styles = new List<string>();
            JobRun run = RunDrawing(() =>
            {
                bool done = false;
                // On a non-Windows system "D:/MOMOIMG" is not rooted, so Path.Combine puts it
                // under the working folder as a "D:" subfolder.
                string folder = Path.Combine(Environment.CurrentDirectory, "D:/MOMOIMG");
                // The thread recreates the folder every millisecond until done is set; the
                // volatile read lets it see the flag written in finally.
                System.Threading.Thread keeper = new System.Threading.Thread(() => { while (!System.Threading.Volatile.Read(ref done)) { Directory.CreateDirectory(folder); System.Threading.Thread.Sleep(1); } });
                // The folder is created before the thread starts, so it exists from the moment
                // updateItem begins.
                Directory.CreateDirectory(folder);
                keeper.Start();
                try
                {
                    // The call is made the way its caller makes it, with the three lists passed by
                    // ref.
                    new UnionMallSync.MOMO.MOMOProduct().updateItem(style, ref errs, ref stats, ref styles);
                }
                finally
                {
                    // The flag is set first and then joined, so no recreation runs after
                    // updateItem has returned or thrown.
                    System.Threading.Volatile.Write(ref done, true);
                    keeper.Join();
                    // The answers folder under MallHost is removed even when updateItem throws.
                    Directory.Delete(Path.Combine(MallHost, "answers"), true);
                }
                // The returned run holds only the calls that were read back; its status and log
                // are left unset.
                return new JobRun { Calls = Calls() };
            });

            // One item per colour, in colour order: style+"01", then style+"02".
            Assert.Equal(new[] { style + "01", style + "02" }, styles);
            // Each item sends property 11:a, then the long index with the colour's option: 8 for
            // the first colour and 5 for the second.
            Assert.Equal(new[] { "11:a|20171226055823094:8", "11:a|20171226055823094:5" }, Momo(run, "tempReportGoods")
                .Select(c => string.Join("|", Sent(c)["indexList"].Select(p => p["indexNo"] + ":" + p["chosenItemNo"]))));
            // Every item's content must equal the expected text of the InlineData case.
            Assert.All(Momo(run, "tempReportGoods"), c => Assert.Equal(content, (string)Sent(c)["content"]));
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
            // Each listed method is run for a new style code.
            JobRun run = Run("MOMO", "Product", method, NewCode("S", 10));

            // An unsupported method marks the row failed, rather than leaving it pending or done.
            Assert.Equal("F", run.Status);
            // The NotSupportedException message is logged with the "|F" suffix.
            Assert.Contains(run.Log, l => l.Contains("Specified method is not supported") && l.EndsWith("|F"));
            Assert.Empty(run.Calls);
        }

        // A MOMO order row (one item): its complete order number (14-character deal code, then the item's own),
        // the shop's code of the SKU, the quantity and MOMO's buy price; the rows of store pickups carry a store.
        private static string OrderRow(string no, string sku, int qty, decimal buyPrice, bool store = false)
        {
            // The fields every order row shares. itemNo, goodsCode and goodsDtCode are fixed, and
            // syslast and buyPrice carry the quantity and the price as text.
            JObject row = new JObject { ["itemNo"] = "1", ["isRedStr"] = "正常", ["completeOrderNo"] = no, ["remark5VStr"] = "", ["msgNote"] = "", ["orderGbStr"] = "一般訂單",
                ["msg"] = "", ["lastPricDate"] = "2026/12/01 10:00:00", ["delyHopeDate"] = "", ["receiver"] = "王小明", ["entpGoodsNo"] = sku, ["goodsCode"] = "G1",
                ["goodsName"] = "T恤", ["goodsDtCode"] = "001", ["goodsDtInfo"] = "M", ["syslast"] = qty.ToString(), ["buyPrice"] = buyPrice.ToString(),
                ["describeNote"] = "", ["invoiceDate"] = "", ["custId"] = "", ["packYnStr"] = "" };
            // A store pickup gets the store and masked-name fields, and a home delivery gets the
            // delivery type, phone, postcode and address. Each pair is split on '=', so a value
            // cannot itself hold '='.
            if (store)
                foreach (string k in new[] { "storeIdName=7-11 台北店", "reason=", "receiverMask=王*明", "custNameMask=王*明", "boxYn=N" })
                    row[k.Split('=')[0]] = k.Split('=')[1];
            else
                foreach (string k in new[] { "scmDelyDate=", "delyGbStr=宅配", "slipNo=", "receiverTel=", "receiverMobile=0912345678", "postNo=100",
                    "receiverAddr=台北市 中正區 重慶南路1號", "custName=王小明", "invoiceNo=", "claimReason=" })
                    row[k.Split('=')[0]] = k.Split('=')[1];
            // The row is returned as indented JSON, which List joins into a dataList.
            return row.ToString();
        }

        // The ERP order saved for a MOMO deal code.
        private static string OrderOf(string deal)
        {
            // Returns null when no order carries the deal code as CREFE.
            return (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal);
        }

        [Fact]
        public void MomoOrderDownloadSavesHomeDeliveryAndStorePickupOrdersOnceWithTheirItemCodes()
        {
            // A home delivery of two items, a store pickup, and an order already saved (skipped).
            string style = NewCode("S", 10), code = NewCode("G");
            string one = Sku(style, "0101", 5, "MOMO", code), two = Sku(style, "0102", 5, "MOMO", code);
            // The home deal is 4 + 9 + 1 = 14 digits. The pickup and saved deals share its first
            // 13 and end in 9 and 8, so the three deal codes differ.
            string home = "2026" + new Random().Next(100000000, 999999999) + "0", pickup = home.Substring(0, 13) + "9", saved = home.Substring(0, 13) + "8";
            string old = NewCode("GIOTW", 9);
            // The existing order, with its CREFE, CFROM and sub-order rows, is found by the
            // download and not saved again.
            Exec("insert into esordh (ohtxnt, ohstat, ohcdat) values (@id, 'V', now())", "@id", old);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CREFE', @d), (@id, 'CFROM', 'MOMO')", "@id", old, "@d", saved);
            Exec("insert into um_suborder (eshopid, dealcode, subcode, site) values (@id, @d, @d || '-001-001-001', 'MOMO')", "@id", old, "@d", saved);
            // The three answers go to the home, store-pickup and any-store queries in turn, the
            // last holding only the saved deal.
            Answer(Scm, Orders, "_", List(OrderRow(home + "-001-001-001", Short(one), 2, 85), OrderRow(home + "-002-001-001", Short(two), 1, 170)),
                List(OrderRow(pickup + "-001-001-001", Short(one), 1, 85, true)), List(OrderRow(saved + "-001-001-001", Short(one), 1, 85, true)));

            JobRun run = Run("MOMO", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The three queries (home, store pickup, any store); both codes are known, so no product is looked up.
            Assert.Equal(3, run.Calls.Count);
            string id = OrderOf(home);
            // The price is per unit: a quantity of 2 at buy price 85 is saved as 100.00, and 1 at
            // 170 as 200.00.
            Assert.Equal(new[] { one + ":2:100.00", two + ":1:200.00" }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id order by odskun", "@id", id)
                .Rows.Cast<DataRow>().Select(r => string.Join(":", r.ItemArray)));
            // Each item's complete order number becomes its own sub-order row of the ERP order.
            Assert.Equal(new[] { home + "-001-001-001", home + "-002-001-001" }, Rows("select subcode from um_suborder where eshopid = @id order by subcode", "@id", id).Rows.Cast<DataRow>().Select(r => r[0]));
            // The new order is marked as coming from MOMO.
            Assert.Equal("MOMO", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            // The store-pickup order is marked CATCH 'Y'.
            Assert.Equal("Y", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CATCH'", "@id", OrderOf(pickup)));
            // The saved deal still has a single CREFE row, so it was not saved twice.
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", saved)));
        }

        [Fact]
        public void MomoOrderDownloadSavesAnOrderWhoseNoteHoldsQuotesAndTagLikeText()
        {
            // The buyer's note holds quotes and text in angle brackets; the order is read and saved all the same.
            string style = NewCode("S", 10), code = NewCode("G");
            string one = Sku(style, "0101", 5, "MOMO", code);
            string home = "2026" + new Random().Next(100000000, 999999999) + "0";
            JObject row = JObject.Parse(OrderRow(home + "-001-001-001", Short(one), 1, 85));
            // JObject escapes the quotes when the row is written out, so the answer stays valid
            // JSON.
            row["msgNote"] = "請放\"管理室\" <週末勿送>";
            // The two store queries get empty lists.
            Answer(Scm, Orders, "_", List(row.ToString()), List(), List());

            JobRun run = Run("MOMO", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The item is saved with its quantity, which shows the note did not stop the order
            // from being read.
            Assert.Equal(new[] { one + ":1" }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", OrderOf(home))
                .Rows.Cast<DataRow>().Select(r => string.Join(":", r.ItemArray)));
        }

        [Fact]
        public void MomoOrderCompleteConfirmsEachItemOfAnUnsentOrderWithTheCarrierAndTrackingNumber()
        {
            // An ERP order of a MOMO deal (dated 2026-12-01) with two items, sent by 宅急便 (ZJB) under a tracking number.
            string deal = "20261201" + new Random().Next(100000, 999999), id = NewCode("GIOTW", 9);
            // ohtinv holds the tracking number that is sent as slipNo.
            Exec("insert into esordh (ohtxnt, ohstat, ohcdat, ohtinv) values (@id, 'V', now(), 'TRK1')", "@id", id);
            // SLEND holds the carrier code and SLENO holds MOMO's order number, here the deal
            // itself.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CREFE', @d), (@id, 'CFROM', 'MOMO'), (@id, 'SLEND', 'ZJB'), (@id, 'SLENO', @d)", "@id", id, "@d", deal);
            Exec("insert into um_suborder (eshopid, dealcode, subcode, site) values (@id, @d, @d || '-001-001-001', 'MOMO'), (@id, @d, @d || '-002-001-001', 'MOMO')", "@id", id, "@d", deal);
            // Every result key is present but empty, except confirmOkCnt, which is "1".
            string confirmed = "{\"resultInfo\":{" + string.Join(",", "undoCnt,undoList,confirmOkCnt,confirmOkList,confirmFailCnt,confirmFailList,saveMsgOkCnt,saveMsgFailCnt,saveMsgFailList,addCounselOkCnt,addCounselFailCnt,addCounselFailList,setZeroOkCnt,setZeroFailCnt,setZeroFailList"
                .Split(',').Select(k => "\"" + k + "\":\"" + (k == "confirmOkCnt" ? "1" : "") + "\"")) + "}}";
            // The unsent home query returns the deal's item, both store queries return nothing,
            // and then the confirmation answer follows.
            Answer(Scm, Orders, "_", List(OrderRow(deal + "-001-001-001", "X", 1, 85)), List(), List(), confirmed);

            JobRun run = Run("MOMO", "Order", "Complete", id);

            Assert.Equal("Y", run.Status);
            // Still unsent at MOMO, looked up within 14 days of the deal's date.
            Assert.Equal("2026/11/17", (string)Sent(Momo(run, "unsendCompanyQuery").Single())["company_fr_dd"]);
            // Each sub-order is confirmed on its own, with the carrier's name for ZJB and the
            // tracking number from ohtinv.
            Assert.Equal(new[] { deal + "-001-001-001:宅急便:TRK1", deal + "-002-001-001:宅急便:TRK1" },
                Momo(run, "unsendCompanyConfirm").Select(c => Sent(c)["completeOrderNo"] + ":" + Sent(c)["delyGbStr"] + ":" + Sent(c)["slipNo"]));
            // The success log line is matched exactly, with the ERP order id in it.
            Assert.Contains("MOMOOrder Completed(" + id + ")执行成功!|", run.Log);
            // The shipping remark is saved in esordl.
            Assert.Equal("自动发货成功!", Scalar("select olrmrk from esordl where oltxnt = @id", "@id", id));
        }

        // A MOMO confirmation's resultInfo: one confirmed (1) or one failed (0); store pickups also carry the repeats.
        private static string Confirmed(int ok)
        {
            // Unlike the home-delivery result above, this one also carries confirmRepeatCnt and
            // confirmRepeatList. ok goes into confirmOkCnt, and every other key is empty.
            return "{\"resultInfo\":{" + string.Join(",", "undoCnt,undoList,confirmOkCnt,confirmOkList,confirmFailCnt,confirmFailList,confirmRepeatCnt,confirmRepeatList,saveMsgOkCnt,saveMsgFailCnt,saveMsgFailList,addCounselOkCnt,addCounselFailCnt,addCounselFailList,setZeroOkCnt,setZeroFailCnt,setZeroFailList"
                .Split(',').Select(k => "\"" + k + "\":\"" + (k == "confirmOkCnt" ? ok.ToString() : "") + "\"")) + "}}";
        }

        // An ERP order of a MOMO deal shipped under TRK1 by the carrier code, with its MOMO order number (SLENO) and one item.
        private static string ShippedOrder(string deal, string carrier, bool storePickup)
        {
            string id = NewCode("GIOTW", 9);
            Exec("insert into esordh (ohtxnt, ohstat, ohcdat, ohtinv) values (@id, 'V', now(), 'TRK1')", "@id", id);
            // The carrier code becomes SLEND, so a test can pass a known code or an unknown one.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CREFE', @d), (@id, 'CFROM', 'MOMO'), (@id, 'SLEND', @c), (@id, 'SLENO', @d)", "@id", id, "@d", deal, "@c", carrier);
            // A store pickup is marked CATCH 'Y', which leads the job to the store queries.
            if (storePickup)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CATCH', 'Y')", "@id", id);
            // A single sub-order is saved, so a single confirmation is expected.
            Exec("insert into um_suborder (eshopid, dealcode, subcode, site) values (@id, @d, @d || '-001-001-001', 'MOMO')", "@id", id, "@d", deal);
            return id;
        }

        [Fact]
        public void MomoOrderCompleteFindsAnAnyStorePickupByItsMomoNumberAndReportsItsFailedConfirmation()
        {
            // Unsent only in the any-store (false) pickup query; MOMO then refuses the pickup confirmation.
            string deal = "20261201" + new Random().Next(100000, 999999), id = ShippedOrder(deal, "ZJB", true);
            // The home query and the first store query come back empty; only the any-store query
            // lists the item.
            Answer(Scm, Orders, "_", List(), List(), List(OrderRow(deal + "-001-001-001", "X", 1, 85, true)), Confirmed(0));

            JobRun run = Run("MOMO", "Order", "Complete", id);

            Assert.Equal("Y", run.Status);
            // The home query asks by the SLENO number.
            Assert.Equal(deal, (string)Sent(Momo(run, "unsendCompanyQuery").Single())["company_orderNo"]);
            // Both store queries ask by the same order number.
            Assert.Equal(new[] { deal, deal }, Momo(run, "unsendStoresQuery").Select(c => (string)Sent(c)["stores_orderNo"]));
            // The pickup is finished by its complete order number.
            Assert.Equal(deal + "-001-001-001", (string)Sent(Momo(run, "unsendStoresFinish").Single())["completeOrderNo"]);
            // The refused pickup is logged with the "|R" suffix, so the order is run again.
            Assert.Contains(run.Log, l => l.Contains("MOMO超取确认失败:" + deal + "-001-001-001") && l.EndsWith("|R"));
        }

        [Fact]
        public void MomoOrderCompleteSendsNoUnknownCarrierAndRetriesARefusedDelivery()
        {
            // An unknown carrier code: nothing is confirmed at MOMO, and the order is tried again.
            string deal = "20261201" + new Random().Next(100000, 999999), id = ShippedOrder(deal, "XYZ", false);
            // The home query lists the item, but the carrier code XYZ is unknown.
            Answer(Scm, Orders, "_", List(OrderRow(deal + "-001-001-001", "X", 1, 85)), List(), List(), Confirmed(1));

            JobRun run = Run("MOMO", "Order", "Complete", id);

            Assert.Equal("Y", run.Status);
            // No confirmation is sent without a carrier name.
            Assert.Empty(Momo(run, "unsendCompanyConfirm"));
            Assert.Contains(run.Log, l => l.Contains("没有快递公司") && l.EndsWith("|R"));

            // A known carrier that MOMO refuses: the order is tried again, not logged as shipped.
            deal = "20261201" + new Random().Next(100000, 999999);
            id = ShippedOrder(deal, "ZJB", false);
            Answer(Scm, Orders, "_", List(OrderRow(deal + "-001-001-001", "X", 1, 85)), List(), List(), Confirmed(0));

            run = Run("MOMO", "Order", "Complete", id);

            Assert.Equal("Y", run.Status);
            // This time the confirmation is sent, once, and refused.
            Assert.Single(Momo(run, "unsendCompanyConfirm"));
            Assert.Contains(run.Log, l => l.Contains("MOMO配送确认失败:" + deal + "-001-001-001") && l.EndsWith("|R"));
            // esordl may hold no row for the order; in either case it must not hold the shipped
            // remark.
            Assert.DoesNotContain("自动发货成功!", Rows("select olrmrk from esordl where oltxnt = @id", "@id", id).Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }

        [Fact]
        public void MomoCategoryDownloadWalksTheFixedTopCategoryFourLevelsDown()
        {
            // Builds a dataList of one displayed category, or of two when b is given.
            Func<string, string, string> cat = (a, b) => "{\"dataList\":[{\"displayYn\":\"Y\",\"categoryName\":\"c\",\"categoryCode\":\"" + a + "\"}"
                + (b == null ? "" : ",{\"displayYn\":\"Y\",\"categoryName\":\"c\",\"categoryCode\":\"" + b + "\"}") + "]}";
            // One answer per level: the first level lists two tops, yet only 1300000000 is walked,
            // and the fourth level's child is not asked for.
            Answer(Scm, Goods, "_", cat("1300000000", "1400000000"), cat("1301000000", null), cat("1301010000", null), cat("1301010100", null));

            JobRun run = Run("MOMO", "Category", "DownLoad");

            Assert.Equal("Y", run.Status);
            // The first-level query has an empty code; each later level asks with the code found
            // one level up.
            Assert.Equal(new[] { "1:", "2:1300000000", "3:1301000000", "4:1301010000" }, Momo(run, "queryGoodsBasicCode").Select(c => Sent(c)["level"] + ":" + Sent(c)["code"]));
        }

        [Fact]
        public void MomoCategoryPropertiesAreKeptWithTheirValuesButTheColour()
        {
            string cat = NewCode("C"), other = NewCode("C");
            // CHECK_YN is "0" for index 1 and "1" for every other index.
            Func<string, string, string, string, string> index = (c, no, name, items) => "{\"CATEGORY_CODE\":\"" + c + "\",\"INDEX_NO\":\"" + no + "\",\"INDEX_NAME\":\"" + name
                + "\",\"CHECK_YN\":\"" + (no == "1" ? "0" : "1") + "\",\"ITEM_CONTENT\":\"" + items + "\"}";
            // "S\\tM" reaches the JSON as \t, so index 1's ITEM_CONTENT decodes to S and M split
            // by a tab. Index 9 is the colour, and index 3 belongs to the other category.
            Answer("scmapi.momoshop.com.tw", "/api/v1/goods/basic_code/index/D1102.scm", "_",
                "[" + index(cat, "9", "顏色", "紅") + "," + index(cat, "1", "尺寸", "S\\tM") + "," + index(cat, "2", "材質", "棉") + "," + index(other, "3", "領型", "圓領") + "]");

            JobRun run = Run("MOMO", "Category", "DownLoadPro", cat);

            Assert.Equal("Y", run.Status);
            // One call is made, naming the category as thirdCategoryCode.
            Assert.Equal(cat, (string)Body(run.Calls.Single())["thirdCategoryCode"]);
            // category:property:type (2 sale, 1 base):order, the order starting again in each category.
            DataTable props = Rows("select categoryid, propertyid, paramstype, sortorder from um_property where site = 'MOMO_Standard' and categoryid in (@a, @b) order by categoryid = @b, sortorder", "@a", cat, "@b", other);
            // CHECK_YN "0" is saved as paramstype 2 and "1" as 1; the colour index 9 is not kept,
            // and the sort order starts at 1 again in each category.
            Assert.Equal(new[] { cat + ":1:2:1", cat + ":2:1:2", other + ":3:1:1" },
                props.Rows.Cast<DataRow>().Select(r => string.Join(":", r.ItemArray)));
            // The tab-split values are saved as options 1 and 2 in their listed order.
            Assert.Equal(new[] { "1:S", "2:M" }, Rows("select optionid, name from um_propertyoption where site = 'MOMO_Standard' and categoryid = @a and propertyid = '1' order by sortorder", "@a", cat)
                .Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1]));
        }

        // A SuperMall answer: {"Response":{"@Status":"ok", ...}}.
        private static string Ok(string inner)
        {
            // inner is placed after @Status inside Response, so it must be one or more
            // comma-joined JSON members.
            return "{\"Response\":{\"@Status\":\"ok\"," + inner + "}}";
        }

        // A page of GetMainList: the items with one spec each, the shop's code of that spec's SKU; none: the end.
        private static string Page(params string[] itemSkus)
        {
            // TotalCount is always "9", whatever the page holds; @Count is the number of items.
            // Each "item:code" pair becomes an item with spec 1 and that CustomizeId.
            return Ok("\"TotalCount\":\"9\",\"MainList\":{\"@Count\":\"" + itemSkus.Length + "\",\"Product\":[" + string.Join(",", itemSkus.Select(i => "{\"Main\":{\"@Id\":\"" + i.Split(':')[0]
                + "\",\"Name\":\"n\",\"SalePrice\":\"1\",\"CostPrice\":\"1\",\"Spec\":[{\"@Id\":\"1\",\"SpecDescription\":\"M\",\"CustomizeId\":\"" + i.Split(':')[1] + "\",\"CurrentStock\":\"1\",\"SaftyStock\":\"0\"}]}}")) + "]}");
        }

        // GetMain (v3) of an item with its specs "spec id:the shop's code:the mall's stock".
        private static string Item(string item, params string[] specs)
        {
            // The other fields are empty lists, so only ProductId and SpecList carry data.
            JObject p = JObject.Parse("{\"ImageList\":{\"Image\":[]},\"LinkAddonList\":\"\",\"LinkFreebieList\":\"\",\"PayTypeIdList\":{\"PayTypeId\":[]},\"ShippingIdList\":{\"ShippingId\":[]},\"SpecDimensionList\":{\"SpecDimension\":[]}}");
            foreach (string k in "CostPrice,CustomizedMainProductId,MallCategoryId,MarketPrice,MaxBuyNum,ProductStatus,SalePrice,SaleType,SaleTypeInfo,SpecTypeDimension,StoreCategoryList,_ShortDescription,_SpecDimension1,_SpecDimension2,_VideoPath".Split(','))
                p[k] = "";
            p["ProductId"] = item;
            // Each "id:code:stock" spec sets both CurrentStock and Stock to the mall's stock.
            p["SpecList"] = new JObject { ["Spec"] = new JArray(specs.Select(x => x.Split(':')).Select(x => new JObject { ["@Id"] = x[0], ["CustomizedProductId"] = x[1], ["CurrentStock"] = x[2],
                ["Stock"] = x[2], ["_SpecDescription"] = "", ["DimensionList"] = new JObject { ["Dimension"] = new JArray() } })) };
            return Ok("\"Product\":" + p.ToString(Newtonsoft.Json.Formatting.None));
        }

        private static List<string> Yahoo(JobRun run, string path)
        {
            // Returns the query strings of the calls to /stauth/ plus the path, in call order.
            return run.Calls.Where(c => (string)c["host"] == YahooHost && (string)c["path"] == "/stauth/" + path).Select(c => (string)c["query"]).ToList();
        }

        [Fact]
        public void SuperMallSkuDownloadPagesThroughTheFourStatesAndKeepsOfflineLast()
        {
            // An item online (first page, then an empty one), no item low or out of stock, the same item offline.
            string item = NewCode("P"), mallSku = NewCode("M", 11);
            // Six answers for six pages: each state's first page, and a second page only after a
            // page with an item.
            Answer(YahooHost, "/stauth/v1/Product/GetMainList", "_", Page(item + ":" + mallSku), Page(), Page(), Page(), Page(item + ":" + mallSku), Page());

            JobRun run = Run("SuperMall", "Product", "DownloadSku", "all");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "Online&Position=1", "Online&Position=101", "OnlineLowstock&Position=1", "OnlineNostock&Position=1", "Offline&Position=1", "Offline&Position=101" },
                Yahoo(run, "v1/Product/GetMainList").Select(q => q.Split(new[] { "ProductStatus=" }, StringSplitOptions.None)[1].Split(new[] { "&Count" }, StringSplitOptions.None)[0]));
            // The item is found both online and offline, and the offline pass runs last, so ukunum
            // ends at "2".
            Assert.Equal(new object[] { item, "2" }, Rows("select ukusty, ukunum from unskun where uksite = 'SuperMall' and ukgsku = @k", "@k", mallSku).Rows[0].ItemArray);
        }

        [Fact]
        public void SuperMallPendingSkusAreKeptAsNotYetOnline()
        {
            string item = NewCode("P"), mallSku = NewCode("M", 11);
            // The second, empty page ends the paging.
            Answer(YahooHost, "/stauth/v1/Product/GetMainList", "_", Page(item + ":" + mallSku), Page());

            JobRun run = Run("SuperMall", "Product", "GetSkusNoOline");

            Assert.Equal("Y", run.Status);
            // Every page asks for the NotOnline state.
            Assert.All(Yahoo(run, "v1/Product/GetMainList"), q => Assert.Contains("ProductStatus=NotOnline&", q));
            // A pending SKU is kept with ukunum "0".
            Assert.Equal(new object[] { item, "0" }, Rows("select ukusty, ukunum from unskun where uksite = 'SuperMall' and ukgsku = @k", "@k", mallSku).Rows[0].ItemArray);
        }

        [Fact]
        public void SuperMallSkuDownloadReadsAnItemWhoseNameHoldsAQuote()
        {
            // The item's name is 12" Tee (the quote escaped in the answer); its SKU is kept.
            string item = NewCode("P"), mallSku = NewCode("M", 11);
            // The name is replaced with 12\" Tee, with the quote escaped in the JSON.
            Answer(YahooHost, "/stauth/v1/Product/GetMainList", "_", Page(item + ":" + mallSku).Replace("\"Name\":\"n\"", "\"Name\":\"12\\\" Tee\""), Page());

            JobRun run = Run("SuperMall", "Product", "GetSkusOnline");

            Assert.Equal("Y", run.Status);
            // The item is still read and its SKU kept as online.
            Assert.Equal(new object[] { item, "1" }, Rows("select ukusty, ukunum from unskun where uksite = 'SuperMall' and ukgsku = @k", "@k", mallSku).Rows[0].ItemArray);
        }

        [Theory]
        [InlineData("GetSkusOnline", "Online", "1")]
        [InlineData("GetSkuOnlineLowstock", "OnlineLowstock", "1")]
        [InlineData("GetSkuOnlineNostock", "OnlineNostock", "1")]
        [InlineData("GetSkusOffline", "Offline", "2")]
        public void SuperMallSkusOfOneStateArePagedAndKeptWithTheirState(string method, string state, string kept)
        {
            string item = NewCode("P"), mallSku = NewCode("M", 11);
            Answer(YahooHost, "/stauth/v1/Product/GetMainList", "_", Page(item + ":" + mallSku), Page());

            JobRun run = Run("SuperMall", "Product", method);

            Assert.Equal("Y", run.Status);
            // Each state is paged at positions 1 and 101, the second page coming back empty.
            Assert.Equal(new[] { "ProductStatus=" + state + "&Position=1&", "ProductStatus=" + state + "&Position=101&" },
                Yahoo(run, "v1/Product/GetMainList").Select(q => System.Text.RegularExpressions.Regex.Match(q, "ProductStatus=[^&]*&Position=[^&]*&").Value));
            // The three online states keep ukunum "1", and Offline keeps "2".
            Assert.Equal(new object[] { item, kept }, Rows("select ukusty, ukunum from unskun where uksite = 'SuperMall' and ukgsku = @k", "@k", mallSku).Rows[0].ItemArray);
        }

        [Fact]
        public void SuperMallStyleStockSendsEachSpecTheChangeToTheErpStock()
        {
            // 01 has 3 at the mall, 7 in the ERP: add 4; 02 has 2, the ERP -1 (taken as 0): take 2 off.
            string style = NewCode("S", 10), item = NewCode("P");
            // The second SKU's stock of -1 is sent as 0.
            string one = Sku(style, "0101", 7, "SuperMall", item), two = Sku(style, "0102", -1, "SuperMall", item);
            // Specs 11 and 12 carry the shop codes of the two SKUs, with mall stock 3 and 2.
            Answer(YahooHost, "/stauth/v3/Product/GetMain", "_", Item(item, "11:" + Short(one) + ":3", "12:" + Short(two) + ":2"));
            Answer(YahooHost, "/stauth/v1/Product/UpdateStock", "_", Ok("\"ProductId\":\"" + item + "\""));

            JobRun run = Run("SuperMall", "Product", "UpdateOnsaleInvy", style);

            Assert.Equal("Y", run.Status);
            // The item is read once, by the ProductId taken from the upload rows.
            Assert.Contains("ProductId=" + item + "&", Yahoo(run, "v3/Product/GetMain").Single());
            List<string> sent = Yahoo(run, "v1/Product/UpdateStock");
            // One UpdateStock call per changed spec.
            Assert.Equal(2, sent.Count);
            Assert.Contains("&Spec.11.Action=add&Spec.11.Stock=4&Spec.11.ExpectStock=7&", sent[0]);
            // The ERP's -1 is taken as 0, so 0 - 2 gives del 2 with ExpectStock 0.
            Assert.Contains("&Spec.12.Action=del&Spec.12.Stock=2&Spec.12.ExpectStock=0&", sent[1]);
        }

        [Fact]
        public void SuperMallStyleStockGoesOnPastASpecTheErpHasNot()
        {
            // Spec 11 is no SKU of the ERP; 02 has 2 at the mall, 7 in the ERP: add 5.
            string style = NewCode("S", 10), item = NewCode("P");
            string two = Sku(style, "0102", 7, "SuperMall", item);
            // Spec 11 carries the shop code of an SKU that was never saved in the ERP.
            Answer(YahooHost, "/stauth/v3/Product/GetMain", "_", Item(item, "11:" + Short(style + "0101") + ":3", "12:" + Short(two) + ":2"));
            Answer(YahooHost, "/stauth/v1/Product/UpdateStock", "_", Ok("\"ProductId\":\"" + item + "\""));

            JobRun run = Run("SuperMall", "Product", "UpdateOnsaleInvy", style);

            Assert.Equal("Y", run.Status);
            // Spec 12 is 7 - 2 = add 5; spec 11 is passed over without stopping the job.
            Assert.Contains("&Spec.12.Action=add&Spec.12.Stock=5&Spec.12.ExpectStock=7&", Yahoo(run, "v1/Product/UpdateStock").Single());
        }

        [Fact]
        public void SuperMallSkuStockSendsOnlyThatSkusSpec()
        {
            string style = NewCode("S", 10), item = NewCode("P");
            // Spec 12 would also change (0 against 2), but only the named SKU is sent.
            string one = Sku(style, "0101", 7, "SuperMall", item), two = Sku(style, "0102", 0, "SuperMall", item);
            Answer(YahooHost, "/stauth/v3/Product/GetMain", "_", Item(item, "11:" + Short(one) + ":3", "12:" + Short(two) + ":2"));
            Answer(YahooHost, "/stauth/v1/Product/UpdateStock", "_", Ok("\"ProductId\":\"" + item + "\""));

            JobRun run = Run("SuperMall", "Product", "UpdateOnhand", one);

            Assert.Equal("Y", run.Status);
            // Spec 11 is 7 - 3 = add 4.
            Assert.Contains("&Spec.11.Action=add&Spec.11.Stock=4&Spec.11.ExpectStock=7&", Yahoo(run, "v1/Product/UpdateStock").Single());
        }

        [Fact]
        public void SuperMallUpdateOnsaleSKUInvyTakesOffWhatTheMallHasOverTheErpStock()
        {
            string style = NewCode("S", 10), item = NewCode("P");
            string one = Sku(style, "0101", 2, "SuperMall", item), two = Sku(style, "0102", 0, "SuperMall", item);
            Answer(YahooHost, "/stauth/v3/Product/GetMain", "_", Item(item, "11:" + Short(one) + ":5", "12:" + Short(two) + ":2"));
            Answer(YahooHost, "/stauth/v1/Product/UpdateStock", "_", Ok("\"ProductId\":\"" + item + "\""));

            // The job is given one SKU.
            JobRun run = Run("SuperMall", "Product", "UpdateOnsaleSKUInvy", one);

            Assert.Equal("Y", run.Status);
            // The mall has 5 against the ERP's 2, so del 3 with ExpectStock 2.
            Assert.Contains("&Spec.11.Action=del&Spec.11.Stock=3&Spec.11.ExpectStock=2&", Yahoo(run, "v1/Product/UpdateStock").Single());
        }

        [Fact]
        public void SuperMallStockOfACodeNeitherStyleNorSkuIsOnlyLogged()
        {
            // An 8-character code with no ERP rows behind it, neither a style nor a SKU.
            string code = NewCode("S", 8);

            JobRun run = Run("SuperMall", "Product", "UpdateOnhand", code);

            Assert.Equal("Y", run.Status);
            // The job logs the code as invalid and still ends with status "Y".
            Assert.Contains("传入的款号不合法！款号：" + code + "|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void SuperMallPropertyDownloadAsksForTheDetailOfEachLeafCategory()
        {
            // A parent and two leaves; the first detail has no attribute list (skipped), the next one has
            // one attribute with its specs.
            string parent = NewCode("C"), leaf = NewCode("C"), leaf2 = NewCode("C");
            // The parent is isparent true and its two leaves false; only leaves are asked for
            // detail.
            Exec("insert into um_category (site, categoryid, parentid, isparent) values ('SuperMall', @p, '', true), ('SuperMall', @l, @p, false), ('SuperMall', @l2, @p, false)", "@p", parent, "@l", leaf, "@l2", leaf2);
            // Two answers in turn: a Category without a ProductAttributeList, then one with a
            // single attribute and its spec list.
            Answer(YahooHost, "/stauth/v1/MallCategory/GetDetail", "_", Ok("\"SuccessList\":{\"CategoryList\":{\"@Count\":\"1\",\"Category\":[{}]}}"),
                Ok("\"SuccessList\":{\"CategoryList\":{\"@Count\":\"1\",\"Category\":[{\"ProductAttributeList\":{\"ProductAttribute\":[{\"Name\":\"材質\",\"IsMust\":\"Y\",\"Type\":\"1\",\"SpecList\":{\"Spec\":[{\"v\":\"1\"}]}}]}}]}}"));

            JobRun run = Run("SuperMall", "Property", "DownLoad");

            Assert.Equal("Y", run.Status);
            List<string> asked = Yahoo(run, "v1/MallCategory/GetDetail");
            // The first leaf's CategoryId is followed by "&", so a longer id cannot match it.
            Assert.Contains(asked, q => q.Contains("CategoryId=" + leaf + "&"));
            // The parent category is never asked for.
            Assert.DoesNotContain(asked, q => q.Contains("CategoryId=" + parent + "&"));
        }

        [Fact]
        public void SuperMallUpdateItemListsTheColourTheMallRejects()
        {
            // A style in red and green: the mall takes red and rejects green, which alone is listed as failed
            // with the mall's reply. updateItem is no queue job (its caller passes the result lists by ref):
            // called as that caller does.
            string style = RedAndGreenStyle("SuperMall", "abc");
            // A failed Response whose ErrorList carries the message that errs is checked for.
            string rejected = "{\"Response\":{\"@Status\":\"fail\",\"ErrorList\":{\"Error\":{\"@Code\":\"1\",\"Message\":\"bad spec\"}}}}";
            // Verification passes for every submission.
            Answer(YahooHost, "/stauth/v2/Product/SubmitVerifyMain", "_", Ok("\"ProductId\":\"P1\""));
            // SubmitMain accepts the first colour and rejects the second.
            Answer(YahooHost, "/stauth/v2/Product/SubmitMain", "_", Ok("\"ProductId\":\"P1\""), rejected);
            List<string> errs = new List<string>(), stats = new List<string>(), styles = new List<string>();
            try
            {
                new UnionMallSync.SuperMall.SuperMallProduct().updateItem(style, ref errs, ref stats, ref styles);
            }
            finally
            {
                // The queued answers folder is removed even if updateItem throws.
                Directory.Delete(Path.Combine(MallHost, "answers"), true);
            }

            // Only the rejected colour, style+"02", is listed.
            Assert.Equal(new[] { style + "02" }, styles);
            // A single failure status is recorded.
            Assert.Equal(new[] { "上款失败" }, stats);
            // The single error entry holds the mall's message.
            Assert.Contains("bad spec", errs.Single());
        }
    }
}
