// Stand-in for suning_api_sdk.BizResponse.CustomPriceResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.

namespace suning_api_sdk.BizResponse.CustomPriceResponse
{
    public class PriceUpdateResponse : SuningResponse
    {
        public string result { get; set; }
    }
}
