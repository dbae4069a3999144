namespace UnionMallSync.YHDSOP
{
    /// <summary>
    /// 一号店SOP的商城标识与接口设置
    /// </summary>
    public class YHDSOPSetting
    {
        public static string UNION_MALL_ID = "YHDSOP";
        public static string UNION_MALL_NAME = "一号店SOP";
        public static int UNION_MALL_CHANNELID = 37;

        /// <summary>
        /// Credentials and endpoint of the open platform; placeholders to be set per deployment.
        /// </summary>
        public static string AppKey = "YOUR_APP_KEY";
        public static string AppSecret = "YOUR_APP_SECRET";
        public static string SessionKey = "YOUR_SESSION_KEY";
        public static string serverUrl = "http://openapi.yhd.com/app/api/rest/router";
    }
}
