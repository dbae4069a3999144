/*
 * Imports Lazada marketplace orders for five markets into the local order system, and reacts to
 * orders that Lazada later reports as failed or canceled. Download walks each market.
 * DownloadOrderByMarket lists pending orders and passes each one to DownloadOrderDetail. That
 * method maps the Lazada data into an Order through GetOrderDetailById, saves it through
 * OrderController under a new gio order ID, writes several order properties, and then sets the
 * items to packed and gives them invoice numbers. Failed orders go through
 * HandleFailedOrderByMarket, which files a return order with a refund web service and then creates
 * a replacement order that is also posted to a POS service. Lazada order IDs and local gio order
 * IDs are linked through UMOrderBLL and OrderManager lookups, and most errors are logged and
 * mailed instead of thrown, so a batch keeps going past a bad order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnionMallSync.Lazada;
using System.Data;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CalriTra.Lazada;
using Tiger.Common;
using UnionMallBll;

namespace UnionMallSync.Lazada
{
    /// <summary>
    /// Each public operation takes a Lazada market code. The code is passed to every LazadaAPI call
    /// and stored on saved orders as "LAZADA_" plus the code. Errors are mailed along two paths:
    /// Tools.ErrSendMail with a Response, and the private ErrSendMail with sender and recipient
    /// roles looked up per site.
    /// </summary>
    public class LazadaOrder:Handler,ISyncOrder
    {
        /// <summary>
        /// Shared controller used to save orders. MyController creates it on first use, but
        /// GetExpressInfo_New, SendGood and testReadyToShip assign a fresh OrderController to it.
        /// Later MyController reads therefore reuse whichever instance was assigned last.
        /// </summary>
        private OrderController myController;

        /// <summary>
        /// 获取订单列表
        /// </summary>
        /// <param name="market"></param>
        /// <param name="types">pending,failed,ready to ship,</param>
        /// <returns></returns>
        public List<string> GetOrdersList(string market,string types)
        {
           
            // Failure is recognised only by a non-empty errMsg from the API call. The list from
            // that call is returned either way. On error the problem is logged at level "F" and
            // mailed with code 005, with the requested status in Parameter.
            Response response = new Response();

            string errMsg = string.Empty;
            List<string> result = LazadaAPI.instance.GetOrderHeadList(market,types,ref errMsg);
            if (errMsg.Length > 0)
            {
                Log("获取订单列表失败(" + market + "):" + errMsg, "F");

                response.ErrMsg = errMsg;
                response.ErrCode = "005";
                response.Parameter = "GetOrdersID|orderstat:" + types;
                response.IsError = true;
                response.MailTitle = LazadaSetting.site + " 订单列表查询Err ";

                //新建订单发送邮件
                if (response.IsError)
                {
                    // IsError was set just above, so this mail goes out every time errMsg is
                    // non-empty.
                    UnionMallSync.Tools.Instance.ErrSendMail(response, LazadaSetting.site);
                }

                
            }

            return result;
        }

        /// <summary>
        /// Same flow as GetOrdersList, with timeSpane handed to the API unchanged. Within this
        /// class, pending and canceled lists use 7 and failed lists use 30.
        /// </summary>
        public List<string> GetOrdersListByType(string market,string types, int timeSpane)
        {

            Response response = new Response();

            string errMsg = string.Empty;
            List<string> result = LazadaAPI.instance.GetOrderHeadListByType(market, types,timeSpane, ref errMsg);
            if (errMsg.Length > 0)
            {
                Log("获取订单列表失败(" + market + "):" + errMsg, "F");

                response.ErrMsg = errMsg;
                response.ErrCode = "005";
                response.Parameter = "GetOrdersID|orderstat:" + types;
                response.IsError = true;
                response.MailTitle = LazadaSetting.site + " 订单列表查询Err ";

                //新建订单发送邮件
                if (response.IsError)
                {
                    UnionMallSync.Tools.Instance.ErrSendMail(response, LazadaSetting.site);
                }


            }

            return result;
        }


        /// <summary>
        /// Creates the controller on the first read and returns the cached instance after that.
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

        //返回的test是快递单图片的字节码转化的base64字符串
        public bool GetExpressInfo(string market,string gioOrderId,int type,ref string html)
        {
            // Fetches one Lazada document for a gio order. The gio ID is mapped to the Lazada
            // order ID, and the full detail is reloaded only to get the comma-joined orderItemIds.
            // GetDocument is then posted with those IDs. Type 1 asks for "invoice" and type 2 for
            // "shippingLabel"; any other value leaves DocumentType empty. On success html receives
            // the decoded document; on failure it receives the raw response or the exception text,
            // so the bool result decides how to read it.
            try
            {
                string lazadaOrderId=UnionMallBll.UMOrderBLL.Instance.Lazada_GetLazadaOrderId(gioOrderId);
                Order order = new Order();

                string MYClientInfo = string.Empty;//原参数 不使用可传入空字符串
                string orderPayment=string.Empty;//原参数 不使用可传入空字符串
                // Only order.orderItemIds is used from this call; the client info and payment
                // outputs are filled and then discarded.
                GetOrderDetailById(market,lazadaOrderId,ref order,ref MYClientInfo,ref orderPayment);

                string orderItemIds=string.Empty;
                orderItemIds=order.orderItemIds;

                string docStyle=string.Empty;//invoice: 快递单, shippingLabel:打包单
                switch(type)
                {
                    case 1:docStyle="invoice";break;
                    case 2:docStyle="shippingLabel";break;
                }

                List<KeyValuePair<string,string>> paraList=new List<KeyValuePair<string,string>>();
                // The IDs are sent as a bracketed list, e.g. "501,502" becomes "[501,502]".
                KeyValuePair<string,string> para1=new KeyValuePair<string,string>("OrderItemIds",GetOrderItemsArrayList(orderItemIds));
                KeyValuePair<string,string> para2=new KeyValuePair<string,string>("DocumentType",docStyle);
                paraList.Add(para1);
                paraList.Add(para2);
                string result=LazadaWebUtil.instance.MakeReuqestByPost(market,"GetDocument",paraList);
                // The raw body is checked for the text "SuccessResponse" before parsing. After
                // that, the path SuccessResponse.Body.Document.File must exist; otherwise the
                // casts or the indexing throw, and the catch returns the exception text.
                if (result.Contains("SuccessResponse")) 
                {
                    JObject tempA = (JObject)JObject.Parse(result);
                    JObject tempB = (JObject)tempA["SuccessResponse"];
                    JObject tempC = (JObject)tempB["Body"];
                    JObject tempD = (JObject)tempC["Document"];

                    string file1= tempD["File"].ToString();
                    // The base64 File value is decoded as UTF-8 text, so html holds the document
                    // content as a string rather than as base64.
                    string html1 = LazadaWebUtil.instance.DecodeBase64(System.Text.Encoding.UTF8, file1);
                    html = html1;
                    return true;
                }
                else
                {
                    html=result;
                    return false;
                }
                
            }
            catch(Exception ex)
            {
               html=ex.ToString();
               return false;
            }
        }
        
        //获取快递单打包单，并设置invoiceNumber
        public bool GetExpressInfo_New(string market, string gioOrderId,ref string invoice,ref string ship,ref string errMsg)
        {
            // Loads the order's item IDs, assigns invoice numbers to the items, then fetches the
            // invoice and the shipping label through GetExpressInfoByType. Both outputs are
            // cleared first, and true means both documents were retrieved. If either request
            // fails, its raw response is moved into errMsg and that output is emptied, so error
            // text does not stay in invoice or ship.
            try
            {
                invoice = string.Empty;
                ship = string.Empty;

                string lazadaOrderId = UnionMallBll.UMOrderBLL.Instance.Lazada_GetLazadaOrderId(gioOrderId);
                Order order = new Order();

                string MYClientInfo = string.Empty;//原参数 不使用可传入空字符串
                string orderPayment = string.Empty;//原参数 不使用可传入空字符串
                GetOrderDetailById(market, lazadaOrderId, ref order, ref MYClientInfo, ref orderPayment);

                string orderItemIds = string.Empty;
                orderItemIds = order.orderItemIds;

                myController = new OrderController();

                string trackNumber = myController.GetExpressNo(gioOrderId);

                // SetInvoiceNumber writes the gio ID, without its "GIOCNU" prefix, onto each item
                // and reports its own failures by log and mail.
                bool result = SetInvoiceNumber(market, order.orderItemIds, gioOrderId, ref errMsg);

                //设置invoiceNumber成功后，获取快递单
                result=GetExpressInfoByType(market,1,orderItemIds,ref invoice);
                if (result == false)
                {
                    errMsg = invoice;
                    invoice = string.Empty;
                    return false;
                }

                //在获取打包单
                result = GetExpressInfoByType(market, 2, orderItemIds,ref ship);
                if (result == false)
                {
                    errMsg = ship;
                    ship = string.Empty;
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                errMsg=ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Sends the same GetDocument request as GetExpressInfo but takes the comma-joined item IDs
        /// directly, so there is no order lookup and no detail reload. content follows the same
        /// rule: the decoded document on true, the raw response or exception text on false.
        /// </summary>
        public bool GetExpressInfoByType(string market,int type,string itemOrderIds,ref string content)
        {
            try
            {
                string docStyle = string.Empty;//invoice: 快递单, shippingLabel:打包单
                switch (type)
                {
                    case 1: docStyle = "invoice"; break;
                    case 2: docStyle = "shippingLabel"; break;
                }

                List<KeyValuePair<string, string>> paraList = new List<KeyValuePair<string, string>>();
                KeyValuePair<string, string> para1 = new KeyValuePair<string, string>("OrderItemIds", GetOrderItemsArrayList(itemOrderIds));
                KeyValuePair<string, string> para2 = new KeyValuePair<string, string>("DocumentType", docStyle);
                paraList.Add(para1);
                paraList.Add(para2);
                string result = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetDocument", paraList);
                if (result.Contains("SuccessResponse"))
                {
                    JObject tempA = (JObject)JObject.Parse(result);
                    JObject tempB = (JObject)tempA["SuccessResponse"];
                    JObject tempC = (JObject)tempB["Body"];
                    JObject tempD = (JObject)tempC["Document"];

                    string file1 = tempD["File"].ToString();
                    string html1 = LazadaWebUtil.instance.DecodeBase64(System.Text.Encoding.UTF8, file1);
                    content = html1;
                    return true;
                }
                else
                {
                    content = result;
                    return false;
                }

            }
            catch (Exception ex)
            {
                content = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Wraps the comma-joined IDs in square brackets with no trimming or quoting; an empty
        /// input gives "[]".
        /// </summary>
        public string GetOrderItemsArrayList(string orderitemsList)
        {
            string result = string.Empty;
            result = "[" + orderitemsList + "]";
            return result;
        }

        /// <summary>
        /// Maps a Lazada order into order. The first entry returned by the API supplies the order
        /// ID, remarks, payment method, creation time, postcode and shipping fee. Receiver name,
        /// address and phones come from a fixed key/value table, not from the buyer; the buyer's
        /// address, name and phones go into MYClientInfo instead. Items and amounts come from
        /// GetOrderItemsByOrderIDNew. Nothing is thrown: every failure is stored as text in
        /// order.genOrderError and the method returns early, so callers must check that field.
        /// </summary>
        public void GetOrderDetailById(string market,string orderID, ref Order order, ref string MYClientInfo, ref string orderPayment)
        {
            // Reset first, so an early return leaves the client info empty instead of keeping a
            // caller's old value.
            MYClientInfo = string.Empty;
            try
            {
                string errMessage = string.Empty;
                List<LazadaOrderModel> orderDetail = LazadaAPI.instance.GetOrderDetailById(market,orderID,ref errMessage);
                // A null list means the API call failed, and its message becomes the order error.
                if (orderDetail == null)
                {
                    order.genOrderError = errMessage;
                    return;
                }

                // Only the first entry of the returned list is used.
                LazadaOrderModel orderSingle = orderDetail[0];

                order.marketID = market;
                order.deal_code = orderSingle.OrderId;
                order.Remark = orderSingle.Remarks;
                // A fixed payment description is stored for every order; the real Lazada payment
                // method goes into pay_type and orderPayment.
                order.dealPayTypeDesc = "PayOneer";
                order.pay_type = orderSingle.PaymentMethod;//映射管家婆 lazada 的方式为coollectOnDelivery。
				                                //C20线上Lazada的COD是不走PayOneer的，是直接线下货到付款。管家婆需要映射一个大类来订1.T单
                orderPayment = orderSingle.PaymentMethod;
                
                order.create_time = orderSingle.CreatedAt;
                // No separate payment time is read; the creation time is used for both.
                order.pay_time = orderSingle.CreatedAt;

                if (order.receive_tel == null) order.receive_tel = order.receive_mobile;
                order.buyer_uin = order.receive_mobile + "@selbevo.example";

                order.receive_postcode = orderSingle.addressShipping.PostCode;

                // Rows are found with DataTable.Select on the "keys" column and read from the
                // "value" column. Each of the six keys below must exist; otherwise the [0] index
                // throws, and the catch records it as the order error.
                DataTable dtCnInfo=UnionMallBll.UMOrderBLL.Instance.Lazada_GetCNAddress();
                string addr = string.Empty;
                if (orderSingle.addressShipping.Address1 != null && orderSingle.addressShipping.Address1.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address1 + ",";
                }
                if (orderSingle.addressShipping.Address2 != null && orderSingle.addressShipping.Address2.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address2 + ",";
                }
                if (orderSingle.addressShipping.Address3 != null && orderSingle.addressShipping.Address3.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address3 + ",";
                }
                if (orderSingle.addressShipping.Address4 != null && orderSingle.addressShipping.Address4.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address4 + ",";
                }



                if (addr.Length > 0)
                {
                    addr = addr.Substring(0, addr.Length - 1);
                }
                // The name is first and last name joined by a space. The phone is the shipping
                // Phone and the billing Phone2 joined by a comma even when one of them is empty,
                // e.g. "0123,".
                string clientName = orderSingle.addressShipping.FirstName + " " + orderSingle.addressShipping.LastName;
                string clientPhone = orderSingle.addressShipping.Phone + "," + orderSingle.addressBilling.Phone2;


                // Object literal with unquoted keys, built by concatenation. SaveOrderNumber later
                // parses it with Json.NET to read OrderNumber, and Lazada_UpdateClientAddress
                // stores it as the client address.
                MYClientInfo = "{address:\"" + addr + "\",name:\"" + clientName + "\",phone:\"" + clientPhone + "\",Market:\"" + market + "\",OrderNumber:\"" + orderSingle.OrderNumber + "\"}";

                DataRow drCnAddress = dtCnInfo.Select("keys = 'CNAddress'")[0];
                DataRow drCnCity = dtCnInfo.Select("keys = 'CNCity'")[0];
                DataRow drCnProvince = dtCnInfo.Select("keys = 'CNProvince'")[0];
                DataRow drCnArea = dtCnInfo.Select("keys = 'CNArea'")[0];
                DataRow drCnPhone = dtCnInfo.Select("keys = 'CNPhone'")[0];
                DataRow drCnName = dtCnInfo.Select("keys = 'CNName'")[0];

                // The local receiver is the fixed domestic contact from the table, not the Lazada
                // buyer.
                order.receive_addr = drCnAddress["value"].ToString();
                order.province = drCnProvince["value"].ToString();
                order.city = drCnCity["value"].ToString();
                order.district = drCnArea["value"].ToString();
                order.receive_mobile = drCnPhone["value"].ToString();
                order.receive_name = drCnName["value"].ToString();
                order.receive_tel = drCnPhone["value"].ToString();
                order.buyer_name = drCnName["value"].ToString();

                decimal allVoucherAmount = 0;//折扣

                string errMsg = string.Empty;
                //根据订单号获取订单详情
                decimal totalAmount = 0;
                // The "New" item loader skips items shipped as "own warehouse", adds each
                // remaining PaidPrice to totalAmount, and decides how vouchers count toward the
                // discount.
                bool result=this.GetOrderItemsByOrderIDNew(market,orderID, ref order, ref totalAmount, ref allVoucherAmount, ref errMsg);
                if (result == false)
                {
                    order.genOrderError = errMsg;
                    return;
                }
                // An empty item list with a zero total, as when every item was skipped as own
                // warehouse, marks the order "own warehouse". DownloadOrderDetail treats that
                // exact text as a silent skip.
                if (totalAmount == 0&&order.item_list.Count==0)
                {
                    order.genOrderError = "own warehouse";
                    return ;
                }
                order.cuponfee = allVoucherAmount;//优惠金额

                string itemInfos = string.Empty;
                // Collects the Lazada item IDs, e.g. items 501 and 502 give "501,502". Packed
                // status, invoice numbers and document requests are later sent for this string.
                foreach (OrderItem oItem in order.item_list)
                {
                    itemInfos = itemInfos + oItem.itemOrderId + ",";
                }

                if (itemInfos.Length > 0)
                {
                    itemInfos = itemInfos.Substring(0, itemInfos.Length - 1);//orderItemids 用于设置invoicenumber和获取打包单和快递单
                }

                order.orderItemIds = itemInfos;
                // Convert.ToDecimal throws on a non-numeric fee, and the catch turns that into
                // genOrderError.
                order.freight = Convert.ToDecimal(orderSingle.ShippingFee);//运费
                order.totalCash = totalAmount;
            }
            catch (Exception ex)
            {
                order.genOrderError = ex.ToString();
            }
        }

        /// <summary>
        /// Variant used when re-ordering a failed delivery. It follows GetOrderDetailById with
        /// three differences. First, the receiver is a fixed cross-border center label for the
        /// market, with the name from the RebuyUser row and with phones and buyer name emptied.
        /// Second, items come from GetWareHouseOrderItemsByOrderID, which keeps every item and sums
        /// ItemPrice. Third, a zero total is flagged "not own warehouse" instead of "own
        /// warehouse".
        /// </summary>
        public void GetOrderDetailById_WareHouse(string market, string orderID, ref Order order, ref string MYClientInfo, ref string orderPayment)
        {
            MYClientInfo = string.Empty;
            try
            {
                string errMessage = string.Empty;
                List<LazadaOrderModel> orderDetail = LazadaAPI.instance.GetOrderDetailById(market, orderID, ref errMessage);
                if (orderDetail == null)
                {
                    order.genOrderError = errMessage;
                    return;
                }

                LazadaOrderModel orderSingle = orderDetail[0];

                order.marketID = market;
                order.deal_code = orderSingle.OrderId;
                order.Remark = orderSingle.Remarks;
                order.dealPayTypeDesc = "PayOneer";
                order.pay_type = orderSingle.PaymentMethod;//映射管家婆 lazada 的方式为coollectOnDelivery。
                //C20线上Lazada的COD是不走PayOneer的，是直接线下货到付款。管家婆需要映射一个大类来订1.T单
                orderPayment = orderSingle.PaymentMethod;

                order.create_time = orderSingle.CreatedAt;
                order.pay_time = orderSingle.CreatedAt;

                if (order.receive_tel == null) order.receive_tel = order.receive_mobile;
                order.buyer_uin = order.receive_mobile + "@selbevo.example";

                order.receive_postcode = orderSingle.addressShipping.PostCode;

                // Only the RebuyUser row of this table is read.
                DataTable dtCnInfo = UnionMallBll.UMProductBLL.Instance.Lazada_GetRebuyAddressInfo();
                string addr = string.Empty;
                if (orderSingle.addressShipping.Address1 != null && orderSingle.addressShipping.Address1.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address1 + ",";
                }
                if (orderSingle.addressShipping.Address2 != null && orderSingle.addressShipping.Address2.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address2 + ",";
                }
                if (orderSingle.addressShipping.Address3 != null && orderSingle.addressShipping.Address3.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address3 + ",";
                }
                if (orderSingle.addressShipping.Address4 != null && orderSingle.addressShipping.Address4.Length > 0)
                {
                    addr = addr + orderSingle.addressShipping.Address4 + ",";
                }



                if (addr.Length > 0)
                {
                    addr = addr.Substring(0, addr.Length - 1);
                }
                string clientName = orderSingle.addressShipping.FirstName + " " + orderSingle.addressShipping.LastName;
                string clientPhone = orderSingle.addressShipping.Phone + "," + orderSingle.addressBilling.Phone2;


                MYClientInfo = "{address:\"" + addr + "\",name:\"" + clientName + "\",phone:\"" + clientPhone + "\",Market:\"" + market + "\",OrderNumber:\"" + orderSingle.OrderNumber + "\"}";

                DataRow drCnAddress = dtCnInfo.Select("keys = 'RebuyUser'")[0];

                // Built from the market code, e.g. a market value "MY" gives "LAZADA_MY的跨境中心".
                // Province and city are fixed strings, and district and phones are empty.
                order.receive_addr = "LAZADA_"+market+"的跨境中心";
                order.province = "广东";
                order.city = "深圳";
                order.district = string.Empty;
                order.receive_mobile = string.Empty;
                order.receive_name =  drCnAddress["value"].ToString();
                order.receive_tel = string.Empty;
                order.buyer_name = string.Empty  ;

                decimal allVoucherAmount = 0;//折扣

                string errMsg = string.Empty;
                //根据订单号获取订单详情
                decimal totalAmount = 0;
                bool result = this.GetWareHouseOrderItemsByOrderID(market, orderID, ref order, ref totalAmount, ref allVoucherAmount, ref errMsg);
                if (result == false)
                {
                    order.genOrderError = errMsg;
                    return;
                }

                // Here totalAmount is the sum of ItemPrice over every item, so zero means no item
                // carried a price.
                if (totalAmount == 0)
                {
                    order.genOrderError = "not own warehouse";
                    return;
                }
                order.cuponfee = allVoucherAmount;//优惠金额

                string itemInfos = string.Empty;
                foreach (OrderItem oItem in order.item_list)
                {
                    itemInfos = itemInfos + oItem.itemOrderId + ",";
                }

                if (itemInfos.Length > 0)
                {
                    itemInfos = itemInfos.Substring(0, itemInfos.Length - 1);//orderItemids 用于设置invoicenumber和获取打包单和快递单
                }

                order.orderItemIds = itemInfos;
                order.freight = Convert.ToDecimal(orderSingle.ShippingFee);//运费
                order.totalCash = totalAmount;
            }
            catch (Exception ex)
            {
                order.genOrderError = ex.ToString();
            }
        }

        /// <summary>
        /// Runs the detail mapping on a fresh Order and discards the result; nothing is saved,
        /// logged or returned.
        /// </summary>
        public void TestGetOrderDetail(string market, string Orderid)
        {
            string MYClientInfo = string.Empty;
            Order order = new Order();
            string orderPayment = string.Empty;
            GetOrderDetailById(market, Orderid, ref order, ref MYClientInfo, ref orderPayment);
        }

        /// <summary>
        /// Imports one Lazada order. An order already linked to a gio ID is skipped. Otherwise the
        /// detail is mapped and the order is saved under a new gio ID. THOLD, market, Lazada order
        /// number and client address are then written, each in its own try, so a failure marks the
        /// order WRONG and sends mail without stopping the later steps. Finally the items are set
        /// to packed and, if that works, given invoice numbers.
        /// </summary>
        public void DownloadOrderDetail(string market,string orderID)
        {

             
            string gioOrderID=Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(LazadaSetting.site,orderID);
            // One specific gio ID is let through even though it already exists; every other linked
            // order stops here.
            if (!string.IsNullOrEmpty(gioOrderID)&&gioOrderID!= "GIOCNU0009274381")
            {
                return;
            }
            string MYClientInfo = string.Empty;
            string orderPayment = string.Empty;
            Order order = new Order();
            GetOrderDetailById(market,orderID, ref order, ref  MYClientInfo, ref  orderPayment);

            // gioOrderID here is the result of the first lookup, which is empty for a new order.
            Log(LazadaSetting.site + "_" + market + " 订单号:" + gioOrderID+" info:"+MYClientInfo);

            // GetOrderDetailById sets this text when no cross-border item remains, so such orders
            // are dropped without mail.
            if (order.genOrderError != null && order.genOrderError == "own warehouse")
            {
                return;//只拉取跨境部分的单据 
            }

            // Any other error text is mailed with the Lazada order ID, and the order is not saved.
            if (order.genOrderError.Length>0)
            {
                UnionMallSync.Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site+"_"+market+" 拉单出错 订单号:" + orderID, "", "",
                    order.genOrderError, orderID, LazadaSetting.site+"拉单出错 订单号:" + orderID, true), LazadaSetting.site);
                return;
            }

            // The lookup is repeated with deal_code, the Lazada order ID from the detail, right
            // before saving. If it now returns an ID other than the one handled on the next line,
            // nothing below runs.
            gioOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, order.deal_code);//这里再取一次单是为了防止如果出现同一个订单并发的情况

            // The named gio ID is saved again under that same ID; only an empty lookup leads to a
            // newly generated ID.
            if (string.IsNullOrEmpty(gioOrderID)||gioOrderID== "GIOCNU0009205544")//0009205544单每次周期都需要写新新单 程序执行完成一次
            {
                if (gioOrderID != "GIOCNU0009205544")
                {
                   gioOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID("CN");
                }
                Log(LazadaSetting.site + "_" + market + " 拉单开始:" + gioOrderID + ":" + order.deal_code);
                try
                {
                    // If SaveOrder throws, the order is marked WRONG and mailed, but the property
                    // and status steps below still run with the same gio ID.
                    MyController.SaveOrder(order, gioOrderID, LazadaSetting.site);
                }
                catch (Exception ex)
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOrderID + ":" + order.deal_code + " MyController.SaveOrder出错";
                    Log(errTitle);
                    Response res = new Response();
                    res.MailTitle = errTitle;
                    res.ErrMsg = errTitle;
                    Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                }
                Log(LazadaSetting.site + "_" + market + " 拉单完成:" + gioOrderID + ":" + order.deal_code);
                try
                {
                    // THOLD is written with the current time once saving has been attempted.
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "THOLD", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                }
                catch (Exception ex)
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOrderID + ":" + order.deal_code + " 添加THOLD出错";
                    Log(errTitle);
                    Response res = new Response();
                    res.MailTitle = errTitle;
                    res.ErrMsg = errTitle;
                    Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                }

                try
                {
                    // Stores "LAZADA_" plus the market. SendGood reads this back and strips the
                    // prefix to recover the market. The error title names it SFROM, the property
                    // that HandleFailedOrderByMarket requires.
                    UnionMallBll.UMOrderBLL.Instance.Lazada_UpdateOrderMarket(gioOrderID, "LAZADA_" + market);//将MARKET写入数据库
                }
                catch (Exception ex)
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOrderID + ":" + order.deal_code + " 添加SFROM出错";
                    Log(errTitle);
                    Response res = new Response();
                    res.MailTitle = errTitle;
                    res.ErrMsg = errTitle;
                    Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                }

                try
                {
                    // Parses OrderNumber out of the client info string and stores it as the Lazada
                    // order number, which the error title calls LZDON.
                    SaveOrderNumber(gioOrderID, MYClientInfo);
                }
                catch (Exception ex)
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOrderID + ":" + order.deal_code + " 添加LZDON(LAZADA订单号码)出错";
                    Log(errTitle);
                    Response res = new Response();
                    res.MailTitle = errTitle;
                    res.ErrMsg = errTitle;
                    Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                }


                try
                {
                    UnionMallBll.UMOrderBLL.Instance.Lazada_UpdateClientAddress(gioOrderID, MYClientInfo);
                }
                catch (Exception ex)
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                    string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOrderID + ":" + order.deal_code + " 添加LZDAD(LAZADA客人地址)出错";
                    Log(errTitle);
                    Response res = new Response();
                    res.MailTitle = errTitle;
                    res.ErrMsg = errTitle;
                    Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                }

                //设置pakaged状态
                string message = string.Empty;
                message = string.Empty;
                // Packed status is requested for all item IDs at once. Invoice numbers are set
                // only when that succeeds, and SetInvoiceNumber logs and mails its own failures.
                bool result = this.SetStatusToPacked(market, gioOrderID, order.orderItemIds, ref message);
                if (result == false)
                {
                    Log(LazadaSetting.site + "_" + market + " 设置pakaged失败:" + message);
                    UnionMallSync.Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 设置pakaged失败 " + gioOrderID + ":" + order.deal_code, "", "",
                    message, orderID, LazadaSetting.site + "_" + market + " 设置pakaged失败" + gioOrderID + ":" + order.deal_code, true), LazadaSetting.site);
                }
                else
                {
                    Log(LazadaSetting.site + "_" + market + " 设置pakaged完成:" + gioOrderID + ":" + order.deal_code);

                    //设置InvoiceNumber
                    bool invoiceNumberResult = SetInvoiceNumber(market, order.orderItemIds, gioOrderID,ref message);
                }
            }
        }

        /// <summary>
        /// Requests the invoice (type 1) and the shipping label (type 2) for an already mapped
        /// order; both results stay in local variables.
        /// </summary>
        public void SaveExpressInfo(string market,string gioOrderID,Order order)
        {
            string res = string.Empty;
            bool result = this.GetExpressInfoByType(market, 1, order.orderItemIds, ref res);

            string res1 = string.Empty;
            result = this.GetExpressInfoByType(market, 2, order.orderItemIds,ref res1);
        }

        /// <summary>
        /// Sets one invoice number on every item of an order: the gio ID with each "GIOCNU"
        /// removed, e.g. "GIOCNU12345" gives "12345". A comma list is split and sent item by item,
        /// stopping at the first failure with a log, a mail and false; items handled before that
        /// keep their number. Without a comma, the whole string is sent as a single item ID, so an
        /// empty list sends an empty ID.
        /// </summary>
        public bool SetInvoiceNumber(string market,string orderItemIds,string gioOrder,ref string message)
        {
            string invoiceNumber = gioOrder.Replace("GIOCNU", "");
            if (orderItemIds.Contains(","))
            {
                string[] arry = orderItemIds.Split(',');
                foreach (string s in arry)
                {
                   bool result= LazadaAPI.instance.SetInvoiceNumber(market,s, invoiceNumber,ref message);
                   if (result == false)
                   {
                       string errTitle = LazadaSetting.site + "_" + market + "设置invoiceNumber失败 订单号:" + gioOrder + " orderItemid:" + s + " err:"+message;
                       Log(errTitle);
                       UnionMallSync.Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 设置invoiceNumber失败", "", "",
                       errTitle, gioOrder, LazadaSetting.site + "_" + market + " 设置invoiceNumber失败", true), LazadaSetting.site);
                       
                       return false;
                   }
                   else
                   {
                       Log(LazadaSetting.site + "_" + market + " 设置invoiceNumber成功 订单号:" + orderItemIds+" orderItemid:"+s);
                   }
                }
            }
            else
            {
                bool result = LazadaAPI.instance.SetInvoiceNumber(market, orderItemIds, invoiceNumber, ref message);
                if (result == false)
                {
                    string errTitle = LazadaSetting.site + "_" + market + "设置invoiceNumber失败 订单号:" + gioOrder + " orderItemid:" + orderItemIds + " err:" + message;
                    Log(errTitle);
                    UnionMallSync.Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " 设置invoiceNumber失败", "", "",
                    errTitle, gioOrder, LazadaSetting.site + "_" + market + " 设置invoiceNumber失败", true), LazadaSetting.site);

                    return false;
                }
                else
                {
                    Log(LazadaSetting.site + "_" + market + " 设置invoiceNumber成功 订单号:" + orderItemIds + " orderItemid:" + orderItemIds);
                }
            }
                return true;
        }

        /// <summary>
        /// 保存LZDON
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="json"></param>
        public void SaveOrderNumber(string orderId, string json)
        {
            // Every slash and backslash is stripped before parsing, and the number is read from
            // the cleaned text. A missing OrderNumber or unparsable text throws; the callers catch
            // that and mark the order WRONG.
            string tempjson = json.Replace("/", "").Replace("\\", "");
            JObject tempA = (JObject)JObject.Parse(tempjson);
            string lzdon = tempA["OrderNumber"].ToString();
            UnionMallBll.UMOrderBLL.Instance.Lazada_UpdateOrderNumber(orderId, lzdon);
        }

        /// <summary>
        /// 根据OrderID获取订单的详细信息
        /// 获取订单的详细信息
        /// </summary>
        /// <param name="market"></param>
        /// <param name="orderID"></param>
        /// <param name="order"></param>
        /// <param name="allVoucherAmount"></param>
        /// <param name="message"></param>
        /// <returns></returns>

        public bool GetOrderItemsByOrderID(string market,string orderID,ref Order order ,ref decimal allVoucherAmount,ref string message)
        {
            // Earlier item loader. Every item is added at ItemPrice with quantity 1, and each
            // VoucherAmount is added to allVoucherAmount. No total is returned and no shipping
            // type is filtered.
            try
            {
                string errMessage = string.Empty;
                List<LazadaOrderItem> itemsInfo = LazadaAPI.instance.GetOrderItemList(market, orderID, ref errMessage);
                if (itemsInfo == null)
                {
                    message = errMessage;
                    return false;
                }
                foreach (LazadaOrderItem temp in itemsInfo)
                {
                    string shopSku = temp.ShopSku;
                    string product_Name = temp.Name;

                    decimal payPrice = Convert.ToDecimal(temp.ItemPrice);
                    
                    // Every item is recorded with quantity 1.
                    int num = 1;
                    
                    decimal voucherAmount = Convert.ToDecimal(temp.VoucherAmount);
                    allVoucherAmount = allVoucherAmount + voucherAmount;
                    //根据shopsku的sku列表
                    string itemSku = UnionMallBll.UMOrderBLL.Instance.Lazada_GetSkuByShopSku(temp.ShopSku, market,false);//获取shopsku对应的sku
                    // An empty sku from the ShopSku mapping stops the load with false. Items
                    // already added stay in order.item_list, and the ref totals already include
                    // them.
                    if (itemSku.Length == 0)
                    {
                        message = "无法获取sku :" + temp.ShopSku;
                        return false;
                    }
                    OrderItem orderItem = new OrderItem(itemSku, 0, payPrice, num,
                        product_Name, shopSku);

                    orderItem.itemOrderId = temp.OrderItemId;
                    order.item_list.Add(orderItem);
                }

                return true;
            }
            catch(Exception ex)
            {
                message= ex.ToString();
                return  false;
            }
        }

        /// <summary>
        /// Item loader for re-orders. It keeps every item, adds ItemPrice to totalAmount and
        /// VoucherAmount to allVoucherAmount, and prices each item at ItemPrice. Both totals
        /// accumulate onto the values the caller passed in.
        /// </summary>
        public bool GetWareHouseOrderItemsByOrderID(string market, string orderID, ref Order order, ref decimal totalAmount, ref decimal allVoucherAmount, ref string message)
        {
            try
            {
                string errMessage = string.Empty;
                List<LazadaOrderItem> itemsInfo = LazadaAPI.instance.GetOrderItemList(market, orderID, ref errMessage);
                if (itemsInfo == null)
                {
                    message = errMessage;
                    return false;
                }

                foreach (LazadaOrderItem temp in itemsInfo)
                {
                    string shopSku = temp.ShopSku;
                    string product_Name = temp.Name;

                    decimal payPrice = Convert.ToDecimal(temp.ItemPrice);
                    int num = 1;

                    totalAmount = totalAmount + payPrice;
                    decimal voucherAmount = Convert.ToDecimal(temp.VoucherAmount);
                    allVoucherAmount = allVoucherAmount + voucherAmount;

                    //根据shopsku的sku列表
                    string itemSku = UnionMallBll.UMOrderBLL.Instance.Lazada_GetSkuByShopSku(temp.ShopSku, market,false);//获取shopsku对应的sku
                    if (itemSku.Length == 0)
                    {
                        message = "无法获取sku :" + temp.ShopSku;
                        return false;
                    }
                    OrderItem orderItem = new OrderItem(itemSku, 0, payPrice, num,
                        product_Name, shopSku);

                    orderItem.itemOrderId = temp.OrderItemId;
                    order.item_list.Add(orderItem);
                }

                return true;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
        }


        /// <summary>
        /// Returns a copy of the API's item list. On failure it returns an empty list and sets
        /// message, so an empty result must be read together with message.
        /// </summary>
        public List<LazadaOrderItem> GetWareHouseOrderItems(string market, string orderID, ref string message)
        {
            message = string.Empty;
            List<LazadaOrderItem> lazadaOrderItems = new List<LazadaOrderItem>();
            try
            {
                string errMessage = string.Empty;
                List<LazadaOrderItem> itemsInfo = LazadaAPI.instance.GetOrderItemList(market, orderID, ref errMessage);
                if (itemsInfo == null)
                {
                    message = errMessage;
                    return lazadaOrderItems;
                }


                foreach (LazadaOrderItem temp in itemsInfo)
                {
                    lazadaOrderItems.Add(temp);
                }

                return lazadaOrderItems;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return lazadaOrderItems;
            }
        }

        /// <summary>
        /// Item loader for normal imports. Items whose ShippingType is "own warehouse", in any
        /// letter case, are skipped. Each kept item is priced at PaidPrice with quantity 1, adds
        /// PaidPrice to totalAmount, and keeps VoucherAmount in item_AdjustPrice. The load stops
        /// with false at the first ShopSku that has no local sku.
        /// </summary>
        public bool GetOrderItemsByOrderIDNew(string market, string orderID, ref Order order, ref decimal totalAmount, ref decimal allVoucherAmount, ref string message)
        {
            try
            {
                string errMessage = string.Empty;
                List<LazadaOrderItem> itemsInfo = LazadaAPI.instance.GetOrderItemList(market, orderID, ref errMessage);
                if (itemsInfo == null)
                {
                    message = errMessage;
                    return false;
                }


                foreach (LazadaOrderItem temp in itemsInfo)
                {

                    // A null ShippingType throws here, and the catch returns false with the
                    // exception text.
                    if (temp.ShippingType.ToLower() == "own warehouse")
                    {
                        continue;
                    }

                    string shopSku = temp.ShopSku;
                    string product_Name = temp.Name;

                    decimal payPrice = Convert.ToDecimal(temp.ItemPrice);

                    decimal paidPrice= Convert.ToDecimal(temp.PaidPrice);

                    decimal promoAmount = Convert.ToDecimal(temp.VoucherAmount);
                    int num = 1;

                    // When ItemPrice equals PaidPrice plus VoucherAmount, the voucher is counted
                    // once per order, because it is added only while allVoucherAmount is still
                    // zero. Example: two items, each with ItemPrice 100, PaidPrice 90 and
                    // VoucherAmount 10, add 10 and then 0, so the discount is 10 and totalAmount
                    // is 180. If the prices do not balance, e.g. ItemPrice 100, PaidPrice 95 and
                    // VoucherAmount 10, every item's voucher is added, giving 20 for two such
                    // items.
                    if (payPrice == paidPrice + promoAmount)
                    {
                        if (allVoucherAmount == 0&&promoAmount>0)
                        {
                            allVoucherAmount = allVoucherAmount + promoAmount + 0;
                        }
                        else allVoucherAmount = allVoucherAmount + 0;
                    }
                    else
                    {
                        allVoucherAmount = allVoucherAmount + promoAmount;
                    }

                    totalAmount = totalAmount + paidPrice * num;
                    string itemSku = UnionMallBll.UMOrderBLL.Instance.Lazada_GetSkuByShopSku(temp.ShopSku, market,false);//获取shopsku对应的sku
                    if (itemSku.Length == 0)
                    {
                        message = "无法获取sku :" + temp.ShopSku;
                        return false;
                    }
                    // The local item price is PaidPrice, the amount after the voucher; the voucher
                    // itself goes into item_AdjustPrice.
                    OrderItem orderItem = new OrderItem(itemSku, 0, paidPrice, num,
                        product_Name, shopSku);
                    orderItem.item_AdjustPrice = promoAmount;
                    orderItem.itemOrderId = temp.OrderItemId;
                    order.item_list.Add(orderItem);
                }

                return true;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Same as GetWareHouseOrderItems: the raw API items, or an empty list with message set on
        /// failure.
        /// </summary>
        public List<LazadaOrderItem> GetOrderItems_test(string market, string orderID, ref string message)
        {
            message = string.Empty;
            List<LazadaOrderItem> lazadaOrderItems = new List<LazadaOrderItem>();
            try
            {
                string errMessage = string.Empty;
                List<LazadaOrderItem> itemsInfo = LazadaAPI.instance.GetOrderItemList(market, orderID,ref errMessage);
                if (itemsInfo == null)
                {
                    message = errMessage;
                    return lazadaOrderItems;
                }


                foreach (LazadaOrderItem temp in itemsInfo)
                {
                    lazadaOrderItems.Add(temp);
                }

                return lazadaOrderItems;
            }
            catch (Exception ex)
            {
                message= ex.ToString();
                return  lazadaOrderItems;
            }
        }

        /// <summary>
        /// Runs the import for the five markets, then the failed-order and canceled-order passes.
        /// Each call sits in its own try with an empty catch, so an exception in one market or pass
        /// is dropped silently and the next one still runs. Per-order problems are mailed lower
        /// down.
        /// </summary>
        public void Download()
        {
            Log(LazadaSetting.site+"拉单程序开始");

            //lazada马来
            try
            {
                this.DownloadOrderByMarket(LazadaSetting.market_MY);
            }
            catch (Exception ex)
            {

            }

            //lazada新加坡
            try
            {
                this.DownloadOrderByMarket(LazadaSetting.market_SG);
            }
            catch (Exception ex)
            {

            }

            //lazada印度尼西亚
            try
            {
                this.DownloadOrderByMarket(LazadaSetting.market_ID);
            }
            catch (Exception ex)
            {

            }

            //lazada泰国
            try
            {
                this.DownloadOrderByMarket(LazadaSetting.market_TH);
            }
            catch (Exception ex)
            {

            }

            //lazada菲律宾
            try
            {
                this.DownloadOrderByMarket(LazadaSetting.market_PH);
            }
            catch (Exception ex)
            {

            }

            Log(LazadaSetting.site+"拉单程序结束");

            try
            {
                this.GetFailedOrder();
            }
            catch (Exception ex)
            {

            }

            try
            {
                this.GetCancelOrder();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Handles failed deliveries market by market with no try around each call, so an exception
        /// in one market ends this pass; Download then swallows it.
        /// </summary>
        public void GetFailedOrder()
        {
            Log(LazadaSetting.site + "拉投递失败订单程序开始");

            this.DownloadFailedOrderByMarket(LazadaSetting.market_MY);
            this.DownloadFailedOrderByMarket(LazadaSetting.market_SG);
            this.DownloadFailedOrderByMarket(LazadaSetting.market_ID);
            this.DownloadFailedOrderByMarket(LazadaSetting.market_TH);
            this.DownloadFailedOrderByMarket(LazadaSetting.market_PH);

            Log(LazadaSetting.site + "拉投递失败订单程序结束");
        }

        /// <summary>
        /// Handles canceled orders per market in the same fixed order, again with no try around
        /// each market.
        /// </summary>
        public void GetCancelOrder()
        {
            Log(LazadaSetting.site + "拉Cancel订单程序开始");

            this.DownloadCancelOrderByMarket(LazadaSetting.market_MY);
            this.DownloadCancelOrderByMarket(LazadaSetting.market_SG);
            this.DownloadCancelOrderByMarket(LazadaSetting.market_ID);
            this.DownloadCancelOrderByMarket(LazadaSetting.market_TH);
            this.DownloadCancelOrderByMarket(LazadaSetting.market_PH);

            Log(LazadaSetting.site + "拉Cancel订单程序结束");
        }

        public void DownloadOrderByMarket(string market)
        {
            // Fetches pending orders with a timeSpane of 7. Each order gets its own try, so an
            // exception is mailed with its message and the loop moves on.
            List<string> orders = this.GetOrdersListByType(market,"pending",7);
            Log(LazadaSetting.site + "_" + market + " 拉单共:" + orders.Count.ToString());

            for (int i = 0; i < orders.Count; i++)
            {
                try
                {
                    this.DownloadOrderDetail(market,orders[i]);
                }
                catch (Exception ex)
                {
                    string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + orders[i] + "出错 " + ex.Message;
                    Log(errTitle);
                    Response res = new Response();
                    res.MailTitle = errTitle;
                    res.ErrMsg = errTitle;
                    Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                }
            }
        }

        /// <summary>
        /// Lists orders of the given status with a timeSpane of 30 and imports only the one Lazada
        /// order ID named below.
        /// </summary>
        public void testDownloadOrderByMarket(string market,string orderType)
        {
            List<string> orders = this.GetOrdersListByType(market, orderType, 30);
            Log(LazadaSetting.site + "_" + market + " 拉单共:" + orders.Count.ToString());

            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i] == "148948941")
                this.DownloadOrderDetail(market, orders[i]);
            }
        }

        public void DownloadFailedOrderByMarket(string market)
        {
            // Failed orders use a timeSpane of 30. Each is handled in turn with no per-order try,
            // so one exception ends the loop.
            List<string> orders = this.GetOrdersListByType(market, "failed", 30);
            Log(LazadaSetting.site + "_" + market + " 拉投递失败订单共:" + orders.Count.ToString());
            for (int i = 0; i < orders.Count; i++)
            {
                HandleFailedOrderByMarket(market, orders[i]);
            }

        }

        /// <summary>
        /// Reacts to a Lazada order reported as failed. It finds the gio order behind it, requires
        /// the SFROM property, files a return for that order, and then creates a replacement order.
        /// It returns quietly when the order is unknown. A not-shipped refusal from the return step
        /// is also left without mail, so the order is tried again on a later pass.
        /// </summary>
        public void HandleFailedOrderByMarket(string market, string lazadaOrderId)
        {
            //根据orderIdOriginal 查询订单是否已经重新做过新单
            string originalOrderId = UnionMallBll.UMOrderBLL.Instance.Lazada_GetOriginalOrderId(lazadaOrderId);

            // An empty result from the first lookup falls back to the gio ID that was generated
            // when the order was imported.
            if (originalOrderId.Length == 0)
            {
                //去检查该原单号是否为多笔订单的外部订单号
                originalOrderId=Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(LazadaSetting.site,lazadaOrderId);
            }


            //根据订单id查询gio单是否属于LAZADA market 如果不属于 则无法做新单
            if (string.IsNullOrEmpty(originalOrderId))
            {
                return;//该单不是该market下的单
            }
            else
            {
                // SFROM is read by name; in DownloadOrderDetail, the market step is the one whose
                // error title names it.
                string SFROM = UMOrderBLL.Instance.GetOrderProperty(originalOrderId, "SFROM");
                if (string.IsNullOrEmpty(SFROM))
                {
                    string errTitle = "该lazada订单:" + lazadaOrderId + " 没有SFROM属性 无法判断来自哪个market";
                    string errMessage = LazadaSetting.site + "_" + market + "\t" + errTitle;

                    errMessage = errMessage + errTitle;
                    Log(errMessage, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, errMessage);
                    return;
                }

                //GENRETNU单  RETNU 
                string result = string.Empty;
                // Status values other than 0, 2 and 3 return true with a no-refund message, so the
                // replacement order below is still created.
                bool flag = GenNewReturnOrderByWareHouse(market, originalOrderId, ref result);
                if (flag == false)
                {
                    // Status "2" returns a message containing this text, so unshipped orders end
                    // here without mail.
                    if (!result.Contains("该订单未出货"))
                    {
                        string err = "生成退货单时出错,原订单号:" + originalOrderId + " 原因:" + result;
                        string errTitle = LazadaSetting.site + "_" + market + " 处理Failed订单<br />";
                        errTitle += err;
                        Log(errTitle, "F");
                        ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + "处理lazada的Failed订单失败", errTitle);
                    }
                    return;
                }


                //根据当前Failed订单对应的市场生成新订单
                flag = GenNewOrderByWareHouse(originalOrderId, market, lazadaOrderId, ref result);
                if (flag == false)
                {
                    string err = "生成新订单时出错,原订单号:" + originalOrderId + " 原因:" + result;
                    string errTitle = LazadaSetting.site + "_" + market + " 处理Failed订单<br />";
                    errTitle += err;
                    Log(errTitle, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + "处理lazada的Failed订单失败", errTitle);
                    return;
                }
            }
        }

        //跨境中心订单的退货单
        public bool GenNewReturnOrderByWareHouse(string market, string oriGIOOrderId, ref string message)
        {
            // Files a return order for the original gio order with the refund web service. The
            // DataSet holds a status in table 0, line rows in table 2 and the client in table 3.
            // Only status "1" with more than three tables goes on. Statuses 0, 2 and 3 return
            // false with a message; any other case returns true with a no-refund message and files
            // nothing.
            message = string.Empty;

            try
            {
                // The warehouse code is built from the market, e.g. market "MY" gives
                // "Lazada_MY_跨境中心". Its mixed-case prefix differs from the "LAZADA_" market values
                // stored on orders.
                string WHcode = "Lazada_" + market+"_跨境中心";
                DataSet ds =
                    UnionMallBll.UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(
                        oriGIOOrderId,WHcode, "CN");

                if (ds.Tables[0].Rows[0]["status"].ToString() == "1" && ds.Tables.Count > 3)
                {
                    //do nothing
                }
                else
                {
                    switch (ds.Tables[0].Rows[0]["status"].ToString())
                    {
                        case "0":
                            message = "系统未处理情况:该订单已拒收,请联系管理员";
                            return false;
                        case "2":
                            message = "系统未处理情况:该订单未出货,不能做退货,请联系管理员";
                            return false;
                        case "3":
                            message = "系统未处理情况:没有该订单，不能做退货,不能做退货,请联系管理员";
                            return false;
                            
                        default:
                            message = "没有款可退";
                            return true;
                    }
                    
                }

                DataTable m_dtClient = ds.Tables[3];


                string strClient = m_dtClient.Rows[0]["rhtxnt"].ToString();

                string strOrder = string.Empty;

                // The request text is the client and order ID, then one
                // "sku,quantity,amount,type,13;" entry per line row, then a closing bar. Example:
                // client C1, order G1 and one row A1, 1, 50, N give "C1;G1;;;|A1,1,50,N,13;|".
                strOrder = strClient + ";" + oriGIOOrderId + ";;;|";
                foreach (DataRow dr in ds.Tables[2].Rows)
                {
                    string strTemp = string.Empty;

                    string strData = dr["odskun"].ToString();
                    string strDataAmnt = dr["amnt"].ToString();

                    string strDataQ = dr["odquty"].ToString();
                    string strDataGtyp = dr["odgtyp"].ToString();

                    string strDataCode = "13";
                    strTemp = strData + "," + strDataQ + "," + strDataAmnt + "," + strDataGtyp + "," + strDataCode + ";";

                    strOrder = strOrder + strTemp;
                }
                strOrder = strOrder + "|";

                UnionMallSync.RefundSite.ServiceClient MyServiceClient = new UnionMallSync.RefundSite.ServiceClient();

                // The fixed arguments are passed as they stand. Only Return.result decides
                // success, and errmsg is reported on failure.
                UnionMallSync.RefundSite.ReturnStat Return = MyServiceClient.SaveReturnOrder("CN", strOrder, WHcode, "284", false, "PayOneer");
                //发送退货新订单
                if (Return.result == true)
                {
                    return true;
                }
                else
                {
                    message = "生成退货订单时出错:" + Return.errmsg;
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
        }


        /// <summary>
        /// Creates the replacement order for a failed delivery. If Lazada_IsHandleRebuyOrder
        /// reports the original as handled, it returns true at once. Otherwise the order is mapped
        /// with GetOrderDetailById_WareHouse and saved under a new gio ID with market, Lazada order
        /// number and client address. It is then linked to the original through
        /// Lazada_SaveReBuyNewOrder, and its skus are posted to the POS service. It returns true
        /// after the post whatever the POS reply is.
        /// </summary>
        private bool GenNewOrderByWareHouse(string origianlGIOOrderId,string market, string lazadaOrderId, ref string message)
        {
            try
            {
                if (UMOrderBLL.Instance.Lazada_IsHandleRebuyOrder(origianlGIOOrderId, false))
                {
                    return true;
                }


                //检查原订单是否已经作为新订单已存在
                string errMessage = string.Empty;

                string MYClientInfo = string.Empty;
                string orderPayment = string.Empty;

                Order olOrder = new Order();
                GetOrderDetailById_WareHouse(market, lazadaOrderId, ref olOrder, ref  MYClientInfo, ref  orderPayment);

                Log(LazadaSetting.site + "_" + market + " lazada订单号:" + lazadaOrderId + " info:" + MYClientInfo);

                // genOrderError comes from the warehouse mapping. "not own warehouse", like any
                // other error, stops here before an ID is generated.
                if (olOrder.genOrderError.Length > 0)
                {
                    message = olOrder.genOrderError;
                    return false;
                }

                if (string.IsNullOrEmpty(errMessage))
                {
                    // The new ID is requested with "CN", as in DownloadOrderDetail.
                    string gioOLOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID("CN");
                    Log(LazadaSetting.site + "_" + market + " 生成新订单开始:" + gioOLOrderID + ":" + olOrder.deal_code);
                    try
                    {
                        MyController.SaveOrder(olOrder, gioOLOrderID, LazadaSetting.site);

                    }
                    catch (Exception ex)
                    {
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOLOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOLOrderID + ":" + olOrder.deal_code + " MyController.SaveOrder出错";
                        Log(errTitle);
                        Response res = new Response();
                        res.MailTitle = errTitle;
                        res.ErrMsg = errTitle;
                        Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                    }
                    Log(LazadaSetting.site + "_" + market + " 生成新订单完成:" + gioOLOrderID + ":" + olOrder.deal_code);
                    
                    try
                    {
                        UMOrderBLL.Instance.Lazada_UpdateOrderMarket(gioOLOrderID, "LAZADA_" + market);//将MARKET写入数据库
                    }
                    catch (Exception ex)
                    {
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOLOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOLOrderID + ":" + olOrder.deal_code + " 添加SFROM出错";
                        Log(errTitle);
                        Response res = new Response();
                        res.MailTitle = errTitle;
                        res.ErrMsg = errTitle;
                        Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                    }

                    try
                    {
                        SaveOrderNumber(gioOLOrderID, MYClientInfo);
                    }
                    catch (Exception ex)
                    {
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOLOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOLOrderID + ":" + olOrder.deal_code + " 添加LZDON(LAZADA订单号码)出错";
                        Log(errTitle);
                        Response res = new Response();
                        res.MailTitle = errTitle;
                        res.ErrMsg = errTitle;
                        Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                    }


                    try
                    {
                        UMOrderBLL.Instance.Lazada_UpdateClientAddress(gioOLOrderID, MYClientInfo);
                    }
                    catch (Exception ex)
                    {
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOLOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOLOrderID + ":" + olOrder.deal_code + " 添加LZDAD(LAZADA客人地址)出错";
                        Log(errTitle);
                        Response res = new Response();
                        res.MailTitle = errTitle;
                        res.ErrMsg = errTitle;
                        Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                    }

                    // The link between the new and original orders, saved next, is written
                    // whatever happened in the save steps above; their failures were only marked
                    // WRONG and mailed.
                    string posresult = "";

                    //将源单号和新订单号记录下来
                    UnionMallBll.UMOrderBLL.Instance.Lazada_SaveReBuyNewOrder(gioOLOrderID, origianlGIOOrderId);

                    UnionMallSync.POSSite.PosServiceClient MyServiceClient = new UnionMallSync.POSSite.PosServiceClient();

                    // The post text is the new gio ID, a bar, then the item skus joined by commas,
                    // e.g. "G9|A1,B2". The trailing comma is cut below.
                    string strInfo = gioOLOrderID + "|";

                    foreach (OrderItem oItem in olOrder.item_list)
                    {

                        string skun = UnionMallBll.UMOrderBLL.Instance.Lazada_GetSkuByShopSku(oItem.skun, market,true);

                        strInfo = strInfo + oItem.skun + ",";

                    }

                    if (strInfo.Length > 0)
                    {
                        if (strInfo.Substring(strInfo.Length - 1, 1) == ",")
                        {
                            strInfo = strInfo.Substring(0, strInfo.Length - 1);
                        }
                    }

                    posresult = MyServiceClient.POSORDERstring(strInfo, "LAZADA_" + market, "284");

                    // Only the exact reply "|0" counts as success.
                    if (posresult != "|0")
                    {
                        //POST失败
                        string errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOLOrderID + ":" + olOrder.deal_code + " post重购新订单失败，请检查";
                        Log(errTitle);

                        try
                        {
                            // THOLD is written only when the POS post fails; a successful post
                            // leaves the new order without it.
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOLOrderID, "THOLD", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                        }
                        catch (Exception ex)
                        {
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOLOrderID, "WRONG", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                            errTitle = LazadaSetting.site + "_" + market + " 拉单:" + gioOLOrderID + ":" + olOrder.deal_code + " 添加THOLD出错";
                            Log(errTitle);
                            Response res = new Response();
                            res.MailTitle = errTitle;
                            res.ErrMsg = errTitle;
                            Tools.Instance.ErrSendMail(res, LazadaSetting.site);
                        }
                    }

                    return true;


                }
                message = "未知错误,请联系管理员";
                return false;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
        }

        

        public void DownloadCancelOrderByMarket(string market)
        {
            // Fetches canceled orders with a timeSpane of 7 and handles each in turn without a
            // per-order try.
            List<string> orders = this.GetOrdersListByType(market, "canceled", 7);
            Log(LazadaSetting.site + "_" + market + " 拉Canceled单共:" + orders.Count.ToString());

            for (int i = 0; i < orders.Count; i++)
            {
                HandleCancelOrder(market, orders[i]);
            }
        }

        /// <summary>
        /// Reacts to a Lazada order reported as canceled. Unknown orders, and orders that
        /// Lazada_IsHoldBack flags "Y", are left alone. The order's property rows decide the rest:
        /// an RORDR row names a related order whose status is checked, and a CANCL row means the
        /// cancel mail was already sent, so it is not sent again. Orders with status P or T get
        /// their status updated.
        /// </summary>
        public void HandleCancelOrder(string marekt, string lazadaOrderId)
        {
            //根据订单id查询gio单是否属于LAZADA market 如果不属于 则无法做新单
            string gioOrderID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(LazadaSetting.site, lazadaOrderId);

            if (string.IsNullOrEmpty(gioOrderID))
            {
                return;//该单不是该market下的单
            }
            else
            {
                string backInd = UMOrderBLL.Instance.Lazada_IsHoldBack(gioOrderID);
                if (backInd == "Y")
                {
                    return;
                }
                DataTable dt = UMOrderBLL.Instance.LAZADA_CancelOrderDetail(gioOrderID);

                string gio_orderid = string.Empty;

                bool isCancle = true;

                // Only the oiprop and oivalu columns are read; with several RORDR rows, the last
                // one wins.
                foreach (DataRow dr in dt.Rows)
                {
                    string oiprop = (string)dr["oiprop"];
                    if (oiprop == "RORDR")
                    {
                        gio_orderid = (string)dr["oivalu"];
                    }
                    if (oiprop == "CANCL")
                    {
                        isCancle = false;//CANCL订单的抓取
                    }
                }

                if (gio_orderid.Length != 0)
                {
                    string result = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(gio_orderid);
                    // Status "Y" on the related order leads to a process-log entry and, unless
                    // CANCL was already present, a mail asking for a return to be entered.
                    if (result.ToUpper() == "Y")
                    {//已经处理了，给出提示
                        Log("订单已被取消,备注" + gio_orderid);
                        // The first two arguments are cut from the ID. For "GIOCNU123" they are
                        // "CN" (characters 3 and 4) and "GIO" (the first three), so the ID must be
                        // at least five characters long.
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog_system(gio_orderid.Substring(3, 2), gio_orderid.Substring(0, 3),
                            gio_orderid, "该订单被取消", "系统拉单", "Y", -1);
                        if (isCancle) {
                            string market = "LAZADA_" + marekt;

                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>" + market + "订单号:" + gio_orderid);
                            sb.AppendLine("</br>");
                            sb.AppendLine("Lazada订单号:" + lazadaOrderId);
                            sb.AppendLine("</br>");

                            sb.AppendLine("订单被取消了，请录入退货");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            string to_mail = "LAZADA_CancelOrder";
                            ErrSendMail(UnionMallSync.Tools.Instance.GetEmailRole(to_mail, "F"),
                                UnionMallSync.Tools.Instance.GetEmailRole(to_mail, "T"), "",
                                market + "订单被取消", sb.ToString());

                            // CANCL is written on the original gio order, the same ID whose
                            // property rows are read above, so the next pass finds it and skips
                            // the mail.
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "CANCL", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        }

                    }
                    // Statuses P and T are updated through LAZADA_CancelOrderStatusUpdate; other
                    // statuses are left as they are.
                    if (result.ToUpper() == "P" || result.ToUpper() == "T")
                    {//拉的订单未应保存 修补
                        UMOrderBLL.Instance.LAZADA_CancelOrderStatusUpdate(gio_orderid);
                    }
                }
                else
                {
                    // With no related order, the original is logged as canceled and marked HBACK
                    // every time this runs. The mail and the CANCL mark depend on CANCL being
                    // absent.
                    Log("执行HOLD单,备注" + gioOrderID);
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog_system(gioOrderID.Substring(3, 2), gioOrderID.Substring(0, 3),
                        gioOrderID, "该订单被取消", "系统拉单", "Y", -1);
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "HBACK", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    if (isCancle)
                    {
                        string market = "LAZADA_" + marekt;

                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>" + market + "订单号:" + gioOrderID);
                        sb.AppendLine("</br>");
                        sb.AppendLine("Lazada订单号:" + lazadaOrderId);
                        sb.AppendLine("</br>");
                        sb.AppendLine("订单被取消了，请HOLD起订单再操作");
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        string to_mail = "LAZADA_CancelOrder";
                        ErrSendMail(UnionMallSync.Tools.Instance.GetEmailRole(to_mail, "F"),
                            UnionMallSync.Tools.Instance.GetEmailRole(to_mail, "T"), "",
                            market + "订单被取消", sb.ToString());
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(gioOrderID, "CANCL", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    string result2 = UnionMallBll.UMOrderBLL.Instance.GetOrderStatus(gioOrderID);
                    if (result2.ToUpper() == "P" || result2.ToUpper() == "T")
                    {//拉的订单未应保存 修补
                        UMOrderBLL.Instance.LAZADA_CancelOrderStatusUpdate(gioOrderID);
                    }
                }
            }
        }


        #region other

        public void SaveOrder()
        {
        }

        /// <summary>
        /// Delegates to SendGood.
        /// </summary>
        public void Completed(string OrderID)
        {
            //这边是完成的，会发送货的消息。
            SendGood(OrderID);
        }

        /// <summary>
        /// Maps the gio ID to the Lazada order ID and to the stored market, then reloads the order
        /// detail to get its item IDs, logging before and after. Any exception is logged at level
        /// "F" and mailed through the private ErrSendMail.
        /// </summary>
        public void SendGood(string OrderID)
        {

            try
            {

                myController = new OrderController();
                

                Log(LazadaSetting.site + ":" + OrderID + "  sendGood开始");

                //获取OrderID对应的Lazada订单号
                string LZOID = UMOrderBLL.Instance.Lazada_GetLazadaOrderId(OrderID);
                string OrderItemids = string.Empty;//与gio订单关联的sendgood 后的订单号
                // Reads the value the import stored as "LAZADA_" plus the market, and removes that
                // prefix to get the market code passed to the API.
                string market = UMOrderBLL.Instance.Lazada_GetOrderMarketSite(OrderID).Replace("LAZADA_", "");


                Log(LazadaSetting.site + " 商城订单号为:" + LZOID + " market:" + market);

                Order order = new Order();
                string MYClientInfo = string.Empty;//原参数 不使用可传入空字符串
                string orderPayment = string.Empty;//原参数 不使用可传入空字符串
                GetOrderDetailById(market, LZOID, ref order, ref MYClientInfo, ref orderPayment);
                OrderItemids = order.orderItemIds;

                string message = string.Empty;

                Log(LazadaSetting.site + ":" + OrderID + "  sendGood完成");
            }
            catch (Exception ex)
            {
                string errTitle = LazadaSetting.site + " sendGood失败<br />";
                errTitle = " 自动sendGood失败 <br /> 原因:" + ex.Message;
                Log(errTitle, "F");
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "sendGood失败", errTitle);
                return;
            }
        }

        /// <summary>
        /// Runs the same lookup steps as SendGood, then sets the items to ready to ship with the
        /// given tracking number; a failure is logged and mailed. No try surrounds the body, so
        /// exceptions reach the caller.
        /// </summary>
        public void testReadyToShip(string OrderID,string tracknumber)
        {
           
            {

                myController = new OrderController();


                Log(LazadaSetting.site + ":" + OrderID + "  sendGood开始");

                //获取OrderID对应的Lazada订单号
                string LZOID = UMOrderBLL.Instance.Lazada_GetLazadaOrderId(OrderID);
                string trackingNumber = tracknumber;
                string OrderItemids = string.Empty;//与gio订单关联的sendgood 后的订单号
                string market = UMOrderBLL.Instance.Lazada_GetOrderMarketSite(OrderID).Replace("LAZADA_", "");


                Log(LazadaSetting.site + " 商城订单号为:" + LZOID + " market:" + market);

                Order order = new Order();
                string MYClientInfo = string.Empty;//原参数 不使用可传入空字符串
                string orderPayment = string.Empty;//原参数 不使用可传入空字符串
                GetOrderDetailById(market, LZOID, ref order, ref MYClientInfo, ref orderPayment);
                OrderItemids = order.orderItemIds;

                string message = string.Empty;


                bool result = this.SetStatusToReadyToShip(market, OrderID, OrderItemids, trackingNumber, ref message);
                if (result == false)
                {
                    Log(LazadaSetting.site + " 订单:" + OrderID + " 设置Ready to Ship失败:" + message);
                    Tools.Instance.ErrSendMail(new Response("", LazadaSetting.site + "_" + market + " SendGood出错 订单号:" + OrderID, "", "",
                   "设置为readyToShip时出错,原因:" + message, OrderID, LazadaSetting.site + "SendGood出错 订单号:" + OrderID, true), LazadaSetting.site);

                    return;
                }
                else
                {
                    Log(LazadaSetting.site + " 订单:" + OrderID + " 设置为Ready to Ship成功");
                }




                Log(LazadaSetting.site + ":" + OrderID + "  sendGood完成");
            }
        }

        /// <summary>
        /// Thin wrapper over the API call. message is reset first, and an exception becomes false
        /// with the exception text in message.
        /// </summary>
        public bool SetStatusToPacked(string market,string gioOrder,string orderItemIds,ref string messasge)
        {
            messasge = string.Empty;

            try
            {
                bool result = LazadaAPI.instance.SetStatusToPacked(market, gioOrder, orderItemIds, ref messasge);
                if (result)
                {
                    return true;
                }
                else 
                {
                    return false;
                }
                
            }
            catch(Exception ex)
            {
                messasge=ex.ToString();
                return false;
            }
        }

        //orderItemIds为GetOrderDetailById得到的order对象的orderItemIds字段

        public bool SetStatusToReadyToShip(string market,string gioOrder, string orderItemIds,string trackingNumber,ref string messsage)
        {
            // Same wrapper pattern as SetStatusToPacked, with the tracking number added.
            messsage = string.Empty;
            try
            {
                bool result = LazadaAPI.instance.SetStatusToReadyToShip(market,gioOrder, orderItemIds, trackingNumber,ref messsage);
                if (result)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                messsage = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Same wrapper pattern, except message is not reset before the call, so on success it
        /// keeps whatever the API or the caller left in it.
        /// </summary>
        public bool SetStatusToShipped(string market,string orderItemIds,ref string message)
        {
            try
            {
                bool result = LazadaAPI.instance.SetStatusToShipped(market, orderItemIds,ref message);
                if (result)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                message=ex.ToString();
                return false;
            }
        
        }

        /// <summary>
        /// Sends mail through SystemFunction.SendMail with the given roles and discards any
        /// exception, so a mail failure does not interrupt order processing.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch
            {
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

        public void GotAPayment(string OrderID)
        {
        }

        public void VerifyOrder(string OrderID)
        {
        }

        #endregion
    }
}
