namespace GalveTix.Compliance.Configuration.Settings
{
    /// <summary>
    /// The IDs of the tenant settings of security (SettingNameID).
    /// </summary>
    public static class ComplianceSettingType
    {
        public const int SessionTimeoutMinutes = 301;

        public const int EnableAttachmentFile = 302;

        public const int EnableFileLocationAttachment = 303;

        public const int EnableHyperlinkAttachment = 304;
    }
}
