/*
 * Static eBay mall settings: the ID "EBAY", a display name and UNION_MALL_LANGRAGE.
 */
namespace UnionMallSync.eBay
{
    public class EBaySetting
    {
        public EBaySetting() { }
        public static string UNION_MALL_ID = "EBAY";
        public static string UNION_MALL_NAME = "eBay";
        public static string UNION_MALL_LANGRAGE = "EN";
    }
}
