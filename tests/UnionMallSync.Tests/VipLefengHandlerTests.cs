/*
 * Tests each mall handler's rules that can be checked without a reply from a mall server. Most
 * tests seed rows in the eshop database (Tools.tiger13eshopconn) or the core database
 * (Tools.tiger0) with ExecOn, call one handler method, and read the result back through DBClient.
 * Each test uses fresh codes built from a Guid or Random, so its rows can be found and removed by
 * value without touching other rows. Shared settings that a test changes are restored in a finally
 * block, even when an assertion fails: the LEFENG url, the 3G key paths and the vip_setting
 * downloadOrder flag. The other tests check pure helpers: the HMAC and MD5 request signing, the
 * DSA digest, the M18 sheet parser and the Galsatia size mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Tiger.Common;
using UnionMallSync._3G;
using UnionMallSync.Galsatia;
using UnionMallSync.ICBC;
using UnionMallSync.Jumei;
using UnionMallSync.LEFENG;
using UnionMallSync.M18;
using UnionMallSync.VIP;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // The handlers of VIP, LEFENG, 3G, ICBC, JUMEI, M18 and ZOUXIU (Galsatia): the rules they rest on
    // that need no answer from the mall's server, on the database stand-in.
    public class VipLefengHandlerTests
    {
        [Fact]
        public void VipPostingWaitsForTheHoldAndTheShopsRunningProcess()
        {
            // CheckSyproc1: a held posting (any row of syproc_hold on eshop) asks for the posting
            // procedure; CheckSyproc2: the shop's (CID26) row in cnselbevo's syproc means not done.
            VIPOrder vip = new VIPOrder();
            // The procedure name is random, so the rows this test inserts into syproc_hold and
            // syproc can be deleted by that value alone.
            string proc = Guid.NewGuid().ToString("N");
            // This deletes every held row, not only this test's rows, so CheckSyproc1 starts from
            // the empty table and must report false.
            ExecOn("delete from syproc_hold", Tools.tiger13eshopconn);
            Assert.False(vip.CheckSyproc1());
            // One row is enough to turn CheckSyproc1 true. The row names CID26, but the assertion
            // does not depend on which shop it names.
            ExecOn("insert into syproc_hold (prshop, prproc) values ('CID26', @p)", Tools.tiger13eshopconn, "@p", proc);
            Assert.True(vip.CheckSyproc1());
            ExecOn("delete from syproc_hold where prproc = @p", Tools.tiger13eshopconn, "@p", proc);

            // A running row for a different shop (CID99) does not count, so CheckSyproc2 still
            // reports true.
            ExecOn("insert into syproc (prshop, prproc) values ('CID99', @p)", Tools.tiger0, "@p", proc);
            Assert.True(vip.CheckSyproc2());
            // Only a row for CID26 turns CheckSyproc2 false. Deleting that row afterwards brings
            // back true, which shows the check reads the current rows on every call.
            ExecOn("insert into syproc (prshop, prproc) values ('CID26', @p)", Tools.tiger0, "@p", proc);
            Assert.False(vip.CheckSyproc2());
            ExecOn("delete from syproc where prproc = @p", Tools.tiger0, "@p", proc);
            Assert.True(vip.CheckSyproc2());
        }

        [Fact]
        public void VipPoLinesBecomeOrdersOfAtMost200Items()
        {
            // The PO's settled lines (vip_getSalesTableByAPI): 200 sold lines, a line of quantity 0
            // (left out), a return (price negated) and a line whose skun is not 15 long (the order
            // is marked and not booked).
            string po = "PO" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // generate_series(1, 200) yields 200 sold lines. Each skun is 'V' plus a 14-digit
            // zero-padded number, 15 characters in all, with settle 10 and qty 1.
            ExecOn("insert into vip_salestable (po, trandate, skun, settle, qty) select @po, '2026-12-01', 'V' || lpad(g::text, 14, '0'), 10, 1 from generate_series(1, 200) g",
                Tools.tiger13eshopconn, "@po", po);
            // The three extra lines are: qty 0, which must be dropped; qty -2 at 30, a return; and
            // 'V0302', only 5 characters long, which must mark its order as not bookable.
            ExecOn("insert into vip_salestable (po, trandate, skun, settle, qty) values (@po, '2026-12-01', 'V00000000000301', 7, 0), (@po, '2026-12-01', 'V00000000000302', 30, -2), (@po, '2026-12-01', 'V0302', 5, 1)",
                Tools.tiger13eshopconn, "@po", po);

            // GenOrderByAPITable splits the PO's lines into orders of at most 200 items. The 200
            // generated lines fill the first order, and the two surviving extra lines fall into
            // the second.
            List<Order> orders = new VIPOrder().GenOrderByAPITable(po, "2026-12-01");

            // Each deal_code is the trade date without dashes, then the PO, then a space and a
            // 1-based order number.
            Assert.Equal(new[] { "20261201" + po + " 1", "20261201" + po + " 2" }, orders.Select(o => o.deal_code));
            Assert.Equal(200, orders[0].item_list.Count);
            // The first order's total is 200 lines × 10 × 1 = 2000, and its genOrderError stays
            // empty.
            Assert.Equal(2000m, orders[0].totalCash);
            Assert.Equal("", orders[0].genOrderError);
            // The qty 0 line appears in neither order, which shows it is filtered out before the
            // split.
            Assert.Equal(new[] { "V00000000000302", "V0302" }, orders[1].item_list.Select(i => i.skun));
            // The return keeps its negative count and gets a negated price. Its cash is therefore
            // -(30 × 2) = -60, and adding the short line's 5 × 1 gives the order total of -55.
            Assert.Equal(-30m, orders[1].item_list[0].item_RetailPrice);
            Assert.Equal(-2, orders[1].item_list[0].item_Count);
            Assert.Equal(-55m, orders[1].totalCash);
            // A single short skun in an order sets the error text for the whole order. The order
            // is still returned, and the return line beside it is kept.
            Assert.Equal("找不到款号", orders[1].genOrderError);
            // Every generated order is assigned to shop CID26.
            Assert.All(orders, o => Assert.Equal("CID26", o.shop));
        }

        [Fact]
        public void VipRefundPostsTheSettledDifferenceAndClosesThePeriodWhenTheFiguresAgree()
        {
            // Tiger booked 3 units (348) of the PO's sku; the mall's return period settles 2 (232):
            // the Refund job makes the adjustment order (one return line), posts it as the shop's
            // sales of yesterday and, the sales, eshop and warehouse figures agreeing, closes the period.
            string po = NewCode("PO", 12), skun = NewCode("VR", 13), day = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            // A random period number in [100000, int.MaxValue) keeps this test clear of any
            // existing vip_refundseqn row.
            int seqn = new Random().Next(100000, int.MaxValue);
            // Three units at 116 are booked (348 in all). The settlement below covers 2 units
            // (232), so one unit of 116 remains to be returned.
            ExecOn("insert into vip_salestable (po, trandate, skun, settle, qty) values (@po, @d::date, @s, 116, 3)", Tools.tiger13eshopconn, "@po", po, "@d", day, "@s", skun);
            ExecOn("insert into vip_refundseqn (seqn, type) values (@n, 'N')", Tools.tiger13eshopconn, "@n", seqn);
            // vip_settledetail is filled by position: period, type, PO, sku, units, amount.
            ExecOn("insert into vip_settledetail values (@n, 'N', @po, @s, 2, 232)", Tools.tiger13eshopconn, "@n", seqn, "@po", po, "@s", skun);
            // No posting of the shop is running (the job would wait for it) and the month's report
            // has a figure (the job reads it first, without an empty check).
            ExecOn("delete from syproc where prshop = 'CID26'", Tools.tiger0);
            // 'on conflict do nothing' keeps any figures already present for the day instead of
            // failing on the second insert.
            ExecOn("insert into newonline_shopdata values (@d::date, 'CID26', 0, 0) on conflict do nothing", Tools.tiger0, "@d", day);
            // The current flag value is saved here so that the finally block can put it back.
            string flag = DBClient.GetScalar("select value from vip_setting where name = 'downloadOrder'", Tools.tiger13eshopconn).ToString();
            ExecOn("update vip_setting set value = 'Y' where name = 'downloadOrder'", Tools.tiger13eshopconn);
            try
            {
                // HandleRequest routes on site "VIP", type "Order" and method "Refund", with an
                // empty parameter. It returns true when the job succeeds.
                Assert.True(new VIPOrder().HandleRequest(Guid.NewGuid(), "VIP", "Order", "Refund", "", null));
            }
            finally
            {
                ExecOn("update vip_setting set value = @v where name = 'downloadOrder'", Tools.tiger13eshopconn, "@v", flag);
            }

            DataRow period = DBClient.GetDBData("select txnt, state from vip_refundseqn where seqn = @n and type = 'N'", new[] { new SqlParameter("@n", seqn) }, Tools.tiger13eshopconn).Tables[0].Rows[0];
            // The adjustment order's number is "VR", the period number and "-1". A state of 'Y'
            // marks the period as closed.
            Assert.Equal("VR" + seqn + "-1", period["txnt"]);
            Assert.Equal("Y", period["state"]);
            DataRow line = DBClient.GetDBData("select odquty, odfpri, odtype from esordd where odtxnt = @t", new[] { new SqlParameter("@t", period["txnt"]) }, Tools.tiger13eshopconn).Tables[0].Rows[0];
            // The difference becomes a single return line: 1 unit at 116 with type R.
            Assert.Equal(new object[] { 1, 116m, "R" }, line.ItemArray);
            DataRow sale = DBClient.GetDBData("select tdcrid, tdsorr, tdquty, tdsubt from crctrd where tdskun = @s and tdtdat = @d::date", new[] { new SqlParameter("@s", skun), new SqlParameter("@d", day) }, Tools.tiger0).Tables[0].Rows[0];
            // The adjustment is posted to the core sales as till 999, a return ('R') of 1 unit
            // with subtotal 116.
            Assert.Equal(new object[] { "999", "R", 1, 116m }, sale.ItemArray);
            // The newest row of vip_mail is the report of this run, and it must name the PO.
            Assert.Contains(po, DBClient.GetScalar("select body from vip_mail order by seqn desc limit 1", Tools.tiger13eshopconn).ToString());
        }

        [Fact]
        public void LefengCallGetsItsDefaultsAndAnUnreachableMallGivesAnEmptyAnswer()
        {
            string url = LEFENGSetting.url;
            // Nothing listens on port 1 of the loopback address, so the POST fails at once. The
            // finally block below restores the configured url.
            LEFENGSetting.url = "http://127.0.0.1:1/open/rest";
            try
            {
                Dictionary<string, string> param = new Dictionary<string, string> { { "v", "1.0" } };
                // The failed call returns an empty string instead of throwing. The parameter
                // dictionary is completed in place, so the caller's own object gains the defaults
                // checked below.
                Assert.Equal("", LEFENGApi.Instance.ClientPOST("lefeng.item.init.sku.color", param));
                Assert.Equal("lefeng.item.init.sku.color", param["method"]);
                Assert.Equal(LEFENGSetting.access_token, param["access_token"]);
                // A value the caller already set, such as "v", is kept and not overwritten by a
                // default.
                Assert.Equal("1.0", param["v"]);
                Assert.Equal("json", param["format"]);
            }
            finally
            {
                LEFENGSetting.url = url;
            }
        }

        [Fact]
        public void IcbcSignIsTheBase64OfTheHmacSha256()
        {
            // GetSHA256 takes the message first and the key second. The expected value is the
            // Base64 form of the raw 32-byte HMAC-SHA256, not hex.
            Assert.Equal("97yD9DBThCSxMpjmqm+xQ+9NWaFJRhdZl0edvC0aPNg=",
                ICBCApi.GetSHA256("The quick brown fox jumps over the lazy dog", "key"));
        }

        [Fact]
        public void JumeiUrlIsSortedAndSignedWithTheClientKeys()
        {
            // SortedList orders its keys ordinally, so "page" comes before "start_date" no matter
            // in what order they were added.
            SortedList<string, string> list = new SortedList<string, string> { { "start_date", "2026-01-01" }, { "page", "2" } };
            string url = JUMEIAPI.Instance.GetUrlApi("Order/GetOrder", list);

            // The string to sign puts client_id and client_key first, then each sorted parameter
            // as name followed by value, with no separators.
            string combine = "client_id" + JUMEISetting.Client_ID + "client_key" + JUMEISetting.Client_Key + "page2start_date2026-01-01";
            string sign;
            using (MD5 md5 = MD5.Create())
                sign = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(JUMEISetting.sign + combine + JUMEISetting.sign)).Select(b => b.ToString("X2")));
            // The URL is the order base, the method path and a query string in the same order as
            // the signed string, with sign appended last.
            Assert.Equal(JUMEISetting.Urlorder + "Order/GetOrder?client_id=" + JUMEISetting.Client_ID + "&client_key=" + JUMEISetting.Client_Key
                + "&page=2&start_date=2026-01-01&sign=" + sign, url);
        }

        // A 1024-bit DSA key: PKCS#8 private key and X.509 public key, DER.
        private const string DsaPrivate = "MIIBSgIBADCCASsGByqGSM44BAEwggEeAoGBAKslUdvs91CPujZ0IbGbdSNoM/M2B+8r7RHGWoM7jXuCxGMF5/ykxdgomALV4gZyPI6CctNce1XFKAZ/CUuMJkn14ddN/CpwdgvnovBGesWO1ySC5EfIn87dbx63BxejKfrqyg5pA8GpTmyKjQaunmMx+xC253kjZh9aKXq7RROBAhUA5XAy9Q1S9U69aPjFU8VLZ/u7Fm8CgYB2sayD1KZwZ1hx95EDXApU44q5rh/c4k6CofLtdMCQa0iJclH+hnbYvgdccbRa/3sBVrZYQOVXpEzY82GmWnB0BwQuWFhFRyDG42ZoSAImN/9rC0J7MHCc+XrZlZmVFubFN77CvhemTGb3GBfrAdCud5vHxfaea1XSIqn5jMkjgwQWAhRuG9+foWyGHmFYmwGPD/R6DhryhA==";
        private const string DsaPublic = "MIIBtjCCASsGByqGSM44BAEwggEeAoGBAKslUdvs91CPujZ0IbGbdSNoM/M2B+8r7RHGWoM7jXuCxGMF5/ykxdgomALV4gZyPI6CctNce1XFKAZ/CUuMJkn14ddN/CpwdgvnovBGesWO1ySC5EfIn87dbx63BxejKfrqyg5pA8GpTmyKjQaunmMx+xC253kjZh9aKXq7RROBAhUA5XAy9Q1S9U69aPjFU8VLZ/u7Fm8CgYB2sayD1KZwZ1hx95EDXApU44q5rh/c4k6CofLtdMCQa0iJclH+hnbYvgdccbRa/3sBVrZYQOVXpEzY82GmWnB0BwQuWFhFRyDG42ZoSAImN/9rC0J7MHCc+XrZlZmVFubFN77CvhemTGb3GBfrAdCud5vHxfaea1XSIqn5jMkjgwOBhAACgYBYQ77497foxRBsf0LOAqMQkHI6W3g1YT/oKqQNnvc2ObQ3LdgVuYYpKGL46cioSkOD4uo+2NiduKAdKsMzkrtFUtzebGaFMXSsCIb7TK/rOVhyXt2E4ros1dinEi2Yji85JWrz9VzUwI8K8hDBSmhGKVNsCfZl/wfVxZOP/pQZxQ==";

        [Fact]
        public void ThreeGDigestIsAJavaDsaSignatureThatTheKeyPairVerifies()
        {
            // A unique temp folder keeps the key files of parallel runs apart. The folder is
            // removed with its contents in the finally block.
            string dir = Path.Combine(Path.GetTempPath(), "3g-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The configured key paths are saved here and restored in the finally block, since
            // _3GSetting is static and shared by every test.
            string priv = _3GSetting.PrivateKeyPath, pub = _3GSetting.PublicKeyPath;
            try
            {
                _3GSetting.PrivateKeyPath = Path.Combine(dir, "private.key");
                _3GSetting.PublicKeyPath = Path.Combine(dir, "public.key");
                // The keys are written as raw DER bytes, so the files hold binary data and not
                // Base64 text.
                File.WriteAllBytes(_3GSetting.PrivateKeyPath, Convert.FromBase64String(DsaPrivate));
                File.WriteAllBytes(_3GSetting.PublicKeyPath, Convert.FromBase64String(DsaPublic));

                string digest = _3GAPI.Instance.CreateDigest("agentid=1&orderid=订单1");
                // 302C 0214 r(20 bytes) 0214 s(20 bytes), upper-case hex.
                Assert.Equal(92, digest.Length);
                // 92 hex characters are 46 bytes: a 2-byte sequence header, then two integers of 2
                // + 20 bytes each.
                Assert.StartsWith("302C0214", digest);
                // Hex offset 48 is byte 24, which is 2 header bytes plus the first integer's 22
                // bytes. This is where the second integer's tag must start, which proves both
                // integers are exactly 20 bytes.
                Assert.Equal("0214", digest.Substring(48, 4));
                Assert.True(_3GAPI.Instance.ValifyDigest("agentid=1&orderid=订单1", digest));
                // Changing a single character of the signed text makes verification fail, so the
                // digest covers the whole string.
                Assert.False(_3GAPI.Instance.ValifyDigest("agentid=1&orderid=订单2", digest));
            }
            finally
            {
                _3GSetting.PrivateKeyPath = priv;
                _3GSetting.PublicKeyPath = pub;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void M18DailyFileIsReadAsAHeaderRowAndDataRows()
        {
            // The file has an .xls extension but its content is HTML, the layout
            // M18Order.XMLToTable is expected to read.
            string file = Path.Combine(Path.GetTempPath(), "m18-" + Guid.NewGuid().ToString("N") + ".xls");
            try
            {
                // The leading HTML comment line and the GB2312 encoding show that the parser skips
                // anything before the table and reads Chinese headers correctly.
                File.WriteAllText(file, "<!-- exported -->\r\n<html><table><tr><th>产品编号</th><th>发货数量</th></tr>"
                    + "<tr><td>A-GO1-02</td><td>3</td></tr><tr><td>A-B2-03</td><td>0</td></tr></table></html>", Encoding.GetEncoding("GB2312"));
                DataTable dt = new M18Order().XMLToTable(file);
                // The th cells become the column names in their order, and each tr with td cells
                // becomes one row.
                Assert.Equal(new[] { "产品编号", "发货数量" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal("A-GO1-02", dt.Rows[0]["产品编号"]);
                // Cell values stay strings, so a quantity comes back as "0", not as a number.
                Assert.Equal("0", dt.Rows[1]["发货数量"]);
            }
            finally
            {
                File.Delete(file);
            }
            // After the file is deleted, XMLToTable returns a table with no columns instead of
            // throwing.
            Assert.Empty(new M18Order().XMLToTable(file).Columns);
        }

        [Fact]
        public void GalsatiaSizesAreSentAsLetters()
        {
            ZouGalsatiaProduct product = new ZouGalsatiaProduct();
            // Known Chinese size names become letter sizes: 加小码 becomes XS, 中码 becomes M, and 加加大码
            // becomes XXL.
            Assert.Equal("XS", product.ConvertSize("加小码"));
            Assert.Equal("M", product.ConvertSize("中码"));
            Assert.Equal("XXL", product.ConvertSize("加加大码"));
            // A name with no mapping, such as 均码, is returned unchanged.
            Assert.Equal("均码", product.ConvertSize("均码"));
        }
    }
}
