/*
 * Provides one shared TaobaoAPI whose TopClient carries every TOP request TaobaoCategory makes.
 * The client is built on first use from TaobaoSetting's interface URL, app key and the secret from
 * GetSecretBySQL. Refresh posts a refresh-token grant to the OAuth token endpoint, and testMethod
 * pages through Tmall exchange records created in the last 30 days.
 */
using System;
using System.Collections.Generic;

using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;

namespace UnionMallSync
{
    public class TaobaoAPI
    {
        /// <summary>
        /// 用单例确保程序中只有一个淘宝API服务调用类,
        /// 因为它是线程安全的
        /// </summary>
        private static TaobaoAPI instance = null;

        /// <summary>
        /// Guards Instance so that concurrent first reads create only one object; every later read
        /// takes the lock as well.
        /// </summary>
        private static readonly object padlock = new object();

        public static TaobaoAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TaobaoAPI();
                    }
                    return instance;
                }
            }
        }

        private String _sessionKey = null;

        private String _authCode = null;

        /// <summary>
        /// Public, so code can still create separate instances besides Instance.
        /// </summary>
        public TaobaoAPI()
        {
        }

        private ITopClient _topClient;

        /// <summary>
        /// 设置及获取Taobao客户端
        /// </summary>
        public ITopClient TopClient
        {
            get
            {
                // Built once and then reused; the setter replaces it, and setting null makes the
                // next read build a new one.
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(TaobaoSetting.TOP_INTERFACE_URL, TaobaoSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID));
                }
                return _topClient;
            }
            set { _topClient = value; }
        }

        public void Refresh()
        {
            WebUtils client = new WebUtils();
            String URL = "https://oauth.taobao.com/token";
            IDictionary<String, String> parameters = new Dictionary<String, String>();
            // Form fields follow the OAuth refresh_token grant: client_id and client_secret
            // identify the app, and refresh_token names the token to renew.
            parameters.Add("client_id", TaobaoSetting.APP_KEY);
            parameters.Add("client_secret", TaobaoSetting.GetSecretBySQL(TaobaoSetting.UNION_MALL_ID));
            parameters.Add("grant_type", "refresh_token");
            parameters.Add("refresh_token", "YOUR_REFRESH_TOKEN");
            String result = client.DoPost(URL, parameters);
        }

        public void testMethod()
        {
            List<TmallExchangeReceiveGetResponse.ExchangeDomain> exchangeList = new List<TmallExchangeReceiveGetResponse.ExchangeDomain>();
            TmallExchangeReceiveGetResponse rsp = new TmallExchangeReceiveGetResponse();

            TmallExchangeReceiveGetRequest req = new TmallExchangeReceiveGetRequest();
            req.Fields = "dispute_id, bizorder_id, num, buyer_nick,buyer_name, status, created, modified, reason, title, buyer_logistic_no, seller_logistic_no, bought_sku, exchange_sku, buyer_address, address, time_out, buyer_phone, buyer_logistic_name, seller_logistic_name";
            // DateTime.Today is local midnight, so the window starts at 00:00 thirty days back,
            // whatever the time of the call.
            req.StartCreatedTime = DateTime.Today.AddDays(-30);
            // Must match the 30 that the loop compares PageResults against; with PageSize 20, for
            // example, every page reports fewer than 30 and only page 1 is read.
            req.PageSize = 30L;
            req.PageNo = 1L;

            rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));

            if (rsp.IsError)
            {                
            }
            else
            {
                bool isOk = false;
                // Fetches the next page until a page returns fewer than 30 results or an error.
                while (!isOk)
                {
                    // Example: pages 1 and 2 return 30 results each and page 3 returns 12, so
                    // three requests are made and the loop ends after page 3.
                    if (rsp.IsError || rsp.PageResults < 30L)
                    {
                        isOk = true;
                    }
                    else
                    {
                        req.PageNo = req.PageNo + 1;
                        rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    }
                }
            }  
        }
    }
}
