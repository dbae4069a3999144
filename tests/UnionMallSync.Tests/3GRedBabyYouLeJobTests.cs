/*
 * Runs the 3G, RedBaby and YouLe jobs end to end through Run or RunIn and checks what they sent
 * and what they wrote. Each test first seeds the database with Exec, using fresh codes from
 * NewCode and NewDeal so its rows don't meet those of other tests. It then queues each host's
 * answers with Answer, keyed by host and path and handed out in turn. After the run it checks the
 * job status through Done, the recorded calls (their path, query and body, in the order sent) and
 * the rows, logs and files the job left. RunIn also changes the process's current directory for
 * the length of a run and restores it in its finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using Tiger.EShop.BusinessLogic;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of 3G, RedBaby and YouLe, run from the start against the stand-ins.
    /// RedBaby's SOAP services (service references at the stand-in) name no SOAPAction: their answers are
    /// given in turn; YouLe's API names its call in the path alone.
    /// </summary>
    public class ThreeGRedBabyYouLeJobTests
    {
        /// <summary>
        /// The job's overall status must be "Y"; the joined log is the assertion's message, so a
        /// failure shows every log line. Several tests below use this even where one row failed,
        /// because such a row is logged with "|F" and the job as a whole still ends with "Y".
        /// </summary>
        private static void Done(JobRun run)
        {
            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
        }

        // A style of 11 characters with one colour (01 黑色) and a SKU a stock (sizes 01, 02, ...).
        private static string Style(params int[] onhands)
        {
            // The style gets original price 199, sale price 159 and default colour 01; tests later
            // expect these numbers, such as MarketPrice 199 and UnitPrice 159.
            string style = NewCode("S", 10);
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 199, 159, '01')", "@s", style);
            // Each stock becomes one SKU, built as style + "010" + i: colour "01", then size "0" +
            // i, with size name "M" + i. So Style(5, 8) gives SKUs style0101 (M1, onhand 5) and
            // style0102 (M2, onhand 8).
            for (int i = 0; i < onhands.Length; i++)
                Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '010' || @i, @s, '01', '黑色', '0' || @i, 'M' || @i, @q)",
                    "@s", style, "@i", (i + 1).ToString(), "@q", onhands[i]);
            // Copies every SKU of the style into esskun with status 'A', so the ERP side knows the
            // same SKUs as the um_ tables.
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) select skun, style, colrid, sizeid, 'A' from um_skun where style = @s", "@s", style);
            return style;
        }

        // The style's SKUs kept on the site, the mall's SKU id "U" + SKU.
        private static void Kept(string site, string style)
        {
            // The mall's SKU id is written as "U" + SKU with ukunum '0'. A site that already has
            // these rows counts as having had the SKUs put on it before. The YouLe DownloadSku
            // test reads this "U" form back in the mall's listing.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) select @site, skun, style, 'U' || skun, '0' from um_skun where style = @s", "@site", site, "@s", style);
        }

        /// <summary>
        /// Reads the stock the job last recorded for the SKU on the site. Tests assert null when
        /// the job recorded no quantity, as after a refused update.
        /// </summary>
        private static object Invy(string site, string skun)
        {
            return Scalar("select qty from um_iteminvy where site = @site and skun = @k", "@site", site, "@k", skun);
        }

        // The style's category of the type on the site.
        private static void Category(string site, string style, string id, int type, string name)
        {
            // The category row may already exist from another style or test, so the conflict is
            // ignored. The style's link to it is inserted without a guard, so each style can be
            // linked only once per category id and type.
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values (@site, @id, @n, @t) on conflict do nothing", "@site", site, "@id", id, "@n", name, "@t", type);
            Exec("insert into um_stylecategory (site, styleid, categoryid, categorytype) values (@site, @s, @id, @t)", "@site", site, "@s", style, "@id", id, "@t", type);
        }

        // An ERP order made before for the mall's order deal: its status, express number and carrier (SLEND).
        private static string ErpOrder(string site, string deal, string stat, string express = null, string carrier = null)
        {
            // Takes a new union-mall order id and then sets status and express number (ohtinv) on
            // the esordh header with that id. A missing express number is written as DBNull, not
            // as an empty string.
            string id = OrderManager.Instance.GenNewUnionMallOrderID();
            // Tests pass status 'A', 'Y', 'I' or 'V' here to choose which order step has something
            // to act on.
            Exec("update esordh set ohstat = @s, ohtinv = @t where ohtxnt = @id", "@s", stat, "@t", (object)express ?? DBNull.Value, "@id", id);
            OrderManager.Instance.SaveOrderPropertye(id, "CREFE", deal);
            OrderManager.Instance.SaveOrderPropertye(id, "CFROM", site);
            if (carrier != null)
                OrderManager.Instance.SaveOrderPropertye(id, "SLEND", carrier);
            return id;
        }

        /// <summary>
        /// One shared generator, so deal numbers drawn in quick succession don't repeat the same
        /// seed.
        /// </summary>
        private static readonly Random Numbers = new Random();

        private static string NewDeal()
        {
            // Next's upper bound is exclusive, so a deal number always has nine digits, from
            // 100000000 to 999999998.
            return Numbers.Next(100000000, 999999999).ToString();
        }

        // Runs a job in a working folder of its own, where 3G's key c:\3G\... is the folder c: under Mono
        // (MONO_IOMAP); \\photoserver.example\... being /photoserver.example/..., the style's photo folder is made for the run.
        private static JobRun RunIn(string style, string site, string obj, string method, string para = "")
        {
            // The old directory is kept so it can be restored. Every RunIn uses the same temp
            // folder "umsync-3g", which is created again if it is missing.
            string cwd = Environment.CurrentDirectory, work = Path.Combine(Path.GetTempPath(), "umsync-3g");
            // On Unix, Path.Combine keeps "c:" as an ordinary folder name, so the key ends up
            // under work/c:/3G. A job running with this folder as current directory then finds it
            // at c:\3G.
            Directory.CreateDirectory(Path.Combine(work, "c:/3G"));
            // The key file is written again before each run, so a run never depends on the one
            // before it.
            File.WriteAllBytes(Path.Combine(work, "c:/3G/private.dsa.java.key"), Convert.FromBase64String(DsaKey));
            // Only runs given a style get a photo folder; the folder is made empty and removed in
            // the finally block.
            string photos = style == null ? null : Photos(@"\\photoserver.example\productphoto", style);
            // The job reads relative paths from here, so the change has to come before Run.
            Environment.CurrentDirectory = work;
            try
            {
                return Run(site, obj, method, para);
            }
            finally
            {
                // Restored even when Run throws, because later tests resolve relative paths
                // against the old directory.
                Environment.CurrentDirectory = cwd;
                if (photos != null)
                    Directory.Delete(photos);
            }
        }

        #region 3G

        // A DSA key (1024 bits, PKCS#8 DER) that 3G's messages are signed with.
        private const string DsaKey = "MIIBSwIBADCCASsGByqGSM44BAEwggEeAoGBAMugszr7JK8ULbHJGgtSR3eddUKcLh3cOJqZEmS5+aXQMqNxO8sxk3uM3XNQhleXVlB7D+OS3Sj/+xGqX4m0qpP2WqBVw3PdQtQsRmtq+pq3e6OwDYFASVPfUXH4wzAxlQ1luErareVwYVoKJJ0IjEWQ+ZCbuvSfG6ec5UPIXdWJAhUAuVHNAw3i4bnzNUmkIh/esB7goU0CgYBmji5TqFrzCTJ6JitFu1ymlHWjVY+iqhS5+UOF5HepgrhMy4vqjO7O26Ogrv7Mv1nVKjKfNHwf/pFEOG5vpkQt2NsUMJyMEEDfjAN4oL335FczSH8aR+i05kvKFdJSwwtZRW1t8inYVWRr+MH0c2c3kVwb1EEG3PYz/N3iyUdwyQQXAhUAm70jx8LVPYOc7ufhHWgVDlTvhxU=";

        /// <summary>
        /// Host under which every 3G answer is queued, for both the API paths and the back office
        /// pages.
        /// </summary>
        private const string Mall3G = "mall.3g.cn";

        // 3G's answer to a message: Y, or an error code.
        private static string G3(string message)
        {
            // 3G's reply envelope: the job reads the message element, where "Y" counts as success
            // and anything else as an error code.
            return "<msg><body><message>" + message + "</message></body></msg>";
        }

        // The message a 3G call posted (the form's msg, as 3G reads it).
        private static string Msg(JobRun run, int i)
        {
            // The call's body is a form. ParseQueryString decodes it, so the test sees msg as 3G
            // would, with plus signs and %-escapes undone.
            return System.Web.HttpUtility.ParseQueryString((string)run.Calls[i]["body"])["msg"];
        }

        // A style of 3G's category 301, whose SKUs were put on 3G before (no pictures asked for).
        private static string G3Style(params int[] onhands)
        {
            // Category type 0 with id 301 is the 3G category the upload sends as CategoryName.
            // Kept maps the SKUs, so the colour counts as already on 3G.
            string style = Style(onhands);
            Category("3G", style, "301", 0, "T恤");
            Kept("3G", style);
            return style;
        }

        [Fact]
        public void ThreeGUploadProductSendsTheColourItemWithTheStockOfItsSizes()
        {
            string style = G3Style(5, 8);
            Answer(Mall3G, "/CommService/ProductImport.ashx", "_", G3("Y"));

            JobRun run = RunIn(null, "_3G", "Product", "UploadProduct", style);

            Done(run);
            string msg = Msg(run, 0);
            // The message opens with the XML declaration and the ctrl block with the agent id;
            // only the fixed start of md is checked, because its value differs from run to run.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><msg><ctrl><agentID>YOUR_AGENT_ID</agentID><md>302C0214", msg);
            Assert.Contains("<cmd>1000</cmd></ctrl><body><Product><Name> 黑色</Name><CategoryName>301</CategoryName><UnitPrice>159.00</UnitPrice><MarketPrice>199</MarketPrice>", msg);
            // The stock less 3 (_3GInvyFilter).
            Assert.Contains("<ExternalId>" + style + "0101</ExternalId><Attribute>品牌:Selbevo/norverex|颜色:黑色|尺码:M1</Attribute><Stock>2</Stock>", msg);
            // Worked numbers: onhands 5 and 8 go out as 5 - 3 = 2 and 8 - 3 = 5.
            Assert.Contains("<ExternalId>" + style + "0102</ExternalId><Attribute>品牌:Selbevo/norverex|颜色:黑色|尺码:M2</Attribute><Stock>5</Stock>", msg);
            // The stock recorded for the site is the reduced one that was sent (5), not the onhand
            // 8.
            Assert.Equal(5, Invy("3G", style + "0102"));
            // One successful inventory log row per SKU on channel 16, the channel these tests read
            // for 3G.
            Assert.Equal(2L, Scalar("select count(*) from um_invylog where channel = 16 and skun like @s || '%' and status = 'Y'", "@s", style));
            // The colour item (style + colour "01") is logged as imported, with CRLF before the
            // status field.
            Assert.Contains(style + "01导入成功\r\n|", run.Log);
        }

        [Fact]
        public void ThreeGUploadProductSendsASizeNameWithAPlusWhole()
        {
            string style = G3Style(5);
            // A plus that was not escaped would come back from the form as a space, so the whole
            // "XL+" proves the job encoded it.
            Exec("update um_skun set sizename = 'XL+' where style = @s", "@s", style);
            Answer(Mall3G, "/CommService/ProductImport.ashx", "_", G3("Y"));

            JobRun run = RunIn(null, "_3G", "Product", "UploadProduct", style);

            Done(run);
            // Matched at the end of the Attribute element, so a size name cut short at the plus
            // would fail here.
            Assert.Contains("|尺码:XL+</Attribute>", Msg(run, 0));
        }

        [Fact]
        public void ThreeGUploadProductOfAColourNotYetOn3GSendsItsPhotos()
        {
            // No Kept here: the SKUs have no mapping yet, so the colour is new to 3G and the job
            // sends its photos.
            string style = Style(5);
            Category("3G", style, "301", 0, "T恤");
            // Three files of colour 01. The file with "_2_" in its name is expected as the
            // thumbnail and the two "_1_2_" files as pictures.
            Photos(@"\\photos.example\productphoto", style, "01_2_0_1_0500_0500.jpg", "01_1_2_1_0500_0500.jpg", "01_1_2_2_0500_0500.jpg");
            Answer(Mall3G, "/CommService/ProductImport.ashx", "_", G3("Y"));

            JobRun run = RunIn(null, "_3G", "Product", "UploadProduct", style);

            Done(run);
            string msg = Msg(run, 0);
            // The thumbnail is sent under the public images URL, not under the photo folder's own
            // path.
            Assert.Contains("<Thumbnail>http://images.shop.example/productphoto/" + style + "/01_2_0_1_0500_0500.jpg</Thumbnail>", msg);
            // The colour's other photos, under their path on this machine (the code names the file it found).
            Assert.Equal(new[] { "01_1_2_1_0500_0500.jpg", "01_1_2_2_0500_0500.jpg" }, System.Text.RegularExpressions.Regex.Matches(msg, "<picture index=\"\\d\">/photos.example/productphoto/" + style + "/([^<]*)</picture>")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).OrderBy(f => f));
        }

        [Fact]
        public void ThreeGUploadProductOfAStyleWithoutACategorySendsNothing()
        {
            // No Category call, so the style has no 3G category.
            string style = Style(5);

            JobRun run = RunIn(null, "_3G", "Product", "UploadProduct", style);

            Done(run);
            // Nothing is posted at all, yet the job ends with "Y"; only the style's row is logged
            // as failed.
            Assert.Empty(run.Calls);
            Assert.Contains(style + "没有选择3G商城佐丹奴官方旗舰店Category|F", run.Log);
        }

        [Fact]
        public void ThreeGUpdateSkuInvySendsTheItemThenTheStockOfEachSku()
        {
            string style = G3Style(5, 8);
            Answer(Mall3G, "/CommService/ProductImport.ashx", "_", G3("Y"));
            // Stock answers are handed out in turn: the first SKU gets "Y" and the second gets
            // error 9000.
            Answer(Mall3G, "/CommService/ProductStock.ashx", "_", G3("Y"), G3("9000"));

            JobRun run = RunIn(null, "_3G", "Product", "UpdateSkuInvy", style);

            Done(run);
            // Call 0 is the item import; calls 1 and 2 are one stock message per SKU in SKU order.
            Assert.Equal("/CommService/ProductImport.ashx", (string)run.Calls[0]["path"]);
            // Command 1003 carries the raw onhand 5, with no 3 taken off, unlike the upload.
            Assert.Contains("<cmd>1003</cmd></ctrl><body><productModel><ExternalId>" + style + "0101</ExternalId><stock>5</stock></productModel></body>", Msg(run, 1));
            Assert.Contains("<ExternalId>" + style + "0102</ExternalId><stock>8</stock>", Msg(run, 2));
            // Only the accepted SKU has its stock recorded.
            Assert.Equal(5, Invy("3G", style + "0101"));
            // The refused SKU's quantity 8 is logged with status F.
            Assert.Equal("F", Scalar("select status from um_invylog where channel = 16 and skun = @k and qty = 8", "@k", style + "0102"));
            Assert.Contains("3G库存更新失败" + style + "0102|8|F", run.Log);
        }

        // A 3G order of the list: cash on delivery (PayMode 2), two of the SKU at 89.
        private static string G3Order(string id, string sku)
        {
            // The list entry's fields are fixed except the order id and the SKU: two of the SKU at
            // 89, with shipping 10 and a total of 188.
            return "<OrderInfo><OrderId>" + id + "</OrderId><OrderMoneyStatus>0</OrderMoneyStatus><UserName>张三</UserName><Phone>13800000000</Phone><Address>某路1号</Address>"
                + "<ProvinceName>上海</ProvinceName><CityName>上海市</CityName><AreaName>黄浦区</AreaName><Remark>快</Remark><ShippingFee>10</ShippingFee><PayMode>2</PayMode>"
                + "<TotalMoney>188</TotalMoney><CreateTime>2026-12-01 10:00:00</CreateTime><ProductList><ProductModel><ExternalId>" + sku + "</ExternalId><Count>2</Count>"
                + "<ProductName>T恤</ProductName><ProductPrice>89</ProductPrice></ProductModel></ProductList><ScoreMoney>0</ScoreMoney></OrderInfo>";
        }

        [Fact]
        public void ThreeGDownloadSavesThePaidOrderAndCancelsTheOneCancelledAt3G()
        {
            // The ERP order for the "cancelled" deal has status A, so the job has an open order to
            // cancel.
            string deal = NewDeal(), cancelled = NewDeal(), sku = Style(5) + "0101", old = ErpOrder("3G", cancelled, "A");
            // The list query is answered twice in turn: first with the new order, then with a list
            // that holds only the cancelled deal's id.
            Answer(Mall3G, "/CommService/OrderListQuery.ashx", "_", "<msg><body><OrderList>" + G3Order(deal, sku) + "</OrderList></body></msg>",
                "<msg><body><OrderList><OrderInfo><OrderId>" + cancelled + "</OrderId></OrderInfo></OrderList></body></msg>");

            JobRun run = RunIn(null, "_3G", "Order", "Download");

            Done(run);
            // The saved order is found again by site and 3G deal number.
            string id = OrderManager.Instance.GetGenedOrderID("3G", deal);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id);
            // Exactly one line: the SKU, quantity 2, price 89 as a decimal.
            Assert.Equal(new object[] { sku, 2, 89m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            // Level 121 is the value the 3G download stores; RedBaby's gives 120 and YouLe's 110
            // below.
            Assert.Equal("121", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'Level'", "@id", id));
            // The ERP order of the cancelled deal moves from A to I, and one log row records that
            // 3G had cancelled it.
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", old));
            Assert.Equal(1L, Scalar("select count(*) from esordl where oltxnt = @id and olrmrk = '此订单已经在3G后台取消'", "@id", old));
            // The first query asks for status 1 from the fixed start time and the second for
            // status 7; these match the two answers queued above.
            Assert.Contains("<status>1</status><StartTime>2011-01-01 00:00:00</StartTime>", Msg(run, 0));
            Assert.Contains("<status>7</status>", Msg(run, 1));
        }

        [Fact]
        public void ThreeGDownloadSavesTheDistrictOfTheOrdersCity()
        {
            string deal = NewDeal(), sku = Style(5) + "0101", city = NewCode("C"), district = NewCode("D") + "区";
            // New ids above any used so far: with no rows, the city is 900001. The district id
            // leaves its number minus one free for the decoy.
            int cityId = Convert.ToInt32(Scalar("select coalesce(max(cicity), 900000) + 1 from escity"));
            // Worked case: with no districts, distId is 900002 and the decoy below gets 900001.
            int distId = Convert.ToInt32(Scalar("select coalesce(max(dsdist), 900000) + 2 from esdist"));
            Exec("insert into escity (cicity, ciprov, ciname) values (@c, 1, @n)", "@c", cityId, "@n", city);
            // A district of the same name in another city comes first.
            Exec("insert into esdist (dsdist, dscity, dsname) values (@d, @c, @n)", "@d", distId - 1, "@c", cityId + 1, "@n", district);
            // The right district shares the decoy's name but belongs to the order's city. A lookup
            // by name alone would take the decoy, which comes first by id.
            Exec("insert into esdist (dsdist, dscity, dsname) values (@d, @c, @n)", "@d", distId, "@c", cityId, "@n", district);
            // The order's city and area text are swapped for the new ones; the second answer is an
            // empty cancelled list.
            Answer(Mall3G, "/CommService/OrderListQuery.ashx", "_", "<msg><body><OrderList>" + G3Order(deal, sku).Replace("上海市</CityName><AreaName>黄浦区", city + "市</CityName><AreaName>" + district) + "</OrderList></body></msg>",
                "<msg><body><OrderList></OrderList></body></msg>");

            JobRun run = RunIn(null, "_3G", "Order", "Download");

            Done(run);
            string id = OrderManager.Instance.GetGenedOrderID("3G", deal);
            // The saved address (eslcdi, reached through esrciv and the order header) holds the
            // district of the order's own city.
            Assert.Equal(distId, Scalar("select lddist from eslcdi join esrciv on rclkey = ldlkey join esordh on ohrgid = rcguid where ohtxnt = @id", "@id", id));
        }

        [Fact]
        public void ThreeGCompletedSendsTheShippedStatusWithTheCarrierAndExpressNumber()
        {
            // Status Y with express number and carrier code SFE; the carrier code is what the job
            // turns into the operator's name.
            string deal = NewDeal(), id = ErpOrder("3G", deal, "Y", "SF1234567890", "SFE");
            Answer(Mall3G, "/CommService/OrderStatusCharge.ashx", "_", G3("Y"));

            JobRun run = RunIn(null, "_3G", "Order", "Completed", id);

            Done(run);
            // Command 1001 with OrderStatus 2 for shipped, an empty Message, then the operator
            // name and express number.
            Assert.Contains("<cmd>1001</cmd></ctrl><body><OrderId>" + deal + "</OrderId><OrderStatus>2</OrderStatus><Message></Message><LogisticOperator>顺丰速运</LogisticOperator><LogisticId>SF1234567890</LogisticId>", Msg(run, 0));
            Assert.Contains("3G订单" + id + "状态通知成功|", run.Log);
        }

        [Fact]
        public void ThreeGCancelSendsTheCancelledStatus()
        {
            string deal = NewDeal(), id = ErpOrder("3G", deal, "I");
            Answer(Mall3G, "/CommService/OrderStatusCharge.ashx", "_", G3("Y"));

            JobRun run = RunIn(null, "_3G", "Order", "Cancel", id);

            Done(run);
            // OrderStatus 3 carries the fixed buyer-cancel message and an empty operator.
            Assert.Contains("<OrderId>" + deal + "</OrderId><OrderStatus>3</OrderStatus><Message>买家取消订单</Message><LogisticOperator></LogisticOperator>", Msg(run, 0));
        }

        [Fact]
        public void ThreeGGotAPaymentLogsThePaidStatus3GRefused()
        {
            // Status V gives the payment step something to report.
            string deal = NewDeal(), id = ErpOrder("3G", deal, "V");
            // 3G answers with error 9001.
            Answer(Mall3G, "/CommService/OrderStatusCharge.ashx", "_", G3("9001"));

            JobRun run = RunIn(null, "_3G", "Order", "GotAPayment", id);

            Done(run);
            Assert.Contains("<OrderId>" + deal + "</OrderId><OrderStatus>1</OrderStatus>", Msg(run, 0));
            // The refusal is logged with 3G's reason text and F, while the job itself still ends
            // with "Y".
            Assert.Contains("3G订单" + id + "状态通知失败查无订单|F", run.Log);
        }

        // 3G's back office lets a login in by taking it to its notices (a redirect).
        private static void G3Login(string path)
        {
            // The login path answers with a redirect to the notice page, and that page is answered
            // too; the job needs to reach it to go on.
            Answer(Mall3G, path, "_", Redirect("http://mall.3g.cn/GGMallWeb/Supplier/SupplierNotice"));
            Answer(Mall3G, "/GGMallWeb/Supplier/SupplierNotice", "_", "<html>公告</html>");
        }

        [Fact]
        public void ThreeGVerifyOrderSavesTheStateAndRemarkOfTheBackOfficesOrder()
        {
            // The parameter is the ERP id and the deal joined by "_"; the ERP id need not exist in
            // esordh for this step.
            string deal = NewDeal(), id = NewCode("GIOCN", 11);
            G3Login("/GGMallWeb/Global/Account/Login");
            // The row carries the deal in its second cell and the order state in the last cell;
            // the detail link holds the deal number.
            Answer(Mall3G, "/GGMallWeb/Global/Order/Sort", "_", "<table>\n<tr class=\"r\"><td>1</td><td>" + deal + "</td><td>张三</td><td class=\"m\">188</td><td>a</td><td>b</td><td>c</td><td>d</td><td>e</td>"
                + "<td class=\"p\">f</td><td>g</td>\n<td><a href=\"/GGMallWeb/Global/Order/Detail/" + deal + "\" target=\"_blank\">查看</a></td><td>已发货</td></tr>\n</table>");
            // The detail page gives the time and account of the latest note and a remark paragraph
            // marked with class "r".
            Answer(Mall3G, "/GGMallWeb/Global/Order/Detail/" + deal, "_", "<div>\n<br /><p>2026-12-02 10:00由<b>selbevo</b>添加</p><p class=\"r\"><img src=\"r.gif\" alt=\"备注\"/>请尽快发货</p>\n</div>");

            // Plain Run: this step needs no working folder.
            JobRun run = Run("_3G", "Order", "VerifyOrder", id + "_" + deal);

            Done(run);
            // Call 0 is the login form, call 1 the followed redirect, and call 2 the order search.
            Assert.Equal("membername=selbevo&password=YOUR_PASSWORD&validCode=false", (string)run.Calls[0]["body"]);
            // The search sorts by deal number (SortType 1) and asks for page 1 of 20.
            Assert.Equal("OrderSort.SortType=1&OrderSort.SortText=" + deal + "&PageInfo.CurrentPage=1&PageInfo.PageSize=20", (string)run.Calls[2]["body"]);
            // Saved: ERP id, state from the list row, time from the detail note, and the remark
            // text.
            Assert.Equal(new object[] { id, "已发货", "2026-12-02 10:00", "请尽快发货" },
                Rows("select eshopid, status, statustime, remark from um_mallorderstatus where site = '3G' and mallorderid = @d", "@d", deal).Rows[0].ItemArray);
        }

        // A page of 3G's product list (共10页) with the row of a style: its 3G id, price, page and time of change.
        private static string G3Products(string style, string price, string time)
        {
            // Cells by position: 2 is "G" + style, 5 the style, 10 the price, 11 the edit link, 12
            // the time of change. The job is expected to read these positions.
            return "<p>共10页</p><table class=\"content_list\" cellspacing=\"0\">\n<tr><td>1</td><td><a href=\"#\">G" + style + "</a></td><td>x</td><td>x</td><td>" + style + "</td><td>x</td><td>x</td><td>x</td><td>x</td>"
                + "<td>" + price + "</td><td><a href=\"/GGMallWeb/Global/product/Edit/" + style + "\" target=\"_blank\">编辑</a></td><td>" + time + "</td><td>x</td><td>x</td></tr>\n</table>";
        }

        // A style's page: the stock and SKU of each of its rows.
        private static string G3Product(string style, params int[] stocks)
        {
            // One table row per stock: a text input with the stock and a hidden input with the SKU
            // style + "010" + (i + 1).
            return "<table class=\"content_list\" cellspacing=\"0\">\n" + string.Concat(stocks.Select((n, i) => "<tr><td>M" + i + "</td><td><input type=\"text\" value=\"" + n + "\" /></td>"
                + "<td><input type=\"hidden\" value=\"" + style + "010" + (i + 1) + "\" /></td><td>x</td></tr>\n")) + "</table>";
        }

        [Fact]
        public void ThreeGOnSaleDownAllTagsTheSkusInStockOfTheListedStylesAndUntagsTheRest()
        {
            // "gone" is a style the site no longer lists.
            string a = NewCode("S", 10), b = NewCode("S", 10), gone = NewCode("S", 10);
            // gone's SKU starts tagged on channel 16, with a price row of 99, so the test can see
            // both undone.
            Exec("insert into um_tagsale (channel, skuid, tag) values ('16', @k, 'SLTAG')", "@k", gone + "0101");
            Exec("insert into um_onsaleprice (site, styleid, price) values ('3G', @s, '99')", "@s", gone);
            // Lower-case "login": the path must match exactly what this job posts.
            G3Login("/GGMallWeb/Global/Account/login");
            // The first walk reads the ten pages; the second reads page 1, whose style changed before the job began, then the
            // last page, where the style b has come.
            Answer(Mall3G, "/GGMallWeb/Global/product/Sort", "_", Enumerable.Repeat(G3Products(a, "159.00", "2020-01-01 10:00:00"), 13).Concat(new[] { G3Products(b, "169.00", Now()) }).ToArray());
            // a's SKUs hold 5 and 0, and b's single SKU holds 2.
            Answer(Mall3G, "/GGMallWeb/Global/product/Edit/" + a, "_", G3Product(a, 5, 0));
            Answer(Mall3G, "/GGMallWeb/Global/product/Edit/" + b, "_", G3Product(b, 2));

            JobRun run = Run("_3G", "OnSale", "downAll");

            Done(run);
            // The on-sale job logs in with its own member name, not the one VerifyOrder uses.
            Assert.Equal("membername=shopmember&password=YOUR_PASSWORD&validCode=false", (string)run.Calls[0]["body"]);
            Func<string, object> tagged = k => Scalar("select count(*) from um_tagsale where channel = '16' and skuid = @k", "@k", k);
            // Only SKUs with stock above zero are tagged: a0101 (5) and b0101 (2), but not a0102
            // (0). gone's tag is removed.
            Assert.Equal(new object[] { 1L, 0L, 1L, 0L }, new[] { a + "0101", a + "0102", b + "0101", gone + "0101" }.Select(tagged).ToArray());
            Func<string, object> price = st => Scalar("select price || status from um_onsaleprice where site = '3G' and styleid = @s", "@s", st);
            // Price and status joined: listed styles get the listed price with Y, and gone keeps
            // 99 with N.
            Assert.Equal(new object[] { "159.00Y", "169.00Y", "99N" }, new[] { a, b, gone }.Select(price).ToArray());
        }

        [Fact]
        public void ThreeGOnSaleDownAllReadsAListOfOnePage()
        {
            string a = NewCode("S", 10);
            G3Login("/GGMallWeb/Global/Account/login");
            // "共1页" makes the list one page long, so the walk ends after page 1.
            Answer(Mall3G, "/GGMallWeb/Global/product/Sort", "_", G3Products(a, "159.00", "2020-01-01 10:00:00").Replace("共10页", "共1页"));
            Answer(Mall3G, "/GGMallWeb/Global/product/Edit/" + a, "_", G3Product(a, 5));

            JobRun run = Run("_3G", "OnSale", "downAll");

            Done(run);
            Assert.Equal(1L, Scalar("select count(*) from um_tagsale where channel = '16' and skuid = @k", "@k", a + "0101"));
            Assert.Equal("159.00Y", Scalar("select price || status from um_onsaleprice where site = '3G' and styleid = @s", "@s", a));
        }

        [Fact]
        public void ThreeGStatementGetListImportsTheNewStatementFilesAndMarksThemDone()
        {
            // A new file is named with a fresh code; a second file already carries the done prefix
            // "(已完成)".
            string folder = "/var/lib/unionmallsync/_3GStatement/", name = NewCode("B") + ".txt", done = "(已完成)" + NewCode("B") + ".txt", deal = NewDeal();
            Directory.CreateDirectory(folder);
            // Tab-separated with a header line; the row has order, SKU, quantity 2 and amount
            // 178.00.
            File.WriteAllText(folder + name, "订单号\t商品编码\t数量\t结算金额\n" + deal + "\tK0101\t2\t178.00\n");
            File.WriteAllText(folder + done, "订单号\t数量\n" + deal + "\t2\n");

            JobRun run = Run("_3G", "Statement", "GetList");

            Done(run);
            // The row is stored with the file's name as batch id; quantity and amount are
            // converted to int and decimal.
            Assert.Equal(new object[] { "K0101", 2, 178m }, Rows("select skun, qty, amount from um_invodetail where site = '3G' and batchid = @b and orderid = @d", "@b", name, "@d", deal).Rows[0].ItemArray);
            // After import the file is renamed with the done prefix, so a later run skips it.
            Assert.True(File.Exists(folder + "(已完成)" + name));
            // A file marked done before is left alone.
            Assert.Equal(0L, Scalar("select count(*) from um_invodetail where batchid = @b", "@b", done));
        }

        #endregion

        #region RedBaby

        // RedBaby's answer to op: its return, the XML text the code reads.
        private static string Rb(string op, string xml)
        {
            // The return element holds the XML as escaped text; the job reads that text back out
            // and parses it on its own.
            return Soap("<ns:" + op + "Response xmlns:ns=\"http://axis.remote.impl.busi.pi.hongyue.com\"><" + op + "Return>" + SecurityElement.Escape(xml) + "</" + op + "Return></ns:" + op + "Response>");
        }

        private static void RbStock(params string[] answers)
        {
            // The stock service's answers, handed out in turn whatever operation each call names.
            Answer("127.0.0.1", "/UnionMallSync/RedBabyService/ExternalGoodsStockServiceAxisImplService", "_", answers);
        }

        private static void RbOrders(params string[] answers)
        {
            // Same for the order service. A test must queue its answers in exactly the order the
            // job calls.
            Answer("127.0.0.1", "/UnionMallSync/RedBabyOrderService/ExternalSupplyOrderRemoteServiceAxisImplService", "_", answers);
        }

        // Product and property steps that RedBaby doesn't support: the row fails with the reason.
        [Theory]
        [InlineData("Product", "DownloadSku", "")]
        [InlineData("Product", "FreeShipping", "")]
        [InlineData("Product", "Shipping", "S1")]
        [InlineData("Product", "UpdateCategory", "S1")]
        [InlineData("Product", "UpdateDesc", "")]
        [InlineData("Product", "UpdateImage", "S1")]
        [InlineData("Product", "UpdateImageByProp", "")]
        [InlineData("Product", "UpdatePrice", "S1")]
        [InlineData("Product", "UpdateProperties", "S1")]
        [InlineData("Property", "DownLoad", "")]
        [InlineData("Property", "Upload", "")]
        public void RedBabyStepsItDoesNotSupportFail(string obj, string method, string para)
        {
            // No answers queued: a step that isn't supported must fail before any call.
            JobRun run = Run("RedBaby", obj, method, para);

            // Unlike the other tests, the job's status is F here, so Done isn't used.
            Assert.Equal("F", run.Status);
            // The failing row carries NotSupportedException's default message and ends with "|F".
            Assert.Contains(run.Log, l => l.Contains(new NotSupportedException().Message) && l.EndsWith("|F"));
        }

        [Fact]
        public void RedBabyUpdateOnhandSendsTheStockOfEachSkuAndTheStylePrices()
        {
            string style = Style(5, 2);
            // Site spelled "Redbaby": this is the key the job's rows use, while Run takes
            // "RedBaby".
            Kept("Redbaby", style);
            // Per SKU the job looks up the stock id and then updates the number; after both SKUs
            // it syncs the style's price. Code 1 is success and -2031 is a refusal.
            RbStock(Rb("getGoodsStockByCode", "<r><head code=\"1\"/><row stockid=\"ST1\"/></r>"), Rb("updateGoodsStockNumber", "<r><head code=\"1\"/></r>"),
                Rb("getGoodsStockByCode", "<r><head code=\"1\"/><row stockid=\"ST2\"/></r>"), Rb("updateGoodsStockNumber", "<r><head code=\"-2031\"/></r>"),
                Rb("synGoodsPrice", "<r><head code=\"1\"/></r>"));

            JobRun run = Run("RedBaby", "Product", "UpdateOnhand", style);

            Done(run);
            // SKU 0101 sent and accepted: 5 is recorded.
            Assert.Equal(5, Invy("Redbaby", style + "0101"));
            // The refused SKU gets no recorded stock.
            Assert.Null(Invy("Redbaby", style + "0102"));
            // The stock id from the lookup replaces the "U" mapping of Kept.
            Assert.Equal("ST2", Scalar("select ukusku from unskun where uksite = 'Redbaby' and ukgsku = @k", "@k", style + "0102"));
            // The stock under 3 is sent as 0; RedBaby refused it (the sign).
            Assert.Contains(">0</stockNumber>", run.Calls[3]["body"].ToString());
            // The refusal is logged with the reason the job gives for -2031.
            Assert.Contains("RedBaby更新" + style + "0102-签名不正确|", run.Log);
            Assert.Contains("RedBaby更新" + style + "价格成功|", run.Log);
            // Call 4 is the price sync, carrying the original price 199 as marketPrice.
            Assert.Contains(">199</marketPrice>", run.Calls[4]["body"].ToString());
        }

        [Fact]
        public void RedBabyUploadProductWritesTheQueuedStyleToTheDaysSheet()
        {
            // The sheet goes into a folder named after today in yyyyMMdd form, holding a file of
            // the same name.
            string style = Style(5, 8), folder = "/var/lib/unionmallsync/RedBabyItem/", day = DateTime.Today.ToString("yyyyMMdd");
            // The style is queued for RedBaby's upload.
            Exec("insert into um_styleupload (site, style) values ('Redbaby', @s)", "@s", style);
            Directory.CreateDirectory(folder);
            // The template the job fills: a comma-separated header and one empty row.
            File.WriteAllText(folder + "商品资料提供模板.xls", "序号,款号,品牌,名称\n,,,\n");

            // RunIn, so the style's photo folder exists while the sheet is written.
            JobRun run = RunIn(style, "RedBaby", "Product", "UploadProduct", style);

            Done(run);
            string sheet = File.ReadAllText(folder + day + "/" + day + ".xls");
            // The name is "Selbevo/" plus the first 8 characters of the style, followed by the
            // fixed new-arrival text, 199 and 159.
            Assert.Contains("," + style + ",Selbevo/卓尚,Selbevo/" + style.Substring(0, 8) + ",新品上架,199,159,", sheet);
            // Sizes and SKU stocks joined by "|": 5 - 3 = 2 and 8 - 3 = 5.
            Assert.Contains(",01 黑色,01 M1|02 M2," + style + "0101 2|" + style + "0102 5", sheet);
            // The reduced stock written to the sheet is recorded as the site's stock.
            Assert.Equal(2, Invy("Redbaby", style + "0101"));
            // The queue row is marked done.
            Assert.Equal("Y", Scalar("select status from um_styleupload where site = 'Redbaby' and style = @s", "@s", style));
        }

        private static string RbList(params string[] codes)
        {
            // A list of order codes; with none it gives an empty rows element, which ends the
            // job's loop.
            return Rb("getOrderList", "<r><head code=\"1\"/><rows>" + string.Concat(codes.Select(c => "<row ordercode=\"" + c + "\"/>")) + "</rows></r>");
        }

        // RedBaby's order: two of the SKU at 89, sent by EMS (03).
        private static string RbOrder(string sku)
        {
            // Attribute names as the job reads them; the order holds two of the SKU at 89, and
            // sendtype 03.
            return Rb("getOrderInfo", "<r><head code=\"1\"/><row reveiver=\"张三\" deliveryfee=\"10.00\" goodsfee=\"178.00\" createordertime=\"2026-12-01 10:00:00\" paytime=\"2026-12-01 10:05:00\""
                + " buyernote=\"快\" email=\"\" sendtype=\"03\" postcode=\"200000\" telphone=\"\" cellphone=\"13800000000\" addressdetail=\"某路1号\" province=\"上海\" city=\"上海市\" borough=\"黄浦区\">"
                + "<td goodscode=\"" + sku + "\" goodsname=\"T恤 " + sku + "\" goodsnumber=\"2\" goodsprice=\"89\"/></row></r>");
        }

        [Fact]
        public void RedBabyDownloadConfirmsTheOrderInStockThenSavesIt()
        {
            // The code has an "RB" prefix, so it cannot collide with a plain number.
            string code = "RB" + NewDeal(), style = Style(5), sku = style + "0101";
            Kept("Redbaby", style);
            // In turn: list, detail, confirm; then list and detail again, then an empty list.
            RbOrders(RbList(code), RbOrder(sku), Rb("orderSendCheck", "<r><head code=\"1\"/></r>"), RbList(code), RbOrder(sku), RbList());
            // The stock lookup reports 5 in stock, enough for the two ordered.
            RbStock(Rb("getGoodsStockByCode", "<r><head code=\"1\"/><row stockid=\"ST1\" number=\"5\"/></r>"));

            JobRun run = Run("RedBaby", "Order", "Download");

            Done(run);
            string id = OrderManager.Instance.GetGenedOrderID("Redbaby", code);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id);
            Assert.Equal(new object[] { sku, 2, 89m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            // RedBaby orders are stored with level 120.
            Assert.Equal("120", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'Level'", "@id", id));
            // The fourth recorded call carries the wait-to-ship status.
            Assert.Contains(">WAIT_SELLER_SEND_GOODS<", run.Calls[3]["body"].ToString());
            // The stock id from the lookup replaces the "U" mapping.
            Assert.Equal("ST1", Scalar("select ukusku from unskun where uksite = 'Redbaby' and ukgsku = @k", "@k", sku));
        }

        [Fact]
        public void RedBabyCompletedSendsTheExpressNumberAndCarriersCode()
        {
            // Carrier code EMS is turned into RedBaby's company code.
            string deal = NewDeal(), id = ErpOrder("Redbaby", deal, "Y", "EMS123456789CN", "EMS");
            // The send answer is code 1, success.
            RbOrders(Rb("orderSend", "<r><head code=\"1\"/></r>"));

            JobRun run = Run("RedBaby", "Order", "Completed", id);

            Done(run);
            // Single: the send is the only call.
            string body = run.Calls.Single()["body"].ToString();
            Assert.Contains(">" + deal + "</orderCode>", body);
            // EMS becomes company code 05.
            Assert.Contains(">05</deliveryCompanyCode>", body);
            Assert.Contains(">EMS123456789CN</deliveryCode>", body);
            Assert.Contains(id + "发货消息发送成功|", run.Log);
        }

        [Fact]
        public void RedBabyCompletedHoldsAnOrderOfACarrierItHasNoCodeOf()
        {
            // YDA has no RedBaby company code.
            string id = ErpOrder("Redbaby", NewDeal(), "Y", "YD123456789", "YDA");

            JobRun run = Run("RedBaby", "Order", "Completed", id);

            Done(run);
            // The job stops before calling RedBaby at all.
            Assert.Empty(run.Calls);
            Assert.Contains(id + "快递公司名称出错|F", run.Log);
            // The order also gets a log row saying shipping is held back.
            Assert.Equal(1L, Scalar("select count(*) from esordl where oltxnt = @id and olrmrk = '快递公司名称出错,暂不发货'", "@id", id));
        }

        #endregion

        #region YouLe

        /// <summary>
        /// YouLe's API host; the call is named by the path alone.
        /// </summary>
        private const string Ule = "service.ule.tom.com";

        [Fact]
        public void YouLeCategoryDownLoadSavesTheMallsCategories()
        {
            // A random 6-digit category id so repeated runs insert new rows.
            string id = new Random().Next(100000, 999999).ToString();
            Answer(Ule, "/api/catergory/getAllCatergories.do", "_", "{\"returnCode\":\"0000\",\"categoryInfo\":{\"categories\":[{\"categoryId\":\"" + id
                + "\",\"categoryName\":\"女装\",\"categoryLevel\":\"1\",\"categoryParentId\":\"0\",\"categoryParentName\":\"\",\"leafCategory\":\"0\"}]}}");

            JobRun run = Run("YouLe", "Category", "DownLoad");

            Done(run);
            Assert.Equal("女装", Scalar("select categoryname from um_category where site = 'YOULE' and categoryid = @id", "@id", id));
            // Not a leaf (leafCategory 0): a parent of other categories.
            Assert.True((bool)Scalar("select isparent from um_category where site = 'YOULE' and categoryid = @id", "@id", id));
            // The query begins with the parent id and then the sign, which is made over the joined
            // query text.
            Assert.StartsWith("parentId=0&sign=", (string)run.Calls.Single()["query"]);
        }

        [Fact]
        public void YouLeCategoryDownLoadSavesNothingOfAFailedAnswer()
        {
            // Return code 0001 is a failure.
            Answer(Ule, "/api/catergory/getAllCatergories.do", "_", "{\"returnCode\":\"0001\",\"returnMessage\":\"签名错误\"}");
            // Counted before the run so the check holds whatever rows other tests left.
            long before = Convert.ToInt64(Scalar("select count(*) from um_category where site = 'YOULE'"));

            JobRun run = Run("YouLe", "Category", "DownLoad");

            // A refused answer still leaves the job at "Y".
            Done(run);
            Assert.Equal(before, Convert.ToInt64(Scalar("select count(*) from um_category where site = 'YOULE'")));
        }

        [Fact]
        public void YouLeDownloadSkuKeepsTheStockOfTheListedSkus()
        {
            string style = Style(4);
            Kept("YOULE", style);
            // ukunum is set to '1' so the test can see the job reset it.
            Exec("update unskun set ukunum = '1' where ukgsty = @s", "@s", style);
            // One listed item: SKU "U" + style0101 with stock 7.
            Answer(Ule, "/api/merchant/itemGetAll.do", "_", "{\"returnCode\":\"0000\",\"getItemList\":{\"itemTotal\":\"1\",\"item\":[{\"itemSku\":\"U" + style + "0101\",\"itemStoreage\":\"7\"}]}}");

            JobRun run = Run("YouLe", "Product", "DownloadSku");

            Done(run);
            // The flag goes back to '0' for the style's SKU.
            Assert.Equal("0", Scalar("select ukunum from unskun where ukgsty = @s", "@s", style));
            // The stock is recorded under the mall's "U" SKU.
            Assert.Equal(7, Invy("YOULE", "U" + style + "0101"));
            // Two calls: the first with an empty query, the second with page 1 of 200.
            Assert.Equal(new[] { "", "pageNo=1&pageSize=200" }, run.Calls.Select(c => (string)c["query"]));
        }

        // A style of YouLe's category 5001 and shop category T恤.
        private static string UleStyle(params int[] onhands)
        {
            string style = Style(onhands);
            // Type 0 is YouLe's category, whose id is sent.
            Category("YOULE", style, "5001", 0, "女装");
            // Type 1 is the shop category, sent by its name.
            Category("YOULE", style, "S" + style, 1, "T恤");
            return style;
        }

        [Fact]
        public void YouLeUploadProductAddsTheStyleWithItsSkusAndStock()
        {
            string style = UleStyle(5, 8);
            // Return code 0000 is success.
            Answer(Ule, "/api/merchant/itemAdd.do", "_", "{\"returnCode\":\"0000\"}");

            JobRun run = RunIn(style, "YouLe", "Product", "UploadProduct", style);

            Done(run);
            // The add is the single call; its fields are form fields in the body.
            string body = (string)run.Calls.Single()["body"];
            Assert.Contains("itemSkus=" + style + "0101," + style + "0102", body);
            // Stocks reduced by 3: 5 - 3 = 2 and 8 - 3 = 5.
            Assert.Contains("itemStorage=2,5", body);
            Assert.Contains("itemCategoryId=5001", body);
            Assert.Contains("itemStoreCategory=T恤", body);
            Assert.Contains("itemSalePrice=159", body);
            // A style row whose mall SKU is '0' marks the style as uploaded.
            Assert.Equal("0", Scalar("select ukusku from unskun where uksite = 'YOULE' and ukgsku = @s", "@s", style));
            Assert.Equal(5, Invy("YOULE", style + "0102"));
        }

        [Fact]
        public void YouLeUploadProductOfTheQueueWritesTheDaysSheet()
        {
            // FullName of the created folder, used to build the sheet's path.
            string style = UleStyle(5), folder = Directory.CreateDirectory("/var/lib/unionmallsync/ULEItem/").FullName;
            Exec("insert into um_styleupload (site, style) values ('YOULE', @s)", "@s", style);

            // No style parameter: the job takes the style from the queue.
            JobRun run = RunIn(style, "YouLe", "Product", "UploadProduct");

            Done(run);
            // The CSV is read as UTF-16 (Encoding.Unicode).
            string sheet = File.ReadAllText(folder + DateTime.Today.ToString("yyyyMMdd") + ".CSV", System.Text.Encoding.Unicode);
            // Fields joined by "|" and tab; stock 5 - 3 = 2, prices 199 and 159.
            Assert.Contains(style + "|\t01|\t01色 01 黑色\t01|\tM1\t" + style + "0101|\t2|\t199\t159\t", sheet);
            Assert.Equal("Y", Scalar("select status from um_styleupload where site = 'YOULE' and style = @s", "@s", style));
        }

        [Fact]
        public void YouLeUpdateDescSendsTheStylesDescriptionForReview()
        {
            string style = UleStyle(5);
            // The Chinese name and description the job sends.
            Exec("insert into um_stylelang (style, lang, stylename, styledesc) values (@s, 'CN', 'T恤', '纯棉')", "@s", style);
            Answer(Ule, "/api/merchant/itemApplyModifyDesc.do", "_", "{\"returnCode\":\"0000\"}");

            JobRun run = RunIn(style, "YouLe", "Product", "UpdateDesc", style);

            Done(run);
            string body = (string)run.Calls.Single()["body"];
            Assert.Contains("itemNumber=" + style, body);
            // The description travels URL-encoded in the body.
            Assert.Contains(System.Web.HttpUtility.UrlEncode("纯棉"), body);
        }

        [Fact]
        public void YouLeUpdateOnhandSendsTheStockOfEachSkuOfAnUploadedStyle()
        {
            string style = UleStyle(5, 8);
            Kept("YOULE", style);
            // The style row with mall SKU '0' marks the style as uploaded.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku) values ('YOULE', @s, @s, '0')", "@s", style);
            // Answers in turn: the first SKU succeeds and the second gets error 0007.
            Answer(Ule, "/api/merchant/itemStorageUpdateBySKU.do", "_", "{\"returnCode\":\"0000\"}", "{\"returnCode\":\"0007\",\"returnMessage\":\"参数错误\"}");

            JobRun run = Run("YouLe", "Product", "UpdateOnhand", style);

            Done(run);
            Assert.Contains("itemSku=" + style + "0101", (string)run.Calls[0]["query"]);
            // The raw onhand 5, with no 3 taken off.
            Assert.Contains("itemStorage=5", (string)run.Calls[0]["query"]);
            Assert.Equal(5, Invy("YOULE", style + "0101"));
            // The refused SKU gets no recorded stock.
            Assert.Null(Invy("YOULE", style + "0102"));
            // Channel 5 is YouLe's; the refusal is logged as F.
            Assert.Equal("F", Scalar("select status from um_invylog where channel = 5 and skun = @k", "@k", style + "0102"));
        }

        private static string UleTrade(string id, string sku, string saleType)
        {
            // saleType chooses the kind of trade; the delivery fee is empty.
            return "{\"orderNumber\":\"" + id + "\",\"orderCreateTime\":\"2026-12-01 10:00:00\",\"orderPayTime\":\"2026-12-01 10:05:00\",\"saleType\":\"" + saleType + "\",\"orderRemark\":\"快\","
                + "\"receiverName\":\"张三\",\"receiverPhone\":\"电话号码\",\"receiverMobile\":\"13800000000\",\"receiverProvince\":\"上海\",\"receiverCity\":\"上海市\",\"area\":\"黄浦区\","
                + "\"receiverAddress\":\"某路1号\",\"receiverPostcode\":\"200000\",\"deliveryFee\":\"\",\"orderAmount\":\"178\",\"buyerOnlyid\":\"B" + id + "\","
                + "\"itemInfo\":[{\"itemSKU\":\"" + sku + "\",\"itemPrice\":\"89\",\"itemQty\":\"2\",\"itemName\":\"T恤\"}]}";
        }

        [Fact]
        public void YouLeDownloadSavesTheOrderWaitingToShipAndLeavesAReturn()
        {
            string deal = NewDeal(), back = NewDeal(), sku = Style(5) + "0101";
            // Two trades: deal with saleType 0 and back with saleType 1.
            Answer(Ule, "/api/merchant/orderTradesGet.do", "_", "{\"returnCode\":\"0000\",\"getTradeOrders\":{\"tradeTotal\":\"2\",\"trade\":[" + UleTrade(deal, sku, "0") + "," + UleTrade(back, sku, "1") + "]}}");

            JobRun run = Run("YouLe", "Order", "Download");

            Done(run);
            // YouLe orders are stored under the site key ULECHINA.
            string id = OrderManager.Instance.GetGenedOrderID("ULECHINA", deal);
            DataTable line = Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id);
            Assert.Equal(new object[] { sku, 2, 89m }, line.Rows.Cast<DataRow>().Single().ItemArray);
            // YouLe orders get level 110.
            Assert.Equal("110", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'Level'", "@id", id));
            // saleType 1 is not saved, so no id is found for it.
            Assert.Equal("", OrderManager.Instance.GetGenedOrderID("ULECHINA", back));
            // The job asks for orders in status 4.
            Assert.Contains("orderStatus=4", (string)run.Calls[0]["query"]);
        }

        [Fact]
        public void YouLeCompletedSendsTheExpressNumber()
        {
            // Shipped order with an express number.
            string deal = NewDeal(), id = ErpOrder("ULECHINA", deal, "Y", "EMS123456789CN", "EMS");
            Answer(Ule, "/api/merchant/orderDispatchUpdate.do", "_", "{\"returnCode\":\"0000\"}");

            JobRun run = Run("YouLe", "Order", "Completed", id);

            Done(run);
            string query = (string)run.Calls.Single()["query"];
            Assert.Contains("orderNumber=" + deal, query);
            Assert.Contains("packageCode=EMS123456789CN", query);
            // orderStatus 5 is sent with the package code.
            Assert.Contains("orderStatus=5", query);
            // Success is logged with the ERP id.
            Assert.Contains("YouLeOrder Completed(" + id + ")执行成功!|", run.Log);
        }

        [Fact]
        public void YouLeCancelLogsTheCancelYouLeRefused()
        {
            // Status I: cancelled in the ERP.
            string deal = NewDeal(), id = ErpOrder("ULECHINA", deal, "I");
            // Return code 0001 is a refusal.
            Answer(Ule, "/api/merchant/orderTradeCancel.do", "_", "{\"returnCode\":\"0001\",\"returnMessage\":\"签名错误\"}");

            JobRun run = Run("YouLe", "Order", "Cancel", id);

            Done(run);
            Assert.Contains("orderNumber=" + deal, (string)run.Calls.Single()["query"]);
            // The refusal message is logged and the row ends with "|F".
            Assert.Contains(run.Log, l => l.Contains("签名错误") && l.EndsWith("|F"));
        }

        [Fact]
        public void YouLeRefundReadsTheRefundRequests()
        {
            // One refund request with empty fields.
            Answer(Ule, "/api/merchant/orderRefundsGet.do", "_", "{\"returnCode\":\"0000\",\"getReturnOrders\":{\"total_results\":\"1\",\"returnOrder\":[{\"orderNumber\":\"1\","
                + "\"approvedDate\":\"\",\"approvedCode\":\"\",\"reasonCode\":\"\",\"requestCode\":\"\",\"remark\":\"\"}]}}");

            JobRun run = Run("YouLe", "Order", "Refund");

            Done(run);
            // Two calls; the second reads page 1.
            Assert.Equal(2, run.Calls.Count);
            Assert.Contains("pageNo=1", (string)run.Calls[1]["query"]);
        }

        [Fact]
        public void YouLeVerifyOrderSavesTheStatusOnTheOrdersPage()
        {
            string deal = NewDeal(), id = NewCode("GIOCN", 11);
            // The login path has a double slash, matching what the job posts; the redirect carries
            // the session in its path.
            Answer("merchant2.ule.tom.com", "//seller/validateLogin.do", "_", Redirect("http://merchant2.ule.tom.com/seller/index.do;jsessionid=A1B2"));
            Answer("merchant2.ule.tom.com", "/seller/index.do;jsessionid=A1B2", "_", "<html>欢迎</html>");
            Answer("merchant2.ule.tom.com", "/checkout/checkout/sellerOrderInfo.do", "_",
                "<html>\n<span class=\"cdr\">已</span ><span>签收</span>\n<table><tr><td>签收时间：</td><td>2026-12-02 10:00</td></tr></table></html>");

            JobRun run = Run("YouLe", "Order", "VerifyOrder", id + "_" + deal);

            Done(run);
            // The login form posts the e-mail and the password hash.
            Assert.Equal("userEmail=YOUR_USER_EMAIL&passwd=YOUR_PASSWORD_HASH", (string)run.Calls[0]["body"]);
            // The back office's page is read in the session of a login.
            Assert.Equal(new[] { "//seller/validateLogin.do", "/seller/index.do;jsessionid=A1B2", "/checkout/checkout/sellerOrderInfo.do" }, run.Calls.Select(c => (string)c["path"]));
            // The detail page is asked for by the deal number.
            Assert.Equal("orderid=" + deal, (string)run.Calls[2]["query"]);
            // Saved: ERP id, joined status and time.
            Assert.Equal(new object[] { id, "已签收", "2026-12-02 10:00" }, Rows("select eshopid, status, statustime from um_mallorderstatus where site = 'YOULE' and mallorderid = @d", "@d", deal).Rows[0].ItemArray);
        }

        [Fact]
        public void YouLeOnSaleDownLoadStopsWhenTheLoginIsNotTaken()
        {
            // No redirect: the login fails.
            Answer("merchant2.ule.tom.com", "//seller/validateLogin.do", "_", "<html>登录</html>");

            JobRun run = Run("YouLe", "OnSale", "DownLoad");

            Done(run);
            // Only the login call is made.
            Assert.Single(run.Calls);
            // This job posts its own user name.
            Assert.Equal("userEmail=demo_merchant&passwd=YOUR_PASSWORD", (string)run.Calls[0]["body"]);
            // The failure is logged with F, yet the job ends with "Y".
            Assert.Contains("YouLe后台登录失败|F", run.Log);
        }

        [Fact]
        public void YouLeOnSaleDownLoadTagsTheListedSkusKeepsTheirStylesPriceAndUntagsWhatTheMallHasNot()
        {
            // gone is tagged on channel 5 with price 99.
            string seller = "merchant2.ule.tom.com", style = NewCode("S", 10), gone = NewCode("S", 10);
            Exec("insert into um_tagsale (channel, skuid, tag) values ('5', @k, 'SLTAG')", "@k", gone + "0101");
            Exec("insert into um_onsaleprice (site, styleid, price) values ('YOULE', @s, '99')", "@s", gone);
            // The back office lets a login in by sending it on to a page of its session.
            Answer(seller, "//seller/validateLogin.do", "_", Redirect("http://merchant2.ule.tom.com/seller/index.do;jsessionid=A1B2"));
            Answer(seller, "/seller/index.do;jsessionid=A1B2", "_", "<html>欢迎</html>");
            string list = "<div>共 1 页</div><table>\n<tbody><tr><td >1</td><td ><a href=\"http://merchant2.ule.tom.com/mitem/itemView.do?id=7\" target=\"_blank\">T恤</a></td><td >x</td>"
                + "<!-- <td >x</td> --><td >" + style + "0101</td><td >x</td><td >x</td><td >x</td><td >x</td><td class=\"s\">出售中</td><td class=\"o\"></td></tr></tbody>\n</table>";
            // Search answers in turn: the list twice, then "没有符合条件的商品".
            Answer(seller, "/mitem/merchantItemSearch.do", "searchItemList", list, list, "<p>没有符合条件的商品</p>");
            // The item page gives the price 159.00.
            Answer(seller, "/mitem/itemView.do", "_", "<span class=\"totalPrice bigNum red\">159.00</span>");

            JobRun run = Run("YouLe", "OnSale", "DownLoad");

            Done(run);
            // The listed SKU is tagged and gone's tag is removed.
            Assert.Equal(new object[] { 1L, 0L }, new[] { style + "0101", gone + "0101" }.Select(k => Scalar("select count(*) from um_tagsale where channel = '5' and skuid = @k", "@k", k)).ToArray());
            // The listed style gets 159.00 with Y; gone keeps 99 with N.
            Assert.Equal(new object[] { "159.00Y", "99N" }, new[] { style, gone }.Select(s => Scalar("select price || status from um_onsaleprice where site = 'YOULE' and styleid = @s", "@s", s)).ToArray());
            // The last search asked for gone's SKU before untagging it.
            Assert.Contains("&sku=" + gone + "0101&", (string)run.CallsTo("searchItemList").Last()["query"]);
        }

        #endregion
    }
}
