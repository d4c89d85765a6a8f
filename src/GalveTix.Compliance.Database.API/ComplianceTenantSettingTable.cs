using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tenant settings.
    /// </summary>
    public class ComplianceTenantSettingTable : TableBase<ComplianceTenantSetting>
    {
        public ComplianceTenantSettingTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The setting, or null where it has never been set.
        /// </summary>
        public ComplianceTenantSetting GetBySettingNameID(int settingNameID)
        {
            return Session.GetObjectByKey<ComplianceTenantSetting>(settingNameID);
        }
    }
}
