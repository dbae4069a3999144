/*
 * Exposes a static Insert method that takes two strings and returns at once.
 */
using System.Data.SqlClient;
using Tiger.Common;
using System.Data.Common;
namespace UnionMallSync.Galsatia
{
    public class Insert_Standard_ErrorLog
    {
        public static void Insert(string x, string y)
        {
        }
    }
}
