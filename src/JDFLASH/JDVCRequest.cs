using Newtonsoft.Json.Linq;

namespace UnionMallSync.JDFLASH
{
    // 京东自营(VC)接口的请求参数：method is the API's name, getJsonStr() (of BaseReqModel) the
    // 360buy_param_json of the fields set; JDFLASHAPI.MakeRequestByGet sends them with the JDVC keys.

    #region 采购单、退货单
    public class VcGetPurchaseReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.getpurchaseorderlist";
        public string created_date_start;
        public string created_date_end;
        public int page_index;
        public int page_size;
    }

    /// <summary>
    /// The first page of the day's orders; the answer is a purchase order list.
    /// </summary>
    public class VcGetCustomerReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.getpurchaseorderlist";
        public string startTime;
        public string endTime;
        public int page;
        public int pageSize;
    }

    public class VcGetPurchaseDetailReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.getdetailbyorderid";
        public string order_id;
        public string is_page;
    }

    public class VcGetReturnReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.return.order.list.page.get";
        public string createDateBegin;
        public string createDateEnd;
        public string returnStates;
        public int pageIndex;
        public int pageSize;
    }

    public class VcGetReturnDetailReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.get.return.order.detail";
        public string returnId;
    }

    public class VcSearchBrandPerformanceInfoReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.searchbrandperformanceinfo";
        public string searchType;
        public string daysCode;
        public string pageIndex;
        public string pageSize;
    }
    #endregion

    #region 商品、主图
    public class VcIsGaeaReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.item.isGaea";
        public int cid3;
        public string ware_id;
    }

    public class GetImgApplyInfoVCReq : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.item.primaryPic.apply.get";
        public string apply_id;
    }

    public class VcFindPrimaryPicApplyRequest : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.item.primaryPic.applies.find";
        public string ware_id;
        public string page;
        public string length;
    }

    /// <summary>
    /// 新建主图申请：image_list the uploaded images (;-separated), sku_id the wares they belong to,
    /// the _lucency pair the transparent image.
    /// </summary>
    public class VcCreateMainImageRequest : SELVONIX.SELVONIXProduct.BaseReqModel
    {
        public static string method = "jingdong.vc.item.primaryPic.create";
        public string sku_id;
        public string image_list;
        public string sku_id_lucency;
        public string image_list_lucency;
    }

    /// <summary>
    /// 修改主图申请 (of apply_id).
    /// </summary>
    public class VcUpdateMainImageRequest : VcCreateMainImageRequest
    {
        public static new string method = "jingdong.vc.item.primaryPic.update";
        public string apply_id;
    }

    /// <summary>
    /// 被驳回的主图申请重新提交 (the same call as VcUpdateMainImageRequest).
    /// </summary>
    public class UpdateRejectPicutreVCReq : VcUpdateMainImageRequest
    {
    }

    /// <summary>
    /// The answer of a main-image call: isError unless code is 0 and the result succeeds;
    /// applyId the apply's id (single_obj), errorMsg the answer as it came otherwise.
    /// </summary>
    public class VcCreateMainImageResponse
    {
        public bool isError = true;
        public string errorMsg = string.Empty;
        public string applyId = string.Empty;

        public void GetResponse(string method, string paramJson)
        {
            string json = JDFLASHAPI.MakeRequestByGet(method, paramJson);
            string node = method.Replace(".", "_") + "_responce";
            try
            {
                JObject result = (JObject)JObject.Parse(json)[node];
                JObject dto = result == null ? null : (JObject)result["jos_result_dto"];
                if (dto != null && result["code"].ToString() == "0" && (dto["success"] == null || dto["success"].ToString().ToUpper() == "TRUE"))
                {
                    applyId = dto["single_obj"] == null ? string.Empty : dto["single_obj"].ToString();
                    isError = false;
                    return;
                }
            }
            catch
            {
            }
            errorMsg = json;
        }
    }

    public class VcUpdateMainImageResponse : VcCreateMainImageResponse
    {
    }
    #endregion
}
