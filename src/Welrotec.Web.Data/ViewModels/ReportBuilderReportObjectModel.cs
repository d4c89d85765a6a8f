namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An object chosen in a report, with its columns and linked child objects.
    /// </summary>
    public class ReportBuilderReportObjectModel
    {
    }
}
