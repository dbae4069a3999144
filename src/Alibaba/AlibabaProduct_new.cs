/*
 * Declares an empty class with no members in the Alibaba sync namespace.
 */
using Newtonsoft.Json.Linq;

using UnionMallEntity;
using UnionMallBll;
using Tiger.EShop.Entity;
using Tiger.Web;
namespace UnionMallSync.Alibaba
{
    public class AlibabaProduct_new
    {
    }
}
