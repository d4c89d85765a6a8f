namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A user to whom a client access licence is allocated, or whom it exempts, with the unsaved changes of the licence's edit applied.
    /// </summary>
    public class LicenseCALUserConsumptionListModel
    {
        /// <summary>
        /// The key of the row: "AU" and the accessing user's ID, "-CU" and the user's ID, such as "AU0-CU30".
        /// </summary>
        public string UniqueID { get; set; }

        public int ComplianceUserID { get; set; }

        public int? AccessingUserID { get; set; }

        public string UserName { get; set; }

        public bool Assigned { get; set; }

        public int NumberAllocated { get; set; }

        /// <summary>
        /// The licences that the user consumes: none where the user is exempt.
        /// </summary>
        public int Consumed { get; set; }

        public int SoftwareLicenseAllocationStatus { get; set; }

        public int? SoftwareLicenseExemptionReasonID { get; set; }

        public string ExemptionReason { get; set; }
    }
}
