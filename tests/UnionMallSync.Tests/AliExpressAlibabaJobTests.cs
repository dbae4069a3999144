using System;
using System.Data;
using System.Linq;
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

        private static string Ae(string api)
        {
            return "/openapi/param2/1/aliexpress.open/" + api + "/YOUR_APP_KEY";
        }

        private static string NewOrderId()
        {
            return "80" + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF).ToString("D10");
        }

        [Fact]
        public void DownloadSavesTheOrderWaitingForShipmentNetOfTheCommission()
        {
            string oid = NewOrderId(), sku = NewCode("A", 14);
            string list = "{\"totalItem\":1,\"orderList\":[{\"orderId\":" + oid + ",\"orderStatus\":\"WAIT_SELLER_SEND_GOODS\",\"productList\":[{\"childId\":1" + oid + ",\"logisticsType\":\"CAINIAO_STANDARD\",\"sendGoodsOperator\":\"SELLER_SEND_GOODS\"}]}]}";
            Answer(AeHost, Ae("api.findOrderListQuery"), "_", list);
            Answer(AeHost, Ae("api.findOrderById"), "_", "{\"id\":" + oid + ",\"receiptAddress\":{\"country\":\"US\",\"city\":\"Austin\",\"province\":\"Texas\",\"detailAddress\":\"1 Main St\",\"contactPerson\":\"Ann Lee\",\"zip\":\"78701\",\"mobileNo\":\"5125550100\"},"
                + "\"buyerInfo\":{\"email\":\"ann@example.com\",\"loginId\":\"ann1\"},\"orderAmount\":{\"cent\":20000},\"logisticsAmount\":{\"cent\":0},"
                + "\"childOrderList\":[{\"id\":1" + oid + ",\"skuCode\":\"" + sku + "\",\"productCount\":2,\"productPrice\":{\"cent\":10000},\"initOrderAmt\":{\"cent\":20000}}]}");

            JobRun run = Run("AliExpress", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @o", "@o", oid);
            Assert.Equal("ALIEXPRESS", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            Assert.Equal("WYW", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SLEST'", "@id", id));
            Assert.Equal(new object[] { sku, 2, 92m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
        }

        // An ERP order of AliExpress for the mall order, with its status and express number.
        private static string ErpOrder(string oid, string status, string expressNo)
        {
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CFROM', 'ALIEXPRESS'), (@id, 'CREFE', @o)", "@id", id, "@o", oid);
            return id;
        }

        private static string Prop(string id, string prop)
        {
            return (string)Scalar("select oivalu from esordi where oitxnt = @id and oiprop = @p", "@id", id, "@p", prop);
        }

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
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void SendGoodShipsTheWholeOrderWithItsTrackingNumber()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00123456789");
            Answer(AeHost, Ae("api.sellerShipment"), "_", "{\"success\": true}");

            JobRun run = Run("AliExpress", "Order", "sendGood", id);

            Assert.Equal("Y", run.Status);
            string body = run.Calls.Single(c => ((string)c["path"]).Contains("api.sellerShipment"))["body"].ToString();
            Assert.Contains("outRef=" + oid, body);
            Assert.Contains("serviceName=CAINIAO_STANDARD", body);
            Assert.Contains("logisticsNo=LP00123456789", body);
            Assert.Equal(1L, Scalar("select count(*) from esordl where oltxnt = @id and olrmrk = '自动发货完成LP00123456789'", "@id", id));
        }

        [Fact]
        public void CompletedOfAnOrderWithoutExpressNumberWaitsForIt()
        {
            string id = ErpOrder(NewOrderId(), "Y", "");

            JobRun run = Run("AliExpress", "Order", "Completed", id);

            Assert.Contains("没有快递号码,稍后重试|F", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void ReCompletedShipsTheWaitingOrdersAlreadyShippedInTheErp()
        {
            string shipped = NewOrderId(), picking = NewOrderId();
            ErpOrder(shipped, "Y", "LP00999999999");
            ErpOrder(picking, "P", "LP00888888888");
            Answer(AeHost, Ae("api.findOrderListQuery"), "_", "{\"totalItem\":2,\"orderList\":[" + string.Join(",", new[] { shipped, picking }.Select(o =>
                "{\"orderId\":" + o + ",\"orderStatus\":\"WAIT_SELLER_SEND_GOODS\",\"productList\":[{\"logisticsType\":\"CAINIAO_STANDARD\"}]}")) + "]}");
            Answer(AeHost, Ae("api.sellerShipment"), "_", "{\"success\":true}");

            JobRun run = Run("AliExpress", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            Assert.Contains("outRef=" + shipped, run.Calls.Single(c => ((string)c["path"]).Contains("api.sellerShipment"))["body"].ToString());
        }

        [Fact]
        public void HandleCancelOrderTakesThePickedOrderBackAndHoldsIt()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "P", "");

            JobRun run = Run("AliExpress", "Order", "HandleCancelOrder", oid);

            Assert.Equal("Y", run.Status);
            Assert.Equal("V", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.NotNull(Prop(id, "CANCL"));
            Assert.NotNull(Prop(id, "HBACK"));
        }

        // The JST relay: its queries through the Qimen router (GET), its other calls posted to its own API.
        private const string QmHost = "a1q40taq0j.api.taobao.com", JstHost = "open.erp321.com", JstPath = "/api/open/query.aspx";

        private static string JstOrders(params string[] orders)
        {
            return "{\"response\":{\"has_next\":false,\"issuccess\":true,\"orders\":[" + string.Join(",", orders) + "]}}";
        }

        [Fact]
        public void JstDownloadCancelOrderMailsThatAShippedOrderWasCancelled()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00123");
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders("{\"so_id\":\"" + oid + "\"}"));

            JobRun run = Run("AliExpress", "Order", "JstDownloadCancelOrder");

            Assert.Equal("Y", run.Status);
            Assert.Contains("status=Cancelled", (string)run.CallsTo("jst.orders.query").Single()["query"]);
            Assert.NotNull(Prop(id, "CANCL"));
            Assert.Equal("Y", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains(run.Mails, m => m.Contains("订单被取消") && m.Contains(id));
        }

        [Fact]
        public void JstDownloadOrderSavesTheConfirmedOrderOnceNetOfTheCommission()
        {
            string oid = NewOrderId(), sku = NewCode("A", 14);
            string order = "{\"so_id\":\"" + oid + "\",\"shop_status\":\"WAIT_SELLER_SEND_GOODS\",\"receiver_state\":\"Texas\",\"receiver_city\":\"Austin\",\"receiver_address\":\"1 Main St\","
                + "\"receiver_name\":\"Ann Lee\",\"receiver_mobile\":\"5125550100\",\"receiver_phone\":\"\",\"shop_buyer_id\":\"ann1\",\"pay_amount\":100,\"free_amount\":0,\"freight\":0,"
                + "\"items\":[{\"sku_id\":\"" + sku + "\",\"price\":50,\"qty\":2,\"amount\":100}]}";
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders(order), JstOrders());
            Answer(JstHost, JstPath, "orders.single.query", "{\"orders\":[{\"receiver_country\":\"US\",\"receiver_zip\":\"78701-1234\",\"items\":[{\"sku_id\":\"" + sku + "\",\"send_warehouse\":\"0\"}]}]}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadOrder");

            Assert.Equal("Y", run.Status);
            Assert.Equal(2, run.CallsTo("jst.orders.query").Count);
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @o", "@o", oid);
            Assert.Equal("ann1@selbevo.com", Scalar("select ohcust from esordh where ohtxnt = @id", "@id", id));
            Assert.Equal(new object[] { sku, 2, 46m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal("WYW", Prop(id, "SLEST"));
        }

        [Fact]
        public void JstDownloadSourceOrderAsksTheRelayForTheSourceOrder()
        {
            Answer(QmHost, "/router/qm", "jst.orders.source.query", "{\"response\":{\"issuccess\":true}}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadSourceOrder");

            Assert.Equal("Y", run.Status);
            Assert.Contains("so_ids=700660797801365", (string)run.CallsTo("jst.orders.source.query").Single()["query"]);
        }

        [Theory]
        [InlineData("JstPrintExpress", "stock.upload.plate", "[{\"shop_id\":\"10110059\",\"qty\":\"82\"}]")]
        [InlineData("testFunc", "logisticscompany.query", "{\"page_index\":\"3\"}")]
        public void JstJobsPostTheirFixedQueryToTheRelay(string method, string api, string body)
        {
            Answer(JstHost, JstPath, api, "{\"code\":0}");

            JobRun run = Run("AliExpress", "Order", method);

            Assert.Equal("Y", run.Status);
            Assert.Equal(body, (string)run.CallsTo(api).Single()["body"]);
        }

        [Fact]
        public void JstCompletedOrderMarksTheOrderSentThroughTheRelay()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00777");
            Answer(JstHost, JstPath, "orders.sent.plate", "{\"datas\":[{\"data\":{\"aliexpress_logistics_sellershipmentfortop_response\":{\"result_success\":true}}}]}");

            JobRun run = Run("AliExpress", "Order", "JstCompletedOrder", id);

            Assert.Equal("Y", run.Status);
            Assert.Contains("自动发货成功，订单：" + id + "|", run.Log);
            string body = (string)run.CallsTo("orders.sent.plate").Single()["body"];
            Assert.Contains("\"so_id\":\"" + oid + "\"", body);
            Assert.Contains("\"l_id\":\"LP00777\"", body);
            Assert.Contains("\"service_name\":\"CAINIAO_STANDARD\"", body);
        }
    }
}
