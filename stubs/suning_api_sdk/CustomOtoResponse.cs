// Stand-in for suning_api_sdk.BizResponse.CustomOtoResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.
using System.Collections.Generic;
using suning_api_sdk.Models.CustomOtoModel;

namespace suning_api_sdk.BizResponse.CustomOtoResponse
{
    public class FactoryinventoryModifyResponse : SuningResponse
    {
    }

    public class FactoryinventoryQueryResponse : SuningResponse
    {
        public List<QueryFactoryinventory> queryFactoryinventory { get; set; }
    }
}
