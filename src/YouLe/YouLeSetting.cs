/*
 * Static, writable settings for the YouLe mall: test and live API base addresses, app key and
 * secret, mall ID, display name and channel number 5.
 */
namespace UnionMallSync.YouLe
{
    public class YouLeSetting
    {
        public static string TestAppserver = "http://sandbox.tom.com/api/";//测试URL
        public static string Appserver = "http://service.ule.tom.com/api/";
        public static string App_Key = "YOUR_APP_KEY";
        public static string Appsecret = "YOUR_APP_SECRET";
        public static string UNION_MALL_ID = "YOULE";
        public static string UNION_MALL_NAME = "邮乐中国";
        public static int UNION_MALL_ChannelID = 5;
    }
}
