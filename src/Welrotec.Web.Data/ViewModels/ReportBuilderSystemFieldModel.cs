namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A column that a report object offers.
    /// </summary>
    public class ReportBuilderSystemFieldModel
    {
    }
}
