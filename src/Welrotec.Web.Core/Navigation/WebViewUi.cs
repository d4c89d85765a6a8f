namespace Welrotec.Web.Core.Navigation
{
    /// <summary>
    /// How a page of the web UI is shown.
    /// </summary>
    public class WebViewUi
    {
        /// <summary>
        /// The context under which the operator's settings for the page are kept.
        /// </summary>
        public string SettingsContext { get; set; }
    }
}
