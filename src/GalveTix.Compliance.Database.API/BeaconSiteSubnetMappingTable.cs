using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The inventory beacons that serve the subnets.
    /// </summary>
    public class BeaconSiteSubnetMappingTable : TableBase<BeaconSiteSubnetMapping, BeaconSiteSubnetMappingCollection>
    {
        public BeaconSiteSubnetMappingTable(XpoSession session)
            : base(session)
        {
        }

        public BeaconSiteSubnetMapping GetBySubnetID(int subnetID)
        {
            return Session.Query<BeaconSiteSubnetMapping>().FirstOrDefault(r => r.SubnetID == subnetID);
        }

        public void RemoveByBeaconIDSubnetID(int beaconID, int subnetID)
        {
            Remove(Session.Query<BeaconSiteSubnetMapping>().Where(r => r.BeaconID == beaconID && r.SubnetID == subnetID));
        }

        /// <summary>
        /// Deletes the stored mappings of the beacons and subnets of <paramref name="subset"/>, and stores <paramref name="replacement"/>.
        /// </summary>
        public void ReplaceSubset(BeaconSiteSubnetMappingCollection subset, BeaconSiteSubnetMappingCollection replacement)
        {
            foreach (BeaconSiteSubnetMapping mapping in subset)
            {
                RemoveByBeaconIDSubnetID(mapping.BeaconID, mapping.SubnetID);
            }
            SaveAll(replacement);
        }
    }
}
