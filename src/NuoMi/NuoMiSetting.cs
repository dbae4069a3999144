/*
 * Static identifiers for the NuoMi channel: its ID, display name and account user.
 */
namespace UnionMallSync.NuoMi
{
    public class NuoMiSetting
    {
        public static string UNION_MALL_ID = "NUOMI";
        public static string UNION_MALL_NAME = "糯米网";
        public static string UNION_MALL_USER = "nuomi@shop-cn.example";
    }
}
