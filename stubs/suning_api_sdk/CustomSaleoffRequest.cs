// Stand-in for suning_api_sdk.BizRequest.CustomSaleoffRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using System.Collections.Generic;
using suning_api_sdk.BizResponse.CustomSaleoffResponse;
using suning_api_sdk.Models.CustomSaleoffModel;

namespace suning_api_sdk.BizRequest.CustomSaleoffRequest
{
    public class ItemAddRequest : SuningRequest<ItemAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.saleoff.item.add";
        }

        public override string GetBizName()
        {
            return "addItem";
        }

        public string categoryCode { get; set; }

        public string brandCode { get; set; }

        public string cmTitle { get; set; }

        public string sellPoint { get; set; }

        public string price { get; set; }

        public string productName { get; set; }

        public string introduction { get; set; }

        public string itemCode { get; set; }

        public string supplierImg1Url { get; set; }

        public string supplierImg2Url { get; set; }

        public string supplierImg3Url { get; set; }

        public string supplierImg4Url { get; set; }

        public string supplierImg5Url { get; set; }

        public string barpic { get; set; }

        public string ltpic { get; set; }

        public List<ItemAddDetailModuleReq> detailModule { get; set; }

        public List<ItemAddChildItemReq> childItem { get; set; }

        public List<ItemAddParsReq> pars { get; set; }

        public List<ItemAddPackingListReq> packingList { get; set; }
    }

    public class MylibaryQueryRequest : SuningRequest<MylibaryQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.saleoff.mylibary.query";
        }

        public override string GetBizName()
        {
            return "queryMylibary";
        }

        public string itemCode { get; set; }

        public string productName { get; set; }

        public string cmTitle { get; set; }

        public string productCode { get; set; }
    }

    public class MylibarybatchQueryRequest : SuningRequest<MylibarybatchQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.saleoff.mylibarybatch.query";
        }

        public override string GetBizName()
        {
            return "queryMylibarybatch";
        }

        public string brandCode { get; set; }

        public string categoryCode { get; set; }

        public string endTime { get; set; }

        public string startTime { get; set; }

        public string status { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class CmmdtyinfoModifyRequest : SuningRequest<CmmdtyinfoModifyResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.saleoff.cmmdtyinfo.modify";
        }

        public override string GetBizName()
        {
            return "modifyCmmdtyinfo";
        }

        public string cmTitle { get; set; }

        public string sellPoint { get; set; }

        public string introduction { get; set; }

        public string itemCode { get; set; }

        public string productCode { get; set; }

        public string supplierImgAUrl { get; set; }

        public string supplierImgBUrl { get; set; }

        public string supplierImgCUrl { get; set; }

        public string supplierImgDUrl { get; set; }

        public string supplierImgEUrl { get; set; }

        public string ltpic { get; set; }

        public List<CmmdtyinfoModifyDetailModuleReq> detailModule { get; set; }

        public List<CmmdtyinfoModifyChildItemReq> childItem { get; set; }

        public List<CmmdtyinfoModifyPackingListReq> packingList { get; set; }
    }
}
