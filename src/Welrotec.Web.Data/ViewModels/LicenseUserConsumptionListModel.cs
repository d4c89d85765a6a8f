namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A user to whom a licence is allocated, or whom it exempts, with the unsaved changes of the licence's edit applied.
    /// </summary>
    public class LicenseUserConsumptionListModel
    {
        public int ComplianceUserID { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public bool Assigned { get; set; }

        public int NumberAllocated { get; set; }

        /// <summary>
        /// The licences that the user consumes: none where the user is exempt.
        /// </summary>
        public int Consumed { get; set; }

        public int SoftwareLicenseAllocationStatus { get; set; }

        public int? SoftwareLicenseExemptionReasonID { get; set; }

        public string ExemptionReason { get; set; }

        public int? SoftwareLicenseAllocationUserType { get; set; }

        public int? SoftwareLicenseKeyID { get; set; }
    }
}
