namespace UnionMallSync.ShopeeTeldatix
{
    /// <summary>
    /// The TELDATIX shop's order handler, which ShopeeOrder.Download runs after its own shop. It
    /// holds no order code for this shop: Download does nothing.
    /// </summary>
    public class ShopeeTeldatixOrder : Handler
    {
        public void Download()
        {
        }
    }
}
