namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A column chosen in a report.
    /// </summary>
    public class ReportBuilderReportFieldModel
    {
    }
}
