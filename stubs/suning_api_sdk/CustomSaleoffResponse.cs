// Stand-in for suning_api_sdk.BizResponse.CustomSaleoffResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.
using System.Collections.Generic;
using suning_api_sdk.Models.CustomSaleoffModel;

namespace suning_api_sdk.BizResponse.CustomSaleoffResponse
{
    public class ItemAddResponse : SuningResponse
    {
        public string applyCode { get; set; }
    }

    public class MylibaryQueryResponse : SuningResponse
    {
        public List<QueryMylibary> queryMylibary { get; set; }
    }

    public class MylibarybatchQueryResponse : SuningResponse
    {
        public List<QueryMylibarybatch> queryMylibarybatch { get; set; }
    }

    public class CmmdtyinfoModifyResponse : SuningResponse
    {
    }
}
