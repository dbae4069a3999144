/*
 * Wraps the Top API client and OAuth token endpoint for one configured mall. A single shared
 * instance hands out a client that is created on first use from the configured interface URL, app
 * key and a secret read through TaobaoSetting.GetSecretBySQL.
 */
using System.Collections.Generic;
using Top.Api;
using System.Data.SqlClient;

namespace UnionMallSync.TBC2C
{
    public class TBC2CAPI
    {
        /// <summary>
        /// Holds the shared instance; it stays null until Instance is first read.
        /// </summary>
        private static TBC2CAPI instance = null;
        private static readonly object padlock = new object();
        private ITopClient _topClient;
        private string _sessionKey = null;
        private string _authCode = null;

        public TBC2CAPI() { }

        public static TBC2CAPI Instance
        {
            get
            {
                // Taking the lock before both the null check and the creation means two threads
                // reading Instance at once get the same object.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TBC2CAPI();
                    }
                    return instance;
                }
            }
        }

        public ITopClient TopClient
        {
            get
            {
                // The client is created only on first read, so the secret lookup runs once per
                // instance unless the setter later replaces the client.
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(TBC2CSetting.TOP_INTERFACE_URL, TBC2CSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TBC2CSetting.UNION_MALL_ID));
                }
                return _topClient;
            }
            set
            {
                _topClient = value;
            }
        }

        /// <summary>
        /// Posts an authorization_code grant to the OAuth token endpoint, passing the app key as
        /// client_id and the looked-up secret as client_secret.
        /// </summary>
        public void Refresh()
        {
            Top.Api.Util.WebUtils webUtils = new Top.Api.Util.WebUtils();
            string requestUrl = "https://oauth.taobao.com/token";
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("grant_type", "authorization_code");
            parameters.Add("code", "YOUR_AUTHORIZATION_CODE");
            parameters.Add("client_id", TBC2CSetting.APP_KEY);
            parameters.Add("client_secret", TaobaoSetting.GetSecretBySQL(TBC2CSetting.UNION_MALL_ID));
            parameters.Add("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
            string result = webUtils.DoPost(requestUrl, parameters);
            IDictionary<string, string> userInfo;
            string refreshToken;
        }
    }
}
