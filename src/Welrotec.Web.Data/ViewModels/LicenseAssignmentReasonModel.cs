namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Why a device or user consumes a licence, or is exempt from it.
    /// </summary>
    public class LicenseAssignmentReasonModel
    {
        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// "Device", "User" or "Instance".
        /// </summary>
        public string ObjectType { get; set; }

        public int ObjectID { get; set; }

        public string ObjectName { get; set; }

        public bool IsConsuming { get; set; }

        public int Consumed { get; set; }

        /// <summary>
        /// "Allocated" or "Exempt".
        /// </summary>
        public string Reason { get; set; }

        public string ExemptionReason { get; set; }
    }
}
