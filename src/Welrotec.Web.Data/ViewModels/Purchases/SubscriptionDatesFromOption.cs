namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// Where the dates of a subscription purchase come from.
    /// </summary>
    public enum SubscriptionDatesFromOption
    {
        Purchase = 1,
        Contract = 2,
        Custom = 3
    }
}
