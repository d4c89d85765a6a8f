/*
 * Reads and deletes the widgets of operators' dashboards through the session, handing each query
 * to the base class's Collect or Remove.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The widgets of the operators' dashboards.
    /// </summary>
    public class ComplianceOperatorDashboardWidgetTable : TableBase<ComplianceOperatorDashboardWidget, ComplianceOperatorDashboardWidgetCollection>
    {
        public ComplianceOperatorDashboardWidgetTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceOperatorDashboardWidgetCollection GetAllByComplianceOperatorID(int complianceOperatorID)
        {
            // Returns the operator's widgets in the order the database returns them. Sort them by
            // DisplayOrder where order matters.
            return Collect(Session.Query<ComplianceOperatorDashboardWidget>().Where(r => r.ComplianceOperatorID == complianceOperatorID));
        }

        public void RemoveAllByComplianceOperatorID(int complianceOperatorID)
        {
            // Removes every widget of the operator, since each row carries only the operator and
            // no separate dashboard.
            Remove(Session.Query<ComplianceOperatorDashboardWidget>().Where(r => r.ComplianceOperatorID == complianceOperatorID));
        }

        public void RemoveByID(int complianceOperatorDashboardWidgetID)
        {
            // Matches at most one row, as the ID is the generated key.
            Remove(Session.Query<ComplianceOperatorDashboardWidget>().Where(r => r.ComplianceOperatorDashboardWidgetID == complianceOperatorDashboardWidgetID));
        }
    }
}
