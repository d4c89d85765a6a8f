namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A WMI evidence by which an application is recognised, as the application's WMI evidence list shows it.
    /// </summary>
    public class ApplicationEvidenceWMIListModel
    {
        public int WMIEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }
    }
}
