/*
 * Provides one shared Taobao Open Platform (TOP) client object and a call that requests an OAuth
 * token. The Instance property creates the object under a lock on first access. TopClient builds a
 * DefaultTopClient from the channel settings on first use unless one has been assigned. Refresh
 * posts an authorization-code grant to the token endpoint.
 */
using System.Collections.Generic;
using Top.Api;
using Top.Api.Util;
using Top.Api.Response;

namespace UnionMallSync.TBC2CLAZADA
{
    public class TBC2CAPI
    {
        public TBC2CAPI()
        {
        }

        /// <summary>
        /// Created on the first read of Instance. It is read and written only inside the padlock
        /// section.
        /// </summary>
        static TBC2CAPI instance = null;
        static readonly object padlock = new object();

        public static TBC2CAPI Instance
        {
            get
            {
                // Every read takes the lock, not only the first, so concurrent first reads cannot
                // create two instances.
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
        private ITopClient _topClient;

        public ITopClient TopClient
        {
            get
            {
                // An assigned client, for example one set by a caller, is kept. A new one is built
                // only while the field is null.
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.TOP_INTERFACE_URL, UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.APP_KEY, UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.APP_SERCET);
                }
                return _topClient;
            }
            set { this._topClient = value; }
        }

        #region 属性变量
        private string _sessionKey = null;
        private string _authCode = null;

        #endregion

        /// <summary>
        /// Get ATO Session key
        /// </summary>
        public void Refresh()
        {
            WebUtils Web = new WebUtils();

            string apiURLTaobao = "https://oauth.taobao.com/token";
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // These are the standard OAuth 2.0 form fields for exchanging an authorization code.
            // The out-of-band redirect URI means no browser redirect target is needed.
            parameters.Add("grant_type", "authorization_code");
            parameters.Add("code", "YOUR_AUTHORIZATION_CODE");
            parameters.Add("client_id", UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.APP_KEY);
            parameters.Add("client_secret", UnionMallSync.TBC2CLAZADA.TBC2CLAZADASetting.APP_SERCET);
            parameters.Add("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");

            // The response body comes back as a string and is held only in this local.
            string resultObj = Web.DoPost(apiURLTaobao, parameters);
        }
    }

}
