namespace UnionMallSync.Jumei
{
    /// <summary>
    /// The chain's handler for JUMEI order rows (site JUMEI, object Order). No queue method of
    /// this mall's orders is written yet, so a row for it is logged as a method not found.
    /// </summary>
    public class JUMEIOrder : Handler, ISyncOrder
    {
    }
}
