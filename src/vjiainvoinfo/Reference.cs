namespace UnionMallSync.vjiainvoinfo {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetInvoiceInfoCompletedEventHandler(object sender, GetInvoiceInfoCompletedEventArgs e);
}
