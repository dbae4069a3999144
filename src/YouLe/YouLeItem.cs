/*
 * Plain data classes describing one YouLe item: its prices, stock and weight, its color, size and
 * per-unit inventory lists, and its pictures. The classes hold only public fields and no logic.
 * Most values, even prices and stock, are strings; only Weight is a decimal.
 */
#region
using System;
using System.Collections.Generic;
#endregion

namespace UnionMallSync.YouLe
{
    public class YouLeItem
    {
        public string Id;
        public string Name;
        public string Price;
        public string SalePrice;
        public string Storage;
        public decimal Weight;
        public string ImageUrl;
        public string Desc;
        public string BrandId;
        public string CategoryId;
        public string StoreCategoryId;
        public string Color;
        public List<YouLeItemColr> ColorList;
        public List<YouLeItemSize> SizeList;
        public List<YouLeItemSkun> SkunList;
        public string Standard;
        public string Sku;
        public string Status;
        public string ListingTime;
        public string DelistingTime;
        public string CreateTime;
        public string UpdateTime;
        public string Version;
        public List<YouLeItemPicture> Pictures;
        public string StoreID;
        public string Attribute;
        /// <summary>
        /// ColrPictures uses the same picture type as Pictures, and each picture carries the
        /// product ID it belongs to.
        /// </summary>
        public List<YouLeItemPicture> ColrPictures;
    }

    public class YouLeItemPicture
    {
        public string productID;
        public string pictureID;
        public string pictureUrl;
    }

    public class YouLeItemColr
    {
        public string ItemColorID;
        public string ItemColorName;
    }

    public class YouLeItemSize
    {
        public string ItemSizeID;
        public string ItemSizeName;
    }

    public class YouLeItemSkun
    {
        public string SkunID;
        public string Inventory;
    }
}
