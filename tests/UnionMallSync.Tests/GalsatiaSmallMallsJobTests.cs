/*
 * Drives whole job runs of several mall sites end to end, each through Run(site, area, method,
 * parameter). Each test follows the same order. First it seeds the database, files or canned HTTP
 * answers (through Exec, SqlOn, OrderManager, Answer and Photos). Then it runs the job. Last it
 * checks the JobRun's Status, Log lines, Mails and the recorded Calls (host, path, verb, query,
 * body) against the rows and files the job leaves. The helpers share one Random, so that order and
 * deal numbers differ between runs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Tiger.Common;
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
        /// <summary>
        /// Shared source of random order numbers, deal numbers and invoice numbers, so that data
        /// left by earlier runs does not collide with new rows.
        /// </summary>
        private static readonly Random Numbers = new Random();

        // A 15-character SKU of a new style with a tag price.
        private static string NewSku()
        {
            // The SKU's layout is fixed by the slicing below: its first 11 characters are the
            // style, the next 2 the colour and the last 2 the size. Both tables must agree on that
            // split.
            string sku = NewCode("G", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            return sku;
        }

        // An ERP order made before for the mall's order deal.
        private static string ErpOrder(string site, string deal)
        {
            // Makes a real ERP order and tags it with the mall's deal number (CREFE) and site
            // (CFROM). A later download can then find it through GetGenedOrderID and must not make
            // it again.
            string id = OrderManager.Instance.GenNewUnionMallOrderID();
            OrderManager.Instance.SaveOrderPropertye(id, "CREFE", deal);
            OrderManager.Instance.SaveOrderPropertye(id, "CFROM", site);
            return id;
        }

        // Yoho's brand-order page (a fixed address: reached through the proxy setting, at the mall stand-in).
        private static void Yoho(params string[] bodies)
        {
            // All bodies go to the same host and path under the key "_". The Completed tests pass
            // two, one for the order-list call and one for the shipment report, in that order.
            Answer("203.0.113.10", "/brandorder.ashx", "_", bodies);
        }

        /// <summary>
        /// Builds one order element with a single good whose sku attribute is "Y" plus the order
        /// number and whose outerID is the ERP SKU. It has amount 2, list price 99 and a discounted
        /// price of 79.5.
        /// </summary>
        private static string YohoOrder(string sn, string sku)
        {
            return "<order sn=\"" + sn + "\" apptime=\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"><goodlist><good sku=\"Y" + sn + "\" outerID=\"" + sku
                + "\" brandid=\"194\" proname=\"T-shirt\" amount=\"2\" price=\"99\" disprice=\"79.5\" sumdisprice=\"159\"/></goodlist></order>";
        }

        [Fact]
        public void YohoDownloadSavesTheUnshippedOrdersAndSkipsOneSavedBefore()
        {
            // The two order numbers are drawn apart. Only `saved` gets an ERP order beforehand, so
            // the download must add `sn` and leave `saved` alone.
            string sn = "Y" + Numbers.Next(100000000, 999999999), saved = "Y" + Numbers.Next(100000000, 999999999), sku = NewSku();
            string before = ErpOrder("YOHO", saved);
            Yoho("<orders>" + YohoOrder(sn, sku) + YohoOrder(saved, sku) + "</orders>");

            // Download takes no parameter and pulls the whole unshipped list from the answer set
            // up above.
            JobRun run = Run("Yoho", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string order = OrderManager.Instance.GetGenedOrderID("YOHO", sn);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", order);
            // The line carries the discounted price 79.5, not the list price 99, with quantity 2
            // from the amount attribute.
            Assert.Equal(new object[] { sku, 2, 79.5m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            // The earlier ERP id is still the one linked to `saved`, which shows that the second
            // order in the list was skipped, not saved again.
            Assert.Equal(before, OrderManager.Instance.GetGenedOrderID("YOHO", saved));
            // The fixed address got the call as the proxy's: the stand-in served it.
            Assert.Equal("203.0.113.10", (string)run.Calls.Single()["host"]);
            // Exactly one call is expected. Its query must ask for the order list of the brands
            // and status given below.
            var sent = HttpUtility.ParseQueryString((string)run.Calls.Single()["query"]);
            Assert.Equal(new[] { "getorderlist", "194,195", "1", "0" }, new[] { sent["itype"], sent["brandid"], sent["orderstatus"], sent["ordertype"] });
        }

        [Fact]
        public void YohoCompletedSendsTheOrdersGoodsAsShipped()
        {
            // The order already exists in the ERP under this deal number. Completed takes the ERP
            // id as its parameter and reports that order's goods as shipped.
            string sn = "Y" + Numbers.Next(100000000, 999999999), order = ErpOrder("YOHO", sn);
            Yoho("<orders>" + YohoOrder(sn, NewSku()) + "</orders>", "<result><status>1</status><message>ok</message></result>");

            JobRun run = Run("Yoho", "Order", "Completed", order);

            Assert.Equal("Y", run.Status);
            // Two calls in this order: first the order is looked up by its mall number (orderid),
            // then its goods are sent with itype sendgoods.
            Assert.Equal(new[] { "getorderlist", "sendgoods" }, run.Calls.Select(c => HttpUtility.ParseQueryString((string)c["query"])["itype"]));
            Assert.Equal(sn, HttpUtility.ParseQueryString((string)run.Calls[0]["query"])["orderid"]);
            // The shipment XML repeats the mall order number and each good's mall sku ("Y" + sn)
            // and amount 2, all taken from the order-list answer.
            Assert.Equal("<orders><order sn=\"" + sn + "\" brandid=\"192,193\"><goodlist><good brand=\"194\" sn=\"Y" + sn + "\" amount=\"2\"></good></goodlist></order></orders>",
                HttpUtility.ParseQueryString((string)run.Calls[1]["query"])["orders"]);
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void YohoCompletedWhoseShipmentReportFailsMailsAndLogsIt()
        {
            string sn = "Y" + Numbers.Next(100000000, 999999999), order = ErpOrder("YOHO", sn);
            // The second answer is not the status-1 result, so reporting the shipment fails.
            Yoho("<orders>" + YohoOrder(sn, NewSku()) + "</orders>", "HTTP 500\n\nbusy");

            JobRun run = Run("Yoho", "Order", "Completed", order);

            // The failure is logged per ERP order id with the "|F" suffix, and it also produces
            // exactly one mail.
            Assert.Contains("YOHO订单" + order + "发货失败|F", run.Log);
            Assert.Single(run.Mails);
        }

        [Fact]
        public void YouGouStockDownloadKeepsTheStockOnSaleOfEachSku()
        {
            // Two item codes are sent back. One has stock "7" given as a string and the other has
            // stock 0 given as a number, so both JSON forms pass through the parser.
            string code = NewCode("U", 11), other = NewCode("U", 11);
            string items = "[{\"third_party_code\":\"" + code + "\",\"total_stock_quantity\":\"7\"},{\"third_party_code\":\"" + other + "\",\"total_stock_quantity\":0}]";
            Answer("open.yougou.com", "/bms/api.sc", "yougou.inventory.query",
                "{\"yougou_inventory_query_response\":{\"code\":\"200\",\"total_count\":\"2\",\"items\":" + items + "}}");

            // GetOnSaleInvy with "ALL" saves stock under channel '32' as rows with status 'Y'.
            JobRun run = Run("YouGou", "OnSale", "GetOnSaleInvy", "ALL");

            Assert.Equal("Y", run.Status);
            // The stored skuid is the mall code with "001" put in after its first 8 characters.
            // For a code abcdefghijk the row is keyed abcdefgh001ijk.
            Assert.Equal(7, Scalar("select quantity from um_onsaleinvy where channel = '32' and skuid = @s and status = 'Y'", "@s", code.Substring(0, 8) + "001" + code.Substring(8)));
            // Both calls ask for page 1. total_count 2 fits the two items on one page, so no
            // second page is requested.
            Assert.Equal(new[] { "1", "1" }, run.Calls.Select(c => HttpUtility.ParseQueryString((string)c["query"])["page_index"]));
            Assert.Equal("2", HttpUtility.ParseQueryString((string)run.Calls[0]["query"])["commodity_status"]);
        }

        [Fact]
        public void YouGouStockDownloadThatYouGouRefusesLeavesTheChannelEmpty()
        {
            // A row saved before the run. It must be gone afterwards even though the mall refuses
            // the query.
            UnionMallBll.UMOnSaleBLL.Instance.SaveOnSaleInvy("32", NewCode("U", 14), 3, "");
            Answer("open.yougou.com", "/bms/api.sc", "yougou.inventory.query", "{\"yougou_inventory_query_response\":{\"code\":\"403\"}}");

            JobRun run = Run("YouGou", "OnSale", "DownloadOnsaleInvy");

            Assert.Equal("Y", run.Status);
            // A refused answer (code 403) ends paging after a single call. The status stays "Y",
            // and the channel '32' stock is left with no rows.
            Assert.Single(run.Calls);
            Assert.Equal(0L, Scalar("select count(*) from um_onsaleinvy where channel = '32'"));
        }

        // Alipay's answer to the logistics call: flat, signed over its ord_id fields with the key.
        private static void Alipay(string body)
        {
            // Each answer is GBK-declared XML with MD5 as sign type. The caller puts the sign
            // element inside `body`.
            Answer("mapi.alipay.com", "/gateway.do", "_", "<?xml version=\"1.0\" encoding=\"GBK\"?><alipay>" + body + "<sign_type>MD5</sign_type></alipay>");
        }

        [Fact]
        public void AlipayUploadExpressNOSendsTheExpressNumberWithItsCompany()
        {
            string deal = Numbers.Next(100000000, 999999999).ToString();
            // The sign is the MD5 of "ord_id_ext=" plus the deal plus ALIPAYSetting.Key, matching
            // what the job checks the answer against.
            Alipay("<is_success>T</is_success><ord_id_ext>" + deal + "</ord_id_ext><sign>" + ALIPAYAPI.GetMD5("ord_id_ext=" + deal + ALIPAYSetting.Key) + "</sign>");

            // The parameter is "deal;express number". The job splits it on the semicolon.
            JobRun run = Run("ALIPAY", "Order", "UploadExpressNO", deal + ";912345678901");

            Assert.Equal("Y", run.Status);
            Assert.Contains("上传成功|", run.Log);
            var sent = HttpUtility.ParseQueryString((string)run.Calls.Single()["query"]);
            // The company code comes from the express number: this number gives "SF", while the
            // number in the next test gives "YUNDA".
            Assert.Equal(new[] { "alipay.logistics.bill.syn", deal, "912345678901", "SF" }, new[] { sent["service"], sent["ord_id_ext"], sent["logistics_bill_no"], sent["logistics_code"] });
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void AlipayUploadExpressNOMailsAnAnswerWhoseSignDoesNotMatch()
        {
            // The sign "0123" does not match the fields, so the answer must be rejected even
            // though is_success is T.
            Alipay("<is_success>T</is_success><ord_id_ext>1</ord_id_ext><sign>0123</sign>");

            JobRun run = Run("ALIPAY", "Order", "UploadExpressNO", "1;1900123");

            // A bad sign does not fail the run. The status stays "Y", and the problem shows up
            // only as an "|F" log line and a mail.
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
            // Each case is given the parameter listed in its InlineData, either an empty string or
            // an order id.
            JobRun run = Run(site, "Order", method, para);

            Assert.Equal("F", run.Status);
            // The log line is matched against the runtime's default NotSupportedException message,
            // so it only matches if the job throws that exception without a message of its own.
            Assert.Contains(run.Log, l => l.Contains(new NotSupportedException().Message) && l.EndsWith("|F"));
        }
        // An order paid on the day with its bill, pay method and properties (name, value, ...); its id has 16 characters.
        private static string PaidOrder(decimal amount, decimal ship, string pay, params string[] props)
        {
            // "GIOCN" plus 9 digits plus "16" gives 5 + 9 + 2 = 16 characters, the length the
            // comment above promises.
            string id = "GIOCN" + Numbers.Next(100000000, 999999999) + "16";
            Exec("insert into esordh (ohtxnt, ohstat, ohcdat, ohpdat) values (@id, 'A', now(), '2026-12-01 10:00')", "@id", id);
            // The payment row holds the amount and shipping separately, with no coupon. The
            // BelvaTix points test expects 128.5 paid less 10 shipping, which is 118.5 points.
            Exec("insert into esordp (optxnt, opamnt, opship, opcoup, oppaym) values (@id, @a, @s, 0, @p)", "@id", id, "@a", amount, "@s", ship, "@p", pay);
            // The props are read in pairs of name and value, so an odd count throws on the last
            // name.
            for (int i = 0; i < props.Length; i += 2)
                OrderManager.Instance.SaveOrderPropertye(id, props[i], props[i + 1]);
            return id;
        }

        /// <summary>
        /// Runs the command through bash -c inside double quotes, so the command itself must not
        /// contain a double quote. The method waits for the process to end before returning.
        /// </summary>
        private static void Shell(string command)
        {
            // UseShellExecute is false so that Process.Start launches bash directly and the caller
            // blocks on WaitForExit.
            using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("bash", "-c \"" + command + "\"") { UseShellExecute = false }))
                p.WaitForExit();
        }

        [Fact]
        public void BelvaTixGotAPaymentUploadsThePointsOfThePaidOrderAndKeepsTheAcceptedTransaction()
        {
            // PNMBR gives the member code that the points request must carry.
            string id = PaidOrder(128.5m, 10m, "ALIPAY", "PNMBR", "M2026");
            // The partner's client certificate in the BelvaTix folder (made here: the stand-in asks for none).
            Shell("cd /var/lib/unionmallsync && mkdir -p BelvaTix && cd BelvaTix && [ -s EAI_partner_public_pro.pfx ] || { openssl req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -subj /CN=BelvaTix -days 3650"
                + " && openssl pkcs12 -export -in c.pem -inkey k.pem -out EAI_partner_public_pro.pfx -passout pass:CERT_PASSWORD -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1; rm -f k.pem c.pem; } 2>/dev/null");
            // The answer's TransNum is the order id with "101500" appended. The job must store it
            // as the order's PNAPT property, which marks the points as uploaded.
            Answer("points-gateway.example", "/invoke/wm.tn/receive", "_", "<PropertySet><SiebelMessage><ErrorCode>00</ErrorCode><ErrorMessage>OK</ErrorMessage>"
                + "<ListOfPoints><SerrorCode>00</SerrorCode><SerrorMsg/><TransNum>" + id + "101500</TransNum></ListOfPoints></SiebelMessage></PropertySet>");

            JobRun run = Run("BelvaTix", "Order", "GotAPayment", id);

            Assert.Equal("Y", run.Status);
            string body = (string)run.Calls.Single()["body"];
            // 118.5 is the 128.5 amount less the 10 shipping seeded by PaidOrder.
            Assert.Contains("<BasePoints>118.5</BasePoints>", body);
            Assert.Contains("<MemberCode>M2026</MemberCode>", body);
            Assert.Contains("<OrderId>" + id + "</OrderId>", body);
            // TransDate is the order's pay date from PaidOrder, cut to the day.
            Assert.Contains("<TransDate>2026-12-01</TransDate>", body);
            // Storing the accepted transaction here is what makes the next test's run send
            // nothing.
            Assert.Equal(id + "101500", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'PNAPT'", "@id", id));
            Assert.Equal("已经增加合作方积分", Scalar("select olrmrk from esordl where oltxnt = @id", "@id", id));
        }

        [Fact]
        public void BelvaTixGotAPaymentSendsNothingForPointsUploadedBefore()
        {
            // PNAPT is already set to any value, so the job must treat the points as sent before.
            string id = PaidOrder(50m, 0m, "ALIPAY", "PNMBR", "M2026", "PNAPT", "X");

            JobRun run = Run("BelvaTix", "Order", "GotAPayment", id);

            Assert.Equal("Y", run.Status);
            // No call at all: the PNAPT check happens before any request is built.
            Assert.Empty(run.Calls);
            Assert.Contains(id + "合作方积分已经上传过|", run.Log);
        }

        // A 15-digit SKU of a new style (M18's sheets name it by digits).
        private static string DigitSku()
        {
            // Eight random digits and then seven give a 15-digit SKU, split into style, colour and
            // size the same way as NewSku.
            string sku = Numbers.Next(10000000, 99999999).ToString() + Numbers.Next(1000000, 9999999);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            return sku;
        }

        // M18's day sheet (an html table saved as .xls, GB2312) with one line shipped and returned: (sku, shipped, amount, returned, amount).
        private static string M18Sheet(DateTime day, string sku, int shipped, decimal shipAmount, int returned, decimal returnAmount)
        {
            // The folder is deleted and made again on every call, so each test's run sees only the
            // sheet written last.
            string folder = "/var/lib/unionmallsync/M18File";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, day.ToString("yyyyMMdd") + ".xls");
            // One row of nine cells in the header order below. The product number is "P-A01-" plus
            // the SKU's first 4 characters, so SKU "ABCDEFGHIJKLMNO" gives P-A01-ABCD.
            string cells = string.Concat(new object[] { "P-A01-" + sku.Substring(0, 4), sku, "T-shirt " + sku.Substring(0, 11), "红", "M", shipped, shipAmount, returned, returnAmount }.Select(c => "<td>" + c + "</td>"));
            // The sheet is written as GB2312 text, matching its meta charset, so that the Chinese
            // headers read back correctly.
            File.WriteAllText(file, "<meta charset=\"gb2312\">\n<html><table><tr><th>产品编号</th><th>供应商商品编号</th><th>产品名称</th><th>颜色</th><th>尺码</th><th>发货数量</th><th>发货金额</th><th>退货数量</th><th>退货金额</th></tr>"
                + "<tr>" + cells + "</tr></table></html>", Encoding.GetEncoding("GB2312"));
            return folder;
        }

        [Fact]
        public void M18DownloadSavesTheDaysSalesAndReturnsAsOrdersWithTheirSales()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            string sku = DigitSku(), folder = M18Sheet(day, sku, 2, 180m, 1, 90m);
            // The deal keys of the day's sale and return orders: the day, the code CID03, two
            // spaces, then S or R.
            string sale = day.ToString("yyyy-MM-dd") + " CID03  S", back = day.ToString("yyyy-MM-dd") + " CID03  R";

            JobRun run = Run("M18", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = OrderManager.Instance.GetGenedOrderID("M18", sale), rid = OrderManager.Instance.GetGenedOrderID("M18", back);
            // The sale line's price is the amount divided by the quantity: 180 / 2 = 90, with
            // odtype S.
            Assert.Equal(new object[] { sku, 2, 90m, "S" }, Rows("select odskun, odquty, odfpri, odtype from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // The return is a separate order of type R, priced 90 / 1 = 90.
            Assert.Equal(new object[] { sku, 1, 90m, "R" }, Rows("select odskun, odquty, odfpri, odtype from esordd where odtxnt = @id", "@id", rid).Rows[0].ItemArray);
            object invoice = Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'INVOC'", "@id", id);
            // The sale's INVOC property gives the invoice number of the sales record under shop
            // CID03 and register 999, and that record's total is the full 180.
            Assert.Equal(180m, DBClient.GetScalar("select thamnt from crctrh where thshop = 'CID03' and thcrid = '999' and thtdat = @d and thinvo = @i",
                new[] { new System.Data.SqlClient.SqlParameter("@d", day), new System.Data.SqlClient.SqlParameter("@i", int.Parse(invoice.ToString())) }, Tools.tiger0));
            // After the run the sheet is renamed with a done prefix, the date and a suffix, so it
            // is not read again.
            Assert.Single(Directory.GetFiles(folder, "(已完成)" + day.ToString("yyyyMMdd") + "_*.xls"));
        }

        [Fact]
        public void M18DownloadPricesASkuSoldAtTwoPricesAtWhatWasPaid()
        {
            DateTime day = DateTime.Today.AddDays(-4);
            string sku = DigitSku(), file = Path.Combine(M18Sheet(day, sku, 1, 80m, 0, 0m), day.ToString("yyyyMMdd") + ".xls");
            Encoding gb = Encoding.GetEncoding("GB2312");
            // Keeps the last row of a one-line sheet at 80. The kept text runs from that "<tr>" to
            // the end, including "</table></html>".
            string text = File.ReadAllText(file, gb), row = text.Substring(text.LastIndexOf("<tr>"));
            // The day's sheet: two at 90 (180), then one at 80.
            M18Sheet(day, sku, 2, 180m, 0, 0m);
            // Replacing the new sheet's closing tags with the kept row appends the 80 line after
            // the two-at-90 line and closes the table again.
            File.WriteAllText(file, File.ReadAllText(file, gb).Replace("</table></html>", row), gb);

            JobRun run = Run("M18", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = OrderManager.Instance.GetGenedOrderID("M18", day.ToString("yyyy-MM-dd") + " CID03  S");
            // The order's line: three at their average price, 260 in all.
            Assert.Equal(new object[] { 3, 86.67m }, Rows("select odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void M18DownloadMailsALineNoSkuMapsTo()
        {
            DateTime day = DateTime.Today.AddDays(-3);
            // Characters that are not digits match no style, so the line maps to no SKU.
            M18Sheet(day, "ABCDEFGHIJKLMNO", 1, 99m, 0, 0m);

            JobRun run = Run("M18", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // No sale order is made for the day. GetGenedOrderID returns "" when no ERP order is
            // linked to the deal.
            Assert.Equal("", OrderManager.Instance.GetGenedOrderID("M18", day.ToString("yyyy-MM-dd") + " CID03  S"));
            Assert.Contains(run.Mails, m => m.StartsWith("M18拉单错误信息") && m.Contains("找不到产品编号为：P-A01-ABCD 的对应款号"));
        }

        [Fact]
        public void M18DownloadBooksNoSaleOfASheetWhoseReturnsCannotBeRead()
        {
            DateTime day = DateTime.Today.AddDays(-6);
            string sku = DigitSku(), file = Path.Combine(M18Sheet(day, sku, 2, 180m, 0, 0m), day.ToString("yyyyMMdd") + ".xls");
            // The line's return cells are left blank.
            File.WriteAllText(file, File.ReadAllText(file, Encoding.GetEncoding("GB2312")).Replace("<td>0</td><td>0</td></tr>", "<td></td><td></td></tr>"), Encoding.GetEncoding("GB2312"));

            JobRun run = Run("M18", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // Nothing of the sheet is booked, not even its sales line.
            Assert.Equal(0L, Scalar("select count(*) from esordd where odskun = @k", "@k", sku));
            // The file still gets renamed, but with an extra prefix that marks it as faulty.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file), "(已完成)(日期文件名错误)" + Path.GetFileName(file))));
        }

        [Fact]
        public void M18ModifyCancelsTheDaysSavedSaleAndSavesItAgain()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            // An earlier sale of the day is saved under the same deal key that Modify will meet in
            // the sheet.
            string sku = DigitSku(), deal = day.ToString("yyyy-MM-dd") + " CID03  S", old = ErpOrder("M18", deal);
            int invoice = Numbers.Next(100000, 999999);
            OrderManager.Instance.SaveOrderPropertye(old, "INVOC", invoice.ToString());
            // The matching sales record in the tiger0 database, linked to the old order through
            // the INVOC number.
            SqlOn("insert into crctrh (thtdat, thshop, thcrid, thinvo) values (@p0, 'CID03', '999', @p1)", Tools.tiger0, day, invoice);
            M18Sheet(day, sku, 3, 270m, 0, 0m);

            JobRun run = Run("M18", "Order", "Modify");

            Assert.Equal("Y", run.Status);
            // Modify cancels the old order (status X) and voids its sales record (thvoid Y) before
            // saving the day again.
            Assert.Equal("X", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", old));
            Assert.Equal("Y", DBClient.GetScalar("select thvoid from crctrh where thshop = 'CID03' and thcrid = '999' and thinvo = @p0", new[] { new System.Data.SqlClient.SqlParameter("@p0", invoice) }, Tools.tiger0));
            // The new order is the one that now carries the same deal number under an id other
            // than the old one.
            object id = Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @d and oitxnt <> @old", "@d", deal, "@old", old);
            // The sheet's 3 items at 270 are booked at 270 / 3 = 90 each.
            Assert.Equal(new object[] { sku, 3, 90m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
        }

        [Fact]
        public void M18ModifyCancelsTheSaleOfAShopCIA02OrderUnderThatShop()
        {
            DateTime day = DateTime.Today.AddDays(-5);
            // Same steps as the test above, but with the deal and sales record under shop CIA02.
            string sku = DigitSku(), deal = day.ToString("yyyy-MM-dd") + " CIA02  S", old = ErpOrder("M18", deal);
            int invoice = Numbers.Next(100000, 999999);
            OrderManager.Instance.SaveOrderPropertye(old, "INVOC", invoice.ToString());
            SqlOn("insert into crctrh (thtdat, thshop, thcrid, thinvo) values (@p0, 'CIA02', '999', @p1)", Tools.tiger0, day, invoice);
            string file = Path.Combine(M18Sheet(day, sku, 3, 270m, 0, 0m), day.ToString("yyyyMMdd") + ".xls");
            // A product number of a GO line: shop CIA02.
            File.WriteAllText(file, File.ReadAllText(file, Encoding.GetEncoding("GB2312")).Replace("P-A01-", "P-GO1-"), Encoding.GetEncoding("GB2312"));

            JobRun run = Run("M18", "Order", "Modify");

            Assert.Equal("Y", run.Status);
            Assert.Equal("X", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", old));
            // The voided sales record is looked up under CIA02, so voiding under the wrong shop
            // would fail this check.
            Assert.Equal("Y", DBClient.GetScalar("select thvoid from crctrh where thshop = 'CIA02' and thcrid = '999' and thinvo = @p0", new[] { new System.Data.SqlClient.SqlParameter("@p0", invoice) }, Tools.tiger0));
        }

        [Fact]
        public void DordedorCheckphotoCopiesTheColoursPhotosToItsSplitStyle()
        {
            string style = NewCode("D", 10), split = NewCode("S", 10);
            // The split row maps style colour 01 (style||'01M') to colour 05 of the split style
            // (split||'05M'). Colour 02 has no mapping.
            Exec("insert into essplt (spstyl, spskun, sporig) values (@s, @s || '01M', @n || '05M')", "@s", style, "@n", split);
            // The photo share \\photohost.example\... is /photohost.example/... here (MONO_IOMAP); each file holds a mark of its own.
            string photos = Photos(@"\\photohost.example\productphoto", style);
            string sources = Photos(@"\\photohost.example\PhotoSource", style);
            // Each file holds its own letter, so the checks below can tell which source a copy
            // came from.
            File.WriteAllText(Path.Combine(photos, "01_front.jpg"), "f");
            File.WriteAllText(Path.Combine(photos, "02_front.jpg"), "o");
            File.WriteAllText(Path.Combine(sources, "phcolr01_a.jpg"), "s");
            try
            {
                // The parameter is the style with colour 01, 12 characters in all.
                JobRun run = Run("DORDEDOR", "Product", "checkphoto", style + "01");

                Assert.Equal("Y", run.Status);
                // Only colour 01's photo is copied, renamed from 01_ to 05_. The 02 photo is not
                // copied because colour 02 has no split mapping.
                Assert.Equal(new[] { "05_front.jpg" }, Directory.GetFiles("/photohost.example/productphoto/" + split).Select(Path.GetFileName));
                // The PhotoSource file moves the same way, phcolr01 becoming phcolr05, and keeps
                // its content "s".
                Assert.Equal("s", File.ReadAllText("/photohost.example/PhotoSource/" + split + "/phcolr05_a.jpg"));
                // The copied photo's name without its extension is recorded against the style and
                // colour.
                Assert.Equal("01_front", Scalar("select filename from mfstyi where stycolr = @s", "@s", style + "01"));
                Assert.Empty(run.Mails);
            }
            finally
            {
                // The cleanup runs even when an assertion fails, and it removes both styles'
                // folders under both photo roots.
                foreach (string s in new[] { style, split })
                    foreach (string root in new[] { "/photohost.example/productphoto/", "/photohost.example/PhotoSource/" })
                        if (Directory.Exists(root + s))
                            Directory.Delete(root + s, true);
            }
        }

        [Fact]
        public void DordedorCheckphotoMailsAStyleOfTheWrongLength()
        {
            // "ABC123" is shorter than a style plus colour, so the job must refuse it.
            JobRun run = Run("DORDEDOR", "Product", "checkphoto", "ABC123");

            // The run still ends "Y". The bad style only produces an "|F" log line and a mail that
            // names it.
            Assert.Equal("Y", run.Status);
            Assert.Contains("款号不正确:ABC123|F", run.Log);
            Assert.Contains(run.Mails, m => m.StartsWith("拆款自动冲图出错") && m.Contains("ABC123"));
        }

        [Fact]
        public void DordedorGenContentChatKeepsTheStylesSizeChartHtml()
        {
            string style = NewCode("D", 10);
            // The SQL '' puts a single quote into the text, so the stored description is <p>尺码
            // 'S'</p>. It is stored under lang 'SC'.
            Exec("insert into um_stylelang (style, lang, styledesc) values (@s, 'SC', '<p>尺码 ''S''</p>')", "@s", style);

            JobRun run = Run("DORDEDOR", "Product", "GenContentChat", style);

            Assert.Equal("Y", run.Status);
            // The chart is read back under lang 'CN' with its quotes intact.
            Assert.Equal("<p>尺码 'S'</p>", Scalar("select html from es_customsizechat where style = @s and lang = 'CN'", "@s", style));
        }

        // Galsatia's supplier API: its calls told apart by path and verb.
        private const string Gal = "api.galsatia.example";

        // A style on Galsatia (ZOUXIU): colour 01 in sizes M and L, colour 02 in L, stock 20, 10 and 5 (less the buffer 8), and its prices.
        private static string GalStyle()
        {
            // The seeded stock of 20, 10 and 5 less a buffer of 8 gives 12, 2 and 0 to send,
            // clamped at 0 for the last.
            string style = NewCode("Z", 10);
            Exec("insert into um_style (style, oriprice, price, titlehead) values (@s, 299, 199, '春季')", "@s", style);
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'CN', 'T恤', '<p>\"棉\"</p>')", "@s", style);
            // The barcodes are the style plus B1, B2 and B3, in SKU order. The update-product
            // check depends on that order.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, barcode, onhand) values (@s || '0102', @s, '01', '红', '02', '中码', @s || 'B1', 20),"
                + " (@s || '0103', @s, '01', '红', '03', '大码', @s || 'B2', 10), (@s || '0203', @s, '02', '蓝', '03', '大码', @s || 'B3', 5)", "@s", style);
            // The site's three price types. The prices test expects 120 as the supply price, 299
            // as the market price, and 259.5 sent as 260.
            Exec("insert into um_styleprice (site, style, pricetype, price) values ('ZOUXIU', @s, '0', 120), ('ZOUXIU', @s, '1', 259.5), ('ZOUXIU', @s, '2', 299)", "@s", style);
            return style;
        }

        private static JArray Sent(JObject call)
        {
            // The recorded request body of a Galsatia call is a JSON array. A body that is not an
            // array makes JArray.Parse throw.
            return JArray.Parse((string)call["body"]);
        }

        private static JObject GalCall(JobRun run, string verb, string path)
        {
            // Single requires exactly one call with this verb and path. None, or more than one,
            // fails the test.
            return run.Calls.Single(c => (string)c["verb"] == verb && (string)c["path"] == path);
        }

        [Fact]
        public void GalsatiaUpdatePricePutsTheThreePricesOfEachSku()
        {
            string style = GalStyle();
            Answer(Gal, "/api/supplier/item/price", "_", "{}");

            JobRun run = Run("ZouGalsatia", "Product", "UpdatePrice", style);

            Assert.Equal("Y", run.Status);
            JArray sent = Sent(GalCall(run, "PUT", "/api/supplier/item/price"));
            // One entry per SKU, in the SKU order of GalStyle.
            Assert.Equal(new[] { style + "0102", style + "0103", style + "0203" }, sent.Select(i => (string)i["itemId"]));
            Assert.Equal(new[] { "120", "299", "260" }, new[] { (string)sent[0]["supplyPrice"], (string)sent[0]["marketPrice"], (string)sent[0]["sellPrice"] });
        }

        [Fact]
        public void GalsatiaUpdatePriceOfAStyleWithNoSkusSendsNothing()
        {
            // The style has no SKU rows, so no request is made at all.
            JobRun run = Run("ZouGalsatia", "Product", "UpdatePrice", NewCode("Z", 10));

            Assert.Equal("Y", run.Status);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void GalsatiaUpdateOnhandPutsTheStylesStockAndAddsItsNewSkus()
        {
            string style = GalStyle();
            Answer(Gal, "/api/supplier/item/stock", "_", "{}");
            Answer(Gal, "/api/supplier/item", "_", "{}");

            JobRun run = Run("ZouGalsatia", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // 20, 10 and 5 each less 8 give 12, 2 and 0.
            Assert.Equal(new[] { "12", "2", "0" }, Sent(GalCall(run, "PUT", "/api/supplier/item/stock")).Select(i => (string)i["stock"]));
            // One stock log row per SKU under channel 47, each with status 'Y'.
            Assert.Equal(3L, Scalar("select count(*) from um_invylog where channel = 47 and skun like @s || '%' and status = 'Y'", "@s", style));
            // The first new SKU is posted with its colour as "id name" and size M. Its stock of 12
            // matches the PUT above.
            JToken added = Sent(GalCall(run, "POST", "/api/supplier/item"))[0];
            Assert.Equal(new[] { style + "0102", style, "01 红", "M", "12", style + "B1" }, new[] { "itemId", "productId", "itemColor", "itemSize", "stock", "barcode" }.Select(k => (string)added[k]));
            // The stock sent is also kept per site and SKU in um_iteminvy.
            Assert.Equal(12, Scalar("select qty from um_iteminvy where site = 'ZOUXIU' and skun = @s", "@s", style + "0102"));
            Assert.Equal(3, Sent(GalCall(run, "PUT", "/api/supplier/item")).Count);
        }

        [Fact]
        public void GalsatiaUploadProductPostsTheStyleWithItsSkus()
        {
            string style = GalStyle();
            Answer(Gal, "/api/supplier/product", "_", "{}");

            JobRun run = Run("ZouGalsatia", "Product", "UploadProduct", style);

            Assert.Equal("Y", run.Status);
            JToken product = Sent(GalCall(run, "POST", "/api/supplier/product")).Single();
            // The name joins the title head, the style name and the first 8 characters of the
            // style. The description's double quotes come out as single quotes inside a div.
            Assert.Equal(new[] { style, "春季T恤" + style.Substring(0, 8), "Selbevo-norverex", "120", "<div><p>'棉'</p></div>" },
                new[] { "productId", "productName", "brandNameZhs", "supplyPrice", "productDesc" }.Select(k => (string)product[k]));
            Assert.Equal(3, ((JArray)product["xopSupplierItems"]).Count);
            // The kept stock for SKU 0103 is 10 less 8, which is 2.
            Assert.Equal(2, Scalar("select qty from um_iteminvy where site = 'ZOUXIU' and skun = @s", "@s", style + "0103"));
        }

        [Fact]
        public void GalsatiaUpdateProductPutsTheStyleWithItsSkusBarcodes()
        {
            string style = GalStyle();
            Answer(Gal, "/api/supplier/product", "_", "{}");

            JobRun run = Run("ZouGalsatia", "Product", "UpdateProduct", style);

            Assert.Equal("Y", run.Status);
            JToken product = Sent(GalCall(run, "PUT", "/api/supplier/product")).Single();
            Assert.Equal(style, (string)product["productId"]);
            // The PUT carries each SKU's barcode in SKU order.
            Assert.Equal(new[] { style + "B1", style + "B2", style + "B3" }, product["itemBaseVos"].Select(i => (string)i["barcode"]));
        }

        [Fact]
        public void GalsatiaConvertProductHtmlWritesTheStylesDescriptionAndItsPicture()
        {
            string style = GalStyle(), folder = "/var/lib/unionmallsync/GalsatiaProduct";

            JobRun run = Run("ZouGalsatia", "Product", "ConvertProductHtml", style);

            Assert.Equal("Y", run.Status);
            // The description file is written at folder/style/style.html.
            Assert.Contains("<div><p>'棉'</p></div>", File.ReadAllText(Path.Combine(folder, style, style + ".html")));
            // The picture: Image.Save (libgdiplus) takes its path as written, MONO_IOMAP or not.
            Assert.Contains(Directory.GetFiles(folder), f => f.EndsWith(style + "\\" + style + ".jpg"));
            // The wildcard removes the style's folder and also the picture file whose name starts
            // with the style and contains a backslash.
            Shell("rm -rf " + folder + "/" + style + "*");
        }

        // Galsatia's picture FTP (stubs/galsatia-ftp, started with the mall stand-in; app.config GalsatiaFtpHost): its folder.
        private static string Ftp()
        {
            // Creating the SELBEVO folder makes sure it exists. The method returns its parent, the
            // files root, and the callers add "SELBEVO" themselves.
            return Directory.CreateDirectory("/var/lib/galsatia-ftp/files/SELBEVO").Parent.FullName;
        }

        // The style's photos on the share \\fileserver.example\productphoto (here /fileserver.example/productphoto, MONO_IOMAP):
        // two of colour 01 (the main one _1_2_1_), one of colour 02, each holding its name; the job runs, then the photos go.
        private static JobRun WithPhotos(string style, string method)
        {
            string photos = Photos(@"\\fileserver.example\productphoto", style);
            // Each photo holds its own file name as its content, so a copy can be traced back to
            // its source.
            foreach (string name in new[] { "01_1_2_1_1000_1000.jpg", "01_1_3_1_1000_1000.jpg", "02_1_2_1_1000_1000.jpg" })
                File.WriteAllText(Path.Combine(photos, name), name);
            try
            {
                return Run("ZouGalsatia", "Product", method, style);
            }
            finally
            {
                // The photos are removed whether or not Run throws, so a later test does not find
                // them.
                Directory.Delete(photos, true);
            }
        }

        [Fact]
        public void GalsatiaUpdateItemsAddsTheNewSkusAndPutsTheirPhotosOnTheFtpAndTheirUrls()
        {
            string style = GalStyle(), ftp = Ftp();
            Answer(Gal, "/api/supplier/item", "_", "{}");
            Answer(Gal, "/api/supplier/item/image", "_", "{}");

            JobRun run = WithPhotos(style, "UpdateItems");

            Assert.Equal("Y", run.Status);
            Assert.Equal(3, Sent(GalCall(run, "POST", "/api/supplier/item")).Count);
            // Photos are put on the FTP under SELBEVO and then the style.
            Assert.Equal("02_1_2_1_1000_1000.jpg", File.ReadAllText(Path.Combine(ftp, "SELBEVO", style, "02_1_2_1_1000_1000.jpg")));
            JArray urls = Sent(GalCall(run, "PUT", "/api/supplier/item/image"));
            // The main photo of a colour is sent as imageType 1 and the others as 0. Colour 02 has
            // only its main photo, so SKU 0203 gets only a type 1 entry.
            Assert.Equal(new[] { style + "0102|1", style + "0102|0", style + "0103|1", style + "0103|0", style + "0203|1" }, urls.Select(u => u["itemId"] + "|" + u["imageType"]));
            // The second entry is SKU 0102's photo that is not the main one (01_1_3_1), which
            // comes after the main.
            Assert.EndsWith("/" + style + "/01_1_3_1_1000_1000.jpg", (string)urls[1]["url"]);
            Assert.Equal(3, Sent(GalCall(run, "PUT", "/api/supplier/item")).Count);
        }

        [Fact]
        public void GalsatiaUpdateItemsOfAStyleWithNoSkusSendsNothing()
        {
            JobRun run = Run("ZouGalsatia", "Product", "UpdateItems", NewCode("Z", 10));

            Assert.Equal("Y", run.Status);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void GalsatiaGetStyleImgCopiesEachColoursPhotosAndWritesTheDescription()
        {
            string style = GalStyle(), folder = "/var/lib/unionmallsync/GalsatiaProduct/" + style;

            JobRun run = WithPhotos(style, "GetStyleImg");

            Assert.Equal("Y", run.Status);
            // Both of colour 01's photos land in the style-and-colour folder. The ordered contents
            // show exactly which ones were copied.
            Assert.Equal(new[] { "01_1_2_1_1000_1000.jpg", "01_1_3_1_1000_1000.jpg" }, Directory.GetFiles(folder + "/" + style + "01").Select(File.ReadAllText).OrderBy(s => s));
            // Colour 02's single photo is saved as ori1.jpg.
            Assert.Equal("02_1_2_1_1000_1000.jpg", File.ReadAllText(folder + "/" + style + "02/ori1.jpg"));
            Assert.Contains("<div><p>'棉'</p></div>", File.ReadAllText(folder + "/" + style + ".html"));
            Shell("rm -rf " + folder + "*");
        }

        [Fact]
        public void GalsatiaUpdateImageUploadsEachColoursPhotosThroughOneSkuAndLinksTheOthersToThem()
        {
            string style = GalStyle(), ftp = Ftp();
            // Where the mall keeps the pictures uploaded through the first SKU of colour 01.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(ftp, style + "0102")).FullName, "m1.jpg"), "m");
            Answer(Gal, "/api/supplier/item/image", "_", "{}");

            JobRun run = WithPhotos(style, "UpdateImage");

            Assert.Equal("Y", run.Status);
            var uploads = run.Calls.Where(c => (string)c["verb"] == "POST").Select(c => (string)c["body"]).ToList();
            // Three photos are uploaded through one SKU per colour, and the third, colour 02's
            // photo, goes through SKU 0203.
            Assert.Equal(3, uploads.Count);
            // The upload body is multipart form data. Each field's value follows its name line and
            // a blank line, separated by CRLF.
            Assert.Contains("name=\"itemId\"\r\n\r\n" + style + "0203\r\n", uploads[2]);
            Assert.Contains("filename=\"02_1_2_1_1000_1000.jpg\"", uploads[2]);
            JArray links = Sent(GalCall(run, "PUT", "/api/supplier/item/image"));
            // SKU 0103 is not uploaded to again. It gets a type 1 link to 0102's FTP picture and a
            // type 0 link instead.
            Assert.Equal(new[] { style + "0103|1|/" + style + "0102/m1.jpg", style + "0103|0" }, links.Select(u => u["itemId"] + "|" + u["imageType"] + ((string)u["imageType"] == "1" ? "|" + u["url"] : "")));
        }

        [Fact]
        public void GalsatiaUpdateImageMakesTheColoursFrontPhotoTheMainOneWhenNoneIsMarked()
        {
            string style = GalStyle();
            Answer(Gal, "/api/supplier/item/image", "_", "{}");
            // Colour 02's photos: none is the marked main one (_1_2_1_); its front one (_1_2_) is.
            string photos = Photos(@"\\fileserver.example\productphoto", style, "02_1_2_2_1000_1000.jpg", "02_1_3_1_1000_1000.jpg");
            // Declared outside the try so that the photos are removed before the assertions run.
            JobRun run;
            try
            {
                run = Run("ZouGalsatia", "Product", "UpdateImage", style);
            }
            finally
            {
                Directory.Delete(photos, true);
            }

            Assert.Equal("Y", run.Status);
            var uploads = run.Calls.Where(c => (string)c["verb"] == "POST").Select(c => (string)c["body"]).ToList();
            // Picks each photo's upload by its file name and reads the digit after the imageType
            // field. The front photo must be 1 and the other 0.
            Assert.Equal(new[] { "1", "0" }, new[] { "02_1_2_2_1000_1000.jpg", "02_1_3_1_1000_1000.jpg" }.Select(n => uploads.Single(u => u.Contains("filename=\"" + n + "\"")))
                .Select(u => System.Text.RegularExpressions.Regex.Match(u, "name=\"imageType\"\r\n\r\n(\\d)").Groups[1].Value));
        }
    }
}
