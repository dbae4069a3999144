using System.ComponentModel;





namespace UnionMallSync.MIBERA
{
    /// <summary>
    /// Fixed connection and identity values for the MIBERA shop. UNION_MALL_NAME is the shop name
    /// passed to the sync client, and UNION_MALL_ID selects the mail recipients.
    /// </summary>
    public class MIBERASetting
    {
        public static string QimenUrl = "http://2usrc429eg.api.taobao.com/router/qm";

        public static string TOP_INTERFACE_URL = "http://gw.api.taobao.com/router/rest";

        public static string APP_KEY = "YOUR_APP_KEY";

        public static string APP_SERCET = "YOUR_APP_SECRET";

        public static string TOP_SESSION = "YOUR_TOP_SESSION";

        public static string UNION_MALL_ID = "MIBERA";

        public static string UNION_MALL_FATER = "TAOBAO";

        public static string UNION_MALL_NAME = "bsx旗舰店";

        public static string UNION_MALL_CHANNEL = "57";

        public static string Default_Props = "20000:5962194;";

        public static long PostageID = 2031225050; //运费模板id

        public static int UNION_MALL_CHANNELID = 57;

        /// <summary>
        /// Refund states. The Description texts are the readable labels for each value.
        /// </summary>
        public enum ReturnStatus 
        {
            [Description("买家已经申请退款，等待卖家同意")]
            WAIT_SELLER_AGREE,  //买家已经申请退款，等待卖家同意

            [Description("卖家已经同意退款，等待买家退货")]
            WAIT_BUYER_RETURN_GOODS,//卖家已经同意退款，等待买家退货

            [Description("买家已经退货，等待卖家确认收货")]
            WAIT_SELLER_CONFIRM_GOODS,//买家已经退货，等待卖家确认收货

            [Description("卖家拒绝退款")]
            SELLER_REFUSE_BUYER,//	卖家拒绝退款

            [Description("退款关闭")]
            CLOSED,//退款关闭

            [Description("退款成功")]
            SUCCESS,//退款成功,
        }
    }

}
