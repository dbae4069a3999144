using System;
using System.Data;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tiger.EShop.BusinessLogic;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of Lefeng (orders, products, categories) and Beibei (orders, products), run from the
    /// start against the stand-ins.
    /// </summary>
    public class LefengBeibeiJobTests
    {
        // Lefeng's POP API: one URL, its calls told apart by their method field.
        private const string Lefeng = "api.lefeng.com", Rest = "/open/rest";

        private static void Lf(string method, params string[] bodies)
        {
            Answer(Lefeng, Rest, method, bodies);
        }

        // A 15-character SKU of a new style with a tag price.
        private static string NewSku()
        {
            string sku = NewCode("L", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            return sku;
        }

        // One trade of lefeng.trades.sold.get: amounts in cents.
        private static string LfTrade(string id, string sku, string status = "3", string pay = "2")
        {
            return "{\"id\":" + id + ",\"order_status\":\"" + status + "\",\"receiver_name\":\"张三\",\"receiver_mobile\":\"13800000000\",\"pay_status\":\"" + pay + "\",\"pay_type\":\"2\","
                + "\"created_at\":\"2026-12-01 10:00:00\",\"confirm_pay_date\":\"2026-12-01 10:05:00\",\"invoice\":\"\",\"memo\":\"\",\"receiver_zipcode\":\"200000\",\"receiver_addr\":\"某路1号\","
                + "\"receiver_province\":\"上海\",\"receiver_area\":\"上海市-黄浦区\",\"deliver_pay\":\"1000\",\"had_pay\":\"10900\",\"total_pay\":\"10900\","
                + "\"item_list\":[{\"item_code\":\"" + sku + "\",\"item_name\":\"T-shirt\",\"item_quantity\":\"2\",\"item_price\":\"4950\"}]}";
        }

        private static string LfTrades(params string[] trades)
        {
            return "{\"order_response\":{\"code\":\"0\",\"orders\":[" + string.Join(",", trades) + "]}}";
        }

        private const string LfNone = "{\"code_msg_response\":{\"code\":\"1\",\"msg\":\"无结果\"}}";

        // The form a Lefeng or Beibei call posted.
        private static NameValueCollection Form(JObject call)
        {
            return System.Web.HttpUtility.ParseQueryString((string)call["body"]);
        }

        // An ERP order made before for the mall's order deal: its status and express number.
        private static string ErpOrder(string site, string deal, string stat, string express = null)
        {
            string id = OrderManager.Instance.GenNewUnionMallOrderID();
            Exec("update esordh set ohstat = @s, ohtinv = @t where ohtxnt = @id", "@s", stat, "@t", (object)express ?? DBNull.Value, "@id", id);
            OrderManager.Instance.SaveOrderPropertye(id, "CREFE", deal);
            OrderManager.Instance.SaveOrderPropertye(id, "CFROM", site);
            return id;
        }

        private static string NewDeal()
        {
            return new Random().Next(100000000, 999999999).ToString();
        }

        [Fact]
        public void LefengDownloadSavesTheWaitingTradeAsAnErpOrderAndMailsOneNotPaid()
        {
            // The second trade is not paid (pay_status 1): mailed, not saved.
            string id = NewDeal(), unpaid = NewDeal(), sku = NewSku();
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(id, sku), LfTrade(unpaid, sku, "3", "1")), LfNone);

            JobRun run = Run("LEFENG", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string order = OrderManager.Instance.GetGenedOrderID("LEFENG", id);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", order);
            Assert.Equal(new object[] { sku, 2, 49.5m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            Assert.Equal("", OrderManager.Instance.GetGenedOrderID("LEFENG", unpaid));
            Assert.Contains(run.Mails, m => m.StartsWith("LEFENG拉单出错") && m.Contains(unpaid) && m.Contains("支付状态有异常"));
            // The waiting trades, then the held ones (Cancel).
            Assert.Equal(new[] { "3", "3", "4" }, run.CallsTo("lefeng.trades.sold.get").Select(c => Form(c)["order_status"]));
        }

        [Fact]
        public void LefengCancelHoldsTheShippedOrderOfAHeldTradeAndMailsToRecallIt()
        {
            string id = NewDeal(), order = ErpOrder("LEFENG", id, "Y");
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(id, NewSku(), "4")), LfNone);

            JobRun run = Run("LEFENG", "Order", "Cancel");

            Assert.Equal("Y", run.Status);
            Assert.NotNull(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CANCL'", "@id", order));
            Assert.NotNull(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'HBACK'", "@id", order));
            Assert.Contains(run.Mails, m => m.StartsWith("LEFENG订单挂起") && m.Contains(order) && m.Contains("马上撤件"));
        }

        [Fact]
        public void LefengCompletedConfirmsTheShipmentWithTheExpressCompanyAndNumber()
        {
            string id = NewDeal(), order = ErpOrder("LEFENG", id, "Y", "SF12345678");
            OrderManager.Instance.SaveOrderPropertye(order, "SLEND", "SFE");
            Lf("lefeng.logistics.confirm", "{\"send_goods_response\":{\"code\":\"0\"}}");

            JobRun run = Run("LEFENG", "Order", "Completed", order);

            Assert.Equal("Y", run.Status);
            NameValueCollection sent = Form(run.CallsTo("lefeng.logistics.confirm").Single());
            Assert.Equal(new[] { id, "2", "SF12345678" }, new[] { sent["order_id"], sent["deliver_id"], sent["carriage_no"] });
            Assert.Contains("标记发货成功|", run.Log);
        }

        [Fact]
        public void LefengReCompletedConfirmsAgainTheWaitingTradesShippedInTheErp()
        {
            string id = NewDeal(), order = ErpOrder("LEFENG", id, "Y", "ST87654321"), waiting = NewDeal();
            ErpOrder("LEFENG", waiting, "B");
            OrderManager.Instance.SaveOrderPropertye(order, "SLEND", "STO");
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(id, NewSku()), LfTrade(waiting, NewSku())), LfNone);
            Lf("lefeng.logistics.confirm", "{\"send_goods_response\":{\"code\":\"0\"}}");

            JobRun run = Run("LEFENG", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            NameValueCollection sent = Form(run.CallsTo("lefeng.logistics.confirm").Single());
            Assert.Equal(new[] { id, "1", "ST87654321" }, new[] { sent["order_id"], sent["deliver_id"], sent["carriage_no"] });
        }

        [Fact]
        public void LefengDownLoadComplateAsksForTheCompletedTrades()
        {
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(NewDeal(), NewSku(), "8")), LfNone);

            JobRun run = Run("LEFENG", "Order", "DownLoadComplate");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "8", "8" }, run.CallsTo("lefeng.trades.sold.get").Select(c => Form(c)["order_status"]));
        }

        [Fact]
        public void LefengGetLogisticsAsksForTheExpressCompanies()
        {
            Lf("lefeng.logistics.companies.get", "{\"logistics_companies_response\":{\"code\":\"0\"}}");

            JobRun run = Run("LEFENG", "Order", "GetLogistics");

            Assert.Equal("Y", run.Status);
            Assert.Equal("json", Form(run.CallsTo("lefeng.logistics.companies.get").Single())["format"]);
        }

        // Jobs that the mall doesn't support: the row fails with the reason.
        [Theory]
        [InlineData("Order", "SaveOrder", "")]
        [InlineData("Order", "Refund", "")]
        [InlineData("Order", "ClearSendGood", "")]
        [InlineData("Order", "GotAPayment", "GIOCN1")]
        [InlineData("Order", "VerifyOrder", "GIOCN1")]
        [InlineData("Category", "Upload", "")]
        public void LefengJobItDoesNotSupportFails(string obj, string method, string para)
        {
            JobRun run = Run("LEFENG", obj, method, para);

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains("NotSupportedException") || l.Contains("not supported"));
        }
    }
}
