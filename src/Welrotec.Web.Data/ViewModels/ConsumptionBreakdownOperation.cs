namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How a row of a consumption breakdown adds to its total.
    /// </summary>
    public enum ConsumptionBreakdownOperation
    {
        None,
    }
}
