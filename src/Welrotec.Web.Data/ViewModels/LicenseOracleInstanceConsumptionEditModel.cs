/*
 * Carries one edited row of an Oracle licence's instance consumption grid, matched to its row by
 * TreeKey; three fields are nullable.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseOracleInstanceConsumptionEditModel
    {
        public bool? Assigned { get; set; }

        public int? NumberAllocated { get; set; }

        public int? SoftwareLicenseAllocationStatus { get; set; }

        public int SoftwareLicenseExemptionReasonID { get; set; }

        public string TreeKey { get; set; }
    }
}
