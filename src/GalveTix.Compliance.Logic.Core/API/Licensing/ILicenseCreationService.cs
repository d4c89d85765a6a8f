namespace GalveTix.Compliance.Logic.Core.API.Licensing
{
    /// <summary>
    /// Creates licences from templates.
    /// </summary>
    public interface ILicenseCreationService
    {
    }
}
