// Stand-in for suning_api_sdk.BizRequest.CustomInventoryRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using suning_api_sdk.BizResponse.CustomInventoryResponse;

namespace suning_api_sdk.BizRequest.CustomInventoryRequest
{
    public class InventoryGetRequest : SuningRequest<InventoryGetResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.inventory.get";
        }

        public override string GetBizName()
        {
            return "getInventory";
        }

        public string productCode { get; set; }

        public string itemCode { get; set; }
    }

    public class InventoryModifyRequest : SuningRequest<InventoryModifyResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.inventory.modify";
        }

        public override string GetBizName()
        {
            return "modifyInventory";
        }

        public string productCode { get; set; }

        public string itemCode { get; set; }

        public string invAddrId { get; set; }

        public string destInvNum { get; set; }

        public string invType { get; set; }
    }

    public class ParallelinventoryGetRequest : SuningRequest<ParallelinventoryGetResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.parallelinventory.get";
        }

        public override string GetBizName()
        {
            return "getParallelinventory";
        }

        public string invCode { get; set; }

        public string productCode { get; set; }

        public string itemCode { get; set; }
    }

    public class ParallelinventoryModifyRequest : SuningRequest<ParallelinventoryModifyResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.parallelinventory.modify";
        }

        public override string GetBizName()
        {
            return "modifyParallelinventory";
        }

        public string invCode { get; set; }

        public string productCode { get; set; }

        public string itemCode { get; set; }

        public string destInvNum { get; set; }
    }
}
