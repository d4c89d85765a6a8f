namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A suite link of an application changed on the edit form.
    /// </summary>
    public class ApplicationSuiteEvidenceChangesModel
    {
        public int SoftwareTitleID { get; set; }

        public bool Required { get; set; }
    }
}
