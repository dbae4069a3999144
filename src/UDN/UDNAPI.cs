/*
 * Sends HTTP POST requests and builds the small XML payloads for price and product-status changes.
 * PostHttp is a static, self-contained POST that lets exceptions escape. posthttps turns a
 * key/value list into a form body through getQueryString and hands it to invokeApi. invokeApi
 * installs ValidateServerCertificate as the process-wide certificate check and returns either the
 * response text or an exception message. Each XML builder creates a fresh XmlDocument with a UTF-8
 * declaration and returns its serialized text, declaration included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using Tiger.Common;
using System.Xml;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace UnionMallSync.UDN
{
    public class UDNAPI
    {
        private HttpStatusCode m_lastStatusCode; //HTTP状态码
        private string m_strLastStatusDesc; //接口调用成功或失败信息
        public static string isover = "true";
        /// <summary>
        /// 通过http请求api
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static string PostHttp(string url, string body)
        {
            // Plain POST through the proxy setting with a 20-second timeout. Errors are not caught
            // here and propagate to the caller.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "charset=utf-8";
            request.Method = "POST";
            request.Timeout = 20000;
            request.MaximumAutomaticRedirections = 1;
            request.AllowAutoRedirect = true;

            // ContentLength must be the UTF-8 byte count, not the string length: one Chinese
            // character plus two ASCII letters is 3 characters but 5 bytes.
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(body);
            request.ContentLength = buffer.Length;
            request.GetRequestStream().Write(buffer, 0, buffer.Length);
            // GetResponse throws WebException for error HTTP status codes, so only successful
            // responses reach the read below.
            var response = (HttpWebResponse)request.GetResponse();
            var sr = new StreamReader(response.GetResponseStream());
            string strResult = sr.ReadToEnd();
            response.Close();
            sr.Close();
            request.Abort();
            response.Close();
            return (strResult);
        }

        /// <summary>
        /// Posts a form-urlencoded body and reads the response as UTF-8. On any exception it writes
        /// the message to the console and returns ex.Message, so a caller gets error text through
        /// the same string as a real response.
        /// </summary>
        private string invokeApi(string strUrl, string postData)
        {
            try
            {
                // This assigns a static ServicePointManager callback. Once invokeApi has run,
                // every later HTTPS request in the process is checked by
                // ValidateServerCertificate, including those made by PostHttp.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                byte[] data = Encoding.UTF8.GetBytes(postData);
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(strUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Set before GetRequestStream, because the length can no longer be changed once
                // the request stream is open.
                request.ContentLength = data.Length;
                Stream stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string strResponse = reader.ReadToEnd();
                    return strResponse;
                }
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine(ex.Message.ToString());
                return ex.Message.ToString();
            }
        }

        /// <summary>
        /// Pairs keep their list order in the body, e.g. [("a","1"),("b","2")] is sent as
        /// a=1&amp;b=2.
        /// </summary>
        public string posthttps(string url, List<KeyValuePair<string, string>> paras)
        {
            string paraUrlCoded = getQueryString(paras);
            string result = this.invokeApi(url, paraUrlCoded);
            return result;
        }

        /// <summary>
        /// Appends key=value&amp; for each pair and then cuts the final character. Keys and values
        /// are inserted as given, without URL encoding. An empty list leaves content empty, and
        /// Substring(0, -1) then throws ArgumentOutOfRangeException.
        /// </summary>
        private string getQueryString(List<KeyValuePair<string, string>> listpara)
        {
            string content = String.Empty;
            foreach (KeyValuePair<string, string> pair in listpara)
            {
                content += pair.Key + "=" + pair.Value + "&";
            }
            content = content.Substring(0, content.Length - 1);
            return content;
        }

        /// <summary>
        /// Returns the UTF-8 bytes of the given string unchanged, or null if encoding throws.
        /// </summary>
        private byte[] getMultipartData(string querystring)
        {
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                string formdataTemplate = "";
                formdataTemplate += querystring;
                string formitem = formdataTemplate;
                byte[] formitembytes = encoding.GetBytes(formdataTemplate);
                return formitembytes;
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine(ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Accepts a server certificate only when no policy errors are reported. Every other case
        /// logs what it can and returns false, which makes the TLS handshake fail.
        /// </summary>
        public static bool ValidateServerCertificate(
       object sender,
       X509Certificate certificate,
       X509Chain chain,
       SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                Console.WriteLine("证书验证通过:" + sslPolicyErrors);
                return true;
            }

            // Several SslPolicyErrors flags can be set at once, so a mask is tested and one
            // certificate may log both a name mismatch and chain errors.
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                Console.WriteLine("证书名称不匹配:[{0}]", sslPolicyErrors);
            }

            if ((sslPolicyErrors &
              SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                string status = "";
                // Each chain status entry adds one line with its code and description, so the log
                // lists every reason the chain was rejected.
                foreach (var item in chain.ChainStatus)
                {
                    status += "status code=[" + item.Status + "], Status info=[" + item.StatusInformation + "]\n";
                }
                Console.WriteLine("证书链错误:[{0}]", status);
            }

            Console.WriteLine("证书验证失败:[{0}]", sslPolicyErrors);
            return false;
        }

        /// <summary>
        /// Builds a PriceChangeList with one PriceChange for IID. The first two prices use format
        /// f0 and the stock price uses f2, so 299.4 becomes "299" and 88 becomes "88.00".
        /// </summary>
        public string getPriceXml(string IID, decimal curPrice, decimal onlinePrice, decimal instockPrice)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement rootElm = null;
            XmlElement priceChangeElm = null;
            XmlElement orgprodidElm = null;
            XmlElement orgprElm = null;
            XmlElement preferprElm = null;
            XmlElement instockprElm = null;
            XmlNode pi = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(pi);

            rootElm = doc.CreateElement("PriceChangeList");
            priceChangeElm = doc.CreateElement("PriceChange");
            orgprodidElm = doc.CreateElement("Orgprodid");
            orgprodidElm.InnerText = IID;//款号
            orgprElm = doc.CreateElement("Orgpr");
            orgprElm.InnerText = curPrice.ToString("f0"); //吊牌价
            preferprElm = doc.CreateElement("Preferpr");
            preferprElm.InnerText = onlinePrice.ToString("f0") ;
            instockprElm = doc.CreateElement("Instockpr");
            instockprElm.InnerText = instockPrice.ToString("f2");
            priceChangeElm.AppendChild(orgprodidElm);
            priceChangeElm.AppendChild(orgprElm);
            priceChangeElm.AppendChild(preferprElm);
            priceChangeElm.AppendChild(instockprElm);
            rootElm.AppendChild(priceChangeElm);
            doc.AppendChild(rootElm);

            // InnerXml of the document includes the declaration, so the result starts with the xml
            // header followed by PriceChangeList.
            return doc.InnerXml;
        }

        /// <summary>
        /// Builds a ProductStatusList with one ProductStatus holding IID as Orgprodid and the
        /// status string as Sts, passed through unchecked.
        /// </summary>
        public string getStyleStatusXml(string IID, string status)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement rootElm = null;
            XmlElement productStatusElm = null;
            XmlElement orgprodidElm = null;
            XmlElement statusElm = null;
            XmlNode pi = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(pi);

            rootElm = doc.CreateElement("ProductStatusList");
            productStatusElm = doc.CreateElement("ProductStatus");
            orgprodidElm = doc.CreateElement("Orgprodid");
            orgprodidElm.InnerText = IID;
            statusElm = doc.CreateElement("Sts");
            statusElm.InnerText = status;
            productStatusElm.AppendChild(orgprodidElm);
            productStatusElm.AppendChild(statusElm);
            rootElm.AppendChild(productStatusElm);
            doc.AppendChild(rootElm);

            return doc.InnerXml;
        }

        /// <summary>
        /// Produces the same ProductStatusList/ProductStatus/Orgprodid/Sts document as
        /// getStyleStatusXml for the same arguments.
        /// </summary>
        public string getProductQueryXml(string IID, string status)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement rootElm = null;
            XmlElement productStatusElm = null;
            XmlElement orgprodidElm = null;
            XmlElement statusElm = null;
            XmlNode pi = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(pi);

            rootElm = doc.CreateElement("ProductStatusList");
            productStatusElm = doc.CreateElement("ProductStatus");
            orgprodidElm = doc.CreateElement("Orgprodid");
            orgprodidElm.InnerText = IID;
            statusElm = doc.CreateElement("Sts");
            statusElm.InnerText = status;
            productStatusElm.AppendChild(orgprodidElm);
            productStatusElm.AppendChild(statusElm);
            rootElm.AppendChild(productStatusElm);
            doc.AppendChild(rootElm);

            return doc.InnerXml;
        }

        public string getStyleXml(string styleID, string colorID = "")
        {
            string errMsg = string.Empty;
            return errMsg;
        }
    }
}
