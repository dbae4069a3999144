/*
 * Holds one shared TBULAPI object and a TOP client that is built on demand from TBULSetting's
 * interface URL, app key and secret. Refresh posts a refresh_token grant to the Taobao OAuth token
 * endpoint.
 */
using System.Collections.Generic;
using Top.Api;
using Top.Api.Util;
using Top.Api.Request;
using Top.Api.Response;
using Tiger.Common;
using Top.Api.Domain;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
using Tiger.EShop.Entity;

namespace UnionMallSync.TORSALIA
{
    /// <summary>
    /// 淘宝618 API
    /// </summary>
    public class TBULAPI
    {
        //单例的使用
        public static TBULAPI Instance
        {
            get
            {
                //防止多线程使用的问题
                lock (padlock)
                {
                    // The check runs inside the lock, so two threads reading Instance at the same
                    // time cannot each build an object; every later read returns the same one.
                    if (instance == null)
                    {
                        instance = new TBULAPI();
                    }
                    return instance;
                }

            }
        }
        private static TBULAPI instance = null;
        private static readonly object padlock = new object();

        private string _sessionKey = null;
        private string _authCode = null;

        private ITopClient _topClient;

        public ITopClient TopClient
        {
            get
            {
                // The client is built on first read. A client assigned through the setter is
                // returned instead, and assigning null makes the next read build a new default
                // client.
                if (_topClient == null)
                {
                    _topClient = new DefaultTopClient(TBULSetting.TOP_INTERFACE_URL, TBULSetting.APP_KEY, TBULSetting.APP_SERCET);
                }
                return _topClient;
            }
            set
            {
                _topClient = value;
            }           
        }
        public void Refresh()
        {
            WebUtils webUtils = new WebUtils();
            string url = "https://oauth.taobao.com/token";
            // These are the form fields for the OAuth refresh grant; the client id and secret are
            // the same app credentials that TopClient uses.
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("client_id", TBULSetting.APP_KEY);
            param.Add("client_secret", TBULSetting.APP_SERCET);
            param.Add("grant_type", "refresh_token");
            param.Add("refresh_token", "YOUR_REFRESH_TOKEN");

            //请求TOP服务
            string rsp = webUtils.DoPost(url, param);
        }
    }
}
