namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tables of the administration part of the compliance database.
    /// </summary>
    public interface IAdministrationTables
    {
        CurrencyTable Currency { get; }

        ComplianceTenantSettingTable ComplianceTenantSetting { get; }

        MasterConfigurationFileSelectionTable MasterConfigurationFileSelection { get; }

        MasterConfigurationFileVersionsTable MasterConfigurationFileVersions { get; }
    }
}
