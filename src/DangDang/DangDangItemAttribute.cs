/*
 * Describes one colour-and-size variant of a Dangdang item, with its stock count, its price kept
 * as text, an outer item id and the owning item id. The constructor's parameters come in a
 * different order from the fields: Quentity fills stockCount, SkunID fills outerItemID, and both
 * series values come after ColorID.
 */
namespace UnionMallSync.DangDang
{
    /// <summary>
    /// 属性类3
    /// </summary>
    public class DangDangItemAttribute
    {
        public string colorSeries;
        public string colrName;
        public string colrID;
        public string sizeSeries;
        public string sizeName;
        public long stockCount;
        public string unitePrice;
        public string outerItemID;
        public string itemID;
        public DangDangItemAttribute() { }
        public DangDangItemAttribute(string ColorName, string SizeName, long Quentity, string Price, string SkunID, string ColorID
            , string ColorSeries,string SizeSeries,string ItemID)
        {
            this.colorSeries = ColorSeries;
            this.colrID = ColorID;
            this.colrName = ColorName;
            this.sizeSeries = SizeSeries;
            this.sizeName = SizeName;
            this.stockCount = Quentity;
            this.unitePrice = Price;
            this.outerItemID = SkunID;
            this.itemID = ItemID;
        }
    }
}
