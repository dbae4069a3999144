namespace UnionMallSync.PDD
{
    /// <summary>
    /// 拼多多的商城标识与接口设置
    /// </summary>
    public class PDDSetting
    {
        public static string UNION_MALL_ID = "PDD";
        public static string UNION_MALL_NAME = "拼多多";

        /// <summary>
        /// Credentials of the shop; placeholders to be set per deployment. AccessToken and
        /// RefreshToken are replaced by PDDAPI.GetToken/RefreshToken.
        /// </summary>
        public static string mall_id = "YOUR_MALL_ID";
        public static string APP_SERCET = "YOUR_APP_SECRET";
        public static string clientID = "YOUR_CLIENT_ID";
        public static string clientSecret = "YOUR_CLIENT_SECRET";
        public static string AccessToken = "YOUR_ACCESS_TOKEN";
        public static string RefreshToken = "YOUR_REFRESH_TOKEN";
        public static string redirectUrl = "YOUR_REDIRECT_URL";
        public static string Date_type = "JSON";

        /// <summary>
        /// TOP_INTERFACE_URL is followed directly by the query string (PDDAPI.DoGet);
        /// OPEN_INTERFACE_URL takes the form post (PDDAPI.APIDoPoat).
        /// </summary>
        public static string TOP_INTERFACE_URL = "http://gw-api.pinduoduo.com/api/router?";
        public static string OPEN_INTERFACE_URL = "http://gw-api.pinduoduo.com/api/router";
    }
}
