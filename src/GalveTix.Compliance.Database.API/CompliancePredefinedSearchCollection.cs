using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Predefined searches.
    /// </summary>
    public class CompliancePredefinedSearchCollection : List<CompliancePredefinedSearch>
    {
    }
}
