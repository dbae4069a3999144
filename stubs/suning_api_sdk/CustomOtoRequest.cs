// Stand-in for suning_api_sdk.BizRequest.CustomOtoRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using System.Collections.Generic;
using suning_api_sdk.BizResponse.CustomOtoResponse;
using suning_api_sdk.Models.CustomOtoModel;

namespace suning_api_sdk.BizRequest.CustomOtoRequest
{
    public class FactoryinventoryModifyRequest : SuningRequest<FactoryinventoryModifyResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.oto.factoryinventory.modify";
        }

        public override string GetBizName()
        {
            return "modifyFactoryinventory";
        }

        public string invType { get; set; }

        public List<FactoryinventoryModifyCommodityListReq> commodityList { get; set; }
    }

    public class FactoryinventoryQueryRequest : SuningRequest<FactoryinventoryQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.oto.factoryinventory.query";
        }

        public override string GetBizName()
        {
            return "queryFactoryinventory";
        }

        public string warehouseCode { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }
}
