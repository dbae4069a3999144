// Stand-in for suning_api_sdk.BizRequest.CustomItemRequest of Suning's open-platform SDK: the
// request types of these APIs, with the fields their callers set.
using suning_api_sdk.BizResponse.CustomItemResponse;

namespace suning_api_sdk.BizRequest.CustomItemRequest
{
    public class ProductQueryRequest : SuningRequest<ProductQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.product.query";
        }

        public override string GetBizName()
        {
            return "queryProduct";
        }

        public string brandCode { get; set; }

        public string categoryCode { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class ProductGetRequest : SuningRequest<ProductGetResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.product.get";
        }

        public override string GetBizName()
        {
            return "getProduct";
        }

        public string productCode { get; set; }
    }

    public class ProductdetailQueryRequest : SuningRequest<ProductdetailQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.productdetail.query";
        }

        public override string GetBizName()
        {
            return "queryProductdetail";
        }

        public string productCode { get; set; }
    }

    public class ItemQueryRequest : SuningRequest<ItemQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.item.query";
        }

        public override string GetBizName()
        {
            return "queryItem";
        }

        public string categoryCode { get; set; }

        public string brandCode { get; set; }

        public string status { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class ItemGetRequest : SuningRequest<ItemGetResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.item.get";
        }

        public override string GetBizName()
        {
            return "getItem";
        }

        public string productCode { get; set; }

        public string productName { get; set; }

        public string itemCode { get; set; }

        public string cmTitle { get; set; }
    }

    public class ItemcontentsQueryRequest : SuningRequest<ItemcontentsQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.itemcontents.query";
        }

        public override string GetBizName()
        {
            return "queryItemcontents";
        }

        public string productCode { get; set; }
    }

    public class ItemcontentsAddRequest : SuningRequest<ItemcontentsAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.itemcontents.add";
        }

        public override string GetBizName()
        {
            return "addItemcontents";
        }

        public string sellPoint { get; set; }

        public string freightTemplateId { get; set; }

        public string introduction { get; set; }

        public string afterSaleServiceDec { get; set; }

        public string saleSet { get; set; }

        public string saleDate { get; set; }

        public string productCode { get; set; }

        public string itemCode { get; set; }

        public string price { get; set; }

        public string invQty { get; set; }

        public string alertQty { get; set; }

        public string assortCode { get; set; }

        public string sourceCountry { get; set; }

        public string cmTitle { get; set; }

        public string supplierImg1Url { get; set; }

        public string supplierImg2Url { get; set; }

        public string supplierImg3Url { get; set; }

        public string supplierImg4Url { get; set; }

        public string supplierImg5Url { get; set; }
    }

    public class ItemsaleQueryRequest : SuningRequest<ItemsaleQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.itemsale.query";
        }

        public override string GetBizName()
        {
            return "queryItemsale";
        }

        public string saleStatus { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class NewbrandQueryRequest : SuningRequest<NewbrandQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.newbrand.query";
        }

        public override string GetBizName()
        {
            return "queryNewbrand";
        }

        public string brandCode { get; set; }

        public string brandName { get; set; }

        public string categoryCode { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class ModuleTempletGetRequest : SuningRequest<ModuleTempletGetResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.moduletemplet.get";
        }

        public override string GetBizName()
        {
            return "getModuleTemplet";
        }

        public string categoryCode { get; set; }
    }

    public class ItemparametersQueryRequest : SuningRequest<ItemparametersQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.itemparameters.query";
        }

        public override string GetBizName()
        {
            return "queryItemparameters";
        }

        public string categoryCode { get; set; }

        public string targetChannel { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class CategoryQueryRequest : SuningRequest<CategoryQueryResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.category.query";
        }

        public override string GetBizName()
        {
            return "queryCategory";
        }

        public string categoryName { get; set; }

        public int pageNo { get; set; }

        public int pageSize { get; set; }
    }

    public class ItemAddRequest : SuningRequest<ItemAddResponse>
    {
        public override string GetAppMethod()
        {
            return "suning.custom.item.add";
        }

        public override string GetBizName()
        {
            return "addItem";
        }

        public string categoryCode { get; set; }

        public string brandCode { get; set; }

        public string productName { get; set; }

        public string sellPoint { get; set; }

        public string freightTemplateId { get; set; }

        public string itemCode { get; set; }

        public string price { get; set; }

        public string invQty { get; set; }

        public string alertQty { get; set; }

        public string introduction { get; set; }

        public string afterSaleServiceDec { get; set; }

        public string saleSet { get; set; }

        public string saleDate { get; set; }

        public string assortCode { get; set; }

        public string sourceCountry { get; set; }

        public string supplierImg1Url { get; set; }

        public string supplierImg2Url { get; set; }

        public string supplierImg3Url { get; set; }

        public string supplierImg4Url { get; set; }

        public string supplierImg5Url { get; set; }

        public string cmTitle { get; set; }

        public string barpic { get; set; }
    }
}
