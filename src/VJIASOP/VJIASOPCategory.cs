/*
 * Declares VJIASOPCategory as this namespace's ISyncCategory implementation, with DownLoad and
 * Upload as its only members.
 */
using System;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.Properties;
namespace UnionMallSync.VJIASOP
{
    public class VJIASOPCategory : ISyncCategory
    {
        public void DownLoad()
        {
            throw new NotImplementedException();
        }
        public void Upload()
        {
            throw new NotImplementedException();
        }

    }
}
