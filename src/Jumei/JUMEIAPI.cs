/*
 * Sends signed GET requests to a remote HTTP API. GetUrlApi builds the query from a key-sorted
 * parameter list, adds the configured client_id and client_key, and signs it with an uppercase MD5
 * hex digest from GetMD5. invokeApi downloads a URL's body and pulls out an embedded JSON object
 * when one is present. Settings come from JUMEISetting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using Tiger.Common;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace UnionMallSync.Jumei
{
    public class JUMEIAPI
    {
        #region 单例模式

        private static JUMEIAPI instance = null;
        private static JUMEIAPI instance1 = null;
        private static readonly object padlock = new object();

        public static JUMEIAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new JUMEIAPI();
                    }
                    return instance;
                }
            }
        }

        #endregion
        

        /// <summary>
        /// md5加密函数
        /// </summary>
        /// <param name="sDataIn"></param>
        /// <returns></returns>
        public static string GetMD5(string sDataIn)
        {
            // Hashes the UTF-8 bytes and writes each byte as two hex digits, padding single
            // digits, then uppercases the result, giving 32 characters; byte 0x0A becomes "a",
            // then "0a", then "0A".
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytValue, bytHash;
            bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            bytHash = md5.ComputeHash(bytValue);
            md5.Clear();
            string sTemp = "";
            for (int i = 0; i < bytHash.Length; i++)
            {
                sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
            }
            return sTemp.ToUpper();
        }


        public bool invokeApi(string strUrl, ref string output)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(strUrl);
            req.Method = "GET";
            req.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            req.KeepAlive = true;
            req.Referer = strUrl;
            // This is a process-wide setting, so it also applies to every later request made by
            // the program.
            ServicePointManager.Expect100Continue = false;
            //一旦HTTP响应返回，Request(用Create方法创建的)对象就被赋与一个WebResponse对象，作为响应报文头包含在里面。
            HttpWebResponse res = (HttpWebResponse)req.GetResponse();
            //ResponseStream被赋于WebResponse对象里的数据
            Stream ResponseStream = res.GetResponseStream();
            //StreamReader是方便我们读Stream对象的，UTF-8是中文编码。
            string str = new StreamReader(ResponseStream, Encoding.GetEncoding("utf-8")).ReadToEnd();
            res.Close();
            output = str;
            output = output.Replace("\n", "");
            output = output.Replace("\r", "");
            output = output.Replace("\\", "");
            // Newlines, carriage returns and every backslash are removed before this match. The
            // lazy match takes the text from the first "={" up to the first "}" directly followed
            // by ";", so var d={"a":1}; yields {"a":1}. With no match the cleaned body is returned
            // whole. Exceptions from GetResponse propagate; otherwise the method returns true.
            Regex r = new Regex("=(?<json>{.*?});");
            Match m = r.Match(output);
            if (m.Success)
            {
                output = m.Groups["json"].Value;
            }
            return true;
        }

        public string GetUrlApi(string mothod, SortedList<string, string> list)
        {
            string urlapi = JUMEISetting.Urlorder + mothod + "?";
            string client_id = JUMEISetting.Client_ID;
            string client_key = JUMEISetting.Client_Key;
            string sign_key = JUMEISetting.sign;
            string timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            string combine = "";
            if (list == null)
                list = new SortedList<string, string>();
            // These two keys are added to the caller's list in place; values the caller already
            // supplied are kept.
            if (!list.ContainsKey("client_key"))
                list.Add("client_key", client_key);
            if (!list.ContainsKey("client_id"))
                list.Add("client_id", client_id);
            // SortedList keeps its keys in order, so the signed text and the query follow the same
            // order. For {b:2, a:1} the signed text is "a1b2client_id…client_key…", with sign_key
            // on both sides, and the query is a=1&b=2&client_id=…&client_key=….
            for (int i = 0; i < list.Count; i++)
            {
                combine = combine + list.Keys[i] + list.Values[i];
                urlapi = urlapi + list.Keys[i] + "=" + list.Values[i] + "&";
            }
            urlapi = urlapi.Substring(0,urlapi.Length-1);
            string sign = GetMD5(sign_key + combine + sign_key);


            string URLAPI = urlapi + "&sign=" + sign;
            return URLAPI;


        }
    }

    public class paramitem
    {
        public string key = "";
        public string valu = "";

    }
}
