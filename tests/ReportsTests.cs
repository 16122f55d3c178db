/*
 * Starts the stub report server once, then drives Reports dialogs as a user would, through real
 * WinForms events and reflection. Each test acts inside the dialog's Shown handler, then checks
 * the items listed, the message box texts captured and the viewer and web forms left open. A 50 ms
 * timer captures and closes message boxes so a modal one cannot stall a test. Dispose closes every
 * open form and restores each app setting a test changed. Tests run one at a time because they
 * share OpenForms, the config system and the one server.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportViewer.Tests
{
    /// <summary>
    /// Drives the Reports dialog as the parent application and a user do, against the stub report
    /// server, which the tests start at the ReportServer setting of their App.config.
    /// </summary>
    public class ReportsTests : IDisposable
    {
        /// <summary>
        /// Read from App.config; the static constructor starts the stub at this address and tests
        /// compare viewer output against it.
        /// </summary>
        private static readonly string Server = ConfigurationManager.AppSettings["ReportServer"];
        /// <summary>
        /// The names Reports lists for /Contoso, in order; Archive lists its own items after the
        /// back entry &lt;--.
        /// </summary>
        private static readonly string[] StartFolder = { "Sales Summary", "Sales By Region", "Sales Database", "Sales Summary Link", "Logo", "Old Format", "Archive" };
        private static readonly string[] Archive = { "<--", "Sales 2025", "Empty" };

        private readonly List<string> messages = new List<string>();
        private readonly Dictionary<string, string> changedSettings = new Dictionary<string, string>();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and still fires while a modal
        /// message box runs its own message loop.
        /// </summary>
        private readonly Timer messageBoxCloser = new Timer { Interval = 50 };

        /// <summary>
        /// ConfigurationManager's private static config system; the static constructor and
        /// SetSetting both go through it.
        /// </summary>
        private static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);

        static ReportsTests()
        {
            // Mono's System.Web, which the report service proxy loads, swaps in a config system that
            // reads only machine.config when no program is the entry assembly, as in the test host.
            // The config system that reads this project's App.config is put back.
            object appConfigSystem = ConfigSystem.GetValue(null);
            new ReportsWS.ReportingService();
            ConfigSystem.SetValue(null, appConfigSystem);
            // Runs once per test run because it sits in the static constructor, and the listener
            // thread is a background thread, so it ends with the process.
            global::ReportServer.Program.Start(Server);
        }

        public ReportsTests()
        {
            // Notes and closes each message box, which Mono shows as a form of its own.
            messageBoxCloser.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    // msgbox_text is private to Mono's MessageBoxForm; its value is what tests
                    // compare, e.g. { "Please select a report" }.
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            messageBoxCloser.Start();
        }

        public void Dispose()
        {
            messageBoxCloser.Dispose();
            // ToList copies first because each Close removes the form from OpenForms while the
            // loop runs.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
            // Puts back each value as it was before the test; a value that was null removes the
            // key again.
            foreach (KeyValuePair<string, string> setting in changedSettings)
            {
                SetSetting(setting.Key, setting.Value);
            }
        }

        #region Helpers

        /// <summary>
        /// Names the server itself, where BrowsingListsTheVisibleItemsFromTheReportServerSetting
        /// leaves it to the app setting.
        /// </summary>
        private static Reports StartFolderDialog()
        {
            return new Reports { ReportServerUrl = Server, ReportFolder = "/Contoso" };
        }

        /// <summary>
        /// Calls DisplayReports, takes the steps once the dialog is shown, then closes it.
        /// </summary>
        private static void Display(Reports reports, Action<Reports> steps)
        {
            Exception failure = null;
            // The steps run from Shown, once the dialog is on screen; the dialog is closed whether
            // they pass or throw.
            reports.Shown += delegate
            {
                try
                {
                    steps(reports);
                }
                catch (Exception e)
                {
                    failure = e;
                }
                reports.Close();
            };
            reports.DisplayReports();
            // An exception from the steps is kept and rethrown only after DisplayReports returns,
            // and ExceptionDispatchInfo keeps its original stack trace.
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; Single throws unless exactly one control has the name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        private static string[] Listed(Reports reports)
        {
            return Find<ListBox>(reports, "lstReports").Items.Cast<string>().ToArray();
        }

        /// <summary>
        /// Calls a protected On... or Process... method, as the control does on the user's input.
        /// </summary>
        private static object Raise(Control control, string method, object argument)
        {
            // The argument goes in a one-element array; callers of ProcessDialogKey ignore its
            // bool result.
            return control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new[] { argument });
        }

        /// <summary>
        /// Clicks the item named name, then the Select button.
        /// </summary>
        private static void Choose(Reports reports, string name)
        {
            ListBox list = Find<ListBox>(reports, "lstReports");
            list.SelectedItem = name;
            // Setting SelectedItem raises no click, so OnClick is raised for the dialog to react
            // (it enables Select) before the button is pressed.
            Raise(list, "OnClick", EventArgs.Empty);
            Find<Button>(reports, "cmdSelectReport").PerformClick();
        }

        private static T Opened<T>() where T : Form
        {
            // Single throws unless exactly one form of type T is open.
            return Application.OpenForms.OfType<T>().Single();
        }

        private static string ViewerText()
        {
            // The viewer control's first child holds the rendered text.
            return Opened<ReportViewer>().Report.Controls[0].Text;
        }

        private static string WebAddress()
        {
            // Reads AddressBrowser.Url, which keeps the address given even when the browser does
            // not.
            return Opened<ReportViewerWeb>().WebBrowser.Url.OriginalString;
        }

        /// <summary>
        /// Sets an app setting, or removes it when value is null, until the test ends. Mono reads
        /// the config file once and never refreshes it, so this changes the settings it holds.
        /// </summary>
        private void SetSetting(string key, string value)
        {
            // Only the first change records the original, so Dispose restores the value from
            // before the test, not one set partway through.
            if (!changedSettings.ContainsKey(key))
            {
                changedSettings[key] = ConfigurationManager.AppSettings[key];
            }
            object configSystem = ConfigSystem.GetValue(null);
            Configuration config = (Configuration)configSystem.GetType().GetProperty("Configuration", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(configSystem);
            // Removing first leaves the new value as the only one under key.
            config.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
        }

        #endregion

        [Fact]
        public void BrowsingListsTheVisibleItemsFromTheReportServerSetting()
        {
            string[] listed = null;
            // No ReportServerUrl is set, so Reports has to take the server from the ReportServer
            // app setting.
            Display(new Reports { ReportFolder = "/Contoso" }, reports => listed = Listed(reports));

            Assert.Equal(StartFolder, listed);
        }

        [Fact]
        public void BrowsingWithoutAnyServerThrowsTheConfigExample()
        {
            SetSetting("ReportServer", null);

            Exception e = Assert.Throws<Exception>(() => new Reports { ReportFolder = "/Contoso" }.DisplayReports());
            Assert.Contains("<add key=\"ReportServer\" value=\"http://localhost/ReportServer/\" />", e.Message);
        }

        [Fact]
        public void ReportNameOpensThatReportWithoutTheDialog()
        {
            Reports reports = StartFolderDialog();
            reports.ReportName = "Sales Summary";
            // DisplayReports is called without Display because, with ReportName set, the dialog is
            // never shown.
            reports.DisplayReports();

            Assert.False(reports.Visible);
            Assert.Contains("Report: /Contoso/Sales Summary", ViewerText());
        }

        [Fact]
        public void DoubleClickingAReportOpensTheViewerAndTheWebView()
        {
            Display(StartFolderDialog(), reports =>
            {
                ListBox list = Find<ListBox>(reports, "lstReports");
                list.SelectedItem = "Sales Summary";
                Raise(list, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0));
            });

            Assert.Equal("Report server: " + Server + Environment.NewLine + "Report: /Contoso/Sales Summary", ViewerText());
            // The path /Contoso/Sales Summary is URL-encoded into the query (/ as %2f, space as
            // +), followed by &rs:Command=Render.
            Assert.Equal("http://localhost:8091/ReportServer?%2fContoso%2fSales+Summary&rs:Command=Render", WebAddress());
        }

        [Fact]
        public void SelectingNothingAsksForAReport()
        {
            // Nothing was selected beforehand, so the double-click has no report to open.
            Display(StartFolderDialog(), reports => Raise(Find<ListBox>(reports, "lstReports"), "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 10, 200, 0)));

            Assert.Equal(new[] { "Please select a report" }, messages);
            Assert.Empty(Application.OpenForms.OfType<ReportViewer>());
        }

        [Theory]
        [InlineData("ReportServer", "No Report Server URL in the configuration file, please add ReportServer to the appSettings")]
        [InlineData("ReportURL", "No Report URL in the configuration file, please add ReportURL to the appSettings")]
        public void OpeningAReportWithoutItsSettingRaisesItsMessage(string setting, string message)
        {
            Reports reports = StartFolderDialog();
            reports.ReportName = "Sales Summary";
            // Removed after the dialog is built, so the message comes from DisplayReports opening
            // the report, not from the constructor.
            SetSetting(setting, null);

            Assert.Equal(message, Assert.Throws<Exception>(() => reports.DisplayReports()).Message);
        }

        [Fact]
        public void TheParameterFormHandsTheEnteredValuesOn()
        {
            Display(StartFolderDialog(), reports =>
            {
                Choose(reports, "Sales By Region");
                ReportParameters form = Opened<ReportParameters>();

                Assert.Equal("Sales By Region", Find<Label>(form, "lblTitle").Text);
                Assert.Equal("Sales of one region in one year.", Find<Label>(form, "lblDescription").Text);
                // Both boxes hold the first default value the stub catalog gives for their
                // parameter.
                Assert.Equal("North", Find<TextBox>(form, "Region").Text);
                Assert.Equal("2026", Find<TextBox>(form, "Year").Text);
                Assert.Empty(Application.OpenForms.OfType<ReportViewer>());

                Find<TextBox>(form, "Year").Text = "2025";
                Find<Button>(form, "btnViewReport").PerformClick();
                Assert.False(form.Visible);
            });

            // EndsWith, because the first line of the output names the server.
            Assert.EndsWith("Report: /Contoso/Sales By Region" + Environment.NewLine + "Region = North" + Environment.NewLine + "Year = 2025", ViewerText());
            Assert.Equal("http://localhost:8091/ReportServer?%2fContoso%2fSales+By+Region&rs:Command=Render&Region=North&Year=2025", WebAddress());
        }

        [Fact]
        public void BackArrowReturnsStepByStepToTheStartFolder()
        {
            Display(StartFolderDialog(), reports =>
            {
                // Choosing a folder lists its items after <--, and choosing <-- goes up one level;
                // /Contoso itself lists no <--.
                Choose(reports, "Archive");
                Assert.Equal(Archive, Listed(reports));
                Choose(reports, "Empty");
                Assert.Equal(new[] { "<--" }, Listed(reports));
                Choose(reports, "<--");
                Assert.Equal(Archive, Listed(reports));
                Choose(reports, "<--");
                Assert.Equal(StartFolder, Listed(reports));
            });
        }

        [Theory]
        [InlineData("Sales Database", "Sorry you can not open Data Sources from here")]
        [InlineData("Sales Summary Link", "Sorry you can not open Linked Reports from here")]
        [InlineData("Logo", "Sorry you can not open Resources from here")]
        [InlineData("Old Format", "Sorry this is an unknown type")]
        public void ItemsThatCannotBeOpenedSaySorry(string name, string message)
        {
            Display(StartFolderDialog(), reports => Choose(reports, name));

            Assert.Equal(new[] { message }, messages);
        }

        [Fact]
        public void SelectWaitsForAClickAndEscapeCloses()
        {
            Display(StartFolderDialog(), reports =>
            {
                Button select = Find<Button>(reports, "cmdSelectReport");
                Assert.False(select.Enabled);
                ListBox list = Find<ListBox>(reports, "lstReports");
                list.SelectedIndex = 0;
                Raise(list, "OnClick", EventArgs.Empty);
                Assert.True(select.Enabled);

                // Escape goes through ProcessDialogKey, as a key press on the form would.
                Raise(reports, "ProcessDialogKey", Keys.Escape);
                Assert.Equal(DialogResult.Cancel, reports.DialogResult);
            });
        }

        [Fact]
        public void DoubleClickingTheTitlePlaysTheEffect()
        {
            Display(StartFolderDialog(), reports => Raise(Find<Label>(reports, "lblReportViewerTitle"), "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0)));

            Assert.True(Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "Effect").Visible);
        }

        [Fact]
        public void WebReportFalseKeepsTheWebViewShut()
        {
            SetSetting("ReportWebReport", "False");
            Display(StartFolderDialog(), reports =>
            {
                Choose(reports, "Sales Summary");
                // The report without parameters and the one opened through the parameter form each
                // leave a viewer, so two are open, and with ReportWebReport False neither path
                // opens a web view.
                Choose(reports, "Sales By Region");
                Find<Button>(Opened<ReportParameters>(), "btnViewReport").PerformClick();
            });

            Assert.Equal(2, Application.OpenForms.OfType<ReportViewer>().Count());
            Assert.Empty(Application.OpenForms.OfType<ReportViewerWeb>());
        }

        [Fact]
        public void WebReportNeitherTrueNorFalseFailsCreatingReports()
        {
            SetSetting("ReportWebReport", "Yes");

            // The constructor reads ReportWebReport, so a value that is neither true nor false
            // fails while the dialog is created.
            Assert.Throws<FormatException>(() => new Reports());
        }
    }
}
