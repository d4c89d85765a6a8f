namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A discovered device, as the devices grid lists it.
    /// </summary>
    public class DeviceListModel
    {
        public int DeviceID { get; set; }

        public string DeviceName { get; set; }

        public string Domain { get; set; }

        public string DNSName { get; set; }

        public string IPAddress { get; set; }

        public string MACAddress { get; set; }

        /// <summary>
        /// The site whose subnet holds the device's address; null where the device is unidentified.
        /// </summary>
        public string Site { get; set; }

        public bool IsAgentInstalled { get; set; }

        public bool IsVirtualizationHost { get; set; }

        public int VirtualizationProductID { get; set; }

        public int VirtualizationPort { get; set; }

        public bool IsVDIBroker { get; set; }

        public string BrokerProduct { get; set; }

        public bool IsVDI { get; set; }

        public bool IsSQLServer { get; set; }

        /// <summary>
        /// Whether Oracle listeners or services are known on the device.
        /// </summary>
        public bool IsOracle { get; set; }
    }
}
