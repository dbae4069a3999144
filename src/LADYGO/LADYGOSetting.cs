/*
 * Static settings for this mall: its id, display name, channel, posting shop and the folder
 * scanned for order spreadsheets.
 */
namespace UnionMallSync.LADYGO
{
    public class LADYGOSetting
    {
        public static string UNION_MALL_ID = "LADYGO";
        public static string UNION_MALL_NAME = "丽人购";
        public static string UNION_MALL_CHANNEL = "53";
        public static string POST_SHOP = "CID36";

        public static string UNION_MALL_PATH = @"D:\UnionMall\ladygoorder\";

        
    }
}
