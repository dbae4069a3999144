/*
 * Static settings for the TBUL mall that the sync code reads: gateway endpoints, app credentials,
 * mall ID and name, channel number, default properties and postage ID. It also holds a refund
 * status enum whose Description attributes carry the status text.
 */
using UnionMallSync.Taobao;

namespace UnionMallSync.TORSALIA
{
    public class TBULSetting
    {
        /// <summary>
        /// Every member is static, so the values can be read without creating an instance.
        /// </summary>
        public TBULSetting()
        {
        }

		public static string QimenUrl="http://2usrc429eg.api.taobao.com/router/qm";
        public static string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";
        public static string APP_KEY = "YOUR_APP_KEY";
        public static string APP_SERCET = "YOUR_APP_SECRET";
        public static string TOP_SESSION = "YOUR_TOP_SESSION";

        /// <summary>
        /// Key that TBULProduct passes to its product, warehouse stock and email-role lookups for
        /// this mall.
        /// </summary>
        public static string UNION_MALL_ID = "TBUL";
        public static string UNION_MALL_FATER = "TAOBAO";
        public static string UNION_MALL_NAME = "eula官方旗舰店";
        public static string UNION_MALL_CHANNEL = "49";
        public static string Default_Props = "20000:658588667;";
        public static long PostageID = 1353886350;
        /// <summary>
        /// TBULProduct passes this integer form to inventory logging and onhand-movement
        /// cancellation; UNION_MALL_CHANNEL holds the same number as a string.
        /// </summary>
        public static int UNION_MALL_CHANNELID = 49;
        


        //退货状态枚举
        public enum ReturnStatus
        {
            /// <summary>
            /// Each member carries its display text in a DescriptionAttribute, which can be read
            /// back through reflection.
            /// </summary>
            [System.ComponentModel.DescriptionAttribute("买家已经申请退款，等待卖家同意")]
            WAIT_SELLER_AGREE,
            [System.ComponentModel.DescriptionAttribute("卖家已经同意退款，等待买家退货")]
            WAIT_BUYER_RETURN_GOODS,
            [System.ComponentModel.DescriptionAttribute("买家已经退货，等待卖家确认收货")]
            WAIT_SELLER_CONFIRM_GOODS,
            [System.ComponentModel.DescriptionAttribute("卖家拒绝退款")]
            SELLER_REFUSE_BUYER,
            [System.ComponentModel.DescriptionAttribute("退款关闭")]
            CLOSED,
            [System.ComponentModel.DescriptionAttribute("退款成功")]
            SUCCESS
        }

    }

}
