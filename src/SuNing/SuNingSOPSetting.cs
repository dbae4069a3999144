/*
 * Static identifiers, channel code and API credentials for the SOP mall connection, plus the
 * endpoint URL that its signed requests are sent to.
 */
namespace UnionMallSync.SuNing
{
    public class SuNingSOPSetting
    {
        public static string UNION_MALL_ID = "SUNINGSOP";
        public static string UNION_MALL_NAME = "苏宁";
        public static string UNION_MALL_CHANNEL = "39";
        public static string UNION_MALL_EMAIL = "SUNING@shop.example";

        public static string AppKey = "YOUR_APP_KEY";
        public static string AppSecret = "YOUR_APP_SECRET";
        public static string serverUrl = "http://open.suning.com/api/http/sopRequest";          //线上正式URL
    }

}
