namespace UnionMallSync.RedBabyOrderService {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="supplyorderserviceSoapBinding", Namespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
    public class ExternalSupplyOrderRemoteServiceAxisImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getOrderListOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAfterMarketListOperationCompleted;
        
        private System.Threading.SendOrPostCallback getOrderInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback orderSendOperationCompleted;
        
        private System.Threading.SendOrPostCallback orderSendCheckOperationCompleted;
        
        private System.Threading.SendOrPostCallback unsendOrderRefundCheckOperationCompleted;
        
        private System.Threading.SendOrPostCallback afterMarketCheckOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAfterMarketOperationCompleted;
        
        private System.Threading.SendOrPostCallback afterMarketDealOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public ExternalSupplyOrderRemoteServiceAxisImplService() {
            this.Url = global::UnionMallSync.Properties.Settings.Default.UnionMallSync_RedBabyOrderService_ExternalSupplyOrderRemoteServiceAxisImplService;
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
        public event getOrderListCompletedEventHandler getOrderListCompleted;
        
        /// <remarks/>
        public event getAfterMarketListCompletedEventHandler getAfterMarketListCompleted;
        
        /// <remarks/>
        public event getOrderInfoCompletedEventHandler getOrderInfoCompleted;
        
        /// <remarks/>
        public event orderSendCompletedEventHandler orderSendCompleted;
        
        /// <remarks/>
        public event orderSendCheckCompletedEventHandler orderSendCheckCompleted;
        
        /// <remarks/>
        public event unsendOrderRefundCheckCompletedEventHandler unsendOrderRefundCheckCompleted;
        
        /// <remarks/>
        public event afterMarketCheckCompletedEventHandler afterMarketCheckCompleted;
        
        /// <remarks/>
        public event getAfterMarketCompletedEventHandler getAfterMarketCompleted;
        
        /// <remarks/>
        public event afterMarketDealCompletedEventHandler afterMarketDealCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("getOrderListReturn")]
        public string getOrderList(string shopCode, string orderStatus, string sellerorstatus, string beginTime, string endTime, string pageIndex, string pageSize, string sign) {
            object[] results = this.Invoke("getOrderList", new object[] {
                        shopCode,
                        orderStatus,
                        sellerorstatus,
                        beginTime,
                        endTime,
                        pageIndex,
                        pageSize,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getOrderListAsync(string shopCode, string orderStatus, string sellerorstatus, string beginTime, string endTime, string pageIndex, string pageSize, string sign) {
            this.getOrderListAsync(shopCode, orderStatus, sellerorstatus, beginTime, endTime, pageIndex, pageSize, sign, null);
        }
        
        /// <remarks/>
        public void getOrderListAsync(string shopCode, string orderStatus, string sellerorstatus, string beginTime, string endTime, string pageIndex, string pageSize, string sign, object userState) {
            if ((this.getOrderListOperationCompleted == null)) {
                this.getOrderListOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetOrderListOperationCompleted);
            }
            this.InvokeAsync("getOrderList", new object[] {
                        shopCode,
                        orderStatus,
                        sellerorstatus,
                        beginTime,
                        endTime,
                        pageIndex,
                        pageSize,
                        sign}, this.getOrderListOperationCompleted, userState);
        }
        
        private void OngetOrderListOperationCompleted(object arg) {
            if ((this.getOrderListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getOrderListCompleted(this, new getOrderListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAfterMarketListReturn")]
        public string getAfterMarketList(string shopCode, string afterMarketStatus, string sellerStatus, string beginTime, string endTime, string pageIndex, string pageSize, string sign) {
            object[] results = this.Invoke("getAfterMarketList", new object[] {
                        shopCode,
                        afterMarketStatus,
                        sellerStatus,
                        beginTime,
                        endTime,
                        pageIndex,
                        pageSize,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getAfterMarketListAsync(string shopCode, string afterMarketStatus, string sellerStatus, string beginTime, string endTime, string pageIndex, string pageSize, string sign) {
            this.getAfterMarketListAsync(shopCode, afterMarketStatus, sellerStatus, beginTime, endTime, pageIndex, pageSize, sign, null);
        }
        
        /// <remarks/>
        public void getAfterMarketListAsync(string shopCode, string afterMarketStatus, string sellerStatus, string beginTime, string endTime, string pageIndex, string pageSize, string sign, object userState) {
            if ((this.getAfterMarketListOperationCompleted == null)) {
                this.getAfterMarketListOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAfterMarketListOperationCompleted);
            }
            this.InvokeAsync("getAfterMarketList", new object[] {
                        shopCode,
                        afterMarketStatus,
                        sellerStatus,
                        beginTime,
                        endTime,
                        pageIndex,
                        pageSize,
                        sign}, this.getAfterMarketListOperationCompleted, userState);
        }
        
        private void OngetAfterMarketListOperationCompleted(object arg) {
            if ((this.getAfterMarketListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAfterMarketListCompleted(this, new getAfterMarketListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("getOrderInfoReturn")]
        public string getOrderInfo(string shopCode, string orderCode, string sign) {
            object[] results = this.Invoke("getOrderInfo", new object[] {
                        shopCode,
                        orderCode,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getOrderInfoAsync(string shopCode, string orderCode, string sign) {
            this.getOrderInfoAsync(shopCode, orderCode, sign, null);
        }
        
        /// <remarks/>
        public void getOrderInfoAsync(string shopCode, string orderCode, string sign, object userState) {
            if ((this.getOrderInfoOperationCompleted == null)) {
                this.getOrderInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetOrderInfoOperationCompleted);
            }
            this.InvokeAsync("getOrderInfo", new object[] {
                        shopCode,
                        orderCode,
                        sign}, this.getOrderInfoOperationCompleted, userState);
        }
        
        private void OngetOrderInfoOperationCompleted(object arg) {
            if ((this.getOrderInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getOrderInfoCompleted(this, new getOrderInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("orderSendReturn")]
        public string orderSend(string shopCode, string orderCode, string deliveryCompanyCode, string deliveryCode, string sendTime, string @operator, string remark, string sign) {
            object[] results = this.Invoke("orderSend", new object[] {
                        shopCode,
                        orderCode,
                        deliveryCompanyCode,
                        deliveryCode,
                        sendTime,
                        @operator,
                        remark,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void orderSendAsync(string shopCode, string orderCode, string deliveryCompanyCode, string deliveryCode, string sendTime, string @operator, string remark, string sign) {
            this.orderSendAsync(shopCode, orderCode, deliveryCompanyCode, deliveryCode, sendTime, @operator, remark, sign, null);
        }
        
        /// <remarks/>
        public void orderSendAsync(string shopCode, string orderCode, string deliveryCompanyCode, string deliveryCode, string sendTime, string @operator, string remark, string sign, object userState) {
            if ((this.orderSendOperationCompleted == null)) {
                this.orderSendOperationCompleted = new System.Threading.SendOrPostCallback(this.OnorderSendOperationCompleted);
            }
            this.InvokeAsync("orderSend", new object[] {
                        shopCode,
                        orderCode,
                        deliveryCompanyCode,
                        deliveryCode,
                        sendTime,
                        @operator,
                        remark,
                        sign}, this.orderSendOperationCompleted, userState);
        }
        
        private void OnorderSendOperationCompleted(object arg) {
            if ((this.orderSendCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.orderSendCompleted(this, new orderSendCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("orderSendCheckReturn")]
        public string orderSendCheck(string shopCode, string orderCode, string orderStatus, string @operator, string remark, string sign) {
            object[] results = this.Invoke("orderSendCheck", new object[] {
                        shopCode,
                        orderCode,
                        orderStatus,
                        @operator,
                        remark,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void orderSendCheckAsync(string shopCode, string orderCode, string orderStatus, string @operator, string remark, string sign) {
            this.orderSendCheckAsync(shopCode, orderCode, orderStatus, @operator, remark, sign, null);
        }
        
        /// <remarks/>
        public void orderSendCheckAsync(string shopCode, string orderCode, string orderStatus, string @operator, string remark, string sign, object userState) {
            if ((this.orderSendCheckOperationCompleted == null)) {
                this.orderSendCheckOperationCompleted = new System.Threading.SendOrPostCallback(this.OnorderSendCheckOperationCompleted);
            }
            this.InvokeAsync("orderSendCheck", new object[] {
                        shopCode,
                        orderCode,
                        orderStatus,
                        @operator,
                        remark,
                        sign}, this.orderSendCheckOperationCompleted, userState);
        }
        
        private void OnorderSendCheckOperationCompleted(object arg) {
            if ((this.orderSendCheckCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.orderSendCheckCompleted(this, new orderSendCheckCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("unsendOrderRefundCheckReturn")]
        public string unsendOrderRefundCheck(string shopCode, string orderCode, string orderStatus, string @operator, string remark, string sign) {
            object[] results = this.Invoke("unsendOrderRefundCheck", new object[] {
                        shopCode,
                        orderCode,
                        orderStatus,
                        @operator,
                        remark,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void unsendOrderRefundCheckAsync(string shopCode, string orderCode, string orderStatus, string @operator, string remark, string sign) {
            this.unsendOrderRefundCheckAsync(shopCode, orderCode, orderStatus, @operator, remark, sign, null);
        }
        
        /// <remarks/>
        public void unsendOrderRefundCheckAsync(string shopCode, string orderCode, string orderStatus, string @operator, string remark, string sign, object userState) {
            if ((this.unsendOrderRefundCheckOperationCompleted == null)) {
                this.unsendOrderRefundCheckOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunsendOrderRefundCheckOperationCompleted);
            }
            this.InvokeAsync("unsendOrderRefundCheck", new object[] {
                        shopCode,
                        orderCode,
                        orderStatus,
                        @operator,
                        remark,
                        sign}, this.unsendOrderRefundCheckOperationCompleted, userState);
        }
        
        private void OnunsendOrderRefundCheckOperationCompleted(object arg) {
            if ((this.unsendOrderRefundCheckCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.unsendOrderRefundCheckCompleted(this, new unsendOrderRefundCheckCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("afterMarketCheckReturn")]
        public string afterMarketCheck(string shopCode, string afterMarketCode, string status, string @operator, string remark, string sign) {
            object[] results = this.Invoke("afterMarketCheck", new object[] {
                        shopCode,
                        afterMarketCode,
                        status,
                        @operator,
                        remark,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void afterMarketCheckAsync(string shopCode, string afterMarketCode, string status, string @operator, string remark, string sign) {
            this.afterMarketCheckAsync(shopCode, afterMarketCode, status, @operator, remark, sign, null);
        }
        
        /// <remarks/>
        public void afterMarketCheckAsync(string shopCode, string afterMarketCode, string status, string @operator, string remark, string sign, object userState) {
            if ((this.afterMarketCheckOperationCompleted == null)) {
                this.afterMarketCheckOperationCompleted = new System.Threading.SendOrPostCallback(this.OnafterMarketCheckOperationCompleted);
            }
            this.InvokeAsync("afterMarketCheck", new object[] {
                        shopCode,
                        afterMarketCode,
                        status,
                        @operator,
                        remark,
                        sign}, this.afterMarketCheckOperationCompleted, userState);
        }
        
        private void OnafterMarketCheckOperationCompleted(object arg) {
            if ((this.afterMarketCheckCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.afterMarketCheckCompleted(this, new afterMarketCheckCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAfterMarketReturn")]
        public string getAfterMarket(string shopCode, string afterMarketCode, string sign) {
            object[] results = this.Invoke("getAfterMarket", new object[] {
                        shopCode,
                        afterMarketCode,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getAfterMarketAsync(string shopCode, string afterMarketCode, string sign) {
            this.getAfterMarketAsync(shopCode, afterMarketCode, sign, null);
        }
        
        /// <remarks/>
        public void getAfterMarketAsync(string shopCode, string afterMarketCode, string sign, object userState) {
            if ((this.getAfterMarketOperationCompleted == null)) {
                this.getAfterMarketOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAfterMarketOperationCompleted);
            }
            this.InvokeAsync("getAfterMarket", new object[] {
                        shopCode,
                        afterMarketCode,
                        sign}, this.getAfterMarketOperationCompleted, userState);
        }
        
        private void OngetAfterMarketOperationCompleted(object arg) {
            if ((this.getAfterMarketCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAfterMarketCompleted(this, new getAfterMarketCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://axis.remote.impl.busi.pi.hongyue.com", ResponseNamespace="http://intf.kxtkx.com/pi/services/supplyorderservice")]
        [return: System.Xml.Serialization.SoapElementAttribute("afterMarketDealReturn")]
        public string afterMarketDeal(string shopCode, string afterMarketCode, string @operator, string remark, string sign) {
            object[] results = this.Invoke("afterMarketDeal", new object[] {
                        shopCode,
                        afterMarketCode,
                        @operator,
                        remark,
                        sign});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void afterMarketDealAsync(string shopCode, string afterMarketCode, string @operator, string remark, string sign) {
            this.afterMarketDealAsync(shopCode, afterMarketCode, @operator, remark, sign, null);
        }
        
        /// <remarks/>
        public void afterMarketDealAsync(string shopCode, string afterMarketCode, string @operator, string remark, string sign, object userState) {
            if ((this.afterMarketDealOperationCompleted == null)) {
                this.afterMarketDealOperationCompleted = new System.Threading.SendOrPostCallback(this.OnafterMarketDealOperationCompleted);
            }
            this.InvokeAsync("afterMarketDeal", new object[] {
                        shopCode,
                        afterMarketCode,
                        @operator,
                        remark,
                        sign}, this.afterMarketDealOperationCompleted, userState);
        }
        
        private void OnafterMarketDealOperationCompleted(object arg) {
            if ((this.afterMarketDealCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.afterMarketDealCompleted(this, new afterMarketDealCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
}
