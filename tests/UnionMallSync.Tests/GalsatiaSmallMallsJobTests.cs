using System;
using System.Data;
using System.Linq;
using System.Web;
using Tiger.EShop.BusinessLogic;
using UnionMallSync.ALIPAY;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of Galsatia, Alipay, DORDEDOR, YouGou, BelvaTix, M18 and Yoho, run from the start
    /// against the stand-ins.
    /// </summary>
    public class GalsatiaSmallMallsJobTests
    {
        private static readonly Random Numbers = new Random();

        // A 15-character SKU of a new style with a tag price.
        private static string NewSku(string prefix = "G")
        {
            string sku = NewCode(prefix, 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            return sku;
        }

        // An ERP order made before for the mall's order deal.
        private static string ErpOrder(string site, string deal)
        {
            string id = OrderManager.Instance.GenNewUnionMallOrderID();
            OrderManager.Instance.SaveOrderPropertye(id, "CREFE", deal);
            OrderManager.Instance.SaveOrderPropertye(id, "CFROM", site);
            return id;
        }

        // Yoho's brand-order page (a fixed address: reached through the proxy setting, at the mall stand-in).
        private static void Yoho(params string[] bodies)
        {
            Answer("203.0.113.10", "/brandorder.ashx", "_", bodies);
        }

        private static string YohoOrder(string sn, string sku)
        {
            return "<order sn=\"" + sn + "\" apptime=\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"><goodlist><good sku=\"Y" + sn + "\" outerID=\"" + sku
                + "\" brandid=\"194\" proname=\"T-shirt\" amount=\"2\" price=\"99\" disprice=\"79.5\" sumdisprice=\"159\"/></goodlist></order>";
        }

        [Fact]
        public void YohoDownloadSavesTheUnshippedOrdersAndSkipsOneSavedBefore()
        {
            string sn = "Y" + Numbers.Next(100000000, 999999999), saved = "Y" + Numbers.Next(100000000, 999999999), sku = NewSku();
            string before = ErpOrder("YOHO", saved);
            Yoho("<orders>" + YohoOrder(sn, sku) + YohoOrder(saved, sku) + "</orders>");

            JobRun run = Run("Yoho", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string order = OrderManager.Instance.GetGenedOrderID("YOHO", sn);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", order);
            Assert.Equal(new object[] { sku, 2, 79.5m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            Assert.Equal(before, OrderManager.Instance.GetGenedOrderID("YOHO", saved));
            var sent = HttpUtility.ParseQueryString((string)run.Calls.Single()["query"]);
            Assert.Equal(new[] { "getorderlist", "194,195", "1", "0" }, new[] { sent["itype"], sent["brandid"], sent["orderstatus"], sent["ordertype"] });
        }

        [Fact]
        public void YohoCompletedSendsTheOrdersGoodsAsShipped()
        {
            string sn = "Y" + Numbers.Next(100000000, 999999999), order = ErpOrder("YOHO", sn);
            Yoho("<orders>" + YohoOrder(sn, NewSku()) + "</orders>", "<result><status>1</status><message>ok</message></result>");

            JobRun run = Run("Yoho", "Order", "Completed", order);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new[] { "getorderlist", "sendgoods" }, run.Calls.Select(c => HttpUtility.ParseQueryString((string)c["query"])["itype"]));
            Assert.Equal(sn, HttpUtility.ParseQueryString((string)run.Calls[0]["query"])["orderid"]);
            Assert.Equal("<orders><order sn=\"" + sn + "\" brandid=\"192,193\"><goodlist><good brand=\"194\" sn=\"Y" + sn + "\" amount=\"2\"></good></goodlist></order></orders>",
                HttpUtility.ParseQueryString((string)run.Calls[1]["query"])["orders"]);
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void YouGouStockDownloadKeepsTheStockOnSaleOfEachSku()
        {
            string code = NewCode("U", 11), other = NewCode("U", 11);
            string items = "[{\"third_party_code\":\"" + code + "\",\"total_stock_quantity\":\"7\"},{\"third_party_code\":\"" + other + "\",\"total_stock_quantity\":0}]";
            Answer("open.yougou.com", "/bms/api.sc", "yougou.inventory.query",
                "{\"yougou_inventory_query_response\":{\"code\":\"200\",\"total_count\":\"2\",\"items\":" + items + "}}");

            JobRun run = Run("YouGou", "OnSale", "GetOnSaleInvy", "ALL");

            Assert.Equal("Y", run.Status);
            Assert.Equal(7, Scalar("select quantity from um_onsaleinvy where channel = '32' and skuid = @s and status = 'Y'", "@s", code.Substring(0, 8) + "001" + code.Substring(8)));
            Assert.Equal(new[] { "1", "1" }, run.Calls.Select(c => HttpUtility.ParseQueryString((string)c["query"])["page_index"]));
            Assert.Equal("2", HttpUtility.ParseQueryString((string)run.Calls[0]["query"])["commodity_status"]);
        }

        // Alipay's answer to the logistics call: flat, signed over its ord_id fields with the key.
        private static void Alipay(string body)
        {
            Answer("mapi.alipay.com", "/gateway.do", "_", "<?xml version=\"1.0\" encoding=\"GBK\"?><alipay>" + body + "<sign_type>MD5</sign_type></alipay>");
        }

        [Fact]
        public void AlipayUploadExpressNOSendsTheExpressNumberWithItsCompany()
        {
            string deal = Numbers.Next(100000000, 999999999).ToString();
            Alipay("<is_success>T</is_success><ord_id_ext>" + deal + "</ord_id_ext><sign>" + ALIPAYAPI.GetMD5("ord_id_ext=" + deal + ALIPAYSetting.Key) + "</sign>");

            JobRun run = Run("ALIPAY", "Order", "UploadExpressNO", deal + ";912345678901");

            Assert.Equal("Y", run.Status);
            Assert.Contains("上传成功|", run.Log);
            var sent = HttpUtility.ParseQueryString((string)run.Calls.Single()["query"]);
            Assert.Equal(new[] { "alipay.logistics.bill.syn", deal, "912345678901", "SF" }, new[] { sent["service"], sent["ord_id_ext"], sent["logistics_bill_no"], sent["logistics_code"] });
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void AlipayUploadExpressNOMailsAnAnswerWhoseSignDoesNotMatch()
        {
            Alipay("<is_success>T</is_success><ord_id_ext>1</ord_id_ext><sign>0123</sign>");

            JobRun run = Run("ALIPAY", "Order", "UploadExpressNO", "1;1900123");

            Assert.Equal("Y", run.Status);
            Assert.Equal("YUNDA", HttpUtility.ParseQueryString((string)run.Calls.Single()["query"])["logistics_code"]);
            Assert.Contains("返回的数据签名验证失败|F", run.Log);
            Assert.Contains(run.Mails, m => m.StartsWith("支付宝上传快递出错"));
        }

        // Order steps that Galsatia and Alipay don't support: the row fails with the reason.
        [Theory]
        [InlineData("ZouGalsatia", "SaveOrder", "")]
        [InlineData("ZouGalsatia", "Completed", "GIOCN1")]
        [InlineData("ZouGalsatia", "Cancel", "")]
        [InlineData("ZouGalsatia", "Refund", "")]
        [InlineData("ZouGalsatia", "ClearSendGood", "")]
        [InlineData("ZouGalsatia", "GotAPayment", "GIOCN1")]
        [InlineData("ZouGalsatia", "VerifyOrder", "GIOCN1")]
        [InlineData("ALIPAY", "SaveOrder", "")]
        [InlineData("ALIPAY", "Cancel", "")]
        [InlineData("ALIPAY", "Refund", "")]
        [InlineData("ALIPAY", "ClearSendGood", "")]
        [InlineData("ALIPAY", "VerifyOrder", "GIOCN1")]
        public void OrderStepsTheMallDoesNotSupportFail(string site, string method, string para)
        {
            JobRun run = Run(site, "Order", method, para);

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains(new NotSupportedException().Message) && l.EndsWith("|F"));
        }
    }
}
