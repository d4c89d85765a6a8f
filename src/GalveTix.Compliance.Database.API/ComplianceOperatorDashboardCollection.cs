using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceOperatorDashboard.
    /// </summary>
    public class ComplianceOperatorDashboardCollection : List<ComplianceOperatorDashboard>
    {
    }
}
