// Stand-in for Osp.Sdk.Context (InvocationContext, Factory) of VIP's OSP SDK: the per-thread
// settings of the calls (app key and secret, access token, gateway URL) and the call itself.
// A call posts the arguments as JSON to the gateway URL; the query string carries service,
// method, version, timestamp, format, appKey and accessToken, and sign: HMAC-MD5 with the app
// secret over those parameters (key then value, in ordinal key order) followed by the body, in
// upper-case hex. The answer's "result" is returned; a returnCode other than "0" throws
// OspException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Osp.Sdk.Exception;

namespace Osp.Sdk.Context
{
    public class InvocationContext
    {
        private string appKey;
        private string appSecret;
        private string accessToken;
        private string appURL;

        public void SetAppKey(string appKey)
        {
            this.appKey = appKey;
        }

        public void SetAppSecret(string appSecret)
        {
            this.appSecret = appSecret;
        }

        public void SetAccessToken(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public void SetAppURL(string appURL)
        {
            this.appURL = appURL;
        }

        public JToken Call(string service, string version, string method, JObject args)
        {
            string body = args.ToString(Newtonsoft.Json.Formatting.None);
            SortedDictionary<string, string> sys = new SortedDictionary<string, string>(StringComparer.Ordinal);
            sys["service"] = service;
            sys["method"] = method;
            sys["version"] = version;
            sys["timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            sys["format"] = "json";
            sys["appKey"] = appKey;
            if (!string.IsNullOrEmpty(accessToken))
            {
                sys["accessToken"] = accessToken;
            }

            StringBuilder text = new StringBuilder();
            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, string> p in sys)
            {
                text.Append(p.Key).Append(p.Value);
                query.Append(p.Key).Append("=").Append(HttpUtility.UrlEncode(p.Value, Encoding.UTF8)).Append("&");
            }
            text.Append(body);
            query.Append("sign=").Append(Sign(text.ToString(), appSecret));

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(appURL + "?" + query);
            req.Method = "POST";
            req.ContentType = "application/json;charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(body);
            using (Stream s = req.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }
            string answer;
            try
            {
                using (WebResponse rsp = req.GetResponse())
                using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
                {
                    answer = reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    throw new OspException("sys.network", e.Message);
                }
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                {
                    answer = reader.ReadToEnd();
                }
            }

            JObject json = JObject.Parse(answer);
            string returnCode = (string)json["returnCode"];
            if (returnCode != "0")
            {
                throw new OspException(returnCode, (string)json["returnMessage"]);
            }
            return json["result"];
        }

        private static string Sign(string text, string secret)
        {
            using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder hex = new StringBuilder();
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("X2"));
                }
                return hex.ToString();
            }
        }
    }

    public class Factory
    {
        [ThreadStatic]
        private static InvocationContext context;

        public static InvocationContext GetInstance()
        {
            if (context == null)
            {
                context = new InvocationContext();
            }
            return context;
        }
    }
}
