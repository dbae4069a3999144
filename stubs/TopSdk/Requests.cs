// Stands in for Taobao's .NET SDK (Top.Api.Request): the requests src/ sends. Each property is one
// API parameter (PascalCase -> snake_case); the API name comes from the class name.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Top.Api.Domain;
using Top.Api.Response;
using Top.Api.Util;

namespace Top.Api.Request
{
    public class AreasGetRequest : BaseTopRequest<AreasGetResponse>
    {
        public string Fields { get; set; }
    }

    public class CainiaoWaybillIiGetRequest : BaseTopRequest<CainiaoWaybillIiGetResponse>
    {
        public WaybillCloudPrintApplyNewRequestDomain ParamWaybillCloudPrintApplyNewRequest_ { get; set; }

        public class AddressDtoDomain
        {
            public string City { get; set; }
            public string Detail { get; set; }
            public string Province { get; set; }
            public string Town { get; set; }
        }

        public class ItemDomain
        {
            public string Name { get; set; }
        }

        public class OrderInfoDtoDomain
        {
            public string OrderChannelsType { get; set; }
            public List<string> TradeOrderList { get; set; }
        }

        public class PackageInfoDtoDomain
        {
            public string Id { get; set; }
            public List<ItemDomain> Items { get; set; }
        }

        public class TradeOrderInfoDtoDomain
        {
            public string ObjectId { get; set; }
            public OrderInfoDtoDomain OrderInfo { get; set; }
            public PackageInfoDtoDomain PackageInfo { get; set; }
            public UserInfoDtoDomain Recipient { get; set; }
            public string TemplateUrl { get; set; }
            public long UserId { get; set; }
        }

        public class UserInfoDtoDomain
        {
            public AddressDtoDomain Address { get; set; }
            public string Mobile { get; set; }
            public string Name { get; set; }
            public string Phone { get; set; }
        }

        public class WaybillCloudPrintApplyNewRequestDomain
        {
            public string CpCode { get; set; }
            public string ProductCode { get; set; }
            public UserInfoDtoDomain Sender { get; set; }
            public List<TradeOrderInfoDtoDomain> TradeOrderInfoDtos { get; set; }
        }
    }

    public class CainiaoWaybillIiUpdateRequest : BaseTopRequest<CainiaoWaybillIiUpdateResponse>
    {
        public WaybillCloudPrintUpdateRequestDomain ParamWaybillCloudPrintUpdateRequest_ { get; set; }

        public class AddressDtoDomain
        {
            public string City { get; set; }
            public string Detail { get; set; }
            public string Province { get; set; }
            public string Town { get; set; }
        }

        public class UserInfoDtoDomain
        {
            public AddressDtoDomain Address { get; set; }
            public string Mobile { get; set; }
            public string Name { get; set; }
            public string Phone { get; set; }
        }

        public class WaybillCloudPrintUpdateRequestDomain
        {
            public string CpCode { get; set; }
            public UserInfoDtoDomain Recipient { get; set; }
            public UserInfoDtoDomain Sender { get; set; }
            public string WaybillCode { get; set; }
        }
    }

    public class ItemAddRequest : BaseTopRequest<ItemAddResponse>
    {
        public string ApproveStatus { get; set; }
        public long? AuctionPoint { get; set; }
        public long? Cid { get; set; }
        public string Desc { get; set; }
        public string FreightPayer { get; set; }
        public bool? HasDiscount { get; set; }
        public bool? HasInvoice { get; set; }
        public bool? HasShowcase { get; set; }
        public bool? HasWarranty { get; set; }
        public FileItem Image { get; set; }
        public string InputPids { get; set; }
        public string InputStr { get; set; }
        public string LocationCity { get; set; }
        public string LocationState { get; set; }
        public long? Num { get; set; }
        public string OuterId { get; set; }
        public long? PostageId { get; set; }
        public string Price { get; set; }
        public long? ProductId { get; set; }
        public string Props { get; set; }
        public string SellerCids { get; set; }
        public string SellPoint { get; set; }
        public string SkuOuterIds { get; set; }
        public string SkuPrices { get; set; }
        public string SkuProperties { get; set; }
        public string SkuQuantities { get; set; }
        public string StuffStatus { get; set; }
        public long? SubStock { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public long? ValidThru { get; set; }
        public string Barcode { get; set; }
        public string ChangeProp { get; set; }
        public string DescModules { get; set; }
        public string IsOffline { get; set; }
        public string PicPath { get; set; }
        public string PropertyAlias { get; set; }
        public bool? SellPromise { get; set; }
        public string SkuBarcode { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes CategoryId and ProductId, among others.
    /// </summary>
    public class ItemAddSchemaGetRequest : BaseTopRequest<ItemAddSchemaGetResponse>
    {

    }

    public class ItemBarcodeUpdateRequest : BaseTopRequest<ItemBarcodeUpdateResponse>
    {
        public string SkuBarcodes { get; set; }
        public string SkuIds { get; set; }
        public long? ItemId { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes NumIid.
    /// </summary>
    public class ItemDeleteRequest : BaseTopRequest<ItemDeleteResponse>
    {

    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes Fields and NumIid.
    /// </summary>
    public class ItemGetRequest : BaseTopRequest<ItemGetResponse>
    {

    }

    public class ItemImgDeleteRequest : BaseTopRequest<ItemImgDeleteResponse>
    {
        public long? Id { get; set; }
        public bool? IsSixthPic { get; set; }
        public long? NumIid { get; set; }
    }

    public class ItemImgUploadRequest : BaseTopRequest<ItemImgUploadResponse>
    {
        public FileItem Image { get; set; }
        public bool? IsMajor { get; set; }
        public long? NumIid { get; set; }
        public long? Position { get; set; }
    }

    public class ItemIncrementUpdateSchemaGetRequest : BaseTopRequest<ItemIncrementUpdateSchemaGetResponse>
    {
        public long? ItemId { get; set; }
        public string UpdateFields { get; set; }
        public long? CategoryId { get; set; }
    }

    public class ItemPropimgDeleteRequest : BaseTopRequest<ItemPropimgDeleteResponse>
    {
        public long? Id { get; set; }
        public long? NumIid { get; set; }
    }

    public class ItemPropimgUploadRequest : BaseTopRequest<ItemPropimgUploadResponse>
    {
        public FileItem Image { get; set; }
        public long? NumIid { get; set; }
        public long? Position { get; set; }
        public string Properties { get; set; }
    }

    public class ItemQuantityUpdateRequest : BaseTopRequest<ItemQuantityUpdateResponse>
    {
        public long? NumIid { get; set; }
        public string OuterId { get; set; }
        public long? Quantity { get; set; }
        public long? Type { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes CategoryId, ProductId and XmlData.
    /// </summary>
    public class ItemSchemaAddRequest : BaseTopRequest<ItemSchemaAddResponse>
    {

    }

    public class ItemSchemaIncrementUpdateRequest : BaseTopRequest<ItemSchemaIncrementUpdateResponse>
    {
        public string Parameters { get; set; }
        public long? ItemId { get; set; }
    }

    public class ItemSchemaUpdateRequest : BaseTopRequest<ItemSchemaUpdateResponse>
    {
        public string XmlData { get; set; }
        public long? ItemId { get; set; }
    }

    public class ItemSellerGetRequest : BaseTopRequest<ItemSellerGetResponse>
    {
        public string Fields { get; set; }
        public long? NumIid { get; set; }
    }

    public class ItemSkuAddRequest : BaseTopRequest<ItemSkuAddResponse>
    {
        public long? NumIid { get; set; }
        public string OuterId { get; set; }
        public string Price { get; set; }
        public string Properties { get; set; }
        public long? Quantity { get; set; }
    }

    public class ItemSkuDeleteRequest : BaseTopRequest<ItemSkuDeleteResponse>
    {
        public long? ItemNum { get; set; }
        public long? NumIid { get; set; }
        public string Properties { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes Fields, SkuId, NumIid and Nick.
    /// </summary>
    public class ItemSkuGetRequest : BaseTopRequest<ItemSkuGetResponse>
    {

    }

    public class ItemSkuUpdateRequest : BaseTopRequest<ItemSkuUpdateResponse>
    {
        public long? NumIid { get; set; }
        public string OuterId { get; set; }
        public string Price { get; set; }
        public string Properties { get; set; }
        public long? Quantity { get; set; }
    }

    public class ItemSkusGetRequest : BaseTopRequest<ItemSkusGetResponse>
    {
        public string Fields { get; set; }
        public string NumIids { get; set; }
    }

    public class ItemUpdateRequest : BaseTopRequest<ItemUpdateResponse>
    {
        public long? AuctionPoint { get; set; }
        public string Barcode { get; set; }
        public string ChangeProp { get; set; }
        public long? Cid { get; set; }
        public string Desc { get; set; }
        public string DescModules { get; set; }
        public string FreightPayer { get; set; }
        public bool? HasDiscount { get; set; }
        public FileItem Image { get; set; }
        public string InputPids { get; set; }
        public string InputStr { get; set; }
        public string IsOffline { get; set; }
        public string LocationCity { get; set; }
        public string LocationState { get; set; }
        public long? NumIid { get; set; }
        public long? PostageId { get; set; }
        public string Price { get; set; }
        public string PropertyAlias { get; set; }
        public string Props { get; set; }
        public string SellerCids { get; set; }
        public string SellPoint { get; set; }
        public string SkuBarcode { get; set; }
        public string SkuOuterIds { get; set; }
        public string SkuPrices { get; set; }
        public string SkuProperties { get; set; }
        public string SkuQuantities { get; set; }
        public long? SubStock { get; set; }
        public string Title { get; set; }
        public bool? HasInvoice { get; set; }
        public bool? HasWarranty { get; set; }
        public string OuterId { get; set; }
        public long? ValidThru { get; set; }
    }

    public class ItemUpdateDelistingRequest : BaseTopRequest<ItemUpdateDelistingResponse>
    {
        public long? NumIid { get; set; }
    }

    public class ItemUpdateListingRequest : BaseTopRequest<ItemUpdateListingResponse>
    {
        public long? Num { get; set; }
        public long? NumIid { get; set; }
    }

    public class ItemUpdateSchemaGetRequest : BaseTopRequest<ItemUpdateSchemaGetResponse>
    {
        public long? ItemId { get; set; }
    }

    public class ItemcatsAuthorizeGetRequest : BaseTopRequest<ItemcatsAuthorizeGetResponse>
    {
        public string Fields { get; set; }
    }

    public class ItemcatsGetRequest : BaseTopRequest<ItemcatsGetResponse>
    {
        public string Fields { get; set; }
        public long? ParentCid { get; set; }
    }

    public class ItempropsGetRequest : BaseTopRequest<ItempropsGetResponse>
    {
        public string ChildPath { get; set; }
        public long? Cid { get; set; }
        public string Fields { get; set; }
        public long? Type { get; set; }
    }

    public class ItempropvaluesGetRequest : BaseTopRequest<ItempropvaluesGetResponse>
    {
        public long? Cid { get; set; }
        public string Fields { get; set; }
        public string Pvs { get; set; }
        public long? Type { get; set; }
    }

    public class ItemsCustomGetRequest : BaseTopRequest<ItemsCustomGetResponse>
    {
        public string Fields { get; set; }
        public string OuterId { get; set; }
    }

    public class ItemsInventoryGetRequest : BaseTopRequest<ItemsInventoryGetResponse>
    {
        public string Fields { get; set; }
        public string OrderBy { get; set; }
        public long? PageNo { get; set; }
        public long? PageSize { get; set; }
    }

    public class ItemsOnsaleGetRequest : BaseTopRequest<ItemsOnsaleGetResponse>
    {
        public string Fields { get; set; }
        public bool? IsTaobao { get; set; }
        public string OrderBy { get; set; }
        public long? PageNo { get; set; }
        public long? PageSize { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes ContactId, ContactName, Province, City
    /// and other address fields.
    /// </summary>
    public class LogisticsAddressModifyRequest : BaseTopRequest<LogisticsAddressModifyResponse>
    {

    }

    public class LogisticsCompaniesGetRequest : BaseTopRequest<LogisticsCompaniesGetResponse>
    {
        public string Fields { get; set; }
        public bool? IsRecommended { get; set; }
        public string OrderMode { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes Tid, OutSid and CompanyCode, among
    /// others.
    /// </summary>
    public class LogisticsConsignResendRequest : BaseTopRequest<LogisticsConsignResendResponse>
    {

    }

    public class LogisticsOfflineSendRequest : BaseTopRequest<LogisticsOfflineSendResponse>
    {
        public string CompanyCode { get; set; }
        public string OutSid { get; set; }
        public long? Tid { get; set; }
    }

    public class LogisticsTraceSearchRequest : BaseTopRequest<LogisticsTraceSearchResponse>
    {
        public string SellerNick { get; set; }
        public long? Tid { get; set; }
    }

    public class PictureCategoryGetRequest : BaseTopRequest<PictureCategoryGetResponse>
    {
        public long? ParentId { get; set; }
        public long? PictureCategoryId { get; set; }
        public string PictureCategoryName { get; set; }
    }

    public class PictureDeleteRequest : BaseTopRequest<PictureDeleteResponse>
    {
        public string PictureIds { get; set; }
    }

    public class PictureGetRequest : BaseTopRequest<PictureGetResponse>
    {
        public DateTime? EndDate { get; set; }
        public string OrderBy { get; set; }
        public long? PageNo { get; set; }
        public long? PageSize { get; set; }
        public long? PictureCategoryId { get; set; }
        public DateTime? StartDate { get; set; }
        public string Title { get; set; }
    }

    public class PictureUploadRequest : BaseTopRequest<PictureUploadResponse>
    {
        public string ImageInputTitle { get; set; }
        public FileItem Img { get; set; }
        public long? PictureCategoryId { get; set; }
    }

    public class ProductAddRequest : BaseTopRequest<ProductAddResponse>
    {
        public long? Cid { get; set; }
        public string CustomerProps { get; set; }
        public string Desc { get; set; }
        public FileItem Image { get; set; }
        public string Name { get; set; }
        public string OuterId { get; set; }
        public string Price { get; set; }
        public string Props { get; set; }
        public string SaleProps { get; set; }
        public string Binds { get; set; }
        public string ExtraInfo { get; set; }
        public string MarketId { get; set; }
        public DateTime? MarketTime { get; set; }
        public string PackingList { get; set; }
        public string PropertyAlias { get; set; }
        public string SellPt { get; set; }
        public string SuiteItemsStr { get; set; }
        public long? TemplateId { get; set; }
    }

    public class SellercatsListGetRequest : BaseTopRequest<SellercatsListGetResponse>
    {
        public string Nick { get; set; }
    }

    public class SkusCustomGetRequest : BaseTopRequest<SkusCustomGetResponse>
    {
        public string Fields { get; set; }
        public string OuterId { get; set; }
    }

    public class SkusQuantityUpdateRequest : BaseTopRequest<SkusQuantityUpdateResponse>
    {
        public long? NumIid { get; set; }
        public string OuteridQuantities { get; set; }
        public long? Type { get; set; }
    }

    public class TmallExchangeConsigngoodsRequest : BaseTopRequest<TmallExchangeConsigngoodsResponse>
    {
        public long? DisputeId { get; set; }
        public string Fields { get; set; }
        public string LogisticsCompanyName { get; set; }
        public string LogisticsNo { get; set; }
        public long? LogisticsType { get; set; }
    }

    public class TmallExchangeGetRequest : BaseTopRequest<TmallExchangeGetResponse>
    {
        public long? DisputeId { get; set; }
        public string Fields { get; set; }
    }

    public class TmallExchangeReceiveGetRequest : BaseTopRequest<TmallExchangeReceiveGetResponse>
    {
        public string DisputeStatusArray { get; set; }
        public string Fields { get; set; }
        public long? PageNo { get; set; }
        public long? PageSize { get; set; }
        public DateTime? StartCreatedTime { get; set; }
    }

    public class TmallItemAddSchemaGetRequest : BaseTopRequest<TmallItemAddSchemaGetResponse>
    {
        public long? CategoryId { get; set; }
        public bool? IsvInit { get; set; }
        public long? ProductId { get; set; }
    }

    public class TmallItemIncrementUpdateSchemaGetRequest : BaseTopRequest<TmallItemIncrementUpdateSchemaGetResponse>
    {
        public long? ItemId { get; set; }
    }

    public class TmallItemSchemaAddRequest : BaseTopRequest<TmallItemSchemaAddResponse>
    {
        public long? CategoryId { get; set; }
        public long? ProductId { get; set; }
        public string XmlData { get; set; }
    }

    public class TmallItemSchemaIncrementUpdateRequest : BaseTopRequest<TmallItemSchemaIncrementUpdateResponse>
    {
        public string XmlData { get; set; }
        public long? ItemId { get; set; }
    }

    public class TmallItemSchemaUpdateRequest : BaseTopRequest<TmallItemSchemaUpdateResponse>
    {
        public string XmlData { get; set; }
        public long? ItemId { get; set; }
    }

    public class TmallItemSizemappingTemplateCreateRequest : BaseTopRequest<TmallItemSizemappingTemplateCreateResponse>
    {
        public string TemplateContent { get; set; }
        public string TemplateName { get; set; }
    }

    public class TmallItemSizemappingTemplateDeleteRequest : BaseTopRequest<TmallItemSizemappingTemplateDeleteResponse>
    {
        public long? TemplateId { get; set; }
    }

    public class TmallItemSizemappingTemplateGetRequest : BaseTopRequest<TmallItemSizemappingTemplateGetResponse>
    {
        public long? TemplateId { get; set; }
    }

    public class TmallItemSizemappingTemplateUpdateRequest : BaseTopRequest<TmallItemSizemappingTemplateUpdateResponse>
    {
        public string TemplateContent { get; set; }
        public long? TemplateId { get; set; }
        public string TemplateName { get; set; }
    }

    public class TmallItemSizemappingTemplatesListRequest : BaseTopRequest<TmallItemSizemappingTemplatesListResponse>
    {

    }

    public class TmallItemUpdateSchemaGetRequest : BaseTopRequest<TmallItemUpdateSchemaGetResponse>
    {
        public long? ItemId { get; set; }
    }

    public class TmallProductAddSchemaGetRequest : BaseTopRequest<TmallProductAddSchemaGetResponse>
    {
        public long? BrandId { get; set; }
        public long? CategoryId { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes CategoryId.
    /// </summary>
    public class TmallProductMatchSchemaGetRequest : BaseTopRequest<TmallProductMatchSchemaGetResponse>
    {

    }

    public class TmallProductSchemaAddRequest : BaseTopRequest<TmallProductSchemaAddResponse>
    {
        public long? BrandId { get; set; }
        public long? CategoryId { get; set; }
        public string XmlData { get; set; }
    }

    /// <summary>
    /// Declares no parameters here; the SDK's class takes ProductId.
    /// </summary>
    public class TmallProductSchemaGetRequest : BaseTopRequest<TmallProductSchemaGetResponse>
    {

    }

    public class TmallProductSchemaMatchRequest : BaseTopRequest<TmallProductSchemaMatchResponse>
    {
        public long? CategoryId { get; set; }
        public string Propvalues { get; set; }
    }

    public class TmallProductSchemaUpdateRequest : BaseTopRequest<TmallProductSchemaUpdateResponse>
    {
        public long? ProductId { get; set; }
        public string XmlData { get; set; }
    }

    public class TmallProductUpdateSchemaGetRequest : BaseTopRequest<TmallProductUpdateSchemaGetResponse>
    {
        public long? ProductId { get; set; }
    }

    public class TraderatesGetRequest : BaseTopRequest<TraderatesGetResponse>
    {
        public DateTime? EndDate { get; set; }
        public string Fields { get; set; }
        public long? PageNo { get; set; }
        public long? PageSize { get; set; }
        public string RateType { get; set; }
        public string Role { get; set; }
        public DateTime? StartDate { get; set; }
        public bool? UseHasNext { get; set; }
    }

    public class TradesSoldIncrementGetRequest : BaseTopRequest<TradesSoldIncrementGetResponse>
    {
        public DateTime? EndModified { get; set; }
        public string ExtType { get; set; }
        public string Fields { get; set; }
        public long? PageNo { get; set; }
        public long? PageSize { get; set; }
        public DateTime? StartModified { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public bool? UseHasNext { get; set; }
    }

    public class UserSellerGetRequest : BaseTopRequest<UserSellerGetResponse>
    {
        public string Fields { get; set; }
    }

    public class WlbWaybillISearchRequest : BaseTopRequest<WlbWaybillISearchResponse>
    {
        public WaybillApplyRequest WaybillApplyRequest_ { get; set; }
    }

    /// <summary>
    /// 奇门发货单创建（taobao.qimen.deliveryorder.create）的请求报文，由 XmlSerializer 从
    /// &lt;request&gt; 读入；元素名为属性名的 camelCase。
    /// </summary>
    [XmlRoot("request")]
    public class DeliveryorderCreateRequest
    {
        [XmlElement("deliveryOrder")]
        public DeliveryOrderDomain DeliveryOrder { get; set; }

        [XmlArray("orderLines")]
        [XmlArrayItem("orderLine")]
        public List<OrderLineDomain> OrderLines { get; set; }

        [XmlElement("extendProps")]
        public string ExtendProps { get; set; }

        public class DeliveryOrderDomain
        {
            [XmlElement("deliveryOrderCode")]
            public string DeliveryOrderCode { get; set; }

            [XmlElement("placeOrderTime")]
            public string PlaceOrderTime { get; set; }

            [XmlElement("payTime")]
            public string PayTime { get; set; }

            [XmlElement("totalAmount")]
            public string TotalAmount { get; set; }

            [XmlElement("freight")]
            public string Freight { get; set; }

            [XmlElement("serviceFee")]
            public string ServiceFee { get; set; }

            [XmlElement("buyerNick")]
            public string BuyerNick { get; set; }

            [XmlElement("buyerMessage")]
            public string BuyerMessage { get; set; }

            [XmlElement("receiverInfo")]
            public ReceiverInfoDomain ReceiverInfo { get; set; }
        }

        /// <summary>
        /// This stub reads the elements receiverName, receiverMobile, receiverTel and
        /// receiverZipCode. The Qimen delivery-order message names them name, mobile, tel and
        /// zipCode inside receiverInfo, so those values stay null here.
        /// </summary>
        public class ReceiverInfoDomain
        {
            [XmlElement("receiverName")]
            public string ReceiverName { get; set; }

            [XmlElement("receiverMobile")]
            public string ReceiverMobile { get; set; }

            [XmlElement("receiverTel")]
            public string ReceiverTel { get; set; }

            [XmlElement("receiverZipCode")]
            public string ReceiverZipCode { get; set; }

            [XmlElement("province")]
            public string Province { get; set; }

            [XmlElement("city")]
            public string City { get; set; }

            [XmlElement("area")]
            public string Area { get; set; }

            [XmlElement("detailAddress")]
            public string DetailAddress { get; set; }
        }

        public class OrderLineDomain
        {
            [XmlElement("itemCode")]
            public string ItemCode { get; set; }

            [XmlElement("itemName")]
            public string ItemName { get; set; }

            [XmlElement("taobaoItemCode")]
            public string TaobaoItemCode { get; set; }

            [XmlElement("productCode")]
            public string ProductCode { get; set; }

            [XmlElement("skuProperty")]
            public string SkuProperty { get; set; }

            [XmlElement("actualQty")]
            public string ActualQty { get; set; }

            [XmlElement("amount")]
            public string Amount { get; set; }

            [XmlElement("discountAmount")]
            public string DiscountAmount { get; set; }

            [XmlElement("discountPrice")]
            public string DiscountPrice { get; set; }

            [XmlElement("referencePrice")]
            public string ReferencePrice { get; set; }

            [XmlElement("status")]
            public string Status { get; set; }
        }
    }

}
