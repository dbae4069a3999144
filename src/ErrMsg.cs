/*
 * A mutable record describing one failure: whether an error occurred, its message and code, and
 * the parameter and method involved. It holds no logic. A new instance has IsError false and every
 * string null until it is assigned.
 */
namespace UnionMallSync
{
    public class ErrMsg
    {
        private bool _isError;
        private string _errMessage;
        private string _errCode;
        private string _parameter;
        private string _method;

        /// <summary>
        /// 发生错误时为真
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
            set { _isError = value; }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMessage
        {
            get { return _errMessage; }
            set { _errMessage = value; }
        }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string ErrCode
        {
            get { return _errCode; }
            set { _errCode = value; }
        }

        /// <summary>
        /// 参数
        /// </summary>
        public string Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        /// <summary>
        /// 发生错误的方法
        /// </summary>
        public string Method
        {
            get { return _method; }
            set { _method = value; }
        }

    }
}
