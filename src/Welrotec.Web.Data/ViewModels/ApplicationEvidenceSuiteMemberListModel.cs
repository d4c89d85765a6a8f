namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A suite of which an application is a member, as the application's suite membership list shows it.
    /// </summary>
    public class ApplicationEvidenceSuiteMemberListModel
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public bool Required { get; set; }
    }
}
