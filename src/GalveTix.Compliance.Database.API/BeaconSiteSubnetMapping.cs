/*
 * Links one inventory beacon to one subnet that it serves, and XPO generates the link row's key on
 * save.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The inventory beacon that serves a subnet.
    /// </summary>
    public class BeaconSiteSubnetMapping : DatabaseObject
    {
        public BeaconSiteSubnetMapping()
        {
        }

        /// <summary>
        /// Sets only the two foreign IDs and leaves BeaconSiteSubnetMappingID unset until the row
        /// is saved.
        /// </summary>
        public BeaconSiteSubnetMapping(int beaconID, int subnetID)
        {
            BeaconID = beaconID;
            SubnetID = subnetID;
        }

        [Key(true)]
        public int BeaconSiteSubnetMappingID { get; set; }

        public int BeaconID { get; set; }

        public int SubnetID { get; set; }
    }
}
