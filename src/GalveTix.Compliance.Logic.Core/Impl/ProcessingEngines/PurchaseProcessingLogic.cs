namespace GalveTix.Compliance.Logic.Core.Impl.ProcessingEngines
{
    /// <summary>
    /// Processes purchases: transfers entitlements between licences.
    /// </summary>
    public class PurchaseProcessingLogic
    {
    }
}
