namespace UnionMallSync.VjiaReturnOrder {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetReturnFormInfoBysupplierIDCompletedEventHandler(object sender, GetReturnFormInfoBysupplierIDCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetReturnFormInfoBysupplierIDAndTimeCompletedEventHandler(object sender, GetReturnFormInfoBysupplierIDAndTimeCompletedEventArgs e);
}
