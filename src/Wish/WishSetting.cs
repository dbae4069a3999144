namespace UnionMallSync.Wish
{
    /// <summary>
    /// Static, mutable settings for the Wish channel. Every field is public and writable, so a
    /// change made anywhere applies to the whole process.
    /// </summary>
    public class WishSetting
    {
        /// <summary>
        /// app_key
        /// </summary>
        public static string APPKEY="YOUR_WISH_APP_KEY";

        /// <summary>
        /// Base address for the API. The endpoint fields below are relative paths with no leading
        /// slash, so this value must keep its trailing slash when they are appended to it.
        /// </summary>
        public static string url = "https://merchant.wish.com/api/v1/";
        /// <summary>
        /// 创建商品
        /// </summary>
        public static string CreateProductUrl = "product/add";

        /// <summary>
        /// 根据ID检索产品
        /// </summary>
        public static string RetrieveProductUrl = "product";

        /// <summary>
        /// 编辑产品
        /// </summary>
        public static string UpdateProductUrl = "product/update";

        /// <summary>
        /// 激活产品
        /// </summary>
        public static string EnableProductUrl = "product/enable";

        /// <summary>
        /// 下架产品
        /// </summary>
        public static string DisableProductUrl = "product/disable";

        /// <summary>
        /// 批量检索产品
        /// </summary>
        public static string ListAllProductUrl = "product/multi-get";


        /// <summary>
        /// 给之前创建的产品创建变体
        /// </summary>
        public static string CreateProductVUrl = "variant/add";

        /// <summary>
        /// 根据ID搜索变体
        /// </summary>
        public static string RetrieveProductVUrl = "variant";

        /// <summary>
        /// 更改变体信息
        /// </summary>
        public static string UpdateProductVUrl = "variant/update";

        /// <summary>
        /// 激活变体
        /// </summary>
        public static string EnableProductVUrl = "variant/enable";

        /// <summary>
        /// 下架变体
        /// </summary>
        public static string DisableProductVUrl = "variant/disable";

        /// <summary>
        /// 批量检索变体
        /// </summary>
        public static string ListAllProductVUrl = "variant/multi-get";

        /// <summary>
        /// 修改变体库存信息
        /// </summary>
        public static string UpdateProductInventoryVUrl = "variant/update-inventory";

        /// <summary>
        /// 根据ID检索订单
        /// </summary>
        public static string RetrieveOrderUrl = "order";

        /// <summary>
        /// 获取变更后的订单
        /// </summary>
        public static string ChangedOrders = "order/multi-get";

        /// <summary>
        /// 检索未完成的订单
        /// </summary>
        public static string UnfulfilledOrders = "order/get-fulfill";

        /// <summary>
        /// 完成订单
        /// </summary>
        public static string FulfillOrder = "order/fulfill-one";

        /// <summary>
        /// 退款
        /// </summary>
        public static string CancelOrder = "order/refund";

        /// <summary>
        /// 修改运单号
        /// </summary>
        public static string ModifyTrackingOrder = "order/modify-tracking";

        /// <summary>
        /// Identifies this marketplace in the local catalogue. UNION_MALL_CHANNEL and
        /// UNION_MALL_CHANNELID hold the same channel number as text and as an integer, so change
        /// both together.
        /// </summary>
        public static string UNION_MALL_ID = "WISH";
        public static string UNION_MALL_NAME = "Wish.com";
        public static string UNION_MALL_CHANNEL = "52";
        public static int UNION_MALL_CHANNELID = 52;
    }

}
