using System;
using System.Windows.Forms;
using ReportViewer;

namespace Example
{
    /// <summary>
    /// Plays the parent application: its own window, from which it opens the Reports dialog on the
    /// folder named first on the command line (by default /Contoso) and, when given, the report
    /// named second.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form main = new Form();
            main.Text = "Contoso";
            main.ClientSize = new System.Drawing.Size(800, 600);
            main.Shown += delegate
            {
                Reports reports = new Reports();
                reports.ReportFolder = args.Length > 0 ? args[0] : "/Contoso";
                if (args.Length > 1)
                {
                    reports.ReportName = args[1];
                }
                reports.DisplayReports();
            };
            Application.Run(main);
        }
    }
}
