namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A device to which a client access licence is allocated, or that it exempts, with the unsaved changes of the licence's edit applied.
    /// </summary>
    public class LicenseCALDeviceConsumptionListModel
    {
        /// <summary>
        /// The key of the row: "AC0-CC" and the computer's ID, such as "AC0-CC30".
        /// </summary>
        public string UniqueID { get; set; }

        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public bool Assigned { get; set; }

        public int NumberAllocated { get; set; }

        /// <summary>
        /// The licences that the device consumes: none where it is exempt.
        /// </summary>
        public int Consumed { get; set; }

        public int SoftwareLicenseAllocationStatus { get; set; }

        public int? SoftwareLicenseExemptionReasonID { get; set; }

        public string ExemptionReason { get; set; }
    }
}
