/*
 * Reads roles with their names in the current culture through TableBase, and adds a lookup of one
 * role by its GroupID.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The roles, in the current culture.
    /// </summary>
    public class RoleI18NTable : TableBase<RoleI18N>
    {
        public RoleI18NTable(XpoSession session)
            : base(session)
        {
        }

        public RoleI18N GetByGroupID(int groupID)
        {
            // FirstOrDefault gives null when no role has that GroupID.
            return Session.Query<RoleI18N>().FirstOrDefault(r => r.GroupID == groupID);
        }
    }
}
