namespace UnionMallSync.UMSDK {
    using System.Runtime.Serialization;
    using System;
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UMOnhandMovement", Namespace="http://schemas.datacontract.org/2004/07/UnionMallService")]
    [System.SerializableAttribute()]
    public partial class UMOnhandMovement : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UMOnhand", Namespace="http://schemas.datacontract.org/2004/07/UnionMallService")]
    [System.SerializableAttribute()]
    public partial class UMOnhand : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Sku", Namespace="http://schemas.datacontract.org/2004/07/UnionMallService")]
    [System.SerializableAttribute()]
    public partial class Sku : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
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
    public partial class SDKClient : System.ServiceModel.ClientBase<UnionMallSync.UMSDK.ISDK>, UnionMallSync.UMSDK.ISDK {
        
        public SDKClient() {
        }
        
        public SDKClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SDKClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SDKClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SDKClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void DoWork() {
            base.Channel.DoWork();
        }
        
        public UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannel(int channelID) {
            return base.Channel.GetOnhandMovementByChannel(channelID);
        }
        
        public UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannelStyle(int channelID, string styleID) {
            return base.Channel.GetOnhandMovementByChannelStyle(channelID, styleID);
        }
        
        public UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannelStyleColor(int channelID, string styleID, string colorID) {
            return base.Channel.GetOnhandMovementByChannelStyleColor(channelID, styleID, colorID);
        }
        
        public UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannelSku(int channelID, string skuID) {
            return base.Channel.GetOnhandMovementByChannelSku(channelID, skuID);
        }
        
        public bool ConfirmUploadMovement(int channelID, System.Guid timeStamp, string process) {
            return base.Channel.ConfirmUploadMovement(channelID, timeStamp, process);
        }
        
        public UnionMallSync.UMSDK.UMOnhand[] GetUploadOnhandByChannel(int channelID) {
            return base.Channel.GetUploadOnhandByChannel(channelID);
        }
        
        public UnionMallSync.UMSDK.UMOnhand[] GetOnhandByChannel(int channelID) {
            return base.Channel.GetOnhandByChannel(channelID);
        }
        
        public UnionMallSync.UMSDK.UMOnhand[] GetOnhandByChannelStyle(int channelID, string styleID) {
            return base.Channel.GetOnhandByChannelStyle(channelID, styleID);
        }
        
        public UnionMallSync.UMSDK.UMOnhand[] GetOnhandByChannelStyleColor(int channelID, string styleID, string colorID) {
            return base.Channel.GetOnhandByChannelStyleColor(channelID, styleID, colorID);
        }
        
        public void InitOnhandAllChannel() {
            base.Channel.InitOnhandAllChannel();
        }
        
        public void InitOnhandByStyle(string styleID) {
            base.Channel.InitOnhandByStyle(styleID);
        }
        
        public void InitOnhandByStyleColor(string styleID, string colorID) {
            base.Channel.InitOnhandByStyleColor(styleID, colorID);
        }
        
        public void InitOnhandBySku(string skuID) {
            base.Channel.InitOnhandBySku(skuID);
        }
        
        public void CancelOnhandMovementByStyle(int channel, string styleID) {
            base.Channel.CancelOnhandMovementByStyle(channel, styleID);
        }
        
        public string[] GetWaitingUploadStyleIDs(int channelID) {
            return base.Channel.GetWaitingUploadStyleIDs(channelID);
        }
        
        public int SaveMallSkuID(int channelID, string skuID, string styleID, string mallSkuID, string mallStyleID, int onSale) {
            return base.Channel.SaveMallSkuID(channelID, skuID, styleID, mallSkuID, mallStyleID, onSale);
        }
        
        public UnionMallSync.UMSDK.Sku[] GetMallSkuID(int channelID, string skuID) {
            return base.Channel.GetMallSkuID(channelID, skuID);
        }
        
        public UnionMallSync.UMSDK.Sku[] GetSkuIDByMallSkuID(int channelID, string mallSkuID) {
            return base.Channel.GetSkuIDByMallSkuID(channelID, mallSkuID);
        }
        
        public string GetMailRole(int channel, string sendtype) {
            return base.Channel.GetMailRole(channel, sendtype);
        }
        
        public void SaveProcessLog(int channel, System.Guid timeStamp, string objectName, string methodName, string parmeter, string processMsg, string processStatus, string operatorName, string hostName) {
            base.Channel.SaveProcessLog(channel, timeStamp, objectName, methodName, parmeter, processMsg, processStatus, operatorName, hostName);
        }
        
        public void InsUnexeh(int channel, System.Guid timeStamp, string objectName, string methodName, string parmeter, int priority) {
            base.Channel.InsUnexeh(channel, timeStamp, objectName, methodName, parmeter, priority);
        }
    }
}
