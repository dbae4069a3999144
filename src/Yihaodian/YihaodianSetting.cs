/*
 * Static mall ID, channel ID and check code used by the 一号店 sync classes.
 */
namespace UnionMallSync.Yihaodian
{
    public class YihaodianSetting
    {
        public static string UNION_MALL_ID = "YIHAODIAN";
        public static int UNION_MALL_ChannelID = 8;
        public static string CHECKCODE = "YOUR_CHECK_CODE";

    }
}
