namespace UnionMallSync.RedBabyService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void synGoodsStockCompletedEventHandler(object sender, synGoodsStockCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void getGoodsStockByCodeCompletedEventHandler(object sender, getGoodsStockByCodeCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void selectGoodsStockByCodeCompletedEventHandler(object sender, selectGoodsStockByCodeCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void synGoodsPriceCompletedEventHandler(object sender, synGoodsPriceCompletedEventArgs e);
}
