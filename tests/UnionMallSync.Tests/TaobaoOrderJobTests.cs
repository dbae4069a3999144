/*
 * Runs whole Taobao order jobs through Run and checks what they leave in the ERP tables and what
 * they send to the sync service. Each test first writes its own rows with Exec, often an ERP order
 * built by ErpOrder, and registers answers for the sync service's operations with Answer, where
 * SyncAnswer wraps a result in the response element of its operation. The job is then run, and its
 * status, log, rows and the bodies of the recorded calls, read with CallsTo, are asserted. Trade
 * ids come from NewTid or Random, so each run writes rows of its own.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the Taobao shop's orders (TaobaoOrder), run from the start against the stand-ins.
    /// </summary>
    public class TaobaoOrderJobTests
    {
        // The maker's SyncService (service reference tmallsync), as app.config names it.
        private const string SyncHost = "127.0.0.1";
        /// <summary>
        /// Every Answer in this class is registered under this host and path.
        /// </summary>
        private const string SyncPath = "/UnionMallSync/tmallsync/SyncService.svc";

        /// <summary>
        /// Nests the result XML in operationResult inside operationResponse, binding the prefix a
        /// to the service's data contract namespace and i to the XML Schema instance namespace, so
        /// results can use a: elements and i:nil; Soap then wraps the whole.
        /// </summary>
        private static string SyncAnswer(string operation, string result)
        {
            return Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result xmlns:a=\"http://schemas.datacontract.org/2004/07/TMallSyncService\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">"
                + result + "</" + operation + "Result></" + operation + "Response>");
        }

        /// <summary>
        /// The mask keeps the hash non-negative, and the modulo plus offset give a 9-digit number
        /// from 100000000 to 999999999; a masked hash of 5 gives "100000005" and then "1000000052",
        /// ten digits ending in 2.
        /// </summary>
        private static string NewTid()
        {
            return (100000000 + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF) % 900000000).ToString() + "2";
        }

        // An ERP order of the Taobao shop for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            // The new order code, prefixed GIOCN, is the key of the header and of each property
            // row.
            string id = NewCode("GIOCN", 12);
            // The express number goes into ohtinv; null or empty means the order has no express
            // number yet.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM and CREFE are put first so every order is tied to the Taobao shop and to its
            // trade id, which the jobs use to find the order.
            props = new[] { "CFROM", "TAOBAO", "CREFE", tid }.Concat(props).ToArray();
            // Properties are read in name, value pairs, so the extra arguments must come in an
            // even count.
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            // The code is returned so a test can check the order's rows or find it as eid in a
            // call body.
            return id;
        }

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            // The first GetTrades answer lists one TradeOrder per tid and the second lists none,
            // which ends the paging; ClearSendGood's test counts exactly these two calls.
            Answer(SyncHost, SyncPath, "GetTrades", SyncAnswer("GetTrades", "<a:Orders>" + string.Concat(tids.Select(t => "<a:TradeOrder><a:Tid>" + t + "</a:Tid></a:TradeOrder>")) + "</a:Orders>"),
                SyncAnswer("GetTrades", "<a:Orders/>"));
            // The shipping call gets an empty result; tests only inspect what was sent.
            Answer(SyncHost, SyncPath, "SendGoodsTop", Soap("<SendGoodsTopResponse xmlns=\"http://tempuri.org/\"><SendGoodsTopResult/></SendGoodsTopResponse>"));
        }

        [Fact]
        public void DownloadSavesThePendingTradeAsAnErpOrder()
        {
            // A nine-digit number with 1 appended makes a ten-digit trade id.
            string tid = new Random().Next(100000000, 999999999).ToString() + "1";
            // A 15-character SKU of a style (its first 11) with a tag price, and the receiver's province, city and district.
            string sku = NewCode("A", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            // One random id serves as province, city and district id, so each row points at the
            // one above it, and the names match receiver_state, receiver_city and
            // receiver_district in the trade.
            int place = new Random().Next(100000, 900000000);
            string prov = NewID("省"), city = NewID("市");
            Exec("insert into um_province (provid, country, provname, shortname) values (@id, 'CN', @p, @p)", "@id", place, "@p", prov);
            Exec("insert into um_city (cityid, provid, cityname, shortname) values (@id, @id, @c, @c)", "@id", place, "@c", city);
            Exec("insert into um_district (distid, cityid, distname) values (@id, @id, '黄浦区')", "@id", place);
            // The trade's payment of 188.00 includes the 10.00 post fee; its single line pays
            // 178.00 for two pieces.
            string trade = "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\","
                + "\"buyer_nick\":\"buyer'one\",\"buyer_email\":\"one@example.com\",\"buyer_alipay_no\":\"a1@example.com\",\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\","
                + "\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\",\"receiver_name\":\"张三\",\"receiver_state\":\"" + prov + "\",\"receiver_city\":\"" + city + "\","
                + "\"receiver_district\":\"黄浦区\",\"receiver_address\":\"某路1号\",\"receiver_mobile\":\"13800000000\",\"receiver_zip\":\"200000\","
                + "\"orders\":{\"order\":[{\"iid\":\"" + tid + "\",\"num\":2,\"title\":\"T-shirt\",\"payment\":\"178.00\",\"divide_order_fee\":\"178.00\",\"total_fee\":\"178.00\","
                + "\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}";
            // The first answer lists the trade and the empty second one ends the loop, so the job
            // calls GetProcessOrders twice.
            Answer(SyncHost, SyncPath, "GetProcessOrders",
                SyncAnswer("GetProcessOrders", "<a:GetProcessOrdersResponse><a:Tid>" + tid + "</a:Tid></a:GetProcessOrdersResponse>"),
                SyncAnswer("GetProcessOrders", ""));
            Answer(SyncHost, SyncPath, "GetOrderDetail",
                SyncAnswer("GetOrderDetail", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError><a:Result>" + System.Security.SecurityElement.Escape(trade) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncAnswer("SaveProcessOrder", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>"));

            // The web shop's pay method that the trade's Alipay payment is saved under.
            Exec("insert into espaym (pmmakt, pmpaym, pmname, pmseqn) select 'CN', 'ALIPAY', '支付宝支付', 1 where not exists (select 1 from espaym where pmmakt = 'CN' and pmpaym = 'ALIPAY')");

            // Download fetches the pending trade ids, reads each trade's detail, saves it as an
            // ERP order and reports the saved order back.
            JobRun run = Run("Taobao", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The order is found through its CREFE property holding the trade id; exactly one row
            // also shows the trade was not saved twice.
            DataTable order = Rows("select h.* from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid", "@tid", tid);
            Assert.Equal(1, order.Rows.Count);
            string id = order.Rows[0]["ohtxnt"].ToString();
            Assert.Equal("one@example.com", order.Rows[0]["ohcust"]);
            // The order total is the line payment of 178, not the 188 paid with postage.
            Assert.Equal(178m, order.Rows[0]["ohtamt"]);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id);
            // The unit price is the line payment over the quantity: 178 / 2 = 89.
            Assert.Equal(new object[] { sku, 2, 89m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            DataTable bill = Rows("select opamnt, opship, opcoup, oppaym from esordp where optxnt = @id", "@id", id);
            // Amount 178, shipping 10 from post_fee, coupon 0 and the ALIPAY pay method inserted
            // above.
            Assert.Equal(new object[] { 178m, 10m, 0m, "ALIPAY" }, bill.Rows[0].ItemArray);
            // The apostrophe in the buyer nick "buyer'one" is saved as a space.
            Assert.Equal("buyer one", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'UNAME'", "@id", id));
            Assert.Null(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'WRONG'", "@id", id));
            Assert.Equal(2, run.CallsTo("GetProcessOrders").Count);
            // The last SaveProcessOrder call reports the trade id together with the new ERP order
            // code.
            Assert.Contains("<tid>" + tid + "</tid>", run.CallsTo("SaveProcessOrder").Last()["body"].ToString());
            Assert.Contains("<eid>" + id + "</eid>", run.CallsTo("SaveProcessOrder").Last()["body"].ToString());
        }

        [Fact]
        public void CompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            // An order shipped with status Y whose SLEND property SFE is sent as the express
            // company code SF.
            string id = ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            TradesAndSendGoods(tid);

            // Completed takes the ERP order code as its argument and ships that one order on
            // Taobao.
            JobRun run = Run("Taobao", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            Assert.Contains(run.Log, l => l.StartsWith("TaobaoOrder Completed(" + id + ")执行成功"));
            string body = run.CallsTo("SendGoodsTop").Single()["body"].ToString();
            Assert.Contains(">SF<", body);
            Assert.Contains(">SF1234567890<", body);
            Assert.Contains(">" + tid + "<", body);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderThatTaobaoClosed()
        {
            string tid = NewTid();
            // A waiting order with status B and no express number.
            string id = ErpOrder(tid, "B", null);
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncAnswer("GetOrderDetail", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError><a:Result>"
                + "{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"TRADE_CLOSED_BY_TAOBAO\"}}}</a:Result>"));

            // Cancel takes no argument: it finds the waiting order, reads its trade's detail, and
            // since the trade is TRADE_CLOSED_BY_TAOBAO sets the order's status to I.
            JobRun run = Run("Taobao", "Order", "Cancel");

            Assert.Equal("Y", run.Status);
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains(run.CallsTo("GetOrderDetail"), c => c["body"].ToString().Contains(">" + tid + "<"));
        }

        [Fact]
        public void ClearSendGoodShipsAgainTheShippedOrdersOfTheWaitingTrades()
        {
            string tid = NewTid();
            // SLEND YDA is sent as the express company code YUNDA.
            ErpOrder(tid, "Y", "YD1234567890", "SLEND", "YDA");
            TradesAndSendGoods(tid);

            JobRun run = Run("Taobao", "Order", "ClearSendGood");

            Assert.Equal("Y", run.Status);
            Assert.Equal(2, run.CallsTo("GetTrades").Count);
            string body = run.CallsTo("SendGoodsTop").Single()["body"].ToString();
            Assert.Contains(">YUNDA<", body);
            Assert.Contains(">" + tid + "<", body);
        }

        [Fact]
        public void ReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            ErpOrder(tid, "Y", "EMS123456789", "SLEND", "EMS");
            // Status V with an empty express number: this order is counted in the scan but must
            // not be shipped.
            ErpOrder(waiting, "V", "", "SLEND", "EMS");
            TradesAndSendGoods(tid, waiting);

            JobRun run = Run("Taobao", "Order", "ReCompleted", "WAIT_SELLER_SEND_GOODS");

            Assert.Equal("Y", run.Status);
            // The scan reports both trades, yet SendGoodsTop is called only once, for the order
            // with an express number.
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            Assert.Contains(">" + tid + "<", run.CallsTo("SendGoodsTop").Single()["body"].ToString());
        }

        [Fact]
        public void DownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid();
            // The trade already has an ERP order with status P.
            string id = ErpOrder(tid, "P", null);
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncAnswer("SaveProcessOrder", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>"));

            JobRun run = Run("Taobao", "Order", "DownLoadTradeDetailNew", tid);

            Assert.Equal("Y", run.Status);
            // With the order already saved the job reads no trade detail and only reports the
            // order code and its status.
            Assert.Empty(run.CallsTo("GetOrderDetail"));
            string body = run.CallsTo("SaveProcessOrder").Single()["body"].ToString();
            Assert.Contains("<eid>" + id + "</eid>", body);
            Assert.Contains("<estatus>P</estatus>", body);
        }

        [Fact]
        public void DownLoadTradeDetailNewLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku = NewCode("A", 14);
            // The held order has status B and no detail rows, so it carries none of the 188.00
            // paid.
            string id = ErpOrder(tid, "B", null);
            string trade = "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\",\"buyer_nick\":\"buyer\",\"created\":\"2026-12-01 10:00:00\","
                + "\"pay_time\":\"2026-12-01 10:05:00\",\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\",\"orders\":{\"order\":[{\"num\":2,\"title\":\"T-shirt\",\"payment\":\"178.00\",\"outer_sku_id\":\"" + sku + "\"}]}}}}";
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncAnswer("GetOrderDetail", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError><a:Result>" + System.Security.SecurityElement.Escape(trade) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncAnswer("SaveProcessOrder", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>"));

            JobRun run = Run("Taobao", "Order", "DownLoadTradeDetailNew", tid);

            Assert.Equal("Y", run.Status);
            // The order holds no amount of the 188.00 paid: the trade's mark is cleared, and stays so.
            Assert.DoesNotContain(id, run.CallsTo("SaveProcessOrder").Single()["body"].ToString());
        }

        [Fact]
        public void RefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // The refund_id is 77 followed by the trade id's digits, so test 208 can expect "77"
            // plus the id.
            Func<string, string, string> refunds = (tid, status) => SyncAnswer("GetRefunds", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError><a:RefundOrders><a:RefundOrder><a:Response>"
                + "{\"refund_get_response\":{\"refund\":{\"refund_id\":77" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}</a:Response></a:RefundOrder></a:RefundOrders>");
            string none = SyncAnswer("GetRefunds", "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError><a:RefundOrders/>");
            // Answers are consumed in order: a page with the asked refund, an empty page, a page
            // with the agreed refund and an empty page, matching the four calls counted below.
            Answer(SyncHost, SyncPath, "GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("Taobao", "Order", "RefundOrderMark");

            Assert.Equal("Y", run.Status);
            Assert.Equal(4, run.CallsTo("GetRefunds").Count);
            // The refund still waiting for the seller is logged with type R.
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TAOBAO' and tradeid = @t", "@t", asked));
            // The refund waiting for the buyer's return is logged with type L under its refund id,
            // and its status is also kept in es_taobaorefundmark.
            Assert.Equal("77" + agreed, Scalar("select refundid from um_refundorder where site = 'TAOBAO' and tradeid = @t and logtype = 'L'", "@t", agreed));
            Assert.Equal("WAIT_BUYER_RETURN_GOODS", Scalar("select status from es_taobaorefundmark where tid = @t", "@t", agreed));
        }
    }
}
