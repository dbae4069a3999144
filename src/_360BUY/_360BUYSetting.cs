namespace UnionMallSync._360BUY
{
    /// <summary>
    /// 京东男装设置
    /// The same JD store settings as the women's store (JDWomenSetting: Mothed, Versions, the
    /// request URL), with this store's own mall id, channel and keys.
    /// </summary>
    public class _360BUYSetting : JDWomen.JDWomenSetting
    {
        //应用Key
        public static new string App_Key = "YOUR_APP_KEY";
        //投资者ID
        public static new long venderID = 17306;
        /// <summary>
        /// Key and vendor id of the ware search and SKU services (JDProductIDSearch and the others).
        /// </summary>
        public static string TestAppKey = "YOUR_APP_KEY";
        public static long TestVenderID = 17306;
        //统一商城ID唯一标识：京东的订单、商品都记在 JINGDONG 下
        public static new string UNION_MALL_ID = "JINGDONG";
        //统一商城名称
        public static new string UNION_MALL_NAME = "京东男装";
        //统一商城在子集表中的对应值  VIEW_PARTNER_TYPE
        public static new string UNION_MALL_CHANNEL = "11";

        public static new string client_id = "YOUR_CLIENT_ID";
        public static new string client_secret = "YOUR_CLIENT_SECRET";
        public static new string token = "YOUR_ACCESS_TOKEN";
    }
}
