/*
 * Wraps the Lazada seller calls used for order sync, product updates, image conversion and order
 * status changes behind one shared instance. Each method builds key/value pairs or an XML Request
 * document and hands them to LazadaWebUtil.instance.MakeReuqestByPost with a market code and an
 * action name. It then judges the reply by whether its raw text contains SuccessResponse. On
 * success, JSON replies are read through SuccessResponse.Body; otherwise the raw reply, or an
 * exception string, goes back through the ref message argument. The packed and ready-to-ship
 * setters also log the success body through UMOrderBLL against the given order number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using UnionMallBll;
using CalriTra.Lazada;

namespace UnionMallSync.Lazada
{
    public class LazadaAPI
    {
        /// <summary>
        /// Single shared instance; with the constructor private, callers reach every method through
        /// this field.
        /// </summary>
        public static readonly LazadaAPI instance = new LazadaAPI();

        private LazadaAPI()
        {
        }

        /// <summary>
        /// 根据id获取订单信息
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<LazadaOrderModel> GetOrderDetailById(string market, string orderID, ref string message)
        {
            // Queries one order by id. On success message is left untouched and the list holds one
            // model per element of Body.Orders. On failure the raw text is copied to message and
            // null is returned, so callers must check for null rather than for an empty list.
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>("OrderId", orderID);
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(pair);
            List<LazadaOrderModel> orderModelList = new List<LazadaOrderModel>();
            string resultString = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetOrder", list);
            // Success is a substring test on the raw reply text, not a parsed status field; any
            // reply lacking that text is handed back whole as the error.
            if (resultString.Contains("SuccessResponse"))
            {
                JObject resultJson = JObject.Parse(resultString);
                // Walks SuccessResponse, then Body, then Orders with direct casts; a missing node
                // surfaces as a null or cast exception, which this method does not catch.
                JObject body = (JObject)(((JObject)resultJson["SuccessResponse"])["Body"]);
                JArray orderArray = (JArray)body["Orders"];
                foreach (JObject item in orderArray)
                {
                    LazadaOrderModel orderModel = LazadaOrderModel.GetModel(item);
                    orderModelList.Add(orderModel);
                }
                return orderModelList;
            }
            else
            {
                //请求错误
                message = resultString;
                return null;
            }
        }

        /// <summary>
        /// GetOrders 读取订单信息
        /// </summary>
        /// <param name="types">订单状态[string  pending,canceled,ready_to_ship,delivered,returned,shipped,failed]</param>
        /// <param name="message">错误信息</param>
        /// <returns></returns>
        public List<string> GetOrderHeadList(string market, string types, ref string message)
        {
            // Cleared first because the final choice between null and the list rests solely on the
            // length of message.
            message = string.Empty;
            string createAfter, createBefor, updateAfter, updateBefore, limit;
            // The window runs from thirty days ago to now, in local time with its UTC offset;
            // invariant formatting keeps the text independent of the machine culture.
            createBefor = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);
            createAfter = DateTime.Now.AddDays(-30).ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);

            updateBefore = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);
            updateAfter = DateTime.Now.AddDays(-30).ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);

            limit = "50";  //每页个数


            List<string> header = new List<string>();
            // Pages through results 50 at a time. The loop ends when a page comes back with no
            // orders or on the first error; the large bound only caps the page count. Example: i =
            // 0 sends Offset 0, and i = 3 sends Offset 150.
            for (int i = 0; i < 100000000; i++)
            {  //解析详情
                string start = (50 * i).ToString();
                KeyValuePair<string, string> orderPair = new KeyValuePair<string, string>("CreatedAfter", createAfter);

                KeyValuePair<string, string> orderPair3 = new KeyValuePair<string, string>("CreatedBefore", createBefor);

                KeyValuePair<string, string> orderPair4 = new KeyValuePair<string, string>("UpdatedAfter", updateAfter);
                KeyValuePair<string, string> orderPair5 = new KeyValuePair<string, string>("UpdatedBefore", updateBefore);

                KeyValuePair<string, string> orderLimit = new KeyValuePair<string, string>("Limit", limit);
                KeyValuePair<string, string> orderOffset = new KeyValuePair<string, string>("Offset", start);
                KeyValuePair<string, string> status = new KeyValuePair<string, string>("Status", types);

                // Only CreatedAfter, Limit, Offset and Status are sent; the other pairs are built but
                // not added, so the other time bounds do not filter this request.
                List<KeyValuePair<string, string>> headList = new List<KeyValuePair<string, string>>();
                headList.Add(orderPair);
                headList.Add(orderLimit);
                headList.Add(orderOffset);
                headList.Add(status);
                string resultString = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetOrders", headList);

                #region 处理返回逻辑
                if (resultString.Contains("SuccessResponse"))
                {
                    JObject resultJson = JObject.Parse(resultString);
                    JObject body = (JObject)(((JObject)resultJson["SuccessResponse"])["Body"]);
                    JArray orderArray = (JArray)body["Orders"];
                    // An empty Orders array marks the end of paging.
                    if (orderArray.Count == 0)
                    {   //说明已经拿到所有数据
                        break;
                    }
                    foreach (JObject obj in orderArray)
                    {
                        string str = obj.ToString();
                        LazadaOrderModel orderModel = LazadaOrderModel.GetModel(obj);
                        // Only the order id is kept from each parsed model.
                        header.Add(orderModel.OrderId);
                    }
                }
                else
                {
                    //请求错误
                    message = resultString;
                    // Paging stops at the first failed page.
                    break;
                }
                #endregion
            }

            // Any error, even on a later page, returns null and discards the ids already gathered
            // from earlier pages.
            if (message.Length > 0)
                return null;
            else
                return header;
        }

        /// <summary>
        /// 多天数 GetOrders 读取订单信息
        /// </summary>
        /// <param name="types">订单状态[string  pending,canceled,ready_to_ship,delivered,returned,shipped,failed]</param>
        /// <param name="message">错误信息</param>
        /// <returns></returns>
        public List<string> GetOrderHeadListByType(string market, string types, int timesSpane, ref string message)
        {
            // Same paging as GetOrderHeadList, but the window length is the caller's day count.
            // Example: timesSpane = 7 puts CreatedAfter seven days before now.
            message = string.Empty;
            string createAfter, createBefor, updateAfter, updateBefore, limit;
            createBefor = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);
            createAfter = DateTime.Now.AddDays(-timesSpane).ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);

            updateBefore = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);
            updateAfter = DateTime.Now.AddDays(-timesSpane).ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);

            limit = "50";  //每页个数


            List<string> header = new List<string>();
            for (int i = 0; i < 100000000; i++)
            {  //解析详情
                string start = (50 * i).ToString();
                KeyValuePair<string, string> orderPair = new KeyValuePair<string, string>("CreatedAfter", createAfter);

                KeyValuePair<string, string> orderPair3 = new KeyValuePair<string, string>("CreatedBefore", createBefor);

                KeyValuePair<string, string> orderPair4 = new KeyValuePair<string, string>("UpdatedAfter", updateAfter);
                KeyValuePair<string, string> orderPair5 = new KeyValuePair<string, string>("UpdatedBefore", updateBefore);

                KeyValuePair<string, string> orderLimit = new KeyValuePair<string, string>("Limit", limit);
                KeyValuePair<string, string> orderOffset = new KeyValuePair<string, string>("Offset", start);
                KeyValuePair<string, string> status = new KeyValuePair<string, string>("Status", types);

                List<KeyValuePair<string, string>> headList = new List<KeyValuePair<string, string>>();
                headList.Add(orderPair);
                headList.Add(orderLimit);
                headList.Add(orderOffset);
                // Status is sent here, as in the 30-day variant, and the result is still filtered
                // on the client below.
                headList.Add(status);

                string resultString = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetOrders", headList);

                #region 处理返回逻辑
                if (resultString.Contains("SuccessResponse"))
                {
                    JObject resultJson = JObject.Parse(resultString);
                    JObject body = (JObject)(((JObject)resultJson["SuccessResponse"])["Body"]);
                    JArray orderArray = (JArray)body["Orders"];
                    if (orderArray.Count == 0)
                    {   //说明已经拿到所有数据
                        break;
                    }
                    foreach (JObject obj in orderArray)
                    {
                        string str = obj.ToString();
                        LazadaOrderModel orderModel = LazadaOrderModel.GetModel(obj);
                        // Keeps an order only when its first status, lower-cased, equals types
                        // exactly. types must therefore be passed in lower case, such as
                        // ready_to_ship, or no order matches.
                        if (orderModel.Statuses[0].ToLower() == types)
                            header.Add(orderModel.OrderId);
                    }
                }
                else
                {
                    //请求错误
                    message = resultString;
                    break;
                }
                #endregion
            }

            if (message.Length > 0)
                return null;
            else
                return header;
        }
        /// <summary>
        /// 根据订单ID获取订单详细信息
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<LazadaOrderItem> GetOrderItemList(string market, string orderID, ref string message)
        {
            // Same success test as GetOrderDetailById. Each element of Body.OrderItems is
            // re-serialized and mapped into a LazadaOrderItem through LazadaWebUtil.JsonToObject;
            // on error, null is returned with the raw reply in message.
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>("OrderId", orderID);
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(pair);
            List<LazadaOrderItem> orderitemList = new List<LazadaOrderItem>();
            string resultString = LazadaWebUtil.instance.MakeReuqestByPost(market, "GetOrderItems", list);
            if (resultString.Contains("SuccessResponse"))
            {
                JObject resultJson = JObject.Parse(resultString);
                JObject body = (JObject)(((JObject)resultJson["SuccessResponse"])["Body"]);
                JArray orderArray = (JArray)body["OrderItems"];
                foreach (JObject item in orderArray)
                {
                    string json = item.ToString();
                    LazadaOrderItem orderItem = LazadaWebUtil.instance.JsonToObject<LazadaOrderItem>(json);
                    orderitemList.Add(orderItem);
                }
                return orderitemList;
            }
            else
            {
                //请求错误
                message = resultString;
                return null;
            }
        }

        #region 商品处理
        /// <summary>
        /// Creates a detached element holding value as its text; the caller decides where to attach
        /// it.
        /// </summary>
        private XmlElement GetElementByNameAndValue(XmlDocument doc, string name, string value)
        {
            XmlElement xbr = doc.CreateElement(name);
            xbr.InnerText = value;
            return xbr;
        }

        /// <summary>
        /// 更新商品HTML 广告语
        /// </summary>
        public bool UpdateProductHtmlAction(string market, LazadaItem product, string action, ref string message)
        {
            // Builds a Request document holding one Product with its Attributes and Skus, then
            // posts it under the caller's action name. Any exception thrown while building or
            // sending becomes the message, and the method returns false.
            try
            {
                //生成Dom树对象
                XmlDocument xmlDoc = new XmlDocument();
                //增加XmlDeclaration节点
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                //追加YmlDeclaration到dom中
                xmlDoc.AppendChild(xmldecl);

                //加入一个根元素
                XmlElement Request = xmlDoc.CreateElement("Request");
                xmlDoc.AppendChild(Request);

                XmlNode xe1 = xmlDoc.CreateElement("Product");
                XmlNode subnode = xmlDoc.CreateElement("Attributes");

                // Attributes is attached only when the product has at least one entry. Each
                // attribute becomes an element named after p.name, so a name that is not a valid
                // XML element name makes CreateElement throw into the catch below.
                if (product.Attributes.Count > 0)
                {
                    //商品属性
                    foreach (LazadaSelectAttribute p in product.Attributes)
                    {
                        subnode.AppendChild(GetElementByNameAndValue(xmlDoc, p.name, p.value));
                    }
                    xe1.AppendChild(subnode);
                }

                //SKU
                XmlNode skuNode = xmlDoc.CreateElement("Skus");
                // Skus is attached even when skuList is empty; each Sku element carries only its
                // SellerSku.
                foreach (LazadaSku p in product.skuList)
                {
                    XmlNode skuNodeChild = xmlDoc.CreateElement("Sku");
                    skuNodeChild.AppendChild(GetElementByNameAndValue(xmlDoc, "SellerSku", p.SellerSku));
                    skuNode.AppendChild(skuNodeChild);
                }

                xe1.AppendChild(skuNode);

                Request.AppendChild(xe1);

                // Patches the serialized declaration to carry encoding="UTF-8". The Replace acts
                // only when the text ends right after version="1.0"; otherwise the string passes
                // through unchanged.
                string xmlString = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");

                string result = LazadaWebUtil.instance.MakeReuqestByPost(market, action, xmlString);
                // message is not cleared on success, so it keeps whatever value the caller passed
                // in; both failure branches overwrite it with the raw reply.
                if (result.Contains("SuccessResponse"))
                {   //成功了
                    return true;
                }
                else if (result.Contains("ErrorResponse"))
                {
                    message = result.ToString();
                    return false;
                }
                else
                {
                    message = result;
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }

        }
        #endregion

        #region 图片处理
        /// <summary>
        /// 转化图片
        /// </summary>
        public bool ConvetLinkTolazadaSiteAction(string marekt, string action, string link, ref string message)
        {
            // Cleared up front; on success it is replaced by the full raw reply, which the caller
            // reads back.
            message = string.Empty;
            try
            {
                //生成Dom树对象
                XmlDocument xmlDoc = new XmlDocument();
                //增加XmlDeclaration节点
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                //追加YmlDeclaration到dom中
                xmlDoc.AppendChild(xmldecl);

                //加入一个根元素
                XmlElement Request = xmlDoc.CreateElement("Request");
                xmlDoc.AppendChild(Request);

                // The request body is a single Image element with one Url child holding the link.
                XmlNode xe1 = xmlDoc.CreateElement("Image");
                xe1.AppendChild(GetElementByNameAndValue(xmlDoc, "Url", link));
                Request.AppendChild(xe1);

                string xmlString = ConvertXmlToString(xmlDoc).Replace("version=\"1.0\"?>", "version=\"1.0\"  encoding=\"UTF-8\"?>");

                string result = LazadaWebUtil.instance.MakeReuqestByPost(marekt, action, xmlString);
                if (result.Contains("SuccessResponse"))
                {   //成功了
                    // Returns the whole reply text, not just its body, so the caller must parse
                    // the result itself.
                    message = result;
                    return true;
                }
                else if (result.Contains("ErrorResponse"))
                {
                    // For an ErrorResponse only that JSON object is kept. If the reply is not
                    // valid JSON, parsing throws and the catch reports the exception text instead.
                    JObject Response = JObject.Parse(result);
                    JObject SuccessResponse = (JObject)Response["ErrorResponse"];
                    message = SuccessResponse.ToString();
                    return false;
                }
                else
                {
                    message = result;
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }

        }
        #endregion

        #region 设置订单状态
        /// <summary>
        /// Xml转化为字符串
        /// </summary>
        public string ConvertXmlToString(XmlDocument xmlDoc)
        {
            // Writes the document indented into memory and reads it back as UTF-8 text.
            // XmlTextWriter with a null encoding writes UTF-8 and leaves the encoding attribute
            // out of the declaration, which is why callers patch it afterwards.
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, null);
            writer.Formatting = System.Xml.Formatting.Indented;
            xmlDoc.Save(writer);
            StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
            // Position must return to 0 after Save; otherwise reading starts at the end of the
            // stream and returns an empty string.
            stream.Position = 0;
            string xmlString = sr.ReadToEnd();
            sr.Close();
            stream.Close();
            return xmlString;
        }

        /// <summary>
        /// 设置订单状态packed 
        /// </summary>
        /// <param name="market"></param>
        /// <param name="orderItemIds">[123343,5344354]</param>
        /// <param name="messasge"></param>
        /// <returns></returns>
        public bool SetStatusToPacked(string market, string gioOrder, string orderItemIds, ref string messasge)
        {
            // Marks the given order items as packed, with dropship delivery and the shipping
            // provider from LazadaSetting. orderItemIds is comma-separated text that
            // GetOrderItemsArrayList wraps in brackets, so "123,456" is sent as "[123,456]".
            List<KeyValuePair<string, string>> itemlist = new List<KeyValuePair<string, string>>();

            KeyValuePair<string, string> orderItemIds_Pair = new KeyValuePair<string, string>("OrderItemIds", GetOrderItemsArrayList(orderItemIds));
            KeyValuePair<string, string> delicery_Pair = new KeyValuePair<string, string>("DeliveryType", "dropship");
            KeyValuePair<string, string> shippingProvider_Pair = new KeyValuePair<string, string>("ShippingProvider", LazadaSetting.ShippingProvider);

            itemlist.Add(orderItemIds_Pair);
            itemlist.Add(delicery_Pair);
            itemlist.Add(shippingProvider_Pair);

            string BatchNumber = LazadaWebUtil.instance.MakeReuqestByPost(market, "SetStatusToPackedByMarketplace", itemlist);
            // On success the Body text is logged against gioOrder with the GIO tag through
            // UMOrderBLL before returning true. On failure nothing is logged and messasge holds
            // the raw reply.
            if (BatchNumber.Contains("SuccessResponse"))
            {
                JObject Response = JObject.Parse(BatchNumber);
                JObject SuccessResponse = (JObject)Response["SuccessResponse"];
                string Body = SuccessResponse["Body"].ToString();
                UMOrderBLL.Instance.Lazada_OrderLog(market, "GIO", gioOrder, Body);

                return true;
            }
            else
            {
                messasge = BatchNumber;
                return false;
            }
        }

        /// <summary>
        /// Sends the same fields as SetStatusToPacked plus TrackingNumber, under the
        /// SetStatusToReadyToShip action. Success is logged the same way through UMOrderBLL; on
        /// failure message holds the raw reply.
        /// </summary>
        public bool SetStatusToReadyToShip(string market, string gioOrder, string orderItemIds, string trackingNumber, ref string message)
        {
            List<KeyValuePair<string, string>> itemlist = new List<KeyValuePair<string, string>>();

            KeyValuePair<string, string> orderItemIds_Pair = new KeyValuePair<string, string>("OrderItemIds", GetOrderItemsArrayList(orderItemIds));
            KeyValuePair<string, string> delicery_Pair = new KeyValuePair<string, string>("DeliveryType", "dropship");
            KeyValuePair<string, string> shippingProvider_Pair = new KeyValuePair<string, string>("ShippingProvider", LazadaSetting.ShippingProvider);
            KeyValuePair<string, string> trackingNumber_Pair = new KeyValuePair<string, string>("TrackingNumber", trackingNumber);
            itemlist.Add(orderItemIds_Pair);
            itemlist.Add(delicery_Pair);
            itemlist.Add(shippingProvider_Pair);
            itemlist.Add(trackingNumber_Pair);
            string result = LazadaWebUtil.instance.MakeReuqestByPost(market, "SetStatusToReadyToShip", itemlist);
            if (result.Contains("SuccessResponse"))
            {
                JObject Response = JObject.Parse(result);
                JObject SuccessResponse = (JObject)Response["SuccessResponse"];
                string Body = SuccessResponse["Body"].ToString();
                UMOrderBLL.Instance.Lazada_OrderLog(market, "GIO", gioOrder, Body);
                return true;
            }
            else
            {
                message = result;
                return false;
            }
        }

        /// <summary>
        /// Sets an invoice number on a single order item; the id is sent as given, without
        /// brackets. message is cleared first and filled only on failure.
        /// </summary>
        public bool SetInvoiceNumber(string market, string orderItemid, string invoiceNumber, ref string message)
        {
            message = string.Empty;
            List<KeyValuePair<string, string>> itemlist = new List<KeyValuePair<string, string>>();

            KeyValuePair<string, string> orderItemIds_Pair = new KeyValuePair<string, string>("OrderItemId", orderItemid);
            KeyValuePair<string, string> delicery_Pair = new KeyValuePair<string, string>("InvoiceNumber", invoiceNumber);
            itemlist.Add(orderItemIds_Pair);
            itemlist.Add(delicery_Pair);

            string result = LazadaWebUtil.instance.MakeReuqestByPost(market, "SetInvoiceNumber", itemlist);
            if (result.Contains("SuccessResponse"))
            {
                return true;
            }
            else
            {
                message = result;
                return false;
            }

        }
        /// <summary>
        /// 设置订单为shippe状态
        /// </summary>
        /// <param name="orderItemIds">[orderItem1,orderItem2,orderItem3]</param>
        ///  <param name="message">[orderItem1,orderItem2,orderItem3]</param>
        /// <returns></returns>
        public bool SetStatusToShipped(string market, string orderItemIds, ref string message)
        {
            // Sends the bracketed id list under the key OrderItemId, with no delivery or provider
            // fields; success is not logged.
            List<KeyValuePair<string, string>> itemlist = new List<KeyValuePair<string, string>>();

            KeyValuePair<string, string> orderItemIdsPair = new KeyValuePair<string, string>("OrderItemId", GetOrderItemsArrayList(orderItemIds));
            itemlist.Add(orderItemIdsPair);
            List<LazadaOrderModel> orderModelList = new List<LazadaOrderModel>();
            string resultString = LazadaWebUtil.instance.MakeReuqestByPost(market, "SetStatusToShipped", itemlist);
            if (resultString.Contains("SuccessResponse"))
            {
                return true;
            }
            else
            {
                //请求错误
                message = resultString;
                return false;
            }
        }

        /// <summary>
        /// Wraps the comma-separated id text in square brackets without checking or trimming it; an
        /// empty input yields "[]".
        /// </summary>
        public string GetOrderItemsArrayList(string orderitemsList)
        {
            string str = string.Empty;
            str = "[" + orderitemsList + "]";
            return str;
        }
        #endregion


    }
}
