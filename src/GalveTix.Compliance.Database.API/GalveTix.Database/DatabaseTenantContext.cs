using System.Web;

namespace GalveTix.Database
{
    /// <summary>
    /// The tenant that the current multi-tenant web request works on.
    /// </summary>
    public static class DatabaseTenantContext
    {
        private const string TenantIDKey = "GalveTix.Database.TenantID";
        private const string TenantUIDKey = "GalveTix.Database.TenantUID";
        private const string OrganizationIDKey = "GalveTix.Database.OrganizationID";
        private const string TenantNameKey = "GalveTix.Database.TenantName";

        /// <summary>
        /// The tenant's ID, or null outside the scope of a multi-tenant web request.
        /// </summary>
        public static short? ContextTenantID
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[TenantIDKey] as short?; }
        }

        /// <summary>
        /// The organization of the tenant, or null outside the scope of a multi-tenant web request.
        /// </summary>
        public static int? ContextOrganizationID
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[OrganizationIDKey] as int?; }
        }

        /// <summary>
        /// The tenant's UID, or null outside the scope of a multi-tenant web request.
        /// </summary>
        public static string ContextTenantUID
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[TenantUIDKey] as string; }
        }
    
        /// <summary>
        /// The tenant's name, or null outside the scope of a multi-tenant web request.
        /// </summary>
        public static string ContextTenantName
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[TenantNameKey] as string; }
        }

        /// <summary>
        /// Whether the current request was given its tenant.
        /// </summary>
        public static bool IsInitialized
        {
            get { return ContextTenantID.HasValue; }
        }
    }
}
