using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceSearchType.
    /// </summary>
    public class ComplianceSearchTypeCollection : List<ComplianceSearchType>
    {
    }
}
