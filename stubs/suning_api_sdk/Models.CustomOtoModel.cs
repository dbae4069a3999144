// Stand-in for suning_api_sdk.Models.CustomOtoModel of Suning's open-platform SDK: the records that
// its requests carry and its answers hold, with the fields their callers use.

namespace suning_api_sdk.Models.CustomOtoModel
{
    public class QueryFactoryinventory
    {
        public string commodityCode { get; set; }

        public string commodityName { get; set; }

        public string imsInventory { get; set; }

        public string inventoryDate { get; set; }

        public string supplierCommodity { get; set; }

        public string tmpLockQty { get; set; }
    }

    public class FactoryinventoryModifyCommodityListReq
    {
        public string warehouseCode { get; set; }

        public string inventory { get; set; }

        public string supplierCommodity { get; set; }
    }
}
