// Stands in for Taobao's .NET SDK (Top.Api): the client that signs a request, posts it to the
// open-platform URL the caller gives and reads the JSON answer into the response type.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Top.Api.Util;

namespace Top.Api
{
    /// <summary>
    /// 淘宝开放平台客户端
    /// </summary>
    public interface ITopClient
    {
        T Execute<T>(ITopRequest<T> request) where T : TopResponse;
        T Execute<T>(ITopRequest<T> request, string session) where T : TopResponse;
    }

    /// <summary>
    /// 一个API请求：API名称及业务参数
    /// </summary>
    public interface ITopRequest<out T> where T : TopResponse
    {
        string GetApiName();
        IDictionary<string, string> GetParameters();
        IDictionary<string, FileItem> GetFileParameters();
    }

    /// <summary>
    /// 请求基类：公开属性按淘宝约定（PascalCase -> snake_case）收为参数，API名称由类名得出
    /// （ItemSellerGetRequest -> taobao.item.seller.get）。
    /// </summary>
    public abstract class BaseTopRequest<T> : ITopRequest<T> where T : TopResponse
    {
        /// <summary>
        /// The API name is built from the class name here, with "taobao." added unless it starts
        /// with "tmall." or "cainiao.", so ItemSellerGetRequest gives taobao.item.seller.get. In
        /// the Taobao SDK, each request class returns its own fixed name.
        /// </summary>
        public virtual string GetApiName()
        {
            string api = TopUtils.ApiNameOf(GetType());
            if (api.StartsWith("tmall.") || api.StartsWith("cainiao.")) return api;
            return "taobao." + api;
        }

        /// <summary>
        /// The parameters are read by reflection from the public properties here, while each Taobao
        /// SDK request adds its own fields by hand.
        /// </summary>
        public IDictionary<string, string> GetParameters()
        {
            return TopUtils.ParametersOf(this);
        }

        public IDictionary<string, FileItem> GetFileParameters()
        {
            return TopUtils.FileParametersOf(this);
        }
    }

    /// <summary>
    /// 响应基类：错误信息取自 error_response，Body 为原始应答
    /// </summary>
    public abstract class TopResponse
    {
        [JsonProperty("code")]
        public string ErrCode { get; set; }

        [JsonProperty("msg")]
        public string ErrMsg { get; set; }

        [JsonProperty("sub_code")]
        public string SubErrCode { get; set; }

        [JsonProperty("sub_msg")]
        public string SubErrMsg { get; set; }

        [JsonIgnore]
        public string Body { get; set; }

        [JsonIgnore]
        public bool IsError
        {
            get { return !string.IsNullOrEmpty(ErrCode) || !string.IsNullOrEmpty(SubErrCode); }
        }
    }

    /// <summary>
    /// 默认客户端：系统参数 + 业务参数，md5 签名，POST 到给定地址
    /// </summary>
    public class DefaultTopClient : ITopClient
    {
        private string serverUrl;
        private string appKey;
        private string appSecret;
        private string format = "json";

        public DefaultTopClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        public DefaultTopClient(string serverUrl, string appKey, string appSecret, string format)
            : this(serverUrl, appKey, appSecret)
        {
            this.format = format;
        }

        public T Execute<T>(ITopRequest<T> request) where T : TopResponse
        {
            return Execute<T>(request, null);
        }

        public T Execute<T>(ITopRequest<T> request, string session) where T : TopResponse
        {
            string body = TopUtils.Post(serverUrl, appKey, appSecret, format, request.GetApiName(), session, request.GetParameters(), request.GetFileParameters());
            return TopUtils.ParseResponse<T>(body);
        }
    }
}
