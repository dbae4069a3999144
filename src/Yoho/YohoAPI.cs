/*
 * Two static helpers. GetMD5 returns the lowercase hex MD5 digest of a string's UTF-8 bytes.
 * getPageSource performs a GET and returns the body, or null on any failure.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Web;
using System.Net;

namespace UnionMallSync.Yoho
{
	public class YohoAPI
    {
        public static string GetMD5(string sDataIn)
        {
            MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();
            byte[] inputBye;
            byte[] outputBye;
            inputBye = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            outputBye = m5.ComputeHash(inputBye);
            m5.Clear();
            string sDataOut = "";
            for (int i = 0; i < outputBye.Length; i++)
            {
                // ToString("x") gives one or two hex digits and PadLeft keeps every byte at two,
                // so 0x0A becomes "0a" and the digest is always 32 characters.
                sDataOut += outputBye[i].ToString("x").PadLeft(2, '0');
            }
            return sDataOut;
        }
        public static string getPageSource(string targeturl)
        {
            try
            {
                HttpWebRequest targetreq = (HttpWebRequest)WebRequest.Create(targeturl);
                targetreq.Method = "GET";
                targetreq.ContentType = "application/x-www-form-urlencoded";
                targetreq.KeepAlive = true;
                targetreq.Referer = targeturl;
                // This is a process-wide ServicePointManager setting, so it also affects every
                // later request in the application.
                ServicePointManager.Expect100Continue = false;
                HttpWebResponse targetres = (HttpWebResponse)targetreq.GetResponse();
                Stream targetstream = targetres.GetResponseStream();
                // The body is always decoded as UTF-8, whatever charset the response declares.
                string targetstr = new StreamReader(targetstream, Encoding.GetEncoding("utf-8")).ReadToEnd();
                targetres.Close();
                return targetstr;
            }
            catch
            {
                // Any exception, including a WebException from GetResponse on an error status,
                // yields null, which callers must check.
                return null;
            }
        }
    }
}
