using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the JD SOP shop (JDSOPProduct, JDSOPOrder, JDSOPOnSale), run from the start against the stand-ins.
    /// </summary>
    public class JDSOPJobTests
    {
        // Mono's settings provider in the test host reads the GAC's System.dll.config, not the tests' config: the
        // program's settings (the service-reference URLs) are given as app.config holds them, as the program reads them.
        static JDSOPJobTests()
        {
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(Process).Assembly.GetType("UnionMallSync.Properties.Settings").GetProperty("Default").GetValue(null);
            foreach (SettingElement e in ((ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/UnionMallSync.Properties.Settings")).Settings)
                settings[e.Name] = e.Value.ValueXml.InnerText;
        }

        // JD's open platform, as JDSOPSetting.Url names it.
        private static void Jd(string method, params string[] bodies)
        {
            Answer("api.jd.com", "/routerjson", method, bodies);
        }

        // The row succeeded (else its log tells why).
        private static void Ok(JobRun run)
        {
            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
        }

        // The 360buy_param_json of the i-th call to a JD method.
        private static string Param(JobRun run, string method, int i = 0)
        {
            return HttpUtility.ParseQueryString((string)run.CallsTo(method)[i]["query"])["360buy_param_json"];
        }

        // A style (11 characters) with one SKU per stock given: colour 01, sizes 01, 02, ...
        private static string NewStyle(params int[] onhands)
        {
            string style = NewCode("J");
            Sql("insert into um_style (style, oriprice, price) values (@p0, 199, 159)", style);
            for (int i = 0; i < onhands.Length; i++)
                Sql("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@p0 || '010' || @p1, @p0, '01', '黑色', '0' || @p1, 'S' || @p1, @p2)", style, (i + 1).ToString(), onhands[i]);
            return style;
        }

        // The SKU kept on JDSOP under the mall's SKU id (and ware id).
        private static void Kept(string skun, string mallSku, string ware = "")
        {
            Sql("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values ('JDSOP', @p0, substr(@p0, 1, 11), @p1, @p2)", skun, mallSku, ware);
        }

        [Fact]
        public void SaveJDIDByStyleKeepsTheMallSkuAndWareIds()
        {
            string style = NewStyle(3);
            Kept(style + "0101", "");
            Jd("360buy.sku.custom.get", "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":{\"sku_id\":\"9001\",\"ware_id\":\"8001\"}}}");

            JobRun run = Run("JDSOP", "Product", "saveJDIDByStyle", style);

            Ok(run);
            Assert.Contains("\"outer_id\":\"" + style + "0101\"", Param(run, "360buy.sku.custom.get"));
            Assert.Equal(new object[] { "9001", "8001", "0" }, Rows("select ukusku, ukusty, ukunum from unskun where uksite = 'JDSOP' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void DownloadSkuKeepsTheMallSkuIdsOfTheQueuedStyles()
        {
            string style = NewStyle(3);
            Kept(style + "0101", "");
            Sql("insert into um_styleupload (site, style) values ('JDSOP', @p0)", style);
            Jd("360buy.sku.custom.get", "{\"sku_custom_get_response\":{\"code\":\"0\",\"sku\":{\"sku_id\":\"9002\",\"ware_id\":\"8002\"}}}");

            JobRun run = Run("JDSOP", "Product", "DownloadSku");

            Ok(run);
            Assert.Equal("9002", Scalar("select ukusku from unskun where uksite = 'JDSOP' and ukgsku = @k", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateOnhandSendsTheStyleStockLessTheBuffer()
        {
            string style = NewStyle(7);
            Kept(style + "0101", "7001");
            Jd("jingdong.stock.write.updateSkuStock", "{\"jingdong_stock_write_updateSkuStock_responce\":{\"code\":\"0\"}}");

            JobRun run = Run("JDSOP", "Product", "UpdateOnhand", style);

            Ok(run);
            Assert.Equal("{\"skuId\":\"7001\",\"stockNum\":\"5\",\"storeId\":\"0\"}", Param(run, "jingdong.stock.write.updateSkuStock"));
            Assert.Equal(5, Scalar("select qty from um_iteminvy where site = 'JDSOP' and skun = @k", "@k", style + "0101"));
            Assert.Equal("Y", Scalar("select status from um_invylog where channel = 101 and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateOnhandOfASkuTheMallDoesNotKnowOnlyLogsIt()
        {
            string skun = NewStyle(4) + "0101";
            Jd("jingdong.sku.read.searchSkuList", "{\"jingdong_sku_read_searchSkuList_responce\":{\"code\":\"0\",\"page\":{\"totalItem\":0}}}");

            JobRun run = Run("JDSOP", "Product", "UpdateOnhand", skun);

            Ok(run);
            Assert.Contains(run.Log, l => l.StartsWith("京东上没有找到该sku") && l.Contains(skun));
            Assert.Empty(run.CallsTo("jingdong.stock.write.updateSkuStock"));
        }

        [Fact]
        public void UpdateOnhandAddKeepsTheMallIdsAndTheMallStock()
        {
            string style = NewStyle(9);
            Jd("jingdong.sku.read.searchSkuList", "{\"jingdong_sku_read_searchSkuList_responce\":{\"code\":\"0\",\"page\":{\"totalItem\":1,\"data\":[{\"skuId\":6001,\"wareId\":5001,\"status\":1}]}}}");
            Jd("jingdong.stock.read.findSkuStock", "{\"jingdong_stock_read_findSkuStock_responce\":{\"skuStocks\":[{\"skuId\":6001,\"stockNum\":12}]}}");

            JobRun run = Run("JDSOP", "Product", "UpdateOnhandAdd", style + "0101");

            Ok(run);
            Assert.Equal(new object[] { "6001", "5001" }, Rows("select ukusku, ukusty from unskun where uksite = 'JDSOP' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Contains("\"skuId\":\"6001\"", Param(run, "jingdong.stock.read.findSkuStock"));
            Assert.Equal(12, Scalar("select qty from um_iteminvy where site = 'JD' and skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void UpdateDescSendsTheMallHtmlToEachWare()
        {
            string style = NewStyle(1);
            Kept(style + "0101", "4001", "3001");
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>&lt;p class=\"a\"&gt;#1&lt;/p&gt;</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));
            Jd("360buy.ware.update", "{\"ware_update_response\":{\"code\":\"0\"}}");

            JobRun run = Run("JDSOP", "Product", "UpdateDesc", style);

            Ok(run);
            Assert.Contains("<styleID>" + style + "</styleID>", (string)run.CallsTo("Get360BuyAllHtml")[0]["body"]);
            Assert.Equal("{\"ware_id\": 3001,\"notes\":\"<p class='a'>1</p>\"}", Param(run, "360buy.ware.update"));
        }

        [Fact]
        public void SaveItemWritesTheStyleSheetForTheMall()
        {
            string style = NewStyle(2, 0);
            Sql("insert into um_stylelang (style, lang, stylename) values (@p0, 'CN', '衬衫')", style);
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>desc</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));

            JobRun run = Run("JDSOP", "Product", "SaveItem", style);

            Ok(run);
            string file = "/var/lib/unionmallsync/JINDONGItem/" + DateTime.Today.ToString("yyyyMMdd") + "\\" + style + ".CSV";
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(style + "01|\tSelbevo/衬衫" + style.Substring(0, 8) + "黑色\t01|\t黑色\t199\t159.00\t", lines[1].Substring(0, lines[1].IndexOf("\\\\photo")));
            Assert.EndsWith("\tS1-2;S2-0;\tdesc\t", lines[1]);
        }

        [Fact]
        public void UploadProductWritesTheStyleWorkbookForTheMall()
        {
            string style = NewStyle(6);
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "Get360BuyAllHtml",
                Soap("<Get360BuyAllHtmlResponse xmlns=\"http://tempuri.org/\"><Get360BuyAllHtmlResult>desc</Get360BuyAllHtmlResult></Get360BuyAllHtmlResponse>"));

            JobRun run = Run("JDSOP", "Product", "UploadProduct", style);

            Ok(run);
            string file = "/var/lib/unionmallsync/JINDONGItem/" + DateTime.Today.ToString("yyyyMMdd") + "\\" + style + ".xls";
            string[] lines = File.ReadAllLines(file);
            Assert.Contains(",S1,6,," + style + "0101", lines[1]);
        }

        [Fact]
        public void ProductJobsTheShopDoesNotSupportFailTheirRow()
        {
            foreach (string method in new[] { "FreeShipping", "Shipping", "UpdatePrice", "UpdateImageByProp" })
                Assert.Equal("F", Run("JDSOP", "Product", method).Status);
            foreach (string method in new[] { "UpdateCategory", "UpdateProperties", "UpdateImage" })
                Assert.Equal("F", Run("JDSOP", "Product", method, NewCode("J")).Status);
        }
    }
}
