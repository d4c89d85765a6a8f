/*
 * Row of the computer lists: identity, then type and status each as an ID plus display text,
 * linked asset, notification count, hardware and last inventory.
 */
namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A computer as the computer lists show it.
    /// </summary>
    public class ComputerListModel
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string DomainName { get; set; }

        public int ComplianceComputerTypeID { get; set; }

        public string ComputerType { get; set; }

        public int StatusID { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Nullable together with AssetStatusID, so a row can carry no asset.
        /// </summary>
        public int? AssetID { get; set; }

        public int? AssetStatusID { get; set; }

        public int NotificationCount { get; set; }

        public string OperatingSystem { get; set; }

        public string SerialNo { get; set; }

        public string Manufacturer { get; set; }

        public string ModelNo { get; set; }

        public System.DateTime? InventoryDate { get; set; }

        public string InventorySource { get; set; }

        /// <summary>
        /// Nullable here, whereas ComputerPropertiesModel uses a plain int in which any non-zero
        /// value marks a cloud instance or host.
        /// </summary>
        public int? CloudServiceProviderID { get; set; }
    }
}
