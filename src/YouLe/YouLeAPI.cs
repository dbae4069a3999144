/*
 * Sends HTTP requests to the YouLe service and returns the response body as a string. Every
 * builder joins a Hashtable into key=value pairs separated by '&', without URL encoding. It then
 * either posts them as a form body or appends them to a base URL from YouLeSetting and fetches
 * that with getPageSource. The ConvertEncryptUrl variants add a sign parameter computed by
 * Hmacmd5.getUleSignature over the joined pairs with YouLeSetting.Appsecret, while
 * ConvertNormalUrl sends the pairs unsigned. Most methods return null when the request fails, but
 * PostAndGetResourceII returns the exception text.
 */
using System;
using System.Web;
using System.Net;
using System.IO;
using System.Text;
using System.Collections;
using ule.tomshopping;
using ule.tomshopping.signature;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace UnionMallSync.YouLe
{
    public class YouLeAPI
    {
        /// <summary>
        /// Posts the pairs as a form body to an absolute targetUrl, with the appkey and version_no
        /// headers, over HTTP/1.0 and with a 60-second timeout. Any exception returns null,
        /// including the WebException that GetResponse raises for an error status. A null param
        /// throws before the try and is not caught.
        /// </summary>
        public static string PostAndGetResource(string targetUrl, Hashtable param)
        {
            string param1 = "";
            //拼接参数
            foreach (DictionaryEntry de in param)
            {
                // Hashtable enumeration order is not defined, so pair order can differ from
                // insertion order. Values must already be URL-safe, because a '&' or '=' inside
                // one would read as a separator. Example: {a:1, b:2} gives "a=1&b=2&" before the
                // trim.
                param1 = param1 + de.Key.ToString() + "=" + de.Value.ToString() + "&";
            }
            if (param1.Length > 0)
            {
                // Drops the trailing '&'. An empty table leaves an empty body and skips this step.
                param1 = param1.Substring(0, param1.Length - 1);
            }
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] data = encoding.GetBytes(param1);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
                webRequest.Method = "POST";
                webRequest.Headers.Add("appkey", YouLeSetting.App_Key);
                webRequest.Headers.Add("version_no", "apr_2010_build01");
                webRequest.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count, not the character count: "a=中" is 3
                // characters but 5 bytes. It has to be set before GetRequestStream.
                webRequest.ContentLength = data.Length;
                webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322)";
                webRequest.KeepAlive = true;
                webRequest.ProtocolVersion = HttpVersion.Version10;
                webRequest.Timeout = (int)new TimeSpan(0, 0, 60).TotalMilliseconds;

                // ServicePointManager is static, so turning off the Expect: 100-continue handshake
                // here applies to every later HttpWebRequest in the process, not just this one.
                ServicePointManager.Expect100Continue = false;
                Stream newStream = webRequest.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                newStream.Close();

                HttpWebResponse wr = (HttpWebResponse)webRequest.GetResponse();
                Stream responseStream = wr.GetResponseStream();
                string responseStr = new StreamReader(responseStream, System.Text.Encoding.UTF8).ReadToEnd();
                wr.Close();

                return responseStr;

            }
            catch (Exception)
            {

                return null;
            }
        }


        /// <summary>
        /// Like PostAndGetResource, but the path is appended to YouLeSetting.Appserver, the appkey
        /// header is a literal, the timeout is 600 seconds and KeepAlive is left at its default. On
        /// failure it returns ex.ToString(), so callers get the exception text as though it were a
        /// response body, not null.
        /// </summary>
        public static string PostAndGetResourceII(string targetUrl, Hashtable param)
        {
            string param1 = "";
            //拼接参数
            foreach (DictionaryEntry de in param)
            {
                param1 = param1 + de.Key.ToString() + "=" + de.Value.ToString() + "&";
            }
            if (param1.Length > 0)
            {
                param1 = param1.Substring(0, param1.Length - 1);
            }
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] data = encoding.GetBytes(param1);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(YouLeSetting.Appserver + targetUrl);
                webRequest.Method = "POST";
                webRequest.Headers.Add("appkey", "YOUR_APP_KEY");
                webRequest.Headers.Add("version_no", "apr_2010_build01");
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ContentLength = data.Length;
                webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322)";
                webRequest.ProtocolVersion = HttpVersion.Version10;
                webRequest.Timeout = (int)new TimeSpan(0, 0, 600).TotalMilliseconds;

                ServicePointManager.Expect100Continue = false;
                Stream newStream = webRequest.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                newStream.Close();

                HttpWebResponse wr = (HttpWebResponse)webRequest.GetResponse();
                Stream responseStream = wr.GetResponseStream();
                string responseStr = new StreamReader(responseStream, System.Text.Encoding.UTF8).ReadToEnd();
                wr.Close();

                return responseStr;

            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Plain GET of a full URL carrying the appkey and version_no headers, with Referer set to
        /// the URL itself. No timeout is set, so the HttpWebRequest default applies, and any
        /// failure returns null.
        /// </summary>
        public static string getPageSource(string targeturl)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(targeturl);
                webRequest.Method = "GET";
                webRequest.Headers.Add("appkey", YouLeSetting.App_Key);
                webRequest.Headers.Add("version_no", "apr_2010_build01");
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.KeepAlive = true;
                webRequest.Referer = targeturl;
                ServicePointManager.Expect100Continue = false;

                HttpWebResponse wr = (HttpWebResponse)webRequest.GetResponse();
                Stream responseStream = wr.GetResponseStream();
                // StreamReader without an encoding argument reads as UTF-8 unless a byte order
                // mark says otherwise.
                string respStr = new StreamReader(responseStream).ReadToEnd();
                wr.Close();

                return respStr;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The url argument is placed straight after Appserver and before the pairs, so it must
        /// carry its own '?'. For example, "catergory/getAllCatergories.do?" with {parentId:0}
        /// gives Appserver + "catergory/getAllCatergories.do?parentId=0&amp;sign=...".
        /// </summary>
        public static string ConvertEncryptUrl(string url, Hashtable param, bool xmlStat)
        {
            string result = string.Empty;
            string param1 = string.Empty;


            //拼接参数
            foreach (DictionaryEntry de in param)
            {
                param1 = param1 + de.Key.ToString() + "=" + de.Value.ToString() + "&";
            }
            if (param1.Length > 0)
            {
                param1 = param1.Substring(0, param1.Length - 1);
            }
            //拼接原串获的签名, 并将签名和请求串拼一起

            string sign = Hmacmd5.getUleSignature(param1, YouLeSetting.Appsecret);

            string newparam = string.Empty;
            // With xmlStat, format=1 is appended after the signature has been computed, so it is
            // not part of the signed string.
            if (xmlStat) newparam = param1 + "&format=1&" + "sign=" + sign; else newparam = param1 + "&sign=" + sign;

            string getUrl = YouLeSetting.Appserver + url + newparam;
            //发起请求
            result = getPageSource(getUrl);
            return result;
        }

        /// <summary>
        /// Same as the three-argument overload with xmlStat false.
        /// </summary>
        public static string ConvertEncryptUrl(string url, Hashtable param)
        {
            string result = string.Empty;
            string param1 = string.Empty;


            //拼接参数
            foreach (DictionaryEntry de in param)
            {
                param1 = param1 + de.Key.ToString() + "=" + de.Value.ToString() + "&";
            }
            if (param1.Length > 0)
            {
                param1 = param1.Substring(0, param1.Length - 1);
            }
            //拼接原串获的签名, 并将签名和请求串拼一起

            string sign = Hmacmd5.getUleSignature(param1, YouLeSetting.Appsecret);

            string newparam = param1 + "&sign=" + sign;
            string getUrl = YouLeSetting.Appserver + url + newparam;
            //发起请求
            result = getPageSource(getUrl);
            return result;
        }


        /// <summary>
        /// Identical signing and request, but sent to YouLeSetting.TestAppserver instead of
        /// Appserver.
        /// </summary>
        public static string ConvertEncryptUrlTest(string url, Hashtable param)
        {
            string result = string.Empty;
            string param1 = string.Empty;


            //拼接参数
            foreach (DictionaryEntry de in param)
            {
                param1 = param1 + de.Key.ToString() + "=" + de.Value.ToString() + "&";
            }
            if (param1.Length > 0)
            {
                param1 = param1.Substring(0, param1.Length - 1);
            }
            //拼接原串获的签名, 并将签名和请求串拼一起

            string sign = Hmacmd5.getUleSignature(param1, YouLeSetting.Appsecret);

            string newparam = param1 + "&sign=" + sign;

            string getUrl = YouLeSetting.TestAppserver + url + newparam;
            //发起请求
            result = getPageSource(getUrl);
            return result;
        }

        /// <summary>
        /// Unsigned GET. Unlike the other builders it accepts a null param, in which case only
        /// Appserver + url is requested.
        /// </summary>
        public static string ConvertNormalUrl(string url, Hashtable param)
        {
            string result = string.Empty;
            string param1 = string.Empty;


            //拼接参数
            if (param != null)
            {

               foreach(DictionaryEntry de in param)
               {
                   param1 = param1 + de.Key.ToString() + "="+de.Value.ToString()+"&";
               }
               if(param1.Length>0)
               {
                   param1 = param1.Substring(0,param1.Length-1);
               }
            }
            string getUrl = YouLeSetting.Appserver + url + param1;
            //发起请求
            result = getPageSource(getUrl);
            return result;
        }

    }
}
