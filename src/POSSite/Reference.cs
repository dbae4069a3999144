namespace UnionMallSync.POSSite {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Receiver", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    public class Receiver : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cityNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string countryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string countryNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctbaraField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctbctyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctbtelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctharaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cthctyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cthtelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctimadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctmailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctmaraField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctmctyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctmobiField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int distField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string distnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int locityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string lopostField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string lozipcField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int provincesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string provincesNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid rcaddrField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid rccnatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rcfnamField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rclnamField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rcmnamField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rcremkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rctimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rctypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid receiverGuidField;
        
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
        public string cityName {
            get {
                return this.cityNameField;
            }
            set {
                if ((object.ReferenceEquals(this.cityNameField, value) != true)) {
                    this.cityNameField = value;
                    this.RaisePropertyChanged("cityName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string country {
            get {
                return this.countryField;
            }
            set {
                if ((object.ReferenceEquals(this.countryField, value) != true)) {
                    this.countryField = value;
                    this.RaisePropertyChanged("country");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string countryName {
            get {
                return this.countryNameField;
            }
            set {
                if ((object.ReferenceEquals(this.countryNameField, value) != true)) {
                    this.countryNameField = value;
                    this.RaisePropertyChanged("countryName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctbara {
            get {
                return this.ctbaraField;
            }
            set {
                if ((object.ReferenceEquals(this.ctbaraField, value) != true)) {
                    this.ctbaraField = value;
                    this.RaisePropertyChanged("ctbara");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctbcty {
            get {
                return this.ctbctyField;
            }
            set {
                if ((object.ReferenceEquals(this.ctbctyField, value) != true)) {
                    this.ctbctyField = value;
                    this.RaisePropertyChanged("ctbcty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctbtel {
            get {
                return this.ctbtelField;
            }
            set {
                if ((object.ReferenceEquals(this.ctbtelField, value) != true)) {
                    this.ctbtelField = value;
                    this.RaisePropertyChanged("ctbtel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cthara {
            get {
                return this.ctharaField;
            }
            set {
                if ((object.ReferenceEquals(this.ctharaField, value) != true)) {
                    this.ctharaField = value;
                    this.RaisePropertyChanged("cthara");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cthcty {
            get {
                return this.cthctyField;
            }
            set {
                if ((object.ReferenceEquals(this.cthctyField, value) != true)) {
                    this.cthctyField = value;
                    this.RaisePropertyChanged("cthcty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cthtel {
            get {
                return this.cthtelField;
            }
            set {
                if ((object.ReferenceEquals(this.cthtelField, value) != true)) {
                    this.cthtelField = value;
                    this.RaisePropertyChanged("cthtel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctimad {
            get {
                return this.ctimadField;
            }
            set {
                if ((object.ReferenceEquals(this.ctimadField, value) != true)) {
                    this.ctimadField = value;
                    this.RaisePropertyChanged("ctimad");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctmail {
            get {
                return this.ctmailField;
            }
            set {
                if ((object.ReferenceEquals(this.ctmailField, value) != true)) {
                    this.ctmailField = value;
                    this.RaisePropertyChanged("ctmail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctmara {
            get {
                return this.ctmaraField;
            }
            set {
                if ((object.ReferenceEquals(this.ctmaraField, value) != true)) {
                    this.ctmaraField = value;
                    this.RaisePropertyChanged("ctmara");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctmcty {
            get {
                return this.ctmctyField;
            }
            set {
                if ((object.ReferenceEquals(this.ctmctyField, value) != true)) {
                    this.ctmctyField = value;
                    this.RaisePropertyChanged("ctmcty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctmobi {
            get {
                return this.ctmobiField;
            }
            set {
                if ((object.ReferenceEquals(this.ctmobiField, value) != true)) {
                    this.ctmobiField = value;
                    this.RaisePropertyChanged("ctmobi");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int dist {
            get {
                return this.distField;
            }
            set {
                if ((this.distField.Equals(value) != true)) {
                    this.distField = value;
                    this.RaisePropertyChanged("dist");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string distname {
            get {
                return this.distnameField;
            }
            set {
                if ((object.ReferenceEquals(this.distnameField, value) != true)) {
                    this.distnameField = value;
                    this.RaisePropertyChanged("distname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int locity {
            get {
                return this.locityField;
            }
            set {
                if ((this.locityField.Equals(value) != true)) {
                    this.locityField = value;
                    this.RaisePropertyChanged("locity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string lopost {
            get {
                return this.lopostField;
            }
            set {
                if ((object.ReferenceEquals(this.lopostField, value) != true)) {
                    this.lopostField = value;
                    this.RaisePropertyChanged("lopost");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string lozipc {
            get {
                return this.lozipcField;
            }
            set {
                if ((object.ReferenceEquals(this.lozipcField, value) != true)) {
                    this.lozipcField = value;
                    this.RaisePropertyChanged("lozipc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int provinces {
            get {
                return this.provincesField;
            }
            set {
                if ((this.provincesField.Equals(value) != true)) {
                    this.provincesField = value;
                    this.RaisePropertyChanged("provinces");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string provincesName {
            get {
                return this.provincesNameField;
            }
            set {
                if ((object.ReferenceEquals(this.provincesNameField, value) != true)) {
                    this.provincesNameField = value;
                    this.RaisePropertyChanged("provincesName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid rcaddr {
            get {
                return this.rcaddrField;
            }
            set {
                if ((this.rcaddrField.Equals(value) != true)) {
                    this.rcaddrField = value;
                    this.RaisePropertyChanged("rcaddr");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid rccnat {
            get {
                return this.rccnatField;
            }
            set {
                if ((this.rccnatField.Equals(value) != true)) {
                    this.rccnatField = value;
                    this.RaisePropertyChanged("rccnat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rcfnam {
            get {
                return this.rcfnamField;
            }
            set {
                if ((object.ReferenceEquals(this.rcfnamField, value) != true)) {
                    this.rcfnamField = value;
                    this.RaisePropertyChanged("rcfnam");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rclnam {
            get {
                return this.rclnamField;
            }
            set {
                if ((object.ReferenceEquals(this.rclnamField, value) != true)) {
                    this.rclnamField = value;
                    this.RaisePropertyChanged("rclnam");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rcmnam {
            get {
                return this.rcmnamField;
            }
            set {
                if ((object.ReferenceEquals(this.rcmnamField, value) != true)) {
                    this.rcmnamField = value;
                    this.RaisePropertyChanged("rcmnam");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rcremk {
            get {
                return this.rcremkField;
            }
            set {
                if ((object.ReferenceEquals(this.rcremkField, value) != true)) {
                    this.rcremkField = value;
                    this.RaisePropertyChanged("rcremk");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rctime {
            get {
                return this.rctimeField;
            }
            set {
                if ((object.ReferenceEquals(this.rctimeField, value) != true)) {
                    this.rctimeField = value;
                    this.RaisePropertyChanged("rctime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rctype {
            get {
                return this.rctypeField;
            }
            set {
                if ((object.ReferenceEquals(this.rctypeField, value) != true)) {
                    this.rctypeField = value;
                    this.RaisePropertyChanged("rctype");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid receiverGuid {
            get {
                return this.receiverGuidField;
            }
            set {
                if ((this.receiverGuidField.Equals(value) != true)) {
                    this.receiverGuidField = value;
                    this.RaisePropertyChanged("receiverGuid");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="crsalh", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    public class crsalh : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _isnewField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _shamntField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shcridField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shcustField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shforwField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shidenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _shinvoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shsalmField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shshopField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _shtqtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _shtxdtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _shtxtmField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shupdtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shuserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _shvataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _shvoidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private crctdr[] order_ctdrsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private crprop[] order_propsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private crsald[] order_saldsField;
        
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
        public bool _isnew {
            get {
                return this._isnewField;
            }
            set {
                if ((this._isnewField.Equals(value) != true)) {
                    this._isnewField = value;
                    this.RaisePropertyChanged("_isnew");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _shamnt {
            get {
                return this._shamntField;
            }
            set {
                if ((this._shamntField.Equals(value) != true)) {
                    this._shamntField = value;
                    this.RaisePropertyChanged("_shamnt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shcrid {
            get {
                return this._shcridField;
            }
            set {
                if ((object.ReferenceEquals(this._shcridField, value) != true)) {
                    this._shcridField = value;
                    this.RaisePropertyChanged("_shcrid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shcust {
            get {
                return this._shcustField;
            }
            set {
                if ((object.ReferenceEquals(this._shcustField, value) != true)) {
                    this._shcustField = value;
                    this.RaisePropertyChanged("_shcust");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shforw {
            get {
                return this._shforwField;
            }
            set {
                if ((object.ReferenceEquals(this._shforwField, value) != true)) {
                    this._shforwField = value;
                    this.RaisePropertyChanged("_shforw");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shiden {
            get {
                return this._shidenField;
            }
            set {
                if ((object.ReferenceEquals(this._shidenField, value) != true)) {
                    this._shidenField = value;
                    this.RaisePropertyChanged("_shiden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _shinvo {
            get {
                return this._shinvoField;
            }
            set {
                if ((this._shinvoField.Equals(value) != true)) {
                    this._shinvoField = value;
                    this.RaisePropertyChanged("_shinvo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shsalm {
            get {
                return this._shsalmField;
            }
            set {
                if ((object.ReferenceEquals(this._shsalmField, value) != true)) {
                    this._shsalmField = value;
                    this.RaisePropertyChanged("_shsalm");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shshop {
            get {
                return this._shshopField;
            }
            set {
                if ((object.ReferenceEquals(this._shshopField, value) != true)) {
                    this._shshopField = value;
                    this.RaisePropertyChanged("_shshop");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _shtqty {
            get {
                return this._shtqtyField;
            }
            set {
                if ((this._shtqtyField.Equals(value) != true)) {
                    this._shtqtyField = value;
                    this.RaisePropertyChanged("_shtqty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _shtxdt {
            get {
                return this._shtxdtField;
            }
            set {
                if ((this._shtxdtField.Equals(value) != true)) {
                    this._shtxdtField = value;
                    this.RaisePropertyChanged("_shtxdt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _shtxtm {
            get {
                return this._shtxtmField;
            }
            set {
                if ((this._shtxtmField.Equals(value) != true)) {
                    this._shtxtmField = value;
                    this.RaisePropertyChanged("_shtxtm");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shupdt {
            get {
                return this._shupdtField;
            }
            set {
                if ((object.ReferenceEquals(this._shupdtField, value) != true)) {
                    this._shupdtField = value;
                    this.RaisePropertyChanged("_shupdt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shuser {
            get {
                return this._shuserField;
            }
            set {
                if ((object.ReferenceEquals(this._shuserField, value) != true)) {
                    this._shuserField = value;
                    this.RaisePropertyChanged("_shuser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _shvata {
            get {
                return this._shvataField;
            }
            set {
                if ((this._shvataField.Equals(value) != true)) {
                    this._shvataField = value;
                    this.RaisePropertyChanged("_shvata");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _shvoid {
            get {
                return this._shvoidField;
            }
            set {
                if ((object.ReferenceEquals(this._shvoidField, value) != true)) {
                    this._shvoidField = value;
                    this.RaisePropertyChanged("_shvoid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public crctdr[] order_ctdrs {
            get {
                return this.order_ctdrsField;
            }
            set {
                if ((object.ReferenceEquals(this.order_ctdrsField, value) != true)) {
                    this.order_ctdrsField = value;
                    this.RaisePropertyChanged("order_ctdrs");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public crprop[] order_props {
            get {
                return this.order_propsField;
            }
            set {
                if ((object.ReferenceEquals(this.order_propsField, value) != true)) {
                    this.order_propsField = value;
                    this.RaisePropertyChanged("order_props");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public crsald[] order_salds {
            get {
                return this.order_saldsField;
            }
            set {
                if ((object.ReferenceEquals(this.order_saldsField, value) != true)) {
                    this.order_saldsField = value;
                    this.RaisePropertyChanged("order_salds");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrderDetail", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    public class OrderDetail : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _urlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string colornameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool isnewField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odamntField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odbranField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int odcqtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string oddescField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odexchField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odfpriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odgrupField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odgtypField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odmaktField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odmdceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odnpriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odopriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odpontField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odppntField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odppriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int odpqtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odpromField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int odqutyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal odrpriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odshipField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odskunField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odtxntField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string odtypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string sizenameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string stylenameField;
        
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
        public string _url {
            get {
                return this._urlField;
            }
            set {
                if ((object.ReferenceEquals(this._urlField, value) != true)) {
                    this._urlField = value;
                    this.RaisePropertyChanged("_url");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string colorname {
            get {
                return this.colornameField;
            }
            set {
                if ((object.ReferenceEquals(this.colornameField, value) != true)) {
                    this.colornameField = value;
                    this.RaisePropertyChanged("colorname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool isnew {
            get {
                return this.isnewField;
            }
            set {
                if ((this.isnewField.Equals(value) != true)) {
                    this.isnewField = value;
                    this.RaisePropertyChanged("isnew");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odamnt {
            get {
                return this.odamntField;
            }
            set {
                if ((this.odamntField.Equals(value) != true)) {
                    this.odamntField = value;
                    this.RaisePropertyChanged("odamnt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odbran {
            get {
                return this.odbranField;
            }
            set {
                if ((object.ReferenceEquals(this.odbranField, value) != true)) {
                    this.odbranField = value;
                    this.RaisePropertyChanged("odbran");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int odcqty {
            get {
                return this.odcqtyField;
            }
            set {
                if ((this.odcqtyField.Equals(value) != true)) {
                    this.odcqtyField = value;
                    this.RaisePropertyChanged("odcqty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string oddesc {
            get {
                return this.oddescField;
            }
            set {
                if ((object.ReferenceEquals(this.oddescField, value) != true)) {
                    this.oddescField = value;
                    this.RaisePropertyChanged("oddesc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odexch {
            get {
                return this.odexchField;
            }
            set {
                if ((object.ReferenceEquals(this.odexchField, value) != true)) {
                    this.odexchField = value;
                    this.RaisePropertyChanged("odexch");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odfpri {
            get {
                return this.odfpriField;
            }
            set {
                if ((this.odfpriField.Equals(value) != true)) {
                    this.odfpriField = value;
                    this.RaisePropertyChanged("odfpri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odgrup {
            get {
                return this.odgrupField;
            }
            set {
                if ((object.ReferenceEquals(this.odgrupField, value) != true)) {
                    this.odgrupField = value;
                    this.RaisePropertyChanged("odgrup");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odgtyp {
            get {
                return this.odgtypField;
            }
            set {
                if ((object.ReferenceEquals(this.odgtypField, value) != true)) {
                    this.odgtypField = value;
                    this.RaisePropertyChanged("odgtyp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odmakt {
            get {
                return this.odmaktField;
            }
            set {
                if ((object.ReferenceEquals(this.odmaktField, value) != true)) {
                    this.odmaktField = value;
                    this.RaisePropertyChanged("odmakt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odmdce {
            get {
                return this.odmdceField;
            }
            set {
                if ((object.ReferenceEquals(this.odmdceField, value) != true)) {
                    this.odmdceField = value;
                    this.RaisePropertyChanged("odmdce");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odnpri {
            get {
                return this.odnpriField;
            }
            set {
                if ((this.odnpriField.Equals(value) != true)) {
                    this.odnpriField = value;
                    this.RaisePropertyChanged("odnpri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odopri {
            get {
                return this.odopriField;
            }
            set {
                if ((this.odopriField.Equals(value) != true)) {
                    this.odopriField = value;
                    this.RaisePropertyChanged("odopri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odpont {
            get {
                return this.odpontField;
            }
            set {
                if ((this.odpontField.Equals(value) != true)) {
                    this.odpontField = value;
                    this.RaisePropertyChanged("odpont");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odppnt {
            get {
                return this.odppntField;
            }
            set {
                if ((this.odppntField.Equals(value) != true)) {
                    this.odppntField = value;
                    this.RaisePropertyChanged("odppnt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odppri {
            get {
                return this.odppriField;
            }
            set {
                if ((this.odppriField.Equals(value) != true)) {
                    this.odppriField = value;
                    this.RaisePropertyChanged("odppri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int odpqty {
            get {
                return this.odpqtyField;
            }
            set {
                if ((this.odpqtyField.Equals(value) != true)) {
                    this.odpqtyField = value;
                    this.RaisePropertyChanged("odpqty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odprom {
            get {
                return this.odpromField;
            }
            set {
                if ((object.ReferenceEquals(this.odpromField, value) != true)) {
                    this.odpromField = value;
                    this.RaisePropertyChanged("odprom");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int odquty {
            get {
                return this.odqutyField;
            }
            set {
                if ((this.odqutyField.Equals(value) != true)) {
                    this.odqutyField = value;
                    this.RaisePropertyChanged("odquty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal odrpri {
            get {
                return this.odrpriField;
            }
            set {
                if ((this.odrpriField.Equals(value) != true)) {
                    this.odrpriField = value;
                    this.RaisePropertyChanged("odrpri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odship {
            get {
                return this.odshipField;
            }
            set {
                if ((object.ReferenceEquals(this.odshipField, value) != true)) {
                    this.odshipField = value;
                    this.RaisePropertyChanged("odship");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odskun {
            get {
                return this.odskunField;
            }
            set {
                if ((object.ReferenceEquals(this.odskunField, value) != true)) {
                    this.odskunField = value;
                    this.RaisePropertyChanged("odskun");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odtxnt {
            get {
                return this.odtxntField;
            }
            set {
                if ((object.ReferenceEquals(this.odtxntField, value) != true)) {
                    this.odtxntField = value;
                    this.RaisePropertyChanged("odtxnt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odtype {
            get {
                return this.odtypeField;
            }
            set {
                if ((object.ReferenceEquals(this.odtypeField, value) != true)) {
                    this.odtypeField = value;
                    this.RaisePropertyChanged("odtype");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sizename {
            get {
                return this.sizenameField;
            }
            set {
                if ((object.ReferenceEquals(this.sizenameField, value) != true)) {
                    this.sizenameField = value;
                    this.RaisePropertyChanged("sizename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string stylename {
            get {
                return this.stylenameField;
            }
            set {
                if ((object.ReferenceEquals(this.stylenameField, value) != true)) {
                    this.stylenameField = value;
                    this.RaisePropertyChanged("stylename");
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
