using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceSavedSearchCurrentUser.
    /// </summary>
    public class ComplianceSavedSearchCurrentUserCollection : List<ComplianceSavedSearchCurrentUser>
    {
    }
}
