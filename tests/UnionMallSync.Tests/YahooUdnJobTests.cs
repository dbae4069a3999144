/*
 * Tests that drive the Yahoo mall and UDN sync jobs end to end through the Run helper, then check
 * the HTTP calls each job made and the ERP rows it wrote. Each test first seeds ERP tables with
 * Exec and queues canned replies for the mall's host and path with Answer. It then runs one job by
 * site, kind and method and reads back the recorded calls and the database. Yahoo traffic is
 * AES-encrypted, so the Yahoo and Sent helpers encrypt the queued replies and decrypt the recorded
 * request bodies. UDN traffic is plain form posts and XML, so its tests compare bodies as sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UnionMallSync.YahooMall;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the Yahoo mall (YahooMallProduct, YahooMallOrder) and of UDN (UDNProduct), run
    /// from the start against the stand-ins.
    /// </summary>
    public class YahooUdnJobTests
    {
        // Yahoo's supplier API: AES-encrypted JSON both ways, its calls told apart by path.
        private const string Scm = "tw.scm.yahooapis.com";

        private static void Yahoo(string api, params string[] json)
        {
            // Each JSON reply is encrypted with the same API instance the job decrypts with. The
            // replies are queued in argument order, so a job that calls a path twice gets the
            // first reply and then the second; the stock test depends on that order.
            Answer(Scm, "/scmapi/api/" + api, "_", json.Select(j => YahooMallAPI.Instance.getCipherText(j)).ToArray());
        }

        // The decrypted bodies sent to one API of Yahoo.
        private static List<string> Sent(JobRun run, string api)
        {
            // Only calls to the given API path are kept, and their bodies are decrypted. This lets
            // assertions compare plain JSON in the order the job sent it.
            return run.Calls.Where(c => (string)c["path"] == "/scmapi/api/" + api).Select(c => YahooMallAPI.Instance.getDecrypt((string)c["body"])).ToList();
        }

        // An ERP SKU of the style with its stock, kept on the site under the mall's product id.
        private static string Sku(string style, string colrSize, int onhand, string site, string item, string flag = "0")
        {
            // The ERP SKU is the style followed by the four colour-and-size characters, for
            // example style plus "0101".
            string sku = style + colrSize;
            // The first two characters of colrSize go to colrid and the rest to sizeid, so a
            // "0102" SKU has colour 01 and size 02.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, @c, @z, @n)", "@k", sku, "@s", style, "@c", colrSize.Substring(0, 2), "@z", colrSize.Substring(2), "@n", onhand);
            // The mall's item id is stored as both ukusku and ukusty. The flag goes to ukunum; "0"
            // is the default, and the stock test passes "1" for a SKU that must be skipped.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values (@site, @k, @s, @i, @i, @f)", "@site", site, "@k", sku, "@s", style, "@i", item, "@f", flag);
            return sku;
        }

        [Fact]
        public void YahooStockJobSendsEachSkusDifferenceAndLeavesSkusOffSale()
        {
            string style = NewCode("S", 10);
            string pid = new Random().Next(10000000, 99999999).ToString();
            // The mall ids are the random pid with one suffix digit per SKU, so each SKU's request
            // can be recognised in the sent bodies.
            string up = Sku(style, "0101", 10, "YahooMall", pid + "1"), same = Sku(style, "0102", 4, "YahooMall", pid + "2");
            // This SKU is flagged "1", and the GetQty assertion shows the job never asks Yahoo
            // about it.
            Sku(style, "0103", 9, "YahooMall", pid + "3", "1");
            // The two GetQty replies answer the two queried SKUs in turn. The first SKU has onhand
            // 10 against Yahoo's 7, a difference of 3. The second has 4 against 4, a difference of
            // 0.
            Yahoo("GdStock/GetQty", "{\"Qty\":7}", "{\"Qty\":4}");
            Yahoo("GdStock/UpdateQty", "{\"UpdateQty\":3,\"Message\":\"Success\"}");

            JobRun run = Run("YahooMall", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "{\"ProductId\":" + pid + "1}", "{\"ProductId\":" + pid + "2}" }, Sent(run, "GdStock/GetQty"));
            // Only the SKU with a nonzero difference gets an UpdateQty call, and it carries the
            // difference: 10 - 7 = 3.
            Assert.Equal(new[] { "{\"ProductId\":" + pid + "1,\"Qty\":3}" }, Sent(run, "GdStock/UpdateQty"));
            // Both queried SKUs get a stock log row marked Y. The updated SKU logs 3 and the
            // unchanged one logs 4.
            Assert.Equal(new object[] { 3, "Y" }, Rows("select qty, status from um_invylog where skun = @k", "@k", up).Rows[0].ItemArray);
            Assert.Equal(new object[] { 4, "Y" }, Rows("select qty, status from um_invylog where skun = @k", "@k", same).Rows[0].ItemArray);
        }

        [Fact]
        public void YahooGetAllItemKeepsTheProductNumberOfEachSupplierNumberOfTheExport()
        {
            // The export of all items, on Yahoo's file server, that the maker's callback page was told of.
            string head = NewCode("G", 7), url = "https://tw.scm.yahooapis.com/scmapi/export/" + head + ".csv";
            // Photos sets up file-server settings under the given name before the export job runs.
            Photos(@"\\fileserver.example\materiel", "syncYahoo");
            Yahoo("Supplier/GetSupplierProduct", "{\"ResponseCode\":\"00000\"}");
            // The export CSV has a header row, then two products whose supplier numbers are head +
            // "0102" and head + "01".
            Answer(Scm, "/scmapi/export/" + head + ".csv", "_", "商品序號,供應商料號\r\n7001," + head + "0102\r\n7002," + head + "01\r\n");
            // The job reads the file URL from this stored callback content, so the row must exist
            // before Run.
            Exec("insert into yahoo_itemexport (content) values (@c)", "@c", "{\"FileList\":[\"" + url + "\"]}");

            JobRun run = Run("YahooMall", "Product", "GetYahooAllItem");

            Ok(run);
            string asked = Sent(run, "Supplier/GetSupplierProduct").Single();
            // The request must ask for products ending tomorrow and name the callback page that
            // later records the export.
            Assert.Contains("\"ProductDateEnd\":\"" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "\",\"CallbackURL\":\"http://appsfunc.selbevo.example/YahooMall/GetAllItemReturn.aspx\"", asked);
            // A supplier number of 12: the style's first 8, 001 and the last 4; others are left out.
            Assert.Equal(new object[] { head + "0010102", "7001", "7001", "0" },
                Rows("select ukgsku, ukusku, ukusty, ukunum from unskun where uksite = 'YahooMall' and ukgsku like @h || '%'", "@h", head).Rows.Cast<System.Data.DataRow>().Single().ItemArray);
        }

        // A Yahoo order of one product: its code, receiver, the SKU as the supplier's number, price and
        // quantity; store pickups name the store, the others an address.
        private static string YahooOrder(string code, string supplierNo, decimal price, int qty, string store = null, string address = null)
        {
            // TransferDate is fixed, and Phone is always an empty string. When store is set, a
            // StoreInfo object of Type FAMI is added; when address is set, ReceiverInfo gets an
            // Address. The one product line carries the supplier number, price and quantity.
            return "{\"OrderInfo\":{\"OrderCode\":\"" + code + "\",\"TransferDate\":\"2026-12-01T10:00:00\"},\"ReceiverInfo\":{\"Name\":\"王小明\",\"Mobile\":\"0912345678\",\"Phone\":\"\""
                + (address == null ? "" : ",\"Address\":\"" + address + "\"") + "},"
                + (store == null ? "" : "\"StoreInfo\":{\"Id\":\"F001\",\"Name\":\"" + store + "\",\"Type\":\"FAMI\"},")
                + "\"Products\":[{\"Id\":\"1\",\"SupplierNo\":\"" + supplierNo + "\",\"ProductPrice\":\"" + price + "\",\"Qty\":" + qty + "}]}";
        }

        // The ERP order saved for a Yahoo order code.
        private static string OrderOf(string code)
        {
            // The ERP order is found through its CREFE property, whose value is the Yahoo order
            // code.
            return (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", code);
        }

        [Fact]
        public void YahooOrderDownloadSavesStorePickupAndThirdPartyOrdersWithTheirCodes()
        {
            // A SKU of a style whose code is its first 8 characters and 001: the supplier's number is those 8 and colour and size.
            string style = NewCode("S", 7) + "001", sku = style + "0101", no = sku.Substring(0, 8) + "0101";
            // The SKU must exist in um_skun for the download to resolve the supplier number to it.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '01', 5)", "@k", sku, "@s", style);
            string store = NewCode("RM", 13), home = NewCode("RM", 13);
            // One order is queued on the store-pickup endpoint and one on the third-party
            // endpoint, so a single Download run is expected to read both lists.
            Yahoo("StoreDelivery/GetPreparingOrders", "{\"Orders\":[" + YahooOrder(store, no, 174, 2, "台北門市") + "]}");
            Yahoo("ThirdPartyDelivery/GetPreparingOrders", "{\"Orders\":[" + YahooOrder(home, no, 300, 1, null, "(100)台北市中正區重慶南路1號") + "]}");

            JobRun run = Run("YahooMall", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // Store pickups' prices are grossed up by 0.87 (174: 200), third parties' taken as given.
            string pickup = OrderOf(store), third = OrderOf(home);
            // The pickup price 174 divided by 0.87 gives 200, which is the stored odfpri. The
            // quantity of 2 is kept as sent.
            Assert.Equal(new object[] { sku, 2, 200m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", pickup).Rows[0].ItemArray);
            Assert.Equal(new object[] { sku, 1, 300m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", third).Rows[0].ItemArray);
            // The store type from StoreInfo is saved under the SFROM property of the pickup order.
            Assert.Equal("FAMI", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SFROM'", "@id", pickup));
            // The third-party order has no CATCH property. ErpOrder sets CATCH only for pickups.
            Assert.Null(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CATCH'", "@id", third));
            // The Yahoo code is also kept as a sub-order of the ERP order.
            Assert.Equal(store, Scalar("select subcode from um_suborder where eshopid = @id", "@id", pickup));
        }

        [Fact]
        public void YahooOrderDownloadSavesAStorePickupWhoseReceiverHasNoMobile()
        {
            string code = NewCode("RM", 13);
            // Removing the Mobile field from the JSON checks that a pickup order without a
            // receiver mobile is still saved.
            Yahoo("StoreDelivery/GetPreparingOrders", "{\"Orders\":[" + YahooOrder(code, NewCode("S", 15), 174, 1, "台北門市").Replace("\"Mobile\":\"0912345678\",", "") + "]}");

            JobRun run = Run("YahooMall", "Order", "Download");

            Assert.Equal("Y", run.Status);
            Assert.NotNull(OrderOf(code));
        }

        // An ERP order of Yahoo order codes (sub codes) with its status; a store pickup's has CATCH.
        private static string ErpOrder(string status, bool pickup, params string[] codes)
        {
            // The ERP order gets a CREFE property holding the first code and a CFROM property of
            // Yahoo. It gets one um_suborder row per code, and every row's dealcode is the first
            // code.
            string id = NewCode("GIOTW", 9);
            Exec("insert into esordh (ohtxnt, ohstat, ohcdat) values (@id, @st, now())", "@id", id, "@st", status);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CREFE', @d), (@id, 'CFROM', 'Yahoo')", "@id", id, "@d", codes[0]);
            // Pickup orders are marked by a CATCH property of Y.
            if (pickup)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CATCH', 'Y')", "@id", id);
            foreach (string code in codes)
                Exec("insert into um_suborder (eshopid, dealcode, subcode, site) values (@id, @d, @c, 'Yahoo')", "@id", id, "@d", codes[0], "@c", code);
            return id;
        }

        private static string Prop(string id, string prop)
        {
            return (string)Scalar("select oivalu from esordi where oitxnt = @id and oiprop = @p", "@id", id, "@p", prop);
        }

        [Fact]
        public void YahooCompletedConfirmsAStorePickupsCodesAndKeepsItsShipment()
        {
            string one = NewCode("RM", 13), two = NewCode("RM", 13);
            // The status is Y and CATCH is set. Both codes belong to one ERP order, so both are
            // confirmed in the same call.
            string id = ErpOrder("Y", true, one, two);
            Yahoo("StoreDelivery/ConfirmOrders", "{\"ResponseCode\":\"00000\",\"SuccessfulOrders\":[{\"ShipmentNo\":\"SH1\",\"ShipDate\":\"2026-12-02T10:00:00\",\"BarCode\":\"B1\"},"
                + "{\"ShipmentNo\":\"SH1\",\"ShipDate\":\"2026-12-02T10:00:00\",\"BarCode\":\"B2\"}]}");

            JobRun run = Run("YahooMall", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            // Each sub-order code is confirmed with package number 1.
            Assert.Equal("[{\"OrderCode\":\"" + one + "\",\"PackageNo\":1},{\"OrderCode\":\"" + two + "\",\"PackageNo\":1}]", Sent(run, "StoreDelivery/ConfirmOrders").Single());
            // Both successful orders share shipment SH1. BARCO keeps the first barcode, and BARCS
            // joins every barcode with a trailing "|" each ("B1|B2|"). SNDTM keeps only the date
            // part of ShipDate.
            Assert.Equal(new[] { "SH1", "B1", "B1|B2|", "2026-12-02" }, new[] { "MAENO", "BARCO", "BARCS", "SNDTM" }.Select(p => Prop(id, p)));
        }

        [Fact]
        public void YahooCompletedKeepsTheShipmentOfAShipDateWithoutTime()
        {
            string id = ErpOrder("Y", true, NewCode("RM", 13));
            // ShipDate here has no time part, yet SNDTM must still come out as that date.
            Yahoo("StoreDelivery/ConfirmOrders", "{\"ResponseCode\":\"00000\",\"SuccessfulOrders\":[{\"ShipmentNo\":\"SH2\",\"ShipDate\":\"2026-12-02\",\"BarCode\":\"B1\"}]}");

            JobRun run = Run("YahooMall", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "SH2", "2026-12-02" }, new[] { "MAENO", "SNDTM" }.Select(p => Prop(id, p)));
        }

        [Fact]
        public void YahooCompletedOfAnUnfinishedOrderConfirmsNothing()
        {
            // An order with status V is not finished, so no ConfirmOrders reply is queued.
            string id = ErpOrder("V", false, NewCode("RM", 13));

            JobRun run = Run("YahooMall", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            // The run still ends Y. Its log carries the not-finished message followed by "|", no
            // call is made, and no shipment number is stored.
            Assert.Contains("订单未完成,不允许标记发货|", run.Log);
            Assert.Empty(run.Calls);
            Assert.Null(Prop(id, "MAENO"));
        }

        [Fact]
        public void YahooShippersJobAsksForTheHomeDeliveryShippers()
        {
            Yahoo("HomeDelivery/GetAvailableShippers", "{\"Shippers\":[]}");

            JobRun run = Run("YahooMall", "Order", "GetShippers");

            Assert.Equal("Y", run.Status);
            // The shippers request is sent with an empty decrypted body.
            Assert.Equal("", Sent(run, "HomeDelivery/GetAvailableShippers").Single());
        }

        [Fact]
        public void YahooCompleteOrderDownloadAsksForTheShippingOrdersOfFiftyDaysAgoAndSavesThem()
        {
            string style = NewCode("S", 7) + "001", sku = style + "0101", no = sku.Substring(0, 8) + "0101";
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '01', 5)", "@k", sku, "@s", style);
            string code = NewCode("RM", 13);
            Yahoo("StoreDelivery/GetShippingOrders", "{\"Orders\":[" + YahooOrder(code, no, 174, 1, "台北門市") + "]}");

            JobRun run = Run("YahooMall", "Order", "downloadCompleteOrder");

            Assert.Equal("Y", run.Status);
            // The shipping-order query starts 55 days before today.
            Assert.StartsWith("{\"TransferDateStart\":\"" + DateTime.Now.AddDays(-55).ToString("yyyy-MM-dd"), Sent(run, "StoreDelivery/GetShippingOrders").Single());
            // A downloaded shipping order is saved like a preparing one, with the pickup price 174
            // grossed up to 200.
            Assert.Equal(new object[] { sku, 1, 200m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", OrderOf(code)).Rows[0].ItemArray);
        }

        [Fact]
        public void YahooErrorOrderJobForgetsTheCodesOfOrdersNotSaved()
        {
            string failed = NewCode("RM", 13), saved = NewCode("RM", 13);
            // This order has no esordd lines.
            ErpOrder("V", false, failed);
            // This order has one detail line, so it counts as saved.
            Exec("insert into esordd (odtxnt, odskun) values (@id, 'SKU')", "@id", ErpOrder("V", false, saved));

            JobRun run = Run("YahooMall", "Order", "dealWithErrorOrder");

            Assert.Equal("Y", run.Status);
            // The sub-order codes of the order without detail lines are deleted. Those of the
            // order with a line are kept.
            Assert.Equal(0L, Convert.ToInt64(Scalar("select count(*) from um_suborder where subcode = @c", "@c", failed)));
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from um_suborder where subcode = @c", "@c", saved)));
        }

        [Fact]
        public void YahooStockJobOfAStyleNeverUploadedThereCallsNothing()
        {
            // A fresh style has no unskun rows on YahooMall, so the job finds nothing to query. It
            // still ends Y and makes no calls.
            JobRun run = Run("YahooMall", "Product", "UpdateOnhand", NewCode("S", 10));

            Assert.Equal("Y", run.Status);
            Assert.Empty(run.Calls);
        }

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
        public void YahooProductJobsNoLongerUsedFailTheRow(string method)
        {
            JobRun run = Run("YahooMall", "Product", method, NewCode("S", 10));

            Assert.Equal("F", run.Status);
            // Each listed method fails the row with F. Its log line carries the
            // NotSupportedException message and ends in "|F", and no call is made.
            Assert.Contains(run.Log, l => l.Contains("Specified method is not supported") && l.EndsWith("|F"));
            Assert.Empty(run.Calls);
        }

        // UDN's supplier API: form posts, told apart by path.
        private const string Udn = "spm.udn.com";

        private static string UdnProducts(int pages, params string[] codes)
        {
            // The reply is a one-page XML product list: totalPage tells the job how many pages to
            // fetch, pdbarco is the barcode and chlitpdno is the mall's number, "N" plus the
            // barcode.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><exchange><info><totalPage>" + pages + "</totalPage></info><productList>"
                + string.Concat(codes.Select(c => "<product><pdbarco>" + c + "</pdbarco><chlitpdno>N" + c + "</chlitpdno></product>")) + "</productList></exchange>";
        }

        [Fact]
        public void UdnSkuDownloadKeepsTheMallsNumberOfEveryProductOfEachPage()
        {
            string one = NewCode("U", 11), two = NewCode("U", 11);
            // totalPage is 2 in both replies, so the job fetches page 1, then page 2, and gets one
            // product from each.
            Answer(Udn, "/spm/ProductQuery.do", "_", UdnProducts(2, one), UdnProducts(2, two));

            JobRun run = Run("UDN", "Product", "DownloadSku");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "vndxuid=YOUR_VENDOR_ID&page=1&pdsts=U", "vndxuid=YOUR_VENDOR_ID&page=2&pdsts=U" }, run.Calls.Select(c => (string)c["body"]));
            // Each product is saved under site UDN, with the barcode as ukgsku, the mall's number
            // as ukusku and ukunum "0".
            Assert.Equal(new object[] { "N" + one, "0" }, Rows("select ukusku, ukunum from unskun where uksite = 'UDN' and ukgsku = @k", "@k", one).Rows[0].ItemArray);
            Assert.Equal("N" + two, Scalar("select ukusku from unskun where uksite = 'UDN' and ukgsku = @k", "@k", two));
        }

        [Fact]
        public void UdnStockOfAllSkusSendsEachSkusStockUnderTheVendorsCode()
        {
            // The ERP keeps UDN's SKUs under the site udn; the 12-character codes (the mall's own) are left out.
            string style = NewCode("S", 10), sku = Sku(style, "0102", 6, "udn", ""), code = sku.Substring(0, 8) + "0102";
            // A second udn row under the same style; the single-call assertion shows it gets no
            // stock update.
            Exec("insert into unskun (uksite, ukgsku, ukgsty) values ('udn', @k, @s)", "@k", NewCode("U", 11), "@s", style);
            Answer(Udn, "/spm/SupplyChainManagement.do", "_", "OK");

            JobRun run = Run("UDN", "Product", "UpdateOnhand");

            Assert.Equal("Y", run.Status);
            // A single type=2 post carries the SKU's onhand of 6 under the vendor code, with an
            // empty specnm.
            Assert.Equal("type=2&vndxuid=YOUR_VENDOR_ID&orgprodid=" + code.Substring(0, 10) + "&specnm=&pdbarco=" + code + "&qty=6", (string)run.Calls.Single()["body"]);
            Assert.Equal(new object[] { 6, "Y" }, Rows("select qty, status from um_invylog where skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void UdnStockOfASkuWithoutStockRecordSetsZeroAndTakesTheMallsNoRecordAsDone()
        {
            // This SKU has no um_skun row, so no stock record exists for it.
            string sku = NewCode("S", 14);
            // UDN answers with an S05 error. The assertions show the job still logs the SKU as
            // done.
            Answer(Udn, "/spm/SupplyChainManagement.do", "_", "S05 no such product");

            JobRun run = Run("UDN", "Product", "UpdateOnhand", sku);

            Assert.Equal("Y", run.Status);
            Assert.EndsWith("&qty=0", (string)run.Calls.Single()["body"]);
            // Quantity 0 is sent and logged with status Y, and the message records that the SKU
            // had no stock record.
            Assert.Equal(new object[] { 0, "Y", "没有库存记录，更新为0" }, Rows("select qty, status, message from um_invylog where skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void UdnPriceJobSendsTheTagPriceSalePriceAndItsEightySevenPercentForEachItem()
        {
            string style = NewCode("S", 10), item = NewCode("I", 8);
            // The style's tag price is 1290 and its sale price 999.
            Exec("insert into um_style (style, oriprice, price) values (@s, 1290, 999)", "@s", style);
            Sku(style, "0101", 1, "UDN", item);
            Answer(Udn, "/spm/ProductDataExchange.do", "_", "Success");

            JobRun run = Run("UDN", "Product", "UpdatePrice", style);

            Assert.Equal("Y", run.Status);
            // Orgpr is the tag price 1290 and Preferpr the sale price 999. Instockpr is 999 × 0.87
            // = 869.13, sent to two decimals in one changePrice post for the item.
            Assert.Equal("act=changePrice&vndxuid=YOUR_VENDOR_ID&changePriceXml=<?xml version=\"1.0\" encoding=\"UTF-8\"?><PriceChangeList><PriceChange><Orgprodid>" + item
                + "</Orgprodid><Orgpr>1290</Orgpr><Preferpr>999</Preferpr><Instockpr>869.13</Instockpr></PriceChange></PriceChangeList>", (string)run.Calls.Single()["body"]);
        }
    }
}
