namespace UnionMallSync.VjiaStockout {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void OrderStockoutCompletedEventHandler(object sender, OrderStockoutCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void OrderDistributionCompletedEventHandler(object sender, OrderDistributionCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void ModifyExpressInfoCompletedEventHandler(object sender, ModifyExpressInfoCompletedEventArgs e);
}
