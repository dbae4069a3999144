/*
 * Product sync handler for this mall; DownloadSku takes a type string and runs no code.
 */
using UnionMallEntity;
using UnionMallBll;
using UnionMallBll;

namespace UnionMallSync.JDJunior
{
    /// <summary>清水商品
    /// 
    /// </summary>
    public partial class JDJuniorProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员


        public void DownloadSku(string type)
        {

        }
        #endregion
    }
}
