// Stand-in for the Microsoft.Reporting.WinForms report viewer control, which is a renderer and which
// NuGet here does not serve. It renders nothing: RefreshReport shows as plain text the server URL, the
// report path and the parameter values that it was given.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        private readonly TextBox output = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill };

        public ReportViewer()
        {
            ServerReport = new ServerReport();
            Controls.Add(output);
        }

        public ServerReport ServerReport { get; private set; }

        public void RefreshReport()
        {
            var lines = new List<string> { "Report server: " + ServerReport.ReportServerUrl, "Report: " + ServerReport.ReportPath };
            foreach (ReportParameter parameter in ServerReport.Parameters)
            {
                lines.Add(parameter.Name + " = " + parameter.Value);
            }
            output.Text = string.Join(Environment.NewLine, lines);
        }
    }

    public class ServerReport
    {
        internal readonly List<ReportParameter> Parameters = new List<ReportParameter>();

        public string ReportPath { get; set; }

        public Uri ReportServerUrl { get; set; }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            Parameters.AddRange(parameters);
        }
    }

    public class ReportParameter
    {
        internal readonly string Name;
        internal readonly string Value;

        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
