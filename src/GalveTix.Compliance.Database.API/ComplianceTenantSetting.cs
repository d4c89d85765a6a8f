/*
 * Holds one tenant-wide setting as a key/value pair: an integer setting name ID with a string
 * value.
 */
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of one tenant-wide setting.
    /// </summary>
    public class ComplianceTenantSetting
    {
        public ComplianceTenantSetting()
        {
        }

        public ComplianceTenantSetting(int settingNameID)
        {
            // Only the key is set; SettingValue stays null until it is assigned.
            SettingNameID = settingNameID;
        }

        [Key]
        public int SettingNameID { get; set; }

        public string SettingValue { get; set; }
    }
}
