namespace UnionMallSync.ShopeeTeldatix
{
    /// <summary>
    /// The TELDATIX Shopee shop's keys and its id in the local catalogue.
    /// Mutable static fields, shared process-wide, like ShopeeSetting.
    /// </summary>
    public class ShopeeTeldatixSetting
    {
        //合作伙伴 ID
        public static int partner_id = 0;
        //商店 ID
        public static int shopId = 0;
        //合作密钥，签名用
        public static string key = "YOUR_PARTNER_KEY";

        //商城在 unskun 等表中的站点名（ShopeeTeldatixProduct 的 SQL 直接写作 'ShopeeTeldatix'）
        public static string UNION_MALL_ID = "ShopeeTeldatix";
        public static string UNION_MALL_NAME = "Shopee TELDATIX";
        public static int UNION_MALL_CHANNELID = 54;
    }
}
