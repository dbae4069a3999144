/*
 * Moves marketplace deals into the local shop and keeps both sides in step. Download pages through
 * the seller's deal list for deals awaiting shipment and deals awaiting payment, and loads each
 * deal's detail. It saves unseen deals as new local orders and reconciles payment on deals already
 * saved. Completed pushes a shipment through the shared controller, and ClearSendGood and
 * ReCompleted call it for local orders whose remote deals still wait on shipping. Cancel closes
 * open local orders whose remote deal is cancelled. Every API reply is parsed as XML, and money
 * fields arrive in cents and are divided by 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using UnionMallBll;
using System.Data;
using System.Text.RegularExpressions;

namespace UnionMallSync
{
    /// <summary>
    /// Implements ISyncOrder for the marketplace. SaveOrder, Refund, GotAPayment and VerifyOrder
    /// throw NotSupportedException, so callers must only use Download, Completed, ClearSendGood,
    /// ReCompleted and Cancel.
    /// </summary>
    public class PaipaiOrder : Handler, ISyncOrder
    {
        #region ISyncOrder 成员
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read, and one
        /// instance then serves every method of this object.
        /// </summary>
        private OrderController myController = null;
        public void SaveOrder()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Runs one pull cycle. Both list calls return orders already filled by GetOrderDetail, so
        /// each order carries its status, address, items and totals before the loop decides what to
        /// do with it.
        /// </summary>
        public void Download()
        {
            string errorMailForThisFlush = string.Empty;
            Log("PAIPAI拉单程序开始:");

            #region  下载订单 放入队列
            // The 1980 start works as an open lower bound on creation time, and today's date
            // becomes an end of tomorrow midnight inside GetOrderListPaiPai, so every deal in the
            // requested state is returned.
            List<Order> mylist = GetOrderListPaiPai(new DateTime(1980, 1, 1), DateTime.Now.Date, "DS_WAIT_SELLER_DELIVERY");
            //pay before delivery order（b2c）
            mylist.AddRange(GetOrderListPaiPai(new DateTime(1980, 1, 1), DateTime.Now.Date, "DS_WAIT_BUYER_PAY"));


            Log("PAIPAI订单（等待卖家发货）数量:" + mylist.Count);
            foreach (Order order in mylist)
            {
                // Orders whose detail call failed carry genOrderError, and an order with no items
                // has nothing to save; both go to the error branch instead.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    //根据timid主单号查询生成官网单号
                    string orderid = OrderManager.Instance.GetGenedOrderID("PAIPAI", order.deal_code);
                    // The mapping is keyed by the source "PAIPAI" and the deal code, so a deal
                    // seen on an earlier run resolves to its existing local number and is not
                    // saved twice.
                    if (string.IsNullOrEmpty(orderid))
                    {

                        //未付款订单增加一个属性（"WAITP", "Y"）
                        orderid = OrderManager.Instance.GenNewUnionMallOrderID();
                        // Any deal not in the paid-awaiting-shipment state gets the WAITP=Y
                        // property before it is saved. Here the state comes from the list for
                        // DS_WAIT_BUYER_PAY.
                        if (order.order_stat.ToUpper() != "DS_WAIT_SELLER_DELIVERY") //write b2c stopTB identity
                        {
                            OrderManager.Instance.SaveOrderPropertye(orderid, "WAITP", "Y");
                        }
                        Log("PAIPAI拉单开始:" + orderid + ":" + order.deal_code);
                        // The order is saved under the freshly generated number. For paid deals
                        // the following line then passes the same order to GetReadyPaiPaiOrder,
                        // and that call only comes after the save.
                        MyController.SaveOrder(order, orderid, "PAIPAI");


                        //b2c auto invoice pay 
                        if (order.order_stat.ToUpper() == "DS_WAIT_SELLER_DELIVERY") MyController.GetReadyPaiPaiOrder(order);



                        // Runs only for newly created orders; deals that already have a local
                        // number are logged nowhere on this path.
                        Log("PAIPAI拉单完成:" + orderid + ":" + order.deal_code);




                    }
                    else
                    {

                        //获取订单状态，防止主单号重复
                        //如果是源平台和付款都已完结，设置为待发货，支付额为应收款额
                        string status = UMOrderBLL.Instance.GetOrderStatus(orderid);
                        int STime = DateTime.Now.Minute;
                        //need paid
                        if (status.ToUpper() == "B")
                        {
                            // Reconciles a deal saved earlier while unpaid. The local status must
                            // be B and the remote deal must now be paid. The remote total is first
                            // compared with the local amount of type 1, then type 2, and the first
                            // match chooses the type passed to AfterGenOrderByTB with the remote
                            // pay time. The comparison is exact decimal equality, so 99.00 against
                            // 99.01 falls through to the mail.
                            if (order.order_stat == "DS_WAIT_SELLER_DELIVERY")//判断原平台的已付款
                            {
                                //判断付款金额
                                if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 1)) //allpaid
                                {
                                    MyController.AfterGenOrderByTB(orderid, order.pay_time, 1);
                                }
                                else if (order.totalCash == UMOrderBLL.Instance.GetOrderAmount(orderid, 2)) //halfpaid
                                {
                                    MyController.AfterGenOrderByTB(orderid, order.pay_time, 2);
                                }
                                else
                                {
                                    // Sender, recipients and copies come from three email roles
                                    // configured for the mall ID. The mail names both the deal
                                    // code and the local number, and the local order is left
                                    // unchanged.
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "PAIPAI拉单错误信息", order.deal_code + " " + orderid + " 总金额不对");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Failed deals are logged at level F and do not stop the loop; the other deals
                    // in the list are still processed.
                    Log("PAIPAI调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    // Collects one HTML line per failed deal for this cycle, e.g.
                    // "…：12345:拉单错误…<br>".
                    errorMailForThisFlush += string.Format("PAIPAI调用API失败错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }

            #endregion

            Log("PAIPAI拉单程序结束:");
        }
        /// <summary>
        /// Ships one local order through the controller. SendGood reports its reason through
        /// strError, and only the log level depends on the result.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("PAIPAI发货程序开始:" + OrderID);
            bool result = false;
            string strError = string.Empty;
            result = MyController.SendGood(OrderID, ref strError);
            if (result)
            {
                Log("PaiPaiOrder Completed(" + OrderID + ")执行成功!");
            }
            else
            {
                // Three error texts are logged at level F: duplicate shipment, bid failure, and
                // the message that only buyer-paid orders awaiting the seller can be marked
                // shipped. Any other failure text is logged at level R with a message announcing a
                // retry.
                if (strError.Contains("重复发货") || strError.Contains("出价失败") || strError.Contains("状态处于[买家已付款等待卖家发货]的订单才能标记发货"))
                {
                    Log("PaiPai发货出错(" + OrderID + ") 错误信息：" + strError, "F");
                }
                else
                {
                    Log("PaiPai发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + strError, "R");
                }
            }
            Log("PAIPAI发货程序结束:" + OrderID);
        }
        /// <summary>
        /// Re-sends shipment for deals the marketplace lists in DS_DEAL_SHIPPING_PREPARE. Each
        /// listed deal still costs one detail call, because GetOrderListPaiPai loads details.
        /// </summary>
        public void ClearSendGood()
        {
            //包括物流退回的订单
            List<Order> mylist = GetOrderListPaiPai(new DateTime(1980, 1, 1), DateTime.Now.Date, "DS_DEAL_SHIPPING_PREPARE");
            foreach (Order order in mylist)
            {
                string orderid = OrderManager.Instance.GetGenedOrderID("PAIPAI", order.deal_code);
                if (!string.IsNullOrEmpty(orderid))
                {
                    // Only local orders whose trimmed ExpressNo is longer than five characters are
                    // shipped. A tracking number of "SF12" (four characters) is skipped, while
                    // "SF1234567" is sent through Completed.
                    OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(orderid);
                    if (dt.Count > 0)
                    {
                        //发货中的数量
                        if (dt[0].ExpressNo.Trim().Length > 5)
                        {
                            string anythingWrong = string.Empty;
                            Completed(orderid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans deals that are paid but awaiting shipment, ships the matching local orders, then
        /// runs the cancellation scan. The light list is enough here because only deal_code is
        /// read.
        /// </summary>
        public void ReCompleted(string order)
        {
            Log("扫描未发货订单开始");
            //status="DS_WAIT_SELLER_DELIVERY" 买家已付款等待卖家发货
            List<Order> ohlist = GetOrderListPaiPai_onlyCODE(new DateTime(1980, 1, 1), DateTime.Now.Date, "DS_WAIT_SELLER_DELIVERY");

            foreach (Order tbo in ohlist)
            {
                // Looks the local number up with PaipaiSetting.UNION_MALL_ID as the source key,
                // while Download and ClearSendGood pass the literal "PAIPAI".
                string orderid = OrderManager.Instance.GetGenedOrderID(PaipaiSetting.UNION_MALL_ID, tbo.deal_code);
                if (!string.IsNullOrEmpty(orderid))
                {
                    OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(orderid);
                    // Only local headers whose status is Y (compared case-insensitively) are
                    // passed to Completed.
                    if (dt.Count > 0 && dt[0].Status.ToUpper() == "Y")
                    {
                        Completed(orderid);
                        Log("订单:" + orderid);
                    }
                }
            }
            Log("扫描未发货订单结束");
            Log("扫描交易关闭订单开始");
            // The cancellation scan always runs after the shipping scan within the same call.
            Cancel();

            Log("扫描交易关闭订单结束");

        }
        /// <summary>
        /// The SQL picks local orders with header status B that carry a CFROM property of PAIPAI,
        /// and returns each order number with its CREFE property value, which is used as the remote
        /// deal code. For each row, a fresh Order holding only the deal code is filled by
        /// GetOrderDetail. When the remote state is DS_DEAL_CANCELLED, the local order is closed
        /// through the stored procedure.
        /// </summary>
        public void Cancel()
        {
            string conn = Tools.tiger13eshopconn;
            DataSet ds = DBClient.GetDBData("select ohtxnt,oivalu from esordh(nolock),esordi(nolock) where ohstat='B' and ohtxnt=oitxnt and oiprop='CREFE' and exists(select * from esordi(nolock) where ohtxnt=oitxnt and oiprop='CFROM' and oivalu='PAIPAI')", conn);
            if (ds != null || ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {

                    // The local number is trimmed and upper-cased before it is logged and passed
                    // to the procedure.
                    string EONo = ds.Tables[0].Rows[i]["ohtxnt"].ToString().Trim().ToUpper();
                    Log("拍拍取消官网订单程序开始:" + EONo);
                    string code = string.Empty;
                    code = ds.Tables[0].Rows[i]["oivalu"].ToString().Trim();
                    // Rows with an empty CREFE value are skipped without any remote call.
                    if (!string.IsNullOrEmpty(code))
                    {
                        // Each row has its own try block, so an API or parse failure for one deal
                        // is logged at F and the scan moves on to the next row.
                        try
                        {
                            Order order = new Order();
                            order.deal_code = code;

                            GetOrderDetail(order);
                            string orderstatus = order.order_stat.ToString().ToUpper();
                            Log("拍拍取消订单程序:订单状态:" + orderstatus);

                            if (orderstatus == "DS_DEAL_CANCELLED")
                            {
                                // The order number is inlined into the procedure call, with single
                                // quotes doubled, so A'B is sent as 'A''B'.
                                DBClient.NonQuery("unionmall_order_taobao_closeEOorder '" + EONo.Replace("'", "''") + "'", conn);
                                Log("拍拍关闭订单成功！订单:" + EONo);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log(ex.ToString(), "F");
                        }
                    }
                }
                Log("拍拍取消官网订单程序结束!");
            }
        }

        public void Cancel(string orderid)
        {
        }
        public void Refund()
        {
            throw new NotSupportedException();
        }
        public void GotAPayment(string OrderID)
        {
            throw new NotSupportedException();
        }
        public void VerifyOrder(string OrderID)
        {
            throw new NotSupportedException();//淘宝验货通过，貌似现在拍拍没有这个功能。
        }
        #endregion
        #region 自定义Method

        private string wrongMark = "WRONG";//出现错误时XML文件上的信息
        /// <summary>
        /// 拍拍API 对外提供服务所需的Controller
        /// </summary>
        public OrderController MyController
        {
            // Creates the controller on first read and returns the same instance afterwards. All
            // shipping and saving calls in this class go through it.
            get
            {
                if (myController == null)
                {
                    myController = new OrderController();
                }
                return myController;
            }
        }


        /// <summary>
        /// 获取,根据时间段和参数返回订单列表
        /// </summary>
        /// <param name="fromDate">订单生成起始时间(Must&lt;=toDate)</param>
        /// <param name="toDate">订单生成终止时间(toDate &gt; fromDate)</param>
        /// <param name="status">交易状态</param>
        /// <returns>订单列表</returns>
        public List<Order> GetOrderListPaiPai(DateTime fromDate, DateTime toDate, string status)
        {
            // Fetches page 1, and when its errorCode is "0", keeps requesting pages 2, 3, … until
            // a page has no dealInfo nodes. Each deal is built from the list fields and then
            // passed to GetOrderDetail, so one page of 20 deals costs 21 API calls. Only the first
            // page's errorCode is checked.
            List<Order> orderList = new List<Order>();
            int pageIndex = 1;
            // The end of the window is pushed one day past toDate. A toDate of today at 00:00
            // becomes tomorrow at 00:00, so deals created today are included.
            XmlNode xmlRoot = GetOrderListXmlRoot(fromDate, toDate.AddDays(1), pageIndex, status);
            if (xmlRoot.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {
                int count = xmlRoot.SelectSingleNode("dealList").SelectNodes("dealInfo").Count;
                while (count > 0)
                {
                    foreach (XmlNode item in xmlRoot.SelectSingleNode("dealList").SelectNodes("dealInfo"))
                    {
                        Order order = new Order();
                        order.deal_code = item.SelectSingleNode("dealCode").InnerText.Trim();
                        order.buyer_name = item.SelectSingleNode("buyerName").InnerText.Trim();
                        order.buyer_uin = item.SelectSingleNode("buyerUin").InnerText.Trim() + "@qq.com";
                        XmlNode node = item.SelectSingleNode("freight");
                        // Freight arrives in cents. Example: 1250 becomes 12.50.
                        if (!string.IsNullOrEmpty(node.InnerText)) order.freight = decimal.Parse(node.InnerText.Trim()) / 100;
                        else order.freight = 0;
                        XmlNode total_Cash = item.SelectSingleNode("totalCash");
                        // An empty totalCash becomes 0. GetOrderDetail then replaces any 0 total
                        // with dealPayFeeTotal, so a missing value here is filled from the detail
                        // reply.
                        if (!string.IsNullOrEmpty(total_Cash.InnerText)) order.totalCash = decimal.Parse(total_Cash.InnerText.Trim()) / 100;
                        else
                            order.totalCash = 0;
                        order.create_time = item.SelectSingleNode("createTime").InnerText.Trim();
                        // Overwrites and extends the list fields with detail data. On an API error
                        // it sets genOrderError instead, and the order is still added to the
                        // result.
                        GetOrderDetail(order);
                        orderList.Add(order);
                    }
                    pageIndex++;
                    xmlRoot = GetOrderListXmlRoot(fromDate, toDate.AddDays(1), pageIndex, status);
                    count = xmlRoot.SelectSingleNode("dealList").SelectNodes("dealInfo").Count;
                }
            }
            return orderList;
        }

        /// <summary>
        /// Same paging and list parsing as GetOrderListPaiPai, but without the detail call. Status,
        /// address and items stay unfilled, which is enough for callers that only need deal_code.
        /// </summary>
        public List<Order> GetOrderListPaiPai_onlyCODE(DateTime fromDate, DateTime toDate, string status)
        {
            List<Order> orderList = new List<Order>();
            int pageIndex = 1;
            XmlNode xmlRoot = GetOrderListXmlRoot(fromDate, toDate.AddDays(1), pageIndex, status);
            if (xmlRoot.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {
                int count = xmlRoot.SelectSingleNode("dealList").SelectNodes("dealInfo").Count;
                while (count > 0)
                {
                    foreach (XmlNode item in xmlRoot.SelectSingleNode("dealList").SelectNodes("dealInfo"))
                    {
                        Order order = new Order();
                        order.deal_code = item.SelectSingleNode("dealCode").InnerText.Trim();
                        order.buyer_name = item.SelectSingleNode("buyerName").InnerText.Trim();
                        order.buyer_uin = item.SelectSingleNode("buyerUin").InnerText.Trim() + "@qq.com";
                        XmlNode node = item.SelectSingleNode("freight");
                        if (!string.IsNullOrEmpty(node.InnerText)) order.freight = decimal.Parse(node.InnerText.Trim()) / 100;
                        else order.freight = 0;
                        XmlNode total_Cash = item.SelectSingleNode("totalCash");
                        if (!string.IsNullOrEmpty(total_Cash.InnerText)) order.totalCash = decimal.Parse(total_Cash.InnerText.Trim()) / 100;
                        else
                            order.totalCash = 0;
                        order.create_time = item.SelectSingleNode("createTime").InnerText.Trim();
                        orderList.Add(order);
                    }
                    pageIndex++;
                    xmlRoot = GetOrderListXmlRoot(fromDate, toDate.AddDays(1), pageIndex, status);
                    count = xmlRoot.SelectSingleNode("dealList").SelectNodes("dealInfo").Count;
                }
            }
            return orderList;
        }
        /// <summary>
        /// 获取,根据时间段和参数返回订单列表的XMLNode
        /// </summary>
        /// <param name="fromDate">订单生成起始时间(Must&lt;=toDate)</param>
        /// <param name="toDate">订单生成终止时间(toDate &gt; fromDate)</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="status">交易状态</param>
        /// <returns>XmlNode</returns>
        private XmlNode GetOrderListXmlRoot(DateTime fromDate, DateTime toDate, int pageIndex, string status)
        {
            // Builds the seller deal-search request. It asks for UTF-8 XML data filtered by
            // creation time, state and page, with the time window formatted as yyyy-MM-dd
            // HH:mm:ss. The seller is identified by PaipaiSetting.QQid.
            string responseString = string.Empty;//
            List<FormField> parameters = new List<FormField>();
            parameters.Add(new StringField("charset", "utf-8"));
            parameters.Add(new StringField("format", "xml"));
            parameters.Add(new StringField("pureData", "1"));
            parameters.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            parameters.Add(new StringField("timeType", "CREATE"));
            parameters.Add(new StringField("timeBegin", string.Format("{0:yyyy-MM-dd HH:mm:ss}", fromDate)));
            parameters.Add(new StringField("timeEnd", string.Format("{0:yyyy-MM-dd HH:mm:ss}", toDate)));
            parameters.Add(new StringField("dealState", status));
            parameters.Add(new StringField("listItem", "1"));
            parameters.Add(new StringField("pageIndex", pageIndex.ToString()));

            // A reply that is not well-formed XML makes LoadXml throw, and the exception reaches
            // the caller.
            responseString = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/deal/sellerSearchDealList.xhtml", parameters, null);

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(responseString);
            // Selecting the child named like the root returns the document element, so callers
            // read errorCode and dealList directly beneath the top-level element whatever its
            // name.
            string rootName = xmldoc.DocumentElement.Name;
            XmlNode parent = xmldoc.SelectSingleNode(rootName);
            return parent;
        }

        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="orderCode">根据订单编号返回订单详情</param> 
        /// <returns>XmlNode</returns>
        public XmlNode GetOrderDeatailXmlRoot(string orderCode)
        {
            // Builds the single-deal detail request for one deal code, with item lines included.
            // The reply is returned as its document element, as in GetOrderListXmlRoot.
            string responseString = string.Empty;//
            List<FormField> parameters = new List<FormField>();
            parameters.Add(new StringField("charset", "utf-8"));
            parameters.Add(new StringField("format", "xml"));
            parameters.Add(new StringField("pureData", "1"));
            parameters.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            parameters.Add(new StringField("dealCode", orderCode));
            parameters.Add(new StringField("listItem", "1"));
            responseString = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/deal/getDealDetail.xhtml", parameters, null);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(responseString);
            string rootName = xmldoc.DocumentElement.Name;
            XmlNode parent = xmldoc.SelectSingleNode(rootName);
            return parent;
        }
        /// <summary>
        /// 地址厘清
        /// </summary>
        private void AddressRegular(Order order)
        {
            // For the four municipalities the province name becomes the city and the former city
            // moves to district. Province "上海" with city "X" ends as city "上海" and district "X". A
            // city containing 东莞 then gets 东莞 as its district, whatever came before.
            if (order.province.Contains("北京") || order.province.Contains("上海") || order.province.Contains("天津") || order.province.Contains("重庆"))
            {
                string tempCity = order.city;
                order.city = order.province;
                order.district = tempCity;
            }
            if (order.city.Contains("东莞"))
            {
                order.district = "东莞";
            }
        }

        /// <summary>
        /// 得到并且保存订单详细信息
        /// </summary>
        /// <param name="order">订单</param>
        /// <returns></returns>
        public void GetOrderDetail(Order order)
        {
            // Fills the order from one detail call. When errorCode is not "0", only genOrderError
            // is set and every other field keeps its list value; Download later skips such orders.
            XmlNode node = GetOrderDeatailXmlRoot(order.deal_code);
            if (node.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {

                // The detail reply replaces the buyer, freight and creation time taken from the
                // list reply.
                order.buyer_name = node.SelectSingleNode("buyerName").InnerText.Trim();
                order.buyer_uin = node.SelectSingleNode("buyerUin").InnerText.Trim() + "@qq.com";
                XmlNode freightNode = node.SelectSingleNode("freight");
                if (!string.IsNullOrEmpty(freightNode.InnerText)) order.freight = decimal.Parse(freightNode.InnerText.Trim()) / 100;
                else order.freight = 0;
                order.create_time = node.SelectSingleNode("createTime").InnerText.Trim();
                order.order_stat = node.SelectSingleNode("dealState").InnerText.Trim();
                if (string.IsNullOrEmpty(order.buyer_name))
                {
                    order.buyer_name = node.SelectSingleNode("buyerName").InnerText.Trim();
                }
                // The buyer remark and the deal note are joined with ";" when the remark is
                // non-empty, e.g. "fast" and "gift" give "fast;gift". An empty remark gives the
                // note alone. All spaces are then removed.
                order.buyerRemark = node.SelectSingleNode("buyerRemark").InnerText.Trim();
                if (order.buyerRemark.Trim().Length > 0)
                {
                    order.buyerRemark = order.buyerRemark + ";" + node.SelectSingleNode("dealNote").InnerText.Trim();
                }
                else
                {
                    order.buyerRemark = node.SelectSingleNode("dealNote").InnerText.Trim();
                }

                order.buyerRemark = order.buyerRemark.Replace(" ", "");
                //付款方式1:授权交易 2:财付通 3:网银dealPayTypeDesc
                order.dealPayTypeDesc = node.SelectSingleNode("dealPayTypeDesc").InnerText.Trim();
                // Payment descriptions containing either of the two listed phrases are rewritten
                // to the same third label. Any other description is kept as sent.
                if (order.dealPayTypeDesc.Contains("未定"))
                {
                    order.dealPayTypeDesc = "财付通";
                }
                else if (order.dealPayTypeDesc.Contains("微信支付"))
                {
                    order.dealPayTypeDesc = "财付通";
                }

                //买家付款时间
                order.pay_time = node.SelectSingleNode("payTime").InnerText.Trim();
                //谁来付运费
                string state = node.SelectSingleNode("whoPayShippingfee").InnerText.Trim();
                // An empty whoPayShippingfee leaves the field unchanged. A non-numeric value makes
                // int.Parse throw out of this method.
                if (state != string.Empty)
                {
                    order.whoPayShippingfee = int.Parse(state);
                }
                //收货地址信息
                string sendaddress = node.SelectSingleNode("receiverAddress").InnerText.Trim();
                order.receive_addr = sendaddress;
                //处理地址，太难处理，还是花数据库时间把拍拍的地址放在单独一个美文吧。
                if (sendaddress.Contains(" "))
                {
                    // Space-separated addresses are split into parts. With four or more parts, "广东
                    // 深圳 南山区 科技路" gives province 广东, city 深圳 and district 南山区. With exactly three
                    // parts, only province and city are set. With two parts, the first part fills
                    // both province and city and district is cleared.
                    sendaddress = sendaddress.Replace(' ', '|');
                    string[] pcd = sendaddress.Split('|');
                    if (pcd.Length > 3)
                    {
                        order.province = pcd[0];
                        order.city = pcd[1];
                        order.district = pcd[2];
                    }
                    else if (pcd.Length == 3)
                    {
                        order.province = pcd[0];
                        order.city = pcd[1];
                    }
                    else
                    {
                        order.province = pcd[0];
                        order.city = pcd[0];
                        order.district = "";
                    }
                }
                else
                {
                    // Addresses without spaces that name a municipality are split on 市. The text
                    // before the first 市 fills both province and city, and the text up to the next
                    // 区 becomes district.
                    if (sendaddress.Contains("北京") || sendaddress.Contains("上海") || sendaddress.Contains("天津") || sendaddress.Contains("重庆"))
                    {
                        string[] parts = sendaddress.Split('市');
                        if (parts.Length > 1)
                        {
                            order.province = parts[0];
                            order.city = parts[0];
                            string[] parts1 = parts[1].Split('区');
                            order.district = parts1[0];
                        }
                        else
                        {
                            order.province = parts[0];
                            order.city = parts[0];
                            order.district = "";
                        }
                    }
                    else
                    {
                        // Other addresses are split on 省. "广东省深圳市南山区科技路" gives province 广东, city
                        // 深圳 and district 南山区. When no 市 follows, 州 is tried and kept as a suffix,
                        // e.g. "大理州". For the district, 区 is tried first, then 县, and the matched
                        // character is appended; when neither is found, district is empty.
                        string[] parts = sendaddress.Split('省');
                        if (parts.Length > 1)
                        {
                            order.province = parts[0];
                            string[] parts1 = parts[1].Split('市');
                            bool bZhou = false;
                            if (parts1.Length == 1)
                            {
                                parts1 = parts[1].Split('州');
                                bZhou = true;
                            }
                            if (parts1.Length > 1)
                            {
                                if (bZhou)
                                    order.city = parts1[0] + "州";
                                else
                                    order.city = parts1[0];
                                string[] parts2 = parts1[1].Split('区');
                                bool bXian = false;
                                if (parts2.Length == 1)
                                {
                                    bXian = true;
                                    parts2 = parts1[1].Split('县');
                                }
                                if (parts2.Length > 1)
                                {
                                    if (bXian) order.district = parts2[0] + "县";
                                    else order.district = parts2[0] + "区";
                                }
                                else
                                {
                                    order.district = "";
                                }
                            }
                            else
                            {
                                order.city = parts1[0];
                                order.district = "";
                            }
                        }
                        else
                        {
                            // Without 省, the whole address fills both province and city and
                            // district is cleared.
                            order.province = parts[0];
                            order.city = parts[0];
                            order.district = "";
                        }
                    }
                }
                // Runs after parsing, so the municipality swap and the 东莞 rule are applied to
                // whatever the branches above produced.
                AddressRegular(order);
                order.receive_mobile = node.SelectSingleNode("receiverMobile").InnerText.Trim();
                order.receive_name = node.SelectSingleNode("receiverName").InnerText.Trim();
                // The buyer name falls back to the receiver name when neither reply supplied one.
                if (string.IsNullOrEmpty(order.buyer_name)) order.buyer_name = order.receive_name;
                order.receive_tel = node.SelectSingleNode("receiverPhone").InnerText.Trim();
                order.receive_postcode = node.SelectSingleNode("receiverPostcode").InnerText.Trim();
                //itemList

                XmlNode items = node.SelectSingleNode("itemList");
                // Each itemInfo becomes an OrderItem. stockLocalCode goes to skun, and both prices
                // arrive in cents: an itemDealPrice of 9900 becomes a retail price of 99.00. A
                // missing or non-numeric count or price throws.
                decimal actualPrice = 0;
                foreach (XmlNode itemInfo in items.SelectNodes("itemInfo"))
                {
                    OrderItem oitem = new OrderItem();
                    oitem.item_code = itemInfo.SelectSingleNode("itemCode").InnerText.Trim();
                    oitem.skun = itemInfo.SelectSingleNode("stockLocalCode").InnerText.Trim();
                    oitem.item_Count = Convert.ToInt32(itemInfo.SelectSingleNode("itemDealCount").InnerText.Trim());
                    oitem.item_AdjustPrice = decimal.Parse(itemInfo.SelectSingleNode("itemAdjustPrice").InnerText.Trim()) / 100;
                    oitem.item_RetailPrice = decimal.Parse(itemInfo.SelectSingleNode("itemDealPrice").InnerText.Trim()) / 100;
                    oitem.item_DetailLink = itemInfo.SelectSingleNode("itemDetailLink").InnerText.Trim();
                    oitem.item_name = itemInfo.SelectSingleNode("itemName").InnerText.Trim();
                    order.item_list.Add(oitem);
                    actualPrice += oitem.item_RetailPrice * oitem.item_Count;
                }

                //拍拍优惠方案解析
                //使用了10.0元代金券
                string promotionItems = "";
                // comboInfo is optional; without it the voucher pattern finds nothing. A match
                // such as the one shown gives 10.0, which is parsed as a decimal and kept in
                // cuponfee_nocalc2.
                if (node.SelectSingleNode("comboInfo") != null)
                    promotionItems = node.SelectSingleNode("comboInfo").InnerText;
                decimal nocalcprice = 0;
                //代金券方案：不影响总额 行销单价=商品原价
                Regex reg = new Regex("使用了(.*)元代金券");
                Match mch = reg.Match(promotionItems);
                if (mch.Success)
                {
                    nocalcprice += decimal.Parse(mch.Groups[1].Value);
                    order.cuponfee_nocalc2 = nocalcprice;
                }
                //订单总额拍拍提供
                if (order.totalCash == 0 || nocalcprice > 0)
                {
                    order.totalCash = decimal.Parse(node.SelectSingleNode("dealPayFeeTotal").InnerText.Trim()) / 100 + nocalcprice;
                }
                // The coupon is stored as a negative amount minus the voucher. A couponFee of 500
                // with a 10 voucher gives -5 - 10 = -15. An empty couponFee leaves cuponfee
                // unchanged.
                if (!string.IsNullOrEmpty(node.SelectSingleNode("couponFee").InnerText.Trim()))
                    order.cuponfee = -decimal.Parse(node.SelectSingleNode("couponFee").InnerText.Trim()) / 100 - nocalcprice;
            }
            else
            {
                // The error text is the fixed prefix followed by the API's errorMessage. The
                // Download loop tests genOrderError to route the order to its error branch.
                order.genOrderError = "拉单错误" + node.SelectSingleNode("errorMessage").InnerText.Trim();
            }
        }
        #endregion


    }
}
