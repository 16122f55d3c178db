// Stand-in for the report server (SQL Server Reporting Services), which can't be had here. It answers
// the SOAP 1.1 calls ListChildren and GetReportParameters of ReportService.asmx from catalog.xml beside
// it, and a SOAP fault naming the error for a path that the catalog lacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace ReportServer
{
    public class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Rs = "http://schemas.microsoft.com/sqlserver/2003/12/reporting/reportingservices";
        private static XElement catalog;

        /// <summary>
        /// Serves at the address given on the command line, by default http://localhost:8080/ReportServer/.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/ReportServer/";
            Start(prefix);
            Console.WriteLine("Report server stub listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening at prefix and answers the calls on a background thread.
        /// </summary>
        public static void Start(string prefix)
        {
            catalog = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context)
        {
            XElement answer;
            try
            {
                XElement call = XElement.Load(context.Request.InputStream).Element(Soap + "Body").Elements().First();
                // Accepts every call without any credentials, unlike a report server, which by
                // default asks for Windows authentication.
                string path = (string)call.Element(Rs + "Item") ?? (string)call.Element(Rs + "Report");
                XElement item = catalog.Elements("Item").FirstOrDefault(i => (string)i.Attribute("Path") == path);
                if (item == null && path != "/")
                {
                    throw new KeyNotFoundException(string.Format("The item '{0}' cannot be found.", path));
                }

                switch (call.Name.LocalName)
                {
                    case "ListChildren":
                        string below = path.TrimEnd('/') + "/";
                        bool recursive = (bool)call.Element(Rs + "Recursive");
                        answer = new XElement(Rs + "ListChildrenResponse", new XElement(Rs + "CatalogItems",
                            from i in catalog.Elements("Item")
                            let itemPath = (string)i.Attribute("Path")
                            where itemPath.StartsWith(below) && (recursive || itemPath.IndexOf('/', below.Length) < 0)
                            select new XElement(Rs + "CatalogItem",
                                new XElement(Rs + "Name", itemPath.Substring(itemPath.LastIndexOf('/') + 1)),
                                new XElement(Rs + "Path", itemPath),
                                new XElement(Rs + "Type", (string)i.Attribute("Type")),
                                new XElement(Rs + "Description", (string)i.Attribute("Description")),
                                new XElement(Rs + "Hidden", (bool?)i.Attribute("Hidden") ?? false))));
                        break;

                    case "GetReportParameters":
                        // HistoryID, ForRendering, Values and Credentials are ignored here, and
                        // each parameter returns only its name and one default value. A report
                        // server also returns each parameter's type, prompt and valid values, and
                        // with ForRendering set it works defaults out from Values.
                        answer = new XElement(Rs + "GetReportParametersResponse", new XElement(Rs + "Parameters",
                            from p in item.Elements("Parameter")
                            select new XElement(Rs + "ReportParameter",
                                new XElement(Rs + "Name", (string)p.Attribute("Name")),
                                new XElement(Rs + "DefaultValues", new XElement(Rs + "Value", (string)p.Attribute("DefaultValue"))))));
                        break;

                    default:
                        throw new NotSupportedException(string.Format("The operation '{0}' is not supported.", call.Name.LocalName));
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                answer = new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Client"),
                    new XElement("faultstring", e.Message),
                    new XElement("detail", new XElement(Rs + "Message", e.Message)));
            }

            context.Response.ContentType = "text/xml; charset=utf-8";
            new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer))).Save(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
