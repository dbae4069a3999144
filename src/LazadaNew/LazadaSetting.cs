/*
 * Holds the Lazada API settings and manages per-market OAuth tokens. Market codes map to regional
 * REST endpoints, and tokens are stored through UMLazadaProductBll under the account keys
 * "lazada_"+market (access token) and "re_lazada_"+market (refresh token). RefreshToken reads the
 * stored refresh token, calls the auth refresh endpoint, and passes a successful body to
 * HandleToken, which saves both new tokens. GetNewToken opens the authorization page in a browser
 * to start a fresh grant.
 */
using UnionMallBll;
using System;
using Newtonsoft.Json;
using Lazop.Api;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.LazadaNew
{
    public class LazadaSetting
    {
        public static string site = "LAZADA";
        public static string ShippingProvider = "LGS-FM40";
        /// <summary>
        /// Shared single instance; the token methods read AppKey and AppSecret through it, while
        /// site and ShippingProvider are static values shared by all callers.
        /// </summary>
        public static readonly LazadaSetting Instance = new LazadaSetting();

        protected string _appkey = "YOUR_APP_KEY";//appkey
        public  string AppKey { get { return _appkey; } }
        
        protected string _appSecret = "YOUR_APP_SECRET";//appsecret
        public string AppSecret { get { return _appSecret; } }

        private string redirect_uri = "https://apps.shopsync.example/lazada/callback.aspx";

        /// <summary>
        /// 获取地址
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public string GetLazadaUrlByMarket(string market)
        {
            string url = string.Empty;
            // Matching ignores case because of ToLower, so "SG" and "sg" give the same endpoint;
            // an unlisted market returns an empty string, and a null market throws.
            switch (market.ToLower())
            {
                case "sg":
                    url = "https://api.lazada.sg/rest";
                    break;
                case "th":
                    url = "https://api.lazada.co.th/rest";
                    break;
                case "my":
                    url = "https://api.lazada.com.my/rest";
                    break;
                case "vn":
                    url = "https://api.lazada.vn/rest";
                    break;
                case "ph":
                    url = "https://api.lazada.com.ph/rest";
                    break;
                case "id":
                    url = "https://api.lazada.co.id/rest";
                    break;
            }
            return url;
        }

        /// <summary>
        /// 获取账号与access_token的值对应
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public string GetAccessTokenByDB(string market)
        {
            // The key format must match the one HandleToken writes; for example, market "sg" reads
            // account "lazada_sg".
            string account = "lazada_" + market;
            return UMLazadaProductBll.Instance.GetUmAppToken(account);
        }

        /// <summary>
        /// 获取账号与失效时间的值对应
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public DateTime GetTokenInvalidDate(string market)
        {
            string account = "lazada_" + market;
            return UMLazadaProductBll.Instance.GetTokenInvalidDate(account);
        }

        /// <summary>
        /// 刷新access_token
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public bool RefreshToken(string market)
        {
            // The "re_" prefix keeps the refresh token apart from the access token stored for the
            // same market, so "sg" reads "re_lazada_sg".
            string account = "re_lazada_" + market;
            string refresh_token = UMLazadaProductBll.Instance.GetUmAppToken(account);

            LazopClient client = new LazopClient("https://auth.lazada.com/rest", AppKey, AppSecret);
            LazopRequest request = new LazopRequest("/auth/token/refresh");//固定为：/auth/token/refresh
            request.AddApiParameter("refresh_token", refresh_token);
            string result = string.Empty;
            try
            {
                LazopResponse response = client.Execute(request);
                // On an API error or an exception the method returns false and leaves both stored
                // tokens unchanged.
                if (!response.IsError())
                {
                    result = response.Body;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            // An empty body still returns true, although no token is saved.
            if (result.Length > 0)
            {
                HandleToken(result);
            }
            return true;
        }

        /// <summary>
        /// 成功刷新processtoken后处理
        /// </summary>
        /// <param name="body"></param>
        public void HandleToken(string body)
        {
            JObject tokenResult = JObject.Parse(body);
            string access_token = (string)tokenResult["access_token"];//需要保存的非常重要的值
            string country = (string)tokenResult["country"];//需要保存的非常重要的值
            string refresh_token = (string)tokenResult["refresh_token"];//需要保存的非常重要的值

            // The keys come from the response's country field rather than from the market passed
            // to RefreshToken; for example, country "sg" writes "lazada_sg" and "re_lazada_sg".
            string account = "lazada_" + country;
            string re_account = "re_lazada_" + country;
            
            UMLazadaProductBll.Instance.SaveUmAppToken(account, access_token);
            UMLazadaProductBll.Instance.SaveUmAppToken(re_account, refresh_token);

            return;
        }

        /// <summary>
        /// 使用完成后要再次手动调用
        /// </summary>
        public void GetNewToken()
        {
            string url = "https://auth.lazada.com/oauth/authorize?response_type=code&force_auth=true&redirect_uri={0}&client_id={1}";
            // Process.Start opens the formatted URL with the system's default handler, passing
            // redirect_uri and AppKey as client_id.
            System.Diagnostics.Process.Start(String.Format(url, redirect_uri, AppKey));
        }

    }
}
