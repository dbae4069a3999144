/*
 * Runs the eBay, Shopee and Lazada jobs end to end through Run and checks the rows, log lines and
 * mall calls that each run leaves behind. Before each run, a test passes the bodies a host and
 * path should answer with to Answer, or to the Lazada and ShopeeAnswer wrappers. It also seeds ERP
 * rows through Exec, Style or ErpOrder, using codes from NewCode. After the run, Sent picks the
 * JobRun's recorded calls by host and path suffix and decodes them so assertions can match plain
 * text. The answers and seeded rows have to be in place before Run is called, because each test
 * only inspects the finished run.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Tiger.EShop.BusinessLogic;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of eBay, Shopee and Lazada (EBayProduct, ShopeeOrder, ShopeeProduct, LazadaNewProduct,
    /// LazadaNewOrder), run from the start against the stand-ins.
    /// </summary>
    public class EbayShopeeLazadaJobTests
    {
        /// <summary>
        /// Host that every Shopee answer is registered for and that Sent filters on in the Shopee
        /// tests.
        /// </summary>
        private const string Shopee = "partner.shopeemobile.com";

        // Lazada's host of a market (LazadaSetting.GetLazadaUrlByMarket).
        private static string LazadaHost(string market)
        {
            // Only MY, SG and TH have their own host; any other market, such as "ID" or an unknown
            // code, falls through to the last host.
            return market == "MY" ? "api.lazada.com.my" : market == "SG" ? "api.lazada.sg" : market == "TH" ? "api.lazada.co.th" : "api.lazada.co.id";
        }

        // Lazada's answer to an API call of the market: code 0 and the data.
        private static void Lazada(string market, string api, params string[] data)
        {
            // Each data string becomes one body, in the order given, wrapped in the success
            // envelope: "{}" becomes {"code":"0","request_id":"r1","data":{}}. The API is appended
            // to "/rest", so "/products/get" is answered under "/rest/products/get".
            Answer(LazadaHost(market), "/rest" + api, "_", data.Select(d => "{\"code\":\"0\",\"request_id\":\"r1\",\"data\":" + d + "}").ToArray());
        }

        private static void ShopeeAnswer(string api, params string[] bodies)
        {
            // Prefixes the API with "/api/v1", so "/item/get" is answered under
            // "/api/v1/item/get"; the bodies pass through unchanged.
            Answer(Shopee, "/api/v1" + api, "_", bodies);
        }

        // The calls to a host whose path ends with the API.
        private static string[] Sent(JobRun run, string host, string api)
        {
            // Joins query and body, turns '+' into a space and only then unescapes, so a
            // form-encoded space reads as a space while an escaped plus decodes to '+' and stays.
            // Host must match exactly, but the path only has to end with the API, so the "/rest"
            // or "/api/v1" prefix need not be given. The result keeps the order of run.Calls,
            // which lets tests index the first or second call.
            return run.Calls.Where(c => (string)c["host"] == host && ((string)c["path"]).EndsWith(api)).Select(c => Uri.UnescapeDataString(((string)c["query"] + (string)c["body"]).Replace('+', ' '))).ToArray();
        }

        // A style of SKUs (colour, size, stock) in the ERP; its 11-character id.
        private static string Style(params object[] skus)
        {
            // The style row always has oriprice 100 and price 80; only the SKU rows vary.
            string style = NewCode("E");
            Exec("insert into um_style (style, oriprice, price) values (@s, 100, 80)", "@s", style);
            // Arguments are read in triples of colour, size and onhand, so their count must be a
            // multiple of three, or skus[i + 1] or skus[i + 2] runs past the end. For example,
            // Style("01", "02", 4, "01", "03", 0) inserts SKU style+"0102" with onhand 4 and
            // style+"0103" with onhand 0, each with colrname set to its colour id joined to a
            // fixed character.
            for (int i = 0; i < skus.Length; i += 3)
                Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@k, @s, @c, @c || '色', @z, 'M', @q)",
                    "@k", style + skus[i] + skus[i + 1], "@s", style, "@c", skus[i], "@z", skus[i + 1], "@q", skus[i + 2]);
            return style;
        }

        /// <summary>
        /// The single products answer holds two SKUs: the active one is stored with ukunum "0" and
        /// the inactive one with "1", and the ShopSku goes into ukusku. The rows are ordered by
        /// ukgsku, so 0102 comes first. The last assertion takes the filter parameter from each
        /// products call to the SG host. It expects seven calls whose filters come in exactly the
        /// listed order.
        /// </summary>
        [Fact]
        public void LazadaSkuDownloadKeepsTheShopSkuAndStatusOfEachSku()
        {
            string style = NewCode("E");
            Lazada("SG", "/products/get", "{\"total_products\":\"1\",\"products\":[{\"skus\":[{\"SellerSku\":\"" + style + "0102\",\"ShopSku\":\"S1-" + style + "\",\"Status\":\"active\"},"
                + "{\"SellerSku\":\"" + style + "0103\",\"ShopSku\":\"S2-" + style + "\",\"Status\":\"inactive\"}]}]}");

            JobRun run = Run("Lazada", "Product", "AutoDownloadSkuByMarket", "SG");

            Assert.Equal("Y", run.Status);
            DataTable rows = Rows("select ukgsku, ukusku, ukunum from unskun where uksite = 'LAZADA_SG' and ukgsty = @s order by 1", "@s", style);
            Assert.Equal(new object[] { style + "0102", "S1-" + style, "0" }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { style + "0103", "S2-" + style, "1" }, rows.Rows[1].ItemArray);
            Assert.Equal(new[] { "inactive", "deleted", "image-missing", "pending", "rejected", "sold-out", "live" },
                Sent(run, "api.lazada.sg", "/products/get").Select(q => q.Split('&').First(p => p.StartsWith("filter=")).Substring(7)));
        }

        [Fact]
        public void LazadaSkuDownloadOfEveryMarketLogsAnErrorAnswerAndGoesOn()
        {
            // Only the MY host gets an error body; every other market is answered by whatever else
            // the suite has registered.
            Answer("api.lazada.com.my", "/rest/products/get", "_", "{\"code\":\"IllegalAccessToken\",\"message\":\"The specified access token is invalid\"}");

            // No para: the overload without parameters.
            JobRun run = Run("Lazada", "Product", "DownloadSku");

            // Even though every MY call fails, the run still ends with status Y. Each failure is
            // logged with the error code and a trailing "|F": one line per status filter, so seven
            // in total. The seven calls to the last market's host show that the job carried on
            // after MY.
            Assert.Equal("Y", run.Status);
            Assert.Equal(7, run.Log.Count(l => l.Contains("MY AutoDownloadSkuByMarket 下载商品编码失败") && l.Contains("IllegalAccessToken") && l.EndsWith("|F")));
            Assert.Equal(7, Sent(run, "api.lazada.co.id", "/products/get").Length);
        }

        [Fact]
        public void LazadaSkusNotDownloadedYetAreAskedForBySellerSku()
        {
            // The unskun row exists with an empty ukusku. The job has to find it and fill it in.
            string style = NewCode("E");
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) values ('LAZADA_MY', @k, @s, '', '1')", "@k", style + "0102", "@s", style);
            Lazada("MY", "/products/get", "{\"products\":[{\"skus\":[{\"SellerSku\":\"" + style + "0102\",\"ShopSku\":\"S9-" + style + "\",\"Status\":\"active\"}]}]}");

            JobRun run = Run("Lazada", "Product", "LazadaUndownloadSku");

            // After the run, the empty ukusku holds the ShopSku from the answer. The request names
            // the row's seller SKU in sku_seller_list.
            Assert.Equal("Y", run.Status);
            Assert.Equal("S9-" + style, Scalar("select ukusku from unskun where uksite = 'LAZADA_MY' and ukgsku = @k", "@k", style + "0102"));
            Assert.Contains(Sent(run, "api.lazada.com.my", "/products/get"), q => q.Contains("sku_seller_list=[\"" + style + "0102\""));
        }

        [Fact]
        public void LazadaStockOfTheMarketsStylesOnSaleIsSentColourByColour()
        {
            // Colour 01 has two sizes with onhand 4 and 0; colour 02 has one size with onhand 7.
            // Each SKU is then mapped to LAZADA_TH with ukusku 'S-' plus its skun.
            string style = Style("01", "02", 4, "01", "03", 0, "02", "02", 7);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) select 'LAZADA_TH', skun, style, 'S-' || skun, '0' from um_skun where style = @s", "@s", style);
            Lazada("TH", "/product/price_quantity/update", "{}");

            JobRun run = Run("Lazada", "Product", "UpdataOnhandByMarket", "TH");

            // Only bodies naming this style are checked. There are two, one per colour in colour
            // order: the first lists 0102 with 4 and 0103 with 0, since a zero stock is still
            // sent, and the second lists 0202 with 7.
            Assert.Equal("Y", run.Status);
            string[] sent = Sent(run, "api.lazada.co.th", "/product/price_quantity/update").Where(b => b.Contains(style)).ToArray();
            Assert.Equal(2, sent.Length);
            Assert.Contains("<Skus><Sku><SellerSku>" + style + "0102</SellerSku><Quantity>4</Quantity></Sku><Sku><SellerSku>" + style + "0103</SellerSku><Quantity>0</Quantity></Sku></Skus>", sent[0]);
            Assert.Contains("<Skus><Sku><SellerSku>" + style + "0202</SellerSku><Quantity>7</Quantity></Sku></Skus>", sent[1]);
        }

        [Fact]
        public void LazadaStockOfOneSkuIsSentAloneToTheMarketsItIsOn()
        {
            // Only LAZADA_MY gets unskun rows for this style, so other markets have no mapping for
            // the SKU.
            string style = Style("01", "02", 4, "01", "03", 6);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) select 'LAZADA_MY', skun, style, 'S-' || skun, '0' from um_skun where style = @s", "@s", style);
            Lazada("MY", "/product/price_quantity/update", "{}");

            JobRun run = Run("Lazada", "Product", "UpdateOnhand", style + "0103");

            // Exactly one update goes to the MY host, and it carries only the named SKU with its
            // onhand of 6, not its sibling 0102. The SG market, which has no unskun row for the
            // SKU, produces a log line that starts with the failure text for that SKU.
            Assert.Equal("Y", run.Status);
            Assert.Contains("<Skus><Sku><SellerSku>" + style + "0103</SellerSku><Quantity>6</Quantity></Sku></Skus>", Assert.Single(Sent(run, "api.lazada.com.my", "/product/price_quantity/update")));
            Assert.Contains(run.Log, l => l.StartsWith("LAZADA_SG AutoUpdateOnhand 自动更新库存 " + style + "0103 失败：还没上款"));
        }

        [Fact]
        public void LazadaPricesOfTheMarketsStylesOnSaleAreSentWithTheSaleEnd()
        {
            string style = Style("01", "02", 4);
            // Only LAZADA_ID is mapped, and the prices come from lazada_price as strings with one
            // decimal.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) values ('LAZADA_ID', @k, @s, 'S1', '0')", "@k", style + "0102", "@s", style);
            Exec("insert into lazada_price (style, market, oriprice, saleprice, enddate) values (@s, 'ID', '129.6', '99.4', '2030-06-30 23:00')", "@s", style);
            Lazada("ID", "/product/price_quantity/update", "{}");

            JobRun run = Run("Lazada", "Product", "UpdatePriceByMarketID", "ID");

            // The prices are rounded to whole numbers: 129.6 is sent as 130 and 99.4 as 99. The
            // sale starts on today's date in yyyy-MM-dd form, and the stored enddate is sent
            // unchanged as SaleEndDate.
            Assert.Equal("Y", run.Status);
            string sent = Assert.Single(Sent(run, "api.lazada.co.id", "/product/price_quantity/update").Where(b => b.Contains(style)));
            Assert.Contains("<SellerSku>" + style + "0102</SellerSku><Price>130</Price><SalePrice>99</SalePrice><SaleStartDate>" + DateTime.Now.ToString("yyyy-MM-dd"), sent);
            Assert.Contains("<SaleEndDate>2030-06-30 23:00</SaleEndDate>", sent);
        }

        [Fact]
        public void LazadaFakeStyleTakesTheLazadaPropertiesOfItsSourceStyle()
        {
            string source = NewCode("E"), fake = NewCode("F");
            // The um_splitstyle row for site LAZADA links the fake style to its source; the job is
            // given the fake style.
            Exec("insert into um_splitstyle (site, fakestyle, sourcestyle) values ('LAZADA', @f, @s)", "@f", fake, "@s", source);
            // The source has one LAZADA_MY property and one of another site, so the copy can be
            // checked for filtering.
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid, value) values ('LAZADA_MY', @s, 'brand', '7', 'Acme'), ('TAOBAO', @s, '20000', '1', 'x')", "@s", source);

            JobRun run = Run("Lazada", "Product", "CopyLazadaPropertyToFakeStyle", fake);

            // The fake style ends up with exactly one property, the LAZADA_MY row with all four
            // values kept. The other site's row is not copied.
            Assert.Equal("Y", run.Status);
            DataTable copied = Rows("select site, propertyid, optionid, value from um_styleproperty where styleid = @f", "@f", fake);
            Assert.Equal(new object[] { "LAZADA_MY", "brand", "7", "Acme" }, copied.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void LazadaRichTextWithOneImageHasItUploadedAndRelinked()
        {
            // No job lists a description (UploadProduct is empty): the methods are called as the uploads call them.
            string style = NewCode("E"), name = "/productphoto/" + style + "/01_2_1_1_0800_1000.jpg";
            // Photos places the image file named in the src under the style's folder, which the
            // upload reads.
            Photos(@"\\fileserver.example\productphoto", style, "01_2_1_1_0800_1000.jpg");
            // The first two rewrites expect the uploaded URL from this answer; only the LazadaNew
            // rewrite expects the URL from the migrate answer.
            Answer("api.sellercenter.lazada.com.my", "/", "_", "{\"SuccessResponse\":{\"Body\":{\"Image\":{\"Url\":\"https://lzd.example/up.jpg\",\"Code\":\"1\"}}}}");
            Lazada("MY", "/image/migrate", "{\"image\":{\"url\":\"https://lzd.example/mig.jpg\"}}");
            try
            {
                // LazadaWebUtil is reached by reflection through its public static field
                // "instance", looked up from the assembly that holds LazadaProduct.
                object util = typeof(UnionMallSync.Lazada.LazadaProduct).Assembly.GetType("UnionMallSync.Lazada.LazadaWebUtil").GetField("instance").GetValue(null);
                object[] args = { "MY", "<img src=\"http://images.shop.example" + name + "\">" };
                // MethodInfo.Invoke writes a by-ref argument back into the array, which is why the
                // rewritten HTML is read from args[1] and not from a local.
                util.GetType().GetMethod("ChangHtmlLink").Invoke(util, args);
                Assert.Equal("<img src=\"https://lzd.example/up.jpg\">", args[1]);

                // Each call uses a different image host with the same photo path, so every
                // rewriter is checked on its own link.
                string html = "<img src=\"http://images.example" + name + "\">";
                new UnionMallSync.Lazada.LazadaProduct().ChangHtmlLink("MY", ref html);
                Assert.Equal("<img src=\"https://lzd.example/up.jpg\">", html);

                html = "<img src=\"http://images.brand-shop.example" + name + "\">";
                new UnionMallSync.LazadaNew.LazadaNewProduct().ChangHtmlLinkWithUrl("MY", ref html);
                Assert.Equal("<img src=\"https://lzd.example/mig.jpg\">", html);
            }
            finally
            {
                // Runs even when an assertion fails, and removes the whole answers folder under
                // MallHost recursively.
                Directory.Delete(Path.Combine(MallHost, "answers"), true);
            }
        }

        [Fact]
        public void ShopeeStockOfEveryListingIsSentAfterNewListingsAreRecorded()
        {
            // The ERP stock of the single SKU is 4, against a Shopee stock of 1 in the item
            // answer.
            string style = Style("01", "02", 4);
            // Next's upper bound is exclusive, so the item id always has nine digits; the
            // variation id is "77" followed by it.
            string item = new Random().Next(100000000, 999999999).ToString();
            ShopeeAnswer("/items/get", "{\"items\":[{\"item_id\":" + item + "}],\"more\":false}");
            ShopeeAnswer("/item/get", "{\"item\":{\"item_id\":" + item + ",\"variations\":[{\"variation_id\":77" + item + ",\"variation_sku\":\"" + style + "0102\",\"stock\":1}]}}");
            ShopeeAnswer("/items/update_variation_stock", "{\"item\":{\"item_id\":" + item + ",\"stock\":4}}");

            JobRun run = Run("Shopee", "Product", "AllUpdateOnhand");

            // The new listing is recorded first: ukusku is the variation id, ukusty the item id
            // and ukunum "0". The stock update sends the ERP's 4. The um_invylog row for channel
            // 53 holds 3, which is 4 minus Shopee's 1, with status Y.
            Assert.Equal("Y", run.Status);
            Assert.Equal(new object[] { "77" + item, item, "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = 'Shopee' and ukgsku = @k", "@k", style + "0102").Rows[0].ItemArray);
            Assert.Contains(Sent(run, Shopee, "/items/update_variation_stock"), b => b.Contains("\"item_id\":" + item + ",\"variation_id\":77" + item + ",\"stock\":4,"));
            Assert.Equal(new object[] { 3, "Y" }, Rows("select qty, status from um_invylog where channel = 53 and skun = @k", "@k", style + "0102").Rows[0].ItemArray);
        }

        [Fact]
        public void ShopeeListingsVariationsAreRecorded()
        {
            string style = NewCode("E");
            ShopeeAnswer("/item/get", "{\"item\":{\"variations\":[{\"variation_id\":501,\"variation_sku\":\"" + style + "0102\"},{\"variation_id\":502,\"variation_sku\":\"" + style + "0103\"}]}}");

            // The job argument is the Shopee item id; the item answer itself has no item_id.
            JobRun run = Run("Shopee", "Product", "InsertUnskun", "880011");

            // Exactly one item call is made, and it carries the argument as item_id. Rows are
            // ordered by ukgsku, so Rows[1] is the 0103 variation, stored with its variation id
            // 502 and the argument as ukusty.
            Assert.Equal("Y", run.Status);
            Assert.Contains("\"item_id\":880011", Assert.Single(Sent(run, Shopee, "/item/get")));
            DataTable rows = Rows("select ukgsku, ukusku, ukusty from unskun where uksite = 'Shopee' and ukgsty = @s order by 1", "@s", style);
            Assert.Equal(new object[] { style + "0103", "502", "880011" }, rows.Rows[1].ItemArray);
        }

        [Fact]
        public void ShopeeStockAlreadyAsInTheErpIsNotSent()
        {
            string style = Style("01", "02", 5);
            // The SKU is already mapped to variation 61, and its ERP onhand of 5 equals the stock
            // in the item answer.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values ('Shopee', @k, @s, '61', '9061', '0')", "@k", style + "0102", "@s", style);
            ShopeeAnswer("/item/get", "{\"item\":{\"variations\":[{\"variation_id\":61,\"variation_sku\":\"" + style + "0102\",\"stock\":5}]}}");

            JobRun run = Run("Shopee", "Product", "UpdateOnhand", style);

            // When the stocks match, no stock update is sent. The skip is logged, and um_invylog
            // records qty 5 with status F and a message.
            Assert.Equal("Y", run.Status);
            Assert.Empty(Sent(run, Shopee, "/items/update_variation_stock"));
            Assert.Contains("Shopee库存无需更新:" + style + "0102|", run.Log);
            Assert.Equal(new object[] { 5, "F", "库存与Shopee后台一致,不更新" }, Rows("select qty, status, message from um_invylog where skun = @k", "@k", style + "0102").Rows[0].ItemArray);
        }

        // An ERP order of a mall order (CREFE) from the site, its lines and properties (name, value, ...).
        private static string ErpOrder(string status, string deal, string site, params string[] props)
        {
            // The order id comes from OrderManager; ohstat is set on the header that creation
            // produced.
            string id = OrderManager.Instance.GenNewUnionMallOrderID("CN");
            Exec("update esordh set ohstat = @st where ohtxnt = @id", "@st", status, "@id", id);
            // CREFE holds the mall's order number and CFROM the site. The extra properties are
            // read in name and value pairs, so their count must be even.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CREFE', @deal), (@id, 'CFROM', @site)", "@id", id, "@deal", deal, "@site", site);
            for (int i = 0; i < props.Length; i += 2)
                OrderManager.Instance.SaveOrderPropertye(id, props[i], props[i + 1]);
            return id;
        }

        private static int Now()
        {
            // Whole seconds since the Unix epoch in UTC; the cast drops the fraction and keeps the
            // value in int range.
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        [Fact]
        public void ShopeeReadyToShipOrderIsSavedWithItsShippingParameters()
        {
            string sn = NewCode("SN"), sku = Style("01", "02", 9) + "0102";
            // The first list call returns one READY_TO_SHIP order and the second an empty page,
            // which ends the loop.
            ShopeeAnswer("/orders/get", "{\"orders\":[{\"ordersn\":\"" + sn + "\",\"order_status\":\"READY_TO_SHIP\"}],\"more\":false}", "{\"orders\":[],\"more\":false}");
            ShopeeAnswer("/orders/detail", "{\"orders\":[{\"ordersn\":\"" + sn + "\",\"country\":\"TW\",\"cod\":false,\"recipient_address\":{\"name\":\"王小明\",\"phone\":\"0912345678\",\"district\":\"大安區\","
                + "\"city\":\"台北市\",\"state\":\"台北市\",\"zipcode\":\"106\",\"full_address\":\"106台北市大安區某路1號\"},\"total_amount\":570,\"order_status\":\"READY_TO_SHIP\",\"shipping_carrier\":\"黑貓宅急便\","
                + "\"payment_method\":\"PAY_CYBERSOURCE\",\"message_to_seller\":\"請盡快\",\"create_time\":" + Now() + ",\"update_time\":" + Now() + ",\"estimated_shipping_fee\":\"0\","
                + "\"items\":[{\"item_name\":\"T恤\",\"variation_sku\":\"" + sku + "\",\"variation_quantity_purchased\":2,\"variation_original_price\":300,\"variation_discounted_price\":290}]}],\"errors\":[]}");
            // The income, logistics parameter and returns answers are all asked for while
            // downloading; the parameter answer is expected back verbatim as SHIPW.
            ShopeeAnswer("/orders/my_income", "{\"order\":{\"income_details\":{\"coin\":10,\"voucher\":0,\"credit_card_promotion\":0}}}");
            ShopeeAnswer("/logistics/init_parameter/get", "{\"pickup\":[\"address_id\",\"pickup_time_id\"]}");
            ShopeeAnswer("/returns/get", "{\"returns\":[],\"more\":false}");

            JobRun run = Run("Shopee", "Order", "Download");

            // The order is found again by site and order number. Its line keeps the discounted
            // price, 290 rather than 300, and the payment amount is 2 × 290 = 580, not
            // total_amount's 570. The second list call asks for CANCELLED orders.
            Assert.Equal("Y", run.Status);
            string id = OrderManager.Instance.GetGenedOrderID("Shopee", sn);
            Assert.Equal("{\"pickup\":[\"address_id\",\"pickup_time_id\"]}", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SHIPW'", "@id", id));
            Assert.Equal(new object[] { sku, 2, 290m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal(580m, Scalar("select opamnt from esordp where optxnt = @id", "@id", id));
            Assert.Contains("\"order_status\":\"CANCELLED\"", Sent(run, Shopee, "/orders/get")[1]);
        }

        [Fact]
        public void ShopeeCompletedStartsTheDropoffAndKeepsTheTrackingNumberAndAirwayBill()
        {
            string sn = NewCode("SN");
            // SHIPW names the dropoff fields, and UNAME supplies the sender name that the dropoff
            // needs.
            string id = ErpOrder("V", sn, "Shopee", "SHIPW", "{\"dropoff\":[\"branch_id\",\"sender_real_name\"]}", "UNAME", "林小姐");
            ShopeeAnswer("/logistics/branch/get", "{\"branch\":[{\"branch\":7101}]}");
            ShopeeAnswer("/logistics/init", "{\"tracking_number\":\"TN" + sn + "\"}");
            ShopeeAnswer("/logistics/airway_bill/get_mass", "{\"result\":{\"airway_bills\":[{\"ordersn\":\"" + sn + "\",\"airway_bill\":\"http://bills.shopee.example/" + sn + ".pdf\"}]}}");
            Answer("bills.shopee.example", "/" + sn + ".pdf", "_", "%PDF-1.4 bill");

            JobRun run = Run("Shopee", "Order", "Completed", id);

            // The init body carries a dropoff built from UNAME and the branch id 7101 from the
            // branch answer. The tracking number is saved as SLENO. The airway bill's bytes are
            // stored in a ShopeeAirwayBill folder in the temp path, named after the ERP id.
            Assert.Equal("Y", run.Status);
            Assert.Contains("\"ordersn\":\"" + sn + "\",\"dropoff\":{\"sender_real_name\":\"林小姐\",\"branch_id\":7101}}", Sent(run, Shopee, "/logistics/init")[0]);
            Assert.Equal("TN" + sn, Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SLENO'", "@id", id));
            Assert.Equal("%PDF-1.4 bill", File.ReadAllText(Path.Combine(Path.GetTempPath(), "ShopeeAirwayBill", id + ".pdf")));
        }

        [Fact]
        public void ShopeeCompletedStartsTheLogisticsOnceAndFailsOnAnAnswerWithoutTrackingNumber()
        {
            string sn = NewCode("SN");
            string id = ErpOrder("V", sn, "Shopee", "SHIPW", "{\"non_integrated\":[\"tracking_no\"]}");
            // The first init answer is an error without a tracking number; the second, valid body
            // should never be reached.
            ShopeeAnswer("/logistics/init", "{\"error\":\"error_busy\",\"msg\":\"busy\"}", "{\"tracking_number\":\"TN" + sn + "\"}");

            JobRun run = Run("Shopee", "Order", "Completed", id);

            // The run fails after a single init call, so nothing is retried, and no SLENO row is
            // written.
            Assert.Equal("F", run.Status);
            Assert.Single(Sent(run, Shopee, "/logistics/init"));
            Assert.Equal(0L, Scalar("select count(*) from esordi where oitxnt = @id and oiprop = 'SLENO'", "@id", id));
        }

        [Fact]
        public void ShopeeCompletedOfAnOrderWithoutShippingWayOnlyLogs()
        {
            // ErpOrder is called without properties, so the order has no SHIPW.
            string id = ErpOrder("V", NewCode("SN"), "Shopee");

            JobRun run = Run("Shopee", "Order", "Completed", id);

            // Without SHIPW, the job logs the ERP id and makes no mall call at all, yet the run
            // still ends with Y.
            Assert.Equal("Y", run.Status);
            Assert.Contains("Shopee发货没有获取发货方式:" + id + "|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void ShopeeCancelledOrderIsSentAsAReturnOrder()
        {
            string id = ErpOrder("I", NewCode("SN"), "Shopee");
            // One line: quantity 2 at 50, amount 100, type S.
            Exec("insert into esordd (odtxnt, odline, odskun, odquty, odfpri, odamnt, odtype) values (@id, 1, 'A0100101', 2, 50, 100, 'S')", "@id", id);
            // The SOAP answer reports result true with an empty errmsg.
            Answer("127.0.0.1", "/UnionMallSync/RefundSiteTW/Service.svc", "SaveReturnOrder", Soap("<SaveReturnOrderResponse xmlns=\"http://tempuri.org/\"><SaveReturnOrderResult xmlns:a=\"http://schemas.datacontract.org/2004/07/\"><a:errmsg/><a:result>true</a:result></SaveReturnOrderResult></SaveReturnOrderResponse>"));

            JobRun run = Run("Shopee", "Order", "CreateRefundByCancel", id);

            // The return message starts with "R" plus the id, then repeats the id. The line shows
            // the amount with two decimals (100.00) and is followed by type S and 13. The user and
            // crid are sent as shown.
            Assert.Equal("Y", run.Status);
            string body = (string)Assert.Single(run.CallsTo("SaveReturnOrder"))["body"];
            Assert.Contains("<msg>R" + id + ";" + id + ";;;|A0100101,2,100.00,S,13;|</msg>", body);
            Assert.Contains("<user>Shopee</user><crid>114</crid>", body);
        }

        [Fact]
        public void ShopeeIncomeOfAnOrderIsAskedFor()
        {
            string sn = NewCode("SN");
            // The order number goes only to the job; the income answer is not checked here.
            ShopeeAnswer("/orders/my_income", "{\"order\":{\"income_details\":{\"seller_rebate\":12}}}");

            JobRun run = Run("Shopee", "Order", "GetDiscountNew", sn);

            Assert.Equal("Y", run.Status);
            Assert.Contains("\"ordersn\":\"" + sn + "\"", Assert.Single(Sent(run, Shopee, "/orders/my_income")));
        }

        [Fact]
        public void ShopeeLogisticsOfTheErpOrdersShopeeOrderAreStarted()
        {
            string sn = NewCode("SN");
            string id = ErpOrder("V", sn, "Shopee");
            // The init answer holds an empty tracking number; the run still ends with Y.
            ShopeeAnswer("/logistics/init", "{\"tracking_number\":\"\"}");

            JobRun run = Run("Shopee", "Order", "GetTracking_number", id);

            // The order number sent is the CREFE value that ErpOrder stored, not the ERP id passed
            // to the job.
            Assert.Equal("Y", run.Status);
            Assert.Contains("\"ordersn\":\"" + sn + "\"", Assert.Single(Sent(run, Shopee, "/logistics/init")));
        }

        [Fact]
        public void ShopeeTestReadsADescriptionAndAsksNoMall()
        {
            JobRun run = Run("Shopee", "Order", "test");

            // The run ends with Y without a single recorded mall call.
            Assert.Equal("Y", run.Status);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void ShopeeTestPostSendsAProposalToTheReturnPage()
        {
            // The single body sent to the return page must be exactly the proposal JSON.
            Answer("appsfunc.example", "/YahooMall/return.aspx", "_", "OK");

            JobRun run = Run("Shopee", "Order", "testpost");

            Assert.Equal("Y", run.Status);
            Assert.Equal("{\"proposalId\":\"5760440\"}", Assert.Single(Sent(run, "appsfunc.example", "/YahooMall/return.aspx")));
        }

        // The CN warehouse that Lazada orders are shipped to.
        private static void LazadaWarehouse()
        {
            // The upsert on keys lets every test call this again without breaking the unique key;
            // each call sets the same six values.
            foreach (string[] kv in new[] { new[] { "CNAddress", "某路1号" }, new[] { "CNCity", "上海市" }, new[] { "CNProvince", "上海" }, new[] { "CNArea", "黄浦区" }, new[] { "CNPhone", "13800000000" }, new[] { "CNName", "仓库" } })
                Exec("insert into um_ordersetting (keys, value) values (@k, @v) on conflict (keys) do update set value = excluded.value", "@k", kv[0], "@v", kv[1]);
        }

        private static string LazadaOrder(string id, string number)
        {
            // created_at is the current local time, so the order counts as new for the download.
            // The payment is COD with a shipping fee of 5.00; the second phone is under
            // address_billing.
            return "{\"order_id\":\"" + id + "\",\"order_number\":\"" + number + "\",\"remarks\":\"\",\"payment_method\":\"COD\",\"created_at\":\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"shipping_fee\":\"5.00\","
                + "\"address_shipping\":{\"first_name\":\"Ali\",\"last_name\":\"Tan\",\"phone\":\"60123\",\"address1\":\"1 Jalan\",\"post_code\":\"50000\"},\"address_billing\":{\"phone2\":\"60456\"}}";
        }

        [Fact]
        public void LazadaPendingOrderIsSavedPackedAndInvoicedOnce()
        {
            LazadaWarehouse();
            // The saved number is lid followed by "9", so it never equals lid, and the SKU has
            // stock 3.
            string lid = new Random().Next(10000000, 99999999).ToString(), saved = lid + "9", sku = Style("01", "02", 3) + "0102";
            // This ERP order makes the first listed Lazada order count as already downloaded.
            ErpOrder("V", saved, "LAZADA");
            // ukgsty is the SKU's first 11 characters, and ukusku is the shop SKU that the item
            // answer names.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) values ('LAZADA_MY', @k, left(@k, 11), @shop, '0')", "@k", sku, "@shop", "SHOP-" + sku);
            // The first page lists the saved and the new order; the second page is empty.
            Lazada("MY", "/orders/get", "{\"count\":2,\"orders\":[{\"order_id\":\"" + saved + "\"},{\"order_id\":\"" + lid + "\"}]}", "{\"count\":0,\"orders\":[]}");
            Lazada("MY", "/order/get", LazadaOrder(lid, "N" + lid));
            Lazada("MY", "/order/items/get", "[{\"order_item_id\":" + lid + "1,\"shop_sku\":\"SHOP-" + sku + "\",\"name\":\"Tee\",\"status\":\"pending\",\"shipping_type\":\"Dropshipping\",\"item_price\":\"59.00\",\"paid_price\":\"49.00\",\"voucher_amount\":\"10.00\"}]");
            Lazada("MY", "/order/pack", "{}");
            Lazada("MY", "/order/invoice_number/set", "{\"order_item_id\":" + lid + "1}");

            JobRun run = Run("Lazada", "Order", "Download");

            // The line keeps item_price 59, not paid_price 49, with quantity 1. um_lazadaorder
            // maps the ERP id to order_number "N" + lid and the market. THOLD is set, and SFROM
            // names the market.
            Assert.Equal("Y", run.Status);
            string id = OrderManager.Instance.GetGenedOrderID("LAZADA", lid);
            Assert.Equal(new object[] { sku, 1, 59m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal(new object[] { "N" + lid, "LAZADA_MY" }, Rows("select lazadaorderid, market from um_lazadaorder where gioorderid = @id", "@id", id).Rows[0].ItemArray);
            Assert.NotNull(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'THOLD'", "@id", id));
            Assert.Equal("LAZADA_MY", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SFROM'", "@id", id));
            // The saved order is read once (the list's detail), the new one twice.
            Assert.Equal(3, Sent(run, "api.lazada.com.my", "/order/get").Length);
            // Pack and invoice each go out once, for the single item id, which is lid with "1"
            // appended.
            Assert.Contains("order_item_ids=[" + lid + "1]", Assert.Single(Sent(run, "api.lazada.com.my", "/order/pack")));
            // The invoice number is the ERP id with its first three characters dropped and every
            // "CN" removed; for example, "XYZCN42" would become "42".
            Assert.Contains("invoice_number=" + id.Substring(3).Replace("CN", ""), Assert.Single(Sent(run, "api.lazada.com.my", "/order/invoice_number/set")));
        }

        [Fact]
        public void LazadaCompletedReadsTheErpOrdersLazadaOrderAgain()
        {
            LazadaWarehouse();
            string id = ErpOrder("V", NewCode("L"), "LAZADA"), lid = new Random().Next(10000000, 99999999).ToString();
            // The link row is what tells the job which Lazada order and market belong to the ERP
            // order.
            Exec("insert into um_lazadaorder (gioorderid, lazadaorderid, market) values (@id, @l, 'LAZADA_SG')", "@id", id, "@l", lid);
            Lazada("SG", "/order/get", LazadaOrder(lid, lid));
            Lazada("SG", "/order/items/get", "[]");

            JobRun run = Run("Lazada", "Order", "Completed", id);

            // Exactly one order call goes to the SG host, taken from the link row's market, and it
            // names the linked Lazada order id.
            Assert.Equal("Y", run.Status);
            Assert.Contains("order_id=" + lid, Assert.Single(Sent(run, "api.lazada.sg", "/order/get")));
        }

        [Fact]
        public void EbaySheetOfAStyleListsItsColoursSizesAndStock()
        {
            // Colour 01 has sizes 02 and 03 with onhand 20 and 15; colour 02 has size 02 with
            // onhand 11.
            string style = Style("01", "02", 20, "01", "03", 15, "02", "02", 11);
            Exec("update um_style set titleheaden = 'Acme' where style = @s", "@s", style);
            string folder = "/var/lib/unionmallsync/EBayItem/";
            // The files already in the folder are kept aside so the new sheet can be told apart
            // afterwards.
            string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];

            // The argument is a comma list that holds the style twice and one id that is too
            // short.
            JobRun run = Run("EBay", "Product", "UploadProduct", style + ",short," + style);

            // Within the row, colours, sizes and stocks are grouped by colour with '|'. Every SKU
            // is listed with stock 5, whatever its onhand (20, 15 or 11), and um_iteminvy for 0202
            // also records 5.
            Assert.Equal("Y", run.Status);
            // A short id is left out and a repeated one exported once: a header and one row.
            string[] sheet = File.ReadAllLines(Directory.GetFiles(folder).Except(before).Single());
            Assert.Equal(2, sheet.Length);
            // The style appears with a leading apostrophe in the sheet row.
            Assert.Contains("'" + style, sheet[1]);
            Assert.Contains("01|02", sheet[1]);
            Assert.Contains("02,03|02", sheet[1]);
            Assert.Contains("5,5|5", sheet[1]);
            Assert.Equal(5, Scalar("select qty from um_iteminvy where site = 'EBAY' and skun = @k", "@k", style + "0202"));
        }
    }
}
