/*
 * Calls the JD open platform router. Credentials come from UMProductBLL by site key.
 * MakeRequestByGet signs the method name, JSON parameters and timestamp with an MD5 digest, sends
 * a GET with up to three attempts and trims the reply. JingDongRequest parses that reply and digs
 * out the jos_result_dto object. Method names containing .VC. or .VSS. switch from the JDSOP to
 * the JDVC credential set. The other members only build URLs and do not send them: a signed call
 * URL from JDFLASHSetting values, plus OAuth authorize, token and refresh URLs. invokeApi sends a
 * given URL and can apply the same trimming.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using System.Security.Cryptography;
using System.Net.Security;

namespace UnionMallSync.JDFLASH
{
    public partial class JDFLASHAPI
    {
        #region 授权参数
        /// <summary>
        /// 获取京东授权所需的参数
        /// </summary>
        /// <returns></returns>
        public static string GetAPIKey(string site = "JDSOP")
        {
            // Reads the app key for the given site key from the business layer on each call;
            // nothing is cached here, so each attempt in MakeRequestByGet looks it up again.
            return UnionMallBll.UMProductBLL.Instance.JDSOP_GetAPIKey(site);
        }

        /// <summary>
        /// 获取京东授权所需的参数
        /// </summary>
        /// <returns></returns>
        public static string GetAPISecret(string site = "JDSOP")
        {
            // Same lookup as GetAPIKey, for the secret that both opens and closes the signed
            // string in MakeRequestByGet.
            return UnionMallBll.UMProductBLL.Instance.JDSOP_GetAPISecret(site);
        }

        /// <summary>
        /// 获取京东授权所需的参数
        /// </summary>
        /// <returns></returns>
        public static string GetAPIToken(string site = "JDSOP")
        {
            // Same lookup for the access token, which goes both into the signed string and into
            // the access_token query value.
            return UnionMallBll.UMProductBLL.Instance.JDSOP_GetAPIToken(site);
        }

        #endregion


        #region 请求

        private static int _timeout = 100000;
        /// <summary>
        /// Ends with '?', so MakeRequestByGet appends the query pairs directly with no separator of
        /// its own.
        /// </summary>
        private static string url = "https://api.jd.com/routerjson?";
        private static string sdkUrl = "https://api.jd.com/routerjson";
        /// <summary>
        /// 检验结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts a server certificate only when no SSL policy errors were reported;
            // MakeRequestByGet installs this as the process-wide validation callback.
            return errors == SslPolicyErrors.None;
        }

        /// <summary>京东请求
        /// 
        /// </summary>
        /// <param name="method"></param>
        /// <param name="paramJson"></param>
        /// <returns></returns>
        public static JObject JingDongRequest(string method, string paramJson)
        {
            // When all attempts failed, the returned text is an exception message, and
            // JObject.Parse throws on it.
            string request = MakeRequestByGet(method, paramJson);
            JObject json = JObject.Parse(request);
            // The payload sits in a property named after the method, with dots turned to
            // underscores, plus _responce; e.g. a.b.c gives a_b_c_responce. If that property is
            // missing, the next line indexes a null value and throws; a missing jos_result_dto
            // just yields null.
            string nameNode = method.Replace(".", "_") + "_responce";
            JObject l_validate_otc_resp = (JObject)json[nameNode];
            JObject jos_result_dto = (JObject)l_validate_otc_resp["jos_result_dto"];
            return jos_result_dto;
        }



        /// <summary>
        /// 获取调用api的url
        /// </summary>
        /// <param name="mehtodName"></param>
        /// <param name="paramJson"></param>
        /// <returns></returns>
        public static string MakeRequestByGet(string mehtodName, string paramJson)
        {
            // Ends as either the trimmed reply or, after three failed attempts, the last
            // exception's message; both come back as plain strings.
            string result = string.Empty;
            bool success = false;
            int i = 0;
            do
            {
                try
                {
                    string URL = url;
                    // Timestamp and credentials are read again on every attempt, so a retry gets a
                    // fresh timestamp and any credentials changed in between.
                    string timestamp = GetTimeStamp();
                    String token = GetAPIToken("JDSOP");
                    String client_secret = GetAPISecret("JDSOP");
                    String client_id = GetAPIKey("JDSOP");
                    // ToUpper makes the test case-insensitive: a method such as x.vc.y or x.VSS.y
                    // is signed and sent with the JDVC key, secret and token instead.
                    if (mehtodName.ToUpper().Contains(".VC.") || mehtodName.ToUpper().Contains(".VSS."))
                    {
                        token = GetAPIToken("JDVC");
                        client_secret = GetAPISecret("JDVC");
                        client_id = GetAPIKey("JDVC");
                    }
                    string v = "2.0";

                    // The signed string is the secret, then each parameter name followed directly
                    // by its value in alphabetical name order (360buy_param_json, access_token,
                    // app_key, format, method, timestamp, v), then the secret again. The version
                    // is written in as the literal v2.0, so it matches only while v is 2.0.
                    string sign = GetMD5(//签名请求，参数顺序不能变
                                        client_secret + "360buy_param_json" + paramJson + "access_token" + token + "app_key" + client_id
                                        + "formatjsonmethod" + mehtodName + "timestamp" + timestamp + "v2.0" + client_secret);

                    // The query carries the same values as the signed string; paramJson and the
                    // timestamp are appended as they are.
                    String strUrl = URL + "app_key=" + client_id
                                            + "&access_token=" + token
                                            + "&sign=" + sign
                                            + "&format=json"
                                            + "&timestamp=" + timestamp
                                            + "&v=" + v
                                            + "&method=" + mehtodName
                                            + "&360buy_param_json=" + paramJson;

                    #region 请求url,得到需要的数据，保存成xml格式并写出
                    HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                    // This assigns a static ServicePointManager callback, so it applies to every
                    // later HTTPS request in the process, not only this one.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);

                    HttpWebRequest.Method = "GET";
                    HttpWebRequest.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                    HttpWebRequest.KeepAlive = true;
                    // Also process-wide: turns off the Expect: 100-continue handshake for later
                    // requests.
                    ServicePointManager.Expect100Continue = false;
                    HttpWebResponse HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();
                    Stream Stream = HttpWebResponse.GetResponseStream();
                    // Reads the whole body as UTF-8 before the response is closed.
                    result = new StreamReader(Stream, System.Text.Encoding.GetEncoding("utf-8")).ReadToEnd();      // 取得请求内容
                    HttpWebResponse.Close();

                    //每个请求返回值的json串都包裹在一个集合壳里，需将其取出来
                    //清除换行符  
                    result = result.Replace("\n", "");
                    result = result.Replace("\r", "");
                    // Every space is stripped, including any inside JSON string values, before the
                    // pattern match below.
                    result = result.Replace(" ", "");

                    //补上完整的头部标签  
                    Regex r = new Regex("=(?<json>{.*?});");
                    // If the text has an '=' followed by '{', the lazy group keeps the shortest
                    // {...} run that ends just before a ';', which unwraps an assignment-style
                    // wrapper; with no match, the whole trimmed body is kept.
                    Match mc = r.Match(result);
                    if (mc.Success)
                    {
                        result = mc.Groups["json"].Value;
                    }
                    #endregion
                    // Reached only without an exception; a non-success HTTP status makes
                    // GetResponse throw a WebException, which counts as a failed attempt.
                    success = true;
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                    i++;
                }
            }
            while (!success && i < 3);

            return result;
        }

        /// <summary>
        /// 生成md5加密秘钥
        /// </summary>
        /// <param name="sDataIn"></param>
        /// <returns></returns>
        public static string GetMD5(String sDataIn)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytValue, bytHash;
            bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            bytHash = md5.ComputeHash(bytValue);
            md5.Clear();
            string sTemp = "";
            for (int i = 0; i < bytHash.Length; i++)
            {
                // Each byte becomes two lowercase hex digits (10 becomes 0a after padding), giving
                // 32 characters that are then upper-cased.
                sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
            }
            return sTemp.ToUpper();
        }

        #region json转对象

        /// <summary>
        /// json转对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public static T JsonToObject<T>(string jsonText)
        {
            System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
            // The text is encoded as UTF-8 because the serializer reads from a byte stream.
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonText));
            T t = (T)serializer.ReadObject(stream);
            stream.Dispose();
            return t;
        }

        #endregion

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            // Local time at second precision, with a space between date and time; one value goes
            // into both the sign and the URL, so it is taken once per request.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Sends strUrl as a GET and always returns true; failures surface as exceptions from
        /// GetResponse, not as a false result.
        /// </summary>
        public bool invokeApi(string strUrl, ref string outputXML, bool pureJson)
        {
            HttpWebRequest Myrq = (HttpWebRequest)WebRequest.Create(strUrl);

            Myrq.Method = "GET";
            Myrq.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            Myrq.KeepAlive = true;
            Myrq.Referer = strUrl;
            ServicePointManager.Expect100Continue = false;
            HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse();
            Stream myStream = myrp.GetResponseStream();
            String strResult = new StreamReader(myStream, System.Text.Encoding.GetEncoding("utf-8")).ReadToEnd();// 取得请求内容
            myrp.Close();
            outputXML = strResult;
            // With pureJson, the reply gets the same trimming as in MakeRequestByGet plus removal
            // of every backslash, which also removes escape characters inside JSON strings.
            if (pureJson)
            {
                //清除换行符  
                outputXML = outputXML.Replace("\n", "");
                outputXML = outputXML.Replace("\r", "");
                outputXML = outputXML.Replace(" ", "");
                outputXML = outputXML.Replace("\\", "");
                //补上完整的头部标签  
                Regex r = new Regex("=(?<json>{.*?});");
                Match mc = r.Match(outputXML);
                if (mc.Success)
                {
                    outputXML = mc.Groups["json"].Value;
                }
            }
            return true;
        }

        /// <summary>
        /// 生成url
        /// </summary>
        /// <returns></returns>
        public string GetUrlApi2(string mothod, string param_json)
        {
            // Builds the same signed URL as MakeRequestByGet, but from JDFLASHSetting values, and
            // returns it without sending.
            string url = JDFLASHSetting.Url;

            string timestamp = GetTimeStamp();

            String token = JDFLASHSetting.token;
            String client_secret = JDFLASHSetting.client_secret;
            String client_id = JDFLASHSetting.client_id;
            // The sign below has v2.0 written in, so this version must stay 2.0 for the sign to
            // match the v value sent.
            string v = JDFLASHSetting.Versions.V2.Number;

            string sign = GetMD5(//签名请求，参数顺序不能变
                                client_secret + "360buy_param_json" + param_json + "access_token" + token + "app_key" + client_id
                                + "formatjsonmethod" + mothod + "timestamp" + timestamp + "v2.0" + client_secret);

            String strUrl = url + "app_key=" + client_id
                                    + "&access_token=" + token
                                    + "&sign=" + sign
                                    + "&format=json"
                                    + "&timestamp=" + timestamp
                                    + "&v=" + v
                                    + "&method=" + mothod
                                    + "&360buy_param_json=" + param_json;
            return strUrl;
        }

        /// <summary>
        /// 刷新凭证
        /// </summary>
        /// <returns></returns>
        public static string CrefeRefreshURL()
        {
            // Builds an OAuth refresh URL from the JDVC settings, passing JDVC_token as the
            // refresh_token value; nothing is sent here.
            string url = "https://auth.360buy.com/oauth/token?client_id=" + JDFLASHSetting.JDVC_client_id
                                                + "&client_secret=" + JDFLASHSetting.JDVC_client_secret
                                                + "&grant_type=refresh_token&refresh_token=" + JDFLASHSetting.JDVC_token;
            return url;
        }

        /// <summary>
        /// 生成 获取凭证的url
        /// </summary>
        /// <returns></returns>
        public static string GetCreate_Token_code()
        {
            string client_secret = JDFLASHSetting.JDVC_client_secret;
            string client_id = JDFLASHSetting.JDVC_client_id;

            // Authorization URL a user opens to obtain a code, which is then delivered to the
            // fixed redirect_uri.
            string strUrl = "https://auth.360buy.com/oauth/authorize?response_type=code&client_id="
                         + client_id + "&redirect_uri=http://www.shop.example/CN/zh-CN/";
            return strUrl;
        }


        /// <summary>
        /// 根据授权界面的code 获取 访问令牌
        /// </summary>
        /// <returns></returns>
        public static string GetCreate_Token()
        {
            string code = "YOUR_AUTH_CODE";
            //改接口中有两个参数code和client_secret,需要在调用接口前输入生成code的授权页中得到的申请应用时分配的AppSecret
            string client_secret = JDFLASHSetting.JDVC_client_secret;
            string client_id = JDFLASHSetting.JDVC_client_id;

            // Under OAuth, the redirect_uri must equal the one used in GetCreate_Token_code; the
            // URL is returned for the caller to send.
            string strUrl = "https://auth.360buy.com/oauth/token?grant_type=authorization_code&client_id="
                        + client_id + "&redirect_uri=http://www.shop.example/CN/zh-CN/&code="
                        + code + "&client_secret=" + client_secret;
            return strUrl;
        }
        #endregion
    }
}
