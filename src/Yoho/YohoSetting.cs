using System.ComponentModel;

namespace UnionMallSync.Yoho
{
    public class YohoSetting
    {

        public YohoSetting()
        {
        }

        #region 字段

        /// <summary>
        /// Public static fields, so any code can change them at runtime and every user shares the
        /// change.
        /// </summary>
        public static string UNION_MALL_ID = "YOHO";
        public static string CHANNEL_ID = "22";
        //品牌码
        public static string BrandID = "194,195";

        public static string AppKey = "";
        /// <summary>
        /// This email also stands in for buyer name, receiver and payment ID on imported orders.
        /// </summary>
        public static string Email = "yoho@brand.example";
        public static string Url = "http://203.0.113.10:8080/brandorder.ashx";
        #endregion

        /// <summary>
        /// 系统请求访问类型
        /// </summary>
        public enum ITYPE
        {
            /// <summary>
            ///提取订单 2.提取订单接口 2.1.提取订单接口(POST uft8特例)
            /// </summary>
            [Description("提取订单")]
            getorderlist = 0,
            /// <summary>
            /// 订单状态变更接口
            /// </summary>
            [Description("发货")]
            sendgoods = 1
        }

        /// <summary>
        /// 订单状态
        /// </summary>
        public enum OrderStat
        {
            /// <summary>
            /// 未发货
            /// </summary>
            [Description("未发货")]
            orderNoSend=1,
            /// <summary>
            /// 已发货
            /// </summary>
            [Description("已发货")]
            orderSend=2,
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        public enum OrderType
        {
            /// <summary>
            /// 全部订单
            /// </summary>
            [Description("全部订单")]
            ALL=0,
            /// <summary>
            /// 货到付款订单
            /// </summary>
            [Description("货到付款订单")]
            COD=1,
            /// <summary>
            /// 在线支付订单
            /// </summary>
            [Description("在线支付订单")]
            ONLINE=2,
        } 
       
    }
}
