namespace UnionMallSync.JDFLASH
{
    /// <summary>
    /// 京东自营(VC)采购单：one purchase order of purchase_order_list (jingdong.vc.getpurchaseorderlist),
    /// read by JDFLASHAPI.JsonToObject. Every value is kept as text, as the BLL saves it.
    /// </summary>
    public class JDVCPurchaseModel
    {
        public string order_id;
        /// <summary>
        /// Times come as millisecond Unix timestamps; SavePurchaseHead rewrites them as dates.
        /// </summary>
        public string created_date;
        public string storage_time;
        public string book_time;
        public string state;
        public string state_name;
        public string status;
        public string confirm_state;
        public string is_exist_actual_num_dif;
        public string ware_variety;
        public string tc_flag;
        public string total_price;
    }

    /// <summary>
    /// 采购单明细：one line of an order (jingdong.vc.getdetailbyorderid); gioSku is our SKU of the
    /// ware, filled in from the ware id.
    /// </summary>
    public class JDVCPurchaseDetailModel
    {
        public string ware_id;
        public string gioSku;
        public string confirm_num;
        public string actual_num;
        public string purchase_price;
        public string totoal_price;
    }

    /// <summary>
    /// 退货单：one return order of roDtoList (jingdong.vc.return.order.list.page.get).
    /// </summary>
    public class JDVCReturnModel
    {
        public string returnId;
        public string createDate;
        public string toDeliverCenterName;
        public string stockName;
        public string wareHouseAddress;
        public string totalNum;
        public string returnStateName;
        public string providerName;
    }

    /// <summary>
    /// 退货单明细：one line of detailDtoList (jingdong.vc.get.return.order.detail); gioSku as above.
    /// </summary>
    public class JDVCReturnDetailModel
    {
        public string bizCode;
        public string wareId;
        public string gioSku;
        public string factNum;
        public string returnsNum;
        public string returnsPrice;
        public string totalPrice;
    }
}
