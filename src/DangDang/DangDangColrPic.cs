/*
 * Holds one colour-specific picture entry for a Dangdang item: the item id, colour id and colour
 * series, plus the colour name and picture name. The constructor stores colrName as
 * specialAttributeValue and picName as ItemPic.
 */
namespace UnionMallSync.DangDang
{
    /// <summary>
    /// 细节图片类7
    /// </summary>
   public   class DangDangColrPic
    {
        public string itemID;
       public string colorID ;
       public string colorSerise;
       public string specialAttributeValue;
       public string ItemPic;
       public DangDangColrPic() { }
       public DangDangColrPic(string colrName, string picName, string ItemID, string ColorID, string ColorSerise) {
           this.itemID = ItemID;
           this.colorID = ColorID;
           this.colorSerise = ColorSerise;
           this.specialAttributeValue = colrName;
           this.ItemPic = picName;
       }

    }
}
