namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A discovered device as the procedures that look for duplicates return it.
    /// </summary>
    public class NetworkDeviceInfo
    {
        public int DeviceID { get; set; }

        public string DeviceName { get; set; }

        public string NTDomainName { get; set; }

        public string DNSFullName { get; set; }

        public string PhysicalAddress { get; set; }

        public string IPAddress { get; set; }
    }
}
