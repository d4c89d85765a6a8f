namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IDs of the tenant settings (SettingNameID).
    /// </summary>
    public static class TenantSetting
    {
        public const int GalveTix_Tenant_Currency = 25;

        public const int CloudPortal_ShareAnonymousData = 180;

        public const int GalveTix_Tenant_Timezone = 138;

        public const int GalveTix_Discovery_WebAPIRequestLimitPerUser = 190;

        /// <summary>
        /// Whether the assets of virtual machines are linked to their hosts' (1).
        /// </summary>
        public const int VM_LinkAssetsToVMHost = 152;

        /// <summary>
        /// The tenant's account in FlexNet Operations On Demand.
        /// </summary>
        public const int AccountID = 401;

        /// <summary>
        /// The tenant's Valbevo ID in FlexNet Operations On Demand.
        /// </summary>
        public const int FNO_VALBEVO_ID = 402;

        /// <summary>
        /// Whether the usage of every instance is shown (1) rather than of those in the operator's scope.
        /// </summary>
        public const int COMPLETE_USAGE = 403;

        /// <summary>
        /// Whether the dashboard's access rights have been reset to the whole enterprise (1).
        /// </summary>
        public const int ACCESS_RIGHTS_RESET = 404;

        /// <summary>
        /// The time (UTC) from which the scheduler is to recalculate the entitlement recommendations of purchases; empty where none is due.
        /// </summary>
        public const int RecommendationsRecalculationDeadlineTime = 405;
    }
}
