using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The paths of the enterprise groups in each language.
    /// </summary>
    public class GroupExPathCultureTypeTable : TableBase<GroupExPathCultureType>
    {
        public GroupExPathCultureTypeTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The paths of the group in the language, or null where none are stored.
        /// </summary>
        public GroupExPathCultureType GetByGroupIDCultureType(int groupID, string cultureType)
        {
            return Session.Query<GroupExPathCultureType>().FirstOrDefault(p => p.GroupID == groupID && p.CultureType == cultureType);
        }
    }
}
