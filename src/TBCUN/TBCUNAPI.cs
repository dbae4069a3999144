/*
 * Keeps one shared TBCUNAPI object. It lazily creates a Top API client from the TBCUN endpoint,
 * the app key and a secret read through TaobaoSetting.GetSecretBySQL for the mall ID. It can also
 * form-post a refresh-token grant to the Taobao OAuth token endpoint.
 */
using System;
using System.Collections.Generic;
using Top.Api;
using Top.Api.Util;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;

namespace UnionMallSync.TBCUN
{
    /// <summary>
    /// Taobao top SDK api 类
    /// </summary>
    public class TBCUNAPI
    {
        private ITopClient _topClient;
        private string _sessionKey = null;
        private string _authCode = null;

        #region 单实例基类代码
        // 定义一个静态变量来保存类的实例
        private static TBCUNAPI instance = null;
        // 定义一个标识确保线程同步
        private static readonly object padlock = new object();

        #endregion

        /// <summary>
        /// Public, so callers can still create instances apart from the one that Instance holds.
        /// </summary>
        public TBCUNAPI()
        {
        }

        public static TBCUNAPI Instance
        {
            get
            {
                // The lock is taken on every read, so two threads arriving at the same moment
                // cannot each create an instance.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TBCUNAPI();
                    }
                    return instance;
                }
            }
        }


        public ITopClient TopClient
        {
            get
            {
                // The secret is looked up only on first use; later reads return the same client
                // until the setter replaces it.
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(TBCUNSetting.TOP_INTERFACE_URL, TBCUNSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TBCUNSetting.UNION_MALL_ID));
                }

                return _topClient;
            }
            set
            {
                _topClient = value;
            }
        }

        /// <summary>
        /// Posts the app key, the secret from the same lookup that TopClient uses, grant_type
        /// refresh_token and a refresh token. The response body is read into returnContent and is
        /// not parsed here.
        /// </summary>
        public void Refresh()
        {
            WebUtils web = new WebUtils();
            String token_url = "https://oauth.taobao.com/token";
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("client_id", TBCUNSetting.APP_KEY);
            parameters.Add("client_secret", TaobaoSetting.GetSecretBySQL(TBCUNSetting.UNION_MALL_ID));
            parameters.Add("grant_type", "refresh_token");
            parameters.Add("refresh_token", "YOUR_REFRESH_TOKEN");
            String returnContent = web.DoPost(token_url, parameters);
        }

       
    }
}
