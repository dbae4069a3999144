/*
 * Body type shared by error and success replies. It lists warnings and errors per SKU, and each
 * item pairs a message with the SellerSku it concerns.
 */
using System.Collections.Generic;

namespace UnionMallSync.Lazada.bean
{
    /// <summary>
    /// 错误或者成功后body实体
    /// </summary>
    public class ResponseBody
    { 
        public List<WarningsItem> Warnings { get; set; }
        public List<ErrorsItem> Errors { get; set; }
        public class WarningsItem
        {
            public string Message { get; set; }
            public string SellerSku { get; set; }
        }

        public class ErrorsItem
        {
             
            public string Message { get; set; }
            public string SellerSku { get; set; }
        }
    }
}
