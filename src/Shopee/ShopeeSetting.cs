namespace UnionMallSync.Shopee
{
    /// <summary>
    /// The Shopee shop's keys and its id in the local catalogue.
    /// Mutable static fields, shared process-wide.
    /// </summary>
    public class ShopeeSetting
    {
        //合作伙伴 ID
        public static int partner_id = 0;
        //商店 ID
        public static int shopId = 0;
        //合作密钥，签名用
        public static string key = "YOUR_PARTNER_KEY";

        //商城在 unskun 等表中的站点名（ShopeeProduct 的 SQL 直接写作 'Shopee'）
        public static string UNION_MALL_ID = "Shopee";
        public static string UNION_MALL_NAME = "Shopee";
        public static int UNION_MALL_CHANNELID = 53;
    }
}
