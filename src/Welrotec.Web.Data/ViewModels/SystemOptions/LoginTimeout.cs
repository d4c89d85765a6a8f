namespace Welrotec.Web.Data.ViewModels.SystemOptions
{
    /// <summary>
    /// The idle time, in minutes, after which a signed-in operator is signed out.
    /// </summary>
    public enum LoginTimeout
    {
    }
}
