using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of Instance.
    /// </summary>
    public class InstanceCollection : List<Instance>
    {
    }
}
