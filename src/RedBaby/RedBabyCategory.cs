/*
 * Implements the category sync contract for this channel with empty download and upload, so
 * calling either does nothing.
 */
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web;

namespace UnionMallSync.RedBaby
{
    public class RedBabyCategory:Handler, ISyncCategory
    {
        #region ISyncCategory 成员

        public void DownLoad()
        {
        }

        public void Upload()
        {
        }

        #endregion
    }
}
