/*
 * Sends signed requests to the open platform and returns the response body as text. apiclick
 * merges the caller's parameters with the fixed app key, session key, format, version and
 * timestamp, signs the whole set with Sign, then posts it through Post as a URL-encoded form, or
 * through PostFiles as multipart when files are given. Both senders hand the request to Read,
 * which reads back the reply. One shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace UnionMallSync.YHDSOP
{
    /// <summary>
    /// 一号店SOP开放平台接口调用
    /// </summary>
    public class YHDSOPAPI
    {
        private static YHDSOPAPI instance = null;
        private static readonly object padlock = new object();

        #region 实例
        public static YHDSOPAPI Instance
        {
            get
            {
                // Every access takes the lock, so only one instance is ever created, on first use.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new YHDSOPAPI();
                    }
                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// 调用接口：para 带 method 与业务参数，files 为要上传的本地文件(可为 null)，返回接口的 JSON 文本
        /// </summary>
        public string apiclick(IDictionary<string, string> para, List<string> files)
        {
            // Ordinal ordering makes Sign see the keys in a fixed byte order. A caller key named
            // like a fixed one (appKey, timestamp…) is overwritten below.
            SortedDictionary<string, string> all = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> kv in para)
                all[kv.Key] = kv.Value;
            all["appKey"] = YHDSOPSetting.AppKey;
            all["sessionKey"] = YHDSOPSetting.SessionKey;
            all["format"] = "json";
            all["ver"] = "1.0";
            all["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The sign is computed last, over every other entry. Sign skips the "sign" key, so a
            // caller-supplied "sign" never feeds into its own value.
            all["sign"] = Sign(all, YHDSOPSetting.AppSecret);
            if (files == null || files.Count == 0)
                return Post(YHDSOPSetting.serverUrl, all);
            return PostFiles(YHDSOPSetting.serverUrl, all, files);
        }

        /// <summary>
        /// md5(secret + 依键名排序的 键值… + secret)，小写十六进制
        /// </summary>
        public static string Sign(IDictionary<string, string> para, string secret)
        {
            StringBuilder sb = new StringBuilder(secret);
            foreach (KeyValuePair<string, string> kv in para)
            {
                // Null or empty values are still sent but left out of the signature. For example,
                // {a:"1", b:""} with secret S hashes "Sa1S".
                if (kv.Key == "sign" || string.IsNullOrEmpty(kv.Value)) continue;
                sb.Append(kv.Key).Append(kv.Value);
            }
            sb.Append(secret);
            // The signed string is UTF-8 encoded before hashing, and "x2" per byte yields 32
            // lowercase hex characters.
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash) hex.Append(b.ToString("x2"));
            return hex.ToString();
        }

        private static string Post(string url, IDictionary<string, string> para)
        {
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in para)
            {
                if (body.Length > 0) body.Append("&");
                // Values are percent-escaped and null becomes empty; keys are written unescaped.
                body.Append(kv.Key).Append("=").Append(Uri.EscapeDataString(kv.Value ?? ""));
            }
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());
            using (Stream s = req.GetRequestStream())
                s.Write(data, 0, data.Length);
            return Read(req);
        }

        private static string PostFiles(string url, IDictionary<string, string> para, List<string> files)
        {
            // The boundary comes from the current tick count in hex.
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            using (Stream s = req.GetRequestStream())
            {
                // Values are written raw in their parts, not escaped.
                foreach (KeyValuePair<string, string> kv in para)
                    Write(s, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\n\r\n" + kv.Value + "\r\n");
                foreach (string file in files)
                {
                    // Every file goes under the same field name "img", and each is read whole into
                    // memory.
                    Write(s, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"img\"; filename=\"" + Path.GetFileName(file) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    byte[] data = File.ReadAllBytes(file);
                    s.Write(data, 0, data.Length);
                    Write(s, "\r\n");
                }
                // The trailing "--" closes the multipart body.
                Write(s, "--" + boundary + "--\r\n");
            }
            return Read(req);
        }

        private static void Write(Stream s, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            s.Write(data, 0, data.Length);
        }

        private static string Read(HttpWebRequest req)
        {
            // GetResponse throws WebException on an error status, so callers get an exception
            // rather than an error body.
            using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
            using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
