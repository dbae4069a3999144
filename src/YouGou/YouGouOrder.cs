/*
 * Imports orders from the YouGou mall API into the local order system and reports shipments and
 * cancellations back. Download lists status "1" orders page by page. It converts each order not
 * yet imported through GetOrderDetail, which recomputes the per-unit prices, and saves it through
 * the lazily created OrderController. It then marks the order synchronized at the mall and finally
 * runs CanclOrders for orders now in statuses "3" or "4". The download, resend and cancel paths
 * link mall and local ids through OrderManager.GetGenedOrderID before acting, so reruns skip work
 * already done. Failures are logged and mailed as HTML to the role lists from Tools.GetEmailRole.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Tiger.Common;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
using Osp.Sdk;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.YouGou
{
    /// <summary>
    /// Of the members in the ISyncOrder region, only Download, Completed and ReCompleted do work;
    /// the rest throw NotSupportedException.
    /// </summary>
    public class YouGouOrder: Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read.
        /// </summary>
        OrderController myController;
        #region ISyncOrder 成员

        /// <summary>
        /// Lists every order in mall status "1", imports each through DownLoadOrderDetail, then
        /// runs CanclOrders. Save errors are caught inside DownLoadOrderDetail, but exceptions from
        /// the listing, the detail fetch or the cancel pass reach this catch. Such an exception
        /// ends the run, skipping the remaining orders and CanclOrders.
        /// </summary>
        public void Download()
        {
            try
            {
                List<Order> Orders = DownLoadOrders("1");

                foreach (Order ltOrders in Orders)
                {
                    DownLoadOrderDetail(ltOrders.deal_code);
                }

                CanclOrders();

            }
            catch (Exception exp)
            {

                // Logged with the "F" flag, then the full exception text plus the current user and
                // machine names are mailed as HTML.
                Log("优购拉单出错，错误信息：" + exp.ToString(), "F");
                StringBuilder strContent = new StringBuilder();
                strContent.AppendLine("<span>" + YouGouSetting.UNION_MALL_ID + "拉单出错:");
                strContent.AppendLine("</br>");
                strContent.AppendLine("错误信息：");
                strContent.AppendLine("</br>");
                strContent.AppendLine(exp.ToString());
                strContent.AppendLine("</span>");
                strContent.AppendLine("</br>");
                strContent.AppendLine("操作人: " + Environment.UserName);
                strContent.AppendLine("</br>");
                strContent.AppendLine("操作机号: " + Environment.MachineName);

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "C"), YouGouSetting.UNION_MALL_ID + "拉单出错", strContent.ToString());



            }
        }

        public void SaveOrder()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports shipment of a local order through OrderController.SendGood, which fills myerrstr
        /// on failure. Nothing is retried here; the outcome is only logged.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("YouGou发货程序开始:" + OrderID);
            bool sendgoodresult = false;
            string myerrstr = string.Empty;
            sendgoodresult = MyController.SendGood(OrderID, ref myerrstr);

            if (sendgoodresult)
            {
                Log("YouGouOrder Completed(" + OrderID + ")执行成功!");
            }
            else
            {

                // Error text saying the order was already shipped or shipped twice is logged with
                // "F"; any other failure is logged with "R", under a message saying a reship will
                // be attempted.
                if (myerrstr.Contains("重复发货") || myerrstr.Contains("已经发货"))
                {
                    Log("YouGou发货出错(" + OrderID + ") 错误信息：" + myerrstr, "F");
                }
                else
                {
                    Log("YouGou发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + myerrstr, "R");
                }

            }
            Log("YouGou发货程序结束:" + OrderID);
        }

        /// <summary>
        /// Re-lists the mall's status "1" orders and calls Completed for each one that has a local
        /// id whose header row has Status "Y" in any letter case.
        /// </summary>
        public void ReCompleted(string order)
        {
            Log("重发订单开始");
            List<Order> Orders = DownLoadOrders("1");

            foreach (Order ltOrders in Orders)
            {
                string ReOrderID = OrderManager.Instance.GetGenedOrderID(YouGouSetting.UNION_MALL_ID, ltOrders.deal_code);

                if (!string.IsNullOrEmpty(ReOrderID))
                {
                    OrderDS.OrderHeaderDataTable thisOrderDT = OrderManager.Instance.GetDTOrderHeader(ReOrderID);

                    // Count is checked first so that an id with no header row is skipped instead
                    // of indexing an empty table.
                    if (thisOrderDT.Count > 0 && thisOrderDT[0].Status.ToUpper() == "Y")
                    {

                        Completed(ReOrderID);
                        Log("订单:" + ReOrderID);
                    }
                }
            }

            Log("重发订单结束");
        }

        public void Cancel()
        {
            throw new NotSupportedException();
        }

        public void Cancel(string orderid)
        {
            throw new NotSupportedException();
        }

        public void Refund()
        {
            throw new NotSupportedException();
        }

        public void ClearSendGood()
        {
            throw new NotSupportedException();
        }

        public void GotAPayment(string OrderID)
        {
            throw new NotSupportedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Reads rows from the yougou_getorder procedure and fetches mall details for each row,
        /// using column oivalu as the order number. It writes one yougou_insert_yougou_syx row per
        /// returned item with the row's ohtxnt value, that number, the item's skun,
        /// item_RetailPrice and item_Count.
        /// </summary>
        public void CheckAmnt()
        { // 数据库连接
            string tiger13eshopDBconn = Tools.tiger13eshopconn;

            // 取得第一列【支付订单号：ALP_】
            string MallOrderRealNum = "";
            // 取得第二列【商品SKU】
            string SkunID = "";

            DataSet delchangeID = DBClient.GetDBData("yougou_getorder", tiger13eshopDBconn);


            DataTable dt = delchangeID.Tables[0];
            foreach (DataRow Dr in dt.Rows)
            { // 第一列(支付订单号：ALP_)

                MallOrderRealNum = Dr["ohtxnt"].ToString();


                SkunID = Dr["oivalu"].ToString();

                Order thisOrder = new Order();
                thisOrder.deal_code = SkunID;

                GetOrderDetail(ref thisOrder);

                for (int i = 0; i < thisOrder.item_list.Count; i++)
                {
                    // Text values go through SqlQuote so an apostrophe cannot end the quoted
                    // literal early; price and count are written unquoted as numbers.
                    string sql = string.Format("yougou_insert_yougou_syx '{0}','{1}','{2}',{3},{4}", SqlQuote(MallOrderRealNum),
                        SqlQuote(SkunID), SqlQuote(thisOrder.item_list[i].skun), thisOrder.item_list[i].item_RetailPrice, thisOrder.item_list[i].item_Count);
                    DBClient.GetDBData(sql, tiger13eshopDBconn);

                }

            }
        }

        /// <summary>
        /// Doubles every single quote, so it's becomes it''s, the T-SQL escape inside a quoted
        /// literal. A null input stays null, which string.Format renders as an empty string.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 属性

        /// <summary>
        /// 获取订单控制器
        /// </summary>
        public OrderController MyController
        {
            // Created on first read and reused afterwards, so all calls on one instance share one
            // OrderController.
            get
            {
                if (myController == null)
                    myController = new OrderController();

                return myController;
            }
        }

        #endregion


        /// <summary>
        /// Returns Order shells holding only deal_code, taken from order_sub_no, for every order in
        /// the given mall status. A first page-1 request reads total_count, then pages are fetched
        /// ten orders at a time. Each request is tried up to five times.
        /// </summary>
        public List<Order> DownLoadOrders(string orderstat = "1")
        {
            List<Order> Orders = new List<Order>();

            List<FormField> formFields = new List<FormField>();
            formFields.Add(new FormField("order_status", orderstat));
            formFields.Add(new FormField("page_index", "1"));
            formFields.Add(new FormField("page_size", "10"));
            bool bopm = false;
            int bstep = 0;
            err myErr = new err();
            // Stops on the first non-error reply or after five failed attempts; an exception
            // counts the same as an error reply.
            while (!bopm && bstep < 5)
            {
                try
                {
                    myErr = YouGouAPI.Instance.Upload(formFields, "yougou.order.query");
                    if (myErr.IsError)
                    {
                        bstep++;
                    }
                    else
                    {
                        bopm = true;
                    }
                }
                catch (Exception)
                {
                    bstep++;
                }
            }


            // When every probe attempt fails with an error reply, no pages are read and an empty
            // list is returned.
            if (myErr.IsError == false)
            {
                JObject j = JObject.Parse(myErr.ReturnStr);

                int pagecnt = int.Parse(Tools.Instance.Analysis(j["total_count"].ToString()));

                // The page count is total_count / 10 + 1 in integer math. 25 orders gives pages 1
                // to 3, and exactly 20 also gives 3, the last of which holds no items.
                for (int pagei = 1; pagei <= pagecnt / 10 + 1; pagei++)
                {
                    // The same field list is rebuilt for each page so page_index carries the
                    // current page number.
                    formFields.Clear();
                    formFields.Add(new FormField("order_status", orderstat));
                    formFields.Add(new FormField("page_index", pagei+""));
                    formFields.Add(new FormField("page_size", "10"));
                    bopm = false;
                    bstep = 0;
                    myErr = new err();
                    while (!bopm && bstep < 5)
                    {
                        try
                        {
                            myErr = YouGouAPI.Instance.Upload(formFields, "yougou.order.query");
                            if (myErr.IsError)
                            {
                                bstep++;
                            }
                            else
                            {
                                bopm = true;
                            }
                        }
                        catch (Exception)
                        {
                            bstep++;
                        }
                    }

                    j = JObject.Parse(myErr.ReturnStr);

                    JArray items = (JArray)j["items"];

                    for (int iCount = 0; iCount < items.Count; iCount++)
                    {
                        Order thisOrder = new Order();

                        string keyID = Tools.Instance.Analysis((string)items[iCount]["order_sub_no"]);

                        thisOrder.deal_code = keyID;

                        Orders.Add(thisOrder);
                    }

                }

            }

            return Orders;
        }
        /// <summary>
        /// Imports one mall order unless it already maps to a local id. A genOrderError from
        /// GetOrderDetail, such as the amount mismatch, produces a mail and no save. On success a
        /// new local id is generated, the order is saved and a CODPM property is stored when
        /// CodPrice is nonzero. The mall is then told the order is synchronized.
        /// </summary>
        public void DownLoadOrderDetail(string tid)
        {
            string GenTigerOrderID = OrderManager.Instance.GetGenedOrderID(YouGouSetting.UNION_MALL_ID, tid);
            if (!String.IsNullOrEmpty(GenTigerOrderID))
            {

            }
            else
            {
                Order thisOrder = new Order();
                thisOrder.deal_code = tid;

                // This call sits outside the try below, so exceptions from the detail fetch or the
                // JSON parsing propagate to Download.
                GetOrderDetail(ref thisOrder);

                try
                {
                    if (!string.IsNullOrEmpty(thisOrder.genOrderError))
                    {

                        Log(YouGouSetting.UNION_MALL_ID + "下载订单 拉单出错 订单号:" + thisOrder.deal_code, "F");
                        StringBuilder strContent = new StringBuilder();
                        // The SKUERROR marker is stripped from the error text before it goes into
                        // the mail body.
                        strContent.AppendLine("<span>" + YouGouSetting.UNION_MALL_ID + "拉单出错:" + thisOrder.genOrderError.Replace("SKUERROR", ""));
                        strContent.AppendLine("</br>");
                        strContent.AppendLine(YouGouSetting.UNION_MALL_ID + "订单号:" + thisOrder.deal_code);
                        strContent.AppendLine("</br>");
                        strContent.AppendLine("订单详细:" + thisOrder.Remark);
                        strContent.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "C"), YouGouSetting.UNION_MALL_ID + "拉单出错", strContent.ToString());


                    }
                    else
                    {
                        if (string.IsNullOrEmpty(thisOrder.genOrderError) && thisOrder.item_list.Count > 0)
                        {
                            // The mapping is read again right before saving. If an id has appeared
                            // since the first check, the order is added to
                            // OrderController.SucceedOrderList instead of being saved a second
                            // time.
                            string TigerOrderID = OrderManager.Instance.GetGenedOrderID(YouGouSetting.UNION_MALL_ID, thisOrder.deal_code);
                            if (string.IsNullOrEmpty(TigerOrderID))
                            {
                                TigerOrderID = OrderManager.Instance.GenNewUnionMallOrderID();

                                Log(YouGouSetting.UNION_MALL_ID + "拉单开始:" + TigerOrderID + ":" + thisOrder.deal_code);
                                //调用函数进行拉单操作
                                MyController.SaveOrder(thisOrder, TigerOrderID, YouGouSetting.UNION_MALL_ID);
                                if (thisOrder.CodPrice != 0.0M)
                                {

                                    OrderManager.Instance.SaveOrderPropertye(TigerOrderID, "CODPM", thisOrder.CodPrice.ToString());
                                }
                                // The mall is marked only after SaveOrder returns; if SaveOrder
                                // throws, the catch below logs the message and the mall is not
                                // marked.
                                UpdateOrderStatus(thisOrder.deal_code, orderstat.synchronized);
                                Log(YouGouSetting.UNION_MALL_ID + "拉单完成:" + TigerOrderID + ":" + thisOrder.deal_code);
                            }
                            else
                            {
                                OrderController.SucceedOrderList.Add(thisOrder.deal_code);
                            }
                        }
                        else
                        {
                            // Reached when there is no error text but no items, for example when
                            // the detail fetch failed and only deal_code came back.
                            Log(YouGouSetting.UNION_MALL_ID + "调用API失败错误信息：" + thisOrder.deal_code + ":" + thisOrder.genOrderError, "F");
                        }
                    }

                }
                catch (System.Exception exp)
                {

                    Log(exp.Message, "F");
                }
            }
        }

        /// <summary>
        /// Builds a fresh Order from yougou.order.get, retrying up to five times as DownLoadOrders
        /// does, and assigns it to the ref argument. If the fetch fails, the caller gets an Order
        /// with only deal_code set. Item prices are recomputed so the order-level promotion amount
        /// is spread over the lines. genOrderError is set when the recomputed total disagrees with
        /// the expected total.
        /// </summary>
        public void GetOrderDetail(ref Order order)
        {
            Order thisorder = new Order();
            thisorder.deal_code = order.deal_code;

            List<FormField> formFields = new List<FormField>();
            formFields.Add(new FormField("order_sub_no", thisorder.deal_code));

            bool bopm = false;
            int bstep = 0;
            err myErr = new err();
            while (!bopm && bstep < 5)
            {
                try
                {
                    myErr = YouGouAPI.Instance.Upload(formFields, "yougou.order.get");
                    if (myErr.IsError)
                    {
                        bstep++;
                    }
                    else
                    {
                        bopm = true;
                    }
                }
                catch (Exception)
                {
                    bstep++;
                }
            }


            if (myErr.IsError == false)
            {

                JObject j = JObject.Parse(myErr.ReturnStr);

                JObject job = (JObject)j["item"];
                JArray items = (JArray)job["items"];

                StringBuilder rtnStr = new StringBuilder();
                string deal_code = (string)job["order_sub_no"];
                string orgOrderID = string.Empty;
                // A deal code whose part after the first underscore is three characters long is
                // tied to an original order. For such codes original_order_no is read and later
                // stored as rtnOLDID, with this code as rtnID.
                string[] sArrayOrderID = deal_code.Split('_');

                if (sArrayOrderID[1].Length == 3)
                {
                    orgOrderID = (string)job["original_order_no"];
                }


                string order_status_name = (string)job["order_status_name"];
                string pay_type = (string)job["payment"];
                // Field mapping: rfund comes from order_pay_total_amont, promotion_amt from
                // coupon_pref_amount5, postage from actual_postage and discount_amt from
                // coupon_pref_amount. The pricing uses promotion_amt, while discount_amt only sets
                // cuponfee_nocalc.
                decimal rfund = decimal.Parse(job["order_pay_total_amont"].ToString());
                decimal promotion_amt = decimal.Parse(job["coupon_pref_amount5"].ToString());
                decimal postage = decimal.Parse(job["actual_postage"].ToString());
                decimal coupon_amt = decimal.Parse(job["discount_amount"].ToString());
                decimal discount_amt = decimal.Parse(job["coupon_pref_amount"].ToString());


                string sender_message = (string)job["message"];
                string order_time = (string)job["create_time"];
                string pay_time = (string)job["online_pay_time"];

                // Inserts a space after the first ten characters; Replace removes every occurrence
                // of that ten-character prefix, not only the leading one.
                order_time = SystemFunction.Left(order_time, 10) + " " + order_time.Replace(SystemFunction.Left(order_time, 10), "");
                string receiver_state = (string)job["province_name"];

                string receiver_city = string.Empty;
                string receiver_district = string.Empty;
                // For these four municipalities the province name also fills the city field;
                // elsewhere city_name is used. The district is prefixed to the street address
                // below.
                if ((receiver_state.Contains("重庆") || receiver_state.Contains("天津") || receiver_state.Contains("北京") || receiver_state.Contains("上海")) )
                {
                    receiver_city = (string)job["province_name"];
                    receiver_district = (string)job["area_name"];
                }
                else
                {
                    receiver_city = (string)job["city_name"];
                    receiver_district = (string)job["area_name"];
                }
                string receiver_name = (string)job["consignee_name"];
                string phone_num = (string)job["constact_phone"];
                string mobile_num = (string)job["mobile_phone"];
                string address = receiver_district + " " + (string)job["consignee_address"];


                if (!string.IsNullOrEmpty(orgOrderID))
                {
                    List<string> aList = sArrayOrderID.ToList();
                    if (aList[1].Trim().Length == 3 )
                    {
                        thisorder.rtnOLDID = orgOrderID;
                        thisorder.rtnID = deal_code;
                    }
                }
               
                decimal ItemSum = 0.0M;
                decimal SumPointCoupfee = 0.0M;
                decimal RePointCoupfee = 0.0M;
                decimal ActulSum = 0.0M;
                // First pass: ActulSum is the sum over lines of unit price times quantity minus
                // the line's prod_discount_amount. It is the base for each line's share of
                // promotion_amt.
                for (int iCount = 0; iCount < items.Count; iCount++)
                {
                    int itemqty = int.Parse(Tools.Instance.Analysis(items[iCount]["commodity_num"].ToString()));
                    decimal RetchPrice = decimal.Parse(Tools.Instance.Analysis(items[iCount]["prod_unit_price"].ToString()));
                    decimal RetchTotal = decimal.Parse(Tools.Instance.Analysis(items[iCount]["prod_discount_amount"].ToString()));
                    ActulSum = ActulSum + RetchPrice * itemqty - RetchTotal;

                }

               // 添加tiger订单
               for (int iCount = 0; iCount < items.Count; iCount++)
                {
                    string skun = Tools.Instance.Analysis((string)items[iCount]["level_code"]);

                    if (skun.Length == 12)
                    {
                       skun= Tools.Instance.ChangeBarcodeSkun(skun);
                    }

                    string itemcode = Tools.Instance.Analysis((string)items[iCount]["commodity_no"]);
                    int itemqty = int.Parse(Tools.Instance.Analysis(items[iCount]["commodity_num"].ToString()));
                    decimal itemprice = decimal.Parse(Tools.Instance.Analysis(items[iCount]["prod_unit_price"].ToString()));
                    string itemname = Tools.Instance.Analysis((string)items[iCount]["prod_name"]);
                    string itemspec = Tools.Instance.Analysis((string)items[iCount]["prod_no"]);
                    decimal itemtotal = decimal.Parse(Tools.Instance.Analysis(items[iCount]["prod_discount_amount"].ToString()));
                    string commodity_name = Tools.Instance.Analysis((string)items[iCount]["level_code"]);
                    decimal point_coup_fee;
                    decimal dealItemChangePrice;


                    point_coup_fee = itemtotal;
                    SumPointCoupfee = SumPointCoupfee + point_coup_fee;
                    point_coup_fee =  point_coup_fee / itemqty;
                    // itemprice becomes the net unit price after the line discount: price 50,
                    // quantity 2 and discount 10 give (100 - 10) / 2 = 45. It is used only as the
                    // weight for the promotion share.
                    itemprice = (itemprice * itemqty - itemtotal) / itemqty;
                    // Every line starts from prod_total_amt divided by quantity; a nonzero
                    // promotion_amt is then added on top in per-unit shares.
                    if (promotion_amt==0.0M)
                   {
                       dealItemChangePrice = decimal.Parse(Tools.Instance.Analysis(items[iCount]["prod_total_amt"].ToString()));
                       dealItemChangePrice = dealItemChangePrice / itemqty;
                   }
                   else
                   {
                       dealItemChangePrice = decimal.Parse(Tools.Instance.Analysis(items[iCount]["prod_total_amt"].ToString()));
                       dealItemChangePrice = dealItemChangePrice / itemqty;
                       // The last line takes whatever promotion is left after the earlier lines'
                       // integer shares, divided by its quantity, so the shares add back up to
                       // promotion_amt.
                       if ((iCount == items.Count - 1))
                       {
                           dealItemChangePrice = dealItemChangePrice + (promotion_amt - RePointCoupfee) / itemqty;
                       }
                       else
                       {
                           int RePoint_couopn = 0;
                           // Each earlier line gets a whole-number per-unit share weighted by its
                           // net unit price over ActulSum. The share is rounded when ActulSum
                           // equals rfund plus promotion and floored otherwise; for a total of 99
                           // it is promotion over the line count, floored. Example: lines netting
                           // 60 and 40 with quantity 1, promotion 10 and rfund 90 give the first
                           // Round(10 * 60 / 100) = 6 and the last 10 - 6 = 4.
                           if (ActulSum != rfund + promotion_amt)
                           {
                               
                               if ((rfund + promotion_amt) == 99)
                                   RePoint_couopn = (int)Math.Floor(promotion_amt / items.Count);
                               else
                                   RePoint_couopn = (int)Math.Floor((promotion_amt) * (itemprice / (ActulSum)));
                           }
                           else
                           {
                               RePoint_couopn = (int)Math.Round((promotion_amt) * (itemprice / ActulSum));
                           }
                           RePointCoupfee = RePointCoupfee + (RePoint_couopn * itemqty);
                           dealItemChangePrice = dealItemChangePrice + RePoint_couopn;
                       }
                    }
                    thisorder.item_list.Add(new OrderItem(skun, (decimal)0.0, dealItemChangePrice, itemqty, "", itemcode));
                    // ItemSum collects adjusted unit price times quantity for the total check
                    // below.
                    ItemSum = ItemSum + dealItemChangePrice*itemqty;
                }

                thisorder.deal_code = deal_code;
                thisorder.create_time = order_time;
                
                // A missing online payment time is replaced by the current local time.
                if (string.IsNullOrEmpty(pay_time))
                    thisorder.pay_time = DateTime.Now.ToString();
                else
                    thisorder.pay_time = pay_time;
                thisorder.buyerRemark = sender_message;
                thisorder.Remark = "支付方式："+pay_type;
                // buyer_uin is built from the mobile number when one is present, otherwise from a
                // fixed placeholder account.
                if (!string.IsNullOrEmpty(mobile_num))
                {
                    thisorder.buyer_uin = mobile_num + "@shop.example";
                }
                else
                {
                    thisorder.buyer_uin = "yougou@shop.example";
                }
                thisorder.dealPayTypeDesc = "工商银行银行转账";
                thisorder.buyer_name = receiver_name;

                thisorder.receive_name = receiver_name;
                thisorder.receive_tel = phone_num;
                thisorder.receive_mobile = mobile_num;
                // Freight is fixed at 0, so adding it to ItemSum below leaves the sum unchanged.
                thisorder.freight =0.0M;
                thisorder.city = receiver_city;
                thisorder.district = receiver_district;
                thisorder.province = receiver_state;
                thisorder.receive_addr = address;
                thisorder.receive_postcode = "000000";

                ItemSum = ItemSum + thisorder.freight;

                // Orders with an original order copy totalCash from ItemSum, so the check below
                // never flags them. Other orders expect rfund plus promotion minus postage: rfund
                // 90, promotion 10 and postage 0 require the lines to sum to 100.
                if (!string.IsNullOrEmpty(thisorder.rtnOLDID))
                {
                    thisorder.totalCash = ItemSum;
                }
                else
                {
                    thisorder.cuponfee = 0.0M;
                    thisorder.totalCash = rfund + promotion_amt-postage;
                }

                // A mismatch sets genOrderError, which makes DownLoadOrderDetail mail the order
                // instead of saving it.
                if (ItemSum != thisorder.totalCash)
                {
                    thisorder.genOrderError = "金额异常,暂不拉单";

                }
                if (discount_amt > 0.0M)
                {
                    thisorder.cuponfee_nocalc = discount_amt;
                }
            }

            // Replaces the caller's reference, so fields the caller set on its Order, other than
            // deal_code, are not carried over.
            order = thisorder;
            
        }

        /// <summary>
        /// Posts a single mall order number to the status-update call that matches UpdateStatus.
        /// Only the synchronized case checks the reply, mailing on failure. Stockout sends an empty
        /// remark, and completed has no case, so nothing is sent for it.
        /// </summary>
        public void UpdateOrderStatus(string MallOrderID, orderstat UpdateStatus)
        {
            List<FormField> formFields = new List<FormField>();


            switch (UpdateStatus)
            {
                case orderstat.synchronized:
                    formFields.Clear();
                    formFields.Add(new FormField("order_sub_nos", MallOrderID));
                    err err = YouGouAPI.Instance.Upload(formFields, "yougou.order.synchronized.update");
                    if (err.IsError)
                    {
                        StringBuilder strContent = new StringBuilder();

                        strContent.AppendLine("<span>" + YouGouSetting.UNION_MALL_ID + "拉单出错:");
                        strContent.AppendLine("</br>");
                        strContent.AppendLine(YouGouSetting.UNION_MALL_ID + "订单号:" + MallOrderID);
                        strContent.AppendLine("</br>");
                        strContent.AppendLine("订单详细:标记成拣货中出现异常");
                        strContent.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "C"), YouGouSetting.UNION_MALL_ID + "拉单出错", strContent.ToString());

                    }


                    break;
                case orderstat.stockout:
                    string Remark = "";
                    formFields.Clear();
                    formFields.Add(new FormField("order_sub_nos", MallOrderID));
                    formFields.Add(new FormField("remark", Remark));
                    err = YouGouAPI.Instance.Upload(formFields, "yougou.order.stockout.update");
                    break;
                case orderstat.nondelivery:
                    formFields.Clear();
                    formFields.Add(new FormField("order_sub_nos", MallOrderID));

                    err = YouGouAPI.Instance.Upload(formFields, "yougou.order.nondelivery.update");
                    break;
            }
        }

        /// <summary>
        /// Lists mall orders in statuses "3" and "4". For each one already imported locally without
        /// an RFUND property, it writes a process-log entry, stamps HBACK and RFUND with the
        /// current time and mails the usual roles plus extra fixed recipients.
        /// </summary>
        public void CanclOrders()
        {
           
                List<Order> Orders = DownLoadOrders("3");

                Orders.AddRange(DownLoadOrders("4"));

                foreach (Order ltOrders in Orders)
                {
                    string TigerOrderID = OrderManager.Instance.GetGenedOrderID(YouGouSetting.UNION_MALL_ID, ltOrders.deal_code);

                    if (!string.IsNullOrEmpty(TigerOrderID))
                    {
                        // RFUND acts as a done marker: once it is stamped below, later runs skip
                        // the order, so each order gets one log entry and one mail.
                        string _rfund = UMOrderBLL.Instance.GetOrderProperty(TigerOrderID, "RFUND");
                        if (string.IsNullOrEmpty(_rfund))
                        {
                            Log("执行退款HOLD单,备注" + TigerOrderID);
                            // The first three characters of the local id, and the two after them,
                            // are passed as separate arguments, so the id must be at least five
                            // characters long.
                            OrderManager.Instance.SaveDTProcessLog_system(TigerOrderID.Substring(3, 2),
                                TigerOrderID.Substring(0, 3), TigerOrderID, "该订单申请了后台退款或者拦截,如果已经出货请抽起包裹,请注意操作", "系统拉单",
                                "Y", -1);

                            OrderManager.Instance.SaveOrderPropertye(TigerOrderID, "HBACK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            OrderManager.Instance.SaveOrderPropertye(TigerOrderID, "RFUND", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            StringBuilder strContent = new StringBuilder();
                            strContent.AppendLine("<span>" + YouGouSetting.UNION_MALL_ID + "订单申请退款或者拦截:" + TigerOrderID);
                            strContent.AppendLine("</br>");
                            strContent.AppendLine(YouGouSetting.UNION_MALL_ID + "订单号:" + ltOrders.deal_code);
                            strContent.AppendLine("</br>");
                            strContent.AppendLine("订单申请退款或者拦截，如果已经出货请抽起包裹,请HOLD起订单再操作");
                            strContent.AppendLine("</br>");
                            strContent.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "C") + "delivery@shop.example;service@shop.example;", YouGouSetting.UNION_MALL_ID + "订单申请退款或者拦截,如果已经出货请抽起包裹,订单号" + TigerOrderID, strContent.ToString());
                        }
                    }
                }
            
        }

        /// <summary>
        /// Local names for the mall status-update calls; they are unrelated to the string status
        /// codes passed to DownLoadOrders.
        /// </summary>
        public enum orderstat
        {
            synchronized = 0,
            completed = 1,
            stockout = 2,
            nondelivery = 3,
        }
    }
}
