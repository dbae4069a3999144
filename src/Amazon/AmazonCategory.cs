/*
 * Implements ISyncCategory for Amazon; calling either DownLoad or Upload throws
 * NotImplementedException.
 */
using System;
using UnionMallBll;

namespace UnionMallSync.Amazon
{
    /// <summary>
    /// 类目
    /// </summary>
    public class AmazonCategory : ISyncCategory
    {
        #region ISyncCategory 成员

        public void DownLoad()
        {
            throw new NotImplementedException();
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
