using System;
using UnionMallBll;
using UnionMallSync.YahooMall;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // Yahoo's order job on the database stand-in: the cleanup before the download.
    public class MomoSuperMallOrderTests
    {
        [Fact]
        public void YahooCleanupForgetsTheCodesOfOrdersNotSavedSoTheyAreDownloadedAgain()
        {
            // Codes of an ERP order with no lines (its save failed) are forgotten; codes of a saved
            // order, and another mall's codes, stay and still count as downloaded.
            string failed = NewCode("TW"), saved = NewCode("TW"), other = NewCode("TW");
            string failedCode = NewCode("Y"), savedCode = NewCode("Y"), otherCode = NewCode("M");
            Exec("insert into um_suborder (eshopid, dealcode, subcode, site) values (@f, @fc, @fc, 'Yahoo'), (@s, @sc, @sc, 'Yahoo'), (@o, @oc, @oc, 'MOMO')",
                "@f", failed, "@fc", failedCode, "@s", saved, "@sc", savedCode, "@o", other, "@oc", otherCode);
            Exec("insert into esordd (odtxnt, odskun) values (@s, 'SKU')", "@s", saved);

            new YahooMallOrder().dealWithErrorOrder();

            // CheckOrderSubCodeDownload is true while a code is still to be downloaded.
            Assert.True(UMOrderBLL.Instance.CheckOrderSubCodeDownload(YahooMallSetting.Order_MALL_ID, failedCode));
            Assert.False(UMOrderBLL.Instance.CheckOrderSubCodeDownload(YahooMallSetting.Order_MALL_ID, savedCode));
            Assert.False(UMOrderBLL.Instance.CheckOrderSubCodeDownload("MOMO", otherCode));
        }
    }
}
