namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// A group of settings specific to the Import Manager
    /// </summary>
    public interface IDataImportConfiguration
    {
        /// <summary>
        /// Directory on the server filesystem which contains data directories for each DataFeeds type
        /// </summary>
        string DataDirectory { get; }
        /// <summary>
        /// One size limit per import kind, so each kind can be capped on its own. The unit is not
        /// fixed here.
        /// </summary>
        int PurchaseOrderImportMaxFileSize { get; }
        int MicrosoftLicenseStatementImportMaxFileSize { get; }
        int EnterpriseGroupImportMaxFileSize { get; }
        int UserAssignmentImportMaxFileSize { get; }
        int InventoryImportMaxFileSize { get; }
    }
}
