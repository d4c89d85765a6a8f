namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// The application and metric from which a new licence takes its use rights.
    /// </summary>
    public class LicenseTemplate
    {
    }
}
