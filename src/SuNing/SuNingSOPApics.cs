/*
 * Signs and posts calls to the mall's open API, and gathers product photo paths for upload.
 * Callers reach HttpUtil through Instance, which builds a new object on every access, so the
 * fields that invokeApi fills (method, param, timestamp, sign) do not carry over between uses of
 * Instance. invokeApi stamps the time, signs the request with GetMD5 and sends it through
 * GetPost2, retrying when the reply is empty or reports a network failure. Client offers a lazily
 * created SDK client, and uploadmodelphtoto picks up to five photo files from a network folder in
 * a fixed order of views.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.IO;
using suning_api_sdk;

namespace UnionMallSync.SuNing
{
    public class SuNingSOPApics
    {
        private static SuNingSOPApics.HttpUtil instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// The lock keeps two threads from swapping the shared field between the assignment and the
        /// return. Each caller gets its own new HttpUtil, so the null test below is always true.
        /// </summary>
        public static SuNingSOPApics.HttpUtil Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;//每次购建，保证token是最新的，否则可能用的token是以前获取的，引起错误。
                    if (instance == null)
                    {
                        instance = new SuNingSOPApics.HttpUtil();
                    }

                    return instance;
                }
            }
        }

        public class HttpUtil
        {
            private ISuningClient _client;
            /// <summary>
            /// The client is built on first read from the configured server URL, key and secret,
            /// then reused for the life of this HttpUtil. Because Instance returns a new HttpUtil
            /// each time, every Instance access gets a fresh client.
            /// </summary>
            public ISuningClient Client
            {
                get
                {
                    if (_client == null)
                    {
                        _client = new DefaultSuningClient(SuNingSOPSetting.serverUrl, SuNingSOPSetting.AppKey, SuNingSOPSetting.AppSecret);
                    }
                    return _client;
                }
            }

            /// <summary>
            /// These initializers run once, when HttpUtil is constructed, so a change to the
            /// settings only reaches objects built afterwards.
            /// </summary>
            private string appkey = SuNingSOPSetting.AppKey;
            private string appurl = SuNingSOPSetting.serverUrl;
            /// <summary>
            /// The signed string uses this value, while GetPost2 sends its own literal v1.2 header,
            /// so a version change has to be made in both places.
            /// </summary>
            private string apiversion = "v1.2";
            private string method = string.Empty;
            private string param = string.Empty;
            private string sign = string.Empty;
            private string timestamp = string.Empty;

            /// <summary>
            /// Returns the raw response body as text, or the exception message that GetPost2
            /// returns instead. param is sent as the UTF-8 request body.
            /// </summary>
            public string invokeApi(string method, string param)
            {
                this.method = method;
                this.param = param;

                this.timestamp = GetTimeStamp();
                byte[] bytes = Encoding.UTF8.GetBytes(param);
                // The body is signed in its Base64 form but sent unencoded; only the signature
                // sees the Base64 text.
                string base64Param = Convert.ToBase64String(bytes);

                // The concatenation order matters: secret, method, timestamp, key, version, then
                // the Base64 body. GetMD5 hashes the result to 32 lowercase hex characters.
                string strForSign = SuNingSOPSetting.AppSecret + method + timestamp + appkey + apiversion + base64Param;
                this.sign = GetMD5(strForSign);
                string responseOld = GetPost2(appkey, method, param, appurl, timestamp, sign);
                // One call has already been made at this point. The loop retries only while the
                // reply is empty or contains the network-failure marker. times goes 2, 3, 4, 5
                // across the retries and the loop breaks after the call made at 5, so at most five
                // calls are sent. Every retry reuses the same timestamp and signature.
                int times = 1;
                // An exception caught in GetPost2 comes back as its message, which is not empty.
                // Unless that text contains the marker, it ends the loop and is returned like a
                // normal response.
                while (responseOld.Contains("sys.error.network:failure") || responseOld == "")
                {
                    times++;
                    responseOld = GetPost2(appkey, method, param, appurl, timestamp, sign);
                    if (times >= 5)
                    {
                        break;
                    }
                }
                return responseOld;
            }

            private string GetPost(string appKey, string apiMethod, string param, string apiUrl, string timestamp, string sign)
            {
                string result = "";
                HttpWebRequest req = null;
                HttpWebResponse rsp = null;
                Stream reqStream = null;
                StreamReader sr = null;
                Stream newStream = null;
                try
                {
                    //添加协议头  
                    Encoding encoding = Encoding.UTF8;
                    byte[] bytes = encoding.GetBytes(param);
                    System.Net.ServicePointManager.Expect100Continue = false;
                    req = (HttpWebRequest)WebRequest.Create(apiUrl);
                    req.Method = "POST";
                    req.ContentType = "text/html";
                    req.KeepAlive = false;
                    req.Headers.Add("appkey", appKey);
                    req.Headers.Add("apiversion", apiversion);
                    req.Headers.Add("apimethod", apiMethod);
                    req.Headers.Add("appRequestTime", timestamp);
                    req.Headers.Add("signInfo", sign);
                    req.Headers.Add("format", "json");
                    req.ContentLength = bytes.Length;
                    newStream = req.GetRequestStream();
                    newStream.Write(bytes, 0, bytes.Length);

                    rsp = (HttpWebResponse)req.GetResponse();
                    reqStream = rsp.GetResponseStream();
                    sr = new StreamReader(reqStream, encoding);
                    result = sr.ReadToEnd();
                    return result;
                }
                catch (Exception e)
                {
                    result = e.Message;
                }
                finally
                {
                    if (rsp != null)
                    {
                        rsp.Close();
                    }
                    if (reqStream != null)
                    {
                        reqStream.Dispose();
                    }
                    if (sr != null)
                    {
                        sr.Dispose();
                    }
                    if (newStream != null)
                    {
                        newStream.Dispose();
                    }
                }
                return result;
            }

            /// <summary>
            /// Posts param as the UTF-8 body, with the method, time, key, format, version and
            /// signature in headers, and reads the reply as UTF-8 text. Any exception is caught and
            /// its message returned instead, so callers always receive a string and must tell
            /// errors apart by its content.
            /// </summary>
            private string GetPost2(string appKey, string apiMethod, string param, string apiUrl, string timestamp, string sign)
            {
                string result = "";
                HttpWebRequest req = null;
                HttpWebResponse rsp = null;
                Stream reqStream = null;
                StreamReader sr = null;
                Stream newStream = null;
                try
                {
                    //添加协议头  
                    Encoding encoding = Encoding.UTF8;
                    byte[] bytes = encoding.GetBytes(param);
                    // This setting is process-wide on ServicePointManager, so it also affects
                    // other HttpWebRequests in the application; with it off, the body is sent
                    // without first waiting for a 100-Continue reply.
                    System.Net.ServicePointManager.Expect100Continue = false;
                    req = (HttpWebRequest)WebRequest.Create(apiUrl);
                    req.Method = "POST";
                    req.ContentType = "text/html";
                    req.KeepAlive = false;
                    req.Headers.Add("appMethod", apiMethod);
                    req.Headers.Add("appRequestTime", timestamp);
                    req.Headers.Add("appkey", appKey);
                    req.Headers.Add("format", "json");
                    req.Headers.Add("versionNo", "v1.2");
                    req.Headers.Add("signInfo", sign);
                    // ContentLength is set before GetRequestStream because HttpWebRequest rejects
                    // a length change once the body stream is open.
                    req.ContentLength = bytes.Length;
                    newStream = req.GetRequestStream();
                    newStream.Write(bytes, 0, bytes.Length);

                    rsp = (HttpWebResponse)req.GetResponse();
                    reqStream = rsp.GetResponseStream();
                    sr = new StreamReader(reqStream, encoding);

                    result = sr.ReadToEnd();

                    // The finally block still runs after this return and closes the response and
                    // its streams.
                    return result;
                }
                catch (Exception e)
                {
                    result = e.Message;
                }
                finally
                {
                    if (rsp != null)
                    {
                        rsp.Close();
                    }
                    if (reqStream != null)
                    {
                        reqStream.Dispose();
                    }
                    if (sr != null)
                    {
                        sr.Dispose();
                    }
                    if (newStream != null)
                    {
                        newStream.Dispose();
                    }
                }
                return result;
            }

            /// <summary>
            /// Uses local time, not UTC, to whole seconds. The same value is both signed and sent
            /// in the appRequestTime header, so the two always agree.
            /// </summary>
            private string GetTimeStamp()
            {
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            /// <summary>
            /// Hashes the UTF-8 bytes and writes each of the 16 hash bytes as two lowercase hex
            /// digits. PadLeft turns a byte of 10, which formats as a, into 0a, so the result is
            /// always 32 characters.
            /// </summary>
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
                    sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
                }
                return sTemp;

            }

            //上传模特图片

            public List<string> uploadmodelphtoto(string style, ref int uploadphotocount)
            {
                // style needs at least 13 characters: the first 11 name the folder and the next 2
                // are the colour prefix of each file name. A shorter value makes Substring throw,
                // and a missing folder makes Directory.GetFiles throw. Files are tried in the
                // order front, detail 2, side, back, detail, then big, and only files under
                // 500,000 bytes count. i starts at 1 and the i < 6 test caps the list at five
                // paths, so uploadphotocount ends as i - 1, the number of paths returned.
                uploadphotocount = 0;
                string text = string.Empty;
                List<string> fileitems = new List<string>();
                int i = 1;
                string fileStyle = style.Substring(0, 11);
                string styleColor = style.Substring(11, 2);
                string path = @"\\fileserver.example\productphoto\" + fileStyle;
                string imgfilename_detail = styleColor + "_2_0_3_0800_0800_B2C.jpg"; //详情图
                string imgfilename_big = styleColor + "_1_*_0800_0800_B2C.jpg"; //大图
                string imgfilename_side = styleColor + "_2_?_1_0800_0800_B2C.jpg"; //侧图
                string imgfilename_back = styleColor + "_2_?_2_0800_0800_B2C.jpg"; //背后图
                string imgfilename_front = styleColor + "_2_1_3_0800_0800_B2C.jpg"; //正面图
                string imgfilename_detail2 = styleColor + "_2_?_4_0800_0800_B2C.jpg"; //详情2

                // Counts front, detail 2, side and back picks. Once it reaches 2, the side, back
                // and detail groups are skipped. For example, if one front and one detail 2 file
                // are both taken, big images then fill up to the three remaining slots.
                int pictureCount = 0;
                //正面

                string[] filesfront = Directory.GetFiles(path, imgfilename_front);
                // The front name has no wildcard, so at most one file matches; the break stops the
                // loop once that file is taken.
                foreach (string file in filesfront)
                {
                    FileInfo thisfile = new FileInfo(file);
                    if (thisfile.Length < 500 * 1000 && i < 6)
                    {
                        fileitems.Add(thisfile.ToString());
                        i++;
                        pictureCount++;
                        break;
                    }
                }
                //详情2
                string[] filesdetail2 = Directory.GetFiles(path, imgfilename_detail2);
                // The ? wildcard can match several detail 2 files; the break keeps only the first
                // that passes the size test.
                foreach (string file in filesdetail2)
                {
                    FileInfo thisfile = new FileInfo(file);
                    if (thisfile.Length < 500 * 1000 && i < 6)
                    {
                        fileitems.Add(thisfile.ToString());
                        i++;
                        pictureCount++;
                        break;
                    }
                }
                //侧
                string[] filesside = Directory.GetFiles(path, imgfilename_side);
                // Unlike the two groups above, this loop does not break after a pick. Side views
                // keep being added until two picks have been made in all, so with no front or
                // detail 2 taken, two side files can fill both.
                foreach (string file in filesside)
                {
                    if (pictureCount >= 2)
                    {
                        break;
                    }
                    FileInfo thisfile = new FileInfo(file);
                    if (thisfile.Length < 500 * 1000 && i < 6)
                    {
                        fileitems.Add(thisfile.ToString());
                        i++;
                        pictureCount++;
                    }
                }

                //背后
                string[] filesback = Directory.GetFiles(path, imgfilename_back);
                foreach (string file in filesback)
                {
                    if (pictureCount >= 2)
                    {
                        break;
                    }
                    FileInfo thisfile = new FileInfo(file);
                    if (thisfile.Length < 500 * 1000 && i < 6)
                    {
                        fileitems.Add(thisfile.ToString());
                        i++;
                        pictureCount++;
                    }
                }

                //详情

                string[] filesdetail = Directory.GetFiles(path, imgfilename_detail);
                // Detail picks do not raise pictureCount, so they never stop the groups that
                // follow. The name has no wildcard, so this adds at most one file.
                foreach (string file in filesdetail)
                {
                    if (pictureCount >= 2)
                    {
                        break;
                    }
                    FileInfo thisfile = new FileInfo(file);
                    if (thisfile.Length < 500 * 1000 && i < 6)
                    {
                        fileitems.Add(thisfile.ToString());
                        i++;
                    }
                }

                //大图
                string[] filesbig = Directory.GetFiles(path, imgfilename_big);
                // j counts files examined, not files taken, and the loop stops before a seventh
                // one. At most six big files are checked, even if some of them are too large.
                int j = 0;
                foreach (string file in filesbig)
                {
                    if (j > 5)
                    {
                        break;
                    }
                    j++;
                    FileInfo thisfile = new FileInfo(file);
                    if (thisfile.Length < 500 * 1000 && i < 6)
                    {
                        fileitems.Add(thisfile.ToString());
                        i++;
                    }
                }
                uploadphotocount = i - 1;
                return fileitems;
            }
        }
    }
}
