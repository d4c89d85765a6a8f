/*
 * Gathers one beacon's identity, host, versions, upgrade and status details together with its
 * subnets. The constructor creates the subnet list empty, so rows can be added to a new instance
 * without a null check.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The overview of an inventory beacon: its identity, state, versions and subnets.
    /// </summary>
    public class BeaconOverviewModel
    {
        public BeaconOverviewModel()
        {
            AssociatedSubnets = new List<BeaconSubnetList>();
        }

        public Guid BeaconUID { get; set; }

        public string BeaconName { get; set; }

        public string BeaconDesc { get; set; }

        /// <summary>
        /// An int code, as are BeaconUpgradeStatus, BeaconStatus and WebServerStatus, while
        /// PolicyStatus is text.
        /// </summary>
        public int EnabledStatus { get; set; }

        public string HostName { get; set; }

        public string OSVersion { get; set; }

        public string PowershellVersion { get; set; }

        public string DotnetVersion { get; set; }

        /// <summary>
        /// Nullable, as is SpecificVersionPackageID, so either can be unset while
        /// BeaconUpgradeStatus always holds a number.
        /// </summary>
        public int? UpgradeMode { get; set; }

        public int BeaconUpgradeStatus { get; set; }

        public DateTime? UpgradeStatusTime { get; set; }

        public int? SpecificVersionPackageID { get; set; }

        public int BeaconStatus { get; set; }

        public string PolicyStatus { get; set; }

        public int WebServerStatus { get; set; }

        public DateTime? LastReported { get; set; }

        public string VersionDetails { get; set; }

        public bool AutomaticUpgradeIsPossible { get; set; }

        public Guid ParentUID { get; set; }

        public List<BeaconSubnetList> AssociatedSubnets { get; set; }

        public string BeaconApprovedVersion { get; set; }

        public string BeaconLatestVersion { get; set; }
    }
}
