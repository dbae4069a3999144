// Stand-in for suning_api_sdk.BizResponse.CustomTransactionResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.
using System.Collections.Generic;
using suning_api_sdk.Models.CustomTransactionModel;

namespace suning_api_sdk.BizResponse.CustomTransactionResponse
{
    public class OrderGetResponse : SuningResponse
    {
        public string customerName { get; set; }

        public string userName { get; set; }

        public string invoiceHead { get; set; }

        public string provinceName { get; set; }

        public string cityName { get; set; }

        public string districtName { get; set; }

        public string cityCode { get; set; }

        public string customerAddress { get; set; }

        public string districtCode { get; set; }

        public string mobNum { get; set; }

        public string orderSaleTime { get; set; }

        public string provinceCode { get; set; }

        public List<OrderGetDetail> orderDetail { get; set; }
    }

    public class OrdercodeQueryResponse : SuningResponse
    {
        public List<string> orderCode { get; set; }
    }

    public class OrdQueryResponse : SuningResponse
    {
        public List<OrderQuery> orderQuery { get; set; }
    }

    public class OrderQueryResponse : SuningResponse
    {
        public List<OrderQuery> orderQuery { get; set; }
    }

    public class OrderdeliveryAddResponse : SuningResponse
    {
    }
}
