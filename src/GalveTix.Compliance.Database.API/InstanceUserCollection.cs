using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of InstanceUser.
    /// </summary>
    public class InstanceUserCollection : List<InstanceUser>
    {
    }
}
