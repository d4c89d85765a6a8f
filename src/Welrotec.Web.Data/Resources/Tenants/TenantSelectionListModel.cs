namespace Welrotec.Web.Data.Resources.Tenants
{
    /// <summary>
    /// The texts of the tenant drop-down.
    /// </summary>
    public static class TenantSelectionListModel
    {
        /// <summary>
        /// The heading of the tenants that the operator may work on.
        /// </summary>
        public static string TenantUID_AuthorizedGroup
        {
            get { return "Authorized tenants"; }
        }

        /// <summary>
        /// The heading of the tenants that the operator may not work on.
        /// </summary>
        public static string TenantUID_UnauthorizedGroup
        {
            get { return "Unauthorized tenants"; }
        }
    }
}
