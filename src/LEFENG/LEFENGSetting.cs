namespace UnionMallSync.LEFENG
{
    /// <summary>
    /// https://app.lefeng.com 开发文档
    /// </summary>
    public class LEFENGSetting
    {
        /// <summary>
        /// Holds connection settings for LEFENG as static fields; the constructor is empty and
        /// nothing here is read from configuration.
        /// </summary>
        public LEFENGSetting()
        { }

        /// <summary>
        /// 网店的唯一标识
        /// </summary>
        public static string UNION_MALL_ID = "LEFENG";
        /// <summary>
        /// 渠道ID  乐蜂新加
        /// </summary>
        public static int UNION_MALL_CHANNELID = 44;
        /// <summary>
        /// 网店名称
        /// </summary>
        public static string UNION_MALL_NAME = "乐蜂网";
        /// <summary>
        /// App Key
        /// </summary>
        public static string app_Key = "YOUR_APP_KEY";
        /// <summary>
        /// Secret Key
        /// </summary>
        public static string app_Secret = @"YOUR_APP_SECRET";
        /// <summary>
        /// 授权令牌：向乐蜂申请获得access_token后，建议存储到自己的数据库中，以后可重复使用，不用每次重复获取。
        /// </summary>
        public static string access_token = @"YOUR_ACCESS_TOKEN";
        /// <summary>
        /// 刷新令牌
        /// </summary>
        public static string refresh_token = "YOUR_REFRESH_TOKEN";
        /// <summary>
        /// 固定值 该参数通过链接访问地址返回的第一个字符串判断系统运行环境，从而调用正确的api
        /// </summary>
        public static string url = @"https://api.lefeng.com/open/rest";
    }
}
