/*
 * Runs each job of the JDWomen, _360BUY and ICBC shops from start to finish. Each test first seeds
 * the shared database with styles, SKUs, kept mall ids or ERP orders. It then queues canned mall
 * answers through Answer, keyed by host, path and API method, and does so before calling Run,
 * because the job reads those answers while it runs. Finally it checks the returned JobRun (the
 * request params, calls, mails and log it recorded) and the rows the job wrote. When one method is
 * given several bodies, they are listed in the order the job's calls are expected to meet them.
 * IcbcRun also changes the process-wide current directory for the length of one run.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of JD's women's and men's shops (JDWomen, _360BUY) and of ICBC's mall, run from the start
    /// against the stand-ins.
    /// </summary>
    public class JDWomen360BuyIcbcJobTests
    {
        // JD's open platform, as JDWomenSetting.Url names it.
        private static void Jd(string method, params string[] bodies)
        {
            // All JD API answers go to one host and path, so the API method name is what tells the
            // answers apart. Passing several bodies queues them for successive calls to that
            // method.
            Answer("gw.api.360buy.com", "/routerjson", method, bodies);
        }

        // A style (11 characters) with one SKU per stock given: colour 01, sizes 01, 02, ...
        private static string NewStyle(params int[] onhands)
        {
            // The style row has a fixed original price of 199 and a selling price of 159. The
            // SaveItem sheet shows these as "199" and "159.00".
            string style = NewCode("J");
            Sql("insert into um_style (style, oriprice, price) values (@p0, 199, 159)", style);
            // Each SKU code is the style plus "010" plus its 1-based index, so the first SKU is
            // style + "0101". For example, NewStyle(2, 0) gives style+"0101" (size "01", name
            // "S1", onhand 2) and style+"0102" (size "02", name "S2", onhand 0). The SaveItem
            // sheets list these as "S1-2;S2-0;".
            for (int i = 0; i < onhands.Length; i++)
                Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@p0 || '010' || @p1, @p0, '01', '黑色', '0' || @p1, 'S' || @p1, @p2)", style, (i + 1).ToString(), onhands[i]);
            return style;
        }

        // The SKU kept on a site under the mall's SKU id (and ware id).
        private static void Kept(string site, string skun, string mallSku, string ware = "")
        {
            // ukgsty is cut from the SKU's first 11 characters, which is the style code NewStyle
            // makes. An empty mallSku means the mall id is not yet known, and the saveJDIDByStyle
            // tests expect that job to fill it in. The ware id defaults to empty.
            Sql("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values (@p0, @p1, substr(@p1, 1, 11), @p2, @p3)", site, skun, mallSku, ware);
        }

        // The mall's SKU id, ware id and status kept for a SKU on a site.
        private static object[] MallIds(string site, string skun)
        {
            // The row order is mall SKU id, ware id, then the ukunum status. Indexing Rows[0]
            // throws when the site has no row for the SKU, so a test that reads ids the job failed
            // to write fails here.
            return Rows("select ukusku, ukusty, ukunum from unskun where uksite = @s and ukgsku = @k", "@s", site, "@k", skun).Rows[0].ItemArray;
        }

        // JD's answer to 360buy.sku.custom.get with the SKU given ("" none).
        private static string SkuGot(string sku)
        {
            // The argument is spliced in as raw JSON. Pass an object with sku_id and ware_id for a
            // SKU JD knows, or the JSON string "\"\"" for one it does not know.
            return "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":" + sku + "}}";
        }

        // The maker's MALLHTML service answering the JD description of a style.
        private static void Html()
        {
            // The description comes back XML-escaped inside the SOAP result, so the job receives
            // <p class="a">#1</p>. The SaveItem sheets carry that text as it is, while UpdateDesc
            // is expected to send <p class='a'>1</p>.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>&lt;p class=\"a\"&gt;#1&lt;/p&gt;</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));
        }

        // The file a product job wrote into today's JINDONGItem folder.
        private static string[] Sheet(string name)
        {
            // The folder is named after today's date as yyyyMMdd, so a run that crosses midnight
            // between the job and this read looks in the wrong folder. The file name is joined
            // with a backslash, not with Path.Combine.
            return File.ReadAllLines("/var/lib/unionmallsync/JINDONGItem/" + DateTime.Today.ToString("yyyyMMdd") + "\\" + name);
        }

        #region JDWomenProduct

        /// <summary>
        /// The SKU is kept only under JDWOMEN with no mall id, but the ids are checked under
        /// JINGDONG. The job must therefore write the ids JD returns to the JINGDONG row, with
        /// status "0" once JD knows the SKU.
        /// </summary>
        [Fact]
        public void JDWomenSaveJDIDByStyleKeepsTheMallIdsUnderJingdong()
        {
            string style = NewStyle(3);
            Kept("JDWOMEN", style + "0101", "");
            Jd("360buy.sku.custom.get", SkuGot("{\"sku_id\":\"9001\",\"ware_id\":\"8001\"}"));

            JobRun run = Run("JDWomen", "Product", "saveJDIDByStyle", style);

            Ok(run);
            // The request sent to JD must name the ERP SKU code as outer_id.
            Assert.Contains("\"outer_id\":\"" + style + "0101\"", Param(run, "360buy.sku.custom.get"));
            Assert.Equal(new object[] { "9001", "8001", "0" }, MallIds("JINGDONG", style + "0101"));
        }

        [Fact]
        public void JDWomenDownloadSkuMarksTheSkusJDDoesNotKnow()
        {
            string style = NewStyle(3);
            Kept("JDWOMEN", style + "0101", "");
            // The upload list entry for JDWOMEN is what makes DownloadSku look at this style at
            // all.
            Sql("insert into um_styleupload (site, style) values ('JDWOMEN', @p0)", style);
            // JD answers with an empty sku. The expected result is status "1" in the third column
            // of the kept row.
            Jd("360buy.sku.custom.get", SkuGot("\"\""));

            JobRun run = Run("JDWomen", "Product", "DownloadSku");

            Ok(run);
            Assert.Equal("1", MallIds("JINGDONG", style + "0101")[2]);
        }

        [Fact]
        public void JDWomenUpdateOnhandSendsTheStockLessTheBuffer()
        {
            // Every UpdateOnhand test expects the stock sent to be two below the onhand: here 7
            // becomes 5, in the _360BUY test 4 becomes 2, and in the ICBC test 6 becomes 4.
            string style = NewStyle(7);
            Kept("JDWOMEN", style + "0101", "");
            // The JD sku_id 7001 comes from the JINGDONG row. The JDWOMEN row, which has no mall
            // id, marks the SKU as one this shop handles.
            Kept("JINGDONG", style + "0101", "7001");
            Jd("360buy.sku.stock.update", "{\"ware_sku_stock_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDWomen", "Product", "UpdateOnhand", style);

            Ok(run);
            // The comparison is exact, so the key order, the quoting of quantity as a string and
            // the lack of spaces are all part of what the job must send.
            Assert.Equal("{\"outer_id\":\"" + style + "0101\",\"quantity\":\"5\",\"sku_id\":\"7001\"}", Param(run, "360buy.sku.stock.update"));
            // The quantity sent is also recorded per site in um_iteminvy, and a successful update
            // logs status "Y" in um_invylog under channel 11.
            Assert.Equal(5, Scalar("select qty from um_iteminvy where site = 'JDWOMEN' and skun = @k", "@k", style + "0101"));
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 11 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void JDWomenSaveItemWritesTheStyleSheet()
        {
            // There are two sizes, with onhand 2 and 0, so the sheet's size list must show the
            // empty size as well ("S2-0").
            string style = NewStyle(2, 0);
            // The CN style name supplies the product title. The expected title is a fixed text,
            // this name, the style's first 8 characters and the colour name, followed by the
            // colour id, colour name, original price and price.
            Sql("insert into um_stylelang (style, lang, stylename) values (@p0, 'CN', '衬衫')", style);
            Html();

            JobRun run = Run("JDWomen", "Product", "SaveItem", style);

            Ok(run);
            // lines[1] is the first data row, after the header line.
            string[] lines = Sheet(style + ".CSV");
            Assert.StartsWith(style + "01|\tSelbevo/衬衫" + style.Substring(0, 8) + "黑色\t01|\t黑色\t199\t159.00\t", lines[1]);
            Assert.EndsWith("\tS1-2;S2-0;\t<p class=\"a\">#1</p>\t", lines[1]);
        }

        [Fact]
        public void JDWomenUploadProductWritesTheStyleWorkbook()
        {
            string style = NewStyle(6);
            Html();

            JobRun run = Run("JDWomen", "Product", "UploadProduct", style);

            Ok(run);
            // The workbook row holds the size name and its onhand of 6, then the SKU code, as
            // comma-separated text.
            Assert.Contains(",S1,6,," + style + "0101", Sheet(style + ".xls")[1]);
        }

        #endregion

        #region _360BUYProduct

        [Fact]
        public void BuySaveJDIDByStyleKeepsTheMallIds()
        {
            string style = NewStyle(3);
            Kept("JINGDONG", style + "0101", "");
            Jd("360buy.sku.custom.get", SkuGot("{\"sku_id\":\"9101\",\"ware_id\":\"8101\"}"));

            // _360BUY keeps its SKUs under JINGDONG only, so the same row is both read and written
            // here.
            JobRun run = Run("_360BUY", "Product", "saveJDIDByStyle", style);

            Ok(run);
            Assert.Equal(new object[] { "9101", "8101", "0" }, MallIds("JINGDONG", style + "0101"));
        }

        [Fact]
        public void BuyDownloadSkuMarksTheSkusJDDoesNotKnow()
        {
            string style = NewStyle(3);
            Kept("JINGDONG", style + "0101", "");
            Sql("insert into um_styleupload (site, style) values ('JINGDONG', @p0)", style);
            Jd("360buy.sku.custom.get", SkuGot("\"\""));

            JobRun run = Run("_360BUY", "Product", "DownloadSku");

            Ok(run);
            Assert.Equal("1", MallIds("JINGDONG", style + "0101")[2]);
        }

        [Fact]
        public void BuyUpdateOnhandSendsTheStockLessTheBuffer()
        {
            string style = NewStyle(4);
            Kept("JINGDONG", style + "0101", "7101");
            Jd("360buy.sku.stock.update", "{\"ware_sku_stock_update_response\":{\"code\":\"0\"}}");

            // Unlike the JDWomen test, this job is given a full SKU code rather than a style.
            JobRun run = Run("_360BUY", "Product", "UpdateOnhand", style + "0101");

            Ok(run);
            Assert.Equal("{\"outer_id\":\"" + style + "0101\",\"quantity\":\"2\",\"sku_id\":\"7101\"}", Param(run, "360buy.sku.stock.update"));
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 11 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void BuyUpdateDescSendsTheMallHtmlToTheWare()
        {
            string style = NewStyle(1);
            // Mall SKU 4101 and ware 3101 are kept together. UpdateDesc is expected to address the
            // ware, sending 3101 as an unquoted number in ware_id.
            Kept("JINGDONG", style + "0101", "4101", "3101");
            Html();
            Jd("360buy.ware.update", "{\"ware_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("_360BUY", "Product", "UpdateDesc", style);

            Ok(run);
            // The notes must carry the MALLHTML text with its double quotes turned into single
            // quotes and "#1" sent as "1".
            Assert.Equal("{\"ware_id\": 3101,\"notes\":\"<p class='a'>1</p>\"}", Param(run, "360buy.ware.update"));
        }

        [Fact]
        public void BuySaveItemWritesTheStyleSheet()
        {
            string style = NewStyle(2, 0);
            Html();

            JobRun run = Run("_360BUY", "Product", "SaveItem", style);

            Ok(run);
            // No CN style name is seeded here, so only the end of the row is checked: the size
            // list and the HTML.
            Assert.EndsWith("\tS1-2;S2-0;\t<p class=\"a\">#1</p>\t", Sheet(style + ".CSV")[1]);
        }

        [Fact]
        public void BuyUploadProductWritesTheStyleWorkbook()
        {
            string style = NewStyle(6);
            Html();

            JobRun run = Run("_360BUY", "Product", "UploadProduct", style);

            Ok(run);
            Assert.Contains(",S1,6,," + style + "0101", Sheet(style + ".xls")[1]);
        }

        #endregion

        #region JD orders

        // An ERP order of the mall JINGDONG (CFROM) for the JD order crefe, with more properties.
        private static string NewOrder(string crefe, string stat, string tinv, params string[] props)
        {
            // The code is 9 characters built on the "GIOCN" prefix. It becomes the ERP order
            // number (ohtxnt and oitxnt).
            string txnt = NewCode("GIOCN", 9);
            // The fixed ohtdat is the shipping time that sendGood passes to ICBC as shipping_time.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv, ohtdat, ohcdat) values (@t, @s, @i, '2026-12-02 09:30:00', now())", "@t", txnt, "@s", stat, "@i", tinv);
            // CREFE, holding the mall order number, is put first so Saved can find every order
            // made here. The remaining props are name/value pairs, and an odd count makes props[i
            // + 1] run past the array and throw.
            props = new[] { "CREFE", crefe }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, @p, @v)", "@t", txnt, "@p", props[i], "@v", props[i + 1]);
            return txnt;
        }

        private static string Prop(string txnt, string prop)
        {
            // Returns one property of an ERP order. The hold and refund tests use NotNull on it to
            // show that the job added HLOCK, HBACK or RFUND.
            return (string)Scalar("select oivalu from esordi where oitxnt = @t and oiprop = @p", "@t", txnt, "@p", prop);
        }

        // The ERP order saved for a mall order.
        private static string Saved(string deal)
        {
            // Finds an ERP order by its CREFE. The refusal tests expect null when the job saved no
            // order for that mall number.
            return (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal);
        }

        // JD's answer to 360buy.order.get: one SKU at 100 (two of them, 10 off by coupon).
        private static string JdOrder(string deal, string skun)
        {
            // The totals add up as 2 × 100 = 200, less the 10 seller discount, giving 190 paid.
            // The Download tests expect the saved line price odfpri to be 95, which is (200 − 10)
            // / 2 spread over the two units.
            return "{\"order_get_response\":{\"code\":\"0\",\"order\":{\"orderInfo\":{\"order_id\":\"" + deal + "\",\"vender_id\":\"1\",\"pay_type\":\"4-在线支付\","
                + "\"order_total_price\":\"200.00\",\"order_payment\":\"190.00\",\"order_seller_price\":\"190.00\",\"freight_price\":\"0.00\",\"seller_discount\":\"10.00\","
                + "\"delivery_type\":\"任意时间\",\"order_state\":\"WAIT_SELLER_STOCK_OUT\",\"order_state_remark\":\"\",\"invoice_info\":\"不需要开具发票\",\"order_remark\":\"\","
                + "\"order_start_time\":\"2026-12-01 10:00:00\",\"order_end_time\":\"\","
                + "\"consignee_info\":{\"fullname\":\"张三\",\"telephone\":\"\",\"mobile\":\"13800000000\",\"full_address\":\"上海黄浦区某路1号\",\"province\":\"上海\",\"city\":\"黄浦区\",\"county\":\"\"},"
                + "\"item_info_list\":[{\"sku_id\":\"6001\",\"ware_id\":\"5001\",\"jd_price\":\"100.00\",\"sku_name\":\"衬衫\",\"product_no\":\"\",\"gift_point\":\"0\",\"outer_sku_id\":\"" + skun + "\",\"item_total\":\"2\"}],"
                + "\"coupon_detail_list\":[{\"order_id\":\"" + deal + "\",\"sku_id\":\"6001\",\"coupon_type\":\"20-套装优惠\",\"coupon_price\":\"10.00\"}]}}}}";
        }

        // JD's answers to a download of the orders waiting to ship: the list, the print data and each order.
        private static void JdOrders(string deal, string skun)
        {
            // order_total is 1 with one order listed, so the newer search answers in a single
            // page.
            Jd("360buy.order.search", "{\"order_search_response\":{\"code\":\"0\",\"order_search\":{\"order_total\":1,\"order_info_list\":[{\"order_id\":\"" + deal
                + "\",\"pay_type\":\"4-在线支付\",\"order_start_time\":\"2026-12-01 10:00:00\"}]}}}");
            Jd("360buy.order.print.data.get", "{\"order_printdata_response\":{\"order_printdata\":{\"cky2_name\":\"LBP-上海\"}}}");
            Jd("360buy.order.get", JdOrder(deal, skun));
            // The outstorage answer lets the job ship the order after saving it. The tests read
            // back the params sent with this call.
            Jd("360buy.order.lbp.outstorage", "{\"order_lbp_outstorage_response\":{\"code\":\"0\"}}");
            Jd("360buy.delivery.logistics.get", "{}");
        }

        // JD's return list: one exchange of the order with the code of its item.
        private static string AfterSearch(string deal)
        {
            // Each return item carries the order number and an attachment code. The Refund and
            // GetReturnOrder jobs are expected to store one es_jdexchangefollow row for each item.
            return "{\"after_search_response\":{\"after\":{\"total_num\":1,\"return_infos\":[{\"return_item_list\":[{\"order_id\":\"" + deal + "\",\"attachment_code\":\"A1\"}]}]}}}";
        }

        // JD's order search service (JDOrderSearch) finding no order.
        private static void NoAddress(string deal)
        {
            // The method is "_" because this is a SOAP service. success false is the not-found
            // answer, and the oareaInsert tests then look for the order number in the request
            // body.
            Answer("127.0.0.1", "/UnionMallSync/JDOrderSearch/OrderSearchServiceImplService", "_",
                Soap("<ns2:searchOrderInfoByOrderIdResponse xmlns:ns2=\"http://service.jd.example/\"><return><apiResult><success>false</success></apiResult></return></ns2:searchOrderInfoByOrderIdResponse>"));
        }

        [Fact]
        public void JDWomenDownloadSavesTheOrdersWaitingToShipAndShipsThem()
        {
            // deal is a random 10-character number starting with "9". skun is the single SKU of a
            // fresh style with an onhand of 5.
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            JdOrders(deal, skun);

            JobRun run = Run("JDWomen", "Order", "Download");

            Ok(run);
            string txnt = Saved(deal);
            // CFROM is JINGDONG for both JD shops. SFROM, JDWOMEN here, is what shows which shop
            // saved the order.
            Assert.Equal(new object[] { "JINGDONG", "JDWOMEN" }, new object[] { Prop(txnt, "CFROM"), Prop(txnt, "SFROM") });
            Assert.Equal(new object[] { skun, 2, 95m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @t", "@t", txnt).Rows[0].ItemArray);
            // For JDWomen the trade_no sent to outstorage is the JD order number itself. The
            // _360BUY test expects the same number prefixed with "R".
            Assert.Equal("{\"logistics_id\":\"0\",\"order_id\":\"" + deal + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"" + deal + "\",\"waybill\":\"\"}",
                Param(run, "360buy.order.lbp.outstorage"));
        }

        [Fact]
        public void JDWomenDownloadOnlyShipsAnOrderAlreadySaved()
        {
            string deal = NewID("9", 10);
            // The order already exists in the ERP with this CREFE. Download must not save it a
            // second time (the CREFE count stays 1) but must still ship it.
            NewOrder(deal, "V", "", "CFROM", "JINGDONG");
            JdOrders(deal, NewStyle(1) + "0101");

            JobRun run = Run("JDWomen", "Order", "Download");

            Ok(run);
            Assert.Equal(1L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
            Assert.Contains("\"order_id\":\"" + deal + "\"", Param(run, "360buy.order.lbp.outstorage"));
        }

        [Fact]
        public void JDWomenDownloadByTheOlderSearchGoesOnPastAnOrderWhosePrintDataJDRefuses()
        {
            string refused = NewID("9", 10), deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            JdOrders(deal, skun);
            // This error answer takes the place of the order.search answer JdOrders queued, which
            // pushes the job onto the older search served from gw.shop.360buy.com.
            Jd("360buy.order.search", "{\"error_response\":{\"code\":\"1\",\"zh_desc\":\"系统繁忙\"}}");
            // The older search, its print data (refused for the first order) and its order detail.
            Answer("gw.shop.360buy.com", "/routerjson", "360buy.order.fast.search", "{\"order_search_offline_response\":{\"code\":\"0\",\"order_search\":{\"order_total\":2,\"order_info_list\":["
                + "{\"order_id\":\"" + refused + "\",\"pay_type\":\"4-在线支付\",\"order_start_time\":\"2026-12-01 10:00:00\"},{\"order_id\":\"" + deal + "\",\"pay_type\":\"4-在线支付\",\"order_start_time\":\"2026-12-01 10:00:00\"}]}}}");
            // Two print data bodies are given for the two listed orders, in list order. The first
            // is JD's "order does not exist" error, and the second lets the second order through.
            Answer("gw.shop.360buy.com", "/routerjson", "360buy.order.print.data.get", "{\"error_response\":{\"code\":\"1\",\"zh_desc\":\"订单不存在\"}}",
                "{\"order_printdata_response\":{\"order_printdata\":{\"cky2_name\":\"LBP-上海\"}}}");
            // The older path reads order details with 360buy.new.order.get, whose answer has the
            // same fields under new_order_get_response.
            Answer("gw.shop.360buy.com", "/routerjson", "360buy.new.order.get", JdOrder(deal, skun).Replace("order_get_response", "new_order_get_response"));

            JobRun run = Run("JDWomen", "Order", "Download");

            // Ok is not asserted, because the refusal may mark the run. The test only requires
            // that the second order was saved, the refused one was not, and a mail quotes JD's
            // error text.
            Assert.NotNull(Saved(deal));
            Assert.Null(Saved(refused));
            Assert.Contains(run.Mails, m => m.Contains("订单不存在"));
        }

        [Fact]
        public void JDWomenJDOrderHoldHoldsTheOrdersJDLockedOrDeleted()
        {
            // The order is waiting (status V) and comes from the JDWOMEN shop. JD's print data for
            // it is empty.
            string txnt = NewOrder(NewID("9", 10), "V", "", "CFROM", "JINGDONG", "SFROM", "JDWOMEN");
            Jd("360buy.order.print.data.get", "{\"order_printdata_response\":{\"order_printdata\":\"\"}}");

            JobRun run = Run("JDWomen", "Order", "JDOrderHold");

            Ok(run);
            // An empty order_printdata is expected to make the job set both HLOCK and HBACK on the
            // JDWomen order.
            Assert.NotNull(Prop(txnt, "HLOCK"));
            Assert.NotNull(Prop(txnt, "HBACK"));
        }

        [Fact]
        public void JDWomenRefundFollowsTheExchangesOfTheReturnList()
        {
            string deal = NewID("9", 10);
            Jd("360buy.after.search", AfterSearch(deal));

            JobRun run = Run("JDWomen", "Order", "Refund");

            Ok(run);
            Assert.Equal(1L, Scalar("select count(*) from es_jdexchangefollow where orderid = @d and code = 'A1'", "@d", deal));
        }

        [Fact]
        public void JDWomenJobsThatOnlyAskJDSendTheirRequest()
        {
            Jd("360buy.delivery.logistics.get", "{}");
            // Assert.Single requires exactly one logistics.get call from JDGENExpress.
            Assert.Single(Run("JDWomen", "Order", "JDGENExpress").CallsTo("360buy.delivery.logistics.get"));
            string deal = NewID("9", 10);
            // The order has no CFROM or SFROM, only its CREFE. oareaInsert is still expected to
            // query the order search service with it.
            NewOrder(deal, "V", "");
            NoAddress(deal);
            JobRun run = Run("JDWomen", "Order", "oareaInsert");
            Ok(run);
            // The SOAP request body must contain the mall order number as the orderId element's
            // text.
            Assert.Contains(run.CallsTo("_"), c => ((string)c["body"]).Contains(">" + deal + "</orderId>"));
        }

        [Fact]
        public void BuyDownloadSavesTheOrdersWaitingToShipAndShipsThem()
        {
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            JdOrders(deal, skun);

            JobRun run = Run("_360BUY", "Order", "Download");

            Ok(run);
            string txnt = Saved(deal);
            Assert.Equal("JINGDONG", Prop(txnt, "CFROM"));
            Assert.Equal(new object[] { skun, 2, 95m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @t", "@t", txnt).Rows[0].ItemArray);
            // The _360BUY shop sends "R" plus the JD order number as trade_no, unlike JDWomen.
            Assert.Equal("{\"logistics_id\":\"0\",\"order_id\":\"" + deal + "\",\"package_num\":\"1\",\"send_type\":\"1\",\"trade_no\":\"R" + deal + "\",\"waybill\":\"\"}",
                Param(run, "360buy.order.lbp.outstorage"));
        }

        [Fact]
        public void BuyDownloadOnlyShipsAnOrderAlreadySaved()
        {
            string deal = NewID("9", 10);
            NewOrder(deal, "V", "", "CFROM", "JINGDONG");
            JdOrders(deal, NewStyle(1) + "0101");

            JobRun run = Run("_360BUY", "Order", "Download");

            Ok(run);
            Assert.Equal(1L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
            Assert.Contains("\"trade_no\":\"R" + deal + "\"", Param(run, "360buy.order.lbp.outstorage"));
        }

        [Fact]
        public void BuyDownloadByTheOlderSearchReadsItsNextPageAndGoesOnPastAnOrderWhosePrintDataJDRefuses()
        {
            string refused = NewID("9", 10), deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            JdOrders(deal, skun);
            // As in the JDWomen test, this error answer replaces the queued order.search answer so
            // the older search is used.
            Jd("360buy.order.search", "{\"error_response\":{\"code\":\"1\",\"zh_desc\":\"系统繁忙\"}}");
            // The older search's two pages (100 orders in all), the first order's print data refused.
            Func<string, string> page = d => "{\"order_search_offline_response\":{\"code\":\"0\",\"order_search\":{\"order_total\":100,\"order_info_list\":["
                + "{\"order_id\":\"" + d + "\",\"pay_type\":\"4-在线支付\",\"order_start_time\":\"2026-12-01 10:00:00\"}]}}}";
            Answer("gw.shop.360buy.com", "/routerjson", "360buy.order.fast.search", page(refused), page(deal));
            Answer("gw.shop.360buy.com", "/routerjson", "360buy.order.print.data.get", "{\"error_response\":{\"code\":\"1\",\"zh_desc\":\"订单不存在\"}}",
                "{\"order_printdata_response\":{\"order_printdata\":{\"cky2_name\":\"LBP-上海\"}}}");
            Answer("gw.shop.360buy.com", "/routerjson", "360buy.new.order.get", JdOrder(deal, skun).Replace("order_get_response", "new_order_get_response"));

            JobRun run = Run("_360BUY", "Order", "Download");

            Assert.NotNull(Saved(deal));
            Assert.Null(Saved(refused));
            // The run must go on past the refusal to the next page and save deal, mailing JD's
            // error text.
            Assert.Contains(run.Mails, m => m.Contains("订单不存在"));
        }

        [Fact]
        public void BuyJDOrderHoldGoesOnPastAnOrderWhosePrintDataJDRefuses()
        {
            // Both orders are in status P, which is the status the _360BUY hold tests use.
            string[] txnts = { NewOrder(NewID("9", 10), "P", "", "CFROM", "JINGDONG"), NewOrder(NewID("9", 10), "P", "", "CFROM", "JINGDONG") };
            // The first print data call is refused with an error, and the second gets empty print
            // data, which calls for a hold.
            Jd("360buy.order.print.data.get", "{\"error_response\":{\"code\":\"1\",\"zh_desc\":\"订单不存在\"}}", "{\"order_printdata_response\":{\"order_printdata\":\"\"}}");

            JobRun run = Run("_360BUY", "Order", "JDOrderHold");

            Ok(run);
            // JD refuses the first order asked for; the later of the two is held all the same.
            Assert.NotNull(Prop(txnts.Max(), "HLOCK"));
        }

        [Fact]
        public void BuyJDOrderHoldHoldsTheOrdersJDLockedOrDeleted()
        {
            string txnt = NewOrder(NewID("9", 10), "P", "", "CFROM", "JINGDONG");
            Jd("360buy.order.print.data.get", "{\"order_printdata_response\":{\"order_printdata\":\"\"}}");

            JobRun run = Run("_360BUY", "Order", "JDOrderHold");

            Ok(run);
            // For _360BUY only HLOCK is checked, while the JDWomen hold test also expects HBACK.
            Assert.NotNull(Prop(txnt, "HLOCK"));
        }

        [Fact]
        public void BuyGetReturnOrderFollowsTheExchangesOfTheReturnList()
        {
            string deal = NewID("9", 10);
            Jd("360buy.after.search", AfterSearch(deal));

            JobRun run = Run("_360BUY", "Order", "GetReturnOrder");

            Ok(run);
            Assert.Equal(1L, Scalar("select count(*) from es_jdexchangefollow where orderid = @d and code = 'A1'", "@d", deal));
        }

        [Fact]
        public void BuyJobsThatOnlyAskJDSendTheirRequest()
        {
            Jd("360buy.order.get", JdOrder("7101", "X"));
            // downloadTestOrder takes the JD order number as its parameter and must send it as
            // order_id.
            JobRun run = Run("_360BUY", "Order", "downloadTestOrder", "7101");
            Ok(run);
            Assert.Contains("\"order_id\":\"7101\"", Param(run, "360buy.order.get"));
            Jd("360buy.delivery.logistics.get", "{}");
            Assert.Single(Run("_360BUY", "Order", "JDGENExpress").CallsTo("360buy.delivery.logistics.get"));
            string deal = NewID("9", 10);
            NewOrder(deal, "V", "");
            NoAddress(deal);
            run = Run("_360BUY", "Order", "oareaInsert");
            Ok(run);
            Assert.Contains(run.CallsTo("_"), c => ((string)c["body"]).Contains(">" + deal + "</orderId>"));
        }

        #endregion

        // n random digits.
        private static string Digits(int n)
        {
            // Each non-digit character c becomes '0' + (c − 'A'), so 'A' maps to '0' and 'C' to
            // '2'. For example, "A7C" becomes "072".
            return new string(NewCode("", n).Select(c => char.IsDigit(c) ? c : (char)('0' + c - 'A')).ToArray());
        }

        #region JD on sale

        // JD's answers to the listing of the wares on sale: one ware of the style, with its SKU and one JD keeps
        // without the ERP SKU (outer_id).
        private static void JdWares(string style, string ware)
        {
            // The listing answers one ware, whose item_num is the style code.
            Jd("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":1,\"ware_infos\":[{\"ware_id\":\"" + ware + "\",\"item_num\":\"" + style + "\"}]}}");
            // JD's SKU ids are "6" + ware for the SKU with the ERP code and "7" + ware for the one
            // with outer_id "X1". X1 matches no ERP SKU, so it is expected to be named in the mail
            // asking for the outer SKU to be filled in.
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"skus\":[{\"sku_id\":\"6" + ware + "\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"},"
                + "{\"sku_id\":\"7" + ware + "\",\"outer_id\":\"X1\",\"jd_price\":\"1.00\",\"stock_num\":\"1\"}]}}}");
            // The promotion price of 129.00 on the first SKU is what the job is expected to store
            // as the on-sale price, rather than its jd_price of 159.00.
            Jd("360buy.promotion.search", "{\"promotion_search_response\":{\"code\":\"0\",\"promotion_search\":{\"promotion_total\":1,\"promotion_list\":[{\"promotion_product_list\":[{\"sku_id\":\"6"
                + ware + "\",\"promo_price\":\"129.00\"}]}]}}}");
        }

        [Fact]
        public void JDWomenDownLoadSavesWhatIsOnSaleAndTheCategoryRanks()
        {
            string style = NewStyle(4), ware = Digits(6), digits = Digits(8);
            JdWares(style, ware);
            // The category page names one product as fixed text plus the random digits. The test
            // expects rank 1 for style id digits + "001" under that category.
            string page = "<span class=\"text\">…</span><a href=\"p\" >1</a><li sku='1'><div class='p-img'>i</div><div class='p-name'><a href='x'>Selbevo衬衫" + digits + "<font></font></a></div></li>";
            // Answer sets up the page's answer file with an empty body. The next line then
            // overwrites that file with bytes encoded in code page 936, so the page is read in
            // that encoding rather than as the text Answer would write.
            Answer("www.360buy.com", "/products/1315-1343-1354-0-0-0-0-0-0-0-1-1-1.html", "_", "");
            File.WriteAllBytes(MallHost + "/answers/www.360buy.com/products/1315-1343-1354-0-0-0-0-0-0-0-1-1-1.html/_", System.Text.Encoding.GetEncoding(936).GetBytes(page));

            JobRun run = Run("JDWomen", "OnSale", "DownLoad");

            Ok(run);
            // The on-sale stock 4 is stock_num from ware.get, and "Y" is its status. JDWomen's
            // rows are under channel '25', while the _360BUY test reads channel '11'.
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '25' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            // The ids JD listed are written to the kept JINGDONG row with status "0", even though
            // no row was seeded for this SKU.
            Assert.Equal(new object[] { "6" + ware, ware, "0" }, MallIds("JINGDONG", style + "0101"));
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'JINGDONG' and styleid = @k", "@k", style + "0101"));
            Assert.Equal(1, Scalar("select rank from um_catetagsale where channel = '11' and styleid = @s and categoryid = '女装衬衫'", "@s", digits + "001"));
            Assert.Contains(run.Mails, m => m.StartsWith("京东女装 以下商品需要填写外部SKU") && m.Contains("京东女装SKU:7" + ware));
        }

        [Fact]
        public void JDWomenDownLoadSavesTheStockOfAWareWithAnEmptyDescription()
        {
            string style = NewStyle(4), ware = Digits(6);
            JdWares(style, ware);
            // This later ware.get answer replaces the one from JdWares. It has a single SKU and an
            // empty desc.
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"\",\"skus\":[{\"sku_id\":\"6" + ware + "\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"}]}}}");
            // Styles that earlier runs tagged as on sale are asked for SKU by SKU; a failed query keeps them as they are.
            Jd("360buy.ware.sku.get", "{\"ware_sku_get_response\":{\"code\":\"1\"}}");

            JobRun run = Run("JDWomen", "OnSale", "DownLoad");

            Ok(run);
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '25' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            // The style stays tagged as on sale; later runs of the shop would ask JD for it.
            Exec("delete from um_tagsale where skuid like @p", "@p", style + "%");
        }

        [Fact]
        public void BuyDownLoadSavesWhatIsOnSale()
        {
            string style = NewStyle(4), ware = Digits(6);
            JdWares(style, ware);

            JobRun run = Run("_360BUY", "OnSale", "DownLoad");

            Ok(run);
            // The same listing under _360BUY must write its stock under channel '11'.
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '11' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Equal(new object[] { "6" + ware, ware, "0" }, MallIds("JINGDONG", style + "0101"));
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'JINGDONG' and styleid = @k", "@k", style + "0101"));
            // The mail's prefix and SKU label name the 京东 shop, whereas the JDWomen test expects
            // 京东女装.
            Assert.Contains(run.Mails, m => m.StartsWith("京东 以下商品需要填写外部SKU") && m.Contains("京东SKU:7" + ware));
        }

        [Fact]
        public void BuyDownLoadSavesTheStockOfAWareWithAnEmptyDescription()
        {
            string style = NewStyle(4), ware = Digits(6);
            JdWares(style, ware);
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"\",\"skus\":[{\"sku_id\":\"6" + ware + "\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"}]}}}");
            // Styles that earlier runs tagged as on sale are asked for SKU by SKU; a failed query keeps them as they are.
            Jd("360buy.ware.sku.get", "{\"ware_sku_get_response\":{\"code\":\"1\"}}");

            JobRun run = Run("_360BUY", "OnSale", "DownLoad");

            Ok(run);
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '11' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            // The style stays tagged as on sale; later runs of the shop would ask JD for it.
            Exec("delete from um_tagsale where skuid like @p", "@p", style + "%");
        }

        #endregion

        #region ICBC

        private static string IcbcHead(string code, string msg = "")
        {
            // The ICBC answer head carries the return code and message. A code of "0" is the
            // success head used by most tests here, and "1" with a message is an error.
            return "<head><ret_code>" + code + "</ret_code><ret_msg>" + msg + "</ret_msg></head>";
        }

        // ICBC's mall router answering an API method.
        private static void Icbc(string method, string body)
        {
            // Every ICBC answer is wrapped in an XML declaration and a response element around the
            // head and body given.
            Answer("ops.mall.icbc.com.cn", "/icbcrouter", method, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><response>" + body + "</response>");
        }

        // The req_data of the i-th call to an ICBC method.
        private static string ReqData(JobRun run, string method, int i = 0)
        {
            // ICBC requests are form-encoded, and ParseQueryString decodes them, so req_data comes
            // back as plain XML. i picks which call to the method is read, and an index past the
            // calls made throws.
            return HttpUtility.ParseQueryString((string)run.CallsTo(method)[i]["body"])["req_data"];
        }

        // Runs an ICBC job in a working folder that holds the client certificate the code loads from
        // C:\cert\ICBCroot.cer (Mono maps it under the working folder); a stand-in's certificate takes its place.
        private static JobRun IcbcRun(string obj, string method, string para = "")
        {
            // The working folder is fixed under the temp path and reused. File.Copy overwrites, so
            // repeated runs replace the certificate.
            string cwd = Environment.CurrentDirectory, work = Path.Combine(Path.GetTempPath(), "umsync-icbc");
            Directory.CreateDirectory(Path.Combine(work, "C:/cert"));
            File.Copy(MallHost + "/ca/ca.crt", Path.Combine(work, "C:/cert/ICBCroot.cer"), true);
            Environment.CurrentDirectory = work;
            // The finally block restores the previous directory even when Run throws, so later
            // tests in the process see their own working folder.
            try { return Run("ICBC", obj, method, para); }
            finally { Environment.CurrentDirectory = cwd; }
        }

        // ICBC's order detail: one SKU at 50 (two of them), 10 freight, 95 paid.
        private static string IcbcOrder(string deal, string skun, string status = "02")
        {
            // The default status "02" matches the order_status the Download job is expected to ask
            // for. The saved line price is the product_price of 50, and odquty is the
            // product_number of 2.
            return IcbcHead("0") + "<body><order_list><order><order_id>" + deal + "</order_id><order_status>" + status + "</order_status><order_create_time>2026-12-01 10:00:00</order_create_time>"
                + "<payment><order_pay_time>2026-12-01 10:05:00</order_pay_time><order_freight>10.00</order_freight></payment><order_buyer_remark></order_buyer_remark><order_seller_remark></order_seller_remark>"
                + "<invoice><invoice_type></invoice_type><invoice_title></invoice_title></invoice><order_buyer_name>张三</order_buyer_name><consignee><consignee_mobile>13800000000</consignee_mobile>"
                + "<consignee_province>上海</consignee_province><consignee_city>上海市</consignee_city><consignee_district>黄浦区</consignee_district><consignee_address>某路1号</consignee_address>"
                + "<consignee_name>张三</consignee_name><consignee_zipcode>200000</consignee_zipcode><consignee_phone></consignee_phone></consignee><products><product><product_code>" + skun
                + "</product_code><product_price>50.00</product_price><product_number>2</product_number><product_sku_id>1</product_sku_id><product_id>2</product_id><product_name>衬衫</product_name></product></products>"
                + "<order_amount>95.00</order_amount></order></order_list></body>";
        }

        private static void IcbcList(params string[] deals)
        {
            // The list gives only order numbers, so each order's content must come from a separate
            // icbcb2c.order.detail call.
            Icbc("icbcb2c.order.list", IcbcHead("0") + "<body><order_list>" + string.Concat(deals.Select(d => "<order><order_id>" + d + "</order_id></order>")) + "</order_list></body>");
        }

        private static void IcbcRefunds(params string[] deals)
        {
            // The refund query here answers with head code "00". The next savereturnorder test
            // answers with "0" and expects the order to be held all the same.
            Icbc("icbcb2c.refund.query", IcbcHead("00") + "<body><refund_list>" + string.Concat(deals.Select(d => "<refund><order_id>" + d + "</order_id></refund>")) + "</refund_list></body>");
        }

        [Fact]
        public void IcbcDownloadSavesTheOrdersWaitingToShip()
        {
            string deal = NewID("I", 10), skun = NewStyle(5) + "0101";
            IcbcList(deal);
            Icbc("icbcb2c.order.detail", IcbcOrder(deal, skun));
            // An empty refund list lets the Download run finish without holding the new order.
            IcbcRefunds();

            JobRun run = IcbcRun("Order", "Download");

            Ok(run);
            string txnt = Saved(deal);
            Assert.Equal("ICBC", Prop(txnt, "CFROM"));
            Assert.Equal(new object[] { skun, 2, 50m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @t", "@t", txnt).Rows[0].ItemArray);
            Assert.Contains("<order_status>02</order_status>", ReqData(run, "icbcb2c.order.list"));
            // The detail request must name the single order in order_ids, with an XML declaration
            // and nothing more.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><body><order_ids>" + deal + "</order_ids></body>", ReqData(run, "icbcb2c.order.detail"));
        }

        [Fact]
        public void IcbcSaveOrderDetailMailsAnOrderICBCWontGive()
        {
            string deal = NewID("I", 10);
            // The detail answer is an error head with a message. The job must not save the order,
            // and its mail must quote ICBC's ret_msg.
            Icbc("icbcb2c.order.detail", IcbcHead("1", "无此订单"));

            JobRun run = IcbcRun("Order", "SaveOrderDetail", deal);

            Ok(run);
            Assert.Null(Saved(deal));
            Assert.Contains(run.Mails, m => m.StartsWith("ICBC拉单出错") && m.Contains("无此订单"));
        }

        [Fact]
        public void IcbcSavereturnorderHoldsTheOrdersWithARefund()
        {
            string deal = NewID("I", 10), txnt = NewOrder(deal, "V", "", "CFROM", "ICBC");
            IcbcRefunds(deal);

            // savereturnorder takes no parameter. It is expected to set HBACK and RFUND on the ERP
            // order whose CREFE is in the refund list, and to mail its number.
            JobRun run = IcbcRun("Order", "savereturnorder");

            Ok(run);
            Assert.NotNull(Prop(txnt, "HBACK"));
            Assert.NotNull(Prop(txnt, "RFUND"));
            Assert.Contains(run.Mails, m => m.StartsWith("ICBC订单申请退款") && m.Contains(deal));
        }

        [Fact]
        public void IcbcSavereturnorderHoldsTheOrdersOfARefundQueryAnsweredWithCode0()
        {
            string deal = NewID("I", 10), txnt = NewOrder(deal, "V", "", "CFROM", "ICBC");
            Icbc("icbcb2c.refund.query", IcbcHead("0") + "<body><refund_list><refund><order_id>" + deal + "</order_id></refund></refund_list></body>");

            JobRun run = IcbcRun("Order", "savereturnorder");

            Ok(run);
            Assert.NotNull(Prop(txnt, "HBACK"));
            Assert.DoesNotContain(run.Mails, m => m.StartsWith("ICBC拉单出错"));
        }

        [Fact]
        public void IcbcSendGoodSendsTheWaybillOfTheOrder()
        {
            // The order is shipped (status Y) with waybill SF123. SLEND "SFE" is expected to
            // become logistics company 0000000605, while the ReCompleted test pins "YDA" to
            // 0000000609.
            string deal = NewID("I", 10), txnt = NewOrder(deal, "Y", "SF123", "CFROM", "ICBC", "SLEND", "SFE");
            Icbc("icbcb2c.order.detail", IcbcOrder(deal, "X"));
            Icbc("icbcb2c.order.sendmess", IcbcHead("0"));

            // sendGood takes the ERP order number, not ICBC's. It reads CREFE for the ICBC order
            // id and ohtdat for shipping_time.
            JobRun run = IcbcRun("Order", "sendGood", txnt);

            Ok(run);
            Assert.Contains("<order_id>" + deal + "</order_id><logistics_company>0000000605</logistics_company><shipping_code>SF123</shipping_code><shipping_time>2026-12-02 09:30:00</shipping_time>",
                ReqData(run, "icbcb2c.order.sendmess"));
            Assert.Contains("标记发货成功|", run.Log);
        }

        [Fact]
        public void IcbcReCompletedShipsTheShippedOrdersStillWaitingAtICBC()
        {
            string deal = NewID("I", 10);
            NewOrder(deal, "Y", "SF456", "CFROM", "ICBC", "SLEND", "YDA");
            IcbcList(deal);
            Icbc("icbcb2c.order.detail", IcbcOrder(deal, "X"));
            Icbc("icbcb2c.order.sendmess", IcbcHead("0"));

            // The parameter is "x". The order is listed at ICBC and already shipped in the ERP, so
            // the job must send its waybill again with sendmess.
            JobRun run = IcbcRun("Order", "ReCompleted", "x");

            Ok(run);
            Assert.Contains("<logistics_company>0000000609</logistics_company><shipping_code>SF456</shipping_code>", ReqData(run, "icbcb2c.order.sendmess"));
        }

        [Fact]
        public void IcbcUpdateOnhandSendsTheStockLessTheBuffer()
        {
            string style = NewStyle(6);
            // The ICBC product id P77 is kept as the mall SKU and no ware id is given, so
            // product_sku_id is sent empty.
            Kept("ICBC", style + "0101", "P77");
            Icbc("icbcb2c.storage.modify", IcbcHead("0"));

            JobRun run = IcbcRun("Product", "UpdateOnhand", style);

            Ok(run);
            // The storage sent is 4, which is onhand 6 less 2. A successful update logs status "Y"
            // under channel 41.
            Assert.Contains("<product_id>P77</product_id><product_sku_id></product_sku_id><product_code>" + style + "0101</product_code><storage>4</storage>", ReqData(run, "icbcb2c.storage.modify"));
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 41 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void IcbcUpdateOnhandOfASkuICBCDoesNotKnowIsOnlyLogged()
        {
            string skun = NewStyle(6) + "0101";
            // No SKU is kept for ICBC, and the modify call fails with ICBC's
            // could-not-identify-SKU message.
            Icbc("icbcb2c.storage.modify", IcbcHead("1", "第1个product节点:商品ID、SKUID、商户编码的值有误，无法确定唯一的SKU记录"));

            JobRun run = IcbcRun("Product", "UpdateOnhand", skun);

            Ok(run);
            // The failure is logged as "F" in um_invylog and written to the run log. It must
            // produce no mail.
            Assert.Equal("F", Scalar("select status from um_invylog where channel = 41 and skun = @k", "@k", skun));
            Assert.Contains(run.Log, l => l.StartsWith("更新:" + skun + "失败,商城上找不到该SKU"));
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void IcbcDownskunAsksForTheProductsListedToday()
        {
            Icbc("icbcb2c.product.list", IcbcHead("0"));

            JobRun run = IcbcRun("Product", "DownloadSku", "x");

            Ok(run);
            // Only the date part of put_time_to is checked against today, so any time of day is
            // accepted.
            Assert.Contains("<put_time_to>" + DateTime.Now.ToString("yyyy-MM-dd"), ReqData(run, "icbcb2c.product.list"));
        }

        #endregion
    }
}
