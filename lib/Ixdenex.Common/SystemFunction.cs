namespace Ixdenex.Common
{
    /// <summary>
    /// The common functions under the Ixdenex name of the maker's common library: the same as
    /// Tiger.Common.SystemFunction (Left, Right, SendMail, GetAppStringsConfigByID, ...).
    /// </summary>
    public class SystemFunction : Tiger.Common.SystemFunction
    {
    }
}
