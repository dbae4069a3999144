/*
 * Holds static settings for the Alibaba mall integration: mall ID, name, channel, shop and user
 * values, API gateway, app credentials and OAuth tokens. The two token properties prefer
 * application config values and fall back to the built-in fields, and an access token assigned in
 * code overrides both.
 */
using UnionMallBll;
using UnionMallEntity;
using System.Configuration;
namespace UnionMallSync.Alibaba
{
    public class AlibabaSetting
    {
        public static string UNION_MALL_ID = "1688";
        public static string UNION_MALL_NAME = "阿里巴巴";
        public static int UNION_MALL_CHANNEL = 61;
        public static string UNION_MALL_EMAIL = "alibaba@shop.example";
        public static string UNION_MALL_SHOP = "CID50";
        public static string serverUrl = "https://gw.open.1688.com/openapi/";
        public static string AppKey = "YOUR_APP_KEY";
        public static string AppSecret = "YOUR_APP_SECRET";
        public static string MemberID = "YOUR_MEMBER_ID";
        public static string UNION_MALL_USER_NAME = "mallshop00001";
        public static int freightid = 10177340;
        public static int sendGoodsID = 12474071;
        //刷新token Get
        public static string refershurl = "https://gw.open.1688.com/openapi/param2/1/system.oauth2/getToken/YOUR_APP_KEY?grant_type=refresh_token&client_id=YOUR_APP_KEY&client_secret=YOUR_APP_SECRET&refresh_token=";


        /// <summary>
        /// 刷新令牌
        /// </summary>
        private static string _refreshToken = "YOUR_REFRESH_TOKEN";

        /// <summary>
        /// 刷新令牌
        /// </summary>
        public static string refreshToken
        {
            // Reads REFRESH1688 from appSettings on every get. A missing key makes the indexer
            // return null and ToString throw, and the catch then returns the built-in value.
            get
            {
                var cachToken = _refreshToken;
                try
                {
                    cachToken = ConfigurationManager.AppSettings["REFRESH1688"].ToString();
                }
                catch
                {
                    cachToken = _refreshToken;
                }
                return cachToken;
            }
        }



        /// <summary>
        /// 访问令牌
        /// </summary>
        private static string _accessToken = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// Becomes true once the setter runs and stays true, after which the getter stops reading
        /// configuration.
        /// </summary>
        private static bool _accessTokenAssigned = false;

        /// <summary>
        /// 访问令牌
        /// </summary>
        public static string accessToken
        {
            // An assigned token wins. Otherwise TOKEN1688 from appSettings is used, falling back
            // to the built-in field when that key is absent.
            get
            {
                var cachToken = _accessToken;
                if (_accessTokenAssigned)
                {
                    return cachToken;
                }
                try
                {
                    cachToken = ConfigurationManager.AppSettings["TOKEN1688"].ToString();
                }
                catch
                {
                    cachToken = _accessToken;
                }
                return cachToken;
            }
            // Setting the token in memory lets a new value replace the configured one for the rest
            // of the process.
            set
            {
                _accessToken = value;
                _accessTokenAssigned = true;
            }
        }
    }
}
