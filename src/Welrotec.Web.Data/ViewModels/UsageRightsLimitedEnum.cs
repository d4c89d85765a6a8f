namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How far a contract grants the right to install on virtual machines and their hosts.
    /// </summary>
    public enum UsageRightsLimitedEnum
    {
        NotAvailable,

        Limited,

        Unlimited
    }
}
