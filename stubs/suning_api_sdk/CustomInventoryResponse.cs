// Stand-in for suning_api_sdk.BizResponse.CustomInventoryResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.

namespace suning_api_sdk.BizResponse.CustomInventoryResponse
{
    public class InventoryGetResponse : SuningResponse
    {
    }

    public class InventoryModifyResponse : SuningResponse
    {
        public string result { get; set; }
    }

    public class ParallelinventoryGetResponse : SuningResponse
    {
    }

    public class ParallelinventoryModifyResponse : SuningResponse
    {
    }
}
