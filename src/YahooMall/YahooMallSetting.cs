/*
 * Holds settings for one mall channel as public static fields, so any code can read them, and
 * because none is const or readonly, any code can also reassign them at run time.
 */
namespace UnionMallSync.YahooMall
{
    public class YahooMallSetting
    {
        public static string Token = "YOUR_SUPPLIER_TOKEN";

        public static string supplierId = "YOUR_SUPPLIER_ID";
        public static string KeyValue = "Q0hBTkdFTUVDSEFOR0VNRQ==";
        public static string KeyIV = "Q0hBTkdFTUVDSEFOR0VNRQ==";
        public static string SaltKey = "YOUR_SALT_KEY";

        public static int UNION_MALL_CHANNELID = 301;
        public static string UNION_MALL_ID = "YahooMall";
        public static string UNION_MALL_IDRule = "YahooMallRule";
        public static string Order_MALL_ID = "Yahoo";
        public static string UNION_MALL_NAME = "Yahoo購物中心旗艦館";
    }
}
