/*
 * Provides this mall's ISyncProperty implementation, exposing the DownLoad and Upload members that
 * the interface requires.
 */
using System;

namespace UnionMallSync._3G
{
    public class _3GProperty : ISyncProperty
    {
        #region ISyncProperty 成员

        public  void DownLoad()
        {
            throw new NotImplementedException();
        }

        public  void Upload()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
