/*
 * Builds JSON request bodies for a remote supplier service, posts them over HTTP and turns the
 * JSON replies into lists of record objects whose members are all strings. A typical public
 * operation sets m_strURL and fills m_listParam with ordered key/value pairs that start with
 * doAction. getQueryString turns those pairs into a JSON fragment, and getMultipartData2 places
 * the fragment after a loginInfo object built from MOMOSetting values. SendHttpRequest posts the
 * body and returns the raw reply text, which the operation keeps in m_strBoundary and passes to
 * returnJsonData to pull out the record array; the operation then copies named keys into one
 * nested record object per record. The URL, parameter list, fragment and last reply live in
 * instance fields that every operation overwrites, so one instance must carry only one call at a
 * time. Separate helpers compute HMAC-SHA1 signatures and push text through the Big5 encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.MOMO
{
    /// <summary>
    /// Request state is held in instance fields rather than locals, so each operation first resets
    /// the fields it uses before building its own body. Two operations running on one instance from
    /// different threads at the same time would mix their parameters, URLs and replies.
    /// </summary>
    public class MOMOAPI
    {
        private static readonly object padlock = new object();
        /// <summary>
        /// Holds the object most recently created by the Instance getter; no other member of this
        /// class reads it.
        /// </summary>
        private static MOMOAPI instance;
        /// <summary>
        /// Only invokeApi writes this field, storing either the decoded reply or an exception
        /// message. Operations that go through SendHttpRequest keep their reply in m_strBoundary
        /// instead, so getResponseString does not reflect their results.
        /// </summary>
        public string responseContent;

        #region 參數
        /// <summary>
        /// Ordered request fields for the current operation. getQueryString emits the pairs in list
        /// order, and a List allows repeated keys, so adding the same key twice puts it into the
        /// JSON object twice. The operations that use this list replace it whole before filling it,
        /// so nothing carries over from an earlier call.
        /// </summary>
        private List<KeyValuePair<String, String>> m_listParam;
        /// <summary>
        /// Each pair's Key is written verbatim as a JSON member name inside loginInfo and its Value
        /// as that member's string value. All six hold default pairs, with null key and null value,
        /// until MOMOAPIKey runs; both body builders call it before reading them.
        /// </summary>
        private KeyValuePair<String, String> _strAPIKey;
        private KeyValuePair<String, String> _strshared_Secret;
        private KeyValuePair<String, String> _entpCode;
        private KeyValuePair<String, String> _entpID;
        private KeyValuePair<String, String> _entpPwd;
        private KeyValuePair<String, String> _otpBackNo;

        /// <summary>
        /// Holds the raw reply text of the latest request. Each operation clears it to an empty
        /// string first and then overwrites it with SendHttpRequest's result before parsing, so
        /// after a call it contains that call's reply.
        /// </summary>
        private String m_strBoundary;

        /// <summary>
        /// Status code and description of the last reply read by invokeApi. They change only when
        /// GetResponse returns normally; HttpWebRequest throws WebException for error statuses
        /// before this point, so a failed call leaves the previous values in place.
        /// </summary>
        private HttpStatusCode m_lastStatusCode;
        private String m_strLastStatusDesc;

        /// <summary>
        /// Endpoint of the current operation; every operation that sends a request sets it before
        /// calling SendHttpRequest.
        /// </summary>
        private String m_strURL;
        /// <summary>
        /// Last JSON fragment built by getQueryString or assembled by hand in AddItemNew.
        /// GetProperty declares a local of the same name, so it leaves this field unchanged.
        /// </summary>
        private string querystring;
        /// <summary>
        /// Each read of this property constructs a fresh MOMOAPI, stores it in instance and returns
        /// it. Two reads therefore give two separate objects with separate request state, and
        /// anything set through one read is not visible through the next.
        /// </summary>
        public static MOMOAPI Instance
        {
            get {
                instance = new MOMOAPI();
                return instance;
            }
        }

        /// <summary>
        /// Returns the text last stored by invokeApi, or null when invokeApi has not run on this
        /// object.
        /// </summary>
        public string getResponseString()
        {
            return responseContent;
        }
        #endregion
        /// <summary>
        /// Encoding name that invokeApi passes to Encoding.GetEncoding when decoding the reply
        /// stream; SendHttpRequest does not read it and always decodes UTF-8.
        /// </summary>
        private string sRequestEncoding = "UTF-8";
        /// <summary>
        /// Copy of the last full request body built by either getMultipartData method. invokeApi
        /// appends its current text to the URL it opens, so the value here at the time of that call
        /// matters.
        /// </summary>
        private string bodypack = string.Empty;
        //建構子
        public MOMOAPI()
        {

            // The list starts empty. Operations assign a new list rather than adding to this one,
            // so nothing placed here at construction reaches a request.
            m_listParam = new List<KeyValuePair<string, string>>();

        }

        //20121026 新增 momo 之參數給予

        public void MOMOAPIKey()
        {

            #region API Key

            // Reads the current MOMOSetting values every time it runs, and both body builders call
            // it first, so each body carries the settings as they are at build time. Each Key
            // string is the exact JSON member name later written into loginInfo, so changing a key
            // string changes the request the service receives.
            _strAPIKey = new KeyValuePair<string, string>("ApiKey", MOMOSetting.apikey);
          
            _strshared_Secret = new KeyValuePair<string, string>("Secret", MOMOSetting.strshared_Secret);
         
            _entpCode = new KeyValuePair<string, string>("entpCode", MOMOSetting.entpCode);
          
            _entpID = new KeyValuePair<string, string>("entpID", MOMOSetting.entpID);
           
            _entpPwd = new KeyValuePair<string, string>("entpPwd", MOMOSetting.entpPwd);

            _otpBackNo = new KeyValuePair<string, string>("otpBackNo", MOMOSetting.otpBackNo);
            #endregion
        }
        /// <summary>
        /// Finds the record array in a reply by checking, in this order, for a dataList shape, a
        /// resultInfo shape, or a reply containing both successList and failList; anything else
        /// yields an empty JArray. The whole reply must be a JSON object: JObject.Parse throws on
        /// an array, on plain text or on an empty string, and that exception reaches the calling
        /// operation. Callers treat a Count of zero as no data or as failure.
        /// </summary>
        private JArray returnJsonData(string jsonstring)
        {
            // JObject.ToString re-serializes the reply in indented form, adding line breaks and
            // indentation. strJson is what the branches below parse; test is a flattened copy used
            // only to decide which branch applies.
            string strJson = JObject.Parse(jsonstring).ToString();
            JArray datalist = new JArray();
            string test = strJson;
            // Line breaks and tabs are removed only from the search copy, so values later parsed
            // from strJson keep them.
            test = test.Replace("\n", "");
            test = test.Replace("\r", "");
            test = test.Replace("\t", "");
            // The non-greedy pattern removes every <...> run, including any that sit inside string
            // values. test is only searched for the shape's key below; the records are parsed from
            // strJson, so values keep such text.
            System.Text.RegularExpressions.Regex r2 = new System.Text.RegularExpressions.Regex(@"<.*?>");
            test = r2.Replace(test, "");
            // Every backslash is removed from test too. strJson keeps its escapes, so a value holding
            // a quote still parses.
            test = test.Replace("\\", "");
            // IndexOf is a plain substring search over the whole flattened text, so the word can
            // match in a nested key or inside a value as well as at the top level. The text always
            // begins with an opening brace, so a real match is never at index 0 and the
            // greater-than-zero test works as a found check.
            if (test.IndexOf("dataList") > 0)
            {

                // A missing top-level dataList gives null here, which the else branch below
                // handles; a dataList whose value is not an array, including a JSON null, makes
                // the explicit cast throw InvalidCastException.
                JArray jObject = (JArray)JObject.Parse(strJson)["dataList"];
                JArray basicCheckMsgList = (JArray)JObject.Parse(strJson)["basicCheckMsgList"];

                // When the reply carries a top-level basicCheckMsgList, the dataList value is
                // taken as it is and the count fallback below is not tried.
                if (basicCheckMsgList != null)
                {
                    datalist = jObject;
                }
                else
                {
                    if (jObject != null)
                        datalist = jObject;
                    else
                    {
                        // Fallback for a reply that mentions dataList but has no top-level
                        // dataList array: the successList is returned only when totalCount and
                        // successCount match. For example totalCount 3 with successCount 3 returns
                        // the three success records, while successCount 2 returns an empty array,
                        // so a partly successful batch reads as no data.
                        JObject jo = JObject.Parse(strJson);
                        string totalCount = jo["totalCount"].ToString();
                        string successCount = jo["successCount"].ToString();
                        // The two counts are compared as text, so 3 and 3 match but 3 and 03 do
                        // not; a missing totalCount or successCount key makes ToString on the null
                        // result throw NullReferenceException.
                        if (successCount == totalCount)
                            datalist = JArray.Parse(jo["successList"].ToString());
                    }
                }
                        
            }else if(test.IndexOf("resultInfo") > 0)
            {

                // resultInfo holds a single object, so it is wrapped in a one-element array to
                // give callers the same list shape as the other branches; for example a resultInfo
                // of {"x":"1"} becomes [{"x":"1"}].
                JObject jObject = (JObject)JObject.Parse(strJson)["resultInfo"];
                JArray basicCheckMsgList = (JArray)JObject.Parse(strJson)["basicCheckMsgList"];
                
                if (basicCheckMsgList != null)
                {
                    datalist = JArray.Parse("[" + jObject.ToString() + "]");
                } else {
                    if (jObject != null)
                        datalist = JArray.Parse("[" + jObject.ToString() + "]");
                    else
                    {
                            
                            // Same count fallback as in the dataList branch, used when the text
                            // mentions resultInfo but the reply has no top-level resultInfo
                            // object.
                            JObject jo = JObject.Parse(strJson);
                            string totalCount = jo["totalCount"].ToString();
                            string successCount = jo["successCount"].ToString();
                            if (successCount == totalCount)
                                datalist = JArray.Parse(jo["successList"].ToString());
                        
                    }
                }
                   
            }else if(test.IndexOf("successList") > 0 && test.IndexOf("failList") > 0)
            {
                // Both words must appear in the text for this branch, but only the successList
                // records are returned; the failList records are read and not included in the
                // result, so failed items never reach the caller through this method.
                JArray jObject = (JArray)JObject.Parse(strJson)["successList"];
                JArray jObjectFail = (JArray)JObject.Parse(strJson)["failList"];
                datalist = jObject;
            }
           // A reply that matches none of the three shapes, such as an object carrying only an
           // error message, comes back as an empty array rather than an exception.
           return datalist;
        }
        //momo API
        private string invokeApi(string strUrl, byte[] data)
        {
            try
            {
                string asd = strUrl;
                int bin = data.Length;
                // The address opened is strUrl followed by the current bodypack text, so the body
                // most recently built by getMultipartData or getMultipartData2 becomes part of the
                // URL.
                HttpWebRequest oHTTPRequest = (HttpWebRequest)WebRequest.Create(strUrl + bodypack);

                //20121024新增
                oHTTPRequest.Method = "POST"; //一定要 , 不然相當於 get
                // Without the 100-continue handshake the body is sent right after the headers.
                // KeepAlive false closes the connection after one reply, and a null Proxy sends
                // the request directly, where SendHttpRequest keeps the configured proxy.
                oHTTPRequest.ServicePoint.Expect100Continue = false;
                oHTTPRequest.KeepAlive = false;
                oHTTPRequest.Proxy = null;
                oHTTPRequest.ContentType = "charset=utf-8";
                // ContentLength is the byte count of data, and the single Write below sends
                // exactly that many bytes, which HttpWebRequest requires before the request can
                // complete.
                oHTTPRequest.ContentLength = bin;


                Stream oReqstrm = oHTTPRequest.GetRequestStream();//開啟 HTTP 連線
                oReqstrm.Write(data, 0, bin);                     //上傳字串
                oReqstrm.Close();
                //接收回傳data
                HttpWebResponse oResponse = (HttpWebResponse)oHTTPRequest.GetResponse();//擷取回應內容

                // These two fields update only when GetResponse returns normally; an error status
                // throws before this line and leaves them as they were.
                m_lastStatusCode = oResponse.StatusCode;
                m_strLastStatusDesc = oResponse.StatusDescription;
                oReqstrm = oResponse.GetResponseStream();                                                              //開啟 HTTP 連線
                // The reply is decoded with the encoding named in sRequestEncoding, regardless of
                // any charset the server declares in its headers.
                System.IO.StreamReader sr = new System.IO.StreamReader(oReqstrm, Encoding.GetEncoding(sRequestEncoding)); //讀取傳輸編碼
                responseContent = sr.ReadToEnd();
                sr.Close();
                oReqstrm.Close();
                oResponse.Close();
                return responseContent;
            }
            catch (Exception e)
            {
                // The console line is the only separate trace of the failure; the same message
                // text is then returned as though it were the reply body.
                Console.Out.WriteLine(e.Message);
                return e.Message;
            }
        }

        /// <summary>
        /// Posts a JSON string encoded as UTF-8 and returns the reply body as text. It is static
        /// and touches no instance state, and every operation in this class that talks to the
        /// service sends its body through it, so changes here affect all of them.
        /// </summary>
        public static string SendHttpRequest(String requestURI, String json)
        {
            String jstr = json;
            string URI = requestURI;

            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(URI);
            byte[] data1 = Encoding.GetEncoding("UTF-8").GetBytes(jstr); //使用UTF 8 作為編碼
            webReq.Method = "POST";
            // ContentLength counts UTF-8 bytes, not characters: a ten-character body that includes
            // one CJK character is twelve bytes long, because that character takes three bytes.
            webReq.ContentLength = data1.Length;
            webReq.Accept = "application/json";
            webReq.ContentType = "application/json";
            // With AllowAutoRedirect on and a limit of one, the request follows at most one
            // redirect.
            webReq.MaximumAutomaticRedirections = 1;
            webReq.AllowAutoRedirect = true;


            // All calls through this method go through the proxy setting (app.config defaultProxy).
            // The body is written once, before the retry loop. Retries call GetResponse again on
            // the same request object and do not rebuild or resend the body.
            Stream reqStream = webReq.GetRequestStream();
            reqStream.Write(data1, 0, data1.Length);
            reqStream.Close();


            // Up to five GetResponse attempts. operationDone is set to true before each try and
            // back to false when it throws, so the loop stops at the first success; for example a
            // failure on the first attempt and a success on the second ends the loop with
            // retryCount at 2 and response set.
            int retryCount = 0;
            bool operationDone = false;
            HttpWebResponse response = null;
            while (retryCount < 5 && operationDone == false)
            {

                try
                {
                    operationDone = true;
                    // HttpWebRequest throws WebException for error status codes as well as for
                    // network failures, so an error reply also counts as a failed attempt here and
                    // the loop tries again.
                    response = (HttpWebResponse)webReq.GetResponse();


                }
                catch (Exception)
                {
                    operationDone = false;
                }
                // retryCount rises after every attempt, successful or not, which is what bounds
                // the loop at five passes.
                retryCount++;
            }
            // The reply is always decoded as UTF-8, whatever charset the server declares.
            StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            String result = sr.ReadToEnd();
            sr.Close();
            response.Close();
            return result;
        }

        //把所有的值串起來 , 組成傳送用的JSON內容
        private string getQueryString(List<KeyValuePair<string, string>> listpara, int islist)
        {
            String strResult = string.Empty;
            foreach (KeyValuePair<string, string> pair in listpara)
            {
                // Each of these three loops copies only the first pair with its key and then
                // stops, so a repeated doAction, zipFileData or printType appears once at the top
                // level.
                if (pair.Key == "doAction")
                {
                    strResult += "\"" + "doAction" + "\":\"" + pair.Value + "\",";
                    break;
                }
            }
            foreach (KeyValuePair<string, string> pair in listpara)
            {
                if (pair.Key == "zipFileData")
                {
                    strResult += "\"" + "zipFileData" + "\":\"" + pair.Value + "\",";
                    break;
                }
            }
            foreach (KeyValuePair<string, string> pair in listpara)
            {
                if (pair.Key == "printType")
                {
                    strResult += "\"" + "printType" + "\":\"" + pair.Value + "\",";
                    break;
                }
            }
            // An islist value other than 0 or 1 adds no wrapper at all, leaving the inner pairs
            // directly at the top level of the fragment.
            if (islist == 0)
                strResult += "\"sendInfo\":{";
            else if (islist == 1)
                strResult += "\"sendInfoList\":[{";
            foreach (KeyValuePair<string, string> pair in listpara)
            {
                // Only doAction is left out of the inner object, so zipFileData and printType,
                // when present, appear both at the top level and again inside sendInfo or
                // sendInfoList.
                if (pair.Key != "doAction")
                    strResult += "\"" + pair.Key + "\":\"" + pair.Value + "\",";
            }
            // Drops the comma left after the last pair. With doAction q, goodsCode A1 and islist 0
            // the text so far is "doAction":"q","sendInfo":{"goodsCode":"A1", and after trimming
            // and the closing brace it becomes "doAction":"q","sendInfo":{"goodsCode":"A1"}. An
            // empty list leaves an empty string, and Substring then throws
            // ArgumentOutOfRangeException.
            strResult = strResult.Substring(0, strResult.Length - 1);

            if (islist == 0)
                strResult += "}";
            else if (islist == 1)
                strResult += "}]";
            return strResult;
        }
        /// <summary>
        /// Wraps a fragment in a complete JSON object whose first member is loginInfo with entpID,
        /// entpCode and entpPwd, keeps a copy of the text in bodypack and returns its UTF-8 bytes.
        /// On any exception it writes the message to the console and returns null.
        /// </summary>
        private Byte[] getMultipartData(string querystring)
        {
            try
            {
                Byte[] bin;
                UTF8Encoding a = new UTF8Encoding();
                string strsendinfo = "";
                MOMOAPIKey();
                // The fragment is appended straight after the comma that closes loginInfo, so it
                // must begin with a member name rather than a comma or a brace.
                strsendinfo += "{\"loginInfo\":{";
                strsendinfo += "\"" + _entpID.Key + "\":\"" + _entpID.Value + "\",";
                strsendinfo += "\"" + _entpCode.Key + "\":\"" + _entpCode.Value + "\",";
                // entpPwd is the last member of loginInfo, and its line also writes the comma that
                // separates loginInfo from the fragment.
                strsendinfo += "\"" + _entpPwd.Key + "\":\"" + _entpPwd.Value + "\"},";
                strsendinfo += querystring;
                strsendinfo += "}";

                string a1 = strsendinfo;

                // bodypack is overwritten on every build, so it always holds the most recent body,
                // whichever operation built it.
                bodypack = strsendinfo;
                bin = a.GetBytes(strsendinfo);
                return bin;

            }
            catch (Exception e)
            {
                Console.Out.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds the same body as getMultipartData with otpBackNo added to loginInfo, and returns
        /// it as a string because SendHttpRequest does its own UTF-8 encoding. For the fragment
        /// "doAction":"q","sendInfo":{"goodsCode":"A1"} the body is the loginInfo object with its
        /// four members, a comma, that fragment and a closing brace. After a caught exception the
        /// null result goes on to SendHttpRequest, where encoding a null string throws.
        /// </summary>
        private string getMultipartData2(string querystring)
        {
            try
            {
                Byte[] bin;
                UTF8Encoding a = new UTF8Encoding();
                string strsendinfo = "";
                MOMOAPIKey();
                strsendinfo += "{\"loginInfo\":{";
                strsendinfo += "\"" + _entpID.Key + "\":\"" + _entpID.Value + "\",";
                strsendinfo += "\"" + _entpCode.Key + "\":\"" + _entpCode.Value + "\",";
                // otpBackNo sits between entpCode and entpPwd; the member order inside loginInfo
                // follows the order of these lines.
                strsendinfo += "\"" + _otpBackNo.Key + "\":\"" + _otpBackNo.Value + "\",";
                strsendinfo += "\"" + _entpPwd.Key + "\":\"" + _entpPwd.Value + "\"},";
                strsendinfo += querystring;
                strsendinfo += "}";

                string a1 = strsendinfo;

                bodypack = strsendinfo;
                return strsendinfo;

            }
            catch (Exception e)
            {
                Console.Out.WriteLine(e.Message);
                return null;
            }
        }
        #region 商品
		/// <summary>
		/// 
		/// </summary>
		/// <param name="type">0:上架,1:送審</param>
		/// <returns></returns>
        public bool Product_tempReportGoods(int type, string batchSupNo, string supGoodsName, string supGoodsName_salePoint, string supGoodsName_serial, string isPrompt, string isGift,
            string mainCategoryCode, string webBrandNo, string buyPrice, string salePrice, string custPrice, string goodsType, string temperatureType,
            string originCode, string width, string length, string height, string weight, string hasAs, string asDays, string asNote,      
            string isECWarehouse, string saleUnit, string isPointReachDate, string color, string size, string entpGoodsNo,
            string internationNo, string prepareQty, string ecFirstQty, string ecMinQty, string ecLeadTime,
            string specifiedDate, string lastSaleDate, string branchNameSingle, string branchSn, string routeMainGroup, string routeSubGroup, string routeBranchName,
            string drugGoodsCode, string isCommission, string isAcceptTravelCard, string isIncludeInstall, string recycleItem, string comments,
            string expDays, string etkPromoSdate, string etkPromoEdate, string etkOfflineDate, string trustBankCode,
            string outplaceSeq, string outplaceSeqRtn, string goodsSpec, string saleNotice, string giftDesc,
            string headline, string content, string detailInfo, string ecEntpReturnSeq, string agreed_delivery_yn)
        {
            // Reports one product as a single sendInfo object and returns true when returnJsonData
            // finds at least one record in the reply, false otherwise. type 0 sends doAction
            // tempReportGoods and type 1 sends verifyReportGoods; any other value adds no doAction
            // pair, so the body then carries none. Every other parameter is copied one to one
            // under its own name, in the listed order, into sendInfo.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            if (type == 0)
                m_listParam.Add(new KeyValuePair<string, string>("doAction", "tempReportGoods"));
            else if (type == 1)
                m_listParam.Add(new KeyValuePair<string, string>("doAction", "verifyReportGoods"));
            // zipFileData is always an empty string here; getQueryString copies it to the top
            // level and also keeps it inside sendInfo, so it appears twice in the body.
            m_listParam.Add(new KeyValuePair<string, string>("zipFileData", ""));
            m_listParam.Add(new KeyValuePair<string, string>("batchSupNo", batchSupNo));
            m_listParam.Add(new KeyValuePair<string, string>("supGoodsName", supGoodsName));
            m_listParam.Add(new KeyValuePair<string, string>("supGoodsName_salePoint", supGoodsName_salePoint));
            m_listParam.Add(new KeyValuePair<string, string>("supGoodsName_serial", supGoodsName_serial));
            m_listParam.Add(new KeyValuePair<string, string>("isPrompt", isPrompt));
            m_listParam.Add(new KeyValuePair<string, string>("isGift", isGift));
            m_listParam.Add(new KeyValuePair<string, string>("mainCategoryCode", mainCategoryCode));
            m_listParam.Add(new KeyValuePair<string, string>("webBrandNo", webBrandNo));
            m_listParam.Add(new KeyValuePair<string, string>("buyPrice", buyPrice));
            m_listParam.Add(new KeyValuePair<string, string>("salePrice", salePrice));
            m_listParam.Add(new KeyValuePair<string, string>("custPrice", custPrice));
            m_listParam.Add(new KeyValuePair<string, string>("goodsType", goodsType));
            m_listParam.Add(new KeyValuePair<string, string>("temperatureType", temperatureType));
            m_listParam.Add(new KeyValuePair<string, string>("originCode", originCode));
            m_listParam.Add(new KeyValuePair<string, string>("width", width));
            m_listParam.Add(new KeyValuePair<string, string>("length", length));
            m_listParam.Add(new KeyValuePair<string, string>("height", height));
            m_listParam.Add(new KeyValuePair<string, string>("weight", weight));
            m_listParam.Add(new KeyValuePair<string, string>("hasAs", hasAs));
            m_listParam.Add(new KeyValuePair<string, string>("asDays", asDays));
            m_listParam.Add(new KeyValuePair<string, string>("asNote", asNote));
            m_listParam.Add(new KeyValuePair<string, string>("isECWarehouse", isECWarehouse));
            m_listParam.Add(new KeyValuePair<string, string>("saleUnit", saleUnit));
            m_listParam.Add(new KeyValuePair<string, string>("isPointReachDate", isPointReachDate));
            m_listParam.Add(new KeyValuePair<string, string>("color", color));
            m_listParam.Add(new KeyValuePair<string, string>("size", size));
            m_listParam.Add(new KeyValuePair<string, string>("entpGoodsNo", entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("internationNo", internationNo));
            m_listParam.Add(new KeyValuePair<string, string>("prepareQty", prepareQty));
            m_listParam.Add(new KeyValuePair<string, string>("ecFirstQty", ecFirstQty));
            m_listParam.Add(new KeyValuePair<string, string>("ecMinQty", ecMinQty));
            m_listParam.Add(new KeyValuePair<string, string>("ecLeadTime", ecLeadTime));
            m_listParam.Add(new KeyValuePair<string, string>("specifiedDate", specifiedDate));
            m_listParam.Add(new KeyValuePair<string, string>("lastSaleDate", lastSaleDate));
            m_listParam.Add(new KeyValuePair<string, string>("branchNameSingle", branchNameSingle));
            m_listParam.Add(new KeyValuePair<string, string>("branchSn", branchSn));
            m_listParam.Add(new KeyValuePair<string, string>("routeMainGroup", routeMainGroup));
            m_listParam.Add(new KeyValuePair<string, string>("routeSubGroup", routeSubGroup));
            m_listParam.Add(new KeyValuePair<string, string>("routeBranchName", routeBranchName));
            m_listParam.Add(new KeyValuePair<string, string>("drugGoodsCode", drugGoodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("isCommission", isCommission));
            m_listParam.Add(new KeyValuePair<string, string>("isAcceptTravelCard", isAcceptTravelCard));
            m_listParam.Add(new KeyValuePair<string, string>("isIncludeInstall", isIncludeInstall));
            m_listParam.Add(new KeyValuePair<string, string>("recycleItem", recycleItem));
            m_listParam.Add(new KeyValuePair<string, string>("comments", comments));
            m_listParam.Add(new KeyValuePair<string, string>("expDays", expDays));
            m_listParam.Add(new KeyValuePair<string, string>("etkPromoSdate", etkPromoSdate));
            m_listParam.Add(new KeyValuePair<string, string>("etkPromoEdate", etkPromoEdate));
            m_listParam.Add(new KeyValuePair<string, string>("etkOfflineDate", etkOfflineDate));
            m_listParam.Add(new KeyValuePair<string, string>("trustBankCode", trustBankCode));
            m_listParam.Add(new KeyValuePair<string, string>("outplaceSeq", outplaceSeq));
            m_listParam.Add(new KeyValuePair<string, string>("outplaceSeqRtn", outplaceSeqRtn));
            m_listParam.Add(new KeyValuePair<string, string>("goodsSpec", goodsSpec));
            m_listParam.Add(new KeyValuePair<string, string>("saleNotice", saleNotice));
            m_listParam.Add(new KeyValuePair<string, string>("giftDesc", giftDesc));
            m_listParam.Add(new KeyValuePair<string, string>("headline", headline));
            m_listParam.Add(new KeyValuePair<string, string>("content", content));
            m_listParam.Add(new KeyValuePair<string, string>("detailInfo", detailInfo));
            m_listParam.Add(new KeyValuePair<string, string>("ecEntpReturnSeq", ecEntpReturnSeq));
            m_listParam.Add(new KeyValuePair<string, string>("agreed_delivery_yn", agreed_delivery_yn));

            // islist 0 places all product fields in one sendInfo object rather than a sendInfoList
            // array.
            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            JArray datalist = returnJsonData(m_strBoundary);
            // The raw reply stays in m_strBoundary; the result only says whether any record came
            // back, so a reply whose shape returnJsonData does not recognise reads as false.
            if (datalist.Count == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Sends tempReportGoods with item JSON built by the caller and returns the raw reply text
        /// without parsing it. json must hold one or more JSON objects separated by commas and
        /// without surrounding brackets, because this method supplies the brackets. zipstr becomes
        /// the top-level zipFileData value unescaped, so it must not contain double quotes or
        /// backslashes.
        /// </summary>
        public string AddItemNew(string json, string zipstr)
        {
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "tempReportGoods"));
            m_listParam.Add(new KeyValuePair<string, string>("zipFileData", zipstr));
            // Example: a json argument of {"a":"1"},{"a":"2"} becomes
            // "sendInfoList":[{"a":"1"},{"a":"2"}], a two-element array.
            json = "\"sendInfoList\":[" + json + "]";

            querystring = "";
            // These loops repeat getQueryString's top-level step by hand. The list holds no
            // printType pair, so the third loop adds nothing and the fragment is doAction,
            // zipFileData and then sendInfoList, in that order.
            foreach (KeyValuePair<string, string> pair in m_listParam)
            {
                if (pair.Key == "doAction")
                {
                    querystring += "\"" + "doAction" + "\":\"" + pair.Value + "\",";
                    break;
                }
            }
            foreach (KeyValuePair<string, string> pair in m_listParam)
            {
                if (pair.Key == "zipFileData")
                {
                    querystring += "\"" + "zipFileData" + "\":\"" + pair.Value + "\",";
                    break;
                }
            }
            foreach (KeyValuePair<string, string> pair in m_listParam)
            {
                if (pair.Key == "printType")
                {
                    querystring += "\"" + "printType" + "\":\"" + pair.Value + "\",";
                    break;
                }
            }
            // sendInfoList is appended without a trailing comma, so the fragment ends cleanly
            // before getMultipartData2 adds the closing brace.
            querystring += json;
            string test = getMultipartData2(querystring);
            
            m_strBoundary = SendHttpRequest(m_strURL, test);
            return m_strBoundary;
        }

        /// <summary>
        /// 傳入momo分類取得屬性
        /// </summary>
        /// <param name="catgId"></param>
        /// <returns></returns>
        public JArray GetProperty(string catgId)
        {
            // Sends only thirdCategoryCode, with no doAction, to a separate endpoint, and expects
            // the reply to be a bare JSON array, so the reply is not routed through
            // returnJsonData. catgId is inserted unescaped, and the local querystring here hides
            // the field of the same name, which keeps its previous value.
            m_strURL = "https://scmapi.momoshop.com.tw/api/v1/goods/basic_code/index/D1102.scm";
            string querystring = "\"thirdCategoryCode\":\"" + catgId + "\"";
            string test = getMultipartData2(querystring);
            m_strBoundary = "";
            m_strBoundary = SendHttpRequest(m_strURL, test);
            // A reply that is a JSON object, including an error object, makes JArray.Parse throw
            // JsonReaderException, which reaches the caller.
            JArray datalist = JArray.Parse(m_strBoundary);
            return datalist;
        }
        /// <summary>
        /// 取得商品款式及規格資訊
        /// </summary>
        /// <param name="goodsCode"></param>
        /// <param name="goodsName"></param>
        /// <param name="entpGoodsNo"></param>
        /// <param name="saleGB"></param>
        /// <returns></returns>
        public List<Product_GetMain_Simple> Product_queryGoodsBasicData(string goodsCode, string goodsName, string entpGoodsNo, string saleGB)
        {
            // Queries goods by code, name, supplier number and saleGB using doAction
            // queryGoodsQtyBasic and turns each returned record into a Product_GetMain_Simple.
            // Only five properties are filled, so SALEGB_NAME and SALE_PRICE stay null on these
            // records.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "queryGoodsQtyBasic"));
            m_listParam.Add(new KeyValuePair<string, string>("goodsCode", goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("goodsName", goodsName));
            m_listParam.Add(new KeyValuePair<string, string>("entpGoodsNo", entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("saleGB", saleGB));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Product_GetMain_Simple> returnList = new List<Product_GetMain_Simple>();
            JArray datalist = returnJsonData(m_strBoundary);
            // An empty or unrecognised reply gives an empty list, never null.
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                // The cast throws when a record is not a JSON object, and each key read below must
                // be present, because ToString on the null returned for a missing key throws
                // NullReferenceException.
                resultObj = (JObject)datalist[i];

                Product_GetMain_Simple productItemMain = new Product_GetMain_Simple();

                // For a string value JToken.ToString returns the text without surrounding quotes,
                // so Replace removes only quote characters inside the value itself; a JSON null
                // becomes an empty string, and a nested object or array loses every quote from its
                // serialized text.
                productItemMain.GOODS_CODE = resultObj["goods_code"].ToString().Replace("\"", "");
                productItemMain.GOODS_NAME = resultObj["goods_name"].ToString().Replace("\"", "");
                productItemMain.GOODSDT_CODE = resultObj["goodsdt_code"].ToString().Replace("\"", "");
                productItemMain.GOODSDT_INFO = resultObj["goodsdt_info"].ToString().Replace("\"", "");             
                productItemMain.ENTP_GOOD_NO = resultObj["entp_goods_no"].ToString().Replace("\"", "");             

                returnList.Add(productItemMain);
            }
            return returnList;
        }
        /// <summary>
        /// 檢查商品貨號是否有多個前綴, 有的話回傳goodsCode, 否則回傳空字串
        /// </summary>
        /// <param name="goodsCode"></param>
        /// <param name="goodsName"></param>
        /// <param name="entpGoodsNo"></param>
        /// <param name="saleGB"></param>
        /// <returns></returns>
        public string cynetraCheckSkuFunc(string goodsCode, string goodsName, string entpGoodsNo, string saleGB)
        {

            // Queries goods with doAction queryGoodsBasicData and checks whether the supplier
            // goods numbers in the reply fall under more than one distinct eight-character prefix.
            // It returns the goodsCode argument when there are two or more prefixes and an empty
            // string when there is one or none, which includes an empty or unrecognised reply.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "queryGoodsBasicData"));
            m_listParam.Add(new KeyValuePair<string, string>("goodsCode", goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("goodsName", goodsName));
            m_listParam.Add(new KeyValuePair<string, string>("entpGoodsNo", entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("saleGB", saleGB));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Product_GetMain_Simple> returnList = new List<Product_GetMain_Simple>();
            JArray datalist = returnJsonData(m_strBoundary);
            List<string> checkCou = new List<string>();
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];

                Product_GetMain_Simple productItemMain = new Product_GetMain_Simple();
                // This reply is read with the upper-case key ENTP_GOODS_NO, unlike the lower-case
                // entp_goods_no read in Product_queryGoodsBasicData.
                productItemMain.ENTP_GOOD_NO = resultObj["ENTP_GOODS_NO"].ToString().Replace("\"", "");
                // Substring(0, 8) throws ArgumentOutOfRangeException for a value shorter than
                // eight characters. Example: ABCD1234-01 and ABCD1234-02 share the prefix ABCD1234
                // and the method returns an empty string, while ABCD1234-01 and WXYZ5678-01 give
                // two prefixes and goodsCode is returned.
                if (!checkCou.Contains(productItemMain.ENTP_GOOD_NO.Substring(0, 8)))
                {
                    checkCou.Add(productItemMain.ENTP_GOOD_NO.Substring(0, 8));
                }
                returnList.Add(productItemMain);
            }
            // checkCou holds each distinct prefix once, so its Count is the number of different
            // prefixes seen.
            if (checkCou.Count > 1)
            {

                return goodsCode;
            }
            else
            {
                return "";
            }
            
        }

        /// <summary>
        /// 傳入momo GoodsCode取得商品數量及其他資訊 (包含stock參數)
        /// </summary>
        /// <param name="goodsCode"></param>
        /// <param name="goodsName"></param>
        /// <param name="entpGoodsNo"></param>
        /// <param name="op"></param>
        /// <param name="stockQTY"></param>
        /// <param name="redLightFlag"></param>
        /// <param name="saleGB"></param>
        /// <param name="autoBaljumSel"></param>
        /// <param name="isAtmYn"></param>
        /// <returns>返回結果將其儲存於'Product_GetMain'內容</returns>
        public List<Product_GetMain> Product_QueryGoodsQty(string goodsCode, string goodsName, string entpGoodsNo, string op, string stockQTY, string redLightFlag, string saleGB, string autoBaljumSel, string isAtmYn)
        {
            // Uses the same doAction as Product_queryGoodsBasicData with stock, flag and other
            // filters added, and maps seven keys per record into Product_GetMain; the remaining
            // properties of that class stay null. Every pair is added unconditionally, so empty
            // filters are still sent as empty strings.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "queryGoodsQtyBasic"));
            m_listParam.Add(new KeyValuePair<string, string>("goodsCode", goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("goodsName", goodsName));
            m_listParam.Add(new KeyValuePair<string, string>("entpGoodsNo", entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("op", op));
            m_listParam.Add(new KeyValuePair<string, string>("stockQTY", stockQTY));
            m_listParam.Add(new KeyValuePair<string, string>("redLightFlag", redLightFlag));
            m_listParam.Add(new KeyValuePair<string, string>("saleGB", saleGB));
            m_listParam.Add(new KeyValuePair<string, string>("autoBaljumSel", autoBaljumSel));
            m_listParam.Add(new KeyValuePair<string, string>("isAtmYn", isAtmYn));

            // islist 0: all nine filters travel in one sendInfo object.
            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Product_GetMain> returnList = new List<Product_GetMain>();
            
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
                return returnList;
            for (int i = 0; i < datalist.Count; i++)
            {
                // Parsing the record's text gives a separate JObject and throws when the record is
                // not an object, so one malformed record stops the whole call instead of being
                // skipped.
                JObject resultObj = JObject.Parse(datalist[i].ToString());
                Product_GetMain productItemMain = new Product_GetMain();
                productItemMain.GOODS_CODE = resultObj["goods_code"].ToString().Replace("\"", "");
                productItemMain.GOODS_NAME = resultObj["goods_name"].ToString().Replace("\"", "");
                productItemMain.GOODSDT_CODE = resultObj["goodsdt_code"].ToString().Replace("\"", "");
                productItemMain.GOODSDT_INFO = resultObj["goodsdt_info"].ToString().Replace("\"", "");
                productItemMain.ORDER_COUNSEL_QTY = resultObj["order_counsel_qty"].ToString().Replace("\"", "");
                productItemMain.SYSLAST = resultObj["syslast"].ToString().Replace("\"", "");
                productItemMain.ENTP_GOODS_NO = resultObj["entp_goods_no"].ToString().Replace("\"", "");
                returnList.Add(productItemMain);
            }
            return returnList;

        }
        /// <summary>
        /// 調整數量,控制數量位於增加或減少
        /// </summary>
        /// <param name="goodsCode"></param>
        /// <param name="goodsName"></param>
        /// <param name="goodsdtCode"></param>
        /// <param name="goodsdtInfo"></param>
        /// <param name="orderCounselQty"></param>
        /// <param name="addReduceQty"></param>
        /// <param name="baljuChgFlag"></param>
        /// <returns></returns>
        public bool Product_changeGoodsQty(string goodsCode, string goodsName, string goodsdtCode, string goodsdtInfo, string orderCounselQty, string addReduceQty, string baljuChgFlag)
        {
            // Sends the quantity change with islist 1, so the fields travel as the single element
            // of a sendInfoList array and the fragment reads
            // "doAction":"changeGoodsQty","sendInfoList":[{ ... }]. Returns true when any record
            // comes back and false for an empty or unrecognised reply.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "changeGoodsQty"));
            m_listParam.Add(new KeyValuePair<string, string>("goodsCode", goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("goodsName", goodsName));
            m_listParam.Add(new KeyValuePair<string, string>("goodsdtCode", goodsdtCode));
            m_listParam.Add(new KeyValuePair<string, string>("goodsdtInfo", goodsdtInfo));
            m_listParam.Add(new KeyValuePair<string, string>("orderCounselQty", orderCounselQty));
            m_listParam.Add(new KeyValuePair<string, string>("addReduceQty", addReduceQty));
            m_listParam.Add(new KeyValuePair<string, string>("baljuChgFlag", baljuChgFlag));

            querystring = getQueryString(m_listParam, 1);

            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// 上下架
        /// </summary>
        /// <param name="goodsCode"></param>
        /// <param name="goodsName"></param>
        /// <param name="entpGoodsNo"></param>
        /// <param name="saleGB"></param>
        /// <param name="delyType"></param>
        /// <param name="outForNoGoods"></param>
        /// <returns></returns>
        public bool Product_queryOnOffShelf(string goodsCode, string goodsName, string entpGoodsNo, string saleGB, string delyType, string outForNoGoods)
        {
            // Also uses the one-element sendInfoList form (islist 1) and reduces the reply to
            // whether returnJsonData found any record.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "queryOnOffShelf"));
            m_listParam.Add(new KeyValuePair<string, string>("goodsCode", goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("goodsName", goodsName));
            m_listParam.Add(new KeyValuePair<string, string>("entpGoodsNo", entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("saleGB", saleGB));
            m_listParam.Add(new KeyValuePair<string, string>("delyType", delyType));
            m_listParam.Add(new KeyValuePair<string, string>("outForNoGoods", outForNoGoods));

            querystring = getQueryString(m_listParam, 1);

            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
                return false;
            else
                return true;
        }
        #endregion

        #region 分類
        public bool Category_others()
        {
            // Posts a fixed categoryName literal, with no doAction, to a separate endpoint and
            // returns true when returnJsonData finds any record in the reply.
            m_strBoundary = "";
            m_strURL = "https://scmapi.momoshop.com.tw/api/v1/goods/basic_code/category/D1102.scm";
            // The pair is written as a ready-made fragment that bypasses getQueryString, so
            // neither doAction nor a sendInfo wrapper is sent.
            string categoryName = "\"categoryName\":\"SELBEVO\"";
            string test = getMultipartData2(categoryName);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 傳入層級和上層CODE 取回momo分類其基礎助碼
        /// </summary>
        /// <param name="level">層級</param>
        /// <param name="code">上層CODE</param>
        public void Category_DownLoad(int level, string code)
        {
            // Walks the category tree by recursion: each call sends one request for the children
            // of code at the given level and, for levels below 4, calls itself once per returned
            // category with level plus one. At level 1 only the category with code 1300000000 is
            // followed, so the walk covers one subtree. The method returns nothing; the parsed
            // records serve only to drive the recursion.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "queryGoodsBasicCode"));
            // item is sent as 1 here and as 4 in the parameterless overload; the empty brand,
            // address and flag values are still sent as empty strings.
            m_listParam.Add(new KeyValuePair<string, string>("item", "1"));
            m_listParam.Add(new KeyValuePair<string, string>("level", level.ToString()));
            m_listParam.Add(new KeyValuePair<string, string>("code", code));
            m_listParam.Add(new KeyValuePair<string, string>("brandEng", ""));
            m_listParam.Add(new KeyValuePair<string, string>("brandChi", ""));
            m_listParam.Add(new KeyValuePair<string, string>("address", ""));
            m_listParam.Add(new KeyValuePair<string, string>("flag", ""));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            JArray datalist = returnJsonData(m_strBoundary);
            // The recursive calls overwrite m_strBoundary, m_listParam and querystring on this
            // same instance, but the loop iterates over the local datalist parsed before
            // recursing, so the remaining siblings are still visited. Each record must be a JSON
            // object carrying displayYn, categoryName and categoryCode, or the cast or ToString
            // throws and ends the whole walk.
            foreach (JObject resultObj in datalist)
            {

                string displayYn = resultObj["displayYn"].ToString();
                string categoryName = resultObj["categoryName"].ToString();         
                string categoryCode = resultObj["categoryCode"].ToString();

                // Non-matching level 1 categories are skipped with continue, so they are never
                // requested or recursed into.
                if (level == 1)
                {
                    if (categoryCode != "1300000000" )
                    {
                        continue;
                    }
                }
                // Example: a level 1 call returning codes X and 1300000000 recurses only for
                // 1300000000 at level 2; every level 2 and level 3 code recurses one level
                // further, and each level 4 call still sends its own request but makes no further
                // calls.
                if (level < 4)
                {
                    Category_DownLoad(level + 1, categoryCode);
                }
            }
        }
        /// <summary>
        /// 下載分類基礎碼
        /// </summary>
        public void Category_DownLoad()
        {
            // Sends a single queryGoodsBasicCode request with item 4, level 1 and empty code,
            // brand, address and flag values, and parses the reply through returnJsonData without
            // returning it; the parse still throws if the reply is not a JSON object.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/GoodsServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "queryGoodsBasicCode"));
            m_listParam.Add(new KeyValuePair<string, string>("item", "4"));
            m_listParam.Add(new KeyValuePair<string, string>("level", "1"));
            m_listParam.Add(new KeyValuePair<string, string>("code", ""));
            m_listParam.Add(new KeyValuePair<string, string>("brandEng", ""));
            m_listParam.Add(new KeyValuePair<string, string>("brandChi", ""));
            m_listParam.Add(new KeyValuePair<string, string>("address", ""));
            m_listParam.Add(new KeyValuePair<string, string>("flag", ""));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            JArray datalist = returnJsonData(m_strBoundary);
        }
        #endregion

        #region 訂單
        #region 一般件 conpany
        /// <summary>
        /// 訂單一般件(全月櫃、公司倉)未出貨訂單查詢
        /// </summary>
        /// <param name="company_fr_dd"></param>
        /// <param name="company_fr_hh"></param>
        /// <param name="company_fr_mm"></param>
        /// <param name="company_to_dd"></param>
        /// <param name="company_to_hh"></param>
        /// <param name="company_to_mm"></param>
        /// <param name="company_receiver"></param>
        /// <param name="company_goodsCode"></param>
        /// <param name="company_orderNo"></param>
        /// <param name="company_entpGoodsNo"></param>
        /// <param name="company_orderGb"></param>
        /// <returns></returns>
        public List<Order_GetMain> Order_unsendCompanyQuery(string company_fr_dd, string company_fr_hh, string company_fr_mm, string company_to_dd, string company_to_hh, string company_to_mm, string company_receiver, string company_goodsCode, string company_orderNo, string company_entpGoodsNo, string company_orderGb)
        {
            // Queries unshipped orders for a time window and filters and maps each record into an
            // Order_GetMain. Both date parameters have every hyphen turned into a slash, so a
            // YYYY-MM-DD value goes out as YYYY/MM/DD, and a null date makes Replace throw
            // NullReferenceException before any request is sent. Hour and minute values pass
            // through unchanged.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendCompanyQuery"));
            m_listParam.Add(new KeyValuePair<string, string>("company_fr_dd", company_fr_dd.Replace("-", "/")));
            m_listParam.Add(new KeyValuePair<string, string>("company_fr_hh", company_fr_hh));
            m_listParam.Add(new KeyValuePair<string, string>("company_fr_mm", company_fr_mm));
            m_listParam.Add(new KeyValuePair<string, string>("company_to_dd", company_to_dd.Replace("-", "/")));
            m_listParam.Add(new KeyValuePair<string, string>("company_to_hh", company_to_hh));
            m_listParam.Add(new KeyValuePair<string, string>("company_to_mm", company_to_mm));
            m_listParam.Add(new KeyValuePair<string, string>("company_receiver", company_receiver));
            m_listParam.Add(new KeyValuePair<string, string>("company_goodsCode", company_goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("company_orderNo", company_orderNo));
            m_listParam.Add(new KeyValuePair<string, string>("company_entpGoodsNo", company_entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("company_orderGb", company_orderGb));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_GetMain> returnList = new List<Order_GetMain>();

            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();         
                resultObj = (JObject)datalist[i];

                Order_GetMain obj = new Order_GetMain();

                obj.itemNo = resultObj["itemNo"].ToString().Replace("\"", "");
                obj.isRedStr = resultObj["isRedStr"].ToString().Replace("\"", "");
                obj.completeOrderNo = resultObj["completeOrderNo"].ToString().Replace("\"", "");
                obj.remark5VStr = resultObj["remark5VStr"].ToString().Replace("\"", "");
                obj.msgNote = resultObj["msgNote"].ToString().Replace("\"", "");
                obj.scmDelyDate = resultObj["scmDelyDate"].ToString().Replace("\"", "");
                // delyGbStr is the only key allowed to be missing here and then becomes an empty
                // string; every other missing key throws NullReferenceException.
                obj.delyGbStr = resultObj["delyGbStr"] != null?resultObj["delyGbStr"].ToString().Replace("\"", ""):"";
                obj.slipNo = resultObj["slipNo"].ToString().Replace("\"", "");
                obj.orderGbStr = resultObj["orderGbStr"].ToString().Replace("\"", "");
                obj.msg = resultObj["msg"].ToString().Replace("\"", "");
                obj.lastPricDate = resultObj["lastPricDate"].ToString().Replace("\"", "");
                obj.delyHopeDate = resultObj["delyHopeDate"].ToString().Replace("\"", "");
                obj.receiver = resultObj["receiver"].ToString().Replace("\"", "");
                obj.receiverTel = resultObj["receiverTel"].ToString().Replace("\"", "");
                obj.receiverMobile = resultObj["receiverMobile"].ToString().Replace("\"", "");
                obj.postNo = resultObj["postNo"].ToString().Replace("\"", "");
                obj.receiverAddr = resultObj["receiverAddr"].ToString().Replace("\"", "");
                obj.entpGoodsNo = resultObj["entpGoodsNo"].ToString().Replace("\"", "");
                obj.goodsCode = resultObj["goodsCode"].ToString().Replace("\"", "");
                obj.goodsName = resultObj["goodsName"].ToString().Replace("\"", "");
                obj.goodsDtCode = resultObj["goodsDtCode"].ToString().Replace("\"", "");
                obj.goodsDtInfo = resultObj["goodsDtInfo"].ToString().Replace("\"", "");
                obj.syslast = resultObj["syslast"].ToString().Replace("\"", "");
                obj.buyPrice = resultObj["buyPrice"].ToString().Replace("\"", "");
                obj.describeNote = resultObj["describeNote"].ToString().Replace("\"", "");
                obj.custName = resultObj["custName"].ToString().Replace("\"", "");
                obj.invoiceNo = resultObj["invoiceNo"].ToString().Replace("\"", "");
                obj.invoiceDate = resultObj["invoiceDate"].ToString().Replace("\"", "");
                obj.custId = resultObj["custId"].ToString().Replace("\"", "");
                obj.packYnStr = resultObj["packYnStr"].ToString().Replace("\"", "");
                obj.claimReason = resultObj["claimReason"].ToString().Replace("\"", "");               

                returnList.Add(obj);
            }

            return returnList;
        }
        /// <summary>
        /// 一般件未出貨訂單確認出貨
        /// </summary>
        /// <param name="completeOrderNo"></param>
        /// <param name="remark5VStr"></param>
        /// <param name="msgNote"></param>
        /// <param name="scmDelyDate"></param>
        /// <param name="delyGbStr"></param>
        /// <param name="slipNo"></param>
        /// <returns></returns>
        public List<Order_ConfirmMain> Order_unsendCompanyConfirm(string completeOrderNo, string remark5VStr, string msgNote, string scmDelyDate, string delyGbStr, string slipNo)
        {
            // Confirms shipment with islist 1, so the fields go inside a one-element sendInfoList
            // array, and maps the counts and lists of each reply record into Order_ConfirmMain.
            // List values are kept as text; when the reply holds an array in one of them, Replace
            // strips all the quotes from its serialized form.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendCompanyConfirm"));
            m_listParam.Add(new KeyValuePair<string, string>("completeOrderNo", completeOrderNo));
            m_listParam.Add(new KeyValuePair<string, string>("remark5VStr", remark5VStr));
            m_listParam.Add(new KeyValuePair<string, string>("msgNote", msgNote));
            m_listParam.Add(new KeyValuePair<string, string>("scmDelyDate", scmDelyDate));
            m_listParam.Add(new KeyValuePair<string, string>("delyGbStr", delyGbStr));
            m_listParam.Add(new KeyValuePair<string, string>("slipNo", slipNo));

            querystring = getQueryString(m_listParam, 1);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_ConfirmMain> returnList = new List<Order_ConfirmMain>();

            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];

                Order_ConfirmMain obj = new Order_ConfirmMain();

                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.confirmOkCnt = resultObj["confirmOkCnt"].ToString().Replace("\"", "");
                obj.confirmOkList = resultObj["confirmOkList"].ToString().Replace("\"", "");
                obj.confirmFailCnt = resultObj["confirmFailCnt"].ToString().Replace("\"", "");
                obj.confirmFailList = resultObj["confirmFailList"].ToString().Replace("\"", "");
                obj.saveMsgOkCnt = resultObj["saveMsgOkCnt"].ToString().Replace("\"", "");
                obj.saveMsgFailCnt = resultObj["saveMsgFailCnt"].ToString().Replace("\"", "");
                obj.saveMsgFailList = resultObj["saveMsgFailList"].ToString().Replace("\"", "");
                obj.addCounselOkCnt = resultObj["addCounselOkCnt"].ToString().Replace("\"", "");
                obj.addCounselFailCnt = resultObj["addCounselFailCnt"].ToString().Replace("\"", "");
                obj.addCounselFailList = resultObj["addCounselFailList"].ToString().Replace("\"", "");
                // The reply keys setZeroOkCnt, setZeroFailCnt and setZeroFailList are stored in
                // properties named setZeroOkCount, setZeroFailCount and setZeroMsgList.
                obj.setZeroOkCount = resultObj["setZeroOkCnt"].ToString().Replace("\"", "");
                obj.setZeroFailCount = resultObj["setZeroFailCnt"].ToString().Replace("\"", "");
                obj.setZeroMsgList = resultObj["setZeroFailList"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }
        #endregion
        #region 快速件 store
        /// <summary>
        /// 訂單快速件訂單查詢
        /// </summary>
        /// <param name="stores_fr_dd"></param>
        /// <param name="stores_fr_hh"></param>
        /// <param name="stores_fr_mm"></param>
        /// <param name="stores_to_dd"></param>
        /// <param name="stores_to_hh"></param>
        /// <param name="stores_to_mm"></param>
        /// <param name="stores_receiver"></param>
        /// <param name="stores_goodsCode"></param>
        /// <param name="stores_orderNo"></param>
        /// <param name="stores_entpGoodsNo"></param>
        /// <param name="stores_special"></param>
        /// <param name="dely_gb"></param>
        /// <returns></returns>
        public List<Order_SMGetMain> Order_unsendStoresQuery(string stores_fr_dd, string stores_fr_hh, string stores_fr_mm, string stores_to_dd, string stores_to_hh, string stores_to_mm, string stores_receiver, string stores_goodsCode, string stores_orderNo, string stores_entpGoodsNo, string stores_special, string dely_gb)
        {
            // Queries fast-delivery orders; both dates get the same hyphen-to-slash change as in
            // the company query, and each record is mapped into Order_SMGetMain.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendStoresQuery"));
            m_listParam.Add(new KeyValuePair<string, string>("stores_fr_dd", stores_fr_dd.Replace("-", "/")));
            m_listParam.Add(new KeyValuePair<string, string>("stores_fr_hh", stores_fr_hh));
            m_listParam.Add(new KeyValuePair<string, string>("stores_fr_mm", stores_fr_mm));
            m_listParam.Add(new KeyValuePair<string, string>("stores_to_dd", stores_to_dd.Replace("-", "/")));
            m_listParam.Add(new KeyValuePair<string, string>("stores_to_hh", stores_to_hh));
            m_listParam.Add(new KeyValuePair<string, string>("stores_to_mm", stores_to_mm));
            m_listParam.Add(new KeyValuePair<string, string>("stores_receiver", stores_receiver));
            m_listParam.Add(new KeyValuePair<string, string>("stores_goodsCode", stores_goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("stores_orderNo", stores_orderNo));
            m_listParam.Add(new KeyValuePair<string, string>("stores_entpGoodsNo", stores_entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("stores_special", stores_special));
            // dely_gb is left out entirely when it equals an empty string. A null value is not
            // equal to an empty string, so it is added, and because concatenating null yields
            // nothing it goes out as an empty string value.
            if (dely_gb != "")
                m_listParam.Add(new KeyValuePair<string, string>("dely_gb", dely_gb));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_SMGetMain> returnList = new List<Order_SMGetMain>();

            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();

                resultObj = (JObject)datalist[i];

                Order_SMGetMain obj = new Order_SMGetMain();
                obj.itemNo = resultObj["itemNo"].ToString().Replace("\"", "");
                obj.isRedStr = resultObj["isRedStr"].ToString().Replace("\"", "");
                obj.remark5VStr = resultObj["remark5VStr"].ToString().Replace("\"", "");
                obj.msgNote = resultObj["msgNote"].ToString().Replace("\"", "");
                obj.storeIdName = resultObj["storeIdName"].ToString().Replace("\"", "");
                obj.completeOrderNo = resultObj["completeOrderNo"].ToString().Replace("\"", "");
                obj.reason = resultObj["reason"].ToString().Replace("\"", "");
                obj.receiverMask = resultObj["receiverMask"].ToString().Replace("\"", "");
                // The reply key receiver fills the capitalised Receiver property of
                // Order_SMGetMain.
                obj.Receiver = resultObj["receiver"].ToString().Replace("\"", "");
                obj.orderGbStr = resultObj["orderGbStr"].ToString().Replace("\"", "");
                obj.msg = resultObj["msg"].ToString().Replace("\"", "");
                obj.lastPricDate = resultObj["lastPricDate"].ToString().Replace("\"", "");
                obj.delyHopeDate = resultObj["delyHopeDate"].ToString().Replace("\"", "");
                obj.entpGoodsNo = resultObj["entpGoodsNo"].ToString().Replace("\"", "");
                obj.goodsCode = resultObj["goodsCode"].ToString().Replace("\"", "");
                obj.goodsName = resultObj["goodsName"].ToString().Replace("\"", "");
                obj.goodsDtCode = resultObj["goodsDtCode"].ToString().Replace("\"", "");
                obj.goodsDtInfo = resultObj["goodsDtInfo"].ToString().Replace("\"", "");
                obj.syslast = resultObj["syslast"].ToString().Replace("\"", "");
                obj.buyPrice = resultObj["buyPrice"].ToString().Replace("\"", "");
                obj.describeNote = resultObj["describeNote"].ToString().Replace("\"", "");
                obj.custNameMask = resultObj["custNameMask"].ToString().Replace("\"", "");
                obj.invoiceDate = resultObj["invoiceDate"].ToString().Replace("\"", "");
                obj.custId = resultObj["custId"].ToString().Replace("\"", "");
                obj.packYnStr = resultObj["packYnStr"].ToString().Replace("\"", "");
                obj.boxYn = resultObj["boxYn"].ToString().Replace("\"", "");
   
                returnList.Add(obj);
            }
            return returnList;
        }
        /// <summary>
        /// 快速件檢貨確認
        /// </summary>
        /// <param name="completeOrderNo"></param>
        /// <param name="remark5VStr"></param>
        /// <param name="msgNote"></param>
        /// <returns></returns>
        public List<Order_SMCatgoConfirmMain> Order_unsendStoresCheckGoods(string completeOrderNo, string remark5VStr, string msgNote)
        {
            // Sends the goods check for completeOrderNo in the single sendInfo object form (islist
            // 0), while Order_unsendCompanyConfirm uses the array form, and maps each reply record
            // into Order_SMCatgoConfirmMain.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendStoresCheckGoods"));
            m_listParam.Add(new KeyValuePair<string, string>("completeOrderNo", completeOrderNo));
            m_listParam.Add(new KeyValuePair<string, string>("remark5VStr", remark5VStr));
            m_listParam.Add(new KeyValuePair<string, string>("msgNote", msgNote));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_SMCatgoConfirmMain> returnList = new List<Order_SMCatgoConfirmMain>();
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];

                Order_SMCatgoConfirmMain obj = new Order_SMCatgoConfirmMain();
                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.saveMsgOkCnt = resultObj["saveMsgOkCnt"].ToString().Replace("\"", "");
                obj.saveMsgFailCnt = resultObj["saveMsgFailCnt"].ToString().Replace("\"", "");
                obj.saveMsgFailList = resultObj["saveMsgFailList"].ToString().Replace("\"", "");
                obj.addCounselOkCnt = resultObj["addCounselOkCnt"].ToString().Replace("\"", "");
                obj.addCounselFailCnt = resultObj["addCounselFailCnt"].ToString().Replace("\"", "");
                obj.addCounselFailList = resultObj["addCounselFailList"].ToString().Replace("\"", "");
                obj.setZeroOkCnt = resultObj["setZeroOkCnt"].ToString().Replace("\"", "");
                // This reply is read with the keys setZeroFailCount and setZeroMsgList, not the
                // setZeroFailCnt and setZeroFailList keys read in Order_unsendCompanyConfirm; a
                // record lacking any key read here throws.
                obj.setZeroFailCount = resultObj["setZeroFailCount"].ToString().Replace("\"", "");
                obj.setZeroMsgList = resultObj["setZeroMsgList"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }

        /// <summary>
        /// 快速件併箱
        /// </summary>
        /// <param name="completeOrderNo"></param>
        /// <param name="boxYn"></param>
        /// <param name="remark5VStr"></param>
        /// <returns></returns>
        public List<Order_SMCombineMain> Order_unsendStoresCombineBox(string completeOrderNo, string boxYn, string remark5VStr)
        {
            // Sends the box merge request for completeOrderNo with boxYn and remark5VStr in
            // sendInfo and maps each reply record's counts and fail lists into
            // Order_SMCombineMain.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendStoresCombineBox"));
            m_listParam.Add(new KeyValuePair<string, string>("completeOrderNo", completeOrderNo));
            m_listParam.Add(new KeyValuePair<string, string>("boxYn", boxYn));
            m_listParam.Add(new KeyValuePair<string, string>("remark5VStr", remark5VStr));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_SMCombineMain> returnList = new List<Order_SMCombineMain>();
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];

                Order_SMCombineMain obj = new Order_SMCombineMain();
                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.combineOkCnt = resultObj["combineOkCnt"].ToString().Replace("\"", "");
                obj.combineFailCnt = resultObj["combineFailCnt"].ToString().Replace("\"", "");
                obj.combineFailList = resultObj["combineFailList"].ToString().Replace("\"", "");
                obj.combineUsedCnt = resultObj["combineUsedCnt"].ToString().Replace("\"", "");
                obj.addCounselFailList = resultObj["addCounselFailList"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }
        /// <summary>
        /// 快速件出貨完成
        /// </summary>
        /// <param name="completeOrderNo"></param>
        /// <param name="remark5VStr"></param>
        /// <returns></returns>
        public List<Order_SMConfirmMain> Order_unsendStoresFinish(string completeOrderNo, string remark5VStr)
        {
            // Marks fast-delivery orders finished and maps each reply record's ok, fail and repeat
            // counts with their lists into Order_SMConfirmMain.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendStoresFinish"));
            m_listParam.Add(new KeyValuePair<string, string>("completeOrderNo", completeOrderNo));
            m_listParam.Add(new KeyValuePair<string, string>("remark5VStr", remark5VStr));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_SMConfirmMain> returnList = new List<Order_SMConfirmMain>();

            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];
                Order_SMConfirmMain obj = new Order_SMConfirmMain();
                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.confirmOkCnt = resultObj["confirmOkCnt"].ToString().Replace("\"", "");
                obj.confirmOkList = resultObj["confirmOkList"].ToString().Replace("\"", "");
                obj.confirmFailCnt = resultObj["confirmFailCnt"].ToString().Replace("\"", "");
                obj.confirmFailList = resultObj["confirmFailList"].ToString().Replace("\"", "");
                obj.confirmRepeatCnt = resultObj["confirmRepeatCnt"].ToString().Replace("\"", "");
                obj.confirmRepeatList = resultObj["confirmRepeatList"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }
        /// <summary>
        /// 列印未出貨單PDF檔
        /// </summary>
        /// <param name="completeOrderNo"></param>
        /// <returns></returns>
        public List<Order_SMPrintMain> Order_unsendStoresPrintPdf(string completeOrderNo)
        {
            // Requests print data for completeOrderNo and returns one Order_SMPrintMain per reply
            // record. pdfData is kept as the reply's text with quote characters removed; turning
            // it into a file is left to the caller.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendStoresPrintPdf"));
            // printType dt sits second in the list, but getQueryString writes it at the top level
            // after doAction regardless of its position, and again inside sendInfo.
            m_listParam.Add(new KeyValuePair<string, string>("printType", "dt"));
            m_listParam.Add(new KeyValuePair<string, string>("completeOrderNo", completeOrderNo));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_SMPrintMain> returnList = new List<Order_SMPrintMain>();

            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];
                Order_SMPrintMain obj = new Order_SMPrintMain();
                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.pdfData = resultObj["pdfData"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }
        #endregion
        #region 三角 third
        /// <summary>
        /// 訂單指定派送訂單查詢
        /// </summary>
        /// <param name="third_fr_dd"></param>
        /// <param name="third_fr_hh"></param>
        /// <param name="third_fr_mm"></param>
        /// <param name="third_to_dd"></param>
        /// <param name="third_to_hh"></param>
        /// <param name="third_to_mm"></param>
        /// <param name="third_receiver"></param>
        /// <param name="third_goodsCode"></param>
        /// <param name="third_orderNo"></param>
        /// <param name="third_entpGoodsNo"></param>
        /// <param name="third_orderGb"></param>
        /// <param name="third_delyGb"></param>
        /// <param name="third_delyTemp"></param>
        /// <returns></returns>
        public List<Order_ThdGetMain> unsendThirdQuery(string third_fr_dd, string third_fr_hh, string third_fr_mm, string third_to_dd, string third_to_hh, string third_to_mm, string third_receiver, string third_goodsCode, string third_orderNo, string third_entpGoodsNo, string third_orderGb, string third_delyGb, string third_delyTemp)
        {
            // Queries designated-delivery orders with the same hyphen-to-slash date handling as
            // the other unsent-order queries and maps thirty-three keys per record into
            // Order_ThdGetMain; each of those keys must be present in every record.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "unsendThirdQuery"));
            m_listParam.Add(new KeyValuePair<string, string>("third_fr_dd", third_fr_dd.Replace("-", "/")));
            m_listParam.Add(new KeyValuePair<string, string>("third_fr_hh", third_fr_hh));
            m_listParam.Add(new KeyValuePair<string, string>("third_fr_mm", third_fr_mm));
            m_listParam.Add(new KeyValuePair<string, string>("third_to_dd", third_to_dd.Replace("-", "/")));
            m_listParam.Add(new KeyValuePair<string, string>("third_to_hh", third_to_hh));
            m_listParam.Add(new KeyValuePair<string, string>("third_to_mm", third_to_mm));
            m_listParam.Add(new KeyValuePair<string, string>("third_receiver", third_receiver));
            m_listParam.Add(new KeyValuePair<string, string>("third_goodsCode", third_goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("third_orderNo", third_orderNo));
            m_listParam.Add(new KeyValuePair<string, string>("third_entpGoodsNo", third_entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("third_orderGb", third_orderGb));
            m_listParam.Add(new KeyValuePair<string, string>("third_delyGb", third_delyGb));
            m_listParam.Add(new KeyValuePair<string, string>("third_delyTemp", third_delyTemp));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_ThdGetMain> returnList = new List<Order_ThdGetMain>();
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];
                Order_ThdGetMain obj = new Order_ThdGetMain();
                obj.itemNo = resultObj["itemNo"].ToString().Replace("\"", "");
                obj.isRedStr = resultObj["isRedStr"].ToString().Replace("\"", "");
                obj.remark5VStr = resultObj["remark5VStr"].ToString().Replace("\"", "");
                obj.msgNote = resultObj["msgNote"].ToString().Replace("\"", "");
                obj.completeOrderNo = resultObj["completeOrderNo"].ToString().Replace("\"", "");
                obj.receiverMask = resultObj["receiverMask"].ToString().Replace("\"", "");
                obj.postNo = resultObj["postNo"].ToString().Replace("\"", "");
                obj.receiverAddrMask = resultObj["receiverAddrMask"].ToString().Replace("\"", "");
                obj.orderDelyGbName = resultObj["orderDelyGbName"].ToString().Replace("\"", "");
                obj.outplacePost = resultObj["outplacePost"].ToString().Replace("\"", "");
                obj.outplaceAddr = resultObj["outplaceAddr"].ToString().Replace("\"", "");
                obj.outplaceRtnPost = resultObj["outplaceRtnPost"].ToString().Replace("\"", "");
                obj.outplaceRtnAddr = resultObj["outplaceRtnAddr"].ToString().Replace("\"", "");
                obj.orderGbStr = resultObj["orderGbStr"].ToString().Replace("\"", "");
                obj.msg = resultObj["msg"].ToString().Replace("\"", "");
                obj.lastPricDate = resultObj["lastPricDate"].ToString().Replace("\"", "");
                obj.delyHopeDate = resultObj["delyHopeDate"].ToString().Replace("\"", "");
                obj.entpGoodsNo = resultObj["entpGoodsNo"].ToString().Replace("\"", "");
                obj.goodsCode = resultObj["goodsCode"].ToString().Replace("\"", "");
                obj.goodsName = resultObj["goodsName"].ToString().Replace("\"", "");
                obj.goodsDtCode = resultObj["goodsDtCode"].ToString().Replace("\"", "");
                obj.goodsDtInfo = resultObj["goodsDtInfo"].ToString().Replace("\"", "");
                obj.syslast = resultObj["syslast"].ToString().Replace("\"", "");
                obj.buyPrice = resultObj["buyPrice"].ToString().Replace("\"", "");
                obj.describeNote = resultObj["describeNote"].ToString().Replace("\"", "");
                obj.custNameMask = resultObj["custNameMask"].ToString().Replace("\"", "");
                obj.invoiceNo = resultObj["invoiceNo"].ToString().Replace("\"", "");
                obj.invoiceDate = resultObj["invoiceDate"].ToString().Replace("\"", "");
                obj.custId = resultObj["custId"].ToString().Replace("\"", "");
                obj.packYnStr = resultObj["packYnStr"].ToString().Replace("\"", "");
                obj.boxYn = resultObj["boxYn"].ToString().Replace("\"", "");
                obj.claimReason = resultObj["claimReason"].ToString().Replace("\"", "");
                obj.scm_msg = resultObj["scm_msg"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }
        #endregion
        #endregion

        #region 停送件
        /// <summary>
        /// 訂單停送件狀況查詢
        /// </summary>
        /// <param name="receiver"></param>
        /// <param name="goodsCode"></param>
        /// <param name="orderNo"></param>
        /// <param name="entp_goods_no"></param>
        /// <returns></returns>
        public List<Order_StopSendingGetMain> stopSendingQuery(string receiver, string goodsCode, string orderNo, string entp_goods_no)
        {
            // Looks up stop-sending status by receiver, goods code, order number and supplier
            // goods number; the supplier number is sent under the key entp_goods_no, while the
            // reply is read with entpGoodsNo.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "stopSendingQuery"));
            m_listParam.Add(new KeyValuePair<string, string>("receiver", receiver));
            m_listParam.Add(new KeyValuePair<string, string>("goodsCode", goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("orderNo", orderNo));
            m_listParam.Add(new KeyValuePair<string, string>("entp_goods_no", entp_goods_no));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_StopSendingGetMain> returnList = new List<Order_StopSendingGetMain>();
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];
                Order_StopSendingGetMain obj = new Order_StopSendingGetMain();
                obj.itemNo = resultObj["itemNo"].ToString().Replace("\"", "");
                obj.allowExecuteYN = resultObj["allowExecuteYN"].ToString().Replace("\"", "");
                obj.notAllowReason = resultObj["notAllowReason"].ToString().Replace("\"", "");
                obj.completeOrderNo = resultObj["completeOrderNo"].ToString().Replace("\"", "");
                obj.returnReason = resultObj["returnReason"].ToString().Replace("\"", "");
                obj.receiver = resultObj["receiver"].ToString().Replace("\"", "");
                obj.entpGoodsNo = resultObj["entpGoodsNo"].ToString().Replace("\"", "");
                obj.goodsCode = resultObj["goodsCode"].ToString().Replace("\"", "");
                obj.goodsName = resultObj["goodsName"].ToString().Replace("\"", "");
                obj.goodsDtCode = resultObj["goodsDtCode"].ToString().Replace("\"", "");
                obj.goodsDtInfo = resultObj["goodsDtInfo"].ToString().Replace("\"", "");
                obj.syslast = resultObj["syslast"].ToString().Replace("\"", "");
                obj.msgNote = resultObj["msgNote"].ToString().Replace("\"", "");
                obj.packYnStr = resultObj["packYnStr"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }
        /// <summary>
        /// 停送件執行
        /// </summary>
        /// <param name="completeOrderNo"></param>
        /// <param name="stopAct"></param>
        /// <returns></returns>
        public List<Order_StopsendingConfirmGetMain> stopSendingConfirm(string completeOrderNo, string stopAct)
        {
            // Carries out stopAct for completeOrderNo in the sendInfo object form and maps each
            // reply record's undo, ok and fail counts and lists into
            // Order_StopsendingConfirmGetMain.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "stopSendingConfirm"));
            m_listParam.Add(new KeyValuePair<string, string>("completeOrderNo", completeOrderNo));
            m_listParam.Add(new KeyValuePair<string, string>("stopAct", stopAct));

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_StopsendingConfirmGetMain> returnList = new List<Order_StopsendingConfirmGetMain>();
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];
                Order_StopsendingConfirmGetMain obj = new Order_StopsendingConfirmGetMain();
                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.okCnt = resultObj["okCnt"].ToString().Replace("\"", "");
                obj.okList = resultObj["okList"].ToString().Replace("\"", "");
                obj.failCnt = resultObj["failCnt"].ToString().Replace("\"", "");
                obj.failList = resultObj["failList"].ToString().Replace("\"", "");
                returnList.Add(obj);
            }
            return returnList;
        }


        #endregion
        #region 退貨件
        //一般件(全月櫃、公司倉)退貨訂單查詢
        //company_fr_dd(訂單翌日配起始時間-年月日)
        //company_fr_hh(訂單翌日配起始時間-時)
        //company_fr_mm(訂單翌日配起始時間-分)
        //company_to_dd(訂單翌日配結束時間-年月日)
        //company_to_hh(訂單翌日配結束時間-時)
        //company_to_mm(訂單翌日配結束時間-分)
        //company_receiver(訂單收貨人)
        //company_goodsCode(MOMO編號)
        //company_orderNo(MOMO訂單號碼)
        //company_entpGoodsNo(供應商商品編號)
        //company_claimGb(商品退回原因)
        public List<Order_RecoverGetMain> recoverCompanyQuery(string company_fr_dd, string company_fr_hh, string company_fr_mm, string company_to_dd, string company_to_hh, string company_to_mm, string company_receiver, string company_goodsCode, string company_orderNo, string company_entpGoodsNo, string company_claimGb)
        {
            // Queries return orders for a time window and filters and maps each record into
            // Order_RecoverGetMain; every key read must be present, including delyGbStr, which the
            // company unsent query tolerates as missing.
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "recoverCompanyQuery"));
            // Unlike the unsent-order queries, the date values here go out exactly as passed, with
            // no hyphen replacement, so the caller's separator format reaches the service
            // unchanged.
            m_listParam.Add(new KeyValuePair<string, string>("company_fr_dd", company_fr_dd));
            m_listParam.Add(new KeyValuePair<string, string>("company_fr_hh", company_fr_hh));
            m_listParam.Add(new KeyValuePair<string, string>("company_fr_mm", company_fr_mm));
            m_listParam.Add(new KeyValuePair<string, string>("company_to_dd", company_to_dd));
            m_listParam.Add(new KeyValuePair<string, string>("company_to_hh", company_to_hh));
            m_listParam.Add(new KeyValuePair<string, string>("company_to_mm", company_to_mm));
            m_listParam.Add(new KeyValuePair<string, string>("company_receiver", company_receiver));
            m_listParam.Add(new KeyValuePair<string, string>("company_goodsCode", company_goodsCode));
            m_listParam.Add(new KeyValuePair<string, string>("company_orderNo", company_orderNo));
            m_listParam.Add(new KeyValuePair<string, string>("company_entpGoodsNo", company_entpGoodsNo));
            m_listParam.Add(new KeyValuePair<string, string>("company_claimGb", company_claimGb));
            

            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_RecoverGetMain> returnList = new List<Order_RecoverGetMain>();
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];
                Order_RecoverGetMain obj = new Order_RecoverGetMain();

                obj.itemNo = resultObj["itemNo"].ToString().Replace("\"", "");              
                obj.isRedStr = resultObj["isRedStr"].ToString().Replace("\"", "");
                obj.completeOrderNo = resultObj["completeOrderNo"].ToString().Replace("\"", "");
                obj.remark5VStr = resultObj["remark5VStr"].ToString().Replace("\"", "");
                obj.msgNote = resultObj["msgNote"].ToString().Replace("\"", "");
                obj.delyGbStr = resultObj["delyGbStr"].ToString().Replace("\"", "");
                obj.slipNo = resultObj["slipNo"].ToString().Replace("\"", "");
                obj.returnReason = resultObj["returnReason"].ToString().Replace("\"", "");
                obj.claimGbStr = resultObj["claimGbStr"].ToString().Replace("\"", "");
                obj.msg = resultObj["msg"].ToString().Replace("\"", "");
                obj.lastPricDate = resultObj["lastPricDate"].ToString().Replace("\"", "");
                obj.delyHopeDate = resultObj["delyHopeDate"].ToString().Replace("\"", "");
                obj.receiver = resultObj["receiver"].ToString().Replace("\"", "");
                obj.receiverTel = resultObj["receiverTel"].ToString().Replace("\"", "");
                obj.receiverMobile = resultObj["receiverMobile"].ToString().Replace("\"", "");
                obj.postNo = resultObj["postNo"].ToString().Replace("\"", "");
                obj.receiverAddr = resultObj["receiverAddr"].ToString().Replace("\"", "");
                obj.entpGoodsNo = resultObj["entpGoodsNo"].ToString().Replace("\"", "");
                obj.goodsCode = resultObj["goodsCode"].ToString().Replace("\"", "");
                obj.goodsName = resultObj["goodsName"].ToString().Replace("\"", "");
                obj.goodsDtCode = resultObj["goodsDtCode"].ToString().Replace("\"", "");
                obj.goodsDtInfo = resultObj["goodsDtInfo"].ToString().Replace("\"", "");
                obj.syslast = resultObj["syslast"].ToString().Replace("\"", "");
                obj.buyPrice = resultObj["buyPrice"].ToString().Replace("\"", "");
                obj.describeNote = resultObj["describeNote"].ToString().Replace("\"", "");
                obj.custName = resultObj["custName"].ToString().Replace("\"", "");
                obj.packYnStr = resultObj["packYnStr"].ToString().Replace("\"", "");                

                returnList.Add(obj);
            }
            return returnList;
        }

        /// <summary>
        /// Confirms return handling for completeOrderNo and maps each reply record into
        /// Order_RecoverComfirm. picFileList is sent as one plain string value, so any list it
        /// represents must already be text that needs no JSON escaping.
        /// </summary>
        public List<Order_RecoverComfirm> recoverCompanyConfirm(string completeOrderNo, string remark5VStr, string picFileList,string msgNote, string delyGbStr, string slipNo)
        {
            m_strBoundary = "";
            m_strURL = "https://scm.momoshop.com.tw/OrderServlet.do";
            m_listParam = new List<KeyValuePair<string, string>>();

            m_listParam.Add(new KeyValuePair<string, string>("doAction", "recoverCompanyConfirm"));
            m_listParam.Add(new KeyValuePair<string, string>("completeOrderNo", completeOrderNo));
            m_listParam.Add(new KeyValuePair<string, string>("remark5VStr", remark5VStr));
            m_listParam.Add(new KeyValuePair<string, string>("picFileList", picFileList));
            m_listParam.Add(new KeyValuePair<string, string>("msgNote", msgNote));
            m_listParam.Add(new KeyValuePair<string, string>("delyGbStr", delyGbStr));
            m_listParam.Add(new KeyValuePair<string, string>("slipNo", slipNo));
            
            querystring = getQueryString(m_listParam, 0);
            string test = getMultipartData2(querystring);
            m_strBoundary = SendHttpRequest(m_strURL, test);
            List<Order_RecoverComfirm> returnList = new List<Order_RecoverComfirm>();
            JArray datalist = returnJsonData(m_strBoundary);
            if (datalist.Count == 0)
            {
                return returnList;
            }
            for (int i = 0; i < datalist.Count; i++)
            {
                JObject resultObj = new JObject();
                resultObj = (JObject)datalist[i];
                Order_RecoverComfirm obj = new Order_RecoverComfirm();
                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.confirmOkCnt = resultObj["confirmOkCnt"].ToString().Replace("\"", "");
                obj.confirmOkList = resultObj["confirmOkList"].ToString().Replace("\"", "");
                obj.confirmFailCnt = resultObj["confirmFailCnt"].ToString().Replace("\"", "");
                obj.confirmFailList = resultObj["confirmFailList"].ToString().Replace("\"", "");
                obj.undoCnt = resultObj["undoCnt"].ToString().Replace("\"", "");
                obj.undoList = resultObj["undoList"].ToString().Replace("\"", "");
                obj.confirmOkCnt = resultObj["confirmOkCnt"].ToString().Replace("\"", "");
                obj.confirmOkList = resultObj["confirmOkList"].ToString().Replace("\"", "");
                obj.confirmFailCnt = resultObj["confirmFailCnt"].ToString().Replace("\"", "");
                obj.confirmFailList = resultObj["confirmFailList"].ToString().Replace("\"", "");
                obj.saveMsgOkCnt = resultObj["saveMsgOkCnt"].ToString().Replace("\"", "");
                obj.saveMsgFailCnt = resultObj["saveMsgFailCnt"].ToString().Replace("\"", "");
                obj.saveMsgFailList = resultObj["saveMsgFailList"].ToString().Replace("\"", "");
                obj.addCounselOkCnt = resultObj["addCounselOkCnt"].ToString().Replace("\"", "");
                obj.addCounselFailCnt = resultObj["addCounselFailCnt"].ToString().Replace("\"", "");
                obj.addCounselFailList = resultObj["addCounselFailList"].ToString().Replace("\"", "");
                obj.addCounselFileFailCnt = resultObj["addCounselFileFailCnt"].ToString().Replace("\"", "");
                obj.addCounselFileFailList = resultObj["addCounselFileFailList"].ToString().Replace("\"", "");
                obj.addAbnormaOkCnt = resultObj["addAbnormaOkCnt"].ToString().Replace("\"", "");
                obj.addAbnormaFailCnt = resultObj["addAbnormaFailCnt"].ToString().Replace("\"", "");
                obj.addAbnormaFailList = resultObj["addAbnormaFailList"].ToString().Replace("\"", "");

                returnList.Add(obj);
            }
            return returnList;
        }

        #endregion
        
        #region 生成API 
        /// <summary>
        /// 產生API
        /// </summary>
        /// <param name="strInput"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string HMacSHA1(String strInput, String key)
        {

            // Computes a signature by Base64-encoding both the input and the key before HMAC-SHA1,
            // then Base64-encoding the 20-byte hash into a 28-character string ending in one
            // equals sign. ASCII encoding turns every non-ASCII character into a question mark, so
            // inputs that differ only in such characters give the same signature. Example: input
            // abc becomes the message YWJj and key k becomes the HMAC key aw==.
            byte[] day = System.Text.Encoding.ASCII.GetBytes(strInput);
            //Base64轉換
            string strInput2 = System.Convert.ToBase64String(day);
            // The message that gets hashed is the ASCII bytes of the Base64 text, not the original
            // input bytes.
            day = System.Text.Encoding.ASCII.GetBytes(strInput2);

            byte[] Baseinbyte, hashResult;
            //將輸入字串與Shared Secret轉換成 byte
            Baseinbyte = System.Text.Encoding.ASCII.GetBytes(key);
            //BASE64加密
            string base64str = System.Convert.ToBase64String(Baseinbyte);
            //BASE64加密後的轉換結果轉成byte()
            Baseinbyte = System.Text.Encoding.ASCII.GetBytes(base64str);

            //Shared Secret-轉換成byte()
            HMACSHA1 myHMACSHA1 = new HMACSHA1(Baseinbyte);
            //輸出值轉換成byte()
            hashResult = myHMACSHA1.ComputeHash(day);

            // Clear releases the HMAC object and its key; the hash was already copied into
            // hashResult.
            myHMACSHA1.Clear();

            //輸出值轉換成BASE64編碼 hashResult
            string OutputStr = System.Convert.ToBase64String(hashResult);

            return OutputStr;

        }
        #endregion

        #region 字體轉換
        public string turnGB(String input)
        {
            // Pushes text through Big5: the UTF-8 bytes are converted to Big5 bytes and decoded
            // again, so characters Big5 can represent come back unchanged and others come back as
            // the encoding's fallback character, a question mark by default. An empty string
            // returns at once; a null input or any failure, such as the big5 encoding being
            // unavailable, reaches the catch and returns the input unchanged.
            string OutputStr = string.Empty;
            if (input == "")
                return "";
            try
            {
                byte[] tmpb = System.Text.Encoding.UTF8.GetBytes(input);
                tmpb = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.GetEncoding("big5"), tmpb);
                OutputStr = System.Text.Encoding.GetEncoding("big5").GetString(tmpb);
            }
            catch
            {
                return input;
            }

            return OutputStr;
        }
        #endregion
        #region 檢查碼
        /// <summary>
        /// API檢查碼的產生
        /// </summary>
        /// <param name="strInput"></param>
        /// <param name="secretkey"></param>
        /// <returns></returns>
        public string Encode(String strInput, String secretkey)
        {
            // Returns the HMAC-SHA1 of strInput's ASCII bytes under secretkey's ASCII bytes as 40
            // lowercase hexadecimal digits, with no Base64 step, unlike HMacSHA1.
            byte[] secretkeyBytes = System.Text.Encoding.ASCII.GetBytes(secretkey);
            HMACSHA1 hmacsha1 = new HMACSHA1(secretkeyBytes);
            byte[] dataBytes = System.Text.Encoding.ASCII.GetBytes(strInput);
            // ComputeHash reads the stream to its end, so the result equals hashing dataBytes
            // directly.
            MemoryStream streamMs = new MemoryStream(dataBytes);
            // Aggregate formats each of the 20 hash bytes with x2, so 0x0A becomes 0a and 0xFF
            // becomes ff, keeping every byte at exactly two digits.
            return hmacsha1.ComputeHash(streamMs).Aggregate("", (s, e) => s + String.Format("{0:x2}", e), s => s);
        }
        #endregion
        #region momo save data
        /// <summary>
        /// Plain holder of six public string fields describing one item variant; every value,
        /// including invy, is kept as text.
        /// </summary>
        public class MOMOItemAttribute
        {
            public string colorName;
            public string sizeName;
            public string itemID;
            public string outItemId;
            public string unionmallID;
            public string invy;

            public MOMOItemAttribute()
            {

            }
            /// <summary>
            /// Argument order differs from field order: the fifth argument goes to invy and the
            /// sixth to unionmallID, so positional calls must follow this signature rather than the
            /// field list.
            /// </summary>
            public MOMOItemAttribute(string ColorName, string SizeName, string ItemId, string OutItemId, string Invy, string UnionmallID)
            {
                colorName = ColorName;
                sizeName = SizeName;
                outItemId = OutItemId;
                itemID = ItemId;
                unionmallID = UnionmallID;
                invy = Invy;
            }
        }
        /// <summary>
        /// Holds a single repeatCategory string; Product_AddMain keeps a list of these in
        /// repeatCategoryList.
        /// </summary>
        public class repeatCategoryID
        {
            public string repeatCategory;
            public repeatCategoryID()
            {

            }
        }
        /// <summary>
        /// One indexNo and chosenItemNo pair; Product_AddMain keeps a list of these in indexList.
        /// </summary>
        public class Property
        {
            public string indexNo;
            public string chosenItemNo;
            public Property()
            {

            }
        }
        /// <summary>
        /// Field-only container for a product submission: three lists plus string fields, many
        /// named like the parameters of Product_tempReportGoods. The lists start as null, so code
        /// adding to them must create them first.
        /// </summary>
        public class Product_AddMain
        {
            public List<Property> indexList;
            public List<itemDetail> singleItemList;
            public List<repeatCategoryID> repeatCategoryList;

            public string batchSupNo;
            public string supGoodsName_brand;
            public string supGoodsName_salePoint;
            public string supGoodsName_serial;
            public string isPrompt;
            public string isGift;
            public string mainCategoryCode;
            public string webBrandNo;
            public string buyPrice;
            public string salePrice;
            public string custPrice;
            public string goodsType;
            public string temperatureType;
            public string originCode;
            public string width;
            public string length;
            public string height;
            public string weight;
            public string hasAs;
            public string asDays;
            public string asNote;
            public string isECWarehouse;
            public string saleUnit;
            public string isPointReachDate;
            public string colSeq1;
            public string colSeq2;
            public string routeMainGroup;
            public string routeSubGroup;
            public string routeBranchName;
            public string drugGoodsCode;
            public string isCommission;
            public string isAcceptTravelCard;
            public string isIncludeInstall;
            public string recycleItem;
            public string comments;
            public string etkPromoSdate;
            public string etkPromoEdate;
            public string trustBankCode;
            public string outplaceSeq;
            public string outplaceSeqRtn;
            public string goodsSpec;
            public string saleNotice;
            public string giftDesc;
            public string headline;
            public string content;
            public string detailInfo;
            public string ecEntpReturnSeq;
            public string agreed_delivery_yn;

        }
        /// <summary>
        /// Record filled by Product_queryGoodsBasicData; most property names are upper-case forms
        /// of the reply keys, but ENTP_GOOD_NO is filled from entp_goods_no there and from
        /// ENTP_GOODS_NO in cynetraCheckSkuFunc.
        /// </summary>
        public class Product_GetMain_Simple
        {
            private string _GOODS_CODE;
            private string _GOODS_NAME;
            private string _GOODSDT_CODE;
            private string _GOODSDT_INFO;
            private string _ENTP_GOOD_NO;
            private string _SALEGB_NAME;
            private string _SALE_PRICE;

            public string GOODS_CODE
            {
                get { return _GOODS_CODE; }
                set { _GOODS_CODE = value; }
            }
            public string GOODS_NAME
            {
                get { return _GOODS_NAME; }
                set { _GOODS_NAME = value; }
            }
            public string GOODSDT_CODE
            {
                get { return _GOODSDT_CODE; }
                set { _GOODSDT_CODE = value; }
            }
            public string GOODSDT_INFO
            {
                get { return _GOODSDT_INFO; }
                set { _GOODSDT_INFO = value; }
            } public string ENTP_GOOD_NO
            {
                get { return _ENTP_GOOD_NO; }
                set { _ENTP_GOOD_NO = value; }
            }
            public string SALEGB_NAME
            {
                get { return _SALEGB_NAME; }
                set { _SALEGB_NAME = value; }
            }
            public string SALE_PRICE
            {
                get { return _SALE_PRICE; }
                set { _SALE_PRICE = value; }
            }
        }
        public class BranchSnListItem
        {
            public string branchSn { get; set; }
        }
        /// <summary>
        /// One variant row for Product_AddMain.singleItemList: two detail columns, supplier goods
        /// number, international number and prepared quantity, all kept as strings.
        /// </summary>
        public class itemDetail
        {
            public string colDetail1 { get; set; }
            public string colDetail2 { get; set; }
            public string entpGoodsNo { get; set; }
            public string internationalNo { get; set; }
            public string prepareQty { get; set; }
        }
        /// <summary>
        /// Record filled by Product_QueryGoodsQty, which sets GOODS_CODE, GOODS_NAME, GOODSDT_CODE,
        /// GOODSDT_INFO, ORDER_COUNSEL_QTY, SYSLAST and ENTP_GOODS_NO; ADD_REDUCE_QTY and the other
        /// properties stay null there. Quantities are strings, so callers must parse them before
        /// any arithmetic.
        /// </summary>
        public class Product_GetMain
        {
            private string _GOODS_CODE;
            private string _GOODS_NAME;
            private string _GOODSDT_CODE;
            private string _GOODSDT_INFO;
            private string _ORDER_COUNSEL_QTY;
            private string _SYSLAST;
            private string _ADD_REDUCE_QTY;
            private string _ENTP_GOODS_NO;
            private string _EC_SAFE_QTY;
            private string _NOTE;
            private string _BALJU_STATUS;
            private string _BALJU_CHG_FLAG;
            private string _MONTH_SALE_QTY;
            private string _EC_MAX_QTY;

            public string GOODS_CODE
            {
                get { return _GOODS_CODE; }
                set { _GOODS_CODE = value; }
            }
            public string GOODS_NAME
            {
                get { return _GOODS_NAME; }
                set { _GOODS_NAME = value; }
            }
            public string GOODSDT_CODE
            {
                get { return _GOODSDT_CODE; }
                set { _GOODSDT_CODE = value; }
            }
            public string GOODSDT_INFO
            {
                get { return _GOODSDT_INFO; }
                set { _GOODSDT_INFO = value; }
            }
            public string ORDER_COUNSEL_QTY
            {
                get { return _ORDER_COUNSEL_QTY; }
                set { _ORDER_COUNSEL_QTY = value; }
            }
            public string SYSLAST
            {
                get { return _SYSLAST; }
                set { _SYSLAST = value; }
            }
            public string ADD_REDUCE_QTY
            {
                get { return _ADD_REDUCE_QTY; }
                set { _ADD_REDUCE_QTY = value; }
            }
            public string ENTP_GOODS_NO
            {
                get { return _ENTP_GOODS_NO; }
                set { _ENTP_GOODS_NO = value; }
            }
            public string EC_SAFE_QTY
            {
                get { return _EC_SAFE_QTY; }
                set { _EC_SAFE_QTY = value; }
            }
            public string NOTE
            {
                get { return _NOTE; }
                set { _NOTE = value; }
            }
            public string BALJU_STATUS
            {
                get { return _BALJU_STATUS; }
                set { _BALJU_STATUS = value; }
            }
            public string BALJU_CHG_FLAG
            {
                get { return _BALJU_CHG_FLAG; }
                set { _BALJU_CHG_FLAG = value; }
            }
            public string MONTH_SALE_QTY
            {
                get { return _MONTH_SALE_QTY; }
                set { _MONTH_SALE_QTY = value; }
            }
            public string EC_MAX_QTY
            {
                get { return _EC_MAX_QTY; }
                set { _EC_MAX_QTY = value; }
            }
            
        }

        /// <summary>
        /// Same fourteen string properties as Product_GetMain, kept as a separate type;
        /// Product_queryOnOffShelf returns only a boolean and does not build these.
        /// </summary>
        public class Product_GetMain_OnOff
        {
            private string _GOODS_CODE;
            private string _GOODS_NAME;
            private string _GOODSDT_CODE;
            private string _GOODSDT_INFO;
            private string _ORDER_COUNSEL_QTY;
            private string _SYSLAST;
            private string _ADD_REDUCE_QTY;
            private string _ENTP_GOODS_NO;
            private string _EC_SAFE_QTY;
            private string _NOTE;
            private string _BALJU_STATUS;
            private string _BALJU_CHG_FLAG;
            private string _MONTH_SALE_QTY;
            private string _EC_MAX_QTY;

            public string GOODS_CODE
            {
                get { return _GOODS_CODE; }
                set { _GOODS_CODE = value; }
            }
            public string GOODS_NAME
            {
                get { return _GOODS_NAME; }
                set { _GOODS_NAME = value; }
            }
            public string GOODSDT_CODE
            {
                get { return _GOODSDT_CODE; }
                set { _GOODSDT_CODE = value; }
            }
            public string GOODSDT_INFO
            {
                get { return _GOODSDT_INFO; }
                set { _GOODSDT_INFO = value; }
            }
            public string ORDER_COUNSEL_QTY
            {
                get { return _ORDER_COUNSEL_QTY; }
                set { _ORDER_COUNSEL_QTY = value; }
            }
            public string SYSLAST
            {
                get { return _SYSLAST; }
                set { _SYSLAST = value; }
            }
            public string ADD_REDUCE_QTY
            {
                get { return _ADD_REDUCE_QTY; }
                set { _ADD_REDUCE_QTY = value; }
            }
            public string ENTP_GOODS_NO
            {
                get { return _ENTP_GOODS_NO; }
                set { _ENTP_GOODS_NO = value; }
            }
            public string EC_SAFE_QTY
            {
                get { return _EC_SAFE_QTY; }
                set { _EC_SAFE_QTY = value; }
            }
            public string NOTE
            {
                get { return _NOTE; }
                set { _NOTE = value; }
            }
            public string BALJU_STATUS
            {
                get { return _BALJU_STATUS; }
                set { _BALJU_STATUS = value; }
            }
            public string BALJU_CHG_FLAG
            {
                get { return _BALJU_CHG_FLAG; }
                set { _BALJU_CHG_FLAG = value; }
            }
            public string MONTH_SALE_QTY
            {
                get { return _MONTH_SALE_QTY; }
                set { _MONTH_SALE_QTY = value; }
            }
            public string EC_MAX_QTY
            {
                get { return _EC_MAX_QTY; }
                set { _EC_MAX_QTY = value; }
            }

        }
        /// <summary>
        /// Record for Order_unsendCompanyQuery; each property is filled from the reply key of the
        /// same name with quote characters removed, and delyGbStr is an empty string when its key
        /// is missing.
        /// </summary>
        public class Order_GetMain
        {
            private string _itemNo;
            private string _isRedStr;
            private string _completeOrderNo;
            private string _remark5VStr;
            private string _msgNote;
            private string _scmDelyDate;

            private string _delyGbStr;
                
                        
            private string _slipNo;
            private string _orderGbStr;
            private string _msg;
            private string _lastPricDate;
            private string _delyHopeDate;
            private string _receiver;
            private string _receiverTel;
            private string _receiverMobile;
            private string _postNo;
            private string _receiverAddr;
            private string _entpGoodsNo;
            private string _goodsCode;
            private string _goodsName;
            private string _goodsDtCode;
            private string _goodsDtInfo;
            private string _syslast;
            private string _buyPrice;
            private string _describeNote;
            private string _custName;
            private string _invoiceNo;
            private string _invoiceDate;
            private string _custId;
            private string _packYnStr;
            private string _claimReason;


            public string itemNo
            {
                get { return _itemNo; }
                set { _itemNo = value; }
            }
            public string isRedStr
            {
                get { return _isRedStr; }
                set { _isRedStr = value; }
            }
            public string completeOrderNo
            {
                get { return _completeOrderNo; }
                set { _completeOrderNo = value; }
            }
            public string remark5VStr
            {
                get { return _remark5VStr; }
                set { _remark5VStr = value; }
            }
            public string msgNote
            {
                get { return _msgNote; }
                set { _msgNote = value; }
            }
            public string scmDelyDate
            {
                get { return _scmDelyDate; }
                set { _scmDelyDate = value; }
            }
            public string delyGbStr
            {
                get { return _delyGbStr; }
                set { _delyGbStr = value; }
            }
            public string slipNo
            {
                get { return _slipNo; }
                set { _slipNo = value; }
            }
            public string orderGbStr
            {
                get { return _orderGbStr; }
                set { _orderGbStr = value; }
            }
            public string msg
            {
                get { return _msg; }
                set { _msg = value; }
            }
            public string lastPricDate
            {
                get { return _lastPricDate; }
                set { _lastPricDate = value; }
            }
            public string delyHopeDate
            {
                get { return _delyHopeDate; }
                set { _delyHopeDate = value; }
            }
            public string receiver
            {
                get { return _receiver; }
                set { _receiver = value; }
            }
            public string receiverTel
            {
                get { return _receiverTel; }
                set { _receiverTel = value; }
            }
            public string receiverMobile
            {
                get { return _receiverMobile; }
                set { _receiverMobile = value; }
            }
            public string postNo
            {
                get { return _postNo; }
                set { _postNo = value; }
            }
            public string receiverAddr
            {
                get { return _receiverAddr; }
                set { _receiverAddr = value; }
            }
            public string entpGoodsNo
            {
                get { return _entpGoodsNo; }
                set { _entpGoodsNo = value; }
            }
            public string goodsCode
            {
                get { return _goodsCode; }
                set { _goodsCode = value; }
            }public string goodsName
            {
                get { return _goodsName; }
                set { _goodsName = value; }
            }public string goodsDtCode
            {
                get { return _goodsDtCode; }
                set { _goodsDtCode = value; }
            }public string goodsDtInfo
            {
                get { return _goodsDtInfo; }
                set { _goodsDtInfo = value; }
            }public string syslast
            {
                get { return _syslast; }
                set { _syslast = value; }
            }public string buyPrice
            {
                get { return _buyPrice; }
                set { _buyPrice = value; }
            }public string describeNote
            {
                get { return _describeNote; }
                set { _describeNote = value; }
            }public string custName
            {
                get { return _custName; }
                set { _custName = value; }
            }public string invoiceNo
            {
                get { return _invoiceNo; }
                set { _invoiceNo = value; }
            }public string invoiceDate
            {
                get { return _invoiceDate; }
                set { _invoiceDate = value; }
            }public string custId
            {
                get { return _custId; }
                set { _custId = value; }
            }public string packYnStr
            {
                get { return _packYnStr; }
                set { _packYnStr = value; }
            }public string claimReason
            {
                get { return _claimReason; }
                set { _claimReason = value; }
            }
            
        
        }
        /// <summary>
        /// Result record of Order_unsendCompanyConfirm; counts arrive as text, and the three
        /// setZero properties are filled from the keys setZeroOkCnt, setZeroFailCnt and
        /// setZeroFailList.
        /// </summary>
        public class Order_ConfirmMain
        {
            private string _undoCnt;
            private string _undoList;
            private string _confirmOkCnt;
            private string _confirmOkList;
            private string _confirmFailCnt;
            private string _confirmFailList;
            private string _saveMsgOkCnt;
            private string _saveMsgFailCnt;
            private string _saveMsgFailList;
            private string _addCounselOkCnt;
            private string _addCounselFailCnt;
            private string _addCounselFailList;
            private string _setZeroOkCount;
            private string _setZeroFailCount;
            private string _setZeroMsgList;
            

            public string undoCnt
            {
                get { return _undoCnt; }
                set { _undoCnt = value; }
            }
            public string undoList
            {
                get { return _undoList; }
                set { _undoList = value; }
            }
            public string confirmOkCnt
            {
                get { return _confirmOkCnt; }
                set { _confirmOkCnt = value; }
            }
            public string confirmOkList
            {
                get { return _confirmOkList; }
                set { _confirmOkList = value; }
            }
            public string confirmFailCnt
            {
                get { return _confirmFailCnt; }
                set { _confirmFailCnt = value; }
            }
            public string confirmFailList
            {
                get { return _confirmFailList; }
                set { _confirmFailList = value; }
            }
            public string saveMsgOkCnt
            {
                get { return _saveMsgOkCnt; }
                set { _saveMsgOkCnt = value; }
            }
            public string saveMsgFailCnt
            {
                get { return _saveMsgFailCnt; }
                set { _saveMsgFailCnt = value; }
            }
            public string saveMsgFailList
            {
                get { return _saveMsgFailList; }
                set { _saveMsgFailList = value; }
            }
            public string addCounselOkCnt
            {
                get { return _addCounselOkCnt; }
                set { _addCounselOkCnt = value; }
            }
            public string addCounselFailCnt
            {
                get { return _addCounselFailCnt; }
                set { _addCounselFailCnt = value; }
            }
            public string addCounselFailList
            {
                get { return _addCounselFailList; }
                set { _addCounselFailList = value; }
            }
            public string setZeroOkCount
            {
                get { return _setZeroOkCount; }
                set { _setZeroOkCount = value; }
            }
            public string setZeroFailCount
            {
                get { return _setZeroFailCount; }
                set { _setZeroFailCount = value; }
            }
            public string setZeroMsgList
            {
                get { return _setZeroMsgList; }
                set { _setZeroMsgList = value; }
            }

        }
        /// <summary>
        /// Record for Order_unsendStoresQuery; Receiver is capitalised while its reply key is
        /// receiver, and invoiceNo has no assignment in that method, so it remains null on its
        /// records.
        /// </summary>
        public class Order_SMGetMain
        {
            private string _itemNo;
            private string _isRedStr;
            private string _remark5VStr;
            private string _msgNote;
            private string _storeIdName;
            private string _completeOrderNo;
            private string _reason;
            private string _receiverMask;
            private string _Receiver;
            private string _orderGbStr;
            private string _msg;
            private string _lastPricDate;
            private string _delyHopeDate;
            private string _entpGoodsNo;
            private string _goodsCode;
            private string _goodsName;
            private string _goodsDtCode;
            private string _goodsDtInfo;
            private string _syslast;
            private string _buyPrice;
            private string _describeNote;
            private string _custNameMask;
            private string _invoiceNo;
            private string _invoiceDate;
            private string _custId;
            private string _packYnStr;
            private string _boxYn;

            public string itemNo
            {
                get { return _itemNo; }
                set { _itemNo = value; }
            }
            public string isRedStr
            {
                get { return _isRedStr; }
                set { _isRedStr = value; }
            }
            public string remark5VStr
            {
                get { return _remark5VStr; }
                set { _remark5VStr = value; }
            }
            public string msgNote
            {
                get { return _msgNote; }
                set { _msgNote = value; }
            }
            public string storeIdName
            {
                get { return _storeIdName; }
                set { _storeIdName = value; }
            }
            public string completeOrderNo
            {
                get { return _completeOrderNo; }
                set { _completeOrderNo = value; }
            }
            public string reason
            {
                get { return _reason; }
                set { _reason = value; }
            }
            public string receiverMask
            {
                get { return _receiverMask; }
                set { _receiverMask = value; }
            }
            public string Receiver
            {
                get { return _Receiver; }
                set { _Receiver = value; }
            }
            public string orderGbStr
            {
                get { return _orderGbStr; }
                set { _orderGbStr = value; }
            }
            public string msg
            {
                get { return _msg; }
                set { _msg = value; }
            }
            public string lastPricDate
            {
                get { return _lastPricDate; }
                set { _lastPricDate = value; }
            }
            public string delyHopeDate
            {
                get { return _delyHopeDate; }
                set { _delyHopeDate = value; }
            }
            public string entpGoodsNo
            {
                get { return _entpGoodsNo; }
                set { _entpGoodsNo = value; }
            }
            public string goodsCode
            {
                get { return _goodsCode; }
                set { _goodsCode = value; }
            }
            public string goodsName
            {
                get { return _goodsName; }
                set { _goodsName = value; }
            }
            public string goodsDtCode
            {
                get { return _goodsDtCode; }
                set { _goodsDtCode = value; }
            }
            public string goodsDtInfo
            {
                get { return _goodsDtInfo; }
                set { _goodsDtInfo = value; }
            }
            public string syslast
            {
                get { return _syslast; }
                set { _syslast = value; }
            }
            public string buyPrice
            {
                get { return _buyPrice; }
                set { _buyPrice = value; }
            }
            public string describeNote
            {
                get { return _describeNote; }
                set { _describeNote = value; }
            }
            public string custNameMask
            {
                get { return _custNameMask; }
                set { _custNameMask = value; }
            }
            public string invoiceNo
            {
                get { return _invoiceNo; }
                set { _invoiceNo = value; }
            }
            public string invoiceDate
            {
                get { return _invoiceDate; }
                set { _invoiceDate = value; }
            }
            public string custId
            {
                get { return _custId; }
                set { _custId = value; }
            }
            public string packYnStr
            {
                get { return _packYnStr; }
                set { _packYnStr = value; }
            }
            public string boxYn
            {
                get { return _boxYn; }
                set { _boxYn = value; }
            }
            
        }
        /// <summary>
        /// Result record of Order_unsendStoresCheckGoods; setZeroOkCnt, setZeroFailCount and
        /// setZeroMsgList take the reply keys of exactly the same names.
        /// </summary>
        public class Order_SMCatgoConfirmMain
        {

            private string _undoCnt;
            private string _undoList;
            private string _saveMsgOkCnt;
            private string _saveMsgFailCnt;
            private string _saveMsgFailList;
            private string _addCounselOkCnt;
            private string _addCounselFailCnt;
            private string _addCounselFailList;
            private string _setZeroOkCnt;
            private string _setZeroFailCount;
            private string _setZeroMsgList;

            public string undoCnt
            {
                get { return _undoCnt; }
                set { _undoCnt = value; }
            }
            public string undoList
            {
                get { return _undoList; }
                set { _undoList = value; }
            }
            public string saveMsgOkCnt
            {
                get { return _saveMsgOkCnt; }
                set { _saveMsgOkCnt = value; }
            }
            public string saveMsgFailCnt
            {
                get { return _saveMsgFailCnt; }
                set { _saveMsgFailCnt = value; }
            }
            public string saveMsgFailList
            {
                get { return _saveMsgFailList; }
                set { _saveMsgFailList = value; }
            }
            public string addCounselOkCnt
            {
                get { return _addCounselOkCnt; }
                set { _addCounselOkCnt = value; }
            }
            public string addCounselFailCnt
            {
                get { return _addCounselFailCnt; }
                set { _addCounselFailCnt = value; }
            }
            public string addCounselFailList
            {
                get { return _addCounselFailList; }
                set { _addCounselFailList = value; }
            }
            public string setZeroOkCnt
            {
                get { return _setZeroOkCnt; }
                set { _setZeroOkCnt = value; }
            }
            public string setZeroFailCount
            {
                get { return _setZeroFailCount; }
                set { _setZeroFailCount = value; }
            }
            public string setZeroMsgList
            {
                get { return _setZeroMsgList; }
                set { _setZeroMsgList = value; }
            }
           
        }
        /// <summary>
        /// Result record of Order_unsendStoresCombineBox; each property takes the reply key of the
        /// same name, and counts stay as text.
        /// </summary>
        public class Order_SMCombineMain
        {
            private string _undoCnt;
            private string _undoList;
            private string _combineOkCnt;
            private string _combineFailCnt;
            private string _combineFailList;
            private string _combineUsedCnt;
            private string _addCounselFailList;

            public string undoCnt
            {
                get { return _undoCnt; }
                set { _undoCnt = value; }
            }
            public string undoList
            {
                get { return _undoList; }
                set { _undoList = value; }
            }
            public string combineOkCnt
            {
                get { return _combineOkCnt; }
                set { _combineOkCnt = value; }
            }
            public string combineFailCnt
            {
                get { return _combineFailCnt; }
                set { _combineFailCnt = value; }
            }
            public string combineFailList
            {
                get { return _combineFailList; }
                set { _combineFailList = value; }
            }
            public string combineUsedCnt
            {
                get { return _combineUsedCnt; }
                set { _combineUsedCnt = value; }
            }
            public string addCounselFailList
            {
                get { return _addCounselFailList; }
                set { _addCounselFailList = value; }
            }
        }
        /// <summary>
        /// Result record of Order_unsendStoresFinish; the repeat count and list sit alongside the
        /// ok and fail ones, all read from same-named reply keys.
        /// </summary>
        public class Order_SMConfirmMain
        {
            private string _undoCnt;
            private string _undoList;
            private string _confirmOkCnt;
            private string _confirmOkList;
            private string _confirmFailCnt;
            private string _confirmFailList;
            private string _confirmRepeatCnt;
            private string _confirmRepeatList;

            public string undoCnt
            {
                get { return _undoCnt; }
                set { _undoCnt = value; }
            }
            public string undoList
            {
                get { return _undoList; }
                set { _undoList = value; }
            }
            public string confirmOkCnt
            {
                get { return _confirmOkCnt; }
                set { _confirmOkCnt = value; }
            }
            public string confirmOkList
            {
                get { return _confirmOkList; }
                set { _confirmOkList = value; }
            }
            public string confirmFailCnt
            {
                get { return _confirmFailCnt; }
                set { _confirmFailCnt = value; }
            }
            public string confirmFailList
            {
                get { return _confirmFailList; }
                set { _confirmFailList = value; }
            }
            public string confirmRepeatCnt
            {
                get { return _confirmRepeatCnt; }
                set { _confirmRepeatCnt = value; }
            }
            public string confirmRepeatList
            {
                get { return _confirmRepeatList; }
                set { _confirmRepeatList = value; }
            }
        }
        /// <summary>
        /// Result record of Order_unsendStoresPrintPdf; pdfData holds the reply's text for that key
        /// with quote characters removed.
        /// </summary>
        public class Order_SMPrintMain
        {
            private string _undoCnt;
            private string _undoList;
            private string _pdfData;

            public string undoCnt
            {
                get { return _undoCnt; }
                set { _undoCnt = value; }
            }
            public string undoList
            {
                get { return _undoList; }
                set { _undoList = value; }
            }
            public string pdfData
            {
                get { return _pdfData; }
                set { _pdfData = value; }
            }
        }
        /// <summary>
        /// Record for unsendThirdQuery; all thirty-three properties are filled from reply keys of
        /// the same names, including scm_msg with its underscore.
        /// </summary>
        public class Order_ThdGetMain
        {
            private string _itemNo;
            private string _isRedStr;
            private string _remark5VStr;
            private string _msgNote;
            private string _completeOrderNo;
            private string _receiverMask;
            private string _postNo;
            private string _receiverAddrMask;
            private string _orderDelyGbName;
            private string _outplacePost;
            private string _outplaceAddr;
            private string _outplaceRtnPost;
            private string _outplaceRtnAddr;
            private string _orderGbStr;
            private string _msg;
            private string _lastPricDate;
            private string _delyHopeDate;
            private string _entpGoodsNo;
            private string _goodsCode;
            private string _goodsName;
            private string _goodsDtCode;
            private string _goodsDtInfo;
            private string _syslast;
            private string _buyPrice;
            private string _describeNote;
            private string _custNameMask;
            private string _invoiceNo;
            private string _invoiceDate;
            private string _custId;
            private string _packYnStr;
            private string _boxYn;
            private string _claimReason;
            private string _scm_msg;

            public string itemNo
            {
                get { return _itemNo; }
                set { _itemNo = value; }
            }
            public string isRedStr
            {
                get { return _isRedStr; }
                set { _isRedStr = value; }
            }
            public string remark5VStr
            {
                get { return _remark5VStr; }
                set { _remark5VStr = value; }
            }
            public string msgNote
            {
                get { return _msgNote; }
                set { _msgNote = value; }
            }
            public string completeOrderNo
            {
                get { return _completeOrderNo; }
                set { _completeOrderNo = value; }
            }
            public string receiverMask
            {
                get { return _receiverMask; }
                set { _receiverMask = value; }
            }
            public string postNo
            {
                get { return _postNo; }
                set { _postNo = value; }
            }
            public string receiverAddrMask
            {
                get { return _receiverAddrMask; }
                set { _receiverAddrMask = value; }
            }
            public string orderDelyGbName
            {
                get { return _orderDelyGbName; }
                set { _orderDelyGbName = value; }
            }
            public string outplacePost
            {
                get { return _outplacePost; }
                set { _outplacePost = value; }
            }
            public string outplaceAddr
            {
                get { return _outplaceAddr; }
                set { _outplaceAddr = value; }
            }
            public string outplaceRtnPost
            {
                get { return _outplaceRtnPost; }
                set { _outplaceRtnPost = value; }
            }
            public string outplaceRtnAddr
            {
                get { return _outplaceRtnAddr; }
                set { _outplaceRtnAddr = value; }
            }
            public string orderGbStr
            {
                get { return _orderGbStr; }
                set { _orderGbStr = value; }
            }
            public string msg
            {
                get { return _msg; }
                set { _msg = value; }
            }
            public string lastPricDate
            {
                get { return _lastPricDate; }
                set { _lastPricDate = value; }
            }
            public string delyHopeDate
            {
                get { return _delyHopeDate; }
                set { _delyHopeDate = value; }
            }
            public string entpGoodsNo
            {
                get { return _entpGoodsNo; }
                set { _entpGoodsNo = value; }
            }
            public string goodsCode
            {
                get { return _goodsCode; }
                set { _goodsCode = value; }
            }public string goodsName
            {
                get { return _goodsName; }
                set { _goodsName = value; }
            }public string goodsDtCode
            {
                get { return _goodsDtCode; }
                set { _goodsDtCode = value; }
            }public string goodsDtInfo
            {
                get { return _goodsDtInfo; }
                set { _goodsDtInfo = value; }
            }public string syslast
            {
                get { return _syslast; }
                set { _syslast = value; }
            }public string buyPrice
            {
                get { return _buyPrice; }
                set { _buyPrice = value; }
            }public string describeNote
            {
                get { return _describeNote; }
                set { _describeNote = value; }
            }public string custNameMask
            {
                get { return _custNameMask; }
                set { _custNameMask = value; }
            }public string invoiceNo
            {
                get { return _invoiceNo; }
                set { _invoiceNo = value; }
            }public string invoiceDate
            {
                get { return _invoiceDate; }
                set { _invoiceDate = value; }
            }public string custId
            {
                get { return _custId; }
                set { _custId = value; }
            }public string packYnStr
            {
                get { return _packYnStr; }
                set { _packYnStr = value; }
            }public string boxYn
            {
                get { return _boxYn; }
                set { _boxYn = value; }
            }public string claimReason
            {
                get { return _claimReason; }
                set { _claimReason = value; }
            }
            public string scm_msg
            {
                get { return _scm_msg; }
                set { _scm_msg = value; }
            }
        }
        /// <summary>
        /// Record for stopSendingQuery; entpGoodsNo is read from the key entpGoodsNo even though
        /// the request sends entp_goods_no.
        /// </summary>
        public class Order_StopSendingGetMain
        {
            private string _itemNo;
            private string _allowExecuteYN;
            private string _notAllowReason;
            private string _completeOrderNo;
            private string _returnReason;
            private string _receiver;
            private string _entpGoodsNo;
            private string _goodsCode;
            private string _goodsName;
            private string _goodsDtCode;
            private string _goodsDtInfo;
            private string _syslast;
            private string _msgNote;
            private string _packYnStr;

            public string itemNo
            {
                get { return _itemNo; }
                set { _itemNo = value; }
            }
            public string allowExecuteYN
            {
                get { return _allowExecuteYN; }
                set { _allowExecuteYN = value; }
            }
            public string notAllowReason
            {
                get { return _notAllowReason; }
                set { _notAllowReason = value; }
            }
            public string completeOrderNo
            {
                get { return _completeOrderNo; }
                set { _completeOrderNo = value; }
            }
            public string returnReason
            {
                get { return _returnReason; }
                set { _returnReason = value; }
            }
            public string receiver
            {
                get { return _receiver; }
                set { _receiver = value; }
            }
            public string entpGoodsNo
            {
                get { return _entpGoodsNo; }
                set { _entpGoodsNo = value; }
            }
            public string goodsCode
            {
                get { return _goodsCode; }
                set { _goodsCode = value; }
            }
            public string goodsName
            {
                get { return _goodsName; }
                set { _goodsName = value; }
            }
            public string goodsDtCode
            {
                get { return _goodsDtCode; }
                set { _goodsDtCode = value; }
            }
            public string goodsDtInfo
            {
                get { return _goodsDtInfo; }
                set { _goodsDtInfo = value; }
            }
            public string syslast
            {
                get { return _syslast; }
                set { _syslast = value; }
            }
            public string msgNote
            {
                get { return _msgNote; }
                set { _msgNote = value; }
            }
            public string packYnStr
            {
                get { return _packYnStr; }
                set { _packYnStr = value; }
            }
        }
        /// <summary>
        /// Result record of stopSendingConfirm; undo, ok and fail counts with their lists, all as
        /// text.
        /// </summary>
        public class Order_StopsendingConfirmGetMain
        {
            private string _undoCnt;
            private string _undoList;
            private string _okCnt;
            private string _okList;
            private string _failCnt;
            private string _failList;
            
            public string undoCnt
            {
                get { return _undoCnt; }
                set { _undoCnt = value; }
            }
            public string undoList
            {
                get { return _undoList; }
                set { _undoList = value; }
            }
            public string okCnt
            {
                get { return _okCnt; }
                set { _okCnt = value; }
            }
            public string okList
            {
                get { return _okList; }
                set { _okList = value; }
            }
            public string failCnt
            {
                get { return _failCnt; }
                set { _failCnt = value; }
            }
            public string failList
            {
                get { return _failList; }
                set { _failList = value; }
            }
        }
        /// <summary>
        /// Record for recoverCompanyQuery; every property is read from the same-named key, and
        /// every one of those keys must be present in each record.
        /// </summary>
        public class Order_RecoverGetMain
        {
            private string _itemNo;
            private string _isRedStr;
            private string _completeOrderNo;
            private string _remark5VStr;
            private string _msgNote;
            private string _delyGbStr;
            private string _slipNo;
            private string _returnReason;
            private string _claimGbStr;
            private string _msg;
            private string _lastPricDate;
            private string _delyHopeDate;
            private string _receiver;
            private string _receiverTel;
            private string _receiverMobile;
            private string _postNo;
            private string _receiverAddr;
            private string _entpGoodsNo;
            private string _goodsCode;
            private string _goodsName;
            private string _goodsDtCode;
            private string _goodsDtInfo;
            private string _syslast;
            private string _buyPrice;
            private string _describeNote;
            private string _custName;
            private string _packYnStr;

            public string itemNo
            {
                get { return _itemNo; }
                set { _itemNo = value; }
            }
            public string isRedStr
            {
                get { return _isRedStr; }
                set { _isRedStr = value; }
            }
            public string completeOrderNo
            {
                get { return _completeOrderNo; }
                set { _completeOrderNo = value; }
            }
            public string remark5VStr
            {
                get { return _remark5VStr; }
                set { _remark5VStr = value; }
            }
            public string msgNote
            {
                get { return _msgNote; }
                set { _msgNote = value; }
            }
            public string delyGbStr
            {
                get { return _delyGbStr; }
                set { _delyGbStr = value; }
            }
            public string slipNo
            {
                get { return _slipNo; }
                set { _slipNo = value; }
            }
            public string returnReason
            {
                get { return _returnReason; }
                set { _returnReason = value; }
            }
            public string claimGbStr
            {
                get { return _claimGbStr; }
                set { _claimGbStr = value; }
            }
            public string msg
            {
                get { return _msg; }
                set { _msg = value; }
            }
            public string lastPricDate
            {
                get { return _lastPricDate; }
                set { _lastPricDate = value; }
            }
            public string delyHopeDate
            {
                get { return _delyHopeDate; }
                set { _delyHopeDate = value; }
            }
            public string receiver
            {
                get { return _receiver; }
                set { _receiver = value; }
            }
            public string receiverTel
            {
                get { return _receiverTel; }
                set { _receiverTel = value; }
            }
            public string receiverMobile
            {
                get { return _receiverMobile; }
                set { _receiverMobile = value; }
            }
            public string postNo
            {
                get { return _postNo; }
                set { _postNo = value; }
            }
            public string receiverAddr
            {
                get { return _receiverAddr; }
                set { _receiverAddr = value; }
            }
            public string entpGoodsNo
            {
                get { return _entpGoodsNo; }
                set { _entpGoodsNo = value; }
            }
            public string goodsCode
            {
                get { return _goodsCode; }
                set { _goodsCode = value; }
            }
            public string goodsName
            {
                get { return _goodsName; }
                set { _goodsName = value; }
            }
            public string goodsDtCode
            {
                get { return _goodsDtCode; }
                set { _goodsDtCode = value; }
            }
            public string goodsDtInfo
            {
                get { return _goodsDtInfo; }
                set { _goodsDtInfo = value; }
            }
            public string syslast
            {
                get { return _syslast; }
                set { _syslast = value; }
            }
            public string buyPrice
            {
                get { return _buyPrice; }
                set { _buyPrice = value; }
            }
            public string describeNote
            {
                get { return _describeNote; }
                set { _describeNote = value; }
            }
            public string custName
            {
                get { return _custName; }
                set { _custName = value; }
            }
            public string packYnStr
            {
                get { return _packYnStr; }
                set { _packYnStr = value; }
            }
            
            
        }
        /// <summary>
        /// Result record of recoverCompanyConfirm; property names match the reply keys read there
        /// letter for letter, including addAbnormaOkCnt, addAbnormaFailCnt and addAbnormaFailList,
        /// so renaming a property means changing its read as well.
        /// </summary>
        public class Order_RecoverComfirm
        {
            private string _undoCnt;
            private string _undoList;
            private string _confirmOkCnt;
            private string _confirmOkList;
            private string _confirmFailCnt;
            private string _confirmFailList;
            private string _saveMsgOkCnt;
            private string _saveMsgFailCnt;
            private string _saveMsgFailList;
            private string _addCounselOkCnt;
            private string _addCounselFailCnt;
            private string _addCounselFailList;
            private string _addCounselFileFailCnt;
            private string _addCounselFileFailList;
            private string _addAbnormaOkCnt;
            private string _addAbnormaFailCnt;
            private string _addAbnormaFailList;
            


            public string undoCnt
            {
                get { return _undoCnt; }
                set { _undoCnt = value; }
            }
            public string undoList
            {
                get { return _undoList; }
                set { _undoList = value; }
            }
            public string confirmOkCnt
            {
                get { return _confirmOkCnt; }
                set { _confirmOkCnt = value; }
            }
            public string confirmOkList
            {
                get { return _confirmOkList; }
                set { _confirmOkList = value; }
            }
            public string confirmFailCnt
            {
                get { return _confirmFailCnt; }
                set { _confirmFailCnt = value; }
            }
            public string confirmFailList
            {
                get { return _confirmFailList; }
                set { _confirmFailList = value; }
            }
            public string saveMsgOkCnt
            {
                get { return _saveMsgOkCnt; }
                set { _saveMsgOkCnt = value; }
            }
            public string saveMsgFailCnt
            {
                get { return _saveMsgFailCnt; }
                set { _saveMsgFailCnt = value; }
            }
            public string saveMsgFailList
            {
                get { return _saveMsgFailList; }
                set { _saveMsgFailList = value; }
            }
            public string addCounselOkCnt
            {
                get { return _addCounselOkCnt; }
                set { _addCounselOkCnt = value; }
            }
            public string addCounselFailCnt
            {
                get { return _addCounselFailCnt; }
                set { _addCounselFailCnt = value; }
            }
            public string addCounselFailList
            {
                get { return _addCounselFailList; }
                set { _addCounselFailList = value; }
            }
            public string addCounselFileFailCnt
            {
                get { return _addCounselFileFailCnt; }
                set { _addCounselFileFailCnt = value; }
            }
            public string addCounselFileFailList
            {
                get { return _addCounselFileFailList; }
                set { _addCounselFileFailList = value; }
            }
            public string addAbnormaOkCnt
            {
                get { return _addAbnormaOkCnt; }
                set { _addAbnormaOkCnt = value; }
            }
            public string addAbnormaFailCnt
            {
                get { return _addAbnormaFailCnt; }
                set { _addAbnormaFailCnt = value; }
            }
            public string addAbnormaFailList
            {
                get { return _addAbnormaFailList; }
                set { _addAbnormaFailList = value; }
            }
        }
        #endregion

    }
}
