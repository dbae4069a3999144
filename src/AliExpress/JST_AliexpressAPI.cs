/*
 * Builds signed request URLs and sends HTTP requests to two open-API endpoints, using partner
 * credentials held in public fields and an app secret read from the database. A caller picks a URL
 * builder (CreateGetUrl, CreatePostUrl or CreateQMGetUrl). Each builder stamps a Unix-seconds
 * timestamp, computes an MD5 signature over the sorted parameters, and then appends the signature
 * and system parameters. The resulting URL is passed to DoGet or post. All signing helpers end in
 * DoMD5, which shares one static MD5 object. Because Instance builds a fresh object on every read,
 * field changes made through one read do not carry over to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using System.Web;

namespace UnionMallSync.AliExpress
{
    public class JST_AliexpressAPI
    {
        public string _appSecret;
        private static JST_AliexpressAPI instance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// Each read discards the previous object and returns a new one, so a token or partnerID
        /// changed on one Instance read is gone on the next.
        /// </summary>
        public static JST_AliexpressAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new JST_AliexpressAPI();
                    }
                    return instance;
                }
            }
        }

        #region 签名
        /// <summary>
        /// Runs the um_gettoken database procedure on every read, so each GetSign call issues two
        /// queries. Any exception, including one from ToString on a null scalar, becomes an empty
        /// string, and signing then proceeds with that empty secret.
        /// </summary>
        public string appSecret
        {
            get
            {
                string sql = "um_gettoken '{0}','{1}'";
                string sql_string = string.Format(sql, "TAOBAO", "APP_SERCET");
                string tbl = string.Empty;
                try
                {
                    tbl = Tiger.Common.DBClient.GetScalar(sql_string, Tools.tiger13eshopconn).ToString();
                }
                catch (Exception ex)
                {
                    tbl = "";
                }
                return tbl;
            }
        }
        /// <summary>
        /// Returns Unix time in whole seconds. The epoch is taken as a UTC instant converted to
        /// local time and subtracted from local now, and Convert.ToInt32 rounds to the nearest
        /// second. It throws OverflowException once the count passes Int32.MaxValue (2147483647
        /// seconds).
        /// </summary>
        private string GetTime()
        {
            return (Convert.ToInt32((DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds)).ToString();
        }

        public string partnerID = "YOUR_PARTNER_ID";
        public string partnerKey = "YOUR_PARTNER_KEY";
        public string token = "YOUR_TOKEN";
        public string shopID = "10110059";
        public string target_app_key = "YOUR_TARGET_APP_KEY";
        public string appKey = "YOUR_APP_KEY";
        public string sursungUrl = "http://b.sursung.com/api/open/query.aspx";
        public string sursungQMUrl = "http://a1q40taq0j.api.taobao.com/router/qmtest";
        public string formerUrl = "http://open.erp321.com/api/open/query.aspx";
        public string formerQMUrl = "http://a1q40taq0j.api.taobao.com/router/qm";
        /// <summary>
        /// 生成签名 字典排序后自动拼接
        /// </summary>
        /// <param name="methd"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public string CreateSign(string methd, IDictionary<string, string> param)
        {
            // The signed string is method + partnerID + each key immediately followed by its value
            // in ordinal key order + partnerKey, hashed to 32 lowercase hex characters. Example:
            // method "q" with {ts:"100", token:"t"} signs
            // "q"+partnerID+"tokent"+"ts100"+partnerKey, because "token" sorts before "ts"
            // ordinally ('o' < 's').
            string sign = "";
            string signstr = methd;
            List<string> list = new List<string>();
            foreach (var item in new SortedDictionary<string, string>(param, StringComparer.Ordinal))
            {
                list.Add(item.Key + item.Value);
            }
            signstr += partnerID;
            foreach (string str in list)
            {
                signstr += str;
            }
            signstr += partnerKey;
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] t = md5.ComputeHash(Encoding.UTF8.GetBytes(signstr));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < t.Length; i++)
            {
                sb.Append(t[i].ToString("x2"));
            }
            sign = sb.ToString();
            return sign;
        }


        /// <summary>
        /// 验证签名
        /// MD5(appSecret + 参数 + appSecret)
        /// </summary>
        /// <param name="dicArg"></param>
        /// <returns></returns>
        public virtual string GetSign(SortedDictionary<string, string> dicArg)
        {
            // Enumerates in the dictionary's own comparer order, so a SortedDictionary built with
            // the default comparer is ordered culture-sensitively, not ordinally. The result is
            // the uppercase hex MD5 of appSecret + key1value1... + appSecret.
            StringBuilder query = new StringBuilder();
            query.Append(appSecret);
            foreach (KeyValuePair<string, string> kv in dicArg)
            {
                query.Append(kv.Key);
                query.Append(kv.Value);
            }
            query.Append(appSecret);
            return DoMD5(query.ToString()).ToUpper();
        }

        [Obsolete]
        public string CreateSignQM(IDictionary<string, string> param)
        {
            string sign = "";
            string signstr = "";
            // Pairs are first ordered by key ordinally. list.Sort then reorders the joined
            // key+value strings with the default comparer, so the final order can differ from key
            // order. Example: {a:"z", ab:"1"} gives "az","ab1" by key, but Sort puts "ab1" first
            // because 'b' < 'z'.
            IDictionary<string, string> sortParam = new System.Collections.Generic.SortedDictionary<string, string>(param, StringComparer.Ordinal);
            List<string> list = new List<string>();
            foreach (var item in sortParam)
            {
                list.Add(item.Key + item.Value);
            }
            list.Sort();
            signstr += appSecret;
            foreach (string str in list)
            {
                signstr += str;
            }
            signstr += appSecret;
            return DoMD5(signstr).ToUpper();
        }


        /// <summary>
        /// 验证签名MD5 不用排序
        /// 这是公共签名，需要重写GetJstSignPara方法，保证每个方法签名正确
        /// </summary>
        /// <param name="dicArg"></param>
        /// <returns></returns>
        public virtual string GetSign(IDictionary<string, string> dicArg)
        {
            // Unlike the SortedDictionary overload, this one follows whatever order the passed
            // dictionary enumerates, so callers must supply keys already in the expected order.
            // Calls with a SortedDictionary argument bind to the other overload at compile time.
            StringBuilder query = new StringBuilder();
            query.Append(appSecret);
            foreach (KeyValuePair<string, string> kv in dicArg)
            {
                query.Append(kv.Key);
                query.Append(kv.Value);
            }
            query.Append(appSecret);
            return DoMD5(query.ToString()).ToUpper();
        }

        /// <summary>
        /// 聚水潭签名所需的参数串，跳过系统参数
        /// 每个方法重写这个方法
        /// </summary>
        /// <param name="dicArg"></param>
        /// <returns></returns>
        protected virtual string GetJstSignPara(SortedDictionary<string, string> dicArg)
        {
            // Appends key+value for every entry except the system keys sign, method, partnerid,
            // jstsign, timestamp and app_key, in the dictionary's enumeration order. The
            // comparison is case-sensitive, so a key such as "Sign" would still be included.
            StringBuilder query = new StringBuilder();

            foreach (KeyValuePair<string, string> kv in dicArg)
            {
                if (kv.Key == "sign" || kv.Key == "method" || kv.Key == "partnerid" || kv.Key == "jstsign"
                    || kv.Key == "timestamp" || kv.Key == "app_key")
                {
                    continue;
                }
                query.Append(kv.Key + kv.Value);
            }
            return query.ToString();
        }

        protected string GetJstSign(string method, SortedDictionary<string, string> dicArg)
        {
            // Replace removes every "jst." in the method, not only a leading one. The hashed
            // string is strippedMethod + partnerID + parameter string + partnerKey, returned as
            // lowercase hex. Example: "jst.orders.query" is signed as
            // "orders.query"+partnerID+...+partnerKey.
            string jStValue = GetJstSignPara(dicArg);
            string str = method.Replace("jst.", "") + partnerID + jStValue + partnerKey;
            return DoMD5(str);
        }

        [Obsolete]
        public string CreateSignJST(string methd, string ts)
        {
            string sign = "";
            // Produces the same hash as GetJstSign when the only non-system parameters are token
            // and ts, because "token" sorts before "ts".
            string signstr = methd.Replace("jst.", "");
            signstr = signstr + partnerID + "token" + token + "ts" + ts;
            signstr += partnerKey;
            return DoMD5(signstr);
        }
        #endregion

        /// <summary>
        /// 组合同拼串
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string BuildQueryPara(IDictionary<string, string> parameters)
        {
            StringBuilder query = new StringBuilder();
            // hasParam records whether a pair has been written, so commas go only between pairs
            // and never before the first.
            bool hasParam = false;

            IEnumerator<KeyValuePair<string, string>> dem = parameters.GetEnumerator();
            while (dem.MoveNext())
            {
                string name = dem.Current.Key;
                string value = dem.Current.Value;
                // 忽略参数名为空的参数
                if (!string.IsNullOrEmpty(name))
                {
                    // Writes "k":"v" pairs joined by commas with no braces; values are
                    // escaped as JSON strings.
                    if (hasParam)
                    {
                        query.Append(",");
                    }
                    query.Append("\"");
                    query.Append(name);
                    query.Append("\"");
                    query.Append(":");
                    query.Append("\"");
                    query.Append(HttpUtility.JavaScriptStringEncode(value));
                    query.Append("\"");
                    hasParam = true;
                }
            }
            return query.ToString();

        }

        /// <summary>
        /// 组合同拼串
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string BuildQuery(IDictionary<string, string> parameters)
        {
            // Produces a JSON object in which every value is a string, except values starting with
            // "[", which are inserted raw so a caller can pass a pre-serialized JSON array.
            // Example: {a:"x\"y", b:"[1,2]"} gives {"a":"x\"y","b":[1,2]}. Keys are written
            // unescaped, and a null value throws NullReferenceException at the Length check.
            StringBuilder query = new StringBuilder();
            bool hasParam = false;

            IEnumerator<KeyValuePair<string, string>> dem = parameters.GetEnumerator();
            while (dem.MoveNext())
            {
                string name = dem.Current.Key;
                string value = dem.Current.Value;
                // 忽略参数名为空的参数
                if (!string.IsNullOrEmpty(name))
                {
                    if (hasParam)
                    {
                        query.Append(",");
                    }
                    query.Append("\"");
                    query.Append(name);
                    query.Append("\"");
                    query.Append(":");
                    if (value.Length > 0)
                    {
                        if (value.Substring(0, 1) == "[")
                        {
                            query.Append(value);
                        }
                        else
                        {
                            query.Append("\"");
                            query.Append(HttpUtility.JavaScriptStringEncode(value));
                            query.Append("\"");
                        }
                    }
                    else
                    {
                        // An empty value is written as "" without going through the encoder.
                        query.Append("\"");
                        query.Append(value);
                        query.Append("\"");
                    }
                    hasParam = true;
                }
            }
            return "{" + query.ToString() + "}";

        }
        public static string GetResponseAsString1(HttpWebResponse rsp, Encoding encoding)
        {
            // Reads the whole body with the given encoding. The finally block closes the reader,
            // stream and response even if reading throws, so the caller must not use rsp
            // afterwards.
            Stream stream = null;
            StreamReader reader = null;
            try
            {
                // 以字符流的方式读取HTTP响应
                stream = rsp.GetResponseStream();
                reader = new StreamReader(stream, encoding);
                return reader.ReadToEnd();
            }
            finally
            {
                // 释放资源
                if (reader != null) reader.Close();
                if (stream != null) stream.Close();
                if (rsp != null) rsp.Close();
            }
        }

        /// <summary>
        /// 创建GET方式的请求URL
        /// </summary>
        /// <param name="method"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public string CreateGetUrl(string method, IDictionary<string, string> param)
        {
            string url = "http://open.erp321.com/api/open/query.aspx";
            url += "?";

            // ts is always replaced with a fresh time, while token is added only when the caller
            // has not supplied one. The passed dictionary is modified in place and keeps sign,
            // method and partnerid afterwards. Reusing it for a second call therefore signs with
            // method and partnerid included.
            param.Remove("ts");
            param.Add("ts", GetTime());
            if (!param.ContainsKey("token"))
                param.Add("token", token);
            param.Remove("sign");
            // Signed before method and partnerid are added, so only ts, token and the caller's own
            // keys, sorted by key, go into the signature.
            param.Add("sign", CreateSign(method,param));
            if (!param.ContainsKey("method"))
                param.Add("method", method);
            if (!param.ContainsKey("partnerid"))
                param.Add("partnerid", partnerID);
            // Keys and values are UTF-8 percent-encoded and joined with &, and the trailing & is
            // trimmed below.
            foreach (var x in param)
            {
                string key = HttpUtility.UrlEncode(x.Key, Encoding.UTF8);
                string value = HttpUtility.UrlEncode(x.Value, Encoding.UTF8);
                url += key + "=" + value + "&";
            }
            url = url.TrimEnd('&');
            return url;
        }
        /// <summary>
        /// 根据要调用的方法和参数组合一个请求的URL
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public string CreatePostUrl(string method)
        {
            string url = "http://open.erp321.com/api/open/query.aspx";
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            url += "?";

            // CreateSign sorts the keys, so the signed string is method + partnerID +
            // "token<token>ts<time>" + partnerKey.
            parameters.Add("ts", GetTime());

            parameters.Add("token", token);

            parameters.Add("sign", CreateSign(method, parameters));
            parameters.Add("method", method);
            parameters.Add("partnerid", partnerID);
            // The URL carries only the five system parameters; no business parameters are part of
            // this URL or its signature.
            foreach (var x in parameters)
            {
                string key = HttpUtility.UrlEncode(x.Key, Encoding.UTF8);
                string value = HttpUtility.UrlEncode(x.Value, Encoding.UTF8);
                url += key + "=" + value + "&";
            }
            url = url.TrimEnd('&');
            return url;
        }


        /// <summary>
        /// 创建奇门POST方式的请求URL 淘宝奇门开放平台文档：系统参数
        /// 配置输入参数包括POST请求中的body体 JSON 字符串    
        /// 每个方法重写GetJstSignPara方法，传入需要的参数字典
        /// </summary>
        /// <param name="method"></param>
        /// <param name="param">url?后面的参数</param>
        /// <returns></returns>
        public string CreateQMGetUrl(string method, SortedDictionary<string, string> param)
        {
            string url = "http://a1q40taq0j.api.taobao.com/router/qm";
            string ts = GetTime();
            // Created with the default string comparer, so keys enumerate in culture-sensitive
            // order, and both signatures and the URL follow that order.
            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();

            parameters.Add("token", token);

            parameters.Add("ts", ts);

            // Computed while only token and ts are present, so jstsign signs just
            // "token"+token+"ts"+ts between the method, partnerID and partnerKey.
            parameters.Add("jstsign", GetJstSign(method, parameters));
            parameters.Add("app_key", appKey);
            parameters.Add("format", "json");
            //方法调用签名没有js前缀方法名
            parameters.Add("method", method);
            //签名方式
            parameters.Add("sign_method", "md5");
            // Local wall-clock time in yyyy-MM-dd HH:mm:ss. It is a different value from ts, which
            // is Unix seconds.
            parameters.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            parameters.Add("target_app_key", target_app_key);
            parameters.Add("partnerid", partnerID);
            // Caller parameters are merged with Add, so a caller key that matches any system key
            // already present (token, ts, method and so on) throws ArgumentException.
            foreach (var item in param)
            {
                parameters.Add(item.Key, item.Value);
            }
            // Added last so the outer signature covers every other parameter, including jstsign,
            // but never itself.
            parameters.Add("sign", GetSign(parameters));

            // Only values are URL-encoded; keys are appended as they are, and the first pair is
            // preceded by ?.
            StringBuilder urlBuild = new StringBuilder();
            for (int i = 0; i < parameters.Count(); i++)
            {
                KeyValuePair<string, string> one = parameters.ElementAt(i);

                if (i == 0)
                {
                    urlBuild.Append("?");
                }
                else
                {
                    urlBuild.Append("&");
                }
                urlBuild.Append(one.Key);
                urlBuild.Append("=");
                urlBuild.Append(HttpUtility.UrlEncode(one.Value.ToString(), Encoding.UTF8));
            }
            url += urlBuild.ToString();
            return url;
        }


        /// <summary>
        /// 以GET方式请求并返回响应内容
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string DoGet(string url)
        {
            string responseText = "";
            try
            {
                // On success the body is read as UTF-8. On a WebException the error response body
                // is read instead, so HTTP error statuses come back as text rather than as
                // exceptions.
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "GET";
                req.ContentType = "application/x-www-form-urlencoded";
                HttpWebResponse rsp = req.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                responseText = reader.ReadToEnd();
                reader.Close();
            }
            catch (WebException ex)
            {
                StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                responseText = reader.ReadToEnd();
            }
            return responseText;
        }

        /// <summary>
        /// 提交post请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string post(string url, IDictionary<string, string> parameters, bool isList=false)
        {
            string result = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            req.Method = "POST";
            req.KeepAlive = true;

            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";

            try
            {
                // The body is the JSON from BuildQuery, sent under a form-urlencoded content type.
                // When isList is set it is wrapped as a one-element array, e.g. {"a":"1"} becomes
                // [{"a":"1"}].
                string paramJson = BuildQuery(parameters);
                if (isList)
                    paramJson = "[" + paramJson + "]";
                byte[] postData = Encoding.UTF8.GetBytes(paramJson);
                Stream reqStream = req.GetRequestStream();
                reqStream.Write(postData, 0, postData.Length);
                reqStream.Close();
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                // CharacterSet can be empty when the server sends no charset; UTF-8 is used then.
                Encoding encoding = string.IsNullOrEmpty(rsp.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(rsp.CharacterSet);
                result = GetResponseAsString1(rsp, encoding);
            }
            catch (WebException ex)
            {
                // A WebException returns the exception's full ToString text rather than a response
                // body, so callers get non-JSON text on failure. Other exception types propagate.
                result = ex.ToString();
            }
            finally
            {
                // Runs after success or failure alike, releasing the request once the response has
                // been read.
                req.Abort();
            }

            return result;
        }
        #region 签名验证，MD5加密
        /// <summary>
        /// One MD5 object is shared by every DoMD5 call across all instances.
        /// </summary>
        internal static MD5 md5 = new MD5CryptoServiceProvider();
        private static string _Input_Charset = "utf-8";
        /// <summary>
        /// MD5签名算法
        /// </summary>
        /// <param name="prestr"></param>
        /// <returns></returns>
        public static string DoMD5(string prestr)
        {
            StringBuilder sb = new StringBuilder(32);
            byte[] t = md5.ComputeHash(Encoding.GetEncoding(_Input_Charset).GetBytes(prestr));
            for (int i = 0; i < t.Length; i++)
            {
                // Each byte becomes lowercase hex padded to two digits, e.g. 0x0A gives "a" then
                // "0a", for 32 characters in all. GetSign and CreateSignQM uppercase the result.
                sb.Append(t[i].ToString("x").PadLeft(2, '0'));
            }

            return sb.ToString();
        }
        #endregion
    }
}
