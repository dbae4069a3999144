/*
 * Static, writable settings for the BEIBEI mall. They hold the mall id that keys style-level
 * records and stock lookups, the channel number that keys SKU records and stock logs, the API
 * gateway address, and the app key, secret, session and version values.
 */
namespace UnionMallSync.BEIBEI
{
    public class BEIBEISetting
    {
        public static string UNION_MALL_ID = "BEIBEI";
        public static string UNION_MALL_NAME = "贝贝网";
        public static int UNION_MALL_CHANNEL = 62;
        public static string UNION_MALL_EMAIL = "beibei@company.example";
        public static string UNION_MALL_SHOP = "CID51";

        public static string serverUrl = "http://api.open.beibei.com/outer_api/out_gateway/route.html";
        public static string AppKey = "YOUR_APP_KEY";
        public static string AppSecret = "YOUR_APP_SECRET";
        public static string Session = "YOUR_SESSION_KEY";

        public static string version = "1.0";
       
        public BEIBEISetting()
		{}
    }
}
