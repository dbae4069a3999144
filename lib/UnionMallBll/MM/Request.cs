namespace UnionMallBll.MM
{
    /// <summary>
    /// The answer of a mall item update that the product jobs return to their caller.
    /// </summary>
    public class Request
    {
    }
}
