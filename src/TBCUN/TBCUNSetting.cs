/*
 * Holds process-wide static settings for TBCUN syncing: gateway endpoints, app credentials,
 * session and refresh tokens, and mall identity values, all non-readonly so any code may change
 * them at runtime.
 */
namespace UnionMallSync.TBCUN
{
    public class TBCUNSetting
    {
        public static string QimenUrl = "http://2usrc429eg.api.taobao.com/router/qm";
        public static string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";
        public static string APP_KEY = "YOUR_APP_KEY";
        public static string APP_SERCET = "YOUR_APP_SECRET";
        public static string TOP_SESSION = "YOUR_TOP_SESSION";
        public static string UNION_MALL_ID = "TBCUN";
        public static string UNION_MALL_NAME = "村淘示例品牌商家";
        /// <summary>
        /// The channel is stored twice, here as text and below as a number; changing one does not
        /// update the other, so both must be kept equal.
        /// </summary>
        public static string UNION_MALL_CHANNEL = "63";
        public static string Default_Props = "20000:29485;";
        public static long PostageID = 8362698360L;//邮费的商品ID;
        public static int UNION_MALL_CHANNELID = 63;
        public static string TOP_REFRESH = "YOUR_TOP_REFRESH_TOKEN";
    }
}
