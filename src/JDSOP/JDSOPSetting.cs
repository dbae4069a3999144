namespace UnionMallSync.JDSOP
{
    /// <summary>
    /// 京东SOP店参数
    /// The SOP stores share one shape of settings (SELVONIXSetting: Mothed, Versions, coupon, the
    /// request URL); this store has its own mall id, channel, vendor and keys.
    /// </summary>
    public class JDSOPSetting : SELVONIX.SELVONIXSetting
    {
        #region 参数
        public static new string App_Key = "";
        public static new long TestVenderID = 0;
        public static new string TestAppKey = "";
        /// <summary>
        /// Vendor number that identifies this store to the mall.
        /// </summary>
        public static new long venderID = 0;
        public static new string UNION_MALL_ID = "JDSOP";
        public static new string UNION_MALL_ID_Fater = "JINGDONG";
        public static new string UNION_MALL_NAME = "京东SOP店";
        /// <summary>
        /// The channel whose on-sale stock JDSOPOnSale clears and saves ("101").
        /// </summary>
        public static new string UNION_MALL_CHANNEL = "101";
        public static new string client_id = "YOUR_CLIENT_ID";
        public static new string client_secret = "YOUR_CLIENT_SECRET";
        public static new string token = "YOUR_ACCESS_TOKEN";
        public static new string refresh_token = "YOUR_REFRESH_TOKEN";
        #endregion
    }
}
