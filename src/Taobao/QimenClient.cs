/*
 * Holds the Qimen endpoint URL, app key and secret, and the Qimen cloud client built from them.
 * The seller-nickname constructor picks all three values and builds the client at once. For listed
 * nicknames the values come from a store's settings class, with the secret read through
 * TaobaoSetting.GetSecretBySQL. Other nicknames use the passed arguments. With the parameterless
 * constructor the client stays null until QClient is first read, so the URL, key and secret must
 * be set before that read.
 */
namespace UnionMallSync.Taobao
{
    /// <summary>
    /// 奇門API客戶端
    /// </summary>
    public class QimenClient
    {
        /// <summary>
        /// Cached client, shared by every QClient read; null until a constructor, the getter or the
        /// setter fills it.
        /// </summary>
        private QimenCloud.Api.DefaultQimenCloudClient _qClient;
        private string _appKey;
        private string _appSercet;
        /// <summary>
        /// Starts as an empty string rather than null, so a client built before the URL is assigned
        /// receives an empty string.
        /// </summary>
        private string _top_INTERFACE_URL = string.Empty;
        /// <summary>
        /// 應用程式Key
        /// </summary>
        public string AppKey { get => _appKey; set => _appKey = value; }
        /// <summary>
        /// 應用程式密鑰
        /// </summary>
        public string AppSercet { get => _appSercet; set => _appSercet = value; }
        /// <summary>
        /// 奇門請求URL
        /// </summary>
        public string TOP_INTERFACE_URL { get => _top_INTERFACE_URL; set => _top_INTERFACE_URL = value; }
        /// <summary>
        /// 奇門API客戶端，未建立時依URL、Key及密鑰建立
        /// </summary>
        public QimenCloud.Api.DefaultQimenCloudClient QClient
        {
            get
            {
                // The client is built only once, from the property values at this moment. Changing
                // AppKey, AppSercet or TOP_INTERFACE_URL later does not rebuild it.
                if (_qClient == null)
                {
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                }
                return _qClient;
            }
            // Setting null makes the next get build a new client from the current property values.
            set { _qClient = value; }
        }
        /// <summary>
        /// 無參數建構函式
        /// </summary>
        public QimenClient()
        {

        }
        /// <summary>
        /// 依賣家暱稱建立奇門API客戶端
        /// </summary>
        public QimenClient(string sellerNick, string qimenurl, string appkey, string appsecret, string sessionkey)
        {
            // Nicknames are matched by exact, case-sensitive string equality. Any nickname not
            // listed, including null, falls to the default branch.
            switch (sellerNick)
            {

                case "佐丹奴官方旗舰店":
                    // In each listed case the qimenurl, appkey and appsecret arguments are
                    // ignored. The URL and key come from that store's settings class.
                    _top_INTERFACE_URL = TaobaoSetting.QimenUrl;
                    _appKey = TaobaoSetting.APP_KEY;
                    // The secret is looked up with the store's UNION_MALL_ID each time this
                    // constructor runs for a listed nickname, rather than being passed in.
                    _appSercet = TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID);
                    // The client is created eagerly here, so later reads of QClient skip the lazy
                    // branch and return this instance.
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;
                case "beaumonde旗舰店":
                    _top_INTERFACE_URL = TALRIBEX.TALRIBEXSetting.QimenUrl;
                    _appKey = TALRIBEX.TALRIBEXSetting.APP_KEY;
                    _appSercet = TaobaoSetting.GetSecretBySQL(TALRIBEX.TALRIBEXSetting.UNION_MALL_ID);
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;
                case "eula官方旗舰店":
                    _top_INTERFACE_URL = TORSALIA.TBULSetting.QimenUrl;
                    _appKey = TORSALIA.TBULSetting.APP_KEY;
                    _appSercet = TaobaoSetting.GetSecretBySQL(TORSALIA.TBULSetting.UNION_MALL_ID);
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;
                case "佐丹奴掌柜":
                    _top_INTERFACE_URL = UnionMallSync.TBC2C.TBC2CSetting.QimenUrl;
                    _appKey = UnionMallSync.TBC2C.TBC2CSetting.APP_KEY;
                    _appSercet = TaobaoSetting.GetSecretBySQL(UnionMallSync.TBC2C.TBC2CSetting.UNION_MALL_ID);
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;
                case "恒岳掌柜":
                    _top_INTERFACE_URL = UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.QimenUrl;
                    _appKey = UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.APP_KEY;
                    _appSercet = TaobaoSetting.GetSecretBySQL(UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.UNION_MALL_ID);
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;
                case "bsx旗舰店":
                    _top_INTERFACE_URL = MIBERA.MIBERASetting.QimenUrl;
                    _appKey = MIBERA.MIBERASetting.APP_KEY;
                    _appSercet = TaobaoSetting.GetSecretBySQL(MIBERA.MIBERASetting.UNION_MALL_ID);
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;
                case "村淘佐丹奴商家":
                    _top_INTERFACE_URL = UnionMallSync.TBCUN.TBCUNSetting.QimenUrl;
                    _appKey = UnionMallSync.TBCUN.TBCUNSetting.APP_KEY;
                    _appSercet = TaobaoSetting.GetSecretBySQL(UnionMallSync.TBCUN.TBCUNSetting.UNION_MALL_ID);
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;
                default:
                    // Unknown nicknames use the caller's URL, key and secret unchanged. Null or
                    // empty arguments go straight into the client.
                    _top_INTERFACE_URL = qimenurl;
                    _appKey = appkey;
                    _appSercet = appsecret;
                    // The client is created from the values assigned just above, since the
                    // properties read back the fields they were stored in.
                    _qClient = new QimenCloud.Api.DefaultQimenCloudClient(TOP_INTERFACE_URL, AppKey, AppSercet);
                    break;

            }
        }
    }
}
