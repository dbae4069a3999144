/*
 * Holds a request's error details as plain get/set properties over private fields: an error flag,
 * message, code, the request parameter and the method where the error arose. No property checks or
 * derives anything.
 */
namespace UnionMallSync
{
    public class Request
    {
        /// <summary>
        /// IsError starts at the bool default of false, and the string fields start as null until
        /// set, unlike Response, whose strings start empty.
        /// </summary>
        private bool _isError;
        private string _errMsg;
        private string _errCode;
        private string _parameter;
        private string _method;

        /// <summary>
        /// 是否有错 默认为false
        /// </summary>
        public bool IsError { get { return _isError; } set { _isError = value; } }
        /// <summary>
        /// 错误的信息
        /// </summary>
        public string ErrMsg { get { return _errMsg; } set { _errMsg = value; } }
        /// <summary>
        /// 错误的编号
        /// </summary>
        public string ErrCode { get { return _errCode; } set { _errCode = value; } }
        /// <summary>
        /// 请求的参数
        /// </summary>
        public string Parameter { get { return _parameter; } set { _parameter = value; } }
        /// <summary>
        /// 错误发生的方法
        /// </summary>
        public string Method { get { return _method; } set { _method = value; } }
    }
}
