namespace UnionMallSync._360BUY
{
    /// <summary>
    /// 日志状态：the status that Handler.Log files a line under ("F" failed).
    /// </summary>
    public class EnumFolderType
    {
        public const string FAIL = "F";
    }
}
