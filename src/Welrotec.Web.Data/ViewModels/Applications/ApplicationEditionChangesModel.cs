namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// An edition named on the edit form since the last request.
    /// </summary>
    public class ApplicationEditionChangesModel
    {
        public int EditionID { get; set; }

        public string Name { get; set; }
    }
}
