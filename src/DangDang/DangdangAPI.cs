/*
 * Builds signed calls to the Dangdang open platform and returns the answer as text. apiclick
 * merges business parameters with fixed system parameters, signs them with the secret and puts
 * every pair in the query string of DangdangSetting.url. Without files the request goes as a plain
 * GET; with files it is a multipart POST. Both paths, and getPageSource, end in Read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace UnionMallSync.DangDang
{
    /// <summary>
    /// 当当开放平台接口调用
    /// </summary>
    public class DangdangAPI
    {
        /// <summary>
        /// Created on first use of Instance; padlock makes the null check and the creation one
        /// step, so concurrent callers share one object.
        /// </summary>
        private static DangdangAPI instance = null;
        private static readonly object padlock = new object();

        #region 实例
        public static DangdangAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new DangdangAPI();
                    }
                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// 调用接口：method 接口名，para 业务参数，files 要上传的 XML 文件(键为文件参数名，可为 null)，返回接口的 XML 文本
        /// </summary>
        public string apiclick(string method, IDictionary<string, string> para, IDictionary<string, DANGDANGFiles> files)
        {
            // Ordinal order fixes the key order for both the signature and the query, so uppercase
            // sorts before lowercase and app_key before format; the system keys set below
            // overwrite any business key of the same name.
            SortedDictionary<string, string> all = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> kv in para)
                all[kv.Key] = kv.Value;
            all["method"] = method;
            all["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            all["format"] = "xml";
            all["app_key"] = DangdangSetting.AppKey;
            all["v"] = "1.0";
            all["sign_method"] = "md5";
            all["session"] = DangdangSetting.accessTokey;
            // 签名：md5(secret + 依键名排序的 键值… + secret)，大写
            StringBuilder sb = new StringBuilder(DangdangSetting.AppSecret);
            foreach (KeyValuePair<string, string> kv in all)
                sb.Append(kv.Key).Append(kv.Value);
            sb.Append(DangdangSetting.AppSecret);
            // Set only after the string is built, so sign is never part of its own input; a null
            // value adds nothing to that string.
            all["sign"] = GetMD5(sb.ToString()).ToUpper();

            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in all)
            {
                if (query.Length > 0) query.Append("&");
                // The signature used the raw values, while the URL carries them percent-escaped; a
                // null value goes out as empty.
                query.Append(kv.Key).Append("=").Append(Uri.EscapeDataString(kv.Value ?? ""));
            }
            string url = DangdangSetting.url + "?" + query.ToString();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            if (files == null || files.Count == 0)
                return Read(req);

            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            // The stream is closed before Read, so the body is complete when the response is
            // requested.
            using (Stream s = req.GetRequestStream())
            {
                foreach (KeyValuePair<string, DANGDANGFiles> f in files)
                {
                    // Each part is named by its dictionary key and carries only the path's file
                    // name, always typed text/xml.
                    byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filename=\"" + Path.GetFileName(f.Value.FilePath) + "\"\r\nContent-Type: text/xml\r\n\r\n");
                    s.Write(head, 0, head.Length);
                    byte[] data = File.ReadAllBytes(f.Value.FilePath);
                    s.Write(data, 0, data.Length);
                    s.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                s.Write(end, 0, end.Length);
            }
            return Read(req);
        }

        /// <summary>
        /// 小写十六进制的 MD5 (字符按 UTF-8)
        /// </summary>
        public static string GetMD5(string sDataIn)
        {
            // Hex of the 16-byte hash: x2 pads each byte, so a byte of 10 gives 0a and the result
            // is always 32 characters long.
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(sDataIn));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// 取网页内容
        /// </summary>
        public static string getPageSource(string url)
        {
            return Read((HttpWebRequest)WebRequest.Create(url));
        }

        /// <summary>
        /// 读回应：按回应声明的字符集解码，未声明时按 GBK
        /// </summary>
        private static string Read(HttpWebRequest req)
        {
            // A non-success status makes GetResponse throw WebException, which reaches the caller
            // unhandled.
            using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
            {
                // CharacterSet can be non-empty when no charset is declared, so the Content-Type
                // check decides; if either test fails, the body is read as GBK.
                Encoding encoding = string.IsNullOrEmpty(rsp.CharacterSet) || rsp.ContentType.IndexOf("charset", StringComparison.OrdinalIgnoreCase) < 0
                    ? Encoding.GetEncoding("GBK") : Encoding.GetEncoding(rsp.CharacterSet);
                using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), encoding))
                    return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// 要上传给当当接口的文件
    /// </summary>
    public class DANGDANGFiles
    {
        public string FilePath;
        public DANGDANGFiles(string filePath)
        {
            this.FilePath = filePath;
        }
    }
}
