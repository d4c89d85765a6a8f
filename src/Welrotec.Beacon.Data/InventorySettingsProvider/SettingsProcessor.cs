using System.Linq;
using System.Text;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Beacon.Data.InventorySettingsProvider
{
    /// <summary>
    /// Gives the inventory settings that the agents download: the beacon policy's global property values under a revision.
    /// </summary>
    public class SettingsProcessor
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public SettingsProcessor(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// The inventory settings of the revision as an XML file.
        /// </summary>
        public byte[] GetInventorySettingsFile(int revision, InventorySettingType settingType)
        {
            var root = new XElement("InventorySettings", new XAttribute("Revision", revision),
                m_DatabaseLayer.BeaconPolicyPropertyValue.GetAll().OrderBy(p => p.KeyName)
                    .Select(p => new XElement("Setting", new XAttribute("Name", p.KeyName), new XAttribute("Value", p.Value ?? string.Empty))));
            return Encoding.UTF8.GetBytes(root.ToString());
        }
    }
}
