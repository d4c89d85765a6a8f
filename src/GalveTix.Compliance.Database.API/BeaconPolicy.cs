using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The policy that the inventory beacons download, with its revision: a beacon whose policy has an older revision is out of date.
    /// </summary>
    public class BeaconPolicy : DatabaseObject
    {
        [Key(true)]
        public int BeaconPolicyID { get; set; }

        public int RevisionNumber { get; set; }
    }
}
