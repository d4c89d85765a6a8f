using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceOperatorDashboardView.
    /// </summary>
    public class ComplianceOperatorDashboardViewCollection : List<ComplianceOperatorDashboardView>
    {
    }
}
