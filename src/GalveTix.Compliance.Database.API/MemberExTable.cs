/*
 * Looks up group memberships through the XPO session that the base table holds.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The memberships of groups.
    /// </summary>
    public class MemberExTable : TableBase<MemberEx>
    {
        public MemberExTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns the first membership that matches all three values, or null if none does; for
        /// example (g, 16, operatorID) finds an operator's membership of group g.
        /// </summary>
        public MemberEx GetByGroupIDTargetTypeIDTargetID(int groupID, int targetTypeID, int targetID)
        {
            return Session.Query<MemberEx>().FirstOrDefault(m => m.GroupID == groupID && m.TargetTypeID == targetTypeID && m.TargetID == targetID);
        }
    }
}
