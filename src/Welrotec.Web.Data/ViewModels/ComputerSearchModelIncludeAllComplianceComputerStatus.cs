namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer of any status, as the computer search finds it.
    /// </summary>
    public class ComputerSearchModelIncludeAllComplianceComputerStatus : ComputerSearchModelBase
    {
    }
}
