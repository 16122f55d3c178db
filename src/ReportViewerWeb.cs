using System;
using System.Windows.Forms;

namespace ReportViewer
{
    /// <summary>
    /// Window that shows a report through the report server's web pages. The caller sets
    /// WebBrowser.Url and shows it.
    /// </summary>
    public class ReportViewerWeb : System.Windows.Forms.Form
    {
        #region Constructor
        public ReportViewerWeb()
        {
            InitializeComponent();
        }
        #endregion

        #region AddressBrowser
        /// <summary>
        /// A WebBrowser that keeps the address it is sent to. Under Mono the browser has no
        /// engine, and its own Url forgets the address.
        /// </summary>
        public class AddressBrowser : System.Windows.Forms.WebBrowser
        {
            private Uri urlField;

            public new Uri Url
            {
                get
                {
                    return urlField;
                }
                set
                {
                    urlField = value;
                    base.Url = value;
                }
            }
        }
        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.WebBrowser = new AddressBrowser();
            this.SuspendLayout();
            // 
            // WebBrowser
            // 
            this.WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebBrowser.Location = new System.Drawing.Point(0, 0);
            this.WebBrowser.Name = "WebBrowser";
            this.WebBrowser.Size = new System.Drawing.Size(784, 562);
            this.WebBrowser.TabIndex = 0;
            // 
            // ReportViewerWeb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.WebBrowser);
            this.Name = "ReportViewerWeb";
            this.Text = "Contoso - Report Viewer Web";
            this.ResumeLayout(false);

        }

        #endregion

        public AddressBrowser WebBrowser;
    }
}
