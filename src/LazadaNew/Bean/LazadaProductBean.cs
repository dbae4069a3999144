/*
 * Data classes that shape product listings: LazadaProductBean holds a list of Product and a total
 * count. Each Product has a primary category, one Attributes set, a list of Sku and extra
 * dictionaries. Every scalar is a string, including quantity, price and dates, so any numeric or
 * date parsing is left to the code that uses them. The names mix snake_case and PascalCase as they
 * stand, and a name-based serializer maps each to a key of exactly that spelling, so renaming a
 * property changes its key.
 */
using System.Collections.Generic;
namespace UnionMallSync.LazadaNew.Bean
{
    #region  Attributes
    public class Attributes
    {
        public string name { get; set; }
        public string short_description { get; set; }
        public string brand { get; set; }
        public string model { get; set; }
        public string kid_years { get; set; }        
        public string description { get; set; }        
        public string warranty_type { get; set; }        
        public string pants_length { get; set; }        
        public string jeans_fit_type { get; set; }       
        public string name_en { get; set; }        
        public string description_en { get; set; }        
        public string short_description_en { get; set; }        
        public string collar_type { get; set; }        
        public string fa_pattern { get; set; }        
        public string sleeves { get; set; }        
        public string tee_neckline { get; set; }        
        public string tee_sleeve_length { get; set; }
        
    }
    #endregion

    #region Sku
    /// <summary>
    /// A single variant of a product: seller and shop SKU, color and size, stock, price, package
    /// sizes, images and sale-price windows.
    /// </summary>
    public class Sku
    {
        public string SellerSku { get; set; }        
        public string color_family { get; set; }        
        public string size { get; set; }        
        public string quantity { get; set; }        
        public string price { get; set; }        
        public string package_length { get; set; }        
        public string package_height { get; set; }        
        public string package_weight { get; set; }        
        public string package_width { get; set; }        
        public string package_content { get; set; }       
        public string MainImage { get; set; }        
        public string Image2 { get; set; }        
        public string Image3 { get; set; }        
        public string Image4 { get; set; }        
        public string Image5 { get; set; }        
        public string Status { get; set; }        
        public string ShopSku { get; set; }        
        public string Url { get; set; }        
        /// <summary>
        /// The special-price window is kept twice, as time and as date fields, along with a format
        /// string; nothing here keeps the two in step.
        /// </summary>
        public string special_to_time { get; set; }        
        public string special_from_time { get; set; }        
        public string special_to_date { get; set; }        
        public string special_price { get; set; }        
        public string Available { get; set; }        
        public string special_from_date { get; set; }        
        public string package_contents_en { get; set; }        
        public string special_time_format { get; set; }


        public string SalePrice { get; set; }

        public string SaleStartDate { get; set; }

        public string SaleEndDate { get; set; }

        /// <summary>
        /// A list of image addresses kept alongside the five fixed image slots above; this class
        /// does not link the two.
        /// </summary>
        public List<string> imageList { get; set; }

        /// <summary>
        /// Dictionaries are null unless set, and the meaning of their keys is not fixed here.
        /// </summary>
        public Dictionary<string,string> SalePrices { get; set; }

        public Dictionary<string,string> OldPrices { get; set; }

        public string associateSku { get; set; }

        public string tax_class { get; set; }
      
    }
    #endregion
    public class Product
    {
        public string primary_category { get; set; }
        public Attributes attributes { get; set; }
        public List<Sku> skus { get; set; }

        /// <summary>
        /// A single category name plus a dictionary of names, next to the category id string above.
        /// </summary>
        public string primary_category_name { get; set; }

        public Dictionary<string, string> primary_category_names { get; set; }

        public Dictionary<string, string> uploadAttrs { get; set; }

    }
    

    public class LazadaProductBean
    {
        public List<Product> products { get; set; }
        /// <summary>
        /// The total is a string, so it must be parsed before it can be compared with
        /// products.Count.
        /// </summary>
        public string total_products { get; set; }
    }
}
