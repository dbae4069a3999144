/*
 * Synchronises orders between a remote mall's SOAP services and the local order system. It pages
 * through recently listed orders, decodes each encrypted field and saves new ones as local orders,
 * and it cancels local orders the mall reports as cancelled. It also confirms shipments with
 * carrier and tracking number, and pulls return and exchange forms so it can book return or
 * rejection receipts back to the mall. Every request parameter is encrypted with
 * Tools.Instance.Encode, and every response field is decrypted with DesDecode, using the shared
 * VJIASOPSetting.Key and IV. Download runs SaveOrders, CanclOrders and ReturnMakeBill in that
 * order, and ReturnMakeBill first calls GetReturnOrder so stored return rows are refreshed before
 * they are processed. Failures are logged with the "F" flag or mailed to the roles given by
 * GetEmailRole, not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml;
using System.Security.Cryptography;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
using static Tiger.EShop.Entity.OrderDS;
using UnionMallEntity;
using Tiger.Common;
namespace UnionMallSync.VJIASOP
{
    /// <summary>
    /// Each service property below creates its SOAP client and header once per instance and reuses
    /// them afterwards. Every call from this object therefore carries the same user name and
    /// password taken from VJIASOPSetting. The order controller is cached the same way.
    /// </summary>
    public class VJIASOPOrder : Handler, ISyncOrder
    {
        
        private string processMsg = string.Empty;

        /// <summary>
        /// Client and header for order listing and order detail queries; both stay null until OS is
        /// first read.
        /// </summary>
        private UnionMallSync.VjiaGetOrder.MySoapHeader _myheader = null;
        private UnionMallSync.VjiaGetOrder.GetOrderService _orService = null;

        /// <summary>
        /// Client pairs for shipment confirmation, express updates, invoice lookup, return forms,
        /// and return or rejection receipts; the matching property below fills in each pair on
        /// first use.
        /// </summary>
        private UnionMallSync.VjiaSendGoods.MySoapHeader _sendgoodheader = null;
        private UnionMallSync.VjiaSendGoods.SupplierSendGoodsConfirm _sendgood = null;
        private UnionMallSync.VjiaStockout.MySoapHeader _stockoutheader = null;
        private UnionMallSync.VjiaStockout.StockoutAndDistribution _stockout = null;
        private UnionMallSync.vjiainvoinfo.MySoapHeader _Invoiceheader = null;
        private UnionMallSync.vjiainvoinfo.GetInvoiceInfoService _Invoice = null;
        private UnionMallSync.VjiaReturnOrder.MySoapHeader _returnorderhead = null;
        private UnionMallSync.VjiaReturnOrder.GetReTurnFormInfoService _returnordersev = null;
        private UnionMallSync.VJIAReturnMakeBill.MySoapHeader _MakeBillHead = null;
        private UnionMallSync.VJIAReturnMakeBill.ReturnMakeBillService _ReturnBillsev = null;


        /// <summary>
        /// Builds the order query client on first read. The header gets the configured user name
        /// and password and is attached before the client is returned, so no call goes out without
        /// credentials. Only _orService is tested, so later reads return the same client.
        /// </summary>
        private UnionMallSync.VjiaGetOrder.GetOrderService OS
        {
            get
            {
                if (_orService == null)
                {
                    _myheader = new VjiaGetOrder.MySoapHeader();
                    _orService = new UnionMallSync.VjiaGetOrder.GetOrderService();
                    _myheader.Uname = VJIASOPSetting.HeadUname;
                    _myheader.Password = VJIASOPSetting.HeadPassword;
                    _orService.MySoapHeaderValue = _myheader;
                }
                return _orService;
            }
        }
        /// <summary>
        /// Same lazy pattern for the shipment confirmation service used by SendGoodsConfirm.
        /// </summary>
        private UnionMallSync.VjiaSendGoods.SupplierSendGoodsConfirm SGS
        {
            get
            {
                if (_sendgood == null)
                {
                    _sendgoodheader = new VjiaSendGoods.MySoapHeader();
                    _sendgood = new UnionMallSync.VjiaSendGoods.SupplierSendGoodsConfirm();
                    _sendgoodheader.Uname = VJIASOPSetting.HeadUname;
                    _sendgoodheader.Password = VJIASOPSetting.HeadPassword;
                    _sendgood.MySoapHeaderValue = _sendgoodheader;
                }
                return _sendgood;
            }
        }
        /// <summary>
        /// Lazy client for the service whose ModifyExpressInfo call replaces the carrier and
        /// tracking number of an order that is already in transit.
        /// </summary>
        private UnionMallSync.VjiaStockout.StockoutAndDistribution  Stockout
        {
            get
            {
                if (_stockout == null)
                {
                    _stockoutheader = new VjiaStockout.MySoapHeader();
                    _stockout = new UnionMallSync.VjiaStockout.StockoutAndDistribution();
                    _stockoutheader.Uname = VJIASOPSetting.HeadUname;
                    _stockoutheader.Password = VJIASOPSetting.HeadPassword;
                    _stockout.MySoapHeaderValue = _stockoutheader;
                }
                return _stockout;
            }
        }
        /// <summary>
        /// Lazy client for invoice details, read by GetInvoiceDesc while an order is being
        /// downloaded.
        /// </summary>
        private UnionMallSync.vjiainvoinfo.GetInvoiceInfoService Invoice
        {
            get
            {
                if (_Invoice == null)
                {
                    _Invoiceheader = new vjiainvoinfo.MySoapHeader();
                    _Invoice = new UnionMallSync.vjiainvoinfo.GetInvoiceInfoService();
                    _Invoiceheader.Uname = VJIASOPSetting.HeadUname;
                    _Invoiceheader.Password = VJIASOPSetting.HeadPassword;
                    _Invoice.MySoapHeaderValue = _Invoiceheader;
                }
                return _Invoice;
            }
        }
        /// <summary>
        /// Lazy client for the return form listing shared by GetReturnOrder and CheckReturnOrder.
        /// Each of them calls the listing itself, so one ReturnMakeBill run fetches the list once
        /// for the refresh and again for every row it checks.
        /// </summary>
        private UnionMallSync.VjiaReturnOrder.GetReTurnFormInfoService returnordersev
        {
            get
            {
                if (_returnordersev == null)
                {
                    _returnorderhead = new UnionMallSync.VjiaReturnOrder.MySoapHeader();
                    _returnordersev = new UnionMallSync.VjiaReturnOrder.GetReTurnFormInfoService();
                    _returnorderhead.Uname = VJIASOPSetting.HeadUname;
                    _returnorderhead.Password = VJIASOPSetting.HeadPassword;
                    _returnordersev.MySoapHeaderValue = _returnorderhead;
                }
                return _returnordersev;
            }
        }
        /// <summary>
        /// Lazy client for booking return and rejection receipts in ReturnMakeBill. The client is
        /// created before its header here, which makes no difference because the header is attached
        /// before the getter returns.
        /// </summary>
        private UnionMallSync.VJIAReturnMakeBill.ReturnMakeBillService ReturnMakeBillsev
        {
            get
            {
                if (_ReturnBillsev == null)
                {
                    _ReturnBillsev = new UnionMallSync.VJIAReturnMakeBill.ReturnMakeBillService();
                    _MakeBillHead = new UnionMallSync.VJIAReturnMakeBill.MySoapHeader();
                    _MakeBillHead.Uname = VJIASOPSetting.HeadUname;
                    _MakeBillHead.Password = VJIASOPSetting.HeadPassword;
                    _ReturnBillsev.MySoapHeaderValue = _MakeBillHead;

                }
                return _ReturnBillsev;
            }
        }

        

        /// <summary>
        /// Creates the OrderController on first read. SendGoodsConfirm and SetExpressLog later use
        /// the myController field directly, but they read MyController first, so the field is
        /// already set.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (myController == null) myController = new OrderController();
                return myController;
            }
        }

        #region ISync Members
        //获取订单
        public void Download()
        {
            // SaveOrders runs first so newly listed orders get local ids. CanclOrders then maps
            // cancelled mall orders to those ids, and ReturnMakeBill handles returns last.
            SaveOrders();
            //清理取消的负单
            CanclOrders();
            //退换货单录入
            ReturnMakeBill();
        }

        //标记发货
        public void Completed(string OrderID)
        {
            // OrderID is the local order id; SendGoodsConfirm maps it to the mall's order code
            // before calling the service.
            SendGoodsConfirm(OrderID);
        
        }

        //退换货单录入
        public void SendReturnMarkBill()
        {

        }
        #endregion

        #region save orders

        /// <summary>
        /// Backing field for MyController; it stays null until that property is first read.
        /// </summary>
        private OrderController myController;
        //保存新订单
        private void SaveOrders()
        {
            // Lists orders in status NEW over the last seven days. Orders seen on an earlier run
            // are listed again, but DownLoadTradeDetail skips any code that already has a local
            // order id, so overlapping windows do not create duplicates.
            List<Order> OList = GetOrders("NEW", -7);

            foreach (Order n in OList)
            {
                DownLoadTradeDetail(n.deal_code);
            }
        }

        //标记发货订单
         public void ReCompleted(string style = "")
        {
            // Re-sends shipment confirmation for orders the mall still lists as NEW within the
            // last four days but whose local header status is Y, in any letter case. The style
            // argument is not read.
            Log("扫描未发货订单开始");
            List<Order> OList = GetOrders("NEW",-4);
            foreach (Order n in OList)
            {
                // An empty result means the mall order was never imported, and such orders are
                // skipped.
                string oId = OrderManager.Instance.GetGenedOrderID(VJIASOPSetting.UNION_MALL_ID, n.deal_code);
                if(!string.IsNullOrEmpty(oId))
                {
                    OrderHeaderDataTable dtHeader = OrderManager.Instance.GetDTOrderHeader(oId); 
                    // Count > 0 guards the indexer, since an id can exist without a header row.
                    if(dtHeader.Count>0 && dtHeader[0].Status.ToUpper()=="Y")
                    {
                        Completed(oId);
                        Log(oId);
                    }
                }
            }
            Log("扫描未发货订单结束");
        }

        //清理拒收单号
         public void CanclReject()
        {
            // Reads unsettled rejection rows for this site (rtype J, stat not Y) and asks the mall
            // for the current status of each old order code. A row is marked settled once the
            // decoded status contains the rejected-and-received-into-stock phrase.
            string conn = Tools.tiger13eshopconn;
            DataTable dt = Tiger.Common.DBClient.GetDBData("select * from vjexchange where site='VJIASOP' and stat<>'Y' and rtype='J'", conn).Tables[0];
            for(int i=0;i<dt.Rows.Count;i++)
            {
                XmlNode xroot = GetOrderDeatailXmlRoot(dt.Rows[i]["oldcode"].ToString());
                // The status field is encrypted like every other response field, so it is decoded
                // before the phrase test.
                string status = xroot.SelectSingleNode("resultdetail").SelectSingleNode("order").SelectSingleNode("orderstatusname").InnerText; 
                status = Tools.Instance.DesDecode(status,VJIASOPSetting.Key, VJIASOPSetting.IV);
                if(status.Contains("拒收已入库"))
                {
                    // Single quotes in the code are doubled so the value stays inside its SQL
                    // string literal.
                    Tiger.Common.DBClient.GetDBData("update vjexchange set stat='Y' where rtype='J' and oldcode='" + dt.Rows[i]["oldcode"].ToString().Replace("'", "''") + "'", conn);
                }
            }
        }

        //清除无效单号
        private void CanclOrders()
        {
            // Lists orders cancelled at the mall within the last three days and cancels the
            // matching local orders. Codes without a local id were never imported and are ignored.
            List<Order> OList = GetOrders("CANCELED", -3);
            foreach (Order n in OList)
            {
                string oId = OrderManager.Instance.GetGenedOrderID(VJIASOPSetting.UNION_MALL_ID,n.deal_code);
                if (!string.IsNullOrEmpty(oId))
                {
                    // The cancel call runs on every pass for a listed order; only the mail below
                    // is limited to once per order.
                    string cancerror=UMOrderBLL.Instance.OrderCancel(oId);
                    // On the first pass the CANCL property is stamped with the current time. That
                    // stamp is what stops later runs within the three-day window from mailing
                    // again.
                    string isSend = UMOrderBLL.Instance.GetOrderProperty(oId, "CANCL");
                    if (string.IsNullOrEmpty(isSend))
                    {
                        OrderManager.Instance.SaveOrderPropertye(oId, "CANCL", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                        // A result of Y sends a mail saying the order has already shipped and the
                        // parcel must be recalled. Any other result is recorded only through the
                        // CANCL stamp.
                        if(cancerror=="Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>"+VJIASOPSetting.UNION_MALL_ID+"订单取消:" + oId);
                            sb.AppendLine("</br>");
                            sb.AppendLine(VJIASOPSetting.UNION_MALL_ID + "订单号:" + n.deal_code);
                            sb.AppendLine("</br>");
                            sb.AppendLine("订单已发货，请马上撤件");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID+"订单取消", sb.ToString());
                          
                        }
                    }
                }
            }
        }
       
        //获取订单列表
         private List<Order> GetOrders(string status,int begin=-7)
        { 
            // Pages through the mall's order list for the given status, from begin days ago until
            // now at 20 orders per page, and collects each decoded order code.
            List<Order> Orders=new List<Order>();
            int page = 1;
            string starttime;
            string endtime;
            XmlNode rtdata;
            // begin is a negative day offset. For example, -7 gives a window from seven days ago
            // to the current moment, with both ends sent as yyyy-MM-dd HH:mm:ss strings.
            starttime = DateTime.Now.AddDays(begin).ToString("yyyy-MM-dd HH:mm:ss");
            endtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            rtdata = GetOrdersHead(page,starttime, endtime, status);
            // A non-zero result code on page 1 returns an empty list.
            if(rtdata.SelectSingleNode("resultcode").InnerText.Trim()=="0")
            {
                int ncount = rtdata.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order").Count;  
                // The loop ends at the first empty page or the first non-zero result code.
                // Example: 45 matching orders give pages of 20, 20 and 5, then page 4 is empty, so
                // four requests are made and 45 codes are returned.
                while (ncount > 0)
                {
                    foreach (XmlNode ot in rtdata.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order"))
                    {
                        Order tc = new Order();
                        // Only the order code is kept here; details are fetched later for each
                        // order through GetOrderDeatailXmlRoot.
                        tc.deal_code = Tools.Instance.DesDecode(ot.SelectSingleNode("orderid").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                        Orders.Add(tc);
                    }
                    page++;
                    rtdata = GetOrdersHead(page, starttime, endtime, status);
                    if(rtdata.SelectSingleNode("resultcode").InnerText.Trim()=="0")
                    {
                        ncount = rtdata.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order").Count; 
                    }
                    else
                    {
                        ncount = 0;
                    }
                    
                }
            }
            return Orders;
        }
        
        //获取订单列表
        private List<Order> GetOrders2(string status,int begin=-1,int end=0)
        {
            // Same paging as GetOrders, but the end of the window is also a day offset. This lets
            // SaveSendOrder ask for orders from 30 to 10 days ago instead of up to now.
            List<Order> Orders = new List<Order>();
            int page = 1;
            string starttime;
            string endtime;
            XmlNode rtdata;
            starttime = DateTime.Now.AddDays(begin).ToString("yyyy-MM-dd HH:mm:ss");
            endtime = DateTime.Now.AddDays(end).ToString("yyyy-MM-dd HH:mm:ss");
            rtdata = GetOrdersHead(page, starttime, endtime, status);
            if (rtdata.SelectSingleNode("resultcode").InnerText.Trim() == "0")
            {
                int ncount = rtdata.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order").Count;
                while (ncount > 0)
                {
                    foreach (XmlNode ot in rtdata.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order"))
                    {
                        Order tc = new Order();
                        tc.deal_code = Tools.Instance.DesDecode(ot.SelectSingleNode("orderid").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                        Orders.Add(tc);
                    }
                    page++;
                    rtdata = GetOrdersHead(page, starttime, endtime, status);
                    if (rtdata.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                    {
                        ncount = rtdata.SelectSingleNode("resultdetail").SelectSingleNode("orderlist").SelectNodes("order").Count;
                    }
                    else
                    {
                        ncount = 0;
                    }

                }
            }
            return Orders;
        }

        #endregion

        //获取订单头部
         private XmlNode GetOrdersHead(int page, string startime, string endtime, string stat, string ordercode = "", string name = "", string phone = "")
        {
            // Page size is fixed at 20. GetOrders still requests one more page after a short page
            // and stops only when a page comes back empty.
            string size = "20";
            string style = "0";
            // The optional order code, name and phone filters are encrypted like every other
            // parameter, even when they are empty strings, as in every call here.
            string Msgdata = this.OS.GetOrderByTime(VJIASOPSetting.SupplierId,page.ToString(), size, startime, endtime, style, stat, Tools.Instance.Encode(ordercode,VJIASOPSetting.Key, VJIASOPSetting.IV), Tools.Instance.Encode(name,VJIASOPSetting.Key, VJIASOPSetting.IV), Tools.Instance.Encode(phone,VJIASOPSetting.Key, VJIASOPSetting.IV));
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(Msgdata); 
            // Selecting by the document element's own name returns that element, so callers read
            // resultcode and resultdetail as its direct children.
            string rootname = xd.DocumentElement.Name; 
            XmlNode root = xd.SelectSingleNode(rootname); 
            return root;
        }
        //获取订单详细头部
        public XmlNode GetOrderDeatailXmlRoot(string orderCode)
        {
            // Fetches the full detail of one order by its mall order code, which is encrypted
            // before sending. The root comes back without a resultcode test; callers do that
            // themselves.
            string Msgdata = this.OS.GetFormCodeInfo(VJIASOPSetting.SupplierId, Tools.Instance.Encode(orderCode,VJIASOPSetting.Key, VJIASOPSetting.IV));
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(Msgdata); 
            string rootname = xd.DocumentElement.Name; 
            XmlNode root = xd.SelectSingleNode(rootname); 
            return root;
        }
        //获取订单详细
        public void GetOrderDetail(ref Order order)
        {
            // Fills the passed order from the mall's detail response, decoding each field with the
            // shared key and IV. If resultcode is not 0, the order keeps only its deal_code and an
            // empty item list, which stops DownLoadTradeDetail from saving it. Errors from
            // decimal.Parse or Convert.ToInt32 on decoded text are thrown to the caller.
            XmlNode root = GetOrderDeatailXmlRoot(order.deal_code);
            if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
            {
                root=root.SelectSingleNode("resultdetail").SelectSingleNode("order");
                order.buyer_name = Tools.Instance.DesDecode(root.SelectSingleNode("username").InnerText.Trim(),VJIASOPSetting.Key, VJIASOPSetting.IV);
                // totalCash ends up as the goods total plus freight: a totalprice of 199.00 and a
                // transferprice of 10.00 give 209.00.
                order.freight=decimal.Parse(Tools.Instance.DesDecode(root.SelectSingleNode("transferprice").InnerText.Trim(),VJIASOPSetting.Key, VJIASOPSetting.IV));
                order.totalCash=decimal.Parse(Tools.Instance.DesDecode(root.SelectSingleNode("totalprice").InnerText.Trim(),VJIASOPSetting.Key, VJIASOPSetting.IV));
                order.totalCash += order.freight;
                // unpaidprice is the amount still to collect on delivery; DownLoadTradeDetail uses
                // it to choose the cash-on-delivery handling.
                order.CodPrice = decimal.Parse(Tools.Instance.DesDecode(root.SelectSingleNode("unpaidprice").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV));
                // Creation time and payment time both come from orderdistributetime, kept as
                // decoded text.
                order.create_time=Tools.Instance.DesDecode(root.SelectSingleNode("orderdistributetime").InnerText.Trim(),VJIASOPSetting.Key, VJIASOPSetting.IV);
                order.pay_time = Tools.Instance.DesDecode(root.SelectSingleNode("orderdistributetime").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                order.buyerRemark = Tools.Instance.DesDecode(root.SelectSingleNode("comment").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                string paytype = Tools.Instance.DesDecode(root.SelectSingleNode("paymenttype").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                // The checks run in order and the first match sets the payment remark. The third
                // check upper-cases the text first so its Latin letters match in any case. Any
                // other payment text falls through to the cash-on-delivery remark.
                if (paytype.Contains("在线支付"))
                {
                    order.Remark = "支付方式：在线支付";
                }
                else if (paytype.Contains("余额支付"))
                {
                    order.Remark = "支付方式：余额支付";
                }
                else if (paytype.ToUpper().Contains("VANCL代收代付"))
                {
                    order.Remark = "支付方式：VANCL代收代付";
                }
                else
                {
                    order.Remark = "支付方式：货到付款";
                }
                // The deal payment description comes from settings, not from the decoded payment
                // type.
                order.dealPayTypeDesc = VJIASOPSetting.PayTypeDesc;
                order.receive_mobile = Tools.Instance.DesDecode(root.SelectSingleNode("userphone").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                order.receive_name = Tools.Instance.DesDecode(root.SelectSingleNode("username").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                order.receive_tel = Tools.Instance.DesDecode(root.SelectSingleNode("usertel").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                order.receive_postcode = Tools.Instance.DesDecode(root.SelectSingleNode("postalcode").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                string areainfo = Tools.Instance.DesDecode(root.SelectSingleNode("address").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                order.receive_addr = areainfo;
                string areaid = Tools.Instance.DesDecode(root.SelectSingleNode("areaid").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                // getbuyqqorderaddress maps the area id to a province|city|district string. When
                // it returns text, all three parts are taken from its split.
                string province = Tools.Instance.getbuyqqorderaddress(areaid);
                if (!string.IsNullOrEmpty(province))
                {
                    string[] areaAry = province.Split('|');
                    order.province = areaAry[0];
                    order.city = areaAry[1];
                    order.district = areaAry[2];
                }
                else
                {
                    // Fallback when no area mapping exists: the address is split on full-width
                    // closing parentheses, and each piece keeps the text before its full-width
                    // opening parenthesis. Example: P（1）C（2）D（3）rest splits into P（1, C（2, D（3 and
                    // rest, giving province P, city C and district D. A piece that lacks the
                    // parenthesis, or starts with it, yields an empty value.
                    string[] ary = areainfo.Split('）');
                    order.province = ary[0].IndexOf("（") > 0 ? ary[0].Substring(0, ary[0].IndexOf("（")) : "";
                    order.city = (ary.Length > 1 && ary[1].IndexOf("（") > 0) ? ary[1].Substring(0, ary[1].IndexOf("（")) : "";
                    if (ary.Length > 2 && ary[2].IndexOf("（") > 0) order.district = ary[2].Substring(0, ary[2].IndexOf("（"));
                    else order.district = "";
                }
                // buyer_uin is built from the mobile number, else the trimmed landline, else a
                // fixed placeholder name, each with the same fixed suffix. This is the value
                // CheckVJIACODFreeCount receives later.
                if (!string.IsNullOrEmpty(order.receive_mobile))
                {
                    order.buyer_uin = order.receive_mobile + "@buyer.example";
                }
                else if (!string.IsNullOrEmpty(order.receive_tel.Trim()))
                {
                    order.buyer_uin = order.receive_tel.Trim() + "@buyer.example";
                }
                else
                {
                    order.buyer_uin = "VJIASOP@buyer.example";
                }
                string title="";
                // An order wants an invoice when needinvoice decodes to TRUE in any case. Only
                // then is GetInvoiceDesc called; it appends its description and sets title through
                // the ref parameter. Otherwise invo_title stays empty.
                order.invoice_info = Tools.Instance.DesDecode(root.SelectSingleNode("needinvoice").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV).ToUpper() == "TRUE" ? "需要开具发票" : "不需要开具发票";
                if (!order.invoice_info.Contains("不需要开具发票")) order.invoice_info = order.invoice_info + " " + GetInvoiceDesc(order.deal_code, ref title);
                order.invo_title = title;
                
                decimal commo = 0M;
                int ncount = root.SelectNodes("orderdetail").Count;
                foreach (XmlNode od in root.SelectNodes("orderdetail"))
                {
                    OrderItem sod = new OrderItem();
                    sod.item_code = Tools.Instance.DesDecode(od.SelectSingleNode("sku").InnerText.Trim(),VJIASOPSetting.Key, VJIASOPSetting.IV);
                    string skuncode = Tools.Instance.DesDecode(od.SelectSingleNode("barcode").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                    // Twelve-character barcodes are converted with ChangeBarcodeSkun, and other
                    // lengths are kept as they are. GetReturnOrder and CheckReturnOrder apply the
                    // same rule, so SKU keys from orders and returns match.
                    if (skuncode.Length == 12)
                    {
                        skuncode = Tools.Instance.ChangeBarcodeSkun(skuncode);
                    }
                    // Quantity goes through Convert.ToInt32, so decoded text that is not an
                    // integer throws out of this method.
                    sod.skun = skuncode; sod.item_Count = Convert.ToInt32(Tools.Instance.DesDecode(od.SelectSingleNode("qty").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV));
                    // No price adjustment is recorded; the line's retail price is the decoded unit
                    // price.
                    sod.item_AdjustPrice = 0;
                    sod.item_RetailPrice = decimal.Parse(Tools.Instance.DesDecode(od.SelectSingleNode("price").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV));
                    sod.item_DetailLink = "";
                    sod.item_name = Tools.Instance.DesDecode(od.SelectSingleNode("productname").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                    order.item_list.Add(sod);
                    commo = commo + (sod.item_RetailPrice * sod.item_Count);
                }
            }
        }

        //拉取订单
        public void DownLoadTradeDetail(string tradeid)
        {
            // Downloads one order by mall code and saves it locally if it is new. If genOrderError
            // contains the SKUERROR marker, a mail is sent with the error text minus the marker
            // plus the order's payment remark. An order with no error and at least one item is
            // saved; anything else is logged as an API failure.
            Order n = new Order();
            n.deal_code = tradeid;
            try
            {
                GetOrderDetail(ref n);
                if (n.genOrderError.Contains("SKUERROR"))
                {
                    Log(VJIASOPSetting.UNION_MALL_ID + "下载订单 SKU出错 订单号:" + n.deal_code,"F");
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "拉单出错:" + n.genOrderError.Replace("SKUERROR", ""));
                    sb.AppendLine("</br>");
                    sb.AppendLine(VJIASOPSetting.UNION_MALL_ID + "订单号:" + n.deal_code);
                    sb.AppendLine("</br>");
                    sb.AppendLine("订单详细:" + n.Remark);
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID + "拉单出错", sb.ToString());
                }
                else
                {
                        if (string.IsNullOrEmpty(n.genOrderError) && n.item_list.Count > 0)
                        {
                            // Only orders without a local id are imported. A code that is already
                            // mapped is skipped silently, which keeps repeated downloads from
                            // duplicating orders.
                            string genedOrderID = OrderManager.Instance.GetGenedOrderID(VJIASOPSetting.UNION_MALL_ID, n.deal_code);
                            if (string.IsNullOrEmpty(genedOrderID))
                            {
                                genedOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                                Log(VJIASOPSetting.UNION_MALL_ID + "拉单开始:" + genedOrderID + ":" + n.deal_code);
                                MyController.SaveOrder(n, genedOrderID, VJIASOPSetting.UNION_MALL_ID);
                                // A non-zero amount due on delivery is logged first. If it is
                                // below 10 and CheckVJIACODFreeCount passes for the buyer, it is
                                // saved as DISNT and logged as waived; otherwise it is saved as
                                // CODPM. Example: 8.50 with the check passing gives DISNT 8.50,
                                // while 8.50 with the check failing, or 120, gives CODPM.
                                if (n.CodPrice != 0M)
                                {
                                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", genedOrderID, ("VJIA货到付款订单,金额:" + n.CodPrice.ToString()), "系统拉单", "Y");
                                    if (n.CodPrice < 10M)
                                    {
                                        if (Tools.Instance.CheckVJIACODFreeCount(n.buyer_uin))
                                        {
                                            OrderManager.Instance.SaveOrderPropertye(genedOrderID, "DISNT", n.CodPrice.ToString());
                                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", genedOrderID, ("VJIA货到付款金额小于10元,执行免除功能,共免除:" + n.CodPrice.ToString()), "系统拉单", "Y");
                                        }
                                        else
                                        {
                                            OrderManager.Instance.SaveDTProcessLog("CN", "GIO", genedOrderID, ("VJIA货到付款金额小于10元免除次数已经超过5次,所以本次不免除"), "系统拉单", "Y");
                                            OrderManager.Instance.SaveOrderPropertye(genedOrderID, "CODPM", n.CodPrice.ToString());
                                        }
                                    }
                                    else
                                    {
                                        OrderManager.Instance.SaveOrderPropertye(genedOrderID, "CODPM", n.CodPrice.ToString());
                                    }
                                }
                                // CheckExchangeOrder runs only for orders created in this call,
                                // after they are saved.
                                Tools.Instance.CheckExchangeOrder(genedOrderID);
                                Log(VJIASOPSetting.UNION_MALL_ID + "拉单完成:" + genedOrderID + ":" + n.deal_code);
                            }
                        }
                        else
                        {
                            Log(VJIASOPSetting.UNION_MALL_ID + "调用API失败错误信息：" + n.deal_code + ":" + n.genOrderError,"F");
                        }
                 }
            }
            catch (Exception ex)
            {
                // Any exception, including parse errors or invoice service failures, is logged by
                // message. SaveOrders then moves on to the next order.
                Log(ex.Message,"F");
            }
        }
        #region 其他接口

        //标记发送
       private void SendGoodsConfirm(string orderid)
        {
            // Reading MyController here also sets the myController field used directly below. The
            // local id is mapped to the mall order code, which is then encrypted as the form code.
            string sid=MyController.GetUnionMallOrderID(orderid);
            string formcode = Tools.Instance.Encode(sid, VJIASOPSetting.Key, VJIASOPSetting.IV);
            string shipcompany = "";
            try
            {
                 // If the carrier lookup throws, the method logs and returns without calling the
                 // mall.
                 shipcompany = myController.GetShipCompanyName_VJIASOP(orderid,VJIASOPSetting.UNION_MALL_ID);
            }
            catch
            {
                Log("没有快递公司信息","F");
                return;
            }
            string expressno = myController.GetExpressNo(orderid);
           // Confirms shipment with the supplier id, the encrypted form code, and the carrier name
           // and tracking number as plain text.
           string back= SGS.SendGoodsConfirm(VJIASOPSetting.SupplierId, formcode, shipcompany,expressno);
           XmlNode xv = Tools.Instance.GetXmlRoot(back);
           if (xv.SelectSingleNode("resultcode").InnerText.Trim() == "0")
           {
               Log("标记发货成功!");
           }
           else
           {
               // When the mall refuses because the order is no longer awaiting shipment, the
               // order's current status is fetched. If that status contains the in-transit phrase,
               // ModifyExpressInfo replaces the carrier and tracking number, so a re-sent
               // confirmation can correct them. Any other status is only logged, and a failed
               // status lookup logs nothing.
               if (back.Contains("订单不是待发货状态"))
               {
                   XmlNode root = GetOrderDeatailXmlRoot(sid);
                   if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                   {
                       string status = root.SelectSingleNode("resultdetail").SelectSingleNode("order").SelectSingleNode("orderstatusname").InnerText;
                       status = Tools.Instance.DesDecode(status, VJIASOPSetting.Key, VJIASOPSetting.IV);
                       if (status.Contains("配送在途"))
                       {
                           back = Stockout.ModifyExpressInfo(VJIASOPSetting.SupplierId, formcode, shipcompany, expressno);
                           xv = Tools.Instance.GetXmlRoot(back);
                           if (xv.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                           {
                               Log("修改快递单号成功!" + expressno);
                           }
                           else
                           {
                               Log(back, "F");
                           }
                       }else Log("订单状态为:"+status);
                   }
               }
               else
               {
                   Log(back, "F");
               }
           } 
        }

        //获取发票信息
        public string GetInvoiceDesc(string orderid,ref string title)
        {
            // Builds a readable invoice description during order download and returns the invoice
            // title through title. Invoice fields are used exactly as returned, without DesDecode.
            string invdesc = "";
            // The service call sits outside the try block, so its exceptions reach the caller. XML
            // reading errors are logged inside it, and the text built so far is returned.
            string Msgdata = Invoice.GetInvoiceInfo(VJIASOPSetting.SupplierId, Tools.Instance.Encode(orderid, VJIASOPSetting.Key, VJIASOPSetting.IV));
            try
            {
                XmlNode idata = Tools.Instance.GetXmlRoot(Msgdata);
                if (idata.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                {
                    // Each resultdetail holds one invoice; its title line and one line per
                    // invoicedetail are appended, each ending in </br>. With several invoices,
                    // title keeps the last one. Example: one invoice with two detail lines gives
                    // three </br>-ended lines.
                    for (int i = 0; i < idata.SelectNodes("resultdetail").Count; i++)
                    {
                        XmlNode iinfo = idata.SelectNodes("resultdetail")[i].SelectSingleNode("invoice");
                        invdesc = invdesc + "发票抬头:" + iinfo.SelectSingleNode("invoicetitle").InnerText.Trim() + "</br>";
                        title = iinfo.SelectSingleNode("invoicetitle").InnerText.Trim();
                        for (int j = 0; j < iinfo.SelectNodes("invoicedetail").Count; j++)
                        {
                            invdesc = invdesc + "发票内容:" + iinfo.SelectNodes("invoicedetail")[j].SelectSingleNode("name").InnerText.Trim() + " 数量" + iinfo.SelectNodes("invoicedetail")[j].SelectSingleNode("qty").InnerText.Trim() +
                                    iinfo.SelectNodes("invoicedetail")[j].SelectSingleNode("unit").InnerText.Trim() + " 单价:" + iinfo.SelectNodes("invoicedetail")[j].SelectSingleNode("unitprice").InnerText.Trim() + " 金额" + iinfo.SelectNodes("invoicedetail")[j].SelectSingleNode("price").InnerText.Trim() + "</br>";
                        }
                    }
                }
                else Log(invdesc);
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
            return invdesc;
        }
        #endregion
        #region 退货
        //获取退货信息
        public void GetReturnOrder()
        {
            // Pulls every return or exchange form the mall holds for this supplier and stores each
            // accept form with its lines through SaveVJReturnDetail and SaveVJReturnOrder.
            Log("拉后台退货单开始");
            string Msgdata = returnordersev.GetReturnFormInfoBysupplierID(VJIASOPSetting.SupplierId);
            try
            {
                XmlNode rtdata = Tools.Instance.GetXmlRoot(Msgdata);
                if (rtdata.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                {
                    rtdata=rtdata.SelectSingleNode("resultdetail");
                    // allordernum must parse as an integer, or the whole pull ends in the catch.
                    // The loop itself counts the order nodes actually present.
                    int ncount = int.Parse(rtdata.SelectSingleNode("allordernum").InnerText);  
                    for (int i = 0; i < rtdata.SelectNodes("order").Count; i++)
                    {
                        XmlNode otdata = rtdata.SelectNodes("order")[i];
                        string orderid = Tools.Instance.DesDecode(otdata.SelectSingleNode("orderid").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                        string newid = "";
                        // Each accept element is one return or exchange form of the order,
                        // identified by its decoded acceptid.
                        for (int j = 0; j < otdata.SelectNodes("accept").Count; j++)
                        {
                            XmlNode icode = otdata.SelectNodes("accept")[j];
                            string acceptid = Tools.Instance.DesDecode(icode.SelectSingleNode("acceptid").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                            if (icode.SelectSingleNode("newformcode") != null)
                            {
                                newid = Tools.Instance.DesDecode(icode.SelectSingleNode("newformcode").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                            }
                            Log(orderid + ";" + acceptid + "录入成功");
                            bool isret = false;
                            decimal total = 0;
                            for (int k = 0; k < icode.SelectNodes("acceptdetail").Count; k++)
                            {
                                XmlNode _det = icode.SelectNodes("acceptdetail")[k];
                                string direct = Tools.Instance.DesDecode(_det.SelectSingleNode("direction").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                                string reason = Tools.Instance.DesDecode(_det.SelectSingleNode("reason").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                                string reasontype = "R";
                                // A line whose direction contains the outgoing-exchange phrase
                                // gets reason type S and marks the whole form as an exchange;
                                // other lines get R. Example: one returned line plus one
                                // exchanged-out line saves details R and S, and saves the form as
                                // C with the new form code.
                                if (direct.Contains("换出商品")) { isret = true; reasontype = "S"; }
                                else reasontype = "R";
                                string productcode = Tools.Instance.DesDecode(_det.SelectSingleNode("productcode").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                                string inumber = Tools.Instance.DesDecode(_det.SelectSingleNode("barcode").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV);
                                if (inumber.Length == 12)
                                {
                                    inumber = Tools.Instance.ChangeBarcodeSkun(inumber);
                                }
                                int skunumber = Convert.ToInt32(Tools.Instance.DesDecode(_det.SelectSingleNode("amount").InnerText.Trim(), VJIASOPSetting.Key, VJIASOPSetting.IV));
                               Tools.Instance.SaveVJReturnDetail(VJIASOPSetting.UNION_MALL_ID, orderid, acceptid, productcode, inumber, skunumber, reasontype, reason);
                            }
                         // Detail lines are saved before the form row. A form with no
                         // exchanged-out line is saved as R with no new form code.
                         Tools.Instance.SaveVJReturnOrder(VJIASOPSetting.UNION_MALL_ID, orderid, acceptid, isret ? "C" : "R", isret ? newid : "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), "F");
            }
            Log("拉后台退货单结束");
        }

        //检查退货单是否已经提交
        public bool CheckReturnOrder(string order,string code)
        {
            // Decides whether the mall's return form for the mall order code matches the local
            // return record for the local order. It returns true only when a form for code exists
            // and, for its last accept, no SKU keeps a positive balance after the local returned
            // quantities are subtracted from the mall's. Any exception returns false and mails the
            // error.
            bool isreturn = false;
            Log("检查退货单开始");
            string Msgdata = returnordersev.GetReturnFormInfoBysupplierID(VJIASOPSetting.SupplierId);
            try
            {
                XmlNode rtdata = Tools.Instance.GetXmlRoot(Msgdata);
                if (rtdata.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                {
                    rtdata = rtdata.SelectSingleNode("resultdetail");
                    int ncount = int.Parse(rtdata.SelectSingleNode("allordernum").InnerText); 
                    for (int i = 0; i < rtdata.SelectNodes("order").Count; i++)
                    {
                        XmlNode otdata = rtdata.SelectNodes("order")[i];
                        string orderid = Tools.Instance.DesDecode(otdata.SelectSingleNode("orderid").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV); 
                        string newid = "";
                        // Only the order whose decoded id equals code is examined; if none
                        // matches, isreturn stays false.
                        if (orderid == code)
                        {
                            for (int j = 0; j < otdata.SelectNodes("accept").Count; j++)
                            {
                                XmlNode icode = otdata.SelectNodes("accept")[j];
                                string acceptid = Tools.Instance.DesDecode(icode.SelectSingleNode("acceptid").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                                if (icode.SelectSingleNode("newformcode") != null)
                                {
                                    newid = Tools.Instance.DesDecode(icode.SelectSingleNode("newformcode").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                                }
                                decimal total = 0;
                                // The table is rebuilt for each accept, so isreturn reflects the
                                // last accept of the matching order. Its rows hold the SKU key,
                                // the quantity balance, and stat S for SKUs that appear only
                                // locally.
                                DataTable dtresult = new DataTable();
                                dtresult.Columns.Add("skun");
                                dtresult.Columns.Add("qty");
                                dtresult.Columns.Add("stat");
                                for (int k = 0; k < icode.SelectNodes("acceptdetail").Count; k++)
                                {
                                    XmlNode _det = icode.SelectNodes("acceptdetail")[k];
                                    string direct = Tools.Instance.DesDecode(_det.SelectSingleNode("direction").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                                    string reason = Tools.Instance.DesDecode(_det.SelectSingleNode("reason").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                                    // Only lines whose direction contains the returned-goods
                                    // phrase count, and the same SKU on several lines is summed
                                    // into one row.
                                    if (direct.Contains("退回商品"))
                                    {
                                        string inumber = Tools.Instance.DesDecode(_det.SelectSingleNode("barcode").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV);
                                        int skunumber = int.Parse(Tools.Instance.DesDecode(_det.SelectSingleNode("amount").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV));
                                        if (inumber.Length == 12)
                                        {
                                            inumber = Tools.Instance.ChangeBarcodeSkun(inumber);
                                        }
                                        DataRow[] drs = dtresult.Select("skun='" + inumber + "'");
                                        if (drs.Length > 0)
                                        {
                                            drs[0]["qty"] = int.Parse(drs[0]["qty"].ToString().Trim()) + skunumber;
                                        }
                                        else
                                        {
                                            DataRow dr = dtresult.NewRow();
                                            dr["skun"] = inumber;
                                            dr["qty"] = skunumber;
                                            dr["stat"] = "";
                                            dtresult.Rows.Add(dr);
                                        }
                                    }
                                }
                                // Local returned quantities are subtracted per SKU. A local SKU
                                // missing from the mall form is added with its positive quantity.
                                DataTable dtReturnSku = Tools.Instance.GetReturnOrderDetail(order);
                                for (int k = 0; k < dtReturnSku.Rows.Count; k++)
                                {
                                    int skuNumber = int.Parse(dtReturnSku.Rows[k]["odquty"].ToString().Trim());
                          
                                    DataRow[] drs = dtresult.Select("skun='" + dtReturnSku.Rows[k]["odskun"].ToString().Trim() + "'");
                                    if (drs.Length > 0)
                                    {
                                        drs[0]["qty"] = int.Parse(drs[0]["qty"].ToString().Trim()) - skuNumber;
                                    }
                                    else
                                    {
                                        DataRow dr = dtresult.NewRow();
                                        dr["skun"] = dtReturnSku.Rows[k]["odskun"].ToString().Trim();
                                        dr["qty"] = skuNumber;
                                        dr["stat"] = "S";
                                        dtresult.Rows.Add(dr);
                                    }
                                }
                                // Examples: mall A×2 against local A×2 gives a balance of 0 and
                                // true, and mall A×1 against local A×2 gives -1, which also
                                // passes. Mall A×3 against local A×2 leaves 1 and false, and a
                                // local-only B×1 also leaves 1 and false.
                                DataRow[] drandroll = dtresult.Select("qty>0");
                                if (drandroll.Length == 0) isreturn = true;
                                else isreturn = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                isreturn = false;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "订单录入退货失败:" + order);
                sb.AppendLine("</br>");
                sb.AppendLine(VJIASOPSetting.UNION_MALL_ID + "订单号:" + order);
                sb.AppendLine("</br>");
                sb.AppendLine(VJIASOPSetting.UNION_MALL_ID + "商城编号:" + code);
                sb.AppendLine("</br>");
                sb.AppendLine("错误代码:" + ex.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID + "订单退换货出错", sb.ToString());
            }
            Log("检查退货单结束");
            return isreturn;
        }

        //处理退货订单 
        public void ReturnMakeBill()
        {
            //表示后台退货单开始
            GetReturnOrder();
            Log("后台退货单录入开始");
            // Each row names the local order (smtxnt), form type smtype, mall order code smcode,
            // accept id smacpid and smrtyp. When the pay-type check passes, only smtype R or J
            // with smrtyp C is booked, and other combinations pass without action.
            DataTable dt = Tools.Instance.GetReturnMakeBillOrder(VJIASOPSetting.UNION_MALL_ID);
            Log("后台退货单录入共计:" + dt.Rows.Count.ToString());
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string order = dt.Rows[i]["smtxnt"].ToString().Trim();
                string type = dt.Rows[i]["smtype"].ToString().Trim().ToUpper();
                string code = dt.Rows[i]["smcode"].ToString().Trim();
                string rcode = dt.Rows[i]["smacpid"].ToString().Trim();
                string rtype = dt.Rows[i]["smrtyp"].ToString().Trim().ToUpper();
                // When GetVJSOPPayType returns false, the row is not booked; instead a mail asks
                // staff to check it by hand as a cash-on-delivery order.
                if (Tools.Instance.GetVJSOPPayType(order))
                {
                    if (type == "R" && rtype == "C")
                    {
                        //检查退货是否已经完成
                        if(!CheckReturnOrder(order,code))
                        {
                            // Rows whose mall form does not match the local returned quantities
                            // are skipped for this run.
                            Log(order+"退换货验证失败");
                            continue; 
                        }
                        // Without a return tracking number from GetReturnExpress, the row is
                        // skipped silently.
                        string express = Tools.Instance.GetReturnExpress(order);
                        if(!string.IsNullOrEmpty(express))
                        {
                           // Return receipts are booked with the encrypted accept id plus the
                           // tracking number.
                           string backxml = ReturnMakeBillsev.GetReturnMakeBill(VJIASOPSetting.SupplierId, Tools.Instance.Encode(rcode, VJIASOPSetting.Key, VJIASOPSetting.IV),express,"","");
                             try
                            {
                                XmlNode xdata = Tools.Instance.GetXmlRoot(backxml);
                                // On success, the mall's check time is decoded into a confirmation
                                // mail, and the local order gets a VJBIL property stamped with the
                                // current time.
                                if (xdata.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                                {
                                    xdata=xdata.SelectSingleNode("resultdetail").SelectSingleNode("order");
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "订单已经录入退换货入库(系统录入):");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("订单号:" + order);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商城编号:" + code);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("确认时间:" + Tools.Instance.DesDecode(xdata.SelectSingleNode("checktime").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV));
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("订单退货已经录入VJIASOP后台");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID + "订单退换货(后台录入)", sb.ToString());
                                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(order, "VJBIL", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                    Log(order + "后台退换货录入退货成功");
                                }
                                else
                                {
                                    // When the mall refuses because the delivery has not yet
                                    // reached its delivered state, SetExpressLog posts a shipping
                                    // status update for the order instead of sending a mail. Other
                                    // failures mail the raw response for manual handling.
                                    if (backxml.Contains("配送状态为妥投后才可以做退货入库"))
                                    {
                                        SetExpressLog(order);
                                    }
                                    else
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "订单录入退换货入库失败:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("订单号:" + order);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商城编号:" + code);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("原因:" + backxml);  
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("订单退换货录入失败,请人手操作");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID + "订单退换货录入失败", sb.ToString());
                                        Log(order + "后台退换货录入退货失败", "F");
                                    }
                                    
                                }
                            }
                            catch(Exception ex)
                          {
                               Log(order+"   "+ex.ToString(),"F");
                            }
                        }
                    }
                    else if (type == "J" && rtype == "C")
                    {
                        //检查退货是否已经完成
                        if(!CheckReturnOrder(order,code))
                        {
                            // A failed check skips the rejection without logging, unlike the
                            // return branch.
                            continue;
                        }
                       // Rejections are booked with the encrypted mall order code rather than the
                       // accept id, and they need no tracking number.
                       string backxml = ReturnMakeBillsev.GetRejectMakeBill(VJIASOPSetting.SupplierId, Tools.Instance.Encode(code, VJIASOPSetting.Key, VJIASOPSetting.IV), "");
                        try
                        {
                            XmlNode xdata = Tools.Instance.GetXmlRoot(backxml);
                            if (xdata.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                            {
                                xdata = xdata.SelectSingleNode("resultdetail").SelectSingleNode("order");
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "订单已经录入拒收入库:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("订单号:" + order);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商城编号:" + code);
                                sb.AppendLine("</br>");
                                sb.AppendLine("确认时间:" + Tools.Instance.DesDecode(xdata.SelectSingleNode("checktime").InnerText, VJIASOPSetting.Key, VJIASOPSetting.IV));
                                sb.AppendLine("</br>");
                                sb.AppendLine("订单拒收已经录入VJIASOP后台");
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID + "订单拒收(后台录入)", sb.ToString());
                                Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(order, "VJBIL", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                Log(order + "后台拒收录入退货成功");
                            }
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "订单拒收入库失败:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("订单号:" + order);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商城编号:" + code);
                                sb.AppendLine("</br>");
                                sb.AppendLine("原因:" + backxml);
                                sb.AppendLine("</br>");
                                sb.AppendLine("订单拒收录入失败,请人手跟进");
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID + "订单拒收录入失败", sb.ToString());
                                Log(order + "后台拒收录入退货失败", "F");
                            }
                        }
                        catch (Exception ex)
                        {
                            Log(order + "   " + ex.ToString(), "F");
                        }
                    }
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "订单退换货属于货到付款:" + order);
                    sb.AppendLine("</br>");
                    sb.AppendLine(VJIASOPSetting.UNION_MALL_ID + "订单号:" + order);
                    sb.AppendLine("</br>");
                    sb.AppendLine(VJIASOPSetting.UNION_MALL_ID + "商城编号:" + code);
                    sb.AppendLine("</br>");
                    sb.AppendLine("订单退货已经收到,订单的类型为货到付款,麻烦人工核实情况,并录入");
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"), VJIASOPSetting.UNION_MALL_ID + "订单退换货(货到付款)", sb.ToString());
                }
            }
            Log("后台退货单录入结束");
        }
        #endregion
        #region 物流进度
        //保存物流日志
        public void SaveSendOrder(string type)
        {
            // Lists orders in the given mall status from 30 to 10 days ago and records each one's
            // decoded current status through the vjexpress_saveorderstat procedure. Orders whose
            // detail lookup fails are skipped.
            List<Order> OList = GetOrders2(type, -30, -10);
            foreach (Order n in OList)
            {
                XmlNode root = GetOrderDeatailXmlRoot(n.deal_code);
                if (root.SelectSingleNode("resultcode").InnerText.Trim() == "0")
                {
                    string status = root.SelectSingleNode("resultdetail").SelectSingleNode("order").SelectSingleNode("orderstatusname").InnerText;
                    status = Tools.Instance.DesDecode(status, VJIASOPSetting.Key, VJIASOPSetting.IV);
                    string retdata = "";
                    string tdate = "";
                    // Values are embedded as SQL literals with single quotes doubled. The N prefix
                    // keeps the status as Unicode text, and the date and return data arguments are
                    // sent empty.
                    Tiger.Common.DBClient.GetDBData("vjexpress_saveorderstat '" + VJIASOPSetting.UNION_MALL_ID + "','" + n.deal_code.Replace("'", "''") + "',N'" + status.Replace("'", "''") + "','" + tdate + "',N'" + retdata + "'");
                }
            }
        }
        #endregion
        //标记快递单已经收录，在途失败，
        public void SetExpressLog(string order)
        {
            // Posts a shipping status update for one local order. It sends the mall order code as
            // the form code, status A3, an empty reject reason, the current time, the carrier and
            // the tracking number. The response is kept in backxml and not read further.
            string xorder = MyController.GetUnionMallOrderID(order);
            string shipcompany = myController.GetShipCompanyName(order, VJIASOPSetting.UNION_MALL_ID);
            string expressno = myController.GetExpressNo(order);
            string url = "http://lmsedi.vjia.com/SupplierAccept.aspx";
            string data = "";
            XmlDocument doc = new XmlDocument();
            XmlElement rootnode = null, onodes = null, onode = null, onvalue = null;//声明对象
            // Resulting shape: updateinfoforsupplier containing ordermessages containing one
            // ordermessage, whose six children are filled in below.
            rootnode = doc.CreateElement("updateinfoforsupplier"); //创建根元素
            doc.AppendChild(rootnode); //将根节点追加到doc的最后面
            onodes = doc.CreateElement("ordermessages");
            onode = doc.CreateElement("ordermessage");
            onvalue = doc.CreateElement("formcode"); onvalue.InnerText = xorder; onode.AppendChild(onvalue);
            onvalue = doc.CreateElement("status"); onvalue.InnerText = "A3"; onode.AppendChild(onvalue);
            onvalue = doc.CreateElement("rejectreasoncode"); onvalue.InnerText = ""; onode.AppendChild(onvalue);
            onvalue = doc.CreateElement("operatetime"); onvalue.InnerText = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); onode.AppendChild(onvalue);
            onvalue = doc.CreateElement("expresscompanyname"); onvalue.InnerText = shipcompany; onode.AppendChild(onvalue);
            // onode is appended to onodes only after its last child is added, and onodes is
            // appended to the root after that.
            onvalue = doc.CreateElement("dispatchno"); onvalue.InnerText = expressno; onode.AppendChild(onvalue); onodes.AppendChild(onode);
            rootnode.AppendChild(onodes);
            data = doc.InnerXml;
            string backxml = SpRequest(url, VJIASOPSetting.SupplierId, data, VJIASOPSetting.Key, VJIASOPSetting.IV);
        }
        //录入订单相关信息
        public static string SpRequest(string url, string spid, string data, string key,string iv)
        {
            // The XML is DES-encrypted and Base64-encoded, then URL-encoded along with the
            // supplier id. As a result, the form body lcdata=...&supplierid=... holds only ASCII
            // characters, which the ASCII GetBytes call below relies on.
            string inputxml = DesEncode(data, key, iv);
            string submit_spid = System.Web.HttpUtility.UrlEncode(spid, Encoding.UTF8);
            string submit_xml = System.Web.HttpUtility.UrlEncode(inputxml, Encoding.UTF8);
            System.Net.WebRequest WebRequestObject = System.Net.WebRequest.Create(url);
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes("lcdata=" + submit_xml + "&supplierid=" + submit_spid);
            WebRequestObject.Headers.Add("Accept-Language:zh-cn,en-us");
            WebRequestObject.Headers.Set("Pragma", "no-cache");
            // Ten-second timeout; the form is sent as a POST whose content length matches the body
            // bytes.
            WebRequestObject.Timeout = 10000;
            WebRequestObject.Method = "post";
            WebRequestObject.ContentType = "application/x-www-form-urlencoded";
            WebRequestObject.ContentLength = bytes.Length;
            System.IO.Stream os = null;

            // Errors while writing the body are caught here without logging. The response is
            // requested either way, and GetResponse throws if the request failed.
            try
            {
                os = WebRequestObject.GetRequestStream();
                os.Write(bytes, 0, bytes.Length);
                os.Close();
            }
            catch (System.Exception ex)
            { }
            return WebResponse((System.Net.HttpWebRequest)WebRequestObject, Encoding.GetEncoding("utf-8"), key, iv);
        }
        public static string WebResponse(System.Net.HttpWebRequest request, Encoding encoding, string key, string iv)
        {
            // Reads the whole body as text and returns an empty string for an empty body.
            // Otherwise it URL-decodes the text with the given encoding and decrypts it with the
            // same key and IV used for the request.
            System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
            System.IO.StreamReader readerOfMe = new System.IO.StreamReader(response.GetResponseStream());
            string responsetext = readerOfMe.ReadToEnd();
            readerOfMe.Close();
            response.Close();
            if (string.IsNullOrEmpty(responsetext))
            {
                return "";
            }
            responsetext = System.Web.HttpUtility.UrlDecode(responsetext, encoding);
            responsetext = Tools.Instance.DesDecode(responsetext, key, iv);
            return responsetext;
        }
        public static string DesEncode(string data, string key, string iv)
        {
            // Key and IV are the ASCII bytes of the strings. DES needs exactly eight bytes for
            // each, or CreateEncryptor throws.
            byte[] bKey = Encoding.ASCII.GetBytes(key);
            byte[] bIV = Encoding.ASCII.GetBytes(iv);
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            int i = cryptoProvider.KeySize;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(bKey, bIV), CryptoStreamMode.Write);
            // The StreamWriter encodes the text as UTF-8 into the crypto stream. It is flushed
            // before FlushFinalBlock so every character reaches the crypto stream before the
            // padded last block is written.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(cst);
            sw.Write(data);
            sw.Flush();
            cst.FlushFinalBlock();
            sw.Flush();
            // GetBuffer can return an array larger than the data written, so only ms.Length bytes
            // are Base64-encoded.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }
    }
}
