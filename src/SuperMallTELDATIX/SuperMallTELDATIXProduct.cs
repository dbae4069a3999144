namespace UnionMallSync.SuperMallTELDATIX
{
    /// <summary>
    /// The product handler of the TELDATIX store that Process puts in its chain (queues
    /// SuperMallTELDATIX and SuperMallTELDATIXAll, object Product). It holds no job method: a
    /// queue row naming one is closed as a missing method.
    /// </summary>
    public class SuperMallTELDATIXProduct : Handler
    {
    }
}
