namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A change to an application, as its history shows it.
    /// </summary>
    public class ApplicationHistoryListModel : ComplianceHistoryI18N
    {
        public int SoftwareTitleID { get; set; }
    }
}
