// Stand-in for suning_api_sdk.BizResponse.CustomSelfmarketResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.
using System.Collections.Generic;
using suning_api_sdk.Models.CustomSelfmarketModel;

namespace suning_api_sdk.BizResponse.CustomSelfmarketResponse
{
    public class OrdQueryResponse : SuningResponse
    {
        public List<QueryOrd> queryOrd { get; set; }
    }

    public class OrdercodeQueryResponse : SuningResponse
    {
        public List<QueryOrdercode> queryOrdercode { get; set; }
    }

    public class OrderGetResponse : SuningResponse
    {
        public string status { get; set; }

        public string address { get; set; }

        public string cityName { get; set; }

        public string customerName { get; set; }

        public string districtName { get; set; }

        public string invoiceHead { get; set; }

        public string mobilePhone { get; set; }

        public string phoneNum { get; set; }

        public string provinceName { get; set; }

        public string saleTime { get; set; }

        public string userName { get; set; }

        public string zipCode { get; set; }

        public List<OrderGetDetails> orderDetails { get; set; }
    }

    public class ElectronicsheetAddResponse : SuningResponse
    {
    }

    public class OrderDeliverModifyResponse : SuningResponse
    {
        public string result { get; set; }
    }

    public class RejectedQueryResponse : SuningResponse
    {
        public List<QueryRejected> queryRejected { get; set; }
    }
}
