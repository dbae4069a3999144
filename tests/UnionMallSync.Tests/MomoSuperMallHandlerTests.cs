using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnionMallSync.Eshop;
using UnionMallSync.MOMO;
using UnionMallSync.YahooMall;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // The MOMO, Yahoo and web shop (Eshop) handlers on the database stand-in, with the malls' servers
    // out of reach: only the rules that need no answer from them (on/off sale and SKU lists kept for
    // the mall, property values, colour families, the signing of requests, the stock job of a style
    // not listed, the web shop's copy from its cloud database: appSettings DataAzure, the same
    // stand-in here).
    public class MomoSuperMallHandlerTests
    {
        private readonly List<ProcessArgs> logged = new List<ProcessArgs>();

        private void OnLog(object sender, ProcessArgs e) { logged.Add(e); }

        private static void AddSku(string site, string sku, string prodid, string mallSku, string state)
        {
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values (@site, @sku, @sty, @usku, @prod, @num)",
                "@site", site, "@sku", sku, "@sty", sku.Substring(0, 11), "@usku", mallSku, "@prod", prodid, "@num", state);
        }

        private static string State(string sku)
        {
            return Convert.ToString(Scalar("select ukunum from unskun where ukgsku = @sku", "@sku", sku));
        }

        [Fact]
        public void MomoOnAndOffSaleMoveOnlyTheProductsRowsInTheOtherState()
        {
            // ShangJia puts the mall product's off-sale rows (1) on sale (0), XiaJia the reverse;
            // deleted rows (X) and other products stay as they are; each call reports success.
            string prod = NewCode("P"), other = NewCode("P");
            string off = NewCode("S") + "0101", gone = NewCode("S") + "0102", elsewhere = NewCode("S") + "0103";
            AddSku("MOMO", off, prod, "", "1");
            AddSku("MOMO", gone, prod, "", "X");
            AddSku("MOMO", elsewhere, other, "", "1");
            List<string> errs = new List<string>(), stats = new List<string>(), proms = new List<string>();
            MOMOProduct product = new MOMOProduct();

            product.ShangJia(prod, ref errs, ref stats, ref proms);
            Assert.Equal(new[] { "0", "X", "1" }, new[] { State(off), State(gone), State(elsewhere) });

            product.XiaJia(prod, ref errs, ref stats, ref proms);
            Assert.Equal(new[] { "1", "X", "1" }, new[] { State(off), State(gone), State(elsewhere) });
            Assert.Equal(new[] { prod, prod }, proms);
            Assert.Equal(new[] { "成功", "成功" }, stats);
        }

        [Fact]
        public void MomoSkuListOfAProductGivesTheMallCodeElseTheErpSkuAndLeavesDeletedRowsOut()
        {
            string prod = NewCode("P");
            string withCode = NewCode("S") + "0101", withoutCode = NewCode("S") + "0102", deleted = NewCode("S") + "0103";
            AddSku("MOMO", withCode, prod, "M-1", "0");
            AddSku("MOMO", withoutCode, prod, "", "1");
            AddSku("MOMO", deleted, prod, "M-3", "X");

            List<string> skus = new MOMOProduct().getSkuFromMOMOID(prod);

            Assert.Equal(new[] { "M-1", withoutCode }.OrderBy(s => s), skus.OrderBy(s => s));
            Assert.Empty(new MOMOProduct().getSkuFromMOMOID(NewCode("P")));
        }

        [Fact]
        public void StylePropertiesBecomeOneMomoPropertyPerIdAndYahooAttributesWithoutTheColour()
        {
            // MOMO: the option ids of one property id are joined with tabs. Yahoo: every value but
            // the colour's is an attribute; '*' leaves the name, 生 the value, 適穿性別 reads 適用性別.
            string style = NewCode("S"), site = NewCode("SITE");
            Exec("insert into um_property (site, categoryid, propertyid, propertyname) values (@site, 'c', '11', '*材質'), (@site, 'c', '12', '顏色'), (@site, 'c', '13', '適穿性別')", "@site", site);
            Exec("insert into um_propertyoption (site, categoryid, propertyid, optionid, name) values (@site, 'c', '11', 'a', '棉'), (@site, 'c', '11', 'b', '麻'), (@site, 'c', '12', 'r', '紅'), (@site, 'c', '13', 'w', '女生')", "@site", site);
            Exec("insert into um_styleproperty (site, styleid, propertyid, optionid) values (@site, @s, '11', 'a'), (@site, @s, '11', 'b'), (@site, @s, '12', 'r'), (@site, @s, '13', 'w')", "@site", site, "@s", style);

            List<MOMOAPI.Property> momo = new MOMOProduct().GetStyleAttributesShopee(style, "SC", site);
            Assert.Equal(new[] { "11:a\tb", "12:r", "13:w" }, momo.Select(p => p.indexNo + ":" + p.chosenItemNo));

            List<Attr1> yahoo = new YahooMallProduct().GetStyleAttributesYahoo(style, "SC", site);
            Assert.Equal(new[] { "材質=棉", "材質=麻", "適用性別=女" }, yahoo.Select(a => a.name + "=" + string.Join(",", a.values)));
        }

        [Fact]
        public void ColourNamesMapToTheMallsFamiliesCompoundNamesFirst()
        {
            MOMOProduct momo = new MOMOProduct();
            Assert.Equal("16", momo.getMOMOColorID("肤裸色"));
            Assert.Equal("9", momo.getMOMOColorID("浅肤"));
            Assert.Equal("6", momo.getMOMOColorID("杏米"));
            Assert.Equal("1", momo.getMOMOColorID("米色"));
            Assert.Equal("7", momo.getMOMOColorID("未知"));

            YahooMallProduct yahoo = new YahooMallProduct();
            Assert.Equal("桃紅色系", yahoo.CheckColorAttr("桃红"));
            Assert.Equal("粉紅色系", yahoo.CheckColorAttr("粉红"));
            Assert.Equal("紅色系", yahoo.CheckColorAttr("大红"));
            Assert.Equal("黑色系", yahoo.CheckColorAttr("未知"));
        }

        [Fact]
        public void YahooRequestsAreAesCipheredAndSignedWithHmacSha512OfTimeTokenSaltAndCipher()
        {
            string key = YahooMallSetting.KeyValue, iv = YahooMallSetting.KeyIV, token = YahooMallSetting.Token, salt = YahooMallSetting.SaltKey;
            try
            {
                YahooMallSetting.KeyValue = Convert.ToBase64String(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());
                YahooMallSetting.KeyIV = Convert.ToBase64String(Enumerable.Range(1, 16).Select(i => (byte)(i * 3)).ToArray());
                YahooMallSetting.Token = "tok";
                YahooMallSetting.SaltKey = "salt";
                YahooMallAPI api = new YahooMallAPI();
                string json = "{\"OrderCode\":\"雅虎-1\"}";

                string cipher = api.getCipherText(json);
                Assert.NotEqual(json, cipher);
                Assert.Equal(json, api.getDecrypt(cipher));
                Assert.Equal("", api.getCipherText(""));

                byte[] mac = new HMACSHA512(Encoding.UTF8.GetBytes(YahooMallSetting.KeyValue)).ComputeHash(Encoding.UTF8.GetBytes("1700000000toksalt" + cipher));
                Assert.Equal(BitConverter.ToString(mac).Replace("-", ""), api.getSignature(cipher, 1700000000));
            }
            finally
            {
                YahooMallSetting.KeyValue = key; YahooMallSetting.KeyIV = iv; YahooMallSetting.Token = token; YahooMallSetting.SaltKey = salt;
            }
        }

        [Fact]
        public void YahooStockJobOfAStyleNotListedSendsNothingAndLogsTheStyleAsUnchanged()
        {
            // No unskun row of the style on YahooMall: no SKU is asked about, the style's log row says
            // the stock agrees; a code neither 11 nor 15 long is not handled at all.
            string style = NewCode("Y");
            YahooMallProduct product = new YahooMallProduct();

            Assert.True(product.HandleRequest(Guid.NewGuid(), "YahooMall", "Product", "UpdateOnhand", style, OnLog));
            Assert.Contains(logged, l => l.ProcessMessage == YahooMallSetting.UNION_MALL_NAME + ":" + style + "更新库存结束" && l.Status == "Y");
            Assert.Equal("库存与yahoo后台一致,不更新", Scalar("select message from um_invylog where skun = @s and channel = @c", "@s", style, "@c", YahooMallSetting.UNION_MALL_CHANNELID));

            string shortCode = NewCode("Y").Substring(0, 9);
            Assert.True(product.HandleRequest(Guid.NewGuid(), "YahooMall", "Product", "UpdateOnhand", shortCode, OnLog));
            Assert.Equal(0L, Convert.ToInt64(Scalar("select count(*) from um_invylog where skun = @s", "@s", shortCode)));
        }

        [Fact]
        public void EshopDownloadFinishesRequestedOrdersAndLogsStoredMarketOrdersOnce()
        {
            // An order a user asked for, already stored: nothing is copied twice and the request is
            // finished. A stored order of a fetched market is only logged in the cloud, once for its
            // status and payment.
            string market = NewCode("K"), requested = NewCode("GIO"), marketOrder = NewCode("GIO");
            Exec("insert into azure_market (ammakt) values (@m)", "@m", market);
            foreach (string id in new[] { requested, marketOrder })
            {
                Exec("insert into esordh (ohtxnt, ohstat, ohmakt, ohcdat) values (@id, 'V', @m, now())", "@id", id, "@m", market);
                Exec("insert into esordp (optxnt, opamnt, oppaym) values (@id, 99, 'ATM')", "@id", id);
            }
            Exec("insert into azure_userrequireorder (urtxnt) values (@id)", "@id", requested);

            EshopOrder order = new EshopOrder();
            Assert.True(order.HandleRequest(Guid.NewGuid(), "Eshop", "Order", "Download", "", OnLog));
            Assert.True(order.HandleRequest(Guid.NewGuid(), "Eshop", "Order", "Download", "", OnLog));

            Assert.DoesNotContain(logged, l => l.Status == "F");
            Assert.Contains(logged, l => l.ProcessMessage == "完成:" + requested);
            Assert.Equal(0L, Convert.ToInt64(Scalar("select count(*) from azure_userrequireorder where urtxnt = @id and urstat = 'N'", "@id", requested)));
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from esordh where ohtxnt = @id", "@id", requested)));
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from azure_downloadlog where orderid = @id and status = 'V' and ptyp = 'ATM'", "@id", marketOrder)));
        }
    }
}
