namespace UnionMallSync.MALLHTML {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void UploadImageByChannelCompletedEventHandler(object sender, UploadImageByChannelCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void UploadImageToTaobaoCompletedEventHandler(object sender, UploadImageToTaobaoCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void UploadImageToTaobao2CompletedEventHandler(object sender, UploadImageToTaobao2CompletedEventArgs e);
}
