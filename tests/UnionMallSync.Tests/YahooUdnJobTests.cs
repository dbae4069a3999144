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
            Answer(Scm, "/scmapi/api/" + api, "_", json.Select(j => YahooMallAPI.Instance.getCipherText(j)).ToArray());
        }

        // The decrypted bodies sent to one API of Yahoo.
        private static List<string> Sent(JobRun run, string api)
        {
            return run.Calls.Where(c => (string)c["path"] == "/scmapi/api/" + api).Select(c => YahooMallAPI.Instance.getDecrypt((string)c["body"])).ToList();
        }

        // An ERP SKU of the style with its stock, kept on the site under the mall's product id.
        private static string Sku(string style, string colrSize, int onhand, string site, string item, string flag = "0")
        {
            string sku = style + colrSize;
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, @c, @z, @n)", "@k", sku, "@s", style, "@c", colrSize.Substring(0, 2), "@z", colrSize.Substring(2), "@n", onhand);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values (@site, @k, @s, @i, @i, @f)", "@site", site, "@k", sku, "@s", style, "@i", item, "@f", flag);
            return sku;
        }

        [Fact]
        public void YahooStockJobSendsEachSkusDifferenceAndLeavesSkusOffSale()
        {
            string style = NewCode("S", 10);
            string pid = new Random().Next(10000000, 99999999).ToString();
            string up = Sku(style, "0101", 10, "YahooMall", pid + "1"), same = Sku(style, "0102", 4, "YahooMall", pid + "2");
            Sku(style, "0103", 9, "YahooMall", pid + "3", "1");
            Yahoo("GdStock/GetQty", "{\"Qty\":7}", "{\"Qty\":4}");
            Yahoo("GdStock/UpdateQty", "{\"UpdateQty\":3,\"Message\":\"Success\"}");

            JobRun run = Run("YahooMall", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "{\"ProductId\":" + pid + "1}", "{\"ProductId\":" + pid + "2}" }, Sent(run, "GdStock/GetQty"));
            Assert.Equal(new[] { "{\"ProductId\":" + pid + "1,\"Qty\":3}" }, Sent(run, "GdStock/UpdateQty"));
            Assert.Equal(new object[] { 3, "Y" }, Rows("select qty, status from um_invylog where skun = @k", "@k", up).Rows[0].ItemArray);
            Assert.Equal(new object[] { 4, "Y" }, Rows("select qty, status from um_invylog where skun = @k", "@k", same).Rows[0].ItemArray);
        }

        // A Yahoo order of one product: its code, receiver, the SKU as the supplier's number, price and
        // quantity; store pickups name the store, the others an address.
        private static string YahooOrder(string code, string supplierNo, decimal price, int qty, string store = null, string address = null)
        {
            return "{\"OrderInfo\":{\"OrderCode\":\"" + code + "\",\"TransferDate\":\"2026-12-01T10:00:00\"},\"ReceiverInfo\":{\"Name\":\"王小明\",\"Mobile\":\"0912345678\",\"Phone\":\"\""
                + (address == null ? "" : ",\"Address\":\"" + address + "\"") + "},"
                + (store == null ? "" : "\"StoreInfo\":{\"Id\":\"F001\",\"Name\":\"" + store + "\",\"Type\":\"FAMI\"},")
                + "\"Products\":[{\"Id\":\"1\",\"SupplierNo\":\"" + supplierNo + "\",\"ProductPrice\":\"" + price + "\",\"Qty\":" + qty + "}]}";
        }

        // The ERP order saved for a Yahoo order code.
        private static string OrderOf(string code)
        {
            return (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", code);
        }

        [Fact]
        public void YahooOrderDownloadSavesStorePickupAndThirdPartyOrdersWithTheirCodes()
        {
            // A SKU of a style whose code is its first 8 characters and 001: the supplier's number is those 8 and colour and size.
            string style = NewCode("S", 7) + "001", sku = style + "0101", no = sku.Substring(0, 8) + "0101";
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '01', 5)", "@k", sku, "@s", style);
            string store = NewCode("RM", 13), home = NewCode("RM", 13);
            Yahoo("StoreDelivery/GetPreparingOrders", "{\"Orders\":[" + YahooOrder(store, no, 174, 2, "台北門市") + "]}");
            Yahoo("ThirdPartyDelivery/GetPreparingOrders", "{\"Orders\":[" + YahooOrder(home, no, 300, 1, null, "(100)台北市中正區重慶南路1號") + "]}");

            JobRun run = Run("YahooMall", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // Store pickups' prices are grossed up by 0.87 (174: 200), third parties' taken as given.
            string pickup = OrderOf(store), third = OrderOf(home);
            Assert.Equal(new object[] { sku, 2, 200m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", pickup).Rows[0].ItemArray);
            Assert.Equal(new object[] { sku, 1, 300m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", third).Rows[0].ItemArray);
            Assert.Equal("FAMI", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SFROM'", "@id", pickup));
            Assert.Null(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CATCH'", "@id", third));
            Assert.Equal(store, Scalar("select subcode from um_suborder where eshopid = @id", "@id", pickup));
        }
    }
}
