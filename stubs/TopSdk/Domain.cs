// Stands in for Taobao's .NET SDK (Top.Api.Domain): the objects the answers carry (snake_case
// JSON fields, lists as Taobao wraps them).
using System;
using System.Collections.Generic;

namespace Top.Api.Domain
{
    public class Area
    {
        public string Name { get; set; }
        public long Id { get; set; }
        public long ParentId { get; set; }
        public long Type { get; set; }
        public string Zip { get; set; }
    }

    /// <summary>
    /// Holds only part of the SDK's Item, which also has fields such as Num, Nick and PicUrl. None
    /// of the classes here carry the SDK's TopObject base or its XmlElement and XmlArray names.
    /// </summary>
    public class Item
    {
        public string ApproveStatus { get; set; }
        public long Cid { get; set; }
        public string Desc { get; set; }
        public string DescModules { get; set; }
        public string InputPids { get; set; }
        public string InputStr { get; set; }
        public List<ItemImg> ItemImgs { get; set; }
        public long NumIid { get; set; }
        public string OuterId { get; set; }
        public string Price { get; set; }
        public long ProductId { get; set; }
        public string PropertyAlias { get; set; }
        public List<PropImg> PropImgs { get; set; }
        public string Props { get; set; }
        public List<Sku> Skus { get; set; }
        public string Title { get; set; }
        public string Created { get; set; }
    }

    public class ItemCat
    {
        public long Cid { get; set; }
        public bool IsParent { get; set; }
        public string Name { get; set; }
        public long ParentCid { get; set; }
    }

    /// <summary>
    /// Only Id is kept here; the SDK's ItemImg also has Url, Position and Created.
    /// </summary>
    public class ItemImg
    {
        public long Id { get; set; }
    }

    public class ItemProp
    {
        public long Pid { get; set; }
        public List<PropValue> PropValues { get; set; }
        public bool IsAllowAlias { get; set; }
        public bool IsColorProp { get; set; }
        public bool IsSaleProp { get; set; }
        public bool Must { get; set; }
        public string Name { get; set; }
        public long ParentPid { get; set; }
        public long SortOrder { get; set; }
    }

    public class LogisticsCompany
    {
        public string Code { get; set; }
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public class Order
    {
        public string AdjustFee { get; set; }
        public string Iid { get; set; }
        public string OuterIid { get; set; }
        public string OuterSkuId { get; set; }
        public string Payment { get; set; }
        public string PicPath { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public string TotalFee { get; set; }
        public string DivideOrderFee { get; set; }
        public long Num { get; set; }
    }

    public class Picture
    {
        public string PicturePath { get; set; }
        public long PictureId { get; set; }
        public bool Referenced { get; set; }
    }

    public class PictureCategory
    {
        public long PictureCategoryId { get; set; }
    }

    public class Product
    {
        public long ProductId { get; set; }
    }

    public class PropImg
    {
        public long Id { get; set; }
    }

    public class PropValue
    {
        public string Name { get; set; }
        public long Pid { get; set; }
        public long Vid { get; set; }
        public long Cid { get; set; }
        public bool IsParent { get; set; }
        public string NameAlias { get; set; }
        public long SortOrder { get; set; }
        public string Status { get; set; }
    }

    public class Refund
    {
        public string Sku { get; set; }
        public string Status { get; set; }
        public string CompanyName { get; set; }
        public long Num { get; set; }
        public long Oid { get; set; }
        public string RefundFee { get; set; }
        public long RefundId { get; set; }
        public string Sid { get; set; }
        public long Tid { get; set; }
        public string Title { get; set; }
    }

    public class SellerAuthorize
    {
        public List<ItemCat> ItemCats { get; set; }
    }

    public class SellerCat
    {
        public string Name { get; set; }
        public long Cid { get; set; }
        public long ParentCid { get; set; }
    }

    public class SizeMappingTemplate
    {
        public string TemplateContent { get; set; }
        public long TemplateId { get; set; }
        public string TemplateName { get; set; }
    }

    public class Sku
    {
        public long NumIid { get; set; }
        public string OuterId { get; set; }
        public string Price { get; set; }
        public string Properties { get; set; }
        public long Quantity { get; set; }
        public long SkuId { get; set; }
        public long WithHoldQuantity { get; set; }
        public string PropertiesName { get; set; }
    }

    public class Trade
    {
        public string BuyerAlipayNo { get; set; }
        public string CodFee { get; set; }
        public List<Order> Orders { get; set; }
        public string Payment { get; set; }
        public string PostFee { get; set; }
        public string ReceiverAddress { get; set; }
        public string ReceiverCity { get; set; }
        public string ReceiverName { get; set; }
        public string ReceiverPhone { get; set; }
        public string ReceiverState { get; set; }
        public string StepPaidFee { get; set; }
        public string BuyerEmail { get; set; }
        public string BuyerMemo { get; set; }
        public string BuyerMessage { get; set; }
        public string BuyerNick { get; set; }
        public string Created { get; set; }
        public string MarkDesc { get; set; }
        public string PayTime { get; set; }
        public string ReceiverDistrict { get; set; }
        public string ReceiverMobile { get; set; }
        public string ReceiverZip { get; set; }
        public string SellerMemo { get; set; }
        public string Status { get; set; }
        public long Tid { get; set; }
        public string TradeMemo { get; set; }
        public string Type { get; set; }
    }

    public class TradeRate
    {
        public string Created { get; set; }
        public string ItemPrice { get; set; }
        public bool ValidScore { get; set; }
        public string Content { get; set; }
        public string ItemTitle { get; set; }
        public string Nick { get; set; }
        public long NumIid { get; set; }
        public long Oid { get; set; }
        public string RatedNick { get; set; }
        public string Reply { get; set; }
        public string Result { get; set; }
        public string Role { get; set; }
        public long Tid { get; set; }
    }

    public class TransitStepInfo
    {
        public string StatusTime { get; set; }
        public string StatusDesc { get; set; }
    }

    /// <summary>
    /// Empty in this stub; the SDK's class carries the fields of an issued waybill, such as its
    /// waybill code.
    /// </summary>
    public class WaybillApplyNewInfo
    {

    }

    public class WaybillApplyRequest
    {
        public string CpCode { get; set; }
    }

    public class WaybillApplySubscriptionInfo
    {
        public List<WaybillBranchAccount> BranchAccountCols { get; set; }
    }

    public class WaybillBranchAccount
    {
        public string BranchName { get; set; }
        public long Quantity { get; set; }
    }

}
