/*
 * Holds the static settings for this mall: its id, name and channel, the API server and the
 * supplier credentials that ZouGalsatiaApi sends, and the FTP login that GalsatiaFtp uses.
 */
namespace UnionMallSync.Galsatia
{
    public class GalsatiaSetting
    {
        public static string UNION_MALL_ID = "ZOUXIU";
        public static string UNION_MALL_NAME = "走秀";
        public static string UNION_MALL_CHANNEL = "47";
        public static int UNION_MALL_CHANNELID = 47;

        //服务器
        public static string ServerUrl = "https://api.galsatia.example";
        //第三方
        public static string Supplier_ID = "YOUR_SUPPLIER_ID";
        public static string Access_Token = "YOUR_ACCESS_TOKEN";

        //图片FTP
        public static string FtpHost = System.Configuration.ConfigurationManager.AppSettings["GalsatiaFtpHost"];
        public static string FtpUser = "YOUR_FTP_USER";
        public static string FtpPassword = "YOUR_FTP_PASSWORD";
    }
}
