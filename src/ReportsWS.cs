/*
 * Declares the SOAP client for the report server's catalog calls and the types its XML replies are
 * read into. Each method passes its arguments by position to SoapHttpClientProtocol.Invoke, which
 * posts a document/literal wrapped request under ServiceNamespace. Invoke returns the reply's
 * parts, of which the first is the array. Every type carries the same XmlType namespace, so the
 * reply's elements bind to its fields.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ReportViewer.ReportsWS
{
    /// <summary>
    /// Proxy of the report server's ReportService.asmx, in the form a web reference generates,
    /// holding only the calls that Reports makes.
    /// </summary>
    [WebServiceBinding(Name = "ReportingServiceSoap", Namespace = ReportingService.ServiceNamespace)]
    public class ReportingService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serves as the binding namespace and as the prefix of each SOAPAction, e.g.
        /// ServiceNamespace + "/ListChildren".
        /// </summary>
        public const string ServiceNamespace = "http://schemas.microsoft.com/sqlserver/2003/12/reporting/reportingservices";

        #region ListChildren {}
        /// <summary>
        /// Returns the items directly below Item, or every item below it when Recursive is set.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/ListChildren", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("CatalogItems")]
        public CatalogItem[] ListChildren(string Item, bool Recursive)
        {
            // In wrapped style each argument is sent as an element named after its parameter, so
            // the server receives Item and Recursive; the caller sets Url before calling.
            return (CatalogItem[])this.Invoke("ListChildren", new object[] { Item, Recursive })[0];
        }
        #endregion

        #region GetReportParameters {}
        /// <summary>
        /// Returns the parameters of the report at the path Report.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/GetReportParameters", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("Parameters")]
        public ReportParameter[] GetReportParameters(string Report, string HistoryID, bool ForRendering, ParameterValue[] Values, DataSourceCredentials[] Credentials)
        {
            // The path travels as a Report element, not Item, which is how the stub server tells
            // this call's path apart; the other arguments may be null.
            return (ReportParameter[])this.Invoke("GetReportParameters", new object[] { Report, HistoryID, ForRendering, Values, Credentials })[0];
        }
        #endregion
    }

    [XmlType(Namespace = ReportingService.ServiceNamespace)]
    public class CatalogItem
    {
        public string Name;
        public string Path;
        /// <summary>
        /// Filled from the Type element by name, e.g. Folder or LinkedReport; a name missing from
        /// ItemTypeEnum makes XmlSerializer throw while reading the reply.
        /// </summary>
        public ItemTypeEnum Type;
        public string Description;
        public bool Hidden;
    }

    [XmlType(Namespace = ReportingService.ServiceNamespace)]
    public enum ItemTypeEnum
    {
        Unknown,
        Folder,
        Report,
        Resource,
        LinkedReport,
        DataSource,
    }

    [XmlType(Namespace = ReportingService.ServiceNamespace)]
    public class ReportParameter
    {
        public string Name;
        /// <summary>
        /// Both arrays list their items as Dependency and Value elements; without the wrapping
        /// element in the reply the field stays null, which ReportParameters_Load treats as no
        /// default.
        /// </summary>
        [XmlArrayItem("Dependency")]
        public string[] Dependencies;
        [XmlArrayItem("Value")]
        public string[] DefaultValues;
    }

    [XmlType(Namespace = ReportingService.ServiceNamespace)]
    public class ParameterValue
    {
        public string Name;
        public string Value;
        public string Label;
    }

    /// <summary>
    /// Has no members, so a call can only send it as null or as empty entries.
    /// </summary>
    [XmlType(Namespace = ReportingService.ServiceNamespace)]
    public class DataSourceCredentials
    {
    }
}
