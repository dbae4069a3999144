/*
 * Implements the product sync interface with a DownloadSku that does nothing with its type
 * argument.
 */
namespace UnionMallSync.Yoho
{
    public class YohoProduct : Handler,ISyncProduct 
    {

        #region ISyncProduct 成员
        public void DownloadSku(string type)
        {

        }

        #endregion
    }
}
