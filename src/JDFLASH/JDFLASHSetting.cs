namespace UnionMallSync.JDFLASH
{
    /// <summary>
    /// 京东闪购参数
    /// The handlers here follow the JDBM store (JDBMSetting: Mothed, Versions, coupon, the request
    /// URL); this store has its own mall id and channel, and the keys of the JD vendor centre
    /// (JDVC) whose purchase and return orders it reads.
    /// </summary>
    public class JDFLASHSetting : JDBM.JDBMSetting
    {
        public static new string UNION_MALL_ID = "JDFLASH";

        public static new string UNION_MALL_ID_Fater = "JINGDONG";

        public static new string UNION_MALL_NAME = "京东闪购";

        public static new string UNION_MALL_CHANNEL = "102";

        //开发者的appkey和appsecret
        public static new string client_id = "YOUR_CLIENT_ID";
        public static new string client_secret = "YOUR_CLIENT_SECRET";

        public static new string token = "YOUR_ACCESS_TOKEN";

        public static new string Url = "https://api.jd.com/routerjson?";

        /// <summary>
        /// 京东自营(VC)站点：日志、邮件角色和库里的授权参数都按此名存取
        /// </summary>
        public static string JDVCSIte = "JDVC";

        public static string JDVC_client_id = "YOUR_CLIENT_ID";
        public static string JDVC_client_secret = "YOUR_CLIENT_SECRET";
        public static string JDVC_token = "YOUR_REFRESH_TOKEN";
    }
}
