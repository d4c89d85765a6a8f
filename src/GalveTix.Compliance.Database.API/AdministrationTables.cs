using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The administration tables of the compliance database, such as the tenant settings.
    /// </summary>
    public class AdministrationTables
    {
        public AdministrationTables(XpoSession session)
        {
            ComplianceTenantSetting = new ComplianceTenantSettingTable(session);
        }

        public ComplianceTenantSettingTable ComplianceTenantSetting { get; private set; }
    }
}
