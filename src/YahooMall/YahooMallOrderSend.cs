/*
 * Marks a stored order as shipped on the mall. It refuses return or exchange orders, orders whose
 * header status is not Y, and orders without sub-order codes. Orders with a CATCH property are
 * confirmed through StoreDelivery/ConfirmOrders, and the shipment number, first barcode, all
 * barcodes and ship date are saved as properties. Other orders go through
 * ThirdPartyDelivery/ConfirmOrders, and only the shipment number is saved. Error text from a
 * failed confirmation is mailed, and the return value reports whether the confirmation succeeded.
 */
using System;
using System.Data;
using Newtonsoft.Json.Linq;
using Tiger.EShop.Entity;
using UnionMallBll;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;

namespace UnionMallSync.YahooMall
{
    public partial class YahooMallOrder
    {
        /// <summary>
        /// 订单发货
        /// </summary>
        /// <param name="OrderID"></param>
        /// <param name="errMessage"></param>
        /// <returns></returns>
        public bool SendGoods(string OrderID, ref string errMessage)
        {
            Log("YAHOOMALL发货程序开始:" + OrderID);
            bool isSuccess = true;
            errMessage = "";

            #region 检查是否为退单
            string RETUN = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RETUN");
            string RORDR = UMOrderBLL.Instance.GetOrderProperty(OrderID, "RORDR");
            // A non-empty RETUN or RORDR property blocks shipping. This and the other early
            // refusals return false without the failure mail below.
            if (!string.IsNullOrEmpty(RETUN) || !string.IsNullOrEmpty(RORDR))
            {
                Log("退换货单不执行发货:" + RETUN + RORDR);
                errMessage += "退换货单不执行发货";
                return false;
            }
            #endregion

            #region 检查是否为完结单
            Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable dt = OrderManager.Instance.GetDTOrderHeader(OrderID);
            // With no header row the status check is skipped and shipping continues.
            if (dt.Count > 0)
            {
                if (dt[0].Status != "Y")
                {
                    Log("订单未完成,不允许标记发货");
                    errMessage += "订单未完成,不允许标记发货";
                    return false;
                }
            }
            #endregion

            string catch_str = UMOrderBLL.Instance.GetOrderProperty(OrderID, "CATCH");
            DataTable suborder = UMOrderBLL.Instance.GetSubOrderCode(OrderID);
            // At least one sub-order code is required, which also means the payload below has an
            // entry to trim.
            if (suborder.Rows.Count == 0)
            {
                Log("没有包含子订单号");
                errMessage += "没有包含子订单号";
                return false;
            }
            //设置端
            string slend = UMOrderBLL.Instance.GetOrderProperty(OrderID, "SLEND");//发送端
            string sleno = UMOrderBLL.Instance.GetOrderProperty(OrderID, "SLENO");//发送端单号

            //超取
            if (!string.IsNullOrEmpty(catch_str))
            {
                string url = "StoreDelivery/ConfirmOrders";
                string subOrder = ""; int packcnt = 1;
                // Each sub-order row adds one entry from its subcode column, with PackageNo taken
                // from packcnt, which stays 1. For example, rows A and B give
                // [{"OrderCode":"A","PackageNo":1},{"OrderCode":"B","PackageNo":1}].
                foreach (DataRow dr in suborder.Rows)
                {
                    subOrder += "{\"OrderCode\":\"" + dr["subcode"].ToString() + "\",\"PackageNo\":" + packcnt.ToString() + "},";
                }
                // Removes the trailing comma before the entries are wrapped in brackets.
                subOrder = subOrder.Substring(0, subOrder.Length - 1);
                subOrder = "[" + subOrder + "]";
                string jsondata = YahooMallAPI.Instance.API(url, subOrder);
                JObject jo = JObject.Parse(jsondata);

                // Any code other than 00000 counts as a failure. errMessage then gets the response
                // message, followed by each failed message and its order codes, one per line.
                if (jo["ResponseCode"].ToString() != "00000")
                {
                    isSuccess = false;
                    errMessage += OrderID + "超取订单包装确认出错:" + jo["ResponseMessage"].ToString() + "\n";
                    JArray failedOrders = (JArray)jo["FailedOrders"];
                    foreach (var failed in failedOrders)
                    {
                        errMessage += failed["FailedMessage"].ToString() + ":\n";
                        JArray orderCodes = (JArray)failed["OrderCodes"];
                        foreach (JValue orderCode in orderCodes)
                        {
                            errMessage += orderCode.ToString() + "\n";
                        }
                    }
                }
                else
                {
                    #region 标记处相关信息
                    // The shipment number, ship date and BarCode come from the first successful
                    // entry. BarCodes joins every entry's BarCode with a trailing bar, so B1 and
                    // B2 give B1|B2|.
                    JArray ddjs = (JArray)jo["SuccessfulOrders"];
                    string ShipmentNo = ddjs[0]["ShipmentNo"].ToString();
                    // ToString with Formatting.None returns the token's JSON text, quoted for
                    // strings, and the Trim removes those quotes.
                    string ShipDate = ddjs[0]["ShipDate"].ToString(Newtonsoft.Json.Formatting.None).Trim('"');
                    // Only the date part before "T" of the date as sent (its JSON form) is kept,
                    // for example 2020-01-02T10:00:00 becomes 2020-01-02.
                    if (ShipDate.IndexOf("T") >= 0)
                        ShipDate = ShipDate.Substring(0, ShipDate.IndexOf("T"));
                    string BarCode = string.Empty;
                    string BarCodes = string.Empty;
                    BarCode = ddjs[0]["BarCode"].ToString();
                    foreach (var item in ddjs)
                    {
                        BarCodes = BarCodes + item["BarCode"].ToString() + "|";
                    }

                    #endregion
                    //更新到store库
                    OrderManager.Instance.SaveOrderPropertye(OrderID, "MAENO", ShipmentNo);
                    // Together with MAENO, the properties BARCO, BARCS and SNDTM store the first
                    // barcode, the joined barcode list and the date-only ship date.
                    OrderManager.Instance.SaveOrderPropertye(OrderID, "BARCO", BarCode);
                    OrderManager.Instance.SaveOrderPropertye(OrderID, "BARCS", BarCodes);
                    OrderManager.Instance.SaveOrderPropertye(OrderID, "SNDTM", ShipDate);
                }
            }
            else//直配
            {
                // DeliveryType is sent as 1 for every entry.
                string deliverytype = "1";
                string url = "ThirdPartyDelivery/ConfirmOrders";
                string subOrder = "";
                int packcnt = 1;
                foreach (DataRow dr in suborder.Rows)
                {
                    subOrder += "{\"OrderCode\":\"" + dr["subcode"].ToString() + "\",\"PackageNo\":" + packcnt.ToString() + ",\"DeliveryType\":" + deliverytype + "},";
                }
                subOrder = subOrder.Substring(0, subOrder.Length - 1);
                subOrder = "[" + subOrder + "]";
                string jsondata = YahooMallAPI.Instance.API(url, subOrder);
                JObject jo = JObject.Parse(jsondata);
                if (jo["ResponseCode"].ToString() != "00000")
                {
                    isSuccess = false;
                    errMessage += OrderID + "三方出货确认出错:" + jo["ResponseMessage"].ToString() + "\n";
                    JArray failedOrders = (JArray)jo["FailedOrders"];
                    foreach (var failed in failedOrders)
                    {
                        errMessage += failed["FailedMessage"].ToString() + ":\n";
                        JArray orderCodes = (JArray)failed["OrderCodes"];
                        foreach (JValue orderCode in orderCodes)
                        {
                            errMessage += orderCode.ToString() + "\n";
                        }
                    }
                }
                else
                {
                    #region 标记处相关信息
                    JArray ddjs = (JArray)jo["SuccessfulOrders"];
                    // Only the first successful entry's shipment number is stored.
                    string ShipmentNo = ddjs[0]["ShipmentNo"].ToString();
                    #endregion
                    //更新到store库
                    OrderManager.Instance.SaveOrderPropertye(OrderID, "MAENO", ShipmentNo);
                }
            }
            // errMessage can hold text here only from a failed confirmation, since the earlier
            // refusals have already returned.
            if (!string.IsNullOrEmpty(errMessage))
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall订单标记发货失败",
                                             errMessage);
            }

            // True unless the confirmation's ResponseCode was something other than 00000.
            return isSuccess;
        }
    }
}
