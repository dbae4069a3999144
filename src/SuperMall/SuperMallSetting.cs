using System.Web;


namespace UnionMallSync.SuperMall
{
    /// <summary>
    /// These are mutable static fields, shared process-wide. UNION_MALL_ID is the key used for
    /// every local lookup and save.
    /// </summary>
    public  class SuperMallSetting
    {
        //账号 Key
        public static string apikey = "YOUR_API_KEY";
        //商铺组 合作密钥
        public static string strshared_Secret = "YOUR_SHARED_SECRET";
        //Union Mall ID
        public static string UNION_MALL_ID = "SuperMall";
        //Union Mall Name
        public static string UNION_MALL_NAME = "Yahoo奇摩超級商城";
    }
}
