/*
 * Pulls orders for one union mall from a remote deal API, saves new ones locally, syncs
 * cancellations and marks shipments. Download fetches two deal states page by page through
 * GetOrderListPaiPai, which calls GetOrderDetail for each deal to fill the Order and set
 * genOrderError when something is off. Orders with an error trigger an alert mail. The rest are
 * saved through OrderController under a new local ID, but only when OrderManager has no local ID
 * yet for the deal code. CanclOrder then runs. Completed and ReCompleted reach sendGood, which
 * rereads the remote state before posting a shipping mark. The lazily created OrderController is
 * the only instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Web;

using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using UnionMallBll;
using UnionMallSync;

namespace UnionMallSync.WEIKEDUO
{
    public class WEIKEDUOOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController; it stays null until that property is first read.
        /// </summary>
        OrderController myController = null;

        /// <summary>
        /// Creates the OrderController on first access and returns that same instance on later
        /// reads.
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

        public void SaveOrder()
        {

        }

        /// <summary>
        /// 下载订单
        /// </summary>
        public void SaveOrder(string dealcode)
        {
            Order order = new Order();
            order.deal_code = dealcode;
            // GetOrderDetail fills every field from the detail API, including item_list and
            // genOrderError. The check below depends on both.
            GetOrderDetail(order);
          if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count>0)
                    {
                        //判断是否已经拉取到了本地
                        string localOrderID = OrderManager.Instance.GetGenedOrderID(WEIKEDUOSetting.UNION_MALL_ID, order.deal_code);
                        // A non-empty local ID means the deal code is already mapped, so nothing
                        // is saved again. Only a null or empty result leads to a new ID and a
                        // save.
                        if (string.IsNullOrEmpty(localOrderID))
                        {
                            //生成唯一的订单号
                            localOrderID = OrderManager.Instance.GenNewUnionMallOrderID();

                            Log("微客多拉单开始:" + localOrderID + ":" + order.deal_code);
                            // The start and finish log lines bracket this save. A start entry with
                            // no matching finish shows a save that did not return.
                            MyController.SaveOrder(order, localOrderID, WEIKEDUOSetting.UNION_MALL_ID);
                            Log("微客多拉单完成:" + localOrderID + ":" + order.deal_code);
                        }
                  }
                    else
                    {
                        //拉单失败                  

                        Log("微客多调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    }


        }

        public void Download()
        {
            // Gathers one HTML-style line per failed deal, each ending in <br>.
            string res = string.Empty;
            Log("微客多拉单程序开始:");
            // Both states are fetched completely, with one detail request per deal, before any
            // order in the combined list is processed.
            List<Order> OrderList = GetOrderListPaiPai(new DateTime(1980, 1, 1), DateTime.Now.Date,"61"); //调用接口，拉取等待卖家发货的订单，订单状态在提供接口时候需要确定;
            OrderList.AddRange(GetOrderListPaiPai(new DateTime(1980, 1, 1), DateTime.Now.Date, "70"));
            Log("微客多订单（等待卖家发货）数量:" + OrderList.Count);
            foreach (Order order in OrderList)
            {
                #region

                // An order whose detail step set genOrderError is not saved. Instead an HTML mail
                // goes out with the error, the deal code and Remark.
                if (!string.IsNullOrEmpty(order.genOrderError))
                {
                    //发送报警邮件，
                    StringBuilder sbduilder = new StringBuilder();
                    sbduilder.AppendLine("<span>" + WEIKEDUOSetting.UNION_MALL_ID + "拉单出错:" + order.genOrderError);
                    sbduilder.AppendLine("</br>");
                    sbduilder.AppendLine(WEIKEDUOSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                    sbduilder.AppendLine("</br>");
                    sbduilder.AppendLine("订单详细:" + order.Remark);
                    sbduilder.AppendLine("</span>");
                    SystemFunction.SendMail(UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                        UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"), WEIKEDUOSetting.UNION_MALL_ID + "拉单出错", sbduilder.ToString());

                }
                else
                {
                    // genOrderError is always empty on this branch, so the test comes down to
                    // whether the detail returned any items. An order with no items falls to the
                    // else branch and is logged as a failure.
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        //判断是否已经拉取到了本地
                        string localOrderID = OrderManager.Instance.GetGenedOrderID(WEIKEDUOSetting.UNION_MALL_ID, order.deal_code);
                        if (string.IsNullOrEmpty(localOrderID))
                        {
                            //生成唯一的订单号
                            localOrderID = OrderManager.Instance.GenNewUnionMallOrderID();

                            Log("微客多拉单开始:" + localOrderID + ":" + order.deal_code);
                            MyController.SaveOrder(order, localOrderID, WEIKEDUOSetting.UNION_MALL_ID);
                            Log("微客多拉单完成:" + localOrderID + ":" + order.deal_code);
                        }
                    }
                    else
                    {
                        //拉单失败                  

                        Log("微客多调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        // For deal code 123 with an empty error, this appends the prefix followed
                        // by "123:<br>".
                        res += string.Format("微客多调用API失败错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                }
                #endregion
            }

            Log("微客多拉单程序结束:");
            //拉取取消订单;
            Log("微客多拉取消订单开始:");
            // Cancellation sync runs after the download loop, whatever happened to individual
            // orders in it.
            CanclOrder();
            Log("微客多拉取消订单结束:");
        }

        /// <summary>
        /// Shipping for a local order ID is handed to sendGood, with a log line before and after.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("微客多发货程序开始:" + OrderID);
            sendGood(OrderID);
            Log("微客多发货程序结束:" + OrderID);
        }

        public void ClearSendGood()
        {
        }
        /// <summary>
        /// 确认收货
        /// </summary>
        public void ReCompleted(string order)
        {
            Log("扫描未发货订单结束");
            // Rescans the same two deal states as Download. For each deal that has a local order
            // whose header Status is "Y", it marks the order shipped through Completed. Deals with
            // no local order, or whose header table has no row, are skipped.
            List<Order> OrderList = GetOrderListPaiPai(new DateTime(1980, 1, 1), DateTime.Now.Date, "61"); //调用接口，拉取等待卖家发货的订单，订单状态在提供接口时候需要确定;
            OrderList.AddRange(GetOrderListPaiPai(new DateTime(1980, 1, 1), DateTime.Now.Date, "70"));
            foreach (Order OrderValue in OrderList)
            {
                string OrderID = OrderManager.Instance.GetGenedOrderID(WEIKEDUOSetting.UNION_MALL_ID, OrderValue.deal_code);
                if (string.IsNullOrEmpty(OrderID))
                    continue;

                OrderDS.OrderHeaderDataTable dt1 = OrderManager.Instance.GetDTOrderHeader(OrderID);
                // Status is upper-cased first, so "y" also matches. The Count check keeps dt1[0]
                // from indexing an empty table.
                if (dt1.Count > 0 && dt1[0].Status.ToUpper() == "Y")
                {
                    Completed(OrderID);
                    Log("订单:" + OrderID);
                }
            }
            Log("扫描未发货订单结束");
        }

        public void Cancel()
        {
        }

        public void Cancel(string orderid)
        {

        }

        public void Refund()
        {
        }

        /// <summary>
        /// 确认订单
        /// </summary>
        public void GotAPayment(string OrderID)
        {
        }
        /// <summary>
        /// 审核通过
        /// </summary>
        public void VerifyOrder(string OrderID)
        {
        }      

        /// <summary>
        /// 查询订单列表
        /// </summary>
        private XmlNode GetOrderListXmlRoot(int pageIndex, string status)
        {
            // Asks for one page of deals in the given state with no time range and listItem 0.
            // GetOrderListPaiPai uses this overload.
            string content = string.Empty;
            List<FormField> formfieldlist = new List<FormField>();
            formfieldlist.Add(new StringField("charset", "utf-8"));
            formfieldlist.Add(new StringField("format", "xml"));
            formfieldlist.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));
            formfieldlist.Add(new StringField("dealState", status));
            formfieldlist.Add(new StringField("listItem", "0"));
            formfieldlist.Add(new StringField("pageindex", pageIndex.ToString()));//经过测试发现pageIndex写成pageindex可以正常调用             

            content = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwdeal/wgQueryDealList.xhtml", formfieldlist, null);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            // The root is looked up by its own name, so the node returned is the document element
            // whatever it is called. Callers read errorCode and the other values as its children.
            string rootNodeName = doc.DocumentElement.Name;
            XmlNode node = doc.SelectSingleNode(rootNodeName);
            return node;
        }
        /// <summary>
        /// 查询订单列表
        /// </summary>
        private XmlNode GetOrderListXmlRoot(DateTime fromDate, DateTime toDate, int pageIndex, string status,string timetype ="CREATE")
        {
            // Unlike the page-only overload, this one also sends subUin and a timeType (CREATE by
            // default). It sends a begin/end range in yyyy-MM-dd HH:mm:ss, asks for listItem 1,
            // and spells the page field pageIndex. GetCanclOrderList uses it.
            string content = string.Empty;
            List<FormField> formfieldlist = new List<FormField>();
            formfieldlist.Add(new StringField("charset", "utf-8"));
            formfieldlist.Add(new StringField("format", "xml"));
            formfieldlist.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));
            formfieldlist.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));
            formfieldlist.Add(new StringField("timeType", timetype));
            formfieldlist.Add(new StringField("timeBegin", string.Format("{0:yyyy-MM-dd HH:mm:ss}", fromDate)));
            formfieldlist.Add(new StringField("timeEnd", string.Format("{0:yyyy-MM-dd HH:mm:ss}", toDate)));
            formfieldlist.Add(new StringField("dealState", status));
            formfieldlist.Add(new StringField("dealType", "0"));
            formfieldlist.Add(new StringField("listItem", "1"));
            formfieldlist.Add(new StringField("pageIndex", pageIndex.ToString()));//经过测试发现pageIndex写成pageindex可以正常调用             

            content = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwdeal/wgQueryDealList.xhtml", formfieldlist, null);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            string rootNodeName = doc.DocumentElement.Name;
            XmlNode node = doc.SelectSingleNode(rootNodeName);
            return node;
        }
        /// <summary>
        /// 获取订单列表
        /// </summary>
        public List<Order> GetOrderListPaiPai(DateTime fromDate, DateTime toDate, string status)
        {
            List<Order> orderList = new List<Order>();
            // Pages start at 1 and are requested in turn until a page returns no o2ODealBean
            // nodes. An empty first page therefore yields an empty list.
            int pageIndex = 1;
            XmlNode node = GetOrderListXmlRoot(pageIndex,status);
            // Only errorCode "0" counts as success. Any other code sends one mail containing the
            // response and returns the empty list, with no retry.
            if (node.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {
                //接口如果返回结果为0表明接口调用成功执行，执行后续逻辑即可;           
                int dealList = node.SelectSingleNode("dealList").SelectSingleNode("dealListVo").SelectNodes("o2ODealBean").Count;

                while (dealList > 0)
                {
                    foreach (XmlNode n in node.SelectSingleNode("dealList").SelectSingleNode("dealListVo").SelectNodes("o2ODealBean"))
                    {
                        Order order = new Order();
                        order.deal_code = n.SelectSingleNode("dealCode").InnerText.Trim();
                        order.buyer_name = n.SelectSingleNode("receiver").SelectSingleNode("name").InnerText.Trim();
                        // A mail suffix is appended to the buyer UIN. GetOrderDetail later sets
                        // the same field in the same way.
                        order.buyer_uin = n.SelectSingleNode("buyerUin").InnerText.Trim() + "@qq.com";                        
                        XmlNode ns = n.SelectSingleNode("logistics").SelectSingleNode("mailFee");
                        // Amounts arrive as whole numbers and are divided by 100, so a mailFee of
                        // 350 gives a freight of 3.50, and an empty value gives 0. freight goes
                        // through Convert.ToInt32, so text with a decimal point throws here, while
                        // totalCash uses decimal.Parse.
                        if (!string.IsNullOrEmpty(ns.InnerText))
                            order.freight = (decimal)Convert.ToInt32(ns.InnerText.Trim()) / 100;
                        else
                            order.freight = 0;
                        XmlNode nc = n.SelectSingleNode("dealPayFeeTotal");
                        if (!string.IsNullOrEmpty(nc.InnerText))
                            order.totalCash = decimal.Parse(nc.InnerText.Trim()) / 100;
                        else
                            order.totalCash = 0;
                        //时间           
                        order.create_time = n.SelectSingleNode("disCreateTime").InnerText.Trim();
                        // Each listed deal costs another detail request. That request overwrites
                        // freight, totalCash, create_time and buyer_uin with detail values, but
                        // keeps the buyer_name already set here.
                        GetOrderDetail(order);
                        orderList.Add(order);

                    }
                    pageIndex += 1;
                    // The next page is fetched before the count is taken, so the loop ends right
                    // after the first page that has no deals.
                    node = GetOrderListXmlRoot(pageIndex, status);
                    dealList = node.SelectSingleNode("dealList").SelectSingleNode("dealListVo").SelectNodes("o2ODealBean").Count;
                }
            }
            else
            {
                //如果接口返回结果不为0则说明接口调用失败，记录失败日志和执行补偿即可; 
                //发送邮件:
                StringBuilder sbduilder = new StringBuilder();
                sbduilder.AppendLine("<span>" + WEIKEDUOSetting.UNION_MALL_ID + "拉单列表出错");
                sbduilder.AppendLine("</br>");
                // Each '<' becomes '(' so the XML tags show as plain text in the HTML mail instead
                // of being read as markup.
                sbduilder.AppendLine(node.InnerXml.Replace("<", "("));
                sbduilder.AppendLine("</span>");
                SystemFunction.SendMail(UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                    UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"), WEIKEDUOSetting.UNION_MALL_ID + "拉单列表出错", sbduilder.ToString());

            }
            return orderList;
        }

        /// <summary>
        /// 查询订单详情
        /// </summary>
        public void GetOrderDetail(Order order)
        {
            // A response code other than "0" only sets genOrderError from errorMessage and leaves
            // every other field of the order as it was.
            XmlNode node = GetOrderDeatailXmlRoot(order.deal_code);

            if (node.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {
                node = node.SelectSingleNode("dealDetail");
                // sendGood tests this state value to decide whether to ship.
                order.order_stat = node.SelectSingleNode("dealState").InnerText.Trim();
                order.buyer_uin = node.SelectSingleNode("buyerUin").InnerText.Trim() + "@qq.com";     
                XmlNode ns = node.SelectSingleNode("shipFee");
                if (!string.IsNullOrEmpty(ns.InnerText))
                    order.freight = (decimal)Convert.ToInt32(ns.InnerText.Trim()) / 100;
                else
                    order.freight = 0;
                XmlNode nc = node.SelectSingleNode("disTotalPay");
                if (!string.IsNullOrEmpty(nc.InnerText))
                    order.totalCash = decimal.Parse(nc.InnerText.Trim()) / 100;
                else
                    order.totalCash = 0;
                //时间           
                order.create_time = node.SelectSingleNode("disDealGenTime").InnerText.Trim();

                // A name already taken from the list response is kept. Orders built only from a
                // deal code, as in SaveOrder(dealcode) and sendGood, take the receiver name here.
                if (string.IsNullOrEmpty(order.buyer_name))
                {
                    order.buyer_name = node.SelectSingleNode("recv").SelectSingleNode("name").InnerText.Trim();
                }
                order.buyerRemark = node.SelectSingleNode("buyerRemark").InnerText.Trim();
                // When a buyer remark exists, it is joined to the deal note with ';', so "fast"
                // and "gift" give "fast;gift". Every space is then removed from the result,
                // including spaces inside either text.
                if (order.buyerRemark.Trim().Length > 0)
                {
                    order.buyerRemark = order.buyerRemark + ";" + node.SelectSingleNode("dealNote").InnerText.Trim();
                }
                else
                {
                    order.buyerRemark = node.SelectSingleNode("dealNote").InnerText.Trim();
                }
                order.buyerRemark = order.buyerRemark.Replace(" ", "");
                //支付方式：1-财付通，2-货到付款            
                string payType = node.SelectSingleNode("payType").InnerText.Trim();
                // Only payType 1 and 2 are handled. Any other value leaves dealPayTypeDesc and
                // pay_time unchanged. For type 2 the deal creation time is used as the pay time.
                if (payType == "1")
                {
                    order.dealPayTypeDesc = "财付通";
                    order.pay_time= node.SelectSingleNode("disDealPayTime").InnerText.Trim();
                }
                else if (payType == "2")
                {
                    order.dealPayTypeDesc = "货到付款";
                    order.pay_time = node.SelectSingleNode("disDealGenTime").InnerText.Trim();
                }
                string shipType = node.SelectSingleNode("shipTypeDesc").InnerText.Trim();
                string address = node.SelectSingleNode("recv").SelectSingleNode("address").InnerText.Trim();//配送地址           

                // receive_addr keeps the address as received. sendGood later sends receive_info as
                // recvAddr.
                order.receive_addr = address;
                order.receive_info = node.SelectSingleNode("recv").SelectSingleNode("recvInfo").InnerText.Trim();
                #region 收货地址
                // Spaces are turned into "|" before splitting. So "A B C D" gives province A, city
                // B, district C. With fewer than four parts, the city is also used as the
                // district. A single-part address is used as province, city and district.
                address = address.Replace(' ', '|');
                string[] addresses = address.Split('|');               
                if (addresses.Length >= 4)
                {
                    order.province = addresses[0];
                    order.city = addresses[1];
                    order.district = addresses[2];
                }
                else
                {
                    order.province = addresses[0];
                    order.city = addresses.Length > 1 ? addresses[1] : addresses[0];
                    order.district = order.city;
                }
                // AddressRegular may still swap province, city and district, so the split above is
                // not the final result.
                AddressRegular(order);
                #endregion
                order.receive_mobile = node.SelectSingleNode("recv").SelectSingleNode("mobile").InnerText.Trim();
                order.receive_name = node.SelectSingleNode("recv").SelectSingleNode("name").InnerText.Trim();
                // Falls back to the receiver name when neither the list response nor recv gave a
                // buyer name.
                if (string.IsNullOrEmpty(order.buyer_name))
                    order.buyer_name = order.receive_name;
                order.receive_tel = node.SelectSingleNode("recv").SelectSingleNode("phone").InnerText.Trim();
                order.receive_postcode = node.SelectSingleNode("recv").SelectSingleNode("postCode").InnerText.Trim();
                #region  sale
                XmlNode trades = node.SelectSingleNode("trades");
                decimal addSaleTotal = 0;
                // Each tradeDetail becomes one OrderItem, with the price divided by 100. For
                // example, price 1999 with buyNum 2 adds 39.98 to addSaleTotal.
                foreach (XmlNode n in trades.SelectNodes("tradeDetail"))
                {
                    OrderItem orderItem = new OrderItem();
                    orderItem.item_code = n.SelectSingleNode("itemCode").InnerText.Trim();
                    orderItem.skun = n.SelectSingleNode("stockLoCode").InnerText.Trim();
                    orderItem.item_Count = Convert.ToInt32(n.SelectSingleNode("buyNum").InnerText.Trim());
                    orderItem.item_RetailPrice = decimal.Parse(n.SelectSingleNode("price").InnerText.Trim()) / 100;
                    orderItem.item_name = n.SelectSingleNode("tilte").InnerText.Trim();
                    order.item_list.Add(orderItem);

                    addSaleTotal += orderItem.item_RetailPrice * orderItem.item_Count;
                }
                // If disTotalPay was empty or zero, dealPayFeeTotal supplies the total. An empty
                // value there makes decimal.Parse throw.
                if (order.totalCash == 0)
                    order.totalCash = decimal.Parse(node.SelectSingleNode("dealPayFeeTotal").InnerText.Trim()) / 100;
                //产生折扣
                if (!string.IsNullOrEmpty(node.SelectSingleNode("discountFee").InnerText.Trim()))
                {
                    // The sign is flipped. A discountFee of 500 gives a cuponfee of -5.00 and no
                    // error, while -500 gives 5.00, which sets genOrderError and stops Download
                    // from saving the order.
                    order.cuponfee = -decimal.Parse(node.SelectSingleNode("discountFee").InnerText.Trim()) / 100;
                    if (order.cuponfee > 0)
                        order.genOrderError = "订单存在优惠金额,请程序员核实销售是计算正确";
                }
                //活动汇划算，快速下单 竞拍优惠
                if (!string.IsNullOrEmpty(node.SelectSingleNode("commissionPayFee").InnerText.Trim()))
                {
                    // This reads the commissionPayFee amount, converted from cents.
                    decimal spacialPayFee = decimal.Parse(node.SelectSingleNode("commissionPayFee").InnerText.Trim()) / 100;
                    // Any positive commissionPayFee, such as 100 giving 1.00, sets the same
                    // genOrderError. The amount itself is not stored on the order.
                    if (spacialPayFee > 0)
                        order.genOrderError = "订单存在优惠金额,请程序员核实销售是计算正确";
                }
                #endregion
            }
            else
            {
                order.genOrderError = "拉单错误" + node.SelectSingleNode("errorMessage").InnerText.Trim();
            }
        }

        /// <summary>
        /// 查询订单详情
        /// </summary>
        public XmlNode GetOrderDeatailXmlRoot(string orderCode)
        {
            // Fetches one deal by its code with pureData 1 and returns the response root without
            // checking it. The caller reads errorCode, and a body that is not XML makes LoadXml
            // throw.
            string content = string.Empty;
            List<FormField> formfieldlist = new List<FormField>();
            formfieldlist.Add(new StringField("charset", "utf-8"));
            formfieldlist.Add(new StringField("format", "xml"));
            formfieldlist.Add(new StringField("pureData", "1"));
            formfieldlist.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));
            formfieldlist.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));
            formfieldlist.Add(new StringField("dealId", orderCode));

            content = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwdeal/wgQueryDealDetail.xhtml", formfieldlist, null);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            string rootNodeName = doc.DocumentElement.Name;
            XmlNode node = doc.SelectSingleNode(rootNodeName);
            return node;
        }

        /// <summary>
        /// If the province contains any of the four listed names, the city takes the province value
        /// and the district takes the old city. So province A with city B becomes city A with
        /// district B. After that, any city containing 东莞 gets the district 东莞.
        /// </summary>
        void AddressRegular(Order order)
        {
            //省市变换
            if (order.province.Contains("北京") || order.province.Contains("上海") || order.province.Contains("天津") || order.province.Contains("重庆"))
            {
                string tempc = order.city;
                order.city = order.province;
                order.district = tempc;
            }

            if (order.city.Contains("东莞"))
            {
                order.district = "东莞";
            }
        }
        /// <summary>
        /// 查询订单列表
        /// </summary>
        public List<Order> GetCanclOrderList(DateTime fromDate, DateTime toDate, string status)
        {
            // Collects only deal codes from the time-ranged list and makes no detail calls. A
            // non-zero errorCode returns an empty list without sending a mail, unlike
            // GetOrderListPaiPai.
            List<Order> orderList = new List<Order>();
            int pageIndex = 1;
            XmlNode node = GetOrderListXmlRoot(fromDate, toDate, pageIndex, status,"CREATE");
            if (node.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {
                //接口如果返回结果为0表明接口调用成功执行，执行后续逻辑即可;           
                int dealList = node.SelectSingleNode("dealList").SelectSingleNode("dealListVo").SelectNodes("o2ODealBean").Count;

                while (dealList > 0)
                {
                    foreach (XmlNode n in node.SelectSingleNode("dealList").SelectSingleNode("dealListVo").SelectNodes("o2ODealBean"))
                    {
                        Order order = new Order();
                        order.deal_code = n.SelectSingleNode("dealCode").InnerText.Trim();
                      
                        orderList.Add(order);
                    }
                    pageIndex += 1;
                    node = GetOrderListXmlRoot(fromDate, toDate.AddDays(1), pageIndex, status,"CREATE");
                    dealList = node.SelectSingleNode("dealList").SelectSingleNode("dealListVo").SelectNodes("o2ODealBean").Count;
                }
            }
            return orderList;
        }


        public void CanclOrder()
        {
            // Queries state "73" from one month ago up to now, with timeType CREATE.
            List<Order> OrderList = GetCanclOrderList(DateTime.Now.AddMonths(-1), DateTime.Now, "73");
            Log("微客多拉取消订单数量:"+ OrderList.Count.ToString());
            //订单取消
            foreach (Order order in OrderList)
            {
                string orderid = OrderManager.Instance.GetGenedOrderID(WEIKEDUOSetting.UNION_MALL_ID, order.deal_code);
                if (string.IsNullOrEmpty(orderid))
                    continue;
              
                // OrderCancel is called for every mapped deal on every pass, before the CANCL
                // check. The log, the process-log entry and the mail run only while CANCL is
                // empty, and CANCL is written just before them.
                string sendflag = UMOrderBLL.Instance.OrderCancel(orderid);

                string cancelflag = UMOrderBLL.Instance.GetOrderProperty(orderid, "CANCL");
                if (string.IsNullOrEmpty(cancelflag))
                {
                    //写入
                    Log("微客多拉取消订单:" + orderid);
                    OrderManager.Instance.SaveOrderPropertye(orderid, "CANCL", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));                  
                    OrderManager.Instance.SaveDTProcessLog_system("CN", "GIO", orderid, WEIKEDUOSetting.UNION_MALL_ID + "后台订单已经取消", "系统拉单", "Y", -1);
                    // A send flag of "Y" from OrderCancel is what triggers the mail asking for the
                    // parcel to be recalled.
                    if (sendflag == "Y")
                    {
                        //发邮件通知;
                        StringBuilder sbduilder = new StringBuilder();
                        sbduilder.AppendLine("<span>" + WEIKEDUOSetting.UNION_MALL_NAME + "订单取消:" + orderid);
                        sbduilder.AppendLine("</br>");
                        sbduilder.AppendLine(WEIKEDUOSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                        sbduilder.AppendLine("</br>");
                        sbduilder.AppendLine("订单已发货，请马上撤件");
                        sbduilder.AppendLine("</br>");
                        sbduilder.AppendLine("</span>");
                        SystemFunction.SendMail(UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                            UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"), WEIKEDUOSetting.UNION_MALL_ID + "订单取消", sbduilder.ToString());
                    }
                }                
            }          
        }
        /// <summary>
        /// 发货接口
        /// </summary>
        public void sendGood(string orderid)
        {
            // An order with a value in either its RETUN or RORDR property is not marked shipped;
            // the method logs and returns.
            string isReturn = UMOrderBLL.Instance.GetOrderProperty(orderid, "RETUN");
            string isChange= UMOrderBLL.Instance.GetOrderProperty(orderid, "RORDR");
            if (!string.IsNullOrEmpty(isReturn) || !string.IsNullOrEmpty(isChange))
            {
                Log("退换货单不执行发货:" + isReturn + isChange);
                return;
            }
            Log("标记发货:" + orderid);
            // The local ID is mapped back to the remote deal code. A fresh detail call then
            // supplies both the current order_stat and the receive_info used below.
            string wegou_orderid = MyController.GetUnionMallOrderID(orderid);
            Order order = new Order();
            order.deal_code = wegou_orderid;
            GetOrderDetail(order);
            // States "64" and "73" take the closed path, which sends only a log line and an alert
            // mail and no shipping request. A failed detail call sets no order_stat, so it falls
            // through to the shipping request.
            if (order.order_stat == "64" || order.order_stat == "73")
            {
                Log("订单已经关闭,不进行发货");

                //发送报警邮件，
                StringBuilder sbduilder = new StringBuilder();
                sbduilder.AppendLine("<span>" + WEIKEDUOSetting.UNION_MALL_NAME + "订单取消:" + orderid);
                sbduilder.AppendLine("</br>");
                sbduilder.AppendLine(WEIKEDUOSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                sbduilder.AppendLine("</br>");
                sbduilder.AppendLine("订单已发货，请马上撤件");
                sbduilder.AppendLine("</br>");
                sbduilder.AppendLine("</span>");
                SystemFunction.SendMail(UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                    UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"), WEIKEDUOSetting.UNION_MALL_ID + "订单取消", sbduilder.ToString());

            }
            else
            {
                // Both the express number and the carrier name come from OrderController, looked
                // up by the local order ID.
                string expressID =myController.GetExpressNo(orderid);               
               
                string content = string.Empty;
                List<FormField> formfieldlist = new List<FormField>();
                formfieldlist.Add(new StringField("charset", "utf-8"));
                formfieldlist.Add(new StringField("format", "xml"));
                formfieldlist.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));
                formfieldlist.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));
                formfieldlist.Add(new StringField("dealCode", wegou_orderid));
                formfieldlist.Add(new StringField("markForce", "1"));//是否强制 1 是 0 否
                formfieldlist.Add(new StringField("recvAddr", order.receive_info));
                formfieldlist.Add(new StringField("wuliuCompany", myController.GetShipCompanyName(orderid,"")));
                formfieldlist.Add(new StringField("inReserve", "www.selbevo.com网上购物订单号:" + orderid + "。"));                
                formfieldlist.Add(new StringField("wuliuCode", expressID));
                // A fixed four-day arrival value is sent with every shipping mark.
                formfieldlist.Add(new StringField("arriveDays", "4"));

                content = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwdeal/wgMarkShipping.xhtml", formfieldlist, null);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(content);
                string rootNodeName = doc.DocumentElement.Name;
                XmlNode node = doc.SelectSingleNode(rootNodeName);

                // Success means errorCode "0". Otherwise the whole raw response is logged with "F"
                // and included in the alert mail.
                if (node.SelectSingleNode("errorCode").InnerText.Trim() == "0")
                {
                    Log("发货成功:" + orderid);
                }
                else
                {
                    Log("标记发货失败:" + content, "F");
                    //发送邮件:
                    StringBuilder sbduilder = new StringBuilder();
                    sbduilder.AppendLine("<span>" + WEIKEDUOSetting.UNION_MALL_NAME + "订单标记发货失败:" + orderid);
                    sbduilder.AppendLine("</br>");
                    sbduilder.AppendLine(WEIKEDUOSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                    sbduilder.AppendLine("</br>");
                    sbduilder.AppendLine("标记发货失败:" + content);
                    sbduilder.AppendLine("</br>");
                    sbduilder.AppendLine("</span>");
                    SystemFunction.SendMail(UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"), UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                        UnionMallSync.Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"), WEIKEDUOSetting.UNION_MALL_ID + "订单标记发货失败", sbduilder.ToString());
                }
            }
        }        
    }

}
