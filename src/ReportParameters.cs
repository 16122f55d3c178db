/*
 * Builds, when the form loads, one row per report parameter in a two-column table: a label and a
 * text box. Each box is named after its parameter and filled with the parameter's first default
 * value, or left empty. On View Report it reads each box back by that name and passes the values
 * to the viewer's server report. It also appends them URL-encoded to the web address, shows the
 * viewer and, while VIEW_WEB_REPORT is on, a web view at that address, then closes. Parameters,
 * ReportViewer and ReportURL must be set before the form loads and before the button is clicked.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;

namespace ReportViewer
{
    /// <summary>
    /// Asks for the values of a report's parameters, each filled with its first default value,
    /// then hands them to the viewer and to the web view and shows both.
    /// </summary>
    public class ReportParameters : System.Windows.Forms.Form
    {
        #region Properties

        /// <summary>
        /// Gets or Sets the report name shown at the top.
        /// </summary>
        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        /// <summary>
        /// Gets or Sets the report description shown under the name.
        /// </summary>
        public string Description
        {
            get { return lblDescription.Text; }
            set { lblDescription.Text = value; }
        }

        /// <summary>
        /// Gets or Sets the report's parameters. Each gets a labelled text box when the form loads.
        /// </summary>
        public ReportsWS.ReportParameter[] Parameters { get; set; }

        /// <summary>
        /// Gets or Sets the viewer that receives the entered values.
        /// </summary>
        public ReportViewer ReportViewer { get; set; }

        /// <summary>
        /// Gets or Sets the web view's address. Each value is appended to it as &amp;Name=Value.
        /// </summary>
        public Uri ReportURL { get; set; }

        #endregion Properties

        #region Constructor
        public ReportParameters()
        {
            InitializeComponent();
        }
        #endregion

        #region ReportParameters_Load {}

        private void ReportParameters_Load(object sender, System.EventArgs e)
        {
            foreach (ReportsWS.ReportParameter parameter in Parameters)
            {
                // The table has two columns, so each label and text box pair fills one row, in the
                // order of Parameters.
                tableParameters.Controls.Add(new Label { Text = parameter.Name, AutoSize = true });
                // The Name given here is the key btnViewReport_Click uses to find the box again; a
                // null DefaultValues gives an empty box, e.g. Region shows North only when the
                // server sends that default.
                tableParameters.Controls.Add(new TextBox { Name = parameter.Name, Width = 250, Text = parameter.DefaultValues != null ? parameter.DefaultValues[0] : "" });
            }
        }
        #endregion

        #region btnViewReport_Click {}

        private void btnViewReport_Click(object sender, System.EventArgs e)
        {
            List<Microsoft.Reporting.WinForms.ReportParameter> values = new List<Microsoft.Reporting.WinForms.ReportParameter>();
            // OriginalString keeps the address exactly as the caller built it, so the appended
            // pairs follow its existing query, e.g.
            // ...?%2fContoso%2fSales+By+Region&rs:Command=Render.
            string url = ReportURL.OriginalString;

            foreach (ReportsWS.ReportParameter parameter in Parameters)
            {
                // Looks the box up by the Name set in ReportParameters_Load, so the value is read
                // even when the user has changed it.
                string value = tableParameters.Controls[parameter.Name].Text;
                values.Add(new Microsoft.Reporting.WinForms.ReportParameter(parameter.Name, value));
                // With Region=North and Year=2025 the address gains &Region=North&Year=2025;
                // UrlEncode turns a space into + and escapes & and =, so a value cannot split into
                // extra pairs.
                url += string.Format("&{0}={1}", parameter.Name, HttpUtility.UrlEncode(value));
            }

            // The values must be set before Show, because the viewer renders its report in its
            // Load handler.
            ReportViewer.Report.ServerReport.SetParameters(values);
            ReportViewer.Show();

            if (Constants.VIEW_WEB_REPORT)
            {
                ReportViewerWeb frm = new ReportViewerWeb();
                frm.WebBrowser.Url = new Uri(url);
                frm.Show();
            }

            this.Close();
        }
        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.tableParameters = new System.Windows.Forms.TableLayoutPanel();
            this.btnViewReport = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(12, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.TabIndex = 0;
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(14, 40);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(456, 40);
            this.lblDescription.TabIndex = 1;
            // 
            // tableParameters
            // 
            this.tableParameters.AutoScroll = true;
            this.tableParameters.ColumnCount = 2;
            this.tableParameters.Location = new System.Drawing.Point(14, 85);
            this.tableParameters.Name = "tableParameters";
            this.tableParameters.Size = new System.Drawing.Size(456, 200);
            this.tableParameters.TabIndex = 2;
            // 
            // btnViewReport
            // 
            this.btnViewReport.Location = new System.Drawing.Point(382, 295);
            this.btnViewReport.Name = "btnViewReport";
            this.btnViewReport.Size = new System.Drawing.Size(88, 23);
            this.btnViewReport.TabIndex = 3;
            this.btnViewReport.Text = "View Report";
            this.btnViewReport.UseVisualStyleBackColor = true;
            this.btnViewReport.Click += new System.EventHandler(this.btnViewReport_Click);
            // 
            // ReportParameters
            // 
            this.AcceptButton = this.btnViewReport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 330);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.tableParameters);
            this.Controls.Add(this.btnViewReport);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ReportParameters";
            this.Text = "Contoso - Report Parameters";
            this.Load += new System.EventHandler(this.ReportParameters_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TableLayoutPanel tableParameters;
        private System.Windows.Forms.Button btnViewReport;
    }
}
