using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using LeFeng.POP.OpenAPI;
using LeFeng.POP.OpenAPI.Models;

namespace UnionMallSync.SELVONIX
{
    public partial class SELVONIXProperty : ISyncProperty
    {
    }
}
