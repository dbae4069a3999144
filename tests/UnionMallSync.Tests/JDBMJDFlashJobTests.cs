/*
 * Runs the JDBM and JDFLASH order, product and on-sale jobs from start to end. Each test seeds ERP
 * tables through the TestDb helpers and queues canned mall answers with Bm, Flash, Vc or Answer.
 * It then starts one job with Run and checks the JobRun's status and log, the parameters the job
 * sent and the rows it wrote. NewStyle, NewOrder, Kept and VcWare build the rows the jobs read.
 * JdOrder, JdSearch and Vc shape the answer bodies the jobs parse.
 */
using System;
using System.Linq;
using System.Web;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the JD BM shop and the JD flash-sale shop (JDBM and JDFLASH order, product and
    /// on-sale handlers), run from the start against the stand-ins.
    /// </summary>
    public class JDBMJDFlashJobTests
    {
        // JD's open platform as JDBMSetting.Url names it.
        private static void Bm(string method, params string[] bodies)
        {
            // Answers are keyed by host, the /routerjson path and the method name, so one host
            // serves every JDBM method. Several bodies are given where a job calls the same method
            // more than once, as ware.get below.
            Answer("gw.api.360buy.com", "/routerjson", method, bodies);
        }

        // JD's open platform as JDFLASHSetting.Url names it.
        private static void Flash(string method, params string[] bodies)
        {
            // Differs from Bm only in the host, so JDFLASH answers are queued apart from JDBM
            // ones.
            Answer("api.jd.com", "/routerjson", method, bodies);
        }

        // A style (11 characters) with one SKU per stock given: colour 01, sizes 01, 02, ...
        private static string NewStyle(params int[] onhands)
        {
            // The style costs 199 and sells at 159. With NewStyle(5) there is one SKU, style +
            // "0101", with 5 on hand.
            string style = NewCode("J");
            Sql("insert into um_style (style, oriprice, price) values (@p0, 199, 159)", style);
            // SKU i is built as style + "010" + (i + 1), with size id "0" + (i + 1). That is why
            // the tests append "0101" to reach the first SKU, whose stock is onhands[0].
            for (int i = 0; i < onhands.Length; i++)
                Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@p0 || '010' || @p1, @p0, '01', '黑色', '0' || @p1, 'S' || @p1, @p2)", style, (i + 1).ToString(), onhands[i]);
            return style;
        }

        // An ERP order of the shop (CFROM JINGDONG, SFROM site) for the JD order crefe, with more properties.
        private static string NewOrder(string site, string crefe, string stat, string tinv, params string[] props)
        {
            string txnt = NewCode("GIOCN", 9);
            // ohtinv holds what the Completed jobs send as the waybill, SF1234567 in the test
            // below.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv, ohcdat) values (@t, @s, @i, now())", "@t", txnt, "@s", stat, "@i", tinv);
            // The shop's key properties come first. Any extra pairs, such as SLEND with its
            // carrier code, follow them.
            props = new[] { "CREFE", crefe, "CFROM", "JINGDONG", "SFROM", site }.Concat(props).ToArray();
            // Pairs are read two at a time: props[i] is the property name and props[i + 1] its
            // value.
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, @p, @v)", "@t", txnt, "@p", props[i], "@v", props[i + 1]);
            return txnt;
        }

        private static string Prop(string txnt, string prop)
        {
            // Reads back one property of an order, as the tests do for SFROM and JDEND.
            return (string)Scalar("select oivalu from esordi where oitxnt = @t and oiprop = @p", "@t", txnt, "@p", prop);
        }

        // JD's answer to 360buy.order.get: the order in its state, one SKU at 100 (two of them, 10 off by coupon).
        private static string JdOrder(string deal, string skun, string state)
        {
            // Worked numbers: item_total 2 at jd_price 100 gives 200, and the 10 coupon leaves 190
            // paid. The Download test therefore expects each unit priced at 95 (190 / 2).
            // outer_sku_id carries the ERP SKU that the job saves as odskun.
            return "{\"order_get_response\":{\"code\":\"0\",\"order\":{\"orderInfo\":{\"order_id\":\"" + deal + "\",\"vender_id\":\"1\",\"pay_type\":\"4-在线支付\","
                + "\"order_total_price\":\"200.00\",\"order_payment\":\"190.00\",\"order_seller_price\":\"190.00\",\"freight_price\":\"0.00\",\"seller_discount\":\"10.00\","
                + "\"delivery_type\":\"任意时间\",\"order_state\":\"" + state + "\",\"order_state_remark\":\"\",\"invoice_info\":\"不需要开具发票\",\"order_remark\":\"\","
                + "\"order_start_time\":\"2026-12-01 10:00:00\",\"order_end_time\":\"\",\"payment_confirm_time\":\"2026-12-01 10:05:00\",\"pin\":\"buyer1\","
                + "\"consignee_info\":{\"fullname\":\"张三\",\"telephone\":\"\",\"mobile\":\"13800000000\",\"full_address\":\"上海黄浦区某路1号\",\"province\":\"上海\",\"city\":\"黄浦区\",\"county\":\"\"},"
                + "\"item_info_list\":[{\"sku_id\":\"6001\",\"ware_id\":\"5001\",\"jd_price\":\"100.00\",\"sku_name\":\"衬衫\",\"product_no\":\"\",\"gift_point\":\"0\",\"outer_sku_id\":\"" + skun + "\",\"item_total\":\"2\"}],"
                + "\"coupon_detail_list\":[{\"order_id\":\"" + deal + "\",\"sku_id\":\"6001\",\"coupon_type\":\"20-套装优惠\",\"coupon_price\":\"10.00\"}]}}}}";
        }

        // JD's answer to 360buy.order.search: the orders of the ids given.
        private static string JdSearch(params string[] deals)
        {
            // order_total equals the number of ids, so one page of the search holds every order
            // given.
            return "{\"order_search_response\":{\"code\":\"0\",\"order_search\":{\"order_total\":" + deals.Length + ",\"order_info_list\":["
                + string.Join(",", deals.Select(d => "{\"order_id\":\"" + d + "\",\"order_end_time\":\"2014-02-10 10:00:00\"}")) + "]}}}";
        }

        /// <summary>
        /// Answer to the print-data call that Download makes; cky2_name is the only field it
        /// carries.
        /// </summary>
        private const string PrintData = "{\"order_printdata_response\":{\"order_printdata\":{\"cky2_name\":\"LBP-上海\"}}}";

        [Fact]
        public void JDBMDownloadSavesTheOrdersWaitingToShipAsErpOrders()
        {
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            Bm("360buy.order.search", JdSearch(deal));
            Bm("360buy.order.print.data.get", PrintData);
            Bm("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT"));

            JobRun run = Run("JDBM", "Order", "Download");

            Ok(run);
            // The saved order is found through its CREFE property, which holds the mall's order
            // id.
            string txnt = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal);
            Assert.Equal("JDBM", Prop(txnt, "SFROM"));
            // One line: the SKU, quantity 2, and unit price 95 from (200 - 10) / 2.
            Assert.Equal(new object[] { skun, 2, 95m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @t", "@t", txnt).Rows[0].ItemArray);
            // Download searches only for orders waiting to ship, so the search must carry
            // WAIT_SELLER_STOCK_OUT.
            Assert.Contains("\"order_state\":\"WAIT_SELLER_STOCK_OUT\"", Param(run, "360buy.order.search"));
        }

        [Fact]
        public void JDBMDownloadLeavesAnOrderAlreadySavedAlone()
        {
            string deal = NewID("9", 10);
            // An ERP order with this CREFE already exists, so Download must neither fetch nor save
            // it again.
            NewOrder("JDBM", deal, "V", "");
            Bm("360buy.order.search", JdSearch(deal));

            JobRun run = Run("JDBM", "Order", "Download");

            Ok(run);
            // Still one CREFE row, and no order.get call, since the order is skipped before its
            // details are asked for.
            Assert.Equal(1L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
            Assert.Empty(run.CallsTo("360buy.order.get"));
        }

        [Fact]
        public void JDBMCompletedShipsTheOrderWithItsWaybill()
        {
            string deal = NewID("9", 10);
            // Status Y with waybill SF1234567 and carrier SFE. The test expects SFE to appear as
            // logistics_id 467 in the ship request.
            string txnt = NewOrder("JDBM", deal, "Y", "SF1234567", "SLEND", "SFE");
            // order.get is asked before shipping. WAIT_SELLER_STOCK_OUT lets the job go on, while
            // a finished state stops it, as the JDFLASH test further down shows.
            Bm("360buy.order.get", JdOrder(deal, "X", "WAIT_SELLER_STOCK_OUT"));
            Bm("360buy.order.sop.outstorage", "{\"order_sop_outstorage_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBM", "Order", "Completed", txnt);

            Ok(run);
            // Exact JSON, keys in alphabetical order. order_id and trade_no are both the mall
            // order id, and waybill comes from ohtinv.
            Assert.Equal("{\"logistics_id\":467,\"order_id\":\"" + deal + "\",\"trade_no\":\"" + deal + "\",\"waybill\":\"SF1234567\"}", Param(run, "360buy.order.sop.outstorage"));
            // The log line starts with the site, the object, the method and the argument.
            Assert.Contains(run.Log, l => l.StartsWith("JDBMOrder Completed(" + txnt + ")执行成功"));
        }

        [Fact]
        public void JDBMReCompletedShipsTheSavedOrdersStillWaitingAtJD()
        {
            string deal = NewID("9", 10);
            // Only the saved order holds the waybill. ReCompleted finds the order through the
            // search, checks it with order.get and then ships it.
            NewOrder("JDBM", deal, "Y", "SF7654321", "SLEND", "SFE");
            Bm("360buy.order.search", JdSearch(deal));
            Bm("360buy.order.get", JdOrder(deal, "X", "WAIT_SELLER_STOCK_OUT"));
            Bm("360buy.order.sop.outstorage", "{\"order_sop_outstorage_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBM", "Order", "ReCompleted", "x");

            Ok(run);
            Assert.Contains("\"waybill\":\"SF7654321\"", Param(run, "360buy.order.sop.outstorage"));
        }

        [Fact]
        public void JDBMDownloadEndTimeKeepsTheEndTimeOfTheFinishedOrders()
        {
            string deal = NewID("9", 10);
            // An order of this shop with no waybill; DownloadEndTime only has to find it by its
            // CREFE.
            string txnt = NewOrder("JDBM", deal, "Y", "");
            Bm("360buy.order.search", JdSearch(deal));

            JobRun run = Run("JDBM", "Order", "DownloadEndTime");

            Ok(run);
            // order_end_time from the search answer is kept as the order's JDEND property.
            Assert.Equal("2014-02-10 10:00:00", Prop(txnt, "JDEND"));
            // The JDBM end-time search asks for orders in the FINISHED_L state.
            Assert.Contains("\"order_state\":\"FINISHED_L\"", Param(run, "360buy.order.search"));
        }

        [Fact]
        public void JDBMRefundFollowsTheExchangesOfTheReturnList()
        {
            string deal = NewID("9", 10);
            // One return whose item list names the order and the attachment code A1.
            Bm("360buy.after.search", "{\"after_search_response\":{\"after\":{\"total_num\":\"1\",\"return_infos\":[{\"return_item_list\":[{\"order_id\":\"" + deal + "\",\"attachment_code\":\"A1\"}]}]}}}");

            JobRun run = Run("JDBM", "Order", "Refund");

            Ok(run);
            // One follow row per returned item, keyed by order id and attachment code.
            Assert.Equal(1L, Scalar("select count(*) from es_jdexchangefollow where orderid = @d and code = 'A1'", "@d", deal));
        }

        [Fact]
        public void JDBMJobsThatOnlyAskJDSendTheirRequest()
        {
            Bm("360buy.delivery.logistics.get", "{}");
            // JDGENExpress sends exactly one logistics.get and ignores the empty answer.
            Assert.Single(Run("JDBM", "Order", "JDGENExpress").CallsTo("360buy.delivery.logistics.get"));
            JobRun run = Run("JDBM", "Order", "VerifyOrder", "x");
            Ok(run);
            // VerifyOrder succeeds without calling the mall at all.
            Assert.Empty(run.Calls);
        }

        // The SKU kept on the site under the mall's SKU id (and ware id).
        private static void Kept(string site, string skun, string mallSku, string ware = "")
        {
            // ukgsty is the first 11 characters of the SKU, that is its style. ukusku holds the
            // mall SKU id, and ukusty the ware id, empty unless given.
            Sql("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values (@p0, @p1, substr(@p1, 1, 11), @p2, @p3)", site, skun, mallSku, ware);
        }

        [Fact]
        public void JDBMSaveJDIDByStyleKeepsTheMallSkuAndWareIds()
        {
            string style = NewStyle(3);
            // The mall SKU id starts empty, so saveJDIDByStyle has to fill it in.
            Kept("JDBM", style + "0101", "");
            Bm("360buy.sku.custom.get", "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":{\"sku_id\":\"9001\",\"ware_id\":\"8001\"}}}");

            JobRun run = Run("JDBM", "Product", "saveJDIDByStyle", style);

            Ok(run);
            // Each SKU is looked up by its ERP SKU, sent as outer_id.
            Assert.Contains("\"outer_id\":\"" + style + "0101\"", Param(run, "360buy.sku.custom.get"));
            // Both mall ids are saved, and ukunum is set to "0".
            Assert.Equal(new object[] { "9001", "8001", "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = 'JDBM' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void JDBMDownloadSkuKeepsTheMallSkuIdsOfTheQueuedStyles()
        {
            string style = NewStyle(3);
            Kept("JDBM", style + "0101", "");
            // DownloadSku only works on styles queued in um_styleupload for this site.
            Sql("insert into um_styleupload (site, style) values ('JDBM', @p0)", style);
            Bm("360buy.sku.custom.get", "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":{\"sku_id\":\"9002\",\"ware_id\":\"8002\"}}}");

            JobRun run = Run("JDBM", "Product", "DownloadSku");

            Ok(run);
            Assert.Equal("9002", Scalar("select ukusku from unskun where uksite = 'JDBM' and ukgsku = @k", "@k", style + "0101"));
        }

        [Fact]
        public void JDBMUpdateOnhandSendsTheStockLessTheBuffer()
        {
            string style = NewStyle(7);
            Kept("JDBM", style + "0101", "7001");
            Bm("360buy.sku.stock.update", "{\"ware_sku_stock_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBM", "Product", "UpdateOnhand", style);

            Ok(run);
            // Seven on hand less a buffer of two gives quantity 5, sent as a string together with
            // the mall sku_id.
            Assert.Equal("{\"outer_id\":\"" + style + "0101\",\"quantity\":\"5\",\"sku_id\":\"7001\"}", Param(run, "360buy.sku.stock.update"));
            // The quantity sent is also kept in um_iteminvy for the site.
            Assert.Equal(5, Scalar("select qty from um_iteminvy where site = 'JDBM' and skun = @k", "@k", style + "0101"));
            // The update is logged as Y under channel 45 for JDBM.
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 45 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void JDBMUpdateOnhandOfASkuJDRefusesLogsTheRefusal()
        {
            string skun = NewStyle(4) + "0101";
            Kept("JDBM", skun, "7002");
            // The mall refuses the SKU with an error_response instead of the update answer.
            Bm("360buy.sku.stock.update", "{\"error_response\":{\"code\":\"10100\",\"zh_desc\":\"该sku不属于这个商家\"}}");

            JobRun run = Run("JDBM", "Product", "UpdateOnhand", skun);

            // Four on hand less the buffer of two gives 2.
            Assert.Contains("\"quantity\":\"2\"", Param(run, "360buy.sku.stock.update"));
            // The refusal is logged as F under the same channel.
            Assert.Equal("F", Scalar("select status from um_invylog where channel = 45 and skun = @k", "@k", skun));
            // No mail goes out for this refusal.
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void JDBMUpdateDescSendsTheMallHtmlToEachWare()
        {
            string style = NewStyle(1);
            Kept("JDBM", style + "0101", "4001", "3001");
            // The HTML service answers over SOAP with the HTML escaped inside the XML result.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>&lt;p class=\"a\"&gt;#1&lt;/p&gt;</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));
            Bm("360buy.ware.update", "{\"ware_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBM", "Product", "UpdateDesc", style);

            Ok(run);
            // The HTML request names the site as JINGDONG in its body.
            Assert.Contains("<site>JINGDONG</site>", (string)run.CallsTo("Get360BuyAllHtml")[0]["body"]);
            // The ware id goes in unquoted. Double quotes in the HTML become single quotes and the
            // # is dropped, so <p class="a">#1</p> arrives as <p class='a'>1</p>.
            Assert.Equal("{\"ware_id\": 3001,\"notes\":\"<p class='a'>1</p>\"}", Param(run, "360buy.ware.update"));
        }

        [Fact]
        public void JDBMProductJobsTheShopDoesNotSupportFailTheirRow()
        {
            // Shop-wide jobs the shop doesn't support end with status F.
            foreach (string method in new[] { "FreeShipping", "Shipping", "UpdatePrice", "UpdateImageByProp" })
                Assert.Equal("F", Run("JDBM", "Product", method).Status);
            // Jobs that take a style end with status F too, even when given a fresh one.
            foreach (string method in new[] { "UpdateCategory", "UpdateProperties", "UpdateImage", "UploadProduct" })
                Assert.Equal("F", Run("JDBM", "Product", method, NewCode("J")).Status);
        }
            /// <summary>
            /// OnSale DownLoad reads the promotions, their SKUs with promotion prices, the ware
            /// listing and then each ware's SKUs; the answers below are queued for each of those
            /// calls.
            /// </summary>
            [Fact]
        public void JDBMOnSaleDownLoadSavesWhatIsOnSaleAtThePromotionPrice()
        {
            string style = NewStyle(4);
            Bm("jingdong.seller.promotion.list", "{\"jingdong_seller_promotion_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promotion_v_o_s\":[{\"promo_id\":\"77\"}]}}");
            Bm("jingdong.seller.promotion.sku.list", "{\"jingdong_seller_promotion_sku_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promo_sku_v_o_s\":[{\"sku_id\":\"6101\",\"promo_price\":\"139.00\"}]}}");
            Bm("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":1,\"ware_infos\":[{\"ware_id\":\"5101\",\"item_num\":\"" + style + "\"}]}}");
            // The second SKU's outer_id X1 is no ERP SKU, so this SKU can't be saved.
            Bm("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"<p>x</p>\",\"skus\":[{\"sku_id\":\"6101\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"},"
                + "{\"sku_id\":\"6102\",\"outer_id\":\"X1\",\"jd_price\":\"1.00\",\"stock_num\":\"1\"}]}}}");

            JobRun run = Run("JDBM", "OnSale", "DownLoad");

            Ok(run);
            // The promotion id from the list is passed on to the SKU list request.
            Assert.Contains("\"promo_id\":\"77\"", Param(run, "jingdong.seller.promotion.sku.list"));
            // stock_num 4 becomes the on-sale quantity, with status Y.
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '45' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            // The price saved is promo_price 139.00, not jd_price 159.00.
            Assert.Equal("139.00", Scalar("select price from um_onsaleprice where site = 'JDBM' and styleid = @k", "@k", style + "0101"));
            // The mall SKU and ware ids are kept for the ERP SKU.
            Assert.Equal(new object[] { "6101", "5101" }, Rows("select ukusku, ukusty from unskun where uksite = 'JDBM' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            // A SKU JD keeps without the ERP SKU (outer_id) is mailed, not saved.
            Assert.Contains(run.Mails, m => m.StartsWith("JDBM 以下商品需要填写外部SKU") && m.Contains("京东SKU:6102"));
        }

        [Fact]
        public void JDBMOnSaleDownLoadGoesOnPastAPosterStyleWithoutPhotoFolderAndAnEmptyDescription()
        {
            // One style whose description holds an unescaped poster block, and one with an empty
            // description.
            string poster = NewStyle(3), plain = NewStyle(4);
            Bm("jingdong.seller.promotion.list", "{\"jingdong_seller_promotion_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promotion_v_o_s\":[{\"promo_id\":\"77\"}]}}");
            Bm("jingdong.seller.promotion.sku.list", "{\"jingdong_seller_promotion_sku_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promo_sku_v_o_s\":[{\"sku_id\":\"6101\",\"promo_price\":\"139.00\"}]}}");
            Bm("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":2,\"ware_infos\":[{\"ware_id\":\"5111\",\"item_num\":\"" + poster + "\"},{\"ware_id\":\"5112\",\"item_num\":\"" + plain + "\"}]}}");
            // The description is cut out of the answer before it is read as JSON, so its quotes stay as the shop wrote them.
            Bm("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"PosterActive<divclass=\"Poster_0\"><imgalt=\"\"src=\"http://img.example/p0.jpg\"/></div>\",\"skus\":[{\"sku_id\":\"6111\",\"outer_id\":\"" + poster + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"3\"}]}}}",
                "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"\",\"skus\":[{\"sku_id\":\"6112\",\"outer_id\":\"" + plain + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"}]}}}");
            // Styles that earlier runs tagged as on sale are asked for SKU by SKU; a failed query keeps them as they are.
            Bm("360buy.ware.sku.get", "{\"ware_sku_get_response\":{\"code\":\"1\"}}");

            JobRun run = Run("JDBM", "OnSale", "DownLoad");

            Ok(run);
            // Both styles are saved with their stock_num (3 and 4) despite the odd descriptions.
            Assert.Equal(new object[] { 3, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '45' and skuid = @k", "@k", poster + "0101").Rows[0].ItemArray);
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '45' and skuid = @k", "@k", plain + "0101").Rows[0].ItemArray);
            // The styles stay tagged as on sale; later runs of the shop would ask JD for them.
            Exec("delete from um_tagsale where skuid like @p or skuid like @q", "@p", poster + "%", "@q", plain + "%");
        }
            /// <summary>
            /// For JDFLASH, carrier YTO is expected to appear as logistics_id 463 in the ship
            /// request.
            /// </summary>
            [Fact]
        public void JDFlashCompletedShipsTheOrderWithItsWaybill()
        {
            string deal = NewID("9", 10);
            string txnt = NewOrder("JDFLASH", deal, "Y", "YT1234567", "SLEND", "YTO");
            Flash("360buy.order.get", JdOrder(deal, "X", "WAIT_SELLER_STOCK_OUT"));
            Flash("360buy.order.sop.outstorage", "{\"order_sop_outstorage_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDFLASH", "Order", "Completed", txnt);

            Ok(run);
            Assert.Equal("{\"logistics_id\":463,\"order_id\":\"" + deal + "\",\"trade_no\":\"" + deal + "\",\"waybill\":\"YT1234567\"}", Param(run, "360buy.order.sop.outstorage"));
            Assert.Contains(run.Log, l => l.StartsWith("JDFLASHOrder Completed(" + txnt + ")执行成功"));
        }

        [Fact]
        public void JDFlashCompletedLeavesAnOrderJDShippedAlready()
        {
            string deal = NewID("9", 10);
            string txnt = NewOrder("JDFLASH", deal, "Y", "YT1", "SLEND", "YTO");
            // FINISHED_L means the order has already left the warehouse at the mall.
            Flash("360buy.order.get", JdOrder(deal, "X", "FINISHED_L"));

            JobRun run = Run("JDFLASH", "Order", "Completed", txnt);

            Ok(run);
            // The job logs this exact entry, ending in "|", and skips the ship call.
            Assert.Contains("JDFLASH发货状态:" + txnt + "已经出库|", run.Log);
            Assert.Empty(run.CallsTo("360buy.order.sop.outstorage"));
        }

        [Fact]
        public void JDFlashReCompletedShipsTheSavedOrdersStillWaitingAtJD()
        {
            string deal = NewID("9", 10);
            // As in the JDBM test, only the saved order holds the waybill, and the search and
            // order.get decide whether it ships.
            NewOrder("JDFLASH", deal, "Y", "SF7654321", "SLEND", "SFE");
            Flash("360buy.order.search", JdSearch(deal));
            Flash("360buy.order.get", JdOrder(deal, "X", "WAIT_SELLER_STOCK_OUT"));
            Flash("360buy.order.sop.outstorage", "{\"order_sop_outstorage_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDFLASH", "Order", "ReCompleted", "x");

            Ok(run);
            Assert.Contains("\"waybill\":\"SF7654321\"", Param(run, "360buy.order.sop.outstorage"));
        }

        [Fact]
        public void JDFlashDownloadEndTimeKeepsTheEndTimeOfTheFinishedOrders()
        {
            string deal = NewID("9", 10);
            // An order with no waybill that the end-time search finds.
            string txnt = NewOrder("JDFLASH", deal, "Y", "");
            Flash("360buy.order.search", JdSearch(deal));

            JobRun run = Run("JDFLASH", "Order", "DownloadEndTime");

            Ok(run);
            Assert.Equal("2014-02-10 10:00:00", Prop(txnt, "JDEND"));
            // The JDFLASH search is bounded by a fixed start_date rather than by an order state.
            Assert.Contains("\"start_date\":\"2014-02-01 00:00:00\"", Param(run, "360buy.order.search"));
        }

        [Fact]
        public void JDFlashRefundFollowsTheExchangesOfTheReturnList()
        {
            string deal = NewID("9", 10);
            // The same return-list shape as the JDBM test, with attachment code A2.
            Flash("360buy.after.search", "{\"after_search_response\":{\"after\":{\"total_num\":\"1\",\"return_infos\":[{\"return_item_list\":[{\"order_id\":\"" + deal + "\",\"attachment_code\":\"A2\"}]}]}}}");

            JobRun run = Run("JDFLASH", "Order", "Refund");

            Ok(run);
            Assert.Equal(1L, Scalar("select count(*) from es_jdexchangefollow where orderid = @d and code = 'A2'", "@d", deal));
        }

        [Fact]
        public void JDFlashJobsThatOnlyAskJDSendTheirRequest()
        {
            Flash("360buy.delivery.logistics.get", "{}");
            // JDGENExpress sends one logistics.get here too.
            Assert.Single(Run("JDFLASH", "Order", "JDGENExpress").CallsTo("360buy.delivery.logistics.get"));
            Flash("jingdong.vc.searchbrandperformanceinfo", "{}");
            // JDFLASH Download asks only for brand performance, with fixed search type, day code
            // and paging.
            JobRun run = Run("JDFLASH", "Order", "Download");
            Ok(run);
            Assert.Equal("{\"searchType\":\"2\",\"daysCode\":\"1\",\"pageIndex\":\"1\",\"pageSize\":\"10\"}", Param(run, "jingdong.vc.searchbrandperformanceinfo"));
        }

        // A vendor-centre ware of an ERP SKU.
        private static void VcWare(string waid, string skun)
        {
            // skuid, waid and wareid all take the given id, and sku holds the ERP SKU. A ware_id
            // in an answer can therefore be traced back to an ERP SKU.
            Exec("insert into jdvc_ware (skuid, sku, waid, wareid) values (@w, @k, @w, @w)", "@w", waid, "@k", skun);
        }

        [Fact]
        public void JDFlashGetPurchaseOrderActionSavesThePurchaseOrdersAndTheirLines()
        {
            string po = NewID("PO"), waid = NewID("W"), skun = NewStyle(1) + "0101";
            VcWare(waid, skun);
            // created_date is given in Unix milliseconds.
            Flash("jingdong.vc.getpurchaseorderlist", "{\"jingdong_vc_getpurchaseorderlist_responce\":{\"code\":\"0\",\"jos_order_result_dto\":{\"record_count\":\"1\",\"purchase_order_list\":[{\"order_id\":\"" + po
                + "\",\"created_date\":\"1479047596000\",\"state\":\"1\",\"state_name\":\"新订单\",\"status\":\"1\",\"total_price\":\"300.00\"}]}}}");
            // Two lines: one for the known ware and one for W0, which no jdvc_ware row knows.
            Flash("jingdong.vc.getdetailbyorderid", "{\"jingdong_vc_getdetailbyorderid_responce\":{\"code\":\"0\",\"jos_detail_result_dto\":{\"purchase_allocation_detail_list\":[{\"ware_id\":\"" + waid
                + "\",\"confirm_num\":\"3\",\"actual_num\":\"3\",\"purchase_price\":\"100.00\",\"totoal_price\":\"300.00\"},{\"ware_id\":\"W0\",\"confirm_num\":\"1\"}]}}}");

            JobRun run = Run("JDFLASH", "Order", "GetPurchaseOrderAction");

            Ok(run);
            // Details are asked for by the purchase order's id.
            Assert.Contains("\"order_id\":\"" + po + "\"", Param(run, "jingdong.vc.getdetailbyorderid"));
            // createddate is saved as local time in yyyy-MM-dd HH:mm:ss. The expected value is
            // computed the same way, so the test holds in any time zone.
            Assert.Equal(new object[] { "300.00", DateTimeOffset.FromUnixTimeMilliseconds(1479047596000).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss") },
                Rows("select totalprice, createddate from jdvc_purchasehead where orderid = @o", "@o", po).Rows[0].ItemArray);
            // A line of a ware the ERP doesn't know is left out.
            Assert.Equal(new object[] { skun, "3", "100.00" }, Rows("select giosku, confirmnum, purchaseprice from jdvc_purchasedetail where orderid = @o", "@o", po).Rows.Cast<System.Data.DataRow>().Single().ItemArray);
        }

        [Fact]
        public void JDFlashGetReturnOrderActionSavesTheReturnOrdersAndTheirLines()
        {
            string returnId = NewID("R"), waid = NewID("W"), skun = NewStyle(1) + "0101";
            VcWare(waid, skun);
            Flash("jingdong.vc.return.order.list.page.get", "{\"jingdong_vc_return_order_list_page_get_responce\":{\"code\":\"0\",\"roResultDto\":{\"recordCount\":\"1\",\"roDtoList\":[{\"returnId\":\"" + returnId
                + "\",\"createDate\":\"1479047596000\",\"stockName\":\"上海仓\",\"totalNum\":\"2\",\"returnStateName\":\"已完成\"}]}}}");
            Flash("jingdong.vc.get.return.order.detail", "{\"jingdong_vc_get_return_order_detail_responce\":{\"code\":\"0\",\"detailResultDto\":{\"detailDtoList\":[{\"bizCode\":\"B1\",\"wareId\":\"" + waid
                + "\",\"factNum\":\"2\",\"returnsNum\":\"2\",\"returnsPrice\":\"90.00\",\"totalPrice\":\"180.00\"}]}}}");

            JobRun run = Run("JDFLASH", "Order", "GetReturnOrderAction");

            Ok(run);
            // The return list request filters on returnStates 18.
            Assert.Contains("\"returnStates\":\"18\"", Param(run, "jingdong.vc.return.order.list.page.get"));
            // totalnum is saved as a number (2), while stockname keeps the answer's text.
            Assert.Equal(new object[] { "上海仓", 2 }, Rows("select stockname, totalnum from jdvc_returnhead where returnid = @r", "@r", returnId).Rows[0].ItemArray);
            // giosku comes from the ware mapping set up by VcWare. returnsnum and totalprice keep
            // the answer's text.
            Assert.Equal(new object[] { skun, "2", "180.00" }, Rows("select giosku, returnsnum, totalprice from jdvc_returndetail where returnid = @r", "@r", returnId).Rows[0].ItemArray);
        }

        [Fact]
        public void JDFlashGetReturnOrderActionKeepsTheLinesOfAReturnWhoseDetailJDRefuses()
        {
            string returnId = NewID("R");
            // A detail line saved earlier for this return.
            Exec("insert into jdvc_returndetail (returnid, giosku, returnsnum) values (@r, 'S1', '2')", "@r", returnId);
            Flash("jingdong.vc.return.order.list.page.get", "{\"jingdong_vc_return_order_list_page_get_responce\":{\"code\":\"0\",\"roResultDto\":{\"recordCount\":\"1\",\"roDtoList\":[{\"returnId\":\"" + returnId
                + "\",\"createDate\":\"1479047596000\",\"stockName\":\"上海仓\",\"totalNum\":\"2\",\"returnStateName\":\"已完成\"}]}}}");
            // The detail call fails with code 1.
            Flash("jingdong.vc.get.return.order.detail", "{\"jingdong_vc_get_return_order_detail_responce\":{\"code\":\"1\",\"message\":\"系统繁忙\"}}");

            Run("JDFLASH", "Order", "GetReturnOrderAction");

            // The earlier line stays, alone and unchanged, rather than being cleared before new
            // lines arrive.
            Assert.Equal(new object[] { "S1", "2" }, Rows("select giosku, returnsnum from jdvc_returndetail where returnid = @r", "@r", returnId).Rows.Cast<System.Data.DataRow>().Single().ItemArray);
        }

        // The jos_result_dto of a vendor-centre method's answer.
        private static void Vc(string method, string dto, params string[] more)
        {
            // Each body is wrapped in the method's answer name. For example,
            // jingdong.vc.item.categories.find becomes jingdong_vc_item_categories_find_responce
            // with code 0 and the body as jos_result_dto. The first body and any more follow in
            // the order given.
            Flash(method, new[] { dto }.Concat(more).Select(d => "{\"" + method.Replace(".", "_") + "_responce\":{\"code\":\"0\",\"jos_result_dto\":" + d + "}}").ToArray());
        }

        [Fact]
        public void JDFlashGetOnsaleStyleKeepsTheWaresOfEachVendorCentreCategory()
        {
            string skun = NewStyle(1) + "0101", ware = NewID("8", 8);
            // One vendor-centre category, 1349.
            Vc("jingdong.vc.item.categories.find", "{\"is_success\":true,\"result\":[{\"id\":\"1349\"}]}");
            // The first products answer lists two wares, and a second, empty result follows it.
            Vc("jingdong.vc.item.products.find", "{\"is_success\":true,\"result\":[{\"ware_id\":\"" + ware + "\",\"sale_state\":\"1\",\"is_gaea\":\"0\"},{\"ware_id\":\"7\",\"sale_state\":\"1\",\"is_gaea\":\"0\"}]}", "{\"is_success\":true,\"result\":[]}");
            // The second ware's product JD fails to give is left out.
            Vc("jingdong.vc.item.product.get", "{\"is_success\":true,\"single_obj\":{\"full_category_name1\":\"服饰---男装---衬衫\",\"cid1\":\"1349\",\"name\":\"衬衫\",\"wareId\":\"" + ware
                + "\",\"skuList\":[{\"itemNum\":\"" + skun + "\",\"skuId\":\"" + ware + "1\"}]}}", "{\"is_success\":false}");

            JobRun run = Run("JDFLASH", "OnSale", "GetOnsaleStyle");

            Ok(run);
            // The category id is sent in the request with a space after the colon.
            Assert.Contains("\"category_id\": \"1349\"", Param(run, "jingdong.vc.item.products.find"));
            // cate2 is the middle part of full_category_name1 split at "---". waid is the mall SKU
            // id and wareid the ware.
            Assert.Equal(new object[] { ware + "1", ware, "男装", "1349" }, Rows("select waid, wareid, cate2, cid from jdvc_ware where sku = @k", "@k", skun).Rows[0].ItemArray);
            // product.get is called once for each listed ware, two in all.
            Assert.Equal(2, run.CallsTo("jingdong.vc.item.product.get").Count);
            // Ware 7, whose product.get came back with is_success false, is not saved.
            Assert.Equal(0L, Scalar("select count(*) from jdvc_ware where wareid = '7'"));
        }

        [Fact]
        public void JDFlashCheckAuditQueueKeepsTheWaresOfAnApprovedApply()
        {
            string style = NewStyle(1), apply = NewID("A"), ware = NewID("8", 8);
            // A queued Update apply for the style.
            Exec("insert into jdvc_auditqueue (style, auditid, audittype) values (@s, @a, 'Update')", "@s", style, "@a", apply);
            // The apply comes back in state 306, with the product's wares and SKUs.
            Vc("jingdong.vc.item.product.apply.get", "{\"is_success\":true,\"single_obj\":{\"state\":\"306\",\"product_info\":{\"ware_id\":\"" + ware + "\",\"itemNum\":\"" + style
                + "\",\"name\":\"衬衫\",\"full_category_name1\":\"服饰---男装---衬衫\",\"cid1\":\"1349\",\"skuList\":[{\"skuId\":\"" + ware + "1\",\"itemNum\":\"" + style + "0101\"}]}}}");

            JobRun run = Run("JDFLASH", "Product", "CheckAuditQueue");

            Ok(run);
            // The queued audit id is sent as applyId.
            Assert.Contains("\"applyId\": \"" + apply + "\"", Param(run, "jingdong.vc.item.product.apply.get"));
            // The ware and mall SKU ids of the approved product are saved for the ERP SKU.
            Assert.Equal(new object[] { ware + "1", ware }, Rows("select waid, wareid from jdvc_ware where sku = @k", "@k", style + "0101").Rows[0].ItemArray);
            // The apply's state is stored, and the queue row is marked done.
            Assert.Equal(new object[] { "306", "Y" }, Rows("select state, done from jdvc_auditqueue where auditid = @a", "@a", apply).Rows[0].ItemArray);
        }

        [Fact]
        public void JDFlashCheckAuditQueueForgetsAnApplyJDDoesNotKnow()
        {
            string style = NewStyle(1), apply = NewID("A");
            // A NewStyle apply queued and recorded in jdvc_apply.
            Exec("insert into jdvc_auditqueue (style, auditid, audittype) values (@s, @a, 'NewStyle')", "@s", style, "@a", apply);
            Exec("insert into jdvc_apply (style, applyid, applytype) values (@s, @a, 'NewStyle')", "@s", style, "@a", apply);
            // The answer succeeds but carries only result_message and no single_obj.
            Vc("jingdong.vc.item.product.apply.get", "{\"is_success\":true,\"result_message\":\"无查询结果\"}");

            JobRun run = Run("JDFLASH", "Product", "CheckAuditQueue");

            Ok(run);
            // The jdvc_apply row of the unknown apply is deleted.
            Assert.Equal(0L, Scalar("select count(*) from jdvc_apply where applyid = @a", "@a", apply));
        }

        [Fact]
        public void JDFlashDownloadSkuAsksForTheRequisitionsTheAppliesAndTheWares()
        {
            Vc("jingdong.vc.getrequisitiondetailbywareid", "{\"is_success\":true}");
            // GetVCDeliveryDistinctList sends exactly one requisition-detail request.
            JobRun run = Run("JDFLASH", "OnSale", "GetVCDeliveryDistinctList");
            Ok(run);
            Assert.Single(run.CallsTo("jingdong.vc.getrequisitiondetailbywareid"));

            Vc("jingdong.vc.getrequisitiondetailbywareid", "{\"is_success\":true}");
            Vc("jingdong.vc.item.categories.find", "{\"is_success\":true,\"result\":[]}");
            run = Run("JDFLASH", "Product", "DownloadSku", "x");
            Ok(run);
            // DownloadSku asks for the categories once; with an empty list it goes no further.
            Assert.Single(run.CallsTo("jingdong.vc.item.categories.find"));
        }
            /// <summary>
            /// The same flow as the JDBM saveJDIDByStyle test, run against the JDFLASH host and
            /// rows.
            /// </summary>
            [Fact]
        public void JDFlashSaveJDIDByStyleKeepsTheMallSkuAndWareIds()
        {
            string style = NewStyle(3);
            Kept("JDFLASH", style + "0101", "");
            Flash("360buy.sku.custom.get", "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":{\"sku_id\":\"9101\",\"ware_id\":\"8101\"}}}");

            JobRun run = Run("JDFLASH", "Product", "saveJDIDByStyle", style);

            Ok(run);
            Assert.Equal(new object[] { "9101", "8101" }, Rows("select ukusku, ukusty from unskun where uksite = 'JDFLASH' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void JDFlashUpdateOnhandSendsTheStockLessTheBuffer()
        {
            string style = NewStyle(6);
            Kept("JDFLASH", style + "0101", "9102");
            Flash("360buy.sku.stock.update", "{\"ware_sku_stock_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDFLASH", "Product", "UpdateOnhand", style);

            Ok(run);
            // Six on hand less a buffer of two gives quantity 4.
            Assert.Equal("{\"outer_id\":\"" + style + "0101\",\"quantity\":\"4\",\"sku_id\":\"9102\"}", Param(run, "360buy.sku.stock.update"));
            // JDFLASH updates are logged under channel 102.
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 102 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void JDFlashUpdateDescSendsTheMallHtmlToEachWare()
        {
            string style = NewStyle(1);
            Kept("JDFLASH", style + "0101", "4101", "3101");
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>&lt;p&gt;d&lt;/p&gt;</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));
            Flash("360buy.ware.update", "{\"ware_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDFLASH", "Product", "UpdateDesc", style);

            Ok(run);
            // The HTML <p>d</p> has no quotes to change and reaches ware 3101 as sent.
            Assert.Equal("{\"ware_id\": 3101,\"notes\":\"<p>d</p>\"}", Param(run, "360buy.ware.update"));
        }
    }
}
