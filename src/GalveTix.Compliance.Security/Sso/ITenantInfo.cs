namespace GalveTix.Compliance.Security.Sso
{
    /// <summary>
    /// A tenant as the broker knows it.
    /// </summary>
    public interface ITenantInfo
    {
        string TenantUID { get; }
    }
}
