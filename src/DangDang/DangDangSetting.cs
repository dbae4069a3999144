/*
 * Static, publicly writable values for the Dangdang connection: the shop id, mall id, display name
 * and channel number for this mall, plus the open-API endpoint and the key, secret and token used
 * to call it.
 */
namespace UnionMallSync.DangDang
{
    public class DangdangSetting
    {
      public static  string ShopId = "10723";
      public static string App_Key = "YOUR_APP_KEY";
      public static string UNION_MALL_ID = "DANGDANG";
      public static string UNION_MALL_NAME = "当当商城";
      public static int UNION_MALL_ChannelID = 4;

      public static string url = "http://api.open.dangdang.com/openapi/rest";
      public static string AppKey = "YOUR_APP_ID";
      public static string AppSecret = "YOUR_APP_SECRET";
      public static string accessTokey = "YOUR_ACCESS_TOKEN";
      private string md5Sn = "YOUR_MD5_SN";

    }
}
