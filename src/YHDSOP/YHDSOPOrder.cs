namespace UnionMallSync.YHDSOP
{
    /// <summary>
    /// 一号店SOP订单：Process 把它放进处理链(队列 YHDSOPOrder)。初版没有它的订单方法，
    /// 所以这一队列的行在 Handler.HandleRequest 找不到方法，记为 F。
    /// </summary>
    public class YHDSOPOrder : Handler
    {
    }
}
