// Stand-in for suning_api_sdk.Models.CustomSelfmarketModel of Suning's open-platform SDK: the records that
// its requests carry and its answers hold, with the fields their callers use.

namespace suning_api_sdk.Models.CustomSelfmarketModel
{
    public class QueryOrd
    {
    }

    public class QueryOrdercode
    {
        public string orderCode { get; set; }
    }

    public class QueryRejected
    {
    }

    public class OrderGetDetails
    {
        public string supplierCmmdtyCode { get; set; }

        public string productCode { get; set; }

        public string orderItemId { get; set; }

        public string productName { get; set; }

        public string saleQty { get; set; }

        public string totalAmount { get; set; }

        public string couponTotalMoney { get; set; }
    }
}
