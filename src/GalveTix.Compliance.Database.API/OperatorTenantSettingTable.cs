using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The settings of the operators.
    /// </summary>
    public class OperatorTenantSettingTable : TableBase<OperatorTenantSetting, OperatorTenantSettingCollection>
    {
        public OperatorTenantSettingTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The operator's setting, or null where the operator has never set it.
        /// </summary>
        public OperatorTenantSetting GetByComplianceOperatorIDSettingNameID(int complianceOperatorID, int settingNameID)
        {
            return Session.Query<OperatorTenantSetting>().FirstOrDefault(s => s.ComplianceOperatorID == complianceOperatorID && s.SettingNameID == settingNameID);
        }
    }
}
