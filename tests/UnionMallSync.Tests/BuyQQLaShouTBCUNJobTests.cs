/*
 * Runs whole jobs of the BuyQQ and TBCUN sites against web answers queued by the tests and a
 * shared test database, then checks what the jobs sent and what they saved. Each test seeds rows
 * with Exec, queues the remote answers the job will get in turn through Answer, Top or Sync, and
 * starts the job with Run(site, kind, method, argument). It then checks the returned JobRun: Ok,
 * the recorded Calls, the Log lines and Mails, and rows read back with Rows and Scalar. Keys are
 * drawn anew in each test with NewCode, NewTid or Random rather than fixed, apart from the
 * category roots the jobs expand.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Xml;
using Xunit;
using static UnionMallSync.Tests.TestDb;
using static UnionMallSync.Tests.TestRun;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The jobs of QQ网购 (BuyQQProduct, BuyQQOrder, BuyQQCategory, BuyQQProperty) on its open platform
    /// and of the Taobao village shop (TBCUNProduct, TBCUNOrder) on the maker's SyncService and Taobao's
    /// gateway, run from the start against the stand-ins. LaShou's only job reads a spreadsheet (OleDb).
    /// </summary>
    public class BuyQQLaShouTBCUNJobTests
    {
        /// <summary>
        /// Host of every BuyQQ open platform call; Sent keeps only calls to this host.
        /// </summary>
        private const string QQ = "api.buy.qq.com";

        // The open platform's answers to a path (its calls name no method), in turn.
        private static void BuyQQ(string path, params string[] bodies)
        {
            // Answers are filed by host, path and a method name, and "_" fills the method slot for
            // every open platform path.
            Answer(QQ, path, "_", bodies);
        }

        // The query and form fields that the open platform got on a path, one string a call.
        private static string[] Sent(JobRun run, string path)
        {
            // Calls are kept in the order they were made. '+' is turned into a space before
            // unescaping because form encoding writes spaces as '+', which Uri.UnescapeDataString
            // leaves alone. A literal plus sent as %2B still comes back as '+'. This lets a test
            // match values with spaces, such as the start time or the detail page. Query and body
            // are joined by '&', so a field from either part can be matched with Contains.
            return run.Calls.Where(c => (string)c["host"] == QQ && (string)c["path"] == path)
                .Select(c => c["query"] + "&" + Uri.UnescapeDataString(c["body"].ToString().Replace('+', ' '))).ToArray();
        }

        // A navigation node as the open platform's XML lists it.
        private static string Nav(string id, string name, string isClass)
        {
            // navProp is always empty. The tests pass "1" as isClass only for the last node of
            // each chain, the node they expect the job not to ask children for.
            return "<navigation><navigationId>" + id + "</navigationId><navigationName>" + name + "</navigationName><isClass>" + isClass + "</isClass><navProp></navProp></navigation>";
        }

        private static string Navs(params string[] nodes)
        {
            // childCount is taken from the number of nodes, so it always agrees with childList.
            // For example, Navs(a, b) reports 2.
            return "<Response><errorCode>0</errorCode><childCount>" + nodes.Length + "</childCount><childList>" + string.Concat(nodes) + "</childList></Response>";
        }

        [Fact]
        public void CategoryDownLoadSavesTheAllowedRootsAndTheirChildren()
        {
            // leaf and other are fresh codes. 1000230 is fixed because the job walks only certain
            // roots, and other is a root the test expects it to skip.
            string leaf = NewCode("8", 8), other = NewCode("9", 8);
            // Answers in turn: the first call lists two roots, 1000230 and other, and the second
            // lists the children of 1000230, a single leaf.
            BuyQQ("/attr/getNavigationChildList.xhtml", Navs(Nav("1000230", "女装", "0"), Nav(other, "图书", "0")), Navs(Nav(leaf, "连衣裙", "1")));

            JobRun run = Run("BuyQQ", "Category", "DownLoad");

            Ok(run);
            string[] sent = Sent(run, "/attr/getNavigationChildList.xhtml");
            // Exactly two calls: the root list, then the children of 1000230, as sent[1] shows. No
            // call is made for other, or for the leaf with isClass 1.
            Assert.Equal(2, sent.Length);
            Assert.Contains("navigationId=1000230", sent[1]);
            // The leaf is saved under 1000230, the root under parent "0", and other is not saved
            // at all.
            Assert.Equal(new object[] { "连衣裙", "1000230" }, Rows("select categoryname, parentid from um_category where site = 'BuyQQ' and categoryid = @c", "@c", leaf).Rows[0].ItemArray);
            Assert.Equal("0", Scalar("select parentid from um_category where site = 'BuyQQ' and categoryid = '1000230'"));
            Assert.Equal(0L, Scalar("select count(*) from um_category where categoryid = @c", "@c", other));
        }

        [Fact]
        public void GetStandCategoryXmlSavesTheAllowedRootAndItsLevelsUnderTheirParents()
        {
            // Three fresh ids for the second, third and fourth levels below the fixed root
            // 1000240.
            string second = NewCode("8", 8), third = NewCode("8", 8), fourth = NewCode("8", 8);
            // One answer per level. Only the fourth node has isClass 1, so the walk goes root,
            // second, third, fourth, and then stops.
            BuyQQ("/attr/getNavigationChildList.xhtml", Navs(Nav("1000240", "童装", "0")), Navs(Nav(second, "女童", "0")), Navs(Nav(third, "裙装", "0")), Navs(Nav(fourth, "半身裙", "1")));

            JobRun run = Run("BuyQQ", "Category", "GetStandCategory_xml");

            Ok(run);
            // The fourth call, at index 3, asks for the children of third. Each level is asked for
            // with the id found on the level above.
            Assert.Contains("navigationId=" + third, Sent(run, "/attr/getNavigationChildList.xhtml")[3]);
            // saved reads the name and parent of one category. Each level must sit under the one
            // above it, and the root under "0".
            Func<string, object[]> saved = id => Rows("select categoryname, parentid from um_category where site = 'BuyQQ' and categoryid = @c", "@c", id).Rows[0].ItemArray;
            Assert.Equal(new object[] { "童装", "0" }, saved("1000240"));
            Assert.Equal(new object[] { "女童", "1000240" }, saved(second));
            Assert.Equal(new object[] { "裙装", second }, saved(third));
            Assert.Equal(new object[] { "半身裙", third }, saved(fourth));
        }

        [Fact]
        public void GetStandCategoryWalksTheJsonTreeOfTheAllowedRoots()
        {
            string leaf = NewCode("7", 8);
            // The same walk as the XML test but in JSON: each answer holds one child in childList.
            Func<string, string, string, string> node = (id, name, isClass) => "{\"errorCode\":0,\"childList\":[{\"navigationId\":\"" + id + "\", \"navigationName\":\"" + name + "\", \"isClass\":\"" + isClass + "\", \"navProp\":\"\"}]}";
            BuyQQ("/attr/getNavigationChildList.xhtml", node("1000236", "男装", "0"), node(leaf, "T恤", "1"));

            JobRun run = Run("BuyQQ", "Category", "GetStandCategory");

            Ok(run);
            Assert.Contains("navigationId=1000236", Sent(run, "/attr/getNavigationChildList.xhtml")[1]);
            // The leaf lands under its root with categorytype 0. The shop categories in the next
            // test are expected with 1.
            Assert.Equal(new object[] { "T恤", "1000236", 0 }, Rows("select categoryname, parentid, categorytype from um_category where site = 'BuyQQ' and categoryid = @c", "@c", leaf).Rows[0].ItemArray);
        }

        [Fact]
        public void GetCustomerCategorySavesTheShopCategoriesWithoutQuotes()
        {
            string id = NewCode("6", 8);
            // categoryName holds the name inside escaped quotes, \"新品\". The saved name must have
            // the quotes stripped, with pcategoryId 5 as its parent.
            BuyQQ("/user/getShopCategory.xhtml", "{\"getShopCategory\":{\"errorCode\":0,\"categoryList\":[{\"categoryId\":\"" + id + "\",\"categoryName\":\"\\\"新品\\\"\",\"pcategoryId\":\"5\"}]}}");

            JobRun run = Run("BuyQQ", "Category", "GetCustomerCategory");

            Ok(run);
            Assert.Equal(new object[] { "新品", "5" }, Rows("select categoryname, parentid from um_category where site = 'BuyQQ' and categorytype = 1 and categoryid = @c", "@c", id).Rows[0].ItemArray);
        }

        [Fact]
        public void PropertyDownLoadSavesTheAttributesAndMendsTheOptionListTheMallRunsTogether()
        {
            string cat = NewCode("5", 8), attr = NewCode("A", 6);
            // The option call is expected to carry classId=cat, so the category is seeded in
            // um_category before the job runs.
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('BuyQQ', @c, '裤子', 0)", "@c", cat);
            BuyQQ("/attr/getAttributeList.xhtml", "{\"getAttributeList\":{\"errorCode\":\"0\",\"attrList\":[{\"attrId\":\"" + attr + "\",\"attrName\":\"材质\",\"necessary\":\"1\",\"saleAttr\":\"0\",\"useType\":\"UT_CHECKBOX\"}]}}");
            // The option list holds two objects with no comma between them ("}{"), so the body as
            // sent is not valid JSON. The job is still expected to read both options.
            BuyQQ("/attr/getAttrOptionList.xhtml", "{\"errorCode\":\"0\",\"optionList\":[{\"optionId\":\"5\",\"optionValue\":\"棉\"}{\"optionId\":\"6\",\"optionValue\":\"麻\"}]}");

            JobRun run = Run("BuyQQ", "Property", "DownLoad");

            Ok(run);
            // The attribute, whose useType is UT_CHECKBOX, is expected with paramstype 2.
            Assert.Equal(new object[] { "材质", 2 }, Rows("select propertyname, paramstype from um_property where site = 'BuyQQ' and categoryid = @c and propertyid = @a", "@c", cat, "@a", attr).Rows[0].ItemArray);
            // Both options are saved, 棉 then 麻, ordered by optionid 5 and 6.
            Assert.Equal(new[] { "棉", "麻" }, Rows("select name from um_propertyoption where site = 'BuyQQ' and categoryid = @c and propertyid = @a order by optionid", "@c", cat, "@a", attr)
                .Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            Assert.Contains(Sent(run, "/attr/getAttrOptionList.xhtml"), f => f.Contains("classId=" + cat) && f.Contains("attrId=" + attr));
        }

        // A style in its own BuyQQ category: colour 01 红色 in S (10 in stock) and M (none), tag 299.00, sold at 199.00.
        private static string QQStyle(out string cat)
        {
            string style = NewCode("Q", 10);
            cat = NewCode("C", 8);
            // Tag price 299 and sale price 199 are later sent in hundredths. The description
            // '棉(100%)' is what detail pages send as <div>棉 100% </div>.
            Exec("insert into um_style (style, oriprice, price, defaultcolr) values (@s, 299, 199, '01')", "@s", style);
            Exec("insert into um_stylelang (style, lang, styledesc) values (@s, 'CN', '棉(100%)')", "@s", style);
            // SKU codes are the style plus colour 01 plus size 01 or 02, joined with SQL's ||
            // operator. Only S (0101) has stock.
            Exec("insert into um_skun (skun, style, colrid, colrname, sizeid, sizename, onhand) values (@s || '0101', @s, '01', '红色', '01', 'S', 10), (@s || '0102', @s, '01', '红色', '02', 'M', 0)", "@s", style);
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('BuyQQ', @c, '女装', 0)", "@c", cat);
            Exec("insert into um_stylecategory (site, styleid, categoryid) values ('BuyQQ', @s, @c)", "@s", style, "@c", cat);
            return style;
        }

        // The BuyQQ SKU id that an ERP SKU is listed under.
        private static string Listed(string sku)
        {
            string id = NewCode("I");
            // The listing is an unskun row under site BuyQQ keyed by the ERP SKU. Its ukgsty is
            // the SKU's first 11 characters, its ukusku a fresh id taken as the mall's SKU id, and
            // its ukunum "0".
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukunum) values ('BuyQQ', @k, @s, @i, '0')", "@k", sku, "@s", sku.Substring(0, 11), "@i", id);
            return id;
        }

        /// <summary>
        /// The three paths that most product tests answer through SkuAnswers and read back through
        /// Sent.
        /// </summary>
        private const string Stock = "/item/modifySKUStock.xhtml", Detail = "/item/addSKUDetail.xhtml", Pics = "/item/getSKUPicList.xhtml";

        // The open platform's answers to a SKU's stock, detail page and picture list (countTotal pictures held).
        private static void SkuAnswers(int pictures)
        {
            // Stock and picture answers are JSON here and the detail answer is XML, and each
            // carries errorCode 0.
            BuyQQ(Stock, "{\"modifySKUStock\":{\"errorCode\":\"0\",\"errorMessage\":\"\"}}");
            BuyQQ(Detail, "<addSKUDetail><errorCode>0</errorCode><errorMessage></errorMessage></addSKUDetail>");
            BuyQQ(Pics, "{\"getSKUPicList\":{\"errorCode\":\"0\",\"countTotal\":\"" + pictures + "\"}}");
        }

        [Fact]
        public void DownloadSkuMailsTheMallsRefusalOfEachCategorysSkuList()
        {
            string cat;
            QQStyle(out cat);
            // The refusal carries errorCode 1201 and a message. The job is expected to mail it and
            // still finish with Ok.
            BuyQQ("/item/getSkuList.xhtml", "<getSkuList><errorCode>1201</errorCode><errorMessage>无权限</errorMessage></getSkuList>");

            JobRun run = Run("BuyQQ", "Product", "DownloadSku");

            Ok(run);
            // One getSkuList call for the seeded style's category, with a fixed start time rather
            // than one taken from the clock.
            Assert.Contains(Sent(run, "/item/getSkuList.xhtml"), f => f.Contains("categoryId=" + cat) && f.Contains("startTime=1980-01-01 00:00:00"));
            Assert.Contains(run.Mails, m => m.StartsWith("QQ网购API出错") && m.Contains("出错码:1201"));
        }

        [Fact]
        public void UpdateOnhandSendsTheStockOfTheListedSkus()
        {
            // Only 0101 is listed, so only it can get a stock call. 0102 has no unskun row.
            string cat, style = QQStyle(out cat), id = Listed(style + "0101");
            SkuAnswers(5);

            JobRun run = Run("BuyQQ", "Product", "UpdateOnhand", style);

            Ok(run);
            string sent = Sent(run, Stock).Single();
            Assert.Contains("skuId=" + id, sent);
            // With 10 on hand the job sends stockCount=5. The price 199 is sent as 19900 in
            // hundredths, and the quantity sent is logged in um_invylog on channel 26 with status
            // Y.
            Assert.Contains("stockCount=5", sent);
            Assert.Contains("price=19900", sent);
            Assert.Equal(new object[] { 5, "Y" }, Rows("select qty, status from um_invylog where channel = 26 and skun = @k", "@k", style + "0101").Rows[0].ItemArray);
        }

        [Fact]
        public void UploadProductAddsTheSkuAndKeepsItsMallId()
        {
            string cat, style = QQStyle(out cat), sku = style + "0101", id = NewCode("N");
            // The answer echoes the local code and returns the mall's new id. That id must end up
            // in unskun and in the detail call that follows.
            BuyQQ("/item/addSKU.xhtml", "<addSKU><errorCode>0</errorCode><errorMessage></errorMessage><skuId>" + id + "</skuId><skuLocalCode>" + sku + "</skuLocalCode><salesAttribute></salesAttribute></addSKU>");
            SkuAnswers(5);

            JobRun run = Run("BuyQQ", "Product", "UploadProduct", sku);

            Ok(run);
            string sent = Sent(run, "/item/addSKU.xhtml").Single();
            Assert.Contains("skuLocalCode=" + sku, sent);
            Assert.Contains("classId=" + cat, sent);
            // stockInfo is one record joined by |^|: 541, the SKU twice, tag and sale price in
            // hundredths (29900, 19900), 5 in stock, two NULLs, the selling state and 2-5.
            Assert.Contains("stockInfo=541|^|" + sku + "|^|" + sku + "|^|29900|^|19900|^|5|^|NULL|^|NULL|^|STOCK_STATE_SELLING|^|2-5", sent);
            Assert.Equal(id, Scalar("select ukusku from unskun where uksite = 'BuyQQ' and ukgsku = @k", "@k", sku));
            // The detail call uses the id that addSKU returned, so it depends on the add having
            // been read first.
            Assert.Contains("skuId=" + id, Sent(run, Detail)[0]);
        }

        [Fact]
        public void UpdatePriceSendsStockPropertiesAndPageOfAListedSku()
        {
            string cat, style = QQStyle(out cat), id = Listed(style + "0101");
            SkuAnswers(5);
            // UpdatePrice of one listed SKU is expected to make one call each to stock, modifySKU,
            // detail and the picture list.
            BuyQQ("/item/modifySKU.xhtml", "{\"modifySKU\":{\"errorCode\":\"0\",\"errorMessage\":\"\"}}");

            JobRun run = Run("BuyQQ", "Product", "UpdatePrice", style + "0101");

            Ok(run);
            Assert.Contains("price=19900", Sent(run, Stock).Single());
            Assert.Contains("skuId=" + id, Sent(run, "/item/modifySKU.xhtml").Single());
            // '棉(100%)' becomes '棉 100% ': each parenthesis turns into a space, and the page is
            // wrapped in a div.
            Assert.Contains("skuDetail=<div>棉 100% </div>", Sent(run, Detail).Single());
            Assert.Contains("skuId=" + id, Sent(run, Pics).Single());
        }

        [Fact]
        public void UpdateDescSendsThePageOfTheListedSkusOnly()
        {
            string cat, style = QQStyle(out cat), id = Listed(style + "0101");
            SkuAnswers(5);

            JobRun run = Run("BuyQQ", "Product", "UpdateDesc", style);

            Ok(run);
            string sent = Sent(run, Detail).Single();
            Assert.Contains("skuId=" + id, sent);
            Assert.Contains("skuDetail=<div>棉 100% </div>", sent);
            // The unlisted SKU 0102 is named in the log with the F flag and gets no detail call,
            // which is why Single holds.
            Assert.Contains(style + "0102没有上传|F", run.Log);
        }

        [Fact]
        public void UpdateImageOfASkuWithoutPhotosSaysSoAndMails()
        {
            string cat, style = QQStyle(out cat), id = Listed(style + "0101");
            // The picture list reports 2 pictures, but no photo files are set up for the style.
            SkuAnswers(2);

            JobRun run = Run("BuyQQ", "Product", "UpdateImage", style + "01");

            Ok(run);
            // The failure line names the ERP SKU and its mall id, and the mail names the style. No
            // picture is uploaded.
            Assert.Contains("更新图片失败：没有获取到图片：" + style + "0101:" + id + "|F", run.Log);
            Assert.Contains(run.Mails, m => m.StartsWith("QQ网购API出错") && m.Contains(style + "没有图片"));
            Assert.Empty(Sent(run, "/item/addSKUPic.xhtml"));
        }

        [Fact]
        public void UpdateImageUploadsEachPhotoOfTheColourOnce()
        {
            string cat, style = QQStyle(out cat);
            Listed(style + "0101");
            SkuAnswers(2);
            BuyQQ("/item/addSKUPic.xhtml", "{\"addSKUPic\":{\"errorCode\":\"0\",\"errorMessage\":\"\"}}");
            // Two photo files whose names start with colour 01 are placed under the photo share.
            // Each is uploaded once, so there are two addSKUPic calls and no error mail.
            Photos(@"\\photos.example\productphoto", style, "01_2_0_1_0800_0800.jpg", "01_1_2_1_0800_0800.jpg");

            JobRun run = Run("BuyQQ", "Product", "UpdateImage", style + "01");

            Ok(run);
            Assert.Equal(2, Sent(run, "/item/addSKUPic.xhtml").Length);
            Assert.DoesNotContain(run.Mails, m => m.StartsWith("QQ网购API出错"));
        }

        [Theory]
        [InlineData("UpdateProperties")]
        [InlineData("UpdateCategory")]
        public void UpdatePropertiesSendsTheStyleAndColourAttributes(string method)
        {
            // Both theory cases must send the same attribute string for the one listed SKU.
            string cat, style = QQStyle(out cat), id = Listed(style + "0101");
            // Colour property 1627207 is marked as both sales and colour property of the category.
            // Its option 28341 is named 红色, the same as the SKU's colour name.
            Exec("insert into um_property (site, categoryid, propertyid, issalesproperty, iscolorproperty) values ('BuyQQ', @c, '1627207', 'Y', 'Y')", "@c", cat);
            Exec("insert into um_propertyoption (site, categoryid, propertyid, optionid, name) values ('BuyQQ', @c, '1627207', '28341', '红色')", "@c", cat);
            // The style's own property 31 is set to option 7.
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid) values ('BuyQQ', @s, '31', '7')", "@s", style);
            BuyQQ("/item/modifySKU.xhtml", "{\"modifySKU\":{\"errorCode\":\"0\",\"errorMessage\":\"\"}}");

            JobRun run = Run("BuyQQ", "Product", method, style);

            Ok(run);
            string sent = Sent(run, "/item/modifySKU.xhtml").Single();
            Assert.Contains("skuId=" + id, sent);
            // Expected attr: the style's 31:7, then 2870 with the style code, then colour
            // 1627207:28341. Each pair ends in '|', and the '&' shows that the field ends there.
            Assert.Contains("attr=31:7|2870:" + style + "|1627207:28341|&", sent);
            Assert.Contains(style + "0102没有上传|F", run.Log);
        }

        // A BuyQQ deal's detail: 2 of the SKU at 89.00, 10.00 freight, 188.00 in all, shipped to the region.
        private static string Deal(string deal, string sku, int region)
        {
            // Amounts are in hundredths: 2 × 8900 = 17800, plus freight 1000, gives dealTotalFee
            // 18800, which is 188.00. The times have no separator between date and clock.
            return "<queryDealDetailV2><errorCode>0</errorCode><dealInfo><recvName>张三</recvName><dealShippingFee>1000</dealShippingFee><dealTotalFee>18800</dealTotalFee>"
                + "<dealGenTime>2026-12-0110:00:00</dealGenTime><wdealBuyerRemark>快点</wdealBuyerRemark><spBillno>SP" + deal + "</spBillno><cftDealId>CFT1</cftDealId>"
                + "<dealCheckDesc></dealCheckDesc><dealPayTypeDesc>财付通</dealPayTypeDesc><dealPayType>PAY_ONLINE</dealPayType><dealPayTime>2026-12-0110:05:00</dealPayTime>"
                + "<recvAddress>科技路1号</recvAddress><recvRegionId>" + region + "</recvRegionId><recvMobile>13800000000</recvMobile><recvPhone></recvPhone><recvPostCode>518000</recvPostCode>"
                + "<tradeList><tradeInfo><skuId>Q1</skuId><skuLocalCode>" + sku + "</skuLocalCode><buyNum>2</buyNum><itemPrice>8900</itemPrice><itemAttrCode></itemAttrCode><itemTitle>T恤</itemTitle></tradeInfo></tradeList>"
                + "<dealPayFeeTotal>18800</dealPayFeeTotal></dealInfo></queryDealDetailV2>";
        }

        private static void Deals(string deal)
        {
            // The first page lists the deal and the second page is empty, which ends the list.
            BuyQQ("/deal/queryDealListV2.xhtml", "<queryDealListV2><errorCode>0</errorCode><dealList><dealInfo><dealId>" + deal + "</dealId></dealInfo></dealList></queryDealListV2>",
                "<queryDealListV2><errorCode>0</errorCode><dealList></dealList></queryDealListV2>");
        }

        [Fact]
        public void DownloadSavesTheDealWaitingForShippingAsAnErpOrder()
        {
            string deal = NewCode("D", 12), sku = NewCode("A", 14);
            // A random 9-digit region id is seeded as province, city and district id alike, all
            // matching the deal's recvRegionId.
            int region = new Random().Next(100000000, 999999999);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            // The SKU is split into its first 11 characters as style, the next 2 as colour and the
            // 2 after that as size. Status 'A' is set on the row.
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            Exec("insert into um_province (provid, provname, shortname) values (@r, '广东省', '广东'); insert into um_city (cityid, provid, cityname, shortname) values (@r, @r, '深圳市', '深圳');"
                + " insert into um_district (distid, cityid, distname) values (@r, @r, '南山区')", "@r", region);
            Deals(deal);
            BuyQQ("/deal/queryDealDetailV2.xhtml", Deal(deal, sku, region));

            JobRun run = Run("BuyQQ", "Order", "Download");

            Ok(run);
            // The saved order is found through its CREFE property, which holds the deal id.
            DataTable order = Rows("select h.* from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @d", "@d", deal);
            string id = order.Rows[0]["ohtxnt"].ToString();
            // One line: the SKU, 2 pieces, and unit price 89 from itemPrice 8900.
            Assert.Equal(new object[] { sku, 2, 89m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            // SFROM holds the site BuyQQ, and CFROM holds PAIPAI.
            Assert.Equal(new object[] { "BuyQQ", "PAIPAI" }, Rows("select s.oivalu, c.oivalu from esordi s join esordi c on c.oitxnt = s.oitxnt and c.oiprop = 'CFROM' where s.oitxnt = @id and s.oiprop = 'SFROM'", "@id", id).Rows[0].ItemArray);
            // The deal list is asked only for deals waiting for shipping.
            Assert.Contains("dealState=STATE_WAIT_SHIPPING", Sent(run, "/deal/queryDealListV2.xhtml")[0]);
            Assert.Contains("dealId=" + deal, Sent(run, "/deal/queryDealDetailV2.xhtml").Single());
        }

        [Fact]
        public void DownloadSavesACashOnDeliveryDealWithoutPayTimeAsPaidWhenMade()
        {
            string deal = NewCode("D", 12), sku = NewCode("A", 14);
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            Deals(deal);
            // The pay type becomes cash on delivery and the pay time is emptied. Region 0 has no
            // seeded rows here.
            BuyQQ("/deal/queryDealDetailV2.xhtml", Deal(deal, sku, 0).Replace("<dealPayType>PAY_ONLINE</dealPayType><dealPayTime>2026-12-0110:05:00</dealPayTime>", "<dealPayType>PAY_ON_DELIVERY</dealPayType><dealPayTime></dealPayTime>"));

            JobRun run = Run("BuyQQ", "Order", "Download");

            Ok(run);
            // With no pay time, ohpdat is expected to equal the deal's creation time from
            // dealGenTime.
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), Scalar("select h.ohpdat from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @d", "@d", deal));
        }

        [Fact]
        public void DownloadLogsTheDealWhoseDetailTheMallRefuses()
        {
            string deal = NewCode("D", 12);
            Deals(deal);
            BuyQQ("/deal/queryDealDetailV2.xhtml", "<queryDealDetailV2><errorCode>3</errorCode><errorMessage>无此订单</errorMessage></queryDealDetailV2>");

            JobRun run = Run("BuyQQ", "Order", "Download");

            Ok(run);
            // The refusal is logged with the deal id, the message and the F flag, and no order is
            // saved for the deal.
            Assert.Contains("QQ网购调用API失败错误信息：" + deal + ":拉单错误无此订单|F", run.Log);
            Assert.Equal(0L, Scalar("select count(*) from esordi where oiprop = 'CREFE' and oivalu = @d", "@d", deal));
        }

        // An ERP order of a shop for the mall's order, with its status, express number and more properties (name, value, ...).
        private static string ErpOrder(string from, string deal, string status, string expressNo, params string[] props)
        {
            // Status and express number go on the header; the express number may be null.
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            // CFROM and CREFE are always added first. The extra props must come in name and value
            // pairs, since the loop reads props[i + 1].
            props = new[] { "CFROM", from, "CREFE", deal }.Concat(props).ToArray();
            for (int i = 0; i < props.Length; i += 2)
                Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, @p, @v)", "@id", id, "@p", props[i], "@v", props[i + 1]);
            return id;
        }

        [Fact]
        public void CompletedSignsTheDealShippedWithTheCourierAndNumber()
        {
            string deal = NewCode("D", 12);
            // Status Y with an express number. SLEND SFE names the courier, which is expected as
            // expressCompanyId 003shunfeng.
            string id = ErpOrder("PAIPAI", deal, "Y", "SF1234567890", "SFROM", "BUYQQ", "SLEND", "SFE");
            BuyQQ("/deal/signShipV2.xhtml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><signShipV2><errorCode>0</errorCode><errorMessage></errorMessage></signShipV2>");

            // Completed takes the ERP order id; the job finds the deal id through CREFE.
            JobRun run = Run("BuyQQ", "Order", "Completed", id);

            Ok(run);
            Assert.Contains("QQ网购Order Completed(" + id + ")执行成功!|", run.Log);
            string sent = Sent(run, "/deal/signShipV2.xhtml").Single();
            Assert.Contains("dealId=" + deal, sent);
            Assert.Contains("expressDealId=SF1234567890", sent);
            Assert.Contains("expressCompanyId=003shunfeng", sent);
        }

        // ---- TBCUN: the maker's SyncService (tmallsync) and Taobao's gateway ----

        private const string SyncHost = "127.0.0.1", SyncPath = "/UnionMallSync/tmallsync/SyncService.svc", Nick = "村淘示例品牌商家";

        /// <summary>
        /// One Random serves all trade and item ids in these tests.
        /// </summary>
        private static readonly Random Rnd = new Random();

        private static string NewTid()
        {
            // Nine random digits and a trailing 7. For example, 123456789 gives "1234567897".
            return Rnd.Next(100000000, 999999999).ToString() + "7";
        }

        /// <summary>
        /// The no-error head of a SyncService result: ErrMsg is nil and IsError is false. Answers
        /// that carry data put it after this.
        /// </summary>
        private const string Saved = "<a:ErrMsg i:nil=\"true\"/><a:IsError>false</a:IsError>";

        // The trades that SyncService lists (one page, then none) and its answer to the shipping call.
        private static void TradesAndSendGoods(params string[] tids)
        {
            // GetTrades answers one page of TradeOrder entries and then an empty Orders list.
            // SendGoodsTop answers with an empty result.
            Answer(SyncHost, SyncPath, "GetTrades", SyncResult("GetTrades", "<a:Orders>" + string.Concat(tids.Select(t => "<a:TradeOrder><a:Tid>" + t + "</a:Tid></a:TradeOrder>")) + "</a:Orders>"),
                SyncResult("GetTrades", "<a:Orders/>"));
            Answer(SyncHost, SyncPath, "SendGoodsTop", Soap("<SendGoodsTopResponse xmlns=\"http://tempuri.org/\"><SendGoodsTopResult/></SendGoodsTopResponse>"));
        }

        [Fact]
        public void TBCUNDownloadSavesThePendingTradeAndHandsBackTheOrder()
        {
            string tid = NewTid(), sku = NewCode("A", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            // The trade waits for the seller to ship: 2 pieces at 178.00 plus 10.00 freight,
            // 188.00 in all, for the seeded SKU.
            string trade = "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\",\"buyer_nick\":\"buyer\",\"buyer_email\":\"cun@example.com\","
                + "\"created\":\"2026-12-01 10:00:00\",\"pay_time\":\"2026-12-01 10:05:00\",\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\",\"receiver_name\":\"张三\",\"receiver_state\":\"浙江省\","
                + "\"receiver_city\":\"杭州市\",\"receiver_district\":\"西湖区\",\"receiver_address\":\"某村1号\",\"receiver_mobile\":\"13800000000\","
                + "\"orders\":{\"order\":[{\"num\":2,\"title\":\"T恤\",\"payment\":\"178.00\",\"divide_order_fee\":\"178.00\",\"outer_sku_id\":\"" + sku + "\",\"status\":\"WAIT_SELLER_SEND_GOODS\"}]}}}}";
            // The first GetProcessOrders lists the tid, and the second lists none.
            Answer(SyncHost, SyncPath, "GetProcessOrders", SyncResult("GetProcessOrders", "<a:GetProcessOrdersResponse><a:Tid>" + tid + "</a:Tid></a:GetProcessOrdersResponse>"), SyncResult("GetProcessOrders", ""));
            // SecurityElement.Escape turns the JSON's quotes and any <, > or & into XML entities,
            // so the JSON can sit as the text of a:Result.
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>" + SecurityElement.Escape(trade) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run("TBCUN", "Order", "Download");

            Ok(run);
            DataTable order = Rows("select h.ohtxnt, h.ohtamt from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @tid"
                + " join esordi f on f.oitxnt = h.ohtxnt and f.oiprop = 'CFROM' and f.oivalu = 'TBCUN'", "@tid", tid);
            // Single means exactly one TBCUN order holds the tid.
            string id = order.Rows.Cast<DataRow>().Single()["ohtxnt"].ToString();
            Assert.Equal(new object[] { sku, 2 }, Rows("select odskun, odquty from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Contains(Nick, Body(run, "GetProcessOrders"));
            // The new ERP order id is handed back to SyncService as <eid>, and the shop nick goes
            // in the request.
            Assert.Contains("<eid>" + id + "</eid>", Body(run, "SaveProcessOrder"));
        }

        [Fact]
        public void TBCUNCompletedSendsTheExpressNumberOfTheShippedOrder()
        {
            string tid = NewTid();
            string id = ErpOrder("TBCUN", tid, "Y", "SF1234567890", "SLEND", "SFE");
            TradesAndSendGoods();

            JobRun run = Run("TBCUN", "Order", "Completed", id);

            Ok(run);
            Assert.Contains("TBCUNOrder Completed(" + id + ")执行成功!|", run.Log);
            string body = Body(run, "SendGoodsTop");
            Assert.Contains(">SF1234567890<", body);
            // The SendGoodsTop body carries the express number, the tid and the shop nick as
            // element text.
            Assert.Contains(">" + tid + "<", body);
            Assert.Contains(">" + Nick + "<", body);
        }

        [Fact]
        public void TBCUNCompletedDoesNotShipAnExchangeOrder()
        {
            // The RORDR property with value X1 makes the job log it and make no remote call at
            // all.
            string id = ErpOrder("TBCUN", NewTid(), "Y", "SF1234567890", "SLEND", "SFE", "RORDR", "X1");

            JobRun run = Run("TBCUN", "Order", "Completed", id);

            Ok(run);
            Assert.Contains("退换货单不执行发货:X1|", run.Log);
            Assert.Empty(run.Calls);
        }

        [Fact]
        public void TBCUNReCompletedShipsOnlyTheShippedOrdersWithAnExpressNumber()
        {
            string tid = NewTid(), waiting = NewTid();
            ErpOrder("TBCUN", tid, "Y", "EMS123456789", "SLEND", "EMS");
            // The second order has status V and no express number. GetTrades lists both tids, but
            // only the first is shipped.
            ErpOrder("TBCUN", waiting, "V", "", "SLEND", "EMS");
            TradesAndSendGoods(tid, waiting);

            JobRun run = Run("TBCUN", "Order", "ReCompleted", "x");

            Ok(run);
            // The log reports 2 orders scanned.
            Assert.Contains("开始扫描订单,共:2|", run.Log);
            Assert.Contains(">" + tid + "<", Body(run, "SendGoodsTop"));
            Assert.DoesNotContain(waiting, Body(run, "SendGoodsTop"));
        }

        [Fact]
        public void TBCUNDownLoadTradeDetailNewOnlyReportsATradeAlreadySaved()
        {
            string tid = NewTid();
            // An ERP order already exists for the tid, with status P and no express number.
            string id = ErpOrder("TBCUN", tid, "P", null);
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run("TBCUN", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            // The trade is not fetched again. The existing order's id and status are reported to
            // SyncService instead.
            Assert.Empty(run.CallsTo("GetOrderDetail"));
            string body = Body(run, "SaveProcessOrder");
            Assert.Contains("<eid>" + id + "</eid>", body);
            Assert.Contains("<estatus>P</estatus>", body);
        }

        [Fact]
        public void TBCUNDownLoadTradeDetailNewLeavesTheMarkClearedWhenTheHeldOrdersAmountIsNotWhatWasPaid()
        {
            string tid = NewTid(), sku = NewCode("A", 14);
            string id = ErpOrder("TBCUN", tid, "B", null);
            // The trade pays 188.00, but its order line has no divide_order_fee and the trade has
            // no receiver fields.
            string trade = "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":" + tid + ",\"status\":\"WAIT_SELLER_SEND_GOODS\",\"type\":\"fixed\",\"buyer_nick\":\"buyer\",\"created\":\"2026-12-01 10:00:00\","
                + "\"pay_time\":\"2026-12-01 10:05:00\",\"payment\":\"188.00\",\"post_fee\":\"10.00\",\"cod_fee\":\"0.00\",\"orders\":{\"order\":[{\"num\":2,\"title\":\"T恤\",\"payment\":\"178.00\",\"outer_sku_id\":\"" + sku + "\"}]}}}}";
            Answer(SyncHost, SyncPath, "GetOrderDetail", SyncResult("GetOrderDetail", Saved + "<a:Result>" + SecurityElement.Escape(trade) + "</a:Result>"));
            Answer(SyncHost, SyncPath, "SaveProcessOrder", SyncResult("SaveProcessOrder", Saved));

            JobRun run = Run("TBCUN", "Order", "DownLoadTradeDetailNew", tid);

            Ok(run);
            // The order holds no amount of the 188.00 paid: the trade's mark is cleared, and stays so.
            Assert.Single(run.CallsTo("SaveProcessOrder"));
            Assert.DoesNotContain(id, Body(run, "SaveProcessOrder"));
        }

        [Fact]
        public void TBCUNRefundOrderMarkSavesTheRefundsAskedForAndAgreed()
        {
            string asked = NewTid(), agreed = NewTid();
            // refunds builds one GetRefunds page holding one refund of a trade with the given
            // status. Its refund_id is 66 followed by the tid.
            Func<string, string, string> refunds = (tid, status) => SyncResult("GetRefunds", Saved + "<a:RefundOrders><a:RefundOrder><a:Response>"
                + "{\"refund_get_response\":{\"refund\":{\"refund_id\":66" + tid + ",\"tid\":" + tid + ",\"title\":\"T恤\",\"status\":\"" + status + "\"}}}</a:Response></a:RefundOrder></a:RefundOrders>");
            string none = SyncResult("GetRefunds", Saved + "<a:RefundOrders/>");
            // Answers in turn: the refund awaiting agreement, an empty page, the agreed refund,
            // then another empty page.
            Answer(SyncHost, SyncPath, "GetRefunds", refunds(asked, "WAIT_SELLER_AGREE"), none, refunds(agreed, "WAIT_BUYER_RETURN_GOODS"), none);

            JobRun run = Run("TBCUN", "Order", "RefundOrderMark");

            Ok(run);
            // The refund waiting for the seller is saved with type R. The one waiting for goods
            // back is saved with type L and its refund id.
            Assert.Equal("R", Scalar("select logtype from um_refundorder where site = 'TBCUN' and tradeid = @t", "@t", asked));
            Assert.Equal("66" + agreed, Scalar("select refundid from um_refundorder where site = 'TBCUN' and tradeid = @t and logtype = 'L'", "@t", agreed));
            Assert.Contains(Nick, Body(run, "GetRefunds"));
        }

        // Taobao's open platform: its JSON answers to an API, in turn.
        private static void Top(string api, params string[] json)
        {
            // Gateway calls are all on /router/rest and are filed under the API name as their
            // method.
            Answer("gw.api.taobao.com", "/router/rest", api, json);
        }

        // The item of a style as the SyncService's GetItem gives it: the mall's item JSON.
        private static tmallsync.GetItemResponse StoredItem(string itemJson)
        {
            // The item JSON is wrapped in item_get_response, as the job reads the stored item.
            return new tmallsync.GetItemResponse { ItemResponse = "{\"item_get_response\":{\"item\":" + itemJson + "}}" };
        }

        // A style of the shop, 10 of its SKU 0102 in stock, its item known to the ERP by its mall id.
        private static long CunItem(string style)
        {
            // Multiplying by 100L makes the product a long, since 999999999 × 100 is past int
            // range. The id always ends in 63; for example, 123456789 gives 12345678963.
            long iid = Rnd.Next(100000000, 999999999) * 100L + 63;
            // The unskun row maps the style to the item id under a fresh NewID key. It names SKU
            // 0101, while the stock row below is for 0102.
            Exec("insert into unskun (uksite, ukusku, ukusty, ukgsku, ukgsty, ukunum) values ('TBCUN', @k, @i, @g, @s, '0')",
                "@k", NewID("K"), "@i", iid.ToString(), "@g", style + "0101", "@s", style);
            Exec("insert into um_skun (skun, style, colrid, sizeid, onhand) values (@k, @s, '01', '02', 10)", "@k", style + "0102", "@s", style);
            return iid;
        }

        [Fact]
        public void TBCUNDownloadSkuKeepsTheMallIdsOfTheShopsItemsAndTheirSkus()
        {
            string style = NewCode("S", 10);
            // A long, as in CunItem, but ending in 00.
            long iid = Rnd.Next(100000000, 999999999) * 100L;
            // One stored item, in stock at the mall, created now, with one SKU whose mall sku_id
            // is 5.
            Sync("GetItems", new tmallsync.GetItemsResponse { Count = 1, Items = new[] { StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"instock\",\"created\":\""
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"skus\":{\"sku\":[{\"outer_id\":\"" + style + "0101\",\"sku_id\":5}]}}") } });

            JobRun run = Run("TBCUN", "Product", "DownloadSku");

            Ok(run);
            // The item is kept under site TBCUN by its style, with the num_iid as ukusku and
            // ukunum 1.
            Assert.Equal(new object[] { iid.ToString(), "1" }, Rows("select ukusku, ukunum from unskun where uksite = 'TBCUN' and ukgsku = @s", "@s", style).Rows[0].ItemArray);
            // Each SKU is kept under site 63 with the style, the item id and its sku_id.
            Assert.Equal(new object[] { style, iid.ToString(), "5", "1" }, Rows("select ukgsty, ukusty, ukusku, ukunum from unskun where uksite = '63' and ukgsku = @k", "@k", style + "0101").Rows[0].ItemArray);
            Assert.Contains(Nick, Body(run, "GetItems"));
        }

        [Fact]
        public void TBCUNUpdateOnhandOfASkuSendsItsStockLessWhatTheShopHoldsBack()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = CunItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"}]}}"));
            // The shop holds back 2 of the SKU.
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\",\"with_hold_quantity\":2}]}}}");
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("TBCUN", "Product", "UpdateOnhand", sku);

            Ok(run);
            string body = Body(run, "taobao.item.quantity.update");
            // 10 on hand, less the buffer of 3 that the job keeps and the 2 the shop holds back.
            Assert.Contains("quantity=5", body);
            Assert.Contains("outer_id=" + sku, body);
            Assert.Contains("num_iid=" + iid, body);
            // The 5 sent is logged on channel 63 with status Y.
            Assert.Equal(new object[] { 5, "Y" }, Rows("select qty, status from um_invylog where channel = 63 and skun = @k", "@k", sku).Rows[0].ItemArray);
        }

        [Fact]
        public void TBCUNUpdateOnhandOfAStyleLogsTheSkusOfAnItemUnderAudit()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = CunItem(style);
            // The item lists 0102 and 0103. Only 0102 has a stock row.
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"},{\"outer_id\":\"" + style + "0103\"}]}}"));
            Top("taobao.skus.custom.get", "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[]}}}");
            // The gateway refuses the quantity update with the sub code for an item under audit.
            Top("taobao.item.quantity.update", "{\"error_response\":{\"code\":15,\"msg\":\"Remote service error\",\"sub_code\":\"isv.invalid-permission:item-update-audit-ongoing-cuntao\",\"sub_msg\":\"审核中\"}}");

            JobRun run = Run("TBCUN", "Product", "UpdateOnhand", style);

            Ok(run);
            // The refusal is logged as not on sale or under audit, with flag F.
            Assert.Contains(sku + "产品未上架或者审核中|F", run.Log);
            // The last stock line for 0102 shows 7: 10 on hand less the buffer of 3, with nothing
            // held back because the custom SKU list is empty.
            Assert.Contains("库存更新成功 更新为" + sku + "|7|", run.Log.Last(l => l.StartsWith("库存更新成功")));
            // 0103 has no stock row and is logged with quantity 0 and status F.
            Assert.Equal(new object[] { 0, "F" }, Rows("select qty, status from um_invylog where channel = 63 and skun = @k", "@k", style + "0103").Rows[0].ItemArray);
        }

        [Fact]
        public void TBCUNUpdateOnhandOfAStyleGoesOnToTheNextSkuWhenTheWithheldQuantityCannotBeRead()
        {
            string style = NewCode("S", 10), sku = style + "0102";
            long iid = CunItem(style);
            Sync("GetItem", StoredItem("{\"num_iid\":" + iid + ",\"outer_id\":\"" + style + "\",\"approve_status\":\"onsale\",\"skus\":{\"sku\":[{\"outer_id\":\"" + sku + "\"},{\"outer_id\":\"" + style + "0103\"}]}}"));
            // The first skus.custom.get is refused for the call limit, and the second answers an
            // empty list.
            Top("taobao.skus.custom.get", "{\"error_response\":{\"code\":7,\"msg\":\"App Call Limited\",\"sub_code\":\"accesscontrol.limited-by-app-access-count\",\"sub_msg\":\"调用频率超限\"}}",
                "{\"skus_custom_get_response\":{\"skus\":{\"sku\":[]}}}");
            Top("taobao.item.quantity.update", "{\"item_quantity_update_response\":{\"item\":{\"num_iid\":" + iid + "}}}");

            JobRun run = Run("TBCUN", "Product", "UpdateOnhand", style);

            Ok(run);
            Assert.Contains("outer_id=" + style + "0103", Body(run, "taobao.item.quantity.update"));
            // Only one quantity update is made, and it is for 0103. 0102, whose withheld quantity
            // could not be read, is not sent.
            Assert.Single(run.CallsTo("taobao.item.quantity.update"));
            // Its log line still shows 7 and carries N.
            Assert.Contains(run.Log, l => l.StartsWith("库存更新成功 更新为" + sku + "|7|") && l.Contains("|N;"));
        }
    }
}
