/*
 * Static settings for the ICBC mall: its ID for mail roles and messages, a display name, the
 * channel number passed to SaveInvyLog, and the API credentials and endpoint addresses.
 */
using System;

namespace UnionMallSync.ICBC
{
    public class ICBCSetting
    {
        public static String UNION_MALL_ID = "ICBC";
        public static String UNION_MALL_NAME = "工行商城";
        public static int UNION_MALL_ChannelID = 41;
        public static string app_key = "YOUR_APP_KEY";
        public static string app_secret = "YOUR_APP_SECRET";
        public static string authcode = "YOUR_AUTH_CODE";
        public static string testurl = "https://114.255.225.18:443/icbcrouter";
        public static string url = "https://ops.mall.icbc.com.cn/icbcrouter";
    }
}
