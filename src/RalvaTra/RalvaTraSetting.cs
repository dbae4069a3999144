/*
 * Static settings for this mall channel: the mall ID the order importer uses in logs, mail-role
 * lookups and order-ID lookups, plus a display name, channel ID and mail-server access values.
 */
namespace UnionMallSync.RalvaTra
{
    /// <summary>
    /// 耀点设置类
    /// </summary>
    public class RalvaTraSetting
    {
        public static string UNION_MALL_ID = "RALVATRA100";
        public static string UNION_MALL_NAME = "耀点100";
        public static string CHANNEL_ID = "19";   

        //访问Exchange服务器的数据
        public static string mailUserName = "mailuser";
        public static string mailPassWord = "<password>";
        public static string mailDomain = "CORP";
        public static string mailUrl = @"https://mail.example/EWS/Exchange.asmx";

    }
}
