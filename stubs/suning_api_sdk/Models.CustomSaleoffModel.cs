// Stand-in for suning_api_sdk.Models.CustomSaleoffModel of Suning's open-platform SDK: the records that
// its requests carry and its answers hold, with the fields their callers use.
using System.Collections.Generic;

namespace suning_api_sdk.Models.CustomSaleoffModel
{
    public class QueryMylibary
    {
        public string itemCode { get; set; }

        public string productCode { get; set; }

        public List<QueryMylibaryChildItem> childItem { get; set; }
    }

    public class QueryMylibaryChildItem
    {
        public string itemCode { get; set; }

        public string productCode { get; set; }
    }

    public class QueryMylibarybatch
    {
        public string itemCode { get; set; }

        public string productCode { get; set; }

        public string status { get; set; }
    }

    public class ItemAddChildItemReq
    {
        public string itemCodeX { get; set; }

        public string supplierImgAUrl { get; set; }

        public string barpicX { get; set; }

        public string barcode { get; set; }

        public string priceX { get; set; }

        public List<ItemAddParsXReq> parsX { get; set; }
    }

    public class ItemAddDetailModuleReq
    {
        public string moduleId { get; set; }

        public string moduleName { get; set; }

        public string num { get; set; }

        public string type { get; set; }

        public string content { get; set; }
    }

    public class ItemAddPackingListReq
    {
        public string packingListName { get; set; }

        public string packingListQty { get; set; }
    }

    public class ItemAddParsReq
    {
        public string parCode { get; set; }

        public string parValue { get; set; }
    }

    public class ItemAddParsXReq
    {
        public string parCodeX { get; set; }

        public string parValueX { get; set; }
    }

    public class CmmdtyinfoModifyChildItemReq
    {
    }

    public class CmmdtyinfoModifyDetailModuleReq
    {
        public string moduleId { get; set; }

        public string moduleName { get; set; }

        public string num { get; set; }

        public string type { get; set; }

        public string content { get; set; }
    }

    public class CmmdtyinfoModifyPackingListReq
    {
        public string packingListName { get; set; }

        public string packingListQty { get; set; }
    }
}
