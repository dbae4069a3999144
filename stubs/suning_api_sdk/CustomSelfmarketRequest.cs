// Stand-in for suning_api_sdk.BizRequest.CustomSelfmarketRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using suning_api_sdk.BizResponse.CustomSelfmarketResponse;

namespace suning_api_sdk.BizRequest.CustomSelfmarketRequest
{
    public class OrdQueryRequest : SuningRequest<OrdQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.selfmarket.ord.query";
        }

        public override string GetBizName()
        {
            return "queryOrd";
        }

        public string orderItemStatus { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string supplierCode { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class OrdercodeQueryRequest : SuningRequest<OrdercodeQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.selfmarket.ordercode.query";
        }

        public override string GetBizName()
        {
            return "queryOrdercode";
        }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string orderStatus { get; set; }

        public string supplierCode { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class OrderGetRequest : SuningRequest<OrderGetResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.selfmarket.order.get";
        }

        public override string GetBizName()
        {
            return "getOrder";
        }

        public string orderCode { get; set; }

        public string supplierCode { get; set; }
    }

    public class ElectronicsheetAddRequest : SuningRequest<ElectronicsheetAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.selfmarket.electronicsheet.add";
        }

        public override string GetBizName()
        {
            return "addElectronicsheet";
        }

        public string orderItemNo { get; set; }

        public string supplierCode { get; set; }
    }

    public class OrderDeliverModifyRequest : SuningRequest<OrderDeliverModifyResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.selfmarket.orderdeliver.modify";
        }

        public override string GetBizName()
        {
            return "modifyOrderDeliver";
        }

        public string orderItemId { get; set; }

        public string expressNo { get; set; }

        public string expressCompCode { get; set; }

        public string supplierCode { get; set; }
    }

    public class RejectedQueryRequest : SuningRequest<RejectedQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.selfmarket.rejected.query";
        }

        public override string GetBizName()
        {
            return "queryRejected";
        }

        public string beginTime { get; set; }

        public string dealStatus { get; set; }

        public string endTime { get; set; }

        public string supplierCode { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }
}
