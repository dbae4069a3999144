/*
 * Builds signed GET requests for a remote API and returns the parsed reply. A caller passes its
 * own parameters and a method name to Upload through the shared Instance. Upload appends the
 * common fields and sorts every field by key. It signs them with GetMD5 over the secret followed
 * by each key and value, sends the URL through getPageSource, and unwraps the method's response
 * object. Upload changes the list it is given, so a caller that reuses a list must clear it first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.YouGou
{
    public class YouGouAPI
    {
        private static YouGouAPI instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Creates the single shared object on first use. The lock is taken on every read, so two
        /// first callers cannot create two objects.
        /// </summary>
        public static YouGouAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new YouGouAPI();
                    }
                    return instance;
                }
            }
        }

        public err Upload(List<FormField> param, string method)
        {
            var result = new err();
            string sSecret = string.Empty;
            string sTocken = string.Empty;
            string sUrl = string.Empty;
            string returnStr = string.Empty;
            string paraStr = string.Empty;
            // These six fields go into the caller's own list, so after the call that list holds
            // them too, in sorted order.
            param.Add(new FormField("method", method));
            param.Add(new FormField("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            param.Add(new FormField("app_key", YouGouSetting.APP_KEY));
            param.Add(new FormField("sign_method", "md5"));
            param.Add(new FormField("app_version", "1.0"));
            param.Add(new FormField("format", "json"));
            // Sorting by key with string.CompareTo makes the signed text and the query string list
            // the fields in the same order.
            param.Sort(delegate(FormField x, FormField y) { return x.getKey().CompareTo(y.getKey()); });
            sSecret = YouGouSetting.APP_SERCET;
            foreach (var item in param)
            {
                // Example: secret S with fields a=1 and b=2 gives the signed text "Sa1b2" and the
                // query part "&a=1&b=2".
                sSecret += item.getKey() + item.getValue();
                paraStr += "&" + item.getKey() + "=" + item.getValue();
            }
            sTocken = GetMD5(sSecret);
            // The URL is the base Url, then "?sign=" and the hash, then each "&key=value" pair.
            sUrl = YouGouSetting.Url + "?sign=" + sTocken + paraStr;

            returnStr = getPageSource(sUrl);
            if (returnStr == null)
            {
                result.IsError = true;
                result.ReturnStr = "请求失败";
                return result;
            }

            // The reply holds its payload under the method name with dots turned into underscores
            // plus "_response". For "yougou.inventory.query" that key is
            // "yougou_inventory_query_response".
            JObject o = (JObject)JObject.Parse(returnStr)[method.Replace(".", "_") + "_response"];

            // The error state comes from the payload's code through Tools.Analysis and
            // YouGouTools.GetErrMsg. ReturnStr is then set to the payload JSON so callers can
            // parse it.
            result = YouGouTools.Instance.GetErrMsg(Tools.Instance.Analysis(o["code"].ToString()));
            result.ReturnStr = o.ToString();

            return result;
        }

        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as 32 lower-case hex characters. ToString("x") drops
        /// a leading zero and PadLeft puts it back, so byte 0x0A gives "a" and then "0a".
        /// </summary>
        public static string GetMD5(string sDataIn)
        {
            MD5CryptoServiceProvider oMD5Hasher = new MD5CryptoServiceProvider();
            byte[] bytValue, bytHash;

            bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            bytHash = oMD5Hasher.ComputeHash(bytValue);
            oMD5Hasher.Clear();
            string sHexHash = "";
            for (int i = 0; i < bytHash.Length; i++)
            {
                sHexHash += bytHash[i].ToString("x").PadLeft(2, '0');
            }
            return sHexHash;
        }

        /// <summary>
        /// Sends a GET to the full URL and returns the whole body read as UTF-8, or null on any
        /// exception.
        /// </summary>
        public static string getPageSource(string targeturl)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(targeturl);

                request.Method = "GET";
                request.ContentType = "application/x-www-form-urlencoded";
                request.KeepAlive = true;
                request.Referer = targeturl;
                // ServicePointManager.Expect100Continue is static, so this applies to every later
                // request in the process.
                System.Net.ServicePointManager.Expect100Continue = false; // 解决(417) 错误
                HttpWebResponse responseStream = (HttpWebResponse)request.GetResponse();
                Stream stream = responseStream.GetResponseStream();
                string result = new StreamReader(stream, Encoding.GetEncoding("utf-8")).ReadToEnd();
                responseStream.Close();
                return result;
            }
            catch (Exception)
            {
                // Any network or HTTP failure gives null, and Upload then reports an error.
                return null;
            }
        }
    }
}
