/*
 * Reads and deletes the widget rows of dashboard templates, each call selecting them by
 * DashboardTemplateID through the base table's session.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The widgets of the dashboard templates.
    /// </summary>
    public class DashboardTemplateWidgetTable : TableBase<DashboardTemplateWidget, DashboardTemplateWidgetCollection>
    {
        public DashboardTemplateWidgetTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// All widgets of the template, in the order the query yields them rather than by
        /// DisplayOrder.
        /// </summary>
        public DashboardTemplateWidgetCollection GetAllByDashboardTemplateID(int dashboardTemplateID)
        {
            return Collect(Session.Query<DashboardTemplateWidget>().Where(r => r.DashboardTemplateID == dashboardTemplateID));
        }

        /// <summary>
        /// Deletes every widget row of the template in one Remove call.
        /// </summary>
        public void RemoveAllByDashboardTemplateID(int dashboardTemplateID)
        {
            Remove(Session.Query<DashboardTemplateWidget>().Where(r => r.DashboardTemplateID == dashboardTemplateID));
        }
    }
}
