using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A discovered device, as its properties form edits it: its names and addresses, what it serves,
    /// its Oracle listeners and services, and the status of what the beacons ran on it.
    /// </summary>
    public class DevicePropertiesModel
    {
        public DevicePropertiesModel()
        {
            AdvancedVirtualization = new DevicePropertiesModel_AdvancedVirtualization();
            AdvancedVirtualDesktopBrokerProduct = new DevicePropertiesModel_AdvancedVirtualDesktopBrokerProduct();
        }

        [Key]
        public int DeviceID { get; set; }

        public string DeviceName { get; set; }

        public string DomainName { get; set; }

        public string DnsFullName { get; set; }

        public string IpAddress { get; set; }

        public string PhysicalAddress { get; set; }

        public bool IsAgentInstalled { get; set; }

        public bool IsVirtualizationHost { get; set; }

        public DevicePropertiesModel_AdvancedVirtualization AdvancedVirtualization { get; set; }

        public bool IsSqlServer { get; set; }

        public bool IsVirtualDesktopBroker { get; set; }

        public DevicePropertiesModel_AdvancedVirtualDesktopBrokerProduct AdvancedVirtualDesktopBrokerProduct { get; set; }

        public bool IsVirtualDesktop { get; set; }

        public bool IsOracle { get; set; }

        /// <summary>
        /// The Oracle listeners and services that the edit added, changed and removed.
        /// </summary>
        public ListChanges<string, DeviceTreeModel> Listeners { get; set; }

        public IEnumerable<DeviceTreeModel> OracleTree { get; set; }

        public DeviceProperties_Status DeviceStatus { get; set; }

        /// <summary>
        /// Whether the inventory evidence of the device can be read from the inventory manager's database.
        /// </summary>
        public bool IsEvidenceAccessible { get; set; }

        public DeviceEvidenceReportedOnModel ReportedOn { get; set; }

        public List<NotificationModel> Notifications { get; set; }
    }
}
