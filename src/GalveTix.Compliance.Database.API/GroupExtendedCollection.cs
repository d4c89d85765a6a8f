using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Enterprise groups with their extended details.
    /// </summary>
    public class GroupExtendedCollection : List<GroupExtended>
    {
    }
}
