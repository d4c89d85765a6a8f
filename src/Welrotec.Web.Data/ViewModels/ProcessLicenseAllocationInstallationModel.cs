namespace Welrotec.Web.Data.ViewModels
{
    public class ProcessLicenseAllocationInstallationModel
    {
        public int? AllocateToLicenseID { get; set; }

        public string AllocationMode { get; set; }

        public int AllocationType { get; set; }

        public ProcessLicenseAllocationInstallationModel_ProcessAction ProcessAction { get; set; } = new ProcessLicenseAllocationInstallationModel_ProcessAction();

        public int SoftwareLicenseExemptionReasonID { get; set; }
    }
}
