namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the purchase order lines of licences.
    /// </summary>
    public class LicenseRelatedPurchaseOrdersPersistence
    {
    }
}
