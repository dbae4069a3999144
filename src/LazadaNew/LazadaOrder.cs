/*
 * Calls the Lazada order endpoints for one market, using the client and token inherited from
 * LazadaBase. GetOrders pages through recently created orders and collects their ids; GetOrder and
 * GetOrderItems can then fetch each full order and its line items. The write calls (pack, invoice
 * number, ready to ship) and GetDocument take order item ids as a comma-separated string and wrap
 * it in square brackets to form an array. Most failures are absorbed: methods return empty lists,
 * null or empty strings, and some report the reason through a ref message parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lazop.Api;
using UnionMallSync.Lazada.bean.product;
using Newtonsoft.Json;
using UnionMallBll;
using System.Diagnostics;
using UnionMallSync.LazadaNew.Bean;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;

namespace UnionMallSync.LazadaNew
{
    public class LazadaOrder : LazadaBase
    {
        public LazadaOrder(string market) : base(market)
        { 
           
        }

        #region Orders
        /// <summary>
        /// Returns the ids of orders with the given status created in the last beforDays days,
        /// ordered by updated_at newest first. An API error or an exception stops paging, and the
        /// method returns whatever ids were gathered so far, so a failure partway through yields a
        /// partial list rather than an exception.
        /// </summary>
        public List<string> GetOrders(string types = "pending", int beforDays = 7)
        {
            List<string> list = new List<string>();

            string endDate, beginDate, now, from;
            endDate = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            // beginDate is beforDays days before now, formatted with invariant culture and the
            // local UTC offset; it is the created_after bound sent with every page.
            beginDate = System.DateTime.Now.AddDays(-beforDays).ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            now = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            from = System.DateTime.Now.AddDays(-beforDays).ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            // After each page, offset moves forward by pageSize: slice 1 gives offset 50, slice 2
            // gives 100, and so on.
            int pageSize = 50, slice = 0, offset = 0;
            bool loop = true;
            while (loop)
            {


                try
                {
                    LazopRequest request = new LazopRequest();
                    request.SetApiName("/orders/get");
                    request.SetHttpMethod("GET");
                    request.AddApiParameter("created_after", beginDate);
                    request.AddApiParameter("status", types );
                    request.AddApiParameter("sort_direction", "DESC");
                    request.AddApiParameter("offset", offset.ToString());
                    request.AddApiParameter("limit", pageSize.ToString());
                    request.AddApiParameter("sort_by", "updated_at");
                    // Each read of Client and AccessToken builds a fresh client and looks up the
                    // token again, once per page.
                    LazopResponse response = this.Client.Execute(request, AccessToken);
                    // An API error ends paging without logging; ids already collected are still
                    // returned.
                    if (response.IsError())
                    {
                        break;

                    }
                    String typeString = response.Body;
                    JObject jo = JObject.Parse(typeString);

                    // The body must have the shape data.count and data.orders. If data or count is
                    // missing, the code throws and lands in the catch below, which also ends
                    // paging.
                    JObject objData = (JObject)jo["data"];
                    int Count = System.Convert.ToInt32(objData["count"].ToString());
                    JArray orders = (JArray)objData["orders"];
                    // An empty page is the normal exit. Without this check the loop would keep
                    // requesting higher offsets until the API returned an error.
                    if (Count == 0 ||orders.Count==0)
                    {
                        break;
                    }

                    foreach (JObject item in orders)
                    {
                        JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();

                        //将指定的JSON字符串转换为LazadaOrderModel类型的对象
                        string json = item.ToString();

                        // Only order_id is kept from each deserialized order.
                        LazadaOrderModel lazadaOrderModel = jsonSerializer.Deserialize<LazadaOrderModel>(json);
                        list.Add(lazadaOrderModel.order_id);
                    }
                  
                    slice += 1;
                    offset = pageSize * slice;
                }
                catch (Exception ex)
                { 
                    // Logged under category F. The break keeps a failure that repeats from looping
                    // forever.
                    Debug.WriteLine("获取订单列表失败(" + Market + "):" + ex.Message, "F");
                    break;
                }
            }


            return list;
        }

       


        /// <summary>
        /// 根据订单号获取订单明细，若找不到返回空列表
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public List<LazadaOrderItem> GetOrderItems(string orderID)
        {
            List<LazadaOrderItem> orderItems = new List<LazadaOrderItem>(); ;
            string typeString = string.Empty;

            // Exceptions from the call are only logged. typeString stays empty, so the method
            // falls through to the empty-list return.
            try
            {
                LazopRequest request = new LazopRequest();
                request.SetApiName("/order/items/get");
                request.SetHttpMethod("GET");
                request.AddApiParameter("order_id", orderID );
                LazopResponse response = this.Client.Execute(request, AccessToken);
                if (! response.IsError())
                {
                    typeString = response.Body;
                }
            }
            catch (Exception ex)
            {
                string msg = LazadaSetting.site + "_" + Market + " GetOrderItems:" + orderID + "出错 " + ex.Message;
                 
                Debug.WriteLine(msg);
            }

            // An empty body covers both an API error and an exception above.
            if (typeString.Length == 0)
            {
                return orderItems;
            }

            JObject jo = JObject.Parse(typeString);
            // Here data is an array of items, unlike /order/get below, where data is a single
            // object.
            JArray orders = (JArray)jo["data"];
            foreach (JObject item in orders)
            {
                string json = item.ToString();
                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                // An item that fails to deserialize is skipped without notice, so the result can
                // hold fewer items than the response listed.
                try
                {
                    LazadaOrderItem orderItem = jsonSerializer.Deserialize<LazadaOrderItem>(json);
                    orderItems.Add(orderItem);
                }
                catch (Exception  )
                { 
                }
            }


            return orderItems;
        }

        /// <summary>
        /// 根据订单号获取订单报文
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public LazadaOrderModel GetOrder(string orderID)
        {
            LazadaOrderModel orderModel = null;
            string typeString = string.Empty;

            try
            {
                LazopRequest request = new LazopRequest();
                request.SetApiName("/order/get");
                request.SetHttpMethod("GET");
                request.AddApiParameter("order_id", orderID  );
                LazopResponse response = this.Client.Execute(request, AccessToken);
                if (! response.IsError())
                {
                    typeString = response.Body;
                }
            }
            catch (Exception ex)
            {
                string msg = LazadaSetting.site + "_" + Market + " 拉单:" + orderID + "出错 " + ex.Message;
                
                Debug.WriteLine(msg);
            }

            // Null means either an API error or an exception during the call, so callers must
            // check for it.
            if (typeString.Length == 0)
            {
                return null;
            }

            JObject jo = JObject.Parse(typeString);
            JObject orders = (JObject)jo["data"];
            string json = orders.ToString();
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            // A deserialization failure also leaves orderModel null, so null covers both fetch and
            // parse failures.
            try
            {
                orderModel = jsonSerializer.Deserialize<LazadaOrderModel>(json);
            }
            catch (Exception)
            {
                
             }
             
            return orderModel;
        }


        /// <summary>
        /// Packs the given order items for dropship using the configured shipping provider and
        /// returns the raw response body. It returns an empty string on an API error, leaving
        /// message untouched, or on an exception, with message set.
        /// </summary>
        public string SetStatusToPackedByMarketplace(string gioOrder, string orderItemIds, ref string messasge)
        {
            try
            {
                // No HTTP method is set here, so the request uses the LazopRequest default, unlike
                // the GET calls above.
                LazopRequest request = new LazopRequest();
                request.SetApiName("/order/pack");
                request.AddApiParameter("shipping_provider",LazadaSetting.ShippingProvider);
                request.AddApiParameter("delivery_type", "dropship");
                // orderItemIds must be comma-separated ids without brackets; for example,
                // "101,102" is sent as "[101,102]".
                request.AddApiParameter("order_item_ids", string.Format("[{0}]", orderItemIds));


                LazopResponse response = this.Client.Execute(request, AccessToken);
                if (! response.IsError())
                {
                    return response.Body;
                }

                return "";

            }
            catch (Exception ex)
            {
                messasge = ex.Message;
                return "";
            }
        }


        /// <summary>
        /// Sets an invoice number on one order item and returns that item parsed from the response.
        /// An API error returns null, while an exception returns an empty list with message set, so
        /// callers must handle both results.
        /// </summary>
        public List<LazadaOrderItem>  SetInvoiceNumber(string order_item_id, string invoice_number, ref string message)
        {
            List<LazadaOrderItem> orderItems =new List<LazadaOrderItem>();
            try
            {
                LazopRequest request = new LazopRequest();
                request.SetApiName("/order/invoice_number/set");
                request.AddApiParameter("order_item_id", order_item_id);
                request.AddApiParameter("invoice_number", invoice_number);
                LazopResponse response = this.Client.Execute(request, AccessToken);
                string typeString = string.Empty;
                if (!response.IsError())
                {
                    typeString = response.Body;
                }
                
                // An API error leaves typeString empty and returns null.
                if (typeString.Length== 0)
                {
                    return null;
                }

                JObject jo = JObject.Parse(typeString);
                // data is a single object here, so at most one item is added.
                JObject objData = (JObject)jo["data"];
              
                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                // A parse failure keeps the list empty and records the reason in message instead
                // of throwing.
                try
                {
                    LazadaOrderItem orderItem = jsonSerializer.Deserialize<LazadaOrderItem>(objData.ToString());
                    orderItems.Add(orderItem);

                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    
                }



            }

            catch (Exception ex)
            {
                message = ex.Message;
            }


            return orderItems;
        }


        /// <summary>
        /// Marks the order items ready to ship with the given tracking number and the configured
        /// provider. On success, the raw response is written to the order log under gioOrder and
        /// the method returns true. On an API error, the response body becomes message; on an
        /// exception, its text does.
        /// </summary>
        public bool SetStatusToReadyToShip(string gioOrder,string orderItems, string trackingNumber, ref string message)
        {

         
            List<LazadaOrderItem> obj = new List<LazadaOrderItem>();
            try
            {
                LazopRequest request = new LazopRequest();
                request.SetApiName("/order/rts"); 
                // Same bracket wrapping as the pack call: "101,102" becomes "[101,102]".
                request.AddApiParameter("order_item_ids", string.Format("[{0}]", orderItems));
                request.AddApiParameter("delivery_type", "dropship");
                request.AddApiParameter("shipment_provider", LazadaSetting.ShippingProvider);
                request.AddApiParameter("tracking_number", trackingNumber);

                LazopResponse response = this.Client.Execute(request, AccessToken);
                if (! response.IsError())
                {
                    string ret = response.Body;
                    // The log call runs before true is returned. If it throws, the catch below
                    // returns false even though the API accepted the status change.
                    UMOrderBLL.Instance.Lazada_OrderLog(Market, "GIO", gioOrder, ret );
                    return true ;
                }

                // The error body is handed back as message so the caller can see the reason.
                message = response.Body;
                return false;




            }
            catch (Exception ex)
            {
                message = ex.Message;

                return false;
            }
        }



        /// <summary>
        ///获取订单文件（运单和发票）
        /// </summary>
        /// <param name="doc_type">文件类型:shippingLabel：运送标签。invoice：发票。carrierManifest：承运人货单。</param>
        /// <param name="order_item_ids">要生成文档的订单包裹</param>
        /// <param name="message"></param>
        /// <returns></returns>
        public string GetDocument(string doc_type, string order_item_ids, ref string message)
        {
             
            // Returns the raw response body holding the requested document. Null means failure,
            // and message then carries the error body or the exception text.
            try
            {

                LazopRequest request = new LazopRequest();
                request.SetApiName("/order/document/get");
                request.SetHttpMethod("GET");
                request.AddApiParameter("doc_type", doc_type);
                // order_item_ids uses the same comma-separated input wrapped in brackets as the
                // pack and ready-to-ship calls.
                request.AddApiParameter("order_item_ids", string.Format("[{0}]", order_item_ids));

                LazopResponse response = this.Client.Execute(request, AccessToken);
                if (! response.IsError())
                {
                    string ret = response.Body;
                    return ret;
                }

                message = response.Body;
                return null;


            }
            catch (Exception ex)
            {
                message = ex.Message;
                return null;
            }
        }




        #endregion
    }

   







}
