namespace UnionMallSync
{
    /// <summary>
    /// Marks a handler that syncs a mall's categories. The handlers hold no member in common, so
    /// the queue's method name reaches them through Handler only.
    /// </summary>
    public interface ISyncCategory
    {
    }
}
