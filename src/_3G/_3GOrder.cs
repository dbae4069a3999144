/*
 * Synchronises orders between the local order system and the 3G mall. Download asks the mall's XML
 * interface for orders in two passes, turns each into an Order with OrderItem lines, and saves the
 * ones not yet known through the lazily created OrderController. Orders returned by the second
 * pass are cancelled locally instead. Completed, Cancel and GotAPayment send status changes back
 * through OrderStatus. VerifyOrder signs in to the mall's web back office with a SimpleProxy kept
 * in _px, reuses that session across calls, reads the order status from the result pages with the
 * regex fields and stores it with UMOrderBLL.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnionMallEntity;
using UnionMallBll;
using Tiger.Web;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;

namespace UnionMallSync._3G
{
    /// <summary>
    /// 3G订单处理类
    /// </summary>
    public class _3GOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// 模拟请求信息
        /// </summary>
        private SimpleProxy _px = null;
        /// <summary>
        /// 订单号规则
        /// </summary>
        private Regex OrderHead = new Regex("<tr .*?><td>.*?</td><td>(.*?)</td><td>.*?</td><td .*?>.*?</td><td>.*?</td><td>.*?</td><td>.*?</td><td>.*?</td><td>.*?</td><td.*?>.*?</td><td>.*?</td><td><a href=\"(.*?)\" target=\"_blank\">.*?</a></td><td>(.*?)</td></tr>");
        /// <summary>
        /// 订单备注规则
        /// </summary>
        private Regex OrderRemark = new Regex("<br /><p>(.*?)由<b>selbevo</b>添加</p><p .*?><img .*? alt=\"备注\"/>(.*?)</p>");
        /// <summary>
        /// 订单详细规则
        /// </summary>
        private Regex OrderDetail = new Regex("<div><table class=\"order_details\".*?><thead><tr><th.*?>.*?</th></tr></thead><tr><td>.*?</td><td>(.*?)</td></tr></table></div>");
        private OrderController myController;
        /// <summary>
        /// Creates the controller on first use and returns that same instance on every later call.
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
        /// 保存订单
        /// </summary>
        public void SaveOrder()
        {
            // 3G进入不需要保存接口
        }
        /// <summary>
        /// 获取订单
        /// </summary>
        public void Download()
        {
            // 拉单错误邮件
            string sbody = string.Empty;
            // Clears the order cache first so that the order-id lookups below read current data.
            OrderManager.Instance.RemoveAllOrderCache();
            // 3G拉单程序开始
            Log("3G拉单程序开始:");
            // 获取3G待处理订单
            List<Order> orderlist = this.GetOrderList();
            // 3G待处理订单数
            Log("3G订单数量:" + orderlist.Count);
            // 判断并保存订单数据
            foreach (Order order in orderlist)
            {
                // SucceedOrderList is static on OrderController, so deal codes added to it are
                // skipped by every later Download in the same process.
                if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                {
                    // Orders with an error text, or with no items, go to the error branch and are
                    // logged with the "F" level instead of being saved.
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        // An empty result means this deal code has no local order yet, so a new
                        // number is generated and the order is saved.
                        string newunionmallorderid = OrderManager.Instance.GetGenedOrderID(_3GSetting.UNION_MALL_ID, order.deal_code);
                        if (string.IsNullOrEmpty(newunionmallorderid))
                        {
                            // 系统生成流水号
                            newunionmallorderid = OrderManager.Instance.GenNewUnionMallOrderID();
                            // 拉单开始
                            Log("3G拉单开始:" + newunionmallorderid + ":" + order.deal_code);
                            MyController.SaveOrder(order, newunionmallorderid, _3GSetting.UNION_MALL_ID, "CN");
                            // 拉单完成
                            Log("3G拉单完成:" + newunionmallorderid + ":" + order.deal_code);
                        }
                        else
                        {
                            // A local order already exists, so the deal code is remembered and
                            // later runs skip the lookup.
                            OrderController.SucceedOrderList.Add(order.deal_code);
                        }
                    }
                    else
                    {
                        Log("3G拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        sbody += string.Format("3G拉单错误信息：{0}:{1}\r\n", order.deal_code, order.genOrderError);
                    }
                }
            }
            // 3G拉单程序结束
            Log("3G拉单程序结束:");
        }
        /// <summary>
        /// 发货中
        /// </summary>
        /// <param name="OrderID">订单编号</param>
        public void Completed(string OrderID)
        {
            // Pushes status "2"; OrderStatus adds the express number and shipping company only for
            // this status.
            this.OrderStatus(OrderID, "2");
        }
        /// <summary>
        /// 订单取消
        /// </summary>
        public void Cancel()
        {
        }
        /// <summary>
        /// 订单取消
        /// </summary>
        public void Cancel(string OrderID)
        {
            // Status "3" also sends a fixed cancellation message in the Message element.
            this.OrderStatus(OrderID, "3");
        }
        /// <summary>
        /// 申请退款
        /// </summary>
        public void Refund()
        {
            // 3G还没有处理
        }
        public void ClearSendGood()
        {
        }
        /// <summary>
        /// 已付款
        /// </summary>
        /// <param name="OrderID">订单编号</param>
        public void GotAPayment(string OrderID)
        {
            this.OrderStatus(OrderID, "1");
        }
        /// <summary>
        /// 检查3G订单状态和更新时间
        /// </summary>
        public void VerifyOrder(string OrderID)
        {
            // Only records the mall-side status locally; it sends nothing to the mall's XML
            // interface.
            this.GetOrderStat(OrderID);
        }
        /// <summary>
        /// 获取待处理订单
        /// </summary>
        private List<Order> GetOrderList()
        {
            // Makes two request passes. The first asks for status 1 with a fixed early start time.
            // The second sets i to 7, so it asks for status 7 over the last seven days, and i++
            // then ends the loop at 8.
            List<Order> orderlist = new List<Order>();
            // 订单查询 status=0 已下单 status=1已付款
            for (int i = 1; i <= 2; i++)
            {
                // The {3} slot receives the body unchanged, and the md digest is computed over
                // that body alone, so the body must not change after CreateDigest.
                string msg = @"<?xml version=""1.0"" encoding=""utf-8""?><msg><ctrl><agentID>{0}</agentID><md>{1}</md><cmd>{2}</cmd></ctrl>{3}</msg>";
                string body = @"<body>";
                string sy_date = "2011-01-01 00:00:00";
                if (i == 2)
                {
                    i = 7;
                    sy_date = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd 00:00:00");
                }
                // The loop counter is the status value sent, which is 1 on the first pass and 7 on
                // the second.
                body += string.Format(@"<status>{0}</status>", i);
                body += string.Format(@"<StartTime>{0}</StartTime>", sy_date);
                body += string.Format(@"<EndTime></EndTime>");
                body += "</body>";
                // 取得校验数据
                string sDigest = _3GAPI.Instance.CreateDigest(body);
                // 格式化xml
                msg = string.Format(msg, _3GSetting.AgentID, sDigest, _3GSetting.Cmd_DownloadOrder, body);
                // 请求列表
                IDictionary<string, string> fields = new Dictionary<string, string>();
                // The whole XML message travels as the single form field "msg".
                fields.Add("msg", msg);

                // 获取返回报文
                HttpWebResponse response = _3GAPI.Instance.Init(_3GSetting.Url_OrderList, fields, _3GSetting.Coding);
                // A null response skips the pass, so one failed request does not stop the other
                // pass.
                if (response != null)
                {
                    TextReader tr = new StreamReader(response.GetResponseStream(), _3GSetting.Coding);

                    // Removes control characters, such as line breaks, and other characters
                    // outside the kept ranges before the text is parsed as XML.
                    string sResult = this.RemoveNonePrintableChar(tr.ReadToEnd());

                    XmlNode node = Tools.Instance.GetXmlRoot(sResult);
                    // 获取订单列表
                    XmlNode orders = node.SelectSingleNode("body").SelectSingleNode("OrderList");
                    // Continues only when at least one OrderInfo element exists, so an empty
                    // OrderList adds nothing.
                    if (orders.SelectSingleNode("OrderInfo") != null)
                    {
                        foreach (XmlNode order in orders.SelectNodes("OrderInfo"))
                        {
                            // 订单主对象
                            Order _order = new Order();
                            // 订单编号
                            string sNumber = order.SelectSingleNode("OrderId").InnerText.ToString();
                            if (!string.IsNullOrEmpty(sNumber))
                            {
                                // Orders from the status 7 pass are never added to the result.
                                // They only affect orders that already exist locally, and continue
                                // skips the mapping below.
                                if (i == 7)
                                {
                                    // An order with no local id is ignored in this pass.
                                    string unmOrderID = OrderManager.Instance.GetGenedOrderID(_3GSetting.UNION_MALL_ID, sNumber);
                                    if (!string.IsNullOrEmpty(unmOrderID))
                                    {
                                        OrderDS dsorder = OrderManager.Instance.GetDSOrder(unmOrderID, Guid.Empty, string.Empty);
                                        // Acts only when exactly one header row is found, and the
                                        // checks below use only that row.
                                        if (dsorder.OrderHeader.Count == 1)
                                        {
                                            OrderDS.OrderHeaderRow RowOrderHeader = dsorder.OrderHeader[0];

                                            // 订单已取消的情况
                                            if (RowOrderHeader.Status != "X")
                                            {
                                                OrderDS.ProcessLogDataTable dt = OrderManager.Instance.GetDTProcessLog("CN", "GIO", unmOrderID);
                                                // 第一次取消
                                                bool isFirstG = true;
                                                // Scans the process log for the fixed cancellation
                                                // remark. If it is found, the remark is not written
                                                // again, so repeated downloads add it at most once.
                                                foreach (OrderDS.ProcessLogRow r in dt)
                                                {
                                                    if (!r.IsRemarkNull())
                                                    {
                                                        string remark = r.Remark;
                                                        if (remark.Contains("此订单已经在3G后台取消"))
                                                        {
                                                            isFirstG = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (isFirstG)
                                                {
                                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", unmOrderID, "此订单已经在3G后台取消", "系统拉单", "N");
                                                }

                                                // 订单没取消的情况
                                                if (RowOrderHeader.Status != "Y")
                                                {
                                                    // Runs only when the local status is neither "X" nor
                                                    // "Y", because it is nested inside the "X" check.
                                                    UMOrderBLL.Instance.OrderCancel(unmOrderID);
                                                }
                                            }
                                        }
                                    }

                                    // Skips the mapping of this status 7 order whether or not
                                    // anything was done to it.
                                    continue;
                                }

                                // The mall order number becomes deal_code, which Download uses for
                                // duplicate checks.
                                _order.deal_code = sNumber;

                                // 取得订单状态
                                string sOrderMoneyStatus = order.SelectSingleNode("OrderMoneyStatus").InnerText.ToString();

                                _order.buyer_name = order.SelectSingleNode("UserName").InnerText.ToString();
                                _order.receive_name = order.SelectSingleNode("UserName").InnerText.ToString();
                                _order.receive_mobile = order.SelectSingleNode("Phone").InnerText.ToString();
                                _order.receive_tel = order.SelectSingleNode("Phone").InnerText.ToString();
                                // The buyer id is built from the phone number and a fixed domain,
                                // so two orders with the same phone number share a buyer id.
                                _order.buyer_uin = string.Format("{0}@e-selbevo.example", _order.receive_mobile);
                                _order.receive_addr = order.SelectSingleNode("Address").InnerText.ToString();
                                // Every order gets the same fixed postcode, because nothing in the
                                // response is read for it.
                                _order.receive_postcode = "510000";
                                // 取得订单省市
                                _order.province = order.SelectSingleNode("ProvinceName").InnerText.ToString();
                                _order.city = order.SelectSingleNode("CityName").InnerText.ToString();
                                // 取得区域
                                _order.district = order.SelectSingleNode("AreaName").InnerText.ToString();
                                // 如果省市都没有的情况去地址里去找
                                if (_order.province == "" || _order.city == "")
                                {
                                    // Used when the province or the city is empty: the province is
                                    // taken from the address text, and the city from the address
                                    // and that province.
                                    string Prov = UMOrderBLL.Instance.GetProvName(_order.receive_addr);
                                    _order.province = Prov;
                                    _order.city = UMOrderBLL.Instance.GetCityName(_order.receive_addr, Prov);
                                }
                                // Combines the buyer name and the mall remark into one remark
                                // string.
                                _order.buyerRemark = string.Format("客户名:{0} 备注:{1}", _order.buyer_name, order.SelectSingleNode("Remark").InnerText.ToString());
                                // Convert.ToDecimal throws on an empty or non-numeric value, and
                                // nothing in GetOrderList or Download catches that exception.
                                _order.freight = Convert.ToDecimal(order.SelectSingleNode("ShippingFee").InnerText.ToString());
                                string paytype = order.SelectSingleNode("PayMode").InnerText.ToString();
                                // Orders with PayMode "1" and money status "1" are left out of the
                                // result. Any PayMode other than "1" or "2" leaves dealPayTypeDesc
                                // unset.
                                if (paytype == "1" && sOrderMoneyStatus == "1")
                                    continue;
                                switch (paytype)
                                {
                                    case "1":
                                        _order.dealPayTypeDesc = "3G商城手付宝";
                                        break;
                                    case "2":
                                        _order.dealPayTypeDesc = "货到付款";
                                        break;
                                }
                                // The order total is rounded to 2 decimals, while item prices are
                                // rounded to 3, so the comparison below can show small
                                // differences.
                                _order.totalCash = Decimal.Round(Convert.ToDecimal(order.SelectSingleNode("TotalMoney").InnerText.ToString()), 2);
                                _order.create_time = order.SelectSingleNode("CreateTime").InnerText.ToString();
                                // 目前无付款时间
                                _order.pay_time = new DateTime(1980, 1, 1).ToString("yyyy-MM-dd HH:mm:ss");
                                // 3G订单商品列表
                                XmlNode products = order.SelectSingleNode("ProductList");
                                // Holds the sum of price times count over all items. It is used to
                                // work out the adjustment line.
                                decimal itemtotalcash = 0;
                                if (products.SelectSingleNode("ProductModel") != null)
                                {
                                    foreach (XmlNode product in products.SelectNodes("ProductModel"))
                                    {
                                        OrderItem _item = new OrderItem();
                                        string skun = product.SelectSingleNode("ExternalId").InnerText.ToString();
                                        int Count = Convert.ToInt32(product.SelectSingleNode("Count").InnerText.ToString());
                                        // Any code not exactly 15 characters long gets one "0" in
                                        // front, so "12345678901234" (14 characters) becomes
                                        // "012345678901234". A 13-character code gets only one
                                        // zero and ends up 14 characters long.
                                        if (skun.Length == 15)
                                        {
                                            _item.skun = skun;
                                        }
                                        else
                                        {
                                            _item.skun = string.Format("0{0}", skun);
                                        }
                                        _item.item_name = product.SelectSingleNode("ProductName").InnerText.ToString();
                                        _item.item_RetailPrice = Decimal.Round(Convert.ToDecimal(product.SelectSingleNode("ProductPrice").InnerText.ToString()), 3);
                                        _item.item_Count = Count;
                                        // Example: two items priced 30 and one priced 40 give 2×30
                                        // + 1×40 = 100.
                                        itemtotalcash = itemtotalcash + _item.item_RetailPrice * Count;
                                        _order.item_list.Add(_item);
                                    }
                                }

                                #region 积分抵用处理
                                // 积分优惠金额
                                _order.cuponfee = Convert.ToDecimal(order.SelectSingleNode("ScoreMoney").InnerText.ToString());

                                //比较商品售价与实际应付的差异，如果商品售价小于实际应付，则增加一个商品，商品名称为“促销活动扣减”及价格为必付金额与售价之间的差
                                decimal difpri = _order.totalCash + _order.cuponfee - itemtotalcash;
                                // Example: totalCash 90, points money 5 and item total 100 give 90
                                // + 5 − 100 = −5, so one extra line with price −5 and count 1 is
                                // added. A zero or positive difference adds nothing.
                                if (difpri < 0)
                                {
                                    _order.item_list.Add(new OrderItem("010069000010199", difpri, difpri, 1, "促销活动扣减"));
                                }
                                #endregion

                                orderlist.Add(_order);
                            }
                        }
                    }
                }
            }
            return orderlist;
        }
        /// <summary>
        /// 获取3G订单状态
        /// </summary>
        /// <param name="OrderId">订单编号</param>
        /// <param name="status">0 已下单 1付款成功 2配货中 3 订单取消</param>
        private void OrderStatus(string OrderId, string status)
        {
            // Empty ids and ids containing "RGIOCN" are skipped, so no request is sent for them.
            if (!string.IsNullOrEmpty(OrderId) && !OrderId.Contains("RGIOCN"))
            {
                OrderManager.Instance.RemoveAllOrderCache();
                // 取得第三方编号
                string rgiooderid = MyController.GetUnionMallOrderID(OrderId);
                string msg = @"<?xml version=""1.0"" encoding=""utf-8""?><msg><ctrl><agentID>{0}</agentID><md>{1}</md><cmd>{2}</cmd></ctrl>{3}</msg>";
                string body = @"<body>";
                // The id sent is the mall's own order number, looked up from the local id by the
                // controller.
                body += string.Format(@"<OrderId>{0}</OrderId>", rgiooderid);
                body += string.Format(@"<OrderStatus>{0}</OrderStatus>", status);
                string msgback = "";
                if (status == "3")
                {
                    msgback = "买家取消订单";
                }
                body += string.Format(@"<Message>{0}</Message>", msgback);
                string deliveryno = "";
                string logiscompCode = "";
                // Only status "2" fills the logistics fields; every other status sends them empty.
                if (status == "2")
                {
                    deliveryno = MyController.GetExpressNo(OrderId);
                    logiscompCode = MyController.GetShipCompanyName(OrderId, "");
                }
                body += string.Format(@"<LogisticOperator>{0}</LogisticOperator>", logiscompCode);
                body += string.Format(@"<LogisticId>{0}</LogisticId>", deliveryno);
                string remark = "";
                body += string.Format(@"<Remark>{0}</Remark>", remark);
                body += "</body>";
                // 取得校验数据
                string sDigest = _3GAPI.Instance.CreateDigest(body);
                // 格式化xml
                msg = string.Format(msg, _3GSetting.AgentID, sDigest, _3GSetting.Cmd_OrderStatus, body);
                // As in GetOrderList, the signed message is posted as the single form field "msg".
                IDictionary<string, string> fields = new Dictionary<string, string>();
                fields.Add("msg", msg);

                // 获取返回报文
                HttpWebResponse response = _3GAPI.Instance.Init(_3GSetting.Url_OrderStatus, fields, _3GSetting.Coding);
                // A null response is dropped silently, with no log entry.
                if (response != null)
                {
                    TextReader tr = new StreamReader(response.GetResponseStream(), _3GSetting.Coding);

                    string txt = tr.ReadToEnd();

                    XmlNode node = Tools.Instance.GetXmlRoot(txt);
                    // 取得订单取消是否成功标志
                    string message = node.SelectSingleNode("body").SelectSingleNode("message").InnerText.ToString();
                    // The body's message element is "Y" on success; any other value is passed to
                    // ErrorString to build the log text.
                    if (message == "Y")
                    {
                        Log("3G订单" + OrderId + "状态通知成功");
                    }
                    else
                    {
                        Log("3G订单" + OrderId + "状态通知失败" + this.ErrorString(message), "F");
                    }
                }
            }
        }
        /// <summary>
        /// 返回错误定义
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        private string ErrorString(string error)
        {
            string sErr = "";
            // Only the four codes 9000 to 9003 have their own text. Any other value, including an
            // empty one, falls through to the final message.
            if (error == "9000")
            {
                sErr = "操作失败";
            }
            else if (error == "9001")
            {
                sErr = "查无订单";
            }
            else if (error == "9002")
            {
                sErr = "订单金额不正确";
            }
            else if (error == "9003")
            {
                sErr = "格式错误";
            }
            else
            {
                sErr = "订单不处于可修改状态";
            }
            return sErr;
        }
        /// <summary>
        /// 清除非打印字符
        /// </summary>
        /// <param name="OrgStr"></param>
        /// <returns></returns>
        private String RemoveNonePrintableChar(string OrgStr)
        {
            string DelStr = String.Empty;
            int Position = 0;
            try
            {
                // A null input throws here, and the catch then returns it unchanged as null.
                char[] charArray = OrgStr.ToCharArray();
                foreach (char Str in charArray)
                {
                    // Keeps printable ASCII (space to tilde) and the CJK range 0x4E00–0x9FA5 and
                    // drops everything else, so "a\r\nb" becomes "ab".
                    if (Str >= 0x0020 && Str <= 0x007E)
                    {
                        DelStr = DelStr + OrgStr.Substring(Position, 1);
                    }
                    else if (Str >= 0x4E00 && Str <= 0x9FA5)
                    {
                        DelStr = DelStr + OrgStr.Substring(Position, 1);
                    }
                    Position++;
                }
                return DelStr;
            }
            catch (Exception)
            {
                // On any exception the input is returned unchanged, so the caller gets the
                // original text rather than nothing.
                return OrgStr;
            }
        }
        /// <summary>
        /// 查询订单状态和更新时间
        /// </summary>
        /// <param name="orderstring"></param>
        private void GetOrderStat(string orderstring)
        {
            // At first this flag means "signed in"; after a search it is reused to mean "order row
            // not found".
            bool ywsj = true;
            // Login runs only while _px is null. Login assigns _px before it tries to sign in, so
            // a failed attempt clears _px again and the next call tries to log in once more.
            if (_px == null)
            {
                ywsj = Login();
                if (!ywsj) _px = null;
            }
            if (ywsj)
            {
                // The first 16 characters are the local order id. The rest after that id and "_"
                // is the mall's number, so "ABCDEFGHIJKLMNOP_12345" gives "ABCDEFGHIJKLMNOP" and
                // "12345". A string shorter than 16 characters throws ArgumentOutOfRangeException.
                string unionMallOrderId = orderstring.Substring(0, 16);
                string third_part_order_id = orderstring.Replace(unionMallOrderId.ToString() + "_", "").Trim();
                string urlStr = GetUrlStr(third_part_order_id);
                // When the search fails nothing is stored, not even the not-found status.
                if (urlStr == null) return;
                // Only the first matching row is checked, even though a page can list up to 20
                // rows.
                Match oHead = OrderHead.Match(urlStr);
                if (oHead.Success)
                {
                    // The row must hold exactly this order number; a different first row leaves
                    // the flag set and leads to the not-found status.
                    if (third_part_order_id == oHead.Groups[1].Value.Trim())
                    {
                        // Clearing the flag marks the order as found, so the not-found status
                        // below is not saved.
                        ywsj = false;
                        //订单状态
                        string _orderstatus = oHead.Groups[3].Value.Trim();
                        //订单详情
                        string orderurl = "http://mall.3g.cn" + oHead.Groups[2].Value.Trim();
                        //订单详情
                        string orderinfo = GetPage(orderurl);
                        //保存订单状态
                        if (_orderstatus == "失败")
                        {
                            //失败原因
                            Match oreasons = OrderDetail.Match(orderinfo);
                            // If the failure reason is not found on the detail page, the status is
                            // saved with empty remark fields.
                            if (oreasons.Success)
                            {
                                string _ordertimeout = oreasons.Groups[1].Value.Trim();
                                UMOrderBLL.Instance.SaveMallOrderStatus(unionMallOrderId, _3GSetting.UNION_MALL_ID, third_part_order_id, _orderstatus, "", _ordertimeout);
                            }
                            else
                                UMOrderBLL.Instance.SaveMallOrderStatus(unionMallOrderId, _3GSetting.UNION_MALL_ID, third_part_order_id, _orderstatus, "", "");
                        }
                        else
                        {
                            // For every non-failure status the remark and its time come from the
                            // detail page; if no remark matches, both are saved empty.
                            Match oremark = OrderRemark.Match(orderinfo);
                            if (oremark.Success)
                            {
                                string _orderremark = oremark.Groups[1].Value.Trim();
                                string _reamrkuptime = oremark.Groups[2].Value.Trim();
                                UMOrderBLL.Instance.SaveMallOrderStatus(unionMallOrderId, _3GSetting.UNION_MALL_ID, third_part_order_id, _orderstatus, _orderremark, _reamrkuptime);
                            }
                            else
                                UMOrderBLL.Instance.SaveMallOrderStatus(unionMallOrderId, _3GSetting.UNION_MALL_ID, third_part_order_id, _orderstatus, "", "");
                        }
                    }
                }
                //没有找到订单
                if (ywsj)
                    UMOrderBLL.Instance.SaveMallOrderStatus(unionMallOrderId, _3GSetting.UNION_MALL_ID, third_part_order_id, "3G后台找不到订单", "", "");
            }
        }
        /// <summary>
        /// 3G登陆
        /// </summary>
        /// <returns></returns>
        public bool Login()
        {
            // A new proxy is made on every call, so any earlier session is dropped before the new
            // sign-in attempt.
            _px = new SimpleProxy();
            string url = "http://mall.3g.cn/GGMallWeb/Global/Account/Login";
            IDictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("membername", System.Configuration.ConfigurationManager.AppSettings["_3GOrderMember"]);
            fields.Add("password", System.Configuration.ConfigurationManager.AppSettings["_3GOrderPassword"]);
            // The form always sends "false" for validCode; member name and password come from the
            // appSettings keys.
            fields.Add("validCode", "false");
            try
            {
                // An exception here is caught below, logged and returned as false.
                HttpWebResponse response = _px.Init(url, fields, Encoding.UTF8);
                if (response == null) return false;

                string s = response.ResponseUri.ToString();
                // Success is judged only by the final response address: the sign-in counts as
                // successful when it ends on a page whose address contains "SupplierNotice".
                if (s.Contains("SupplierNotice")) return true;
                return false;
            }
            catch (Exception e)
            {
                // The exception message is logged with the "F" level before false is returned.
                this.Log(e.Message, "F");
                return false;
            }
        }
        /// <summary>
        /// 3G订单查询
        /// </summary>
        /// <param name="orderID"></param>
        private string GetUrlStr(string orderID)
        {
            // Searches the back office by order number (sort type 1), asking for the first page of
            // 20 rows.
            string url = @"http://mall.3g.cn/GGMallWeb/Global/Order/Sort";
            IDictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("OrderSort.SortType", "1");
            fields.Add("OrderSort.SortText", orderID);
            fields.Add("PageInfo.CurrentPage", "1");
            fields.Add("PageInfo.PageSize", "20");
            bool ywsj = true;
            string err = string.Empty;
            // Up to three attempts, and only thrown exceptions cause a retry.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse response = _px.PostData(url, fields,Encoding.UTF8);
                    // A null response returns null at once, with no retry and no log entry.
                    if (response == null) return null;

                    string s = response.ResponseUri.ToString();
                    StringBuilder sb = new StringBuilder();

                    Stream rstream = response.GetResponseStream();
                    TextReader tr = new StreamReader(rstream);
                    string readLine;
                    // Each line is trimmed and joined without a separator, giving one line that
                    // the regex fields can match across the page's original line breaks.
                    do
                    {
                        readLine = tr.ReadLine();
                        if (readLine != null) sb.Append(readLine.Trim());
                    }
                    while (readLine != null);
                    rstream.Close();
                    
                    string strBuffer = sb.ToString();
                    return strBuffer;
                }
                catch (Exception e)
                {
                    err = e.Message;
                    continue;
                }
            }
            // Reached only after three exceptions; it logs the order number and the last error
            // message.
            if (ywsj)
            {
                Log("订单" + orderID + "查询获取出错" + err, "F");
            }
            return null;
        }
        /// <summary>
        /// 3G订单查询
        /// </summary>
        /// <param name="url"></param>
        private string GetPage(string url)
        {
            // The flag stays true until one read finishes; it decides whether a failure is logged.
            bool ywsj = true;
            string err = string.Empty;
            StringBuilder sb = new StringBuilder();
            // Up to three attempts; the first complete read clears the flag and breaks out.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // Lines are trimmed and joined the same way as in GetUrlStr, so OrderDetail
                    // and OrderRemark can match the result.
                    HttpWebResponse response = _px.GetResource(url);
                    Stream rstream = response.GetResponseStream();
                    TextReader tr = new StreamReader(rstream);
                    string readLine;
                    do
                    {
                        readLine = tr.ReadLine();
                        if (readLine != null) sb.Append(readLine.Trim());
                    }
                    while (readLine != null);
                    rstream.Close();
                    ywsj = false;
                    break;
                }
                catch (Exception e)
                {
                    err = e.Message;
                    continue;
                }
            }
            // After three failed attempts the URL and the last error are logged.
            if (ywsj)
            {
                Log(url + "网页获取出错" + err, "F");
            }
            // A string is returned even after failures, so GetOrderStat's regex calls never get
            // null from this method.
            return sb.ToString();
        }
    }
}
