namespace UnionMallSync.UMSDK {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="UMSDK.ISDK")]
    public interface ISDK {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/DoWork", ReplyAction="http://tempuri.org/ISDK/DoWorkResponse")]
        void DoWork();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetOnhandMovementByChannel", ReplyAction="http://tempuri.org/ISDK/GetOnhandMovementByChannelResponse")]
        UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannel(int channelID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetOnhandMovementByChannelStyle", ReplyAction="http://tempuri.org/ISDK/GetOnhandMovementByChannelStyleResponse")]
        UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannelStyle(int channelID, string styleID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetOnhandMovementByChannelStyleColor", ReplyAction="http://tempuri.org/ISDK/GetOnhandMovementByChannelStyleColorResponse")]
        UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannelStyleColor(int channelID, string styleID, string colorID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetOnhandMovementByChannelSku", ReplyAction="http://tempuri.org/ISDK/GetOnhandMovementByChannelSkuResponse")]
        UnionMallSync.UMSDK.UMOnhandMovement[] GetOnhandMovementByChannelSku(int channelID, string skuID);
       
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/ConfirmUploadMovement", ReplyAction="http://tempuri.org/ISDK/ConfirmUploadMovementResponse")]
        bool ConfirmUploadMovement(int channelID, System.Guid timeStamp, string process);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetUploadOnhandByChannel", ReplyAction="http://tempuri.org/ISDK/GetUploadOnhandByChannelResponse")]
        UnionMallSync.UMSDK.UMOnhand[] GetUploadOnhandByChannel(int channelID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetOnhandByChannel", ReplyAction="http://tempuri.org/ISDK/GetOnhandByChannelResponse")]
        UnionMallSync.UMSDK.UMOnhand[] GetOnhandByChannel(int channelID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetOnhandByChannelStyle", ReplyAction="http://tempuri.org/ISDK/GetOnhandByChannelStyleResponse")]
        UnionMallSync.UMSDK.UMOnhand[] GetOnhandByChannelStyle(int channelID, string styleID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetOnhandByChannelStyleColor", ReplyAction="http://tempuri.org/ISDK/GetOnhandByChannelStyleColorResponse")]
        UnionMallSync.UMSDK.UMOnhand[] GetOnhandByChannelStyleColor(int channelID, string styleID, string colorID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/InitOnhandAllChannel", ReplyAction="http://tempuri.org/ISDK/InitOnhandAllChannelResponse")]
        void InitOnhandAllChannel();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/InitOnhandByStyle", ReplyAction="http://tempuri.org/ISDK/InitOnhandByStyleResponse")]
        void InitOnhandByStyle(string styleID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/InitOnhandByStyleColor", ReplyAction="http://tempuri.org/ISDK/InitOnhandByStyleColorResponse")]
        void InitOnhandByStyleColor(string styleID, string colorID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/InitOnhandBySku", ReplyAction="http://tempuri.org/ISDK/InitOnhandBySkuResponse")]
        void InitOnhandBySku(string skuID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/CancelOnhandMovementByStyle", ReplyAction="http://tempuri.org/ISDK/CancelOnhandMovementByStyleResponse")]
        void CancelOnhandMovementByStyle(int channel, string styleID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetWaitingUploadStyleIDs", ReplyAction="http://tempuri.org/ISDK/GetWaitingUploadStyleIDsResponse")]
        string[] GetWaitingUploadStyleIDs(int channelID);
       
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/SaveMallSkuID", ReplyAction="http://tempuri.org/ISDK/SaveMallSkuIDResponse")]
        int SaveMallSkuID(int channelID, string skuID, string styleID, string mallSkuID, string mallStyleID, int onSale);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetMallSkuID", ReplyAction="http://tempuri.org/ISDK/GetMallSkuIDResponse")]
        UnionMallSync.UMSDK.Sku[] GetMallSkuID(int channelID, string skuID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetSkuIDByMallSkuID", ReplyAction="http://tempuri.org/ISDK/GetSkuIDByMallSkuIDResponse")]
        UnionMallSync.UMSDK.Sku[] GetSkuIDByMallSkuID(int channelID, string mallSkuID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/GetMailRole", ReplyAction="http://tempuri.org/ISDK/GetMailRoleResponse")]
        string GetMailRole(int channel, string sendtype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/SaveProcessLog", ReplyAction="http://tempuri.org/ISDK/SaveProcessLogResponse")]
        void SaveProcessLog(int channel, System.Guid timeStamp, string objectName, string methodName, string parmeter, string processMsg, string processStatus, string operatorName, string hostName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISDK/InsUnexeh", ReplyAction="http://tempuri.org/ISDK/InsUnexehResponse")]
        void InsUnexeh(int channel, System.Guid timeStamp, string objectName, string methodName, string parmeter, int priority);
        
    }
}
