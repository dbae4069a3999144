namespace UnionMallSync.Lazada.bean
{
    /// <summary>
    /// 返回消息
    /// </summary>
    public class LazadaResponse
    {
        /// <summary>
        /// 成功
        /// </summary>
        public LazadaSuccessResponse SuccessResponse { get; set; }

        /// <summary>
        /// 错误
        /// </summary>
        public LazadaErrorResponse ErrorResponse { get; set; }
    }
}
