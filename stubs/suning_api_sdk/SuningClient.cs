// Stand-in for suning_api_sdk (ISuningClient, DefaultSuningClient) of Suning's open-platform SDK.
// The client does the protocol's work as the callers' own HTTP code (SuNingSOPApics) shows it:
// the request object's fields become {"sn_request":{"sn_body":{<biz name>:{...}}}}, posted to the
// server URL with the headers appMethod, appRequestTime, appkey, format=json, versionNo=v1.2 and
// signInfo = lower-case MD5 of secret + method + time + appkey + version + Base64(UTF-8 body).
// The answer {"sn_responseContent":{"sn_head":{...},"sn_body":{...},"sn_error":{...}}} fills the
// response type: respHead, the body's fields, and respError when the platform reports an error.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using suning_api_sdk.BizRequest;
using suning_api_sdk.BizResponse;
using suning_api_sdk.Logger;
using suning_api_sdk.Models;

namespace suning_api_sdk
{
    public interface ISuningClient
    {
        T Execute<T>(SuningRequest<T> request) where T : SuningResponse, new();
    }

    public class DefaultSuningClient : ISuningClient
    {
        private const string Version = "v1.2";

        private readonly string serverUrl;
        private readonly string appKey;
        private readonly string appSecret;

        public DefaultSuningClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        public T Execute<T>(SuningRequest<T> request) where T : SuningResponse, new()
        {
            string body = request.ToJson();
            byte[] data = Encoding.UTF8.GetBytes(body);
            HttpWebRequest req = CreateRequest(request.GetAppMethod(), Convert.ToBase64String(data));
            req.ContentType = "text/html";
            return Send<T>(req, data, request.GetBizName());
        }

        /// <summary>
        /// Uploads the request's file as multipart form data (part picFileData); the sign covers
        /// the Base64 of the file's bytes in place of a JSON body. A file that can't be read (the
        /// listing hands on photo paths that may be empty) is reported in respError, as a network
        /// failure is, and nothing is sent.
        /// </summary>
        public T MultiPartExecute<T>(SuningRequest<T> request) where T : SuningResponse, new()
        {
            byte[] file;
            try
            {
                file = request.GetFileData();
            }
            catch (Exception e)
            {
                T failed = new T();
                failed.respError = new ResponseError("sys.error.file:failure", e.Message);
                return failed;
            }
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest req = CreateRequest(request.GetAppMethod(), Convert.ToBase64String(file));
            req.ContentType = "multipart/form-data;boundary=" + boundary;
            MemoryStream form = new MemoryStream();
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"picFileData\"; filename=\"" + Path.GetFileName(request.GetFileName()) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            form.Write(head, 0, head.Length);
            form.Write(file, 0, file.Length);
            form.Write(tail, 0, tail.Length);
            return Send<T>(req, form.ToArray(), request.GetBizName());
        }

        private HttpWebRequest CreateRequest(string method, string signedBody)
        {
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(serverUrl);
            req.Method = "POST";
            req.KeepAlive = false;
            req.Headers.Add("appMethod", method);
            req.Headers.Add("appRequestTime", time);
            req.Headers.Add("appkey", appKey);
            req.Headers.Add("format", "json");
            req.Headers.Add("versionNo", Version);
            req.Headers.Add("signInfo", Sign(appSecret + method + time + appKey + Version + signedBody));
            return req;
        }

        private static T Send<T>(HttpWebRequest req, byte[] data, string bizName) where T : SuningResponse, new()
        {
            using (Stream s = req.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }
            string answer;
            try
            {
                using (WebResponse rsp = req.GetResponse())
                using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
                {
                    answer = reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    T failed = new T();
                    failed.respError = new ResponseError("sys.error.network:failure", e.Message);
                    return failed;
                }
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                {
                    answer = reader.ReadToEnd();
                }
            }
            if (SuningLogger.IsLogDebug)
            {
                SuningLogger.Debug(req.Headers["appMethod"] + " " + Encoding.UTF8.GetString(data) + " => " + answer);
            }
            return Parse<T>(answer, bizName);
        }

        /// <summary>
        /// Fills the response type from the answer (an answer without sn_head has a head of no
        /// pages): a child of sn_body that the type has a field of sets that field (a list, a
        /// value); another object child gives its fields.
        /// </summary>
        private static T Parse<T>(string answer, string bizName) where T : SuningResponse, new()
        {
            T response = new T();
            JObject json = JObject.Parse(answer);
            JObject content = json["sn_responseContent"] as JObject ?? json;
            JsonSerializer serializer = JsonSerializer.CreateDefault();
            JObject error = content["sn_error"] as JObject;
            if (error != null)
            {
                response.respError = new ResponseError((string)error["error_code"], (string)error["error_msg"]);
            }
            JObject head = content["sn_head"] as JObject;
            response.respHead = head != null ? head.ToObject<ResponseHead>() : new ResponseHead();
            JObject body = content["sn_body"] as JObject;
            if (body != null)
            {
                foreach (JProperty p in body.Properties())
                {
                    if (typeof(T).GetProperty(p.Name) == null && p.Value is JObject)
                    {
                        serializer.Populate(p.Value.CreateReader(), response);
                    }
                    else
                    {
                        serializer.Populate(new JObject(new JProperty(p.Name, p.Value)).CreateReader(), response);
                    }
                }
            }
            return response;
        }

        private static string Sign(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder hex = new StringBuilder();
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
