/*
 * Holds the static settings for this channel: API endpoints, app credentials and session, the mall
 * ID, parent and shop name, channel numbers, default properties and a postage ID. TBC2CProduct
 * reads UNION_MALL_ID, UNION_MALL_NAME and Default_Props from here.
 */
namespace UnionMallSync.TBC2C
{
    using Top.Api;
    using Top.Api.Domain;
    using UnionMallBll;
    using System.Resources;
    
    /// <summary>
    /// 天猫渠道定义
    /// </summary>
    public class TBC2CSetting
    {
        public static string QimenUrl = "http://2usrc429eg.api.taobao.com/router/qm";

        public static string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";
        public static string APP_KEY = "YOUR_APP_KEY";
        public static string APP_SERCET = "YOUR_APP_SECRET";
        public static string TOP_SESSION = "YOUR_TOP_SESSION";

        public static string UNION_MALL_ID = "TBC2C";
        public static string UNION_MALL_FATER = "TAOBAO";
        public static string UNION_MALL_NAME = "佐丹奴掌柜";
        
        /// <summary>
        /// The channel appears both as this string and as the int UNION_MALL_CHANNELID, both 51, so
        /// a change must update both.
        /// </summary>
        public static string UNION_MALL_CHANNEL = "51";

        /// <summary>
        /// 默认商品属性
        /// </summary>
        public static string Default_Props = "20000:29485;";

        public static long PostageID = 1355634;

        //渠道ID
        public static int UNION_MALL_CHANNELID = 51;
 
    }
}
