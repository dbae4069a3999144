/*
 * Pulls orders that are waiting for shipment from a remote order API, maps each XML order to an
 * Order and saves the new ones through OrderController. It also reports shipment of a local order
 * back to that API. Download runs importOrder, which gets the list from GetYohoOrderList through
 * YohoAPI.getPageSource and Tools.GetXmlRoot. Repeats are skipped using the static
 * OrderController.SucceedOrderList and OrderManager.GetGenedOrderID. Completed runs
 * OrderCompleted, which uses GetOrderStr to re-query the order by its stored remote number and
 * build the XML payload; a failed call sends a mail and logs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Web;
using System.Security.Cryptography;
using UnionMallBll;

namespace UnionMallSync.Yoho
{
    public  class YohoOrder : Handler ,ISyncOrder 
    {


        #region ISyncOrder 成员

        public void Download()
        {
            importOrder();
        }

        public void Completed(string OrderID)
        {
            OrderCompleted(OrderID);
        }

        /// <summary>
        /// Cancellation has no effect here; the method returns without contacting the API.
        /// </summary>
        public void Cancel(string orderid)
        {            
        }

          private OrderController myController;
        /// <summary>
        /// The controller is created on first access and reused for the life of this instance.
        /// </summary>
        public OrderController  MyController
        {
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// 导入订单
        /// </summary>
        private void importOrder()
        {
            #region 拉订单信息

            string importMsg = string.Empty;//返回的错误信息
            //清除订单缓存
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            Log(YohoSetting.UNION_MALL_ID + "拉单程序开始:");
            List<Order> fcOrders = GetYohoOrderList();
            Log(YohoSetting.UNION_MALL_ID + "订单（等待卖家发货）数量:" + fcOrders.Count);
            foreach (Order fcOrder in fcOrders)
            {
                // SucceedOrderList is static, so a deal code recorded there is skipped by every
                // later pass in the process.
                if (!OrderController.SucceedOrderList.Contains(fcOrder.deal_code))
                {
                    // An order with error text or without items is logged with "F" and added to
                    // importMsg instead of being saved.
                    if (string.IsNullOrEmpty(fcOrder.genOrderError) && fcOrder.item_list.Count > 0)
                    {
                        // An ID that already exists means the deal was imported earlier, so the
                        // deal code is only recorded to skip the lookup next time. Otherwise a new
                        // local ID is generated and the order saved under it.
                        string orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(YohoSetting.UNION_MALL_ID, fcOrder.deal_code);
                        if (string.IsNullOrEmpty(orderID))
                        {
                            orderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                            Log(YohoSetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + fcOrder.deal_code);
                            MyController.SaveOrder(fcOrder, orderID, YohoSetting.UNION_MALL_ID);
                            Log(YohoSetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + fcOrder.deal_code);
                        }
                        else
                        {
                            OrderController.SucceedOrderList.Add(fcOrder.deal_code);
                        }
                    }
                    else
                    {
                        Log(YohoSetting.UNION_MALL_ID + "调用API失败错误信息：" + fcOrder.deal_code + ":" + fcOrder.genOrderError, "F");
                        importMsg += string.Format(YohoSetting.UNION_MALL_ID + "调用API失败错误信息：{0}:{1}<br>", fcOrder.deal_code, fcOrder.genOrderError);
                    }
                }
            }
            Log(YohoSetting.UNION_MALL_ID + "拉单程序结束:");
            #endregion

        }

        /// <summary>
        /// 通过API去YOHO商城拉订单。
        /// </summary>
        private List<Order> GetYohoOrderList()
        {
            List<Order> orderList = new List<Order>();
            string requestURI = YohoSetting.Url + "?";

            string itype = YohoSetting.ITYPE.getorderlist.ToString();
            string BrandID = YohoSetting.BrandID;
            // The window is in whole dates, from seven days back to today, so a run at any time of
            // day covers the seven previous calendar days plus today.
            string sdate = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd");
            string edate = DateTime.Now.ToString("yyyy-MM-dd");
            // orderNoSend is 1 and ALL is 0, so the query asks for unsent orders of every payment
            // type.
            int orderstatus = (int)YohoSetting.OrderStat.orderNoSend;
            int ordertype = (int)YohoSetting.OrderType.ALL;
            string msg = "1";

            // Values are appended as they are, without URL-encoding, so BrandID goes out with its
            // comma.
            string signatureString = "itype=" + itype + "&brandid=" + BrandID + "&sdate=" + sdate + "&edate=" + edate + "&orderstatus=" + orderstatus + "&ordertype=" + ordertype + "&msg=" + msg;


            string returnstr = YohoAPI.getPageSource(requestURI + signatureString);

            XmlNode orderallnode = Tools.Instance.GetXmlRoot(returnstr);

            // Each order child of the root becomes one Order. A missing attribute makes the
            // indexer return null and the whole call throw.
            foreach (XmlNode ordernode in orderallnode.SelectNodes("order"))
            {
                #region order

                Order tOrder = new Order();
                string orderSn = ordernode.Attributes["sn"].Value;
                string phpCreateTime = ordernode.Attributes["apptime"].Value;

                decimal totalCash=0;
                string Remark = string.Empty;
                foreach (XmlNode goodnode in ordernode.SelectNodes("goodlist/good"))
                {
                    string skuCode = goodnode.Attributes["sku"].Value;
                    string outerID = goodnode.Attributes["outerID"].Value;
                    string brand = goodnode.Attributes["brandid"].Value;
                    string productName = goodnode.Attributes["proname"].Value;
                    // Every attribute read here must exist and the numeric ones must parse under
                    // the current culture, or the whole list call throws.
                    int amount = int.Parse(goodnode.Attributes["amount"].Value);
                    decimal price = decimal.Parse(goodnode.Attributes["price"].Value);
                    decimal disprice = decimal.Parse(goodnode.Attributes["disprice"].Value);
                    decimal sumdisprice = decimal.Parse(goodnode.Attributes["sumdisprice"].Value);
                    tOrder.item_list.Add(new OrderItem(outerID,decimal.Zero,disprice,amount,"",skuCode));
                    // The total is the sum of amount times disprice, so 2 × 99.50 plus 1 × 30
                    // gives 229.00; freight and coupon are set to 0 below, so nothing else is
                    // added.
                    totalCash += amount * disprice;
                }
                //用email替代
                tOrder.buyer_name = YohoSetting.Email;
                //用email替代
                tOrder.buyer_uin = YohoSetting.Email;
                // The buyer, address, phone and payment fields are constant values. From the order
                // node only sn and apptime are used, and apptime serves as both create and pay
                // time.
                tOrder.buyerRemark = string.Empty;
                tOrder.city = "广州";
                tOrder.create_time = phpCreateTime;
                tOrder.cuponfee = 0;
                tOrder.dealPayTypeDesc = "工商银行银行转账";
                tOrder.district = "";
                tOrder.freight = 0;
                tOrder.pay_time = phpCreateTime;
                tOrder.province = "广东省";
                tOrder.receive_addr = "广东省 广州";
                tOrder.receive_mobile = string.Empty;
                //用email替代
                tOrder.receive_name = YohoSetting.Email;
                tOrder.receive_postcode = "000000";
                tOrder.receive_tel = "13000000000";
                //用email替代
                tOrder.alyPayID = YohoSetting.Email;
                tOrder.totalCash = totalCash;
                tOrder.deal_code = orderSn;
                tOrder.Remark = Remark;

                orderList.Add(tOrder);
                #endregion
            }

            return orderList;
        }
        /// <summary>
        /// 订单发货完成，通知YOHO将订单设置为"已发货"状态 
        /// </summary>
        /// <param name="orderID"></param>
        private void OrderCompleted(string orderID)
        {
            string requestURI = YohoSetting.Url + "?";

            string itype = YohoSetting.ITYPE.sendgoods.ToString();
            string BrandID = YohoSetting.BrandID;
            // The order XML from GetOrderStr goes into the query string as it is; an empty string
            // is sent when the remote order was not found.
            string orders = GetOrderStr(orderID);
            string msg = "1";
            string signatureString = "itype=" + itype + "&brandid=" + BrandID + "&orders=" + orders + "&msg=" + msg;

            string returnstr = YohoAPI.getPageSource(requestURI + signatureString);

            XmlNode thenode = returnstr == null ? null : Tools.Instance.GetXmlRoot(returnstr);
            XmlNode statusNode = thenode == null ? null : thenode.SelectSingleNode("status");
            XmlNode messageNode = thenode == null ? null : thenode.SelectSingleNode("message");
            string reStatus = statusNode == null ? string.Empty : statusNode.InnerText;
            string reMessage = messageNode == null ? string.Empty : messageNode.InnerText;
            // Anything other than status "1" counts as failure, including a null response or a
            // reply without a status node.
            if (reStatus != "1")
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>" + YohoSetting.UNION_MALL_ID + "发货出错:");
                sb.AppendLine("</br>");
                sb.AppendLine("错误信息:" + reMessage);
                sb.AppendLine("</br>");
                // The angle brackets are turned into braces so the XML parameters show as text in
                // the HTML mail, so <orders> appears as {orders}.
                sb.AppendLine("参数:" + signatureString.Replace("<","{").Replace(">","}"));
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YohoSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(YohoSetting.UNION_MALL_ID, "T"), 
                    Tools.Instance.GetEmailRole(YohoSetting.UNION_MALL_ID, "C"),
                    YohoSetting.UNION_MALL_ID + "发货出错", sb.ToString());
                Log("YOHO订单" + orderID + "发货失败", "F");
            }
        }

        /// <summary>
        /// 求取订单xml
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        private string GetOrderStr(string orderID)
        {
            // The value stored under CREFE for the local order is sent below as orderid to fetch
            // that order back from the API.
            string unionMallOrderID = UMOrderBLL.Instance.GetOrderProperty(orderID, "CREFE");
            string requestURI = YohoSetting.Url + "?";

            string itype = YohoSetting.ITYPE.getorderlist.ToString();
            string BrandID = YohoSetting.BrandID;
            string msg = "1";

            string signatureString = "itype=" + itype + "&brandid=" + BrandID + "&orderid=" + unionMallOrderID  + "&msg=" + msg;

            string returnstr = YohoAPI.getPageSource(requestURI + signatureString);
            string orders = string.Empty;
            
            XmlNode orderallnode = Tools.Instance.GetXmlRoot(returnstr);

            // Each returned order overwrites orders, so only the last one's XML is returned, and
            // no order leaves it empty.
            foreach (XmlNode ordernode in orderallnode.SelectNodes("order"))
            {
                string orderStr = string.Empty;
                string orderSn = ordernode.Attributes["sn"].Value;
                //目前的返回值是独立的，由于sendgoods的入参是集合
                orderStr = "<orders>"
                           + "<order sn=\"" + orderSn + "\" brandid=\"192,193\">"
                                           + "<goodlist>";

                foreach (XmlNode goodnode in ordernode.SelectNodes("goodlist/good"))
                {
                    string skuCode = goodnode.Attributes["sku"].Value;
                    string outerID = goodnode.Attributes["outerID"].Value;
                    string brand = goodnode.Attributes["brandid"].Value;
                    string productName = goodnode.Attributes["proname"].Value;
                    int amount = int.Parse(goodnode.Attributes["amount"].Value);
                    decimal price = decimal.Parse(goodnode.Attributes["price"].Value);
                    decimal disprice = decimal.Parse(goodnode.Attributes["disprice"].Value);
                    decimal sumdisprice = decimal.Parse(goodnode.Attributes["sumdisprice"].Value);

                    // Brand 194, sku A1 and amount 2 give <good brand="194" sn="A1"
                    // amount="2"></good>; the values are inserted without XML escaping.
                    orderStr += "<good brand=\"" + brand + "\" sn=\"" + skuCode + "\" amount=\"" + amount + "\"></good>";

                }
                orderStr += "</goodlist></order></orders>";
                orders = orderStr;
            }

            return orders;
        }



        #endregion

    }
}
