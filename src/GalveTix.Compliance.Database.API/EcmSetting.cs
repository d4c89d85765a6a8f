using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An operator's settings of one context of the web UI (grid layouts and the like), kept as one XML
    /// document under the context's key (read and written by dbo.EcmSettingsGet and dbo.EcmSettingsSet).
    /// </summary>
    public class EcmSetting : DatabaseObject
    {
        [Key(true)]
        public int EcmSettingID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public string SettingKey { get; set; }

        public string SettingType { get; set; }

        public string SettingValueString { get; set; }
    }
}
