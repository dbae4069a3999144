/*
 * SOAP client for a storage-sync service with one operation, StorageSync, callable directly or
 * through a Begin/End pair. Each call sends the value of MySoapHeaderValue as a SOAP header.
 */
namespace UnionMallSync.VjiaUploadInvy3
{
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "StorageSyncServiceSoap", Namespace = "http://mock.interface.optimus.insyn.acsi.synacorp.com/")]
    public partial class StorageSyncService : System.Web.Services.Protocols.SoapHttpClientProtocol 
    {
        /// <summary>
        /// Names the member whose value is serialized into the request header; VANCLSOPProduct sets
        /// it before any call.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("MySoapHeaderValue")]
        [SoapDocumentMethodAttribute("", RequestNamespace = "http://mock.interface.optimus.insyn.acsi.synacorp.com/", ResponseNamespace = "http://mock.interface.optimus.insyn.acsi.synacorp.com/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("StorageSyncResure")]
        public string StorageSync(string supplierId, string xmldata) {
            // Invoke returns the reply values as an array. The first is the string result, and a
            // null result would throw on ToString.
            return this.Invoke("StorageSync", new object[] {
                        supplierId,
                        xmldata})[0].ToString();
        }
        
        public System.IAsyncResult BeginStorageSync(string supplierId, string xmldata, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("StorageSync", new object[] {
                        supplierId,
                        xmldata}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the IAsyncResult returned by BeginStorageSync. The cast yields null for a null
        /// result instead of throwing.
        /// </summary>
        public string EndStorageSync(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
