/*
 * Calls the Alibaba open API. apiclick builds the endpoint URL from a method path and the app key,
 * fetches a fresh access token, and signs the parameters with HMAC-SHA1 over the path and the
 * sorted key+value strings. It then posts them either as a form or as multipart with JPEG images.
 * A response containing error_code triggers a token refresh, re-signing and another send, up to
 * five sends in total. Token refresh goes through DoGet, which may call refreshNewToken again on
 * authorization failures, bounded by refreshTokenCount. Because Instance returns a new object per
 * read, refreshTokenCount and token start over each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.Web;
using System.IO;
using System.Collections;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnionMallSync;
namespace UnionMallSync.Alibaba
{
    /// <summary>
    /// Alibaba门户API基类
    /// </summary>
    public class AlibabaAPI
    {
        private static AlibabaAPI instance = null;
        private static readonly object padlock = new object();
        public static AlibabaAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new AlibabaAPI();
                    }
                    return instance;
                }
            }
        }
        /// <summary>
        /// Starts at 1 and is raised by every successful refresh and every authorization-failure
        /// retry in DoGet. DoGet stops retrying once the count exceeds 3.
        /// </summary>
        public int refreshTokenCount = 1;
        /// <summary>
        /// Captured from AlibabaSetting.accessToken when the object is constructed. refreshNewToken
        /// later updates both this field and the setting.
        /// </summary>
        public string token = AlibabaSetting.accessToken;


        /// <summary>
        /// The message is urlPath followed by every key+value string, sorted as whole strings with
        /// the default comparer. It is HMAC-SHA1 hashed with the UTF-8 app secret as key and
        /// returned as 40 uppercase hex characters. Example: path "p/KEY" with {b:"2", a:"1"} signs
        /// "p/KEYa1b2".
        /// </summary>
        private string CreateSign(string urlPath, IDictionary<string, string> paramDic)
        {
            byte[] secret = Encoding.UTF8.GetBytes(AlibabaSetting.AppSecret);
            List<string> paramList = new List<string>();
            foreach (KeyValuePair<string, string> param in paramDic)
            {
                paramList.Add(param.Key + param.Value);
            }
            paramList.Sort();
            string message = urlPath;
            foreach (string param in paramList)
            {
                message += param;
            }
            HMACSHA1 hmac = new HMACSHA1(secret);
            hmac.ComputeHash(Encoding.UTF8.GetBytes(message));
            byte[] hash = hmac.Hash;
            return System.BitConverter.ToString(hash).Replace("-", string.Empty).ToUpper();
        }

        public string apiclick(string methd, IDictionary<string, string> para)
        {
            return apiclick(methd, para, null);
        }
        public string apiclick(string methd, IDictionary<string, string> para, IDictionary<string, string> fileparam)
        {
            string result = "";
            string url = "";
            string urlpartner = "";
            // A trailing slash on methd is kept and not doubled, so "x/" and "x" both become "x/"
            // + AppKey + "?". An empty methd throws ArgumentOutOfRangeException in Substring.
            if (methd.Substring(methd.Length - 1) == "/")
                urlpartner = urlpartner + methd + AlibabaSetting.AppKey + "?";
            else
                urlpartner = urlpartner + methd + "/" + AlibabaSetting.AppKey + "?";
            url = AlibabaSetting.serverUrl + urlpartner;

            // Every call fetches a new access token over the network before sending, replacing any
            // access_token the caller passed.
            if (!para.Keys.Contains("access_token"))
            {
                para.Add("access_token", refreshNewToken());
            }
            else
            {
                para["access_token"] = refreshNewToken();
            }

            // _aop_signature is removed before re-signing so the signature never covers an old
            // signature value. The path passed in drops the trailing ?.
            if (!para.Keys.Contains("_aop_signature"))
            {
                para.Add("_aop_signature", CreateSign(urlpartner.Substring(0, urlpartner.Length - 1), para));
            }
            else
            {
                para.Remove("_aop_signature");
                para.Add("_aop_signature", CreateSign(urlpartner.Substring(0, urlpartner.Length - 1), para));
            }

            string parastr = CreateUrl(para);
            bool hasdo = false;
            int dotime = 0;
            // Sends at most five times. Any response containing error_code gets a new token, a new
            // signature and a one-second pause before the next try. After the fifth failure, the
            // last error response is returned as is.
            while (!hasdo && dotime < 5)
            {
                dotime++;
                // Without files the parameters go as a URL-encoded form; with files they go as
                // multipart together with the images.
                if (fileparam == null || fileparam.Count == 0)
                    result = post(url, para);
                else
                    result = post_byimage(url, para, fileparam);
                if (result.Contains("error_code"))
                {
                    para.Remove("access_token");
                    para.Add("access_token", refreshNewToken());
                    para.Remove("_aop_signature");
                    para.Add("_aop_signature", CreateSign(urlpartner.Substring(0, urlpartner.Length - 1), para));
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    hasdo = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Requests a new token from the refresh URL. Only when the reply contains access_token is
        /// it parsed, passed through Tools.Instance.Analysis and stored in both
        /// AlibabaSetting.accessToken and token. Otherwise the current token is returned unchanged,
        /// so a failed refresh still yields the old token.
        /// </summary>
        public string refreshNewToken()
        {
            string refreshurl = AlibabaSetting.refershurl + AlibabaSetting.refreshToken;
            var refreshjb = DoGet(refreshurl);
            string newToken = AlibabaSetting.AppSecret;
            if (refreshjb.Contains("access_token"))
            {
                refreshTokenCount++;
                JObject refresh = JObject.Parse(refreshjb);
                AlibabaSetting.accessToken= Tools.Instance.Analysis(refresh["access_token"].ToString());
                token = Tools.Instance.Analysis(refresh["access_token"].ToString());
            }
            return token;
        }
        public string DoGet(string url)
        {
            string responseText = "";
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                // Sends a POST with no body; all parameters travel in the URL query string.
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                HttpWebResponse rsp = req.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8);
                responseText = reader.ReadToEnd();
                reader.Close();
            }
            catch (WebException ex)
            {
                // With no response at all, for example on a connection failure, the exception
                // message becomes the result text.
                if (ex.Response != null)
                {
                    StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                    responseText = reader.ReadToEnd();
                }
                else
                {
                    responseText = ex.Message;
                }
            }
            // On authorization-failure text, refreshNewToken is called, and it calls DoGet again;
            // the count check bounds this recursion. Trace from refreshTokenCount 1: the checks at
            // 1, 2 and 3 pass and each one refreshes, then the check at 4 fails, so at most three
            // nested refreshes run. The original failure text is still what this call returns.
            if ((responseText.Contains("(401) 未经授权")
                || responseText.Contains("Request need user authorized")) && refreshTokenCount <= 3)
            {
                refreshTokenCount++;
                refreshNewToken();
            }
            return responseText;
        }

        /// <summary>
        /// 提交FORM请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string post(string url, IDictionary<string, string> parameters)
    {
            string result = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
           
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
            try
            {
                // The form body comes from BuildQuery, so empty values are dropped. HTTP error
                // statuses return the error body, and a failure with no response returns the
                // exception message.
                byte[] postData = Encoding.UTF8.GetBytes(BuildQuery(parameters)); 
                Stream reqStream = req.GetRequestStream();
                reqStream.Write(postData, 0, postData.Length);
                reqStream.Close();
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                Encoding encoding = string.IsNullOrEmpty(rsp.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(rsp.CharacterSet);
                result = GetResponseAsString(rsp, encoding);
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                    result = reader.ReadToEnd();
                }
                else
                {
                    result = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// 提交FORM请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string post_byimage(string url, IDictionary<string, string> parameters,IDictionary<string,string> fileparam)
        {
            string result = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            req.Method = "POST";
            req.KeepAlive = true;
            // The current tick count in hex serves as the multipart boundary.
            string boundary = DateTime.Now.Ticks.ToString("X");//boundary边界随便定义
            req.ContentType = "multipart/form-data;charset=utf-8;boundary=" + boundary;

            // The request stream is opened outside the try, so a failure here throws to the caller
            // instead of being turned into result text.
            Stream reqStream = req.GetRequestStream();
            byte[] boundarybytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");//开始边界
            byte[] endbytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");//结束边界，多了一个--

            try
            {
                //文本部分
                var stringKeyHeader = "Content-Disposition:form-data;name=\"{0}\"" +
                                 "\r\nContent-Type:text/plain\r\n\r\n{1}";

                var formitem = parameters.GetEnumerator();
                while (formitem.MoveNext())
                {
                    var key = formitem.Current.Key;
                    var value = formitem.Current.Value;
                    // Fields with an empty key or value are left out, matching BuildQuery's rule
                    // for the form body.
                    if (!string.IsNullOrEmpty(key)&&!string.IsNullOrEmpty(value))
                    {
                        var formitemstring = string.Format(stringKeyHeader, formitem.Current.Key, formitem.Current.Value);
                        var formitembytes = Encoding.UTF8.GetBytes(formitemstring);
                        reqStream.Write(boundarybytes, 0, boundarybytes.Length);
                        reqStream.Write(formitembytes, 0, formitembytes.Length);
                    }
                }


                //图片部分
                string headerTemplate = "Content-Disposition:form-data;name=\"{0}\";filename=\"{1}\"" +
                                  "\r\nContent-Type:{2}\r\n\r\n";
                // Each file entry's key is the form field name and its value is a local image
                // path. The path is also sent as the filename, and the file is re-encoded to JPEG
                // before upload.
                var filepart = fileparam.GetEnumerator();
                while (filepart.MoveNext())
                {
                    var key = filepart.Current.Key;
                    var value = filepart.Current.Value;
                    string cd = string.Format(headerTemplate, key, value, "image/jpeg");

                    byte[] cdarr = Encoding.UTF8.GetBytes(cd);
                    reqStream.Write(boundarybytes, 0, boundarybytes.Length);
                    reqStream.Write(cdarr, 0, cdarr.Length);
                    //还原图片数组
                    var imgbytes = ImagefileToByte(value);

                    reqStream.Write(imgbytes, 0, imgbytes.Length);
                }
                // The closing boundary ends with -- after the last part.
                reqStream.Write(endbytes, 0, endbytes.Length);

                //开始获取返回内容
                reqStream.Close();
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                Encoding encoding = string.IsNullOrEmpty(rsp.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(rsp.CharacterSet);
                result = GetResponseAsString(rsp, encoding);
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8);
                    result = reader.ReadToEnd();
                }
                else
                {
                    result = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// 根据参数构建请求URL
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string CreateUrl(IDictionary<string, string> param)
        {
            string url = "";
            // signature computation requires to sort the parameters, so use sorted map here
            IDictionary<string, string> sortParam = new System.Collections.Generic.SortedDictionary<string, string>(param, StringComparer.Ordinal);
            // Keys and values are UTF-8 URL-encoded and joined with &, with the trailing &
            // trimmed.
            foreach (KeyValuePair<string, string> kv in sortParam)
            {
                string key = HttpUtility.UrlEncode(kv.Key, Encoding.UTF8);
                string value = HttpUtility.UrlEncode(kv.Value, Encoding.UTF8);
                url += key + "=" + value + "&";
            }
            url = url.TrimEnd('&');
            return url;
        }

        /// <summary>
        /// Decodes the file with System.Drawing and saves it as JPEG, so other formats are
        /// converted and recompressed. A missing or unreadable file throws from the Bitmap
        /// constructor.
        /// </summary>
        public static byte[] ImagefileToByte(string srcImagePath)
        {
            MemoryStream converStream = new MemoryStream();
            Bitmap bp = new Bitmap(srcImagePath);
            bp.Save(converStream, System.Drawing.Imaging.ImageFormat.Jpeg);//保存为jpg格式
            byte[] imagedata = converStream.ToArray();
            return imagedata;
        }

        /**
         * 组装普通文本请求参数。
         */
        public static String BuildQuery(IDictionary<string, string> parameters)
        {
            // Names are written unencoded, while values use HttpUtility.UrlEncode (UTF-8, spaces
            // as +). Example: {a:"x y", b:""} gives "a=x+y".
            StringBuilder query = new StringBuilder();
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
                        query.Append("&");
                    }

                    query.Append(name);
                    query.Append("=");
                    query.Append(HttpUtility.UrlEncode(value));
                    hasParam = true;
                }
            }
            return query.ToString();
        }

        /// <summary>
        /// 已提交方式获取数据
        /// </summary>
        /// <param name="rsp"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string GetResponseAsString(HttpWebResponse rsp, Encoding encoding)
        {
            // Closes the reader, stream and response in finally, so the response is unusable after
            // this returns, even when reading throws.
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
