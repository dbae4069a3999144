/*
 * Wraps a merchant open API. Each public method fills a dictionary with a "type" and its own
 * fields. APIDoPoat adds the client id, access token, timestamp, data type and version; CreateSign
 * hashes the sorted key-value text, framed by the client secret, with MD5; DoPost sends it all as
 * a JSON body. Reply text becomes a Response (raw JSON, error fields, mail title) or a list of
 * Order or pddRefundOrder. Several methods retry with pauses and call RefreshToken when a reply
 * holds error code 20000, 1000000 or the token-expired text; new tokens go into PDDSetting, where
 * the next APIDoPoat reads them. Most failures are logged, described in the shared errRsp field
 * and mailed through Tools.Instance.ErrSendMail.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Net;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

using UnionMallEntity;
using UnionMallBll;

namespace UnionMallSync.PDD
{
    /// <summary>
    /// All per-request data lives in locals except errRsp, which most public methods replace with a
    /// new Response at the start and return at the end. Token and account values come from
    /// PDDSetting, so any instance signs with the same credentials.
    /// </summary>
    public class PDDAPI : Handler
    {


        /// <summary>
        /// Created on the first read of Instance. padlock is taken on every read, not only the
        /// first, so two threads starting at the same moment cannot build two objects.
        /// </summary>
        private static PDDAPI instance = null;
        private static readonly object padlock = new object();

        #region 实例
        public static PDDAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new PDDAPI();
                    }
                    return instance;
                }
            }
        }
        #endregion

        private const string page_size = "100";

        /// <summary>
        /// Most methods reassign this at entry. Their failure branches fill ErrMsg, ErrCode,
        /// Parameter, IsError and MailTitle, then hand the same object to ErrSendMail and return
        /// it, so the caller receives exactly what was mailed.
        /// </summary>
        private Response errRsp;//增加程序执行方法和参数，用邮件统一发出

        #region 静态工具
        /// <summary>
        /// Hashes the UTF-8 bytes of the input with MD5 and returns the 16-byte digest as 32
        /// uppercase hex characters. Each byte is printed in lowercase hex and padded to two digits
        /// before the whole string is upper-cased.
        /// </summary>
        public static string GetMD5(string sDataIn)
        {
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            byte[] bytValue, bytHash;
            bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            bytHash = MD5.ComputeHash(bytValue);
            MD5.Clear();

            string sTemp = "";
            for (int i = 0; i < bytHash.Length; i++)
            {
                // Without PadLeft, a byte below 16 would print as one digit: 0x0A prints as "a",
                // is padded to "0a" and ends as "0A". Without the padding, the hash would be
                // shorter than 32 characters and would not match.
                sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
            }
            return sTemp.ToUpper();
        }


        /// <summary>
        /// Returns whole seconds since 1970-01-01 UTC, truncated by the cast, so 90.9 elapsed
        /// seconds give "90". The current time is converted to UTC before subtracting, so the local
        /// time zone does not shift the result.
        /// </summary>
        public static string GetTimeStamp()
        {
            long ts = 0;
            System.DateTime start = new System.DateTime(1970, 1, 1);
            System.TimeSpan diff = System.DateTime.Now.ToUniversalTime() - start;
            ts = (long)diff.TotalSeconds;//取得秒  

            return ts.ToString();

        }

        //根据拼多多的规则创建签名
        // 所有请求参数按照字母先后顺序排列
        // 把所有参数名和参数值串在一起
        // 把appsecret夹在字符串的两端
        // 使用MD5加密，转化成16进制（hex）
        private string CreateUrl(IDictionary<string, string> para)
        {
            // Changes the caller's dictionary in place: mall_id and data_type are forced to the
            // PDDSetting values and timestamp to the current time, whether or not they were
            // already present. DoGet later builds its URL from this same dictionary, so the query
            // string carries exactly the values that were signed.
            if (!para.Keys.Contains("mall_id"))
                para.Add("mall_id", PDDSetting.mall_id);
            else
                para["mall_id"] = PDDSetting.mall_id;

            if (!para.Keys.Contains("data_type"))
                para.Add("data_type", PDDSetting.Date_type);
            else
                para["data_type"] = PDDSetting.Date_type;

            {
                // The timestamp is replaced on every call, so a dictionary signed a second time
                // gets a fresh time rather than the one from its first use.
                if (!para.Keys.Contains("timestamp"))
                    para.Add("timestamp", GetTimeStamp());
                else
                    para["timestamp"] = GetTimeStamp();
            }




            List<string> paramsList = new List<string>();
            string resultStr;
            foreach (KeyValuePair<string, string> de in para)
            {
                // Each key is joined to its value before sorting, so the order comes from the
                // joined text. For example {"b":"1","a":"2"} gives "b1","a2", which sort to
                // "a2","b1" and are concatenated as "a2b1".
                paramsList.Add(de.Key + de.Value);
            }
            paramsList.Sort();

            resultStr = "";

            foreach (var res in paramsList)
            {
                resultStr += res;
            }


            // The secret is put on both ends of the joined text: with secret S, the example above
            // hashes "Sa2b1S". This path uses APP_SERCET; the APIDoPoat path signs with
            // clientSecret instead.
            resultStr = PDDSetting.APP_SERCET + resultStr + PDDSetting.APP_SERCET;
            //计算MD5加密后字符串
            var md5Str = GetMD5(resultStr);


            return md5Str.ToUpper();
        }
        #endregion


        #region HTTP之GET & POST
        //采用Dictionaries来组装请求参数，然后拼接成链接字符串xxx?param1=value1&param2=value2&param3=value3,
        //若是POST则走doPost，若是GET则走doGet.
        public string DoGet(IDictionary<string, string> para)
        {
            // Any existing "sign" entry is removed first, so it never feeds into its own hash, and
            // CreateUrl then adds mall_id, data_type and timestamp. The pairs are joined as
            // key=value with '&' and appended to TOP_INTERFACE_URL. A WebException becomes an
            // error string rather than an exception, so the return value is not always JSON. Other
            // exceptions reach the caller.
            string jsonStr = "";
            if (para.ContainsKey("sign"))
            {
                para.Remove("sign");
            }

            // 调用函数CreateUrl()生成签名并赋值给数组

            var sign = CreateUrl(para);

            // Added only after signing, so the hash covers every parameter except the sign itself.
            para.Add("sign", sign);

            List<string> arrList = new List<string>(para.Count);
            foreach (KeyValuePair<string, string> pair in para)
            {
                arrList.Add(pair.Key + "=" + pair.Value);
            }

            string resultStr = "";
            foreach (var res in arrList)
            {
                resultStr = resultStr + res + "&";
            }
            // Drops the trailing '&' left by the loop. The list always holds at least the sign
            // pair, so the string is never empty at this point.
            resultStr = resultStr.Substring(0, resultStr.Length - 1);

            //http调用请求接口
            string url = PDDSetting.TOP_INTERFACE_URL + resultStr;


            try
            {


                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // The request carries no body; every parameter travels in the URL query string
                // built above.
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                HttpWebResponse rsp = (HttpWebResponse)request.GetResponse();

                System.IO.StreamReader stRead = new StreamReader(rsp.GetResponseStream(), System.Text.Encoding.UTF8);
                jsonStr = stRead.ReadToEnd();

                stRead.Close();


            }
            catch (System.Net.WebException ex)
            {
                // ex.Response is present when the server answered with an error status, and its
                // body is read as the reply. When no response exists, as with a timeout or refused
                // connection, the read throws and only that exception's message is appended.
                try
                {
                    try
                    {
                        System.IO.StreamReader stRead = new StreamReader(ex.Response.GetResponseStream(), System.Text.Encoding.UTF8);
                        jsonStr = stRead.ReadToEnd();
                    }
                    catch (Exception exx)
                    {
                        jsonStr += "错误信息2：" + exx.Message;
                    }
                }
                finally
                {
                    // Runs on both paths, so a server error yields "错误信息1:<message>|<body>" and a
                    // failed connection yields "错误信息1:<message>|错误信息2：<inner message>".
                    jsonStr = "错误信息1:" + ex.Message + "|" + jsonStr;

                }
            }

            return jsonStr;

        }


        /// <summary>
        /// Serializes the dictionary with BuildQuery, sends it as application/json and returns the
        /// whole reply decoded with the charset the response declares. Nothing is caught here:
        /// network errors, error statuses thrown as WebException, and an unmappable charset all
        /// reach the caller. The retry loops in the API methods count such an exception as a failed
        /// attempt.
        /// </summary>
        public string DoPost(string url, IDictionary<string, string> paramList)
        {
            string result = string.Empty;

            #region 添加协议
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            #endregion
            request.Method = "POST";
            request.ContentType = "application/json";
            request.KeepAlive = true;

            //将POST参数拼接
            string postContent = BuildQuery(paramList);

            //将POST参数流编码
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(postContent);
            Stream reqStream = request.GetRequestStream();
            reqStream.Write(postData, 0, postData.Length);
            reqStream.Close();

            HttpWebResponse rsp = (HttpWebResponse)request.GetResponse();
            // The charset name comes from the response headers. If the runtime cannot map it,
            // GetEncoding throws before the body is read.
            Encoding encoding = System.Text.Encoding.GetEncoding(rsp.CharacterSet);
            result = GetResponseAsString1(rsp, encoding);

            return result;

        }

        /// <summary>
        /// 开放API接口POST调用
        /// </summary>
        /// <param name="paramList">参数字典</param>
        /// <returns></returns>
        public string APIDoPoat(IDictionary<string, string> paramList)
        {
            // Copies the caller's entries into a fresh dictionary before adding the common
            // parameters. The caller's dictionary is therefore left unchanged and can be passed
            // again on each retry, while access_token and timestamp are read anew every time.
            string result = string.Empty;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in paramList)
            {
                dic.Add(kvp.Key, kvp.Value);
            }

            // Dictionary.Add throws ArgumentException if the caller already supplied any of these
            // five keys. Callers must pass only operation-specific fields.
            dic.Add("client_id", PDDSetting.clientID);
            dic.Add("access_token", PDDSetting.AccessToken);
            dic.Add("timestamp", GetTime());
            dic.Add("data_type", "JSON");
            dic.Add("version", "V1");

            // Signed before "sign" is added, so the signature covers the type, the operation
            // fields and the five common parameters, but not itself.
            string sign = CreateSign(dic);
            dic.Add("sign", sign);

            result = result + DoPost(PDDSetting.OPEN_INTERFACE_URL, dic);

            return result;
        }


        /// <summary>
        /// 获取当前时间戳
        /// </summary>
        /// <returns></returns>
        private string GetTime()
        {
            // The 1970 date has an unspecified kind, which ToLocalTime treats as UTC and shifts
            // into local time. Subtracting it from local now therefore gives seconds since the UTC
            // epoch. Convert.ToInt32 rounds to the nearest integer (ties to even), whereas
            // GetTimeStamp truncates: 100.6 gives "101" here and "100" there.
            return Convert.ToInt32((DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds).ToString();
        }

        /// <summary>
        ///  将POST参数对字符串处理为标准JSON字符
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string BuildQuery(IDictionary<string, string> parameters)
        {
            // Builds JSON object text by hand in the dictionary's enumeration order. Each
            // non-empty key becomes a quoted name. Keys and values are copied verbatim with no
            // escaping, so they must not contain quotes or backslashes. A null value throws at the
            // Length check. Entries with an empty or null name are skipped, and a comma is written
            // only before the second and later entries.
            StringBuilder postData = new StringBuilder();
            bool hasParam = false;

            IEnumerator<KeyValuePair<string, string>> dem = parameters.GetEnumerator();
            while (dem.MoveNext())
            {
                string name = dem.Current.Key;
                string value = dem.Current.Value;
                // 忽略参数名为空的参数
                if (!string.IsNullOrEmpty(name))
                {
                    if (hasParam)
                    {
                        postData.Append(",");
                    }

                    //关键修改点：判断字符首字母
                    postData.Append("\"");
                    postData.Append(name);
                    postData.Append("\"");

                    postData.Append(":");

                    if (value.Length > 0)
                    {
                        // A value whose first character is '[' is written raw, as a JSON array:
                        // "[1,2]" becomes "list":[1,2]. Any other value, including the empty
                        // string handled below, is written as a quoted string: "a" becomes
                        // "k":"a", and "" becomes "k":"".
                        if (value.Substring(0, 1) == "[")
                        {
                            postData.Append(value);
                        }
                        else
                        {
                            postData.Append("\"");
                            postData.Append(value);
                            postData.Append("\"");
                        }
                    }
                    else
                    {
                        postData.Append("\"");
                        postData.Append(value);
                        postData.Append("\"");
                    }


                    hasParam = true;
                }
            }

            // An empty dictionary, or one whose names are all empty, yields "{}".
            return "{" + postData.ToString() + "}";
        }
        #endregion

        #region 创建开放API签名并组装公共参数
        /// <summary>
        /// 创建开放API签名
        /// </summary>
        /// <param name="param">参数字典</param>
        public string CreateSign(IDictionary<string, string> param)
        {
            // Copies the parameters into an ordinal key-sorted dictionary, joins each key to its
            // value, sorts those joined strings again, frames them with clientSecret on both ends
            // and MD5-hashes the UTF-8 bytes into 32 uppercase hex characters. For
            // {"type":"t","client_id":"c"} the hashed text is secret + "client_idctypet" + secret.
            string result = "";
            string sign = "";
            IDictionary<string, string> parametersSorted = new SortedDictionary<string, string>(param, StringComparer.Ordinal);
            List<string> stringToBeSigned = new List<string>();

            foreach (KeyValuePair<string, string> kvp in parametersSorted)
            {
                stringToBeSigned.Add(kvp.Key + kvp.Value);
            }
            // The final order is set by this sort of the joined strings, which uses the default
            // culture-aware comparer rather than the ordinal order of the keys. For example, key
            // "a" with value "z" and key "ab" with value "1" sort by key as a, ab, but by joined
            // text as "ab1", "az". The signature follows the joined-text order.
            stringToBeSigned.Sort();

            sign += PDDSetting.clientSecret;

            foreach (string str in stringToBeSigned)
            {
                sign += str;
            }

            sign += PDDSetting.clientSecret;

            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            byte[] bytValue = System.Text.Encoding.UTF8.GetBytes(sign);
            byte[] bytHash = MD5.ComputeHash(bytValue);
            MD5.Clear();

            string sTemp = "";
            for (int i = 0; i < bytHash.Length; i++)
            {
                sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
            }

            return sTemp.ToUpper();

        }
        #endregion

        #region 获取返回结果
        /// <summary>
        /// Reads the whole body as one string. The finally block closes the reader, the stream and
        /// the response whether or not the read throws, so the response passed in cannot be used
        /// afterwards.
        /// </summary>
        public static string GetResponseAsString1(HttpWebResponse rsp, Encoding encoding)
        {
            Stream stream = null;
            StreamReader reader = null;

            try
            {
                // 以字符流的方式读取HTTP响应
                stream = rsp.GetResponseStream();
                reader = new StreamReader(stream, encoding);

                return reader.ReadToEnd();
            }
            finally
            {
                // 释放资源
                if (reader != null) reader.Close();
                if (stream != null) stream.Close();
                if (rsp != null) rsp.Close();
            }
        }

        /// <summary>
        /// Returns the "error_response" node of a reply. A reply that is not JSON, such as the
        /// empty text left when every attempt threw, or one without that node, yields a node
        /// holding the raw text as error_msg and an empty error_code.
        /// </summary>
        private static JObject GetErrorNode(string jsonResult)
        {
            // The cast to JObject only succeeds when "error_response" is missing or an object. If
            // the node holds a plain value, InvalidCastException is thrown, because only
            // JsonReaderException is caught here.
            JObject error_response = null;
            try
            {
                error_response = (JObject)JObject.Parse(jsonResult)["error_response"];
            }
            catch (JsonReaderException)
            {
            }
            // The fallback always supplies both error_msg and error_code, so the caller's
            // ["error_msg"].ToString() and ["error_code"].ToString() never hit a missing key.
            return error_response ?? new JObject(new JProperty("error_msg", jsonResult), new JProperty("error_code", ""));
        }
        #endregion

        #region 拼多多API方法
        /// <summary>
        /// SKU库存修改（全量）https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.goods.sku.stock.update sku
        /// </summary>
        /// <param name="skuID">SKU ID</param>
        /// <param name="outID">商家外部编码（可与sku_id二选一）</param>
        /// <param name="quantity">库存数量</param>
        /// <returns></returns>
        public Response SkuUpdate(string skuID, string outID, int quantity)
        {
            // Sets a SKU's stock to an absolute quantity. Either id may be empty, in which case it
            // is left out. The call is made up to five times, two seconds apart, until the reply
            // holds a sku_stock_update_response object. The returned Response has IsError set,
            // JsonResponse holding the last reply text and, on failure, the error fields.
            errRsp = new Response();
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("type", "pdd.goods.sku.stock.update");

            if (!string.IsNullOrEmpty(skuID)) dic.Add("sku_id", skuID);
            if (!string.IsNullOrEmpty(outID)) dic.Add("outer_id", outID);
            dic.Add("quantity", quantity.ToString());

            string jsonResult = string.Empty;
            JObject sku_stock_update_response = null;

            #region 获取返回值重试机制.
            int count = 0;
            bool isSuccess = false;
            while (!isSuccess && count < 5)
            {
                try
                {
                    jsonResult = APIDoPoat(dic);
                    if (!jsonResult.Contains("sku_stock_update_response"))
                    {
                        // RefreshToken stores a new access token in PDDSetting. The next loop pass
                        // reuses the same dic, and APIDoPoat reads the new token from PDDSetting.
                        // An exception thrown by the refresh is caught by the catch below and
                        // costs one attempt.
                        if (jsonResult.Contains("\"error_code\":20000") || jsonResult.Contains("\"error_code\":1000000") || jsonResult.Contains("access_token已过期"))
                            Instance.RefreshToken();
                        // The outer-code error text ends retrying at once. isSuccess is set but
                        // the success node stays null, so the failure branch below still runs,
                        // only with the mail suppressed.
                        if (jsonResult.Contains("外部编码错误"))
                        {
                            isSuccess = true; break;
                        }

                        // A busy wait that keeps calling Application.DoEvents, so the window keeps
                        // handling messages for two seconds. Other UI event handlers may run
                        // during the wait, and re-enter this class.
                        DateTime waitUntil = DateTime.Now.AddSeconds(2);
                        while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                        count++;

                    }
                    else
                    {
                        // The reply text can contain the name without the property being an object
                        // at the root, for instance inside an error message. That case is retried
                        // like a failure.
                        sku_stock_update_response = (JObject)JObject.Parse(jsonResult)["sku_stock_update_response"];
                        if (sku_stock_update_response == null)
                        {
                            DateTime waitUntil = DateTime.Now.AddSeconds(2);
                            while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                            count++;
                        }
                        else
                            isSuccess = true;
                    }
                }
                catch
                {
                    // Any exception, whether from the network, charset, token refresh or parsing,
                    // counts as an attempt. jsonResult keeps the last text that was successfully
                    // assigned, which is empty if every attempt threw before getting a reply.
                    DateTime waitUntil = DateTime.Now.AddSeconds(2);
                    while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();
                    count++;
                }
            }
            #endregion

            // Failure is detected either by a null success node or by any "error_response" text in
            // the body. The error fields are then read from "error_response"; a reply that is not
            // JSON, or has no such node, gives its raw text as the message.
            if (sku_stock_update_response == null || jsonResult.Contains("error_response"))
            {
                sku_stock_update_response = GetErrorNode(jsonResult);

                Log("更新SKU库存Err " + skuID, "F");
                // Analysis is applied to the message text, and the operator's user and machine
                // names are appended with HTML line breaks for the mail body.
                errRsp.ErrMsg = Tools.Instance.Analysis(sku_stock_update_response["error_msg"].ToString()) + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName;
                errRsp.ErrCode = Tools.Instance.Analysis(sku_stock_update_response["error_code"].ToString());
                errRsp.Parameter = "SkuUpdate|skuID:" + skuID + ";outID:" + outID + ";quantity:" + quantity.ToString();
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 更新SKU库存Err " + skuID;

                // IsError stays true for the resource-slot stock text and the outer-code text;
                // only the mail is skipped for those two replies.
                if (errRsp.IsError)
                    if (!jsonResult.Contains("商品在资源位不能减少库存") && !jsonResult.Contains("外部编码错误"))
                        Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
                errRsp.IsError = false;
            errRsp.JsonResponse = jsonResult;
            return errRsp;
        }


        /// <summary>
        /// SKU增量更新https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.goods.sku.stock.increment.update
        /// </summary>
        /// <param name="skuID">SKU ID</param>
        /// <param name="outID">商家外部编码（可与sku_id二选一）</param>
        /// <param name="quantity">库存数增量，库存扣减传负数，库存增加传正数。</param>
        /// <returns></returns>
        public Response SkuIncrementUpdate(string skuID, string outID, int quantity)
        {
            // Adds a signed delta to SKU stock; a negative quantity reduces stock. It makes one
            // call, pauses 200 ms while pumping messages, and makes at most one more call after a
            // token refresh. Unlike SkuUpdate, the reply is parsed directly: a non-JSON body
            // raises JsonReaderException to the caller, and a reply with neither node makes the
            // error_msg lookup throw.
            errRsp = new Response();
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("type", "pdd.goods.sku.stock.increment.update");
            if (!string.IsNullOrEmpty(skuID)) dic.Add("sku_id", skuID);
            if (!string.IsNullOrEmpty(outID)) dic.Add("outer_id", outID);
            dic.Add("increment_quantity", quantity.ToString());
            var jsonResult = APIDoPoat(dic);

            DateTime waitUntil = DateTime.Now.AddMilliseconds(200);
            while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();
            if (jsonResult.Contains("\"error_code\":20000") || jsonResult.Contains("\"error_code\":1000000") || jsonResult.Contains("access_token已过期"))
            {
                Instance.RefreshToken();
                // The second request always includes sku_id and outer_id, sending empty strings
                // when the arguments are null, whereas the first request leaves out whichever id
                // is empty.
                dic = new Dictionary<string, string>();
                dic.Add("type", "pdd.goods.sku.stock.increment.update");
                dic.Add("sku_id", skuID ?? string.Empty);
                dic.Add("outer_id", outID ?? string.Empty);
                dic.Add("increment_quantity", quantity.ToString());
                jsonResult = APIDoPoat(dic);
            }
            JObject sku_stock_increment_update_response = (JObject)JObject.Parse(jsonResult)["sku_stock_increment_update_response"];
            if (sku_stock_increment_update_response == null)
            {
                sku_stock_increment_update_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                Log("增量更新SKU库存Err " + skuID, "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(sku_stock_increment_update_response["error_msg"].ToString()) + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName;
                errRsp.ErrCode = Tools.Instance.Analysis(sku_stock_increment_update_response["error_code"].ToString());
                errRsp.Parameter = "SkuIncrementUpdate|skuID:" + skuID + ";outID:" + outID + ";quantity:" + quantity.ToString();
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 增量更新SKU库存Err " + skuID;

                if (errRsp.IsError)
                    if (!jsonResult.Contains("商品在资源位不能减少库存") && !jsonResult.Contains("外部编码错误"))
                        Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
                errRsp.IsError = false;
            errRsp.JsonResponse = jsonResult;
            return errRsp;
        }

        /// <summary>
        /// 商品列表获取https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.goods.list.get  
        /// </summary>
        /// <param name="outID">商家外部编码，精准检索商品信息。传入该字段时，state参数无效。</param>
        /// <returns></returns>
        public Response ItemsSearch(string outID)
        {
            // Makes a single lookup by outer_id with no retry and no token refresh. outID must not
            // be null, since BuildQuery reads its Length. A reply holding neither
            // goods_list_get_response nor error_response throws when error_msg is read.
            errRsp = new Response();
            string remark = string.Empty;

            #region 公共参数
            IDictionary<string, string> dic = new Dictionary<string, string>();

            // 根据接口需要添加对应的请求参数
            dic.Add("type", "pdd.goods.list.get");

            dic.Add("outer_id", outID);
            #endregion

            var jsonResult = APIDoPoat(dic);

            //获取JSON信息对象
            JObject goods_list_get_response = (JObject)JObject.Parse(jsonResult)["goods_list_get_response"];
            if (goods_list_get_response == null)
            {
                goods_list_get_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                Log("商品列表查询Err " + outID, "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(goods_list_get_response["error_msg"].ToString());
                errRsp.ErrCode = Tools.Instance.Analysis(goods_list_get_response["error_code"].ToString());
                errRsp.Parameter = "ItemsSearch|outID:" + outID;
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 商品列表查询Err " + outID;

                if (errRsp.IsError)
                    Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
                errRsp.IsError = false;
            errRsp.JsonResponse = jsonResult;
            return errRsp;
        }


        /// <summary>
        /// 查询全部商品列表
        /// </summary>
        /// <returns></returns>
        public List<Response> ItemsSearchOnsale()
        {
            // The first call has no page and is used only to read total_count. Each page is then
            // fetched through DoGet, which uses the separate URL signing of CreateUrl. Each page
            // gets its own Response, with IsError true when the text is not JSON or lacks
            // goods_list_get_response. On a failed first call the error is mailed and an empty
            // list is returned, so the caller sees no Response for it.
            List<Response> lsRsp = new List<Response>();
            errRsp = new Response();
            string remark = string.Empty;

            #region 公共参数
            IDictionary<string, string> dic = new Dictionary<string, string>();

            // 根据接口需要添加对应的请求参数
            dic.Add("type", "pdd.goods.list.get");

            #endregion

            var jsonResult = APIDoPoat(dic);
            //获取JSON信息对象
            JObject goods_list_get_response = (JObject)JObject.Parse(jsonResult)["goods_list_get_response"];
            if (goods_list_get_response == null)
            {
                goods_list_get_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                Log("ItemsSearchOnsale Err ", "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(goods_list_get_response["error_msg"].ToString());
                errRsp.ErrCode = Tools.Instance.Analysis(goods_list_get_response["error_code"].ToString());
                errRsp.Parameter = "ItemsSearchOnsale";
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " ItemsSearchOnsale Err ";

                if (errRsp.IsError)
                    Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
            {
                errRsp.IsError = false;
                #region  1）actual items
                int totalNum = int.Parse(Tools.Instance.Analysis(goods_list_get_response["total_count"].ToString()));
                // Page count is total/100+1: 250 items give pages 1–3, and exactly 200 also gives
                // three pages, the last of which can be empty.
                for (int i = 1; i <= ((totalNum / 100) + 1); i++)
                {

                    errRsp = new Response();
                    dic = new Dictionary<string, string>();
                    dic.Add("type", "pdd.goods.list.get");
                    dic.Add("page", i.ToString());
                    jsonResult = DoGet(dic);
                    try
                    {
                        goods_list_get_response = (JObject)JObject.Parse(jsonResult)["goods_list_get_response"];
                    }
                    catch (JsonReaderException)
                    {
                        goods_list_get_response = null;
                    }

                    errRsp.JsonResponse = jsonResult;
                    lsRsp.Add(errRsp);
                    // The Response was added to the list before this line, but the list holds a
                    // reference, so the flag set here is what the caller sees.
                    errRsp.IsError = goods_list_get_response == null;
                }

                #endregion
            }

            return lsRsp;
        }

        /// <summary>
        /// 商品详情接口https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.goods.information.get 
        /// </summary>
        /// <param name="goods_id">商品id</param>
        /// <returns></returns>
        public Response ItemSearch(string goods_id)
        {
            // Makes one call for a single goods_id, with no retry or token refresh; goods_id must
            // not be null for BuildQuery. Failure handling mirrors ItemsSearch: a reply lacking
            // both nodes throws when error_msg is read.
            errRsp = new Response();
            string remark = string.Empty;

            #region 公共参数
            IDictionary<string, string> dic = new Dictionary<string, string>();

            // 根据接口需要添加对应的请求参数
            dic.Add("type", "pdd.goods.information.get");

            dic.Add("goods_id", goods_id);

            #endregion

            var jsonResult = APIDoPoat(dic);

            //获取JSON信息对象
            JObject goods_info_get_response = (JObject)JObject.Parse(jsonResult)["goods_info_get_response"];
            if (goods_info_get_response == null)
            {
                goods_info_get_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                Log("商品详情接口Err " + goods_id, "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(goods_info_get_response["error_msg"].ToString());
                errRsp.ErrCode = Tools.Instance.Analysis(goods_info_get_response["error_code"].ToString());
                errRsp.Parameter = "ItemSearch|goods_id:" + goods_id;
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 商品详情接口Err " + goods_id;

                if (errRsp.IsError)
                    Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
                errRsp.IsError = false;
            errRsp.JsonResponse = jsonResult;
            return errRsp;

        }

        /// <summary>
        /// 获取售后订单https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.refund.list.increment.get
        /// </summary>
        /// <param name="ReturnStatus"></param>
        /// <param name="errRsp"></param>
        public List<pddRefundOrder> GetRefundTradeList(string ReturnStatus, ref Response errRsp)
        {
            // errRsp here is the ref parameter, not the field, so every assignment below,
            // including the per-page ones, replaces the caller's variable. The method queries
            // refunds updated in a 30-minute window that starts two days before now. It retries
            // the first request up to five times, then pages through the results, returning the
            // parsed refund orders. On failure it returns an empty list with the error fields set
            // in errRsp.
            List<pddRefundOrder> lsRefundOrders = new List<pddRefundOrder>();

            //错误代码：
            //87053 售后订单sn不可为空
            //87001 请求参数中含有非法时间
            //86002 传入的时间范围不支持
            //86001 请求参数不合法
            long start = 0;
            long end = 0;
            DateTime staTime = new DateTime(1970, 1, 1);
            // Example: called at 12:00 local time, the window runs from 12:00 to 12:30 local, two
            // days earlier. Both ends are converted to UTC seconds since 1970 for the request.
            DateTime startTime = DateTime.Now.AddDays(-2);
            DateTime endTime = startTime.AddMinutes(30);
            TimeSpan startSinceEpoch = startTime.ToUniversalTime() - staTime;
            start = (long)startSinceEpoch.TotalSeconds;//取得秒
            TimeSpan endSinceEpoch = endTime.ToUniversalTime() - staTime;
            end = (long)endSinceEpoch.TotalSeconds;//取得秒

            errRsp = new Response();

            #region 公共参数
            IDictionary<string, string> dic = new Dictionary<string, string>();

            // 根据接口需要添加对应的请求参数
            dic.Add("type", "pdd.refund.list.increment.get");
            dic.Add("after_sales_status", "1");
            dic.Add("after_sales_type", "1");
            dic.Add("start_updated_at", start.ToString());
            dic.Add("end_updated_at", end.ToString());

            #endregion
            string jsonResult = string.Empty;
            JObject refund_increment_get_response = null;
            #region 获取返回值重试机制.
            int count = 0;
            bool isSuccess = false;
            // Same pattern as SkuUpdate: up to five attempts, two seconds apart, with a token
            // refresh on the listed error texts. Success requires a refund_increment_get_response
            // object. There is no early exit for any error text.
            while (!isSuccess && count < 5)
            {
                try
                {
                    jsonResult = APIDoPoat(dic);
                    if (!jsonResult.Contains("refund_increment_get_response"))
                    {
                        if (jsonResult.Contains("\"error_code\":20000") || jsonResult.Contains("\"error_code\":1000000") || jsonResult.Contains("access_token已过期"))
                            Instance.RefreshToken();

                        DateTime waitUntil = DateTime.Now.AddSeconds(2);
                        while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                        count++;

                    }
                    else
                    {
                        refund_increment_get_response = (JObject)JObject.Parse(jsonResult)["refund_increment_get_response"];
                        if (refund_increment_get_response == null)
                        {
                            DateTime waitUntil = DateTime.Now.AddSeconds(2);
                            while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                            count++;

                        }
                        else
                            isSuccess = true;
                    }
                }
                catch
                {
                    DateTime waitUntil = DateTime.Now.AddSeconds(2);
                    while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                    count++;

                }
            }
            #endregion

            if (refund_increment_get_response == null)
            {
                refund_increment_get_response = GetErrorNode(jsonResult);
                Log("获取退款订单接口Err ", "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(refund_increment_get_response["error_msg"].ToString());
                errRsp.ErrCode = Tools.Instance.Analysis(refund_increment_get_response["error_code"].ToString());
                errRsp.Parameter = "GetRefundTradeList|";
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 获取退款订单接口Err ";

                if (errRsp.IsError)
                    Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
            {
                int totalNum = int.Parse(Tools.Instance.Analysis(refund_increment_get_response["total_count"].ToString()));
                //遍历长度
                for (int k = 1; k <= 1; k++)
                {
                    // The page requests below use these copies, so every page asks for the same
                    // window as the first request.
                    string pageStart = start.ToString();
                    string pageEnd = end.ToString();
                    startTime = startTime.AddMinutes(30);
                    endTime = startTime.AddMinutes(30);
                    startSinceEpoch = startTime.ToUniversalTime() - staTime;
                    start = (long)startSinceEpoch.TotalSeconds;//取得秒
                    endSinceEpoch = endTime.ToUniversalTime() - staTime;
                    end = (long)endSinceEpoch.TotalSeconds;//取得秒
                    //调用接口
                    if (refund_increment_get_response == null)
                    {
                        refund_increment_get_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                        Log("获取退款订单接口Err ", "F");
                        errRsp.ErrMsg = Tools.Instance.Analysis(refund_increment_get_response["error_msg"].ToString());
                        errRsp.ErrCode = Tools.Instance.Analysis(refund_increment_get_response["error_code"].ToString());
                        errRsp.Parameter = "GetRefundTradeList|";
                        errRsp.IsError = true;
                        errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 获取退款订单接口Err ";

                        if (errRsp.IsError)
                            Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
                    }
                    else
                    {
                        totalNum = int.Parse(Tools.Instance.Analysis(refund_increment_get_response["total_count"].ToString()));
                        if (totalNum != 0)
                        {
                            // More than 100 refunds means several pages. The reply already in hand
                            // is parsed as page 1, and pages 2 to total/100+1 are then requested.
                            // For 230 refunds that means pages 2 and 3.
                            if (totalNum > 100)
                            {
                                //遍历第一页
                                lsRefundOrders.AddRange(GetRefundorders(jsonResult));


                                for (int i = 2; i <= (totalNum / 100) + 1; i++)
                                {
                                    // Waits ten seconds before each further page, pumping messages
                                    // the whole time.
                                    DateTime waitUntil = DateTime.Now.AddSeconds(10);
                                    while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();
                                    errRsp = new Response();
                                    dic = new Dictionary<string, string>();
                                    dic.Add("type", "pdd.refund.list.increment.get");
                                    dic.Add("after_sales_status", "1");
                                    dic.Add("after_sales_type", "1");
                                    dic.Add("start_updated_at", pageStart);
                                    dic.Add("end_updated_at", pageEnd);
                                    dic.Add("page", i.ToString());
                                    jsonResult = APIDoPoat(dic);
                                    // Page requests have no retry and no token refresh. A reply
                                    // without refund_increment_get_response makes GetRefundorders
                                    // throw, which ends the method with that exception and
                                    // discards the orders already collected.
                                    refund_increment_get_response = (JObject)JObject.Parse(jsonResult)["refund_increment_get_response"];

                                    //遍历增量内订单
                                    lsRefundOrders.AddRange(GetRefundorders(jsonResult));

                                }

                            }
                            else
                            {
                                lsRefundOrders.AddRange(GetRefundorders(jsonResult));
                                // A single page of at most 100 refunds is parsed from the first
                                // reply, followed by a five-second pause.
                                DateTime waitUntil = DateTime.Now.AddSeconds(5);
                                while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();
                            }
                        }
                    }
                    // This is reached even when total_count is zero, in which case the returned
                    // list is empty.
                    errRsp.IsError = false;
                }
            }
            // Holds the last reply received: the first request's reply, or the last page's reply
            // when paging ran.
            errRsp.JsonResponse = jsonResult;
            return lsRefundOrders;
        }

        /// <summary>
        /// 遍历传参订单退款单
        /// </summary>
        /// <param name="jsonResult"></param>
        /// <returns></returns>
        private List<pddRefundOrder> GetRefundorders(string jsonResult)
        {
            // Parses one reply's refund_list into pddRefundOrder objects. Each field is read with
            // ToString and passed through Tools.Instance.Analysis. A missing field throws
            // NullReferenceException, and a bad date or amount throws from Parse. Any such row
            // aborts the whole page, because nothing is caught here.
            List<pddRefundOrder> lsRefundOrders = new List<pddRefundOrder>();

            //获取JSON信息对象
            JObject refund_increment_get_response = (JObject)JObject.Parse(jsonResult)["refund_increment_get_response"];
            int count = int.Parse(Tools.Instance.Analysis(refund_increment_get_response["total_count"].ToString()));

            JArray orderRows = (JArray)refund_increment_get_response["refund_list"];
            for (int j = 0; j < orderRows.Count; j++)
            {
                pddRefundOrder refundOrder = new pddRefundOrder();

                string ordersn = Tools.Instance.Analysis(orderRows[j]["order_sn"].ToString());
                string id = Tools.Instance.Analysis(orderRows[j]["id"].ToString());
                string orderAmount = Tools.Instance.Analysis(orderRows[j]["order_amount"].ToString());
                string confirmTime = Tools.Instance.Analysis(orderRows[j]["confirm_time"].ToString());
                string aftersalesStatus = Tools.Instance.Analysis(orderRows[j]["after_sales_status"].ToString()); //退款单状态，1-审核中，2-审核通过，3-审核不通过，4-已取消（该状态已弃用），5-售后关闭，10-已发货
                string aftersalesType = Tools.Instance.Analysis(orderRows[j]["after_sales_type"].ToString());//售后单类型1-仅退款，2-退货退款，3-换货, 4-售中补寄
                string refundAmount = Tools.Instance.Analysis(orderRows[j]["refund_amount"].ToString());
                string goodsName = Tools.Instance.Analysis(orderRows[j]["goods_name"].ToString());
                string updatedTime = Tools.Instance.Analysis(orderRows[j]["updated_time"].ToString());
                string skuid = Tools.Instance.Analysis(orderRows[j]["sku_id"].ToString());
                string outerid = Tools.Instance.Analysis(orderRows[j]["outer_id"].ToString());
                string aftersalereason = Tools.Instance.Analysis(orderRows[j]["after_sale_reason"].ToString());
                string goodsNumber = Tools.Instance.Analysis(orderRows[j]["goods_number"].ToString());
                string createdtime = Tools.Instance.Analysis(orderRows[j]["created_time"].ToString());
                string goodsId = Tools.Instance.Analysis(orderRows[j]["goods_id"].ToString());
                string receivername = Tools.Instance.Analysis(orderRows[j]["receiver_name"].ToString());
                string receiverphone = Tools.Instance.Analysis(orderRows[j]["receiver_phone"].ToString());
                string trackingnumber = Tools.Instance.Analysis(orderRows[j]["tracking_number"].ToString());

                refundOrder.ordersn = ordersn;
                refundOrder.aftersalereason = aftersalereason;
                refundOrder.id = id;
                refundOrder.aftersalesStatus = aftersalesStatus;
                refundOrder.aftersalesType = aftersalesType;
                // DateTime.Parse and decimal.Parse use the current culture, so the text format
                // they accept depends on the machine's regional settings.
                refundOrder.confirmtime = DateTime.Parse(confirmTime);
                refundOrder.createdtime = DateTime.Parse(createdtime);
                refundOrder.updatedtime = DateTime.Parse(updatedTime);
                refundOrder.goodsid = goodsId;
                refundOrder.orderamount = decimal.Parse(orderAmount);
                refundOrder.outerid = outerid;
                refundOrder.receivername = receivername;
                refundOrder.receiverphone = receiverphone;
                refundOrder.refundamount = decimal.Parse(refundAmount);
                refundOrder.skuid = skuid;
                refundOrder.trackingnumber = trackingnumber;
                refundOrder.goodsname = goodsName;

                lsRefundOrders.Add(refundOrder);
            }
            return lsRefundOrders;

        }


        /// <summary>
        /// 全部快递公司https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.logistics.companies.get
        /// </summary>
        /// <returns></returns>
        public Response GetExpressCompany()
        {
            // Lists all logistics companies in one call, with no retry or token refresh. The raw
            // reply is returned in JsonResponse for the caller to parse.
            errRsp = new Response();
            #region 公共参数
            IDictionary<string, string> dic = new Dictionary<string, string>();

            // 根据接口需要添加对应的请求参数
            dic.Add("type", "pdd.logistics.companies.get");

            #endregion
            var jsonResult = APIDoPoat(dic);

            //获取JSON信息对象
            JObject logistics_companies_get_response = (JObject)JObject.Parse(jsonResult)["logistics_companies_get_response"];
            if (logistics_companies_get_response == null)
            {
                logistics_companies_get_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                Log("所有快递公司获取接口Err ", "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(logistics_companies_get_response["error_msg"].ToString());
                errRsp.ErrCode = Tools.Instance.Analysis(logistics_companies_get_response["error_code"].ToString());
                errRsp.Parameter = "GetExpressCompany|";
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 所有快递公司获取接口Err ";

                if (errRsp.IsError)
                    Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
                errRsp.IsError = false;
            errRsp.JsonResponse = jsonResult;

            return errRsp;

        }


        /// <summary>
        /// 获取各种状态下的订单ID集合https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.order.number.list.get
        /// </summary>
        /// <param name="orderstat">
        /// 订单状态
        /// 0 待发货
        /// 1 已发货待签收
        /// 2 已签收
        /// 5 全部
        /// </param> 
        /// <returns></returns>
        public List<Order> GetOrdersID(string orderstat)
        {
            // Collects order numbers in the given status page by page into Order objects, with
            // only deal_code set. Page 1 is tried up to five times. A final failure mails the last
            // reply or exception and returns an empty list. Later pages each get their own five
            // attempts. If a later page fails, the orders gathered so far are returned after a
            // mail, so the list can be partial.
            List<Order> lsOrderIDs = new List<Order>();
            errRsp = new Response();
            #region 公共参数
            IDictionary<string, string> dic = new Dictionary<string, string>();
            // 根据接口需要添加对应的请求参数
            dic.Add("type", "pdd.order.number.list.get");
            // This request is also used only to read total_count for the paging below; its own
            // order_sn_list is collected as page 1.
            dic.Add("page", "1");// 页码，从1开始，默认值1
            dic.Add("order_status", orderstat);//0待发货

            #endregion
            string jsonResult = string.Empty;
            int count = 0;
            bool isSuccess = false;
            string remark_t = string.Empty;
            JObject order_sn_list_get_response;

            while (!isSuccess && count < 5)
            {
                try
                {
                    jsonResult = APIDoPoat(dic);
                    if (!jsonResult.Contains("order_sn_list_get_response"))
                    {
                        if (jsonResult.Contains("\"error_code\":20000") || jsonResult.Contains("\"error_code\":1000000") || jsonResult.Contains("access_token已过期"))
                            Instance.RefreshToken();
                        DateTime waitUntil = DateTime.Now.AddSeconds(2);
                        while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                        // remark_t holds the text of the last failed attempt and is cleared on
                        // success. After the loop, a non-empty value means all five attempts
                        // failed.
                        remark_t = jsonResult;
                        dic = new Dictionary<string, string>();
                        dic.Add("type", "pdd.order.number.list.get");
                        dic.Add("order_status", orderstat);//0待发货
                        dic.Add("page", "1");// 页码，从1开始，默认值1

                        count++;

                    }
                    else
                    {
                        remark_t = "";
                        isSuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    remark_t = jsonResult == null ? ex.Message : jsonResult + "|" + ex.ToString();
                    DateTime waitUntil = DateTime.Now.AddSeconds(2);
                    while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                    // The dictionary rebuilt after an exception has no page entry, unlike the one
                    // rebuilt after an error reply.
                    dic = new Dictionary<string, string>();
                    dic.Add("type", "pdd.order.number.list.get");
                    dic.Add("order_status", orderstat);//0待发货
                    count++;
                }
            }
            if (remark_t.Length > 0)
            {
                Log("订单列表查询Err.。错误信息：" + remark_t, "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(remark_t);
                errRsp.ErrCode = Tools.Instance.Analysis("");
                errRsp.Parameter = "GetOrdersID|orderstat:" + orderstat;
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 订单列表查询Err ";
                Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);

                return lsOrderIDs;
            }
            order_sn_list_get_response = (JObject)JObject.Parse(jsonResult)["order_sn_list_get_response"];

            #region  test alone
            // Read before the null check below, so page 1's orders are added as soon as the
            // success text was found.
            JArray order_sn_list = (JArray)order_sn_list_get_response["order_sn_list"];
            for (int j = 0; j < order_sn_list.Count; j++)
            {
                string orderID = Tools.Instance.Analysis(order_sn_list[j]["order_sn"].ToString());
                Order oc = new Order();
                oc.deal_code = orderID;
                lsOrderIDs.Add(oc);
            }

            #endregion
            if (order_sn_list_get_response == null)
            {
                order_sn_list_get_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                Log("订单列表查询Err ", "F");
                errRsp.ErrMsg = Tools.Instance.Analysis(order_sn_list_get_response["error_msg"].ToString());
                errRsp.ErrCode = Tools.Instance.Analysis(order_sn_list_get_response["error_code"].ToString());
                errRsp.Parameter = "GetOrdersID|orderstat:" + orderstat;
                errRsp.IsError = true;
                errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 订单列表查询Err ";

                if (errRsp.IsError)
                    Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
            }
            else
            {

                // The two-second pause separates page 1 from page 2. Pages 2 to total/100+1
                // follow, so 350 orders lead to requests for pages 2, 3 and 4.
                int total_count = int.Parse(Tools.Instance.Analysis(order_sn_list_get_response["total_count"].ToString()));
                DateTime waitUntil = DateTime.Now.AddSeconds(2);
                while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                for (int i = 2; i <= ((total_count / 100) + 1); i++)
                {
                    dic = new Dictionary<string, string>();
                    dic.Add("type", "pdd.order.number.list.get");
                    dic.Add("page", i.ToString());// 页码，从1开始，默认值1
                    dic.Add("order_status", orderstat);//0待发货
                    count = 0;
                    isSuccess = false;
                    while (!isSuccess && count < 5)
                    {
                        try
                        {
                            jsonResult = APIDoPoat(dic);
                            if (!jsonResult.Contains("order_sn_list_get_response"))
                            {
                                // The rate-limit text only ends the method on the fifth attempt
                                // (count 4). Earlier rate-limited attempts wait two seconds and
                                // retry. The list returned at that point holds the orders from
                                // earlier pages.
                                if (jsonResult.Contains("调用过于频繁，请调整调用频率") && count == 4)
                                {
                                    Log("订单列表查询Err ", "F");
                                    errRsp.ErrMsg = jsonResult;
                                    errRsp.Parameter = "GetOrdersID|orderstat:" + orderstat;
                                    errRsp.IsError = true;
                                    errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 订单列表查询Err ";
                                    if (errRsp.IsError)
                                        Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
                                    return lsOrderIDs;
                                }
                                else if (jsonResult.Contains("\"error_code\":20000") || jsonResult.Contains("\"error_code\":1000000") || jsonResult.Contains("access_token已过期"))
                                    Instance.RefreshToken();
                                DateTime retryWaitUntil = DateTime.Now.AddSeconds(2);
                                while (retryWaitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                                dic = new Dictionary<string, string>();
                                dic.Add("type", "pdd.order.number.list.get");
                                dic.Add("page", i.ToString());// 页码，从1开始，默认值1
                                dic.Add("order_status", orderstat);//0待发货

                                count++;

                            }
                            else
                                isSuccess = true;
                        }
                        catch
                        {
                            DateTime retryWaitUntil = DateTime.Now.AddSeconds(2);
                            while (retryWaitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();

                            dic = new Dictionary<string, string>();
                            dic.Add("type", "pdd.order.number.list.get");
                            dic.Add("page", i.ToString());// 页码，从1开始，默认值1
                            dic.Add("order_status", orderstat);//0待发货

                            count++;
                        }
                    }

                    // Reached after five failed attempts on the same page. ErrMsg is the raw last
                    // reply, and ErrCode is left unset.
                    if (!isSuccess)
                    {
                        Log("订单列表查询Err ", "F");
                        errRsp.ErrMsg = jsonResult;
                        errRsp.Parameter = "GetOrdersID|orderstat:" + orderstat;
                        errRsp.IsError = true;
                        errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 订单列表查询Err ";
                        Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
                        return lsOrderIDs;
                    }

                    // This parses the reply of the successful attempt. If all 5 attempts failed,
                    // the orders collected so far were returned above.
                    order_sn_list_get_response = (JObject)JObject.Parse(jsonResult)["order_sn_list_get_response"];

                    JArray orderRows = (JArray)order_sn_list_get_response["order_sn_list"];
                    for (int j = 0; j < orderRows.Count; j++)
                    {
                        string orderID = Tools.Instance.Analysis(orderRows[j]["order_sn"].ToString());
                        Order oc = new Order();
                        oc.deal_code = orderID;
                        lsOrderIDs.Add(oc);
                    }
                }
                errRsp.IsError = false;

            }
            errRsp.JsonResponse = jsonResult;
            return lsOrderIDs;

        }

        /// <summary>
        /// 订单详情接口https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.order.information.get 
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public Response GetOrderDetail(string orderID)
        {
            // Fetches one order's details with up to five attempts, then parses the last reply
            // whether or not an attempt succeeded. Any exception, including a parse error on a
            // non-JSON reply, is caught by the outer block. JsonResponse receives the reply text
            // only when IsError ends false.
            errRsp = new Response();
            string strErr = string.Empty;
            string jsonResult = string.Empty;
            try
            {
                #region 公共参数
                IDictionary<string, string> dic = new Dictionary<string, string>();

                // 根据接口需要添加对应的请求参数
                dic.Add("type", "pdd.order.information.get");

                dic.Add("order_sn", orderID);
                #endregion
                int count = 0;
                bool isSuccess = false;
                JObject order_info_get_response;
                while (!isSuccess && count < 5)
                {
                    try
                    {

                        jsonResult = APIDoPoat(dic);
                        if (!jsonResult.Contains("order_info_get_response"))
                        {

                            if (jsonResult.Contains("\"error_code\":20000") || jsonResult.Contains("\"error_code\":1000000") || jsonResult.Contains("access_token已过期"))
                                Instance.RefreshToken();
                            DateTime waitUntil = DateTime.Now.AddSeconds(2);
                            while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();
                            strErr = jsonResult;
                            count++;

                        }
                        else
                        {
                            strErr = "";
                            isSuccess = true;
                        }
                    }
                    catch (Exception ext)
                    {
                        DateTime waitUntil = DateTime.Now.AddSeconds(2);
                        while (waitUntil.Ticks > DateTime.Now.Ticks) Application.DoEvents();
                        // On an exception, strErr records the last reply text plus the exception
                        // details. The outer catch writes this into JsonResponse if the final
                        // parse then fails.
                        strErr = jsonResult + "|" + ext.ToString();
                        count++;
                    }
                }
                // jsonResult here is the reply from the successful attempt, or from the last
                // failed one. An empty string from five thrown attempts makes Parse throw into the
                // outer catch.
                order_info_get_response = (JObject)JObject.Parse(jsonResult)["order_info_get_response"];

                if (order_info_get_response == null)
                {
                    order_info_get_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                    Log("订单详情接口Err ", "F");
                    errRsp.ErrMsg = Tools.Instance.Analysis(order_info_get_response["error_msg"].ToString());
                    errRsp.ErrCode = Tools.Instance.Analysis(order_info_get_response["error_code"].ToString());
                    errRsp.Parameter = "GetOrderDetail|orderID:" + orderID;
                    errRsp.IsError = true;
                    errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 订单详情接口Err ";

                    if (errRsp.IsError)
                        Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
                }
                else
                    errRsp.IsError = false;
            }
            catch (Exception ex)
            {
                // This path sets IsError and JsonResponse but writes no log and sends no mail,
                // unlike the error_response branch above.
                errRsp.JsonResponse += "错误信息：" + strErr + "|" + ex.Message + "|";
                errRsp.IsError = true;
            }
            // A mailed failure leaves JsonResponse unset, so callers read the error through ErrMsg
            // and ErrCode.
            if (!errRsp.IsError)
                errRsp.JsonResponse = jsonResult;
            return errRsp;

        }

        /// <summary>
        /// 订单发货通知
        /// https://open.pinduoduo.com/#/apidocument/api_dictionary?id=pdd.logistics.online.send
        /// </summary>
        /// <param name="orderID">订单号</param>
        /// <param name="logistics_id">快递公司ID</param>
        /// <param name="tracking_number">运单号</param>
        /// <returns></returns> 
        public Response SendGoods(string orderID, string logistics_id, string tracking_number)
        {
            // Reports shipment of an order with its logistics company and tracking number. It
            // makes up to three attempts, and a reply containing logistics_online_send_response
            // counts as success. A reply saying the order was already shipped or already signed
            // for is also treated as success, with IsError false and no mail.
            errRsp = new Response();
            #region 公共参数
            IDictionary<string, string> dic = new Dictionary<string, string>();

            // 根据接口需要添加对应的请求参数
            dic.Add("type", "pdd.logistics.online.send");
            dic.Add("order_sn", orderID);
            dic.Add("logistics_id", logistics_id);
            dic.Add("tracking_number", tracking_number);
            #endregion

            string jsonResult = string.Empty;
            int count = 0;
            bool isSuccess = false;
            JObject logistics_online_send_response;
            while (!isSuccess && count < 3)
            {
                try
                {

                    jsonResult = APIDoPoat(dic);
                    if (!jsonResult.Contains("logistics_online_send_response"))
                    {

                        if (jsonResult.Contains("\"error_code\":20000") || jsonResult.Contains("\"error_code\":1000000") || jsonResult.Contains("access_token已过期"))
                            Instance.RefreshToken();
                        count++;
                        isSuccess = false;
                        // Thread.Sleep blocks the calling thread for two seconds without pumping
                        // messages, unlike the DoEvents waits in the other methods.
                        System.Threading.Thread.Sleep(2000);
                        dic = new Dictionary<string, string>();
                        dic.Add("type", "pdd.logistics.online.send");
                        dic.Add("order_sn", orderID);
                        dic.Add("logistics_id", logistics_id);
                        dic.Add("tracking_number", tracking_number);
                    }
                    else
                    {

                        isSuccess = true;
                    }
                }
                catch (Exception)
                {
                    count++;
                    isSuccess = false;
                    System.Threading.Thread.Sleep(2000);
                    dic = new Dictionary<string, string>();
                    dic.Add("type", "pdd.logistics.online.send");
                    dic.Add("order_sn", orderID);
                    dic.Add("logistics_id", logistics_id);
                    dic.Add("tracking_number", tracking_number);
                }
            }
            logistics_online_send_response = (JObject)JObject.Parse(jsonResult)["logistics_online_send_response"];
            if (logistics_online_send_response == null)
            {
                // Only these two texts turn a failed reply into success. Any other failure reads
                // error_response and mails it, and a reply missing that node throws when error_msg
                // is read.
                if (!jsonResult.Contains("订单已发货") && !jsonResult.Contains("订单已签收"))
                {
                    logistics_online_send_response = (JObject)JObject.Parse(jsonResult)["error_response"];
                    Log("订单发货通知Err ", "F");
                    errRsp.ErrMsg = Tools.Instance.Analysis(logistics_online_send_response["error_msg"].ToString());
                    errRsp.ErrCode = Tools.Instance.Analysis(logistics_online_send_response["error_code"].ToString());
                    errRsp.Parameter = "SendGoods|orderID:" + orderID + " logistics_id:" + logistics_id + " tracking_number:" + tracking_number;
                    errRsp.IsError = true;
                    errRsp.MailTitle = PDDSetting.UNION_MALL_NAME + " 订单发货通知Err ";

                    if (errRsp.IsError)
                        Tools.Instance.ErrSendMail(errRsp, PDDSetting.UNION_MALL_ID);
                }
                else
                    errRsp.IsError = false;
            }
            else
                errRsp.IsError = false;
            errRsp.JsonResponse = jsonResult;
            return errRsp;
        }
         
        /// <summary>
        /// 获取Access_Token
        /// </summary>
        /// <param name="code">授权码，用于换取access_token（获取到的code为10分钟有效，在10分钟内使用）</param>
        public void GetToken(string code)
        {
            // Exchanges an authorization code for tokens by posting client id, secret, grant type,
            // code and redirect URI to the OAuth token endpoint as JSON through DoPost. This
            // request is not signed. Both tokens are written to PDDSetting, where later APIDoPoat
            // and RefreshToken calls read them.
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("client_id", PDDSetting.clientID);
            para.Add("client_secret", PDDSetting.clientSecret);
            para.Add("grant_type", "authorization_code");
            para.Add("code", code);
            para.Add("redirect_uri", PDDSetting.redirectUrl);
            para.Add("state", "1212");

            string jsonResult = DoPost("https://open-api.pinduoduo.com/oauth/token", para);

            var tokenInfo = JObject.Parse(jsonResult);
            // A reply without access_token or refresh_token makes ToString throw
            // NullReferenceException, leaving PDDSetting unchanged.
            string access_token = tokenInfo["access_token"].ToString();
            string refresh_token = tokenInfo["refresh_token"].ToString();

            PDDSetting.AccessToken = access_token;
            PDDSetting.RefreshToken = refresh_token;
        }

        /// <summary>
        /// 更新令牌（必须要保证access_token过期时间在1天内时，再调用此方法）
        /// </summary>
        /// <returns></returns>
        public string RefreshToken()
        {
            // Posts the stored refresh token and replaces both tokens in PDDSetting. The following
            // APIDoPoat call therefore signs with the new access token. Exceptions from DoPost or
            // from a reply missing either token reach the caller. Inside the retry loops that
            // means a lost attempt; in SkuIncrementUpdate, which refreshes outside any try, it
            // ends the method.
            string jsonResult = "";
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("client_id", PDDSetting.clientID);
            para.Add("client_secret", PDDSetting.clientSecret);
            para.Add("grant_type", "refresh_token");
            para.Add("state", "1212");
            para.Add("refresh_token", PDDSetting.RefreshToken);

            jsonResult = DoPost("https://open-api.pinduoduo.com/oauth/token", para);

            var tokenInfo = JObject.Parse(jsonResult);
            string access_token = tokenInfo["access_token"].ToString();
            string refresh_token = tokenInfo["refresh_token"].ToString();

            // Both values are written only after both were read, so a reply missing either token
            // leaves the old pair in place.
            PDDSetting.AccessToken = access_token;
            PDDSetting.RefreshToken = refresh_token;
            return access_token;
        }
        #endregion
    }
}
