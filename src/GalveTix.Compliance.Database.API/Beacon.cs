/*
 * Holds an inventory beacon's identity, its enabled flag, its upgrade settings and the activity,
 * policy revision and web server state it last reported. Nullable columns carry the Nullable
 * suffix, and the plain-named getters beside them never return null.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An inventory beacon: its name, its place in the beacon hierarchy, its upgrade mode and what it last reported.
    /// </summary>
    public class Beacon : DatabaseObject
    {
        /// <summary>
        /// XPO generates this key on save, and BeaconUID is a separate identifier stored beside it.
        /// </summary>
        [Key(true)]
        public int BeaconID { get; set; }

        public Guid BeaconUID { get; set; }

        public string BeaconName { get; set; }

        public string BeaconDescription { get; set; }

        /// <summary>
        /// Whether the beacon is enabled.
        /// </summary>
        public bool BeaconStatus { get; set; }

        public string BeaconLocation { get; set; }

        public int UpgradeModeID { get; set; }

        public int UpgradeStatusID { get; set; }

        public DateTime? UpgradeStatusTimeNullable { get; set; }

        public int? AvailablePackageIDNullable { get; set; }

        public int ActivityStatusID { get; set; }

        public int CurrentPolicyRevisionNo { get; set; }

        public int WebServerStatusID { get; set; }

        public DateTime? LastKnownActivityTimeNullable { get; set; }

        /// <summary>
        /// Check this before reading LastKnownActivityTime, because that getter gives
        /// default(DateTime) both when no time is stored and when that value is stored.
        /// </summary>
        public bool IsLastKnownActivityTimeNull
        {
            get { return !LastKnownActivityTimeNullable.HasValue; }
        }

        public DateTime LastKnownActivityTime
        {
            get { return LastKnownActivityTimeNullable.GetValueOrDefault(); }
        }

        public string Version { get; set; }

        public Guid? PrimaryParentUIDNullable { get; set; }

        /// <summary>
        /// Gives the type's default when no parent is stored, so read PrimaryParentUIDNullable to
        /// tell a missing parent from a stored one.
        /// </summary>
        public Guid PrimaryParentUID
        {
            get { return PrimaryParentUIDNullable.GetValueOrDefault(); }
        }
    }
}
