using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Responsibilities of users.
    /// </summary>
    public class ComplianceResponsibilityCollection : List<ComplianceResponsibility>
    {
    }
}
