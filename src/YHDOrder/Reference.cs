namespace UnionMallSync.YHDOrder {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void getOrdersCompletedEventHandler(object sender, getOrdersCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void updateShipmentsCompletedEventHandler(object sender, updateShipmentsCompletedEventArgs e);
}
