namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// One value that a report column can take, for its drop-down.
    /// </summary>
    public class ReportColumnValues
    {
    }
}
