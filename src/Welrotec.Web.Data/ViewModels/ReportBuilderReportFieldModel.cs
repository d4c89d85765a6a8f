namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A column chosen in a report.
    /// </summary>
    public class ReportBuilderReportFieldModel
    {
        public string DisplayName { get; set; }

        public int Id { get; set; }

        public bool IsSearchable { get; set; }

        public bool IsVisible { get; set; }

        public string Name { get; set; }

        public int Position { get; set; }
    }
}
