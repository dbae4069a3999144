/*
 * Static settings for the YouGou channel: the ids used in logs, mails and lookups, the API
 * endpoint and the app credentials.
 */
using Tiger.Common;

namespace UnionMallSync.YouGou
{
    public class YouGouSetting
    {
        public static string UNION_MALL_ID = "YOUGOU";
        public static string UNION_MALL_NAME = "YOUGOU";
        public static string UNION_MALL_SHOP = "CID11";
        /// <summary>
        /// Channel id written with each inventory log entry.
        /// </summary>
        public static int UNION_MALL_ChannelID = 32;


        //服务器
        public static string Url = "http://open.yougou.com/bms/api.sc";
       

        //第三方
        public static string APP_KEY = "YOUR_APP_KEY";
        public static string APP_SERCET = "YOUR_APP_SECRET";

    }
}
