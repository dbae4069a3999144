namespace UnionMallSync.POSSite {
    using System.Runtime.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrderProperty", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public partial class OrderProperty : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool isnewField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string oipropField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string oitxntField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string oivaluField;
        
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
        public string oiprop {
            get {
                return this.oipropField;
            }
            set {
                if ((object.ReferenceEquals(this.oipropField, value) != true)) {
                    this.oipropField = value;
                    this.RaisePropertyChanged("oiprop");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string oitxnt {
            get {
                return this.oitxntField;
            }
            set {
                if ((object.ReferenceEquals(this.oitxntField, value) != true)) {
                    this.oitxntField = value;
                    this.RaisePropertyChanged("oitxnt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string oivalu {
            get {
                return this.oivaluField;
            }
            set {
                if ((object.ReferenceEquals(this.oivaluField, value) != true)) {
                    this.oivaluField = value;
                    this.RaisePropertyChanged("oivalu");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrderRemark", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public partial class OrderRemark : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool isnewField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string olremkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime oltimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string oltxntField;
        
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
        public string olremk {
            get {
                return this.olremkField;
            }
            set {
                if ((object.ReferenceEquals(this.olremkField, value) != true)) {
                    this.olremkField = value;
                    this.RaisePropertyChanged("olremk");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime oltime {
            get {
                return this.oltimeField;
            }
            set {
                if ((this.oltimeField.Equals(value) != true)) {
                    this.oltimeField = value;
                    this.RaisePropertyChanged("oltime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string oltxnt {
            get {
                return this.oltxntField;
            }
            set {
                if ((object.ReferenceEquals(this.oltxntField, value) != true)) {
                    this.oltxntField = value;
                    this.RaisePropertyChanged("oltxnt");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="crctdr", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public partial class crctdr : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ctcrdnField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ctcridField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ctcurrField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _ctexrtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _ctinvoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _ctlamtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ctmaktField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _ctoamtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ctshopField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _cttdrtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _cttxdtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _isnewField;
        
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
        public string _ctcrdn {
            get {
                return this._ctcrdnField;
            }
            set {
                if ((object.ReferenceEquals(this._ctcrdnField, value) != true)) {
                    this._ctcrdnField = value;
                    this.RaisePropertyChanged("_ctcrdn");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ctcrid {
            get {
                return this._ctcridField;
            }
            set {
                if ((object.ReferenceEquals(this._ctcridField, value) != true)) {
                    this._ctcridField = value;
                    this.RaisePropertyChanged("_ctcrid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ctcurr {
            get {
                return this._ctcurrField;
            }
            set {
                if ((object.ReferenceEquals(this._ctcurrField, value) != true)) {
                    this._ctcurrField = value;
                    this.RaisePropertyChanged("_ctcurr");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _ctexrt {
            get {
                return this._ctexrtField;
            }
            set {
                if ((this._ctexrtField.Equals(value) != true)) {
                    this._ctexrtField = value;
                    this.RaisePropertyChanged("_ctexrt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _ctinvo {
            get {
                return this._ctinvoField;
            }
            set {
                if ((this._ctinvoField.Equals(value) != true)) {
                    this._ctinvoField = value;
                    this.RaisePropertyChanged("_ctinvo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _ctlamt {
            get {
                return this._ctlamtField;
            }
            set {
                if ((this._ctlamtField.Equals(value) != true)) {
                    this._ctlamtField = value;
                    this.RaisePropertyChanged("_ctlamt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ctmakt {
            get {
                return this._ctmaktField;
            }
            set {
                if ((object.ReferenceEquals(this._ctmaktField, value) != true)) {
                    this._ctmaktField = value;
                    this.RaisePropertyChanged("_ctmakt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _ctoamt {
            get {
                return this._ctoamtField;
            }
            set {
                if ((this._ctoamtField.Equals(value) != true)) {
                    this._ctoamtField = value;
                    this.RaisePropertyChanged("_ctoamt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ctshop {
            get {
                return this._ctshopField;
            }
            set {
                if ((object.ReferenceEquals(this._ctshopField, value) != true)) {
                    this._ctshopField = value;
                    this.RaisePropertyChanged("_ctshop");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _cttdrt {
            get {
                return this._cttdrtField;
            }
            set {
                if ((object.ReferenceEquals(this._cttdrtField, value) != true)) {
                    this._cttdrtField = value;
                    this.RaisePropertyChanged("_cttdrt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _cttxdt {
            get {
                return this._cttxdtField;
            }
            set {
                if ((this._cttxdtField.Equals(value) != true)) {
                    this._cttxdtField = value;
                    this.RaisePropertyChanged("_cttxdt");
                }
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="crprop", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public partial class crprop : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _cpcridField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _cpinvoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _cppropField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _cpshopField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _cptxdtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _cpvaluField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _isnewField;
        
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
        public string _cpcrid {
            get {
                return this._cpcridField;
            }
            set {
                if ((object.ReferenceEquals(this._cpcridField, value) != true)) {
                    this._cpcridField = value;
                    this.RaisePropertyChanged("_cpcrid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _cpinvo {
            get {
                return this._cpinvoField;
            }
            set {
                if ((this._cpinvoField.Equals(value) != true)) {
                    this._cpinvoField = value;
                    this.RaisePropertyChanged("_cpinvo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _cpprop {
            get {
                return this._cppropField;
            }
            set {
                if ((object.ReferenceEquals(this._cppropField, value) != true)) {
                    this._cppropField = value;
                    this.RaisePropertyChanged("_cpprop");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _cpshop {
            get {
                return this._cpshopField;
            }
            set {
                if ((object.ReferenceEquals(this._cpshopField, value) != true)) {
                    this._cpshopField = value;
                    this.RaisePropertyChanged("_cpshop");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _cptxdt {
            get {
                return this._cptxdtField;
            }
            set {
                if ((this._cptxdtField.Equals(value) != true)) {
                    this._cptxdtField = value;
                    this.RaisePropertyChanged("_cptxdt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _cpvalu {
            get {
                return this._cpvaluField;
            }
            set {
                if ((object.ReferenceEquals(this._cpvaluField, value) != true)) {
                    this._cpvaluField = value;
                    this.RaisePropertyChanged("_cpvalu");
                }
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="crsald", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public partial class crsald : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _isnewField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _sdcridField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _sddscdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _sddsctField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _sdinvoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _sdpromField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _sdseqnField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _sdshopField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _sdskunField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _sdsprcField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _sdtqtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime _sdtxdtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _sdtypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal _sdvataField;
        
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
        public string _sdcrid {
            get {
                return this._sdcridField;
            }
            set {
                if ((object.ReferenceEquals(this._sdcridField, value) != true)) {
                    this._sdcridField = value;
                    this.RaisePropertyChanged("_sdcrid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _sddscd {
            get {
                return this._sddscdField;
            }
            set {
                if ((object.ReferenceEquals(this._sddscdField, value) != true)) {
                    this._sddscdField = value;
                    this.RaisePropertyChanged("_sddscd");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _sddsct {
            get {
                return this._sddsctField;
            }
            set {
                if ((this._sddsctField.Equals(value) != true)) {
                    this._sddsctField = value;
                    this.RaisePropertyChanged("_sddsct");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _sdinvo {
            get {
                return this._sdinvoField;
            }
            set {
                if ((this._sdinvoField.Equals(value) != true)) {
                    this._sdinvoField = value;
                    this.RaisePropertyChanged("_sdinvo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _sdprom {
            get {
                return this._sdpromField;
            }
            set {
                if ((object.ReferenceEquals(this._sdpromField, value) != true)) {
                    this._sdpromField = value;
                    this.RaisePropertyChanged("_sdprom");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _sdseqn {
            get {
                return this._sdseqnField;
            }
            set {
                if ((this._sdseqnField.Equals(value) != true)) {
                    this._sdseqnField = value;
                    this.RaisePropertyChanged("_sdseqn");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _sdshop {
            get {
                return this._sdshopField;
            }
            set {
                if ((object.ReferenceEquals(this._sdshopField, value) != true)) {
                    this._sdshopField = value;
                    this.RaisePropertyChanged("_sdshop");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _sdskun {
            get {
                return this._sdskunField;
            }
            set {
                if ((object.ReferenceEquals(this._sdskunField, value) != true)) {
                    this._sdskunField = value;
                    this.RaisePropertyChanged("_sdskun");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _sdsprc {
            get {
                return this._sdsprcField;
            }
            set {
                if ((this._sdsprcField.Equals(value) != true)) {
                    this._sdsprcField = value;
                    this.RaisePropertyChanged("_sdsprc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _sdtqty {
            get {
                return this._sdtqtyField;
            }
            set {
                if ((this._sdtqtyField.Equals(value) != true)) {
                    this._sdtqtyField = value;
                    this.RaisePropertyChanged("_sdtqty");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime _sdtxdt {
            get {
                return this._sdtxdtField;
            }
            set {
                if ((this._sdtxdtField.Equals(value) != true)) {
                    this._sdtxdtField = value;
                    this.RaisePropertyChanged("_sdtxdt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _sdtype {
            get {
                return this._sdtypeField;
            }
            set {
                if ((object.ReferenceEquals(this._sdtypeField, value) != true)) {
                    this._sdtypeField = value;
                    this.RaisePropertyChanged("_sdtype");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal _sdvata {
            get {
                return this._sdvataField;
            }
            set {
                if ((this._sdvataField.Equals(value) != true)) {
                    this._sdvataField = value;
                    this.RaisePropertyChanged("_sdvata");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MatchJob", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public partial class MatchJob : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int avghourField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int avgtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int avguserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string hhnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int hhsumField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int hightavgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string hightnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int sumhourField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int sumtodayField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int sumuserhourField;
        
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
        public int avghour {
            get {
                return this.avghourField;
            }
            set {
                if ((this.avghourField.Equals(value) != true)) {
                    this.avghourField = value;
                    this.RaisePropertyChanged("avghour");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int avgt {
            get {
                return this.avgtField;
            }
            set {
                if ((this.avgtField.Equals(value) != true)) {
                    this.avgtField = value;
                    this.RaisePropertyChanged("avgt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int avguser {
            get {
                return this.avguserField;
            }
            set {
                if ((this.avguserField.Equals(value) != true)) {
                    this.avguserField = value;
                    this.RaisePropertyChanged("avguser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string hhname {
            get {
                return this.hhnameField;
            }
            set {
                if ((object.ReferenceEquals(this.hhnameField, value) != true)) {
                    this.hhnameField = value;
                    this.RaisePropertyChanged("hhname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int hhsum {
            get {
                return this.hhsumField;
            }
            set {
                if ((this.hhsumField.Equals(value) != true)) {
                    this.hhsumField = value;
                    this.RaisePropertyChanged("hhsum");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int hightavg {
            get {
                return this.hightavgField;
            }
            set {
                if ((this.hightavgField.Equals(value) != true)) {
                    this.hightavgField = value;
                    this.RaisePropertyChanged("hightavg");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string hightname {
            get {
                return this.hightnameField;
            }
            set {
                if ((object.ReferenceEquals(this.hightnameField, value) != true)) {
                    this.hightnameField = value;
                    this.RaisePropertyChanged("hightname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int sumhour {
            get {
                return this.sumhourField;
            }
            set {
                if ((this.sumhourField.Equals(value) != true)) {
                    this.sumhourField = value;
                    this.RaisePropertyChanged("sumhour");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int sumtoday {
            get {
                return this.sumtodayField;
            }
            set {
                if ((this.sumtodayField.Equals(value) != true)) {
                    this.sumtodayField = value;
                    this.RaisePropertyChanged("sumtoday");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int sumuserhour {
            get {
                return this.sumuserhourField;
            }
            set {
                if ((this.sumuserhourField.Equals(value) != true)) {
                    this.sumuserhourField = value;
                    this.RaisePropertyChanged("sumuserhour");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="invoictype", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public partial class invoictype : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AmntField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime CreateTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DetailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ErrCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InvoicField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OrderIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime PrintTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int QTYField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TitleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserField;
        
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
        public decimal Amnt {
            get {
                return this.AmntField;
            }
            set {
                if ((this.AmntField.Equals(value) != true)) {
                    this.AmntField = value;
                    this.RaisePropertyChanged("Amnt");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreateTime {
            get {
                return this.CreateTimeField;
            }
            set {
                if ((this.CreateTimeField.Equals(value) != true)) {
                    this.CreateTimeField = value;
                    this.RaisePropertyChanged("CreateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Detail {
            get {
                return this.DetailField;
            }
            set {
                if ((object.ReferenceEquals(this.DetailField, value) != true)) {
                    this.DetailField = value;
                    this.RaisePropertyChanged("Detail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ErrCode {
            get {
                return this.ErrCodeField;
            }
            set {
                if ((this.ErrCodeField.Equals(value) != true)) {
                    this.ErrCodeField = value;
                    this.RaisePropertyChanged("ErrCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Invoic {
            get {
                return this.InvoicField;
            }
            set {
                if ((object.ReferenceEquals(this.InvoicField, value) != true)) {
                    this.InvoicField = value;
                    this.RaisePropertyChanged("Invoic");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OrderID {
            get {
                return this.OrderIDField;
            }
            set {
                if ((object.ReferenceEquals(this.OrderIDField, value) != true)) {
                    this.OrderIDField = value;
                    this.RaisePropertyChanged("OrderID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime PrintTime {
            get {
                return this.PrintTimeField;
            }
            set {
                if ((this.PrintTimeField.Equals(value) != true)) {
                    this.PrintTimeField = value;
                    this.RaisePropertyChanged("PrintTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int QTY {
            get {
                return this.QTYField;
            }
            set {
                if ((this.QTYField.Equals(value) != true)) {
                    this.QTYField = value;
                    this.RaisePropertyChanged("QTY");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Stat {
            get {
                return this.StatField;
            }
            set {
                if ((object.ReferenceEquals(this.StatField, value) != true)) {
                    this.StatField = value;
                    this.RaisePropertyChanged("Stat");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                if ((object.ReferenceEquals(this.TitleField, value) != true)) {
                    this.TitleField = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string User {
            get {
                return this.UserField;
            }
            set {
                if ((object.ReferenceEquals(this.UserField, value) != true)) {
                    this.UserField = value;
                    this.RaisePropertyChanged("User");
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
