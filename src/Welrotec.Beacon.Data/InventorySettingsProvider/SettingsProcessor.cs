using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Beacon.Data.InventorySettingsProvider
{
    /// <summary>
    /// Gives the inventory settings that the agents download: the stored revisions of the master configuration file.
    /// </summary>
    public class SettingsProcessor
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public SettingsProcessor(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// The inventory settings of the revision in the form asked for (the stored file), or null where no such
        /// revision is stored.
        /// </summary>
        public byte[] GetInventorySettingsFile(int revision, InventorySettingType settingType)
        {
            MasterConfigurationFile file = m_DatabaseLayer.Session.Query<MasterConfigurationFile>().FirstOrDefault(f => f.Revision == revision);
            return file == null ? null : file.FileContent;
        }
    }
}
