namespace UnionMallSync.SuNingOS
{
    /// <summary>
    /// 苏宁自营(OS)的商城标识与接口设置
    /// </summary>
    public class SuNingOSSetting
    {
        /// <summary>
        /// Queue rows of site SUNING reach SuNingOSOrder/SuNingOSProduct (see Handler.HandleRequest).
        /// </summary>
        public static string UNION_MALL_ID = "SUNING";
        public static string UNION_MALL_NAME = "苏宁自营";
        public static int UNION_MALL_CHANNELID = 40;

        /// <summary>
        /// Credentials and endpoint of the open platform; placeholders to be set per deployment.
        /// </summary>
        public static string APP_KEY = "YOUR_APP_KEY";
        public static string APP_SERCET = "YOUR_APP_SECRET";
        public static string TOP_INTERFACE_URL = "https://open.suning.com/api/http/sopRequest";
        public static string BrandCode = "YOUR_BRAND_CODE";
        public static string supplierCode = "YOUR_SUPPLIER_CODE";
    }
}
