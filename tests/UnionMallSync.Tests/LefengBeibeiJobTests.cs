/*
 * Runs the Lefeng and Beibei jobs end to end through Run, which returns the job's status, log
 * lines, mails and the HTTP calls it made. Answer queues each mall's replies by host, path and
 * method field, and Exec writes the ERP rows a job reads. Helpers build the mall payloads (trades,
 * order pages, order details, items) and the ERP styles, SKUs and orders; fresh codes from NewCode
 * and NewDeal key each test's rows. Form parses a recorded call's posted body so assertions can
 * read single fields. Tests then check the job's status, log, mails and calls, and the rows the
 * job wrote.
 */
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

        /// <summary>
        /// Every Lefeng call goes to the same host and path, so the method name is what picks the
        /// queued bodies; several bodies answer successive calls of that method in the order given.
        /// </summary>
        private static void Lf(string method, params string[] bodies)
        {
            Answer(Lefeng, Rest, method, bodies);
        }

        // A 15-character SKU of a new style with a tag price.
        private static string NewSku()
        {
            // The SKU is split by position: the first 11 characters are the style, characters
            // 11–12 the colour and 13–14 the size; the style row gets a tag price of 99.
            string sku = NewCode("L", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            // The esskun row repeats the same split, with status 'A'.
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            return sku;
        }

        // One trade of lefeng.trades.sold.get: amounts in cents.
        private static string LfTrade(string id, string sku, string status = "3", string pay = "2")
        {
            // A trade of two units at 4950 cents each: 2 × 4950 = 9900, plus deliver_pay 1000,
            // gives the 10900 put in had_pay and total_pay. The defaults are order_status 3 and
            // pay_status 2; the tests pass 4 for a held trade, 8 for a completed one and
            // pay_status 1 for an unpaid one.
            return "{\"id\":" + id + ",\"order_status\":\"" + status + "\",\"receiver_name\":\"张三\",\"receiver_mobile\":\"13800000000\",\"pay_status\":\"" + pay + "\",\"pay_type\":\"2\","
                + "\"created_at\":\"2026-12-01 10:00:00\",\"confirm_pay_date\":\"2026-12-01 10:05:00\",\"invoice\":\"\",\"memo\":\"\",\"receiver_zipcode\":\"200000\",\"receiver_addr\":\"某路1号\","
                + "\"receiver_province\":\"上海\",\"receiver_area\":\"上海市-黄浦区\",\"deliver_pay\":\"1000\",\"had_pay\":\"10900\",\"total_pay\":\"10900\","
                + "\"item_list\":[{\"item_code\":\"" + sku + "\",\"item_name\":\"T-shirt\",\"item_quantity\":\"2\",\"item_price\":\"4950\"}]}";
        }

        private static string LfTrades(params string[] trades)
        {
            // Wraps the trades in one order_response page with code 0.
            return "{\"order_response\":{\"code\":\"0\",\"orders\":[" + string.Join(",", trades) + "]}}";
        }

        /// <summary>
        /// Queued after a page of trades, this code-1 reply answers the next page request, and the
        /// Download test sees the paging stop there.
        /// </summary>
        private const string LfNone = "{\"code_msg_response\":{\"code\":\"1\",\"msg\":\"无结果\"}}";

        // The form a Lefeng or Beibei call posted.
        private static NameValueCollection Form(JObject call)
        {
            // ParseQueryString decodes the URL-encoded fields; a field the job did not post reads
            // as null, which the SKU download test relies on for p_id.
            return System.Web.HttpUtility.ParseQueryString((string)call["body"]);
        }

        // An ERP order made before for the mall's order deal: its status and express number.
        private static string ErpOrder(string site, string deal, string stat, string express = null)
        {
            // GenNewUnionMallOrderID makes the ERP order; the update then sets its status (ohstat)
            // and express number (ohtinv).
            string id = OrderManager.Instance.GenNewUnionMallOrderID();
            // The cast to object lets ?? pick DBNull.Value, so an order made without an express
            // number stores SQL NULL.
            Exec("update esordh set ohstat = @s, ohtinv = @t where ohtxnt = @id", "@s", stat, "@t", (object)express ?? DBNull.Value, "@id", id);
            // CREFE holds the mall's order id and CFROM the site; the Cancel, Completed and
            // ReCompleted tests use this pair to tie a mall trade to this ERP order.
            OrderManager.Instance.SaveOrderPropertye(id, "CREFE", deal);
            OrderManager.Instance.SaveOrderPropertye(id, "CFROM", site);
            return id;
        }

        // A mall's order id (one Random: two made at once may give the same numbers).
        private static readonly Random Numbers = new Random();

        /// <summary>
        /// Random.Next excludes its upper bound, so every deal is a nine-digit number from
        /// 100000000 to 999999998.
        /// </summary>
        private static string NewDeal()
        {
            return Numbers.Next(100000000, 999999999).ToString();
        }

        [Fact]
        public void LefengDownloadSavesTheWaitingTradeAsAnErpOrderAndMailsOneNotPaid()
        {
            // The second trade is not paid (pay_status 1): mailed, not saved.
            string id = NewDeal(), unpaid = NewDeal(), sku = NewSku();
            // Both trades come in one page, and LfNone answers the request for the page after it.
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(id, sku), LfTrade(unpaid, sku, "3", "1")), LfNone);

            // Run executes the job as a queue row of site, object and method; its Status is "Y"
            // when the row succeeds and "F" when it fails.
            JobRun run = Run("LEFENG", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string order = OrderManager.Instance.GetGenedOrderID("LEFENG", id);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", order);
            // The item price of 4950 cents is saved as the unit price 49.5, with quantity 2.
            Assert.Equal(new object[] { sku, 2, 49.5m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            // GetGenedOrderID returns an empty string when no ERP order was made for the deal.
            Assert.Equal("", OrderManager.Instance.GetGenedOrderID("LEFENG", unpaid));
            Assert.Contains(run.Mails, m => m.StartsWith("LEFENG拉单出错") && m.Contains(unpaid) && m.Contains("支付状态有异常"));
            // The waiting trades, then the held ones (Cancel).
            Assert.Equal(new[] { "3", "3", "4" }, run.CallsTo("lefeng.trades.sold.get").Select(c => Form(c)["order_status"]));
        }

        [Fact]
        public void LefengDownloadSavesATradeWhoseItemHasNoCodeAndAShortName()
        {
            string id = NewDeal();
            // The only item has an empty item_code.
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(id, "")), LfNone);

            JobRun run = Run("LEFENG", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // With no item code, the ERP line stores the item name "T-shirt" as its SKU.
            Assert.Equal("T-shirt", Scalar("select odskun from esordd where odtxnt = @id", "@id", OrderManager.Instance.GetGenedOrderID("LEFENG", id)));
        }

        [Fact]
        public void LefengCancelHoldsTheShippedOrderOfAHeldTradeAndMailsToRecallIt()
        {
            // The ERP order already has status "Y", and the mall reports its trade as held
            // (order_status 4).
            string id = NewDeal(), order = ErpOrder("LEFENG", id, "Y");
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(id, NewSku(), "4")), LfNone);

            JobRun run = Run("LEFENG", "Order", "Cancel");

            Assert.Equal("Y", run.Status);
            // The Cancel job records both a CANCL and an HBACK property on the ERP order, and its
            // mail names that order.
            Assert.NotNull(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CANCL'", "@id", order));
            Assert.NotNull(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'HBACK'", "@id", order));
            Assert.Contains(run.Mails, m => m.StartsWith("LEFENG订单挂起") && m.Contains(order) && m.Contains("马上撤件"));
        }

        [Fact]
        public void LefengCompletedConfirmsTheShipmentWithTheExpressCompanyAndNumber()
        {
            string id = NewDeal(), order = ErpOrder("LEFENG", id, "Y", "SF12345678");
            // SLEND holds the ERP express company code; for "SFE" the confirmation carries
            // deliver_id "2", and for "STO" in the next test it carries "1".
            OrderManager.Instance.SaveOrderPropertye(order, "SLEND", "SFE");
            Lf("lefeng.logistics.confirm", "{\"send_goods_response\":{\"code\":\"0\"}}");

            JobRun run = Run("LEFENG", "Order", "Completed", order);

            Assert.Equal("Y", run.Status);
            NameValueCollection sent = Form(run.CallsTo("lefeng.logistics.confirm").Single());
            // The order_id is the mall's deal read back from the order, not the ERP id that was
            // passed to the job; carriage_no is the ERP express number.
            Assert.Equal(new[] { id, "2", "SF12345678" }, new[] { sent["order_id"], sent["deliver_id"], sent["carriage_no"] });
            Assert.Contains("标记发货成功|", run.Log);
        }

        [Fact]
        public void LefengReCompletedConfirmsAgainTheWaitingTradesShippedInTheErp()
        {
            string id = NewDeal(), order = ErpOrder("LEFENG", id, "Y", "ST87654321"), waiting = NewDeal();
            // The second trade's ERP order has status "B", so only the "Y" order is confirmed,
            // which the Single below requires.
            ErpOrder("LEFENG", waiting, "B");
            OrderManager.Instance.SaveOrderPropertye(order, "SLEND", "STO");
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(id, NewSku()), LfTrade(waiting, NewSku())), LfNone);
            Lf("lefeng.logistics.confirm", "{\"send_goods_response\":{\"code\":\"0\"}}");

            JobRun run = Run("LEFENG", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            // The job parameter "x" is not an order id: ReCompleted works from the listed waiting
            // trades instead.
            NameValueCollection sent = Form(run.CallsTo("lefeng.logistics.confirm").Single());
            Assert.Equal(new[] { id, "1", "ST87654321" }, new[] { sent["order_id"], sent["deliver_id"], sent["carriage_no"] });
        }

        [Fact]
        public void LefengDownLoadComplateAsksForTheCompletedTrades()
        {
            Lf("lefeng.trades.sold.get", LfTrades(LfTrade(NewDeal(), NewSku(), "8")), LfNone);

            JobRun run = Run("LEFENG", "Order", "DownLoadComplate");

            Assert.Equal("Y", run.Status);
            // Two requests at status 8: the first gets the trade page and the second gets LfNone.
            Assert.Equal(new[] { "8", "8" }, run.CallsTo("lefeng.trades.sold.get").Select(c => Form(c)["order_status"]));
        }

        [Fact]
        public void LefengGetLogisticsAsksForTheExpressCompanies()
        {
            Lf("lefeng.logistics.companies.get", "{\"logistics_companies_response\":{\"code\":\"0\"}}");

            JobRun run = Run("LEFENG", "Order", "GetLogistics");

            Assert.Equal("Y", run.Status);
            // The call is checked only for posting format=json.
            Assert.Equal("json", Form(run.CallsTo("lefeng.logistics.companies.get").Single())["format"]);
        }

        [Fact]
        public void LefengCallRefusedForAnExpiredTokenIsSentAgainWithTheNewToken()
        {
            // The current token is kept so the finally block can restore the shared static setting
            // for later tests.
            string token = LEFENG.LEFENGSetting.access_token, fresh = "T" + NewDeal();
            // The first reply refuses the call with the expired-token message; the second answers
            // the retried call.
            Lf("lefeng.logistics.companies.get", "{\"code_msg_response\":{\"code\":\"1\",\"msg\":\"access_token已经过期\"}}", "{\"logistics_companies_response\":{\"code\":\"0\"}}");
            // The token endpoint has no method field, so its reply is queued under "_"; it returns
            // the fresh access token and a refresh token.
            Answer(Lefeng, "/open/token", "_", "{\"access_token\":\"" + fresh + "\",\"refresh_token\":\"R" + NewDeal() + "\"}");

            JobRun run;
            // The finally block runs even when the job throws, so a failing run cannot leave the
            // fresh token in the setting.
            try { run = Run("LEFENG", "Order", "GetLogistics"); }
            finally { LEFENG.LEFENGSetting.access_token = token; }

            Assert.Equal("Y", run.Status);
            // Index 1 is the retried call, which must post the token just fetched.
            Assert.Equal(fresh, Form(run.CallsTo("lefeng.logistics.companies.get")[1])["access_token"]);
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
            // GotAPayment and VerifyOrder are given an order id; the other jobs get an empty
            // parameter.
            JobRun run = Run("LEFENG", obj, method, para);

            Assert.Equal("F", run.Status);
            // Log lines end with "|" and the line's status, so "|F" marks the failed step carrying
            // the NotSupportedException message.
            Assert.Contains(run.Log, l => l.Contains("Specified method is not supported") && l.EndsWith("|F"));
        }

        // An ERP style (tag price 299, price 199) with SKUs of colour 01 (红色) in sizes 01 (M) and 02 (L), their stock given.
        private static string Style(int m, int l)
        {
            // Style(m, l) gives SKU style+"0101" stock m and SKU style+"0102" stock l; price 199
            // and tag price 299 are posted as 19900 and 29900 cents.
            string style = NewCode("F", 10);
            Exec("insert into um_style (style, brand, oriprice, price) values (@s, 'KID', 299, 199)", "@s", style);
            // In SQL, || joins strings, so each SKU code is the style followed by colour 01 and
            // the size code.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'M', @m), (@s || '0102', @s, '01', '红色', '02', 'L', @l)",
                "@s", style, "@m", m, "@l", l);
            return style;
        }

        /// <summary>
        /// "{0}" is swapped in with string.Replace, since string.Format would throw on the JSON
        /// braces. The list maps mall SKU S1 to shop SKU 0101 and S2 to 0102, both under product
        /// P7, in a single page.
        /// </summary>
        private const string LfSkuList = "{\"sku_list_response\":{\"msg\":\"成功\",\"total_page\":\"1\",\"item\":[{\"product_id\":\"P7\",\"sku_id\":\"S1\",\"shop_sku_id\":\"{0}0101\"},{\"product_id\":\"P7\",\"sku_id\":\"S2\",\"shop_sku_id\":\"{0}0102\"}]}}";

        private const string MainProduct = @"C:\LeFengfile\MainProduct";

        /// <summary>
        /// libc's rmdir removes the folder by the same name it was created with; it removes only an
        /// empty directory, and its return code is ignored.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int rmdir(string path);

        /// <summary>
        /// Reads the first unskun row for the site and ERP SKU: mall SKU id, mall product id and
        /// ukunum. Rows[0] throws IndexOutOfRangeException when the job wrote no such row.
        /// </summary>
        private static object[] MallIds(string site, string skun)
        {
            return Rows("select ukusku, ukusty, ukunum from unskun where uksite = @site and ukgsku = @k", "@site", site, "@k", skun).Rows[0].ItemArray;
        }

        [Fact]
        public void LefengSkuDownloadKeepsTheMallsSkuAndProductIds()
        {
            string style = NewCode("F", 10);
            Lf("lefeng.item.sku.list", LfSkuList.Replace("{0}", style));

            JobRun run = Run("LEFENG", "Product", "DownloadSku", "ALL");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new object[] { "S2", "P7", "0" }, MallIds("LEFENG", style + "0102"));
            // A null p_id means the field was not posted at all.
            Assert.Null(Form(run.CallsTo("lefeng.item.sku.list")[0])["p_id"]);
        }

        [Fact]
        public void LefengUploadProductAddsTheProductWithItsSkusAndPutsItOnSale()
        {
            // The style in Lefeng's category (its sale properties: colour 大红色, sizes M and L), with a title.
            string style = Style(3, 0), cat = NewDeal();
            // The category row and the style's link to it are what let the upload go ahead;
            // without them the upload stops, as a later test shows.
            Exec("insert into um_category (site, categoryid, categoryname) values ('LEFENG', @c, 'T恤')", "@c", cat);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('LEFENG', @s, @c)", "@s", style, "@c", cat);
            Exec("insert into um_property (site, categoryid, propertyid, propertyname, issalesproperty, iscolorproperty, sortorder) values"
                + " ('LEFENG', @c, 'C9', '大红色', 'Y', 'Y', 1), ('LEFENG', @c, 'Z1', 'M', 'Y', 'N', 2), ('LEFENG', @c, 'Z2', 'L', 'Y', 'N', 3)", "@c", cat);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('LEFENG', @s, 'Title', '童装T恤')", "@s", style);
            // Each step of the upload gets one reply: product.add returns product P7, sku.add adds
            // the second SKU, sku.list maps shop SKUs to mall SKU ids, product.up puts P7 on sale,
            // and image.upload answers every photo.
            Lf("lefeng.item.product.add", "{\"product_vo_response\":{\"code\": \"0\",\"msg\": \"成功\",\"product_vo\":{\"id\":\"P7\"}}}");
            Lf("lefeng.item.sku.add", "{\"sku_vo_response\":{\"message\": \"成功\",\"pid\":\"P7\"}}");
            Lf("lefeng.item.sku.list", LfSkuList.Replace("{0}", style));
            Lf("lefeng.item.product.up", "{\"common_response\":{\"code\": \"0\",\"msg\": \"成功\"}}");
            Lf("lefeng.item.image.upload", "{\"common_response\":{\"code\": \"0\",\"msg\": \"成功\"}}");
            // Photos gives the style two colour-01 shots named as shown: one with 3 in the fourth
            // field and one with 1.
            Photos(@"\\fileserver.example\productphoto", style, "01_2_0_3_0800_0800_B2C.jpg", "01_2_0_1_0800_0800_B2C.jpg");

            // The machine's photo folder: Mono makes its Windows path one name, that the build's globs can't take.
            System.IO.Directory.CreateDirectory(MainProduct);
            JobRun run;
            try { run = Run("LEFENG", "Product", "UploadProduct", style); }
            finally { rmdir(MainProduct); }

            Assert.Equal("Y", run.Status);
            NameValueCollection add = Form(run.CallsTo("lefeng.item.product.add").Single());
            // sku_value reads quantity§shop SKU§colour property§size property: stock 3 for size M
            // gives "3§…0101§C9§Z1". The prices go in cents, and 4708225 is the brand id the job
            // posts.
            Assert.Equal(new[] { cat, style, "童装T恤", "4708225", "19900", "29900", "3§" + style + "0101§C9§Z1" },
                new[] { add["p_directory_id"], add["p_shop_product_id"], add["name"], add["p_brand_id"], add["lefeng_price"], add["market_price"], add["sku_value"] });
            // The first SKU travels with product.add, and sku.add carries the second (stock 0,
            // size L, Z2).
            Assert.Equal("0§" + style + "0102§C9§Z2", Form(run.CallsTo("lefeng.item.sku.add").Single())["sku_value"]);
            // After the upload, the SKU list download records mall SKU S1 and product P7 for the
            // first SKU.
            Assert.Equal(new object[] { "S1", "P7", "0" }, MallIds("LEFENG", style + "0101"));
            Assert.Equal("P7", Form(run.CallsTo("lefeng.item.product.up").Single())["p_id"]);
            // Each SKU's colour photos: the special shot, the cut shot, then every shot of the colour again.
            string[] images = run.CallsTo("lefeng.item.image.upload").Select(c => string.Join("|", System.Text.RegularExpressions.Regex.Matches((string)c["body"], "name=\"(?:sku_id|image_name)\"\r\n.*\r\n\r\n(.*)\r\n|filename=\"(.*)\"")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value))).ToArray();
            // The regex takes the value of each sku_id or image_name multipart field, or a
            // filename="..." attribute; one of the two groups is always empty, so their
            // concatenation gives "S1|1|01_2_0_3_….jpg".
            Assert.Equal(new[] { "S1|1|01_2_0_3_0800_0800_B2C.jpg", "S1|2|01_2_0_1_0800_0800_B2C.jpg" }, images.Take(2));
            // Substring(5) drops a prefix like "S1|1|"; the two later shots are compared sorted
            // because their order is not checked.
            Assert.Equal(new[] { "01_2_0_1_0800_0800_B2C.jpg", "01_2_0_3_0800_0800_B2C.jpg" }, images.Skip(2).Take(2).Select(i => i.Substring(5)).OrderBy(f => f));
            // Eight uploads in all, four for each SKU, since both SKUs are colour 01 and share its
            // photos.
            Assert.Equal(new[] { 8, 4 }, new[] { images.Length, images.Count(i => i.StartsWith("S2|")) });
        }

        [Fact]
        public void LefengUploadProductSendsAPriceWithCentsAsItIs()
        {
            string style = Style(3, 0), cat = NewDeal();
            // A price of 199.50 must become 19950 cents.
            Exec("update um_style set price = 199.50 where style = @s", "@s", style);
            Exec("insert into um_category (site, categoryid, categoryname) values ('LEFENG', @c, 'T恤')", "@c", cat);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('LEFENG', @s, @c)", "@s", style, "@c", cat);
            Exec("insert into um_property (site, categoryid, propertyid, propertyname, issalesproperty, iscolorproperty, sortorder) values"
                + " ('LEFENG', @c, 'C9', '大红色', 'Y', 'Y', 1), ('LEFENG', @c, 'Z1', 'M', 'Y', 'N', 2)", "@c", cat);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('LEFENG', @s, 'Title', '童装T恤')", "@s", style);
            // The mall refuses the product, so the run stops after the first call, and only that
            // call's form is checked.
            Lf("lefeng.item.product.add", "{\"code_msg_response\":{\"code\":\"1\",\"msg\":\"类目错误\"}}");

            JobRun run = Run("LEFENG", "Product", "UploadProduct", style);

            NameValueCollection add = Form(run.CallsTo("lefeng.item.product.add").Single());
            // The tag price of 299 is still sent as 29900.
            Assert.Equal(new[] { "19950", "29900" }, new[] { add["lefeng_price"], add["market_price"] });
        }

        [Fact]
        public void LefengUploadProductOfAStyleWithoutCategoryStopsAndMails()
        {
            string style = Style(1, 1);

            // This style has no um_stylecategory row for LEFENG.
            JobRun run = Run("LEFENG", "Product", "UploadProduct", style);

            Assert.Contains(style + "没有选择乐蜂网Category|F", run.Log);
            Assert.Contains(run.Mails, m => m.StartsWith("乐峰 更新商品" + style));
            // The job stops before any HTTP call is made.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void LefengStockJobSendsEachSkusStockLessTheBufferAndLogsIt()
        {
            // Stock 5 and 1 less the buffer of 2: 3 and 0; the mall refuses the second.
            string style = Style(5, 1);
            // Two replies, one for each SKU in order: the first accepted, the second refused.
            Lf("lefeng.item.quantity.update", "{\"inventory_response\":{\"code\":\"0\"}}", "{\"inventory_response\":{\"code\":\"1\",\"msg\":\"失败\"}}");

            JobRun run = Run("LEFENG", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // outerid_quantities is "SKU:quantity"; stock 1 less the buffer of 2 is sent as 0, not
            // −1.
            Assert.Equal(new[] { style + "0101:3", style + "0102:0" }, run.CallsTo("lefeng.item.quantity.update").Select(c => Form(c)["outerid_quantities"]));
            // Channel 44 holds the Lefeng rows of um_invylog, one per SKU, with the quantity sent
            // and the mall's outcome as Y or F.
            DataTable log = Rows("select qty, status from um_invylog where channel = 44 and skun like @s || '%' order by skun", "@s", style);
            Assert.Equal(new object[] { 3, "Y", 0, "F" }, log.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            Assert.Contains(run.Mails, m => m.StartsWith("LEFENG更新库存出错") && m.Contains(style + "0102"));
        }

        [Fact]
        public void LefengPriceJobSendsEachSkusPriceAndTheTagPriceInCents()
        {
            string style = Style(1, 1);
            Lf("lefeng.item.price.update", "{\"price_update_response\":{\"code\":\"0\"}}");

            // UpdatePrice posts each SKU on its own, with the price and the tag price both in
            // cents.
            JobRun run = Run("LEFENG", "Product", "UpdatePrice", style);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { style + "0101:19900:29900", style + "0102:19900:29900" },
                run.CallsTo("lefeng.item.price.update").Select(c => Form(c)).Select(f => f["sku_outer_ids"] + ":" + f["lefeng_prices"] + ":" + f["market_prices"]));
        }

        [Fact]
        public void LefengUpdatepricesLogsAndMailsThePriceTheMallRefuses()
        {
            string style = Style(1, 1);
            // The second SKU's price update is refused.
            Lf("lefeng.item.price.update", "{\"price_update_response\":{\"code\":\"0\"}}", "{\"price_update_response\":{\"code\":\"1\",\"msg\":\"失败\"}}");

            JobRun run = Run("LEFENG", "Product", "Updateprices", style);

            // Updateprices posts only lefeng_prices, without market_prices, one call per SKU.
            Ok(run);
            Assert.Equal(new[] { style + "0101:19900", style + "0102:19900" }, run.CallsTo("lefeng.item.price.update").Select(c => Form(c)).Select(f => f["sku_outer_ids"] + ":" + f["lefeng_prices"]));
            Assert.Contains(run.Log, l => l.StartsWith("更新:" + style + "0101成功") && l.EndsWith("|"));
            Assert.Contains(run.Log, l => l.StartsWith("更新:" + style + "0102失败") && l.EndsWith("|F"));
            Assert.Contains(run.Mails, m => m.StartsWith("LEFENG更新价格出错") && m.Contains(style + "0102"));
        }

        [Fact]
        public void LefengDescJobSendsTheStylesDescriptionToItsProduct()
        {
            string style = NewCode("F", 10);
            Exec("insert into um_stylelang (style, lang, styledesc) values (@s, 'CN', '纯棉')", "@s", style);
            // This unskun row gives the style the mall product id P7 in ukusty, with an empty SKU
            // id.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values ('LEFENG', @s, @s, '', 'P7')", "@s", style);
            Lf("lefeng.item.product.update", "{\"product_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("LEFENG", "Product", "UpdateDesc", style);

            Assert.Equal("Y", run.Status);
            NameValueCollection sent = Form(run.CallsTo("lefeng.item.product.update").Single());
            Assert.Equal("P7", sent["p_id"]);
            // The description comes from the style's CN styledesc in um_stylelang.
            Assert.Contains("纯棉", sent["description"]);
            Assert.Contains("更新" + style + "内页成功|", run.Log);
        }

        [Fact]
        public void LefengCategoryDownloadKeepsTheShopsCategoriesUnderTheirParents()
        {
            string top = NewCode("D", 8), child = NewCode("D", 8);
            // Top categories come from shop_direcory_vos, and each item lists the child_directory
            // entries under its pid.
            Lf("lefeng.item.init.directory", "{\"directory_response\":{\"shop_direcory_vos\":[{\"id\":\"" + top + "\",\"name\":\"上衣\"}],"
                + "\"item\":[{\"pid\":\"" + top + "\",\"child_directory\":[{\"id\":\"" + child + "\",\"name\":\"T恤\"}]}]}}");

            JobRun run = Run("LEFENG", "Category", "DownLoad");

            Assert.Equal("Y", run.Status);
            // categorytype 1 marks the shop's own categories; ordering by parentid puts the top
            // one, whose parent is empty, first.
            DataTable cats = Rows("select categoryid, categoryname, parentid from um_category where site = 'LEFENG' and categorytype = 1 and categoryid in (@a, @b) order by parentid", "@a", top, "@b", child);
            // The top category gets an empty parentid, and the child gets the top one's id.
            Assert.Equal(new object[] { top, "上衣", "", child, "T恤", top }, cats.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
        }

        // Beibei's open API: one gateway, its calls told apart by their method field.
        private const string Beibei = "api.open.beibei.com", Gateway = "/outer_api/out_gateway/route.html";

        private static void Bb(string method, params string[] bodies)
        {
            // Like Lf, the Beibei gateway is one URL, and replies are queued per method field.
            Answer(Beibei, Gateway, method, bodies);
        }

        // A page of Beibei's order (or refund) list: count 0 ends the paging.
        private static string BbList(params string[] rows)
        {
            // count equals the number of rows, so BbList() gives count 0 and ends the paging; the
            // Download test sees pages 1 and 2 requested.
            return "{\"success\":true,\"count\":" + rows.Length + ",\"data\":[" + string.Join(",", rows) + "]}";
        }

        // beibei.outer.trade.order.detail.get of an order of two units of the SKU (89 each) and 10 freight.
        private static string BbDetail(string sku, string status = "1", string total = "188.00")
        {
            // The line's total_fee of 178 for 2 units is 89 each; 178 plus shipping 10 equals the
            // order total of 188, the sum the job checks. The nick holds an apostrophe.
            return "{\"success\":true,\"data\":{\"user\":\"bb@example.com\",\"nick\":\"bb'one\",\"receiver_name\":\"李四\",\"remark\":\"\",\"status\":\"" + status + "\","
                + "\"create_time\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\",\"receiver_address\":\"上海 上海市 黄浦区 某路1号\",\"receiver_phone\":\"13900000000\","
                + "\"total_fee\":\"" + total + "\",\"shipping_fee\":\"10.00\",\"item\":[{\"total_fee\":\"178.00\",\"num\":\"2\",\"outer_id\":\"" + sku + "\",\"sku_id\":\"77\"}]}}";
        }

        [Fact]
        public void BeibeiDownloadSavesTheListedOrderAsAnErpOrder()
        {
            string oid = NewDeal(), sku = NewSku();
            // One order on page 1, then an empty page 2.
            Bb("beibei.outer.trade.order.get", BbList("{\"oid\":\"" + oid + "\"}"), BbList());
            Bb("beibei.outer.trade.order.detail.get", BbDetail(sku));

            JobRun run = Run("BEIBEI", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string order = OrderManager.Instance.GetGenedOrderID("BEIBEI", oid);
            // The unit price is the line total divided by the quantity: 178 / 2 = 89.
            Assert.Equal(new object[] { sku, 2, 89m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", order).Rows.Cast<DataRow>().Single().ItemArray);
            // The apostrophe in the nick is saved as a space in the UNAME property.
            Assert.Equal("bb one", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'UNAME'", "@id", order));
            Assert.Equal(oid, Form(run.CallsTo("beibei.outer.trade.order.detail.get").Single())["oid"]);
            // The list is paged by page_no until a page comes back with count 0.
            Assert.Equal(new[] { "1", "2" }, run.CallsTo("beibei.outer.trade.order.get").Select(c => Form(c)["page_no"]));
        }

        [Fact]
        public void BeibeiOrderDetailWhoseTotalIsNotItsLinesAndFreightIsMailedNotSaved()
        {
            string oid = NewDeal();
            // A total of 190 against 178 + 10 = 188 fails the amount check.
            Bb("beibei.outer.trade.order.detail.get", BbDetail(NewSku(), "1", "190.00"));

            JobRun run = Run("BEIBEI", "Order", "DownLoadTradeDetailNew", oid);

            Assert.Equal("Y", run.Status);
            Assert.Equal("", OrderManager.Instance.GetGenedOrderID("BEIBEI", oid));
            Assert.Contains(run.Mails, m => m.StartsWith("BEIBEI 提取订单出错") && m.Contains(oid + " 金额不对"));
        }

        [Fact]
        public void BeibeiOrderDetailWhoseLineDoesNotDivideByItsQuantityIsSaved()
        {
            string oid = NewDeal();
            // The replacements make one line of 1.00 for 3 units and shipping 0.00, with a total
            // of 1.00: the sum matches even though 1.00 / 3 is not a whole number of cents.
            Bb("beibei.outer.trade.order.detail.get", BbDetail(NewSku(), "1", "1.00").Replace("\"shipping_fee\":\"10.00\"", "\"shipping_fee\":\"0.00\"").Replace("\"total_fee\":\"178.00\",\"num\":\"2\"", "\"total_fee\":\"1.00\",\"num\":\"3\""));

            JobRun run = Run("BEIBEI", "Order", "DownLoadTradeDetailNew", oid);

            Assert.Equal("Y", run.Status);
            Assert.NotEqual("", OrderManager.Instance.GetGenedOrderID("BEIBEI", oid));
        }

        // An ERP order of a Beibei order shipped by SF express.
        private static string BbShipped(string oid, string stat = "Y")
        {
            // An order shipped with express number SF7654321 and SLEND "SFE", which the ship call
            // posts as company "shunfeng".
            string order = ErpOrder("BEIBEI", oid, stat, "SF7654321");
            OrderManager.Instance.SaveOrderPropertye(order, "SLEND", "SFE");
            return order;
        }

        [Fact]
        public void BeibeiCompletedShipsTheOrderWithTheExpressCompanyAndNumber()
        {
            string oid = NewDeal(), order = BbShipped(oid);
            Bb("beibei.outer.trade.order.detail.get", BbDetail(NewSku()));
            Bb("beibei.outer.trade.logistics.ship", "{\"success\":true}");

            JobRun run = Run("BEIBEI", "Order", "Completed", order);

            Assert.Equal("Y", run.Status);
            NameValueCollection sent = Form(run.CallsTo("beibei.outer.trade.logistics.ship").Single());
            // oid is the Beibei order id, company comes from the SLEND code, and out_sid is the
            // ERP express number.
            Assert.Equal(new[] { oid, "shunfeng", "SF7654321" }, new[] { sent["oid"], sent["company"], sent["out_sid"] });
            Assert.Contains("BEIBEIOrder Completed(" + order + ")执行成功!|", run.Log);
        }

        [Fact]
        public void BeibeiCompletedShipsTheOrderWhenTheMallCannotTellItsStatus()
        {
            string oid = NewDeal(), order = BbShipped(oid);
            // An unsuccessful detail reply does not stop the shipment.
            Bb("beibei.outer.trade.order.detail.get", "{\"success\":false}");
            Bb("beibei.outer.trade.logistics.ship", "{\"success\":true}");

            JobRun run = Run("BEIBEI", "Order", "Completed", order);

            Assert.Equal("Y", run.Status);
            Assert.Equal(oid, Form(run.CallsTo("beibei.outer.trade.logistics.ship").Single())["oid"]);
        }

        [Fact]
        public void BeibeiReCompletedShipsTheListedOrdersShippedInTheErp()
        {
            string oid = NewDeal(), waiting = NewDeal();
            BbShipped(oid);
            // The second order's ERP status is "B", so it is listed but not shipped.
            BbShipped(waiting, "B");
            Bb("beibei.outer.trade.order.get", BbList("{\"oid\":\"" + oid + "\"}", "{\"oid\":\"" + waiting + "\"}"), BbList());
            Bb("beibei.outer.trade.order.detail.get", BbDetail(NewSku()));
            Bb("beibei.outer.trade.logistics.ship", "{\"success\":true}");

            JobRun run = Run("BEIBEI", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            // Only the order whose ERP status is "Y" is shipped.
            Assert.Equal(oid, Form(run.CallsTo("beibei.outer.trade.logistics.ship").Single())["oid"]);
        }

        [Fact]
        public void BeibeiRefundOrderMarkNotesEachRefundOfTheOrder()
        {
            string oid = NewDeal();
            // One refund on page 1 and an empty page 2; its iid and title end up in the remark.
            Bb("beibei.outer.refunds.get", BbList("{\"oid\":\"" + oid + "\",\"id\":\"1\",\"iid\":\"R9\",\"title\":\"T恤\"}"), BbList());

            JobRun run = Run("BEIBEI", "Order", "RefundOrderMark");

            Assert.Equal("Y", run.Status);
            // The remark joins a fixed text, the refund's iid and the item title.
            Assert.Equal("顾客申请退款 退款单号:R9 宝贝名称:T恤", Scalar("select remark from um_refundorder where site = 'BEIBEI' and tradeid = @t", "@t", oid));
        }

        [Fact]
        public void BeibeiGetExpressCompanyAsksForTheCompaniesWithASignedCall()
        {
            Bb("beibei.outer.logistics.company.get", "{\"success\":true,\"data\":[]}");

            JobRun run = Run("BEIBEI", "Order", "getExpressCompany");

            Assert.Equal("Y", run.Status);
            NameValueCollection sent = Form(run.CallsTo("beibei.outer.logistics.company.get").Single());
            // The session is the key from the settings, posted with format and version.
            Assert.Equal(new[] { "json", "1.0", "YOUR_SESSION_KEY" }, new[] { sent["format"], sent["version"], sent["session"] });
            // The sign is checked only as 32 uppercase hex digits.
            Assert.Matches("^[0-9A-F]{32}$", sent["sign"]);
        }

        // A Beibei item of the style with its SKUs (the SKU ids K + the shop's code).
        private static string BbItem(string style, params string[] skus)
        {
            // The mall item id is "I" + style and its goods_num is the style; each SKU's mall id
            // is "K" plus the shop code, and outer_id is the shop code itself.
            return "{\"iid\":\"I" + style + "\",\"goods_num\":\"" + style + "\",\"sku\":[" + string.Join(",", skus.Select(k => "{\"id\":\"K" + k + "\",\"outer_id\":\"" + k + "\"}")) + "]}";
        }

        [Fact]
        public void BeibeiSkuDownloadKeepsTheItemsOfTheWarehouseThenOfTheShelves()
        {
            string style = Style(5, 0), stored = style + "0101", onSale = style + "0102";
            // The warehouse list holds size 0101 and the on-sale list holds size 0102; each list
            // is a single page.
            Bb("beibei.outer.item.warehouse.get", BbList(BbItem(style, stored)));
            Bb("beibei.outer.item.onsale.get", BbList(BbItem(style, onSale)));

            JobRun run = Run("BEIBEI", "Product", "DownloadSku");

            Assert.Equal("Y", run.Status);
            // Under site "62", warehouse SKUs get ukunum "1" and on-sale SKUs get "0", each with
            // its K id and the item id.
            Assert.Equal(new object[] { "K" + stored, "I" + style, "1" }, MallIds("62", stored));
            Assert.Equal(new object[] { "K" + onSale, "I" + style, "0" }, MallIds("62", onSale));
            // A style-level row under "BEIBEI" holds the item id that UpdateOnhand later posts as
            // iid.
            Assert.Equal("I" + style, MallIds("BEIBEI", style)[0]);

            // UpdateOnhand of the style then sends its stock to the item kept.
            Bb("beibei.outer.item.get", "{\"success\":true,\"data\":{\"iid\":\"I" + style + "\",\"goods_num\":\"" + style + "\",\"skus\":[{\"outer_id\":\"" + stored + "\",\"hold_num\":\"0\"}]}}");
            // beibei.outer.item.get returns the item's SKUs and their held quantities, and
            // qty.update accepts each update.
            Bb("beibei.outer.item.qty.update", "{\"success\":true}");
            run = Run("BEIBEI", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "I" + style }, run.CallsTo("beibei.outer.item.qty.update").Select(c => Form(c)["iid"]));
        }

        [Fact]
        public void BeibeiStockJobSendsTheStockLessBufferAndHoldAndZeroForSkusTheErpHasNot()
        {
            // Stock 5 less the buffer of 3 and the 1 the mall holds: 1; the mall's other SKU is no ERP SKU: 0.
            string style = Style(5, 0), sku = style + "0101", other = NewCode("B", 14);
            // SKU 0102 gets status 'N' and is not in the mall's SKU list, so no update names it.
            Exec("update um_skun set status = 'N' where skun = @k", "@k", style + "0102");
            // The unskun row ties the ERP SKU to mall item I7.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusty) values ('BEIBEI', @k, @s, 'I7')", "@k", sku, "@s", style);
            Bb("beibei.outer.item.get", "{\"success\":true,\"data\":{\"iid\":\"I7\",\"goods_num\":\"" + style + "\",\"skus\":[{\"outer_id\":\"" + sku + "\",\"hold_num\":\"1\"},{\"outer_id\":\"" + other + "\",\"hold_num\":\"0\"}]}}");
            Bb("beibei.outer.item.qty.update", "{\"success\":true}");

            JobRun run = Run("BEIBEI", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // 5 − 3 − 1 = 1 for the ERP SKU; the mall's SKU with no ERP SKU behind it is sent 0.
            Assert.Equal(new[] { "I7:" + sku + ":1", "I7:" + other + ":0" }, run.CallsTo("beibei.outer.item.qty.update").Select(c => Form(c)).Select(f => f["iid"] + ":" + f["outer_id"] + ":" + f["qty"]));
            // Channel 62 logs the quantity sent for the SKU and the outcome "Y".
            Assert.Equal(new object[] { 1, "Y" }, Rows("select qty, status from um_invylog where channel = 62 and skun = @k", "@k", sku).Rows[0].ItemArray);
        }
    }
}
