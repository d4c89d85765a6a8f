using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The revisions of the inventory settings made available to the agents.
    /// </summary>
    public class MasterConfigurationFileVersionsTable : TableBase<MasterConfigurationFileVersions, MasterConfigurationFileVersionsCollection>
    {
        public MasterConfigurationFileVersionsTable(XpoSession session)
            : base(session)
        {
        }
    }
}
