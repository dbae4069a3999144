/*
 * Holds the static configuration shared by the mall classes. This covers the store identifiers
 * used as keys in business-layer calls, the agent ID and command codes placed in each request's
 * ctrl block, endpoint URLs, and key file paths. It also sets the text encoding used both to send
 * requests and to read replies. The fields are mutable public statics, so changing one affects
 * every caller.
 */
using System.Text;

namespace UnionMallSync._3G
{
    public class _3GSetting
    {

        public static string UNION_MALL_NAME = "3G商城佐丹奴官方旗舰店";
        public static string UNION_MALL_ID = "3G";
        public static int UNION_MALL_ChannelID = 16;
        public static string AgentID = "YOUR_AGENT_ID";
        public static string Cmd_UploadProduct = "1000";
        public static string Cmd_OrderStatus = "1001";
        public static string Cmd_DownloadOrder = "1002";
        public static string Cmd_ProductStock = "1003";


        public static string PrivateKeyPath = @"c:\3G\private.dsa.java.key";
        public static string PublicKeyPath = @"c:\3G\GGMall.public.dsa.key";


        public static string Url_UploadProduct = "http://mall.3g.cn/CommService/ProductImport.ashx";
        public static string Url_OrderStatus = "http://mall.3g.cn/CommService/OrderStatusCharge.ashx";
        public static string Url_OrderList = "http://mall.3g.cn/CommService/OrderListQuery.ashx";
        public static string Url_ProductStock = "http://mall.3g.cn/CommService/ProductStock.ashx";

        public static System.Text.Encoding Coding = System.Text.Encoding.GetEncoding("utf-8");
    }
}
