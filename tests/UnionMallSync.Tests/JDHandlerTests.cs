/*
 * Checks the JD store handlers and the ERP stored procedures behind them against a test database,
 * without reaching JD's platform. Each test seeds rows through the TestDb helpers and the local
 * NewOrder and NewLine, runs a handler, an API class or a procedure, and then reads the tables
 * back. Every test keys its rows on fresh codes from NewCode and asserts only on those keys, so it
 * deletes nothing it inserts. The signing test changes static settings and restores them in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Tiger.Common;
using UnionMallBll;
using UnionMallSync.JDFLASH;
using UnionMallSync.JDSOP;
using UnionMallSync.SELVONIX;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // The JD handlers (360BUY, JDSOP, JDFLASH, JDBM, JDWomen, JDBSX) on the database stand-in, with
    // JD's open platform not reached: the queue mapping, the request signing, the mapping of JD's
    // answers and carrier codes, and the ERP procedures that the order jobs run.
    public class JDHandlerTests
    {
        /// <summary>
        /// Holds every ProcessArgs raised through OnLog, so a test can assert on the handlers' log
        /// messages; xUnit builds a new instance per test, so the list starts empty each time.
        /// </summary>
        private readonly List<ProcessArgs> logged = new List<ProcessArgs>();

        private void OnLog(object sender, ProcessArgs e) { logged.Add(e); }

        /// <summary>
        /// Writes a header with the given status and address, a CREFE property holding the JD order
        /// reference, and then props read as name/value pairs, so ("JDWAR","store1","HBACK","Y")
        /// adds two more property rows; an odd count of props throws at props[i + 1].
        /// </summary>
        private static void NewOrder(string txnt, string stat, string crefe, string address, params string[] props)
        {
            Exec("insert into esordh (ohtxnt, ohstat, ohbadr) values (@t, @s, @a)", "@t", txnt, "@s", stat, "@a", address);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, 'CREFE', @v)", "@t", txnt, "@v", crefe);
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@t, @p, @v)", "@t", txnt, "@p", props[i], "@v", props[i + 1]);
        }

        /// <summary>
        /// The type code follows the later test: S sold, G given and R returned.
        /// </summary>
        private static void NewLine(string txnt, string skun, int qty, decimal amount, string type)
        {
            Exec("insert into esordd (odtxnt, odskun, odquty, odamnt, odtype) values (@t, @k, @q, @a, @y)",
                "@t", txnt, "@k", skun, "@q", qty, "@a", amount, "@y", type);
        }

        /// <summary>
        /// The code is joined straight into the SQL, which holds only because callers pass NewCode
        /// values; a missing order throws on Rows[0].
        /// </summary>
        private static string Status(string txnt)
        {
            return Rows("select ohstat from esordh where ohtxnt = '" + txnt + "'").Rows[0][0].ToString();
        }

        [Fact]
        public void SelvonixHandlersAnswerTheJDBSXQueueRows()
        {
            // The site argument must match a site the handler serves before the method name is
            // looked up.
            SELVONIXProduct product = new SELVONIXProduct();
            // Matched: the method runs (one with nothing to do), or is missing and the row fails.
            Assert.True(product.HandleRequest(Guid.NewGuid(), "JDBSX", "Product", "FreeShipping", "", OnLog));
            // A method the handler lacks makes it return false, but it still logs the start line
            // naming site, class and method.
            Assert.False(product.HandleRequest(Guid.NewGuid(), "JDBSX", "Product", "NoSuchMethod", "", OnLog));
            Assert.Contains(logged, l => l.ProcessMessage.StartsWith("开始处理：JDBSXProduct.NoSuchMethod"));
            // The class's own name is not a site: the row passes on (and with no successor, succeeds).
            logged.Clear();
            // With the class's own name as the site, nothing runs and no start line is logged, yet
            // the call returns true.
            Assert.True(product.HandleRequest(Guid.NewGuid(), "SELVONIX", "Product", "NoSuchMethod", "", OnLog));
            Assert.DoesNotContain(logged, l => l.ProcessMessage.StartsWith("开始处理"));
        }

        [Fact]
        public void EachStoreSignsItsRequestsWithItsOwnKeys()
        {
            // The settings are static and shared by the whole process, so they are saved first and
            // put back even if an assertion fails.
            string[] saved = { SELVONIXSetting.client_id, SELVONIXSetting.client_secret, SELVONIXSetting.token, JDSOPSetting.client_id };
            try
            {
                SELVONIXSetting.client_id = "bsx-id"; SELVONIXSetting.client_secret = "bsx-secret"; SELVONIXSetting.token = "bsx-token";
                JDSOPSetting.client_id = "sop-id";
                string json = "{\"order_id\":\"1\"}";
                string url = new SELVONIXAPI().GetUrlApi2("360buy.order.get", json);

                Assert.StartsWith(SELVONIXSetting.Url, url);
                // The query string starts after the first '?', and the parser decodes the values
                // before they are compared.
                var q = HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?') + 1));
                Assert.Equal("bsx-id", q["app_key"]);
                Assert.Equal("bsx-token", q["access_token"]);
                Assert.Equal("2.0", q["v"]);
                // The expected sign is the secret, then each parameter as name plus value in name
                // order, then the secret again. The timestamp is read back from the URL because
                // the call stamps the current time.
                string expected = JDFLASHAPI.GetMD5("bsx-secret" + "360buy_param_json" + json + "access_tokenbsx-token" + "app_keybsx-id"
                    + "formatjsonmethod360buy.order.get" + "timestamp" + q["timestamp"] + "v2.0" + "bsx-secret");
                Assert.Equal(expected, q["sign"]);
                // The hash must be 32 upper-case hex digits, so lower-case output would fail.
                Assert.Matches("^[0-9A-F]{32}$", q["sign"]);

                // The JDSOP class reads its own client_id even when it is called just after the
                // SELVONIX one.
                string sop = new JDSOPAPI().GetUrlApi2("360buy.order.get", json);
                Assert.Equal("sop-id", HttpUtility.ParseQueryString(sop.Substring(sop.IndexOf('?') + 1))["app_key"]);
            }
            finally
            {
                SELVONIXSetting.client_id = saved[0]; SELVONIXSetting.client_secret = saved[1]; SELVONIXSetting.token = saved[2];
                JDSOPSetting.client_id = saved[3];
            }
        }

        [Fact]
        public void JDCarrierIdsMapToErpCarriersByCashOnDelivery()
        {
            JDSOPOrder order = new JDSOPOrder();
            // The same JD carrier id gives a different ERP code when cash on delivery is set (467
            // gives SFE without it and SCE with it). An unknown id gives an empty string, not null
            // or an exception.
            Assert.Equal("SFE", order.GetExpressCodeJDSOP("467", false));
            Assert.Equal("SCE", order.GetExpressCodeJDSOP("467", true));
            Assert.Equal("JCE", order.GetExpressCodeJDSOP("2087", true));
            Assert.Equal("YTO", order.GetExpressCodeJDSOP("463", true));
            Assert.Equal("", order.GetExpressCodeJDSOP("999", false));
        }

        [Fact]
        public void VendorCenterAnswersMapOntoTheModels()
        {
            // JD sends numbers and flags; the models keep them as the text the BLL saves.
            JDVCPurchaseModel head = JDFLASHAPI.JsonToObject<JDVCPurchaseModel>(
                "{\"order_id\":80012345,\"created_date\":1479047596000,\"total_price\":12.5,\"state\":2,\"is_exist_actual_num_dif\":false,\"other\":{\"x\":1}}");
            // The number 80012345 arrives as the text "80012345", 12.5 stays "12.5", and the flag
            // false becomes lower-case "false". A field the JSON lacks stays null, and the unknown
            // nested "other" object is ignored.
            Assert.Equal("80012345", head.order_id);
            Assert.Equal("1479047596000", head.created_date);
            Assert.Equal("12.5", head.total_price);
            Assert.Equal("false", head.is_exist_actual_num_dif);
            Assert.Null(head.book_time);

            JDVCReturnDetailModel line = JDFLASHAPI.JsonToObject<JDVCReturnDetailModel>("{\"wareId\":\"1001\",\"returnsNum\":2,\"returnsPrice\":99}");
            Assert.Equal("1001", line.wareId);
            Assert.Equal("2", line.returnsNum);
        }

        [Fact]
        public void WarehouseOrdersAreListedPostedCancelledAndRejected()
        {
            // Only held qualifies for the store list: plain lacks the JDWAR and HBACK properties,
            // and shipped has them but status Y instead of P.
            string held = NewCode("W", 12), plain = NewCode("W", 12), shipped = NewCode("W", 12);
            NewOrder(held, "P", held + "J", "addr", "JDWAR", "store1", "HBACK", "Y");
            NewOrder(plain, "P", plain + "J", "addr");
            NewOrder(shipped, "Y", shipped + "J", "addr", "JDWAR", "store1", "HBACK", "Y");
            NewLine(held, "SKU1", 2, 20, "S");
            NewLine(held, "SKU2", 1, 10, "G");
            NewLine(held, "SKU1", 1, 10, "S");
            NewLine(held, "SKU3", 1, 10, "R");

            DataTable orders = Rows("unionmall_jingdong_getjdstoreorder");
            Assert.Contains(orders.Rows.Cast<DataRow>(), r => r["txnt"].ToString() == held && r["crefe"].ToString() == held + "J");
            Assert.DoesNotContain(orders.Rows.Cast<DataRow>(), r => r["txnt"].ToString() == plain || r["txnt"].ToString() == shipped);

            // The POS gets every SKU sold or given once per unit; returned lines stay out.
            DataTable pos = Rows("unionmall_jingdong_GetPOSdetail '" + held + "'");
            // Two SKU1 sold lines (2 + 1) merge to 3, and the SKU2 gift gives 1. The SKU3 return
            // line is left out. Array equality also checks the row order.
            Assert.Equal(new[] { "SKU1:3", "SKU2:1" }, pos.Rows.Cast<DataRow>().Select(r => r["skun"] + ":" + r["qty"]).ToArray());

            // Cancelling sets the header status to I, which takes the order out of the store list.
            Rows("unionmall_jingdong_canceljdstoreware '" + held + "'");
            Assert.Equal("I", Status(held));
            Assert.DoesNotContain(Rows("unionmall_jingdong_getjdstoreorder").Rows.Cast<DataRow>(), r => r["txnt"].ToString() == held);

            string rejection = NewCode("R", 12);
            // The rejection row points at the shipped order, so the return list reports it with
            // that order's JD reference.
            Exec("insert into jd_storereturn (eltxnt, txnt) values (@e, @t)", "@e", rejection, "@t", shipped);
            Assert.Contains(Rows("unionmall_jingdong_getjdstorereturnorder").Rows.Cast<DataRow>(),
                r => r["eltxnt"].ToString() == rejection && r["crefe"].ToString() == shipped + "J");
            // The N prefix passes the code as a Unicode literal. Once closed, the rejection drops
            // out of the return list.
            Rows("unionmall_jingdong_Closejdstorereturnorder N'" + rejection + "'");
            Assert.DoesNotContain(Rows("unionmall_jingdong_getjdstorereturnorder").Rows.Cast<DataRow>(), r => r["eltxnt"].ToString() == rejection);
        }

        [Fact]
        public void CancellingAtJDCancelsOnlyUnshippedOrders()
        {
            // Both orders share one JD reference, so a single cancel call reaches both.
            string crefe = NewCode("C", 12), open = NewCode("O", 12), sent = NewCode("S", 12);
            NewOrder(open, "V", crefe, "");
            NewOrder(sent, "Y", crefe, "");

            // The procedure answers "1" here, but it moves only the order in status V to I; the
            // order in status Y keeps its status.
            Assert.Equal("1", Rows("um_cancelOrder_jd '" + crefe + "'").Rows[0][0].ToString());
            Assert.Equal("I", Status(open));
            Assert.Equal("Y", Status(sent));
        }

        [Fact]
        public void DifferenceOrdersGiveTheirReturnAndAreClosedByTheNewOrder()
        {
            string order = NewCode("D", 12), returnOrder = NewCode("D", 12), neworder = NewCode("N", 12);
            // This row ties an order to its return order and a price difference of 35.5, which
            // puts the order on the difference list.
            Exec("insert into tmp_jdorder7 (oitxnt, oivalu, rtordr, oidiff) values (@o, @c, @r, 35.5)", "@o", order, "@c", order + "J", "@r", returnOrder);
            NewLine(returnOrder, "SKU9", 2, 60, "R");
            Assert.Contains(Rows("jd_getDiffOrder").Rows.Cast<DataRow>(), r => r["oitxnt"].ToString() == order);

            // A DataSet is read because the procedure's answer spans two tables: the order and
            // return link in the first, and the difference in the second.
            DataSet ds = DBClient.GetDBData("jd_loadorder '" + order + "'", UMTools.tiger13eshopconn);
            Assert.Equal(returnOrder, ds.Tables[0].Rows[0]["rtordr"].ToString());
            Assert.Equal(order + "J", ds.Tables[0].Rows[0]["oivalu"].ToString());
            Assert.Equal(35.5m, Convert.ToDecimal(ds.Tables[1].Rows[0]["oidiff"]));

            // Finishing with the new order returns the return order's lines (SKU9, 60) and takes
            // the order off the difference list.
            DataTable lines = Rows("finishDiffOrder '" + order + "','" + neworder + "'");
            Assert.Equal("SKU9", lines.Rows[0]["odskun"].ToString());
            Assert.Equal(60m, Convert.ToDecimal(lines.Rows[0]["odamnt"]));
            Assert.DoesNotContain(Rows("jd_getDiffOrder").Rows.Cast<DataRow>(), r => r["oitxnt"].ToString() == order);
        }

        [Fact]
        public void OrdersWithoutAddressAreReadAgainAndJDSkusAreMapped()
        {
            string noAddress = NewCode("A", 12), withAddress = NewCode("A", 12);
            // An address of a single space counts as missing, so this order's reference is listed
            // to be read again.
            NewOrder(noAddress, "V", noAddress + "J", " ");
            NewOrder(withAddress, "V", withAddress + "J", "addr");
            List<string> again = Rows("fn_loada").Rows.Cast<DataRow>().Select(r => r["oivalu"].ToString()).ToList();
            Assert.Contains(noAddress + "J", again);
            Assert.DoesNotContain(withAddress + "J", again);

            // The JD SKU is filed under the site: 0 on sale, 1 not; a second call updates the row.
            string jdsku = NewCode("K", 12), sku = NewCode("X", 12);
            // The same SKU pair is saved twice, first with flag 0 and then 1, and the second call
            // updates the first row instead of adding one.
            DBClient.NonQuery("JDOffice_TELDATIX_SaveUnSkun '" + sku + "','" + jdsku + "','0','W1','JDBSX'", UMTools.tiger13eshopconn);
            DBClient.NonQuery("JDOffice_TELDATIX_SaveUnSkun '" + sku + "','" + jdsku + "','1','W1','JDBSX'", UMTools.tiger13eshopconn);
            DataTable rows = Rows("select ukgsku, ukgsty, ukusty, ukunum from unskun where uksite = 'JDBSX' and ukusku = '" + jdsku + "'");
            Assert.Equal(1, rows.Rows.Count);
            // The style column keeps the first 11 characters of the ERP SKU.
            Assert.Equal(sku.Substring(0, 11), rows.Rows[0]["ukgsty"].ToString());
            Assert.Equal("1", rows.Rows[0]["ukunum"].ToString());
        }
    }
}
