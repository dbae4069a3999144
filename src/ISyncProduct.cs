namespace UnionMallSync
{
    /// <summary>
    /// Marks a handler that syncs styles (items, SKUs, stock, prices) with a mall. The handlers
    /// hold no member in common, so the queue's method name reaches them through Handler only.
    /// </summary>
    public interface ISyncProduct
    {
    }
}
