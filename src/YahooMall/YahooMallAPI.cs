/*
 * Wraps a remote supplier API whose request bodies and responses pass through the AES helper. A
 * request's JSON is encrypted with the configured key and IV and signed through the HMacSha512
 * helper over the timestamp, token, salt and ciphertext. It is then sent with those values in
 * api-* headers, and the response text is decrypted before being returned. API chains these steps
 * for a POST, while other classes call getCipherText, getTimestamp and getSignature themselves and
 * then DoGet. Every method reads its keys and identifiers from YahooMallSetting rather than from
 * instance state.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Net;
using System.IO;

namespace UnionMallSync.YahooMall
{
    public class YahooMallAPI
    {
        /// <summary>
        /// Lazily created shared instance; only the Instance getter assigns it, and only while
        /// holding padlock.
        /// </summary>
        private static YahooMallAPI instance = null;
        private static readonly object padlock = new object();  //pool for instance

        /// <summary>
        /// YahooMallAPI instance
        /// </summary>
        public static YahooMallAPI Instance
        {
            get
            {
                // Taking the lock before the null check stops two threads that reach the getter
                // together from each constructing an instance; every call pays for the lock, even
                // after creation.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new YahooMallAPI();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// 取得加密字串
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public string getCipherText(string plainText)
        {
            // A new helper is built on each call from the configured key, IV and UTF-8 code page,
            // so nothing is cached between calls.
            AES AES = new AES(YahooMallSetting.KeyValue, YahooMallSetting.KeyIV, Encoding.UTF8.CodePage);
            //AES加密
            string cipherText = AES.Encode(plainText);
            return cipherText;
        }

        /// <summary>
        /// 取得timestamp
        /// </summary>
        /// <returns></returns>
        public int getTimestamp()
        {
            // Whole seconds since the Unix epoch in UTC, with fractions dropped by the int cast;
            // an instant 1 day and 0.9 s after the epoch gives 86400. The same value must go to
            // getSignature and into the api-timestamp header, because the signature covers it.
            int timestamp = (int)(DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return timestamp;
        }

        /// <summary>
        /// 取得加密字串
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public string getSignature(string cipherText, int timestamp)
        {
            HMacSha512 HMacSha512 = new HMacSha512(YahooMallSetting.KeyValue);
            // The signed text is the decimal timestamp, token, salt key and ciphertext joined in
            // that order with no separators: timestamp 86400, token T, salt S and ciphertext C
            // give "86400TSC". The HMAC key is the same KeyValue used for encryption.
            string stringSignatureBasic = String.Format("{0}{1}{2}{3}", timestamp.ToString(), YahooMallSetting.Token, YahooMallSetting.SaltKey, cipherText);
            string signature = HMacSha512.CreateHexDecimalSignature(stringSignatureBasic);
            return signature;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        public string getDecrypt(string cipherText)
        {
            // Uses the same key, IV and code page as getCipherText.
            AES AES = new AES(YahooMallSetting.KeyValue, YahooMallSetting.KeyIV, Encoding.UTF8.CodePage);
            string str = AES.Decode(cipherText);
            return str;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        /// <param name="signature"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public static JObject PostHttp(String url, String body, String signature, int timestamp)
        {
            // Returns the decrypted response parsed as a JSON object, or null when sending,
            // reading, decrypting or parsing throws, since the catch takes every exception.
            JObject oReturnJson = null;
            try
            {

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.ContentType = "Application/JSON";
                webRequest.Method = "POST";
                // 20,000 ms here, while PostHttpStr allows 2,000,000 ms.
                webRequest.Timeout = 20000;
                webRequest.Accept = "Application/JSON";



                // Sends the token, the signature, the timestamp that was signed, a fixed key
                // version of 1 and the supplier id; the timestamp must equal the one passed to
                // getSignature or the signature will not match it.
                webRequest.Headers.Add("api-token", YahooMallSetting.Token);
                webRequest.Headers.Add("api-signature", signature);
                webRequest.Headers.Add("api-timestamp", timestamp.ToString());
                webRequest.Headers.Add("api-keyversion", "1");
                webRequest.Headers.Add("api-supplierid", YahooMallSetting.supplierId);

                // ContentLength is the UTF-8 byte count, not the character count, and has to be
                // set before the request stream is opened.
                byte[] bs = Encoding.UTF8.GetBytes(body);
                webRequest.ContentLength = bs.Length;
                webRequest.GetRequestStream().Write(bs, 0, bs.Length);

                HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string strResponse = reader.ReadToEnd();
                response.Close();
                reader.Close();
                webRequest.Abort();
                response.Close();

                // The raw response body is treated as ciphertext and decrypted before parsing.
                AES AES = new AES(YahooMallSetting.KeyValue, YahooMallSetting.KeyIV, Encoding.UTF8.CodePage);
                string str = AES.Decode(strResponse);

                oReturnJson = JObject.Parse(str);


            }
            catch (Exception)
            {
                oReturnJson = null;
            }
            return oReturnJson;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        /// <param name="signature"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public static string PostHttpStr(String url, String body, String signature, int timestamp)
        {
            // On a WebException the exception message is returned in place of response text, so
            // callers get a string either way; other exception types are not caught and reach the
            // caller.
            string strReturn = "";
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.ContentType = "Application/JSON";
                webRequest.Method = "POST";
                webRequest.Timeout = 2000000;
                webRequest.Accept = "Application/JSON";



                webRequest.Headers.Add("api-token", YahooMallSetting.Token);
                webRequest.Headers.Add("api-signature", signature);
                webRequest.Headers.Add("api-timestamp", timestamp.ToString());
                webRequest.Headers.Add("api-keyversion", "1");
                webRequest.Headers.Add("api-supplierid", YahooMallSetting.supplierId);

                byte[] bs = Encoding.UTF8.GetBytes(body);
                webRequest.ContentLength = bs.Length;
                webRequest.GetRequestStream().Write(bs, 0, bs.Length);

                HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string strResponse = reader.ReadToEnd();
                response.Close();
                reader.Close();
                webRequest.Abort();
                response.Close();

                AES AES = new AES(YahooMallSetting.KeyValue, YahooMallSetting.KeyIV, Encoding.UTF8.CodePage);
                string str = AES.Decode(strResponse);

                strReturn = str.ToString();



            }
            catch (WebException we)
            {
                HttpWebResponse exResp = (HttpWebResponse)we.Response;
                strReturn = we.Message;
            }
            return strReturn;
        }


        /// <summary>
        /// API method
        /// </summary>
        /// <param name="methd"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public string API(string methd, string json)
        {
            // The method name is appended to the base path as given, so a value such as "A/B"
            // posts to the A/B sub-path.
            string url = "https://tw.scm.yahooapis.com/scmapi/api/" + methd;
            string cipherText = this.getCipherText(json);
            int timestamp = this.getTimestamp();
            // Computing cipherText, timestamp and signature once and passing all three together
            // keeps the signature consistent with both the body and the api-timestamp header.
            string signature = this.getSignature(cipherText, timestamp);
            string body = cipherText;

            string str = PostHttpStr(url, body, signature, timestamp);
            
            return str;
        }



        /// <summary>
        /// Sends a GET with the same signed headers and returns the decrypted response text; the
        /// body parameter is never written to the request. Any exception, including a decryption
        /// error, makes it return the exception message instead of throwing.
        /// </summary>
        public string DoGet(string url, string body, string signature, int timestamp)
        {
            string str ="";
            HttpWebRequest httpWebRequest;
            httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            httpWebRequest.Timeout = 20000;
            httpWebRequest.Method = "GET";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.KeepAlive = true;
            httpWebRequest.Accept = "Application/JSON";

            httpWebRequest.Headers.Add("api-token", YahooMallSetting.Token);
            httpWebRequest.Headers.Add("api-signature", signature);
            httpWebRequest.Headers.Add("api-timestamp", timestamp.ToString());
            httpWebRequest.Headers.Add("api-keyversion", "1");
            httpWebRequest.Headers.Add("api-supplierid", YahooMallSetting.supplierId);

            try
            {
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string strResponse = reader.ReadToEnd();
                response.Close();
                reader.Close();
                httpWebRequest.Abort();
                response.Close();

                AES AES = new AES(YahooMallSetting.KeyValue, YahooMallSetting.KeyIV, Encoding.UTF8.CodePage);
                string decodStr = AES.Decode(strResponse);

                str = decodStr.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return str;
        }


    }
}
