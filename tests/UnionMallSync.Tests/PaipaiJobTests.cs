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
            Answer("api.paipai.com", path, "_", bodies);
        }

        // The form fields that the open platform got on a path, one string a call.
        private static string[] Sent(JobRun run, string path)
        {
            return run.Calls.Where(c => (string)c["host"] == "api.paipai.com" && (string)c["path"] == path)
                .Select(c => Uri.UnescapeDataString(c["body"].ToString().Replace('+', ' '))).ToArray();
        }

        [Fact]
        public void GetCustomerCategorySavesTheShopCategories()
        {
            string id = NewCode("9", 8);
            Paipai("/shop/getShopCategoryList.xhtml", "try{getShopCategoryListSuccess({\"errorCode\":0,\"shopCategoryList\":[{\"categoryId\":\"" + id
                + "\",\"parentId\":0,\"desc\":\"男装 T恤\"}]});}catch(e1){try{getShopCategoryListFail(e1);}catch(e2){}}");

            JobRun run = Run("Paipai", "Category", "GetCustomerCategory");

            Assert.Equal("Y", run.Status);
            Assert.Equal(new object[] { "男装 T恤", 1, "0" }, Rows("select categoryname, categorytype, parentid from um_category where site = 'PAIPAI' and categoryid = @id", "@id", id).Rows[0].ItemArray);
        }

        [Fact]
        public void GetStandCategorySavesTheNavigationTreeUnderItsParents()
        {
            string top = NewCode("8", 8), leaf = NewCode("7", 8);
            Func<string, string, string, string> node = (nid, name, isClass) => "{\"errorCode\":0,\"errorMessage\":\"\",\"childList\":[{\"navigationId\":\"" + nid
                + "\",\"navigationName\":\"" + name + "\",\"isClass\":\"" + isClass + "\",\"navProp\":\"\"}]}";
            Paipai("/attr/getNavigationChildList.xhtml", node(top, "女装", "0"), node(leaf, "连衣裙", "1"));

            JobRun run = Run("Paipai", "Category", "GetStandCategory");

            Assert.Equal("Y", run.Status);
            string[] sent = Sent(run, "/attr/getNavigationChildList.xhtml");
            Assert.Contains("navigationId=500788", sent[0]);
            Assert.Contains("navigationId=" + top, sent[1]);
            DataTable saved = Rows("select categoryid, categoryname, parentid from um_category where site = 'PAIPAI' and categorytype = 0 and categoryid in (@a, @b) order by categoryname", "@a", top, "@b", leaf);
            Assert.Equal(new object[] { top, "女装", "500788" }, saved.Rows[0].ItemArray);
            Assert.Equal(new object[] { leaf, "连衣裙", top }, saved.Rows[1].ItemArray);
        }

        [Fact]
        public void PropertyDownLoadSavesTheAttributesAndOptionsOfTheStandardCategories()
        {
            string cat = NewCode("6", 8), attr = NewCode("A", 6);
            Exec("insert into um_category (site, categoryid, categoryname, categorytype) values ('PAIPAI', @c, '裤子', 0)", "@c", cat);
            Paipai("/attr/getAttributeList.xhtml", "{\"errorCode\":0,\"attrList\":[{\"attrId\":\"" + attr + "\",\"attrName\":\"材质\",\"necessary\":\"1\",\"saleAttr\":\"0\",\"useType\":\"UT_CHECKBOX\"}]}");
            Paipai("/attr/getAttrOptionList.xhtml", "{\"errorCode\":0,\"optionList\":[{\"optionId\":\"5\",\"optionValue\":\"棉\"}]}");

            JobRun run = Run("Paipai", "Property", "DownLoad");

            Assert.Equal("Y", run.Status);
            Assert.Equal("材质", Scalar("select propertyname from um_property where site = 'PAIPAI' and categoryid = @c and propertyid = @a", "@c", cat, "@a", attr));
            Assert.Equal("棉", Scalar("select name from um_propertyoption where site = 'PAIPAI' and categoryid = @c and propertyid = @a and optionid = '5'", "@c", cat, "@a", attr));
            Assert.Contains(Sent(run, "/attr/getAttrOptionList.xhtml"), f => f.Contains("classId=" + cat) && f.Contains("attrId=" + attr));
        }

        [Fact]
        public void DownloadbycatgReadsTheOptionsPastTheUinComplaint()
        {
            string cat = NewCode("5", 8), attr = NewCode("B", 6);
            Paipai("/attr/getAttributeList.xhtml", "{\"errorCode\":0,\"attrList\":[{\"attrId\":\"" + attr + "\",\"attrName\":\"颜色\",\"necessary\":\"0\",\"saleAttr\":\"1\",\"useType\":\"UT_RADIO\"}]}");
            // The mall's complaint about the uin field breaks its JSON; the job cuts it out.
            Paipai("/attr/getAttrOptionList.xhtml", "{\"errorCode\":0,\"errorMessage\":\"uin:[Invalidfieldvalueforfield\"uin\".];\",\"optionList\":[{\"optionId\":\"9\",\"optionValue\":\"红色\"}]}");

            JobRun run = Run("Paipai", "Property", "downloadbycatg", cat);

            Assert.Equal("Y", run.Status);
            Assert.Contains("classId=" + cat, Sent(run, "/attr/getAttributeList.xhtml").Single());
            Assert.Equal("红色", Scalar("select name from um_propertyoption where site = 'PAIPAI' and categoryid = @c and propertyid = @a and optionid = '9'", "@c", cat, "@a", attr));
        }

        // The seller's items of a state: the count, then the one page of items (local code, item code, state).
        private static void Items(params string[] items)
        {
            Paipai("/item/sellerSearchItemList.xhtml", "{\"errorCode\":\"0\",\"countTotal\":\"" + items.Length / 3 + "\"}",
                "{\"errorCode\":\"0\",\"itemList\":[" + string.Join(",", Enumerable.Range(0, items.Length / 3).Select(i =>
                    "{\"itemLocalCode\":\"" + items[i * 3] + "\",\"itemCode\":\"" + items[i * 3 + 1] + "\",\"itemState\":\"" + items[i * 3 + 2] + "\"}")) + "]}");
        }

        [Fact]
        public void OnSaleGetOnSaleInvySavesTheStockOfTheItemsForSale()
        {
            string style = NewCode("S", 11), sku = style + "0101";
            Exec("insert into um_onsaleinvy (channel, skuid, quantity, styleid, status) values ('2', @k, 9, '', 'Y')", "@k", NewCode("OLD"));
            Items("GIO-" + style, "P1", "IS_FOR_SALE", "GIO-" + NewCode("S"), "P2", "IS_IN_STORE");
            Paipai("/item/getItem.xhtml", "{\"errorCode\":\"0\",\"stockList\":[{\"stockLocalCode\":\"" + sku + "\",\"stockCount\":\"7\"}]}");

            JobRun run = Run("Paipai", "OnSale", "GetOnSaleInvy", "x");

            Assert.Equal("Y", run.Status);
            Assert.Contains("itemLocalCode=" + style, Sent(run, "/item/getItem.xhtml").Single());
            Assert.Equal(new object[] { sku, 7, "Y" }, Rows("select skuid, quantity, status from um_onsaleinvy where channel = '2'").Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void OnSaleGetOnsalesListFailsOnTheMallsErrorCode()
        {
            Paipai("/item/sellerSearchItemList.xhtml", "{\"errorCode\":\"17\",\"countTotal\":\"0\"}");

            JobRun run = Run("Paipai", "OnSale", "GetOnsalesList", "1");

            Assert.Equal("Y", run.Status);
            Assert.Contains("PAIPAI下载在售库存失败|F", run.Log);
            Assert.Contains("itemState=1", Sent(run, "/item/sellerSearchItemList.xhtml").Single());
        }

        // An ERP order of the Paipai shop for the deal, with its status, express number and courier.
        private static string ErpOrder(string deal, string status, string expressNo)
        {
            string id = NewCode("GIOCN", 12);
            Exec("insert into esordh (ohtxnt, ohstat, ohtinv) values (@id, @s, @e)", "@id", id, "@s", status, "@e", expressNo);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CFROM', 'PAIPAI'), (@id, 'CREFE', @d), (@id, 'SLEND', 'SFE')", "@id", id, "@d", deal);
            return id;
        }

        // A page of deals that the open platform lists, then none.
        private static void Deals(params string[] deals)
        {
            Paipai("/deal/sellerSearchDealList.xhtml", "<Response><errorCode>0</errorCode><dealList>" + string.Concat(deals.Select(d => "<dealInfo><dealCode>" + d
                + "</dealCode><buyerName>买家</buyerName><buyerUin>10001</buyerUin><freight>1000</freight><totalCash></totalCash><createTime>2026-12-01 10:00:00</createTime></dealInfo>"))
                + "</dealList></Response>", "<Response><errorCode>0</errorCode><dealList/></Response>");
        }

        // The detail of a deal in a state: one line of the SKU, two at 89.00, paid 168.00 with a 10.0 voucher.
        private static void Detail(string state, string sku)
        {
            Paipai("/deal/getDealDetail.xhtml", "<Response><errorCode>0</errorCode><buyerName>买家</buyerName><buyerUin>10001</buyerUin><freight>1000</freight>"
                + "<createTime>2026-12-01 10:00:00</createTime><dealState>" + state + "</dealState><buyerRemark>快点</buyerRemark><dealNote></dealNote>"
                + "<dealPayTypeDesc>微信支付</dealPayTypeDesc><payTime>2026-12-01 10:05:00</payTime><whoPayShippingfee>1</whoPayShippingfee>"
                + "<receiverAddress>广东省 深圳市 南山区 科技路1号</receiverAddress><receiverMobile>13800000000</receiverMobile><receiverName>张三</receiverName>"
                + "<receiverPhone></receiverPhone><receiverPostcode>518000</receiverPostcode><itemList><itemInfo><itemCode>I1</itemCode><stockLocalCode>" + sku
                + "</stockLocalCode><itemDealCount>2</itemDealCount><itemAdjustPrice>0</itemAdjustPrice><itemDealPrice>8900</itemDealPrice><itemDetailLink></itemDetailLink>"
                + "<itemName>T恤</itemName></itemInfo></itemList><comboInfo>使用了10.0元代金券</comboInfo><dealPayFeeTotal>16800</dealPayFeeTotal><couponFee></couponFee></Response>");
        }

        private const string Consign = "/deal/sellerConsignDealItem.xhtml";

        [Fact]
        public void DownloadSavesThePaidDealAsAnErpOrder()
        {
            string deal = NewCode("D", 12), sku = NewCode("A", 14);
            Exec("insert into um_style (style, oriprice) values (@s, 99)", "@s", sku.Substring(0, 11));
            Exec("insert into esskun (skskun, skstyl, skcolr, sksize, skstat) values (@k, @s, @c, @z, 'A')", "@k", sku, "@s", sku.Substring(0, 11), "@c", sku.Substring(11, 2), "@z", sku.Substring(13, 2));
            Deals(deal);
            Detail("DS_WAIT_SELLER_DELIVERY", sku);
            Paipai("/deal/sellerSignDealPreparing.xhtml", "<Response><errorCode>0</errorCode></Response>");

            JobRun run = Run("Paipai", "Order", "Download");

            Assert.Equal("Y", run.Status);
            DataTable order = Rows("select h.* from esordh h join esordi i on i.oitxnt = h.ohtxnt and i.oiprop = 'CREFE' and i.oivalu = @d", "@d", deal);
            string id = order.Rows[0]["ohtxnt"].ToString();
            Assert.Equal("10001@qq.com", order.Rows[0]["ohcust"]);
            Assert.Equal(178m, order.Rows[0]["ohtamt"]);
            Assert.Equal(new object[] { sku, 2, 89m }, Rows("select odskun, odquty, odfpri from esordd where odtxnt = @id", "@id", id).Rows[0].ItemArray);
            Assert.Equal("PAIPAI", Scalar("select oivalu from esordi where oitxnt = @id and oiprop = 'CFROM'", "@id", id));
            Assert.Contains("dealCode=" + deal, Sent(run, "/deal/sellerSignDealPreparing.xhtml").Single());
            Assert.Contains("dealState=DS_WAIT_BUYER_PAY", Sent(run, "/deal/sellerSearchDealList.xhtml").Last());
        }

        [Fact]
        public void CompletedLogsTheMallsRefusalOfADoubleShipmentAsFinal()
        {
            string id = ErpOrder(NewCode("D", 12), "Y", "SF1234567890");
            Paipai(Consign, "<Response><errorCode>2</errorCode><errorMessage>重复发货</errorMessage></Response>");

            JobRun run = Run("Paipai", "Order", "Completed", id);

            Assert.Equal("Y", run.Status);
            Assert.Contains("PaiPai发货出错(" + id + ") 错误信息：重复发货|F", run.Log);
            string sent = Sent(run, Consign).Single();
            Assert.Contains("logisticsCode=SF1234567890", sent);
            Assert.Contains("logisticsName=顺丰速运", sent);
        }

        [Fact]
        public void ClearSendGoodShipsTheDealsBeingPreparedThatHaveAnExpressNumber()
        {
            string deal = NewCode("D", 12);
            ErpOrder(deal, "Y", "SF1234567890");
            Deals(deal);
            Detail("DS_DEAL_SHIPPING_PREPARE", "X");
            Paipai(Consign, "<Response><errorCode>0</errorCode></Response>");

            JobRun run = Run("Paipai", "Order", "ClearSendGood");

            Assert.Equal("Y", run.Status);
            Assert.Contains("dealState=DS_DEAL_SHIPPING_PREPARE", Sent(run, "/deal/sellerSearchDealList.xhtml")[0]);
            Assert.Contains("dealCode=" + deal, Sent(run, Consign).Single());
        }

        [Fact]
        public void ReCompletedShipsTheShippedOrdersOfTheWaitingDeals()
        {
            string deal = NewCode("D", 12);
            string id = ErpOrder(deal, "Y", "SF1234567890");
            Deals(deal);
            Paipai(Consign, "<Response><errorCode>0</errorCode></Response>");

            JobRun run = Run("Paipai", "Order", "ReCompleted", "x");

            Assert.Equal("Y", run.Status);
            Assert.Contains("PaiPaiOrder Completed(" + id + ")执行成功!|", run.Log);
            Assert.Contains("dealCode=" + deal, Sent(run, Consign).Single());
            Assert.Contains("扫描交易关闭订单结束|", run.Log);
        }

        [Fact]
        public void CancelClosesTheWaitingOrderOfACancelledDeal()
        {
            string id = ErpOrder(NewCode("D", 12), "B", null);
            Detail("DS_DEAL_CANCELLED", "X");

            JobRun run = Run("Paipai", "Order", "Cancel");

            Assert.Equal("Y", run.Status);
            Assert.Equal("I", Scalar("select ohstat from esordh where ohtxnt = @id", "@id", id));
        }

        [Theory]
        [InlineData("SaveOrder", "")]
        [InlineData("Refund", "")]
        [InlineData("GotAPayment", "GIOCN1")]
        [InlineData("VerifyOrder", "GIOCN1")]
        public void OrderStepsPaipaiLacksFailTheRow(string method, string para)
        {
            JobRun run = Run("Paipai", "Order", method, para);

            Assert.Equal("F", run.Status);
            Assert.Contains(run.Log, l => l.Contains("not supported"));
            Assert.Empty(run.Calls);
        }
    }
}
