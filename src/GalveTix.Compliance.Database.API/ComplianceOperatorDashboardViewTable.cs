/*
 * Reads the view of the signed-in operator's dashboard widgets, sorted by DisplayOrder. The query
 * itself filters on no operator and leaves that to the view.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The view of the signed-in operator's dashboard widgets.
    /// </summary>
    public class ComplianceOperatorDashboardViewTable : TableBase<ComplianceOperatorDashboardView, ComplianceOperatorDashboardViewCollection>
    {
        public ComplianceOperatorDashboardViewTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceOperatorDashboardViewCollection GetAllOrderedByDisplayOrder()
        {
            return Collect(Session.Query<ComplianceOperatorDashboardView>().OrderBy(r => r.DisplayOrder));
        }
    }
}
