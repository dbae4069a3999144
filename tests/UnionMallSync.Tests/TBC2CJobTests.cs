/*
 * Runs the Taobao C2C shop's order, product and on-sale jobs from start to finish and checks what
 * they do. Each test seeds ERP rows with Exec and sets the answers that the SyncService, the Qimen
 * gateway and the open platform give to each API. It then runs one job through Run and inspects
 * the job's log, the requests it made (Body, Sent, Files, CallsTo, FormValues) and the rows it
 * wrote. Shared helpers build the fixtures: ErpOrder ties an ERP order to a trade through its
 * CFROM and CREFE properties, PaidTrade writes a SKU's rows and returns the matching trade JSON,
 * and MallItem records a shop item of a style in unskun. Every test sets all its answers before it
 * calls Run.
 */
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
    /// The jobs of the Taobao C2C shop (TBC2COrder, TBC2CProduct, TBC2COnSale), run from the start
    /// against the stand-ins: the maker's SyncService (tmallsync) and the shop's Qimen gateway.
    /// </summary>
    public class TBC2CJobTests
    {
        /// <summary>
        /// Host and path of the SyncService endpoint. Answers for its methods (GetTrades,
        /// SaveProcessOrder, GetRefunds and the rest) are registered under this pair.
        /// </summary>
        private const string SyncHost = "127.0.0.1", SyncPath = "/UnionMallSync/tmallsync/SyncService.svc";
        // TBC2CSetting.QimenUrl
        private const string QimenHost = "2usrc429eg.api.taobao.com", QimenPath = "/router/qm";

        /// <summary>
        /// One shared generator that every NewTid call draws from.
        /// </summary>
        private static readonly Random Rnd = new Random();

        private static string NewTid()
        {
            // Random.Next excludes its upper bound, so this is a number from 100000000 to
            // 999999998 with "3" appended. The result is a 10-character trade id ending in 3, for
            // example 123456789 gives "1234567893".
            return Rnd.Next(100000000, 999999999).ToString() + "3";
        }

        // The Qimen gateway's answers to an API: each its resultData (JSON), the call a success.
        private static void Qimen(string api, params string[] resultData)
        {
            // Each resultData is wrapped in a response envelope with success set to true. The call
            // is therefore always a success, and the job sees only what the inner JSON says, such
            // as its IsError flag.
            Answer(QimenHost, QimenPath, api, resultData.Select(d => "{\"response\":{\"success\":true,\"resultData\":" + d + "}}").ToArray());
        }

        // An ERP order of the shop for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            // Only the header id, status and express number are written to esordh. Amount columns
            // stay unset, which the held-order tests depend on.
            string id = NewCode("GIOCN", 12);
            // A null expressNo passes straight through as the parameter value. The ReCompleted
            // test passes an empty string instead, to get an order with no express number.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM=TBC2C and CREFE=tid come first. They are the two properties that link the
            // order to the shop and to the trade, as SavedOrder's join also shows. The caller's
            // props must come in name, value pairs, because the loop reads props[i + 1] for every
            // even i.
            props = new[] { "CFROM", "TBC2C", "CREFE", tid }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        // A paid trade of one line (2 of a new SKU for 178 + 10 freight) as the mall's trade JSON, and the SKU's ERP rows.
        private static string PaidTrade(string tid, out string sku)
        {
            // The SKU code is split by position. The first 11 characters are the style, the next
            // two the colour, and the two after that the size, so the code must have at least 15
            // characters.
            sku = NewCode("A", 14);
            // The style row gets an original price of 99, and the SKU row in esskun gets status
            // 'A'.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            // The payment method row is inserted only when no CN/ALIPAY row exists yet, so
            // repeated runs against the same database add no duplicates.
            Exec("insert into espaym (pmmakt, pmpaym, pmname, pmseqn) select 'CN', 'ALIPAY', '支付宝支付', 1 where not exists (select 1 from espaym where pmmakt = 'CN' and pmpaym = 'ALIPAY')");
            // Amounts are consistent: the line's payment of 178.00 plus post_fee of 10.00 gives
            // the trade payment of 188.00. Both the trade and its single line carry the status
            // WAIT_SELLER_SEND_GOODS.
            return "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\",\"buyer_nick\":\"buyer\",\"buyer_email\":\"c2c@example.com\","
                + "\"buyer_alipay_no\":\"a1@example.com\",\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\",\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\","
                + "\"receiver_name\":\"张三\",\"receiver_state\":\"上海\",\"receiver_city\":\"上海市\",\"receiver_district\":\"黄浦区\",\"receiver_address\":\"某路1号\",\"receiver_mobile\":\"13800000000\","
                + "\"orders\":{\"order\":[{\"num\":2,\"title\":\"T-shirt\",\"payment\":\"178.00\",\"divide_order_fee\":\"178.00\",\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}";
        }

        // The ERP order saved for the trade (its id), with its amount and line.
        private static string SavedOrder(string tid, string sku)
        {
            // The header is found only through its two properties, CREFE equal to the trade id and
            // CFROM equal to TBC2C. Single() then requires exactly one such order.
            DataTable order = Rows("select h.ohtxnt, h.ohtamt from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid"
                + " join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'TBC2C'", "@tid", tid);
            // The header amount expected is 178, the line payment, not the 188 that includes
            // freight.
            Assert.Equal(178m, order.Rows.Cast<DataRow>().Single()["ohtamt"]);
            string id = order.Rows[0]["ohtxnt"].ToString();
            // The order's one detail row must hold the SKU with a quantity of 2, matching the
            // trade's num.
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            return id;
        }

        /// <summary>
        /// SOAP fragment of a result that is not an error: ErrMsg is nil and IsError is false.
        /// Tests put it in front of any payload to make a SyncService call succeed.
        /// </summary>
        private const string Saved = "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>";

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            // GetTrades gets two answers: first a page holding one TradeOrder per tid, then an
            // empty page that ends the listing. With no tids, the first page has an empty Orders
            // element.
            Answer(SyncHost, SyncPath, "GetTrades", SyncResult("GetTrades", "<a:Orders>" + string.Concat(tids.Select(t => "<a:TradeOrder><a:JDPModified>2020-01-01 10:00:00</a:JDPModified><a:Tid>" + t + "</a:Tid></a:TradeOrder>")) + "</a:Orders>"),
                SyncResult("GetTrades", "<a:Orders/>"));
            // SendGoodsTop answers with an empty result. Tests then read the shipping request from
            // Body.
            Answer(SyncHost, SyncPath, "SendGoodsTop", Soap("<SendGoodsTopResponse xmlns=\"http://tempuri.org/\"><SendGoodsTopResult/></SendGoodsTopResponse>"));
        }

        /// <summary>
        /// GetProcessOrders lists the trade once and then returns nothing, GetOrderDetail returns
        /// the paid trade, and SaveProcessOrder accepts the mark.
        /// </summary>
        [Fact]
        public void DownloadSavesThePendingTradeAsAnErpOrderOfTheShop()
        {
            string tid = NewTid(), sku;
            string trade = PaidTrade(tid, out sku);
            Answer(SyncHost, SyncPath, "GetProcessOrders", SyncResult("GetProcessOrders", "<a:GetProcessOrdersResponse><a:Tid>" + tid + "</a:Tid></a:GetProcessOrdersResponse>"), SyncResult("GetProcessOrders", ""));
            // The trade JSON is XML-escaped with SecurityElement.Escape, because it travels as the
            // text of the Result element in the SOAP answer.
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>" + SecurityElement.Escape(trade) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run("TBC2C", "Order", "Download");

            Ok(run);
            // Besides the order row, the requests must carry the shop's nick when listing pending
            // trades, and the new ERP order id as eid when the trade is marked.
            string id = SavedOrder(tid, sku);
            Assert.Contains("佐丹奴掌柜", Body(run, "GetProcessOrders"));
            Assert.Contains("<eid>" + id + "</eid>", Body(run, "SaveProcessOrder"));
        }

        [Fact]
        public void CompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            // The order is shipped (status Y) with an express number and the SLEND property SFE.
            string id = ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            TradesAndSendGoods();

            // Completed takes the ERP order id as its parameter.
            JobRun run = Run("TBC2C", "Order", "Completed", id);

            Ok(run);
            Assert.Contains(run.Log, l => l.StartsWith("TBC2COrder Completed(" + id + ")执行成功"));
            // The shipping request must carry the express number, the trade id and the shop's
            // nick, each as the whole text of an element.
            string body = Body(run, "SendGoodsTop");
            Assert.Contains(">SF1234567890<", body);
            Assert.Contains(">" + tid + "<", body);
            Assert.Contains(">佐丹奴掌柜<", body);
        }

        [Fact]
        public void CompletedDoesNotShipAReturnOrder()
        {
            // The same shipped order, but with a RETUN property of R1. That property is what makes
            // the job log a return order and skip shipping.
            string id = ErpOrder(NewTid(), "Y", "SF1234567890", "SLEND", "SFE", "RETUN", "R1");

            JobRun run = Run("TBC2C", "Order", "Completed", id);

            Ok(run);
            Assert.Contains("退换货单不执行发货:R1|", run.Log);
            // No request of any kind is made to any service.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderThatTaobaoClosed()
        {
            string tid = NewTid();
            // A held order (status B) with no express number, whose trade GetOrderDetail reports
            // as TRADE_CLOSED_BY_TAOBAO.
            string id = ErpOrder(tid, "B", null);
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"TRADE_CLOSED_BY_TAOBAO\"}}}</a:Result>"));

            JobRun run = Run("TBC2C", "Order", "Cancel");

            Ok(run);
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains("TBC2C关闭订单成功！订单:" + id + "|", run.Log);
        }

        [Fact]
        public void ReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            // Two orders listed by GetTrades. One is shipped (Y) with an EMS number; the other is
            // waiting (V) with an empty express number.
            ErpOrder(tid, "Y", "EMS123456789", "SLEND", "EMS");
            ErpOrder(waiting, "V", "", "SLEND", "EMS");
            TradesAndSendGoods(tid, waiting);

            // ReCompleted is given the trade status to scan. Both trades are counted in the log,
            // but only the shipped one with an express number appears in the SendGoodsTop request.
            JobRun run = Run("TBC2C", "Order", "ReCompleted", "WAIT_SELLER_SEND_GOODS");

            Ok(run);
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            Assert.Contains(">" + tid + "<", Body(run, "SendGoodsTop"));
            Assert.DoesNotContain(waiting, Body(run, "SendGoodsTop"));
        }

        [Fact]
        public void RedownloadHandsBackThePaidTradesThatHaveNoErpOrder()
        {
            string tid = NewTid(), saved = NewTid();
            // Only the second trade already has an ERP order (status P).
            ErpOrder(saved, "P", null);
            TradesAndSendGoods(tid, saved);
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            // Of the trades GetTrades lists, only those with no ERP order are marked back through
            // SaveProcessOrder, with estatus W. The trade that has an order must not appear in the
            // request at all.
            JobRun run = Run("TBC2C", "Order", "redownload", "ALL");

            Ok(run);
            string body = Body(run, "SaveProcessOrder");
            Assert.Contains("<tid>" + tid + "</tid>", body);
            Assert.Contains("<estatus>W</estatus>", body);
            Assert.DoesNotContain(saved, body);
        }

        [Fact]
        public void DownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid();
            // The trade already has an ERP order in status P. The job then skips GetOrderDetail
            // and reports the existing order id with that status.
            string id = ErpOrder(tid, "P", null);
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run("TBC2C", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            Assert.Empty(run.CallsTo("GetOrderDetail"));
            string body = Body(run, "SaveProcessOrder");
            Assert.Contains("<eid>" + id + "</eid>", body);
            Assert.Contains("<estatus>P</estatus>", body);
        }

        // An order held (B) for the trade, whose amount (none) is not the 188.00 paid: the trade's mark is cleared, and stays so.
        [Fact]
        public void DownLoadTradeDetailNewLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku;
            // The held order's amount is never set, so it cannot equal the trade's 188.00 payment.
            // The SaveProcessOrder request must not name this order.
            string id = ErpOrder(tid, "B", null);
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>" + SecurityElement.Escape(PaidTrade(tid, out sku)) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run("TBC2C", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            Assert.DoesNotContain(id, run.CallsTo("SaveProcessOrder").Single()["body"].ToString());
        }

        [Fact]
        public void RefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // Builds one GetRefunds answer holding a single refund of a trade with the given
            // status. The refund_id is "77" followed by the trade id.
            Func<string, string, string> refunds = (tid, status) => SyncResult("GetRefunds", Saved + "<a:RefundOrders><a:RefundOrder><a:Response>"
                + "{\"refund_get_response\":{\"refund\":{\"refund_id\":77" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}</a:Response></a:RefundOrder></a:RefundOrders>");
            string none = SyncResult("GetRefunds", Saved + "<a:RefundOrders/>");
            // The four answers come in order: the asked refund, an empty list, the agreed refund,
            // another empty list. This gives two listings, each one page followed by an end.
            Answer(SyncHost, SyncPath, "GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("TBC2C", "Order", "RefundOrderMark");

            Ok(run);
            // A refund awaiting the seller's agreement is logged with type R. A refund waiting for
            // the buyer to return goods is logged with type L and its refund id, and its status is
            // also written to es_taobaorefundmark.
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TBC2C' and tradeid = @t", "@t", asked));
            Assert.Equal("77" + agreed, Scalar("select refundid from um_refundorder where site = 'TBC2C' and tradeid = @t and logtype = 'L'", "@t", agreed));
            Assert.Equal("WAIT_BUYER_RETURN_GOODS", Scalar("select status from es_taobaorefundmark where tid = @t", "@t", agreed));
        }

        [Fact]
        public void DownLoadTradeDetailQimenSavesTheTradeAndMarksItWithTheOrder()
        {
            string tid = NewTid(), sku;
            string trade = PaidTrade(tid, out sku);
            // Result is a JSON string field here, so the trade JSON is encoded with
            // JsonConvert.ToString, which quotes and escapes it.
            Qimen("selbevo.order.getorddetail", "{\"IsError\":false,\"Result\":" + Newtonsoft.Json.JsonConvert.ToString(trade) + "}");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run("TBC2C", "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            string id = SavedOrder(tid, sku);
            string body = Body(run, "selbevo.qimen.saveprocessorder");
            // The Qimen request is form-encoded, so the order id and trade id appear as eid= and
            // tid= pairs. The detail request must also carry target_app_key.
            Assert.Contains("eid=" + id, body);
            Assert.Contains("tid=" + tid, body);
            Assert.Contains("target_app_key=YOUR_APP_KEY", Body(run, "selbevo.order.getorddetail"));
        }

        [Fact]
        public void DownLoadTradeDetailQimenLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku;
            // The same held order with no amount as in the SyncService variant, now reached
            // through the Qimen gateway.
            string id = ErpOrder(tid, "B", null);
            Qimen("selbevo.order.getorddetail", "{\"IsError\":false,\"Result\":" + Newtonsoft.Json.JsonConvert.ToString(PaidTrade(tid, out sku)) + "}");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run("TBC2C", "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            Assert.DoesNotContain(id, run.CallsTo("selbevo.qimen.saveprocessorder").Single()["body"].ToString());
        }

        [Fact]
        public void DownLoadTradeDetailQimenMarksATradeThatCannotBeSavedFailedOnTheShop()
        {
            string tid = NewTid(), sku;
            // The trade's created time is replaced with text that is not a timestamp, so the trade
            // cannot be saved as an ERP order.
            string trade = PaidTrade(tid, out sku).Replace("2026-12-01 10:00:00", "yesterday");
            Qimen("selbevo.order.getorddetail", "{\"IsError\":false,\"Result\":" + Newtonsoft.Json.JsonConvert.ToString(trade) + "}");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run("TBC2C", "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            string body = Body(run, "selbevo.qimen.saveprocessorder");
            // The failed trade is marked with an empty eid and estatus F, next to the URL-escaped
            // shop nick. A mail naming the job, the shop and the trade id is also sent.
            Assert.Contains("eid=&estatus=F&nick=" + Uri.EscapeDataString("佐丹奴掌柜"), body);
            Assert.Contains("tid=" + tid, body);
            Assert.Contains(run.Mails, m => m.Contains(" DownLoadTradeDetailQimen err TBC2C拉单错误信息 " + tid));
        }

        [Fact]
        public void DownLoadTradeDetailQimenPushOnlyMarksATradeAlreadyShipped()
        {
            string tid = NewTid();
            // An order that is already shipped (Y) with express number SF1. Push skips the trade
            // detail and marks the trade with this order and estatus Y.
            string id = ErpOrder(tid, "Y", "SF1");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run("TBC2C", "Order", "DownLoadTradeDetailQimenPush", tid);

            Ok(run);
            Assert.Empty(run.CallsTo("selbevo.order.getorddetail"));
            string body = Body(run, "selbevo.qimen.saveprocessorder");
            Assert.Contains("eid=" + id, body);
            Assert.Contains("estatus=Y", body);
        }

        [Fact]
        public void RefundOrderMarkQimenSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // Qimen form of the refund answer. Each Response is the refund JSON as an escaped
            // string, with a refund_id of "88" followed by the trade id.
            Func<string, string, string> refunds = (tid, status) => "{\"IsError\":false,\"RefundOrders\":[{\"Response\":" + Newtonsoft.Json.JsonConvert.ToString(
                "{\"refund_get_response\":{\"refund\":{\"refund_id\":88" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}") + "}]}";
            string none = "{\"IsError\":false,\"RefundOrders\":[]}";
            Qimen("selbevo.qimen.getrefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("TBC2C", "Order", "RefundOrderMarkQimen");

            Ok(run);
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TBC2C' and tradeid = @t", "@t", asked));
            Assert.Equal("88" + agreed, Scalar("select refundid from um_refundorder where site = 'TBC2C' and tradeid = @t and logtype = 'L'", "@t", agreed));
            // The getrefunds request carries r_status=WAIT_SELLER_AGREE, the status of the first
            // listing.
            Assert.Contains("r_status=WAIT_SELLER_AGREE", Body(run, "selbevo.qimen.getrefunds"));
        }

        // Taobao's open platform (TaobaoSetting.TOP_INTERFACE_URL, TBC2CSetting's too): its JSON answers to an API, in turn.
        private static void Top(string api, params string[] json)
        {
            // Every open platform API shares one host and path. Tests tell them apart by the api
            // name.
            Answer("gw.api.taobao.com", "/router/rest", api, json);
        }

        // The item of a style as the SyncService's GetItem gives it: the mall's item JSON.
        private static tmallsync.GetItemResponse StoredItem(string itemJson)
        {
            // Wraps the item JSON in item_get_response, in the shape the job reads from
            // ItemResponse.
            return new tmallsync.GetItemResponse { ItemResponse = "{\"item_get_response\":{\"item\":" + itemJson + "}}" };
        }

        // An item of the style on the shop, known to the ERP by its mall id (unskun).
        private static long MallItem(string style)
        {
            // The row ties a fresh item id (ukusty) to the style (ukgsty) and to its first SKU,
            // style plus "0101" (ukgsku). The ukusku value is a random K code that nothing later
            // reads.
            long iid = NewIid();
            Exec("insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum) values ('TBC2C', @k, @i, @g, @s, '0')",
                "@k", NewID("K"), "@i", iid.ToString(), "@g", style + "0101", "@s", style);
            return iid;
        }

        [Fact]
        public void DownloadSkuKeepsTheMallIdsOfTheShopsItemsAndTheirSkusWhereIteminstockFindsThem()
        {
            string style = NewCode("S", 10);
            long iid = NewIid();
            // One stored item on sale, with a single SKU of the style's 01 colour and 01 size and
            // a sku_id of 5. The count of 1 tells the job there is only this item.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"created\":\""
                + Now() + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"sku_id\":5}]}}") } });

            JobRun run = Run("TBC2C", "Product", "DownloadSku", "ALL");

            Ok(run);
            // DownloadSku keeps two kinds of rows. A TBC2C row keyed by the style holds the item
            // id and ukunum "0". A row under site '51', keyed by the SKU, holds the style, the
            // item id and the sku_id "5".
            Assert.Equal(new object[] { iid.ToString(), "0" }, Rows("select ukusku, ukunum from unskun where uksite = 'TBC2C' and ukgsku = @s", "@s", style).Rows[0].ItemArray);
            Assert.Equal(new object[] { style, iid.ToString(), "5" }, Rows("select ukgsty, ukusty, ukusku from unskun where uksite = '51' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Contains("佐丹奴掌柜", Body(run, "GetItems"));

            // The next job of the style finds the item that DownloadSku kept.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());
            run = Run("TBC2C", "Product", "iteminstock", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
        }

        [Fact]
        public void UpdatePriceSendsNoPriceAndSaysSo()
        {
            string style = NewCode("S", 10);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);

            // UpdatePrice logs that prices cannot be updated and calls nothing, even though the
            // style has a price.
            JobRun run = Run("TBC2C", "Product", "UpdatePrice", style);

            Ok(run);
            Assert.Contains("不能更新价格|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void IteminstockTakesTheStylesItemOnSaleOffAndLeavesTheOneInStore()
        {
            string style = NewCode("S", 10);
            long iid = NewIid();
            // The item as DownloadSku keeps it (the style's row), and one kept beside a SKU.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) values ('TBC2C', @s, @s, @i, '0')", "@s", style, "@i", iid.ToString());
            Exec("insert into unskun (uksite, ukusty, ukgsku) values ('TBC2C', @i, @g)", "@i", (iid + 1).ToString(), "@g", style + "0102");
            // GetItem answers in turn: the first item is on sale, the second already in stock.
            // Only the first is delisted.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"), StoredItem("{\"num_iid\":" + (iid + 1) + ",\"approve_status\":\"instock\"}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run("TBC2C", "Product", "iteminstock", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
        }

        [Fact]
        public void ItemonsaleListsTheWarehousedItemWithItsSkusStock()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The item is in stock, with SKU quantities of 3 and 5. Listing sends their sum, 3 + 5
            // = 8, as Num.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\",\"skus\":{\"sku\":[{\"quantity\":3},{\"quantity\":5}]}}"));
            Sync("ItemUpdateListingExecute", new ItemUpdateListingResponse());

            JobRun run = Run("TBC2C", "Product", "itemonsale", style);

            Ok(run);
            Assert.Equal(new[] { "8" }, Sent(run, "ItemUpdateListingExecute", "Num"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateListingExecute", "NumIid"));
            Assert.Contains(style + "商品上架成功|", run.Log);
        }

        [Fact]
        public void FreeShippingUpdatesTheItemAsFreightPaidBySeller()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            // FreeShipping sends the item id in numIID_Must, freight_payer SELLER and postage_id
            // 0.
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run("TBC2C", "Product", "FreeShipping", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            Assert.Equal(new[] { "SELLER" }, Sent(run, "ItemUpdateExecute2", "freight_payer"));
            Assert.Equal(new[] { "0" }, Sent(run, "ItemUpdateExecute2", "postage_id"));
        }

        [Fact]
        public void ShippingUpdatesTheItemAsFreightPaidByBuyerWithThePostageTemplate()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run("TBC2C", "Product", "Shipping", style);

            Ok(run);
            Assert.Equal(new[] { "BUYER" }, Sent(run, "ItemUpdateExecute2", "freight_payer"));
            // Shipping sends freight_payer BUYER together with the postage template id 1355634.
            Assert.Equal(new[] { "1355634" }, Sent(run, "ItemUpdateExecute2", "postage_id"));
        }

        [Fact]
        public void GetPicCatalogAsksForThePictureCategory()
        {
            Sync("PictureCategoryGetExecute2", new PictureCategoryGetResponse { PictureCategories = new List<PictureCategory>() });

            JobRun run = Run("TBC2C", "Product", "GetPicCatalog", "123");

            Ok(run);
            // The job's parameter is passed unchanged as the PictureCategoryId of the request.
            Assert.Equal(new[] { "123" }, Sent(run, "PictureCategoryGetExecute2", "PictureCategoryId"));
        }

        [Fact]
        public void UpdateOnhandOfASkuSendsItsStockLessWhatTheShopHoldsBack()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = MallItem(style);
            // 10 units on hand of the style's 01 colour, 02 size SKU, which the stored item lists.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", sku, "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The shop holds back 2 of the SKU (with_hold_quantity), and the quantity update
            // succeeds.
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"with_hold_quantity\":2}]}}}");
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("TBC2C", "Product", "UpdateOnhand", sku);

            Ok(run);
            string body = Body(run, "taobao.item.quantity.update");
            // 10 on hand, less the buffer of 3 that the job keeps and the 2 the shop holds back.
            Assert.Contains("quantity=5", body);
            Assert.Contains("outer_id=" + sku, body);
            Assert.Contains("num_iid=" + iid, body);
            // The quantity sent is logged under channel 51 with status Y.
            Assert.Equal(new object[] { 5, "Y" }, Rows("select qty, status from um_invylog where channel = 51 and skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void UpdateOnhandOfAllLogsNoStockAsSentWhenTheShopRefusesTheQuantities()
        {
            string style = NewCode("S", 10), sku = style + "0101";
            long iid = MallItem(style);
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '01', 10)", "@k", sku, "@s", style);
            // Listed puts the item among the shop's items, so UpdateOnhand with no parameter
            // reaches this SKU.
            Listed(new Item { NumIid = iid, OuterId = style });
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            Sync("SkusCustomGetExecute2", new SkusCustomGetResponse { Skus = new List<Sku>() });
            // The quantity update is refused with error 15.
            Sync("SkusQuantityUpdateExecute2", new SkusQuantityUpdateResponse { ErrCode = "15", ErrMsg = "Remote service error", SubErrMsg = "系统错误，请稍后再试" });
            Answer(SyncHost, "/UnionMallSync/UMSDK/SDK.svc", "CancelOnhandMovementByStyle", Soap("<CancelOnhandMovementByStyleResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("TBC2C", "Product", "UpdateOnhand");

            Ok(run);
            // The job makes exactly one quantity request, and no stock row is logged with status Y
            // for the SKU.
            Assert.Single(run.CallsTo("SkusQuantityUpdateExecute2"));
            Assert.Equal(0L, Scalar("select count(*) from um_invylog where skun = @k and status = 'Y'", "@k", sku));
        }

        [Fact]
        public void UpdateOnhandOfASkuTheItemLacksAddsItKeepingTheItemsProperties()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = MallItem(style);
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", sku, "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The shop has no such SKU, and the quantity update fails because the SKU's properties
            // match no SKU record.
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[]}}}");
            Top("taobao.item.quantity.update", "{\"error_response\":{\"code\":15,\"msg\":\"Remote service error\",\"sub_msg\":\"传入的sku的属性找不到对应的sku记录\"}}");
            // The job then reads the full item and updates it to add the SKU. The props it sends
            // must start with the item's existing props, 20000:29534.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, Props = "20000:29534", Title = "T恤", Price = "99.00",
                Skus = new List<Sku>(), PropImgs = new List<PropImg>() } });
            Sync("ItemUpdateOldExecute", new ItemUpdateResponse());

            JobRun run = Run("TBC2C", "Product", "UpdateOnhand", sku);

            Ok(run);
            Assert.StartsWith("20000:29534", Sent(run, "ItemUpdateOldExecute", "props").Single());
        }

        [Fact]
        public void UpdateImageReplacesAllButTheMainPictureOfTheStylesItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // The item has three pictures, 11, 12 and 13. Picture 11, the main one, is kept; 12
            // and 13 are deleted.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"item_imgs\":{\"item_img\":[{\"id\":11},{\"id\":12},{\"id\":13}]}}"));
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":12}}}");

            JobRun run = RunWithPhotos("UpdateImage", style, style);

            Ok(run);
            // FormValues reads the id sent in each delete request, in order.
            Assert.Equal(new[] { "12", "13" }, FormValues(run, "taobao.item.img.delete", "id"));
            PhotosUploaded(run);
            // Position 6: view 1 as compressed to its 0800 name, not the 1000 original.
            Assert.Equal("6", Sent(run, "ItemImgUploadExecute2", "position")[4]);
            Assert.Matches(@"^01_1_2_1_0800_0800\d+\.jpg$", Sent(run, "ItemImgUploadExecute2", "FileName")[4]);
        }

        [Fact]
        public void UpdateImageByPropReplacesAllButTheMainPictureOfEachItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // UpdateImageByProp reads the pictures from ItemSellerGet rather than GetItem. Of 21
            // and 22, only 22 is deleted, in a single request.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + "}"));
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, PropertyAlias = "1627207:28341:01 Black;",
                ItemImgs = new List<ItemImg> { new ItemImg { Id = 21 }, new ItemImg { Id = 22 } } } });
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":22}}}");

            JobRun run = RunWithPhotos("UpdateImageByProp", style, style);

            Ok(run);
            Assert.Contains("id=22", Body(run, "taobao.item.img.delete"));
            Assert.Single(run.CallsTo("taobao.item.img.delete"));
            PhotosUploaded(run);
        }

        // Runs a product job of a style with colour 01's views 1 to 4 on the shop's photo share and its SS photo on the
        // files share; the main photo (view 1) also where Image.FromFile reads it (RunDrawing). The mall takes each upload.
        private static JobRun RunWithPhotos(string method, string style, string para)
        {
            // The product photo share. Its path is also how RunDrawing finds the main photo of
            // colour 01.
            string share = @"\\imagesrv.example\productphoto";
            // Views 1 to 4 of colour 01, each at 1000 by 1000, and below them the SS photo at 800
            // by 1200 on the files share.
            Photos(share, style, "01_1_2_1_1000_1000.jpg", "01_1_2_2_1000_1000.jpg", "01_1_2_3_1000_1000.jpg", "01_1_2_4_1000_1000.jpg");
            Photos(@"\\files.example\productphoto", style, "SS_0800_1200.jpg");
            Top("taobao.item.img.upload", "{\"item_img_upload_response\":{\"item_img\":{\"id\":51}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());
            // The run is wrapped in RunDrawing, given the main photo's full path on the share.
            return RunDrawing(() => Run("TBC2C", "Product", method, para), share + @"\" + style + @"\01_1_2_1_1000_1000.jpg");
        }

        // The main photo (view 1) to the open platform, and the others (MorePhotosUploaded).
        private static void PhotosUploaded(JobRun run)
        {
            // Exactly one file goes to taobao.item.img.upload: view 1 under its own name followed
            // by digits.
            Assert.Matches(@"^01_1_2_1_1000_1000\d+\.jpg$", Files(run, "taobao.item.img.upload").Single());
            MorePhotosUploaded(run);
        }

        // Through the SyncService views 2, 3 and 4 (3 and 4: two views, as the share lists them) and the SS photo at
        // positions 2 to 5; each a copy of its own (the time in its name).
        private static void MorePhotosUploaded(JobRun run)
        {
            string[] sent = Sent(run, "ItemImgUploadExecute2", "FileName");
            // Only the first four uploads must be at positions 2, 3, 4 and 5. A fifth, as in
            // UpdateImage, may follow.
            Assert.Equal(new[] { "2", "3", "4", "5" }, Sent(run, "ItemImgUploadExecute2", "position").Take(4));
            Assert.Matches(@"^01_1_2_2_1000_1000\d+\.jpg$", sent[0]);
            // The second and third uploads only need to be some view from 1 to 4 of colour 01,
            // since their order follows the share's listing.
            Assert.All(sent.Skip(1).Take(2), f => Assert.Matches(@"^01_1_2_[1-4]_1000_1000\d+\.jpg$", f));
            Assert.Matches(@"^SS_0800_1200\d+\.jpg$", sent[3]);
        }

        [Fact]
        public void UpdateSkuImageByPropReplacesTheColourPicturesOfTheItemsOnSaleWithEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The main photos of colours 01 and 02 on the share.
            Photos(@"\\imagesrv.example\productphoto", style, "01_1_2_1_1000_1000.jpg", "02_1_2_1_1000_1000.jpg");
            // Items on sale come as one page holding the item, then an empty page. The inventory
            // listing and the SKU listing are empty.
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { Items = new List<Item> { new Item { NumIid = iid, OuterId = style } } }, new ItemsOnsaleGetResponse { Items = new List<Item>() });
            Sync("ItemsInventoryGetExecute2", new ItemsInventoryGetResponse { Items = new List<Item>() });
            Sync("ItemSkusGetExecute2", new ItemSkusGetResponse { Skus = new List<Sku>() });
            // The alias names two colours and the item has one colour picture, 31.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;1627207:28342:02 Red;\",\"prop_imgs\":{\"prop_img\":[{\"id\":31}]}}"));
            Sync("ItemPropimgDeleteExecute2", new ItemPropimgDeleteResponse());
            Sync("ItemPropimgUploadExecute2", new ItemPropimgUploadResponse());

            JobRun run = Run("TBC2C", "Product", "UpdateSkuImageByProp");

            Ok(run);
            // Picture 31 is deleted from the item. Each colour's main photo is then uploaded under
            // its own file name.
            Assert.Equal(new[] { "31" }, Sent(run, "ItemPropimgDeleteExecute2", "Id"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemPropimgDeleteExecute2", "NumIid"));
            Assert.Equal(new[] { "01_1_2_1_1000_1000.jpg", "02_1_2_1_1000_1000.jpg" }, Sent(run, "ItemPropimgUploadExecute2", "FileName"));
            // Each uploaded photo's properties are the first two parts of its alias entry, for
            // example "1627207:28341:01 Black" gives "1627207:28341".
            Assert.Equal(new[] { "1627207:28341", "1627207:28342" }, Sent(run, "ItemPropimgUploadExecute2", "properties_Must"));
        }

        [Fact]
        public void UpdateDescSendsTheTitleAndThePageOfTheStyle()
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = MallItem(style);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);
            // The title sent comes from the TBC2C Title setting of the style.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'Title', @t)", "@s", style, "@t", title);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            // GetHtml returns the page XML-escaped inside the SOAP result. The job must unescape
            // it to <p>棉</p> before sending it.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;棉&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            Top("taobao.item.update", "{\"item_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("TBC2C", "Product", "UpdateDesc", style);

            Ok(run);
            string body = Body(run, "taobao.item.update");
            // taobao.item.update is form-encoded, so the title and description are checked in
            // their URL-escaped forms.
            Assert.Contains("num_iid=" + iid, body);
            Assert.Contains("title=" + Uri.EscapeDataString(title), body);
            Assert.Contains("desc=" + Uri.EscapeDataString("<p>棉</p>"), body);
            Assert.Contains("更新内页成功|", run.Log);
        }

        // UpdateProperties runs the same update as UpdateCategory.
        [Theory]
        [InlineData("UpdateCategory")]
        [InlineData("UpdateProperties")]
        public void UpdateCategoryReadsTheMainPhotoAndSendsTheTitleAndDescToTheItemInTheStylesCategory(string job)
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = MallItem(style);
            Exec("insert into um_style (style, oriprice, defaultcolr) values (@s, 99, '01')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'Title', @t)", "@s", style, "@t", title);
            // Category 16 is added only when no TBC2C row with that id and categorytype 0 exists.
            Exec("insert into um_category (site, categoryid, categoryname) select 'TBC2C', '16', 'T恤' where not exists (select 1 from um_category where site = 'TBC2C' and categoryid = '16' and categorytype = 0)");
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TBC2C', @s, '16')", "@s", style);
            // The stored item is already in category 16, with empty props and one picture.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"cid\":16,\"props\":\"\",\"item_imgs\":{\"item_img\":[{\"id\":1}]}}"));
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;棉&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = RunWithPhotos(job, style, style);

            Ok(run);
            // Both jobs send one ItemUpdateExecute2 with the item id, the style's title and the
            // unescaped page.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            Assert.Equal(new[] { title }, Sent(run, "ItemUpdateExecute2", "title"));
            Assert.Equal(new[] { "<p>棉</p>" }, Sent(run, "ItemUpdateExecute2", "desc"));
        }

        [Fact]
        public void UploadProductAddsTheItemOfTheStyleWithItsMainPhotoAndUploadsItsOtherPhotos()
        {
            // A fresh category id, so this style's category is its own.
            string style = NewCode("S", 10), title = NewID("T恤"), cid = NewIid().ToString();
            long iid = NewIid();
            Exec("insert into um_style (style, oriprice, defaultcolr) values (@s, 99, '01')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'Title', @t)", "@s", style, "@t", title);
            Exec("insert into um_category (site, categoryid, categoryname) values ('TBC2C', @c, 'T恤')", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TBC2C', @s, @c)", "@s", style, "@c", cid);
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;棉&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            // UploadImageByChannel answers with the address the job sends as pic_path.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "UploadImageByChannel", Soap("<UploadImageByChannelResponse xmlns=\"http://tempuri.org/\"><UploadImageByChannelResult>http://img.example/" + style + ".jpg</UploadImageByChannelResult></UploadImageByChannelResponse>"));
            Answer("gw.api.taobao.com", "/router/rest", "taobao.item.add", "{\"item_add_response\":{\"item\":{\"num_iid\":" + iid + "}}}");
            // After the add, ItemSellerGet returns the new item, with the style plus colour 01 as
            // its outer id.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style + "01", Cid = long.Parse(cid), Props = "", Title = title, Price = "99.00",
                Skus = new List<Sku>(), PropImgs = new List<PropImg>() } });
            Sync("ItemUpdateOldExecute", new ItemUpdateResponse());
            Answer(SyncHost, "/UnionMallSync/UMSDK/SDK.svc", "CancelOnhandMovementByStyle", Soap("<CancelOnhandMovementByStyleResponse xmlns=\"http://tempuri.org/\"/>"));

            // The parameter is the style followed by colour 01.
            JobRun run = RunWithPhotos("UploadProduct", style, style + "01");

            Ok(run);
            // The main photo goes with the item (and to the picture space for its address); views 2 to 4 (as the share
            // lists them) and the style's SS photo follow at positions 2 to 5, each as a copy of its own.
            Assert.Equal(new[] { "01_1_2_1_1000_1000.jpg" }, Files(run, "taobao.item.add"));
            // pic_path is checked as a whole multipart part: its header, a blank line and then the
            // address.
            Assert.Contains("name=\"pic_path\"\r\nContent-Type: text/plain\r\n\r\nhttp://img.example/" + style + ".jpg\r\n", Body(run, "taobao.item.add"));
            // The file sent to the picture space is the main photo's path on the product share.
            Assert.Equal(new[] { @"\\imagesrv.example\productphoto\" + style + @"\01_1_2_1_1000_1000.jpg" }, Sent(run, "UploadImageByChannel", "filePath"));
            MorePhotosUploaded(run);
        }

        [Fact]
        public void UploadProductOfAStyleWithoutCategoryOnTheShopSaysSoAndAddsNothing()
        {
            string style = NewCode("S", 10);
            // The style has a price but no TBC2C category.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);

            JobRun run = Run("TBC2C", "Product", "UploadProduct", style + "01");

            Ok(run);
            // The log line names the style and ends in |F. No request is made.
            Assert.Contains(style + "没有选择佐丹奴掌柜Category|F", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void GetOnSaleInvyOfAStyleSavesTheStockOnSaleOfItsSkus()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // One SKU of the item, at quantity 4.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"quantity\":4}]}}"));

            JobRun run = Run("TBC2C", "OnSale", "GetOnSaleInvy", style);

            Ok(run);
            // The SKU's quantity is saved under channel '51' with its style.
            Assert.Equal(new object[] { 4, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = '51' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void GetOnSaleInvyOfNeitherAStyleNorAllDoesNothing()
        {
            // A K code is neither a style nor ALL, so the job returns without calling anything.
            JobRun run = Run("TBC2C", "OnSale", "GetOnSaleInvy", NewCode("K", 14));

            Ok(run);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void GetOnSaleInvyBysiteSavesTheStockOfTheItemsOnSaleUnderTheSite()
        {
            // A random six-character site, and an old stock row under channel '51'.
            string style = NewCode("S", 10), site = NewID("", 6), old = NewCode("K", 14);
            long iid = MallItem(style);
            Exec("insert into um_onsaleinvy (channel, skuid, quantity) values ('51', @k, 2)", "@k", old);
            // ItemsOnsaleGetExecute2 returns the item, then an empty list.
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { Items = new List<Item> { new Item { NumIid = iid, OuterId = style } } }, new ItemsOnsaleGetResponse { Items = new List<Item>() });
            Sync("ItemSkusGetExecute2", new ItemSkusGetResponse { Skus = new List<Sku>() });
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0102\",\"quantity\":6}]}}"));

            JobRun run = Run("TBC2C", "OnSale", "GetOnSaleInvyBysite", site);

            Ok(run);
            // The new stock is saved under the site passed in, not under '51'. The old '51' row is
            // removed.
            Assert.Equal(new object[] { 6, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = @c and skuid = @k", "@c", site, "@k", style + "0102").Rows[0].ItemArray);
            Assert.Equal(0L, Scalar("select count(*) from um_onsaleinvy where skuid = @k", "@k", old));
            // The job makes nine ItemsOnsaleGetExecute2 requests in all.
            Assert.Equal(9, run.CallsTo("ItemsOnsaleGetExecute2").Count);
        }

        [Fact]
        public void GetOnSaleInvyBysiteKeepsTheStoredStockWhenTheItemsOnSaleCannotBeRead()
        {
            string old = NewCode("K", 14);
            Exec("insert into um_onsaleinvy (channel, skuid, quantity) values ('51', @k, 2)", "@k", old);
            // The listing of items on sale fails with error 7 (App Call Limited).
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { ErrCode = "7", ErrMsg = "App Call Limited", SubErrMsg = "accesscontrol.limited-by-api-access-count" });

            JobRun run = Run("TBC2C", "OnSale", "GetOnSaleInvyBysite", NewID("", 6));

            Ok(run);
            // The old stock row under channel '51' keeps its quantity of 2.
            Assert.Equal(2, Scalar("select quantity from um_onsaleinvy where channel = '51' and skuid = @k", "@k", old));
        }
    }
}
