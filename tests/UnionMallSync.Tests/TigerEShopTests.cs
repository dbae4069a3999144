/*
 * Tests the OrderManager singleton on ERP order ids, order properties and the process log, and the
 * picture sizes that ImageEit.ImageChange.Thumbnail gives. A mall order is tied to an ERP order
 * through two properties, CFROM (the mall) and CREFE (the mall's deal code), and GetGenedOrderID
 * looks orders up by that pair.
 */
using System;
using System.Drawing;
using System.IO;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The rules that the order jobs rest on in the maker's Tiger.EShop libraries (ERP order ids
    /// and order properties, on the ERP stand-in) and the picture sizes made by ImageEit.
    /// </summary>
    public class TigerEShopTests
    {
        [Fact]
        public void NewOrderIdIsMadeOncePerMallOrderAndFoundAgain()
        {
            // "T" plus 16 hex characters of a new Guid, so no order holds this deal code yet and
            // the lookup starts empty.
            string deal = NewID("T", 16);
            Assert.Equal(string.Empty, OrderManager.Instance.GetGenedOrderID("TESTMALL", deal));

            string id = OrderManager.Instance.GenNewUnionMallOrderID("TW");
            // The id is GIO followed by the code given.
            Assert.StartsWith("GIOTW", id);
            OrderDS.OrderHeaderDataTable header = OrderManager.Instance.GetDTOrderHeader(id);
            Assert.Equal(1, header.Count);
            // The new order's header starts with status B and has one bill.
            Assert.Equal("B", header[0].Status);
            Assert.Equal(1, OrderManager.Instance.GetDTBillWithOutMergeOrder(id).Count);

            OrderManager.Instance.SaveOrderPropertye(id, "CFROM", "TESTMALL");
            OrderManager.Instance.SaveOrderPropertye(id, "CREFE", deal);
            Assert.Equal(id, OrderManager.Instance.GetGenedOrderID("TESTMALL", deal));
            Assert.True(OrderManager.Instance.IsExists("TESTMALL", deal));
            // The same deal code of another mall is another order.
            Assert.Equal(string.Empty, OrderManager.Instance.GetGenedOrderID("OTHERMALL", deal));
            // Called without a code, it still gives an id of its own.
            Assert.NotEqual(id, OrderManager.Instance.GenNewUnionMallOrderID());

            // A cancelled order gives way to the order made again for the same mall order.
            OrderManager.Instance.UpdateOrderStatus("GIO", "TW", id, "X");
            string again = OrderManager.Instance.GenNewUnionMallOrderID("TW");
            OrderManager.Instance.SaveOrderPropertye(again, "CFROM", "TESTMALL");
            OrderManager.Instance.SaveOrderPropertye(again, "CREFE", deal);
            Assert.Equal(again, OrderManager.Instance.GetGenedOrderID("TESTMALL", deal));
        }

        [Fact]
        public void SavedOrderPropertiesAreReadBack()
        {
            string id = OrderManager.Instance.GenNewUnionMallOrderID();
            OrderManager.Instance.SaveOrderPropertye(id, "SLEND", "EMS");
            OrderManager.Instance.SaveOrderPropertye(id, "INVOC", "12");
            Assert.Equal("EMS", OrderManager.Instance.GetDTOrderProperty(id).FindByOrderIDKey(id, "SLEND").Value);

            // Saving again overwrites the value, also where it was read (and cached) before.
            OrderManager.Instance.SaveOrderPropertye(id, "SLEND", "SFE");
            OrderDS.OrderPropertyDataTable props = OrderManager.Instance.GetDTOrderProperty(id);
            // Two properties: SLEND was overwritten rather than added again, plus INVOC.
            Assert.Equal(2, props.Count);
            Assert.Equal("SFE", props.FindByOrderIDKey(id, "SLEND").Value);
            Assert.Equal("SFE", OrderManager.Instance.GetDTOrderProperty_NoCache(id).FindByOrderIDKey(id, "SLEND").Value);
            // CREFE was never saved for this order, so nothing is found.
            Assert.Null(props.FindByOrderIDKey(id, "CREFE"));
        }

        [Fact]
        public void SavedProcessLogIsReadBack()
        {
            string id = OrderManager.Instance.GenNewUnionMallOrderID();
            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", id, "remark one", "system", "Y");
            // The _system variant takes one more argument, -1. Both entries come back in the order
            // they were saved.
            OrderManager.Instance.SaveDTProcessLog_system("CN", "GIO", id, "remark two", "system", "N", -1);
            OrderDS.ProcessLogDataTable log = OrderManager.Instance.GetDTProcessLog("CN", "GIO", id);
            Assert.Equal(2, log.Count);
            Assert.Equal("remark one", log[0].Remark);
            Assert.Equal("N", log[1].Flag);
        }

        /// <summary>
        /// A 300 x 200 source is used. Note that the arguments run height then width. W with width
        /// 150 keeps the 3:2 ratio, so 150 x 100. H with height 50 gives 50 * 300 / 200 = 75 wide.
        /// WH fits within 100 x 100, so 100 x 200 * 100 / 300 ≈ 67.
        /// </summary>
        [Theory]
        [InlineData(ImageEit.ImageChange.ImgThumbnailType.Cut, 100, 100, 100, 100)]
        [InlineData(ImageEit.ImageChange.ImgThumbnailType.WHBB, 100, 100, 100, 100)]
        [InlineData(ImageEit.ImageChange.ImgThumbnailType.W, 0, 150, 150, 100)]
        [InlineData(ImageEit.ImageChange.ImgThumbnailType.H, 50, 0, 75, 50)]
        [InlineData(ImageEit.ImageChange.ImgThumbnailType.WH, 100, 100, 100, 67)]
        public void ThumbnailHasTheSizeOfItsType(ImageEit.ImageChange.ImgThumbnailType type, int height, int width, int expectWidth, int expectHeight)
        {
            // A fresh folder for each case, so parallel cases never share files.
            string dir = Path.Combine(Path.GetTempPath(), "thumb" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "src.jpg");
            string dst = Path.Combine(dir, "dst.jpg");
            using (Bitmap bmp = new Bitmap(300, 200))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.Red);
                bmp.Save(src, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            // The arguments run height before width, matching the InlineData columns.
            new ImageEit.ImageChange().Thumbnail(src, dst, height, width, 80, type);

            using (Image made = Image.FromFile(dst))
            {
                Assert.Equal(expectWidth, made.Width);
                Assert.Equal(expectHeight, made.Height);
            }
            Directory.Delete(dir, true);
        }
    }
}
