/*
 * Pulls orders from a remote SOAP order service and writes them into the local order system. It
 * also pushes shipment confirmations back and records invoice, return-form and shipping-status
 * data. Download runs SaveOrders before CanclOrders. New orders from the last day are imported one
 * by one through DownLoadTradeDetail. Canceled orders from the last three days are then cancelled
 * locally, with a one-time mail per order. Each service proxy is created lazily with the same
 * credential header. Every encrypted field in a response goes through Tools.DesDecode with the
 * shared Key and IV, and request arguments go through Tools.Encode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.EShop.BusinessLogic;
using Tiger.Common;
using System.Xml;
using UnionMallSync.VjiaGetOrder;
using System.Xml.XPath;
using System.Windows.Forms;
using UnionMallSync.VjiaStockout;
using UnionMallSync.VJIAReturnMakeBill;
using System.Data.SqlClient;
using UnionMallBll;

namespace UnionMallSync.VANCL
{    
    public class VANCLSOPOrder : Handler,ISyncOrder
    {
        /// <summary>
        /// Holds the message from the last AddUnionMallOrder1 call or the last caught import
        /// exception, so the error log can report why an order failed.
        /// </summary>
        private string processMsg = string.Empty;
        private UnionMallSync.VjiaGetOrder.MySoapHeader _myheader = null;
        private UnionMallSync.VjiaGetOrder.GetOrderService _orService = null;
        //===========发货==============
        private UnionMallSync.VjiaSendGoods.MySoapHeader _sendgoodheader = null;
        private UnionMallSync.VjiaSendGoods.SupplierSendGoodsConfirm _sendgood = null;

        //=========库存========================
        private UnionMallSync.VjiaStockout.MySoapHeader _stockoutheader = null;
        private UnionMallSync.VjiaStockout.StockoutAndDistribution _stockout = null;

        //========发票========================
        private UnionMallSync.vjiainvoinfo.MySoapHeader _Invoiceheader = null;
        private UnionMallSync.vjiainvoinfo.GetInvoiceInfoService _Invoice = null;

        //========退货单========================
        private UnionMallSync.VjiaReturnOrder.MySoapHeader _returnorderhead = null;
        private UnionMallSync.VjiaReturnOrder.GetReTurnFormInfoService _returnordersev = null;

        //========退货接口(生成出退单及回收单)========================
        private UnionMallSync.VJIAReturnMakeBill.MySoapHeader _MakeBillHead = null;
        private UnionMallSync.VJIAReturnMakeBill.ReturnMakeBillService _ReturnBillsev = null;

        private OrderController myController;



        /// <summary>
        /// Imports first and cancels second, so an order that was created and canceled within the
        /// window is first added and then found by GetGenedOrderID in the cancel pass.
        /// </summary>
        public void Download()
        {
            SaveOrders();
            CanclOrders();
           
        }

        /// <summary>
        /// 保存订单
        /// </summary>
        public void SaveOrder()
        {
        }

        /// <summary>
        /// Reports the shipment of the given local order to the remote service through
        /// SendGoodsConfirm.
        /// </summary>
        public void Completed(string OrderID)
        {
            SendGoodsConfirm(OrderID);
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

        public void GotAPayment(string OrderID)
        {
        }

        public void VerifyOrder(string OrderID)
        {
        }

        /// <summary>
        /// Creates the order-query proxy on first use and attaches a header carrying the configured
        /// user name and password; later calls reuse the same proxy and header.
        /// </summary>
        private UnionMallSync.VjiaGetOrder.GetOrderService OS
        {
            get
            {
                if (_orService == null)
                {
                    _myheader = new UnionMallSync.VjiaGetOrder.MySoapHeader();
                    _orService = new UnionMallSync.VjiaGetOrder.GetOrderService();
                    _myheader.Uname = VANCLSOPSetting.HeadUname;
                    _myheader.Password = VANCLSOPSetting.HeadPassword;
                    _orService.MySoapHeaderValue = _myheader;
                }
                return _orService;
            }

        }
        /// <summary>
        /// Lazily builds the shipment-confirmation proxy with the same credentials as OS.
        /// </summary>
        private UnionMallSync.VjiaSendGoods.SupplierSendGoodsConfirm SGS
        {
            get
            {
                if (_sendgood == null)
                {
                    _sendgoodheader = new UnionMallSync.VjiaSendGoods.MySoapHeader();
                    _sendgood = new UnionMallSync.VjiaSendGoods.SupplierSendGoodsConfirm();
                    _sendgoodheader.Uname = VANCLSOPSetting.HeadUname;
                    _sendgoodheader.Password = VANCLSOPSetting.HeadPassword;
                    _sendgood.MySoapHeaderValue = _sendgoodheader;
                }
                return _sendgood;
            }

        }

        /// <summary>
        /// Lazily builds the stockout proxy with the shared credential header.
        /// </summary>
        private UnionMallSync.VjiaStockout.StockoutAndDistribution Stockout
        {
            get
            {
                if (_stockout == null)
                {
                    _stockoutheader = new UnionMallSync.VjiaStockout.MySoapHeader();
                    _stockout = new UnionMallSync.VjiaStockout.StockoutAndDistribution();
                    _stockoutheader.Uname = VANCLSOPSetting.HeadUname;
                    _stockoutheader.Password = VANCLSOPSetting.HeadPassword;
                    _stockout.MySoapHeaderValue = _stockoutheader;
                }
                return _stockout;
            }

        }

        /// <summary>
        /// Lazily builds the invoice-info proxy that GetInvoiceDesc calls.
        /// </summary>
        private UnionMallSync.vjiainvoinfo.GetInvoiceInfoService Invoice
        {
            get
            {
                if (_Invoice == null)
                {
                    _Invoiceheader = new UnionMallSync.vjiainvoinfo.MySoapHeader();
                    _Invoice = new UnionMallSync.vjiainvoinfo.GetInvoiceInfoService();
                    _Invoiceheader.Uname = VANCLSOPSetting.HeadUname;
                    _Invoiceheader.Password = VANCLSOPSetting.HeadPassword;
                    _Invoice.MySoapHeaderValue = _Invoiceheader;
                }
                return _Invoice;
            }

        }

        /// <summary>
        /// Lazily builds the return-form proxy that GetReturnOrder calls.
        /// </summary>
        private UnionMallSync.VjiaReturnOrder.GetReTurnFormInfoService returnordersev
        {
            get
            {
                if (_returnordersev == null)
                {
                    _returnorderhead = new UnionMallSync.VjiaReturnOrder.MySoapHeader();
                    _returnordersev = new UnionMallSync.VjiaReturnOrder.GetReTurnFormInfoService();
                    _returnorderhead.Uname = VANCLSOPSetting.HeadUname;
                    _returnorderhead.Password = VANCLSOPSetting.HeadPassword;
                    _returnordersev.MySoapHeaderValue = _returnorderhead;
                }
                return _returnordersev;
            }
        }

        /// <summary>
        /// Lazily builds the return-bill proxy; here the service object is created before its
        /// header, which is then attached.
        /// </summary>
        private UnionMallSync.VJIAReturnMakeBill.ReturnMakeBillService Returnsev
        {
            get
            {
                if (_ReturnBillsev == null)
                {
                    _ReturnBillsev = new UnionMallSync.VJIAReturnMakeBill.ReturnMakeBillService();
                    _MakeBillHead = new UnionMallSync.VJIAReturnMakeBill.MySoapHeader();
                    _MakeBillHead.Uname = VANCLSOPSetting.HeadUname;
                    _MakeBillHead.Password = VANCLSOPSetting.HeadPassword;
                    _ReturnBillsev.MySoapHeaderValue = _MakeBillHead;
                }
                return _ReturnBillsev;
            }
        }



        /// <summary>
        /// Creates the OrderController on first access; SendGoodsConfirm relies on this getter
        /// running before it reads the myController field directly.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (myController == null) myController = new OrderController();
                return myController;
            }
        }
        #region Private Method
        /// <summary>
        /// Only deal_code is filled on each listed order, so DownLoadTradeDetail fetches the full
        /// detail again by that code.
        /// </summary>
        private void SaveOrders()
        {
            List<UnionMallSync.VANCL.Order> t = GetOrders("NEW", -1);
            foreach (Order o in t)
            {
                DownLoadTradeDetail(o.deal_code);


            }
        }

        /// <summary>
        /// Looks back three days for canceled orders, which is a wider window than the one-day
        /// window used for new orders.
        /// </summary>
        private void CanclOrders()
        {
            List<Order> t = GetOrders("CANCELED", -3);
            foreach (Order order in t)
            {
                // Maps the remote deal code to the locally generated order ID; orders never
                // imported give an empty result and are skipped.
                string genorder = OrderManager.Instance.GetGenedOrderID(VANCLSOPSetting.UNION_MALL_ID, order.deal_code);
                if (!string.IsNullOrEmpty(genorder))
                {
                    // The local cancel runs on every pass for a matched order, even when it was
                    // handled on an earlier run; only the property write and the mail below are
                    // limited to the first time.
                    string strReturn = UMOrderBLL.Instance.OrderCancel(genorder);
                    string have = UMOrderBLL.Instance.GetOrderProperty(genorder, "CANCL");
                    // The CANCL property marks an order whose cancellation was already recorded,
                    // so the mail goes out at most once per order.
                    if (string.IsNullOrEmpty(have))
                    {
                        // The marker is saved before the cancel result is checked, so a later run
                        // neither mails nor records again, whatever OrderCancel returned this
                        // time.
                        OrderManager.Instance.SaveOrderPropertye(genorder, "CANCL", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

                        // A "Y" from OrderCancel triggers the mail; its HTML body names both order
                        // IDs and says the parcel has already shipped and must be recalled at
                        // once.
                        if (strReturn == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>" + VANCLSOPSetting.UNION_MALL_ID + "订单取消:" + genorder);
                            sb.AppendLine("</br>");
                            sb.AppendLine(VANCLSOPSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单已发货，请马上撤件");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            // Sender and recipient lists come from Tools.GetEmailRole for this
                            // mall ID with the role codes F, T and C.
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "C"), VANCLSOPSetting.UNION_MALL_ID + "订单取消", sb.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pages through the order list for the given status between now plus begin days and now,
        /// decoding only each order's ID. For example, begin = -3 at 10:00 today gives a window
        /// from 10:00 three days ago to now.
        /// </summary>
        private List<Order> GetOrders(string status, int begin = -1)
        {
            List<Order> t = new List<Order>();
            int currentpage = 1;
            string starttime, endtime;
            XmlNode root;
            DateTime time = DateTime.Now;
            time = time.AddDays(begin);
            starttime = time.ToString("yyyy-MM-dd HH:mm:ss");
            time = DateTime.Now;
            endtime = time.ToString("yyyy-MM-dd HH:mm:ss");
            // Page 1 is read first; a non-"0" resultcode on it returns an empty list without
            // reading further pages.
            root = GetOrdersHead(currentpage, starttime, endtime, status);
            if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
            {
                var orderlist = root.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order").Count;
                // Keeps requesting the next page until a page comes back with no order nodes or
                // with a non-"0" resultcode. With 45 matching orders and 20 per page, pages 1 to 3
                // yield 20, 20 and 5 orders, and page 4 ends the loop.
                while (orderlist > 0)
                {
                    foreach (XmlNode x in root.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order"))
                    {
                        Order order = new Order();
                        order.deal_code = Tools.Instance.DesDecode(x.SelectSingleNode("orderid").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                        string orderwhid = Tools.Instance.DesDecode(x.SelectSingleNode("orderstatusname").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                        t.Add(order);
                    }
                    // The page number advances after the current page is consumed, and the next
                    // page is fetched with the same time window and status.
                    currentpage++;
                    root = GetOrdersHead(currentpage, starttime, endtime, status);
                    if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                    {
                        orderlist = root.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order").Count;

                    }
                    else
                    {

                        // A failed page ends paging but keeps the orders already collected.
                        orderlist = 0;
                    }
                }

            }
            return t;

        }

        /// <summary>
        /// 默认查询所有订单，否则按查询条件
        /// </summary>
        private XmlNode GetOrdersHead(int page, string startime, string endtime, string stat, string ordercode = "", string name = "", string phone = "")
        {
            // The page size of 20 sent here is the size the paging loop in GetOrders steps
            // through.
            string pagenum = "20";
            string timeisorder = "0";
            // The optional order code, name and phone filters are encrypted even when empty, and
            // they are passed in that order after the status.
            string p_result = OS.GetOrderByTime(VANCLSOPSetting.SupplierId, page.ToString(), pagenum, startime, endtime, timeisorder, stat, Tools.Instance.Encode(ordercode, VANCLSOPSetting.Key, VANCLSOPSetting.IV), Tools.Instance.Encode(name, VANCLSOPSetting.Key, VANCLSOPSetting.IV), Tools.Instance.Encode(phone, VANCLSOPSetting.Key, VANCLSOPSetting.IV));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(p_result);
            // Selecting the node by the document element's own name returns the document element
            // itself, whatever the service names its root.
            string name_sp = doc.DocumentElement.Name;
            XmlNode root = doc.SelectSingleNode(name_sp);
            return root;
        }

        /// <summary>
        /// Fetches the detail response for one order code, encrypted with the shared Key and IV,
        /// and returns its root element.
        /// </summary>
        private XmlNode GetOrderDeatailXmlRoot(string orderCode)
        {
            string p_result = OS.GetFormCodeInfo(VANCLSOPSetting.SupplierId, Tools.Instance.Encode(orderCode, VANCLSOPSetting.Key, VANCLSOPSetting.IV));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(p_result);
            string name_sp = doc.DocumentElement.Name;
            XmlNode root = doc.SelectSingleNode(name_sp);
            return root;
        }

        /// <summary>
        /// Fills the passed order from the remote detail; when resultcode is not "0", the order
        /// keeps only its deal_code and item_list stays as it was.
        /// </summary>
        private void GetOrderDetail(ref Order order)
        {
            XmlNode root = GetOrderDeatailXmlRoot(order.deal_code);
            // Every field below is decrypted from the detail node; a missing node or a non-numeric
            // price throws, and DownLoadTradeDetail's catch handles that throw.
            if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
            {
                root = root.SelectSingleNode("resultdetail").SelectSingleNode("order");
                order.buyer_name = Tools.Instance.DesDecode(root.SelectSingleNode("username").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                order.freight = decimal.Parse(Tools.Instance.DesDecode(root.SelectSingleNode("transferprice").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV));//快递费用
                order.totalCash = decimal.Parse(Tools.Instance.DesDecode(root.SelectSingleNode("totalprice").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV));

                // The stored total includes freight. For example, totalprice 199 and transferprice
                // 10 give totalCash 209, while CodPrice keeps the unpaid amount as sent.
                order.totalCash += order.freight;


                order.CodPrice = decimal.Parse(Tools.Instance.DesDecode(root.SelectSingleNode("unpaidprice").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV));//应收金额
                order.create_time = Tools.Instance.DesDecode(root.SelectSingleNode("orderdistributetime").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//下单时间
                // The pay time is read from the same distribution-time node as the create time, so
                // both fields hold the same value.
                order.pay_time = Tools.Instance.DesDecode(root.SelectSingleNode("orderdistributetime").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//付款时间
                order.buyerRemark = Tools.Instance.DesDecode(root.SelectSingleNode("comment").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//客户备注
                string paytype = Tools.Instance.DesDecode(root.SelectSingleNode("paymenttype").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//付款方式
                // Any payment type text that does not contain the online-payment phrase is
                // recorded as cash on delivery.
                if (paytype.Contains("在线支付"))
                {
                    order.Remark = "支付方式：在线支付";
                }
                else
                {
                    order.Remark = "支付方式：货到付款";
                }

                order.dealPayTypeDesc = VANCLSOPSetting.PayTypeDesc;
                order.receive_mobile = Tools.Instance.DesDecode(root.SelectSingleNode("userphone").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//收货人手机号
                order.receive_name = Tools.Instance.DesDecode(root.SelectSingleNode("username").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//收货姓名
                order.receive_tel = Tools.Instance.DesDecode(root.SelectSingleNode("usertel").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//收货人电话
                order.receive_postcode = Tools.Instance.DesDecode(root.SelectSingleNode("postalcode").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//收货人邮政编码

                var _address = Tools.Instance.DesDecode(root.SelectSingleNode("address").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//详细地址
                order.receive_addr = _address;

                var _addressid = Tools.Instance.DesDecode(root.SelectSingleNode("areaid").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//地址编码
                // The area ID is first looked up locally; a hit returns "province|city|district",
                // and its three parts are used as they are.
                string _addressResult = Tools.Instance.getbuyqqorderaddress(_addressid);
                if (!string.IsNullOrEmpty(_addressResult))
                {
                    var addressArr = _addressResult.Split('|');
                    order.province = addressArr[0];
                    order.city = addressArr[1];
                    order.district = addressArr[2];
                }
                else
                {
                    // Without a lookup hit, the address is split on full-width closing
                    // parentheses, and each region is the text before the full-width opening
                    // parenthesis. For example, "P（1）C（2）D（3）street" gives P, C and D. When the
                    // third part has no parenthesis, or one at index 0, the district is left
                    // empty.
                    var addressArr = _address.Split('）');
                    order.province = addressArr[0].Substring(0, addressArr[0].IndexOf("（"));
                    order.city = addressArr[1].Substring(0, addressArr[1].IndexOf("（"));
                    if (addressArr[2].IndexOf("（") > 0)
                        order.district = addressArr[2].Substring(0, addressArr[2].IndexOf("（"));
                    else
                        order.district = "";

                }

                // buyer_uin is built from the receiver's mobile when there is one, and is
                // otherwise a fixed value shared by all orders without a mobile.
                if (!string.IsNullOrEmpty(order.receive_mobile))
                {
                    order.buyer_uin = order.receive_mobile + "@selbevo.com";
                }
                else
                {
                    order.buyer_uin = "VANCL@selbevo.com.cn";
                }

                // needinvoice is compared case-insensitively with TRUE; only then is the invoice
                // description from the invoice service appended.
                order.invoice_info = Tools.Instance.DesDecode(root.SelectSingleNode("needinvoice").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV).ToUpper() == "TRUE" ? "需要开具发票" : "不需要开具发票";//是否需要发票
                // The test looks for the longer negative phrase because the positive phrase is
                // contained within it.
                if (!order.invoice_info.Contains("不需要开具发票"))
                    order.invoice_info += " " + GetInvoiceDesc(order.deal_code);

                //获取商品明细
                foreach (XmlNode x in root.SelectNodes("orderdetail"))
                {
                    OrderItem intem = new OrderItem();
                    intem.item_code = Tools.Instance.DesDecode(x.SelectSingleNode("sku").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                    var _skun = Tools.Instance.DesDecode(x.SelectSingleNode("barcode").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                    // Only 12-character barcodes are converted through ChangeBarcodeSkun; barcodes
                    // of any other length are stored as the SKU unchanged.
                    if (_skun.Length == 12)
                    {
                        _skun = Tools.Instance.ChangeBarcodeSkun(_skun);
                    }
                    intem.skun = _skun;
                    intem.item_Count = Convert.ToInt32(Tools.Instance.DesDecode(x.SelectSingleNode("qty").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV));
                    // Items carry no adjusted price; only the retail unit price from the service
                    // is set.
                    intem.item_AdjustPrice = default(decimal);
                    intem.item_RetailPrice = decimal.Parse(Tools.Instance.DesDecode(x.SelectSingleNode("price").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV));
                    intem.item_DetailLink = "";
                    intem.item_name = Tools.Instance.DesDecode(x.SelectSingleNode("productname").InnerText.Trim(), VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                    order.item_list.Add(intem);

                }


            }
        }

        /// <summary>
        /// Imports one remote order by code. Any exception from fetching, parsing or saving is
        /// caught and logged with ErrorOrderStat, so a bad order does not stop the SaveOrders loop.
        /// </summary>
        public void DownLoadTradeDetail(string tradeid)
        {
            Order _trade = new Order();
            _trade.deal_code = tradeid;
            try
            {
                // The detail is fetched before the existence check, so an order that was already
                // imported still costs one detail call and possibly one invoice call.
                GetOrderDetail(ref _trade);
                // Orders already stored for this mall ID are only logged as already processed and
                // are not imported again.
                if (!OrderManager.Instance.IsExists(VANCLSOPSetting.UNION_MALL_ID, tradeid))
                {
                    //实物发票方式：63 不需要
                    int dealsendtypeid = VANCLSOPSetting.DealSendTypeId;//默认物理发票
                    // An order needing no invoice is saved with dealsendtypeid 63 instead of the
                    // configured default.
                    if (_trade.invoice_info.Contains("不需要开具发票"))
                    {
                        dealsendtypeid = 63;
                    }
                    // A non-null result from AddUnionMallOrder1 means the order was saved; on
                    // null, the reason comes back in processMsg and is logged.
                    if (OrderManager.Instance.AddUnionMallOrder1(_trade, VANCLSOPSetting.UNION_MALL_ID, VANCLSOPSetting.UNION_MALL_PATH, VANCLSOPSetting.BillTemplet, out processMsg, VANCLSOPSetting.WareHouse, 1, VANCLSOPSetting.VANCLONLYSKUNO, VANCLSOPSetting.UNION_MALL_CHANNEL, VANCLSOPSetting.POST_SHOP, VANCLSOPSetting.UNION_MALL_ID_SALE, dealsendtypeid) != null)
                    {
                        if (dealsendtypeid == 63)
                        {
                            string p_result = "";
                            try
                            {
                                StringBuilder sb = new StringBuilder(string.Join(",", "", tradeid, VANCLSOPSetting.ProcessFinishStat, "已处理", "", "", System.DateTime.Now));
                                // Orders saved with dealsendtypeid 63 are also recorded through
                                // the vjia_savecloseorder procedure with ProcessFinishStat. Each
                                // quoted value is escaped first, and the procedure's first cell
                                // becomes the processing status.
                                p_result = Tiger.Common.DBClient.GetDBData("vjia_savecloseorder '" + EscapeSql(VANCLSOPSetting.UNION_MALL_ID) + "','" + EscapeSql(tradeid) + "',N'" + EscapeSql(VANCLSOPSetting.ProcessFinishStat) + "',N'已处理','','','" + System.DateTime.Now + "'").Tables[0].Rows[0][0].ToString();
                            }
                            catch (Exception ex)
                            {
                                LogText.Instance.TraceError(ex.Message);
                            }
                            // The time stamp and status are set even when the procedure call
                            // threw; p_result then stays empty.
                            _trade.cSJS = DateTime.Now.ToString("yy-MM-dd hh:mm:ss");
                            _trade.cChuLiStatus = p_result;//处理状态
                            LogText.Instance.TraceInfo(p_result);
                        }



                    }
                    else
                        LogText.Instance.TraceError(processMsg);

                }
                else
                    LogText.Instance.TraceInfo(tradeid + "已处理");
            }
            catch (Exception ex)
            {
                // Keeps the exception message in the shared field so the last failure remains
                // readable after the call.
                processMsg = ex.Message;
                LogText.Instance.TraceError(string.Join(",", tradeid, VANCLSOPSetting.ErrorOrderStat, processMsg));

            }
        }


        /// <summary>
        /// Sends the remote order ID (encrypted), the carrier name and the tracking number for a
        /// local order, and logs the raw response as success or as failure.
        /// </summary>
        private void SendGoodsConfirm(string orderid)
        {
            // Going through MyController here creates the controller before the next two lines
            // read the myController field directly.
            string out_dispatch_id = Tools.Instance.Encode(MyController.GetUnionMallOrderID(orderid), VANCLSOPSetting.Key, VANCLSOPSetting.IV);//订单ID
            string dispatch_co = myController.GetShipCompanyName(orderid, VANCLSOPSetting.UNION_MALL_ID);//物流公司名称
            string dispatch_order = myController.GetExpressNo(orderid);//物流单号
            string result = SGS.SendGoodsConfirm(VANCLSOPSetting.SupplierId, out_dispatch_id, dispatch_co, dispatch_order);
            XmlNode root = Tools.Instance.GetXmlRoot(result);
            // A resultcode of "0" is logged as a normal entry; any other code is logged with the
            // "F" flag.
            if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
            {
                Log(result);
            }
            else
            {
                Log(result, "F");
            }
        }

        /// <summary>
        /// 获取发票详细信息
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public string GetInvoiceDesc(string orderid)
        {
            // The result text stays empty unless the service answers with resultcode "0"; parse
            // errors are logged and still return whatever text was built so far.
            string msg = "";
            string result = Invoice.GetInvoiceInfo(VANCLSOPSetting.SupplierId, Tools.Instance.Encode(orderid, VANCLSOPSetting.Key, VANCLSOPSetting.IV));
            try
            {
                XmlNode root = Tools.Instance.GetXmlRoot(result);
                if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                {
                    // Each resultdetail contributes its invoice title on one line, then one line
                    // per invoicedetail with name, quantity and unit, unit price and amount.
                    // Unlike order fields, these values are used without decryption.
                    for (int i = 0; i < root.SelectNodes("resultdetail").Count; i++)
                    {
                        XmlNode xx = root.SelectNodes("resultdetail")[i].SelectSingleNode("invoice");
                        msg += "发票抬头:" + xx.SelectSingleNode("invoicetitle").InnerText.Trim() + "\n";
                        for (int j = 0; j < xx.SelectNodes("invoicedetail").Count; j++)
                        {
                            msg += "发票内容:" + xx.SelectNodes("invoicedetail")[j].SelectSingleNode("name").InnerText.Trim() + " 数量"
                                + xx.SelectNodes("invoicedetail")[j].SelectSingleNode("qty").InnerText.Trim() + xx.SelectNodes("invoicedetail")[j].SelectSingleNode("unit").InnerText.Trim()
                                + " 单价:" + xx.SelectNodes("invoicedetail")[j].SelectSingleNode("unitprice").InnerText.Trim() + " 金额"
                                + xx.SelectNodes("invoicedetail")[j].SelectSingleNode("price").InnerText.Trim() + "\n";
                        }
                    }
                }
                else
                    Log(msg);
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
            return msg;
        }

        /// <summary>
        /// 获取退货单
        /// </summary>
        public void GetReturnOrder()
        {
            //返回订单详细信息
            string result = returnordersev.GetReturnFormInfoBysupplierID(VANCLSOPSetting.SupplierId);
            // Reads all return forms for the supplier. For each decrypted order ID and each accept
            // record, it stores one row marked C or R.
            try
            {
                XmlNode root = Tools.Instance.GetXmlRoot(result);
                if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                {
                    root = root.SelectSingleNode("resultdetail");
                    int allordernum = int.Parse(root.SelectSingleNode("allordernum").InnerText);

                    for (int i = 0; i < root.SelectNodes("order").Count; i++)
                    {
                        XmlNode order = root.SelectNodes("order")[i];
                        string orderid = Tools.Instance.DesDecode(order.SelectSingleNode("orderid").InnerText, VANCLSOPSetting.Key, VANCLSOPSetting.IV);

                        // An order may hold several accept records, and each is saved separately
                        // under its own decrypted accept ID.
                        for (int ii = 0; ii < order.SelectNodes("accept").Count; ii++)
                        {

                            XmlNode accept = order.SelectNodes("accept")[ii];
                            string acceptid = Tools.Instance.DesDecode(accept.SelectSingleNode("acceptid").InnerText, VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                            bool ischange = false;
                            // The scan stops at the first detail whose direction contains the
                            // exchange-out phrase; the reason is decrypted but does not affect the
                            // result.
                            for (int iii = 0; iii < accept.SelectNodes("acceptdetail").Count; iii++)
                            {
                                XmlNode acceptdelail = accept.SelectNodes("acceptdetail")[iii];
                                string direction = Tools.Instance.DesDecode(acceptdelail.SelectSingleNode("direction").InnerText, VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                                string reason = Tools.Instance.DesDecode(acceptdelail.SelectSingleNode("reason").InnerText, VANCLSOPSetting.Key, VANCLSOPSetting.IV);

                                if (direction.Contains("换出商品"))
                                {
                                    ischange = true;
                                    break;
                                }
                            }
                            // "C" is stored when any detail of the accept record was an
                            // exchange-out line, and "R" otherwise.
                            Tools.Instance.SaveVJReturnOrder(VANCLSOPSetting.UNION_MALL_ID, orderid, acceptid, ischange == true ? "C" : "R", "");
                        }

                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// 保存物流(已发货单)
        /// </summary>
        /// <param name="type">订单类型 SE(已发货),WB(待取件)</param>
        public void SaveSendOrder(string type)
        {
            // Lists orders of the given status over the last 30 days. It then re-reads each
            // order's detail to store its status, tracking number and carrier name.
            List<UnionMallSync.VANCL.Order> t = GetOrders(type, -30);
            foreach (Order o in t)
            {
                XmlNode root = GetOrderDeatailXmlRoot(o.deal_code);
                if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                {
                    // Status, carrier and tracking number are read from the order detail, not the
                    // list, and each is decrypted before saving.
                    string orderstat = root.SelectSingleNode("resultdetail").SelectSingleNode("order").SelectSingleNode("orderstatusname").InnerText;
                    orderstat = Tools.Instance.DesDecode(orderstat, VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                    string companyname = root.SelectSingleNode("resultdetail").SelectSingleNode("order").SelectSingleNode("companyname").InnerText;
                    companyname = Tools.Instance.DesDecode(companyname, VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                    string dispatchno = root.SelectSingleNode("resultdetail").SelectSingleNode("order").SelectSingleNode("dispatchno").InnerText;
                    dispatchno = Tools.Instance.DesDecode(dispatchno, VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                    // Orders whose detail call fails are skipped silently; the others are passed
                    // to vjexpress_saveorderstat with quotes escaped in every value.
                    DBClient.GetDBData("vjexpress_saveorderstat '" + EscapeSql(VANCLSOPSetting.UNION_MALL_ID) + "','" + EscapeSql(o.deal_code) + "',N'" + EscapeSql(orderstat) + "','" + EscapeSql(dispatchno) + "',N'" + EscapeSql(companyname) + "'");
                }
            }



        }

        public void acceptExpress()
        {
            return;



        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

    }
}
