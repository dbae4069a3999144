namespace UnionMallSync.Jumei
{
    /// <summary>
    /// The chain's handler for JUMEI product rows (site JUMEI, object Product). No queue method
    /// of this mall's products is written yet, so a row for it is logged as a method not found.
    /// </summary>
    public class JUMEIProduct : Handler, ISyncProduct
    {
    }
}
