using System;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of AliExpress (orders, products) run from the start against the stand-ins.
    /// </summary>
    public class AliExpressJobTests
    {
        // AliExpress's open platform: one path an API, the app key last; the calls name no method.
        private const string AeHost = "hzapi.alibaba.com";

        private static string Ae(string api)
        {
            return "/openapi/param2/1/aliexpress.open/" + api + "/YOUR_APP_KEY";
        }

        private static string NewOrderId()
        {
            return "80" + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF).ToString("D10");
        }

        [Fact]
        public void DownloadSavesTheOrderWaitingForShipmentNetOfTheCommission()
        {
            string oid = NewOrderId(), sku = NewCode("A", 14);
            string list = "{\"totalItem\":1,\"orderList\":[{\"orderId\":" + oid + ",\"orderStatus\":\"WAIT_SELLER_SEND_GOODS\",\"productList\":[{\"childId\":1" + oid + ",\"logisticsType\":\"CAINIAO_STANDARD\",\"sendGoodsOperator\":\"SELLER_SEND_GOODS\"}]}]}";
            Answer(AeHost, Ae("api.findOrderListQuery"), "_", list);
            Answer(AeHost, Ae("api.findOrderById"), "_", "{\"id\":" + oid + ",\"receiptAddress\":{\"country\":\"US\",\"city\":\"Austin\",\"province\":\"Texas\",\"detailAddress\":\"1 Main St\",\"contactPerson\":\"Ann Lee\",\"zip\":\"78701\",\"mobileNo\":\"5125550100\"},"
                + "\"buyerInfo\":{\"email\":\"ann@example.com\",\"loginId\":\"ann1\"},\"orderAmount\":{\"cent\":20000},\"logisticsAmount\":{\"cent\":0},"
                + "\"childOrderList\":[{\"id\":1" + oid + ",\"skuCode\":\"" + sku + "\",\"productCount\":2,\"productPrice\":{\"cent\":10000},\"initOrderAmt\":{\"cent\":20000}}]}");

            JobRun run = Run("AliExpress", "Order", "Download");

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @o", "@o", oid);
            Assert.Equal("ALIEXPRESS", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            Assert.Equal("WYW", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'SLEST'", "@id", id));
            Assert.Equal(new object[] { sku, 2, 92m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
        }

        // An ERP order of AliExpress for the mall order, with its status and express number.
        private static string ErpOrder(string oid, string status, string expressNo)
        {
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CFROM', 'ALIEXPRESS'), (@id, 'CREFE', @o)", "@id", id, "@o", oid);
            return id;
        }

        private static string Prop(string id, string prop)
        {
            return (string)Scalar("select oivalu from esordi where oitxnt = @id and oiprop = @p", "@id", id, "@p", prop);
        }

        [Theory]
        [InlineData("Cancel", "")]
        [InlineData("ClearSendGood", "")]
        [InlineData("GotAPayment", "GIOCN1")]
        [InlineData("Refund", "")]
        [InlineData("SaveOrder", "")]
        [InlineData("VerifyOrder", "GIOCN1")]
        public void OrderStepsAliExpressLacksFailTheRow(string method, string para)
        {
            JobRun run = Run("AliExpress", "Order", method, para);

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains("not supported"));
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void SendGoodShipsTheWholeOrderWithItsTrackingNumber()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00123456789");
            Answer(AeHost, Ae("api.sellerShipment"), "_", "{\"success\": true}");

            JobRun run = Run("AliExpress", "Order", "sendGood", id);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            string body = run.Calls.Single(c => ((string)c["path"]).Contains("api.sellerShipment"))["body"].ToString();
            Assert.Contains("outRef=" + oid, body);
            Assert.Contains("serviceName=CAINIAO_STANDARD", body);
            Assert.Contains("logisticsNo=LP00123456789", body);
            Assert.Equal(1L, Scalar("select count(*) from esordl where oltxnt = @id and olrmrk = '自动发货完成LP00123456789'", "@id", id));
        }

        [Fact]
        public void CompletedOfAnOrderWithoutExpressNumberWaitsForIt()
        {
            string id = ErpOrder(NewOrderId(), "Y", "");

            JobRun run = Run("AliExpress", "Order", "Completed", id);

            Assert.Contains("没有快递号码,稍后重试|F", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void ReCompletedShipsTheWaitingOrdersAlreadyShippedInTheErp()
        {
            string shipped = NewOrderId(), picking = NewOrderId();
            ErpOrder(shipped, "Y", "LP00999999999");
            ErpOrder(picking, "P", "LP00888888888");
            Answer(AeHost, Ae("api.findOrderListQuery"), "_", "{\"totalItem\":2,\"orderList\":[" + string.Join(",", new[] { shipped, picking }.Select(o =>
                "{\"orderId\":" + o + ",\"orderStatus\":\"WAIT_SELLER_SEND_GOODS\",\"productList\":[{\"logisticsType\":\"CAINIAO_STANDARD\"}]}")) + "]}");
            Answer(AeHost, Ae("api.sellerShipment"), "_", "{\"success\":true}");

            JobRun run = Run("AliExpress", "Order", "ReCompleted", "x");

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Contains("outRef=" + shipped, run.Calls.Single(c => ((string)c["path"]).Contains("api.sellerShipment"))["body"].ToString());
        }

        [Fact]
        public void HandleCancelOrderTakesThePickedOrderBackAndHoldsIt()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "P", "");

            JobRun run = Run("AliExpress", "Order", "HandleCancelOrder", oid);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Equal("V", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.NotNull(Prop(id, "CANCL"));
            Assert.NotNull(Prop(id, "HBACK"));
        }

        // The JST relay: its queries through the Qimen router (GET), its other calls posted to its own API.
        private const string QmHost = "a1q40taq0j.api.taobao.com", JstHost = "open.erp321.com", JstPath = "/api/open/query.aspx";

        private static string JstOrders(params string[] orders)
        {
            return "{\"response\":{\"has_next\":false,\"issuccess\":true,\"orders\":[" + string.Join(",", orders) + "]}}";
        }

        [Fact]
        public void JstDownloadCancelOrderMailsThatAShippedOrderWasCancelled()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00123");
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders("{\"so_id\":\"" + oid + "\"}"));

            JobRun run = Run("AliExpress", "Order", "JstDownloadCancelOrder");

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Contains("status=Cancelled", (string)run.CallsTo("jst.orders.query").Single()["query"]);
            Assert.NotNull(Prop(id, "CANCL"));
            Assert.Equal("Y", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains(run.Mails, m => m.Contains("订单被取消") && m.Contains(id));
        }

        [Fact]
        public void JstDownloadOrderSavesTheConfirmedOrderOnceNetOfTheCommission()
        {
            string oid = NewOrderId(), sku = NewCode("A", 14);
            string order = "{\"so_id\":\"" + oid + "\",\"shop_status\":\"WAIT_SELLER_SEND_GOODS\",\"receiver_state\":\"Texas\",\"receiver_city\":\"Austin\",\"receiver_address\":\"1 Main St\","
                + "\"receiver_name\":\"Ann Lee\",\"receiver_mobile\":\"5125550100\",\"receiver_phone\":\"\",\"shop_buyer_id\":\"ann1\",\"pay_amount\":100,\"free_amount\":0,\"freight\":0,"
                + "\"items\":[{\"sku_id\":\"" + sku + "\",\"price\":50,\"qty\":2,\"amount\":100}]}";
            Answer(QmHost, "/router/qm", "jst.orders.query", JstOrders(order), JstOrders());
            Answer(JstHost, JstPath, "orders.single.query", "{\"orders\":[{\"receiver_country\":\"US\",\"receiver_zip\":\"78701-1234\",\"items\":[{\"sku_id\":\"" + sku + "\",\"send_warehouse\":\"0\"}]}]}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadOrder");

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Equal(2, run.CallsTo("jst.orders.query").Count);
            string id = (string)Scalar("select oitxnt from esordi where oiprop = 'CREFE' and oivalu = @o", "@o", oid);
            Assert.Equal("ann1@selbevo.com", Scalar("select ohcust from esordh where ohtxnt = @id", "@id", id));
            Assert.Equal(new object[] { sku, 2, 46m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal("WYW", Prop(id, "SLEST"));
        }

        [Fact]
        public void JstDownloadSourceOrderAsksTheRelayForTheSourceOrder()
        {
            Answer(QmHost, "/router/qm", "jst.orders.source.query", "{\"response\":{\"issuccess\":true}}");

            JobRun run = Run("AliExpress", "Order", "JstDownloadSourceOrder");

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Contains("so_ids=700660797801365", (string)run.CallsTo("jst.orders.source.query").Single()["query"]);
        }

        [Theory]
        [InlineData("JstPrintExpress", "stock.upload.plate", "[{\"shop_id\":\"10110059\",\"qty\":\"82\"}]")]
        [InlineData("testFunc", "logisticscompany.query", "{\"page_index\":\"3\"}")]
        public void JstJobsPostTheirFixedQueryToTheRelay(string method, string api, string body)
        {
            Answer(JstHost, JstPath, api, "{\"code\":0}");

            JobRun run = Run("AliExpress", "Order", method);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Equal(body, (string)run.CallsTo(api).Single()["body"]);
        }

        [Fact]
        public void JstCompletedOrderMarksTheOrderSentThroughTheRelay()
        {
            string oid = NewOrderId(), id = ErpOrder(oid, "Y", "LP00777");
            Answer(JstHost, JstPath, "orders.sent.plate", "{\"datas\":[{\"data\":{\"aliexpress_logistics_sellershipmentfortop_response\":{\"result_success\":true}}}]}");

            JobRun run = Run("AliExpress", "Order", "JstCompletedOrder", id);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Contains("自动发货成功，订单：" + id + "|", run.Log);
            string body = (string)run.CallsTo("orders.sent.plate").Single()["body"];
            Assert.Contains("\"so_id\":\"" + oid + "\"", body);
            Assert.Contains("\"l_id\":\"LP00777\"", body);
            Assert.Contains("\"service_name\":\"CAINIAO_STANDARD\"", body);
        }

        // A form body as the mall read it.
        private static string Form(JObject call)
        {
            return Uri.UnescapeDataString(((string)call["body"]).Replace('+', ' '));
        }

        private static JObject Call(JobRun run, string api)
        {
            return run.Calls.Single(c => ((string)c["path"]).Contains("/" + api + "/"));
        }

        // A style for AliExpress: colour 01 红色 in S (10 in stock) and M (3), sold at 199, 50x40x5 cm, in the
        // ERP category that the mall's category 200000345 (keyword dress) stands for, titled "Red dress".
        private static string AeStyle()
        {
            string style = NewCode("E", 10), cate = NewCode("C", 8);
            Exec("insert into um_style (style, defaultcolr, oriprice, price, slength, swidth, sheight, sgrossweight) values (@s, '01', 299, 199, 50, 40, 5, 0.5)", "@s", style);
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'S', 10), (@s || '0102', @s, '01', '红色', '02', 'M', 3)", "@s", style);
            Exec("insert into um_category (site, categoryid) values ('ALIEXPRESS', @c)", "@c", cate);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('ALIEXPRESS', @s, @c)", "@s", style, "@c", cate);
            Exec("insert into um_categorymap (site, cateid, cagid, keyword) values ('AliExpress', @c, '200000345', 'dress')", "@c", cate);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('ALIEXPRESS', @s, 'Title', 'Red dress')", "@s", style);
            return style;
        }

        // Runs a product job of the style in a working folder of its own, where the style's picture folder
        // C:\Aliexpressfile\MainProduct\<style> is there already as MONO_IOMAP reads it: Mono makes a new one
        // under its name with backslashes (which the build's globs then trip over) and can't find it after.
        private static JobRun RunInFolder(string method, string style)
        {
            string dir = Directory.GetCurrentDirectory(), work = Path.Combine(Path.GetTempPath(), "unionmallsync-aliexpress");
            Directory.CreateDirectory(Path.Combine(work, "C:/Aliexpressfile/MainProduct/" + style));
            Directory.SetCurrentDirectory(work);
            try
            {
                return Run("ALiExpress", "Product", method, style);
            }
            finally
            {
                Directory.SetCurrentDirectory(dir);
            }
        }

        // The category's attributes: its colour and size (SKU properties) and a brand.
        private static void AeAttributes()
        {
            Answer(AeHost, Ae("api.getAttributesResultByCateId"), "_", "{\"attributes\":["
                + "{\"id\":14,\"sku\":true,\"names\":{\"zh\":\"颜色\",\"en\":\"Color\"},\"values\":[{\"id\":193,\"names\":{\"zh\":\"黑色\",\"en\":\"Black\"}},{\"id\":771,\"names\":{\"zh\":\"红色\",\"en\":\"Red\"}}]},"
                + "{\"id\":5,\"sku\":true,\"names\":{\"zh\":\"尺码\",\"en\":\"Size\"},\"values\":[{\"id\":361386,\"names\":{\"zh\":\"M\",\"en\":\"M\"}},{\"id\":100014064,\"names\":{\"zh\":\"S\",\"en\":\"S\"}}]},"
                + "{\"id\":2,\"sku\":false,\"names\":{\"zh\":\"品牌\",\"en\":\"Brand's name\"},\"required\":true,\"attributeShowTypeValue\":\"list_box\",\"values\":[{\"id\":201457533,\"names\":{\"zh\":\"示例\",\"en\":\"SELBEVO\"}}]}]}");
        }

        // The product as AliExpress lists it, on sale, with the mall's ids of the style's two SKUs.
        private static void AeProduct(string style)
        {
            Answer(AeHost, Ae("api.findAeProductById"), "_", "{\"detail\":\"old\",\"aeopAeProductSKUs\":[{\"id\":\"771:1\",\"skuCode\":\"" + style + "0101\",\"ipmSkuStock\":7},"
                + "{\"id\":\"771:2\",\"skuCode\":\"" + style + "0102\",\"ipmSkuStock\":0}],\"deliveryTime\":7,\"promiseTemplateId\":0,\"categoryId\":200000345,\"subject\":\"old\","
                + "\"productPrice\":\"199.00\",\"imageURLs\":\"\",\"isPackSell\":false,\"productUnit\":\"100000015\",\"packageType\":false,\"packageLength\":50,\"packageWidth\":40,"
                + "\"packageHeight\":5,\"grossWeight\":\"0.500\",\"aeopAeProductPropertys\":[{\"attrNameId\":2,\"attrValueId\":201457533}],\"wsValidNum\":30,\"productStatusType\":\"onSelling\"}");
        }

        private static string Listed(string style)
        {
            string product = "32" + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF).ToString("D9");
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty) values ('ALIEXPRESS', @s, @s, @p, @p)", "@s", style, "@p", product);
            return product;
        }

        [Fact]
        public void LoadInvyKeepsTheStockOnSaleOfEachSkuOfTheProducts()
        {
            string style = NewCode("E", 10), site = NewCode("S", 6);
            Listed(style);
            AeProduct(style);

            JobRun run = Run("ALiExpress", "Product", "LoadInvy", site);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            int products = run.Calls.Count(c => ((string)c["path"]).Contains("api.findAeProductById"));
            Assert.Equal(7 * products, Scalar("select quantity from um_onsaleinvy where channel = @c and skuid = @k", "@c", site, "@k", style + "0101"));
        }

        [Fact]
        public void UpdateCategoryKeepsTheCategoryTreeUnderTheirShortIds()
        {
            string parent = "2" + new Random().Next(10000000, 99999999), leaf = "3" + new Random().Next(10000000, 99999999);
            Func<string, string, string> list = (id, leafs) => "{\"aeopPostCategoryList\":[{\"id\":" + id + ",\"names\":{\"zh\":\"类" + id + "\",\"en\":\"Women's " + id + "\"},\"isleaf\":" + leafs + "}]}";
            // Each category asked for is first checked with the shoes' category (311).
            Answer(AeHost, Ae("api.getChildrenPostCategoryById"), "_", "{}", list(parent, "false"), "{}", list(leaf, "true"), "{}");

            JobRun run = Run("ALiExpress", "Product", "UpdateCategory", "x");

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Equal(8 + 2, run.Calls.Count);
            Assert.Equal(parent.Substring(1), Scalar("select parentid from um_category where site = 'ALIEXPRESS' and categoryid = @c", "@c", leaf.Substring(1)));
            Assert.Equal("00000343", Scalar("select parentid from um_category where site = 'ALIEXPRESS' and categoryid = @c", "@c", parent.Substring(1)));
            Assert.Equal("Women " + leaf, Scalar("select nameen from aliexpress_category where cateid = @c", "@c", leaf));
        }

        [Fact]
        public void UpdatePropertiesKeepsTheAttributesThatAreNoSkuPropertiesWithTheirEnglishNames()
        {
            string full = "2" + new Random().Next(10000000, 99999999), shortId = full.Substring(1);
            Exec("insert into um_category (site, categoryid, categoryname) values ('ALIEXPRESS', @c, '连衣裙')", "@c", shortId);
            Exec("insert into aliexpress_category (cateid, shortid) values (@f, @c)", "@f", full, "@c", shortId);
            AeAttributes();

            JobRun run = Run("ALiExpress", "Product", "UpdateProperties", "x");

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Contains(run.Calls, c => ((string)c["path"]).Contains("api.getAttributesResultByCateId") && Form(c).Contains("cateId=" + full));
            Assert.Equal("2", Scalar("select string_agg(propertyid, ',') from um_property where site = 'ALIEXPRESS' and categoryid = @c", "@c", shortId));
            Assert.Equal("201457533", Scalar("select optionid from um_propertyoption where site = 'ALIEXPRESS' and categoryid = @c", "@c", shortId));
            Assert.Equal("Brand name", Scalar("select lrlval from eslres1 where lrlkey = 'ALIEXPRESS_PROPERTY_NAME_2'"));
        }

        [Fact]
        public void UpdateOnhandOfAStyleNotOnAliExpressOnlySaysSo()
        {
            string style = AeStyle();

            JobRun run = Run("ALiExpress", "Product", "UpdateOnhand", style);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            Assert.Contains(style + "系统没有匹配全球速卖通sku|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void UpdateInvySendsTheProductAgainWithTheSkusStockAndPutsItOnSale()
        {
            string style = AeStyle(), product = Listed(style);
            AeProduct(style);
            AeAttributes();
            Answer(AeHost, Ae("api.editAeProduct"), "_", "{\"success\":true,\"productId\":" + product + "}");
            Answer(AeHost, Ae("api.onlineAeProduct"), "_", "{\"success\":true}");

            JobRun run = RunInFolder("updateInvy", style);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            string edit = Form(Call(run, "api.editAeProduct"));
            Assert.Contains("productId=" + product, edit);
            Assert.Contains("\"ipmSkuStock\":10,\"skuStock\":true,\"aeopSKUProperty\":[{\"propertyValueId\":771,", edit);
            Assert.Contains("{\"propertyValueId\":361386,\"skuPropertyId\":5}],\"skuCode\":\"" + style + "0102\"", edit);
            Assert.Contains("deliveryTime=5&", edit);
            Assert.Contains("packageLength=47&", edit);
            Assert.Contains("subject=Red dress&", edit);
            Assert.Contains("productIds=" + product, Form(Call(run, "api.onlineAeProduct")));
            Assert.Equal(13L, Scalar("select sum(qty) from um_invylog where channel = 42 and skun like @s || '%' and status = 'Y'", "@s", style));
        }

        [Fact]
        public void UpdateInvyOnlySendsTheStockOfEachListedSku()
        {
            string style = AeStyle(), product = Listed(style);
            AeProduct(style);
            Answer(AeHost, Ae("api.editMutilpleSkuStocks"), "_", "{\"success\":true,\"modifyCount\":2}");

            JobRun run = Run("ALiExpress", "Product", "updateInvyOnly", style);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            string body = Form(Call(run, "api.editMutilpleSkuStocks"));
            Assert.Contains("skuStocks={\"771:1\":10,\"771:2\":3}", body);
            Assert.Contains("全球速卖通:" + style + "更新库存成功|", run.Log);
        }

        [Fact]
        public void UploadProductListsTheNewStyleAndKeepsItsProductId()
        {
            string style = AeStyle(), product = "33" + new Random().Next(100000000, 999999999);
            AeAttributes();
            Answer(AeHost, Ae("api.postAeProduct"), "_", "{\"success\":true,\"productId\":" + product + "}");

            JobRun run = RunInFolder("UploadProduct", style);

            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
            string post = Form(Call(run, "api.postAeProduct"));
            Assert.Contains("categoryId=200000345&", post);
            Assert.Contains("productPrice=199.00&", post);
            Assert.Contains("keyword=dress&", post);
            Assert.Contains("aeopAeProductPropertys=[{\"attrNameId\":\"2\",\"attrValueId\":\"201457533\"}]", post);
            Assert.Contains("\"ipmSkuStock\":3,\"skuStock\":false,", post);
            Assert.Equal(product, Scalar("select ukusku from unskun where uksite = 'ALIEXPRESS' and ukgsku = @s", "@s", style));
        }
    }
}
