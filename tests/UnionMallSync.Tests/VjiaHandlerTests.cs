/*
 * Checks single handler calls of the VJIA, VJIASOP, VelreTra and OKBUYSOP handlers, outside any
 * job: how an OKBUYSOP form is signed, when its answer is accepted, the DES round trip of a VJIA
 * field, the failure log of a VJIASOP stock sync, the skipping of a finished statement file, and
 * VelreTra's SKU lookup by shop and style. Hmac and Answer rebuild the OKBUYSOP signing rule on
 * their own, so the handler's output is compared against an independent computation. The database
 * tests write rows under fresh codes from NewCode and read them back through the shared TestDb
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using UnionMallSync.OKBUYSOP;
using UnionMallSync.VelreTra;
using UnionMallSync.VJIA;
using UnionMallSync.VJIASOP;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // The handlers of the Vjia family (VJIA, VJIASOP, VelreTra) and OKBUYSOP on the database
    // stand-in, with the malls' services (localhost endpoints in app.config) not running: the
    // signing and encoding rules the calls rest on and the paths that need no answer.
    public class VjiaHandlerTests
    {
        /// <summary>
        /// Keys HMAC-MD5 with the UTF-8 bytes of key and hashes the UTF-8 bytes of data.
        /// </summary>
        private static string Hmac(string data, string key)
        {
            using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(key)))
            {
                // The 16-byte digest becomes 32 lower-case hex characters, two per byte through
                // "x2", so it compares as text with the Sign field.
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hmac.ComputeHash(Encoding.UTF8.GetBytes(data)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        private static string Answer(string errorCode, string result, string sign)
        {
            // Result goes in as a JSON string, so its double quotes are escaped with a backslash;
            // the sign goes in as given. Each test must compute its sign over this same fixed
            // SignDate, or the answer can never match.
            return "{\"ErrorCode\":\"" + errorCode + "\",\"SignDate\":\"2026-01-02 03:04:05\",\"Result\":\"" + result.Replace("\"", "\\\"") + "\",\"Sign\":\"" + sign + "\"}";
        }

        [Fact]
        public void OKBUYSOPRequestIsSignedWithTheStorefrontsKey()
        {
            // The form carries SignDate, UserId (the storefront's pid), the request as JSON and the
            // HMAC-MD5 (lower-case hex) of "SignDate=..,Request=.." under the storefront's key.
            string form = OKBUYSOPApi.Instance.getPostData(new Dictionary<string, object> { { "Page", 1 } });
            // URL encoding turns any '=' inside a value into %3D, so splitting each pair on the
            // raw '=' gives exactly a key and a value.
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in form.Split('&'))
                fields[HttpUtility.UrlDecode(pair.Split('=')[0])] = HttpUtility.UrlDecode(pair.Split('=')[1]);

            // The order of the fields is checked as well as their presence, reading the keys back
            // in the order they were added.
            Assert.Equal(new[] { "SignDate", "UserId", "Request", "Sign" }, new List<string>(fields.Keys).ToArray());
            Assert.Equal(OKBUYSOPSetting.GIOPid, fields["UserId"]);
            Assert.Equal("{\"Page\":1}", fields["Request"]);
            // The sign covers only SignDate and Request, joined by a comma, and not UserId;
            // recomputing it from the decoded fields shows the handler signs the text it actually
            // sends.
            Assert.Equal(Hmac("SignDate=" + fields["SignDate"] + ",Request=" + fields["Request"], OKBUYSOPSetting.GIOSign_key), fields["Sign"]);
        }

        [Fact]
        public void OKBUYSOPAnswerIsReadOnlyWhenItsSignMatchesAndItHasNoError()
        {
            string result = "{\"PageCount\":\"2\"}";
            // An answer is signed over SignDate and Result, where a request is signed over
            // SignDate and Request.
            string sign = Hmac("SignDate=2026-01-02 03:04:05,Result=" + result, OKBUYSOPSetting.GIOSign_key);

            // With a matching sign and ErrorCode "0", the Result text comes back unchanged.
            Assert.Equal(result, OKBUYSOPApi.Instance.getResultJson(Answer("0", result, sign)));
            // a wrong sign, or an error code, gives the empty list
            Assert.Equal("[]", OKBUYSOPApi.Instance.getResultJson(Answer("0", result, "0" + sign.Substring(1))));
            Assert.Equal("[]", OKBUYSOPApi.Instance.getResultJson(Answer("1", result, sign)));
            // the other storefront signs with its own key
            Assert.Equal("[]", OKBUYSOPApi.InstanceTELDATIX.getResultJson(Answer("0", result, sign)));
        }

        [Fact]
        public void VjiaFieldsAreDesEncodedAndABadFieldDecodesToNull()
        {
            VJIAProduct product = new VJIAProduct();
            // Encode takes the text and then two 8-character values used as the DES key and IV;
            // DesDecode needs the same pair in the same order.
            string encoded = product.Encode("V2026-订单", "12345678", "87654321");

            Assert.NotEqual("V2026-订单", encoded);
            // The round trip keeps non-ASCII characters as well as ASCII ones.
            Assert.Equal("V2026-订单", VJIAProduct.DesDecode(encoded, "12345678", "87654321"));
            // Input that cannot be decoded gives null rather than an exception reaching the
            // caller.
            Assert.Null(VJIAProduct.DesDecode("not base64!", "12345678", "87654321"));
        }

        [Fact]
        public void VJIASOPStockSyncThatFailsLogsEveryItemAsFailed()
        {
            // The stock call can't be made (no mall service): each SKU of the batch gets a failed
            // stock log with the error, on the VJIASOP channel.
            string a = NewCode("V"), b = NewCode("V");
            Guid stamp = Guid.NewGuid();
            // Both items share one stamp. The second has quantity 0, so the query's "order by qty
            // desc" puts a first.
            List<uItem> items = new List<uItem> { new uItem(a, 3, stamp), new uItem(b, 0, stamp) };

            // The XML passed here reappears at the end of each log message after ",参数:", which the
            // last assertion checks.
            new VJIASOPProduct().UpdateInvy("<skus/>", items);

            // Filtering on the channel and the two fresh codes keeps rows written by other tests
            // out of the count.
            DataTable dt = Rows("select skun, qty, status, message from um_invylog where channel = @c and skun in (@a, @b) order by qty desc",
                "@c", VJIASOPSetting.UNION_MALL_ChannelID, "@a", a, "@b", b);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(a, dt.Rows[0]["skun"]);
            Assert.Equal(3, Convert.ToInt32(dt.Rows[0]["qty"]));
            foreach (DataRow r in dt.Rows)
            {
                // Status "F" is the failed state of a stock log row.
                Assert.Equal("F", r["status"]);
                Assert.StartsWith("错误信息:", (string)r["message"]);
                Assert.EndsWith(",参数:<skus/>", (string)r["message"]);
            }
        }

        [Fact]
        public void VJIAStatementFileAlreadyDoneIsNotImportedAgain()
        {
            // The name starts with the (已完成) marker, which the job tests show is put in front of a
            // file once it is processed.
            string file = Path.Combine(Path.GetTempPath(), "(已完成)" + NewCode("S") + ".xls");
            File.WriteAllText(file, "x");
            try
            {
                // The content is one character and no real sheet, so a count of 0 together with
                // the file still being in place shows it was skipped, neither read nor renamed.
                Assert.Equal(0, new VJIAStatement().ImportStatement(file, "M"));
                Assert.True(File.Exists(file));
            }
            finally
            {
                // The temp file is removed even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void VelreTraSkuRowsAreTheShopsSkusOfTheStyle()
        {
            string style = NewCode("R");
            // Two SKUs of the style belong to shop CID07 and one to CID01, all under name N1; each
            // SKU code is the style plus four characters, so the style acts as a prefix.
            Exec("insert into vjskun (vjshop, vjgsku, vjjsku, vjname) values ('CID07', @a, 'J1', 'N1'), ('CID07', @b, 'J2', 'N1'), ('CID01', @c, 'J3', 'N1')",
                "@a", style + "0101", "@b", style + "0102", "@c", style + "0103");

            // The third argument filters on the name: with an empty one both of the shop's rows
            // come back, with "N2" none.
            DataTable dt = new VelreTraProduct().GetVjSkundt("CID07", style, "");

            // The CID01 row is left out even though it shares the style, and the rows come back in
            // J1, J2 order.
            Assert.Equal(new[] { "J1", "J2" }, new[] { dt.Rows[0]["vjjsku"], dt.Rows[1]["vjjsku"] });
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(0, new VelreTraProduct().GetVjSkundt("CID07", style, "N2").Rows.Count);
        }
    }
}
