namespace GalveTix.Compliance.Security.Sso
{
    /// <summary>
    /// The settings of single sign-on.
    /// </summary>
    public interface ISignOnConfigCore
    {
    }
}
