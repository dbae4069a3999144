/*
 * Runs whole jobs through TestRun.Run(site, type, method, parameter), using the test databases and
 * canned HTTP and SOAP replies registered with Answer, and then checks what the job did. The
 * JobRun result exposes the status ("Y" on success), the recorded calls with their query and body,
 * the log text and the mails. The tests also read back the rows the job wrote. Rows are seeded
 * with Exec on the default database, and with ExecOn or SqlOn on the core database (Tools.tiger0);
 * NewCode and NewID make codes unique to each test. Settings or working folders that a job depends
 * on are changed only around the Run call and restored in finally blocks.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of Yihaodian SOP's products (YHDSOPProduct), run from the start against the stand-ins.
    /// </summary>
    public class YhdsopProductJobTests
    {
        // The open platform's router (YHDSOPSetting.serverUrl): every call is keyed by its method field.
        private static void Yhd(string method, params string[] answers)
        {
            // Every Yihaodian call goes to one router url, so replies are told apart by the call's
            // method field and queued under that name.
            Answer("openapi.yhd.com", "/app/api/rest/router", method, answers);
        }

        /// <summary>
        /// Ok is a success reply (errorCount 0) shared by every update call that only needs to
        /// succeed.
        /// </summary>
        private const string Ok = "{\"response\":{\"errorCount\":0,\"updateCount\":1}}";

        // A style with SKUs of colour 01, sizes 01 and 02, each with the mall's product id given.
        private static string Style(int onhand, string productID)
        {
            // The style code has 10 characters. Each SKU is the style, colour 01 and a size, which
            // gives 14 characters.
            string style = NewCode("Y", 10);
            Exec("insert into um_style (style, oriprice, price) values (@s, 199, 99)", "@s", style);
            foreach (string size in new[] { "01", "02" })
            {
                Exec("insert into um_skun (skun, style, colrid, sizeid, price, onhand) values (@k, @s, '01', @z, 89, @o)", "@k", style + "01" + size, "@s", style, "@z", size, "@o", onhand);
                // When productID is null, no unskun rows are written, so the style has no mall id.
                // UpdatePrice below runs with such a style.
                if (productID != null)
                    Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku) values ('YHDSOP', @k, @s, @p)", "@k", style + "01" + size, "@s", style, "@p", productID);
            }
            return style;
        }

        [Fact]
        public void DownloadSkuKeepsTheAttributesOfEachCategoryWithTheirValues()
        {
            // A random category id keeps the stored attributes of this test apart from those of
            // any other run.
            string cid = NewCode("C");
            Exec("insert into um_category (site, categoryid, categoryname) values ('YHDSOP', @c, 'T恤')", "@c", cid);
            Yhd("yhd.category.attribute.get", "{\"response\":{\"errorCount\":0,\"categoryAttributeInfoList\":{\"categoryAttributeInfo\":[{\"attributeId\":77,\"attributeName\":\"材质\","
                + "\"isMustEnter\":\"0\",\"editType\":\"2\",\"attributeItemInfoList\":{\"attributeItemInfo\":[{\"itemId\":701,\"itemLabel\":\"棉\"}]}}]}}}");

            // The parameter "all" makes the job walk every YHDSOP category in um_category,
            // including the one seeded here.
            JobRun run = Run("YHDSOP", "Product", "DownloadSku", "all");

            Assert.Equal("Y", run.Status);
            // The category id must appear in the body of an attribute call, which shows the job
            // asked for this category's attributes.
            Assert.Contains(run.CallsTo("yhd.category.attribute.get"), c => c["body"].ToString().Contains("categoryId=" + cid));
            // The attribute is stored with its name, 'Y' in issalesproperty, and paramstype 2, the
            // same number as the reply's editType.
            Assert.Equal(new object[] { "材质", "Y", 2 }, Rows("select propertyname, issalesproperty, paramstype from um_property where site = 'YHDSOP' and categoryid = @c and propertyid = '77'", "@c", cid).Rows[0].ItemArray);
            // Each item of the attribute becomes an option row keyed by category, attribute id and
            // item id.
            Assert.Equal("棉", Scalar("select name from um_propertyoption where site = 'YHDSOP' and categoryid = @c and propertyid = '77' and optionid = '701'", "@c", cid));
        }

        [Fact]
        public void DownSkunKeepsTheMallIdsOfEachSkuAndMailsACodeThatIsNoSku()
        {
            // The SKU is the style plus colour 01 and size 02, matching the outerId in the product
            // reply.
            string style = NewCode("Y", 10), sku = style + "0102";
            // Mail roles for the site give the error mail its recipients. 'on conflict do nothing'
            // leaves existing roles in place.
            Exec("insert into eshop_emailrole values ('YHDSOP', 'F', 'shop@example.com'), ('YHDSOP', 'T', 'staff@example.com') on conflict do nothing");
            Yhd("yhd.serial.products.search", "{\"response\":{\"errorCount\":0,\"totalCount\":1,\"serialProductList\":{\"serialProduct\":[{\"productCode\":\"P1\",\"productId\":9001}]}}}");
            // The series has two children: one is a real SKU of the style, and the other ("ABC")
            // matches no SKU.
            Yhd("yhd.serial.product.get", "{\"response\":{\"errorCount\":0,\"serialChildProdList\":{\"serialChildProd\":["
                + "{\"outerId\":\"" + sku + "\",\"productId\":9002,\"canSale\":1,\"prodDetailUrl\":\"http://item.yhd.com/item/9002\"},"
                + "{\"outerId\":\"ABC\",\"productId\":9003,\"canSale\":1,\"prodDetailUrl\":\"http://item.yhd.com/item/9003\"}]}}}");

            JobRun run = Run("YHDSOP", "Product", "DownSKUN", style);

            Assert.Equal("Y", run.Status);
            // The search is made by the style code (outerIdList), and the series' productId 9001
            // is then used to fetch its children.
            Assert.Contains("outerIdList=" + style, run.CallsTo("yhd.serial.products.search")[0]["body"].ToString());
            Assert.Contains("productId=9001", run.CallsTo("yhd.serial.product.get")[0]["body"].ToString());
            // For the SKU, unskun keeps the child id 9002 as ukusku, the series id 9001 as ukusty,
            // ukunum '0', and the child id again in ukmemo.
            Assert.Equal(new object[] { "9002", "9001", "0", "9002" }, Rows("select ukusku, ukusty, ukunum, ukmemo from unskun where uksite = 'YHDSOP' and ukgsku = @k", "@k", sku).Rows[0].ItemArray);
            // The unknown code does not stop the job. It is reported in a mail whose title starts
            // with the site's upload-error text.
            Assert.Contains(run.Mails, m => m.StartsWith("YHDSOP上款出错") && m.Contains("SKUN:ABC"));
        }

        [Fact]
        public void ShelvesdownTakesTheStyleOffSale()
        {
            string style = NewCode("Y", 10);
            // The style starts on sale ('Y'). A successful shelves-down call must turn it to 'N'.
            Exec("insert into yhd_salestyle (style, status) values (@s, 'Y')", "@s", style);
            Yhd("yhd.product.shelvesdown.update", Ok);

            JobRun run = Run("YHDSOP", "Product", "Shelvesdown", style);

            Assert.Equal("Y", run.Status);
            // Single() fails if the style was sent more than once.
            Assert.Contains("outerId=" + style, run.CallsTo("yhd.product.shelvesdown.update").Single()["body"].ToString());
            Assert.Equal("N", Scalar("select status from yhd_salestyle where style = @s", "@s", style));
        }

        [Fact]
        public void SyncSkunTakesOffSaleTheListedStylesNotOnSale()
        {
            // Only onSale is marked on sale in yhd_salestyle. The mall lists both styles, so only
            // off should be taken down.
            string onSale = NewCode("Y", 10), off = NewCode("Y", 10);
            Exec("insert into yhd_salestyle (style, status) values (@s, 'Y')", "@s", onSale);
            Yhd("yhd.serial.products.search", "{\"response\":{\"errorCount\":0,\"totalCount\":2,\"serialProductList\":{\"serialProduct\":["
                + "{\"productCode\":\"P1\",\"productId\":1,\"outerId\":\"" + onSale + "\"},{\"productCode\":\"P2\",\"productId\":2,\"outerId\":\"" + off + "\"}]}}}");
            Yhd("yhd.product.shelvesdown.update", Ok);

            JobRun run = Run("YHDSOP", "Product", "SyncSKUN");

            Assert.Equal("Y", run.Status);
            // Single() shows that the style marked on sale was not sent.
            Assert.Contains("outerId=" + off, run.CallsTo("yhd.product.shelvesdown.update").Single()["body"].ToString());
        }

        [Fact]
        public void UpdateDescSendsTheStylesPageFromTheHtmlService()
        {
            string style = NewCode("Y", 10);
            // The HTML service replies over SOAP with the page escaped as XML text. The job must
            // unescape it before sending it on.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;page of " + style + "&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            Yhd("yhd.product.update", Ok);

            JobRun run = Run("YHDSOP", "Product", "UpdateDesc", style);

            Assert.Equal("Y", run.Status);
            Assert.Contains(style, run.CallsTo("GetHtml").Single()["body"].ToString());
            // The body is form-encoded, so it is URL-decoded before matching the page text.
            string body = Uri.UnescapeDataString(run.CallsTo("yhd.product.update").Single()["body"].ToString());
            Assert.Contains("productDescription=<p>page of " + style + "</p>", body);
            // The log records each successful description update as the message, the style and a
            // "|" separator.
            Assert.Contains("更新内页成功" + style + "|", run.Log);
        }

        [Fact]
        public void UpdateOnhandSendsEachProductsStockLessTheBufferAndLogsIt()
        {
            // Each SKU has 7 on hand and the mall product id 555.
            string style = Style(7, "555");
            Yhd("yhd.serial.products.stock.update", Ok);

            JobRun run = Run("YHDSOP", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            string body = Uri.UnescapeDataString(run.CallsTo("yhd.serial.products.stock.update").Single()["body"].ToString());
            // Each SKU is sent as sku:21615:quantity with a trailing comma. The quantity is 5 out
            // of the 7 on hand, so 2 units are held back.
            Assert.Contains("outerStockList=" + style + "0101:21615:5," + style + "0102:21615:5,", body);
            Assert.Contains("productId=555", body);
            // One stock log row per SKU (2) is written on channel 37, with status 'Y' and the
            // quantity 5 that was sent.
            Assert.Equal(2L, Convert.ToInt64(Scalar("select count(*) from um_invylog where channel = 37 and skun like @s || '%' and status = 'Y' and qty = 5", "@s", style)));
        }

        [Fact]
        public void UpdatePriceSendsEachSkusPriceAndTheTagPrice()
        {
            // No stock and no mall ids are given, since the price update needs neither.
            string style = Style(0, null);
            Yhd("yhd.product.price.update", Ok);

            JobRun run = Run("YHDSOP", "Product", "UpdatePrice", style);

            Assert.Equal("Y", run.Status);
            // One price call is made per SKU, in SKU order, so call [1] is the one for size 02.
            string body = Uri.UnescapeDataString(run.CallsTo("yhd.product.price.update")[1]["body"].ToString());
            Assert.Contains("outerId=" + style + "0102", body);
            // The SKU price (89) comes from um_skun and the tag price (199) from the style's
            // oriprice. Both are sent with two decimals.
            Assert.Contains("price=89.00", body);
            Assert.Contains("marketPrice=199.00", body);
        }

        [Fact]
        public void UploadProductListsANewStyleWithItsColoursSizesAndPropertiesAndKeepsItsIds()
        {
            // The category id is numeric text because it is sent as the mall's categoryId.
            string style = NewCode("Y", 10), cid = new Random().Next(100000, int.MaxValue).ToString();
            Exec("insert into um_style (style, brand, defaultcolr, oriprice, price, sgrossweight) values (@s, 'KID', '01', 199, 99, 0.5)", "@s", style);
            // The two SKUs are the style + 01 + S0 and the style + 01 + M0, each with 5 on hand
            // and priced at 89 against the style's 199.
            foreach (string size in new[] { "S", "M" })
                Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, price, onhand) values (@k, @s, '01', '红', @z, @z, 89, 5)", "@k", style + "01" + size + "0", "@s", style, "@z", size);
            Exec("insert into um_category (site, categoryid) values ('YHDSOP', @c)", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('YHDSOP', @s, @c)", "@s", style, "@c", cid);
            Exec("insert into um_styleproperty (site, styleid, propertyid, value) values ('YHDSOP', @s, '88', '纯棉')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('YHDSOP', @s, 'Title', '童装T恤')", "@s", style);
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>page</GetHtmlResult></GetHtmlResponse>"));
            // Search replies are served in turn: the first finds nothing, so the style is new; the
            // second, made after the add, finds the new series 7001.
            Yhd("yhd.serial.products.search", "{\"response\":{\"errorCount\":0,\"totalCount\":0,\"serialProductList\":{\"serialProduct\":[]}}}",
                "{\"response\":{\"errorCount\":0,\"totalCount\":1,\"serialProductList\":{\"serialProduct\":[{\"productCode\":\"P1\",\"productId\":7001}]}}}");
            // The colour and size attributes give the item ids that are sent for colour 红 and
            // sizes S and M.
            Yhd("yhd.category.serial.attribute.get", "{\"response\":{\"errorCount\":0,\"serialAttributeInfoList\":{\"serialAttributeInfo\":["
                + "{\"attributeId\":11,\"attributeName\":\"颜色\",\"attributeItemInfoList\":{\"attributeItemInfo\":[{\"itemId\":1101,\"itemLabel\":\"红色\"}]}},"
                + "{\"attributeId\":12,\"attributeName\":\"尺码\",\"attributeItemInfoList\":{\"attributeItemInfo\":[{\"itemId\":1201,\"itemLabel\":\"S\"},{\"itemId\":1202,\"itemLabel\":\"M\"}]}}]}}}");
            Yhd("yhd.serial.product.add", Ok);
            Yhd("yhd.serial.product.img.upload", Ok);
            Yhd("yhd.products.verify.submit", Ok);
            // The child lookup returns only the S0 SKU, with mall id 7002.
            Yhd("yhd.serial.product.get", "{\"response\":{\"errorCount\":0,\"serialChildProdList\":{\"serialChildProd\":[{\"outerId\":\"" + style + "01S0\",\"productId\":7002,\"canSale\":0,\"prodDetailUrl\":\"x\"}]}}}");

            // The machine's folder of the colour pictures, there since the first run (Mono can't set a new folder's
            // attributes); under Mono one folder of that name, kept in a working folder that no build looks into.
            string cwd = Environment.CurrentDirectory;
            // The job writes relative to the working folder, so the test points it at a temp
            // folder and restores it in the finally block below.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umsync-yhdsop")).FullName;
            Directory.CreateDirectory(@"C:\YHDSOPfile\MainProduct");
            JobRun run;
            try { run = Run("YHDSOP", "Product", "UploadProduct", style); }
            finally { Environment.CurrentDirectory = cwd; }

            Assert.Equal("Y", run.Status);
            string add = Uri.UnescapeDataString(run.CallsTo("yhd.serial.product.add").Single()["body"].ToString());
            Assert.Contains("categoryId=" + cid + "&", add);
            // The style's brand KID is sent as brandId 978080.
            Assert.Contains("brandId=978080&", add);
            // The title comes from um_stylesetting's 'Title' key for the site.
            Assert.Contains("productCname=童装T恤&", add);
            // The style's own properties are sent as JSON objects of attribute id and value.
            Assert.Contains("prodAttributeItemInfoList={\"attributeId\": \"88\",\"attributeValue\": \"纯棉\"}&", add);
            // Each SKU entry joins, with colons: the colour item, the colour name, the size item,
            // the tag price, the price, the stock, the SKU and a last flag. M0 comes first with
            // flag 1, then S0 with flag 0.
            Assert.Contains("serialAttributesInfoList=1101:红:1202:199.00:89.00:5:" + style + "01M0:1,1101:红:1201:199.00:89.00:5:" + style + "01S0:0&", add);
            // The virtual stock is the sum of the SKUs' stock: 5 + 5 = 10.
            Assert.Contains("virtualStockNum=10&", add);
            // The new style is then submitted for review, by its style code.
            Assert.Contains("outerIdList=" + style, run.CallsTo("yhd.products.verify.submit").Single()["body"].ToString());
            // The returned mall id 7002 is kept for the S0 SKU, with ukunum '1'.
            Assert.Equal("1", Scalar("select ukunum from unskun where uksite = 'YHDSOP' and ukgsku = @k and ukusku = '7002'", "@k", style + "01S0"));
        }
    }

    /// <summary>
    /// The jobs of PDD's products and orders (PDDProduct, PDDOrder), run from the start against the stand-ins.
    /// </summary>
    public class PddJobTests
    {
        // PDD's open platform: every call goes to one router and names no method field, so its
        // answers are served in turn.
        private static void Pdd(params string[] answers)
        {
            // PDD replies carry no method key, so all of them are queued under "_" and handed out
            // in the order the job calls.
            Answer("gw-api.pinduoduo.com", "/api/router", "_", answers);
        }

        private static string Style(int onhand)
        {
            // Each SKU is the style + 01 + size, 14 characters, with the given stock and price 89.
            string style = NewCode("P", 10);
            Exec("insert into um_style (style, oriprice, price) values (@s, 199, 99)", "@s", style);
            foreach (string size in new[] { "01", "02" })
                Exec("insert into um_skun (skun, style, colrid, sizeid, price, onhand) values (@k, @s, '01', @z, 89, @o)", "@k", style + "01" + size, "@s", style, "@z", size, "@o", onhand);
            return style;
        }

        [Fact]
        public void DownloadSkuKeepsEachSkuOnSaleWithItsPricesAndStock()
        {
            string sku = NewCode("P", 14);
            string list = "{\"goods_list_get_response\":{\"total_count\":1,\"goods_list\":[{\"goods_id\":5001}]}}";
            // The replies are consumed in order: two goods-list calls, then one goods-detail call
            // for goods 5001.
            Pdd(list, list, "{\"goods_info_get_response\":{\"goods_info\":{\"sku_list\":[{\"group_price\":\"59.00\",\"single_price\":\"69.00\",\"outer_id\":\"" + sku + "\",\"sku_id\":8001,\"sku_quantity\":7}]}}}");

            JobRun run = Run("PDD", "Product", "DownloadSku", "all");

            Assert.Equal("Y", run.Status);
            // The second call, a list call, carries its type in the query string.
            Assert.Contains("type=pdd.goods.list.get", run.Calls[1]["query"].ToString());
            Assert.Contains("\"goods_id\":\"5001\"", run.Calls[2]["body"].ToString());
            // The stored style id is the first 11 characters of the outer id. single_price goes to
            // unitprice, group_price to groupprice and sku_quantity to stock.
            Assert.Equal(new object[] { sku.Substring(0, 11), "5001", 69m, 59m, 7 },
                Rows("select styleid, skuid, unitprice, groupprice, stock from um_pddonsale where goodsno = @k and mallskuid = '8001'", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadSkuKeepsTheNextGoodsWhenOneGoodsDetailIsAnError()
        {
            string sku = NewCode("P", 14);
            string list = "{\"goods_list_get_response\":{\"total_count\":2,\"goods_list\":[{\"goods_id\":5001},{\"goods_id\":5002}]}}";
            // The first goods detail is an error reply. The job must go on to goods 5002 and still
            // end with status 'Y'.
            Pdd(list, list, "{\"error_response\":{\"error_code\":10000,\"error_msg\":\"商品不存在\"}}",
                "{\"goods_info_get_response\":{\"goods_info\":{\"sku_list\":[{\"group_price\":\"59.00\",\"single_price\":\"69.00\",\"outer_id\":\"" + sku + "\",\"sku_id\":8002,\"sku_quantity\":7}]}}}");

            JobRun run = Run("PDD", "Product", "DownloadSku", "all");

            Assert.Equal("Y", run.Status);
            // Only the second goods' SKU (8002) can be stored, so its stock of 7 shows the loop
            // survived the error.
            Assert.Equal(7, Scalar("select stock from um_pddonsale where goodsno = @k and mallskuid = '8002'", "@k", sku));
        }

        [Fact]
        public void SearchAsksForTheGoodsOfTheOuterId()
        {
            // One empty list reply answers the single search call.
            Pdd("{\"goods_list_get_response\":{\"total_count\":0,\"goods_list\":[]}}");

            JobRun run = Run("PDD", "Product", "Search", "P1234567890");

            Assert.Equal("Y", run.Status);
            // The body is JSON, with the call type followed by the requested outer_id.
            Assert.Contains("\"type\":\"pdd.goods.list.get\",\"outer_id\":\"P1234567890\"", run.Calls.Single()["body"].ToString());
        }

        [Fact]
        public void UpdateOnhandSendsEachSkusStockLessTheBuffer()
        {
            // Each SKU has 7 on hand, and 5 of them are expected to be sent.
            string style = Style(7);
            Pdd("{\"sku_stock_update_response\":{\"is_success\":true}}");

            JobRun run = Run("PDD", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // One call is made per SKU. Call [1] is size 02, sent with quantity 5, which keeps 2
            // units back.
            Assert.Equal(2, run.Calls.Count);
            Assert.Contains("\"type\":\"pdd.goods.sku.stock.update\",\"outer_id\":\"" + style + "0102\",\"quantity\":\"5\"", run.Calls[1]["body"].ToString());
        }

        [Fact]
        public void UpdateOnhandOfASkuTheShopDoesNotSellSendsNothing()
        {
            // This code has no um_skun rows at all.
            string skun = NewCode("P", 14);

            JobRun run = Run("PDD", "Product", "UpdateOnhand", skun);

            Assert.Equal("Y", run.Status);
            // With no listing record, nothing is sent, the job still ends with 'Y', and the log
            // names the SKU with the missing-record message.
            Assert.Empty(run.Calls);
            Assert.Contains(skun + "在拼多多更新库存Error,数据库没有该款在该商城的上款记录|", run.Log);
        }

        // Runs a sheet job in a working folder of its own, the shares \\files.example\... being
        // /files.example/... (MONO_IOMAP) and D:\ the folder D: in the working folder; gives the sheet's text.
        private static string Sheet(string style, string method, string sheet)
        {
            // All sheet jobs share one working folder under the temp path. D:/PDDProduct is
            // created inside it, so relative output lands there.
            string cwd = Environment.CurrentDirectory, work = Path.Combine(Path.GetTempPath(), "umsync-pdd");
            Directory.CreateDirectory(Path.Combine(work, "D:/PDDProduct/补色补码"));
            // This absolute folder is created up front because the job writes under the share
            // path.
            Directory.CreateDirectory("/files.example/workpage/PDD");
            // Photos creates a photo folder for the style under the share, and the finally block
            // deletes it.
            string photos = Photos(@"\\files.example\productphoto", style);
            Environment.CurrentDirectory = work;
            try
            {
                // The job's status is checked here so that a failed job cannot be mistaken for an
                // empty sheet.
                Assert.Equal("Y", Run("PDD", "Product", method, style).Status);
                // The sheet is read as text, which is why the tests match comma-joined label,value
                // pairs.
                return File.ReadAllText(Path.Combine(work, "D:/PDDProduct/" + sheet + style + ".xlsx"));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(photos);
            }
        }

        [Fact]
        public void UploadProductWritesTheNewListingsSheetAndKeepsItsSkus()
        {
            string style = Style(5);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('PDD', @s, 'Title', '拼团T恤')", "@s", style);

            string sheet = Sheet(style, "UploadProduct", "");

            // The title comes from um_stylesetting 'Title', and the market price from the style's
            // oriprice (199).
            Assert.Contains("商品标题,拼团T恤", sheet);
            Assert.Contains("商品市场价,199", sheet);
            Assert.Contains("商家编码," + style, sheet);
            // The total stock is 5 + 5 = 10 over the two SKUs.
            Assert.Contains("总库存,10", sheet);
            // Both SKUs are recorded in unskun with ukunum '0' once the sheet is written.
            Assert.Equal(2L, Convert.ToInt64(Scalar("select count(*) from unskun where uksite = 'PDD' and ukgsku like @s || '%' and ukunum = '0'", "@s", style)));
        }

        [Fact]
        public void GetUploadProductExcelOfASplitStyleSellsItAtItsPriceUnderItsOwnCode()
        {
            string style = Style(5), source = NewCode("P", 10);
            // The listed style is a split of a source style, sold at its default price of 259.
            Exec("insert into um_splitstyle (site, fakestyle, sourcestyle, defaultprice) values ('PDD', @s, @o, 259)", "@s", style, "@o", source);
            // The stored title ends with the first 8 characters of the source code.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('PDD', @s, 'Title', '拼团T恤 ' || @t)", "@s", style, "@t", source.Substring(0, 8));

            string sheet = Sheet(style, "GetUploadProductExcel", "");

            // In the sheet, those 8 characters are replaced by the first 8 of the listed style's
            // own code.
            Assert.Contains("商品标题,拼团T恤 " + style.Substring(0, 8) + ",", sheet);
            // The market price is the split's default price (259), not the style's oriprice (199).
            Assert.Contains("商品市场价,259,", sheet);
            Assert.Equal(2L, Convert.ToInt64(Scalar("select count(*) from unskun where uksite = 'PDD' and ukgsku like @s || '%' and ukunum = '0'", "@s", style)));
        }

        [Fact]
        public void GetStyleColorAddExcelWritesTheSheetOfTheSkusNotListedYet()
        {
            string style = Style(5);
            // SKU 0101 is already recorded, so only 0102 counts as not listed.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukunum) values ('PDD', @k, @s, '0')", "@k", style + "0101", "@s", style);

            string sheet = Sheet(style, "GetStyleColorAddExcel", "补色补码/");

            Assert.Contains("商家编码," + style, sheet);
            // The total stock is only the unlisted SKU's 5.
            Assert.Contains("总库存,5", sheet);
            // The SKU written to the sheet is recorded with ukunum '0'.
            Assert.Equal("0", Scalar("select ukunum from unskun where uksite = 'PDD' and ukgsku = @k", "@k", style + "0102"));
        }

        // PDD's answer to pdd.order.information.get: two of a SKU at 100, 20 off, 10 postage.
        private static string PddOrder(string deal, string skun)
        {
            return "{\"order_info_get_response\":{\"order_info\":{\"order_sn\":\"" + deal + "\",\"receiver_name\":\"张三\",\"receiver_phone\":\"13800000000\",\"pay_type\":\"WEIXIN\","
                + "\"created_time\":\"2026-12-01 10:00:00\",\"confirm_time\":\"2026-12-01 10:05:00\",\"address\":\"某路1号\",\"province\":\"上海市\",\"city\":\"上海市\",\"town\":\"黄浦区\","
                + "\"item_list\":[{\"outer_id\":\"" + skun + "\",\"goods_price\":100,\"goods_name\":\"T恤\",\"sku_id\":8001,\"goods_count\":2}],"
                + "\"pay_amount\":\"190.00\",\"discount_amount\":\"20.00\",\"postage\":\"10.00\",\"goods_amount\":\"210.00\",\"seller_discount\":\"20.00\",\"capital_free_discount\":\"\",\"platform_discount\":\"\"}}}";
        }

        [Fact]
        public void DownLoadOrderDetailSavesTheOrderOnceAsAnErpOrder()
        {
            // Each test makes its own order number and a 14-character SKU of a new style.
            string deal = NewID("26", 14), skun = Style(5) + "0101";
            Pdd(PddOrder(deal, skun));

            // The same order is downloaded twice, each time with a fresh queued reply.
            JobRun run = Run("PDD", "Order", "DownLoadOrderDetail", deal);
            Pdd(PddOrder(deal, skun));
            JobRun again = Run("PDD", "Order", "DownLoadOrderDetail", deal);

            Assert.Equal("Y", run.Status);
            Assert.Equal("Y", again.Status);
            Assert.Contains("\"order_sn\":\"" + deal + "\"", run.Calls.Single()["body"].ToString());
            DataTable order = Rows("select h.ohtxnt, h.ohcust from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @d", "@d", deal);
            // Single() shows that the second run did not store a duplicate ERP order.
            string id = order.Rows.Cast<DataRow>().Single()["ohtxnt"].ToString();
            // The customer id is built from the receiver's phone number and a fixed mail domain.
            Assert.Equal("13800000000@selbevo.com.cn", order.Rows[0]["ohcust"]);
            // The line keeps the SKU, 2 units and the unit price 100.
            Assert.Equal(new object[] { skun, 2, 100m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // The order's origin (CFROM) and pay type (PTYPE) are kept as esordi properties.
            Assert.Equal("PDD", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            Assert.Equal("WEIXIN", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'PTYPE'", "@id", id));
        }

        [Fact]
        public void DownloadSavesTheShippedOrdersAndKeepsTheirRefunds()
        {
            string deal = NewID("26", 14), skun = Style(5) + "0101", refund = NewID("R", 10);
            // Mail roles give the refund mail its recipients.
            Exec("insert into eshop_emailrole values ('PDD', 'F', 'shop@example.com'), ('PDD', 'T', 'staff@example.com') on conflict do nothing");
            // The three replies are served in turn: the order list, the order detail and the
            // refund page.
            Pdd("{\"order_sn_list_get_response\":{\"total_count\":1,\"order_sn_list\":[{\"order_sn\":\"" + deal + "\"}]}}", PddOrder(deal, skun),
                "{\"refund_increment_get_response\":{\"total_count\":1,\"refund_list\":[{\"order_sn\":\"" + deal + "\",\"id\":\"" + refund + "\",\"order_amount\":\"190.00\","
                + "\"confirm_time\":\"2026-12-01 10:05:00\",\"after_sales_status\":\"1\",\"after_sales_type\":\"1\",\"refund_amount\":\"95.00\",\"goods_name\":\"T恤\","
                + "\"updated_time\":\"2026-12-02 10:00:00\",\"sku_id\":\"8001\",\"outer_id\":\"" + skun + "\",\"after_sale_reason\":\"不想要了\",\"goods_number\":\"1\","
                + "\"created_time\":\"2026-12-02 09:00:00\",\"goods_id\":\"5001\",\"receiver_name\":\"张三\",\"receiver_phone\":\"13800000000\",\"tracking_number\":\"\"}]}}");

            JobRun run = Run("PDD", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The first call asks page 1 of the orders with order_status 1.
            Assert.Contains("\"type\":\"pdd.order.number.list.get\",\"page\":\"1\",\"order_status\":\"1\"", run.Calls[0]["body"].ToString());
            Assert.NotNull(Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
            // The refund is stored under its refund id, with the order, the refund amount 95 and
            // the reason.
            Assert.Equal(new object[] { deal, 95m, "不想要了" }, Rows("select orderid, amount, reason from um_aftersale where site = 'PDD' and afterid = @r", "@r", refund).Rows[0].ItemArray);
            // Each refund is also reported by a mail whose title starts with the refund text and
            // the order number.
            Assert.Contains(run.Mails, m => m.StartsWith("PDD 退款订单" + deal));
        }

        [Fact]
        public void DownloadSavesTheNextOrderWhenOneOrdersDetailLacksAField()
        {
            string bad = NewID("26", 14), deal = NewID("26", 14), skun = Style(5) + "0101";
            // The first order's detail lacks pay_amount. The second is complete, and a final empty
            // refund page follows.
            Pdd("{\"order_sn_list_get_response\":{\"total_count\":2,\"order_sn_list\":[{\"order_sn\":\"" + bad + "\"},{\"order_sn\":\"" + deal + "\"}]}}",
                PddOrder(bad, skun).Replace("\"pay_amount\":\"190.00\",", ""), PddOrder(deal, skun), "{\"refund_increment_get_response\":{\"total_count\":0,\"refund_list\":[]}}");

            JobRun run = Run("PDD", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The incomplete order is not stored, but the loop goes on to the next order.
            Assert.Null(Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", bad));
            Assert.NotNull(Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
        }

        [Fact]
        public void DownloadSavesTheOrdersOfTheFirstPageWhenALaterPageKeepsFailing()
        {
            // 150 orders to ship: page 1 lists one of them, page 2 fails on all five attempts.
            string deal = NewID("26", 14), skun = Style(5) + "0101", failed = "{\"error_response\":{\"error_code\":70031,\"error_msg\":\"系统繁忙\"}}";
            // A total of 150 makes the job ask a second page. Five failing replies answer that
            // page; after them come the detail of the one listed order and an empty refund page.
            Pdd("{\"order_sn_list_get_response\":{\"total_count\":150,\"order_sn_list\":[{\"order_sn\":\"" + deal + "\"}]}}", failed, failed, failed, failed, failed,
                PddOrder(deal, skun), "{\"refund_increment_get_response\":{\"total_count\":0,\"refund_list\":[]}}");

            JobRun run = Run("PDD", "Order", "Download");

            // Even though page 2 keeps failing, the job ends with 'Y' and the order from page 1 is
            // stored.
            Assert.Equal("Y", run.Status);
            Assert.NotNull(Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
        }

        [Fact]
        public void DownLoadOrderDetailSavesAnOrderOfAnUnknownCityWithoutTown()
        {
            string deal = NewID("26", 14), skun = Style(5) + "0101";
            // The order's province and city are unknown and it has no town. It must still be
            // stored with its line.
            Pdd(PddOrder(deal, skun).Replace("\"town\":\"黄浦区\",", "").Replace("\"province\":\"上海市\",\"city\":\"上海市\"", "\"province\":\"某某省\",\"city\":\"某某市\""));

            JobRun run = Run("PDD", "Order", "DownLoadOrderDetail", deal);

            Assert.Equal("Y", run.Status);
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal);
            Assert.Equal(new object[] { skun, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadAsksTheLaterRefundPagesOfTheSameWindow()
        {
            // No orders to ship; 150 refunds in the window, so a second page is asked.
            string refunds = "{\"refund_increment_get_response\":{\"total_count\":150,\"refund_list\":[]}}";
            // The refund reply reports 150 in the window but lists none, so the job asks a second
            // page.
            Pdd("{\"order_sn_list_get_response\":{\"total_count\":0,\"order_sn_list\":[]}}", refunds);

            JobRun run = Run("PDD", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // Each JSON body is parsed, and the refund calls are reduced to their start-end
            // window.
            string[] windows = run.Calls.Select(c => Newtonsoft.Json.Linq.JObject.Parse(c["body"].ToString())).Where(b => (string)b["type"] == "pdd.refund.list.increment.get")
                .Select(b => b["start_updated_at"] + "-" + b["end_updated_at"]).ToArray();
            Assert.Equal(2, windows.Length);
            // Both refund calls use the same window, so paging does not move the window forward.
            Assert.Equal(windows[0], windows[1]);
        }

        // An ERP order of the shop for the PDD order, shipped under the tracking number by the express given.
        private static string ErpOrder(string deal, string stat, string tinv, string express)
        {
            string txnt = NewCode("GIOCN", 9);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv, ohcdat) values (@t, @s, @i, now())", "@t", txnt, "@s", stat, "@i", tinv);
            // The properties come in name, value pairs: the mall order number, the origin PDD, and
            // the express code under SLEND.
            string[] props = { "CREFE", deal, "CFROM", "PDD", "SLEND", express };
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, @p, @v)", "@t", txnt, "@p", props[i], "@v", props[i + 1]);
            return txnt;
        }

        [Fact]
        public void CompletedSendsTheTrackingNumberUnderTheExpressCompanysId()
        {
            string deal = NewID("26", 14), tinv = NewID("SF", 10);
            // A shipped ('V') order carries a tracking number and the express code SFE.
            string txnt = ErpOrder(deal, "V", tinv, "SFE");
            Pdd("{\"logistics_online_send_response\":{\"is_success\":true}}");

            JobRun run = Run("PDD", "Order", "Completed", txnt);

            Assert.Equal("Y", run.Status);
            // The express code SFE is sent as logistics_id 44, together with the PDD order number
            // and the tracking number.
            Assert.Contains("\"type\":\"pdd.logistics.online.send\",\"order_sn\":\"" + deal + "\",\"logistics_id\":\"44\",\"tracking_number\":\"" + tinv + "\"", run.Calls.Single()["body"].ToString());
            Assert.Contains("PDDOrder Completed(" + txnt + ")执行成功!|", run.Log);
        }

        [Fact]
        public void PosAdjustOrderSendsTheOrdersUnitsToTheTillsAndMarksItShipped()
        {
            // An order in state 'P' with no tracking number.
            string skun = Style(5) + "0101", txnt = ErpOrder(NewID("26", 14), "P", "", "SFE");
            // One line of 2 units, which should be sent to the tills once per unit.
            Exec("insert into esordd (odtxnt, odskun, odquty, odfpri, odtype) values (@t, @k, 2, 100, 'S')", "@t", txnt, "@k", skun);
            string pos = "/UnionMallSync/POSSite/PosService.svc";
            // Each POS SOAP operation is answered at one service path, keyed by operation name.
            Answer("127.0.0.1", pos, "POSORDERS", Soap("<POSORDERSResponse xmlns=\"http://tempuri.org/\"><POSORDERSResult xmlns:a=\"http://schemas.datacontract.org/2004/07/ECommon\"><a:_Pos>0</a:_Pos></POSORDERSResult></POSORDERSResponse>"));
            Answer("127.0.0.1", pos, "InsertEsordiByKEY", Soap("<InsertEsordiByKEYResponse xmlns=\"http://tempuri.org/\"/>"));
            Answer("127.0.0.1", pos, "CN_insert_esordl", Soap("<CN_insert_esordlResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("PDD", "Order", "PosAdjustOrder", txnt);

            Assert.Equal("Y", run.Status);
            // The message is the order number, "|", then the SKU repeated once per unit and joined
            // by commas.
            Assert.Contains("<msg>" + txnt + "|" + skun + "," + skun + "</msg>", run.CallsTo("POSORDERS").Single()["body"].ToString());
            // Marking the order shipped inserts the SLEND property through InsertEsordiByKEY.
            Assert.Contains("<key>SLEND</key>", run.CallsTo("InsertEsordiByKEY").Single()["body"].ToString());
            Assert.Contains("订单出货完成:" + txnt + "|", run.Log);
        }
    }

    /// <summary>
    /// The jobs of VIP's orders (VIPOrder), run from the start against the database stand-in: VIP's
    /// orders and settlements come from the ERP's procedures; the sales go to the shop CID26.
    /// </summary>
    public class VipOrderJobTests
    {
        /// <summary>
        /// Yesterday is the trade date of every order these tests book.
        /// </summary>
        private static readonly string Yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");

        // Rows of cnselbevo (the sales and the warehouse's figures), @p the value given.
        private static DataTable Core(string sql, string value)
        {
            // Core runs a query on the core database with the value bound as @p.
            return Tiger.Common.DBClient.GetDBData(sql, new[] { new System.Data.SqlClient.SqlParameter("@p", value) }, Tools.tiger0).Tables[0];
        }

        // The shop's sales lines of a sku posted to cnselbevo: till, sale or return, units.
        private static DataTable Sales(string skun)
        {
            // Ordering by tdsorr puts returns ('R') before sales ('S').
            return Core("select tdcrid, tdsorr, tdquty from crctrd where tdskun = @p order by tdsorr", skun);
        }

        // An ERP order paid yesterday with lines (sku, type S or R, units, price).
        private static string ErpOrder(params object[] lines)
        {
            string txnt = NewCode("GIOCN", 9);
            // Both the creation date and the paid date are set to yesterday.
            Exec("insert into esordh (ohtxnt, ohstat, ohcdat, ohpdat) values (@t, 'V', @d::date, @d::date)", "@t", txnt, "@d", Yesterday);
            // The lines come in fours: SKU, type, units, price. With no arguments, the order has
            // no lines.
            for (int i = 0; i < lines.Length; i += 4)
                Exec("insert into esordd (odtxnt, odskun, odtype, odquty, odfpri) values (@t, @k, @y, @q, @p)", "@t", txnt, "@k", lines[i], "@y", lines[i + 1], "@q", lines[i + 2], "@p", lines[i + 3]);
            return txnt;
        }

        [Fact]
        public void DownloadOrderByProcBooksEachPoAsAnOrderAndItsSalesAndClosesThePo()
        {
            string po = NewCode("PO", 12), skun = NewCode("VD", 13);
            // The PO is dated yesterday and is expected to be closed after the run.
            Exec("insert into vip_po (po, trandate) values (@po, @d::date)", "@po", po, "@d", Yesterday);
            Exec("insert into vip_salestable (po, trandate, skun, settle, qty) values (@po, @d::date, @s, 116, 2)", "@po", po, "@d", Yesterday, "@s", skun);
            // No posting of the shop is running (the job waits for it to end).
            ExecOn("delete from syproc where prshop = 'CID26'", Tools.tiger0);

            JobRun run = Run("VIP", "Order", "DownloadOrderByProc");

            Assert.Equal("Y", run.Status);
            Assert.Equal("Y", Scalar("select state from vip_po where po = @po", "@po", po));
            // The deal code is yesterday without dashes, the PO, and " 1" for its first order.
            string deal = DateTime.Today.AddDays(-1).ToString("yyyyMMdd") + po + " 1";
            string id = Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal).ToString();
            Assert.Equal(new object[] { skun, 2, 116m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // vip_datad links the PO to the ERP order that was made for it.
            Assert.Equal(id, Scalar("select orderid from vip_datad where po = @po", "@po", po));
            // PO sales are posted as till 888.
            Assert.Equal(new object[] { "888", "S", 2 }, Sales(skun).Rows[0].ItemArray);
        }

        [Fact]
        public void DownLoadOrderTigerPostsTheAdjustmentOrdersSalesAndReturnsApart()
        {
            string sold = NewCode("VS", 13), returned = NewCode("VR", 13);
            // One order holds a sale of 1 unit and a return of 2 units.
            string txnt = ErpOrder(sold, "S", 1, 116m, returned, "R", 2, 50m);

            JobRun run = Run("VIP", "Order", "DownLoadOrder_tiger", txnt);

            Assert.Equal("Y", run.Status);
            // Adjustment orders are posted as till 999, with sales and returns on separate lines.
            Assert.Equal(new object[] { "999", "S", 1 }, Sales(sold).Rows[0].ItemArray);
            Assert.Equal(new object[] { "999", "R", 2 }, Sales(returned).Rows[0].ItemArray);
        }

        [Fact]
        public void DownLoadPromoOrderTigerPostsThePromotionFeeOrdersSales()
        {
            string skun = NewCode("VP", 13);
            string txnt = ErpOrder(skun, "S", 1, 30m);

            JobRun run = Run("VIP", "Order", "DownLoadPromoOrder_tiger", txnt);

            Assert.Equal("Y", run.Status);
            // Promotion-fee orders are posted as till 111.
            Assert.Equal(new object[] { "111", "S", 1 }, Sales(skun).Rows[0].ItemArray);
        }

        [Fact]
        public void DownLoadPromoOrderTigerOfAnOrderWithoutLinesPostsNothing()
        {
            // An order with no lines.
            JobRun run = Run("VIP", "Order", "DownLoadPromoOrder_tiger", ErpOrder());

            Assert.Equal("Y", run.Status);
            // The log reports a total of 0 orders and the job still succeeds.
            Assert.Contains("VIP唯品会拉单开始:订单数量总计:0|", run.Log);
        }

        [Fact]
        public void RefundPostsTheSettledDifferenceOfAReturnPeriodAndClosesIt()
        {
            string po = NewCode("PO", 12), skun = NewCode("VR", 13);
            // A random period number keeps this test's vip_refundseqn row apart.
            int seqn = new Random().Next(100000, int.MaxValue);
            // Three units are booked at 116, and 2 units (232) are settled, so one unit is
            // returned.
            Exec("insert into vip_salestable (po, trandate, skun, settle, qty) values (@po, @d::date, @s, 116, 3)", "@po", po, "@d", Yesterday, "@s", skun);
            Exec("insert into vip_refundseqn (seqn, type) values (@n, 'N')", "@n", seqn);
            Exec("insert into vip_settledetail values (@n, 'N', @po, @s, 2, 232)", "@n", seqn, "@po", po, "@s", skun);
            ExecOn("delete from syproc where prshop = 'CID26'", Tools.tiger0);
            ExecOn("insert into newonline_shopdata values (@d::date, 'CID26', 0, 0) on conflict do nothing", Tools.tiger0, "@d", Yesterday);
            // The day's orders are booked (the flag the refunds wait for).
            object flag = Scalar("select value from vip_setting where name = 'downloadOrder'");
            Exec("update vip_setting set value = 'Y' where name = 'downloadOrder'");
            JobRun run;
            try { run = Run("VIP", "Order", "Refund"); }
            finally { Exec("update vip_setting set value = @v where name = 'downloadOrder'", "@v", flag); }

            Assert.Equal("Y", run.Status);
            // The period gets the adjustment number "VR", the period number and "-1", and is
            // closed with 'Y'.
            Assert.Equal(new object[] { "VR" + seqn + "-1", "Y" }, Rows("select txnt, state from vip_refundseqn where seqn = @n and type = 'N'", "@n", seqn).Rows[0].ItemArray);
            // The difference is posted as till 999, a return of 1 unit.
            Assert.Equal(new object[] { "999", "R", 1 }, Sales(skun).Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadRefundOrderByProcPostsThePromotionFeeOfAPeriodAndClosesIt()
        {
            string po = NewCode("PO", 12), skun = NewCode("VF", 13);
            int seqn = new Random().Next(100000, int.MaxValue);
            Exec("insert into vip_salestable (po, trandate, skun, settle, qty) values (@po, @d::date, @s, 116, 2)", "@po", po, "@d", Yesterday, "@s", skun);
            // Type 'Y' marks a promotion-fee period.
            Exec("insert into vip_refundseqn (seqn, type) values (@n, 'Y')", "@n", seqn);
            // Two units are settled for 200.
            Exec("insert into vip_settledetail values (@n, 'Y', @po, @s, 2, 200)", "@n", seqn, "@po", po, "@s", skun);
            ExecOn("delete from syproc where prshop = 'CID26'", Tools.tiger0);
            ExecOn("insert into newonline_shopdata values (@d::date, 'CID26', 0, 0) on conflict do nothing", Tools.tiger0, "@d", Yesterday);
            object flag = Scalar("select value from vip_setting where name = 'downloadOrder'");
            Exec("update vip_setting set value = 'Y' where name = 'downloadOrder'");
            JobRun run;
            try { run = Run("VIP", "Order", "DownloadRefundOrderByProc"); }
            finally { Exec("update vip_setting set value = @v where name = 'downloadOrder'", "@v", flag); }

            Assert.Equal("Y", run.Status);
            // Promotion-fee periods get the "VP" prefix.
            Assert.Equal(new object[] { "VP" + seqn + "-1", "Y" }, Rows("select txnt, state from vip_refundseqn where seqn = @n and type = 'Y'", "@n", seqn).Rows[0].ItemArray);
            // Sorted by tdsorr, both a return and a sale of 2 units are posted on till 111.
            Assert.Equal(new object[] { new object[] { "111", "R", 2 }, new object[] { "111", "S", 2 } }, Sales(skun).Rows.Cast<DataRow>().Select(r => r.ItemArray).ToArray());
        }

        [Fact]
        public void PostOrderFillsYesterdaysEshopSalesAndReleasesTheHeldPosting()
        {
            string skun = NewCode("VO", 13), txnt = ErpOrder(skun, "S", 2, 50m);
            // Only orders of origin VIP are expected in the e-shop sales.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, 'CFROM', 'VIP')", "@t", txnt);
            Exec("insert into syproc_hold (prshop) values ('CID26')");
            // A hold row on the eshop side and a running row on the core side are seeded for
            // CID26, and the run must clear the core row.
            ExecOn("insert into syproc (prshop) values ('CID26')", Tools.tiger0);

            JobRun run = Run("VIP", "Order", "postOrder");

            Assert.Equal("Y", run.Status);
            // The sales figure is 2 units × 50 = 100.
            Assert.Equal(new object[] { "VIP", 2, 100m }, Rows("select cfrom, qty, sales from olap.eshopsales where txnt = @t", "@t", txnt).Rows[0].ItemArray);
            Assert.Empty(Core("select * from syproc where prshop = @p", "CID26").Rows);
            // The hold row is removed here, since the run is only checked for clearing the core
            // row.
            Exec("delete from syproc_hold where prshop = 'CID26'");
        }

        [Fact]
        public void InsertTiger7MakesYesterdaysFiguresOfEachShop()
        {
            string shop = NewCode("S", 8);
            // SqlOn binds its values by position as @p0 and @p1.
            SqlOn("insert into crctrh (thtdat, thshop, thcrid, thinvo) values (@p0::date, @p1, '1', 1)", Tools.tiger0, Yesterday, shop);
            SqlOn("insert into crctrd (tdtdat, tdshop, tdcrid, tdinvo, tdsorr, tdskun, tdquty, tdsubt) values (@p0::date, @p1, '1', 1, 'S', 'X', 3, 300)", Tools.tiger0, Yesterday, shop);

            JobRun run = Run("VIP", "Order", "insertTiger7");

            Assert.Equal("Y", run.Status);
            // The shop's figures for yesterday are the sum of its sales lines: 3 units and 300.
            Assert.Equal(new object[] { 3, 300m }, Core("select qty, sales from newonline_shopdata where shop = @p", shop).Rows[0].ItemArray);
        }

        [Fact]
        public void VipWriteMailSendsYesterdaysSalesWithThePeriodsAdjusted()
        {
            string po = NewCode("PO", 12), txnt = NewCode("VR", 10);
            int seqn = new Random().Next(100000, int.MaxValue);
            // The period is open ('P') and has an adjustment number, so the report includes it.
            Exec("insert into vip_refundseqn (seqn, type, txnt, state) values (@n, 'N', @t, 'P')", "@n", seqn, "@t", txnt);
            // vip_adjust is filled by position. The values include the booked 3 units (348), the
            // settled 2 units (232) and the difference of -1 unit (-116).
            Exec("insert into vip_adjust values (@n, 'N', @t, @po, 'X', 3, 348, 2, 232, -1, -116, 40)", "@n", seqn, "@t", txnt, "@po", po);

            JobRun run = Run("VIP", "Order", "VIPWriteMail");
            // The period is closed again, so that no later refund run takes it.
            Exec("update vip_refundseqn set state = 'Y' where seqn = @n", "@n", seqn);

            Assert.Equal("Y", run.Status);
            DataRow mail = Rows("select title, body from vip_mail order by seqn desc limit 1").Rows[0];
            // The title starts with the report's heading text and yesterday's date.
            Assert.StartsWith("唯品会" + Yesterday + "销售 共计:", mail["title"].ToString());
            // The body's table has header cells holding the period number and the PO.
            Assert.Contains(">" + seqn + "</th><th style=\"width:100px;border:1px solid black;\">" + po + "</th>", mail["body"].ToString());
        }
    }

    /// <summary>
    /// The jobs of the web shop's orders (EshopOrder): the cloud database (appSettings DataAzure) is
    /// the ERP's stand-in itself, so each order it gives is already stored here.
    /// </summary>
    public class EshopOrderJobTests
    {
        [Fact]
        public void DownloadFinishesTheRequestedOrderAndLogsTheMarketsOrdersOnce()
        {
            // One market, one order that a user requested, and one other order of that market.
            string market = NewCode("K"), requested = NewCode("GIO"), marketOrder = NewCode("GIO");
            Exec("insert into azure_market (ammakt) values (@m)", "@m", market);
            foreach (string id in new[] { requested, marketOrder })
            {
                Exec("insert into esordh (ohtxnt, ohstat, ohmakt, ohcdat) values (@id, 'V', @m, now())", "@id", id, "@m", market);
                // Each order is paid 99 by ATM, which the download log records.
                Exec("insert into esordp (optxnt, opamnt, oppaym) values (@id, 99, 'ATM')", "@id", id);
            }
            // The request row makes Download finish this particular order.
            Exec("insert into azure_userrequireorder (urtxnt) values (@id)", "@id", requested);

            JobRun run = Run("Eshop", "Order", "Download");
            // The second run uses the lower-case method name and must also succeed without storing
            // anything twice.
            JobRun again = Run("Eshop", "Order", "downloadorder");

            Assert.Equal("Y", run.Status);
            Assert.Equal("Y", again.Status);
            Assert.Contains("完成:" + requested + "|", run.Log);
            // The request is marked done ('Y').
            Assert.Equal("Y", Scalar("select urstat from azure_userrequireorder where urtxnt = @id", "@id", requested));
            // The requested order is still stored exactly once after the two runs.
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from esordh where ohtxnt = @id", "@id", requested)));
            // The market's order is logged once with its status 'V' and pay type 'ATM', despite
            // the two runs.
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from azure_downloadlog where orderid = @id and status = 'V' and ptyp = 'ATM'", "@id", marketOrder)));
        }

        [Fact]
        public void TestDownloadReadsTheOrderFromTheCloudAndCopiesNoPointsWhereItHasNone()
        {
            string id = NewCode("GIO");
            // The order has no points rows.
            Exec("insert into esordh (ohtxnt, ohstat, ohcdat) values (@id, 'V', now())", "@id", id);

            JobRun run = Run("Eshop", "Order", "testDownload", id);

            Assert.Equal("Y", run.Status);
            // When the order has no points, no points rows are copied.
            Assert.Equal(0L, Convert.ToInt64(Scalar("select count(*) from azure_orderpoint where ptval1 = @id", "@id", id)));
        }
    }
}
