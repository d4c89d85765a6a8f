/*
 * Flat row of a computer search result: identity, hardware details, users and ownership paths as
 * display strings, keyed by ComplianceComputerID.
 */
namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer as the computer search finds it.
    /// </summary>
    public class ComputerSearchModelBase
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string DomainName { get; set; }

        public string OperatingSystem { get; set; }

        public string SerialNo { get; set; }

        public string Manufacturer { get; set; }

        public string AssignedUser { get; set; }

        /// <summary>
        /// Kept apart from AssignedUser, as the edit model also keeps the assigned user apart from
        /// its Calculated value.
        /// </summary>
        public string CalculatedUser { get; set; }

        public string ModelNo { get; set; }

        public string LocationPath { get; set; }

        public string BusinessUnitPath { get; set; }

        public string CostCenterPath { get; set; }

        public string ServiceProvider { get; set; }

        /// <summary>
        /// Status comes only as its numeric ID here, unlike ComputerListModel, which carries both
        /// StatusID and Status text.
        /// </summary>
        public int ComplianceComputerStatusID { get; set; }
    }
}
