namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// -
    /// </summary>
    public class ProcessLicenseAllocationChanges
    {
    }
}
