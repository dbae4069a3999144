/*
 * Runs the Amazon, Wish and Shopee jobs end to end. Each test seeds ERP tables with Exec,
 * registers canned HTTP answers per host and path with Answer, runs one job with Run(mall, kind,
 * method, parameter), and then checks the returned JobRun's Status, Log, Mails and Calls along
 * with the rows and files the job left behind. Style, Po and Edi build fixtures, and Sent and
 * Posted decode the form or JSON bodies a job sent to one API path. Codes come from NewCode or
 * random numbers, and the checks filter on them. The EDI tests follow a purchase order's file
 * through the NEW, COMFIRM, SENGDGOODS and OK folders, and the answers land in OUT.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of Amazon (its sales reports, EDI purchase orders, listing pages and product files),
    /// Wish (its merchant API) and the TELDATIX Shopee shop, run from the start against the stand-ins.
    /// </summary>
    public class AmazonWishJobTests
    {
        // A style of 11 characters with SKUs (colour 2 + size 2): code, colour name, size name, stock.
        private static string Style(params string[] skus)
        {
            // The style code is 11 characters, and each SKU code is the style plus its 4-character
            // colour-and-size part.
            string style = NewCode("W", 10);
            // Every SKU inherits this style's oriprice 299 and price 199. Later tests expect 299
            // as the list price (msrp, priceWithCurrency).
            Exec("insert into um_style (style, oriprice, price) values (@s, 299, 199)", "@s", style);
            // The skus array is read in groups of 4. A call with 8 values makes 2 SKUs, and a
            // count that is not a multiple of 4 throws an IndexOutOfRangeException on skus[i +
            // 1..3].
            for (int i = 0; i < skus.Length; i += 4)
                Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand, price) values (@k, @s, left(@c, 2), @cn, right(@c, 2), @sn, @q, 99)",
                    "@k", style + skus[i], "@s", style, "@c", skus[i], "@cn", skus[i + 1], "@sn", skus[i + 2], "@q", int.Parse(skus[i + 3]));
            // For example, Style("0101", "白色", "S", "5") gives SKU style+"0101" with colrid "01"
            // (left 2), sizeid "01" (right 2), stock 5 and SKU price 99.
            return style;
        }

        // The first column of the rows, joined by "|".
        private static string Joined(string sql, params object[] nameValues)
        {
            // Only column 0 of each row is used, so the SQL builds the whole compared text in one
            // expression, and the query's order by fixes the order of the parts.
            return string.Join("|", Rows(sql, nameValues).Rows.Cast<DataRow>().Select(r => r[0]));
        }

        /// <summary>
        /// The Product Download job must empty both tables, including rows it did not create.
        /// </summary>
        [Fact]
        public void AmazonProductDownloadEmptiesTheItFileTables()
        {
            // One statement seeds a row into each table, so a count of 0 afterwards proves the job
            // cleared them.
            Exec("insert into nitah (njnumb) values ('J1'); insert into nitah_master (njnumb) values ('J1')");

            JobRun run = Run("Amazon", "Product", "Download");

            Assert.Equal("Y", run.Status);
            Assert.Equal(0L, Scalar("select count(*) from nitah"));
            Assert.Equal(0L, Scalar("select count(*) from nitah_master"));
        }

        /// <summary>
        /// Each case pairs an OnSale method with a parameter that the Amazon mall refuses.
        /// </summary>
        [Theory]
        [InlineData("Upload", "")]
        [InlineData("GetOnSaleInvy", "A01")]
        [InlineData("GetRate", "")]
        [InlineData("GetLogisticsTrace", "1")]
        [InlineData("DownloadInventory", "TELDATIX")]
        public void AmazonOnSaleFailsWhatTheMallDoesNotSupport(string method, string para)
        {
            // The parameter is passed as given. Only the failure is checked, not how the parameter
            // is read.
            JobRun run = Run("Amazon", "OnSale", method, para);

            Assert.Equal("F", run.Status);
            // This text is the default message of .NET's NotSupportedException, so the run log
            // must carry the exception's message.
            Assert.Contains(run.Log, l => l.Contains("Specified method is not supported"));
        }

        /// <summary>
        /// Both sites AMAZON and AMAZON2 must be priced from the same product page path.
        /// </summary>
        [Fact]
        public void AmazonDownPriceBySkuKeepsThePriceOfEachProductPage()
        {
            string one = NewCode("B0"), two = NewCode("B0");
            // Both rows start at price '1', so any other value afterwards comes from the fetched
            // page.
            Exec("insert into um_onsaleprice (site, styleid, price) values ('AMAZON', @a, '1'), ('AMAZON2', @b, '1')", "@a", one, "@b", two);
            Answer("www.amazon.cn", "/gp/product/" + one + "/ref=twister_dp_update", "_", "<span id=\"actualPriceValue\"><b class=\"priceLarge\">￥199.00</b></span>");
            // The page shows a range here. The test expects the lower bound, 88.50, with the
            // spaces after the currency sign dropped.
            Answer("www.amazon.cn", "/gp/product/" + two + "/ref=twister_dp_update", "_", "<span id=\"actualPriceValue\"><b class=\"priceLarge\">￥ 88.50 - ￥ 99.00</b></span>");

            JobRun run = Run("Amazon", "OnSale", "downPriceBySku");

            Assert.Equal("Y", run.Status);
            // Prices are kept as text with two decimals, as shown on the page.
            Assert.Equal("199.00", Scalar("select price from um_onsaleprice where site = 'AMAZON' and styleid = @a", "@a", one));
            Assert.Equal("88.50", Scalar("select price from um_onsaleprice where site = 'AMAZON2' and styleid = @b", "@b", two));
        }

        /// <summary>
        /// Thousands separators must not cut the number short.
        /// </summary>
        [Fact]
        public void AmazonDownPriceBySkuKeepsAPriceInThousandsWhole()
        {
            string one = NewCode("B0");
            Exec("insert into um_onsaleprice (site, styleid, price) values ('AMAZON', @a, '1')", "@a", one);
            // For example, "￥1,299.00" must be stored as "1299.00", with the comma removed rather
            // than ending the number at 1.
            Answer("www.amazon.cn", "/gp/product/" + one + "/ref=twister_dp_update", "_", "<span id=\"actualPriceValue\"><b class=\"priceLarge\">￥1,299.00</b></span>");

            JobRun run = Run("Amazon", "OnSale", "downPriceBySku");

            Assert.Equal("Y", run.Status);
            Assert.Equal("1299.00", Scalar("select price from um_onsaleprice where site = 'AMAZON' and styleid = @a", "@a", one));
        }

        /// <summary>
        /// The description page is written under a folder named by today's date, so the test
        /// rebuilds that path the same way.
        /// </summary>
        [Fact]
        public void AmazonUploadProductWritesTheStyleDescriptionPage()
        {
            string style = Style("0101", "白色", "S", "5");
            // Only the CN description is seeded, and the test expects that text in the page.
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'CN', '短袖T恤', '纯棉短袖')", "@s", style);

            JobRun run = Run("Amazon", "Product", "UploadProduct", style);

            Assert.Equal("Y", run.Status);
            string page = Path.Combine("/var/lib/unionmallsync/AmazonItem", DateTime.Today.ToString("yyyyMMdd"), style + ".html");
            Assert.Contains("纯棉短袖", File.ReadAllText(page));
        }

        [Fact]
        public void AmazonCreateProductShoesWritesTheCatalogFeedOfTheStyle()
        {
            // The second SKU has stock 0, but the feed is still built for the style.
            string style = Style("0101", "白色", "M", "7", "0102", "白色", "L", "0");
            // The job writes its feed into this folder, so the test creates it first. On a
            // non-Windows host "D:/..." is a relative path under the working directory.
            Directory.CreateDirectory("D:/UnionMall/AmazonItem");

            JobRun run = Run("Amazon", "Product", "createproductshoes", style);

            Assert.Equal("Y", run.Status);
            string feed = File.ReadAllText("D:/UnionMall/AmazonItem/" + style + ".xml");
            Assert.Contains("<articleNumber>" + style + "</articleNumber>", feed);
            Assert.Contains("<vendorSku>" + style + "0101</vendorSku>", feed);
            // 299 is the style's oriprice from Style, not its price 199 or the SKU price 99.
            Assert.Contains("<priceWithCurrency>299</priceWithCurrency>", feed);
        }

        /// <summary>
        /// The sheet is read back from the newest file in the AMAZON price-follow folder.
        /// </summary>
        [Fact]
        public void AmazonUpdatePriceWritesTheFollowedPricesSheet()
        {
            string sku = NewCode("P");
            Exec("insert into um_followprice (site, sku, asin, mallid, productname, qty, oldprice, curprice, newwhlprice, newprice) values ('AMAZON', @k, 'PA1', 'CA1', 'T恤', 3, 120, 110, 80, 70)", "@k", sku);

            JobRun run = Run("Amazon", "Product", "UpdatePrice");

            Assert.Equal("Y", run.Status);
            // Older sheets from earlier runs may remain, so the file with the latest write time is
            // taken.
            string sheet = Directory.GetFiles("/var/lib/unionmallsync/PriceFollow/AMAZON").OrderBy(File.GetLastWriteTimeUtc).Last();
            // The expected columns are asin, mallid, name, qty, new wholesale price (80), old
            // price (120), new price (70) and current price (110). The last value, 10.00, equals
            // both 120−110 and 80−70, so the test does not pin down which difference it is.
            Assert.Contains("PA1,CA1,T恤,3,80.00,120.00,70.00,110.00,10.00", File.ReadAllText(sheet));
        }

        /// <summary>
        /// Each amsale report becomes one order, identified in esordi by the CREFE property whose
        /// value is the report code plus "_1".
        /// </summary>
        [Fact]
        public void AmazonDownLoadOrder2SavesEachSalesReportAsAnOrderAndMailsABadSku()
        {
            string good = NewCode("T"), bad = NewCode("T"), sku = NewCode("A", 14);
            Exec("insert into amsale (astxnt, ascrid) values (@g, '5'), (@b, '5')", "@g", good, "@b", bad);
            // The good report has two lines of the same SKU: qty 2 at 50 and qty 1 at 80. The bad
            // report's only SKU is 'SHORT'.
            Exec("insert into amsaled (adtxnt, adskun, adquty, adnpri) values (@g, @k, 2, 50), (@g, @k, 1, 80), (@b, 'SHORT', 1, 10)", "@g", good, "@b", bad, "@k", sku);

            JobRun run = Run("Amazon", "Order", "DownLoadOrder2");

            Assert.Equal("Y", run.Status);
            object id = Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", good + "_1");
            // The two lines merge into one order line. Qty 2+1=3, and price (2×50 + 1×80)/3 =
            // 180/3 = 60.
            Assert.Equal(new object[] { sku, 3, 60m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // A report with an unknown SKU produces no order at all. Instead a mail names the SKU,
            // and the log gets a "|F" line keyed by the report code plus "_1".
            Assert.Null(Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", bad + "_1"));
            Assert.Contains(run.Mails, m => m.StartsWith("VIP唯品会 运行拉单时出错") && m.Contains("SHORT"));
            Assert.Contains(run.Log, l => l.Contains(bad + "_1:找不到款号|F"));
        }

        /// <summary>
        /// A sale and its return of the same SKU must not keep the rest of the report from being
        /// booked.
        /// </summary>
        [Fact]
        public void AmazonDownLoadOrder2BooksTheOtherLinesOfAReportWhereASaleAndItsReturnCancelOut()
        {
            string txnt = NewCode("T"), back = NewCode("A", 14), kept = NewCode("A", 14);
            Exec("insert into amsale (astxnt, ascrid) values (@t, '5')", "@t", txnt);
            // Lines of back are qty 1 and −1 at 50, which net to 0. The kept line is qty 1 at 80.
            Exec("insert into amsaled (adtxnt, adskun, adquty, adnpri) values (@t, @b, 1, 50), (@t, @b, -1, 50), (@t, @k, 1, 80)", "@t", txnt, "@b", back, "@k", kept);

            JobRun run = Run("Amazon", "Order", "DownLoadOrder2");

            Assert.Equal("Y", run.Status);
            object id = Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", txnt + "_1");
            // Single() asserts that exactly one order line remains, the kept SKU with qty 1 at 80.
            // The cancelled pair leaves no line.
            Assert.Equal(new object[] { kept, 1, 80m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows.Cast<DataRow>().Single().ItemArray);
        }

        /// <summary>
        /// A month-end report with no matching daily report must let the download finish rather
        /// than loop or wait.
        /// </summary>
        [Fact]
        public void AmazonDownloadOfAMonthEndReportWithoutItsDailyReportEnds()
        {
            // The folder of the sales reports (setting AmazonOrder) holds yesterday's month-end report alone.
            string folder = "/var/lib/unionmallsync/AmazonOrder";
            // The folder is emptied so that yesterday's month-end file is the only report the job
            // finds.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            // The file name is yesterday's date in yyyyMMdd followed by MONTHEND.CSV. Its content
            // "x" is not a valid report.
            File.WriteAllText(Path.Combine(folder, DateTime.Today.AddDays(-1).ToString("yyyyMMdd") + "MONTHEND.CSV"), "x");

            // The job runs on another task so the 60-second wait below can turn a hang into a test
            // failure.
            Task<JobRun> job = Task.Run(() => Run("Amazon", "Order", "Download"));

            Assert.True(job.Wait(TimeSpan.FromSeconds(60)), "Download did not end");
            Assert.Equal("Y", job.Result.Status);
        }

        // A listing item of the Amazon search pages: its product page and the 11-digit style in its title.
        private static string Item(string page, string style)
        {
            // Item pages are linked under /dp/, and the 11-digit style follows the brand word in
            // the title, which is where the listing jobs read it from.
            return "<div class=\"data\"><h3 class=\"title\"><a class=\"title\" href=\"http://www.amazon.cn/dp/" + page + "\" target=\"_blank\">SELBEVO T恤 " + style
                + "</a></h3><span class=\"price addon\"> ￥99.00</span></div>";
        }

        /// <summary>
        /// downAll reads the search pages, tags every SKU it finds on a product page, and untags
        /// SKUs it no longer finds.
        /// </summary>
        [Fact]
        public void AmazonDownAllTagsTheListedSkusAndUntagsTheOthers()
        {
            // The style is 6 random digits plus "00000", 11 digits in all, to match the style in
            // the listing title.
            string style = new Random().Next(100000, 999999) + "00000", gone = NewCode("G0000", 11);
            // The page names the colour 黑色, and um_stylecolor maps that name to colour id 09 for
            // this style.
            Exec("insert into um_stylecolor (style, colrname, colrid) values (@s, '黑色', '09')", "@s", style);
            Exec("insert into um_tagsale (channel, skuid, tag) values ('12', @g, 'SLTAG')", "@g", gone);
            // The gone row is keyed by the first 11 characters of the gone SKU, its style part.
            Exec("insert into um_onsaleprice (site, styleid, price) values ('AMAZON', @g, '9')", "@g", gone.Substring(0, 11));
            // The search page must contain "resultCount" for the listing to be read. Here it lists
            // one item, T1.
            Answer("www.amazon.cn", "/s/ref=sr_pg_noss", "_", "resultCount" + Item("T1", style));
            // The color_size value gives the colour name and size. The colorImages script gives
            // image URLs per colour id.
            Answer("www.amazon.cn", "/dp/T1", "_", "<input type=\"hidden\" name=\"variationDimensionValue.color_size\" value=\"黑色,M\"/>"
                + "var initialColorImages = colorImages[defaultColor];colorImages = {\"09\":[{\"main\":[\"http://img.example/09.jpg\"]}]};");

            JobRun run = Run("Amazon", "OnSale", "downAll");

            Assert.Equal("Y", run.Status);
            // The tagged SKU is the style plus colour 09 plus size part 02, derived from the
            // page's "黑色,M".
            Assert.Equal(1L, Scalar("select count(*) from um_tagsale where channel = '12' and skuid = @k and tag = 'SLTAG'", "@k", style + "0902"));
            Assert.Equal(0L, Scalar("select count(*) from um_tagsale where skuid = @g", "@g", gone));
            // The gone style's price row is marked status N rather than deleted.
            Assert.Equal("N", Scalar("select status from um_onsaleprice where site = 'AMAZON' and styleid = @g", "@g", gone.Substring(0, 11)));
            // The main image for colour 09 is stored per style and colour.
            Assert.Equal("http://img.example/09.jpg", Scalar("select imageurl from um_amazonstyleimage where styleid = @s and colorid = '09'", "@s", style));
        }

        /// <summary>
        /// A product page that never loads must neither hang the job nor drop tags that were
        /// already set.
        /// </summary>
        [Fact]
        public void AmazonDownAllEndsAndKeepsTheTagsWhenAProductPageCannotBeFetched()
        {
            string style = new Random().Next(100000, 999999) + "00002";
            Exec("insert into um_tagsale (channel, skuid, tag) values ('12', @k, 'SLTAG')", "@k", style + "0902");
            // The listing names item T2, whose page is answered below with a redirect.
            Answer("www.amazon.cn", "/s/ref=sr_pg_noss", "_", "resultCount" + Item("T2", style));
            // The product page's address leads nowhere: every fetch of it fails.
            Answer("www.amazon.cn", "/dp/T2", "_", "HTTP 302\nLocation: http://127.0.0.1:1/dp/T2\n\n");

            // As with the month-end test, the job runs on another task with a 60-second limit.
            Task<JobRun> job = Task.Run(() => Run("Amazon", "OnSale", "downAll"));

            Assert.True(job.Wait(TimeSpan.FromSeconds(60)), "downAll did not end");
            Assert.Equal("Y", job.Result.Status);
            // The tag set before the run must still be present, because no page proved the SKU
            // gone.
            Assert.Equal(1L, Scalar("select count(*) from um_tagsale where channel = '12' and skuid = @k and tag = 'SLTAG'", "@k", style + "0902"));
        }

        /// <summary>
        /// DownLoad walks the category pages and records, per style, the category, page and
        /// position where the style shows up.
        /// </summary>
        [Fact]
        public void AmazonDownLoadRecordsWhereTheStylesShowInTheCategories()
        {
            string style = new Random().Next(100000, 999999) + "00001";
            // The category pages use this path with the page number appended.
            string cate = "/gp/search/rh=n:2152154051&page=";
            // Page 0 lists the categories and a "more" link. The job follows that link to /more1.
            Answer("www.amazon.cn", cate + "0", "_", "<h2 >类别</h2><ul><li>T恤</li></ul><a href=\"/more1\"><span class=\"refinementLink seeMore\">更多</span></a>");
            Answer("www.amazon.cn", "/more1", "_", "SELBEVO");
            Answer("www.amazon.cn", cate + "1", "_", "resultCount");
            // The second item carries the seeded style, so it is expected at rank 2 on page 1. The
            // first item's style 11111111111 is not checked.
            Answer("www.amazon.cn", cate + "1&page=1", "_", Item("C1", "11111111111") + Item("C2", style));

            JobRun run = Run("Amazon", "OnSale", "DownLoad");

            Assert.Equal("Y", run.Status);
            // The expected row is categoryid 女装 with page 1 and rank 2, under channel '12' as in
            // the other Amazon checks.
            Assert.Equal(new object[] { "女装", 1, 2 }, Rows("select categoryid, page, rank from um_catetagsale where channel = '12' and styleid = @s", "@s", style).Rows[0].ItemArray);
        }

        // Wish's merchant API: the answers to one endpoint in turn, and the forms it was sent.
        private static void Wish(string path, params string[] answers)
        {
            Answer("merchant.wish.com", "/api/v1/" + path, "_", answers);
        }

        private static NameValueCollection[] Sent(JobRun run, string path)
        {
            // Each call recorded for the path is parsed from its URL-encoded form body. A path
            // never called gives an empty array.
            return run.Calls.Where(c => (string)c["path"] == "/api/v1/" + path).Select(c => HttpUtility.ParseQueryString(c["body"].ToString())).ToArray();
        }

        /// <summary>
        /// The download pages through products with start values until Wish returns an empty data
        /// list.
        /// </summary>
        [Fact]
        public void WishDownloadSkuKeepsTheIdsOfTheProductsAndVariants()
        {
            string style = NewCode("W", 10);
            // The first page holds one product with two variants: V1 disabled and V2 enabled. The
            // second answer is an empty page that ends the paging.
            Wish("product/multi-get", "{\"code\":0,\"data\":[{\"Product\":{\"id\":\"P" + style + "\",\"parent_sku\":\"" + style + "\",\"variants\":["
                + "{\"Variant\":{\"sku\":\"" + style + "0101\",\"id\":\"V1\",\"enabled\":\"False\"}},{\"Variant\":{\"sku\":\"" + style + "0102\",\"id\":\"V2\",\"enabled\":\"True\"}}]}}]}",
                "{\"code\":0,\"data\":[]}");

            JobRun run = Run("Wish", "Product", "DownloadSku");

            Assert.Equal("Y", run.Status);
            // Two requests are expected, with start 0 and start 100, so the step between pages is
            // 100.
            Assert.Equal(new[] { "0", "100" }, Sent(run, "product/multi-get").Select(f => f["start"]));
            // Rows sort by ukgsku: the style (product row, P id, 0), then 0101 (V1, 1) and 0102
            // (V2, 0). So the disabled variant is stored with 1 and the enabled one with 0.
            Assert.Equal("P" + style + " P" + style + " 0|V1 P" + style + " 1|V2 P" + style + " 0", Joined("select ukusku || ' ' || ukusty || ' ' || ukunum from unskun where uksite = '52' and ukgsty = @s order by ukgsku", "@s", style));
        }

        /// <summary>
        /// When Wish refuses a variant, the add is repeated with the Wish size name from
        /// um_wishname.
        /// </summary>
        [Fact]
        public void WishAddItemCreatesTheProductAndItsVariantsRetryingWishsSizeName()
        {
            // NewID makes the colour and size names unique, so the um_wishname rows seeded below
            // match only this test.
            string white = NewID("白"), big = NewID("大");
            string style = Style("0101", white, "M", "9", "0102", white, big, "3");
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'EN', 'Tee', 'Cotton tee'), (@s, 'CN', 'T恤', '')", "@s", style);
            Exec("insert into um_wishname (kind, name, wishname) values ('COLOR', @w, 'White'), ('SIZE', @b, 'Large')", "@w", white, "@b", big);
            Wish("product/add", "{\"code\":0,\"data\":{}}");
            // The first variant/add answers code 1000, and the second, the retry, answers code 0.
            Wish("variant/add", "{\"code\":1000,\"data\":2231}", "{\"code\":0,\"data\":{}}");

            JobRun run = Run("Wish", "Product", "addItem", style);

            Assert.Equal("Y", run.Status);
            NameValueCollection product = Sent(run, "product/add").Single();
            // The first SKU goes with product/add. The name is the CN style name plus the first 8
            // characters of the style, and the description is the EN one. The inventory 4 is 5
            // below the SKU's stock 9, as 8 gives 3 in the stock test below.
            Assert.Equal(new[] { "T恤" + style.Substring(0, 8), "Cotton tee", style, style + "0101", "White", "M", "4", "99.00", "299", "SELBEVO", "2" },
                new[] { "name", "description", "parent_sku", "sku", "color", "size", "inventory", "price", "msrp", "brand", "shipping" }.Select(k => product[k]));
            // The second SKU's size goes first under its own name, then as "Large" after the
            // refusal.
            Assert.Equal(new[] { big, "Large" }, Sent(run, "variant/add").Select(f => f["size"]));
        }

        /// <summary>
        /// The Wish product id comes from unskun under site 'WISH', and the title from
        /// um_stylesetting.
        /// </summary>
        [Fact]
        public void WishUpdateDescSendsTheTitleDescriptionAndTags()
        {
            string style = Style("0101", "白色", "M", "9");
            // The description holds a CR LF line break, and the form is expected to carry only LF.
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'EN', 'Tee', 'Soft\r\ncotton')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('WISH', @s, 'Title', 'Cotton Tee')", "@s", style);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku) values ('WISH', @s, @s, 'P77')", "@s", style);
            Wish("product/update", "{\"code\":0,\"data\":{}}");

            JobRun run = Run("Wish", "Product", "UpdateDesc", style);

            Assert.Equal("Y", run.Status);
            // Exactly one product/update call is expected.
            NameValueCollection form = Sent(run, "product/update").Single();
            Assert.Equal(new[] { "P77", style, "Cotton Tee", "Soft\ncotton", "otton Tee" }, new[] { "id", "parent_sku", "name", "description", "tags" }.Select(k => form[k]));
        }

        /// <summary>
        /// An error code from Wish is logged as a failed line, but the run still ends with status
        /// Y.
        /// </summary>
        [Fact]
        public void WishUpdateImageSendsTheStylePhotoAndImagesAndFailsOnAnErrorCode()
        {
            string style = Style("0101", "白色", "M", "9");
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku) values ('WISH', @s, @s, 'P78')", "@s", style);
            Exec("insert into um_styleimage (style, colr, seq, url) values (@s, '01', 1, 'http://img.example/w1.jpg')", "@s", style);
            // Two photo files are placed for the style. The main_image check expects the second
            // file, 01_2_0_3_..., under the public productphoto URL.
            Photos(@"\\photos.example\productphoto", style, "01_2_1_1_1000_1000.jpg", "01_2_0_3_1000_1000.jpg");
            // Code 1004 is a non-zero code, which the job treats as failure.
            Wish("product/update", "{\"code\":1004,\"data\":\"no image\"}");

            JobRun run = Run("Wish", "Product", "UpdateImage", style);

            Assert.Equal("Y", run.Status);
            Assert.Equal("http://images.shop.example/productphoto/" + style + "/01_2_0_3_1000_1000.jpg", Sent(run, "product/update").Single()["main_image"]);
            // The extra images are sent as img tags built from the um_styleimage URLs.
            Assert.Contains("<img src=\"http://img.example/w1.jpg\" />", Sent(run, "product/update").Single()["extra_images"]);
            // The log line starts with the image-update failure text and ends with "|F", while the
            // run stays Y.
            Assert.Contains(run.Log, l => l.StartsWith("更新图片失败") && l.EndsWith("|F"));
        }

        /// <summary>
        /// When the inventory update for a SKU fails, the SKU is added as a new variant with its
        /// stock.
        /// </summary>
        [Fact]
        public void WishUpdateOnhandSendsTheStockAndAddsTheVariantWishLacks()
        {
            string white = NewID("白");
            string style = Style("0101", white, "M", "9", "0102", white, "L", "8");
            Exec("insert into um_wishname (kind, name, wishname) values ('COLOR', @w, 'White')", "@w", white);
            // The first SKU's update answers code 0. The second answers code 1000, which leads to
            // variant/add.
            Wish("variant/update-inventory", "{\"code\":0,\"data\":{}}", "{\"code\":1000,\"data\":2016}");
            Wish("variant/add", "{\"code\":0,\"data\":{}}");

            JobRun run = Run("Wish", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // Stocks 9 and 8 are sent as 4 and 3, 5 below each.
            Assert.Equal(new[] { "4", "3" }, Sent(run, "variant/update-inventory").Select(f => f["inventory"]));
            // Only the successful SKU is checked in um_invylog, under channel 52.
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 52 and skun = @k", "@k", style + "0101"));
            NameValueCollection add = Sent(run, "variant/add").Single();
            // The added variant uses the style as parent, the Wish colour name "White" and the
            // stock 3.
            Assert.Equal(new[] { style, style + "0102", "White", "L", "3" }, new[] { "parent_sku", "sku", "color", "size", "inventory" }.Select(k => add[k]));
        }

        [Fact]
        public void WishUpdatePriceSendsEachSkusPrice()
        {
            string style = Style("0101", "白色", "M", "9", "0102", "白色", "L", "8");
            // A CUR price in um_styleprice is keyed by the full SKU and overrides that SKU's own
            // price.
            Exec("insert into um_styleprice (site, style, pricetype, price) values ('WISH', @k, 'CUR', 25)", "@k", style + "0102");
            Wish("variant/update", "{\"code\":0,\"data\":{}}");

            JobRun run = Run("Wish", "Product", "UpdatePrice", style);

            Assert.Equal("Y", run.Status);
            // SKU 0101 keeps its SKU price 99, and 0102 gets the override 25. Both are sent with
            // two decimals.
            Assert.Equal(new[] { style + "0101 99.00", style + "0102 25.00" }, Sent(run, "variant/update").Select(f => f["sku"] + " " + f["price"]));
        }
        // The Shopee API of the TELDATIX shop: the answers to one call (item/get, items/get, ...) in turn.
        private static void Shopee(string path, params string[] answers)
        {
            Answer("partner.shopeemobile.com", "/api/v1/" + path, "_", answers);
        }

        private static JObject[] Posted(JobRun run, string path)
        {
            // Unlike Sent, the bodies here are parsed as JSON objects.
            return run.Calls.Where(c => (string)c["path"] == "/api/v1/" + path).Select(c => JObject.Parse(c["body"].ToString())).ToArray();
        }

        // An item of the shop as item/get gives it: SKU, variation id, stock, ...
        private static string ShopeeItem(params string[] variations)
        {
            // The variations array is read in groups of 3: SKU, variation id, stock.
            string json = "";
            for (int i = 0; i < variations.Length; i += 3)
                json += (json == "" ? "" : ",") + "{\"variation_sku\":\"" + variations[i] + "\",\"variation_id\":" + variations[i + 1] + ",\"stock\":" + variations[i + 2] + "}";
            // For example, ShopeeItem("X0101", "71", "2") gives
            // {"item":{"variations":[{"variation_sku":"X0101","variation_id":71,"stock":2}]}}.
            return "{\"item\":{\"variations\":[" + json + "]}}";
        }

        /// <summary>
        /// Only variations whose ERP stock differs from the shop's stock are sent.
        /// </summary>
        [Fact]
        public void ShopeeTeldatixUpdateOnhandSendsTheStockThatDiffersFromTheShops()
        {
            string style = Style("0101", "白色", "M", "9", "0102", "白色", "L", "4");
            // The random 9-digit item id separates this item's unskun rows and posts from those of
            // other runs.
            long item = new Random().Next(100000000, 999999999);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusty, ukusku) values ('ShopeeTeldatix', @a, @s, @i, '71'), ('ShopeeTeldatix', @b, @s, @i, '72')",
                "@a", style + "0101", "@b", style + "0102", "@s", style, "@i", item.ToString());
            // The shop holds stock 2 for 0101 (ERP 9) and 4 for 0102 (ERP 4).
            Shopee("item/get", ShopeeItem(style + "0101", "71", "2", style + "0102", "72", "4"));
            Shopee("items/update_variation_stock", "{\"item\":{\"item_id\":" + item + "}}");

            // The parameter is the style plus colour 01, which covers both SKUs.
            JobRun run = Run("ShopeeTeldatix", "Product", "UpdateOnhand", style + "01");

            Assert.Equal("Y", run.Status);
            Assert.Equal(item, (long)Posted(run, "item/get").Single()["item_id"]);
            JObject sent = Posted(run, "items/update_variation_stock").Single();
            // Only variation 71 is sent, with the ERP stock 9.
            Assert.Equal(new long[] { item, 71, 9 }, new[] { "item_id", "variation_id", "stock" }.Select(k => (long)sent[k]));
            // The log rows are in SKU order: 0101 with qty 7 and status Y, and 0102 with 4, status
            // F and the unchanged-stock message. rtrim drops the trailing space when there is no
            // message.
            Assert.Equal("7 Y|4 F 库存与Shopee后台一致,不更新", Joined("select qty || ' ' || status || rtrim(' ' || message) from um_invylog where channel = 54 and skun like @s || '%' order by skun", "@s", style));
        }

        [Fact]
        public void ShopeeTeldatixInsertUnskunKeepsTheIdsOfTheItemsVariations()
        {
            string style = NewCode("W", 10);
            Shopee("item/get", ShopeeItem(style + "0101", "81", "1", style + "0102", "82", "1"));

            // The parameter is the Shopee item id, and it is stored as ukusty for every variation.
            JobRun run = Run("ShopeeTeldatix", "Product", "InsertUnskun", "123456");

            Assert.Equal("Y", run.Status);
            // Each variation id is stored as ukusku, and the rows are found by the style part of
            // their SKU.
            Assert.Equal("81 123456|82 123456", Joined("select ukusku || ' ' || ukusty from unskun where uksite = 'ShopeeTeldatix' and ukgsty = @s order by ukgsku", "@s", style));
        }

        [Fact]
        public void ShopeeTeldatixAllUpdateOnhandKeepsTheNewItemsAndSendsTheirStock()
        {
            string style = Style("0101", "白色", "M", "6");
            long item = new Random().Next(100000000, 999999999);
            // "more":false ends the item listing after this one item.
            Shopee("items/get", "{\"items\":[{\"item_id\":" + item + "}],\"more\":false}");
            Shopee("item/get", ShopeeItem(style + "0101", "91", "1"));
            Shopee("items/update_variation_stock", "{\"item\":{}}");

            JobRun run = Run("ShopeeTeldatix", "Product", "AllUpdateOnhand");

            Assert.Equal("Y", run.Status);
            // An item that unskun did not know is recorded with its item id.
            Assert.Equal(item.ToString(), Scalar("select ukusty from unskun where uksite = 'ShopeeTeldatix' and ukgsku = @k", "@k", style + "0101"));
            // The stock post for the new item's variation 91 carries the ERP stock 6.
            Assert.Contains(Posted(run, "items/update_variation_stock"), p => (long)p["item_id"] == item && (long)p["variation_id"] == 91 && (long)p["stock"] == 6);
        }
        // An EDI folder of the server, D:\UnionMall\amazonedi\<step>\<shop>\, emptied: under MONO_IOMAP the
        // program lists it by its Windows name and reads and writes its files by that name with '/' for '\',
        // so both names are one folder here. Returns the folder of the shop AAY0Z by the second name.
        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int symlink(string target, string link);

        /// <summary>
        /// Clears and recreates the step folder for both shops, then links the backslash name to
        /// it. On Linux a backslash is an ordinary character, so that name is a single entry in the
        /// working directory.
        /// </summary>
        private static string Edi(string step)
        {
            foreach (string shop in new[] { "GZWYM", "AAY0Z" })
            {
                string dir = Path.GetFullPath("D:/UnionMall/amazonedi/" + step + "/" + shop);
                // Files from earlier runs are removed, so each test starts with empty folders.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                string windows = @"D:\UnionMall\amazonedi\" + step + @"\" + shop + @"\";
                // The link is made only once, since it points at a path that is deleted and
                // recreated rather than moved. symlink's return value is not checked.
                if (!Directory.Exists(windows))
                    symlink(dir, windows);
            }
            // The other shop's folders are still created and emptied, but only this shop's path is
            // returned.
            return "D:/UnionMall/amazonedi/" + step + "/AAY0Z/";
        }

        // A purchase order of the Amazon vendor shop in the ERP: its lines' SKUs, 2 ordered each.
        private static string Po(params string[] skus)
        {
            string po = NewCode("PO");
            // Every purchase order is booked to shop CIA02, and its lines are numbered from 1.
            Exec("insert into esamzp (appono, apshop) values (@po, 'CIA02')", "@po", po);
            for (int i = 0; i < skus.Length; i++)
                Exec("insert into esamzd (adpono, adline, adskun, adquty) values (@po, @l, @k, 2)", "@po", po, "@l", i + 1, "@k", skus[i]);
            return po;
        }

        // An answer file the EDI link sends, without the blanks between its tags.
        private static string Flat(string file)
        {
            // The pattern collapses only whitespace between a '>' and the next '<', so text inside
            // tags is kept.
            return System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), @">\s+<", "><");
        }

        [Fact]
        public void AmazonDownloadPOReadsThePurchaseOrdersAndTheAsinMappings()
        {
            // The step folders are made in the order they are needed. The return values of COMFIRM
            // are not used here.
            string po = NewCode("PO"), sku = NewCode("A", 14), fresh = Edi("NEW");
            Edi("COMFIRM");
            string ok = Edi("OK");
            File.WriteAllText(fresh + "采购单1.xml", "<PurchaseOrder><PurchaseOrderNumber>" + po + "</PurchaseOrderNumber><Item><SKU>" + sku + "</SKU><Quantity>3</Quantity><Price>45.50</Price></Item></PurchaseOrder>");
            // The mapping is tab-separated with a header row: P_ASIN, ASIN, EAN. The EAN is the
            // ERP SKU.
            File.WriteAllText(fresh + "PCMapping_AAY0Z_1.txt", "P_ASIN\tASIN\tEAN\nPA9\tCA9\t" + sku + "\n");

            JobRun run = Run("Amazon", "Order", "DownloadPO");

            Assert.Equal("Y", run.Status);
            // The order is stored with its shop, the file name it came from, and status N.
            Assert.Equal(new object[] { "CIA02", "采购单1.xml", "N" }, Rows("select apshop, apfile, apstat from esamzp where appono = @po", "@po", po).Rows[0].ItemArray);
            Assert.Equal(new object[] { sku, 3, 45.50m }, Rows("select adskun, adquty, adpric from esamzd where adpono = @po", "@po", po).Rows[0].ItemArray);
            // The job leaves a file named after the order in the COMFIRM folder for the confirm
            // step.
            Assert.True(File.Exists("D:/UnionMall/amazonedi/COMFIRM/AAY0Z/" + po + ".XML"));
            Assert.Contains(run.Mails, m => m.StartsWith("AMAZONE下载PO单完成" + po));
            // The mapping is stored under site AMAZON2, with the ASIN as ukusku and the P_ASIN as
            // ukusty.
            Assert.Equal(new object[] { "CA9", "PA9" }, Rows("select ukusku, ukusty from unskun where uksite = 'AMAZON2' and ukgsku = @k", "@k", sku).Rows[0].ItemArray);
            Assert.True(File.Exists(ok + "PCMapping_AAY0Z_1.txt"));
        }

        [Fact]
        public void AmazonComfirmPOAcknowledgesTheErpSkusAndSendsTheOrderOnToShipping()
        {
            // po has one known SKU and one unknown SKU. none has only the unknown one, so it must
            // be rejected as a whole.
            string sku = NewCode("A", 14), confirm = Edi("COMFIRM"), po = Po(sku, "NOSUCHSKU"), none = Po("NOSUCHSKU");
            // The SKU exists in esskun with status 'A', which is what accepting a line is checked
            // against.
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, left(@k, 11), '01', '01', 'A')", "@k", sku);
            string ship = Edi("SENGDGOODS"), ok = Edi("OK"), answers = Edi("OUT");
            File.WriteAllText(confirm + po + ".XML", "");
            File.WriteAllText(confirm + none + ".XML", "");

            JobRun run = Run("Amazon", "Order", "ComfirmPO");

            Assert.Equal("Y", run.Status);
            // string_agg lists accepted quantities in line order. po becomes status C with 2 and
            // 0, and none becomes status R with 0.
            Assert.Equal("C 2 0|R 0", string.Join("|", new[] { po, none }.Select(p => Scalar("select apstat || ' ' || string_agg(adaqty::text, ' ' order by adline) from esamzp join esamzd on adpono = appono where appono = @p group by apstat", "@p", p))));
            // The POA answer confirms the known SKU with the full ordered quantity of 2.
            Assert.Contains("<SKU>" + sku + "</SKU><Quantity>2</Quantity>", Flat(answers + "POA_" + po + ".xml"));
            Assert.True(File.Exists(ship + po + ".XML"));
            // An accepted order's file moves on to SENGDGOODS for shipping. A rejected order's
            // file goes straight to OK.
            Assert.True(File.Exists(ok + none + ".XML"));
            Assert.Contains(run.Mails, m => m.StartsWith("AMAZONE发送POA完成") && m.Contains(po));
        }

        [Fact]
        public void AmazonSendComfirmPOSendsTheShippingNoticeOfTheAcceptedLines()
        {
            string sku = NewCode("A", 14), ship = Edi("SENGDGOODS"), po = Po(sku);
            Exec("update esamzd set adaqty = 2 where adpono = @po", "@po", po);
            string ok = Edi("OK"), answers = Edi("OUT");
            File.WriteAllText(ship + po + ".XML", "");

            JobRun run = Run("Amazon", "Order", "SendComfirmPO");

            Assert.Equal("Y", run.Status);
            // Sending the shipping notice moves the order to status S.
            Assert.Equal("S", Scalar("select apstat from esamzp where appono = @po", "@po", po));
            Assert.Contains("<SKU>" + sku + "</SKU><Quantity>2</Quantity>", Flat(answers + "ASN_" + po + ".xml"));
            Assert.True(File.Exists(ok + po + ".XML"));
            Assert.Contains(run.Mails, m => m.StartsWith("AMAZON发送发货确认PO单完成"));
        }

        /// <summary>
        /// One DownloadEDI run goes from the new file to the acknowledgement. Shipping happens only
        /// on the next run.
        /// </summary>
        [Fact]
        public void AmazonDownloadEDIAcknowledgesTheNewPurchaseOrderAndShipsItOnTheNextRun()
        {
            string po = NewCode("PO"), sku = NewCode("A", 14), fresh = Edi("NEW");
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, left(@k, 11), '01', '01', 'A')", "@k", sku);
            Edi("COMFIRM");
            string ship = Edi("SENGDGOODS"), ok = Edi("OK"), answers = Edi("OUT");
            File.WriteAllText(fresh + "采购单2.xml", "<PurchaseOrder><PurchaseOrderNumber>" + po + "</PurchaseOrderNumber><Item><SKU>" + sku + "</SKU><Quantity>4</Quantity><Price>30</Price></Item></PurchaseOrder>");

            JobRun run = Run("Amazon", "Order", "DownloadEDI", "x");

            Ok(run);
            // After the first run the order is confirmed (C) with all 4 accepted.
            Assert.Equal("C 4", Scalar("select apstat || ' ' || adaqty from esamzp join esamzd on adpono = appono where appono = @po", "@po", po));
            Assert.Contains("<SKU>" + sku + "</SKU><Quantity>4</Quantity>", Flat(answers + "POA_" + po + ".xml"));
            // No ASN exists after the first run, even though the order's file already sits in
            // SENGDGOODS.
            Assert.False(File.Exists(answers + "ASN_" + po + ".xml"));
            Assert.True(File.Exists(ship + po + ".XML"));

            JobRun next = Run("Amazon", "Order", "DownloadEDI", "x");

            Ok(next);
            // The second run ships the order, sets it to S, and moves its file to OK.
            Assert.Equal("S", Scalar("select apstat from esamzp where appono = @po", "@po", po));
            Assert.Contains("<SKU>" + sku + "</SKU><Quantity>4</Quantity>", Flat(answers + "ASN_" + po + ".xml"));
            Assert.True(File.Exists(ok + po + ".XML"));
        }

        [Fact]
        public void AmazonProductDataBaseEmptiesTheItFileTables()
        {
            // DataBase must clear the same two tables as the Product Download job.
            Exec("insert into nitah (njnumb) values ('J2'); insert into nitah_master (njnumb) values ('J2')");

            JobRun run = Run("Amazon", "Product", "DataBase");

            Ok(run);
            Assert.Equal(0L, Scalar("select count(*) from nitah"));
            Assert.Equal(0L, Scalar("select count(*) from nitah_master"));
        }
    }
}
