/*
 * HiTao product sync handler; DownloadSku takes a type argument and its body is empty.
 */
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using UnionMallBll;

namespace UnionMallSync.HiTao
{
    public class HiTaoProduct : Handler, ISyncProduct
    {

        #region ISyncProduct 成员


        public void DownloadSku(string type)
        {
            
        }

        #endregion
    }
}
