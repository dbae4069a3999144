/*
 * Pulls orders waiting for shipment from the remote marketplace and records shipping through an
 * OrderController. Download asks GetOrderListBUYQQ for every matching deal; that method pages
 * through the list API and calls GetOrderDetail once per deal, which fills an Order from the
 * detail API, including remarks, amounts, region and line items. New deals are mapped to fresh
 * local order ids through OrderManager and saved, while deals already mapped are skipped.
 * Completed ships one local order and logs the outcome. Both API responses are stripped of '=' and
 * double quotes before being loaded as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Tiger.EShop.BusinessLogic;
using System.Xml;

namespace UnionMallSync
{
    /// <summary>
    /// QQ网购订单
    /// </summary>
    public class BuyQQOrder : Handler, ISyncOrder
    {
        #region 私有变量
        private string wrongMark = "WRONG";
        /// <summary>
        /// Created on first use by MyController and reused for every later call on this instance.
        /// </summary>
        private OrderController myController;
        #endregion

        #region ISyncOrder 成员

        public void SaveOrder()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Covers every deal created from the start of 1980 to the end of today. A deal counts as
        /// new only when OrderManager has no local id for its deal_code under the "BuyQQ" key, so
        /// running this again does not save the same deal twice.
        /// </summary>
        public void Download()
        {
            string msg = string.Empty;
            Log("QQ网购拉单程序开始:");

            List<Order> list = GetOrderListBUYQQ(new DateTime(1980, 1, 1), DateTime.Now.Date, "STATE_WAIT_SHIPPING");//根据状态订单状态下载

            Log("QQ网购订单（等待卖家发货）数量:" + list.Count);

            foreach (Order o in list)
            {
                // Deals whose detail call reported an error, or that came back with no line items,
                // are not saved; they are logged with level "F".
                if (string.IsNullOrEmpty(o.genOrderError) && o.item_list.Count > 0)
                {
                    string sOrderID = OrderManager.Instance.GetGenedOrderID("BuyQQ", o.deal_code);

                    // An existing mapping means the deal was saved earlier, so nothing is done for
                    // it.
                    if (string.IsNullOrEmpty(sOrderID))
                    {
                        sOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                        Log("QQ网购拉单开始:" + sOrderID + ":" + o.deal_code);
                        MyController.SaveOrder(o, sOrderID, "BuyQQ");
                        Log("QQ网购拉单完成:" + sOrderID + ":" + o.deal_code);
                    }
                }
                else
                {
                    Log("QQ网购调用API失败错误信息：" + o.deal_code + ":" + o.genOrderError,"F");
                    msg += string.Format("QQ网购调用API失败错误信息：{0}:{1}<br>", o.deal_code, o.genOrderError);
                }
            }

            Log("QQ网购拉单程序结束:");
        }

        /// <summary>
        /// SendGood returns success and reports its message through result. On failure, messages
        /// containing either of two known phrases are logged with "F"; all others are logged with
        /// "R", under a message saying a retry is made.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("QQ网购发货程序开始:" + OrderID);
            bool flag = false;
            string result = string.Empty;
            flag = this.MyController.SendGood(OrderID, ref result);
            if (flag)
            {
                Log("QQ网购Order Completed(" + OrderID + ")执行成功!");
            }
            else
            {                
                if (result.Contains("重复发货") || result.Contains("出价失败"))
                {
                    Log("QQ网购发货出错(" + OrderID + ") 错误信息：" + result, "F");
                }
                else
                {
                    Log("QQ网购发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + result, "R");
                }
            }             
            Log("QQ网购发货程序结束:" + OrderID);            
        }

        public void ClearSendGood()
        {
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

        public void GotAPayment(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// Lazy accessor: the controller is created on first read and shared by Download and
        /// Completed.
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

        #endregion

        #region 其他方法

        /// <summary>
        /// Requests page 1 first and checks only that page's errorCode; an error there yields an
        /// empty list. Pages are then read with increasing pageIndex until one returns no dealInfo
        /// nodes, and every deal found costs one extra detail request.
        /// </summary>
        public List<Order> GetOrderListBUYQQ(DateTime fromDate, DateTime toDate, string status)
        {
            List<Order> list = new List<Order>();
            int pageIndex = 1;
            // toDate moves one day ahead because timeEnd carries a time of day. Download passes
            // today at midnight, which becomes midnight of tomorrow, so deals created later today
            // are included.
            XmlNode nodelist = GetOrderListXmlRoot(fromDate, toDate.AddDays(1), pageIndex, status);//需要加一天

            if (nodelist.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {
                int nodecount = ((XmlNodeList)(nodelist.SelectSingleNode("dealList").SelectNodes("dealInfo"))).Count;
                while (nodecount > 0)
                {
                    foreach (XmlNode node in nodelist.SelectSingleNode("dealList").SelectNodes("dealInfo"))
                    {
                        Order o = new Order();
                        o.deal_code = node.SelectSingleNode("dealId").InnerText.Trim();
                        GetOrderDetail(ref o);

                        list.Add(o);
                    }
                    pageIndex = pageIndex + 1;
                    nodelist = GetOrderListXmlRoot(fromDate, toDate.AddDays(1), pageIndex, status);//需要加一天
                    // The loop ends on the first page whose dealList holds no dealInfo.
                    nodecount = ((XmlNodeList)(nodelist.SelectSingleNode("dealList").SelectNodes("dealInfo"))).Count;
                }
            }

            return list;
        }

        /// <summary>
        /// Builds the list query for deals in one state, filtered by creation time, requests one
        /// page as XML and returns the document element. pureData and listItem are sent as "1".
        /// </summary>
        private XmlNode  GetOrderListXmlRoot(DateTime fromDate, DateTime toDate, int pageIndex, string status)
        {
            string result = string.Empty;
            List<FormField> fields = new List<FormField>();
            fields.Add(new StringField("charset", "utf-8"));
            fields.Add(new StringField("format", "xml"));
            fields.Add(new StringField("pureData", "1"));
            fields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
            fields.Add(new StringField("dealState", status));
            fields.Add(new StringField("timeType", "CREATE"));
            fields.Add(new StringField("timeBegin", string.Format("{0:yyyy-MM-dd HH:mm:ss}", fromDate)));
            fields.Add(new StringField("timeEnd", string.Format("{0:yyyy-MM-dd HH:mm:ss}", toDate)));
            fields.Add(new StringField("listItem", "1"));
            fields.Add(new StringField("pageIndex", pageIndex.ToString()));
            result = BuyQQApi.Instance.InvokeOpenApi("http://api.buy.qq.com/deal/queryDealListV2.xhtml", fields, null);
            // Every '=' and double quote is deleted from the whole response, element text
            // included. The XML must therefore carry neither attributes nor a declaration with
            // quoted values, or LoadXml fails.
            result = result.Replace("=", "");
            result = result.Replace("\"", "");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(result);

            // Selecting the root by its own name returns the document element itself, whatever
            // that name is.
            string RootName = doc.DocumentElement.Name;
            XmlNode nodelist = doc.SelectSingleNode(RootName);

            return nodelist;
        }

        /// <summary>
        /// Same request and cleanup as GetOrderListXmlRoot, here for the detail of one deal id.
        /// </summary>
        private XmlNode GetOrderDeatailXmlRoot(string orderCode)
        {
            string result = string.Empty;
            List<FormField> fields = new List<FormField>();
            fields.Add(new StringField("charset", "utf-8"));
            fields.Add(new StringField("format", "xml"));
            fields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
            fields.Add(new StringField("dealId", orderCode));
            result = BuyQQApi.Instance.InvokeOpenApi("http://api.buy.qq.com/deal/queryDealDetailV2.xhtml", fields, null);
            result = result.Replace("=", "");
            result = result.Replace("\"", "");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(result);

            string RootName = doc.DocumentElement.Name;
            XmlNode nodelist = doc.SelectSingleNode(RootName);

            return nodelist;
        }

        /// <summary>
        /// Works on the province, city and district set by the region lookup. For the four
        /// municipalities matched by name, the lookup's city part is a district, so it moves to
        /// district and the province name is copied into city; e.g. province P with city C becomes
        /// city P with district C. A city containing Dongguan gets district set to that name.
        /// </summary>
        private void AddressRegular(Order order)
        {
            if (order.province.Contains("北京") || order.province.Contains("上海") || order.province.Contains("天津") || order.province.Contains("重庆"))
            {
                string tmpdistrict = order.city;//区
                order.city = order.province;
                order.district = tmpdistrict;
            }

            if (order.city.Contains("东莞"))//东莞地区文件无区
            {
                order.district = "东莞";
            }
        }

        /// <summary>
        /// Fills the order from the detail response. On errorCode "0" every field is read from
        /// dealInfo, and each named child must exist or InnerText on null throws. On any other code
        /// only genOrderError is set, which makes Download skip the order.
        /// </summary>
        private void GetOrderDetail(ref Order order)
        {
            XmlNode nodelist = GetOrderDeatailXmlRoot(order.deal_code);
            if (nodelist.SelectSingleNode("errorCode").InnerText.Trim() == "0")
            {
                nodelist = nodelist.SelectSingleNode("dealInfo");
                if (string.IsNullOrEmpty(order.buyer_name))
                {
                    order.buyer_name = nodelist.SelectSingleNode("recvName").InnerText.Trim();
                }
                order.buyer_uin = "buyqq@shop.example";
                // Amounts arrive in hundredths and are divided by 100, e.g. 1250 becomes 12.50.
                order.freight = decimal.Parse(nodelist.SelectSingleNode("dealShippingFee").InnerText.Trim()) / 100;
                order.totalCash = decimal.Parse(nodelist.SelectSingleNode("dealTotalFee").InnerText.Trim()) / 100;

                string create_time = nodelist.SelectSingleNode("dealGenTime").InnerText.Trim();
                // A space is inserted after the first ten characters, e.g. "AAAAAAAAAABBBBBBBB"
                // becomes "AAAAAAAAAA BBBBBBBB"; dealGenTime must be at least ten characters long
                // or Substring throws.
                order.create_time = create_time.Substring(0, 10) + " " + create_time.Substring(10);
                //留言一
                order.buyerRemark = nodelist.SelectSingleNode("wdealBuyerRemark").InnerText.Trim();

                // buyerRemark is built as a ';'-joined chain: the buyer's remark, spBillno, the
                // payment-id label with cftDealId, then the check description and the payment-type
                // description. Each step appends with ';' only when text is already present; since
                // the payment-id step always adds a label, the last step always takes the append
                // branch.
                if (order.buyerRemark.Trim().Length > 0)
                {
                    order.buyerRemark += ';' + nodelist.SelectSingleNode("spBillno").InnerText.Trim();
                }
                else
                {
                    order.buyerRemark = nodelist.SelectSingleNode("spBillno").InnerText.Trim();
                }

                if (order.buyerRemark.Trim().Length > 0)
                {
                    order.buyerRemark += ';' + "财付通ID：" + nodelist.SelectSingleNode("cftDealId").InnerText.Trim();
                }
                else
                {
                    order.buyerRemark = "财付通ID：" + nodelist.SelectSingleNode("cftDealId").InnerText.Trim();
                }

                //留言二
                if (order.buyerRemark.Trim().Length > 0)
                {
                    order.buyerRemark += ';' + nodelist.SelectSingleNode("dealCheckDesc").InnerText.Trim() + ";支付方式:" + nodelist.SelectSingleNode("dealPayTypeDesc").InnerText.Trim();
                }
                else
                {
                    order.buyerRemark = nodelist.SelectSingleNode("dealCheckDesc").InnerText.Trim() + ";支付方式:" + nodelist.SelectSingleNode("dealPayTypeDesc").InnerText.Trim();
                }
                // All spaces are removed from the finished remark, including those inside the
                // buyer's own text.
                order.buyerRemark = order.buyerRemark.Replace(" ", "");

                string dealPayType = nodelist.SelectSingleNode("dealPayType").InnerText.Trim();
                // Only PAY_ONLINE maps to the online-payment label; every other value, empty
                // included, is treated as cash on delivery.
                if (dealPayType == "PAY_ONLINE")
                {
                    order.dealPayTypeDesc = "财付通";
                }
                else
                {
                    order.dealPayTypeDesc = "货到付款";
                }

                string pay_time = nodelist.SelectSingleNode("dealPayTime").InnerText.Trim();
                // A cash-on-delivery order not yet paid has no pay time; its creation time stands in.
                order.pay_time = pay_time.Length >= 10 ? pay_time.Substring(0, 10) + " " + pay_time.Substring(10) : order.create_time;
                string receive_addr = nodelist.SelectSingleNode("recvAddress").InnerText.Trim();
                order.receive_addr = receive_addr;

                string recvRegionId = nodelist.SelectSingleNode("recvRegionId").InnerText.Trim();

                // Resolves the region id to "province|city|district"; a non-empty result must have
                // at least three parts or the indexing throws. An empty result leaves all three
                // fields blank, and AddressRegular then changes nothing.
                string tmp = Tools.Instance.getbuyqqorderaddress(recvRegionId);
                if (!string.IsNullOrEmpty(tmp))
                {
                    string[] address = tmp.Split('|');
                    order.province = address[0];
                    order.city = address[1];
                    order.district = address[2];
                }
                else
                {
                    order.province = "";
                    order.city = "";
                    order.district = "";
                }

                AddressRegular(order);

                order.receive_mobile = nodelist.SelectSingleNode("recvMobile").InnerText.Trim();
                order.receive_name = nodelist.SelectSingleNode("recvName").InnerText.Trim();
                if (string.IsNullOrEmpty(order.buyer_name))
                    order.buyer_name = order.receive_name;
                order.receive_tel = nodelist.SelectSingleNode("recvPhone").InnerText.Trim();
                order.receive_postcode = nodelist.SelectSingleNode("recvPostCode").InnerText.Trim();
                XmlNode tradelist = nodelist.SelectSingleNode("tradeList");
                decimal totalretailprice = 0;
                // Each tradeInfo becomes one item: skuId is the item code and skuLocalCode the
                // local SKU. Prices are divided by 100 like the order amounts, and no adjustment
                // is applied.
                foreach (XmlNode trade in tradelist.SelectNodes("tradeInfo"))
                {
                    OrderItem oItem = new OrderItem();
                    oItem.item_code = trade.SelectSingleNode("skuId").InnerText.Trim();
                    oItem.skun = trade.SelectSingleNode("skuLocalCode").InnerText.Trim();
                    oItem.item_Count = Convert.ToInt32(trade.SelectSingleNode("buyNum").InnerText.Trim());
                    oItem.item_AdjustPrice = 0;
                    oItem.item_RetailPrice = decimal.Parse(trade.SelectSingleNode("itemPrice").InnerText.Trim()) / 100;
                    oItem.item_DetailLink = trade.SelectSingleNode("itemAttrCode").InnerText.Trim();
                    oItem.item_name = trade.SelectSingleNode("itemTitle").InnerText.Trim();

                    order.item_list.Add(oItem);
                    totalretailprice += oItem.item_RetailPrice * oItem.item_Count;
                }
                // When dealTotalFee is zero, dealPayFeeTotal, also in hundredths, is used as the
                // order total.
                if (order.totalCash == 0)
                {
                    order.totalCash = decimal.Parse(nodelist.SelectSingleNode("dealPayFeeTotal").InnerText.Trim()) / 100;
                }
            }
            else
            {
                // Prefixes the remote errorMessage with a fixed label and stores it; the order
                // keeps its deal_code, and no other field is filled here.
                order.genOrderError = "拉单错误" + nodelist.SelectSingleNode("errorMessage").InnerText.Trim();
            }
        }

        #endregion
    }
}
