/*
 * Hosts a report viewer control that fills the window and renders it when the form loads, so the
 * server report settings and parameters given before Show are what it shows.
 */
using System;
using System.Windows.Forms;

namespace ReportViewer
{
    /// <summary>
    /// Window that shows one report of the report server. The caller sets Report.ServerReport
    /// before Show(), and the report is rendered when the window loads.
    /// </summary>
    public class ReportViewer : System.Windows.Forms.Form
    {
        #region Constructor
        public ReportViewer()
        {
            InitializeComponent();
        }
        #endregion

        #region ReportViewer_Load {}

        private void ReportViewer_Load(object sender, System.EventArgs e)
        {
            this.Report.RefreshReport();
        }
        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Report = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // Report
            // 
            this.Report.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Report.Location = new System.Drawing.Point(0, 0);
            this.Report.Name = "Report";
            this.Report.Size = new System.Drawing.Size(784, 562);
            this.Report.TabIndex = 0;
            // 
            // ReportViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.Report);
            this.Name = "ReportViewer";
            this.Text = "Contoso - Report Viewer";
            this.Load += new System.EventHandler(this.ReportViewer_Load);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Public so the caller can set ServerReport before Show, and so code outside can read the
        /// rendered control.
        /// </summary>
        public Microsoft.Reporting.WinForms.ReportViewer Report;
    }
}
