/*
 * Runs the MIBERA shop's product, category, on-sale and order jobs end to end. Each test first
 * writes the ERP rows it needs with Exec. It then registers the answers that the SyncService, the
 * Taobao router, the Qimen gateway or a SOAP endpoint will give, because the job makes those calls
 * while Run executes. After one job has run, the test checks the rows written, the values the job
 * sent, and its log or mails. The private helpers build shared pieces: a style-to-item mapping,
 * SyncService-shaped JSON envelopes, a payable trade with its SKU and receiver places, and ERP
 * orders tied to a trade through their CFROM and CREFE properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json.Linq;
using Top.Api.Domain;
using Top.Api.Response;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the MIBERA shop (a Taobao shop: MIBERAOrder, MIBERAProduct, MIBERACategory,
    /// MIBERAOnSale), run from the start against the stand-ins.
    /// </summary>
    public class MIBERAJobTests
    {
        // Taobao's open platform and the maker's SyncService (service reference tmallsync).
        private const string TopHost = "gw.api.taobao.com", TopPath = "/router/rest";
        /// <summary>
        /// The SyncService's SOAP endpoints that Answer registers below (SDK.svc and the MALLHTML
        /// web service) sit on this loopback host, under their /UnionMallSync paths.
        /// </summary>
        private const string SyncHost = "127.0.0.1";

        /// <summary>
        /// Shared by every test of the class. xUnit may run other classes at the same time and
        /// Random is not thread-safe, so PaidTrade draws from it only inside a lock on this
        /// instance.
        /// </summary>
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// Registers the JSON answers that the job gets when it calls the named router API at
        /// TopHost and TopPath. The api string is the router method name, such as
        /// taobao.item.img.delete.
        /// </summary>
        private static void Top(string api, params string[] json)
        {
            Answer(TopHost, TopPath, api, json);
        }

        /// <summary>
        /// Wraps a bare item JSON in the item_seller_get_response envelope under item, because the
        /// job reads the item from ItemResponse in that shape. For example, {"num_iid":5} becomes
        /// {"item_seller_get_response":{"item":{"num_iid":5}}}.
        /// </summary>
        private static tmallsync.GetItemResponse StoredItem(string itemJson)
        {
            return new tmallsync.GetItemResponse { ItemResponse = "{\"item_seller_get_response\":{\"item\":" + itemJson + "}}" };
        }

        // An item of the style on the shop, known to the ERP by its SKU mapping (unskun).
        private static long MallItem(string style)
        {
            long iid = NewIid();
            // Style-level row: the mall item id goes into ukusty as text, the first SKU code (the
            // style plus 0101) into ukgsku, and the style into ukgsty, with ukunum starting at 0.
            // ukusku only gets a fresh code, not a mall SKU id.
            Exec("insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum) values ('MIBERA', @k, @i, @g, @s, '0')",
                "@k", NewID("K"), "@i", iid.ToString(), "@g", style + "0101", "@s", style);
            return iid;
        }

        /// <summary>
        /// The SyncService lists one in-stock item whose outer_id is the style and whose single SKU
        /// has sku_id 5. No unskun row exists beforehand, so both rows checked below must come from
        /// the job itself.
        /// </summary>
        [Fact]
        public void DownloadSkuKeepsTheMallIdsOfTheItemsAndTheirSkus()
        {
            string style = NewCode("S", 10);
            long iid = NewIid();
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style
                + "\",\"approve_status\":\"instock\",\"created\":\"" + Now() + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"sku_id\":5}]}}") } });

            JobRun run = Run("MIBERA", "Product", "DownloadSku", "ALL");

            Ok(run);
            // The MIBERA style row keyed by the style: ukusku ends up holding the item id, and
            // ukunum is 1.
            Assert.Equal(new object[] { iid.ToString(), "1" }, Rows("select ukusku, ukunum from unskun where uksite = 'MIBERA' and ukgsku = @s", "@s", style).Rows[0].ItemArray);
            // The SKU row is kept under site 57 and keyed by the full SKU code. It links back to
            // the style and the item id and stores the mall SKU id 5 as text.
            Assert.Equal(new object[] { style, iid.ToString(), "5", "1" }, Rows("select ukgsty, ukusty, ukusku, ukunum from unskun where uksite = '57' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        // The SyncService answers the item list with an error, or not at all (the call throws).
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DownloadSkuThatCannotReadTheItemsKeepsTheStoredMallIds(bool errorAnswer)
        {
            string style = NewCode("S", 10);
            // Only the stored mapping exists, so the item list is what DownloadSku would read to
            // refresh it.
            MallItem(style);
            if (errorAnswer)
                Sync("GetItems", new tmallsync.GetItemsResponse { IsError = true, ErrMsg = "服务不可用" });

            JobRun run = Run("MIBERA", "Product", "DownloadSku", "ALL");

            Ok(run);
            // The row MallItem wrote has to survive unchanged in number. A failed read must
            // neither clear the mapping nor add a second row for the style.
            Assert.Equal(1L, Scalar("select count(*) from unskun where uksite = 'MIBERA' and ukgsty = @s", "@s", style));
            // GetItems is asked exactly once, with no retry after the error answer or the failed
            // call.
            Assert.Single(run.CallsTo("GetItems"));
        }

        // UpdateInstock only calls iteminstock.
        [Theory]
        [InlineData("iteminstock")]
        [InlineData("UpdateInstock")]
        public void ItemInstockTakesTheStylesItemOnSaleOff(string job)
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The item is reported as on sale, so taking it off the shelf has an effect to check.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run("MIBERA", "Product", job, style);

            Ok(run);
            // Both job names lead to one delisting call that carries the mall item id from the
            // mapping.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
            // The log entry is the style followed by the success text and closed by |.
            Assert.Contains(style + " 商品下架成功|", run.Log);
        }

        // UpdateOnsale only calls itemonsale.
        [Theory]
        [InlineData("itemonsale")]
        [InlineData("UpdateOnsale")]
        public void ItemOnsaleListsTheWarehousedItemWithItsSkusStock(string job)
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The item is in the warehouse and has two SKUs with 3 and 5 in stock. The listing
            // call must carry their sum, 3 + 5 = 8, as Num.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\",\"skus\":{\"sku\":[{\"quantity\":3},{\"quantity\":5}]}}"));
            Sync("ItemUpdateListingExecute", new ItemUpdateListingResponse());

            JobRun run = Run("MIBERA", "Product", job, style);

            Ok(run);
            // Num is sent as the summed SKU quantity, not as an item-level quantity, which the
            // answer doesn't include.
            Assert.Equal(new[] { "8" }, Sent(run, "ItemUpdateListingExecute", "Num"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateListingExecute", "NumIid"));
        }

        [Fact]
        public void UpdatePriceSendsTheItemAtItsCheapestSkuPrice()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The style itself is priced at 299, which is higher than either SKU, so a result of
            // 299 would show that the style price was used.
            Exec("insert into um_style (style, price) values (@s, 299)", "@s", style);
            // The SKUs cost 259 and 279, so the item goes out at the lower one, 259, and each SKU
            // keeps its own price.
            Exec("insert into um_skun (skun, style, colrid, sizeid, price) values (@k, @s, '01', '01', 259), (@j, @s, '01', '02', 279)", "@k", style + "0101", "@j", style + "0102", "@s", style);
            // The mall item has the two SKUs with quantities 2 and 4, told apart by outer_id and
            // by their property pairs.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"title\":\"T恤\",\"price\":\"299.00\",\"desc\":\"\",\"property_alias\":\"\","
                + "\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"properties\":\"1627207:28341\",\"quantity\":2},{\"outer_id\":\"" + style + "0102\",\"properties\":\"1627207:28342\",\"quantity\":4}]}}"));
            Sync("ItemUpdateOldExecute", new ItemUpdateResponse());
            // Answers the SDK service's CancelOnhandMovementByStyle SOAP call, which the job also
            // makes for the style.
            Answer(SyncHost, "/UnionMallSync/UMSDK/SDK.svc", "CancelOnhandMovementByStyle", Soap("<CancelOnhandMovementByStyleResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("MIBERA", "Product", "UpdatePrice", style);

            Ok(run);
            // Prices are sent with two decimals. skuPrices and skuQutys are comma-joined in the
            // mall's SKU order, and the mall quantities 2 and 4 go back unchanged.
            Assert.Equal(new[] { "259.00" }, Sent(run, "ItemUpdateOldExecute", "price"));
            Assert.Equal(new[] { "259.00,279.00" }, Sent(run, "ItemUpdateOldExecute", "skuPrices"));
            Assert.Equal(new[] { "2,4" }, Sent(run, "ItemUpdateOldExecute", "skuQutys"));
            // The onhand-movement cancel is sent with the style code as styleID.
            Assert.Equal(new[] { style }, Sent(run, "CancelOnhandMovementByStyle", "styleID"));
        }

        [Fact]
        public void UpdatePriceOfAStyleBarredFromPriceUpdatesSendsNothing()
        {
            string style = NewCode("S", 10);
            // The updateprice setting Y bars this style from price updates. Nothing else is set up
            // for it, not even a mall item.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('MIBERA', @s, 'updateprice', 'Y')", "@s", style);

            JobRun run = Run("MIBERA", "Product", "UpdatePrice", style);

            Ok(run);
            // The job must make no outside call at all, not even to read the item, so the setting
            // is checked before any request.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void UpdateOnhandOfASkuSendsItsStockLessTheBufferAndWhatTheMallHolds()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = MallItem(style);
            // The SKU has 10 on hand in um_skun. The item's only mall SKU has the same outer_id,
            // so the stock is matched by code.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", sku, "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The router reports that the mall holds 2 of the SKU as with_hold_quantity, and the
            // job subtracts these before it sets the quantity.
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"with_hold_quantity\":2}]}}}");
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("MIBERA", "Product", "UpdateOnhand", sku);

            Ok(run);
            // 10 on hand, less the buffer of 3 and the 2 the mall holds.
            string body = string.Join("\n", run.CallsTo("taobao.item.quantity.update").Select(c => c["body"].ToString()));
            Assert.Contains("quantity=5", body);
            Assert.Contains("outer_id=" + sku, body);
            // The stock push is logged in um_invylog under channel 57, with the quantity actually
            // sent (5) and status Y.
            Assert.Equal(new object[] { 5, "Y" }, Rows("select qty, status from um_invylog where channel = 57 and skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        // The item of a style as the SyncService gives it, its update schema with the freight fields, and the answer to its update.
        private static void FreightSchema(string style, long iid)
        {
            // The item is in a Tmall category and on sale, so the schema update applies to it.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":50000671}"));
            // The update schema offers freight_payer as a single check with option values 2 and 1,
            // and postage_id as a free input. The freight jobs fill these fields and send the rule
            // back as XmlData.
            Sync("TmallItemUpdateSchemaGet", new TmallItemUpdateSchemaGetResponse { UpdateItemResult = "<itemRule><field id=\"freight_payer\" name=\"运费\" type=\"singleCheck\"><options>"
                + "<option displayName=\"卖家\" value=\"2\"/><option displayName=\"买家\" value=\"1\"/></options></field><field id=\"postage_id\" name=\"模板\" type=\"input\"/></itemRule>" });
            // Answers the schema update itself. Its content is not checked, only what was sent to
            // it.
            Sync("TmallItemSchemaUpdateExecute", new TmallItemSchemaUpdateResponse());
        }

        [Fact]
        public void FreeShippingUpdatesTheItemWithoutAPostageTemplate()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The freight helper sets up the item read, the schema and the update answer, so only
            // the job name differs from the test below.
            FreightSchema(style, iid);

            JobRun run = Run("MIBERA", "Product", "FreeShipping", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "TmallItemSchemaUpdateExecute", "ItemId"));
            // Free shipping sets the postage template to 0. The job writes type before name, so
            // the expected field text uses that attribute order.
            Assert.Contains("<field id=\"postage_id\" type=\"input\" name=\"模板\"><value>0</value></field>", Sent(run, "TmallItemSchemaUpdateExecute", "XmlData").Single());
        }

        [Fact]
        public void ShippingUpdatesTheItemWithTheShopsPostageTemplate()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            FreightSchema(style, iid);

            JobRun run = Run("MIBERA", "Product", "Shipping", style);

            Ok(run);
            string xml = Sent(run, "TmallItemSchemaUpdateExecute", "XmlData").Single();
            // Paid shipping picks freight_payer option value 1 from the two that the schema
            // offers.
            Assert.Contains("<field id=\"freight_payer\" type=\"singleCheck\" name=\"运费\"><value>1</value></field>", xml);
            // postage_id gets the shop's own template id, which is fixed by the job and not by the
            // schema.
            Assert.Contains("<field id=\"postage_id\" type=\"input\" name=\"模板\"><value>2031225050</value></field>", xml);
        }

        [Fact]
        public void UpdateImageReplacesAllButTheMainPictureOfTheStylesItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // The item has three pictures, 11, 12 and 13. The first is the main picture and must
            // stay.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"item_imgs\":{\"item_img\":[{\"id\":11},{\"id\":12},{\"id\":13}]}}"));
            // Answers each delete call. Its id is not checked against what was sent.
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":12}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());

            JobRun run = RunWithColourPhotos("MIBERA", "UpdateImage", style, style);

            Ok(run);
            // Only 12 and 13 are deleted, one call each and in order, identified by the id form
            // value.
            Assert.Equal(new[] { "12", "13" }, FormValues(run, "taobao.item.img.delete", "id"));
            SyncPhotosUploaded(run);
        }

        [Fact]
        public void UpdateImageByPropReplacesAllButTheMainPictureOfEachItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + "}"));
            // This job reads the item through ItemSellerGetExecute, which gives pictures 21 and 22
            // and a property alias naming colour 01.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, PropertyAlias = "1627207:28341:01 Black;",
                ItemImgs = new List<ItemImg> { new ItemImg { Id = 21 }, new ItemImg { Id = 22 } } } });
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":22}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());

            JobRun run = RunWithColourPhotos("MIBERA", "UpdateImageByProp", style, style);

            Ok(run);
            // Of the two pictures, only 22 goes, in a single delete call, so the main picture 21
            // is kept.
            Assert.Contains("id=22", Body(run, "taobao.item.img.delete"));
            Assert.Single(run.CallsTo("taobao.item.img.delete"));
            SyncPhotosUploaded(run);
        }

        [Fact]
        public void UpdateSkuImageByPropReplacesTheColourPicturesOfTheItemsOnSaleWithEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Photos of colours 01 and 02 at 1000 by 1000 for the style, in the product photo
            // folder that the job reads.
            Photos(@"\\photoserver.example\productphoto", style, "01_1_2_6_1000_1000.jpg", "02_1_2_6_1000_1000.jpg");
            // The job runs with no style given below, so it works on the listed items rather than
            // on a single style.
            Listed(new Item { NumIid = iid, OuterId = style });
            // The alias ties colour codes 01 and 02 to the property pairs 1627207:28341 and
            // 1627207:28342. The item already has one colour picture, 31.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;1627207:28342:02 Red;\",\"prop_imgs\":{\"prop_img\":[{\"id\":31}]}}"));
            Sync("ItemPropimgDeleteExecute2", new ItemPropimgDeleteResponse());
            Sync("ItemPropimgUploadExecute2", new ItemPropimgUploadResponse());

            JobRun run = Run("MIBERA", "Product", "UpdateSkuImageByProp");

            Ok(run);
            // The old colour picture 31 is deleted before the new ones are uploaded.
            Assert.Equal(new[] { "31" }, Sent(run, "ItemPropimgDeleteExecute2", "Id"));
            // One upload per colour, each with the 0800 by 0800 B2C file name derived from that
            // colour's 1000 by 1000 photo.
            Assert.Equal(new[] { "01_1_2_6_0800_0800_B2C.jpg", "02_1_2_6_0800_0800_B2C.jpg" }, Sent(run, "ItemPropimgUploadExecute2", "FileName"));
            // Each upload carries the property pair that the alias gives for its colour code, in
            // the same order as the files.
            Assert.Equal(new[] { "1627207:28341", "1627207:28342" }, Sent(run, "ItemPropimgUploadExecute2", "properties_Must"));
        }

        // A style with its title on the shop, and its item on the mall (in category 16) as the SyncService gives it.
        private static long TitledItem(string style, string title)
        {
            long iid = MallItem(style);
            // oriprice and price are both 99, matching the mall price of 99.00, so these tests
            // don't change the price.
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 99, 99, '01')", "@s", style);
            // The shop title is kept in um_stylesetting under the key Title, and the updates send
            // this value as the item title.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('MIBERA', @s, 'Title', @t)", "@s", style, "@t", title);
            // The item is on sale in category 16 with one picture, 1. The category tests attach
            // the style to the same id 16.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":16,\"price\":\"99.00\",\"item_imgs\":{\"item_img\":[{\"id\":1}]}}"));
            return iid;
        }

        /// <summary>
        /// An item rule with only a title input. UpdateDesc adds update_fields to it to form the
        /// incremental schema.
        /// </summary>
        private const string TitleSchema = "<itemRule><field id=\"title\" name=\"标题\" type=\"input\"/></itemRule>";

        [Fact]
        public void UpdateDescSendsTheTitleAsAnIncrementalUpdate()
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = TitledItem(style, title);
            // The incremental schema adds update_fields, a multi check in which the update lists
            // the fields it touches.
            Sync("TmallItemIncrementUpdateSchemaGet", new TmallItemIncrementUpdateSchemaGetResponse { UpdateItemResult = TitleSchema.Replace("</itemRule>",
                "<field id=\"update_fields\" name=\"更新字段\" type=\"multiCheck\"/></itemRule>") });
            Sync("TmallItemSchemaIncrementUpdate", new TmallItemSchemaIncrementUpdateResponse());

            JobRun run = Run("MIBERA", "Product", "UpdateDesc", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "TmallItemSchemaIncrementUpdate", "ItemId"));
            string xml = Sent(run, "TmallItemSchemaIncrementUpdate", "XmlData").Single();
            // The title field is filled with the title from um_stylesetting, with the attributes
            // in type-then-name order.
            Assert.Contains("<field id=\"title\" type=\"input\" name=\"标题\"><value>" + title + "</value></field>", xml);
            // update_fields must name title, sell_points and description, in that order.
            Assert.Contains("<value>title</value><value>sell_points</value><value>description</value>", xml);
        }

        // UpdateProperties runs the same update as UpdateCategory.
        [Theory]
        [InlineData("UpdateCategory")]
        [InlineData("UpdateProperties")]
        public void UpdateCategorySendsTheTitlePropertiesAndSuggestionsOfTheItemInItsCategory(string job)
        {
            string style = NewCode("S", 10), title = NewID("T恤"), cid = "16";
            long iid = TitledItem(style, title);
            // The category row is inserted only when no categorytype 0 row for site MIBERA and id
            // 16 exists, so tests that share the table and the id don't add it twice.
            Exec("insert into um_category (site, categoryid, categoryname) select 'MIBERA', @c, 'T恤' where not exists (select 1 from um_category where site = 'MIBERA' and categoryid = @c and categorytype = 0)", "@c", cid);
            // Attaches the style to category 16 for this shop, which is how the job finds the
            // category to update in.
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('MIBERA', @s, @c)", "@s", style, "@c", cid);
            // Answers the SOAP call for suggested styles with two lines of text.
            Answer(SyncHost, "/UnionMallSync/MALLHTML/WS", "GetTaoBaoSuggestStyles", Soap("<GetTaoBaoSuggestStylesResponse xmlns=\"http://tempuri.org/\"><GetTaoBaoSuggestStylesResult>搭配\n推荐</GetTaoBaoSuggestStylesResult></GetTaoBaoSuggestStylesResponse>"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = RunWithColourPhotos("MIBERA", job, style, style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            Assert.Equal(new[] { title }, Sent(run, "ItemUpdateExecute2", "title"));
            // InputStr is the first eight characters of the style, a comma, and then a fixed
            // suffix.
            Assert.Equal(new[] { style.Substring(0, 8) + ",EULA/尤娜" }, Sent(run, "ItemUpdateExecute2", "InputStr"));
        }

        // The item has the style's property 20 with another value, and a property 20000 whose pid holds "20".
        [Fact]
        public void UpdateCategoryReplacesOnlyTheEntryOfTheStylesPropertyInTheItemsProps()
        {
            string style = NewCode("S", 10), cid = "16";
            long iid = TitledItem(style, NewID("T恤"));
            // Carries props 20000:1;20:5, so the update meets both the entry that matches the
            // style's property and one whose pid only starts with the same digits.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":16,\"price\":\"99.00\",\"props\":\"20000:1;20:5\",\"item_imgs\":{\"item_img\":[{\"id\":1}]}}"));
            Exec("insert into um_category (site, categoryid, categoryname) select 'MIBERA', @c, 'T恤' where not exists (select 1 from um_category where site = 'MIBERA' and categoryid = @c and categorytype = 0)", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('MIBERA', @s, @c)", "@s", style, "@c", cid);
            // The style's property 20 with option 300 is what the item's 20 entry has to become.
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid) values ('MIBERA', @s, '20', '300')", "@s", style);
            Answer(SyncHost, "/UnionMallSync/MALLHTML/WS", "GetTaoBaoSuggestStyles", Soap("<GetTaoBaoSuggestStylesResponse xmlns=\"http://tempuri.org/\"><GetTaoBaoSuggestStylesResult></GetTaoBaoSuggestStylesResult></GetTaoBaoSuggestStylesResponse>"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = RunWithColourPhotos("MIBERA", "UpdateCategory", style, style);

            Ok(run);
            // Filtering on the prefix 20 keeps both entries. So this checks that 20000:1 is left
            // as it was, that 20:5 became 20:300, and that no second 20 entry was added. Matching
            // on the text 20 alone would also catch 20000:1.
            Assert.Equal(new[] { "20000:1", "20:300" }, Sent(run, "ItemUpdateExecute2", "Props").Single().Split(';').Where(e => e.StartsWith("20")));
        }

        [Fact]
        public void UploadProductAddsTheProductAndThenTheItemOfTheStyleWithItsMainPhoto()
        {
            // A new category id, so the insert below can't clash with the shared category 16.
            string style = NewCode("S", 10), title = NewID("T恤"), cid = NewIid().ToString();
            long iid = NewIid();
            // The original price is 398 but the selling price is 199, and the product is added at
            // 199.00.
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 398, 199, '01')", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('MIBERA', @s, 'Title', @t)", "@s", style, "@t", title);
            Exec("insert into um_category (site, categoryid, categoryname) values ('MIBERA', @c, 'T恤')", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('MIBERA', @s, @c)", "@s", style, "@c", cid);
            // GetHtml returns the description HTML escaped inside the SOAP body. The item's
            // desc_must must carry it unescaped.
            Answer(SyncHost, "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p&gt;详情&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
            // The product id 555 from ProductAddExecute2 must be passed to ItemAddExecute2 as
            // productId, so the product is added before the item.
            Sync("ProductAddExecute2", new ProductAddResponse { Product = new Product { ProductId = 555 } });
            Sync("ItemAddExecute2", new ItemAddResponse { Item = new Item { NumIid = iid, OuterId = style } });
            // After the item is added, the job reads it back by its new id through
            // ItemSellerGetExecute. The empty SKU and picture lists give it nothing more to
            // change.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, Cid = long.Parse(cid), Props = "", Title = title, Price = "199.00",
                Skus = new List<Sku>(), PropImgs = new List<PropImg>() } });

            JobRun run = RunWithColourPhotos("MIBERA", "UploadProduct", style, style + "01");

            Ok(run);
            Assert.Equal(new[] { "199.00" }, Sent(run, "ProductAddExecute2", "price"));
            // The item is added in the style's category, under the new product and with the shop
            // title.
            Assert.Equal(new[] { cid, "555", title }, Sent(run, "ItemAddExecute2", "cid_must").Concat(Sent(run, "ItemAddExecute2", "productId")).Concat(Sent(run, "ItemAddExecute2", "title_must")));
            Assert.Equal(new[] { "<p>详情</p>" }, Sent(run, "ItemAddExecute2", "desc_must"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemSellerGetExecute", "NumIid"));
            // Both calls upload the same main photo of colour 01 at 0800 by 0800, first for the
            // product and then for the item.
            Assert.Equal(new[] { "01_1_2_1_0800_0800_B2C.jpg", "01_1_2_1_0800_0800_B2C.jpg" }, Sent(run, "ProductAddExecute2", "FileName").Concat(Sent(run, "ItemAddExecute2", "FileName")));
        }

        [Fact]
        public void CategoryDownLoadSavesTheShopsOwnCategories()
        {
            long cid = NewIid();
            // One top-level category of the seller, with parent_cid 0.
            Top("taobao.sellercats.list.get", "{\"sellercats_list_get_response\":{\"seller_cats\":{\"seller_cat\":[{\"cid\":" + cid + ",\"name\":\"春装\",\"parent_cid\":0}]}}}");

            JobRun run = Run("MIBERA", "Category", "DownLoad");

            Ok(run);
            // A parent_cid of 0 is saved with isroot Y, and the shop's own categories get
            // categorytype 1.
            Assert.Equal(new object[] { "春装", 1, "Y" }, Rows("select categoryname, categorytype, isroot from um_category where site = 'MIBERA' and categoryid = @c", "@c", cid.ToString()).Rows[0].ItemArray);
            // The shop's nick is sent in the form body, URL-escaped.
            Assert.Contains("nick=" + Uri.EscapeDataString(MIBERA.MIBERASetting.UNION_MALL_NAME), run.CallsTo("taobao.sellercats.list.get").Single()["body"].ToString());
        }

        [Fact]
        public void CategoryDownLoadWithAnErrorAnswerSavesNothing()
        {
            // The router answers with an error_response instead of the category list.
            Top("taobao.sellercats.list.get", "{\"error_response\":{\"code\":27,\"msg\":\"Invalid session\"}}");

            JobRun run = Run("MIBERA", "Category", "DownLoad");

            Ok(run);
            // The log line carries the router's msg and code and ends with |F.
            Assert.Contains("Taobao GetSellerCat error msg:Invalid session; error code: 27|F", run.Log);
        }

        [Fact]
        public void OnSaleDownLoadSavesThePriceTheShopPageShowsForEachItemOnSale()
        {
            string style = NewCode("S", 10);
            // One item on sale, whose outer_id is the style.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":1,\"outer_id\":\"" + style + "\"}") } });
            // The shop's category page shows the discounted price in a value span after a currency
            // symbol. The job stores that text, 129.00.
            Answer("shop.example", "/category.htm", "_", "<html>\n\t<span class=\"after-discount\"><span class=\"symbol\">&yen;</span>\n<span class=\"value\">129.00</span></span></html>");

            JobRun run = Run("MIBERA", "OnSale", "DownLoad");

            Ok(run);
            // The price is stored as text under the style, as read from the page.
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'MIBERA' and styleid = @s", "@s", style));
            // The page is searched by keyword, the first eight characters of the style, given as
            // the last query parameter.
            Assert.Equal("keyword=" + style.Substring(0, 8), run.Calls.Single(c => (string)c["host"] == "shop.example")["query"].ToString().Split('&').Last());
        }

        // The SyncService doesn't answer the item list: the call throws.
        [Fact]
        public void OnSaleDownLoadEndsWhenTheItemsCannotBeRead()
        {
            // Nothing is registered for GetItems, so the only call fails.
            JobRun run = Run("MIBERA", "OnSale", "DownLoad");

            Ok(run);
            // After the failed list there is no retry and no page request.
            Assert.Single(run.CallsTo("GetItems"));
        }

        [Fact]
        public void GetOnSaleInvyOfAStyleSavesTheStockOfItsSkus()
        {
            string style = NewCode("S", 10), sku = style + "0101";
            long iid = MallItem(style);
            // The style's item has one SKU with 6 in stock.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"quantity\":6}]}}"));

            JobRun run = Run("MIBERA", "OnSale", "GetOnSaleInvy", style);

            Ok(run);
            // That quantity is stored in um_onsaleinvy under channel 57, keyed by the SKU and with
            // its style.
            Assert.Equal(new object[] { 6, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = '57' and skuid = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void GetOnSaleInvyBysiteSavesTheStockOnSaleUnderTheSiteAndDelistsAnItemWithoutSkus()
        {
            // site is a new channel code, and the stock is saved under it instead of 57.
            string style = NewCode("S", 10), bare = NewCode("S", 10), site = NewID("X", 8);
            long iid = MallItem(style), bareIid = MallItem(bare);
            // Two pages of items on sale: the first holds both items, and the second is empty,
            // which ends the paging.
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { Items = new List<Item> { new Item { NumIid = iid, OuterId = style }, new Item { NumIid = bareIid, OuterId = bare } } },
                new ItemsOnsaleGetResponse { Items = new List<Item>() });
            // ItemSkusGetExecute2 answers with no SKUs.
            Sync("ItemSkusGetExecute2", new ItemSkusGetResponse { Skus = new List<Sku>() });
            // GetItem answers in turn: first the style's item with one SKU of 2, then the bare
            // item with an empty SKU list.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"quantity\":2}]}}"),
                StoredItem("{\"num_iid\":" + bareIid + ",\"outer_id\":\"" + bare + "\",\"skus\":{\"sku\":[]}}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run("MIBERA", "OnSale", "GetOnSaleInvyBysite", site);

            Ok(run);
            // The SKU's stock of 2 is saved under the site code given to the job.
            Assert.Equal(new object[] { 2, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = @c and skuid = @k", "@c", site, "@k", style + "0101").Rows[0].ItemArray);
            // Only the item with no SKUs is taken off sale.
            Assert.Equal(new[] { bareIid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
        }

        [Fact]
        public void GetOnSaleInvybySkuSavesTheSkusStockOnSale()
        {
            string sku = NewCode("K", 14);
            // Stock is read by the SKU's outer id.
            Sync("SkusCustomGetExecute2", new SkusCustomGetResponse { Skus = new List<Sku> { new Sku { OuterId = sku, Quantity = 5 } } });

            JobRun run = Run("MIBERA", "OnSale", "GetOnSaleInvybySku", sku);

            Ok(run);
            // The quantity 5 is saved under channel 57 for that SKU.
            Assert.Equal(5, Scalar("select quantity from um_onsaleinvy where channel = '57' and skuid = @k", "@k", sku));
            Assert.Equal(new[] { sku }, Sent(run, "SkusCustomGetExecute2", "OuterId"));
        }

        // GetRate of all orders only reads the rates.
        [Theory]
        [InlineData("GetTradeRate", "")]
        [InlineData("GetRate", "ALL")]
        public void GetTradeRateSavesTheRatesOfTheLastTwoDays(string job, string para)
        {
            long tid = NewIid();
            // The SyncService reports that there are more pages, while the rates themselves come
            // from the router, whose single page says has_next false.
            Sync("TraderatesGetExcute", new TraderatesGetResponse { HasNext = true });
            Top("taobao.traderates.get", "{\"traderates_get_response\":{\"trade_rates\":{\"trade_rate\":[{\"tid\":" + tid + ",\"oid\":2,\"role\":\"buyer\",\"nick\":\"n1\",\"result\":\"good\","
                + "\"created\":\"2026-12-01 10:00:00\",\"rated_nick\":\"shop\",\"item_title\":\"T-shirt\",\"item_price\":\"59.00\",\"content\":\"好\",\"num_iid\":3,\"valid_score\":true}]},\"has_next\":false}}");

            JobRun run = Run("MIBERA", "OnSale", job, para);

            Ok(run);
            // The rate is saved with num_iid as text, valid_score true as Y, and item_price 59.00
            // as a decimal.
            Assert.Equal(new object[] { "3", "Y", "good", 59m, "好" }, Rows("select numiid, validscore, result, itemprice, content from um_traderate where channel = 57 and tid = @t and oid = '2'", "@t", tid.ToString()).Rows[0].ItemArray);
            // There is exactly one router call, for page 1.
            Assert.Contains("page_no=1", run.CallsTo("taobao.traderates.get").Single()["body"].ToString());
        }

        [Fact]
        public void GetTradeRateSavesTheRatesOfASinglePage()
        {
            long tid = NewIid();
            // Here the SyncService reports no further page.
            Sync("TraderatesGetExcute", new TraderatesGetResponse { HasNext = false });
            Top("taobao.traderates.get", "{\"traderates_get_response\":{\"trade_rates\":{\"trade_rate\":[{\"tid\":" + tid + ",\"oid\":2,\"role\":\"buyer\",\"nick\":\"n1\",\"result\":\"good\","
                + "\"created\":\"2026-12-01 10:00:00\",\"rated_nick\":\"shop\",\"item_title\":\"T-shirt\",\"item_price\":\"59.00\",\"content\":\"好\",\"num_iid\":3,\"valid_score\":true}]},\"has_next\":false}}");

            JobRun run = Run("MIBERA", "OnSale", "GetTradeRate");

            Ok(run);
            // The single page's rate is still saved.
            Assert.Equal("good", Scalar("select result from um_traderate where channel = 57 and tid = @t and oid = '2'", "@t", tid.ToString()));
        }

        // GetLogisticsTrace of all orders runs the same search.
        [Theory]
        [InlineData("SearchLogisticsTrace", "")]
        [InlineData("GetLogisticsTrace", "ALL")]
        public void SearchLogisticsTraceSavesTheTraceOfEachWaitingOrder(string job, string para)
        {
            long tid = NewIid();
            string order = NewID("O");
            // A waiting trace row for the order and its tid, which the search fills in.
            Exec("insert into um_logisticstrace (channel, orderid, tid) values (57, @o, @t)", "@o", order, "@t", tid.ToString());
            Top("taobao.logistics.trace.search", "{\"logistics_trace_search_response\":{\"out_sid\":\"SF100\",\"company_name\":\"顺丰\",\"trace_list\":{\"transit_step_info\":["
                + "{\"status_time\":\"2026-12-01 10:00:00\",\"status_desc\":\"已揽收\"},{\"status_time\":\"2026-12-02 10:00:00\",\"status_desc\":\"已签收\"}]}}}");

            JobRun run = Run("MIBERA", "OnSale", job, para);

            Ok(run);
            // The last step says the parcel was signed for, so delivered gets the signed-for text
            // and status becomes Y.
            Assert.Equal(new object[] { "SF100", "顺丰", "对方已签收", "Y" }, Rows("select outsid, companyname, delivered, status from um_logisticstrace where orderid = @o", "@o", order).Rows[0].ItemArray);
            // Both transit steps are kept as rows of um_logisticstracelist.
            Assert.Equal(2L, Scalar("select count(*) from um_logisticstracelist where orderid = @o", "@o", order));
        }

        [Fact]
        public void GetLogisticsTraceOfATradeSavesItsTrace()
        {
            long tid = NewIid();
            // The trace has only an in-transit step.
            Top("taobao.logistics.trace.search", "{\"logistics_trace_search_response\":{\"out_sid\":\"YT200\",\"company_name\":\"圆通\",\"trace_list\":{\"transit_step_info\":["
                + "{\"status_time\":\"2026-12-01 10:00:00\",\"status_desc\":\"运输中\"}]}}}");

            JobRun run = Run("MIBERA", "OnSale", "GetLogisticsTrace", tid.ToString());

            Ok(run);
            // The row is created for the tid given. Since no step says signed, delivered stays
            // empty.
            Assert.Equal(new object[] { "YT200", "圆通", "" }, Rows("select outsid, companyname, delivered from um_logisticstrace where channel = 57 and tid = @t", "@t", tid.ToString()).Rows[0].ItemArray);
            // The search is made by the trade id given to the job.
            Assert.Contains("tid=" + tid, run.CallsTo("taobao.logistics.trace.search").Single()["body"].ToString());
        }

        /// <summary>
        /// Builds a 10-digit trade id ending in 7. The hash is masked to a non-negative value,
        /// taken modulo 900000000 and raised by 100000000, so the first nine digits run from
        /// 100000000 to 999999999. For example, a masked value of 1000000000 gives 100000000 +
        /// 100000000 = 200000000 and the id 2000000007, which still fits the long that the tests
        /// parse.
        /// </summary>
        private static string NewTid()
        {
            return (100000000 + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF) % 900000000).ToString() + "7";
        }

        // An ERP order of the shop for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            string id = NewCode("GIOCN", 12);
            // ohstat holds the order status and ohtinv the express number, which may be null or
            // empty.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // Every order gets CFROM MIBERA and CREFE with the tid first, the pair that SavedOrder
            // joins on. Extra props must come in name and value pairs, because an odd count makes
            // props[i + 1] run past the end.
            props = new[] { "CFROM", "MIBERA", "CREFE", tid }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        // The ERP order saved for the trade.
        private static DataRow SavedOrder(string tid)
        {
            // Single throws unless exactly one header has both properties, so a trade saved twice
            // fails the test.
            return Rows("select h.* from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid"
                + " join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'MIBERA'", "@tid", tid).Rows.Cast<DataRow>().Single();
        }

        // A trade waiting to be shipped, as the mall's JSON gives it: 2 of a SKU (its style and the receiver's places in the ERP) for 178 plus 10 post.
        private static string PaidTrade(string tid, out string sku)
        {
            sku = NewCode("A", 14);
            // The SKU's first 11 characters are its style, the next two its colour and the two
            // after that its size, so the code must be at least 15 characters long.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            int place;
            // Random is not thread-safe, so draws are serialised on the shared instance.
            lock (Rnd)
                place = Rnd.Next(100000, 900000000);
            string prov = NewID("省"), city = NewID("市");
            // The one random number serves as province, city and district id, so each trade's
            // receiver names are new and resolve to a single chain of places.
            Exec("insert into um_province (provid, country, provname, shortname) values (@id, 'CN', @p, @p)", "@id", place, "@p", prov);
            Exec("insert into um_city (cityid, provid, cityname, shortname) values (@id, @id, @c, @c)", "@id", place, "@c", city);
            Exec("insert into um_district (distid, cityid, distname) values (@id, @id, '黄浦区')", "@id", place);
            // The Alipay payment row is added only when missing, and all trades share it.
            Exec("insert into espaym (pmmakt, pmpaym, pmname, pmseqn) select 'CN', 'ALIPAY', '支付宝支付', 1 where not exists (select 1 from espaym where pmmakt = 'CN' and pmpaym = 'ALIPAY')");
            // The payment of 178.00 is the single order's 168.00 plus the 10.00 post fee, and its
            // 2 pieces make a unit price of 84.
            return "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\","
                + "\"buyer_nick\":\"buyer\",\"buyer_email\":\"one@example.com\",\"buyer_alipay_no\":\"a1@example.com\",\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\","
                + "\"payment\":\"178.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\",\"receiver_name\":\"张三\",\"receiver_state\":\"" + prov + "\",\"receiver_city\":\"" + city + "\","
                + "\"receiver_district\":\"黄浦区\",\"receiver_address\":\"某路1号\",\"receiver_mobile\":\"13800000000\",\"receiver_zip\":\"200000\","
                + "\"orders\":{\"order\":[{\"iid\":\"" + tid + "\",\"num\":2,\"title\":\"T-shirt\",\"payment\":\"168.00\",\"divide_order_fee\":\"168.00\",\"total_fee\":\"168.00\","
                + "\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}";
        }

        /// <summary>
        /// Wraps the trade JSON as the Result of GetOrderDetail, the text the job parses.
        /// </summary>
        private static tmallsync.GetOrderDetailResponse Detail(string json)
        {
            return new tmallsync.GetOrderDetailResponse { Result = json };
        }

        [Fact]
        public void DownloadSavesThePendingTradeAsAnErpOrderAndReportsIt()
        {
            string tid = NewTid(), sku;
            string trade = PaidTrade(tid, out sku);
            // GetProcessOrders gives one pending trade and then an empty list.
            Sync("GetProcessOrders", new[] { new tmallsync.GetProcessOrdersResponse { Tid = long.Parse(tid) } }, new tmallsync.GetProcessOrdersResponse[0]);
            Sync("GetOrderDetail", Detail(trade));
            Sync("SaveProcessOrder", new tmallsync.GetSaveResponse());
            // The marked trades that the first ten minutes of each hour look for: none.
            Top("taobao.trades.sold.increment.get", "{\"trades_sold_increment_get_response\":{\"total_results\":0,\"trades\":{\"trade\":[]}}}");

            JobRun run = Run("MIBERA", "Order", "Download");

            Ok(run);
            DataRow order = SavedOrder(tid);
            string id = order["ohtxnt"].ToString();
            // ohcust is the buyer's email, and ohtamt is 168, the goods payment without the post
            // fee.
            Assert.Equal(new object[] { "one@example.com", 168m }, new[] { order["ohcust"], order["ohtamt"] });
            // One order line: 2 of the SKU at 168 / 2 = 84.
            Assert.Equal(new object[] { sku, 2, 84m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows.Cast<DataRow>().Single().ItemArray);
            // um_tradeid links the trade to the new ERP order, with status Y and step 1.
            Assert.Equal(new object[] { id, "Y", 1 }, Rows("select eshopid, status, step from um_tradeid where site = 'MIBERA' and tradeid = @t", "@t", tid).Rows[0].ItemArray);
            // The trade is reported back with its tid and the new order id.
            Assert.Equal(new[] { tid, id }, Sent(run, "SaveProcessOrder", "tid").Concat(Sent(run, "SaveProcessOrder", "eid")));
            // GetProcessOrders is called three times in one run.
            Assert.Equal(3, run.CallsTo("GetProcessOrders").Count);
        }

        [Fact]
        public void SaveOrderSavesTheTradesThatFailedBefore()
        {
            string tid = NewTid(), sku;
            Sync("GetOrderDetail", Detail(PaidTrade(tid, out sku)));
            // Status F marks the trade as failed before. SaveOrder picks it up, reads its detail
            // and links it to the new order.
            Exec("insert into um_tradeid (site, tradeid, status) values ('MIBERA', @t, 'F')", "@t", tid);

            JobRun run = Run("MIBERA", "Order", "SaveOrder");

            Ok(run);
            Assert.Equal(new object[] { SavedOrder(tid)["ohtxnt"], "Y" }, Rows("select eshopid, status from um_tradeid where site = 'MIBERA' and tradeid = @t", "@t", tid).Rows[0].ItemArray);
            // The SOAP body carries the tid as element text, hence the > and < around it.
            Assert.Contains(run.CallsTo("GetOrderDetail"), c => c["body"].ToString().Contains(">" + tid + "<"));
        }

        [Fact]
        public void DownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid();
            // An order in status P already exists for the trade, so nothing is read and only the
            // report is sent.
            string id = ErpOrder(tid, "P", null);
            Sync("SaveProcessOrder", new tmallsync.GetSaveResponse());

            JobRun run = Run("MIBERA", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            Assert.Empty(run.CallsTo("GetOrderDetail"));
            // The existing order's id and its status P are reported.
            Assert.Equal(new[] { id, "P" }, Sent(run, "SaveProcessOrder", "eid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        // An order held (B) for the trade, whose amount (none) is not the 188.00 paid: the trade's mark is cleared, and stays so.
        [Fact]
        public void DownLoadTradeDetailNewLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku;
            // The held order has no amount set, so it can't match the 188.00 paid.
            string id = ErpOrder(tid, "B", null);
            Sync("GetOrderDetail", Detail(PaidTrade(tid, out sku)));
            Sync("SaveProcessOrder", new tmallsync.GetSaveResponse());

            JobRun run = Run("MIBERA", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            // The report must not name the held order.
            Assert.DoesNotContain(id, run.CallsTo("SaveProcessOrder").Single()["body"].ToString());
        }

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            // One page with each tid, then an empty page that ends the paging. SendGoodsTop
            // answers the shipping calls.
            Sync("GetTrades", new tmallsync.Trade_FullinfosGetResponse { Orders = tids.Select(t => new tmallsync.TradeOrder { Tid = long.Parse(t), JDPModified = "2026-01-01 10:00:00" }).ToArray() },
                new tmallsync.Trade_FullinfosGetResponse { Orders = new tmallsync.TradeOrder[0] });
            Sync("SendGoodsTop", new LogisticsOfflineSendResponse());
        }

        [Fact]
        public void CompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            // A shipped order with status Y, an express number and carrier code SFE in SLEND.
            string id = ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            TradesAndSendGoods(tid);

            JobRun run = Run("MIBERA", "Order", "Completed", id);

            Ok(run);
            // The log entry starts with the job name, the order id and the success text.
            Assert.Contains(run.Log, l => l.StartsWith("MIBERAOrder Completed(" + id + ")执行成功"));
            // The carrier code SFE goes out as company code SF, with the express number as OutSid,
            // together with the trade id.
            Assert.Equal(new[] { "SF", "SF1234567890", tid }, new[] { "CompanyCode", "OutSid", "Tid" }.SelectMany(e => Sent(run, "SendGoodsTop", e)));
        }

        [Fact]
        public void CompletedShipsNoReturnOrder()
        {
            // RETUN Y marks a return or exchange order.
            string id = ErpOrder(NewTid(), "Y", "SF1234567890", "SLEND", "SFE", "RETUN", "Y");

            JobRun run = Run("MIBERA", "Order", "Completed", id);

            Ok(run);
            Assert.Contains("退换货单不执行发货:Y|", run.Log);
            // No call at all is made, and the log says why.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderThatTaobaoClosed()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            // The trade was closed by Taobao, so the waiting ERP order is set to status I.
            Sync("GetOrderDetail", Detail("{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"TRADE_CLOSED_BY_TAOBAO\"}}}"));

            // Run without an order id: the job finds the waiting orders itself.
            JobRun run = Run("MIBERA", "Order", "Cancel");

            Ok(run);
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains(run.CallsTo("GetOrderDetail"), c => c["body"].ToString().Contains(">" + tid + "<"));
        }

        [Fact]
        public void CancelOrderClosesTheUnpaidTradeOnTheMall()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            Sync("GetOrderDetail", Detail("{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_BUYER_PAY\"}}}"));
            // The close answer echoes the trade id.
            Sync("TradeClose", new tmallsync.Trade_CloseResponse { JsonResponse = "{\"trade_close_response\":{\"trade\":{\"tid\":" + tid + "}}}" });

            JobRun run = Run("MIBERA", "Order", "CancelOrder", id);

            Ok(run);
            // The trade is closed with its tid and the reason text 买家不想买了.
            Assert.Equal(new[] { tid, "买家不想买了" }, Sent(run, "TradeClose", "tid").Concat(Sent(run, "TradeClose", "closeReason")));
            // A mail reports the successful cancel with the order id.
            Assert.Contains(run.Mails, m => m.StartsWith("TBBSX取消订单\nTBBSX取消订单程序:取消订单操作成功" + id));
        }

        // The mall answers the trade's detail with an error, through the SyncService or the Qimen gateway.
        [Theory]
        [InlineData("CancelOrder")]
        [InlineData("CancelOrderQimen")]
        public void CancelOrderOfATradeWhoseDetailIsAnErrorClosesNothing(string job)
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            // The same error answer is set up for both paths. For the gateway it is wrapped as a
            // non-error result whose Result is the error JSON.
            string error = "{\"error_response\":{\"code\":15,\"msg\":\"Remote service error\",\"sub_msg\":\"交易不存在\"}}";
            Sync("GetOrderDetail", Detail(error));
            Qimen("selbevo.order.getorddetail", QimenResult(new JObject { ["IsError"] = false, ["Result"] = error }));

            JobRun run = Run("MIBERA", "Order", job, id);

            Ok(run);
            // The sub_msg reaches the log, marked |F.
            Assert.Contains("交易不存在|F", run.Log);
            // No close call is made on either path.
            Assert.Empty(run.CallsTo("TradeClose").Concat(run.CallsTo("selbevo.qimen.tradeclose")));
        }

        [Fact]
        public void ClearSendGoodShipsAgainTheShippedOrdersOfTheWaitingTrades()
        {
            string tid = NewTid();
            // A shipped order with carrier code YDA.
            ErpOrder(tid, "Y", "YD1234567890", "SLEND", "YDA");
            TradesAndSendGoods(tid);

            JobRun run = Run("MIBERA", "Order", "ClearSendGood");

            Ok(run);
            // Two GetTrades calls: the page with the trade, and the empty page that ends the list.
            Assert.Equal(2, run.CallsTo("GetTrades").Count);
            // YDA goes out mapped to its company code, for the listed trade.
            Assert.Equal(new[] { "YUNDA", tid }, Sent(run, "SendGoodsTop", "CompanyCode").Concat(Sent(run, "SendGoodsTop", "Tid")));
        }

        [Fact]
        public void ReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            ErpOrder(tid, "Y", "EMS123456789", "SLEND", "EMS");
            // Status V with an empty express number: listed by the mall but not shipped.
            ErpOrder(waiting, "V", "", "SLEND", "EMS");
            TradesAndSendGoods(tid, waiting);

            JobRun run = Run("MIBERA", "Order", "ReCompleted", "WAIT_SELLER_SEND_GOODS");

            Ok(run);
            // Both listed trades are scanned, so the count is 2.
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            // Only the shipped order with an express number is sent.
            Assert.Equal(new[] { tid }, Sent(run, "SendGoodsTop", "Tid"));
        }

        [Fact]
        public void RedownloadPutsBackTheTradesNotSavedThatAnHourLeftUnchanged()
        {
            string saved = NewTid(), old = NewTid(), recent = NewTid();
            ErpOrder(saved, "V", null);
            // saved and old last changed two hours ago, while recent changed just now.
            Sync("GetTrades", new tmallsync.Trade_FullinfosGetResponse { Orders = new[] { saved, old }.Select(t => new tmallsync.TradeOrder { Tid = long.Parse(t), JDPModified = DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss") })
                .Concat(new[] { new tmallsync.TradeOrder { Tid = long.Parse(recent), JDPModified = Now() } }).ToArray() }, new tmallsync.Trade_FullinfosGetResponse { Orders = new tmallsync.TradeOrder[0] });
            Sync("SaveProcessOrder", new tmallsync.GetSaveResponse());

            JobRun run = Run("MIBERA", "Order", "redownload", "ALL");

            Ok(run);
            // Only old is put back, reported with status W: saved already has an ERP order, and
            // recent changed within the hour.
            Assert.Equal(new[] { old, "W" }, Sent(run, "SaveProcessOrder", "tid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        [Fact]
        public void RefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // Builds a one-refund answer. refund_id is 77 followed by the tid, so it differs for
            // each trade.
            Func<string, string, tmallsync.GetRefundsResponse> refunds = (tid, status) => new tmallsync.GetRefundsResponse { RefundOrders = new[] { new tmallsync.RefundOrder { Response =
                "{\"refund_get_response\":{\"refund\":{\"refund_id\":77" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}" } } };
            tmallsync.GetRefundsResponse none = new tmallsync.GetRefundsResponse { RefundOrders = new tmallsync.RefundOrder[0] };
            // Four answers in turn: the asked-for page then an empty one, the agreed page then an
            // empty one, one pair for each status the job asks for.
            Sync("GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("MIBERA", "Order", "RefundOrderMark");

            Ok(run);
            // Each status is paged until its empty answer, so there are four calls in all.
            Assert.Equal(4, run.CallsTo("GetRefunds").Count);
            // Refunds waiting for the seller's agreement are logged as R.
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'MIBERA' and tradeid = @t", "@t", asked));
            // Agreed refunds are logged as L with their refund id.
            Assert.Equal("77" + agreed, Scalar("select refundid from um_refundorder where site = 'MIBERA' and tradeid = @t and logtype = 'L'", "@t", agreed));
            // The agreed refund's status is also recorded in es_taobaorefundmark.
            Assert.Equal("WAIT_BUYER_RETURN_GOODS", Scalar("select status from es_taobaorefundmark where tid = @t", "@t", agreed));
        }

        // The Qimen gateway of the shop (MIBERASetting.QimenUrl): its JSON answers to an API, served in turn.
        private static void Qimen(string api, params string[] json)
        {
            // The gateway's host and path. Answers are registered by method name, as for the
            // router.
            Answer("2usrc429eg.api.taobao.com", "/router/qm", api, json);
        }

        // The gateway's answer: a success with its result data.
        private static string QimenResult(JObject data)
        {
            // For example, data {"IsError":false} becomes
            // {"response":{"success":true,"resultData":{"IsError":false}}}.
            return new JObject { ["response"] = new JObject { ["success"] = true, ["resultData"] = data } }.ToString();
        }

        private static string QimenBody(JobRun run, string api)
        {
            // Joins the bodies of all calls to the API and URL-decodes them, so tests can look for
            // raw values such as a close reason in Chinese. Matches end with & to pin the whole
            // value.
            return Uri.UnescapeDataString(string.Join("\n", run.CallsTo(api).Select(c => c["body"].ToString())));
        }

        [Fact]
        public void DownLoadTradeDetailQimenSavesTheTradeAndReportsItToTheGateway()
        {
            string tid = NewTid(), sku;
            // The trade detail comes back as the Result string inside resultData.
            Qimen("selbevo.order.getorddetail", QimenResult(new JObject { ["IsError"] = false, ["Result"] = PaidTrade(tid, out sku) }));
            Qimen("selbevo.qimen.saveprocessorder", QimenResult(new JObject { ["IsError"] = false }));

            JobRun run = Run("MIBERA", "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            string id = SavedOrder(tid)["ohtxnt"].ToString();
            // One order line: 2 of the SKU.
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows.Cast<DataRow>().Single().ItemArray);
            Assert.Equal("Y", Scalar("select status from um_tradeid where site = 'MIBERA' and tradeid = @t", "@t", tid));
            // The tid is sent as the parameters value.
            Assert.Contains("parameters=" + tid + "&", QimenBody(run, "selbevo.order.getorddetail"));
            string saved = QimenBody(run, "selbevo.qimen.saveprocessorder");
            Assert.Contains("tid=" + tid + "&", saved);
            // The report names the trade and the new ERP order.
            Assert.Contains("eid=" + id + "&", saved);
        }

        [Fact]
        public void DownLoadTradeDetailQimenLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku;
            // A held order with no amount, as in the SyncService path.
            string id = ErpOrder(tid, "B", null);
            Qimen("selbevo.order.getorddetail", QimenResult(new JObject { ["IsError"] = false, ["Result"] = PaidTrade(tid, out sku) }));
            Qimen("selbevo.qimen.saveprocessorder", QimenResult(new JObject { ["IsError"] = false }));

            JobRun run = Run("MIBERA", "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            // The report leaves the held order's id out.
            Assert.DoesNotContain(id, run.CallsTo("selbevo.qimen.saveprocessorder").Single()["body"].ToString());
        }

        [Fact]
        public void DownLoadTradeDetailQimenOfATradeItCannotReadReportsItAsFailed()
        {
            string tid = NewTid();
            // The gateway flags an error reading the trade.
            Qimen("selbevo.order.getorddetail", QimenResult(new JObject { ["IsError"] = true, ["ErrMsg"] = "订单不存在" }));
            Qimen("selbevo.qimen.saveprocessorder", QimenResult(new JObject { ["IsError"] = false }));

            JobRun run = Run("MIBERA", "Order", "DownLoadTradeDetailQimen", tid);

            Ok(run);
            string saved = QimenBody(run, "selbevo.qimen.saveprocessorder");
            Assert.Contains("tid=" + tid + "&", saved);
            // The trade is still reported, with estatus F.
            Assert.Contains("estatus=F&", saved);
        }

        [Fact]
        public void DownLoadTradeDetailQimenPushOnlyReadsTheTradeThatIsNotSaved()
        {
            string tid = NewTid(), sku;
            Qimen("selbevo.order.getorddetail", QimenResult(new JObject { ["IsError"] = false, ["Result"] = PaidTrade(tid, out sku) }));

            JobRun run = Run("MIBERA", "Order", "DownLoadTradeDetailQimenPush", tid);

            Ok(run);
            // The trade detail is read by its tid.
            Assert.Contains("parameters=" + tid + "&", QimenBody(run, "selbevo.order.getorddetail"));
            // Push only reads: no ERP order gets the tid as CREFE.
            Assert.Equal(0L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @t", "@t", tid));
        }

        [Fact]
        public void CancelOrderQimenClosesTheUnpaidTradeThroughTheGateway()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            // The trade is still waiting for payment, so it may be closed.
            Qimen("selbevo.order.getorddetail", QimenResult(new JObject { ["IsError"] = false, ["Result"] = "{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_BUYER_PAY\"}}}" }));
            Qimen("selbevo.qimen.tradeclose", QimenResult(new JObject { ["JsonResponse"] = "{\"trade_close_response\":{\"trade\":{\"tid\":" + tid + "}}}" }));

            JobRun run = Run("MIBERA", "Order", "CancelOrderQimen", id);

            Ok(run);
            string close = QimenBody(run, "selbevo.qimen.tradeclose");
            Assert.Contains("tid=" + tid + "&", close);
            // The close goes through the gateway with close_reason set to the same reason text as
            // CancelOrder.
            Assert.Contains("close_reason=买家不想买了", close);
            // The same success mail as CancelOrder is sent.
            Assert.Contains(run.Mails, m => m.StartsWith("TBBSX取消订单\nTBBSX取消订单程序:取消订单操作成功" + id));
        }
    }
}
