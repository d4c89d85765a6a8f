/*
 * Looks up and deletes dashboard templates through the session handed to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The dashboard templates.
    /// </summary>
    public class DashboardTemplateTable : TableBase<DashboardTemplate, DashboardTemplateCollection>
    {
        public DashboardTemplateTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Finds the template by key; GetObjectByKey gives null when no row has it.
        /// </summary>
        public DashboardTemplate GetByID(int dashboardTemplateID)
        {
            return Session.GetObjectByKey<DashboardTemplate>(dashboardTemplateID);
        }

        /// <summary>
        /// Deletes only the template row; its widgets are removed through the widget table's
        /// RemoveAllByDashboardTemplateID.
        /// </summary>
        public void RemoveByID(int dashboardTemplateID)
        {
            Remove(Session.Query<DashboardTemplate>().Where(r => r.DashboardTemplateID == dashboardTemplateID));
        }
    }
}
