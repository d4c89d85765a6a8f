namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A link that a report object offers to another object.
    /// </summary>
    public class ReportBuilderSystemLinkModel
    {
    }
}
