/*
 * Runs the Suning sync jobs end to end, both the store (site SUNING) and the shop (site
 * SUNINGSOP), and checks what each job sends and what it writes to the database. Each test first
 * seeds ERP rows through TestDb helpers and queues open-platform answers with Sn. It then starts
 * one job through TestRun.Run and reads back the JobRun: its status, log, mails and recorded
 * calls. The private helpers build answer bodies, pull out the request bodies that went to Suning,
 * and read or write the mapping, stock and order tables the jobs use. Because queued answers are
 * consumed in call order, each test must queue them in exactly the order the job makes its calls.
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
    /// The jobs of Suning, its own store (SuNingOS*, site SUNING) and the shop (SuNingSOP*, site SUNINGSOP),
    /// run from the start against the stand-ins. Suning's calls name their API in a header, so they all
    /// share the key "_" of the open platform: its answers are given in the order of the calls.
    /// </summary>
    public class SuningJobTests
    {
        /// <summary>
        /// Every open-platform call goes to one host and path under the single key "_", so these
        /// bodies are served strictly in the order the job calls; a missing or extra answer shifts
        /// every later one.
        /// </summary>
        private static void Sn(params string[] bodies)
        {
            Answer("open.suning.com", "/api/http/sopRequest", "_", bodies);
        }

        // An answer of the open platform: one page, its body node biz holding json.
        private static string Ok(string biz, string json)
        {
            // pageTotal is "1", so a job that pages through results stops after this one page.
            return "{\"sn_responseContent\":{\"sn_head\":{\"pageTotal\":\"1\"},\"sn_body\":{\"" + biz + "\":" + json + "}}}";
        }

        /// <summary>
        /// A refusal of the open platform that puts the same text in error_code and error_msg, so a
        /// test can find the code in either the log or the mail.
        /// </summary>
        private static string Err(string code)
        {
            return "{\"sn_responseContent\":{\"sn_error\":{\"error_code\":\"" + code + "\",\"error_msg\":\"" + code + "\"}}}";
        }

        // The bodies that Suning received, in order.
        private static string[] Sent(JobRun run)
        {
            // Only calls to the open-platform host count; POS calls to the local host are left
            // out, so indexes into this array follow the order of the Suning calls alone.
            return run.Calls.Where(c => (string)c["host"] == "open.suning.com").Select(c => (string)c["body"]).ToArray();
        }

        // The row closed "Y"; else its log tells why.
        private static void Done(JobRun run)
        {
            // Asserting on status "Y" with the joined log as the message shows the job's own
            // account of why it failed.
            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
        }

        // ukusku/ukusty/ukunum kept for an ERP code on a site.
        private static string Kept(string site, string code)
        {
            // Reads the first mapping row of unskun for the site and ERP code.
            DataTable dt = Rows("select ukusku, ukusty, ukunum from unskun where uksite = @site and ukgsku = @code", "@site", site, "@code", code);
            // Gives null when the code is not mapped, so an assertion tells "not kept" apart from
            // "kept with empty fields"; an empty column shows as nothing between the slashes, as
            // in "P…//1".
            return dt.Rows.Count == 0 ? null : dt.Rows[0]["ukusku"] + "/" + dt.Rows[0]["ukusty"] + "/" + dt.Rows[0]["ukunum"];
        }

        /// <summary>
        /// The SKU is sliced by position: characters 0–10 are the style, 11–12 the color and 13–14
        /// the size, so it must be at least 15 characters long or Substring throws.
        /// </summary>
        private static void Skun(string sku, int onhand, decimal price = 0)
        {
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand, price) values (@k, @s, @c, @z, @o, @p)",
                "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2), "@o", onhand, "@p", price);
        }

        // An ERP order of the mall with its properties (CFROM the mall, CREFE its order, ...).
        private static string ErpOrder(string status, string expressNo, params string[] props)
        {
            // The order id comes from NewCode with prefix "SN" and length 8, so each call makes a
            // fresh order that does not clash with earlier runs.
            string id = NewCode("SN", 8);
            // ohtinv holds the express number; Completed and ReCompleted read it when they confirm
            // shipping.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @st, @no)", "@id", id, "@st", status, "@no", expressNo);
            // props must come in name/value pairs: an odd count makes props[i + 1] run past the
            // end and throws IndexOutOfRangeException.
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        private static string OrderOf(string site, string deal)
        {
            // Asks the ERP's order manager which order was generated for the site's deal; the
            // tests treat "" as no order saved.
            return Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(site, deal);
        }

        // The store's order detail (suning.selfmarket.order.get): one line of the SKU.
        private static string OsOrder(string sku, string line)
        {
            // saleQty 2.00 with totalAmount 199.80 gives a unit price of 99.9, which the store
            // tests expect in odfpri; orderItemId is the line id the jobs later confirm.
            return Ok("getOrder", "{\"customerName\":\"张三\",\"userName\":\"u1\",\"mobilePhone\":\"13800000000\",\"saleTime\":\"2026-12-01 10:00:00\","
                + "\"address\":\"江苏省南京市玄武区某路1号\",\"provinceName\":\"江苏省\",\"cityName\":\"南京市\",\"districtName\":\"玄武区\",\"orderDetails\":[{\"supplierCmmdtyCode\":\"" + sku
                + "\",\"productCode\":\"P1\",\"orderItemId\":\"" + line + "\",\"productName\":\"T恤\",\"saleQty\":\"2.00\",\"totalAmount\":\"199.80\",\"couponTotalMoney\":\"10\"}]}");
        }

        // The shop's order detail (suning.custom.order.get): one line of the SKU in the place of the codes.
        private static string SopOrder(string sku, string line, string place)
        {
            // The address ends with the line id, so each order gets its own address row that a
            // test can look up; provinceCode and cityCode both carry the place code that
            // um_suningcity maps.
            return Ok("orderGet", "{\"customerName\":\"李四\",\"userName\":\"li@example.com\",\"mobNum\":\"13900000000\",\"orderSaleTime\":\"2026-12-02 09:00:00\","
                + "\"customerAddress\":\"某路" + line + "\",\"provinceCode\":\"" + place + "\",\"cityCode\":\"" + place + "\",\"provinceName\":\"广东省\",\"cityName\":\"广州市\",\"districtName\":\"天河区\",\"orderDetail\":[{\"itemCode\":\"" + sku
                + "\",\"productCode\":\"P2\",\"orderLineNumber\":\"" + line + "\",\"productName\":\"衬衫\",\"saleNum\":\"1\",\"payAmount\":\"90\",\"coupontotalMoney\":\"10\","
                + "\"vouchertotalMoney\":\"5\",\"transportFee\":\"6\"}]}");
        }

        // ---- SuNingOSProduct ----

        [Fact]
        public void OsDownloadProductCodeKeepsTheMallCodesOfEachStyleAndItsSkus()
        {
            // The SKU is the style plus color 01 and size 02.
            string style = NewCode("N"), sku = style + "0102";
            // First answer: the style listed with status "1"; second: the same style with one
            // child SKU, answering the per-style detail query.
            Sn(Ok("queryMylibarybatch", "[{\"itemCode\":\"" + style + "\",\"productCode\":\"P" + style + "\",\"status\":\"1\"}]"),
                Ok("queryMylibary", "[{\"itemCode\":\"" + style + "\",\"childItem\":[{\"itemCode\":\"" + sku + "\",\"productCode\":\"C" + sku + "\"}]}]"));

            JobRun run = Run("SuNingOS", "Product", "DownloadProductCode", "R9001208");

            Done(run);
            // The first call lists the category given as the job's parameter.
            Assert.Contains("\"categoryCode\":\"R9001208\"", Sent(run)[0]);
            // The second call asks by the style code found in the first answer.
            Assert.Contains("\"productName\":\"" + style + "\"", Sent(run)[1]);
            // The style is kept with its product code, an empty ukusty and the status 1 in ukunum.
            Assert.Equal("P" + style + "//1", Kept("SUNING", style));
            // The child SKU row is kept under site "40", with its own product code, the style's
            // product code in ukusty and 0 in ukunum.
            Assert.Equal("C" + sku + "/P" + style + "/0", Kept("40", sku));
        }

        /// <summary>
        /// The first call finds the style listed, so the job goes on to send stock for each of its
        /// SKUs.
        /// </summary>
        [Fact]
        public void OsUpdateOnhandSendsTheStockOfEachSkuOfTheListedStyle()
        {
            string style = NewCode("N"), sku = style + "0102";
            Skun(sku, 7);
            // The style lookup comes first and the inventory update second, which is why the stock
            // body is Sent(run)[1].
            Sn(Ok("queryMylibary", "[{\"itemCode\":\"" + style + "\",\"productCode\":\"P1\"}]"), Ok("modifyFactoryinventory", "{}"));

            JobRun run = Run("SuNingOS", "Product", "UpdateOnhand", style);

            Done(run);
            // 7 less the buffer of 2, sent as it is (invType 2) to the one warehouse.
            Assert.Contains("{\"invType\":\"2\",\"commodityList\":[{\"warehouseCode\":\"00001\",\"inventory\":\"5\",\"supplierCommodity\":\"" + sku + "\"}]}", Sent(run)[1]);
        }

        /// <summary>
        /// A parameter of SKU length is sent straight to the inventory call with no style lookup,
        /// so only one answer is queued.
        /// </summary>
        [Fact]
        public void OsUpdateOnhandOfASkuWithoutStockRowsPutsItsStockToNothing()
        {
            string sku = NewCode("N") + "0102";
            Sn(Ok("modifyFactoryinventory", "{}"));

            JobRun run = Run("SuNingOS", "Product", "UpdateOnhand", sku);

            Done(run);
            // With no um_skun row the stock sent is 0, and Single proves no other call went out.
            Assert.Contains("\"inventory\":\"0\",\"supplierCommodity\":\"" + sku + "\"", Sent(run).Single());
            // The log line for a zeroed SKU ends in "|F", yet the run as a whole still closes "Y".
            Assert.Contains(sku + "在苏宁自营更新库存为0|F", run.Log);
        }

        /// <summary>
        /// A no-result answer means the style is not on Suning; with no category chosen for it, the
        /// job cannot list it, so it logs and mails instead of calling further.
        /// </summary>
        [Fact]
        public void OsUpdateOnhandOfAStyleNotOnSuningListsItAndMailsThatItHasNoCategory()
        {
            string style = NewCode("N");
            // The one answer is the refusal of the style lookup; no other call is expected.
            Sn(Err("biz.handler.data-get:no-result"));

            JobRun run = Run("SuNingOS", "Product", "UpdateOnhand", style);

            Done(run);
            // The style's own log line is marked F while Done still finds the run closed "Y".
            Assert.Contains(style + "没有选择苏宁自营Category|F", run.Log);
            Assert.Contains(run.Mails, m => m.StartsWith("SUNING: itemAdd 没有选择苏宁自营Category") && m.Contains(style));
        }

        /// <summary>
        /// Seeds a style with one SKU in stock, a Suning category for it and five photos at
        /// 1000x1000, so the job takes the full listing path.
        /// </summary>
        [Fact]
        public void OsUpdateOnhandOfAStyleNotOnSuningListsItWithItsPhotos()
        {
            string style = NewCode("N");
            Exec("insert into um_style (style, defaultcolr, oriprice, price) values (@s, '01', 299, 199)", "@s", style);
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'S', 9)", "@s", style);
            // "on conflict do nothing" lets the shared category row survive across runs.
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('SUNING', 'R9001208', '女装', 0) on conflict do nothing");
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('SUNING', @s, 'R9001208')", "@s", style);
            // Photo names encode color, kind and size; the job makes 800x800 copies from these and
            // uploads those.
            Photos(@"\\fileserver.example\productphoto", style, "01_2_0_3_1000_1000.jpg", "01_1_2_1_1000_1000.jpg", "01_1_2_2_1000_1000.jpg", "01_1_2_3_1000_1000.jpg", "01_1_2_4_1000_1000.jpg");
            // Suning's answers in turn: the style is not there; the five pictures of the style, the category's modules, the SKU's picture; the listing.
            string[] pics = Enumerable.Range(1, 6).Select(i => Ok("addNPic", "{\"picUrl\":\"http://uimgproxy.suning.cn/p" + i + ".jpg\"}")).ToArray();
            // Nine answers in total: one refusal, five picture uploads, one module template, one
            // SKU picture and one listing.
            Sn(new[] { Err("biz.handler.data-get:no-result") }.Concat(pics.Take(5)).Concat(new[] { Ok("getModuleTemplet", "{\"module\":[]}"), pics[5], Ok("addItem", "{\"applyCode\":\"A1\"}") }).ToArray());

            // The main picture, made on the share from the model's photo, is opened by System.Drawing.
            JobRun run = RunDrawing(() => Run("SuNingOS", "Product", "UpdateOnhand", style), @"\\fileserver.example\productphoto\" + style + @"\01_2_0_3_0800_0800.jpg");

            // The job reads the photo at the path given to RunDrawing, not a file on disk.
            Done(run);
            string[] sent = Sent(run);
            // 1 lookup + 5 style pictures + 1 module query + 1 SKU picture + 1 listing = 9 calls.
            Assert.Equal(9, sent.Length);
            // The first upload is the main picture, resized from 1000 to 0800 in its file name.
            Assert.Contains("filename=\"01_2_0_3_0800_0800.jpg\"", sent[1]);
            // The SKU's picture, the eighth call, gets the _B2C suffix on its resized name.
            Assert.Contains("filename=\"01_1_2_1_0800_0800_B2C.jpg\"", sent[7]);
            // The listing carries the picture URLs in the order the uploads were answered: p1 to
            // supplierImg1Url, p2 to supplierImg2Url.
            Assert.Contains("\"itemCode\":\"" + style + "\",\"supplierImg1Url\":\"http://uimgproxy.suning.cn/p1.jpg\",\"supplierImg2Url\":\"http://uimgproxy.suning.cn/p2.jpg\"", sent[8]);
            Assert.Contains("\"supplierImg5Url\":\"http://uimgproxy.suning.cn/p5.jpg\"", sent[8]);
            // The sixth uploaded URL is tied to the SKU (color 01, size 01) under itemCodeX.
            Assert.Contains("{\"itemCodeX\":\"" + style + "0101\",\"supplierImgAUrl\":\"http://uimgproxy.suning.cn/p6.jpg\"", sent[8]);
        }

        /// <summary>
        /// Both sites share this method; it registers the path with an empty snurl and makes no
        /// call to Suning.
        /// </summary>
        [Theory]
        [InlineData("SuNingOS")]
        [InlineData("SuNingSOP")]
        public void InsertUploadIamgeRegistersAPictureNotYetSentToSuning(string site)
        {
            string pic = "\\\\fileserver.example\\workpage\\" + NewCode("P") + ".jpg";

            JobRun run = Run(site, "Product", "insertUploadIamge", pic);

            Done(run);
            // An empty snurl marks the picture as not yet uploaded.
            Assert.Equal("", Scalar("select snurl from sn_uploadimage where giourl = @g", "@g", pic));
        }

        /// <summary>
        /// Each of these methods must fail at once: status "F", a "not supported" log line and no
        /// HTTP call of any kind.
        /// </summary>
        [Theory]
        [InlineData("DownloadSku")]
        [InlineData("FreeShipping")]
        [InlineData("Shipping")]
        [InlineData("UpdateCategory")]
        [InlineData("UpdateDesc")]
        [InlineData("UpdateImage")]
        [InlineData("UpdateImageByProp")]
        [InlineData("UpdatePrice")]
        [InlineData("UpdateProperties")]
        [InlineData("UploadProduct")]
        public void OsProductRefusesTheJobsItDoesNotSupport(string method)
        {
            JobRun run = Run("SuNingOS", "Product", method, NewCode("N"));

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains("not supported"));
            // run.Calls covers every host, so this also proves no POS or other call was made.
            Assert.Empty(run.Calls);
        }

        // ---- SuNingOSCategory ----

        [Fact]
        public void OsCategoryDownloadKeepsTheClothingCategoriesUnderTheirPath()
        {
            // A fresh code keeps this category row apart from rows of earlier runs.
            string code = NewCode("R");
            Sn(Ok("category", "[{\"categoryCode\":\"" + code + "\",\"descPath\":\"服饰鞋帽>男装>T恤\"}]"));

            JobRun run = Run("SuNingOS", "Category", "DownLoad");

            Done(run);
            // The job asks under the top category name, and Single proves it makes exactly one
            // call.
            Assert.Contains("\"categoryName\":\"服饰鞋帽\"", Sent(run).Single());
            // The whole descPath, not just its last part, is kept as the category name.
            Assert.Equal("服饰鞋帽>男装>T恤", Scalar("select categoryname from um_category where site = 'SUNING' and categoryid = @c", "@c", code));
        }

        [Fact]
        public void OsCategoryDownloadThatSuningRefusesIsMailedAndFails()
        {
            Sn(Err("biz.handler.data-get:no-result"));

            JobRun run = Run("SuNingOS", "Category", "DownLoad");

            // GetCategory mails the error and gives null, which DownLoad walks.
            Assert.Equal("F", run.Status);
            Assert.Contains(run.Mails, m => m.Contains("找不到Category服饰鞋帽"));
        }

        // ---- SuNingOSOrder ----

        [Fact]
        public void OsOrderDownloadSavesEachPaidOrderWithItsLineIds()
        {
            // The line id is the deal plus "L1", so the ITEMS value can be checked exactly.
            string deal = NewID("D"), sku = NewCode("N") + "0102";
            // First answer: the paid order codes; second: the detail of the one order.
            Sn(Ok("queryOrdercode", "[{\"orderCode\":\"" + deal + "\"}]"), OsOrder(sku, deal + "L1"));

            JobRun run = Run("SuNing", "Order", "Download");

            Done(run);
            // Paid orders are asked for with orderStatus 10.
            Assert.Contains("\"orderStatus\":\"10\"", Sent(run)[0]);
            string id = OrderOf("SUNING", deal);
            Assert.NotEqual("", id);
            // 199.80 over 2 pieces is stored as 99.9 per piece; the coupon of 10 does not change
            // odfpri here.
            Assert.Equal(new object[] { sku, 2, 99.9m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // Line ids are kept comma-terminated in ITEMS, the same list Completed later splits.
            Assert.Equal(deal + "L1,", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'ITEMS'", "@id", id));
            // The customer code is built from the buyer's mobile number.
            Assert.Equal("13800000000@selbevo.example", Scalar("select ohcust from esordh where ohtxnt = @id", "@id", id));
        }

        /// <summary>
        /// A zero quantity on one order must not stop the loop: the order after it is still saved.
        /// </summary>
        [Fact]
        public void OsOrderDownloadGoesOnPastAnOrderWithALineOfNoPieces()
        {
            string bad = NewID("D"), good = NewID("D"), sku = NewCode("N") + "0102";
            Sn(Ok("queryOrdercode", "[{\"orderCode\":\"" + bad + "\"},{\"orderCode\":\"" + good + "\"}]"),
                OsOrder(sku, bad + "L1").Replace("\"saleQty\":\"2.00\"", "\"saleQty\":\"0\""), OsOrder(sku, good + "L1"));

            Run("SuNing", "Order", "Download");

            // The order with the zero-piece line gets no ERP order.
            Assert.Equal("", OrderOf("SUNING", bad));
            Assert.NotEqual("", OrderOf("SUNING", good));
        }

        [Fact]
        public void OsDownLoadOrderDetailOfASavedOrderSavesNoOtherOrder()
        {
            string deal = NewID("D"), sku = NewCode("N") + "0102";
            // The order already exists, so the detail should update it rather than create a second
            // one.
            string id = ErpOrder("V", "", "CFROM", "SUNING", "CREFE", deal);
            Sn(OsOrder(sku, deal + "L1"));

            JobRun run = Run("SuNing", "Order", "DownLoadOrderDetail", deal);

            Done(run);
            // Exactly one order still refers to the deal, so no duplicate was made.
            Assert.Equal(1L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
            // The existing order's ITEMS is filled in from the detail.
            Assert.Equal(deal + "L1,", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'ITEMS'", "@id", id));
        }

        [Fact]
        public void OsCompletedConfirmsTheShippingOfEachLineOfTheOrder()
        {
            string deal = NewID("D");
            // ITEMS "L1,L2," names two lines; the trailing comma adds no third line.
            string id = ErpOrder("Y", "EX1", "CFROM", "SUNING", "CREFE", deal, "SLEND", "STO", "ITEMS", "L1,L2,");
            Sn(Ok("addElectronicsheet", "{}"));

            JobRun run = Run("SuNing", "Order", "Completed", id);

            Done(run);
            string[] sent = Sent(run);
            // One confirmation per line of ITEMS, so two calls for two lines.
            Assert.Equal(2, sent.Length);
            Assert.Contains("\"orderItemNo\":\"L1\"", sent[0]);
            Assert.Contains("\"orderItemNo\":\"L2\"", sent[1]);
            Assert.Contains("标记发货成功|", run.Log);
        }

        /// <summary>
        /// Of the three codes Suning still waits for, only the one the ERP has shipped (status Y
        /// with an express number) is confirmed; the unshipped one and the unknown one are passed
        /// over.
        /// </summary>
        [Fact]
        public void OsReCompletedConfirmsTheShippedOrdersThatSuningStillWaitsFor()
        {
            string shipped = NewID("D"), waiting = NewID("D"), unknown = NewID("D");
            ErpOrder("Y", "EX1", "CFROM", "SUNING", "CREFE", shipped, "SLEND", "STO", "ITEMS", shipped + "L1,");
            // Status P with no express number is not yet shipped.
            ErpOrder("P", "", "CFROM", "SUNING", "CREFE", waiting, "ITEMS", waiting + "L1,");
            Sn(Ok("queryOrdercode", "[{\"orderCode\":\"" + shipped + "\"},{\"orderCode\":\"" + waiting + "\"},{\"orderCode\":\"" + unknown + "\"}]"),
                Ok("addElectronicsheet", "{}"));

            JobRun run = Run("SuNing", "Order", "ReCompleted", "x");

            Done(run);
            Assert.Contains("\"orderItemNo\":\"" + shipped + "L1\"", Sent(run).Last());
            // One query plus one confirmation: the waiting and unknown codes cause no call.
            Assert.Equal(2, Sent(run).Length);
        }

        /// <summary>
        /// With an empty answer the job only logs a count of 0.
        /// </summary>
        [Fact]
        public void OsRefundAsksForTheRefundsWaitingForTheSeller()
        {
            Sn(Ok("queryRejected", "[]"));

            JobRun run = Run("SuNing", "Order", "Refund");

            Done(run);
            // Refunds are queried by the seller-approval state, in one call.
            Assert.Contains("\"dealStatus\":\"WAIT_SELLER_AGREE\"", Sent(run).Single());
            Assert.Contains("SUNING退款订单总数0|", run.Log);
        }

        [Fact]
        public void OsRefundSavesEachRefundThatSuningReturns()
        {
            string work = NewID("W"), item = NewID("D");
            // One refund of 59.00 for one order line; status and dealStatus are stored as given.
            Sn(Ok("queryRejected", "[{\"workorOrdernum\":\"" + work + "\",\"omsOrderItemNo\":\"" + item + "\",\"refundFee\":\"59.00\",\"status\":\"01\",\"dealStatus\":\"11\","
                + "\"cmmdtyCode\":\"1001\",\"supplierCmmdtyCode\":\"A0100010010\",\"returnReason\":\"F\",\"applyTime\":\"2026-12-01 10:00:00\",\"modifyTime\":\"2026-12-01 11:00:00\"}]"));

            JobRun run = Run("SuNing", "Order", "Refund");

            Done(run);
            Assert.Contains("SUNING退款订单总数1|", run.Log);
            DataTable saved = Rows("select orderid, amount, status, type, goodsid, skuid, reason, applytime from um_aftersale where site = 'SUNING' and afterid = @w", "@w", work);
            // applyTime is parsed into a DateTime; workorOrdernum becomes afterid, omsOrderItemNo
            // becomes orderid and dealStatus becomes type.
            Assert.Equal(new object[] { item, 59.00m, "01", "11", "1001", "A0100010010", "F", new DateTime(2026, 12, 1, 10, 0, 0) }, saved.Rows[0].ItemArray);
            // Each saved refund is mailed with its order line.
            Assert.Contains(run.Mails, m => m.StartsWith("SUNING 退款订单" + item));
        }

        /// <summary>
        /// A row of tmp_suningadjust names a waiting ERP order and the Suning trade it came from;
        /// the job fetches that trade's detail, posts the order to the till through three POS
        /// calls, then marks the row done.
        /// </summary>
        [Fact]
        public void OsPosAdjustOrderPostsTheWaitingOrderToTheTill()
        {
            string sku = NewCode("N") + "0102", trade = NewID("D");
            string id = ErpOrder("P", "", "CFROM", "SUNING");
            // Two pieces of the SKU, which the POS message lists once per piece.
            Exec("insert into esordd (odtxnt, odskun, odquty) values (@id, @k, 2)", "@id", id, "@k", sku);
            Exec("insert into tmp_suningadjust (neworderid, tradeid) values (@id, @t)", "@id", id, "@t", trade);
            Sn(OsOrder(sku, "L1"));
            string pos = "/UnionMallSync/POSSite/PosService.svc";
            // The POS answers are queued per SOAP action on the local host, apart from the Suning
            // queue.
            Answer("127.0.0.1", pos, "POSORDERS", Soap("<POSORDERSResponse xmlns=\"http://tempuri.org/\"><POSORDERSResult xmlns:a=\"http://schemas.datacontract.org/2004/07/ECommon\"><a:_Pos>0</a:_Pos></POSORDERSResult></POSORDERSResponse>"));
            Answer("127.0.0.1", pos, "InsertEsordiByKEY", Soap("<InsertEsordiByKEYResponse xmlns=\"http://tempuri.org/\"/>"));
            Answer("127.0.0.1", pos, "CN_insert_esordl", Soap("<CN_insert_esordlResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("SuNing", "Order", "PosAdjustOrder");

            Done(run);
            // The message is the order id, then the SKU repeated for each piece: quantity 2 gives
            // "sku,sku".
            Assert.Contains("<msg>" + id + "|" + sku + "," + sku + "</msg>", run.CallsTo("POSORDERS").Single()["body"].ToString());
            // The carrier is stored on the order under the SLEND key.
            Assert.Contains("<key>SLEND</key>", run.CallsTo("InsertEsordiByKEY").Single()["body"].ToString());
            Assert.Contains("订单出货完成:" + id + "|", run.Log);
            // The detail asked for is the trade's, and the posted row is no longer waiting.
            Assert.Contains(trade, Sent(run).Single());
            // stat "Y" keeps the row from being posted again on the next run.
            Assert.Equal("Y", Scalar("select stat from tmp_suningadjust where neworderid = @id", "@id", id));
        }

        /// <summary>
        /// Unlike Download, posting to the till still goes ahead when the Suning detail has a line
        /// with no pieces.
        /// </summary>
        [Fact]
        public void OsPosAdjustOrderPostsAnOrderWhoseSuningDetailHasALineOfNoPieces()
        {
            string sku = NewCode("N") + "0102";
            string id = ErpOrder("P", "", "CFROM", "SUNING");
            Exec("insert into esordd (odtxnt, odskun, odquty) values (@id, @k, 1)", "@id", id, "@k", sku);
            Exec("insert into tmp_suningadjust (neworderid, tradeid) values (@id, @t)", "@id", id, "@t", NewID("D"));
            // The detail says 0 pieces, while the ERP order line says 1.
            Sn(OsOrder(sku, "L1").Replace("\"saleQty\":\"2.00\"", "\"saleQty\":\"0\""));
            string pos = "/UnionMallSync/POSSite/PosService.svc";
            Answer("127.0.0.1", pos, "POSORDERS", Soap("<POSORDERSResponse xmlns=\"http://tempuri.org/\"><POSORDERSResult xmlns:a=\"http://schemas.datacontract.org/2004/07/ECommon\"><a:_Pos>0</a:_Pos></POSORDERSResult></POSORDERSResponse>"));
            Answer("127.0.0.1", pos, "InsertEsordiByKEY", Soap("<InsertEsordiByKEYResponse xmlns=\"http://tempuri.org/\"/>"));
            Answer("127.0.0.1", pos, "CN_insert_esordl", Soap("<CN_insert_esordlResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("SuNing", "Order", "PosAdjustOrder");

            // Only the log is checked here, not the run status.
            Assert.Contains("订单出货完成:" + id + "|", run.Log);
        }

        // ---- SuNingSOPOrder ----

        [Fact]
        public void SopDownloadSavesEachPaidOrderInTheSuningPlaceOfItsCodes()
        {
            // Fresh province and city names, plus a place code of 8 characters, tie this order to
            // rows no other run uses.
            string deal = NewID("D"), sku = NewCode("N") + "0102", place = NewCode("C", 8), prov = NewID("省"), city = NewID("市");
            // The area id is random, which keeps the new province and city rows unlikely to clash
            // with earlier ones.
            int areaId = new Random().Next(100000, 900000000);
            Exec("insert into um_province (provid, country, provname, shortname) values (@id, 'CN', @p, @p)", "@id", areaId, "@p", prov);
            Exec("insert into um_city (cityid, provid, cityname, shortname) values (@id, @id, @c, @c)", "@id", areaId, "@c", city);
            // um_suningcity maps the Suning place code to the province and city names, which lead
            // to the ERP's province and city ids.
            Exec("insert into um_suningcity (scnatn, scpcod, scpnam, sccode, sccnam, scdcod, scdnam) values ('CN', @k, @p, @k, @c, '', '')", "@k", place, "@p", prov, "@c", city);
            // The shop answers orderCode as an array inside an object, unlike the store's list of
            // objects.
            Sn(Ok("queryOrdercode", "{\"orderCode\":[\"" + deal + "\"]}"), SopOrder(sku, deal + "1", place));

            JobRun run = Run("SuNingSOP", "Order", "Download");

            Done(run);
            Assert.Contains("\"orderStatus\":\"10\"", Sent(run)[0]);
            string id = OrderOf("SUNINGSOP", deal);
            Assert.NotEqual("", id);
            // 90 paid and 10 of coupons for one piece.
            Assert.Equal(new object[] { sku, 1, 100m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // The address row is found by its text, which is unique because it ends with the
            // deal's line id, and its city is the seeded area id.
            Assert.Equal(areaId, Scalar("select locity from mfloca where loaddr = @a", "@a", "某路" + deal + "1"));
        }

        [Fact]
        public void SopDownloadGoesOnPastAnOrderWithALineOfNoPieces()
        {
            string bad = NewID("D"), good = NewID("D"), sku = NewCode("N") + "0102";
            // An empty place code is enough here, since only whether an order is saved is checked.
            Sn(Ok("queryOrdercode", "{\"orderCode\":[\"" + bad + "\",\"" + good + "\"]}"),
                SopOrder(sku, bad + "1", "").Replace("\"saleNum\":\"1\"", "\"saleNum\":\"0\""), SopOrder(sku, good + "1", ""));

            Run("SuNingSOP", "Order", "Download");

            // The zero-piece order is skipped and the one after it is still saved.
            Assert.Equal("", OrderOf("SUNINGSOP", bad));
            Assert.NotEqual("", OrderOf("SUNINGSOP", good));
        }

        [Fact]
        public void SopDownLoadOrderDetailThatSuningRefusesIsMailed()
        {
            string deal = NewID("D");
            // The detail call is refused, so nothing can be saved.
            Sn(Err("biz.handler.data-get:no-result"));

            JobRun run = Run("SuNingSOP", "Order", "DownLoadOrderDetail", deal);

            // A refused detail is mailed, yet the job still closes "Y".
            Done(run);
            Assert.Equal("", OrderOf("SUNINGSOP", deal));
            Assert.Contains(run.Mails, m => m.StartsWith("SUNINGSOP拉单出错") && m.Contains(deal));
        }

        [Fact]
        public void SopCompletedSendsTheExpressNumberForTheOrderLines()
        {
            string deal = NewID("D"), sku = NewCode("N") + "0102";
            // The carrier YTO is stored under SLEND and the express number EX9 in ohtinv.
            string id = ErpOrder("Y", "EX9", "CFROM", "SUNINGSOP", "CREFE", deal, "SLEND", "YTO");
            // The job first reads the order detail to learn its line numbers, then sends the
            // delivery.
            Sn(SopOrder(sku, deal + "1", "X"), Ok("orderDelivery", "{\"orderCode\":\"" + deal + "\"}"));

            JobRun run = Run("SuNingSOP", "Order", "Completed", id);

            Done(run);
            // The carrier is sent as expressCompanyCode Y01, with the line numbers taken from the
            // detail.
            Assert.Contains("\"orderCode\":\"" + deal + "\",\"expressNo\":\"EX9\",\"expressCompanyCode\":\"Y01\",\"orderLineNumbers\":{\"orderLineNumber\":[\"" + deal + "1\"]}", Sent(run)[1]);
            Assert.Contains("标记发货成功|", run.Log);
        }

        [Fact]
        public void SopReCompletedConfirmsTheShippedOrdersThatSuningStillWaitsFor()
        {
            string shipped = NewID("D"), waiting = NewID("D"), sku = NewCode("N") + "0102";
            ErpOrder("Y", "EX9", "CFROM", "SUNINGSOP", "CREFE", shipped, "SLEND", "YTO");
            ErpOrder("P", "", "CFROM", "SUNINGSOP", "CREFE", waiting);
            // Three answers: the waiting codes, the shipped order's detail, then its delivery.
            Sn(Ok("queryOrdercode", "{\"orderCode\":[\"" + shipped + "\",\"" + waiting + "\"]}"), SopOrder(sku, shipped + "1", "X"), Ok("orderDelivery", "{}"));

            JobRun run = Run("SuNingSOP", "Order", "ReCompleted", "x");

            Done(run);
            // The unshipped order makes no call, so there are three calls in all.
            Assert.Equal(3, Sent(run).Length);
            Assert.Contains("\"orderCode\":\"" + shipped + "\",\"expressNo\":\"EX9\"", Sent(run)[2]);
        }

        [Fact]
        public void SopGenADJSaleSuNingSavesTheBatchSalesNoOrderCarriesAsOneOrder()
        {
            string batch = NewID("B"), sku = NewCode("N") + "0102";
            // The batch head and details are recorded under site SUNING, though the job is run on
            // the shop.
            Exec("insert into um_invohead (batchid, site) values (@b, 'SUNING')", "@b", batch);
            // Two lines of one SKU in the batch: 2 pieces for 150 and 1 for 90.
            Exec("insert into um_invodetail (site, batchid, orderid, skun, qty, amount) values ('SUNING', @b, @o, @k, 2, 150), ('SUNING', @b, @o, @k, 1, 90)",
                "@b", batch, "@o", NewID("D"), "@k", sku);

            JobRun run = Run("SuNingSOP", "Order", "GenADJSaleSuNing", batch);

            Done(run);
            // The saved order is found by its ALTER property, which holds the batch id.
            string id = Scalar("select oitxnt from esordi where oiprop = 'ALTER' and oivalu = @b", "@b", batch).ToString();
            // The lines are merged into one: 3 pieces for 240, so 80 per piece.
            Assert.Equal(new object[] { sku, 3, 80m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // Status "C" marks the batch as turned into an order.
            Assert.Equal("C", Scalar("select status from um_invohead where batchid = @b", "@b", batch));
        }

        /// <summary>
        /// Each method puts its parameter into one request under its own node: the company name for
        /// GetExpress, the order code for GetOrderRemark.
        /// </summary>
        [Theory]
        [InlineData("GetExpress", "顺丰速运", "{\"logisticCompany\": {\"companyName\":\"顺丰速运\"}}")]
        [InlineData("GetOrderRemark", "D123", "{\"orderNote\": {\"orderCode\":\"D123\"}}")]
        public void SopAsksSuningForWhatTheJobNames(string method, string para, string body)
        {
            // The answer's content is not checked; only the request body is.
            Sn(Ok("x", "{}"));

            JobRun run = Run("SuNingSOP", "Order", method, para);

            Done(run);
            Assert.Contains(body, Sent(run).Single());
        }

        [Fact]
        public void SopGetproccitycodeKeepsSuningsPlacesOfEachNation()
        {
            string code = NewCode("C", 8);
            // First the nations, then the places of each nation found.
            Sn(Ok("nation", "[{\"nationCode\":\"CN\"}]"),
                Ok("city", "[{\"provinceCode\":\"" + code + "\",\"provinceName\":\"浙江省\",\"cityCode\":\"" + code + "\",\"cityName\":\"杭州市\",\"districtCode\":\"" + code
                    + "\",\"districtName\":\"西湖区\",\"regionCode\":\"\",\"regionName\":\"\"}]"));

            JobRun run = Run("SuNingSOP", "Order", "Getproccitycode");

            Done(run);
            // The second call asks for the places of nation CN from the first answer.
            Assert.Contains("\"nationCode\":\"CN\"", Sent(run)[1]);
            // Each place is kept with its province, city and district codes and names.
            Assert.Equal("杭州市", Scalar("select sccnam from um_suningcity where scnatn = 'CN' and scpcod = @c and scdnam = '西湖区'", "@c", code));
        }

        // ---- SuNingSOPProduct ----

        [Fact]
        public void SopDownloadskunsKeepsTheShopsSkuCodesOnOrOffSale()
        {
            // Two SKUs of one product: "on" will report stock, "off" will report none.
            string on = NewCode("N") + "0102", off = NewCode("N") + "0103";
            string items = Ok("item", "[{\"productCode\":\"P" + on + "\",\"childItem\":[{\"itemCode\":\"" + on + "\",\"productCode\":\"C" + on + "\"},"
                + "{\"itemCode\":\"" + off + "\",\"productCode\":\"C" + off + "\"},{\"itemCode\":\"SHORT\",\"productCode\":\"C0\"}]}]");
            // The same page answers both listing calls, then one sale query each for the two
            // full-length SKUs.
            Sn(items, items, Ok("itemSale", "[{\"saleStatus\":\"1\",\"invQty\":\"3\"}]"), Ok("itemSale", "[{\"saleStatus\":\"1\",\"invQty\":\"0\"}]"));

            JobRun run = Run("SuNingSOP", "Product", "Downloadskuns");

            Done(run);
            // Two listings and two sale queries make four calls, leaving none for the SHORT child.
            Assert.Equal(4, Sent(run).Length);
            // invQty 3 is kept as 0 in ukunum.
            Assert.Equal("C" + on + "/P" + on + "/0", Kept("SUNINGSOP", on));
            // invQty 0 is kept as 1; both rows carry the product's code in ukusty.
            Assert.Equal("C" + off + "/P" + on + "/1", Kept("SUNINGSOP", off));
        }

        [Fact]
        public void SopUpdateOnhandSetsTheStockOfEachSkuOfTheStyle()
        {
            string sku = NewCode("N") + "0102";
            Skun(sku, 9);
            // The unskun row maps the ERP SKU to the shop's product code, which the stock call
            // sends.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku) values ('SUNINGSOP', @k, @s, @u)", "@k", sku, "@s", sku.Substring(0, 11), "@u", "C" + sku);
            Sn(Ok("modifyInventory", "{\"result\":\"Y\"}"));

            // The parameter is the first 13 characters (style plus color), which selects this SKU.
            JobRun run = Run("SuNingSOP", "Product", "UpdateOnhand", sku.Substring(0, 13));

            Done(run);
            // 9 in stock less 2 is sent as 7.
            Assert.Contains("{\"productCode\":\"C" + sku + "\",\"destInvNum\":\"7\"}", Sent(run).Single());
            // The update is logged in um_invylog with status "Y" and the quantity sent.
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 39 and skun = @k and qty = 7", "@k", sku));
        }

        [Fact]
        public void SopUpdateOnhandThatSuningDeclinesWithoutAnErrorIsLoggedAndMailed()
        {
            string sku = NewCode("N") + "0102";
            Skun(sku, 9);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku) values ('SUNINGSOP', @k, @s, @u)", "@k", sku, "@s", sku.Substring(0, 11), "@u", "C" + sku);
            // A normal answer whose result is "N" is a refusal without an error node.
            Sn(Ok("modifyInventory", "{\"result\":\"N\"}"));

            JobRun run = Run("SuNingSOP", "Product", "UpdateOnhand", sku.Substring(0, 13));

            // The stock log row is marked F.
            Assert.Equal("F", Scalar("select status from um_invylog where channel = 39 and skun = @k", "@k", sku));
            Assert.Contains(run.Mails, m => m.StartsWith("SUNINGSOP更新库存出错"));
        }

        [Fact]
        public void SopUpdatePriceWritesThePriceLetterOfTheFollowedPrices()
        {
            // The folder must match the PriceFollow setting the job writes to.
            string sku = NewCode("N") + "0102", folder = "/var/lib/unionmallsync/PriceFollow/SUNINGSOP"; // app.config PriceFollow
            // newprice is 99 and newwhlprice 60; the letter uses the 60.
            Exec("insert into um_followprice (site, sku, mallid, productname, newprice, newwhlprice, malltype) values ('SUNINGSOP', @k, 'M1', 'T恤', 99, 60, '常规')", "@k", sku);

            JobRun run = Run("SuNingSOP", "Product", "UpdatePrice");

            Done(run);
            // The newest file in the folder is taken as this run's letter.
            string letter = System.IO.Directory.GetFiles(folder).OrderBy(f => System.IO.File.GetLastWriteTimeUtc(f)).Last();
            // The price is written with two decimals, 60.00.
            Assert.Contains("M1," + sku + ",T恤,60.00,常规", System.IO.File.ReadAllText(letter));
        }

        [Fact]
        public void SopUpdatePricebystyleSendsEachSkusPriceAndMailsARefusal()
        {
            string sku1 = NewCode("N") + "0102", sku2 = sku1.Substring(0, 11) + "0103";
            // Two SKUs of one style with prices 129.5 and 99.
            Skun(sku1, 1, 129.5m);
            Skun(sku2, 1, 99m);
            // The first price update succeeds and the second is refused.
            Sn(Ok("updatePrice", "{\"result\":\"Y\"}"), Err("biz.custom.price.invalid"));

            JobRun run = Run("SuNingSOP", "Product", "UpdatePricebystyle", sku1);

            Done(run);
            // The price is sent with two decimals: 129.5 becomes "129.50".
            Assert.Contains("\"price\":\"129.50\"", Sent(run)[0]);
            Assert.Contains("\"price\":\"99.00\"", Sent(run)[1]);
            Assert.Contains(sku1 + "更新价格成功129.50|", run.Log);
            // The refusal logs the error code with "|F", while Done finds the run still closed
            // "Y".
            Assert.Contains("更新价格失败:biz.custom.price.invalid|F", run.Log);
            // The mail names the SKU whose price was refused.
            Assert.Contains(run.Mails, m => m.StartsWith("SUNINGSOP更新价格出错") && m.Contains(sku2));
        }
    }
}
