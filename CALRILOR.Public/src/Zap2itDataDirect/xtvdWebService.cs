/*
 * A SOAP client for a TV-listings web service. The constructor fixes the endpoint and the
 * account's credentials. activate and download are RPC-style SOAP calls posted to Url, and each
 * has a synchronous form and a Begin/End pair. An End call, given the IAsyncResult from its Begin
 * call, waits for the reply and throws as the synchronous form would.
 */
namespace Zap2itDataDirect {
    using System;
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="xtvdBinding", Namespace="urn:TMSWebServices")]
    public partial class xtvdWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The credentials are sent with every call; the empty string means no domain is given.
        /// </summary>
        public xtvdWebService(string username, string password) {
            this.Credentials = new System.Net.NetworkCredential(username,password,"");
            // Url is a public property of the base class, so a caller can point the client at
            // another endpoint after construction, as the tests do.
            this.Url = "http://datadirect.webservices.zap2it.com/tvlistings/xtvdService";
        }

        /// <summary>
        /// Must succeed for the account before download will return data.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:TMSWebServices:xtvdWebService#activate", RequestNamespace="urn:TMSWebServices", ResponseNamespace="")]
        public void activate(string deviceType, string activationKey) {
            // Invoke sends the arguments as the call's parameters in this order, and a SOAP fault
            // from the service comes back as a SoapException.
            this.Invoke("activate", new object[] {
                        deviceType,
                        activationKey});
        }
        
        public System.IAsyncResult Beginactivate(string deviceType, string activationKey, System.AsyncCallback callback, object asyncState) {
            // BeginInvoke returns at once. callback, if not null, runs when the reply arrives, and
            // asyncState is handed back in the IAsyncResult.
            return this.BeginInvoke("activate", new object[] {
                        deviceType,
                        activationKey}, callback, asyncState);
        }
        
        public void Endactivate(System.IAsyncResult asyncResult) {
            // EndInvoke waits for the reply and rethrows any fault; activate has no return value,
            // so the results are dropped.
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:TMSWebServices:xtvdWebService#download", RequestNamespace="urn:TMSWebServices", ResponseNamespace="")]
        public object download(string startTime, string endTime) {
            // Both times go out exactly as the caller wrote them, so the caller picks their
            // format; the tests pass ISO 8601 UTC text such as 2026-12-14T18:00:00Z.
            object[] results = this.Invoke("download", new object[] {
                        startTime,
                        endTime});
            // The reply's single return value is handed back as object, and callers cast it; the
            // tests cast it to string.
            return ((object)(results[0]));
        }
        
        /// <summary>
        /// This asynchronous form takes DateTime values and sends them as the strings that the
        /// synchronous download takes.
        /// </summary>
        public System.IAsyncResult Begindownload(System.DateTime startTime, System.DateTime endTime, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("download", new object[] {
                        System.Xml.XmlConvert.ToString(startTime, System.Xml.XmlDateTimeSerializationMode.RoundtripKind),
                        System.Xml.XmlConvert.ToString(endTime, System.Xml.XmlDateTimeSerializationMode.RoundtripKind)}, callback, asyncState);
        }
        
        public object Enddownload(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // results[0] is the same single return value that the synchronous download gives.
            return ((object)(results[0]));
        }
    }

}
