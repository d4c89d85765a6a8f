namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of ProcessLicenseAllocationInstallationModel: process action.
    /// </summary>
    public class ProcessLicenseAllocationInstallationModel_ProcessAction
    {
    }
}
