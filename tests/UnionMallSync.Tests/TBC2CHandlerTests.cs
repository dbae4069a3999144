using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Tiger.Common;
using UnionMallBll;
using UnionMallSync.TBC2C;
using UnionMallSync.TBCUN;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // The Taobao C2C handlers (TBC2C, TBCUN) on the database stand-in, with the mall's sync service
    // (tmallsync, a localhost endpoint in app.config) not running: only what needs no answer from it.
    public class TBC2CHandlerTests
    {
        private readonly List<ProcessArgs> logged = new List<ProcessArgs>();

        private void OnLog(object sender, ProcessArgs e) { logged.Add(e); }

        private List<string> Messages()
        {
            return logged.Where(l => !l.ProcessMessage.StartsWith("开始处理")).Select(l => l.ProcessMessage).ToList();
        }

        [Fact]
        public void TBCUNSkuStockUpdateIsAnErrorWhenTheMallCannotBeRead()
        {
            // No listing can be read for the style (no item id mapped, the search fails): nothing is
            // pushed, the run logs the style's stock update as failed and the queue row succeeds.
            string style = NewCode("T");
            TBCUNProduct product = new TBCUNProduct();

            Assert.True(product.HandleRequest(Guid.NewGuid(), "TBCUN", "Product", "UpdateOnhand", style + "0203", OnLog));
            Assert.Contains(logged, l => l.ProcessMessage == style + "在" + TBCUNSetting.UNION_MALL_NAME + "更新库存Error" && l.Status == "F");
        }

        [Fact]
        public void TBC2CCancelLeavesTheOrderOpenWhenTheMallCannotBeRead()
        {
            // A TBC2C order waiting for payment is closed only when the mall says Taobao closed the
            // trade; when the trade cannot be read the order stays open for the next run.
            string order = "GIO" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            Exec("insert into esordh (ohtxnt, ohstat) values (@o, 'B')", "@o", order);
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@o, 'CFROM', 'TBC2C'), (@o, 'CREFE', @t)", "@o", order, "@t", order.Substring(3));

            // Cancel() is overloaded, so a queue row can't name it without a parameter; the row
            // Cancel(order) does nothing but hands the handler the log listener.
            TBC2COrder handler = new TBC2COrder();
            Assert.True(handler.HandleRequest(Guid.NewGuid(), "TBC2C", "Order", "Cancel", order, OnLog));
            handler.Cancel();

            Assert.Equal("B", DBClient.GetScalar("select ohstat from esordh where ohtxnt = @o", new[] { new SqlParameter("@o", order) }, UMTools.tiger13eshopconn).ToString());
            Assert.Contains(logged, l => l.ProcessMessage == "TBC2C取消官网订单程序开始:" + order);
            Assert.Contains(logged, l => l.Status == "F");
        }

        [Fact]
        public void TBC2CPriceIsCheckedForTheStyleAndItsSplitStylesButNeverSent()
        {
            // The style's tag price differs from the EO price; split style A is barred from price
            // updates; split style B passes the check. None gets a price sent to the mall.
            string style = NewCode("T"), fakeA = NewCode("T"), fakeB = NewCode("T");
            Exec("insert into um_style (style, oriprice, eoprice) values (@s, 199, 99)", "@s", style);
            Exec("insert into um_style (style, oriprice, eoprice) values (@s, 199, 199)", "@s", fakeB);
            foreach (string fake in new[] { fakeA, fakeB })
                Exec("insert into um_splitstyle (site, fakestyle, sourcestyle) values ('TBC2C', @f, @s)", "@f", fake, "@s", style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'updateprice', 'Y')", "@s", fakeA);

            Assert.True(new TBC2CProduct().HandleRequest(Guid.NewGuid(), "TBC2C", "Product", "UpdatePrice", style, OnLog));
            Assert.Equal(new[] { "吊牌价有误,不能更新价格", "不能更新价格" }, Messages());
        }

        [Fact]
        public void TBC2CDescriptionTakesTheImagesOfTheUpdateImageColourElseOfTheDefaultColour()
        {
            string style = NewCode("T");
            Exec("insert into um_style (style, defaultcolr) values (@s, '02')", "@s", style);
            Exec("insert into um_stylelang (style, lang, styledesc) values (@s, 'CN', 'desc')", "@s", style);
            Exec("insert into um_styleimage (style, colr, seq, url) values (@s, '02', 1, 'http://img/02.jpg'), (@s, '05', 1, 'http://img/05.jpg')", "@s", style);
            TBC2CProduct product = new TBC2CProduct();

            string byDefault = product.GetHtml(style);
            Exec("insert into um_stylesetting (site, style, skey, svalue) values ('TBC2C', @s, 'UpdateImage', '05')", "@s", style);
            string bySetting = product.GetHtml(style);

            Assert.Contains("desc", byDefault);
            Assert.Contains("02.jpg", byDefault);
            Assert.DoesNotContain("05.jpg", byDefault);
            Assert.Contains("05.jpg", bySetting);
            Assert.DoesNotContain("02.jpg", bySetting);
        }

        [Fact]
        public void TBC2CImageServerPathsBecomeTheirWebUrls()
        {
            Assert.Equal("http://images.shop.example/productphoto/T01/a_1.jpg", new TBC2CProduct().ConvertUrl(@"\\imagesrv.example\productphoto\T01\a_1.jpg"));
        }
    }
}
