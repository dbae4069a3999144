/*
 * Calls a remote platform in two ways: through the SDK's address service client, which is
 * configured by an invocation context, and through hand-built form POSTs over HttpWebRequest. The
 * test method exercises both, sending the token request through apiclick, which hands the
 * parameter dictionary to post. post encodes the body with BuildQuery and reads the reply with
 * GetResponseAsString1, using the charset the response declares. HTTP failures do not throw out of
 * post or DoGet. Instead the error body comes back as the result string, or the exception message
 * when no response arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using vipapis.address;
using vipapis.address.AddressServiceHelper;
using Osp.Sdk.Exception;
using System.Web;
using System.IO;

namespace UnionMallSync.VIP
{
    public class VIPAPI
    {
        /// <summary>
        /// Runs both call paths in sequence; an SDK failure is written to the console and does not
        /// prevent the token request that follows.
        /// </summary>
        public void test()
        {

            //模拟API调用
            try
            {
                AddressServiceClient client = new AddressServiceClient();
                Osp.Sdk.Context.InvocationContext context = Osp.Sdk.Context.Factory.GetInstance();
                context.SetAppKey(VIPSetting.App_Key);
                context.SetAppSecret(VIPSetting.App_Secret);
                context.SetAccessToken(VIPSetting.Access_token);
                context.SetAppURL("http://gw.vipapis.com/");
                List<ProvinceWarehouse> result = client.getProvinceWarehouse(Is_Show_GAT.N);
            }
            catch (OspException e)
            {
                // Only OspException is caught here, so any other exception from the SDK call
                // leaves the method before the token request is built.
                Console.WriteLine(e.ToString());
            }

            // These pairs form an OAuth 2.0 authorization-code token request; post sends them as a
            // form body and drops any entry whose value is null or empty.
            Dictionary<string, string> param = new Dictionary<string, string>();
            
            param.Add("client_id", VIPSetting.App_Key);
            param.Add("redirect_uri", "http://www.shop.example");
            param.Add("client_secret", VIPSetting.App_Secret);
            param.Add("request_client_ip", "127.0.0.1");
            param.Add("code", "YOUR_AUTHORIZATION_CODE");
            param.Add("grant_type", "authorization_code");
            string apiUrl = apiclick("https://auth.vip.com/oauth2/token", "", param);
        }

        /// <summary>
        /// The result is whatever post returns, so an HTTP error body comes back looking the same
        /// as a normal reply.
        /// </summary>
        public string apiclick(string url, string methd, IDictionary<string, string> para)
        {
            string result = "";
            string apiUrl = "";
            string appKey = "";

            apiUrl = url;
            string queryString = CreateUrl(para);

            result = post(apiUrl, para);
            return result;
        }
        /// <summary>
        /// Builds a canonical query string: keys are sorted ordinally (by char code, so "Z" sorts
        /// before "a"), then key and value are UTF-8 URL-encoded and joined with "&amp;". Example:
        /// {b:"1", a:"x y"} gives "a=x+y&amp;b=1", and an empty dictionary yields "".
        /// </summary>
        private  string CreateUrl(IDictionary<string, string> param)
        {
            string url = "";

            IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(param, StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> item in sortedParams)
            {
                String encodedParamName = HttpUtility.UrlEncode(item.Key, System.Text.Encoding.UTF8);
                String encodedParamValue = HttpUtility.UrlEncode(item.Value, System.Text.Encoding.UTF8);

                url += encodedParamName + "=" + encodedParamValue + "&";
            }

            // Removes the "&" left after the last pair; an "&" inside a key or value was already
            // encoded as %26, so none is lost here.
            url = url.TrimEnd(new char[] { '&' });
            return url;
        }
        /// <summary>
        /// 以POST方式调用接口并返回响应文本
        /// </summary>
        public string DoGet(string url)
        {
            string result = "";
            try
            {
                // Sends a POST with no body and reads the reply as UTF-8, whatever charset the
                // response declares.
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                var response = request.GetResponse() as HttpWebResponse;
                var sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                result = sr.ReadToEnd();
                sr.Close();
            }
            catch (WebException ex)
            {
                // A status error such as 404 or 500 still carries a response, whose body is
                // returned. Connection failures and timeouts have none, so the message text is
                // returned instead.
                if (ex.Response != null)
                {
                    StreamReader sr = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                    result = sr.ReadToEnd();
                }
                else
                {
                    result = ex.Message;
                }
            }
            return result;
        }
        /// <summary>
        /// Writes BuildQuery's output as the UTF-8 request body, then reads the response using the
        /// charset it declares.
        /// </summary>
        public static string post(string url, IDictionary<string, String> parameters)
        {
            string result = string.Empty;

            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";

            try
            {
                // The body must be fully written and the request stream closed before GetResponse
                // is called, or the request is not complete.
                byte[] postData = Encoding.UTF8.GetBytes(BuildQuery(parameters));
                Stream reqStream = req.GetRequestStream();
                reqStream.Write(postData, 0, postData.Length);
                reqStream.Close();

                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                // With no declared charset, UTF-8 is assumed. An unknown charset name makes
                // Encoding.GetEncoding throw, and the WebException handler below does not catch
                // that.
                Encoding encoding = string.IsNullOrEmpty(rsp.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(rsp.CharacterSet);
                result = GetResponseAsString1(rsp, encoding);
            }
            catch (WebException ex)
            {
                // Error bodies are always read as UTF-8, unlike the success path, which honours
                // the declared charset.
                if (ex.Response != null)
                {
                    StreamReader sr = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                    result = sr.ReadToEnd();
                }
                else
                {
                    result = ex.Message;
                }
            }

            return result;
        }
        /// <summary>
        /// Joins pairs in the dictionary's own enumeration order, without sorting. Pairs with a
        /// null or empty name or value are skipped, and only values are URL-encoded. Example:
        /// {a:"1", b:"", c:"x&amp;y"} gives "a=1&amp;c=x%26y".
        /// </summary>
        public static string BuildQuery(IDictionary<string, string> parameters)
        {
            StringBuilder postData = new StringBuilder();
            bool hasParam = false;

            IEnumerator<KeyValuePair<string, string>> dem = parameters.GetEnumerator();
            while (dem.MoveNext())
            {
                string name = dem.Current.Key;
                string value = dem.Current.Value;

                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                {
                    // hasParam puts "&" only between emitted pairs, so skipped entries leave no
                    // leading or doubled separators.
                    if (hasParam)
                    {
                        postData.Append("&");
                    }

                    postData.Append(name);
                    postData.Append("=");
                    postData.Append(HttpUtility.UrlEncode(value));
                    hasParam = true;
                }
            }

            return postData.ToString();
        }
        /// <summary>
        /// 已httprsp中Content-type中的编码格式解码
        /// </summary>
        public static string GetResponseAsString1(HttpWebResponse rsp, Encoding encoding)
        {
            // Both are declared outside the try so that finally can close whichever was opened.
            // The response itself is closed too, so rsp cannot be read again after this returns.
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
    }
}
