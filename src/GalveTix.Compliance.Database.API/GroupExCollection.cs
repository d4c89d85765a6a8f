using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A set of groups.
    /// </summary>
    public class GroupExCollection : List<GroupEx>
    {
    }
}
