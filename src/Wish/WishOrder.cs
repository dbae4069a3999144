namespace UnionMallSync.Wish
{
    /// <summary>
    /// The WISHORDER queue's handler, which Process puts in its chain. The first commit has no
    /// file and no order code for Wish (WishSetting names the order URLs only): a queue row for
    /// it finds no method and is closed as failed.
    /// </summary>
    public class WishOrder : Handler
    {
    }
}
