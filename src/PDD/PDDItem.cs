/*
 * Holds one product for the Pinduoduo upload spreadsheet as plain public fields with no behaviour;
 * the nested sku type carries the values of each SKU.
 */
namespace UnionMallSync.PDD
{
    /// <summary>
    /// 拼多多商品上传表格所用的商品信息
    /// </summary>
    public class PDDItem
    {
        public string styleid;
        public string title;
        /// <summary>
        /// The only numeric field: stock, pack values and all SKU prices are kept as strings.
        /// </summary>
        public double marketPrice;
        public string description;
        public string[] mainPhoto;
        public string[] carouselPhotos;
        public string[] descripotionPhotos;
        public string[] colors;
        public string[] sizes;
        public sku[] skus;
        public string totalInvy;
        public string packNum;
        public string packCount;
        public string pakcLimited;

        /// <summary>
        /// SKU
        /// </summary>
        public class sku
        {
            public string skun;
            public string colorName;
            public string SizeName;
            public string invy;
            public string singlePrice;
            public string packPrice;
            public string skuPic;
        }
    }
}
