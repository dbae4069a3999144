/*
 * Runs the shop's Order, Product and OnSale jobs end to end and checks what they leave behind.
 * Each test first seeds ERP tables with Exec. It then registers the answers the jobs should get,
 * using SyncXml and Sync for the SyncService, Top for the Taobao open platform, and Answer for
 * other hosts. It runs one job step with Run, and finally checks the run's status, log, mails, the
 * calls it made (read back through Sent, Body and CallsTo) and the rows it wrote. Helpers build
 * SyncService results, ERP orders, paid trades and mall items, keyed by random trade ids and codes
 * so that each test finds its own rows.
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
        /// <summary>
        /// Host and path of the SyncService. Other services on the same host are answered under
        /// their own paths (UMSDK/SDK.svc, MALLHTML/WS).
        /// </summary>
        private const string SyncHost = "127.0.0.1", SyncPath = "/UnionMallSync/tmallsync/SyncService.svc";
        /// <summary>
        /// The error members of a successful SyncService result (no message, IsError false).
        /// Helpers put these in front of a result's data members.
        /// </summary>
        private const string Saved = "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>";

        /// <summary>
        /// One generator shared by every NewTid call.
        /// </summary>
        private static readonly Random Rnd = new Random();

        private static string NewTid()
        {
            // Next's upper bound is exclusive, so this gives a 9-digit number from 100000000 to
            // 999999998, then appends "4". For example, 123456789 becomes the 10-digit trade id
            // "1234567894".
            return Rnd.Next(100000000, 999999999).ToString() + "4";
        }

        // The SyncService's answers to an operation, each result's members written out.
        private static void SyncXml(string operation, params string[] results)
        {
            // Wraps each result in the operation's Response and Result elements, declaring the
            // data-contract namespace as "a" and the schema-instance namespace as "i". This
            // matches the prefixes that Saved and the callers' members use. For "GetTrades", a
            // result r becomes <GetTradesResponse ...><GetTradesResult
            // ...>r</GetTradesResult></GetTradesResponse> before Soap wraps it. Tests pass one
            // result per expected call.
            Answer(SyncHost, SyncPath, operation, results.Select(r => Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result xmlns:a=\"http://schemas.datacontract.org/2004/07/TMallSyncService\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">"
                + r + "</" + operation + "Result></" + operation + "Response>")).ToArray());
        }

        // Taobao's open platform (TBULSetting.TOP_INTERFACE_URL): its JSON answers to an API, in turn.
        private static void Top(string api, params string[] json)
        {
            // The gateway host and path of the open platform. Here the api name plays the part
            // that the operation plays for SyncXml.
            Answer("gw.api.taobao.com", "/router/rest", api, json);
        }

        // An ERP order of the shop for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            // The order id is a fresh random code, so the CREFE lookups in SavedOrder and in the
            // jobs match only this test's order.
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM=TBUL and CREFE=tid go first. These are the two properties that SavedOrder, and
            // the jobs under test, use to tie an ERP order to the shop and its trade.
            props = new[] { "CFROM", "TBUL", "CREFE", tid }.Concat(props).ToArray();
            // props is read as name/value pairs, so callers must pass an even count, or props[i +
            // 1] reads past the end. For example, "SLEND", "SFE" becomes one esordi row with
            // oiprop SLEND and oivalu SFE.
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        // A paid trade of one line (2 of a new SKU for 178 + 10 freight) as the mall's trade JSON in the SyncService's answer, and the SKU's ERP rows.
        private static string PaidTrade(string tid, out string sku)
        {
            // The SKU code is cut by position below. Characters 0-10 are the style, 11-12 the
            // colour and 13-14 the size, so the code must be at least 15 characters long.
            sku = NewCode("A", 14);
            // The style row that the ERP side of the SKU hangs on, keyed by the SKU's first 11
            // characters.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            // The ALIPAY payment method for market CN is added only if missing. Because of the
            // not-exists guard, any number of tests can share the row without duplicates.
            Exec("insert into espaym (pmmakt, pmpaym, pmname, pmseqn) select 'CN', 'ALIPAY', '支付宝支付', 1 where not exists (select 1 from espaym where pmmakt = 'CN' and pmpaym = 'ALIPAY')");
            // Escape turns the JSON's quotes and any <, > and & into entities, so the trade JSON
            // sits inside the Result element as text. The line pays 178 for 2 items plus 10
            // freight, giving a payment of 188. SavedOrder expects the saved order amount to be
            // the line's 178, without the freight.
            return Saved + "<a:Result>" + SecurityElement.Escape("{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\",\"buyer_nick\":\"buyer\",\"buyer_email\":\"ul@example.com\","
                + "\"buyer_alipay_no\":\"a1@example.com\",\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\",\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\","
                + "\"receiver_name\":\"张三\",\"receiver_state\":\"上海\",\"receiver_city\":\"上海市\",\"receiver_district\":\"黄浦区\",\"receiver_address\":\"某路1号\",\"receiver_mobile\":\"13800000000\","
                + "\"orders\":{\"order\":[{\"num\":2,\"title\":\"T-shirt\",\"payment\":\"178.00\",\"divide_order_fee\":\"178.00\",\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}") + "</a:Result>";
        }

        // The ERP order saved for the trade (its id), with its amount and line.
        private static string SavedOrder(string tid, string sku)
        {
            // Finds the header through two esordi rows: CREFE equal to the trade id and CFROM
            // equal to TBUL. Single() then fails the test unless exactly one such order exists, so
            // a second save of the same trade is also caught.
            DataTable order = Rows("select h.ohtxnt, h.ohtamt from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid"
                + " join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'TBUL'", "@tid", tid);
            Assert.Equal(178m, order.Rows.Cast<DataRow>().Single()["ohtamt"]);
            string id = order.Rows[0]["ohtxnt"].ToString();
            // The first detail line must carry the SKU and quantity 2 from the trade's one order
            // line.
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            return id;
        }

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            // Two answers to GetTrades: a page listing the given trades, then an empty Orders
            // list. The job's listing stops on the empty page, as ClearSendGood's two GetTrades
            // calls show. With no tids, the first page is empty as well.
            SyncXml("GetTrades", "<a:Orders>" + string.Concat(tids.Select(t => "<a:TradeOrder><a:JDPModified>2020-01-01 10:00:00</a:JDPModified><a:Tid>" + t + "</a:Tid></a:TradeOrder>")) + "</a:Orders>", "<a:Orders/>");
            // An empty SendGoodsTopResult, so every shipping call gets an answer with no data.
            Answer(SyncHost, SyncPath, "SendGoodsTop", Soap("<SendGoodsTopResponse xmlns=\"http://tempuri.org/\"><SendGoodsTopResult/></SendGoodsTopResponse>"));
        }

        [Fact]
        public void DownloadSavesThePendingTradeAsAnErpOrderOfTheShop()
        {
            string tid = NewTid(), sku;
            // The trade's details, answered to GetOrderDetail, along with the ERP rows for its
            // SKU.
            SyncXml("GetOrderDetail", PaidTrade(tid, out sku));
            // GetProcessOrders lists the one pending trade, and its second, empty answer ends the
            // listing.
            SyncXml("GetProcessOrders", "<a:GetProcessOrdersResponse><a:Tid>" + tid + "</a:Tid></a:GetProcessOrdersResponse>", "");
            SyncXml("SaveProcessOrder", Saved);
            // The incremental sold-trades query reports no results, so the only trade the download
            // sees comes from GetProcessOrders.
            Top("taobao.trades.sold.increment.get", "{\"trades_sold_increment_get_response\":{\"total_results\":0,\"trades\":{\"trade\":[]}}}");

            JobRun run = Run("TBUL", "Order", "Download");

            Ok(run);
            string id = SavedOrder(tid, sku);
            // The shop's name goes into the GetProcessOrders request. The same name is sent as
            // sellerNick in CancelOrderClosesTheUnpaidTradeOnTheShop.
            Assert.Contains("eula官方旗舰店", Body(run, "GetProcessOrders"));
            // The new ERP order's id is reported back to the SyncService as the eid of the
            // processed trade.
            Assert.Contains("<eid>" + id + "</eid>", Body(run, "SaveProcessOrder"));
        }

        [Fact]
        public void SaveOrderSavesTheTradeLeftToDownloadAgain()
        {
            string tid = NewTid(), sku;
            SyncXml("GetOrderDetail", PaidTrade(tid, out sku));
            // A trade id left with status F is what SaveOrder picks up to download again.
            Exec("insert into um_tradeid (site, tradeid, status, modifytime) values ('TBUL', @t, 'F', now())", "@t", tid);

            JobRun run = Run("TBUL", "Order", "SaveOrder");

            Ok(run);
            string id = SavedOrder(tid, sku);
            // After the save, the trade id's row is marked Y.
            Assert.Equal("Y", Scalar("select status from um_tradeid where site = 'TBUL' and tradeid = @t", "@t", tid));
            // The log entry ends with "|", the separator the run log puts after each entry.
            Assert.Contains("TBUL拉单完成:" + id + ":" + tid + "|", run.Log);
        }

        [Fact]
        public void CompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            // A shipped order (status Y) with an express number. Its SLEND property SFE is sent as
            // company code SF, as the assertion below shows.
            string id = ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            TradesAndSendGoods();

            JobRun run = Run("TBUL", "Order", "Completed", id);

            Ok(run);
            Assert.Contains(run.Log, l => l.StartsWith("TBULOrder Completed(" + id + ")执行成功"));
            // Sent gives the values of one parameter across the calls, in call order.
            // Concatenating three parameters into exactly these three values therefore means a
            // single SendGoodsTop call.
            Assert.Equal(new[] { "SF", "SF1234567890", tid }, Sent(run, "SendGoodsTop", "CompanyCode").Concat(Sent(run, "SendGoodsTop", "OutSid")).Concat(Sent(run, "SendGoodsTop", "Tid")));
            Assert.Contains(">eula官方旗舰店<", Body(run, "SendGoodsTop"));
        }

        [Fact]
        public void CompletedDoesNotShipAReturnOrder()
        {
            // Same as a shipped order, but with a RETUN property, which the job treats as a return
            // order.
            string id = ErpOrder(NewTid(), "Y", "SF1234567890", "SLEND", "SFE", "RETUN", "R1");

            JobRun run = Run("TBUL", "Order", "Completed", id);

            Ok(run);
            Assert.Contains("退换货单不执行发货:R1|", run.Log);
            // No answers are registered here, and not a single call may be made: the job stops at
            // the return check.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderThatTaobaoClosed()
        {
            string tid = NewTid();
            // An ERP order in status B with no express number. This is the waiting state that
            // Cancel compares with the trade's status on Taobao.
            string id = ErpOrder(tid, "B", null);
            // Unlike PaidTrade's, this JSON is not escaped; it holds no <, > or &, and quotes are
            // allowed in element text.
            SyncXml("GetOrderDetail", Saved + "<a:Result>{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"TRADE_CLOSED_BY_TAOBAO\"}}}</a:Result>");

            JobRun run = Run("TBUL", "Order", "Cancel");

            Ok(run);
            // A trade closed by Taobao turns the waiting ERP order to status I.
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains("TBUL关闭订单成功！订单:" + id + "|", run.Log);
        }

        [Fact]
        public void CancelOrderClosesTheUnpaidTradeOnTheShop()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            // The trade is still unpaid (WAIT_BUYER_PAY), which is the case that CancelOrder
            // closes on the shop.
            SyncXml("GetOrderDetail", Saved + "<a:Result>{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_BUYER_PAY\"}}}</a:Result>");
            // Sync answers the TradeClose operation with a typed response object rather than SOAP
            // text.
            Sync("TradeClose", new tmallsync.Trade_CloseResponse { JsonResponse = "{\"trade_close_response\":{\"trade\":{\"tid\":" + tid + "}}}" });

            JobRun run = Run("TBUL", "Order", "CancelOrder", id);

            Ok(run);
            // One TradeClose call, carrying the trade id, a fixed close reason and the shop's name
            // as seller.
            Assert.Equal(new[] { tid, "买家不想买了", "eula官方旗舰店" }, Sent(run, "TradeClose", "tid").Concat(Sent(run, "TradeClose", "closeReason")).Concat(Sent(run, "TradeClose", "sellerNick")));
            // The outcome is also mailed; the mail text contains the ERP order id.
            Assert.Contains(run.Mails, m => m.Contains("TBUL取消订单程序:取消订单操作成功" + id));
        }

        [Fact]
        public void ClearSendGoodShipsAgainTheShippedOrdersOfTheWaitingTrades()
        {
            string tid = NewTid();
            // The shipped order's SLEND value YDA maps to company code YUNDA in the call checked
            // below.
            ErpOrder(tid, "Y", "YD1234567890", "SLEND", "YDA");
            TradesAndSendGoods(tid);

            JobRun run = Run("TBUL", "Order", "ClearSendGood");

            Ok(run);
            // Two GetTrades calls: the page that lists the trade and the empty page that ends the
            // listing.
            Assert.Equal(2, run.CallsTo("GetTrades").Count);
            Assert.Equal(new[] { "YUNDA", tid }, Sent(run, "SendGoodsTop", "CompanyCode").Concat(Sent(run, "SendGoodsTop", "Tid")));
        }

        [Fact]
        public void ReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            // Only this order is status Y with an express number. The other is status V with an
            // empty express number.
            ErpOrder(tid, "Y", "EMS123456789", "SLEND", "EMS");
            ErpOrder(waiting, "V", "", "SLEND", "EMS");
            TradesAndSendGoods(tid, waiting);

            JobRun run = Run("TBUL", "Order", "ReCompleted", "WAIT_SELLER_SEND_GOODS");

            Ok(run);
            // Both listed trades are scanned, and the log reports the count of 2.
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            // Only the shipped order's trade is sent.
            Assert.Equal(new[] { tid }, Sent(run, "SendGoodsTop", "Tid"));
        }

        [Fact]
        public void RedownloadHandsBackThePaidTradesThatHaveNoErpOrder()
        {
            string tid = NewTid(), saved = NewTid();
            // This trade already has an ERP order (status P). The other listed trade has none.
            ErpOrder(saved, "P", null);
            TradesAndSendGoods(tid, saved);
            SyncXml("SaveProcessOrder", Saved);

            JobRun run = Run("TBUL", "Order", "redownload", "ALL");

            Ok(run);
            // A single SaveProcessOrder call hands back the trade without an ERP order, with
            // status W. The trade with an ERP order is left out.
            Assert.Equal(new[] { tid, "W" }, Sent(run, "SaveProcessOrder", "tid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        [Fact]
        public void DownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid(), sku;
            // The trade's details are answered, but an ERP order already exists for it.
            SyncXml("GetOrderDetail", PaidTrade(tid, out sku));
            string id = ErpOrder(tid, "P", null);
            SyncXml("SaveProcessOrder", Saved);

            JobRun run = Run("TBUL", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            // Instead of saving again, the job reports the existing order id and its status P.
            Assert.Equal(new[] { id, "P" }, Sent(run, "SaveProcessOrder", "eid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        [Fact]
        public void RefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // A GetRefunds result with one refund. The refund id is "77" followed by the trade id,
            // so it is unique for each test; for trade "1234567894" it is 771234567894.
            Func<string, string, string> refunds = (tid, status) => Saved + "<a:RefundOrders><a:RefundOrder><a:Response>"
                + "{\"refund_get_response\":{\"refund\":{\"refund_id\":77" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}</a:Response></a:RefundOrder></a:RefundOrders>";
            string none = Saved + "<a:RefundOrders/>";
            // Four answers in turn: a refund waiting for the seller, an empty list, a refund
            // waiting for the buyer's return, and an empty list. The empty lists end each listing.
            SyncXml("GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("TBUL", "Order", "RefundOrderMark");

            Ok(run);
            // The refund asked for is logged with type R.
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TBUL' and tradeid = @t", "@t", asked));
            // The agreed refund is logged with type L and its refund id, and its status is saved
            // in es_taobaorefundmark.
            Assert.Equal("77" + agreed, Scalar("select refundid from um_refundorder where site = 'TBUL' and tradeid = @t and logtype = 'L'", "@t", agreed));
            Assert.Equal("WAIT_BUYER_RETURN_GOODS", Scalar("select status from es_taobaorefundmark where tid = @t", "@t", agreed));
        }

        // Order steps that the shop doesn't support: the row fails with the reason.
        [Theory]
        [InlineData("GotAPayment")]
        [InlineData("VerifyOrder")]
        public void OrderStepsTheShopDoesNotSupportFail(string method)
        {
            // GIOCN1 is just an order id argument; the steps fail before using it.
            JobRun run = Run("TBUL", "Order", method, "GIOCN1");

            // An unsupported step fails the whole run.
            Assert.Equal("F", run.Status);
            // The expected text is the runtime's default NotSupportedException message, which
            // matches the job's own default message whatever the culture. The log line ends with
            // the row's F status.
            Assert.Contains(run.Log, l => l.Contains(new NotSupportedException().Message) && l.EndsWith("|F"));
        }

        // The item of a style as the SyncService's GetItem gives it: the mall's item JSON.
        private static tmallsync.GetItemResponse StoredItem(string itemJson)
        {
            // The item JSON wrapped the way the open platform's item_seller_get answer wraps it.
            // Tests read this back from GetItem or GetItems.
            return new tmallsync.GetItemResponse { ItemResponse = "{\"item_seller_get_response\":{\"item\":" + itemJson + "}}" };
        }

        // An item of the style on the shop, known to the ERP by its mall id (unskun).
        private static long MallItem(string style)
        {
            // A new mall item id. The ERP knows it through this unskun row: ukusty holds the item
            // id, ukgsku the style's SKU 0101, and ukgsty the style.
            long iid = NewIid();
            Exec("insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum) values ('TBUL', @k, @i, @g, @s, '0')",
                "@k", NewID("K"), "@i", iid.ToString(), "@g", style + "0101", "@s", style);
            return iid;
        }

        [Fact]
        public void DownloadSkuKeepsTheMallIdsOfTheShopsItemsAndTheirSkus()
        {
            string style = NewCode("S", 10);
            long iid = NewIid();
            // One item on sale, created now, with one SKU. Its SKU id 5 is checked in the second
            // unskun row below.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"created\":\""
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"sku_id\":5}]}}") } });

            JobRun run = Run("TBUL", "Product", "DownloadSku", "ALL");

            Ok(run);
            // The style's row keeps the item id in ukusku, with ukunum 0.
            Assert.Equal(new object[] { iid.ToString(), "0" }, Rows("select ukusku, ukunum from unskun where uksite = 'TBUL' and ukgsku = @s", "@s", style).Rows[0].ItemArray);
            // The SKU's row, under uksite '49', keeps the style, the item id and the SKU id.
            Assert.Equal(new object[] { style, iid.ToString(), "5" }, Rows("select ukgsty, ukusty, ukusku from unskun where uksite = '49' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Contains("eula官方旗舰店", Body(run, "GetItems"));
        }

        // UpdateInstock only calls iteminstock.
        [Theory]
        [InlineData("iteminstock")]
        [InlineData("UpdateInstock")]
        public void ItemInstockTakesTheStylesItemOnSaleOffAndLeavesTheOneInStore(string job)
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // A second item of the same style, id iid + 1, with its own SKU 0102, so the style has
            // two mall items to check.
            Exec("insert into unskun (uksite, ukusty, ukgsku) values ('TBUL', @i, @g)", "@i", (iid + 1).ToString(), "@g", style + "0102");
            // GetItem answers in turn: the first item is on sale, the second is in store.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"), StoredItem("{\"num_iid\":" + (iid + 1) + ",\"approve_status\":\"instock\"}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run("TBUL", "Product", job, style);

            Ok(run);
            // Only the item that was on sale is delisted.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
            Assert.Contains(style + " 商品下架成功|", run.Log);
        }

        // UpdateOnsale only calls itemonsale.
        [Theory]
        [InlineData("itemonsale")]
        [InlineData("UpdateOnsale")]
        public void ItemOnsaleListsTheWarehousedItemWithItsSkusStock(string job)
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // An item in store with two SKUs of 3 and 5 in stock.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\",\"skus\":{\"sku\":[{\"quantity\":3},{\"quantity\":5}]}}"));
            Sync("ItemUpdateListingExecute", new ItemUpdateListingResponse());

            JobRun run = Run("TBUL", "Product", job, style);

            Ok(run);
            // The listing's Num is the sum of the SKUs' quantities: 3 + 5 = 8.
            Assert.Equal(new[] { "8" }, Sent(run, "ItemUpdateListingExecute", "Num"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateListingExecute", "NumIid"));
        }

        [Theory]
        [InlineData("FreeShipping", "SELLER", "0")]
        [InlineData("Shipping", "BUYER", "1353886350")]
        public void ShippingJobsUpdateWhoPaysTheFreightOfTheStylesItem(string job, string payer, string postage)
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The item carries only its id and style; the freight settings the job sends come from
            // the job itself.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run("TBUL", "Product", job, style);

            Ok(run);
            // FreeShipping sends the seller as payer with postage id 0. Shipping sends the buyer
            // with the postage id given in the row data.
            Assert.Equal(new[] { iid.ToString(), payer, postage }, Sent(run, "ItemUpdateExecute2", "numIID_Must").Concat(Sent(run, "ItemUpdateExecute2", "freight_payer")).Concat(Sent(run, "ItemUpdateExecute2", "postage_id")));
        }

        [Fact]
        public void ItemOnsaleListsAWarehousedItemWithoutSkusAtNoStock()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // No skus member at all, so nothing is summed.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\"}"));
            Sync("ItemUpdateListingExecute", new ItemUpdateListingResponse());

            JobRun run = Run("TBUL", "Product", "itemonsale", style);

            Ok(run);
            // With no SKUs, the listing's stock is 0.
            Assert.Equal(new[] { "0" }, Sent(run, "ItemUpdateListingExecute", "Num"));
        }

        [Fact]
        public void UpdatePriceSendsTheItemAtItsCheapestSkuPrice()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The style's own price is 299, but the SKUs below cost less.
            Exec("insert into um_style (style, price) values (@s, 299)", "@s", style);
            // Two SKUs at 259 and 279.
            Exec("insert into um_skun (skun, style, colrid, sizeid, price) values (@k, @s, '01', '01', 259), (@j, @s, '01', '02', 279)", "@k", style + "0101", "@j", style + "0102", "@s", style);
            // The item's SKUs carry the style's two SKU codes with quantities 2 and 4, in the same
            // order as the prices.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"title\":\"T恤\",\"price\":\"299.00\",\"desc\":\"\",\"property_alias\":\"\","
                + "\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"properties\":\"1627207:28341\",\"quantity\":2},{\"outer_id\":\"" + style + "0102\",\"properties\":\"1627207:28342\",\"quantity\":4}]}}"));
            Sync("ItemUpdateOldExecute", new ItemUpdateResponse());
            // An empty answer from the UMSDK service, which UpdatePrice calls for the style.
            Answer(SyncHost, "/UnionMallSync/UMSDK/SDK.svc", "CancelOnhandMovementByStyle", Soap("<CancelOnhandMovementByStyleResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("TBUL", "Product", "UpdatePrice", style);

            Ok(run);
            // The item price is the lowest SKU price, min(259, 279) = 259.00. SKU prices and
            // quantities are sent as comma-joined lists in the SKUs' order.
            Assert.Equal(new[] { "259.00", "259.00,279.00", "2,4" }, Sent(run, "ItemUpdateOldExecute", "price").Concat(Sent(run, "ItemUpdateOldExecute", "skuPrices")).Concat(Sent(run, "ItemUpdateOldExecute", "skuQutys")));
        }

        [Fact]
        public void UpdateOnhandOfASkuSendsItsStockLessWhatTheShopHoldsBack()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = MallItem(style);
            // The SKU has 10 on hand in the ERP.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", sku, "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The shop holds back 2 of the SKU.
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"with_hold_quantity\":2}]}}}");
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("TBUL", "Product", "UpdateOnhand", sku);

            Ok(run);
            // 10 on hand, less the buffer of 3 that the job keeps and the 2 the shop holds back.
            string body = Body(run, "taobao.item.quantity.update");
            Assert.Contains("quantity=5", body);
            Assert.Contains("num_iid=" + iid, body);
            // The quantity sent is also logged for the SKU, with status Y.
            Assert.Equal(new object[] { 5, "Y" }, Rows("select qty, status from um_invylog where channel = 49 and skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void UpdateImageReplacesAllButTheMainPictureOfTheStylesItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The style's default colour is 01, which selects the photos that are uploaded.
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // Three pictures: 11 is the main one, and 12 and 13 are the others.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"item_imgs\":{\"item_img\":[{\"id\":11},{\"id\":12},{\"id\":13}]}}"));
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":12}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());

            JobRun run = RunWithColourPhotos("TBUL", "UpdateImage", style, style);

            Ok(run);
            // Every picture except the first is deleted, so 12 and then 13.
            Assert.Equal(new[] { "12", "13" }, FormValues(run, "taobao.item.img.delete", "id"));
            SyncPhotosUploaded(run);
        }

        [Fact]
        public void UpdateImageByPropReplacesAllButTheMainPictureOfEachItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // GetItem gives only the item id; the pictures come from ItemSellerGetExecute below.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + "}"));
            // The item as the seller API gives it, with its colour alias and two pictures: 21, the
            // main one, and 22.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, PropertyAlias = "1627207:28341:01 Black;",
                ItemImgs = new List<ItemImg> { new ItemImg { Id = 21 }, new ItemImg { Id = 22 } } } });
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":22}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());

            JobRun run = RunWithColourPhotos("TBUL", "UpdateImageByProp", style, style);

            Ok(run);
            Assert.Contains("id=22", Body(run, "taobao.item.img.delete"));
            // Exactly one delete, for picture 22; the main picture 21 stays.
            Assert.Single(run.CallsTo("taobao.item.img.delete"));
            SyncPhotosUploaded(run);
        }

        [Fact]
        public void UpdateSkuImageByPropReplacesTheColourPicturesOfTheItemsOnSaleWithEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Photos of colours 01 and 02 of the style, at 1000×1000.
            Photos(@"\\photoserver.example\productphoto", style, "01_1_2_6_1000_1000.jpg", "02_1_2_6_1000_1000.jpg");
            Listed(new Item { NumIid = iid, OuterId = style });
            // The alias pairs each property with a colour code (01, 02). The item already has one
            // colour picture, 31.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;1627207:28342:02 Red;\",\"prop_imgs\":{\"prop_img\":[{\"id\":31}]}}"));
            Sync("ItemPropimgDeleteExecute2", new ItemPropimgDeleteResponse());
            Sync("ItemPropimgUploadExecute2", new ItemPropimgUploadResponse());

            JobRun run = Run("TBUL", "Product", "UpdateSkuImageByProp");

            Ok(run);
            // The old colour picture 31 is deleted from the item first.
            Assert.Equal(new[] { "31", iid.ToString() }, Sent(run, "ItemPropimgDeleteExecute2", "Id").Concat(Sent(run, "ItemPropimgDeleteExecute2", "NumIid")));
            // Each colour's photo is uploaded under the 0800 B2C name built from its 1000
            // original's colour and view.
            Assert.Equal(new[] { "01_1_2_6_0800_0800_B2C.jpg", "02_1_2_6_0800_0800_B2C.jpg" }, Sent(run, "ItemPropimgUploadExecute2", "FileName"));
            // The upload for each colour carries the property that the alias gives that colour, in
            // colour order.
            Assert.Equal(new[] { "1627207:28341", "1627207:28342" }, Sent(run, "ItemPropimgUploadExecute2", "properties_Must"));
        }

        [Fact]
        public void UpdateSkuImageByPropGivesAnItemWithoutColourPicturesEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Photos(@"\\photoserver.example\productphoto", style, "01_1_2_6_1000_1000.jpg");
            Listed(new Item { NumIid = iid, OuterId = style });
            // No prop_imgs member, so there is nothing to delete. No delete answer is registered.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;\"}"));
            Sync("ItemPropimgUploadExecute2", new ItemPropimgUploadResponse());

            JobRun run = Run("TBUL", "Product", "UpdateSkuImageByProp");

            Ok(run);
            // The one colour gets its photo with the property from the alias.
            Assert.Equal(new[] { "1627207:28341" }, Sent(run, "ItemPropimgUploadExecute2", "properties_Must"));
        }

        [Fact]
        public void UpdateDescSendsTheTitleAsAnIncrementalUpdate()
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = MallItem(style);
            Exec("insert into um_style (style, oriprice, price) values (@s, 99, 99)", "@s", style);
            // The shop's title for the style, stored in the style settings under key Title.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBUL', @s, 'Title', @t)", "@s", style, "@t", title);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":16,\"price\":\"99.00\",\"item_imgs\":{\"item_img\":[{\"id\":1}]}}"));
            // The increment-update schema offers the title field and the update_fields field.
            Sync("TmallItemIncrementUpdateSchemaGet", new TmallItemIncrementUpdateSchemaGetResponse { UpdateItemResult = "<itemRule><field id=\"title\" name=\"标题\" type=\"input\"/>"
                + "<field id=\"update_fields\" name=\"更新字段\" type=\"multiCheck\"/></itemRule>" });
            Sync("TmallItemSchemaIncrementUpdate", new TmallItemSchemaIncrementUpdateResponse());

            JobRun run = Run("TBUL", "Product", "UpdateDesc", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "TmallItemSchemaIncrementUpdate", "ItemId"));
            string xml = Sent(run, "TmallItemSchemaIncrementUpdate", "XmlData").Single();
            // The field is matched as written by the job, with attributes in the order id, type,
            // name (not the schema's order) and the title as its value.
            Assert.Contains("<field id=\"title\" type=\"input\" name=\"标题\"><value>" + title + "</value></field>", xml);
        }

        // UpdateProperties runs the same update as UpdateCategory.
        [Theory]
        [InlineData("UpdateCategory")]
        [InlineData("UpdateProperties")]
        public void UpdateCategorySendsTheTitleAndBrandOfTheItemInItsCategory(string job)
        {
            string style = NewCode("S", 10), title = NewID("T恤"), cid = "16";
            long iid = MallItem(style);
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 99, 99, '01')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBUL', @s, 'Title', @t)", "@s", style, "@t", title);
            // Category 16 is shared by every run of this test, so the insert is skipped if a row
            // of type 0 already exists.
            Exec("insert into um_category (site, categoryid, categoryname) select 'TBUL', @c, 'T恤' where not exists (select 1 from um_category where site = 'TBUL' and categoryid = @c and categorytype = 0)", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TBUL', @s, @c)", "@s", style, "@c", cid);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":16,\"props\":\"\",\"item_imgs\":{\"item_img\":[{\"id\":1}]}}"));
            // Two suggested-style lines from the MALLHTML service.
            Answer(SyncHost, "/UnionMallSync/MALLHTML/WS", "GetTaoBaoSuggestStyles", Soap("<GetTaoBaoSuggestStylesResponse xmlns=\"http://tempuri.org/\"><GetTaoBaoSuggestStylesResult>搭配\n推荐</GetTaoBaoSuggestStylesResult></GetTaoBaoSuggestStylesResponse>"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = RunWithColourPhotos("TBUL", job, style, style);

            Ok(run);
            // InputStr carries the style's first 8 characters followed by the brand text.
            Assert.Equal(new[] { iid.ToString(), title, style.Substring(0, 8) + ",SOLDARIO/torvano" }, Sent(run, "ItemUpdateExecute2", "numIID_Must").Concat(Sent(run, "ItemUpdateExecute2", "title"))
                .Concat(Sent(run, "ItemUpdateExecute2", "InputStr")));
        }

        [Fact]
        public void UploadProductAddsTheProductAndThenTheItemOfTheStyleWithItsPhotosInItsCategory()
        {
            // A random category id, so the style's category row below belongs to this test.
            string style = NewCode("S", 10), title = NewID("T恤"), cid = NewIid().ToString();
            long iid = NewIid();
            // Original price 398 and price 199. The product is added at 199, as checked below.
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 398, 199, '01')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBUL', @s, 'Title', @t)", "@s", style, "@t", title);
            Exec("insert into um_category (site, categoryid, categoryname) values ('TBUL', @c, 'T恤')", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TBUL', @s, @c)", "@s", style, "@c", cid);
            // The detail HTML comes XML-escaped in the SOAP answer. It arrives at ItemAddExecute2
            // as plain <p>详情</p>.
            Answer(SyncHost, "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;详情&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            // The new product's id, 555, must come back as the item's productId.
            Sync("ProductAddExecute2", new ProductAddResponse { Product = new Product { ProductId = 555 } });
            Sync("ItemAddExecute2", new ItemAddResponse { Item = new Item { NumIid = iid, OuterId = style } });
            // The item read back after adding has no SKUs and no colour pictures.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, Cid = long.Parse(cid), Props = "", Title = title, Price = "199.00",
                Skus = new List<Sku>(), PropImgs = new List<PropImg>() } });
            Sync("ItemUpdateOldExecute", new ItemUpdateResponse());
            Answer(SyncHost, "/UnionMallSync/UMSDK/SDK.svc", "CancelOnhandMovementByStyle", Soap("<CancelOnhandMovementByStyleResponse xmlns=\"http://tempuri.org/\"/>"));
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());

            JobRun run = RunWithColourPhotos("TBUL", "UploadProduct", style, style + "01");

            Ok(run);
            Assert.Equal(new[] { "199.00" }, Sent(run, "ProductAddExecute2", "price"));
            Assert.Equal(new[] { cid, "555", title, "<p>详情</p>" }, Sent(run, "ItemAddExecute2", "cid_must").Concat(Sent(run, "ItemAddExecute2", "productId"))
                .Concat(Sent(run, "ItemAddExecute2", "title_must")).Concat(Sent(run, "ItemAddExecute2", "desc_must")));
            // The main photo (view 1) goes with the product and the item; views 2, 3 and 4 and view 1 again follow at 2 to 5.
            Assert.Equal(new[] { "01_1_2_1_0800_0800_B2C.jpg", "01_1_2_1_0800_0800_B2C.jpg" }, Sent(run, "ProductAddExecute2", "FileName").Concat(Sent(run, "ItemAddExecute2", "FileName")));
            string[] sent = Sent(run, "ItemImgUploadExecute2", "FileName");
            // Only the first and the fourth extra uploads are checked: view 2 comes first, and
            // view 1 comes fourth.
            Assert.Equal(new[] { "01_1_2_2_0800_0800.jpg", "01_1_2_1_0800_0800.jpg" }, new[] { sent[0], sent[3] });
            Assert.Equal(new[] { "2", "3", "4", "5" }, Sent(run, "ItemImgUploadExecute2", "position"));
        }

        [Fact]
        public void UploadProductOfAStyleWithoutCategoryOnTheShopSaysSoAndAddsNothing()
        {
            string style = NewCode("S", 10);
            // The style has no category on the shop.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);

            JobRun run = Run("TBUL", "Product", "UploadProduct", style + "01");

            Ok(run);
            // The log names the style and the shop and ends with the row's F status.
            Assert.Contains(style + "没有选择eula官方旗舰店Category|F", run.Log);
            // Not a single call is made once the category check fails.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void OnSaleDownLoadSavesThePriceTheShopPageShowsForEachItemOnSale()
        {
            string style = NewCode("S", 10);
            // One item on sale for the style.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":1,\"outer_id\":\"" + style + "\"}") } });
            // The shop's category page, searched by keyword. The price shown after discount is
            // 129.00.
            Answer("store.example", "/category.htm", "_", "<html>\n\t<span class=\"after-discount\"><span class=\"symbol\">&yen;</span>\n<span class=\"value\">129.00</span></span></html>");

            JobRun run = Run("TBUL", "OnSale", "DownLoad");

            Ok(run);
            // The price on the page is saved for the style.
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'TBUL' and styleid = @s", "@s", style));
            // The page is searched with the style's first 8 characters as the last query
            // parameter.
            Assert.Equal("keyword=" + style.Substring(0, 8), run.Calls.Single(c => (string)c["host"] == "store.example")["query"].ToString().Split('&').Last());
        }

        // GetOnSaleInvy of a style runs GetOnSaleInvybyStyle.
        [Theory]
        [InlineData("GetOnSaleInvy")]
        [InlineData("GetOnSaleInvybyStyle")]
        public void GetOnSaleInvyOfAStyleSavesTheStockOnSaleOfItsSkus(string job)
        {
            // Only the first style is used: it has a mall item with one SKU of 4 in stock.
            string style = NewCode("S", 10), bare = NewCode("S", 10);
            long iid = MallItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"quantity\":4}]}}"));

            JobRun run = Run("TBUL", "OnSale", job, style);

            Ok(run);
            // The SKU's stock on sale is saved with the style, under channel '49'.
            Assert.Equal(new object[] { 4, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = '49' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void GetOnSaleInvyOfAllDelistsTheItemOnSaleWithoutSkus()
        {
            string style = NewCode("S", 10), old = NewCode("K", 14);
            long iid = MallItem(style);
            // A leftover row for another SKU, which the full pass clears.
            Exec("insert into um_onsaleinvy (channel, skuid, quantity) values ('49', @k, 2)", "@k", old);
            // The item is in the listing of items on sale, but GetItem shows it with an empty skus
            // list.
            Listed(new Item { NumIid = iid, OuterId = style });
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[]}}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run("TBUL", "OnSale", "GetOnSaleInvy", "ALL");

            Ok(run);
            // The old stock rows are gone after the full pass.
            Assert.Equal(0L, Scalar("select count(*) from um_onsaleinvy where skuid = @k", "@k", old));
            // The item with no SKUs is delisted.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
        }

        // GetOnSaleInvy of a SKU runs GetOnSaleInvybySku.
        [Theory]
        [InlineData("GetOnSaleInvy")]
        [InlineData("GetOnSaleInvybySku")]
        public void GetOnSaleInvybySkuSavesTheSkusStockOnSale(string job)
        {
            string sku = NewCode("K", 14);
            // The custom SKU query returns the SKU with 5 in stock.
            Sync("SkusCustomGetExecute2", new SkusCustomGetResponse { Skus = new List<Sku> { new Sku { OuterId = sku, Quantity = 5 } } });

            JobRun run = Run("TBUL", "OnSale", job, sku);

            Ok(run);
            Assert.Equal(5, Scalar("select quantity from um_onsaleinvy where channel = '49' and skuid = @k", "@k", sku));
            // The SKU is queried by its own code.
            Assert.Equal(new[] { sku }, Sent(run, "SkusCustomGetExecute2", "OuterId"));
        }

        // GetRate of all orders only reads the rates.
        [Theory]
        [InlineData("GetTradeRate", "")]
        [InlineData("GetRate", "ALL")]
        public void GetTradeRateSavesTheRatesOfTheLastTwoDays(string job, string para)
        {
            long tid = NewIid();
            // The SyncService's rate query says more rates follow. The rates themselves come from
            // the open platform's traderates.get, which answers with has_next false.
            Sync("TraderatesGetExcute", new TraderatesGetResponse { HasNext = true });
            Top("taobao.traderates.get", "{\"traderates_get_response\":{\"trade_rates\":{\"trade_rate\":[{\"tid\":" + tid + ",\"oid\":2,\"role\":\"buyer\",\"nick\":\"n1\",\"result\":\"good\","
                + "\"created\":\"2026-12-01 10:00:00\",\"rated_nick\":\"shop\",\"item_title\":\"T-shirt\",\"item_price\":\"59.00\",\"content\":\"好\",\"num_iid\":3,\"valid_score\":true}]},\"has_next\":false}}");

            JobRun run = Run("TBUL", "OnSale", job, para);

            Ok(run);
            // The rate's valid_score true is saved as Y, and item_price "59.00" is saved as the
            // decimal 59.
            Assert.Equal(new object[] { "3", "Y", "good", 59m, "好" }, Rows("select numiid, validscore, result, itemprice, content from um_traderate where channel = 49 and tid = @t and oid = '2'", "@t", tid.ToString()).Rows[0].ItemArray);
        }

        // GetLogisticsTrace of all orders runs the same search.
        [Theory]
        [InlineData("SearchLogisticsTrace", "")]
        [InlineData("GetLogisticsTrace", "ALL")]
        public void SearchLogisticsTraceSavesTheTraceOfEachWaitingOrder(string job, string para)
        {
            long tid = NewIid();
            string order = NewID("O");
            // A waiting trace row for an order and its trade, under channel 49.
            Exec("insert into um_logisticstrace (channel, orderid, tid) values (49, @o, @t)", "@o", order, "@t", tid.ToString());
            // A trace with two steps, the last of which is signed for.
            Top("taobao.logistics.trace.search", "{\"logistics_trace_search_response\":{\"out_sid\":\"SF100\",\"company_name\":\"顺丰\",\"trace_list\":{\"transit_step_info\":["
                + "{\"status_time\":\"2026-12-01 10:00:00\",\"status_desc\":\"已揽收\"},{\"status_time\":\"2026-12-02 10:00:00\",\"status_desc\":\"已签收\"}]}}}");

            JobRun run = Run("TBUL", "OnSale", job, para);

            Ok(run);
            // The last, signed-for step sets the delivered text, and the row gets status Y.
            Assert.Equal(new object[] { "SF100", "顺丰", "对方已签收", "Y" }, Rows("select outsid, companyname, delivered, status from um_logisticstrace where orderid = @o", "@o", order).Rows[0].ItemArray);
            // One trace list row for each transit step, so 2.
            Assert.Equal(2L, Scalar("select count(*) from um_logisticstracelist where orderid = @o", "@o", order));
        }

        [Fact]
        public void GetLogisticsTraceOfATradeSavesItsTrace()
        {
            long tid = NewIid();
            // A single step, still in transit.
            Top("taobao.logistics.trace.search", "{\"logistics_trace_search_response\":{\"out_sid\":\"YT200\",\"company_name\":\"圆通\",\"trace_list\":{\"transit_step_info\":["
                + "{\"status_time\":\"2026-12-01 10:00:00\",\"status_desc\":\"运输中\"}]}}}");

            JobRun run = Run("TBUL", "OnSale", "GetLogisticsTrace", tid.ToString());

            Ok(run);
            // A row is written for the trade even though no trace row was seeded. delivered stays
            // empty because the parcel has not been signed for.
            Assert.Equal(new object[] { "YT200", "圆通", "" }, Rows("select outsid, companyname, delivered from um_logisticstrace where channel = 49 and tid = @t", "@t", tid.ToString()).Rows[0].ItemArray);
            // The trade id is sent to the open platform as tid.
            Assert.Contains("tid=" + tid, Body(run, "taobao.logistics.trace.search"));
        }
    }
}
