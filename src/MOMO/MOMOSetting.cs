/*
 * Holds the MOMO mall settings as public static strings. A change made by any code is seen by
 * every later reader in the process.
 */
namespace UnionMallSync.MOMO
{
    class MOMOSetting
    {
        public static string apikey = "";
        public static string strshared_Secret = "";
        public static string entpCode = "YOUR_ENTP_CODE";
        public static string entpID = "YOUR_ENTP_ID";
        public static string entpPwd = "YOUR_ENTP_PASSWORD";
        public static string otpBackNo = "101";
        public static string UNION_MALL_ID = "MOMO";
        public static string UNION_MALL_ID_Stan = "MOMO_Standard";
        public static string UNION_MALL_NAME = "";
    }
}
