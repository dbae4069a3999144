/*
 * Brings mall orders and after-sale refunds into the local order system and ships orders back out.
 * Download fetches order ids and hands each deal code to DownLoadOrderDetail. That method fills an
 * Order through GetOrderDetail_New and saves it through the lazily created OrderController only
 * when no local id exists yet. RefundOrderMark runs next: it pulls any missing order, then saves
 * each refund and sends mail when that save returns 1. Completed ships through the same controller
 * unless the order is a return or exchange. PosAdjustOrder pushes the items of a P-status order to
 * the POS service by hand.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.PDD
{
    public class PDDOrder : Handler,ISyncOrder  
    {
        /// <summary>
        /// Backing field for MyController. It is created on first use and reused for this handler's
        /// later calls.
        /// </summary>
        private OrderController myController;

        /// <summary>
        /// Stops early for return or exchange orders, then asks the controller to ship. On failure,
        /// error text containing 重复发货 or 已经发货 is logged with level F. Any other failure is logged
        /// with level R and a message saying a resend is tried.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log(PDDSetting.UNION_MALL_ID + "发货程序开始:" + OrderID);
            bool IsSuccess = false;
            string resulterrinfo = string.Empty;

            string PropertyReturn = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string PropertyRorder = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
            // A non-empty RETUN or RORDR property marks a return or exchange order, and such an
            // order leaves here without any shipping call.
            if (!string.IsNullOrEmpty(PropertyReturn) || !string.IsNullOrEmpty(PropertyRorder))
            {
                Log("退换货单不执行发货:" + PropertyReturn + PropertyRorder);
                return;
            }

            // resulterrinfo is passed by ref so SendGood can hand back its error text, which the
            // failure branch below inspects.
            IsSuccess = MyController.SendGood(OrderID, ref resulterrinfo);

            if (IsSuccess)
            {
                Log(PDDSetting.UNION_MALL_ID + "Order Completed(" + OrderID + ")执行成功!");
            }
            else
            {
                if (resulterrinfo.Contains("重复发货") || resulterrinfo.Contains("已经发货"))
                {
                    Log(PDDSetting.UNION_MALL_ID + "发货出错(" + OrderID + ") 错误信息：" + resulterrinfo, "F");
                }
                else
                {
                    Log(PDDSetting.UNION_MALL_ID + "发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + resulterrinfo, "R");
                }
            }

            Log(PDDSetting.UNION_MALL_ID + "发货程序结束:" + OrderID);
        }

        /// <summary>
        /// Runs two independent stages in separate try blocks. A failure while fetching the order
        /// list is logged and mailed, and the refund stage still runs afterwards.
        /// </summary>
        public void Download()
        {
            Log(PDDSetting.UNION_MALL_NAME + "拉单程序开始");
            try
            {
                //拉单
                List<Order> ListOrder = PDDAPI.Instance.GetOrdersID("1");
                Log(PDDSetting.UNION_MALL_NAME + "拉单共:" + ListOrder.Count.ToString());
                for (int i = 0; i < ListOrder.Count; i++)
                {
                    // DownLoadOrderDetail catches its own exceptions, so one bad order doesn't
                    // stop this loop.
                    DownLoadOrderDetail(ListOrder[i].deal_code);
                }
            }
            catch (Exception ex)
            {
                Log(PDDSetting.UNION_MALL_NAME + "拉单出错.错误信息：" + ex.ToString(), "F");
                Tools.Instance.ErrSendMail(new Response("", PDDSetting.UNION_MALL_ID + "拉单出错", "", "", ex.ToString(), "", PDDSetting.UNION_MALL_ID + "拉单出错", true), "ORDER");
            }
            //拉退款单
            Log(PDDSetting.UNION_MALL_NAME + "拉退款单开始");
            try
            {
                  // RefundOrderMark may itself call DownLoadOrderDetail for refunds whose order
                  // has no local id yet.
                  RefundOrderMark();
            }
            catch (Exception ex)
            {
                Log(PDDSetting.UNION_MALL_NAME + "拉退款单出错.错误信息：" + ex.ToString(), "F");
                Tools.Instance.ErrSendMail(new Response("", PDDSetting.UNION_MALL_ID + "拉退款单出错", "", "", ex.ToString(), "", PDDSetting.UNION_MALL_ID + "拉退款单出错", true), "ORDER");
            }
            Log(PDDSetting.UNION_MALL_NAME + "拉单程序结束");
        }

        /// <summary>
        /// Starts from an Order holding only the deal code and lets GetOrderDetail_New fill it. If
        /// genOrderError is set, the order is mailed and not saved. An empty item list is only
        /// logged. Otherwise the order is saved once under a newly generated id.
        /// </summary>
        public void DownLoadOrderDetail(string tid)
        {
            Order updata = new Order();
            updata.deal_code = tid;
            // This runs inside the try below, so an exception while fetching or parsing details
            // only skips this order.
            try
            {
                GetOrderDetail_New(ref updata);

                // GetOrderDetail_New sets genOrderError either from the API error message or to
                // "coupon err" when the totals disagree.
                if (!string.IsNullOrEmpty(updata.genOrderError))
                {
                    Tools.Instance.ErrSendMail(new Response("", PDDSetting.UNION_MALL_ID + "拉单出错 订单号:" + tid, "", "", updata.genOrderError, tid, PDDSetting.UNION_MALL_ID + "拉单出错 订单号:" + tid, true), "ORDER");
                }
                else
                {
                    // Inside this else, genOrderError is always empty, so this branch depends only
                    // on item_list.Count being above zero.
                    if (string.IsNullOrEmpty(updata.genOrderError) && updata.item_list.Count > 0)
                    {
                        //单已经存在不处理
                        string GenID = OrderManager.Instance.GetGenedOrderID(PDDSetting.UNION_MALL_ID, updata.deal_code);
                        // Only a deal code with no generated id is saved, so a code seen again on
                        // a later run takes the else branch.
                        if (string.IsNullOrEmpty(GenID))
                        {
                            //生成订单
                            GenID = OrderManager.Instance.GenNewUnionMallOrderID();
                            Log(PDDSetting.UNION_MALL_ID + "拉单开始:" + GenID + ":" + updata.deal_code);
                            MyController.SaveOrder(updata, GenID, PDDSetting.UNION_MALL_ID);

                            // CODPM is stored only for a non-zero CodPrice, and PTYPE only for a
                            // non-empty pay_type.
                            if (updata.CodPrice != 0)
                            {
                                OrderManager.Instance.SaveOrderPropertye(GenID, "CODPM", updata.CodPrice.ToString());
                            }

                            if (!string.IsNullOrEmpty(updata.pay_type))
                            {
                                OrderManager.Instance.SaveOrderPropertye(GenID, "PTYPE", updata.pay_type);
                            }

                            Log(PDDSetting.UNION_MALL_ID + "拉单完成:" + GenID + ":" + updata.deal_code);
                        }
                        else
                        {
                            // For an order that already exists, the deal code is added to the
                            // static OrderController.SucceedOrderList. A positive cuponfee_nocalc
                            // is also written to the process log and stored as DISNT on the
                            // existing id.
                            OrderController.SucceedOrderList.Add(updata.deal_code);
                            if (updata.cuponfee_nocalc > 0)
                            {
                                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", GenID, "订单使用优惠券金额:" + updata.cuponfee_nocalc.ToString(), "系统拉单", "Y");
                                OrderManager.Instance.SaveOrderPropertye(GenID, "DISNT", updata.cuponfee_nocalc.ToString());
                            }
                        }


                    }
                    else
                    {
                        // Reached only when the detail came back without error text but with no
                        // items.
                        Log(PDDSetting.UNION_MALL_ID + "调用API失败错误信息：" + updata.deal_code + ":" + updata.genOrderError, "F");
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, "F");
            }
        }

        //直接手动推送出货接口到pos  订单出货接口
        public void PosAdjustOrder(string order)
        {
            // Proceeds only when a header row exists and its status is exactly P. Otherwise the
            // else logs the upper-cased status, or an empty string when there is no header row.
            OrderDS.OrderHeaderDataTable mOrderHeader = OrderManager.Instance.GetDTOrderHeader(order);
            if (mOrderHeader.Count > 0 && mOrderHeader[0].Status == "P")
            {
                Log("订单开始出货:" + order);

                string site = "CID54";
                // storeid and username are fixed values passed to POSORDERS.
                string storeid = "801";
                string username = "system";

                POSSite.PosServiceClient posclient = new POSSite.PosServiceClient();

                // Single quotes in the order id are doubled before it is placed inside the quoted
                // stored-procedure argument. A null order gives an empty argument.
                DataTable dt = DBClient.GetDBData("unionmall_jingdong_GetPOSdetail '" + (order == null ? null : order.Replace("'", "''")) + "'", Tools.tiger13eshopconn).Tables[0];
                string tempdets = "";

                // The POS payload is the order id, a bar, then each row's skun repeated qty times,
                // separated by commas. For example, order A with rows (S1, qty 2) and (S2, qty 1)
                // gives A|S1,S1,S2,.
                tempdets += order + "|";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int q = int.Parse(dt.Rows[i]["qty"].ToString());

                    for (int j = 0; j < q; j++)
                    {
                        tempdets += dt.Rows[i]["skun"].ToString().Trim() + ",";
                    }
                }
                // Removes the last character, which is the trailing comma. With no rows, or only
                // zero quantities, it removes the bar instead, leaving just the order id.
                tempdets = tempdets.Substring(0, tempdets.Length - 1);

                try
                {
                    bool PosAdjOrderSuccess = false;
                    POSSite.Order posOrder = posclient.POSORDERS(tempdets, username, storeid);
                    if (posOrder != null)
                    {
                        // Success needs a non-null reply, an empty _PosErr and _Pos equal to 0.
                        // Only then is SLEND recorded and a CN/GIO log line written.
                        if (string.IsNullOrEmpty(posOrder._PosErr))
                        {
                            int poscode = 1;
                            poscode = posOrder._Pos;

                            if (poscode == 0)
                            {
                                posclient.InsertEsordiByKEY(order, "SLEND", "");

                                string Scorder = "PDD调整发货完成";
                                posclient.CN_insert_esordl("CN", "GIO", order, Scorder);
                                PosAdjOrderSuccess = true;


                                Debug.Print(order + "\n");
                                Log("订单出货完成:" + order);
                            }

                        }
                    }
                    // Any step that fails leaves PosAdjOrderSuccess false. The log then shows the
                    // POS error text, or a connection message when no reply came.
                    if (!PosAdjOrderSuccess)
                    {
                        Log(order + "出货失败:" + (posOrder == null ? "POS链接出错" : posOrder._PosErr), "F");
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions from the POS calls are logged with level F and not rethrown.
                    Log(order + "出货失败:" + ex.ToString(), "F");
                }


            }
            else
            {
                Log(order + "出货失败:EO订单状态异常:" + (mOrderHeader.Count > 0 ? mOrderHeader[0].Status.ToUpper() : ""), "F");
            }

        }

        /// <summary>
        /// Creates one OrderController per PDDOrder instance on first access. Completed and
        /// DownLoadOrderDetail share it.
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
        /// Fills the passed Order from order_info_get_response: receiver, payment and time fields,
        /// a normalised province, city and district, one OrderItem per item_list entry, and the
        /// freight, cash and coupon totals. An IsError response is only logged and mailed, and the
        /// order stays unfilled.
        /// </summary>
        public void GetOrderDetail_New(ref Order order)
        {

            Response res = PDDAPI.Instance.GetOrderDetail(order.deal_code);

            if (!res.IsError)
            {

                JObject htJson_item_detail = (JObject)JObject.Parse(res.JsonResponse)["order_info_get_response"];
                JObject OrderInfo = htJson_item_detail == null ? null : (JObject)htJson_item_detail["order_info"];

                // A successful call without order_info_get_response is still treated as a failure,
                // and res.ErrMsg is copied into genOrderError.
                if (htJson_item_detail == null)
                {
                    htJson_item_detail = (JObject)JObject.Parse(res.JsonResponse)["error_response"];
                    order.genOrderError = res.ErrMsg;
                }
                else
                {
                    order.buyer_name = Tools.Instance.Analysis(OrderInfo["receiver_name"].ToString());
                    // buyer_uin uses receiver_name when it contains an @. Otherwise it is
                    // receiver_phone with a fixed mail domain appended.
                    string mail = Tools.Instance.Analysis(OrderInfo["receiver_name"].ToString());
                    if (mail.Contains("@"))
                        order.buyer_uin = mail;
                    else
                        order.buyer_uin = Tools.Instance.Analysis(OrderInfo["receiver_phone"].ToString()) + "@selbevo.com.cn";

                    // The pay description, postcode, empty phone and empty invoice title are fixed
                    // values, not read from the reply.
                    order.dealPayTypeDesc = "工商银行银行转账";
                    order.pay_type = Tools.Instance.Analysis(OrderInfo["pay_type"].ToString());
                    order.create_time = Tools.Instance.Analysis(OrderInfo["created_time"].ToString());
                    order.pay_time = Tools.Instance.Analysis(OrderInfo["confirm_time"].ToString());
                    order.invo_title = string.Empty;
                    if (!string.IsNullOrEmpty(order.invo_title))
                    {
                        order.invoice_info = "发票抬头:" + order.invo_title + " 明细";
                    }
                    order.receive_mobile = Tools.Instance.Analysis(OrderInfo["receiver_phone"].ToString());

                    order.receive_name = Tools.Instance.Analysis(OrderInfo["receiver_name"].ToString());
                    order.receive_tel = string.Empty;


                    order.receive_postcode = "000000";
                    string mAddress = Tools.Instance.Analysis(OrderInfo["address"].ToString());
                    order.receive_addr = mAddress;
                    string mProvince = Tools.Instance.Analysis(OrderInfo["province"].ToString());
                    string mCity = Tools.Instance.Analysis(OrderInfo["city"].ToString());
                    string mDistrict = "";
                    try
                    {
                        // town is optional. A missing key makes ToString throw on null, and the
                        // empty catch turns that into an empty district.
                        mDistrict = Tools.Instance.Analysis(OrderInfo["town"].ToString()) == null ? "" : Tools.Instance.Analysis(OrderInfo["town"].ToString());
                    }
                    catch
                    {

                    }
                    DataTable dt = new DataTable();
                    // With a town, the three-level GetSuningCity lookup supplies province, city
                    // and district. Without one, only province and city are matched and district
                    // is cleared. The first returned row wins.
                    if (string.IsNullOrEmpty(mDistrict))
                    {
                        dt = Tools.Instance.GetSuningCity("CN", mProvince, mCity, "");
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            order.province = dt.Rows[0]["scpnam"].ToString();
                            order.city = dt.Rows[0]["sccnam"].ToString();
                            order.district = "";
                        }
                    }
                    else
                    {
                        dt = Tools.Instance.GetSuningCity("CN", mProvince, mCity, mDistrict);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            order.province = dt.Rows[0]["scpnam"].ToString();
                            order.city = dt.Rows[0]["sccnam"].ToString();
                            order.district = dt.Rows[0]["scdnam"].ToString();
                        }
                    }

                    // If the lookup gave no city, the raw province, city and town from the reply
                    // are used instead.
                    if (string.IsNullOrEmpty(order.city))
                    {
                        order.province = Tools.Instance.Analysis(OrderInfo["province"].ToString());
                        order.city = Tools.Instance.Analysis(OrderInfo["city"].ToString());
                        order.district = mDistrict;
                    }
                    // A city name containing 直辖 is replaced by the district, which is then
                    // emptied.
                    if (order.city.Contains("直辖"))
                    {
                        order.city = order.district;
                        order.district = "";
                    }
                    // Last resort is parsing the address text. Text before the first 市 is split on
                    // 省. For example, 广东省广州市天河区 gives province 广东 and city 广州市, while 北京市朝阳区 gives
                    // province XXX and city 北京市. With no 市 at all, both become XXX.
                    if (string.IsNullOrEmpty(order.city))
                    {
                        if (mAddress.Contains("市"))
                        {
                            string[] adds = mAddress.Split('市');
                            string[] city = adds[0].Split('省');
                            if (city.Length > 1)
                            {
                                order.province = city[0];
                                order.city = city[1] + "市";
                            }
                            else
                            {
                                order.province = "XXX";
                                order.city = city[0] + "市";
                            }
                        }
                        else
                        {
                            order.province = "XXX";
                            order.city = "XXX";
                        }
                    }
                    decimal changeTotal = 0;
                    decimal actTotalMYpro = 0;//优惠金额
                    decimal ydhStoreFreight = 0;//运费
                    decimal couponActivityFee = 0;//优惠券面额
                    decimal actTotalMYpro_noCalc = 0;//自主计算优惠营销金额
                    decimal ydhDiscFreightAmount = 0;//运费折扣
                    JArray Itemarrkeyyhd = (JArray)OrderInfo["item_list"];
                    for (int k = 0; k < Itemarrkeyyhd.Count; k++)
                    {
                        string skun = "";
                        try
                        {
                            skun = Itemarrkeyyhd[k]["outer_id"].ToString();
                        }
                        catch
                        {
                            skun = "";
                        }
                        // A 12-character outer_id is converted by ChangeBarcodeSkun. Any result
                        // that still isn't 15 characters, including the empty string left by a
                        // missing field, is mapped through GetGIOSkuByUnimallItem.
                        if (skun.Length == 12)
                        {
                            skun = Tools.Instance.ChangeBarcodeSkun(skun);
                        }
                        if (skun.Length != 15)
                        {
                            skun = UMProductBLL.Instance.GetGIOSkuByUnimallItem(skun, PDDSetting.UNION_MALL_ID);
                        }
                        decimal price = decimal.Parse(Itemarrkeyyhd[k]["goods_price"].ToString());
                        string proName = Itemarrkeyyhd[k]["goods_name"].ToString();
                        string shopSku = Itemarrkeyyhd[k]["sku_id"].ToString();
                        // goods_count may arrive as a decimal; decimal.ToInt32 converts it to
                        // an int.
                        int qty = decimal.ToInt32(decimal.Parse(Itemarrkeyyhd[k]["goods_count"].ToString()));
                        
                        // Items are added in reply order, one per item_list entry, with
                        // goods_price used as sent.
                        order.item_list.Add(new OrderItem(skun, 0, price, qty, proName, shopSku));


                    }
                    changeTotal = decimal.Parse(Tools.Instance.Analysis(OrderInfo["pay_amount"].ToString()));
                    actTotalMYpro = decimal.Parse(Tools.Instance.Analysis(OrderInfo["discount_amount"].ToString()));
                    ydhStoreFreight = decimal.Parse(Tools.Instance.Analysis(OrderInfo["postage"].ToString()));
                    decimal totalFee = decimal.Parse(Tools.Instance.Analysis(OrderInfo["goods_amount"].ToString()));
                    // totalDis is goods_amount minus pay_amount. For example, goods 100 and paid
                    // 85 give 15, which must equal discount_amount.
                    decimal totalDis = totalFee - changeTotal;
                    // seller_discount, capital_free_discount and platform_discount fall back to 0
                    // when Analysis returns null or an empty string.
                    if (string.IsNullOrEmpty(Tools.Instance.Analysis(OrderInfo["seller_discount"].ToString())))
                        couponActivityFee = 0;
                    else
                        couponActivityFee = decimal.Parse(Tools.Instance.Analysis(OrderInfo["seller_discount"].ToString()));
                    if (string.IsNullOrEmpty(Tools.Instance.Analysis(OrderInfo["capital_free_discount"].ToString())))
                        actTotalMYpro_noCalc = 0;
                    else
                        actTotalMYpro_noCalc = decimal.Parse(Tools.Instance.Analysis(OrderInfo["capital_free_discount"].ToString()));
                    if (string.IsNullOrEmpty(Tools.Instance.Analysis(OrderInfo["platform_discount"].ToString())))
                        ydhDiscFreightAmount = 0;
                    else
                        ydhDiscFreightAmount = decimal.Parse(Tools.Instance.Analysis(OrderInfo["platform_discount"].ToString()));
                    order.freight = ydhStoreFreight;
                    order.totalCash = changeTotal;
                    order.cuponfee = actTotalMYpro;
                    // A mismatch sets genOrderError to "coupon err", so DownLoadOrderDetail mails
                    // the order instead of saving it.
                    if (totalDis != actTotalMYpro)
                    {
                        order.genOrderError = "coupon err";
                    }

                }
            }
            else
            {
                // The error reply's JSON is appended to ErrMsg, and the response is tagged with
                // the order and a mail title before it is mailed.
                Log("订单详情接口Err。错误信息：" + res.JsonResponse, "F");
                res.ErrMsg += "|" + res.JsonResponse;
                res.ErrCode = "";
                res.Parameter = "GetOrderDetail_New|order:" + order.deal_code;
                res.IsError = true;
                res.MailTitle = PDDSetting.UNION_MALL_NAME + " 订单详情接口Err " + order.deal_code;
                if (res.IsError)
                {
                    Tools.Instance.ErrSendMail(res, PDDSetting.UNION_MALL_ID);
                }
            }
        }
        /// <summary>
        /// 退款订单处理
        /// </summary>
        public Response RefundOrderMark()
        {
            // resp goes by ref into GetRefundTradeList so the API call can fill it, and it is
            // returned to the caller.
            Response resp = new Response();
            Log(PDDSetting.UNION_MALL_ID + "拉退款订单开始:");

            List<pddRefundOrder> lstOrder = new List<pddRefundOrder>();
            lstOrder = PDDAPI.Instance.GetRefundTradeList("1",ref resp);
            Log(PDDSetting.UNION_MALL_ID+ "退款订单总数"+lstOrder.Count.ToString());
 
            foreach (pddRefundOrder data in lstOrder)
            {

                int RetryCnt = 1;//重试次数

                //判断订单是否处理
                Log(PDDSetting.UNION_MALL_ID + "拉第" + RetryCnt.ToString() + "张退款订单");
                string genOrderID = OrderManager.Instance.GetGenedOrderID(PDDSetting.UNION_MALL_ID, data.ordersn);
               
                // A refund whose order has no generated id triggers DownLoadOrderDetail first, so
                // the order can be saved before its refund row.
                if (string.IsNullOrEmpty(genOrderID))//订单还未处理，先拉单
                {
                    DownLoadOrderDetail(data.ordersn);
                };

                // The save result is parsed as an int, and only 1 sends the notice mail. A
                // non-numeric result throws out of this method and, through Download's catch, ends
                // the refund pass.
                int ret = int.Parse(UMOrderBLL.Instance.SaveRefundOrderByPDD(data.id, data.ordersn, data.orderamount,data.confirmtime,data.aftersalesStatus, data.aftersalesType, data.goodsid,data.createdtime,data.updatedtime,data.aftersalereason,data.skuid, data.outerid,data.refundamount, data.trackingnumber,data.receivername, data.receiverphone));
                if (ret == 1)
                {
                    // The mail body is HTML: each field line is followed by </br>, and the current
                    // user and machine names are appended inside one span. Sender, recipients and
                    // copy list come from GetEmailRole with F, T and C.
                    StringBuilder sbJingDongMail = new StringBuilder();
                    sbJingDongMail.AppendLine("<span>" + PDDSetting.UNION_MALL_ID + " 退款订单:"+ data.ordersn);
                    sbJingDongMail.AppendLine("</br>");
                    sbJingDongMail.AppendLine("售后编码: " + data.id );
                    sbJingDongMail.AppendLine("</br>");
                    sbJingDongMail.AppendLine("订单编号: " + data.ordersn);
                    sbJingDongMail.AppendLine("</br>");
                    sbJingDongMail.AppendLine("订单金额: " + data.orderamount);
                    sbJingDongMail.AppendLine("</br>");
                    sbJingDongMail.AppendLine("商品名称:" + data.outerid);
                    sbJingDongMail.AppendLine("</br>");
                    sbJingDongMail.AppendLine("售后原因: " + data.aftersalereason);
                    sbJingDongMail.AppendLine("</br>");

                    sbJingDongMail.AppendLine("操作人:" + System.Environment.UserName);
                    sbJingDongMail.AppendLine("</br>");
                    sbJingDongMail.AppendLine("操作机号:" + System.Environment.MachineName);
                    sbJingDongMail.AppendLine("</br>");
                    sbJingDongMail.AppendLine("</span>");
                    Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(PDDSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PDDSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PDDSetting.UNION_MALL_ID, "C"), (PDDSetting.UNION_MALL_ID + " 退款订单" + data.ordersn), sbJingDongMail.ToString());
                }

                RetryCnt++;
            }


            Log(PDDSetting.UNION_MALL_ID + "拉退款订单结束:");

            return resp;
        }

    }


    /// <summary>
    /// Plain field holder for one after-sale record. RefundOrderMark passes every field except
    /// goodsname to SaveRefundOrderByPDD.
    /// </summary>
    public class pddRefundOrder
    {

        public String id;//	：售后编码

        public String ordersn;//	：订单编号

        public decimal orderamount;//：订单金额

        public DateTime confirmtime;//	：售后单的确认时间
 
        public String aftersalesStatus;//	：售后单状态

        public String aftersalesType;//	：售后类型


        public String goodsid;//	：商品ID

        public DateTime createdtime;//	：售后单的创建时间

        public DateTime updatedtime;//	：售后单的最新更新时间

        public String aftersalereason;//	：售后原因


        public String skuid;//	：skuID

        public String outerid;//	：商家输入商品编码（outerGoodsId）


        public decimal refundamount;//	：退款金额

        public String trackingnumber;//	：物流订单号

        public String receivername;//	：收货人姓名

        public String receiverphone;//	：订单收货人移动电话

        public String goodsname;//	：商品名称

    }



}
