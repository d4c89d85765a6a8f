using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconSiteSubnetMapping.
    /// </summary>
    public class BeaconSiteSubnetMappingCollection : List<BeaconSiteSubnetMapping>
    {
    }
}
