using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnionMallSync.Galsatia
{
    /// <summary>
    /// The mall's supplier API: JSON bodies over HTTP to GalsatiaSetting.ServerUrl. A rejected
    /// request answers with JSON holding errorCode, errorMessage and data, which callers parse.
    /// </summary>
    public class ZouGalsatiaApi
    {
        /// <summary>
        /// Writes the fields as one JSON object, values as strings taken as they are; a non-empty
        /// extra is appended inside the object after the fields, for example "\"a\":[...]".
        /// </summary>
        public static string JsonToString(List<FormField> fields, string extra)
        {
            StringBuilder builder = new StringBuilder("{");
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(",");
                }
                builder.Append("\"").Append(fields[i].getKey()).Append("\":\"").Append(fields[i].getValue()).Append("\"");
            }
            if (!string.IsNullOrEmpty(extra))
            {
                if (fields.Count > 0)
                {
                    builder.Append(",");
                }
                builder.Append(extra);
            }
            return builder.Append("}").ToString();
        }

        /// <summary>
        /// Sends jsonString to path with the given method (POST or PUT). Returns true on a 2xx
        /// answer; info holds the answer's body either way.
        /// </summary>
        public static bool PostOrPut(string path, string jsonString, string requestMethod, ref string info, bool auth)
        {
            HttpWebRequest request = CreateRequest(path, requestMethod, auth);
            request.ContentType = "application/json; charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(jsonString ?? string.Empty);
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            return Send(request, ref info);
        }

        /// <summary>
        /// Uploads one picture as multipart form data: a FileField is sent as the file it names,
        /// the other fields as text parts.
        /// </summary>
        public static bool PostImage2(List<FormField> fields, ref string info, bool auth)
        {
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest request = CreateRequest("/api/supplier/item/image", "POST", auth);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            MemoryStream body = new MemoryStream();
            foreach (FormField field in fields)
            {
                string head;
                if (field is FileField)
                {
                    head = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: image/jpeg\r\n\r\n", boundary, field.getKey(), Path.GetFileName(field.getValue()));
                    Write(body, head);
                    byte[] file = File.ReadAllBytes(field.getValue());
                    body.Write(file, 0, file.Length);
                    Write(body, "\r\n");
                }
                else
                {
                    head = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, field.getKey(), field.getValue());
                    Write(body, head);
                }
            }
            Write(body, "--" + boundary + "--\r\n");
            byte[] data = body.ToArray();
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            return Send(request, ref info);
        }

        private static void Write(MemoryStream body, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            body.Write(bytes, 0, bytes.Length);
        }

        private static HttpWebRequest CreateRequest(string path, string requestMethod, bool auth)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GalsatiaSetting.ServerUrl + path);
            request.Method = requestMethod;
            request.Accept = "application/json";
            if (auth)
            {
                request.Headers["supplierId"] = GalsatiaSetting.Supplier_ID;
                request.Headers["token"] = GalsatiaSetting.Access_Token;
            }
            return request;
        }

        private static bool Send(HttpWebRequest request, ref string info)
        {
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    info = reader.ReadToEnd();
                    return true;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    throw;
                }
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    info = reader.ReadToEnd();
                }
                return false;
            }
        }
    }
}
