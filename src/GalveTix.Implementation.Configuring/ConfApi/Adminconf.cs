/*
 * Holds the discovery port defaults as comma-separated text, each in one PropertyWrapperString
 * built once by static initialization. Every getter returns that same instance, so a StringValue
 * set through it is seen by all later callers.
 */
namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// The administration defaults of the beacons' discovery: the ports scanned unless an action names others.
    /// </summary>
    public static class Adminconf
    {
        /// <summary>
        /// The first argument is the property's unique name, the same as its getter's name. The
        /// second is the default list, such as five ports for the general scan.
        /// </summary>
        private static readonly PropertyWrapperString s_ScanPorts = new PropertyWrapperString("ADiscoveryDefaultScanPortsMinimumList", "22,135,139,443,445");
        private static readonly PropertyWrapperString s_OraclePorts = new PropertyWrapperString("ADiscoveryDefaultOraclePortsMinimumList", "1521,1526");
        private static readonly PropertyWrapperString s_SQLPorts = new PropertyWrapperString("ADiscoveryDefaultSQLPortsMinimumList", "1433");
        private static readonly PropertyWrapperString s_VirtualizationPorts = new PropertyWrapperString("ADiscoveryDefaultVirtualizationPortsMinimumList", "443");
        private static readonly PropertyWrapperString s_OracleVMAPIPorts = new PropertyWrapperString("ADiscoveryDefaultOracleVMAPIPortsMinimumList", "7002");

        /// <summary>
        /// Returns the shared instance, not a copy, so changes made through it are not local to the
        /// caller.
        /// </summary>
        public static PropertyWrapperString ADiscoveryDefaultScanPortsMinimumList
        {
            get { return s_ScanPorts; }
        }

        public static PropertyWrapperString ADiscoveryDefaultOraclePortsMinimumList
        {
            get { return s_OraclePorts; }
        }

        public static PropertyWrapperString ADiscoveryDefaultSQLPortsMinimumList
        {
            get { return s_SQLPorts; }
        }

        public static PropertyWrapperString ADiscoveryDefaultVirtualizationPortsMinimumList
        {
            get { return s_VirtualizationPorts; }
        }

        public static PropertyWrapperString ADiscoveryDefaultOracleVMAPIPortsMinimumList
        {
            get { return s_OracleVMAPIPorts; }
        }
    }
}
