/*
 * Defines uItem, a plain holder for one stock record: a barcode string, an on-hand quantity and a
 * Guid field named TimeStamp. VJIAProperty is declared as this channel's ISyncProperty
 * implementation.
 */
using System;
using System.Security.Cryptography;

namespace UnionMallSync.VJIA
{
    public class uItem
    {
        /// <summary>
        /// Leaves SkunID null, Onhand 0 and TimeStamp Guid.Empty until the caller assigns them.
        /// </summary>
        public uItem()
        {
        
        }
        /// <summary>
        /// Copies the three arguments into the public fields without checks, so a null skunID is
        /// stored as given.
        /// </summary>
        public uItem(string skunID, int onhand, Guid timeStamp)
        {
            this.SkunID = skunID;
            this.Onhand = onhand;
            this.TimeStamp = timeStamp;
        }
        /// <summary>
        /// Not null.
        /// 条码.
        /// </summary>
        public string SkunID;
        /// <summary>
        /// Not null.
        /// 库存.
        /// </summary>
        public int Onhand;
        /// <summary>
        /// Not null.
        /// 记录时间.
        /// </summary>
        public Guid TimeStamp;
    }


    public  class VJIAProperty:ISyncProperty
    {
        #region ISyncProperty 成员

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
