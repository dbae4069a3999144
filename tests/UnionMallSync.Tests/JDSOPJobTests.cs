/*
 * Drives the JD SOP shop's product, order and on-sale jobs end to end. Each test seeds ERP tables
 * through the TestDb helpers and registers canned HTTP or SOAP answers with Answer. It then runs
 * one job through Run(site, controller, method, argument) and checks two things: the requests the
 * job sent, read with Param and CallsTo, and the rows, files, log lines and mails it left. The
 * private helpers build seed data and JD answers whose figures line up across tests: NewStyle and
 * Kept make SKUs and their mall ids, NewOrder makes ERP orders keyed by a JD order id, and JdOrder
 * supplies a two-piece order whose amounts the download tests trace. Every test makes fresh codes
 * with NewCode or NewID and reads back only rows keyed by them.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using System.Web;
using Tiger.Common;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the JD SOP shop (JDSOPProduct, JDSOPOrder, JDSOPOnSale), run from the start against the stand-ins.
    /// </summary>
    public class JDSOPJobTests
    {
        // JD's open platform, as JDSOPSetting.Url names it.
        private static void Jd(string method, params string[] bodies)
        {
            // Every JD API call goes to the same host and path, so answers are told apart only by
            // the method name. Param(run, method) later reads what the job sent for that same
            // method.
            Answer("api.jd.com", "/routerjson", method, bodies);
        }

        // A style (11 characters) with one SKU per stock given: colour 01, sizes 01, 02, ...
        private static string NewStyle(params int[] onhands)
        {
            // The style carries an original price of 199 and a price of 159, which the SaveItem
            // sheet repeats as 199 and 159.00.
            string style = NewCode("J");
            Sql("insert into um_style (style, oriprice, price) values (@p0, 199, 159)", style);
            // Each SKU is built as the style, then "010", then the one-based index, so the first
            // SKU is style + "0101" with size id "01" and size name "S1". The tests look up SKUs
            // by that form.
            for (int i = 0; i < onhands.Length; i++)
                Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@p0 || '010' || @p1, @p0, '01', '黑色', '0' || @p1, 'S' || @p1, @p2)", style, (i + 1).ToString(), onhands[i]);
            return style;
        }

        // The SKU kept on JDSOP under the mall's SKU id (and ware id).
        private static void Kept(string skun, string mallSku, string ware = "")
        {
            // The ERP style is taken as the first 11 characters of the SKU, which matches
            // NewStyle's codes. mallSku and ware fill ukusku and ukusty. The two SKU-id tests pass
            // an empty mallSku and expect the job to fill it.
            Sql("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values ('JDSOP', @p0, substr(@p0, 1, 11), @p1, @p2)", skun, mallSku, ware);
        }

        [Fact]
        public void SaveJDIDByStyleKeepsTheMallSkuAndWareIds()
        {
            string style = NewStyle(3);
            // The mapping row starts with an empty mall SKU id. The job looks the SKU up at JD and
            // takes sku_id 9001 and ware_id 8001 from the answer into ukusku and ukusty, with
            // ukunum as "0".
            Kept(style + "0101", "");
            Jd("360buy.sku.custom.get", "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":{\"sku_id\":\"9001\",\"ware_id\":\"8001\"}}}");

            JobRun run = Run("JDSOP", "Product", "saveJDIDByStyle", style);

            Ok(run);
            // The lookup is by the ERP SKU, sent as outer_id.
            Assert.Contains("\"outer_id\":\"" + style + "0101\"", Param(run, "360buy.sku.custom.get"));
            Assert.Equal(new object[] { "9001", "8001", "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = 'JDSOP' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadSkuKeepsTheMallSkuIdsOfTheQueuedStyles()
        {
            string style = NewStyle(3);
            Kept(style + "0101", "");
            // DownloadSku takes no argument. The style is queued for JDSOP in um_styleupload, and
            // the assert shows the queued style's SKU getting mall id 9002.
            Sql("insert into um_styleupload (site, style) values ('JDSOP', @p0)", style);
            Jd("360buy.sku.custom.get", "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":{\"sku_id\":\"9002\",\"ware_id\":\"8002\"}}}");

            JobRun run = Run("JDSOP", "Product", "DownloadSku");

            Ok(run);
            Assert.Equal("9002", Scalar("select ukusku from unskun where uksite = 'JDSOP' and ukgsku = @k", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateOnhandSendsTheStyleStockLessTheBuffer()
        {
            // The SKU already has mall id 7001, so no SKU search answer is registered; the job
            // writes the stock straight to that id.
            string style = NewStyle(7);
            Kept(style + "0101", "7001");
            Jd("jingdong.stock.write.updateSkuStock", "{\"jingdong_stock_write_updateSkuStock_responce\":{\"code\":\"0\"}}");

            JobRun run = Run("JDSOP", "Product", "UpdateOnhand", style);

            Ok(run);
            // With 7 on hand the job sends stockNum 5, so 2 pieces are held back. The same 5 goes
            // to um_iteminvy under site JDSOP, and the stock log row for channel 101 ends with
            // status Y.
            Assert.Equal("{\"skuId\":\"7001\",\"stockNum\":\"5\",\"storeId\":\"0\"}", Param(run, "jingdong.stock.write.updateSkuStock"));
            Assert.Equal(5, Scalar("select qty from um_iteminvy where site = 'JDSOP' and skun = @k", "@k", style + "0101"));
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 101 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateOnhandOfASkuTheMallDoesNotKnowOnlyLogsIt()
        {
            string skun = NewStyle(4) + "0101";
            // No mapping row is kept and JD's SKU search finds nothing (totalItem 0), so the job
            // has no mall id to write stock to.
            Jd("jingdong.sku.read.searchSkuList", "{\"jingdong_sku_read_searchSkuList_responce\":{\"code\":\"0\",\"page\":{\"totalItem\":0}}}");

            JobRun run = Run("JDSOP", "Product", "UpdateOnhand", skun);

            Ok(run);
            // The run still ends OK. The unknown SKU shows up only as a log line naming it, and no
            // stock write is sent.
            Assert.Contains(run.Log, l => l.StartsWith("京东上没有找到该sku") && l.Contains(skun));
            Assert.Empty(run.CallsTo("jingdong.stock.write.updateSkuStock"));
        }

        [Fact]
        public void UpdateOnhandAddKeepsTheMallIdsAndTheMallStock()
        {
            string style = NewStyle(9);
            // With no mapping row, UpdateOnhandAdd finds the SKU through JD's search (skuId 6001,
            // wareId 5001) and keeps both ids. It then asks JD for that skuId's stock.
            Jd("jingdong.sku.read.searchSkuList", "{\"jingdong_sku_read_searchSkuList_responce\":{\"code\":\"0\",\"page\":{\"totalItem\":1,\"data\":[{\"skuId\":6001,\"wareId\":5001,\"status\":1}]}}}");
            Jd("jingdong.stock.read.findSkuStock", "{\"jingdong_stock_read_findSkuStock_responce\":{\"skuStocks\":[{\"skuId\":6001,\"stockNum\":12}]}}");

            JobRun run = Run("JDSOP", "Product", "UpdateOnhandAdd", style + "0101");

            Ok(run);
            Assert.Equal(new object[] { "6001", "5001" }, Rows("select ukusku, ukusty from unskun where uksite = 'JDSOP' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Contains("\"skuId\":\"6001\"", Param(run, "jingdong.stock.read.findSkuStock"));
            // JD's stock of 12 is stored under site 'JD', not under 'JDSOP' as UpdateOnhand stores
            // its figure.
            Assert.Equal(12, Scalar("select qty from um_iteminvy where site = 'JD' and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateDescSendsTheMallHtmlToEachWare()
        {
            string style = NewStyle(1);
            // Ware id 3001, kept in ukusty, is the ware the description update is sent for.
            Kept(style + "0101", "4001", "3001");
            // The mall HTML service answers in SOAP, so the HTML arrives escaped inside the result
            // element and has to be unescaped before use.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>&lt;p class=\"a\"&gt;#1&lt;/p&gt;</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));
            Jd("360buy.ware.update", "{\"ware_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDSOP", "Product", "UpdateDesc", style);

            Ok(run);
            Assert.Contains("<styleID>" + style + "</styleID>", (string)run.CallsTo("Get360BuyAllHtml")[0]["body"]);
            // The notes sent to JD hold the HTML with its double quotes turned into single quotes
            // and the '#' dropped, so <p class="a">#1</p> goes out as <p class='a'>1</p>.
            Assert.Equal("{\"ware_id\": 3001,\"notes\":\"<p class='a'>1</p>\"}", Param(run, "360buy.ware.update"));
        }

        [Fact]
        public void SaveItemWritesTheStyleSheetForTheMall()
        {
            // There are two SKUs: S1 with 2 on hand and S2 with 0. The sheet's size column
            // therefore reads S1-2;S2-0;, and the zero-stock size is still listed.
            string style = NewStyle(2, 0);
            // The style name in um_stylelang for language CN goes into the item title column of
            // the sheet.
            Sql("insert into um_stylelang (style, lang, stylename) values (@p0, 'CN', '衬衫')", style);
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>desc</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));

            JobRun run = Run("JDSOP", "Product", "SaveItem", style);

            Ok(run);
            // The job writes a CSV named after the style into a folder named for today's date as
            // yyyyMMdd.
            string file = "/var/lib/unionmallsync/JINDONGItem/" + DateTime.Today.ToString("yyyyMMdd") + "\\" + style + ".CSV";
            string[] lines = File.ReadAllLines(file);
            // lines[1] is the row after the first line. It is compared up to where its photo path
            // starts and checked at its end separately, so the path itself is left out of both
            // asserts. The title part carries the first eight characters of the style.
            Assert.Equal(style + "01|\tSelbevo/衬衫" + style.Substring(0, 8) + "黑色\t01|\t黑色\t199\t159.00\t", lines[1].Substring(0, lines[1].IndexOf("\\\\photo")));
            Assert.EndsWith("\tS1-2;S2-0;\tdesc\t", lines[1]);
        }

        [Fact]
        public void UploadProductWritesTheStyleWorkbookForTheMall()
        {
            // The single SKU has 6 on hand.
            string style = NewStyle(6);
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>desc</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));

            JobRun run = Run("JDSOP", "Product", "UploadProduct", style);

            Ok(run);
            string file = "/var/lib/unionmallsync/JINDONGItem/" + DateTime.Today.ToString("yyyyMMdd") + "\\" + style + ".xls";
            string[] lines = File.ReadAllLines(file);
            // The workbook row holds size S1, stock 6 and, two columns on, the SKU code.
            Assert.Contains(",S1,6,," + style + "0101", lines[1]);
        }

        [Fact]
        public void ProductJobsTheShopDoesNotSupportFailTheirRow()
        {
            // The first four jobs run with no argument and the other three with a fresh style
            // code. Every run must end with status F.
            foreach (string method in new[] { "FreeShipping", "Shipping", "UpdatePrice", "UpdateImageByProp" })
                Assert.Equal("F", Run("JDSOP", "Product", method).Status);
            foreach (string method in new[] { "UpdateCategory", "UpdateProperties", "UpdateImage" })
                Assert.Equal("F", Run("JDSOP", "Product", method, NewCode("J")).Status);
        }

        // An ERP order of the shop (CFROM JINGDONG, SFROM JDSOP) for the JD order crefe, with more properties.
        private static string NewOrder(string crefe, string stat, string tinv, params string[] props)
        {
            // The header gets now() as its creation time. The status and ohtinv, which the
            // shipping tests use as the waybill, come from the caller.
            string txnt = NewCode("GIOCN", 9);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv, ohcdat) values (@t, @s, @i, now())", "@t", txnt, "@s", stat, "@i", tinv);
            // Properties are name/value pairs, so props must have an even length. CREFE (the JD
            // order id), CFROM and SFROM are put in front of whatever the caller adds.
            props = new[] { "CREFE", crefe, "CFROM", "JINGDONG", "SFROM", "JDSOP" }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, @p, @v)", "@t", txnt, "@p", props[i], "@v", props[i + 1]);
            return txnt;
        }

        private static string Prop(string txnt, string prop)
        {
            // Returns one property value of an ERP order. The difference-job test relies on it
            // giving null for a property that was never written.
            return (string)Scalar("select oivalu from esordi where oitxnt = @t and oiprop = @p", "@t", txnt, "@p", prop);
        }

        // The amount of the sale posted yesterday for an ERP order (its INVOC) at the register crid of shop CID08.
        private static object Sale(string txnt, string crid)
        {
            // The sale is found by shop CID08, the register, the order's INVOC property parsed as
            // an int, and yesterday's date. INVOC must already have been written by a posting job,
            // or int.Parse is handed a null.
            return DBClient.GetScalar("select thamnt from crctrh where thshop = 'CID08' and thcrid = @c and thinvo = @i and thtdat = @d", new[] {
                new SqlParameter("@c", crid), new SqlParameter("@i", int.Parse(Prop(txnt, "INVOC"))), new SqlParameter("@d", DateTime.Today.AddDays(-1)) }, Tools.tiger0);
        }

        // JD's answer to 360buy.order.get: the order in its state, one SKU at 100 (two of them, 10 off by coupon).
        private static string JdOrder(string deal, string skun, string state, string more = "")
        {
            // The totals are built to trace: one SKU at 100, two of it, makes 200. The 10 coupon
            // leaves 190 paid and 190 as the seller price, so each piece comes to 95. The optional
            // more text is spliced in right after parent_order_id inside orderInfo, so it must
            // start with a comma.
            return "{\"order_get_response\":{\"code\":\"0\",\"order\":{\"orderInfo\":{\"order_id\":\"" + deal + "\",\"vender_id\":\"1\",\"pay_type\":\"4-在线支付\","
                + "\"order_total_price\":\"200.00\",\"order_payment\":\"190.00\",\"order_seller_price\":\"190.00\",\"freight_price\":\"0.00\",\"seller_discount\":\"10.00\","
                + "\"delivery_type\":\"任意时间\",\"order_state\":\"" + state + "\",\"order_state_remark\":\"\",\"invoice_info\":\"不需要开具发票\",\"order_remark\":\"\","
                + "\"order_start_time\":\"2026-12-01 10:00:00\",\"order_end_time\":\"\",\"payment_confirm_time\":\"2026-12-01 10:05:00\",\"pin\":\"buyer1\",\"parent_order_id\":\"\"" + more + ","
                + "\"consignee_info\":{\"fullname\":\"张三\",\"telephone\":\"\",\"mobile\":\"13800000000\",\"full_address\":\"上海黄浦区某路1号\",\"province\":\"上海\",\"city\":\"黄浦区\",\"county\":\"\"},"
                + "\"item_info_list\":[{\"sku_id\":\"6001\",\"ware_id\":\"5001\",\"jd_price\":\"100.00\",\"sku_name\":\"衬衫\",\"product_no\":\"\",\"gift_point\":\"0\",\"outer_sku_id\":\"" + skun + "\",\"item_total\":\"2\"}],"
                + "\"coupon_detail_list\":[{\"order_id\":\"" + deal + "\",\"sku_id\":\"6001\",\"coupon_type\":\"20-套装优惠\",\"coupon_price\":\"10.00\"}]}}}}";
        }

        // JD's answer to 360buy.order.search: the orders of the ids given.
        private static string JdSearch(params string[] deals)
        {
            // order_total is the number of ids given. Every order gets the same end time, which
            // DownloadEndTime reads back into JDEND.
            return "{\"order_search_response\":{\"code\":\"0\",\"order_search\":{\"order_total\":" + deals.Length + ",\"order_info_list\":["
                + string.Join(",", deals.Select(d => "{\"order_id\":\"" + d + "\",\"order_end_time\":\"2014-02-10 10:00:00\"}")) + "]}}}";
        }

        /// <summary>
        /// Print data with content. JDOrderHold instead registers an empty order_printdata.
        /// </summary>
        private const string PrintData = "{\"order_printdata_response\":{\"order_printdata\":{\"cky2_name\":\"LBP-上海\"}}}";

        // The maker's POS service (POSSite) answering an operation.
        private static void Pos(string operation, string result = "")
        {
            // The SOAP body wraps result in an element named after the operation plus Response, in
            // the tempuri namespace.
            Answer("127.0.0.1", "/UnionMallSync/POSSite/PosService.svc", operation, Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\">" + result + "</" + operation + "Response>"));
        }

        [Fact]
        public void DownloadSavesTheOrdersWaitingToShipAsErpOrders()
        {
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            Jd("360buy.order.search", JdSearch(deal));
            Jd("360buy.order.print.data.get", PrintData);
            // The order is in WAIT_SELLER_STOCK_OUT, the state the download asks JD for, as the
            // last assert checks.
            Jd("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT"));

            JobRun run = Run("JDSOP", "Order", "Download");

            Ok(run);
            string txnt = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal);
            Assert.Equal("JDSOP", Prop(txnt, "SFROM"));
            Assert.Equal("JINGDONG", Prop(txnt, "CFROM"));
            // The line price of 95 is 200 less the 10 coupon, spread over the 2 pieces.
            Assert.Equal(new object[] { skun, 2, 95m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @t", "@t", txnt).Rows[0].ItemArray);
            Assert.Contains("\"order_state\":\"WAIT_SELLER_STOCK_OUT\"", Param(run, "360buy.order.search"));
        }

        [Fact]
        public void DownloadTakesEveryCouponLineOfTheSku()
        {
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            Jd("360buy.order.search", JdSearch(deal));
            Jd("360buy.order.print.data.get", PrintData);
            // A second coupon line for the SKU: 16 off in all, 184 paid.
            Jd("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT").Replace("\"190.00\"", "\"184.00\"")
                .Replace("\"10.00\"}]", "\"10.00\"},{\"order_id\":\"" + deal + "\",\"sku_id\":\"6001\",\"coupon_type\":\"100-店铺优惠\",\"coupon_price\":\"6.00\"}]"));

            JobRun run = Run("JDSOP", "Order", "Download");

            Ok(run);
            string txnt = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal);
            // Both coupon lines of SKU 6001 count: 200 less 10 and less 6 is 184, and over 2
            // pieces that gives 92 each.
            Assert.Equal(new object[] { skun, 2, 92m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @t", "@t", txnt).Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadLeavesAnOrderAlreadySavedAlone()
        {
            string deal = NewID("9", 10);
            // An ERP order already carries this JD id as CREFE. The job skips it, so no second
            // CREFE row is written and no order detail call is made.
            NewOrder(deal, "V", "");
            Jd("360buy.order.search", JdSearch(deal));

            JobRun run = Run("JDSOP", "Order", "Download");

            Ok(run);
            Assert.Equal(1L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
            Assert.Empty(run.CallsTo("360buy.order.get"));
        }

        [Fact]
        public void CompletedShipsTheOrderWithItsWaybill()
        {
            string deal = NewID("9", 10);
            // The carrier is SFE in both SLEND and SLEST, and the waybill is SF1234567 in ohtinv.
            string txnt = NewOrder(deal, "Y", "SF1234567", "SLEND", "SFE", "SLEST", "SFE");
            // The SKU in the answer is "X"; this test checks only the outstorage request and the
            // log.
            Jd("360buy.order.get", JdOrder(deal, "X", "WAIT_SELLER_STOCK_OUT"));
            Jd("360buy.order.sop.outstorage", "{\"order_sop_outstorage_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDSOP", "Order", "Completed", txnt);

            Ok(run);
            // For SFE the outstorage request carries logistics_id 467, the bare JD id as both
            // order_id and trade_no, and the ERP waybill.
            Assert.Equal("{\"logistics_id\":467,\"order_id\":\"" + deal + "\",\"trade_no\":\"" + deal + "\",\"waybill\":\"SF1234567\"}", Param(run, "360buy.order.sop.outstorage"));
            Assert.Contains(run.Log, l => l.StartsWith("JDSOPOrder Completed(" + txnt + ")执行成功"));
        }

        [Fact]
        public void ReCompletedShipsTheSavedOrdersStillWaitingAtJD()
        {
            string deal = NewID("9", 10);
            NewOrder(deal, "Y", "SF7654321", "SLEND", "SFE", "SLEST", "SFE");
            Jd("360buy.order.search", JdSearch(deal));
            Jd("360buy.order.get", JdOrder(deal, "X", "WAIT_SELLER_STOCK_OUT"));
            Jd("360buy.order.sop.outstorage", "{\"order_sop_outstorage_response\":{\"code\":\"0\"}}");

            // The argument is "x", not an order number. The order is reached through the search
            // answer and the saved CREFE, and its waybill SF7654321 is the one sent.
            JobRun run = Run("JDSOP", "Order", "ReCompleted", "x");

            Ok(run);
            Assert.Contains("\"waybill\":\"SF7654321\"", Param(run, "360buy.order.sop.outstorage"));
        }

        [Theory]
        [InlineData("YD0001", "YDA", 1327)]
        // One of the carriers that GetExpressCodeJDSOP writes beside YDA, SFE, EMS and CHP.
        [InlineData("JDE0004", "JDE", 2087)]
        // A carrier that the shipping step (OrderController.GetShipCodeJDSOP) sends to JD as 1499.
        [InlineData("ZTO0005", "ZTO", 1499)]
        public void RemarkSendsTheWaybillOfTheOrderAgain(string waybill, string carrier, int logisticsId)
        {
            string deal = NewID("9", 10);
            // Only SLEND is set here. The carrier written there decides the logistics_id the
            // request carries.
            string txnt = NewOrder(deal, "Y", waybill, "SLEND", carrier);
            Jd("360buy.order.sop.waybill.update", "{\"order_sop_waybill_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDSOP", "Order", "Remark", txnt);

            Ok(run);
            // The waybill update sends trade_no as "R" followed by the JD order id, unlike the
            // outstorage call, which sends the bare id.
            Assert.Equal("{\"logistics_id\":" + logisticsId + ",\"order_id\":\"" + deal + "\",\"trade_no\":\"R" + deal + "\",\"waybill\":\"" + waybill + "\"}", Param(run, "360buy.order.sop.waybill.update"));
            Assert.Contains("JDSOP重新标记快递号成功|", run.Log);
        }

        [Fact]
        public void RemarkOrderTakesJDsAlreadyShippedAnswerAsDone()
        {
            string deal = NewID("9", 10);
            string txnt = NewOrder(deal, "Y", "SF0002", "SLEND", "SFE");
            // JD answers with error 10400, whose description says the order has already left the
            // warehouse.
            Jd("360buy.order.sop.waybill.update", "{\"error_response\":{\"code\":\"10400\",\"zh_desc\":\"订单已经出库\"}}");

            JobRun run = Run("JDSOP", "Order", "RemarkOrder", txnt);

            Ok(run);
            // SFE read from SLEND alone still maps to 467. The error answer is counted as a
            // success: the success line is logged and no mail goes out.
            Assert.Equal("{\"logistics_id\":467,\"order_id\":\"" + deal + "\",\"trade_no\":\"R" + deal + "\",\"waybill\":\"SF0002\"}", Param(run, "360buy.order.sop.waybill.update"));
            Assert.Contains("JDSOP重新标记快递号成功|", run.Log);
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void JDStoreOrderPostsTheWarehouseOrderJDShipped()
        {
            string deal = NewID("9", 10), skun = NewStyle(1) + "0101";
            // The order is in status P, with JDWAR set to JDWH (the same store_order the JD answer
            // reports) and HBACK set to Y. Its single line is 2 pieces for 190.
            string txnt = NewOrder(deal, "P", "", "JDWAR", "JDWH", "HBACK", "Y");
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@t, @k, 2, 190)", "@t", txnt, "@k", skun);
            Jd("360buy.order.print.data.get", PrintData);
            // The JD answer is FINISHED_L and carries its own waybill W88 and logistics_id 467.
            Jd("360buy.order.get", JdOrder(deal, skun, "FINISHED_L", ",\"store_order\":\"JDWH\",\"waybill\":\"W88\",\"logistics_id\":\"467\""));
            // POSORDERS answers with a _Pos of 0. The four other POS operations answer with an
            // empty result.
            Pos("POSORDERS", "<POSORDERSResult xmlns:a=\"http://schemas.datacontract.org/2004/07/ECommon\"><a:_Pos>0</a:_Pos></POSORDERSResult>");
            foreach (string op in new[] { "InsertEsordiByKEY", "MarkRePrintInvNum", "MarkShippingInvNum", "CN_insert_esordl" })
                Pos(op);

            JobRun run = Run("JDSOP", "Order", "JDStoreOrder");
            // Posted, as the POS service marks it.
            Exec("update esordh set ohstat = 'Y' where ohtxnt = @t", "@t", txnt);

            Ok(run);
            // The POS message lists the SKU once per piece: a quantity of 2 gives skun,skun after
            // the ERP order number and a bar.
            Assert.Contains("<msg>" + txnt + "|" + skun + "," + skun + "</msg>", (string)run.CallsTo("POSORDERS")[0]["body"]);
            // Logistics id 467 from JD is written back into the ERP as carrier SFE, and W88 is
            // marked as the order's waybill.
            Assert.Contains("<value>SFE</value>", (string)run.CallsTo("InsertEsordiByKEY")[0]["body"]);
            Assert.Contains("<sSinv>W88</sSinv>", (string)run.CallsTo("MarkRePrintInvNum")[0]["body"]);
            Assert.Contains("订单出货完成:" + txnt + "|", run.Log);
        }

        [Fact]
        public void JDStoreReturnOrderRejectsTheOrderAndClosesTheRejection()
        {
            // The rejection is queued in jd_storereturn under a fresh EL code, and the refund
            // service answers true.
            string txnt = NewOrder(NewID("9", 10), "Y", ""), el = NewCode("EL");
            Exec("insert into jd_storereturn (eltxnt, txnt) values (@e, @t)", "@e", el, "@t", txnt);
            Answer("127.0.0.1", "/UnionMallSync/RefundSite/Service.svc", "RejectOrder", Soap("<RejectOrderResponse xmlns=\"http://tempuri.org/\"><RejectOrderResult xmlns:a=\"http://schemas.datacontract.org/2004/07/\"><a:errmsg/><a:result>true</a:result></RejectOrderResult></RejectOrderResponse>"));

            JobRun run = Run("JDSOP", "Order", "JDStoreReturnOrder");

            Ok(run);
            Assert.Contains("<orderid>" + txnt + "</orderid>", (string)run.CallsTo("RejectOrder")[0]["body"]);
            // After the true result, the queued row is closed with Y.
            Assert.Equal("Y", Scalar("select closed from jd_storereturn where eltxnt = @e", "@e", el));
        }

        [Fact]
        public void RefundFollowsTheExchangesOfTheReturnList()
        {
            string deal = NewID("9", 10);
            // return_item_list is itself a JSON string inside the answer, so its quotes are
            // escaped once more. The job has to parse it a second time to reach order_id and
            // attachment_code A1.
            Jd("jingdong.vc.return.order.list.page.get", "{\"jingdong_vc_return_order_list_page_get_response\":{\"roResultDto\":{\"totalCount\":1,\"result\":[{\"return_item_list\":\"[{\\\"order_id\\\":\\\"" + deal + "\\\",\\\"attachment_code\\\":\\\"A1\\\"}]\"}]}}}");

            JobRun run = Run("JDSOP", "Order", "Refund");

            Ok(run);
            Assert.Equal(1L, Scalar("select count(*) from es_jdexchangefollow where orderid = @d and code = 'A1'", "@d", deal));
        }

        [Fact]
        public void JDOrderHoldHoldsTheOrdersJDLockedOrDeleted()
        {
            string deal = NewID("9", 10);
            string txnt = NewOrder(deal, "V", "");
            // The print data for the status-V order comes back empty. The job then writes both
            // HLOCK and HBACK on that order.
            Jd("360buy.order.print.data.get", "{\"order_printdata_response\":{\"order_printdata\":\"\"}}");

            JobRun run = Run("JDSOP", "Order", "JDOrderHold");

            Ok(run);
            Assert.NotNull(Prop(txnt, "HLOCK"));
            Assert.NotNull(Prop(txnt, "HBACK"));
        }

        [Fact]
        public void JobsThatOnlyAskJDSendTheirRequest()
        {
            // Three jobs are checked in one test, and each passes if it sends its one request. The
            // later answers are empty JSON objects.
            Jd("360buy.order.get", JdOrder("7001", "X", "WAIT_SELLER_STOCK_OUT"));
            JobRun run = Run("JDSOP", "Order", "GetOrderDetail", "7001");
            Ok(run);
            Assert.Contains("\"order_id\":\"7001\"", Param(run, "360buy.order.get"));
            Jd("360buy.delivery.logistics.get", "{}");
            Assert.Single(Run("JDSOP", "Order", "JDGENExpress").CallsTo("360buy.delivery.logistics.get"));
            Jd("360buy.after.search", "{}");
            Assert.Single(Run("JDSOP", "Order", "getreturnlist").CallsTo("360buy.after.search"));
        }

        [Fact]
        public void DownloadEndTimeKeepsTheEndTimeOfTheFinishedOrders()
        {
            string deal = NewID("9", 10);
            string txnt = NewOrder(deal, "Y", "");
            Jd("360buy.order.search", JdSearch(deal));

            JobRun run = Run("JDSOP", "Order", "DownloadEndTime");

            Ok(run);
            // JDEND keeps the end time that JdSearch gives every order. The pattern allows one or
            // more spaces between the date and the time.
            Assert.Matches("^2014-02-10 +10:00:00$", Prop(txnt, "JDEND"));
            // The search is bounded by a fixed start date and asks only for finished orders.
            Assert.Contains("\"start_date\":\"2014-02-01 00:00:00\"", Param(run, "360buy.order.search"));
            Assert.Contains("\"order_state\":\"FINISHED_L\"", Param(run, "360buy.order.search"));
        }

        [Fact]
        public void DownloadParentOrderIDKeepsTheParentOfTheOrder()
        {
            string deal = NewID("9", 10), txnt = NewOrder(deal, "Y", "");
            // The job picks the order through the JD id queued in tmp_order. The answer adds a
            // second parent_order_id after the empty one, and the test expects that later value in
            // PARID.
            Exec("insert into tmp_order (oivalu) values (@v)", "@v", deal);
            Jd("360buy.order.get", JdOrder(deal, "X", "FINISHED_L", ",\"parent_order_id\":\"4930000001\""));

            JobRun run = Run("JDSOP", "Order", "DownloadParentOrderID");

            Ok(run);
            Assert.Equal("4930000001", Prop(txnt, "PARID"));
        }

        [Fact]
        public void OareaInsertLooksUpTheOrdersWithoutAnAddress()
        {
            string deal = NewID("9", 10);
            NewOrder(deal, "V", "");
            // The order-search service answers with success false. The test checks only that the
            // job asked about the order saved in status V.
            Answer("127.0.0.1", "/UnionMallSync/JDOrderSearch/OrderSearchServiceImplService", "_",
                Soap("<ns2:searchOrderInfoByOrderIdResponse xmlns:ns2=\"http://service.jd.example/\"><return><apiResult><success>false</success></apiResult></return></ns2:searchOrderInfoByOrderIdResponse>"));

            JobRun run = Run("JDSOP", "Order", "oareaInsert");

            Ok(run);
            Assert.Contains(run.CallsTo("_"), c => ((string)c["body"]).Contains(">" + deal + "</orderId>"));
        }

        [Fact]
        public void DoPostOrdersPostsTheNewOrdersAsSalesWhoseHeaderIsTheSumOfTheirLines()
        {
            string skun = NewStyle(1) + "0101", txnt = NewOrder(NewID("9", 10), "Y", "");
            // The order has one line of 2 pieces for 190. It is queued in tmp_jdorder7 with nwordn
            // pointing at it, and DoPostOrders reads that queue.
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@t, @k, 2, 190)", "@t", txnt, "@k", skun);
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, nwordn) values (@o, 'x', @t)", "@o", NewCode("GIOCN", 9), "@t", txnt);

            JobRun run = Run("JDSOP", "Order", "DoPostOrders");

            Ok(run);
            // posorder: the header is the line total of 2 (the unit price 95 times 2), as its detail row.
            Assert.Equal(190m, Sale(txnt, "888"));
            // The header and the sum of the detail subtotals both come to 190 at register 888,
            // dated yesterday.
            Assert.Equal(190m, DBClient.GetScalar("select sum(tdsubt) from crctrd where tdshop = 'CID08' and tdcrid = '888' and tdinvo = @i and tdtdat = @d", new[] {
                new SqlParameter("@i", int.Parse(Prop(txnt, "INVOC"))), new SqlParameter("@d", DateTime.Today.AddDays(-1)) }, Tools.tiger0));
        }

        [Fact]
        public void PosorderMakesTheDailyRecordOfTheDayOfItsSale()
        {
            string skun = NewStyle(1) + "0101", txnt = NewOrder(NewID("9", 10), "Y", "");
            // posorder is given the ERP order number directly, with no tmp_jdorder7 row.
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@t, @k, 2, 190)", "@t", txnt, "@k", skun);

            JobRun run = Run("JDSOP", "Order", "posorder", txnt);

            Ok(run);
            // The sale is dated yesterday, and so is the register's daily record of the SKU.
            Assert.Equal(190m, DBClient.GetScalar("select cramnt from crctdr where crshop = 'CID08' and crcrid = '888' and crskun = @k and crtdat = @d", new[] {
                new SqlParameter("@k", skun), new SqlParameter("@d", DateTime.Today.AddDays(-1)) }, Tools.tiger0));
        }

        [Fact]
        public void DownloaddiffneworderSavesTheChangedOrderAgain()
        {
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101", old = NewCode("GIOCN", 9);
            // The queued row names the JD order and an earlier order number. The job saves a new
            // order, writes its number into nwordn and links back to the old order through OLDOD.
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, rtordr) values (@o, @d, 'R1')", "@o", old, "@d", deal);
            Jd("360buy.order.print.data.get", PrintData);
            Jd("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT"));

            JobRun run = Run("JDSOP", "Order", "downloaddiffneworder", deal);

            Ok(run);
            string txnt = (string)Scalar("select nwordn from tmp_jdorder7 where oitxnt = @o", "@o", old);
            Assert.Equal(old, Prop(txnt, "OLDOD"));
            // The new order is posted right away: its status is Y and a sale of 190, two pieces at
            // 95, stands at register 888.
            Assert.Equal("Y", Scalar("select ohstat from esordh where ohtxnt = @t", "@t", txnt));
            Assert.Equal(190m, Sale(txnt, "888"));
        }

        [Fact]
        public void GenJDDifforderMainSavesTheDifferenceOrders()
        {
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101", old = NewCode("GIOCN", 9), returnOrder = NewOrder(NewID("9", 10), "Y", "");
            // The return order has one line of 95. The queued row carries a difference of 5 and
            // names the return order in rtordr.
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@t, @k, 1, 95)", "@t", returnOrder, "@k", skun);
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, rtordr, oidiff) values (@o, @d, @r, 5)", "@o", old, "@d", deal, "@r", returnOrder);
            Jd("360buy.order.print.data.get", PrintData);
            Jd("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT"));

            JobRun run = Run("JDSOP", "Order", "genJDDifforderMain");

            Ok(run);
            string txnt = (string)Scalar("select nwordn from tmp_jdorder7 where oitxnt = @o", "@o", old);
            // The new order points to the return order through RETUN. The return is posted at
            // register 999 as a sale of -95, the negative of its one line.
            Assert.Equal(returnOrder, Prop(txnt, "RETUN"));
            Assert.Equal(-95m, Sale(returnOrder, "999"));
        }

        // JD's seller price is not what the lines come to: no new order is saved, so neither job posts a sale.
        [Theory]
        [InlineData("downloaddiffneworder")]
        [InlineData("genJDDifforderMain")]
        public void TheDifferenceJobsPostNoSaleWhenTheOrderIsNotSaved(string method)
        {
            string deal = NewID("9", 10), old = NewCode("GIOCN", 9), returnOrder = NewOrder(NewID("9", 10), "Y", "");
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, rtordr, oidiff) values (@o, @d, @r, 5)", "@o", old, "@d", deal, "@r", returnOrder);
            Jd("360buy.order.print.data.get", PrintData);
            // A seller price of 180 against lines that come to 190 makes the job refuse to save
            // the order.
            Jd("360buy.order.get", JdOrder(deal, NewStyle(5) + "0101", "WAIT_SELLER_STOCK_OUT").Replace("\"order_seller_price\":\"190.00\"", "\"order_seller_price\":\"180.00\""));
            // Counts the esoinv rows with an empty ivtxnt before the run, so the last assert can
            // show that none were added.
            object sales = Scalar("select count(*) from esoinv where ivtxnt = ''");

            // genJDDifforderMain gets an empty argument and works from the queue;
            // downloaddiffneworder gets the JD id.
            JobRun run = Run("JDSOP", "Order", method, method == "genJDDifforderMain" ? "" : deal);
            // The queued row is removed right after the run so it is not left queued for other
            // tests.
            Exec("delete from tmp_jdorder7 where oitxnt = @o", "@o", old);

            // Ok(run) is not asserted here. The evidence is the amount-error log line, no INVOC on
            // the return order and an unchanged esoinv count.
            Assert.Contains(run.Log, l => l.StartsWith("JDSOP下载订单 订单金额出错 订单号:" + deal));
            Assert.Null(Prop(returnOrder, "INVOC"));
            Assert.Equal(sales, Scalar("select count(*) from esoinv where ivtxnt = ''"));
        }

        [Fact]
        public void GetOnSaleSkuListSavesWhatIsOnSaleAtJD()
        {
            string style = NewStyle(4);
            // The listing holds one ware. Its first SKU matches the ERP SKU; the second has
            // outer_id X1, which matches no ERP SKU.
            Jd("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":1,\"ware_infos\":[{\"ware_id\":\"5101\",\"item_num\":\"" + style + "\",\"ware_status\":\"ON_SALE\"}]}}");
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"<p>x</p>\",\"skus\":[{\"sku_id\":\"6101\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"},"
                + "{\"sku_id\":\"6102\",\"outer_id\":\"X1\",\"jd_price\":\"1.00\",\"stock_num\":\"1\"}]}}}");

            JobRun run = Run("JDSOP", "OnSale", "DownLoad");

            Ok(run);
            // Stock 4 is saved with status Y under channel '101', and the price 159.00 goes to
            // um_onsaleprice under site JDSOP. The mall ids are kept with uksite '101' here, while
            // GetOnSaleSkuListOnly keeps them under 'JDSOP'.
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '101' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Equal("159.00", Scalar("select price from um_onsaleprice where site = 'JDSOP' and styleid = @k", "@k", style + "0101"));
            Assert.Equal(new object[] { "6101", "5101" }, Rows("select ukusku, ukusty from unskun where uksite = '101' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            // A SKU JD keeps without the ERP SKU (outer_id) is mailed, not saved.
            Assert.Contains(run.Mails, m => m.StartsWith("京东 SOP 以下商品需要填写外部SKU") && m.Contains("京东SKU:6102"));
            Assert.Equal(0L, Scalar("select count(*) from um_onsaleinvy where skuid = 'X1'"));
        }

        [Fact]
        public void GetOnSaleSkuListGoesOnPastAPosterStyleWithoutPhotoFolder()
        {
            string style = NewStyle(4);
            // The ware is listed ON_SALE as in the plain DownLoad test; only its description
            // differs.
            Jd("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":1,\"ware_infos\":[{\"ware_id\":\"5111\",\"item_num\":\"" + style + "\",\"ware_status\":\"ON_SALE\"}]}}");
            // The description is cut out of the answer before it is read as JSON, so its quotes stay as the shop wrote them.
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"PosterActive<divclass=\"Poster_0\"><imgalt=\"\"src=\"http://img.example/p0.jpg\"/></div>\",\"skus\":[{\"sku_id\":\"6111\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"}]}}}");

            JobRun run = Run("JDSOP", "OnSale", "DownLoad");

            Ok(run);
            // The stock is still saved, so the poster description does not stop the job.
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '101' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void GetOnSaleSkuListOnlySavesTheStockAndMallIds()
        {
            string style = NewStyle(4);
            // The listing carries no ware_status and the ware carries no desc. This job keeps only
            // stock 3 and the ids 6201 and 5201.
            Jd("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":1,\"ware_infos\":[{\"ware_id\":\"5201\",\"item_num\":\"" + style + "\"}]}}");
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"skus\":[{\"sku_id\":\"6201\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"149.00\",\"stock_num\":\"3\"}]}}}");

            JobRun run = Run("JDSOP", "OnSale", "GetOnSaleSkuListOnly");

            Ok(run);
            Assert.Equal(3, Scalar("select quantity from um_onsaleinvy where channel = '101' and skuid = @k", "@k", style + "0101"));
            Assert.Equal(new object[] { "6201", "5201" }, Rows("select ukusku, ukusty from unskun where uksite = 'JDSOP' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }
    }
}
