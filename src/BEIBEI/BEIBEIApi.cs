/*
 * Calls a remote HTTP API. apiclick fills in fixed request fields from BEIBEISetting and the
 * clock, signs the full parameter set, and then posts it. Without file paths it sends a
 * URL-encoded form; with them it sends multipart form data carrying JPEG-encoded images. Signing
 * must come after every other field is set, because the hash covers every entry present in the
 * dictionary. Both post paths read the reply through GetResponseAsString, and an HTTP error that
 * carries a response body returns that body as the result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace UnionMallSync.BEIBEI
{
    /// <summary>
    /// 贝贝网API
    /// </summary>
    public class BEIBEIApi
    {
        private static BEIBEIApi instance = null;
        private static readonly object padlock = new object();
        public int refreshTokenCount = 1;

        /// <summary>
        /// 取当前单例对象
        /// </summary>
        public static BEIBEIApi Instance
        {
            get
            {
                lock (padlock)
                {
                    // The field is cleared just before the null check, so every read of Instance
                    // constructs and returns a new object. The lock only serialises those
                    // constructions.
                    instance = null;
                    if (instance == null)
                    {
                        instance = new BEIBEIApi();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// Copied from BEIBEISetting.Session when each object is created. apiclick reads
        /// BEIBEISetting.Session directly rather than this field.
        /// </summary>
        public string token = BEIBEISetting.Session;

        #region 生成签名

        /// <summary>
        /// 生成签名
        /// </summary>
        /// <param name="paramDic"></param>
        /// <returns></returns>
        private string CreateSign(IDictionary<string, string> paramDic)
        {
            // Each entry becomes key immediately followed by value, and the strings are sorted
            // with the default string comparer. The secret is then wrapped around the joined text.
            // For example, {b:2, a:1} gives "a1", "b2", so the hash input is secret+"a1b2"+secret.
            List<string> signItem = new List<string>();
            foreach (var item in paramDic)
            {
                signItem.Add(item.Key + item.Value);
            }

            //按ASCII排序
            signItem.Sort();
            string PinJieStr = "";
            foreach (var item in signItem)
            {
                PinJieStr += item;
            }
            //secret填充
            PinJieStr = BEIBEISetting.AppSecret + PinJieStr + BEIBEISetting.AppSecret;

            // GetMD5 returns lower-case hex, so upper-casing yields a 32-character upper-case
            // signature.
            string strSign = GetMD5(PinJieStr);

            return strSign.ToUpper();
        }

        #region GetMD5 使用MD5加密密码
        /// <summary>
        /// 使用MD5加密密码
        /// </summary>
        /// <param name="sDataIn">需要加密密码</param>
        /// <returns></returns>
        private static String GetMD5(String sDataIn)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider
              x = new System.Security.Cryptography.MD5CryptoServiceProvider();
            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            byte[] bytes = utf8.GetBytes(sDataIn);      //这里将value换成bytes
            byte[] resultBytes = x.ComputeHash(bytes);
            x.Clear();
            string sOut = "";
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < resultBytes.Length; i++)
            {
                // The "x" format drops the leading zero, so byte 0x0A prints as "a" and is padded
                // to "0a". Each of the 16 digest bytes therefore contributes exactly two
                // characters.
                string hex = resultBytes[i].ToString("x");
                if (hex.Length == 1)
                {
                    sb.Append("0");
                }
                sb.Append(hex);
            }
            sOut = sb.ToString();
            return sOut;
        }
        #endregion
        #endregion

        /// <param name="para"></param>
        /// <returns>见api文档</returns>
        public string apiclick(IDictionary<string, string> para)
        {
            // A null file map makes apiclick take the plain form-post path.
            return apiclick(para, null);
        }

        /// <param name="para"></param>
        /// <param name="fileparam">key为参数名，,value:图片的文件路径</param>
        /// <returns>见api文档</returns>
        public string apiclick(IDictionary<string, string> para, IDictionary<string, string> fileparam)
        {
            // The caller's dictionary is modified in place: the system fields and the sign entry
            // stay in it after the call.
            string strResult = "";
            string url = "";
            url = BEIBEISetting.serverUrl;
            //将AccessToken放入POST参数列表最后
            if (!para.Keys.Contains("session"))
            {
                // Each of these blocks overwrites any value the caller supplied, so session,
                // timestamp, format, app_id and version always come from the settings or the
                // clock.
                para.Add("session", BEIBEISetting.Session);
            }
            else
            {
                para["session"] = BEIBEISetting.Session;
            }

            //格式为字符串，Client向Union请求数据的时间，时间参数与要求请求的数据相关，单位：秒。 例子：1424229510
            if (!para.Keys.Contains("timestamp"))
            {
                // 621355968000000000 is the tick count at the Unix epoch, and one second is
                // 10,000,000 ticks, so this gives whole seconds since the epoch in UTC.
                para.Add("timestamp", (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L + "");
            }
            else
            {
                para["timestamp"] = (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L + "";
            }
            //spi约定为json、xml、jsonp  
            if (!para.Keys.Contains("format"))
            {
                para.Add("format", "json");
            }
            else
            {
                para["format"] = "json";
            }

            //接入应用，E友Client接入应用时，向loop提供的应用唯一标识 
            if (!para.Keys.Contains("app_id"))
            {
                para.Add("app_id", BEIBEISetting.AppKey);
            }
            else
            {
                para["app_id"] = BEIBEISetting.AppKey;
            }
            //API调用版本
            if (!para.Keys.Contains("version"))
            {
                para.Add("version", BEIBEISetting.version);
            }
            else
            {
                para["version"] = BEIBEISetting.version;
            }
            //签名
            if (!para.Keys.Contains("sign"))
            {
                para.Add("sign", CreateSign(para));
            }
            else
            {
                // Any stale sign is removed first, so the new signature is computed over the other
                // parameters only.
                para.Remove("sign");
                para.Add("sign", CreateSign(para));
            }


            //生成请求参数//1.将c_para连接成字符串parastr：
            string cpara = CreateUrl(para);

            // An empty file map is treated the same as null and uses the URL-encoded post.
            if (fileparam == null || fileparam.Count == 0)
                strResult = post(url, para);
            else
                strResult = post_byimage(url, para, fileparam);

            return strResult;
        }

        private static string post(string url, IDictionary<string, string> parameters)
        {
            string result = string.Empty;
            //创建请求
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";    

            try
            {
                // Names are sent as-is and values are URL-encoded; entries with an empty name or
                // value are left out of the body.
                byte[] byData = Encoding.UTF8.GetBytes(BuildQuery(parameters));

                //发送请求
                System.IO.Stream stream = req.GetRequestStream();
                stream.Write(byData, 0, byData.Length);
                stream.Close();

                //接收应答
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                // The reply is decoded with the charset the server declares in its response
                // headers.
                Encoding enc = System.Text.Encoding.GetEncoding(rsp.CharacterSet);
              
                //处理返回结果
                result = GetResponseAsString(rsp, enc);
            }
            catch (WebException e)
            {
                // With no response, such as a connection failure, the exception propagates.
                // Otherwise the error body is read as UTF-8 and returned like a normal result.
                if (e.Response == null) throw;
                System.IO.StreamReader reader = new System.IO.StreamReader(e.Response.GetResponseStream(), Encoding.UTF8);
                result = reader.ReadToEnd();
            }
            return result;
        }


        private static string post_byimage(string url, IDictionary<string, string> parameters, IDictionary<string, string> fileparam)
        {
            string result = string.Empty;
            //创建请求
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = true;
            // The current tick count in hex serves as the multipart boundary string.
            string boundary = System.DateTime.Now.Ticks.ToString("X");// 随机分隔线
            req.ContentType = "multipart/form-data;charset=utf-8;" + "boundary=" + boundary;

            // The request stream is opened before the try, so a WebException raised here is not
            // caught by the handler below.
            System.IO.Stream stream = req.GetRequestStream();
            // A opens every part with a CRLF, then --boundary, then a CRLF. B closes the body with
            // --boundary-- followed by a CRLF.
            byte[] A = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] B = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

            try
            {
                //包装普通参数
                string textformdataTemplate = "Content-Disposition:form-data;name=\"{0}\"\r\n" +
                                   "Content-Type:text/plain\r\n\r\n{1}";
                var ors = parameters.GetEnumerator();
                while (ors.MoveNext())
                {
                    string key = ors.Current.Key;
                    string val = ors.Current.Value;
                    // As in BuildQuery, parameters with an empty key or value produce no part.
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
                    {
                        string temp = string.Format(textformdataTemplate, ors.Current.Key, ors.Current.Value);
                        byte[] postdatebyte = System.Text.Encoding.UTF8.GetBytes(temp);

                        stream.Write(A, 0, A.Length);
                        stream.Write(postdatebyte, 0, postdatebyte.Length);
                    }
                }


                //包装文件类型参数
                string filedataTemplate = "Content-Disposition:form-data;name=\"{0}\";filename=\"{1}\"\r\n" +
                   "Content-Type:{2}\r\n\r\n";
                var rs = fileparam.GetEnumerator();
                while (rs.MoveNext())
                {
                    string key = rs.Current.Key;
                    string val = rs.Current.Value;
                    // The filename field carries the whole path string as given, and every file
                    // part is labelled image/jpeg.
                    string temp = string.Format(filedataTemplate, key, val, "image/jpeg");

                    byte[] postdatebyte = System.Text.Encoding.UTF8.GetBytes(temp);
                    stream.Write(A, 0, A.Length);
                    stream.Write(postdatebyte, 0, postdatebyte.Length);

                    // The image bytes are written straight after the part header. The next A or
                    // the closing B supplies the CRLF that ends the part.
                    byte[] imagedate=ImagefileToByte(val);
                    stream.Write(imagedate, 0, imagedate.Length);
                }
                // The terminating boundary must come after all parts and before the stream is
                // closed and the response requested.
                stream.Write(B, 0, B.Length);

                stream.Close();

                //接收应答
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                Encoding enc = System.Text.Encoding.GetEncoding(rsp.CharacterSet);

                //处理返回结果
                result = GetResponseAsString(rsp, enc);
            }
            catch (WebException e)
            {
                if (e.Response == null) throw;
                System.IO.StreamReader reader = new System.IO.StreamReader(e.Response.GetResponseStream(), Encoding.UTF8);
                result = reader.ReadToEnd();
            }
            return result;
        }

        /// <summary>
        /// 创建请求url
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string CreateUrl(IDictionary<string, string> param)
        {
            string url = "";

            //1.将c_para连接成字符串parastr：
            IDictionary<string, string> pdic = new SortedDictionary<string, string>(param, StringComparer.Ordinal); //ordinal序数排序
            // The copy is sorted by ordinal key order, and both keys and values are UTF-8
            // URL-encoded. For example, {b:"x y", a:"1"} becomes "a=1&b=x+y" once the trailing &
            // is trimmed.
            foreach (KeyValuePair<string, string> kv in pdic)
            {
                string keystr = System.Web.HttpUtility.UrlEncode(kv.Key, Encoding.UTF8);
                string valuestr = System.Web.HttpUtility.UrlEncode(kv.Value, Encoding.UTF8);
                url += keystr + "=" + valuestr + "&";
            }
            //去掉url末尾的&号
            url = url.TrimEnd('&');

            return url;
        }

        /// <summary>
        /// 图片转byte
        /// </summary>
        /// <param name="srcImagePath"></param>
        /// <returns></returns>
        private static byte[] ImagefileToByte(string srcImagePath)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Any image format that Bitmap can load is decoded and re-encoded as JPEG, so the
            // bytes sent match the image/jpeg label in the part header.
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(srcImagePath);
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            byte[] arr = ms.ToArray();
            return arr;
        }

        private static string BuildQuery(IDictionary<string, string> parameters)
        {
            StringBuilder postData = new StringBuilder();
            bool hasParam = false;

            var dem = parameters.GetEnumerator();
            while (dem.MoveNext())
            {
                string name = dem.Current.Key;
                string value = dem.Current.Value;
                // 忽略参数名或参数值为空的参数
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                {
                    // The & is written before every kept parameter except the first, so no
                    // trailing separator has to be trimmed.
                    if (hasParam)
                    {
                        postData.Append("&");
                    }
                    postData.Append(name);
                    postData.Append("=");
                    // HttpUtility.UrlEncode turns spaces into '+', so the value "a b" is sent as
                    // "a+b".
                    postData.Append(System.Web.HttpUtility.UrlEncode(value));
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
        /// <returns>响应文本</returns>
        private static string GetResponseAsString(HttpWebResponse rsp, Encoding encoding)
        {
            System.IO.Stream stream = null;
            System.IO.StreamReader reader = null;

            try
            {
                // 以字符流的方式读取HTTP响应
                stream = rsp.GetResponseStream();
                reader = new System.IO.StreamReader(stream, encoding);

                // The finally block closes the reader, stream and response even if reading throws,
                // so callers do not need to dispose rsp themselves.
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
