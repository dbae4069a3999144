// Stand-in for suning_api_sdk.BizResponse.CustomItemResponse of Suning's open-platform SDK: the
// response types of these APIs, with the fields their callers read.
using System.Collections.Generic;
using suning_api_sdk.Models.CustomItemModel;

namespace suning_api_sdk.BizResponse.CustomItemResponse
{
    public class ProductQueryResponse : SuningResponse
    {
        public List<ProductQuery> product { get; set; }
    }

    public class ProductGetResponse : SuningResponse
    {
    }

    public class ProductdetailQueryResponse : SuningResponse
    {
    }

    public class ItemQueryResponse : SuningResponse
    {
        public List<ItemQuery> item { get; set; }
    }

    public class ItemGetResponse : SuningResponse
    {
    }

    public class ItemcontentsQueryResponse : SuningResponse
    {
    }

    public class ItemcontentsAddResponse : SuningResponse
    {
    }

    public class ItemsaleQueryResponse : SuningResponse
    {
        public List<ItemSaleParams> itemSale { get; set; }
    }

    public class NewbrandQueryResponse : SuningResponse
    {
    }

    public class ModuleTempletGetResponse : SuningResponse
    {
        public List<ModuleTempletGetModuleRes> module { get; set; }
    }

    public class ItemparametersQueryResponse : SuningResponse
    {
        public List<ItemparametersQuery> itemParameters { get; set; }
    }

    public class CategoryQueryResponse : SuningResponse
    {
        public List<CategoryQuery> category { get; set; }
    }

    public class ItemAddResponse : SuningResponse
    {
    }
}
