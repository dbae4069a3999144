namespace UnionMallSync.SuperMallTELDATIX
{
    /// <summary>
    /// The product handler of the TELDATIX store that Process puts in its chain (queues
    /// SuperMallTELDATIX and SuperMallTELDATIXAll, object Product). The first commit has no file
    /// for it under this or another name, so it holds no job method: a queue row naming one is
    /// closed as a missing method.
    /// </summary>
    public class SuperMallTELDATIXProduct : Handler
    {
    }
}
