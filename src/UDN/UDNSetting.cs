using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using UnionMallEntity;

namespace UnionMallSync.UDN
{
    /// <summary>
    /// UDN的配置
    /// </summary>
    public class UDNSetting
    {
        //用户ID
        public static string vndxuid = "YOUR_VENDOR_ID";
        //UDN的商城ID
        public static string UNION_MALL_ID = "UDN";
        //产品市场
        public static string UNION_MALL_Market = "TW";
        //渠道名称
        public static string UNION_MALL_NAME = "UDN購物平臺";
        //渠道ID
        public static int UNION_MALL_CHANNELID = 302;//数据库的ID
        //API URL
        public static string UNION_API_URL = "https://spm.udn.com/";

    }
}
