/*
 * Runs each job of the JDBSX site end to end through Run, after laying down the database rows the
 * job reads and the answers that JD's router and the local SOAP services return for each method it
 * calls. A typical test builds a style with NewStyle, links its SKUs to mall ids with Kept,
 * creates an ERP order with NewOrder and registers answers with Jd, Pos or Html. It then runs one
 * site, object and method, and checks Ok(run), the request recorded for each call, the log and
 * mails, and the rows written. Answers are registered before Run because the job asks for them
 * during the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using System.Web;
using Tiger.Common;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the JD SOP BSX shop (site JDBSX: SELVONIXOrder, SELVONIXProduct, SELVONIXOnSale,
    /// SELVONIXStatement), run from the start against the stand-ins.
    /// </summary>
    public class SelvonixJobTests
    {
        // JD's open platform, as SELVONIXSetting.Url names it.
        private static void Jd(string method, params string[] bodies)
        {
            // Every JD method shares one host and path, so the method name is what tells the
            // answers apart. When a job calls a method more than once, one body is given per call
            // in order, as the two wares of the poster OnSale test need.
            Answer("api.jd.com", "/routerjson", method, bodies);
        }

        // A style (11 characters) with one SKU per stock given: colour 01, sizes 01, 02, ...
        private static string NewStyle(params int[] onhands)
        {
            // The SKU codes below are built from this style code, so each SKU is the style
            // followed by a colour and a size.
            string style = NewCode("J");
            // Original price 199 and selling price 159; SaveItem's sheet shows them as 199 and
            // 159.00.
            Sql("insert into um_style (style, oriprice, price) values (@p0, 199, 159)", style);
            // For onhands {2, 0} this writes style+"0101" with size S1 and stock 2 and
            // style+"0102" with size S2 and stock 0. The tests take style+"0101" as the first SKU.
            for (int i = 0; i < onhands.Length; i++)
                Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@p0 || '010' || @p1, @p0, '01', '黑色', '0' || @p1, 'S' || @p1, @p2)", style, (i + 1).ToString(), onhands[i]);
            return style;
        }

        // The SKU kept on JDBSX under the mall's SKU id (and ware id).
        private static void Kept(string skun, string mallSku, string ware = "")
        {
            // ukgsty is the first 11 characters of the SKU, the style. With an empty mall SKU id
            // the row is there but unlinked, which the saveJDIDByStyle and UpdateOnhand tests use
            // to make the job look the id up on JD.
            Sql("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values ('JDBSX', @p0, substr(@p0, 1, 11), @p1, @p2)", skun, mallSku, ware);
        }

        // An ERP order of the shop (CFROM JINGDONG, SFROM JDBSX) for the JD order crefe, with more properties.
        private static string NewOrder(string crefe, string stat, string tinv, params string[] props)
        {
            string txnt = NewCode("GIOCN", 9);
            // The header holds the status and ohtinv, the waybill; the Completed test, for one,
            // expects ohtinv SF1234567 to be sent to JD as the waybill.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv, ohcdat) values (@t, @s, @i, now())", "@t", txnt, "@s", stat, "@i", tinv);
            // The shop's own properties go first and the caller's follow. The list is read two at
            // a time as name and value, so props must come in pairs: an odd count sends props[i +
            // 1] past the end.
            props = new[] { "CREFE", crefe, "CFROM", "JINGDONG", "SFROM", "JDBSX" }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, @p, @v)", "@t", txnt, "@p", props[i], "@v", props[i + 1]);
            return txnt;
        }

        private static string Prop(string txnt, string prop)
        {
            // One esordi row per property name. A property that was never set comes back as null,
            // which the hold and difference tests check with Assert.Null and Assert.NotNull.
            return (string)Scalar("select oivalu from esordi where oitxnt = @t and oiprop = @p", "@t", txnt, "@p", prop);
        }

        // The amount of the sale posted yesterday for an ERP order (its INVOC) at the register crid of shop CID08.
        private static object Sale(string txnt, string crid)
        {
            // The sale is read through DBClient from the tiger0 database, not the test helpers.
            // int.Parse throws when the order has no INVOC, so this is called only after a job has
            // posted the order.
            return DBClient.GetScalar("select thamnt from crctrh where thshop = 'CID08' and thcrid = @c and thinvo = @i and thtdat = @d", new[] {
                new SqlParameter("@c", crid), new SqlParameter("@i", int.Parse(Prop(txnt, "INVOC"))), new SqlParameter("@d", DateTime.Today.AddDays(-1)) }, Tools.tiger0);
        }

        // JD's answer to 360buy.order.get: the order in its state, one SKU at 100 (two of them, 10 off by coupon).
        private static string JdOrder(string deal, string skun, string state, string more = "")
        {
            // Two units at 100 make 200 and the 10 coupon leaves 190 as payment and seller price.
            // The Download test therefore expects the ERP line at 95 each, 190 over 2. The more
            // text is spliced in after parent_order_id, so it must start with a comma.
            return "{\"order_get_response\":{\"code\":\"0\",\"order\":{\"orderInfo\":{\"order_id\":\"" + deal + "\",\"vender_id\":\"1\",\"pay_type\":\"4-在线支付\","
                + "\"order_total_price\":\"200.00\",\"order_payment\":\"190.00\",\"order_seller_price\":\"190.00\",\"freight_price\":\"0.00\",\"seller_discount\":\"10.00\","
                + "\"delivery_type\":\"任意时间\",\"order_state\":\"" + state + "\",\"order_state_remark\":\"\",\"invoice_info\":\"不需要开具发票\",\"order_remark\":\"\","
                + "\"order_start_time\":\"2026-12-01 10:00:00\",\"order_end_time\":\"\",\"payment_confirm_time\":\"2026-12-01 10:05:00\",\"pin\":\"buyer1\",\"parent_order_id\":\"\"" + more + ","
                + "\"consignee_info\":{\"fullname\":\"张三\",\"telephone\":\"\",\"mobile\":\"13800000000\",\"full_address\":\"上海黄浦区某路1号\",\"province\":\"上海\",\"city\":\"黄浦区\",\"county\":\"\"},"
                + "\"item_info_list\":[{\"sku_id\":\"6001\",\"ware_id\":\"5001\",\"jd_price\":\"100.00\",\"sku_name\":\"衬衫\",\"product_no\":\"\",\"gift_point\":\"0\",\"outer_sku_id\":\"" + skun + "\",\"item_total\":\"2\"}],"
                + "\"coupon_detail_list\":[{\"order_id\":\"" + deal + "\",\"sku_id\":\"6001\",\"coupon_type\":\"20-套装优惠\",\"coupon_price\":\"10.00\"}]}}}}";
        }

        // JD's answer to 360buy.order.search: the orders of the ids given.
        private static string JdSearch(params string[] deals)
        {
            // order_total is the number of ids given, and every order carries the same end time,
            // which DownloadEndTime is expected to copy into JDEND.
            return "{\"order_search_response\":{\"code\":\"0\",\"order_search\":{\"order_total\":" + deals.Length + ",\"order_info_list\":["
                + string.Join(",", deals.Select(d => "{\"order_id\":\"" + d + "\",\"order_end_time\":\"2014-02-10 10:00:00\"}")) + "]}}}";
        }

        /// <summary>
        /// Print data that names a warehouse; JDOrderHold's test answers with an empty
        /// order_printdata instead, to have the order held.
        /// </summary>
        private const string PrintData = "{\"order_printdata_response\":{\"order_printdata\":{\"cky2_name\":\"LBP-上海\"}}}";

        // The maker's POS service (POSSite) answering an operation.
        private static void Pos(string operation, string result = "")
        {
            // The result is placed inside an operation-named Response element of the tempuri
            // namespace, wrapped by Soap; with no result the response element is empty, as the
            // four bookkeeping operations of JDStoreOrder get.
            Answer("127.0.0.1", "/UnionMallSync/POSSite/PosService.svc", operation, Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\">" + result + "</" + operation + "Response>"));
        }

        [Fact]
        public void DownloadSavesTheOrdersWaitingToShipAsErpOrders()
        {
            // One SKU with stock 5; its code is what the JD order gives as outer_sku_id, which is
            // how the line finds the ERP SKU.
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101";
            // Three answers for one download: the search lists the order, print data is read, then
            // the order detail is fetched.
            Jd("360buy.order.search", JdSearch(deal));
            Jd("360buy.order.print.data.get", PrintData);
            Jd("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT"));

            JobRun run = Run("JDBSX", "Order", "Download");

            Ok(run);
            // The new ERP order is found through its CREFE property, which holds the JD order id.
            string txnt = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal);
            Assert.Equal("JDBSX", Prop(txnt, "SFROM"));
            Assert.Equal("JINGDONG", Prop(txnt, "CFROM"));
            // Quantity 2 at unit price 95: the seller price 190 spread over the two units, so the
            // coupon is already taken off each line.
            Assert.Equal(new object[] { skun, 2, 95m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @t", "@t", txnt).Rows[0].ItemArray);
            // The search asks for three states at once, so orders shipped by JD and cancelled ones
            // come back alongside those waiting to ship.
            Assert.Contains("\"order_state\":\"WAIT_SELLER_STOCK_OUT,FINISHED_L,TRADE_CANCELED\"", Param(run, "360buy.order.search"));
        }

        [Fact]
        public void DownloadLeavesAnOrderAlreadySavedAlone()
        {
            string deal = NewID("9", 10);
            // An order with this CREFE already exists before the run.
            NewOrder(deal, "V", "");
            Jd("360buy.order.search", JdSearch(deal));

            JobRun run = Run("JDBSX", "Order", "Download");

            Ok(run);
            // Still a single CREFE row for the deal, and no detail call was made, so the existing
            // order was recognised from the search alone.
            Assert.Equal(1L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
            Assert.Empty(run.CallsTo("360buy.order.get"));
        }

        [Fact]
        public void CompletedShipsTheOrderWithItsWaybill()
        {
            string deal = NewID("9", 10);
            // Status Y, waybill SF1234567 and carrier SFE on both SLEND and SLEST.
            string txnt = NewOrder(deal, "Y", "SF1234567", "SLEND", "SFE", "SLEST", "SFE");
            // The detail answer is fetched first; the SKU X in it is never matched against the
            // ERP.
            Jd("360buy.order.get", JdOrder(deal, "X", "WAIT_SELLER_STOCK_OUT"));
            Jd("360buy.order.sop.outstorage", "{\"order_sop_outstorage_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBSX", "Order", "Completed", txnt);

            Ok(run);
            // SFE goes to JD as logistics id 467, and trade_no equals the order id on first
            // shipping.
            Assert.Equal("{\"logistics_id\":467,\"order_id\":\"" + deal + "\",\"trade_no\":\"" + deal + "\",\"waybill\":\"SF1234567\"}", Param(run, "360buy.order.sop.outstorage"));
            Assert.Contains(run.Log, l => l.StartsWith("JDSOPOrder Completed(" + txnt + ")执行成功"));
        }

        /// <summary>
        /// Each row gives a waybill, the carrier stored as SLEND and the logistics id JD is
        /// expected to receive for it.
        /// </summary>
        [Theory]
        [InlineData("YD0001", "YDA", 1327)]
        // One of the carriers that GetExpressCodeJDSOP writes beside YDA, SFE, EMS and CHP.
        [InlineData("STO0004", "STO", 470)]
        // A carrier that the shipping step (OrderController.GetShipCodeJDSOP) sends to JD as 1499.
        [InlineData("ZTO0005", "ZTO", 1499)]
        public void RemarkSendsTheWaybillOfTheOrderAgain(string waybill, string carrier, int logisticsId)
        {
            string deal = NewID("9", 10);
            // Only SLEND carries the carrier here, unlike the Completed test which also sets
            // SLEST.
            string txnt = NewOrder(deal, "Y", waybill, "SLEND", carrier);
            Jd("360buy.order.sop.waybill.update", "{\"order_sop_waybill_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBSX", "Order", "Remark", txnt);

            Ok(run);
            // A re-sent waybill uses trade_no "R" plus the order id, unlike the first shipping in
            // Completed, which sends the bare id.
            Assert.Equal("{\"logistics_id\":" + logisticsId + ",\"order_id\":\"" + deal + "\",\"trade_no\":\"R" + deal + "\",\"waybill\":\"" + waybill + "\"}", Param(run, "360buy.order.sop.waybill.update"));
            Assert.Contains("JDSOP重新标记快递号成功|", run.Log);
        }

        [Fact]
        public void RemarkOrderLogsAndMailsTheWaybillJDRefuses()
        {
            string deal = NewID("9", 10);
            string txnt = NewOrder(deal, "Y", "EMS0003", "SLEND", "EMS");
            // JD's error answer; it is expected back word for word in the log.
            string refused = "{\"error_response\":{\"code\":\"10401\",\"zh_desc\":\"运单号不合法\"}}";
            Jd("360buy.order.sop.waybill.update", refused);

            JobRun run = Run("JDBSX", "Order", "RemarkOrder", txnt);

            Ok(run);
            // EMS goes to JD as logistics id 465, with the same "R" trade number as Remark.
            Assert.Equal("{\"logistics_id\":465,\"order_id\":\"" + deal + "\",\"trade_no\":\"R" + deal + "\",\"waybill\":\"EMS0003\"}", Param(run, "360buy.order.sop.waybill.update"));
            // A refusal does not fail the run: Ok(run) still holds, the log line ends in status F
            // and a mail reports the order.
            Assert.Contains("JDSOP重新标记快递号错误!" + refused + "|F", run.Log);
            Assert.Contains(run.Mails, m => m.StartsWith("JDSOP 运行Remark方法时出错\n") && m.Contains("商城订单编号= " + deal));
        }

        [Fact]
        public void JDStoreOrderPostsTheWarehouseOrderJDShipped()
        {
            string deal = NewID("9", 10), skun = NewStyle(1) + "0101";
            // Status P with warehouse JDWH and HBACK Y on the ERP order.
            string txnt = NewOrder(deal, "P", "", "JDWAR", "JDWH", "HBACK", "Y");
            // One ERP line of 2 units for 190.
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@t, @k, 2, 190)", "@t", txnt, "@k", skun);
            Jd("360buy.order.print.data.get", PrintData);
            // JD reports the order finished and shipped from warehouse JDWH, with waybill W88 and
            // logistics id 463.
            Jd("360buy.order.get", JdOrder(deal, skun, "FINISHED_L", ",\"store_order\":\"JDWH\",\"waybill\":\"W88\",\"logistics_id\":\"463\""));
            // POSORDERS answers with a _Pos of 0 in the ECommon contract namespace.
            Pos("POSORDERS", "<POSORDERSResult xmlns:a=\"http://schemas.datacontract.org/2004/07/ECommon\"><a:_Pos>0</a:_Pos></POSORDERSResult>");
            // The remaining POS operations just need an answer; only their requests are checked.
            foreach (string op in new[] { "InsertEsordiByKEY", "MarkRePrintInvNum", "MarkShippingInvNum", "CN_insert_esordl" })
                Pos(op);

            JobRun run = Run("JDBSX", "Order", "JDStoreOrder");

            Ok(run);
            // The POS message lists the SKU once per unit: a line of 2 gives "skun,skun" after the
            // order number.
            Assert.Contains("<msg>" + txnt + "|" + skun + "," + skun + "</msg>", (string)run.CallsTo("POSORDERS")[0]["body"]);
            // The carrier written back for JD's logistics id 463 is YTO.
            Assert.Contains("<value>YTO</value>", (string)run.CallsTo("InsertEsordiByKEY")[0]["body"]);
            // The waybill JD gave, W88, is marked on the order.
            Assert.Contains("<sSinv>W88</sSinv>", (string)run.CallsTo("MarkRePrintInvNum")[0]["body"]);
            Assert.Contains("订单出货完成:" + txnt + "|", run.Log);
        }

        [Fact]
        public void JDStoreReturnOrderRejectsTheOrderAndClosesTheRejection()
        {
            // EL code of the return to be rejected.
            string txnt = NewOrder(NewID("9", 10), "Y", ""), el = NewCode("EL");
            // The queued return links the EL code to the ERP order and starts open.
            Exec("insert into jd_storereturn (eltxnt, txnt) values (@e, @t)", "@e", el, "@t", txnt);
            // RejectOrder answers with result true and an empty errmsg.
            Answer("127.0.0.1", "/UnionMallSync/RefundSite/Service.svc", "RejectOrder", Soap("<RejectOrderResponse xmlns=\"http://tempuri.org/\"><RejectOrderResult xmlns:a=\"http://schemas.datacontract.org/2004/07/\"><a:errmsg/><a:result>true</a:result></RejectOrderResult></RejectOrderResponse>"));

            JobRun run = Run("JDBSX", "Order", "JDStoreReturnOrder");

            Ok(run);
            Assert.Contains("<orderid>" + txnt + "</orderid>", (string)run.CallsTo("RejectOrder")[0]["body"]);
            // After a successful reject the row's closed flag is Y.
            Assert.Equal("Y", Scalar("select closed from jd_storereturn where eltxnt = @e", "@e", el));
        }

        [Fact]
        public void RefundCancelsTheOrdersWhoseRefundJDApplies()
        {
            // A downloaded order in status V.
            string deal = NewID("9", 10), txnt = NewOrder(deal, "V", "");
            // JD lists one refund application for this order.
            Jd("jingdong.pop.afs.soa.refundapply.queryPageList", "{\"jingdong_pop_afs_soa_refundapply_queryPageList_responce\":{\"queryResult\":{\"totalCount\":1,\"result\":[{\"orderId\":\"" + deal + "\",\"id\":\"1\",\"status\":\"1\"}]}}}");

            JobRun run = Run("JDBSX", "Order", "Refund");

            Ok(run);
            // The order whose refund JD lists goes from V to I.
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @t", "@t", txnt));
            // The listing request checked asks for page 1 with 10 a page.
            Assert.Equal("{\"pageIndex\":\"1\",\"pageSize\":\"10\"}", Param(run, "jingdong.pop.afs.soa.refundapply.queryPageList", 1));
        }

        [Fact]
        public void JDOrderHoldHoldsTheOrdersJDLockedOrDeleted()
        {
            string deal = NewID("9", 10);
            // An open order in status V, which the job is expected to check with JD.
            string txnt = NewOrder(deal, "V", "");
            // Print data with no content; the job marks such an order held.
            Jd("360buy.order.print.data.get", "{\"order_printdata_response\":{\"order_printdata\":\"\"}}");

            JobRun run = Run("JDBSX", "Order", "JDOrderHold");

            Ok(run);
            // Both hold properties are set; their values are not checked.
            Assert.NotNull(Prop(txnt, "HLOCK"));
            Assert.NotNull(Prop(txnt, "HBACK"));
        }

        [Fact]
        public void JobsThatOnlyAskJDSendTheirRequest()
        {
            // Order 7001 is only fetched; no ERP row is made or checked.
            Jd("360buy.order.get", JdOrder("7001", "X", "WAIT_SELLER_STOCK_OUT"));
            JobRun run = Run("JDBSX", "Order", "GetOrderDetail", "7001");
            Ok(run);
            Assert.Contains("\"order_id\":\"7001\"", Param(run, "360buy.order.get"));
            Jd("360buy.delivery.logistics.get", "{}");
            // JDGENExpress and getreturnlist each make exactly one call of their JD method.
            Assert.Single(Run("JDBSX", "Order", "JDGENExpress").CallsTo("360buy.delivery.logistics.get"));
            Jd("360buy.after.search", "{}");
            Assert.Single(Run("JDBSX", "Order", "getreturnlist").CallsTo("360buy.after.search"));
        }

        [Fact]
        public void DownloadEndTimeKeepsTheEndTimeOfTheFinishedOrders()
        {
            string deal = NewID("9", 10);
            // A finished order in status Y, which the search lists.
            string txnt = NewOrder(deal, "Y", "");
            Jd("360buy.order.search", JdSearch(deal));

            JobRun run = Run("JDBSX", "Order", "DownloadEndTime");

            Ok(run);
            Assert.Matches("^2014-02-10 +10:00:00$", Prop(txnt, "JDEND"));
            // The search is asked for a start_date at the first day of a month at midnight.
            Assert.Contains("\"start_date\":\"2014-02-01 00:00:00\"", Param(run, "360buy.order.search"));
        }

        [Fact]
        public void DownloadParentOrderIDKeepsTheParentOfTheOrder()
        {
            string deal = NewID("9", 10), txnt = NewOrder(deal, "Y", "");
            // The order id queued in tmp_order is what the job looks up.
            Exec("insert into tmp_order (oivalu) values (@v)", "@v", deal);
            // The detail answer carries a parent order id through the more text.
            Jd("360buy.order.get", JdOrder(deal, "X", "FINISHED_L", ",\"parent_order_id\":\"4930000002\""));

            JobRun run = Run("JDBSX", "Order", "DownloadParentOrderID");

            Ok(run);
            // The parent order id is kept as PARID on the ERP order.
            Assert.Equal("4930000002", Prop(txnt, "PARID"));
        }

        [Fact]
        public void OareaInsertLooksUpTheOrdersWithoutAnAddress()
        {
            string deal = NewID("9", 10);
            // The order is made with no address.
            NewOrder(deal, "V", "");
            // The order-search service answers an unsuccessful lookup; the run still has to finish
            // Ok.
            Answer("127.0.0.1", "/UnionMallSync/JDOrderSearch/OrderSearchServiceImplService", "_",
                Soap("<ns2:searchOrderInfoByOrderIdResponse xmlns:ns2=\"http://service.jd.example/\"><return><apiResult><success>false</success></apiResult></return></ns2:searchOrderInfoByOrderIdResponse>"));

            JobRun run = Run("JDBSX", "Order", "oareaInsert");

            Ok(run);
            // The lookup sends the order id and vender id 34407.
            Assert.Contains(run.CallsTo("_"), c => ((string)c["body"]).Contains(">" + deal + "</orderId>") && ((string)c["body"]).Contains(">34407</venderId>"));
        }

        [Fact]
        public void DoPostOrdersPostsTheNewOrdersAsSalesWhoseHeaderIsTheSumOfTheirLines()
        {
            // A finished order with a SKU of stock 1.
            string skun = NewStyle(1) + "0101", txnt = NewOrder(NewID("9", 10), "Y", "");
            // One line of 2 units totalling 180.
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@t, @k, 2, 180)", "@t", txnt, "@k", skun);
            // tmp_jdorder7 names the new order in nwordn; that is how DoPostOrders finds it.
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, nwordn) values (@o, 'x', @t)", "@o", NewCode("GIOCN", 9), "@t", txnt);

            JobRun run = Run("JDBSX", "Order", "DoPostOrders");

            Ok(run);
            // posorder: the header is the line total of 2 (the unit price 90 times 2), as its detail row.
            Assert.Equal(180m, Sale(txnt, "888"));
            Assert.Equal(180m, DBClient.GetScalar("select sum(tdsubt) from crctrd where tdshop = 'CID08' and tdcrid = '888' and tdinvo = @i and tdtdat = @d", new[] {
                new SqlParameter("@i", int.Parse(Prop(txnt, "INVOC"))), new SqlParameter("@d", DateTime.Today.AddDays(-1)) }, Tools.tiger0));
        }

        [Fact]
        public void DownloaddiffneworderSavesTheChangedOrderAgain()
        {
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101", old = NewCode("GIOCN", 9);
            // The old order's row points at the JD order and a return order R2; nwordn is still
            // empty.
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, rtordr) values (@o, @d, 'R2')", "@o", old, "@d", deal);
            Jd("360buy.order.print.data.get", PrintData);
            Jd("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT"));

            // The job saves a new order for the deal and writes its number back into nwordn.
            JobRun run = Run("JDBSX", "Order", "downloaddiffneworderMain");

            Ok(run);
            string txnt = (string)Scalar("select nwordn from tmp_jdorder7 where oitxnt = @o", "@o", old);
            // The new order refers back to the old one through OLDOD.
            Assert.Equal(old, Prop(txnt, "OLDOD"));
            Assert.Equal("JDBSX", Prop(txnt, "SFROM"));
            Assert.Equal("Y", Scalar("select ohstat from esordh where ohtxnt = @t", "@t", txnt));
            // Posted at register 888 for 190, the seller price of the JD order.
            Assert.Equal(190m, Sale(txnt, "888"));
        }

        [Fact]
        public void GenJDDifforderMainSavesTheDifferenceOrders()
        {
            // returnOrder is a finished ERP order standing for the goods sent back.
            string deal = NewID("9", 10), skun = NewStyle(5) + "0101", old = NewCode("GIOCN", 9), returnOrder = NewOrder(NewID("9", 10), "Y", "");
            // One line of 1 unit for 85 on the return order.
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@t, @k, 1, 85)", "@t", returnOrder, "@k", skun);
            // The row links the old order, the JD deal and the return order, with a difference of
            // 5.
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, rtordr, oidiff) values (@o, @d, @r, 5)", "@o", old, "@d", deal, "@r", returnOrder);
            Jd("360buy.order.print.data.get", PrintData);
            Jd("360buy.order.get", JdOrder(deal, skun, "WAIT_SELLER_STOCK_OUT"));

            JobRun run = Run("JDBSX", "Order", "genJDDifforderMain");

            Ok(run);
            string txnt = (string)Scalar("select nwordn from tmp_jdorder7 where oitxnt = @o", "@o", old);
            // The new order refers to the return order through RETUN.
            Assert.Equal(returnOrder, Prop(txnt, "RETUN"));
            // The return is posted as a negative sale of 85 at register 999, apart from the 888
            // sales of new orders.
            Assert.Equal(-85m, Sale(returnOrder, "999"));
        }

        // JD's seller price is not what the lines come to: no new order is saved, so neither job posts a sale.
        [Theory]
        [InlineData("downloaddiffneworder")]
        [InlineData("genJDDifforderMain")]
        public void TheDifferenceJobsPostNoSaleWhenTheOrderIsNotSaved(string method)
        {
            string deal = NewID("9", 10), old = NewCode("GIOCN", 9), returnOrder = NewOrder(NewID("9", 10), "Y", "");
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, rtordr, oidiff) values (@o, @d, @r, 5)", "@o", old, "@d", deal, "@r", returnOrder);
            Jd("360buy.order.print.data.get", PrintData);
            // The seller price is changed to 180 while the lines still come to 190, so the amount
            // check fails.
            Jd("360buy.order.get", JdOrder(deal, NewStyle(5) + "0101", "WAIT_SELLER_STOCK_OUT").Replace("\"order_seller_price\":\"190.00\"", "\"order_seller_price\":\"180.00\""));
            // Count of esoinv rows with an empty ivtxnt before the run, compared with the count
            // after it.
            object sales = Scalar("select count(*) from esoinv where ivtxnt = ''");

            // downloaddiffneworder takes the deal as its argument; genJDDifforderMain takes an
            // empty one and works from tmp_jdorder7.
            JobRun run = Run("JDBSX", "Order", method, method == "genJDDifforderMain" ? "" : deal);
            // The queued row is deleted before the asserts, so it is gone even when one of them
            // fails.
            Exec("delete from tmp_jdorder7 where oitxnt = @o", "@o", old);

            // The mismatch is logged with the JD order id.
            Assert.Contains(run.Log, l => l.StartsWith("JDSOP下载订单 订单金额出错 订单号:" + deal));
            // No sale was posted for the return order, so it never got an INVOC.
            Assert.Null(Prop(returnOrder, "INVOC"));
            Assert.Equal(sales, Scalar("select count(*) from esoinv where ivtxnt = ''"));
        }

        // JD's answer to jingdong.sku.read.searchSkuList: the SKU ids of a ware given, the last one on sale (status 1), the others off sale (2).
        private static string SkuList(string ware, string outer, params string[] skus)
        {
            // For skus {"9001", "9002"} this gives 9001 with status 2 and 9002 with status 1.
            return "{\"jingdong_sku_read_searchSkuList_responce\":{\"code\":\"0\",\"page\":{\"totalItem\":" + skus.Length + ",\"data\":["
                + string.Join(",", skus.Select((k, i) => "{\"skuId\":" + k + ",\"wareId\":" + ware + ",\"outerId\":\"" + outer + "\",\"status\":" + (i == skus.Length - 1 ? 1 : 2) + "}")) + "]}}}";
        }

        [Fact]
        public void AutoDownloadSkuKeepsTheSkusOfTheWaresOnSale()
        {
            string skun = NewStyle(1) + "0101";
            // A valid ware 5301 in category 1349 whose itemNum is the style, the first 11
            // characters of the SKU.
            Jd("jingdong.ware.read.searchWare4Valid", "{\"jingdong_ware_read_searchWare4Valid_responce\":{\"code\":\"0\",\"page\":{\"totalItem\":1,\"data\":[{\"wareId\":5301,\"wareStatus\":8,\"categoryId\":1349,\"itemNum\":\"" + skun.Substring(0, 11) + "\",\"title\":\"衬衫\"}]}}}");
            // One SKU 6301 on sale under ware 5301.
            Jd("jingdong.sku.read.searchSkuList", SkuList("5301", skun, "6301"));

            JobRun run = Run("JDBSX", "Product", "AutoDownloadSku");

            Ok(run);
            // Wares are searched with status value 8.
            Assert.Contains("\"wareStatusValue\":8", Param(run, "jingdong.ware.read.searchWare4Valid"));
            // SKUs are then listed per ware id.
            Assert.Contains("\"wareId\":\"5301\"", Param(run, "jingdong.sku.read.searchSkuList"));
            // The mall SKU and ware ids are kept, with ukunum 0 for the SKU on sale.
            Assert.Equal(new object[] { "6301", "5301", "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = 'JDBSX' and ukgsku = @k", "@k", skun).Rows[0].ItemArray);
        }

        [Fact]
        public void SaveJDIDByStyleKeepsTheMallSkuIdOnSale()
        {
            string skun = NewStyle(3) + "0101";
            // Kept with an empty mall id, so the job must look it up.
            Kept(skun, "");
            // Two SKUs for the same outer id: 9001 off sale, 9002 on sale.
            Jd("jingdong.sku.read.searchSkuList", SkuList("8001", skun, "9001", "9002"));

            JobRun run = Run("JDBSX", "Product", "saveJDIDByStyle", skun.Substring(0, 11));

            Ok(run);
            // The SKU is searched by its ERP code as outId.
            Assert.Equal("{\"outId\":\"" + skun + "\"}", Param(run, "jingdong.sku.read.searchSkuList"));
            // The SKU on sale is kept as the one on sale (0), the other as off sale (1).
            Assert.Equal(new object[] { "9002", "8001", "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = 'JDBSX' and ukgsku = @k", "@k", skun).Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadSkuKeepsTheMallSkuIdsOfTheQueuedStyles()
        {
            string skun = NewStyle(3) + "0101";
            // An unlinked SKU whose style is queued in um_styleupload for JDBSX.
            Kept(skun, "");
            Sql("insert into um_styleupload (site, style) values ('JDBSX', @p0)", skun.Substring(0, 11));
            Jd("jingdong.sku.read.searchSkuList", SkuList("8002", skun, "9003"));

            JobRun run = Run("JDBSX", "Product", "DownloadSku");

            Ok(run);
            // Exactly one row for the SKU now carries mall id 9003.
            Assert.Equal(1L, Scalar("select count(*) from unskun where uksite = 'JDBSX' and ukgsku = @k and ukusku = '9003'", "@k", skun));
        }

        [Fact]
        public void UpdateOnhandSendsTheStyleStockLessTheBuffer()
        {
            // A style whose one SKU has stock 7.
            string style = NewStyle(7);
            Kept(style + "0101", "7001");
            Jd("jingdong.stock.write.updateSkuStock", "{\"jingdong_stock_write_updateSkuStock_responce\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBSX", "Product", "UpdateOnhand", style);

            Ok(run);
            // Stock 7 is sent as 5, two below what the ERP holds; the stock id is 0.
            Assert.Equal("{\"skuId\":\"7001\",\"stockNum\":\"5\",\"storeId\":\"0\"}", Param(run, "jingdong.stock.write.updateSkuStock"));
            // The quantity sent, 5, is kept for JDBSX in um_iteminvy.
            Assert.Equal(5, Scalar("select qty from um_iteminvy where site = 'JDBSX' and skun = @k", "@k", style + "0101"));
            // The change is logged as done for channel 70.
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 70 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateOnhandOfASkuTheMallDoesNotKnowOnlyLogsIt()
        {
            string skun = NewStyle(4) + "0101";
            // Unlinked SKU with stock 4; JD's search finds nothing for it.
            Kept(skun, "");
            Jd("jingdong.sku.read.searchSkuList", "{\"jingdong_sku_read_searchSkuList_responce\":{\"code\":\"0\",\"page\":{\"totalItem\":0}}}");

            JobRun run = Run("JDBSX", "Product", "UpdateOnhand", skun);

            Ok(run);
            // The job logs the unknown SKU and sends no stock at all.
            Assert.Contains(run.Log, l => l.StartsWith("京东上没有找到该sku") && l.Contains(skun));
            Assert.Empty(run.CallsTo("jingdong.stock.write.updateSkuStock"));
        }

        [Fact]
        public void UpdateOnhandAddKeepsTheMallIdsAndTheMallStock()
        {
            // The SKU has no unskun row before the run.
            string skun = NewStyle(9) + "0101";
            // JD knows the SKU as 6001 under ware 5001.
            Jd("jingdong.sku.read.searchSkuList", SkuList("5001", skun, "6001"));
            // JD holds 12 units of SKU 6001.
            Jd("jingdong.stock.read.findSkuStock", "{\"jingdong_stock_read_findSkuStock_responce\":{\"skuStocks\":[{\"skuId\":6001,\"stockNum\":12}]}}");

            JobRun run = Run("JDBSX", "Product", "UpdateOnhandAdd", skun);

            Ok(run);
            // The job first keeps the mall ids it found.
            Assert.Equal(new object[] { "6001", "5001" }, Rows("select ukusku, ukusty from unskun where uksite = 'JDBSX' and ukgsku = @k", "@k", skun).Rows[0].ItemArray);
            Assert.Contains("\"skuId\":\"6001\"", Param(run, "jingdong.stock.read.findSkuStock"));
            // JD's own stock, 12, is kept under site JD rather than JDBSX.
            Assert.Equal(12, Scalar("select qty from um_iteminvy where site = 'JD' and skun = @k", "@k", skun));
        }

        // The maker's mall HTML service answering Get360BuyAllHtml.
        private static void Html(string html)
        {
            // The HTML is passed already escaped, so it stays text inside the SOAP body.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml", Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>" + html + "</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));
        }

        [Fact]
        public void UpdateDescSendsTheMallHtmlToEachWare()
        {
            string style = NewStyle(1);
            // One SKU linked to mall SKU 4001 under ware 3001.
            Kept(style + "0101", "4001", "3001");
            // Escaped <p class="a">#1</p>.
            Html("&lt;p class=\"a\"&gt;#1&lt;/p&gt;");
            Jd("360buy.ware.update", "{\"ware_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDBSX", "Product", "UpdateDesc", style);

            Ok(run);
            // The HTML service is asked by style.
            Assert.Contains("<styleID>" + style + "</styleID>", (string)run.CallsTo("Get360BuyAllHtml")[0]["body"]);
            // The HTML goes to ware 3001 with its double quotes turned into single ones and the #
            // dropped: <p class="a">#1</p> becomes <p class='a'>1</p>.
            Assert.Equal("{\"ware_id\": 3001,\"notes\":\"<p class='a'>1</p>\"}", Param(run, "360buy.ware.update"));
        }

        // A file the job wrote under the day's folder of JINDONGItem.
        private static string[] ItemFile(string name)
        {
            // The folder is named by today's date as yyyyMMdd.
            return File.ReadAllLines("/var/lib/unionmallsync/JINDONGItem/" + DateTime.Today.ToString("yyyyMMdd") + "\\" + name);
        }

        [Fact]
        public void SaveItemWritesTheStyleSheetForTheMall()
        {
            // Two SKUs: S1 with stock 2 and S2 with stock 0.
            string style = NewStyle(2, 0);
            // The Chinese style name that the sheet's title uses.
            Sql("insert into um_stylelang (style, lang, stylename) values (@p0, 'CN', '衬衫')", style);
            Html("desc");

            JobRun run = Run("JDBSX", "Product", "SaveItem", style);

            Ok(run);
            // The first line after the header.
            string line = ItemFile(style + ".CSV")[1];
            // The line starts with the SKU's colour code, a title built from the name, part of the
            // style and the colour, the colour, then the prices 199 and 159.00.
            Assert.Equal(style + "01|\tExamplebrand/衬衫" + style.Substring(0, 8) + "黑色\t01|\t黑色\t199\t159.00\t", line.Substring(0, line.IndexOf("\\\\")));
            // The sizes end the line as size-stock pairs, S1-2;S2-0;, followed by the HTML from
            // the service.
            Assert.EndsWith("\tS1-2;S2-0;\tdesc\t", line);
        }

        [Fact]
        public void UploadProductWritesTheStyleWorkbookForTheMall()
        {
            string style = NewStyle(6);
            Html("desc");

            JobRun run = Run("JDBSX", "Product", "UploadProduct", style);

            Ok(run);
            // The workbook line holds size S1, stock 6 and the SKU code.
            Assert.Contains(",S1,6,," + style + "0101", ItemFile(style + ".xls")[1]);
        }

        [Fact]
        public void OnSaleDownLoadSavesWhatIsOnSaleAtThePromotionPrice()
        {
            // A style with one SKU of stock 4.
            string style = NewStyle(4);
            // One promotion, 78.
            Jd("jingdong.seller.promotion.list", "{\"jingdong_seller_promotion_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promotion_v_o_s\":[{\"promo_id\":\"78\"}]}}");
            // SKU 6401 at promotion price 129 instead of the JD price of 159.
            Jd("jingdong.seller.promotion.sku.list", "{\"jingdong_seller_promotion_sku_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promo_sku_v_o_s\":[{\"sku_id\":\"6401\",\"promo_price\":\"129.00\"}]}}");
            Jd("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":1,\"ware_infos\":[{\"ware_id\":\"5401\",\"item_num\":\"" + style + "\"}]}}");
            // The ware has the style's SKU and a second SKU whose outer_id X1 is not an ERP SKU.
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"<p>x</p>\",\"skus\":[{\"sku_id\":\"6401\",\"outer_id\":\"" + style + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"},"
                + "{\"sku_id\":\"6402\",\"outer_id\":\"X1\",\"jd_price\":\"1.00\",\"stock_num\":\"1\"}]}}}");

            JobRun run = Run("JDBSX", "OnSale", "DownLoad");

            Ok(run);
            // Promotion SKUs are listed by promotion id.
            Assert.Contains("\"promo_id\":\"78\"", Param(run, "jingdong.seller.promotion.sku.list"));
            // The stock JD reports, 4, is saved for channel 70 with status Y.
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '70' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            // The saved price is the promotion price 129.00, not the 159.00 of the ware.
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'JDBSX' and styleid = @k", "@k", style + "0101"));
            // The mall SKU and ware ids are kept as well.
            Assert.Equal(new object[] { "6401", "5401" }, Rows("select ukusku, ukusty from unskun where uksite = 'JDBSX' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            // A SKU JD keeps without the ERP SKU (outer_id) is mailed, not saved.
            Assert.Contains(run.Mails, m => m.StartsWith("京东 SOP 以下商品需要填写外部SKU") && m.Contains("京东SKU:6402"));
        }

        [Fact]
        public void OnSaleDownLoadGoesOnPastAPosterStyleWithoutPhotoFolderAndAnEmptyDescription()
        {
            // Two styles: one whose description is a poster, one with an empty description.
            string poster = NewStyle(3), plain = NewStyle(4);
            Jd("jingdong.seller.promotion.list", "{\"jingdong_seller_promotion_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promotion_v_o_s\":[{\"promo_id\":\"78\"}]}}");
            Jd("jingdong.seller.promotion.sku.list", "{\"jingdong_seller_promotion_sku_list_responce\":{\"code\":\"0\",\"total_count\":\"1\",\"promo_sku_v_o_s\":[{\"sku_id\":\"6401\",\"promo_price\":\"129.00\"}]}}");
            // The listing gives both wares, in the order of the two ware.get bodies below.
            Jd("360buy.ware.listing.get", "{\"ware_listing_get_response\":{\"code\":\"0\",\"total\":2,\"ware_infos\":[{\"ware_id\":\"5411\",\"item_num\":\"" + poster + "\"},{\"ware_id\":\"5412\",\"item_num\":\"" + plain + "\"}]}}");
            // The description is cut out of the answer before it is read as JSON, so its quotes stay as the shop wrote them.
            Jd("360buy.ware.get", "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"PosterActive<divclass=\"Poster_0\"><imgalt=\"\"src=\"http://img.example/p0.jpg\"/></div>\",\"skus\":[{\"sku_id\":\"6411\",\"outer_id\":\"" + poster + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"3\"}]}}}",
                "{\"ware_get_response\":{\"code\":\"0\",\"ware\":{\"desc\":\"\",\"skus\":[{\"sku_id\":\"6412\",\"outer_id\":\"" + plain + "0101\",\"jd_price\":\"159.00\",\"stock_num\":\"4\"}]}}}");
            // Styles that earlier runs tagged as on sale are asked for SKU by SKU; a failed query keeps them as they are.
            Jd("360buy.ware.sku.get", "{\"ware_sku_get_response\":{\"code\":\"1\"}}");

            JobRun run = Run("JDBSX", "OnSale", "DownLoad");

            Ok(run);
            // Both styles are saved with the stocks JD reports, 3 and 4, so neither description
            // stopped the run.
            Assert.Equal(new object[] { 3, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '70' and skuid = @k", "@k", poster + "0101").Rows[0].ItemArray);
            Assert.Equal(new object[] { 4, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '70' and skuid = @k", "@k", plain + "0101").Rows[0].ItemArray);
            // The styles stay tagged as on sale; later runs of the shop would ask JD for them.
            Exec("delete from um_tagsale where skuid like @p or skuid like @q", "@p", poster + "%", "@q", plain + "%");
        }

        [Fact]
        public void StatementGetListImportsTheReturnFilesOfTheFolder()
        {
            // Return files are read from this folder; the file name carries the order number.
            string dir = "/var/lib/unionmallsync/JINGDONGStatement/", order = NewID("9", 10), name = "退货" + order + ".csv";
            // An imported file is renamed with a done prefix, last month's yyyyMM and its old
            // name.
            string period = DateTime.Now.AddMonths(-1).ToString("yyyyMM"), done = "(已完成)" + period + name;
            // Each row settles 12.50 for one SKU of the order.
            string row = "1,," + order + ",-12.50,1,2,,12.50,,,,,J0101,衬衫 12.50,x";
            Directory.CreateDirectory(dir);
            // A header naming the columns the import reads, then the same row twice.
            File.WriteAllLines(dir + name, new[] { "a,b,订单号,京东价,e,f,g,结算金额,i,j,k,l,商品编号,描述,o,单价", row, row });
            // A file imported already is left alone.
            File.WriteAllLines(dir + "(已完成)" + name, new[] { "订单号", "X" + order });

            // The renamed file and the already-done file are removed straight after the run,
            // before any assert can fail.
            JobRun run = Run("JDBSX", "Statement", "GetList");
            File.Delete(dir + done);
            File.Delete(dir + "(已完成)" + name);

            Ok(run);
            // Both rows end up as one JINGDONGReturn line for last month's batch: quantity 2 and
            // amount 25, twice 12.50.
            Assert.Equal(new object[] { "JINGDONGReturn", 2, 25m }, Rows("select stype, qty, amount from um_invodetail where site = '360BUY' and batchid = @p and orderid like @o", "@p", period, "@o", "%" + order).Rows.Cast<System.Data.DataRow>().Single().ItemArray);
        }

        [Fact]
        public void StatementGetListCountsTheQuantityThatTheDescriptionGivesAsAMultipleOfThePrice()
        {
            string dir = "/var/lib/unionmallsync/JINGDONGStatement/", order = NewID("9", 10), name = "退货" + order + ".csv";
            string period = DateTime.Now.AddMonths(-1).ToString("yyyyMM");
            Directory.CreateDirectory(dir);
            // One row whose settled amount and description give 25.00 against a price of 12.50.
            File.WriteAllLines(dir + name, new[] { "a,b,订单号,京东价,e,f,g,结算金额,i,j,k,l,商品编号,描述,o,单价", "1,," + order + ",-12.50,1,2,,25.00,,,,,J0101,衬衫 25.00,x" });

            JobRun run = Run("JDBSX", "Statement", "GetList");
            File.Delete(dir + "(已完成)" + period + name);

            Ok(run);
            // The quantity comes out as 2, 25.00 over 12.50, from a single row.
            Assert.Equal(new object[] { 2, 25m }, Rows("select qty, amount from um_invodetail where site = '360BUY' and batchid = @p and orderid like @o", "@p", period, "@o", "%" + order).Rows.Cast<System.Data.DataRow>().Single().ItemArray);
        }
    }
}
