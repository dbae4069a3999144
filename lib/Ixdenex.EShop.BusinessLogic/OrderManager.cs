namespace Ixdenex.EShop.BusinessLogic
{
    /// <summary>
    /// The ERP orders under the Ixdenex name of the maker's business logic: the same manager as
    /// Tiger.EShop.BusinessLogic.OrderManager.
    /// </summary>
    public class OrderManager
    {
        public static Tiger.EShop.BusinessLogic.OrderManager Instance
        {
            get { return Tiger.EShop.BusinessLogic.OrderManager.Instance; }
        }
    }
}
