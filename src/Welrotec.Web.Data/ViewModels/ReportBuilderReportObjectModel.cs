namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An object chosen in a report, with its columns and linked child objects.
    /// </summary>
    public class ReportBuilderReportObjectModel
    {
        public string DisplayName { get; set; }

        public int Id { get; set; }

        public string LinkName { get; set; }

        public string Name { get; set; }
    }
}
