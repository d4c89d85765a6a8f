namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Reads the licence types.
    /// </summary>
    public class LicenseTypePersistence
    {
    }
}
