namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of the history rows of computers that the computer history names.
    /// </summary>
    public enum ComplianceHistoryType
    {
        CompLinkHistoryFlagLink = 0,
        CompLinkHistoryFlagUnlink = 1,
        CompLinkHistoryFlagUnknown = 2,
        CompAllocationHistoryTypeUnallocate = 3,
        CompAllocationHistoryTypeAllocate = 4,
        CompInstallationHistoryTypeInstall = 5,
        CompInstallationHistoryTypeUninstall = 6
    }
}
