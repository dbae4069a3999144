namespace UnionMallSync.POSSite {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="WaitOrders", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public class WaitOrders : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BatchControlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BatchTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime CreateTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OrderControlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OrdersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TypeDescField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TypeParamField;
        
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
        public int BatchControl {
            get {
                return this.BatchControlField;
            }
            set {
                if ((this.BatchControlField.Equals(value) != true)) {
                    this.BatchControlField = value;
                    this.RaisePropertyChanged("BatchControl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BatchType {
            get {
                return this.BatchTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.BatchTypeField, value) != true)) {
                    this.BatchTypeField = value;
                    this.RaisePropertyChanged("BatchType");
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
        public int OrderControl {
            get {
                return this.OrderControlField;
            }
            set {
                if ((this.OrderControlField.Equals(value) != true)) {
                    this.OrderControlField = value;
                    this.RaisePropertyChanged("OrderControl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Orders {
            get {
                return this.OrdersField;
            }
            set {
                if ((this.OrdersField.Equals(value) != true)) {
                    this.OrdersField = value;
                    this.RaisePropertyChanged("Orders");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Type {
            get {
                return this.TypeField;
            }
            set {
                if ((this.TypeField.Equals(value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TypeDesc {
            get {
                return this.TypeDescField;
            }
            set {
                if ((object.ReferenceEquals(this.TypeDescField, value) != true)) {
                    this.TypeDescField = value;
                    this.RaisePropertyChanged("TypeDesc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TypeParam {
            get {
                return this.TypeParamField;
            }
            set {
                if ((object.ReferenceEquals(this.TypeParamField, value) != true)) {
                    this.TypeParamField = value;
                    this.RaisePropertyChanged("TypeParam");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchBatchGroupDetail", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public class SearchBatchGroupDetail : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BarCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BatchidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime CreateTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ImageurlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LocationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SkunField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool StatField;
        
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
        public string BarCode {
            get {
                return this.BarCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.BarCodeField, value) != true)) {
                    this.BarCodeField = value;
                    this.RaisePropertyChanged("BarCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Batchid {
            get {
                return this.BatchidField;
            }
            set {
                if ((object.ReferenceEquals(this.BatchidField, value) != true)) {
                    this.BatchidField = value;
                    this.RaisePropertyChanged("Batchid");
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
        public string Imageurl {
            get {
                return this.ImageurlField;
            }
            set {
                if ((object.ReferenceEquals(this.ImageurlField, value) != true)) {
                    this.ImageurlField = value;
                    this.RaisePropertyChanged("Imageurl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Location {
            get {
                return this.LocationField;
            }
            set {
                if ((this.LocationField.Equals(value) != true)) {
                    this.LocationField = value;
                    this.RaisePropertyChanged("Location");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Skun {
            get {
                return this.SkunField;
            }
            set {
                if ((object.ReferenceEquals(this.SkunField, value) != true)) {
                    this.SkunField = value;
                    this.RaisePropertyChanged("Skun");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Stat {
            get {
                return this.StatField;
            }
            set {
                if ((this.StatField.Equals(value) != true)) {
                    this.StatField = value;
                    this.RaisePropertyChanged("Stat");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchBatchGroup", Namespace="http://schemas.datacontract.org/2004/07/ECommon")]
    [System.SerializableAttribute()]
    public class SearchBatchGroup : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BigGroupIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UnionMallSync.POSSite.SearchBatchGroupDetail[] DetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ScanqtyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalField;
        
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
        public string BigGroupID {
            get {
                return this.BigGroupIDField;
            }
            set {
                if ((object.ReferenceEquals(this.BigGroupIDField, value) != true)) {
                    this.BigGroupIDField = value;
                    this.RaisePropertyChanged("BigGroupID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UnionMallSync.POSSite.SearchBatchGroupDetail[] Details {
            get {
                return this.DetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.DetailsField, value) != true)) {
                    this.DetailsField = value;
                    this.RaisePropertyChanged("Details");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Scanqty {
            get {
                return this.ScanqtyField;
            }
            set {
                if ((this.ScanqtyField.Equals(value) != true)) {
                    this.ScanqtyField = value;
                    this.RaisePropertyChanged("Scanqty");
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
        public int Total {
            get {
                return this.TotalField;
            }
            set {
                if ((this.TotalField.Equals(value) != true)) {
                    this.TotalField = value;
                    this.RaisePropertyChanged("Total");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="process", Namespace="http://schemas.datacontract.org/2004/07/PosSite.App_Code")]
    [System.SerializableAttribute()]
    public class process : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ErrmsgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ParamField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool StatusField;
        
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
        public string Errmsg {
            get {
                return this.ErrmsgField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrmsgField, value) != true)) {
                    this.ErrmsgField = value;
                    this.RaisePropertyChanged("Errmsg");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Param {
            get {
                return this.ParamField;
            }
            set {
                if ((object.ReferenceEquals(this.ParamField, value) != true)) {
                    this.ParamField = value;
                    this.RaisePropertyChanged("Param");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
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

namespace UnionMallSync.POSSite {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PosServiceClient : System.ServiceModel.ClientBase<UnionMallSync.POSSite.IPosService>, UnionMallSync.POSSite.IPosService {
        
        public PosServiceClient() {
        }
        
        public PosServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PosServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PosServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PosServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void DoWork() {
            base.Channel.DoWork();
        }
        
        public string GetMarket() {
            return base.Channel.GetMarket();
        }
        
        public string getcridNo(string MachineName) {
            return base.Channel.getcridNo(MachineName);
        }
        
        public bool checklogin(string user, string pwd, int type) {
            return base.Channel.checklogin(user, pwd, type);
        }
        
        public UnionMallSync.POSSite.Order Order_Check(string orderID) {
            return base.Channel.Order_Check(orderID);
        }
        
        public System.Data.DataSet GetCodOrderDetail(System.DateTime date) {
            return base.Channel.GetCodOrderDetail(date);
        }
        
        public string Order_LoadRemark(string orderID, int seqn) {
            return base.Channel.Order_LoadRemark(orderID, seqn);
        }
        
        public string ReturnUser() {
            return base.Channel.ReturnUser();
        }
        
        public void ReleaseLocation(string orderid) {
            base.Channel.ReleaseLocation(orderid);
        }
        
        public string GetSku(string skun, int type) {
            return base.Channel.GetSku(skun, type);
        }
        
        public bool getlogin(string keys, string user) {
            return base.Channel.getlogin(keys, user);
        }
        
        public System.Data.DataSet GetTransferList(string market, System.DateTime fdat, System.DateTime tdat) {
            return base.Channel.GetTransferList(market, fdat, tdat);
        }
        
        public System.Data.DataSet GetTrandsferDetail(string trandsferID, bool RePrint) {
            return base.Channel.GetTrandsferDetail(trandsferID, RePrint);
        }
        
        public System.Data.DataSet GetInternalLocation() {
            return base.Channel.GetInternalLocation();
        }
        
        public void SavePrintLog(string type, string para, string username) {
            base.Channel.SavePrintLog(type, para, username);
        }
        
        public System.Data.DataSet GetShipmentOrderList(string status, string virtualStat) {
            return base.Channel.GetShipmentOrderList(status, virtualStat);
        }
        
        public void MarkShippingInvNum(string psMakt, string psBrand, string psOrder, string sSinv, string billshop, string user) {
            base.Channel.MarkShippingInvNum(psMakt, psBrand, psOrder, sSinv, billshop, user);
        }
        
        public void MarkRePrintInvNum(string psOrder, string sSinv) {
            base.Channel.MarkRePrintInvNum(psOrder, sSinv);
        }
        
        public void InsertEsordiByKEY(string psOrder, string key, string value) {
            base.Channel.InsertEsordiByKEY(psOrder, key, value);
        }
        
        public void MarkShippingInvNum_remark(string psMakt, string psBrand, string psOrder, string sSinv, int type, string user) {
            base.Channel.MarkShippingInvNum_remark(psMakt, psBrand, psOrder, sSinv, type, user);
        }
        
        public void double11taobaoexpress(string OrderID) {
            base.Channel.double11taobaoexpress(OrderID);
        }
        
        public string outtext(string style, string market) {
            return base.Channel.outtext(style, market);
        }
        
        public string getpccode(int prov, int city) {
            return base.Channel.getpccode(prov, city);
        }
        
        public System.Data.DataSet gettwinvo(System.DateTime txdt, string shop, string crid, int invo) {
            return base.Channel.gettwinvo(txdt, shop, crid, invo);
        }
        
        public bool TWcheckinvo() {
            return base.Channel.TWcheckinvo();
        }
        
        public bool checkcoupons(string site) {
            return base.Channel.checkcoupons(site);
        }
        
        public string getSKUbyJDsku(string site, string code) {
            return base.Channel.getSKUbyJDsku(site, code);
        }
        
        public UnionMallSync.POSSite.MatchJob getjob(string user) {
            return base.Channel.getjob(user);
        }
        
        public string GenBatchID(string batchType, string express, int orders, int batchs, string market, int channel, System.DateTime stime, System.DateTime etime) {
            return base.Channel.GenBatchID(batchType, express, orders, batchs, market, channel, stime, etime);
        }
        
        public System.Data.DataSet GetBatchID(string bigbatch) {
            return base.Channel.GetBatchID(bigbatch);
        }
        
        public System.Data.DataSet GetOrderByBatchID(string batchid) {
            return base.Channel.GetOrderByBatchID(batchid);
        }
        
        public string getEsordiValue(string order, string key) {
            return base.Channel.getEsordiValue(order, key);
        }
        
        public System.Data.DataSet GetSkunsByBatchID(string batchid) {
            return base.Channel.GetSkunsByBatchID(batchid);
        }
        
        public System.Data.DataSet GetOrderRemarkByBatchID(string batchid) {
            return base.Channel.GetOrderRemarkByBatchID(batchid);
        }
        
        public void LogGrouding(string batchid, string order, string skun, string location, string user, string hostname, string inputsku) {
            base.Channel.LogGrouding(batchid, order, skun, location, user, hostname, inputsku);
        }
        
        public System.Data.DataSet GetGrouding(string batchid, string user) {
            return base.Channel.GetGrouding(batchid, user);
        }
        
        public int CheckCardNo(string cardNo) {
            return base.Channel.CheckCardNo(cardNo);
        }
        
        public void CN_insert_esordl(string mark, string bran, string txnt, string remark) {
            base.Channel.CN_insert_esordl(mark, bran, txnt, remark);
        }
        
        public UnionMallSync.POSSite.Order PostedOrder(UnionMallSync.POSSite.Order posOrder, System.Data.DataSet cpd, string user, string shoppos, string crid) {
            return base.Channel.PostedOrder(posOrder, cpd, user, shoppos, crid);
        }
        
        public System.Data.DataSet GetBigBatchID() {
            return base.Channel.GetBigBatchID();
        }
        
        public System.Data.DataSet GetWaitOrders(string type, string market, System.DateTime stime, System.DateTime etime) {
            return base.Channel.GetWaitOrders(type, market, stime, etime);
        }
        
        public System.Data.DataSet GetPrintBigbatch(string bigbatch) {
            return base.Channel.GetPrintBigbatch(bigbatch);
        }
        
        public string GetorderidByskun(string batchid, string skun, string user, string hostname) {
            return base.Channel.GetorderidByskun(batchid, skun, user, hostname);
        }
        
        public void DeleteRemain_log(string batchid, string skun, string order) {
            base.Channel.DeleteRemain_log(batchid, skun, order);
        }
        
        public System.Data.DataSet CheckBatchID(string batchid) {
            return base.Channel.CheckBatchID(batchid);
        }
        
        public void CloseBatchID(string batchid, string user) {
            base.Channel.CloseBatchID(batchid, user);
        }
        
        public void CloseBatchID_handhelp(string batchid, string orsmsg, string user) {
            base.Channel.CloseBatchID_handhelp(batchid, orsmsg, user);
        }
        
        public bool CheckBatchIDstat(string batchid) {
            return base.Channel.CheckBatchIDstat(batchid);
        }
        
        public string Getbarcode(string skun) {
            return base.Channel.Getbarcode(skun);
        }
        
        public string Getbarcode2(string skun, string batch, string location, string seqn) {
            return base.Channel.Getbarcode2(skun, batch, location, seqn);
        }
        
        public string GetEmailRole(string site, string type) {
            return base.Channel.GetEmailRole(site, type);
        }
        
        public void DoubleCheckBatchID(string batchid) {
            base.Channel.DoubleCheckBatchID(batchid);
        }
        
        public string getToKey(string site) {
            return base.Channel.getToKey(site);
        }
        
        public System.Drawing.Bitmap GetSmallPic(string skun) {
            return base.Channel.GetSmallPic(skun);
        }
        
        public string CheckOrderStat(string OrderID) {
            return base.Channel.CheckOrderStat(OrderID);
        }
        
        public string GetSetting(string prop) {
            return base.Channel.GetSetting(prop);
        }
        
        public int POSORDER2(string msg, string user, string crid) {
            return base.Channel.POSORDER2(msg, user, crid);
        }
        
        public UnionMallSync.POSSite.Order POSORDERS(string msg, string user, string crid) {
            return base.Channel.POSORDERS(msg, user, crid);
        }
        
        public string POSORDERstring(string msg, string user, string crid) {
            return base.Channel.POSORDERstring(msg, user, crid);
        }
        
        public string GetRan() {
            return base.Channel.GetRan();
        }
        
        public string SaveExpressLog(string code, string express, string user) {
            return base.Channel.SaveExpressLog(code, express, user);
        }
        
        public string ExpressLogWithWight(string code, string express, string wight, string boxtype, string user) {
            return base.Channel.ExpressLogWithWight(code, express, wight, boxtype, user);
        }
        
        public bool Login(string user, string pwd) {
            return base.Channel.Login(user, pwd);
        }
        
        public System.Data.DataSet ExpressLog_select(string express) {
            return base.Channel.ExpressLog_select(express);
        }
        
        public void ExpressLog_del(string code, string express) {
            base.Channel.ExpressLog_del(code, express);
        }
        
        public System.Data.DataSet GetReturnOrderByExpress(string express) {
            return base.Channel.GetReturnOrderByExpress(express);
        }
        
        public System.Data.DataSet GetReturnOrderDetail(string order, string user) {
            return base.Channel.GetReturnOrderDetail(order, user);
        }
        
        public System.Data.DataSet CheckOrder(string txt) {
            return base.Channel.CheckOrder(txt);
        }
        
        public System.Data.DataSet CheckStyleALL(string barcode) {
            return base.Channel.CheckStyleALL(barcode);
        }
        
        public System.Data.DataSet GetOrderByExpress(string express) {
            return base.Channel.GetOrderByExpress(express);
        }
        
        public System.Data.DataSet GetInvoDetail(string txt) {
            return base.Channel.GetInvoDetail(txt);
        }
        
        public string CheckEMSSystem(string orderid) {
            return base.Channel.CheckEMSSystem(orderid);
        }
        
        public void LogRemainLocation(string batchid, string order, string skun, string location) {
            base.Channel.LogRemainLocation(batchid, order, skun, location);
        }
        
        public string GetorderidByskun_test(string batchid, string skun, string user, string hostname) {
            return base.Channel.GetorderidByskun_test(batchid, skun, user, hostname);
        }
        
        public string SearchBatchID(string msg) {
            return base.Channel.SearchBatchID(msg);
        }
        
        public void SavePrintOrderLog(string batchid, string order) {
            base.Channel.SavePrintOrderLog(batchid, order);
        }
        
        public bool SaveReturnOrder(string msg, string user, string crid, bool returnAllstat) {
            return base.Channel.SaveReturnOrder(msg, user, crid, returnAllstat);
        }
        
        public bool RejectOrder(string orderid, string user, string crid) {
            return base.Channel.RejectOrder(orderid, user, crid);
        }
        
        public void SaveReturnWaitList(string orderid, string msg, string type, string crid, string user) {
            base.Channel.SaveReturnWaitList(orderid, msg, type, crid, user);
        }
        
        public bool CheckReject(string orderid) {
            return base.Channel.CheckReject(orderid);
        }
        
        public string CreateBigTrapID() {
            return base.Channel.CreateBigTrapID();
        }
        
        public System.Data.DataSet GetBigTrapTotal() {
            return base.Channel.GetBigTrapTotal();
        }
        
        public System.Data.DataSet GetReprintBigTrap(string TrapID) {
            return base.Channel.GetReprintBigTrap(TrapID);
        }
        
        public string GetWaitTrapCount() {
            return base.Channel.GetWaitTrapCount();
        }
        
        public void SaveUnknowBag(string express, string company, string user) {
            base.Channel.SaveUnknowBag(express, company, user);
        }
        
        public System.Data.DataSet GetUnknowBag(string type) {
            return base.Channel.GetUnknowBag(type);
        }
        
        public System.Data.DataSet GetUnknowBagTotal() {
            return base.Channel.GetUnknowBagTotal();
        }
        
        public void CompleteUnKnowBag(string express, string company, string order) {
            base.Channel.CompleteUnKnowBag(express, company, order);
        }
        
        public bool CheckExpressNo(string express) {
            return base.Channel.CheckExpressNo(express);
        }
        
        public string SaveUnknowBag2(string express, string company, string user, string stat) {
            return base.Channel.SaveUnknowBag2(express, company, user, stat);
        }
        
        public System.Data.DataSet GetOrderListDetail(string txt) {
            return base.Channel.GetOrderListDetail(txt);
        }
        
        public string GetExpressNObySite(string site, string order) {
            return base.Channel.GetExpressNObySite(site, order);
        }
        
        public UnionMallSync.POSSite.invoictype[] GetWaitInvo(System.DateTime stime, System.DateTime ttime) {
            return base.Channel.GetWaitInvo(stime, ttime);
        }
        
        public UnionMallSync.POSSite.invoictype SaveWaitInvo(string orderid, string user) {
            return base.Channel.SaveWaitInvo(orderid, user);
        }
        
        public bool UpdateWaitInvo(string orderid, string invoic, string type, string user) {
            return base.Channel.UpdateWaitInvo(orderid, invoic, type, user);
        }
        
        public UnionMallSync.POSSite.WaitOrders[] GetWaitOrdersNew(string type, string market, System.DateTime stime, System.DateTime etime) {
            return base.Channel.GetWaitOrdersNew(type, market, stime, etime);
        }
        
        public System.Data.DataTable SearchBatchLocation(string groupid, string sku, string username) {
            return base.Channel.SearchBatchLocation(groupid, sku, username);
        }

        public UnionMallSync.POSSite.SearchBatchGroupDetail SearchBatchLocationPC(string groupid, string sku, string username) {
            return base.Channel.SearchBatchLocationPC(groupid, sku, username);
        }

        public System.Data.DataSet CheckBatchGroupID(string groupid, string username) {
            return base.Channel.CheckBatchGroupID(groupid, username);
        }
        
        public UnionMallSync.POSSite.SearchBatchGroup CheckBatchGroupIDPC(string groupid, string username) {
            return base.Channel.CheckBatchGroupIDPC(groupid, username);
        }
        
        public string GenBatchIDNew(string batchType, string express, int orders, int batchs, string market, int channel, System.DateTime stime, System.DateTime etime) {
            return base.Channel.GenBatchIDNew(batchType, express, orders, batchs, market, channel, stime, etime);
        }
        
        public string CheckRemainder(string batch, string skun) {
            return base.Channel.CheckRemainder(batch, skun);
        }
        
        public bool Order_CheckPosALL(string orderid) {
            return base.Channel.Order_CheckPosALL(orderid);
        }
        
        public void UpdateHoldBack(string orderid, string prop, string isdel, string user) {
            base.Channel.UpdateHoldBack(orderid, prop, isdel, user);
        }
        
        public System.Data.DataTable GetBatchRemainGroup(string batchID) {
            return base.Channel.GetBatchRemainGroup(batchID);
        }
        
        public decimal GetTagprice(string skun) {
            return base.Channel.GetTagprice(skun);
        }

        public string GetDescodephone(System.Guid ContactKey, string ipAddress, string hostname, string opername, int type, string MD5) {
            return base.Channel.GetDescodephone(ContactKey, ipAddress, hostname, opername, type, MD5);
        }

        public UnionMallSync.POSSite.process CreateWarehouseOrder(string orderid, string code, int qty, decimal weight, decimal amount) {
            return base.Channel.CreateWarehouseOrder(orderid, code, qty, weight, amount);
        }

        public process GetOnlineLogisticsInfo(string code)
        {
            return base.Channel.GetOnlineLogisticsInfo(code);
        }

        public UnionMallSync.POSSite.process GetPrintInfo(string orderid, string expresscode) {
            return base.Channel.GetPrintInfo(orderid, expresscode);
        }
    }
}
