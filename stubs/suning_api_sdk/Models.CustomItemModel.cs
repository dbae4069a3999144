// Stand-in for suning_api_sdk.Models.CustomItemModel of Suning's open-platform SDK: the records that
// its requests carry and its answers hold, with the fields their callers use.

namespace suning_api_sdk.Models.CustomItemModel
{
    public class ModuleTempletGetModuleRes
    {
        public string moduleId { get; set; }

        public string moduleName { get; set; }
    }

    public class ProductQuery
    {
    }

    public class ItemQuery
    {
    }

    public class ItemSaleParams
    {
    }

    public class ItemparametersQuery
    {
    }

    public class CategoryQuery
    {
        public string categoryCode { get; set; }

        public string descPath { get; set; }
    }
}
