using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Responsibilities of users with their changes.
    /// </summary>
    public class UserResponsibilityInfoCollection : List<UserResponsibilityInfo>
    {
    }
}
