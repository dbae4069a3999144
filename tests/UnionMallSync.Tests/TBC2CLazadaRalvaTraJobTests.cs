/*
 * Runs the order, product and on-sale jobs of the TBC2CLAZADA site and the RalvaTra jobs end to
 * end, then checks what each job sends, logs, mails and writes to the database. Each test seeds
 * rows through Exec and queues the answers the job will read, in the order it asks, through
 * Answer, Qimen, Top and Sync. It then calls Run once and checks the JobRun it gets back. The
 * private helpers build inputs that several tests share: ERP orders of the TBC2C mall id, a paid
 * trade as JSON, stored items, photo sets, and, for RalvaTra, a batch folder of generated PDFs.
 * Random ids from Rnd, NewCode, NewID and NewIid let each test find its own rows in the shared
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json;
using Top.Api.Domain;
using Top.Api.Response;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the Taobao C2C shop kept for Lazada (TBC2CLAZADAOrder, TBC2CLAZADAProduct,
    /// TBC2CLAZADAOnSale: the shop 恒岳掌柜 under the mall id TBC2C) and of RalvaTra, run from the start
    /// against the stand-ins: the maker's SyncService (tmallsync), the Qimen gateway, Taobao's gateway.
    /// </summary>
    public class TBC2CLazadaRalvaTraJobTests
    {
        /// <summary>
        /// Site is the name Run gets for the TBC2C jobs. Shop is the nick the tests expect inside
        /// the bodies the jobs send, which shows the job asked for this shop.
        /// </summary>
        private const string Site = "TBC2CLAZADA", Shop = "恒岳掌柜";
        /// <summary>
        /// Every SyncService answer is keyed by SyncHost, SyncPath and the operation name.
        /// </summary>
        private const string SyncHost = "127.0.0.1", SyncPath = "/UnionMallSync/tmallsync/SyncService.svc";
        // TBC2CLAZADASetting.QimenUrl
        private const string QimenHost = "2usrc429eg.api.taobao.com", QimenPath = "/router/qm";

        /// <summary>
        /// One generator shared by all tests for trade ids, deal and PO numbers, and RalvaTra style
        /// codes.
        /// </summary>
        private static readonly Random Rnd = new Random();

        private static string NewTid()
        {
            // Nine random digits from 100000000 up to 999999998, then a 5. For example, 123456789
            // gives "1234567895", so every tid has 10 digits and ends in 5.
            return Rnd.Next(100000000, 999999999).ToString() + "5";
        }

        /// <summary>
        /// The SOAP fragment of a SyncService result that reports no error: a nil ErrMsg and
        /// IsError false. It opens the results of GetOrderDetail, SaveProcessOrder and GetRefunds.
        /// </summary>
        private const string Saved = "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>";

        // The Qimen gateway's answers to an API: each its resultData (JSON), the call a success.
        private static void Qimen(string api, params string[] resultData)
        {
            // Each resultData becomes its own answer wrapped as
            // {"response":{"success":true,"resultData":...}}, so passing several values queues
            // answers for successive calls of the same API.
            Answer(QimenHost, QimenPath, api, resultData.Select(d => "{\"response\":{\"success\":true,\"resultData\":" + d + "}}").ToArray());
        }

        // Taobao's open platform (TOP_INTERFACE_URL): its JSON answers to an API, in turn.
        private static void Top(string api, params string[] json)
        {
            Answer("gw.api.taobao.com", "/router/rest", api, json);
        }

        // An ERP order of the mall id TBC2C for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            // The ERP order id. The header row gets only id, status and express number, so its
            // amount stays unset, which the held-order tests rely on.
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM=TBC2C and CREFE=tid go first; these are the two properties SavedOrder joins
            // on. props must come in name-value pairs, because an odd count makes props[i + 1] run
            // past the end.
            props = new[] { "CFROM", "TBC2C", "CREFE", tid }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        // A paid trade of one line (2 of a new SKU for 178 + 10 freight) as the mall's trade JSON, and the SKU's ERP rows.
        private static string PaidTrade(string tid, out string sku)
        {
            // The SKU splits as style (first 11 characters), colour (characters 11 and 12) and
            // size (13 and 14), which is how the esskun row is filled. The Substring calls need a
            // code of at least 15 characters.
            sku = NewCode("A", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            // The payment method row is added only if missing, so every test that builds a paid
            // trade can run this again.
            Exec("insert into espaym (pmmakt, pmpaym, pmname, pmseqn) select 'CN', 'ALIPAY', '支付宝支付', 1 where not exists (select 1 from espaym where pmmakt = 'CN' and pmpaym = 'ALIPAY')");
            // payment 188.00 is the line's 178.00 plus post_fee 10.00. The single order line has
            // num 2 and outer_sku_id set to the new SKU, which the ERP line must carry.
            return "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\",\"buyer_nick\":\"buyer\",\"buyer_email\":\"lzd@example.com\","
                + "\"buyer_alipay_no\":\"a1@example.com\",\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\",\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\","
                + "\"receiver_name\":\"张三\",\"receiver_state\":\"上海\",\"receiver_city\":\"上海市\",\"receiver_district\":\"黄浦区\",\"receiver_address\":\"某路1号\",\"receiver_mobile\":\"13800000000\","
                + "\"orders\":{\"order\":[{\"num\":2,\"title\":\"T-shirt\",\"payment\":\"178.00\",\"divide_order_fee\":\"178.00\",\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}";
        }

        // The ERP order saved for the trade (its id), with its amount and line.
        private static string SavedOrder(string tid, string sku)
        {
            // Joins the header to both of its properties, so it finds only the order of this trade
            // under mall id TBC2C.
            DataTable order = Rows("select h.ohtxnt, h.ohtamt from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid"
                + " join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'TBC2C'", "@tid", tid);
            // Single fails unless exactly one order was saved. The amount is the line's 178, not
            // the 188 paid with freight.
            Assert.Equal(178m, order.Rows.Cast<DataRow>().Single()["ohtamt"]);
            string id = order.Rows[0]["ohtxnt"].ToString();
            // The first detail line must hold the SKU with quantity 2, the trade's num.
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            return id;
        }

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            // The first GetTrades answer lists one TradeOrder per tid and the second an empty
            // Orders element. With no tids, both pages are empty.
            Answer(SyncHost, SyncPath, "GetTrades", SyncResult("GetTrades", "<a:Orders>" + string.Concat(tids.Select(t => "<a:TradeOrder><a:JDPModified>2020-01-01 10:00:00</a:JDPModified><a:Tid>" + t + "</a:Tid></a:TradeOrder>")) + "</a:Orders>"),
                SyncResult("GetTrades", "<a:Orders/>"));
            // SendGoodsTop gets one empty result; the tests check only what the job sent.
            Answer(SyncHost, SyncPath, "SendGoodsTop", Soap("<SendGoodsTopResponse xmlns=\"http://tempuri.org/\"><SendGoodsTopResult/></SendGoodsTopResponse>"));
        }

        [Fact]
        public void DownloadSavesThePendingTradeOfTheShopAsAnErpOrder()
        {
            string tid = NewTid(), sku;
            string trade = PaidTrade(tid, out sku);
            // The pending list holds this tid once, then comes an empty result.
            Answer(SyncHost, SyncPath, "GetProcessOrders", SyncResult("GetProcessOrders", "<a:GetProcessOrdersResponse><a:Tid>" + tid + "</a:Tid></a:GetProcessOrdersResponse>"), SyncResult("GetProcessOrders", ""));
            // SecurityElement.Escape turns the JSON's quotes and other XML characters into
            // entities, so the trade sits as text inside a:Result.
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>" + SecurityElement.Escape(trade) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run(Site, "Order", "Download");

            Ok(run);
            string id = SavedOrder(tid, sku);
            // Both requests must carry the shop's nick, which shows the job asked for this shop's
            // orders.
            Assert.Contains(Shop, Body(run, "GetProcessOrders"));
            Assert.Contains(Shop, Body(run, "GetOrderDetail"));
            // The mark sent back names the ERP order just saved as its eid.
            Assert.Contains("<eid>" + id + "</eid>", Body(run, "SaveProcessOrder"));
        }

        [Fact]
        public void CompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            // A shipped order (status Y) with its express number and the SLEND value SFE.
            string id = ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            // No tids, so both GetTrades pages are empty; only the SendGoodsTop answer matters
            // here.
            TradesAndSendGoods();

            JobRun run = Run(Site, "Order", "Completed", id);

            Ok(run);
            // The success line starts with the job's name and the order id.
            Assert.Contains(run.Log, l => l.StartsWith("TBC2COrder Completed(" + id + ")执行成功"));
            string body = Body(run, "SendGoodsTop");
            // The '>' and '<' around each value make it match whole element text in the SOAP body.
            Assert.Contains(">SF1234567890<", body);
            Assert.Contains(">" + tid + "<", body);
        }

        [Fact]
        public void CompletedDoesNotShipAnExchangeOrder()
        {
            // The RORDR property X1 marks an exchange order. The job must make no outside call at
            // all for it.
            string id = ErpOrder(NewTid(), "Y", "SF1234567890", "SLEND", "SFE", "RORDR", "X1");

            JobRun run = Run(Site, "Order", "Completed", id);

            Ok(run);
            // The log line names the RORDR value X1, followed by the | separator.
            Assert.Contains("退换货单不执行发货:X1|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderThatTaobaoClosed()
        {
            string tid = NewTid();
            // An order in status B with no express number. Cancel runs without a parameter, so the
            // job finds this order itself.
            string id = ErpOrder(tid, "B", null);
            // GetOrderDetail reports the trade's status as TRADE_CLOSED_BY_TAOBAO.
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"TRADE_CLOSED_BY_TAOBAO\"}}}</a:Result>"));

            JobRun run = Run(Site, "Order", "Cancel");

            Ok(run);
            // Status B turns to I.
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains("TBC2C关闭订单成功！订单:" + id + "|", run.Log);
            Assert.Contains(Shop, Body(run, "GetOrderDetail"));
        }

        [Fact]
        public void ReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            // The two orders differ in status (Y against V) and in express number (set against
            // empty); both carry the SLEND value EMS.
            ErpOrder(tid, "Y", "EMS123456789", "SLEND", "EMS");
            ErpOrder(waiting, "V", "", "SLEND", "EMS");
            // GetTrades lists both tids, so the job scans two trades, as the log count 2 shows.
            TradesAndSendGoods(tid, waiting);

            JobRun run = Run(Site, "Order", "ReCompleted", "WAIT_SELLER_SEND_GOODS");

            Ok(run);
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            Assert.Contains(Shop, Body(run, "GetTrades"));
            Assert.Contains(">" + tid + "<", Body(run, "SendGoodsTop"));
            // The tid of the V order, which has no express number, must not appear in the
            // SendGoodsTop body.
            Assert.DoesNotContain(waiting, Body(run, "SendGoodsTop"));
        }

        [Fact]
        public void RedownloadHandsBackThePaidTradesThatHaveNoErpOrder()
        {
            string tid = NewTid(), saved = NewTid();
            // This tid already has an ERP order in status P; the other tid has none.
            ErpOrder(saved, "P", null);
            TradesAndSendGoods(tid, saved);
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run(Site, "Order", "redownload", "ALL");

            Ok(run);
            string body = Body(run, "SaveProcessOrder");
            Assert.Contains("<tid>" + tid + "</tid>", body);
            // The trade without an ERP order goes back with estatus W and the shop's nick.
            Assert.Contains("<estatus>W</estatus>", body);
            Assert.Contains(Shop, body);
            Assert.DoesNotContain(saved, body);
        }

        [Fact]
        public void DownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid();
            // An order in status T already exists for the tid, and no GetOrderDetail answer is
            // queued.
            string id = ErpOrder(tid, "T", null);
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run(Site, "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            // The job must not fetch the trade; it reports the existing order, with its eid and
            // status T, straight away.
            Assert.Empty(run.CallsTo("GetOrderDetail"));
            string body = Body(run, "SaveProcessOrder");
            Assert.Contains("<eid>" + id + "</eid>", body);
            Assert.Contains("<estatus>T</estatus>", body);
        }

        // An order held (B) for the trade, whose amount (none) is not the 188.00 paid: the trade's mark is cleared, and stays so.
        [Fact]
        public void DownLoadTradeDetailNewLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku;
            string id = ErpOrder(tid, "B", null);
            // The trade pays 188.00, while the held order's amount was never set by ErpOrder.
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>" + SecurityElement.Escape(PaidTrade(tid, out sku)) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run(Site, "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            // Single requires exactly one SaveProcessOrder call, and its body must not name the
            // held order.
            Assert.DoesNotContain(id, run.CallsTo("SaveProcessOrder").Single()["body"].ToString());
        }

        [Fact]
        public void RefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // Builds one GetRefunds result holding a refund of the trade with the given status.
            // The refund_id is 66 followed by the tid's digits; for example, tid 1234567895 gives
            // 661234567895.
            Func<string, string, string> refunds = (tid, status) => SyncResult("GetRefunds", Saved + "<a:RefundOrders><a:RefundOrder><a:Response>"
                + "{\"refund_get_response\":{\"refund\":{\"refund_id\":66" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}</a:Response></a:RefundOrder></a:RefundOrders>");
            string none = SyncResult("GetRefunds", Saved + "<a:RefundOrders/>");
            // Four answers in turn: a result with the asked-for refund and an empty one, then the
            // same pair for the agreed refund.
            Answer(SyncHost, SyncPath, "GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run(Site, "Order", "RefundOrderMark");

            Ok(run);
            // The refund waiting for the seller's agreement is logged as R. The one waiting for
            // the goods is logged as L with its refund id and also lands in es_taobaorefundmark
            // with its status.
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TBC2C' and tradeid = @t", "@t", asked));
            Assert.Equal("66" + agreed, Scalar("select refundid from um_refundorder where site = 'TBC2C' and tradeid = @t and logtype = 'L'", "@t", agreed));
            Assert.Equal("WAIT_BUYER_RETURN_GOODS", Scalar("select status from es_taobaorefundmark where tid = @t", "@t", agreed));
            Assert.Contains(Shop, Body(run, "GetRefunds"));
        }

        [Fact]
        public void DownLoadTradeDetailQimenSavesTheTradeAndMarksItWithTheOrder()
        {
            string tid = NewTid(), sku;
            string trade = PaidTrade(tid, out sku);
            // JsonConvert.ToString makes the trade JSON a quoted, escaped JSON string, so Result
            // holds it as text and not as an object.
            Qimen("selbevo.order.getorddetail", "{\"IsError\":false,\"Result\":" + JsonConvert.ToString(trade) + "}");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run(Site, "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            string id = SavedOrder(tid, sku);
            string body = Body(run, "selbevo.qimen.saveprocessorder");
            // The Qimen bodies are form-encoded, so the nick appears as the shop name passed
            // through Uri.EscapeDataString.
            Assert.Contains("eid=" + id, body);
            Assert.Contains("nick=" + Uri.EscapeDataString(Shop), body);
            Assert.Contains("nick=" + Uri.EscapeDataString(Shop), Body(run, "selbevo.order.getorddetail"));
        }

        [Fact]
        public void DownLoadTradeDetailQimenLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku;
            string id = ErpOrder(tid, "B", null);
            // The same held order and amount mismatch as the SyncService case, sent through the
            // Qimen APIs.
            Qimen("selbevo.order.getorddetail", "{\"IsError\":false,\"Result\":" + JsonConvert.ToString(PaidTrade(tid, out sku)) + "}");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run(Site, "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            Assert.DoesNotContain(id, run.CallsTo("selbevo.qimen.saveprocessorder").Single()["body"].ToString());
        }

        [Fact]
        public void DownLoadTradeDetailQimenMarksATradeThatCannotBeSavedFailedOnTheShop()
        {
            string tid = NewTid(), sku;
            // The creation time becomes "yesterday", which is not a date, so saving the trade
            // fails.
            string trade = PaidTrade(tid, out sku).Replace("2026-12-01 10:00:00", "yesterday");
            Qimen("selbevo.order.getorddetail", "{\"IsError\":false,\"Result\":" + JsonConvert.ToString(trade) + "}");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run(Site, "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            string body = Body(run, "selbevo.qimen.saveprocessorder");
            // The fail mark has an empty eid and estatus F, and the parameters must come in
            // exactly this order.
            Assert.Contains("eid=&estatus=F&nick=" + Uri.EscapeDataString(Shop), body);
            Assert.Contains("tid=" + tid, body);
            // A mail reports the failure with the job name and the tid.
            Assert.Contains(run.Mails, m => m.Contains(" DownLoadTradeDetailQimen err TBC2C拉单错误信息 " + tid));
        }

        [Fact]
        public void DownLoadTradeDetailQimenPushOnlyMarksATradeAlreadyShipped()
        {
            string tid = NewTid();
            // A shipped order (Y) exists, so the push only marks the trade and fetches nothing.
            string id = ErpOrder(tid, "Y", "SF1");
            Qimen("selbevo.qimen.saveprocessorder", "{\"IsError\":false}");

            JobRun run = Run(Site, "Order", "DownLoadTradeDetailQimenPush", tid);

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
            // The same shape as the SyncService refunds, but as JSON: each Response is the refund
            // JSON quoted as a string, and refund ids start with 55.
            Func<string, string, string> refunds = (tid, status) => "{\"IsError\":false,\"RefundOrders\":[{\"Response\":" + JsonConvert.ToString(
                "{\"refund_get_response\":{\"refund\":{\"refund_id\":55" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}") + "}]}";
            string none = "{\"IsError\":false,\"RefundOrders\":[]}";
            Qimen("selbevo.qimen.getrefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run(Site, "Order", "RefundOrderMarkQimen");

            Ok(run);
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TBC2C' and tradeid = @t", "@t", asked));
            Assert.Equal("55" + agreed, Scalar("select refundid from um_refundorder where site = 'TBC2C' and tradeid = @t and logtype = 'L'", "@t", agreed));
            // A getrefunds body carries the status WAIT_SELLER_AGREE as r_status.
            Assert.Contains("r_status=WAIT_SELLER_AGREE", Body(run, "selbevo.qimen.getrefunds"));
        }

        // The item of a style as the SyncService's GetItem gives it: the mall's item JSON.
        private static tmallsync.GetItemResponse StoredItem(string itemJson)
        {
            return new tmallsync.GetItemResponse { ItemResponse = "{\"item_get_response\":{\"item\":" + itemJson + "}}" };
        }

        // An item of the style on the shop, known to the ERP by its mall id (unskun).
        private static long MallItem(string style)
        {
            // Writes the TBC2C unskun row: ukusty holds the item id, ukgsku the style followed by
            // 0101, ukgsty the style and ukunum '0'. ukusku gets a new K id.
            long iid = NewIid();
            Exec("insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum) values ('TBC2C', @k, @i, @g, @s, '0')",
                "@k", NewID("K"), "@i", iid.ToString(), "@g", style + "0101", "@s", style);
            return iid;
        }

        [Fact]
        public void DownloadSkuKeepsTheMallIdsOfTheShopsItemsAndTheirSkus()
        {
            string style = NewCode("S", 10);
            long iid = NewIid();
            // One item in stock, created now, with one SKU whose outer id is the style plus 0101
            // and whose sku_id is 5.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"instock\",\"created\":\""
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"sku_id\":5}]}}") } });

            JobRun run = Run(Site, "Product", "DownloadSku", "ALL");

            Ok(run);
            // The item's row under TBC2C now carries the item id in ukusku and ukunum 1.
            Assert.Equal(new object[] { iid.ToString(), "1" }, Rows("select ukusku, ukunum from unskun where uksite = 'TBC2C' and ukgsku = @s", "@s", style).Rows[0].ItemArray);
            // A row under site 51 ties the SKU to the style, the item id and sku_id 5.
            Assert.Equal(new object[] { style, iid.ToString(), "5", "1" }, Rows("select ukgsty, ukusty, ukusku, ukunum from unskun where uksite = '51' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Contains(Shop, Body(run, "GetItems"));
        }

        [Fact]
        public void UpdatePriceSendsNoPriceAndSaysSo()
        {
            string style = NewCode("S", 10);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);

            JobRun run = Run(Site, "Product", "UpdatePrice", style);

            Ok(run);
            Assert.Contains("不能更新价格|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void UpdateInstockTakesTheStylesItemOnSaleOffAndLeavesTheOneInStore()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // A second item id (iid + 1) for the same style, under the SKU suffix 0102.
            Exec("insert into unskun (uksite, ukusty, ukgsku) values ('TBC2C', @i, @g)", "@i", (iid + 1).ToString(), "@g", style + "0102");
            // GetItem answers in turn: the first item is onsale, the second instock.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"), StoredItem("{\"num_iid\":" + (iid + 1) + ",\"approve_status\":\"instock\"}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run(Site, "Product", "UpdateInstock", style);

            Ok(run);
            // Only the onsale item is delisted.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
            Assert.Contains(Shop, Body(run, "ItemUpdateDelistingExecute"));
        }

        [Fact]
        public void UpdateOnsaleListsTheWarehousedItemWithItsSkusStock()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The two SKUs hold 3 and 5, so the listing must send Num 3 + 5 = 8.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\",\"skus\":{\"sku\":[{\"quantity\":3},{\"quantity\":5}]}}"));
            Sync("ItemUpdateListingExecute", new ItemUpdateListingResponse());

            JobRun run = Run(Site, "Product", "UpdateOnsale", style);

            Ok(run);
            Assert.Equal(new[] { "8" }, Sent(run, "ItemUpdateListingExecute", "Num"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateListingExecute", "NumIid"));
            Assert.Contains(style + "商品上架成功|", run.Log);
        }

        [Fact]
        public void FreeShippingUpdatesEveryItemOnSaleAsFreightPaidBySeller()
        {
            long iid = NewIid();
            // ItemsOnsaleGet answers with one item, then an empty list.
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { Items = new List<Item> { new Item { NumIid = iid, OuterId = NewCode("S", 10) } } }, new ItemsOnsaleGetResponse { Items = new List<Item>() });
            Sync("ItemSkusGetExecute2", new ItemSkusGetResponse { Skus = new List<Sku>() });
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run(Site, "Product", "FreeShipping");

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            Assert.Equal(new[] { "SELLER" }, Sent(run, "ItemUpdateExecute2", "freight_payer"));
            // postage_id 0 goes with freight paid by the seller.
            Assert.Equal(new[] { "0" }, Sent(run, "ItemUpdateExecute2", "postage_id"));
        }

        [Fact]
        public void ShippingUpdatesTheItemAsFreightPaidByBuyerWithThePostageTemplate()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run(Site, "Product", "Shipping", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            Assert.Equal(new[] { "BUYER" }, Sent(run, "ItemUpdateExecute2", "freight_payer"));
            Assert.Equal(new[] { "1355634" }, Sent(run, "ItemUpdateExecute2", "postage_id"));
        }

        [Fact]
        public void UpdateOnhandOfASkuSendsItsStockLessWhatTheShopHoldsBack()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = MallItem(style);
            // 10 on hand for the SKU with colour 01 and size 02.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", sku, "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The shop holds back 2 of the SKU, as with_hold_quantity.
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"with_hold_quantity\":2}]}}}");
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run(Site, "Product", "UpdateOnhand", sku);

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
        public void UpdateImageReplacesAllButTheMainPictureOfTheStylesItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Colour 01 is the style's default colour, so its photos are used.
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // Three pictures: 11 comes first and stays, while 12 and 13 are deleted.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"item_imgs\":{\"item_img\":[{\"id\":11},{\"id\":12},{\"id\":13}]}}"));
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":12}}}");

            JobRun run = RunWithPhotos("UpdateImage", style, style);

            Ok(run);
            // FormValues lists the id of each delete call in order.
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
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + "}"));
            // ItemSellerGet gives the item with one property alias for colour 01 and two pictures,
            // 21 first.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, PropertyAlias = "1627207:28341:01 Black;",
                ItemImgs = new List<ItemImg> { new ItemImg { Id = 21 }, new ItemImg { Id = 22 } } } });
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":22}}}");

            JobRun run = RunWithPhotos("UpdateImageByProp", style, style);

            Ok(run);
            Assert.Contains("id=22", Body(run, "taobao.item.img.delete"));
            // Exactly one delete, for picture 22.
            Assert.Single(run.CallsTo("taobao.item.img.delete"));
            PhotosUploaded(run);
        }

        // Runs a product job of a style with colour 01's views 1 to 4 on the shop's photo share and its SS photo on the
        // files share; the main photo (view 1) also where Image.FromFile reads it (RunDrawing). The mall takes each upload.
        private static JobRun RunWithPhotos(string method, string style, string para)
        {
            // The share's path; RunDrawing also gets it as the folder of the main photo.
            string share = @"\\photohost.example\productphoto";
            // Colour 01, views 1 to 4, each named at 1000 by 1000.
            Photos(share, style, "01_1_2_1_1000_1000.jpg", "01_1_2_2_1000_1000.jpg", "01_1_2_3_1000_1000.jpg", "01_1_2_4_1000_1000.jpg");
            Photos(@"\\files.example\productphoto", style, "SS_0800_1200.jpg");
            // One answer for the main photo's upload to the open platform, one for the uploads
            // through the SyncService.
            Top("taobao.item.img.upload", "{\"item_img_upload_response\":{\"item_img\":{\"id\":51}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());
            // RunDrawing gets the full path of view 1 of colour 01 inside the style's folder.
            return RunDrawing(() => Run(Site, "Product", method, para), share + @"\" + style + @"\01_1_2_1_1000_1000.jpg");
        }

        // The main photo (view 1) to the open platform, and the others (MorePhotosUploaded).
        private static void PhotosUploaded(JobRun run)
        {
            // Single means one main photo upload. Its file name adds digits before .jpg, e.g.
            // 01_1_2_1_1000_10001234.jpg.
            Assert.Matches(@"^01_1_2_1_1000_1000\d+\.jpg$", Files(run, "taobao.item.img.upload").Single());
            MorePhotosUploaded(run);
        }

        // Through the SyncService views 2, 3 and 4 (3 and 4: two views, as the share lists them) and the SS photo at
        // positions 2 to 5; each a copy of its own (the time in its name).
        private static void MorePhotosUploaded(JobRun run)
        {
            string[] sent = Sent(run, "ItemImgUploadExecute2", "FileName");
            // Take(4): the first four uploads fill positions 2 to 5. In UpdateImage, the fifth
            // goes to position 6.
            Assert.Equal(new[] { "2", "3", "4", "5" }, Sent(run, "ItemImgUploadExecute2", "position").Take(4));
            Assert.Matches(@"^01_1_2_2_1000_1000\d+\.jpg$", sent[0]);
            // The second and third uploads may be any of views 1 to 4, in the order the share
            // lists them.
            Assert.All(sent.Skip(1).Take(2), f => Assert.Matches(@"^01_1_2_[1-4]_1000_1000\d+\.jpg$", f));
            // The fourth upload is the SS photo.
            Assert.Matches(@"^SS_0800_1200\d+\.jpg$", sent[3]);
        }

        [Fact]
        public void UpdateSkuImageByPropReplacesTheColourPicturesOfTheItemsOnSaleWithEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Colours 01 and 02 each have a view 1.
            Photos(@"\\photohost.example\productphoto", style, "01_1_2_1_1000_1000.jpg", "02_1_2_1_1000_1000.jpg");
            // The item on sale, then an empty page; the inventory list and the SKU list are empty.
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { Items = new List<Item> { new Item { NumIid = iid, OuterId = style } } }, new ItemsOnsaleGetResponse { Items = new List<Item>() });
            Sync("ItemsInventoryGetExecute2", new ItemsInventoryGetResponse { Items = new List<Item>() });
            Sync("ItemSkusGetExecute2", new ItemSkusGetResponse { Skus = new List<Sku>() });
            // The alias names colours 01 and 02, and the item has one colour picture, 31.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;1627207:28342:02 Red;\",\"prop_imgs\":{\"prop_img\":[{\"id\":31}]}}"));
            Sync("ItemPropimgDeleteExecute2", new ItemPropimgDeleteResponse());
            Sync("ItemPropimgUploadExecute2", new ItemPropimgUploadResponse());

            JobRun run = Run(Site, "Product", "UpdateSkuImageByProp");

            Ok(run);
            Assert.Equal(new[] { "31" }, Sent(run, "ItemPropimgDeleteExecute2", "Id"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemPropimgDeleteExecute2", "NumIid"));
            // One upload per colour, using its view 1 file name without extra digits.
            Assert.Equal(new[] { "01_1_2_1_1000_1000.jpg", "02_1_2_1_1000_1000.jpg" }, Sent(run, "ItemPropimgUploadExecute2", "FileName"));
            // properties_Must is each alias entry up to its second colon: 1627207:28341:01 Black
            // gives 1627207:28341.
            Assert.Equal(new[] { "1627207:28341", "1627207:28342" }, Sent(run, "ItemPropimgUploadExecute2", "properties_Must"));
        }

        [Fact]
        public void UpdateDescSendsTheTitleAndThePageOfTheStyle()
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = MallItem(style);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);
            // The title comes from the style's Title setting for TBC2C.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'Title', @t)", "@s", style, "@t", title);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            // GetHtml's result is XML-escaped HTML, and it must reach the update decoded as
            // <p>棉</p>.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;棉&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            Top("taobao.item.update", "{\"item_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run(Site, "Product", "UpdateDesc", style);

            Ok(run);
            string body = Body(run, "taobao.item.update");
            Assert.Contains("num_iid=" + iid, body);
            // Form values are percent-encoded, hence Uri.EscapeDataString.
            Assert.Contains("title=" + Uri.EscapeDataString(title), body);
            Assert.Contains("desc=" + Uri.EscapeDataString("<p>棉</p>"), body);
        }

        // UpdateProperties runs the same update as UpdateCategory.
        [Theory]
        [InlineData("UpdateCategory")]
        [InlineData("UpdateProperties")]
        public void UpdateCategorySendsTheTitleDescAndPropertiesToTheItemInTheStylesCategory(string job)
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = MallItem(style);
            Exec("insert into um_style (style, oriprice, defaultcolr) values (@s, 99, '01')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'Title', @t)", "@s", style, "@t", title);
            // Category 16 is shared by both runs of the theory, so it is added only if missing.
            Exec("insert into um_category (site, categoryid, categoryname) select 'TBC2C', '16', 'T恤' where not exists (select 1 from um_category where site = 'TBC2C' and categoryid = '16' and categorytype = 0)");
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TBC2C', @s, '16')", "@s", style);
            // The item sits in category 16 with empty props and one picture.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"cid\":16,\"props\":\"\",\"item_imgs\":{\"item_img\":[{\"id\":1}]}}"));
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;棉&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = RunWithPhotos(job, style, style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            Assert.Equal(new[] { title }, Sent(run, "ItemUpdateExecute2", "title"));
            Assert.Equal(new[] { "<p>棉</p>" }, Sent(run, "ItemUpdateExecute2", "desc"));
            Assert.Equal(new[] { "Selbevo/恒岳" }, Sent(run, "ItemUpdateExecute2", "InputStr"));
        }

        [Fact]
        public void UploadProductAddsTheItemOfTheStyleWithItsPhotosInItsCategoryOnSale()
        {
            // A new random category id, so both the category row and its style link are new.
            string style = NewCode("S", 10), title = NewID("T恤"), cid = NewIid().ToString();
            long iid = NewIid();
            Exec("insert into um_style (style, oriprice, defaultcolr) values (@s, 99, '01')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'Title', @t)", "@s", style, "@t", title);
            Exec("insert into um_category (site, categoryid, categoryname) values ('TBC2C', @c, 'T恤')", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TBC2C', @s, @c)", "@s", style, "@c", cid);
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;棉&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            // The added item's outer id is the style plus colour 01.
            Sync("ItemAddExecute2", new ItemAddResponse { Item = new Item { NumIid = iid, OuterId = style + "01" } });
            // ItemSellerGet returns the new item, which the job reads back by its id.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style + "01", Cid = long.Parse(cid), Props = "", Title = title, Price = "99.00",
                Skus = new List<Sku>(), PropImgs = new List<PropImg>() } });

            // The job parameter is the style followed by colour 01.
            JobRun run = RunWithPhotos("UploadProduct", style, style + "01");
            // ItemAddExecute2 carries the main photo under its plain name, without added digits.
            Assert.Equal(new[] { "01_1_2_1_1000_1000.jpg" }, Sent(run, "ItemAddExecute2", "FileName"));
            MorePhotosUploaded(run);

            Ok(run);
            // SelectMany joins the single value sent for each of the four fields, in this order.
            Assert.Equal(new[] { cid, title, "99.00", style + "01" }, new[] { "cid_must", "title_must", "price_must", "outerId" }.SelectMany(e => Sent(run, "ItemAddExecute2", e)));
            Assert.Equal(new[] { "<p>棉</p>" }, Sent(run, "ItemAddExecute2", "desc_must"));
            Assert.Contains(Shop, Body(run, "ItemAddExecute2"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemSellerGetExecute", "NumIid"));
        }

        [Fact]
        public void UploadProductOfAStyleWithoutCategoryOnTheShopSaysSoAndAddsNothing()
        {
            string style = NewCode("S", 10);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);

            // The style has no um_stylecategory row, so the job logs the style with |F and calls
            // nothing.
            JobRun run = Run(Site, "Product", "UploadProduct", style + "01");

            Ok(run);
            Assert.Contains(run.Log, l => l.StartsWith(style) && l.EndsWith("|F"));
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void GetOnSaleInvyOfAStyleSavesTheStockOnSaleOfItsSkus()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // One SKU with quantity 4.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"quantity\":4}]}}"));

            JobRun run = Run(Site, "OnSale", "GetOnSaleInvy", style);

            Ok(run);
            // The stock is saved under channel 51 together with the style id.
            Assert.Equal(new object[] { 4, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = '51' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Contains(Shop, Body(run, "GetItem"));
        }

        [Fact]
        public void GetOnSaleInvyOfNeitherAStyleNorAllDoesNothing()
        {
            // A code that is neither a style nor ALL.
            JobRun run = Run(Site, "OnSale", "GetOnSaleInvy", NewCode("K", 14));

            Ok(run);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void GetOnSaleInvyBysiteSavesTheStockOfTheItemsOnSaleUnderTheSite()
        {
            // site is a new id used as the channel; old is a SKU with a row under channel 51.
            string style = NewCode("S", 10), site = NewID("", 6), old = NewCode("K", 14);
            long iid = MallItem(style);
            // This row under channel 51 must be gone after the run.
            Exec("insert into um_onsaleinvy (channel, skuid, quantity) values ('51', @k, 2)", "@k", old);
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { Items = new List<Item> { new Item { NumIid = iid, OuterId = style } } }, new ItemsOnsaleGetResponse { Items = new List<Item>() });
            Sync("ItemSkusGetExecute2", new ItemSkusGetResponse { Skus = new List<Sku>() });
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0102\",\"quantity\":6}]}}"));

            JobRun run = Run(Site, "OnSale", "GetOnSaleInvyBysite", site);

            Ok(run);
            Assert.Equal(new object[] { 6, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = @c and skuid = @k", "@c", site, "@k", style + "0102").Rows[0].ItemArray);
            // No row of the old SKU remains in any channel.
            Assert.Equal(0L, Scalar("select count(*) from um_onsaleinvy where skuid = @k", "@k", old));
        }
        [Fact]
        public void GetOnSaleInvyOfAllKeepsTheSavedStockWhenTheItemsOnSaleCannotBeRead()
        {
            string old = NewCode("K", 14);
            Exec("insert into um_onsaleinvy (channel, skuid, quantity) values ('51', @k, 2)", "@k", old);
            // The on-sale read comes back with an error code and messages and no items.
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { ErrCode = "7", ErrMsg = "App Call Limited", SubErrMsg = "调用频率超限" });

            JobRun run = Run(Site, "OnSale", "GetOnSaleInvy", "ALL");

            Ok(run);
            // The saved row stays, because a failed read deletes nothing.
            Assert.Equal(1L, Scalar("select count(*) from um_onsaleinvy where channel = '51' and skuid = @k", "@k", old));
        }
        // RalvaTra's shop pages: the search lists its pages, then its items; an item's page names its style, colour, price and sizes.
        private const string RalvaHost = "www.ralvatra100.com";

        [Fact]
        public void RalvaTraDownLoadTagsTheSkusOnSaleWithTheirPriceAndUntagsTheRest()
        {
            // An 11-digit style: 5 random digits, then 6, so 12345 and 678901 give 12345678901.
            string style = Rnd.Next(10000, 99999) + "" + Rnd.Next(100000, 999999), old = NewCode("K", 14);
            // For this style, the colour name 黑色 maps to colour id 07.
            Exec("insert into um_stylecolor (style, colrname, colrid) values (@s, '黑色', '07')", "@s", style);
            // An old tag under channel 19 and an old price under RALVATRA100, which the run must
            // clear.
            Exec("insert into um_tagsale (channel, skuid, tag) values ('19', @k, 'SLTAG')", "@k", old);
            Exec("insert into um_onsaleprice (site, styleid, price) values ('RALVATRA100', @k, '99')", "@k", old);
            // The search answers in turn: first a page giving the page count (one page), then the
            // page with the item's link.
            Answer(RalvaHost, "/ecmall/search/search.do", "_", "<div>共1页</div>", "<h6><a href=\"/ecmall/product/" + style + ".htm\" target=\"_blank\">T恤</a></h6>");
            // One spec block of the item page's script for spec name n, with inventory 9.
            Func<string, string> spec = n => "specNames[specIndex]=\"" + n + "\";\n maxPOQ[specIndex]=5;\n minPOQ[specIndex]=1;\n hotSaleInventory[specIndex]=0;\n inventory[specIndex]=9;\n soldInventory[specIndex]=0;\n specIndex++;\n haveInventory=true;\n";
            // The heading names the style and the colour, and the member price is 129.00.
            Answer(RalvaHost, "/ecmall/product/" + style + ".htm", "_", "<h1>T恤 " + style + " (黑色)</h1><div class=\"infocontent-price\">会员价：<b>￥129.00</b></div><script>"
                + spec("黑色-M(02)") + spec("黑色-均码") + "</script>");

            JobRun run = Run("RalvaTra", "OnSale", "DownLoad");

            Ok(run);
            // Only the style + 07 + 02 is tagged: colour 07 comes from the colour name and size 02
            // from the parentheses. The spec without parentheses gets no tag.
            Assert.Equal(new object[] { style + "0702" }, Rows("select skuid from um_tagsale where channel = '19' and skuid like @s", "@s", style + "%").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            // The page's 129.00 is saved as 129 with status Y.
            Assert.Equal("129", Scalar("select price from um_onsaleprice where site = 'RALVATRA100' and styleid = @k and status = 'Y'", "@k", style + "0702"));
            Assert.Equal(0L, Scalar("select count(*) from um_tagsale where skuid = @k", "@k", old));
            // The old SKU's tag is removed and its price status set to N.
            Assert.Equal("N", Scalar("select status from um_onsaleprice where site = 'RALVATRA100' and styleid = @k", "@k", old));
        }

        [Fact]
        public void RalvaTraDownLoadOfAShopThatAnswersWithAServerErrorFailsAndUntagsNothing()
        {
            string old = NewCode("K", 14);
            Exec("insert into um_tagsale (channel, skuid, tag) values ('19', @k, 'SLTAG')", "@k", old);
            // The search answers with a 500 status and a body.
            Answer(RalvaHost, "/ecmall/search/search.do", "_", "HTTP 500\n\nserver error");

            JobRun run = Run("RalvaTra", "OnSale", "DownLoad");

            // The run fails (F), and the old tag stays.
            Assert.Equal("F", run.Status);
            Assert.Equal(1L, Scalar("select count(*) from um_tagsale where skuid = @k", "@k", old));
        }

        // A one-page PDF of the lines: a Type0 font whose ToUnicode map gives each character its code.
        private static byte[] Pdf(params string[] lines)
        {
            // Each distinct character gets code index + 1, in order of first use. For example,
            // lines "ab" and "ba" give a=0001 and b=0002.
            List<char> chars = string.Concat(lines).Distinct().ToList();
            // A line becomes a hex string of 4-digit codes, so "ab" gives <00010002>. This keeps
            // all text, including Chinese, in ASCII.
            Func<string, string> hex = t => "<" + string.Concat(t.Select(c => (chars.IndexOf(c) + 1).ToString("X4"))) + ">";
            // Font F1 at size 10 with leading 14, the first line at (50, 800); T* moves each later
            // line down.
            string content = "BT /F1 10 Tf 14 TL 50 800 Td " + string.Join(" T* ", lines.Select(l => hex(l) + " Tj")) + " ET";
            // The ToUnicode map: codespace 0000 to FFFF and one bfchar entry per code giving the
            // character's UTF-16 value, e.g. <0001> <0061> for a.
            string cmap = "/CIDInit /ProcSet findresource begin 12 dict begin begincmap /CMapName /U def 1 begincodespacerange <0000> <FFFF> endcodespacerange "
                + chars.Count + " beginbfchar " + string.Concat(chars.Select((c, i) => "<" + (i + 1).ToString("X4") + "> <" + ((int)c).ToString("X4") + "> ")) + "endbfchar endcmap CMapName currentdict /CMap defineresource pop end end";
            // Objects 1 to 8 are the catalog, the pages, a 595 by 842 page, the content stream,
            // the Type0 font, its CID font, the ToUnicode stream and the font descriptor.
            // References such as 2 0 R depend on this order.
            string[] objs = { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<</Font<</F1 5 0 R>>>>/Contents 4 0 R>>",
                "<</Length " + content.Length + ">>stream\n" + content + "\nendstream",
                "<</Type/Font/Subtype/Type0/BaseFont/F/Encoding/Identity-H/DescendantFonts[6 0 R]/ToUnicode 7 0 R>>",
                "<</Type/Font/Subtype/CIDFontType2/BaseFont/F/CIDSystemInfo<</Registry(Adobe)/Ordering(Identity)/Supplement 0>>/FontDescriptor 8 0 R/DW 1000>>",
                "<</Length " + cmap.Length + ">>stream\n" + cmap + "\nendstream",
                "<</Type/FontDescriptor/FontName/F/Flags 4/FontBBox[0 0 1000 1000]/ItalicAngle 0/Ascent 1000/Descent 0/CapHeight 1000/StemV 80>>" };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objs.Length; i++)
            {
                // The offset of object i + 1 is taken before it is written. Since all text is
                // ASCII, a character count equals a byte count.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            // The xref table starts here, and startxref points to it.
            int xref = pdf.Length;
            // Size is objs.Length + 1 to include free entry 0. Each entry is 20 bytes: a 10-digit
            // offset, a space, the 5-digit generation, a space, f or n, a space and a newline.
            pdf.Append("xref\n0 " + (objs.Length + 1) + "\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            pdf.Append("trailer\n<</Size " + (objs.Length + 1) + "/Root 1 0 R>>\nstartxref\n" + xref + "\n%%EOF");
            // ASCII loses nothing here, since every non-ASCII character went out as hex codes.
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        // A batch of RalvaTra (app.config RalvaTraOrder): the delivery note of the deal (one ware, 2 of it) and the PO that prices the ware as the SKU.
        private static string RalvaBatch(string deal, string po, string sku)
        {
            // A new batch folder per call under RalvaTraOrder.
            string batch = Path.Combine("/var/lib/unionmallsync/RalvaTraOrder", NewID("B"));
            Directory.CreateDirectory(batch);
            // The delivery note is named after the PO. Its lines give the deal number, the
            // receiver's details, and one ware line: 4455667788, T恤, 2 件.
            File.WriteAllBytes(Path.Combine(batch, po + " 发货单.pdf"), Pdf("订单号: " + deal, "收货人姓名: 张三", "地址: 上海 上海市 黄浦区 某路1号", "邮编: 200001", "手机: 13800000000",
                "电话: 021-12345678", "备注: 请尽快", "1 4455667788 T恤 2 件"));
            // The PO file lists the same ware code with the SKU, price 129.00 and quantity 2.
            File.WriteAllBytes(Path.Combine(batch, "耀点100." + po + ".pdf"), Pdf("4455667788 T恤 " + sku + " 129.00 2"));
            return batch;
        }

        [Fact]
        public void RalvaTraDownloadSavesTheDeliveryNoteOfTheBatchAsAnErpOrder()
        {
            // The SKU is 5 + 6 random digits plus 0102, 15 characters in all: the style is the
            // first 11, the colour 01, the size 02.
            string deal = Rnd.Next(10000000, 99999999).ToString(), po = "PO" + Rnd.Next(100000, 999999), sku = Rnd.Next(10000, 99999) + "" + Rnd.Next(100000, 999999) + "0102";
            Exec("insert into um_style (style, oriprice) values (@s, 129)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, '01', '02', 'A')", "@k", sku, "@s", sku.Substring(0, 11));
            // The cod reference for this deal and PO is 258.
            Exec("insert into um_codreference (onlineorderid, ponumber, cod) values (@d, @p, 258)", "@d", deal, "@p", po);
            string batch = RalvaBatch(deal, po, sku);
            try
            {
                JobRun run = Run("RalvaTra", "Order", "Download");

                Ok(run);
                DataTable order = Rows("select h.ohtxnt, h.ohtamt from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @d", "@d", deal);
                // The amount is 258, which equals both the cod and 2 × 129.
                Assert.Equal(258m, order.Rows.Cast<DataRow>().Single()["ohtamt"]);
                string id = order.Rows[0]["ohtxnt"].ToString();
                Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
                Assert.Equal("127", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'Level'", "@id", id));
                // A finished batch is renamed with the (已完成) suffix, and so is its delivery note.
                Assert.True(File.Exists(Path.Combine(batch + "(已完成)", po + " 发货单(已完成).pdf")));
            }
            finally
            {
                // The batch is removed under either name, whether or not the run passed.
                foreach (string d in new[] { batch, batch + "(已完成)" })
                    if (Directory.Exists(d))
                        Directory.Delete(d, true);
            }
        }

        [Fact]
        public void RalvaTraDownloadOfADeliveryNoteWithoutItsCodReferenceMailsItAndSavesNothing()
        {
            string deal = Rnd.Next(10000000, 99999999).ToString(), po = "PO" + Rnd.Next(100000, 999999);
            // No um_codreference row exists for this deal and PO, and no SKU rows are seeded.
            string batch = RalvaBatch(deal, po, "123456789010102");
            try
            {
                JobRun run = Run("RalvaTra", "Order", "Download");

                Ok(run);
                // The mail names the deal and says the cod could not be got.
                Assert.Contains(run.Mails, m => m.StartsWith("耀点拉单出错") && m.Contains("订单号:" + deal) && m.Contains("订单COD获取失败"));
                Assert.Equal(0L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
                // The batch keeps its name, and its note is not renamed.
                Assert.True(File.Exists(Path.Combine(batch, po + " 发货单.pdf")));
            }
            finally
            {
                foreach (string d in new[] { batch, batch + "(已完成)" })
                    if (Directory.Exists(d))
                        Directory.Delete(d, true);
            }
        }
    }
}
