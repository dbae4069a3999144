/*
 * Holds this store's settings as public static fields that any code can reassign: mall ids and
 * name, vendor id, and two separate sets of OAuth client id, secret and token. Nested Mothed and
 * Versions each wrap one string, an API method name or a version number, and expose shared static
 * instances. coupon carries one discount line of an order together with a used flag.
 */
using System;

namespace UnionMallSync.SELVONIX
{
    public class SELVONIXSetting
    {
        #region 参数
        public static string App_Key = "";
        public static long TestVenderID = 0;
        public static string TestAppKey = "";
        public static long venderID = 34407;
        public static string UNION_MALL_ID = "JDBSX";
        public static string UNION_MALL_ID_Fater = "JINGDONG";
        public static string UNION_MALL_NAME = "京东SOPBSX店";
        public static string UNION_MALL_CHANNEL = "70";
        /// <summary>
        /// 申请应用时分配的AppKey，比如610102733 
        /// </summary>
        public static string client_id = "YOUR_CLIENT_ID";

        /// <summary>
        /// 申请应用时分配的AppSecret
        /// </summary>
        public static string client_secret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// 通过：api/Auth中获 得accessToken 
        /// </summary>
        public static string token = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// JD请求Url
        /// </summary>
        public static string Url = "https://api.jd.com/routerjson?";
        /// <summary>
        /// 刷新基值(有效期一年)
        /// </summary>
        public static string refresh_token = "YOUR_REFRESH_TOKEN";
        //客户端类型，妥投订单，SOPBSX店铺
        public static string client_id_onsale = "YOUR_CLIENT_ID";
        /// <summary>
        /// With client_id_onsale above and token_onsale below, forms a second credential set,
        /// separate from client_id, client_secret and token.
        /// </summary>
        public static string client_secret_onsale = "YOUR_CLIENT_SECRET";
        public static string token_onsale = "YOUR_ONSALE_ACCESS_TOKEN";
        #endregion

        #region Mothod

        /// <summary>
        /// An instance only wraps a method name. Order and OrderList are shared static instances
        /// whose Name stays settable, so assigning it changes the name for every user; readonly
        /// pins only the reference.
        /// </summary>
        public class Mothed
        {
            private string name;

            public Mothed(string name)
            {
                this.name = name;
            }

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public readonly static Mothed Order = new Mothed("360buy.order.get");
            public readonly static Mothed OrderList = new Mothed("360buy.order.search");
        }
        #endregion

        #region Mothod

        /// <summary>
        /// Same pattern as Mothed for version strings: V1 holds 1.0 and V2 holds 2.0, with Number
        /// settable on the shared instances.
        /// </summary>
        public class Versions
        {
            private string number;

            public Versions(string number)
            {
                this.number = number;
            }

            public string Number
            {
                get { return number; }
                set { number = value; }
            }
            /// <summary>
            /// 第一代
            /// </summary>
            public readonly static Versions V1 = new Versions("1.0");
            /// <summary>
            /// 第二代
            /// </summary>
            public readonly static Versions V2 = new Versions("2.0");
        }
        #endregion


        #region 优惠劵信息
        /// <summary>
        /// One discount entry tied to an order id and SKU id, with a type and a price; a new
        /// instance always starts with IsUsed false, and consumers must set it themselves.
        /// </summary>
        public class coupon
        {
            public coupon(string orderid, string skuid, string type, decimal price)
            {
                _orderid = orderid;
                _skuid = skuid;
                _type = type;
                _price = price;
                _used = false;
            }

            private string _orderid;

            public string OrderID
            {
                get { return _orderid; }
                set { _orderid = value; }
            }

            private string _skuid;

            public string SkuID
            {
                get { return _skuid; }
                set { _skuid = value; }
            }

            private string _type;

            public string Type
            {
                get { return _type; }
                set { _type = value; }
            }

            private decimal _price;

            public decimal Price
            {
                get { return _price; }
                set { _price = value; }
            }

            private bool _used; //已经使用了就为true
            public bool IsUsed
            {
                get { return _used; }
                set { _used = value; }
            }
        }
        #endregion
    }
}
