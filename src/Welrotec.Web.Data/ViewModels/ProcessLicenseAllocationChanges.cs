namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// -
    /// </summary>
    public class ProcessLicenseAllocationChanges
    {

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }

        public int AllocationsAdded { get; set; }

        public int ExemptionsAdded { get; set; }
    }
}
