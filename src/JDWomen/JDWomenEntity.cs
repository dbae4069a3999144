/*
 * Defines the data shapes for a product read from a mall channel, plus static settings for calling
 * that channel's API gateway. A JDItem holds one product's text fields and a list of JDSku
 * entries, each a size with an on-hand count. JDWomenSetting keeps credentials, mall identifiers,
 * channel codes and the endpoint as shared statics. It also nests Mothed and Versions, which wrap
 * API method names and version strings as predefined instances.
 */
using System.Collections.Generic;

namespace UnionMallSync.JDWomen
{
    public class JDItem
    {
        public string name,url,code,colr,colrName, ori, curr;
        public string htmlDesc;
        /// <summary>
        /// SkunArr starts as an empty list, so callers can add sizes right away without a null
        /// check.
        /// </summary>
        public List<JDSku> SkunArr = new List<JDSku>();
    }
    public class JDSku
    {
        public string size, sizeName;
        public long onhand;

        /// <summary>
        /// The parameterless constructor leaves size and sizeName null and onhand at zero.
        /// </summary>
        public JDSku() { }
        public JDSku(string Size, string SizeName, long Onhand)
        {
            size = Size; sizeName = SizeName; onhand = Onhand;
        }
    }

    /// <summary>
    /// 京东女装设置
    /// </summary>
    public class JDWomenSetting
    {
        //应用Key
        public static string App_Key = "YOUR_APP_KEY";
        //投资者ID
        public static long venderID = 17306;
        //统一商城ID唯一标识（商城名称加4位随数）
        public static string UNION_MALL_ID = "JDWOMEN";
        /// <summary>
        /// Every setting below is a non-readonly static field, so any code can reassign it at run
        /// time.
        /// </summary>
        public static string UNION_MALL_ID1 = "JINGDONG";
        //统一商城名称
        public static string UNION_MALL_NAME = "京东女装";
        //统一商城在子集表中的对应值  VIEW_PARTNER_TYPE
        public static int UNION_MALL_CHANNEL = 11;
        //统一商城在子集表中的对应值
        public static int UNION_MALL_CHANNEL_byonsaleinvy = 25;

        //以下为正式使用的appkey
        public static string client_id = "YOUR_CLIENT_ID";
        /// <summary>
        /// These credentials are process-wide statics, so changing one changes it for every caller
        /// that builds a request.
        /// </summary>
        public static string client_secret = "YOUR_CLIENT_SECRET";
        public static string token = "YOUR_ACCESS_TOKEN";
        public static string Url = "http://gw.api.360buy.com/routerjson?";

        /// <summary>
        /// 系统级参数 不能作废
        /// </summary>
        #region 系统级参数
        public class Mothed
        {
            private string _name;
            public Mothed(string name)
            {
                this._name = name;
            }
            /// <summary>
            /// 接口的名称
            /// </summary>
            public string Name
            {
                get { return _name; }
                // The Order and OrderList instances are readonly only as references, so setting
                // Name on one changes the method name for all users of it.
                set { _name = value; }
            }

            /// <summary>
            /// 听单
            /// </summary>
            public static readonly Mothed Order = new Mothed("360buy.order.get");
            /// <summary>
            /// 订单列表
            /// </summary>
            public static readonly Mothed OrderList = new Mothed("360buy.order.search");
        }

        /// <summary>
        /// 版本数
        /// </summary>
        public class Versions
        {
            private string _number;
            public Versions(string number)
            {
                this._number = number;
            }

            /// <summary>
            /// 版本数字
            /// </summary>
            public string Number
            {
                get { return _number; }
                // V1 and V2 can also be changed through this setter, even though the instances are
                // readonly.
                set { _number = value; }
            }

            /// <summary>
            /// 版本号1 不会改变了
            /// </summary>
            public static readonly Versions V1 = new Versions("1.0");
            /// <summary>
            /// 版本号2  将来可能会用到
            /// </summary>
            public static readonly Versions V2 = new Versions("2.0");
        }

        #endregion

    }
}
