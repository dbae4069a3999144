namespace UnionMallSync.Lazada.bean
{
    /// <summary>
    /// 成功返回
    /// </summary>
    public class LazadaSuccessResponse
    {
        /// <summary>
        /// 成功返回的head
        /// </summary>
        public ResponseHead Head { get; set; }
        /// <summary>
        /// 成功返回的body
        /// </summary>
        public ResponseBody Body { get; set; }
    }
}
