/*
 * Carries one edited user row of a licence's user consumption grid, matched by ComplianceUserID.
 * The allocation status is nullable and is kept beside a non-null default.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseUserConsumptionEditModel
    {
        public bool? Assigned { get; set; }

        public int ComplianceUserID { get; set; }

        public int? SoftwareLicenseAllocationStatus { get; set; }

        public int SoftwareLicenseAllocationStatusDefault { get; set; }

        public int SoftwareLicenseAllocationUserType { get; set; }

        public int SoftwareLicenseExemptionReasonID { get; set; }

        public int SoftwareLicenseKeyID { get; set; }
    }
}
