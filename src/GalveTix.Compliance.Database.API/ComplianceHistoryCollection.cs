using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceHistory.
    /// </summary>
    public class ComplianceHistoryCollection : List<ComplianceHistory>
    {
    }
}
