namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of a user (ComplianceUser.ComplianceUserStatusID).
    /// </summary>
    public enum ComplianceUserStatus
    {
        ACTIVE = 1,

        INACTIVE = 2,

        DEPRECATED = 3,

        DECOMMISSIONED = 4
    }
}
