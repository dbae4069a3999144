using Newtonsoft.Json.Linq;

namespace UnionMallSync.PDD
{
    /// <summary>
    /// 拼多多品类导入
    /// </summary>
    public class PDDCategory : Handler,ISyncCategory 
    {
    }
}
