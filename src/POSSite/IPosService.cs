namespace UnionMallSync.POSSite {
    using System;
    using System.ServiceModel;
    
    
    /// <summary>
    /// The interface of the POS Web Service
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="POSSite.IPosService")]
    public interface IPosService {
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/DoWork", ReplyAction="http://tempuri.org/IPosService/DoWorkResponse")]
        void DoWork();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetMarket", ReplyAction="http://tempuri.org/IPosService/GetMarketResponse")]
        string GetMarket();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/getcridNo", ReplyAction="http://tempuri.org/IPosService/getcridNoResponse")]
        string getcridNo(string MachineName);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/checklogin", ReplyAction="http://tempuri.org/IPosService/checkloginResponse")]
        bool checklogin(string user, string pwd, int type);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/Order_Check", ReplyAction="http://tempuri.org/IPosService/Order_CheckResponse")]
        UnionMallSync.POSSite.Order Order_Check(string orderID);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetCodOrderDetail", ReplyAction="http://tempuri.org/IPosService/GetCodOrderDetailResponse")]
        System.Data.DataSet GetCodOrderDetail(System.DateTime date);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/Order_LoadRemark", ReplyAction="http://tempuri.org/IPosService/Order_LoadRemarkResponse")]
        string Order_LoadRemark(string orderID, int seqn);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/ReturnUser", ReplyAction="http://tempuri.org/IPosService/ReturnUserResponse")]
        string ReturnUser();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/ReleaseLocation", ReplyAction="http://tempuri.org/IPosService/ReleaseLocationResponse")]
        void ReleaseLocation(string orderid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetSku", ReplyAction="http://tempuri.org/IPosService/GetSkuResponse")]
        string GetSku(string skun, int type);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/getlogin", ReplyAction="http://tempuri.org/IPosService/getloginResponse")]
        bool getlogin(string keys, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetTransferList", ReplyAction="http://tempuri.org/IPosService/GetTransferListResponse")]
        System.Data.DataSet GetTransferList(string market, System.DateTime fdat, System.DateTime tdat);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetTrandsferDetail", ReplyAction="http://tempuri.org/IPosService/GetTrandsferDetailResponse")]
        System.Data.DataSet GetTrandsferDetail(string trandsferID, bool RePrint);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetInternalLocation", ReplyAction="http://tempuri.org/IPosService/GetInternalLocationResponse")]
        System.Data.DataSet GetInternalLocation();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SavePrintLog", ReplyAction="http://tempuri.org/IPosService/SavePrintLogResponse")]
        void SavePrintLog(string type, string para, string username);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetShipmentOrderList", ReplyAction="http://tempuri.org/IPosService/GetShipmentOrderListResponse")]
        System.Data.DataSet GetShipmentOrderList(string status, string virtualStat);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/MarkShippingInvNum", ReplyAction="http://tempuri.org/IPosService/MarkShippingInvNumResponse")]
        void MarkShippingInvNum(string psMakt, string psBrand, string psOrder, string sSinv, string billshop, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/MarkRePrintInvNum", ReplyAction="http://tempuri.org/IPosService/MarkRePrintInvNumResponse")]
        void MarkRePrintInvNum(string psOrder, string sSinv);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/InsertEsordiByKEY", ReplyAction="http://tempuri.org/IPosService/InsertEsordiByKEYResponse")]
        void InsertEsordiByKEY(string psOrder, string key, string value);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/MarkShippingInvNum_remark", ReplyAction="http://tempuri.org/IPosService/MarkShippingInvNum_remarkResponse")]
        void MarkShippingInvNum_remark(string psMakt, string psBrand, string psOrder, string sSinv, int type, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/double11taobaoexpress", ReplyAction="http://tempuri.org/IPosService/double11taobaoexpressResponse")]
        void double11taobaoexpress(string OrderID);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/outtext", ReplyAction="http://tempuri.org/IPosService/outtextResponse")]
        string outtext(string style, string market);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/getpccode", ReplyAction="http://tempuri.org/IPosService/getpccodeResponse")]
        string getpccode(int prov, int city);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/gettwinvo", ReplyAction="http://tempuri.org/IPosService/gettwinvoResponse")]
        System.Data.DataSet gettwinvo(System.DateTime txdt, string shop, string crid, int invo);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/TWcheckinvo", ReplyAction="http://tempuri.org/IPosService/TWcheckinvoResponse")]
        bool TWcheckinvo();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/checkcoupons", ReplyAction="http://tempuri.org/IPosService/checkcouponsResponse")]
        bool checkcoupons(string site);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/getSKUbyJDsku", ReplyAction="http://tempuri.org/IPosService/getSKUbyJDskuResponse")]
        string getSKUbyJDsku(string site, string code);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/getjob", ReplyAction="http://tempuri.org/IPosService/getjobResponse")]
        UnionMallSync.POSSite.MatchJob getjob(string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GenBatchID", ReplyAction="http://tempuri.org/IPosService/GenBatchIDResponse")]
        string GenBatchID(string batchType, string express, int orders, int batchs, string market, int channel, System.DateTime stime, System.DateTime etime);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetBatchID", ReplyAction="http://tempuri.org/IPosService/GetBatchIDResponse")]
        System.Data.DataSet GetBatchID(string bigbatch);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetOrderByBatchID", ReplyAction="http://tempuri.org/IPosService/GetOrderByBatchIDResponse")]
        System.Data.DataSet GetOrderByBatchID(string batchid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/getEsordiValue", ReplyAction="http://tempuri.org/IPosService/getEsordiValueResponse")]
        string getEsordiValue(string order, string key);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetSkunsByBatchID", ReplyAction="http://tempuri.org/IPosService/GetSkunsByBatchIDResponse")]
        System.Data.DataSet GetSkunsByBatchID(string batchid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetOrderRemarkByBatchID", ReplyAction="http://tempuri.org/IPosService/GetOrderRemarkByBatchIDResponse")]
        System.Data.DataSet GetOrderRemarkByBatchID(string batchid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/LogGrouding", ReplyAction="http://tempuri.org/IPosService/LogGroudingResponse")]
        void LogGrouding(string batchid, string order, string skun, string location, string user, string hostname, string inputsku);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetGrouding", ReplyAction="http://tempuri.org/IPosService/GetGroudingResponse")]
        System.Data.DataSet GetGrouding(string batchid, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckCardNo", ReplyAction="http://tempuri.org/IPosService/CheckCardNoResponse")]
        int CheckCardNo(string cardNo);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CN_insert_esordl", ReplyAction="http://tempuri.org/IPosService/CN_insert_esordlResponse")]
        void CN_insert_esordl(string mark, string bran, string txnt, string remark);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/PostedOrder", ReplyAction="http://tempuri.org/IPosService/PostedOrderResponse")]
        UnionMallSync.POSSite.Order PostedOrder(UnionMallSync.POSSite.Order posOrder, System.Data.DataSet cpd, string user, string shoppos, string crid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetBigBatchID", ReplyAction="http://tempuri.org/IPosService/GetBigBatchIDResponse")]
        System.Data.DataSet GetBigBatchID();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetWaitOrders", ReplyAction="http://tempuri.org/IPosService/GetWaitOrdersResponse")]
        System.Data.DataSet GetWaitOrders(string type, string market, System.DateTime stime, System.DateTime etime);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetPrintBigbatch", ReplyAction="http://tempuri.org/IPosService/GetPrintBigbatchResponse")]
        System.Data.DataSet GetPrintBigbatch(string bigbatch);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetorderidByskun", ReplyAction="http://tempuri.org/IPosService/GetorderidByskunResponse")]
        string GetorderidByskun(string batchid, string skun, string user, string hostname);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/DeleteRemain_log", ReplyAction="http://tempuri.org/IPosService/DeleteRemain_logResponse")]
        void DeleteRemain_log(string batchid, string skun, string order);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckBatchID", ReplyAction="http://tempuri.org/IPosService/CheckBatchIDResponse")]
        System.Data.DataSet CheckBatchID(string batchid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CloseBatchID", ReplyAction="http://tempuri.org/IPosService/CloseBatchIDResponse")]
        void CloseBatchID(string batchid, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CloseBatchID_handhelp", ReplyAction="http://tempuri.org/IPosService/CloseBatchID_handhelpResponse")]
        void CloseBatchID_handhelp(string batchid, string orsmsg, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckBatchIDstat", ReplyAction="http://tempuri.org/IPosService/CheckBatchIDstatResponse")]
        bool CheckBatchIDstat(string batchid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/Getbarcode", ReplyAction="http://tempuri.org/IPosService/GetbarcodeResponse")]
        string Getbarcode(string skun);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/Getbarcode2", ReplyAction="http://tempuri.org/IPosService/Getbarcode2Response")]
        string Getbarcode2(string skun, string batch, string location, string seqn);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetEmailRole", ReplyAction="http://tempuri.org/IPosService/GetEmailRoleResponse")]
        string GetEmailRole(string site, string type);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/DoubleCheckBatchID", ReplyAction="http://tempuri.org/IPosService/DoubleCheckBatchIDResponse")]
        void DoubleCheckBatchID(string batchid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/getToKey", ReplyAction="http://tempuri.org/IPosService/getToKeyResponse")]
        string getToKey(string site);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetSmallPic", ReplyAction="http://tempuri.org/IPosService/GetSmallPicResponse")]
        System.Drawing.Bitmap GetSmallPic(string skun);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckOrderStat", ReplyAction="http://tempuri.org/IPosService/CheckOrderStatResponse")]
        string CheckOrderStat(string OrderID);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetSetting", ReplyAction="http://tempuri.org/IPosService/GetSettingResponse")]
        string GetSetting(string prop);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/POSORDER2", ReplyAction="http://tempuri.org/IPosService/POSORDER2Response")]
        int POSORDER2(string msg, string user, string crid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/POSORDERS", ReplyAction="http://tempuri.org/IPosService/POSORDERSResponse")]
        UnionMallSync.POSSite.Order POSORDERS(string msg, string user, string crid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/POSORDERstring", ReplyAction="http://tempuri.org/IPosService/POSORDERstringResponse")]
        string POSORDERstring(string msg, string user, string crid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetRan", ReplyAction="http://tempuri.org/IPosService/GetRanResponse")]
        string GetRan();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SaveExpressLog", ReplyAction="http://tempuri.org/IPosService/SaveExpressLogResponse")]
        string SaveExpressLog(string code, string express, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/ExpressLogWithWight", ReplyAction="http://tempuri.org/IPosService/ExpressLogWithWightResponse")]
        string ExpressLogWithWight(string code, string express, string wight, string boxtype, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/Login", ReplyAction="http://tempuri.org/IPosService/LoginResponse")]
        bool Login(string user, string pwd);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/ExpressLog_select", ReplyAction="http://tempuri.org/IPosService/ExpressLog_selectResponse")]
        System.Data.DataSet ExpressLog_select(string express);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/ExpressLog_del", ReplyAction="http://tempuri.org/IPosService/ExpressLog_delResponse")]
        void ExpressLog_del(string code, string express);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetReturnOrderByExpress", ReplyAction="http://tempuri.org/IPosService/GetReturnOrderByExpressResponse")]
        System.Data.DataSet GetReturnOrderByExpress(string express);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetReturnOrderDetail", ReplyAction="http://tempuri.org/IPosService/GetReturnOrderDetailResponse")]
        System.Data.DataSet GetReturnOrderDetail(string order, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckOrder", ReplyAction="http://tempuri.org/IPosService/CheckOrderResponse")]
        System.Data.DataSet CheckOrder(string txt);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckStyleALL", ReplyAction="http://tempuri.org/IPosService/CheckStyleALLResponse")]
        System.Data.DataSet CheckStyleALL(string barcode);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetOrderByExpress", ReplyAction="http://tempuri.org/IPosService/GetOrderByExpressResponse")]
        System.Data.DataSet GetOrderByExpress(string express);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetInvoDetail", ReplyAction="http://tempuri.org/IPosService/GetInvoDetailResponse")]
        System.Data.DataSet GetInvoDetail(string txt);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckEMSSystem", ReplyAction="http://tempuri.org/IPosService/CheckEMSSystemResponse")]
        string CheckEMSSystem(string orderid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/LogRemainLocation", ReplyAction="http://tempuri.org/IPosService/LogRemainLocationResponse")]
        void LogRemainLocation(string batchid, string order, string skun, string location);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetorderidByskun_test", ReplyAction="http://tempuri.org/IPosService/GetorderidByskun_testResponse")]
        string GetorderidByskun_test(string batchid, string skun, string user, string hostname);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SearchBatchID", ReplyAction="http://tempuri.org/IPosService/SearchBatchIDResponse")]
        string SearchBatchID(string msg);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SavePrintOrderLog", ReplyAction="http://tempuri.org/IPosService/SavePrintOrderLogResponse")]
        void SavePrintOrderLog(string batchid, string order);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SaveReturnOrder", ReplyAction="http://tempuri.org/IPosService/SaveReturnOrderResponse")]
        bool SaveReturnOrder(string msg, string user, string crid, bool returnAllstat);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/RejectOrder", ReplyAction="http://tempuri.org/IPosService/RejectOrderResponse")]
        bool RejectOrder(string orderid, string user, string crid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SaveReturnWaitList", ReplyAction="http://tempuri.org/IPosService/SaveReturnWaitListResponse")]
        void SaveReturnWaitList(string orderid, string msg, string type, string crid, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckReject", ReplyAction="http://tempuri.org/IPosService/CheckRejectResponse")]
        bool CheckReject(string orderid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CreateBigTrapID", ReplyAction="http://tempuri.org/IPosService/CreateBigTrapIDResponse")]
        string CreateBigTrapID();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetBigTrapTotal", ReplyAction="http://tempuri.org/IPosService/GetBigTrapTotalResponse")]
        System.Data.DataSet GetBigTrapTotal();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetReprintBigTrap", ReplyAction="http://tempuri.org/IPosService/GetReprintBigTrapResponse")]
        System.Data.DataSet GetReprintBigTrap(string TrapID);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetWaitTrapCount", ReplyAction="http://tempuri.org/IPosService/GetWaitTrapCountResponse")]
        string GetWaitTrapCount();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SaveUnknowBag", ReplyAction="http://tempuri.org/IPosService/SaveUnknowBagResponse")]
        void SaveUnknowBag(string express, string company, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetUnknowBag", ReplyAction="http://tempuri.org/IPosService/GetUnknowBagResponse")]
        System.Data.DataSet GetUnknowBag(string type);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetUnknowBagTotal", ReplyAction="http://tempuri.org/IPosService/GetUnknowBagTotalResponse")]
        System.Data.DataSet GetUnknowBagTotal();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CompleteUnKnowBag", ReplyAction="http://tempuri.org/IPosService/CompleteUnKnowBagResponse")]
        void CompleteUnKnowBag(string express, string company, string order);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckExpressNo", ReplyAction="http://tempuri.org/IPosService/CheckExpressNoResponse")]
        bool CheckExpressNo(string express);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SaveUnknowBag2", ReplyAction="http://tempuri.org/IPosService/SaveUnknowBag2Response")]
        string SaveUnknowBag2(string express, string company, string user, string stat);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetOrderListDetail", ReplyAction="http://tempuri.org/IPosService/GetOrderListDetailResponse")]
        System.Data.DataSet GetOrderListDetail(string txt);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetExpressNObySite", ReplyAction="http://tempuri.org/IPosService/GetExpressNObySiteResponse")]
        string GetExpressNObySite(string site, string order);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetWaitInvo", ReplyAction="http://tempuri.org/IPosService/GetWaitInvoResponse")]
        UnionMallSync.POSSite.invoictype[] GetWaitInvo(System.DateTime stime, System.DateTime ttime);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SaveWaitInvo", ReplyAction="http://tempuri.org/IPosService/SaveWaitInvoResponse")]
        UnionMallSync.POSSite.invoictype SaveWaitInvo(string orderid, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/UpdateWaitInvo", ReplyAction="http://tempuri.org/IPosService/UpdateWaitInvoResponse")]
        bool UpdateWaitInvo(string orderid, string invoic, string type, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetWaitOrdersNew", ReplyAction="http://tempuri.org/IPosService/GetWaitOrdersNewResponse")]
        UnionMallSync.POSSite.WaitOrders[] GetWaitOrdersNew(string type, string market, System.DateTime stime, System.DateTime etime);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SearchBatchLocation", ReplyAction="http://tempuri.org/IPosService/SearchBatchLocationResponse")]
        System.Data.DataTable SearchBatchLocation(string groupid, string sku, string username);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/SearchBatchLocationPC", ReplyAction="http://tempuri.org/IPosService/SearchBatchLocationPCResponse")]
        UnionMallSync.POSSite.SearchBatchGroupDetail SearchBatchLocationPC(string groupid, string sku, string username);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckBatchGroupID", ReplyAction="http://tempuri.org/IPosService/CheckBatchGroupIDResponse")]
        System.Data.DataSet CheckBatchGroupID(string groupid, string username);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckBatchGroupIDPC", ReplyAction="http://tempuri.org/IPosService/CheckBatchGroupIDPCResponse")]
        UnionMallSync.POSSite.SearchBatchGroup CheckBatchGroupIDPC(string groupid, string username);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GenBatchIDNew", ReplyAction="http://tempuri.org/IPosService/GenBatchIDNewResponse")]
        string GenBatchIDNew(string batchType, string express, int orders, int batchs, string market, int channel, System.DateTime stime, System.DateTime etime);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CheckRemainder", ReplyAction="http://tempuri.org/IPosService/CheckRemainderResponse")]
        string CheckRemainder(string batch, string skun);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/Order_CheckPosALL", ReplyAction="http://tempuri.org/IPosService/Order_CheckPosALLResponse")]
        bool Order_CheckPosALL(string orderid);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/UpdateHoldBack", ReplyAction="http://tempuri.org/IPosService/UpdateHoldBackResponse")]
        void UpdateHoldBack(string orderid, string prop, string isdel, string user);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetBatchRemainGroup", ReplyAction="http://tempuri.org/IPosService/GetBatchRemainGroupResponse")]
        System.Data.DataTable GetBatchRemainGroup(string batchID);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetTagprice", ReplyAction="http://tempuri.org/IPosService/GetTagpriceResponse")]
        decimal GetTagprice(string skun);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetDescodephone", ReplyAction="http://tempuri.org/IPosService/GetDescodephoneResponse")]
        string GetDescodephone(System.Guid ContactKey, string ipAddress, string hostname, string opername, int type, string MD5);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/CreateWarehouseOrder", ReplyAction="http://tempuri.org/IPosService/CreateWarehouseOrderResponse")]
        UnionMallSync.POSSite.process CreateWarehouseOrder(string orderid, string code, int qty, decimal weight, decimal amount);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetOnlineLogisticsInfo", ReplyAction="http://tempuri.org/IPosService/GetOnlineLogisticsInfoResponse")]
        UnionMallSync.POSSite.process GetOnlineLogisticsInfo(string code);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPosService/GetPrintInfo", ReplyAction="http://tempuri.org/IPosService/GetPrintInfoResponse")]
        UnionMallSync.POSSite.process GetPrintInfo(string orderid, string expresscode);
    }
}
