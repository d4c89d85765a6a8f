// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of discovered devices and of the inventory
// connections that they are found through, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.GetAlertsByDeviceIDs: the alerts about the devices.
        /// </summary>
        public AlertInfoCollection GetAlertsByDeviceIDs(int[] deviceIDs)
        {
            return AlertsAbout(m_Layer.GetXpoSession(), a => a.DeviceIDNullable, deviceIDs);
        }

        /// <summary>
        /// dbo.DiscoveredDeviceAddManual
        /// </summary>
        public int DiscoveredDeviceAddManual(int complianceComputerID, string deviceName, string ntDomainName, string dnsFullName, string ipAddress, string operatingSystem, string physicalAddress, bool isAgentInstalled, int virtualizationProductNameID, int virtualizationPort, bool isSqlServer, bool isVdiBroker, string brokerProduct, bool isVdi)
        {
            var device = new DiscoveredDevice
            {
                ComplianceComputerIDNullable = complianceComputerID == DiscoveredDeviceExtended.DefaultComputerID ? (int?)null : complianceComputerID,
                ManuallyAdded = true
            };
            SetDevice(device, deviceName, ntDomainName, dnsFullName, ipAddress, operatingSystem, physicalAddress, isAgentInstalled, virtualizationProductNameID != 0, virtualizationProductNameID, virtualizationPort, isSqlServer, isVdiBroker, brokerProduct, isVdi);
            m_Layer.GetXpoSession().Save(device);
            return device.DiscoveredDeviceID;
        }

        /// <summary>
        /// dbo.DiscoveredDeviceUpdateManual
        /// </summary>
        public void DiscoveredDeviceUpdateManual(int deviceID, string deviceName, string ntDomainName, string dnsFullName, string ipAddress, string operatingSystem, string physicalAddress, bool isAgentInstalled, int isVirtualizationHost, int virtualizationProductNameID, int virtualizationPort, int isSqlServer, bool isVdiBroker, string brokerProduct, bool isVdi)
        {
            DiscoveredDevice device = m_Layer.GetXpoSession().GetObjectByKey<DiscoveredDevice>(deviceID);
            if (device == null)
            {
                return;
            }
            SetDevice(device, deviceName, ntDomainName, dnsFullName, ipAddress, operatingSystem, physicalAddress, isAgentInstalled, isVirtualizationHost == 1, isVirtualizationHost == 1 ? virtualizationProductNameID : 0, isVirtualizationHost == 1 ? virtualizationPort : 0, isSqlServer == 1, isVdiBroker, brokerProduct, isVdi);
        }

        private static void SetDevice(DiscoveredDevice device, string deviceName, string ntDomainName, string dnsFullName, string ipAddress, string operatingSystem, string physicalAddress, bool isAgentInstalled, bool isVirtualizationHost, int virtualizationProductNameID, int virtualizationPort, bool isSqlServer, bool isVdiBroker, string brokerProduct, bool isVdi)
        {
            device.DeviceName = deviceName;
            device.NTDomainName = ntDomainName;
            device.DNSFullName = dnsFullName;
            device.IPAddress = ipAddress;
            device.OperatingSystem = String.IsNullOrEmpty(operatingSystem) ? device.OperatingSystem : operatingSystem;
            device.PhysicalAddress = physicalAddress;
            device.IsAgentInstalled = isAgentInstalled;
            device.IsVirtualizationHost = isVirtualizationHost;
            device.VirtualizationProductNameID = virtualizationProductNameID;
            device.VirtualizationPort = virtualizationPort;
            device.IsSQLServer = isSqlServer;
            device.IsVDIBroker = isVdiBroker;
            device.BrokerProduct = brokerProduct;
            device.IsVDI = isVdi;
        }

        /// <summary>
        /// dbo.DiscoveredDeviceCalculateMembers: the device belongs to the site of the enabled subnet with
        /// the longest prefix that holds its IP address; to none where no subnet does.
        /// </summary>
        public void DiscoveredDeviceCalculateMembers(int deviceID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            DiscoveredDevice device = session.GetObjectByKey<DiscoveredDevice>(deviceID);
            if (device == null)
            {
                return;
            }
            device.SiteIDNullable = session.Query<SiteSubnet>().AsEnumerable()
                .Where(s => s.Enabled && InSubnet(device.IPAddress, s.IPSubnet, s.IPSubnetBits))
                .OrderByDescending(s => s.IPSubnetBits)
                .Select(s => (int?)s.SiteID)
                .FirstOrDefault();
        }

        internal static bool InSubnet(string ipAddress, string subnet, int bits)
        {
            IPAddress address, network;
            if (!IPAddress.TryParse(ipAddress ?? String.Empty, out address) || !IPAddress.TryParse(subnet ?? String.Empty, out network)
                || address.AddressFamily != network.AddressFamily)
            {
                return false;
            }
            byte[] a = address.GetAddressBytes(), n = network.GetAddressBytes();
            for (int bit = 0; bit < Math.Min(bits, a.Length * 8); bit++)
            {
                int mask = 0x80 >> (bit % 8);
                if ((a[bit / 8] & mask) != (n[bit / 8] & mask))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// dbo.RemoveDiscoveredDevice: deletes the device and, with <paramref name="removeRelated"/>, the Oracle
        /// listeners and services known on it, its task statuses and its IDs in the inventory sources.
        /// </summary>
        public void RemoveDiscoveredDevice(int deviceID, bool removeRelated)
        {
            XpoSession session = m_Layer.GetXpoSession();
            DiscoveredDevice device = session.GetObjectByKey<DiscoveredDevice>(deviceID);
            if (device != null)
            {
                session.Delete(device);
            }
            if (removeRelated)
            {
                var related = session.Query<KnownOracleService>().Where(s => s.DeviceID == deviceID).Cast<object>()
                    .Concat(session.Query<KnownOracleListener>().Where(l => l.DeviceID == deviceID))
                    .Concat(session.Query<DiscoveredDeviceTaskStatus>().Where(t => t.DeviceID == deviceID))
                    .Concat(session.Query<DiscoveredDeviceExternalDetail>().Where(d => d.DeviceID == deviceID))
                    .ToList();
                foreach (object row in related)
                {
                    session.Delete(row);
                }
            }
        }

        /// <summary>
        /// dbo.NetworkDeviceGetByAnyUniqueFields: the devices with the name in the domain, the DNS name or the physical address.
        /// </summary>
        public List<NetworkDeviceInfo> NetworkDeviceGetByAnyUniqueFields(string deviceName, string ntDomainName, string dnsFullName, string physicalAddress)
        {
            return NetworkDevices(d => (Same(d.DeviceName, deviceName) && SameOrNone(d.NTDomainName, ntDomainName))
                || Same(d.DNSFullName, dnsFullName)
                || Same(d.PhysicalAddress, physicalAddress));
        }

        /// <summary>
        /// dbo.NetworkDeviceFindDuplicateToMergeWith: the devices with the name in the domain, the DNS name,
        /// or both the physical and the IP address.
        /// </summary>
        public List<NetworkDeviceInfo> NetworkDeviceFindDuplicateToMergeWith(string deviceName, string ntDomainName, string dnsFullName, string physicalAddress, string ipAddress)
        {
            return NetworkDevices(d => (Same(d.DeviceName, deviceName) && SameOrNone(d.NTDomainName, ntDomainName))
                || Same(d.DNSFullName, dnsFullName)
                || (Same(d.PhysicalAddress, physicalAddress) && Same(d.IPAddress, ipAddress)));
        }

        private List<NetworkDeviceInfo> NetworkDevices(Func<DiscoveredDevice, bool> match)
        {
            return m_Layer.GetXpoSession().Query<DiscoveredDevice>().AsEnumerable().Where(match).OrderBy(d => d.DiscoveredDeviceID)
                .Select(d => new NetworkDeviceInfo
                {
                    DeviceID = d.DiscoveredDeviceID,
                    DeviceName = d.DeviceName,
                    NTDomainName = d.NTDomainName,
                    DNSFullName = d.DNSFullName,
                    PhysicalAddress = d.PhysicalAddress,
                    IPAddress = d.IPAddress
                })
                .ToList();
        }

        private static bool Same(string stored, string value)
        {
            return !String.IsNullOrEmpty(value) && String.Equals(stored, value, StringComparison.OrdinalIgnoreCase);
        }

        private static bool SameOrNone(string stored, string value)
        {
            return String.IsNullOrEmpty(stored) && String.IsNullOrEmpty(value) || Same(stored, value);
        }

        /// <summary>
        /// dbo.GetComplianceConnectionByConnectionTypeAndConnectionString
        /// </summary>
        public ComplianceConnection GetComplianceConnectionByConnectionTypeAndConnectionString(string connectionType, string connectionString)
        {
            return m_Layer.GetXpoSession().Query<ComplianceConnection>().AsEnumerable()
                .FirstOrDefault(c => String.Equals(c.ConnectionType, connectionType, StringComparison.OrdinalIgnoreCase)
                    && String.Equals(c.ConnectionString, connectionString, StringComparison.OrdinalIgnoreCase));
        }
    }
}
