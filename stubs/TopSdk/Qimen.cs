// Stands in for Taobao's .NET SDK (QimenCloud): the Qimen cloud client and the custom
// scene2usrc429eg APIs behind src/Taobao/QimenClient.cs and QimenSync.cs. Requests are sent as
// Top.Api's are (signed, form-posted); the answer's root is "response".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Top.Api.Util;

namespace QimenCloud.Api
{
    public interface IQimenCloudRequest<out T> where T : QimenCloudResponse
    {
        string GetApiName();
        IDictionary<string, string> GetParameters();
    }

    /// <summary>
    /// 奇门请求基类：属性为参数，SetTargetAppKey 指定目标应用
    /// </summary>
    public abstract class BaseQimenCloudRequest<T> : IQimenCloudRequest<T> where T : QimenCloudResponse
    {
        private string targetAppKey;

        public void SetTargetAppKey(string targetAppKey)
        {
            this.targetAppKey = targetAppKey;
        }

        public string GetApiName()
        {
            return TopUtils.ApiNameOf(GetType());
        }

        public IDictionary<string, string> GetParameters()
        {
            IDictionary<string, string> parameters = TopUtils.ParametersOf(this);
            if (!string.IsNullOrEmpty(targetAppKey)) parameters["target_app_key"] = targetAppKey;
            return parameters;
        }
    }

    /// <summary>
    /// 奇门响应：Body 为原始应答，错误码与信息取自 response（或 error_response）
    /// </summary>
    public abstract class QimenCloudResponse
    {
        public string Body { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public string SubCode { get; set; }

        public string SubMessage { get; set; }
    }

    public class DefaultQimenCloudClient
    {
        private string serverUrl;
        private string appKey;
        private string appSecret;

        public DefaultQimenCloudClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        /// <summary>
        /// Fills only Body and the four error fields. The SDK's client instead parses the answer
        /// into the typed properties of the response class.
        /// </summary>
        public T Execute<T>(IQimenCloudRequest<T> request) where T : QimenCloudResponse, new()
        {
            string body = TopUtils.Post(serverUrl, appKey, appSecret, "json", request.GetApiName(), null, request.GetParameters(), new Dictionary<string, FileItem>());
            T rsp = new T();
            rsp.Body = body;
            JObject root = JObject.Parse(body);
            JObject inner = (root["error_response"] ?? root["response"] ?? root.Properties().Select(p => p.Value).FirstOrDefault()) as JObject;
            if (inner != null)
            {
                rsp.ErrorCode = (string)inner["code"];
                rsp.ErrorMessage = (string)(inner["message"] ?? inner["msg"]);
                rsp.SubCode = (string)inner["sub_code"];
                rsp.SubMessage = (string)(inner["sub_message"] ?? inner["sub_msg"]);
            }
            return rsp;
        }
    }
}

namespace QimenCloud.Api.scene2usrc429eg.Request
{
    using QimenCloud.Api.scene2usrc429eg.Response;

    public class SelbevoOrderGetorddetailRequest : BaseQimenCloudRequest<SelbevoOrderGetorddetailResponse>
    {
        public string Nick { get; set; }
        public string Parameters { get; set; }
    }

    public class SelbevoOrderGetorderdetailencrpyRequest : BaseQimenCloudRequest<SelbevoOrderGetorderdetailencrpyResponse>
    {
        public string Encryp { get; set; }
        public string Nick { get; set; }
        public string Parameters { get; set; }
    }

    public class SelbevoQimenGetprocessordersRequest : BaseQimenCloudRequest<SelbevoQimenGetprocessordersResponse>
    {
        public string Nick { get; set; }
        public string Total { get; set; }
        public string Tradestat { get; set; }
        public string Type { get; set; }
    }

    public class SelbevoQimenGetrefundsRequest : BaseQimenCloudRequest<SelbevoQimenGetrefundsResponse>
    {
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        public string Nick { get; set; }
        public string Page { get; set; }
        public string PageSize { get; set; }
        public string RStatus { get; set; }
    }

    public class SelbevoQimenGettradesRequest : BaseQimenCloudRequest<SelbevoQimenGettradesResponse>
    {
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        public string Nick { get; set; }
        public string Page { get; set; }
        public string Pagesize { get; set; }
        public string Status { get; set; }
    }

    public class SelbevoQimenSaveprocessorderRequest : BaseQimenCloudRequest<SelbevoQimenSaveprocessorderResponse>
    {
        public string Eid { get; set; }
        public string Estatus { get; set; }
        public string Nick { get; set; }
        public long? Tid { get; set; }
    }

    public class SelbevoQimenSendgoodstopRequest : BaseQimenCloudRequest<SelbevoQimenSendgoodstopResponse>
    {
        public string Companycode { get; set; }
        public string Nick { get; set; }
        public string Outsid { get; set; }
        public string Tid { get; set; }
    }

    public class SelbevoQimenTradecloseRequest : BaseQimenCloudRequest<SelbevoQimenTradecloseResponse>
    {
        public string CloseReason { get; set; }
        public string Nick { get; set; }
        public string Tid { get; set; }
    }
}

namespace QimenCloud.Api.scene2usrc429eg.Response
{
    public class SelbevoOrderGetorddetailResponse : QimenCloudResponse
    {
    }

    public class SelbevoOrderGetorderdetailencrpyResponse : QimenCloudResponse
    {
    }

    public class SelbevoQimenGetprocessordersResponse : QimenCloudResponse
    {
    }

    public class SelbevoQimenGetrefundsResponse : QimenCloudResponse
    {
    }

    public class SelbevoQimenGettradesResponse : QimenCloudResponse
    {
    }

    public class SelbevoQimenSaveprocessorderResponse : QimenCloudResponse
    {
    }

    public class SelbevoQimenSendgoodstopResponse : QimenCloudResponse
    {
    }

    public class SelbevoQimenTradecloseResponse : QimenCloudResponse
    {
    }
}
