using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// What discovered a device, the rules that target it, and the last results of each kind of task run on it.
    /// </summary>
    public class DeviceProperties_Status
    {
        public DeviceProperties_Status()
        {
            OracleDatabaseInventoryDetails = new Dictionary<int, StatusDetails>();
        }

        public List<DeviceDiscoveredByDetails> DeviceDiscoveredByDetails { get; set; }

        public List<string> Rules { get; set; }

        /// <summary>
        /// The Oracle tasks' details, by task type.
        /// </summary>
        public Dictionary<int, StatusDetails> OracleDatabaseInventoryDetails { get; private set; }

        public StatusDetails AdoptionDetails { get; set; }

        public StatusDetails VirtualInfrastructureDetails { get; set; }

        public StatusDetails XenDesktopDetails { get; set; }

        public StatusDetails HardwareSoftwareDetails { get; set; }

        public StatusDetails CALInventoryDetails { get; set; }

        public StatusDetails OracleVMInventoryDetails { get; set; }
    }
}
