namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// What a licence allocation calculation does.
    /// </summary>
    public enum ProcessLicenseAllocationAction
    {
        DoAllocation = 1,

        DoExemption
    }
}
