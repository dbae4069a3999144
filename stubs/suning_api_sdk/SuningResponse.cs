// Stand-in for suning_api_sdk.BizResponse's base response and suning_api_sdk.Models
// (ResponseHead, ResponseError) of Suning's open-platform SDK: the paging head and the error of
// an answer.
using Newtonsoft.Json;
using suning_api_sdk.Models;

namespace suning_api_sdk.BizResponse
{
    public abstract class SuningResponse
    {
        [JsonIgnore]
        public ResponseHead respHead { get; set; }

        [JsonIgnore]
        public ResponseError respError { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}

namespace suning_api_sdk.Models
{
    public class ResponseHead
    {
        public int pageTotal { get; set; }
    }

    public class ResponseError
    {
        public ResponseError(string error_code, string error_msg)
        {
            this.error_code = error_code;
            this.error_msg = error_msg;
        }

        public string error_code { get; private set; }

        public string error_msg { get; private set; }
    }
}
