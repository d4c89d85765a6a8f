namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How many devices of a role a licence exempts.
    /// </summary>
    public enum ExemptionLimitOption
    {
        Unlimited,

        Custom
    }
}
