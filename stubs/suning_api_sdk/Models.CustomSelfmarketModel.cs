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

    // A return order: SuningOSAPI.GetRefundTradeList takes its fields over by name into SNRefundOrder.
    public class QueryRejected
    {
        public string cmmdtyCode { get; set; }

        public string customerName { get; set; }

        public string supplierCmmdtyCode { get; set; }

        public string refundFee { get; set; }

        public string status { get; set; }

        public string workorOrdernum { get; set; }

        public string applyTime { get; set; }

        public string omsCreateTime { get; set; }

        public string custMobPhone { get; set; }

        public string cmmdtyName { get; set; }

        public string price { get; set; }

        public string omsOrderItemNo { get; set; }

        public string saleQty { get; set; }

        public string modifyTime { get; set; }

        public string returnReason { get; set; }

        public string dealStatus { get; set; }

        public string returnDesc { get; set; }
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
