namespace GalveTix.Compliance.Common
{
    /// <summary>
    /// The IDs of tenant configuration options (SettingNameID).
    /// </summary>
    public static class XTenantConfigurationOptionEnum
    {
        public const int enumDeviceHistoryAgeDays = 171;
    }
}
