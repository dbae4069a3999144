/*
 * Carries the outcome of a call as plain properties over private fields: an IsError flag, the
 * error code and message, the sub-system's code and message, the raw JSON result, the request
 * parameter and a mail title. Every string starts as an empty string and IsError as false, so a
 * default-constructed Response reads as success with empty text.
 */
namespace UnionMallSync
{
    public class Response
    {
        private bool _isError = false;
        private string _mailTitle = string.Empty;
        private string _parameter = string.Empty;
        private string _errMsg = string.Empty;
        private string _errCode = string.Empty;

        //获取子系统返回的错误代码
        private string _subErrCode = string.Empty;


        //获取子系统返回的错误信息
        private string _subErrMsg = string.Empty;

        /// <summary>
        /// Holds the raw result text as given; nothing in this class parses it.
        /// </summary>
        private string _jsonResponse = string.Empty;

        public Response() { }

        /// <summary>
        /// Assigns each argument to its matching property through the setters. The order is
        /// positional and the pairs differ: sub message comes before sub code, but code comes
        /// before message. Callers must follow this signature rather than the property order.
        /// </summary>
        public Response(string jsonRsp, string subEmsg, string subEcode,
                        string eCode, string eMsg, string parameter, string mailTitle, bool iserror)
        {
            IsError = iserror;
            JsonResponse = jsonRsp;
            SubErrMsg = subEmsg;
            SubErrCode = subEcode;
            ErrCode = eCode;
            ErrMsg = eMsg;
            Parameter = parameter;
            MailTitle = mailTitle;
        }

        /// <summary>
        /// 是否有错 默认为false
        /// </summary>
        public bool IsError { get { return _isError; } set { _isError = value; } }


        /// <summary>
        /// 邮件标题
        /// </summary>
        public string MailTitle { get { return _mailTitle; } set { _mailTitle = value; } }

        /// <summary>
        /// 请求的参数
        /// </summary>
        public string Parameter { get { return _parameter; } set { _parameter = value; } }

        /// <summary>
        /// 错误的信息
        /// </summary>
        public string ErrMsg { get { return _errMsg; } set { _errMsg = value; } }

        /// <summary>
        /// 错误的编号
        /// </summary>
        public string ErrCode { get { return _errCode; } set { _errCode = value; } }

        /// <summary>
        /// 获取子系统返回的错误代码
        /// </summary>
        public string SubErrCode { get { return _subErrCode; } set { _subErrCode = value; } }

        /// <summary>
        /// 获取子系统返回的错误信息
        /// </summary>
        public string SubErrMsg { get { return _subErrMsg; } set { _subErrMsg = value; } }

        /// <summary>
        /// 返回的结果
        /// </summary>
        public string JsonResponse { get { return _jsonResponse; } set { _jsonResponse = value; } }
    }
}
