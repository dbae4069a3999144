namespace UnionMallSync.VjiaSendGoods {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void SendGoodsConfirmCompletedEventHandler(object sender, SendGoodsConfirmCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetSendOrderPageByTimeCompletedEventHandler(object sender, GetSendOrderPageByTimeCompletedEventArgs e);
}
