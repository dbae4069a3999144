/*
 * Sends signed requests to the ICBC router. apiclick gathers the request fields and signs app_key,
 * auth_code and the request data with HMAC-SHA256, keyed by AppSecret. CreateUrl and UrlEncode
 * form-encode every field, and DoGet posts the body. Credentials come from the AppSettings keys
 * ICBCKEY, ICBCAUTHCODE and ICBCSECRET when they are present, otherwise from ICBCSetting. DoGet
 * and Main both install ValidateServerCertificate as the process-wide server certificate callback,
 * so after either runs it applies to every HttpWebRequest in the process. Main is a separate
 * console check that fetches a URL with an optional client certificate and prints the reply.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Web;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Configuration;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace UnionMallSync.ICBC
{
    public class ICBCApi : Handler
    {

        //是否忽略证书检查
        public static string isover = "false";

        /// <summary>
        /// Matches a percent escape whose hex digits are lowercase. UrlEncode uses it to upper-case
        /// such escapes, so "%2f" becomes "%2F". Escapes that are already uppercase do not match
        /// and are left as they are.
        /// </summary>
        public static Regex REG_URL_ENCODING = new Regex(@"%[a-f0-9]{2}");

        private static ICBCApi instance = null;

        private static readonly object padlock = new object();

        //单例模式创建对象
        public static ICBCApi Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new ICBCApi();
                    }
                    return instance;
                }
            }
        }

        /*计算MD5摘要函数*/
        public static string GetMD5(string sDataIn)
        {
            // Hashes the UTF-8 bytes of the input with MD5 and returns the 16-byte digest as 32
            // lowercase hex characters.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytDataIn;
            byte[] bytHash;
            string sOutput;
            bytDataIn = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            bytHash = md5.ComputeHash(bytDataIn);
            md5.Clear();

            sOutput = "";
            // ToString("x") drops the leading zero of bytes below 16, so PadLeft restores two
            // digits per byte: 0x0A gives "a", which is padded to "0a".
            for (int i = 0; i < bytHash.Length; i++)
            {
                sOutput += bytHash[i].ToString("x").PadLeft(2, '0');
            }
            return sOutput;
        }
        /*计算SHA256函数*/
        public static string GetSHA256(string sDataIn, string KEY)
        {
            // Despite the name, this is not a plain SHA-256 hash but an HMAC-SHA256 keyed with the
            // UTF-8 bytes of KEY over the UTF-8 bytes of sDataIn. The 32-byte result is returned
            // as 44 Base64 characters ending in "=". CreateSign calls it with AppSecret as the
            // key.
            byte[] bytKEY;
            byte[] bytDataIn;
            byte[] bytHash;

            bytKEY = System.Text.Encoding.UTF8.GetBytes(KEY);
            HMACSHA256 hmacsha256 = new HMACSHA256(bytKEY);

            bytDataIn = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            bytHash = hmacsha256.ComputeHash(bytDataIn);
            string signByBASE64 = Convert.ToBase64String(bytHash);
            return signByBASE64;
        }

        /// <summary>
        /// 应用唯一标识
        /// </summary>
        public string AppKey
        {
            get {
                // An AppSettings entry named ICBCKEY takes precedence. ICBCSetting.app_key is used
                // only when that key is absent, so an entry set to an empty string still wins.
                string appkey = "";
                if (System.Configuration.ConfigurationManager.AppSettings["ICBCKEY"] != null)
                {
                    appkey = System.Configuration.ConfigurationManager.AppSettings["ICBCKEY"].ToString();
                }
                else
                    appkey = ICBCSetting.app_key ;
                return appkey;
            }
        }

        /// <summary>
        /// 认证码
        /// </summary>
        public string AuthCode
        {
            get {
                // Same precedence as AppKey: the ICBCAUTHCODE setting if present, else
                // ICBCSetting.authcode.
                string authcode = "";
                if (System.Configuration.ConfigurationManager.AppSettings["ICBCAUTHCODE"] != null)
                {
                    authcode = System.Configuration.ConfigurationManager.AppSettings["ICBCAUTHCODE"].ToString();
                }
                else
                    authcode = ICBCSetting.authcode;
                return authcode;
            }
        }

    
        /// <summary>
        /// 应用密钥
        /// </summary>
        public string AppSecret
        {
            get {
                // Same precedence as AppKey: the ICBCSECRET setting if present, else
                // ICBCSetting.app_secret. The value becomes the HMAC key in CreateSign.
                string secret = "";
                if (System.Configuration.ConfigurationManager.AppSettings["ICBCSECRET"] != null)
                {
                    secret = System.Configuration.ConfigurationManager.AppSettings["ICBCSECRET"].ToString();
                }
                else
                    secret = ICBCSetting.app_secret;
                return secret;
            }
        }
        #region Get&Post
        public string apiclick(string method, string data)
        {
            string result = "";
            // param starts empty on every call, so each field below is added once with the value
            // computed here. The reply body from DoGet is returned unchanged.
            IDictionary<string, string> param = new Dictionary<string, string>();
            //方法名
            if (!param.ContainsKey("method"))
            {
                param.Add("method", method);
            }

            //请求唯一编号
            if (!param.ContainsKey("req_sid"))
            {
                // req_sid is the 14-digit local time followed by four hex digits of
                // DateTime.Now.Ticks taken from index 11, 18 characters in all. Current tick
                // counts have 15 hex digits, so these are the last four, and Substring needs at
                // least 15 digits to be present.
                String timeString = DateTime.Now.ToString("yyyyMMddHHmmss");
                String ticksStr = DateTime.Now.Ticks.ToString("X").Substring(11, 4);
                String req_sid = timeString + ticksStr;
                param.Add("req_sid", req_sid);
            }
            if (!param.ContainsKey("version"))
            {
                param.Add("version", "1.0");
            }
            if (!param.ContainsKey("format"))
            {
                param.Add("format", "xml");
            }

            //调用时间
            if (!param.ContainsKey("timestamp"))
            {
                //格式：YYYY-MM-DD HH:MM:SS
                param.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            //应用唯一标识
            if (!param.ContainsKey("app_key"))
            {
                param.Add("app_key", AppKey);
            }
            //认证码
            if (!param.ContainsKey("auth_code"))
            {
                param.Add("auth_code", AuthCode);
            }

            //调用签名 
            if (!param.ContainsKey("sign"))
            {
                // The signature covers only app_key, auth_code and the raw, unencoded data, joined
                // in this fixed text. method, req_sid, version, format and timestamp are sent but
                // not signed. req_data below must carry the same data string that was signed here.
                String sign = CreateSign("app_key=" + AppKey + "&auth_code="+AuthCode + "&req_data=" + data);  
                param.Add("sign", sign);
            }

            //请求数据
            if (!param.ContainsKey("req_data"))
            {
                param.Add("req_data", data);
            }

            //创建请求URL
            string url = CreateUrl(param);

            result = DoGet(url);

            return result;
        }


        /// <summary>
        /// HTTP POST方式提交请求参数，并携带客户端证书
        /// </summary>
        /// <param name="posdata"></param>
        /// <returns></returns>
        private string DoGet(string posdata)
        {
            string result = "";
            // Replaces the process-wide callback on every call, before the request is created.
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
            // The target is always ICBCSetting.url; the posdata argument is the form body, not an
            // address.
            Uri uri = new Uri(ICBCSetting.url);
            var request = WebRequest.Create(uri) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";


            X509Certificate x509;
            // A client certificate is loaded from this fixed path with an empty password and
            // attached to the request. If the file is missing or unreadable, the constructor
            // throws before anything is sent.
            x509 = new X509Certificate("C:\\cert\\ICBCroot.cer", "");
            request.ClientCertificates.Add(x509);

            byte[] postData = Encoding.UTF8.GetBytes(posdata);
            // ContentLength is the UTF-8 byte count, which is larger than the character count for
            // non-ASCII data. It must be set before GetRequestStream is called.
            request.ContentLength = postData.Length;
            Stream postStream = request.GetRequestStream();
            postStream.Write(postData, 0, postData.Length);
            postStream.Close();

            // GetResponse throws WebException for connection failures and HTTP error statuses.
            // DoGet does not catch it, so it passes through apiclick to its caller.
            var response = (HttpWebResponse)request.GetResponse();

            Stream s = response.GetResponseStream();
            StreamReader sr = new StreamReader(s, Encoding.GetEncoding("UTF-8"));
            result = sr.ReadToEnd();
            sr.Close();

            return result;
        }
        #endregion

        private string CreateSign(string param)
        {
            string result = "";
            result = GetSHA256(param, AppSecret);
            return result;
        }

        /// <summary>
        /// Encodes each key and value and joins them as key=value pairs separated by "&amp;", then
        /// trims the trailing "&amp;". For method=m and version=1.0 this gives
        /// "method=m&amp;version=1.0". Pairs follow the dictionary's enumeration order, and an
        /// empty dictionary gives an empty string.
        /// </summary>
        private string CreateUrl(IDictionary<string, string> param)
        {
            string result = string.Empty;

            foreach (KeyValuePair<string, string> pair in param)
            {
                string key = UrlEncode(pair.Key, Encoding.UTF8);
                string value = UrlEncode(pair.Value, Encoding.UTF8);
                result += key + "=" + value + "&";
            }
            result = result.TrimEnd('&');
            return result;
        }

        public string UrlEncode(string str, Encoding e)
        {
            // A null value returns null, which CreateUrl then concatenates as an empty value after
            // "=".
            if (str == null)
            {
                return null;
            }
            else
            {
                // HttpUtility.UrlEncode writes spaces as "+", leaves "*", "(" and ")" unescaped
                // and emits lowercase hex. These three characters are escaped by hand and the
                // regex upper-cases every escape. So "a b(c)" becomes "a+b%28c%29" and "é" becomes
                // "%C3%A9".
                var result = HttpUtility.UrlEncode(str, e)
                .Replace("*", "%2A")
                .Replace("(", "%28")
                .Replace(")", "%29");

                return REG_URL_ENCODING.Replace(result, m => m.Value.ToUpperInvariant());
            }
        }
        public static bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // The certificate is accepted here only when no policy error flag is set. The two flag
            // tests below only write diagnostics.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                Console.WriteLine("证书验证通过:" + sslPolicyErrors);
                return true;
            }

            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                Console.WriteLine("证书名称不匹配:[{0}]", sslPolicyErrors);
            }

            // chain is read only when the chain-error flag is set. Each chain status is written
            // with its code and text, one per line.
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                string err="";
                foreach (X509ChainStatus status in chain.ChainStatus)
                {
                    err += "status code=[" + status.Status + "], Status info=[" + status.StatusInformation + "]\n";
                }

                Console.WriteLine("证书链错误:[{0}]", err);
            }

            Console.WriteLine("证书验证失败:[{0}]", sslPolicyErrors);
            if ("true".Equals(isover))
            {
                Console.WriteLine("忽略证书检查");
                return true;
            }

            return false;
        }
        /// <summary>
        /// Standalone console check. The arguments are a URL, a certificate path or the word null,
        /// a certificate password or null, and a true/false flag. With fewer than four arguments it
        /// prints usage and sends nothing.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("用法: CsHttps  <网站URL> <证书路径或填null> <证书密码或填null> <忽略证书?>");
                Console.WriteLine("举例: CsHttps https://ops.mall.icbc.com.cn/icbcrouter d:\\worksp\\https\\icbcmer.cer 11111111 true");
                Console.WriteLine("举例: CsHttps https://ops.mall.icbc.com.cn/icbcrouter d:\\worksp\\https\\icbcmer.cer null false");
                Console.WriteLine("举例: CsHttps https://ops.mall.icbc.com.cn/icbcrouter null null false");
            }
            else
            {
                //打印参数
                for (int i = 0; i < args.Length; i++)
                {
                    Console.WriteLine("args[{0}]=[{1}]", i, args[i]);
                    // The fourth argument is copied into the static isover field, which
                    // ValidateServerCertificate reads.
                    if (i == 3)
                    {
                        isover = args[i];
                    }
                }

                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;

                    Uri uri = new Uri(args[0]);
                    var request = WebRequest.Create(uri) as HttpWebRequest;
                    // The literal text "null", not an absent argument, means no client
                    // certificate. With a path but password "null", the certificate is loaded
                    // without a password.
                    if ("null".Equals(args[1]))
                    {
                        Console.WriteLine("没指定证书");
                    }
                    else
                    {
                        X509Certificate x509 = null;
                        if ("null".Equals(args[2]))
                        {
                            Console.WriteLine("没指定证书密码");
                            x509 = new X509Certificate(args[1]);
                        }
                        else
                        {
                            x509 = new X509Certificate(args[1], args[2]);
                        }
                        request.ClientCertificates.Add(x509);
                    }
                    // No Method is set here, so the request goes out as a plain GET of the given
                    // URL.
                    var response = (HttpWebResponse)request.GetResponse();

                    Stream s = response.GetResponseStream();
                    // A StreamReader without an explicit encoding reads UTF-8 unless a byte order
                    // mark indicates another encoding.
                    StreamReader sr = new StreamReader(s);
                    Console.WriteLine("============== 从[{0}]下载 ==============\n[{1}]", args[0], sr.ReadToEnd());
                }
                catch (UriFormatException e)
                {
                    Console.WriteLine("Invalid URL\n" + e);
                }
                catch (System.IO.IOException e)
                {
                    Console.WriteLine("Could not connect to URL\n" + e);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception:\n" + e);
                }
            }
        }


    }
}
