/*
 * Reads rows of the per-operator saved-search view and finds one by its saved-search ID.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of view ComplianceSavedSearchCurrentUser.
    /// </summary>
    public class ComplianceSavedSearchCurrentUserTable : TableBase<ComplianceSavedSearchCurrentUser, ComplianceSavedSearchCurrentUserCollection>
    {
        public ComplianceSavedSearchCurrentUserTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceSavedSearchCurrentUser GetByComplianceSavedSearchID(int complianceSavedSearchID)
        {
            // Queries the view instead of doing a key lookup; the result is null when the view
            // holds no row with that ID.
            return Session.Query<ComplianceSavedSearchCurrentUser>().FirstOrDefault(r => r.ComplianceSavedSearchID == complianceSavedSearchID);
        }
    }
}
