namespace ReportViewer
{
    /// <summary>
    /// Defaults that the parent application's config file may overwrite (see the Reports constructor).
    /// </summary>
    class Constants
    {
        /// <summary>
        /// Opens the web view beside the viewer. The ReportWebReport app setting overwrites it.
        /// </summary>
        public static bool VIEW_WEB_REPORT = true;
    }
}
