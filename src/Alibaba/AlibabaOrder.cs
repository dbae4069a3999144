/*
 * Pulls 1688 orders that are waiting for the seller to ship, turns each into a local Order, and
 * pushes shipments back to 1688. Download calls downloadorder, which gets trade ids from
 * GenOrderList and hands each to DownLoadTradeDetailNew. That method skips ids that already map to
 * a local order, parses the rest through GetOrderAlibaba, then saves the order through
 * MyController and records the trade-to-local id mapping. Completed and ReCompleted call SendGood
 * on the same lazily created OrderController that saving uses.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using Tiger.EShop.Entity.OrderDSTableAdapters;
using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.Alibaba
{
    public partial class AlibabaOrder : Handler, ISyncOrder
    {
        #region ISyncOrder 成员
        /// <summary>
        /// Backing field for MyController: it is created on first access and reused afterwards, so
        /// shipping and saving share one controller instance.
        /// </summary>
        OrderController myController = null;
        public void Download()
        {
            downloadorder();
        }
        /// <summary>
        /// Ships one local order id through MyController.SendGood and logs the outcome; it does not
        /// retry itself.
        /// </summary>
        public void Completed(string OrderID)
        {
            Log("Alibaba发货程序开始:" + OrderID);

            bool bResult = false;
            String strError = String.Empty;

            string RETUN = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string RORDR = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");

            // Either property being non-empty is enough to skip shipping; the log text calls these
            // return or exchange orders.
            if (!String.IsNullOrEmpty(RETUN) || !String.IsNullOrEmpty(RORDR))
            {
                Log("退换货单不执行发货:" + RETUN + RORDR);
            }
            else
            {

                // SendGood reports failure through its return value and fills strError by ref;
                // strError starts empty, so a failure without a message falls into the "R" branch.
                bResult = MyController.SendGood(OrderID, ref strError);

                if (bResult)
                    Log("AlibabaOrder Completed(" + OrderID + ")执行成功!");
                else
                {
                    // Failures whose text says the goods are already shipped are logged with "F";
                    // every other failure is logged with "R".
                    if (strError.Contains("重复发货") || strError.Contains("已经发货"))
                    {
                        Log("Alibaba发货出错(" + OrderID + ") 错误信息：" + strError, "F");
                    }
                    else
                    {
                        Log("Alibaba发货出错并尝试重新发货(" + OrderID + ") 错误信息：" + strError, "R");
                    }
                }

                Log("Alibaba发货程序结束:" + OrderID);
            }
        }

        public void Cancel(string orderid)
        {
            
        }
        #endregion

        /// <summary>
        /// Rescans every 1688 order still in WAIT_SELLER_SEND and calls SendGood again for those
        /// already mapped to a local order that meet the status and express-number test below;
        /// SendGood's result and error text are not checked here.
        /// </summary>
        public void ReCompleted(string order)
        {
            OrderManager.Instance.RemoveAllOrderCache();
            List<String> olist = GenOrderList("WAIT_SELLER_SEND", "");
            Log("开始扫描订单,共:" + olist.Count.ToString());
            int i = 0;
            while (i < olist.Count)
            {
                // Each trade id gets its own try, and i is incremented outside it, so an exception
                // on one id is logged with its index and the scan moves on.
                try
                {
                    Log("第" + i.ToString() + "个," + olist[i]);
                    string orderid = OrderManager.Instance.GetGenedOrderID(AlibabaSetting.UNION_MALL_ID, olist[i]);
                    if (!string.IsNullOrEmpty(orderid))
                    {
                        OrderDS.OrderHeaderDataTable dt2 = OrderManager.Instance.GetDTOrderHeader(orderid);
                        if (dt2.Count > 0)
                        {
                            // A local status of "Y" is required, plus an express number longer
                            // than five characters after trimming; for example " SF123 " trims to
                            // five characters and is not resent.
                            if (dt2[0].Status == "Y" && dt2[0].ExpressNo.Trim().Length > 5)
                            {
                                string strError = string.Empty;
                                MyController.SendGood(orderid, ref strError);
                            }
                        }
                    }
                    else
                    {
                        // Trade ids with no local order are only written to debug output.
                        System.Diagnostics.Debug.Write(olist[i] + "\n");
                    }
                    System.Diagnostics.Debug.Write("进度:" + i.ToString() + "\n" + olist[i] + "\n");
                }
                catch
                {
                    Log(olist[i] + "出错" + i.ToString(),"F");
                }
                i++;
            }
            Log("扫描结束");
        }

        /// <summary>
        /// 先获取填发货信息状态的物流订单号集
        /// </summary>
        public void downloadorder()
        {
            // Because DownLoadTradeDetailNew skips ids that already have a mapping, running this
            // again does not create duplicate local orders.
            List<string> tbordersall = GenOrderList("WAIT_SELLER_SEND", "");
            foreach (string tbid in tbordersall)
            {
                System.Diagnostics.Debug.WriteLine(tbid);
                DownLoadTradeDetailNew(tbid);
            }
        }

        /// <summary>
        /// Pages through trade.order.list.get ten orders at a time, starting at page 1. It collects
        /// distinct order ids in the order first seen and returns what it has gathered when the
        /// loop stops.
        /// </summary>
        private List<string> GenOrderList(string stat = "WAIT_SELLER_SEND", string orderids = "")
        {
            List<string> rl = new List<string>();

            IDictionary<string, string> param = new Dictionary<string, string>();
            
            param.Add("sellerMemberId", AlibabaSetting.MemberID);
            // An empty stat leaves out the status filter and an empty orderids leaves out the id
            // set; a given set is wrapped in brackets, so "1,2" is sent as "[1,2]".
            if (!string.IsNullOrEmpty(stat))
                param.Add("orderStatusEnum", stat);
            if (!string.IsNullOrEmpty(orderids))
                param.Add("orderIdSet", "[" + orderids + "]");

            param.Add("pageSize", "10");
            param.Add("page", "1");

            // Any status other than WAIT_SELLER_SEND, including empty, adds a creation window
            // covering the last 365 days. Removing colons turns an offset such as "+08:00" into
            // "+0800".
            if (stat != "WAIT_SELLER_SEND")
            {
                param.Add("createStartTime", System.DateTime.Now.AddDays(-365).ToString("yyyyMMddHHmmssfffzzz").Replace(":", ""));
                param.Add("createEndTime", System.DateTime.Now.ToString("yyyyMMddHHmmssfffzzz").Replace(":", ""));
            }

            int p = 1;
            // The loop ends only when a page reports count 0 or the response lacks
            // orderListResult; otherwise the page number advances.
            while (true)
            {
                param["page"] = p.ToString();
                string rtnjo = AlibabaAPI.Instance.apiclick("param2/2/cn.alibaba.open/trade.order.list.get", param);
                JObject jo = JObject.Parse(rtnjo);
                if (jo["orderListResult"] != null)
                {
                    Int32 count = Int32.Parse(jo["orderListResult"]["count"].ToString());
                    if (count == 0)
                    {
                        break;
                    }
                    JArray jar = JArray.Parse(jo["orderListResult"]["modelList"].ToString());

                    foreach (JObject j in jar)
                    {
                        string tid = j["id"].ToString();
                        // Ids repeated across pages are added once.
                        if (!rl.Contains(tid))
                            rl.Add(tid);
                    }
                }
                else
                {
                    // The error mail is an HTML fragment holding the raw API response, the current
                    // user name and the machine name. The three role lookups supply the address
                    // arguments of SendMail, and the ids collected before the error are still
                    // returned.
                    StringBuilder m = new StringBuilder();
                    m.AppendLine("<span>1688 运行拉单方法时出错:");
                    m.AppendLine("</br>");
                    m.AppendLine("错误信息: " + rtnjo);
                    m.AppendLine("</br>");
                    m.AppendLine("操作人:" + Environment.UserName);
                    m.AppendLine("</br>");
                    m.AppendLine("操作机号:" + Environment.MachineName);
                    m.AppendLine("</br>");
                    m.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(
                                                Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"),
                                                       Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T" ),
                                                          Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"),
                                                                "1688 运行GenOrderList方法时出错 " + Tools.Instance.AppName(),
                                                                        m.ToString());
                    break;
                }
                p++;
            }
            return rl;
        }

        /// <summary>
        /// Lazily creates the shared OrderController on first use.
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
        /// Returns immediately when the trade id already has a local order. Otherwise it saves the
        /// order only if GetOrderAlibaba returned one with no genOrderError and at least one item.
        /// </summary>
        public void DownLoadTradeDetailNew(string tradeid)
        {
            string orderid = OrderManager.Instance.GetGenedOrderID(AlibabaSetting.UNION_MALL_ID, tradeid);

            if (!String.IsNullOrEmpty(orderid))
            {
                return;
            }

            Order o = GetOrderAlibaba(tradeid);

            System.Diagnostics.Debug.Write("\n下载订单详情:" + tradeid);
            if (o != null && string.IsNullOrEmpty(o.genOrderError) && o.item_list.Count > 0)
            {
                // isJidan is 1 only for WAIT_SELLER_SEND orders. Other orders get the WAITP
                // property set to "Y", and their mapping is stored with "D" and 2 instead of "Y"
                // and 1.
                int isJidan = 0;
                if (o.MallOrderStatus == "WAIT_SELLER_SEND")
                {
                    isJidan = 1;
                }
                // The same new id is used for SaveOrder and for the mapping. The mapping is
                // written after the order is saved, and a later call then finds it through
                // GetGenedOrderID.
                string orgid = OrderManager.Instance.GenNewUnionMallOrderID();
                processMsg = "1688拉单开始:" + orgid + ":" + o.deal_code;
                Log(processMsg);
                if (isJidan == 0)
                {
                    OrderManager.Instance.SaveOrderPropertye(orgid, "WAITP", "Y");
                }
                MyController.SaveOrder(o, orgid, AlibabaSetting.UNION_MALL_ID);

                UMOrderBLL.Instance.SaveTradeIDToEshopID(AlibabaSetting.UNION_MALL_ID, o.deal_code, orgid, (isJidan == 1) ? "Y" : "D", (isJidan == 1) ? 1 : 2);
                processMsg = "1688拉单完成:" + orgid + ":" + o.deal_code;
                Log(processMsg);
                System.Diagnostics.Debug.Write("完成一次拉单:" + orgid);
            }
            else
            {
                // A null order is not logged here; an amount mismatch has already been mailed from
                // GetOrderAlibaba.
                if (o != null)
                {
                    Log("1688调用API失败错误信息：" + o.deal_code + ":" + o.genOrderError, "F");
                }
            }
        }

        /// <summary>
        /// Requests the logistics company list with serviceType "ZX".
        /// </summary>
        public void GetExpressCompany()
        {
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("serviceType", "ZX");
            string rtnjo = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/e56.logistics.companies.get", param);
        }
        /// <summary>
        /// Fetches the order detail with entries, invoice and memo data and maps it onto an Order.
        /// It returns null when orderModel is absent or the amounts do not reconcile, and every
        /// money field is divided by 100.
        /// </summary>
        private Order GetOrderAlibaba(string tid)
        {

            Order o = new Order();
          
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("id", tid);
            param.Add("needOrderEntries", "true");
            param.Add("needInvoiceInfo", "true");
            param.Add("needOrderMemoList", "true");

            string rtnjo = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/trade.order.detail.get",param);

            JObject jo = JObject.Parse(rtnjo);
            if (jo["orderModel"] == null)
                return null;
            JObject jo3 = (JObject)jo["orderModel"];

            // Optional fields fall back to an empty string. status, gmtCreate, sumPayment,
            // tradeType, carriage and orderEntries are read without a null check. Single quotes in
            // the buyer name and remark are replaced by spaces.
            o.buyer_uin = (jo3["buyerAlipayId"] == null) ? string.Empty : jo3["buyerAlipayId"].ToString().Trim();
            o.buyer_name = (jo3["buyerLoginId"] == null) ? string.Empty : jo3["buyerLoginId"].ToString().Trim();
            o.buyer_name = o.buyer_name.Replace("'", " ");
            o.Remark = (jo3["buyerFeedback"] == null) ? string.Empty : jo3["buyerFeedback"].ToString().Trim();
            o.Remark = o.Remark.Replace("'", " ");
            o.MallOrderStatus = jo3["status"].ToString();
            o.deal_code = tid;
            string ordertime = jo3["gmtCreate"].ToString();
            string paytime = (jo3["gmtPayment"] == null) ? string.Empty : jo3["gmtPayment"].ToString().Trim();

            // The first 14 characters are read as yyyyMMddHHmmss and rewritten as "yyyy-MM-dd
            // HH:mm:ss"; a shorter value makes Substring throw.
            ordertime = ordertime.Substring(0, 4) + "-" + ordertime.Substring(4, 2) + "-" + ordertime.Substring(6, 2) + " " + ordertime.Substring(8, 2) + ":" + ordertime.Substring(10, 2) + ":" + ordertime.Substring(12, 2);
            if (string.IsNullOrEmpty(paytime.Trim()))
                paytime = "1980-01-01 00:00:00";//可能为货到付款
            else
                paytime = paytime.Substring(0, 4) + "-" + paytime.Substring(4, 2) + "-" + paytime.Substring(6, 2) + " " + paytime.Substring(8, 2) + ":" + paytime.Substring(10, 2) + ":" + paytime.Substring(12, 2);

            o.create_time = ordertime;
            o.pay_time = paytime;
            // The payment description is set to Alipay only when buyerAlipayId is present.
            o.dealPayTypeDesc = (jo3["buyerAlipayId"] == null) ? string.Empty : "支付宝支付";

            String Battribute = (jo3["toArea"] == null) ? string.Empty : jo3["toArea"].ToString().Trim();

            // toArea is split on single spaces. When it is empty, province, city, district and
            // address keep their defaults; otherwise district is set to empty.
            if (!String.IsNullOrEmpty(Battribute))
            {
                string[] ss = Battribute.Split(' ');
                string a = "";
                string b = "";
                string c = "";
                // With three or more parts, the first is the province, the second the city, and
                // the rest are joined into the address with a trailing space each, so "A B C D"
                // gives address "C D ".
                if (ss.Length > 2)
                {
                    for (int i = 0; i < ss.Length; i++)
                    {
                        if (i == 0)
                            a = ss[i];
                        else if (i == 1)
                            b = ss[i];
                        else
                            c = c + ss[i] + " ";
                    }
                }

                else if (ss.Length == 2)
                {
                    // With two parts, the city is the second part up to and including its first
                    // "市", or else its first "自治州"; "X Y市Z路" gives city "Y市" and address "Y市Z路".
                    // If neither marker is present, the city stays empty.
                    a = ss[0];
                    c = ss[1];
                    try
                    {
                        if (c.Contains("市"))
                        {
                            b = c.Substring(0, c.IndexOf("市") + 1);
                        }
                        else if (c.Contains("自治州"))
                        {
                            b = c.Substring(0, c.IndexOf("自治州") + 3);
                        }
                    }
                    catch
                    {
                    }
                }
                else
                    c = Battribute;

                o.province = a;
                o.city = b;
                o.district = "";
                o.receive_addr = c;
            }
            o.receive_name = (jo3["toFullName"] == null) ? string.Empty : jo3["toFullName"].ToString().Trim();
            o.receive_mobile = (jo3["toMobile"] == null) ? string.Empty : jo3["toMobile"].ToString().Trim();
            o.receive_postcode = (jo3["toPost"] == null) ? string.Empty : jo3["toPost"].ToString().Trim();
            o.receive_tel = (jo3["toPhone"] == null) ? string.Empty : jo3["toPhone"].ToString().Trim();

            // Amounts are stored as cents, so sumPayment 4500 becomes 45.00.
            o.totalCash = Decimal.Parse(jo3["sumPayment"].ToString()) / 100;

            // Step-payment orders are flagged, with StepPaycash set to 0.
            if (jo3["tradeType"].ToString().Trim().ToUpper() == "STEPPAY")
            {//分阶段付款
                o.StepPaycash = 0;
                o.IsStepPay=true;
            }
            o.freight = Decimal.Parse(jo3["carriage"].ToString()) / 100;
            
            List<OrderItem> orderitems = new List<OrderItem>();

            Decimal price = 0;
            JArray jar = JArray.Parse(jo3["orderEntries"].ToString());
            foreach (JObject j in jar)
            {
                // The unit price starts from priceAfterPromotion. When the discounted line total
                // is positive it is replaced by total divided by quantity, so 10000 cents over 3
                // units gives 33.333…, which is stored unrounded as item_RetailPrice. A quantity
                // of 0 with a positive total throws DivideByZeroException.
                Decimal onePrice = Decimal.Parse(j["priceAfterPromotion"].ToString()) / 100;
                Decimal skunCash = Decimal.Parse(j["actualPaidFee"].ToString()) / 100;
                Decimal totalPrice = Decimal.Parse(j["amountWithDiscountAndPromotion"].ToString())/100;
                int oCount = int.Parse(j["quantity"].ToString());
                if (totalPrice > 0)
                    onePrice = totalPrice / decimal.Parse(oCount.ToString());

                // The specId is looked up against the site mapping, with two further lookups and a
                // GetSkuns refresh for each mall id tied to productNumber while the result differs
                // from skuProductNumber. If it still differs, skuProductNumber is used, so in
                // every branch BarCode ends equal to skun.
                string specid = j["specId"].ToString();
                string skun = j["skuProductNumber"].ToString();
                string BarCode = UMOrderBLL.Instance.GetSkunBySite(specid, AlibabaSetting.UNION_MALL_ID);
                if (skun != BarCode)
                {//用商品ID去替换款号
                    string pid = j["productNumber"].ToString();
                      BarCode = UMOrderBLL.Instance.GetSkunBySite(specid, AlibabaSetting.UNION_MALL_ID);
                     if (skun != BarCode)
                     {
                         List<string> lmids = UMProductBLL.Instance.GetTBMallids(AlibabaSetting.UNION_MALL_ID, pid);
                         foreach (string z in lmids)
                         {
                             AlibabaProduct ta = new AlibabaProduct();
                             ta.GetSkuns(z);
                         }
                     }
                     BarCode = UMOrderBLL.Instance.GetSkunBySite(specid, AlibabaSetting.UNION_MALL_ID);
                     if (skun != BarCode)
                     {
                         BarCode = skun;
                     }
                }

                price = price + Math.Round(onePrice * oCount, 2);
                OrderItem oi = new OrderItem();
                oi.skun = BarCode;
                oi.item_RetailPrice = onePrice;
                oi.item_Count = oCount;
                orderitems.Add(oi);
            }

            // The items are attached before the amount check, but on a mismatch the whole order is
            // discarded.
            o.item_list = orderitems;

            // Strict equality check: totalCash must equal freight plus the rounded line sum, e.g.
            // 1500 + 3000 cents gives 15.00 + 30.00 = 45.00. Each line is rounded to cents, so a
            // per-unit price that does not divide evenly still adds up; when the sums differ, the
            // order is mailed about and skipped rather than saved.
            if (o.totalCash != o.freight + price)
            {
                Tiger.Common.SystemFunction.SendMail(
                                                Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"),
                                                       Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T" ),
                                                          Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"),
                                                                "1688提取订单出错 ",
                                                                        tid + " 金额不对,请尽快检查程序,该订单暂不拉单" );
                return null;
            }

            return o;
        }
        /// <summary>
        /// Holds the most recent start or finish message from DownLoadTradeDetailNew, the only
        /// place it is written.
        /// </summary>
        private string processMsg = "";
    }
}
