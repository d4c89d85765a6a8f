namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The cloud service providers that the code names.
    /// </summary>
    public enum ProviderType
    {
        UNSPECIFIED = 0
    }
}
