/*
 * Instance creates its one object under a lock. TopClient builds its DefaultTopClient on the first
 * read from the MIBERA gateway URL, the app key and the secret stored for the MIBERA mall id.
 * Refresh separately posts a refresh-token grant with the same key and secret.
 */
using System.Collections.Generic;
using Top.Api; 
using Top.Api.Util;
using Top.Api.Domain;
namespace UnionMallSync.MIBERA
{
    /// <summary>
    /// Holds one lazily built TOP client for the MIBERA store, shared through the Instance
    /// singleton.
    /// </summary>
    public class TBBSXAPI
    {
        private ITopClient _topClient;

        private string _sessionKey = null;
        private string _authCode = null;

        #region 线程安全单例模式实现
        private static TBBSXAPI instance = null;       
        private static readonly object padlock = new object();
        public static TBBSXAPI Instance
        {
            get
            {
                // Every read of Instance takes the lock, not only the first, so creating and
                // returning the object is serialized across threads.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TBBSXAPI();
                    }
                    return instance;
                }
            }
        }
        #endregion

        public ITopClient TopClient
        {
            get
            {
                // Assigning null through the setter makes the next read build a new client, which
                // also reads the secret from the database again.
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(MIBERASetting.TOP_INTERFACE_URL, MIBERASetting.APP_KEY, TaobaoSetting.GetSecretBySQL(MIBERASetting.UNION_MALL_ID));
                }
                return _topClient;
            }
            set { _topClient = value; }
        }

        /// <summary>
        /// Sends client_id, client_secret, grant_type and refresh_token as form fields through
        /// WebUtils.DoPost. The reply is kept only in a local variable, so neither _topClient nor
        /// the session fields change.
        /// </summary>
        public void Refresh()
        {
            WebUtils webUtils = new WebUtils();
            string url = "https://oauth.taobao.com/token";
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("client_id", MIBERASetting.APP_KEY);
            parameters.Add("client_secret", TaobaoSetting.GetSecretBySQL(MIBERASetting.UNION_MALL_ID));
            parameters.Add("grant_type", "refresh_token");
            parameters.Add("refresh_token", "YOUR_REFRESH_TOKEN");
            var result = webUtils.DoPost(url, parameters);
        }
    }
}
