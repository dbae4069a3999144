/*
 * Holds Lazada order data as string-valued data contracts and builds them from parsed JSON.
 * LazadaOrderModel.GetModel reads each order field from a JObject by key. It copies the Statuses
 * array into a new list and passes the nested AddressBilling and AddressShipping objects to those
 * classes' own GetModel methods. LazadaOrderItem and ShipmentProviders are plain contracts with no
 * parsing here. LazadaExcelModel is a row whose constructor fills in fixed seller and attribute
 * text. The DataMember Order values fix member order for a DataContractSerializer, and properties
 * without DataMember are left out of that output.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace CalriTra.Lazada {
    /// <summary>
    /// Every value is kept as the string form of its JSON token, so numeric fields such as Price or
    /// ItemsCount must be parsed by callers before any arithmetic.
    /// </summary>
    [DataContract]
    public class LazadaOrderModel {
        /// <summary>
        /// Order values start at 0 and rise by one, fixing the element sequence
        /// DataContractSerializer writes and expects when reading.
        /// </summary>
        [DataMember(Order = 0)]
        public string OrderId { get; set; }
        [DataMember(Order = 1)]
        public string CustomerFirstName { get; set; }
        [DataMember(Order = 2)]
        public string CustomerLastName { get; set; }
        [DataMember(Order = 3)]
        public string OrderNumber { get; set; }
        [DataMember(Order = 4)]
        public string PaymentMethod { get; set; }
        [DataMember(Order = 5)]
        public string Remarks { get; set; }
        [DataMember(Order = 6)]
        public string DeliveryInfo { get; set; }
        [DataMember(Order = 7)]
        public string Price { get; set; }
        [DataMember(Order = 8)]
        public string GiftOption { get; set; }
        [DataMember(Order = 9)]
        public string GiftMessage { get; set; }
        [DataMember(Order = 10)]
        public string CreatedAt { get; set; }
        [DataMember(Order = 11)]
        public string UpdatedAt { get; set; }
        [DataMember(Order = 12)]
        public AddressBilling addressBilling { get; set; }
        [DataMember(Order = 13)]
        public AddressShipping addressShipping { get; set; }
        [DataMember(Order = 14)]
        public string NationalRegistrationNumber { get; set; }
        [DataMember(Order = 15)]
        public string ItemsCount { get; set; }
        [DataMember(Order = 16)]
        public string PromisedShippingTimes { get; set; }
        [DataMember(Order = 17)]
        public string ExtraAttributes { get; set; }
        /// <summary>
        /// Statuses is the only collection member and serializes as a list of strings.
        /// </summary>
        [DataMember(Order = 18)]
        public List<string> Statuses { get; set; }
        /// <summary>
        /// VoucherCode, Voucher and ShippingFee carry no DataMember attribute, so a
        /// DataContractSerializer skips them even though GetModel fills them.
        /// </summary>
        public string VoucherCode { get; set; }
        public string Voucher { get; set; }
        public string ShippingFee { get; set; }

        /// <summary>
        /// Precondition: every key read below must exist in obj, because a missing key makes the
        /// indexer return null and the following ToString throws a NullReferenceException. A JSON
        /// null value instead gives an empty string, and a string token gives its text without
        /// quotes. For example, "Price": "12.50" is stored as 12.50.
        /// </summary>
        public static LazadaOrderModel GetModel(JObject obj) {
            LazadaOrderModel m = new LazadaOrderModel();
            m.OrderId = obj["OrderId"].ToString();
            m.CustomerFirstName = obj["CustomerFirstName"].ToString();
            m.CustomerLastName = obj["CustomerLastName"].ToString();
            m.OrderNumber = obj["OrderNumber"].ToString();
            m.PaymentMethod = obj["PaymentMethod"].ToString();
            m.Remarks = obj["Remarks"].ToString();
            m.DeliveryInfo = obj["DeliveryInfo"].ToString();
            m.Price = obj["Price"].ToString();
            m.GiftOption = obj["GiftOption"].ToString();
            m.GiftMessage = obj["GiftMessage"].ToString();
            m.VoucherCode = obj["VoucherCode"].ToString();
            m.CreatedAt = obj["CreatedAt"].ToString();
            m.UpdatedAt = obj["UpdatedAt"].ToString();
            m.GiftMessage = obj["GiftMessage"].ToString();
            // Statuses is rebuilt on every call, so the model never shares a list with the
            // JObject.
            m.Statuses = new List<string>();
            // The cast needs Statuses to be a JSON array. A missing key yields null and the
            // foreach throws, while a non-array token throws InvalidCastException. An empty array
            // leaves an empty list.
            JArray j1 = (JArray)obj["Statuses"];
            foreach (var ss in j1) {
                // The explicit string conversion turns a JSON null entry into a null string and
                // keeps it in the list. An object or array entry cannot be converted and throws.
                string s = (string)ss;
                m.Statuses.Add(s);
            }
            m.NationalRegistrationNumber = obj["NationalRegistrationNumber"].ToString();
            m.ItemsCount = obj["ItemsCount"].ToString();
            m.PromisedShippingTimes = obj["PromisedShippingTimes"].ToString();
            // If ExtraAttributes holds an object or array, ToString stores its whole JSON text, so
            // callers must parse it again to reach inner values.
            m.ExtraAttributes = obj["ExtraAttributes"].ToString();
            m.Voucher = obj["Voucher"].ToString();
            m.ShippingFee = obj["ShippingFee"].ToString();
            // Both address values must be JSON objects. A JSON null here is a JValue and fails the
            // JObject cast, while a missing key passes null on, so the nested GetModel throws on
            // its first lookup.
            m.addressBilling = AddressBilling.GetModel((JObject)obj["AddressBilling"]);
            m.addressShipping = AddressShipping.GetModel((JObject)obj["AddressShipping"]);
            return m;
        }

    }
    /// <summary>
    /// Billing address parsed from the order's AddressBilling object. Its members match
    /// AddressShipping one for one.
    /// </summary>
    [DataContract]
    public class AddressBilling {
        [DataMember(Order = 0)]
        public string FirstName { get; set; }
        [DataMember(Order = 1)]
        public string LastName { get; set; }
        [DataMember(Order = 2)]
        public string Phone { get; set; }
        [DataMember(Order = 3)]
        public string Phone2 { get; set; }
        [DataMember(Order = 4)]
        public string Address1 { get; set; }
        [DataMember(Order = 5)]
        public string Address2 { get; set; }
        [DataMember(Order = 6)]
        public string CustomerEmail { get; set; }
        [DataMember(Order = 7)]
        public string City { get; set; }
        [DataMember(Order = 8)]
        public string PostCode { get; set; }
        [DataMember(Order = 9)]
        public string Country { get; set; }
        /// <summary>
        /// Address3 to Address5 are filled by GetModel but have no DataMember, so
        /// DataContractSerializer output contains only the ten ordered members.
        /// </summary>
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Address5 { get; set; }
        /// <summary>
        /// Copies each key by name with the same rules as LazadaOrderModel.GetModel: a missing key
        /// throws, and a JSON null becomes an empty string.
        /// </summary>
        public static AddressBilling GetModel(JObject obj) {
            AddressBilling m = new AddressBilling();
            m.FirstName = obj["FirstName"].ToString();
            m.LastName = obj["LastName"].ToString();
            m.Phone = obj["Phone"].ToString();
            m.Address1 = obj["Address1"].ToString();
            m.Address2 = obj["Address2"].ToString();
            m.Address3 = obj["Address3"].ToString();
            m.Address4 = obj["Address4"].ToString();
            m.Address5 = obj["Address5"].ToString();
            m.CustomerEmail = obj["CustomerEmail"].ToString();
            m.City = obj["City"].ToString();
            m.PostCode = obj["PostCode"].ToString();
            m.Country = obj["Country"].ToString();
            return m;
        }
    }
    /// <summary>
    /// Shipping counterpart of AddressBilling, filled from the order's AddressShipping object.
    /// </summary>
    [DataContract]
    public class AddressShipping {
        [DataMember(Order = 0)]
        public string FirstName { get; set; }
        [DataMember(Order = 1)]
        public string LastName { get; set; }
        [DataMember(Order = 2)]
        public string Phone { get; set; }
        [DataMember(Order = 3)]
        public string Phone2 { get; set; }
        [DataMember(Order = 4)]
        public string Address1 { get; set; }
        [DataMember(Order = 5)]
        public string Address2 { get; set; }
        [DataMember(Order = 6)]
        public string CustomerEmail { get; set; }
        [DataMember(Order = 7)]
        public string City { get; set; }
        [DataMember(Order = 8)]
        public string PostCode { get; set; }
        [DataMember(Order = 9)]
        public string Country { get; set; }
        /// <summary>
        /// As in AddressBilling, these three are set by GetModel but left out of serialized output.
        /// </summary>
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Address5 { get; set; }
        /// <summary>
        /// Same key-by-key copy as AddressBilling.GetModel, so both address types fail on the same
        /// missing keys.
        /// </summary>
        public static AddressShipping GetModel(JObject obj) {
            AddressShipping m = new AddressShipping();
            m.FirstName = obj["FirstName"].ToString();
            m.LastName = obj["LastName"].ToString();
            m.Phone = obj["Phone"].ToString();
            m.Address1 = obj["Address1"].ToString();
            m.Address2 = obj["Address2"].ToString();
            m.Address3 = obj["Address3"].ToString();
            m.Address4 = obj["Address4"].ToString();
            m.Address5 = obj["Address5"].ToString();
            m.CustomerEmail = obj["CustomerEmail"].ToString();
            m.City = obj["City"].ToString();
            m.PostCode = obj["PostCode"].ToString();
            m.Country = obj["Country"].ToString();
            return m;
        }
    }
    /// <summary>
    /// One line of an order, held as string contract members. No method here builds it from JSON,
    /// and it refers to its order only through the OrderId string.
    /// </summary>
    [DataContract]
    public class LazadaOrderItem {
        [DataMember(Order = 0)]
        public string OrderItemId { get; set; }
        [DataMember(Order = 1)]
        public string ShopId { get; set; }
        [DataMember(Order = 2)]
        public string OrderId { get; set; }
        [DataMember(Order = 3)]
        public string Name { get; set; }
        [DataMember(Order = 4)]
        public string Sku { get; set; }
        [DataMember(Order = 5)]
        public string ShopSku { get; set; }
        [DataMember(Order = 6)]
        public string ShippingType { get; set; }
        [DataMember(Order = 7)]
        public string ItemPrice { get; set; }
        [DataMember(Order = 8)]
        public string PaidPrice { get; set; }
        [DataMember(Order = 9)]
        public string Currency { get; set; }
        [DataMember(Order = 10)]
        public string WalletCredits { get; set; }
        [DataMember(Order = 11)]
        public string TaxAmount { get; set; }
        [DataMember(Order = 12)]
        public string ShippingAmount { get; set; }
        [DataMember(Order = 13)]
        public string ShippingServiceCost { get; set; }
        [DataMember(Order = 14)]
        public string VoucherAmount { get; set; }
        [DataMember(Order = 15)]
        public string VoucherCode { get; set; }
        /// <summary>
        /// Status is a single string here, unlike the Statuses list on LazadaOrderModel.
        /// </summary>
        [DataMember(Order = 16)]
        public string Status { get; set; }
        [DataMember(Order = 17)]
        public string ShipmentProvider { get; set; }
        [DataMember(Order = 18)]
        public string IsDigital { get; set; }
        [DataMember(Order = 19)]
        public string DigitalDeliveryInfo { get; set; }
        [DataMember(Order = 20)]
        public string TrackingCode { get; set; }
        [DataMember(Order = 21)]
        public string TrackingCodePre { get; set; }
        [DataMember(Order = 22)]
        public string Reason { get; set; }
        [DataMember(Order = 23)]
        public string ReasonDetail { get; set; }
        [DataMember(Order = 24)]
        public string PurchaseOrderId { get; set; }
        [DataMember(Order = 25)]
        public string PurchaseOrderNumber { get; set; }
        [DataMember(Order = 26)]
        public string PackageId { get; set; }
        [DataMember(Order = 27)]
        public string PromisedShippingTime { get; set; }
        [DataMember(Order = 28)]
        public string ExtraAttributes { get; set; }
        [DataMember(Order = 29)]
        public string ShippingProviderType { get; set; }
        [DataMember(Order = 30)]
        public string CreatedAt { get; set; }
        [DataMember(Order = 31)]
        public string UpdatedAt { get; set; }
        [DataMember(Order = 32)]
        public string ReturnStatus { get; set; }
        [DataMember(Order = 33)]
        public string productMainImage { get; set; }
        [DataMember(Order = 34)]
        public string Variation { get; set; }
        [DataMember(Order = 35)]
        public string ProductDetailUrl { get; set; }
    }
    /// <summary>
    /// Shipment provider record. Default, ApiIntegration and Cod are stored as strings, so flag
    /// checks compare text rather than booleans.
    /// </summary>
    [DataContract]
    public class ShipmentProviders {
        [DataMember(Order = 0)]
        public string name { get; set; }
        [DataMember(Order = 1)]
        public string Default { get; set; }
        [DataMember(Order = 2)]
        public string ApiIntegration { get; set; }
        [DataMember(Order = 3)]
        public string Cod { get; set; }
        /// <summary>
        /// TrackingCodeValidationRegex is kept as plain text; nothing here compiles or applies it.
        /// </summary>
        [DataMember(Order = 4)]
        public string TrackingCodeValidationRegex { get; set; }
        [DataMember(Order = 5)]
        public string TrackingCodeExample { get; set; }
        [DataMember(Order = 6)]
        public string TrackingUrl { get; set; }
        [DataMember(Order = 7)]
        public string EnabledDeliveryOptions { get; set; }
    }
    /// <summary>
    /// Spreadsheet row type with no DataContract attribute, so DataContractSerializer uses its
    /// default rules for it rather than the ordered-member contract used above.
    /// </summary>
    public class LazadaExcelModel {
        public string venture { get; set; }
        public string SellerName { get; set; }
        public string LazadaSKU { get; set; }
        /// <summary>
        /// GroupIdentifier is the only numeric member and comes straight from the constructor's
        /// index argument.
        /// </summary>
        public int GroupIdentifier { get; set; }
        public string attributeName1 { get; set; }
        public string sku { get; set; }
        public string colorSku { get; set; }
        /// <summary>
        /// Sets LazadaSKU, GroupIdentifier and venture from the arguments, and fixes SellerName and
        /// attributeName1 to constant text. The sku and colorSku members stay null until a caller
        /// assigns them. For example, new LazadaExcelModel(m, s, 3) yields a row with venture m,
        /// LazadaSKU s and GroupIdentifier 3.
        /// </summary>
        public LazadaExcelModel(string market,string shopsku,int index) {
            this.LazadaSKU = shopsku;
            this.GroupIdentifier = index;
            this.venture = market;
            this.SellerName = "Northwind Fashion Store";
            this.attributeName1 = "Color Family";
        }
    }
}
