/*
 * Holds static, writable settings for one mall channel. VANCLSOPProduct reads the mall ID, channel
 * ID, stock filter, SOAP header credentials, Key, IV and SupplierId from here when pushing stock.
 */
using Tiger.Common;

namespace UnionMallSync.VANCL
{
    /// <summary>
    /// Every member is a public static field rather than a constant, so any code can change a value
    /// at runtime, and all readers in the process see the change.
    /// </summary>
    public class VANCLSOPSetting
    {
        #region 公用属性
        /// <summary>
        /// 联盟商城
        /// </summary>
        public static string UNION_MALL_ID = "VANCLSOP";
        /// <summary>
        /// 联盟商城名称
        /// </summary>
        public static string UNION_MALL_NAME = "凡客SOP";
        /// <summary>
        /// 联盟商城店铺code
        /// </summary>
        public static string UNION_MALL_SHOP = "";
        /// <summary>
        /// 联盟商城渠道ID
        /// </summary>
        public static int UNION_MALL_ChannelID = 31;
        /// <summary>
        /// 支付方式描述
        /// </summary>
        public static string PayTypeDesc = "凡客";

        /// <summary>
        /// 库存过滤 0不过滤，1过滤缺货，2过滤在售
        /// </summary>
        public static int InvyFilter = 2;

        /// <summary>
        /// Copied into the storage-sync client's SOAP header the first time VANCLSOPProduct.SSS is
        /// read. A later change does not reach a client that already exists.
        /// </summary>
        public static string HeadUname = "YOUR_HEAD_UNAME";
        public static string HeadPassword = "YOUR_HEAD_PASSWORD";

        /// <summary>
        /// 供货商公钥
        /// </summary>
        public static string publicIdKey = "<RSAKeyValue>\r\n<Modulus>lnh5oST84LhDRr/vA5fvlLpcwapbx3S+83uTOUbZ0WwcGDVpxuy9O9hht1E9wESWDHvltIqpj57PYEtYRVyJvf9KqCTjQJnT+R2W6CKVnWwPR1T0cr1nvSMHwUB68p1pSwnvJJF8cUqkHzIsrMhOFJKrsMut8oH4FL9+/IsT9FE=</Modulus>\r\n<Exponent>AQAB</Exponent>\r\n</RSAKeyValue>";
        /// <summary>
        /// VANCL公钥
        /// </summary>
        public static string PublicKey = "<RSAKeyValue>\r\n<Modulus>nQswOT8AQ9KUB3pCMpcFExAKa905DjDVDzxW8PAqZzGSRqxZqv4+K+r4WGDLn0TBgrrbHbCzNsNQRs5gybG1dwW3Me3+GNF/BI046nXB8AmgjXsFF2hm9MvhK20mm32v0XA9sGfiJ10H5UJfHlMoUIsz9QcJsMMtQrJCGLYr+Uk=</Modulus>\r\n<Exponent>AQAB</Exponent>\r\n</RSAKeyValue>";
        /// <summary>
        /// Used together with IV to encode the stock string in UpdateInvy before it is sent.
        /// </summary>
        public static string Key = "YOUR_KEY";

        public static string IV = "YOUR_IV_";

        /// <summary>
        /// Passed as the first argument of every StorageSync call made by UpdateInvy.
        /// </summary>
        public static string SupplierId = "YOUR_SUPPLIER_ID";
        public static string SupplierSign = "YOUR_SUPPLIER_SIGN";

        public static string Oper = "Lin Hao";
        #endregion

        #region 订单下传接口
        public static string Username = "TestSupplierId";
        public static string Password = "TestSupplierSign";

        public static string client_secret = "YOUR_CLIENT_SECRET";
        public static string client_id = "YOUR_CLIENT_ID";

        public static string callback = "http://www.shop.example";
        public static string name = "示例服饰";

        /// <summary>
        /// 授权认证码
        /// </summary>
        public static string authorization_code = "YOUR_AUTHORIZATION_CODE";

        /// <summary>
        /// 访问授权码
        /// </summary>
        public static string access_token = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// 订单保存(VANCLSOPOrder.DownLoadTradeDetail): 目录、单据模板、仓库、渠道、店铺、销售商城
        /// </summary>
        public static string UNION_MALL_PATH = "";
        public static string BillTemplet = "";
        public static string WareHouse = "";
        public static string VANCLONLYSKUNO = "";
        /// <summary>
        /// Holds the same number as the integer UNION_MALL_ChannelID, but as text. The two are
        /// separate fields, and changing one does not change the other.
        /// </summary>
        public static string UNION_MALL_CHANNEL = "31";
        public static string POST_SHOP = "";
        public static string UNION_MALL_ID_SALE = "VANCLSOP";
        /// <summary>
        /// 发票方式: 默认物理发票，63 不需要
        /// </summary>
        public static int DealSendTypeId = 0;
        /// <summary>
        /// 订单处理状态: 处理完成、出错
        /// </summary>
        public static string ProcessFinishStat = "处理完成";
        public static string ErrorOrderStat = "处理出错";
        #endregion



    }
}
