/*
 * A modal Windows Forms browser for a Reporting Services catalog. It lists the visible items of a
 * folder through the ReportingService SOAP proxy, lets the user step into subfolders and back, and
 * opens a chosen report. Folder navigation lives in a stack whose top is the folder being shown:
 * assigning currentFolder pushes onto it and reading previousFolder pops from it. A caller sets
 * ReportServerUrl, ReportFolder and optionally ReportName, then calls DisplayReports, which fills
 * the list and shows the dialog. If ReportName is found in the folder, the report opens at once
 * and the dialog is not shown. Each selection goes through ShowReport, which lists currentFolder
 * again and acts on the item's type.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Net;
using ReportViewer.ReportsWS;
using System.Web.Services.Protocols;
using System.Configuration;
using System.Web;

namespace ReportViewer
{
    public class Reports : System.Windows.Forms.Form
    {
        #region Fields
        /// <summary>
        /// Holds the visited folder paths, with the most recent on top. It is created in the
        /// constructor after InitializeComponent, so neither property that touches it may be used
        /// before then.
        /// </summary>
        private readonly Stack folderHistory;

        /// <summary>
        /// A single SOAP proxy shared by every catalog call. Its Url is only set inside
        /// PopulateReports, so ShowReport's ListChildren call depends on PopulateReports having run
        /// first.
        /// </summary>
        private readonly ReportingService objRS = new ReportingService();

        private string reportFolderField = "/";
        private string reportNameField;
        private string reportServerUrlField;
        #endregion

        #region Properties

        #region currentFolder {}
        /// <summary>
        /// The getter only peeks at the stack, but the setter pushes, so each assignment adds a
        /// history entry rather than replacing the current one. An empty stack reads as the root
        /// "/".
        /// </summary>
        private string currentFolder
        {
            get
            {
                if (folderHistory.Count != 0)
                {
                    return (string)folderHistory.Peek();
                }
                
                return "/";				
            }

            set
            {
                folderHistory.Push(value);
            }

        }
        #endregion

        #region previousFolder {}
        /// <summary>
        /// Reading this property changes state, because it pops the top entry. Two reads in a row
        /// therefore move back two entries. An empty stack yields "/" and does not throw.
        /// </summary>
        private string previousFolder
        {
            get
            {

                if (folderHistory.Count != 0)
                {
                    return (string)folderHistory.Pop();
                }
                
                return "/";
                
            }
        }
        #endregion

        #region ReportFolder {}
        /// <summary>
        /// Gets or Sets the ReportFolder.  This is the Folder in the in your Reporting Service's Site that hold the reports.  
        /// </summary>
        /// <value>ReportFolder</value>
        public string ReportFolder
        {
            get
            {
                // An empty folder means the root, so it is turned into "/" and stored.
                if (this.reportFolderField == "" ) this.reportFolderField = "/";
                
                return this.reportFolderField;
            }
            set
            {
                this.reportFolderField = value;
            }
        }
        #endregion

        #region ReportName {}
        /// <summary>
        /// Gets or Sets the Report Name
        /// </summary>
        /// <value>ReportName</value>
        public string ReportName
        {
            get 
            {
                return reportNameField;	
            }
            set 
            {
                reportNameField = value;	
            }
        }
        #endregion

        #region ReportServerUrl {}
        /// <summary>
        /// Gets or Sets the URL from the parent Application.  The URL normally comes from the Config file
        /// of the parent appliction.  This tool was designed so the calling tool only has to pass the 
        /// Report Server Url and Report Folder Parameters (and optional Report Name)
        /// </summary>
        /// <value>ReportServerUrl</value>
        public string ReportServerUrl
        {
            get 
            {
                return reportServerUrlField;
            }
            set 
            {
                reportServerUrlField = value;
            }
        }
        #endregion

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Windows credentials of the running user are attached to every SOAP call. The optional
        /// ReportWebReport setting overrides Constants.VIEW_WEB_REPORT; Convert.ToBoolean throws
        /// FormatException for text other than "true" or "false", in any casing.
        /// </summary>
        public Reports()

        {

            InitializeComponent();

            objRS.Credentials = CredentialCache.DefaultCredentials;
            folderHistory = new Stack();

            //Overwrites constants if the config file asks for it
            if (System.Configuration.ConfigurationManager.AppSettings["ReportWebReport"] != null)
            {
                Constants.VIEW_WEB_REPORT = Convert.ToBoolean(ConfigurationManager.AppSettings["ReportWebReport"]);
            }
         
        }
        #endregion

        #region DisplayReports {}
        /// <summary>
        /// Entry point for callers. It starts from ReportFolder and passes ReportName so that a
        /// matching report opens directly.
        /// </summary>
        public void DisplayReports()
        {
            
            PopulateReports(ReportFolder, ReportName);
            
        }
        #endregion


        #region PopulateReports {}
        /// <summary>
        /// Used for plain navigation (subfolders and "&lt;--"). It passes an empty report name, so
        /// normally nothing opens automatically.
        /// </summary>
        private void PopulateReports(string reportDirectory)
        {
            PopulateReports(reportDirectory, "");
        }
        #endregion


        #region PopulateReports {}
        /// <summary>
        /// Order matters here: resolve the server URL, clear the list, add the back entry if
        /// needed, point the proxy at the server, list the children, and finally show the dialog
        /// only if it is not already on screen.
        /// </summary>
        private void PopulateReports(string reportDirectory, string reportName)
        {

            // An explicitly set ReportServerUrl wins; the ReportServer app setting is only a
            // fallback. If neither is set, the exception below is thrown.
            if (ReportServerUrl == null && System.Configuration.ConfigurationManager.AppSettings["ReportServer"] != null)
            {
                ReportServerUrl = ConfigurationManager.AppSettings["ReportServer"];
            }
            
            if (ReportServerUrl != null)
            {
                lstReports.Items.Clear();
                // The "<--" back entry appears only below the starting folder. For ReportFolder,
                // empty, "/" or null, the path is pushed here instead, and it is pushed again
                // after the listing.
                if (reportDirectory != ReportFolder && reportDirectory != "" && reportDirectory != "/" && reportDirectory != null)
                {
                    lstReports.Items.Add("<--");
                }
                else
                {
                    currentFolder = reportDirectory;
                }
                objRS.Url = string.Format("{0}ReportService.asmx", ReportServerUrl);	
                CatalogItem[] items = objRS.ListChildren(reportDirectory, false);

                // Hidden items are skipped. On the first visible item whose name equals
                // reportName, the report opens and the method returns at once. In that case later
                // items are not listed, the folder is not pushed below, and ShowDialog is not
                // reached.
                for (int cnt = 0; cnt <= items.Length -1 ; cnt++)
                {

                            if (!items[cnt].Hidden) 
                            {
                                lstReports.Items.Add(items[cnt].Name);

                                if (items[cnt].Name == reportName)
                                {
                                    ShowReport(reportName);
                                    return;
                                }
                            } 
                }

                    currentFolder = reportDirectory;
            }
            else
            {
                throw new Exception("No Report Server Url has been supplied\r\n\r\nHere is an example to enter in the the appp.config file\r\n\r\n<add key=\"ReportServer\" value=\"http://localhost/ReportServer/\" />");
            }

            
            // On the first call this blocks in a modal dialog. Later calls made from inside the
            // dialog, during folder navigation, only refresh the list.
            if (this.Visible == false)
                ShowDialog();
            
        }

        #endregion

        #region FindParametersForReport {}
        /// <summary>
        /// Asks the server for the parameters of the report at items[cnt] and builds a value for
        /// each one. It returns the array only when the server reports at least one parameter and
        /// every parameter got a non-empty value in the loop. Otherwise it returns null, which is
        /// also the result after a SOAP fault (shown in a message box) and for a report with no
        /// parameters. ShowReport treats null as "open directly".
        /// </summary>
        private ReportParameter[] FindParametersForReport(CatalogItem[] items, int cnt)
        {
            string reportPath;
            string historyID = null;
            bool forRendering = false;
            ParameterValue[] values = null;
            ReportParameter[] parameters = null;

            reportPath = items[cnt].Path;
            try
            {
                parameters = this.objRS.GetReportParameters(reportPath, historyID, forRendering, values, null);
                Hashtable dependencies = new Hashtable();

                if (parameters != null)
                {
                    if (parameters.Length != 0)
                    {
                        bool allParametersHaveValue = true;
                        ArrayList sourceValues = new ArrayList();
                        foreach (ReportParameter parameter in parameters)
                        {
                            ParameterValue parmValue = new ParameterValue();
                            parmValue.Name = parameter.Name;
                            parmValue.Label = parameter.Name;

                            if (parameter.Name != null)
                            {
                                parmValue.Value = parameter.Name;
                            }
                            else if (parameter.DefaultValues != null)
                            {
                                parmValue.Value = parameter.DefaultValues[0];
                            }
                            else
                            {
                                parmValue.Value = "";
                                // A single parameter without a value makes the whole method return
                                // null.
                                allParametersHaveValue = false;
                            }

                            if (parmValue.Value != "") sourceValues.Add(parmValue);

                            if (parameter.Dependencies != null)
                            {
                                foreach (String dependName in parameter.Dependencies)
                                {
                                    if (!dependencies.Contains(dependName))
                                    {
                                        dependencies.Add(dependName, null);
                                    }
                                }
                            }
                        }

                        // A null result sends ShowReport down the no-parameter path.
                        if (allParametersHaveValue)
                        {
                            return parameters;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            catch (SoapException soapE)
            {
                // soapE.Detail can be null for some faults, and then the fault's message is shown.
                MessageBox.Show(soapE.Detail != null ? soapE.Detail.InnerXml : soapE.Message, "Report Viewer");
            }

            return null;
        }
        #endregion

        #region cmdSelectReport_Click {}

        /// <summary>
        /// Passes null when nothing is selected, so ShowReport shows its "Please select a report"
        /// message.
        /// </summary>
        private void cmdSelectReport_Click(object sender, System.EventArgs e)
        {
            
            ShowReport(lstReports.SelectedItem != null ? lstReports.SelectedItem.ToString() : null);
            
        }

        #endregion

        #region ShowReport {}

        /// <summary>
        /// Handles one list entry. "&lt;--" moves back a folder. Any other name is looked up by
        /// name in a fresh listing of currentFolder, and the item is then dispatched on its type.
        /// </summary>
        private void ShowReport(string reportName)
        {
                if (reportName != null)
                {
                    if (reportName == "<--")
                    {
                        // Reading previousFolder pops, so the first read drops the folder now shown
                        // and the second returns its parent, which PopulateReports pushes again.
                        string shownFolder = this.previousFolder;
                        string prevFolder = this.previousFolder;
                        this.PopulateReports(prevFolder);
                        return;
                    }

                    // Uses whatever URL PopulateReports last gave the proxy.
                    CatalogItem[] items = this.objRS.ListChildren(this.currentFolder, false);

                    for (int cnt = 0; cnt <= items.Length - 1; cnt++)
                    {
                        // Each break below leaves only the switch, so the loop still checks the
                        // remaining items.
                        if (reportName == items[cnt].Name)
                        {
                            switch (items[cnt].Type)
                            {
                                case ItemTypeEnum.Report:
                                    ReportParameter[] parameters = FindParametersForReport(items, cnt);
                                    ReportViewer objReportViewer = new ReportViewer();

                                    objReportViewer.Report.ServerReport.ReportPath = items[cnt].Path;

                                    // The viewer always takes its server from the ReportServer app
                                    // setting, not from the ReportServerUrl property. A caller
                                    // that only sets the property reaches this throw.
                                    if (System.Configuration.ConfigurationManager.AppSettings["ReportServer"] != null)
                                    {
                                        objReportViewer.Report.ServerReport.ReportServerUrl = new Uri(System.Configuration.ConfigurationManager.AppSettings["ReportServer"]);
                                    }
                                    else
                                    {
                                        throw new Exception("No Report Server URL in the configuration file, please add ReportServer to the appSettings");
                                    }

                                    string url;
                                    if (System.Configuration.ConfigurationManager.AppSettings["ReportURL"] != null)
                                    {
                                        url = System.Configuration.ConfigurationManager.AppSettings["ReportURL"];
                                    }
                                    else
                                    {
                                        throw new Exception("No Report URL in the configuration file, please add ReportURL to the appSettings");
                                    }
                                    // ReportURL must contain a {0} placeholder, which receives the
                                    // URL-encoded catalog path; for example "/Sales/Q1" becomes
                                    // "%2fSales%2fQ1".
                                    url = String.Format(url, HttpUtility.UrlEncode(items[cnt].Path));


                                    // When parameters exist, the parameter form takes the viewer
                                    // and web URL and shows them later. Without parameters, the
                                    // viewer opens now, and the web view too while VIEW_WEB_REPORT
                                    // allows it.
                                    if (parameters != null)
                                    {
                                        ReportParameters objReportParameters = new ReportParameters();
                                        objReportParameters.Title = items[cnt].Name;
                                        objReportParameters.Description = items[cnt].Description;
                                        objReportParameters.Parameters = parameters;
                                        objReportParameters.ReportViewer = objReportViewer;
                                        objReportParameters.ReportURL = new Uri(url);
                                        

                                        objReportParameters.Show();
                                    }
                                    else
                                    {
                                        objReportViewer.Show();

                                        if (Constants.VIEW_WEB_REPORT)
                                        {
                                            ReportViewerWeb frm = new ReportViewerWeb();
                                            frm.WebBrowser.Url = new System.Uri(url);
                                            frm.Show();
                                        }
                                    }
                                    break;

                                case ItemTypeEnum.Folder:
                                    // Entering a subfolder adds the "<--" entry and pushes the
                                    // subfolder path once the listing succeeds.
                                    this.PopulateReports(items[cnt].Path);
                                    break;

                                case ItemTypeEnum.DataSource:
				                    MessageBox.Show("Sorry you can not open Data Sources from here", "Report Viewer");
				                    break;

                                case ItemTypeEnum.LinkedReport:
                                    MessageBox.Show("Sorry you can not open Linked Reports from here", "Report Viewer");
                                    break;

                                case ItemTypeEnum.Resource:
                                    MessageBox.Show("Sorry you can not open Resources from here", "Report Viewer");
                                    break;

                                case ItemTypeEnum.Unknown:
                                    MessageBox.Show("Sorry this is an unknown type", "Report Viewer");
                                    break;

                                default:
                                    // Reached only for enum values that none of the cases above
                                    // handle.
                                    throw (new ApplicationException(string.Format("Unknown type - {0}", items[cnt].Type)));
                            }
                        }
                    }
                }

                else
                {
                    MessageBox.Show("Please select a report", "Report Viewer");
                }
           
        }
        #endregion


        #region EnableReportButton {}

        /// <summary>
        /// Wired to the list's Click event. It only ever enables the Select button and never
        /// disables it, so the button stays enabled after the first selection.
        /// </summary>
        private void EnableReportButton(object sender, System.EventArgs e)
        {
            if (lstReports.SelectedIndex >= 0)
            {
                cmdSelectReport.Enabled = true;
            }
        }
        #endregion

        #region lstReport_MouseDoubleClick {}

        /// <summary>
        /// Double-clicking goes through the same path as the Select button.
        /// </summary>
        private void lstReport_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.cmdSelectReport_Click(sender, e);
        }
        #endregion

        #region lblReportViewerTitle_MouseDoubleClick {}
        /// <summary>
        /// Captures the screen that contains point (0,0), covers the display with an Effect form,
        /// and redraws the capture on it. The image first shrinks toward the centre and then grows
        /// back.
        /// </summary>
        private void lblReportViewerTitle_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            #region Easter Egg

            #region Code
            int sWidth;
            int sHeight;

            Rectangle sBounds = Screen.GetBounds(new Point(0, 0));
            sWidth = sBounds.Width;
            sHeight = sBounds.Height;

            Bitmap Back = new Bitmap(sWidth, sHeight);
            Graphics DrawingGraphics = Graphics.FromImage(Back);

            //screenshot
            DrawingGraphics.CopyFromScreen(0, 0, 0, 0, new Size(sWidth, sHeight));

            //fullscreenform

            Effect effect = new Effect();
            DrawingGraphics.Dispose();
            DrawingGraphics = effect.CreateGraphics();

            //animacions

            int left = 0;
            int top = 0;
            int twidth = sWidth;
            int theight = sHeight;

            // Each step moves the origin by 1 and reduces the width and height by 2, which keeps
            // the image centred. For a width of 1920 this draws 961 frames and ends with twidth -2
            // and left 961.
            while (twidth >= 0) 
            {
                DrawingGraphics.DrawImage(Back, left, top, twidth, theight);
                left++;
                top++;
                twidth-=2;
                theight-=2;
            }

            // Reverses the previous loop step by step; for the 1920 example it ends with twidth
            // 1922 and left -1.
            while (twidth <= sWidth) 
            {
                DrawingGraphics.DrawImage(Back, left, top, twidth, theight);
                left--;
                top--;
                twidth+=2;
                theight+=2;
            }

            // Both the form's Graphics and the captured bitmap are released here.
            DrawingGraphics.Dispose();
            Back.Dispose();

            #endregion

            #endregion



        }
        #endregion

        #region btnCancel_Click {}

        /// <summary>
        /// btnCancel is also the form's CancelButton, so pressing Escape reaches this handler too.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. cmdSelectReport starts disabled until a list click, and it is the
        /// AcceptButton, so Enter triggers Select once it is enabled.
        /// </summary>
        private void InitializeComponent()
		{
			this.lblReportViewerTitle = new System.Windows.Forms.Label();
			this.panelReport = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.cmdSelectReport = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lstReports = new System.Windows.Forms.ListBox();
			this.panelReport.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblReportViewerTitle
			// 
			this.lblReportViewerTitle.AutoSize = true;
			this.lblReportViewerTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblReportViewerTitle.Location = new System.Drawing.Point(12, 9);
			this.lblReportViewerTitle.Name = "lblReportViewerTitle";
			this.lblReportViewerTitle.Size = new System.Drawing.Size(130, 24);
			this.lblReportViewerTitle.TabIndex = 8;
			this.lblReportViewerTitle.Text = "Report Viewer";
			this.lblReportViewerTitle.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lblReportViewerTitle_MouseDoubleClick);
			// 
			// panelReport
			// 
			this.panelReport.AutoSize = true;
			this.panelReport.Controls.Add(this.btnCancel);
			this.panelReport.Controls.Add(this.cmdSelectReport);
			this.panelReport.Controls.Add(this.label1);
			this.panelReport.Controls.Add(this.lstReports);
			this.panelReport.Location = new System.Drawing.Point(25, 38);
			this.panelReport.Name = "panelReport";
			this.panelReport.Size = new System.Drawing.Size(489, 356);
			this.panelReport.TabIndex = 9;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(382, 319);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(88, 23);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Close";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// cmdSelectReport
			// 
			this.cmdSelectReport.Enabled = false;
			this.cmdSelectReport.Location = new System.Drawing.Point(288, 319);
			this.cmdSelectReport.Name = "cmdSelectReport";
			this.cmdSelectReport.Size = new System.Drawing.Size(88, 23);
			this.cmdSelectReport.TabIndex = 10;
			this.cmdSelectReport.Text = "Select";
			this.cmdSelectReport.UseVisualStyleBackColor = true;
			this.cmdSelectReport.Click += new System.EventHandler(this.cmdSelectReport_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(166, 13);
			this.label1.TabIndex = 9;
			this.label1.Text = "Select the report you wish to view";
			// 
			// lstReports
			// 
			this.lstReports.FormattingEnabled = true;
			this.lstReports.Location = new System.Drawing.Point(42, 36);
			this.lstReports.Name = "lstReports";
			this.lstReports.Size = new System.Drawing.Size(428, 277);
			this.lstReports.TabIndex = 8;
			this.lstReports.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstReport_MouseDoubleClick);
			this.lstReports.Click += new System.EventHandler(this.EnableReportButton);
			// 
			// Reports
			// 
			this.AcceptButton = this.cmdSelectReport;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(530, 408);
			this.Controls.Add(this.lblReportViewerTitle);
			this.Controls.Add(this.panelReport);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "Reports";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Contoso - Report Viewer";
			this.panelReport.ResumeLayout(false);
			this.panelReport.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblReportViewerTitle;
        private System.Windows.Forms.Panel panelReport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox lstReports;
        private System.Windows.Forms.Button cmdSelectReport;
        private System.Windows.Forms.Button btnCancel;
    }
}
