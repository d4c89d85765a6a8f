using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of DashboardWidget.
    /// </summary>
    public class DashboardWidgetCollection : List<DashboardWidget>
    {
    }
}
