using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The revision of the inventory settings that the agents use.
    /// </summary>
    public class MasterConfigurationFileSelectionTable : TableBase<MasterConfigurationFileSelection, MasterConfigurationFileSelectionCollection>
    {
        public MasterConfigurationFileSelectionTable(XpoSession session)
            : base(session)
        {
        }
    }
}
