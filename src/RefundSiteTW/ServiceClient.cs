using System;
using System.ServiceModel;
using System.Data;

#pragma warning disable 1591

namespace UnionMallSync.RefundSiteTW {
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class ServiceClient : System.ServiceModel.ClientBase<IService>, IService {
        
        public ServiceClient() {
        }
        
        public ServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string[] SearchOrder(string input, string market) {
            return base.Channel.SearchOrder(input, market);
        }
        
        public System.Data.DataSet GetReturnOrderDetail2(string order, string user, string market) {
            return base.Channel.GetReturnOrderDetail2(order, user, market);
        }
        
        public System.Data.DataSet CheckStyleALL(string barcode, string market) {
            return base.Channel.CheckStyleALL(barcode, market);
        }
        
        public ReturnStat SaveReturnOrder(string market, string msg, string user, string crid, bool follow, string paytype) {
            return base.Channel.SaveReturnOrder(market, msg, user, crid, follow, paytype);
        }
        
        public ReturnStat RejectOrder(string market, string orderid, string user, string crid) {
            return base.Channel.RejectOrder(market, orderid, user, crid);
        }
        
        public string GetSku(string skun, int type, string market) {
            return base.Channel.GetSku(skun, type, market);
        }
        
        public System.Data.DataSet ReturnOrderString(string order, string market) {
            return base.Channel.ReturnOrderString(order, market);
        }
        
        public System.Data.DataSet SearchRefundTotal(System.DateTime Fdat, System.DateTime Tdat, string market) {
            return base.Channel.SearchRefundTotal(Fdat, Tdat, market);
        }
        
        public System.Data.DataSet SearchRefundDetail(System.DateTime TDAY, string market) {
            return base.Channel.SearchRefundDetail(TDAY, market);
        }
        
        public void VoidInvoice(string shop, string date, string crid, int invo, string user, string market) {
            base.Channel.VoidInvoice(shop, date, crid, invo, user, market);
        }
        
        public string CreateTranTxnt(string txnt, string skuns, string market) {
            return base.Channel.CreateTranTxnt(txnt, skuns, market);
        }
        
        public System.Data.DataSet GetRefundReason() {
            return base.Channel.GetRefundReason();
        }
        
        public System.Data.DataSet GetOrderRemarkLog(string order, string market) {
            return base.Channel.GetOrderRemarkLog(order, market);
        }
        
        public System.Data.DataSet SearchRefundDetailByKey(System.DateTime date, string key, string market) {
            return base.Channel.SearchRefundDetailByKey(date, key, market);
        }
        
        public void UpdateExchangeOrderAddress(string orderid, string user, string name, string city, string post, string address, string phone, string area, string tel, string market) {
            base.Channel.UpdateExchangeOrderAddress(orderid, user, name, city, post, address, phone, area, tel, market);
        }
        
        public string CridNo(string MachineName) {
            return base.Channel.CridNo(MachineName);
        }
        
        public System.Data.DataSet GetPayTypesList(string market) {
            return base.Channel.GetPayTypesList(market);
        }
        
        public void Saveprop(string order, string key, string values, string market) {
            base.Channel.Saveprop(order, key, values, market);
        }
        
        public void saveremark(string psMakt, string psOrder, string remark) {
            base.Channel.saveremark(psMakt, psOrder, remark);
        }
    }
}
#pragma warning restore 1591
