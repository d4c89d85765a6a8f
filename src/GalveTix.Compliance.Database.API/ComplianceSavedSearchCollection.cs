using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceSavedSearch.
    /// </summary>
    public class ComplianceSavedSearchCollection : List<ComplianceSavedSearch>
    {
    }
}
