// Stand-in for suning_api_sdk.Models.CustomTransactionModel of Suning's open-platform SDK: the records that
// its requests carry and its answers hold, with the fields their callers use.

namespace suning_api_sdk.Models.CustomTransactionModel
{
    public class OrderQuery
    {
    }

    public class OrderGetDetail
    {
        public string itemCode { get; set; }

        public string productCode { get; set; }

        public string orderLineNumber { get; set; }

        public string productName { get; set; }

        public string saleNum { get; set; }

        public string payAmount { get; set; }

        public string coupontotalMoney { get; set; }

        public string vouchertotalMoney { get; set; }

        public string transportFee { get; set; }
    }
}
