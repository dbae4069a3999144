/*
 * Three property bags describe one order: the order holds a shipping and a billing address of the
 * same shape, plus a list of line items. Every value except the item id is kept as text, so
 * amounts and times arrive exactly as sent and are parsed nowhere here.
 */
using System.Collections.Generic;

namespace UnionMallSync.LazadaNew
{
    /// <summary>
    /// 订单报文（/order/get, /orders/get 的 data），属性名与 Lazada 返回的 JSON 字段同名，
    /// 由 JavaScriptSerializer 直接反序列化。
    /// </summary>
    public class LazadaOrderModel
    {
        public string order_id { get; set; }
        public string order_number { get; set; }
        public string remarks { get; set; }
        public string payment_method { get; set; }
        public string created_at { get; set; }
        /// <summary>
        /// A string like the other amounts; a caller that adds fees to item prices must parse both
        /// first.
        /// </summary>
        public string shipping_fee { get; set; }
        /// <summary>
        /// When the answer has no such object, the property stays null, so readers of address
        /// fields should check it first.
        /// </summary>
        public LazadaOrderAddress address_shipping { get; set; }
        public LazadaOrderAddress address_billing { get; set; }
        /// <summary>
        /// 订单明细，由 /order/items/get 另行取得后填入
        /// </summary>
        public List<LazadaOrderItem> Items { get; set; }
    }

    /// <summary>
    /// 收货/账单地址
    /// </summary>
    public class LazadaOrderAddress
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string phone { get; set; }
        public string phone2 { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }
        public string post_code { get; set; }
    }

    /// <summary>
    /// 订单明细（/order/items/get 的 data 每一项）
    /// </summary>
    public class LazadaOrderItem
    {
        /// <summary>
        /// The only numeric property; every other field here is a string.
        /// </summary>
        public long order_item_id { get; set; }
        public string shop_sku { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        public string shipping_type { get; set; }
        /// <summary>
        /// Item price, paid price and voucher amount stay as the answer's text, so the difference
        /// between price and paid price has to be computed after parsing.
        /// </summary>
        public string item_price { get; set; }
        public string paid_price { get; set; }
        public string voucher_amount { get; set; }
    }
}
