using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The widgets that dashboards can show.
    /// </summary>
    public class DashboardWidgetTable : TableBase<DashboardWidget, DashboardWidgetCollection>
    {
        public DashboardWidgetTable(XpoSession session)
            : base(session)
        {
        }
    }
}
