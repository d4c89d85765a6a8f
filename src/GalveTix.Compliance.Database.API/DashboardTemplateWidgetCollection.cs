using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of DashboardTemplateWidget.
    /// </summary>
    public class DashboardTemplateWidgetCollection : List<DashboardTemplateWidget>
    {
    }
}
