/*
 * Sends calls to the AliExpress open-platform gateway and handles their signing, access tokens and
 * uploads. apiclick builds the API path from the method name and AppKey, adds an access token from
 * refreshNewToken and an HMAC-SHA1 _aop_signature from CreateSign, and posts the parameters
 * through the static post helper, retrying with a fresh token while replies contain error_code.
 * refreshNewToken either reads the stored token or calls the refresh URL through DoGet, and DoGet
 * itself starts another refresh when a reply asks for authorization, bounded by the shared
 * refreshTokenCount. Image uploads go through apiclickImage, which puts the signed parameters in
 * the query string and posts JPEG-encoded bytes as the body. Multipart posts use DoPost with
 * FileItem, which wraps a disk file or in-memory bytes and sniffs MIME types from header bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Web.UI;
using System.Web;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using UnionMallEntity;
using System.Security.Cryptography.X509Certificates;
using System.Drawing;
using System.Drawing.Imaging;

namespace UnionMallSync.AliExpress
{
    /// <summary>
    ///阿里巴巴 速卖通-AliExpressApi开发工具包
    /// </summary>
    public class AliExpressAPI
    {
        private static AliExpressAPI instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// The constructor is public, so instances can also be created directly; each one keeps its
        /// own token and refreshTokenCount, while AliExpressSetting values are static and shared by
        /// all of them.
        /// </summary>
        public AliExpressAPI()
        {
        }

        public static AliExpressAPI Instance//单例模式 
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new AliExpressAPI();
                    }
                    return instance;
                }
            }
        }
        //请求超时时间（毫秒）
        private int _timeout = 100000;
        //刷新token 次数统计
        public int refreshTokenCount = 1;
        //当前的access_token
        public string token = AliExpressSetting.accessToken;
        /// <summary>
        /// 签名(Signature)-工作流程
        /// </summary>
        /// <param name="param">字典类型的参数</param>
        /// <returns></returns>
        public string CreateSign(IDictionary<string, string> param)
        {
            // Produces an uppercase hex HMAC-SHA1 of the parameters, keyed with the UTF-8 bytes of
            // AliExpressSetting.AppSecret. Pairs are ordered by key with ordinal comparison, each
            // becomes key immediately followed by value, those strings are sorted again and then
            // joined with no separator. For {b:"2", a:"1"} the signed text is "a1b2". SHA-1 yields
            // 20 bytes, so the result is always 40 hex characters.
            string result = "";
            string signstr = "";

            //支持键值排序
            IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(param, StringComparer.Ordinal);

            // 把字节集组装成string                
            var paramsPass = new List<string>();
            foreach (var sortedParam in sortedParams)
            {
                paramsPass.Add(sortedParam.Key + sortedParam.Value);
            }
            // This second sort works on the joined key+value strings, not on keys, so it can
            // reorder pairs: key "a" with value "z" and key "ab" with value "1" are ordered a, ab
            // by key, but "ab1" sorts before "az", giving the signed text "ab1az".
            paramsPass.Sort();//拼凑
            foreach (var para in paramsPass)
            {
                signstr += para;
            }

            //使用HMAC算法生成16进制的签名
            byte[] keyBytes = Encoding.UTF8.GetBytes(AliExpressSetting.AppSecret);
            HMACSHA1 myHMACSHA1 = new HMACSHA1(keyBytes);
            // ComputeHash also keeps the digest in the Hash property, which the next line reads;
            // it is the same 20 bytes that ComputeHash returns.
            myHMACSHA1.ComputeHash(Encoding.UTF8.GetBytes(signstr));
            byte[] hashValue = myHMACSHA1.Hash;//得到签名

            // BitConverter writes bytes as dash-separated pairs such as "0a-ff" style groups;
            // removing the dashes and uppercasing gives a string such as "0AFF".
            result = BitConverter.ToString(hashValue).Replace("-", String.Empty).ToUpper();//字网大写--16进制

            return result;
        }


        /// <summary>
        /// Signs the same way as the overload above, except that the signed text starts with methd.
        /// apiclick and apiclickImage pass the API path without its trailing "?", so for path
        /// "param2/1/aliexpress.open/api.x/KEY" and a single pair access_token=T the signed text is
        /// "param2/1/aliexpress.open/api.x/KEYaccess_tokenT".
        /// </summary>
        public string CreateSign(string methd, IDictionary<string, string> param)
        {
            string result = "";
            string signstr = methd;

            //支持键值排序
            IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(param, StringComparer.Ordinal);

            // 把字节集组装成string                
            var paramsPass = new List<string>();
            foreach (var sortedParam in sortedParams)
            {
                paramsPass.Add(sortedParam.Key + sortedParam.Value);
            }
            paramsPass.Sort();//拼凑
            foreach (var para in paramsPass)
            {
                signstr += para;
            }

            //使用HMAC算法生成16进制的签名
            byte[] keyBytes = Encoding.UTF8.GetBytes(AliExpressSetting.AppSecret);
            HMACSHA1 myHMACSHA1 = new HMACSHA1(keyBytes);
            myHMACSHA1.ComputeHash(Encoding.UTF8.GetBytes(signstr));
            byte[] hashValue = myHMACSHA1.Hash;//得到签名

            result = BitConverter.ToString(hashValue).Replace("-", String.Empty).ToUpper();//字网大写--16进制

            return result;
        }

        /// <summary>
        /// 参数转成URL
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private String CreateUrl(IDictionary<string, string> param)
        {
            // Builds a query string from the pairs in ordinal key order, URL-encoding both key and
            // value as UTF-8 and joining them with "&". For {b:"x y", a:"1"} the result is
            // "a=1&b=x+y". An empty dictionary gives "", because TrimEnd has nothing to remove.
            string result = "";

            IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(param, StringComparer.Ordinal);

            foreach (KeyValuePair<string, string> pair in sortedParams)
            {
                string key = HttpUtility.UrlEncode(pair.Key, Encoding.UTF8);
                string value = HttpUtility.UrlEncode(pair.Value, Encoding.UTF8);
                result += key + "=" + value + "&";
            }
            result = result.TrimEnd('&');

            return result;
        }
        /// <summary>
        /// 毫秒级获取当前时间
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetTime()
        {
            // Returns the milliseconds since 1970-01-01 UTC as a decimal string. Adding 0.5 before
            // the cast rounds to the nearest millisecond, so 1234.5 becomes 1235 and 1234.4
            // becomes 1234. Local time is converted to UTC first, so the value does not depend on
            // the machine's time zone.
            long result = 0;
            DateTime utcBase = new DateTime(1970, 1, 1);
            TimeSpan ts = DateTime.Now.ToUniversalTime() - utcBase;
            result = (long)(ts.TotalMilliseconds + .5);
            return result.ToString();
        }
        /// <summary>
        /// HttpPost方式请求数据
        /// </summary>
        /// <param name="url">URL.</param>
        /// <returns></returns>
        public string DoGet(string url)
        {
            // Sends the URL as a POST with a form content type and no body, then returns the
            // response text read as UTF-8. Only WebException is caught; any other failure
            // propagates to the caller.
            string result = "";
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                HttpWebResponse rsp = req.GetResponse() as HttpWebResponse;
                Encoding encoding = Encoding.UTF8;//根据网页的编码定义
                StreamReader reader = new StreamReader(rsp.GetResponseStream(), encoding);
                result = reader.ReadToEnd();
                reader.Close();
            }
            catch (WebException ex)
            {
                // Without a response there is no body to read, so the exception message becomes
                // the result. Otherwise the error body is returned just like a normal reply, and
                // callers tell them apart only by their content.
                if (ex.Response == null)
                {
                    result = ex.Message;
                }
                else
                {
                    StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                    result = reader.ReadToEnd();
                }
            }
            
            // Either marker, whether it comes from an exception message or a response body, starts
            // a token refresh. The value returned is still this failing reply, not a retried one.
            if (result.Contains("(401) 未经授权") || result.Contains("Request need user authorized"))
            {
                // refreshTokenCount starts at 1 and nothing in this class lowers it, so DoGet
                // starts at most three refreshes per instance. Successful refreshes in
                // refreshNewToken also increment it and use up that allowance. The bound also
                // stops the recursion that happens because refreshNewToken(true) calls DoGet
                // again.
                if (refreshTokenCount <= 3)
                {
                    refreshTokenCount++;
                    this.refreshNewToken(true);
                }
                
            }
            return result;
        }
        /// <summary>
        /// HttpPost方式请求数据
        /// </summary>
        /// <param name="posdata">POST的数据</param>
        /// <returns></returns>
        public string DoPosttest(FileItem posdata)
        {

            string result = "";
            string url = "http://gw.api.alibaba.com:80/openapi/param2/1/aliexpress.open/api.uploadTempImage/YOUR_APP_KEY?srcFileName=C%3A%5Cjdfile%5C4.jpg&access_token=YOUR_ACCESS_TOKEN&_aop_signature=YOUR_SIGNATURE";
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "POST";
                req.ContentType = "multipart/form-data";

                if (posdata != null)
                {
                    //直接写入POST字节流
                    byte[] data = posdata.GetContent();
                    using (Stream stream = req.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                HttpWebResponse rsp = req.GetResponse() as HttpWebResponse;
                Encoding encoding = Encoding.UTF8;//根据网页的编码定义
                StreamReader reader = new StreamReader(rsp.GetResponseStream(), encoding);
                result = reader.ReadToEnd();
                reader.Close();
            }
            catch (Exception ex)
            {
                result = ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// Static and independent of any instance: it adds no token and starts no refresh. The
        /// parameters travel in the body as a form built by BuildQuery. A WebException that carries
        /// a response returns that error body as if it were a normal reply, which is why apiclick
        /// searches the text for error_code.
        /// </summary>
        public static string post(string url, IDictionary<string, string> parameters)
        {
            string result = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            try
            {
                // BuildQuery leaves out pairs whose name or value is empty, so such parameters
                // never reach the server even though CreateSign included them in the signature.
                byte[] postData = Encoding.UTF8.GetBytes(BuildQuery(parameters));

                Stream reqStream = req.GetRequestStream();
                reqStream.Write(postData, 0, postData.Length);
                reqStream.Close();



                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                // Decodes using the charset the server declares in its response headers, and
                // UTF-8 when none is declared.
                Encoding encoding = rsp.ContentType != null && rsp.ContentType.ToLower().Contains("charset") ? Encoding.GetEncoding(rsp.CharacterSet) : Encoding.UTF8;
                result = GetResponseAsString1(rsp, encoding);
            }
            catch (WebException ex)
            {
                // The same fallback as in DoGet: the exception message when there is no response,
                // otherwise the error body decoded as UTF-8.
                if (ex.Response == null)
                {
                    result = ex.Message;
                }
                else
                {
                    StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                    result = reader.ReadToEnd();
                }
            }
            return result;
        }
        /// <summary>
        /// Sends the same form body as post in a single write. The difference is in decoding: this
        /// method always uses the response's CharacterSet instead of checking the Content-Type
        /// header for a charset first.
        /// </summary>
        public static string postlong(string url, IDictionary<string, string> parameters)
        {
            string result = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            try
            {
                byte[] postData = Encoding.UTF8.GetBytes(BuildQuery(parameters));
                long lentolog = postData.Length;
                int packagesize = 4096;
                byte[] packagedata = new byte[packagesize];
                //用来记录发送了多少
                long curlen = 0;
                Stream reqStream = req.GetRequestStream();

                reqStream.Write(postData, 0, postData.Length);
                reqStream.Close();



                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                Encoding encoding = Encoding.GetEncoding(rsp.CharacterSet);
                result = GetResponseAsString1(rsp, encoding);
            }
            catch (WebException ex)
            {
                StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                result = reader.ReadToEnd();
            }
            return result;
        }

        /// <summary>
        /// Joins the non-empty pairs as name=value with "&amp;", in the dictionary's own
        /// enumeration order, with no sorting. For {a:"x y", b:"", c:"1"} the result is
        /// "a=x+y&amp;c=1". A dictionary with no usable pairs gives an empty string.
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
                // 忽略参数名或参数值为空的参数
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                {
                    if (hasParam)
                    {
                        postData.Append("&");
                    }
                    postData.Append(name);
                    postData.Append("=");
                    // Only the value is URL-encoded; the name is appended as it is, so names must
                    // already be valid in a form body.
                    postData.Append(HttpUtility.UrlEncode(value));
                    hasParam = true;
                }
            }

            return postData.ToString();
        }

        /// <summary>
        /// 把响应流转换为文本。
        /// </summary>
        /// <param name="rsp">响应流对象</param>
        /// <param name="encoding">编码方式</param>
        /// <returns>响应流文本</returns>
        public static string GetResponseAsString1(HttpWebResponse rsp, Encoding encoding)
        {
            // Reads the whole response body with the given encoding. The finally block closes the
            // reader, the stream and the response, even when reading throws, so callers must not
            // use rsp after this call.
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
                // Closing the response releases its connection back to the pool; that matters here
                // because post sets KeepAlive.
                if (rsp != null) rsp.Close();
            }
        }



        public string DoPost(string methd, FileItem posdata)
        {
            string i4path = "C:\\jdfile\\4.jpg";
            posdata = new FileItem(i4path);
            methd = "http://gw.api.alibaba.com:80/openapi/param2/1/aliexpress.open/api.uploadTempImage/YOUR_APP_KEY?srcFileName=C%3A%5Cjdfile%5C4.jpg&access_token=YOUR_ACCESS_TOKEN&_aop_signature=YOUR_SIGNATURE";
            string boundary = DateTime.Now.Ticks.ToString("X");

            HttpWebRequest req = GetWebRequest(methd, "POST");
            req.ContentType = "multipart/form-data;boundary=" + boundary;

            Stream postStream = req.GetRequestStream();

            byte[] boundarybytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] endbytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

            string formdataTemplate = "Content-Disposition:form-data;name=\"{0}\";filename=\"{1}\"\r\nContent-Type:{2}\r\n\r\n";
            FileItem item = posdata;
            string formdata;
            formdata = string.Format(formdataTemplate, "srcFileName", item.GetFileName(), item.GetMimeType());
            // This replaces the header built on the line above.
            formdata = "Content-Disposition:form-data;name=\"image\";filename=\"C:\\jdfile\\4.jpg\"\r\nContent-Type:image/jpeg\r\n\r\n";
            byte[] formdatabytes = System.Text.Encoding.UTF8.GetBytes(formdata);

            //先写入分隔线
            postStream.Write(boundarybytes, 0, boundarybytes.Length);
            //写入文件描述部分
            postStream.Write(formdatabytes, 0, formdatabytes.Length);
            //写入文件内容
            byte[] buffer = item.GetContent();
            postStream.Write(buffer, 0, buffer.Length);

            //写入最后的结束边界符
            postStream.Write(endbytes, 0, endbytes.Length);

            HttpWebResponse rsp = req.GetResponse() as HttpWebResponse;
            Encoding encoding = Encoding.GetEncoding(rsp.CharacterSet);//根据网页的编码定义
            return GetResponseAsString(rsp, encoding);
        }
        /// <summary>
        /// 上传文件的方法post
        /// </summary>
        /// <param name="url">上传的url地址</param>
        /// <param name="textParams">文本参数列表, 参数中不能包含与 boundary 相同的字符串</param>
        /// <param name="fileParams">文件参数列表, 参数中不能包含与 boundary 相同的字符串</param>
        /// <returns>返回网页响应值</returns>
        public string DoPost(string url, IDictionary<string, string> textParams, IDictionary<string, FileItem> fileParams)
        {
            // Builds a multipart/form-data body by hand. The boundary is the current tick count in
            // hex, for example 255 ticks would give "FF". Every part is preceded by CRLF,
            // "--boundary" and CRLF, and the body ends with CRLF, "--boundary--" and CRLF. Neither
            // dictionary may be null, because GetEnumerator is called on both; pass an empty
            // dictionary instead.
            string boundary = DateTime.Now.Ticks.ToString("X"); // 随机分隔线
            HttpWebRequest req = GetWebRequest(url, "POST");
            req.ContentType = "multipart/form-data;charset=utf-8;boundary=" + boundary;

            Stream postStream = req.GetRequestStream();

            byte[] boundarybytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] endbytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

            //1.1 text
            string textTemplate = "Content-Disposition:form-data;name=\"{0}\"\r\nContent-Type:text/plain\r\n\r\n{1}";
            // Each text part is a header with the key and a text/plain type followed by the value.
            // Pairs with an empty key or value are skipped, as in BuildQuery.
            IEnumerator<KeyValuePair<string, string>> dem = textParams.GetEnumerator();
            while (dem.MoveNext())
            {
                string key = dem.Current.Key;
                string value = dem.Current.Value;
                // 忽略参数名或参数值为空的参数
                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                {
                    string textEntry = string.Format(textTemplate, dem.Current.Key, dem.Current.Value);
                    byte[] textbytes = System.Text.Encoding.UTF8.GetBytes(textEntry);
                    postStream.Write(boundarybytes, 0, boundarybytes.Length);
                    postStream.Write(textbytes, 0, textbytes.Length);
                }
            }

            //1.2 file
            string fileTemplate = "Content-Disposition:form-data;name=\"{0}\";filename=\"{1}\"\r\nContent-Type:{2}\r\n\r\n";

            // Each file part uses the dictionary key as the field name. The filename comes from
            // FileItem.GetFileName, which is the full disk path for file-backed items, and the
            // type comes from FileItem.GetMimeType.
            var fems = fileParams.GetEnumerator();
            while (fems.MoveNext())
            {
                string key = fems.Current.Key;
                FileItem item = fems.Current.Value;
                string formdata = string.Format(fileTemplate, key, item.GetFileName(), item.GetMimeType());

                //上传表头
                byte[] formdatabytes = System.Text.Encoding.UTF8.GetBytes(formdata);
                //先写入分隔线
                postStream.Write(boundarybytes, 0, boundarybytes.Length);
                //写入文件描述部分
                postStream.Write(formdatabytes, 0, formdatabytes.Length);

                //写入文件内容
                byte[] buffer = item.GetContent();
                postStream.Write(buffer, 0, buffer.Length);
            }

            //写入最后的结束边界符
            postStream.Write(endbytes, 0, endbytes.Length);
            // The request body must be closed before GetResponse; the final boundary written above
            // is what tells the server the form is complete.
            postStream.Close();

            string result;
            // The reply is read as UTF-8 whatever charset the server declares. A non-success
            // status makes GetResponse throw a WebException, and nothing here catches it.
            HttpWebResponse rsp = req.GetResponse() as HttpWebResponse;
            StreamReader reader = new StreamReader(rsp.GetResponseStream(), System.Text.Encoding.UTF8);
            result = reader.ReadToEnd();
            reader.Close();

            return result;
        }

        /// <summary>
        /// Creates requests with the shared settings: keep-alive, the _timeout value, a fixed user
        /// agent and no Expect: 100-continue. Only the two DoPost overloads go through this method;
        /// DoGet, post, postlong and CreatePostHttpRespone create their requests directly and do
        /// not get these settings.
        /// </summary>
        public HttpWebRequest GetWebRequest(string url, string method)
        {
            HttpWebRequest req = null;
            //如果是发送HTTPS请求

            if (url.Contains("https"))
            {
                // ServerCertificateValidationCallback is static on ServicePointManager, so this
                // assignment affects every later HTTPS request in the process, not only this one.
                // The test above is a plain substring check, so any URL containing "https", even
                // in its query, takes this branch.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                req = WebRequest.CreateDefault(new Uri(url)) as HttpWebRequest;
            }
            else
            {
                req = WebRequest.Create(url) as HttpWebRequest;
            }

            // With Expect100Continue off, the body is sent together with the headers instead of
            // waiting for a 100 reply from the server first.
            req.ServicePoint.Expect100Continue = false;
            req.Method = method;
            req.KeepAlive = true;
            req.UserAgent = "renrafen";
            // _timeout is 100000 ms, which is 100 seconds, applied to GetResponse and
            // GetRequestStream on this request.
            req.Timeout = _timeout;

            return req;
        }
        /// <summary>
        /// 把响应流转换为文本。
        /// </summary>
        /// <param name="rsp">响应流对象</param>
        /// <param name="encoding">编码方式</param>
        /// <returns>响应流文本</returns>
        public string GetResponseAsString(HttpWebResponse rsp, Encoding encoding)
        {
            // The same as GetResponseAsString1 but as an instance method: it reads everything with
            // the given encoding and then closes the reader, the stream and the response.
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
        /// 验证服务器证书回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts a certificate only when SslPolicyErrors is None, so a name mismatch or an
            // untrusted or unavailable chain makes the TLS handshake fail.
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// api点击
        /// </summary>
        /// <param name="methd">门店类型</param>
        /// <param name="para">参数</param>
        /// <returns>s</returns>
        public string apiclick(string methd, IDictionary<string, string> para)
        {
            // Passing a null file sends the call down the form-post branch of the three-argument
            // overload, with its retry loop.
            string result = apiclick(methd, para, null);
            return result;
        }

        /// <summary>
        /// API点击处理
        /// </summary>
        /// <param name="methd">门店类型</param>
        /// <param name="para">参数</param>
        /// <param name="postByteData">上传图片</param>
        /// <returns></returns>
        public string apiclick(string methd, IDictionary<string, string> para, FileItem postByteData)
        {
            // Mutates the caller's dictionary: it adds or overwrites access_token and
            // _aop_signature, so para must be non-null and writable. A dictionary reused for a
            // second call already has access_token and so takes the refreshing branch. An empty
            // methd throws in the Substring call below. The result is the last reply text.
            string result = "";
            string urlsumit = "";
            string apiPath = "";

            //构造方法
            if (methd.Substring(methd.Length - 1) == "/")
                apiPath = methd + AliExpressSetting.AppKey + "?";
            else
                apiPath = methd + "/" + AliExpressSetting.AppKey + "?";


            // For methd "param2/1/aliexpress.open/api.x", apiPath becomes
            // "param2/1/aliexpress.open/api.x/KEY?" and urlsumit is serverUrl followed by that.
            // The trailing "?" is stripped again wherever the path is signed.
            urlsumit = AliExpressSetting.serverUrl + apiPath;

            //参数中的有刷新token，只要是点击了调用就更新
            if (!para.Keys.Contains("access_token"))
            {
                // When no token is supplied, the stored token is used without any network call.
                para.Add("access_token", this.refreshNewToken(false));//构造刷新TOKEN,false 不刷新
            }
            else
            {
                // When a token is already present, it is replaced by a refreshed one, which costs
                // a round trip to the refresh URL through DoGet.
                para["access_token"] = this.refreshNewToken(true);//构造刷新TOKEN,当返回401未授权状态的时候刷新
            }


            if (!para.Keys.Contains("_aop_signature"))// 参数中的签名，只要是点击此方法就刷新
            {
                // The signature covers every pair in para, including access_token, so the token
                // must be set before this line. The _aop_signature pair itself is never part of
                // the signed text.
                para.Add("_aop_signature", CreateSign(apiPath.Substring(0, apiPath.Length - 1), para));
            }
            else
            {
                para.Remove("_aop_signature");
                para.Add("_aop_signature", CreateSign(apiPath.Substring(0, apiPath.Length - 1), para));
            }

            //构造url
            string posturl = CreateUrl(para);

            if (postByteData != null)
            {
                //此方法的反馈有问题,不做用
                //非状态码为200的反馈异常。
            }
            else
            {
                bool whileFlag = false;
                int whileCount = 0;

                // Tries at most five posts. A reply containing "error_code" anywhere waits 2
                // seconds, refreshes the token and re-signs before the next try. The wait also
                // happens after the fifth failure, so one call can spend about 10 seconds sleeping
                // plus the refresh round trips, and it then returns the last error reply.
                while (!whileFlag && whileCount < 5)
                {
                    whileCount++;
                    result = post(urlsumit, para);
                    if (result.Contains("error_code"))
                    {
                        Thread.Sleep(2000);

                        // The old signature is removed before CreateSign runs so that it is not
                        // signed, and the new access_token is added first because it is part of
                        // the signed text.
                        para.Remove("access_token");
                        para.Add("access_token", this.refreshNewToken(true));
                        para.Remove("_aop_signature");
                        para.Add("_aop_signature", CreateSign(apiPath.Substring(0, apiPath.Length - 1), para));
                    }
                    else
                    {
                        whileFlag = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 上传图片的API调用
        /// </summary>
        /// <param name="methd"></param>
        /// <param name="para"></param>
        /// <param name="fileString"></param>
        /// <returns></returns>

        public string apiclickImage(string methd, IDictionary<string, string> para, string fileString)
        {
            // Uses the same token and signature handling as apiclick, including mutating para, but
            // makes a single attempt with no retry. The signed pairs go into the query string:
            // CreateUrl's ordinal order puts "_aop_signature" before "access_token", because '_'
            // sorts before 'a'.
            string result = "";
            string urlsumit = "";
            string apiPath = "";

            //构造方法
            if (methd.Substring(methd.Length - 1) == "/")
                apiPath = methd + AliExpressSetting.AppKey + "?";
            else
                apiPath = methd + "/" + AliExpressSetting.AppKey + "?";


            urlsumit = AliExpressSetting.serverUrl + apiPath;

            //参数中的有刷新token，只要是点击了调用就更新
            if (!para.Keys.Contains("access_token"))
            {
                para.Add("access_token", this.refreshNewToken(false));//构造刷新TOKEN,false 不刷新
            }
            else
            {
                para["access_token"] = this.refreshNewToken(true);//构造刷新TOKEN,当返回401未授权状态的时候刷新
            }


            if (!para.Keys.Contains("_aop_signature"))// 参数中的签名，只要是点击此方法就刷新
            {
                para.Add("_aop_signature", CreateSign(apiPath.Substring(0, apiPath.Length - 1), para));
            }
            else
            {
                para.Remove("_aop_signature");
                para.Add("_aop_signature", CreateSign(apiPath.Substring(0, apiPath.Length - 1), para));
            }
            //构造url
            string posturl = CreateUrl(para);
            // urlsumit already ends with "?", so appending the encoded pairs gives a complete URL.
            // fileString is a local image path whose re-encoded bytes become the request body.
            result = postUploadImage(urlsumit + posturl,fileString);

            return result;
        }
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="uploadImageUrl">上传图片的URL</param>
        /// <param name="ImagePath">图片的url</param>
        /// <returns></returns>
        public string postUploadImage(String uploadImageUrl,String ImagePath)
        {
           
            // Loads the image at ImagePath, re-encodes it as JPEG and posts the raw bytes with an
            // application/octet-stream content type. Loading and HTTP failures propagate to the
            // caller.
            string filename = Path.GetFileName(ImagePath);
            byte[] data =ImagefileToByte(ImagePath);

            Stream stream = new MemoryStream(data);
            string response = CreatePostHttpRespone(uploadImageUrl, stream, "application/octet-stream");
            stream.Dispose();
            return response;
        }
        /// <summary>
        /// 从图像文件转换到字节
        /// </summary>
        /// <param name="srcImagePath"></param>
        /// <returns></returns>
        public byte[] ImagefileToByte(string srcImagePath)
        {
            // Decodes the image with GDI+ and saves it again as JPEG in memory, so PNG, BMP or GIF
            // input all come out as JPEG bytes. A path that GDI+ cannot load throws in the Bitmap
            // constructor.
            MemoryStream ms = new MemoryStream();
            Bitmap srcImage = new Bitmap(srcImagePath);
            srcImage.Save(ms, ImageFormat.Jpeg);//以传入的缩略图的指定格式保存缩略图
            byte[] byteImage = ms.ToArray();
            ms.Dispose();
            srcImage.Dispose();
            return byteImage;
        }
        /// <summary>
        /// Post
        /// </summary>
        /// <param name="url"></param>
        /// <param name="stream"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public string CreatePostHttpRespone(String url, Stream stream, string contentType)
        {
            // Posts the whole content of stream as the body and returns the reply read as UTF-8.
            // The stream must be seekable, because Length and Position are used, and it is closed
            // here, so the caller's later Dispose has nothing left to do. A non-success status
            // throws a WebException that is not caught.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            httpWebRequest.Accept = "*/*";
            httpWebRequest.KeepAlive = true;
            httpWebRequest.ContentType = contentType;
            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            // ContentLength must be set before GetRequestStream and must match the bytes written;
            // it is taken from the same stream that is copied below.
            httpWebRequest.ContentLength = stream.Length;

            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                // The stream is rewound and then read with a single Read call into a buffer of its
                // full length, which fills that buffer completely for the MemoryStream that
                // postUploadImage passes in.
                stream.Position = 0;
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                stream.Close();
                requestStream.Write(buffer, 0, buffer.Length);
                requestStream.Close();

                WebResponse webResponse = httpWebRequest.GetResponse();
                StreamReader readStream = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                String result = readStream.ReadToEnd();
                webResponse.Close();
                httpWebRequest = null;

                return result;
            }
        }

        /// <summary>
        /// 调用接口刚开始的时候如果是token失效，重新请求
        /// </summary>
        /// <param name="refreshToken">刷新token</param>
        /// <returns></returns>
        public string refreshNewToken(Boolean refreshToken)
        {
            // With true, builds the refresh URL from AliExpressSetting.refershurl and the value
            // Tools.Instance.getTokenSetting returns for the mall id and the REFRESHTOKEN key,
            // then calls it through DoGet. With false, it returns what getTokenSetting gives for
            // the TOKEN key and leaves the token field untouched. If the refresh reply has no
            // access_token, the current field value is returned unchanged.
            if (refreshToken)//true 更新token,如果是false 不会更新token
            {
                //构造token 的url
                string refreshurl = AliExpressSetting.refershurl + Tools.Instance.getTokenSetting(AliExpressSetting.UNION_MALL_ID,"REFRESHTOKEN","");

                //get请求返回的结果
                string getStr = DoGet(refreshurl);
                //如果结果中包含access_token
                if (getStr.Contains("access_token"))
                {
                    // Counts successful refreshes. DoGet also counts each refresh it starts and
                    // checks its limit against this total.
                    refreshTokenCount++;
                    // The reply is parsed only after a substring check for "access_token"; a reply
                    // that contains that text but is not valid JSON makes JObject.Parse throw.
                    JObject jsonvalue = JObject.Parse(getStr);
                    // The new token is passed through Tools.Instance.Analysis and handed to
                    // getTokenSetting under the TOKEN key, so the stored value and the token field
                    // get the same processed string.
                    Tools.Instance.getTokenSetting(AliExpressSetting.UNION_MALL_ID,"TOKEN",Tools.Instance.Analysis(jsonvalue["access_token"].ToString()));
                    token = Tools.Instance.Analysis(jsonvalue["access_token"].ToString());
                }
                return token;
            }
            else
            {
                // This local shadows the token field, so the false branch never changes the
                // instance's token.
                string token = Tools.Instance.getTokenSetting(AliExpressSetting.UNION_MALL_ID,"TOKEN","");
                return token;
            }
        }

        //刷新充值refreshToken
        public string refreshNewToken()
        {
            //构造token 的url
            string refreshurl = AliExpressSetting.refershurl + AliExpressSetting.refreshToken;
            //get请求返回的结果
            string getStr = DoGet(refreshurl);
            //如果结果中包含access_token
            if (getStr.Contains("access_token"))
            {
                // Counts a successful refresh on the same counter DoGet uses for its limit of
                // three.
                refreshTokenCount++;

                JObject jsonvalue = JObject.Parse(getStr);
                // Unlike the overload above, this one uses the static
                // AliExpressSetting.refreshToken and writes the static
                // AliExpressSetting.accessToken, so the new token is visible to every instance and
                // not only to this one.
                AliExpressSetting.accessToken = Tools.Instance.Analysis(jsonvalue["access_token"].ToString());
                token = Tools.Instance.Analysis(jsonvalue["access_token"].ToString());
              
            }
            return token;
        }
        /// <summary>
        /// Refresh Refresh Token.
        /// //刷新充值refreshToken
        /// </summary>
        public void RefreshRefreshToken()
        {
            //P4P Token续期(Refresh token)
            //接口：/openapi/param2/1/system.oauth2/postponeToken/$client_id
            //描述：刷新Token的最大有效时间
            //请求方法：system.oauth2.postponeToken
            //协议支持：http/https
            //请求协议：http/https
            //应用认证类型：client_id, client_secret

            //刷新refersh Token
            string url = "https://gw.api.alibaba.com/openapi/param2/1/system.oauth2/postponeToken/" + AliExpressSetting.AppKey;
           
            // Posts the app key, app secret, refresh token and access token from AliExpressSetting
            // as form fields to the postponeToken endpoint. The method returns nothing; the reply
            // is only held in a local.
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("client_id", AliExpressSetting.AppKey);
            para.Add("client_secret", AliExpressSetting.AppSecret);
            para.Add("refresh_token", AliExpressSetting.refreshToken);
            para.Add("access_token", AliExpressSetting.accessToken);
            string result = post(url, para);
        }
        /// <summary>
        /// Lastt Update [2015-12-01]
        /// Position changes for abstraction of files.
        /// </summary>
        public class FileItem
        {
            /// <summary>
            /// Holds one upload part, either a disk file that is read lazily or an in-memory name
            /// and byte array. fileName, mimeType and content are filled on first use and then
            /// cached, so changes to the file on disk after GetContent has run are not seen.
            /// </summary>
            private string fileName;
            private string mimeType;
            private byte[] content;
            private FileInfo fileInfo;
            /// <summary>
            /// Checks the file's existence only at construction. If the file is removed before the
            /// first GetContent call, content stays null.
            /// </summary>
            public FileItem(FileInfo fileInfo)
            {
                if (fileInfo == null || !fileInfo.Exists)
                {
                    throw new ArgumentException("fileInfo is null or not exists!");
                }
                this.fileInfo = fileInfo;
            }
            /// <summary>
            /// A relative path is resolved by FileInfo against the current directory.
            /// </summary>
            public FileItem(string filePath):this(new FileInfo(filePath))
            {
            }
            /// <summary>
            /// Rejects an empty name and null or empty content. The array is stored as given, not
            /// copied, so later changes the caller makes to it show up in uploads.
            /// </summary>
            public FileItem(string fileName, byte[] content)
            {
                if (String.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");
                if (content == null || content.Length == 0) throw new ArgumentNullException("content");
                this.fileName = fileName;
                this.content = content;
            }
            /// <summary>
            /// An explicit MIME type here means GetMimeType never has to sniff the content.
            /// </summary>
            public FileItem(string fileName, byte[] content, string mimeType)
                : this(fileName, content)
            {
                if (String.IsNullOrEmpty(mimeType)) throw new ArgumentNullException("mimeType");
                this.mimeType = mimeType;
            }
            public string GetFileName()
            {
                // For file-backed items the name is FileInfo.FullName, an absolute path, and that
                // path is what DoPost writes into the filename= header.
                if (this.fileName == null && this.fileInfo != null && fileInfo.Exists)
                {
                    this.fileName = fileInfo.FullName;
                }
                return fileName;
            }

            public string GetMimeType()
            {
                if (this.mimeType == null)
                {
                    // Sniffing needs the bytes, so asking for the type of a file-backed item loads
                    // the whole file into memory as a side effect.
                    this.mimeType = GetMimeType(GetContent());
                }
                return mimeType;
            }

            public byte[] GetContent()
            {
                // The whole file is read into one array on the first call and reused on later
                // calls; nothing is read again from disk.
                if (this.content == null && this.fileInfo != null && fileInfo.Exists)
                {
                    using (Stream stream = fileInfo.OpenRead())
                    {
                        this.content = new byte[stream.Length];
                        stream.Read(this.content, 0, this.content.Length);
                    }
                }
                return content;
            }

            public static String GetFileSuffix(byte[] fileData)
            {
                // At least 10 bytes are needed because the JPG test reads index 9. Shorter data
                // returns null, which GetMimeType maps to application/octet-stream.
                if (fileData == null || fileData.Length < 10)
                {
                    return null;
                }
                if (fileData[0] == (byte)'G' && fileData[1] == (byte)'I' && fileData[2] == (byte)'F')
                {
                    return "GIF";
                }
                else if (fileData[1] == (byte)'P' && fileData[2] == (byte)'N' && fileData[3] == (byte)'G')
                {
                    return "PNG";
                }
                else if (fileData[6] == (byte)'J' && fileData[7] == (byte)'F' && fileData[8] == (byte)'I' && fileData[9] == (byte)'F')
                {
                    return "JPG";
                }
                else if (fileData[0] == (byte)'B' && fileData[1] == (byte)'M')
                {
                    return "BMP";
                }
                else
                {
                    return null;
                }
            }


            public static string GetMimeType(byte[] fileData)
            {
                // A null suffix matches no case and falls to the default, so unknown and short
                // data both give application/octet-stream.
                String fileSuffix = GetFileSuffix(fileData);
                switch (fileSuffix)
                {
                    case "JPG":
                        return "image/jpeg";
                    case "GIF":
                        return "image/gif";
                    case "PNG":
                        return "image/png";
                    case "BMP":
                        return "image/bmp";
                    default:
                        return "application/octet-stream";
                }
            }


            public static string GetMimeType(string fileName)
            {
                // Matching ignores case through the lowercase copy, so "photo.JPEG" gives
                // image/jpeg, and a name without a known extension gives application/octet-stream.
                // A null fileName throws here.
                fileName = fileName.ToLower();
                if (fileName.EndsWith(".bmp", StringComparison.CurrentCulture))
                {
                    return "image/bmp";
                }
                else if (fileName.EndsWith(".gif", StringComparison.CurrentCulture))
                {
                    return "image/gif";
                }
                else if (fileName.EndsWith(".jpg", StringComparison.CurrentCulture)
                    || fileName.EndsWith(".jpeg", StringComparison.CurrentCulture))
                {
                    return "image/jpeg";
                }
                else if (fileName.EndsWith(".png", StringComparison.CurrentCulture))
                {
                    return "image/png";
                }
                else
                {
                    return "application/octet-stream";
                }
            }
        }

    }
}
