/*
 * Runs Taobao product, category, property, on-sale and exchange jobs through Run, given a group,
 * an action and an optional argument. Before each run the test seeds the database with Exec and
 * queues every answer the job will get: open-platform JSON through Top or Answer, keyed by host,
 * path and API name, and typed SyncService responses through Sync. After the run, each test checks
 * the outcome with Ok, then the requests the job made (Sent, Body, FormValues, Files, CallsTo) and
 * the rows it left (Rows, Scalar). Styles, SKUs and ids come from NewCode, NewID and NewIid, and
 * most row checks filter by those values.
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
using Top.Api.Domain;
using Top.Api.Response;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of the Taobao shop's products, categories, properties, items on sale and exchanges
    /// (TaobaoProduct, TaobaoCategory, TaobaoProperty, TaobaoOnSale, TaobaoExchange), run from the
    /// start against the stand-ins.
    /// </summary>
    public class TaobaoProductJobTests
    {
        // Taobao's open platform (TaobaoSetting.TOP_INTERFACE_URL) and the maker's SyncService (service reference tmallsync).
        private const string TopHost = "gw.api.taobao.com", TopPath = "/router/rest";
        /// <summary>
        /// Host of the SyncService SDK endpoint; the Updateskunid626 test registers its SOAP answer
        /// for CancelOnhandMovementByStyle under this host.
        /// </summary>
        private const string SyncHost = "127.0.0.1";


        // The open platform's JSON answers to an API, served in turn.
        private static void Top(string api, params string[] json)
        {
            // Fixes the gateway host and path, so a test names only the API method, such as
            // taobao.item.update, and the answers it should get.
            Answer(TopHost, TopPath, api, json);
        }

        // The item of a style as the SyncService's GetItem gives it: the mall's item JSON.
        private static tmallsync.GetItemResponse StoredItem(string itemJson)
        {
            // Wraps one item JSON in the seller-get envelope, so a test writes only the item:
            // {"num_iid":5} becomes {"item_seller_get_response":{"item":{"num_iid":5}}}.
            return new tmallsync.GetItemResponse { ItemResponse = "{\"item_seller_get_response\":{\"item\":" + itemJson + "}}" };
        }

        // An item of the style on the mall, known to the ERP by its SKU mapping (unskun).
        private static long MallItem(string style)
        {
            // The mall item id is drawn fresh here, so two calls for the same style give two
            // different items.
            long iid = NewIid();
            // The row's mall side holds the item id in ukusty and a fresh key in ukusku. Its ERP
            // side holds the style and the SKU built as style plus colour 01 plus size 01, the
            // same pattern the tests use for style + "0102".
            Exec("insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum) values ('TAOBAO', @k, @i, @g, @s, '0')",
                "@k", NewID("K"), "@i", iid.ToString(), "@g", style + "0101", "@s", style);
            return iid;
        }

        // The shop's items as the SyncService's GetItems pages them: one page of the mall's item JSONs.
        private static void AllItems(params string[] itemJsons)
        {
            // Count equals the number of JSONs given, so the whole shop fits on this one page.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = itemJsons.Length, Items = itemJsons.Select(StoredItem).ToArray() });
        }

        [Fact]
        public void DownloadSkuKeepsTheMallIdsOfTheItemsAndTheirSkus()
        {
            string style = NewCode("S", 10);
            long iid = NewIid();
            // One on-sale item whose single SKU carries the ERP code style + "0101" and the mall
            // sku_id 5.
            AllItems("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"created\":\"" + Now() + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"sku_id\":5}]}}");

            // The "ALL" argument asks for every item of the shop rather than one style.
            JobRun run = Run("Taobao", "Product", "DownloadSku", "ALL");

            Ok(run);
            // The job writes a TAOBAO row keyed by the style itself, holding the mall item id as a
            // string and ukunum "0".
            Assert.Equal(new object[] { iid.ToString(), "0" }, Rows("select ukusku, ukunum from unskun where uksite = 'TAOBAO' and ukgsku = @s", "@s", style).Rows[0].ItemArray);
            // A second row, under site '1' and keyed by the SKU, links the style to the item id
            // and to the SKU's mall id 5, all stored as text.
            Assert.Equal(new object[] { style, iid.ToString(), "5" }, Rows("select ukgsty, ukusty, ukusku from unskun where uksite = '1' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void UpdatePriceSendsNoPriceAndSaysSo()
        {
            string style = NewCode("S", 10);
            // The style has an original price and nothing else, so there is no price to send.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);

            JobRun run = Run("Taobao", "Product", "UpdatePrice", style);

            Ok(run);
            // The log line says prices can't be updated; the trailing bar separates log entries.
            Assert.Contains("不能更新价格|", run.Log);
            // Not one request leaves the job, to either the open platform or the SyncService.
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void GetAllTagPriceReadsEveryPageOfItemsOnSaleAndInStore()
        {
            string style = NewCode("S", 10);
            // The shop keeps 99 as the style's price while the listing below shows 89.
            Exec("insert into um_style (style, oriprice, price) values (@s, 99, 99)", "@s", style);
            Listed(new Item { NumIid = NewIid(), OuterId = style, Price = "89.00" });

            // No argument is given, so the job covers the whole shop.
            JobRun run = Run("Taobao", "Product", "GetAllTagPrice");

            Ok(run);
            // Page numbers 1 to 9 are asked for in order, even though only one item is listed.
            Assert.Equal(Enumerable.Range(1, 9).Select(i => i.ToString()), Sent(run, "ItemsOnsaleGetExecute2", "PageNo"));
            // Inventory is read as many times as the on-sale pages, nine.
            Assert.Equal(9, run.CallsTo("ItemsInventoryGetExecute2").Count);
            // SKUs are fetched once, for the one item found.
            Assert.Single(run.CallsTo("ItemSkusGetExecute2"));
        }

        [Fact]
        public void DownloadAllStylePriceSavesEachStylesPriceUnderTheType()
        {
            string style = NewCode("S", 10), type = NewID("T");
            long iid = MallItem(style);
            // The same item JSON serves both the shop-wide page and the single-item read, so the
            // price 129.00 is the same in both.
            string item = "{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"price\":\"129.00\",\"approve_status\":\"onsale\",\"created\":\"" + Now() + "\"}";
            AllItems(item);
            Sync("GetItem", StoredItem(item));

            // The lowercase job name and the type argument are passed as given; the type becomes
            // the key the saved rows fall under.
            JobRun run = Run("Taobao", "Product", "downloadallstyleprice", type);

            Ok(run);
            // Exactly one tbonsale row appears under the type: the style in styleid and the mall
            // price string in the property column.
            Assert.Equal(new object[] { style, "129.00" }, Rows("select styleid, property from tbonsale where type = @t", "@t", type).Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void DelPropertysSendsTheItemWithoutTheCategorysDeletedProperties()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style), cid = NewIid();
            // Marks property 20509 value 28315 as deleted for this category; the item below
            // carries that pair in the middle of its props.
            Exec("insert into um_deleteprop (cateid, umppid, umopid) values (@c, '20509', '28315')", "@c", cid.ToString());
            // The props hold three pid:vid pairs, each ended by a semicolon, and the item sits in
            // the category seeded above.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"cid\":" + cid + ",\"props\":\"1627207:28341;20509:28315;122216347:740138901;\"}"));
            Top("taobao.item.update", "{\"item_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("Taobao", "Product", "DelPropertys", style);

            Ok(run);
            string body = Body(run, "taobao.item.update");
            // Only the deleted pair goes: "1627207:28341;20509:28315;122216347:740138901;" becomes
            // "1627207:28341;122216347:740138901;", with the order and the last semicolon kept.
            // The body is form-encoded, hence the escaping.
            Assert.Contains("props=" + Uri.EscapeDataString("1627207:28341;122216347:740138901;"), body);
            // The update names the item found through the SKU mapping that MallItem made.
            Assert.Contains("num_iid=" + iid, body);
        }

        [Fact]
        public void UpdateAppointSkuQtySendsTheAppointedStockAndClosesTheRow()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Guid seqn = Guid.NewGuid();
            // An open appointment row: channel 1, type 1, SKU style + "0102" and 6 pieces. usstat
            // is left empty, so the job treats it as waiting.
            Exec("insert into um_appointsku (usseqn, uschan, ustype, usskun, usquty) values (@q, 1, 1, @k, 6)", "@q", seqn, "@k", style + "0102");
            // The item is on sale, so the stock goes to the item itself.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"));
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("Taobao", "Product", "UpdateAppointSkuQty");

            Ok(run);
            // The row is closed with status Y and the success message.
            Assert.Equal(new object[] { "Y", "更新成功" }, Rows("select usstat, usmsg from um_appointsku where usseqn = @q", "@q", seqn).Rows[0].ItemArray);
            string body = Body(run, "taobao.item.quantity.update");
            // The stock is sent as the appointed quantity, and the SKU is named by its ERP code in
            // outer_id together with the item id.
            Assert.Contains("quantity=6", body);
            Assert.Contains("outer_id=" + style + "0102", body);
            Assert.Contains("num_iid=" + iid, body);
        }

        [Fact]
        public void UpdateAppointSkuQtyMarksTheRowFailedWhenTheMallRefusesTheStock()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Guid seqn = Guid.NewGuid();
            Exec("insert into um_appointsku (usseqn, uschan, ustype, usskun, usquty) values (@q, 1, 1, @k, 6)", "@q", seqn, "@k", style + "0102");
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"));
            // The platform refuses with an error answer whose sub_msg is the text the row should
            // keep.
            Top("taobao.item.quantity.update", "{\"error_response\":{\"code\":15,\"msg\":\"Remote service error\",\"sub_msg\":\"库存更新失败\"}}");

            // The run's outcome isn't checked here; only the row matters.
            Run("Taobao", "Product", "UpdateAppointSkuQty");

            // The row gets status F, and the platform's sub_msg becomes its message.
            Assert.Equal(new object[] { "F", "库存更新失败" }, Rows("select usstat, usmsg from um_appointsku where usseqn = @q", "@q", seqn).Rows[0].ItemArray);
        }

        [Fact]
        public void UpdateImageReplacesAllButTheMainPictureOfTheStylesItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // Colour 01 is the style's default, so its photos are the ones used.
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // The item has three pictures; the first, id 11, is the main one.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"item_imgs\":{\"item_img\":[{\"id\":11},{\"id\":12},{\"id\":13}]}}"));
            // The delete answer is a plain success; its id isn't compared with the request.
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":12}}}");

            JobRun run = RunWithPhotos(style, () => Run("Taobao", "Product", "UpdateImage", style));

            Ok(run);
            // Pictures 12 and 13 are deleted in that order, and 11 is left.
            Assert.Equal(new[] { "12", "13" }, FormValues(run, "taobao.item.img.delete", "id"));
            PhotosUploaded(run, iid);
        }

        [Fact]
        public void UpdateImageByPropReplacesAllButTheMainPictureOfEachItemWithTheDefaultColoursPhotos()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            Exec("insert into um_style (style, defaultcolr) values (@s, '01')", "@s", style);
            // The single-item read gives only the id. The pictures and property aliases come from
            // the seller-get answer below.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + "}"));
            // Two pictures: 21 stays as the main one and 22 is the only one to remove.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, PropertyAlias = "1627207:28341:01 Black;",
                ItemImgs = new List<ItemImg> { new ItemImg { Id = 21 }, new ItemImg { Id = 22 } } } });
            Top("taobao.item.img.delete", "{\"item_img_delete_response\":{\"item_img\":{\"id\":22}}}");

            JobRun run = RunWithPhotos(style, () => Run("Taobao", "Product", "UpdateImageByProp", style));

            Ok(run);
            Assert.Contains("id=22", Body(run, "taobao.item.img.delete"));
            // A single delete call shows the main picture, 21, was never sent.
            Assert.Single(run.CallsTo("taobao.item.img.delete"));
            PhotosUploaded(run, iid);
        }

        // Runs a picture job with colour 01's views 1 to 4 of the style on the photo share, and the main picture made of
        // view 1 where Image.FromFile reads it (RunDrawing); the mall takes each upload.
        private static JobRun RunWithPhotos(string style, Func<JobRun> job)
        {
            // Views 1 to 4 of colour 01 at the 1000 size, named colour_1_2_view_width_height.
            Photos(@"\\photoserver.example\productphoto", style, "01_1_2_1_1000_1000.jpg", "01_1_2_2_1000_1000.jpg", "01_1_2_3_1000_1000.jpg", "01_1_2_4_1000_1000.jpg");
            // The open platform takes the main picture, and the SyncService's upload takes the
            // rest.
            Top("taobao.item.img.upload", "{\"item_img_upload_response\":{\"item_img\":{\"id\":51}}}");
            Sync("ItemImgUploadExecute2", new ItemImgUploadResponse());
            // The picture jobs draw the 800-size B2C main picture from view 1; RunDrawing serves
            // that path when Image.FromFile asks for it.
            return RunDrawing(job, @"\\photoserver.example\productphoto\" + style + @"\01_1_2_1_0800_0800_B2C.jpg");
        }

        // The item's five pictures, each uploaded once: the main one (view 1) to the open platform, views 2, 3 and 4
        // (3 and 4: two views, as the share lists them) and view 1 again through the SyncService.
        private static void PhotosUploaded(JobRun run, long iid)
        {
            // Only the made main picture goes to taobao.item.img.upload.
            Assert.Equal(new[] { "01_1_2_1_0800_0800_B2C.jpg" }, Files(run, "taobao.item.img.upload"));
            // The multipart form carries the item id as a text/plain part, framed by CRLFs in the
            // multipart/form-data way.
            Assert.Contains("name=\"num_iid\"\r\nContent-Type: text/plain\r\n\r\n" + iid + "\r\n", Body(run, "taobao.item.img.upload"));
            string[] sent = Sent(run, "ItemImgUploadExecute2", "FileName");
            // The first SyncService upload is view 2 at 800 and the last is view 1 at 800; these
            // two positions are fixed.
            Assert.Equal(new[] { "01_1_2_2_0800_0800.jpg", "01_1_2_1_0800_0800.jpg" }, new[] { sent[0], sent[3] });
            Assert.Equal(4, sent.Length);
            // The middle two are the share's 1000-size files of views 1 to 4. Their order isn't
            // fixed, so the check counts two distinct matches instead of comparing them in order.
            Assert.Equal(2, sent.Skip(1).Take(2).Distinct().Count(f => Regex.IsMatch(f, @"^01_1_2_[1-4]_1000_1000\.jpg$")));
        }

        [Fact]
        public void UpdateSkuImageByPropReplacesTheColourPicturesOfTheItemsOnSaleWithEachColoursPhoto()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // View 6 of colours 01 and 02 is the photo that goes on each colour's property.
            Photos(@"\\photoserver.example\productphoto", style, "01_1_2_6_1000_1000.jpg", "02_1_2_6_1000_1000.jpg");
            Listed(new Item { NumIid = iid, OuterId = style });
            // The aliases tie colour 01 to value 28341 and colour 02 to 28342, and the item
            // already has one property picture, id 31.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"property_alias\":\"1627207:28341:01 Black;1627207:28342:02 Red;\",\"prop_imgs\":{\"prop_img\":[{\"id\":31}]}}"));
            Sync("ItemPropimgDeleteExecute2", new ItemPropimgDeleteResponse());
            Top("taobao.item.propimg.upload", "{\"item_propimg_upload_response\":{\"prop_img\":{\"id\":41}}}");

            JobRun run = Run("Taobao", "Product", "UpdateSkuImageByProp");

            Ok(run);
            // The old property picture is removed once, by its id.
            Assert.Equal(new[] { "31" }, Sent(run, "ItemPropimgDeleteExecute2", "Id"));
            // Each colour's view 6 is made into an 800-size B2C picture and uploaded, colour 01
            // first.
            Assert.Equal(new[] { "01_1_2_6_0800_0800_B2C.jpg", "02_1_2_6_0800_0800_B2C.jpg" }, Files(run, "taobao.item.propimg.upload"));
            // The second upload goes to colour 02's property, 1627207:28342, found through the
            // alias text.
            Assert.Contains("1627207:28342", (string)run.CallsTo("taobao.item.propimg.upload")[1]["body"]);
        }

        [Fact]
        public void UpdateOnhandOfASkuSendsItsStockLessWhatOrdersHold()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = MallItem(style);
            // The ERP stock of the SKU, colour 01 and size 02, is 10.
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", sku, "@s", style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The mall reports 3 held back by orders for this SKU.
            Sync("SkusCustomGetExecute2", new SkusCustomGetResponse { Skus = new List<Sku> { new Sku { OuterId = sku, WithHoldQuantity = 3 } } });
            Sync("ItemQuantityUpdateExecute2", new ItemQuantityUpdateResponse());

            JobRun run = Run("Taobao", "Product", "UpdateOnhand", sku);

            Ok(run);
            // 10 on hand, less the 3 the site holds back and the 3 that orders hold.
            Assert.Equal(new[] { "4" }, Sent(run, "ItemQuantityUpdateExecute2", "Quantity"));
            // The quantity update names the SKU by its ERP code.
            Assert.Equal(new[] { sku }, Sent(run, "ItemQuantityUpdateExecute2", "OuterId"));
            // The stock sent is logged for channel 1 as 4, with status Y.
            Assert.Equal(new object[] { 4, "Y" }, Rows("select qty, status from um_invylog where channel = 1 and skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        // The item schema of a style's item with its freight fields, and the answers to its update.
        private static void FreightSchema(string style, long iid)
        {
            // The item is on sale in category 50000671; the schema below is the one the update
            // reads.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":50000671}"));
            // freight_payer is a single choice with seller as value 2 and buyer as 1, and
            // postage_id is a free input.
            Sync("TmallItemUpdateSchemaGet", new TmallItemUpdateSchemaGetResponse { UpdateItemResult = "<itemRule><field id=\"freight_payer\" name=\"运费\" type=\"singleCheck\"><options>"
                + "<option displayName=\"卖家\" value=\"2\"/><option displayName=\"买家\" value=\"1\"/></options></field><field id=\"postage_id\" name=\"模板\" type=\"input\"/></itemRule>" });
            Sync("TmallItemSchemaUpdateExecute", new TmallItemSchemaUpdateResponse());
        }

        [Fact]
        public void FreeShippingUpdatesTheItemAsFreightPaidBySeller()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            FreightSchema(style, iid);

            JobRun run = Run("Taobao", "Product", "FreeShipping", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "TmallItemSchemaUpdateExecute", "ItemId"));
            // The update holds only freight_payer, set to 2 (seller). The attributes come out in
            // the order id, type, name, unlike the schema's id, name, type, and the exact
            // comparison depends on that.
            Assert.Equal("<itemParam><field id=\"freight_payer\" type=\"singleCheck\" name=\"运费\"><value>2</value></field></itemParam>", Sent(run, "TmallItemSchemaUpdateExecute", "XmlData").Single());
        }

        [Fact]
        public void ShippingUpdatesTheItemAsFreightPaidByBuyerWithThePostageTemplate()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            FreightSchema(style, iid);

            JobRun run = Run("Taobao", "Product", "Shipping", style);

            Ok(run);
            string xml = Sent(run, "TmallItemSchemaUpdateExecute", "XmlData").Single();
            // Buyer pays, value 1, and the postage template comes from TaobaoSetting.PostageID.
            Assert.Contains("<field id=\"freight_payer\" type=\"singleCheck\" name=\"运费\"><value>1</value></field>", xml);
            Assert.Contains("<field id=\"postage_id\" type=\"input\" name=\"模板\"><value>" + TaobaoSetting.PostageID + "</value></field>", xml);
        }

        // A style with its title on the shop, and its item on the mall (in category 16) as the SyncService gives it.
        private static long TitledItem(string style, string title)
        {
            long iid = MallItem(style);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);
            // The title the job should send is kept as the TAOBAO setting "Title" of the style.
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TAOBAO', @s, 'Title', @t)", "@s", style, "@t", title);
            // The item is on sale in category 16 at 99.00, the same as the style's original price.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"cid\":16,\"price\":\"99.00\"}"));
            return iid;
        }

        /// <summary>
        /// A schema with the title field alone, used for the update, the add and the rule that is
        /// stored.
        /// </summary>
        private const string TitleSchema = "<itemRule><field id=\"title\" name=\"标题\" type=\"input\"/></itemRule>";

        [Fact]
        public void UpdateDescSendsTheTitleAsAnIncrementalUpdate()
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = TitledItem(style, title);
            // The incremental schema adds an update_fields multi-check after the title.
            Sync("TmallItemIncrementUpdateSchemaGet", new TmallItemIncrementUpdateSchemaGetResponse { UpdateItemResult = TitleSchema.Replace("</itemRule>",
                "<field id=\"update_fields\" name=\"更新字段\" type=\"multiCheck\"/></itemRule>") });
            Sync("TmallItemSchemaIncrementUpdate", new TmallItemSchemaIncrementUpdateResponse());

            JobRun run = Run("Taobao", "Product", "UpdateDesc", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "TmallItemSchemaIncrementUpdate", "ItemId"));
            string xml = Sent(run, "TmallItemSchemaIncrementUpdate", "XmlData").Single();
            // The title field carries the setting's text.
            Assert.Contains("<field id=\"title\" type=\"input\" name=\"标题\"><value>" + title + "</value></field>", xml);
            // update_fields lists title, sell_points and description in that order, although the
            // schema holds only the title.
            Assert.Contains("<value>title</value><value>sell_points</value><value>description</value>", xml);
            // Success is logged with the style name, ended by a bar.
            Assert.Contains("更新成功" + style + "|", run.Log);
        }

        [Fact]
        public void UpdateCategoryUpdatesTheItemFromItsSchemaAndKeepsTheRule()
        {
            string style = NewCode("S", 10), title = NewID("T恤");
            long iid = TitledItem(style, title);
            Sync("TmallItemUpdateSchemaGet", new TmallItemUpdateSchemaGetResponse { UpdateItemResult = TitleSchema });
            Sync("TmallItemSchemaUpdateExecute", new TmallItemSchemaUpdateResponse());

            JobRun run = Run("Taobao", "Product", "UpdateCategory", style);

            Ok(run);
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "TmallItemSchemaUpdateExecute", "ItemId"));
            Assert.Contains("<field id=\"title\" type=\"input\" name=\"标题\"><value>" + title + "</value></field>", Sent(run, "TmallItemSchemaUpdateExecute", "XmlData").Single());
            // The schema the update used is saved unchanged as the style's TAOBAO rule.
            Assert.Equal(TitleSchema, Scalar("select rulexml from um_itemrule where site = 'TAOBAO' and style = @s", "@s", style));
        }

        [Fact]
        public void UploadProductAddsTheProductWithItsMainPhotoAndThenTheItemOfTheStyle()
        {
            // A fresh category, so the job reads the rule seeded here and no other.
            string style = NewCode("S", 10), title = NewID("T恤"), cid = NewIid().ToString();
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TAOBAO', @s, 'Title', @t)", "@s", style, "@t", title);
            Exec("insert into um_category (site, categoryid, categoryname) values ('TAOBAO', @c, 'T恤')", "@c", cid);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('TAOBAO', @s, @c)", "@s", style, "@c", cid);
            // The product rule asks for the article number (货号) as an input and for one product
            // image within a complex field.
            Exec("insert into um_categoryrule (categoryid, productrule) values (@c, '<itemRule><field id=\"prop_13021751\" name=\"货号\" type=\"input\"/><field id=\"product_images\" type=\"complex\"><fields><field id=\"product_image_0\" type=\"input\"/></fields></field></itemRule>')", "@c", cid);
            // The picture upload answers with id 61 and the path that the product's image field
            // must carry.
            Top("taobao.picture.upload", "{\"picture_upload_response\":{\"picture\":{\"picture_id\":61,\"picture_path\":\"https://img.example/" + style + ".jpg\"}}}");
            // The product add returns the new product id, 555, inside an itemRule.
            Sync("TmallProductSchemaAddExecute", new TmallProductSchemaAddResponse { AddProductResult = "<itemRule><field id=\"product_id\" type=\"input\"><value>555</value></field></itemRule>" });
            Sync("TmallItemAddSchemaGet", new TmallItemAddSchemaGetResponse { AddItemResult = TitleSchema });
            Sync("TmallItemSchemaAddExecute", new TmallItemSchemaAddResponse());

            // The main photo is colour 0 view 1 at 800, B2C.
            string share = @"\\photoserver.example\productphoto", main = share + @"\" + style + @"\0_1_2_1_0800_0800_B2C.jpg";
            Photos(share, style, "0_1_2_1_1000_1000.jpg");
            // The picture upload reads the made photo under the image host's name put before the share path.
            Photos(@"\\imagehost.example\photoserver.example\productphoto", style, "0_1_2_1_0800_0800_B2C.jpg");
            // The argument is the style plus colour 01.
            JobRun run = RunDrawing(() => Run("Taobao", "Product", "UploadProduct", style + "01"), main);

            Ok(run);
            Assert.Equal(new[] { "0_1_2_1_0800_0800_B2C.jpg" }, Files(run, "taobao.picture.upload"));
            // The article number is the style's first eight characters. The image field holds the
            // uploaded picture's path, wrapped in complex-values.
            Assert.Equal("<itemParam><field id=\"prop_13021751\" type=\"input\" name=\"货号\"><value>" + style.Substring(0, 8) + "</value></field><field id=\"product_images\" type=\"complex\"><complex-values>"
                + "<field id=\"product_image_0\" type=\"input\"><value>https://img.example/" + style + ".jpg</value></field></complex-values></field></itemParam>", Sent(run, "TmallProductSchemaAddExecute", "XmlData").Single());
            // The item is added under the style's category and the product id that came back.
            Assert.Equal(new[] { cid, "555" }, Sent(run, "TmallItemSchemaAddExecute", "CategoryId").Concat(Sent(run, "TmallItemSchemaAddExecute", "ProductId")));
            // The item's XML carries the style's title.
            Assert.Contains("<value>" + title + "</value>", Sent(run, "TmallItemSchemaAddExecute", "XmlData").Single());
            // The new product id is kept on the style's item rule.
            Assert.Equal("555", Scalar("select productid from um_itemrule where site = 'TAOBAO' and style = @s", "@s", style));
        }

        [Fact]
        public void UpdateProByStyleNamesTheSizesOfAMensStyleWithTheirBodyMeasures()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // A men's style whose place code is '30'; the body measures asserted below hold for
            // these inputs.
            Exec("insert into um_style (style, gender, place) values (@s, 'Men', '30')", "@s", style);
            // Two size aliases for values 28314 and 28315, with no semicolon after the last.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"cid\":16,\"property_alias\":\"20509:28314:小码;20509:28315:中码\"}"));
            Sync("ItemUpdateExecute2", new ItemUpdateResponse());

            JobRun run = Run("Taobao", "Product", "UpdateProByStyle", style);

            Ok(run);
            // Each size name gets its body measure in brackets, 165/74A for 28314 and 170/80A for
            // 28315, and every pair ends with a semicolon.
            Assert.Equal(new[] { "20509:28314:小码(165/74A);20509:28315:中码(170/80A);" }, Sent(run, "ItemUpdateExecute2", "PropertyAlias"));
            // The item id goes into numIID_Must as text.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateExecute2", "numIID_Must"));
        }

        [Fact]
        public void Updateskunid626KeepsTheItemsSkuStockUpdatesTheItemAndRecordsEachSku()
        {
            string style = NewCode("S", 10), sku = style + "0101";
            long iid = MallItem(style);
            // The single-item read lists the SKU with 2 pieces.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"quantity\":2}]}}"));
            // The full item, with no SKUs and no property pictures, is what the old-style update
            // rebuilds from.
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, Cid = 16, Props = "20000:29485", Title = "T恤", Price = "99.00",
                Skus = new List<Sku>(), PropImgs = new List<PropImg>() } });
            Sync("ItemUpdateOldExecute", new ItemUpdateResponse());
            // The SDK's SOAP answer to CancelOnhandMovementByStyle is an empty response element.
            Answer(SyncHost, "/UnionMallSync/UMSDK/SDK.svc", "CancelOnhandMovementByStyle", Soap("<CancelOnhandMovementByStyleResponse xmlns=\"http://tempuri.org/\"/>"));

            JobRun run = Run("Taobao", "Product", "updateskunid626", style);

            Ok(run);
            // The old update is sent for the mapped item.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateOldExecute", "IID"));
            // The style's stock movements are cancelled by style id.
            Assert.Equal(new[] { style }, Sent(run, "CancelOnhandMovementByStyle", "styleID"));
            // The SKU's 2 pieces are kept as TAOBAO stock on sale, under the style.
            Assert.Equal(new object[] { 2, style }, Rows("select quantity, styleid from um_onsaleinvy where channel = 'TAOBAO' and skuid = @k", "@k", sku).Rows[0].ItemArray);
            // An appointment row of type 3 records the 2 pieces as done (Y), with the style and
            // the success text as its message.
            Assert.Equal(new object[] { 3, 2, "Y", style + "更新skunid成功" }, Rows("select ustype, usquty, usstat, usmsg from um_appointsku where usskun = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void CategoryDownLoadSavesTheShopsOwnCategories()
        {
            long cid = NewIid();
            // One category of the shop, at the top level (parent_cid 0).
            Top("taobao.sellercats.list.get", "{\"sellercats_list_get_response\":{\"seller_cats\":{\"seller_cat\":[{\"cid\":" + cid + ",\"name\":\"春装\",\"parent_cid\":0}]}}}");

            JobRun run = Run("Taobao", "Category", "DownLoad");

            Ok(run);
            // Saved with type 1 and flagged as a root.
            Assert.Equal(new object[] { "春装", 1, "Y" }, Rows("select categoryname, categorytype, isroot from um_category where site = 'TAOBAO' and categoryid = @c", "@c", cid.ToString()).Rows[0].ItemArray);
        }

        [Fact]
        public void CategoryDownLoadWithAnErrorAnswerSavesNothing()
        {
            // The platform refuses the session.
            Top("taobao.sellercats.list.get", "{\"error_response\":{\"code\":27,\"msg\":\"Invalid session\",\"sub_msg\":\"session expired\"}}");

            JobRun run = Run("Taobao", "Category", "DownLoad");

            Ok(run);
            // The run still passes Ok; the error is logged with its message and code, and the
            // entry ends in |F.
            Assert.Contains("Taobao GetSellerCat error msg:Invalid session; error code: 27|F", run.Log);
        }

        [Fact]
        public void GetAreasSavesTheMallsRegions()
        {
            long id = NewIid();
            // The name holds a single quote, so the check shows it reaches the table intact.
            Top("taobao.areas.get", "{\"areas_get_response\":{\"areas\":{\"area\":[{\"id\":" + id + ",\"type\":3,\"name\":\"O'Town\",\"parent_id\":310000,\"zip\":\"200000\"}]}}}");

            JobRun run = Run("Taobao", "Category", "GetAreas");

            Ok(run);
            // type comes back as an int and parent_id as a long.
            Assert.Equal(new object[] { "O'Town", 3, 310000L, "200000" }, Rows("select name, type, parent_id, zip from taobao_areas where id = @id", "@id", id).Rows[0].ItemArray);
        }

        [Fact]
        public void ExchangeDownloadSavesANewExchangeOnceWithErpSkus()
        {
            long dispute = NewIid(), saved = NewIid(), alipay = NewIid();
            string sku = NewCode("E", 14), mallSku = NewID("M"), newSku = NewCode("E", 14), mallNewSku = NewID("M");
            // Two TAOBAO mappings: the bought mall SKU to sku and the exchange mall SKU to newSku.
            Exec("insert into unskun (uksite, ukusku, ukgsku) values ('TAOBAO', @m, @k), ('TAOBAO', @n, @j)", "@m", mallSku, "@k", sku, "@n", mallNewSku, "@j", newSku);
            // This dispute is already saved, so it must not be fetched or written again.
            Exec("insert into um_tbexchange (rddptn, rdstat) values (@d, '1')", "@d", saved.ToString());
            // The first page lists the saved dispute and the new one; the second answer lists
            // none.
            Top("tmall.exchange.receive.get",
                "{\"tmall_exchange_receive_get_response\":{\"results\":{\"exchange\":[{\"dispute_id\":" + saved + "},{\"dispute_id\":" + dispute + "}]},\"has_next\":false}}",
                "{\"tmall_exchange_receive_get_response\":{\"has_next\":false}}");
            // Details of the new dispute, with its order id 77, payment number, price 59.90, mall
            // SKUs and the buyer's carrier.
            Top("tmall.exchange.get", "{\"tmall_exchange_get_response\":{\"result\":{\"success\":true,\"exchange\":{\"dispute_id\":" + dispute + ",\"biz_order_id\":77,\"alipay_no\":" + alipay
                + ",\"num\":1,\"price\":\"59.90\",\"created\":\"2026-12-01 10:00:00\",\"modified\":\"2026-12-02 10:00:00\",\"time_out\":\"2026-12-09 10:00:00\","
                + "\"bought_sku\":\"" + mallSku + "\",\"exchange_sku\":\"" + mallNewSku + "\",\"buyer_logistic_no\":\"SF1\",\"buyer_logistic_name\":\"顺丰\"}}}}");

            JobRun run = Run("Taobao", "Exchange", "Download");

            Ok(run);
            // The receive list is asked 18 times, twice the 9 of the MIBERA run below.
            Assert.Equal(18, run.CallsTo("tmall.exchange.receive.get").Count);
            // Details are fetched once, for the new dispute only.
            Assert.Single(run.CallsTo("tmall.exchange.get"));
            DataTable rows = Rows("select rdstat, tigersku, exchangesku, num, price, tid, oid, cfrom, exlogno from um_tbexchange where rddptn = @d", "@d", dispute.ToString());
            // One row with status 1, the ERP SKUs for both mall SKUs, num as a long and price as a
            // decimal. tid holds the payment number, oid holds the order id and cfrom TAOBAO;
            // exlogno holds the carrier's name, not its waybill.
            Assert.Equal(new object[] { "1", sku, newSku, 1L, 59.9m, alipay.ToString(), "77", "TAOBAO", "顺丰" }, rows.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void GetAllExchangeDetailListSavesTheShopsExchangeUnderItsParentOrder()
        {
            long dispute = NewIid(), alipay = NewIid();
            string sku = NewCode("E", 14), mallSku = NewID("M"), newSku = NewCode("E", 14), mallNewSku = NewID("M"), parent = NewCode("GIOCN", 9);
            // The mappings sit under the MIBERA site, which the job is given as its argument.
            Exec("insert into unskun (uksite, ukusku, ukgsku) values ('MIBERA', @m, @k), ('MIBERA', @n, @j)", "@m", mallSku, "@k", sku, "@n", mallNewSku, "@j", newSku);
            // The payment number maps to the parent order, which the exchange row must carry in
            // tbbill.
            Exec("insert into um_tradeid (site, tradeid, eshopid, status) values ('MIBERA', @t, @e, 'Y')", "@t", alipay.ToString(), "@e", parent);
            Top("tmall.exchange.receive.get",
                "{\"tmall_exchange_receive_get_response\":{\"results\":{\"exchange\":[{\"dispute_id\":" + dispute + "}]},\"has_next\":false}}",
                "{\"tmall_exchange_receive_get_response\":{\"has_next\":false}}");
            Top("tmall.exchange.get", "{\"tmall_exchange_get_response\":{\"result\":{\"success\":true,\"exchange\":{\"dispute_id\":" + dispute + ",\"biz_order_id\":78,\"alipay_no\":" + alipay
                + ",\"num\":2,\"price\":\"89.00\",\"created\":\"2026-12-01 10:00:00\",\"bought_sku\":\"" + mallSku + "\",\"exchange_sku\":\"" + mallNewSku + "\"}}}}");

            JobRun run = Run("Taobao", "Exchange", "GetAllExchangeDetailList", "MIBERA");

            Ok(run);
            // Nine calls to the receive list for this site.
            Assert.Equal(9, run.CallsTo("tmall.exchange.receive.get").Count);
            DataTable rows = Rows("select rdstat, tbbill, tigersku, exchangesku, num, price, created, cfrom from um_tbexchange where rddptn = @d", "@d", dispute.ToString());
            // The row has the parent order in tbbill, the ERP SKUs, num 2 and price 89, the
            // created time read as a DateTime, and MIBERA in cfrom.
            Assert.Equal(new object[] { "1", parent, sku, newSku, 2L, 89m, new DateTime(2026, 12, 1, 10, 0, 0), "MIBERA" }, rows.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void TestExpressPrintsTheRecommendedCompanies()
        {
            Top("taobao.logistics.companies.get", "{\"logistics_companies_get_response\":{\"logistics_companies\":{\"logistics_company\":[{\"id\":101,\"code\":\"YTO\",\"name\":\"圆通\"}]}}}");
            // The job prints to the console, so its output is caught in a StringWriter.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            JobRun run;
            try
            {
                run = Run("Taobao", "Exchange", "testExpress");
            }
            finally
            {
                // The console is put back in finally, so the tests that run after this one write
                // to it again even when the run throws.
                Console.SetOut(console);
            }

            Ok(run);
            // The company list is asked for with is_recommended=true.
            Assert.Contains("is_recommended=true", Body(run, "taobao.logistics.companies.get"));
            // Each company is printed as id, code and name, two spaces apart.
            Assert.Contains("101  YTO  圆通", printed.ToString());
        }

        [Fact]
        public void ItemInstockTakesTheStylesItemOnSaleOffAndLeavesTheOneInStore()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // A second mapping ties the style's SKU 0102 to another item, iid + 1.
            Exec("insert into unskun (uksite, ukusty, ukgsku) values ('TAOBAO', @i, @g)", "@i", (iid + 1).ToString(), "@g", style + "0102");
            // The two reads answer in turn: the first item is on sale, the second already in
            // store.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"onsale\"}"), StoredItem("{\"num_iid\":" + (iid + 1) + ",\"approve_status\":\"instock\"}"));
            Sync("ItemUpdateDelistingExecute2", new ItemUpdateDelistingResponse());

            JobRun run = Run("Taobao", "Product", "iteminstock", style);

            Ok(run);
            // Only the item on sale is delisted.
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateDelistingExecute2", "NumIid"));
            Assert.Contains(style + " 商品下架成功|", run.Log);
            // A success mail is sent for the delisting.
            Assert.Contains(run.Mails, m => m.StartsWith("淘宝 运行 ItemUpdateDelistingResponse时成功"));
        }

        [Fact]
        public void ItemOnsaleListsTheWarehousedItemWithItsSkusStock()
        {
            string style = NewCode("S", 10);
            long iid = MallItem(style);
            // The item is in store, with two SKUs of 3 and 5 pieces.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"approve_status\":\"instock\",\"skus\":{\"sku\":[{\"quantity\":3},{\"quantity\":5}]}}"));
            Sync("ItemUpdateListingExecute2", new ItemUpdateListingResponse());

            JobRun run = Run("Taobao", "Product", "itemonsale", style);

            Ok(run);
            // The listing sends the SKUs' total, 3 + 5 = 8.
            Assert.Equal(new[] { "8" }, Sent(run, "ItemUpdateListingExecute2", "Num"));
            Assert.Equal(new[] { iid.ToString() }, Sent(run, "ItemUpdateListingExecute2", "NumIid"));
            // Success is logged with the style, ended by a bar.
            Assert.Contains(style + "商品上架成功|", run.Log);
        }
        [Fact]
        public void OnSaleDownLoadSavesThePriceTheShopPageShowsForEachItemOnSale()
        {
            string style = NewCode("S", 10);
            // The first stored item is an error answer, which the job passes over; the second has
            // the style.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 2, Items = new[] { new tmallsync.GetItemResponse { ItemResponse = "{\"error_response\":{\"code\":15}}" },
                StoredItem("{\"num_iid\":1,\"outer_id\":\"" + style + "\"}") } });
            // The shop's search page shows the price after discount inside a span of class value.
            Answer("brandshop.example", "/category.htm", "_", "<html>\n\t<span class=\"after-discount\"><span class=\"symbol\">&yen;</span>\n<span class=\"value\">129.00</span></span></html>");

            JobRun run = Run("Taobao", "OnSale", "DownLoad");

            Ok(run);
            // The page's 129.00 is saved as the style's TAOBAO price on sale.
            Assert.Equal("129.00", Scalar("select price from um_onsaleprice where site = 'TAOBAO' and styleid = @s", "@s", style));
            // The last query parameter searches by the style's first eight characters.
            Assert.Equal("keyword=" + style.Substring(0, 8), run.Calls.Single(c => (string)c["host"] == "brandshop.example")["query"].ToString().Split('&').Last());
        }

        [Fact]
        public void DownloadInventorySavesTheSitesStockOnSaleInPlaceOfTheOld()
        {
            string style = NewCode("S", 10), sku = style + "0101";
            long iid = NewIid();
            // An old stock row for site 96, which the download replaces.
            Exec("insert into uninvy (unsite, unskun) values ('96', @k)", "@k", sku);
            Listed(new Item { NumIid = iid, OuterId = style });
            // Items are found by style and then read one by one.
            Sync("ItemsCustomGetExecute", new ItemsCustomGetResponse { Items = new List<Item> { new Item { NumIid = iid } } });
            Sync("ItemSellerGetExecute", new ItemSellerGetResponse { Item = new Item { NumIid = iid, OuterId = style, ApproveStatus = "onsale", Skus = new List<Sku> { new Sku { OuterId = sku, Quantity = 4 } } } });

            JobRun run = Run("Taobao", "OnSale", "DownloadInventory", "96");

            Ok(run);
            // The SKU's 4 pieces are saved for channel 96 under the style, with status N.
            Assert.Equal(new object[] { 4, style, "N" }, Rows("select quantity, styleid, status from um_onsaleinvy where channel = '96' and skuid = @k", "@k", sku).Rows[0].ItemArray);
            // The site's old stock rows are gone.
            Assert.Equal(0L, Scalar("select count(*) from uninvy where unsite = '96'"));
            // The item search sends the style as outer_id.
            Assert.Equal(new[] { style }, Sent(run, "ItemsCustomGetExecute", "OuterId"));
        }

        [Fact]
        public void GetOnSaleInvyOfAllClearsAndClosesTheShopsStockOnSale()
        {
            string sku = NewCode("K", 14);
            // A stock row on channel 1 before the run.
            Exec("insert into um_onsaleinvy (channel, skuid, quantity) values ('1', @k, 2)", "@k", sku);

            JobRun run = Run("Taobao", "OnSale", "GetOnSaleInvy", "ALL");

            Ok(run);
            // The run with "ALL" leaves no row for the SKU on channel 1.
            Assert.Equal(0L, Scalar("select count(*) from um_onsaleinvy where channel = '1' and skuid = @k", "@k", sku));
        }

        [Fact]
        public void GetOnSaleInvybySkuSavesTheSkusStockOnSale()
        {
            string sku = NewCode("K", 14);
            // The mall's SKU read gives 5 pieces.
            Sync("SkusCustomGetExecute2", new SkusCustomGetResponse { Skus = new List<Sku> { new Sku { OuterId = sku, Quantity = 5 } } });

            JobRun run = Run("Taobao", "OnSale", "GetOnSaleInvybySku", sku);

            Ok(run);
            // The SKU's 5 pieces are saved on channel '1'.
            Assert.Equal(5, Scalar("select quantity from um_onsaleinvy where channel = '1' and skuid = @k", "@k", sku));
            // The SKU is looked up by its ERP code.
            Assert.Equal(new[] { sku }, Sent(run, "SkusCustomGetExecute2", "OuterId"));
        }

        [Fact]
        public void SaveMallIDBySkuIDKeepsTheMallsSkuIdOfTheSku()
        {
            string sku = NewCode("K", 14);
            Sync("SkusCustomGetExecute", new SkusCustomGetResponse { Skus = new List<Sku> { new Sku { OuterId = sku, SkuId = 777 } } });

            JobRun run = Run("Taobao", "OnSale", "SaveMallIDBySkuID", sku);

            Ok(run);
            // The mall's SKU id, 777, is saved as text under type '99'.
            Assert.Equal(new object[] { "99", "777" }, Rows("select type, property from tbonsale where styleid = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void GetTradeRateSavesTheRatesOfTheLastTwoDays()
        {
            long tid = NewIid();
            // The first page has no rates but has_next true, so a second page is read; it holds
            // one rate and has_next false.
            Top("taobao.traderates.get", "{\"traderates_get_response\":{\"has_next\":true}}",
                "{\"traderates_get_response\":{\"trade_rates\":{\"trade_rate\":[{\"tid\":" + tid + ",\"oid\":2,\"role\":\"buyer\",\"nick\":\"n1\",\"result\":\"good\","
                + "\"created\":\"2026-12-01 10:00:00\",\"rated_nick\":\"shop\",\"item_title\":\"T-shirt\",\"item_price\":\"59.00\",\"content\":\"好\",\"num_iid\":3,\"valid_score\":true}]},\"has_next\":false}}");

            JobRun run = Run("Taobao", "OnSale", "GetTradeRate");

            Ok(run);
            // num_iid becomes the text "3", valid_score true becomes Y and the item price becomes
            // a decimal 59.
            Assert.Equal(new object[] { "3", "Y", "good", 59m, "好" }, Rows("select numiid, validscore, result, itemprice, content from um_traderate where channel = 1 and tid = @t and oid = '2'", "@t", tid.ToString()).Rows[0].ItemArray);
            // Reading stops after the page with has_next false.
            Assert.Equal(2, run.CallsTo("taobao.traderates.get").Count);
        }

        [Fact]
        public void GetLogisticsTraceOfAllSavesTheTraceOfEachWaitingOrderAndCallsTheDeliveredOnesDone()
        {
            long tid = NewIid();
            string order = NewID("O");
            // A channel-1 order waiting for its trace.
            Exec("insert into um_logisticstrace (channel, orderid, tid) values (1, @o, @t)", "@o", order, "@t", tid.ToString());
            // The trace's last step is the signed-for one.
            Top("taobao.logistics.trace.search", "{\"logistics_trace_search_response\":{\"out_sid\":\"SF100\",\"company_name\":\"顺丰\",\"trace_list\":{\"transit_step_info\":["
                + "{\"status_time\":\"2026-12-01 10:00:00\",\"status_desc\":\"已揽收\"},{\"status_time\":\"2026-12-02 10:00:00\",\"status_desc\":\"已签收\"}]}}}");

            JobRun run = Run("Taobao", "OnSale", "GetLogisticsTrace", "ALL");

            Ok(run);
            // The waybill and carrier are saved, delivered is set to the signed-for text, and the
            // order is closed with Y.
            Assert.Equal(new object[] { "SF100", "顺丰", "对方已签收", "Y" }, Rows("select outsid, companyname, delivered, status from um_logisticstrace where orderid = @o", "@o", order).Rows[0].ItemArray);
            // Both trace steps are kept as rows of the order.
            Assert.Equal(2L, Scalar("select count(*) from um_logisticstracelist where orderid = @o", "@o", order));
        }

        [Fact]
        public void GetProductRuleKeepsTheCategorysProductSchema()
        {
            string cid = NewIid().ToString();
            Sync("TmallProductAddSchemaGet", new TmallProductAddSchemaGetResponse { AddProductRule = "<itemRule/>" });

            JobRun run = Run("Taobao", "Property", "GetProductRule", cid);

            Ok(run);
            // The category's product schema is kept as it came.
            Assert.Equal("<itemRule/>", Scalar("select productrule from um_categoryrule where categoryid = @c", "@c", cid));
            // The schema is asked for with the brand from TaobaoSetting.Bran_Props.
            Assert.Equal(new[] { TaobaoSetting.Bran_Props }, Sent(run, "TmallProductAddSchemaGet", "BrandId"));
        }

        // An item schema: a required colour with one value (and one to leave out), an input, and the description's modules.
        private const string ItemSchema = "<itemRule><field id=\"prop_1627207\" name=\"颜色\" type=\"singleCheck\"><rules><rule name=\"requiredRule\" value=\"true\"/></rules>"
            + "<options><option displayName=\"黑色\" value=\"28341\"/><option displayName=\"其他\" value=\"-1\"/></options></field>"
            + "<field id=\"prop_13021751\" name=\"货号\" type=\"input\"/><field id=\"description\" name=\"描述\" type=\"complex\"><fields>"
            + "<field id=\"desc_module_1\" name=\"商品详情\" type=\"input\"/></fields></field></itemRule>";

        [Fact]
        public void SaveItemPropetysSavesTheCategorysItemPropertiesValuesAndDescriptionModules()
        {
            string cid = NewIid().ToString();
            Sync("TmallItemAddSchemaGet", new TmallItemAddSchemaGetResponse { AddItemResult = ItemSchema });

            JobRun run = Run("Taobao", "Property", "SaveItemPropetys", cid);

            Ok(run);
            // Read as pid, name, value, sale flag, params type, sort. The article-number input
            // gives value 0, no sale flag, type 4 and sort 1; the required colour gives a sale
            // flag Y, type 1 and sort 0.
            Assert.Equal(new[] { "13021751|货号|0||4|1", "1627207|颜色|0|Y|1|0" }, Rows("select propertyid || '|' || propertyname || '|' || propertyvalue || '|' || issalesproperty || '|' || paramstype || '|' || sortorder from um_property where site = 'TAOBAO' and categoryid = @c order by 1", "@c", cid)
                .Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray());
            // The input gets one option whose id is its own property id, and the colour keeps only
            // 28341, leaving out the -1 option.
            Assert.Equal(new[] { "13021751|13021751|货号", "1627207|28341|黑色" }, Rows("select propertyid || '|' || optionid || '|' || name from um_propertyoption where site = 'TAOBAO' and categoryid = @c order by 1", "@c", cid)
                .Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray());
            // The description's module id is saved as an option of the field description.
            Assert.Equal("desc_module_1", Scalar("select oid from um_schemaoption where cateid = @c and fieldid = 'description'", "@c", cid));
        }

        [Fact]
        public void PropertyDownLoadKeepsTheLeafCategorysRuleAndSavesItsSaleAndItemProperties()
        {
            string cid = NewIid().ToString();
            // The category has a parent, 16, and no children, so it is a leaf.
            Exec("insert into um_category (site, categoryid, categoryname, parentid) values ('TAOBAO', @c, 'T恤', '16')", "@c", cid);
            // The SyncService's product schema is the one kept as the rule.
            Sync("TmallProductAddSchemaGet", new TmallProductAddSchemaGetResponse { AddProductRule = "<itemRule/>" });
            // The platform's product schema adds a size property with one value, M.
            Top("tmall.product.add.schema.get", "{\"tmall_product_add_schema_get_response\":{\"add_product_rule\":\"<itemRule><field id=\\\"prop_20509\\\" name=\\\"尺码\\\" type=\\\"multiCheck\\\">"
                + "<options><option displayName=\\\"M\\\" value=\\\"28315\\\"/></options></field></itemRule>\"}}");
            Sync("TmallItemAddSchemaGet", new TmallItemAddSchemaGetResponse { AddItemResult = ItemSchema });

            JobRun run = Run("Taobao", "Property", "DownLoad");

            Ok(run);
            // The kept rule is the SyncService's schema, not the platform's.
            Assert.Equal("<itemRule/>", Scalar("select productrule from um_categoryrule where categoryid = @c", "@c", cid));
            // The size property is saved with type 2, the value a multi-check gets.
            Assert.Equal(new object[] { "尺码", 2 }, Rows("select propertyname, paramstype from um_property where site = 'TAOBAO' and categoryid = @c and propertyid = '20509'", "@c", cid).Rows[0].ItemArray);
            Assert.Equal("M", Scalar("select name from um_propertyoption where site = 'TAOBAO' and categoryid = @c and propertyid = '20509' and optionid = '28315'", "@c", cid));
            // The item schema's colour is saved for the same category too.
            Assert.Equal("颜色", Scalar("select propertyname from um_property where site = 'TAOBAO' and categoryid = @c and propertyid = '1627207'", "@c", cid));
        }

        [Fact]
        public void GetItemRuleKeepsTheItemSchemaOfEachItemsCategory()
        {
            long cid = NewIid();
            // A listed item in a fresh category with product 55.
            Listed(new Item { NumIid = NewIid(), Cid = cid, ProductId = 55 });
            Top("tmall.item.add.schema.get", "{\"tmall_item_add_schema_get_response\":{\"add_item_result\":\"<itemRule/>\"}}");

            JobRun run = Run("Taobao", "Property", "GetItemRule");

            Ok(run);
            // The category's row keeps the product id as text and the item schema read for it.
            Assert.Equal(new object[] { "55", "<itemRule/>" }, Rows("select productid, itemrule from um_categoryrule where categoryid = @c", "@c", cid.ToString()).Rows[0].ItemArray);
        }

        [Fact]
        public void GetNormalPropSavesTheSalePropertiesOfEachCategoryAndTheirValues()
        {
            long cid = NewIid();
            Exec("insert into um_category (site, categoryid, categoryname) values ('TAOBAO', @c, 'T恤')", "@c", cid.ToString());
            // Two properties: colour, a sale property, and brand, which is not.
            Top("taobao.itemprops.get", "{\"itemprops_get_response\":{\"item_props\":{\"item_prop\":[{\"pid\":1627207,\"name\":\"颜色\",\"is_sale_prop\":true,\"is_color_prop\":true,\"sort_order\":1},"
                + "{\"pid\":20000,\"name\":\"品牌\",\"is_sale_prop\":false,\"sort_order\":2}]}}}");
            // The colour's value 28341 has alias 黑色 and sort order 3.
            Sync("ItempropvaluesGet", new ItempropvaluesGetResponse { SubErrMsg = "", PropValues = new List<PropValue> { new PropValue { Cid = cid, Pid = 1627207, Vid = 28341, NameAlias = "黑色", SortOrder = 3 } } });

            JobRun run = Run("Taobao", "Property", "GetNormalProp");

            Ok(run);
            // Single shows the brand isn't saved. The colour is flagged Y as a colour property and
            // gets type 2.
            Assert.Equal(new object[] { "颜色", "Y", 2 }, Rows("select propertyname, iscolorproperty, paramstype from um_property where site = 'TAOBAO' and categoryid = @c", "@c", cid.ToString()).Rows.Cast<DataRow>().Single().ItemArray);
            // The value is saved with its alias and sort order.
            Assert.Equal(new object[] { "黑色", 3 }, Rows("select name, sortorder from um_propertyoption where site = 'TAOBAO' and categoryid = @c and propertyid = '1627207' and optionid = '28341'", "@c", cid.ToString()).Rows[0].ItemArray);
        }
    }
}
