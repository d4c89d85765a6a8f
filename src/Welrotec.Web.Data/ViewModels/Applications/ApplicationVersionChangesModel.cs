namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// A version named on the edit form since the last request.
    /// </summary>
    public class ApplicationVersionChangesModel
    {
        public int VersionID { get; set; }

        public string Name { get; set; }
    }
}
