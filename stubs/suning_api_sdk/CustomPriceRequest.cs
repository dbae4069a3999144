// Stand-in for suning_api_sdk.BizRequest.CustomPriceRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using suning_api_sdk.BizResponse.CustomPriceResponse;

namespace suning_api_sdk.BizRequest.CustomPriceRequest
{
    public class PriceUpdateRequest : SuningRequest<PriceUpdateResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.price.update";
        }

        public override string GetBizName()
        {
            return "updatePrice";
        }

        public string productCode { get; set; }

        public string price { get; set; }
    }
}
