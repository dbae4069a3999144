namespace UnionMallSync.YHDSettleReport {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void getSettleREportDetailCompletedEventHandler(object sender, getSettleREportDetailCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void getSettleReportSumCompletedEventHandler(object sender, getSettleReportSumCompletedEventArgs e);
}
