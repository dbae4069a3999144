namespace UnionMallSync.RedBabyService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void synGoodsStockOneCompletedEventHandler(object sender, synGoodsStockOneCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void updateGoodsStockNumberCompletedEventHandler(object sender, updateGoodsStockNumberCompletedEventArgs e);
}
