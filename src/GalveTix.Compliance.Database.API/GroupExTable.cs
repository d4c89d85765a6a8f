/*
 * Looks up enterprise groups and roles among the session's GroupEx rows, either by the numeric
 * GroupID or by the tree key GroupExID. Each lookup returns the first match, or null where no row
 * matches.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The groups of the enterprise group trees and the roles.
    /// </summary>
    public class GroupExTable : TableBase<GroupEx>
    {
        public GroupExTable(XpoSession session)
            : base(session)
        {
        }

        public GroupEx GetByGroupID(int groupID)
        {
            return Session.Query<GroupEx>().FirstOrDefault(g => g.GroupID == groupID);
        }

        public GroupEx GetByID(string groupExID)
        {
            // The comparison is exact, so the key must be given as it is stored, including its
            // trailing dot.
            return Session.Query<GroupEx>().FirstOrDefault(g => g.GroupExID == groupExID);
        }
    }
}
