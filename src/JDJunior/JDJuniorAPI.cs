using UnionMallEntity;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using System.Security.Cryptography;
using System.Net.Security;

namespace UnionMallSync.JDJunior
{
    /// <summary>清水接口
    /// 
    /// </summary>
    public class JDJuniorAPI
    {
       
    }
}
