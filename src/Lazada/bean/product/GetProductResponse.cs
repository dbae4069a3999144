using System.Collections.Generic;

namespace UnionMallSync.Lazada.bean.product
{
    /// <summary>
    /// 获取产品列表返回实体
    /// </summary>
    public class GetProductResponse
    {
        /// <summary>
        /// Only the success branch is mapped, so an error response leaves this null.
        /// </summary>
        public GetProductSuccessResponse SuccessResponse { get; set; }
        public class GetProductSuccessResponse
        {
            /// <summary>
            /// 头部
            /// </summary>
            public Head Head { get; set; }
            /// <summary>
            /// 主体信息
            /// </summary>
            public Body Body { get; set; }
        }

        /// <summary>
        /// 头部
        /// </summary>
        public class Head
        {
            /// <summary>
            /// 请求Id
            /// </summary>
            public string RequestId { get; set; }
            /// <summary>
            /// 请求Action
            /// </summary>
            public string RequestAction { get; set; }
            /// <summary>
            /// 返回类型
            /// </summary>
            public string ResponseType { get; set; }
            /// <summary>
            /// 时间戳
            /// </summary>
            public string Timestamp { get; set; }
            /// <summary>
            /// ES模式
            /// </summary>
            public string isES { get; set; }
        }

        /// <summary>
        /// 商品信息
        /// </summary>
        public class Attributes
        {
            /// <summary>
            /// Property names must match the marketplace's JSON keys exactly. Renaming one silently
            /// leaves it unfilled.
            /// </summary>
            public string name { get; set; }
            public string short_description { get; set; }
            public string description { get; set; }
            public string brand { get; set; }
            public string model { get; set; }
            /// <summary>
            /// 领 所有类型:Butoon Down,Convertible,Hidden Button Down,Straight Collar,Mixed Design
            /// </summary>
            public string collar_type { get; set; }
            /// <summary>
            /// 图案 所有类型:Solid,Printed,Check & Stripes,Polka Dots,Geometric,Palm Leaf,Mixed Design
            /// </summary>
            public string fa_pattern { get; set; }
            /// <summary>
            /// 袖长 所有类型:Long Sleeves,Cap/Short Sleeves
            /// </summary>
            public string sleeves { get; set; }
            /// <summary>
            /// 款式 所有类型:100% Cotton,Cotton TC,Cotton TR,Cotton Spandex,Polyester Rayon,100% Polyester Rayon,100% Cotton Silky,100% Pure Cotton
            /// </summary>
            public string top_fit_types { get; set; }
            /// <summary>
            /// 售后服务 所有类型:Non Warranty,No Warranty,International Manufacturer Warranty,Local Manufacturer Warranty,Shop Warranty
            /// </summary>
            public string warranty_type { get; set; }
            public string name_ms { get; set; }
        }

        /// <summary>
        /// Package sizes, package weight and the special price dates and times stay raw strings, so
        /// any numeric or date use must parse them first.
        /// </summary>
        public class SkusItem
        {
            public string Status { get; set; }
            public int quantity { get; set; }
            public string tax_class { get; set; }
            /// <summary>
            /// The leading and trailing underscores are part of the JSON key and must stay.
            /// </summary>
            public string _compatible_variation_ { get; set; }
            public string SellerSku { get; set; }
            public string ShopSku { get; set; }
            public string package_content { get; set; }
            public string Url { get; set; }
            public string package_width { get; set; }
            public string color_family { get; set; }
            public string package_height { get; set; }
            public string size { get; set; }
            public float special_price { get; set; }
            public float price { get; set; }
            public string package_length { get; set; }
            public string special_from_date { get; set; }
            public string special_from_time { get; set; }
            public string special_time_format { get; set; }
            public string package_weight { get; set; }
            /// <summary>
            /// Available is a float, while quantity is an int.
            /// </summary>
            public float Available { get; set; }
            public string special_to_date { get; set; }
            public string special_to_time { get; set; }
            public List<string> Images { get; set; }
        }

        public class ProductsItem
        {
            /// <summary>
            /// PrimaryCategory is a string here, while CategoryTree uses an int categoryId.
            /// Comparing the two needs a conversion.
            /// </summary>
            public string  PrimaryCategory { get; set; }
            public Attributes Attributes { get; set; }
            public List<SkusItem> Skus { get; set; }
        }

        public class Body
        {
            /// <summary>
            /// TotalProducts is read separately from the length of Products.
            /// </summary>
            public int TotalProducts { get; set; }
            public List<ProductsItem> Products { get; set; }
        }
    }
}
