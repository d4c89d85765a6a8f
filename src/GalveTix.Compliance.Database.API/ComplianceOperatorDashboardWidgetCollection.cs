using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ComplianceOperatorDashboardWidget.
    /// </summary>
    public class ComplianceOperatorDashboardWidgetCollection : List<ComplianceOperatorDashboardWidget>
    {
    }
}
