using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Top.Api.Domain;
using Top.Api.Response;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the TORSALIA shop (TBULOrder, TBULProduct, TBULOnSale), run from the start
    /// against the stand-ins: the maker's SyncService (tmallsync) and Taobao's open platform.
    /// </summary>
    public class TBULJobTests
    {
        private const string SyncHost = "127.0.0.1", SyncPath = "/UnionMallSync/tmallsync/SyncService.svc";
        private const string Saved = "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>";

        private static readonly Random Rnd = new Random();

        private static string NewTid()
        {
            return Rnd.Next(100000000, 999999999).ToString() + "4";
        }

        private static long NewIid()
        {
            return Rnd.Next(100000000, 999999999) * 100L + Rnd.Next(100);
        }

        // The SyncService's answers to an operation: each result as the service's data contract serializer writes it.
        private static void Sync(string operation, params object[] results)
        {
            Answer(SyncHost, SyncPath, operation, results.Select(r =>
            {
                StringBuilder xml = new StringBuilder();
                using (XmlWriter w = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    new DataContractSerializer(r.GetType(), operation + "Result", "http://tempuri.org/").WriteObject(w, r);
                return Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\">" + xml + "</" + operation + "Response>");
            }).ToArray());
        }

        // The SyncService's answers to an operation, each result's members written out.
        private static void SyncXml(string operation, params string[] results)
        {
            Answer(SyncHost, SyncPath, operation, results.Select(r => Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result xmlns:a=\"http://schemas.datacontract.org/2004/07/TMallSyncService\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">"
                + r + "</" + operation + "Result></" + operation + "Response>")).ToArray());
        }

        // Taobao's open platform (TBULSetting.TOP_INTERFACE_URL): its JSON answers to an API, in turn.
        private static void Top(string api, params string[] json)
        {
            Answer("gw.api.taobao.com", "/router/rest", api, json);
        }

        // The values of an element (whatever its prefix) in the requests of an operation, XML text decoded.
        private static string[] Sent(JobRun run, string operation, string element)
        {
            return run.CallsTo(operation).SelectMany(c => Regex.Matches(c["body"].ToString(), "<(?:\\w+:)?" + element + ">([^<]*)<").Cast<Match>())
                .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }

        private static string Body(JobRun run, string method)
        {
            return string.Join("\n", run.CallsTo(method).Select(c => c["body"].ToString()));
        }

        // The row closed "Y" (else the process log tells why).
        private static void Ok(JobRun run)
        {
            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
        }

        // An ERP order of the shop for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            props = new[] { "CFROM", "TBUL", "CREFE", tid }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        // A paid trade of one line (2 of a new SKU for 178 + 10 freight) as the mall's trade JSON in the SyncService's answer, and the SKU's ERP rows.
        private static string PaidTrade(string tid, out string sku)
        {
            sku = NewCode("A", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            Exec("insert into espaym (pmmakt, pmpaym, pmname, pmseqn) select 'CN', 'ALIPAY', '支付宝支付', 1 where not exists (select 1 from espaym where pmmakt = 'CN' and pmpaym = 'ALIPAY')");
            return Saved + "<a:Result>" + SecurityElement.Escape("{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\",\"buyer_nick\":\"buyer\",\"buyer_email\":\"ul@example.com\","
                + "\"buyer_alipay_no\":\"a1@example.com\",\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\",\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\","
                + "\"receiver_name\":\"张三\",\"receiver_state\":\"上海\",\"receiver_city\":\"上海市\",\"receiver_district\":\"黄浦区\",\"receiver_address\":\"某路1号\",\"receiver_mobile\":\"13800000000\","
                + "\"orders\":{\"order\":[{\"num\":2,\"title\":\"T-shirt\",\"payment\":\"178.00\",\"divide_order_fee\":\"178.00\",\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}") + "</a:Result>";
        }

        // The ERP order saved for the trade (its id), with its amount and line.
        private static string SavedOrder(string tid, string sku)
        {
            DataTable order = Rows("select h.ohtxnt, h.ohtamt from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid"
                + " join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'TBUL'", "@tid", tid);
            Assert.Equal(178m, order.Rows.Cast<DataRow>().Single()["ohtamt"]);
            string id = order.Rows[0]["ohtxnt"].ToString();
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            return id;
        }

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            SyncXml("GetTrades", "<a:Orders>" + string.Concat(tids.Select(t => "<a:TradeOrder><a:JDPModified>2020-01-01 10:00:00</a:JDPModified><a:Tid>" + t + "</a:Tid></a:TradeOrder>")) + "</a:Orders>", "<a:Orders/>");
            Answer(SyncHost, SyncPath, "SendGoodsTop", Soap("<SendGoodsTopResponse xmlns=\"http://tempuri.org/\"><SendGoodsTopResult/></SendGoodsTopResponse>"));
        }

        [Fact]
        public void DownloadSavesThePendingTradeAsAnErpOrderOfTheShop()
        {
            string tid = NewTid(), sku;
            SyncXml("GetOrderDetail", PaidTrade(tid, out sku));
            SyncXml("GetProcessOrders", "<a:GetProcessOrdersResponse><a:Tid>" + tid + "</a:Tid></a:GetProcessOrdersResponse>", "");
            SyncXml("SaveProcessOrder", Saved);
            Top("taobao.trades.sold.increment.get", "{\"trades_sold_increment_get_response\":{\"total_results\":0,\"trades\":{\"trade\":[]}}}");

            JobRun run = Run("TBUL", "Order", "Download");

            Ok(run);
            string id = SavedOrder(tid, sku);
            Assert.Contains("eula官方旗舰店", Body(run, "GetProcessOrders"));
            Assert.Contains("<eid>" + id + "</eid>", Body(run, "SaveProcessOrder"));
        }

        [Fact]
        public void SaveOrderSavesTheTradeLeftToDownloadAgain()
        {
            string tid = NewTid(), sku;
            SyncXml("GetOrderDetail", PaidTrade(tid, out sku));
            Exec("insert into um_tradeid (site, tradeid, status, modifytime) values ('TBUL', @t, 'F', now())", "@t", tid);

            JobRun run = Run("TBUL", "Order", "SaveOrder");

            Ok(run);
            string id = SavedOrder(tid, sku);
            Assert.Equal("Y", Scalar("select status from um_tradeid where site = 'TBUL' and tradeid = @t", "@t", tid));
            Assert.Contains("TBUL拉单完成:" + id + ":" + tid + "|", run.Log);
        }

        [Fact]
        public void CompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            TradesAndSendGoods();

            JobRun run = Run("TBUL", "Order", "Completed", id);

            Ok(run);
            Assert.Contains(run.Log, l => l.StartsWith("TBULOrder Completed(" + id + ")执行成功"));
            Assert.Equal(new[] { "SF", "SF1234567890", tid }, Sent(run, "SendGoodsTop", "CompanyCode").Concat(Sent(run, "SendGoodsTop", "OutSid")).Concat(Sent(run, "SendGoodsTop", "Tid")));
            Assert.Contains(">eula官方旗舰店<", Body(run, "SendGoodsTop"));
        }

        [Fact]
        public void CompletedDoesNotShipAReturnOrder()
        {
            string id = ErpOrder(NewTid(), "Y", "SF1234567890", "SLEND", "SFE", "RETUN", "R1");

            JobRun run = Run("TBUL", "Order", "Completed", id);

            Ok(run);
            Assert.Contains("退换货单不执行发货:R1|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderThatTaobaoClosed()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            SyncXml("GetOrderDetail", Saved + "<a:Result>{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"TRADE_CLOSED_BY_TAOBAO\"}}}</a:Result>");

            JobRun run = Run("TBUL", "Order", "Cancel");

            Ok(run);
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains("TBUL关闭订单成功！订单:" + id + "|", run.Log);
        }

        [Fact]
        public void CancelOrderClosesTheUnpaidTradeOnTheShop()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            SyncXml("GetOrderDetail", Saved + "<a:Result>{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_BUYER_PAY\"}}}</a:Result>");
            Sync("TradeClose", new tmallsync.Trade_CloseResponse { JsonResponse = "{\"trade_close_response\":{\"trade\":{\"tid\":" + tid + "}}}" });

            JobRun run = Run("TBUL", "Order", "CancelOrder", id);

            Ok(run);
            Assert.Equal(new[] { tid, "买家不想买了", "eula官方旗舰店" }, Sent(run, "TradeClose", "tid").Concat(Sent(run, "TradeClose", "closeReason")).Concat(Sent(run, "TradeClose", "sellerNick")));
            Assert.Contains(run.Mails, m => m.Contains("TBUL取消订单程序:取消订单操作成功" + id));
        }

        [Fact]
        public void ClearSendGoodShipsAgainTheShippedOrdersOfTheWaitingTrades()
        {
            string tid = NewTid();
            ErpOrder(tid, "Y", "YD1234567890", "SLEND", "YDA");
            TradesAndSendGoods(tid);

            JobRun run = Run("TBUL", "Order", "ClearSendGood");

            Ok(run);
            Assert.Equal(2, run.CallsTo("GetTrades").Count);
            Assert.Equal(new[] { "YUNDA", tid }, Sent(run, "SendGoodsTop", "CompanyCode").Concat(Sent(run, "SendGoodsTop", "Tid")));
        }

        [Fact]
        public void ReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            ErpOrder(tid, "Y", "EMS123456789", "SLEND", "EMS");
            ErpOrder(waiting, "V", "", "SLEND", "EMS");
            TradesAndSendGoods(tid, waiting);

            JobRun run = Run("TBUL", "Order", "ReCompleted", "WAIT_SELLER_SEND_GOODS");

            Ok(run);
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            Assert.Equal(new[] { tid }, Sent(run, "SendGoodsTop", "Tid"));
        }

        [Fact]
        public void RedownloadHandsBackThePaidTradesThatHaveNoErpOrder()
        {
            string tid = NewTid(), saved = NewTid();
            ErpOrder(saved, "P", null);
            TradesAndSendGoods(tid, saved);
            SyncXml("SaveProcessOrder", Saved);

            JobRun run = Run("TBUL", "Order", "redownload", "ALL");

            Ok(run);
            Assert.Equal(new[] { tid, "W" }, Sent(run, "SaveProcessOrder", "tid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        [Fact]
        public void DownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid(), sku;
            SyncXml("GetOrderDetail", PaidTrade(tid, out sku));
            string id = ErpOrder(tid, "P", null);
            SyncXml("SaveProcessOrder", Saved);

            JobRun run = Run("TBUL", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            Assert.Equal(new[] { id, "P" }, Sent(run, "SaveProcessOrder", "eid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        [Fact]
        public void RefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            Func<string, string, string> refunds = (tid, status) => Saved + "<a:RefundOrders><a:RefundOrder><a:Response>"
                + "{\"refund_get_response\":{\"refund\":{\"refund_id\":77" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}</a:Response></a:RefundOrder></a:RefundOrders>";
            string none = Saved + "<a:RefundOrders/>";
            SyncXml("GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("TBUL", "Order", "RefundOrderMark");

            Ok(run);
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TBUL' and tradeid = @t", "@t", asked));
            Assert.Equal("77" + agreed, Scalar("select refundid from um_refundorder where site = 'TBUL' and tradeid = @t and logtype = 'L'", "@t", agreed));
            Assert.Equal("WAIT_BUYER_RETURN_GOODS", Scalar("select status from es_taobaorefundmark where tid = @t", "@t", agreed));
        }

        // Order steps that the shop doesn't support: the row fails with the reason.
        [Theory]
        [InlineData("GotAPayment")]
        [InlineData("VerifyOrder")]
        public void OrderStepsTheShopDoesNotSupportFail(string method)
        {
            JobRun run = Run("TBUL", "Order", method, "GIOCN1");

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains(new NotSupportedException().Message) && l.EndsWith("|F"));
        }
    }
}
