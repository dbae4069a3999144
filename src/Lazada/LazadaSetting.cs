/*
 * Holds shared static settings for the seller center API in five markets: a base URL and key per
 * market, plus one user id, version, format, site name, market codes and shipping provider.
 */
namespace UnionMallSync.Lazada
{
    class LazadaSetting
    {
        /// <summary>
        /// Fields are static and not readonly, so a value assigned anywhere at runtime is seen by
        /// every later reader in the process.
        /// </summary>
        public static string MYURL = "https://api.sellercenter.lazada.com.my";
        public static string PHURL = "https://api.sellercenter.lazada.com.ph";
        public static string SGURL = "https://api.sellercenter.lazada.sg";
        public static string IDURL = "https://api.sellercenter.lazada.co.id";
        public static string THURL = "https://api.sellercenter.lazada.co.th";
        /// <summary>
        /// One user id serves all five markets, while each market has its own key.
        /// </summary>
        public static string userID = "seller@shop.example";
        public static string MY_key = "YOUR_MY_API_KEY";
        public static string SG_key = "YOUR_SG_API_KEY";
        public static string PH_key = "YOUR_PH_API_KEY";
        public static string ID_key = "YOUR_ID_API_KEY";
        public static string TH_key = "YOUR_TH_API_KEY";
        public static string version = "1.0";
        public static string format = "json";
        public static string site = "LAZADA"; 
        /// <summary>
        /// Each code matches the suffix used in the URL and key field names above.
        /// </summary>
        public static string market_MY = "MY"; // Malaysia
        public static string market_SG = "SG"; // Singapore
        public static string market_PH = "PH"; // Philippines(the Philippines)
        public static string market_ID = "ID"; // Indonesia
        public static string market_TH = "TH"; // Thailand
        /// <summary>
        /// A single provider value is shared by every market.
        /// </summary>
        public static string ShippingProvider = "LGS-FM40"; //Logistics Company
    }
}
