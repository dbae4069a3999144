using System.Windows.Forms;
using System.Data.SqlClient;
using UnionMallBll;
using Tiger.EShop.BusinessLogic;
using Tiger.Common;
using UnionMallSync.Properties;

namespace UnionMallSync.MOMO
{
    internal partial class MOMOProperty : Handler, ISyncProperty
    {
    }
}
