/*
 * Runs the VANCLSOP, OKBUYSOP and WEIKEDUO jobs by name through Run and checks what they do with
 * the answers registered beforehand with Answer. Each test first seeds tables with Exec or the
 * helpers NewSku and ErpOrder, then registers the replies that each host and path give in turn.
 * After the run it checks the recorded calls (host, path, body), the log, the mails and the rows
 * written. Answers must be registered before Run is called. Helpers under each heading build reply
 * bodies in that mall's wire format and decode what the job sent.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of VANCLSOP, OKBUYSOP and WEIKEDUO, run from the start against the stand-ins.
    /// </summary>
    public class VanclOkbuyWeikeduoJobTests
    {
        // A SKU (15 characters) of a new style with a tag price.
        private static string NewSku()
        {
            // NewCode("A", 14) gives the 15-character SKU the comment promises: characters 0–10
            // are the style, 11–12 the colour and 13–14 the size, which is how the Substring calls
            // below slice it.
            string sku = NewCode("A", 14);
            // The style row gets a tag price of 99 so orders can be saved against it; it must
            // exist before the esskun row that names the style.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            // Status 'A' on the SKU row, with style, colour and size all cut from the one code,
            // lets order lines that carry this SKU match an existing item.
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            return sku;
        }

        // An ERP order of the mall (CFROM) for its mall code (CREFE), with its status, courier (SLEND), express number and more properties.
        private static string ErpOrder(string mall, string code, string status, string expressNo, params string[] props)
        {
            // A fresh id per call keeps tests from seeing each other's orders; the express number
            // goes to ohtinv and may be null.
            string id = NewCode("GIOCN", 9);
            // The header is stamped with now(), so jobs that look for recent orders can find it.
            Exec("insert into esordh (ohtxnt, ohstat, ohmakt, ohtinv, ohcdat) values (@id, @s, 'CN', @no, now())", "@id", id, "@s", status, "@no", expressNo);
            // The three fixed pairs come first: CFROM names the mall, CREFE holds the mall's code,
            // and SLEND defaults to SFE. Extra props are appended after them, so a later pair adds
            // another row; it does not replace one.
            props = new[] { "CFROM", mall, "CREFE", code, "SLEND", "SFE" }.Concat(props).ToArray();
            // Props are read as name/value pairs, so an odd count would index past the end on the
            // last name.
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        // The ERP order made for the mall's order.
        private static string OrderOf(string mall, string code)
        {
            // Returns the id of the ERP order made for the mall's code; the tests check
            // Assert.Empty on it, so no order shows as an empty string.
            return Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(mall, code);
        }

        // The form fields that a host got on a path, one string a call.
        private static string[] Sent(JobRun run, string host, string path)
        {
            // Only calls whose host and path both match are kept, in the order they were made, so
            // index 0 is the first such call.
            return run.Calls.Where(c => (string)c["host"] == host && (string)c["path"] == path)
                .Select(c => Uri.UnescapeDataString(c["body"].ToString().Replace('+', ' '))).ToArray();
        }

        // ---- VANCLSOP ----

        // A value as VANCLSOP's services give and take it (DES under the shop's key), and back.
        private static string E(string s) { return Tools.Instance.Encode(s, VANCL.VANCLSOPSetting.Key, VANCL.VANCLSOPSetting.IV); }
        /// <summary>
        /// D reverses E with the same Key and IV; the stock tests use it to read the xmldata the
        /// job sent.
        /// </summary>
        private static string D(string s) { return Tools.Instance.DesDecode(s, VANCL.VANCLSOPSetting.Key, VANCL.VANCLSOPSetting.IV); }

        // The stock service's answer (its own namespace and result element).
        private static void Storage(string result)
        {
            // The result string is XML-escaped so the whole result document travels as text inside
            // StorageSyncResure, as the stock service returns it.
            Answer("127.0.0.1", "/UnionMallSync/VjiaUploadInvy3/StorageSyncService", "_", Soap("<StorageSyncResponse xmlns=\"http://mock.interface.optimus.insyn.acsi.synacorp.com/\"><StorageSyncResure>"
                + System.Security.SecurityElement.Escape(result) + "</StorageSyncResure></StorageSyncResponse>"));
        }

        // The stock that the run's one stock sync sent (its xmldata, decoded).
        private static string StockSent(JobRun run)
        {
            // Single() makes the run's call count part of the check: a run with zero calls or with
            // two throws here. The non-greedy match takes the first xmldata element.
            return D(System.Text.RegularExpressions.Regex.Match((string)run.Calls.Single()["body"], "<xmldata>(.*?)</xmldata>").Groups[1].Value);
        }

        [Fact]
        public void VanclUpdateOnhandOfAStyleSendsTheStockOfItsSkus()
        {
            string style = NewCode("S", 10);
            // Two SKUs of one style with onhand 6 and 1. The codes are the style plus colour and
            // size, e.g. style + "0501".
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@s || '0501', @s, '05', '01', 6), (@s || '0502', @s, '05', '02', 1)", "@s", style);
            Storage("<result><resultcode>0</resultcode></result>");

            // The style is the job's argument; every SKU row of that style is synced in one call.
            JobRun run = Run("VANCLSOP", "Product", "UpdateOnhand", style);

            Assert.Equal("Y", run.Status);
            // Traced from the seeds: the SKU sent is the style's first 8 characters plus colour
            // and size, and the stock is onhand less 2, floored at zero. So 6 gives 4 and 1 gives
            // 0, with pairs joined by '|'.
            Assert.Equal(style.Substring(0, 8) + "0501,4|" + style.Substring(0, 8) + "0502,0", StockSent(run));
            // The body also carries the shop's SupplierId.
            Assert.Contains(">" + VANCL.VANCLSOPSetting.SupplierId + "</supplierId>", (string)run.Calls.Single()["body"]);
            // One inventory-log row per SKU, on channel 31, marked 'Y' after result code 0.
            Assert.Equal(2L, Scalar("select count(*) from um_invylog where channel = 31 and skun like @s || '%' and status = 'Y'", "@s", style));
        }

        [Fact]
        public void VanclUpdateSkuInvySendsOneSkusStockAndMailsARefusal()
        {
            // Two SKUs share the style, but only sku is named to the job.
            string style = NewCode("S", 10), sku = style + "0501";
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '05', '01', 9), (@s || '0502', @s, '05', '02', 1)", "@k", sku, "@s", style);
            // Result code 1 with a message is a refusal from the stock service.
            Storage("<result><resultcode>1</resultcode><resultmsg>失败</resultmsg></result>");

            JobRun run = Run("VANCLSOP", "Product", "UpdateSkuInvy", sku);

            // The run still ends 'Y' after a refusal; the refusal shows only in the log row and
            // the mail.
            Assert.Equal("Y", run.Status);
            // Only the named SKU is sent: onhand 9 less 2 gives 7, and the sibling with onhand 1
            // is left out.
            Assert.Equal(style.Substring(0, 8) + "0501,7", StockSent(run));
            // The refusal marks that SKU's log row 'F'.
            Assert.Equal("F", Scalar("select status from um_invylog where channel = 31 and skun = @k", "@k", sku));
            Assert.Contains(run.Mails, m => m.StartsWith("VANCLSOP同步库存错误信息\n"));
        }

        [Fact]
        public void VanclUpdateStyleInvySendsTheStockOfTwentySkusInCallsOfNineteen()
        {
            string style = NewCode("S", 10);
            // Twenty SKUs, sizes 01–20, each with onhand n + 2, so the stock expected for size n
            // is n.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) select @s || '05' || lpad(n::text, 2, '0'), @s, '05', lpad(n::text, 2, '0'), n + 2 from generate_series(1, 20) n", "@s", style);
            Storage("<result><resultcode>0</resultcode></result>");

            JobRun run = Run("VANCLSOP", "Product", "UpdateStyleInvy", style);

            Assert.Equal("Y", run.Status);
            // One decoded payload per call, in call order, so the split into batches can be
            // compared.
            string[] sent = run.Calls.Select(c => D(System.Text.RegularExpressions.Regex.Match((string)c["body"], "<xmldata>(.*?)</xmldata>").Groups[1].Value)).ToArray();
            // Sizes 1–19 go in the first call joined by '|', and size 20 (onhand 22, sent 20) goes
            // alone in a second call.
            Assert.Equal(new[] { string.Join("|", Enumerable.Range(1, 19).Select(n => style.Substring(0, 8) + "05" + n.ToString("00") + "," + n)), style.Substring(0, 8) + "0520,20" }, sent);
            // All twenty SKUs are logged 'Y', across both calls.
            Assert.Equal(20L, Scalar("select count(*) from um_invylog where channel = 31 and skun like @s || '%' and status = 'Y'", "@s", style));
        }

        // The answers of a Vjia SOAP service (the mall's services), one a call in turn.
        private static void Svc(string service, string op, params string[] results)
        {
            // Each result becomes <op>Response/<op>Result with the result XML-escaped, so a
            // service's nth call gets the nth string.
            Answer("127.0.0.1", "/UnionMallSync/" + service, op, results.Select(r => Soap("<" + op + "Response xmlns=\"http://tempuri.org/\"><" + op + "Result>"
                + System.Security.SecurityElement.Escape(r) + "</" + op + "Result></" + op + "Response>")).ToArray());
        }

        // <tag>value</tag> for each pair.
        private static string X(params string[] pairs)
        {
            // Pairs are read two at a time, and pairs.Length / 2 drops an odd trailing name;
            // X("a", "1", "b", "2") gives "<a>1</a><b>2</b>".
            return string.Concat(Enumerable.Range(0, pairs.Length / 2).Select(i => "<" + pairs[2 * i] + ">" + pairs[2 * i + 1] + "</" + pairs[2 * i] + ">"));
        }

        // A service's answer: its result code and detail.
        private static string Result(string code, string detail)
        {
            // The detail is put in unescaped so it can hold nested elements such as orderlist or
            // order.
            return "<result>" + X("resultcode", code) + "<resultdetail>" + detail + "</resultdetail></result>";
        }

        // A page of the mall's orders (GetOrderByTime), then none.
        private static void VanclOrders(params string[] codes)
        {
            // The first call gets result code 0 with one order per code, each orderid and status
            // encoded with E; the second call gets code 1 with an empty detail.
            Svc("VjiaGetOrder/GetOrderService", "GetOrderByTime", Result("0", "<orderlist>" + string.Concat(codes.Select(c => "<order>" + X("orderid", E(c), "orderstatusname", E("待发货")) + "</order>"))
                + "</orderlist>"), Result("1", ""));
        }

        // The detail of a mall order (GetFormCodeInfo): two of the SKU at 89, no invoice; the details given before it first.
        private static void VanclDetail(string sku, string status = "待发货", params string[] before)
        {
            // The details in before are answered first and the built one last, so with one bad
            // detail the second GetFormCodeInfo call gets the good one. Every field value goes
            // through E, as the mall sends them.
            Svc("VjiaGetOrder/GetOrderService", "GetFormCodeInfo", before.Concat(new[] { Result("0", "<order>" + X("username", E("张三"), "transferprice", E("10"), "totalprice", E("178"), "unpaidprice", E("0"),
                "orderdistributetime", E(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), "comment", E(""), "paymenttype", E("在线支付"), "userphone", E("13800000000"), "usertel", E(""),
                "postalcode", E("200000"), "address", E("上海（1）上海市（2）黄浦区（3）某路1号"), "areaid", E("0"), "needinvoice", E("false"), "orderstatusname", E(status),
                "companyname", E("顺丰速运"), "dispatchno", E("SF300")) + "<orderdetail>" + X("sku", E("SK"), "barcode", E(sku), "qty", E("2"), "price", E("89"), "productname", E("T恤")) + "</orderdetail></order>") }).ToArray());
        }

        [Fact]
        public void VanclDownloadSavesTheNewOrders()
        {
            // The mall code and a SKU with its style row, so the saved order has a real line.
            string code = NewCode("VC"), sku = NewSku();
            VanclOrders(code);
            VanclDetail(sku);

            // Download lists orders and then fetches each order's detail, consuming the answers
            // registered above in turn.
            JobRun run = Run("VANCLSOP", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = OrderOf("VANCLSOP", code);
            // One order line: the SKU, qty 2 and unit price 89, all taken from the detail.
            Assert.Equal(new object[] { sku, 2, 89m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // The customer is derived from the detail's userphone.
            Assert.Equal("13800000000@selbevo.com", Scalar("select ohcust from esordh where ohtxnt = @id", "@id", id));
            // The last order-list query of the run carries CANCELED.
            Assert.Contains(">CANCELED<", (string)run.CallsTo("GetOrderByTime").Last()["body"]);
        }

        [Fact]
        public void VanclDownloadGoesOnAfterAnOrderWhoseDetailCannotBeRead()
        {
            // bad is listed before code, so its detail request is the first one and gets the
            // unreadable detail.
            string bad = NewCode("VC"), code = NewCode("VC"), sku = NewSku();
            VanclOrders(bad, code);
            // The first detail has a non-numeric transferprice and lacks most fields; the second
            // is the good one for code.
            VanclDetail(sku, "待发货", Result("0", "<order>" + X("username", E("李四"), "transferprice", E("十元")) + "</order>"));

            JobRun run = Run("VANCLSOP", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // No order is made for the unreadable detail, yet the next order is still saved and
            // the run ends 'Y'.
            Assert.Empty(OrderOf("VANCLSOP", bad));
            Assert.Equal(sku, Scalar("select odskun from esordd where odtxnt = @id", "@id", OrderOf("VANCLSOP", code)));
            Assert.Contains(">CANCELED<", (string)run.CallsTo("GetOrderByTime").Last()["body"]);
        }

        [Fact]
        public void VanclDownLoadTradeDetailSavesTheOrderAndClosesItWhenItNeedsNoInvoice()
        {
            string code = NewCode("VC"), sku = NewSku();
            // No order list is registered: DownLoadTradeDetail fetches one detail for the code it
            // is given.
            VanclDetail(sku);

            JobRun run = Run("VANCLSOP", "Order", "DownLoadTradeDetail", code);

            Assert.Equal("Y", run.Status);
            Assert.Equal(sku, Scalar("select odskun from esordd where odtxnt = @id", "@id", OrderOf("VANCLSOP", code)));
            // With needinvoice false the order also gets a vjcloseorder row with these stat and
            // result values.
            Assert.Equal(new object[] { "处理完成", "已处理" }, Rows("select stat, result from vjcloseorder where site = 'VANCLSOP' and dealcode = @c", "@c", code).Rows[0].ItemArray);
            // The code is sent encoded with E and XML-escaped as it appears in the SOAP body.
            Assert.Contains(System.Security.SecurityElement.Escape(E(code)), (string)run.CallsTo("GetFormCodeInfo").Single()["body"]);
        }

        [Fact]
        public void VanclDownLoadTradeDetailOfASavedOrderSavesNoOther()
        {
            string code = NewCode("VC");
            // An order already exists for the code, with status B and no express number.
            ErpOrder("VANCLSOP", code, "B", null);
            VanclDetail(NewSku());

            JobRun run = Run("VANCLSOP", "Order", "DownLoadTradeDetail", code);

            Assert.Equal("Y", run.Status);
            // Still exactly one CREFE row holds the code, so no second order was made.
            Assert.Equal(1L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @c", "@c", code));
            // No close row either, since nothing new was saved.
            Assert.Empty(Rows("select 1 from vjcloseorder where dealcode = @c", "@c", code).Rows);
        }

        [Fact]
        public void VanclCompletedConfirmsTheShipmentToTheMall()
        {
            // A shipped order (status 'Y') with express number SF100 and the default SLEND of SFE.
            string code = NewCode("VC"), id = ErpOrder("VANCLSOP", code, "Y", "SF100");
            Svc("VjiaSendGoods/SupplierSendGoodsConfirm", "SendGoodsConfirm", Result("0", ""));

            JobRun run = Run("VANCLSOP", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            // Exactly one confirmation call is expected.
            string body = (string)run.CallsTo("SendGoodsConfirm").Single()["body"];
            Assert.Contains(System.Security.SecurityElement.Escape(E(code)), body);
            // The courier name sent is the one that goes with SLEND SFE.
            Assert.Contains(">顺丰速运<", body);
            Assert.Contains(">SF100<", body);
        }

        [Fact]
        public void VanclGetReturnOrderSavesTheMallsReturnsAndExchanges()
        {
            string code = NewCode("VC");
            // One order with two accepts; the direction value of each accept decides the kind of
            // row saved.
            Svc("VjiaReturnOrder/GetReTurnFormInfoService", "GetReturnFormInfoBysupplierID", Result("0", X("allordernum", "1") + "<order>" + X("orderid", E(code))
                + "<accept>" + X("acceptid", E("AC1")) + "<acceptdetail>" + X("direction", E("退回商品"), "reason", E("尺码不合")) + "</acceptdetail></accept>"
                + "<accept>" + X("acceptid", E("AC2")) + "<acceptdetail>" + X("direction", E("换出商品"), "reason", E("换色")) + "</acceptdetail></accept></order>"));

            JobRun run = Run("VANCLSOP", "Order", "GetReturnOrder");

            Assert.Equal("Y", run.Status);
            // The first direction value gives rtype 'R'.
            Assert.Equal("R", Scalar("select rtype from vjexchange where site = 'VANCLSOP' and oldcode = @c and acceptid = 'AC1'", "@c", code));
            // The second gives rtype 'C'.
            Assert.Equal("C", Scalar("select rtype from vjexchange where site = 'VANCLSOP' and oldcode = @c and acceptid = 'AC2'", "@c", code));
        }

        [Fact]
        public void VanclSaveSendOrderKeepsTheDeliveryStateOfTheOrders()
        {
            string code = NewCode("VC");
            VanclOrders(code);
            // Only the status and dispatch fields of the detail matter here, so the SKU "A" has no
            // style row.
            VanclDetail("A", "配送在途");

            // "SE" is the job's argument.
            JobRun run = Run("VANCLSOP", "Order", "SaveSendOrder", "SE");

            Assert.Equal("Y", run.Status);
            // The delivery state, dispatch number and company name of the detail are kept in
            // vjexpress.
            Assert.Equal(new object[] { "配送在途", "SF300", "顺丰速运" }, Rows("select stat, expressno, company from vjexpress where site = 'VANCLSOP' and dealcode = @c", "@c", code).Rows[0].ItemArray);
            // The argument goes out in the first order-list query.
            Assert.Contains(">SE<", (string)run.CallsTo("GetOrderByTime")[0]["body"]);
        }

        // ---- OKBUYSOP ----

        private const string OkbuyHost = "platform.velretra.com";

        // The supplier api's answers to a path, in turn: each the result (JSON) signed under a storefront's key
        // (the main one's unless TELDATIX's is given), or null: a refusal (ErrorCode 1, unsigned).
        private static void Okbuy(string path, bool teldatix, params string[] results)
        {
            // Each result gets its own SignDate, taken when the answer is built.
            Answer(OkbuyHost, "/supplier/api/" + path, "_", results.Select(r => {
                string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // A null result gives ErrorCode 1 with an empty Result and Sign.
                if (r == null)
                    return "{\"ErrorCode\":\"1\",\"SignDate\":\"" + date + "\",\"Result\":\"\",\"Sign\":\"\"}";
                // The signing key is chosen per call: the TELDATIX key when teldatix is set, the
                // GIO key otherwise.
                System.Security.Cryptography.HMACMD5 hmac = new System.Security.Cryptography.HMACMD5(System.Text.Encoding.UTF8.GetBytes(teldatix ? OKBUYSOP.OKBUYSOPSetting.TELDATIXSign_key : OKBUYSOP.OKBUYSOPSetting.GIOSign_key));
                // The sign is HMAC-MD5 over "SignDate=<date>,Result=<result>" in UTF-8, written as
                // lowercase hex; the job must recompute the same string to accept the answer.
                string sign = string.Concat(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes("SignDate=" + date + ",Result=" + r)).Select(b => b.ToString("x2")));
                // Built with JObject so the result JSON is escaped into the Result string
                // property.
                return new Newtonsoft.Json.Linq.JObject(new Newtonsoft.Json.Linq.JProperty("ErrorCode", "0"), new Newtonsoft.Json.Linq.JProperty("SignDate", date),
                    new Newtonsoft.Json.Linq.JProperty("Result", r), new Newtonsoft.Json.Linq.JProperty("Sign", sign)).ToString();
            }).ToArray());
        }

        // The detail of an order: paid or not, two of the SKU (lines at 100 and 78), total 188 less 10 added.
        private static string OkbuyOrder(string code, string sku, string paid = "1")
        {
            // Traced: the product lines add up to 100 + 78 = 178, and the total of 188 less the 10
            // in AddPr is also 178. IsPaid is taken from paid.
            return "{\"OrderList\":[{\"OrderCode\":\"" + code + "\",\"IsPaid\":\"" + paid + "\",\"AddressName\":\"张三\",\"PhoneNumber\":\"13800000000\",\"OrderDate\":\"2026-12-01 10:00:00\","
                + "\"PayDT\":\"2026-12-01 10:05:00\",\"ZipCode\":\"518000\",\"Address\":\"科技路1号\",\"AddressCity\":\"深圳市\",\"AddressProvince\":\"广东省\",\"AddressArea\":\"南山区\","
                + "\"TotalAmount\":\"188\",\"AddPr\":\"10\",\"Products\":[{\"BarCode\":\"" + sku + "\",\"Number\":\"1\",\"TruePrice\":\"100\"},{\"BarCode\":\"" + sku + "\",\"Number\":\"1\",\"TruePrice\":\"78\"}]}]}";
        }

        // The Request (JSON) that the run's calls to a path sent, one a call.
        private static Newtonsoft.Json.Linq.JObject[] OkbuySent(JobRun run, string path)
        {
            // The body is a form whose Request field holds the JSON; calls are kept in call order.
            return run.Calls.Where(c => (string)c["path"] == "/supplier/api/" + path).Select(c => Newtonsoft.Json.Linq.JObject.Parse(
                System.Web.HttpUtility.ParseQueryString((string)c["body"])["Request"])).ToArray();
        }

        [Fact]
        public void OkbuyDownloadSavesTheUndeliveredOrders()
        {
            string code = NewCode("OK", 10), sku = NewSku();
            // One page (PageCount 1) listing only the new code.
            string list = "{\"PageCount\":\"1\",\"OrderList\":[{\"OrderCode\":\"" + code + "\"}]}";
            // The same page answers the first two list calls; a third call gets a refusal.
            Okbuy("undeliveredorder", false, list, list, null);
            Okbuy("getOdrDetailInfo", false, OkbuyOrder(code, sku));
            // The cross-category list call is refused.
            Okbuy("getDiffCatsOdrLists", false, (string)null);

            JobRun run = Run("OKBUYSOP", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = OrderOf("OKBUYSOP", code);
            // The header amount is 178, the 188 total less the 10 in AddPr.
            Assert.Equal(178m, Scalar("select ohtamt from esordh where ohtxnt = @id", "@id", id));
            // Both lines of the same barcode are merged into one row: qty 2 at 178 / 2 = 89.
            Assert.Equal(new object[] { sku, 2, 89m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal(code, (string)OkbuySent(run, "getOdrDetailInfo").Single()["OrderCode"]);
            // The first cross-category call asks for OrderStatus "2".
            Assert.Equal("2", (string)OkbuySent(run, "getDiffCatsOdrLists")[0]["OrderStatus"]);
            // The log reports zero waiting when that call is refused.
            Assert.Contains("BSX等待拉单数量:0|", run.Log);
        }

        [Fact]
        public void OkbuyDownloadGoesOnAfterAnOrderWhoseDetailHasNoOrderList()
        {
            string bad = NewCode("OK", 10), code = NewCode("OK", 10);
            // bad comes first, so its detail request gets "{}", which has no OrderList.
            string list = "{\"PageCount\":\"1\",\"OrderList\":[{\"OrderCode\":\"" + bad + "\"},{\"OrderCode\":\"" + code + "\"}]}";
            Okbuy("undeliveredorder", false, list, list, null);
            Okbuy("getOdrDetailInfo", false, "{}", OkbuyOrder(code, NewSku()));
            Okbuy("getDiffCatsOdrLists", false, (string)null);

            JobRun run = Run("OKBUYSOP", "Order", "Download");

            // The order after the one without a list is still saved.
            Assert.NotEmpty(OrderOf("OKBUYSOP", code));
            Assert.Contains("BSX等待拉单数量:0|", run.Log);
        }

        [Fact]
        public void OkbuySaveOrderDetailOfAnUnpaidOrderMailsAndSavesNothing()
        {
            string code = NewCode("OK", 10);
            // IsPaid "0" marks the order unpaid.
            Okbuy("getOdrDetailInfo", false, OkbuyOrder(code, NewSku(), "0"));

            JobRun run = Run("OKBUYSOP", "Order", "SaveOrderDetail", code);

            Assert.Equal("Y", run.Status);
            Assert.Empty(OrderOf("OKBUYSOP", code));
            // The mail names the code and gives the unpaid message; no order is made.
            Assert.Contains(run.Mails, m => m.StartsWith("OKBUYSOP拉单出错\n") && m.Contains("该订单还没有支付") && m.Contains(code));
        }

        [Fact]
        public void OkbuySaveOrderDetailTELDATIXSavesTheOrderOfTheSecondStorefront()
        {
            string code = NewCode("OK", 10), sku = NewSku();
            // Answers are signed with the TELDATIX key, as that storefront's job expects.
            Okbuy("getOdrDetailInfo", true, OkbuyOrder(code, sku));

            JobRun run = Run("OKBUYSOP", "Order", "SaveOrderDetailTELDATIX", code);

            Assert.Equal("Y", run.Status);
            string id = OrderOf("OKBUYSOP", code);
            Assert.Equal(sku, Scalar("select odskun from esordd where odtxnt = @id", "@id", id));
            // Orders of this storefront carry SFROM OKBUYSOPBSX.
            Assert.Equal("OKBUYSOPBSX", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SFROM'", "@id", id));
            // The single call is made under the TELDATIX UserId.
            Assert.Contains("UserId=" + OKBUYSOP.OKBUYSOPSetting.TELDATIXPid, Uri.UnescapeDataString((string)run.Calls.Single()["body"]));
        }

        [Fact]
        public void OkbuyCompletedConfirmsTheDeliveryOfTheItems()
        {
            // SFROM OKBUYSOPBSX ties the order to the second storefront, so both answers below are
            // signed with its key.
            string code = NewCode("OK", 10), sku = NewSku(), id = ErpOrder("OKBUYSOP", code, "Y", "SF1234567890", "SFROM", "OKBUYSOPBSX");
            Okbuy("getOdrDetailInfo", true, OkbuyOrder(code, sku));
            Okbuy("confirmdelivery", true, "{\"Result\":\"1\"}");

            JobRun run = Run("OKBUYSOP", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            Newtonsoft.Json.Linq.JObject sent = OkbuySent(run, "confirmdelivery").Single();
            Assert.Equal(code, (string)sent["OrderCode"]);
            // BarCode maps each SKU to its count: the two lines of 1 add up to 2.
            Assert.Equal(2, (int)sent["BarCode"][sku]);
            // The carrier name comes from SLEND SFE.
            Assert.Equal("顺丰", (string)sent["DeliveryCorpName"]);
            Assert.Equal("SF1234567890", (string)sent["DeliverySheetCode"]);
            Assert.Contains("标记发货成功|", run.Log);
        }

        [Fact]
        public void OkbuyCompletedNamesYundaForATrackingNumberOf13DigitsStartingWith1201()
        {
            // A 13-digit tracking number starting with 1201.
            string code = NewCode("OK", 10), sku = NewSku(), id = ErpOrder("OKBUYSOP", code, "Y", "1201234567890", "SFROM", "OKBUYSOPBSX");
            // No shipping method on the order: the carrier is told from the tracking number.
            Exec("delete from esordi where oitxnt = @id and oiprop = 'SLEND'", "@id", id);
            Okbuy("getOdrDetailInfo", true, OkbuyOrder(code, sku));
            Okbuy("confirmdelivery", true, "{\"Result\":\"1\"}");

            JobRun run = Run("OKBUYSOP", "Order", "Completed", id);

            // Without SLEND the carrier is told from the number's form.
            Assert.Equal("韵达", (string)OkbuySent(run, "confirmdelivery").Single()["DeliveryCorpName"]);
        }

        [Fact]
        public void OkbuyReCompletedConfirmsTheDeliveryOfTheShippedUndeliveredOrders()
        {
            // No SFROM, so this is a main-storefront order and the answers use the main key.
            string code = NewCode("OK", 10), id = ErpOrder("OKBUYSOP", code, "Y", "SF1234567890");
            string list = "{\"PageCount\":\"1\",\"OrderList\":[{\"OrderCode\":\"" + code + "\"}]}";
            // The list calls are answered as in the download tests: the same page twice, then a
            // refusal.
            Okbuy("undeliveredorder", false, list, list, null);
            Okbuy("getOdrDetailInfo", false, OkbuyOrder(code, NewSku()));
            Okbuy("confirmdelivery", false, "{\"Result\":\"1\"}");

            // "x" is a placeholder argument; the orders come from the undelivered list.
            JobRun run = Run("OKBUYSOP", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            Assert.Equal(code, (string)OkbuySent(run, "confirmdelivery").Single()["OrderCode"]);
            // The log ends with the order id once its delivery is confirmed.
            Assert.Contains("OKBUYSOP发货程序结束:" + id + "|", run.Log);
        }

        // ---- WEIKEDUO ----

        private const string Weigou = "api.weigou.qq.com", DealList = "/wgwdeal/wgQueryDealList.xhtml", Mark = "/wgwdeal/wgMarkShipping.xhtml";

        // A page of deals that the deal list gives.
        private static string Page(params string[] deals)
        {
            // Each deal is an o2ODealBean; fees are in cents, so 18800 is 188.00.
            return "<r><errorCode>0</errorCode><dealList><dealListVo>" + string.Concat(deals.Select(d => "<o2ODealBean><dealCode>" + d
                + "</dealCode><receiver><name>张三</name></receiver><buyerUin>10001</buyerUin><logistics><mailFee>1000</mailFee></logistics><dealPayFeeTotal>18800</dealPayFeeTotal>"
                + "<disCreateTime>2026-12-01 10:00:00</disCreateTime></o2ODealBean>")) + "</dealListVo></dealList></r>";
        }

        // A page of deals that the deal list gives, then an empty page.
        private static void Deals(params string[] deals)
        {
            // A page with the deals, then an empty page.
            Answer(Weigou, DealList, "_", Page(deals), Page());
        }

        // The detail of a deal in a state: two of the SKU at 89.00, paid 188.00 by Tenpay, a discount when given.
        private static void DealDetail(string state, string sku, string discount = "")
        {
            // Amounts are in cents: price 8900 is 89.00 and shipFee 1000 is 10.00. discount is put
            // into discountFee as given, so "" leaves it empty.
            Answer(Weigou, "/wgwdeal/wgQueryDealDetail.xhtml", "_", "<r><errorCode>0</errorCode><dealDetail><dealState>" + state + "</dealState><buyerUin>10001</buyerUin>"
                + "<shipFee>1000</shipFee><disTotalPay>18800</disTotalPay><disDealGenTime>2026-12-01 10:00:00</disDealGenTime><buyerRemark>快点</buyerRemark><dealNote>好</dealNote>"
                + "<payType>1</payType><disDealPayTime>2026-12-01 10:05:00</disDealPayTime><shipTypeDesc>快递</shipTypeDesc><recv><name>张三</name>"
                + "<address>广东省 深圳市 南山区 科技路1号</address><recvInfo>张三 13800000000 科技路1号</recvInfo><mobile>13800000000</mobile><phone></phone><postCode>518000</postCode></recv>"
                + "<trades><tradeDetail><itemCode>I1</itemCode><stockLoCode>" + sku + "</stockLoCode><buyNum>2</buyNum><price>8900</price><tilte>T恤</tilte></tradeDetail></trades>"
                + "<dealPayFeeTotal>18800</dealPayFeeTotal><discountFee>" + discount + "</discountFee><commissionPayFee></commissionPayFee></dealDetail></r>");
        }

        [Fact]
        public void WeikeduoDownloadSavesTheWaitingDealAsAnErpOrder()
        {
            string deal = NewCode("W", 12), sku = NewSku();
            Deals(deal);
            // State 61 is the state the download saves.
            DealDetail("61", sku);

            JobRun run = Run("WEIKEDUO", "Order", "Download");

            Assert.Equal("Y", run.Status);
            string id = OrderOf("WEIKEDUO", deal);
            // The customer is derived from buyerUin 10001.
            Assert.Equal("10001@qq.com", Scalar("select ohcust from esordh where ohtxnt = @id", "@id", id));
            Assert.Equal(new object[] { sku, 2, 89m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // All deal-list calls, in call order.
            string[] lists = Sent(run, Weigou, DealList);
            Assert.Contains("dealState=61", lists[0]);
            Assert.Contains(lists, l => l.Contains("dealState=70"));
            // The list queries start with state 61, include 70, and end with 73.
            Assert.Contains("dealState=73", lists.Last());
        }

        [Fact]
        public void WeikeduoDownloadSavesTheDealsOfTheSecondPage()
        {
            string deal = NewCode("W", 12);
            // Three pages: another deal, then the tested deal, then an empty page.
            Answer(Weigou, DealList, "_", Page(NewCode("W", 12)), Page(deal), Page());
            DealDetail("61", NewSku());

            JobRun run = Run("WEIKEDUO", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The deal on the second page is saved, so paging goes past the first page.
            Assert.NotEmpty(OrderOf("WEIKEDUO", deal));
        }

        [Fact]
        public void WeikeduoSaveOrderOfADiscountedDealSavesNothing()
        {
            string deal = NewCode("W", 12);
            // A discountFee of -500 on the deal.
            DealDetail("61", NewSku(), "-500");

            JobRun run = Run("WEIKEDUO", "Order", "SaveOrder", deal);

            Assert.Equal("Y", run.Status);
            Assert.Empty(OrderOf("WEIKEDUO", deal));
            // The log holds this exact refusal line with the deal code and ends in F.
            Assert.Contains("微客多调用API失败错误信息：" + deal + ":订单存在优惠金额,请程序员核实销售是计算正确|F", run.Log);
        }

        [Fact]
        public void WeikeduoSaveOrderSavesOneDeal()
        {
            string deal = NewCode("W", 12), sku = NewSku();
            DealDetail("61", sku);

            JobRun run = Run("WEIKEDUO", "Order", "SaveOrder", deal);

            Assert.Equal("Y", run.Status);
            Assert.Equal(sku, Scalar("select odskun from esordd where odtxnt = @id", "@id", OrderOf("WEIKEDUO", deal)));
        }

        [Fact]
        public void WeikeduoCanclOrderCancelsTheOrderOfACancelledDeal()
        {
            // An ERP order with status B for a deal the list still returns.
            string deal = NewCode("W", 12), id = ErpOrder("WEIKEDUO", deal, "B", null);
            Deals(deal);

            JobRun run = Run("WEIKEDUO", "Order", "CanclOrder");

            Assert.Equal("Y", run.Status);
            // The order becomes 'I' and gets a CANCL property.
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.NotNull(Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CANCL'", "@id", id));
            // The first list query asks by creation time.
            Assert.Contains("timeType=CREATE", Sent(run, Weigou, DealList)[0]);
        }

        [Fact]
        public void WeikeduoCompletedMarksTheDealShipped()
        {
            string deal = NewCode("W", 12), id = ErpOrder("WEIKEDUO", deal, "Y", "SF1234567890");
            // Only the receiver info of the detail is used, so the SKU "X" needs no rows.
            DealDetail("61", "X");
            Answer(Weigou, Mark, "_", "<r><errorCode>0</errorCode></r>");

            JobRun run = Run("WEIKEDUO", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            string sent = Sent(run, Weigou, Mark).Single();
            Assert.Contains("dealCode=" + deal, sent);
            // The carrier comes from SLEND SFE.
            Assert.Contains("wuliuCompany=顺丰速运", sent);
            Assert.Contains("wuliuCode=SF1234567890", sent);
            // recvAddr is the detail's recvInfo.
            Assert.Contains("recvAddr=张三 13800000000 科技路1号", sent);
            Assert.Contains("发货成功:" + id + "|", run.Log);
        }

        [Fact]
        public void WeikeduoSendGoodOfAReturnOrderSendsNothing()
        {
            // The RETUN property with value R1 marks a return or exchange order.
            string id = ErpOrder("WEIKEDUO", NewCode("W", 12), "Y", "SF1", "RETUN", "R1");

            JobRun run = Run("WEIKEDUO", "Order", "sendGood", id);

            Assert.Equal("Y", run.Status);
            // No call is made for it at all.
            Assert.Empty(run.Calls);
            Assert.Contains("退换货单不执行发货:R1|", run.Log);
        }

        [Fact]
        public void WeikeduoReCompletedShipsTheShippedOrdersOfTheWaitingDeals()
        {
            // A shipped ERP order whose deal is in the waiting list.
            string deal = NewCode("W", 12), id = ErpOrder("WEIKEDUO", deal, "Y", "SF1234567890");
            Deals(deal);
            DealDetail("61", "X");
            Answer(Weigou, Mark, "_", "<r><errorCode>0</errorCode></r>");

            JobRun run = Run("WEIKEDUO", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            Assert.Contains("dealCode=" + deal, Sent(run, Weigou, Mark).Single());
            // Each shipped order is logged as 订单:<id>|.
            Assert.Contains("订单:" + id + "|", run.Log);
        }

        [Fact]
        public void WeikeduoGetStandCategorySavesTheNavigationTreeUnderItsParents()
        {
            string top = NewCode("8", 8), leaf = NewCode("7", 8);
            // Every answer lists one child; isClass "0" is a node with children, "1" a leaf.
            Func<string, string, string, string> node = (nid, name, isClass) => "{\"errorCode\":0,\"errorMessage\":\"\",\"childList\":[{\"navigationId\":\"" + nid
                + "\",\"navigationName\":\"" + name + "\",\"isClass\":\"" + isClass + "\",\"navProp\":\"\"}]}";
            // The first navigation call gets top and the second gets leaf.
            Answer("api.paipai.com", "/attr/getNavigationChildList.xhtml", "_", node(top, "女装", "0"), node(leaf, "连衣裙", "1"));

            JobRun run = Run("WEIKEDUO", "Category", "DownLoad");

            Assert.Equal("Y", run.Status);
            // The first call asks for navigationId 500788.
            Assert.Contains("navigationId=500788", Sent(run, "api.paipai.com", "/attr/getNavigationChildList.xhtml")[0]);
            DataTable saved = Rows("select categoryid, parentid from um_category where site = 'WEIKEDUO' and categorytype = 0 and categoryid in (@a, @b) order by categoryname", "@a", top, "@b", leaf);
            // top is saved with 500788 as parent, and leaf with top as parent.
            Assert.Equal(new object[] { top, "500788" }, saved.Rows[0].ItemArray);
            Assert.Equal(new object[] { leaf, top }, saved.Rows[1].ItemArray);
        }

        [Fact]
        public void WeikeduoGetStandCategoryAsksForEachCategorysChildrenOnce()
        {
            string top = NewCode("8", 8), mid = NewCode("7", 8), leaf = NewCode("6", 8);
            Func<string, string, string> node = (nid, isClass) => "{\"errorCode\":0,\"errorMessage\":\"\",\"childList\":[{\"navigationId\":\"" + nid
                + "\",\"navigationName\":\"类" + nid + "\",\"isClass\":\"" + isClass + "\",\"navProp\":\"\"}]}";
            // top and mid are not leaves; leaf is.
            Answer("api.paipai.com", "/attr/getNavigationChildList.xhtml", "_", node(top, "0"), node(mid, "0"), node(leaf, "1"));

            JobRun run = Run("WEIKEDUO", "Category", "GetStandCategory");

            Assert.Equal("Y", run.Status);
            // Children are asked for 500788, then top, then mid; the leaf is never asked.
            Assert.Equal(new[] { "500788", top, mid }, Sent(run, "api.paipai.com", "/attr/getNavigationChildList.xhtml")
                .Select(s => System.Text.RegularExpressions.Regex.Match(s, "navigationId=([^&]*)").Groups[1].Value).ToArray());
            Assert.Equal(mid, Scalar("select parentid from um_category where site = 'WEIKEDUO' and categorytype = 0 and categoryid = @c", "@c", leaf));
        }

        [Fact]
        public void WeikeduoGetCustomerCategorySavesTheShopCategories()
        {
            string id = NewCode("9", 8);
            // The JSON comes wrapped in a script callback with try/catch around it.
            Answer("api.paipai.com", "/shop/getShopCategoryList.xhtml", "_", "try{getShopCategoryListSuccess({\"errorCode\":0,\"shopCategoryList\":[{\"categoryId\":\"" + id
                + "\",\"parentId\":0,\"desc\":\"男装\"}]});}catch(e1){try{getShopCategoryListFail(e1);}catch(e2){}}");

            JobRun run = Run("WEIKEDUO", "Category", "GetCustomerCategory");

            Assert.Equal("Y", run.Status);
            // A shop category is saved with categorytype 1 and parent "0".
            Assert.Equal(new object[] { "男装", 1, "0" }, Rows("select categoryname, categorytype, parentid from um_category where site = 'WEIKEDUO' and categoryid = @id", "@id", id).Rows[0].ItemArray);
        }

        [Fact]
        public void WeikeduoGetCustomerCategoryOfARefusalSavesNothing()
        {
            // errorCode 5 with a list that is still present.
            Answer("api.paipai.com", "/shop/getShopCategoryList.xhtml", "_", "{\"errorCode\":5,\"shopCategoryList\":[{\"categoryId\":\"X1\",\"parentId\":0,\"desc\":\"无\"}]}");

            JobRun run = Run("WEIKEDUO", "Category", "GetCustomerCategory");

            Assert.Equal("Y", run.Status);
            // The listed category is not saved.
            Assert.Empty(Rows("select 1 from um_category where site = 'WEIKEDUO' and categoryid = 'X1'").Rows);
        }

        [Fact]
        public void WeikeduoPropertyDownLoadSavesTheAttributesAndOptionsPastTheUinComplaint()
        {
            string cat = NewCode("6", 8), attr = NewCode("A", 6);
            // The category must exist first, since attributes are downloaded for saved categories.
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('WEIKEDUO', @c, '裤子', 0)", "@c", cat);
            Answer("api.paipai.com", "/attr/getAttributeList.xhtml", "_", "{\"errorCode\":0,\"attrList\":[{\"attrId\":\"" + attr + "\",\"attrName\":\"材质\",\"necessary\":\"1\",\"saleAttr\":\"0\",\"useType\":\"UT_CHECKBOX\"}]}");
            // The option reply begins with a uin complaint before its JSON.
            Answer("api.paipai.com", "/attr/getAttrOptionList.xhtml", "_", "uin:[Invalidfieldvalueforfield\"uin\".];{\"errorCode\":0,\"optionList\":[{\"optionId\":\"5\",\"optionValue\":\"棉\"}]}");

            JobRun run = Run("WEIKEDUO", "Property", "DownLoad");

            Assert.Equal("Y", run.Status);
            Assert.Equal("材质", Scalar("select propertyname from um_property where site = 'WEIKEDUO' and categoryid = @c and propertyid = @a", "@c", cat, "@a", attr));
            // The option is still saved under the category and attribute.
            Assert.Equal("棉", Scalar("select name from um_propertyoption where site = 'WEIKEDUO' and categoryid = @c and propertyid = @a and optionid = '5'", "@c", cat, "@a", attr));
        }
    }
}
