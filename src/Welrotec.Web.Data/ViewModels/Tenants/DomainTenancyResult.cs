namespace Welrotec.Web.Data.ViewModels.Tenants
{
    public enum DomainTenancyResult
    {
    }
}
