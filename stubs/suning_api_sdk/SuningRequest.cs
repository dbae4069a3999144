// Stand-in for suning_api_sdk.BizRequest's base request of Suning's open-platform SDK: the API
// method, the business node's name, and the request's own fields as the JSON body.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using suning_api_sdk.BizResponse;

namespace suning_api_sdk.BizRequest
{
    public abstract class SuningRequest<T> where T : SuningResponse
    {
        public abstract string GetAppMethod();

        public abstract string GetBizName();

        internal virtual byte[] GetFileData()
        {
            return new byte[0];
        }

        internal virtual string GetFileName()
        {
            return string.Empty;
        }

        /// <summary>
        /// {"sn_request":{"sn_body":{<biz name>:{the fields that are set}}}}
        /// </summary>
        public string ToJson()
        {
            JsonSerializer serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            JObject fields = JObject.FromObject(this, serializer);
            JObject body = new JObject(new JProperty(GetBizName(), fields));
            JObject request = new JObject(new JProperty("sn_request", new JObject(new JProperty("sn_body", body))));
            return request.ToString(Formatting.None);
        }
    }
}
