namespace UnionMallSync.VJIAReturnMakeBill {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetRejectMakeBillCompletedEventHandler(object sender, GetRejectMakeBillCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetReturnMakeBillCompletedEventHandler(object sender, GetReturnMakeBillCompletedEventArgs e);
}
