namespace GalveTix.Compliance.Security.Sso
{
    /// <summary>
    /// The configuration of a web application that signs its users on.
    /// </summary>
    public interface IWebConfigurationCore
    {
    }
}
