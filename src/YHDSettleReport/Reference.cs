namespace UnionMallSync.YHDSettleReport {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SettleReportServiceAopImplServiceSoapBinding", Namespace="http://impl.service.settleReport.statictics.openapi.yihaodian.com/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(response))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(request))]
    public partial class SettleReportServiceAopImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getSettleREportDetailOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSettleReportSumOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public SettleReportServiceAopImplService() {
            this.Url = global::UnionMallSync.Properties.Settings.Default.UnionMallSync_YHDsettleReport_SettleReportServiceAopImplService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event getSettleREportDetailCompletedEventHandler getSettleREportDetailCompleted;
        
        /// <remarks/>
        public event getSettleReportSumCompletedEventHandler getSettleReportSumCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.settleReport.statictics.openapi.yihaodian.com/", ResponseNamespace="http://service.settleReport.statictics.openapi.yihaodian.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settleReportResponse getSettleREportDetail([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] settleReportRequest request) {
            object[] results = this.Invoke("getSettleREportDetail", new object[] {
                        request});
            return ((settleReportResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getSettleREportDetailAsync(settleReportRequest request) {
            this.getSettleREportDetailAsync(request, null);
        }
        
        /// <remarks/>
        public void getSettleREportDetailAsync(settleReportRequest request, object userState) {
            if ((this.getSettleREportDetailOperationCompleted == null)) {
                this.getSettleREportDetailOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSettleREportDetailOperationCompleted);
            }
            this.InvokeAsync("getSettleREportDetail", new object[] {
                        request}, this.getSettleREportDetailOperationCompleted, userState);
        }
        
        private void OngetSettleREportDetailOperationCompleted(object arg) {
            if ((this.getSettleREportDetailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSettleREportDetailCompleted(this, new getSettleREportDetailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://service.settleReport.statictics.openapi.yihaodian.com/", ResponseNamespace="http://service.settleReport.statictics.openapi.yihaodian.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settleReportResponse getSettleReportSum([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] settleReportRequest request) {
            object[] results = this.Invoke("getSettleReportSum", new object[] {
                        request});
            return ((settleReportResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getSettleReportSumAsync(settleReportRequest request) {
            this.getSettleReportSumAsync(request, null);
        }
        
        /// <remarks/>
        public void getSettleReportSumAsync(settleReportRequest request, object userState) {
            if ((this.getSettleReportSumOperationCompleted == null)) {
                this.getSettleReportSumOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSettleReportSumOperationCompleted);
            }
            this.InvokeAsync("getSettleReportSum", new object[] {
                        request}, this.getSettleReportSumOperationCompleted, userState);
        }
        
        private void OngetSettleReportSumOperationCompleted(object arg) {
            if ((this.getSettleReportSumCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSettleReportSumCompleted(this, new getSettleReportSumCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.settleReport.statictics.openapi.yihaodian.com/")]
    public partial class settleReportRequest : request {
        
        private settleReports settleReportsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settleReports settleReports {
            get {
                return this.settleReportsField;
            }
            set {
                this.settleReportsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.settleReport.statictics.openapi.yihaodian.com/")]
    public partial class settleReports {
        
        private double commissionField;
        
        private bool commissionFieldSpecified;
        
        private long idField;
        
        private bool idFieldSpecified;
        
        private long isSettleField;
        
        private bool isSettleFieldSpecified;
        
        private string merchantCodeField;
        
        private string merchantNameField;
        
        private double needPayMoneyField;
        
        private bool needPayMoneyFieldSpecified;
        
        private string orderCodeField;
        
        private long orderCountField;
        
        private bool orderCountFieldSpecified;
        
        private string orderDateField;
        
        private double orderPriceField;
        
        private bool orderPriceFieldSpecified;
        
        private int orderStatusField;
        
        private bool orderStatusFieldSpecified;
        
        private double otherMoneyField;
        
        private bool otherMoneyFieldSpecified;
        
        private double payMoneyField;
        
        private bool payMoneyFieldSpecified;
        
        private string productCNameField;
        
        private string productCodeField;
        
        private double returnMoneyField;
        
        private bool returnMoneyFieldSpecified;
        
        private string settleDateField;
        
        private int settlteTypeField;
        
        private bool settlteTypeFieldSpecified;
        
        private double unPaidMoneyField;
        
        private bool unPaidMoneyFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double commission {
            get {
                return this.commissionField;
            }
            set {
                this.commissionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool commissionSpecified {
            get {
                return this.commissionFieldSpecified;
            }
            set {
                this.commissionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idSpecified {
            get {
                return this.idFieldSpecified;
            }
            set {
                this.idFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long isSettle {
            get {
                return this.isSettleField;
            }
            set {
                this.isSettleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isSettleSpecified {
            get {
                return this.isSettleFieldSpecified;
            }
            set {
                this.isSettleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string merchantCode {
            get {
                return this.merchantCodeField;
            }
            set {
                this.merchantCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string merchantName {
            get {
                return this.merchantNameField;
            }
            set {
                this.merchantNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double needPayMoney {
            get {
                return this.needPayMoneyField;
            }
            set {
                this.needPayMoneyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool needPayMoneySpecified {
            get {
                return this.needPayMoneyFieldSpecified;
            }
            set {
                this.needPayMoneyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string orderCode {
            get {
                return this.orderCodeField;
            }
            set {
                this.orderCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long orderCount {
            get {
                return this.orderCountField;
            }
            set {
                this.orderCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool orderCountSpecified {
            get {
                return this.orderCountFieldSpecified;
            }
            set {
                this.orderCountFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string orderDate {
            get {
                return this.orderDateField;
            }
            set {
                this.orderDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double orderPrice {
            get {
                return this.orderPriceField;
            }
            set {
                this.orderPriceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool orderPriceSpecified {
            get {
                return this.orderPriceFieldSpecified;
            }
            set {
                this.orderPriceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int orderStatus {
            get {
                return this.orderStatusField;
            }
            set {
                this.orderStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool orderStatusSpecified {
            get {
                return this.orderStatusFieldSpecified;
            }
            set {
                this.orderStatusFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double otherMoney {
            get {
                return this.otherMoneyField;
            }
            set {
                this.otherMoneyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool otherMoneySpecified {
            get {
                return this.otherMoneyFieldSpecified;
            }
            set {
                this.otherMoneyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double payMoney {
            get {
                return this.payMoneyField;
            }
            set {
                this.payMoneyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool payMoneySpecified {
            get {
                return this.payMoneyFieldSpecified;
            }
            set {
                this.payMoneyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string productCName {
            get {
                return this.productCNameField;
            }
            set {
                this.productCNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string productCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double returnMoney {
            get {
                return this.returnMoneyField;
            }
            set {
                this.returnMoneyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool returnMoneySpecified {
            get {
                return this.returnMoneyFieldSpecified;
            }
            set {
                this.returnMoneyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string settleDate {
            get {
                return this.settleDateField;
            }
            set {
                this.settleDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int settlteType {
            get {
                return this.settlteTypeField;
            }
            set {
                this.settlteTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool settlteTypeSpecified {
            get {
                return this.settlteTypeFieldSpecified;
            }
            set {
                this.settlteTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double unPaidMoney {
            get {
                return this.unPaidMoneyField;
            }
            set {
                this.unPaidMoneyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unPaidMoneySpecified {
            get {
                return this.unPaidMoneyFieldSpecified;
            }
            set {
                this.unPaidMoneyFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.settleReport.statictics.openapi.yihaodian.com/")]
    public partial class errDetailInfo {
        
        private string errorCodeField;
        
        private string errorDesField;
        
        private string pkInfoField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errorDes {
            get {
                return this.errorDesField;
            }
            set {
                this.errorDesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pkInfo {
            get {
                return this.pkInfoField;
            }
            set {
                this.pkInfoField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.settleReport.statictics.openapi.yihaodian.com/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(settleReportResponse))]
    public partial class response {
        
        private errDetailInfo[] errInfosField;
        
        private int errorCountField;
        
        private bool errorCountFieldSpecified;
        
        private int totalField;
        
        private bool totalFieldSpecified;
        
        private int updateCountField;
        
        private bool updateCountFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("errInfos", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public errDetailInfo[] errInfos {
            get {
                return this.errInfosField;
            }
            set {
                this.errInfosField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int errorCount {
            get {
                return this.errorCountField;
            }
            set {
                this.errorCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool errorCountSpecified {
            get {
                return this.errorCountFieldSpecified;
            }
            set {
                this.errorCountFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int total {
            get {
                return this.totalField;
            }
            set {
                this.totalField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalSpecified {
            get {
                return this.totalFieldSpecified;
            }
            set {
                this.totalFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int updateCount {
            get {
                return this.updateCountField;
            }
            set {
                this.updateCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool updateCountSpecified {
            get {
                return this.updateCountFieldSpecified;
            }
            set {
                this.updateCountFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.settleReport.statictics.openapi.yihaodian.com/")]
    public partial class settleReportResponse : response {
        
        private settleReports[] settleReportsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("settleReports", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public settleReports[] settleReports {
            get {
                return this.settleReportsField;
            }
            set {
                this.settleReportsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.settleReport.statictics.openapi.yihaodian.com/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(settleReportRequest))]
    public partial class request {
        
        private string checkCodeField;
        
        private int curPageField;
        
        private bool curPageFieldSpecified;
        
        private string endDateTimeField;
        
        private int pageRowsField;
        
        private bool pageRowsFieldSpecified;
        
        private string startDateTimeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string checkCode {
            get {
                return this.checkCodeField;
            }
            set {
                this.checkCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int curPage {
            get {
                return this.curPageField;
            }
            set {
                this.curPageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool curPageSpecified {
            get {
                return this.curPageFieldSpecified;
            }
            set {
                this.curPageFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string endDateTime {
            get {
                return this.endDateTimeField;
            }
            set {
                this.endDateTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int pageRows {
            get {
                return this.pageRowsField;
            }
            set {
                this.pageRowsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pageRowsSpecified {
            get {
                return this.pageRowsFieldSpecified;
            }
            set {
                this.pageRowsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string startDateTime {
            get {
                return this.startDateTimeField;
            }
            set {
                this.startDateTimeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void getSettleREportDetailCompletedEventHandler(object sender, getSettleREportDetailCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class getSettleREportDetailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getSettleREportDetailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public settleReportResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((settleReportResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void getSettleReportSumCompletedEventHandler(object sender, getSettleReportSumCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class getSettleReportSumCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getSettleReportSumCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public settleReportResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((settleReportResponse)(this.results[0]));
            }
        }
    }
}
