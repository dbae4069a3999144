/*
 * Holds mutable static settings for one mall connection (identifiers, a local order folder, API
 * credentials, order-state codes and a server URL); none are const or readonly, so any code can
 * overwrite them.
 */
namespace UnionMallSync.VIP
{
    public class VIPSetting
    {
        public static string UNION_MALL_ID = "VIP";
        public static string UNION_MALL_NAME = "唯品会";
        public static string UNION_MALL_CHANNEL = "46";
        public static string POST_SHOP = "CID26";
        public static string UNION_MALL_ID_SALE = "VIPORDER";
        /// <summary>
        /// Absolute Windows path ending in a separator, so a file name can be appended directly.
        /// </summary>
        public static string UNION_MALL_PATH = "D:\\UnionMall\\viporder\\";
        public static string App_Key = "YOUR_APP_KEY";
        public static string App_Secret = "YOUR_APP_SECRET";
        public static string vendor_id = "YOUR_VENDOR_ID";//供应商编号
        public static string Access_token = "YOUR_ACCESS_TOKEN";
        //下载类型
        public static string DownloadOrderState_Process = "P";//正在处理的订单
        public static string DownloadOrderState_Complete = "Y";//完成处理的订单

        /// <summary>
        /// Starts empty and is not assigned in this class.
        /// </summary>
        public static string serverUrl = "";
    }
}
