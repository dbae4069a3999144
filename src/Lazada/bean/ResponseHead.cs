namespace UnionMallSync.Lazada.bean
{
    /// <summary>
    /// 错误或者成功返回的Head
    /// </summary>
    public class ResponseHead
    {
        /// <summary>
        /// 相应动作
        /// </summary>
        public string RequestAction { get; set; }
        /// <summary>
        /// 请求Id
        /// </summary>
        public string RequestId { get; set; }
        /// <summary>
        /// 响应类型
        /// </summary>
        public string ResponseType { get; set; }
        /// <summary>
        /// 请求时间
        /// </summary>
        public string Timestamp { get; set; }
    }
}
