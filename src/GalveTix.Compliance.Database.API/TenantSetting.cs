namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IDs of the tenant settings (SettingNameID).
    /// </summary>
    public static class TenantSetting
    {
        public const int GalveTix_Tenant_Currency = 25;

        public const int GalveTix_Tenant_Timezone = 138;

        public const int GalveTix_Discovery_WebAPIRequestLimitPerUser = 190;
    }
}
