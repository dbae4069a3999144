namespace UnionMallSync.VelreTra
{
    /// <summary>
    /// The link of the handler chain that Process.ExecByMethod makes for the queue rows of
    /// VELRETRA/OnSale. No file of the program holds its methods, so a row that names one is
    /// logged as failed (Handler.HandleRequest finds no such method).
    /// </summary>
    public class VelreTraOnSale : Handler
    {
    }
}
