using System;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using Tiger.EShop.Entity;
using Tiger.EShop.Entity.ProductDSTableAdapters;

namespace Tiger.EShop.BusinessLogic
{
    /// <summary>
    /// ERP products (the maker's ProductManager), written from its callers: the skus, the colours
    /// and sizes a style is sold in, the split products, the style attributes and the back-order
    /// items, read from the ERP database. Instance1 is the same manager under the name that the
    /// product pages use.
    /// </summary>
    public class ProductManager
    {
        private static readonly ProductManager instance = new ProductManager();

        public static ProductManager Instance
        {
            get { return instance; }
        }

        public static ProductManager Instance1
        {
            get { return instance; }
        }

        /// <summary>
        /// The sku rows of the skun (style, colour and size).
        /// </summary>
        public ProductDS.SkunDataTable GetSkun(string skun)
        {
            return new SkunTableAdapter().GetDataBySkun(skun);
        }

        /// <summary>
        /// The colours of the style sold in the market.
        /// </summary>
        public ProductDS.ColorsInEshopDataTable GetDTColorsInEshopByStyleID(string styleID, string marketID)
        {
            return new ColorsInEshopTableAdapter().GetDataByStyleIDMarketID(styleID, marketID);
        }

        /// <summary>
        /// The sizes of the style, with their names in the language (SC, TC, EN ...).
        /// </summary>
        public ProductDS.SizesInEshopDataTable GetDTSizesInEshopByStyleIDForEShopOffice(string languageID, string styleID)
        {
            return new SizesInEshopTableAdapter().GetDataByStyleIDLanguageID(styleID, languageID);
        }

        /// <summary>
        /// The split products made from the split style (the first 11 characters of a present sku).
        /// </summary>
        public ProductDS.SplitedProductDataTable GetDTSplitedProductBySplitedStyleID(string splitedStyleID)
        {
            return new SplitedProductTableAdapter().GetDataBySplitedStyleID(splitedStyleID);
        }

        /// <summary>
        /// The attributes (brand, gender, ...) of the style in the market.
        /// </summary>
        public ProductDS.StyleAttributeDataTable GetStyleAttribute(string styleID, string marketID)
        {
            return new StyleAttributeTableAdapter().GetDataByStyleIDMarketID(styleID, marketID);
        }

        /// <summary>
        /// true when the sku is sold in the market as a back order (sold before it is in stock).
        /// </summary>
        public bool IsBackOrderItem(string skun, string marketID)
        {
            object n = DBClient.GetScalar("select count(*) from esbkor where bkskun = @skun and bkmakt = @makt and bkfdat <= now() and (bktdat is null or bktdat >= now())",
                new SqlParameter[] { new SqlParameter("@skun", skun), new SqlParameter("@makt", marketID) }, DBClient.DefaultConnection);
            return Convert.ToInt32(n) > 0;
        }
    }
}
