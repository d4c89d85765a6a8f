using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Changes to the enterprise groups that licences are assigned to.
    /// </summary>
    public class SoftwareLicenseGroupAssignmentHistoryCollection : List<SoftwareLicenseGroupAssignmentHistory>
    {
    }
}
