/*
 * Pulls Suning orders, turns each one's detail into a local Order, and sends later steps back to
 * the platform or the POS service. Download lists orders through SuNingOSAPI and passes each deal
 * code to DownLoadOrderDetail, which calls GetOrderDetail_New to fill in buyer, address and line
 * items. It then saves the order through OrderController and OrderManager unless the deal code
 * already maps to a local order ID. Completed and ReCompleted send shipment data back through
 * SendGoodsConfirm, PosAdjustOrder posts stock-out for adjustment rows, and RefundOrderMark stores
 * recent refund applications. MyController is created on first use and shared by these steps, and
 * most failures are logged or mailed instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Tiger.Common;
using UnionMallSync;
using UnionMallEntity;
using Tiger.EShop.BusinessLogic;
using UnionMallSync.SuNingOS;
using UnionMallBll;
using System.Windows.Forms;
using System.Xml.Serialization;
using UnionMallSync.POSSite;
using suning_api_sdk.BizResponse.CustomSelfmarketResponse;
using suning_api_sdk.BizResponse;


namespace UnionMallSync.SuNingOS
{
    public partial class SuNingOSOrder : Handler, ISyncOrder
    {
        private string itemskun;

        public void Cancel()
        {
            throw new System.NotImplementedException();
        }

        public void Cancel(string orderid)
        {
            throw new System.NotImplementedException();
        }

        public void ClearSendGood()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// 订单-标示完成（发货）
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("苏宁发货程序开始:" + OrderID);

            // OrderID is the local generated order ID; SendGoodsConfirm maps it to the platform
            // order and reports the shipment itself, logging or mailing its own failures.
            SendGoodsConfirm(OrderID);
            Log("苏宁发货程序结束:" + OrderID);

        }

        /// <summary>
        /// 订单-下载
        /// </summary>
        public void Download()
        {
            Log("苏宁拉单程序开始");
            // The list is requested with the argument "10", and only each entry's deal_code is
            // used below; the full detail is fetched again per order.
            List<Order> orderIds = SuNingOSAPI.Instance.GetSellOffOrdersII("10");
            Log("苏宁拉单共:" + orderIds.Count.ToString());
            for (int i = 0; i < orderIds.Count; i++)
            {
                // Each order is handled on its own and DownLoadOrderDetail catches its own
                // exceptions, including those from fetching the detail, so one bad order does not
                // stop the rest of the batch.
                DownLoadOrderDetail(orderIds[i].deal_code);
            }
            Log("苏宁拉单程序结束");
        }

        public void GotAPayment(string OrderID)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// 自动退款程序，拉退款申请单
        /// </summary>
        public void Refund()
        {
            // The Response returned by RefundOrderMark is dropped here, so callers of Refund see
            // only the log output and mails.
            RefundOrderMark();
        }

        public void SaveOrder()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// 增加对订单进行确认的过程
        /// </summary>
        /// <param name="OrderID"></param>
        public void VerifyOrder(string OrderID)
        {
            throw new System.NotImplementedException();
        }

        private OrderController myController;
        /// <summary>
        /// Built on first access and reused afterwards. SendGoodsConfirm reads the backing field
        /// myController directly, which works only because its first step goes through this getter
        /// and creates the instance.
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
        /// 下载某一个苏宁订单详细
        /// </summary>
        /// <param name="tid"></param>
        public void DownLoadOrderDetail(string tid)
        {
            // Only deal_code is set before the fetch; GetOrderDetail_New fills every other field
            // or sets genOrderError.
            Order order = new Order();
            order.deal_code = tid;
            try
            {
                //获得下载的订单明细
                GetOrderDetail_New(ref order);
                //判断是否出错
                if (!string.IsNullOrEmpty(order.genOrderError))
                {
                    //如果拉下来的单有错误信息，以邮件的方式通知
                    Tools.Instance.ErrSendMail(new Response("", SuNingOSSetting.UNION_MALL_ID + "拉单出错 订单号:" + tid, "", "", order.genOrderError, tid,
    SuNingOSSetting.UNION_MALL_ID + "拉单出错 订单号:" + tid, true), SuNingOSSetting.UNION_MALL_ID);
                }
                else
                {
                    //如果订单明细完全下载，没有出错，将转存订单到派工单表内
                    //判断订单是否已经下载，如果已经下载，则直接返回订单号
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        // Returns the local order ID already generated for this mall ID and deal
                        // code, or an empty value when the order has not been stored yet.
                        string orderID = OrderManager.Instance.GetGenedOrderID(SuNingOSSetting.UNION_MALL_ID, order.deal_code);
                        // This runs before the existence check, so an order that was stored
                        // earlier still gets its ITEMS property refreshed with the current
                        // comma-separated item IDs.
                        OrderManager.Instance.SaveOrderPropertye(orderID, "ITEMS", order.orderItemIds);

                        if (string.IsNullOrEmpty(orderID))
                        {
                            // A new local ID is generated only when no mapping exists, so
                            // downloading the same deal code twice does not create a second order.
                            orderID = OrderManager.Instance.GenNewUnionMallOrderID();

                            Log(SuNingOSSetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + order.deal_code);
                            
                            // Writes the mapped order under the new local ID and the mall ID; the
                            // properties below are attached to that ID afterwards.
                            MyController.SaveOrder(order, orderID, SuNingOSSetting.UNION_MALL_ID);


                            //记录COD
                            if (order.CodPrice != 0)
                            {
                                OrderManager.Instance.SaveOrderPropertye(orderID, "CODPM", order.CodPrice.ToString());
                            }

                            // ITEMS is saved again now that a real local ID exists; the earlier
                            // call ran before this ID was generated.
                            OrderManager.Instance.SaveOrderPropertye(orderID, "ITEMS", order.orderItemIds);


                            Log(SuNingOSSetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + order.deal_code);
                        }
                        else
                        {
                            // An order that was already downloaded is not saved again; its deal
                            // code is added to the shared static SucceedOrderList instead.
                            OrderController.SucceedOrderList.Add(order.deal_code);
                        }


                    }
                    else
                    { Log(SuNingOSSetting.UNION_MALL_ID + "调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F"); }
                }
            }
            catch (Exception ex)
            {
                // Any exception from fetching, mapping or saving is logged with flag "F" and ends
                // the work on this order only.
                Log(ex.Message, "F");
            }
        }


        /// <summary>
        /// 获得苏宁订单订单详情
        /// </summary>
        /// <param name="order"></param>
        public void GetOrderDetail_New(ref Order order)
        {
            // Up to five attempts are made. An attempt fails when the call throws, returns null or
            // returns respError. After each failure the loop busy-waits about 3 seconds while
            // calling Application.DoEvents, so five failures cost roughly 15 seconds before flag
            // reaches 5 and the loop exits.
            OrderGetResponse response = new OrderGetResponse();
            int flag = 0;
            bool br = false;
            while (!br && flag < 5)
            {
                try
                {
                    //交易类型
                    response = SuNingOSAPI.Instance.GetSaleOffOrder(order.deal_code);
                    if (response == null || response.respError != null)
                    {
                        DateTime endTime = System.DateTime.Now.AddSeconds(3);

                        while (endTime.Ticks > System.DateTime.Now.Ticks)
                        {
                            Application.DoEvents();
                        }

                        flag++;
                    }
                    else { br = true; }
                }
                catch (Exception ex)
                {
                    DateTime endTime = System.DateTime.Now.AddSeconds(3);

                    while (endTime.Ticks > System.DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }

                    flag++;
                }
            }


            // If the last attempt still failed, only genOrderError is set and item_list stays
            // empty. A null response or a respError without error_code gives the generic text;
            // otherwise the text is the error code followed by "|拉单错误".
            if (response == null || response.respError != null)
            {
                order.genOrderError = (response == null || response.respError.error_code == null) ? "获得订单明细错误" : response.respError.error_code + "|拉单错误";
                return;
            }


            //买家昵称补充邮箱
            order.buyer_name = response.customerName;

            // A userName containing "@" is used as buyer_uin as is; any other userName is replaced
            // by the mobile phone number joined to a fixed mail domain.
            string mail = response.userName;
            if (mail.Contains("@"))
                order.buyer_uin = mail;
            else order.buyer_uin = response.mobilePhone + "@selbevo.example";

            //支付类型固定为银行转账：
            order.dealPayTypeDesc = "工商银行银行转账";

            // The platform sale time is used as both the creation time and the payment time.
            order.create_time = response.saleTime;
            order.pay_time = response.saleTime;

            order.invo_title = string.IsNullOrEmpty(response.invoiceHead) ? "" : response.invoiceHead;

            // invoice_info is filled only when an invoice head came back, so orders without one
            // keep their default invoice_info.
            if (!string.IsNullOrEmpty(order.invo_title))
            {
                order.invoice_info = "发票抬头:" + order.invo_title + " 明细";
            }

            //收货人地址信息
            order.receive_mobile = response.mobilePhone;
            order.receive_name = string.IsNullOrEmpty(response.customerName) ? "" : response.customerName;
            order.receive_tel = string.IsNullOrEmpty(response.phoneNum) ? "" : response.phoneNum;
            // A missing zip code becomes "000000"; missing name and phone become empty strings
            // rather than null.
            order.receive_postcode = string.IsNullOrEmpty(response.zipCode) ? "000000" : response.zipCode;
            //邮编有"中华人民共和国"这几个字 市区县有空值的情况

            string address = response.address;
            order.receive_addr = address;

            string pName = response.provinceName;
            string cName = response.cityName;
            string dName = "";

            try
            {
                // A null districtName becomes an empty string, which selects the three-part city
                // lookup below.
                dName = response.districtName == null ? "" : response.districtName;
            }
            catch { }

            DataTable dt = new DataTable();

            // The city table lookup drops the district argument when there is none. Only the first
            // returned row is used, and its district column is read only in the four-part case;
            // the no-district case sets district to an empty string.
            if (string.IsNullOrEmpty(dName))
            {
                dt = Tools.Instance.GetSuningCity("CN", pName, cName, "");

                if (dt != null && dt.Rows.Count > 0)
                {
                    order.province = dt.Rows[0]["scpnam"].ToString();
                    order.city = dt.Rows[0]["sccnam"].ToString();
                    order.district = "";
                }
            }
            else
            {
                dt = Tools.Instance.GetSuningCity("CN", pName, cName,dName);

                if (dt != null && dt.Rows.Count > 0)
                {
                    order.province = dt.Rows[0]["scpnam"].ToString();
                    order.city = dt.Rows[0]["sccnam"].ToString();
                    order.district = dt.Rows[0]["scdnam"].ToString();
                }
            }

            // An empty city here means the lookup returned no row or an empty name, so the raw
            // platform names are trimmed and used. A null districtName makes Trim throw, which the
            // catch turns into an empty district.
            if (string.IsNullOrEmpty(order.city))
            {
                //如果没有找到城市对应关系 使用原始信息
                order.province = response.provinceName.Trim();
                order.city = response.cityName.Trim();
                try
                {
                    order.district = response.districtName.Trim();
                }
                catch (Exception)
                {
                    order.district = "";
                }
            }

            //处理没有对应省份的空值情况
            if (order.city.Contains("直辖"))
            {
                order.city = order.district;
                order.district = "";
            }


            // When the city is still empty, the raw address is cut instead. For example,
            // "江苏省南京市玄武区…" splits at the first "市" into "江苏省南京", then at "省" into province "江苏"
            // and city "南京市". "上海市浦东…" has no "省", so it gives province "XXX" and city "上海市". An
            // address without any "市" gives "XXX" for both.
            if (string.IsNullOrEmpty(order.city))
            {
                //到这里说明 还没有找到 比如 响水县 这样的 没有在苏宁里面对应的地区库表名
                //使用地址去切割 获得省市地市
                if (address.Contains("市"))
                {
                    string[] Address = address.Split(new char[] { '市' });
                    string[] province = Address[0].Split(new char[] { '省' });
                    if (province.Length > 1)
                    {
                        order.province = province[0];
                        order.city = province[1] + "市";
                    }
                    else
                    {
                        order.province = "XXX";
                        order.city = province[0] + "市";
                    }
                    
                }
                else
                {
                    order.province = "XXX";
                    order.city = "XXX";
                }
            }


            // paymentPostage is never changed below, so freight is 0 for every order read here.
            decimal paymentPostage = 0m;
            decimal paymentTotal = 0m;
            decimal couponFee = 0m;
            string spids = string.Empty;
            for (int j = 0; j < response.orderDetails.Count; j++)
            {
                string sku = "";
                // The supplier code is preferred as the SKU; when it is missing or empty, the
                // platform productCode is used instead.
                try { sku = response.orderDetails[j].supplierCmmdtyCode; }
                catch { sku = ""; }
                string mallitem = response.orderDetails[j].productCode;
                string line = response.orderDetails[j].orderItemId;

                if (string.IsNullOrEmpty(sku))
                {
                    sku = response.orderDetails[j].productCode;
                }


                //5组变15组
                if (sku.Length == 12)
                {
                    sku = Tools.Instance.ChangeBarcodeSkun(sku);
                }


                //5组换15组
                if (sku.Length != 15)
                {
                    sku = UnionMallBll.UMProductBLL.Instance.GetGIOSkuByUnimallItem(sku, SuNingOSSetting.UNION_MALL_ID);
                }

                //两次未查到 使用平台ID
                if (string.IsNullOrEmpty(sku))
                    sku = mallitem;

                //计算商品单价
                decimal price = decimal.Parse(response.orderDetails[j].totalAmount);
                string itemname = response.orderDetails[j].productName;
                int qty = int.Parse(decimal.Parse(response.orderDetails[j].saleQty).ToString("G0"));
                price = price / qty;
                order.item_list.Add(new OrderItem(sku, 0, price, qty, line, mallitem));

                // The order total is the sum of line totals before division, and coupon money is
                // summed separately and kept out of the price calculation.
                paymentTotal += decimal.Parse(response.orderDetails[j].totalAmount);
                couponFee += decimal.Parse(response.orderDetails[j].couponTotalMoney);
                // Item IDs are joined with a trailing comma. For example, lines A1 and A2 give
                // "A1,A2,", and this string is what DownLoadOrderDetail stores as ITEMS.
                spids += line + ",";
            }

            order.orderItemIds = spids;
            order.freight = paymentPostage;
            order.totalCash = paymentTotal;
            //优惠券金额
            order.cuponfee_nocalc = couponFee;
        }


        //扫描没有发货的订单
        public void ReCompleted(string order)
        {
            Log("扫描未发货订单结束");
            // Walks the same "10" order list as Download. It confirms shipment only for orders
            // that already have a local ID and whose local header status is "Y" in any letter
            // case. Orders with no local ID or no header row are skipped.
            List<Order> orders = SuNingOSAPI.Instance.GetSellOffOrdersII("10");

            foreach (Order o in orders)
            {
                string orderid = OrderManager.Instance.GetGenedOrderID(SuNingOSSetting.UNION_MALL_ID, o.deal_code);

                if (!string.IsNullOrEmpty(orderid))
                {
                    Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable ht = OrderManager.Instance.GetDTOrderHeader(orderid);

                    if (ht.Count > 0)
                    {
                        if (ht[0].Status.ToUpper() == "Y")
                        {
                            // Completed receives the local order ID, not the platform deal code.
                            Completed(orderid);
                            Log("订单:" + orderid);
                        }
                    }
                }
            }
            Log("扫描未发货订单结束");
        }

        /// <summary>
        /// 发货处理
        /// </summary>
        /// <param name="orderid"></param>
        private void SendGoodsConfirm(string orderid)
        {
            //对应外部订单号
            string extorderid = MyController.GetUnionMallOrderID(orderid);


            //快递公司
            string expName = "";
            // If the express company cannot be resolved, the shipment is not reported; the method
            // logs with flag "R" and returns before any platform call.
            try
            {
                expName = myController.GetShipCompanyName_SUNING(orderid, SuNingOSSetting.UNION_MALL_ID);
            }
            catch
            {
                Log("没有快递公司信息", "R");
                return;
            }


            string expNo = myController.GetExpressNo(orderid);


            // The platform call is keyed by the order item IDs of the local order together with
            // the tracking number, the company and the CREFE order property.
            string ord_item_ids = Tools.Instance.GetOrderItemIDs(orderid);

            string CREFE = UMOrderBLL.Instance.GetOrderProperty(orderid, "CREFE");

            Order order = new Order();
            order.deal_code = extorderid;

            try
            {
                //带补充的发货新方法
                Response response = SuNingOSAPI.Instance.sendSellOffOrder(ord_item_ids, expNo, expName, CREFE);


                if (!response.IsError)
                {
                    //如果调用方法成功


                    Log("标记发货成功");
                }
                else
                {
                    //失败时
                    if (response.ErrCode.Contains("订单已发货") || response.ErrCode.Contains("订单已关闭"))
                    {
                        Log("标记发货失败:" + orderid + "。" + response.ErrCode, "");
                    }
                    else
                    {
                        Log("标记发货失败:" + orderid, "F");


                        Tools.Instance.ErrSendMail(new Response("", "", "", response.ErrCode, response.ErrMsg, orderid, SuNingOSSetting.UNION_MALL_ID + " SendGoodsConfirm err", true), SuNingOSSetting.UNION_MALL_ID);
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions from the platform call are logged and mailed but not rethrown, so
                // Completed always reaches its end log.
                Log("标记发货失败:" + orderid, "F");

                Tools.Instance.ErrSendMail(new Response("", "", "", err.Message, err.Message, orderid, SuNingOSSetting.UNION_MALL_ID + " SendGoodsConfirm err", true), SuNingOSSetting.UNION_MALL_ID);
            }
        }

        /// <summary>
        /// 用于明细里面 有一个商品 数量等于0或者小于0的情况来调整出库
        /// </summary>
        public void PosAdjustOrder()
        {
            //苏宁的调整订单不能用Eshop的一级表，因为可能会发贰二个庚意的订单
            //导致一个订单的id重复，所有会相互覆盖所以用贰个临时表来处理
            DataTable dtAdjust = Tiger.Common.DBClient.GetDBData("unionmall_suning_getadjustorder", Tools.tiger13eshopconn).Tables[0];

            int count = dtAdjust.Rows.Count;

            foreach (DataRow dr in dtAdjust.Rows)
            {
                string newOrderID = dr["neworderid"].ToString();
                string busOrderID = dr["tradeid"].ToString();

                //下载订单数据到EO 用于核对数量
                Order order = new Order();
                order.deal_code = busOrderID;
                // An adjustment order's detail may hold a line of 0 pieces, which the detail
                // reading cannot price; that must not stop the posting below.
                try
                {
                    GetOrderDetail_New(ref order);
                }
                catch (Exception ex)
                {
                    Log(newOrderID + "核对数据下载失败:" + ex.Message);
                }

                // Stock-out is attempted only when the local header exists and its status is
                // exactly "P"; this check is case-sensitive. Any other status is logged with flag
                // "F", together with the upper-cased status or an empty text when there is no
                // header.
                Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable htb = OrderManager.Instance.GetDTOrderHeader(newOrderID);

                //判断订单的状态
                if (htb.Count > 0 && htb[0].Status == "P")
                {
                    Log("订单开始出货:" + newOrderID);
                    //当前机构CID06 仓位801
                    string loccode = "CID06";
                    string wh_no = "801";
                    string interface_staff = "system";

                    //立卖POS出货
                    UnionMallSync.POSSite.PosServiceClient POSClient = new UnionMallSync.POSSite.PosServiceClient();

                    // Single quotes in the order ID are doubled before being placed in the stored
                    // procedure call text.
                    DataTable dt = Tiger.Common.DBClient.GetDBData("unionmall_jingdong_GetPOSdetail '" + newOrderID.Replace("'", "''") + "'", Tools.tiger13eshopconn).Tables[0];

                    // Builds "orderID|sku,sku,…" with each SKU repeated once per unit. For
                    // example, order N1 with rows (S1, 2) and (S2, 1) gives "N1|S1,S1,S2". With no
                    // rows, the Substring only removes the "|" and leaves "N1".
                    string skunqty = "";
                    skunqty += newOrderID + "|";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        int qty = int.Parse(dt.Rows[i]["qty"].ToString());
                        for (int j = 0; j < qty; j++)
                        {
                            skunqty += dt.Rows[i]["skun"].ToString().Trim() + ",";
                        }
                    }
                    skunqty = skunqty.Substring(0, skunqty.Length - 1);


                    try
                    {

                        bool IFOK = false;
                        // Warehouse "801" and operator "system" are passed with the SKU string,
                        // and the result decides whether the local records are updated.
                        UnionMallSync.POSSite.Order posOrder = POSClient.POSORDERS(skunqty, "system", wh_no);


                        if (posOrder != null)
                        {
                            if (string.IsNullOrEmpty(posOrder._PosErr))
                            {
                                int posResult = 1;
                                posResult = posOrder._Pos;
                                // Success needs both an empty _PosErr and _Pos equal to 0; any
                                // other value leaves IFOK false and skips the updates below.
                                if (posResult == 0)
                                {
                                    //正式删除
                                    POSClient.InsertEsordiByKEY(newOrderID, "SLEND", "");

                                    //insert_esordl
                                    string Content = "苏宁调整发货完成";

                                    POSClient.CN_insert_esordl("CN", "GIO", newOrderID, Content);
                                    IFOK = true;

                                    System.Diagnostics.Debug.Print(newOrderID + "\n");


                                    // Marks the adjustment row as done by changing stat from 'N'
                                    // to 'Y' for this order and trade pair; both IDs have their
                                    // quotes doubled because they are placed in the SQL text.
                                    string strdel = string.Format(@"update  tmp_suningadjust SET stat='Y' WHERE neworderid='{0}' and stat='N' and tradeid='{1}'", newOrderID.Replace("'", "''"),  busOrderID.Replace("'", "''"));
                                    Tiger.Common.DBClient.GetDBData(strdel, Tools.tiger13eshopconn);

                                    Log("订单出货完成:" + newOrderID);
                                }
                            }
                        }

                        // When _Pos is nonzero and _PosErr is empty, the logged reason is empty; a
                        // null posOrder is logged as a POS link error.
                        if (!IFOK)
                        {
                            Log(newOrderID + "出货失败:" + (posOrder == null ? "POS链接出错" : posOrder._PosErr), "F");
                        }

                    }

                    catch (Exception err)
                    {
                        // A POS exception is logged and mailed, and the loop continues with the
                        // next adjustment row.
                        Log(newOrderID + "出货失败:" + err.Message, "F");

                        Tools.Instance.ErrSendMail(new Response("", "", "", err.Message, err.Message, newOrderID, SuNingOSSetting.UNION_MALL_ID + " PosAdjustOrder err", true), SuNingOSSetting.UNION_MALL_ID);
                    }
                }
                else
                {
                    Log(newOrderID + "出货失败:EO订单状态异常:" + (htb.Count > 0 ? htb[0].Status.ToUpper() : ""), "F");
                }
            }
        }



        /// <summary>
        /// 对退款完成的订单打标记,避免重复拉
        /// </summary>
        public Response RefundOrderMark()
        {
            Response response = new Response();

            Log(SuNingOSSetting.UNION_MALL_ID + "拉退款订单开始:");
            //遍历退款订单列表
            List<SNRefundOrder> refundOrders = new List<SNRefundOrder>();

            //拉取三天的退款订单
            string StartTime;
            string EndTime;
            // The window runs from three days before now up to now, both formatted as "yyyy-MM-dd
            // HH:mm:ss"; for example, a run at 10:00 covers from 10:00 three days earlier.
            DateTime DtStartTime = System.DateTime.Now; ;
            DtStartTime = DtStartTime.AddDays(-3);
            StartTime = DtStartTime.ToString("yyyy-MM-dd HH:mm:ss");
            DtStartTime = System.DateTime.Now; ;
            EndTime = DtStartTime.ToString("yyyy-MM-dd HH:mm:ss");

            // Only refunds with status WAIT_SELLER_AGREE are requested. response is filled by
            // reference and is what this method returns.
            refundOrders = SuNingOSAPI.Instance.GetRefundTradeList(StartTime,EndTime, "WAIT_SELLER_AGREE", ref response);
            //下载完成的总数量
            Log(SuNingOSSetting.UNION_MALL_ID + "退款订单总数" + refundOrders.Count.ToString());
            //记录遍历状态
            int i = 1;
            foreach (SNRefundOrder so in refundOrders)
            {
                Log(SuNingOSSetting.UNION_MALL_ID + "拉第" + i.ToString() + "张退款订单");


                // The save result must parse as an integer, or FormatException leaves the loop.
                // Only a result of 1 triggers the notice mail; any other value saves silently.
                int FlagResult = int.Parse(UnionMallBll.UMOrderBLL.Instance.SaveRefundOrderBySuNing(
                  so.cmmdtyCode, so.customerName, so.supplierCmmdtyCode, so.refundFee, so.status, so.workorOrdernum,
                  so.applyTime, so.omsCreateTime, so.custMobPhone, so.cmmdtyName, so.price, so.omsOrderItemNo,
                  so.saleQty,so.modifyTime,so.returnReason,so.dealStatus,so.returnDesc));

                if (FlagResult == 1)
                {
                    // The mail body is HTML lines separated by "</br>" and includes the current
                    // Windows user and machine name.
                    StringBuilder sbBody = new StringBuilder();
                    sbBody.AppendLine("<span>" + SuNingOSSetting.UNION_MALL_ID + " 退款订单:" + so.omsOrderItemNo);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("售后编码: " + so.workorOrdernum);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("订单编号: " + so.omsOrderItemNo);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("订单金额: " + so.price);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("商品名称:" + so.cmmdtyName + so.supplierCmmdtyCode);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("售后原因: " + so.returnReason);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作人:" + Environment.UserName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作机号:" + Environment.MachineName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("</span>");

                    // Sender, recipients and copy list come from the mall's "F", "T" and "C" email
                    // roles.
                    Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(SuNingOSSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(SuNingOSSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(SuNingOSSetting.UNION_MALL_ID, "C"), SuNingOSSetting.UNION_MALL_ID + " 退款订单"+so.omsOrderItemNo, sbBody.ToString());
                }
                i++;
            }
            Log(SuNingOSSetting.UNION_MALL_ID + "拉退款订单结束:");
            return response;
        }
    }

    //退货单结构
    public class SNRefundOrder
    {
        /// <summary>
        /// One refund application as returned by GetRefundTradeList; RefundOrderMark passes its
        /// fields one by one to SaveRefundOrderBySuNing.
        /// </summary>
        public string cmmdtyCode;
        public string customerName;
        public string supplierCmmdtyCode;
        public decimal refundFee;
        public string status;
        public string workorOrdernum;
        public DateTime applyTime;
        public DateTime omsCreateTime;
        public string custMobPhone;
        public string cmmdtyName;
        public decimal price;
        public string omsOrderItemNo;
        public string saleQty;
        //退货单修改时间
        public DateTime modifyTime;
        //退货原因,B-缺货 C-错发 D-漏发 E-商品需求更改 F-商品破损 H-协商一致退款 I-其它
        public string returnReason;
        //退货处理阶段
        public string dealStatus;
        //退货说明
        public string returnDesc;

    }



}
