#pragma warning disable 1591

namespace UnionMallSync.tmallsync {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="tmallsync.ISyncService")]
    public interface ISyncService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/DoWork", ReplyAction="http://tempuri.org/ISyncService/DoWorkResponse")]
        void DoWork();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetOrderDetails", ReplyAction="http://tempuri.org/ISyncService/GetOrderDetailsResponse")]
        UnionMallSync.tmallsync.GetOrderDetailResponse[] GetOrderDetails(string parameters, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetOrderDetail", ReplyAction="http://tempuri.org/ISyncService/GetOrderDetailResponse")]
        UnionMallSync.tmallsync.GetOrderDetailResponse GetOrderDetail(string parameter, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetProcessOrders", ReplyAction="http://tempuri.org/ISyncService/GetProcessOrdersResponse")]
        UnionMallSync.tmallsync.GetProcessOrdersResponse[] GetProcessOrders(UnionMallSync.tmallsync.Trade_Status tradeStat, int total, int type, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetProcessOrdersII", ReplyAction="http://tempuri.org/ISyncService/GetProcessOrdersIIResponse")]
        UnionMallSync.tmallsync.GetProcessOrdersResponse[] GetProcessOrdersII(UnionMallSync.tmallsync.Trade_Status tradeStat, int total, int type, int pickQty, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SaveProcessOrder", ReplyAction="http://tempuri.org/ISyncService/SaveProcessOrderResponse")]
        UnionMallSync.tmallsync.GetSaveResponse SaveProcessOrder(long tid, string eid, string estatus, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GenProcessOrderOrderQty", ReplyAction="http://tempuri.org/ISyncService/GenProcessOrderOrderQtyResponse")]
        UnionMallSync.tmallsync.GetSaveResponse GenProcessOrderOrderQty(UnionMallSync.tmallsync.Trade_Status tradeStat, int total, int type, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetItems", ReplyAction="http://tempuri.org/ISyncService/GetItemsResponse")]
        UnionMallSync.tmallsync.GetItemsResponse GetItems(UnionMallSync.tmallsync.Approve_Status aStatus, int page, int pageSize, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetItem", ReplyAction="http://tempuri.org/ISyncService/GetItemResponse")]
        UnionMallSync.tmallsync.GetItemResponse GetItem(long numiid, string nick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetRefunds", ReplyAction="http://tempuri.org/ISyncService/GetRefundsResponse")]
        UnionMallSync.tmallsync.GetRefundsResponse GetRefunds(UnionMallSync.tmallsync.Refund_Status rStatus, System.DateTime beginTime, System.DateTime endTime, int page, int pageSize, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/GetTrades", ReplyAction="http://tempuri.org/ISyncService/GetTradesResponse")]
        UnionMallSync.tmallsync.Trade_FullinfosGetResponse GetTrades(UnionMallSync.tmallsync.Trade_Status status, System.DateTime beginTime, System.DateTime endTime, int page, int pageSize, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSchemaUpdateExecute", ReplyAction="http://tempuri.org/ISyncService/TmallItemSchemaUpdateExecuteResponse")]
        Top.Api.Response.TmallItemSchemaUpdateResponse TmallItemSchemaUpdateExecute(Top.Api.Request.TmallItemSchemaUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSchemaAddExecute", ReplyAction="http://tempuri.org/ISyncService/TmallItemSchemaAddExecuteResponse")]
        Top.Api.Response.TmallItemSchemaAddResponse TmallItemSchemaAddExecute(Top.Api.Request.TmallItemSchemaAddRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemAddSchemaGet", ReplyAction="http://tempuri.org/ISyncService/TmallItemAddSchemaGetResponse")]
        Top.Api.Response.TmallItemAddSchemaGetResponse TmallItemAddSchemaGet(Top.Api.Request.TmallItemAddSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemIncrementUpdateSchemaGet", ReplyAction="http://tempuri.org/ISyncService/TmallItemIncrementUpdateSchemaGetResponse")]
        Top.Api.Response.TmallItemIncrementUpdateSchemaGetResponse TmallItemIncrementUpdateSchemaGet(Top.Api.Request.TmallItemIncrementUpdateSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSchemaIncrementUpdate", ReplyAction="http://tempuri.org/ISyncService/TmallItemSchemaIncrementUpdateResponse")]
        Top.Api.Response.TmallItemSchemaIncrementUpdateResponse TmallItemSchemaIncrementUpdate(Top.Api.Request.TmallItemSchemaIncrementUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemUpdateSchemaGet", ReplyAction="http://tempuri.org/ISyncService/TmallItemUpdateSchemaGetResponse")]
        Top.Api.Response.TmallItemUpdateSchemaGetResponse TmallItemUpdateSchemaGet(Top.Api.Request.TmallItemUpdateSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallProductAddSchemaGet", ReplyAction="http://tempuri.org/ISyncService/TmallProductAddSchemaGetResponse")]
        Top.Api.Response.TmallProductAddSchemaGetResponse TmallProductAddSchemaGet(Top.Api.Request.TmallProductAddSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallProductMatchSchemaGet", ReplyAction="http://tempuri.org/ISyncService/TmallProductMatchSchemaGetResponse")]
        Top.Api.Response.TmallProductMatchSchemaGetResponse TmallProductMatchSchemaGet(Top.Api.Request.TmallProductMatchSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallProductSchemaAddExecute", ReplyAction="http://tempuri.org/ISyncService/TmallProductSchemaAddExecuteResponse")]
        Top.Api.Response.TmallProductSchemaAddResponse TmallProductSchemaAddExecute(Top.Api.Request.TmallProductSchemaAddRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallProductSchemaGet", ReplyAction="http://tempuri.org/ISyncService/TmallProductSchemaGetResponse")]
        Top.Api.Response.TmallProductSchemaGetResponse TmallProductSchemaGet(Top.Api.Request.TmallProductSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallProductSchemaMatchExecute", ReplyAction="http://tempuri.org/ISyncService/TmallProductSchemaMatchExecuteResponse")]
        Top.Api.Response.TmallProductSchemaMatchResponse TmallProductSchemaMatchExecute(Top.Api.Request.TmallProductSchemaMatchRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallProductSchemaUpdateExecute", ReplyAction="http://tempuri.org/ISyncService/TmallProductSchemaUpdateExecuteResponse")]
        Top.Api.Response.TmallProductSchemaUpdateResponse TmallProductSchemaUpdateExecute(Top.Api.Request.TmallProductSchemaUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallProductUpdateSchemaGet", ReplyAction="http://tempuri.org/ISyncService/TmallProductUpdateSchemaGetResponse")]
        Top.Api.Response.TmallProductUpdateSchemaGetResponse TmallProductUpdateSchemaGet(Top.Api.Request.TmallProductUpdateSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateCreate", ReplyAction="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateCreateResponse")]
        Top.Api.Response.TmallItemSizemappingTemplateCreateResponse TmallItemSizemappingTemplateCreate(Top.Api.Request.TmallItemSizemappingTemplateCreateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateDelete", ReplyAction="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateDeleteResponse")]
        Top.Api.Response.TmallItemSizemappingTemplateDeleteResponse TmallItemSizemappingTemplateDelete(Top.Api.Request.TmallItemSizemappingTemplateDeleteRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateGet", ReplyAction="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateGetResponse")]
        Top.Api.Response.TmallItemSizemappingTemplateGetResponse TmallItemSizemappingTemplateGet(Top.Api.Request.TmallItemSizemappingTemplateGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateUpdate", ReplyAction="http://tempuri.org/ISyncService/TmallItemSizemappingTemplateUpdateResponse")]
        Top.Api.Response.TmallItemSizemappingTemplateUpdateResponse TmallItemSizemappingTemplateUpdate(Top.Api.Request.TmallItemSizemappingTemplateUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TmallItemSizemappingTemplatesList", ReplyAction="http://tempuri.org/ISyncService/TmallItemSizemappingTemplatesListResponse")]
        Top.Api.Response.TmallItemSizemappingTemplatesListResponse TmallItemSizemappingTemplatesList(Top.Api.Request.TmallItemSizemappingTemplatesListRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SendGoods", ReplyAction="http://tempuri.org/ISyncService/SendGoodsResponse")]
        UnionMallSync.tmallsync.Logistics_OfflineSendResponse SendGoods(long tid, string logisticsID, string compayCode, string sellerNick, string url, string appKey, string appSecret, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SendGoods2", ReplyAction="http://tempuri.org/ISyncService/SendGoods2Response")]
        UnionMallSync.tmallsync.Logistics_OfflineSendResponse SendGoods2(long tid, string logisticsID, string compayCode, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SendGoodsTop", ReplyAction="http://tempuri.org/ISyncService/SendGoodsTopResponse")]
        Top.Api.Response.LogisticsOfflineSendResponse SendGoodsTop(Top.Api.Request.LogisticsOfflineSendRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ReSendGoods", ReplyAction="http://tempuri.org/ISyncService/ReSendGoodsResponse")]
        UnionMallSync.tmallsync.Logistics_OfflineSendResponse ReSendGoods(long tid, string logisticsID, string compayCode, string sellerNick, string url, string appKey, string appSecret, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ReSendGoods2", ReplyAction="http://tempuri.org/ISyncService/ReSendGoods2Response")]
        UnionMallSync.tmallsync.Logistics_OfflineSendResponse ReSendGoods2(long tid, string logisticsID, string compayCode, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TradeClose", ReplyAction="http://tempuri.org/ISyncService/TradeCloseResponse")]
        UnionMallSync.tmallsync.Trade_CloseResponse TradeClose(long tid, string closeReason, string sellerNick, string url, string appKey, string appSecret, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TradeClose2", ReplyAction="http://tempuri.org/ISyncService/TradeClose2Response")]
        UnionMallSync.tmallsync.Trade_CloseResponse TradeClose2(long tid, string closeReason, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemPropimgDeleteExecute", ReplyAction="http://tempuri.org/ISyncService/ItemPropimgDeleteExecuteResponse")]
        Top.Api.Response.ItemPropimgDeleteResponse ItemPropimgDeleteExecute(Top.Api.Request.ItemPropimgDeleteRequest request, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemPropimgDeleteExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemPropimgDeleteExecute2Response")]
        Top.Api.Response.ItemPropimgDeleteResponse ItemPropimgDeleteExecute2(Top.Api.Request.ItemPropimgDeleteRequest request, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateExecute", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateExecuteResponse")]
        Top.Api.Response.ItemUpdateResponse ItemUpdateExecute(long numIID_Must, string title, string price, string SkuQuantities, string SkuPrices, string SkuProperties, string SkuOuterIds, string Props, string InputStr, string InputPids, string PropertyAlias, string ChangeProp, string desc, string HasDiscount, string is_offline, UnionMallSync.tmallsync.Freight_Payer freight_payer, UnionMallSync.tmallsync.Approve_Status approve_status, long postage_id, string sell_point, string desc_modules, string barcode, string sku_barcode, long sub_stock, string has_warranty, string has_invoice, long valid_thru, string seller_cids, UnionMallSync.tmallsync.Stuff_Status stuff_status, string location_state, string location_city, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateExecute2Response")]
        Top.Api.Response.ItemUpdateResponse ItemUpdateExecute2(long numIID_Must, string title, string price, string SkuQuantities, string SkuPrices, string SkuProperties, string SkuOuterIds, string Props, string InputStr, string InputPids, string PropertyAlias, string ChangeProp, string desc, string HasDiscount, string is_offline, UnionMallSync.tmallsync.Freight_Payer freight_payer, UnionMallSync.tmallsync.Approve_Status approve_status, long postage_id, string sell_point, string desc_modules, string barcode, string sku_barcode, long sub_stock, string has_warranty, string has_invoice, long valid_thru, string seller_cids, UnionMallSync.tmallsync.Stuff_Status stuff_status, string location_state, string location_city, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateOldExecute", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateOldExecuteResponse")]
        Top.Api.Response.ItemUpdateResponse ItemUpdateOldExecute(long IID, string OutID, string Title, string price, string skuQutys, string skuPrices, string skuProps, string props, string inputstr, string inputpids, string propertyalias, string outids, string desc, string changeprops, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemAddExecute", ReplyAction="http://tempuri.org/ISyncService/ItemAddExecuteResponse")]
        Top.Api.Response.ItemAddResponse ItemAddExecute(long Quantity_must, string price_must, string type_must, UnionMallSync.tmallsync.Stuff_Status stuffStatus_must, string title_must, string desc_must, string locationState_must, string locationCity_must, long cid_must, UnionMallSync.tmallsync.Approve_Status approveStatus, string props, UnionMallSync.tmallsync.Freight_Payer freightPayer, long validThru, string hasInvoice, string hasWarranty, string hasShowCase, string sellerCids, string hasDiscount, long postageId, UnionMallSync.tmallsync.ImageItem i_must, long auctionPoint, string propertyAlias, string inputPids, string skuProperties, string skuQuantities, string skuPrices, string skuOuterIds, string outerId, long productId, string inputStr, string sellPromise, long subStock, string changeProp, string sellPoint, string descModules, string isOffline, string barcode, string skuBarcode, string sellerNick, string url, string appKey, string appSercet, string sessionKey, string hostname);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemAddExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemAddExecute2Response")]
        Top.Api.Response.ItemAddResponse ItemAddExecute2(long Quantity_must, string price_must, string type_must, UnionMallSync.tmallsync.Stuff_Status stuffStatus_must, string title_must, string desc_must, string locationState_must, string locationCity_must, long cid_must, UnionMallSync.tmallsync.Approve_Status approveStatus, string props, UnionMallSync.tmallsync.Freight_Payer freightPayer, long validThru, string hasInvoice, string hasWarranty, string hasShowCase, string sellerCids, string hasDiscount, long postageId, UnionMallSync.tmallsync.ImageItem i_must, long auctionPoint, string propertyAlias, string inputPids, string skuProperties, string skuQuantities, string skuPrices, string skuOuterIds, string outerId, long productId, string inputStr, string sellPromise, long subStock, string changeProp, string sellPoint, string descModules, string isOffline, string barcode, string skuBarcode, string sellerNick, string hostname);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemPropimgUploadExecute", ReplyAction="http://tempuri.org/ISyncService/ItemPropimgUploadExecuteResponse")]
        Top.Api.Response.ItemPropimgUploadResponse ItemPropimgUploadExecute(long numIID_Must, string properties_Must, UnionMallSync.tmallsync.ImageItem i_Must, long id, long position, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemPropimgUploadExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemPropimgUploadExecute2Response")]
        Top.Api.Response.ItemPropimgUploadResponse ItemPropimgUploadExecute2(long numIID_Must, string properties_Must, UnionMallSync.tmallsync.ImageItem i_Must, long id, long position, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemImgUploadExecute", ReplyAction="http://tempuri.org/ISyncService/ItemImgUploadExecuteResponse")]
        Top.Api.Response.ItemImgUploadResponse ItemImgUploadExecute(long numIID_Must, UnionMallSync.tmallsync.ImageItem i_Must, long position, bool isMajor, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemImgUploadExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemImgUploadExecute2Response")]
        Top.Api.Response.ItemImgUploadResponse ItemImgUploadExecute2(long numIID_Must, UnionMallSync.tmallsync.ImageItem i_Must, long position, bool isMajor, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuDeleteExecute", ReplyAction="http://tempuri.org/ISyncService/ItemSkuDeleteExecuteResponse")]
        Top.Api.Response.ItemSkuDeleteResponse ItemSkuDeleteExecute(Top.Api.Request.ItemSkuDeleteRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuDeleteExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemSkuDeleteExecute2Response")]
        Top.Api.Response.ItemSkuDeleteResponse ItemSkuDeleteExecute2(Top.Api.Request.ItemSkuDeleteRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuUpdateExecute", ReplyAction="http://tempuri.org/ISyncService/ItemSkuUpdateExecuteResponse")]
        Top.Api.Response.ItemSkuUpdateResponse ItemSkuUpdateExecute(Top.Api.Request.ItemSkuUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuUpdateExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemSkuUpdateExecute2Response")]
        Top.Api.Response.ItemSkuUpdateResponse ItemSkuUpdateExecute2(Top.Api.Request.ItemSkuUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateListingExecute", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateListingExecuteResponse")]
        Top.Api.Response.ItemUpdateListingResponse ItemUpdateListingExecute(Top.Api.Request.ItemUpdateListingRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateListingExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateListingExecute2Response")]
        Top.Api.Response.ItemUpdateListingResponse ItemUpdateListingExecute2(Top.Api.Request.ItemUpdateListingRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateDelistingExecute", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateDelistingExecuteResponse")]
        Top.Api.Response.ItemUpdateDelistingResponse ItemUpdateDelistingExecute(Top.Api.Request.ItemUpdateDelistingRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateDelistingExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateDelistingExecute2Response")]
        Top.Api.Response.ItemUpdateDelistingResponse ItemUpdateDelistingExecute2(Top.Api.Request.ItemUpdateDelistingRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemsCustomGetExecute", ReplyAction="http://tempuri.org/ISyncService/ItemsCustomGetExecuteResponse")]
        Top.Api.Response.ItemsCustomGetResponse ItemsCustomGetExecute(Top.Api.Request.ItemsCustomGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemsCustomGetExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemsCustomGetExecute2Response")]
        Top.Api.Response.ItemsCustomGetResponse ItemsCustomGetExecute2(Top.Api.Request.ItemsCustomGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuAddExecute", ReplyAction="http://tempuri.org/ISyncService/ItemSkuAddExecuteResponse")]
        Top.Api.Response.ItemSkuAddResponse ItemSkuAddExecute(Top.Api.Request.ItemSkuAddRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuAddExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemSkuAddExecute2Response")]
        Top.Api.Response.ItemSkuAddResponse ItemSkuAddExecute2(Top.Api.Request.ItemSkuAddRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemQuantityUpdateExecute", ReplyAction="http://tempuri.org/ISyncService/ItemQuantityUpdateExecuteResponse")]
        Top.Api.Response.ItemQuantityUpdateResponse ItemQuantityUpdateExecute(Top.Api.Request.ItemQuantityUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemQuantityUpdateExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemQuantityUpdateExecute2Response")]
        Top.Api.Response.ItemQuantityUpdateResponse ItemQuantityUpdateExecute2(Top.Api.Request.ItemQuantityUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemBarcodeUpdateExecute", ReplyAction="http://tempuri.org/ISyncService/ItemBarcodeUpdateExecuteResponse")]
        Top.Api.Response.ItemBarcodeUpdateResponse ItemBarcodeUpdateExecute(Top.Api.Request.ItemBarcodeUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemBarcodeUpdateExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemBarcodeUpdateExecute2Response")]
        Top.Api.Response.ItemBarcodeUpdateResponse ItemBarcodeUpdateExecute2(Top.Api.Request.ItemBarcodeUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemDeleteExecute", ReplyAction="http://tempuri.org/ISyncService/ItemDeleteExecuteResponse")]
        Top.Api.Response.ItemDeleteResponse ItemDeleteExecute(Top.Api.Request.ItemDeleteRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemDeleteExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemDeleteExecute2Response")]
        Top.Api.Response.ItemDeleteResponse ItemDeleteExecute2(Top.Api.Request.ItemDeleteRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SkusCustomGetExecute", ReplyAction="http://tempuri.org/ISyncService/SkusCustomGetExecuteResponse")]
        Top.Api.Response.SkusCustomGetResponse SkusCustomGetExecute(Top.Api.Request.SkusCustomGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SkusCustomGetExecute2", ReplyAction="http://tempuri.org/ISyncService/SkusCustomGetExecute2Response")]
        Top.Api.Response.SkusCustomGetResponse SkusCustomGetExecute2(Top.Api.Request.SkusCustomGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SkusQuantityUpdateExecute", ReplyAction="http://tempuri.org/ISyncService/SkusQuantityUpdateExecuteResponse")]
        Top.Api.Response.SkusQuantityUpdateResponse SkusQuantityUpdateExecute(Top.Api.Request.SkusQuantityUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/SkusQuantityUpdateExecute2", ReplyAction="http://tempuri.org/ISyncService/SkusQuantityUpdateExecute2Response")]
        Top.Api.Response.SkusQuantityUpdateResponse SkusQuantityUpdateExecute2(Top.Api.Request.SkusQuantityUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuGetExecute", ReplyAction="http://tempuri.org/ISyncService/ItemSkuGetExecuteResponse")]
        Top.Api.Response.ItemSkuGetResponse ItemSkuGetExecute(Top.Api.Request.ItemSkuGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkuGetExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemSkuGetExecute2Response")]
        Top.Api.Response.ItemSkuGetResponse ItemSkuGetExecute2(Top.Api.Request.ItemSkuGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureCategoryGetExecute", ReplyAction="http://tempuri.org/ISyncService/PictureCategoryGetExecuteResponse")]
        Top.Api.Response.PictureCategoryGetResponse PictureCategoryGetExecute(Top.Api.Request.PictureCategoryGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureCategoryGetExecute2", ReplyAction="http://tempuri.org/ISyncService/PictureCategoryGetExecute2Response")]
        Top.Api.Response.PictureCategoryGetResponse PictureCategoryGetExecute2(Top.Api.Request.PictureCategoryGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureUploadExecute", ReplyAction="http://tempuri.org/ISyncService/PictureUploadExecuteResponse")]
        Top.Api.Response.PictureUploadResponse PictureUploadExecute(long picutre_categoryID, UnionMallSync.tmallsync.ImageItem i_must, string imageInputTitle_Must, string title, string clientType, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureUploadExecute2", ReplyAction="http://tempuri.org/ISyncService/PictureUploadExecute2Response")]
        Top.Api.Response.PictureUploadResponse PictureUploadExecute2(long picutre_categoryID, UnionMallSync.tmallsync.ImageItem i_must, string imageInputTitle_Must, string title, string clientType, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureGetExecute", ReplyAction="http://tempuri.org/ISyncService/PictureGetExecuteResponse")]
        Top.Api.Response.PictureGetResponse PictureGetExecute(Top.Api.Request.PictureGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureGetExecute2", ReplyAction="http://tempuri.org/ISyncService/PictureGetExecute2Response")]
        Top.Api.Response.PictureGetResponse PictureGetExecute2(Top.Api.Request.PictureGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureReplaceExecute", ReplyAction="http://tempuri.org/ISyncService/PictureReplaceExecuteResponse")]
        Top.Api.Response.PictureReplaceResponse PictureReplaceExecute(long picture_id, UnionMallSync.tmallsync.ImageItem i_must, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PictureReplaceExecute2", ReplyAction="http://tempuri.org/ISyncService/PictureReplaceExecute2Response")]
        Top.Api.Response.PictureReplaceResponse PictureReplaceExecute2(long picture_id, UnionMallSync.tmallsync.ImageItem i_must, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemGetExecute", ReplyAction="http://tempuri.org/ISyncService/ItemGetExecuteResponse")]
        Top.Api.Response.ItemGetResponse ItemGetExecute(Top.Api.Request.ItemGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemGetExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemGetExecute2Response")]
        Top.Api.Response.ItemGetResponse ItemGetExecute2(Top.Api.Request.ItemGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSellerGetExecute", ReplyAction="http://tempuri.org/ISyncService/ItemSellerGetExecuteResponse")]
        Top.Api.Response.ItemSellerGetResponse ItemSellerGetExecute(Top.Api.Request.ItemSellerGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ProductAddExecute", ReplyAction="http://tempuri.org/ISyncService/ProductAddExecuteResponse")]
        Top.Api.Response.ProductAddResponse ProductAddExecute(long cid_must, UnionMallSync.tmallsync.ImageItem i_must, string outerID, string props, string binds, string saleProps, string customerProps, string price, string name, string desc, bool isMajor, string marketTime, string propertyAlias, string packingList, string extraInfo, string marketID, string sellPt, long templateID, string suiteItemsStr, bool isPubSuite, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ProductAddExecute2", ReplyAction="http://tempuri.org/ISyncService/ProductAddExecute2Response")]
        Top.Api.Response.ProductAddResponse ProductAddExecute2(long cid_must, UnionMallSync.tmallsync.ImageItem i_must, string outerID, string props, string binds, string saleProps, string customerProps, string price, string name, string desc, bool isMajor, string marketTime, string propertyAlias, string packingList, string extraInfo, string marketID, string sellPt, long templateID, string suiteItemsStr, bool isPubSuite, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemsOnsaleGetExecute", ReplyAction="http://tempuri.org/ISyncService/ItemsOnsaleGetExecuteResponse")]
        Top.Api.Response.ItemsOnsaleGetResponse ItemsOnsaleGetExecute(Top.Api.Request.ItemsOnsaleGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemsOnsaleGetExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemsOnsaleGetExecute2Response")]
        Top.Api.Response.ItemsOnsaleGetResponse ItemsOnsaleGetExecute2(Top.Api.Request.ItemsOnsaleGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemsInventoryGetExecute", ReplyAction="http://tempuri.org/ISyncService/ItemsInventoryGetExecuteResponse")]
        Top.Api.Response.ItemsInventoryGetResponse ItemsInventoryGetExecute(Top.Api.Request.ItemsInventoryGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemsInventoryGetExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemsInventoryGetExecute2Response")]
        Top.Api.Response.ItemsInventoryGetResponse ItemsInventoryGetExecute2(Top.Api.Request.ItemsInventoryGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkusGetExecute", ReplyAction="http://tempuri.org/ISyncService/ItemSkusGetExecuteResponse")]
        Top.Api.Response.ItemSkusGetResponse ItemSkusGetExecute(Top.Api.Request.ItemSkusGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSkusGetExecute2", ReplyAction="http://tempuri.org/ISyncService/ItemSkusGetExecute2Response")]
        Top.Api.Response.ItemSkusGetResponse ItemSkusGetExecute2(Top.Api.Request.ItemSkusGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PrictureDeleteExcute2", ReplyAction="http://tempuri.org/ISyncService/PrictureDeleteExcute2Response")]
        Top.Api.Response.PictureDeleteResponse PrictureDeleteExcute2(Top.Api.Request.PictureDeleteRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/PrictureDeleteExcute", ReplyAction="http://tempuri.org/ISyncService/PrictureDeleteExcuteResponse")]
        Top.Api.Response.PictureDeleteResponse PrictureDeleteExcute(Top.Api.Request.PictureDeleteRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TradesSoldIncrementGetExcute", ReplyAction="http://tempuri.org/ISyncService/TradesSoldIncrementGetExcuteResponse")]
        Top.Api.Response.TradesSoldIncrementGetResponse TradesSoldIncrementGetExcute(Top.Api.Request.TradesSoldIncrementGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemIncrementUpdateSchemaGet", ReplyAction="http://tempuri.org/ISyncService/ItemIncrementUpdateSchemaGetResponse")]
        Top.Api.Response.ItemIncrementUpdateSchemaGetResponse ItemIncrementUpdateSchemaGet(Top.Api.Request.ItemIncrementUpdateSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSchemaIncrementUpdate", ReplyAction="http://tempuri.org/ISyncService/ItemSchemaIncrementUpdateResponse")]
        Top.Api.Response.ItemSchemaIncrementUpdateResponse ItemSchemaIncrementUpdate(Top.Api.Request.ItemSchemaIncrementUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemAddSchemaGet", ReplyAction="http://tempuri.org/ISyncService/ItemAddSchemaGetResponse")]
        Top.Api.Response.ItemAddSchemaGetResponse ItemAddSchemaGet(Top.Api.Request.ItemAddSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSchemaAdd", ReplyAction="http://tempuri.org/ISyncService/ItemSchemaAddResponse")]
        Top.Api.Response.ItemSchemaAddResponse ItemSchemaAdd(Top.Api.Request.ItemSchemaAddRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemUpdateSchemaGet", ReplyAction="http://tempuri.org/ISyncService/ItemUpdateSchemaGetResponse")]
        Top.Api.Response.ItemUpdateSchemaGetResponse ItemUpdateSchemaGet(Top.Api.Request.ItemUpdateSchemaGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItemSchemaUpdate", ReplyAction="http://tempuri.org/ISyncService/ItemSchemaUpdateResponse")]
        Top.Api.Response.ItemSchemaUpdateResponse ItemSchemaUpdate(Top.Api.Request.ItemSchemaUpdateRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/TraderatesGetExcute", ReplyAction="http://tempuri.org/ISyncService/TraderatesGetExcuteResponse")]
        Top.Api.Response.TraderatesGetResponse TraderatesGetExcute(Top.Api.Request.TraderatesGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/LogisticsTraceSearchExcute", ReplyAction="http://tempuri.org/ISyncService/LogisticsTraceSearchExcuteResponse")]
        Top.Api.Response.LogisticsTraceSearchResponse LogisticsTraceSearchExcute(Top.Api.Request.LogisticsTraceSearchRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItempropsGet", ReplyAction="http://tempuri.org/ISyncService/ItempropsGetResponse")]
        Top.Api.Response.ItempropsGetResponse ItempropsGet(Top.Api.Request.ItempropsGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ItempropvaluesGet", ReplyAction="http://tempuri.org/ISyncService/ItempropvaluesGetResponse")]
        Top.Api.Response.ItempropvaluesGetResponse ItempropvaluesGet(Top.Api.Request.ItempropvaluesGetRequest req, string sellerNick);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/ReSendGoodsTop", ReplyAction="http://tempuri.org/ISyncService/ReSendGoodsTopResponse")]
        Top.Api.Response.LogisticsConsignResendResponse ReSendGoodsTop(Top.Api.Request.LogisticsConsignResendRequest req, string sellerNick);
    }
}

#pragma warning restore 1591
