/*
 * Synchronizes a marketplace store with the local order system. It pulls orders that are waiting
 * for shipment and turns them into local orders, confirms shipment for local orders, and downloads
 * vendor purchase orders and return orders into local tables through UMProductBLL. Remote calls go
 * through JDFLASHAPI, either as signed URLs built by GetUrlApi2 and run by invokeApi, or as
 * MakeRequestByGet with request objects; replies are JSON read with Newtonsoft. List methods fetch
 * page one, derive a page count from the reported total, fetch the remaining pages, and then run a
 * detail method per item. Errors are mostly logged with the "F" flag and mailed, and a lazily
 * created OrderController is shared by the import, shipping and end-time code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnionMallBll;
using Newtonsoft.Json.Linq;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using System.Data;
using System.Windows.Forms;
using Tiger.EShop.Entity;



namespace UnionMallSync.JDFLASH
{
    /// <summary>
    /// Implements ISyncOrder on top of Handler. Several interface members (SaveOrder, both Cancel
    /// overloads, VerifyOrder, Remark, GotAPayment, ClearSendGood) have empty bodies, so calling
    /// them does nothing.
    /// </summary>
    public class JDFLASHOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read and is
        /// then reused for the life of the instance.
        /// </summary>
        OrderController myController;
        public void SaveOrder()
        {
        }

        /// <summary>
        /// Return and exchange patterns that DownloadNewOrderII applies to the order remark in this
        /// order. Group 1 is the service or repair number and group 2 the original order number.
        /// Each match is non-greedy up to the first '#' and then skips one '#…#' segment before the
        /// original-order label.
        /// </summary>
        Regex repairJava = new Regex(@"返修号(.*?)#.*?#原订单号:(.*)");
        Regex repairJava1 = new Regex(@"售后返修换新服务单号(.*?)#.*?#原订单号:(.*)");
        /// <summary>
        /// Tried only when the first two patterns fail. Its label ends in a full-width colon that
        /// belongs to the literal, so the later removal of ASCII colons does not need to handle it.
        /// </summary>
        Regex repairJava3 = new Regex(@"服务单号：(.*?)#.*?#原订单号:(.*)");

        public void Cancel(string orderid)
        {
        }
        /// <summary>
        /// Sends only one brand-performance query and does not import orders; importOrder is
        /// reached through the private DownLoadOrder.
        /// </summary>
        public void Download()
        {
            VC_getBrandPerformanceInfo(new DateTime(2018, 8, 12));

        }
        /// <summary>
        /// Ships one local order. CheckOrderStat must approve first, and then
        /// OrderController.SendGood does the work and fills reason when it fails.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("JDFLASH发货程序开始:" + OrderID);
            if (CheckOrderStat(OrderID))
            {
                bool issendgood = false;
                string reason = string.Empty;
                issendgood = MyController.SendGood(OrderID, ref reason);

                if (issendgood)
                {
                    Log("JDFLASHOrder Completed(" + OrderID + ")执行成功!");
                }
                else
                {
                    // A failure whose reason says the goods already left the warehouse or were
                    // already shipped is logged plainly. Any other failure is logged with the "R"
                    // flag and a message saying a resend will be tried.
                    if (reason.Contains("已经出库") || reason.Contains("已经发货"))
                    {
                        Log("JDFLASH发货出错(" + OrderID + ") 错误信息：" + reason);
                    }
                    else
                        Log("JDFLASH发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + reason, "R");
                }
            }
            else
            {
                // This message is written whenever CheckOrderStat refuses, including for locked,
                // cash-on-delivery or unmatched orders, not only for orders that really shipped.
                Log("JDFLASH发货状态:" + OrderID + "已经出库");
            }
            Log("JDFLASH发货程序结束:" + OrderID);
        }
        public void Cancel() { }
        public void ClearSendGood() { }
        public void GotAPayment(string OrderID) { }


        //订单审核
        public void VerifyOrder(string OrderID)
        {
        }
        public void Remark(string OrderID)
        {

        }

        /// <summary>
        /// Pulls return orders. GetReturnOrderList returns null on any API failure and fills
        /// errorMsg, which is then logged and mailed. Otherwise each return goes to
        /// DownloadReturnOrderDetail in list order; that method catches its own exceptions, so one
        /// bad return does not stop the rest.
        /// </summary>
        public void GetReturnOrderAction()
        {
            Log(JDFLASHSetting.JDVCSIte + "拉退货单程序开始");

            string errorMsg = string.Empty;
            List<JDVCReturnModel> list = GetReturnOrderList(ref errorMsg);
            if (list == null)
            {

                string lmsg = JDFLASHSetting.JDVCSIte + " 拉退货单<br />";
                lmsg = " 拉退货单失败 <br /> 原因:" + errorMsg;
                Log(lmsg, "F");
                // Sender and recipients are looked up by the site name under the "F" and "T"
                // roles, and the CC is left empty.
                ErrSendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "F"),
                            Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "T"),
                            "", JDFLASHSetting.JDVCSIte + "拉采购订单出错", lmsg);
            }
            else {

                Log(JDFLASHSetting.JDVCSIte + "拉退货单共:" + list.Count.ToString());
                for (int i = 0; i < list.Count; i++)
                {
                    DownloadReturnOrderDetail(list[i]);
                }

            }
            Log(JDFLASHSetting.JDVCSIte + "拉退货单程序结束");
 
        }

        /// <summary>
        /// Saves the return head first, so the head is stored even when the detail call fails. The
        /// detail call is retried on connection exceptions and again while the reply carries the
        /// backend-error text. Only a reply that has the expected response key and code "0" counts
        /// as loaded.
        /// </summary>
        public void DownloadReturnOrderDetail(JDVCReturnModel model)
        {
            try
            {
                SaveReturnModel(model);
                List<JDVCReturnDetailModel> list = new List<JDVCReturnDetailModel>();
                bool isDetailLoaded = false;
                VcGetReturnDetailReq req = new VcGetReturnDetailReq();
                req.returnId = model.returnId;
                string strJSON = string.Empty;
                bool isLinked = false;
                int linkcount = 0;
                // Up to five attempts. After each exception the loop waits two seconds in a busy
                // loop that pumps Application.DoEvents, which keeps a WinForms UI responsive. If
                // all five attempts throw, strJSON stays empty and falls through to the error
                // branch below with an empty reason.
                while (!isLinked && linkcount < 5)
                {
                    try
                    {
                        strJSON = JDFLASHAPI.MakeRequestByGet(VcGetReturnDetailReq.method, req.getJsonStr());
                        isLinked = true;
                    }
                    catch (Exception ex)
                    {
                        DateTime timeout = DateTime.Now.AddSeconds(2);
                        while (DateTime.Now.Ticks < timeout.Ticks)
                        {
                            Application.DoEvents();
                        }
                        linkcount++;
                    }
                }
                int retryCount = 0;
                // Second retry layer. While the reply contains the backend-error text, the whole
                // five-attempt request runs again, at most five more rounds. After the fifth round
                // the last reply is kept and handled as a failure below.
                while (strJSON.Contains("后端服务处理错误"))
                {
                    if (retryCount == 5) break;
                    isLinked = false;
                    linkcount = 0;
                    while (!isLinked && linkcount < 5)
                    {
                        try
                        {
                            strJSON = JDFLASHAPI.MakeRequestByGet(VcGetReturnDetailReq.method, req.getJsonStr());
                            isLinked = true;
                        }
                        catch (Exception ex)
                        {
                            DateTime timeout = DateTime.Now.AddSeconds(2);
                            while (DateTime.Now.Ticks < timeout.Ticks)
                            {
                                Application.DoEvents();
                            }
                            linkcount++;
                        }
                    }
                    retryCount++;
                }
                // A reply without the response key, including an empty one after five failed
                // attempts, goes to the else branch and is logged and mailed with its raw text.
                if (strJSON.Contains("jingdong_vc_get_return_order_detail_responce"))
                {
                    JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_get_return_order_detail_responce"];
                    if (joCommon["code"].ToString() == "0")
                    {
                        isDetailLoaded = true;
                        JObject joTemp = (JObject)joCommon["detailResultDto"];
                        JArray jarry = (JArray)joTemp["detailDtoList"];
                        // A detail row is kept only when its wareId maps to a local SKU. Rows
                        // without a mapping are dropped silently, so a return can load with fewer
                        // lines than the platform reports, or with none.
                        foreach (JObject jo in jarry)
                        {
                            JDVCReturnDetailModel detailmodel = JDFLASHAPI.JsonToObject<JDVCReturnDetailModel>(jo.ToString());

                            string gioSku = UMProductBLL.Instance.JDVC_GetSkuByWaid(detailmodel.wareId);
                            if (gioSku.Length == 0)
                            {
                                continue;
                            }
                            detailmodel.gioSku = gioSku;
                            list.Add(detailmodel);
                        }
                    }
                    else
                    {

                        string msg = JDFLASHSetting.JDVCSIte + " 拉退货订单<br />";
                        msg = " 拉退货订单 退货单号：" + model.returnId + " <br /> 原因:" + joCommon.ToString();
                        Log(msg, "F");

                        ErrSendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "F"), 
                                    Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "T"), 
                                    "", JDFLASHSetting.JDVCSIte + "拉退货订单出错", msg);
                    }
                }
                else
                {

                    string msg = JDFLASHSetting.JDVCSIte + " 拉退货订单<br />";
                    msg = " 拉退货订单 退货单号：" + model.returnId + " <br /> 原因:" + strJSON;
                    Log(msg, "F");

                    ErrSendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "F"), 
                                Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "T"),
                                "", JDFLASHSetting.JDVCSIte + "拉退货订单出错", msg);
                }
                // Old detail rows are cleared and saved again only from the list built above. If
                // the call failed, the stored details are kept as they are.
                if (isDetailLoaded)
                {
                    UMProductBLL.Instance.JDVC_ClearReturnData(model.returnId);
                    foreach (JDVCReturnDetailModel item in list)
                    {
                        SaveReturnDetailModel(model, item);
                    }
                }

            }
            catch (Exception ex)
            {

                string msg = JDFLASHSetting.JDVCSIte + " 拉退货订单<br />";
                msg = " 拉退货订单 退货单号：" + model.returnId + " <br /> 原因:" + ex.ToString();
                Log(msg, "F");

                ErrSendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "F"), Tools.Instance.GetEmailRole(JDFLASHSetting.JDVCSIte, "T"), "", JDFLASHSetting.JDVCSIte + "拉退货订单出错", msg);
            }
        }

        /// <summary>
        /// Lists returns created in the last 75 days with returnStates "18", 50 per page. If any
        /// page fails, it returns null and sets message to the response object or the raw reply, so
        /// a caller never gets a partial list. On success the list holds the rows from every page.
        /// </summary>
        public List<JDVCReturnModel> GetReturnOrderList(ref string message)
        {

            List<JDVCReturnModel> list = new List<JDVCReturnModel>();

            DateTime NowDate = DateTime.Now;
            string createDateEnd = NowDate.ToString("yyyy-MM-dd HH:mm:ss");
            NowDate = DateTime.Now;
            NowDate = NowDate.AddDays(-75);
            string createDateBegin = NowDate.ToString("yyyy-MM-dd HH:mm:ss");

            VcGetReturnReq req = new VcGetReturnReq();
            req.createDateBegin = createDateBegin;
            req.createDateEnd = createDateEnd;
            req.pageSize = 50;
            req.pageIndex = 1;
            req.returnStates = "18";
            int recordCount = 0;
            string strJSON = string.Empty;
            bool isLinked = false;
            int linkcount = 0;
            // Same five-attempt, two-second retry as DownloadReturnOrderDetail, but with no
            // backend-error retry.
            while (!isLinked && linkcount < 5)
            {
                try
                {
                    strJSON = JDFLASHAPI.MakeRequestByGet(VcGetReturnReq.method, req.getJsonStr());
                    isLinked = true;
                }
                catch (Exception ex)
                {
                    DateTime timeout = DateTime.Now.AddSeconds(2);
                    while (DateTime.Now.Ticks < timeout.Ticks)
                    {
                        Application.DoEvents();
                    }
                    linkcount++;
                }
            }


            if (strJSON.Contains("jingdong_vc_return_order_list_page_get_responce"))
            {
                JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_return_order_list_page_get_responce"];
                if (joCommon["code"].ToString() == "0")
                {
                    JObject joTemp = (JObject)joCommon["roResultDto"];
                    // recordCount goes through Convert.ToInt16, so a total above 32767 throws
                    // OverflowException. Neither this method nor GetReturnOrderAction catches it.
                    recordCount = Convert.ToInt16(joTemp["recordCount"].ToString());
                    JArray jarry = (JArray)joTemp["roDtoList"];
                    if (jarry.Count > 0)
                    {
                        foreach (JObject jo in jarry)
                        {
                            // Each list entry is deserialized by JDFLASHAPI.JsonToObject from its
                            // own JSON text and appended in reply order.
                            JDVCReturnModel model = JDFLASHAPI.JsonToObject<JDVCReturnModel>(jo.ToString());
                            list.Add(model);
                        }
                    }
                }
                else
                {
                    message = joCommon.ToString();
                    return null;
                }
            }
            else
            {
                message = strJSON;
                return null;
            }


            int pageCount = 0;

            // Pages after the first are fetched only when the total is more than one page.
            // Example: recordCount 120 gives 120 / 50 = 2 with remainder 20, so pageCount is 3 and
            // pages 2 and 3 are requested with the same date window.
            if (recordCount > 50)
            {
                pageCount = recordCount / 50;
                if (recordCount % 50 > 0)
                {
                    pageCount++;
                }
                for (int i = 2; i <= pageCount; i++)
                {
                    // The same request object is reused, so only pageIndex changes. isLinked and
                    // linkcount are reset so that each page gets its own five attempts.
                    req.pageIndex = i;
                    isLinked = false;
                    linkcount = 0;
                    while (!isLinked && linkcount < 5)
                    {
                        try
                        {
                            strJSON = JDFLASHAPI.MakeRequestByGet(VcGetReturnReq.method, req.getJsonStr());
                            isLinked = true;
                        }
                        catch (Exception ex)
                        {
                            DateTime timeout = DateTime.Now.AddSeconds(2);
                            while (DateTime.Now.Ticks < timeout.Ticks)
                            {
                                Application.DoEvents();
                            }
                            linkcount++;
                        }
                    }
                    if (strJSON.Contains("jingdong_vc_return_order_list_page_get_responce"))
                    {
                        JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_return_order_list_page_get_responce"];
                        if (joCommon["code"].ToString() == "0")
                        {
                            JObject joTemp = (JObject)joCommon["roResultDto"];
                            recordCount = Convert.ToInt16(joTemp["recordCount"].ToString());
                            JArray jarry = (JArray)joTemp["roDtoList"];
                            if (jarry.Count > 0)
                            {
                                foreach (JObject jo in jarry)
                                {
                                    JDVCReturnModel model = JDFLASHAPI.JsonToObject<JDVCReturnModel>(jo.ToString());
                                    list.Add(model);
                                }
                            }
                        }
                        else
                        {
                            message = joCommon.ToString();
                            return null;
                        }
                    }
                    else
                    {
                        message = strJSON;
                        return null;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// createDate is a millisecond timestamp; ConvertStringToDateTime turns it into a local
        /// time that is stored as formatted text. totalNum goes through Convert.ToInt16. The return
        /// id is passed for both of the first two parameters, and "709" is a fixed argument.
        /// </summary>
        public void SaveReturnModel(JDVCReturnModel model)
        {
            DateTime dt = ConvertStringToDateTime(model.createDate);
            string time = dt.ToString("yyyy-MM-dd HH:mm:ss");
            UMProductBLL.Instance.JDVC_SaveReturnHead(model.returnId, model.returnId, model.toDeliverCenterName,
                                                        model.stockName, model.wareHouseAddress,
                                                        Convert.ToInt16(model.totalNum), "709", model.returnStateName,
                                                        model.providerName, time);
        }

        /// <summary>
        /// Writes one detail row keyed by the return id. gioSku must already have been filled by
        /// DownloadReturnOrderDetail, which skips rows that have no SKU.
        /// </summary>
        public void SaveReturnDetailModel(JDVCReturnModel model, JDVCReturnDetailModel detialModel)
        {
            UMProductBLL.Instance.JDVC_SaveReturnDetail(model.returnId, detialModel.bizCode, detialModel.wareId,
                                                         detialModel.gioSku, detialModel.factNum, detialModel.returnsNum,
                                                         detialModel.returnsPrice, detialModel.totalPrice, "709");
        }

        /// <summary>
        /// Combines line values with the head's state, status and quantity-difference flag, so each
        /// stored line carries the head status at the time of download.
        /// </summary>
        public void SavePurchaseDetail(JDVCPurchaseModel head, JDVCPurchaseDetailModel model)
        {
            UMProductBLL.Instance.JDVC_SavePurchaseDetail(head.order_id, model.ware_id, model.gioSku, model.confirm_num, "",
                                                            model.purchase_price, model.totoal_price, "", head.state, head.status, head.is_exist_actual_num_dif, model.actual_num);
        }

        /// <summary>
        /// Rewrites the model's timestamp fields in place into formatted local times before saving.
        /// Call it once per model: a second call would hand already formatted text to long.Parse,
        /// which throws FormatException.
        /// </summary>
        public void SavePurchaseHead(JDVCPurchaseModel model)
        {
            //1479047596000

            model.created_date = ConvertStringToDateTime(model.created_date).ToString("yyyy-MM-dd HH:mm:ss");
            // storage_time and book_time may be null and are then stored as empty strings.
            // created_date has no null check: null or empty text becomes "0000", which parses as
            // zero ticks and gives the epoch start.
            if (model.storage_time != null)
            {
                model.storage_time = ConvertStringToDateTime(model.storage_time).ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                model.storage_time = "";
            }
            if (model.book_time != null)
            {
                model.book_time = ConvertStringToDateTime(model.book_time).ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                model.book_time = "";
            }
            UMProductBLL.Instance.JDVC_SavePurchaseHead(model.order_id, model.total_price, model.created_date, model.storage_time,
                                                        model.state, model.status, model.is_exist_actual_num_dif, model.confirm_state,
                                                        model.ware_variety, model.tc_flag, model.book_time);
        }

        /// <summary>
        /// Pulls purchase orders and downloads the details of each one. Failures here are mailed to
        /// the "JDVCError" role, not to the site role that the return download uses.
        /// </summary>
        public void GetPurchaseOrderAction()
        {
            /*

                1	NEW	新订单
                2	WAIT_STORE_CHECK	等待签收
                3	WAIT_STORAGE	等待入库
                105	DEPATCHED	已派车
                4	SOT_OUT	已出库
                5	DELIVERED	等待到货
                7	SUSPENDED_ARRIVED 暂停到货
                8	VOID_ARRIVED	已取消
                9	DELAY_ARRIVED	延期到货
                19	EXPIRED_ARRIVED	超期到货
                20	DELIVERING	到货中
                6	FINISHED_L	已完成
                11	CONFIRMED	已确认
                12	WAIT_DEPATCH_L	等待配货
                13	WAIT_SEND_GOODS	等待送货
                17	SUSPENDED_L	已暂停
                21	EXPIRED	已过期
                10	VOID_L	已取消

             * 
             * */

            Log(JDFLASHSetting.JDVCSIte + "拉采购单程序开始");
            string errorMsg = string.Empty;
            // GetPurchaseOrderList returns null on any failure, so a failure sends one mail and
            // skips every detail download.
            List<JDVCPurchaseModel> list = GetPurchaseOrderList(ref errorMsg);
            if (list == null)
            {

                string lmsg = JDFLASHSetting.JDVCSIte + " 拉采购订单<br />";
                lmsg = " 拉采购订单失败 <br /> 原因:" + errorMsg;
                Log(lmsg, "F");
                ErrSendMail(Tools.Instance.GetEmailRole("JDVCError", "F"),
                            Tools.Instance.GetEmailRole("JDVCError", "T"),
                            "", JDFLASHSetting.JDVCSIte + "拉采购订单出错", lmsg);
            }
            else
            {

                Log(JDFLASHSetting.JDVCSIte + "拉采购单共:" + list.Count.ToString());
                List<string> gotList = new List<string>();
                List<string> newList = new List<string>();
                // Every order is downloaded whatever its state. The state-name checks only sort
                // ids into gotList (waiting for warehousing) and newList (new orders); orders that
                // are waiting for receipt or finished fall into the empty first branch.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].state_name == "等待签收" || list[i].state_name == "已完成")
                    {
                    }
                    else if (list[i].state_name == "等待入库")
                    {
                        gotList.Add(list[i].order_id);
                    }
                    else if (list[i].state_name == "新订单")
                    {
                        newList.Add(list[i].order_id);
                    }
                    DownloadPurchaseOrderDetail(list[i]);
                }

                string strGot = string.Empty;
                string strNew = string.Empty;
                foreach (string item in gotList)
                {
                    strGot = strGot + item + ",";
                }
                foreach (string item in newList)
                {
                    strNew = strNew + item + ",";
                }
            }
            Log(JDFLASHSetting.JDVCSIte + "拉采购单程序结束");
        }

        /// <summary>
        /// Turns the bool result of GetPurchaseOrderListAction into the null-on-failure contract
        /// that GetPurchaseOrderAction checks.
        /// </summary>
        public List<JDVCPurchaseModel> GetPurchaseOrderList(ref string message)
        {
            Response response = new Response();
            List<JDVCPurchaseModel> list = new List<JDVCPurchaseModel>();
            bool isSuccess = GetPurchaseOrderListAction(ref list, ref message);
            if (!isSuccess)
            {
                return null;
            }
            return list;
        }

        /// <summary>
        /// Queries the window from yesterday midnight to today midnight and parses each page into a
        /// local list that is not returned. The result is true only when every page reply has the
        /// expected key and code "0". Any exception, including an Int16 overflow of record_count,
        /// is caught and reported as false.
        /// </summary>
        public bool GetCustomerOrderListAction()
        {
            try
            {
                List<JDVCPurchaseModel> list = new List<JDVCPurchaseModel>();
                VcGetCustomerReq req = new VcGetCustomerReq();
                req.startTime = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
                req.endTime = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss");
                req.page = 10;
                req.pageSize = 1;
                int record_count = 0;
                string strJSON = string.Empty;
                bool isLinked = false;
                int linkcount = 0;
                while (!isLinked && linkcount < 5)
                {
                    try
                    {
                        strJSON = JDFLASHAPI.MakeRequestByGet(VcGetCustomerReq.method, req.getJsonStr());
                        isLinked = true;
                    }
                    catch (Exception ex)
                    {
                        // This method and GetPurchaseOrderListAction wait three seconds between
                        // failed attempts instead of two.
                        DateTime timeout = DateTime.Now.AddSeconds(3);
                        while (DateTime.Now.Ticks < timeout.Ticks)
                        {
                            Application.DoEvents();

                        }
                        linkcount++;
                    }
                }

                if (strJSON.Contains("jingdong_vc_getpurchaseorderlist_responce"))
                {
                    JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_getpurchaseorderlist_responce"];
                    String code = joCommon["code"].ToString();
                    if (code == "0")
                    {
                        JObject joTemp = (JObject)joCommon["jos_order_result_dto"];
                        record_count = Convert.ToInt16(joTemp["record_count"].ToString());
                        JArray jarry = (JArray)joTemp["purchase_order_list"];
                        if (jarry.Count > 0)
                        {
                            foreach (JObject jo in jarry)
                            {
                                JDVCPurchaseModel model = JDFLASHAPI.JsonToObject<JDVCPurchaseModel>(jo.ToString());
                                list.Add(model);
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                int pageCount = 0;

                // Paging assumes 50 records per page. Example: record_count 51 gives 51 / 50 = 1
                // with remainder 1, so pageCount is 2 and one more request with page 2 follows.
                if (record_count > 50)
                {
                    pageCount = record_count / 50;
                    if (record_count % 50 > 0)
                    {
                        pageCount++;
                    }
                    for (int i = 2; i <= pageCount; i++)
                    {
                        req.page = i;
                        linkcount = 0;
                        isLinked = false;
                        while (!isLinked && linkcount < 5)
                        {
                            try
                            {
                                strJSON = JDFLASHAPI.MakeRequestByGet(VcGetPurchaseReq.method, req.getJsonStr());
                                isLinked = true;
                            }
                            catch (Exception ex)
                            {
                                DateTime timeout = DateTime.Now.AddSeconds(3);
                                while (DateTime.Now.Ticks < timeout.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                linkcount++;
                            }
                        }
                        if (strJSON.Contains("jingdong_vc_getpurchaseorderlist_responce"))
                        {
                            JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_getpurchaseorderlist_responce"];
                            String code = joCommon["code"].ToString();
                            if (code == "0")
                            {
                                JObject joTemp = (JObject)joCommon["jos_order_result_dto"];
                                record_count = Convert.ToInt16(joTemp["record_count"].ToString());
                                JArray jarry = (JArray)joTemp["purchase_order_list"];
                                if (jarry.Count > 0)
                                {
                                    foreach (JObject jo in jarry)
                                    {
                                        JDVCPurchaseModel model = JDFLASHAPI.JsonToObject<JDVCPurchaseModel>(jo.ToString());
                                        list.Add(model);
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Collects purchase orders created in the last 90 days, 50 per page, into temp_list. The
        /// caller's list is replaced only after every page succeeds. On failure it keeps whatever
        /// it held, and message carries the response object, the raw reply or the exception text.
        /// </summary>
        public bool GetPurchaseOrderListAction(ref List<JDVCPurchaseModel> list, ref string message)
        {
            try
            {
                List<JDVCPurchaseModel> temp_list = new List<JDVCPurchaseModel>();
                VcGetPurchaseReq req = new VcGetPurchaseReq();
                req.created_date_end = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                req.created_date_start = DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd HH:mm:ss");
                req.page_size = 50;
                req.page_index = 1;
                int recordCount = 0;

                string strJSON = string.Empty;
                bool isLinked = false;
                int linkcount = 0;
                while (!isLinked && linkcount < 5)
                {
                    try
                    {
                        strJSON = JDFLASHAPI.MakeRequestByGet(VcGetPurchaseReq.method, req.getJsonStr());
                        isLinked = true;
                    }
                    catch (Exception ex)
                    {
                        DateTime timeout = DateTime.Now.AddSeconds(3);
                        while (DateTime.Now.Ticks < timeout.Ticks)
                        {
                            Application.DoEvents();

                        }
                        linkcount++;
                    }
                }

                // An empty strJSON after five failed attempts also lands in the else branch, with
                // an empty message.
                if (strJSON.Contains("jingdong_vc_getpurchaseorderlist_responce"))
                {
                    JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_getpurchaseorderlist_responce"];

                    if (joCommon["code"].ToString() == "0")
                    {
                        JObject joTemp = (JObject)joCommon["jos_order_result_dto"];
                        recordCount = Convert.ToInt16(joTemp["record_count"].ToString());
                        JArray jarry = (JArray)joTemp["purchase_order_list"];
                        if (jarry.Count > 0)
                        {
                            foreach (JObject jo in jarry)
                            {
                                JDVCPurchaseModel model = JDFLASHAPI.JsonToObject<JDVCPurchaseModel>(jo.ToString());
                                temp_list.Add(model);
                            }
                        }
                    }
                    else
                    {
                        message = joCommon.ToString();
                        return false;
                    }
                }
                else
                {
                    message = strJSON;
                    return false;
                }
                int pageCount = 0;

                // Example: record_count 101 gives 101 / 50 = 2 with remainder 1, so pageCount is 3
                // and pages 2 and 3 follow.
                if (recordCount > 50)
                {
                    pageCount = recordCount / 50;
                    if (recordCount % 50 > 0)
                    {
                        pageCount++;
                    }
                    for (int i = 2; i <= pageCount; i++)
                    {
                        req.page_index = i;
                        linkcount = 0;
                        isLinked = false;
                        while (!isLinked && linkcount < 5)
                        {
                            try
                            {
                                strJSON = JDFLASHAPI.MakeRequestByGet(VcGetPurchaseReq.method, req.getJsonStr());
                                isLinked = true;
                            }
                            catch (Exception ex)
                            {
                                DateTime timeout = DateTime.Now.AddSeconds(3);
                                while (DateTime.Now.Ticks < timeout.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                linkcount++;
                            }
                        }
                        if (strJSON.Contains("jingdong_vc_getpurchaseorderlist_responce"))
                        {
                            JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_getpurchaseorderlist_responce"];

                            if (joCommon["code"].ToString() == "0")
                            {
                                JObject joTemp = (JObject)joCommon["jos_order_result_dto"];
                                // record_count is read again on each page, but the loop bound
                                // pageCount stays as it was computed from the first reply.
                                recordCount = Convert.ToInt16(joTemp["record_count"].ToString());
                                JArray jarry = (JArray)joTemp["purchase_order_list"];
                                if (jarry.Count > 0)
                                {
                                    foreach (JObject jo in jarry)
                                    {
                                        JDVCPurchaseModel model = JDFLASHAPI.JsonToObject<JDVCPurchaseModel>(jo.ToString());
                                        temp_list.Add(model);
                                    }
                                }
                            }
                            else
                            {
                                message = joCommon.ToString();
                                return false;
                            }
                        }
                        else
                        {
                            message = strJSON;
                            return false;
                        }
                    }

                }
                list = temp_list;
                return true;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Saves the head first and then fetches all detail lines in one unpaged call (is_page
        /// "false"), with the same connection and backend-error retries as returns. Lines are saved
        /// one at a time as they are parsed, and lines whose ware_id has no local SKU are skipped.
        /// Existing lines are not cleared first.
        /// </summary>
        public void DownloadPurchaseOrderDetail(JDVCPurchaseModel model)
        {
            try
            {
                SavePurchaseHead(model);
                VcGetPurchaseDetailReq req = new VcGetPurchaseDetailReq();
                req.order_id = model.order_id;
                req.is_page = "false";
                string strJSON = string.Empty;
                bool isLinked = false;
                int linkcount = 0;
                while (!isLinked && linkcount < 5)
                {
                    try
                    {
                        strJSON = JDFLASHAPI.MakeRequestByGet(VcGetPurchaseDetailReq.method, req.getJsonStr());
                        isLinked = true;
                    }
                    catch (Exception ex)
                    {
                        DateTime timeout = DateTime.Now.AddSeconds(2);
                        while (DateTime.Now.Ticks < timeout.Ticks)
                        {
                            Application.DoEvents();
                        }
                        linkcount++;
                    }
                }
                int retryCount = 0;
                while (strJSON.Contains("后端服务处理错误"))
                {
                    if (retryCount == 5) break;
                    isLinked = false;
                    linkcount = 0;
                    while (!isLinked && linkcount < 5)
                    {
                        try
                        {
                            strJSON = JDFLASHAPI.MakeRequestByGet(VcGetPurchaseDetailReq.method, req.getJsonStr());
                            isLinked = true;
                        }
                        catch (Exception ex)
                        {
                            DateTime timeout = DateTime.Now.AddSeconds(2);
                            while (DateTime.Now.Ticks < timeout.Ticks)
                            {
                                Application.DoEvents();
                            }
                            linkcount++;
                        }
                    }
                    retryCount++;
                }
                // No code check is made here. A reply that has the key but an unexpected shape,
                // such as a null result object or list, throws inside the inner try and is
                // reported as a JSON conversion failure with the raw reply.
                if (strJSON.Contains("jingdong_vc_getdetailbyorderid_responce"))
                {
                    try
                    {
                        JObject joCommon = (JObject)JObject.Parse(strJSON)["jingdong_vc_getdetailbyorderid_responce"];
                        JObject joTemp = (JObject)joCommon["jos_detail_result_dto"];
                        JArray jarry = (JArray)joTemp["purchase_allocation_detail_list"];
                        if (jarry.Count > 0)
                        {
                            foreach (JObject jo in jarry)
                            {
                                JDVCPurchaseDetailModel detailmodel = JDFLASHAPI.JsonToObject<JDVCPurchaseDetailModel>(jo.ToString());

                                string gioSku = UMProductBLL.Instance.JDVC_GetSkuByWaid(detailmodel.ware_id);
                                if (gioSku.Length == 0)
                                {
                                    continue;
                                }
                                detailmodel.gioSku = gioSku;
                                SavePurchaseDetail(model, detailmodel);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        string msg = JDFLASHSetting.JDVCSIte + " 拉采购订单<br />";
                        msg = " 拉采购订单失败 采购单号：" + model.order_id + " <br />JSON转换出错，返回JSON内容 :" + strJSON;
                        Log(msg, "F");
                        ErrSendMail(Tools.Instance.GetEmailRole("JDVCError", "F"), Tools.Instance.GetEmailRole("JDVCError", "T"), "", JDFLASHSetting.JDVCSIte + "拉采购订单出错", msg);
                    }

                }
                else
                {

                    string msg = JDFLASHSetting.JDVCSIte + " 拉采购订单<br />";
                    msg = " 拉采购订单失败 采购单号：" + model.order_id + " <br /> 原因:" + strJSON;
                    Log(msg, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole("JDVCError", "F"), Tools.Instance.GetEmailRole("JDVCError", "T"), "", JDFLASHSetting.JDVCSIte + "拉采购订单出错", msg);
                }

            }
            catch (Exception ex)
            {
                string msg = JDFLASHSetting.JDVCSIte + " 拉采购订单<br />";
                msg = " 拉采购订单失败 采购单号：" + model.order_id + " <br /> 原因:" + ex.ToString();
                Log(msg, "F");
                ErrSendMail(Tools.Instance.GetEmailRole("JDVCError", "F"), Tools.Instance.GetEmailRole("JDVCError", "T"), "", JDFLASHSetting.JDVCSIte + "拉采购订单出错", msg);
            }
        }

        /// <summary>
        /// Sends one brand-performance search with search type "2", day code "1" and the first page
        /// of ten; the reply stays in a local variable.
        /// </summary>
        public void VC_getBrandPerformanceInfo(DateTime trandate)
        {
            VcSearchBrandPerformanceInfoReq req = new VcSearchBrandPerformanceInfoReq();
            req.searchType = "2";
            req.daysCode = "1";
            req.pageIndex = "1";
            req.pageSize = "10";
            string strJSON = JDFLASHAPI.MakeRequestByGet(VcSearchBrandPerformanceInfoReq.method, req.getJsonStr());
        }



        /// <summary>
        /// Calls the logistics method with an empty parameter string through the signed-URL path
        /// and reads the reply into a local string.
        /// </summary>
        public void JDGENExpress()
        {
            string method_name = "360buy.delivery.logistics.get";

            String Json = "";


            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;
            JDInfObj.invokeApi(url, ref strfirst, true);

        }
        /// <summary>
        /// Imports orders waiting for the seller to ship. It clears the order cache, lists their
        /// deal codes, and for each code not yet linked to a local order downloads the full order
        /// and saves it. Each deal code runs in its own try block, so an exception is logged with
        /// "F" and the loop moves on to the next code.
        /// </summary>
        void importOrder()
        {
            string errmsg = string.Empty;
            OrderManager.Instance.RemoveAllOrderCache();
            Log("JDFLASH拉单程序开始:");

            List<String> dealCodeList = DownLoadOrdersList();
            Log("JDFLASH订单（等待卖家发货）数量:" + dealCodeList.Count);
            foreach (string dealCode in dealCodeList)
            {
                try
                {
                    //是否已经下载
                    string orderid = OrderManager.Instance.GetGenedOrderID(JDFLASHSetting.UNION_MALL_ID_Fater, dealCode);
                    // Lookups for an existing local order use UNION_MALL_ID_Fater, while SaveOrder
                    // and the SFROM property below use UNION_MALL_ID.
                    if (!string.IsNullOrEmpty(orderid)) continue;
                    Order iorder = DownLoadOrderDetail(dealCode);
                    // A genOrderError containing "SKUERROR" marks an item whose SKU or exchange
                    // price could not be resolved in DownloadNewOrderII. The order is not saved,
                    // and a mail with the error text (marker removed) and the order remark is
                    // sent; since no local id exists, the same deal code is tried again on the
                    // next run.
                    if (iorder.genOrderError.Contains("SKUERROR"))
                    {
                        Log("JDFLASH下载订单 SKU出错 订单号:" + iorder.deal_code, "F");
                        System.Text.StringBuilder errMail = new System.Text.StringBuilder();
                        errMail.AppendLine("<span>JDFLASH拉单出错:" + iorder.genOrderError.Replace("SKUERROR", ""));
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("京东订单号:" + iorder.deal_code);
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("订单详细:" + iorder.Remark);
                        errMail.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "F"),
                                                Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "T"),
                                                Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "C"), "JDFLASH拉单出错", errMail.ToString());
                    }
                    else
                    {
                        // An order is saved only when it has no error and at least one item. The
                        // id is looked up again just before saving, and a new local id is
                        // generated only if none exists yet.
                        if (string.IsNullOrEmpty(iorder.genOrderError) && iorder.item_list.Count > 0)
                        {
                            string eshoporderid = OrderManager.Instance.GetGenedOrderID(JDFLASHSetting.UNION_MALL_ID_Fater, iorder.deal_code);

                            if (string.IsNullOrEmpty(eshoporderid))
                            {
                                eshoporderid = OrderManager.Instance.GenNewUnionMallOrderID();
                                Log("JDFLASH拉单开始:" + eshoporderid + ":" + iorder.deal_code);
                                System.Diagnostics.Debug.Print(eshoporderid);
                                MyController.SaveOrder(iorder, eshoporderid, JDFLASHSetting.UNION_MALL_ID);
                                OrderManager.Instance.SaveOrderPropertye(eshoporderid, "SFROM", JDFLASHSetting.UNION_MALL_ID);
                                if (iorder.IsCod)
                                {
                                    OrderManager.Instance.SaveOrderPropertye(eshoporderid, "ORCOD", "Y");
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshoporderid, "京东FLASH货到付款订单,请使用专用打印机", "系统拉单", "Y");
                                }
                                Log("JDFLASH拉单完成:" + eshoporderid + ":" + iorder.deal_code);
                            }
                            else
                            {
                                if (iorder.IsCod)
                                {
                                    string cod = UMOrderBLL.Instance.GetOrderProperty(eshoporderid, "ORCOD");
                                    if (string.IsNullOrEmpty(cod))
                                    {
                                        OrderManager.Instance.SaveOrderPropertye(eshoporderid, "ORCOD", "Y");
                                        OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshoporderid, "京东FLASH货到付款订单,请使用专用打印机", "系统拉单", "Y");
                                    }
                                }
                                string sfrom = UMOrderBLL.Instance.GetOrderProperty(eshoporderid, "SFROM");
                                if (string.IsNullOrEmpty(sfrom))
                                {
                                    OrderManager.Instance.SaveOrderPropertye(eshoporderid, "SFROM", JDFLASHSetting.UNION_MALL_ID);
                                }
                            }
                        }
                        else
                        {
                            Log("JDFLASH调用API失败错误信息：" + iorder.deal_code + ":" + iorder.genOrderError, "F");
                        }
                        // This cash-on-delivery check runs after both the save path and the
                        // logged-failure path. It looks the local id up again, so an order saved
                        // just above also gets its ORCOD marker confirmed.
                        if (iorder.IsCod)
                        {
                            string eshoporderid = OrderManager.Instance.GetGenedOrderID(JDFLASHSetting.UNION_MALL_ID_Fater, iorder.deal_code);
                            string codtest = UMOrderBLL.Instance.GetOrderProperty(eshoporderid, "ORCOD");
                            if (string.IsNullOrEmpty(codtest))
                            {
                                OrderManager.Instance.SaveOrderPropertye(eshoporderid, "ORCOD", "Y");
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", eshoporderid, "京东FLASH货到付款订单,请使用专用打印机", "系统拉单", "Y");
                            }
                        }
                    }

                }
                catch (Exception exp)
                {
                    Log(exp.Message, "F");
                }
            }
            Log("JDFLASH拉单程序结束:");
        }

        /// <summary>
        /// Created on first access and then reused by Completed, importOrder, DownloadEndTime and
        /// DownloadEndTime's GetEshopOrder lookups for the life of this instance.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }


        /// <summary>
        /// 补发订单
        /// </summary>

        public void ReCompleted(string or)
        {
            // Goes through every order still waiting for the seller to ship and runs Completed
            // again for each one whose local header has Status "Y". Cash-on-delivery orders (ORCOD
            // "Y") are never shipped here. Instead one reminder mail is sent per order, guarded by
            // the ESEND property.
            Log("重发订单开始");

            // No dates are passed, so the WAIT_SELLER_STOCK_OUT query with empty start and end
            // dates is used.
            List<Order> listOrder = DownLoadSearchOrdersII_DEALCODE("WAIT_SELLER_STOCK_OUT", ""
                                                          , "");

            foreach (Order p in listOrder)
            {
                string orderid = OrderManager.Instance.GetGenedOrderID(JDFLASHSetting.UNION_MALL_ID_Fater, p.deal_code);


                if (!string.IsNullOrEmpty(orderid))
                {
                    OrderDS.OrderHeaderDataTable headerTb = OrderManager.Instance.GetDTOrderHeader(orderid);
                    // Orders that have no local header row, or whose header status is not "Y", are
                    // skipped silently.
                    if (headerTb.Count > 0 && headerTb[0].Status.ToUpper() == "Y")
                    {
                        string cod = UMOrderBLL.Instance.GetOrderProperty(orderid, "ORCOD");

                        if (cod.Trim().ToUpper() == "Y")
                        {
                            string iseshoporder = UMOrderBLL.Instance.GetOrderProperty(orderid, "ESEND");
                            if (String.IsNullOrEmpty(iseshoporder))
                            {
                                System.Text.StringBuilder errMail = new System.Text.StringBuilder();
                                errMail.AppendLine("<span>JDFLASH货到付款订单未标记发货");
                                errMail.AppendLine("</br>");
                                errMail.AppendLine("JDFLASH出错信息:货到付款订单未标记发货");
                                errMail.AppendLine("</br>");
                                errMail.AppendLine("订单号: " + orderid);
                                errMail.AppendLine("</br>");
                                errMail.AppendLine("JDFLASH商城订单编号 "
                                                    + p.deal_code);
                                errMail.AppendLine("</br>");
                                errMail.AppendLine("快递号 " + headerTb[0].ExpressNo);
                                errMail.AppendLine("</br>");
                                // ESEND is written before the mail is sent, so the reminder is not
                                // repeated on later runs once this line has run.
                                OrderManager.Instance.SaveOrderPropertye(orderid, "ESEND", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "F"),
                                                      Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "T"),
                                                      Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "C")
                                                      + "delivery@shop.example;"
                                                      , "货到付款订单未标记发货", errMail.ToString());
                            }
                            continue;
                        }

                        System.Diagnostics.Debug.WriteLine("当前进度:" + p.deal_code);
                        // Exceptions from Completed are logged per order, so one failure does not
                        // stop the loop.
                        try
                        {
                            Completed(orderid);
                        }
                        catch (Exception exp)
                        {
                            Log(orderid + "  :" + exp.ToString(), "F");
                        }
                    }
                }
            }

            Log("重发订单结束");
        }

        /// <summary>
        /// Delegates to GetReturnOrder, which records after-sale return items as exchange
        /// follow-ups.
        /// </summary>
        public void Refund()
        {

            GetReturnOrder();
        }

        /// <summary>
        /// Builds complete Order objects for every order waiting to ship. For each listed order it
        /// fetches print data for the ship area, and then DownloadNewOrderII fills in the rest. One
        /// JDFLASHAPI instance and one strfirst buffer are reused for the list calls and the
        /// per-order calls.
        /// </summary>
        public System.Collections.Generic.List<Order> DownLoadSearchOrdersII()
        {
            List<Order> list = new List<Order>();
            String method_name = JDFLASHSetting.Mothed.OrderList.Name;
            String optional_fields = "vender_id,order_id,pay_type,order_start_time";
            String order_state = "WAIT_SELLER_STOCK_OUT";           //订单状态
            String page = "1";                                      //页码
            String page_size = "100";                               //每页订单数
            String Json = "{" +
                            "\"end_date\":\"\"," +
                            "\"optional_fields\":\"" + optional_fields + "\"," +
                            "\"order_state\":\"" + order_state + "\"," +
                            "\"page\":\"" + page + "\"," +
                            "\"page_size\":\"" + page_size + "\"," +
                            "\"start_date\":\"\"" +
                          "}";
            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;
            JDInfObj.invokeApi(url, ref strfirst, true);
            int total_num = 1;

            if (!strfirst.Contains("error_response"))
            {
                JObject etemp = (JObject)JObject.Parse(strfirst)["order_search_response"];
                if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
                {
                    JObject temp = (JObject)etemp["order_search"];
                    if (Tools.Instance.Analysis(temp["order_total"].ToString()) != string.Empty
                        && temp["order_total"].ToString() != "0")
                    {
                        // Page count is total / 100 + 1; example: 250 orders give 3, so pages 2
                        // and 3 follow. Here it is set only from page one, and it stays 1 when
                        // page one fails or reports zero orders.
                        total_num = int.Parse(Tools.Instance.Analysis(temp["order_total"].ToString())) / 100 + 1;
                        JArray jarry = (JArray)temp["order_info_list"];
                        for (int i = 0; i < jarry.Count; i++)
                        {
                            Order order = new Order();
                            String dealCode = Tools.Instance.Analysis((string)jarry[i]["order_id"]);
                            String paytype = Tools.Instance.Analysis((string)jarry[i]["pay_type"]);
                            String orderStartDate = Tools.Instance.Analysis((string)jarry[i]["order_start_time"]);
                            // method_name and Json are overwritten for the per-order call, which
                            // is why the paging loop below sets method_name again before each page
                            // request.
                            method_name = "360buy.order.print.data.get";
                            Json = "{\"order_id\":\"" + dealCode + "\"}";
                            url = JDInfObj.GetUrlApi2(method_name, Json);
                            JDInfObj.invokeApi(url, ref strfirst, true);
                            if (!strfirst.Contains("error_response"))
                            {
                                etemp = (JObject)JObject.Parse(strfirst)["order_printdata_response"]["order_printdata"];
                                string shiparea = etemp["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");

                                order.deal_code = dealCode;
                                order.create_time = orderStartDate;
                                // pay_time is the download time and buyerRemark holds the pay type
                                // until DownloadNewOrderII, when it finds the order, overwrites
                                // both with payment_confirm_time and its own remark text.
                                order.pay_time = System.DateTime.Now.ToString();
                                order.buyerRemark = paytype;
                                order.shiparea = shiparea;
                                order = DownloadNewOrderII(order);
                                list.Add(order);
                            }
                            else
                            {
                                // A failed print-data call skips that order and mails the error;
                                // the order is not added to the list.
                                SendMail(strfirst);
                            }
                        }
                    }
                }
            }
            if (total_num > 1)
            {
                for (int i = 2; i <= total_num; i++)
                {
                    method_name = JDFLASHSetting.Mothed.OrderList.Name;
                    page = i.ToString();
                    Json = "{" +
                                "\"end_date\":\"\"," +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_state\":\"" + order_state + "\"," +
                                "\"page\":\"" + page + "\"," +
                                "\"page_size\":\"" + page_size + "\"," +
                                "\"start_date\":\"\"" +
                          "}";

                    url = JDInfObj.GetUrlApi2(method_name, Json);
                    JDInfObj.invokeApi(url, ref strfirst, true);
                    if (!strfirst.Contains("error_response"))
                    {
                        JObject etemp = (JObject)JObject.Parse(strfirst)["order_search_response"];
                        // A page reply without order_search_response ends paging early.
                        if (etemp == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
                        {
                            JObject temp = (JObject)etemp["order_search"];
                            if (Tools.Instance.Analysis(temp["order_total"].ToString()) != string.Empty
                            && temp["order_total"].ToString() != "0")
                            {
                                JArray jarry = (JArray)temp["order_info_list"];

                                for (int j = 0; j < jarry.Count; j++)
                                {
                                    Order order = new Order();
                                    String dealCode = Tools.Instance.Analysis((string)jarry[j]["order_id"]);
                                    String paytype = Tools.Instance.Analysis((string)jarry[j]["pay_type"]);
                                    String orderStartDate = Tools.Instance.Analysis((string)jarry[j]["order_start_time"]);
                                    method_name = "360buy.order.print.data.get";
                                    Json = "{\"order_id\":\"" + dealCode + "\"}";
                                    url = JDInfObj.GetUrlApi2(method_name, Json);
                                    JDInfObj.invokeApi(url, ref strfirst, true);
                                    if (!strfirst.Contains("error_response"))
                                    {
                                        etemp = (JObject)JObject.Parse(strfirst)["order_printdata_response"]["order_printdata"];
                                        string shiparea = etemp["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");
                                        order.deal_code = dealCode;
                                        order.create_time = orderStartDate;
                                        order.pay_time = System.DateTime.Now.ToString();
                                        order.buyerRemark = paytype;
                                        order.shiparea = shiparea;
                                        order = DownloadNewOrderII(order);
                                        list.Add(order);
                                    }
                                    else
                                    {
                                        SendMail(strfirst);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Lists deal codes with their end times for one order state; only deal_code and end_time
        /// are filled on each Order. For WAIT_SELLER_STOCK_OUT both dates are sent empty and
        /// starttime and enddate are ignored; for any other state they are sent as given.
        /// </summary>
        public System.Collections.Generic.List<Order> DownLoadSearchOrdersII_DEALCODE(string stat = "WAIT_SELLER_STOCK_OUT", string starttime = "", string enddate = "")
        {
            List<Order> list = new List<Order>();
            String method_name = JDFLASHSetting.Mothed.OrderList.Name;
            String optional_fields = "vender_id,order_id,pay_type,order_start_time,order_end_time,order_state,order_state_remark";
            String order_state = stat;           //订单状态
            String page = "1";                                      //页码
            String page_size = "100";                               //每页订单数
            String Json = "";
            if (stat == "WAIT_SELLER_STOCK_OUT")
                Json = "{" +
                                "\"end_date\":\"\"," +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_state\":\"" + order_state + "\"," +
                                "\"page\":\"" + page + "\"," +
                                "\"page_size\":\"" + page_size + "\"," +
                                "\"start_date\":\"\"" +
                              "}";
            else
                Json = "{" +
                                "\"start_date\":\"" + starttime + "\"," +
                                "\"end_date\":\"" + enddate + "\"," +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_state\":\"" + order_state + "\"," +
                                "\"page\":\"" + page + "\"," +
                                "\"page_size\":\"" + page_size + "\"" +
                              "}";
            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;
            JDInfObj.invokeApi(url, ref strfirst, true);
            int total_num = 1;

            if (!strfirst.Contains("error_response"))
            {
                JObject etemp = (JObject)JObject.Parse(strfirst)["order_search_response"];
                if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
                {
                    JObject temp = (JObject)etemp["order_search"];
                    if (Tools.Instance.Analysis(temp["order_total"].ToString()) != string.Empty
                        && temp["order_total"].ToString() != "0")
                    {
                        total_num = int.Parse(Tools.Instance.Analysis(temp["order_total"].ToString())) / 100 + 1;
                        JArray jarry = (JArray)temp["order_info_list"];
                        for (int i = 0; i < jarry.Count; i++)
                        {
                            Order order = new Order();
                            String dealCode = Tools.Instance.Analysis((string)jarry[i]["order_id"]);
                            String paytype = Tools.Instance.Analysis((string)jarry[i]["pay_type"]);
                            String orderStartDate = Tools.Instance.Analysis((string)jarry[i]["order_start_time"]);
                            String orderEndDate = Tools.Instance.Analysis((string)jarry[i]["order_end_time"]);
                            // Inserts a space after the part returned by SystemFunction.Left for
                            // ten characters. Replace removes every occurrence of that prefix from
                            // the text, not only the leading one.
                            orderEndDate = SystemFunction.Left(orderEndDate, 10) + " " + orderEndDate.Replace(SystemFunction.Left(orderEndDate, 10), "");
                            order.end_time = orderEndDate;
                            order.deal_code = dealCode;
                            list.Add(order);
                        }
                    }
                }
            }
            else
            {
                // Unlike DownLoadSearchOrdersII, a failed first page is mailed here.
                SendMail(strfirst);
            }
            if (total_num > 1)
            {
                for (int i = 2; i <= total_num; i++)
                {
                    method_name = JDFLASHSetting.Mothed.OrderList.Name;
                    page = i.ToString();
                    if (stat == "WAIT_SELLER_STOCK_OUT")
                        Json = "{" +
                                "\"end_date\":\"\"," +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_state\":\"" + order_state + "\"," +
                                "\"page\":\"" + page + "\"," +
                                "\"page_size\":\"" + page_size + "\"," +
                                "\"start_date\":\"\"" +
                              "}";
                    else
                        Json = "{" +
                                "\"start_date\":\"" + starttime + "\"," +
                                "\"end_date\":\"" + enddate + "\"," +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_state\":\"" + order_state + "\"," +
                                "\"page\":\"" + page + "\"," +
                                "\"page_size\":\"" + page_size + "\"" +
                              "}";

                    url = JDInfObj.GetUrlApi2(method_name, Json);
                    JDInfObj.invokeApi(url, ref strfirst, true);
                    if (!strfirst.Contains("error_response"))
                    {
                        JObject etemp = (JObject)JObject.Parse(strfirst)["order_search_response"];
                        if (etemp == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
                        {
                            JObject temp = (JObject)etemp["order_search"];
                            if (Tools.Instance.Analysis(temp["order_total"].ToString()) != string.Empty
                            && temp["order_total"].ToString() != "0")
                            {
                                JArray jarry = (JArray)temp["order_info_list"];

                                for (int j = 0; j < jarry.Count; j++)
                                {
                                    Order order = new Order();
                                    String dealCode = Tools.Instance.Analysis((string)jarry[j]["order_id"]);
                                    String paytype = Tools.Instance.Analysis((string)jarry[j]["pay_type"]);
                                    String orderStartDate = Tools.Instance.Analysis((string)jarry[j]["order_start_time"]);
                                    String orderEndDate = Tools.Instance.Analysis((string)jarry[j]["order_end_time"]);
                                    orderEndDate = SystemFunction.Left(orderEndDate, 10) + " " + orderEndDate.Replace(SystemFunction.Left(orderEndDate, 10), "");
                                    order.end_time = orderEndDate;
                                    order.deal_code = dealCode;
                                    list.Add(order);
                                }
                            }
                        }
                    }
                    else
                    {
                        SendMail(strfirst);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Records every after-sale return item as an exchange follow-up by running one stored
        /// procedure call per item with its deal code and attachment code. The first call is used
        /// only to read total_num. The loop then fetches every page, page 1 included, ten per page.
        /// </summary>
        public void GetReturnOrder()
        {
            string connStr = Tools.tiger13eshopconn;

            String method_name = "360buy.after.search";
            String select_fields = "return_item_list";
            String page = "1";                                      //页码
            String page_size = "10";                               //每页订单数


            String Json = "{" +
                            "\"select_fields\":\"" + select_fields + "\"," +
                            "\"page\":\"" + page + "\"," +
                            "\"page_size\":\"" + page_size + "\"" +
                          "}";
            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;
            JDInfObj.invokeApi(url, ref strfirst, true);
            int count = 0;

            if (!strfirst.Contains("error_response"))
            {
                JObject temp = (JObject)JObject.Parse(strfirst)["after_search_response"]["after"];
                // Example: total_num 25 gives 25 / 10 + 1 = 3, so pages 1 to 3 are requested. A
                // reply with an error on a later page skips that page only.
                count = int.Parse(Tools.Instance.Analysis(temp["total_num"].ToString())) / 10 + 1;
                for (int i = 0; i < count; i++)
                {
                    page = (i + 1).ToString();
                    Json = "{" +
                                "\"select_fields\":\"" + select_fields + "\"," +
                                "\"page\":\"" + page + "\"," +
                                "\"page_size\":\"" + page_size + "\"" +
                              "}";

                    url = JDInfObj.GetUrlApi2(method_name, Json);
                    strfirst = String.Empty;
                    JDInfObj.invokeApi(url, ref strfirst, true);
                    if (!strfirst.Contains("error_response"))
                    {
                        temp = (JObject)JObject.Parse(strfirst)["after_search_response"]["after"];
                        JArray jarry = (JArray)temp["return_infos"];
                        for (int j = 0; j < jarry.Count; j++)
                        {
                            // return_item_list is parsed again from its string form into a JArray
                            // before the items are read.
                            JArray items = JArray.Parse(jarry[j]["return_item_list"].ToString());
                            for (int k = 0; k < items.Count; k++)
                            {
                                string dealCode = Tools.Instance.Analysis((string)items[k]["order_id"]);
                                string attachment_code = Tools.Instance.Analysis((string)items[k]["attachment_code"]);
                                // Both values pass through QuoteSql before they are placed inside
                                // the quoted stored-procedure arguments.
                                DBClient.GetDBData("es_office_order_InsertJDExchangeFollow '" + QuoteSql(dealCode) + "','" + QuoteSql(attachment_code) + "'", connStr);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doubles each single quote so that the value stays inside a quoted SQL literal; example:
        /// a'b becomes a''b. Null stays null, which concatenates as an empty string.
        /// </summary>
        static string QuoteSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Copies the marketplace end times of finished orders in a fixed one-month window into the
        /// JDEND property of every local order linked to each deal code. An end time equal to the
        /// zero DateTime text or the Unix epoch text is replaced by a fixed placeholder one second
        /// after the window start.
        /// </summary>
        public void DownloadEndTime()
        {
            List<Order> list = DownLoadSearchOrdersII_DEALCODE("FINISHED_L", "2014-02-01 00:00:00", "2014-03-01 00:00:00");
            for (int i = 0; i < list.Count; i++)
            {
                Order p = list[i];
                if (!string.IsNullOrEmpty(p.end_time))
                {
                    if (p.end_time == "0001-01-01 00:00:00" ||
                        p.end_time == "1970-01-01 00:00:00"
                        )
                    {
                        p.end_time = "2014-02-01 00:00:01";
                    }
                    List<string> orderids = MyController.GetEshopOrder(p.deal_code, JDFLASHSetting.UNION_MALL_ID_Fater);
                    foreach (string orderid in orderids)
                    {
                        if (!string.IsNullOrEmpty(orderid))
                            OrderManager.Instance.SaveOrderPropertye(orderid, "JDEND", p.end_time);
                    }
                }
            }
        }


        void DownLoadOrder()
        {

            importOrder();

        }

        /// <summary>
        /// Decides whether an order may be shipped. The local order id is mapped to a marketplace
        /// deal code through the CREFE property, and the remote state is read. The result ends true
        /// when the state is WAIT_SELLER_STOCK_OUT, when the reply has a non-zero code, or when the
        /// call errors for a usable deal code; any ORCOD value then forces false.
        /// </summary>
        public bool CheckOrderStat(string orderid)
        {
            Log("JDFLASH开始检测是否已发货:" + orderid);
            //deal_code为京东订单号
            //orderid为系统(脚本)生成订单号
            bool SendOrder = true;
            string dealCode = string.Empty;
            // A missing CREFE row leaves dealCode empty, and the query is still sent with an empty
            // order id.
            OrderDS.OrderPropertyRow orderstat =
                Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
            if (orderstat != null)
            {
                dealCode = orderstat.Value.Trim();
            }
            string method_name = "360buy.order.get";
            String Json = "{\"order_id\":\"" + dealCode + "\"}";

            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;
            JDInfObj.invokeApi(url, ref strfirst, true);
            if (!strfirst.Contains("error_response"))
            {
                JObject etemp = (JObject)JObject.Parse(strfirst)["order_get_response"];
                // With code "0", any state other than WAIT_SELLER_STOCK_OUT or LOCKED is taken as
                // already shipped.
                if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
                {
                    JObject order = (JObject)etemp["order"]["orderInfo"];
                    if (!(Tools.Instance.Analysis(order["order_state"].ToString()) == "WAIT_SELLER_STOCK_OUT") &&
                        !(Tools.Instance.Analysis(order["order_state"].ToString()) == "LOCKED"))
                    {
                        Log("JDFLASH已经执行过发货:" + orderid);
                        SendOrder = false;
                    }
                    else if ((Tools.Instance.Analysis(order["order_state"].ToString()) == "LOCKED"))
                    {
                        SendOrder = false;

                        System.Text.StringBuilder errMail = new System.Text.StringBuilder();
                        errMail.AppendLine("<span>京东JDFLASH发货出现锁定单,已经发货:");
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("出错信息:警告,货物已经发货,但是京东JDFLASH后台订单为锁定单!发货同事必需馬上跟進抽起货物! 避免公司損失及跟進后回覆京東同事");
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("详细参数: ");
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("商城订单编号= " + dealCode);
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("其他参数: " + orderid);
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("操作人:" + Environment.UserName);
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("操作机号:" + Environment.MachineName);
                        errMail.AppendLine("</br>");
                        errMail.AppendLine("</span>");

                        string emailCCMail = "警告! 發貨同事馬上抽起以下京東訂單" + orderid + "包裹,  货物已经发货,但是京东SOP后台订单为锁定单!";
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "F"),
                                                Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "T"),
                                                Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID_Fater, "C")
                                                + "delivery@shop.example;"
                                                + "service@shop.example;"
                                                , emailCCMail, errMail.ToString());


                    }
                }
            }
            else
            {
                // When the state call returns an error, shipping is blocked for deal codes
                // containing "GIO", order ids containing "RGIO" or an empty deal code. Every other
                // error still leaves the result true.
                if ((dealCode.Contains("GIO") || orderid.Contains("RGIO")) || string.IsNullOrEmpty(dealCode))
                    SendOrder = false;
            }
            // Any non-empty ORCOD value, not only "Y", blocks shipping, so cash-on-delivery orders
            // never reach SendGood through Completed.
            string orcod = UMOrderBLL.Instance.GetOrderProperty(orderid, "ORCOD");
            if ((!string.IsNullOrEmpty(orcod)) || (!string.IsNullOrEmpty(orcod)))
            {
                Log("货到付款单不执行发货:" + orcod);
                SendOrder = false;

            }

            return SendOrder;
        }

        /// <summary>
        /// Fills the given Order in place and returns the same instance, using the full order query
        /// restricted to WAIT_SELLER_STOCK_OUT. When the code is not "0" or orderInfo is empty, the
        /// order comes back unchanged. A reply without order_get_response throws
        /// NullReferenceException to the caller.
        /// </summary>
        public Order DownloadNewOrderII(Order iorder)
        {
            Order order = iorder;
            String method_name = JDFLASHSetting.Mothed.Order.Name;
            String order_state = "WAIT_SELLER_STOCK_OUT";
            String optional_fields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price," +
                                        "order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time," +
                                        "order_end_time,consignee_info,item_info_list,coupon_detail_list,pin,return_order,payment_confirm_time";
            String Json = "{" +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_id\":\"" + iorder.deal_code + "\"," +
                                "\"order_state\":\"" + order_state + "\"" +
                          "}";

            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;
            JDInfObj.invokeApi(url, ref strfirst, true);
            JObject etemp = (JObject)JObject.Parse(strfirst)["order_get_response"];
            if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
            {
                JObject temp = (JObject)etemp["order"];
                // The orderInfo check runs on its string form; an empty value skips all parsing
                // and leaves the order unchanged.
                if (Tools.Instance.Analysis(temp["orderInfo"].ToString()) != string.Empty)
                {
                    JObject info = (JObject)temp["orderInfo"];
                    JObject consignee_info = (JObject)info["consignee_info"];
                    JArray item_info_list = (JArray)info["item_info_list"];
                    JArray coupon_detail_list = (JArray)info["coupon_detail_list"];
                    System.Text.StringBuilder strRemark = new System.Text.StringBuilder();
                    String pin = (string)info["pin"];
                    String vender_id = (string)info["vender_id"];
                    String deal_code = (string)info["order_id"];
                    string orderState = (string)info["order_state"];
                    String order_type = (string)info["pay_type"];
                    String delivery_type = (string)info["delivery_type"];
                    // Prices go through decimal.Parse on the raw strings using the current
                    // culture, so a missing or non-numeric value throws and aborts this order.
                    decimal order_total_price = decimal.Parse((string)info["order_total_price"]);
                    decimal order_payment = decimal.Parse((string)info["order_payment"]);
                    decimal order_seller_price = decimal.Parse((string)info["order_seller_price"]);
                    decimal freight_price = decimal.Parse((string)info["freight_price"]);
                    decimal seller_discount = decimal.Parse((string)info["seller_discount"]);
                    string order_state_remark = (string)info["order_state_remark"];
                    String invoice_info = (string)info["invoice_info"];
                    string invoTitle = "";
                    // The title comes from the first ';'-separated segment that holds the
                    // invoice-title label: the text after its first ASCII ':' if there is one,
                    // otherwise the segment with the label removed. Example: segment "label:ABC"
                    // gives "ABC". A null invoice_info throws at Contains.
                    if (invoice_info.Contains("发票抬头"))
                    {
                        String[] invelem = invoice_info.Split(';');
                        for (int k = 0; k < invelem.Length; k++)
                        {
                            if (invelem[k].Contains("发票抬头"))
                            {
                                String[] invelem1 = invelem[k].Split(':');
                                if (invelem1.Length > 1)
                                {
                                    invoTitle = invelem1[1];
                                }
                                else
                                {
                                    invoTitle = invelem[k].Replace("发票抬头", "");
                                }
                                break;
                            }
                        }
                    }
                    String order_remark = (string)info["order_remark"];
                    String order_start_time = (string)info["order_start_time"];
                    String order_end_time = (string)info["order_end_time"];
                    // Same reformatting as the order end times: a space is inserted after the part
                    // returned by SystemFunction.Left.
                    order_start_time = SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(SystemFunction.Left(order_start_time, 10), "");
                    String payment_confirm_time = (string)info["payment_confirm_time"];
                    payment_confirm_time = SystemFunction.Left(payment_confirm_time, 10) + " " + payment_confirm_time.Replace(SystemFunction.Left(payment_confirm_time, 10), "");



                    string province = (string)consignee_info["province"];
                    string city = string.Empty;
                    string district = string.Empty;
                    // For the four municipality names, the province is also used as the city and
                    // the reply's city becomes the district, so the address keeps three levels.
                    // Other provinces use city and county.
                    if (province.Contains("重庆") || province.Contains("天津") || province.Contains("北京") || province.Contains("上海"))
                    {
                        city = ((string)consignee_info["province"]);
                        district = ((string)consignee_info["city"]);
                    }
                    else
                    {
                        city = ((string)consignee_info["city"]);
                        district = ((string)consignee_info["county"]);
                    }
                    String consignee_name = ((string)consignee_info["fullname"]);
                    String consignee_tel = ((string)consignee_info["telephone"]);
                    String consignee_mobile = ((string)consignee_info["mobile"]);
                    String consignee_address = ((string)consignee_info["full_address"]);
                    bool isReturn = false;
                    // Example: a remark holding the first label, then ":123#x#", then the
                    // original-order label with ":45678901234567" gives rtnID "123" and rtnOLDID
                    // "45678901234", cut to its first 11 characters.
                    Match m = repairJava.Match(order_remark, 0);
                    if (m.Success)
                    {
                        isReturn = true;
                        order.rtnID = m.Groups[1].Value.Replace(":", "");
                        order.rtnOLDID = m.Groups[2].Value.Replace(":", "");
                        if (order.rtnOLDID.Length > 11)
                            order.rtnOLDID = order.rtnOLDID.Substring(0, 11);
                    }
                    if (!isReturn)
                    {
                        m = repairJava1.Match(order_remark, 0);
                        if (m.Success)
                        {
                            isReturn = true;
                            order.rtnID = m.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = m.Groups[2].Value.Replace(":", "");
                            if (order.rtnOLDID.Length > 11)
                                order.rtnOLDID = order.rtnOLDID.Substring(0, 11);
                        }
                    }
                    if (!isReturn)
                    {
                        m = repairJava3.Match(order_remark, 0);
                        if (m.Success)
                        {
                            isReturn = true;
                            order.rtnID = m.Groups[1].Value.Replace(":", "");
                            order.rtnOLDID = m.Groups[2].Value.Replace(":", "");
                            if (order.rtnOLDID.Length > 11)
                                order.rtnOLDID = order.rtnOLDID.Substring(0, 11);
                        }
                    }
                    DataTable rtnTable = new DataTable();

                    if (isReturn)
                    {
                        rtnTable = UMOrderBLL.Instance.GetOriginalOrderDetail(order.rtnOLDID);
                    }
                    List<JDFLASHSetting.coupon> couponList = new List<JDFLASHSetting.coupon>();


                    // Coupons with an empty order_id are ignored; the rest are matched to items by
                    // sku_id below.
                    for (int i = 0; i < coupon_detail_list.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(Tools.Instance.Analysis((string)coupon_detail_list[i]["order_id"])))
                        {
                            couponList.Add(new JDFLASHSetting.coupon(
                                            Tools.Instance.Analysis((string)coupon_detail_list[i]["order_id"]),
                                            Tools.Instance.Analysis((string)coupon_detail_list[i]["sku_id"]),
                                            Tools.Instance.Analysis((string)coupon_detail_list[i]["coupon_type"]),
                                            decimal.Parse(Tools.Instance.Analysis((string)coupon_detail_list[i]["coupon_price"]))));
                        }

                    }
                    decimal item_price = 0;
                    decimal all_copurPrice = 0;



                    // For each item: resolve the local SKU (outer_sku_id, else GetSkun), take the
                    // first unused coupon with the same sku_id, and add an OrderItem. A missing
                    // SKU sets a SKUERROR error but the loop continues, so a later missing SKU
                    // replaces the message with its own id.
                    for (int i = 0; i < item_info_list.Count; i++)
                    {
                        String sku_id = Tools.Instance.Analysis((string)item_info_list[i]["sku_id"]);
                        String ware_id = Tools.Instance.Analysis((string)item_info_list[i]["ware_id"]);
                        decimal item_price_temp = decimal.Parse(Tools.Instance.Analysis((string)item_info_list[i]["jd_price"]));
                        String sku_name = Tools.Instance.Analysis((string)item_info_list[i]["sku_name"]);
                        string product_no = Tools.Instance.Analysis((string)item_info_list[i]["product_no"]);
                        int gift_point = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["gift_point"]));
                        string sku = Tools.Instance.Analysis((string)item_info_list[i]["outer_sku_id"]);
                        if (string.IsNullOrEmpty(sku))
                        {
                            sku = GetSkun(sku_name, sku_id);
                        }
                        int item_total = int.Parse(Tools.Instance.Analysis((string)item_info_list[i]["item_total"]));


                        decimal item_jdcoupPrice = 0;

                        decimal copurPrice = 0;
                        // Each coupon is used at most once, and each item takes at most one
                        // coupon: the first unused one with a matching sku_id.
                        for (int j = 0; j < couponList.Count; j++)
                        {
                            if (couponList[j].IsUsed)
                                continue;
                            if (couponList[j].SkuID == sku_id)
                            {
                                copurPrice = couponList[j].Price;
                                couponList[j].IsUsed = true;
                                break;
                            }
                        }
                        // The whole coupon goes into all_copurPrice before it is spread over the
                        // quantity. Example: a coupon of 30 on 3 units with jd_price 100 gives 10
                        // off per unit and a unit price of 90, while all_copurPrice grows by 30.
                        // An item_total of 0 throws DivideByZeroException.
                        all_copurPrice += copurPrice;

                        copurPrice = copurPrice / item_total;



                        if (string.IsNullOrEmpty(sku))
                        {
                            order.genOrderError = "SKUERROR 辨别不到京东商品ID,ID " + sku_id;

                        }
                        else
                        {

                            // Exchange lines are priced by GetExchangePrice for the original
                            // order, deal code, SKU and quantity. A zero price is an error unless
                            // isrtn comes back true, in which case the line is added at zero.
                            // Every added line adds price × quantity to order_total_price;
                            // example: price 50 on 2 units adds 100.
                            if (isReturn)
                            {
                                bool isrtn = false;
                                decimal price = UMOrderBLL.Instance.GetExchangePrice(
                                                                        order.rtnOLDID,
                                                                        order.deal_code,
                                                                        sku, item_total, ref isrtn);
                                if (price == decimal.Zero)
                                {
                                    if (!isrtn)
                                    {
                                        order.genOrderError = string.Format("退换货订单,SKUERROR 辨别不到京东商品ID价格,ID " + sku_id + "</br>原订单号:{0}",
                                                                                                                order.rtnOLDID);
                                    }
                                    else
                                    {
                                        order.item_list.Add(new OrderItem(sku, item_jdcoupPrice, price, item_total, sku_name, ware_id));
                                        order_total_price += price * (decimal)(item_total);
                                    }
                                }
                                else
                                {
                                    order.item_list.Add(new OrderItem(sku, item_jdcoupPrice, price, item_total, sku_name, ware_id));
                                    order_total_price += price * (decimal)(item_total);
                                }
                            }
                            else
                            {
                                // Normal lines carry jd_price minus the per-unit coupon share, and
                                // item_jdcoupPrice stays 0 for every line.
                                order.item_list.Add(new OrderItem(sku, item_jdcoupPrice, item_price_temp - copurPrice, item_total, sku_name, ware_id));
                            }

                        }
                        // The remark lists per-unit coupon shares per item, while the summary line
                        // below shows the full coupon total.
                        strRemark.AppendLine("</br> 商品名称 " + sku_name
                                                 + "</br> 商品价格 " + item_price_temp
                                                  + "</br> 优惠金额 " + copurPrice
                                                 + "</br> 商品数量 " + item_total);

                    }
                    strRemark.AppendLine("</br> 商品总金额： " + order_total_price + "</br> 运费：" + freight_price + "</br> 优惠：" + all_copurPrice
                                         + "</br> 订单支付金额：" + order_payment);
                    strRemark.AppendLine("</br> 收货地址：" + consignee_address);
                    strRemark.AppendLine("</br> 发票：" + invoice_info);

                    // These fields are set only when the order was found, so an unchanged Order
                    // keeps whatever the caller had put on it.
                    order.deal_code = deal_code;
                    order.create_time = order_start_time;
                    order.pay_time = payment_confirm_time;
                    order.buyerRemark = "京东订单备注: " + order_remark + " 支付方式：" + order_type;
                    order.MallOrderStatus = order_state_remark;
                    order.invoice_info = invoice_info;
                    order.invo_title = invoTitle;
                    // Buyer id: a pin that parses as a long gets a "JD" prefix before the
                    // mail-style suffix, other pins are used as they are, and an empty pin gets a
                    // fixed shop account.
                    if (!string.IsNullOrEmpty(pin))
                    {
                        bool isnumber1 = false;
                        long tempnumber1 = 0;
                        isnumber1 = long.TryParse(pin, out tempnumber1);
                        if (!isnumber1)
                            order.buyer_uin = pin + "@buyers.example";
                        else
                            order.buyer_uin = "JD" + pin + "@buyers.example";
                    }
                    else
                    {
                        order.buyer_uin = "JDFLASH@shop.example";
                    }
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.buyer_name = consignee_name;
                    order.receive_name = consignee_name;
                    order.receive_tel = consignee_tel;
                    order.receive_mobile = consignee_mobile;
                    // Freight is always 0 and the postcode a fixed six-zero value, whatever the
                    // reply holds; freight_price appears only in the remark.
                    order.freight = (decimal)0;
                    order.city = city;
                    order.district = district;
                    order.province = province;
                    order.receive_addr = consignee_address;
                    order.receive_postcode = "000000";
                    order.Remark = strRemark.ToString();
                    // Exchange orders (rtnID set) use the accumulated order_total_price as
                    // totalCash. Otherwise cuponfee is total minus seller_discount minus all
                    // coupons, and totalCash takes seller_discount. Example: total 300,
                    // seller_discount 20 and coupons 30 give cuponfee 250 and totalCash 20.
                    if (!string.IsNullOrEmpty(order.rtnID))
                    {
                        order.totalCash = order_total_price;
                    }
                    else
                    {
                        order.cuponfee = order_total_price - seller_discount - all_copurPrice;
                        order.totalCash = seller_discount;
                    }

                    #region 支付类型判断
                    // Cash-on-delivery is detected from the pay type text. Such orders get IsCod,
                    // which importOrder turns into the ORCOD property, and a pay_time of now. For
                    // other orders whose delivery_type is not "1", cuponfee is overwritten with
                    // order_total_price.
                    if (order_type.Contains("货到付款"))
                    {
                        order.IsCod = true;
                        order.dealPayTypeDesc = "货到付款";
                        order.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        if (delivery_type != "1")
                        {
                            order.cuponfee = order_total_price;
                        }
                    }
                    #endregion
                }
            }
            return order;
        }

        /// <summary>
        /// Reads only the current state and state remark of an order into order_stat and
        /// order_stat_mark. The order_state filter is empty, so an order in any state is returned.
        /// </summary>
        public Order DownloadNewOrderII_stat(Order iorder)
        {
            Order order = iorder;
            String method_name = JDFLASHSetting.Mothed.Order.Name;
            String optional_fields = "order_id,vender_id,pay_type,order_total_price,freight_price,seller_discount,order_seller_price," +
                                        "order_payment,delivery_type,order_state,order_state_remark,invoice_info,order_remark,order_start_time," +
                                        "order_end_time,consignee_info,item_info_list,coupon_detail_list,";
            String Json = "{" +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_id\":\"" + iorder.deal_code + "\"," +
                                "\"order_state\":\"\"" +
                          "}";

            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;
            JDInfObj.invokeApi(url, ref strfirst, true);
            JObject etemp = (JObject)JObject.Parse(strfirst)["order_get_response"];
            if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
            {
                JObject temp = (JObject)etemp["order"];
                if (Tools.Instance.Analysis(temp["orderInfo"].ToString()) != string.Empty)
                {
                    JObject info = (JObject)temp["orderInfo"];
                    System.Text.StringBuilder strRemark = new System.Text.StringBuilder();
                    String vender_id = (string)info["vender_id"];
                    String deal_code = (string)info["order_id"];
                    string orderState = (string)info["order_state"];
                    string order_state_remark = (string)info["order_state_remark"];
                    String order_start_time = (string)info["order_start_time"];
                    order_start_time = SystemFunction.Left(order_start_time, 10) + " " + order_start_time.Replace(SystemFunction.Left(order_start_time, 10), "");
                    order.order_stat = orderState;
                    order.order_stat_mark = order_state_remark;
                }
            }
            return order;
        }

        /// <summary>
        /// Starts a fresh Order for the deal code, fetches print data for the ship area, and lets
        /// DownloadNewOrderII fill in the rest. On an error reply the error is mailed and
        /// genOrderError is set to a "may be locked" note without SKUERROR, so importOrder only
        /// logs it.
        /// </summary>
        public Order DownLoadOrderDetail(string dealcode)
        {
            Order iorder = new Order();
            String order_id = dealcode;
            iorder.deal_code = dealcode;
            string strfirst = "";
            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            String method_name = "360buy.order.print.data.get";
            String Json = "{\"order_id\":\"" + order_id + "\"}";
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            JDInfObj.invokeApi(url, ref strfirst, true);
            if (!strfirst.Contains("error_response"))
            {
                JObject etemp = (JObject)JObject.Parse(strfirst)["order_printdata_response"]["order_printdata"];
                // The ship area is cky2_name with the "LBP-" text and any double quotes removed.
                string shiparea = etemp["cky2_name"].ToString().Replace("LBP-", "").Replace("\"", "");
                iorder.shiparea = shiparea;
                iorder = DownloadNewOrderII(iorder);
            }
            else
            {
                SendMail(strfirst);
                iorder.genOrderError = "订单可能被锁定";
            }
            return iorder;
        }


        /// <summary>
        /// Collects only the deal codes of orders waiting to ship, 100 per page. Unlike
        /// DownLoadSearchOrdersII, it reads order_total again on each later page, so total_num and
        /// the loop bound follow the latest reply. A page without order_search_response stops the
        /// loop.
        /// </summary>
        public System.Collections.Generic.List<string> DownLoadOrdersList()
        {
            List<String> list = new List<string>();
            String method_name = JDFLASHSetting.Mothed.OrderList.Name;
            String optional_fields = "vender_id,order_id,pay_type,order_start_time";
            String order_state = "WAIT_SELLER_STOCK_OUT";           //订单状态
            String page = "1";                                      //页码
            String page_size = "100";                               //每页订单数
            String Json = "{" +
                            "\"end_date\":\"\"," +
                            "\"optional_fields\":\"" + optional_fields + "\"," +
                            "\"order_state\":\"" + order_state + "\"," +
                            "\"page\":\"" + page + "\"," +
                            "\"page_size\":\"" + page_size + "\"," +
                            "\"start_date\":\"\"" +
                          "}";
            JDFLASHAPI JDInfObj = new JDFLASHAPI();
            string url = JDInfObj.GetUrlApi2(method_name, Json);
            string strfirst = String.Empty;

            JDInfObj.invokeApi(url, ref strfirst, true);
            int total_num = 1;

            if (!strfirst.Contains("error_response"))
            {
                JObject etemp = (JObject)JObject.Parse(strfirst)["order_search_response"];
                if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
                {
                    JObject temp = (JObject)etemp["order_search"];
                    if (Tools.Instance.Analysis(temp["order_total"].ToString()) != string.Empty
                        && temp["order_total"].ToString() != "0")
                    {
                        // Example: order_total 250 gives 250 / 100 + 1 = 3, so pages 2 and 3 are
                        // fetched.
                        total_num = int.Parse(Tools.Instance.Analysis(temp["order_total"].ToString())) / 100 + 1;
                        JArray jarry = (JArray)temp["order_info_list"];
                        for (int i = 0; i < jarry.Count; i++)
                        {
                            String dealCode = Tools.Instance.Analysis((string)jarry[i]["order_id"]);
                            list.Add(dealCode);
                        }
                    }
                }
            }
            else
            {
                SendMail(strfirst);
            }
            if (total_num > 1)
            {
                for (int i = 2; i <= total_num; i++)
                {
                    method_name = JDFLASHSetting.Mothed.OrderList.Name;
                    page = i.ToString();
                    Json = "{" +
                                "\"end_date\":\"\"," +
                                "\"optional_fields\":\"" + optional_fields + "\"," +
                                "\"order_state\":\"" + order_state + "\"," +
                                "\"page\":\"" + page + "\"," +
                                "\"page_size\":\"" + page_size + "\"," +
                                 "\"start_date\":\"\"" +
                          "}";

                    url = JDInfObj.GetUrlApi2(method_name, Json);
                    JDInfObj.invokeApi(url, ref strfirst, true);
                    if (!strfirst.Contains("error_response"))
                    {
                        JObject etemp = (JObject)JObject.Parse(strfirst)["order_search_response"];
                        if (etemp == null)
                        {
                            break;
                        }
                        if (Tools.Instance.Analysis(etemp["code"].ToString()) == "0")
                        {
                            JObject temp = (JObject)etemp["order_search"];
                            if (Tools.Instance.Analysis(temp["order_total"].ToString()) != string.Empty
                            && temp["order_total"].ToString() != "0")
                            {
                                total_num = int.Parse(Tools.Instance.Analysis(temp["order_total"].ToString())) / 100 + 1;
                                JArray jarry = (JArray)temp["order_info_list"];

                                for (int j = 0; j < jarry.Count; j++)
                                {
                                    String dealCode = Tools.Instance.Analysis((string)jarry[j]["order_id"]);
                                    list.Add(dealCode);
                                }
                            }
                        }
                    }
                    else
                    {
                        SendMail(strfirst);
                    }
                }
            }

            return list;

        }

        /// <summary>
        /// Turns a millisecond Unix timestamp string into local time. Appending "0000" multiplies
        /// by 10,000, which turns milliseconds into 100-nanosecond ticks, and the ticks are added
        /// to the epoch converted to local time. Example: "1479047596000" becomes 14790475960000000
        /// ticks, or 1,479,047,596 seconds. Text that is not numeric throws FormatException.
        /// </summary>
        DateTime ConvertStringToDateTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime); return dtStart.Add(toNow);
        }

        /// <summary>
        /// Reports a JSON error reply: the zh_desc text of error_response is logged with "F" and
        /// mailed to the UNION_MALL_ID roles. The input must parse as JSON with a top-level
        /// error_response object, or this throws.
        /// </summary>
        void SendMail(string outputJson)
        {
            JObject obj = (JObject)JObject.Parse(outputJson)["error_response"];
            Log("JDFLASH下载订单出错:" + Tools.Instance.Analysis((string)obj["zh_desc"]), "F");
            System.Text.StringBuilder errMail = new System.Text.StringBuilder();
            errMail.AppendLine("<span>JDFLASH下载订单出错:" + Tools.Instance.Analysis((string)obj["zh_desc"]));
            errMail.AppendLine("</span>");
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID, "F"),
                                   Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID, "T"),
                                   Tools.Instance.GetEmailRole(JDFLASHSetting.UNION_MALL_ID, "C"), "JDFLASH拉单出错", errMail.ToString());
        }

        /// <summary>
        /// Wraps SystemFunction.SendMail and swallows any exception, so a mail failure never stops
        /// the return or purchase downloads that call it.
        /// </summary>
        void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {

            try
            {
                SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch { }
        }

        /// <summary>
        /// Two alternatives, each capturing the first eight-digit run after its name prefix; in a
        /// match only one of the two groups is filled.
        /// </summary>
        System.Text.RegularExpressions.Regex skunPattern = new System.Text.RegularExpressions.Regex("Selbevo/.+?(\\d{8})|佐丹奴.+?(\\d{8})");
        /// <summary>
        /// Resolves a local material id for an item. It tries the item id under UNION_MALL_ID
        /// first. If that finds nothing, it extracts an eight-digit style code from the name,
        /// appends "001", asks JDFLASHProduct.saveJDIDByStyle to record ids for that style, and
        /// looks the item up again under UNION_MALL_ID_Fater.
        /// </summary>
        string GetSkun(string itemName, string itemID)
        {
            string sku = string.Empty;
            string fixString = string.Empty;
            string itemColor = "99";
            string materialId = string.Empty;
            materialId = UMOrderBLL.Instance.GetSkunBySite(itemID, JDFLASHSetting.UNION_MALL_ID);
            if (string.IsNullOrEmpty(materialId))
            {
                Match m = skunPattern.Match(itemName);
                if (m.Success)
                {
                    // Example: a name with either prefix followed by 12345678 gives style
                    // 12345678001. With no match, sku stays empty and saveJDIDByStyle is still
                    // called with an empty string.
                    sku = m.Groups[1].Value == "" ? m.Groups[2].Value : m.Groups[1].Value;
                    if (!string.IsNullOrEmpty(sku))
                    {
                        sku += "001";

                    }
                }
                JDFLASHProduct jdp = new JDFLASHProduct();
                jdp.saveJDIDByStyle(sku);
                materialId = UMOrderBLL.Instance.GetSkunBySite(itemID, JDFLASHSetting.UNION_MALL_ID_Fater);

            }
            // An empty result makes DownloadNewOrderII flag the item with SKUERROR.
            return materialId;
        }

    }
}
