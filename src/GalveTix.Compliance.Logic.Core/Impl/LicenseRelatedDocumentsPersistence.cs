namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to licences.
    /// </summary>
    public class LicenseRelatedDocumentsPersistence
    {
    }
}
