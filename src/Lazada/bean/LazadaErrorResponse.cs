/*
 * Error reply shape, reusing the same ResponseHead and ResponseBody types as the success reply.
 */
namespace UnionMallSync.Lazada.bean
{
    /// <summary>
    /// 错误返回的body  ，这里用另外一个实体泛型存也可以
    /// </summary>
    public class LazadaErrorResponse
    {
        public ResponseHead Head { get; set; }
        
        public ResponseBody Body { get; set; }
         
    }
}
