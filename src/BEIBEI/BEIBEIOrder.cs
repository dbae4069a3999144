/*
 * Imports orders from the BEIBEI mall, reports their shipment back to it and records refunds, all
 * through `BEIBEIApi.Instance.apiclick` calls whose JSON replies are read with Json.NET. Download
 * pages through order ids changed in the last 15 days and fetches each unseen order's detail with
 * GetOrderBEIBEI. That detail is mapped into an Order with OrderItem lines, checked against the
 * mall's total and saved through the shared lazily created OrderController. Completed skips return
 * or exchange orders and asks the mall for the current status through CheckOrderStat before
 * calling SendGood. RefundOrderMark pages the refund list and stores a refund note per entry. API
 * and parsing failures are reported by mail to addresses looked up with
 * `Tools.Instance.GetEmailRole` for this mall id, and by Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using System.Diagnostics;
using UnionMallEntity;
using Tiger.Common;
using System.Web;
using System.Data.SqlClient;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using System.Text;
using System.Security.Cryptography;
using System.Data.SqlTypes;

namespace UnionMallSync.BEIBEI
{
    /// <summary>
    /// Each public entry point works independently; the only state kept between calls is the
    /// OrderController instance and the last progress message.
    /// </summary>
    public class BEIBEIOrder : Handler,ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read.
        /// </summary>
        OrderController myController = null;
        public void Download()
        {
            //新单据
            
            downloadorder();
        }
        public void SaveOrder()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Ships one local order, logging start and end; nothing is returned, so the outcome is
        /// known only from the log entries.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("BEIBEI发货程序开始:" + OrderID);
            bool isSuccess = false;
            string Message = string.Empty;

            // A value in either the RETUN or RORDR property marks a return or exchange order, and
            // such orders are never shipped from here.
            string ret1 = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string ret2 = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
            if (!string.IsNullOrEmpty(ret1) || !string.IsNullOrEmpty(ret2))
            {
                Log("退换货单不执行发货:" + ret1 + ret2);
                return;
            }
            
            // CheckOrderStat returns false only when the mall reports the order as already shipped
            // or closed, so SendGood is skipped in those two cases.
            if (CheckOrderStat(OrderID))
            {
                isSuccess = MyController.SendGood(OrderID, ref Message);
                
                // A failure whose message mentions duplicate or earlier shipping is logged with
                // "F"; any other failure is logged with "R", and its log text says shipping will
                // be retried.
                if (!isSuccess)
                {
                    //出现重复发货或者重复操作的时候，不需要重新发货
                    if (Message.Contains("重复发货") || Message.Contains("已经发货"))
                    {
                    Log("BEIBEI发货出错(" + OrderID + ") 错误信息：" + Message, "F");
                    }
                    else
                    {
                        Log("BEIBEI发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + Message, "R"); 
                    }
                }
                else
                {
                    Log("BEIBEIOrder Completed(" + OrderID + ")执行成功!");
                }

            }
            else
            {
                Log("BEIBEI发货状态:" + OrderID + "已经发货");
            }

            Log("BEIBEI发货程序结束:" + OrderID);
        }
        public void Cancel()
        {
           
           throw new NotImplementedException();
        }
        public void Cancel(string orderid)
        {

        }
        public void Refund()
        {
            throw new NotImplementedException();
        }
        public void ClearSendGood()
        {
            throw new NotImplementedException();
        }
        public void GotAPayment(string OrderID)
        {
            throw new NotImplementedException();
        }
        public void VerifyOrder(string OrderID)
        { 
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rescans mall orders with status "1" from the last 15 days and re-runs Completed for
        /// those already processed locally; the cache is cleared first so the header lookups below
        /// read current data.
        /// </summary>
        public void ReCompleted(string order)
        {
            OrderManager.Instance.RemoveAllOrderCache();
            List<string> t = GenOrderList("1");
            Log("开始扫描订单,共:" + t.Count.ToString());
            for (int i = 0; i < t.Count; i++)
            {
                try
                {
                    Log("第" + i.ToString() + "个," + t[i]);
                    string OrderID = OrderManager.Instance.GetGenedOrderID(BEIBEISetting.UNION_MALL_ID, t[i]);
                    if (!string.IsNullOrEmpty(OrderID))
                    {
                        OrderDS.OrderHeaderDataTable dtOrderHeader = OrderManager.Instance.GetDTOrderHeader(OrderID);
                        if (dtOrderHeader.Count > 0)
                        {
                            // Reships only when the local header Status is "Y" and the trimmed
                            // express number is longer than 5 characters; for example "SF123" (5
                            // characters) is skipped and "SF1234" goes ahead.
                            if (dtOrderHeader[0].Status == "Y" && dtOrderHeader[0].ExpressNo.Trim().Length > 5)
                            {
                                string Message = string.Empty;
                                this.Completed(OrderID);
                            }
                        }
                    }
                    else
                    {
                        Debug.Write(t[i] + "\n");
                    }
                    Debug.Write("进度:" + i.ToString() +"\n"+ t[i] + "\n");
                }
                catch
                {
                    // Errors on one order are caught here so the scan continues with the next id;
                    // the logged index i counts from 0.
                    Log(t[i] + "出错" + i.ToString(), "F");
                }
            }
            Log("扫描结束");
        }

  
        /// <summary>
        /// Returns true ("go ahead and ship") unless the mall's detail shows status "2" or "4".
        /// </summary>
        public bool CheckOrderStat(string orderid)
        {
            Log("贝贝网开始检测是否已发货:" + orderid);
            //校验订单状态，如果已发货则跳过
            bool ret = true;
            string SOURC = string.Empty;
            // The CREFE property holds the mall order id; when it is missing, SOURC stays empty
            // and the detail lookup is made with an empty oid.
            OrderDS.OrderPropertyRow drp3 = OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "CREFE");
            if (drp3 != null)
            {
                SOURC = drp3.Value.Trim();
            }

            // Apart from API failure, GetOrderBEIBEI also returns null when the amounts do not add
            // up or parsing throws, so those cases also let shipping continue.
            Order _order = GetOrderBEIBEI(SOURC);
            if (_order == null)
            {
                Log("贝贝网订单状态查询失败,继续发货:" + orderid);
                return ret;
            }

            // Status "2" is treated as already shipped by the mall.
            if (_order.MallOrderStatus == "2")
            {
                Log("贝贝网已经执行过发货:" + orderid);
                ret = false;
            }
            else if (_order.MallOrderStatus == "4")
            {
                // Status "4" is handled as a closed order: shipping is blocked and a warning mail
                // goes out, because the log and mail text say the goods may already be on their
                // way.
                ret = false;
                StringBuilder sbMail = new StringBuilder();

                sbMail.AppendLine("<span>贝贝网发货出现关闭订单,已经发货:");
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("出错信息:" + "警告,货物已经发货,但是贝贝网后台订单为关闭订单!发货同事必需馬上跟進抽起货物! 避免公司損失及跟進后回覆贝贝网同事");
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("详细参数: ");
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("商城订单编号= " + SOURC);
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("其他参数: " + orderid);
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("操作人:" + Environment.UserName);
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("操作机号:" + Environment.MachineName);
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("</span>");
                string title = "警告! 發貨同事馬上抽起以下贝贝网訂單" + orderid + "包裹,  货物已经发货,但是贝贝网后台订单为关闭订单!";
                // The copy list is the role lookup for "C" followed by two fixed extra addresses,
                // separated by semicolons.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C") + "delivery@shop-mail.example;service@shop-mail.example;",
                            title,
                            sbMail.ToString());
            }
            return ret;

        }

        /// <summary>
        /// Imports every order id returned by GenOrderList with its default status "1"; ids already
        /// imported are skipped inside DownLoadTradeDetailNew.
        /// </summary>
        public void downloadorder()
        {

            List<string> orderids = GenOrderList();
            foreach (String s in orderids)
            {
                Debug.WriteLine(s);
                DownLoadTradeDetailNew(s);
            }
        }

        /// <summary>
        /// Requests the mall's logistics company list; JObject.Parse throws if the reply is not
        /// JSON.
        /// </summary>
        public void getExpressCompany()
        {
            IDictionary<String, String> param = new Dictionary<String, String>();
            param.Add("method", "beibei.outer.logistics.company.get");
            String result = BEIBEIApi.Instance.apiclick(param);
            JObject json = JObject.Parse(result);

        }
        #region 函数

        /// <summary>
        /// 获取订单号
        /// </summary>
        /// <param name="stat"></param>
        /// <returns></returns>
        private List<string> GenOrderList(string stat = "1")
        {
            // Ids are kept in first-seen order, and Contains prevents a duplicate when an order
            // shows up on more than one page.
            List<string> tids = new List<string>();

            IDictionary<String, String> param = new Dictionary<String, String>();
            param.Add("method", "beibei.outer.trade.order.get");
            if (!String.IsNullOrEmpty(stat)) param.Add("status", stat);
            param.Add("time_range", "modified_time");
            // Converts local time to UTC ticks, subtracts the tick count of the Unix epoch and
            // divides by 10,000,000 ticks per second to get Unix seconds; for example
            // 638,000,000,000,000,000 ticks gives (638,000,000,000,000,000 −
            // 621,355,968,000,000,000) / 10,000,000 = 1,664,403,200.
            param.Add("start_time", ((DateTime.Now.AddDays(-15).ToUniversalTime().Ticks - 621355968000000000L) / 10000000).ToString());
            param.Add("end_time", ((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000).ToString());
            param.Add("page_size", "40"); //每次拉40个
            param.Add("page_no", "1");   //分页

            // The loop has no upper bound and ends only on a reply whose count is 0 or whose
            // success flag is not true.
            for (int i = 1; ; i++)
            {
                param["page_no"] = i.ToString();
                String result = BEIBEIApi.Instance.apiclick(param);
                JObject ordersingl = JObject.Parse(result);

                // Nothing here catches exceptions, so a reply without a "success" key, or one that
                // is not JSON, throws to the caller and the ids gathered so far are lost.
                if (ordersingl["success"].ToString().ToUpper() == "TRUE")
                {
                    int count = int.Parse(ordersingl["count"].ToString());
                    if (count == 0)
                    {
                        break;
                    }
                    JArray results = JArray.Parse((ordersingl["data"].ToString()));
                    foreach (JObject orders in results)
                    {
                        string tid = (orders["oid"]).ToString();
                        // Each data entry must have an "oid"; a missing one throws here.
                        if (!tids.Contains(tid)) tids.Add(tid);
                    }
                }
                else
                {
                    // On a failed page the raw reply is mailed and paging stops, and the ids
                    // collected from earlier pages are still returned.
                    StringBuilder sbMail = new StringBuilder();

                    sbMail.AppendLine("<span>BEIBEI 运行拉单方法时出错:");
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("错误信息: " + result);
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("操作人:" + Environment.UserName);
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("操作机号:" + Environment.MachineName);
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C"),
                                "BEIBEI 运行GenOrderList方法时出错 " + Tools.Instance.AppName(),
                                sbMail.ToString());
                    break;
                }
            }
            return tids;
        }

        #endregion


        /// <summary>
        /// Creates one OrderController on first access and reuses it for every later call on this
        /// instance.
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
        /// Holds the latest import progress message and is overwritten for each order.
        /// </summary>
        string processMsg = "";

        /// <summary>
        /// Imports one mall order unless a local order id has already been generated for it.
        /// </summary>
        public void DownLoadTradeDetailNew(string tradeid)
        {
            
            // A non-empty result means this mall order was imported before, so the method returns
            // without calling the mall.
            string OrderID = OrderManager.Instance.GetGenedOrderID(BEIBEISetting.UNION_MALL_ID, tradeid);
            if (!string.IsNullOrEmpty(OrderID))
            {
                return;
            }
            else
            {
                
                Order _order = GetOrderBEIBEI(tradeid);
                Debug.Write("\n下载订单详情:" + tradeid);
                // An order is saved only if the detail came back, carries no genOrderError text
                // and has at least one item line.
                if (_order != null && string.IsNullOrEmpty(_order.genOrderError) && _order.item_list.Count > 0)
                {
                    //1未付款，0已付款
                    int STATUS = 0;
                    // Only mall status "1" counts as unpaid; every other status, such as "2" or
                    // "4", is imported as paid.
                    if (_order.MallOrderStatus == "1")
                    {
                        STATUS = 1;
                    }

                    // The new local id is generated before anything is saved, because the WAITP
                    // property and SaveOrder both need it.
                    string orderid = OrderManager.Instance.GenNewUnionMallOrderID();

                    processMsg = "BEIBEI拉单开始:" + orderid + ":" + _order.deal_code;

                    Log(processMsg);

                    if (STATUS == 0)//已付款
                    {
                        //处理付款单，不能自动取消
                        OrderManager.Instance.SaveOrderPropertye(orderid, "WAITP", "Y");
                    }

                    // The WAITP property for a paid order is written before this call, so it stays
                    // on the new id even if SaveOrder throws.
                    MyController.SaveOrder(_order, orderid, BEIBEISetting.UNION_MALL_ID);

                    processMsg = "BEIBEI拉单完成:" + orderid + ":" + _order.deal_code;
                    Log(processMsg);
                    Debug.Write("完成一次拉单:" + orderid);
                }
                else
                {
                    // A null detail is not logged here; only an order with error text or an empty
                    // item list reaches this log.
                    if (_order != null)
                    {
                        Log("BEIBEI调用API失败错误信息：" + _order.deal_code + ":" + _order.genOrderError, "F");
                    }
                }
            }

        }

        /// <summary>
        /// Maps the mall's order detail JSON into an Order; on success all lines are included and
        /// the item amounts match the total.
        /// </summary>
        private Order GetOrderBEIBEI(string tid)
        {
            Order _order = new Order();
            try
            {
                IDictionary<string, string> param = new Dictionary<string, string>();
                param.Add("method", "beibei.outer.trade.order.detail.get");
                param.Add("oid", tid);
                string result = BEIBEIApi.Instance.apiclick(param);
                JObject detail = JObject.Parse(result);
                if (detail["success"].ToString().ToUpper() != "TRUE")
                {
                    // A null return means the mall call failed or returned no data. Callers must
                    // check for it: CheckOrderStat treats a null result as not yet shipped and
                    // lets the shipping go ahead.
                    return null;
                }
                // An empty "data" value also counts as no order.
                if (detail["data"].ToString() == "")
                {
                    return null;
                }

                
                // If "data" is not a JSON object this cast throws, and the catch below mails the
                // error and returns null.
                JObject orders = (JObject)detail["data"];
                _order.buyer_uin = orders["user"] == null ? string.Empty : (orders["user"]).ToString().Trim();
                // Buyer name is taken from "nick", then "receiver_name", then empty; apostrophes
                // in it and in the remark are replaced with spaces.
                _order.buyer_name = orders["nick"] == null ?(orders["receiver_name"]==null ? string.Empty : (orders["receiver_name"]).ToString().Trim()):(orders["nick"]).ToString().Trim();
                _order.buyer_name = _order.buyer_name.Replace("'", " ");
                _order.Remark = orders["remark"] == null ? string.Empty : (orders["remark"]).ToString().Trim();
                _order.Remark = _order.Remark.Replace("'", " ");
                _order.MallOrderStatus = (orders["status"]).ToString();
                _order.deal_code = tid;
                string create_time = (orders["create_time"]).ToString();
                string pay_time = orders["pay_time"] == null ? string.Empty : (orders["pay_time"]).ToString().Trim();
                // A missing or blank pay time is set to a fixed 1980 value so that pay_time is
                // never empty.
                if (string.IsNullOrEmpty(pay_time.Trim())) pay_time = "1980-01-01 00:00:00";
                _order.create_time = create_time;
                _order.pay_time = pay_time;
                // The payment description is fixed and does not come from the reply.
                _order.dealPayTypeDesc = "支付宝支付";

                // When the address is empty, province, city and district are left unset on the
                // order.
                string receiver_address = orders["receiver_address"] == null ? string.Empty : (orders["receiver_address"]).ToString().Trim();
                if (!string.IsNullOrEmpty(receiver_address))
                {
                    string[] sArray = receiver_address.Split(' ');
                    string _province = orders["province"] == null ? string.Empty : (orders["province"]).ToString().Trim();
                    string _province_city = orders["city"] == null ? string.Empty : (orders["city"]).ToString().Trim();
                    string _province_district = orders["county"] == null ? string.Empty : (orders["county"]).ToString().Trim();
                    string _receive_addr = "";
                    // The space-separated address is parsed only when the reply has no "city";
                    // otherwise the province, city and county fields are used as sent.
                    if (string.IsNullOrEmpty(_province_city))
                    {
                        // Four or more parts, e.g. "P C D street", give province P, city C and
                        // district D.
                        if (sArray.Length > 3)
                        {
                            _province = sArray[0].ToString();
                            _province_city = sArray[1].ToString();
                            _province_district = sArray[2].ToString();
                            _receive_addr = receiver_address;
                        }
                        else if (sArray.Length == 3)
                        {
                            // Exactly three parts set province and city, while the district keeps
                            // the value of the "county" field.
                            _province = sArray[0].ToString();
                            _province_city = sArray[1].ToString();
                            _receive_addr = receiver_address;
                        }
                        else if (sArray.Length == 2)
                        {
                            // Two parts set the province; the city is then cut from the second
                            // part up to and including the first "市", or else "自治州". For example
                            // "YY市ZZ路1号" gives "YY市".
                            _province = sArray[0].ToString();
                            _receive_addr = sArray[1].ToString();
                            try
                            {
                                if (_receive_addr.Contains("市"))
                                {
                                    _province_city = _receive_addr.Substring(0, _receive_addr.IndexOf("市") + 1);
                                }
                                else if (_receive_addr.Contains("自治州"))
                                {
                                    _province_city = _receive_addr.Substring(0, _receive_addr.IndexOf("自治州") + 3);
                                }
                            }
                            catch
                            { }
                        }
                    }
                    // receive_addr always receives the full original address string, whichever
                    // branch ran.
                    _order.province = _province;
                    _order.city = _province_city;
                    _order.district = _province_district;
                    _order.receive_addr = receiver_address;
                }
                _order.receive_name = orders["receiver_name"] == null ? string.Empty : (orders["receiver_name"]).ToString().Trim();
                _order.receive_mobile = orders["receiver_phone"] == null ? string.Empty : (orders["receiver_phone"]).ToString().Trim();
                _order.receive_postcode = "";
                _order.receive_tel = "";

                // An invoice is recorded as needed if either the name or the type is present;
                // invo_title is set only in that case.
                string invoice_name = orders["invoice_name"] == null ? string.Empty : (orders["invoice_name"]).ToString().Trim();
                string invoice_type = orders["invoice_type"] == null ? string.Empty : (orders["invoice_type"]).ToString().Trim();
                if (string.IsNullOrEmpty(invoice_name) && string.IsNullOrEmpty(invoice_type))
                {
                    _order.invoice_info = "不需要开具发票";
                }
                else
                {
                    string invoicemessage = "需要开具发票  发票抬头：" + invoice_name;
                    _order.invoice_info = invoicemessage;
                    _order.invo_title = invoice_name;
                }
                // A missing or non-numeric total or shipping fee throws and ends in the catch
                // below.
                _order.totalCash = decimal.Parse((orders["total_fee"]).ToString());
                _order.freight = decimal.Parse((orders["shipping_fee"]).ToString());
                List<OrderItem> orditms = new List<OrderItem>();
                decimal total = 0;

                JArray skus = JArray.Parse((orders["item"]).ToString());
                foreach (JObject sku in skus)
                {
                    decimal cost;
                    cost = 0;
                    // Each item needs total_fee, num, outer_id and sku_id; a missing key throws
                    // and the whole order is rejected.
                    decimal total_fee = decimal.Parse((sku["total_fee"]).ToString());
                    int num = int.Parse((sku["num"]).ToString());
                    // The unit price is the line total divided by the quantity, e.g. 10 / 3 =
                    // 3.3333333333333333333333333333 in decimal; a quantity of 0 throws
                    // DivideByZeroException.
                    cost = total_fee / decimal.Parse(num.ToString());
                    string skn = (sku["outer_id"]).ToString();
                    string iid = (sku["sku_id"]).ToString();
                    // When outer_id is empty, the local SKU is looked up by the mall's sku_id.
                    if (string.IsNullOrEmpty(skn))
                        skn = UMOrderBLL.Instance.GetSkunBySite(iid, BEIBEISetting.UNION_MALL_ID);
                    // The line total is summed as sent, since multiplying the unit price back by
                    // num can differ from it when the division does not come out even.
                    total += total_fee;
                    OrderItem orditm = new OrderItem();
                    orditm.skun = skn;
                    orditm.item_RetailPrice = cost;
                    orditm.item_Count = num;
                    orditms.Add(orditm);
                }

                _order.item_list = orditms;

                // Exact decimal equality is required: total 105 with freight 5 and lines summing
                // to 100 passes, but 104.99 fails, a mail is sent and the order is not imported.
                if (_order.totalCash != _order.freight + total)
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C"),
                                "BEIBEI 提取订单出错 ",
                                tid + " 金额不对,请尽快检查程序,该订单暂不拉单");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception during the call or the mapping is logged and mailed with the mall
                // id, and null is returned.
                Log("提取订单出错:" + ex.Message);
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C"),
                                    "BEIBEI 提取订单出错 ",
                                    tid + " " + ex.Message);
                return null;
            }
            return _order;
        }


        #region 退款处理

        /// <summary>
        /// Holds one refund entry: the mall order id (OID), the refund id (ID), IID and the item
        /// title.
        /// </summary>
        public class beibeirefundOrder
        {
            private string _oid;
            private string _id;
            private string _iid;
            private string _title;

            public string OID { get { return _oid; } set { _oid = value; } }
            public string ID { get { return _id; } set { _id = value; } }
            public string IID { get { return _iid; } set { _iid = value; } }
            public string TITLE { get { return _title; } set { _title = value; } }

            public beibeirefundOrder()
            {
            }
            /// <summary>
            /// The parameters run ID, OID, IID, Title, which is a different order from the property
            /// declarations.
            /// </summary>
            public beibeirefundOrder(string ID, string OID, string IID, string Title)
            {
                _oid = OID;
                _id = ID;
                _iid = IID;
                _title = Title;
            }
        }
        /// <summary>
        /// 售后门户产生退单更新原订单中退货字段
        /// </summary>
        public void RefundOrderMark()
        {
            // Records every refund with status "1" from the last 15 days against its mall order.
            Log("beibei拉退款订单开始:");
            List<beibeirefundOrder> OrderList = new List<beibeirefundOrder>();
            OrderList = GetRefund("1");
            foreach (beibeirefundOrder bo in OrderList)
            {
                // The save is called once per refund entry, with the refund's IID and item title
                // placed in the note text.
                UMOrderBLL.Instance.SaveRefundOrder(BEIBEISetting.UNION_MALL_ID, bo.OID, "顾客申请退款 退款单号:" + bo.IID + " 宝贝名称:" + bo.TITLE);
            }
            Log("beibei拉退款订单结束:");
        }

        /// <summary>
        /// 获取退款单
        /// </summary>
        /// <returns></returns>
        public List<beibeirefundOrder> GetRefund(string status)
        {
            // Everything below is inside the try, so any exception mails the error and returns
            // whatever was collected up to that point.
            List<beibeirefundOrder> tids = new List<beibeirefundOrder>();
            try
            {
            IDictionary<String, String> param = new Dictionary<String, String>();
            param.Add("method", "beibei.outer.refunds.get");
            // A null or empty status omits the filter from the request.
            if (!String.IsNullOrEmpty(status)) param.Add("status", status);
            param.Add("time_range", "modified_time");
            param.Add("start_time", ((DateTime.Now.AddDays(-15).ToUniversalTime().Ticks - 621355968000000000L) / 10000000).ToString());
            param.Add("end_time", ((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000).ToString());
            // Pages are smaller than in GenOrderList, and entries are not de-duplicated, so the
            // same oid can appear more than once.
            param.Add("page_size", "10"); //每次拉10个
            param.Add("page_no", "1");   //分页

            for (int i = 1; ; i++)
            {
                param["page_no"] = i.ToString();
                String result = BEIBEIApi.Instance.apiclick(param);
                JObject ordersingl = JObject.Parse(result);

                if (ordersingl["success"].ToString().ToUpper() == "TRUE")
                {
                    int count = int.Parse(ordersingl["count"].ToString());
                    if (count == 0)
                    {
                        break;
                    }
                    JArray results = JArray.Parse((ordersingl["data"].ToString()));
                    foreach (JObject orders in results)
                    {
                            // Each entry must have oid, id, iid and title; a missing key throws
                            // and ends in the catch below.
                            beibeirefundOrder ro = new beibeirefundOrder();
                            ro.OID = (orders["oid"]).ToString();
                            ro.ID = (orders["id"]).ToString();
                            ro.IID = (orders["iid"]).ToString();
                            ro.TITLE = (orders["title"]).ToString();
                        tids.Add(ro);
                    }
                }
                else
                {
                    // On a failed page the raw reply is mailed and paging stops, keeping the
                    // entries already gathered.
                    StringBuilder sbMail = new StringBuilder();

                    sbMail.AppendLine("<span>BEIBEI 运行拉退货单方法时出错:");
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("错误信息: " + result);
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("操作人:" + Environment.UserName);
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("操作机号:" + Environment.MachineName);
                    sbMail.AppendLine("</br>");
                    sbMail.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C"),
                                "BEIBEI 运行GetRefund方法时出错 " + Tools.Instance.AppName(),
                                sbMail.ToString());
                    break;
                }
            }
          }
            catch (Exception ex)
            {
                // This mail uses the same format as the failed-page mail, but reports the
                // exception message instead of the raw reply.
                StringBuilder sbMail = new StringBuilder();

                sbMail.AppendLine("<span>BEIBEI 运行拉退货单方法时出错:");
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("错误信息: " + ex.Message);
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("操作人:" + Environment.UserName);
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("操作机号:" + Environment.MachineName);
                sbMail.AppendLine("</br>");
                sbMail.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(BEIBEISetting.UNION_MALL_ID, "C"),
                            "BEIBEI 运行GetRefund方法时出错 " + Tools.Instance.AppName(),
                            sbMail.ToString());
            }
            // The list can be empty or partial after a failure; callers cannot tell these cases
            // apart from a complete result.
            return tids;
        }

        #endregion
    }
}
