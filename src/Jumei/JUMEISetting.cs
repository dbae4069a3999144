/*
 * Static settings for one mall: its id and display name, the order server address, and the client
 * id, key and signing value.
 */
namespace UnionMallSync.Jumei
{
    public class JUMEISetting
    {
        public static string UNION_MALL_ID = "JUMEI";
        public static string UNION_MALL_NAME = "聚美优品";
        //服务器
        public static string Urlorder = "http://open.jumei.com/";
        //第三方
        public static string Client_ID = "YOUR_CLIENT_ID";
        public static string Client_Key = "YOUR_CLIENT_KEY";
        public static string sign = "YOUR_SIGN_KEY";
    }
}
