using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of MasterConfigurationFileVersions.
    /// </summary>
    public class MasterConfigurationFileVersionsCollection : List<MasterConfigurationFileVersions>
    {
    }
}
