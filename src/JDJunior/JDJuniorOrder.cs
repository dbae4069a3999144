/*
 * Order sync handler for this mall; Cancel takes an order id and runs no code.
 */
using UnionMallEntity;
using UnionMallBll;

namespace UnionMallSync.JDJunior
{
    /// <summary>清水订单
    /// 
    /// </summary>
    public partial class JDJuniorOrder : Handler, ISyncOrder
    {
        #region ISyncOrder 成员

        public void Cancel(string orderid)
        {
            
        }
        #endregion
    }
}
