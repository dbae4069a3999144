/*
 * Holds static settings for this mall's API access and identity, which the sync classes read.
 * These cover the service endpoints, app credentials and session, the mall ID, name and channel in
 * both string and number form, default properties, a postage ID, and the refund status codes with
 * their display text.
 */
using UnionMallBll;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;

namespace UnionMallSync.TALRIBEX
{
    /// <summary>
    /// All members are public static fields that are not read-only, so any caller can change them
    /// for the whole process.
    /// </summary>
    public class TALRIBEXSetting
    { public static string QimenUrl = "http://2usrc429eg.api.taobao.com/router/qm";
        public TALRIBEXSetting()
        { }
        public static string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";
        public static string APP_KEY = "YOUR_APP_KEY";
        public static string APP_SERCET = "YOUR_APP_SECRET";
        public static string TOP_SESSION = "YOUR_SESSION_KEY";

        /// <summary>
        /// Passed as the mall key to the BLL calls, the mail lookups and the TmallItem constructor.
        /// </summary>
        public static string UNION_MALL_ID = "TALRIBEX";
        public static string UNION_MALL_FATER = "TAOBAO";//for taobao product
        public static string UNION_MALL_NAME = "melvavex旗舰店";
        public static string UNION_MALL_CHANNEL = "48";
        public static string Default_Props = "20000:86875590;";
        /// <summary>
        /// Must stay equal to UNION_MALL_CHANNEL. Stock sync passes this number to SaveInvyLog and
        /// CancelOnhandMovementByStyle.
        /// </summary>
        public static int UNION_MALL_CHANNELID = 48;
        

        /// <summary>
        /// 物流
        /// </summary>
        public static long PostageID = 1300502080;
        /// <summary>
        /// Values are fixed explicitly from 0 to 5. Each carries its Chinese text in a Description
        /// attribute that can be read through reflection.
        /// </summary>
        public enum ReturnStatus
        {

            /// <summary>
            /// 买家已经申请退款，等待卖家同意
            /// </summary>
            [System.ComponentModel.Description("买家已经申请退款，等待卖家同意")]
            WAIT_SELLER_AGREE =0,
            /// <summary>
            /// 卖家已经同意退款，等待买家退货
            /// </summary>
            [System.ComponentModel.Description("卖家已经同意退款，等待买家退货")]
            WAIT_BUYER_RETURN_GOODS =1,
            /// <summary>
            /// 买家已经退货，等待卖家确认收货
            /// </summary>
            [System.ComponentModel.Description("买家已经退货，等待卖家确认收货")]
            WAIT_SELLER_CONFIRM_GOODS =2,
            /// <summary>
            /// 卖家拒绝退款
            /// </summary>
            [System.ComponentModel.Description("卖家拒绝退款")]
            SELLER_REFUSE_BUYER =3,
            /// <summary>
            /// 退款关闭
            /// </summary>
            [System.ComponentModel.Description("退款关闭")]
            CLOSED =4,
            /// <summary>
            /// 退款成功
            /// </summary>
            [System.ComponentModel.Description("退款成功")]
            SUCCESS=5,
        }
    }
}
