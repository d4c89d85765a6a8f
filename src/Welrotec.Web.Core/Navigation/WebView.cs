namespace Welrotec.Web.Core.Navigation
{
    /// <summary>
    /// The page of the web UI that the current request shows.
    /// </summary>
    public class WebView
    {
        public WebView(WebViewUi ui)
        {
            Ui = ui;
        }

        public WebViewUi Ui { get; private set; }
    }
}
