/*
 * Drives the TALRIBEX jobs (Product, OnSale and Order) end to end through Run, then checks what
 * each leaves behind: rows in the ERP and union-mall tables, the calls it made, its log and its
 * mails. Each test first seeds its own rows with Exec, using fresh codes from NewCode, NewID,
 * NewIid or NewTid so that tests never share data. It then sets up the answers the job gets: Sync
 * for the sync service's methods, Top for Taobao's REST router, and Answer for other hosts. After
 * the run, Ok is asserted, and Sent, FormValues, Body, Files and CallsTo read back the calls the
 * job made. MallItem, TitledItem, ErpOrder and PaidTrade build the starting states that several
 * tests reuse.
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
    /// The jobs of the TALRIBEX shop (a Taobao shop: TALRIBEXOrder, TALRIBEXProduct, TALRIBEXOnSale), run from the start against the stand-ins.
    /// </summary>
    public class TALRIBEXJobTests
    {
        // Taobao's open platform and the maker's SyncService (service reference tmallsync).
        private const string TopHost = "gw.api.taobao.com", TopPath = "/router/rest";
        /// <summary>
        /// The host under which the SOAP answers of the SDK.svc and MALLHTML/WS services are set up
        /// with Answer and Soap, as in the UpdatePrice and UpdateCategory tests.
        /// </summary>
        private const string SyncHost = "127.0.0.1";

        /// <summary>
        /// Shared by every test for PaidTrade's place ids. Random is not thread-safe, so each use
        /// goes through lock (Rnd).
        /// </summary>
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// Shorthand for setting up answers from Taobao's router: the api name is the method, and
        /// each json string is an answer for it.
        /// </summary>
        private static void Top(string api, params string[] json)
        {
            Answer(TopHost, TopPath, api, json);
        }

        /// <summary>
        /// Wraps one item's JSON as an item_seller_get_response, so that a test gives a job only
        /// the item fields that job reads. For example, {"num_iid":5} becomes
        /// {"item_seller_get_response":{"item":{"num_iid":5}}}.
        /// </summary>
        private static tmallsync.GetItemResponse StoredItem(string itemJson)
        {
            return new tmallsync.GetItemResponse { ItemResponse = "{\"item_seller_get_response\":{\"item\":" + itemJson + "}}" };
        }

        // An item of the style on the shop, known to the ERP by its SKU mapping (unskun).
        private static long MallItem(string style)
        {
            // The row holds a fresh key as ukusku, the mall item id as ukusty, the style's first
            // SKU (style + "0101") as ukgsku, the style as ukgsty, and '0' as ukunum.
            long iid = NewIid();
            Exec("insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum) values ('TALRIBEX', @k, @i, @g, @s, '0')",
                "@k", NewID("K"), "@i", iid.ToString(), "@g", style + "0101", "@s", style);
            // Tests match this id against the NumIid or numIID_Must that the job sends.
            return iid;
        }

        [Fact]
        public void DownloadSkuKeepsTheMallIdsOfTheItemsAndTheirSkus()
        {
            // A fresh style code per test, so the unskun rows this test asserts on are its own.
            string style = NewCode("S", 10);
            long iid = NewIid();
            // One page with a single in-stock item, whose only SKU (outer id style + "0101") has
            // sku_id 5. Count = 1 matches that one item.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style
                + "\",\"approve_status\":\"instock\",\"created\":\"" + Now() + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"sku_id\":5}]}}") } });

            JobRun run = Run("TALRIBEX", "Product", "DownloadSku", "ALL");

            Ok(run);
            // The item-level mapping is keyed by the style as ukgsku, with the item id as ukusku
            // and ukunum set to "1".
            Assert.Equal(new object[] { iid.ToString(), "1" }, Rows("select ukusku, ukunum from unskun where uksite = 'TALRIBEX' and ukgsku = @s", "@s", style).Rows[0].ItemArray);
            // The SKU-level mapping is kept under uksite '48'. It holds the style and item id as
            // ERP and mall style, sku_id 5 as the mall SKU, and ukunum "1".
            Assert.Equal(new object[] { style, iid.ToString(), "5", "1" }, Rows("select ukgsty, ukusty, ukusku, ukunum from unskun where uksite = '48' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        // UpdateInstock only calls iteminstock.
        [Theory]
        [InlineData("iteminstock")]
        [InlineData("UpdateInstock")]
        public void ItemInstockTakesTheStylesItemOnSaleOff(string job)
        {
            string style = NewCode("S", 10);
            // GetItem reports the style's item as "onsale", which is the state the delisting moves
            // it out of.
            long iid = MallItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run("TALRIBEX", "Product", job, style);

            Ok(run);
            // Exactly one delisting call, for the style's item id.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
            // The log line the job writes for the style once delisting succeeds, closed by "|".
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
            // The item is in stock with two SKUs holding 3 and 5. The listing call sends their
            // sum.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\",\"skus\":{\"sku\":[{\"quantity\":3},{\"quantity\":5}]}}"));
            Sync("ItemUpdateListingExecute", new ItemUpdateListingResponse());

            JobRun run = Run("TALRIBEX", "Product", job, style);

            Ok(run);
            // 3 + 5 = 8, sent as the string "8". The item id goes in NumIid, checked next.
            Assert.Equal(new[] { "8" }, Sent(run, "ItemUpdateListingExecute", "Num"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateListingExecute", "NumIid"));
        }

        [Fact]
        public void ItemOnsaleListsAWarehousedItemWithoutSkusAtNoStock()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The item JSON has no skus object at all.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\"}"));
            Sync("ItemUpdateListingExecute", new ItemUpdateListingResponse());

            JobRun run = Run("TALRIBEX", "Product", "itemonsale", style);

            Ok(run);
            // With no SKUs the sum is 0, and the item is still listed, with Num "0".
            Assert.Equal(new[] { "0" }, Sent(run, "ItemUpdateListingExecute", "Num"));
        }

        [Fact]
        public void UpdatePriceSendsTheItemAtItsCheapestSkuPrice()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The style is priced 299 and its two SKUs 259 and 279. The mall's item below also
            // shows 299.00.
            Exec("insert into um_style (style, price) values (@s, 299)", "@s", style);
            Exec("insert into um_skun (skun, style, colrid, sizeid, price) values (@k, @s, '01', '01', 259), (@j, @s, '01', '02', 279)", "@k", style + "0101", "@j", style + "0102", "@s", style);
            // Two SKUs with mall stock 2 and 4 and one colour property each, so the update carries
            // both SKUs.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"title\":\"T恤\",\"price\":\"299.00\",\"desc\":\"\",\"property_alias\":\"\","
                + "\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"properties\":\"1627207:28341\",\"quantity\":2},{\"outer_id\":\"" + style + "0102\",\"properties\":\"1627207:28342\",\"quantity\":4}]}}"));
            Sync("ItemUpdateOldExecute", new ItemUpdateResponse());
            // The SDK.svc answer to CancelOnhandMovementByStyle, which this test expects the job
            // to call with the style id.
            Answer(SyncHost, "/UnionMallSync/UMSDK/SDK.svc", "CancelOnhandMovementByStyle", Soap("<CancelOnhandMovementByStyleResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("TALRIBEX", "Product", "UpdatePrice", style);

            Ok(run);
            // The item price is the lowest SKU price, formatted with two decimals: min(259, 279) =
            // 259, not the style's 299.
            Assert.Equal(new[] { "259.00" }, Sent(run, "ItemUpdateOldExecute", "price"));
            // Each SKU's own price in SKU order, comma-joined. Their mall quantities are joined
            // the same way under skuQutys.
            Assert.Equal(new[] { "259.00,279.00" }, Sent(run, "ItemUpdateOldExecute", "skuPrices"));
            Assert.Equal(new[] { "2,4" }, Sent(run, "ItemUpdateOldExecute", "skuQutys"));
            Assert.Equal(new[] { style }, Sent(run, "CancelOnhandMovementByStyle", "styleID"));
        }

        [Fact]
        public void UpdatePriceOfAStyleBarredFromPriceUpdatesSendsNothing()
        {
            string style = NewCode("S", 10);
            MallItem(style);
            // A um_stylesetting row for this site and style, with skey 'updateprice' and svalue
            // 'Y', bars the price update.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TALRIBEX', @s, 'updateprice', 'Y')", "@s", style);

            JobRun run = Run("TALRIBEX", "Product", "UpdatePrice", style);

            Ok(run);
            // No call of any kind is made: no GetItem, no item update and no SDK.svc call.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void UpdateOnhandOfASkuSendsItsStockLessTheBufferAndWhatTheMallHolds()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = MallItem(style);
            // The SKU has 10 on hand in um_skun.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", sku, "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The mall holds 2 of the SKU (with_hold_quantity), and the quantity sent subtracts
            // them.
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"with_hold_quantity\":2}]}}}");
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("TALRIBEX", "Product", "UpdateOnhand", sku);

            Ok(run);
            // 10 on hand, less the buffer of 3 and the 2 the mall holds.
            string body = string.Join("\n", run.CallsTo("taobao.item.quantity.update").Select(c => c["body"].ToString()));
            Assert.Contains("quantity=5", body);
            Assert.Contains("outer_id=" + sku, body);
            // The quantity sent is logged in um_invylog for channel 48, with qty 5 and status 'Y'.
            Assert.Equal(new object[] { 5, "Y" }, Rows("select qty, status from um_invylog where channel = 48 and skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void FreeShippingUpdatesTheItemAsFreightPaidBySeller()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Only the item id and outer id are given, which is all the freight update needs here.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run("TALRIBEX", "Product", "FreeShipping", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            // Free shipping sends freight payer SELLER and postage id "0", both read from the
            // single ItemUpdateExecute2 call.
            Assert.Equal(new[] { "SELLER", "0" }, Sent(run, "ItemUpdateExecute2", "freight_payer").Concat(Sent(run, "ItemUpdateExecute2", "postage_id")));
        }

        [Fact]
        public void ShippingUpdatesTheItemAsFreightPaidByBuyerWithThePostageTemplate()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\"}"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run("TALRIBEX", "Product", "Shipping", style);

            Ok(run);
            // Paid shipping sends BUYER together with the postage template id that the job uses
            // for this shop.
            Assert.Equal(new[] { "BUYER", "1300502080" }, Sent(run, "ItemUpdateExecute2", "freight_payer").Concat(Sent(run, "ItemUpdateExecute2", "postage_id")));
        }

        [Fact]
        public void UpdateImageReplacesAllButTheMainPictureOfTheStylesItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Default colour '01' decides whose photos replace the pictures.
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // The item has three pictures, 11, 12 and 13. The first, 11, is the main picture.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"item_imgs\":{\"item_img\":[{\"id\":11},{\"id\":12},{\"id\":13}]}}"));
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":12}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());

            JobRun run = RunWithColourPhotos("TALRIBEX", "UpdateImage", style, style);

            Ok(run);
            // Every picture after the first is deleted, one call per picture, 12 then 13. The main
            // picture 11 stays.
            Assert.Equal(new[] { "12", "13" }, FormValues(run, "taobao.item.img.delete", "id"));
            SyncPhotosUploaded(run);
        }

        [Fact]
        public void UpdateImageByPropReplacesAllButTheMainPictureOfEachItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // GetItem gives only the id here. The job reads the pictures from the
            // ItemSellerGetExecute answer instead.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + "}"));
            // Pictures 21 and 22, with a property alias naming colour 01 as Black.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, PropertyAlias = "1627207:28341:01 Black;",
                ItemImgs = new List<ItemImg> { new ItemImg { Id = 21 }, new ItemImg { Id = 22 } } } });
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":22}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());

            JobRun run = RunWithColourPhotos("TALRIBEX", "UpdateImageByProp", style, style);

            Ok(run);
            // Only 22, the picture after the main picture 21, is deleted, and in a single call.
            Assert.Contains("id=22", Body(run, "taobao.item.img.delete"));
            Assert.Single(run.CallsTo("taobao.item.img.delete"));
            SyncPhotosUploaded(run);
        }

        [Fact]
        public void UpdateSkuImageByPropReplacesTheColourPicturesOfTheItemsOnSaleWithEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Photos of colours 01 and 02 on the photo share, at 1000×1000.
            Photos(@"\\photoserver.example\productphoto", style, "01_1_2_6_1000_1000.jpg", "02_1_2_6_1000_1000.jpg");
            // The job takes no parameter. It works over the items on sale that Listed sets up,
            // here just this style's item.
            Listed(new Item { NumIid = iid, OuterId = style });
            // The aliases map colour 01 to 1627207:28341 and colour 02 to 1627207:28342. One
            // colour picture, 31, is already on the item.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;1627207:28342:02 Red;\",\"prop_imgs\":{\"prop_img\":[{\"id\":31}]}}"));
            Sync("ItemPropimgDeleteExecute2", new ItemPropimgDeleteResponse());
            Sync("ItemPropimgUploadExecute2", new ItemPropimgUploadResponse());

            JobRun run = Run("TALRIBEX", "Product", "UpdateSkuImageByProp");

            Ok(run);
            // The existing colour picture 31 is deleted.
            Assert.Equal(new[] { "31" }, Sent(run, "ItemPropimgDeleteExecute2", "Id"));
            // Each colour's photo goes up as its 800×800 B2C file. The name keeps the colour and
            // view parts of the 1000×1000 photo's name and changes only the size part.
            Assert.Equal(new[] { "01_1_2_6_0800_0800_B2C.jpg", "02_1_2_6_0800_0800_B2C.jpg" }, Sent(run, "ItemPropimgUploadExecute2", "FileName"));
            // Each upload is tied to its colour's property taken from the aliases: 01 to 28341,
            // and 02 to 28342.
            Assert.Equal(new[] { "1627207:28341", "1627207:28342" }, Sent(run, "ItemPropimgUploadExecute2", "properties_Must"));
        }

        [Fact]
        public void UpdateSkuImageByPropGivesAnItemWithoutColourPicturesEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Photos(@"\\photoserver.example\productphoto", style, "01_1_2_6_1000_1000.jpg");
            Listed(new Item { NumIid = iid, OuterId = style });
            // The item has no prop_imgs, so nothing is deleted, and no ItemPropimgDeleteExecute2
            // answer is set up.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;\"}"));
            Sync("ItemPropimgUploadExecute2", new ItemPropimgUploadResponse());

            JobRun run = Run("TALRIBEX", "Product", "UpdateSkuImageByProp");

            Ok(run);
            // Colour 01 still gets its picture, under its property.
            Assert.Equal(new[] { "1627207:28341" }, Sent(run, "ItemPropimgUploadExecute2", "properties_Must"));
        }

        // A style with its title on the shop, and its item on the mall (in category 16) as the SyncService gives it.
        private static long TitledItem(string style, string title)
        {
            long iid = MallItem(style);
            // The original and sale prices are both 99, matching the item's 99.00 on the mall, and
            // the default colour is 01.
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 99, 99, '01')", "@s", style);
            // The shop's title for the style is kept in um_stylesetting under skey 'Title'.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TALRIBEX', @s, 'Title', @t)", "@s", style, "@t", title);
            // The item is on sale in category 16, with props "20000:86875590" and a single
            // picture.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":16,\"props\":\"20000:86875590\",\"price\":\"99.00\",\"item_imgs\":{\"item_img\":[{\"id\":1}]}}"));
            return iid;
        }

        /// <summary>
        /// The smallest item schema: just the title input. Tests extend it by replacing the closing
        /// tag.
        /// </summary>
        private const string TitleSchema = "<itemRule><field id=\"title\" name=\"标题\" type=\"input\"/></itemRule>";

        [Fact]
        public void UpdateDescSendsTheTitleAsAnIncrementalUpdate()
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = TitledItem(style, title);
            // Adds an update_fields multiCheck field. The sent XML fills it with the names of the
            // fields updated, checked below.
            Sync("TmallItemIncrementUpdateSchemaGet", new TmallItemIncrementUpdateSchemaGetResponse { UpdateItemResult = TitleSchema.Replace("</itemRule>",
                "<field id=\"update_fields\" name=\"更新字段\" type=\"multiCheck\"/></itemRule>") });
            Sync("TmallItemSchemaIncrementUpdate", new TmallItemSchemaIncrementUpdateResponse());

            JobRun run = Run("TALRIBEX", "Product", "UpdateDesc", style);

            Ok(run);
            // The incremental update goes to the style's item id.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "TmallItemSchemaIncrementUpdate", "ItemId"));
            string xml = Sent(run, "TmallItemSchemaIncrementUpdate", "XmlData").Single();
            // The title field comes back with the shop's title as its value. Its attributes are
            // written in the order id, type, name.
            Assert.Contains("<field id=\"title\" type=\"input\" name=\"标题\"><value>" + title + "</value></field>", xml);
            // update_fields lists title, sell_points and description, in that order.
            Assert.Contains("<value>title</value><value>sell_points</value><value>description</value>", xml);
        }

        // UpdateProperties runs the same update as UpdateCategory.
        [Theory]
        [InlineData("UpdateCategory")]
        [InlineData("UpdateProperties")]
        public void UpdateCategorySendsTheTitlePropertiesAndSuggestionsOfTheItemInItsCategory(string job)
        {
            // cid "16" is the category that TitledItem gives the item on the mall.
            string style = NewCode("S", 10), title = NewID("T恤"), cid = "16";
            long iid = TitledItem(style, title);
            // The row is added only when the site has no category 16 row with categorytype 0,
            // because both cases of the theory use the same category id.
            Exec("insert into um_category (site, categoryid, categoryname) select 'TALRIBEX', @c, 'T恤' where not exists (select 1 from um_category where site = 'TALRIBEX' and categoryid = @c and categorytype = 0)", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TALRIBEX', @s, @c)", "@s", style, "@c", cid);
            // The suggested styles answer has two lines.
            Answer(SyncHost, "/UnionMallSync/MALLHTML/WS", "GetTaoBaoSuggestStyles", Soap("<GetTaoBaoSuggestStylesResponse xmlns=\"http://tempuri.org/\"><GetTaoBaoSuggestStylesResult>搭配\n推荐</GetTaoBaoSuggestStylesResult></GetTaoBaoSuggestStylesResponse>"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = RunWithColourPhotos("TALRIBEX", job, style, style);

            Ok(run);
            // The update goes to the style's item, carrying the title from um_stylesetting.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
            Assert.Equal(new[] { title }, Sent(run, "ItemUpdateExecute2", "title"));
            // InputStr is the style's first eight characters, followed by the fixed text
            // ",Selbevo/norverex".
            Assert.Equal(new[] { style.Substring(0, 8) + ",Selbevo/norverex" }, Sent(run, "ItemUpdateExecute2", "InputStr"));
        }

        [Fact]
        public void UploadProductAddsTheProductWithItsMainPhotoAndThenTheItemOfTheStyle()
        {
            // The category id is a fresh number from NewIid, so the um_category and
            // um_categoryrule rows belong to this test alone.
            string style = NewCode("S", 10), title = NewID("T恤"), cid = NewIid().ToString();
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TALRIBEX', @s, 'Title', @t)", "@s", style, "@t", title);
            Exec("insert into um_category (site, categoryid, categoryname) values ('TALRIBEX', @c, 'T恤')", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TALRIBEX', @s, @c)", "@s", style, "@c", cid);
            // The category's product rule has one input property field and a complex
            // product_images field with a single image input, product_image_0.
            Exec("insert into um_categoryrule (categoryid, productrule) values (@c, '<itemRule><field id=\"prop_13021751\" name=\"货号\" type=\"input\"/><field id=\"product_images\" type=\"complex\"><fields><field id=\"product_image_0\" type=\"input\"/></fields></field></itemRule>')", "@c", cid);
            // The picture upload answer: its picture_path is what fills product_image_0.
            Answer(TopHost, TopPath, "taobao.picture.upload", "{\"picture_upload_response\":{\"picture\":{\"picture_id\":61,\"picture_path\":\"https://img.example/" + style + ".jpg\"}}}");
            // The product add answer carries product_id 555 as a field value. The item add then
            // uses 555 as its ProductId.
            Sync("TmallProductSchemaAddExecute", new TmallProductSchemaAddResponse { AddProductResult = "<itemRule><field id=\"product_id\" type=\"input\"><value>555</value></field></itemRule>" });
            // The item schema of the category has only the title field.
            Sync("TmallItemAddSchemaGet", new TmallItemAddSchemaGetResponse { AddItemResult = TitleSchema });
            Sync("TmallItemSchemaAddExecute", new TmallItemSchemaAddResponse());

            // The product's picture: the style's photo of colour "0" (as the product schema asks for it), made on the share
            // and read by Image.FromFile (RunDrawing); the picture upload reads the made photo under the image host's name.
            string share = @"\\photoserver.example\productphoto";
            // The source photo of colour "0" on the share, at 1000×1000.
            Photos(share, style, "0_1_2_1_1000_1000.jpg");
            // The 800×800 B2C picture under the image host's path, which the picture upload reads.
            Photos(@"\\imagehost.example\photoserver.example\productphoto", style, "0_1_2_1_0800_0800_B2C.jpg");
            JobRun run = RunDrawing(() => Run("TALRIBEX", "Product", "UploadProduct", style + "01"), share + @"\" + style + @"\0_1_2_1_0800_0800_B2C.jpg");

            Ok(run);
            // Exactly one picture goes up, the 800×800 B2C file.
            Assert.Equal(new[] { "0_1_2_1_0800_0800_B2C.jpg" }, Files(run, "taobao.picture.upload"));
            Assert.Contains("<field id=\"product_image_0\" type=\"input\"><value>https://img.example/" + style + ".jpg</value></field>", Sent(run, "TmallProductSchemaAddExecute", "XmlData").Single());
            Assert.Equal(new[] { "86875590" }, Sent(run, "TmallProductSchemaAddExecute", "BrandId"));
            // The item is added in the style's category, under product id 555 from the product add
            // answer.
            Assert.Equal(new[] { cid, "555" }, Sent(run, "TmallItemSchemaAddExecute", "CategoryId").Concat(Sent(run, "TmallItemSchemaAddExecute", "ProductId")));
            Assert.Contains("<value>" + title + "</value>", Sent(run, "TmallItemSchemaAddExecute", "XmlData").Single());
            // Product id 555 is kept in um_itemrule for this site and style.
            Assert.Equal("555", Scalar("select productid from um_itemrule where site = 'TALRIBEX' and style = @s", "@s", style));
        }

        [Fact]
        public void OnSaleDownLoadSavesThePriceTheShopPageShowsForEachItemOnSale()
        {
            string style = NewCode("S", 10);
            // One item on sale, known only by num_iid 1 and by the style as its outer id.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":1,\"outer_id\":\"" + style + "\"}") } });
            // The shop's category page: the after-discount value span holds 129.00, and the
            // currency symbol sits in its own span before it.
            Answer("shop.example", "/category.htm", "_", "<html>\n\t<span class=\"after-discount\"><span class=\"symbol\">&yen;</span>\n<span class=\"value\">129.00</span></span></html>");

            JobRun run = Run("TALRIBEX", "OnSale", "DownLoad");

            Ok(run);
            // The discounted price from the page is saved as the text "129.00" for the style.
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'TALRIBEX' and styleid = @s", "@s", style));
            // The page is searched by keyword. The last query parameter is keyword= followed by
            // the style's first eight characters.
            Assert.Equal("keyword=" + style.Substring(0, 8), run.Calls.Single(c => (string)c["host"] == "shop.example")["query"].ToString().Split('&').Last());
        }

        // GetOnSaleInvy of a style only calls GetOnSaleInvybyStyle.
        [Theory]
        [InlineData("GetOnSaleInvy")]
        [InlineData("GetOnSaleInvybyStyle")]
        public void GetOnSaleInvybyStyleSavesTheStockOfItsSkus(string job)
        {
            string style = NewCode("S", 10), sku = style + "0101";
            long iid = MallItem(style);
            // One SKU with 6 on sale.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"quantity\":6}]}}"));

            JobRun run = Run("TALRIBEX", "OnSale", job, style);

            Ok(run);
            // um_onsaleinvy keeps 6 for the SKU on channel '48', together with its style.
            Assert.Equal(new object[] { 6, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = '48' and skuid = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void GetOnSaleInvyOfAllSavesTheStockOnSaleAfreshAndDelistsAnItemWithoutSkus()
        {
            string style = NewCode("S", 10), bare = NewCode("S", 10), old = NewCode("K", 14);
            long iid = MallItem(style), bareIid = MallItem(bare);
            // A leftover row of 2 for an unrelated SKU.
            Exec("insert into um_onsaleinvy (channel, skuid, quantity) values ('48', @k, 2)", "@k", old);
            // The first page lists both items on sale, and the second page is empty.
            // ItemSkusGetExecute2 gives no SKUs.
            Sync("ItemsOnsaleGetExecute2", new ItemsOnsaleGetResponse { Items = new List<Item> { new Item { NumIid = iid, OuterId = style }, new Item { NumIid = bareIid, OuterId = bare } } },
                new ItemsOnsaleGetResponse { Items = new List<Item>() });
            Sync("ItemSkusGetExecute2", new ItemSkusGetResponse { Skus = new List<Sku>() });
            // GetItem answers for the two items in order. The style's item has one SKU with 2, and
            // the bare item has an empty sku list.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"quantity\":2}]}}"),
                StoredItem("{\"num_iid\":" + bareIid + ",\"outer_id\":\"" + bare + "\",\"skus\":{\"sku\":[]}}"));
            Sync("ItemUpdateDelistingExecute", new ItemUpdateDelistingResponse());

            JobRun run = Run("TALRIBEX", "OnSale", "GetOnSaleInvy", "ALL");

            Ok(run);
            // The style's SKU is saved with 2.
            Assert.Equal(new object[] { 2, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = '48' and skuid = @k", "@k", style + "0101").Rows[0].ItemArray);
            // The leftover row is gone, so the stock is written afresh rather than merged.
            Assert.Equal(0L, Scalar("select count(*) from um_onsaleinvy where skuid = @k", "@k", old));
            // Only the item without SKUs is delisted, by its id.
            Assert.Equal(new[] { bareIid.ToString() }, Sent(run, "ItemUpdateDelistingExecute", "NumIid"));
        }

        [Fact]
        public void GetOnSaleInvybySkuSavesTheSkusStockOnSale()
        {
            string sku = NewCode("K", 14);
            // The custom SKU lookup answers 5 for the SKU.
            Sync("SkusCustomGetExecute2", new SkusCustomGetResponse { Skus = new List<Sku> { new Sku { OuterId = sku, Quantity = 5 } } });

            JobRun run = Run("TALRIBEX", "OnSale", "GetOnSaleInvybySku", sku);

            Ok(run);
            // 5 is saved for the SKU on channel '48'.
            Assert.Equal(5, Scalar("select quantity from um_onsaleinvy where channel = '48' and skuid = @k", "@k", sku));
            // The lookup goes by the SKU's outer id, passed as the job's parameter.
            Assert.Equal(new[] { sku }, Sent(run, "SkusCustomGetExecute2", "OuterId"));
        }

        // GetRate of all orders only reads the rates.
        [Theory]
        [InlineData("GetTradeRate", "")]
        [InlineData("GetRate", "ALL")]
        public void GetTradeRateSavesTheRatesOfTheLastTwoDays(string job, string para)
        {
            long tid = NewIid();
            // The sync service's answer says HasNext is true, while the router's answer below has
            // has_next false.
            Sync("TraderatesGetExcute", new TraderatesGetResponse { HasNext = true });
            // One buyer rate on order 2 of the trade: rated good, for an item at 59.00, with
            // valid_score true.
            Top("taobao.traderates.get", "{\"traderates_get_response\":{\"trade_rates\":{\"trade_rate\":[{\"tid\":" + tid + ",\"oid\":2,\"role\":\"buyer\",\"nick\":\"n1\",\"result\":\"good\","
                + "\"created\":\"2026-12-01 10:00:00\",\"rated_nick\":\"shop\",\"item_title\":\"T-shirt\",\"item_price\":\"59.00\",\"content\":\"好\",\"num_iid\":3,\"valid_score\":true}]},\"has_next\":false}}");

            JobRun run = Run("TALRIBEX", "OnSale", job, para);

            Ok(run);
            // numiid is kept as "3", valid_score true as 'Y', and item price 59.00 as the decimal
            // 59, along with the result and the content.
            Assert.Equal(new object[] { "3", "Y", "good", 59m, "好" }, Rows("select numiid, validscore, result, itemprice, content from um_traderate where channel = 48 and tid = @t and oid = '2'", "@t", tid.ToString()).Rows[0].ItemArray);
            // A single rates call, for the first page.
            Assert.Contains("page_no=1", run.CallsTo("taobao.traderates.get").Single()["body"].ToString());
        }

        // GetLogisticsTrace of all orders runs the same search.
        [Theory]
        [InlineData("SearchLogisticsTrace", "")]
        [InlineData("GetLogisticsTrace", "ALL")]
        public void SearchLogisticsTraceSavesTheTraceOfEachWaitingOrder(string job, string para)
        {
            long tid = NewIid();
            string order = NewID("O");
            // A trace row for this order and trade on channel 48, which the search picks up.
            Exec("insert into um_logisticstrace (channel, orderid, tid) values (48, @o, @t)", "@o", order, "@t", tid.ToString());
            // Two trace steps: picked up, then signed for.
            Top("taobao.logistics.trace.search", "{\"logistics_trace_search_response\":{\"out_sid\":\"SF100\",\"company_name\":\"顺丰\",\"trace_list\":{\"transit_step_info\":["
                + "{\"status_time\":\"2026-12-01 10:00:00\",\"status_desc\":\"已揽收\"},{\"status_time\":\"2026-12-02 10:00:00\",\"status_desc\":\"已签收\"}]}}}");

            JobRun run = Run("TALRIBEX", "OnSale", job, para);

            Ok(run);
            // The express number and company come from the answer. delivered gets the signed-for
            // text, and status becomes 'Y'.
            Assert.Equal(new object[] { "SF100", "顺丰", "对方已签收", "Y" }, Rows("select outsid, companyname, delivered, status from um_logisticstrace where orderid = @o", "@o", order).Rows[0].ItemArray);
            // Each step is kept as its own um_logisticstracelist row, so 2 steps give 2 rows.
            Assert.Equal(2L, Scalar("select count(*) from um_logisticstracelist where orderid = @o", "@o", order));
        }

        [Fact]
        public void GetLogisticsTraceOfATradeSavesItsTrace()
        {
            long tid = NewIid();
            // A single step, and not a signed-for one.
            Top("taobao.logistics.trace.search", "{\"logistics_trace_search_response\":{\"out_sid\":\"YT200\",\"company_name\":\"圆通\",\"trace_list\":{\"transit_step_info\":["
                + "{\"status_time\":\"2026-12-01 10:00:00\",\"status_desc\":\"运输中\"}]}}}");

            JobRun run = Run("TALRIBEX", "OnSale", "GetLogisticsTrace", tid.ToString());

            Ok(run);
            // With no signed-for step, delivered stays as the empty string.
            Assert.Equal(new object[] { "YT200", "圆通", "" }, Rows("select outsid, companyname, delivered from um_logisticstrace where channel = 48 and tid = @t", "@t", tid.ToString()).Rows[0].ItemArray);
            // The search goes by the trade id passed to the job.
            Assert.Contains("tid=" + tid, run.CallsTo("taobao.logistics.trace.search").Single()["body"].ToString());
        }

        private static string NewTid()
        {
            // % binds tighter than +, so the masked hash (0 to 0x3FFFFFFF) is cut to 0..899999999
            // and shifted into 100000000..999999999, and then "8" is appended. For example, a
            // masked hash of 5 gives "1000000058", which always fits long.Parse.
            return (100000000 + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF) % 900000000).ToString() + "8";
        }

        // An ERP order of the shop for the trade, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string tid, string status, string expressNo, params string[] props)
        {
            // A fresh ERP order id.
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // Each order carries CFROM = TALRIBEX and CREFE = the trade id first, the two
            // properties that SavedOrder joins on.
            props = new[] { "CFROM", "TALRIBEX", "CREFE", tid }.Concat(props).ToArray();
            // props are read as name/value pairs, two at a time. An odd count would read past the
            // end at props[i + 1].
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        // The ERP order saved for the trade.
        private static DataRow SavedOrder(string tid)
        {
            // Single throws unless exactly one order has both CREFE equal to the trade id and
            // CFROM equal to TALRIBEX. A trade saved twice therefore fails the test.
            return Rows("select h.* from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid"
                + " join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'TALRIBEX'", "@tid", tid).Rows.Cast<DataRow>().Single();
        }

        // A trade waiting to be shipped, as the mall's JSON gives it: 2 of a SKU (its style and the receiver's places in the ERP) for 178 plus 10 post.
        private static string PaidTrade(string tid, out string sku)
        {
            // The SKU's first 11 characters are its style, and the inserts below cut its colour
            // and size from the characters after that.
            sku = NewCode("A", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            int place;
            lock (Rnd)
                place = Rnd.Next(100000, 900000000);
            string prov = NewID("省"), city = NewID("市");
            // The province and city names are fresh, so the receiver's state and city in the JSON
            // match only this test's rows.
            Exec("insert into um_province (provid, country, provname, shortname) values (@id, 'CN', @p, @p)", "@id", place, "@p", prov);
            Exec("insert into um_city (cityid, provid, cityname, shortname) values (@id, @id, @c, @c)", "@id", place, "@c", city);
            Exec("insert into um_district (distid, cityid, distname) values (@id, @id, '黄浦区')", "@id", place);
            // The ALIPAY payment method of market CN is added only if it is missing, so the tests
            // share one row.
            Exec("insert into espaym (pmmakt, pmpaym, pmname, pmseqn) select 'CN', 'ALIPAY', '支付宝支付', 1 where not exists (select 1 from espaym where pmmakt = 'CN' and pmpaym = 'ALIPAY')");
            // payment 178.00 is the order line's 168.00 plus 10.00 post. The line is 2 of the SKU,
            // so each costs 84.
            return "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\","
                + "\"buyer_nick\":\"buyer\",\"buyer_email\":\"one@example.com\",\"buyer_alipay_no\":\"a1@example.com\",\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\","
                + "\"payment\":\"178.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\",\"receiver_name\":\"张三\",\"receiver_state\":\"" + prov + "\",\"receiver_city\":\"" + city + "\","
                + "\"receiver_district\":\"黄浦区\",\"receiver_address\":\"某路1号\",\"receiver_mobile\":\"13800000000\",\"receiver_zip\":\"200000\","
                + "\"orders\":{\"order\":[{\"iid\":\"" + tid + "\",\"num\":2,\"title\":\"T-shirt\",\"payment\":\"168.00\",\"divide_order_fee\":\"168.00\",\"total_fee\":\"168.00\","
                + "\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}";
        }

        private static tmallsync.GetOrderDetailResponse Detail(string json)
        {
            // Result carries the raw trade JSON, such as the JSON that PaidTrade returns.
            return new tmallsync.GetOrderDetailResponse { Result = json };
        }

        [Fact]
        public void DownloadSavesThePendingTradeAsAnErpOrderAndReportsIt()
        {
            string tid = NewTid(), sku;
            string trade = PaidTrade(tid, out sku);
            // One page listing the trade, then an empty page.
            Sync("GetProcessOrders", new[] { new tmallsync.GetProcessOrdersResponse { Tid = long.Parse(tid) } }, new tmallsync.GetProcessOrdersResponse[0]);
            Sync("GetOrderDetail", Detail(trade));
            Sync("SaveProcessOrder", new tmallsync.GetSaveResponse());
            // The marked trades that the first ten minutes of each hour look for: none.
            Top("taobao.trades.sold.increment.get", "{\"trades_sold_increment_get_response\":{\"total_results\":0}}");

            JobRun run = Run("TALRIBEX", "Order", "Download");

            Ok(run);
            DataRow order = SavedOrder(tid);
            string id = order["ohtxnt"].ToString();
            // The customer is the buyer's email, and the order total is 168: the goods without the
            // 10 post.
            Assert.Equal(new object[] { "one@example.com", 168m }, new[] { order["ohcust"], order["ohtamt"] });
            // One order line: the SKU, 2 of it, at 168 / 2 = 84.
            Assert.Equal(new object[] { sku, 2, 84m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows.Cast<DataRow>().Single().ItemArray);
            // um_tradeid ties the trade to its new ERP order, with status 'Y' and step 1.
            Assert.Equal(new object[] { id, "Y", 1 }, Rows("select eshopid, status, step from um_tradeid where site = 'TALRIBEX' and tradeid = @t", "@t", tid).Rows[0].ItemArray);
            // The sync service is told the trade id and its new ERP order id.
            Assert.Equal(new[] { tid, id }, Sent(run, "SaveProcessOrder", "tid").Concat(Sent(run, "SaveProcessOrder", "eid")));
            // GetProcessOrders is called three times over the run.
            Assert.Equal(3, run.CallsTo("GetProcessOrders").Count);
        }

        [Fact]
        public void SaveOrderSavesTheTradesThatFailedBefore()
        {
            string tid = NewTid(), sku;
            Sync("GetOrderDetail", Detail(PaidTrade(tid, out sku)));
            // A um_tradeid row with status 'F' marks the trade as having failed before.
            Exec("insert into um_tradeid (site, tradeid, status) values ('TALRIBEX', @t, 'F')", "@t", tid);

            JobRun run = Run("TALRIBEX", "Order", "SaveOrder");

            Ok(run);
            // The trade's um_tradeid row now holds the saved order's id and status 'Y'.
            Assert.Equal(new object[] { SavedOrder(tid)["ohtxnt"], "Y" }, Rows("select eshopid, status from um_tradeid where site = 'TALRIBEX' and tradeid = @t", "@t", tid).Rows[0].ItemArray);
            // The detail request carries the trade id as an element's text.
            Assert.Contains(run.CallsTo("GetOrderDetail"), c => c["body"].ToString().Contains(">" + tid + "<"));
        }

        [Fact]
        public void DownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid(), sku;
            // An ERP order with status P already exists for the trade.
            string id = ErpOrder(tid, "P", null);
            Sync("GetOrderDetail", Detail(PaidTrade(tid, out sku)));
            Sync("SaveProcessOrder", new tmallsync.GetSaveResponse());

            JobRun run = Run("TALRIBEX", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            // No order line exists for the trade's SKU, so nothing is saved again.
            Assert.Equal(0L, Scalar("select count(*) from esordd where odskun = @k", "@k", sku));
            // The report carries the existing order's id and its status P.
            Assert.Equal(new[] { id, "P" }, Sent(run, "SaveProcessOrder", "eid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            // Each trade is listed with the same JDPModified value. The tids must parse as long.
            Sync("GetTrades", new tmallsync.Trade_FullinfosGetResponse { Orders = tids.Select(t => new tmallsync.TradeOrder { Tid = long.Parse(t), JDPModified = "2026-01-01 10:00:00" }).ToArray() },
                new tmallsync.Trade_FullinfosGetResponse { Orders = new tmallsync.TradeOrder[0] });
            Sync("SendGoodsTop", new LogisticsOfflineSendResponse());
        }

        [Fact]
        public void CompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            // A shipped order (status Y) with an express number and SLEND "SFE".
            string id = ErpOrder(tid, "Y", "SF1234567890", "SLEND", "SFE");
            TradesAndSendGoods(tid);

            JobRun run = Run("TALRIBEX", "Order", "Completed", id);

            Ok(run);
            Assert.Contains(run.Log, l => l.StartsWith("TALRIBEXOrder Completed(" + id + ")执行成功"));
            // SLEND "SFE" goes out as company code "SF", with the express number as out sid, and
            // with the trade id.
            Assert.Equal(new[] { "SF", "SF1234567890", tid }, new[] { "CompanyCode", "OutSid", "Tid" }.SelectMany(e => Sent(run, "SendGoodsTop", e)));
        }

        [Fact]
        public void CompletedShipsNoReturnOrder()
        {
            // A shipped order marked as a return (RETUN = 'Y').
            string id = ErpOrder(NewTid(), "Y", "SF1234567890", "SLEND", "SFE", "RETUN", "Y");

            JobRun run = Run("TALRIBEX", "Order", "Completed", id);

            Ok(run);
            // The log names the RETUN value, and the job makes no call at all.
            Assert.Contains("退换货单不执行发货:Y|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderThatTaobaoClosed()
        {
            string tid = NewTid();
            // An ERP order waiting with status B.
            string id = ErpOrder(tid, "B", null);
            Sync("GetOrderDetail", Detail("{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"TRADE_CLOSED_BY_TAOBAO\"}}}"));

            JobRun run = Run("TALRIBEX", "Order", "Cancel");

            Ok(run);
            // The ERP order's status turns to I.
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
            Assert.Contains(run.CallsTo("GetOrderDetail"), c => c["body"].ToString().Contains(">" + tid + "<"));
        }

        [Fact]
        public void CancelOrderClosesTheUnpaidTradeOnTheMall()
        {
            string tid = NewTid();
            string id = ErpOrder(tid, "B", null);
            Sync("GetOrderDetail", Detail("{\"trade_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_BUYER_PAY\"}}}"));
            // The close call's JSON answer echoes the trade.
            Sync("TradeClose", new tmallsync.Trade_CloseResponse { JsonResponse = "{\"trade_close_response\":{\"trade\":{\"tid\":" + tid + "}}}" });

            JobRun run = Run("TALRIBEX", "Order", "CancelOrder", id);

            Ok(run);
            // The trade is closed with a fixed reason text.
            Assert.Equal(new[] { tid, "买家不想买了" }, Sent(run, "TradeClose", "tid").Concat(Sent(run, "TradeClose", "closeReason")));
            // The mail's first line is its subject, followed by a body that names the order id.
            Assert.Contains(run.Mails, m => m.StartsWith("TBBM取消订单\nTBBM取消订单程序:取消订单操作成功" + id));
        }

        [Fact]
        public void ClearSendGoodShipsAgainTheShippedOrdersOfTheWaitingTrades()
        {
            string tid = NewTid();
            // A shipped order with SLEND "YDA".
            ErpOrder(tid, "Y", "YD1234567890", "SLEND", "YDA");
            TradesAndSendGoods(tid);

            JobRun run = Run("TALRIBEX", "Order", "ClearSendGood");

            Ok(run);
            // One page of trades, then an empty page: two calls.
            Assert.Equal(2, run.CallsTo("GetTrades").Count);
            // "YDA" goes out as company code "YUNDA".
            Assert.Equal(new[] { "YUNDA", tid }, Sent(run, "SendGoodsTop", "CompanyCode").Concat(Sent(run, "SendGoodsTop", "Tid")));
        }

        [Fact]
        public void ReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            ErpOrder(tid, "Y", "EMS123456789", "SLEND", "EMS");
            // Status V with an empty express number.
            ErpOrder(waiting, "V", "", "SLEND", "EMS");
            TradesAndSendGoods(tid, waiting);

            JobRun run = Run("TALRIBEX", "Order", "ReCompleted", "WAIT_SELLER_SEND_GOODS");

            Ok(run);
            // Both trades are scanned.
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            // Only the shipped trade with an express number is sent.
            Assert.Equal(new[] { tid }, Sent(run, "SendGoodsTop", "Tid"));
        }

        [Fact]
        public void RedownloadPutsBackTheTradesNotSavedThatAnHourLeftUnchanged()
        {
            // saved has an ERP order, while old and recent have none.
            string saved = NewTid(), old = NewTid(), recent = NewTid();
            ErpOrder(saved, "V", null);
            // saved and old were last modified two hours ago, and recent was modified just now.
            Sync("GetTrades", new tmallsync.Trade_FullinfosGetResponse { Orders = new[] { saved, old }.Select(t => new tmallsync.TradeOrder { Tid = long.Parse(t), JDPModified = DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss") })
                .Concat(new[] { new tmallsync.TradeOrder { Tid = long.Parse(recent), JDPModified = Now() } }).ToArray() }, new tmallsync.Trade_FullinfosGetResponse { Orders = new tmallsync.TradeOrder[0] });
            Sync("SaveProcessOrder", new tmallsync.GetSaveResponse());

            JobRun run = Run("TALRIBEX", "Order", "redownload", "ALL");

            Ok(run);
            // Only old is reported, with status "W". saved already has an order, and recent
            // changed within the hour.
            Assert.Equal(new[] { old, "W" }, Sent(run, "SaveProcessOrder", "tid").Concat(Sent(run, "SaveProcessOrder", "estatus")));
        }

        [Fact]
        public void RefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // Builds one GetRefunds page holding a single refund, with id "77" + tid, the trade,
            // and the given status.
            Func<string, string, tmallsync.GetRefundsResponse> refunds = (tid, status) => new tmallsync.GetRefundsResponse { RefundOrders = new[] { new tmallsync.RefundOrder { Response =
                "{\"refund_get_response\":{\"refund\":{\"refund_id\":77" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}" } } };
            tmallsync.GetRefundsResponse none = new tmallsync.GetRefundsResponse { RefundOrders = new tmallsync.RefundOrder[0] };
            // Four answers in order: a page with the asked refund, an empty page, a page with the
            // agreed refund, and another empty page.
            Sync("GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("TALRIBEX", "Order", "RefundOrderMark");

            Ok(run);
            // Every answer is read, in four calls.
            Assert.Equal(4, run.CallsTo("GetRefunds").Count);
            // The refund that waits for the seller's agreement is logged with logtype 'R'.
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TALRIBEX' and tradeid = @t", "@t", asked));
            // The refund that waits for the goods to come back is logged with logtype 'L' and its
            // refund id.
            Assert.Equal("77" + agreed, Scalar("select refundid from um_refundorder where site = 'TALRIBEX' and tradeid = @t and logtype = 'L'", "@t", agreed));
            // The status of that refund is also kept in es_taobaorefundmark.
            Assert.Equal("WAIT_BUYER_RETURN_GOODS", Scalar("select status from es_taobaorefundmark where tid = @t", "@t", agreed));
        }
    }
}
