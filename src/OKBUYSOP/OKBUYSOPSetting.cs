namespace UnionMallSync.OKBUYSOP
{
    /// <summary>
    /// Settings of the OKBUYSOP channel (好乐买 SOP): the supplier API of the main storefront (GIO)
    /// and of the TELDATIX storefront, and the folder the return spreadsheets are read from.
    /// </summary>
    public class OKBUYSOPSetting
    {
        public static string UNION_MALL_ID = "OKBUYSOP";
        public static string UNION_MALL_NAME = "好乐买SOP";
        /// <summary>
        /// 退货表格目录
        /// </summary>
        public static string UNION_MALL_PATH = "D:\\UnionMall\\okbuysoporder\\";

        /// <summary>
        /// 接口地址，OKBUYSOPApi.postData 在其后接 /supplier/api/...
        /// </summary>
        public static string Host = "http://platform.velretra.com";
        public static string GIOPid = "YOUR_PID";
        public static string GIOSign_key = "YOUR_SIGN_KEY";
        public static string TELDATIXPid = "YOUR_TELDATIX_PID";
        public static string TELDATIXSign_key = "YOUR_TELDATIX_SIGN_KEY";
    }
}
