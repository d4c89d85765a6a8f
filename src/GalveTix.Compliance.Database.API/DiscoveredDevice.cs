using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A network device that discovery found or that an operator entered.
    /// </summary>
    public class DiscoveredDevice : DatabaseObject
    {
        [Key(true)]
        public int DiscoveredDeviceID { get; set; }

        /// <summary>
        /// The inventoried computer that the device is, where known.
        /// </summary>
        public int? ComplianceComputerIDNullable { get; set; }

        public string DeviceName { get; set; }

        public string NTDomainName { get; set; }

        public string DNSFullName { get; set; }

        public string IPAddress { get; set; }

        public string OperatingSystem { get; set; }

        public string PhysicalAddress { get; set; }

        public bool IsAgentInstalled { get; set; }

        public bool IsVirtualizationHost { get; set; }

        public int VirtualizationProductNameID { get; set; }

        public int VirtualizationPort { get; set; }

        public bool IsSQLServer { get; set; }

        public bool IsVDIBroker { get; set; }

        public string BrokerProduct { get; set; }

        public bool IsVDI { get; set; }

        /// <summary>
        /// The site (enterprise group) whose subnet holds the device's address, as DiscoveredDeviceCalculateMembers finds it; null where none does.
        /// </summary>
        public int? SiteIDNullable { get; set; }

        public bool ManuallyAdded { get; set; }
    }
}
