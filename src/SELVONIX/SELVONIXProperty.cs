using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using LeFeng.POP.OpenAPI;

namespace UnionMallSync.SELVONIX
{
    public partial class SELVONIXProperty : ISyncProperty
    {
    }
}
