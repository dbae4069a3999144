namespace UnionMallSync.RefundSite {
    using System.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RefundSite.IService")]
    public interface IService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/SearchOrder", ReplyAction="http://tempuri.org/IService/SearchOrderResponse")]
        string[] SearchOrder(string input, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/GetReturnOrderDetail2", ReplyAction="http://tempuri.org/IService/GetReturnOrderDetail2Response")]
        System.Data.DataSet GetReturnOrderDetail2(string order, string user, string market);
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/CheckStyleALL", ReplyAction="http://tempuri.org/IService/CheckStyleALLResponse")]
        System.Data.DataSet CheckStyleALL(string barcode, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/SaveReturnOrder", ReplyAction="http://tempuri.org/IService/SaveReturnOrderResponse")]
        ReturnStat SaveReturnOrder(string market, string msg, string user, string crid, bool follow, string paytype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/RejectOrder", ReplyAction="http://tempuri.org/IService/RejectOrderResponse")]
        ReturnStat RejectOrder(string market, string orderid, string user, string crid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/GetSku", ReplyAction="http://tempuri.org/IService/GetSkuResponse")]
        string GetSku(string skun, int type, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/ReturnOrderString", ReplyAction="http://tempuri.org/IService/ReturnOrderStringResponse")]
        System.Data.DataSet ReturnOrderString(string order, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/SearchRefundTotal", ReplyAction="http://tempuri.org/IService/SearchRefundTotalResponse")]
        System.Data.DataSet SearchRefundTotal(System.DateTime Fdat, System.DateTime Tdat, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/SearchRefundDetail", ReplyAction="http://tempuri.org/IService/SearchRefundDetailResponse")]
        System.Data.DataSet SearchRefundDetail(System.DateTime TDAY, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/VoidInvoice", ReplyAction="http://tempuri.org/IService/VoidInvoiceResponse")]
        void VoidInvoice(string shop, string date, string crid, int invo, string user, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/CreateTranTxnt", ReplyAction="http://tempuri.org/IService/CreateTranTxntResponse")]
        string CreateTranTxnt(string txnt, string skuns, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/GetRefundReason", ReplyAction="http://tempuri.org/IService/GetRefundReasonResponse")]
        System.Data.DataSet GetRefundReason();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/GetOrderRemarkLog", ReplyAction="http://tempuri.org/IService/GetOrderRemarkLogResponse")]
        System.Data.DataSet GetOrderRemarkLog(string order, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/SearchRefundDetailByKey", ReplyAction="http://tempuri.org/IService/SearchRefundDetailByKeyResponse")]
        System.Data.DataSet SearchRefundDetailByKey(System.DateTime date, string key, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/UpdateExchangeOrderAddress", ReplyAction="http://tempuri.org/IService/UpdateExchangeOrderAddressResponse")]
        void UpdateExchangeOrderAddress(string orderid, string user, string name, string city, string post, string address, string phone, string area, string tel, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/CridNo", ReplyAction="http://tempuri.org/IService/CridNoResponse")]
        string CridNo(string MachineName);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/GetPayTypesList", ReplyAction="http://tempuri.org/IService/GetPayTypesListResponse")]
        System.Data.DataSet GetPayTypesList(string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/Saveprop", ReplyAction="http://tempuri.org/IService/SavepropResponse")]
        void Saveprop(string order, string key, string values, string market);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/saveremark", ReplyAction="http://tempuri.org/IService/saveremarkResponse")]
        void saveremark(string psMakt, string psOrder, string remark);
    }
}
