/*
 * Runs whole VJIA and VJIASOP jobs through TestRun's Run and checks what they leave behind:
 * database rows, files renamed in the configured folders, the SOAP and HTTP calls recorded, mails,
 * and log lines. Before each run a test queues the answers the job will get, through Answer keyed
 * by host, path and operation, writes input files into the configured folders, and seeds rows
 * under fresh codes from NewCode or NewDigits so tests never see each other's data. Values
 * exchanged with the VJIA and VJIASOP services are DES-encoded under each shop's key and IV. E and
 * V encode the queued answers; D and Sent decode what the job sent. Results are read back through
 * Rows, Scalar and OrderOf.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Web;
using UnionMallSync.VJIA;
using UnionMallSync.VJIASOP;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of VJIA and VJIASOP (the mall's export files, its SOAP services and its listing
    /// pages), run from the start against the stand-ins.
    /// </summary>
    public class VjiaJobTests
    {
        // The folders of the program's settings (app.config).
        private const string Files = "/var/lib/unionmallsync/";

        // The answers of a Vjia SOAP service (a service reference at the stand-in), one a call in turn.
        private static void Svc(string service, string op, params string[] results)
        {
            // Each result is itself XML carried as the text of the Result element. Escaping it
            // makes the client read one string, not child elements, and the handler then parses
            // that string.
            Answer("127.0.0.1", "/UnionMallSync/" + service, op, results.Select(r => Soap("<" + op + "Response xmlns=\"http://tempuri.org/\"><" + op + "Result>"
                + SecurityElement.Escape(r) + "</" + op + "Result></" + op + "Response>")).ToArray());
        }

        // The stock service's answer (its own namespace and result element).
        private static void Storage(string result)
        {
            // The result is escaped for the same reason as in Svc, but it sits inside the stock
            // service's own response element and namespace.
            Answer("127.0.0.1", "/UnionMallSync/VjiaUploadInvy3/StorageSyncService", "_", Soap("<StorageSyncResponse xmlns=\"http://mock.interface.optimus.insyn.acsi.synacorp.com/\"><StorageSyncResure>"
                + SecurityElement.Escape(result) + "</StorageSyncResure></StorageSyncResponse>"));
        }

        // A value as VJIASOP's services give and take it (DES under the shop's key); V: VJIA's.
        private static string E(string s) { return Tools.Instance.Encode(s, VJIASOPSetting.Key, VJIASOPSetting.IV); }
        private static string V(string s) { return Tools.Instance.Encode(s, VJIASetting.Key, VJIASetting.IV); }
        /// <summary>
        /// D reverses E with the same VJIASOP key and IV.
        /// </summary>
        private static string D(string s) { return Tools.Instance.DesDecode(s, VJIASOPSetting.Key, VJIASOPSetting.IV); }

        // <tag>value</tag> for each pair.
        private static string X(params string[] pairs)
        {
            StringBuilder sb = new StringBuilder();
            // Pairs are read two at a time, tag then value; an odd count makes pairs[i + 1] run
            // past the end. Values are not escaped, so encoded text or nested XML can be passed as
            // is.
            for (int i = 0; i < pairs.Length; i += 2)
                sb.Append("<" + pairs[i] + ">" + pairs[i + 1] + "</" + pairs[i] + ">");
            return sb.ToString();
        }

        // A service's answer: its result code and detail.
        private static string Result(string code, string detail)
        {
            // Code "0" gets the all-success message and any other code the partial-failure one.
            // The detail goes in unescaped, as inner XML.
            return "<result>" + X("resultcode", code, "resultmsg", code == "0" ? "全部成功" : "部分失败") + "<resultdetail>" + detail + "</resultdetail></result>";
        }

        // A new folder of the program's settings with one file of GB2312 lines (none when file is null).
        private static string Folder(string name, string file, params string[] lines)
        {
            string dir = Files + name + "/";
            // Deleting and recreating the folder means the job sees only the file written here.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            if (file != null)
                File.WriteAllLines(dir + file, lines, Encoding.GetEncoding(936));
            // The path ends in '/', so callers append file names to it directly, as the
            // renamed-file checks do.
            return dir;
        }

        // A line of VJIA's sale export (24 fields): time, invoice, ..., SKU, ..., quantity, amount, ..., commission.
        private static string SaleLine(string inv, string sku, int qty, decimal amount)
        {
            // It has 24 comma-separated fields. The invoice is written as ="..." and the SKU is
            // field 5, the quantity field 13 and the amount field 14; SaleLine("V1", "A1", 2,
            // 198m) gives "...,A1,名,销售,199,99,0.5,,0,2,198,0,0,...". The current time keeps the
            // sale on today, which the order code the tests look up depends on.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ",=\"" + inv + "\",x,0123456789,名," + sku + ",名,销售,199,99,0.5,,0," + qty + "," + amount + ",0,0,x,72%,a,b,c,d,e";
        }

        // length (up to 16) digits no other test uses.
        private static string NewDigits(int length)
        {
            // A Guid has 16 bytes and each byte mod 10 gives one digit, so a length above 16 makes
            // Substring throw.
            return string.Concat(Guid.NewGuid().ToByteArray().Select(b => b % 10)).Substring(0, length);
        }

        // The stock that the run's one stock sync sent (its xmldata, decoded; VJIASOP's key unless VJIA's is given).
        private static string Sent(JobRun run, bool vjia = false)
        {
            // Single throws unless exactly one call was recorded, so this also asserts that the
            // run made one stock call; the lazy match takes the first xmldata element's text.
            string data = System.Text.RegularExpressions.Regex.Match((string)run.Calls.Single()["body"], "<xmldata>(.*?)</xmldata>").Groups[1].Value;
            return vjia ? Tools.Instance.DesDecode(data, VJIASetting.Key, VJIASetting.IV) : D(data);
        }

        // An ERP order of the mall (CFROM) for its mall code (CREFE), with a shipper (SLEND) and an express number.
        private static string ErpOrder(string mall, string code, string shipper, string expressNo)
        {
            // The header has status Y and keeps the express number in ohtinv.
            string id = NewCode("GIOCN", 9);
            Exec("insert into esordh (ohtxnt, ohstat, ohmakt, ohtinv, ohcdat) values (@id, 'Y', 'CN', @no, now())", "@id", id, "@no", expressNo);
            // The mall and its order code are the CFROM and CREFE properties of the order, which
            // is how the jobs find the ERP order of a mall order.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CFROM', @m), (@id, 'CREFE', @c)", "@id", id, "@m", mall, "@c", code);
            if (shipper != null)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'SLEND', @s)", "@id", id, "@s", shipper);
            return id;
        }

        // The ERP order made for the mall's order (not a cancelled one while another is there).
        private static string OrderOf(string mall, string code)
        {
            return Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(mall, code);
        }

        // ---- VJIAOrder ----

        [Fact]
        public void VJIADownloadSavesTheSaleFileAsOrdersAndMailsABadLine()
        {
            string inv = NewCode("V", 8), sku = NewCode("A", 14);
            // A header, one good sale line, and an 8-field line too short to be a sale. The bad
            // line's fields come back in the mail joined by spaces.
            string dir = Folder("VJIAFile", "sale.csv", "head", SaleLine(inv, sku, 2, 198m), "a,b,c,d,e,f,g,h");
            Folder("VJIASale", null);

            JobRun run = Run("VJIA", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // A VJIA mall order code is today's date, a space and the invoice.
            string id = OrderOf("VJIA", DateTime.Now.ToString("yyyy-MM-dd") + " " + inv);
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal(198m, Scalar("select amount from vjiasaledata where invoice = @i", "@i", inv));
            Assert.Contains(run.Mails, m => m.StartsWith("VJIA拉单出错") && m.Contains("a b c d e f g h"));
            // A file that held a bad line gets both the done marker and the bad-format marker put
            // in front of its name, and it stays in the folder.
            Assert.True(File.Exists(dir + "(已完成)(数据格式不对)sale.csv"));
        }

        [Fact]
        public void VJIAModifyCancelsAnOrderWhoseAmountChangedAndSavesItAgain()
        {
            string inv = NewCode("V", 8), sku = NewCode("A", 14);
            Folder("VJIAFile", "sale.csv", "head", SaleLine(inv, sku, 2, 198m));
            Folder("VJIASale", null);
            // A first download makes the order at 198 from the same invoice and SKU.
            Run("VJIA", "Order", "Download");
            string code = DateTime.Now.ToString("yyyy-MM-dd") + " " + inv, first = OrderOf("VJIA", code);
            // The file now gives the same invoice an amount of 298.
            Folder("VJIAFile", "sale.csv", "head", SaleLine(inv, sku, 2, 298m));

            JobRun run = Run("VJIA", "Order", "Modify");

            Assert.Equal("Y", run.Status);
            // The first order gets status X.
            Assert.Equal("X", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", first));
            // OrderOf now gives the new order, because it skips the cancelled one while another
            // order of the same code exists.
            string second = OrderOf("VJIA", code);
            Assert.NotEqual(first, second);
            Assert.Equal(298m, Scalar("select ohtamt from esordh where ohtxnt = @id", "@id", second));
        }

        [Fact]
        public void VJIASaveSalesSavesTheDaysSalesOfTheFile()
        {
            string sku = NewCode("A", 14);
            // The line holds the SKU, two fields that are not checked, then a quantity and amount
            // (3, 297.00) and a second quantity and amount (1, 99.00). The line carries no date,
            // so the sale date can only come from the file's name.
            string dir = Folder("VJIASale", "20261201.csv", "head", sku + ",x,名,3,297.00,1,99.00");

            // The folder is passed as the job's argument.
            JobRun run = Run("VJIA", "Order", "SaveSales", dir);

            Assert.Equal("Y", run.Status);
            Assert.Equal(new object[] { new DateTime(2026, 12, 1), 3, 297m, 1, 99m },
                Rows("select saledate, qty, amount, qty2, amount2 from um_mallsale where site = 'VJIA' and skun = @s", "@s", sku).Rows[0].ItemArray);
            // The processed file is renamed with the done marker in front and left in the folder.
            Assert.True(File.Exists(dir + "(已完成)20261201.csv"));
        }

        [Fact]
        public void VJIASaveInvyReplacesTheMallsStockWithTheFile()
        {
            string sku = NewCode("A", 14);
            // A row of another SKU is put in first, so a count of 1 afterward shows the site's
            // stock is replaced, not added to.
            Exec("insert into um_mallinvy (site, skun, qty) values ('VJIA', 'OLD', 1)");
            // A CSV line of 23 fields: barcode B1 is field 1, the quantities 2, 3 and 4 are fields
            // 6, 8 and 10, and the last field 是 becomes flag Y.
            string dir = Folder("VjiaInvy", "invy.csv", "head", sku + ",B1,c,d,e,名,2,x,3,x,4,x,x,x,x,x,x,x,x,x,x,x,是");

            JobRun run = Run("VJIA", "Order", "SaveInvy", dir);

            Assert.Equal("Y", run.Status);
            // qty is the sum of the three quantities: 2 + 3 + 4 = 9.
            Assert.Equal(new object[] { sku, 9, 2, 3, 4, "B1", "Y" }, Rows("select skun, qty, qty2, qty4, qty6, barcode, flag from um_mallinvy where site = 'VJIA'").Rows[0].ItemArray);
            Assert.Equal(1L, Scalar("select count(*) from um_mallinvy where site = 'VJIA'"));
        }

        [Fact]
        public void VJIASaveInvyReadsAStockSheetOfEighteenCells()
        {
            string sku = NewCode("A", 14);
            // The .xls is an HTML table of eighteen cells: quantities 2 and 3 in cells 6 and 7, 4
            // and 5 in 9 and 10, 6 and 7 in 12 and 13, and 是 in the last cell.
            string[] cells = { sku, "B1", "c", "d", "e", "名", "2", "3", "x", "4", "5", "x", "6", "7", "x", "x", "x", "是" };
            string dir = Folder("VjiaInvy", "invy.xls", "<table><tr>" + string.Concat(cells.Select(c => "<td>" + c + "</td>")) + "</tr></table>");

            JobRun run = Run("VJIA", "Order", "SaveInvy", dir);

            Assert.Equal("Y", run.Status);
            // The total is 2 + 3 + 4 + 5 + 6 + 7 = 27, and each quantity also goes into its own
            // column.
            Assert.Equal(new object[] { sku, 27, 2, 3, 4, 5, 6, 7, "Y" }, Rows("select skun, qty, qty2, qty3, qty4, qty5, qty6, qty7, flag from um_mallinvy where site = 'VJIA'").Rows[0].ItemArray);
        }

        [Fact]
        public void VJIAGetInvyKeepsTheStockOnSaleThatTheMallGives()
        {
            string barcode = NewDigits(12);
            // Every field of the product is V-encoded, as the VJIA service gives it; fororder 7 is
            // the quantity kept and onsale true gives status Y.
            Svc("VjiaGetProductInfo/GetProductInfoService", "GetProductInfo", Result("0", X("allpagenum", "1") + "<productlist><product>"
                + X("barcode", V(barcode), "sku", V("VS1"), "onsale", V("true"), "fororder", V("7")) + "</product></productlist>"));
            // The stock folder is emptied before the run.
            Folder("VjiaInvy", null);

            JobRun run = Run("VJIA", "Order", "GetInvy");

            Assert.Equal("Y", run.Status);
            // The stored SKU is the barcode with 001 after its eighth digit: 123456789012 becomes
            // 123456780019012.
            Assert.Equal(new object[] { 7, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '6' and skuid = @s",
                "@s", barcode.Substring(0, 8) + "001" + barcode.Substring(8)).Rows[0].ItemArray);
        }

        [Fact]
        public void VJIADownStockOrderMakesThePickingListOfARestockOrder()
        {
            string code = NewCode("P"), sku = NewCode("A", 14);
            // PurchaseTime holds two times joined by ';'.
            Svc("VjiaStockOrder/Service", "GetStockUpAmount", "<forms><PurchaseForm>" + X("PurchaseCode", code, "SkuQuality", "3", "PurchaseTime", "2026-12-01 10:00:00;2026-12-02 10:00:00")
                + "<PurchaseDetail>" + X("BarCode", sku, "Amount", "3") + "</PurchaseDetail></PurchaseForm></forms>");
            // The minute is read before the run and again in each branch; if the run crosses into
            // another minute neither branch asserts, since the job's time window could have
            // changed.
            int minute = DateTime.Now.Minute;

            JobRun run = Run("VJIA", "Order", "DownStockOrder");

            Assert.Equal("Y", run.Status);
            // No call in minutes 0-5 and 30-35 of the hour.
            if (minute % 30 <= 5 && DateTime.Now.Minute == minute)
                Assert.Empty(run.Calls);
            else if (minute % 30 > 5 && DateTime.Now.Minute == minute)
                Assert.Equal(new object[] { sku.Substring(0, 8) + "001" + sku.Substring(11), 3 },
                    Rows("select d.kdskun, d.kdaqty from um_paking p join um_pakingdetail d on d.kdtxnt = p.kptxnt where p.kpshop = 'CID01' and p.kpordr = @c", "@c", code).Rows[0].ItemArray);
        }

        // ---- VJIAProduct ----

        [Fact]
        public void VJIADownloadSkuKeepsTheMallsSkuIds()
        {
            string barcode = NewDigits(12);
            // The SKU is kept even with onsale false.
            Svc("VjiaGetProductInfo/GetProductInfoService", "GetProductInfo", Result("0", X("allpagenum", "1") + "<productlist><product>"
                + X("barcode", V(barcode), "sku", V("VS2"), "onsale", V("false"), "fororder", V("7")) + "</product></productlist>"));

            JobRun run = Run("VJIA", "Product", "DownloadSku");

            Assert.Equal("Y", run.Status);
            // The barcode is converted as in the stock download, with 001 after its eighth digit.
            Assert.Equal(new object[] { "VS2", "1" }, Rows("select ukusku, ukunum from unskun where uksite = 'VJIA' and ukgsku = @s",
                "@s", barcode.Substring(0, 8) + "001" + barcode.Substring(8)).Rows[0].ItemArray);
        }

        [Fact]
        public void VJIAUpdateOnhandSendsTheStylesStockAndLogsAPartialFailure()
        {
            string style = NewCode("S", 10), sku = style + "0501";
            // SKU = style + colour 05 + size 01, onhand 6, linked to the mall SKU VS3 through
            // unskun.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '05', '01', 6)", "@k", sku, "@s", style);
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku) values ('VJIA', @k, @s, 'VS3')", "@k", sku, "@s", style);
            // Code 1 with the partial-failure message.
            Storage("<result><resultcode>1</resultcode><resultmsg>部分失败</resultmsg></result>");

            JobRun run = Run("VJIA", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // VJIA sends the whole onhand, 6, as "sku,qty", decoded with VJIA's key.
            Assert.Equal(sku + ",6", Sent(run, true));
            // A partial failure is logged as F for the SKU, yet the run ends Y and no mail is
            // sent.
            Assert.Equal(new object[] { 6, "F" }, Rows("select qty, status from um_invylog where channel = 6 and skun = @k", "@k", sku).Rows[0].ItemArray);
            Assert.Empty(run.Mails);
        }

        [Fact]
        public void VJIAUpdatePriceWritesTheFollowedPricesToASheet()
        {
            string style = NewCode("S", 10);
            Exec("insert into um_followprice (site, sku, mallid, productname, styleid, colorid, colorname, brand, brandname, oriprice, curprice, orimarketprice, reson)"
                + " values ('VJIA', @s, 'M1', '衬衫', @s, '05', '红', 'G', 'norverex', 199, 99, 299, '清仓')", "@s", style);
            // The price folder is not cleared, so the new sheet is told apart by its write time.
            string dir = Files + "PriceFollow/VJIA/";
            DateTime start = DateTime.Now.AddSeconds(-1);

            JobRun run = Run("VJIA", "Product", "UpdatePrice");

            Assert.Equal("Y", run.Status);
            // Single fails if the run wrote no file since a second before it started, or more than
            // one.
            string sheet = File.ReadAllText(new DirectoryInfo(dir).GetFiles().Where(f => f.LastWriteTime >= start).Single().FullName);
            Assert.Contains(style, sheet);
            Assert.Contains("清仓", sheet);
        }

        // ---- VJIAOnSale, VJIASOPOnSale ----

        [Fact]
        public void VJIADownAllKeepsTheListedPricesSizesAndRanksAndMailsAStyleMismatch()
        {
            string style = NewDigits(11);
            // Three pages are queued by host and path: a list page with the total count and the
            // style's link, a search page with name, colour 05 and price, and the item page with
            // one size S and a hidden 11-digit code that differs from the style.
            Answer("list.vjia.com", "/1750----0-0-6-1--0-0-0---.html", "_", "<div class=\"total\">共<strong>1</strong>件商品</div><li><div class=\"cInfoBox styleItemBox\" x>"
                + "<div class=\"cInfoImg relative\"><a href=\"#\">Selbevo " + style + "</a></div></div></li>");
            Answer("s.vjia.com", "/-75---1-0-6-1--0-0-0---.html", "_", "pagecount=1<div id=\"StyleListProduct\" class=\"refextend\"><ul><li><div class=\"pic\"><a href=\"http://item.vjia.com/"
                + style + ".html\"><img/></a></div><span class=\"ProductName\">Selbevo " + style + " 05 T恤</span><spanclass=\"sprice\">99.00</span></li></ul></div>");
            Answer("item.vjia.com", "/" + style + ".html", "_", "<li class=\"selSize\"><span class=\"has\">S<em></em></span></li><div style=\"display:none;\">12345678901</div>");

            JobRun run = Run("VJIA", "OnSale", "downAll");

            Assert.Equal("Y", run.Status);
            // The price is keyed by the style plus the colour from the product name.
            Assert.Equal("99.00", Scalar("select price from um_onsaleprice where site = 'VJIA' and styleid = @s", "@s", style + "05").ToString());
            // The one size shown, S, gives a single SKU ending in 0501.
            Assert.Equal(1L, Scalar("select count(*) from um_tagsale where channel = '6' and skuid = @s and tag = 'SLTAG'", "@s", style + "0501"));
            // The style is the first item of the first page of the category named in this query.
            Assert.Equal(new object[] { 1, 1 }, Rows("select page, rank from um_catetagsale where styleid = @s and categoryid = '男装长袖T恤'", "@s", style).Rows[0].ItemArray);
            // The hidden code on the item page does not equal the style, and that pair is what the
            // mail reports.
            Assert.Contains(run.Mails, m => m.StartsWith("VJIA内页错误") && m.Contains("款号为" + style + ",内页为12345678901"));
        }

        [Fact]
        public void VJIASOPDownLoadKeepsTheListedPricesAndSizesAndRemovesNoneWhenAPageFails()
        {
            string style = NewDigits(11), gone = NewDigits(11);
            // A listed price of a style the pages never show.
            Exec("insert into um_onsaleprice (site, styleid, pricetype, price, status) values ('VJIASOP', @s, '', 1, 'Y')", "@s", gone);
            // The price comes from the hidden input and the colour 07 from the title; the only
            // size shown, M, gives the SKU ending 0702.
            Answer("s.vjia.com", "/-84---1-0-6-1--0-0-0---.html", "_", "pagecount=1<div class=\"list-w productBox\"><ul class=\"clearfix\"><li><div class=\"pro-w proInfoImg\"><a title=\"norverex "
                + style + " 07 衬衫\"href=\"http://item.vjia.com/" + style + ".html\"></a></div><div class=\"pro-w clearfix proPrice\"><input type=\"hidden\" value=\"129.00\" class=\"sp\" /></div></li></ul></div>");
            Answer("item.vjia.com", "/" + style + ".html", "_", "<li class=\"selSize\"><span class=\"has\">M<em></em></span></li>");

            JobRun run = Run("VJIASOP", "OnSale", "DownLoad");

            Assert.Equal("Y", run.Status);
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'VJIASOP' and styleid = @s", "@s", style + "07").ToString());
            Assert.Equal(1L, Scalar("select count(*) from um_tagsale where channel = '6' and skuid = @s and tag = 'SLTAG'", "@s", style + "0702"));
            // The other listings are not there: nothing is taken off sale.
            Assert.Equal("Y", Scalar("select status from um_onsaleprice where site = 'VJIASOP' and styleid = @s", "@s", gone));
            // The list's first page fails to load, logged with |F.
            Assert.Contains("V+在售商品列表首页获取失败|F", run.Log);
        }

        // ---- VJIASOPProduct ----

        [Fact]
        public void VJIASOPDownloadSkuKeepsTheMallsSkuAndItemIds()
        {
            string barcode = NewDigits(12);
            Svc("VjiaGetProductInfo/GetProductInfoService", "GetProductInfo", Result("0", X("allpagenum", "1") + "<productlist><product>"
                + X("barcode", E(barcode), "sku", E("SS1"), "onsale", E("true"), "fororder", E("4"), "productcode", E("PC1")) + "</product></productlist>"));

            JobRun run = Run("VJIASOP", "Product", "DownloadSku", "ALL");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new object[] { "SS1", "PC1", "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = 'VJIASOP' and ukgsku = @s",
                "@s", barcode.Substring(0, 8) + "001" + barcode.Substring(8)).Rows[0].ItemArray);
        }

        [Fact]
        public void VJIASOPDownloadSkuStopsAtAPageThatFails()
        {
            string page = Result("0", X("allpagenum", "1") + "<productlist></productlist>");
            // Three answers are queued in turn: a page, a failing one, and another page.
            Svc("VjiaGetProductInfo/GetProductInfoService", "GetProductInfo", page, Result("1", ""), page);

            JobRun run = Run("VJIASOP", "Product", "DownloadSku", "ALL");

            Assert.Equal("Y", run.Status);
            // The failed page is logged and not asked for again.
            Assert.Equal(2, run.CallsTo("GetProductInfo").Count);
            Assert.Contains(run.Log, l => l.StartsWith("下载商品编码第1页获取失败:") && l.EndsWith("|F"));
        }

        [Fact]
        public void VJIASOPUpdateOnhandSendsTheStylesStockLessTheBuffer()
        {
            string style = NewCode("S", 10);
            // Two SKUs of one style with onhand 6 and 1.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@s || '0501', @s, '05', '01', 6), (@s || '0502', @s, '05', '02', 1)", "@s", style);
            Storage("<result><resultcode>0</resultcode></result>");

            JobRun run = Run("VJIASOP", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // Two is taken off each onhand and the result stops at zero: 6 gives 4, and 1 gives 0
            // rather than -1. The sent SKU uses only the first 8 characters of the style, then
            // colour and size.
            Assert.Equal(style.Substring(0, 8) + "0501,4|" + style.Substring(0, 8) + "0502,0", Sent(run));
            // Both SKUs are logged Y on channel 30.
            Assert.Equal(2L, Scalar("select count(*) from um_invylog where channel = 30 and skun like @s || '%' and status = 'Y'", "@s", style));
        }

        [Fact]
        public void VJIASOPUpdateSkuInvySendsOneSkusStockAndLogsAFailure()
        {
            string style = NewCode("S", 10), sku = style + "0501";
            // Two SKUs of one style; only the first is named in the run.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '05', '01', 9), (@s || '0502', @s, '05', '02', 1)", "@k", sku, "@s", style);
            Storage("<result><resultcode>2</resultcode><resultmsg>部分失败</resultmsg></result>");

            JobRun run = Run("VJIASOP", "Product", "UpdateSkuInvy", sku);

            Assert.Equal("Y", run.Status);
            // Only that SKU is sent, with 9 less 2 = 7.
            Assert.Equal(style.Substring(0, 8) + "0501,7", Sent(run));
            // Result code 2 logs the SKU as failed.
            Assert.Equal("F", Scalar("select status from um_invylog where channel = 30 and skun = @k", "@k", sku));
        }

        [Fact]
        public void VJIASOPUpdateStyleInvySendsTheStockOfTwentySkusInCallsOfNineteen()
        {
            string style = NewCode("S", 10);
            // Twenty sizes 01 to 20 with onhand n + 2, so after the buffer of 2 each SKU sends n.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) select @s || '05' || lpad(n::text, 2, '0'), @s, '05', lpad(n::text, 2, '0'), n + 2 from generate_series(1, 20) n", "@s", style);
            Storage("<result><resultcode>0</resultcode></result>");

            JobRun run = Run("VJIASOP", "Product", "UpdateStyleInvy", style);

            Assert.Equal("Y", run.Status);
            string[] sent = run.Calls.Select(c => D(System.Text.RegularExpressions.Regex.Match((string)c["body"], "<xmldata>(.*?)</xmldata>").Groups[1].Value)).ToArray();
            // The calls keep their order: the first carries sizes 01 to 19 joined by '|', the
            // second size 20 alone.
            Assert.Equal(new[] { string.Join("|", Enumerable.Range(1, 19).Select(n => style.Substring(0, 8) + "05" + n.ToString("00") + "," + n)), style.Substring(0, 8) + "0520,20" }, sent);
        }

        // ---- VJIASOPOrder ----

        // The detail of a mall order (GetFormCodeInfo): one line of the SKU.
        private static string Detail(string code, string sku, string unpaid, string status = "待发货")
        {
            // Every field is E-encoded. One line of quantity 2 at 89 makes the total of 178;
            // unpaid is the cash still to collect on delivery.
            return Result("0", "<order>" + X("username", E("张三"), "transferprice", E("10"), "totalprice", E("178"), "unpaidprice", E(unpaid), "orderdistributetime", E(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                "comment", E(""), "paymenttype", E("在线支付"), "userphone", E("13800000000"), "usertel", E(""), "postalcode", E("200000"), "address", E("上海（1）上海市（2）黄浦区（3）某路1号"),
                "areaid", E("0"), "needinvoice", E("false"), "orderstatusname", E(status)) + "<orderdetail>"
                + X("sku", E("SK"), "barcode", E(sku), "qty", E("2"), "price", E("89"), "productname", E("T恤")) + "</orderdetail></order>");
        }

        [Fact]
        public void VJIASOPDownloadSavesTheNewOrders()
        {
            string code = NewCode("VS"), sku = NewCode("A", 14);
            // GetOrderByTime answers one page with the order, then code 1, which ends the paging.
            Svc("VjiaGetOrder/GetOrderService", "GetOrderByTime", Result("0", "<orderlist><order>" + X("orderid", E(code)) + "</order></orderlist>"), Result("1", ""));
            Svc("VjiaGetOrder/GetOrderService", "GetFormCodeInfo", Detail(code, sku, "0"));
            // The returns call answers code 1 and so brings no returns.
            Svc("VjiaReturnOrder/GetReTurnFormInfoService", "GetReturnFormInfoBysupplierID", Result("1", ""));

            JobRun run = Run("VJIASOP", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = OrderOf("VJIASOP", code);
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // The customer is made from the buyer's phone and a fixed mail domain.
            Assert.Equal("13800000000@buyer.example", Scalar("select ohcust from esordh where ohtxnt = @id", "@id", id));
        }

        [Fact]
        public void VJIASOPDownloadAsksForNoPageAfterAnEmptyOne()
        {
            string code = NewCode("VS");
            Svc("VjiaGetOrder/GetOrderService", "GetOrderByTime", Result("0", "<orderlist><order>" + X("orderid", E(code)) + "</order></orderlist>"), Result("0", "<orderlist></orderlist>"), Result("1", ""));
            Svc("VjiaGetOrder/GetOrderService", "GetFormCodeInfo", Detail(code, NewCode("A", 14), "0"));
            Svc("VjiaReturnOrder/GetReTurnFormInfoService", "GetReturnFormInfoBysupplierID", Result("1", ""));

            JobRun run = Run("VJIASOP", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // Pages 1 and 2 of the new orders, then page 1 of the cancelled ones.
            Assert.Equal(3, run.CallsTo("GetOrderByTime").Count);
        }

        [Fact]
        public void VJIASOPDownLoadTradeDetailWaivesASmallCashOnDelivery()
        {
            string code = NewCode("VS"), sku = NewCode("A", 14);
            // 8 is still unpaid on the order.
            Svc("VjiaGetOrder/GetOrderService", "GetFormCodeInfo", Detail(code, sku, "8"));

            // The mall order code is the job's argument.
            JobRun run = Run("VJIASOP", "Order", "DownLoadTradeDetail", code);

            Assert.Equal("Y", run.Status);
            // The unpaid 8 is kept as the DISNT property of the ERP order.
            Assert.Equal("8", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'DISNT'", "@id", OrderOf("VJIASOP", code)));
        }

        [Fact]
        public void VJIASOPCompletedConfirmsTheShipmentToTheMall()
        {
            // ErpOrder links the ERP order to the mall code and gives it shipper SFE and express
            // number SF100.
            string code = NewCode("VS"), id = ErpOrder("VJIASOP", code, "SFE", "SF100");
            Svc("VjiaSendGoods/SupplierSendGoodsConfirm", "SendGoodsConfirm", Result("0", ""));

            JobRun run = Run("VJIASOP", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            string body = (string)run.CallsTo("SendGoodsConfirm").Single()["body"];
            // The order code goes out E-encoded and XML-escaped inside the SOAP body, so the check
            // escapes it the same way.
            Assert.Contains(SecurityElement.Escape(E(code)), body);
            // The shipper code SFE is sent as the courier's name.
            Assert.Contains("顺丰速运", body);
            Assert.Contains("SF100", body);
            Assert.Contains("标记发货成功!|", run.Log);
        }

        [Fact]
        public void VJIASOPCompletedOfAnOrderWithNoShipperSendsNothing()
        {
            // No SLEND property is written.
            string id = ErpOrder("VJIASOP", NewCode("VS"), null, "SF101");

            JobRun run = Run("VJIASOP", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            // The run still ends Y, but no call is made.
            Assert.Empty(run.Calls);
            Assert.Contains("没有快递公司信息|F", run.Log);
        }

        [Fact]
        public void VJIASOPCanclRejectClosesARefusalBackInStock()
        {
            string code = NewCode("VS");
            // A refusal row of rtype J for the mall code, not yet closed.
            Exec("insert into vjexchange (site, oldcode, acceptid, rtype) values ('VJIASOP', @c, 'A1', 'J')", "@c", code);
            // The mall reports the order as 拒收已入库.
            Svc("VjiaGetOrder/GetOrderService", "GetFormCodeInfo", Detail(code, "A", "0", "拒收已入库"));

            JobRun run = Run("VJIASOP", "Order", "CanclReject");

            Assert.Equal("Y", run.Status);
            // The refusal row gets stat Y.
            Assert.Equal("Y", Scalar("select stat from vjexchange where site = 'VJIASOP' and oldcode = @c", "@c", code));
        }

        // The mall's returns (GetReturnFormInfoBysupplierID): one return of one SKU of the order.
        private static string Returns(string code, string accept, string sku)
        {
            // allordernum is 1, with one accept whose single detail returns one unit of the SKU;
            // every value is E-encoded.
            return Result("0", X("allordernum", "1") + "<order>" + X("orderid", E(code)) + "<accept>" + X("acceptid", E(accept)) + "<acceptdetail>"
                + X("direction", E("退回商品"), "reason", E("尺码不合"), "productcode", E("PC"), "barcode", E(sku), "amount", E("1")) + "</acceptdetail></accept></order>");
        }

        [Fact]
        public void VJIASOPGetReturnOrderSavesTheMallsReturns()
        {
            string code = NewCode("VS"), sku = NewCode("A", 14);
            Svc("VjiaReturnOrder/GetReTurnFormInfoService", "GetReturnFormInfoBysupplierID", Returns(code, "AC1", sku));

            JobRun run = Run("VJIASOP", "Order", "GetReturnOrder");

            Assert.Equal("Y", run.Status);
            // The return is kept with rtype R under the mall code and accept id.
            Assert.Equal("R", Scalar("select rtype from vjexchange where site = 'VJIASOP' and oldcode = @c and acceptid = 'AC1'", "@c", code));
            // Its line keeps the SKU, quantity, stype R and the decoded reason.
            Assert.Equal(new object[] { sku, 1, "R", "尺码不合" }, Rows("select skun, qty, stype, reason from vjexchanged where oldcode = @c", "@c", code).Rows[0].ItemArray);
        }

        [Fact]
        public void VJIASOPReturnMakeBillEntersAReturnBackInTheErpAtTheMall()
        {
            string code = NewCode("VS"), sku = NewCode("A", 14), id = ErpOrder("VJIASOP", code, "SFE", "SF102"), back = NewCode("RT");
            // um_tradeid ties the mall code to the ERP order.
            Exec("insert into um_tradeid (site, tradeid, eshopid, status) values ('VJIASOP', @c, @id, 'Y')", "@c", code, "@id", id);
            // The ERP return order and its single line of the SKU.
            Exec("insert into um_returnorder (rhtxnt, rhordr) values (@r, @id)", "@r", back, "@id", id);
            Exec("insert into esordd (odtxnt, odskun, odquty) values (@r, @k, 1)", "@r", back, "@k", sku);
            // vjexpress holds the express number EX1 of the mall order.
            Exec("insert into vjexpress (site, dealcode, expressno) values ('VJIASOP', @c, 'EX1')", "@c", code);
            Svc("VjiaReturnOrder/GetReTurnFormInfoService", "GetReturnFormInfoBysupplierID", Returns(code, "AC2", sku));
            // The mall's answer carries a check time.
            Svc("VJIAReturnMakeBill/ReturnMakeBillService", "GetReturnMakeBill", Result("0", "<order>" + X("checktime", E("2026-12-01 10:00:00")) + "</order>"));

            JobRun run = Run("VJIASOP", "Order", "ReturnMakeBill");

            Assert.Equal("Y", run.Status);
            string body = (string)run.CallsTo("GetReturnMakeBill").Single()["body"];
            // The accept id from the returns answer goes out E-encoded and escaped, and the
            // express number as plain text.
            Assert.Contains(SecurityElement.Escape(E("AC2")), body);
            Assert.Contains("EX1", body);
            // The ERP order gets a VJBIL property.
            Assert.NotNull(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'VJBIL'", "@id", id));
        }

        [Fact]
        public void VJIASOPSaveSendOrderKeepsTheDeliveryStateOfTheOrders()
        {
            string code = NewCode("VS");
            // One page with the order, then code 1 to end the paging.
            Svc("VjiaGetOrder/GetOrderService", "GetOrderByTime", Result("0", "<orderlist><order>" + X("orderid", E(code)) + "</order></orderlist>"), Result("1", ""));
            Svc("VjiaGetOrder/GetOrderService", "GetFormCodeInfo", Detail(code, "A", "0", "配送在途"));

            // SENDED is the job's argument.
            JobRun run = Run("VJIASOP", "Order", "SaveSendOrder", "SENDED");

            Assert.Equal("Y", run.Status);
            // The order's delivery status from the detail is kept in vjexpress.stat.
            Assert.Equal("配送在途", Scalar("select stat from vjexpress where site = 'VJIASOP' and dealcode = @c", "@c", code));
        }

        [Fact]
        public void VJIASOPSetExpressLogPostsTheShipmentToTheMallsLogistics()
        {
            string code = NewCode("VS"), id = ErpOrder("VJIASOP", code, "SFE", "SF103");
            // The answer is the E-encoded result, URL-encoded.
            Answer("lmsedi.vjia.com", "/SupplierAccept.aspx", "_", HttpUtility.UrlEncode(E("<result>0</result>")));

            JobRun run = Run("VJIASOP", "Order", "SetExpressLog", id);

            Assert.Equal("Y", run.Status);
            // The request is a form whose lcdata field is E-encoded XML; ParseQueryString undoes
            // the URL encoding and D the DES.
            string xml = D(HttpUtility.ParseQueryString((string)run.Calls.Single()["body"])["lcdata"]);
            // The mall code goes out in plain text inside the decoded XML, with status A3.
            Assert.Contains("<formcode>" + code + "</formcode><status>A3</status>", xml);
            // The shipper code is sent as the courier's name, followed by the ERP order's express
            // number.
            Assert.Contains("<expresscompanyname>顺丰速运</expresscompanyname><dispatchno>SF103</dispatchno>", xml);
        }
    }
}
