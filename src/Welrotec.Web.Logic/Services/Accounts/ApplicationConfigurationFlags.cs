/*
 * Exposes a tenant-level flag read from the compliance database through the administration tables
 * of the unchecked session. RequireEmailIdForSAMLAccountId loads the stored setting on first
 * access, parses it as an integer and caches the number in a field, so later reads skip the
 * database. A missing or non-numeric value counts as 1.
 */
using Welrotec.Web.Core.Persistence;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Logic.Services.Accounts
{
    public class ApplicationConfigurationFlags : IApplicationConfigurationFlags
    {
        private IUncheckedComplianceDatabaseSession m_uncheckedDatabaseLayer;
        /// <summary>
        /// -1 marks the setting as not yet loaded; once loaded, the field holds the parsed number.
        /// </summary>
        private int m_requireEmailIdForSaml = -1;

        public ApplicationConfigurationFlags(IUncheckedComplianceDatabaseSession uncheckedDatabaseLayer)
        {
            m_uncheckedDatabaseLayer = uncheckedDatabaseLayer;
        }

        public bool RequireEmailIdForSAMLAccountId
        {
            get
            {
                if (m_requireEmailIdForSaml == -1)
                {
                    int tmpRequireEmailIdForSamlResult = 1;
                    if (!int.TryParse(GetComplianceTenantSetting(189), out tmpRequireEmailIdForSamlResult))
                    {
                        tmpRequireEmailIdForSamlResult = 1;
                    }
                    m_requireEmailIdForSaml = tmpRequireEmailIdForSamlResult;
                }

                // Only the value 1 means true. A stored "0" or "2" gives false, while an absent or
                // unparsable setting defaults to 1 and gives true.
                return m_requireEmailIdForSaml != 1 ? false : true;
            }
        }

        private string GetComplianceTenantSetting(int settingNameID)
        {
            // Check Result
            ComplianceTenantSetting complianceTenantSetting = ((IAdministrationTables)m_uncheckedDatabaseLayer.Layer).ComplianceTenantSetting.GetBySettingNameID(settingNameID);
            // Returns null when no row exists for the id, which makes the TryParse above fail so
            // the default applies.
            return complianceTenantSetting?.SettingValue;
        }
    }
}
