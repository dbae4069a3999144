/*
 * Implements the on-sale sync interface for the Suning store. Every member here, including upload,
 * inventory download, logistics trace and rate lookups, throws NotImplementedException when
 * called, so a caller reaching this class through ISyncOnSale gets that exception instead of a
 * result.
 */
using System;


namespace UnionMallSync.SuNingOS
{
    /// <summary>
    /// 苏宁商品上架
    /// </summary>
    public class SuNingOSOnSale : Handler, ISyncOnSale
    {
        public void DownLoad()
        {
            throw new System.NotImplementedException();
        }

        public void DownloadInventory(string keywords)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// 获取物流轨迹
        /// </summary>
        public void GetLogisticsTrace()
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// The order-specific overload behaves the same as the parameterless one: it throws without
        /// reading orderid.
        /// </summary>
        public void GetLogisticsTrace(string orderid)
        {
            throw new System.NotImplementedException();
        }

        public void GetOnSaleInvy(string styleID)
        {
            throw new System.NotImplementedException();
        }

        public void GetRate()
        {
            throw new System.NotImplementedException();
        }

        public void GetRate(string orderid)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// 商品上架 
        /// </summary>
        public void Upload()
        {
            throw new System.NotImplementedException();
        }


    }
}
