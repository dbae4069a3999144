/*
 * Saves one parsed mall order as a new internal order, unless the order or any of its merged codes
 * already has a generated order ID. It allocates a new order number with prefix argument TW,
 * writes properties for non-P and store-pickup orders, links each item's code and SKU to that
 * number through SubOrderCode, and then saves the order through MyController. Exceptions are
 * logged and mailed rather than rethrown, so callers' loops go on.
 */
using System;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;

namespace UnionMallSync.YahooMall
{
    public partial class YahooMallOrder
    {
        /// <summary>
        /// 单笔订单详情
        /// </summary>
        /// <param name="order"></param>
        public void DownLoadTradeDetailNew(Order order)
        {
            try
            {
                // An order whose deal_code already has a generated order ID is skipped without any
                // log entry.
                string prefix = OrderManager.Instance.GetGenedOrderID(YahooMallSetting.Order_MALL_ID, order.deal_code);
                if (!string.IsNullOrEmpty(prefix))
                {
                    return;
                }
                // Items can carry the codes of merged orders, so each one is checked too; any hit
                // skips the whole order, including its other codes.
                foreach (OrderItem item in order.item_list)
                {
                    string dealCoderRef = item.itemOrderId;
                    string refix = OrderManager.Instance.GetGenedOrderID(YahooMallSetting.Order_MALL_ID, dealCoderRef);
                    if (!string.IsNullOrEmpty(refix))
                    {
                        return;
                    }
                }
                // Saving requires an empty genOrderError and at least one item; otherwise the deal
                // code and genOrderError are logged.
                if (order != null && string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    int mall_order_flag = 0;
                    // Status P maps to flag 1, and any other status adds WAITP = Y. The parsers in
                    // YahooMallOrder set status P, so their orders get no WAITP property.
                    if (order.MallOrderStatus == "P")
                    {
                        mall_order_flag = 1;
                    }
                    // Every property, sub-code and the order itself are stored under this one new
                    // number.
                    string REQUISITIONNO = OrderManager.Instance.GenNewUnionMallOrderID("TW");
                    processMsg = "YahooMall拉单开始:" + REQUISITIONNO+":"+order.deal_code;
                    Log(processMsg);
                    if (mall_order_flag == 0)
                    {
                        OrderManager.Instance.SaveOrderPropertye(REQUISITIONNO, "WAITP", "Y");
                    }
                    if (!string.IsNullOrEmpty(order.CATCH))
                    {
                        OrderManager.Instance.SaveOrderPropertye(REQUISITIONNO, "CATCH", "Y");//超取订单
                        OrderManager.Instance.SaveOrderPropertye(REQUISITIONNO, "SFROM", order.CATCH);//地址
                        // The process log receives characters 3–4 and characters 0–2 of the new
                        // number, so the number must be at least five characters long.
                        OrderManager.Instance.SaveDTProcessLog(REQUISITIONNO.Substring(3, 2), REQUISITIONNO.Substring(0, 3), REQUISITIONNO, "超取订单:" + order.CATCH, "系统拉单", "Y");
                    }
                    foreach (OrderItem item in order.item_list)
                    {
                        // One SubOrderCode call per item links the item's code and skun to the new
                        // number and to the mall code.
                        UMOrderBLL.Instance.SubOrderCode(REQUISITIONNO, order.deal_code, item.itemOrderId, item.skun, YahooMallSetting.Order_MALL_ID);
                    }
                    // The order itself is saved last, after its properties and sub-codes.
                    MyController.SaveOrder(order, REQUISITIONNO, YahooMallSetting.Order_MALL_ID);
                    processMsg = "YahooMall拉单完成:" + REQUISITIONNO + ":" + order.deal_code;
                    Log(processMsg);
                    System.Diagnostics.Debug.Write("完成一次拉单:" + REQUISITIONNO);
                }
                else
                {
                    if (order != null)
                    {
                        Log("YahooMall调用API失败错误信息："+ order.deal_code+":"+order.genOrderError, "F");
                    }
                }
            }
            catch (Exception error)
            {
                // Errors are logged and mailed, not rethrown, so callers' save loops continue.
                Log(error.ToString());
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "F"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "T"),
                                             Tools.Instance.GetEmailRole(YahooMallSetting.UNION_MALL_ID, "C"),
                                             "YahooMall拉单错误信息",
                                             "生成订单出错.\n" + error.ToString());
            }
        }

    }
}
