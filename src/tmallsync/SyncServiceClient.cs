namespace UnionMallSync.tmallsync {
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SyncServiceClient : System.ServiceModel.ClientBase<UnionMallSync.tmallsync.ISyncService>, UnionMallSync.tmallsync.ISyncService {
        
        public SyncServiceClient() {
        }
        
        public SyncServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SyncServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SyncServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SyncServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void DoWork() {
            base.Channel.DoWork();
        }
        
        public UnionMallSync.tmallsync.GetOrderDetailResponse[] GetOrderDetails(string parameters, string nick) {
            return base.Channel.GetOrderDetails(parameters, nick);
        }
        
        public UnionMallSync.tmallsync.GetOrderDetailResponse GetOrderDetail(string parameter, string nick) {
            return base.Channel.GetOrderDetail(parameter, nick);
        }
        
        public UnionMallSync.tmallsync.GetProcessOrdersResponse[] GetProcessOrders(UnionMallSync.tmallsync.Trade_Status tradeStat, int total, int type, string nick) {
            return base.Channel.GetProcessOrders(tradeStat, total, type, nick);
        }
        
        public UnionMallSync.tmallsync.GetProcessOrdersResponse[] GetProcessOrdersII(UnionMallSync.tmallsync.Trade_Status tradeStat, int total, int type, int pickQty, string nick) {
            return base.Channel.GetProcessOrdersII(tradeStat, total, type, pickQty, nick);
        }
        
        public UnionMallSync.tmallsync.GetSaveResponse SaveProcessOrder(long tid, string eid, string estatus, string nick) {
            return base.Channel.SaveProcessOrder(tid, eid, estatus, nick);
        }
        
        public UnionMallSync.tmallsync.GetSaveResponse GenProcessOrderOrderQty(UnionMallSync.tmallsync.Trade_Status tradeStat, int total, int type, string nick) {
            return base.Channel.GenProcessOrderOrderQty(tradeStat, total, type, nick);
        }
        
        public UnionMallSync.tmallsync.GetItemsResponse GetItems(UnionMallSync.tmallsync.Approve_Status aStatus, int page, int pageSize, string nick) {
            return base.Channel.GetItems(aStatus, page, pageSize, nick);
        }
        
        public UnionMallSync.tmallsync.GetItemResponse GetItem(long numiid, string nick) {
            return base.Channel.GetItem(numiid, nick);
        }
        
        public UnionMallSync.tmallsync.GetRefundsResponse GetRefunds(UnionMallSync.tmallsync.Refund_Status rStatus, System.DateTime beginTime, System.DateTime endTime, int page, int pageSize, string sellerNick) {
            return base.Channel.GetRefunds(rStatus, beginTime, endTime, page, pageSize, sellerNick);
        }
        
        public UnionMallSync.tmallsync.Trade_FullinfosGetResponse GetTrades(UnionMallSync.tmallsync.Trade_Status status, System.DateTime beginTime, System.DateTime endTime, int page, int pageSize, string sellerNick) {
            return base.Channel.GetTrades(status, beginTime, endTime, page, pageSize, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSchemaUpdateResponse TmallItemSchemaUpdateExecute(Top.Api.Request.TmallItemSchemaUpdateRequest req, string sellerNick) {
            return base.Channel.TmallItemSchemaUpdateExecute(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSchemaAddResponse TmallItemSchemaAddExecute(Top.Api.Request.TmallItemSchemaAddRequest req, string sellerNick) {
            return base.Channel.TmallItemSchemaAddExecute(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemAddSchemaGetResponse TmallItemAddSchemaGet(Top.Api.Request.TmallItemAddSchemaGetRequest req, string sellerNick) {
            return base.Channel.TmallItemAddSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemIncrementUpdateSchemaGetResponse TmallItemIncrementUpdateSchemaGet(Top.Api.Request.TmallItemIncrementUpdateSchemaGetRequest req, string sellerNick) {
            return base.Channel.TmallItemIncrementUpdateSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSchemaIncrementUpdateResponse TmallItemSchemaIncrementUpdate(Top.Api.Request.TmallItemSchemaIncrementUpdateRequest req, string sellerNick) {
            return base.Channel.TmallItemSchemaIncrementUpdate(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemUpdateSchemaGetResponse TmallItemUpdateSchemaGet(Top.Api.Request.TmallItemUpdateSchemaGetRequest req, string sellerNick) {
            return base.Channel.TmallItemUpdateSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallProductAddSchemaGetResponse TmallProductAddSchemaGet(Top.Api.Request.TmallProductAddSchemaGetRequest req, string sellerNick) {
            return base.Channel.TmallProductAddSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallProductMatchSchemaGetResponse TmallProductMatchSchemaGet(Top.Api.Request.TmallProductMatchSchemaGetRequest req, string sellerNick) {
            return base.Channel.TmallProductMatchSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallProductSchemaAddResponse TmallProductSchemaAddExecute(Top.Api.Request.TmallProductSchemaAddRequest req, string sellerNick) {
            return base.Channel.TmallProductSchemaAddExecute(req, sellerNick);
        }
        
        public Top.Api.Response.TmallProductSchemaGetResponse TmallProductSchemaGet(Top.Api.Request.TmallProductSchemaGetRequest req, string sellerNick) {
            return base.Channel.TmallProductSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallProductSchemaMatchResponse TmallProductSchemaMatchExecute(Top.Api.Request.TmallProductSchemaMatchRequest req, string sellerNick) {
            return base.Channel.TmallProductSchemaMatchExecute(req, sellerNick);
        }
        
        public Top.Api.Response.TmallProductSchemaUpdateResponse TmallProductSchemaUpdateExecute(Top.Api.Request.TmallProductSchemaUpdateRequest req, string sellerNick) {
            return base.Channel.TmallProductSchemaUpdateExecute(req, sellerNick);
        }
        
        public Top.Api.Response.TmallProductUpdateSchemaGetResponse TmallProductUpdateSchemaGet(Top.Api.Request.TmallProductUpdateSchemaGetRequest req, string sellerNick) {
            return base.Channel.TmallProductUpdateSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSizemappingTemplateCreateResponse TmallItemSizemappingTemplateCreate(Top.Api.Request.TmallItemSizemappingTemplateCreateRequest req, string sellerNick) {
            return base.Channel.TmallItemSizemappingTemplateCreate(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSizemappingTemplateDeleteResponse TmallItemSizemappingTemplateDelete(Top.Api.Request.TmallItemSizemappingTemplateDeleteRequest req, string sellerNick) {
            return base.Channel.TmallItemSizemappingTemplateDelete(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSizemappingTemplateGetResponse TmallItemSizemappingTemplateGet(Top.Api.Request.TmallItemSizemappingTemplateGetRequest req, string sellerNick) {
            return base.Channel.TmallItemSizemappingTemplateGet(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSizemappingTemplateUpdateResponse TmallItemSizemappingTemplateUpdate(Top.Api.Request.TmallItemSizemappingTemplateUpdateRequest req, string sellerNick) {
            return base.Channel.TmallItemSizemappingTemplateUpdate(req, sellerNick);
        }
        
        public Top.Api.Response.TmallItemSizemappingTemplatesListResponse TmallItemSizemappingTemplatesList(Top.Api.Request.TmallItemSizemappingTemplatesListRequest req, string sellerNick) {
            return base.Channel.TmallItemSizemappingTemplatesList(req, sellerNick);
        }
        
        public UnionMallSync.tmallsync.Logistics_OfflineSendResponse SendGoods(long tid, string logisticsID, string compayCode, string sellerNick, string url, string appKey, string appSecret, string sessionKey) {
            return base.Channel.SendGoods(tid, logisticsID, compayCode, sellerNick, url, appKey, appSecret, sessionKey);
        }
        
        public UnionMallSync.tmallsync.Logistics_OfflineSendResponse SendGoods2(long tid, string logisticsID, string compayCode, string sellerNick) {
            return base.Channel.SendGoods2(tid, logisticsID, compayCode, sellerNick);
        }
        
        public Top.Api.Response.LogisticsOfflineSendResponse SendGoodsTop(Top.Api.Request.LogisticsOfflineSendRequest req, string sellerNick) {
            return base.Channel.SendGoodsTop(req, sellerNick);
        }
        
        public UnionMallSync.tmallsync.Logistics_OfflineSendResponse ReSendGoods(long tid, string logisticsID, string compayCode, string sellerNick, string url, string appKey, string appSecret, string sessionKey) {
            return base.Channel.ReSendGoods(tid, logisticsID, compayCode, sellerNick, url, appKey, appSecret, sessionKey);
        }
        
        public UnionMallSync.tmallsync.Logistics_OfflineSendResponse ReSendGoods2(long tid, string logisticsID, string compayCode, string sellerNick) {
            return base.Channel.ReSendGoods2(tid, logisticsID, compayCode, sellerNick);
        }
        
        public UnionMallSync.tmallsync.Trade_CloseResponse TradeClose(long tid, string closeReason, string sellerNick, string url, string appKey, string appSecret, string sessionKey) {
            return base.Channel.TradeClose(tid, closeReason, sellerNick, url, appKey, appSecret, sessionKey);
        }
        
        public UnionMallSync.tmallsync.Trade_CloseResponse TradeClose2(long tid, string closeReason, string sellerNick) {
            return base.Channel.TradeClose2(tid, closeReason, sellerNick);
        }
        
        public Top.Api.Response.ItemPropimgDeleteResponse ItemPropimgDeleteExecute(Top.Api.Request.ItemPropimgDeleteRequest request, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemPropimgDeleteExecute(request, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemPropimgDeleteResponse ItemPropimgDeleteExecute2(Top.Api.Request.ItemPropimgDeleteRequest request, string sellerNick) {
            return base.Channel.ItemPropimgDeleteExecute2(request, sellerNick);
        }
        
        public Top.Api.Response.ItemUpdateResponse ItemUpdateExecute(long numIID_Must, string title, string price, string SkuQuantities, string SkuPrices, string SkuProperties, string SkuOuterIds, string Props, string InputStr, string InputPids, string PropertyAlias, string ChangeProp, string desc, string HasDiscount, string is_offline, UnionMallSync.tmallsync.Freight_Payer freight_payer, UnionMallSync.tmallsync.Approve_Status approve_status, long postage_id, string sell_point, string desc_modules, string barcode, string sku_barcode, long sub_stock, string has_warranty, string has_invoice, long valid_thru, string seller_cids, UnionMallSync.tmallsync.Stuff_Status stuff_status, string location_state, string location_city, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemUpdateExecute(numIID_Must, title, price, SkuQuantities, SkuPrices, SkuProperties, SkuOuterIds, Props, InputStr, InputPids, PropertyAlias, ChangeProp, desc, HasDiscount, is_offline, freight_payer, approve_status, postage_id, sell_point, desc_modules, barcode, sku_barcode, sub_stock, has_warranty, has_invoice, valid_thru, seller_cids, stuff_status, location_state, location_city, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemUpdateResponse ItemUpdateExecute2(long numIID_Must, string title, string price, string SkuQuantities, string SkuPrices, string SkuProperties, string SkuOuterIds, string Props, string InputStr, string InputPids, string PropertyAlias, string ChangeProp, string desc, string HasDiscount, string is_offline, UnionMallSync.tmallsync.Freight_Payer freight_payer, UnionMallSync.tmallsync.Approve_Status approve_status, long postage_id, string sell_point, string desc_modules, string barcode, string sku_barcode, long sub_stock, string has_warranty, string has_invoice, long valid_thru, string seller_cids, UnionMallSync.tmallsync.Stuff_Status stuff_status, string location_state, string location_city, string sellerNick) {
            return base.Channel.ItemUpdateExecute2(numIID_Must, title, price, SkuQuantities, SkuPrices, SkuProperties, SkuOuterIds, Props, InputStr, InputPids, PropertyAlias, ChangeProp, desc, HasDiscount, is_offline, freight_payer, approve_status, postage_id, sell_point, desc_modules, barcode, sku_barcode, sub_stock, has_warranty, has_invoice, valid_thru, seller_cids, stuff_status, location_state, location_city, sellerNick);
        }
        
        public Top.Api.Response.ItemUpdateResponse ItemUpdateOldExecute(long IID, string OutID, string Title, string price, string skuQutys, string skuPrices, string skuProps, string props, string inputstr, string inputpids, string propertyalias, string outids, string desc, string changeprops, string sellerNick) {
            return base.Channel.ItemUpdateOldExecute(IID, OutID, Title, price, skuQutys, skuPrices, skuProps, props, inputstr, inputpids, propertyalias, outids, desc, changeprops, sellerNick);
        }
        
        public Top.Api.Response.ItemAddResponse ItemAddExecute(long Quantity_must, string price_must, string type_must, UnionMallSync.tmallsync.Stuff_Status stuffStatus_must, string title_must, string desc_must, string locationState_must, string locationCity_must, long cid_must, UnionMallSync.tmallsync.Approve_Status approveStatus, string props, UnionMallSync.tmallsync.Freight_Payer freightPayer, long validThru, string hasInvoice, string hasWarranty, string hasShowCase, string sellerCids, string hasDiscount, long postageId, UnionMallSync.tmallsync.ImageItem i_must, long auctionPoint, string propertyAlias, string inputPids, string skuProperties, string skuQuantities, string skuPrices, string skuOuterIds, string outerId, long productId, string inputStr, string sellPromise, long subStock, string changeProp, string sellPoint, string descModules, string isOffline, string barcode, string skuBarcode, string sellerNick, string url, string appKey, string appSercet, string sessionKey, string hostname) {
            return base.Channel.ItemAddExecute(Quantity_must, price_must, type_must, stuffStatus_must, title_must, desc_must, locationState_must, locationCity_must, cid_must, approveStatus, props, freightPayer, validThru, hasInvoice, hasWarranty, hasShowCase, sellerCids, hasDiscount, postageId, i_must, auctionPoint, propertyAlias, inputPids, skuProperties, skuQuantities, skuPrices, skuOuterIds, outerId, productId, inputStr, sellPromise, subStock, changeProp, sellPoint, descModules, isOffline, barcode, skuBarcode, sellerNick, url, appKey, appSercet, sessionKey, hostname);
        }
        
        public Top.Api.Response.ItemAddResponse ItemAddExecute2(long Quantity_must, string price_must, string type_must, UnionMallSync.tmallsync.Stuff_Status stuffStatus_must, string title_must, string desc_must, string locationState_must, string locationCity_must, long cid_must, UnionMallSync.tmallsync.Approve_Status approveStatus, string props, UnionMallSync.tmallsync.Freight_Payer freightPayer, long validThru, string hasInvoice, string hasWarranty, string hasShowCase, string sellerCids, string hasDiscount, long postageId, UnionMallSync.tmallsync.ImageItem i_must, long auctionPoint, string propertyAlias, string inputPids, string skuProperties, string skuQuantities, string skuPrices, string skuOuterIds, string outerId, long productId, string inputStr, string sellPromise, long subStock, string changeProp, string sellPoint, string descModules, string isOffline, string barcode, string skuBarcode, string sellerNick, string hostname) {
            return base.Channel.ItemAddExecute2(Quantity_must, price_must, type_must, stuffStatus_must, title_must, desc_must, locationState_must, locationCity_must, cid_must, approveStatus, props, freightPayer, validThru, hasInvoice, hasWarranty, hasShowCase, sellerCids, hasDiscount, postageId, i_must, auctionPoint, propertyAlias, inputPids, skuProperties, skuQuantities, skuPrices, skuOuterIds, outerId, productId, inputStr, sellPromise, subStock, changeProp, sellPoint, descModules, isOffline, barcode, skuBarcode, sellerNick, hostname);
        }
        
        public Top.Api.Response.ItemPropimgUploadResponse ItemPropimgUploadExecute(long numIID_Must, string properties_Must, UnionMallSync.tmallsync.ImageItem i_Must, long id, long position, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemPropimgUploadExecute(numIID_Must, properties_Must, i_Must, id, position, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemPropimgUploadResponse ItemPropimgUploadExecute2(long numIID_Must, string properties_Must, UnionMallSync.tmallsync.ImageItem i_Must, long id, long position, string sellerNick) {
            return base.Channel.ItemPropimgUploadExecute2(numIID_Must, properties_Must, i_Must, id, position, sellerNick);
        }
        
        public Top.Api.Response.ItemImgUploadResponse ItemImgUploadExecute(long numIID_Must, UnionMallSync.tmallsync.ImageItem i_Must, long position, bool isMajor, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemImgUploadExecute(numIID_Must, i_Must, position, isMajor, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemImgUploadResponse ItemImgUploadExecute2(long numIID_Must, UnionMallSync.tmallsync.ImageItem i_Must, long position, bool isMajor, string sellerNick) {
            return base.Channel.ItemImgUploadExecute2(numIID_Must, i_Must, position, isMajor, sellerNick);
        }
        
        public Top.Api.Response.ItemSkuDeleteResponse ItemSkuDeleteExecute(Top.Api.Request.ItemSkuDeleteRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemSkuDeleteExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemSkuDeleteResponse ItemSkuDeleteExecute2(Top.Api.Request.ItemSkuDeleteRequest req, string sellerNick) {
            return base.Channel.ItemSkuDeleteExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSkuUpdateResponse ItemSkuUpdateExecute(Top.Api.Request.ItemSkuUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemSkuUpdateExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemSkuUpdateResponse ItemSkuUpdateExecute2(Top.Api.Request.ItemSkuUpdateRequest req, string sellerNick) {
            return base.Channel.ItemSkuUpdateExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemUpdateListingResponse ItemUpdateListingExecute(Top.Api.Request.ItemUpdateListingRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemUpdateListingExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemUpdateListingResponse ItemUpdateListingExecute2(Top.Api.Request.ItemUpdateListingRequest req, string sellerNick) {
            return base.Channel.ItemUpdateListingExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemUpdateDelistingResponse ItemUpdateDelistingExecute(Top.Api.Request.ItemUpdateDelistingRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemUpdateDelistingExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemUpdateDelistingResponse ItemUpdateDelistingExecute2(Top.Api.Request.ItemUpdateDelistingRequest req, string sellerNick) {
            return base.Channel.ItemUpdateDelistingExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemsCustomGetResponse ItemsCustomGetExecute(Top.Api.Request.ItemsCustomGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemsCustomGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemsCustomGetResponse ItemsCustomGetExecute2(Top.Api.Request.ItemsCustomGetRequest req, string sellerNick) {
            return base.Channel.ItemsCustomGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSkuAddResponse ItemSkuAddExecute(Top.Api.Request.ItemSkuAddRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemSkuAddExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemSkuAddResponse ItemSkuAddExecute2(Top.Api.Request.ItemSkuAddRequest req, string sellerNick) {
            return base.Channel.ItemSkuAddExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemQuantityUpdateResponse ItemQuantityUpdateExecute(Top.Api.Request.ItemQuantityUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemQuantityUpdateExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemQuantityUpdateResponse ItemQuantityUpdateExecute2(Top.Api.Request.ItemQuantityUpdateRequest req, string sellerNick) {
            return base.Channel.ItemQuantityUpdateExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemBarcodeUpdateResponse ItemBarcodeUpdateExecute(Top.Api.Request.ItemBarcodeUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemBarcodeUpdateExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemBarcodeUpdateResponse ItemBarcodeUpdateExecute2(Top.Api.Request.ItemBarcodeUpdateRequest req, string sellerNick) {
            return base.Channel.ItemBarcodeUpdateExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemDeleteResponse ItemDeleteExecute(Top.Api.Request.ItemDeleteRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemDeleteExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemDeleteResponse ItemDeleteExecute2(Top.Api.Request.ItemDeleteRequest req, string sellerNick) {
            return base.Channel.ItemDeleteExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.SkusCustomGetResponse SkusCustomGetExecute(Top.Api.Request.SkusCustomGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.SkusCustomGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.SkusCustomGetResponse SkusCustomGetExecute2(Top.Api.Request.SkusCustomGetRequest req, string sellerNick) {
            return base.Channel.SkusCustomGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.SkusQuantityUpdateResponse SkusQuantityUpdateExecute(Top.Api.Request.SkusQuantityUpdateRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.SkusQuantityUpdateExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.SkusQuantityUpdateResponse SkusQuantityUpdateExecute2(Top.Api.Request.SkusQuantityUpdateRequest req, string sellerNick) {
            return base.Channel.SkusQuantityUpdateExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSkuGetResponse ItemSkuGetExecute(Top.Api.Request.ItemSkuGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemSkuGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemSkuGetResponse ItemSkuGetExecute2(Top.Api.Request.ItemSkuGetRequest req, string sellerNick) {
            return base.Channel.ItemSkuGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.PictureCategoryGetResponse PictureCategoryGetExecute(Top.Api.Request.PictureCategoryGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.PictureCategoryGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.PictureCategoryGetResponse PictureCategoryGetExecute2(Top.Api.Request.PictureCategoryGetRequest req, string sellerNick) {
            return base.Channel.PictureCategoryGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.PictureUploadResponse PictureUploadExecute(long picutre_categoryID, UnionMallSync.tmallsync.ImageItem i_must, string imageInputTitle_Must, string title, string clientType, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.PictureUploadExecute(picutre_categoryID, i_must, imageInputTitle_Must, title, clientType, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.PictureUploadResponse PictureUploadExecute2(long picutre_categoryID, UnionMallSync.tmallsync.ImageItem i_must, string imageInputTitle_Must, string title, string clientType, string sellerNick) {
            return base.Channel.PictureUploadExecute2(picutre_categoryID, i_must, imageInputTitle_Must, title, clientType, sellerNick);
        }
        
        public Top.Api.Response.PictureGetResponse PictureGetExecute(Top.Api.Request.PictureGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.PictureGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.PictureGetResponse PictureGetExecute2(Top.Api.Request.PictureGetRequest req, string sellerNick) {
            return base.Channel.PictureGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.PictureReplaceResponse PictureReplaceExecute(long picture_id, UnionMallSync.tmallsync.ImageItem i_must, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.PictureReplaceExecute(picture_id, i_must, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.PictureReplaceResponse PictureReplaceExecute2(long picture_id, UnionMallSync.tmallsync.ImageItem i_must, string sellerNick) {
            return base.Channel.PictureReplaceExecute2(picture_id, i_must, sellerNick);
        }
        
        public Top.Api.Response.ItemGetResponse ItemGetExecute(Top.Api.Request.ItemGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemGetResponse ItemGetExecute2(Top.Api.Request.ItemGetRequest req, string sellerNick) {
            return base.Channel.ItemGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSellerGetResponse ItemSellerGetExecute(Top.Api.Request.ItemSellerGetRequest req, string sellerNick) {
            return base.Channel.ItemSellerGetExecute(req, sellerNick);
        }
        
        public Top.Api.Response.ProductAddResponse ProductAddExecute(long cid_must, UnionMallSync.tmallsync.ImageItem i_must, string outerID, string props, string binds, string saleProps, string customerProps, string price, string name, string desc, bool isMajor, string marketTime, string propertyAlias, string packingList, string extraInfo, string marketID, string sellPt, long templateID, string suiteItemsStr, bool isPubSuite, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ProductAddExecute(cid_must, i_must, outerID, props, binds, saleProps, customerProps, price, name, desc, isMajor, marketTime, propertyAlias, packingList, extraInfo, marketID, sellPt, templateID, suiteItemsStr, isPubSuite, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ProductAddResponse ProductAddExecute2(long cid_must, UnionMallSync.tmallsync.ImageItem i_must, string outerID, string props, string binds, string saleProps, string customerProps, string price, string name, string desc, bool isMajor, string marketTime, string propertyAlias, string packingList, string extraInfo, string marketID, string sellPt, long templateID, string suiteItemsStr, bool isPubSuite, string sellerNick) {
            return base.Channel.ProductAddExecute2(cid_must, i_must, outerID, props, binds, saleProps, customerProps, price, name, desc, isMajor, marketTime, propertyAlias, packingList, extraInfo, marketID, sellPt, templateID, suiteItemsStr, isPubSuite, sellerNick);
        }
        
        public Top.Api.Response.ItemsOnsaleGetResponse ItemsOnsaleGetExecute(Top.Api.Request.ItemsOnsaleGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemsOnsaleGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemsOnsaleGetResponse ItemsOnsaleGetExecute2(Top.Api.Request.ItemsOnsaleGetRequest req, string sellerNick) {
            return base.Channel.ItemsOnsaleGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemsInventoryGetResponse ItemsInventoryGetExecute(Top.Api.Request.ItemsInventoryGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemsInventoryGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemsInventoryGetResponse ItemsInventoryGetExecute2(Top.Api.Request.ItemsInventoryGetRequest req, string sellerNick) {
            return base.Channel.ItemsInventoryGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSkusGetResponse ItemSkusGetExecute(Top.Api.Request.ItemSkusGetRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.ItemSkusGetExecute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.ItemSkusGetResponse ItemSkusGetExecute2(Top.Api.Request.ItemSkusGetRequest req, string sellerNick) {
            return base.Channel.ItemSkusGetExecute2(req, sellerNick);
        }
        
        public Top.Api.Response.PictureDeleteResponse PrictureDeleteExcute2(Top.Api.Request.PictureDeleteRequest req, string sellerNick) {
            return base.Channel.PrictureDeleteExcute2(req, sellerNick);
        }
        
        public Top.Api.Response.PictureDeleteResponse PrictureDeleteExcute(Top.Api.Request.PictureDeleteRequest req, string sellerNick, string url, string appKey, string appSercet, string sessionKey) {
            return base.Channel.PrictureDeleteExcute(req, sellerNick, url, appKey, appSercet, sessionKey);
        }
        
        public Top.Api.Response.TradesSoldIncrementGetResponse TradesSoldIncrementGetExcute(Top.Api.Request.TradesSoldIncrementGetRequest req, string sellerNick) {
            return base.Channel.TradesSoldIncrementGetExcute(req, sellerNick);
        }
        
        public Top.Api.Response.ItemIncrementUpdateSchemaGetResponse ItemIncrementUpdateSchemaGet(Top.Api.Request.ItemIncrementUpdateSchemaGetRequest req, string sellerNick) {
            return base.Channel.ItemIncrementUpdateSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSchemaIncrementUpdateResponse ItemSchemaIncrementUpdate(Top.Api.Request.ItemSchemaIncrementUpdateRequest req, string sellerNick) {
            return base.Channel.ItemSchemaIncrementUpdate(req, sellerNick);
        }
        
        public Top.Api.Response.ItemAddSchemaGetResponse ItemAddSchemaGet(Top.Api.Request.ItemAddSchemaGetRequest req, string sellerNick) {
            return base.Channel.ItemAddSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSchemaAddResponse ItemSchemaAdd(Top.Api.Request.ItemSchemaAddRequest req, string sellerNick) {
            return base.Channel.ItemSchemaAdd(req, sellerNick);
        }
        
        public Top.Api.Response.ItemUpdateSchemaGetResponse ItemUpdateSchemaGet(Top.Api.Request.ItemUpdateSchemaGetRequest req, string sellerNick) {
            return base.Channel.ItemUpdateSchemaGet(req, sellerNick);
        }
        
        public Top.Api.Response.ItemSchemaUpdateResponse ItemSchemaUpdate(Top.Api.Request.ItemSchemaUpdateRequest req, string sellerNick) {
            return base.Channel.ItemSchemaUpdate(req, sellerNick);
        }
        
        public Top.Api.Response.TraderatesGetResponse TraderatesGetExcute(Top.Api.Request.TraderatesGetRequest req, string sellerNick) {
            return base.Channel.TraderatesGetExcute(req, sellerNick);
        }
        
        public Top.Api.Response.LogisticsTraceSearchResponse LogisticsTraceSearchExcute(Top.Api.Request.LogisticsTraceSearchRequest req, string sellerNick) {
            return base.Channel.LogisticsTraceSearchExcute(req, sellerNick);
        }
        
        public Top.Api.Response.ItempropsGetResponse ItempropsGet(Top.Api.Request.ItempropsGetRequest req, string sellerNick) {
            return base.Channel.ItempropsGet(req, sellerNick);
        }
        
        public Top.Api.Response.ItempropvaluesGetResponse ItempropvaluesGet(Top.Api.Request.ItempropvaluesGetRequest req, string sellerNick) {
            return base.Channel.ItempropvaluesGet(req, sellerNick);
        }
        
        public Top.Api.Response.LogisticsConsignResendResponse ReSendGoodsTop(Top.Api.Request.LogisticsConsignResendRequest req, string sellerNick) {
            return base.Channel.ReSendGoodsTop(req, sellerNick);
        }
    }
}
