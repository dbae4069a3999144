// Stand-in for suning_api_sdk.BizRequest.CustomTransactionRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using suning_api_sdk.BizResponse.CustomTransactionResponse;

namespace suning_api_sdk.BizRequest.CustomTransactionRequest
{
    public class OrderGetRequest : SuningRequest<OrderGetResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.order.get";
        }

        public override string GetBizName()
        {
            return "getOrder";
        }

        public string orderCode { get; set; }
    }

    public class OrdercodeQueryRequest : SuningRequest<OrdercodeQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.ordercode.query";
        }

        public override string GetBizName()
        {
            return "queryOrdercode";
        }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string orderStatus { get; set; }
    }

    public class OrdQueryRequest : SuningRequest<OrdQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.ord.query";
        }

        public override string GetBizName()
        {
            return "queryOrd";
        }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string orderLineStatus { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class OrderQueryRequest : SuningRequest<OrderQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.order.query";
        }

        public override string GetBizName()
        {
            return "queryOrder";
        }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string orderStatus { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class OrderdeliveryAddRequest : SuningRequest<OrderdeliveryAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.orderdelivery.add";
        }

        public override string GetBizName()
        {
            return "addOrderdelivery";
        }

        public string orderCode { get; set; }

        public string expressNo { get; set; }

        public string expressCompanyCode { get; set; }

        public string deliveryTime { get; set; }
    }
}
