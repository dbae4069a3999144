using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.Alibaba
{
    public partial class AlibabaOnSale : Handler, ISyncOnSale
    {
    }
}
