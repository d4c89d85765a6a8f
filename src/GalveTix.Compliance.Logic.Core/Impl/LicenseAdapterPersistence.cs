namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves licences through their property adapters, and records their history.
    /// </summary>
    public class LicenseAdapterPersistence
    {
    }
}
