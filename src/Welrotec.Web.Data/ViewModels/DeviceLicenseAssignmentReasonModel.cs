namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Why a device consumes a licence, or is exempt from it.
    /// </summary>
    public class DeviceLicenseAssignmentReasonModel
    {
        public int ComplianceComputerID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }

        public bool IsConsuming { get; set; }

        public int Consumed { get; set; }

        /// <summary>
        /// "Allocated" or "Exempt".
        /// </summary>
        public string Reason { get; set; }

        public string ExemptionReason { get; set; }
    }
}
