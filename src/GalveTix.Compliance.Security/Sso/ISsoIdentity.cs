namespace GalveTix.Compliance.Security.Sso
{
    /// <summary>
    /// An identity that signs on through single sign-on.
    /// </summary>
    public interface ISsoIdentity
    {
        string Username { get; }

        string FirstName { get; }

        string LastName { get; }

        string Email { get; }

        string JobTitle { get; }

        /// <summary>
        /// Whether the identity is a web service account.
        /// </summary>
        bool ServiceMember { get; }

        string TenantUID { get; }
    }
}
