namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// Whether a SKU is known and whether purchases of it were processed.
    /// </summary>
    public enum SkuStatus
    {
        NoSKU = 0,
        ExistingSKU = 1,
        LicensesProcessed = 2,
        LicensesProcessedExistingSKU = 3
    }
}
