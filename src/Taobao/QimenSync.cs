/*
 * Calls Qimen cloud endpoints for a seller nick to list orders awaiting push, save processing
 * status, read order details, refunds and trades, upload a waybill number and close a trade, and
 * maps an order stored as XML to the local Order model. Each API method builds a QimenClient for
 * the nick, executes its request and reads the "response" object of the JSON body, binding
 * "resultData" to a typed result or mailing a filled Response through Tools.Instance.ErrSendMail.
 * Caught exceptions are mailed, not rethrown, so callers get an empty list, a default or
 * error-marked object, or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using Xml = System.Xml;
using System.Xml.Serialization;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;using UnionMallSync.tmallsync;
using Newtonsoft.Json.Linq;
using System.Configuration;
using System.Data;
using UnionMallBll;

namespace UnionMallSync.Taobao
{
    /// <summary>
    /// All fields are static, so objects made through the public constructor and the one returned
    /// by Instance share the same state; the methods keep no other data between calls.
    /// </summary>
    public class QimenSync
    {


        /// <summary>
        /// A [ThreadStatic] field initializer runs only on the thread that performs the type's
        /// static initialization, so on other threads err starts as null; every method here assigns
        /// a new Response before setting its fields, so that null is not read.
        /// </summary>
        [ThreadStatic]
        static Response err = new Response();
        /// <summary>
        /// Null on each thread until a method assigns it; each method that uses it assigns it first
        /// within the same call, so a client built for one nick is not carried into a call for
        /// another.
        /// </summary>
        [ThreadStatic]
        static QimenClient defaultClient = null;

        /// <summary>
        /// Public, so callers may bypass Instance; because all state is static, a separately
        /// created object behaves the same as the singleton.
        /// </summary>
        public QimenSync()
        { }
        /// <summary>
        /// Created lazily on the first read of Instance and kept for the life of the application
        /// domain.
        /// </summary>
        static QimenSync instance = null;
        /// <summary>
        /// Private lock object that serializes the check-and-create in Instance.
        /// </summary>
        static readonly object padlock = new object();


        /// <summary>
        /// 单例 线程安全
        /// </summary>
        public static QimenSync Instance
        {
            get
            {
                // The lock is taken on every read, not only the first, so two threads cannot both
                // see null and create two objects; the cost is one lock acquisition per access.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new QimenSync();
                    }
                    return instance;
                }
            }
        }
        /// <summary>
        /// 获取待推送订单列表
        /// </summary>
        /// <param name="status"></param>
        /// <param name="sort"></param>
        /// <param name="total"></param>
        /// <param name="nick"></param>
        /// <returns></returns>
        public List<string> GetTradeList(Trade_Status status, int sort, int total, string nick, string key,string site)
        {

            // Sends a get-process-orders request and collects the distinct Tid values of the
            // returned items in first-seen order. The arguments go over as text: status becomes
            // its enum member name through ToString, sort fills Type and total fills Total. On any
            // exception, including a reply without response.resultData.items, the failure is
            // mailed and an empty list is returned, because ids are added only after
            // deserialization has succeeded.
            List<string> tradeIDList = new List<string>();
            
            try
            {
                // The client field is replaced on every call, and every public method does the
                // same. Both it and the Response err field are held per thread, so concurrent
                // calls on the singleton do not overwrite each other.
                defaultClient = new QimenClient(nick, "", "", "", "");

                var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenGetprocessordersRequest();               
                req.Tradestat = status.ToString();
                req.Total = total.ToString();
                req.Type = sort.ToString();
                req.Nick = nick;
     
                // key is passed as the request's target app key and is used nowhere else in the
                // method.
                req.SetTargetAppKey(key);

                var res = defaultClient.QClient.Execute(req);
                string jsonRes = res.Body;
                // If the body has no "response" property the cast yields null, and the next
                // indexer access throws into the catch block.
                JObject mm = JObject.Parse(jsonRes);
                JObject response = (JObject)mm["response"];
                JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
                // The items token is turned back into JSON text with ToString and parsed again by
                // JavaScriptSerializer into GetProcessOrdersResponse objects.
                GetProcessOrdersResponse[] mResult = objJavaScriptSerializer
                     .Deserialize<GetProcessOrdersResponse[]>(response["resultData"]["items"].ToString());
                for (int i = 0; i < mResult.Length; i++)
                {
                    // List.Contains is a linear scan, so de-duplication costs about n² comparisons
                    // for n items; for example items with Tid 5, 5 and 7 give ["5", "7"].
                    if (!tradeIDList.Contains(mResult[i].Tid.ToString()))
                        tradeIDList.Add(mResult[i].Tid.ToString());
                }
            }
            catch (Exception ex)
            {

                // ErrCode "-1" marks an exception rather than a code from the service, and the
                // Parameter text joins each value straight onto the next label, for example
                // "sort:1total:50nick:".
                err = new Response();
                err.IsError = true;
                err.ErrMsg = site + " GetTradeList err " + ex.Message;
                err.ErrCode = "-1";
                err.MailTitle = site + " 提取订单列表出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "status:" + status.ToString() + "sort:" + sort.ToString() + "total:" + total.ToString() + "nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);
            }
            return tradeIDList;
        }

        /// <summary>
        /// 获取待推送换货订单列表
        /// </summary>
        /// <param name="status"></param>
        /// <param name="sort"></param>
        /// <param name="total"></param>
        /// <param name="nick"></param>
        /// <returns></returns>
        public List<string> GetExchangeList(Trade_Status status, int sort, int total, string nick, string key, string site)
        {

            // Builds and parses exactly the same get-process-orders request as GetTradeList, so
            // what selects exchange orders lies only in the status, sort and total values the
            // caller passes. Its error mail uses the same message prefix and title as
            // GetTradeList, so failures from the two methods read alike.
            List<string> tradeIDList = new List<string>();
            
            try
            {
                defaultClient = new QimenClient(nick, "", "", "", "");

                var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenGetprocessordersRequest();               
                req.Tradestat = status.ToString();
                req.Total = total.ToString();
                req.Type = sort.ToString();
                req.Nick = nick;
     
                req.SetTargetAppKey(key);

                var res = defaultClient.QClient.Execute(req);
                string jsonRes = res.Body;
                JObject mm = JObject.Parse(jsonRes);
                JObject response = (JObject)mm["response"];
                JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
                GetProcessOrdersResponse[] mResult = objJavaScriptSerializer
                     .Deserialize<GetProcessOrdersResponse[]>(response["resultData"]["items"].ToString());
                for (int i = 0; i < mResult.Length; i++)
                {
                    if (!tradeIDList.Contains(mResult[i].Tid.ToString()))
                        tradeIDList.Add(mResult[i].Tid.ToString());
                }
            }
            catch (Exception ex)
            {

                err = new Response();
                err.IsError = true;
                err.ErrMsg = site + " GetTradeList err " + ex.Message;
                err.ErrCode = "-1";
                err.MailTitle = site + " 提取订单列表出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "status:" + status.ToString() + "sort:" + sort.ToString() + "total:" + total.ToString() + "nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);
            }
            return tradeIDList;
        }


        /// <summary>
        /// 保存订单处理状态
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="eid"></param>
        /// <param name="estatus"></param>
        /// <param name="nick"></param>
        public void SaveProcessOrderQimen(string tid, string eid, string estatus, string nick, string site, string key)
        {
            // Reports a processing result for one trade: tid must parse as a long, while eid and
            // estatus are sent as given. Unlike the other API methods it uses a local client and
            // leaves defaultClient untouched. Nothing is returned, so success or failure shows
            // only through the mails sent here.
            try
            {
                QimenClient client = new QimenClient(nick, "", "", "", "");


                var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenSaveprocessorderRequest();
                // long.Parse throws for a null, empty or non-numeric tid and for values outside
                // the long range; that exception lands in the catch block and is mailed with the
                // err2 tag.
                req.Tid = long.Parse(tid);
                req.Eid = eid;
                req.Estatus = estatus;
                req.Nick = nick;
                req.SetTargetAppKey(key);

                var res = client.QClient.Execute(req);
                string jsonRes = res.Body;
                JObject mm = JObject.Parse(jsonRes);
                JObject response = (JObject)mm["response"];
                // Success is read from resultData.IsError rather than a top-level flag; if either
                // key is missing or null, the lookup or the bool cast throws and the failure is
                // reported by the catch block instead of this branch.
                bool hasError = (bool)response["resultData"]["IsError"];
                if (hasError)
                {
                    err = new Response();
                    err.IsError = true;
                    // The message prefers the SDK's ErrorMessage and falls back to the whole reply
                    // body when that is empty; the err1 and err2 tags tell a reported service
                    // error from an exception.
                    err.ErrMsg = site + " SaveProcessOrderQimen err1 " + (string.IsNullOrEmpty(res.ErrorMessage) ? res.Body : res.ErrorMessage);
                    err.ErrCode = res.ErrorCode;
                    err.MailTitle = site + " 保存订单信息出错 1 " + Tools.Instance.AppName();
                    err.SubErrCode = string.IsNullOrEmpty(res.SubCode) ? string.Empty : res.SubCode;
                    err.SubErrMsg = string.IsNullOrEmpty(res.SubMessage) ? string.Empty : res.SubMessage;
                    err.Parameter = "tid:" + tid.ToString() + " eid:" + eid.ToString() + " estatus:" + estatus.ToString() + " nick:" + nick;

                    Tools.Instance.ErrSendMail(err, site);
                }
            }
            catch (Exception ex)
            {


                err = new Response();
                err.IsError = true;
                // Exception reports here also carry ex.Source in the message and the stack trace
                // in SubErrMsg, with SubErrCode fixed at "-2".
                err.ErrMsg = site + " SaveProcessOrderQimen err2 " + ex.Message + " source:" + ex.Source;
                err.ErrCode = "-1";
                err.MailTitle = site + " 保存订单信息出错 2" + Tools.Instance.AppName();
                err.SubErrCode = "-2";
                err.SubErrMsg = ex.StackTrace;
                err.Parameter = "tid:" + tid.ToString() + "eid:" + eid.ToString() + "estatus:" + estatus.ToString() + "nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);

            }
        }

        /// <summary>
        /// 根据订单号获取订单详情
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public GetOrderDetailResponse GetOrderDetail(string parameters, string nick, string site, string key)
        {
            // Fetches one order's detail, passing parameters through unchanged. The
            // Tools.Instance.OrderEncrpy setting picks between two request types whose replies are
            // parsed the same way. The result stays the new, empty GetOrderDetailResponse unless
            // the reply's success flag is true, in which case the deserialized resultData replaces
            // it.
            GetOrderDetailResponse res = new GetOrderDetailResponse();
            try
            {
                defaultClient = new QimenClient(nick, "", "", "", "");

                // OrderEncrpy is compared with the exact text "Y"; any other value, including
                // null, selects the plain request.
                if (Tools.Instance.OrderEncrpy == "Y")
                {
                    var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoOrderGetorderdetailencrpyRequest();

                    req.Parameters = parameters;
                    req.Nick = nick;
                    // Encryp is set only on this request type; the other branch sets no such
                    // value.
                    req.Encryp = "Y";

                    req.SetTargetAppKey(key);

                    var result = defaultClient.QClient.Execute(req);
                    string jsonRes = result.Body;
                    JObject mm = JObject.Parse(jsonRes);
                    JObject response = (JObject)mm["response"];

                    JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
                    // Deserialization runs before the success flag is read, so a reply without a
                    // resultData key throws here and is reported by the catch block with the
                    // exception's message instead of the service's errorCode and errorMessage.
                    GetOrderDetailResponse orderGetRes = objJavaScriptSerializer.Deserialize<GetOrderDetailResponse>(
                        response["resultData"].ToString());

                    // Despite its name, isErr holds the success flag itself, so !isErr selects the
                    // failure path.
                    bool isErr = (bool)response["success"];

                    if (!isErr)
                    {
                        // If errorCode or errorMessage is missing, ToString on the null token
                        // throws before this report is built, and only the catch block's report is
                        // sent.
                        string errcode = response["errorCode"].ToString();
                        string errmsg = response["errorMessage"].ToString();

                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = site + " GetOrderDetail err " + errmsg;
                        err.ErrCode = errcode;
                        err.MailTitle = site + " 提取订单详情出错 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "parameters:" + parameters.ToString() + "nick:" + nick;

                        Tools.Instance.ErrSendMail(err, site);
                    }
                    else
                    {
                        res = orderGetRes;
                    }
                }
                else
                {
                    // Plain variant of the same call; its reply handling mirrors the encrypted
                    // branch line for line.
                    var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoOrderGetorddetailRequest();

                    req.Parameters = parameters;
                    req.Nick = nick;

                    req.SetTargetAppKey(key);

                    var result = defaultClient.QClient.Execute(req);
                    string jsonRes = result.Body;
                    JObject mm = JObject.Parse(jsonRes);
                    JObject response = (JObject)mm["response"];

                    JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
                    GetOrderDetailResponse orderGetRes = objJavaScriptSerializer.Deserialize<GetOrderDetailResponse>(
                        response["resultData"].ToString());

                    bool isErr = (bool)response["success"];

                    if (!isErr)
                    {
                        string errcode = response["errorCode"].ToString();
                        string errmsg = response["errorMessage"].ToString();

                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = site + " GetOrderDetail err " + errmsg;
                        err.ErrCode = errcode;
                        err.MailTitle = site + " 提取订单详情出错 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "parameters:" + parameters.ToString() + "nick:" + nick;

                        Tools.Instance.ErrSendMail(err, site);
                    }
                    else
                    {
                        res = orderGetRes;
                    }
                }



            }
            catch (Exception ex)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = site + " GetOrderDetail err " + ex.Message;
                err.ErrCode = "-1";
                err.MailTitle = site + " 提取订单详情出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "parameters:" + parameters.ToString() + "nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);
            }
            // On the failure paths res is still the empty object created at the top, so a null
            // check does not reveal failure.
            return res;
        }

        public GetRefundsResponse GetRefunds(string rStatus,
            string beginTime,
            string endTime,
            string page,
            string pageSize,
            string nick,
            string site,
            string key)
        {
            // Reads one page of refunds for a status and time window. All arguments are strings
            // sent unchanged, so their format and range are whatever the service accepts. As in
            // GetOrderDetail, resultData is bound before the success flag is checked, so a reply
            // lacking it ends in the catch block.
            GetRefundsResponse res = new GetRefundsResponse();
            try
            {
                defaultClient = new QimenClient(nick, "", "", "", "");


                var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenGetrefundsRequest();

                req.RStatus = rStatus;
                req.BeginTime = beginTime;
                req.EndTime = endTime;
                req.Page = page;
                req.PageSize = pageSize;
                req.Nick = nick;

                req.SetTargetAppKey(key);

                var result = defaultClient.QClient.Execute(req);
                string jsonRes = result.Body;
                JObject mm = JObject.Parse(jsonRes);
                JObject response = (JObject)mm["response"];

                JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
                GetRefundsResponse orderGetRes = objJavaScriptSerializer.Deserialize<GetRefundsResponse>(
                    response["resultData"].ToString());

                bool isErr = (bool)response["success"];

                if (!isErr)
                {
                    string errcode = response["errorCode"].ToString();
                    string errmsg = response["errorMessage"].ToString();

                    err = new Response();
                    err.IsError = true;
                    err.ErrMsg = site + " GetRefunds err " + errmsg;
                    err.ErrCode = errcode;
                    err.MailTitle = site + " 提取退款订单出错 " + Tools.Instance.AppName();
                    err.SubErrCode = string.Empty;
                    err.SubErrMsg = string.Empty;
                    err.Parameter = "rStatus:" + rStatus.ToString() + "beginTime:" + beginTime.ToString() + "endTime:" + endTime + "page:" + page.ToString() + "pageSize:" + pageSize + "nick:" + nick;
                    
                    Tools.Instance.ErrSendMail(err, site);
                }
                else
                {
                    // Only on success is the prepared empty result replaced; after a reported
                    // failure the empty object is returned.
                    res = orderGetRes;
                }
            }
            catch (Exception ex)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = site + " GetRefunds err " + ex.Message;
                err.ErrCode = "-1";
                err.MailTitle = site + " 提取退款订单出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "rStatus:" + rStatus.ToString() + "beginTime:" + beginTime.ToString() + "endTime:" + endTime + "page:" + page.ToString() + "pageSize:" + pageSize + "nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);
            }
            return res;
        }


        /// <summary>
        /// 上传运单号
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="tid"></param>
        /// <param name="outsid"></param>
        /// <param name="companycode"></param>
        /// <param name="nick"></param>
        /// <returns></returns>
        public bool SendGoodsTop(string orderID, string tid, string outsid, string companycode, string nick, string key, string site)
        {
            // Uploads waybill number outsid with carrier code companycode for trade tid and
            // returns true on success. Replies come in two shapes: one carries a top-level flag
            // with code, message, sub_code and sub_message, the other carries success, errorCode
            // and errorMessage; a present, non-empty flag selects the first handling. orderID is
            // not sent to the service; it appears only in mail text and the debug line.
            bool res = false;
            try
            {
                defaultClient = new QimenClient(nick, "", "", "", "");

                var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenSendgoodstopRequest();

                req.Tid = tid;
                req.Outsid = outsid;
                req.Companycode = companycode;
                req.Nick = nick;
                req.SetTargetAppKey(key);

                var result = defaultClient.QClient.Execute(req);
                string jsonRes = result.Body;
                JObject mm = JObject.Parse(jsonRes);
                JObject response = (JObject)mm["response"];
                
                string flag = string.Empty;
                // The try/catch turns a missing flag into empty text, because ToString on the null
                // token from a missing key would throw; a null response also ends up here and then
                // fails in the other branch when success is read.
                try { flag = response["flag"].ToString(); } catch { flag = string.Empty; }

                if (!string.IsNullOrEmpty(flag))
                {
                    // Only the exact text "failure" counts as an error; any other non-empty flag
                    // value is treated as success.
                    bool isErr = (response["flag"].ToString() == "failure");

                    // The explicit string casts yield null for missing keys instead of throwing,
                    // which is why ss below substitutes empty text for null.
                    string subcode = (string)response["sub_code"];
                    string submsg = (string)response["sub_message"];

                    string code = (string)response["code"];
                    string msg = (string)response["message"];

                    if (isErr)
                    {
                        // For example sub_code "X" with no sub_message gives "X  " with two
                        // trailing spaces; the text match on the next line searches this combined
                        // string.
                        string ss = (subcode == null ? "" : subcode) + "  " + (submsg == null ? "" : submsg);

                        // When the combined sub text contains this particular message, a request
                        // with identical values is built and sent once more, and the outcome of
                        // that second call alone decides the return value.
                        if (ss.Contains("运单号不符合规则或已经被使用"))
                        {
                            #region
                            string company = "EMS";
                            if (companycode == "STO") company = "申通"; else company = companycode;
                            #endregion

                            #region
                            req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenSendgoodstopRequest();
                            req.Tid = tid;
                            req.Outsid = outsid;
                            req.Companycode = companycode;
                            req.Nick = nick;

                            req.SetTargetAppKey(key);

                            result = defaultClient.QClient.Execute(req);
                            jsonRes = result.Body;
                            mm = JObject.Parse(jsonRes);
                            response = (JObject)mm["response"];

                            // This read of flag has no guard: a second reply without flag throws
                            // here, the catch block reports it, and the method returns false.
                            isErr = (response["flag"].ToString() == "failure");

                            subcode = (string)response["sub_code"];
                            submsg = (string)response["sub_message"];

                            code = (string)response["code"];
                            msg = (string)response["message"];

                            if (isErr)
                            {
                                string ss1 = (subcode == null ? "" : subcode) + "  " + (submsg == null ? "" : submsg);
                                #region
                                // A mail goes out only when the SendEmailStat app setting is
                                // exactly "Y" and the sub text lacks the sub code named in this
                                // condition; res is false either way. The body is HTML fragments
                                // joined by AppendLine, with tid and orderID embedded.
                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && ss1.Contains("isv.logistics-offline-service-error:B04") == false)
                                {
                                    StringBuilder strBuilder = new StringBuilder();
                                    strBuilder.AppendLine("<span>淘宝 运行SendGood方法时出错:");
                                    strBuilder.AppendLine("</br>");
                                    strBuilder.AppendLine("出错信息:" + ss1);
                                    strBuilder.AppendLine("</br>");
                                    strBuilder.AppendLine("详细参数: ");
                                    strBuilder.AppendLine("</br>");
                                    strBuilder.AppendLine("商城订单编号= " + tid);
                                    strBuilder.AppendLine("</br>");
                                    strBuilder.AppendLine("其他参数: " + orderID);
                                    strBuilder.AppendLine("</span>");

                                    err = new Response();
                                    err.IsError = true;
                                    err.ErrMsg = strBuilder.ToString();
                                    err.ErrCode = "-1";
                                    err.MailTitle = site + " 运行SendGood方法时出错 " + Tools.Instance.AppName();
                                    err.SubErrCode = string.Empty;
                                    err.SubErrMsg = string.Empty;
                                    err.Parameter = "tid:" + tid.ToString() + " outsid:" + outsid + " companycode:" + companycode + " nick:" + nick;

                                    Tools.Instance.ErrSendMail(err, site);
                                }
                                res = false;
                                #endregion
                            }
                            else
                            {
                                res = true;
                            }
                            #endregion

                        }
                        else
                        {
                            // Same mail rule as on the retry path, applied to first-attempt
                            // failures whose text did not trigger a retry.
                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && ss.Contains("isv.logistics-offline-service-error:B04") == false)
                            {
                                StringBuilder strBuilder = new StringBuilder();
                                strBuilder.AppendLine("<span>淘宝 运行SendGood方法时出错:");
                                strBuilder.AppendLine("</br>");
                                strBuilder.AppendLine("出错信息:" + ss);
                                strBuilder.AppendLine("</br>");
                                strBuilder.AppendLine("详细参数: ");
                                strBuilder.AppendLine("</br>");
                                strBuilder.AppendLine("商城订单编号= " + tid);
                                strBuilder.AppendLine("</br>");
                                strBuilder.AppendLine("其他参数: " + orderID);
                                strBuilder.AppendLine("</span>");

                                err = new Response();
                                err.IsError = true;
                                err.ErrMsg = strBuilder.ToString();
                                err.ErrCode = "-1";
                                err.MailTitle = site + " 运行SendGood方法时出错 " + Tools.Instance.AppName();
                                err.SubErrCode = string.Empty;
                                err.SubErrMsg = string.Empty;
                                err.Parameter = "tid:" + tid.ToString() + " outsid:" + outsid + " companycode:" + companycode + " nick:" + nick;

                                Tools.Instance.ErrSendMail(err, site);                                
                            }
                            res = false;
                        }
                    }
                    else
                    {
                        // Debug.WriteLine is compiled only into builds with DEBUG defined, so in
                        // other builds this branch just sets res.
                        System.Diagnostics.Debug.WriteLine("\n\n\n" + orderID + "   OK\n"); 
                        res = true;
                    }
                }
                else
                {
                    // Second reply shape; isErr again holds the success flag, and a missing
                    // success key makes the cast throw so the catch block returns false.
                    bool isErr = (bool)response["success"];
                    if (!isErr)
                    {
                        string errcode = response["errorCode"].ToString();
                        string errmsg = response["errorMessage"].ToString();


                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = site + " SendGoodsTop err " + errmsg;
                        err.ErrCode = errcode;
                        err.MailTitle = site + " 运行SendGood方法时出错 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "tid:" + tid.ToString() + "outsid:" + outsid + "companycode:" + companycode + "nick:" + nick;

                        Tools.Instance.ErrSendMail(err, site);
                        res = false;
                    }
                    else
                    {
                        res = true;
                    }
                }



            }
            catch (Exception ex)
            {
                // An exception anywhere above, including during the retry, is mailed and gives
                // false, the same value as a reported failure.
                err = new Response();
                err.IsError = true;
                err.ErrMsg = site + " SendGoodsTop err " + ex.Message;
                err.ErrCode = "-1";
                err.MailTitle = site + " 运行SendGood方法时出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "tid:" + tid.ToString() + "outsid:" + outsid + "companycode:" + companycode + "nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);
                res = false;
            }

            return res;
        }

        /// <summary>
        /// 取消淘宝订单
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="closeReason"></param>
        /// <param name="nick"></param>
        /// <returns></returns>
        public Trade_CloseResponse TradeClose(string tid, string closeReason, string nick, string key, string site)
        {

            // Closes trade tid with closeReason. Unlike the other API methods, failures are
            // written into the returned object as IsError, ErrMsg and ErrCode on a fresh
            // Trade_CloseResponse, so callers can test IsError rather than rely on the mail.
            Trade_CloseResponse res = new Trade_CloseResponse();
            try
            {
                defaultClient = new QimenClient(nick, "", "", "", "");

                var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenTradecloseRequest();

                req.Tid = tid;
                req.CloseReason = closeReason;
                req.Nick = nick;

                req.SetTargetAppKey(key);
                var result = defaultClient.QClient.Execute(req);
                string jsonRes = result.Body;
                JObject mm = JObject.Parse(jsonRes);
                JObject response = (JObject)mm["response"];

                string flag = string.Empty;
                try { flag = response["flag"].ToString(); } catch { flag = string.Empty; }

                // A failure flag is treated as an error here, and is both mailed and returned in
                // res.
                if (!string.IsNullOrEmpty(flag))
                {
                    bool isErr = (response["flag"].ToString() == "failure");

                    // The sub code mailed for a flag failure is the fixed "-1", while the
                    // service's sub_message goes into SubErrMsg.
                    string subcode = "-1";
                    string submsg = (string)response["sub_message"];

                    string code = (string)response["code"];
                    string msg = (string)response["message"];

                    // With a flag other than "failure", the fresh default response is returned as
                    // it is and resultData is never read.
                    if (isErr)
                    {
                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = site + " TradeClose err " + msg;
                        err.ErrCode = code;
                        err.MailTitle = site + " 取消订单出错 " + Tools.Instance.AppName();
                        err.SubErrCode = subcode;
                        err.SubErrMsg = submsg;
                        err.Parameter = "tid:" + tid + " closeReason:" + closeReason + " nick:" + nick;

                        Tools.Instance.ErrSendMail(err, site);

                        res.IsError = true;
                        res.ErrMsg = msg;
                        res.ErrCode = code;
                    }
                }
                else
                {
                    JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
                    // As in GetOrderDetail, resultData is bound before success is checked, so a
                    // reply lacking it goes to the catch block.
                    Trade_CloseResponse orderGetRes = objJavaScriptSerializer.Deserialize<Trade_CloseResponse>(
                        response["resultData"].ToString());

                    bool isErr = (bool)response["success"];

                    if (!isErr)
                    {
                        string errcode = response["errorCode"].ToString();
                        string errmsg = response["errorMessage"].ToString();


                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = site + " TradeClose err " + errmsg;
                        err.ErrCode = errcode;
                        err.MailTitle = site + " 取消订单出错 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "tid:" + tid + " closeReason:" + closeReason + " nick:" + nick;

                        Tools.Instance.ErrSendMail(err, site);

                        res.IsError = true;
                        res.ErrMsg = errmsg;
                        res.ErrCode = errcode;

                    }
                    else
                    {
                        res = orderGetRes;
                    }
                }

            }
            catch (Exception ex)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = site + " TradeClose err " + ex.Message;
                err.ErrCode = "-1";
                err.MailTitle = site + " 取消订单出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "tid:" + tid + " closeReason:" + closeReason + " nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);
                res.IsError = true;
                // Here ErrMsg carries the site and method prefix, while the reply-failure paths
                // above store the service message alone.
                res.ErrMsg = site + " TradeClose err " + ex.Message;
                res.ErrCode = "-1";
            }
            return res;
        }


        public Trade_FullinfosGetResponse GetTrades(string status, string beginTime, string endTime, string nick, string page, string pageSize, string key, string site)
        {

            // Reads one page of full trade records for a status and time window; arguments pass
            // unchanged as strings, with pageSize going into the request's Pagesize property. An
            // empty Trade_FullinfosGetResponse is returned unless the success flag is true, and
            // resultData is bound before that flag is read.
            Trade_FullinfosGetResponse res = new Trade_FullinfosGetResponse();
            try
            {
                defaultClient = new QimenClient(nick, "", "", "", "");
                
                var req = new QimenCloud.Api.scene2usrc429eg.Request.SelbevoQimenGettradesRequest();
                req.Status = status;
                req.BeginTime = beginTime;
                req.EndTime = endTime;
                req.Page = page;
                req.Pagesize = pageSize;
                req.Nick = nick;
                req.SetTargetAppKey(key);

                var result = defaultClient.QClient.Execute(req);
                string jsonRes = result.Body;
                JObject mm = JObject.Parse(jsonRes);
                JObject response = (JObject)mm["response"];

                JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
                Trade_FullinfosGetResponse orderGetRes = objJavaScriptSerializer.Deserialize<Trade_FullinfosGetResponse>(
                    response["resultData"].ToString());

                bool isErr = (bool)response["success"];

                if (!isErr)
                {
                    string errcode = response["errorCode"].ToString();
                    string errmsg = response["errorMessage"].ToString();


                    err = new Response();
                    err.IsError = true;
                    err.ErrMsg = site + " SendGoodsTop err " + errmsg;
                    err.ErrCode = errcode;
                    err.MailTitle = site + " 运行GetTrades方法时出错 " + Tools.Instance.AppName();
                    err.SubErrCode = string.Empty;
                    err.SubErrMsg = string.Empty;
                    err.Parameter = "status:" + status + " beginTime:" + beginTime + " endTime:" + endTime + " page:" + page + " pageSize:" + pageSize + " nick:" + nick;

                    Tools.Instance.ErrSendMail(err, site);


                }
                else
                {
                    res = orderGetRes;
                }


            }
            catch (Exception ex)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = site + " SendGoodsTop err " + ex.Message;
                err.ErrCode = "-1";
                err.MailTitle = site + " 运行GetTrades方法时出错 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "status:" + status + " beginTime:" + beginTime + " endTime:" + endTime + " page:" + page + " pageSize:" + pageSize + " nick:" + nick;

                Tools.Instance.ErrSendMail(err, site);
            }

            return res;
        }



        #region Translate and convert logic ......

        /// <summary>
        /// 获取订单XML
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="tid"></param>
        /// <param name="pid"></param>
        /// <param name="processMsg"></param>
        /// <returns></returns>
        public Order GetOrderByXml(int channelID, string tid, Guid pid, out string processMsg)
        {
            // Builds an Order for trade tid from the XML stored for it in the database. The stored
            // delivery-order request carries pipe-separated extended properties; when they include
            // a Result entry, that text is parsed as a full trade reply and supplies most fields,
            // otherwise the delivery order does. On failure the error is mailed, tid goes to
            // UMOrderBLL.SaveTradeIDFail and processMsg is set; the Order is returned either way
            // and may be partly filled, so processMsg is what reveals failure.
            Order myOrder = new Order();

            // These flags are raised only in the Result branch and together trigger a warning mail
            // at the end: isSwitch by a marker in the payer account, isQty by a merged line with
            // more than one unit, isFreigt by a positive cuponfee_nocalc.
            bool isSwitch = false;
            bool isQty = false;
            bool isFreigt = false;

            // The stored-procedure call is built as text: single quotes in tid are doubled, so
            // 12'3 becomes '12''3', channelID goes in as a number and pid as a quoted Guid. A null
            // tid is formatted as empty text, giving ''.
            string sqlStr = string.Format("Qimen_GetOrderXMLByID '{0}',{1},'{2}'", tid == null ? null : tid.Replace("'", "''"), channelID, pid);

            string connectionString = Tools.tiger13eshopconn;

            string errMsg = string.Empty;
            processMsg = string.Empty;

            try
            {
                DataSet ds = Tiger.Common.DBClient.GetDBData(sqlStr, connectionString);

                // Only the "data" column of the first row of the first table is used; an empty
                // result makes the row lookup throw, which the outer catch reports.
                string orderXml = ds.Tables[0].Rows[0]["data"].ToString();

                // If newOrder or its ExtendProps comes back null, the Split call below throws and
                // the outer catch handles the order.
                DeliveryorderCreateRequest newOrder = Utils.DeserializeFromXml<DeliveryorderCreateRequest>(orderXml, out errMsg);

                // Each property is key:value, for example "Type:step|StepPaidFee:12.50" gives Type
                // "step" and stepfee "12.50". Keys match case-sensitively at the start, a repeated
                // key keeps its last value, and a value that itself contains '|' is cut at that
                // character, which applies to the Result text too.
                string[] extendProps = newOrder.ExtendProps.Split('|');

                string buyeruin = string.Empty;
                string Type = string.Empty;
                string MallOrderStatus = string.Empty;
                string alyPayID = string.Empty;
                string ErrorMsg = string.Empty;
                string result = string.Empty;
                string stepfee = string.Empty;

                foreach (string prop in extendProps)
                {
                    if (prop.StartsWith("buyer_uin:"))
                    {
                        buyeruin = prop.Substring("buyer_uin:".Length);
                    }
                    if (prop.StartsWith("Type:"))
                    {
                        Type = prop.Substring("Type:".Length);
                    }
                    if (prop.StartsWith("MallOrderStatus:"))
                    {
                        MallOrderStatus = prop.Substring("MallOrderStatus:".Length);
                    }
                    if (prop.StartsWith("alyPayID:"))
                    {
                        alyPayID = prop.Substring("alyPayID:".Length);
                    }
                    if (prop.StartsWith("ErrorMsg:"))
                    {
                        ErrorMsg = prop.Substring("ErrorMsg:".Length);
                    }
                    if (prop.StartsWith("Result:"))
                    {
                        result = prop.Substring("Result:".Length);
                    }
                    if (prop.StartsWith("StepPaidFee:"))
                    {
                        stepfee = prop.Substring("StepPaidFee:".Length);
                    }
                }

                // A missing or empty Result property selects the delivery-order branch; any text
                // there selects the full-trade branch below.
                if (string.IsNullOrEmpty(result))
                {
                    myOrder.buyer_uin = buyeruin;
                    myOrder.buyer_name = newOrder.DeliveryOrder.BuyerNick;
                    // Single quotes in free-text fields are replaced with spaces throughout this
                    // method; a null BuyerNick or BuyerMessage makes Replace throw, which the
                    // outer catch reports.
                    myOrder.buyer_name = myOrder.buyer_name.Replace("'", " ");
                    myOrder.buyerRemark = newOrder.DeliveryOrder.BuyerMessage;
                    myOrder.buyerRemark = myOrder.buyerRemark.Replace("'", " ");

                    // When City is missing, the city is cut from the detail address: the province
                    // name is removed, then the text up to and including the first one-character
                    // city marker is kept, or failing that up to the end of the three-character
                    // prefecture marker. A city marker at index 3 keeps the first 4 characters; a
                    // prefecture marker at index 2 keeps the first 5. With neither, the province
                    // is used.
                    if (newOrder.DeliveryOrder.ReceiverInfo.City == null)
                    {
                        string tempAddress = newOrder.DeliveryOrder.ReceiverInfo.DetailAddress;
                        if (!string.IsNullOrEmpty(newOrder.DeliveryOrder.ReceiverInfo.Province))
                            tempAddress = tempAddress.Replace(newOrder.DeliveryOrder.ReceiverInfo.Province, "");
                        string tempCity = newOrder.DeliveryOrder.ReceiverInfo.Province;
                        // Exceptions in this block, such as Contains on a null address, are
                        // swallowed and tempCity stays the province.
                        try
                        {
                            if (tempAddress.Contains("市"))
                            {
                                tempCity = tempAddress.Substring(0, tempAddress.IndexOf("市") + 1);
                            }
                            else if (tempAddress.Contains("自治州"))
                            {
                                tempCity = tempAddress.Substring(0, tempAddress.IndexOf("自治州") + 3);
                            }
                        }
                        catch
                        {

                        }
                        myOrder.city = tempCity;
                    }
                    else
                    {
                        myOrder.city = newOrder.DeliveryOrder.ReceiverInfo.City;
                    }

                    // shiparea takes the City field only, so it is empty when the city above was
                    // derived from the address.
                    myOrder.shiparea = newOrder.DeliveryOrder.ReceiverInfo.City == null ? string.Empty : newOrder.DeliveryOrder.ReceiverInfo.City;
                    myOrder.create_time = newOrder.DeliveryOrder.PlaceOrderTime == null ? string.Empty : newOrder.DeliveryOrder.PlaceOrderTime;
                    myOrder.deal_code = newOrder.DeliveryOrder.DeliveryOrderCode;
                    myOrder.alyPayID = alyPayID;
                    myOrder.dealPayTypeDesc = "支付宝支付";
                    myOrder.district = newOrder.DeliveryOrder.ReceiverInfo.Area == null ? string.Empty : newOrder.DeliveryOrder.ReceiverInfo.Area;

                    // Only the sum of the two fee fields is used, so which local holds which field
                    // does not change the result; "8.00" and "2.00" give a freight of 10.00. A
                    // null field counts as zero, empty or malformed text throws, and decimal.Parse
                    // follows the current culture's separators.
                    decimal Freight = newOrder.DeliveryOrder.ServiceFee == null ? decimal.Zero : decimal.Parse(newOrder.DeliveryOrder.ServiceFee);
                    decimal ServiceFee = newOrder.DeliveryOrder.Freight == null ? decimal.Zero : decimal.Parse(newOrder.DeliveryOrder.Freight);

                    myOrder.freight = Freight + ServiceFee;
                    // A missing pay time becomes the fixed date literal in the code rather than
                    // empty text.
                    myOrder.pay_time = newOrder.DeliveryOrder.PayTime == null ? "1980-01-01" : newOrder.DeliveryOrder.PayTime;
                    myOrder.province = newOrder.DeliveryOrder.ReceiverInfo.Province == null ? string.Empty : newOrder.DeliveryOrder.ReceiverInfo.Province;
                    myOrder.receive_addr = newOrder.DeliveryOrder.ReceiverInfo.DetailAddress == null ? string.Empty : newOrder.DeliveryOrder.ReceiverInfo.DetailAddress;
                    // The address is prefixed with city and district, each followed by a space;
                    // city A, district B and detail C give "A B C", and an empty district leaves
                    // two spaces.
                    myOrder.receive_addr = myOrder.city + " " + myOrder.district + " " + myOrder.receive_addr;
                    myOrder.receive_addr = myOrder.receive_addr.Replace("'", " ");

                    myOrder.receive_mobile = newOrder.DeliveryOrder.ReceiverInfo.ReceiverMobile == null ? string.Empty : newOrder.DeliveryOrder.ReceiverInfo.ReceiverMobile;

                    myOrder.ErrorMsg = ErrorMsg;
                    myOrder.ErrorMsg = myOrder.ErrorMsg.Replace("'", " ");

                    // Without a buyer_uin property, a uin is formed from the trimmed buyer name
                    // plus a fixed mail-domain suffix, or from the trimmed mobile when the name is
                    // empty; with both empty the uin is the suffix alone.
                    if (string.IsNullOrEmpty(myOrder.buyer_uin.Trim()))
                    {
                        if (string.IsNullOrEmpty(myOrder.buyer_name))
                            myOrder.buyer_uin = myOrder.receive_mobile.Trim() + "@eshop.example";
                        else
                            myOrder.buyer_uin = myOrder.buyer_name.Trim() + "@eshop.example";
                    }

                    myOrder.receive_name = newOrder.DeliveryOrder.ReceiverInfo.ReceiverName == null ? string.Empty : newOrder.DeliveryOrder.ReceiverInfo.ReceiverName;
                    myOrder.receive_name = myOrder.receive_name.Replace("'", " ");
                    // String.Contains with an empty argument is true, so an empty district leaves
                    // only the city test, and with both empty the receiver name is always replaced
                    // by the buyer name. If city is null here, Contains throws and the outer catch
                    // reports the order.
                    if (myOrder.receive_name.Contains(myOrder.city) && myOrder.receive_name.Contains(myOrder.district))
                    {
                        myOrder.receive_name = myOrder.buyer_name;
                    }
                    myOrder.receive_postcode = newOrder.DeliveryOrder.ReceiverInfo.ReceiverZipCode == null ? string.Empty : newOrder.DeliveryOrder.ReceiverInfo.ReceiverZipCode;



                    // Spaces are stripped and the result capped at 18 characters, so a 20-digit
                    // number keeps its first 18 digits.
                    if (newOrder.DeliveryOrder.ReceiverInfo.ReceiverTel == null)
                    {
                        myOrder.receive_tel = string.Empty;
                    }
                    else if (newOrder.DeliveryOrder.ReceiverInfo.ReceiverTel.Replace(" ", "").Length > 18)
                    {
                        myOrder.receive_tel = newOrder.DeliveryOrder.ReceiverInfo.ReceiverTel.Replace(" ", "").Substring(0, 18);
                    }
                    else
                    {
                        myOrder.receive_tel = newOrder.DeliveryOrder.ReceiverInfo.ReceiverTel.Replace(" ", "");
                    }

                    // TotalAmount is required: null or malformed text throws and the order fails
                    // in the outer catch.
                    myOrder.totalCash = decimal.Parse(newOrder.DeliveryOrder.TotalAmount);

                    // Type is lowercased before the comparison, so "Step" also counts; a step
                    // order then needs a parseable StepPaidFee property, otherwise Parse throws on
                    // the empty stepfee.
                    if (Type.ToLower() == "step")
                    {
                        myOrder.StepPaycash = decimal.Parse(stepfee);
                        myOrder.IsStepPay = true;
                    }

                    List<OrderItem> itemList = new List<OrderItem>();
                    decimal subTotal = 0.00M;
                    decimal SubdiscountAmount = 0.00M;
                    decimal allDisCount = 0.00M;
                    // Order lines are merged into items keyed by ItemCode, or by ItemName when
                    // ItemCode is null, so repeated SKUs become one item with a summed count.
                    // allDisCount uses Convert.ToDecimal, which treats a null DiscountPrice as
                    // zero, whereas the per-unit adjustment below uses decimal.Parse, which throws
                    // on null.
                    foreach (DeliveryorderCreateRequest.OrderLineDomain line in newOrder.OrderLines)
                    {
                        allDisCount += Convert.ToDecimal(line.DiscountPrice);

                        int quantity = 0;
                        decimal price = 0;
                        quantity = int.Parse(line.ActualQty.ToString());
                        // price is the line's paid total: DiscountAmount when present, else
                        // Amount.
                        price = decimal.Parse(line.DiscountAmount == null ? line.Amount : line.DiscountAmount);

                        bool existsItem = false;
                        // The key is recomputed for each item but depends only on the line;
                        // because a new item is added only when nothing matched, keys in itemList
                        // stay unique and at most one item matches.
                        foreach (OrderItem item in itemList)
                        {
                            string skun = "";
                            if (line.ItemCode == null)
                            {
                                skun = line.ItemName;
                            }
                            else
                            {
                                skun = line.ItemCode;
                            }
                            if (item.skun == skun)
                            {
                                existsItem = true;
                                decimal itemPrice = 0.00M;
                                int num = System.Convert.ToInt32(line.ActualQty);
                                // Closed lines take their unit price from ReferencePrice instead
                                // of the paid amount; a zero ActualQty divides by zero and fails
                                // the order.
                                if (line.Status == "TRADE_CLOSED")
                                {
                                    itemPrice = decimal.Parse(line.ReferencePrice) / num;
                                }
                                else
                                {
                                    itemPrice = price / num;
                                }
                                // Exact decimal equality decides the merge, so unit prices that
                                // differ only by rounding, such as 10 and 9.9999, go through the
                                // averaging path.
                                if (item.item_RetailPrice == itemPrice)
                                {
                                    item.item_Count += num;
                                }
                                else
                                {
                                    // When a repeated SKU arrives at a different unit price, the
                                    // stored price becomes a count-weighted average. For example,
                                    // 2 units at 10 plus a line paying 18 for 3 units gives (20 +
                                    // 18) / 5 = 7.6. Note that itemPrice × num here is the line
                                    // total, not the unit price.
                                    item.item_RetailPrice = (item.item_RetailPrice * item.item_Count + itemPrice * num) / (item.item_Count + num);
                                    item.item_Count += num;
                                }
                                // For a merged line subTotal grows by price, whereas a first line
                                // adds unit price times count, which for a closed line comes from
                                // ReferencePrice rather than price.
                                subTotal += price;
                                SubdiscountAmount += decimal.Parse(line.Amount);
                            }

                        }
                        if (!existsItem)
                        {
                            OrderItem item = new OrderItem();

                            item.item_Count = Convert.ToInt32(line.ActualQty);
                            // item_AdjustPrice spreads the line's DiscountPrice over its units, so
                            // 6 over 3 units gives 2; it is set only from the first line of a SKU.
                            item.item_AdjustPrice = decimal.Parse(line.DiscountPrice) / item.item_Count;
                            item.item_code = line.TaobaoItemCode;
                            item.item_DetailLink = line.SkuProperty;
                            // item_name takes ProductCode in this branch, while the full-trade
                            // branch uses the line title.
                            item.item_name = line.ProductCode;
                            if (line.Status == "TRADE_CLOSED")
                            {
                                item.item_RetailPrice = decimal.Parse(line.ReferencePrice) / item.item_Count;
                            }
                            else
                            {
                                item.item_RetailPrice = price / item.item_Count;
                            }

                            subTotal += (item.item_RetailPrice * item.item_Count);
                            SubdiscountAmount += decimal.Parse(line.Amount);

                            if (line.ItemCode == null)
                            {
                                item.skun = line.ItemName;
                            }
                            else
                            {
                                item.skun = line.ItemCode;
                            }
                            itemList.Add(item);
                        }

                    }
                    // Worked example: items summing to 100, freight 10, totalCash 95 and discounts
                    // 5 give cuponfee 100 + 10 − 95 − 5 = 10; if the Amount fields sum to 105,
                    // cuponfee_nocalc is 105 + 10 − 95 = 20.
                    myOrder.cuponfee = subTotal + myOrder.freight - myOrder.totalCash - allDisCount;
                    myOrder.cuponfee_nocalc = SubdiscountAmount + myOrder.freight - myOrder.totalCash;

                    myOrder.item_list = itemList;
                    // The null test runs before the Trim test so that Trim cannot throw on null;
                    // both fall back to district when no city was found.
                    if (myOrder.city == null)
                    {
                        myOrder.city = myOrder.district;
                    }
                    if (string.IsNullOrEmpty(myOrder.city.Trim()))
                    {
                        myOrder.city = myOrder.district;
                    }

                    myOrder.MallOrderStatus = MallOrderStatus;
                }
                else
                {
                    try
                    {
                        // Quoted "true" and "false" become JSON booleans before parsing, so
                        // {"a":"true"} becomes {"a":true}; any string value that is exactly true
                        // or false anywhere in the text is changed the same way.
                        string resultorder = result;
                        resultorder = resultorder.Replace("\"true\"", "true");
                        resultorder = resultorder.Replace("\"false\"", "false");

                        Top.Api.Response.TradeFullinfoGetResponse mstResponseEx = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.TradeFullinfoGetResponse>(resultorder);

                        Top.Api.Domain.Trade mTrade = new Top.Api.Domain.Trade();
                        // If the parsed reply carries no trade, mTrade is null and the first field
                        // access below throws into the inner catch.
                        mTrade = mstResponseEx.Trade;


                        // In this branch buyer_uin comes from BuyerEmail, and the buyer_uin
                        // extended property is ignored.
                        myOrder.buyer_uin = mTrade.BuyerEmail == null ? string.Empty : mTrade.BuyerEmail;
                        myOrder.buyer_name = mTrade.BuyerNick == null ? string.Empty : mTrade.BuyerNick;
                        myOrder.buyer_name = myOrder.buyer_name.Replace("'", " ");
                        // Several message and memo fields of the trade are concatenated; null
                        // fields add nothing because string concatenation treats null as empty.
                        myOrder.buyerRemark = mTrade.BuyerMessage + mTrade.BuyerMemo + mTrade.TradeMemo + mTrade.SellerMemo + mTrade.SellerMemo;
                        myOrder.buyerRemark = myOrder.buyerRemark.Replace("'", " ");

                        // Same city derivation as in the delivery-order branch, using
                        // ReceiverState as the province.
                        if (mTrade.ReceiverCity == null)
                        {
                            string tempAddress = mTrade.ReceiverAddress;
                            if (!string.IsNullOrEmpty(mTrade.ReceiverState))
                                tempAddress = tempAddress.Replace(mTrade.ReceiverState, "");
                            string tempCity = mTrade.ReceiverState;
                            try
                            {
                                if (tempAddress.Contains("市"))
                                {
                                    tempCity = tempAddress.Substring(0, tempAddress.IndexOf("市") + 1);
                                }
                                else if (tempAddress.Contains("自治州"))
                                {
                                    tempCity = tempAddress.Substring(0, tempAddress.IndexOf("自治州") + 3);
                                }
                            }
                            catch
                            {

                            }
                            myOrder.city = tempCity;
                        }
                        else
                        {
                            myOrder.city = mTrade.ReceiverCity;
                        }

                        myOrder.shiparea = mTrade.ReceiverCity == null ? string.Empty : mTrade.ReceiverCity;
                        myOrder.create_time = mTrade.Created == null ? string.Empty : mTrade.Created;
                        myOrder.deal_code = mTrade.Tid.ToString();
                        // The payment type text is set only when a payer account is present;
                        // isSwitch is raised when that account, lowercased, contains the marker
                        // tested here.
                        myOrder.alyPayID = string.IsNullOrEmpty(mTrade.BuyerAlipayNo) ? string.Empty : mTrade.BuyerAlipayNo;
                        myOrder.dealPayTypeDesc = string.IsNullOrEmpty(mTrade.BuyerAlipayNo) ? string.Empty : "支付宝支付";
                        if (myOrder.alyPayID.ToLower().Contains("lazada"))
                        {
                            isSwitch = true;
                        }
                        myOrder.district = mTrade.ReceiverDistrict == null ? string.Empty : mTrade.ReceiverDistrict;

                        // Freight is still read from the delivery-order XML, not from the parsed
                        // trade.
                        decimal Freight = newOrder.DeliveryOrder.ServiceFee == null ? decimal.Zero : decimal.Parse(newOrder.DeliveryOrder.ServiceFee);
                        decimal ServiceFee = newOrder.DeliveryOrder.Freight == null ? decimal.Zero : decimal.Parse(newOrder.DeliveryOrder.Freight);

                        myOrder.freight = Freight + ServiceFee;
                        myOrder.pay_time = mTrade.PayTime == null ? "1980-01-01" : mTrade.PayTime;
                        myOrder.province = mTrade.ReceiverState == null ? string.Empty : mTrade.ReceiverState;
                        myOrder.receive_addr = mTrade.ReceiverAddress == null ? string.Empty : mTrade.ReceiverAddress;
                        myOrder.receive_addr = myOrder.city + " " + myOrder.district + " " + myOrder.receive_addr;
                        myOrder.receive_addr = myOrder.receive_addr.Replace("'", " ");

                        myOrder.receive_mobile = mTrade.ReceiverMobile == null ? string.Empty : mTrade.ReceiverMobile;

                        myOrder.ErrorMsg = mTrade.MarkDesc == null ? string.Empty : mTrade.MarkDesc;
                        myOrder.ErrorMsg = myOrder.ErrorMsg.Replace("'", " ");

                        if (string.IsNullOrEmpty(myOrder.buyer_uin.Trim()))
                        {
                            if (string.IsNullOrEmpty(myOrder.buyer_name))
                                myOrder.buyer_uin = myOrder.receive_mobile.Trim() + "@eshop.example";
                            else
                                myOrder.buyer_uin = myOrder.buyer_name.Trim() + "@eshop.example";
                        }

                        myOrder.receive_name = mTrade.ReceiverName == null ? string.Empty : mTrade.ReceiverName;
                        myOrder.receive_name = myOrder.receive_name.Replace("'", " ");
                        if (myOrder.receive_name.Contains(myOrder.city) && myOrder.receive_name.Contains(myOrder.district))
                        {
                            myOrder.receive_name = myOrder.buyer_name;
                        }
                        myOrder.receive_postcode = mTrade.ReceiverZip == null ? string.Empty : mTrade.ReceiverZip;



                        if (mTrade.ReceiverPhone == null)
                        {
                            myOrder.receive_tel = string.Empty;
                        }
                        else if (mTrade.ReceiverPhone.Replace(" ", "").Length > 18)
                        {
                            myOrder.receive_tel = mTrade.ReceiverPhone.Replace(" ", "").Substring(0, 18);
                        }
                        else
                        {
                            myOrder.receive_tel = mTrade.ReceiverPhone.Replace(" ", "");
                        }




                        myOrder.totalCash = decimal.Parse(mTrade.Payment);

                        // Reads Type through mstResponseEx.Trade, the same object as mTrade; a
                        // null Type throws and fails the order in the inner catch.
                        if (mstResponseEx.Trade.Type.ToLower() == "step")
                        {
                            myOrder.StepPaycash = decimal.Parse(mTrade.StepPaidFee);
                            myOrder.IsStepPay = true;
                        }

                        List<OrderItem> itemList = new List<OrderItem>();
                        decimal subTotal = 0.00M;
                        decimal SubdiscountAmount = 0.00M;
                        decimal allDisCount = 0.00M;
                        // Same merge scheme as the delivery-order branch, keyed by OuterSkuId or
                        // OuterIid, with allDisCount summing AdjustFee.
                        foreach (Top.Api.Domain.Order line in mTrade.Orders)
                        {
                            allDisCount += Convert.ToDecimal(line.AdjustFee);

                            int quantity = 0;
                            decimal price = 0;
                            quantity = int.Parse(line.Num.ToString());
                            // price is DivideOrderFee when present, else Payment.
                            price = decimal.Parse(line.DivideOrderFee == null ? line.Payment : line.DivideOrderFee);

                            bool existsItem = false;
                            foreach (OrderItem item in itemList)
                            {
                                string skun = "";
                                if (line.OuterSkuId == null)
                                {
                                    skun = line.OuterIid;
                                }
                                else
                                {
                                    skun = line.OuterSkuId;
                                }
                                // A line counts as a gift when its title contains the gift marker
                                // and its Payment is zero; the gift flag is part of the merge key,
                                // so a paid line and a free gift with the same SKU stay separate
                                // items.
                                string isGift = "N";
                                if (line.Title.Contains("赠品") && decimal.Parse(line.Payment) == decimal.Zero)
                                {
                                    isGift = "Y";
                                }
                                else
                                {
                                    isGift = "N";
                                }
                                if (item.skun == skun && isGift == item.isGift)
                                {
                                    existsItem = true;
                                    decimal itemPrice = 0.00M;
                                    int num = System.Convert.ToInt32(line.Num);

                                    // isQty is raised only on this merge path, when a repeated
                                    // line has more than one unit; a single line with several
                                    // units does not raise it.
                                    if (num > 1)
                                    {
                                        isQty = true;
                                    }

                                    if (line.Status == "TRADE_CLOSED")
                                    {
                                        itemPrice = decimal.Parse(line.TotalFee) / num;
                                    }
                                    else
                                    {
                                        itemPrice = price / num;
                                    }
                                    if (item.item_RetailPrice == itemPrice)
                                    {
                                        item.item_Count += num;
                                    }
                                    else
                                    {
                                        // The new contribution here is price, the line's paid
                                        // total, rather than unit price times count; for closed
                                        // lines that differs from the TotalFee-based itemPrice
                                        // used in the equality test. Example: 2 units at 10 and a
                                        // line paying 18 for 3 units give (20 + 18) / 5 = 7.6.
                                        item.item_RetailPrice = (item.item_RetailPrice * item.item_Count + price) / (item.item_Count + num);
                                        item.item_Count += num;
                                    }
                                    subTotal += price;
                                    SubdiscountAmount += decimal.Parse(line.Payment);
                                }

                            }
                            if (!existsItem)
                            {
                                OrderItem item = new OrderItem();

                                item.item_Count = Convert.ToInt32(line.Num);
                                // A null AdjustFee throws here and fails the order, and a zero Num
                                // divides by zero.
                                item.item_AdjustPrice = decimal.Parse(line.AdjustFee) / item.item_Count;
                                item.item_code = line.Iid;
                                item.item_DetailLink = line.PicPath;
                                item.item_name = line.Title;
                                if (line.Status == "TRADE_CLOSED")
                                {
                                    item.item_RetailPrice = decimal.Parse(line.TotalFee) / item.item_Count;
                                }
                                else
                                {
                                    item.item_RetailPrice = price / item.item_Count;
                                }

                                subTotal += (item.item_RetailPrice * item.item_Count);
                                SubdiscountAmount += decimal.Parse(line.Payment);

                                if (line.OuterSkuId == null)
                                {
                                    item.skun = line.OuterIid;
                                }
                                else
                                {
                                    item.skun = line.OuterSkuId;
                                }
                                if (line.Title.Contains("赠品") && decimal.Parse(line.Payment) == decimal.Zero)
                                { item.isGift = "Y"; }
                                else item.isGift = "N";

                                itemList.Add(item);
                            }

                        }
                        myOrder.cuponfee = subTotal + myOrder.freight - myOrder.totalCash - allDisCount;
                        myOrder.cuponfee_nocalc = SubdiscountAmount + myOrder.freight - myOrder.totalCash;

                        // Any positive gap between line payments plus freight and totalCash raises
                        // isFreigt.
                        if (myOrder.cuponfee_nocalc > decimal.Zero)
                        {
                            isFreigt = true;
                        }

                        myOrder.item_list = itemList;
                        if (myOrder.city == null)
                        {
                            myOrder.city = myOrder.district;
                        }
                        if (string.IsNullOrEmpty(myOrder.city.Trim()))
                        {
                            myOrder.city = myOrder.district;
                        }
                        myOrder.MallOrderStatus = mTrade.Status == null ? string.Empty : mTrade.Status;
                        // Reset here so that processMsg stays empty exactly when the order was
                        // built without a caught exception.
                        processMsg = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        // Inner failures are reported with the fixed mall id and name from
                        // TaobaoSetting rather than a site argument; the "errmsg" tag in the saved
                        // status tells them from outer failures, which use "errmsg1".
                        processMsg = "提取订单出错 " + tid + " " + ex.Message;

                        err = new Response();
                        err.IsError = true;
                        err.ErrMsg = TaobaoSetting.UNION_MALL_ID + " GetOrderByXml err " + processMsg;
                        err.ErrCode = "-1";
                        err.MailTitle = TaobaoSetting.UNION_MALL_ID + " 提取订单详情出错 " + Tools.Instance.AppName();
                        err.SubErrCode = string.Empty;
                        err.SubErrMsg = string.Empty;
                        err.Parameter = "dealCode:" + tid.ToString() + "nick:" + TaobaoSetting.UNION_MALL_NAME;

                        Tools.Instance.ErrSendMail(err, TaobaoSetting.UNION_MALL_ID);

                        // The tid is passed to UMOrderBLL.SaveTradeIDFail, and a process status
                        // with "F" in both status fields is saved only when pid is not Guid.Empty.
                        UMOrderBLL.Instance.SaveTradeIDFail(TaobaoSetting.UNION_MALL_ID, tid);
                        if (pid != Guid.Empty)
                        {
                            UMOrderBLL.Instance.QimenSaveProcessSatatus(pid, "F", "F", "Tid:" + tid + "|errmsg:" + ex.Message, TaobaoSetting.UNION_MALL_CHANNELID);
                        }
                    }



                }
            }
            catch (Exception ex)
            {
                // Catches failures in the database read, the XML and property parsing and the
                // whole delivery-order branch; the "1" suffix in the message and title marks this
                // path.
                processMsg = "提取订单出错1  " + tid + " " + ex.Message;

                err = new Response();
                err.IsError = true;
                err.ErrMsg = TaobaoSetting.UNION_MALL_ID + " GetOrderByXml err " + processMsg;
                err.ErrCode = "-1";
                err.MailTitle = TaobaoSetting.UNION_MALL_ID + " 提取订单详情出错1 " + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "dealCode:" + tid.ToString() + "nick:" + TaobaoSetting.UNION_MALL_NAME;

                Tools.Instance.ErrSendMail(err, TaobaoSetting.UNION_MALL_ID);

                UMOrderBLL.Instance.SaveTradeIDFail(TaobaoSetting.UNION_MALL_ID, tid);
                if (pid != Guid.Empty)
                {
                    UMOrderBLL.Instance.QimenSaveProcessSatatus(pid, "F", "F", "Tid:" + tid + "|errmsg1:" + ex.Message, TaobaoSetting.UNION_MALL_CHANNELID);
                }
            }

            // Runs after both catch blocks, so the warning mail goes out whenever all three flags
            // were raised; it does not stop the order from being returned.
            if (isSwitch && isQty && isFreigt)
            {
                err = new Response();
                err.IsError = true;
                err.ErrMsg = TaobaoSetting.UNION_MALL_ID + "  商城Lazada件数大于1订单";
                err.ErrCode = "";
                err.MailTitle = TaobaoSetting.UNION_MALL_ID + "商城Lazada件数大于1订单，请检查金额。" + Tools.Instance.AppName();
                err.SubErrCode = string.Empty;
                err.SubErrMsg = string.Empty;
                err.Parameter = "dealCode:" + tid.ToString() + "nick:" + TaobaoSetting.UNION_MALL_NAME;

                Tools.Instance.ErrSendMail(err, TaobaoSetting.UNION_MALL_ID);
            }

            // processMsg, not the Order, tells the caller whether the conversion failed.
            return myOrder;

        }

        /// <summary>
        /// 修改物流订单收货人地址送达地
        /// </summary>
        public void ModifyAddress()
        {
            Top.Api.Request.LogisticsAddressModifyRequest req = new Top.Api.Request.LogisticsAddressModifyRequest();
        }

        #endregion
    }
}
