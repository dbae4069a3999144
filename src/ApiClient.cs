/*
 * Sends signed form POSTs to the open platform. FormField pairs (text, or FileField paths for
 * upload) and optional PaipaiFileItems go into InvokeOpenApi. It adds the account and auth
 * parameters, sorts them by name, signs them and posts either a URL-encoded or a multipart body
 * through Post. ApiClient keeps its uin, app id, key and token from construction. PaiPaiApi hands
 * out one lazily built Paipai instance, and BuyQQClient is the same client built from the
 * BuyQQSetting values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace UnionMallSync
{
    /// <summary>
    /// 拍拍/QQ网购开放平台的表单域：名称与值
    /// </summary>
    public class FormField
    {
        private string _key;
        private string _value;

        public FormField(string key, string value)
        {
            _key = key;
            _value = value;
        }

        /// <summary>
        /// 获取表单域KEY
        /// </summary>
        public string getKey()
        {
            return _key;
        }

        /// <summary>
        /// 获取表单域VALUE
        /// </summary>
        public string getValue()
        {
            return _value;
        }
    }

    /// <summary>
    /// 文本表单域
    /// </summary>
    public class StringField : FormField
    {
        public StringField(string name, string value)
            : base(name, value)
        {
        }
    }

    /// <summary>
    /// 文件表单域：值为本地文件路径时按文件上传，否则（如图片URL）按文本发送
    /// </summary>
    public class FileField : FormField
    {
        public FileField(string name, string path)
            : base(name, path)
        {
        }
    }

    /// <summary>
    /// 随请求上传的一个文件
    /// </summary>
    public class PaipaiFileItems
    {
        /// <summary>
        /// Either fileInfo is set (path constructors) or content is (in-memory constructor);
        /// GetContent relies on one of them.
        /// </summary>
        private FileInfo fileInfo;
        private string fileName;
        private string mimeType = "application/octet-stream";
        private byte[] content;

        public PaipaiFileItems(FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
            this.fileName = fileInfo.Name;
        }

        /// <summary>
        /// FileInfo does not check that the path exists, so a missing file only fails when
        /// GetContent reads it.
        /// </summary>
        public PaipaiFileItems(string path)
            : this(new FileInfo(path))
        {
        }

        /// <summary>
        /// 已读入的文件（如微客多的 Top FileItem）：文件名、类型与内容
        /// </summary>
        internal PaipaiFileItems(string fileName, string mimeType, byte[] content)
        {
            this.fileName = fileName;
            this.mimeType = mimeType;
            this.content = content;
        }

        internal string FileName
        {
            get { return fileName; }
        }

        internal string MimeType
        {
            get { return mimeType; }
        }

        internal byte[] GetContent()
        {
            // Bytes given up front win; otherwise the file is read from disk on every call.
            return content ?? File.ReadAllBytes(fileInfo.FullName);
        }
    }

    /// <summary>
    /// 开放平台调用（api.paipai.com、api.buy.qq.com）：调用方的表单域加上 uin（未给时为卖家QQ号）、
    /// appOAuthID、accessToken、timeStamp、randomValue，以 secretOAuthKey + "&amp;" 为密钥对
    /// "POST&amp;路径&amp;按名排序的参数" 做 HMAC-SHA1 得 sign，以表单 POST 到给定 URL；有文件时
    /// （files 或值为本地文件的 FileField）用 multipart。返回应答文本。
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// Random is not thread-safe, so the shared instance is only used under the lock below.
        /// </summary>
        private static readonly Random random = new Random();

        private string uin;
        private string appOAuthID;
        private string secretOAuthKey;
        private string accessToken;

        /// <summary>
        /// 拍拍的卖家与授权（PaipaiSetting）
        /// </summary>
        public ApiClient()
            : this(PaipaiSetting.QQid.ToString(), PaipaiSetting.appOAuthID, PaipaiSetting.secretOAuthKey, PaipaiSetting.GetToken)
        {
        }

        /// <summary>
        /// Settings are read once here, so a token renewed later is not seen by an existing client
        /// such as the PaiPaiApi singleton.
        /// </summary>
        protected ApiClient(string uin, string appOAuthID, string secretOAuthKey, string accessToken)
        {
            this.uin = uin;
            this.appOAuthID = appOAuthID;
            this.secretOAuthKey = secretOAuthKey;
            this.accessToken = accessToken;
        }

        public string InvokeOpenApi(string url, List<FormField> fields, IDictionary<string, PaipaiFileItems> files = null)
        {
            // 同名的表单域（如每个SKU的stockInfo）都发出，按名称排序
            List<KeyValuePair<string, string>> para = new List<KeyValuePair<string, string>>();
            // Keyed by form name: a later upload with the same name replaces an earlier one, and
            // entries in files replace FileField uploads.
            Dictionary<string, PaipaiFileItems> uploads = new Dictionary<string, PaipaiFileItems>();
            // 导航类目等调用只在 URL 里带参数，fields 为 null
            foreach (FormField f in fields ?? new List<FormField>())
            {
                if (f is FileField && File.Exists(f.getValue()))
                    uploads[f.getKey()] = new PaipaiFileItems(f.getValue());
                else
                    para.Add(new KeyValuePair<string, string>(f.getKey(), f.getValue()));
            }
            if (files != null)
            {
                foreach (KeyValuePair<string, PaipaiFileItems> kv in files)
                    uploads[kv.Key] = kv.Value;
            }
            if (!para.Exists(p => p.Key == "uin"))
                para.Add(new KeyValuePair<string, string>("uin", uin));
            para.Add(new KeyValuePair<string, string>("appOAuthID", appOAuthID));
            para.Add(new KeyValuePair<string, string>("accessToken", accessToken));
            // Whole seconds since the Unix epoch in UTC; for example 1970-01-01 00:01:40 UTC gives
            // "100".
            para.Add(new KeyValuePair<string, string>("timeStamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString()));
            lock (random)
            {
                // The upper bound is exclusive, so values run from 10000 to 99998, always five
                // digits.
                para.Add(new KeyValuePair<string, string>("randomValue", random.Next(10000, 99999).ToString()));
            }
            // OrderBy is stable, so same-name fields keep the caller's order. Ordinal comparison
            // goes char by char by code, putting upper case before lower case; accessToken sorts
            // before appOAuthID because 'c' precedes 'p'.
            para = para.OrderBy(p => p.Key, StringComparer.Ordinal).ToList();
            // The signature covers every parameter added so far but not itself, and only the URL's
            // path: a query string in url is not signed.
            para.Add(new KeyValuePair<string, string>("sign", Sign(new Uri(url).AbsolutePath, para)));

            if (uploads.Count == 0)
                return Post(url, "application/x-www-form-urlencoded; charset=utf-8", Encoding.UTF8.GetBytes(BuildQuery(para, true)));

            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            MemoryStream body = new MemoryStream();
            foreach (KeyValuePair<string, string> kv in para)
            {
                // Values go into multipart parts as raw UTF-8 text, without URL encoding.
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\n\r\n" + kv.Value + "\r\n");
            }
            foreach (KeyValuePair<string, PaipaiFileItems> kv in uploads)
            {
                // File parts follow all text parts, and each file's content is read only at this
                // point.
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"; filename=\"" + kv.Value.FileName + "\"\r\nContent-Type: " + kv.Value.MimeType + "\r\n\r\n");
                byte[] content = kv.Value.GetContent();
                body.Write(content, 0, content.Length);
                Write(body, "\r\n");
            }
            // The closing boundary carries the trailing "--" that ends the body.
            Write(body, "--" + boundary + "--\r\n");
            return Post(url, "multipart/form-data; boundary=" + boundary, body.ToArray());
        }

        private string Sign(string path, IEnumerable<KeyValuePair<string, string>> para)
        {
            // Values are joined unencoded and the whole query is then encoded once. For path /a/b
            // the text starts with POST&%2fa%2fb& (HttpUtility emits lower-case hex).
            string source = "POST&" + Encode(path) + "&" + Encode(BuildQuery(para, false));
            // The key is the secret plus a trailing "&", with no token part.
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secretOAuthKey + "&")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(source)));
            }
        }

        private static string Encode(string text)
        {
            return HttpUtility.UrlEncode(text ?? "", Encoding.UTF8);
        }

        /// <summary>
        /// encode is true for the request body; signing passes false because Sign encodes the
        /// joined string itself. Keys are never encoded.
        /// </summary>
        protected static string BuildQuery(IEnumerable<KeyValuePair<string, string>> para, bool encode)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in para)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append(kv.Key).Append("=").Append(encode ? Encode(kv.Value) : kv.Value);
            }
            return sb.ToString();
        }

        private static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        protected static string Post(string url, string contentType, byte[] body)
        {
            // A non-success HTTP status makes GetResponse throw WebException, which is not caught
            // here and reaches the caller.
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
                // The response is decoded as UTF-8 whatever charset it declares.
                return sr.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// 拍拍开放平台的调用入口
    /// </summary>
    public class PaiPaiApi
    {
        private static ApiClient instance = null;
        private static readonly object padlock = new object();

        public static ApiClient Instance
        {
            get
            {
                // Every access takes the lock, so only one client is ever built even under
                // concurrent first calls.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new ApiClient();
                    }
                    return instance;
                }
            }
        }
    }

    /// <summary>
    /// QQ网购开放平台的客户端（BuyQQSetting 的卖家与授权）
    /// </summary>
    public class BuyQQClient : ApiClient
    {
        /// <summary>
        /// Same signing and posting as ApiClient, only with the BuyQQSetting values captured at
        /// construction.
        /// </summary>
        public BuyQQClient()
            : base(BuyQQSetting.QQid.ToString(), BuyQQSetting.appOAuthID, BuyQQSetting.secretOAuthKey, BuyQQSetting.accessToken)
        {
        }
    }
}
