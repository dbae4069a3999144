namespace UnionMallSync.UMOS {
    using System.Runtime.Serialization;
    using System;
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Process", Namespace="http://schemas.datacontract.org/2004/07/UnionMallService")]
    [System.SerializableAttribute()]
    public partial class Process : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class UMOrderServiceClient : System.ServiceModel.ClientBase<UnionMallSync.UMOS.IUMOrderService>, UnionMallSync.UMOS.IUMOrderService {
        
        public UMOrderServiceClient() {
        }
        
        public UMOrderServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UMOrderServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UMOrderServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UMOrderServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void DoWork() {
            base.Channel.DoWork();
        }
        
        public string CreateESHOPOrder(string market, string site, string json, int type) {
            return base.Channel.CreateESHOPOrder(market, site, json, type);
        }
        
        public void UpdateOrderToPay(string orderid, string paytime) {
            base.Channel.UpdateOrderToPay(orderid, paytime);
        }
        
        public void SaveOrderProperty(string orderid, string prop, string value) {
            base.Channel.SaveOrderProperty(orderid, prop, value);
        }
        
        public UnionMallSync.UMOS.Process GenUMOrder(string brandID, string marketID, System.Guid pgMachineGUID, System.Guid pgCustomerGUID, string site, string tid, string tidII, System.DateTime createTime, System.DateTime payTime, string buyeruin, string alipayID, string userNick, string receiveName, string receiveMobile, string receiveTel, string receivePost, string province, string receuveCity, string district, string receiveAddr, string receiveAddr1, string shipArea, string payTypeDesc, decimal freight, int whoPayShippingfee, decimal totalCash, decimal paidCash, decimal couponfee, decimal coupon_nocalc, decimal coupon_nocalcII, string isReturnOrder, string rtnOLDID, string rtnID, string isCod, decimal codPrice, string invoiceInfo, string invoiceTitle, string mallOrderStatus, string orderDetail, string esordi_list, string esordl_list, string shortRemark, string remark, System.Guid unexedGuid, string AppName) {
            return base.Channel.GenUMOrder(brandID, marketID, pgMachineGUID, pgCustomerGUID, site, tid, tidII, createTime, payTime, buyeruin, alipayID, userNick, receiveName, receiveMobile, receiveTel, receivePost, province, receuveCity, district, receiveAddr, receiveAddr1, shipArea, payTypeDesc, freight, whoPayShippingfee, totalCash, paidCash, couponfee, coupon_nocalc, coupon_nocalcII, isReturnOrder, rtnOLDID, rtnID, isCod, codPrice, invoiceInfo, invoiceTitle, mallOrderStatus, orderDetail, esordi_list, esordl_list, shortRemark, remark, unexedGuid, AppName);
        }
    }
}
