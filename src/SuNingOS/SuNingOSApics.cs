/*
 * Signs and posts requests to the mall's open API, and picks product image files from a shared
 * photo folder. Instance hands out a new HttpUtil on each read, so the per-call fields of one
 * caller are not reused by a later read. invokeApi builds an MD5 sign from the app secret, method,
 * timestamp, app key, version and the Base64 of the body, then posts through GetPost2 and retries
 * on a network-failure reply or an empty reply. uploadmodelphtoto is independent of the HTTP path:
 * it derives a folder and file patterns from a style code and returns at most five image paths
 * under a size limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using suning_api_sdk.Models.CustomItemModel;

namespace UnionMallSync.SuNingOS
{
    public class SuNingOSApics
    {

        /// <summary>
        /// Holds the HttpUtil most recently handed out; each Instance read replaces it.
        /// </summary>
        private static HttpUtil instance = null;
        private static readonly object padlock = new object();

        public static HttpUtil Instance
        {
            get
            {
                // The lock makes reset, creation and return one step, so each caller gets back the
                // object it created even when threads read Instance at the same time.
                lock (padlock)
                {
                    // Clearing the field first makes the null check below always true, so every
                    // read builds a fresh HttpUtil with its own fields and its own lazily created
                    // client.
                    instance = null;
                    if (instance == null)
                    {
                        instance = new HttpUtil();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Invokes the API one call at a time: invokeApi stores method, body, timestamp and sign in
        /// fields before posting, so one instance must not serve two calls at once.
        /// </summary>
        public class HttpUtil
        {
            private suning_api_sdk.ISuningClient _client;
            /// <summary>
            /// Created on first read from the interface URL, app key and secret in SuNingOSSetting,
            /// then reused for the life of this HttpUtil.
            /// </summary>
            public suning_api_sdk.ISuningClient Client
            {
                get
                {
                    if (_client == null)
                    {
                        _client = new suning_api_sdk.DefaultSuningClient(SuNingOSSetting.TOP_INTERFACE_URL, SuNingOSSetting.APP_KEY, SuNingOSSetting.APP_SERCET);
                    }
                    return _client;
                }
            }
            private string appkey = SuNingOSSetting.APP_KEY;
            private string appurl = SuNingOSSetting.TOP_INTERFACE_URL;
            /// <summary>
            /// This version goes into the sign string, but GetPost2 sends its own literal "v1.2" in
            /// the versionNo header, so the two must be changed together or the server's sign check
            /// will fail.
            /// </summary>
            private string apiversion = "v1.2";
            private string method = string.Empty;
            private string param = string.Empty;
            private string sign = string.Empty;
            private string timestamp = string.Empty;

            /// <summary>
            /// Apics接口请求
            /// </summary>
            /// <param name="method"></param>
            /// <param name="param"></param>
            public string invokeApi(string method, string param)
            {
                this.method = method;
                this.param = param;
                // The timestamp is taken once and reused for every retry, so all attempts carry
                // the same appRequestTime and sign.
                timestamp = GetTimeStamp();
                //获取sign
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(param);
                string base64str = Convert.ToBase64String(bytes);
                // The sign input is secret + method + timestamp + appkey + version + Base64 of the
                // UTF-8 body, in that order, as the server must rebuild the same string; for a
                // body of "{}" the last part is "e30=".
                string tmp = SuNingOSSetting.APP_SERCET + method + timestamp + appkey + apiversion + base64str;
                sign = GetMD5(tmp);
                string res = GetPost2(appkey, method, param, appurl, timestamp, sign);

                // i counts attempts: the first post is attempt 1, and each loop pass adds one
                // before posting again, so the break after the post where i reaches 5 caps the
                // total at five posts.
                int i = 1;
                // A retry happens only when the reply contains the network-failure code or is
                // empty; because GetPost2 turns exceptions into their message text, other failures
                // come back to the caller as plain text without a retry.
                while (res.Contains("sys.error.network:failure") || res == "")
                {
                    i++;
                    res = GetPost2(appkey, method, param, appurl, timestamp, sign);
                    if (i >= 5) break;
                }
                return res;
            }

            /// <summary>
            /// Http POST请求
            /// </summary>
            /// <param name="appKey"></param>
            /// <param name="apiMethod"></param>
            /// <param name="param"></param>
            /// <param name="apiUrl"></param>
            /// <param name="timestamp"></param>
            /// <param name="sign"></param>
            /// <returns></returns>
            private string GetPost(string appKey, string apiMethod, string param, string apiUrl, string timestamp, string sign)
            {
                string result = "";
                HttpWebRequest request = null;
                HttpWebResponse response = null;
                Stream responseStream = null;
                StreamReader streamReader = null;
                Stream stream = null;
                try
                {
                    Encoding encoding = Encoding.UTF8;
                    byte[] postData = encoding.GetBytes(param);
                    ServicePointManager.Expect100Continue = false;
                    request = (HttpWebRequest)WebRequest.Create(apiUrl);
                    request.Method = "POST";
                    request.ContentType = "text/html";
                    request.KeepAlive = false;
                    request.Headers.Add("appkey", appKey);
                    request.Headers.Add("apiversion", apiversion);
                    request.Headers.Add("apimethod", apiMethod);
                    request.Headers.Add("appRequestTime", timestamp);
                    request.Headers.Add("signInfo", sign);
                    request.Headers.Add("format", "json");
                    //Post发送
                    request.ContentLength = postData.Length;
                    stream = request.GetRequestStream();
                    stream.Write(postData, 0, postData.Length);
                    //返回response
                    response = (HttpWebResponse)request.GetResponse();
                    responseStream = response.GetResponseStream();
                    streamReader = new StreamReader(responseStream, encoding);
                    result = streamReader.ReadToEnd();
                    return result;
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
                finally
                {
                    if (response != null)
                        response.Close();
                    if (responseStream != null)
                        responseStream.Dispose();
                    if (streamReader != null)
                        streamReader.Dispose();
                    if (stream != null)
                        stream.Dispose();
                }
                return result;
            }

            /// <summary>
            /// 请求如果出现content和response不一致的情况，请用该方法
            /// </summary>
            /// <param name="appKey"></param>
            /// <param name="apiMethod"></param>
            /// <param name="param"></param>
            /// <param name="apiUrl"></param>
            /// <param name="timestamp"></param>
            /// <param name="sign"></param>
            /// <returns></returns>
            private string GetPost2(string appKey, string apiMethod, string param, string apiUrl, string timestamp, string sign)
            {
                string result = "";
                HttpWebRequest request = null;
                HttpWebResponse response = null;
                Stream responseStream = null;
                StreamReader streamReader = null;
                Stream stream = null;
                try
                {
                    Encoding encoding = Encoding.UTF8;
                    byte[] postData = encoding.GetBytes(param);
                    // Turning off Expect: 100-continue sends the body with the headers instead of
                    // waiting for a server go-ahead; this is a process-wide ServicePointManager
                    // setting, not a per-request one.
                    ServicePointManager.Expect100Continue = false;
                    request = (HttpWebRequest)WebRequest.Create(apiUrl);
                    request.Method = "POST";
                    request.ContentType = "text/html";
                    request.KeepAlive = false;
                    // These header names (appMethod, versionNo) are the ones this method sends;
                    // the signInfo value must have been computed from the same method, timestamp
                    // and version sent here.
                    request.Headers.Add("appMethod", apiMethod);
                    request.Headers.Add("appRequestTime", timestamp);
                    request.Headers.Add("appkey", appKey);
                    request.Headers.Add("format", "json");
                    request.Headers.Add("versionNo", "v1.2");
                    request.Headers.Add("signInfo", sign);
                    //Post发送
                    request.ContentLength = postData.Length;
                    stream = request.GetRequestStream();
                    stream.Write(postData, 0, postData.Length);
                    //返回response
                    response = (HttpWebResponse)request.GetResponse();
                    responseStream = response.GetResponseStream();
                    streamReader = new StreamReader(responseStream, encoding);
                    result = streamReader.ReadToEnd();
                    // Returning here still runs the finally block, which closes the response and
                    // disposes the streams.
                    return result;
                }
                catch (Exception ex)
                {
                    // The exception message becomes the result, so a timeout, for example, reaches
                    // invokeApi as ordinary text and is returned to the caller as if it were the
                    // response.
                    result = ex.Message;
                }
                finally
                {
                    if (response != null)
                        response.Close();
                    if (responseStream != null)
                        responseStream.Dispose();
                    if (streamReader != null)
                        streamReader.Dispose();
                    if (stream != null)
                        stream.Dispose();
                }
                return result;
            }

            /// <summary>
            /// 时间戳
            /// </summary>
            /// <returns></returns>
            private string GetTimeStamp()
            {
                // 24-hour local time to the second; the same string goes into both the sign and
                // the appRequestTime header, so it is formatted once per call.
                string dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return dt;
            }

            /// <summary>
            /// 获取MD5
            /// </summary>
            /// <param name="sDataIn"></param>
            /// <returns></returns>
            private string GetMD5(string sDataIn)
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] bytValue, bytHash;
                bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
                bytHash = md5.ComputeHash(bytValue);
                md5.Clear();
                string sTemp = "";
                for (int i = 0; i < bytHash.Length; i++)
                {
                    // Each hash byte becomes lowercase hex padded to two digits; for example, byte
                    // 10 gives "0a" rather than "a", so the sign is always 32 characters.
                    sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
                }
                return sTemp;
            }


            /// <summary>
            /// 商品上传图片
            /// </summary>
            /// <param name="style"></param>
            /// <returns></returns>
            public List<string> uploadmodelphtoto(string style, ref int uploadphotocount)
            {
                uploadphotocount = 0;
                string desc = string.Empty;
                List<string> lstphoto = new List<string>();

                int i = 1;

                // style needs at least 13 characters: the first 11 name the goods folder and the
                // next 2 are the color code that starts every file name. A shorter string throws
                // ArgumentOutOfRangeException.
                string goods = style.Substring(0, 11);
                string color = style.Substring(11, 2);
                string path = @"\\photoserver.example\productphoto\" + goods;
                string pfilename = color + @"_2_0_3_0800_0800_B2C.jpg";
                string defaultfilename = color + @"_1_*_0800_0800_B2C.jpg";

                //四个角度图片
                string remarkfilename = color + @"_2_?_1_0800_0800_B2C.jpg";
                string side1filename = color + @"_2_?_2_0800_0800_B2C.jpg";
                string side2filename = color + @"_2_1_3_0800_0800_B2C.jpg";
                //苏宁独有图片
                string promotionfilename = color + @"_2_?_4_0800_0800_B2C.jpg";
                //正面图片
                int count = 0;
                // Only the first front image under the size limit is taken, because of the break
                // after adding it.
                string[] pfiles = Directory.GetFiles(path, side2filename);
                foreach (string filename in pfiles)
                {
                    FileInfo finfo = new FileInfo(filename);
                    //苏宁限制图片大小
                    if (finfo.Length < 500 * 1000 && i < 6)
                    {
                        lstphoto.Add(finfo.ToString());
                        i++;
                        count++;
                        break;
                    }
                }
                //商品促销图片
                string[] promotionfiles = Directory.GetFiles(path, promotionfilename);
                foreach (string filename in promotionfiles)
                {
                    FileInfo finfo = new FileInfo(filename);
                    //苏宁限制图片大小
                    if (finfo.Length < 500 * 1000 && i < 6)
                    {
                        lstphoto.Add(finfo.ToString());
                        i++;
                        count++;
                        break;
                    }
                }
                //细节图片
                string[] remarkfiles = Directory.GetFiles(path, remarkfilename);
                foreach (string filename in remarkfiles)
                {
                    // count tracks front, promotion, detail and first-side images; once two are
                    // in, the remaining detail, side and angle patterns add nothing. For example,
                    // if both the front and promotion images qualify, count is 2 and no detail
                    // image is taken.
                    if (count >= 2)
                        break;
                    FileInfo finfo = new FileInfo(filename);
                    //苏宁限制图片大小
                    if (finfo.Length < 500 * 1000 && i < 6)
                    {
                        lstphoto.Add(finfo.ToString());
                        i++;
                        count++;
                    }
                }
                //侧面图片
                string[] side1files = Directory.GetFiles(path, side1filename);
                foreach (string filename in side1files)
                {
                    if (count >= 2)
                        break;

                    FileInfo finfo = new FileInfo(filename);
                    //苏宁限制图片大小
                    if (finfo.Length < 500 * 1000 && i < 6)
                    {
                        lstphoto.Add(finfo.ToString());
                        i++;
                        count++;
                    }
                }

                // This pattern stops once count reaches 2, like the previous ones, but adding from
                // it does not raise count.
                string[] sidefiles = Directory.GetFiles(path, pfilename);
                foreach (string filename in sidefiles)
                {
                    if (count >= 2)
                        break;
                    FileInfo finfo = new FileInfo(filename);
                    //苏宁限制图片大小
                    if (finfo.Length < 500 * 1000 && i < 6)
                    {
                        lstphoto.Add(finfo.ToString());
                        i++;
                    }
                }

                //色组图   取5张
                string[] defaultfiles = Directory.GetFiles(path, defaultfilename);
                // j counts files looked at, not files added, and the check runs before the
                // increment, so up to six color-group files are examined; the i < 6 cap usually
                // ends additions sooner.
                int j = 0;
                foreach (string filename in defaultfiles)
                {
                    if (j > 5)
                        break;
                    j++;
                    FileInfo finfo = new FileInfo(filename);
                    //苏宁限制图片大小
                    if (finfo.Length < 500 * 1000 && i < 6)
                    {
                        lstphoto.Add(finfo.ToString());
                        i++;
                    }
                }

                // For example, a front image, a promotion image and three color-group images take
                // i from 1 to 6, so the count is 5.
                uploadphotocount = i - 1;
                return lstphoto;
            }



        }
    }
}
