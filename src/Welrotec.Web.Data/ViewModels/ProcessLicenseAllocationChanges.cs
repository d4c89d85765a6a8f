namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How a licence allocation calculation changes one licence.
    /// </summary>
    public class ProcessLicenseAllocationChanges
    {

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }

        public int AllocationsAdded { get; set; }

        public int ExemptionsAdded { get; set; }
    }
}
