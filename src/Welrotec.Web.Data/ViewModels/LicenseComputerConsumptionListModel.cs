namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer to which a licence is allocated, or that it exempts, with the unsaved changes of the licence's edit applied.
    /// </summary>
    public class LicenseComputerConsumptionListModel
    {
        /// <summary>
        /// The key of the row: the computer's ID.
        /// </summary>
        public string TreeKey { get; set; }

        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public bool Assigned { get; set; }

        public int NumberAllocated { get; set; }

        /// <summary>
        /// The licences (or, for a PVU licence, the PVU points) that the computer consumes: none where it is exempt.
        /// </summary>
        public int Consumed { get; set; }

        public int SoftwareLicenseAllocationStatus { get; set; }

        public int? SoftwareLicenseExemptionReasonID { get; set; }

        public string ExemptionReason { get; set; }

        public int? SoftwareLicenseKeyID { get; set; }
    }
}
