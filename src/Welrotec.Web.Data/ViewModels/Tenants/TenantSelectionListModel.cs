namespace Welrotec.Web.Data.ViewModels.Tenants
{
    /// <summary>
    /// A tenant offered to the signed-in operator: its UID where the operator may work on it, null where not.
    /// </summary>
    public class TenantSelectionListModel
    {
        public string TenantUID { get; set; }

        public string TenantName { get; set; }
    }
}
