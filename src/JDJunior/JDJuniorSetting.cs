/*
 * Static, publicly writable settings for this mall: app key, vendor id, two mall ids, display name
 * and numeric channel.
 */
namespace UnionMallSync.JDJunior
{
    /// <summary>清水参数设置
    /// 
    /// </summary>
    internal class JDJuniorSetting
    {
        #region 参数
        public static string App_Key = "YOUR_APP_KEY";
        public static long venderID = 17306;
        public static string UNION_MALL_ID = "JDJUNIOR";
        public static string UNION_MALL_ID1 = "JINGDONG";
        public static string UNION_MALL_NAME = "京东童装";
        public static int UNION_MALL_CHANNEL = 11;
        #endregion
    }
}
