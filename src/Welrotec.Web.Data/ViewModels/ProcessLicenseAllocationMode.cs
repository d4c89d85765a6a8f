namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Where a licence allocation calculation allocates.
    /// </summary>
    public enum ProcessLicenseAllocationMode
    {
        AllocateToThisLicense,

        AllocateToAnotherLicense
    }
}
