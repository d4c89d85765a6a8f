/*
 * Reads the operators' dashboards through the session: either the dashboard of one operator, or
 * all the dashboards made from one template.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The operators' dashboards.
    /// </summary>
    public class ComplianceOperatorDashboardTable : TableBase<ComplianceOperatorDashboard, ComplianceOperatorDashboardCollection>
    {
        public ComplianceOperatorDashboardTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns the first matching row, or null where the operator has no dashboard.
        /// </summary>
        public ComplianceOperatorDashboard GetByComplianceOperatorID(int complianceOperatorID)
        {
            return Session.Query<ComplianceOperatorDashboard>().FirstOrDefault(r => r.ComplianceOperatorID == complianceOperatorID);
        }

        public ComplianceOperatorDashboardCollection GetAllByDashboardTemplateID(int dashboardTemplateID)
        {
            // Compares the nullable column, so rows without a template never match, not even for
            // 0, although DashboardTemplateID reads those rows as 0.
            return Collect(Session.Query<ComplianceOperatorDashboard>().Where(r => r.DashboardTemplateIDNullable == dashboardTemplateID));
        }
    }
}
