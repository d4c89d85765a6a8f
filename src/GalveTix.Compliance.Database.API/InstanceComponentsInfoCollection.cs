using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of InstanceComponentsInfo.
    /// </summary>
    public class InstanceComponentsInfoCollection : List<InstanceComponentsInfo>
    {
    }
}
