/*
 * Holds one shared client for calling the TOP API with the TALRIBEX app key and secret, plus a
 * request for a token refresh. Instance creates the single object under a lock on first use.
 * TopClient builds a DefaultTopClient on first read, and its setter lets another client replace
 * it.
 */
using System;

using System.Collections.Generic;




using Top.Api;

using Top.Api.Request;

using Tiger.Common;

using Top.Api.Util;



namespace UnionMallSync.TALRIBEX
{
    public class TBBMAPI
    {
        private static TBBMAPI instance = null;

        private static readonly object padlock = new object();

        public static TBBMAPI Instance
        {
            get
            {
                // The lock makes concurrent first callers receive the same instance.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TBBMAPI();
                    }
                    return instance;
                }
            }
        }

        private Top.Api.ITopClient _topClient;
        public Top.Api.ITopClient TopClient
        {
            get
            {
                // The client is built only on the first read, unless the setter has already
                // supplied one.
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(TALRIBEXSetting.TOP_INTERFACE_URL, TALRIBEXSetting.APP_KEY, TALRIBEXSetting.APP_SERCET);
                }
                return _topClient;
            }
            set
            {
                _topClient = value;
            }
        }
        private string _sessionKey = null;
        private string _authCode = null;
        /// <summary>
        /// Posts a refresh_token grant, with the app key and secret as form fields, to the OAuth
        /// token endpoint.
        /// </summary>
        public void Refresh()
        {
            WebUtils client = new WebUtils();

            string url = "https://oauth.taobao.com/token";
            IDictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("client_id", TALRIBEXSetting.APP_KEY);
            paras.Add("client_secret", TALRIBEXSetting.APP_SERCET);
            paras.Add("grant_type", "refresh_token");
            paras.Add("refresh_token", "YOUR_REFRESH_TOKEN");

            String strReturn = client.DoPost(url, paras);

        }
    }
}
