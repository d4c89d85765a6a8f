namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Why the number of entitlements assigned to an enterprise group changed.
    /// </summary>
    public enum SoftwareLicenseGroupAssignmentHistoryTypes
    {
        Added = 1,

        Removed,

        Transferred,

        Purchased,

        Usage
    }
}
