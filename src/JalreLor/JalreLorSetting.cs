/*
 * Holds the JalreLor channel's static configuration: IDs, display name, channel code, shop and
 * carrier, plus the Host, Pid and Sign_key that JalreLorProduct copies onto its controller.
 * UNION_MALL_ID keys product queries, while UNION_MALL_ID1 names the export folder.
 */
namespace UnionMallSync.JalreLor
{
    public class JalreLorSetting
    {
        public static string UNION_MALL_ID = "VELRETRA";
        public static string UNION_MALL_ID1 = "JALRELOR";
        public static string UNION_MALL_NAME = "好乐买";
        public static string UNION_MALL_CHANNEL = "24";
        public static string UNION_MALL_EMAIL = "JALRELOR@eshop.example";

        public static string UNION_MALL_SHOP = "CID07";
        public static string UNION_MALL_SHIPCMP = "佐丹奴快递";

        public static int Pid = 0;
        public static string Sign_key = "YOUR_SIGN_KEY";
        public static string Host = "http://platform.velretra.com";
    }
}
