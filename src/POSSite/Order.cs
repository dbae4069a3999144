namespace UnionMallSync.POSSite {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Order", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public class Order : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _AddressStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _BackOrderChangedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _BackOrderModeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _BalanceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _BalanceStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _BatchBOXIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _BatchIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _BoxNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _BoxTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _BrandField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _BtimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _CardPriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _CashierTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _CatchField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _CfromField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _CfromNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _ChangePointField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _CheckBackOrderStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _CheckNormalOrderStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _CheckedBackorderAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _CheckedGoodsAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _CheckedGoodsQtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OrderDetail[] _CheckedOrderDetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _CodPayTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _CodTotalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _CouponField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _CtdescField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _CtimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _CurrencyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid _CustomerIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _EMSUploadIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _EmoneyStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _ExistsBackOrderItemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ExpressCompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ExpressNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ExpressNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ExpressTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _FreightField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _GiftCardNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _GiftCardTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _GiftPointField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _GoodSPointField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _GoodsAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _GoodsQtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _HoldStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _ISTigerposOrderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _InspectStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _IsINVOIField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _IsNewField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _JmrateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _LevelDescField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _LocationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _LocationStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid _MachineIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _MallIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _MarketField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _MarketNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _NormalChangedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhbadrField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhbcntField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhbfnaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid _OhbgidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhblnaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhbrmkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhbstaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhbtelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhbzipField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OhfromField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid _OhrgidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid _OhvcifField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _OrderBalanceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _OrderCompleteTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OrderDetail[] _OrderDetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _OrderIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _OrderPantSQtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OrderProperty[] _OrderPropertysField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _OutlerStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _PantsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _PantsStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _PayBitField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _PayDescField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _PayStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _PayTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _PayTypeNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _PaytypePriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _PointDeductionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _PointDeductionMoneyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _PointStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _PosField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _PosBeginTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _PosCompleteTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _PosErrField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _PosStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _PosStat2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OrderDetail[] _PostedOrderDetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _PtimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _RealPayField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _RealPointField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Receiver _ReceiverField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _RegisterNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OrderRemark[] _RemarksField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _ReturnStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _SfromField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ShipTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _SkunCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _StdescField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _SumPantSQtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _SuspiciousField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _TigerInvoiceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _TigerposOrderStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _TigerposTransferIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _UserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _UserEMoneyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _UserPointField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _UserRemarkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _UserTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _WWSCardNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _WWSCardStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid _WWSIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _WholesaleStatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _buyidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ddcustField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _posshopField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _weightField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private crsalh salhField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _AddressStat {
            get {
                return this._AddressStatField;
            }
            set {
                if ((this._AddressStatField.Equals(value) != true)) {
                    this._AddressStatField = value;
                    this.RaisePropertyChanged("_AddressStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _BackOrderChanged {
            get {
                return this._BackOrderChangedField;
            }
            set {
                if ((this._BackOrderChangedField.Equals(value) != true)) {
                    this._BackOrderChangedField = value;
                    this.RaisePropertyChanged("_BackOrderChanged");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _BackOrderMode {
            get {
                return this._BackOrderModeField;
            }
            set {
                if ((this._BackOrderModeField.Equals(value) != true)) {
                    this._BackOrderModeField = value;
                    this.RaisePropertyChanged("_BackOrderMode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _Balance {
            get {
                return this._BalanceField;
            }
            set {
                if ((this._BalanceField.Equals(value) != true)) {
                    this._BalanceField = value;
                    this.RaisePropertyChanged("_Balance");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _BalanceStat {
            get {
                return this._BalanceStatField;
            }
            set {
                if ((this._BalanceStatField.Equals(value) != true)) {
                    this._BalanceStatField = value;
                    this.RaisePropertyChanged("_BalanceStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _BatchBOXID {
            get {
                return this._BatchBOXIDField;
            }
            set {
                if ((object.ReferenceEquals(this._BatchBOXIDField, value) != true)) {
                    this._BatchBOXIDField = value;
                    this.RaisePropertyChanged("_BatchBOXID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _BatchID {
            get {
                return this._BatchIDField;
            }
            set {
                if ((object.ReferenceEquals(this._BatchIDField, value) != true)) {
                    this._BatchIDField = value;
                    this.RaisePropertyChanged("_BatchID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _BoxName {
            get {
                return this._BoxNameField;
            }
            set {
                if ((object.ReferenceEquals(this._BoxNameField, value) != true)) {
                    this._BoxNameField = value;
                    this.RaisePropertyChanged("_BoxName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _BoxType {
            get {
                return this._BoxTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._BoxTypeField, value) != true)) {
                    this._BoxTypeField = value;
                    this.RaisePropertyChanged("_BoxType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Brand {
            get {
                return this._BrandField;
            }
            set {
                if ((object.ReferenceEquals(this._BrandField, value) != true)) {
                    this._BrandField = value;
                    this.RaisePropertyChanged("_Brand");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _Btime {
            get {
                return this._BtimeField;
            }
            set {
                if ((this._BtimeField.Equals(value) != true)) {
                    this._BtimeField = value;
                    this.RaisePropertyChanged("_Btime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _CardPrice {
            get {
                return this._CardPriceField;
            }
            set {
                if ((this._CardPriceField.Equals(value) != true)) {
                    this._CardPriceField = value;
                    this.RaisePropertyChanged("_CardPrice");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _CashierType {
            get {
                return this._CashierTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._CashierTypeField, value) != true)) {
                    this._CashierTypeField = value;
                    this.RaisePropertyChanged("_CashierType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _Catch {
            get {
                return this._CatchField;
            }
            set {
                if ((this._CatchField.Equals(value) != true)) {
                    this._CatchField = value;
                    this.RaisePropertyChanged("_Catch");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Cfrom {
            get {
                return this._CfromField;
            }
            set {
                if ((object.ReferenceEquals(this._CfromField, value) != true)) {
                    this._CfromField = value;
                    this.RaisePropertyChanged("_Cfrom");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _CfromName {
            get {
                return this._CfromNameField;
            }
            set {
                if ((object.ReferenceEquals(this._CfromNameField, value) != true)) {
                    this._CfromNameField = value;
                    this.RaisePropertyChanged("_CfromName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _ChangePoint {
            get {
                return this._ChangePointField;
            }
            set {
                if ((this._ChangePointField.Equals(value) != true)) {
                    this._ChangePointField = value;
                    this.RaisePropertyChanged("_ChangePoint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _CheckBackOrderStat {
            get {
                return this._CheckBackOrderStatField;
            }
            set {
                if ((this._CheckBackOrderStatField.Equals(value) != true)) {
                    this._CheckBackOrderStatField = value;
                    this.RaisePropertyChanged("_CheckBackOrderStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _CheckNormalOrderStat {
            get {
                return this._CheckNormalOrderStatField;
            }
            set {
                if ((this._CheckNormalOrderStatField.Equals(value) != true)) {
                    this._CheckNormalOrderStatField = value;
                    this.RaisePropertyChanged("_CheckNormalOrderStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _CheckedBackorderAmount {
            get {
                return this._CheckedBackorderAmountField;
            }
            set {
                if ((this._CheckedBackorderAmountField.Equals(value) != true)) {
                    this._CheckedBackorderAmountField = value;
                    this.RaisePropertyChanged("_CheckedBackorderAmount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _CheckedGoodsAmount {
            get {
                return this._CheckedGoodsAmountField;
            }
            set {
                if ((this._CheckedGoodsAmountField.Equals(value) != true)) {
                    this._CheckedGoodsAmountField = value;
                    this.RaisePropertyChanged("_CheckedGoodsAmount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _CheckedGoodsQty {
            get {
                return this._CheckedGoodsQtyField;
            }
            set {
                if ((this._CheckedGoodsQtyField.Equals(value) != true)) {
                    this._CheckedGoodsQtyField = value;
                    this.RaisePropertyChanged("_CheckedGoodsQty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OrderDetail[] _CheckedOrderDetails {
            get {
                return this._CheckedOrderDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this._CheckedOrderDetailsField, value) != true)) {
                    this._CheckedOrderDetailsField = value;
                    this.RaisePropertyChanged("_CheckedOrderDetails");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _CodPayType {
            get {
                return this._CodPayTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._CodPayTypeField, value) != true)) {
                    this._CodPayTypeField = value;
                    this.RaisePropertyChanged("_CodPayType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _CodTotal {
            get {
                return this._CodTotalField;
            }
            set {
                if ((this._CodTotalField.Equals(value) != true)) {
                    this._CodTotalField = value;
                    this.RaisePropertyChanged("_CodTotal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _Coupon {
            get {
                return this._CouponField;
            }
            set {
                if ((this._CouponField.Equals(value) != true)) {
                    this._CouponField = value;
                    this.RaisePropertyChanged("_Coupon");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ctdesc {
            get {
                return this._CtdescField;
            }
            set {
                if ((object.ReferenceEquals(this._CtdescField, value) != true)) {
                    this._CtdescField = value;
                    this.RaisePropertyChanged("_Ctdesc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _Ctime {
            get {
                return this._CtimeField;
            }
            set {
                if ((this._CtimeField.Equals(value) != true)) {
                    this._CtimeField = value;
                    this.RaisePropertyChanged("_Ctime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Currency {
            get {
                return this._CurrencyField;
            }
            set {
                if ((object.ReferenceEquals(this._CurrencyField, value) != true)) {
                    this._CurrencyField = value;
                    this.RaisePropertyChanged("_Currency");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid _CustomerID {
            get {
                return this._CustomerIDField;
            }
            set {
                if ((this._CustomerIDField.Equals(value) != true)) {
                    this._CustomerIDField = value;
                    this.RaisePropertyChanged("_CustomerID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _EMSUploadID {
            get {
                return this._EMSUploadIDField;
            }
            set {
                if ((object.ReferenceEquals(this._EMSUploadIDField, value) != true)) {
                    this._EMSUploadIDField = value;
                    this.RaisePropertyChanged("_EMSUploadID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _EmoneyStat {
            get {
                return this._EmoneyStatField;
            }
            set {
                if ((this._EmoneyStatField.Equals(value) != true)) {
                    this._EmoneyStatField = value;
                    this.RaisePropertyChanged("_EmoneyStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _ExistsBackOrderItem {
            get {
                return this._ExistsBackOrderItemField;
            }
            set {
                if ((this._ExistsBackOrderItemField.Equals(value) != true)) {
                    this._ExistsBackOrderItemField = value;
                    this.RaisePropertyChanged("_ExistsBackOrderItem");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ExpressCompany {
            get {
                return this._ExpressCompanyField;
            }
            set {
                if ((object.ReferenceEquals(this._ExpressCompanyField, value) != true)) {
                    this._ExpressCompanyField = value;
                    this.RaisePropertyChanged("_ExpressCompany");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ExpressName {
            get {
                return this._ExpressNameField;
            }
            set {
                if ((object.ReferenceEquals(this._ExpressNameField, value) != true)) {
                    this._ExpressNameField = value;
                    this.RaisePropertyChanged("_ExpressName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ExpressNumber {
            get {
                return this._ExpressNumberField;
            }
            set {
                if ((object.ReferenceEquals(this._ExpressNumberField, value) != true)) {
                    this._ExpressNumberField = value;
                    this.RaisePropertyChanged("_ExpressNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ExpressType {
            get {
                return this._ExpressTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._ExpressTypeField, value) != true)) {
                    this._ExpressTypeField = value;
                    this.RaisePropertyChanged("_ExpressType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _Freight {
            get {
                return this._FreightField;
            }
            set {
                if ((this._FreightField.Equals(value) != true)) {
                    this._FreightField = value;
                    this.RaisePropertyChanged("_Freight");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _GiftCardName {
            get {
                return this._GiftCardNameField;
            }
            set {
                if ((object.ReferenceEquals(this._GiftCardNameField, value) != true)) {
                    this._GiftCardNameField = value;
                    this.RaisePropertyChanged("_GiftCardName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _GiftCardType {
            get {
                return this._GiftCardTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._GiftCardTypeField, value) != true)) {
                    this._GiftCardTypeField = value;
                    this.RaisePropertyChanged("_GiftCardType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _GiftPoint {
            get {
                return this._GiftPointField;
            }
            set {
                if ((this._GiftPointField.Equals(value) != true)) {
                    this._GiftPointField = value;
                    this.RaisePropertyChanged("_GiftPoint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _GoodSPoint {
            get {
                return this._GoodSPointField;
            }
            set {
                if ((this._GoodSPointField.Equals(value) != true)) {
                    this._GoodSPointField = value;
                    this.RaisePropertyChanged("_GoodSPoint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _GoodsAmount {
            get {
                return this._GoodsAmountField;
            }
            set {
                if ((this._GoodsAmountField.Equals(value) != true)) {
                    this._GoodsAmountField = value;
                    this.RaisePropertyChanged("_GoodsAmount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _GoodsQty {
            get {
                return this._GoodsQtyField;
            }
            set {
                if ((this._GoodsQtyField.Equals(value) != true)) {
                    this._GoodsQtyField = value;
                    this.RaisePropertyChanged("_GoodsQty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _HoldStat {
            get {
                return this._HoldStatField;
            }
            set {
                if ((this._HoldStatField.Equals(value) != true)) {
                    this._HoldStatField = value;
                    this.RaisePropertyChanged("_HoldStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _ISTigerposOrder {
            get {
                return this._ISTigerposOrderField;
            }
            set {
                if ((this._ISTigerposOrderField.Equals(value) != true)) {
                    this._ISTigerposOrderField = value;
                    this.RaisePropertyChanged("_ISTigerposOrder");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _InspectStat {
            get {
                return this._InspectStatField;
            }
            set {
                if ((object.ReferenceEquals(this._InspectStatField, value) != true)) {
                    this._InspectStatField = value;
                    this.RaisePropertyChanged("_InspectStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _IsINVOI {
            get {
                return this._IsINVOIField;
            }
            set {
                if ((this._IsINVOIField.Equals(value) != true)) {
                    this._IsINVOIField = value;
                    this.RaisePropertyChanged("_IsINVOI");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _IsNew {
            get {
                return this._IsNewField;
            }
            set {
                if ((this._IsNewField.Equals(value) != true)) {
                    this._IsNewField = value;
                    this.RaisePropertyChanged("_IsNew");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _Jmrate {
            get {
                return this._JmrateField;
            }
            set {
                if ((this._JmrateField.Equals(value) != true)) {
                    this._JmrateField = value;
                    this.RaisePropertyChanged("_Jmrate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _LevelDesc {
            get {
                return this._LevelDescField;
            }
            set {
                if ((object.ReferenceEquals(this._LevelDescField, value) != true)) {
                    this._LevelDescField = value;
                    this.RaisePropertyChanged("_LevelDesc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Location {
            get {
                return this._LocationField;
            }
            set {
                if ((object.ReferenceEquals(this._LocationField, value) != true)) {
                    this._LocationField = value;
                    this.RaisePropertyChanged("_Location");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _LocationStat {
            get {
                return this._LocationStatField;
            }
            set {
                if ((this._LocationStatField.Equals(value) != true)) {
                    this._LocationStatField = value;
                    this.RaisePropertyChanged("_LocationStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid _MachineID {
            get {
                return this._MachineIDField;
            }
            set {
                if ((this._MachineIDField.Equals(value) != true)) {
                    this._MachineIDField = value;
                    this.RaisePropertyChanged("_MachineID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _MallID {
            get {
                return this._MallIDField;
            }
            set {
                if ((object.ReferenceEquals(this._MallIDField, value) != true)) {
                    this._MallIDField = value;
                    this.RaisePropertyChanged("_MallID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Market {
            get {
                return this._MarketField;
            }
            set {
                if ((object.ReferenceEquals(this._MarketField, value) != true)) {
                    this._MarketField = value;
                    this.RaisePropertyChanged("_Market");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _MarketName {
            get {
                return this._MarketNameField;
            }
            set {
                if ((object.ReferenceEquals(this._MarketNameField, value) != true)) {
                    this._MarketNameField = value;
                    this.RaisePropertyChanged("_MarketName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _NormalChanged {
            get {
                return this._NormalChangedField;
            }
            set {
                if ((this._NormalChangedField.Equals(value) != true)) {
                    this._NormalChangedField = value;
                    this.RaisePropertyChanged("_NormalChanged");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohbadr {
            get {
                return this._OhbadrField;
            }
            set {
                if ((object.ReferenceEquals(this._OhbadrField, value) != true)) {
                    this._OhbadrField = value;
                    this.RaisePropertyChanged("_Ohbadr");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohbcnt {
            get {
                return this._OhbcntField;
            }
            set {
                if ((object.ReferenceEquals(this._OhbcntField, value) != true)) {
                    this._OhbcntField = value;
                    this.RaisePropertyChanged("_Ohbcnt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohbfna {
            get {
                return this._OhbfnaField;
            }
            set {
                if ((object.ReferenceEquals(this._OhbfnaField, value) != true)) {
                    this._OhbfnaField = value;
                    this.RaisePropertyChanged("_Ohbfna");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid _Ohbgid {
            get {
                return this._OhbgidField;
            }
            set {
                if ((this._OhbgidField.Equals(value) != true)) {
                    this._OhbgidField = value;
                    this.RaisePropertyChanged("_Ohbgid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohblna {
            get {
                return this._OhblnaField;
            }
            set {
                if ((object.ReferenceEquals(this._OhblnaField, value) != true)) {
                    this._OhblnaField = value;
                    this.RaisePropertyChanged("_Ohblna");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohbrmk {
            get {
                return this._OhbrmkField;
            }
            set {
                if ((object.ReferenceEquals(this._OhbrmkField, value) != true)) {
                    this._OhbrmkField = value;
                    this.RaisePropertyChanged("_Ohbrmk");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohbsta {
            get {
                return this._OhbstaField;
            }
            set {
                if ((object.ReferenceEquals(this._OhbstaField, value) != true)) {
                    this._OhbstaField = value;
                    this.RaisePropertyChanged("_Ohbsta");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohbtel {
            get {
                return this._OhbtelField;
            }
            set {
                if ((object.ReferenceEquals(this._OhbtelField, value) != true)) {
                    this._OhbtelField = value;
                    this.RaisePropertyChanged("_Ohbtel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohbzip {
            get {
                return this._OhbzipField;
            }
            set {
                if ((object.ReferenceEquals(this._OhbzipField, value) != true)) {
                    this._OhbzipField = value;
                    this.RaisePropertyChanged("_Ohbzip");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Ohfrom {
            get {
                return this._OhfromField;
            }
            set {
                if ((object.ReferenceEquals(this._OhfromField, value) != true)) {
                    this._OhfromField = value;
                    this.RaisePropertyChanged("_Ohfrom");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid _Ohrgid {
            get {
                return this._OhrgidField;
            }
            set {
                if ((this._OhrgidField.Equals(value) != true)) {
                    this._OhrgidField = value;
                    this.RaisePropertyChanged("_Ohrgid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid _Ohvcif {
            get {
                return this._OhvcifField;
            }
            set {
                if ((this._OhvcifField.Equals(value) != true)) {
                    this._OhvcifField = value;
                    this.RaisePropertyChanged("_Ohvcif");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _OrderBalance {
            get {
                return this._OrderBalanceField;
            }
            set {
                if ((this._OrderBalanceField.Equals(value) != true)) {
                    this._OrderBalanceField = value;
                    this.RaisePropertyChanged("_OrderBalance");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _OrderCompleteTime {
            get {
                return this._OrderCompleteTimeField;
            }
            set {
                if ((this._OrderCompleteTimeField.Equals(value) != true)) {
                    this._OrderCompleteTimeField = value;
                    this.RaisePropertyChanged("_OrderCompleteTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OrderDetail[] _OrderDetails {
            get {
                return this._OrderDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this._OrderDetailsField, value) != true)) {
                    this._OrderDetailsField = value;
                    this.RaisePropertyChanged("_OrderDetails");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _OrderID {
            get {
                return this._OrderIDField;
            }
            set {
                if ((object.ReferenceEquals(this._OrderIDField, value) != true)) {
                    this._OrderIDField = value;
                    this.RaisePropertyChanged("_OrderID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _OrderPantSQty {
            get {
                return this._OrderPantSQtyField;
            }
            set {
                if ((this._OrderPantSQtyField.Equals(value) != true)) {
                    this._OrderPantSQtyField = value;
                    this.RaisePropertyChanged("_OrderPantSQty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OrderProperty[] _OrderPropertys {
            get {
                return this._OrderPropertysField;
            }
            set {
                if ((object.ReferenceEquals(this._OrderPropertysField, value) != true)) {
                    this._OrderPropertysField = value;
                    this.RaisePropertyChanged("_OrderPropertys");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _OutlerStat {
            get {
                return this._OutlerStatField;
            }
            set {
                if ((this._OutlerStatField.Equals(value) != true)) {
                    this._OutlerStatField = value;
                    this.RaisePropertyChanged("_OutlerStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _Pants {
            get {
                return this._PantsField;
            }
            set {
                if ((this._PantsField.Equals(value) != true)) {
                    this._PantsField = value;
                    this.RaisePropertyChanged("_Pants");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _PantsStat {
            get {
                return this._PantsStatField;
            }
            set {
                if ((this._PantsStatField.Equals(value) != true)) {
                    this._PantsStatField = value;
                    this.RaisePropertyChanged("_PantsStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _PayBit {
            get {
                return this._PayBitField;
            }
            set {
                if ((this._PayBitField.Equals(value) != true)) {
                    this._PayBitField = value;
                    this.RaisePropertyChanged("_PayBit");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _PayDesc {
            get {
                return this._PayDescField;
            }
            set {
                if ((object.ReferenceEquals(this._PayDescField, value) != true)) {
                    this._PayDescField = value;
                    this.RaisePropertyChanged("_PayDesc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _PayStat {
            get {
                return this._PayStatField;
            }
            set {
                if ((object.ReferenceEquals(this._PayStatField, value) != true)) {
                    this._PayStatField = value;
                    this.RaisePropertyChanged("_PayStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _PayType {
            get {
                return this._PayTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._PayTypeField, value) != true)) {
                    this._PayTypeField = value;
                    this.RaisePropertyChanged("_PayType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _PayTypeName {
            get {
                return this._PayTypeNameField;
            }
            set {
                if ((object.ReferenceEquals(this._PayTypeNameField, value) != true)) {
                    this._PayTypeNameField = value;
                    this.RaisePropertyChanged("_PayTypeName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _PaytypePrice {
            get {
                return this._PaytypePriceField;
            }
            set {
                if ((this._PaytypePriceField.Equals(value) != true)) {
                    this._PaytypePriceField = value;
                    this.RaisePropertyChanged("_PaytypePrice");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _PointDeduction {
            get {
                return this._PointDeductionField;
            }
            set {
                if ((this._PointDeductionField.Equals(value) != true)) {
                    this._PointDeductionField = value;
                    this.RaisePropertyChanged("_PointDeduction");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _PointDeductionMoney {
            get {
                return this._PointDeductionMoneyField;
            }
            set {
                if ((this._PointDeductionMoneyField.Equals(value) != true)) {
                    this._PointDeductionMoneyField = value;
                    this.RaisePropertyChanged("_PointDeductionMoney");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _PointStat {
            get {
                return this._PointStatField;
            }
            set {
                if ((this._PointStatField.Equals(value) != true)) {
                    this._PointStatField = value;
                    this.RaisePropertyChanged("_PointStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _Pos {
            get {
                return this._PosField;
            }
            set {
                if ((this._PosField.Equals(value) != true)) {
                    this._PosField = value;
                    this.RaisePropertyChanged("_Pos");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _PosBeginTime {
            get {
                return this._PosBeginTimeField;
            }
            set {
                if ((this._PosBeginTimeField.Equals(value) != true)) {
                    this._PosBeginTimeField = value;
                    this.RaisePropertyChanged("_PosBeginTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _PosCompleteTime {
            get {
                return this._PosCompleteTimeField;
            }
            set {
                if ((this._PosCompleteTimeField.Equals(value) != true)) {
                    this._PosCompleteTimeField = value;
                    this.RaisePropertyChanged("_PosCompleteTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _PosErr {
            get {
                return this._PosErrField;
            }
            set {
                if ((object.ReferenceEquals(this._PosErrField, value) != true)) {
                    this._PosErrField = value;
                    this.RaisePropertyChanged("_PosErr");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _PosStat {
            get {
                return this._PosStatField;
            }
            set {
                if ((this._PosStatField.Equals(value) != true)) {
                    this._PosStatField = value;
                    this.RaisePropertyChanged("_PosStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _PosStat2 {
            get {
                return this._PosStat2Field;
            }
            set {
                if ((this._PosStat2Field.Equals(value) != true)) {
                    this._PosStat2Field = value;
                    this.RaisePropertyChanged("_PosStat2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OrderDetail[] _PostedOrderDetails {
            get {
                return this._PostedOrderDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this._PostedOrderDetailsField, value) != true)) {
                    this._PostedOrderDetailsField = value;
                    this.RaisePropertyChanged("_PostedOrderDetails");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _Ptime {
            get {
                return this._PtimeField;
            }
            set {
                if ((this._PtimeField.Equals(value) != true)) {
                    this._PtimeField = value;
                    this.RaisePropertyChanged("_Ptime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _RealPay {
            get {
                return this._RealPayField;
            }
            set {
                if ((this._RealPayField.Equals(value) != true)) {
                    this._RealPayField = value;
                    this.RaisePropertyChanged("_RealPay");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _RealPoint {
            get {
                return this._RealPointField;
            }
            set {
                if ((this._RealPointField.Equals(value) != true)) {
                    this._RealPointField = value;
                    this.RaisePropertyChanged("_RealPoint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Receiver _Receiver {
            get {
                return this._ReceiverField;
            }
            set {
                if ((object.ReferenceEquals(this._ReceiverField, value) != true)) {
                    this._ReceiverField = value;
                    this.RaisePropertyChanged("_Receiver");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _RegisterNumber {
            get {
                return this._RegisterNumberField;
            }
            set {
                if ((object.ReferenceEquals(this._RegisterNumberField, value) != true)) {
                    this._RegisterNumberField = value;
                    this.RaisePropertyChanged("_RegisterNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OrderRemark[] _Remarks {
            get {
                return this._RemarksField;
            }
            set {
                if ((object.ReferenceEquals(this._RemarksField, value) != true)) {
                    this._RemarksField = value;
                    this.RaisePropertyChanged("_Remarks");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _ReturnStat {
            get {
                return this._ReturnStatField;
            }
            set {
                if ((this._ReturnStatField.Equals(value) != true)) {
                    this._ReturnStatField = value;
                    this.RaisePropertyChanged("_ReturnStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Sfrom {
            get {
                return this._SfromField;
            }
            set {
                if ((object.ReferenceEquals(this._SfromField, value) != true)) {
                    this._SfromField = value;
                    this.RaisePropertyChanged("_Sfrom");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ShipType {
            get {
                return this._ShipTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._ShipTypeField, value) != true)) {
                    this._ShipTypeField = value;
                    this.RaisePropertyChanged("_ShipType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _SkunCount {
            get {
                return this._SkunCountField;
            }
            set {
                if ((object.ReferenceEquals(this._SkunCountField, value) != true)) {
                    this._SkunCountField = value;
                    this.RaisePropertyChanged("_SkunCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Stdesc {
            get {
                return this._StdescField;
            }
            set {
                if ((object.ReferenceEquals(this._StdescField, value) != true)) {
                    this._StdescField = value;
                    this.RaisePropertyChanged("_Stdesc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _SumPantSQty {
            get {
                return this._SumPantSQtyField;
            }
            set {
                if ((this._SumPantSQtyField.Equals(value) != true)) {
                    this._SumPantSQtyField = value;
                    this.RaisePropertyChanged("_SumPantSQty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _Suspicious {
            get {
                return this._SuspiciousField;
            }
            set {
                if ((this._SuspiciousField.Equals(value) != true)) {
                    this._SuspiciousField = value;
                    this.RaisePropertyChanged("_Suspicious");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _TigerInvoice {
            get {
                return this._TigerInvoiceField;
            }
            set {
                if ((object.ReferenceEquals(this._TigerInvoiceField, value) != true)) {
                    this._TigerInvoiceField = value;
                    this.RaisePropertyChanged("_TigerInvoice");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _TigerposOrderStat {
            get {
                return this._TigerposOrderStatField;
            }
            set {
                if ((this._TigerposOrderStatField.Equals(value) != true)) {
                    this._TigerposOrderStatField = value;
                    this.RaisePropertyChanged("_TigerposOrderStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _TigerposTransferID {
            get {
                return this._TigerposTransferIDField;
            }
            set {
                if ((object.ReferenceEquals(this._TigerposTransferIDField, value) != true)) {
                    this._TigerposTransferIDField = value;
                    this.RaisePropertyChanged("_TigerposTransferID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _User {
            get {
                return this._UserField;
            }
            set {
                if ((object.ReferenceEquals(this._UserField, value) != true)) {
                    this._UserField = value;
                    this.RaisePropertyChanged("_User");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _UserEMoney {
            get {
                return this._UserEMoneyField;
            }
            set {
                if ((this._UserEMoneyField.Equals(value) != true)) {
                    this._UserEMoneyField = value;
                    this.RaisePropertyChanged("_UserEMoney");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _UserPoint {
            get {
                return this._UserPointField;
            }
            set {
                if ((this._UserPointField.Equals(value) != true)) {
                    this._UserPointField = value;
                    this.RaisePropertyChanged("_UserPoint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _UserRemark {
            get {
                return this._UserRemarkField;
            }
            set {
                if ((object.ReferenceEquals(this._UserRemarkField, value) != true)) {
                    this._UserRemarkField = value;
                    this.RaisePropertyChanged("_UserRemark");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _UserType {
            get {
                return this._UserTypeField;
            }
            set {
                if ((object.ReferenceEquals(this._UserTypeField, value) != true)) {
                    this._UserTypeField = value;
                    this.RaisePropertyChanged("_UserType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _WWSCardNo {
            get {
                return this._WWSCardNoField;
            }
            set {
                if ((object.ReferenceEquals(this._WWSCardNoField, value) != true)) {
                    this._WWSCardNoField = value;
                    this.RaisePropertyChanged("_WWSCardNo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _WWSCardStat {
            get {
                return this._WWSCardStatField;
            }
            set {
                if ((this._WWSCardStatField.Equals(value) != true)) {
                    this._WWSCardStatField = value;
                    this.RaisePropertyChanged("_WWSCardStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid _WWSID {
            get {
                return this._WWSIDField;
            }
            set {
                if ((this._WWSIDField.Equals(value) != true)) {
                    this._WWSIDField = value;
                    this.RaisePropertyChanged("_WWSID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _WholesaleStat {
            get {
                return this._WholesaleStatField;
            }
            set {
                if ((this._WholesaleStatField.Equals(value) != true)) {
                    this._WholesaleStatField = value;
                    this.RaisePropertyChanged("_WholesaleStat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _buyid {
            get {
                return this._buyidField;
            }
            set {
                if ((object.ReferenceEquals(this._buyidField, value) != true)) {
                    this._buyidField = value;
                    this.RaisePropertyChanged("_buyid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ddcust {
            get {
                return this._ddcustField;
            }
            set {
                if ((object.ReferenceEquals(this._ddcustField, value) != true)) {
                    this._ddcustField = value;
                    this.RaisePropertyChanged("_ddcust");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _posshop {
            get {
                return this._posshopField;
            }
            set {
                if ((object.ReferenceEquals(this._posshopField, value) != true)) {
                    this._posshopField = value;
                    this.RaisePropertyChanged("_posshop");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _weight {
            get {
                return this._weightField;
            }
            set {
                if ((object.ReferenceEquals(this._weightField, value) != true)) {
                    this._weightField = value;
                    this.RaisePropertyChanged("_weight");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public crsalh salh {
            get {
                return this.salhField;
            }
            set {
                if ((object.ReferenceEquals(this.salhField, value) != true)) {
                    this.salhField = value;
                    this.RaisePropertyChanged("salh");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
