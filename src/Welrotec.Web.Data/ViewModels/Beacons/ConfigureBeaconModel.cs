using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A new inventory beacon as it is configured: its UID, name, parent and upgrade mode.
    /// </summary>
    public class ConfigureBeaconModel
    {
        public Guid? BeaconUID { get; set; }

        public string BeaconName { get; set; }

        public string ParentBeaconUID { get; set; }

        public string ParentBeaconPath { get; set; }

        public int? UpgradeMode { get; set; }

        public bool Enabled { get; set; }

        public int? SpecificVersionPackageID { get; set; }
    }
}
