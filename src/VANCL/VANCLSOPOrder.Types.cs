using System;
using System.Diagnostics;
using Tiger.EShop.BusinessLogic;

namespace UnionMallSync.VANCL
{
    /// <summary>
    /// 订单: the program's order with what VANCLSOPOrder keeps of a mall order it has processed.
    /// </summary>
    public class Order : UnionMallSync.Order
    {
        /// <summary>
        /// 处理时间
        /// </summary>
        public string cSJS;
        /// <summary>
        /// 处理状态
        /// </summary>
        public string cChuLiStatus;
    }

    /// <summary>
    /// 文本日志: the lines go to the program's trace listeners.
    /// </summary>
    public class LogText
    {
        private static readonly LogText instance = new LogText();

        public static LogText Instance
        {
            get { return instance; }
        }

        public void TraceInfo(string message)
        {
            Trace.TraceInformation(message);
        }

        public void TraceError(string message)
        {
            Trace.TraceError(message);
        }
    }

    public static class VANCLSOPOrderManager
    {
        /// <summary>
        /// 保存联盟商城订单: the mall order saved as a new ERP order of the site; its ID, or null
        /// (processMsg: why) when the order has no line.
        /// </summary>
        public static string AddUnionMallOrder1(this OrderManager manager, Order order, string site, string path, string billTemplet, out string processMsg,
            string wareHouse, int count, string onlySkuNo, string channel, string postShop, string siteSale, int dealSendTypeId)
        {
            processMsg = string.Empty;
            if (order.item_list.Count == 0)
            {
                processMsg = site + "订单没有商品:" + order.deal_code;
                return null;
            }
            string orderID = manager.GenNewUnionMallOrderID();
            new OrderController().SaveOrder(order, orderID, site);
            return orderID;
        }
    }
}
