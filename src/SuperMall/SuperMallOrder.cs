namespace UnionMallSync.SuperMall
{
    /// <summary>
    /// The order handler of the mall that Process puts in its chain (queue SuperMallOrder, site
    /// SuperMall, object Order). It holds no job method: a queue row naming one is closed as a
    /// missing method.
    /// </summary>
    public class SuperMallOrder : Handler
    {
    }
}
