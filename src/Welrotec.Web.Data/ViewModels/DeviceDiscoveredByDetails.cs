using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A beacon task that found a device: the beacon, the rule and when.
    /// </summary>
    public class DeviceDiscoveredByDetails
    {
        public int DeviceID { get; set; }

        public int TaskTypeID { get; set; }

        public string BeaconName { get; set; }

        public string RuleName { get; set; }

        /// <summary>
        /// Nullable, so a row may carry no discovery time.
        /// </summary>
        public DateTime? DiscoveredDate { get; set; }
    }
}
