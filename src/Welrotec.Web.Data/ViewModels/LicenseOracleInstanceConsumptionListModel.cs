namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A database instance, or a computer, to which an Oracle licence is allocated, or that it exempts, with the unsaved changes of the licence's edit applied.
    /// </summary>
    public class LicenseOracleInstanceConsumptionListModel
    {
        /// <summary>
        /// The key of the row: "IN" and the instance's ID for an instance, the computer's ID for a computer.
        /// </summary>
        public string TreeKey { get; set; }

        public int? DatabaseInstanceID { get; set; }

        public int? ComplianceComputerID { get; set; }

        /// <summary>
        /// The name of the instance or computer.
        /// </summary>
        public string Name { get; set; }

        public bool Assigned { get; set; }

        public int NumberAllocated { get; set; }

        /// <summary>
        /// The licences that the instance or computer consumes: none where it is exempt.
        /// </summary>
        public int Consumed { get; set; }

        public int SoftwareLicenseAllocationStatus { get; set; }

        public int? SoftwareLicenseExemptionReasonID { get; set; }

        public string ExemptionReason { get; set; }
    }
}
