/*
 * Synchronizes product data between local tables, reached through UMProductBLL, and a remote VC
 * and shop API. It polls new-product, product-update and main-image applications, records SKU and
 * ware ids once a product application reaches state 306, pushes stock quantities and rewrites ware
 * HTML descriptions. Main images start from NewProductApplyCheck through UploadMainImageTask,
 * which picks the Gaea path (VcUploadMainImageByStyle, one submission per main ware id) or the
 * per-SKU path (VcUploadMainImageBySku). Both paths resize local photos with
 * uploadmodelphtoto_noLogo, upload each file through a fresh upload url, upload a transparent PNG,
 * then create an application or update a rejected one, recording state 302. Many methods report
 * failure through an empty string, false or a ref message rather than by throwing, so callers test
 * those values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Net;
using UnionMallBll;
using Tiger.Common;
using Excel = Microsoft.Office.Interop.Excel;
using UnionMallSync.MALLHTML;
using System.Threading;
using System.Text.RegularExpressions;
using Top.Api;
using Top.Api.Response;
using Top.Api.Request;
using Top.Api.Domain;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Drawing.Imaging;

namespace UnionMallSync.JDFLASH
{
    /// <summary>
    /// The only field is the URL string. Every other value lives in locals or in the tables behind
    /// UMProductBLL, so calls share state only through those tables.
    /// </summary>
    public class JDFLASHProduct : Handler, ISyncProduct
    {
        private string Url_https = "https://api.jd.com/routerjson?";

        /// <summary>
        /// Sends the request through MakeRequestByGet and returns the jos_result_dto object of the
        /// response as JSON text. Any exception inside the loop counts as a failed attempt, and the
        /// whole request is sent again; this covers the request, the parse, a missing key or a bad
        /// cast. After the third failure errMsg gets that exception's message and the result is
        /// empty. Each caller in this class parses the result at once, so an empty result becomes a
        /// parse exception there.
        /// </summary>
        private string JingDongRequest(String method, string paramJson, ref string errMsg)
        {
            // Counts failed attempts; with the >= 3 test at most three requests go out per call,
            // with no pause between them.
            int countofErr = 0;
            while (true)
            {
                try
                {
                    #region 正式代码

                    string json = JDFLASHAPI.MakeRequestByGet(method, paramJson);
                    JObject jsonObject = JObject.Parse(json);
                    // The response wrapper key is found by searching the raw text for the method
                    // name with dots turned into underscores.
                    string methodResponse = method.Replace(".", "_");
                    //匹配方法 不靠谱 但是没办法
                    int index = json.IndexOf(methodResponse);
                    // For jingdong.vc.item.product.apply.get the search text is 34 characters
                    // long, and the key read is those 34 characters plus the next 9, the length of
                    // the literal suffix. If the name is not found, index is -1, Substring throws,
                    // and the request is retried.
                    string methodreplace = json.Substring(index, methodResponse.Length + "_responce".Length);
                    //方法
                    JObject methodobject = (JObject)jsonObject[methodreplace];
                    // A missing jos_result_dto gives null here, so jsonResult.ToString() throws
                    // and counts as a failed attempt.
                    JObject jsonResult = (JObject)methodobject["jos_result_dto"];
                    return jsonResult.ToString();

                    #endregion 正式代码
                }
                catch (Exception x)
                {
                    countofErr++;
                    // Below three failures the loop repeats at once; on the third, errMsg is the
                    // only trace of the failure.
                    if (countofErr >= 3)
                    {
                        errMsg = x.Message;
                        return "";
                    }
                    else
                        continue;
                }
            }
        }

        #region 获取JD对接方法中的API常量（KEY,SECRET,TOKEN）

        /// <summary>
        /// The three getters only forward to UMProductBLL and cache nothing.
        /// </summary>
        public string GetAPIKey()
        {
            return UMProductBLL.Instance.SOP_GetAPIKey();
        }

        public string GetAPISecret()
        {
            return UMProductBLL.Instance.SOP_GetAPISecret();
        }

        public string GetAPIToken()
        {
            return UMProductBLL.Instance.SOP_GetAPIToken();
        }

        #endregion

        #region 新旧vc通用方法

        /// <summary>
        /// 下载OnSale的产品信息到历史数据表 并获取waid
        /// </summary>
        public void DownloadSku(string type)
        {
            ///Onsale商品列表到历史数据表UM_Onsale_History
            JDFLASHOnSale jdonsale = new JDFLASHOnSale();
            // Three steps run in a fixed order on one JDFLASHOnSale instance: the delivery list,
            // then the audit queue check, then GetOnsaleStyle.
            jdonsale.GetVCDeliveryDistinctList();
            CheckAuditQueue();
            jdonsale.GetOnsaleStyle();
        }
        /// <summary>
        /// 检查上款队列中是否有待处理的申请状态
        /// </summary>
        public void CheckAuditQueue()
        {
            /// 读取上款队列中的信息
            /// 只有上款时间大于2018-05-01的才跑
            DataTable dt = UMProductBLL.Instance.JDVC_CheckAuditQueue();
            // A null table ends the check; an empty one simply selects no rows.
            if (dt == null)
                return;
            // DataTable.Select keeps only rows whose modifydate is later than the cutoff literal,
            // so older queue entries are not rechecked here.
            string filter = "modifydate>'2018-05-01'";
            DataRow[] drs = dt.Select(filter);
            foreach (DataRow dr in drs)
            {
                // auditId is passed as the application id and auditType picks the checker in
                // CheckApplyState.
                string style = dr["style"].ToString();
                string applyId = dr["auditId"].ToString();//代表申请编号
                string type = dr["auditType"].ToString();//代表上款方式 
                CheckApplyState(style, applyId, type);
            }
        }
        /// <summary>
        /// 检查当前未处理申请的状态
        /// </summary>
        /// <param name="style"></param>
        /// <param name="applyId"></param>
        /// <param name="types"></param>
        public void CheckApplyState(string style, string applyId, string types)
        {
            // The audit type is matched exactly and case-sensitively; any other value, including
            // empty, is ignored without a log entry.
            switch (types)
            {
                case "NewStyle":
                    NewProductApplyCheck(applyId, style);
                    break;
                case "Photo":
                    UploadPictureApplyCheck(applyId, style);
                    break;
                case "Update":
                    VcGetProductApplyByApplyId(applyId, style);
                    break;
            }
        }

        #endregion

        #region 新产品获取已发申请状态

        /// <summary>
        /// Queries one product application. On state 306 it writes one row per SKU through
        /// jdvc_LogInUpInfo, marks the application and queue entry Y and starts UploadMainImageTask
        /// for the style. Any other state is stored with N. Every exception is caught and dropped,
        /// including the parse of an empty reply after three failed requests, and the queue row
        /// then stays as it was.
        /// </summary>
        public void NewProductApplyCheck(string applyid, string style)
        {
            try
            {
                JObject jsonrequest = new JObject();
                jsonrequest.Add("applyId", applyid);
                String errMsg = string.Empty;
                string jsonResultString = JingDongRequest("jingdong.vc.item.product.apply.get", jsonrequest.ToString(), ref errMsg);
                JObject jsonobject = JObject.Parse(jsonResultString);
                //请求返回状态 假 即网络出错
                bool isSuccess = (bool)jsonobject["is_success"];
                if (isSuccess)
                {
                    // A reply containing the no-result marker deletes the local NewStyle
                    // application record instead of updating it.
                    if (jsonResultString.Contains("无查询结果"))
                    {
                        UMProductBLL.Instance.jdvc_DeleteApplyByApplyID(applyid, "NewStyle");
                    }
                    else
                    {
                        JObject methodobject = (JObject)jsonobject["single_obj"];
                        //申请状态
                        string state = methodobject["state"].ToString();

                        // Only the exact text 306 takes the recording path; every other state,
                        // empty included, goes to the N branch.
                        if (state == "306")
                        {
                            //申请编号work_id 
                            JObject product_info = (JObject)methodobject["product_info"];

                            //商品编码waid 和SKUid
                            string ware_id = product_info["ware_id"].ToString();
                            string masterWareItemNum = product_info["itemNum"].ToString();

                            // One GUID is generated per call and shared by every row written
                            // below, so all SKU rows of this product carry the same skuId value.
                            string skuId = Guid.NewGuid().ToString();
                            JArray skuList = (JArray)product_info["skuList"];

                            string name = product_info["name"].ToString();
                            string categorypath = product_info["full_category_name1"].ToString();
                            // Category names arrive as one string joined by three dashes:
                            // A---B---C becomes A,B,C and gives cate1 A, cate2 B, cate3 C. With
                            // fewer than three parts, categoryArr[1] or [2] throws and the catch
                            // drops the whole update.
                            categorypath = categorypath.Replace("---", ",");
                            string[] categoryArr = categorypath.Split(',');
                            string cate1 = categoryArr[0];
                            string cate2 = categoryArr[1];
                            string cate3 = categoryArr[2];
                            string cidnumber = product_info["cid1"].ToString();
                            // With SKU entries, each row stores the entry's skuId as waid and its
                            // itemNum as sku. Without them, one row uses ware_id as both waid and
                            // ware id and the product's itemNum as sku.
                            if (skuList != null && skuList.Count > 0)
                            {
                                foreach (JObject jsonsku in skuList)
                                {
                                    string waid = jsonsku["skuId"].ToString();
                                    string sku = jsonsku["itemNum"].ToString();
                                    UMProductBLL.Instance.jdvc_LogInUpInfo(skuId, sku, waid, ware_id, name, cate1, cate2, cate3, cidnumber);
                                }
                            }
                            else
                            {
                                UMProductBLL.Instance.jdvc_LogInUpInfo(skuId, masterWareItemNum, ware_id, ware_id, name, cate1, cate2, cate3, cidnumber);
                            }

                            // Application state and queue flag are written before the image task,
                            // so they are already saved if UploadMainImageTask throws into the
                            // catch.
                            UMProductBLL.Instance.JDVC_UpdateApplyState(applyid, state, "NewStyle");
                            UMProductBLL.Instance.JDVC_UpdateAuditQueue(style, applyid, state, "Y");
                            UploadMainImageTask(style);
                        }
                        else
                        {
                            UMProductBLL.Instance.JDVC_UpdateApplyState(applyid, state, "NewStyle");
                            UMProductBLL.Instance.JDVC_UpdateAuditQueue(style, applyid, state, "N");
                        }
                    }
                }
            }
            catch (Exception x)
            {
            }
        }
        /// <summary>
        /// Same query and parsing as NewProductApplyCheck, applied to Update applications. On 306
        /// it records the SKU rows and the Y flag, on other states the N flag, and it starts no
        /// main-image upload.
        /// </summary>
        public bool VcGetProductApplyByApplyId(string applyId, string style)
        {
            bool isSuccess = false;
            try
            {
                JObject param = new JObject();
                param.Add("applyId", applyId);
                String errMsg = string.Empty;
                string jsonResultString = JingDongRequest("jingdong.vc.item.product.apply.get", param.ToString(), ref errMsg);
                JObject jsonobject = JObject.Parse(jsonResultString);

                bool requestSuccess = (bool)jsonobject["is_success"];
                if (requestSuccess)
                {
                    // The no-result marker deletes the local Update application record.
                    if (jsonResultString.Contains("无查询结果"))
                    {
                        UMProductBLL.Instance.jdvc_DeleteApplyByApplyID(applyId, "Update");
                    }
                    else
                    {
                        JObject methodobject = (JObject)jsonobject["single_obj"];
                        string state = methodobject["state"].ToString();

                        if (state == "306")
                        {
                            JObject product_info = (JObject)methodobject["product_info"];
                            string ware_id = product_info["ware_id"].ToString();
                            string masterWareItemNum = product_info["itemNum"].ToString();
                            string skuId = Guid.NewGuid().ToString();
                            JArray skuList = (JArray)product_info["skuList"];

                            string name = product_info["name"].ToString();
                            string categorypath = product_info["full_category_name1"].ToString();
                            categorypath = categorypath.Replace("---", ",");
                            // Same three-part category rule as in NewProductApplyCheck: fewer than
                            // three dash-separated names throws into the catch.
                            string[] categoryArr = categorypath.Split(',');
                            string cate1 = categoryArr[0];
                            string cate2 = categoryArr[1];
                            string cate3 = categoryArr[2];
                            string cidnumber = product_info["cid1"].ToString();

                            if (skuList != null && skuList.Count > 0)
                            {
                                foreach (JObject jsonsku in skuList)
                                {
                                    string waid = jsonsku["skuId"].ToString();
                                    string sku = jsonsku["itemNum"].ToString();
                                    UMProductBLL.Instance.jdvc_LogInUpInfo(skuId, sku, waid, ware_id, name, cate1, cate2, cate3, cidnumber);
                                }
                            }
                            else
                            {
                                UMProductBLL.Instance.jdvc_LogInUpInfo(skuId, masterWareItemNum, ware_id, ware_id, name, cate1, cate2, cate3, cidnumber);
                            }

                            UMProductBLL.Instance.JDVC_UpdateApplyState(applyId, state, "Update");
                            UMProductBLL.Instance.JDVC_UpdateAuditQueue(style, applyId, state, "Y");
                        }
                        else
                        {
                            UMProductBLL.Instance.JDVC_UpdateApplyState(applyId, state, "Update");
                            UMProductBLL.Instance.JDVC_UpdateAuditQueue(style, applyId, state, "N");
                        }
                    }
                }
            }
            catch (Exception x)
            {
            }
            return isSuccess;
        }
        #endregion

        #region 更新主图

        /// <summary>
        /// 获取主图申请状态
        /// </summary>
        /// <param name="applyid"></param>
        /// <param name="style"></param>
        public void UploadPictureApplyCheck(string applyid, string style)
        {
            // Forwards to VcUpdateMainImageByApplyID and discards both its result and its message.
            string msg = string.Empty;
            VcUpdateMainImageByApplyID(style, ref msg, applyid);
        }
        /// <summary>
        /// 获取审核中的主图申请状态
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public bool VcUpdateMainImageByNorGaea(string style)
        {
            // Checks every Photo examine row of the style. It returns false only when there are
            // none, and true otherwise whatever each check gives.
            DataTable dt = UMProductBLL.Instance.GetExmainListByStyle(style, "Photo");
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            foreach (DataRow dr in dt.Rows)
            {

                string sku = dr["sku"].ToString();
                string applyid = dr["applyid"].ToString();
                string state = dr["statue"].ToString();
                string imgstate = string.Empty;
                string message = string.Empty;
                // GetPictureApplyInfo returns the application state and sets imgstate to the
                // picture audit state; an empty result means the request failed, and the row is
                // skipped.
                string result = GetPictureApplyInfo(applyid, ref message, ref imgstate);
                if (result.Length == 0)
                {
                    continue;
                }
                else
                {
                    // Only application state 304 together with picture state 1 stores the state
                    // and marks the queue Y; every other combination leaves the row unchanged.
                    if (result == "304" && imgstate == "1")
                    {
                        UMProductBLL.Instance.JDVC_UpdateApplyState(applyid, result, "Photo");
                        UMProductBLL.Instance.JDVC_UpdateAuditQueue(style, applyid, result, "Y");
                    }
                    else if (imgstate == "418")
                    {
                        //代表图片不存在，走新的流程
                        continue;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 杰峰款 获取审核中的主图申请状态
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public bool VcUpdateMainImageByGaea(string style, ref string message, string mainWaid)
        {
            // Reads the Photo examine rows through the II query. Null fails with a message, more
            // than two rows fail, and otherwise only the first row is checked. With zero rows
            // dt.Rows[0] throws, and this method has no catch.
            DataTable dt = UMProductBLL.Instance.GetExmainListByStyleII(style, "Photo");
            if (dt == null)
            {
                message = "没有审核记录";
                return false;
            }
            if (dt.Rows.Count > 2)
            {
                message = "同一个款有两个审核状态 请查看";
                return false;
            }
            DataRow dr = dt.Rows[0];

            string sku = dr["sku"].ToString();
            string applyid = dr["applyid"].ToString();
            string state = dr["statue"].ToString();
            string imgstate = string.Empty;
            // The waid local only receives GetPictureApplyInfo's message text, not a ware id.
            string waid = string.Empty;
            //却换成他代表的状态
            string result = GetPictureApplyInfo(applyid, ref waid, ref imgstate);
            if (result.Length == 0)
            {
                return false;
            }
            else
            {
                // 304 with picture state 1 stores the state and returns true, and 302 returns
                // true. Picture state 418 returns false with the state as message; anything else
                // returns true.
                if (result == "304" && imgstate == "1")
                {
                    UMProductBLL.Instance.JDVC_UpdateApplyState(applyid, result, "Photo");
                    UMProductBLL.Instance.JDVC_UpdateAuditQueue(style, applyid, result, "Y");
                    return true;
                }
                if (result == "302")
                {
                    return true;
                }
                else if (imgstate == "418")
                {
                    message = result;
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 根据上款编号获取上款编号
        /// </summary>
        /// <param name="style"></param>
        /// <param name="message"></param>
        /// <param name="applyID"></param>
        /// <returns></returns>
        public bool VcUpdateMainImageByApplyID(string style, ref string message, string applyID)
        {
            // An empty result has two sources: a reply without is_success true, where message
            // holds the raw reply, or an exception, where message is unchanged. If that text
            // contains the no-main-image phrase, the local Photo application is deleted and true
            // is returned.
            string imgState = string.Empty;
            //却换成他代表的状态
            string result = GetPictureApplyInfo(applyID, ref message, ref imgState);
            if (result.Length == 0)
            {
                if (message.Contains("没有相应主图信息"))
                {
                    UMProductBLL.Instance.jdvc_DeleteApplyByApplyID(applyID, "Photo");
                    return true;
                }

                return false;
            }
            else
            {
                // Example: result 304 with imgState 1 stores 304 and marks the queue Y, and result
                // 302 returns true without writes. Result 303 with imgState 418 returns false with
                // message 303, and 303 with any other imgState returns true.
                if (result == "304" && imgState == "1")
                {
                    UMProductBLL.Instance.JDVC_UpdateApplyState(applyID, result, "Photo");
                    UMProductBLL.Instance.JDVC_UpdateAuditQueue(style, applyID, result, "Y");
                    return true;
                }
                if (result == "302")
                {
                    return true;
                }
                else if (imgState == "418")
                {
                    message = result;
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 通过requestID 获取审核中的信息
        /// </summary>
        /// <param name="applyid"></param>
        /// <param name="message"></param>
        public string GetPictureApplyInfo(string applyid, ref string message, ref string imgState)
        {
            // Returns the application state from single_obj.state. When the reply text contains
            // item_pic_audit_dto, its state goes into imgState. With is_success true but no
            // single_obj, it returns return_message and sets imgState to return_code, so callers
            // get a non-empty result that is no state code. A non-success reply returns empty with
            // the raw reply in message; an exception returns empty and leaves message unchanged.
            string errMsg = string.Empty;
            try
            {
                GetImgApplyInfoVCReq getpicApply = new GetImgApplyInfoVCReq();
                getpicApply.apply_id = applyid;
                string value = JingDongRequest(GetImgApplyInfoVCReq.method, getpicApply.getJsonStr(), ref errMsg);
                JObject jsonObject = JObject.Parse(value);
                // is_success is compared as text after trimming and upper-casing, so a JSON true
                // and the string true both pass.
                if (jsonObject["is_success"].ToString().Trim().ToUpper() == ("TRUE"))
                {
                    JObject single_obj = (JObject)jsonObject["single_obj"];
                    if (single_obj == null)
                    {
                        string errormessage = jsonObject["return_message"].ToString();
                        message = errormessage;

                        string errCode = jsonObject["return_code"].ToString();
                        //errCode 是查询出来的code
                        //201
                        imgState = errCode;
                        return errormessage;
                    }

                    //代表主图的状态
                    string state = single_obj["state"].ToString();
                    // The test looks at the whole reply text; if the key is not under single_obj,
                    // picobj is null, the next line throws and the catch returns empty.
                    if (value.Contains("item_pic_audit_dto"))
                    {
                        JObject picobj = (JObject)single_obj["item_pic_audit_dto"];
                        imgState = picobj["state"].ToString();
                    }
                    return state;
                }
                else
                {
                    message = value;
                    return "";
                }
            }
            catch (Exception x)
            {
                return "";
            }
        }

        /// <summary>
        /// 通过京东VC接口检测该款是否杰峰  以确保是否需要修改主图的的方法不一样 
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public bool CheckIsGaeaByUploadedStyle(string style, ref string message, string wareID)
        {
            //通过一个cid3 和waid 来确定是否为杰峰款
            string cid = UMProductBLL.Instance.jdvc_getCateIdByStyle(style);
            // Looks up the style's category id locally and passes it with the given ware id to
            // VcIsGaeaByCidAndWaid.
            return VcIsGaeaByCidAndWaid(cid, wareID, ref message);
        }
        /// <summary>
        /// 公用方法 cid 和 waid
        /// 通过京东VC接口路检测该款是否杰峰  以确保是否需要修改主图的的方法不一样 
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="waid"></param>
        /// <returns></returns>
        public bool VcIsGaeaByCidAndWaid(string cid, string waid, ref string message)
        {
            // Returns the is_gaea flag from the reply. A reply whose success is not true returns
            // false with the whole reply in message. With no catch here, a non-numeric cid makes
            // Convert.ToInt32 throw FormatException, and an empty string from JingDongRequest
            // makes JObject.Parse throw; both reach the caller.
            bool isGaea = true;
            string errMsg = string.Empty;
            VcIsGaeaReq req = new VcIsGaeaReq();
            req.cid3 = Convert.ToInt32(cid);
            req.ware_id = waid;

            string value = JingDongRequest(VcIsGaeaReq.method, req.getJsonStr(), ref errMsg);

            JObject jsonObject = JObject.Parse(value);
            // This reply is checked through success, not through is_success as in the application
            // queries.
            string successState = jsonObject["success"].ToString();
            if (successState.ToUpper() == "TRUE")
            {
                JObject single_obj = (JObject)jsonObject["single_obj"];
                string isgaea = single_obj["is_gaea"].ToString();
                // Compared case-insensitively, so True and true mean Gaea; any other value, false
                // included, gives false.
                if (isgaea.ToUpper() == "TRUE")
                    isGaea = true;
                else
                    isGaea = false;

                return isGaea;
            }
            else
            {
                message = jsonObject.ToString();
                return false;

            }
        }
        #endregion

        #region VC上款工具类方法
        private string RegexMatchExamineState(string content)
        {
            // Works in two passes: the first finds text shaped like state":303,"apply_time, and
            // the second takes the first digit run from it, giving 303. With no match both values
            // are empty, so the result is empty.
            Regex regex2 = new Regex("state\":[0-9]{3},\"apply_time");
            Match match2 = regex2.Match(content);
            //状态编号
            string state_num = match2.Groups[0].Value;

            regex2 = new Regex("[0-9]\\d*");
            match2 = regex2.Match(state_num);
            state_num = match2.Groups[0].Value;

            return state_num;
        }
        private string RegexMatchSkuList(string content)
        {
            // The pattern is greedy and does not cross line breaks, so it runs from "skuList": to
            // the last }] on that line. The braces make the match an object text, and with no
            // match the result is {}.
            Regex regex = new Regex("\"skuList\":.*}]");
            Match match = regex.Match(content);
            string skuListJsonString = match.Groups[0].Value;
            skuListJsonString = "{" + skuListJsonString + "}";
            return skuListJsonString;
        }
        /// <summary>
        /// Any exception from SendMail is caught here, so a mail failure does not stop the caller.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch
            { }
        }
        #endregion

        #region 杰峰款关键方法

        public string GetHtml(string styleID)
        {
            return loadHtml(styleID);
        }
        #endregion

        #region 未完成方法

        public void FreeShipping(string styleID)
        {

        }

        public void UpdateOnhand()
        {
            // Same work as UpdateOnhand("ALL"): pushes stock for every style of the mall.
            updateonhandAll();

        }

        public void UpdateOnhand(string styleID)
        {

            // ALL in any letter case updates every style, a 15-character value is taken as one
            // SKU, and anything else as a style id. Example: a 15-character SKU goes to
            // UpdateOnhandBySku, which uses its first 11 characters as the style. A null styleID
            // throws on ToUpper.
            if (styleID.ToUpper() == "ALL")
                updateonhandAll();
            else if (styleID.Length == 15)
                UpdateOnhandBySku(styleID);
            else
                UpdateOnhandbyStyle(styleID);
        }

        public void UpdateDesc(string styleID)
        {
            updatehtmldesc(styleID);
        }

        public void UploadProduct()
        {

        }

        public void DownloadSku()
        {
            // Runs only GetOnsaleStyle, unlike DownloadSku(type), which also refreshes the
            // delivery list and checks the audit queue first.
            JDFLASHOnSale onsalesk = new JDFLASHOnSale();
            onsalesk.GetOnsaleStyle();
        }
        #endregion

        #region 更新HTML文件
        /// <summary>
        /// For each ware id row of the style (column ukusty), sends the HTML from Get360BuyAllHtml
        /// as the ware notes. It returns false if any reply lacks ware_update_response or has a
        /// code other than 0, but still goes through all rows.
        /// </summary>
        private bool updatehtmldesc(string styleid)
        {
            bool resultfile = true;
            DataTable dt = UMProductBLL.Instance.JD_Getwaid(styleid).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                string waid = dr["ukusty"].ToString().Trim();
                WS ws = new WS();
                string method = "360buy.ware.update";
                string skutLongDesc = ws.Get360BuyAllHtml(JDFLASHSetting.UNION_MALL_ID_Fater, styleid);
                // The HTML is flattened for the hand-built JSON: line breaks and tabs are removed,
                // double quotes become single quotes and # is dropped. Example: <div class="a">
                // then a newline then #x becomes <div class='a'>x.
                skutLongDesc = skutLongDesc.Replace("\r\n", "");
                skutLongDesc = skutLongDesc.Replace("\n", "");
                skutLongDesc = skutLongDesc.Replace("\t", "");
                skutLongDesc = skutLongDesc.Replace("\r", "");
                skutLongDesc = skutLongDesc.Replace("\"", "'");
                skutLongDesc = skutLongDesc.Replace("#", "");
                // ware_id is inserted without quotes, so the ukusty value must be numeric text for
                // the request body to be valid JSON.
                string desc = "{\"ware_id\": " + waid + ",\"notes\":\"" + skutLongDesc + "\"}";
                JDFLASHAPI api = new JDFLASHAPI();
                string apiUrl = api.GetUrlApi2(method, desc);
                string rstring = string.Empty;
                api.invokeApi(apiUrl, ref rstring, true);
                JObject jStylejos = (JObject)JObject.Parse(rstring)["ware_update_response"];
                // A reply that is not JSON throws here, and this method has no catch; a null
                // response object or a code that Analysis does not turn into 0 sets the result
                // false.
                if (jStylejos == null || !(Tools.Instance.Analysis(jStylejos["code"].ToString()) == "0"))
                    resultfile = false;
            }
            return resultfile;

        }

        private string loadHtml(string styleID)
        {
            // Combines the stored style description and the default colour into the mall HTML
            // through GetHtmlDesc with the main mall id.
            string Desc = UMProductBLL.Instance.GetStyleDesc(styleID);
            string colbase = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string desc = UMProductBLL.GetHtmlDesc(JDFLASHSetting.UNION_MALL_ID, styleID, colbase, Desc);
            return desc;
        }
        #endregion
        #region 下载产品上架否
        /// <summary>
        /// 获取京东ID
        /// </summary>
        private void saveJDID()
        {
            // Walks every style of the mall and resolves its SKU ids one style at a time; an empty
            // list does nothing.
            List<string> styleArr = new List<string>();
            styleArr = UMProductBLL.Instance.GetStyleArr(JDFLASHSetting.UNION_MALL_ID);
            if (styleArr.Count > 0)
            {
                foreach (string s in styleArr)
                {
                    saveJDIDByStyle(s);
                }

            }
        }
        /// <summary>
        /// 根据款获取京东ID
        /// </summary>
        /// <param name="styleid"></param>
        public void saveJDIDByStyle(string styleid)
        {
            // For each local SKU row, asks sku.custom.get by outer_id, the trimmed skunid, and
            // stores the remote sku_id and ware_id. A sku value that Analysis turns into empty
            // marks the SKU with status 1 through SaveJDSkuStat. Each row has its own try, so a
            // failure is logged and saved with SaveLog and the loop goes on.
            DataTable dtResult = UMProductBLL.Instance.GetYouLeItem(JDFLASHSetting.UNION_MALL_ID, styleid);

            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                foreach (DataRow dr in dtResult.Rows)
                {
                    try
                    {
                        string method = "360buy.sku.custom.get";

                        // The field list decides which keys come back; only sku_id and ware_id are
                        // read from the reply.
                        string fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                        string query = "{\"fields\":\"" + fields + "\",\"outer_id\":\"" + dr["skunid"].ToString().Trim() + "\"}";
                        JDFLASHAPI api = new JDFLASHAPI();
                        string apiUrl = api.GetUrlApi2(method, query);
                        string rstring = string.Empty;
                        api.invokeApi(apiUrl, ref rstring, true);
                        // An error reply is recognised by the error_response text anywhere in the
                        // reply and is logged with its zh_desc; nothing is written for that row.
                        if (!rstring.Contains("error_response"))
                        {
                            JObject jSku = (JObject)JObject.Parse(rstring)["sku_custom_get_response"];
                            // A code other than 0 after Analysis ends this row without a log
                            // entry.
                            if (Tools.Instance.Analysis(jSku["code"].ToString()) == "0")
                            {
                                if (!string.IsNullOrEmpty(Tools.Instance.Analysis(jSku["sku"].ToString())))
                                {
                                    //##京东ID

                                    JObject skujo = (JObject)jSku["sku"];
                                    // GetSku and SaveStyleOutID run only when sku_id is non-empty
                                    // after Analysis.
                                    if (!string.IsNullOrEmpty(Tools.Instance.Analysis(skujo["sku_id"].ToString())))
                                    {
                                        UMProductBLL.Instance.GetSku(JDFLASHSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), Tools.Instance.Analysis(skujo["sku_id"].ToString()), "0");
                                        UMProductBLL.Instance.SaveStyleOutID(JDFLASHSetting.UNION_MALL_ID, Tools.Instance.Analysis(skujo["ware_id"].ToString()), dr["skunid"].ToString().Trim(), Tools.Instance.Analysis(skujo["sku_id"].ToString()));
                                    }
                                }
                                else
                                {
                                    UMProductBLL.Instance.SaveJDSkuStat(JDFLASHSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), "1");
                                }
                            }
                        }
                        else
                        {
                            JObject erres = (JObject)JObject.Parse(rstring)["error_response"];
                            Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(erres["zh_desc"].ToString()), "F");
                        }

                    }
                    catch (Exception ex)
                    {
                        Log(dr["skunid"].ToString().Trim() + "提取SKU:" + ex.Message, "F");
                        UMProductBLL.Instance.SaveLog(JDFLASHSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), "提取SKU " + ex.Message);
                    }
                }
            }
        }
        #endregion

        #region 更新库存
        /// <summary>
        /// Runs UpdateOnhandbyStyle for each style of the mall in list order; an empty list does
        /// nothing.
        /// </summary>
        private void updateonhandAll()
        {
            List<string> styleArr = new List<string>();
            styleArr = UMProductBLL.Instance.GetStyleArr(JDFLASHSetting.UNION_MALL_ID);
            if (styleArr.Count > 0)
            {
                foreach (string s in styleArr)
                {
                    UpdateOnhandbyStyle(s);
                }
            }
        }

        private void UpdateOnhandbyStyle(string style)
        {
            // Loads the rows UpLoadItem returns for the style with flag N and 2, and pushes each
            // row's onhand value. Stored mall ids from GetMallIDDT are used directly, each getting
            // its own stock update. Without a stored id the sku is looked up remotely by outer id
            // and updated, and the found ids are saved with SaveStyleOutID.
            DataTable dttoUpd = UMProductBLL.Instance.UpLoadItem(JDFLASHSetting.UNION_MALL_ID, style, "N", 2);
            if (dttoUpd != null && dttoUpd.Rows.Count > 0)
            {
                foreach (DataRow dr in dttoUpd.Rows)
                {
                    try
                    {
                        DataTable dtKuk = UMProductBLL.Instance.GetMallIDDT(JDFLASHSetting.UNION_MALL_ID, dr["skun"].ToString());
                        if (dtKuk.Rows.Count > 0)
                        {
                            foreach (DataRow drk in dtKuk.Rows)
                            {
                                // rstamp must be GUID text; new Guid throws otherwise, and the
                                // catch logs the row and moves on.
                                APIupdateInvy(drk["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                            }
                        }
                        else
                        {
                            string method = "360buy.sku.custom.get";

                            string fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                            string query = "{\"fields\":\"" + fields + "\",\"outer_id\":\"" + dr["skun"].ToString() + "\"}";
                            JDFLASHAPI api = new JDFLASHAPI();
                            string apiUrl = api.GetUrlApi2(method, query);
                            string rstring = string.Empty;
                            api.invokeApi(apiUrl, ref rstring, true);
                            // The remote lookup uses skun as outer_id; an error reply is logged
                            // and mailed to the addresses GetEmailRole gives for the JINGDONG
                            // roles F, T and C.
                            if (!rstring.Contains("error_response"))
                            {
                                JObject jSku = (JObject)JObject.Parse(rstring)["sku_custom_get_response"];
                                if (Tools.Instance.Analysis(jSku["code"].ToString()) == "0")
                                {
                                    if (!string.IsNullOrEmpty(Tools.Instance.Analysis(jSku["sku"].ToString())))
                                    {
                                        JObject skujo = (JObject)jSku["sku"];
                                        // The sku_id from the reply goes to APIupdateInvy first;
                                        // the mapping is saved after that call returns.
                                        APIupdateInvy(Tools.Instance.Analysis(skujo["sku_id"].ToString()), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                        UMProductBLL.Instance.SaveStyleOutID(JDFLASHSetting.UNION_MALL_ID, Tools.Instance.Analysis(skujo["ware_id"].ToString()), dr["skun"].ToString().Trim(), Tools.Instance.Analysis(skujo["sku_id"].ToString()));
                                    }
                                }
                            }
                            else
                            {
                                JObject erres = (JObject)JObject.Parse(rstring)["error_response"];

                                Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(erres["zh_desc"].ToString()), "F");

                                string mailcontent = string.Empty;

                                mailcontent = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU：</br>错误信息：" + Tools.Instance.Analysis(erres["zh_desc"].ToString());
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "JDFLASH更新库存失败API出错", mailcontent);
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch logs the failure and the loop continues with the next row.
                        Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.Message, "F");
                        string we = string.Empty;
                        we = dr["skun"].ToString().Trim() + "更新库存失败,提取京东ID出错：</br>错误信息：" + ex.Message.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// 重传单个SKU
        /// </summary>
        /// <param name="skun"></param>
        private void UpdateOnhandBySku(string skun)
        {
            // The rows are loaded for the first 11 characters of the SKU, so a value shorter than
            // 11 characters makes Substring throw before any try.
            DataTable dttoUpd = UMProductBLL.Instance.UpLoadItem(JDFLASHSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
            if (dttoUpd != null && dttoUpd.Rows.Count > 0)
            {
                foreach (DataRow dr in dttoUpd.Rows)
                {
                    try
                    {
                        // Only rows whose skun contains the given SKU are pushed: for a
                        // 15-character SKU, a row whose skun equals it passes, and the other sizes
                        // of the style are skipped.
                        if (dr["skun"].ToString().Contains(skun))
                        {
                            DataTable dtKuk = UMProductBLL.Instance.GetMallIDDT(JDFLASHSetting.UNION_MALL_ID, dr["skun"].ToString());
                            if (dtKuk.Rows.Count > 0)
                            {
                                foreach (DataRow drk in dtKuk.Rows)
                                {
                                    string mallid = drk["ukusku"].ToString();
                                    string onhand = dr["onhand"].ToString();
                                    string skunid = dr["skun"].ToString();
                                    Guid stamp = new Guid(dr["rstamp"].ToString());
                                    APIupdateInvy(mallid, onhand, skunid, stamp);
                                }
                            }
                            else
                            {
                                string method = "360buy.sku.custom.get";

                                string fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                                string query = "{\"fields\":\"" + fields + "\",\"outer_id\":\"" + dr["skun"].ToString() + "\"}";
                                JDFLASHAPI api = new JDFLASHAPI();
                                string apiUrl = api.GetUrlApi2(method, query);
                                string rstring = string.Empty;
                                api.invokeApi(apiUrl, ref rstring, true);
                                if (!rstring.Contains("error_response"))
                                {
                                    JObject jSku = (JObject)JObject.Parse(rstring)["sku_custom_get_response"];
                                    if (Tools.Instance.Analysis(jSku["code"].ToString()) == "0")
                                    {
                                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis(jSku["sku"].ToString())))
                                        {
                                            JObject skujo = (JObject)jSku["sku"];
                                            APIupdateInvy(Tools.Instance.Analysis(skujo["sku_id"].ToString()), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                            UMProductBLL.Instance.SaveStyleOutID(JDFLASHSetting.UNION_MALL_ID, Tools.Instance.Analysis(skujo["ware_id"].ToString()), dr["skun"].ToString().Trim(), Tools.Instance.Analysis(skujo["sku_id"].ToString()));
                                        }
                                    }
                                }
                                else
                                {
                                    JObject erres = (JObject)JObject.Parse(rstring)["error_response"];
                                    Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(erres["zh_desc"].ToString()), "F");
                                    string mailcontent = string.Empty;
                                    mailcontent = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(erres["zh_desc"].ToString());
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "JDFLASH更新库存失败API出错", mailcontent);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.Message, "F");
                    }
                }
            }
        }

        /// <summary>
        /// Sends stock.update and records the result; an empty mallid skips the call with no log.
        /// On code 0 it logs the stamp, saves the new quantity and writes a Y stock log. Otherwise
        /// it writes an F stock log and mails the failure unless zh_desc holds one of the excluded
        /// phrases. onhand must parse as an int: int.Parse throws here with no catch, and the
        /// exception goes to the caller's try.
        /// </summary>
        private void APIupdateInvy(string mallid, string onhand, string skunid, Guid stamp)
        {
            if (!string.IsNullOrEmpty(mallid))
            {
                string method = "360buy.sku.stock.update";
                // The body is built by concatenation, so values go in as they are; outer_id,
                // quantity and sku_id are all sent quoted.
                string query = "{\"outer_id\":\"" + skunid + "\",\"quantity\":\"" + onhand + "\",\"sku_id\":\"" + mallid + "\"}";
                JDFLASHAPI api = new JDFLASHAPI();
                string apiUrl = api.GetUrlApi2(method, query);
                string rstring = string.Empty;
                api.invokeApi(apiUrl, ref rstring, true);
                if (!rstring.Contains("error_response"))
                {
                    JObject jSku = (JObject)JObject.Parse(rstring)["ware_sku_stock_update_response"];
                    // Success means the code field turns into 0 after Analysis. The success log,
                    // SaveItemInvy and the Y SaveInvyLog all use the same parsed onhand and stamp,
                    // so the log row matches the saved quantity.
                    if (Tools.Instance.Analysis(jSku["code"].ToString()) == "0")
                    {
                        Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand + " 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveItemInvy(JDFLASHSetting.UNION_MALL_ID, skunid, int.Parse(onhand));
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(JDFLASHSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand), "Y", "");
                    }
                    else
                    {
                        Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(jSku["code"].ToString()), "F 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(JDFLASHSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(jSku["code"].ToString()));
                        // Failures whose zh_desc contains the does-not-belong-to-this-merchant
                        // phrase are still logged and stored, but not mailed.
                        if (!Tools.Instance.Analysis(jSku["zh_desc"].ToString().Trim()).Contains("不属于这个商家"))
                        {
                            string mailcontent = string.Empty;

                            mailcontent = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(jSku["code"].ToString());
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "JDFLASH更新库存失败API出错", mailcontent.ToString());
                        }
                    }
                }
                else
                {
                    // An error reply carries its text in zh_desc under error_response, not under
                    // the update response object.
                    JObject erres = (JObject)JObject.Parse(rstring)["error_response"];
                    Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(erres["zh_desc"].ToString()), "F 时间戳:" + stamp.ToString());

                    UMProductBLL.Instance.SaveInvyLog(int.Parse(JDFLASHSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()), "F", "更新库存失败 " + Tools.Instance.Analysis(erres["zh_desc"].ToString()));
                    // In this branch two phrases stop the mail: the not-owned phrase and the
                    // already-deleted phrase.
                    if (!Tools.Instance.Analysis(erres["zh_desc"].ToString().Trim()).Contains("不属于这个商家") && !Tools.Instance.Analysis(erres["zh_desc"].ToString().Trim()).Contains("已经删除"))
                    {
                        string mailcontent = string.Empty;
                        mailcontent = skunid + "更新库存失败,更新库存量为：" + onhand + "</br>错误信息：" + Tools.Instance.Analysis(erres["zh_desc"].ToString());
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole("JINGDONG", "F"), Tools.Instance.GetEmailRole("JINGDONG", "T"), Tools.Instance.GetEmailRole("JINGDONG", "C"), "JDFLASH更新库存失败API出错", mailcontent);
                    }
                }

            }
        }
        #endregion

        #region 同步主图

        /// <summary>
        /// Collects the distinct ware ids of the style from GetWaidListByStyle_VC with flag 0. For
        /// each id it chooses the Gaea upload by style or the per-SKU upload. No rows logs an N
        /// event and returns.
        /// </summary>
        private void UploadMainImageTask(string style)
        {

            DataTable dt = UMProductBLL.Instance.GetWaidListByStyle_VC(style, "0");
            if (dt == null || dt.Rows.Count == 0)
            {
                LogEvent(style, "N", "不存在商品编码,如果是新上款，请查看上款审核状态是否为审核通过");
                return;
            }
            List<string> userIDList = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string waid = dr["mainWaid"].ToString();
                //存在 类似69105057950120的主货号商品编码会变成 69105057950122
                if (waid == "" || (waid.Contains("69") && waid.Length > 10))
                {
                    waid = dr["Waid"].ToString();
                }
                // A row with neither id is left out.
                if (waid == "")
                    continue;
                // Duplicates are dropped, so each ware id is handled once, in the order first
                // seen.
                if (!userIDList.Contains(waid))
                {
                    userIDList.Add(waid);
                }
            }

            foreach (string userid in userIDList)
            {
                //普通商品 循环主图信息 根据sku信息 生成主图
                //杰峰款 根据主图waid 去找自己带有主图的sku 判断杰峰款还是普通款 生成主图
                string errMsg = string.Empty;
                // isGaea comes from the remote check on the style's category. If more than one row
                // has this id as mainWaid, the Gaea path is forced whatever the reply said.
                bool isGaea = CheckIsGaeaByUploadedStyle(style, ref errMsg, userid);
                DataRow[] drs = dt.Select("mainWaid = '" + userid + "'");
                if (drs.Length > 1 && !isGaea)
                {
                    isGaea = true;
                }

                // The Gaea check writes a message only when its reply was not successful; the id
                // is then logged and no upload is tried.
                if (errMsg.Length > 0)
                {
                    LogEvent(style, "N", errMsg);
                }
                else if (isGaea)
                {
                    UploadMainImageByGaea(style, userid);
                }
                else
                {
                    // The first matching row supplies the SKU, looked up by mainWaid first and
                    // then by Waid for ids that came from the fallback above.
                    DataRow[] skudrs = dt.Select("mainWaid = '" + userid + "'");
                    if (skudrs.Length == 0)
                        skudrs = dt.Select("Waid = '" + userid + "'");
                    string sku = skudrs[0]["Sku"].ToString();
                    // The SKU is passed where UploadMainImageNorGaea names its parameter style.
                    UploadMainImageNorGaea(sku, userid);
                }
            }
        }
        private void LogEvent(string style, string state, string message)
        {
            // Prefixes the style to the message and passes state as the Log status.
            Log(style + " " + message, state);
        }
        private void UploadMainImageNorGaea(string style, string wair)
        {
            string msg = "";
            int allCount = 0;
            int success_count = 0;
            // allCount and success_count start at 0 because VcUploadMainImageBySku adds to
            // success_count rather than resetting it; the failure count logged is their
            // difference.
            bool result = VcUploadMainImageBySku(style, ref msg, ref allCount, ref success_count, wair);
            if (result)
            {
                LogEvent(style, "Y", "上传主图完成 sku数:" + allCount + " 成功数:" + success_count + " 失败:" + (allCount - success_count));
            }
            else
            {
                LogEvent(style, "N", msg);
            }
        }
        private void UploadMainImageByGaea(string style, string waid)
        {

            string msg = "";
            // On failure msg holds the reason built by VcUploadMainImageByStyle, logged after the
            // fixed prefix.
            bool result = VcUploadMainImageByStyle(style, ref msg, waid);
            if (result)
            {
                LogEvent(style, "Y", "上传主图完成");
            }
            else
            {
                LogEvent(style, "N", "上传主图失败,原因:" + msg);
            }
        }
        /// <summary>
        /// Builds one main-image submission per main ware id of the style. For each row under that
        /// id it gets the colour's uploaded model image list and transparent image, cached by the
        /// first 13 characters of the SKU so rows of one colour reuse them. The comma-joined lists
        /// then go through VcCreateMainImage. The newest picture application of wareid sets the
        /// mode: 302 stops with a log, 303 updates the rejected application, anything else creates
        /// a new one. Any text left in message makes the result false.
        /// </summary>
        public bool VcUploadMainImageByStyle(string style, ref string message, string wareid)
        {
            // Called before any image path is read or saved through JDVCUploadImgUtil in this
            // method.
            JDVCUploadImgUtil.initUtil();

            // Uses flag 2, not the 0 used in UploadMainImageTask. A null table fails; with an
            // empty table and a given wareid, no row matches below and the empty path check fails.
            DataTable dt = UMProductBLL.Instance.GetWaidListByStyle_VC(style, "2");
            if (dt == null)
            {
                message = "不存在商品编码";
                return false;
            }
            string path = String.Empty;
            string waidStr = String.Empty;
            string imgpath = String.Empty;
            bool isUpdateReject = false;
            //当前处理的主商品编码
            string lastWaid = String.Empty;
            //该款存在待审核的主图 存在这个applyID
            string applyID = String.Empty;
            string state = String.Empty;

            //记录本次款所有的waid
            List<string> mainWaidList = new List<string>();

            // A given wareid limits the run to that id; an empty one gathers every distinct
            // mainWaid from the table, in table order.
            if (wareid != String.Empty)
            {
                mainWaidList.Add(wareid);
            }
            else
            {
                foreach (DataRow dr1 in dt.Rows)
                {
                    string mWaid = dr1["mainWaid"].ToString();
                    if (!mainWaidList.Contains(mWaid))
                    {
                        mainWaidList.Add(mWaid);
                    }
                }
            }
            // applyID is still empty here, so the remote application lookup always runs, and it
            // uses wareid even when that is empty.
            if (applyID == "")
            {
                string errorCode = String.Empty;
                string rlt = VcCheckPicApply(wareid, ref errorCode);
                if (rlt != "")
                {
                    applyID = rlt;
                    state = errorCode;
                    // VcCheckPicApply returns the newest application id and its state; 302 becomes
                    // S and 303 becomes N, and other states stay as returned.
                    if (state == "302")
                    {
                        state = "S";
                    }
                    else if (state == "303")
                    {
                        state = "N";
                    }
                }
            }
            // S stops the whole style with a log entry, so no image is uploaded while the newest
            // application has state 302.
            if (state == "S")
            {
                UMProductBLL.Instance.WriteLog_JDVC(style, wareid, "该款存在审核中的申请，请先查询审核状态", "N");
                return false;
            }

            /// <summary>
            /// 添加一个颜色sku和透明图链接的key 以便共用该值 减少读取content文件次数
            /// </summary>
            Dictionary<string, string> skuPictureDic = new Dictionary<string, string>();
            /// <summary>
            /// 添加一个key 为sku 后11位的图片
            /// </summary>
            Dictionary<string, string> skuLucencyDic = new Dictionary<string, string>();
            // Example for one main id: two rows share their first 13 characters (colour A) and a
            // third is colour B, with ware ids w1, w2, w3. path ends as p1,p1,p2, waidStr as
            // w1,w2,w3 and imgpath as t1,t1,t2, and getCutString drops the trailing commas. The
            // three lists line up by position.
            foreach (string mainWaid in mainWaidList)
            {

                if (mainWaid.Length == 0)
                    continue;

                lastWaid = String.Empty;
                lastWaid = mainWaid;

                waidStr = String.Empty;
                foreach (DataRow dr in dt.Rows)
                {
                    string waid = dr["Waid"].ToString();
                    string sku = dr["Sku"].ToString();
                    string mwaid = dr["mainWaid"].ToString();
                    string skuMatchStr = string.Empty; ;
                    // SKUs shorter than 13 characters are used whole as the cache key.
                    if (sku.Length < 13)
                    {
                        skuMatchStr = sku;
                    }
                    else
                    {
                        skuMatchStr = sku.Substring(0, 13);
                    }
                    // Rows of other main ids are skipped, so each pass adds only the rows of the
                    // current main id.
                    if (mwaid != lastWaid)
                        continue;
                    // With state N the rejected application id is kept and update mode is set;
                    // with any other state applyID is cleared, so a new application is created.
                    if (state != "N")
                    {
                        applyID = "";
                    }
                    else
                    {
                        isUpdateReject = true;
                    }

                    if (!skuPictureDic.Keys.Contains(skuMatchStr))
                    {
                        string skuPathModel = string.Empty;
                        string skuLucency = string.Empty;

                        // On failure the third argument returns the error text, which is why it is
                        // appended to message. On success skuLucency receives the semicolon-joined
                        // list of uploaded model images, not a transparent image.
                        bool isSuccess = VcGetMainImagePath(sku, waid, ref skuPathModel, isUpdateReject, applyID, ref skuLucency);
                        if (isSuccess)
                        {
                            skuPictureDic.Add(skuMatchStr, skuLucency);

                            path = path + skuLucency + ",";
                            waidStr = waidStr + waid + ",";
                        }
                        else
                        {
                            message += skuPathModel;
                            return false;
                        }

                        string lucencyPath = String.Empty;

                        // The transparent image is found by the first 11 characters and uploaded
                        // once per colour key; on failure its message is written straight into
                        // message.
                        isSuccess = JDVCUploadTransparentImage(sku.Substring(0, 11), ref message, ref lucencyPath);

                        if (isSuccess)
                        {
                            skuLucencyDic.Add(skuMatchStr, lucencyPath);
                            imgpath = imgpath + lucencyPath + ",";
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Cache hit: the colour's image list and transparent path are reused, and
                        // only this row's ware id is new.
                        string mainpath = skuPictureDic[skuMatchStr];
                        string mainlucency = skuLucencyDic[skuMatchStr];

                        path = path + mainpath + ",";
                        waidStr = waidStr + waid + ",";
                        imgpath = imgpath + mainlucency + ",";
                    }

                }

                // An empty path list means no row matched this main id.
                if (path.Length == 0)
                {
                    message += "该款存在审核中的申请，请先查询审核状态|";
                    return false;
                }
                //waidStr sku 对应的京独的商品条码
                //path 是读取该款所有sku 使用了的 模特图  因为存在有透明图 才使用  需要处理
                //version 款号 前11位
                path = getCutString(path);
                waidStr = getCutString(waidStr);
                imgpath = getCutString(imgpath);

                // In update mode the call returns Y or empty; in create mode it returns the new
                // application id or empty.
                string temp = VcCreateMainImage(waidStr, path, imgpath, isUpdateReject, applyID, ref message);

                if (isUpdateReject)
                {
                    // On success both the examine record and the audit queue get state 302 under
                    // the kept application id, the examine record also under this main id; a
                    // failure only appends to message, and the loop continues.
                    if (temp == "Y")
                    {
                        //修改成功
                        UMProductBLL.Instance.AddInExamine(style, applyID, "302", "Photo", mainWaid);
                        UMProductBLL.Instance.JDOffice_JDVC_AddInAuditQueue(style, applyID, "Photo", "302");
                    }
                    else
                    {
                        message += "更新被驳回的主图失败:" + message + "|";
                    }
                }
                else
                {
                    // A created application is recorded with the returned id, state 302 and an
                    // empty main id; a failed creation returns false at once.
                    if (temp.Length == 0)
                    {
                        message += "添加更新主图失败 : " + message + "|";
                        return false;
                    }
                    else
                    {
                        UMProductBLL.Instance.AddInExamine(style, temp, "302", "Photo","");
                        UMProductBLL.Instance.JDOffice_JDVC_AddInAuditQueue(style, temp, "Photo", "302");
                    }
                }
            }
            // Failures that only appended to message, such as a failed update of a rejected
            // application, turn into false here after all main ids are processed.
            if (message.Length > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drops the last character, which is the trailing comma for this class's callers: a,b,
        /// becomes a,b, and an empty string stays empty.
        /// </summary>
        public string getCutString(string content)
        {
            if (content.Length > 0)
                return content.Substring(0, content.Length - 1);
            return content;
        }
        /// <summary>
        /// Uploads the fixed-name transparent PNG from the folder named by the first 11 characters
        /// of style. url receives the image path without the host prefix, with a .png extension. A
        /// value shorter than 11 characters throws on Substring.
        /// </summary>
        public bool JDVCUploadTransparentImage(string style, ref string message, ref string url)
        {
            string way = @"\\fileserver.example\productphoto\";

            string strNumber = style.Substring(0, 11);
            string pathway = way + strNumber;

            string tranparexpath = pathway + @"\zz_0800_0800.png";
            // A missing file fails with a message asking for the transparent image, before any
            // upload.
            if (!File.Exists((tranparexpath)))
            {
                message = "该商品不存在透明图，请联系设计补充";
                return false;
            }
            //上传透明图片到京东图片空间
            string jdpath = UploadPictureZone_jdvc(tranparexpath);
            // UploadPictureZone_jdvc returns text starting with error on failure.
            if (jdpath.StartsWith("error"))
            {
                message = "图片上传失败:" + jdpath;
                return false;
            }

            // The upload method rewrites .png to .jpg in its result, so the extension is turned
            // back to .png here before the host prefix is removed.
            jdpath = jdpath.Replace(".jpg", ".png").Replace("http://img20.360buyimg.com/vc/", "");
            url = jdpath;
            return true;
        }
        /// <summary>
        /// Lists the picture applications of a ware id, first page only with up to 50 entries. It
        /// returns the apply_id with the latest apply_time and writes that entry's state into
        /// state. It returns empty when the response key is missing, when the code is not 0, or
        /// when anything throws. A code-0 reply resets state before the scan, so an empty list
        /// returns empty with an empty state.
        /// </summary>
        public string VcCheckPicApply(string waid, ref string state)
        {
            string strArr = string.Empty;
            try
            {
                VcFindPrimaryPicApplyRequest req = new VcFindPrimaryPicApplyRequest();
                req.ware_id = waid;
                req.page = "1";
                req.length = "50";
                string ss = JDFLASHAPI.MakeRequestByGet(VcFindPrimaryPicApplyRequest.method, req.getJsonStr());

                if (ss.Contains("jingdong_vc_item_primaryPic_applies_find_responce"))
                {
                    JObject jsonobject = JObject.Parse(ss);
                    JObject methodobject = (JObject)jsonobject["jingdong_vc_item_primaryPic_applies_find_responce"];
                    string code = methodobject["code"].ToString();
                    if (code == "0")
                    {
                        // The scan starts from an early floor date; >= makes a later entry in the
                        // list win when two times are equal.
                        DateTime lastDate = new DateTime(1980, 1, 1);
                        string apply_id = string.Empty;
                        state = "";
                        JArray lists = (JArray)methodobject["jos_result_dto"]["result"];
                        foreach (JToken json in lists)
                        {
                            // A space is inserted after the tenth character before parsing,
                            // splitting apply_time into a date part and a time part. A value
                            // shorter than ten characters, or one that still does not parse,
                            // throws into the catch.
                            DateTime applytime = DateTime.Parse(json["apply_time"].ToString().Substring(0, 10) + " " + json["apply_time"].ToString().Substring(10));
                            if (applytime >= lastDate)
                            {
                                lastDate = applytime;
                                apply_id = json["apply_id"].ToString();
                                state = json["state"].ToString();
                            }
                        }
                        return apply_id;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
            catch (Exception x)
            {
                return strArr;
            }
        }

        #region 普通vc上主图
        /// <summary>
        /// Picks and resizes the colour's photos with uploadmodelphtoto_noLogo and uploads each
        /// local file. imagePath returns the uploaded paths without the host prefix, joined by
        /// semicolons. message gets the error text and false is returned when no usable photo
        /// exists or an upload fails. Each URL is stored per SKU and index through
        /// UpdateImagePath_VC, and the joined list is saved for the colour key with SaveSkuModel.
        /// </summary>
        private bool VcGetMainImagePath(string sku, string waid, ref string message, bool isUpdateReject, string applyid, ref string imagePath)
        {
            // sku must have at least 13 characters or Substring throws.
            string skuPathModel = sku.Substring(0, 13);
            List<string> imgList = new List<string>();

            string path = "";
            if (path.Length == 0)
            {
                int uploadcount = 0;
                string photoList = string.Empty;
                //上传模特图 仅图片为主 不用管规格
                photoList = uploadmodelphtoto_noLogo(skuPathModel, ref uploadcount, null, ref imgList);
                // uploadcount is one more than the number of files written, so 1 or less means
                // none. For three files it is 4, and the loop below uploads files 1 to 3.
                if (uploadcount <= 1)
                {
                    message = "图片上传失败,该颜色没有符合规格图片(API)";
                    return false;
                }
                if (photoList == "null")
                {
                    message = "图片上传失败,该颜色没有图片";
                    return false;
                }
                string imgStringList = string.Empty;
                for (int i = 1; i < uploadcount; i++)
                {

                    // The name matches the output naming of uploadmodelphtoto_noLogo: the
                    // 13-character colour key, an underscore and the index.
                    string uploadPath = string.Format(@"C:\jdfile\{0}.jpg", sku.Substring(0, 13) + "_" + i);
                    string imgname = sku + "_" + i;
                    string returnUrl = String.Empty;

                    returnUrl = UploadPictureZone_jdvc(uploadPath);
                    // An empty reply is retried once before the error check.
                    if (returnUrl.Length == 0)
                        returnUrl = UploadPictureZone_jdvc(uploadPath);
                    if (returnUrl.Contains("error"))
                    {
                        message = "图片上传失败:" + returnUrl;
                        return false;
                    }
                    // .png is swapped for .jpg only when the URL contains PNG in any letter case.
                    if (returnUrl.ToUpper().Contains("PNG"))
                    {
                        returnUrl = returnUrl.Replace(".png", ".jpg");
                    }
                    //上传完成后更新 图片路径  mapping
                    UMProductBLL.Instance.UpdateImagePath_VC(sku, returnUrl, i.ToString());
                    returnUrl = returnUrl.Replace("http://img20.360buyimg.com/vc/", "");
                    imgStringList = imgStringList + returnUrl + ";";

                }
                // Example: uploads a/1.jpg and a/2.jpg give imgStringList a/1.jpg;a/2.jpg; and
                // path a/1.jpg;a/2.jpg.
                path = imgStringList.Substring(0, imgStringList.Length - 1);
                JDVCUploadImgUtil.SaveSkuModel(skuPathModel, path);
            }
            imagePath = path;
            return true;
        }
        #endregion

        #region 上传单张图片到京东图片空间

        /// <summary>
        /// Requests a fresh upload token with no parameters and returns update_token.upload_url. It
        /// returns empty when the response key is missing or parsing fails. UploadPictureZone_jdvc
        /// calls it before every single upload.
        /// </summary>
        private string VcGetImageToken()
        {
            try
            {

                string json = JDFLASHAPI.MakeRequestByGet("jingdong.vc.library.getLimitPictureUploadToken", "");
                if (json.Contains("jingdong_vc_library_getLimitPictureUploadToken_responce"))
                {
                    JObject jsonObject = JObject.Parse(json);
                    //匹配nameSpace 不靠谱 但是没办法
                    JObject jsonResult = (JObject)jsonObject["jingdong_vc_library_getLimitPictureUploadToken_responce"];
                    //匹配方法 不靠谱 但是没办法
                    JObject methodobject = (JObject)jsonResult["update_token"];
                    string uplaod_url = methodobject["upload_url"].ToString();
                    return uplaod_url;
                }
                else
                    return "";
            }
            catch (Exception x)
            {
                return "";
            }
        }

        /// <summary>
        /// http图片方式
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string UploadPictureZone_jdvc(string path)
        {
            // Gets an upload url, posts the file, and returns the reply's msg field with .png
            // replaced by .jpg. A reply without success true gives error : followed by the reply,
            // and any exception gives error, which is why callers test for that word.
            try
            {
                string url = VcGetImageToken();
                string json = jdvc_UploadImagePost(url, path);
                JObject jsonObject = JObject.Parse(json);
                string successM = jsonObject["success"].ToString().ToUpper();

                if (successM == "TRUE")
                {


                    string msg = jsonObject["msg"].ToString().Replace(".png", ".jpg");
                    return msg;
                }
                else
                    return "error : " + json;
            }
            catch (Exception x)
            {
                String message = x.ToString();
                return "error";
            }
        }

        /// <summary>
        /// Streams one file as a multipart field named file to the upload url, appending /2 for
        /// paths containing .PNG in any case and /0 otherwise. It returns the first line of the
        /// reply body, or error for exceptions inside the try. Exceptions from opening the file or
        /// building the Uri happen before the try and reach the caller.
        /// </summary>
        public string jdvc_UploadImagePost(string url, string path)
        {

            Encoding encoding = Encoding.UTF8;
            if (path.ToUpper().Contains(".PNG"))
            {
                url += "/2";
            }
            else
            {
                url += "/0";
            }
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fileStream);
            // The file name is the text after the last backslash, so the path is expected in
            // Windows form.
            int fileNameBegin = path.LastIndexOf(@"\");
            string fileName = path.Substring(fileNameBegin + 1);
            //Boundary
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            //name
            byte[] boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            // The header carries the boundary, the field name file, the file name and an
            // octet-stream type, ending in a blank line before the file bytes.
            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(boundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=");
            //表单Key
            sb.Append("\"" + "file" + "\"");
            sb.Append("; filename = ");
            //文件名
            sb.Append("\"" + fileName + "\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            //内容类型
            sb.Append("application/octet-stream");
            sb.Append("\r\n");
            sb.Append("\r\n");
            string head = sb.ToString();
            byte[] form_data = Encoding.UTF8.GetBytes(head);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            request.Method = "POST";
            // With write buffering off, the exact ContentLength must be known before the stream
            // opens. The length below must equal header bytes plus file bytes plus closing
            // boundary bytes, or the request fails.
            request.AllowWriteStreamBuffering = false;
            // 300000 ms is five minutes.
            request.Timeout = 300000;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            //文件总长度
            long length = fileStream.Length + form_data.Length + boundarybytes.Length;
            long fileLength = fileStream.Length;
            request.ContentLength = length;
            try
            {

                int readLength = 4096;
                byte[] bytes = new byte[readLength];//每次读4K
                long sendLen = 0;
                DateTime beginTime = DateTime.Now;
                // The first chunk is read before the request stream opens; the loop writes chunks
                // of up to 4096 bytes until Read returns 0.
                int size = r.Read(bytes, 0, readLength);
                Stream reqStream = request.GetRequestStream();
                reqStream.Write(form_data, 0, form_data.Length);
                while (size > 0)
                {

                    reqStream.Write(bytes, 0, size);

                    sendLen += size;
                    TimeSpan timediff = DateTime.Now - beginTime;
                    double seccond = timediff.TotalSeconds;


                    size = r.Read(bytes, 0, readLength);
                }
                // The boundary bytes follow the file content, matching the length counted above.
                reqStream.Write(boundarybytes, 0, boundarybytes.Length);
                reqStream.Close();
                using (WebResponse wr = request.GetResponse())
                {
                    Stream stream = wr.GetResponseStream();
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // Only the first line of the body is returned; UploadPictureZone_jdvc
                        // parses it as JSON.
                        string result = reader.ReadLine();

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "error";
            }
            finally
            {
                // The file stream and reader are closed whether the post succeeds or not.
                fileStream.Close();
                r.Close();
            }
        }
        #endregion


        #region 上模特图
        /// <summary>
        /// desc:分析SKU，获取该SKU模特图规格内容（除去C6和C7）
        /// </summary>
        /// <param name="SKU"></param>
        /// <param name="uploadphotocount">Ref 需要上传图片的数量</param>
        /// <returns>
        /// 返回符合该sku上传图片的命名好的字符串
        /// 如 2866510200000\N3_2_2_1_0800_0800_B2C.jpg
        /// </returns>
        public string uploadmodelphtoto_noLogo(string style, ref int uploadphotocount, List<string> photolist, ref List<string> imgList)
        {
            // Copies up to five 800x800 photos of one colour into the local output folder as
            // <style>_1.jpg, <style>_2.jpg and so on, and returns a quoted list of names.
            // uploadphotocount gets the next free index, capped at 6. Order: at most one _2_?_3
            // shot, up to two shots counting _2_?_1 and _2_?_4, one _2_?_7 shot, then the _1_
            // shots ordered by GetNewImageByArr. imgList collects the source paths used.
            int IMGWIDTH = 800;
            int IMGHEIGHT = 800;
            string ORGDIR = @"\\fileserver.example\PhotoSource\{0}\";
            string ORGNAME = "phcolr{0}C7?.jpg";
            string DESDIR = @"C:\jdfile";
            string root = @"\\fileserver.example\productphoto\";

            // 1M图片
            int maxlength = 1000000;
            // 0到100的压缩比例
            int ratio = 100;
            // maxlength limits source files to 1000000 bytes in the normal copy branches. A
            // written file over 1048576 bytes is redone at ratio 90 and, if still larger, reported
            // in a message box.
            uploadphotocount = 0;
            string imgString = String.Empty;
            //水印路径
            List<string> dicLogo = new List<string>();

            ImageEit.ImageChange imagechange = new ImageEit.ImageChange();
            if (!Directory.Exists(DESDIR))
            {
                Directory.CreateDirectory(DESDIR);
                File.SetAttributes(DESDIR, File.GetAttributes(DESDIR));
            }
            //图片数量统计
            int imgindex = 1;
            //目标文件名
            string despath = string.Empty;

            //目标文件夹加反斜线
            if (DESDIR[DESDIR.Length - 1] != Path.DirectorySeparatorChar)
                DESDIR += Path.DirectorySeparatorChar;

            imgindex = 1;
            despath = string.Empty;

            // style must be at least 13 characters. The first 11 name the photo folder, and the
            // next two start every file pattern. Example: for ABCDEFGHIJKXY the folder is
            // ABCDEFGHIJK and the patterns begin with XY.
            string styleWay = style.Substring(0, 11);
            string styleVersion = style.Substring(11, 2);
            string styleWaymodel = root + styleWay;
            string wry_0_1 = styleVersion + "_1_*_0800_0800_B2C.jpg";//文件类型， 图片位置，规格，尺寸
            string wry_2_1 = styleVersion + "_2_?_1_0800_0800_B2C.jpg";
            string wry_2_2 = styleVersion + "_2_?_2_0800_0800_B2C.jpg";
            string wry_2_3 = styleVersion + "_2_?_3_0800_0800_B2C.jpg";
            string wry_2_4 = styleVersion + "_2_?_4_0800_0800_B2C.jpg";
            string wry_2_7 = styleVersion + "_2_?_7_0800_0800_B2C.jpg";
            string tranparexformat = styleVersion + "_1_2_1_0800_0800_B2C.jpg";

            // isAddTransparex decides whether the transparent flat-front photo is laid over slot 5
            // at the end; it is set from the model shot count below.
            bool isAddTransparex = true;
            if (photolist == null)
            {
                // Without the style folder nothing is copied, and the result lists no names with
                // count 1.
                if (Directory.Exists(styleWaymodel))
                {
                    int havaCount = 0;



                    string[] arrwry_2_3 = Directory.GetFiles(styleWaymodel, wry_2_3);


                    // The _2_?_3 group gives at most one photo because of the break; if a raw
                    // source file matching the phcolr pattern exists for the colour, it is resized
                    // in place of the shot.
                    foreach (string imgSrcPath in arrwry_2_3)
                    {
                        FileInfo ifSrc = new FileInfo(imgSrcPath);
                        if (ifSrc.Length < maxlength && imgindex < 6)
                        {
                            dicLogo.Add(ifSrc.Name);
                            despath = DESDIR + style + "_" + imgindex + ".jpg";
                            //有原图时优先使用原图
                            ORGDIR = string.Format(ORGDIR, styleWay);
                            ORGNAME = string.Format(ORGNAME, styleVersion);
                            string[] orgFiles = Directory.GetFiles(ORGDIR, ORGNAME);
                            //裁减和压缩
                            if (orgFiles.Length != 0)
                                imagechange.Thumbnail(orgFiles[0], despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);
                            else
                                imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);

                            imgList.Add(imgSrcPath);
                            imgindex += 1;
                            havaCount++;
                            break;
                        }
                    }
                    string[] arrwry_2_1 = Directory.GetFiles(styleWaymodel, wry_2_1);
                    // The _2_?_1 and then _2_?_4 shots are added until havaCount reaches 2, so
                    // these two groups and the _2_?_3 group give at most two photos together.
                    foreach (string imgSrcPath in arrwry_2_1)
                    {
                        //满足压缩2张
                        if (havaCount >= 2)
                            break;
                        FileInfo ifSrc = new FileInfo(imgSrcPath);
                        if (ifSrc.Length < maxlength && imgindex < 6)
                        {
                            dicLogo.Add(ifSrc.Name);
                            despath = DESDIR + style + "_" + imgindex + ".jpg";
                            imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);

                            // An output over 1048576 bytes is deleted and written again at ratio
                            // 90; a second oversize only shows a message box, and the file is
                            // kept.
                            FileInfo ifcheck = new FileInfo(despath);
                            //以程序性能为最优目标 应用程序错误并无矛盾
                            if (ifcheck.Length > 1048576)
                            {
                                ifcheck.Delete();
                                //压缩10个比例
                                imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio - 10, ImageEit.ImageChange.ImgThumbnailType.Cut);
                                ifcheck = new FileInfo(despath);
                                if (ifcheck.Length > 1048576)
                                    MessageBox.Show("图片压缩后超过1M，请与管理员联系！");
                            }

                            imgList.Add(imgSrcPath);
                            imgindex += 1;
                            havaCount++;
                        }
                    }

                    string[] arrwry_2_4 = Directory.GetFiles(styleWaymodel, wry_2_4);
                    foreach (string imgSrcPath in arrwry_2_4)
                    {
                        //满足压缩2张
                        if (havaCount >= 2)
                            break;
                        FileInfo ifSrc = new FileInfo(imgSrcPath);
                        if (ifSrc.Length < maxlength && imgindex < 6)
                        {
                            dicLogo.Add(ifSrc.Name);
                            despath = DESDIR + style + "_" + imgindex + ".jpg";
                            imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);

                            FileInfo ifcheck = new FileInfo(despath);
                            //以程序性能为最优目标 应用程序错误并无矛盾
                            if (ifcheck.Length > 1048576)
                            {
                                ifcheck.Delete();
                                //压缩10个比例
                                imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio - 10, ImageEit.ImageChange.ImgThumbnailType.Cut);
                                ifcheck = new FileInfo(despath);
                                if (ifcheck.Length > 1048576)
                                    MessageBox.Show("图片压缩后超过1M，请与管理员联系！");
                            }
                            imgList.Add(imgSrcPath);
                            imgindex += 1;
                            havaCount++;
                        }
                    }
                    //--- ---
                    string[] arrwry_2_7 = Directory.GetFiles(styleWaymodel, wry_2_7);
                    // One _2_?_7 shot is added without the havaCount limit, so up to three model
                    // shots are copied in all.
                    foreach (string imgSrcPath in arrwry_2_7)
                    {
                        FileInfo ifSrc = new FileInfo(imgSrcPath);
                        if (ifSrc.Length < maxlength && imgindex < 6)
                        {
                            dicLogo.Add(ifSrc.Name);
                            despath = DESDIR + style + "_" + imgindex + ".jpg";
                            imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);

                            FileInfo ifcheck = new FileInfo(despath);
                            //以程序性能为最优目标 应用程序错误并无矛盾
                            if (ifcheck.Length > 1048576)
                            {
                                ifcheck.Delete();
                                //压缩10个比例
                                imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio - 10, ImageEit.ImageChange.ImgThumbnailType.Cut);
                                ifcheck = new FileInfo(despath);
                                if (ifcheck.Length > 1048576)
                                    MessageBox.Show("图片压缩后超过1M，请与管理员联系！");
                            }
                            imgList.Add(imgSrcPath);
                            imgindex += 1;
                            havaCount++;
                            break;
                        }
                    }
                    //---
                    string[] arrwry_0_1 = Directory.GetFiles(styleWaymodel, wry_0_1);

                    // The flag is reset, then set only when the four groups matched at least two
                    // files in total, counting every match and not only those copied. Example: one
                    // _2_?_3 and one _2_?_7 file give count 2 and the flag true.
                    isAddTransparex = false;
                    //判断取几个图
                    int count = arrwry_2_3.Length + arrwry_2_1.Length + arrwry_2_4.Length + arrwry_2_7.Length;
                    if (count == 0)
                    {
                        isAddTransparex = false;
                    }
                    else if (count == 1)
                    {
                        //没有2_3的情况下 取两张
                        isAddTransparex = false;
                    }
                    else if (count >= 2)
                    {
                        isAddTransparex = true;
                    }


                    //取图片数量统计
                    List<string> list = GetNewImageByArr(arrwry_0_1, isAddTransparex);
                    // No _1_ shot kept by GetNewImageByArr and no model shots returns the literal
                    // text null that callers test for.
                    if (list.Count == 0 && count == 0)
                    {
                        return "null";
                    }
                    //统计已经拷贝的正面正面个数
                    int havaWehereCount = imgindex - 1;

                    //取图计数器

                    int notThirdCount = 0;

                    string msg = string.Empty;

                    if (list.Count > 0)
                    {
                        msg = list[0];
                    }
                    // At most six entries are looked at. Once three model shots are copied, flat
                    // front and back shots named _1_2_1_ and _1_2_2_ are skipped.
                    foreach (string imgSrcPath in list)
                    {
                        if (notThirdCount > 5)
                        {
                            break;
                        }

                        notThirdCount++;

                        string imgPath = imgSrcPath;

                        //正面已够三张的情况下 不再取平铺图
                        if (havaWehereCount >= 3)
                        {
                            if (imgPath.Contains("1_2_1_0800_0800_B2C"))
                            { continue; }
                            else if (imgPath.Contains("1_2_2_0800_0800_B2C"))
                            { continue; }
                        }


                        FileInfo ifSrc = new FileInfo(imgPath);

                        // Small files are copied only while the index is under 6. A source over
                        // maxlength is copied in the else branch without that check, so imgindex
                        // can pass 6, and the count returned is then capped at 6.
                        if (ifSrc.Length < maxlength && imgindex < 6)
                        {
                            dicLogo.Add(ifSrc.Name);
                            despath = DESDIR + style + "_" + imgindex + ".jpg";
                            imagechange.Thumbnail(imgPath, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);

                            FileInfo ifcheck = new FileInfo(despath);
                            //以程序性能为最优目标 应用程序错误并无矛盾
                            if (ifcheck.Length > 1048576)
                            {
                                ifcheck.Delete();
                                //压缩10个比例
                                imagechange.Thumbnail(imgPath, despath, IMGWIDTH, IMGHEIGHT, ratio - 10, ImageEit.ImageChange.ImgThumbnailType.Cut);
                                ifcheck = new FileInfo(despath);
                                //最大化兼容
                                if (ifcheck.Length > 1048576)
                                    MessageBox.Show(style + "_" + imgPath + "图片压缩后超过1M，请与管理员联系！");

                                imgList.Add(imgSrcPath);
                                imgindex += 1;
                            }
                            else
                            {
                                imgList.Add(imgSrcPath);
                                imgindex += 1;
                            }



                        }
                        else if (ifSrc.Length > maxlength)
                        {
                            despath = DESDIR + style + "_" + imgindex + ".jpg";
                            imagechange.Thumbnail(imgPath, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);
                            FileInfo ifcheck = new FileInfo(despath);
                            //以程序性能为最优目标 应用程序错误并无矛盾
                            if (ifcheck.Length > 1048576)
                            {

                                ifcheck.Delete();
                                //压缩10个比例
                                imagechange.Thumbnail(imgPath, despath, IMGWIDTH, IMGHEIGHT, ratio - 10, ImageEit.ImageChange.ImgThumbnailType.Cut);
                                ifcheck = new FileInfo(despath);
                                //最大化兼容
                                if (ifcheck.Length > 1048576)
                                {
                                    MessageBox.Show(style + "_" + imgPath + "图片压缩后超过1M，请与管理员联系！");
                                }

                                imgList.Add(imgSrcPath);
                                imgindex += 1;
                            }
                            else
                            {
                                imgList.Add(imgSrcPath);
                                imgindex += 1;
                            }

                        }



                    }
                }
            }
            else
            {
                // A given photo list is copied in full, with no size or count limit; both calls in
                // this class pass null.
                foreach (string imgSrcPath in photolist)
                {
                    FileInfo ifSrc = new FileInfo(imgSrcPath);
                    dicLogo.Add(ifSrc.Name);
                    despath = DESDIR + style + "_" + imgindex + ".jpg";
                    imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);

                    FileInfo ifcheck = new FileInfo(despath);
                    //以程序性能为最优目标 应用程序错误并无矛盾
                    if (ifcheck.Length > 1048576)
                    {
                        ifcheck.Delete();
                        //压缩10个比例
                        imagechange.Thumbnail(imgSrcPath, despath, IMGWIDTH, IMGHEIGHT, ratio - 10, ImageEit.ImageChange.ImgThumbnailType.Cut);
                        ifcheck = new FileInfo(despath);
                        if (ifcheck.Length > 1048576)
                            MessageBox.Show("图片压缩后超过1M，请与管理员联系！");
                    }
                    imgindex += 1;

                }
            }


            // 叠加透明背景
            // 如果图片超过5张则不会叠加透明背景
            foreach (string str in imgList)
            {
                // If the transparent flat-front shot is already among the copied sources, no
                // overlay is made.
                if (str.Contains(tranparexformat))
                {
                    isAddTransparex = false;
                    break;
                }
            }
            if (isAddTransparex)
            {
                // The overlay always writes slot 5 and leaves imgindex unchanged, so it is
                // uploaded only when imgindex reached 6, replacing the fifth copied photo.
                despath = DESDIR + style + "_" + "5" + ".jpg";
                imagechange.Thumbnail(styleWaymodel + "\\" + tranparexformat, despath, IMGWIDTH, IMGHEIGHT, ratio, ImageEit.ImageChange.ImgThumbnailType.Cut);
                FileInfo ifcheck = new FileInfo(despath);
                if (ifcheck.Length > 1048576)
                {
                    ifcheck.Delete();
                    //压缩10个比例
                    imagechange.Thumbnail(styleWaymodel + "\\" + tranparexformat, despath, IMGWIDTH, IMGHEIGHT, ratio - 10, ImageEit.ImageChange.ImgThumbnailType.Cut);
                    ifcheck = new FileInfo(despath);
                    if (ifcheck.Length > 1048576)
                        MessageBox.Show("图片压缩后超过1M，请与管理员联系！");
                }
            }

            //----- 文件字符串表 -----
            List<string> SourcePath = new List<string>();
            imgString = "\"";

            // Example: imgindex 4 returns "1.jpg" "2.jpg" "3.jpg" with count 4; imgindex 8 returns
            // five names with count 6.
            if (imgindex > 6)
            {
                for (int i = 1; i < 6; i++)
                {
                    SourcePath.Add(i.ToString() + ".jpg");

                }
                imgString = "\"" + string.Join("\" \"", SourcePath.ToArray()) + "\"";
                uploadphotocount = 6;
            }
            else
            {
                for (int i = 1; i < imgindex; i++)
                {
                    SourcePath.Add(i.ToString() + ".jpg");
                }
                imgString = "\"" + string.Join("\" \"", SourcePath.ToArray()) + "\"";
                uploadphotocount = imgindex;
            }

            return imgString;
        }


        /// <summary>
        /// Orders _1_ shots by the type GetImageType reads from their names: flat shots first, then
        /// detail shots, then selling-point shots, padded to five with the first flat shot.
        /// isHaveModelImg true keeps only flat front shots when selling-point shots exist. Without
        /// any selling-point shot, both flat front and back are used either way.
        /// </summary>
        public List<string> GetNewImageByArr(string[] arr, bool isHaveModelImg)
        {
            //图片排序
            /// 如果没有卖点图 则使用前两张模特图
            /// 正排列 模型正面 卖点 详情 模型背面
            /// 倒排列 模型正面 详情 模型背面 卖点

            List<string> sortList = new List<string>(); ;
            List<string> modelImg = new List<string>();
            List<string> sellModel = new List<string>();
            for (int i = 0; i < arr.Length; i++)
            {
                string type = GetImageType(arr[i]);
                if (isHaveModelImg)
                {
                    if (type == "平铺正面")
                    {
                        sortList.Add(arr[i]);
                    }
                }
                else
                {
                    if (type == "平铺正面" || type == "平铺背面")
                    {
                        sortList.Add(arr[i]);
                    }
                }

                if (type == "细节")
                {
                    modelImg.Add(arr[i]);
                }
                if (type == "卖点")
                {
                    sellModel.Add(arr[i]);
                }
            }
            List<string> list = new List<string>();
            if (sortList.Count > 0)
            {
                foreach (string a in sortList)
                {
                    list.Add(a);
                }
            }
            // Example: one flat front F, details D1 and D2 and no selling-point shot give F, D1,
            // D2, padded to F, D1, D2, F, F.
            if (sellModel.Count == 0)
            {
                sortList = new List<string>();
                list = new List<string>();
                //如果不存在卖点图片 那么就使用平铺图当卖点图
                for (int i = 0; i < arr.Length; i++)
                {
                    string type = GetImageType(arr[i]);
                    if (type == "平铺正面" || type == "平铺背面")
                    {
                        sortList.Add(arr[i]);
                    }
                }
                if (sortList.Count > 0)
                {
                    foreach (string a in sortList)
                    {
                        list.Add(a);
                    }
                }
            }
            if (modelImg.Count > 0)
            {
                foreach (string a in modelImg)
                {
                    list.Add(a);
                }
            }
            if (sellModel.Count > 0)
            {
                foreach (string a in sellModel)
                {
                    list.Add(a);
                }
            }
            //补第五张图片
            if (list.Count < 5)
            {
                // Padding needs a flat shot; without one the list can stay shorter than five.
                if (sortList.Count > 0)
                {
                    string fipicture = sortList[0];
                    while (list.Count < 5)
                    {
                        list.Add(fipicture);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Drops the first two characters, takes the text after the last backslash and splits it on
        /// underscores. Field 1 must be 1; field 3 then gives the type: 1 flat front, 2 flat back,
        /// 3 or 5 detail, 4, 6, 7 or 8 selling point, anything else other. Example:
        /// XY_1_2_3_0800_0800_B2C.jpg is a detail shot. Too few fields throw
        /// IndexOutOfRangeException.
        /// </summary>
        public string GetImageType(string str)
        {
            string isImg = str.Substring(2, str.Length - 2);
            string[] arr = isImg.Split('\\');
            string img = arr[arr.Length - 1];
            string[] imgType = img.Split('_');

            //判断类型
            if (imgType[1] == "1")
            {
                if (imgType[3] == "1")
                {
                    return "平铺正面";
                }
                else if (imgType[3] == "2")
                {
                    return "平铺背面";
                }
                else if (imgType[3] == "3" || imgType[3] == "5")
                {
                    return "细节";
                }
                else if (imgType[3] == "4" || imgType[3] == "6" || imgType[3] == "7" || imgType[3] == "8")
                {
                    return "卖点";
                }
                else
                {
                    return "其他";
                }
            }
            else
            {
                return "其他";
            }
        }
        #endregion

        #region 保存主图数据
        /// <summary>
        /// 创建主图信息  imageUrl 里面应该是 生成好的主图地址  
        /// </summary>
        /// <param name="waid"></param>
        /// <param name="path"></param>
        /// <param name="lucency"></param>
        /// <returns></returns>
        public string VcCreateMainImage(string waid, string path, string lucency, bool isUpdateReject, string applyid, ref string message)
        {
            // In update mode, sends the rejected application id with the new lists and returns Y
            // on success; otherwise it creates an application and returns its id. The same waid
            // list goes out as sku_id and sku_id_lucency, so each image and transparent image
            // pairs with a ware id by position. On error message gets errorMsg and the result is
            // empty.
            if (isUpdateReject)
            {
                VcUpdateMainImageRequest req = new VcUpdateMainImageRequest();
                req.apply_id = applyid;
                //需要上传的图片
                req.image_list = path;
                //sku id 
                req.sku_id = waid;
                req.sku_id_lucency = waid;
                //透明图
                req.image_list_lucency = lucency;

                VcUpdateMainImageResponse rsp = new VcUpdateMainImageResponse();
                rsp.GetResponse(VcUpdateMainImageRequest.method, req.getJsonStr());
                if (!rsp.isError)
                {
                    return "Y";
                }
                else
                {
                    message = rsp.errorMsg;
                    return "";
                }
            }
            else
            {
                VcCreateMainImageRequest req = new VcCreateMainImageRequest();
                //需要上传的图片
                req.image_list = path;
                //sku id 
                req.sku_id = waid;
                req.sku_id_lucency = waid;
                //透明图
                req.image_list_lucency = lucency;

                VcCreateMainImageResponse rsp = new VcCreateMainImageResponse();
                rsp.GetResponse(VcCreateMainImageRequest.method, req.getJsonStr());
                if (!rsp.isError)
                {
                    return rsp.applyId;
                }
                else
                {
                    message = rsp.errorMsg;
                    return "";
                }
            }
        }
        #endregion

        #region 更新主图工具类方法
        /// <summary>
        /// Uploads main images one SKU at a time. A given wareid makes one pair of the first
        /// argument and that id; otherwise each row of the flag-0 list gives a (Sku, Waid) pair.
        /// allcount is the pair count, and success grows by one per accepted SKU. Returns false
        /// only when the table is null.
        /// </summary>
        public bool VcUploadMainImageBySku(string style, ref string message, ref int allcount, ref int success, string wareid)
        {
            JDVCUploadImgUtil.initUtil();

            //需要处理的sku集合
            List<KeyValuePair<string, string>> skuPathList = new List<KeyValuePair<string, string>>();

            if (wareid != String.Empty)
            {
                skuPathList.Add(new KeyValuePair<string, string>(style, wareid));
            }
            else
            {

                DataTable dt = UMProductBLL.Instance.GetWaidListByStyle_VC(style, "0");
                if (dt == null)
                {
                    message = "不存在商品编码";
                    return false;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    string waid = dr["Waid"].ToString();
                    string sku = dr["Sku"].ToString();
                    skuPathList.Add(new KeyValuePair<string, string>(sku, waid));
                }
            }

            allcount = skuPathList.Count;

            foreach (KeyValuePair<string, string> keyval in skuPathList)
            {
                string waid = keyval.Value;
                string sku = keyval.Key;
                //申请编号  作为回调的依据 申请类型改为主图
                //需要做 上传主图申请状态 记录信息
                bool isUpdateReject = false;
                string state = String.Empty;
                string applyID = String.Empty;

                // The stored Photo state decides the mode per SKU: S skips it, N updates the
                // rejected application, and anything else creates a new one.
                UMProductBLL.Instance.GetCurrentSkuApplyState(sku, "Photo", ref state, ref applyID);
                if (state == "S")
                {

                    continue;

                }
                else if (state == "N")
                {
                    isUpdateReject = true;
                }
                else
                    isUpdateReject = false;
                string msg = string.Empty;
                bool isSuccess = VcUploadMainImageBySingleSku(sku, waid, ref msg, isUpdateReject, applyID);

                if (isSuccess)
                {
                    // Only successes are logged here; a failed SKU's message is dropped and the
                    // loop goes on.
                    UMProductBLL.Instance.WriteLog_JDVC(sku, waid, "上传主图成功.", "Y");
                    success = success + 1;
                }
            }
            return true;
        }

        private bool VcUploadMainImageBySingleSku(string sku, string waid, ref string message, bool isUpdateReject, string applyid)
        {
            // SKUs shorter than 13 characters fail without a message. The image list comes from
            // JDVCUploadImgUtil.GetImgPath for the 13-character colour key. It is built and
            // uploaded only when that returns empty, then saved back with SaveSkuModel.
            if (sku.Length < 13)
                return false;
            string skuPathModel = sku.Substring(0, 13);
            List<string> imgList = new List<string>();

            string path = JDVCUploadImgUtil.GetImgPath(skuPathModel);
            if (path.Length == 0)
            {
                int uploadcount = 0;
                string photoList = string.Empty;
                //上传模特图 仅图片为主 不用管规格
                photoList = uploadmodelphtoto_noLogo(skuPathModel, ref uploadcount, null, ref imgList);
                if (uploadcount <= 1)
                {
                    message = "图片上传失败,该颜色没有符合规格图片(API)";
                    return false;
                }
                if (photoList == "null")
                {
                    message = "图片上传失败,该颜色没有图片";
                    return false;
                }

                string imgStringList = string.Empty;
                // Same upload loop as VcGetMainImagePath, except .png is replaced in every URL.
                for (int i = 1; i < uploadcount; i++)
                {
                    //上传图片接口 返回图片地址 如果此方法一直存在失败现象发生 将不是解决之道
                    string uploadPath = string.Format(@"C:\\jdfile\{0}.jpg", sku.Substring(0, 13) + "_" + i);

                    string imgname = sku + "_" + i;
                    string returnUrl = String.Empty;

                    returnUrl = UploadPictureZone_jdvc(uploadPath);
                    if (returnUrl.Length == 0)
                        returnUrl = UploadPictureZone_jdvc(uploadPath);
                    if (returnUrl.Contains("error"))
                    {
                        message = "图片上传失败:" + returnUrl;
                        return false;
                    }
                    returnUrl = returnUrl.Replace(".png", ".jpg");
                    //上传完成后更新 图片路径  mapping
                    UMProductBLL.Instance.UpdateImagePath_VC(sku, returnUrl, i.ToString());
                    returnUrl = returnUrl.Replace("http://img20.360buyimg.com/vc/", "");
                    imgStringList = imgStringList + returnUrl + ";";
                }
                path = imgStringList.Substring(0, imgStringList.Length - 1);
                JDVCUploadImgUtil.SaveSkuModel(skuPathModel, path);
            }
            //将模特图合成商品条码_2_3前面缀上透明背景  (这里能返回打水印的 透明图片地址)zz_0800_0800.png
            string lucency = string.Empty;
            // The transparent image is uploaded for every SKU, with no reuse across sizes of one
            // colour.
            bool isSuccess = JDVCUploadTransparentImage(sku.Substring(0, 11), ref message, ref lucency);
            if (!isSuccess)
            {
                return false;
            }
            else
            {
                // Both outcomes record the application with state 302 under the SKU in the examine
                // table; the audit queue is not written here.
                if (isUpdateReject)
                {
                    bool result = UpdateRejectPircureState(path, lucency, applyid, waid, ref message);
                    if (!result)
                    {
                        message = "添加更新主图失败:" + message;
                        return false;
                    }
                    else
                    {
                        UMProductBLL.Instance.AddInExamine(sku, applyid, "302", "Photo", "");
                        return true;
                    }
                }
                else
                {
                    string applyID = VcCreateMainImageByWaid(waid, path, lucency);
                    if (applyID.Length == 0)
                    {
                        message = "添加更新主图失败..";
                        return false;
                    }
                    else
                    {
                        UMProductBLL.Instance.AddInExamine(sku, applyID, "302", "Photo", "");
                        return true;
                    }
                }
            }

        }

        /// <summary>
        /// 更新被驳回的主图 API
        /// </summary>
        /// <param name="path"></param>
        /// <param name="lucency"></param>
        /// <param name="applyID"></param>
        /// <returns></returns>
        private bool UpdateRejectPircureState(string path, string lucency, string applyID, string waid, ref string message)
        {
            // Sends the update of a rejected picture application and returns true only when
            // jos_result_dto.success is true; otherwise message holds the raw reply or the
            // exception text.
            try
            {
                UpdateRejectPicutreVCReq req = new UpdateRejectPicutreVCReq();
                req.apply_id = applyID;
                req.image_list = path;
                req.sku_id = waid;
                req.sku_id_lucency = waid;
                req.image_list_lucency = lucency;
                string json = JDFLASHAPI.MakeRequestByGet(UpdateRejectPicutreVCReq.method, req.getJsonStr());

                if (json.Contains("jingdong_vc_item_primaryPic_update_responce"))
                {
                    JObject jsonObject = JObject.Parse(json);
                    //匹配nameSpace 不靠谱 但是没办法
                    JObject jsonResult = (JObject)jsonObject["jingdong_vc_item_primaryPic_update_responce"];
                    JObject jos_result_dto = (JObject)jsonResult["jos_result_dto"];
                    string success = jos_result_dto["success"].ToString().ToUpper();
                    if (success == "TRUE")
                    {
                        return true;
                    }
                    else
                    {
                        message = json;
                        return false;
                    }
                }
                else
                {
                    message = json;
                    return false;
                }
            }
            catch (Exception x)
            {
                message = x.ToString();
                return false;
            }
        }

        /// <summary>
        /// 根据货号 为该货号维护关联 模特图
        /// 如 TAWA65706144YT19/TAWA65706144YT19_P3 为N 则将维护关联 TAWA65706144YT19模特图给P3
        /// </summary>
        /// <param name="waid"></param>
        /// <param name="path"></param>
        /// <param name="lucency"></param>
        /// <returns></returns>
        public string VcCreateMainImageByWaid(string waid, string path, string lucency)
        {
            // Creates a picture application for one ware id and returns jos_result_dto.single_obj
            // as the new application id; a missing response key, a code other than 0 or any
            // exception returns empty.
            try
            {

                VcCreateMainImageRequest req = new VcCreateMainImageRequest();
                req.sku_id = waid;
                //imageUrl 图片链接地址
                req.image_list = path;
                req.sku_id_lucency = waid;
                //需要使用的透明主图
                req.image_list_lucency = lucency;

                string value = JDFLASHAPI.MakeRequestByGet(VcCreateMainImageRequest.method, req.getJsonStr());
                if (value.Contains("jingdong_vc_item_primaryPic_create_responce"))
                {
                    JObject jsonObject = JObject.Parse(value);

                    JObject jsonResult = (JObject)jsonObject["jingdong_vc_item_primaryPic_create_responce"];
                    string code = jsonResult["code"].ToString();

                    if (code == "0")
                    {
                        JObject jos_result_dto = (JObject)jsonResult["jos_result_dto"];
                        string applyId = jos_result_dto["single_obj"].ToString();
                        return applyId;
                    }
                    else
                    {
                        return "";
                    }
                }

                else
                    return "";
            }
            catch (Exception x)
            {
                return "";
            }
        }
        #endregion
        #endregion
    }
}
