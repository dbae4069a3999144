/*
 * Calls an HTTP service with form posts signed by HMAC-MD5 and checks the signature on each reply.
 * postData joins the configured host and a method path, has getPostData serialize and sign the
 * request under the Pid and key chosen by the constructor, and sends it through CURL.postEasy. It
 * then passes the reply to getResultJson, which returns the Result field only when ErrorCode is
 * "0" and the reply's signature matches. The two static properties pick which credential pair is
 * used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Web;
using UnionMallBll;
using Tiger.Common;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.OKBUYSOP
{
    public class OKBUYSOPApi
    {
        private static OKBUYSOPApi instance = null;
        /// <summary>
        /// Each read clears and rebuilds the object inside the lock, so it carries whatever
        /// credentials the parameterless constructor reads from OKBUYSOPSetting at that moment.
        /// </summary>
        public static OKBUYSOPApi Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new OKBUYSOPApi();
                    }
                    return instance;
                }
            }
        }


        private static OKBUYSOPApi instance1 = null;
        /// <summary>
        /// Same pattern as Instance, but built through the string overload so the TELDATIX
        /// credentials are used.
        /// </summary>
        public static OKBUYSOPApi InstanceTELDATIX
        {
            get
            {
                lock(padlock2)
                {
                    instance1 = null;
                    if(instance1 == null)
                    {
                        instance1 = new OKBUYSOPApi("");
                    }
                    return instance1;
                }
            }
        }

        private static readonly object padlock = new object();
        private static readonly object padlock2 = new object();

        private string _Pid = "";
        private string _Sign_key = "";

        public OKBUYSOPApi()
        {
            _Pid = OKBUYSOPSetting.GIOPid;
            _Sign_key = OKBUYSOPSetting.GIOSign_key;
        }

        /// <summary>
        /// The argument's value is never read; passing any string only selects this overload and
        /// its credential pair.
        /// </summary>
        public OKBUYSOPApi(string TELDATIX)
        {
            _Pid = OKBUYSOPSetting.TELDATIXPid;
            _Sign_key = OKBUYSOPSetting.TELDATIXSign_key;
        }

        /// <summary>
        /// When getResultJson yields "[]", the reply is read again. If ErrorCode is non-zero, or
        /// the signature over a genuinely empty Result checks out, the whole reply is returned
        /// re-indented by JObject so the caller can see the error fields. A bad signature with
        /// ErrorCode "0" still returns "[]".
        /// </summary>
        public string postData(string type,object input)
        {
            var host = OKBUYSOPSetting.Host;
            string url = host + type;
            string data = getPostData(input);
            string recvJson = CURL.postEasy(url, data);
            // Parsing here throws on any reply that is not a JSON object, before any signature
            // check.
            string recvJson1 = ((System.Object)JObject.Parse(recvJson)).ToString();
            string result = getResultJson(recvJson);
            if (result == "[]")
            {
                Dictionary<string, string> json = (new JavaScriptSerializer()).Deserialize<Dictionary<string, string>>(recvJson);
                if (json["ErrorCode"] != "0"
                    || Encrypt.getHMAC("SignDate=" + json["SignDate"] + ",Result=" + json["Result"], _Sign_key) == json["Sign"])
                {
                    result = recvJson1;
                }
            }
                       
            return result;
        }

        /// <summary>
        /// Example: ErrorCode "3" replaces Result with "[]" before signing, so the HMAC covers
        /// "SignDate=&lt;date&gt;,Result=[]" and matches only if the server signed that text. A
        /// missing ErrorCode, SignDate, Result or Sign key throws from the dictionary indexer.
        /// </summary>
        public string getResultJson(string recvJson)
        {
            Dictionary<string, string> json = (new JavaScriptSerializer()).Deserialize<Dictionary<string, string>>(recvJson);

            if (json["ErrorCode"] != "0")
            {
                json["Result"] = "[]";
            }

            String sCode = "SignDate=" + json["SignDate"] + ",Result=" + json["Result"];


            string sign = Encrypt.getHMAC(sCode, _Sign_key);

            // The comparison is ordinal and case-sensitive, so Sign must be lowercase hex like
            // getHMAC's output.
            if (sign != json["Sign"])
            {
                json["Result"] = "[]";
            }
            return json["Result"];
        }

        /// <summary>
        /// Signs "SignDate=...,Request=&lt;JSON of param&gt;" and returns a form body of SignDate,
        /// UserId, Request and Sign, each key and value URL-encoded (a space becomes "+").
        /// </summary>
        public string getPostData(object param)
        {
            // Local time to the second; this one string feeds both the signed text and the
            // SignDate field, so they always agree.
            String sSignDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");//时间为：yyyy-MM-dd HH:mm:ss  
            string sRequest = (new JavaScriptSerializer()).Serialize(param);
            String sCode = "SignDate=" + sSignDate + ",Request=" + sRequest;
            String sign = Encrypt.getHMAC(sCode, _Sign_key);
            var dict = new Dictionary<string, string>();
            dict.Add("SignDate", sSignDate);
            dict.Add("UserId", _Pid);
            dict.Add("Request", sRequest);
            dict.Add("Sign", sign);

            var data = "";
            foreach (KeyValuePair<string, string> item in dict)
            {
                var key = HttpUtility.UrlEncode(item.Key);
                var val = HttpUtility.UrlEncode(item.Value);
                var tmp = key + "=" + val;
                data = data + tmp + "&";
            }

            // Drops the single trailing separator left by the loop.
            data = data.TrimEnd(new char[] { '&' }); //得到post参数:SignDate、UserId、Request、Sign  
            return data;
        }


        /// <summary>
        /// Helpers that hash UTF-8 text and render the bytes as lowercase hexadecimal.
        /// </summary>
        private class Encrypt
        {
            //HMAC  
            public static string getHMAC(String data, String key)
            {
                // MD5 yields 16 bytes, so the result is 32 hex characters.
                HMACMD5 hmac = new HMACMD5();
                hmac.Key = Encoding.UTF8.GetBytes(key);
                byte[] buff = hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
                String sHMAC = byteToString(buff);//转换为16进制字符串  
                return sHMAC;
            }

            /// <summary>
            /// Example: bytes {10, 255} become "0aff"; "x2" pads each byte to two lowercase digits.
            /// </summary>
            public static string byteToString(Byte[] buff)
            {
                String sbinary = "";
                for (int i = 0; i < buff.Length; i++)
                {
                    sbinary += buff[i].ToString("x2"); // hex format  
                }
                return sbinary;
            }

            //md5  
            public static string getMD5(string sDataIn)
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] bytValue, bytHash;

                bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
                bytHash = md5.ComputeHash(bytValue);
                md5.Clear();

                string sTemp = "";

                for (int i = 0; i < bytHash.Length; i++)
                {
                    // "X" drops the leading zero, so PadLeft restores it: byte 10 becomes "A",
                    // then "0A", and the final ToLower gives "0a", the same format as
                    // byteToString.
                    sTemp += bytHash[i].ToString("X").PadLeft(2, '0');
                }

                return sTemp.ToLower();
            }


        }//Encrypt类  

        /// <summary>
        /// Two ways to POST a URL-encoded form body and read the reply as UTF-8 text.
        /// </summary>
        private class CURL
        {

            //CURL  POST提交  
            public static string post(string url, string data)
            {

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = data.Length;

                Stream stream = req.GetRequestStream();
                StreamWriter swrite = new StreamWriter(stream, System.Text.Encoding.GetEncoding("utf-8"));
                swrite.Write(data);
                swrite.Close();

                // GetResponse throws WebException for a non-success status, so error bodies do not
                // come back through this return.
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                Stream responseStream = rsp.GetResponseStream();
                StreamReader sRead = new StreamReader(responseStream, System.Text.Encoding.GetEncoding("utf-8"));
                string postContent = sRead.ReadToEnd();
                sRead.Close();
                responseStream.Close();

                return postContent;

            }


            /// <summary>
            /// postData sends through this method; UploadData likewise throws WebException on a
            /// non-success status.
            /// </summary>
            public static string postEasy(string url, string data)
            {
                WebClient client = new WebClient();
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                Byte[] postData = Encoding.UTF8.GetBytes(data);
                Byte[] responseData = client.UploadData(url, "POST", postData);

                return Encoding.UTF8.GetString(responseData);
            }




        }//CURL类  






    }
}
