using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Top.Api.Util;

namespace UnionMallSync.WEIKEDUO
{
    /// <summary>
    /// 微客多(微购/拍拍开放平台)接口调用
    /// InvokeOpenApi: the open platform's calls (api.paipai.com, api.weigou.qq.com): the caller's
    /// fields plus uin, appOAuthID, accessToken, timeStamp and randomValue, signed (sign) with
    /// HMAC-SHA1 of "POST&amp;path&amp;sorted fields" under secretOAuthKey + "&amp;", posted as a
    /// form, or as multipart when files are given. InvokeApi2: the shop management calls
    /// (wkd.qq.com/mgmt): the JSON text posted as data with platform and sign (MD5 of data + key).
    /// Both return the answer's text.
    /// </summary>
    public class WEIKEDUOApi
    {
        private static WEIKEDUOApi instance = null;
        private static readonly object padlock = new object();

        public static WEIKEDUOApi Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new WEIKEDUOApi();
                    }
                    return instance;
                }
            }
        }

        private static Random random = new Random();

        public string InvokeOpenApi(string url, List<FormField> fields, IDictionary<string, FileItem> files = null)
        {
            SortedDictionary<string, string> para = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (FormField f in fields)
            {
                para[f.getKey()] = f.getValue();
            }
            para["uin"] = para.ContainsKey("uin") ? para["uin"] : WEIKEDUOSetting.QQid.ToString();
            para["appOAuthID"] = WEIKEDUOSetting.appOAuthID;
            para["accessToken"] = WEIKEDUOSetting.accessToken;
            para["timeStamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            lock (padlock)
            {
                para["randomValue"] = random.Next(10000, 99999).ToString();
            }
            para["sign"] = Sign(new Uri(url).AbsolutePath, para);

            if (files == null || files.Count == 0)
            {
                return Post(url, "application/x-www-form-urlencoded; charset=utf-8", Encoding.UTF8.GetBytes(BuildQuery(para)));
            }
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            MemoryStream body = new MemoryStream();
            foreach (KeyValuePair<string, string> kv in para)
            {
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\n\r\n" + kv.Value + "\r\n");
            }
            foreach (KeyValuePair<string, FileItem> kv in files)
            {
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"; filename=\"" + kv.Value.GetFileName() + "\"\r\nContent-Type: " + kv.Value.ReadMimeType() + "\r\n\r\n");
                byte[] content = kv.Value.ReadContent();
                body.Write(content, 0, content.Length);
                Write(body, "\r\n");
            }
            Write(body, "--" + boundary + "--\r\n");
            return Post(url, "multipart/form-data; boundary=" + boundary, body.ToArray());
        }

        public string InvokeApi2(string url, string data)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("platform", WEIKEDUOSetting.platform);
            para.Add("data", data);
            para.Add("sign", Md5(data + WEIKEDUOSetting.key));
            return Post(url, "application/x-www-form-urlencoded; charset=utf-8", Encoding.UTF8.GetBytes(BuildQuery(para)));
        }

        private static string Sign(string path, IDictionary<string, string> para)
        {
            string source = "POST&" + Encode(path) + "&" + Encode(BuildQuery(para, false));
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(WEIKEDUOSetting.secretOAuthKey + "&")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(source)));
            }
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        private static string Encode(string text)
        {
            return HttpUtility.UrlEncode(text ?? "", Encoding.UTF8);
        }

        private static string BuildQuery(IDictionary<string, string> para, bool encode = true)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in para)
            {
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                sb.Append(kv.Key).Append("=").Append(encode ? Encode(kv.Value) : kv.Value);
            }
            return sb.ToString();
        }

        private static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        private static string Post(string url, string contentType, byte[] body)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = contentType;
            req.ContentLength = body.Length;
            using (Stream s = req.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }
            using (WebResponse rsp = req.GetResponse())
            using (StreamReader sr = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
