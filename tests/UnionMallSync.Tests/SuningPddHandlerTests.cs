using System;
using System.Data;
using UnionMallSync.DangDang;
using UnionMallSync.SuNing;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // The Suning, Dangdang, Yihaodian and PDD handlers on the database stand-in, with the malls'
    // servers out of reach: only the rules that need no answer from them (the SKU ids that a mall's
    // answer gives, the pictures of a description already sent to the mall).
    public class SuningPddHandlerTests
    {
        private static string Kept(string site, string sku)
        {
            DataTable dt = Rows("select ukusku, ukusty, ukunum from unskun where uksite = @site and ukgsku = @sku", "@site", site, "@sku", sku);
            return dt.Rows.Count == 0 ? null : dt.Rows[0]["ukusku"] + "/" + dt.Rows[0]["ukusty"] + "/" + dt.Rows[0]["ukunum"];
        }

        [Fact]
        public void DangdangAnswerToAnUploadKeepsEachSkusMallIdsOnSaleAndAnErrorAnswerNothing()
        {
            // Each SpecialItemInfo of the answer: outerItemID the ERP SKU, subItemID the mall's SKU,
            // under the itemID of the mall's item; kept on sale (0). The "- " of a pasted answer goes.
            string style = NewCode("D");
            string sku1 = style + "0101", sku2 = style + "0102", sku3 = style + "0103";
            string item = NewCode("I");
            string answer = "  <?xml version=\"1.0\" encoding=\"GBK\"?>\r\n- <ResultSet><Result><ItemsIDList><ItemIDInfo>"
                + "<itemID>" + item + "</itemID>"
                + "<SpecialItemInfo><outerItemID>" + sku1 + "</outerItemID><subItemID>S1</subItemID></SpecialItemInfo>"
                + "<SpecialItemInfo><outerItemID>" + sku2 + "</outerItemID><subItemID>S2</subItemID></SpecialItemInfo>"
                + "</ItemIDInfo></ItemsIDList></Result></ResultSet>";
            DangdangProduct product = new DangdangProduct();

            product.SaveUploadStyleXml(answer);
            product.SaveUploadStyleXml("<?xml version=\"1.0\"?><ResultSet><Error><operCode>1</operCode><outerItemID>" + sku3 + "</outerItemID></Error></ResultSet>");
            product.SaveUploadStyleXml("");

            Assert.Equal("S1/" + item + "/0", Kept("DANGDANG", sku1));
            Assert.Equal("S2/" + item + "/0", Kept("DANGDANG", sku2));
            Assert.Null(Kept("DANGDANG", sku3));
        }

        [Fact]
        public void DangdangAnswerToAnUpdatePutsAnOffSaleSkuBackOnSaleUnderTheNewIds()
        {
            string sku = NewCode("D") + "0101", item = NewCode("I");
            Exec("insert into unskun (uksite, ukgsku, ukgsty, ukusku, ukusty, ukunum) values ('DANGDANG', @sku, @sty, 'OLD', 'OLDITEM', 1)",
                "@sku", sku, "@sty", sku.Substring(0, 11));

            new DangdangProduct().SaveUpdateStyleXml("<?xml version=\"1.0\"?><ResultSet><Result><ItemsIDList><ItemIDInfo><itemID>" + item
                + "</itemID><SpecialItemInfo><outerItemID>" + sku + "</outerItemID><subItemID>NEW</subItemID></SpecialItemInfo></ItemIDInfo></ItemsIDList></Result></ResultSet>");

            Assert.Equal("NEW/" + item + "/0", Kept("DANGDANG", sku));
            Assert.Equal(1, Rows("select 1 from unskun where uksite = 'DANGDANG' and ukgsku = @sku", "@sku", sku).Rows.Count);
        }

        [Fact]
        public void SuningDescriptionLosesOtherMallsNamesAndTakesThePictureAddressesAlreadyGiven()
        {
            // A shop picture whose Suning address is kept (SN_getImagesrc) is replaced by it without
            // an upload, and stays registered (SN_insertUploadIamge); other pictures are left alone.
            string pic = "http://images.brandshop.example/materiel/BRD/CN/workpage/" + NewCode("P") + ".jpg";
            string given = "http://image.suning.example/" + NewCode("N") + ".jpg";
            Exec("insert into sn_uploadimage (giourl, snurl) values (@g, @s)", "@g", pic, "@s", given);
            string html = "<p>淘宝京东天猫凡客卓越同款</p><img src=\"" + pic + "\"/><img src=\"http://other.example/a.jpg\"/>";
            bool exists = false;

            string result = new SuNingSOPProduct().CheckHtml(html, ref exists);

            Assert.Equal("<p>同款</p><img src=\"" + given + "\"/><img src=\"http://other.example/a.jpg\"/>", result);
            Assert.False(exists);
            Assert.Equal(1, Rows("select 1 from sn_uploadimage where giourl = @g", "@g", pic).Rows.Count);

            bool untouched = true;
            Assert.Equal("<p>好</p>", new SuNingSOPProduct().CheckHtml("<p>淘宝好</p>", ref untouched));
            Assert.True(untouched);
        }
    }
}
