// Stand-in for Lazop.Api.LazopClient of Lazada's open-platform SDK. It does the protocol's work:
// the system parameters (app_key, timestamp in ms, sign_method as the caller names it,
// access_token) join the request's parameters, the sign is HMAC-SHA256 with the app secret over
// the API path followed by every key and value in ordinal key order (upper-case hex), and the
// call goes by GET (query string) or POST (form) to server URL + API path. The JSON answer fills
// LazopResponse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Lazop.Api
{
    public class LazopClient
    {
        private readonly string serverUrl;
        private readonly string appKey;
        private readonly string appSecret;
        private string signMethod = "sha256";

        public LazopClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        public void SetSignMethod(string signMethod)
        {
            this.signMethod = signMethod;
        }

        public LazopResponse Execute(LazopRequest request)
        {
            return Execute(request, null);
        }

        public LazopResponse Execute(LazopRequest request, string accessToken)
        {
            IDictionary<string, string> all = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> p in request.GetParameters())
            {
                all[p.Key] = p.Value;
            }
            all["app_key"] = appKey;
            all["timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            all["sign_method"] = signMethod;
            if (!string.IsNullOrEmpty(accessToken))
            {
                all["access_token"] = accessToken;
            }
            all["sign"] = Sign(request.GetApiName(), all, appSecret);

            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, string> p in all)
            {
                if (query.Length > 0)
                {
                    query.Append("&");
                }
                query.Append(p.Key).Append("=").Append(HttpUtility.UrlEncode(p.Value ?? string.Empty, Encoding.UTF8));
            }

            string url = serverUrl.TrimEnd('/') + request.GetApiName();
            HttpWebRequest req;
            if ("GET".Equals(request.GetHttpMethod(), StringComparison.OrdinalIgnoreCase))
            {
                req = (HttpWebRequest)WebRequest.Create(url + "?" + query);
                req.Method = "GET";
            }
            else
            {
                req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                byte[] data = Encoding.UTF8.GetBytes(query.ToString());
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(data, 0, data.Length);
                }
            }

            string body;
            try
            {
                using (WebResponse rsp = req.GetResponse())
                using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    throw;
                }
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }
            return Parse(body);
        }

        /// <summary>
        /// HMAC-SHA256 over the API path and the sorted key/value pairs, in upper-case hex.
        /// </summary>
        private static string Sign(string apiName, IDictionary<string, string> parameters, string appSecret)
        {
            StringBuilder text = new StringBuilder(apiName);
            foreach (KeyValuePair<string, string> p in new SortedDictionary<string, string>(parameters, StringComparer.Ordinal))
            {
                if (p.Key == "sign")
                {
                    continue;
                }
                text.Append(p.Key).Append(p.Value);
            }
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(appSecret ?? string.Empty)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(text.ToString()));
                StringBuilder hex = new StringBuilder();
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("X2"));
                }
                return hex.ToString();
            }
        }

        private static LazopResponse Parse(string body)
        {
            // In this stub only Body, Code and Message are filled. The SDK's own response also
            // carries the answer's type and request_id fields, which stay unset here.
            LazopResponse response = new LazopResponse();
            response.Body = body;
            JObject json = JObject.Parse(body);
            response.Code = (string)json["code"];
            response.Message = (string)json["message"];
            return response;
        }
    }
}
