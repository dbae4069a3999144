namespace UnionMallSync.UMOS {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="UMOS.IUMOrderService")]
    public interface IUMOrderService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUMOrderService/DoWork", ReplyAction="http://tempuri.org/IUMOrderService/DoWorkResponse")]
        void DoWork();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUMOrderService/CreateESHOPOrder", ReplyAction="http://tempuri.org/IUMOrderService/CreateESHOPOrderResponse")]
        string CreateESHOPOrder(string market, string site, string json, int type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUMOrderService/UpdateOrderToPay", ReplyAction="http://tempuri.org/IUMOrderService/UpdateOrderToPayResponse")]
        void UpdateOrderToPay(string orderid, string paytime);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUMOrderService/SaveOrderProperty", ReplyAction="http://tempuri.org/IUMOrderService/SaveOrderPropertyResponse")]
        void SaveOrderProperty(string orderid, string prop, string value);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUMOrderService/GenUMOrder", ReplyAction="http://tempuri.org/IUMOrderService/GenUMOrderResponse")]
        UnionMallSync.UMOS.Process GenUMOrder(
            string brandID, 
            string marketID, 
            System.Guid pgMachineGUID, 
            System.Guid pgCustomerGUID, 
            string site, 
            string tid, 
            string tidII, 
            System.DateTime createTime, 
            System.DateTime payTime, 
            string buyeruin, 
            string alipayID, 
            string userNick, 
            string receiveName, 
            string receiveMobile, 
            string receiveTel, 
            string receivePost, 
            string province, 
            string receuveCity, 
            string district, 
            string receiveAddr, 
            string receiveAddr1, 
            string shipArea, 
            string payTypeDesc, 
            decimal freight, 
            int whoPayShippingfee, 
            decimal totalCash, 
            decimal paidCash, 
            decimal couponfee, 
            decimal coupon_nocalc, 
            decimal coupon_nocalcII, 
            string isReturnOrder, 
            string rtnOLDID, 
            string rtnID, 
            string isCod, 
            decimal codPrice, 
            string invoiceInfo, 
            string invoiceTitle, 
            string mallOrderStatus, 
            string orderDetail, 
            string esordi_list, 
            string esordl_list, 
            string shortRemark, 
            string remark, 
            System.Guid unexedGuid, 
            string AppName);
    }
}
