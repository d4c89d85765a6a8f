namespace Welrotec.Web.Data.ViewModels.Tenants
{
    /// <summary>
    /// The tenant that the current request works on (empty in a single-tenant installation).
    /// </summary>
    public class TenantInfoModel
    {
        public bool IsInitialized { get; set; }

        public short? TenantID { get; set; }

        public string TenantUID { get; set; }

        public string TenantName { get; set; }
    }
}
