using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of one setting of an operator in a tenant.
    /// </summary>
    public class OperatorTenantSetting : DatabaseObject
    {
        [Key(true)]
        public int OperatorTenantSettingID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public int SettingNameID { get; set; }

        public string SettingValue { get; set; }
    }
}
