namespace UnionMallSync.SuperMallTELDATIX
{
    /// <summary>
    /// The TELDATIX store's keys that SuperMallBSXAPI signs its requests with.
    /// Mutable static fields, shared process-wide, like SuperMallSetting.
    /// </summary>
    public class SuperMallTELDATIXSetting
    {
        //账号 Key
        public static string apikey = "YOUR_API_KEY";
        //商铺组 合作密钥
        public static string strshared_Secret = "YOUR_SHARED_SECRET";
    }
}
