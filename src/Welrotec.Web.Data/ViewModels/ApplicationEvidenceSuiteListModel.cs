namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application whose installation is evidence of a suite, as the suite's evidence list shows it.
    /// </summary>
    public class ApplicationEvidenceSuiteListModel
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public bool Required { get; set; }
    }
}
