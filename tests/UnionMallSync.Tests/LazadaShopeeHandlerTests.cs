using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnionMallSync.AliExpress;
using UnionMallSync.Alibaba;
using UnionMallSync.LazadaNew;
using UnionMallSync.LazadaNew.Bean;
using UnionMallSync.Shopee;
using UnionMallSync.Wish;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // The Lazada, Shopee, AliExpress, Alibaba and Wish handlers on the database stand-in, with no
    // mall reachable: the signing and mapping rules their calls rest on and the paths that stop
    // before a mall is asked.
    public class LazadaShopeeHandlerTests
    {
        private readonly List<ProcessArgs> logged = new List<ProcessArgs>();

        private void OnLog(object sender, ProcessArgs e) { logged.Add(e); }

        [Fact]
        public void LazadaUploadStopsWithoutACategoryOrAnEnglishName()
        {
            LazadaNewProduct product = new LazadaNewProduct();
            string style = NewCode("L");
            // No category chosen for the style at all: the lookup throws.
            Assert.Throws<IndexOutOfRangeException>(() => product.UploadNewProduct("SG", style));

            string my = NewCode("C"), sg = NewCode("C"), name = "Dress " + my;
            Exec("insert into um_stylecategory (site, styleid, categoryid, categorytype) values ('LAZADA', @s, @c, 0)", "@s", style, "@c", my);
            Exec("insert into um_lazadacategory (market, categoryid, name) values ('MY', @c, @n)", "@c", my, "@n", name);

            // The MY category has no namesake in the SG tree.
            Response r = product.UploadNewProduct("SG", style);
            Assert.True(r.IsError);
            Assert.Equal("LAZADA上新款 " + style + " 没有选择category!", r.ErrMsg);

            // Mapped to SG, the style still has no English name, so nothing is sent.
            Exec("insert into um_lazadacategory (market, categoryid, name) values ('SG', @c, @n)", "@c", sg, "@n", name);
            r = product.UploadNewProduct("SG", style);
            Assert.True(r.IsError);
            Assert.Equal("LAZADA上新款" + style + "请填写EN名字", r.ErrMsg);
        }

        [Fact]
        public void LazadaProductPayloadCarriesOnlyFilledSkuFields()
        {
            Product pt = new Product();
            pt.primary_category = "1234";
            pt.uploadAttrs = new Dictionary<string, string> { { "name", "Tee & Co" } };
            Sku sku = new Sku { SellerSku = "S1", quantity = "5", price = "19.90", SalePrice = "15.00", SaleStartDate = "2024-01-01 00:00", SaleEndDate = "", MainImage = "http://img/1.jpg", Image3 = "http://img/3.jpg" };
            pt.skus = new List<Sku> { sku };

            // A new product: category, associated SKU, attributes; the sale price as special_*.
            string full = LazadaProduct.ProductXml(pt, "S0", true, true);
            Assert.Contains("<PrimaryCategory>1234</PrimaryCategory><AssociatedSku>S0</AssociatedSku><Attributes><name>Tee &amp; Co</name></Attributes>", full);
            Assert.Contains("<Sku><SellerSku>S1</SellerSku><quantity>5</quantity><price>19.90</price><special_price>15.00</special_price><special_from_date>2024-01-01 00:00</special_from_date><Images><Image>http://img/1.jpg</Image><Image>http://img/3.jpg</Image></Images></Sku>", full);

            // A price update: the SKUs alone, under the price update's field names.
            string price = LazadaProduct.ProductXml(pt, null, false, false);
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><Request><Product><Skus><Sku><SellerSku>S1</SellerSku><Quantity>5</Quantity><Price>19.90</Price><SalePrice>15.00</SalePrice><SaleStartDate>2024-01-01 00:00</SaleStartDate></Sku></Skus></Product></Request>", price);
        }

        [Fact]
        public void ShopeeStockUpdateOfAStyleNeverListedOnlyLogs()
        {
            string style = NewCode("P");
            Assert.True(new ShopeeProduct().HandleRequest(Guid.NewGuid(), "Shopee", "Product", "UpdateOnhand", style + "0203", OnLog));
            Assert.Contains(logged, l => l.ProcessMessage == "Shopee更新库存错误信息：Shopee 没有找到对应款" + style);
        }

        [Fact]
        public void ShopeeListingsAndBrandComeFromTheDatabase()
        {
            ShopeeProduct product = new ShopeeProduct();
            string style = NewCode("P");
            // A colour is listed once: the item id recorded for it is found again, any other is empty.
            Assert.Equal("", product.CheckStyleHaveUpload(style + "01"));
            product.InsertShopeeItem(style + "01", "778899");
            Assert.Equal("778899", product.CheckStyleHaveUpload(style + "01"));

            // The brand attribute: the category's brand property and its default option.
            string cate = NewCode("9");
            Exec("insert into um_property (site, categoryid, propertyid, propertyname) values ('Shopee', @c, '4321', 'Brand')", "@c", cate);
            Exec("insert into um_propertyoption (site, categoryid, propertyid, optionid, name, isdefault) values ('Shopee', @c, '4321', '1', 'Other', ''), ('Shopee', @c, '4321', '2', 'No Brand', 'Y')", "@c", cate);
            ShopeeProduct.attributes brand = product.ShopeeGetBranAttributes(cate);
            Assert.Equal(4321L, brand.attributes_id);
            Assert.Equal("No Brand", brand.value);
        }

        [Fact]
        public void WishStockUpdateNeedsAStyleOfElevenCharacters()
        {
            WishProduct product = new WishProduct();
            string style = NewCode("W");
            // A style without SKUs pushes nothing.
            Assert.True(product.HandleRequest(Guid.NewGuid(), "Wish", "Product", "UpdateOnhand", style, OnLog));
            Assert.Equal(new[] { "开始更新库存" + style, "结束更新库存" + style }, logged.Select(l => l.ProcessMessage).Where(m => m.EndsWith("库存" + style)));

            // A shorter id fails the queue row.
            logged.Clear();
            Assert.False(product.HandleRequest(Guid.NewGuid(), "Wish", "Product", "UpdateOnhand", "W123", OnLog));
            Assert.Contains(logged, l => l.Status == "F" && l.ProcessMessage.Contains("Substring"));
        }

        [Fact]
        public void AlibabaAlbumOfAStyleIsReadFromTheDatabaseFirst()
        {
            string style = NewCode("A");
            Exec("insert into um_productalbum (ppsite, ppstyl, pppath) values (@site, @s, '5566')", "@site", AlibabaSetting.UNION_MALL_ID, "@s", style);
            Assert.Equal("5566", new AlibabaProduct().GetalbumId(style));
        }

        [Fact]
        public void AliExpressSignIsHmacSha1OfPathAndSortedPairs()
        {
            Dictionary<string, string> ps = new Dictionary<string, string> { { "b", "1" }, { "access_token", "t" }, { "a", "2" } };
            Assert.Equal(Hmac("a2access_tokentb1"), AliExpressAPI.Instance.CreateSign(ps));
            Assert.Equal(Hmac("param2/1/x/api.y/123a2access_tokentb1"), AliExpressAPI.Instance.CreateSign("param2/1/x/api.y/123", ps));
        }

        [Fact]
        public void AliExpressReceiverAddressIsSavedUnderTheCitiesOfTheReceiversCountry()
        {
            // A row per city of the country's market that its country describes by name; the
            // postcode is cut at the dash and the country leads the address.
            string market = NewCode("M", 6);
            Guid key = Guid.NewGuid();
            Exec("insert into mfcity (mcmakt, mccity, mcname) values (@m, 11, 'Ruritania'), (@m, 12, 'Strelsau')", "@m", market);
            Exec("insert into mfcoun (cncoun, cnedes) values (@m, 'Ruritania')", "@m", market);
            JObject order = JObject.Parse("{\"receiver_state\":\"State\",\"receiver_city\":\"Town\",\"receiver_address\":\"1 Main St\",\"receiver_zip\":\"12345-678\"}");
            order["receiver_country"] = market;

            new AliExpressOrder().JstSaveOrderDetailAddress(order, "A1", key.ToString());

            DataTable rows = Rows("select locity, lozipc, loaddr from mfloca where lolkey = @k", "@k", key);
            Assert.Single(rows.Rows);
            Assert.Equal(new object[] { 11, "12345", market + " 1 Main St Town State " }, rows.Rows[0].ItemArray);
        }

        private static string Hmac(string text)
        {
            using (HMACSHA1 h = new HMACSHA1(Encoding.UTF8.GetBytes(AliExpressSetting.AppSecret)))
                return string.Concat(h.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
        }

        [Fact]
        public void AliExpressUploadTypeComesFromThePictureHeaderOrName()
        {
            Func<string, byte[]> head = s => Encoding.ASCII.GetBytes(s.PadRight(10, '\0'));
            Assert.Equal("image/gif", AliExpressAPI.FileItem.GetMimeType(head("GIF89a")));
            Assert.Equal("image/png", AliExpressAPI.FileItem.GetMimeType(head("\u0089PNG")));
            Assert.Equal("image/jpeg", AliExpressAPI.FileItem.GetMimeType(head("\u00ff\u00d8\u00ff\u00e0\0\u0010JFIF")));
            Assert.Equal("image/bmp", AliExpressAPI.FileItem.GetMimeType(head("BM")));
            // Shorter than ten bytes, or unknown: sent as plain bytes.
            Assert.Equal("application/octet-stream", AliExpressAPI.FileItem.GetMimeType(Encoding.ASCII.GetBytes("GIF89")));
            Assert.Equal("application/octet-stream", AliExpressAPI.FileItem.GetMimeType(head("%PDF-1.4")));

            Assert.Equal("image/jpeg", AliExpressAPI.FileItem.GetMimeType("A.JPEG"));
            Assert.Equal("image/png", AliExpressAPI.FileItem.GetMimeType("b.png"));
        }
    }
}
