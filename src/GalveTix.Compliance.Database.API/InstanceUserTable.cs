using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The Oracle instance users that licences count.
    /// </summary>
    public class InstanceUserTable : TableBase<InstanceUser, InstanceUserCollection>
    {
        public InstanceUserTable(XpoSession session)
            : base(session)
        {
        }
    }
}
