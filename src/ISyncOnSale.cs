namespace UnionMallSync
{
    /// <summary>
    /// Marks a handler that reads a mall's items on sale, their stock and ratings. The handlers
    /// hold no member in common, so the queue's method name reaches them through Handler only.
    /// </summary>
    public interface ISyncOnSale
    {
    }
}
