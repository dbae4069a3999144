/*
 * Drives each Paipai job end to end through the shared job runner and checks three things: the
 * run's status and log, the form bodies the job posted to the open platform, and the rows left in
 * the database. Each test first seeds its rows and queues the platform's replies per path with
 * Paipai, then calls Run once and reads the calls it recorded through Sent. Replies queued on a
 * path are consumed in order, so every test queues exactly the sequence of answers its job asks
 * for. Codes come from NewCode so that tests sharing tables don't collide on keys.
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
    /// The jobs of the Paipai shop (PaipaiCategory, PaipaiProperty, PaipaiProduct, PaipaiOrder,
    /// PaipaiOnSale), run from the start against the stand-ins.
    /// </summary>
    public class PaipaiJobTests
    {
        // The open platform's answers to a path (its calls name no method), in turn.
        private static void Paipai(string path, params string[] bodies)
        {
            // The third argument is "_" because Paipai calls are told apart by host and path
            // alone; the bodies are queued under that path in the order the job will request them.
            Answer("api.paipai.com", path, "_", bodies);
        }

        // The form fields that the open platform got on a path, one string a call.
        private static string[] Sent(JobRun run, string path)
        {
            // Form encoding writes spaces as '+', so '+' is turned back into a space before
            // unescaping; done the other way round, a literal plus sent as %2B would wrongly
            // become a space too. Calls to other hosts or paths are dropped, and the result keeps
            // call order, so index 0 is the first request the job made.
            return run.Calls.Where(c => (string)c["host"] == "api.paipai.com" && (string)c["path"] == path)
                .Select(c => Uri.UnescapeDataString(c["body"].ToString().Replace('+', ' '))).ToArray();
        }

        /// <summary>
        /// The reply mimics the platform's script wrapper around the JSON, so the job has to find
        /// the object inside the try/catch text to get the category list.
        /// </summary>
        [Fact]
        public void GetCustomerCategorySavesTheShopCategories()
        {
            // The eight-character code keeps this category's row apart from rows left by other
            // runs, so the query below sees exactly this one.
            string id = NewCode("9", 8);
            // The parent is the number 0 in the reply but comes back as the string "0" below, so
            // parentid is stored as text.
            Paipai("/shop/getShopCategoryList.xhtml", "try{getShopCategoryListSuccess({\"errorCode\":0,\"shopCategoryList\":[{\"categoryId\":\"" + id
                + "\",\"parentId\":0,\"desc\":\"男装 T恤\"}]});}catch(e1){try{getShopCategoryListFail(e1);}catch(e2){}}");

            // The Category job with method GetCustomerCategory; no parameter is passed.
            JobRun run = Run("Paipai", "Category", "GetCustomerCategory");

            // Run status "Y" means the job finished without failing the run row.
            Assert.Equal("Y", run.Status);
            // A categorytype of 1 marks a shop (customer) category; the standard tree below is
            // saved with 0.
            Assert.Equal(new object[] { "男装 T恤", 1, "0" }, Rows("select categoryname, categorytype, parentid from um_category where site = 'PAIPAI' and categoryid = @id", "@id", id).Rows[0].ItemArray);
        }

        /// <summary>
        /// The navigation tree is walked one level per request: each child whose isClass is "0"
        /// gets its own request.
        /// </summary>
        [Fact]
        public void GetStandCategorySavesTheNavigationTreeUnderItsParents()
        {
            string top = NewCode("8", 8), leaf = NewCode("7", 8);
            // Builds a one-child reply; isClass "0" makes the job descend into that child, while
            // "1" marks a leaf that gets no further request.
            Func<string, string, string, string> node = (nid, name, isClass) => "{\"errorCode\":0,\"errorMessage\":\"\",\"childList\":[{\"navigationId\":\"" + nid
                + "\",\"navigationName\":\"" + name + "\",\"isClass\":\"" + isClass + "\",\"navProp\":\"\"}]}";
            // Two replies in turn: the first request (at the root) lists top, the second (at top)
            // lists leaf. Because leaf has isClass "1", no third request is made.
            Paipai("/attr/getNavigationChildList.xhtml", node(top, "女装", "0"), node(leaf, "连衣裙", "1"));

            JobRun run = Run("Paipai", "Category", "GetStandCategory");

            Assert.Equal("Y", run.Status);
            // Request 0 goes to the job's fixed starting node, request 1 to top, as the traced
            // order in the comment above shows.
            string[] sent = Sent(run, "/attr/getNavigationChildList.xhtml");
            // The starting id is whatever the job sends; the test only pins it so that top's saved
            // parent can be checked against it.
            Assert.Contains("navigationId=500788", sent[0]);
            Assert.Contains("navigationId=" + top, sent[1]);
            // Ordering by name makes row 0 top and row 1 leaf, so the two asserts below can index
            // the rows.
            DataTable saved = Rows("select categoryid, categoryname, parentid from um_category where site = 'PAIPAI' and categorytype = 0 and categoryid in (@a, @b) order by categoryname", "@a", top, "@b", leaf);
            Assert.Equal(new object[] { top, "女装", "500788" }, saved.Rows[0].ItemArray);
            Assert.Equal(new object[] { leaf, "连衣裙", top }, saved.Rows[1].ItemArray);
        }

        /// <summary>
        /// DownLoad walks every standard category (categorytype 0) of the site that is already
        /// stored, so the test seeds one before the run.
        /// </summary>
        [Fact]
        public void PropertyDownLoadSavesTheAttributesAndOptionsOfTheStandardCategories()
        {
            string cat = NewCode("6", 8), attr = NewCode("A", 6);
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('PAIPAI', @c, '裤子', 0)", "@c", cat);
            // One attribute for the category; it is saved as a property row, and its options are
            // asked for in a second request.
            Paipai("/attr/getAttributeList.xhtml", "{\"errorCode\":0,\"attrList\":[{\"attrId\":\"" + attr + "\",\"attrName\":\"材质\",\"necessary\":\"1\",\"saleAttr\":\"0\",\"useType\":\"UT_CHECKBOX\"}]}");
            // The option reply is queued on its own path; one option with id 5 is expected to land
            // in um_propertyoption.
            Paipai("/attr/getAttrOptionList.xhtml", "{\"errorCode\":0,\"optionList\":[{\"optionId\":\"5\",\"optionValue\":\"棉\"}]}");

            JobRun run = Run("Paipai", "Property", "DownLoad");

            Assert.Equal("Y", run.Status);
            Assert.Equal("材质", Scalar("select propertyname from um_property where site = 'PAIPAI' and categoryid = @c and propertyid = @a", "@c", cat, "@a", attr));
            Assert.Equal("棉", Scalar("select name from um_propertyoption where site = 'PAIPAI' and categoryid = @c and propertyid = @a and optionid = '5'", "@c", cat, "@a", attr));
            // The option request must name both the category and the attribute, otherwise options
            // of different attributes would be mixed.
            Assert.Contains(Sent(run, "/attr/getAttrOptionList.xhtml"), f => f.Contains("classId=" + cat) && f.Contains("attrId=" + attr));
        }

        [Fact]
        public void DownloadbycatgReadsTheOptionsPastTheUinComplaint()
        {
            // No um_category row is seeded here: downloadbycatg takes the category from its
            // parameter instead of reading the stored tree.
            string cat = NewCode("5", 8), attr = NewCode("B", 6);
            Paipai("/attr/getAttributeList.xhtml", "{\"errorCode\":0,\"attrList\":[{\"attrId\":\"" + attr + "\",\"attrName\":\"颜色\",\"necessary\":\"0\",\"saleAttr\":\"1\",\"useType\":\"UT_RADIO\"}]}");
            // The mall's complaint about the uin field breaks its JSON; the job cuts it out.
            Paipai("/attr/getAttrOptionList.xhtml", "{\"errorCode\":0,\"errorMessage\":\"uin:[Invalidfieldvalueforfield\"uin\".];\",\"optionList\":[{\"optionId\":\"9\",\"optionValue\":\"红色\"}]}");

            // The fourth argument of Run is the job's parameter, here the category code.
            JobRun run = Run("Paipai", "Property", "downloadbycatg", cat);

            // Status stays "Y" even though the option reply carried an error message, because the
            // job cuts the complaint out before parsing.
            Assert.Equal("Y", run.Status);
            // Exactly one attribute request is made, and it is scoped to the given category.
            Assert.Contains("classId=" + cat, Sent(run, "/attr/getAttributeList.xhtml").Single());
            // Reading the option proves the JSON was parsed after the malformed uin complaint was
            // removed.
            Assert.Equal("红色", Scalar("select name from um_propertyoption where site = 'PAIPAI' and categoryid = @c and propertyid = @a and optionid = '9'", "@c", cat, "@a", attr));
        }

        // The seller's items of a state: the count, then the one page of items (local code, item code, state).
        private static void Items(params string[] items)
        {
            // The arguments come in triples, so the count is items.Length / 3; for example six
            // strings give countTotal "2" and two items. Integer division drops any incomplete
            // triple. The first queued reply answers the count request, the second the single
            // page.
            Paipai("/item/sellerSearchItemList.xhtml", "{\"errorCode\":\"0\",\"countTotal\":\"" + items.Length / 3 + "\"}",
                "{\"errorCode\":\"0\",\"itemList\":[" + string.Join(",", Enumerable.Range(0, items.Length / 3).Select(i =>
                    "{\"itemLocalCode\":\"" + items[i * 3] + "\",\"itemCode\":\"" + items[i * 3 + 1] + "\",\"itemState\":\"" + items[i * 3 + 2] + "\"}")) + "]}");
        }

        [Fact]
        public void OnSaleGetOnSaleInvySavesTheStockOfTheItemsForSale()
        {
            // The SKU is the style plus a four-character colour and size suffix, and the item's
            // local code is "GIO-" plus the style, which ties the item to the SKU.
            string style = NewCode("S", 11), sku = style + "0101";
            // A leftover row in channel '2' checks that a successful run replaces the channel's
            // rows rather than adding to them.
            Exec("insert into um_onsaleinvy (channel, skuid, quantity, styleid, status) values ('2', @k, 9, '', 'Y')", "@k", NewCode("OLD"));
            // One item for sale and one in store; only the for-sale one should be read in detail.
            Items("GIO-" + style, "P1", "IS_FOR_SALE", "GIO-" + NewCode("S"), "P2", "IS_IN_STORE");
            Paipai("/item/getItem.xhtml", "{\"errorCode\":\"0\",\"stockList\":[{\"stockLocalCode\":\"" + sku + "\",\"stockCount\":\"7\"}]}");

            // GetOnSaleInvy on the OnSale job; the parameter "x" is not checked by these asserts.
            JobRun run = Run("Paipai", "OnSale", "GetOnSaleInvy", "x");

            // A successful download finishes with status "Y".
            Assert.Equal("Y", run.Status);
            // Single proves that the in-store item was never fetched.
            Assert.Contains("itemLocalCode=GIO-" + style, Sent(run, "/item/getItem.xhtml").Single());
            // Single over the whole channel shows that the old row is gone and only the downloaded
            // SKU with its count of 7 remains.
            Assert.Equal(new object[] { sku, 7, "Y" }, Rows("select skuid, quantity, status from um_onsaleinvy where channel = '2'").Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void OnSaleGetOnSaleInvyKeepsTheStoredStockWhenTheDownloadFails()
        {
            // This row must survive, showing that the channel is only replaced after a successful
            // download.
            string old = NewCode("OLD");
            Exec("insert into um_onsaleinvy (channel, skuid, quantity, styleid, status) values ('2', @k, 9, '', 'Y')", "@k", old);
            Items("GIO-" + NewCode("S", 11), "P1", "IS_FOR_SALE");
            // The detail request gets a server-error answer instead of JSON.
            Paipai("/item/getItem.xhtml", "HTTP 500\n\n系统繁忙");

            // Same job and parameter as the success case above, so only the failing detail reply
            // differs.
            JobRun run = Run("Paipai", "OnSale", "GetOnSaleInvy", "x");

            // Unlike the error-code cases below, a failed detail request fails the whole run row.
            Assert.Equal("F", run.Status);
            // The old quantity 9 and status "Y" are unchanged.
            Assert.Equal(new object[] { 9, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '2' and skuid = @k", "@k", old).Rows[0].ItemArray);
        }

        [Fact]
        public void OnSaleGetOnsalesListFailsOnTheMallsErrorCode()
        {
            // A nonzero errorCode along with a count of 0.
            Paipai("/item/sellerSearchItemList.xhtml", "{\"errorCode\":\"17\",\"countTotal\":\"0\"}");

            // The parameter "1" is passed through as the item state of the list request.
            JobRun run = Run("Paipai", "OnSale", "GetOnsalesList", "1");

            // The run row still ends "Y"; the failure shows up only as a log line ending in "|F".
            Assert.Equal("Y", run.Status);
            Assert.Contains("PAIPAI下载在售库存失败|F", run.Log);
            // The list request is made exactly once, since the error stops paging.
            Assert.Contains("itemState=1", Sent(run, "/item/sellerSearchItemList.xhtml").Single());
        }

        [Fact]
        public void OnSaleGetOnsalesListLogsAnErrorReplyWithoutACountAsFailed()
        {
            // With no countTotal at all, the job still has to log the failure rather than break on
            // the missing count.
            Paipai("/item/sellerSearchItemList.xhtml", "{\"errorCode\":\"17\",\"errorMessage\":\"系统繁忙\"}");

            // Same job and parameter as the test above.
            JobRun run = Run("Paipai", "OnSale", "GetOnsalesList", "1");

            // Only the log is checked; the run status is left open.
            Assert.Contains("PAIPAI下载在售库存失败|F", run.Log);
        }

        // An ERP order of the Paipai shop for the deal, with its status, express number and courier.
        private static string ErpOrder(string deal, string status, string expressNo)
        {
            // The GIOCN-prefixed id becomes the ERP order number that the Order jobs receive as a
            // parameter or find through CREFE.
            string id = NewCode("GIOCN", 12);
            // ohtinv holds the express number; null leaves the order unshipped, as in the Cancel
            // test.
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM marks the order as Paipai's, CREFE links it to the deal code, and SLEND names
            // the courier code the shipping call translates into a name.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CFROM', 'PAIPAI'), (@id, 'CREFE', @d), (@id, 'SLEND', 'SFE')", "@id", id, "@d", deal);
            // Returned so tests can pass it to a job or look for it in the log.
            return id;
        }

        // A page of deals that the open platform lists, then none.
        private static void Deals(params string[] deals)
        {
            // The second, empty page ends the deal-list paging; without it the job would have no
            // answer for its next page request.
            Paipai("/deal/sellerSearchDealList.xhtml", "<Response><errorCode>0</errorCode><dealList>" + string.Concat(deals.Select(d => "<dealInfo><dealCode>" + d
                + "</dealCode><buyerName>买家</buyerName><buyerUin>10001</buyerUin><freight>1000</freight><totalCash></totalCash><createTime>2026-12-01 10:00:00</createTime></dealInfo>"))
                + "</dealList></Response>", "<Response><errorCode>0</errorCode><dealList/></Response>");
        }

        // The detail of a deal in a state: one line of the SKU, two at 89.00, paid 168.00 with a 10.0 voucher.
        private static void Detail(string state, string sku, string freight = "1000")
        {
            // Amounts are in cents: 8900 is 89.00 a piece and 16800 is 168.00 paid; the freight
            // defaults to 1000, which is 10.00.
            Paipai("/deal/getDealDetail.xhtml", "<Response><errorCode>0</errorCode><buyerName>买家</buyerName><buyerUin>10001</buyerUin><freight>" + freight + "</freight>"
                + "<createTime>2026-12-01 10:00:00</createTime><dealState>" + state + "</dealState><buyerRemark>快点</buyerRemark><dealNote></dealNote>"
                + "<dealPayTypeDesc>微信支付</dealPayTypeDesc><payTime>2026-12-01 10:05:00</payTime><whoPayShippingfee>1</whoPayShippingfee>"
                + "<receiverAddress>广东省 深圳市 南山区 科技路1号</receiverAddress><receiverMobile>13800000000</receiverMobile><receiverName>张三</receiverName>"
                + "<receiverPhone></receiverPhone><receiverPostcode>518000</receiverPostcode><itemList><itemInfo><itemCode>I1</itemCode><stockLocalCode>" + sku
                + "</stockLocalCode><itemDealCount>2</itemDealCount><itemAdjustPrice>0</itemAdjustPrice><itemDealPrice>8900</itemDealPrice><itemDetailLink></itemDetailLink>"
                + "<itemName>T恤</itemName></itemInfo></itemList><comboInfo>使用了10.0元代金券</comboInfo><dealPayFeeTotal>16800</dealPayFeeTotal><couponFee></couponFee></Response>");
        }

        /// <summary>
        /// Path of the consign (ship) call, used by the shipping tests.
        /// </summary>
        private const string Consign = "/deal/sellerConsignDealItem.xhtml";

        [Fact]
        public void DownloadSavesThePaidDealAsAnErpOrder()
        {
            // Each SKU code reads as an 11-character style, then 2 characters of colour at index
            // 11 and 2 of size at index 13.
            string deal = NewCode("D", 12), sku = NewCode("A", 14);
            // The style and SKU rows let the job resolve the deal's stockLocalCode to an ERP SKU.
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            // Status 'A' is set on the SKU row together with its style, colour and size parts.
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            // Queues one page of deals with this code, then the empty page that stops paging.
            Deals(deal);
            // DS_WAIT_SELLER_DELIVERY is the paid state that Download turns into an ERP order.
            Detail("DS_WAIT_SELLER_DELIVERY", sku);
            // After saving, the job marks the deal as being prepared, so that reply is queued as
            // well.
            Paipai("/deal/sellerSignDealPreparing.xhtml", "<Response><errorCode>0</errorCode></Response>");

            // Download on the Order job; it takes no parameter here.
            JobRun run = Run("Paipai", "Order", "Download");

            // The whole download succeeds.
            Assert.Equal("Y", run.Status);
            // The saved order is found through its CREFE property, since the ERP number is
            // generated by the job.
            DataTable order = Rows("select h.* from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @d", "@d", deal);
            // The generated ERP number, used for the line and property lookups below.
            string id = order.Rows[0]["ohtxnt"].ToString();
            // The customer is the buyer's uin 10001 with "@qq.com" appended.
            Assert.Equal("10001@qq.com", order.Rows[0]["ohcust"]);
            // The header total is the line amount before the voucher: 2 × 89.00 = 178.00, not the
            // 168.00 actually paid.
            Assert.Equal(178m, order.Rows[0]["ohtamt"]);
            // The line keeps quantity 2 and the unit price 8900 cents converted to 89.00.
            Assert.Equal(new object[] { sku, 2, 89m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // Orders saved by Download are marked as coming from Paipai.
            Assert.Equal("PAIPAI", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            // The deal is marked as being prepared only after the order is saved.
            Assert.Contains("dealCode=" + deal, Sent(run, "/deal/sellerSignDealPreparing.xhtml").Single());
            // The last list request asks for deals waiting for payment, so Download also pages
            // through that state.
            Assert.Contains("dealState=DS_WAIT_BUYER_PAY", Sent(run, "/deal/sellerSearchDealList.xhtml").Last());
        }

        /// <summary>
        /// Same setup as above except the freight, to check the cents conversion.
        /// </summary>
        [Fact]
        public void DownloadKeepsTheCentsOfTheFreight()
        {
            string deal = NewCode("D", 12), sku = NewCode("A", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            Deals(deal);
            // Freight 1250 cents has to arrive as 12.50; an integer division by 100 would give 12.
            Detail("DS_WAIT_SELLER_DELIVERY", sku, "1250");
            Paipai("/deal/sellerSignDealPreparing.xhtml", "<Response><errorCode>0</errorCode></Response>");

            JobRun run = Run("Paipai", "Order", "Download");

            Assert.Equal("Y", run.Status);
            // The shipping fee is read from esordp through the same CREFE link.
            Assert.Equal(12.50m, Scalar("select p.opship from esordp p join esordi i on i.oitxnt = p.optxnt and i.oiprop = 'CREFE' and i.oivalu = @d", "@d", deal));
        }

        [Fact]
        public void CompletedLogsTheMallsRefusalOfADoubleShipmentAsFinal()
        {
            // Status "Y" and an express number make the order ready to ship.
            string id = ErpOrder(NewCode("D", 12), "Y", "SF1234567890");
            // The platform refuses the shipment as a duplicate with errorCode 2.
            Paipai(Consign, "<Response><errorCode>2</errorCode><errorMessage>重复发货</errorMessage></Response>");

            // Completed takes the ERP order number as its parameter.
            JobRun run = Run("Paipai", "Order", "Completed", id);

            // The refusal is logged but does not fail the run.
            Assert.Equal("Y", run.Status);
            // The log line names the ERP order and repeats the platform's message, ending in "|F".
            Assert.Contains("PaiPai发货出错(" + id + ") 错误信息：重复发货|F", run.Log);
            // Exactly one consign call is made; the refusal is not retried.
            string sent = Sent(run, Consign).Single();
            // The express number goes out as the logistics code.
            Assert.Contains("logisticsCode=SF1234567890", sent);
            // The courier code SFE from SLEND is sent by its name.
            Assert.Contains("logisticsName=顺丰速运", sent);
        }

        [Fact]
        public void ClearSendGoodShipsTheDealsBeingPreparedThatHaveAnExpressNumber()
        {
            // ClearSendGood finds the deal through the platform's list and matches it to an ERP
            // order by CREFE.
            string deal = NewCode("D", 12);
            ErpOrder(deal, "Y", "SF1234567890");
            Deals(deal);
            // The detail state is DS_DEAL_SHIPPING_PREPARE; the SKU "X" plays no part in shipping.
            Detail("DS_DEAL_SHIPPING_PREPARE", "X");
            Paipai(Consign, "<Response><errorCode>0</errorCode></Response>");

            // ClearSendGood runs without a parameter.
            JobRun run = Run("Paipai", "Order", "ClearSendGood");

            // The clearing run succeeds.
            Assert.Equal("Y", run.Status);
            // The first list request asks for deals being prepared.
            Assert.Contains("dealState=DS_DEAL_SHIPPING_PREPARE", Sent(run, "/deal/sellerSearchDealList.xhtml")[0]);
            // Exactly one consign call, for the deal that has an ERP order with an express number.
            Assert.Contains("dealCode=" + deal, Sent(run, Consign).Single());
        }

        [Fact]
        public void ReCompletedShipsTheShippedOrdersOfTheWaitingDeals()
        {
            // No detail reply is queued: ReCompleted ships from the list and the ERP order alone.
            string deal = NewCode("D", 12);
            string id = ErpOrder(deal, "Y", "SF1234567890");
            Deals(deal);
            Paipai(Consign, "<Response><errorCode>0</errorCode></Response>");

            // The parameter "x" is not checked by these asserts.
            JobRun run = Run("Paipai", "Order", "ReCompleted", "x");

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Each shipped order logs a success line through Completed with its ERP number.
            Assert.Contains("PaiPaiOrder Completed(" + id + ")执行成功!|", run.Log);
            // One consign call, made for the waiting deal.
            Assert.Contains("dealCode=" + deal, Sent(run, Consign).Single());
            // The log ends with the scan of closed deals, run after the shipping pass.
            Assert.Contains("扫描交易关闭订单结束|", run.Log);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderOfACancelledDeal()
        {
            // Status "B" with no express number is the waiting order that Cancel may close.
            string id = ErpOrder(NewCode("D", 12), "B", null);
            // The deal's detail reports it cancelled; no deal list is queued.
            Detail("DS_DEAL_CANCELLED", "X");

            // Cancel runs without a parameter.
            JobRun run = Run("Paipai", "Order", "Cancel");

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // The cancelled deal's order moves from "B" to "I".
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
        }

        [Theory]
        [InlineData("SaveOrder", "")]
        [InlineData("Refund", "")]
        [InlineData("GotAPayment", "GIOCN1")]
        [InlineData("VerifyOrder", "GIOCN1")]
        public void OrderStepsPaipaiLacksFailTheRow(string method, string para)
        {
            // Each of these methods is refused before the job makes any request.
            JobRun run = Run("Paipai", "Order", method, para);

            // An unsupported method fails the run row.
            Assert.Equal("F", run.Status);
            // The log says the method is not supported.
            Assert.Contains(run.Log, l => l.Contains("not supported"));
            // No request reaches any host.
            Assert.Empty(run.Calls);
        }

        /// <summary>
        /// The reply the platform gives when a modify or state call succeeds.
        /// </summary>
        private const string Ok = "{\"errorCode\":\"0\",\"errorMessage\":\"\"}";

        // A style in the Paipai category 20501: colour 01 红色 in S (10 in stock) and M (none), tag 299.00, sold at 199.00.
        private static string PaipaiStyle()
        {
            // A fresh style code so that each test has its own SKUs and listing.
            string style = NewCode("P", 10);
            // Tag price 299 and selling price 199 are sent as 29900 and 19900 cents in the tests
            // below.
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 299, 199, '01')", "@s", style);
            // The M size has no stock, which lets tests see how a zero quantity is handled.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'S', 10), (@s || '0102', @s, '01', '红色', '02', 'M', 0)", "@s", style);
            // on conflict do nothing because every test that builds a style inserts the same
            // shared category.
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('PAIPAI', '20501', '女装', 0) on conflict do nothing");
            // Links the style to category 20501 for the Paipai site.
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('PAIPAI', @s, '20501')", "@s", style);
            // Returned for the caller to list and pass to the job.
            return style;
        }

        // The Paipai item that a local code (style, or style and colour) is listed under.
        private static void Listed(string code, string itemCode)
        {
            // The style is taken as the first 11 characters of code, so code is a style or a style
            // plus colour. ukunum starts at '1', the value GetSkus stores for an item in store;
            // the jobs set '0' once they put the item on sale.
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) values ('PAIPAI', @c, @s, @i, '1')", "@c", code, "@s", code.Substring(0, 11), "@i", itemCode);
        }

        // The open platform's answers to a stock update of a listed item: its detail, the changes, the state.
        private static void StockUpdate(string itemCode)
        {
            // An empty stockList reports that the item has no stock rows yet.
            Paipai("/item/getItem.xhtml", "{\"errorCode\":\"0\",\"itemCode\":\"" + itemCode + "\",\"stockList\":[],\"picLin3\":\"\"}");
            // The stock change is accepted.
            Paipai("/item/modifyItem.xhtml", Ok);
            // The state change is accepted.
            Paipai("/item/modifyItemState.xhtml", Ok);
        }

        [Fact]
        public void GetSkusKeepsTheItemsOfTheSellerWithTheirState()
        {
            // Two items, one for sale and one in store.
            string onSale = NewCode("S", 12), inStore = NewCode("S", 12);
            // Each item's local code is "GIO-" plus the code, which GetSkus saves as ukgsku once
            // the prefix is stripped.
            Items("GIO-" + onSale, "I1" + onSale, "IS_FOR_SALE", "GIO-" + inStore, "I2" + inStore, "IS_IN_STORE");

            // The parameter "2" is used as the list request's item state.
            JobRun run = Run("Paipai", "Product", "GetSkus", "2");

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Every list request, count and page alike, carries the parameter as itemState.
            Assert.All(Sent(run, "/item/sellerSearchItemList.xhtml"), f => Assert.Contains("itemState=2", f));
            // The item for sale is stored with ukunum "0".
            Assert.Equal(new object[] { "I1" + onSale, "0" }, Rows("select ukusku, ukunum from unskun where uksite = 'PAIPAI' and ukgsku = @c", "@c", onSale).Rows[0].ItemArray);
            // The item in store is stored with ukunum "1".
            Assert.Equal(new object[] { "I2" + inStore, "1" }, Rows("select ukusku, ukunum from unskun where uksite = 'PAIPAI' and ukgsku = @c", "@c", inStore).Rows[0].ItemArray);
        }

        [Fact]
        public void GetSkus2KeepsTheItemsByTheirOwnState()
        {
            // The second item is sold out here rather than in store.
            string onSale = NewCode("S", 12), inStore = NewCode("S", 12);
            // An IS_SOLD_OUT item, as well as the one for sale.
            Items("GIO-" + onSale, "I1" + onSale, "IS_FOR_SALE", "GIO-" + inStore, "I2" + inStore, "IS_SOLD_OUT");

            // The parameter "10" is given, but the stored state comes from each item.
            JobRun run = Run("Paipai", "Product", "GetSkus2", "10");

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // IS_FOR_SALE is stored as "0".
            Assert.Equal("0", Scalar("select ukunum from unskun where uksite = 'PAIPAI' and ukgsku = @c", "@c", onSale));
            // IS_SOLD_OUT is stored as "1", the same as an item in store.
            Assert.Equal("1", Scalar("select ukunum from unskun where uksite = 'PAIPAI' and ukgsku = @c", "@c", inStore));
        }

        [Fact]
        public void ProductItemListJobsLogAnErrorReplyWithoutACountAsFailed()
        {
            // Each pair is a Product method and the failure line it is expected to log.
            foreach (string[] job in new[] { new[] { "GetSkus", "PAIPAI更新SKU失败|F" }, new[] { "GetSkus2", "PAIPAI更新SKU失败|F" }, new[] { "GetOnsalesList", "PAIPAI下载在售库存失败|F" } })
            {
                // Queued again on every pass because each run uses up its reply.
                Paipai("/item/sellerSearchItemList.xhtml", "{\"errorCode\":\"17\",\"errorMessage\":\"系统繁忙\"}");
                // Only the log is checked; the run status is left open.
                Assert.Contains(job[1], Run("Paipai", "Product", job[0], "1").Log);
            }
        }

        [Fact]
        public void ProductGetOnsalesListSavesTheStockOfTheItemsForSaleOnly()
        {
            // One item for sale and one in store, as in the OnSale test.
            string style = NewCode("S", 11), sku = style + "0101";
            // The second item's style differs, so its stock would not match this SKU.
            Items("GIO-" + style, "P1", "IS_FOR_SALE", "GIO-" + NewCode("S", 11), "P2", "IS_IN_STORE");
            // The for-sale item's detail reports 4 of the SKU in stock.
            Paipai("/item/getItem.xhtml", "{\"errorCode\":\"0\",\"stockList\":[{\"stockLocalCode\":\"" + sku + "\",\"stockCount\":\"4\"}]}");

            // Product's GetOnsalesList with parameter "1".
            JobRun run = Run("Paipai", "Product", "GetOnsalesList", "1");

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Only the for-sale item is read in detail.
            Assert.Contains("itemLocalCode=GIO-" + style, Sent(run, "/item/getItem.xhtml").Single());
            // This job stores the stock with status "N", where GetOnSaleInvy stores "Y".
            Assert.Equal(new object[] { 4, "N" }, Rows("select quantity, status from um_onsaleinvy where channel = '2' and skuid = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void ProductGetOnSaleInvyReplacesTheChannelsStockOnSale()
        {
            // The SKU's first 11 characters are the style that the item's local code carries.
            string old = NewCode("OLD"), sku = NewCode("S", 15);
            // Stock already held for channel '2', which the run is expected to replace.
            Exec("insert into um_onsaleinvy (channel, skuid, quantity, styleid, status) values ('2', @k, 9, '', 'Y')", "@k", old);
            // One item for sale, tied to the SKU's style.
            Items("GIO-" + sku.Substring(0, 11), "P1", "IS_FOR_SALE");
            // Its detail reports 3 of the SKU in stock.
            Paipai("/item/getItem.xhtml", "{\"errorCode\":\"0\",\"stockList\":[{\"stockLocalCode\":\"" + sku + "\",\"stockCount\":\"3\"}]}");

            // Product's GetOnSaleInvy with parameter "1".
            JobRun run = Run("Paipai", "Product", "GetOnSaleInvy", "1");

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // As in the OnSale job, the channel ends up holding only the new SKU.
            Assert.Equal(new object[] { sku, 3, "Y" }, Rows("select skuid, quantity, status from um_onsaleinvy where channel = '2'").Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void ProductGetOnSaleInvyKeepsTheStoredStockOnTheMallsErrorCode()
        {
            // Stock already held for channel '2'.
            string old = NewCode("OLD");
            // Seeded with quantity 9 and status "Y".
            Exec("insert into um_onsaleinvy (channel, skuid, quantity, styleid, status) values ('2', @k, 9, '', 'Y')", "@k", old);
            // The list fails with errorCode 17 before any item is read.
            Paipai("/item/sellerSearchItemList.xhtml", "{\"errorCode\":\"17\",\"countTotal\":\"0\"}");

            // The same job as above, this time with the error reply.
            JobRun run = Run("Paipai", "Product", "GetOnSaleInvy", "1");

            // The failure is logged.
            Assert.Contains("PAIPAI下载在售库存失败|F", run.Log);
            // The stored stock is kept as it was.
            Assert.Equal(new object[] { 9, "Y" }, Rows("select quantity, status from um_onsaleinvy where channel = '2' and skuid = @k", "@k", old).Rows[0].ItemArray);
        }

        [Fact]
        public void PaipaiphotolistKeepsTheFoldersOfTheImageAlbum()
        {
            // The album folder whose child is saved below.
            string id = NewCode("D", 8);
            // The first reply lists the root folders: image has one subfolder and gets its own
            // request, while doc, with SubDirNum 0, does not. The second reply lists image's
            // child.
            Paipai("/album/getPaiPaiAlbumList.xhtml", "{\"errorCode\":\"0\",\"directories\":[{\"Name\":\"image\",\"ID\":\"" + id + "\",\"SubDirNum\":\"1\"},{\"Name\":\"doc\",\"ID\":\"X\",\"SubDirNum\":\"0\"}]}",
                "{\"errorCode\":\"0\",\"directories\":[{\"Name\":\"2026春\",\"ID\":\"" + id + "S\",\"SubDirNum\":\"0\"}]}");

            // The parameter "x" is not checked by these asserts.
            JobRun run = Run("Paipai", "Product", "paipaiphotolist", "x");

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // The child request addresses the folder by its path, "/" + id + "/".
            Assert.Contains("path=/" + id + "/", Sent(run, "/album/getPaiPaiAlbumList.xhtml")[1]);
            // The child is saved under its own ID with its parent's ID.
            Assert.Equal(new object[] { "2026春", id }, Rows("select ppname, ppparent from um_paipaipath where ppid = @i", "@i", id + "S").Rows[0].ItemArray);
        }

        [Fact]
        public void StyleUpdateOnhandNewAllSendsTheStockAndPutsTheItemOnSale()
        {
            // The style is listed as a whole (no colour suffix), which is what the _all variant
            // updates.
            string style = PaipaiStyle(), item = NewCode("I");
            // The listing starts with ukunum '1'.
            Listed(style, item);
            // Queues the item detail, the accepted stock change and the accepted state change.
            StockUpdate(item);

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "StyleUpdateOnhand_new_all", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // The last modify call carries the stock.
            string sent = Sent(run, "/item/modifyItem.xhtml").Last();
            // It is addressed to the listed item.
            Assert.Contains("itemCode=" + item, sent);
            // The tag price 299 goes out as 29900 cents.
            Assert.Contains("marketPrice=29900", sent);
            // Only size S is sent, and its count is 5 although the SKU holds 10, so the job does
            // not pass the stock on unchanged. The attribute names the colour as id plus name,
            // "01红色".
            Assert.Contains("[{\"price\":\"19900\",\"num\":\"5\",\"stockId\":\"" + style + "0101\",\"attr\":\"颜色:01红色|尺码:S\"}]", sent);
            // The item is then put on sale.
            Assert.Contains("itemState=IS_FOR_SALE", Sent(run, "/item/modifyItemState.xhtml").Single());
            // Putting it on sale sets ukunum to "0".
            Assert.Equal("0", Scalar("select ukunum from unskun where uksite = 'PAIPAI' and ukgsku = @s", "@s", style));
            // The stock sent is logged per SKU with status "Y".
            Assert.Equal("Y", Scalar("select status from um_invylog where skun = @k", "@k", style + "0101"));
        }

        [Fact]
        public void StyleUpdateOnhandNewSendsTheStockOfEachListedColour()
        {
            // Listed by style plus colour, so this job works colour by colour.
            string style = PaipaiStyle(), item = NewCode("I");
            // The colour 01 listing.
            Listed(style + "01", item);
            // No item detail is queued, since this variant does not read the item first.
            Paipai("/item/modifyItem.xhtml", Ok);
            // The state change is accepted.
            Paipai("/item/modifyItemState.xhtml", Ok);

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "StyleUpdateOnhand_new", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Here the count sent is 8 and the colour is named without its id, unlike the _all
            // variant.
            Assert.Contains("{\"price\":\"19900\",\"num\":\"8\",\"stockId\":\"" + style + "0101\",\"attr\":\"颜色:红色|尺码:S\"}", Sent(run, "/item/modifyItem.xhtml").Single());
            // The listed colour's item is put on sale.
            Assert.Contains("itemCode=" + item, Sent(run, "/item/modifyItemState.xhtml").Single());
            // The colour's listing is marked on sale.
            Assert.Equal("0", Scalar("select ukunum from unskun where uksite = 'PAIPAI' and ukgsku = @s", "@s", style + "01"));
        }

        [Theory]
        [InlineData("FreeShipping", "sellerPayFreight=1")]
        [InlineData("Shipping", "sellerPayFreight=0")]
        public void ShippingJobsSetWhoPaysTheFreightAfterTheStock(string method, string freight)
        {
            // A whole-style listing, as above.
            string style = PaipaiStyle(), item = NewCode("I");
            // The listing starts with ukunum '1'.
            Listed(style, item);
            // Queues the detail, stock change and state change replies.
            StockUpdate(item);
            // These jobs also read the style's detail page.
            Html();

            // FreeShipping or Shipping, with the style code as the parameter.
            JobRun run = Run("Paipai", "Product", method, style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Every modify call, in the order made.
            string[] sent = Sent(run, "/item/modifyItem.xhtml");
            // The first modify call carries the stock.
            Assert.Contains("stockJsonList", sent[0]);
            // The freight flag comes last: FreeShipping sends 1, Shipping sends 0.
            Assert.Contains(freight, sent.Last());
            // The freight change goes to the listed item.
            Assert.Contains("itemCode=" + item, sent.Last());
        }

        // The maker's page service's detail html of a style.
        private static void Html()
        {
            // The page is HTML-escaped inside the SOAP result; UpdateDesc's assert shows how it
            // arrives at the platform.
            Answer("127.0.0.1", "/UnionMallSync/MALLHTML/WS", "GetHtml", Soap("<GetHtmlResponse xmlns=\"http://tempuri.org/\"><GetHtmlResult>&lt;p style='a'&gt;棉(100%)&lt;/p&gt;</GetHtmlResult></GetHtmlResponse>"));
        }

        [Fact]
        public void UpdateDescSendsTheTitleAndTheDetailPage()
        {
            // A whole-style listing, as above.
            string style = PaipaiStyle(), item = NewCode("I");
            // The listing starts with ukunum '1'.
            Listed(style, item);
            // Queues the detail, stock change and state change replies.
            StockUpdate(item);
            // The detail page change is accepted.
            Paipai("/item/modifyItemDetailInfo.xhtml", Ok);
            // Queues the detail html.
            Html();

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "UpdateDesc", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // The title goes out in the last modify call.
            Assert.Contains("itemName=", Sent(run, "/item/modifyItem.xhtml").Last());
            // After decoding, the single quotes of the page have become double quotes and the
            // parentheses spaces.
            Assert.Contains("detailInfo=<p style=\"a\">棉 100% </p>", Sent(run, "/item/modifyItemDetailInfo.xhtml").Single());
        }

        [Fact]
        public void UpdateImageTakesAStyleWithoutPhotosOffSale()
        {
            // No Photos call is made, so the style has no pictures.
            string style = PaipaiStyle(), item = NewCode("I");
            // The listing starts with ukunum '1'.
            Listed(style, item);
            // Queues the detail, stock change and state change replies.
            StockUpdate(item);
            // Queues the detail html.
            Html();

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "UpdateImage", style);

            // The missing photos don't fail the run.
            Assert.Equal("Y", run.Status);
            // They are logged as a failure line ending in "|F".
            Assert.Contains(style + "没有图片|F", run.Log);
            // The item is taken off sale.
            Assert.Contains("itemState=IS_IN_STORE", Sent(run, "/item/modifyItemState.xhtml").Last());
            // ukunum goes back to "1".
            Assert.Equal("1", Scalar("select ukunum from unskun where uksite = 'PAIPAI' and ukgsku = @s", "@s", style));
        }

        [Fact]
        public void UpdateImageUploadsTheStylesPhotosAndPutsItOnSale()
        {
            // A whole-style listing, as above.
            string style = PaipaiStyle(), item = NewCode("I");
            // The listing starts with ukunum '1'.
            Listed(style, item);
            // Queues the detail, stock change and state change replies.
            StockUpdate(item);
            // Queues the detail html.
            Html();
            // Three photos: the non-B2C file is expected as the cover and the two B2C files after
            // it.
            Photos(@"\\photos.example\productphoto", style, "01_2_1_3_0800_0800.jpg", "01_1_2_1_0800_0800_B2C.jpg", "01_1_2_2_0800_0800_B2C.jpg");
            // Every photo upload is accepted.
            Paipai("/item/modifyItemPic.xhtml", Ok);
            // The stock image upload is accepted.
            Paipai("/item/uploadItemStockImage.xhtml", Ok);

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "UpdateImage", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Every photo upload, in the order made.
            string[] sent = Sent(run, "/item/modifyItemPic.xhtml");
            // One upload per photo.
            Assert.Equal(3, sent.Length);
            // The cover goes first.
            Assert.Contains("filename=\"01_2_1_3_0800_0800.jpg\"", sent[0]);
            // Each B2C file is uploaded exactly once after the cover, in either order.
            Assert.All(new[] { "01_1_2_1_0800_0800_B2C.jpg", "01_1_2_2_0800_0800_B2C.jpg" }, f => Assert.Single(sent.Skip(1), c => c.Contains("filename=\"" + f + "\"")));
            // With the photos in place the item is put on sale.
            Assert.Contains("itemState=IS_FOR_SALE", Sent(run, "/item/modifyItemState.xhtml").Last());
        }

        [Fact]
        public void UpdateImageTakesAStyleOffSaleWhenItsCoverImageKeepsFailing()
        {
            // The failing reply carries a nonzero errorCode.
            string style = PaipaiStyle(), item = NewCode("I"), failed = "{\"errorCode\":\"5\",\"errorMessage\":\"upload failed\"}";
            // The listing starts with ukunum '1'.
            Listed(style, item);
            // Queues the detail, stock change and state change replies.
            StockUpdate(item);
            // Queues the detail html.
            Html();
            // The same three photos as above.
            Photos(@"\\photos.example\productphoto", style, "01_2_1_3_0800_0800.jpg", "01_1_2_1_0800_0800_B2C.jpg", "01_1_2_2_0800_0800_B2C.jpg");
            // The cover fails on all five attempts, the other two photos upload.
            Paipai("/item/modifyItemPic.xhtml", failed, failed, failed, failed, failed, Ok);
            // The stock image upload is accepted.
            Paipai("/item/uploadItemStockImage.xhtml", Ok);

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "UpdateImage", style);

            // The failed cover doesn't fail the run.
            Assert.Equal("Y", run.Status);
            // 7 calls = 5 attempts at the cover + 1 for each of the 2 other photos.
            Assert.Equal(7, Sent(run, "/item/modifyItemPic.xhtml").Length);
            // Without a cover the item is taken off sale.
            Assert.Contains("itemState=IS_IN_STORE", Sent(run, "/item/modifyItemState.xhtml").Last());
        }

        [Fact]
        public void UpdatePropertiesSendsTheAttributesAndCategories()
        {
            // A whole-style listing, as above.
            string style = PaipaiStyle(), item = NewCode("I");
            // The listing starts with ukunum '1'.
            Listed(style, item);
            // Property 31 with option 7 has to appear in the attribute field as "31:7|".
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid) values ('PAIPAI', @s, '31', '7')", "@s", style);
            // Queues the detail, stock change and state change replies.
            StockUpdate(item);
            // Queues the detail html.
            Html();

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "UpdateProperties", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Attributes and categories go out in the last modify call.
            string sent = Sent(run, "/item/modifyItem.xhtml").Last();
            // The property is sent as "31:7|".
            Assert.Contains("attr=31:7|", sent);
            // classId comes from the style's Paipai category row.
            Assert.Contains("classId=20501", sent);
            // The categoryId value is sent as the job builds it.
            Assert.Contains("categoryId=156,", sent);
        }

        [Fact]
        public void UploadProductAddsTheStyleThatPaipaiLacks()
        {
            // The style is not listed in unskun.
            string style = PaipaiStyle();
            // A nonzero errorCode from getItem makes the job add the item instead of modifying it.
            Paipai("/item/getItem.xhtml", "{\"errorCode\":\"1\",\"errorMessage\":\"no item\"}");
            // The platform returns the new item's code.
            Paipai("/item/addItem.xhtml", "{\"errorCode\":\"0\",\"itemCode\":\"N" + style + "\",\"itemLocalCode\":\"" + style + "\"}");
            // The following modify call is accepted.
            Paipai("/item/modifyItem.xhtml", Ok);
            // The state change is accepted.
            Paipai("/item/modifyItemState.xhtml", Ok);
            // Queues the detail html.
            Html();

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "UploadProduct", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Exactly one item is added.
            string sent = Sent(run, "/item/addItem.xhtml").Single();
            // It carries the style as its local code.
            Assert.Contains("itemLocalCode=" + style, sent);
            // The stock is sent with the add, S at 5 as in the update jobs.
            Assert.Contains("\"num\":\"5\",\"stockId\":\"" + style + "0101\"", sent);
            // The returned itemCode is stored as the listing, so later jobs can find the new item.
            Assert.Equal("N" + style, Scalar("select ukusku from unskun where uksite = 'PAIPAI' and ukgsku = @s", "@s", style));
        }

        [Fact]
        public void CheckstyleSendsTheTitleAndPageOfTheListedColoursOnly()
        {
            // A whole-style listing, as above.
            string style = PaipaiStyle(), item = NewCode("I");
            // A second colour that has stock but no listing.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0201', @s, '02', '蓝色', '01', 'S', 10)", "@s", style);
            // Only colour 01 is listed.
            Listed(style + "01", item);
            // The title change is accepted.
            Paipai("/item/modifyItem.xhtml", Ok);
            // The detail page change is accepted.
            Paipai("/item/modifyItemDetailInfo.xhtml", Ok);

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "checkstyle", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // The unlisted colour is logged as "not uploaded" with "|F".
            Assert.Contains(style + "02没有上传|F", run.Log);
            // Only the listed colour gets the title.
            Assert.Contains("itemCode=" + item, Sent(run, "/item/modifyItem.xhtml").Single());
            // Only the listed colour gets the page.
            Assert.Contains("itemCode=" + item, Sent(run, "/item/modifyItemDetailInfo.xhtml").Single());
        }

        [Fact]
        public void StyleUploadSendsEachColoursOwnPriceAndTheSeparatedAttributesOfCategory243731()
        {
            // Colour 02 sells at 289 and is sent first, colour 01 at 89; the style's default category is 243731.
            string style = PaipaiStyle(), one = NewCode("I"), two = NewCode("I");
            // A blue colour 02 is added so that the style has two listed colours.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0201', @s, '02', '蓝色', '01', 'S', 10)", "@s", style);
            // Sets the per-SKU prices that the discount assert below depends on.
            Exec("update um_skun set price = case colrid when '02' then 289 else 89 end where style = @s", "@s", style);
            // The second category is shared between tests, hence on conflict do nothing.
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('PAIPAI', '243731', '连衣裙', 0) on conflict do nothing");
            // The style is moved into category 243731.
            Exec("update um_stylecategory set categoryid = '243731' where site = 'PAIPAI' and styleid = @s", "@s", style);
            // Colour 01 is listed as one item.
            Listed(style + "01", one);
            // Colour 02 is listed as another.
            Listed(style + "02", two);
            // Each colour: the stock and price are taken, the attributes refused (nothing more is sent).
            Paipai("/item/modifyItem.xhtml", Ok, "{\"errorCode\":\"1\",\"errorMessage\":\"no\"}", Ok, "{\"errorCode\":\"1\",\"errorMessage\":\"no\"}");

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "StyleUpload", style);

            // The refused attributes don't fail the run.
            Assert.Equal("Y", run.Status);
            // Every modify call, in the order made.
            string[] sent = Sent(run, "/item/modifyItem.xhtml");
            // 289 is above 95% of the 299 tag price; colour 01's highest is the style price 199, which is not.
            Assert.Contains("qqVipDiscount=9474", sent.Single(c => c.Contains("itemCode=" + two) && c.Contains("stockJsonList")));
            // Colour 01 gets no discount.
            Assert.Contains("qqVipDiscount=10000", sent.Single(c => c.Contains("itemCode=" + one) && c.Contains("stockJsonList")));
            // Each colour's attribute call carries the same attribute string.
            Assert.Equal(2, sent.Count(c => c.Contains("attr=51f:1|8ca3:1|31:1|")));
        }

        [Fact]
        public void StyleUpdateSizeColorSendsEachSkuOfTheListedColour()
        {
            // Only colour 01 is listed.
            string style = PaipaiStyle(), item = NewCode("I");
            // The colour 01 listing.
            Listed(style + "01", item);
            // The stock change is accepted.
            Paipai("/item/modifyItem.xhtml", Ok);

            // The style code is the job's parameter.
            JobRun run = Run("Paipai", "Product", "StyleUpdateSizeColor", style);

            // The run succeeds.
            Assert.Equal("Y", run.Status);
            // Both SKUs go out in one call.
            string sent = Sent(run, "/item/modifyItem.xhtml").Single();
            // Each stockInfo reads price in cents, count, attribute and SKU; S is sent with 8.
            Assert.Contains("stockInfo=19900,8,颜色:红色|尺码:S," + style + "0101", sent);
            // M goes out with count 0 instead of being left out, unlike the _all stock update.
            Assert.Contains("stockInfo=19900,0,颜色:红色|尺码:M," + style + "0102", sent);
        }
    }
}
