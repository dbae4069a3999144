// Stand-in for suning_api_sdk.BizRequest.CustomFactoryorderRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using suning_api_sdk.BizResponse.CustomFactoryorderResponse;

namespace suning_api_sdk.BizRequest.CustomFactoryorderRequest
{
    public class OrderAddRequest : SuningRequest<OrderAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.factoryorder.order.add";
        }

        public override string GetBizName()
        {
            return "addOrder";
        }

        public string orderItemIds { get; set; }

        public string supplierCode { get; set; }
    }
}
