namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the enterprise group assignments of licences.
    /// </summary>
    public class LicenseRelatedGroupAllocationsPersistence
    {
    }
}
