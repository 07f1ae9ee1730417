namespace RtgsWeb.WebReferenceNew
{
    using System.Data;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client of the QuaneTec account service (an ASMX service, SOAP namespace
    /// "http://tempuri.org/"). Its address is the application setting RtgsWeb_WebReferenceNew_Service1 (Properties/Settings).
    /// </summary>
    [WebServiceBinding(Name = "Service1Soap", Namespace = "http://tempuri.org/")]
    public class Service1 : SoapHttpClientProtocol
    {
        public Service1()
        {
            Url = global::RtgsWeb.Properties.Settings.Default.RtgsWeb_WebReferenceNew_Service1;
        }

        /// <summary>Account information: table ACCTINFO (and SIGNATURE) of the account.</summary>
        [SoapDocumentMethod("http://tempuri.org/RTGS",
            RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/",
            Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet RTGS(string user, string pass, string acc)
        {
            object[] results = Invoke("RTGS", new object[] { user, pass, acc });
            return (DataSet)results[0];
        }
    }
}
