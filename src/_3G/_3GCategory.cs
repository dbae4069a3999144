using UnionMallEntity;
using UnionMallBll;

namespace UnionMallSync._3G
{
    public partial class _3GCategory : ISyncCategory
    {
    }
}
