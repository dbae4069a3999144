/*
 * Routes order-sync calls to a Lazada controller. Only Completed and Download do work: Completed
 * passes the order ID to SendGood, and Download calls DownLoad. Every other member returns without
 * doing anything.
 */
using UnionMallSync.LazadaNew.Controller;

namespace UnionMallSync.LazadaNew
{
    public class LazadaNewOrder : Handler, ISyncOrder
    {
        public void Cancel()
        {
        }

        public void Cancel(string orderid)
        {
        }

        public void ClearSendGood()
        {
        }

        public void Completed(string OrderID)
        {
            // Each call creates its own controller, so this class keeps no controller between
            // calls.
            LazadaController controller = new LazadaController();
            controller.SendGood(OrderID);
        }

        public void Download()
        {
            LazadaController controller = new LazadaController();
            controller.DownLoad();
        }

        public void GotAPayment(string OrderID)
        {
        }

        public void Refund()
        {
        }

        public void SaveOrder()
        {
        }

        public void VerifyOrder(string OrderID)
        {
        }
    }
}
