using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Tiger.Web
{
    /// <summary>
    /// A browser session with a mall's back office (the maker's Tiger.Web.SimpleProxy), written from
    /// its callers: Init posts the login form, then GetResource and PostData ask for pages with the
    /// cookies that the session was given. The callers read the responses; as a browser leaves a
    /// page, the session closes the last response when it asks for the next page (the login's
    /// response, that callers only test for null, would hold its connection otherwise).
    /// </summary>
    public class SimpleProxy
    {
        private readonly CookieContainer cookies = new CookieContainer();
        private string referer;
        private HttpWebResponse last;

        /// <summary>
        /// The cookies of the session.
        /// </summary>
        public CookieContainer Cookies
        {
            get { return cookies; }
        }

        /// <summary>
        /// Starts the session: posts the fields (the login form) to the url.
        /// </summary>
        public HttpWebResponse Init(string url, IDictionary<string, string> fields, Encoding encoding)
        {
            return PostData(url, fields, encoding);
        }

        /// <summary>
        /// Posts the fields, form-encoded in the encoding, to the url within the session.
        /// </summary>
        public HttpWebResponse PostData(string url, IDictionary<string, string> fields, Encoding encoding)
        {
            StringBuilder sb = new StringBuilder();
            if (fields != null)
            {
                foreach (KeyValuePair<string, string> kv in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(HttpUtility.UrlEncode(kv.Key, encoding)).Append('=').Append(HttpUtility.UrlEncode(kv.Value ?? string.Empty, encoding));
                }
            }
            byte[] body = Encoding.ASCII.GetBytes(sb.ToString());
            HttpWebRequest request = CreateRequest(url, 100000);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded; charset=" + encoding.WebName;
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }
            return GetResponse(request);
        }

        public HttpWebResponse GetResource(string url)
        {
            return GetResource(url, 100000);
        }

        /// <summary>
        /// Gets the url within the session, waiting at most timeout milliseconds.
        /// </summary>
        public HttpWebResponse GetResource(string url, int timeout)
        {
            HttpWebRequest request = CreateRequest(url, timeout);
            request.Method = "GET";
            return GetResponse(request);
        }

        private HttpWebRequest CreateRequest(string url, int timeout)
        {
            if (last != null)
                last.Close();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.Timeout = timeout;
            request.AllowAutoRedirect = true;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)";
            request.Accept = "*/*";
            if (referer != null)
                request.Referer = referer;
            return request;
        }

        private HttpWebResponse GetResponse(HttpWebRequest request)
        {
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // A page with an error status is still a page for the callers to read.
                response = e.Response as HttpWebResponse;
                if (response == null)
                    throw;
            }
            cookies.Add(response.Cookies);
            referer = response.ResponseUri.ToString();
            last = response;
            return response;
        }
    }
}
