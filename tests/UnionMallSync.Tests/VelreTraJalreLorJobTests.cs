/*
 * Runs the VelreTra and JalreLor jobs end to end and checks the database rows, HTTP calls, log
 * lines and mails each run leaves. A test registers canned answers per host and path with Answer
 * (and with Api or SaleList, built on top of it) and seeds rows with unique codes from NewCode and
 * NewDate. It then calls Run, or RunAt to fix the local clock, and reads the returned JobRun. Sent
 * pulls the JSON that a run posted to one API method back out of the recorded call bodies.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of VelreTra and JalreLor (the virtual warehouse platform and the partner portal's
    /// sale pages), run from the start against the stand-ins.
    /// </summary>
    public class VelreTraJalreLorJobTests
    {
        // The platforms of VelreTraSetting.Host and JalreLorSetting.Host.
        private const string Velre = "platform.mall.example", Jalre = "platform.velretra.com";

        // The platform's answer to one api method: code 0 and the data (JSON), or its refusal.
        private static void Api(string host, string method, string data, int code = 0)
        {
            // The message is "refused" whatever the code, so a test that passes a nonzero code can
            // look for "method: refused|" in the log; data is pasted in raw, so callers pass JSON
            // text such as "null" or an array.
            Answer(host, "/api/" + method, "_", "{\"code\":" + code + ",\"message\":\"refused\",\"data\":" + data + "}");
        }

        // The JSON data that the run's call to the api method sent.
        private static JToken Sent(JobRun run, string method)
        {
            // Single throws unless the run called this method exactly once; the recorded body is a
            // form-encoded string.
            string body = (string)run.Calls.Single(c => (string)c["path"] == "/api/" + method)["body"];
            // Takes the data= field up to the next '&' and turns '+' into spaces before
            // unescaping, so an escaped %2B still comes out as '+'; the result is parsed as JSON.
            return JToken.Parse(Uri.UnescapeDataString(System.Text.RegularExpressions.Regex.Match(body, "data=([^&]*)").Groups[1].Value.Replace('+', ' ')));
        }

        // Runs the job with the machine's clock at hour:minute (a zone of that offset from UTC).
        private static JobRun RunAt(int hour, int minute, string site, string obj, string method, string para = "")
        {
            DateTime utc = DateTime.UtcNow;
            // These are the minutes from UTC that make local time read hour:minute now, folded
            // into -720..719. For 09:03 wanted at 23:00 UTC: 543-1380 = -837, and C#'s % keeps the
            // sign, so -837+1440+720 = 1323, %1440 = 1323, -720 = +603 (UTC+10:03). Seconds are
            // ignored, so the clock is right only to the minute.
            int offset = ((hour * 60 + minute - utc.Hour * 60 - utc.Minute) % 1440 + 1440 + 720) % 1440 - 720;
            // A TZif file of one type: no transitions, that offset.
            byte[] zone = new byte[54];
            System.Text.Encoding.ASCII.GetBytes("TZif").CopyTo(zone, 0);
            zone[39] = 1; zone[43] = 4;
            // The offset is written as seconds at byte 44 in big-endian order, as TZif stores
            // numbers; reversing BitConverter's bytes gives that order on a little-endian host.
            Enumerable.Reverse(BitConverter.GetBytes(offset * 60)).ToArray().CopyTo(zone, 44);
            // A fresh name in the temp folder, so runs don't share a zone file.
            string file = Path.Combine(Path.GetTempPath(), NewID("zone"));
            File.WriteAllBytes(file, zone);
            // Kept so the finally block can restore it.
            string tz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", file);
            // Clears TimeZoneInfo's cache so that Local is looked up again and picks up the new TZ
            // before the job runs.
            TimeZoneInfo.ClearCachedData();
            try
            {
                return Run(site, obj, method, para);
            }
            finally
            {
                // Puts back the old TZ (a null value removes the variable) and clears the cache
                // again, so later tests see the machine's zone; the file is deleted even if the
                // job throws.
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
                File.Delete(file);
            }
        }

        // A picking list of shop CID07 for the restock order, with one line; its id.
        private static string Picking(string order, string sku, int qty)
        {
            string id = NewCode("PK", 12);
            // The picking header ties the new id to shop CID07 and the order; the detail row below
            // carries the sku and quantity under the same id.
            Exec("insert into um_paking (kptxnt, kpshop, kpordr) values (@id, 'CID07', @o)", "@id", id, "@o", order);
            Exec("insert into um_pakingdetail (kdtxnt, kdskun, kdaqty) values (@id, @k, @q)", "@id", id, "@k", sku, "@q", qty);
            return id;
        }

        // The partner portal's sale list (one page): rows of uid, style code (13), size, quantity,
        // dealing price, price, date and status; the login and the list's first page answered too; returns that page.
        private static string SaleList(params string[] rows)
        {
            // The login page and the sale page get fixed answers; only the list at /f carries
            // rows.
            Answer("partner.velretra.com", "/welcome/login", "_", "<html>ok</html>");
            Answer("partner.velretra.com", "/supplier/main/sale", "_", "<html>sale</html>");
            // Each row is split on '|' into eight fields set into the cells in column order, with
            // filler cells ("1", "名", "x") between them; the header text 共N条记录 reports the row
            // count.
            string page = "<div>共" + rows.Length + "条记录</div>\n<table class=\"tbList\"><tr><th>序号</th></tr>"
                + string.Concat(rows.Select(r => r.Split('|')).Select(c => "\n\t<tr><td>1</td><td><a href=\"/x\">" + c[0] + "</a></td><td>" + c[1] + "</td><td>名</td><td>" + c[2] + "</td><td>" + c[3]
                + "</td><td>" + c[4] + "</td><td>x</td><td>" + c[5] + "</td><td>" + c[6] + "</td><td class=\"tdLastBorderNorm\">" + c[7] + "</td></tr>")) + "</table>";
            // The page is returned so a test can cut it up for other answers.
            Answer("partner.velretra.com", "/supplier/main/sale/f", "_", page);
            return page;
        }

        // A date and time (of the sale list) that no other test uses.
        private static string NewDate()
        {
            // Random is seeded from a fresh Guid so tests get different values, then steps back
            // 86400 to 259199999 seconds (1 to just under 3000 days) from today's midnight.
            return DateTime.Today.AddSeconds(-new Random(Guid.NewGuid().GetHashCode()).Next(86400, 86400 * 3000)).ToString("yyyy-MM-dd HH:mm:ss");
        }

        // An ERP order of VELRETRA for the deal code.
        private static string ErpOrder(string deal)
        {
            string id = NewCode("GIOCN", 9);
            // The header is marked status P and market CN; the first test expects
            // GetGenedOrderID("VELRETRA", deal) to return this id.
            Exec("insert into esordh (ohtxnt, ohstat, ohmakt, ohcdat) values (@id, 'P', 'CN', now())", "@id", id);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CFROM', 'VELRETRA'), (@id, 'CREFE', @c)", "@id", id, "@c", deal);
            return id;
        }

        // ---- VelreTraOrder ----

        [Fact]
        public void VelreTraDownloadSavesTheDaysSalesAsAnOrderAndSkipsOneSavedBefore()
        {
            string code = NewCode("V", 7), date = NewDate();
            // With this um_style row of code+"002", the order line is expected as code+"0020599",
            // not the code+"0010599" that tests without such a row expect.
            Exec("insert into um_style (style) values (@s)", "@s", code + "002");
            // An order already saved under the day's R 0 deal code; the run must leave it as that
            // code's order.
            string saved = ErpOrder("CID07 " + date + " R 0");
            // One 已售 row (U1, 2 at 50) and one 退货 row (U2, 1 at 50), both on the test's date.
            SaleList("U1|" + code + "00105|F|2|50|82|" + date + "|已售", "U2|" + code + "00105|F|1|50|82|" + date + "|退货");

            JobRun run = Run("VelreTra", "Order", "Download");

            Assert.Equal("Y", run.Status);
            Assert.Equal("act=signin&password=YOUR_PASSWORD&username=supplier_user", (string)run.Calls.Single(c => (string)c["path"] == "/welcome/login")["body"]);
            // Only row 0, U1 by deal number, is checked: 2 pieces, price 50, amount 82, status 已售.
            Assert.Equal(new object[] { "U1", code + "00105", 2, 50m, 82m, "已售" }, Rows("select dealno, skun, qty, price, amount, value2 from um_mallsale where site = 'VELRETRA' and saledate = @d::timestamp order by dealno", "@d", date).Rows[0].ItemArray);
            // The sold line goes to the day's S 0 order at price 50.
            string id = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("VELRETRA", "CID07 " + date + " S 0");
            Assert.Equal(new object[] { code + "0020599", 2, 50m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal(saved, Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("VELRETRA", "CID07 " + date + " R 0"));
            // The first POST to the list filters from yesterday; %5b and %5d are the escaped
            // brackets of filter[start].
            Assert.Contains("filter%5bstart%5d=" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), (string)run.Calls.First(c => (string)c["verb"] == "POST" && (string)c["path"] == "/supplier/main/sale/f")["body"]);
            Assert.Contains(run.Mails, m => m.StartsWith("VELRETRAOKBUY拉单完成"));
        }

        [Fact]
        public void VelreTraDownloadStartsTheDaysNextOrderAfter200Lines()
        {
            string date = NewDate();
            // i/100 sends i 0-99 to codes[0], 100-199 to codes[1] and only i = 200 to codes[2];
            // (i%100) gives the two size digits.
            string[] codes = { NewCode("V", 7), NewCode("V", 7), NewCode("V", 7) };
            // 201 sales of the day, each of its own sku; the list's other pages hold none.
            SaleList(Enumerable.Range(0, 201).Select(i => "U" + i + "|" + codes[i / 100] + "001" + (i % 100).ToString("00") + "|F|1|50|82|" + date + "|已售").ToArray());
            // Pages /f/20 to /f/200 all answer empty pages.
            for (int p = 1; p <= 10; p++)
                Answer("partner.velretra.com", "/supplier/main/sale/f/" + p * 20, "_", "<html></html>");

            JobRun run = Run("VelreTra", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string first = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("VELRETRA", "CID07 " + date + " S 0");
            // The 201st line must start the day's next order, numbered S 1.
            string next = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("VELRETRA", "CID07 " + date + " S 1");
            // The first order holds exactly 200 lines.
            Assert.Equal(200L, Scalar("select count(*) from esordd where odtxnt = @id", "@id", first));
            // Line i = 200 is codes[2]+"001"+"00"; next ?? "" keeps the query valid when no S 1
            // order exists, and then Single fails.
            Assert.Equal(new object[] { codes[2] + "0010099", 1 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", next ?? "").Rows.Cast<System.Data.DataRow>().Single().ItemArray);
        }

        [Fact]
        public void VelreTraDownloadReadsAPageAgainWithoutWhatABrokenOffReadGave()
        {
            string code = NewCode("V", 7), date = NewDate();
            string page = SaleList("U1|" + code + "00105|F|2|50|82|" + date + "|已售");
            // The list is asked for with the date filter, then as its first page: that read breaks off after the first row (a bad chunk), the next one is whole.
            string part = page.Substring(0, page.IndexOf("</tr>", page.IndexOf(">U1<")) + 5) + new string('\n', 4096);
            Answer("partner.velretra.com", "/supplier/main/sale/f", "_", page, "HTTP 200\nTransfer-Encoding: chunked\n\n" + System.Text.Encoding.UTF8.GetByteCount(part).ToString("x") + "\r\n" + part + "\r\nZZ\r\n", page);

            JobRun run = Run("VelreTra", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("VELRETRA", "CID07 " + date + " S 0");
            // Single shows that the row from the broken read was not kept as a second line: one
            // line with quantity 2.
            Assert.Equal(new object[] { code + "0010599", 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows.Cast<System.Data.DataRow>().Single().ItemArray);
        }

        [Fact]
        public void VelreTraMonthendBooksWhatTheMonthsSalesMissAgainstThePortalsList()
        {
            string code = NewCode("M", 7), real = NewCode("A", 14), gone = NewCode("A", 14);
            // The month closed: last month.
            DateTime month = DateTime.Today.AddMonths(-1);
            // The deal code runs from the 1st to the last day of last month, e.g. ending "-30 1"
            // for a 30-day month.
            string deal = "MonthEnd" + month.ToString("yyyy-MM-01") + "To" + month.ToString("yyyy-MM-") + DateTime.DaysInMonth(month.Year, month.Month) + " 1";
            // The month's order of an earlier run is not this run's.
            Exec("delete from esordi where oiprop = 'CREFE' and oivalu = @c", "@c", deal);
            // In the tiger0 database, the ERP sku real has barcode code+"0010599", the sku the
            // tests expect for the list's code+"00105".
            SqlOn("insert into um_skun (skun, barcode) values (@p0, @p1)", Tools.tiger0, real, code + "0010599");
            // The month's sales of the shop so far: 3 of the listed sku (under its own code) and 1 the list no longer has.
            int invoice = new Random(Guid.NewGuid().GetHashCode()).Next(100000, int.MaxValue);
            SqlOn("insert into crctrh (thtdat, thshop, thcrid, thinvo) values (@p0, 'CID07', '999', @p1)", Tools.tiger0, new DateTime(month.Year, month.Month, 10), invoice);
            // 3 of real for 300 and 1 of gone for 80, both sales ('S') on the 10th of last month.
            SqlOn("insert into crctrd (tdtdat, tdshop, tdcrid, tdinvo, tdsorr, tdskun, tdquty, tdsubt) values (@p0, 'CID07', '999', @p1, 'S', @p2, 3, 300), (@p0, 'CID07', '999', @p1, 'S', @p3, 1, 80)", Tools.tiger0, new DateTime(month.Year, month.Month, 10), invoice, real, gone);
            // The portal lists 3+2 = 5 of the sku in that month.
            SaleList("U1|" + code + "00105|F|3|50|82|" + month.ToString("yyyy-MM-02") + "|已售", "U2|" + code + "00105|F|2|50|82|" + month.ToString("yyyy-MM-03") + "|已售");

            JobRun run = Run("VelreTra", "Order", "monthend");

            Assert.Equal("Y", run.Status);
            // Both list rows end up flagged Y.
            Assert.Equal(2L, Scalar("select count(*) from um_mallsale where site = 'VELRETRA' and flag = 'Y' and skun = @k", "@k", code + "0010599"));
            Assert.Contains("filter%5bstart%5d=" + month.ToString("yyyy-MM-01"), (string)run.Calls.First(c => (string)c["verb"] == "POST" && (string)c["path"] == "/supplier/main/sale/f")["body"]);
            string id = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("VELRETRA", deal);
            // Listed 5 less the 3 already booked leaves 2 more sales of real at 300/3 = 100; gone,
            // which the list lacks, comes back as a 1-piece R line at its 80. Ordering by odtype
            // desc puts S first.
            Assert.Equal(new[] { real + ",2,100.00,S", gone + ",1,80.00,R" }, Rows("select odskun || ',' || odquty || ',' || odfpri || ',' || odtype from esordd where odtxnt = @id and odskun in (@a, @b) order by odtype desc", "@id", id, "@a", real, "@b", gone).Rows.Cast<System.Data.DataRow>().Select(r => r[0]).ToArray());
        }

        [Fact]
        public void VelreTraMonthendJoinsTwoSalesOfOneSkuAtTheirUnitPrice()
        {
            string code = NewCode("M", 7), other = NewCode("M", 7);
            DateTime month = DateTime.Today.AddMonths(-1);
            string deal = "MonthEnd" + month.ToString("yyyy-MM-01") + "To" + month.ToString("yyyy-MM-") + DateTime.DaysInMonth(month.Year, month.Month) + " 1";
            Exec("delete from esordi where oiprop = 'CREFE' and oivalu = @c", "@c", deal);
            // The other style's sku is the ERP's code of this style's sku too.
            SqlOn("insert into um_skun (skun, barcode) values (@p0, @p1)", Tools.tiger0, other + "0010599", code + "0010599");
            // 1 of code's sku and 2 of other's, both in last month.
            SaleList("U1|" + code + "00105|F|1|50|82|" + month.ToString("yyyy-MM-02") + "|已售", "U2|" + other + "00105|F|2|50|82|" + month.ToString("yyyy-MM-03") + "|已售");

            JobRun run = Run("VelreTra", "Order", "monthend");

            Assert.Equal("Y", run.Status);
            string id = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("VELRETRA", deal);
            // Both sales end up on other+"0010599" as one line of 1+2 = 3 at 100.
            Assert.Equal(new object[] { 3, 100m }, Rows("select odquty, odfpri from esordd where odtxnt = @id and odskun = @k", "@id", id, "@k", other + "0010599").Rows[0].ItemArray);
        }

        [Fact]
        public void VelreTraSendGoodConfirmsTheRestockOrderAndItsDelivery()
        {
            string order = NewCode("R"), sku = NewCode("A", 14);
            string id = Picking(order, sku, 3);
            Api(Velre, "confirmOrders", "null");
            // confirmDelivery answers with code 5, a refusal.
            Api(Velre, "confirmDelivery", "null", 5);

            JobRun run = Run("VelreTra", "Order", "SendGood", id);

            // The status stays Y even though the delivery was refused.
            Assert.Equal("Y", run.Status);
            Assert.Equal(order, (string)Sent(run, "confirmOrders")[0]["orderId"]);
            JToken sent = Sent(run, "confirmDelivery")[0];
            // The ship code is the picking list's id, and the one ware is the picking line's sku
            // with quantity 3.
            Assert.Equal(new object[] { order, "嘉速快递", id, sku, 3 }, new object[] { (string)sent["orderId"], (string)sent["shipCompany"], (string)sent["shipCode"], (string)sent["wares"][0]["sku"], (int)sent["wares"][0]["quantity"] });
            // The platform's refusal of the delivery is logged.
            Assert.Contains("confirmDelivery: refused|", run.Log);
        }

        [Fact]
        public void VelreTraDownloadStockOrderMakesThePickingListAndHoldsTheUnorderedStock()
        {
            string order = NewCode("R"), sku = NewCode("A", 14);
            Api(Velre, "getOrders", "[{\"orderId\":\"" + order + "\",\"wares\":[{\"sku\":\"" + sku + "\",\"quantity\":2}]}]");
            Api(Velre, "getUnorderedWares", "[{\"sku\":\"" + sku + "\",\"quantity\":4}]");

            // The job runs with the local clock at 09:03.
            JobRun run = RunAt(9, 3, "VelreTra", "Order", "DownloadStockOrder");

            Assert.Equal("Y", run.Status);
            // The order's one ware becomes a CID07 picking list for the order with quantity 2.
            Assert.Equal(new object[] { sku, 2 }, Rows("select d.kdskun, d.kdaqty from um_paking p join um_pakingdetail d on d.kdtxnt = p.kptxnt where p.kpshop = 'CID07' and p.kpordr = @o", "@o", order).Rows[0].ItemArray);
            // The unordered quantity 4 is held under site VELRETRA.
            Assert.Equal(4, Scalar("select qty from um_holdsitetime where site = 'VELRETRA' and skun = @k", "@k", sku));
        }

        // ---- VelreTraProduct, JalreLorProduct ----

        [Fact]
        public void VelreTraUpdateOnhandSendsTheStylesStockLessTheBuffer()
        {
            string style = NewCode("S", 10), sku = style + "0501";
            Exec("insert into um_style (style, brand) values (@s, 'G')", "@s", style);
            // Brand G with 6 on hand.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '05', '01', 6)", "@k", sku, "@s", style);
            Api(Velre, "updateStock", "null", 3);

            JobRun run = Run("VelreTra", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // 6 on hand goes out as 4.
            Assert.Equal(new object[] { sku, 4 }, new object[] { (string)Sent(run, "updateStock")[0]["sku"], (int)Sent(run, "updateStock")[0]["quantity"] });
            // The platform's refusal is logged.
            Assert.Contains("updateStock: refused|", run.Log);
        }

        [Fact]
        public void JalreLorUpdateOnhandSendsABLSStyleToItsOwnPlatform()
        {
            string style = NewCode("S", 10), sku = style + "0501";
            // Brand BLS with 1 on hand.
            Exec("insert into um_style (style, brand) values (@s, 'BLS')", "@s", style);
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '05', '01', 1)", "@k", sku, "@s", style);
            Api(Jalre, "updateStock", "null", 3);

            JobRun run = Run("JalreLor", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // The run's only call goes to Jalre's host.
            Assert.Equal(Jalre, (string)run.Calls.Single()["host"]);
            // 1 on hand goes out as 0.
            Assert.Equal(0, (int)Sent(run, "updateStock")[0]["quantity"]);
            Assert.Contains("updateStock: refused|", run.Log);
        }

        // The sheet of followed prices that UpdatePrice of the site's handler wrote into the folder.
        private static string PriceSheet(string site, string folder)
        {
            string style = NewCode("S", 10);
            // The row is stored under site VELRETRA for both handlers, with old and new wholesale
            // prices 80 and 70.
            Exec("insert into um_followprice (site, sku, productname, oriprice, curprice, oldwhlprice, newwhlprice) values ('VELRETRA', @s, '衬衫', 199, 99, 80, 70)", "@s", style);
            // One second back, so a file written in the same second still passes the LastWriteTime
            // check.
            DateTime start = DateTime.Now.AddSeconds(-1);

            JobRun run = Run(site, "Product", "UpdatePrice");

            Assert.Equal("Y", run.Status);
            // Single needs exactly one file written since start in the site's folder; it must name
            // the new style.
            string sheet = File.ReadAllText(new DirectoryInfo("/var/lib/unionmallsync/PriceFollow/" + folder + "/").GetFiles().Single(f => f.LastWriteTime >= start).FullName);
            Assert.Contains(style, sheet);
            return sheet;
        }

        [Fact]
        public void VelreTraUpdatePriceWritesTheFollowedPricesToASheet()
        {
            // The VelreTra sheet carries the okbuy现供价 column.
            Assert.Contains("okbuy现供价", PriceSheet("VelreTra", "VELRETRA"));
        }

        [Fact]
        public void JalreLorUpdatePriceWritesVelreTrasFollowedPricesToItsOwnSheet()
        {
            // 70, the new wholesale price, must appear in JalreLor's sheet.
            Assert.Contains("70", PriceSheet("JalreLor", "JALRELOR"));
        }

        // ---- JalreLorOrder ----

        [Fact]
        public void JalreLorSendGoodConfirmsTheRestockOrderWithoutItsPrefix()
        {
            string order = NewCode("R"), sku = NewCode("A", 14);
            // The picking list stores the order with the TELDATIX prefix.
            string id = Picking("TELDATIX" + order, sku, 1);
            Api(Jalre, "confirmOrders", "null");
            Api(Jalre, "confirmDelivery", "null");

            JobRun run = Run("JalreLor", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            JToken sent = Sent(run, "confirmDelivery")[0];
            // The order id goes out without the prefix; the ship code is the picking list id.
            Assert.Equal(new object[] { order, "佐丹奴快递", id }, new object[] { (string)sent["orderId"], (string)sent["shipCompany"], (string)sent["shipCode"] });
            Assert.Equal(order, (string)Sent(run, "confirmOrders")[0]["orderId"]);
        }

        [Fact]
        public void JalreLorDownloadMakesThePickingListOfANewRestockOrderOnly()
        {
            string order = NewCode("R"), done = NewCode("R"), sku = NewCode("A", 14);
            // This order already has its picking list before the run.
            Picking("TELDATIX" + done, sku, 1);
            Api(Jalre, "getOrders", "[{\"orderId\":\"" + order + "\",\"wares\":[{\"sku\":\"" + sku + "\",\"quantity\":2}]},{\"orderId\":\"" + done + "\",\"wares\":[{\"sku\":\"" + sku + "\",\"quantity\":5}]}]");
            Api(Jalre, "getUnorderedWares", "[{\"sku\":\"" + sku + "\",\"quantity\":4}]");

            // The job runs with the local clock at 16:30.
            JobRun run = RunAt(16, 30, "JalreLor", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The new picking list's id begins with TELDATIXPK, and its order id carries the
            // prefix.
            Assert.Equal(new object[] { sku, 2 }, Rows("select d.kdskun, d.kdaqty from um_paking p join um_pakingdetail d on d.kdtxnt = p.kptxnt where p.kpordr = @o and p.kptxnt like 'TELDATIXPK%'", "@o", "TELDATIX" + order).Rows[0].ItemArray);
            // The order that has its picking list already gets no second one.
            Assert.Equal(1L, Scalar("select count(*) from um_paking where kpordr = @o", "@o", "TELDATIX" + done));
            // The unordered quantity 4 is held under site JALRELOR.
            Assert.Equal(4, Scalar("select qty from um_holdsitetime where site = 'JALRELOR' and skun = @k", "@k", sku));
        }
    }
}
