/*
 * Static, writable settings for the TBC2C mall, read directly by the product sync code.
 */
using System;

namespace UnionMallSync.TBC2CLAZADA
{
    public class TBC2CLAZADASetting
    {
        public TBC2CLAZADASetting() { 
        }
        public static string QimenUrl = "http://2usrc429eg.api.taobao.com/router/qm";

        /// <summary>
        /// ItemUpdateALL looks for this prefix in ZProp and prepends it when it is absent. The
        /// trailing ';' keeps the props that follow separated.
        /// </summary>
        public static string Default_Props = "20000:29485;";

        public static long PostageID = 1355634;

        /// <summary>
        /// Key passed to the category, product and property lookups and to the email-role lookups
        /// in the sync code.
        /// </summary>
        public static string UNION_MALL_ID = "TBC2C";

        public static string UNION_MALL_FATER = "TAOBAO";

        /// <summary>
        /// 淘宝卖家昵称，如果是子账户，格式为zhangsan:xiaoming [张三店铺下的小明子账户]
        /// </summary>
        public static string UNION_MALL_NAME = "恒岳掌柜";

        /// <summary>
        /// 平台对应的ChannelIDs
        /// </summary>
        public static string UNION_MALL_CHANNEL = "51";

        /// <summary>
        /// 平台对应的ChannelIDs
        /// </summary>
        public static Int32 UNION_MALL_CHANNELID = 51;

        public static string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";

        // 淘宝平台的AppKey           
        public static string APP_KEY = "YOUR_APP_KEY";

        // 淘宝平台的AppSercet    
        public static string APP_SERCET = "YOUR_APP_SECRET";

        /// <summary>
        /// 淘宝平台的  token   
        /// </summary>
        public static string TOP_SESSION = "YOUR_SESSION_KEY";
    }
}
