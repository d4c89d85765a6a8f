namespace GalveTix.Compliance.Security.Sso
{
    /// <summary>
    /// A tenant as the beacon broker knows it.
    /// </summary>
    public interface ITenantInfo
    {
        /// <summary>
        /// The tenant's UID; null for the one tenant of an on-premises installation.
        /// </summary>
        string TenantUID { get; }
    }
}
