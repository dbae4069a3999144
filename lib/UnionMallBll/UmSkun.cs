using System;

namespace UnionMallBll
{
    /// <summary>
    /// One SKU of a style as the malls are sent it: its colour, size, the stock on hand that may be
    /// sold on the site, the price and the timestamp of the stock row (used to confirm an update).
    /// </summary>
    public class UmSkun
    {
        public UmSkun()
        {
        }

        public UmSkun(string colorID, string colorName)
        {
            this.ColorID = colorID;
            this.ColorName = colorName;
        }

        public UmSkun(string styleID, string skunID, int onhand, string colorID, string sizeID, string colorName, string sizeName, string price)
        {
            this.StyleID = styleID;
            this.SkunID = skunID;
            this.Onhand = onhand;
            this.ColorID = colorID;
            this.SizeID = sizeID;
            this.ColorName = colorName;
            this.SizeName = sizeName;
            this.Price = price;
        }

        public string StyleID { get; set; }
        public string SkunID { get; set; }
        public int Onhand { get; set; }
        public string ColorID { get; set; }
        public string ColorName { get; set; }
        public string SizeID { get; set; }
        public string SizeName { get; set; }
        public string SizeNameEN { get; set; }
        public string SizeNameSC { get; set; }
        public string Price { get; set; }
        public string Status { get; set; }
        public string Barcode { get; set; }
        public string SkuItemID { get; set; }
        public bool AllowIn { get; set; }
        public Guid TimeStamp { get; set; }
    }
}
