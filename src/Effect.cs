/*
 * Full-screen, borderless, black, always-on-top form that shows itself as soon as it is
 * constructed; Reports draws its animation on it.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ReportViewer
{
    class Effect : System.Windows.Forms.Form
    {
        #region Constructor {}
        public Effect()
        {
            WindowState = FormWindowState.Maximized;
            BackColor = Color.Black;
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            Show();
        }
        #endregion
    }
}
