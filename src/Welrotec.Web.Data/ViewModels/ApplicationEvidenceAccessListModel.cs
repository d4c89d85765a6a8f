namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An access evidence by which an application is recognised, as the application's access evidence list shows it.
    /// </summary>
    public class ApplicationEvidenceAccessListModel
    {
        public int AccessEvidenceID { get; set; }

        public string Name { get; set; }
    }
}
