using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A computer that inventory reports, with the cloud service provider that hosts it, where one does.
    /// </summary>
    public class ComplianceComputer : DatabaseObject
    {
        [Key(true)]
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public int? CloudServiceProviderIDNullable { get; set; }

        /// <summary>
        /// The location (enterprise group) of the computer, whose region its PVU consumption counts in; null where unknown.
        /// </summary>
        public int? LocationID { get; set; }

        /// <summary>
        /// The inventory source that reported the computer, such as "ILMT" for IBM License Metric Tool.
        /// </summary>
        public string InventorySource { get; set; }

        /// <summary>
        /// The computer that hosts this one, where this one is a container; null otherwise.
        /// </summary>
        public int? HostComplianceComputerIDNullable { get; set; }
    }
}
