namespace Welrotec.Web.Data.ViewModels.Tenants
{
    public class TenantSelectionListModel
    {
    }
}
