// Stands in for Taobao's .NET SDK (Top.Api.Response): the answers src/ reads, filled from the
// JSON under "<api>_response" (snake_case field names).
using System;
using System.Collections.Generic;
using Top.Api.Domain;

namespace Top.Api.Response
{
    public class AreasGetResponse : TopResponse
    {
        public List<Area> Areas { get; set; }
    }

    public class CainiaoWaybillIiGetResponse : TopResponse
    {
        public List<WaybillCloudPrintResponseDomain> Modules { get; set; }

        public class WaybillCloudPrintResponseDomain
        {
            public string PrintData { get; set; }
            public string WaybillCode { get; set; }
        }
    }

    public class CainiaoWaybillIiUpdateResponse : TopResponse
    {
        public string PrintData { get; set; }
        public string WaybillCode { get; set; }
    }

    public class ItemAddResponse : TopResponse
    {
        public Item Item { get; set; }
    }

    /// <summary>
    /// ItemAddSchemaGetResponse and the other responses here with empty bodies declare no
    /// properties in this stub, so nothing the call returns can be read from them. The SDK's
    /// classes do expose that data, for example the add rules here, the sku in ItemSkuGetResponse
    /// and the user in UserSellerGetResponse.
    /// </summary>
    public class ItemAddSchemaGetResponse : TopResponse
    {

    }

    public class ItemBarcodeUpdateResponse : TopResponse
    {

    }

    public class ItemDeleteResponse : TopResponse
    {

    }

    public class ItemGetResponse : TopResponse
    {
        public Item Item { get; set; }
    }

    public class ItemImgDeleteResponse : TopResponse
    {

    }

    public class ItemImgUploadResponse : TopResponse
    {

    }

    public class ItemIncrementUpdateSchemaGetResponse : TopResponse
    {
        public string UpdateRules { get; set; }
    }

    public class ItemPropimgDeleteResponse : TopResponse
    {

    }

    public class ItemPropimgUploadResponse : TopResponse
    {

    }

    public class ItemQuantityUpdateResponse : TopResponse
    {

    }

    public class ItemSchemaAddResponse : TopResponse
    {

    }

    public class ItemSchemaIncrementUpdateResponse : TopResponse
    {

    }

    public class ItemSchemaUpdateResponse : TopResponse
    {

    }

    public class ItemSellerGetResponse : TopResponse
    {
        public Item Item { get; set; }
    }

    public class ItemSkuAddResponse : TopResponse
    {

    }

    public class ItemSkuDeleteResponse : TopResponse
    {

    }

    public class ItemSkuGetResponse : TopResponse
    {

    }

    public class ItemSkuUpdateResponse : TopResponse
    {

    }

    public class ItemSkusGetResponse : TopResponse
    {
        public List<Sku> Skus { get; set; }
    }

    public class ItemUpdateResponse : TopResponse
    {

    }

    public class ItemUpdateDelistingResponse : TopResponse
    {

    }

    public class ItemUpdateListingResponse : TopResponse
    {

    }

    public class ItemUpdateSchemaGetResponse : TopResponse
    {
        public string UpdateRules { get; set; }
    }

    public class ItemcatsAuthorizeGetResponse : TopResponse
    {
        public SellerAuthorize SellerAuthorize { get; set; }
    }

    public class ItemcatsGetResponse : TopResponse
    {
        public List<ItemCat> ItemCats { get; set; }
    }

    public class ItempropsGetResponse : TopResponse
    {
        public List<ItemProp> ItemProps { get; set; }
    }

    public class ItempropvaluesGetResponse : TopResponse
    {
        public List<PropValue> PropValues { get; set; }
    }

    public class ItemsCustomGetResponse : TopResponse
    {
        public List<Item> Items { get; set; }
    }

    public class ItemsInventoryGetResponse : TopResponse
    {
        public List<Item> Items { get; set; }
    }

    public class ItemsOnsaleGetResponse : TopResponse
    {
        public List<Item> Items { get; set; }
    }

    public class LogisticsAddressModifyResponse : TopResponse
    {

    }

    public class LogisticsCompaniesGetResponse : TopResponse
    {
        public List<LogisticsCompany> LogisticsCompanies { get; set; }
    }

    public class LogisticsConsignResendResponse : TopResponse
    {

    }

    public class LogisticsOfflineSendResponse : TopResponse
    {

    }

    public class LogisticsTraceSearchResponse : TopResponse
    {
        public string CompanyName { get; set; }
        public string OutSid { get; set; }
        public List<TransitStepInfo> TraceList { get; set; }
    }

    public class PictureCategoryGetResponse : TopResponse
    {
        public List<PictureCategory> PictureCategories { get; set; }
    }

    public class PictureDeleteResponse : TopResponse
    {

    }

    public class PictureGetResponse : TopResponse
    {
        public List<Picture> Pictures { get; set; }
        public long TotalResults { get; set; }
    }

    public class PictureReplaceResponse : TopResponse
    {

    }

    public class PictureUploadResponse : TopResponse
    {
        public Picture Picture { get; set; }
    }

    public class ProductAddResponse : TopResponse
    {
        public Product Product { get; set; }
    }

    public class RefundGetResponse : TopResponse
    {
        public Refund Refund { get; set; }
    }

    public class SellercatsListGetResponse : TopResponse
    {
        public List<SellerCat> SellerCats { get; set; }
    }

    public class SkusCustomGetResponse : TopResponse
    {
        public List<Sku> Skus { get; set; }
    }

    public class SkusQuantityUpdateResponse : TopResponse
    {

    }

    public class TmallExchangeConsigngoodsResponse : TopResponse
    {
        public RefundBaseResponseDomain Result { get; set; }

        public class ExchangeDomain
        {
            public long BizOrderId { get; set; }
            public long DisputeId { get; set; }
            public DateTime Modified { get; set; }
        }

        public class RefundBaseResponseDomain
        {
            public ExchangeDomain Exchange { get; set; }
            public string Message { get; set; }
            public bool Success { get; set; }
        }
    }

    public class TmallExchangeGetResponse : TopResponse
    {
        public ResultSetDomain Result { get; set; }

        public class ExchangeDomain
        {
            public string BoughtSku { get; set; }
            public string BuyerLogisticName { get; set; }
            public string BuyerLogisticNo { get; set; }
            public DateTime Created { get; set; }
            public string ExchangeSku { get; set; }
            public DateTime Modified { get; set; }
            public long Num { get; set; }
            public string Price { get; set; }
            public DateTime TimeOut { get; set; }
            public long AlipayNo { get; set; }
            public long BizOrderId { get; set; }
            public long DisputeId { get; set; }
        }

        public class ResultSetDomain
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public ExchangeDomain Exchange { get; set; }
        }
    }

    public class TmallExchangeReceiveGetResponse : TopResponse
    {
        public List<ExchangeDomain> Results { get; set; }
        public bool HasNext { get; set; }
        public long PageResults { get; set; }

        public class ExchangeDomain
        {
            public long DisputeId { get; set; }
        }
    }

    public class TmallItemAddSchemaGetResponse : TopResponse
    {
        public string AddItemResult { get; set; }
    }

    public class TmallItemIncrementUpdateSchemaGetResponse : TopResponse
    {
        public string UpdateItemResult { get; set; }
    }

    public class TmallItemSchemaAddResponse : TopResponse
    {

    }

    public class TmallItemSchemaIncrementUpdateResponse : TopResponse
    {

    }

    public class TmallItemSchemaUpdateResponse : TopResponse
    {

    }

    public class TmallItemSizemappingTemplateCreateResponse : TopResponse
    {
        public SizeMappingTemplate SizeMappingTemplate { get; set; }
    }

    public class TmallItemSizemappingTemplateDeleteResponse : TopResponse
    {

    }

    public class TmallItemSizemappingTemplateGetResponse : TopResponse
    {
        public SizeMappingTemplate SizeMappingTemplate { get; set; }
    }

    public class TmallItemSizemappingTemplateUpdateResponse : TopResponse
    {

    }

    public class TmallItemSizemappingTemplatesListResponse : TopResponse
    {
        public List<SizeMappingTemplate> SizeMappingTemplates { get; set; }
    }

    public class TmallItemUpdateSchemaGetResponse : TopResponse
    {
        public string UpdateItemResult { get; set; }
    }

    public class TmallProductAddSchemaGetResponse : TopResponse
    {
        public string AddProductRule { get; set; }
    }

    public class TmallProductMatchSchemaGetResponse : TopResponse
    {

    }

    public class TmallProductSchemaAddResponse : TopResponse
    {
        public string AddProductResult { get; set; }
    }

    public class TmallProductSchemaGetResponse : TopResponse
    {

    }

    public class TmallProductSchemaMatchResponse : TopResponse
    {
        public string MatchResult { get; set; }
    }

    public class TmallProductSchemaUpdateResponse : TopResponse
    {

    }

    public class TmallProductUpdateSchemaGetResponse : TopResponse
    {
        public string UpdateProductSchema { get; set; }
    }

    public class TradeCloseResponse : TopResponse
    {

    }

    public class TradeFullinfoGetResponse : TopResponse
    {
        public Trade Trade { get; set; }
    }

    public class TradeGetResponse : TopResponse
    {
        public Trade Trade { get; set; }
    }

    public class TraderatesGetResponse : TopResponse
    {
        public List<TradeRate> TradeRates { get; set; }
        public bool HasNext { get; set; }
    }

    public class TradesSoldIncrementGetResponse : TopResponse
    {
        public List<Trade> Trades { get; set; }
        public long TotalResults { get; set; }
    }

    /// <summary>
    /// In the SDK this response carries the seller as a User property. This stub has none, so the
    /// seller's details cannot be read from it.
    /// </summary>
    public class UserSellerGetResponse : TopResponse
    {

    }

    public class WlbWaybillISearchResponse : TopResponse
    {
        public List<WaybillApplySubscriptionInfo> Subscribtions { get; set; }
    }

}
