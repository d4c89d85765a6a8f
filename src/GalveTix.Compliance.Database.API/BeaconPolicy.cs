using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The policy that the inventory beacons download, with its revision (a beacon whose policy has an older
    /// revision is out of date) and the beacon package approved for upgrades.
    /// </summary>
    public class BeaconPolicy : DatabaseObject
    {
        [Key(true)]
        public int BeaconPolicyID { get; set; }

        public int RevisionNumber { get; set; }

        /// <summary>
        /// The schedule of the inventory agent, as XML.
        /// </summary>
        public string AgentScheduleData { get; set; }

        public int? ApprovedBeaconPackageIDNullable { get; set; }

        public int ApprovedBeaconPackageID
        {
            get { return ApprovedBeaconPackageIDNullable.GetValueOrDefault(); }
            set { ApprovedBeaconPackageIDNullable = value; }
        }

        /// <summary>
        /// Whether no beacon package is approved (the latest is used); setting it clears the approved package.
        /// </summary>
        public bool IsApprovedBeaconPackageIDNull
        {
            get { return !ApprovedBeaconPackageIDNullable.HasValue; }
            set
            {
                if (value)
                {
                    ApprovedBeaconPackageIDNullable = null;
                }
            }
        }
    }
}
