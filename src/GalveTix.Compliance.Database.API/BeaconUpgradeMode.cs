using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A way in which an inventory beacon is upgraded.
    /// </summary>
    public class BeaconUpgradeMode : DatabaseObject
    {
        public const int UPGRADE_TO_LATEST = 1;

        public const int UPGRADE_TO_APPROVED = 2;

        public const int UPGRADE_TO_SPECIFIC = 3;

        public const int DO_NOT_UPGRADE = 4;

        [Key]
        public int BeaconUpgradeModeID { get; set; }

        public string DefaultValue { get; set; }
    }
}
