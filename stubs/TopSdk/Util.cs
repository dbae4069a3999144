// Stands in for Taobao's .NET SDK (Top.Api.Util): files to upload, the HTTP posts, signing and
// reading an answer into a response type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Top.Api.Util
{
    /// <summary>
    /// 上传的文件
    /// </summary>
    public partial class FileItem
    {
        private string fileName;
        private byte[] content;
        private FileInfo fileInfo;

        public FileItem(FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
            this.fileName = fileInfo.Name;
        }


        public string GetFileName()
        {
            return fileName;
        }

        internal byte[] GetContent()
        {
            if (content == null && fileInfo != null) content = File.ReadAllBytes(fileInfo.FullName);
            return content;
        }

        internal string GetMimeType()
        {
            // The type is chosen from the file name's extension here, while the Taobao SDK reads
            // it from the file's first bytes. Both give the same four image types, with
            // application/octet-stream for anything else.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".png": return "image/png";
                case ".bmp": return "image/bmp";
                default: return "application/octet-stream";
            }
        }
    }

    /// <summary>
    /// HTTP 请求：表单 POST，带文件时 multipart/form-data
    /// </summary>
    public class WebUtils
    {
        public string DoPost(string url, IDictionary<string, string> parameters)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(BuildQuery(parameters));
            using (Stream s = req.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }
            return GetResponseAsString(req);
        }

        internal string DoPost(string url, IDictionary<string, string> textParams, IDictionary<string, FileItem> fileParams)
        {
            string boundary = "-------------" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "multipart/form-data;charset=utf-8;boundary=" + boundary;
            using (Stream s = req.GetRequestStream())
            {
                foreach (KeyValuePair<string, string> p in textParams)
                {
                    Write(s, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + p.Key + "\"\r\nContent-Type: text/plain\r\n\r\n" + p.Value + "\r\n");
                }
                foreach (KeyValuePair<string, FileItem> f in fileParams)
                {
                    Write(s, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filename=\"" + f.Value.GetFileName() + "\"\r\nContent-Type: " + f.Value.GetMimeType() + "\r\n\r\n");
                    byte[] content = f.Value.GetContent();
                    s.Write(content, 0, content.Length);
                    Write(s, "\r\n");
                }
                Write(s, "--" + boundary + "--\r\n");
            }
            return GetResponseAsString(req);
        }

        private static void Write(Stream s, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            s.Write(data, 0, data.Length);
        }

        private static string GetResponseAsString(HttpWebRequest req)
        {
            WebResponse rsp;
            try
            {
                rsp = req.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null) throw;
                rsp = e.Response;
            }
            using (rsp)
            using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        internal static string BuildQuery(IDictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Key) && p.Value != null)
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>
    /// 签名、参数格式化与应答解析
    /// </summary>
    public static class TopUtils
    {
        private static readonly SnakeCaseNamingStrategy Naming = new SnakeCaseNamingStrategy();

        /// <summary>
        /// 类名去掉 Request 后按大写字母分段：ItemSellerGetRequest -> item.seller.get
        /// </summary>
        internal static string ApiNameOf(Type type)
        {
            string name = type.Name;
            if (name.EndsWith("Request")) name = name.Substring(0, name.Length - "Request".Length);
            StringBuilder sb = new StringBuilder();
            foreach (char c in name)
            {
                if (char.IsUpper(c) && sb.Length > 0) sb.Append('.');
                sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 请求的公开属性（非空、非文件）为参数，PascalCase -> snake_case
        /// </summary>
        internal static IDictionary<string, string> ParametersOf(object request)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (PropertyInfo p in request.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object v = p.GetValue(request, null);
                if (v == null || v is FileItem) continue;
                parameters[Naming.GetPropertyName(p.Name.TrimEnd('_'), false)] = FormatValue(v);
            }
            return parameters;
        }

        internal static IDictionary<string, FileItem> FileParametersOf(object request)
        {
            IDictionary<string, FileItem> files = new Dictionary<string, FileItem>();
            foreach (PropertyInfo p in request.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                FileItem f = p.GetValue(request, null) as FileItem;
                if (f != null) files[Naming.GetPropertyName(p.Name, false)] = f;
            }
            return files;
        }

        /// <summary>
        /// 加上系统参数（method、app_key、session、timestamp、format、v、sign_method、sign）后 POST，
        /// 有文件时用 multipart
        /// </summary>
        internal static string Post(string serverUrl, string appKey, string appSecret, string format, string method, string session,
            IDictionary<string, string> apiParameters, IDictionary<string, FileItem> files)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>(apiParameters);
            parameters["method"] = method;
            parameters["app_key"] = appKey;
            parameters["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            parameters["format"] = format;
            parameters["v"] = "2.0";
            parameters["sign_method"] = "md5";
            if (!string.IsNullOrEmpty(session)) parameters["session"] = session;
            parameters["sign"] = SignTopRequest(parameters, appSecret);

            WebUtils webUtils = new WebUtils();
            return files.Count > 0 ? webUtils.DoPost(serverUrl, parameters, files) : webUtils.DoPost(serverUrl, parameters);
        }

        /// <summary>
        /// md5(secret + 按名排序的 key+value + secret)，大写十六进制
        /// </summary>
        internal static string SignTopRequest(IDictionary<string, string> parameters, string secret)
        {
            // Only the md5 way of signing is built here; the Taobao SDK's signer also takes an
            // hmac sign method.
            StringBuilder query = new StringBuilder(secret);
            foreach (KeyValuePair<string, string> p in parameters.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                if (!string.IsNullOrEmpty(p.Key) && !string.IsNullOrEmpty(p.Value)) query.Append(p.Key).Append(p.Value);
            }
            query.Append(secret);
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
                StringBuilder result = new StringBuilder();
                foreach (byte b in bytes) result.Append(b.ToString("X2"));
                return result.ToString();
            }
        }

        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new TopContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy-MM-dd HH:mm:ss"
        };

        /// <summary>
        /// 参数值的文本：时间为 yyyy-MM-dd HH:mm:ss，布尔为 true/false，对象为 JSON
        /// </summary>
        internal static string FormatValue(object v)
        {
            if (v is string) return (string)v;
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is IFormattable) return ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
            return JsonConvert.SerializeObject(v, JsonSettings);
        }

        /// <summary>
        /// 读 {"xxx_response":{...}} 或 {"error_response":{...}} 到响应类型
        /// </summary>
        public static T ParseResponse<T>(string body) where T : TopResponse
        {
            JObject root = JObject.Parse(body);
            JToken inner = root["error_response"];
            if (inner == null)
            {
                JProperty first = root.Properties().FirstOrDefault(p => p.Name.EndsWith("_response")) ?? root.Properties().FirstOrDefault();
                inner = first == null ? new JObject() : first.Value;
            }
            T rsp = inner.ToObject<T>(JsonSerializer.Create(JsonSettings));
            rsp.Body = body;
            return rsp;
        }
    }

    /// <summary>
    /// PascalCase 属性对 snake_case 字段；列表可为数组，或 {"item":[...]} 这样包一层的对象
    /// </summary>
    internal class TopContractResolver : DefaultContractResolver
    {
        public TopContractResolver()
        {
            NamingStrategy = new SnakeCaseNamingStrategy();
        }

        /// <summary>
        /// Here the JSON field names are the snake_case forms of the property names. The Taobao
        /// SDK's parser takes them from the XmlElement and XmlArray attributes on each response
        /// property.
        /// </summary>
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            if (p.PropertyType != typeof(string) && typeof(IList).IsAssignableFrom(p.PropertyType)) p.Converter = new WrappedListConverter();
            return p;
        }
    }

    internal class WrappedListConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IList).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null) return null;
            if (token.Type == JTokenType.Object)
            {
                JProperty only = ((JObject)token).Properties().FirstOrDefault();
                token = only == null ? new JArray() : only.Value;
            }
            if (token.Type != JTokenType.Array) token = new JArray(token);
            return token.ToObject(objectType, serializer);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
