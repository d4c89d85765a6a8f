namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// Where the contract of a subscription purchase comes from.
    /// </summary>
    public enum SubscriptionContractSelectOption
    {
        Recommended = 1,
        Selected = 2
    }
}
