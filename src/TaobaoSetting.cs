/*
 * Static configuration for the Taobao channel: gateway URLs, app credentials, store identity and
 * numeric template IDs, all read directly as public static fields. Two helpers fetch per-site
 * token values from the database through the um_gettoken stored procedure. ReturnStatus lists
 * refund states, with Chinese display text in Description attributes.
 */
using System;
using System.Data.SqlClient;
using System.ComponentModel;

namespace UnionMallSync
{
    public class TaobaoSetting
    {
        public static string QimenUrl = "http://2usrc429eg.api.taobao.com/router/qm";
        public static string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";
        public static string APP_KEY = "YOUR_APP_KEY";
        public static string APP_SERCET = "YOUR_APP_SECRET";
        public static string TOP_SESSION = "YOUR_TOP_SESSION";
        public static string UNION_MALL_ID = "TAOBAO";
        public static string UNION_MALL_NAME = "示例官方旗舰店";
        public static string UNION_MALL_CHANNEL = "1";
        public static string Default_Props = "20000:29485;";
        public static string Bran_Props = "29485";
        public static long AddressId = 5700288;
        public static string CompleteAddress = "示例省示例市示例区示例路1号示例网上仓库";
        public static long PostageID = 1687224;
        public static long AfterSaleID = 2150679;
        public static long ItemTextID = 1323272;
        public static int UNION_MALL_CHANNELID = 1;
        //0: 买家已经申请退款等待卖家同意1: 卖家已经同意退款等待买家退货2: 买家已经退货，等待卖家确认收货3: 卖家拒绝退款4: 退款关闭5: 退款成功
        public enum ReturnStatus
        {
            /// <summary>
            /// Values take their default ordinals in declaration order, so WAIT_SELLER_AGREE is 0
            /// and SUCCESS is 5, matching the numbering in the comment above.
            /// </summary>
            [Description("买家已经申请退款，等待卖家同意")]
            WAIT_SELLER_AGREE,
            [Description("卖家已经同意退款，等待买家退货")]
            WAIT_BUYER_RETURN_GOODS,
            [Description("买家已经退货，等待卖家确认收货")]
            WAIT_SELLER_CONFIRM_GOODS,
            [Description("卖家拒绝退款")]
            SELLER_REFUSE_BUYER,
            [Description("退款关闭")]
            CLOSED,
            [Description("退款成功")]
            SUCCESS

        }


        /// <summary>
        /// Site " tb " is upper-cased, trimmed and has single quotes doubled, giving the call
        /// um_gettoken 'TB','TOP_SESSION', and the scalar result is returned as text. Any database
        /// error, or a null scalar that makes ToString throw, yields an empty string, while a null
        /// site throws before the try.
        /// </summary>
        public static string GetSessoinBySQL(string site)
        {
            string sql = "um_gettoken '{0}','{1}'";
            string sql_cmd = string.Format(sql, site.ToUpper().Trim().Replace("'", "''"), "TOP_SESSION");
            string top_session = string.Empty;
            try
            {
                top_session = Tiger.Common.DBClient.GetScalar(sql_cmd, Tools.tiger13eshopconn).ToString();
            }
            catch (Exception)
            {
                top_session = "";
            }
            return top_session;
        }

        /// <summary>
        /// Same lookup as GetSessoinBySQL but with the key name APP_SERCET, and the same
        /// empty-string result on failure.
        /// </summary>
        public static string GetSecretBySQL(string site)
        {
            string sql = "um_gettoken '{0}','{1}'";
            string sql_cmd = string.Format(sql, site.ToUpper().Trim().Replace("'", "''"), "APP_SERCET");
            string top_secret = string.Empty;
            try
            {
                top_secret = Tiger.Common.DBClient.GetScalar(sql_cmd, Tools.tiger13eshopconn).ToString();
            }
            catch (Exception)
            {
                top_secret = "";
            }
            return top_secret;
        }
 
    }
}
