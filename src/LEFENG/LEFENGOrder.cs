/*
 * Pulls orders from the remote API page by page and turns each JSON order into an Order. Problems
 * found while parsing are stored on the order's genOrderError field instead of being thrown.
 * Download fetches status 3 orders and saves those not yet imported under a newly generated local
 * order ID. It then runs Cancel, which finds status 4 orders and holds their local copies.
 * Completed and ReCompleted report shipments back through "lefeng.logistics.confirm", using the
 * express number and company that OrderController returns. Failures are sent as HTML mail to the
 * recipients that Tools.GetEmailRole returns for roles "F", "T" and "C", and are logged with "F".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnionMallBll;
using DownLoadPhoto;
using Newtonsoft.Json.Linq;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Top.Api;

namespace UnionMallSync.LEFENG
{
     /// <summary>
     /// Implements ISyncOrder. Several members throw NotSupportedException, so a caller must stick
     /// to Download, Cancel, Completed, ReCompleted and the list helpers.
     /// </summary>
     public class LEFENGOrder : Handler, ISyncOrder
    {

        /// <summary>
        /// Backing field for MyController. The sendGood methods read it directly, which works
        /// because they call MyController on the line before and so create it first.
        /// </summary>
        OrderController myController;
        public void SaveOrder()
        {
            throw new NotSupportedException();
        }
        public void Download()
        {

            List<Order> orderList = GetOrderList(3, DateTime.Parse("1980-01-01"), DateTime.Now);
            Log("等待下载订单数:" + orderList.Count);
            for (int i = 0; i < orderList.Count; i++)
            {
                // SaveOrderDetail catches its own exceptions, so one bad order does not stop the
                // loop over the rest.
                SaveOrderDetail(orderList[i]);
            }
            Log("拉单结束");

            Log("扫描挂起订单结束");
            // The hold scan runs only after every status 3 order has been saved, so an order
            // pulled in this same run can already be matched and held.
            Cancel();
            Log("扫描挂起订单结束");



        }
        /// <summary>
        /// OrderID is the local order ID. This overload posts the shipment confirmation without
        /// checking the platform status, unlike the overload that ReCompleted uses.
        /// </summary>
        public void Completed(string OrderID)
        {

            sendGood(OrderID);
        }
        public void Cancel()
        {
            List<Order> orderList = GetOrderList(4, DateTime.Parse("1980-01-01"), DateTime.Now);
            foreach (Order order in orderList)
            {
                // An empty result means the platform order was never imported locally, and it is
                // skipped.
                string generatedOrderID = OrderManager.Instance.GetGenedOrderID(LEFENGSetting.UNION_MALL_ID, order.deal_code);

                if (!string.IsNullOrEmpty(generatedOrderID))
                {

                    var orderHeader = OrderManager.Instance.GetDTOrderHeader(generatedOrderID);
                    string orderstatus = "";
                    // If no header row is found, orderstatus stays empty and the order takes the
                    // else branch's message.
                    if (orderHeader.Count > 0)
                        orderstatus = orderHeader[0].Status.ToUpper();
                    // The CANCL property works as a once-only marker. An order that already has it
                    // is skipped, so each suspended order is flagged and mailed about only once,
                    // however many runs see it.
                    string hold = UMOrderBLL.Instance.GetOrderProperty(generatedOrderID, "CANCL");

                    if (string.IsNullOrEmpty(hold))
                    {
                        OrderManager.Instance.SaveOrderPropertye(generatedOrderID, "CANCL", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        OrderManager.Instance.SaveOrderPropertye(generatedOrderID, "HBACK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        // Substring(3, 2) and Substring(0, 3) need a local ID of at least five
                        // characters. A shorter one throws, and nothing in Cancel catches it.
                        OrderManager.Instance.SaveDTProcessLog(generatedOrderID.Substring(3, 2), generatedOrderID.Substring(0, 3), generatedOrderID, "订单状态为挂起,HOLD单操作", "系统拉单", "N");
                        // A header status of "Y" gets the mail saying the order has already
                        // shipped and the warehouse must recall it. Any other status, including an
                        // empty one, gets the mail asking someone to check whether it shipped.
                        if (orderstatus == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "订单挂起:" + generatedOrderID);
                            sb.AppendLine("</br>");
                            sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单已发货，请联系仓库马上撤件");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "订单挂起", sb.ToString());

                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "订单挂起:" + generatedOrderID);
                            sb.AppendLine("</br>");
                            sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单已挂起，已经HOLD单,麻烦查看跟进是否已经发货");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "订单挂起", sb.ToString());
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Does nothing. Holding orders is done only by the parameterless Cancel.
        /// </summary>
        public void Cancel(string orderid)
        {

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

        /// <summary>
        /// Created on first access and reused for the life of this instance.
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
        /// Re-fetches the status 3 orders and resends the shipment confirmation for each one that
        /// exists locally with header status "Y". The param argument is not read.
        /// </summary>
        public void ReCompleted(string param)
        {
            Log("重发订单开始");
            List<Order> orderList = GetOrderList(3, DateTime.Parse("1980-01-01"), DateTime.Now);

            foreach (Order order in orderList)
            {
                string generatedOrderID = OrderManager.Instance.GetGenedOrderID(LEFENGSetting.UNION_MALL_ID, order.deal_code);

                if (!string.IsNullOrEmpty(generatedOrderID))
                {
                    var orderHeader = OrderManager.Instance.GetDTOrderHeader(generatedOrderID);
                    // The Count check comes first, so the row is indexed only when one exists.
                    if (orderHeader.Count > 0 && orderHeader[0].Status.ToUpper() == "Y")
                    {
                        // Passes the platform order so that sendGood can inspect its order_stat
                        // before posting.
                        sendGood(generatedOrderID, order);
                        Log("订单:" + generatedOrderID);
                    }

                }

            }
            Log("重发订单结束");

        }

        /// <summary>
        /// Walks pages of 50 from page 1 until a page has no orders, a "no result" response
        /// arrives, or more than five failures have happened. Orders that fail validation are still
        /// returned, with genOrderError set.
        /// </summary>
        public List<Order> GetOrderList(int status, DateTime stime, DateTime ttime)
        {
            List<Order> orders = new List<Order>();


            int pageno = 1;
            int errcount = 0;

            do
            {
                // A new dictionary is built on each pass because page_no changes.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("order_status", status.ToString());
                parameters.Add("page_size", "50");
                parameters.Add("page_no", pageno.ToString());

                // This call is outside the try, so an exception from ClientPOST leaves
                // GetOrderList rather than being counted as a failure.
                string rsp = LEFENGApi.Instance.ClientPOST("lefeng.trades.sold.get", parameters);
                try
                {
                    // Tested on the raw text before parsing. A null rsp throws here and is counted
                    // as a failure.
                    if (rsp.Contains("code_msg_response"))//无结果
                    {
                        break;
                    }
                    JObject jsonobj = JObject.Parse(rsp);
                    // A non-zero code sends mail but does not end the loop. Parsing goes on, and
                    // if the response carries no orders array the loop ends at the else below.
                    if (Tools.Instance.Analysis(jsonobj["order_response"]["code"].ToString().Trim()) != "0")
                    {
                        StringBuilder sba = new StringBuilder();
                        sba.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "拉单队列出错:");
                        sba.AppendLine("</br>");
                        sba.AppendLine("详细:" + rsp);
                        sba.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "拉单出错", sba.ToString());

                    }


                    // If "orders" is present but is not an array, the cast throws and the page
                    // counts as a failure.
                    JArray orderarr = (JArray)jsonobj["order_response"]["orders"];

                    if (orderarr != null && orderarr.Count > 0)
                    {

                        for (int p = 0; p < orderarr.Count; p++)
                        {
                            // Each element is parsed again into its own JObject before its fields
                            // are read.
                            JObject job = JObject.Parse(orderarr[p].ToString());
                            Order order = new Order();
                            #region 主信息
                            try
                            {

                                order.deal_code = Tools.Instance.Analysis(job["id"].ToString());
                                order.order_stat = Tools.Instance.Analysis(job["order_status"].ToString());//3:等待出库状态,7:已出库,4:被挂起,5:已取消
                                order.buyer_name = Tools.Instance.Analysis(job["receiver_name"].ToString());
                                string email = "LEFENG@selbevo.com";
                                // A missing JSON field gives a null token, so calling ToString
                                // throws and the catch keeps the earlier value. receiver_mail wins
                                // when present. Otherwise the mobile-based value is kept, and
                                // otherwise the default.
                                try
                                {
                                    email = Tools.Instance.Analysis(job["receiver_mobile"].ToString()) + "@selbevo.com.cn";
                                }
                                catch { }
                                try
                                {
                                    email = Tools.Instance.Analysis(job["receiver_mail"].ToString());

                                }
                                catch { }
                                order.buyer_uin = email;
                                if (Tools.Instance.Analysis(job["pay_status"].ToString().Trim()) != "2")
                                {
                                    order.genOrderError = "订单的支付状态有异常,请程序员查看!";
                                    orders.Add(order);
                                    continue;
                                }

                                // A non-numeric pay_type makes int.Parse throw, and the order gets
                                // that exception as its error.
                                int pay_type = int.Parse(Tools.Instance.Analysis(job["pay_type"].ToString()));
                                //1 为货到付款 2为银行转账
                                if (pay_type == 1)
                                    order.dealPayTypeDesc = "货到付款";
                                else
                                    order.dealPayTypeDesc = "工商银行银行转账";


                                order.create_time = Tools.Instance.Analysis(job["created_at"].ToString());
                                // confirm_pay_date is optional. If it is missing, pay_time is left
                                // unset.
                                try
                                {
                                    order.pay_time = Tools.Instance.Analysis(job["confirm_pay_date"].ToString());
                                }
                                catch { }
                                try
                                {
                                    // invoice_info is filled only when the invoice title is
                                    // non-empty.
                                    order.invo_title = Tools.Instance.Analysis(job["invoice"].ToString().Trim());//发票抬头
                                    if (!string.IsNullOrEmpty(order.invo_title))
                                    {
                                        order.invoice_info = "发票抬头:" + order.invo_title + " 明细";//发票信息
                                    }
                                }
                                catch
                                { }
                                string ToRemarks = "";
                                try
                                {
                                    ToRemarks = Tools.Instance.Analysis(job["memo"].ToString().Trim());
                                }
                                catch
                                { }
                                order.Remark = ToRemarks;
                                try
                                {
                                    order.receive_mobile = Tools.Instance.Analysis(job["receiver_mobile"].ToString().Trim());
                                }
                                catch
                                {
                                    order.receive_mobile = "";
                                }
                                order.receive_name = Tools.Instance.Analysis(job["receiver_name"].ToString().Trim());
                                try
                                {
                                    order.receive_tel = "";
                                }
                                catch { order.receive_tel = ""; }
                                try
                                {
                                    order.receive_postcode = Tools.Instance.Analysis(job["receiver_zipcode"].ToString().Trim());
                                }
                                catch { order.receive_postcode = ""; }



                                string full_address = Tools.Instance.Analysis(job["receiver_addr"].ToString().Trim());
                                order.receive_addr = full_address;

                                // receiver_province is required. If it is missing, the exception
                                // turns into the order's genOrderError.
                                order.province = Tools.Instance.Analysis(job["receiver_province"].ToString().Trim());
                                // All area parsing shares one try. If receiver_area is missing,
                                // city and district stay unset, and the municipality rule below is
                                // skipped as well.
                                try
                                {
                                    string receiver_area = Tools.Instance.Analysis(job["receiver_area"].ToString().Trim());
                                    string[] citys = receiver_area.Split('-');
                                    // For an area such as "A-B(1,2)", city becomes "A" and
                                    // district becomes "B". Text from "(" onward is cut away.
                                    order.city = citys[0];
                                    if (citys.Length > 1 && !string.IsNullOrEmpty(citys[1].Trim()))
                                    {
                                        if (citys[1].Contains("("))
                                            order.district = citys[1].Trim().Substring(0, citys[1].Trim().IndexOf("("));//receiver_area 如果是浙江 义乌市 绣湖镇(312,335)
                                        else
                                            order.district = citys[1].Trim();
                                    }
                                    // For provinces whose name contains Chongqing, Tianjin,
                                    // Beijing or Shanghai, the city is set to the province name,
                                    // replacing the first area part.
                                    if (order.province.Contains("重庆") || order.province.Contains("天津") || order.province.Contains("北京") || order.province.Contains("上海"))
                                    {
                                        order.city = order.province;
                                    }

                                }
                                catch { }

                                // Amounts arrive in hundredths. For example, deliver_pay "800"
                                // gives a freight of 8.00.
                                order.freight = (decimal.Parse(Tools.Instance.Analysis(job["deliver_pay"].ToString().Trim())) / 100);//运费
                                order.totalCash = (decimal.Parse(Tools.Instance.Analysis(job["had_pay"].ToString().Trim())) / 100);
                                decimal totalPrice = (decimal.Parse(Tools.Instance.Analysis(job["total_pay"].ToString().Trim())) / 100);
                                #endregion
                                #region 详细信息

                                // If item_list is missing, jitemarr is null, and reading Count
                                // throws into the order's error.
                                JArray jitemarr = (JArray)job["item_list"];


                                // Running sum of price times quantity over all items, checked
                                // against the order totals below.
                                decimal gdspri = 0;
                                for (int j = 0; j < jitemarr.Count; j++)
                                {

                                    string iid = "";
                                    try
                                    {
                                        iid = Tools.Instance.Analysis(jitemarr[j]["item_code"].ToString().Trim());
                                    }
                                    catch
                                    {
                                        iid = "";
                                    }
                                    // Only codes of exactly 12 characters go through
                                    // ChangeBarcodeSkun. Other lengths are kept as they are.
                                    if (iid.Length == 12)
                                    {
                                        iid = Tools.Instance.ChangeBarcodeSkun(iid);
                                    }

                                    // With no item code, the first 10 characters of the item name
                                    // stand in. A name shorter than 10 characters is used whole.
                                    if (string.IsNullOrEmpty(iid))
                                    {
                                        iid = Tools.Instance.Analysis(jitemarr[j]["item_name"].ToString().Trim());
                                        if (iid.Length > 10)
                                            iid = iid.Substring(0, 10);
                                    }

                                    string title = Tools.Instance.Analysis(jitemarr[j]["item_name"].ToString());
                                    int num = int.Parse(Tools.Instance.Analysis(jitemarr[j]["item_quantity"].ToString()));
                                    // Also in hundredths. For example, "5000" becomes 50.00.
                                    decimal price = ((decimal.Parse(Tools.Instance.Analysis(jitemarr[j]["item_price"].ToString())) / 100));

                                    order.item_list.Add(new  OrderItem(iid, 0, price, num, title, ""));

                                    gdspri += price * num;
                                }
                                #endregion
                                // Example: two items at 50.00 give 100.00, had_pay 10800 gives
                                // 108.00 and freight is 8.00, and 108.00 − 8.00 = 100.00 passes.
                                // If both checks fail, the second message overwrites the first.
                                if (gdspri != (order.totalCash - order.freight))
                                {
                                    order.genOrderError = "总金额不相等,请查看拉单程序";
                                }
                                if (totalPrice != order.totalCash)
                                {
                                    order.genOrderError = "应付金额不等于总金额,请查看拉单程序";
                                }
                            }
                            catch (Exception e)
                            {
                                // The full exception text, including the stack trace, becomes the
                                // error that SaveOrderDetail mails.
                                order.genOrderError = e.ToString();
                            }

                            orders.Add(order);
                        }//for
                    }//if 
                    else
                    {
                        break;
                    }
                    // The page advances only after a page has been handled without an exception.
                    pageno = pageno + 1;
                }
                catch
                {
                    // pageno is not advanced, so the same page is requested again on the next
                    // pass.
                    errcount = errcount + 1;

                }
                // errcount is never reset and adds up across pages. The sixth failure ends the
                // loop, and the orders gathered so far are returned.
                if (errcount > 5)
                {
                    break;
                }

            } while (true);


            return orders;

        }

        /// <summary>
        /// Saves one downloaded order locally, unless it carries an error or was already imported.
        /// Exceptions are logged with "F" and not rethrown.
        /// </summary>
        public void SaveOrderDetail(Order order)
        {
            try
            {
                // Orders with a parse or validation error are only reported by mail and never
                // saved.
                if (!string.IsNullOrEmpty(order.genOrderError))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "拉单出错:" + order.genOrderError);
                    sb.AppendLine("</br>");
                    sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                    sb.AppendLine("</br>");
                    sb.AppendLine("订单详细:" + order.Remark);
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "拉单出错", sb.ToString());
                    return;
                }
                // Because errors return above, the else branch is reached only for an order with
                // no items.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    string generatedOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(LEFENGSetting.UNION_MALL_ID, order.deal_code);
                    // Saving only when no local ID exists makes repeated downloads of the same
                    // deal_code a no-op.
                    if (string.IsNullOrEmpty(generatedOrderID))
                    {
                        generatedOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                        Log(LEFENGSetting.UNION_MALL_ID + "拉单开始:" + generatedOrderID + ":" + order.deal_code);
                        // The order is saved under the new ID before any properties are attached
                        // to that ID.
                        MyController.SaveOrder(order, generatedOrderID, LEFENGSetting.UNION_MALL_ID);
                        // CODPM is written only when CodPrice is non-zero. GetOrderList does not
                        // set CodPrice.
                        if (order.CodPrice != 0)
                        {
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(generatedOrderID, "CODPM", order.CodPrice.ToString());
                        }

                        // An order whose reported status is not "3" is still saved, but it is held
                        // at once with HBACK, and a mail lists the status codes.
                        if (order.order_stat != "3")
                        {

                            OrderManager.Instance.SaveOrderPropertye(generatedOrderID, "HBACK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));


                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "拉单出错:");

                            sb.AppendLine("</br>");
                            sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("Eshop单号:" + generatedOrderID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细:订单状态不正确,状态是:" + order.order_stat);
                            sb.AppendLine("</br>");
                            sb.AppendLine("已经将订单HOLD单");
                            sb.AppendLine("</br>");
                            sb.AppendLine("状态参考:3:等待出库,7:已出库,4:已挂起,5:已取消,8:已完成");
                            sb.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "拉单出错", sb.ToString());

                        }
                        Log(LEFENGSetting.UNION_MALL_ID + "拉单完成:" + generatedOrderID + ":" + order.deal_code);
                    }
                }
                else
                {

                    Log(LEFENGSetting.UNION_MALL_ID + "调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F"); ;
                }
            }
            catch (Exception e)
            {
                Log(e.Message, "F");
            }

        }
        /// <summary>
        ///  订单发货
        /// </summary>
        /// <param name="orderid"></param>
        private void sendGood(string orderid)
        {
            // Confirms shipment of a local order to the platform. If the express company lookup
            // throws, it logs and returns without posting. A non-"0" response code, or a response
            // that cannot be parsed, is mailed.
            Log("标记发货:" + orderid);
            string union_orderid = MyController.GetUnionMallOrderID(orderid);
            // GetExpressNo receives the local order ID, and its result is passed both to the
            // company lookup and as carriage_no.
            string express_number = myController.GetExpressNo(orderid);
            string express_company = "";
            try
            {
                express_company = MyController.GetShipCompanyName_LEFENG(orderid, express_number);
            }
            catch
            {
                Log("没有快递公司信息", "F");
                return;
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("order_id", union_orderid);
            parameters.Add("deliver_id", express_company);
            parameters.Add("carriage_no", express_number);
            string rsp = LEFENGApi.Instance.ClientPOST("lefeng.logistics.confirm", parameters);

            try
            {
                JObject jsonobj = JObject.Parse(rsp);

                // Only a code of "0" counts as success. Any other code is mailed together with the
                // raw response.
                if (Tools.Instance.Analysis(jsonobj["send_goods_response"]["code"].ToString().Trim()) != "0")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "发货出错:" + orderid);
                    sb.AppendLine("</br>");
                    sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + union_orderid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细:" + rsp);
                    sb.AppendLine("</span>");

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "发货出错", sb.ToString());
                    Log("标记发货失败:" + rsp, "F");
                }
                else
                {
                    Log("标记发货成功");
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "发货出错:" + orderid);
                sb.AppendLine("</br>");
                sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + union_orderid);
                sb.AppendLine("</br>");
                // rsp is tested for null because a null response also ends up in this catch.
                if (rsp != null)
                    sb.AppendLine("详细:" + rsp);
                sb.AppendLine("</br>");
                sb.AppendLine(ex.ToString());
                sb.AppendLine("</span>");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "发货出错", sb.ToString());
            }




        }
        /// <summary>
        /// Same express company lookup as the other overload, but it posts the confirmation only
        /// when the platform order's order_stat is "3". Other statuses go to the return and
        /// exchange handling.
        /// </summary>
        private void sendGood(string orderid, Order order)
        {
            Log("标记发货:" + orderid);
            string union_orderid = MyController.GetUnionMallOrderID(orderid);
            string express_number = myController.GetExpressNo(orderid);
            string express_company = "";
            // The company lookup comes before the status check, so a failed lookup returns even
            // for orders that would not be posted.
            try
            {
                express_company = MyController.GetShipCompanyName_LEFENG(orderid, express_number);
            }
            catch
            {
                Log("没有快递公司信息", "F");
                return;
            }
            if (order.order_stat != "3")
            {
                Log("订单状态:" + order.order_stat);
                // RETUN and RORDR are local order properties. RORDR takes priority, and if neither
                // is set nothing is done.
                string b = UMOrderBLL.Instance.GetOrderProperty(orderid, "RETUN");
                string c = UMOrderBLL.Instance.GetOrderProperty(orderid, "RORDR");
                if (!string.IsNullOrEmpty(c))
                {
                    Log("退换货单不执行发货:" + b + c);
                }
                else if (!string.IsNullOrEmpty(b))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "换货发货" + orderid);

                    sb.AppendLine("</br>");
                    sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + union_orderid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("换货已经发出,麻烦到后台进行标记换货快递号");

                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "换货发货", sb.ToString());
                }
            }
            else
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("order_id", union_orderid);
                parameters.Add("deliver_id", express_company);
                parameters.Add("carriage_no", express_number);
                string rsp = LEFENGApi.Instance.ClientPOST("lefeng.logistics.confirm", parameters);

                try
                {
                    JObject jsonobj = JObject.Parse(rsp);

                    if (Tools.Instance.Analysis(jsonobj["send_goods_response"]["code"].ToString().Trim()) != "0")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "发货出错:" + orderid);
                        sb.AppendLine("</br>");
                        sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + union_orderid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细:" + rsp);
                        sb.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "发货出错", sb.ToString());
                        Log("标记发货失败:" + rsp, "F");
                    }
                    else
                    {
                        Log("标记发货成功");
                    }
                }
                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "发货出错:" + orderid);
                    sb.AppendLine("</br>");
                    sb.AppendLine(LEFENGSetting.UNION_MALL_ID + "订单号:" + union_orderid);
                    sb.AppendLine("</br>");
                    if (rsp != null)
                        sb.AppendLine("详细:" + rsp);
                    sb.AppendLine("</br>");
                    sb.AppendLine(ex.ToString());
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C"), LEFENGSetting.UNION_MALL_ID + "发货出错", sb.ToString());
                }
            }




        }
        /// <summary>
        /// 获取物流公司列表
        /// </summary>
        public void GetLogistics()
        {
            // Posts "lefeng.logistics.companies.get" with an empty parameter set.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string rsp = LEFENGApi.Instance.ClientPOST("lefeng.logistics.companies.get", parameters);
        }

        public void DownLoadComplate()
        {
            // Status 8 is listed as "completed" in the status reference that SaveOrderDetail
            // mails.
            List<Order> orderList = GetOrderList(8, DateTime.Parse("2014-04-01"), DateTime.Parse("2014-05-01"));
        }
    }
}
