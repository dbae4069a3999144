/*
 * Runs the AliExpress and 1688 sync jobs end to end through Run, then checks the job's status, log
 * lines, mails, recorded HTTP calls and the database rows it wrote. Before each run, a test seeds
 * rows with Exec and registers each remote API's answer with Answer; the answers must be set
 * before Run, because the job reads them while it runs. Where one key gets several answers, they
 * are handed out in order, for example a page of data followed by an empty page that ends paging.
 * Every test makes fresh ids (NewOrderId, NewId, NewCode) and asserts only by those ids, so rows
 * that other tests leave in the shared database don't get in the way. Helper methods build the
 * answer JSON (orders, offers, trades, attributes) and read the requests back (Form, Field, Call,
 * CallsTo).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of AliExpress (orders, products) run from the start against the stand-ins.
    /// </summary>
    public class AliExpressJobTests
    {
        // AliExpress's open platform: one path an API, the app key last; the calls name no method.
        private const string AeHost = "hzapi.alibaba.com";

        /// <summary>
        /// Builds an AliExpress API path with the API name between slashes. Call relies on those
        /// slashes when it picks calls by "/" + api + "/".
        /// </summary>
        private static string Ae(string api)
        {
            return "/openapi/param2/1/aliexpress.open/" + api + "/YOUR_APP_KEY";
        }

        private static string NewOrderId()
        {
            // Makes a 12-character mall order id: "80", then a new Guid's hash masked to 30 bits.
            // The mask keeps the value non-negative and at most 1073741823, so D10 always gives
            // exactly ten digits.
            return "80" + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF).ToString("D10");
        }

        /// <summary>
        /// The list holds one order waiting for the seller to ship. Its detail has one line of 2
        /// pieces at 10000 cents (100.00) each, no freight and one buyer message. The test expects
        /// the line saved at 92, the price net of the commission, and the message written to the
        /// order's log.
        /// </summary>
        [Fact]
        public void DownloadSavesTheOrderWaitingForShipmentNetOfTheCommissionWithTheBuyersMessage()
        {
            string oid = NewOrderId(), sku = NewCode("A", 14);
            // orderId is put in unquoted, as a JSON number. The product entry's childId is "1"
            // followed by the order id, and the detail's child order further down carries that
            // same id.
            string list = "{\"totalItem\":1,\"orderList\":[{\"orderId\":" + oid + ",\"orderStatus\":\"WAIT_SELLER_SEND_GOODS\",\"productList\":[{\"childId\":1" + oid + ",\"logisticsType\":\"CAINIAO_STANDARD\",\"sendGoodsOperator\":\"SELLER_SEND_GOODS\"}]}]}";
            Answer(AeHost, Ae("api.findOrderListQuery"), "_", list);
            Answer(AeHost, Ae("api.findOrderById"), "_", "{\"id\":" + oid + ",\"receiptAddress\":{\"country\":\"US\",\"city\":\"Austin\",\"province\":\"Texas\",\"detailAddress\":\"1 Main St\",\"contactPerson\":\"Ann Lee\",\"zip\":\"78701\",\"mobileNo\":\"5125550100\"},"
                + "\"buyerInfo\":{\"email\":\"ann@example.com\",\"loginId\":\"ann1\"},\"orderAmount\":{\"cent\":20000},\"logisticsAmount\":{\"cent\":0},\"orderMsgList\":[{\"content\":\"Gift wrap, please\"}],"
                + "\"childOrderList\":[{\"id\":1" + oid + ",\"skuCode\":\"" + sku + "\",\"productCount\":2,\"productPrice\":{\"cent\":10000},\"initOrderAmt\":{\"cent\":20000}}]}");

            // Download is run without a para. It reads the list answer and the detail answer
            // registered above.
            JobRun run = Run("AliExpress", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The saved ERP order is found through its CREFE property, which holds the mall order
            // id. The checks after it read other properties of that ERP id.
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @o", "@o", oid);
            Assert.Equal("ALIEXPRESS", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            // SLEST is expected to be WYW. The JST download test below expects the same value for
            // its order.
            Assert.Equal("WYW", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SLEST'", "@id", id));
            // The row is compared whole: SKU, quantity 2 and net unit price 92 for the 100.00 paid
            // per piece. This is the same 92-in-100 ratio the JST download expects (46 for 50).
            Assert.Equal(new object[] { sku, 2, 92m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // Exactly one log row of the order must hold the buyer's message, after a fixed
            // prefix.
            Assert.Equal(1L, Scalar("select count(*) from esordl where oltxnt = @id and olrmrk = @r", "@id", id, "@r", "订单备注：Gift wrap, please"));
        }

        // An ERP order of AliExpress for the mall order, with its status and express number.
        private static string ErpOrder(string oid, string status, string expressNo)
        {
            // NewCode gives a fresh ERP id beginning GIOCN, so the order later found by CREFE is
            // this test's order and not a leftover.
            string id = NewCode("GIOCN", 12);
            // The header keeps the order status in ohstat and the express number in ohtinv. The
            // shipping tests vary these two values.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM marks the order as AliExpress's and CREFE ties it to the mall order id.
            // HandleCancelOrder and the JST cancel job reach the ERP order through that link.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CFROM', 'ALIEXPRESS'), (@id, 'CREFE', @o)", "@id", id, "@o", oid);
            return id;
        }

        private static string Prop(string id, string prop)
        {
            // A property the order lacks reads as null. The cancel tests assert NotNull on CANCL
            // and HBACK against this.
            return (string)Scalar("select oivalu from esordi where oitxnt = @id and oiprop = @p", "@id", id, "@p", prop);
        }

        /// <summary>
        /// Each of these steps must end with status F, a log line containing not supported, and no
        /// remote call at all. para is passed as given, for the steps that take an order id.
        /// </summary>
        [Theory]
        [InlineData("Cancel", "")]
        [InlineData("ClearSendGood", "")]
        [InlineData("GotAPayment", "GIOCN1")]
        [InlineData("Refund", "")]
        [InlineData("SaveOrder", "")]
        [InlineData("VerifyOrder", "GIOCN1")]
        public void OrderStepsAliExpressLacksFailTheRow(string method, string para)
        {
            JobRun run = Run("AliExpress", "Order", method, para);

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains("not supported"));
            // No answer is registered in this test, so an empty call list also shows that the step
            // stopped before reaching the platform.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void SendGoodShipsTheWholeOrderWithItsTrackingNumber()
        {
            // The ERP order is already shipped (Y) with an express number. sendGood gets the ERP
            // id and reaches the mall order through CREFE.
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00123456789");
            Answer(AeHost, Ae("api.sellerShipment"), "_", "{\"success\": true}");

            JobRun run = Run("AliExpress", "Order", "sendGood", id);

            Assert.Equal("Y", run.Status);
            // Call fails the test unless exactly one sellerShipment was made. Form decodes the
            // body so that plain field values can be searched.
            string body = Form(Call(run, "api.sellerShipment"));
            Assert.Contains("outRef=" + oid, body);
            Assert.Contains("serviceName=CAINIAO_STANDARD", body);
            Assert.Contains("logisticsNo=LP00123456789", body);
            // The count of 1 requires exactly one log row holding the done text followed by the
            // express number.
            Assert.Equal(1L, Scalar("select count(*) from esordl where oltxnt = @id and olrmrk = '自动发货完成LP00123456789'", "@id", id));
        }

        [Fact]
        public void CompletedOfAnOrderWithoutExpressNumberWaitsForIt()
        {
            // The order is shipped (Y) but has an empty express number.
            string id = ErpOrder(NewOrderId(), "Y", "");

            JobRun run = Run("AliExpress", "Order", "Completed", id);

            // Completed must log the retry message with the F mark and call nothing, leaving the
            // order for a later run.
            Assert.Contains("没有快递号码,稍后重试|F", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void ReCompletedShipsTheWaitingOrdersAlreadyShippedInTheErp()
        {
            // Two mall orders, both waiting on AliExpress. In the ERP one is shipped (Y) and the
            // other is still being picked (P).
            string shipped = NewOrderId(), picking = NewOrderId();
            ErpOrder(shipped, "Y", "LP00999999999");
            ErpOrder(picking, "P", "LP00888888888");
            // One list answer names both orders as waiting for shipment, each with the logistics
            // type to ship by.
            Answer(AeHost, Ae("api.findOrderListQuery"), "_", "{\"totalItem\":2,\"orderList\":[" + string.Join(",", new[] { shipped, picking }.Select(o =>
                "{\"orderId\":" + o + ",\"orderStatus\":\"WAIT_SELLER_SEND_GOODS\",\"productList\":[{\"logisticsType\":\"CAINIAO_STANDARD\"}]}")) + "]}");
            Answer(AeHost, Ae("api.sellerShipment"), "_", "{\"success\":true}");

            JobRun run = Run("AliExpress", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            // Call's Single means only the shipped order may be sent. A shipment of the picking
            // order would be a second sellerShipment call and would fail this line.
            Assert.Contains("outRef=" + shipped, Form(Call(run, "api.sellerShipment")));
        }

        [Fact]
        public void HandleCancelOrderTakesThePickedOrderBackAndHoldsIt()
        {
            // A picked order (P) with no express number yet.
            string oid = NewOrderId(), id = ErpOrder(oid, "P", "");

            // HandleCancelOrder takes the mall order id, not the ERP id, and finds the ERP order
            // through CREFE.
            JobRun run = Run("AliExpress", "Order", "HandleCancelOrder", oid);

            Assert.Equal("Y", run.Status);
            // Status goes from P to V, and both CANCL and HBACK must be set: the order is taken
            // back and held.
            Assert.Equal("V", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.NotNull(Prop(id, "CANCL"));
            Assert.NotNull(Prop(id, "HBACK"));
        }

        // The JST relay: its queries through the Qimen router (GET), its other calls posted to its own API.
        private const string QmHost = "a1q40taq0j.api.taobao.com", JstHost = "open.erp321.com", JstPath = "/api/open/query.aspx";

        private static string JstOrders(params string[] orders)
        {
            // Wraps JST order objects as one page of the relay's query answer with has_next false
            // and issuccess true. An empty call gives an empty last page.
            return "{\"response\":{\"has_next\":false,\"issuccess\":true,\"orders\":[" + string.Join(",", orders) + "]}}";
        }

        [Fact]
        public void JstDownloadCancelOrderMailsThatAShippedOrderWasCancelled()
        {
            // The ERP order is already shipped (Y) when the relay reports it cancelled.
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00123");
            // Calls through the router are keyed by their method name rather than "_", because
            // those calls name a method.
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders("{\"so_id\":\"" + oid + "\"}"));

            JobRun run = Run("AliExpress", "Order", "JstDownloadCancelOrder");

            Assert.Equal("Y", run.Status);
            // The single jst.orders.query call must carry status=Cancelled in its query string.
            Assert.Contains("status=Cancelled", (string)run.CallsTo("jst.orders.query").Single()["query"]);
            Assert.NotNull(Prop(id, "CANCL"));
            // A shipped order keeps status Y. It is only marked CANCL, and a mail naming its ERP
            // id reports the cancellation.
            Assert.Equal("Y", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains(run.Mails, m => m.Contains("订单被取消") && m.Contains(id));
        }

        [Fact]
        public void JstDownloadOrderSavesTheConfirmedOrderOnceNetOfTheCommission()
        {
            string oid = NewOrderId(), sku = NewCode("A", 14);
            // One confirmed order: 2 pieces of one SKU at 50, 100 paid, no discount and no
            // freight.
            string order = "{\"so_id\":\"" + oid + "\",\"shop_status\":\"WAIT_SELLER_SEND_GOODS\",\"receiver_state\":\"Texas\",\"receiver_city\":\"Austin\",\"receiver_address\":\"1 Main St\","
                + "\"receiver_name\":\"Ann Lee\",\"receiver_mobile\":\"5125550100\",\"receiver_phone\":\"\",\"shop_buyer_id\":\"ann1\",\"pay_amount\":100,\"free_amount\":0,\"freight\":0,"
                + "\"items\":[{\"sku_id\":\"" + sku + "\",\"price\":50,\"qty\":2,\"amount\":100}]}";
            // The first query gets the order and the second gets an empty page. The job must ask
            // exactly twice, and it saves the order once.
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders(order), JstOrders());
            // The relay's detail adds the country and the zip (given with its four-digit
            // extension) and each item's warehouse.
            Answer(JstHost, JstPath, "orders.single.query", "{\"orders\":[{\"receiver_country\":\"US\",\"receiver_zip\":\"78701-1234\",\"items\":[{\"sku_id\":\"" + sku + "\",\"send_warehouse\":\"0\"}]}]}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadOrder");

            Assert.Equal("Y", run.Status);
            Assert.Equal(2, run.CallsTo("jst.orders.query").Count);
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @o", "@o", oid);
            // The customer is kept as the buyer id with a fixed mail domain appended.
            Assert.Equal("ann1@selbevo.com", Scalar("select ohcust from esordh where ohtxnt = @id", "@id", id));
            // The net price is 46 for a piece sold at 50, the same 92 in 100 that the AliExpress
            // download expects.
            Assert.Equal(new object[] { sku, 2, 46m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal("WYW", Prop(id, "SLEST"));
        }

        // An order waiting for shipment, paid 60 with 30 free and a freight of 20, of the lines given.
        private static string JstOrder(string oid, string items)
        {
            return "{\"so_id\":\"" + oid + "\",\"shop_status\":\"WAIT_SELLER_SEND_GOODS\",\"receiver_state\":\"Texas\",\"receiver_city\":\"Austin\",\"receiver_address\":\"1 Main St\","
                + "\"receiver_name\":\"Ann Lee\",\"receiver_mobile\":\"5125550100\",\"receiver_phone\":\"\",\"shop_buyer_id\":\"ann1\",\"pay_amount\":60,\"free_amount\":30,\"freight\":20,"
                + "\"items\":[" + items + "]}";
        }

        [Fact]
        public void JstDownloadOrderWhoseLinesMeetTheTotalOnlyAfterRoundingKeepsTheirPrices()
        {
            string oid = NewOrderId(), sku1 = NewCode("A", 14), sku2 = NewCode("A", 14);
            // Two lines: 50 (2 at 25) and 10 (1 at 10), summing to 60, the pay_amount. There is 30
            // free and 20 freight.
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders(JstOrder(oid, "{\"sku_id\":\"" + sku1 + "\",\"price\":25,\"qty\":2,\"amount\":50},{\"sku_id\":\"" + sku2 + "\",\"price\":10,\"qty\":1,\"amount\":10}")), JstOrders());
            // The detail supplies the country, so the job asks for it only once.
            Answer(JstHost, JstPath, "orders.single.query", "{\"orders\":[{\"receiver_country\":\"US\",\"receiver_zip\":\"78701\",\"items\":[]}]}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadOrder");

            Assert.Equal("Y", run.Status);
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @o", "@o", oid);
            // Rows are sorted with sku1 first (odskun = @k desc puts the true row first) and
            // rounded to two places before the comparison. The expected values fit this
            // arithmetic: 60 paid less 20 freight leaves 40; shared by line amount (50 and 10 of
            // 60) that is 33.33 and 6.67; per piece 16.67 and 6.67; times 0.92 that is 15.33 and
            // 6.13.
            Assert.Equal(new object[] { 15.33m, 6.13m }, Rows("select odfpri from esordd where odtxnt = @id order by odskun = @k desc", "@id", id, "@k", sku1).Rows.Cast<DataRow>().Select(r => Math.Round((decimal)r[0], 2)).Cast<object>().ToArray());
        }

        [Fact]
        public void JstDownloadOrderAsksTheRelayAgainForTheOrderWhoseDetailLacksTheCountry()
        {
            string oid = NewOrderId();
            // One line of 60 at 1 piece, so the totals agree and only the country is missing.
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders(JstOrder(oid, "{\"sku_id\":\"" + NewCode("A", 14) + "\",\"price\":60,\"qty\":1,\"amount\":60}")), JstOrders());
            // The first detail answer has no receiver_country. The second, given in order, has US.
            Answer(JstHost, JstPath, "orders.single.query", "{\"orders\":[{\"receiver_zip\":\"78701\",\"items\":[]}]}", "{\"orders\":[{\"receiver_country\":\"US\",\"receiver_zip\":\"78701\",\"items\":[]}]}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadOrder");

            Assert.Equal("Y", run.Status);
            List<JObject> details = run.CallsTo("orders.single.query");
            // Exactly two detail calls: the job asks again once and then has the country.
            Assert.Equal(2, details.Count);
            // Both calls must ask for this same order, its id placed in so_ids as a JSON number.
            Assert.All(details, c => Assert.Contains("\"so_ids\":[" + oid + "]", (string)c["body"]));
        }

        [Fact]
        public void JstDownloadOrderEndsWhenTheDetailOfAnOrderOnPageTwoStaysClosed()
        {
            // closed is the relay's answer for an order it reports as closed.
            string oid = NewOrderId(), closed = "{\"code\":0,\"msg\":\"订单已关闭\"}";
            // Three query pages: an empty one with has_next true, then one holding the order, then
            // an empty last page.
            Answer(QmHost, "/router/qm", "jst.orders.query", "{\"response\":{\"has_next\":true,\"issuccess\":true,\"orders\":[]}}",
                JstOrders(JstOrder(oid, "{\"sku_id\":\"" + NewCode("A", 14) + "\",\"price\":60,\"qty\":1,\"amount\":60}")), JstOrders());
            // The relay answers the order closed however it is asked.
            Answer(QmHost, "/router/qm", "orders.single.query", closed);
            // The direct relay API gets the same closed answer, so neither way of asking ever
            // yields the detail.
            Answer(JstHost, JstPath, "orders.single.query", closed);

            JobRun run = Run("AliExpress", "Order", "JstDownloadOrder");

            Assert.Equal("Y", run.Status);
            // The job must ask for the closed order's detail exactly six times in all and then
            // stop. It still ends with Y instead of looping.
            Assert.Equal(6, run.CallsTo("orders.single.query").Count);
        }

        [Fact]
        public void JstDownloadSourceOrderAsksTheRelayForTheSourceOrder()
        {
            // The answer carries only issuccess true.
            Answer(QmHost, "/router/qm", "jst.orders.source.query", "{\"response\":{\"issuccess\":true}}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadSourceOrder");

            Assert.Equal("Y", run.Status);
            // The job runs without a para and must still put that one so_ids value into its query.
            Assert.Contains("so_ids=700660797801365", (string)run.CallsTo("jst.orders.source.query").Single()["query"]);
        }

        /// <summary>
        /// Each job posts a fixed body to its relay API, compared whole against the expected text.
        /// </summary>
        [Theory]
        [InlineData("JstPrintExpress", "stock.upload.plate", "[{\"shop_id\":\"10110059\",\"qty\":\"82\"}]")]
        [InlineData("testFunc", "logisticscompany.query", "{\"page_index\":\"3\"}")]
        public void JstJobsPostTheirFixedQueryToTheRelay(string method, string api, string body)
        {
            Answer(JstHost, JstPath, api, "{\"code\":0}");

            JobRun run = Run("AliExpress", "Order", method);

            Assert.Equal("Y", run.Status);
            // The body of the single call must equal the fixed text exactly.
            Assert.Equal(body, (string)run.CallsTo(api).Single()["body"]);
        }

        [Fact]
        public void JstJobsSignTheRelayQueryWithItsKeysInOrder()
        {
            Answer(JstHost, JstPath, "logisticscompany.query", "{\"code\":0}");

            JobRun run = Run("AliExpress", "Order", "testFunc");

            string query = (string)run.CallsTo("logisticscompany.query").Single()["query"];
            // The timestamp is read back from the query because the job chooses it at call time.
            // Group 2 holds its digits.
            string ts = System.Text.RegularExpressions.Regex.Match(query, @"(^|&)ts=(\d+)").Groups[2].Value;
            // The job's instance provides the partner id, token and key that the sign must be
            // built from.
            UnionMallSync.AliExpress.JST_AliexpressAPI api = UnionMallSync.AliExpress.JST_AliexpressAPI.Instance;
            // The expected sign is MD5 over this concatenation, UTF-8 encoded: the method,
            // partnerID, "token" and the token, "ts" and the timestamp, then partnerKey.
            byte[] md5 = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(
                "logisticscompany.query" + api.partnerID + "token" + api.token + "ts" + ts + api.partnerKey));
            // Lowercase hex, two digits per byte. The trailing & shows the sign ends there and
            // another field follows it.
            Assert.Contains("sign=" + string.Concat(md5.Select(b => b.ToString("x2"))) + "&", query);
        }

        [Fact]
        public void JstCompletedOrderMarksTheOrderSentThroughTheRelay()
        {
            // A shipped ERP order with express number LP00777.
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00777");
            // The answer nests the platform's shipment result, result_success true, inside datas.
            Answer(JstHost, JstPath, "orders.sent.plate", "{\"datas\":[{\"data\":{\"aliexpress_logistics_sellershipmentfortop_response\":{\"result_success\":true}}}]}");

            JobRun run = Run("AliExpress", "Order", "JstCompletedOrder", id);

            Assert.Equal("Y", run.Status);
            // The success line names the ERP id and ends with the | mark.
            Assert.Contains("自动发货成功，订单：" + id + "|", run.Log);
            string body = (string)run.CallsTo("orders.sent.plate").Single()["body"];
            // The body posted to orders.sent.plate must carry the mall order id, the express
            // number and the CAINIAO_STANDARD service.
            Assert.Contains("\"so_id\":\"" + oid + "\"", body);
            Assert.Contains("\"l_id\":\"LP00777\"", body);
            Assert.Contains("\"service_name\":\"CAINIAO_STANDARD\"", body);
        }

        // A form body as the mall read it.
        private static string Form(JObject call)
        {
            // + is turned into a space before unescaping, so a plus that was sent escaped as %2B
            // comes out as +, not as a space.
            return Uri.UnescapeDataString(((string)call["body"]).Replace('+', ' '));
        }

        // The one call of an API.
        private static JObject Call(JobRun run, string api)
        {
            // Matching "/api/" with its slashes keeps one API from matching another whose name
            // merely contains it. Single fails the test on zero or on several calls.
            return run.Calls.Single(c => ((string)c["path"]).Contains("/" + api + "/"));
        }

        // A style for AliExpress: colour 01 红色 in S (10 in stock) and M (3), sold at 199, 50x40x5 cm, in the
        // ERP category that the mall's category 200000345 (keyword dress) stands for, titled "Red dress".
        private static string AeStyle()
        {
            // A fresh style code and a fresh ERP category keep this style's rows apart from those
            // of other tests.
            string style = NewCode("E", 10), cate = NewCode("C", 8);
            // Tag price 299, sale price 199, package 50x40x5 and gross weight 0.5.
            Exec("insert into um_style (style, defaultcolr, oriprice, price, slength, swidth, sheight, sgrossweight) values (@s, '01', 299, 199, 50, 40, 5, 0.5)", "@s", style);
            // Each SKU code is the style plus colour and size ids: 0101 is S with 10 on hand, and
            // 0102 is M with 3.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'S', 10), (@s || '0102', @s, '01', '红色', '02', 'M', 3)", "@s", style);
            Exec("insert into um_category (site, categoryid) values ('ALIEXPRESS', @c)", "@c", cate);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('ALIEXPRESS', @s, @c)", "@s", style, "@c", cate);
            // Maps the ERP category to mall category 200000345 with keyword dress. UploadProduct
            // must send both.
            Exec("insert into um_categorymap (site, cateid, cagid, keyword) values ('AliExpress', @c, '200000345', 'dress')", "@c", cate);
            // The Title setting gives the subject that UpdateInvy sends.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('ALIEXPRESS', @s, 'Title', 'Red dress')", "@s", style);
            return style;
        }

        // Runs a product job of the style in a working folder of its own, where the style's picture folder
        // C:\Aliexpressfile\MainProduct\<style> is there already as MONO_IOMAP reads it: Mono makes a new one
        // under its name with backslashes (which the build's globs then trip over) and can't find it after.
        private static JobRun RunInFolder(string method, string style)
        {
            // The working folder is shared by every run and stays after it. CreateDirectory leaves
            // an existing folder as it is.
            string dir = Directory.GetCurrentDirectory(), work = Path.Combine(Path.GetTempPath(), "unionmallsync-aliexpress");
            Directory.CreateDirectory(Path.Combine(work, "C:/Aliexpressfile/MainProduct/" + style));
            // The current directory belongs to the whole process, so finally restores it even if
            // Run throws, and later tests don't start in the wrong folder.
            Directory.SetCurrentDirectory(work);
            try
            {
                return Run("ALiExpress", "Product", method, style);
            }
            finally
            {
                Directory.SetCurrentDirectory(dir);
            }
        }

        // The category's attributes: its colour and size (SKU properties) and a brand.
        private static void AeAttributes()
        {
            // Colour (14) and size (5) are marked sku true. Brand (2) is not, is required, and has
            // a single value. Red is 771, S is 100014064 and M is 361386, the ids UpdateInvy
            // sends.
            Answer(AeHost, Ae("api.getAttributesResultByCateId"), "_", "{\"attributes\":["
                + "{\"id\":14,\"sku\":true,\"names\":{\"zh\":\"颜色\",\"en\":\"Color\"},\"values\":[{\"id\":193,\"names\":{\"zh\":\"黑色\",\"en\":\"Black\"}},{\"id\":771,\"names\":{\"zh\":\"红色\",\"en\":\"Red\"}}]},"
                + "{\"id\":5,\"sku\":true,\"names\":{\"zh\":\"尺码\",\"en\":\"Size\"},\"values\":[{\"id\":361386,\"names\":{\"zh\":\"M\",\"en\":\"M\"}},{\"id\":100014064,\"names\":{\"zh\":\"S\",\"en\":\"S\"}}]},"
                + "{\"id\":2,\"sku\":false,\"names\":{\"zh\":\"品牌\",\"en\":\"Brand's name\"},\"required\":true,\"attributeShowTypeValue\":\"list_box\",\"values\":[{\"id\":201457533,\"names\":{\"zh\":\"示例\",\"en\":\"SELBEVO\"}}]}]}");
        }

        // The product as AliExpress lists it, on sale, with the mall's ids of the style's two SKUs.
        private static void AeProduct(string style)
        {
            // Two SKUs: 771:1 for S with 7 on AliExpress, and 771:2 for M with 0. Delivery time 7,
            // package 50x40x5, status onSelling.
            Answer(AeHost, Ae("api.findAeProductById"), "_", "{\"detail\":\"old\",\"aeopAeProductSKUs\":[{\"id\":\"771:1\",\"skuCode\":\"" + style + "0101\",\"ipmSkuStock\":7},"
                + "{\"id\":\"771:2\",\"skuCode\":\"" + style + "0102\",\"ipmSkuStock\":0}],\"deliveryTime\":7,\"promiseTemplateId\":0,\"categoryId\":200000345,\"subject\":\"old\","
                + "\"productPrice\":\"199.00\",\"imageURLs\":\"\",\"isPackSell\":false,\"productUnit\":\"100000015\",\"packageType\":false,\"packageLength\":50,\"packageWidth\":40,"
                + "\"packageHeight\":5,\"grossWeight\":\"0.500\",\"aeopAeProductPropertys\":[{\"attrNameId\":2,\"attrValueId\":201457533}],\"wsValidNum\":30,\"productStatusType\":\"onSelling\"}");
        }

        // The style on AliExpress: its product id kept as the mall's SKU and item of the style.
        private static string Listed(string style)
        {
            // A product id: "32" and then at least nine digits from a masked Guid hash.
            string product = "32" + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF).ToString("D9");
            // One product id is kept as both the style's SKU and the style's item on the mall, so
            // the jobs find the product from the style.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values ('ALIEXPRESS', @s, @s, @p, @p)", "@s", style, "@p", product);
            return product;
        }

        [Fact]
        public void LoadInvyKeepsTheStockOnSaleOfEachSkuOfTheProducts()
        {
            // site is a fresh channel code, so the stock rows asserted belong only to this run.
            string style = NewCode("E", 10), site = NewCode("S", 6);
            Listed(style);
            AeProduct(style);

            // LoadInvy takes the channel as its para.
            JobRun run = Run("ALiExpress", "Product", "LoadInvy", site);

            Assert.Equal("Y", run.Status);
            // Products listed by other tests in the shared table get this same single answer, so
            // the job may read several. Counting the reads keeps the check exact.
            int products = run.Calls.Count(c => ((string)c["path"]).Contains("api.findAeProductById"));
            // Each answer gives the first SKU 7 on sale, so its quantity is 7 times the number of
            // products read, for example 14 after two.
            Assert.Equal(7 * products, Scalar("select quantity from um_onsaleinvy where channel = @c and skuid = @k", "@c", site, "@k", style + "0101"));
        }

        [Fact]
        public void UpdateCategoryKeepsTheCategoryTreeUnderTheirShortIds()
        {
            // Nine-digit ids: a leading digit and eight more. The checks below expect them kept
            // without the first digit.
            string parent = "2" + new Random().Next(10000000, 99999999), leaf = "3" + new Random().Next(10000000, 99999999);
            // Builds a list answer of one category with Chinese and English names, marked leaf or
            // not.
            Func<string, string, string> list = (id, leafs) => "{\"aeopPostCategoryList\":[{\"id\":" + id + ",\"names\":{\"zh\":\"类" + id + "\",\"en\":\"Women's " + id + "\"},\"isleaf\":" + leafs + "}]}";
            // Each category asked for is first checked with the shoes' category (311).
            Answer(AeHost, Ae("api.getChildrenPostCategoryById"), "_", "{}", list(parent, "false"), "{}", list(leaf, "true"), "{}");

            // UpdateCategory takes a para that this test does not otherwise use.
            JobRun run = Run("ALiExpress", "Product", "UpdateCategory", "x");

            Assert.Equal("Y", run.Status);
            // Exactly ten calls are expected, written as 8 + 2.
            Assert.Equal(8 + 2, run.Calls.Count);
            // The leaf's parent is kept as the parent's short id, and the parent itself hangs
            // under 00000343.
            Assert.Equal(parent.Substring(1), Scalar("select parentid from um_category where site = 'ALIEXPRESS' and categoryid = @c", "@c", leaf.Substring(1)));
            Assert.Equal("00000343", Scalar("select parentid from um_category where site = 'ALIEXPRESS' and categoryid = @c", "@c", parent.Substring(1)));
            // The English name is kept without the 's, so Women's X becomes Women X.
            Assert.Equal("Women " + leaf, Scalar("select nameen from aliexpress_category where cateid = @c", "@c", leaf));
        }

        [Fact]
        public void UpdatePropertiesKeepsTheAttributesThatAreNoSkuPropertiesWithTheirEnglishNames()
        {
            // A full nine-digit id and its short form without the first digit.
            string full = "2" + new Random().Next(10000000, 99999999), shortId = full.Substring(1);
            // um_category knows the category only by its short id. aliexpress_category maps that
            // short id to the full id.
            Exec("insert into um_category (site, categoryid, categoryname) values ('ALIEXPRESS', @c, '连衣裙')", "@c", shortId);
            Exec("insert into aliexpress_category (cateid, shortid) values (@f, @c)", "@f", full, "@c", shortId);
            AeAttributes();

            JobRun run = Run("ALiExpress", "Product", "UpdateProperties", "x");

            Assert.Equal("Y", run.Status);
            // The attribute request must carry the full id as cateId.
            Assert.Contains(run.Calls, c => ((string)c["path"]).Contains("api.getAttributesResultByCateId") && Form(c).Contains("cateId=" + full));
            // Only attribute 2 is kept. Colour and size, marked sku, are left out.
            Assert.Equal("2", Scalar("select string_agg(propertyid, ',') from um_property where site = 'ALIEXPRESS' and categoryid = @c", "@c", shortId));
            // The brand's single value is kept as its option.
            Assert.Equal("201457533", Scalar("select optionid from um_propertyoption where site = 'ALIEXPRESS' and categoryid = @c", "@c", shortId));
            // The English name goes into a resource row keyed by the property id, with the 's
            // dropped.
            Assert.Equal("Brand name", Scalar("select lrlval from eslres1 where lrlkey = 'ALIEXPRESS_PROPERTY_NAME_2'"));
        }

        [Fact]
        public void UpdateOnhandOfAStyleNotOnAliExpressOnlySaysSo()
        {
            // The style exists in the ERP but has no unskun row for AliExpress.
            string style = AeStyle();

            JobRun run = Run("ALiExpress", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // The job logs that the style has no matching AliExpress SKU and calls nothing.
            Assert.Contains(style + "系统没有匹配全球速卖通sku|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void UpdateInvySendsTheProductAgainWithTheSkusStockAndPutsItOnSale()
        {
            // The style is listed as product on AliExpress, which lists two SKUs.
            string style = AeStyle(), product = Listed(style);
            AeProduct(style);
            AeAttributes();
            // The edit answer echoes the product id.
            Answer(AeHost, Ae("api.editAeProduct"), "_", "{\"success\":true,\"productId\":" + product + "}");
            Answer(AeHost, Ae("api.onlineAeProduct"), "_", "{\"success\":true}");

            // The job runs in its own folder, for the reason given at RunInFolder.
            JobRun run = RunInFolder("updateInvy", style);

            Assert.Equal("Y", run.Status);
            string edit = Form(Call(run, "api.editAeProduct"));
            Assert.Contains("productId=" + product, edit);
            // The S SKU goes out with the ERP's 10 on hand instead of AliExpress's 7, with
            // skuStock true and red as value 771.
            Assert.Contains("\"ipmSkuStock\":10,\"skuStock\":true,\"aeopSKUProperty\":[{\"propertyValueId\":771,", edit);
            // The M SKU goes with size value 361386 and its own SKU code.
            Assert.Contains("{\"propertyValueId\":361386,\"skuPropertyId\":5}],\"skuCode\":\"" + style + "0102\"", edit);
            // deliveryTime and packageLength are sent as 5 and 47, not the product's 7 and the
            // style's 50.
            Assert.Contains("deliveryTime=5&", edit);
            Assert.Contains("packageLength=47&", edit);
            // The subject comes from the style's Title setting, not from the product's old
            // subject.
            Assert.Contains("subject=Red dress&", edit);
            // After the edit, the product is put online by its id.
            Assert.Contains("productIds=" + product, Form(Call(run, "api.onlineAeProduct")));
            // The stock log on channel 42 must hold 13, the ERP's 10 + 3, over the style's SKUs
            // with status Y.
            Assert.Equal(13L, Scalar("select sum(qty) from um_invylog where channel = 42 and skun like @s || '%' and status = 'Y'", "@s", style));
        }

        [Fact]
        public void UpdateInvyOnlySendsTheStockOfEachListedSku()
        {
            string style = AeStyle(), product = Listed(style);
            AeProduct(style);
            // The answer reports two SKUs changed.
            Answer(AeHost, Ae("api.editMutilpleSkuStocks"), "_", "{\"success\":true,\"modifyCount\":2}");

            JobRun run = Run("ALiExpress", "Product", "updateInvyOnly", style);

            Assert.Equal("Y", run.Status);
            string body = Form(Call(run, "api.editMutilpleSkuStocks"));
            // skuStocks maps AliExpress's SKU ids to the ERP stock, matched through each SKU code:
            // 771:1 (S) gets 10 and 771:2 (M) gets 3.
            Assert.Contains("skuStocks={\"771:1\":10,\"771:2\":3}", body);
            // The success line names the style.
            Assert.Contains("全球速卖通:" + style + "更新库存成功|", run.Log);
        }

        [Fact]
        public void UpdateInvyOnlyStopsRefreshingATokenThatTheRefreshItselfRefuses()
        {
            string style = AeStyle();
            Listed(style);
            AeProduct(style);
            // refused is the answer for a request whose token is not accepted. The first stock
            // edit gets it, and so does every token refresh.
            string refused = "{\"error_message\":\"Request need user authorized\"}";
            // The second stock edit succeeds, so the job can go on after the failed refresh.
            Answer(AeHost, Ae("api.editMutilpleSkuStocks"), "_", refused, "{\"success\":true,\"modifyCount\":2}");
            Answer(AeHost, "/openapi/param2/1/system.oauth2/getToken/YOUR_APP_KEY", "_", refused);

            JobRun run = Run("ALiExpress", "Product", "updateInvyOnly", style);

            Assert.Equal("Y", run.Status);
            // Between one and four refreshes. The job may try again, but it must stop refreshing a
            // token that the refresh itself refuses.
            Assert.InRange(run.Calls.Count(c => ((string)c["path"]).Contains("system.oauth2/getToken")), 1, 4);
            // The stock is still logged as updated, from the second edit answer.
            Assert.Contains("全球速卖通:" + style + "更新库存成功|", run.Log);
        }

        [Fact]
        public void UpdateInvyOnlyOfAProductWhoseSkusMatchNoStockSendsNothing()
        {
            string style = AeStyle();
            Listed(style);
            // The product's SKUs carry another style's codes, so none of them matches this style's
            // stock.
            AeProduct(NewCode("E", 10));

            JobRun run = Run("ALiExpress", "Product", "updateInvyOnly", style);

            Assert.Equal("Y", run.Status);
            // No stock edit is sent when no SKU matches.
            Assert.DoesNotContain(run.Calls, c => ((string)c["path"]).Contains("api.editMutilpleSkuStocks"));
            // The log line tells that no SKU stock matched.
            Assert.Contains("全球速卖通:" + style + "没有匹配的SKU库存|", run.Log);
        }

        [Fact]
        public void DownloadSkuEndsWhenTheRelayRefusesTheMappings()
        {
            // The relay answers issuccess false for the SKU mappings.
            Answer(JstHost, JstPath, "skumap.query", "{\"issuccess\":false,\"msg\":\"签名错误\"}");

            JobRun run = Run("ALiExpress", "Product", "DownloadSku");

            Assert.Equal("Y", run.Status);
            // One call only: the job stops instead of asking again.
            Assert.Single(run.CallsTo("skumap.query"));
            // The log line begins with the method name and the failure text and ends with the F
            // mark.
            Assert.Contains(run.Log, l => l.StartsWith("skumap.query 返回失败：") && l.EndsWith("|F"));
        }

        [Fact]
        public void UploadProductListsTheNewStyleAndKeepsItsProductId()
        {
            // A new product id: "33" and nine digits.
            string style = AeStyle(), product = "33" + new Random().Next(100000000, 999999999);
            // A material written as text, and a brand: the category's brand SELBEVO is sent for it.
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid, value) values ('ALIEXPRESS', @s, '10', '', '棉'), ('ALIEXPRESS', @s, '2', '9', 'x')", "@s", style);
            AeAttributes();
            // The post answer returns the new product id.
            Answer(AeHost, Ae("api.postAeProduct"), "_", "{\"success\":true,\"productId\":" + product + "}");

            // UploadProduct runs in its own folder, like updateInvy.
            JobRun run = RunInFolder("UploadProduct", style);

            Assert.Equal("Y", run.Status);
            string post = Form(Call(run, "api.postAeProduct"));
            // The mall category and keyword come from the category map that AeStyle set.
            Assert.Contains("categoryId=200000345&", post);
            // The price is the style's sale price 199, with two decimals.
            Assert.Contains("productPrice=199.00&", post);
            Assert.Contains("keyword=dress&", post);
            // The properties are compared whole: material 10 as text, and brand 2 sent with the
            // category's only brand value 201457533, although the style names option 9.
            Assert.Equal("[{\"attrNameId\": \"10\",\"attrValue\": \"棉\"},{\"attrNameId\": \"2\",\"attrValueId\": \"201457533\"}]", post.Split('&').Single(f => f.StartsWith("aeopAeProductPropertys=")).Substring(23));
            // A SKU with 3 in stock goes with skuStock false.
            Assert.Contains("\"ipmSkuStock\":3,\"skuStock\":false,", post);
            // The new product id is kept as the style's SKU on the mall.
            Assert.Equal(product, Scalar("select ukusku from unskun where uksite = 'ALIEXPRESS' and ukgsku = @s", "@s", style));
        }
    }
    /// <summary>
    /// The jobs of Alibaba's 1688 (orders, products, categories, properties) run from the start against the stand-ins.
    /// </summary>
    public class AlibabaJobTests
    {
        // 1688's open platform: one path an API, the app key last; the calls name no method.
        private const string AliHost = "gw.open.1688.com";

        private static string Ali(string api)
        {
            // A 1688 API path: the API's namespace path comes before the app key. CallsTo matches
            // its last part between slashes.
            return "/openapi/" + api + "/YOUR_APP_KEY";
        }

        // The calls of one API (its last part), without the token refreshes that go before each.
        private static List<JObject> CallsTo(JobRun run, string api)
        {
            return run.Calls.Where(c => ((string)c["path"]).Contains("/" + api + "/")).ToList();
        }

        private static string Form(JObject call)
        {
            // Decoded the same way as for AliExpress: + first, then the %-escapes.
            return Uri.UnescapeDataString(((string)call["body"]).Replace('+', ' '));
        }

        // One field of a form body.
        private static string Field(JObject call, string name)
        {
            // The body is split on & before unescaping, so an escaped & inside a value stays in
            // it. Single fails the test on a missing or repeated field.
            return Uri.UnescapeDataString(((string)call["body"]).Split('&').Single(f => f.StartsWith(name + "=")).Substring(name.Length + 1).Replace('+', ' '));
        }

        private static string NewId()
        {
            // Ten digits beginning with 6. The Random is seeded from a new Guid, so ids made in
            // the same instant still differ.
            return "6" + new Random(Guid.NewGuid().GetHashCode()).Next(100000000, 999999999);
        }

        // A 1688 result whose toReturn is JSON text, as the offer APIs give it.
        private static string Result(string toReturn, string more = "")
        {
            // Quotes inside toReturn are escaped, so the offer JSON travels as one JSON string.
            // more adds fields such as total ahead of it.
            return "{\"result\":{\"success\":true," + more + "\"toReturn\":\"" + toReturn.Replace("\"", "\\\"") + "\"}}";
        }

        // offer.get's answer: the offer of the style, its status, and its specs (cargo number, spec id, stock on 1688).
        private static void Offer(string offer, string style, string status, params string[] specs)
        {
            // specs come in threes: cargo number, spec id and stock. Integer division drops any
            // leftover of fewer than three.
            string children = string.Join(",", Enumerable.Range(0, specs.Length / 3).Select(i => "{\"cargoNumber\":\"" + specs[3 * i] + "\",\"specId\":\"" + specs[3 * i + 1] + "\",\"canBookCount\":" + specs[3 * i + 2] + "}"));
            // Feature 3216 carries colour 01 and feature 1398 the style code, under which the
            // tests expect the offer to be kept.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/offer.get"), "_", Result("[{\"offerId\":" + offer + ",\"offerStatus\":\"" + status + "\",\"productFeatureList\":[{\"fid\":3216,\"value\":\"01 红色\"},{\"fid\":1398,\"value\":\"" + style + "\"}],"
                + "\"skuArray\":[{\"children\":[" + children + "]}]}]"));
        }

        // A style for 1688: colour 01 红色 in S (10 in stock) and M (3), tag price 299, sold at 199, in the category with colour 3216 and size 450, listed as offer.
        private static string Style(string offer)
        {
            // A fresh style code and a random category id keep these rows apart between tests.
            string style = NewCode("A", 10), cate = new Random(Guid.NewGuid().GetHashCode()).Next(100000, 999999999).ToString();
            Exec("insert into um_style (style, defaultcolr, oriprice, price) values (@s, '01', 299, 199)", "@s", style);
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'S', 10), (@s || '0102', @s, '01', '红色', '02', 'M', 3)", "@s", style);
            Exec("insert into um_category (site, categoryid) values ('1688', @c)", "@c", cate);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('1688', @s, @c)", "@s", style, "@c", cate);
            // Colour 3216 and size 450 are the category's sales properties; only colour is flagged
            // as the colour property.
            Exec("insert into um_property (site, categoryid, propertyid, propertyname, issalesproperty, iscolorproperty) values ('1688', @c, '3216', '颜色', 'Y', 'Y'), ('1688', @c, '450', '尺码', 'Y', '')", "@c", cate);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('1688', @s, 'Title', '红色连衣裙')", "@s", style);
            // With an offer, the style is kept as listed by that offer. With null no row is
            // written, so the upload jobs list it anew.
            if (offer != null)
                Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusty) values ('1688', @s, @s, @o)", "@s", style, "@o", offer);
            return style;
        }

        [Fact]
        public void GetSkunsKeepsTheOfferOfTheStyleAndTheSpecOfEachSku()
        {
            string offer = NewId(), style = NewCode("A", 10);
            // Two specs: the style's S with 5 on 1688, and one with an empty cargo number.
            Offer(offer, style, "online", style + "0101", "sp1" + offer, "5", "", "sp2" + offer, "1");

            JobRun run = Run("Alibaba", "Product", "GetSkuns", offer);

            Assert.Equal("Y", run.Status);
            // offer.get must be asked for the offer given as para.
            Assert.Contains("offerId=" + offer, Form(CallsTo(run, "offer.get").Single()));
            // The style is kept against the offer under site 1688.
            Assert.Equal(offer, Scalar("select ukusku from unskun where uksite = '1688' and ukgsku = @s", "@s", style));
            // The SKU is kept under site 61 with its spec id, the offer and ukunum "0" for this
            // online offer. The outdated offer in DownloadSku gives "1".
            Assert.Equal(new object[] { "sp1" + offer, offer, "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = '61' and ukgsku = @k", "@k", style + "0101").Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void DownloadSkuReadsTheOffersOfEveryPageButTheDeletedOnes()
        {
            string online = NewId(), deleted = NewId(), style = NewCode("A", 10);
            // The first page lists an outdated offer and a deleted one with total 2. The second
            // answer, total 0, ends the paging.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/offer.getAllOfferList"), "_",
                Result("[{\"offerId\":" + online + ",\"offerStatus\":\"outdated\"},{\"offerId\":" + deleted + ",\"offerStatus\":\"deleted\"}]", "\"total\":2,"), "{\"result\":{\"total\":0}}");
            Offer(online, style, "outdated", style + "0101", "sp" + online, "5");

            JobRun run = Run("Alibaba", "Product", "DownloadSku", "ALL");

            Assert.Equal("Y", run.Status);
            // Two list calls: the page with offers and the empty one.
            Assert.Equal(2, CallsTo(run, "offer.getAllOfferList").Count);
            // Only the outdated offer is read. The deleted one is skipped.
            Assert.Contains("offerId=" + online, Form(CallsTo(run, "offer.get").Single()));
            Assert.Equal("1", Scalar("select ukunum from unskun where uksite = '61' and ukgsku = @k", "@k", style + "0101"));
        }

        [Fact]
        public void DownloadSkuEndsWhenAPageComesWithoutATotal()
        {
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/offer.getAllOfferList"), "_", "{\"result\":{\"success\":false}}");

            // The run goes on a task limited to 60 seconds, so a job that keeps paging fails the
            // test instead of hanging the whole run.
            Task<JobRun> job = Task.Run(() => Run("Alibaba", "Product", "DownloadSku", "ALL"));

            Assert.True(job.Wait(TimeSpan.FromSeconds(60)), "DownloadSku did not end");
            Assert.Equal("Y", job.Result.Status);
            // The page without a total ends the job after a single list call.
            Assert.Single(CallsTo(job.Result, "offer.getAllOfferList"));
        }

        [Fact]
        public void GetSkunsGoesOnWithTheLastTokenWhen1688RefusesTheRefresh()
        {
            string offer = NewId(), style = NewCode("A", 10);
            // The token refresh is answered with HTTP status 401 and an error body, written as
            // status line, blank line, body.
            Answer(AliHost, Ali("param2/1/system.oauth2/getToken"), "_", "HTTP 401\n\n{\"error_message\":\"Request need user authorized\"}");
            Offer(offer, style, "online", style + "0101", "sp1" + offer, "5");

            JobRun run = Run("Alibaba", "Product", "GetSkuns", offer);

            Assert.Equal("Y", run.Status);
            // The offer is still kept for the style, read with the token it already had.
            Assert.Equal(offer, Scalar("select ukusku from unskun where uksite = '1688' and ukgsku = @s", "@s", style));
        }

        private static JObject StockChange(JObject call)
        {
            // Reads the productStockChange form field as JSON.
            return JObject.Parse(Field(call, "productStockChange"));
        }

        [Fact]
        public void UpdateOnhandOfAStyleSendsEachSpecTheChangeToTheErpStockLessTheBuffer()
        {
            string offer = NewId(), style = Style(offer);
            // On 1688, S has 5 and M has 2. The ERP has 10 and 3.
            Offer(offer, style, "online", style + "0101", "sp1", "5", style + "0102", "sp2", "2");
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.modifyStock"), "_", "{\"success\":true}");

            JobRun run = Run("Alibaba", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            List<JObject> sent = CallsTo(run, "alibaba.product.modifyStock").Select(StockChange).ToList();
            // The changes sent are +2 and -2, that is 10 - 3 - 5 and 3 - 3 - 2, which fits a
            // buffer of 3 kept off the ERP stock. One call per spec, in SKU order.
            Assert.Equal(new[] { "sp1:2", "sp2:-2" }, sent.Select(c => c["skuStocks"][0]["skuId"] + ":" + c["skuStocks"][0]["stockChange"]));
            // Each change names the offer as its productId.
            Assert.Equal(offer, (string)sent[0]["productId"]);
            // The stock log keeps 7 for S, the ERP's 10 less the same 3.
            Assert.Equal(7, Scalar("select qty from um_invylog where channel = 61 and skun = @k and status = 'Y'", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateOnhandOfASkuSendsOnlyItsSpecTheChange()
        {
            string offer = NewId(), style = Style(offer);
            Offer(offer, style, "online", style + "0101", "sp1", "5", style + "0102", "sp2", "2");
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.modifyStock"), "_", "{\"success\":true}");

            // A SKU code as para sends only that SKU's spec: M's -2.
            JobRun run = Run("Alibaba", "Product", "UpdateOnhand", style + "0102");

            Assert.Equal("Y", run.Status);
            Assert.Equal(-2, (int)StockChange(CallsTo(run, "alibaba.product.modifyStock").Single())["skuStocks"][0]["stockChange"]);
        }

        [Fact]
        public void UpdateOnhandOfAStyleNeverListedOnlySaysSo()
        {
            // No unskun row exists for this style.
            string style = NewCode("A", 10);

            JobRun run = Run("Alibaba", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // The job logs that the style has no listing record and calls nothing.
            Assert.Contains(style + "在数据库没有上款记录|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void UpdateOnhandOfAStyleAndColourSendsTheStockOfTheStylesOffer()
        {
            string offer = NewId(), style = Style(offer);
            Offer(offer, style, "online", style + "0101", "sp1", "5", style + "0102", "sp2", "2");
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.modifyStock"), "_", "{\"success\":true}");

            // A style-and-colour code as para still leads to the style's offer.
            JobRun run = Run("Alibaba", "Product", "UpdateOnhand", style + "01");

            Assert.Equal("Y", run.Status);
            Assert.Equal(offer, (string)StockChange(CallsTo(run, "alibaba.product.modifyStock").First())["productId"]);
        }

        [Fact]
        public void UploadproductTestPostsTheFixedOfferWithTheStylesProperties()
        {
            // The style is not listed on 1688.
            string style = Style(null);
            // Property 346 is given as a text value.
            Exec("insert into um_styleproperty (site, styleid, propertyid, value) values ('1688', @s, '346', '棉')", "@s", style);
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.add"), "_", "{\"success\":true}");

            JobRun run = Run("Alibaba", "Product", "uploadproduct_test", style);

            Assert.Equal("Y", run.Status);
            string body = Form(CallsTo(run, "alibaba.product.add").Single());
            // The category id 1031890 is fixed in the job's offer.
            Assert.Contains("categoryID=1031890&", body);
            // The style's property goes in with its numeric attribute id and its text value.
            Assert.Contains("\"attributeID\": 346,", body);
            Assert.Contains("\"value\": \"棉\"", body);
        }

        // Runs a product job of the style with its pictures on the photo share \\photos.example\productphoto\<style>: colour
        // 01's views 1 to 5, where System.IO (Photos) and System.Drawing (RunDrawing) open them.
        private static JobRun RunWithPhotos(string method, string style)
        {
            // Five picture names for colour 01, views 1 to 5, in the pattern the job looks for.
            string[] names = Enumerable.Range(1, 5).Select(i => "01_1_2_" + i + "_1000_1000.jpg").ToArray();
            // Photos makes the style's folder holding these files and returns its path, which
            // finally removes.
            string share = Photos(@"\\photos.example\productphoto", style, names);
            try
            {
                // RunDrawing gets the full share paths of the pictures the job opens while Run
                // runs.
                return RunDrawing(() => Run("Alibaba", "Product", method, style), names.Select(n => @"\\photos.example\productphoto\" + style + @"\" + n).ToArray());
            }
            finally
            {
                Directory.Delete(share, true);
            }
        }

        // 1688's answers to the picture uploads: the style's album, then the picture's address.
        private static void Uploads(string style)
        {
            // The album answer gives AL plus the style as the album id.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/ibank.album.create"), "_", Result("[{\"albumId\":\"AL" + style + "\"}]"));
            // Every upload answers with the same relative url, so all five pictures get one
            // address.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/ibank.image.upload"), "_", Result("[{\"url\":\"img/ibank/" + style + ".jpg\"}]"));
        }

        [Fact]
        public void UploadproductListsTheStyleWithItsPicturesAndKeepsTheNewOffer()
        {
            // The style is not listed yet.
            string offer = NewId(), style = Style(null);
            Uploads(style);
            // offer.new returns the new offer id.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/offer.new"), "_", Result("[\"" + offer + "\"]"));
            // offer.get then reads the offer back with one spec that has 7 on 1688.
            Offer(offer, style, "online", style + "0101", "sp" + offer, "7");

            JobRun run = RunWithPhotos("uploadproduct", style);

            Assert.Equal("Y", run.Status);
            // Each of the five pictures is uploaded.
            Assert.Equal(5, CallsTo(run, "ibank.image.upload").Count);
            // The album id is kept for the style.
            Assert.Equal("AL" + style, Scalar("select pppath from um_productalbum where ppsite = '1688' and ppstyl = @s", "@s", style));
            // The offer is posted as JSON in the offer field.
            JObject sent = JObject.Parse(Field(CallsTo(run, "offer.new").Single(), "offer"));
            Assert.Equal("红色连衣裙", (string)sent["subject"]);
            // priceRanges carries the tag price 299, not the sale price 199.
            Assert.Equal("1:299.00", (string)sent["priceRanges"]);
            // Each picture address is the fixed image host joined to the url the upload returned.
            Assert.Equal(Enumerable.Repeat("http://cbu01.alicdn.com/img/ibank/" + style + ".jpg", 5), sent["imageUriList"].Select(u => (string)u));
            // On sale: 7 for S and 0 for M, that is 10 and 3 less the buffer of 3 that the
            // UpdateOnhand test shows.
            Assert.Equal(new[] { 7, 0 }, sent["skuList"].Select(k => (int)k["amountOnSale"]));
            Assert.Equal("01 红色", (string)sent["productFeatures"]["3216"]);
            // The spec read back from offer.get is kept for the S SKU under site 61.
            Assert.Equal("sp" + offer, Scalar("select ukusku from unskun where uksite = '61' and ukgsku = @k", "@k", style + "0101"));

            // UpdateOnhand of the style then finds the offer kept (and lists no second one).
            Offer(offer, style, "online", style + "0101", "sp" + offer, "7");
            // Only the stock change is answered, so a second listing would show up as an offer.new
            // call.
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.modifyStock"), "_", "{\"success\":true}");
            run = Run("Alibaba", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            Assert.Empty(CallsTo(run, "offer.new"));
            // The single stock change goes to the offer kept by the upload.
            Assert.Equal(offer, (string)StockChange(CallsTo(run, "alibaba.product.modifyStock").Single())["productId"]);
        }

        [Fact]
        public void UpdatePropertiesOfAStyleNotOn1688ListsItWithItsDescriptionAlsoWithoutPictures()
        {
            string style = Style(null);
            // A Chinese name and description for the style.
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'CN', '连衣裙', '纯棉连衣裙')", "@s", style);
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.add"), "_", "{\"success\":true}");

            // The style's photo folder holds no picture yet.
            string share = Photos(@"\\photos.example\productphoto", style);
            // Declared outside try so it can be asserted after finally removes the folder.
            JobRun run;
            try
            {
                run = Run("Alibaba", "Product", "UpdateProperties", style);
            }
            finally
            {
                Directory.Delete(share, true);
            }

            Assert.Equal("Y", run.Status);
            // The description is sent wrapped in a div.
            Assert.Equal("<div>纯棉连衣裙</div>", Field(CallsTo(run, "alibaba.product.add").Single(), "description"));
        }

        [Fact]
        public void UpdateOnhandOfAListedStyleWhoseOfferCannotBeReadListsNoSecondOffer()
        {
            // The style is kept as listed, but no offer.get answer is set, so its offer can't be
            // read.
            string offer = NewId(), style = Style(offer);
            Uploads(style);
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.add"), "_", "{\"success\":true}");

            JobRun run = RunWithPhotos("UpdateOnhand", style);

            // No second offer may be added for the listed style.
            Assert.Empty(CallsTo(run, "alibaba.product.add"));
        }

        [Fact]
        public void UpdatePropertiesSendsTheListedOfferWholeAgain()
        {
            string offer = NewId(), style = Style(offer);
            // The offer has S and M with 5 and 2.
            Offer(offer, style, "online", style + "0101", "sp1", "5", style + "0102", "sp2", "2");
            Uploads(style);
            // The edit answer returns the product id.
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.edit"), "_", "{\"productID\":" + offer + "}");

            JobRun run = RunWithPhotos("UpdateProperties", style);

            Assert.Equal("Y", run.Status);
            JObject edit = CallsTo(run, "alibaba.product.edit").Single();
            // The edit names the offer as productID.
            Assert.Equal(offer, Field(edit, "productID"));
            JObject info = JObject.Parse(Field(edit, "productInfo"));
            // The offer is sent back whole: status online, five images, the sale price 199.00 and
            // size S first.
            Assert.Equal("online", (string)info["status"]);
            Assert.Equal(5, info["image"]["images"].Count());
            Assert.Equal("199.00", (string)info["saleInfo"]["priceRanges"][0]["price"]);
            Assert.Equal("S", (string)info["skuInfos"][0]["attributes"][0]["attributeValue"]);
            // offer.get is read twice in this run.
            Assert.Equal(2, CallsTo(run, "offer.get").Count);
        }

        [Fact]
        public void UpdateOnhandOfAStyleWithASkuTheOfferLacksSendsTheOfferWholeAgain()
        {
            string offer = NewId(), style = Style(offer);
            // The offer has only S, while the ERP style has S and M.
            Offer(offer, style, "online", style + "0101", "sp1", "5");
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.modifyStock"), "_", "{\"success\":true}");
            Uploads(style);
            Answer(AliHost, Ali("param2/1/com.alibaba.product/alibaba.product.edit"), "_", "{\"productID\":" + offer + "}");

            JobRun run = RunWithPhotos("UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // S gets +2 as before. M has no spec to change.
            Assert.Equal(2, (int)StockChange(CallsTo(run, "alibaba.product.modifyStock").Single())["skuStocks"][0]["stockChange"]);
            // All five pictures are uploaded again for the edit.
            Assert.Equal(5, CallsTo(run, "ibank.image.upload").Count);
            JObject info = JObject.Parse(Field(CallsTo(run, "alibaba.product.edit").Single(), "productInfo"));
            Assert.Equal(Enumerable.Repeat("http://cbu01.alicdn.com/img/ibank/" + style + ".jpg", 5), info["image"]["images"].Select(u => (string)u));
            // The edit carries both sizes, the one missing on 1688 included.
            Assert.Equal(new[] { "S", "M" }, info["skuInfos"].Select(k => (string)k["attributes"][0]["attributeValue"]));
        }

        // The trade's detail as 1688 gives it: two pieces of a spec at 95 each (190 paid for them), 10 carriage, 200 paid in all.
        private static string Trade(string tid, string status, string spec, string sku)
        {
            // Amounts are in cents: 9500 a piece, 19000 for the line, 1000 carriage, 20000 in all.
            return "{\"orderModel\":{\"id\":" + tid + ",\"buyerAlipayId\":\"buyer@example.com\",\"buyerLoginId\":\"buyer'one\",\"status\":\"" + status + "\",\"gmtCreate\":\"20261201100000000+0800\","
                + "\"toArea\":\"浙江省 杭州市 西湖区 文三路1号\",\"toFullName\":\"王五\",\"toMobile\":\"13900000000\",\"toPost\":\"310000\",\"sumPayment\":20000,\"tradeType\":\"common\",\"carriage\":1000,"
                + "\"orderEntries\":[{\"tbId\":\"E" + tid + "\",\"priceAfterPromotion\":9500,\"actualPaidFee\":19000,\"amountWithDiscountAndPromotion\":19000,\"quantity\":2,\"specId\":\"" + spec + "\",\"skuProductNumber\":\"" + sku + "\",\"productNumber\":\"P1\"}]}}";
        }

        private static void Trades(params string[] tids)
        {
            // The count and the trade ids come first. The second answer, count 0, ends the paging.
            Answer(AliHost, Ali("param2/2/cn.alibaba.open/trade.order.list.get"), "_",
                "{\"orderListResult\":{\"count\":" + tids.Length + ",\"modelList\":[" + string.Join(",", tids.Select(t => "{\"id\":" + t + "}")) + "]}}", "{\"orderListResult\":{\"count\":0}}");
        }

        // An ERP order of 1688 for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM 1688 and CREFE tid go first. Extra props follow as name, value pairs.
            props = new[] { "CFROM", "1688", "CREFE", tid }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        private static string Saved(string tid)
        {
            // Null when no ERP order holds the trade id.
            return (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @t", "@t", tid);
        }

        [Fact]
        public void DownloadSavesTheTradeWaitingForShipment()
        {
            string tid = NewId(), sku = NewCode("A", 14), spec = "sp" + tid;
            // The spec is mapped to the SKU under site 1688, so the trade's entry resolves to it.
            Exec("insert into unskun (uksite, ukgsku, ukusku) values ('1688', @k, @sp)", "@k", sku, "@sp", spec);
            Trades(tid);
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/trade.order.detail.get"), "_", Trade(tid, "WAIT_SELLER_SEND", spec, sku));

            JobRun run = Run("Alibaba", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = Saved(tid);
            Assert.Equal("1688", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            // Unit price 95, from 9500 cents.
            Assert.Equal(new object[] { sku, 2, 95m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // um_tradeid records the trade against the ERP id with status Y and step 1.
            Assert.Equal(new object[] { id, "Y", 1 }, Rows("select eshopid, status, step from um_tradeid where site = '1688' and tradeid = @t", "@t", tid).Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadSavesATradeWhoseLineTotalDoesNotDivideByItsQuantity()
        {
            string tid = NewId(), sku = NewCode("A", 14), spec = "sp" + tid;
            Exec("insert into unskun (uksite, ukgsku, ukusku) values ('1688', @k, @sp)", "@k", sku, "@sp", spec);
            Trades(tid);
            // Three pieces for 50 in all, 10 carriage, 60 paid.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/trade.order.detail.get"), "_", Trade(tid, "WAIT_SELLER_SEND", spec, sku)
                .Replace("\"sumPayment\":20000", "\"sumPayment\":6000").Replace("\"amountWithDiscountAndPromotion\":19000,\"quantity\":2", "\"amountWithDiscountAndPromotion\":5000,\"quantity\":3"));

            JobRun run = Run("Alibaba", "Order", "Download");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new object[] { sku, 3 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", Saved(tid)).Rows[0].ItemArray);
            // No mail is sent: the amounts are not treated as wrong.
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void DownLoadTradeDetailNewHoldsATradeNotYetPaid()
        {
            string tid = NewId(), sku = NewCode("A", 14);
            // The trade is still waiting for the buyer to pay. DownLoadTradeDetailNew takes its id
            // directly, with no list call.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/trade.order.detail.get"), "_", Trade(tid, "WAIT_BUYER_PAY", "sp" + tid, sku));

            JobRun run = Run("Alibaba", "Order", "DownLoadTradeDetailNew", tid);

            Assert.Equal("Y", run.Status);
            string id = Saved(tid);
            // The order is saved and held with WAITP set to Y.
            Assert.Equal("Y", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'WAITP'", "@id", id));
            Assert.Equal(sku, Scalar("select odskun from esordd where odtxnt = @id", "@id", id));
            // The trade is marked D.
            Assert.Equal("D", Scalar("select status from um_tradeid where site = '1688' and tradeid = @t", "@t", tid));
        }

        [Fact]
        public void DownloadOfATradeWhoseAmountsDisagreeMailsItAndSavesNothing()
        {
            string tid = NewId();
            Trades(tid);
            // Carriage 900 breaks the sum: 190 + 9 is not the 200 paid.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/trade.order.detail.get"), "_", Trade(tid, "WAIT_SELLER_SEND", "sp", "A1").Replace("\"carriage\":1000", "\"carriage\":900"));

            JobRun run = Run("Alibaba", "Order", "downloadorder");

            Assert.Equal("Y", run.Status);
            // Nothing is saved for the trade.
            Assert.Null(Saved(tid));
            // The mail names the trade and says its amounts are wrong.
            Assert.Contains(run.Mails, m => m.StartsWith("1688提取订单出错") && m.Contains(tid + " 金额不对"));
        }

        // 1688's answers to a shipment: the trade's entries, then the offline send.
        private static void Shipment(string tid)
        {
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/trade.order.detail.get"), "_", Trade(tid, "WAIT_SELLER_SEND", "sp", "A1"));
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/e56.logistics.offline.send"), "_", "{\"resultCode\":\"success\"}");
        }

        [Fact]
        public void CompletedSendsTheExpressNumberForTheTradesEntries()
        {
            // A shipped order with express number and carrier code YDA in SLEND.
            string tid = NewId(), id = ErpOrder(tid, "Y", "3100123456789", "SLEND", "YDA");
            Shipment(tid);

            JobRun run = Run("Alibaba", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            Assert.Contains("AlibabaOrder Completed(" + id + ")执行成功!|", run.Log);
            string body = Form(CallsTo(run, "e56.logistics.offline.send").Single());
            // orderEntryIds is the entry's tbId from the trade detail.
            Assert.Contains("orderId=" + tid + "&orderEntryIds=E" + tid + "&", body);
            // YDA is sent as logisticsCompanyId 4, together with the express number.
            Assert.Contains("logisticsCompanyId=4&logisticsBillNo=3100123456789&", body);
        }

        [Fact]
        public void CompletedWhose1688SendIsRefusedIsNotLoggedAsShipped()
        {
            string tid = NewId(), id = ErpOrder(tid, "Y", "3100123456789", "SLEND", "YDA");
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/trade.order.detail.get"), "_", Trade(tid, "WAIT_SELLER_SEND", "sp", "A1"));
            // The send is answered with resultCode fail and a message.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/e56.logistics.offline.send"), "_", "{\"resultCode\":\"fail\",\"message\":\"运单号不正确\"}");

            JobRun run = Run("Alibaba", "Order", "Completed", id);

            // The error line names the ERP id and carries 1688's message.
            Assert.Contains(run.Log, l => l.StartsWith("Alibaba发货出错并尝试重新发货(" + id + ")") && l.Contains("运单号不正确"));
            // No success row is written to the order's log.
            Assert.Equal(0L, Scalar("select count(*) from esordl where oltxnt = @id and olrmrk = '自动发货成功!'", "@id", id));
        }

        [Fact]
        public void CompletedOfAReturnOrderShipsNothing()
        {
            // RETUN marks the order as a return, with R1 as its number.
            string id = ErpOrder(NewId(), "Y", "3100123456789", "SLEND", "YDA", "RETUN", "R1");

            JobRun run = Run("Alibaba", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            // The job logs the return number and ships nothing.
            Assert.Contains("退换货单不执行发货:R1|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void ReCompletedShipsTheShippedOrdersOfTheWaitingTrades()
        {
            string tid = NewId(), picking = NewId();
            // Two trades, one shipped in the ERP and one still picking.
            ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            ErpOrder(picking, "P", "SF1234567891", "SLEND", "SFE");
            Trades(tid, picking);
            Shipment(tid);

            JobRun run = Run("Alibaba", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            // The scan logs the two trades found.
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            // Only the shipped trade is sent. Single fails the test on a second send.
            Assert.Contains("orderId=" + tid + "&", Form(CallsTo(run, "e56.logistics.offline.send").Single()));
        }

        [Fact]
        public void GetExpressCompanyAsksForTheCarriersOfTheLine()
        {
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/e56.logistics.companies.get"), "_", "{\"result\":{\"total\":0}}");

            JobRun run = Run("Alibaba", "Order", "GetExpressCompany");

            Assert.Equal("Y", run.Status);
            // The carriers are asked for with serviceType ZX.
            Assert.Contains("serviceType=ZX", Form(CallsTo(run, "e56.logistics.companies.get").Single()));
        }

        [Fact]
        public void CategoryDownLoadKeepsTheTreeUnder10166AsFarAsItGoes()
        {
            string parent = NewId(), child = NewId();
            // Each answer lists one category under its parent, marked leaf false.
            Func<string, string, string> list = (id, up) => "{\"result\":{\"total\":1,\"toReturn\":[{\"catsName\":\"类" + id + "\",\"catsId\":" + id + ",\"parentCats\":[{\"parentCatsId\":" + up + "}],\"leaf\":false}]}}";
            // The child is no leaf, but 1688 lists no category under it.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/category.getCatListByParentId"), "_", list(parent, "10166"), list(child, parent), "{\"result\":{\"total\":0}}");

            JobRun run = Run("Alibaba", "Category", "DownLoad");

            Assert.Equal("Y", run.Status);
            // Both categories are kept as parents, since 1688 marks neither as a leaf.
            Assert.Equal(new object[] { "类" + parent, true, "10166" }, Rows("select categoryname, isparent, parentid from um_category where site = '1688' and categoryid = @c", "@c", parent).Rows[0].ItemArray);
            Assert.Equal(new object[] { "类" + child, true, parent }, Rows("select categoryname, isparent, parentid from um_category where site = '1688' and categoryid = @c", "@c", child).Rows[0].ItemArray);
            // Requests go 10166, parent, child. The third answer lists nothing and ends the walk.
            Assert.Equal(new[] { "10166", parent, child }, CallsTo(run, "category.getCatListByParentId").Select(c => Field(c, "parentCategoryID")));
        }

        [Fact]
        public void GetProductPropertyKeepsTheCategorysAttributesAndTheirValues()
        {
            string cate = NewId();
            // Attribute 3216 with two values, and 1398 with none.
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/productAttributes.get"), "_", "{\"result\":{\"total\":2,\"toReturn\":["
                + "{\"name\":\"主面料颜色\",\"fid\":3216,\"specAttr\":false,\"required\":true,\"showType\":\"1\",\"order\":1,\"valueIds\":[21,22],\"values\":[\"红\",\"黑\"]},"
                + "{\"name\":\"货号\",\"fid\":1398,\"specAttr\":false,\"required\":true,\"showType\":\"0\",\"order\":2}]}}");

            JobRun run = Run("Alibaba", "Property", "GetProductProperty", cate);

            Assert.Equal("Y", run.Status);
            Assert.Contains("categoryID=" + cate, Form(CallsTo(run, "productAttributes.get").Single()));
            // 3216 comes first by sortorder, flagged as colour and kept with paramstype 1.
            Assert.Equal(new object[] { "3216", "Y", 1 }, Rows("select propertyid, iscolorproperty, paramstype from um_property where site = '1688' and categoryid = @c order by sortorder", "@c", cate).Rows[0].ItemArray);
            // Its values are kept as optionid:name in their order.
            Assert.Equal("21:红,22:黑", Scalar("select string_agg(optionid || ':' || name, ',' order by sortorder) from um_propertyoption where site = '1688' and categoryid = @c and propertyid = '3216'", "@c", cate));
            // An attribute without values is kept as one option carrying its own id and name.
            Assert.Equal("货号", Scalar("select name from um_propertyoption where site = '1688' and categoryid = @c and propertyid = '1398' and optionid = '1398'", "@c", cate));
        }

        [Fact]
        public void GetSalesPropertyAsksForTheCategorysTradeAttributes()
        {
            string cate = NewId();
            Answer(AliHost, Ali("param2/1/cn.alibaba.open/tradeAttributes.get"), "_", "{\"result\":{\"total\":0}}");

            JobRun run = Run("Alibaba", "Property", "GetSalesProperty", cate);

            Assert.Equal("Y", run.Status);
            // The trade attributes are asked for by the category given as para.
            Assert.Contains("categoryID=" + cate, Form(CallsTo(run, "tradeAttributes.get").Single()));
        }
    }
}
