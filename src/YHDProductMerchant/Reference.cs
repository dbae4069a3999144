namespace UnionMallSync.YHDProductMerchant {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void getProductMerchantCompletedEventHandler(object sender, getProductMerchantCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void shelvesUpProductCompletedEventHandler(object sender, shelvesUpProductCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void shelvesDownProductCompletedEventHandler(object sender, shelvesDownProductCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void updateProductStockCompletedEventHandler(object sender, updateProductStockCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void changeProductOuterIdCompletedEventHandler(object sender, changeProductOuterIdCompletedEventArgs e);
}
