#region
using System;
using System.Collections.Generic;
#endregion

namespace UnionMallSync.Galsatia
{
    /// <summary>
    /// One SKU as sent to the mall: the three prices are doubles, stock an int, timeStamp the
    /// stock row's version that the stock log records.
    /// </summary>
    public class ZXITEM
    {
        public string itemId;
        public string productId;
        public string barcode;
        public string itemDesc;
        public string colrId;
        public string itemColor;
        public string sizeId;
        public string itemSize;
        public int stock;
        public Guid timeStamp;
        public double marketPrice;
        public double sellPrice;
        public double supplyPrice;
        public List<ProductImage> imageList = new List<ProductImage>();
    }

    /// <summary>
    /// The style as sent to the mall; the flags are "Y"/"N" text.
    /// </summary>
    public class ZXPRODUCT
    {
        public string productId;
        public string productName;
        public string productDesc;
        public string catName;
        public string brandNameUs;
        public string brandNameZhs;
        public double supplyPrice;
        public string inflammableFlag;
        public string abroadFlag;
        public string weight;
        public string specs;
        public string producingArea;
        public string forbidFlyFlag;
        public string largeGoodsFlag;
        public string productUnit;
        public string oncePurchaseFlag;
        public string luxuryFlag;
        public string valueableFlag;
        public string material;
        public string packingList;
    }

    public class ZouGalsatiaItemColr
    {
        public string ItemColorID;
        public string ItemColorName;
    }

    /// <summary>
    /// A picture url linked to a SKU; imageType "1" is the main image, "0" the others.
    /// </summary>
    public class ZouGalsatiaItemPicture
    {
        public string itemId;
        public string imageType;
        public string imageurl;
    }

    /// <summary>
    /// The SKU of a colour whose pictures were uploaded, with the pictures that went up.
    /// </summary>
    public class ItemImgDone
    {
        public string itemId;
        public string itemColorId;
        public List<ProductImage> imageList = new List<ProductImage>();
    }

    /// <summary>
    /// A SKU whose picture upload failed, for the error mail.
    /// </summary>
    public class UpImgErr
    {
        public string ItemID;
        public string ItemColorID;
        public int Donenum;
        public int failnum;
    }
}
