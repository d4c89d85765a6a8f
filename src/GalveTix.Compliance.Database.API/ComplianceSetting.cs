using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of one system-wide setting.
    /// </summary>
    public class ComplianceSetting : DatabaseObject
    {
        [Key]
        public int SettingNameID { get; set; }

        public string SettingValue { get; set; }
    }
}
