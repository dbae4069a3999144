/*
 * Keeps a remote mall's orders in step with the local order system by posting XML requests through
 * ICBCApi.Instance.apiclick and parsing the XML replies. Download lists order ids awaiting
 * shipment over the last 30 days, fetches each order's detail and converts it into an Order, which
 * is saved only when no local order exists for that mall id yet. After that, it scans refund
 * requests and puts a hold on the matching local orders. Completed and ReCompleted go the other
 * way, sending the local tracking number and ship time back to the mall. The only shared state is
 * the lazily created OrderController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using UnionMallSync;

namespace UnionMallSync.ICBC
{
    public class ICBCOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Created on first use by MyController; sendGood reads this field directly only after
        /// MyController has already been called in the same method.
        /// </summary>
        private OrderController myController;
        /// <summary>
        /// Runs in a fixed order: the order-list call, then one detail fetch and save per id, then
        /// the refund scan. A failure on one order is mailed inside SaveOrderDetail, so the loop
        /// goes on to the next id.
        /// </summary>
        public void Download()
        {
            // Status "02" is the awaiting-shipment code, per the status table mailed by sendGood;
            // the window is the 30 days up to now.
            List<string> result = GetOrderHeadList(DateTime.Now, 30, "02");
            Log("等待拉单数:" + result.Count);
            foreach (String Dealcode in result)
            {
                SaveOrderDetail(Dealcode);
            }
            //扫描已经退款的单子
            savereturnorder();
        }

        public void SaveOrder()
        {
        }

        public void Completed(String OrderID)
        {
            //以使用API方式标记发货
            sendGood(OrderID);
        }

        /// <summary>
        /// Re-sends shipment for orders the mall still lists as awaiting shipment. An order is
        /// re-sent only when it has a local order id and its local header Status is "Y", ignoring
        /// case.
        /// </summary>
        public void ReCompleted(string style)
        {
            Log("扫描未标记发货订单");
            string result = "";
            List<string> r = GetOrderHeadList(DateTime.Now, 30, "02");
            foreach (String Dealcode in r)
            {
                // An empty result means the mall order was never imported, so there is nothing to
                // mark.
                result = OrderManager.Instance.GetGenedOrderID(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, Dealcode);
                if (!string.IsNullOrEmpty(result))
                {
                    Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(result);
                    if (dt.Count > 0 && dt[0].Status.ToUpper() == "Y")
                    {
                        this.Completed(result);
                        Log("订单:" + result);
                    }
                }
            }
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

        public void ClearSendGood()
        {
        }

        public void GotAPayment(String OrderID)
        {
        }

        public void VerifyOrder(String OrderID)
        {
        }

        /// <summary>
        /// Lazily builds the controller, so every caller shares one instance per ICBCOrder.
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
        /// Returns distinct mall order ids created in the window from endtime minus days up to
        /// endtime, with the given status. For example, endtime 2010-07-06 12:00:00 with days 30
        /// gives a start of 2010-06-06 12:00:00. On transport failure or an empty reply it returns
        /// an empty list. A parse or API error is mailed rather than thrown.
        /// </summary>
        public List<string> GetOrderHeadList(DateTime endtime, int days = 7, string stat = "02")
        {
            List<string> result = new List<string>();
            string param = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><body><create_start_time>" + endtime.AddDays(-1 * days).ToString("yyyy-MM-dd HH:mm:ss") + "</create_start_time>" +
                     "<create_end_time>" + endtime.ToString("yyyy-MM-dd HH:mm:ss") + "</create_end_time>" +
                     "<modify_time_from></modify_time_from>" +
                     "<modify_time_to></modify_time_to>" +
                     "<order_status>" + stat + "</order_status>" +
                     "</body>";
            string reXml = string.Empty;
            bool bRet = false;
            // Tries at most twice. bRet is set before the call so that a successful call ends the
            // loop, while an exception resets it and waits about 5 seconds before the second try.
            for (int i = 0; i < 2 && !bRet; i++)
            {
                {
                    try
                    {
                        bRet = true;
                        reXml = ICBCApi.Instance.apiclick("icbcb2c.order.list", param);
                    }
                    catch (Exception ex)
                    {
                        // reXml still holds its last value here, which is empty unless an earlier
                        // attempt returned something.
                        Log(reXml + "|" + ex.ToString());
                        bRet = false;
                        // The wait spins on the clock and calls Application.DoEvents, so the forms
                        // message loop keeps running during the delay.
                        DateTime delay = DateTime.Now.AddSeconds(5);
                        while (System.DateTime.Now.Ticks < delay.Ticks)
                        {
                            Application.DoEvents();
                        }
                    }
                }
            }
            //如果返回失败继续拉单
            if (reXml.Contains("频率过快"))
            {
                // When the reply carries the rate-limit message, the code waits 30 seconds and
                // calls once more; the second reply is used whatever it says.
                System.Threading.Thread.Sleep(30000);
                reXml = ICBCApi.Instance.apiclick("icbcb2c.order.list", param);
            }
            // If both attempts threw, reXml is still empty and the method returns no ids.
            if (reXml.Length == 0) return result;

            //XML序列化
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                MemoryStream tmpStream = new MemoryStream();
                // The declaration is removed before loading. UTF8Encoding.Default is the inherited
                // Encoding.Default, so the bytes come from the system's default code page, not
                // from UTF-8.
                reXml = reXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                tmpStream = new MemoryStream(UTF8Encoding.Default.GetBytes(reXml));
                tmpStream.Position = 0;
                xmlDoc.Load(tmpStream);
                XmlNode xmlRootNode = xmlDoc["response"];

                //检查反回的头的Retcode
                string ret_code = xmlRootNode["head"]["ret_code"].InnerText.Trim();
                //正确返回
                if (ret_code == "0")
                {
                    // The body element can be present but empty when nothing matched; the check
                    // skips indexing order_list in that case, which would otherwise throw.
                    XmlNodeList temp = xmlRootNode.SelectNodes("body");
                    if (temp[0].InnerXml != "")
                    {
                        XmlNodeList currList = xmlRootNode["body"]["order_list"].SelectNodes("order");

                        for (int j = 0; j < currList.Count; j++)
                        {
                            XmlNode TempChildNode = currList[j];
                            // The same order id can appear more than once in the reply, and
                            // Contains keeps only its first occurrence.
                            string dealcode = TempChildNode["order_id"].InnerText.Trim();
                            //不能重复下单
                            if (!result.Contains(dealcode))
                            {
                                result.Add(dealcode);
                            }
                        }
                    }
                }
                else //输出API的错误日志
                {
                    StringBuilder body = new StringBuilder();
                    body.AppendLine("<span>" + UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + ":拉单头出错");
                    body.AppendLine("</br>");
                    body.AppendLine("出错信息:" + reXml);
                    body.AppendLine("</span>");
                    // The error mail takes its sender and recipients from
                    // Tools.Instance.GetEmailRole for this mall id, with one role code per
                    // argument.
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "C"), UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单出错", body.ToString());
                }
            }
            catch (System.Exception)
            {
                StringBuilder body = new StringBuilder();
                body.AppendLine("<span>" + UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单icbcb2c.order.list 返回信息序列化失败:");
                body.AppendLine("</br>");
                body.AppendLine("出错信息:" + reXml);
                body.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "C"), UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单出错", body.ToString());
            }
            return result;
        }

        /// <summary>
        /// Fetches one order from the mall and maps it into an Order. When ret_code is not "0",
        /// only deal_code is set and the raw reply goes to genOrderError, which tells callers it
        /// failed. A reply that still cannot be parsed, or a required element that is missing,
        /// throws to the caller.
        /// </summary>
        public Order GetOrderDetail(string dealcode)
        {
            string param = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><body><order_ids>" + dealcode + "</order_ids></body>";
            string reXml = string.Empty;
            bool bRet = false;
            // Uses the same two-try loop with a 5-second pause as GetOrderHeadList, but logs
            // nothing on failure.
            for (int i = 0; i < 2 && !bRet; i++)
            {
                {
                    try
                    {
                        bRet = true;
                        reXml = ICBCApi.Instance.apiclick("icbcb2c.order.detail", param);
                    }
                    catch
                    {
                        bRet = false;
                        DateTime delay = DateTime.Now.AddSeconds(5);
                        while (System.DateTime.Now.Ticks < delay.Ticks)
                        {
                            Application.DoEvents();
                        }
                    }
                }
            }
            Order objorder = new Order();
            objorder.deal_code = dealcode;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            MemoryStream tmpStream = new MemoryStream();

            try
            {
                // The first load uses the declared encoding. If that throws, the declaration is
                // rewritten to GB2312 so the parser decodes the same default-code-page bytes as
                // GB2312. A second failure propagates.
                tmpStream = new MemoryStream(UTF8Encoding.Default.GetBytes(reXml));
                tmpStream.Position = 0;
                xmlDoc.Load(tmpStream);
            }
            catch (System.Exception)
            {
                reXml = reXml.Replace("encoding=\"UTF-8\"", "encoding=\"GB2312\"");
                tmpStream = new MemoryStream(UTF8Encoding.Default.GetBytes(reXml));
                tmpStream.Position = 0;
                xmlDoc.Load(tmpStream);
            }
            XmlNode xmlRootNode = xmlDoc["response"];

            //检查反回的头的Retcode
            string ret_code = xmlRootNode["head"]["ret_code"].InnerText.Trim();
            //正确返回
            if (ret_code == "0")
            {
                // Only the first order element is read, because the request asks for a single
                // order id.
                XmlNode aOrder = xmlRootNode["body"]["order_list"]["order"];
                objorder.deal_code = dealcode;

                //订单状态
                objorder.order_stat = aOrder["order_status"].InnerText.Trim();
                //建立时间:电子商务系统内某一工行b2c交易订单产生的时间
                objorder.create_time = aOrder.SelectSingleNode("order_create_time").InnerText.Trim();
                //付款时间:yyyy-MM-dd HH:mm:ss 示例值: 2010-07-06 11:48:48
                objorder.pay_time = aOrder["payment"]["order_pay_time"].InnerText.Trim();
                //运费:该订单的运费支出
                objorder.freight = decimal.Parse(aOrder["payment"]["order_freight"].InnerText.Trim());
                objorder.dealPayTypeDesc = "工商银行银行转账";
                objorder.buyerRemark = aOrder["order_buyer_remark"].InnerText.Trim();
                objorder.Remark = aOrder["order_seller_remark"].InnerText.Trim();
                // An empty invoice_type means no invoice is needed; any other value means one is
                // required.
                objorder.invoice_info = string.IsNullOrEmpty(aOrder["invoice"]["invoice_type"].InnerText.Trim()) ? "不需要开具发票" : "需要开具发票";
                objorder.invo_title = aOrder["invoice"]["invoice_title"].InnerText.Trim();
                objorder.buyer_name = aOrder["order_buyer_name"].InnerText.Trim();

                //收货人地址
                objorder.buyer_uin = aOrder["consignee"]["consignee_mobile"].InnerText.Trim() + "@shop.example";//买家的电子邮件

                objorder.province = aOrder["consignee"]["consignee_province"].InnerText.Trim();
                objorder.city = aOrder["consignee"]["consignee_city"].InnerText.Trim();
                // The district element may be absent. Indexing a missing child gives null, so
                // InnerText throws, and the catch falls back to an empty district.
                try { objorder.district = aOrder["consignee"]["consignee_district"].InnerText.Trim(); }
                catch { objorder.district = ""; }
                objorder.receive_addr = aOrder["consignee"]["consignee_address"].InnerText.Trim();
                objorder.receive_name = aOrder["consignee"]["consignee_name"].InnerText.Trim();
                objorder.receive_mobile = aOrder["consignee"]["consignee_mobile"].InnerText.Trim();
                objorder.receive_postcode = aOrder["consignee"]["consignee_zipcode"].InnerText.Trim();
                objorder.receive_tel = aOrder["consignee"]["consignee_phone"].InnerText.Trim();
                // The phone number is cut to its first 20 characters. A 25-character value keeps
                // characters 0 to 19.
                if (objorder.receive_tel.Length > 20)
                    objorder.receive_tel = objorder.receive_tel.Substring(0, 20);

                XmlNodeList xProduct = aOrder["products"].SelectNodes("product");


                decimal TotalGoodsprice=new decimal();
                for (int i = 0; i < xProduct.Count; i++)
                {
                    string returnTN = xProduct[i]["product_code"].InnerText.Trim();
                    decimal iPrice = decimal.Parse(xProduct[i]["product_price"].InnerText.Trim());
                    int currNum = int.Parse(xProduct[i]["product_number"].InnerText.Trim());
                    string goodid = xProduct[i]["product_sku_id"].InnerText.Trim();
                    string productid = xProduct[i]["product_id"].InnerText.Trim();
                    string name = xProduct[i]["product_name"].InnerText.Trim();
                    // A 12-character product code is converted by
                    // Tools.Instance.ChangeBarcodeSkun. If that result, or the original code, is
                    // empty, the SKU id from index 8 onward is used. For example, "ABCDEFGH123"
                    // becomes "123". This throws when the SKU id is shorter than 8 characters.
                    if (returnTN.Length == 12)
                    {
                        returnTN = Tools.Instance.ChangeBarcodeSkun(returnTN);
                    }

                    if (string.IsNullOrEmpty(returnTN) == true)
                    {
                        returnTN = goodid.Substring(8);
                    }

                    objorder.item_list.Add(new OrderItem(returnTN, 0, iPrice, currNum, name, goodid));
                    // TotalGoodsprice is the sum of price times quantity at list prices, before
                    // any discount.
                    TotalGoodsprice += iPrice * currNum;
                }
                decimal totalCash = decimal.Parse(aOrder["order_amount"].InnerText.Trim());
                objorder.totalCash = totalCash;
                // The coupon amount is whatever the goods plus freight exceed the amount actually
                // charged. For example, goods 2×50 + 1×30 = 130, plus freight 10, minus an
                // order_amount of 120, gives a cuponfee of 20.
                objorder.cuponfee = TotalGoodsprice + objorder.freight - totalCash;

            }
            else
            {
                objorder.genOrderError = reXml;
            }
            return objorder;
        }

        /// <summary>
        /// Imports one mall order. API errors and exceptions are mailed, not thrown. An order that
        /// already has a local id is skipped, so repeated Download runs over the same 30-day window
        /// create no duplicates.
        /// </summary>
        public void SaveOrderDetail(string dealcode)
        {
            Order objorder = new Order();

            objorder = GetOrderDetail(dealcode);
            try
            {
                // A non-empty genOrderError means GetOrderDetail got a non-zero ret_code. The mail
                // carries that raw reply and the mall order id.
                if (!string.IsNullOrEmpty(objorder.genOrderError))
                {
                    StringBuilder body = new StringBuilder();
                    body.AppendLine("<span>" + UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单出错:" + objorder.genOrderError);
                    body.AppendLine("</br>");
                    body.AppendLine(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "订单号:" + objorder.deal_code);
                    body.AppendLine("</br>");
                    body.AppendLine("订单详细:" + objorder.Remark);
                    body.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "C"), UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单出错", body.ToString());
                }
                else
                {
                    if (string.IsNullOrEmpty(objorder.genOrderError) && objorder.item_list.Count > 0)
                    {
                        string orderid = OrderManager.Instance.GetGenedOrderID(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, objorder.deal_code);

                        // A new local id is generated only when none is mapped to this mall order;
                        // SaveOrder then links the two under this mall's id.
                        if (string.IsNullOrEmpty(orderid))
                        {
                            orderid = OrderManager.Instance.GenNewUnionMallOrderID();
                            Log(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单开始:" + orderid + ":" + objorder.deal_code);
                            MyController.SaveOrder(objorder, orderid, UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID);
                            //保存 货到付款的金额
                            if (objorder.CodPrice != 0)
                            {
                                OrderManager.Instance.SaveOrderPropertye(orderid, "CODPM", objorder.CodPrice.ToString());
                            }
                            Log(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单完成:" + orderid + ":" + objorder.deal_code);
                        }
                    }
                    else
                    {
                        // This branch runs only when genOrderError is empty and the detail had no
                        // products, so nothing is saved.
                        Log(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "调用API失败错误信息：" + objorder.deal_code + ":" + objorder.genOrderError, "F");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // GetOrderDetail runs before this try, so the catch handles only failures from the
                // lookup and save steps. A failed fetch or parse propagates to Download.
                StringBuilder body = new StringBuilder();
                body.AppendLine("<span>" + UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单出错:" + objorder.genOrderError);
                body.AppendLine("</br>");
                body.AppendLine(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "订单号:" + objorder.deal_code);
                body.AppendLine("</br>");
                body.AppendLine("订单详细:" + ex.ToString());
                body.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "C"), UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单出错", body.ToString());
            }
        }

        /// <summary>
        /// Sends the shipment notice for one local order. Orders with a RETUN or RORDR property are
        /// skipped. The live mall status then decides the outcome: "04" is taken as already done,
        /// anything other than "02" is mailed as an anomaly, and "02" sends the tracking data.
        /// </summary>
        public void sendGood(string orderid)
        {
            string ret = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(orderid, "RETUN");
            string rorder = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(orderid, "RORDR");
            if (!string.IsNullOrEmpty(ret) || !string.IsNullOrEmpty(rorder))
            {
                Log("退换货单不执行发货:" + ret + rorder);
            }
            else
            {
                Log("标记发货:" + orderid);
                string dealcode = MyController.GetUnionMallOrderID(orderid);
                Order objorder = GetOrderDetail(dealcode);

                //如果订单已经完成
                if (objorder.order_stat.Contains("04"))
                {
                    Log("标记发货成功");
                }
                else
                {
                    if (!objorder.order_stat.Contains("02"))
                    {
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>" + UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "发货异常:" + objorder.deal_code);
                        body.AppendLine("</br>");
                        body.AppendLine("订单号:" + orderid);
                        body.AppendLine("</br>");
                        body.AppendLine("商城编号:" + objorder.deal_code);
                        body.AppendLine("</br>");
                        body.AppendLine("订单状态:" + objorder.order_stat);
                        body.AppendLine("</br>");
                        body.AppendLine("状态对照:01:未付款");
                        body.AppendLine("</br>");
                        body.AppendLine("02:待发货 ");
                        body.AppendLine("</br>");
                        body.AppendLine("03:待确认收货");
                        body.AppendLine("</br>");
                        body.AppendLine("04:交易完成");
                        body.AppendLine("</br>");
                        body.AppendLine("05:交易取消");
                        body.AppendLine("</br>");
                        body.AppendLine("06:交易关闭");
                        body.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "C"), UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "发货异常", body.ToString());
                    }
                    else
                    {
                        // These direct field reads depend on MyController at the start of the else
                        // branch having already created the controller.
                        string ShipNo = myController.GetExpressNo(orderid);
                        DateTime FinishTime = myController.GetFinishTime(orderid);
                        string ShipCompanyName = "";

                        try
                        {
                            ShipCompanyName = this.MyController.GetShipCompanyName_ICBC(orderid, ShipNo);
                        }
                        catch
                        {

                            //返回不继续拉单
                            Log("没有快递公司信息", "R");
                            return;
                        }

                        if (string.IsNullOrEmpty(ShipNo.Trim()))
                        {
                            Log("没有物流信息", "R");
                        }
                        else if (FinishTime == DateTime.Parse("1980-01-01"))
                        {
                            Log("没有发货时间信息", "R");
                        }

                        else
                        {
                            // The product element is sent with empty fields, so the notice covers
                            // the whole order rather than single items.
                            string param = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><body>" +
                                 "<order_id>" + dealcode + "</order_id>" +
                                 "<logistics_company>" + ShipCompanyName + "</logistics_company>" +
                                 "<shipping_code>" + ShipNo + "</shipping_code>" +
                                 "<shipping_time>" + FinishTime.ToString("yyyy-MM-dd HH:mm:ss") + "</shipping_time>" +
                                 "<shipping_user></shipping_user>" +
                                 "<notes></notes>" +
                                 "<products><product>" +
                                    "<product_id></product_id>" +
                                    "<product_code></product_code>" +
                                    "<product_name></product_name>" +
                                 "</product></products>" +
                                 "</body>";
                            //返回参数
                            string reXml = ICBCApi.Instance.apiclick("icbcb2c.order.sendmess", param);
                            //如果返回失败继续拉单
                            if (reXml.Contains("频率过快"))
                            {
                                // A rate-limited reply gets one retry after 70 seconds, the
                                // longest wait of the three calls. There is no retry loop around
                                // this call, so transport exceptions propagate.
                                System.Threading.Thread.Sleep(70000);
                                reXml = ICBCApi.Instance.apiclick("icbcb2c.order.sendmess", param);
                            }
                            //转换成XML 序列化
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.XmlResolver = null;
                            MemoryStream tmpStream = new MemoryStream();
                            // This reply is always loaded with its declaration rewritten to
                            // GB2312, without first trying the declared encoding.
                            reXml = reXml.Replace("encoding=\"UTF-8\"", "encoding=\"GB2312\"");
                            tmpStream = new MemoryStream(UTF8Encoding.Default.GetBytes(reXml));
                            tmpStream.Position = 0;
                            xmlDoc.Load(tmpStream);

                            XmlNode xmlRootNode = xmlDoc["response"];

                            //检查反回的头的Retcode
                            string ret_code = xmlRootNode["head"]["ret_code"].InnerText.Trim();
                            // Only ret_code "0" counts as success; every other code is logged as a
                            // failed shipment mark.
                            if (ret_code != "0")
                            {
                                Log("标记发货失败", "F");
                            }
                            else
                                Log("标记发货成功");

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds each local order whose mall order has a refund request in the last 30 days. The
        /// RFUND property, set here, is checked first, so each order is held and mailed only once.
        /// </summary>
        public void savereturnorder()
        {
            Log("开始扫描申请退款订单");
            List<string> result = GetReturnOrderHeadList(DateTime.Now, 30, "");
            Log("退款数:" + result.Count);
            for (int i = 0; i < result.Count; i++)
            {
                // Despite its name, dealcode holds the local order id mapped from the mall order
                // id in result[i]. Refunds for orders never imported are skipped.
                string dealcode = OrderManager.Instance.GetGenedOrderID(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, result[i]);
                if (!string.IsNullOrEmpty(dealcode))
                {
                    string ret = UnionMallBll.UMOrderBLL.Instance.GetOrderProperty(dealcode, "RFUND");
                    if (string.IsNullOrEmpty(ret))
                    {
                        Log("执行退款HOLD单,备注" + dealcode);
                        //保存 HOLD
                        OrderManager.Instance.SaveDTProcessLog_system(dealcode.Substring(3, 2), dealcode.Substring(0, 3), dealcode,
                           "该订单申请了后台退款,请注意操作", "系统拉单", "Y", -1);
                        // HBACK and RFUND both record the same current timestamp; RFUND is the one
                        // that stops a repeat on the next scan.
                        OrderManager.Instance.SaveOrderPropertye(dealcode, "HBACK", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        //保存拉单退货
                        OrderManager.Instance.SaveOrderPropertye(dealcode, "RFUND", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                        //发送邮件
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>" + UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "订单申请退款:" + dealcode);
                        body.AppendLine("</br>");
                        body.AppendLine(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "订单号:" + result[i]);
                        body.AppendLine("</br>");
                        body.AppendLine("订单申请退款，请HOLD起订单再操作");
                        body.AppendLine("</br>");
                        body.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "C"), UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "订单申请退款", body.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Lists distinct mall order ids that have refund records created in the window. An empty
        /// stat leaves refund_status blank in the request.
        /// </summary>
        public List<string> GetReturnOrderHeadList(DateTime endtime, int days = 30, string stat = "")
        {
            List<string> result = new List<string>();
            string param = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><body><create_start_time>" + endtime.AddDays(-1 * days).ToString("yyyy-MM-dd HH:mm:ss") + "</create_start_time>" +
                     "<create_end_time>" + endtime.ToString("yyyy-MM-dd HH:mm:ss") + "</create_end_time>" +
                    "<refund_status>" + stat + "</refund_status>" +
                     "</body>";
            string reXml = string.Empty;
            bool bRet = false;
            for (int i = 0; i < 2 && !bRet; i++)
            {
                {
                    try
                    {
                        bRet = true;
                        reXml = ICBCApi.Instance.apiclick("icbcb2c.refund.query", param);
                    }
                    catch
                    {
                        bRet = false;
                        DateTime delay = DateTime.Now.AddSeconds(5);
                        while (System.DateTime.Now.Ticks < delay.Ticks)
                        {
                            Application.DoEvents();
                        }
                    }
                }
            }
            //如果返回失败继续拉单
            if (reXml.Contains("频率过快"))
            {
                // A rate-limited reply gets one retry after 60 seconds. If the retry is also
                // rate-limited, an empty list is returned instead of an error mail.
                System.Threading.Thread.Sleep(60000);
                reXml = ICBCApi.Instance.apiclick("icbcb2c.refund.query", param);
            }
            if (reXml.Contains("频率过快"))
            {
                return result;
            }
            if (reXml.Length == 0) return result;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            MemoryStream tmpStream = new MemoryStream();
            // Unlike GetOrderHeadList, this parse is not inside a try, so a malformed reply or a
            // missing head element throws to savereturnorder and on to Download.
            reXml = reXml.Replace("encoding=\"UTF-8\"", "encoding=\"GB2312\"");
            tmpStream = new MemoryStream(UTF8Encoding.Default.GetBytes(reXml));
            tmpStream.Position = 0;
            xmlDoc.Load(tmpStream);
            XmlNode xmlRootNode = xmlDoc["response"];

            //检查反回的头的Retcode
            string ret_code = xmlRootNode["head"]["ret_code"].InnerText.Trim();
            //正确返回
            if (ret_code == "0" || ret_code == "00")
            {
                XmlNodeList temp = xmlRootNode.SelectNodes("body");
                // An empty body means no refunds; the check keeps refund_list from being indexed
                // when it is absent.
                if (temp[0].InnerXml != "")
                {
                    XmlNodeList currList = xmlRootNode["body"]["refund_list"].SelectNodes("refund");

                    for (int j = 0; j < currList.Count; j++)
                    {
                        XmlNode TempChildNode = currList[j];
                        string dealcode = TempChildNode["order_id"].InnerText.Trim();
                        if (!result.Contains(dealcode))
                        {
                            result.Add(dealcode);
                        }
                    }
                }
            }
            else //输出API的错误日志
            {
                // Any other return code mails the raw reply and returns the ids collected so far,
                // which is none.
                StringBuilder body = new StringBuilder();
                body.AppendLine("<span>" + UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单退货单头出错:");
                body.AppendLine("</br>");
                body.AppendLine("出错信息:" + reXml);
                body.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID, "C"), UnionMallSync.ICBC.ICBCSetting.UNION_MALL_ID + "拉单出错", body.ToString());
            }
            return result;
        }
    }
}
