namespace GalveTix.Compliance.Logic.Core.Impl.Licensing
{
    /// <summary>
    /// Creates licences from templates.
    /// </summary>
    public class LicenseCreationService
    {
    }
}
