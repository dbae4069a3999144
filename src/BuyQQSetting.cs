/*
 * Holds settings as public static fields that any code may overwrite at runtime, so a change is
 * seen by every later request in the process. BuyQQProperty reads UNION_MALL_ID to key its storage
 * lookups and inserts. It reads Charset, PureData and QQid to build the request form fields.
 */
using System.Drawing.Imaging;

namespace UnionMallSync
{
    public class BuyQQSetting
    {

        #region QQ网购私有变量-用于用户实例化API时的参数
 /// <summary>
        /// 在QQ网购申请网店时，通过填写资料生成，可以在网店的"开放平台="应用管理=="网店接入"查看
        /// </summary>
        public static string SPID = "YOUR_SPID";
        /// <summary>
        /// 在QQ网购申请网店时，通过填写资料生成，可以在网店的"开放平台="应用管理=="网店接入"查看
        /// </summary>
        public static string SecretKey = "YOUR_SECRET_KEY";
        /// <summary>
        /// 在QQ网购申请网店时，通过填写资料生成，可以在网店的"开放平台="应用管理=="网店接入"查看
        /// </summary>
        public static string TOKEN = "YOUR_TOKEN";
        /// <summary>
        /// 卖家在QQ网购的Q群账号（Uin）
        /// </summary>
        public static int QQid = 0;
        #endregion

        public static string appOAuthID = "YOUR_APP_ID";//sdkqqitem应用
        public static string secretOAuthKey = "YOUR_OAUTH_SECRET";
        public static string accessToken = "YOUR_ACCESS_TOKEN";

        #region q群常规参数
        /// <summary>
        /// Passed as the mall key to every UMCategoryBLL and UMPropertyBLL call in BuyQQProperty,
        /// so changing it switches which stored rows are read and written.
        /// </summary>
        public static string UNION_MALL_ID = "BuyQQ";//网购id
        public static int UNION_MALL_CHANNELID = 26;//网购channelid 
        public static string UNION_MALL_NAME = "QQ网购";//网购名称
        //5，商品信息、6，图书音像、7，服装鞋帽皮具箱包、8，化妆品个护、10，手机数码、12，钟表首饰眼镜、13，五金家装、15，厨具家具收纳、17，家居家纺、18，家电办公电脑游戏、21，母婴玩具、22，运动户外汽车
        public static string ALLOW_CATEGORY = "(1000230),(1000236),(1004465),(1004463),(1000240),(1000187),(1000186)";//允许的类目列表
        #endregion
        #region 常量
        /// <summary>
        /// 默认编码，建议用于英文版卖家
        /// </summary>
        public static string Charset = "utf-8";

        /// <summary>
        ///  默认返回的格式，为XML格式
        /// </summary>
        public static string Format = "xml";

        /// <summary>
        ///  纯净输出，只输出请求方法所需输出节点  1纯净方式 0默认方式
        /// </summary>
        public static string PureData = "1";

        #endregion
    }
}
