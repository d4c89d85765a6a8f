/*
 * Reads the data import settings from configuration: a data directory and a maximum file size for
 * each of five import kinds. Each property reads its value through the base element's indexer by
 * attribute name, so the name in each ConfigurationProperty attribute and the indexer key beside
 * it must match, or the read fails or returns another setting.
 */
using System.Configuration;

namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// The <c>dataImport</c> element of the <c>welrotec.web</c> section.
    /// </summary>
    public class DataImportConfigurationElement : ConfigurationElement, IDataImportConfiguration
    {
        /// <summary>
        /// An absent attribute yields the empty string, not null.
        /// </summary>
        [ConfigurationProperty("dataDirectory", DefaultValue = "")]
        public string DataDirectory
        {
            get { return (string)this["dataDirectory"]; }
        }

        /// <summary>
        /// Falls back to 0 when the attribute is absent; the unit and what 0 means are left to the
        /// callers.
        /// </summary>
        [ConfigurationProperty("purchaseOrderImportMaxFileSize", DefaultValue = 0)]
        public int PurchaseOrderImportMaxFileSize
        {
            get { return (int)this["purchaseOrderImportMaxFileSize"]; }
        }

        [ConfigurationProperty("microsoftLicenseStatementImportMaxFileSize", DefaultValue = 0)]
        public int MicrosoftLicenseStatementImportMaxFileSize
        {
            get { return (int)this["microsoftLicenseStatementImportMaxFileSize"]; }
        }

        [ConfigurationProperty("enterpriseGroupImportMaxFileSize", DefaultValue = 0)]
        public int EnterpriseGroupImportMaxFileSize
        {
            get { return (int)this["enterpriseGroupImportMaxFileSize"]; }
        }

        [ConfigurationProperty("userAssignmentImportMaxFileSize", DefaultValue = 0)]
        public int UserAssignmentImportMaxFileSize
        {
            get { return (int)this["userAssignmentImportMaxFileSize"]; }
        }

        [ConfigurationProperty("inventoryImportMaxFileSize", DefaultValue = 0)]
        public int InventoryImportMaxFileSize
        {
            get { return (int)this["inventoryImportMaxFileSize"]; }
        }
    }
}
