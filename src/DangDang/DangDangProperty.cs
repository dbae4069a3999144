/*
 * Plugs Dangdang into the shared Handler base as an ISyncProperty implementation.
 */
using UnionMallBll;

namespace UnionMallSync.DangDang
{
    public class DangdangProperty : Handler, ISyncProperty
    {
        public void DownLoad()
        {
        }

        public void Upload()
        {
        }
    }
}
