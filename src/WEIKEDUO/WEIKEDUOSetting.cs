/*
 * Holds this mall's identifiers and request settings as public static fields that every user in
 * the process reads and may change.
 */
namespace UnionMallSync.WEIKEDUO
{
    public class WEIKEDUOSetting
    {
        public WEIKEDUOSetting()
        { }

        #region 私有变量

        /// <summary>
        /// Key under which this mall's categories, properties and values are read from and written
        /// to the store.
        /// </summary>
        public static string UNION_MALL_ID = "WEIKEDUO";
        public static int UNION_MALL_CHANNELID = 37;
        public static string UNION_MALL_NAME = "微客多";
        /// <summary>
        /// Sent as the uin field of option requests.
        /// </summary>
        public static int QQid = 0; //商户QQ账号
        public static string appOAuthID = "YOUR_APP_ID"; //应用序列号(分配的appid,请参考QQ互联接入规范)
        public static string secretOAuthKey = "YOUR_APP_KEY"; //应用-系统分配的appkey
        public static string accessToken = "YOUR_ACCESS_TOKEN"; //Access Token(python getStoken.cgi)
        /// <summary>
        /// These three are sent as the charset, format and pureData fields of every API request.
        /// </summary>
        public static string Charset = "utf-8";
        public static string Format = "json";
        public static string PureData = "1";

        public static string platform = "wgw_item";
        public static string key = "YOUR_KEY";
        #endregion



    }
}
