/*
 * Runs the Dangdang and Yihaodian jobs end to end through Run and checks the JobRun each returns:
 * its status, log lines, mails and recorded calls, plus the database rows the job left. Each test
 * first seeds the shared database with Exec and registers mall replies with Answer (host, path,
 * API method or "_", then the bodies in call order). The private builders write the mall XML that
 * the jobs parse: order lists and details, SOAP replies and product listings. The readers Prop,
 * Kept, Tags and Sent turn rows or call bodies back into short strings for the asserts.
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
    /// The jobs of Dangdang and Yihaodian, run from the start against the stand-ins.
    /// Dangdang's open platform names its API in the query (method), its older pages (api.dangdang.com/v2) name none.
    /// </summary>
    public class DangdangYihaodianJobTests
    {
        /// <summary>
        /// Every open-platform call goes to the same host and path, so the Dangdang method name is
        /// the key that tells the replies of different calls apart.
        /// </summary>
        private static void Dd(string method, params string[] bodies)
        {
            // The bodies are given to successive calls of this method in turn; a test that lists
            // three bodies expects up to three such calls.
            Answer("api.open.dangdang.com", "/openapi/rest", method, bodies);
        }

        /// <summary>
        /// Passing the joined log as the assert message means a failing run shows what the job
        /// logged, not only that its status was not "Y".
        /// </summary>
        private static void Done(JobRun run)
        {
            // "Y" is the status of a run that finished; YihaodianOrderStepsItDoesNotSupportFail
            // expects "F" for a failed row instead.
            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
        }

        // A page of Dangdang's order list (one page) holding the orders.
        private static string DdList(params string[] orders)
        {
            // pageTotal is fixed at 1, so a job that pages stops after this page; with no ids,
            // OrdersList is empty, which is how the tests end a listing.
            return "<r><totalInfo><pageTotal>1</pageTotal></totalInfo><OrdersList>" + string.Concat(orders.Select(o => "<OrderInfo><orderID>" + o + "</orderID></OrderInfo>")) + "</OrdersList></r>";
        }

        // Dangdang's order detail: state, the operations (text|time;...), pay mode and one line of the SKU.
        private static string DdOrder(string id, string state, string operations, string payMode, string sku)
        {
            // Each operations entry must hold a '|': "顾客下单|2026-12-01 10:00:00" becomes
            // operateDetails 顾客下单 and that operateTime, while an entry without one throws at index
            // [1]. The fixed amounts are goodsMoney 180, postage 10 and one line of two at 90, and
            // the item's itemID is "77" + id, which the Completed test looks for in the shipment
            // it sends.
            return "<r><orderID>" + id + "</orderID><orderState>" + state + "</orderState><OrderOperateList>"
                + string.Concat(operations.Split(';').Select(o => "<OperateInfo><operateDetails>" + o.Split('|')[0] + "</operateDetails><operateTime>" + o.Split('|')[1] + "</operateTime></OperateInfo>"))
                + "</OrderOperateList><paymentDate> </paymentDate><message>快点</message><remark></remark><buyerInfo><goodsMoney>180</goodsMoney><giftCardMoney>0</giftCardMoney><accountBalance>0</accountBalance>"
                + "<giftCertMoney>0</giftCertMoney><activityDeductAmount>0</activityDeductAmount><deductAmount>0</deductAmount><promoDeductAmount>0</promoDeductAmount><postage>10</postage><buyerPayMode>" + payMode + "</buyerPayMode></buyerInfo>"
                + "<sendGoodsInfo><consigneeName>张三</consigneeName><consigneeAddr>中国，上海，上海市，浦东新区某路1号，200000</consigneeAddr><sendGoodsMode>快递</sendGoodsMode><sendCompany></sendCompany>"
                + "<consigneeTel></consigneeTel><consigneeMobileTel>13800000000</consigneeMobileTel></sendGoodsInfo><ItemsList><ItemInfo><itemName>T恤</itemName><outerItemID>" + sku + "</outerItemID><itemID>77" + id + "</itemID>"
                + "<marketPrice>120</marketPrice><unitPrice>90</unitPrice><orderCount>2</orderCount></ItemInfo></ItemsList><receiptInfo><receiptName></receiptName><receiptDetails></receiptDetails></receiptInfo></r>";
        }

        // An ERP order with its status, express number and properties (name, value, ...).
        private static string ErpOrder(string status, string expressNo, params string[] props)
        {
            // The id returned is the ERP order number that the job's parameter or the later
            // queries use.
            string id = NewCode("GIOCN", 11);
            // ohstat is the order status the tests vary ("Y" shipped with an express number, "V"
            // or "B" still waiting) and ohtinv carries the express number sent on shipment.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // props is read as name/value pairs, so its length must be even; an odd count throws
            // on props[i + 1] after the earlier rows are already inserted.
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        private static string Prop(string id, string prop)
        {
            // Tests expect null here when the order has no such property, as in the HBACK check
            // after a cancel.
            return (string)Scalar("select oivalu from esordi where oitxnt = @id and oiprop = @p", "@id", id, "@p", prop);
        }

        // A Yihaodian service's answer to op (a service reference at the stand-in): its return.
        private static string Yr(string ns, string op, string ret)
        {
            // ns selects the service namespace, so Yr("order", "getOrders", ...) yields a
            // getOrdersResponse in the order service's namespace, wrapped by Soap in the envelope.
            return Soap("<ns:" + op + "Response xmlns:ns=\"http://service." + ns + ".openapi.yihaodian.com/\"><return>" + ret + "</return></ns:" + op + "Response>");
        }

        // The answers of Yihaodian's order service, one a call in turn (its calls name no SOAPAction).
        private static void YhdOrders(params string[] answers)
        {
            // The method key "_" matches any call to this path; getOrders and updateShipments
            // answers therefore share one queue and must be listed in the order the job calls
            // them.
            Answer("127.0.0.1", "/UnionMallSync/YHDOrder/OrderOperatorServiceAopImplService", "_", answers);
        }

        private static void YhdProducts(params string[] answers)
        {
            // Product calls (getProductMerchant, updateProductStock, shelvesDownProduct) share
            // this one queue in the same way.
            Answer("127.0.0.1", "/UnionMallSync/YHDProductMerchant/ProductOperatorServiceAopImplService", "_", answers);
        }

        // getOrders' answer: the orders (their <order> and <orderItems> xml).
        private static string YOrders(params string[] infos)
        {
            // orderCount is derived from the number of infos, so YOrders(a, b) reports 2 with one
            // orderInfos element per order.
            return Yr("order", "getOrders", "<errorCount>0</errorCount><orderCount>" + infos.Length + "</orderCount>" + string.Concat(infos.Select(i => "<orderInfos>" + i + "</orderInfos>")));
        }

        private static string YShipped(int updated, string error = "")
        {
            // With no error the reply reports 0 errors and the given updateCount; with one it
            // carries a single errInfos (code E1, the description, pkInfo 1) and updateCount 0,
            // which the Completed test sees logged as "...,订单状态错误 1".
            return Yr("order", "updateShipments", error == "" ? "<errorCount>0</errorCount><updateCount>" + updated + "</updateCount>"
                : "<errInfos><errorCode>E1</errorCode><errorDes>" + error + "</errorDes><pkInfo>1</pkInfo></errInfos><errorCount>1</errorCount><updateCount>0</updateCount>");
        }

        // A listing of getProductMerchant's answer (its productId: id + 1).
        private static string YMerchant(long id, string outerId, string name, string code, int canSale = 1)
        {
            // canSale defaults to 1, which DownloadSku keeps as ukunum "1"; productId is id + 1,
            // so YMerchant(11, ...) reports productId 12, as updateSkuInvy's stock call then
            // sends.
            return "<productMerchantList><canSale>" + canSale + "</canSale><id>" + id + "</id><outerId>" + outerId + "</outerId><productCname>" + name + "</productCname><productCode>" + code
                + "</productCode><productId>" + (id + 1) + "</productId><productMerchantStockNum>0</productMerchantStockNum></productMerchantList>";
        }

        // The values of the elements in the body of a call.
        private static string[] Sent(Newtonsoft.Json.Linq.JObject call, params string[] names)
        {
            // The pattern takes the first element of that name whose text has no '<'; a missing
            // element, or one with child elements, gives "" rather than throwing, so a wrong field
            // shows up as a mismatch in the compared array.
            return names.Select(n => System.Text.RegularExpressions.Regex.Match((string)call["body"], "<" + n + ">([^<]*)</" + n + ">").Groups[1].Value).ToArray();
        }

        private static string Kept(string site, string sku)
        {
            // unskun links the shop's SKU (ukgsku) to the mall's code (ukusku) and a flag
            // (ukunum).
            DataTable dt = Rows("select ukusku, ukunum from unskun where uksite = @site and ukgsku = @sku", "@site", site, "@sku", sku);
            // A kept SKU reads as "code/flag", e.g. "S<sku>/0"; null means no row, which the
            // asserts would then show as a mismatch.
            return dt.Rows.Count == 0 ? null : dt.Rows[0]["ukusku"] + "/" + dt.Rows[0]["ukunum"];
        }

        private static void Skun(string sku, int onhand)
        {
            // The SKU must be at least 15 characters: characters 0 to 10 are the style, 11 and 12
            // the colour, 13 and 14 the size, so style + "0101" gives colour 01 and size 01. Every
            // SKU starts at price 99.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand, price) values (@k, @s, @c, @z, @o, 99)",
                "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2), "@o", onhand);
        }

        private static string Tags(string channel, string sku)
        {
            // Tags are sorted and comma-joined, so a SKU with no tag reads as "" and the untag
            // asserts compare against that.
            return string.Join(",", Rows("select tag from um_tagsale where channel = @c and skuid = @s order by tag", "@c", channel, "@s", sku).Rows.Cast<DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void DangdangDownloadSavesThePaidOrderAndSkipsTheUnpaidOne()
        {
            // paid and unpaid are both listed, but only paid has a payment operation in its
            // detail.
            string paid = NewCode("9", 9), unpaid = NewCode("8", 9), sku = NewCode("D", 14);
            // The list is answered three times in turn, twice with both orders and then empty.
            Dd("dangdang.orders.list.get", DdList(paid, unpaid), DdList(paid, unpaid), DdList());
            // Both orders are state 101; paid pays on delivery (货到付款) and unpaid only has its
            // placement entry, so the job has no payment time for it.
            Dd("dangdang.order.details.get", DdOrder(paid, "101", "顾客下单|2026-12-01 10:00:00;顾客已付款|2026-12-01 10:05:00", "货到付款", sku),
                DdOrder(unpaid, "101", "顾客下单|2026-12-01 10:00:00", "网银", sku));

            JobRun run = Run("Dangdang", "Order", "Download");

            Done(run);
            // GetGenedOrderID maps the mall and mall order id to the ERP order id, and gives ""
            // when none was made.
            string id = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("DANGDANG", paid);
            Assert.NotEqual("", id);
            // The single detail line keeps the mall's SKU, the quantity 2 and the unit price 90
            // from DdOrder.
            Assert.Equal(new object[] { sku, 2, 90m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // On this cash-on-delivery order the CODPM property holds 180, the goodsMoney of the
            // detail.
            Assert.Equal("180", Prop(id, "CODPM"));
            Assert.Equal("", Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("DANGDANG", unpaid));
            // The skipped order is logged with its id, so a missing order can be traced in the
            // run's log.
            Assert.Contains(run.Log, l => l.StartsWith("DangDang付款时间为空:" + unpaid));
            // The list query carries os=-100 in at least one of its calls.
            Assert.Contains(run.CallsTo("dangdang.orders.list.get"), c => ((string)c["query"]).Contains("os=-100"));
        }

        [Fact]
        public void DangdangDownloadAddsADiscountSmallerThanTheFreightAsALine()
        {
            // Only one order is listed, so the single detail reply is used for it.
            string dd = NewCode("9", 9), sku = NewCode("D", 14);
            Dd("dangdang.orders.list.get", DdList(dd), DdList(dd), DdList());
            // Two at 90 paid 175: a discount of 5, less than the freight of 10.
            Dd("dangdang.order.details.get", DdOrder(dd, "101", "顾客已付款|2026-12-01 10:05:00", "网银", sku).Replace("<goodsMoney>180</goodsMoney>", "<goodsMoney>175</goodsMoney>"));

            JobRun run = Run("Dangdang", "Order", "Download");

            Done(run);
            string id = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("DANGDANG", dd);
            // Sorted output puts the discount line first: 2 × 90 = 180 less the 175 paid gives
            // -5.00 on SKU 010069000010199, next to the goods line at 90.00.
            Assert.Equal(new[] { "010069000010199 1 -5.00", sku + " 2 90.00" }, Rows("select odskun || ' ' || odquty || ' ' || odfpri from esordd where odtxnt = @id order by 1", "@id", id).Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
        }

        [Fact]
        public void DangdangCompletedSendsTheExpressOfTheShippedOrder()
        {
            string dd = NewCode("9", 9), sku = NewCode("D", 14);
            // The order is shipped ("Y") with an express number; CFROM and CREFE name the mall and
            // its order id, and SLEND the carrier code that the shipment's logistics fields are
            // chosen from.
            string id = ErpOrder("Y", "SF1234567890", "CFROM", "DANGDANG", "CREFE", dd, "SLEND", "SFE");
            // The detail reply supplies the item id ("77" + dd) and the count 2 that the shipment
            // echoes back.
            Dd("dangdang.order.details.get", DdOrder(dd, "101", "顾客已付款|2026-12-01 10:05:00", "网银", sku));
            Dd("dangdang.order.goods.send", "<r><Result><operation>操作成功</operation></Result></r>");

            // Completed takes the ERP order id as its parameter and looks up the mall order from
            // its properties.
            JobRun run = Run("Dangdang", "Order", "Completed", id);

            Done(run);
            Assert.Contains(run.Log, l => l.StartsWith("发货成功"));
            // Single() also pins that the job fetches the detail exactly once, keyed by o= and the
            // mall order id.
            Assert.Contains("o=" + dd, (string)run.CallsTo("dangdang.order.details.get").Single()["query"]);
            string sent = (string)run.CallsTo("dangdang.order.goods.send").Single()["body"];
            Assert.Contains("<orderID>" + dd + "</orderID>", sent);
            // For SFE the shipment carries logisticsTel 4008111111 next to the order's express
            // number.
            Assert.Contains("<logisticsTel>4008111111</logisticsTel><logisticsOrderID>SF1234567890</logisticsOrderID>", sent);
            Assert.Contains("<itemID>77" + dd + "</itemID><sendGoodsCount>2</sendGoodsCount>", sent);
        }

        [Fact]
        public void DangdangReCompletedShipsAgainOnlyTheShippedOrdersStillWaiting()
        {
            string shipped = NewCode("9", 9), waiting = NewCode("8", 9), sku = NewCode("D", 14);
            // This ERP order is shipped and carries a carrier; the second is still waiting ("V")
            // with no express number.
            ErpOrder("Y", "SF1234567890", "CFROM", "DANGDANG", "CREFE", shipped, "SLEND", "SFE");
            ErpOrder("V", "", "CFROM", "DANGDANG", "CREFE", waiting);
            // Both orders come back from a listing of state 101, but only shipped has a detail
            // reply and only it may be sent.
            Dd("dangdang.orders.list.get", DdList(shipped, waiting));
            Dd("dangdang.order.details.get", DdOrder(shipped, "101", "顾客已付款|2026-12-01 10:05:00", "网银", sku));
            Dd("dangdang.order.goods.send", "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Order", "ReCompleted", "all");

            Done(run);
            // The first list call filters on state 101.
            Assert.Contains("os=101", (string)run.CallsTo("dangdang.orders.list.get").First()["query"]);
            // Single() pins that exactly one shipment was sent, for the shipped order only.
            Assert.Contains("<orderID>" + shipped + "</orderID>", (string)run.CallsTo("dangdang.order.goods.send").Single()["body"]);
        }

        [Fact]
        public void DangdangCancelOrderMailsTheShippedOneAndCancelsTheWaitingOne()
        {
            string shipped = NewCode("9", 9), waiting = NewCode("8", 9);
            // sid is already shipped with an express number; wid is waiting ("B").
            string sid = ErpOrder("Y", "SF1234567890", "CFROM", "DANGDANG", "CREFE", shipped);
            string wid = ErpOrder("B", "", "CFROM", "DANGDANG", "CREFE", waiting);
            // The listing names both orders as cancelled at the mall; what the job does with each
            // depends on its ERP status.
            Dd("dangdang.orders.list.get", DdList(shipped, waiting));

            JobRun run = Run("Dangdang", "Order", "CancelOrder");

            Done(run);
            // The last list call starts its modify window three days back, in yyyy-MM-dd; a run
            // over midnight could see a different date.
            Assert.Contains("lastModifyTime_start=" + DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd"), (string)run.CallsTo("dangdang.orders.list.get").Last()["query"]);
            // For a shipped order the job cannot cancel, so it mails the order id with the ask to
            // recall the parcel.
            Assert.Contains(run.Mails, m => m.StartsWith("DANGDANG订单取消\n") && m.Contains(sid) && m.Contains("订单已发货，请马上撤件"));
            // The waiting order is set to "I" and gets a CANCL property, without HBACK.
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", wid));
            Assert.NotNull(Prop(wid, "CANCL"));
            Assert.Null(Prop(wid, "HBACK"));
        }

        [Fact]
        public void DangdangVerifyOrderSavesTheMallStatusOfTheOrder()
        {
            string dd = NewCode("9", 9), id = NewCode("GIOCN", 11);
            // The older page answers regardless of method; orderState 300 and two operation times,
            // of which the later one is the status time.
            Answer("api.dangdang.com", "/v2/getOrderDetail.php", "_", "<r><orderState>300</orderState><buyerInfo><buyerPayMode>网银</buyerPayMode></buyerInfo>"
                + "<OrderOperateList><OperateInfo><operateTime>2026-12-01 10:05:00</operateTime></OperateInfo><OperateInfo><operateTime>2026-12-02 09:00:00</operateTime></OperateInfo></OrderOperateList></r>");

            // VerifyOrder's parameter is "<ERP id>_<mall id>", split at the underscore.
            JobRun run = Run("Dangdang", "Order", "VerifyOrder", id + "_" + dd);

            Done(run);
            // The mall id is sent as o= between other query fields, hence the '&' on both sides.
            Assert.Contains("&o=" + dd + "&", (string)run.Calls.Single()["query"]);
            // State 300 is saved as "已发货", its time as the last operation's (2026-12-02 09:00:00,
            // not the first), and the pay mode as the remark.
            Assert.Equal(new object[] { dd, "已发货", "2026-12-02 09:00:00", "网银" },
                Rows("select mallorderid, status, statustime, remark from um_mallorderstatus where eshopid = @id and site = 'DANGDANG'", "@id", id).Rows[0].ItemArray);
        }

        [Fact]
        public void DangdangOnSaleDownLoadTagsTheListedSkusAndUntagsTheGoneOnes()
        {
            // sku is a style of 11 characters followed by colour 01; the size is added below, and
            // item is a random Dangdang product number.
            string sku = NewCode("D", 12) + "01", gone = NewCode("G", 14), item = new Random().Next(10000000, 99999999).ToString();
            // The item maps to sku + "02", so the job can find the shop's style from the product
            // id.
            Exec("insert into unskun (uksite, ukusku, ukgsku, ukunum) values ('DANGDANG', @i, @k, '0')", "@i", item, "@k", sku + "02");
            // Size name M of this style maps to size id 02, which turns the page's "M" into the
            // SKU's last two characters.
            Exec("insert into um_stylesize (style, sizename, sizeid) values (@s, 'M', '02')", "@s", sku.Substring(0, 11));
            // gone starts tagged on channel 4 and is not on the shop page, so the run should
            // remove its tag.
            Exec("insert into um_tagsale (channel, skuid, tag) values ('4', @k, 'SLTAG')", "@k", gone);
            // The shop page lists two items: item, which unskun knows, and "1" + item, which it
            // doesn't.
            Answer("shop.dangdang.com", "/5081", "_", "<span><a href=\"#\">1</a></span><span class=\"next\"><div class=\"shop_photo_item\"><h3><a href=\"http://product.dangdang.com/" + item
                + ".html\" target=\"_blank\" title=\"T 12345678\" >T</a></h3><h3><a href=\"http://product.dangdang.com/1" + item + ".html\" target=\"_blank\" title=\"T 12345678\" >T</a></h3></div><div class=\"turn_bottom\">");
            // The product's JSON gives colour "01 white" and size "M" at 89.00: colour 01 from the
            // text before the space, size 02 from um_stylesize, so the SKU tagged is style +
            // "0102".
            Answer("product.dangdang.com", "/" + item + ".html", "_", "<script language=\"javascript\">var prdJson =[{\"prdid\":\"1\",\"color\":\"01 white\",\"size\":\"M\",\"salePrice\":\"89.00\"}]</script>");

            JobRun run = Run("Dangdang", "OnSale", "DownLoad");

            Done(run);
            // Channel 4 is the channel under which Dangdang's sale tags are kept here.
            Assert.Equal("SLTAG", Tags("4", sku.Substring(0, 11) + "0102"));
            Assert.Equal("89.00", Scalar("select price from um_onsaleprice where site = 'DANGDANG' and styleid = @s and status = 'Y'", "@s", sku.Substring(0, 11) + "0102"));
            Assert.Equal("", Tags("4", gone));
            // The first call fetches page 1 of the shop.
            Assert.Contains("p=1", (string)run.Calls.First()["query"]);
            // The item that no SKU of the shop maps to is skipped.
            Assert.DoesNotContain(run.Calls, c => (string)c["path"] == "/1" + item + ".html");
        }

        [Fact]
        public void DangdangOnSaleDownLoadUntagsNothingWhenAProductPageComesBackEmpty()
        {
            string sku = NewCode("D", 12) + "01", item = new Random().Next(10000000, 99999999).ToString();
            Exec("insert into unskun (uksite, ukusku, ukgsku, ukunum) values ('DANGDANG', @i, @k, '0')", "@i", item, "@k", sku + "02");
            // The SKU is tagged before the run, so an untag would show as "" below.
            Exec("insert into um_tagsale (channel, skuid, tag) values ('4', @k, 'SLTAG')", "@k", sku.Substring(0, 11) + "0102");
            Answer("shop.dangdang.com", "/5081", "_", "<span><a href=\"#\">1</a></span><span class=\"next\"><div class=\"shop_photo_item\"><h3><a href=\"http://product.dangdang.com/" + item
                + ".html\" target=\"_blank\" title=\"T 12345678\" >T</a></h3></div><div class=\"turn_bottom\">");
            // An empty product page gives the job no colour or size to match.
            Answer("product.dangdang.com", "/" + item + ".html", "_", "");

            JobRun run = Run("Dangdang", "OnSale", "DownLoad");

            // The page is fetched exactly once, with no second try; the test doesn't check the
            // run's status.
            Assert.Single(run.Calls, c => (string)c["path"] == "/" + item + ".html");
            // The tag survives, so an empty page does not count as the item having gone.
            Assert.Equal("SLTAG", Tags("4", sku.Substring(0, 11) + "0102"));
        }

        // Dangdang's category list: one category with an attribute of two options (X is none) and the sale attributes colour and size.
        private static void DdCategories(string catg)
        {
            // The first category has attribute 材质 (fill type 1) with options 棉, X and 麻 and the
            // special attributes 501 and 503; the second, catg + "9", has none.
            Dd("dangdang.shop.ddcategory.get", "<r><DDCategory><CategoryInfo><categoryID>" + catg + "</categoryID><categoryName>T恤</categoryName><standardAttribute><standardAttributeInfo>"
                + "<standardAttributeName>材质</standardAttributeName><fillType>1</fillType><optionInfo><option>棉</option><option>X</option><option>麻</option></optionInfo></standardAttributeInfo></standardAttribute>"
                + "<specialAttribute>501,503</specialAttribute></CategoryInfo><CategoryInfo><categoryID>" + catg + "9</categoryID><categoryName>鞋</categoryName></CategoryInfo></DDCategory></r>");
        }

        [Fact]
        public void DangdangCategoryDownLoadKeepsTheCategoriesTheirAttributesAndTheShopsOwn()
        {
            // catg is random and shop comes from NewCode, keeping this run's category rows apart
            // from rows already in the database.
            string catg = new Random().Next(100000, 999999).ToString(), shop = NewCode("S", 8);
            DdCategories(catg);
            // The shop's own categories come from the older page, not from the open platform.
            Answer("api.dangdang.com", "/v2/getShopCategory.php", "_", "<r><ShopCategory><ShopCategoryInfo><shopCategoryID>" + shop + "</shopCategoryID><shopCategoryName>新品</shopCategoryName></ShopCategoryInfo></ShopCategory></r>");

            JobRun run = Run("Dangdang", "Category", "DownLoad");

            Done(run);
            // Both mall categories are kept with categorytype 0.
            Assert.Equal("T恤,鞋", string.Join(",", Rows("select categoryname from um_category where site = 'DANGDANG' and categoryid in (@c, @c || '9') and categorytype = 0 order by 1", "@c", catg).Rows.Cast<DataRow>().Select(r => r[0])));
            // The shop category is kept with categorytype 1 under the same site.
            Assert.Equal("新品", Scalar("select categoryname from um_category where site = 'DANGDANG' and categoryid = @c and categorytype = 1", "@c", shop));
            // The standard attribute is stored as property 1 and the two special attributes as 501
            // 颜色 and 503 尺码, sorted as text.
            Assert.Equal("1:材质,501:颜色,503:尺码", string.Join(",", Rows("select propertyid || ':' || propertyname from um_property where site = 'DANGDANG' and categoryid = @c order by 1", "@c", catg).Rows.Cast<DataRow>().Select(r => r[0])));
            // Option X is dropped, so only 棉 and 麻 remain in option order.
            Assert.Equal("棉,麻", string.Join(",", Rows("select name from um_propertyoption where site = 'DANGDANG' and categoryid = @c and propertyid = '1' order by optionid", "@c", catg).Rows.Cast<DataRow>().Select(r => r[0])));
        }

        [Fact]
        public void DangdangGetCategoryKeepsOnlyTheNamedCategory()
        {
            string catg = new Random().Next(100000, 999999).ToString();
            DdCategories(catg);

            // GetCategory takes the category id as its parameter and gets the same two-category
            // reply.
            JobRun run = Run("Dangdang", "Category", "GetCategory", catg);

            Done(run);
            // Only catg is saved, not catg + "9", so the count is 1.
            Assert.Equal(1L, Scalar("select count(*) from um_category where site = 'DANGDANG' and categoryid in (@c, @c || '9')", "@c", catg));
            // The three properties are material, colour and size, as in the DownLoad test.
            Assert.Equal(3L, Scalar("select count(*) from um_property where site = 'DANGDANG' and categoryid = @c", "@c", catg));
        }

        // A Yihaodian order (38: paid, to ship) of the SKU: two at 90, paid 170 in all.
        private static string YOrder(int id, string code, string sku)
        {
            // orderAmount 170 against productAmount 180 with no delivery fee leaves a shortfall of
            // 10.
            return "<order><endUserId>555</endUserId><goodReceiverAddress>某路1号</goodReceiverAddress><goodReceiverCity>南京市</goodReceiverCity><goodReceiverCounty>玄武区</goodReceiverCounty>"
                + "<goodReceiverMoblie>13800000000</goodReceiverMoblie><goodReceiverName>李四</goodReceiverName><goodReceiverPostCode>210000</goodReceiverPostCode><goodReceiverProvince>江苏省</goodReceiverProvince>"
                + "<id>" + id + "</id><orderAmount>170</orderAmount><orderCode>" + code + "</orderCode><orderCreateTime>2026-12-01T10:00:00</orderCreateTime><orderDeliveryFee>0</orderDeliveryFee>"
                + "<orderNeedInvoice>0</orderNeedInvoice><orderPaymentConfirmDate>2026-12-01T10:05:00</orderPaymentConfirmDate><orderStatus>38</orderStatus><productAmount>180</productAmount></order>"
                + "<orderItems><orderItemNum>2</orderItemNum><orderItemPrice>90</orderItemPrice><outerId>" + sku + "</outerId><productCName>T恤</productCName></orderItems>";
        }

        [Fact]
        public void YihaodianDownloadSavesTheOrderWithItsShortfallAsADiscountLine()
        {
            // yid is Yihaodian's internal order id, kept as the YHDID property; code is the order
            // code the ERP maps by.
            int yid = new Random().Next(100000, 999999999);
            string code = NewCode("Y", 10), sku = NewCode("Y", 14);
            // The job runs with this folder present.
            System.IO.Directory.CreateDirectory("/var/lib/unionmallsync/YIHAODIANFile/");
            YhdOrders(YOrders(YOrder(yid, code, sku)));

            JobRun run = Run("Yihaodian", "Order", "Download");

            Done(run);
            string id = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("YIHAODIAN", code);
            // The shortfall 180 − 170 = 10 becomes a -10.00 line on SKU 010069000010199; sorted,
            // it comes before the goods line of two at 90.00.
            Assert.Equal(new[] { "010069000010199 1 -10.00", sku + " 2 90.00" }, Rows("select odskun || ' ' || odquty || ' ' || odfpri from esordd where odtxnt = @id order by 1", "@id", id).Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            // Yihaodian's internal id is kept as YHDID for the later shipment calls.
            Assert.Equal(yid.ToString(), Prop(id, "YHDID"));
            // Single() pins one call, asking only for status 38.
            Assert.Contains("<orderStatusList>38</orderStatusList>", (string)run.Calls.Single()["body"]);
        }

        [Fact]
        public void YihaodianClearSendGoodShipsTheShippedOrdersOfTheWaitingOnes()
        {
            int yid = new Random().Next(100000, 999999999);
            string shipped = NewCode("Y", 10), waiting = NewCode("Y", 10);
            // The shipped order has YHDID yid, an express number and carrier EMS; the waiting one
            // is "V" and has no express number.
            ErpOrder("Y", "1234567890123", "CFROM", "YIHAODIAN", "CREFE", shipped, "YHDID", yid.ToString(), "SLEND", "EMS");
            ErpOrder("V", "", "CFROM", "YIHAODIAN", "CREFE", waiting, "YHDID", "1");
            // getOrders returns both orders, then updateShipments is answered with one update, as
            // the second call.
            YhdOrders(YOrders(YOrder(yid, shipped, "X"), YOrder(1, waiting, "X")), YShipped(1));

            JobRun run = Run("Yihaodian", "Order", "ClearSendGood");

            Done(run);
            // Two calls: the order query and one shipment, since the waiting order is not sent.
            Assert.Equal(2, run.Calls.Count);
            // For EMS the deliverySupplier is 1759, sent with the shipped order's YHDID and
            // express number.
            Assert.Equal(new[] { "1759", yid.ToString(), "1234567890123" }, Sent(run.Calls[1], "deliverySupplier", "id", "merchantExpressNbr"));
            Assert.Contains(run.Log, l => l.StartsWith("更新订单物流信息成功1234567890123"));
        }

        [Fact]
        public void YihaodianClearSendGoodShipsTheOrderADownloadFoundSavedBefore()
        {
            int yid = new Random().Next(100000, 999999999);
            string code = NewCode("Y", 10);
            // The order already exists in the ERP, shipped, before the download runs.
            ErpOrder("Y", "1234567890123", "CFROM", "YIHAODIAN", "CREFE", code, "YHDID", yid.ToString(), "SLEND", "EMS");
            System.IO.Directory.CreateDirectory("/var/lib/unionmallsync/YIHAODIANFile/");
            YhdOrders(YOrders(YOrder(yid, code, "X")));
            // The download meets the same order code again; the later ClearSendGood must still
            // find and ship it.
            Done(Run("Yihaodian", "Order", "Download"));
            // The queue is set again for ClearSendGood: the order query first, then the shipment.
            YhdOrders(YOrders(YOrder(yid, code, "X")), YShipped(1));

            JobRun run = Run("Yihaodian", "Order", "ClearSendGood");

            Done(run);
            // The shipment is the last call, with the same 1759, YHDID and express number as in a
            // fresh run.
            Assert.Equal(new[] { "1759", yid.ToString(), "1234567890123" }, Sent(run.Calls.Last(), "deliverySupplier", "id", "merchantExpressNbr"));
        }

        // Order steps that Yihaodian doesn't support: the row fails with the reason.
        [Theory]
        [InlineData("SaveOrder", "")]
        [InlineData("Cancel", "")]
        [InlineData("Refund", "")]
        [InlineData("GotAPayment", "GIOCN1")]
        [InlineData("VerifyOrder", "GIOCN1")]
        public void YihaodianOrderStepsItDoesNotSupportFail(string method, string para)
        {
            // The parameter is empty or a sample ERP id; the step fails before it would need one.
            JobRun run = Run("Yihaodian", "Order", method, para);

            Assert.Equal("F", run.Status);
            // The log line holds the NotSupportedException's default message and ends in the row's
            // status "|F".
            Assert.Contains(run.Log, l => l.Contains(new NotSupportedException().Message) && l.EndsWith("|F"));
        }

        [Fact]
        public void YihaodianCompletedLogsTheShipmentYihaodianRefused()
        {
            // This order has no CREFE; Completed works from YHDID 4321 and the SFE carrier.
            string id = ErpOrder("Y", "SF12345678", "CFROM", "YIHAODIAN", "YHDID", "4321", "SLEND", "SFE");
            // The only reply is a refused shipment: one error, no update.
            YhdOrders(YShipped(0, "订单状态错误"));

            JobRun run = Run("Yihaodian", "Order", "Completed", id);

            // The run still ends "Y": the refusal is logged against the order, not failing the
            // row.
            Done(run);
            // For SFE the deliverySupplier is 1756.
            Assert.Equal(new[] { "1756", "4321", "SF12345678" }, Sent(run.Calls.Single(), "deliverySupplier", "id", "merchantExpressNbr"));
            // The refusal lands in the order's log table as one row: message, express number,
            // error text and pkInfo.
            Assert.Equal("更新订单物流信息失败SF12345678,订单状态错误 1", string.Join(",", Rows("select olrmrk from esordl where oltxnt = @id order by olcdat", "@id", id).Rows.Cast<DataRow>().Select(r => r[0])));
        }

        [Fact]
        public void YihaodianDownloadSkuKeepsTheListedCodesAndMailsTheWrongOnes()
        {
            string sku = NewCode("Y", 14), code = NewCode("P", 8);
            System.IO.Directory.CreateDirectory("/var/lib/unionmallsync/YIHAODIANFile/");
            // Two listings: sku is a full SKU code, "ABC" is too short to be one.
            YhdProducts(Yr("product", "getProductMerchant", "<errorCount>0</errorCount>" + YMerchant(1, sku, "T恤", code) + YMerchant(3, "ABC", "衬衫", "P2")));

            JobRun run = Run("Yihaodian", "Product", "DownloadSku");

            Done(run);
            // The listed code is kept with flag 1 from canSale.
            Assert.Equal(code + "/1", Kept("YIHAODIAN", sku));
            // The wrong code is mailed with its product name and outer id.
            Assert.Contains(run.Mails, m => m.StartsWith("一号店 API拉款出错\n") && m.Contains("衬衫:ABC SKU长度错误"));
        }

        [Fact]
        public void YihaodianUpdateSkuInvySendsTheStockAndTakesTheEmptyOffSale()
        {
            // full and empty are two SKUs of one style, colour 01, sizes 01 and 02.
            string style = NewCode("Y", 10), full = style + "0101", empty = style + "0102";
            Skun(full, 8);
            Skun(empty, 0);
            // Both SKUs are linked to mall codes C1 and C2 with flag 1.
            Exec("insert into unskun (uksite, ukusku, ukgsku, ukunum) values ('YIHAODIAN', 'C1', @a, '1'), ('YIHAODIAN', 'C2', @b, '1')", "@a", full, "@b", empty);
            // The four replies are consumed in order: two listings (one per SKU), the stock
            // update, then the shelves-down call.
            YhdProducts(Yr("product", "getProductMerchant", "<errorCount>0</errorCount>" + YMerchant(11, full, "T恤", "C1")),
                Yr("product", "getProductMerchant", "<errorCount>0</errorCount>" + YMerchant(13, empty, "T恤", "C2")),
                Yr("product", "updateProductStock", "<errorCount>0</errorCount><updateCount>2</updateCount>"),
                Yr("product", "shelvesDownProduct", "<errorCount>0</errorCount><updateCount>1</updateCount>"));

            JobRun run = Run("Yihaodian", "Product", "updateSkuInvy", style);

            Done(run);
            Assert.Equal(4, run.Calls.Count);
            // The stock call carries the listing's fields: productId 12 (11 + 1) and a stock of 5
            // for an onhand of 8.
            Assert.Contains("<outerId>" + full + "</outerId><productCname>T恤</productCname><productCode>C1</productCode><productId>12</productId><productMerchantStockNum>5</productMerchantStockNum>", (string)run.Calls[2]["body"]);
            // Only the SKU with onhand 0 is taken off sale, so full must not be in the
            // shelves-down body.
            Assert.Contains("<outerId>" + empty + "</outerId>", (string)run.Calls[3]["body"]);
            Assert.DoesNotContain(full, (string)run.Calls[3]["body"]);
            Assert.Contains(run.Log, l => l.StartsWith("下架成功 " + empty));
        }

        [Fact]
        public void YihaodianUpdateOnhandOfAllAsksForTheStylesToUpdateAndKeepsTheGoneOnesAsNot()
        {
            string style = NewCode("Y", 10), other = NewCode("Y", 10);
            // The style's code has flag 1; code + "B" has flag 0 and so should not be asked for.
            Exec("insert into unskun (uksite, ukusku, ukgsku, ukunum) values ('YIHAODIAN', @c, @a, '1'), ('YIHAODIAN', @c || 'B', @b, '0')", "@c", style, "@a", style + "0101", "@b", other + "0101");
            // The listing comes back with one error and no products, as for a style gone from
            // Yihaodian.
            YhdProducts(Yr("product", "getProductMerchant", "<errorCount>1</errorCount>"));

            JobRun run = Run("Yihaodian", "Product", "UpdateOnhand", "ALL");

            Done(run);
            // The job asks for each code with flag 1, here the style's.
            Assert.Contains(run.Calls, c => ((string)c["body"]).Contains("<productCode>" + style + "</productCode>"));
            Assert.DoesNotContain(run.Calls, c => ((string)c["body"]).Contains("<productCode>" + style + "B</productCode>"));
            // The style no Yihaodian listing returned is kept with flag 0.
            Assert.Equal(style + "/0", Kept("YIHAODIAN", style + "0101"));
        }

        [Fact]
        public void YihaodianUpdateAllInvySendsTheStockOfTheStylesToUpdate()
        {
            string style = NewCode("Y", 10), sku = style + "0101", code = NewCode("C", 8);
            // The job takes every SKU of the shop flagged 1 (its answers come in call order): here this style's alone.
            Exec("update unskun set ukunum = '0' where uksite = 'YIHAODIAN' and ukunum = '1'");
            // The SKU has an onhand of 9.
            Skun(sku, 9);
            Exec("insert into unskun (uksite, ukusku, ukgsku, ukunum) values ('YIHAODIAN', @c, @k, '1')", "@c", code, "@k", sku);
            // Replies in call order: the listing, then the stock update.
            YhdProducts(Yr("product", "getProductMerchant", "<errorCount>0</errorCount>" + YMerchant(21, sku, "T恤", code)),
                Yr("product", "updateProductStock", "<errorCount>0</errorCount><updateCount>1</updateCount>"));

            JobRun run = Run("Yihaodian", "Product", "updateAllInvy");

            Done(run);
            Assert.Equal(2, run.Calls.Count);
            // The first call asks for the listing of the one flag-1 code.
            Assert.Equal(new[] { code }, Sent(run.Calls[0], "productCode"));
            // An onhand of 9 is sent as a stock of 6.
            Assert.Equal(new[] { sku, "6" }, Sent(run.Calls[1], "outerId", "productMerchantStockNum"));
            // The stock sent is also kept in um_iteminvy under the Yihaodian site.
            Assert.Equal(6, Scalar("select qty from um_iteminvy where site = 'YIHAODIAN' and skun = @k", "@k", sku));
        }

        [Fact]
        public void YihaodianOnSaleDownLoadTagsTheListedSkusAtTheirPrice()
        {
            // code is Yihaodian's product code that unskun links to sku; style is random digits +
            // "123456", named only in product 2.
            string sku = NewCode("Y", 14), gone = NewCode("G", 14), code = new Random().Next(100000, 999999).ToString(), style = new Random().Next(10000, 99999) + "123456";
            Exec("insert into unskun (uksite, ukusku, ukgsku, ukunum) values ('YIHAODIAN', @c, @k, '0')", "@c", code, "@k", sku);
            // Channel 8 holds Yihaodian's sale tags; gone is tagged and not on the search page.
            Exec("insert into um_tagsale (channel, skuid, tag) values ('8', @k, 'SLTAG')", "@k", gone);
            // The search page reports one page (共1页) and links to product code.
            Answer("search.yihaodian.com", "/s/c0-b0-a-s1-v0-p1-price-k佐丹奴", "_", "<li class=\"latestnewtotalpage\">共1页</li><a id=\"pdlink2_1\" href=\"http://www.yihaodian.com/product/" + code + "\" target=\"_blank\" title=\"T\"");
            // Product 1 (C1_S1) has code, price 99 and a size map pairing C1 with S1; product 2
            // (C2_S2) has no size map and "1" + code.
            Answer("www.yihaodian.com", "/product/" + code, "_", "<input id=\"product_C1_S1\" type=\"hidden\" value=\"1\"/> <input id=\"product_1_name\" value=\"T恤\" type=\"hidden\"/> <input id=\"product_1_code\" value=\"" + code
                + "\" type=\"hidden\"/> <input id=\"product_1_listPrice\" value=\"99\" type=\"hidden\"/><input type=\"hidden\" id=\"size_map_C1\" value=\"S1;\"/>"
                + "<input id=\"product_C2_S2\" type=\"hidden\" value=\"2\"/> <input id=\"product_2_name\" value=\"T " + style + "\" type=\"hidden\"/> <input id=\"product_2_code\" value=\"1"
                + code + "\" type=\"hidden\"/> <input id=\"product_2_listPrice\" value=\"50\" type=\"hidden\"/>");

            JobRun run = Run("Yihaodian", "OnSale", "DownLoad");

            Done(run);
            // sku is tagged through its code's unskun row.
            Assert.Equal("SLTAG", Tags("8", sku));
            // The list price 99 is kept with pricetype '' and status Y.
            Assert.Equal("99", Scalar("select price from um_onsaleprice where site = 'YIHAODIAN' and styleid = @s and pricetype = '' and status = 'Y'", "@s", sku));
            Assert.Equal("", Tags("8", gone));
            // A colour and size that the page's size map doesn't pair is not on sale.
            Assert.Equal("", Tags("8", style));
        }

        // ---- DangdangProduct ----

        // The folder D:\UnionMall\DangDangItem that DangdangProduct names: under Mono the folder D: in the working folder.
        private const string DdFolder = "D:/UnionMall/DangDangItem";

        // A style of two SKUs (01 01: 7 in stock, 01 02: 3) at 159 (tag 199) in a Dangdang category with the sale
        // properties colour and size; listed: on Dangdang as item I+style, its SKUs' ids S1, S2.
        private static string DdStyle(bool listed, bool category = true)
        {
            // catg is a random category id, so the category rows don't clash with other tests.
            string style = NewCode("D", 10), catg = new Random().Next(100000, 999999).ToString();
            // oriprice 199 is sent as the market price and price 159 as the unit price; default
            // colour 01.
            Exec("insert into um_style (style, brand, oriprice, price, defaultcolr) values (@s, 'GIO', 199, 159, '01')", "@s", style);
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'CN', 'T恤', '好')", "@s", style);
            Skun(style + "0101", 7);
            Skun(style + "0102", 3);
            // Both SKUs get colour 白, size S and price 159, overriding Skun's 99.
            Exec("update um_skun set colrname = '白', sizename = 'S', price = 159 where style = @s", "@s", style);
            if (category)
            {
                // With category false the style has no Dangdang category, the case UploadProduct
                // mails.
                Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('DANGDANG', @c, 'T恤', 0)", "@c", catg);
                Exec("insert into um_stylecategory (site, styleid, categoryid, categorytype) values ('DANGDANG', @s, @c, 0)", "@s", style, "@c", catg);
                // The sale properties 501 and 503 are ordered colour then size.
                Exec("insert into um_property (site, categoryid, propertyid, propertyname, issalesproperty, sortorder) values ('DANGDANG', @c, '501', '颜色', 'Y', 1), ('DANGDANG', @c, '503', '尺码', 'Y', 2)", "@c", catg);
            }
            if (listed)
                Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values ('DANGDANG', @s || '0101', @s, 'S1', 'I' || @s, '0'), ('DANGDANG', @s || '0102', @s, 'S2', 'I' || @s, '0')", "@s", style);
            // The description service replies with escaped HTML, which the job unescapes as
            // <p>desc</p>.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;desc&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            return style;
        }

        [Fact]
        public void DangdangUploadProductAddsTheStyleNotOnDangdangWithItsSkus()
        {
            // The style is not listed, so UploadProduct adds it as a new item.
            string style = DdStyle(false);
            // An empty item list for the bar code tells the job the style is not on Dangdang.
            Dd("dangdang.items.list.get", "<r></r>");
            Dd("dangdang.item.add", "<r>发布商品成功</r>");
            Dd("dangdang.items.publiccolumns.set", "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Product", "UploadProduct", style);

            Done(run);
            Assert.Contains("bar_code=" + style, (string)run.CallsTo("dangdang.items.list.get").First()["query"]);
            string sent = (string)run.CallsTo("dangdang.item.add").Single()["body"];
            // Market price 199 from oriprice, a stock of 5 for an onhand of 7, price 159.00, then
            // the first SKU.
            Assert.Equal(new[] { style, "199", "5", "159.00", style + "0101" }, Sent(run.CallsTo("dangdang.item.add").Single(), "itemBarcode", "marketPrice", "stockCount", "unitPrice", "outerItemID"));
            // The second SKU (onhand 3) is sent with a stock of 1.
            Assert.Contains("<stockCount>1</stockCount><unitPrice>159.00</unitPrice><outerItemID>" + style + "0102<", sent);
            // After adding, the job sets the public columns once.
            Assert.Single(run.CallsTo("dangdang.items.publiccolumns.set"));
        }

        [Fact]
        public void DangdangUploadProductOfAStyleWithoutDangdangCategoryMailsIt()
        {
            string style = DdStyle(false, false);

            JobRun run = Run("Dangdang", "Product", "UploadProduct", style);

            Done(run);
            // The log line is the exact message with status F.
            Assert.Contains(run.Log, l => l == style + "没有选择当当商城Category|F");
            Assert.Contains(run.Mails, m => m.StartsWith("当当 更新商品" + style + "时出错\n"));
            // No open-platform call is made once the category is missing.
            Assert.Empty(run.Calls.Where(c => (string)c["host"] == "api.open.dangdang.com"));
        }

        [Fact]
        public void DangdangUpdateDescSendsTheListedItemsDetail()
        {
            string style = DdStyle(true);
            // The reply text 发布商品成功 is the answer of a success.
            Dd("dangdang.item.detail.update", "<r>发布商品成功</r>");
            Dd("dangdang.items.publiccolumns.set", "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Product", "UpdateDesc", style);

            Done(run);
            // The listed item's id ("I" + style) is sent with the first SKU's fields.
            Assert.Equal(new[] { "I" + style, style, "5", "159.00", style + "0101" }, Sent(run.CallsTo("dangdang.item.detail.update").Single(), "itemID", "itemBarcode", "stockCount", "unitPrice", "outerItemID"));
            Assert.Contains("<itemDetail><![CDATA[<p>desc</p>]]></itemDetail>", (string)run.CallsTo("dangdang.item.detail.update").Single()["body"]);
        }

        [Fact]
        public void DangdangUpdateImageOfTheListedItemMailsThatItsPhotosAreMissing()
        {
            string style = DdStyle(true);

            // No photos are set up, so the job finds none for the style.
            JobRun run = Run("Dangdang", "Product", "UpdateImage", style);

            Done(run);
            Assert.Contains(run.Mails, m => m.StartsWith("当当 更新商品" + style + "图片时出错\n"));
            // With no photos the job makes no pics.set call.
            Assert.Empty(run.CallsTo("dangdang.items.pics.set"));
        }

        [Fact]
        public void DangdangUpdateImageUploadsTheStylesPhotosPackedWithTheirXml()
        {
            string style = DdStyle(true);
            // Photos places three files for the style; the XX names come first.
            Photos(@"\\photohost.example\productphoto", style, "XX_2_0_1_0500_0500.jpg", "XX_2_0_2_0500_0500.jpg", "01_2_1_1_0500_0500.jpg");
            Dd("dangdang.items.pics.set", "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Product", "UpdateImage", style);

            Done(run);
            string sent = (string)run.CallsTo("dangdang.items.pics.set").Single()["body"];
            // The upload is a multipart body with the archive named after the style.
            Assert.Contains("filename=\"" + style + ".rar\"", sent);
            // The photos fill pictures 1 to 3 in order and picture 4 is left empty.
            Assert.Contains("<itemID>I" + style + "</itemID><productPic1>XX_2_0_1_0500_0500.jpg</productPic1><productPic2>XX_2_0_2_0500_0500.jpg</productPic2><productPic3>01_2_1_1_0500_0500.jpg</productPic3><productPic4></productPic4>", sent);
            // The colour photo (01_...) is also named as the item picture.
            Assert.Contains("<ItemPic>01_2_1_1_0500_0500.jpg</ItemPic>", sent);
            // The archive (the Winrar stand-in's zip) lists the XML and the photos.
            string listing = sent.Substring(sent.IndexOf("PK\u0001\u0002"));
            // The archive holds the style's XML and the three photos.
            Assert.All(new[] { "PHOTO_" + style + ".XML", "XX_2_0_1_0500_0500.jpg", "XX_2_0_2_0500_0500.jpg", "01_2_1_1_0500_0500.jpg" }, n => Assert.Contains(n, listing));
        }

        [Fact]
        public void DangdangUpdatePublicColumnsPutsTheListedItemInTheTop8()
        {
            string style = DdStyle(true);
            Dd("dangdang.items.publiccolumns.set", "<r>操作成功</r>");

            // UpdateCategory sets the public column of the listed item.
            JobRun run = Run("Dangdang", "Product", "UpdateCategory", style);

            Done(run);
            // This body carries top8>>0 unescaped, unlike Setpublicsection's body, which has
            // &gt;&gt;.
            Assert.Contains("<itemID>I" + style + "</itemID><publicColumnList>top8>>0</publicColumnList>", (string)run.CallsTo("dangdang.items.publiccolumns.set").Single()["body"]);
        }

        [Fact]
        public void DangdangUpdateOnhandSendsTheSkusStock()
        {
            string style = DdStyle(true);
            Dd("dangdang.item.stock.update", "<r>操作成功</r>");

            // UpdateOnhand takes a SKU, here the first with onhand 7.
            JobRun run = Run("Dangdang", "Product", "UpdateOnhand", style + "0101");

            Done(run);
            Assert.Contains("oit=" + style + "0101", (string)run.CallsTo("dangdang.item.stock.update").Single()["query"]);
            // An onhand of 7 is sent as stk=5.
            Assert.Contains("stk=5", (string)run.CallsTo("dangdang.item.stock.update").Single()["query"]);
            // The stock sent is kept in um_iteminvy under the Dangdang site.
            Assert.Equal(5, Scalar("select qty from um_iteminvy where site = 'DANGDANG' and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void DangdangUpdateOnhandTriesTheSystemErrorOnceMoreAndLogsTheFailure()
        {
            string style = DdStyle(true), busy = "<r>系统错误，建议清理浏览器缓存，稍后重试</r>";
            // Three replies: two system errors, then success.
            Dd("dangdang.item.stock.update", busy, busy, "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Product", "UpdateOnhand", style + "0101");

            // Only two calls: after a second system error the job stops, so the success is never
            // used.
            Assert.Equal(2, run.CallsTo("dangdang.item.stock.update").Count);
            // The failure is logged for the SKU with status F.
            Assert.Contains(run.Log, l => l.Contains("库存更新失败" + style + "0101|") && l.EndsWith("|F"));
        }

        [Fact]
        public void DangdangUpdatePriceSendsThePricesOfTheListedStyle()
        {
            string style = DdStyle(true);
            Dd("dangdang.items.price.update", "<r>操作成功</r>");

            // UpdatePrice takes a SKU but sends the whole style.
            JobRun run = Run("Dangdang", "Product", "UpdatePrice", style + "0101");

            Done(run);
            string sent = (string)run.CallsTo("dangdang.items.price.update").Single()["body"];
            Assert.Equal(new[] { style + "0101", "159.00" }, Sent(run.CallsTo("dangdang.items.price.update").Single(), "outerItemID", "unitPrice"));
            // The second SKU of the style is in the same body.
            Assert.Contains("<outerItemID>" + style + "0102</outerItemID>", sent);
        }

        [Fact]
        public void DangdangUpdatePriceItemsTriesAgainOnceAndMailsTheRefusal()
        {
            string style = DdStyle(true);
            // The single reply is a refusal (系统繁忙).
            Dd("dangdang.items.price.update", "<r>系统繁忙</r>");

            JobRun run = Run("Dangdang", "Product", "UpdatePriceItems", style);

            Done(run);
            // Two calls: the job tries the refused price once more.
            Assert.Equal(2, run.CallsTo("dangdang.items.price.update").Count);
            // The run still ends "Y", logging the style's failure and mailing it.
            Assert.Contains(run.Log, l => l == "更新商品" + style + "价格时出错|F");
            Assert.Contains(run.Mails, m => m.StartsWith("当当 更新商品" + style + "价格时出错\n"));
        }

        [Fact]
        public void DangdangUpdatePriceItemSendsEachListedSkusPrice()
        {
            string style = DdStyle(true);
            // The older page takes one call per SKU, with the fields in the query.
            Answer("api.dangdang.com", "/v2/updateItemsInfo.php", "_", "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Product", "UpdatePriceItem", style);

            Done(run);
            Assert.Equal(2, run.Calls.Count(c => (string)c["path"] == "/v2/updateItemsInfo.php"));
            // The query has the market price 199, the SKU and the price 159.00 in that order.
            Assert.Contains(run.Calls, c => ((string)c["query"]).Contains("marketPrice=199&oit=" + style + "0102&pr=159.00&"));
        }

        [Fact]
        public void DangdangUpdatePriceItemSendsARefusedPriceAgainOnceAfterItsReducedOne()
        {
            string style = DdStyle(true), refused = "<r><operCode>403</operCode></r>";
            // The first SKU's price is refused, 80% of it taken, the price refused again; the second SKU's taken.
            Answer("api.dangdang.com", "/v2/updateItemsInfo.php", "_", refused, "<r>操作成功</r>", refused, "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Product", "UpdatePriceItem", style);

            Done(run);
            // 159 is refused, 159 × 0.8 = 127.20 is taken, 159.00 is refused again and the job
            // moves on; the second SKU's 159.00 is taken.
            Assert.Equal(new[] { "159.00", "127.20", "159.00", "159.00" }, run.Calls.Where(c => (string)c["path"] == "/v2/updateItemsInfo.php").Select(c => System.Web.HttpUtility.ParseQueryString((string)c["query"])["pr"]));
        }

        [Fact]
        public void DangdangDownloadSkuKeepsTheSkusOfTheItemsOnAndOffSale()
        {
            string on = NewCode("N", 14), off = NewCode("F", 14);
            // The item list has two items; each is then fetched by item.get in the order listed.
            Dd("dangdang.items.list.get", "<r><totalInfo><pageTotal>1</pageTotal></totalInfo><ItemsList><ItemInfo><itemID>I" + on + "</itemID></ItemInfo><ItemInfo><itemID>I" + off + "</itemID></ItemInfo></ItemsList></r>");
            // The first item is on sale (上架), the second off sale (下架).
            Dd("dangdang.item.get", "<r><ItemDetail><itemState>上架</itemState><SpecilaItemInfo><outerItemID>" + on + "</outerItemID><subItemID>S" + on + "</subItemID></SpecilaItemInfo></ItemDetail></r>",
                "<r><ItemDetail><itemState>下架</itemState><SpecilaItemInfo><outerItemID>" + off + "</outerItemID><subItemID>S" + off + "</subItemID></SpecilaItemInfo></ItemDetail></r>");

            JobRun run = Run("Dangdang", "Product", "DownloadSku", "all");

            Done(run);
            // The list query asks with datatype=8990.
            Assert.Contains("datatype=8990", (string)run.CallsTo("dangdang.items.list.get").First()["query"]);
            // The on-sale SKU is kept with flag 0 and the off-sale one with flag 1.
            Assert.Equal("S" + on + "/0", Kept("DANGDANG", on));
            Assert.Equal("S" + off + "/1", Kept("DANGDANG", off));
            // The style column keeps the item id "I" + on.
            Assert.Equal("I" + on, Scalar("select ukusty from unskun where uksite = 'DANGDANG' and ukgsku = @k", "@k", on));
        }

        [Fact]
        public void DangdangDownloadSkuAsksForAnItemOnceMoreAndThenGoesOn()
        {
            string lost = NewCode("N", 14), on = NewCode("N", 14);
            Dd("dangdang.items.list.get", "<r><totalInfo><pageTotal>1</pageTotal></totalInfo><ItemsList><ItemInfo><itemID>I" + lost + "</itemID></ItemInfo><ItemInfo><itemID>I" + on + "</itemID></ItemInfo></ItemsList></r>");
            // The first item gets an error, then an empty reply; the third reply is for the next
            // item.
            Dd("dangdang.item.get", "<r>系统错误，建议清理浏览器缓存，稍后重试</r>", "",
                "<r><ItemDetail><itemState>上架</itemState><SpecilaItemInfo><outerItemID>" + on + "</outerItemID><subItemID>S" + on + "</subItemID></SpecilaItemInfo></ItemDetail></r>");

            JobRun run = Run("Dangdang", "Product", "DownloadSku", "all");

            Done(run);
            // The lost item is asked for twice, then the job goes on to the next item.
            Assert.Equal(new[] { "I" + lost, "I" + lost, "I" + on }, run.CallsTo("dangdang.item.get").Select(c => System.Web.HttpUtility.ParseQueryString((string)c["query"])["it"]));
            Assert.Equal("S" + on + "/0", Kept("DANGDANG", on));
        }

        [Theory]
        [InlineData("SaveUploadStyleXml")]
        [InlineData("SaveUpdateStyleXml")]
        public void DangdangSaveStyleXmlKeepsTheItemAndSkuIdsOfDangdangsAnswer(string method)
        {
            string sku = NewCode("X", 14);
            // The parameter is the XML of Dangdang's answer, with leading blanks and a "- " before
            // ItemIDInfo; the job must still read the ids from it.
            JobRun run = Run("Dangdang", "Product", method, "  <?xml version=\"1.0\"?><r><Result><ItemsIDList>- <ItemIDInfo><itemID>I" + sku + "</itemID><SpecialItemInfo><outerItemID>" + sku
                + "</outerItemID><subItemID>S" + sku + "</subItemID></SpecialItemInfo></ItemIDInfo></ItemsIDList></Result></r>");

            Done(run);
            // The sub-item id is kept as the mall code with flag 0.
            Assert.Equal("S" + sku + "/0", Kept("DANGDANG", sku));
            // The item id is kept as the mall style.
            Assert.Equal("I" + sku, Scalar("select ukusty from unskun where uksite = 'DANGDANG' and ukgsku = @k", "@k", sku));
        }

        [Fact]
        public void DangdangSetpublicsectionPutsEveryItemOnSaleInTheTop8()
        {
            // The job works in this folder, so it is created before the run.
            System.IO.Directory.CreateDirectory(DdFolder);
            // One page of two items, both on sale.
            Dd("dangdang.items.list.get", "<r><totalInfo><pageTotal>1</pageTotal></totalInfo><ItemsList><ItemInfo><itemID>11</itemID></ItemInfo><ItemInfo><itemID>12</itemID></ItemInfo></ItemsList></r>");
            Dd("dangdang.items.publiccolumns.set", "<r>操作成功</r>");

            JobRun run = Run("Dangdang", "Product", "Setpublicsection");

            Done(run);
            // Every list call asks with its=9999.
            Assert.All(run.CallsTo("dangdang.items.list.get"), c => Assert.Contains("its=9999", (string)c["query"]));
            // Both items go in one publiccolumns call.
            string sent = (string)run.CallsTo("dangdang.items.publiccolumns.set").Single()["body"];
            Assert.Contains("<itemID>11</itemID>", sent);
            Assert.Contains("<publicColumnList>top8&gt;&gt;0</publicColumnList>", sent);
            Assert.Contains("<itemID>12</itemID>", sent);
        }

        [Fact]
        public void DangdangSetCODWritesTheCashOnDeliveryFileOfTheItemsWithout()
        {
            System.IO.Directory.CreateDirectory(DdFolder);
            // One page with items 21 and 22.
            Answer("api.dangdang.com", "/v2/searchItems.php", "_", "<r><totalInfo><pageTotal>1</pageTotal></totalInfo><ItemsList><ItemInfo><itemID>21</itemID></ItemInfo><ItemInfo><itemID>22</itemID></ItemInfo></ItemsList></r>");

            JobRun run = Run("Dangdang", "Product", "DangDangSetCOD");

            Done(run);
            // The list query with is_cod=9995, its=9999 and p=1 is made twice.
            Assert.Equal(2, run.Calls.Count(c => ((string)c["query"]).Contains("is_cod=9995&its=9999&p=1&")));
            // COD.xml is written in the folder, listing both items.
            string file = System.IO.File.ReadAllText(DdFolder + "/COD.xml");
            Assert.Contains("<itemID>21</itemID>", file);
            Assert.Contains("<itemID>22</itemID>", file);
        }
    }
}
