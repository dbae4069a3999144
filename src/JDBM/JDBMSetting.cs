/*
 * Holds static settings for the JDBM mall: mall ids, display name, channel code, API credentials
 * and the router URL. It also defines small helper types: enum-like version and method-name
 * holders and a coupon record.
 */
using System;

namespace UnionMallSync.JDBM
{
    public class JDBMSetting
    {
        public JDBMSetting()
        {

        }

        /// <summary>
        /// UNION_MALL_ID keys every UMProductBLL call in JDBMProduct. UNION_MALL_ID_Fater is the id
        /// passed to Get360BuyAllHtml when descriptions are built.
        /// </summary>
        public static string UNION_MALL_ID = "JDBM";

        public static string UNION_MALL_ID_Fater = "JINGDONG";

        public static string UNION_MALL_NAME = "京东BM";

        /// <summary>
        /// JDBMProduct.APIupdateInvy passes this through int.Parse for stock logs, so it must
        /// remain integer text.
        /// </summary>
        public static string UNION_MALL_CHANNEL = "45";
        
        //开发者的appkey和appsecret  
        public static string client_id = "YOUR_CLIENT_ID";//正式
        public static string client_secret = "YOUR_CLIENT_SECRET";

        public static string token = "YOUR_ACCESS_TOKEN";


        public static string Url = "http://gw.api.360buy.com/routerjson?";

        public static string refresh_token = "YOUR_REFRESH_TOKEN";

        /// <summary>
        /// API版本枚举
        /// </summary>
        public  class Versions
        {
            private string number;

            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="number">版本号</param>
            public Versions(string number)
            {
                // Stores the version text; nothing checks its format.
                this.number = number;
            }

            /// <summary>
            /// 获取版本号
            /// </summary>
            public string Number
            {
                set { number = value; }
                get { return number; }
            }

            /// <summary>
            /// V1 and V2 are readonly references, but Number has a setter, so assigning V1.Number
            /// changes the version seen by every user of V1.
            /// </summary>
            public static readonly Versions V1 = new Versions("1.0");
            public static readonly Versions V2 = new Versions("2.0");
        }

        /// <summary>
        /// 方法名枚举
        /// </summary>
        public class Mothed
        {
            private string name;


            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="name">方法名</param>
            public Mothed(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// 获取方法名
            /// </summary>
            public string Name
            {
                set { name = value; }
                get { return name; }
            }

            /// <summary>
            /// Order and OrderList carry the 360buy order get and search method names. Name can be
            /// reassigned, just like Versions.Number.
            /// </summary>
            public static readonly Mothed Order = new Mothed("360buy.order.get");
            public static readonly Mothed OrderList = new Mothed("360buy.order.search");
        }

        public class coupon
        {
            private string _orderid;
            private string _skuid;
            private string _type;
            private decimal _price;
            private bool _used;

            /// <summary>
            /// IsUsed starts false. Every field, including the order id, SKU id, type and price,
            /// can later be changed through its property.
            /// </summary>
            public coupon(string orderid, string skuid, string type, decimal price)
            {
                _orderid = orderid;
                _skuid = skuid;
                _type = type;
                _price = price;
                _used = false;
            }

            public string OrderID
            {
                get { return _orderid; }
                set { _orderid = value; }
            }

            public string SkuID
            {
                get { return _skuid; }
                set { _skuid = value; }
            }

            public string Type
            {
                get { return _type; }
                set { _type = value; }
            }

            public decimal Price
            {
                get { return _price; }
                set { _price = value; }
            }

            public bool IsUsed
            {
                get { return _used; }
                set { _used = value; }
            }
        }
    }
}
